// The start: does the engine's part. Loads the scene, runs ten seconds of frames, moves and clicks
// the mouse, and delivers the contacts that Unity's physics would.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

// A missing argument gives the default, so running with "2 1 4" plays level 2 with the mouse at
// (1, 4), and running with none plays level 1 at (1, 1).
float Arg(int index, float otherwise) => args.Length > index ? float.Parse(args[index], CultureInfo.InvariantCulture) : otherwise;
EventHandler.LevelNum = (int)Arg(0, 1);
// Set once; the loop below never moves the mouse again.
Mouse.current.position.value = new Vector2(Arg(1, 1), Arg(2, 1));
EventHandler.ProgressChangeEvent += progress => Console.WriteLine($"progress +{progress}");
PlayScene.Load();
GameObject wall = new GameObject("Wall");
for (int frame = 1; frame <= 500; frame++)
{
    // Only on level 2, presses land on frames 50, 150, 250, 350 and 450, and each is released 25
    // frames (0.5 s) later.
    if (EventHandler.LevelNum == 2 && frame % 100 == 50)
        Mouse.current.leftButton.Press();
    if (EventHandler.LevelNum == 2 && frame % 100 == 75)
        Mouse.current.leftButton.Release();
    // 500 steps of 0.02 s make the ten seconds.
    Engine.Step(0.02f);
    GameObject insect = GameObject.FindGameObjectWithTag("Insect"), spider = GameObject.FindGameObjectWithTag("Player");
    if (frame % 25 == 0)
        Console.WriteLine($"t={Time.time:F2} insect {Where(insect)} spider {Where(spider)}");
    // Zero when either unit is missing, and a zero gap fails the magnitude > 0 test, so no contact
    // is sent.
    Vector2 between = insect != null && spider != null ? spider.transform.position - insect.transform.position : Vector2.zero;
    if (between.magnitude > 0 && between.magnitude < 0.5f)
    {
        // For an insect at (0, 0) and a spider at (0.3, 0), the point is (0.15, 0); the spider
        // gets normal (1, 0) and the insect gets (-1, 0).
        Vector2 point = insect.transform.position + (Vector3)between * 0.5f;
        spider.SendMessage("OnCollisionEnter2D", new Collision2D(insect, point, between.normalized));
        insect.SendMessage("OnCollisionEnter2D", new Collision2D(spider, point, between.normalized * -1));
    }
    foreach (GameObject unit in new[] { insect, spider })
        if (unit != null)
            HitWalls(unit);
    foreach (GameObject strand in GameObject.FindGameObjectsWithTag("Strand"))
    {
        LineRenderer line = strand.GetComponent<LineRenderer>();
        // Only an active insect within 0.1 of the strand's first two points is caught.
        if (insect != null && insect.activeSelf && Distance(insect.transform.position, line.GetPosition(0), line.GetPosition(1)) < 0.1f)
            strand.SendMessage("OnTriggerStay2D", insect.GetComponent<Collider2D>());
    }
}

void HitWalls(GameObject unit)
{
    Vector2 p = unit.transform.position, v = unit.GetComponent<Rigidbody2D>().velocity;
    // Walls stand at x = ±8 and y = ±4.5, and a unit only hits one while moving outward; at p (9,
    // 5) with v (1, 1) the normal is (-1, -1), normalized to about (-0.71, -0.71).
    Vector2 normal = new Vector2(p.x > 8 && v.x > 0 ? -1 : p.x < -8 && v.x < 0 ? 1 : 0, p.y > 4.5f && v.y > 0 ? -1 : p.y < -4.5f && v.y < 0 ? 1 : 0);
    if (normal.magnitude > 0)
        unit.SendMessage("OnCollisionEnter2D", new Collision2D(wall, p, normal.normalized));
}

static string Where(GameObject unit) => unit != null ? ((Vector2)unit.transform.position).ToString() : "none";

static float Distance(Vector2 p, Vector2 a, Vector2 b)
{
    Vector2 ab = b - a;
    // The projection onto ab is clamped to [0, 1], and 1e-9 keeps a zero-length strand from
    // dividing by zero (along becomes 0, giving the distance to a); for p (1, 1), a (0, 0), b (2,
    // 0), along is 0.5 and the distance is 1.
    float along = Math.Clamp(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / (ab.x * ab.x + ab.y * ab.y + 1e-9f), 0, 1);
    return (p - (a + ab * along)).magnitude;
}
