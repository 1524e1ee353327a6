/*
 * Whenever its transform changes, projects the panel's top-left corner to screen pixels. It then
 * passes x, y, y minus finalHeight and x plus finalWidth as _Coords to each masked renderer whose
 * material has that property.
 */
using UnityEngine;

public class UIMask : UIPanel {
	private Vector4 screenPixels;
	
	public Transform[] masked;
	
	void Update(){
		if (transform.hasChanged == true){
			Vector2 p = uiCam.camera.WorldToScreenPoint(new Vector3(transform.position.x + TopLeft.x, transform.position.y + TopLeft.y, transform.position.z));
			screenPixels.x = p.x;
			screenPixels.y = p.y;
			screenPixels.z = p.y - finalHeight;
			screenPixels.w = p.x + finalWidth;
			transform.hasChanged = false;
			foreach (Transform t in masked){
				if (t.renderer.material.HasProperty("_Coords")){
					t.renderer.material.SetVector("_Coords", this.screenPixels);
				}
			}
		}
	}
}
