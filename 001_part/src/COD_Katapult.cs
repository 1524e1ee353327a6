/*
 * Launches the kat from a placed cannon. Enter pulls the kat into the barrel over half a second,
 * FireDelay waits 1.5 seconds of unpaused time, and Fire then waits for the kat to be enabled and
 * throws it with a fixed velocity change in the facing direction. Rotate flips that direction,
 * Update swings the barrel toward the matching angle, and the trajectory line is rebuilt every
 * physics step from the same launch velocity. Supports stay locked and the item is marked in use
 * from entry until the shot.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class COD_Katapult : MonoBehaviour
{
    public int direction;

    private Transform secCol;

    private Transform ghost;

    public Transform ghostBarrel;

    public Transform firePoint;

    public Transform barrel;

    public Material barrelMat;

    public Transform entry;

    public Material bValid;

    public Material bInvalid;

    private COD_ItemPlacement itemScr;

    public COD_Katapult_GCheck groundCheck;

    private COD_KatMovement kat;

    private COD_Animator katAnimator;

    public bool firing;

    private bool fire;

    private bool loaded;

    private Vector3 kPos;

    public ParticleSystem fireEffect;

    public bool showTraj;

    public LayerMask trajMask;

    private LineRenderer trajectory;

    private float kMod;

    public COD_Katapult()
    {
        showTraj = true;
    }

    public virtual void Start()
    {
        kMod = 1;
        // Direction is forced to 1 at start, whatever value was serialized, and the ghost barrel
        // is set to match.
        direction = 1;

        Vector3 angles = ghostBarrel.transform.localEulerAngles;
        angles.z = -20;
        ghostBarrel.transform.localEulerAngles = angles;

        secCol = transform.FindChild("SecondaryCollider");
        ghost = transform.FindChild("Ghost");
        trajectory = GetComponent<LineRenderer>();
        itemScr = GetComponent<COD_ItemPlacement>();
        ShowTraj();
    }

    public virtual void Rotate()
    {
        // The ghost barrel snaps to the new angle at once, while the real barrel follows gradually
        // in Update. Direction 1 aims at -20 degrees and -1 at 20.
        if (direction == 1)
        {
            direction = -1;

            Vector3 angles = ghostBarrel.transform.localEulerAngles;
            angles.z = 20;
            ghostBarrel.transform.localEulerAngles = angles;
        }
        else
        {
            direction = 1;

            Vector3 angles = ghostBarrel.transform.localEulerAngles;
            angles.z = -20;
            ghostBarrel.transform.localEulerAngles = angles;
        }
    }

    public virtual void Update()
    {
        if (direction == 1)
        {
            // MoveTowardsAngle handles wraparound, so a stored angle of 340 already counts as -20.
            // The barrel turns at most 200 degrees per second.
            float z = Mathf.MoveTowardsAngle(barrel.transform.localEulerAngles.z, -20, 200 * Time.deltaTime);
            Vector3 angles = barrel.transform.localEulerAngles;
            angles.z = z;
            barrel.transform.localEulerAngles = angles;
        }
        else
        {
            float z = Mathf.MoveTowardsAngle(barrel.transform.localEulerAngles.z, 20, 200 * Time.deltaTime);
            Vector3 angles = barrel.transform.localEulerAngles;
            angles.z = z;
            barrel.transform.localEulerAngles = angles;
        }
    }

    public virtual IEnumerator Enter( COD_KatMovement katScr )
    {
        kat = katScr;
        kat.inWater = false;
        kat.canFloat = false;
        kat.canPaddle = false;
        kat.aboveSurface = false;
        katAnimator = kat.transform.GetComponent<COD_Animator>();
        groundCheck.LockSupports();
        itemScr.inUse = true;
        kat.currentVehicle = gameObject;
        kPos = new Vector3(transform.position.x + 0.5f, transform.position.y, kat.transform.position.z);
        kat.acting = true;
        firing = true;
        loaded = false;
        katAnimator.Jump(0.5f);

        float frac = 0;
        float progress = 0;
        Vector3 startPos = kat.transform.position;
        while (frac < 1f)
        {
            // Progress runs over 0.5 seconds. The last pass reaches or passes frac 1, and Lerp
            // clamps it, leaving the kat at kPos shrunk to 0.75.
            frac = progress / 0.5f;
            kat.transform.position = Vector3.Lerp(startPos, kPos, frac);
            kat.transform.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(0.75f, 0.75f, 0.75f), frac);
            progress += Time.deltaTime;
            yield return null;
        }

        kat.acting = false;
        StartCoroutine_Auto(FireDelay());
    }

    public virtual IEnumerator FireDelay()
    {
        float t = 0;
        while (t < 1.5f)
        {
            // kMod is 0 after Pause and 1 after Enable, so the countdown freezes while paused.
            t += Time.deltaTime * kMod;
            yield return null;
        }

        StartCoroutine_Auto(Fire());
    }

    public virtual void Enable()
    {
        kMod = 1;
    }

    public virtual void Pause()
    {
        kMod = 0;
    }

    public virtual IEnumerator Fire()
    {
        // Firing waits on katEnabled, so a disabled kat stays inside until it is re-enabled.
        while (!kat.katEnabled)
        {
            yield return null;
        }

        kat.currentVehicle = null;
        kat.acting = true;
        kat.transform.localScale = new Vector3(1, 1, 1);
        // Places the kat half a unit down and left of the fire point on z 0, then restores physics
        // and widens the collider to 1.25 by 1.25 for flight.
        kat.transform.position = new Vector3(firePoint.position.x - 0.5f, firePoint.position.y - 0.5f, 0);
        kat.transform.collider.enabled = true;
        kat.transform.rigidbody.isKinematic = false;
        kat.transform.rigidbody.useGravity = true;
        kat.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

        Vector3 size = kat.katCollider.size;
        size.x = 1.25f;
        kat.katCollider.size = size;

        size = kat.katCollider.size;
        size.y = 1.25f;
        kat.katCollider.size = size;

        Vector3 center = kat.katCollider.center;
        center.y = 0.125f;
        kat.katCollider.center = center;

        kat.katapulting = true;
        kat.landed = false;
        kat.sleepCheck = true;

        if (kat.direction != direction)
        {
            kat.Flip();
        }

        groundCheck.ReleaseSupports();
        itemScr.inUse = false;
        firing = false;
        kat.CannonBall(true);
        fireEffect.Emit(20);
        // VelocityChange sets the launch speed regardless of mass. UpdateTrajectory uses the same
        // (6 × direction, 14) vector, so the preview and the shot share a start velocity.
        kat.transform.rigidbody.AddForce(new Vector3(6 * direction, 14, 0), ForceMode.VelocityChange);
    }

    public virtual void FixedUpdate()
    {
        if (showTraj)
        {
            UpdateTrajectory();
        }
    }

    public virtual void ShowTraj()
    {
        trajectory.enabled = true;
        showTraj = true;
    }

    public virtual void HideTraj()
    {
        showTraj = false;
        trajectory.enabled = false;
    }

    public virtual void UpdateTrajectory()
    {
        trajectory.SetVertexCount(180);
        Vector3 firePos = firePoint.transform.position;
        Vector3 pos = new Vector3(firePos.x, firePos.y, 0);
        int i = 0;
        while (i < 180)
        {
            // Each vertex is the predicted position after i fixed steps. A sphere of radius 0.625
            // is swept from the previous vertex to it to find the first obstacle other than this
            // cannon.
            Vector3 point = GetTrajectoryPoint(new Vector3(firePoint.transform.position.x, firePoint.transform.position.y, 0), new Vector3(6 * direction, 14, 0), i, Physics.gravity);
            Vector3 dir = point - pos;
            dir.Normalize();

            float distance = Vector3.Distance(point, pos);
            RaycastHit raycastHit;

            if (Physics.SphereCast(pos, 0.625f, dir, out raycastHit, distance, trajMask) && raycastHit.collider.transform != transform)
            {
                // On a hit, the line ends one unit along the segment from the previous point at z
                // 5, and the vertex count is cut to i + 1.
                Vector3 newPoint = pos + dir;
                newPoint.z = 5;
                trajectory.SetPosition(i, newPoint);
                trajectory.SetVertexCount(i + 1);
                break;
            }

            pos = point;
            trajectory.SetPosition(i, point);

            i++;
        }
    }

    public virtual void GhostChange( bool valid )
    {
        // While placing, the entry is hidden and the barrel is tinted by validity; GhostRemove
        // undoes both.
        entry.renderer.enabled = false;

        if (valid)
        {
            barrel.renderer.material = bValid;
        }
        else
        {
            barrel.renderer.material = bInvalid;
        }
    }

    public virtual void GhostRemove()
    {
        entry.renderer.enabled = true;
        barrel.renderer.material = barrelMat;
    }

    public virtual void HideAll()
    {
        entry.renderer.enabled = false;
        barrel.renderer.enabled = false;
        secCol.collider.enabled = false;
        trajectory.enabled = false;
    }

    public virtual Vector3 GetTrajectoryPoint( Vector3 startingPosition, Vector3 initialVelocity, float timestep, Vector3 gravity )
    {
        // Closed form of stepping velocity before position on each fixed step: after n steps, p =
        // p0 + n·dt·v + n(n+1)/2·dt²·g. Example with dt 0.02, direction 1 and gravity (0,-9.81,0):
        // n = 50 gives x +6 and y 14 − 1275·0.0004·9.81 ≈ 14 − 5.00 = 9.00.
        float t = Time.fixedDeltaTime;
        Vector3 stepVelocity = t * initialVelocity;
        Vector3 stepGravity = t * t * gravity;

        return startingPosition + timestep * stepVelocity + (timestep * timestep + timestep) * stepGravity / 2f;
    }
}
