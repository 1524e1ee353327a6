/*
 * One dialogue line: eye and mouth emotions, text, monitor icon and monitor text.
 */
using UnityEngine;

[System.Serializable]
public class LeoDialogue {
	public Emotions eyes;
	public Emotions mouth;
	
	public string text;
	public MonitorIcons monitor;
	public string monitorText;
}
