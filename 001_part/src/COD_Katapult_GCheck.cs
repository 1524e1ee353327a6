/*
 * Tests whether the object rests on support across six unit-wide columns and shows that result
 * each physics step. FixedUpdate calls GroundCheck only while physicsModifier is below 1. When
 * support is missing, it swaps to invMat, sends a ghost message and queues the placement on the UI
 * manager's move list. LockSupports records and locks the Bridge items under each column in
 * supports, and ReleaseSupports unlocks and clears them.
 */
using System;
using UnityEngine;
using static Utilities;

[Serializable]
public class COD_Katapult_GCheck : MonoBehaviour
{
    /// <summary>
    /// Number of supported columns found by the last GroundCheck.
    /// </summary>
    private  int gColliders;
    public COD_ItemPlacement  placement;
    /// <summary>
    /// Needs at least six slots; slot a matches ray offset a.
    /// </summary>
    public COD_ItemPlacement[]  supports;
    public Material  invMat;
    public Material  normalMat;
    public virtual  bool GroundCheck()
    {
        gColliders = 0;
        int  a= 0;
        while (a < 6)
        {
            RaycastHit  hit = new RaycastHit();
            // One ray per column, one unit below the origin. For example, x=10 samples x 10
            // through 15.
            Physics.Raycast(new Vector3(transform.position.x + a, transform.position.y - 1, -5), Vector3.forward, out  hit, 100);
            if (hit.collider != null)
            {
                if (hit.collider.tag == "Terrain")
                    gColliders = gColliders + 1;
                if (hit.collider.tag == "Item" && (bool)hit.collider.transform.GetComponent(typeof (COD_ItemStats)) && ((COD_ItemStats)hit.collider.transform.GetComponent(typeof (COD_ItemStats))).itemName == "Bridge")
                    gColliders = gColliders + 1;
            }
            ++a;
        }
        // Every column must hit Terrain or a Bridge item, so five hits give false.
        return gColliders == 6;
    }
    public virtual  void FixedUpdate()
    {
        if (physicsModifier < 1)
        {
            // A missing ground result counts only once the object is neither being dragged nor
            // freshly spawned.
            if (!GroundCheck() && !placement.dragging && !placement.firstSpawn)
            {
                renderer.material = invMat;
                transform.SendMessage("GhostChange", false, SendMessageOptions.DontRequireReceiver);
                // The Contains test stops this per-step branch from adding the same placement
                // again.
                if (placement.uiMgr != null && !placement.uiMgr.moveList.Contains(placement))
                    placement.uiMgr.moveList.Add(placement);
            }
            else
            {
                renderer.material = normalMat;
                transform.SendMessage("GhostRemove", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    public virtual  void LockSupports()
    {
        int  a= 0;
        while (a < 6)
        {
            RaycastHit  hit = new RaycastHit();
            Physics.Raycast(new Vector3(transform.position.x + a, transform.position.y - 1, -10), Vector3.forward, out  hit, 100);
            if (hit.collider != null && hit.collider.tag == "Item" && (bool)hit.collider.transform.GetComponent(typeof (COD_ItemStats)) && ((COD_ItemStats)hit.collider.transform.GetComponent(typeof (COD_ItemStats))).itemName == "Bridge")
            {
                COD_ItemPlacement support = (COD_ItemPlacement)hit.collider.transform.GetComponent(typeof (COD_ItemPlacement));
                support.locked = true;
                // Columns without a Bridge keep their earlier slot value.
                supports[a] = support;
            }
            ++a;
        }
    }
    public virtual  void ReleaseSupports()
    {
        int  a= 0;
        while (a < 6)
        {
            // Null slots are skipped, so a second call does nothing.
            if (supports[a] != null)
            {
                supports[a].locked = false;
                supports[a] = null;
            }
            ++a;
        }
    }
}
