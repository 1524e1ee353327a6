/*
 * Looks up COD_OfferTutorial on the grandparent at each interaction and calls Yup.
 */
using UnityEngine;

[System.Serializable]
public class COD_TutorialOpen : MonoBehaviour {

	public virtual void  Interact (){
		COD_OfferTutorial pScr = (this.transform.parent.parent.GetComponent(typeof(COD_OfferTutorial)) as COD_OfferTutorial);
		pScr.Yup();
	}
}
