/*
 * The level start prompt. Start sizes its GUI textures in units of one percent of the screen
 * height, finds the level manager by tag, and hides the prompt. Show fades its alpha up toward
 * 0.5. Down tells the level manager to start the level and hides the prompt again.
 */
using UnityEngine;

[System.Serializable]
public class COD_StartLevel : MonoBehaviour {

	//--Variables-----
	private float posUnit;


	private GameObject levelMgrObj;
	private COD_LevelManager levelMgr;
	private Transform invBlock;

	private float alpha;
	private bool fadeIn;



	//--Methods Standard-----

	public virtual void Start(){
		float screenHeight = Screen.height;
		posUnit = screenHeight / 100;

		invBlock = transform.FindChild("InvBlock");
		// On a 1080-pixel screen, posUnit is 10.8. The InvBlock strip spans the full width and is
		// 162 pixels tall, and the prompt is 648 by 324 pixels, centred on its position.
		invBlock.guiTexture.pixelInset = new Rect(-Screen.width/2, -Screen.height/2, Screen.width, 15 * posUnit);
		guiTexture.pixelInset = new Rect(-30 * posUnit, -15 * posUnit, 60 * posUnit, 30 * posUnit);



		levelMgrObj = GameObject.FindGameObjectWithTag("LevelManager");
		levelMgr = levelMgrObj.GetComponent<COD_LevelManager>();

		Hide();
	}


	public virtual void Update(){

		if(fadeIn){
			Color color = guiTexture.color;
			color.a = alpha;
			guiTexture.color = color;
			alpha += 0.5f * Time.deltaTime;
			// Clamping lets alpha reach exactly 0.5, so the equality check below can end the fade
			// after about one second.
			alpha = Mathf.Clamp(alpha, 0, 0.5f);

			if(alpha == 0.5f){
				fadeIn = false;
			}
		}
	}

	public virtual void Down(){
		levelMgr.StartLevel();
		Hide();
	}






	//--Publics-----

	public virtual void Show(){
		fadeIn = true;
	}

	public virtual void Hide(){
		Color color = guiTexture.color;
		color.a = 0;
		guiTexture.color = color;
		fadeIn = false;
		gameObject.SetActive(false);
	}
}
