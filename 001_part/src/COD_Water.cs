using UnityEngine;

[System.Serializable]
public class COD_Water : MonoBehaviour
{
	public void OnTriggerEnter( Collider @object ) 
	{
		if( @object.transform.tag == "Player") @object.SendMessage("EnterWater");
	}
	
	/// <summary>
	/// Repeats EnterWater every physics step while inside, so its receiver must tolerate repeated
	/// calls.
	/// </summary>
	public void OnTriggerStay( Collider @object ) 
	{
		if( @object.transform.tag == "Player" ) @object.SendMessage("EnterWater");
	}
	
	public void OnTriggerExit( Collider @object ) 
	{
		if( @object.transform.tag == "Player" ) @object.SendMessage("ExitWater");
	}
}
