/*
 * Awards a one-time bonus when the player, or an item carrying a "Kat" child, enters the trigger.
 * At Start it locates the tagged level manager and prepares a hidden score label. The trigger
 * coroutine adds the score, pops the label up, fades it out, and destroys the object.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class COD_ScoreBooster : MonoBehaviour
{
	private GameObject lvlMgrObj;

	private COD_LevelManager lvlMgr;

	private bool triggered;

	public int score;

	public UIText indicator;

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
		// The triggered check stops a second coroutine from starting. Since triggered is set as
		// soon as Trigger begins, the bonus is added once.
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
		// Disabling the collider and renderer hides the booster while the label animation keeps
		// running.
		collider.enabled = false;
		renderer.enabled = false;
		float progress = 0;
		float frac = 0;
		while (frac < 1)
		{
			// frac is computed before progress advances, so the first frame draws scale 0. The
			// loop ends on the frame frac reaches 1, which shows full size.
			frac = progress / 0.3f;
			indicator.transform.localScale = Vector3.Lerp(Vector3.zero, new Vector3(1, 1, 1), frac);
			progress += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(0.3f);
		frac = 0;
		progress = 0;
		while (frac < 1)
		{
			frac = progress / 0.3f;
			Color color = indicator.renderer.material.color;
			color.a=1 - frac;
			indicator.renderer.material.color = color;
			progress += Time.deltaTime;
			yield return null;
		}
		Destroy(gameObject);
	}
}
