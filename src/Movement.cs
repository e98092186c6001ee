/*
 * Moves an insect by force on each physics step, either toward the mouse on level 1 or in random
 * directions otherwise, and caps its speed at MaxSpeed. Collisions reflect it off surfaces and
 * zero its driving force for a moment. PlayerDead plays a death animation, and WaitForAnimationEnd
 * requests a respawn and hides the insect.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Movement : MonoBehaviour
{
    private Rigidbody2D rb;
    public PlayerInputController controller;
    public bool PlayerControl;
    public float RedirDuration;
    private float RedirTimer;
    public bool stopMoving;
    private Animator animator;
    public float wallBounceSpeedMultiplier = 0.7f;
    private Vector2 LastVelocity;
    public float MaxSpeed = 5f;
    public float normalAcceleration = 20f;
    public float CurrentAcceleration = 20f;
    public GameObject Model;
    private void Awake()
    {
        controller = new PlayerInputController();
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // Only level 1 hands this insect to the mouse.
        if (EventHandler.LevelNum ==1)
            PlayerControl = true;
        else
            PlayerControl = false;
        controller.Enable();
    }

    private void OnDisable()
    {
        controller.Disable();
    }
    private Vector3 GetMouseDirection()
    {
        Vector2 mousePos = controller._1st.MousePosition.ReadValue<Vector2>();
        Vector3 worldMousePos = Camera.main.ScreenToWorldPoint(mousePos);
        // Matching z keeps the direction in the XY plane; with the cursor exactly on the object,
        // the normalized result is zero.
        worldMousePos.z = transform.position.z;
        return (worldMousePos - transform.position).normalized;
    }
    private void FixedUpdate()
    {
        var Dir = Vector3.zero;
        if (!PlayerControl)
        {

            // Until RedirDuration has passed, Dir stays zero and no force is applied; the timer is
            // not reset here, so after that every fixed step picks a new random heading.
            RedirTimer += Time.deltaTime;
            if(RedirTimer > RedirDuration)
            {
                // Integer overload, so the result is a whole number of degrees from 0 to 359.
                float randomDegree = UnityEngine.Random.Range(0, 360);
                float radian = Mathf.Deg2Rad * randomDegree;
                Dir = new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0);
            }
        }
        else
        {
            Dir = GetMouseDirection();
        }
        if (!stopMoving)
        {
            rb.AddForce(Dir.normalized * CurrentAcceleration);
        }
        else
        {
            rb.velocity = Vector2.zero;
            // Each fixed step while stopMoving is set starts another coroutine, and the first one
            // to finish, a second later, clears the flag.
            StartCoroutine(ReturnToMove());
        }
        if (MaxSpeed < rb.velocity.magnitude)
        {
            // Example: velocity (6,8) has magnitude 10, and with MaxSpeed 5 it becomes (3,4).
            rb.velocity = rb.velocity.normalized * MaxSpeed;
        }
    }
    IEnumerator ReturnToMove()
    {
        yield return new WaitForSeconds(1f);
        stopMoving = false;
    }
    public void PlayerDead()
    {
        animator.SetTrigger("FlyDead");
    }
    public void WaitForAnimationEnd()
    {
        LevelManager.Instance.SpawnUnit1(1f, transform.position);
        gameObject.SetActive(false);
    }
    private void Update()
    {
        LastVelocity = rb.velocity;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        float speed = LastVelocity.magnitude;
        Vector3 reflectedDirection = Vector3.Reflect(LastVelocity.normalized, collision.contacts[0].normal);

        rb.velocity = reflectedDirection * Mathf.Max(speed, 0) * wallBounceSpeedMultiplier;
        // Acceleration stays at 0 for 0.2 s so the steering force does not push straight back into
        // the surface; the coroutine then restores normalAcceleration.
        CurrentAcceleration = 0;
        StartCoroutine(ReturnToNormalAcc());
    }
    IEnumerator ReturnToNormalAcc()
    {
        yield return new WaitForSeconds(0.2f);
        CurrentAcceleration = normalAcceleration;
    }
}
