/*
 * Gives a placeable block simple gravity. When it isn't dragged, two downward rays find the nearer
 * supporting surface, and a block more than half a unit above it falls with capped acceleration
 * until it rests there. If both rays stand on the same moving platform, the block is parented to
 * that platform instead. FixedUpdate computes the rest height and starts falls, Update moves the
 * block down, and a half-second timer sets sleeping.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_Blocks : MonoBehaviour
{
    private bool moved;

    private Vector3 position;

    private Vector3 lastPosition;

    public bool sleeping;

    private RaycastHit rightHit;

    private RaycastHit leftHit;

    private float rightDistance;

    private float leftDistance;

    private float maxY;

    private float maxDistance;

    private float speed;

    private bool falling;

    private COD_ItemPlacement placementScr;
    public LayerMask layerMask;
    public LayerMask katMask;

    private bool onPlatform;

    public bool debug;

    public Transform target;

    public COD_KatMovement kat;

    public COD_Blocks()
    {
        moved = true;
    }

    public virtual void Start()
    {
        // Samples position twice per second, so sleeping reflects movement over the last half
        // second rather than the last frame.
        InvokeRepeating("CheckMovement", 0, 0.5f);
        placementScr = GetComponent<COD_ItemPlacement>();
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = mesh.vertices;
        int i = 0;
        while (i < vertices.Length)
        {
            // Shifts every mesh vertex 0.52 back along z, then recomputes bounds so they match the
            // moved geometry.
            vertices[i].z = vertices[i].z - 0.52f;
            i++;
        }

        mesh.vertices = vertices;
        mesh.RecalculateBounds();
    }

    public virtual void CheckMovement()
    {
        position = transform.position;

        if (position == lastPosition)
        {
            sleeping = true;
        }
        else
        {
            sleeping = false;
        }

        lastPosition = transform.position;
    }

    public virtual void Update()
    {
        if (falling && !placementScr.dragging)
        {
            // Acceleration is 7 units per second squared, scaled by the global modifier and capped
            // at 35. At 60 frames per second with modifier 1, the cap is reached after 5 seconds.
            speed += 7 * Time.deltaTime * Utilities.physicsModifier;
            speed = Mathf.Clamp(speed, 0, 35);

            Vector3 targetPos = target.transform.position;
            targetPos.y = maxY;
            target.transform.position = targetPos;

            float newY = transform.position.y - speed * Time.deltaTime * Utilities.physicsModifier;
            Vector3 pos = transform.position;
            pos.y = newY;
            transform.position = pos;

            // Clamping to maxY stops overshoot on the final step, and the exact equality test
            // below holds because the clamp assigns maxY itself.
            float clampedY = Mathf.Clamp(transform.position.y, maxY, 10000);
            pos = transform.position;
            pos.y = clampedY;
            transform.position = pos;

            if (transform.position.y == maxY)
            {
                falling = false;
                speed = 0;
            }
        }
    }

    public virtual void FixedUpdate()
    {
        if (!placementScr.dragging)
        {
            // Rays start 1.475 right and 0.475 left of the pivot. A miss leaves the previous
            // distance in place, because each field is written only on a hit.
            if (Physics.Raycast(new Vector3(transform.position.x + 1.475f, transform.position.y, transform.position.z), Vector3.down, out rightHit, Mathf.Infinity, layerMask))
            {
                rightDistance = rightHit.distance;
            }

            if (Physics.Raycast(new Vector3(transform.position.x - 0.475f, transform.position.y, transform.position.z), Vector3.down, out leftHit, Mathf.Infinity, layerMask))
            {
                leftDistance = leftHit.distance;
            }

            // The shorter distance marks the higher surface, so the block rests on the closer
            // side. Example: left 2.0 and right 0.3 pick the right hit, giving maxDistance 0.3 and
            // no fall. Ties, including both zero, choose the right side.
            if (leftDistance < rightDistance)
            {
                maxY = leftHit.point.y + 0.5f;
                maxDistance = leftDistance;
            }
            else if (leftDistance >= rightDistance)
            {
                maxY = rightHit.point.y + 0.5f;
                maxDistance = rightDistance;
            }

            // A fall starts only for an unparented block more than half a unit above its rest
            // height. Speed restarts at zero, and layer 17 stays set until CheckKat clears it.
            if (!falling && maxDistance > 0.5f && transform.parent == null)
            {
                speed = 0;
                target.collider.enabled = true;
                falling = true;
                transform.tag = "Item";
                gameObject.layer = 17;
            }

            // Both rays must hit the same transform carrying COD_MovingPlatform, and that
            // transform must not already be the parent. The block then rides it at local y 1 on
            // the default layer.
            if (!falling && rightHit.collider && leftHit.collider && rightHit.collider.transform.GetComponent<COD_MovingPlatform>() && leftHit.collider.transform == rightHit.collider.transform && rightHit.collider.transform != transform.parent)
            {
                transform.parent = rightHit.collider.transform;
                onPlatform = true;

                Vector3 localPos = transform.localPosition;
                localPos.y = 1;
                transform.localPosition = localPos;

                transform.tag = "BG";
                gameObject.layer = 0;
            }
            else if (!rightHit.collider || !leftHit.collider || !rightHit.collider.transform.GetComponent<COD_MovingPlatform>() || !leftHit.collider.transform.GetComponent<COD_MovingPlatform>())
            {
                onPlatform = false;
            }
        }
        else
        {
            target.collider.enabled = false;

            Vector3 targetLocalPos = target.transform.localPosition;
            targetLocalPos.y = 0;
            target.transform.localPosition = targetLocalPos;

            falling = false;
            speed = 0;
        }

        if ((gameObject.layer != 0 && !falling) || onPlatform)
        {
            CheckKat();
        }
    }

    public virtual void CheckKat()
    {
        // Four rays along +z, starting 5 units in front, test corner offsets (0,0), (1,0), (0,1)
        // and (1,1). Only when none of them hits the kat mask does the block return to layer 0 and
        // disable the target collider.
        if (!Physics.Raycast(new Vector3(transform.position.x, transform.position.y, transform.position.z - 5), Vector3.forward, Mathf.Infinity, katMask))
        {
            if (!Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y, transform.position.z - 5), Vector3.forward, Mathf.Infinity, katMask))
            {
                if (!Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 5), Vector3.forward, Mathf.Infinity, katMask))
                {
                    if (!Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 5), Vector3.forward, Mathf.Infinity, katMask))
                    {
                        gameObject.layer = 0;
                        transform.tag = "Item";
                        target.collider.enabled = false;
                    }
                }
            }
        }
    }
}
