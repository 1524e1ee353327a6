/*
 * Pages lie side by side under g1, one screen width apart. While dragging, g1 follows the input
 * delta imgr.dP, clamped to the span of the pages. Otherwise it slides to the current page's
 * position. EndDrag chooses the page, and the text shows it, starting from page 1.
 */
using UnityEngine;

[System.Serializable]
public class LSManager : MonoBehaviour {

	public int pages;
	public int currentPage;
	public COD_MenuInput imgr;
	public Transform g1;
	public bool dragging;
	public UIText pageText;
	
	public void Start(){
		currentPage = 1;
		SetPageText();
	}
	
	public void Update(){
		
		if (dragging == true){
			g1.localPosition = new Vector3(g1.localPosition.x-imgr.dP.x, g1.localPosition.y, g1.localPosition.z);
			g1.localPosition = new Vector3(Mathf.Clamp(g1.localPosition.x, -Screen.width*(pages-1), 0), g1.localPosition.y, g1.localPosition.z);
		} else {
			// Page p sits at x = (1-p)*width, so page 3 on an 800-wide screen is at -1600. g1
			// moves there at two screen widths per second.
			float tar = (1-currentPage)*Screen.width;
			g1.localPosition = new Vector3(Mathf.MoveTowards(g1.localPosition.x, tar, Screen.width*2*Time.deltaTime), g1.localPosition.y, g1.localPosition.z); 
		}
	}
	
	public void Drag(){
		dragging = true;
	}
	
	public void EndDrag (){
		// Within a quarter screen of the current page, both tests pass and cancel out. Dragging
		// further right goes back one page, and dragging further left goes forward one.
		float r = ((1-currentPage)*Screen.width) - Screen.width/4;
		float l = ((1-currentPage)*Screen.width) + Screen.width/4;
		
		if(g1.localPosition.x > r)
			currentPage--;
		if(g1.localPosition.x < l)
			currentPage++;
		
		SetPageText();
		dragging = false;
	}
	
	public void NextPage(){
		// NextPage and PrevPage keep currentPage between 1 and pages.
		if(currentPage > pages-1)
			return;
		currentPage++;
		SetPageText();
	}

	public void PrevPage(){
		if(currentPage < 2)
			return;
		currentPage--;
		SetPageText();
	}

	public void SetPageText(){
		pageText.ChangeText("Page "+currentPage.ToString()+" of " + pages.ToString());
	}
}
