using System;
using static Boo.Lang.Builtins;
using static UnityEngine.Mathf;
using static Utilities;
using Object = UnityEngine.Object;

[Serializable]
public class COD_Katapult_GCheck : UnityEngine.MonoBehaviour
{
    private  int gColliders;
    public COD_ItemPlacement  placement;
    public COD_ItemPlacement[]  supports;
    public UnityEngine.Material  invMat;
    public UnityEngine.Material  normalMat;
    public virtual  bool GroundCheck()
    {
        gColliders = 0;
        int  a= 0;
        while (a < 6)
        {
            UnityEngine.RaycastHit  hit = new UnityEngine.RaycastHit();
            // Each ray starts at z = -5 one unit below the piece, offset a units in x, and looks
            // along +z up to 100 units, so only colliders within z -5..95 in that column are seen.
            UnityEngine.Physics.Raycast(new UnityEngine.Vector3(((UnityEngine.Component)this).transform.position.x + a, ((UnityEngine.Component)this).transform.position.y - 1, -5), UnityEngine.Vector3.forward, out  hit, 100);
            if (hit.collider != (Object)null)
            {
                // A cell counts as supported when its first hit is tagged Terrain, or is an Item
                // whose COD_ItemStats names it Bridge; anything else hit first leaves the cell
                // unsupported.
                if (((UnityEngine.Component)hit.collider).tag == "Terrain")
                    gColliders = gColliders + 1;
                if (((UnityEngine.Component)hit.collider).tag == "Item" && (bool)((Object)((UnityEngine.Component)((UnityEngine.Component)hit.collider).transform).GetComponent(typeof (COD_ItemStats))) && ((COD_ItemStats)((UnityEngine.Component)((UnityEngine.Component)hit.collider).transform).GetComponent(typeof (COD_ItemStats))).itemName == "Bridge")
                    gColliders = gColliders + 1;
            }
            ++a;
        }
        // All six cells must be supported; five of six still fails.
        return (gColliders != 6 ? false : true);
    }
    public virtual  void FixedUpdate()
    {
        // Checks run only while physicsModifier is below 1.
        if (physicsModifier < 1)
        {
            // A piece being dragged or just spawned is never made transparent, even when
            // unsupported.
            if (!GroundCheck() && !((bool)placement.dragging) && !((bool)placement.firstSpawn))
            {
                ((UnityEngine.Component)this).renderer.material = invMat;
                ((UnityEngine.Component)((UnityEngine.Component)this).transform).SendMessage("GhostChange", false, UnityEngine.SendMessageOptions.DontRequireReceiver);
                // Contains keeps the piece from being queued twice across physics steps.
                if (placement.uiMgr != (Object)null && !(bool)placement.uiMgr.moveList.Contains(placement))
                    placement.uiMgr.moveList.Add(placement);
            }
            else
            {
                ((UnityEngine.Component)this).renderer.material = normalMat;
                ((UnityEngine.Component)((UnityEngine.Component)this).transform).SendMessage("GhostRemove", UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    public virtual  void LockSupports()
    {
        int  a= 0;
        while (a < 6)
        {
            UnityEngine.RaycastHit  hit = new UnityEngine.RaycastHit();
            // These rays start at z = -10, not -5 as in GroundCheck, so they can reach colliders
            // the ground check does not.
            UnityEngine.Physics.Raycast(new UnityEngine.Vector3(((UnityEngine.Component)this).transform.position.x + a, ((UnityEngine.Component)this).transform.position.y - 1, -10), UnityEngine.Vector3.forward, out  hit, 100);
            if (hit.collider != (Object)null && ((UnityEngine.Component)hit.collider).tag == "Item" && (bool)((Object)((UnityEngine.Component)((UnityEngine.Component)hit.collider).transform).GetComponent(typeof (COD_ItemStats))) && ((COD_ItemStats)((UnityEngine.Component)((UnityEngine.Component)hit.collider).transform).GetComponent(typeof (COD_ItemStats))).itemName == "Bridge")
            {
                {
                    COD_ItemPlacement support = (COD_ItemPlacement)((UnityEngine.Component)((UnityEngine.Component)hit.collider).transform).GetComponent(typeof (COD_ItemPlacement));
                    support.locked = true;
                    // supports needs at least six slots; slot a matches cell a, and a later lock
                    // overwrites that slot without releasing the previous entry.
                    supports[a] = support;
                }
            }
            ++a;
        }
    }
    public virtual  void ReleaseSupports()
    {
        int  a= 0;
        while (a < 6)
        {
            // Empty slots are skipped, so releasing twice, or with nothing locked, is harmless.
            if (supports[a] != (Object)null)
            {
                {
                    COD_ItemPlacement support = supports[a];
                    support.locked = false;
                    supports[a] = null;
                }
            }
            ++a;
        }
    }
    public virtual  void Main()
    {
    }
}
