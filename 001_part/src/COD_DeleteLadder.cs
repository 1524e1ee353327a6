/*
 * Forwards a press to the COD_Ladder on its grandparent by calling Release; the release handler
 * does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_DeleteLadder : MonoBehaviour
{
    private COD_Ladder pScr;

    public virtual void Start()
    {
        pScr = transform.parent.parent.GetComponent<COD_Ladder>();
    }

    public virtual void Down()
    {
        pScr.Release();
    }

    public virtual void Up()
    {
    }
}
