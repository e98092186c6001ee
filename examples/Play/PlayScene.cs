/*
 * Builds the playable scene in code and hands its root objects to Engine.Load. The strand template
 * and the two prefabs that LevelManager keeps are never passed to Engine.Load, so they stay
 * outside the scene and FindGameObjectsWithTag cannot see them. The live insect sits at (-4, 0)
 * and the spider ball at (4, 0). Web must be assigned before any ball is made, because MakeBall
 * copies it into each ball.
 */
using UnityEngine;

/// <summary>
/// Builds the game's scene in code, as the scene file would, and loads it into the engine.
/// </summary>
public static class PlayScene
{
    public static GameObject Insect, Ball;
    public static SpiderWeb Web;

    public static void Load()
    {
        Camera camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // At (0, 0, -10), ScreenToWorldPoint maps a screen point such as (3, 4) to world (3, 4).
        camera.transform.position = new Vector3(0, 0, -10);
        PlayerController controller = new GameObject("PlayerController").AddComponent<PlayerController>();
        GameObject web = new GameObject("SpiderWeb");
        web.AddComponent<PolygonCollider2D>();
        // Assigned here, ahead of both MakeBall calls below, so that each ball's spiderWeb gets
        // this web rather than null.
        Web = web.AddComponent<SpiderWeb>();
        GameObject strand = new GameObject("SpiderString") { tag = "Strand" };
        strand.AddComponent<LineRenderer>();
        strand.AddComponent<PolygonCollider2D>();
        strand.AddComponent<SpiderString>();
        LevelManager manager = new GameObject("LevelManager").AddComponent<LevelManager>();
        // These prefab copies are built like the live units but never joined, so respawns clone a
        // fresh, unplayed unit.
        manager.unit1Prefab = MakeInsect();
        manager.unit2Prefab = MakeBall(controller, strand);
        Insect = MakeInsect();
        Insect.transform.position = new Vector3(-4, 0, 0);
        Ball = MakeBall(controller, strand);
        Ball.transform.position = new Vector3(4, 0, 0);
        Engine.Load(camera.gameObject, controller.gameObject, web, manager.gameObject, Insect, Ball);
    }

    static GameObject MakeInsect()
    {
        GameObject insect = new GameObject("Insect") { tag = "Insect" };
        insect.AddComponent<Rigidbody2D>();
        insect.AddComponent<Collider2D>();
        // With this table, SetTrigger("FlyDead") sends WaitForAnimationEnd to the insect's own
        // behaviours.
        insect.AddComponent<Animator>().clipEndEvents = new[] { ("FlyDead", "WaitForAnimationEnd") };
        Movement movement = insect.AddComponent<Movement>();
        movement.RedirDuration = 1;
        movement.MaxSpeed = 3;
        return insect;
    }

    static GameObject MakeBall(PlayerController controller, GameObject strand)
    {
        GameObject ball = new GameObject("SpiderBall") { tag = "Player" };
        ball.AddComponent<Rigidbody2D>();
        BoncingBall spider = ball.AddComponent<BoncingBall>();
        spider.controller = controller;
        spider.spiderWeb = Web;
        spider.spiderStringPrefab = strand;
        spider.maxBounceDistance = 3;
        spider.ForceMulti = 1;
        spider.decelerationSpeed = 1;
        // Both children join the scene with the ball, because Join walks the whole tree, and
        // Instantiate clones them too.
        new GameObject("AimLine").AddComponent<LineRenderer>().transform.SetParent(ball.transform);
        new GameObject("Height").AddComponent<HeightMovement>().transform.SetParent(ball.transform);
        return ball;
    }
}
