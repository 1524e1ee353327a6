/*
 * Calls the method named by message on target, passing val, when Interact runs, and does not fail
 * if no component on target has that method.
 */
using UnityEngine;

[System.Serializable]
public class BoolMessenger : MonoBehaviour {
    public Transform target;
    public bool val;
    public string message;

    public void Interact() {
        target.SendMessage(message, val, SendMessageOptions.DontRequireReceiver);
    }
}
