/*
 * Interact sends message to target with val as its argument; a target without a receiver is
 * ignored.
 */
using System;
using UnityEngine;
[Serializable]
public class IntMessenger : MonoBehaviour {
	public Transform target;
	public int val;
	public string message;
	public virtual void Interact() {
		target.SendMessage(message, val, SendMessageOptions.DontRequireReceiver);
	}
}
