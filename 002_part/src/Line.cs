/*
 * Holds one laid-out line of text: its words, starting position and length.
 */
using UnityEngine;

public class Line
{
    public string[] words;
    public float xStart, yStart;
    public float length;
}
