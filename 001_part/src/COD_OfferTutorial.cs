/*
 * Offers the tutorial once per PlayerPrefs store, when a level starts. LevelStart looks up the
 * level UI and the fader and shows the offer through a fader callback. Nope and Yup each pass the
 * fader a callback that removes the offer.
 */
using UnityEngine;

[System.Serializable]
public class COD_OfferTutorial : MonoBehaviour
{
    public Transform body;
    private COD_UIMgr UIMgr;
    private COD_AdvancedFader levelFader;
    
    public virtual void LevelStart()
    {
        UIMgr = (COD_UIMgr) GameObject.Find("LevelUI").GetComponent(typeof(COD_UIMgr));
        levelFader = (COD_AdvancedFader) GameObject.Find("LevelFader").GetComponent(typeof(COD_AdvancedFader));
        
        Boo.Lang.ICallable func;
        // GetInt returns 0 when the key has never been set. The offer is also skipped while the
        // options menu flag is already up.
        if (PlayerPrefs.GetInt("TutorialOffered") == 0 && !UIMgr.optionsMenu)
        {
            this.transform.localPosition = UIMgr.transform.position;
            func = new CallableAction(delegate {
                body.gameObject.SetActive(true);

                Color color = body.renderer.material.color;
                color.a = 0.75f;
                body.renderer.material.color = color;
                
                levelFader.Fade(0, 5, null, false);
            });
            
            // Raising this flag keeps a second LevelStart from offering again during the same
            // fade.
            UIMgr.optionsMenu = true;
            levelFader.Fade(1, 2, func, true);
            
            // Saved right away, so the offer is not repeated even if the player never answers.
            PlayerPrefs.SetInt("TutorialOffered", 1);
            PlayerPrefs.Save();
        }
    }

    public virtual void Nope()
    {
        Boo.Lang.ICallable func = new CallableAction(delegate {
            UIMgr.optionsMenu = false;
            Destroy(gameObject);
            levelFader.Fade(0, 5, null, false);
        });
        
        levelFader.Fade(1, 5, func, true);
    }

    public virtual void Yup()
    {
        Boo.Lang.ICallable func = new CallableAction(delegate {
            // Unlike Nope, this does not clear optionsMenu here.
            UIMgr.Controls();
            Destroy(gameObject);
            levelFader.Fade(0, 5, null, false);
        });
        
        levelFader.Fade(1, 5, func, true);
    }

    /// <summary>
    /// Adapts a System.Action to Boo's ICallable so that it can be passed to the fader. Call
    /// ignores its arguments and returns null.
    /// </summary>
    private class CallableAction : Boo.Lang.ICallable
    {
        private System.Action action;

        public CallableAction(System.Action action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action();
            return null;
        }
    }
}
