/*
 * Inspector-set data for a placeable item: name, footprint size, spawner name, snapping, starting
 * drag offset and physics flag.
 */
using UnityEngine;

public class COD_ItemStats : MonoBehaviour
{
	public string itemName;
	public bool jumpable=false;
	public float moveTimer=1;
	public Vector2 size=new Vector2(0,0);
	public string spawnerID;
	public bool isKinematic=false;
	public Vector2[] sizeArray;
	public Vector2 baseOffset;
	
	public bool snapWholeX;
	public bool snapWholeY;
}
