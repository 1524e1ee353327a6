/*
 * Interact sends message, with no argument, to target; a target without a receiver is ignored.
 */
using System;
using UnityEngine;
[Serializable]
public class SimpleMessenger : MonoBehaviour {
	public Transform target;
	public string message;
	public virtual void Interact() {
		target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
