/*
 * Sets up a level and scores it. Start sizes the background collider and finds the camera, intro
 * and load manager, creating the load manager if none exists. It then spawns and links the UI and
 * the Kat, passes the item counts to the inventory, and begins the start sequence unless an intro
 * is still to play. StartLevel enables the Kat. EndLevel scales the score by time, saves progress
 * and opens the end screen.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class COD_LevelManager : MonoBehaviour {

	//--Variables-----

	//Public variables:
	//Section unofficial
	public Vector2 katSpawn;
	public int levelWidth;
	public int levelHeight;
	public int katDirection; //1 for right, -1 for left.


	//Start scene settings
	public float optimalTime;
	private float targetScore;
	public int baseScore;
	public float score;
	public float bonusScore;
	public float itemCosts;
	public float finalScore;

	private float playerTime;
	private float startTime;
	private float endTime;
	private float deductTime;
	private float scoreMult;

	//Section non-crucial
	private Transform background;
	private BoxCollider backgroundCollider;

	//Section crucial
		//Gameobjects

	[NonSerialized]
	public int level;
	[NonSerialized]
	public int nextLevel;

	private GameObject gameCameraObj;
	private COD_CameraControl gameCamera;

	public GameObject levelUIPrefab;
	private GameObject levelUIObj;
	private COD_UIMgr levelUI;

	private Transform inventoryObj;
	private COD_InvButtonMgr inventory;

	public COD_LevelIntro intro;

	public GameObject katPrefab;
	public GameObject kat;
	private COD_KatMovement katScr;

	public int blockN;
	public int bridgeN;
	public int katapultN;
	public int ladderN;
	public int ballN;

	private bool toKat;
	private int currentWaypoint;
	private bool katPosSet;

	private Transform interactive;

	private COD_LoadManager loadManager;

	public GameObject loadManagerPrefab;




	//--Methods Standard-----


	//Method Started with the engine
	//Initialises the level setup, parsing the crucial game start items into the handler.
	public virtual void Start(){
		level = Application.loadedLevel;
		nextLevel = level + 1;
		background = transform.FindChild("Background");
		backgroundCollider = background.GetComponent<BoxCollider>();
		// Both halves use integer division. With levelHeight 10, (10 + 3) / 2 gives 6 before
		// Mathf.Round, so the collider covers the level plus three extra rows.
		backgroundCollider.center = new Vector3(levelWidth / 2, Mathf.Round((levelHeight + 3) / 2), 0);
		backgroundCollider.size = new Vector3(levelWidth, levelHeight + 3, 1);



		gameCamera = (COD_CameraControl)FindObjectOfType(typeof(COD_CameraControl));
		interactive = transform.FindChild("Interactive");
		intro = (COD_LevelIntro)FindObjectOfType(typeof(COD_LevelIntro));

		GameObject loadManagerObj = GameObject.Find("LoadManager");

		if(loadManagerObj == null){
			//Instantiate a new loadManager
			loadManagerObj = (GameObject)Instantiate(loadManagerPrefab, new Vector3(0, 0, 2000), Quaternion.identity);
			loadManagerObj.name = "LoadManager";
		}

		loadManager = loadManagerObj.GetComponent<COD_LoadManager>();


		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in renderers) {
			rend.castShadows = false;
			rend.receiveShadows = false;
		}

		targetScore = PlayerPrefs.GetInt("Level_" + level.ToString() + "_Target");

		score = baseScore;

		//Instantiate a new UI manager if there isn't one already in place.
		if(levelUIObj == null){
			levelUIObj = (GameObject)Instantiate(levelUIPrefab, new Vector3(0, 0, -7), Quaternion.identity);
			levelUIObj.name = "LevelUI";
			Vector3 localRot = levelUIObj.transform.eulerAngles;
			localRot.y = 180;
			levelUIObj.transform.eulerAngles = localRot;
		}

		//No Kat? Instantiate a new one.
		if(kat == null){
			// The Kat spawns at katSpawn, which is converted from a Vector2, so z is 0.
			kat = (GameObject)Instantiate(katPrefab, katSpawn, Quaternion.identity);
			kat.name = "Kat";
		}

		//Store the Kat movement
		katScr = kat.GetComponent<COD_KatMovement>();

		//If the Kat is going the opposite direction, flip it over.
		if(katDirection == -1){
			katScr.Flip();
		}

		//Modifiy the level UI
		levelUI = levelUIObj.GetComponent<COD_UIMgr>();
		levelUI.kat = kat;
		levelUI.katScr = kat.GetComponent<COD_KatMovement>();
		levelUI.levelManager = this;
		levelUI.loadManager = loadManager;

		//Setup the inventory buttons
		inventoryObj = levelUI.transform.FindChild("Inventory");
		inventory = inventoryObj.GetComponent<COD_InvButtonMgr>();
		inventory.blockN = blockN;
		inventory.bridgeN = bridgeN;
		inventory.katapultN = katapultN;
		inventory.ballN = ballN;
		inventory.ladderN = ladderN;
		// SetupInventory runs as a coroutine, so the counts must be set before it starts.
		StartCoroutine(inventory.SetupInventory());


		gameCamera.Setup();

		// When the intro is skipped (the restart button sets skipIntro) or there is none, the
		// start sequence runs at once. Otherwise it waits for InitiateSequence.
		if(loadManager.skipIntro || intro == null){
			if(intro != null){
				Destroy(intro.gameObject);
			}
			StartCoroutine(StartSequence());


		}

		// The flag is cleared so that the next load plays the intro unless skipIntro is set again.
		loadManager.skipIntro = false;
	}


	public virtual void InitiateSequence(){
		//After the load screen, initiate the start sequence
		StartCoroutine(StartSequence());
	}






	//--Publics-----

	public virtual IEnumerator StartSequence(){
		// The tutorial prompt is offered only once, ever, because the "TutorialOffered" key stays
		// at 1 after that.
		if(PlayerPrefs.GetInt("TutorialOffered") == 0){
			levelUI.TutPrompt();
			PlayerPrefs.SetInt("TutorialOffered", 1);
			PlayerPrefs.Save();
		}

		gameCamera.released = true;
		gameCamera.unlocked = true;
		yield return new WaitForSeconds(1);
		levelUI.Initialise();
	}

	public virtual void StartLevel(){
		//Setup the kat
		kat.SendMessage("EnableKat");

		katScr.target = kat.transform.position;
		gameCamera.TrackKat(1);
	}

	public virtual void EndLevel(){

		playerTime = katScr.kTime;

		// Time scales the score. With optimalTime 30 and kTime 60, scoreMult is 0.5, so a base of
		// 1000 becomes 500. Finishing faster than optimal raises the score, and the result is
		// clamped to 0–99999.
		scoreMult = optimalTime / playerTime;

		score *= scoreMult;
		score = Mathf.RoundToInt(score);
		score = Mathf.Clamp(score, 0, 99999);

		bonusScore = Mathf.RoundToInt(bonusScore);
		itemCosts = Mathf.RoundToInt(itemCosts);

		// For example, a score of 500 with item costs of 120 and a bonus of 50 gives 430.
		finalScore = score - itemCosts + bonusScore;

		// The best score is saved only when this result beats it. A missing key reads as 0.
		if(finalScore > PlayerPrefs.GetInt("Level_" + level.ToString() + "_Score")){
			PlayerPrefs.SetInt("Level_" + level.ToString() + "_Score", Mathf.RoundToInt(finalScore));
		}

		if(PlayerPrefs.GetInt("Level_" + nextLevel.ToString() + "_Unlocked") == 0){
			PlayerPrefs.SetInt("Level_" + nextLevel.ToString() + "_Unlocked", 1);
		}
		PlayerPrefs.Save();

		// The end screen is opened before the Kat is disabled.
		levelUI.EndScreen(gameCamera);

		kat.SendMessage("DisableKat");
	}
}
