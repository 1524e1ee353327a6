/*
 * Holds per-character layout data: four UV coordinates, a vertex rectangle and spacing
 * measurements.
 */
using UnityEngine;

public class CharInfo
{
    public Vector2[] uvs = new Vector2[4];
    public Rect vert;
    public float xOffset;
    public float cRat;
    public float charY;
    public float charHeight;
    public float width;
    public float toNext;
}
