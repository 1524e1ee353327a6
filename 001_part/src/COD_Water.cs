/*
 * Uses SendMessage to tell a Player-tagged collider it is in water on entry and on every stay
 * step, and that it has left on exit.
 */
using UnityEngine;

[System.Serializable]
public class COD_Water : MonoBehaviour
{
	public void OnTriggerEnter( Collider other ) 
	{
		if( other.transform.tag == "Player") other.SendMessage("EnterWater");
	}
	
	public void OnTriggerStay( Collider other ) 
	{
		if( other.transform.tag == "Player" ) other.SendMessage("EnterWater");
	}
	
	public void OnTriggerExit( Collider other ) 
	{
		if( other.transform.tag == "Player" ) other.SendMessage("ExitWater");
	}
}
