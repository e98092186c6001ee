/*
 * Runs each game job through the same scene that the example host builds, stepping Engine directly
 * and pressing the stub mouse by hand. Every test reloads the scene with its level and mouse
 * position, so scene state, Time and mouse value start over. Contacts and trigger hits are sent as
 * messages, the same way the host sends them. Parallel runs are switched off because the scene,
 * the mouse and EventHandler are all static.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static PlayScene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of shared/JOBS.md, through the start's scene driven as the host drives it.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// Collects each progress value that is raised; xUnit makes a new instance per test, and
    /// Dispose unsubscribes, so each test sees only its own values.
    /// </summary>
    readonly List<int> progress = new();

    public JobTests() => EventHandler.ProgressChangeEvent += progress.Add;
    public void Dispose() => EventHandler.ProgressChangeEvent -= progress.Add;

    /// <summary>
    /// The level and mouse are set before the scene loads, so they are in place when Engine.Load
    /// sends Awake and OnEnable.
    /// </summary>
    static BoncingBall Load(int level, float mouseX = 0, float mouseY = 0)
    {
        EventHandler.LevelNum = level;
        Mouse.current.position.value = new Vector2(mouseX, mouseY);
        PlayScene.Load();
        return Ball.GetComponent<BoncingBall>();
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            Engine.Step(0.02f);
    }

    /// <summary>
    /// Press and release fall within the same frame, with no Step between them.
    /// </summary>
    static void Click()
    {
        Mouse.current.leftButton.Press();
        Mouse.current.leftButton.Release();
    }

    static readonly GameObject Wall = new GameObject("Wall");
    static Rigidbody2D Body(GameObject unit) => unit.GetComponent<Rigidbody2D>();
    static void Hit(GameObject unit, GameObject other, Vector2 point, Vector2 normal) =>
        unit.SendMessage("OnCollisionEnter2D", new Collision2D(other, point, normal));
    static void AssertNear(Vector2 expected, Vector2 actual) => Assert.True((expected - actual).magnitude < 1e-4, $"{actual}");

    [Fact]
    public void Job1_PlayerFliesInsectTowardMouseBelowMaxSpeed()
    {
        // The insect starts at (-4, 0), and the mouse at (3, 4) maps to world (3, 4), so the
        // insect is steered along (7, 4).
        Load(1, 3, 4);
        Run(1);
        // One frame of acceleration 20 over 0.02 s gives a speed of 0.4 along that direction.
        AssertNear(new Vector2(7, 4).normalized * 20 * 0.02f, Body(Insect).velocity);
        // After two more seconds the speed is held at MaxSpeed, which MakeInsect sets to 3.
        Run(100);
        Assert.Equal(3, Body(Insect).velocity.magnitude, 4);
    }

    [Fact]
    public void Job2_ComputerPushesInsectOnlyAfterRedirDuration()
    {
        Load(2);
        Insect.GetComponent<Movement>().RedirDuration = 0.51f;
        // After 25 frames Time.time is 0.50, still under 0.51, so no push has been given yet.
        Run(25);
        Assert.Equal(Vector2.zero, Body(Insect).velocity);
        // Frame 26 brings Time.time to 0.52, past 0.51, and the first push is 20 × 0.02 = 0.4.
        Run(1);
        Assert.Equal(20 * 0.02f, Body(Insect).velocity.magnitude, 4);
    }

    [Fact]
    public void Job3_InsectBouncesAndLosesAccelerationFor02Seconds()
    {
        Load(2);
        Body(Insect).velocity = new Vector2(2, 1);
        Run(1);
        // Reflecting (2, 1) off the normal (-1, 0) gives (-2, 1), and 0.7 of that is (-1.4, 0.7).
        Hit(Insect, Wall, Vector2.zero, new Vector2(-1, 0));
        AssertNear(new Vector2(-1.4f, 0.7f), Body(Insect).velocity);
        Movement movement = Insect.GetComponent<Movement>();
        // Nine frames put 0.18 s after the hit, with acceleration still zero; three more put 0.24
        // s after it, with acceleration restored, which brackets 0.2 s.
        Run(9);
        Assert.Equal(0, movement.CurrentAcceleration);
        Run(3);
        Assert.Equal(movement.normalAcceleration, movement.CurrentAcceleration);
    }

    [Fact]
    public void Job4_DeadInsectComesBackOneSecondLaterWhereItDied()
    {
        Load(2);
        Insect.GetComponent<Movement>().PlayerDead();
        Assert.False(Insect.activeSelf);
        // At 0.98 s nothing tagged Insect is active; two more frames reach 1.02 s, when the
        // respawn coroutine has cloned unit1Prefab at (-4, 0).
        Run(49);
        Assert.Null(GameObject.FindGameObjectWithTag("Insect"));
        Run(2);
        GameObject next = GameObject.FindGameObjectWithTag("Insect");
        Assert.NotSame(Insect, next);
        AssertNear(new Vector2(-4, 0), next.transform.position);
    }

    [Fact]
    public void Job5_PlayerLaunchesSpiderAwayFromMouse()
    {
        BoncingBall spider = Load(2, 1, 4);
        Run(1);
        GameObject aim = spider.dicrtionLine.gameObject;
        Mouse.current.leftButton.Press();
        Assert.True(aim.activeSelf);
        // The aim line's end is the ball (4, 0) plus the direction away from the mouse, (4, 0) −
        // (1, 4) = (3, -4), giving (7, -4).
        AssertNear(new Vector2(7, -4), spider.dicrtionLine.GetPosition(1));
        int strands = GameObject.FindGameObjectsWithTag("Strand").Length;
        Mouse.current.leftButton.Release();
        Assert.False(aim.activeSelf);
        Assert.Equal(strands + 1, GameObject.FindGameObjectsWithTag("Strand").Length);
        Assert.True(spider.GetComponentInChildren<HeightMovement>().isFalling);
        // The launch velocity is (3, -4) × maxBounceDistance 3 × ForceMulti 1, which is (9, -12).
        AssertNear(new Vector2(3, -4) * spider.maxBounceDistance * spider.ForceMulti, Body(Ball).velocity);
    }

    [Fact]
    public void Job5_LaunchRefusedInTheAirAndOnTheComputersLevel()
    {
        Load(2, 1, 4);
        Run(1);
        // The second click lands while the hop is still airborne and must leave the velocity as it
        // was.
        Click();
        Vector2 launched = Body(Ball).velocity;
        Click();
        Assert.Equal(launched, Body(Ball).velocity);
        // With jumpSpeed 5 and gravity 20, the hop lasts about 2 × 5 / 20 = 0.5 s, so after 30
        // frames (0.6 s) the ball has landed and a click launches again.
        Run(30);
        Click();
        Assert.NotEqual(launched, Body(Ball).velocity);

        // On level 1 the computer moves the spider, so a click must change nothing.
        Load(1, 1, 4).AIMoveDuration = 0.01f;
        Run(1);
        launched = Body(Ball).velocity;
        Click();
        Assert.Equal(launched, Body(Ball).velocity);
    }

    [Fact]
    public void Job6_SpiderJumpsAtActiveInsectOnlyEveryAIMoveDuration()
    {
        BoncingBall spider = Load(1);
        // With 0.03, nothing happens at 0.02 s and the spider jumps at 0.04 s, on the second
        // frame.
        spider.AIMoveDuration = 0.03f;
        Run(1);
        Assert.Equal(Vector2.zero, Body(Ball).velocity);
        Run(1);
        Vector2 toInsect = Insect.transform.position - Ball.transform.position;
        // The insect is 8 units to the left, and min(8, 3) = 3, so the expected velocity is (-8,
        // 0) × 3 × 1 = (-24, 0).
        AssertNear(toInsect * Math.Min(toInsect.magnitude, spider.maxBounceDistance) * spider.ForceMulti, Body(Ball).velocity);

        spider = Load(1);
        spider.AIMoveDuration = 0.01f;
        // An inactive insect is not a target, so no jump follows even after the wait has passed.
        Insect.SetActive(false);
        Run(2);
        Assert.Equal(Vector2.zero, Body(Ball).velocity);
    }

    [Fact]
    public void Job7_StrandFollowsSpiderCatchesInsectAndDisappears()
    {
        Load(2);
        Body(Ball).velocity = new Vector2(1, 0);
        Run(1);
        GameObject strand = GameObject.FindGameObjectWithTag("Strand");
        Run(1);
        Vector2 ball = Ball.transform.position;
        // The strand's second point tracks the ball's current position.
        AssertNear(ball, strand.GetComponent<LineRenderer>().GetPosition(1));
        // The collider's third corner sits 0.05 above the ball end, which is half of a 0.1-wide
        // band.
        AssertNear(ball + new Vector2(0, 0.05f), strand.GetComponent<PolygonCollider2D>().GetPath(0)[2]);
        strand.SendMessage("OnTriggerStay2D", Insect.GetComponent<Collider2D>());
        Assert.False(Insect.activeSelf);
        Assert.Equal(new[] { 3 }, progress);
        // About two seconds into its life the strand is still active; two more frames end it.
        Run(98);
        Assert.True(strand.activeSelf);
        Run(2);
        Assert.False(strand.activeSelf);
    }

    [Fact]
    public void Job8_SpiderBouncesKillsInsectAndScoresOnlyForThePlayer()
    {
        foreach (int level in new[] { 1, 2 })
        {
            progress.Clear();
            Load(level);
            Body(Ball).velocity = new Vector2(3, 0);
            Run(1);
            int strands = GameObject.FindGameObjectsWithTag("Strand").Length;
            Hit(Ball, Insect, Ball.transform.position, new Vector2(-1, 0));
            // Reflecting (3, 0) off (-1, 0) gives (-3, 0), and 0.7 of that is (-2.1, 0).
            AssertNear(new Vector2(-2.1f, 0), Body(Ball).velocity);
            Assert.Equal(strands + 1, GameObject.FindGameObjectsWithTag("Strand").Length);
            Assert.False(Insect.activeSelf);
            // Ten points are raised only on level 2, where the player controls the spider.
            Assert.Equal(level == 2 ? new[] { 10 } : new int[0], progress);
        }
    }

    [Fact]
    public void Job9_SpiderSlowsDownAfterDecelerationTime()
    {
        BoncingBall spider = Load(2);
        spider.decelerationTime = 0.11f;
        spider.decelerationSpeed = 2;
        Body(Ball).velocity = new Vector2(3, 0);
        // Five frames reach 0.10 s, under 0.11, so the speed is still untouched.
        Run(5);
        AssertNear(new Vector2(3, 0), Body(Ball).velocity);
        Run(10);
        // Each of the next ten frames takes off 2 × 0.02 = 0.04, so 3 − 0.4 = 2.6.
        AssertNear(new Vector2(3 - 2 * 0.02f * 10, 0), Body(Ball).velocity);
    }

    [Fact]
    public void Job10_DeadSpiderComesBackWithLiveMouseInput()
    {
        BoncingBall spider = Load(2, 1, 4);
        Run(1);
        spider.PlayerDead();
        Assert.False(Ball.activeSelf);
        // 52 frames pass the respawn delay; the new ball is a clone of unit2Prefab placed at (4,
        // 0).
        Run(52);
        GameObject next = GameObject.FindGameObjectWithTag("Player");
        Assert.NotSame(Ball, next);
        AssertNear(new Vector2(4, 0), next.transform.position);
        // A click that moves the new ball shows that its input was wired up again.
        Click();
        Assert.NotEqual(Vector2.zero, Body(next).velocity);
    }

    [Fact]
    public void Job11_WebRecordsBouncePointsInOrder()
    {
        Load(1);
        Run(1);
        // Two wall contacts in a row should give two ordered points and the one segment between
        // them.
        Hit(Ball, Wall, new Vector2(8, 1), new Vector2(-1, 0));
        Hit(Ball, Wall, new Vector2(2, 4.5f), new Vector2(0, -1));
        Assert.Equal(new[] { new Vector2(8, 1), new Vector2(2, 4.5f) }, Web.ContactPoints);
        Assert.Equal(new LineSegment(new Vector2(8, 1), new Vector2(2, 4.5f)), Assert.Single(Web.lineSegments));
        // The web's collider outline is the same ordered list of points.
        Assert.Equal(Web.ContactPoints, Web.GetComponent<PolygonCollider2D>().GetPath(0));
    }

    [Fact]
    public void Job12_SegmentTestNeedsEndsClearlyOnOppositeSides()
    {
        LineSegment across = new LineSegment(new Vector2(-1, 0), new Vector2(1, 0));
        Assert.True(new LineSegment(new Vector2(0, -1), new Vector2(0, 1)).InteractDetection(across));
        // This segment lies wholly above the line, so it does not cross.
        Assert.False(new LineSegment(new Vector2(0, 1), new Vector2(0, 2)).InteractDetection(across));
        // An end only 0.01 below the line does not count as crossing either.
        Assert.False(new LineSegment(new Vector2(0, -0.01f), new Vector2(0, 1)).InteractDetection(across));
    }

    [Fact]
    public void Job13_FirstSingletonStaysAndDestroyingItClearsInstance()
    {
        Load(1);
        LevelManager first = LevelManager.Instance;
        GameObject copy = new GameObject("Copy") { tag = "Copy" };
        copy.AddComponent<LevelManager>();
        // The original copy never joins the scene, so only its clone could be found by tag;
        // finding none shows the clone was removed because a first instance already existed.
        UnityEngine.Object.Instantiate(copy);
        Assert.Null(GameObject.FindGameObjectWithTag("Copy"));
        Assert.Same(first, LevelManager.Instance);
        // Destroying the first manager must leave Instance null.
        UnityEngine.Object.Destroy(first.gameObject);
        Assert.Null(LevelManager.Instance);
    }
}
