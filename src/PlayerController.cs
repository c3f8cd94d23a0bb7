/*
 * Third-person rigidbody controller: Update catches the jump key and opens a half-second window,
 * and FixedUpdate reads movement input, reduces the contacts gathered by OnCollisionStay to one
 * surface normal and turns the body relative to the camera. From that normal it then picks a jump
 * kind and a ground, ledge-hang or wall-slide response. The contact list is rebuilt every physics
 * step, so each FixedUpdate judges only the contacts reported since its previous run. hasLaunched
 * makes a slip or ledge jump alternate with a wall jump. onLedge is set by the sliding branch when
 * EdgeDetection succeeds and cleared on collision exit, and gravity is switched off while hanging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public Transform cam;
    private float vertical;
    private float horizontal;
    Vector3 direction;
    Vector3 move;
    float angle;
    float targetAngle;

    [SerializeField]
    private float speed;

    [SerializeField]
    private float topSpeed;
    bool sprint;

    [SerializeField]
    private float sprintSpeed;

    [SerializeField]
    private float dampSpeed;

    bool jump;
    [SerializeField]
    private float wallJumpAngle;
    [SerializeField]
    private float jumpSpeed;
    [SerializeField]
    private float slideDampForce;
    bool jumping;
    /// <summary>
    /// Handle to the running cayoteTime coroutine, so whichever jump branch consumes the request
    /// can stop it.
    /// </summary>
    IEnumerator cayoteTimer;
    float turnSmoothVelocity;
    private Rigidbody rb;

    bool fire1;
    bool contact;
    /// <summary>
    /// Surface normals reported by OnCollisionStay since the last physics step; FixedUpdate reduces
    /// them to hitNormal and then replaces the list with an empty one.
    /// </summary>
    List<Vector3> hitNormals;
    Vector3 hitNormal;

    [SerializeField]
    private float headHeight;
    [SerializeField]
    private float chestHeight;
    [SerializeField]
    private float edgeDetectionRayLength;

    /// <summary>
    /// Set by a ledge or slip jump, and only then is a wall jump allowed; the wall jump clears it
    /// again, so wall jumps cannot chain.
    /// </summary>
    bool hasLaunched = false;

    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        rb = transform.GetComponent<Rigidbody>();
        hitNormals = new List<Vector3>();
    }
    Vector3 prevDirection = Vector3.zero;
    void Update()
    {
        // Key-down is true for a single frame and could fall between physics steps, so it is read
        // here and kept in jumping until FixedUpdate uses it.
        jump = Input.GetKeyDown(KeyCode.Space);
        if (jump && contact == true)
        {
            jumping = true;
            // Restarted on each press: if no jump branch fires within 0.5 s, the coroutine drops
            // the request.
            cayoteTimer = cayoteTime();
            StartCoroutine(cayoteTimer);
        }
    }

    void FixedUpdate()
    {
        move = Vector3.zero;

        vertical = Input.GetAxis("Vertical");
        horizontal = Input.GetAxis("Horizontal");

        fire1 = Input.GetMouseButton(0);

        sprint = Input.GetKey(KeyCode.LeftShift);

        direction = new Vector3(horizontal, 0f, vertical).normalized;

        #region Hit Normal Selection
        // Takes the first walkable normal (within 45° of up) and ends the loop there. With normals
        // (1,0,0) then (0,1,0), the first is 90° off, so a random pick is made, and then (0,1,0)
        // wins. With no contacts, hitNormal keeps its previous value.
        for(int i = 0; i < hitNormals.Count; i++)
        {
            if(Vector3.Angle(hitNormals[i], Vector3.up) <= 45)
            {
                hitNormal = hitNormals[i];
                i = hitNormals.Count;
            }
            else
            {
                hitNormal = hitNormals[UnityEngine.Random.Range(0, hitNormals.Count)];
            }
        }

        hitNormal = hitNormal.normalized;
        #endregion

        #region Player rotation
        if (fire1 == true)
        {
            // While firing, the body faces the camera's yaw and the spray can rolls by the negated
            // camera pitch, so it aims up and down with the view.
            transform.rotation = Quaternion.Euler(0f, cam.rotation.eulerAngles.y, 0f);
            transform.Find("sprayCan").rotation = Quaternion.Euler(transform.Find("sprayCan").rotation.eulerAngles.x, transform.Find("sprayCan").rotation.eulerAngles.y, -cam.rotation.eulerAngles.x);
        }

        if (direction.magnitude > 0.1)
        {
            // Input angle plus camera yaw makes movement camera-relative: pressing right gives
            // Atan2(1,0) = 90°, so with a camera yaw of 30 the target is 120°.
            targetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg + cam.eulerAngles.y;

            angle = Mathf.SmoothDampAngle(transform.rotation.eulerAngles.y, targetAngle, ref turnSmoothVelocity, 0.1f);
            if(fire1 == false)
            {
                transform.rotation = Quaternion.Euler(0f, angle, 0f);
            }

            // Scaled by the fixed time step and by speed, and applied below as an impulse only
            // while the speed cap allows.
            move = (Quaternion.Euler(0f, targetAngle, 0f) * Vector3.forward).normalized * Time.deltaTime;
            move *= speed;
        }
        #endregion

        #region Jumping
        if (jumping == true)
        {
            #region Ground Jump
            // Each branch below stops the coyote coroutine after using the request, so the request
            // does not fire again on the next step.
            if(Vector3.Angle(Vector3.up, hitNormal) <= 45)
            {
                rb.AddForce(Vector3.up * jumpSpeed, ForceMode.Impulse);
                jumping = false;
                StopCoroutine(cayoteTimer);
            }
            #endregion

            #region Ledge Jump
            else if(onLedge == true)
            {
                // Hanging on a ledge: jump up, restore gravity and queue a push over the ledge for
                // when the body leaves the surface.
                rb.AddForce(Vector3.up * jumpSpeed, ForceMode.Impulse);
                rb.useGravity = true;
                StartCoroutine(launchForward(hitNormal));
                jumping = false;
                StopCoroutine(cayoteTimer);
                hasLaunched = true;
            }
            #endregion

            #region Slipped
            else if(Vector3.Angle(move.normalized, -hitNormal) <= 10 && hasLaunched == false)
            {
                // Running into a wall: jumpSpeed / (2 / slideDampForce) equals jumpSpeed *
                // slideDampForce / 2, so values of 10 and 4 give an impulse of 20.
                rb.AddForce(Vector3.up * jumpSpeed / (2f / slideDampForce), ForceMode.Impulse);
                jumping = false;
                StopCoroutine(cayoteTimer);
                hasLaunched = true;
            }
            #endregion

            #region First Wall Jump
            else if((Vector3.Angle(rb.velocity, hitNormal) <= wallJumpAngle || Vector3.Angle(Vector3.up, hitNormal) <= 45) && hasLaunched == true)
            {
                // Pushes equally up and away from the surface; a wall normal of (1,0,0) gives the
                // direction (0.71, 0.71, 0).
                rb.AddForce((Vector3.up + hitNormal).normalized * jumpSpeed, ForceMode.Impulse);

                jumping = false;
                StopCoroutine(cayoteTimer);
                hasLaunched = false;
            }
            #endregion
        }
        #endregion

        #region Ground
        if (contact)
        {
            #region Standing on ground
            if (Vector3.Angle(Vector3.up, hitNormal) <= 45)
            {
                // Accelerates only below the cap for the current mode. With topSpeed 5 and a
                // horizontal speed of 5.5, there is neither a push nor braking, because braking
                // starts only above 6.
                if (!sprint && new Vector3(rb.velocity.x, 0, rb.velocity.z).magnitude < topSpeed)
                {
                    rb.AddForce(move, ForceMode.Impulse);
                }
                else if (sprint == true && new Vector3(rb.velocity.x, 0, rb.velocity.z).magnitude < sprintSpeed)
                {
                    rb.AddForce(move, ForceMode.Impulse);
                }
                else
                {
                    if (!sprint && new Vector3(rb.velocity.x, 0, rb.velocity.z).magnitude > topSpeed + 1)
                    {
                        rb.AddForce(-new Vector3(rb.velocity.x, 0, rb.velocity.z).normalized * dampSpeed);
                    }
                    else if (sprint == true && new Vector3(rb.velocity.x, 0, rb.velocity.z).magnitude > sprintSpeed)
                    {
                        rb.AddForce(-new Vector3(rb.velocity.x, 0, rb.velocity.z).normalized * dampSpeed);
                    }
                }
            }
            #endregion

            #region Standing On Ledge
            else if (onLedge == true)
            {
                // Pressing toward the wall (move at least 135° from the normal) climbs, and
                // pressing away (within 45°) drops. Both need input that changed since the last
                // step, so holding a key triggers only once.
                if (Vector3.Angle(move, hitNormal) >= 135 && direction != prevDirection && direction.magnitude == 1f)
                {
                    rb.AddForce(Vector3.up * jumpSpeed, ForceMode.Impulse);
                    rb.useGravity = true;
                    StartCoroutine(launchForward(hitNormal));
                }

                if (Vector3.Angle(move, hitNormal) <= 45 && direction != prevDirection && direction.magnitude == 1f)
                {
                    rb.useGravity = true;
                }
            }

            #region Sliding Down Wall
            else if (onLedge == false)
            {
                // EdgeDetection is true when the chest ray hits the wall while the head ray passes
                // over its top; the body then freezes in place and hangs.
                if (EdgeDetection(hitNormal))
                {
                    rb.useGravity = false;
                    rb.velocity = new Vector3(0f, 0f, 0f);
                    onLedge = true;
                }
                else
                {
                    // Not at an edge: a constant upward force slows the slide down the wall.
                    rb.AddForce(Vector3.up * slideDampForce);
                }
            }
            #endregion
            #endregion
        }
        #endregion

        // Cleared so the next step sees only contacts reported after this one.
        hitNormals = new List<Vector3>();

        prevDirection = direction;
    }

    bool EdgeDetection(Vector3 normal)
    {
        // Both rays point into the surface. Layer mask 256 is 1<<8, so only layer 8 is tested. new
        // Vector3(x, y) leaves z at 0.
        if(!Physics.Raycast(transform.position + new Vector3(0f, headHeight), -normal, edgeDetectionRayLength, 256) && Physics.Raycast(transform.position + new Vector3(0f, chestHeight), -normal, edgeDetectionRayLength, 256))
        {
            return true;
        }

        return false;
    }

    bool onLedge;

    IEnumerator cayoteTime()
    {
        yield return new WaitForSeconds(0.5f);
        jumping = false;
    }

    IEnumerator launchForward(Vector3 normal)
    {
        // Waits until contact is lost, then pushes along -normal at a fifth of jumpSpeed.
        yield return new WaitUntil(() => contact == false);
        rb.AddForce(-normal * jumpSpeed / 5, ForceMode.Impulse);
    }

    void OnCollisionStay(Collision collision)
    {
        contact = true;
        // Only the normal of the first contact point of each colliding body is kept.
        hitNormals.Add(collision.GetContact(0).normal);
    }

    void OnCollisionExit(Collision collision)
    {
        // Any collider leaving clears both flags.
        contact = false;
        onLedge = false;
    }
}
