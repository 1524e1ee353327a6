/*
 * Serializable holder grouping a button, a page and an indicator offset.
 */
using UnityEngine;

[System.Serializable]
public class InstructionsPage
{
	public float indicatorOffset = 0;
	public Transform button;
	public Transform page;
}
