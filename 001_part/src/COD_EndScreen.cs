/*
 * Shows the end-of-level score panel. Start finds the level manager by its "LevelManager" tag,
 * then hides every COD_FadeScore child and deactivates the panel. ProcessScore is a coroutine: it
 * records level progress, writes the four score lines from the level manager's fields, works out
 * stars against a fixed threshold, and then fades the lines and stars in one after another on
 * timed waits.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_EndScreen : MonoBehaviour {

	//Variables-----

	//Score times
	private GameObject levelMgrObj;
	private COD_LevelManager levelMgr;
	public UIText baseScore;
	public UIText deductions;
	public UIText bonuses;
	public UIText finalScore;
	public Transform star1;
	public Transform star2;
	public Transform star3;
	public Transform star4;

	private int score;
	private int bestScore;

	private bool star1Earned;
	private bool star2Earned;
	private bool star3Earned;
	private bool star4Earned;


	//--Methods Standard-----

	public virtual void Start () {
		levelMgrObj = GameObject.FindGameObjectWithTag("LevelManager");
		levelMgr = levelMgrObj.GetComponent<COD_LevelManager>();

		Hide();
	}






	//--Publics-----

	public virtual void Hide(){
		Component[] endElements = transform.GetComponentsInChildren(typeof(COD_FadeScore));
		foreach(COD_FadeScore elem in endElements){
			elem.Hide();
		}
		gameObject.SetActive(false);
	}



	public virtual IEnumerator ProcessScore(){
		float bestTime = 10000.00f;
		int cLevel = PlayerPrefs.GetInt("CurrentLevel");
		// CurrentLevel only moves forward: replaying an earlier scene never lowers the stored
		// value.
		if(Application.loadedLevel >= cLevel){
			PlayerPrefs.SetInt("CurrentLevel", Application.loadedLevel + 1);
			PlayerPrefs.Save();
		}

		baseScore.ChangeText("Score: " + levelMgr.score);
		deductions.ChangeText("Item Costs: -" + levelMgr.itemCosts);
		bonuses.ChangeText("Bonus Items: +" + levelMgr.bonusScore);
		finalScore.ChangeText("Final Score: " + levelMgr.finalScore);

		// With bestTime fixed at 10000, the star thresholds are 2500, 5000 and 7500 (all strictly
		// above), and 10000 or more for the fourth.
		bestScore = (int)bestTime;
		score = (int)levelMgr.finalScore;
		
		// The checks are nested, so a star can only be earned together with every lower star. A
		// final score of 6000 earns stars 1 and 2 only.
		if(score > bestScore * 0.25f){
			star1Earned = true;

			if(score > bestScore * 0.5f){
				star2Earned = true;

				if(score > bestScore * 0.75f){
					star3Earned = true;

					if(score >= bestScore){
						star4Earned = true;
					}
				}
			}

		}

		yield return new WaitForSeconds(0.5f);
		baseScore.SendMessage("FadeIn",1);

		yield return new WaitForSeconds(0.5f);
		deductions.SendMessage("FadeIn",1);

		// The bonus line is only shown when the bonus is positive, and its half-second wait is
		// skipped along with it.
		if(levelMgr.bonusScore > 0){
			yield return new WaitForSeconds(0.5f);
			bonuses.SendMessage("FadeIn",1);
		}

		yield return new WaitForSeconds(0.5f);
		finalScore.SendMessage("FadeIn",1);

		yield return new WaitForSeconds(1.0f);
		// Every star is shown. Earned stars get full alpha 1, and unearned stars get a faint 0.25.
		if(star1Earned){
			star1.SendMessage("FadeIn",1);
		}else{
			star1.SendMessage("FadeIn",0.25f);
		}

		yield return new WaitForSeconds(0.25f);
		if(star2Earned){
			star2.SendMessage("FadeIn",1);
		}else{
			star2.SendMessage("FadeIn",0.25f);
		}

		yield return new WaitForSeconds(0.25f);
		if(star3Earned){
			star3.SendMessage("FadeIn",1);
		}else{
			star3.SendMessage("FadeIn",0.25f);
		}

		yield return new WaitForSeconds(0.25f);
		if(star4Earned){
			star4.SendMessage("FadeIn",1);
		}else{
			star4.SendMessage("FadeIn",0.25f);
		}

	}
}
