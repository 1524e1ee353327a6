/*
 * Sets up the main menu. If level 2 is unlocked, it shows the third button and moves and
 * retextures the other two. On first run it writes default PlayerPrefs. It also makes sure an
 * object named LoadManager exists, creating it from the prefab if the scene lacks one.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {
	public UIPanel sButton;
	public UIPanel cButton;
	public UIPanel oButton;
	
	public Material lsTex;
	
	GameObject loadManagerObj;
	public GameObject loadManagerPrefab;
	
	void Start(){
		if (PlayerPrefs.GetInt("Level_2_Unlocked") == 1){
			cButton.gameObject.SetActive(true);
			cButton.Regenerate();
			sButton.offset = new Vector2(-21f, 5f);
			sButton.renderer.material = lsTex;
			oButton.offset = new Vector2(21f, 5f);
		}
		sButton.Regenerate();
		oButton.Regenerate();
		
		if (!PlayerPrefs.HasKey("FirstTimeSetup")){
			PlayerPrefs.SetInt("Level_1_Unlocked", 1);
			PlayerPrefs.SetInt("Level_1_Score", -1);
			// Levels 2 to 32 start locked, and every score starts at -1.
			for (int i = 1; i < 32; i++){
				int z = i + 1;
				PlayerPrefs.SetInt("Level_" + z.ToString() + "_Unlocked", 0);
				PlayerPrefs.SetInt("Level_" + z.ToString() + "_Score", -1);
			}
			PlayerPrefs.SetInt("CurrentLevel", 0);
			PlayerPrefs.SetInt("FirstTimeSetup", 1);
			
			PlayerPrefs.SetFloat("Volume", 0.5f);
			
			PlayerPrefs.Save();
		}
		
		loadManagerObj = GameObject.Find("LoadManager");
		if (loadManagerObj == null){
			var load = Instantiate(loadManagerPrefab, new Vector3(0, 0, 2000), Quaternion.identity) as GameObject;
			load.name = "LoadManager";
			loadManagerObj = load;
		}
	}
}
