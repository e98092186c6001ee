// Stand-in for the Unity engine: game objects, components, messages, coroutines, a frame loop (Engine)
// that the host drives, vectors and maths. No renderer, no physics solver (bodies only keep a velocity,
// and the host delivers contacts), no assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    /// <summary>
    /// The clone keeps the original's name, whereas Unity names it with a "(Clone)" suffix.
    /// </summary>
    public static GameObject Instantiate(GameObject original) => Engine.Join(original.Clone(null));

    /// <summary>
    /// Removal happens at once and the argument must be a GameObject (a component throws
    /// InvalidCastException), whereas Unity destroys at the end of the frame and can destroy a
    /// single component.
    /// </summary>
    public static void Destroy(Object obj) => Engine.Remove((GameObject)obj);
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public Transform transform => (Transform)components[0];
    internal List<Component> components = new();
    internal bool inScene;

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
    }

    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
    internal MonoBehaviour[] Behaviours => components.OfType<MonoBehaviour>().ToArray();

    /// <summary>
    /// No Awake or OnEnable is sent here, even on an object already in the scene, whereas Unity
    /// sends them as the component is added to an active object.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        GameObject[] before = Tree().Where(o => o.activeInHierarchy).ToArray();
        activeSelf = value;
        if (!inScene)
            return;
        GameObject[] after = Tree().Where(o => o.activeInHierarchy).ToArray();
        foreach (MonoBehaviour b in before.Except(after).SelectMany(o => o.Behaviours))
            Engine.Disable(b);
        foreach (MonoBehaviour b in after.Except(before).SelectMany(o => o.Behaviours))
            Engine.Send(b, "OnEnable");
    }

    public void SendMessage(string methodName, object value = null)
    {
        foreach (MonoBehaviour b in activeInHierarchy ? Behaviours : new MonoBehaviour[0])
            Engine.Send(b, methodName, value);
    }

    /// <summary>
    /// An undefined tag just gives an empty array here, whereas Unity throws for a tag that is not
    /// defined.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

    internal GameObject Clone(Transform parent)
    {
        GameObject clone = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        clone.transform.localPosition = transform.localPosition;
        if (parent != null)
            clone.transform.SetParent(parent);
        clone.components.AddRange(components.Skip(1).Select(c => c.CopyTo(clone)));
        foreach (Transform child in transform.children)
            child.gameObject.Clone(clone.transform);
        return clone;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.Tree().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

    // The clone's own copy of this component, sharing no array with it.
    internal Component CopyTo(GameObject owner)
    {
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.GetValue(this) is Array array)
                    field.SetValue(copy, array.Clone());
        return copy;
    }
}

public class Transform : Component
{
    public Vector3 localPosition;
    internal Transform parent;
    internal List<Transform> children = new();

    public Vector3 position
    {
        // Rotation and scale play no part here, whereas Unity's world position includes the
        // parent's rotation and scale.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    /// <summary>
    /// The local position is kept, so the world position moves, and the old parent keeps this child
    /// in its list, whereas Unity's SetParent keeps the world position by default and detaches from
    /// the old parent.
    /// </summary>
    public void SetParent(Transform newParent)
    {
        parent = newParent;
        newParent.children.Add(this);
    }
}

public class MonoBehaviour : Component
{
    internal bool started;
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
}

// The frame loop that Unity would run: Load replaces the scene, Step runs one frame.
public static class Engine
{
    internal static readonly List<GameObject> scene = new();
    static readonly List<(MonoBehaviour owner, IEnumerator routine, float until)> coroutines = new();

    public static void Load(params GameObject[] roots)
    {
        foreach (GameObject o in scene.Where(o => o.transform.parent == null).ToArray())
            Remove(o);
        Time.time = 0;
        foreach (GameObject root in roots)
            Join(root);
    }

    public static void Step(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        foreach (MonoBehaviour b in Active<MonoBehaviour>().Where(b => !b.started))
        {
            b.started = true;
            Send(b, "Start");
        }
        Each("FixedUpdate");
        // No gravity, drag or collision is applied, whereas Unity's bodies fall under a default
        // gravity scale of 1.
        foreach (Rigidbody2D body in Active<Rigidbody2D>())
            body.transform.position += (Vector3)(body.velocity * deltaTime);
        Each("Update");
        foreach (var c in coroutines.ToArray())
            if (Time.time > c.until && coroutines.Remove(c))
                Resume(c.owner, c.routine);
    }

