/*
 * Crops a mesh's UVs once, in Start, to a length by height rectangle of a texture atlas, with
 * xStart measured from the left and yStart from the top.
 */
using UnityEngine;

[System.Serializable]
public class COD_IGUI_Texture : MonoBehaviour {
	public float xStart;
	public float yStart;
	public float length;
	public float height;
	
	public float atlasWidth;
	public float atlasHeight;
	

	// Use this for initialization
	public virtual void  Start (){
		Mesh mesh = (this.transform.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		Vector2[] UVs = mesh.uv;
		
		for (var i = 0; i < UVs.Length; i++) {
			// For a 512-unit atlas, a height of 64 and a yStart of 0, v runs from 0.875 to 1.
			UVs[i] = new Vector2(UVs[i].x / atlasWidth * length + xStart * 1 / atlasWidth, UVs[i].y / atlasHeight * height + (1-(height / atlasHeight)) - yStart * (1 / atlasHeight));
		}
		
		mesh.uv = UVs;
	}
}
