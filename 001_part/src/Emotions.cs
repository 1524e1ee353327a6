/*
 * A serializable enum with five named values, the first being zero.
 */
using System;
using UnityEngine;
[Serializable]
public enum Emotions {
	Happy,
	Suprised,
	Angry,
	Annoyed,
	Wink,
}
