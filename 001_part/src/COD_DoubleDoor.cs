/*
 * Moves a set of door objects between their start positions and offset targets, depending on how
 * many registered buttons are held down. Buttons call RegisterButton at start and ButtonDown or
 * ButtonUp later, by message. Each change reruns CheckInput, which cancels any running move and
 * starts a new one toward open or closed. KatPaused freezes the motion in place.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Pairs a scene object with its opening offset. The position fields are filled at runtime and are
/// not saved.
/// </summary>
[Serializable]
public class Door {
  public Transform @object;
  public Vector3 offset;
  [NonSerialized]
  public Vector3 target;
  [NonSerialized]
  public Vector3 origin;
  [NonSerialized]
  public Vector3 currentPosition;
}

public class COD_DoubleDoor : MonoBehaviour {
  public Door[] doors;
  private bool openDoors = false;
  private int buttonsRequired = 0;
  private int buttonsDown = 0;
  private bool frozen;
  
  public virtual void Start() {
    foreach(Door dr in doors) {
      var mesh = ((MeshFilter) dr.@object.transform.GetComponent(typeof(MeshFilter))).mesh;
      var verts = mesh.vertices;

      // Shifts every vertex 2 units along local z. Bounds are recalculated so culling matches the
      // moved geometry.
      for(var i = 0; i < verts.Length; i++)
        verts[i].z += 2;

      mesh.vertices = verts;
      mesh.RecalculateBounds();

      dr.origin = dr.@object.position;
      dr.target = dr.@object.position + dr.offset;
    }
  }

  public virtual void RegisterButton() {
    buttonsRequired++;
  }

  public virtual void CheckInput() {
    StopAllCoroutines();
    // With no registered buttons, 0 >= 0 holds, so any check opens the doors.
    if(buttonsDown >= buttonsRequired)
      StartCoroutine(MoveDoors(true));
    else
      StartCoroutine(MoveDoors(false));
  }

  public virtual IEnumerator MoveDoors(bool opening) {
    var progress = 0.0f;
    var frac = 0.0f;

    for(int i = 0; i < doors.Length; i++) {
      // Starting from the current position lets a reversed move continue from mid-travel. Each
      // move still takes about one second, whatever the distance. Doors are tagged Bounds while
      // moving and Terrain once finished.
      doors[i].currentPosition = doors[i].@object.position;
      doors[i].@object.tag = "Bounds";
    } if(opening) {
      while(frac < 1) {
        // While frozen, progress does not advance, so the doors hold position while the coroutine
        // keeps yielding.
        if(!frozen) {
          frac = progress / 1;

          for(var i = 0; i < doors.Length; i++)
            doors[i].@object.position = Vector3.Lerp(doors[i].currentPosition, doors[i].target, frac);
            
          progress += 1 * Time.deltaTime;
        }

        yield return null;
      }
      
      for(var i = 0; i < doors.Length; i++)
        doors[i].@object.tag = "Terrain";
    } else {
      while(frac < 1) {
        if(!frozen) {
          frac = progress / 1;

          for(var i = 0; i < doors.Length; i++)
            doors[i].@object.position = Vector3.Lerp(doors[i].currentPosition, doors[i].origin, frac);

          progress += 1 * Time.deltaTime;
        }

        yield return null;
      }
      
      for(var i = 0; i < doors.Length; i++)
        doors[i].@object.tag = "Terrain";
    }
  }
  
  public virtual void KatPaused(bool paused) {
    frozen = paused;
  }

  public virtual void ButtonDown() {
    buttonsDown++;
    CheckInput();
  }

  public virtual void ButtonUp() {
    buttonsDown--;
    CheckInput();
  }
}
