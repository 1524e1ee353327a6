/*
 * Asks the MMJS component on the object named UI to show the main screen when interacted with.
 */
using UnityEngine;

[System.Serializable]
public class COD_Backbutton : MonoBehaviour
{
	private MMJS menuMgr;
	
	public void Start()
	{
		menuMgr = (MMJS)GameObject.Find("UI").GetComponent(typeof(MMJS));
	}
	
	public void Interact(Vector2 impact)
	{
		menuMgr.ToMain();
	}
}
