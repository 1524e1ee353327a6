/*
 * Forwards a press on this object to the COD_ItemPlacement on its grandparent by calling Refund;
 * releasing does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_DeleteItem : MonoBehaviour
{
    private COD_ItemPlacement pScr;

    public virtual void Start()
    {
        pScr = transform.parent.parent.GetComponent<COD_ItemPlacement>();
    }

    public virtual void Down()
    {
        pScr.Refund();
    }

    public virtual void Up()
    {
    }
}
