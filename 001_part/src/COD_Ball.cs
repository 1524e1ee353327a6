/*
 * A rolling ball that a COD_KatMovement "kat" can ride. KatEnter turns the ball toward the kat,
 * opens it, waits, and jumps the kat inside; KatEntered then hides the kat and starts polling
 * CheckMovement. While the kat is inside, FixedUpdate pushes the ball in `direction` whenever it
 * is grounded or in water, and adds torque and buoyancy in water. When the ball stops moving on
 * land, ExitSequence searches nearby grid cells for a free spot with a floor, and EjectKat jumps
 * the kat out to it. Pause and Enable follow `Utilities.physicsModifier` and save and restore the
 * rigidbody's velocities.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class COD_Ball : MonoBehaviour
{
    /// <summary>
    /// Its `inUse` flag is set for as long as the ball is occupied.
    /// </summary>
    private COD_ItemPlacement itemScr;
    /// <summary>
    /// Scales the one-second wait in KatEnter; Pause sets it to 0, which freezes that wait.
    /// </summary>
    public float kMod = 1;
    public bool paused;
    /// <summary>
    /// Velocities saved by Pause and put back by Enable.
    /// </summary>
    private Vector3 lastVelocity;
    private Vector3 lastAVelocity;
    private RaycastHit groundCheck;
    /// <summary>
    /// Recomputed every physics step from how many colliders the overlap sphere finds.
    /// </summary>
    public bool grounded;
    private COD_KatMovement kat;
    /// <summary>
    /// +1 pushes right and -1 pushes left; it also sets the torque sign and which side ExitSequence
    /// searches first.
    /// </summary>
    public int direction;
    public bool ballUsed;
    public bool katInside;
    private COD_Animator katAnimator;
    private Vector3 lastPosition;
    /// <summary>
    /// True while EjectKat runs; it blocks Flip, blocks pushing, and stops FixedUpdate pinning the
    /// kat to the centre.
    /// </summary>
    private bool exiting;
    private bool pointFound;
    /// <summary>
    /// Three slots holding side names in search order; ExitSequence fills them and EjectKat clears
    /// them.
    /// </summary>
    private Array priorityArray;
    private RaycastHit exitHit1;
    private RaycastHit exitHit2;
    public LayerMask layerMask;
    /// <summary>
    /// The landing point chosen by ExitSequence, used as the end of the kat's exit jump.
    /// </summary>
    private Vector3 exitPosition;
    private Ray katRay;
    private RaycastHit katRayhit;
    public Material normalMat;
    public bool inWater;
    /// <summary>
    /// Buoyancy state in water; it switches on and off at two probe depths.
    /// </summary>
    public bool sinking = true;
    /// <summary>
    /// Push multiplier: 1 on land and 2 in water.
    /// </summary>
    private float force = 1;
    public LayerMask waterMask;
    public LayerMask groundMask;
    private Transform hitBox;
    /// <summary>
    /// Played forward to open the ball and backward to close it.
    /// </summary>
    public Texture2D[] openFrames;

    public void Start ()
    {
        itemScr = (COD_ItemPlacement)transform.GetComponent (typeof(COD_ItemPlacement));
        hitBox = transform.FindChild ("HitBox");
        // Caps the spin rate so pushing cannot make the ball spin arbitrarily fast.
        rigidbody.maxAngularVelocity = 2;
        // Pre-sized with three slots so ExitSequence can assign indices 0 to 2 directly.
        priorityArray = new Array ();
        priorityArray.Push (null);
        priorityArray.Push (null);
        priorityArray.Push (null);
        kMod = 1;
        // `MeshFilter.mesh` gives this instance its own mesh copy. Every vertex is shifted 1.1
        // units along local negative z, and the bounds are recalculated so culling matches the
        // moved geometry.
        Mesh mesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
        Vector3[] verticies = mesh.vertices;
        for (int i = 0;i < verticies.Length;i ++)
        {
            verticies[i].z -= 1.1f;
        }
        mesh.vertices = verticies;
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Toggles only while a kat is assigned and no exit is running; any value other than 1 becomes
    /// 1.
    /// </summary>
    public void Flip () {
        if (kat != null && !exiting)
        {
            if (direction == 1)
            {
                direction = -1;
            } else {
                direction = 1;
            }
        }
    }

    public void FixedUpdate ()
    {
        // Forcing z to 0 every step keeps the ball on the 2D plane.
        Vector3 pos = transform.position;
        pos.z = 0;
        transform.position = pos;
        // The `paused` check makes each transition run only once, so velocities are not saved
        // again while already paused.
        if (Utilities.physicsModifier == 0 && !paused) 
        {
            Pause ();
        } else if (Utilities.physicsModifier != 0 && paused) {
            Enable ();
        }
        // Reset each step; it becomes true only if the overlap below finds a collider tagged
        // Water.
        inWater = false;
        Collider[] colls = Physics.OverlapSphere (transform.position, 1.52f, groundMask);
        foreach (Collider col in colls)
        {
            if (col == null) {continue;}
            if (col.transform.tag == "Water")
            {
                rigidbody.drag = 5;
                force = 2;
                inWater = true;
                break;
            }
        }
        // More than two overlapping colliders counts as grounded; zero, one or two counts as
        // airborne.
        if (colls.Length <= 2)
        {
            grounded = false;
        } else {
            grounded = true;
        }
        // Keeps the hidden kat at the ball's centre while riding; skipped during exit so EjectKat
        // can move it.
        if (katInside && !exiting) {kat.transform.localPosition = new Vector3 (0, 0, 0);}
        // Worked example for direction 1 on land: 15 right plus (2.5, 2.5) gives (17.5, 2.5) per
        // step; in water, with force 2, it is (35, 5).
        if (grounded || inWater)
        {
            if (katInside)
            {
                if (!paused && !exiting)
                {
                    if (direction == 1)
                    {
                        rigidbody.AddForce (Vector3.right * 15 * force);
                        rigidbody.AddForce ((Vector3.up + Vector3.right) * 2.5f * force);
                    } else {
                        rigidbody.AddForce (Vector3.left * 15 * force);
                        rigidbody.AddForce ((Vector3.up + Vector3.left) * 2.5f * force);
                    }
                }
            }
        }
        if (inWater)
        {
            // An impulse torque of -0.5·direction about z is applied every water step, so
            // direction 1 turns the ball clockwise.
            rigidbody.AddTorque (new Vector3 (0, 0, direction * -0.5f), ForceMode.Impulse);
            // A ray cast from z = -5 forward at 0.25 below the centre; hitting waterMask stops
            // sinking.
            if (Physics.Raycast (new Vector3 (transform.position.x, transform.position.y - 0.25f, -5), Vector3.forward, Mathf.Infinity, waterMask))
            {
                sinking = false;
            }
            // While floating, a lift of 40 per step applies until a ray 0.5 below the centre
            // misses water. The gap between the 0.25 and 0.5 probes makes the ball bob.
            if (!sinking)
            {
                rigidbody.AddForce (Vector3.up * 40);
                if (!Physics.Raycast (new Vector3 (transform.position.x, transform.position.y - 0.5f, -5), Vector3.forward, Mathf.Infinity, waterMask))
                {
                    sinking = true;
                }
            }
        } else {
            // Out of water, the sinking state, drag and push multiplier all return to their land
            // values.
            sinking = true;
            rigidbody.drag = 0;
            force = 1;
        }
    }

    /// <summary>
    /// Runs every 0.3 s through InvokeRepeating. Vector2.Distance drops z, so less than 0.00005
    /// units of xy movement since the last call, outside water, starts an exit attempt. If no spot
    /// is found, the next call tries again.
    /// </summary>
    public void CheckMovement ()
    {
        if (Vector2.Distance (transform.position, lastPosition) < 0.00005f && !inWater)
        {
            ExitSequence ();
        }
        lastPosition = transform.position;
    }

    public void ExitSequence ()
    {
        // Gravity is turned on before the search.
        rigidbody.useGravity = true;
        Vector3 hitPosition = transform.position;
        // Snaps to the centre of the grid cell the ball is in, e.g. x 3.7 becomes 3.5 and x -0.2
        // becomes -0.5.
        hitPosition.x = Mathf.Floor (hitPosition.x) + 0.5f;
        hitPosition.y = Mathf.Floor (hitPosition.y) + 0.5f;
        pointFound = false;
        // The side the ball is heading toward is tried first. "Top" matches neither branch below,
        // so only the Right and Left searches run.
        if (direction == 1)
        {
            priorityArray[0] = "Right";
            priorityArray[1] = "Left";
            priorityArray[2] = "Top";
        } else {
            priorityArray[0] = "Left";
            priorityArray[1] = "Right";
            priorityArray[2] = "Top";
        }
        for (int j = 0;j < priorityArray.length;j ++)
        {
            if (!pointFound)
            {
                if (object.Equals (priorityArray[j], "Right"))
                {
                    // Columns are tried nearest first (i = 0..2) and rows from k = -4 up to 2.
                    // Rays from z = -5 forward 20 units probe each cell. A candidate needs a 2×2
                    // block of empty cells with both cells under it solid.
                    for (int i = 0;i < 3;i ++)
                    {
                        if (!pointFound)
                        {
                            for (int k = -4;k < 3;k ++)
                            {
                                if (!pointFound)
                                {
                                    // Worked example: hitPosition (3.5, 2.5) with i = 0 and k = -4
                                    // needs (4.5, -1.5), (5.5, -1.5), (4.5, -0.5) and (5.5, -0.5)
                                    // empty, and (4.5, -2.5) and (5.5, -2.5) hit.
                                    if (
                                    
                                        !Physics.Raycast (new Vector3 (hitPosition.x + 1 + i, hitPosition.y + k, -5), Vector3.forward, 20, layerMask) &&
                                        !Physics.Raycast (new Vector3 (hitPosition.x + 2 + i, hitPosition.y + k, -5), Vector3.forward, 20, layerMask) &&
                                        !Physics.Raycast (new Vector3 (hitPosition.x + 1 + i, hitPosition.y + 1 + k, -5), Vector3.forward, 20, layerMask) &&
                                        !Physics.Raycast (new Vector3 (hitPosition.x + 2 + i, hitPosition.y + 1 + k, -5), Vector3.forward, 20, layerMask) &&
                                        Physics.Raycast (new Vector3 (hitPosition.x + 1 + i, hitPosition.y - 1 + k, -5), Vector3.forward, out exitHit1, 20, layerMask) &&
                                        Physics.Raycast (new Vector3 (hitPosition.x + 2 + i, hitPosition.y - 1 + k, -5), Vector3.forward, out exitHit2, 20, layerMask)
                
                                    )
                                    {
                                        // The ball's own HitBox child does not count as floor.
                                        if (exitHit1.collider.transform != hitBox && exitHit2.collider.transform != hitBox)
                                        {
                                            // A floor on an awake COD_RigidBody may move away, so
                                            // `continue` skips to the next row.
                                            if (exitHit1.collider.rigidbody != null)
                                            {
                                                COD_RigidBody rb = (COD_RigidBody)exitHit1.collider.transform.GetComponent (typeof(COD_RigidBody));
                                                if (rb != null && !rb.sleeping) {continue;}
                                            }
                                            if (exitHit2.collider.rigidbody != null)
                                            {
                                                COD_RigidBody rb2 = (COD_RigidBody)exitHit2.collider.transform.GetComponent (typeof(COD_RigidBody));
                                                if (rb2 != null && !rb2.sleeping) {continue;}
                                            }
                                            
                                            // Floors tagged Bounds or carrying a Lightning
                                            // component are rejected.
                                            if (exitHit1.collider.tag == "Bounds" || exitHit2.collider.tag == "Bounds") {continue;}
                                            if (exitHit1.collider.transform.GetComponent (typeof(Lightning)) != null || exitHit2.collider.transform.GetComponent (typeof(Lightning)) != null) {continue;}
                                            Vector3 point = new Vector3 (hitPosition.x + 1 + i, hitPosition.y + k, 0);
                                            float distance = Vector3.Distance (transform.position, point);
                                            // The candidate is also rejected if anything on
                                            // layerMask lies on the straight line from the ball
                                            // centre to it.
                                            if  (Physics.Raycast(transform.position, point - transform.position, out katRayhit, distance, layerMask))
                                            {
                                                continue;
                                            }
                                            pointFound = true;
                                            // On the right side, the kat lands in the nearer
                                            // column of the block.
                                            exitPosition = new Vector3 (hitPosition.x + 1 + i, hitPosition.y + k, 0);
                                            // Ejection runs as a coroutine; `return` ends the
                                            // search at the first spot found.
                                            StartCoroutine (EjectKat (1));
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Mirrors the Right search, with columns at x-1-i and x-2-i.
                if (object.Equals (priorityArray[j], "Left"))
                {
                    for (int i = 0;i < 3;i ++)
                    {
                        if (!pointFound)
                        {
                            for (int k = -4;k < 3;k ++)
                            {
                                if (!pointFound)
                                {
                                    if (
                                    
                                        !Physics.Raycast (new Vector3 (hitPosition.x - 1 - i, hitPosition.y + k, -5), Vector3.forward, 20, layerMask) &&
                                        !Physics.Raycast (new Vector3 (hitPosition.x - 2 - i, hitPosition.y + k, -5), Vector3.forward, 20, layerMask) &&
                                        !Physics.Raycast (new Vector3 (hitPosition.x - 1 - i, hitPosition.y + 1 + k, -5), Vector3.forward, 20, layerMask) &&
                                        !Physics.Raycast (new Vector3 (hitPosition.x - 2 - i, hitPosition.y + 1 + k, -5), Vector3.forward, 20, layerMask) &&
                                        Physics.Raycast (new Vector3 (hitPosition.x - 1 - i, hitPosition.y - 1 + k, -5), Vector3.forward, out exitHit1, 20, layerMask) &&
                                        Physics.Raycast (new Vector3 (hitPosition.x - 2 - i, hitPosition.y - 1 + k, -5), Vector3.forward, out exitHit2, 20, layerMask)
                
                                    )
                                    {
                                        if (exitHit1.collider.transform != hitBox && exitHit2.collider.transform != hitBox)
                                        {
                                            if (exitHit1.collider.rigidbody != null)
                                            {
                                                COD_RigidBody rb = (COD_RigidBody)exitHit1.collider.transform.GetComponent (typeof(COD_RigidBody));
                                                if (rb != null && !rb.sleeping) {continue;}
                                            }
                                            if (exitHit2.collider.rigidbody != null)
                                            {
                                                COD_RigidBody rb2 = (COD_RigidBody)exitHit2.collider.transform.GetComponent (typeof(COD_RigidBody));
                                                if (rb2 != null && !rb2.sleeping) {continue;}
                                            }
                                            
                                            if (exitHit1.collider.tag == "Bounds" || exitHit2.collider.tag == "Bounds") {continue;}
                                            if (exitHit1.collider.transform.GetComponent (typeof(Lightning)) != null || exitHit2.collider.transform.GetComponent (typeof(Lightning)) != null) {continue;}
                                            Vector3 point = new Vector3 (hitPosition.x  - 1 - i, hitPosition.y+ k, 0);
                                            float distance = Vector3.Distance (transform.position, point);
                                            if  (Physics.Raycast(transform.position, point - transform.position, out katRayhit, distance, layerMask))
                                            {
                                                continue;
                                            }
                                            pointFound = true;
                                            // Unlike the right side, the landing point is the
                                            // farther column x-2-i, while line of sight was tested
                                            // to x-1-i.
                                            exitPosition = new Vector3 (hitPosition.x - 2 - i, hitPosition.y + k, 0);
                                            StartCoroutine (EjectKat (-1));
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Claims the ball and the kat, turns the ball, opens it, waits, then jumps the kat in over 0.5
    /// s and hands off to KatEntered.
    /// </summary>
    public IEnumerator KatEnter (COD_KatMovement k)
    {
        kat = k;
        katAnimator = (COD_Animator)kat.GetComponent (typeof(COD_Animator));
        kat.currentVehicle = gameObject;
        kat.target = Vector3.zero;
        kat.acting = true;
        ballUsed = true;
        itemScr.inUse = true;
        // Gravity is off while the ball turns, so it stays put during entry.
        rigidbody.useGravity = false;
        Vector3 targetDir = kat.transform.position - transform.position;
        // Forward stays fixed and the up axis is aimed at the kat, so the ball only rotates about
        // z. RotateTowards at 260°/s reaches the exact target, which ends the loop.
        Quaternion targetRot = Quaternion.LookRotation (transform.forward, targetDir);
        while (transform.rotation != targetRot)
        {
            transform.rotation = Quaternion.RotateTowards (transform.rotation, targetRot, 260 * Time.deltaTime);
            yield return null;
        }
        StopCoroutine ("Animate");
        StartCoroutine (Animate (true));
        
        // The kat is released while the ball is open. The one-second wait advances by `kMod`, so
        // it stalls while paused.
        kat.acting = false;
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * kMod;
            yield return null;
        }
        kat.acting = true;
        katAnimator.Jump (0.35f);
        
        Vector3 sPos = kat.transform.position;
        // Entry ends at the ball centre offset by -0.5 in x and y, the same spot EjectKat starts
        // from.
        Vector3 ePos = new Vector3 (transform.position.x - 0.5f, transform.position.y - 0.5f, transform.position.z);
        float progress = 0.0f;
        while (kat.transform.position != ePos)
        {
            // `progress` grows after each yield, so the first frame uses frac 0. Vector3.Lerp
            // clamps frac at 1, so after 0.5 s the kat sits exactly on ePos and the loop ends,
            // shrunk to 0.75 scale.
            float frac = progress / 0.5f;
            kat.transform.localScale = Vector3.Lerp (new Vector3 (1, 1, 1), new Vector3 (0.75f, 0.75f, 0.75f), frac);
            kat.transform.position = Vector3.Lerp (sPos, ePos, frac);
            yield return null;
            progress += Time.deltaTime;
        }
        rigidbody.useGravity = true;
        StartCoroutine (KatEntered ());
    }
    
    /// <summary>
    /// Each frame lasts 0.5/7 s, so seven frames take about 0.5 s. Closing plays from the last
    /// frame down to index 1, then restores normalMat.
    /// </summary>
    public IEnumerator Animate (bool open)
    {
        if (open)
        {
            for (int i = 0;i < openFrames.Length;i ++)
            {
                renderer.material.mainTexture = openFrames[i];
                yield return new WaitForSeconds (0.5f / 7);
            }
        } else {
            for (int i = openFrames.Length - 1;i > 0;i --)
            {
                renderer.material.mainTexture = openFrames[i];
                yield return new WaitForSeconds (0.5f / 7);
            }
            renderer.material = normalMat;
        }
    }

    /// <summary>
    /// Waits out any pause, then hides the kat, turns off its collider and parents it to the ball.
    /// CheckMovement polling starts after 1 s, and the close animation plays.
    /// </summary>
    public IEnumerator KatEntered ()
    {
        kat.acting = false;
        while (paused)
        {
            yield return null;
        }
        kat.transform.renderer.enabled = false;
        kat.transform.collider.enabled = false;
        kat.transform.parent = transform;
        kat.transform.localPosition = new Vector3 (0, 0, 0);
        // The ball starts rolling the way the kat faced.
        direction = kat.direction;
        katInside = true;
        kat.katBusy = false;
        InvokeRepeating ("CheckMovement", 1, 0.3f);
        StopCoroutine ("Animate");
        StartCoroutine (Animate (false));
    }
    
    /// <summary>
    /// Waits one frame, then invokes the callback with no arguments.
    /// </summary>
    public IEnumerator PauseCheck (Boo.Lang.ICallable cB)
    {
        yield return null;
        cB.Call(new object[0]);
    }

    /// <summary>
    /// `ejD` is the exit side, 1 for right and -1 for left; the kat is flipped to face it if
    /// needed.
    /// </summary>
    public IEnumerator EjectKat (int ejD)
    {
        
        // Stops the CheckMovement polling so ExitSequence does not start another ejection.
        CancelInvoke();
        exiting = true;
        kat.acting = true;
        Vector3 targetDir = exitPosition - transform.position;
        // Turns the ball's up axis toward the exit point, as on entry.
        Quaternion targetRot = Quaternion.LookRotation (transform.forward, targetDir);
        while (transform.rotation != targetRot)
        {
            transform.rotation = Quaternion.RotateTowards (transform.rotation, targetRot, 260 * Time.deltaTime);
            yield return null;
        }
        StopCoroutine ("Animate");
        StartCoroutine (Animate (true));
        // This 0.75 s wait uses unscaled deltaTime, unlike the `kMod` wait in KatEnter.
        float t = 0;
        while (t < 0.75f)
        {
            t += Time.deltaTime;
            yield return null;
        }
        rigidbody.isKinematic = false;
        // The kat reappears at the same offset where entry ended.
        kat.transform.position = new Vector3 (transform.position.x - 0.5f, transform.position.y - 0.5f, transform.position.z);
        if (kat.direction != ejD)
        {
            kat.Flip ();
        }
        kat.transform.parent = null;
        kat.transform.renderer.enabled = true;
        pointFound = false;

        exiting = false;
        katInside = false;
        // Zeroing the x and z Euler angles leaves the kat only its y rotation after riding a
        // spinning parent.
        Vector3 angles = kat.transform.eulerAngles;
        angles.x = 0;
        kat.transform.eulerAngles = angles;
        angles = kat.transform.eulerAngles;
        angles.z = 0;
        kat.transform.eulerAngles = angles;
        kat.transform.renderer.enabled = true;
        // Clears the search order until the next ExitSequence.
        priorityArray[0] = null;
        priorityArray[1] = null;
        priorityArray[2] = null;
        katAnimator.Jump (0.35f);
        float progress = 0.0f;
        Vector3 sPos = kat.transform.position;
        while (kat.transform.position != exitPosition)
        {
            // Same 0.5 s jump as entry, growing the kat back from 0.75 to full scale.
            float frac = progress / 0.5f;
            kat.transform.localScale = Vector3.Lerp (new Vector3 (0.75f, 0.75f, 0.75f), new Vector3 (1, 1, 1), frac);
            kat.transform.position = Vector3.Lerp (sPos, exitPosition, frac);
            yield return null;
            progress += Time.deltaTime;
        }
        StopCoroutine ("Animate");
        StartCoroutine (Animate (false));
        katAnimator.Pause ();
        kat.transform.collider.enabled = true;
        // Setting the target to the kat's current spot keeps it from walking toward an old target.
        kat.target = kat.transform.position;
        angles = kat.transform.eulerAngles;
        angles.x = 0;
        kat.transform.eulerAngles = angles;
        angles = kat.transform.eulerAngles;
        angles.z = 0;
        kat.transform.eulerAngles = angles;
        kat.acting = false;
        kat.currentVehicle = null;
        kat.canPulse = true;
        kat.canMove = true;
        // Frees the ball for reuse and resets `paused` and `kMod`.
        ballUsed = false;
        itemScr.inUse = false;
        paused = false;
        kMod = 1;
    }
    /// <summary>
    /// Zeroing `kMod` freezes KatEnter's wait. The rigidbody turns kinematic and its velocities are
    /// saved. CancelInvoke stops every invoke on this behaviour, including CheckMovement.
    /// </summary>
    public void Pause ()
    {
        kMod = 0;
        paused = true;
        rigidbody.isKinematic = true;
        lastVelocity = rigidbody.velocity;
        lastAVelocity = rigidbody.angularVelocity;
        if (IsInvoking ("CheckMovement")) {CancelInvoke();}
    }
    /// <summary>
    /// Restores the saved motion. CheckMovement restarts after 0.7 s only while the kat is riding
    /// and not exiting.
    /// </summary>
    public void Enable ()
    {
        kMod = 1;
        paused = false;
        rigidbody.isKinematic = false;
        rigidbody.velocity = lastVelocity;
        rigidbody.angularVelocity = lastAVelocity;
        if (katInside && !exiting && !IsInvoking ("CheckMovement")) {InvokeRepeating ("CheckMovement", 0.7f, 0.3f);}
    }
}    
