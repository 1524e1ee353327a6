/*
 * Resizes a ladder at startup to span `height` units. It raises the top vertices of the mesh and
 * rescales the texture to match. It then points the COD_Ladder's katTarget at the ladder top and
 * fits the box collider to the new height.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_PPLadder : MonoBehaviour
{
	public int height;

	private COD_Ladder ladderScr;

	public virtual void Start()
	{
		Mesh mesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] vertices = mesh.vertices;
		// Vertices 2 and 3 are lifted by height - 2. For example, height 5 raises them 3 units.
		vertices[2].y += height - 2;
		vertices[3].y += height - 2;
		float meshHeight = vertices[2].y - vertices[0].y;
		Vector2 textureScale = renderer.material.mainTextureScale;
		textureScale.y = meshHeight / 2f;
		renderer.material.mainTextureScale = textureScale;
		// The edited array must be assigned back, because Unity's mesh.vertices getter returns a
		// copy.
		mesh.vertices = vertices;
		mesh.RecalculateBounds();
		ladderScr = (COD_Ladder)transform.GetComponent(typeof(COD_Ladder));
		ladderScr.katTarget = new Vector3(transform.position.x, transform.position.y + (height - 2), transform.position.z);
		BoxCollider boxCollider = transform.collider as BoxCollider;
		Vector3 size = boxCollider.size;
		size.y=height;
		boxCollider.size = size;
		Vector3 center = boxCollider.center;
		// For height 5, the collider is 5 tall and centred at y 2.
		center.y=height / 2f - 0.5f;
		boxCollider.center = center;
	}
}
