/*
 * Handles what the Kat's trigger touches while it is katapulting and has not landed, outside the
 * ball. Water starts HitWater unless solid ground lies beneath. A moving platform on the default
 * layer attaches the Kat and lands it. Anything else just plays the landing.
 */
using UnityEngine;

[System.Serializable]
public class COD_KatTrigger : MonoBehaviour {

	//--Variables-----

	public COD_KatMovement kMove;
	public COD_Animator kAnim;


	//--Methods-----

	public virtual void OnTriggerEnter(Collider collider){
		if(kMove.katapulting && !kMove.landed && !kMove.inCBall){
			if(collider.transform.tag == "Water"){
				bool groundBelow = false;
				RaycastHit hit = new RaycastHit();
				RaycastHit hit2 = new RaycastHit();
				// Two downward rays of length 2 are cast, one from the trigger and one 1 unit to
				// its right. Any hit that is not water counts as ground.
				Physics.Raycast(new Vector3(transform.position.x,transform.position.y,transform.position.z),Vector3.down,out hit,2);
				Physics.Raycast(new Vector3(transform.position.x+1,transform.position.y,transform.position.z),Vector3.down,out hit2,2);
				if(hit.collider != null && hit.collider.transform.tag != "Water"){
					groundBelow = true;
				}
				if(hit2.collider != null && hit2.collider.transform.tag != "Water"){
					groundBelow = true;
				}
				if(!groundBelow){ //If there is no ground below...
					// Checking inWater keeps HitWater from being started a second time while it is
					// already running.
					if(!kMove.inWater){
						StartCoroutine(kMove.HitWater()); //Begin the Finish sequence.
					}
				}
			}
			else if(collider.GetComponent<COD_MovingPlatform>() && collider.gameObject.layer == 0){
				COD_MovingPlatform mp = collider.GetComponent<COD_MovingPlatform>();
				kMove.ToPlatform(mp);
				kAnim.Land();
			}
			else{
				kAnim.Land();
			}
		}

	}
}
