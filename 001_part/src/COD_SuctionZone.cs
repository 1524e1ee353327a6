/*
 * Pushes every rigidbody staying in the trigger with a constant force of direction × 35 each
 * physics step.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_SuctionZone : MonoBehaviour
{
	public Vector3 direction;

	public virtual void OnTriggerStay(Collider collider)
	{
		if ((bool)collider.attachedRigidbody)
		{
			collider.attachedRigidbody.AddForce(direction * 35f);
		}
	}
}
