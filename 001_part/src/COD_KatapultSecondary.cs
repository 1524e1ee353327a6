/*
 * Caches the COD_ItemPlacement found on its parent when the object starts.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_KatapultSecondary : MonoBehaviour
{
    private COD_ItemPlacement mgr;

    public virtual void Start()
    {
        mgr = transform.parent.GetComponent<COD_ItemPlacement>();
    }
}
