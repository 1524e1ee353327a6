/*
 * A serializable enum with twelve values, with blank first so it is the default.
 */
using System;
using UnityEngine;
[Serializable]
public enum MonitorIcons {
	blank,
	kat_neutral,
	kat_happy,
	kat_unimpressed,
	kat_smug,
	kat_smug2,
	kat_angry,
	kat_suprised,
	kat_tired,
	kat_queen,
	kat_queen2,
	kat_couple,
}
