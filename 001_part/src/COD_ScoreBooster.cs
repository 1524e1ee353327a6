using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class COD_ScoreBooster : MonoBehaviour
{
	private GameObject lvlMgrObj;

	private COD_LevelManager lvlMgr;

	private bool triggered;

	public int score;

	public UIText indicator;

	public COD_ScoreBooster() {
	}

	public virtual void Start()
	{
		lvlMgrObj = GameObject.FindGameObjectWithTag("LevelManager");
		lvlMgr = (COD_LevelManager)lvlMgrObj.GetComponent(typeof(COD_LevelManager));
		indicator.transform.localScale = Vector3.zero;
		indicator.ChangeText(Convert.ToString(score));
		indicator.gameObject.SetActive(false);
	}

	public virtual void OnTriggerEnter(Collider collider)
	{
		// The triggered flag stops a second overlap from counting the bonus twice.
		if (collider.transform.tag == "Player" && !triggered)
		{
			StartCoroutine_Auto(Trigger());
		}
		if (collider.transform.tag == "Item" && collider.transform.FindChild("Kat") && !triggered)
		{
			StartCoroutine_Auto(Trigger());
		}
	}

	public virtual IEnumerator Trigger()
	{
		triggered = true;
		lvlMgr.bonusScore = lvlMgr.bonusScore + score;
		indicator.gameObject.SetActive(true);
		// The collider and renderer are turned off at once so the pickup vanishes while its
		// indicator animates.
		collider.enabled = false;
		renderer.enabled = false;
		float progress = 0;
		float num = 0;
		// Grows the indicator over 0.3 seconds, holds it for 0.3 seconds, then fades it out over
		// 0.3 seconds before destroying the object.
		while (num < 1)
		{
			num = progress / 0.3f;
			indicator.transform.localScale = Vector3.Lerp(Vector3.zero, new Vector3(1, 1, 1), num);
			progress += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds((float)0.3f);
		num = (float)0;
		progress = (float)0;
		while (num < 1)
		{
			num = progress / 0.3f;
			float num2 = (float)1 - num;
			Color color = indicator.renderer.material.color;
			color.a=(float)num2;
			indicator.renderer.material.color = color;
			progress += Time.deltaTime;
			yield return null;
		}
		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual void Main()
	{
	}
}
