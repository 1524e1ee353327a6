/*
 * Caches the parent's COD_UIMgr, makes its material 90% opaque, then deactivates itself so the
 * options panel starts hidden.
 */
using UnityEngine;

[System.Serializable]
public class COD_Options : MonoBehaviour
{
    private COD_UIMgr pScr;
    
    public COD_Options()
    {
    }

    public virtual void Start()
    {
        this.pScr = (COD_UIMgr) this.transform.parent.GetComponent(typeof(COD_UIMgr));
        Color col = this.transform.renderer.material.color;
        col.a = 0.9f;
        this.transform.renderer.material.color = col;
        this.gameObject.SetActive(false);
    }
}
