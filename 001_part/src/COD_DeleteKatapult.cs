/*
 * Looks up the COD_Katapult_GCheck on its grandparent at start; both the press and release
 * handlers have empty bodies.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_DeleteKatapult : MonoBehaviour
{
    private COD_Katapult_GCheck pScr;

    public virtual void Start()
    {
        pScr = transform.parent.parent.GetComponent<COD_Katapult_GCheck>();
    }

    public virtual void Down()
    {
    }

    public virtual void Up()
    {
    }
}