    static T[] Active<T>() => scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

    static void Each(string message)
    {
        foreach (MonoBehaviour b in Active<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy))
            Send(b, message);
    }

    internal static GameObject Join(GameObject root)
    {
        GameObject[] added = root.Tree().ToArray();
        foreach (GameObject o in added)
        {
            scene.Add(o);
            o.inScene = true;
        }
        foreach (GameObject o in added)
            foreach (MonoBehaviour b in o.Behaviours)
            {
                Send(b, "Awake");
                if (o.activeInHierarchy)
                    Send(b, "OnEnable");
            }
        return root;
    }

    internal static void Remove(GameObject root)
    {
        foreach (GameObject o in root.Tree().ToArray())
        {
            foreach (MonoBehaviour b in o.Behaviours)
            {
                if (o.activeInHierarchy)
                    Disable(b);
                Send(b, "OnDestroy");
            }
            o.inScene = false;
            scene.Remove(o);
        }
    }

    // Stops the behaviour's coroutines and sends it OnDisable.
    internal static void Disable(MonoBehaviour b)
    {
        coroutines.RemoveAll(c => c.owner == b);
        Send(b, "OnDisable");
    }

    internal static void Send(MonoBehaviour b, string message, object value = null)
    {
        MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (b.gameObject.inScene)
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
    }

    // Runs a coroutine to its next yield, and keeps it for a later frame past the end of its wait.
    internal static void Resume(MonoBehaviour b, IEnumerator routine)
    {
        if (routine.MoveNext())
            coroutines.Add((b, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
    }
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    public static Vector2 zero => new(0, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 0 ? new(x / magnitude, y / magnitude) : zero;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 zero => new(0, 0, 0);
    public Vector3 normalized => MathF.Sqrt(x * x + y * y + z * z) is var m && m > 0 ? this * (1 / m) : this;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 Reflect(Vector3 direction, Vector3 normal) =>
        direction - normal * (2 * (normal.x * direction.x + normal.y * direction.y + normal.z * direction.z));
}

public static class Mathf
{
    public const float PI = MathF.PI;
    public const float Deg2Rad = PI * 2 / 360;
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Max(float a, float b) => Math.Max(a, b);
}

public static class Random
{
    static readonly System.Random random = new();
    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
}

public class SerializeField : Attribute { }

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public enum ForceMode2D { Force, Impulse }

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float mass = 1;
    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
        velocity += force * ((mode == ForceMode2D.Impulse ? 1 : Time.deltaTime) / mass);
}

public class Collider2D : Component { }

public class PolygonCollider2D : Collider2D
{
    Vector2[][] paths = new Vector2[1][];
    public void SetPath(int index, Vector2[] points) => paths[index] = (Vector2[])points.Clone();
    public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();
}

public class LineRenderer : Component
{
    public float widthMultiplier, startWidth, endWidth;
    Vector3[] positions = new Vector3[2];
    public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
    public void SetPosition(int index, Vector3 position) => positions[index] = position;
    public Vector3 GetPosition(int index) => positions[index];
}

// Stands in for the controller and its clips: SetTrigger sends the event at the end of the trigger's clip.
public class Animator : Component
{
    public (string trigger, string message)[] clipEndEvents = new (string, string)[0];

    /// <summary>
    /// The message goes out immediately, inside this call, with no clip time passing, whereas Unity
    /// plays the clip over frames before its event fires.
    /// </summary>
    public void SetTrigger(string name)
    {
        foreach (var clip in clipEndEvents)
            if (clip.trigger == name)
                gameObject.SendMessage(clip.message);
    }
}

// One screen pixel is one world unit, with the screen's origin at the camera's position.
public class Camera : Component
{
    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    public Vector3 ScreenToWorldPoint(Vector3 p) => new(p.x + transform.position.x, p.y + transform.position.y, transform.position.z);
}

public struct ContactPoint2D
{
    public Vector2 point, normal;
}

// Made by the host, and delivered with SendMessage("OnCollisionEnter2D", collision).
public class Collision2D
{
    public GameObject gameObject;
    public ContactPoint2D[] contacts;

    public Collision2D(GameObject other, Vector2 point, Vector2 normal)
    {
        gameObject = other;
        contacts = new[] { new ContactPoint2D { point = point, normal = normal } };
    }
}
