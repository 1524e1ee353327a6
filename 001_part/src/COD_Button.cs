/*
 * Pressable switch that notifies its target objects by message. Start registers the button with
 * each target, and the first Interact sends ButtonDown and plays a push animation. It latches on
 * and never sends ButtonUp. Targets without the handler methods are skipped because
 * DontRequireReceiver is used.
 */
using UnityEngine;
using System.Collections;

public class COD_Button : MonoBehaviour {
  public bool flip;
  public GameObject[] targets;
  public bool activated = false;

  public Transform button;
  public Material onMat;

  public virtual void Start() {
    // Mirrors the UVs on both the base and the button mesh so a flipped button faces the other
    // way. Animate also reverses the push direction when flip is set.
    if(flip) {
      Mesh mesh = ((MeshFilter) transform.GetComponent(typeof(MeshFilter))).mesh;
      Vector2[] uv = mesh.uv;
      uv[0] = new Vector2(1, 0);
      uv[1] = new Vector2(0, 0);
      uv[2] = new Vector2(1, 1);
      uv[3] = new Vector2(0, 1);
      mesh.uv = uv;
      mesh = ((MeshFilter) button.GetComponent(typeof(MeshFilter))).mesh;
      mesh.uv = uv;
    }

    foreach(GameObject obj in targets) {
      obj.SendMessage("RegisterButton", SendMessageOptions.DontRequireReceiver);
    }
  }

  public virtual void Interact() {
    if(!activated) {
      foreach(GameObject obj in targets) {
        obj.SendMessage("ButtonDown", SendMessageOptions.DontRequireReceiver);
      }
      activated = true;
      StartCoroutine(Animate());
    }
  }

  public virtual IEnumerator Animate() {
    var progress = 0.0f;
    var frac = 0.0f;
    var dest = -0.1f;

    if(flip)
      dest = 0.1f;

    yield return new WaitForSeconds(0.2f);

    // MoveTowards ends exactly on dest, so the exact comparison terminates. Each 0.1-unit leg
    // takes about 0.1 s.
    while(button.localPosition.x != dest) {
      var temp = button.localPosition;
      temp.x = Mathf.MoveTowards(button.localPosition.x, dest, 1 * Time.deltaTime);
      button.localPosition = temp;
      yield return null;
    }

    renderer.material = onMat;

    while(button.localPosition.x != 0) {
      var temp = button.localPosition;
      temp.x = Mathf.MoveTowards(button.localPosition.x, 0, 1 * Time.deltaTime);
      button.localPosition = temp;
      yield return null;
    }
  }
}
