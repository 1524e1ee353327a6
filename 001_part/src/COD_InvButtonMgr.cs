/*
 * Builds the level's item inventory from five public counts. Start caches the parent's COD_UIMgr,
 * and SetupInventory, run as a coroutine, binds each count to a fixed child slot: block to Item1,
 * bridge to Item2, katapult to Item3, ball to Item4 and ladder to Item5. Each slot's COD_SpawnItem
 * is set up and then either given its count or hidden.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_InvButtonMgr : MonoBehaviour
{
    private Transform invMgr;
    private COD_UIMgr invMgrScr;
    
    private Transform item1;
    private COD_SpawnItem item1Scr;
    private Transform item2;
    private COD_SpawnItem item2Scr;
    private Transform item3;
    private COD_SpawnItem item3Scr;
    private Transform item4;
    private COD_SpawnItem item4Scr;
    private Transform item5;
    private COD_SpawnItem item5Scr;
    
    /// <summary>
    /// Counts are set from outside this class. Any value of zero or below hides the matching slot
    /// instead of showing a quantity.
    /// </summary>
    public int blockN;
    public int bridgeN;
    public int katapultN;
    public int ballN;
    public int ladderN;

    public virtual void Start()
    {
        invMgr = this.transform.parent;
        invMgrScr = (COD_UIMgr) invMgr.GetComponent(typeof(COD_UIMgr));
    }

    public virtual IEnumerator SetupInventory()
    {
        // Waits one frame before touching the children, so the rest of the body runs on the next
        // frame.
        yield return null;

        // Requires a child named Item1 that carries a COD_SpawnItem. The remaining slots follow
        // the same pattern.
        item1 = this.transform.FindChild("Item1");
        item1Scr = (COD_SpawnItem) item1.transform.GetComponent(typeof(COD_SpawnItem));
        // StartCoroutine runs Setup up to its first yield before returning, so UpdateQuantity or
        // Hide below runs after at least that part of the setup.
        StartCoroutine(item1Scr.Setup());
        // With blockN = 3 the slot shows 3. With blockN = 0 or -1 it is hidden.
        if (blockN > 0)
        {
            item1Scr.UpdateQuantity(blockN);
        }
        else
        {
            item1Scr.Hide();
        }

        item2 = this.transform.FindChild("Item2");
        item2Scr = (COD_SpawnItem) item2.transform.GetComponent(typeof(COD_SpawnItem));
        StartCoroutine(item2Scr.Setup());
        if (bridgeN > 0)
        {
            item2Scr.UpdateQuantity(bridgeN);
        }
        else
        {
            item2Scr.Hide();
        }

        item3 = this.transform.FindChild("Item3");
        item3Scr = (COD_SpawnItem) item3.transform.GetComponent(typeof(COD_SpawnItem));
        StartCoroutine(item3Scr.Setup());
        if (katapultN > 0)
        {
            item3Scr.UpdateQuantity(katapultN);
        }
        else
        {
            item3Scr.Hide();
        }

        item4 = this.transform.FindChild("Item4");
        item4Scr = (COD_SpawnItem) item4.transform.GetComponent(typeof(COD_SpawnItem));
        StartCoroutine(item4Scr.Setup());
        if (ballN > 0)
        {
            item4Scr.UpdateQuantity(ballN);
        }
        else
        {
            item4Scr.Hide();
        }

        item5 = this.transform.FindChild("Item5");
        item5Scr = (COD_SpawnItem) item5.transform.GetComponent(typeof(COD_SpawnItem));
        StartCoroutine(item5Scr.Setup());
        if (ladderN > 0)
        {
            item5Scr.UpdateQuantity(ladderN);
        }
        else
        {
            item5Scr.Hide();
        }
    }
}
