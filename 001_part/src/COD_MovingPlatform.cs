/*
 * Drives a button- or level-activated platform that steps back and forth between its start
 * position and endPoint, one world unit at a time, carrying the kat when it climbs aboard. Update
 * moves toward target, and each time target is reached SensorPulse raycasts ahead for hazards and
 * either sets the next one-unit target or marks the platform obstructed and retries through
 * ObstructionCheck. At either end SwitchDir flips direction, pauses, and either ejects a riding
 * kat or resumes after a delay. KatEnter and EnterProcess board the kat onto a free two-column
 * slot, while FixedUpdate watches for the kat leaving and for the platform becoming free again.
 * Shared flags such as paused, obstructed, katOnboard, katStuck and raycasting coordinate these
 * coroutines, and the transform tag and layer change to match each state.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_MovingPlatform : MonoBehaviour {
    /// <summary>
    /// Start only picks the enabled material when this is true; platformEnabled itself is set later
    /// by LevelStart.
    /// </summary>
    public bool autoEnable = false;
    /// <summary>
    /// When true, FixedUpdate, SwitchDir, CheckInput and LevelStart leave paused set, so the
    /// platform starts moving once EnterProcess finishes boarding the kat.
    /// </summary>
    public bool waitForKat = false;
    /// <summary>
    /// Update does nothing while this is false; it becomes true only through CheckInput or
    /// LevelStart.
    /// </summary>
    private bool platformEnabled;
    /// <summary>
    /// Expected to be -1, 0 or 1: SwitchDir only negates ±1, and SensorPulse tests yDir before
    /// xDir, so a non-zero yDir decides the axis.
    /// </summary>
    public int yDir;
    public int xDir;
    /// <summary>
    /// World position of the far end; when the platform reaches it, Update starts SwitchDir.
    /// </summary>
    public Vector3 endPoint;
    /// <summary>
    /// Bounds used by Update's Mathf.Clamp so a frame's movement stops exactly on target;
    /// SensorPulse sets them for the moving axis, and Start sets ±1000 for an unused axis so it is
    /// never restricted.
    /// </summary>
    private float maxX;
    private float maxY;
    private float minX;
    private float minY;
    /// <summary>
    /// destination alternates between startPoint and endPoint in SwitchDir.
    /// </summary>
    private Vector3 startPoint;
    private Vector3 destination;
    /// <summary>
    /// Next one-unit step, rounded to tenths by SensorPulse; it starts at the spawn position, so
    /// the first Update that runs calls SensorPulse at once.
    /// </summary>
    public Vector3 target;
    /// <summary>
    /// Stops Update; set by SwitchDir at each end and cleared by SensorPulse, FixedUpdate,
    /// CheckInput, SwitchDir, EnterProcess or LevelStart.
    /// </summary>
    public bool paused = true;
    /// <summary>
    /// Set by Pause and cleared by Enable or by FixedUpdate once no kat rides; while true
    /// SensorPulse does nothing and EjectKat waits.
    /// </summary>
    public bool stopped = false;
    /// <summary>
    /// While true, Update starts no new SensorPulse and ObstructionCheck keeps rescheduling itself.
    /// </summary>
    private bool katPause;
    /// <summary>
    /// Set by SensorPulse when the next step is blocked; Update skips movement until a later pulse
    /// clears it.
    /// </summary>
    public bool obstructed = false;
    /// <summary>
    /// True from KatEnter until EnterProcess finishes; SwitchDir will not resume the platform while
    /// it is set.
    /// </summary>
    private bool katActions;
    private COD_KatMovement kat;
    private COD_Animator katAnimator;
    private bool katEntering = false;
    /// <summary>
    /// Set when the kat is detected or finishes boarding; cleared by FixedUpdate or KatEscape.
    /// </summary>
    public bool katOnboard = false;
    /// <summary>
    /// Marks a kat that is detected on board or being ejected, so EjectKat is started at most once
    /// per obstruction.
    /// </summary>
    public bool katStuck = false;
    public int width;
    /// <summary>
    /// Local x column where the kat settles (0, 1 or 2); the kat then covers katPoint and katPoint
    /// + 1.
    /// </summary>
    private int katPoint;
    private Vector3 Ray1;
    private Vector3 Ray2;
    private Vector3 Ray3;
    private Vector3 Ray4;
    /// <summary>
    /// Gate for Update's movement, true only after SensorPulse finds the next step clear.
    /// </summary>
    public bool canMove = false;
    /// <summary>
    /// Set by KatEnter so SwitchDir's delayed restart is skipped while boarding; cleared by Update
    /// at each end.
    /// </summary>
    private bool interrupt;
    /// <summary>
    /// Tells FixedUpdate to watch for the kat leaving; SensorPulse also uses it to call ToPlatform
    /// once per detection.
    /// </summary>
    private bool raycasting = false;
    /// <summary>
    /// Hazards checked below the platform and in front of it when it moves without a rider.
    /// </summary>
    public LayerMask layerMask;
    /// <summary>
    /// Used only to detect the kat above or beside the platform.
    /// </summary>
    public LayerMask katMask;
    /// <summary>
    /// Solid things checked in the path of a loaded platform and for free space when boarding.
    /// </summary>
    public LayerMask recoverMask;
    /// <summary>
    /// buttonsRequired counts RegisterButton calls, buttonsDown counts buttons currently pressed;
    /// CheckInput compares them.
    /// </summary>
    private int buttonsRequired;
    private int buttonsDown;
    /// <summary>
    /// Set when KatEnter finds no free two-column slot; FixedUpdate keeps the platform tagged
    /// "Terrain" until two adjacent columns clear.
    /// </summary>
    private bool full;

    public Material enabledMatH;
    public Material disabledMatH;

    public Material enabledMatV;
    public Material disabledMatV;

    public Material enabledMatDNR;
    public Material disabledMatDNR;
    public Material enabledMatUNR;
    public Material disabledMatUNR;
    public Material enabledMatLNR;
    public Material disabledMatLNR;
    public Material enabledMatRNR;
    public Material disabledMatRNR;
    private Material enabledMat;
    private Material disabledMat;

    [System.NonSerialized]
    public bool waitingForKat = false;

    /// <summary>
    /// Picks materials from the dominant axis, sets the initial tag, and records the two end points
    /// and the kat reference.
    /// </summary>
    public void Start () {
        // For example xDir = 1, yDir = 0 picks the horizontal set; ties, including both zero, pick
        // the vertical set.
        if (Mathf.Abs(xDir) > Mathf.Abs(yDir)) {
            enabledMat = enabledMatH;
            disabledMat = disabledMatH;
        } else {
            enabledMat = enabledMatV;
            disabledMat = disabledMatV;
        }

        paused = true;
        // A platform that is not auto-enabled stays disabled until CheckInput counts enough
        // pressed buttons.
        if (autoEnable == false) {
            renderer.material = disabledMat;
            transform.tag = "Terrain";
            platformEnabled = false;
        } else {
            renderer.material = enabledMat;
        }

        // target equals the current position, so the first enabled Update sees position == target
        // and calls SensorPulse to plan a step.
        target = transform.position;
        startPoint = transform.position;
        destination = endPoint;

        // Assumes a scene object named "Kat" carrying COD_KatMovement; Find would return null
        // otherwise.
        var katObject = GameObject.Find("Kat");
        kat = (COD_KatMovement)katObject.GetComponent(typeof(COD_KatMovement));

        // Limits for the moving axis are left for SensorPulse to set before canMove allows any
        // motion.
        if (yDir == 0) {
            maxY = 1000;
            minY = -1000;
        }

        if (xDir == 0) {
            maxX = 1000;
            minX = -1000;
        }
    }

    /// <summary>
    /// Runs only while enabled, unpaused and unobstructed; it moves toward target, plans the next
    /// step on arrival, and flips direction at destination.
    /// </summary>
    public void Update () {
        if (platformEnabled == true && paused == false && obstructed == false) {
            //While platform is not at destination
            if (transform.position != destination) {
                //While platform is still moving
                if (transform.position != target && canMove == true) {
                    // Without a rider the platform is tagged "BG" while moving.
                    if (katOnboard == false){
                        transform.tag = "BG";
                    } else if (kat.transform.parent == transform) {
                        var offset = 1;
                        var desY = kat.transform.localPosition;
                        desY.y = offset;
                        kat.transform.localPosition = desY;
                   }

                    //Platform Movement and limits
                    var yTemp = transform.position.y + yDir * 3 * Time.deltaTime;
                    // Speed is 3 units per second on each axis, scaled by frame time.
                    var vectTemp = transform.position;
                    vectTemp.y = yTemp;
                    transform.position = vectTemp;

                    // Clamping against the bound SensorPulse set makes the step land exactly on
                    // target; for example, rising from 5.98 with maxY = 6 gives 6.03, clamped to
                    // 6, so the equality check below succeeds.
                    var clampY = Mathf.Clamp(transform.position.y, minY, maxY);
                    var vectTemp2 = transform.position;
                    vectTemp2.y = clampY;
                    transform.position = vectTemp2;

                    var xTemp = transform.position.x + xDir * 3 * Time.deltaTime;
                    var vectTemp3 = transform.position;
                    vectTemp3.x = xTemp;
                    transform.position = vectTemp3;

                    var clampX = Mathf.Clamp(transform.position.x, minX, maxX);
                    var vectTemp4 = transform.position;
                    vectTemp4.x = clampX;
                    transform.position = vectTemp4;
                }
                //If platform is currently transiting
                if (transform.position == target && target != destination && katPause == false) {
                    StartCoroutine(SensorPulse());
                }
            }

            //Flip platform directions if destination is reached
            if (transform.position == destination) {
                interrupt = false;
                StartCoroutine(SwitchDir());
            }
        }
    }

    /// <summary>
    /// Because the only yield is the final yield break, StartCoroutine runs this whole body
    /// immediately within the caller's frame. It checks for a rider, then probes the four columns
    /// the platform covers, x to x + 3, in the direction of travel and sets target, the clamp
    /// bound, canMove and obstructed.
    /// </summary>
    public IEnumerator SensorPulse() {
        RaycastHit hitCrush;
        RaycastHit hitCrush2;
        RaycastHit hitCrush3;
        RaycastHit hitCrush4;
        RaycastHit hitCrush5;
        RaycastHit hitCrush6;

        if (stopped == false) {

        //Fix to prevent player from jumping at the tail-end of a platform's cycle
        if (katOnboard == false) {
            // Rays start 5 units in front on z and run 20 units forward, one per column one unit
            // above the platform, so any hit means the kat is standing on it.
            if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 5), Vector3.forward, 20f, katMask)
                || Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 5), Vector3.forward, 20f, katMask)
                || Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1, transform.position.z - 5), Vector3.forward, 20f, katMask)
                || Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 1, transform.position.z - 5), Vector3.forward, 20f, katMask)) {

                var katObject = GameObject.Find("Kat");
                kat = (COD_KatMovement)katObject.GetComponent(typeof(COD_KatMovement));
                katOnboard = true;
                katStuck = true;
                raycasting = true;
            }
        }

        //Keep platform away from hazards to prevent kat death
        canMove = false;
        // Descending: checks the row just below all four columns against layerMask.
        if (yDir == -1) {
            if (!Physics.Raycast(new Vector3(transform.position.x, transform.position.y - 1, transform.position.z - 5), Vector3.forward, 20f, layerMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y - 1, transform.position.z - 5), Vector3.forward, 20f, layerMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y - 1, transform.position.z - 5), Vector3.forward, 20f, layerMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y - 1, transform.position.z - 5), Vector3.forward, 20f, layerMask)) {
                    // This branch runs only right after the kat was detected above; it confirms
                    // that both rays under the kat's two columns hit this platform before calling
                    // ToPlatform, and raycasting is cleared so it happens once.
                    if (katOnboard == true && katStuck == true && raycasting == true) {
                        raycasting = false;

                        Physics.Raycast(new Vector3(kat.transform.position.x, kat.transform.position.y - 1, kat.transform.position.z - 10), Vector3.forward, out hitCrush5, 20f, layerMask);
                        Physics.Raycast(new Vector3((kat.transform.position.x + 1), kat.transform.position.y - 1, kat.transform.position.z - 10), Vector3.forward, out hitCrush6, 20f, layerMask);
                        if (hitCrush5.collider != null && hitCrush6.collider != null) {
                            if (hitCrush5.collider.transform == transform && hitCrush6.collider.transform == transform) {
                                kat.ToPlatform(this);
                            }
                        }
                    } else {
                        // Path clear without a fresh rider: resume if paused.
                        if (paused == true) {
                            paused = false;
                        }
                    }

                    canMove = true;
                    obstructed = false;
                    // Next target is one unit lower, rounded to tenths; for example y = 4.96 gives
                    // round(39.6) / 10 = 4.0.
                    target.y = Mathf.Round((transform.position.y - 1f) * 10f) / 10f;
                } else {
                    // Blocked: target stays at the current height, a rider not yet marked stuck is
                    // ejected, and ObstructionCheck retries the pulse later.
                    canMove = false;
                    obstructed = true;

                    target.y = Mathf.Round((transform.position.y + 0f) * 10f) / 10f;
                    if (katOnboard == true && katStuck == false) {
                        katStuck = true;
                        StartCoroutine(EjectKat());
                    }

                    StartCoroutine(ObstructionCheck());
                }

                // Only the lower bound matters when descending; the upper one is opened to 1000.
                maxY = 1000;
                minY = target.y;
        } else if (yDir == 1) {
            // Each HazardNY raises that column's later probe by 2 when a block or the kat sits
            // directly on it, so clearance is checked above the carried object instead of the
            // object itself.
            int Hazard1Y = 0;
            int Hazard2Y = 0;
            int Hazard3Y = 0;
            int Hazard4Y = 0;

            Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 5), Vector3.forward, out hitCrush, 20f, layerMask);
            Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 5), Vector3.forward, out hitCrush2, 20f, layerMask);
            Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1, transform.position.z - 5), Vector3.forward, out hitCrush3, 20f, layerMask);
            Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 1, transform.position.z - 5), Vector3.forward, out hitCrush4, 20f, layerMask);

            // A column is raised only when the hit collider has COD_Blocks or COD_KatMovement;
            // other layerMask hits leave its probe at y + 1.
            if (hitCrush.collider != null) {
                if (hitCrush.collider.GetComponent(typeof(COD_Blocks)) || hitCrush.collider.GetComponent(typeof(COD_KatMovement))) {
                    Hazard1Y = 2;
                }
            }
            if (hitCrush2.collider != null) {
                if (hitCrush2.collider.GetComponent(typeof(COD_Blocks)) || hitCrush2.collider.GetComponent(typeof(COD_KatMovement))) {
                    Hazard2Y = 2;
                }
            }
            if (hitCrush3.collider != null) {
                if (hitCrush3.collider.GetComponent(typeof(COD_Blocks)) || hitCrush3.collider.GetComponent(typeof(COD_KatMovement))) {
                    Hazard3Y = 2;
                }
            }
            if (hitCrush4.collider != null) {
                if (hitCrush4.collider.GetComponent(typeof(COD_Blocks)) || hitCrush4.collider.GetComponent(typeof(COD_KatMovement))) {
                    Hazard4Y = 2;
                }
            }

            // Ascending: the path is clear only when none of the four, possibly raised, probes hit
            // recoverMask.
            if (!Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1 + Hazard1Y, transform.position.z - 5), Vector3.forward, 20f, recoverMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1 + Hazard2Y, transform.position.z - 5), Vector3.forward, 20f, recoverMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1 + Hazard3Y, transform.position.z - 5), Vector3.forward, 20f, recoverMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 1 + Hazard4Y, transform.position.z - 5), Vector3.forward, 20f, recoverMask)) {
                    if (katOnboard == true && katStuck == true && raycasting == true) {
                        raycasting = false;
                        Physics.Raycast(new Vector3(kat.transform.position.x, kat.transform.position.y - 1, kat.transform.position.z - 10), Vector3.forward, out hitCrush5, 20f, layerMask);
                        Physics.Raycast(new Vector3((kat.transform.position.x + 1), kat.transform.position.y - 1, kat.transform.position.z - 10), Vector3.forward, out hitCrush6, 20f, layerMask);
                        if (hitCrush5.collider != null && hitCrush6.collider != null) {
                            if (hitCrush5.collider.transform == transform && hitCrush6.collider.transform == transform) {
                                kat.ToPlatform(this);
                            }
                        }
                    } else {
                        if (paused == true) {
                            paused = false;
                        }
                    }

                    canMove = true;
                    obstructed = false;
                    target.y = Mathf.Round((transform.position.y + 1f) * 10f) / 10f;
                } else {
                    canMove = false;
                    obstructed = true;
                    target.y = Mathf.Round((transform.position.y + 0f) * 10f) / 10f;
                    if (katOnboard == true && katStuck == false) {
                        katStuck = true;
                        StartCoroutine(EjectKat());
                    }

                    StartCoroutine(ObstructionCheck());
                }

                // Only the upper bound matters when ascending.
                maxY = target.y;
                minY = -1000;
        } else if (xDir == 1) {
            // A loaded platform (rider or any child) checks three rows ahead against recoverMask
            // to clear the rider's height; an empty one checks one row against layerMask.
            if (katOnboard == true || transform.childCount > 0) {
                // Column x + 4 is the first column past the right edge of the four-wide platform.
                if (!Physics.Raycast(new Vector3(transform.position.x + 4, transform.position.y, transform.position.z - 5), Vector3.forward, 20f, recoverMask)
                    && !Physics.Raycast(new Vector3(transform.position.x + 4, transform.position.y + 1, transform.position.z - 5), Vector3.forward, 20f, recoverMask)
                    && !Physics.Raycast(new Vector3(transform.position.x + 4, transform.position.y + 2, transform.position.z - 5), Vector3.forward, 20f, recoverMask)) {
                        if (katOnboard == true && katStuck == true && raycasting == true) {
                            raycasting = false;
                            Physics.Raycast(new Vector3(kat.transform.position.x, kat.transform.position.y - 1, kat.transform.position.z - 10), Vector3.forward, out hitCrush5, 20f, layerMask);
                            Physics.Raycast(new Vector3((kat.transform.position.x + 1), kat.transform.position.y - 1, kat.transform.position.z - 10), Vector3.forward, out hitCrush6, 20f, layerMask);
                            if (hitCrush5.collider != null && hitCrush6.collider != null) {
                                if (hitCrush5.collider.transform == transform && hitCrush6.collider.transform == transform) {
                                    kat.ToPlatform(this);
                                }
                            }
                        } else {
                            if (paused == true) {
                                paused = false;
                            }
                        }

                        canMove = true;
                        obstructed = false;

                        target.x = Mathf.Round((transform.position.x + 1f) * 10f) / 10f;
                } else {
                    canMove = false;
                    obstructed = true;
                    target.x = Mathf.Round((transform.position.x + 0f) * 10f) / 10f;
                    if (katOnboard == true && katStuck == false) {
                        katStuck = true;
                        StartCoroutine(EjectKat());
                    }

                    StartCoroutine(ObstructionCheck());
                }
            } else {
                // Empty platform moving right: only the row level with the platform is probed.
                if (!Physics.Raycast(new Vector3(transform.position.x + 4, transform.position.y, transform.position.z - 5), Vector3.forward, 20f, layerMask)) {
                        if (paused == true) {
                            paused = false;
                        }

                        canMove = true;
                        obstructed = false;
                        target.x = Mathf.Round((transform.position.x + 1f) * 10f) / 10f;
                } else {
                    canMove = false;
                    obstructed = true;
                    target.x = Mathf.Round((transform.position.x + 0f) * 10f) / 10f;
                    StartCoroutine(ObstructionCheck());
                }
            }

            // Only the right bound matters when moving right.
            maxX = target.x;
            minX = -1000;
        } else if (xDir == -1) {
            if (katOnboard == true || transform.childCount > 0) {
                // Moving left probes column x - 1, just past the left edge, with the same
                // load-dependent rules as moving right.
                if (!Physics.Raycast(new Vector3(transform.position.x - 1, transform.position.y, transform.position.z - 5), Vector3.forward, 20f, recoverMask)
                    && !Physics.Raycast(new Vector3(transform.position.x - 1, transform.position.y + 1, transform.position.z - 5), Vector3.forward, 20f, recoverMask)
                    && !Physics.Raycast(new Vector3(transform.position.x - 1, transform.position.y + 2, transform.position.z - 5), Vector3.forward, 20f, recoverMask)) {
                        if (katOnboard == true && katStuck == true && raycasting == true) {
                            raycasting = false;
                            Physics.Raycast(new Vector3(kat.transform.position.x, kat.transform.position.y - 1, kat.transform.position.z - 10), Vector3.forward, out hitCrush5, 20f, layerMask);
                            Physics.Raycast(new Vector3((kat.transform.position.x + 1), kat.transform.position.y - 1, kat.transform.position.z - 10), Vector3.forward, out hitCrush6, 20f, layerMask);
                            if (hitCrush5.collider != null && hitCrush6.collider != null) {
                                if (hitCrush5.collider.transform == transform && hitCrush6.collider.transform == transform) {
                                    kat.ToPlatform(this);
                                }
                            }
                        } else {
                            if (paused == true) {
                                paused = false;
                            }
                        }

                        canMove = true;
                        obstructed = false;
                        target.x = Mathf.Round((transform.position.x - 1f) * 10f) / 10f;
                } else {
                    canMove = false;
                    obstructed = true;
                    target.x = Mathf.Round((transform.position.x + 0f) * 10f) / 10f;
                    if (katOnboard == true && katStuck == false) {
                        katStuck = true;
                        StartCoroutine(EjectKat());
                    }

                    StartCoroutine(ObstructionCheck());
                }
            } else {
                if (!Physics.Raycast(new Vector3(transform.position.x - 1, transform.position.y, transform.position.z - 5), Vector3.forward, 20f, layerMask)) {
                        if (paused == true) {
                            paused = false;
                        }

                        canMove = true;
                        obstructed = false;
                        target.x = Mathf.Round((transform.position.x - 1f) * 10f) / 10f;
                } else {
                    canMove = false;
                    obstructed = true;
                    target.x = Mathf.Round((transform.position.x + 0f) * 10f) / 10f;
                    StartCoroutine(ObstructionCheck());
                }
            }

            // Only the left bound matters when moving left.
            maxX = 1000;
            minX = target.x;
        }
        }
        yield break;
    }

    /// <summary>
    /// Each physics step releases a stop once no kat rides, detects the kat leaving while
    /// raycasting is set, and clears the full state when space frees up.
    /// </summary>
    public void FixedUpdate() {
        // A stop only holds while the kat is aboard.
        if (stopped && !katOnboard) {
            stopped = false;
        }
        if (raycasting == true) {
            // No kat above any of the four columns means it has left, whether it jumped off or was
            // ejected.
            if (!Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, katMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, katMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, katMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, katMask)) {
                    // Unparent the kat only if it still names this platform as its vehicle, so
                    // riding another platform is left untouched.
                    if (kat != null && kat.currentVehicle != null && kat.currentVehicle.transform == transform) {
                        kat.currentVehicle = null;
                        kat.transform.parent = null;
                    }
                    katOnboard = false;
                    katStuck = false;
                    // An obstructed platform keeps its current tag and layer.
                    if (!obstructed) {
                        transform.tag = "Interactive";
                        gameObject.layer = 0;
                    }
                    if (!waitForKat) {
                        paused = false;
                    }
                    raycasting = false;
            }
        }

        // Stays "Terrain" while full and rechecks the row above with recoverMask each step.
        if (full == true) {
            transform.tag = "Terrain";
            
            RaycastHit hit1;
            RaycastHit hit2;
            RaycastHit hit3;
            RaycastHit hit4;

            Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 10), Vector3.forward, out hit1, 20f, recoverMask);
            Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 10), Vector3.forward, out hit2, 20f, recoverMask);
            Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1, transform.position.z - 10), Vector3.forward, out hit3, 20f, recoverMask);
            Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 1, transform.position.z - 10), Vector3.forward, out hit4, 20f, recoverMask);

            // Any two adjacent free columns give the kat room to board; for example hits only in
            // columns 0 and 3 leave columns 1 and 2 free, clearing full by the second test.
            if (hit1.collider == null && hit2.collider == null) {
                full = false;
                transform.tag = "Interactive";
            } else if (hit2.collider == null && hit3.collider == null) {
                full = false;
                transform.tag = "Interactive";
            } else if (hit3.collider == null && hit4.collider == null) {
                full = false;
                transform.tag = "Interactive";
            }
        }
    }

    /// <summary>
    /// After yielding once, retries SensorPulse, or keeps rescheduling itself while katPause is
    /// set.
    /// </summary>
    public IEnumerator ObstructionCheck() {
        yield return typeof(WaitForFixedUpdate);

        if (katPause == false) {
            StartCoroutine(SensorPulse());
        } else {
            StartCoroutine(ObstructionCheck());
        }
    }

    /// <summary>
    /// Called at either end: pauses, swaps destination and direction, then ejects a rider or
    /// resumes after a delay if nothing else took over.
    /// </summary>
    public IEnumerator SwitchDir() {

        paused = true;
        if (katOnboard == false) {
            // Polls CheckKat every 0.25 s, starting now, until it sees no kat at platform height.
            InvokeRepeating("CheckKat", 0, 0.25f);
        }

        if (destination == endPoint) {
            destination = startPoint;
        } else {
            destination = endPoint;
        }

        // Only ±1 is negated; any other value is left as is.
        if (yDir == 1) {
            yDir = -1;
        } else if (yDir == -1) {
            yDir = 1;
        }

        if (xDir == 1) {
            xDir = -1;
        } else if (xDir == -1) {
            xDir = 1;
        }

        // A riding kat is always put off at an end after half a second.
        if (katOnboard == true) {
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(EjectKat());
        } else {
            yield return new WaitForSeconds(5);
            
            // After 5 s the platform restarts only if no boarding, rider, obstruction, exit watch
            // or waitForKat holds it; for example a KatEnter during the wait sets interrupt and
            // katActions, so EnterProcess unpauses instead.
            if (interrupt == false && katActions == false && katOnboard == false && obstructed == false && raycasting == false && waitForKat == false) {
                transform.tag = "BG";
                gameObject.layer = 15;

                paused = false;
            }
        }
    }

    /// <summary>
    /// Rays start at the platform's own height and have no length limit.
    /// </summary>
    public void CheckKat() {
           if (!Physics.Raycast(new Vector3(transform.position.x, transform.position.y, transform.position.z - 5), Vector3.forward, Mathf.Infinity, katMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y, transform.position.z - 5), Vector3.forward, Mathf.Infinity, katMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y, transform.position.z - 5), Vector3.forward, Mathf.Infinity, katMask)
                && !Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y, transform.position.z - 5), Vector3.forward, Mathf.Infinity, katMask)) {
                        transform.tag = "Interactive";
                        gameObject.layer = 0;
                        // CancelInvoke stops every Invoke on this component, which in this class
                        // is only the CheckKat polling.
                        CancelInvoke();
            }
    }

    /// <summary>
    /// Waits out any stop, asks the kat to leave, then a frame later sets raycasting so FixedUpdate
    /// clears the rider state once the kat is gone.
    /// </summary>
    public IEnumerator EjectKat() {
        //Sit tight while kat is imprisoned
        while (stopped == true) {
            yield return null;
        }

        if (kat != null) {
           kat.AbortPlatform();
        }

        yield return null;
        raycasting = true;
    }
    /// <summary>
    /// Drops every rider flag and the kat reference; SensorPulse finds the kat again if it is later
    /// detected above.
    /// </summary>
    public void KatEscape() {
        katOnboard = false;
        katStuck = false;
        katActions = false;
        kat = null;
    }
    /// <summary>
    /// Delays EjectKat by one frame.
    /// </summary>
    public IEnumerator StopCheck() {
        yield return null;
        StartCoroutine(EjectKat());
    }

    /// <summary>
    /// Each button linked to this platform registers once, raising the count CheckInput requires.
    /// </summary>
    public void RegisterButton() {
        buttonsRequired++;
    }
    public void ButtonDown() {
        buttonsDown++;
        StartCoroutine(CheckInput());
    }
    public void ButtonUp() {
        buttonsDown--;
        StartCoroutine(CheckInput());
    }
    public IEnumerator CheckInput() {
        // Enables once, when enough buttons are held; for example with 2 registered, the first
        // ButtonDown gives 1 < 2 and the second gives 2 ≥ 2. Later calls do nothing because
        // platformEnabled stays true.
        if (buttonsDown >= buttonsRequired && platformEnabled == false) {
            renderer.material = enabledMat;
            platformEnabled = true;
            transform.tag = "Interactive";
            gameObject.layer = 0;
            // Movement starts 3 s after enabling unless the platform waits for the kat.
            if (!waitForKat) {
                yield return new WaitForSeconds(3);
                paused = false;
            }
        }
    }

    /// <summary>
    /// Chooses a free two-column landing slot for the kat, parents it and starts EnterProcess, or
    /// rejects it and marks the platform full.
    /// </summary>
    public void KatEnter(COD_KatMovement katObj, int direction) {
        kat = katObj;
        katAnimator = (COD_Animator)kat.GetComponent(typeof(COD_Animator));
        katActions = true;
        interrupt = true;

        // Both facing branches try the slots in the same order: columns 1–2, then 0–1, then 2–3,
        // each checked at one and two units above the platform.
        if (direction == 1) {
            //Looking right
            if (!Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)) {
                // Parenting makes the kat ride along; katPoint records which slot it will walk to.
                kat.transform.parent = transform;
                kat.currentVehicle = gameObject;
                katPoint = 1;
                StartCoroutine(EnterProcess());
                
            } else if (!Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)) {
                kat.transform.parent = transform;
                kat.currentVehicle = gameObject;
                katPoint = 0;
                StartCoroutine(EnterProcess());
                
            } else if (!Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)) {
                kat.transform.parent = transform;
                kat.currentVehicle = gameObject;
                katPoint = 2;
                StartCoroutine(EnterProcess());
            } else {
                // No slot has two free columns, so the kat is turned back and full lets
                // FixedUpdate restore the "Interactive" tag once space opens.
                kat.AbortPlatform();
                katActions = false;
                interrupt = false;
                full = true;
            }
        } else {
            //Looking left
            if (!Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)) {
                kat.transform.parent = transform;
                kat.currentVehicle = gameObject;
                katPoint = 1;
                StartCoroutine(EnterProcess());
                
            } else if (!Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)) {
                kat.transform.parent = transform;
                kat.currentVehicle = gameObject;
                katPoint = 0;
                StartCoroutine(EnterProcess());
                
            } else if (!Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 2, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 1, transform.position.z - 10), Vector3.forward, 20f, recoverMask)
            && !Physics.Raycast(new Vector3(transform.position.x + 3, transform.position.y + 2, transform.position.z - 10), Vector3.forward, 20f, recoverMask)) {
                kat.transform.parent = transform;
                kat.currentVehicle = gameObject;
                katPoint = 2;
                StartCoroutine(EnterProcess());
            } else {
                kat.AbortPlatform();
                katActions = false;
                interrupt = false;
                full = true;
            }
        }
    }

    /// <summary>
    /// Freezes kat control, animates it to its slot over half a second, then marks it aboard and
    /// restarts the platform.
    /// </summary>
    public IEnumerator EnterProcess() {
        katEntering = true;

        kat.target = Vector3.zero;
        kat.acting = true;
        kat.canPulse = false;
        kat.canMove = false;

        // Local offsets outside y 0.5–1.5 or x -2.5–4.5 use a jump animation; closer ones walk.
        if (kat.transform.localPosition.y < 0.5f || kat.transform.localPosition.y > 1.5f || kat.transform.localPosition.x > 4.5f || kat.transform.localPosition.x < -2.5f) {
            katAnimator.Jump(0.35f);
        } else {
            katAnimator.Walk();
        }

        var kStart = kat.transform.localPosition;
        float progress = 0f;
        // Lerp fraction reaches 1 after 0.5 s, landing exactly on the slot; the loop also ends if
        // the kat reference is dropped or the kat is unparented.
        while (kat != null && kat.transform.parent == transform && kat.transform.localPosition != new Vector3(katPoint, 1, 0)) {
            var frac = progress / 0.5f;
            kat.transform.localPosition = Vector3.Lerp(kStart, new Vector3(katPoint, 1, 0), frac);
            progress += Time.deltaTime;
            yield return null;
        }
        // Skipped when KatEscape cleared the kat during the move.
        if (kat != null) {
            kat.acting = false;
            katAnimator.Pause();

            katEntering = false;
            katActions = false;

            katOnboard = true;
            katStuck = false;

            interrupt = false;

            // With the kat aboard, the platform is tagged "Terrain" and moves to layer 13 before
            // unpausing.
            transform.tag = "Terrain";
            gameObject.layer = 13;

            paused = false;
        }
    }

    //Platform Controls
    public void Pause() {
        // Pause and Enable set stopped, which freezes SensorPulse and holds EjectKat until
        // released.
        stopped = true;
    }
    public void Enable() {
        stopped = false;
    }
    /// <summary>
    /// Sets katPause, which holds step planning in Update and ObstructionCheck.
    /// </summary>
    public void KatPaused(bool state) {
        katPause = state;
    }

    /// <summary>
    /// Enables an auto-enabled platform, then after 3 s starts it moving on layer 13 unless it
    /// waits for the kat or already carries it.
    /// </summary>
    public IEnumerator LevelStart() {
        if (autoEnable == true) {
            platformEnabled = true;
            yield return new WaitForSeconds(3);
            if (!waitForKat && !katOnboard) {
                paused = false;

                transform.tag = "BG";
                gameObject.layer = 13;
            }
        }
    }
}
