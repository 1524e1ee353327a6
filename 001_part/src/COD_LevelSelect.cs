/*
 * Holds level select paging state, starting on page 1; t counts Drag calls, and EndDrag resets it
 * to 0.
 */
using UnityEngine;

[System.Serializable]
public class COD_LevelSelect : MonoBehaviour
{
	public int pages;
	public int currentPage;
	public COD_MenuInput imgr;
	public Transform g1;
	public bool dragging;
	public int t;
	
	public void Start()
	{
		currentPage = 1;
		t = 5;
	}
	
	public void Drag()
	{
		t++;
		dragging = true;
	}
	
	public void EndDrag()
	{
		t = 0;
		dragging = false;
	}
}
