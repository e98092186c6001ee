/*
 * Drives a ball that the player slingshots with the mouse, or that launches itself at an insect on
 * a timer, while trailing a thin collidable string. OnEnable wires a left-click press to show the
 * aim line and the release to Jump. Update aims, decelerates the ball and stretches the current
 * string's line and collider to the ball. Each release and each collision starts a new string
 * through MakeNewString, and a collision also hands the contact point and that string to SpiderWeb
 * before reflecting the ball.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

public class BoncingBall : MonoBehaviour
{
    [SerializeField]
    public PlayerController controller;
    [SerializeField]
    public SpiderWeb spiderWeb;
    public float maxBounceDistance;
    public bool playerControl;
    private float AIMoveTimer;
    public float AIMoveDuration = 2f;
    private Rigidbody2D rb;
    private bool isMoving;
    /// <summary>
    /// Outline of the current string's collider: indices 0 and 1 stay at the string's start
    /// (y−0.05, y+0.05), and Update moves 2 and 3 to the ball (y+0.05, y−0.05), which gives a strip
    /// 0.1 units thick.
    /// </summary>
    private Vector2[] PathPoints = new Vector2[4] { Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero };
    public GameObject spiderStringPrefab;
    public LineRenderer dicrtionLine;
    private GameObject SpiderString;
    private PlayerInputController InputController;
    private HeightMovement localHeightMovement;

    public float ForceMulti;
    /// <summary>
    /// Not normalized, so its length equals JumpDistance and launch impulses grow with the distance
    /// as well as with the capped factor.
    /// </summary>
    private Vector2 JumpDirection;
    public float JumpDistance;
    /// <summary>
    /// Velocity from the last Update, read on collision because the physics step has already
    /// changed rb.velocity by the time the callback runs.
    /// </summary>
    private Vector2 LastVelocity;
    public float wallBounceSpeedMultiplier = 0.7f;


    [Header("减速参数")]
    public float decelerationTime = 2;
    public float decelerationTimer;
    public float decelerationSpeed;
    void Start()
    {
        // Level 2 gives the mouse control of the ball; any other level leaves it to the AI timer
        // in Update.
        if (EventHandler.LevelNum == 2)
            playerControl = true;
        else
            playerControl = false;
        if (dicrtionLine==null)
            dicrtionLine = GetComponentInChildren<LineRenderer>();
        // Start runs before the first Update, so SpiderString exists before Update writes to it.
        MakeNewString();
    }

    private void OnEnable()
    {
        rb = GetComponent<Rigidbody2D>();
        dicrtionLine = GetComponentInChildren<LineRenderer>();
        localHeightMovement = GetComponentInChildren<HeightMovement>();
        dicrtionLine.widthMultiplier = 0.1f;
        dicrtionLine.gameObject.SetActive(false);
        InputController = new PlayerInputController();
        InputController.Enable();
        // Pressing shows the aim line and releasing fires Jump; OnDisable removes both handlers
        // from this same input instance.
        InputController._1st.LeftClick.performed += ReadyToJump;
        InputController._1st.LeftClick.canceled += Jump;
    }
    private void OnDisable()
    {
        InputController._1st.LeftClick.performed -= ReadyToJump;
        InputController._1st.LeftClick.canceled -= Jump;
        InputController.Disable();
    }
    void ReadyToJump(InputAction.CallbackContext context)
    {
        dicrtionLine.gameObject.SetActive(true);
    }
    void Jump(InputAction.CallbackContext obj)
    {
        Debug.Log("Ball jump");
        // A new string starts and the aim line hides on every release, even when the checks below
        // skip the launch.
        MakeNewString();
        dicrtionLine.gameObject.SetActive(false);
        if (!playerControl)
            return;
        if (localHeightMovement.isFalling)
            return;
        localHeightMovement.Jump();

        // Impulse length is distance × min(distance, maxBounceDistance) × ForceMulti: with
        // maxBounceDistance 5, a drag of 3 gives 9 × ForceMulti and a drag of 8 gives 40 ×
        // ForceMulti.
        if (JumpDistance > maxBounceDistance)
        {
            rb.AddForce(JumpDirection * maxBounceDistance * ForceMulti, ForceMode2D.Impulse);
        }
        else
        {
            rb.AddForce(JumpDirection * JumpDistance * ForceMulti, ForceMode2D.Impulse);
        }
    }
    void AutoJump()
    {
        // Targets a single active object tagged Insect, and with none present nothing happens this
        // cycle; unlike Jump, there is no HeightMovement hop and no new string here.
        GameObject target = GameObject.FindGameObjectWithTag("Insect");
        if (target == null)
            return;
        JumpDirection = target.transform.position - transform.position;
        JumpDistance = JumpDirection.magnitude;


        if (JumpDistance > maxBounceDistance)
        {
            rb.AddForce(JumpDirection * maxBounceDistance * ForceMulti, ForceMode2D.Impulse);
        }
        else
        {
            rb.AddForce(JumpDirection * JumpDistance * ForceMulti, ForceMode2D.Impulse);
        }
    }

    void Update()
    {
        if (dicrtionLine == null)
            dicrtionLine = GetComponentInChildren<LineRenderer>();

        LastVelocity = rb.velocity;
        PathPoints[2] = new Vector2(transform.position.x, transform.position.y + 0.05f);
        PathPoints[3] = new Vector2(transform.position.x, transform.position.y - 0.05f);
        this.SpiderString.GetComponent<LineRenderer>().SetPosition(1, transform.position);
        this.SpiderString.GetComponent<PolygonCollider2D>().SetPath(0, PathPoints);
        decelerationTimer += Time.deltaTime;
        // Once the timer passes decelerationTime, the speed drops by decelerationSpeed per second
        // on every frame that the timer stays past it.
        if(decelerationTimer > decelerationTime)
        {
            // Example: speed 4, decelerationSpeed 2 and deltaTime 0.5 give speed 3 in the same
            // direction; Max(..., 0) stops the ball at rest rather than reversing it.
            rb.velocity = rb.velocity.normalized * Mathf.Max(rb.velocity.magnitude - decelerationSpeed * Time.deltaTime, 0);  // Decelerate the ball's velocity
        }
        if (playerControl)
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            // Points from the cursor to the ball, so the launch goes away from the cursor,
            // slingshot style.
            JumpDirection = transform.position - mousePos;
            JumpDistance = JumpDirection.magnitude;
            dicrtionLine.SetPosition(0, transform.position);
            // The line ends at position + JumpDirection, which is the cursor mirrored through the
            // ball.
            dicrtionLine.SetPosition(1, transform.position + (Vector3)JumpDirection.normalized * JumpDistance);
        }
        else
        {
            AIMoveTimer += Time.deltaTime;
            // Every AIMoveDuration seconds the timer resets and the ball launches at an insect.
            if(AIMoveTimer > AIMoveDuration)
            {
                AIMoveTimer = 0;
                AutoJump();
            }
            dicrtionLine.gameObject.SetActive(false);
        }

    }
    void MakeNewString()
    {
        SpiderString = Instantiate(spiderStringPrefab);

        SpiderString.GetComponent<LineRenderer>().startWidth = 0.1f;
        SpiderString.GetComponent<LineRenderer>().endWidth = 0.1f;
        SpiderString.GetComponent<LineRenderer>().positionCount = 2;
        SpiderString.GetComponent<LineRenderer>().SetPosition(0, transform.position);
        SpiderString.GetComponent<LineRenderer>().SetPosition(1, transform.position);
        // All four points start at the current position, so the new string has zero length until
        // Update moves indices 2 and 3.
        PathPoints = new Vector2[4] { new Vector2(transform.position.x, transform.position.y - 0.05f), new Vector2(transform.position.x, transform.position.y + 0.05f), new Vector2(transform.position.x, transform.position.y - 0.05f), new Vector2(transform.position.x, transform.position.y + 0.05f) };
        SpiderString.GetComponent<PolygonCollider2D>().SetPath(0, PathPoints);
    }
    public void PlayerDead()
    {
        // Calls WaitForAnimationEnd directly, so the respawn request and the deactivation happen
        // in the same frame.
        WaitForAnimationEnd();
    }
    public void WaitForAnimationEnd()
    {
        // Hiding the ball also runs OnDisable, which drops the click handlers.
        LevelManager.Instance.SpawnUnit2(1f, transform.position);
        gameObject.SetActive(false);
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The old string stays in place and a new one begins at the contact, and SpiderWeb records
        // that contact together with the new string.
        MakeNewString();
        spiderWeb.UpdateContactPoints(collision.contacts[0].point, SpiderString);

        float speed = LastVelocity.magnitude;


        // Example: LastVelocity (3,−4) against a floor normal (0,1) reflects to (0.6,0.8), giving
        // (0.6,0.8) × 5 × 0.7 = (2.1, 2.8).
        Vector3 reflectedDirection = Vector3.Reflect(LastVelocity.normalized, collision.contacts[0].normal);

        rb.velocity = reflectedDirection * Mathf.Max(speed, 0) * wallBounceSpeedMultiplier;
        if (collision.gameObject.tag == "Insect")
        {
            collision.gameObject.GetComponent<Movement>().PlayerDead();
            if(playerControl)
                EventHandler.CallProgressChangeEvent(10);

        }
    }
}
public struct LineSegment
{
    public Vector2 startPoint;  // 线段起点
    public Vector2 endPoint;    // 线段终点

    // 构造函数
    public LineSegment(Vector2 start, Vector2 end)
    {
        startPoint = start;
        endPoint = end;
    }

    // 静态方法：计算叉积（用于判断线段相交）
    public static float Cross(Vector2 v1, Vector2 v2)
    {
        // 2D cross product: positive when v2 turns counterclockwise from v1, negative when
        // clockwise, zero when parallel.
        return v1.x * v2.y - v1.y * v2.x;
    }

    // 判断线段是否相交
    public bool InteractDetection(LineSegment LineB)
    {
        Vector2 P1 = this.startPoint;
        Vector2 P2 = this.endPoint;
        Vector2 P3 = LineB.startPoint;
        Vector2 P4 = LineB.endPoint;
        // Tests only whether this segment's endpoints lie on opposite sides of the infinite line
        // through LineB. Example: LineB (0,0)–(2,0) and this (1,−1)–(1,1) give a = −2 and b = 2,
        // so a·b = −4 < −0.1 and the result is true.
        float a = Cross(P4 - P3, P1 - P3);
        float b = Cross(P4 - P3, P2 - P3);
        // With the −0.1 margin, an endpoint on or very near LineB's line counts as not crossing.
        if (a * b < -0.1f)
        {
            return true;
        }
        return false;
    }
}
