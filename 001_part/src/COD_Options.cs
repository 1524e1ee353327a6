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
        // The backdrop keeps its material color with alpha set to 0.9.
        var i = 0.9f;
        var j = this.transform.renderer.material.color;
        float fadeAlpha = new System.Single();
        fadeAlpha = i;
        var gh = fadeAlpha;
        Color fader = new UnityEngine.Color();
        fader = j;
        float alpha = new System.Single();
        alpha = gh;
        fader.a = alpha;
        var kl = fader;
        this.transform.renderer.material.color = kl;
        // Hidden at startup after the color is set, so the panel opens with the translucent
        // backdrop already in place.
        this.gameObject.SetActive(false);
    }

    public virtual void Main()
    {
    }
}
