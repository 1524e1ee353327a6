/*
 * Asks the MMJS component on the object named UI, found once in Start, to show options when
 * interacted with.
 */
using UnityEngine;

[System.Serializable]
public class COD_OptionsButton : MonoBehaviour
{
	private GameObject menuMgrObj;
	private MMJS menuMgr;
	
	public void Start()
	{
		menuMgrObj = GameObject.Find("UI");
		menuMgr = (MMJS)menuMgrObj.GetComponent(typeof(MMJS));
	}
	
	public void Interact(Vector2 impact)
	{
		menuMgr.ToOptions();
	}
}
