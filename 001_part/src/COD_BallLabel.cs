/*
 * Each frame, pins this object to its parent's x and to the parent's y plus offset, and zeroes its
 * rotation so it never turns with the parent.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_BallLabel : MonoBehaviour
{
    public float offset;

    public virtual void Update()
    {
        var x = transform.parent.position.x;
        Vector3 pos = transform.position;
        pos.x = x;
        transform.position = pos;

        float y = transform.parent.position.y + offset;
        pos = transform.position;
        pos.y = y;
        transform.position = pos;

        transform.eulerAngles = new Vector3(0, 0, 0);
    }
}
