// A plain stand-in for the Unity engine, written from what the scripts call: time, input, physics and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Time
{
    /// <summary>
    /// Fixed at 0.02 for every frame and every caller here; in Unity deltaTime follows the real
    /// frame time and equals the fixed step only inside FixedUpdate.
    /// </summary>
    public const float deltaTime = 0.02f;
    public static float time { get; internal set; }
}

public enum KeyCode { W, A, S, D, Space, LeftShift, Mouse0 }

public static class Input
{
    // The keys that the host holds down this frame.
    public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    internal static readonly HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    /// <summary>
    /// Returns a raw -1, 0 or 1 at once; Unity's GetAxis eases keyboard axes toward the target over
    /// several frames and throws for an axis that isn't set up, while here any name but Horizontal
    /// reads W and S.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Horizontal" ? Axis(KeyCode.D, KeyCode.A) : Axis(KeyCode.W, KeyCode.S);

    static float Axis(KeyCode positive, KeyCode negative) => (GetKey(positive) ? 1f : 0f) - (GetKey(negative) ? 1f : 0f);
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public class WaitForSeconds
{
    internal readonly float end;

    public WaitForSeconds(float seconds) { end = Time.time + seconds; }
}

public class WaitUntil
{
    internal readonly Func<bool> predicate;

    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
}

public enum ForceMode { Force, Impulse }

public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool useGravity = true;
    public float mass = 1f;
    internal Vector3 force;
    internal HashSet<Collider> touching = new HashSet<Collider>();

    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
    {
        if (mode == ForceMode.Impulse)
            velocity += force / mass;
        else
            this.force += force;
    }
}

public abstract class Collider : Component
{
    public abstract Vector3 ClosestPoint(Vector3 point);
}

// An axis-aligned box of the given size around its transform's position.
public class BoxCollider : Collider
{
    public Vector3 size = new Vector3(1f, 1f, 1f);

    internal Vector3 min => transform.position - size / 2f;
    internal Vector3 max => transform.position + size / 2f;

    public override Vector3 ClosestPoint(Vector3 point) => new Vector3(
        Math.Clamp(point.x, min.x, max.x), Math.Clamp(point.y, min.y, max.y), Math.Clamp(point.z, min.z, max.z));
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;

    public override Vector3 ClosestPoint(Vector3 point)
    {
        Vector3 offset = point - transform.position;
        return offset.magnitude <= radius ? point : transform.position + offset.normalized * radius;
    }
}

public struct ContactPoint
{
    public Vector3 normal;
}

public class Collision
{
    readonly ContactPoint[] contacts;

    internal Collision(params ContactPoint[] contacts) { this.contacts = contacts; }

    public ContactPoint GetContact(int index) => contacts[index];
}

public static class Physics
{
    public static Collider[] OverlapSphere(Vector3 position, float radius) =>
        Engine.All<Collider>().Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();

    // Casts against the box colliders whose layer is in the mask.
    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
    {
        Vector3 d = direction.normalized;
        foreach (BoxCollider box in Engine.All<BoxCollider>().Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
        {
            float near = 0f, far = maxDistance;
            // A ray that starts inside a box counts as a hit here, because near starts at 0;
            // Unity's Raycast does not report colliders that contain the origin.
            if (Slab(origin.x, d.x, box.min.x, box.max.x, ref near, ref far) && Slab(origin.y, d.y, box.min.y, box.max.y, ref near, ref far)
                && Slab(origin.z, d.z, box.min.z, box.max.z, ref near, ref far))
                return true;
        }
        return false;
    }

    static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
    {
        if (direction == 0f)
            return origin >= min && origin <= max;
        float a = (min - origin) / direction, b = (max - origin) / direction;
        near = Math.Max(near, Math.Min(a, b));
        far = Math.Min(far, Math.Max(a, b));
        return near <= far;
    }
}

// The host's side of the engine: the objects of the scene and one frame of the loop at a time.
public static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<IEnumerator> coroutines = new List<IEnumerator>();

    internal static List<T> All<T>() => objects.SelectMany(o => o.components).OfType<T>().ToList();

    public static void Reset()
    {
        objects.Clear();
        coroutines.Clear();
        Input.held.Clear();
        Input.heldBefore.Clear();
        Time.time = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    // Calls Start on each behaviour that has not started yet.
    public static void Start()
    {
        foreach (MonoBehaviour behaviour in All<MonoBehaviour>().Where(b => !b.started))
        {
            behaviour.started = true;
            Send(behaviour, "Start");
        }
    }

    /// <summary>
    /// Runs FixedUpdate, physics and Update once each per frame; Unity may run FixedUpdate and the
    /// physics step zero or several times per rendered frame.
    /// </summary>
    public static void Frame()
    {
        Start();
        All<MonoBehaviour>().ForEach(b => Send(b, "FixedUpdate"));
        All<Rigidbody>().ForEach(Step);
        All<MonoBehaviour>().ForEach(b => Send(b, "Update"));
        foreach (IEnumerator routine in coroutines.ToList())
        {
            bool over = routine.Current is WaitForSeconds wait ? Time.time >= wait.end : routine.Current is not WaitUntil until || until.predicate();
            if (over && coroutines.Contains(routine) && !routine.MoveNext())
                coroutines.Remove(routine);
        }
        Input.heldBefore.Clear();
        Input.heldBefore.UnionWith(Input.held);
        Time.time += Time.deltaTime;
    }

    static void Send(MonoBehaviour behaviour, string message, params object[] arguments) =>
        behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, arguments);

    static void Step(Rigidbody body)
    {
        if (body.useGravity)
            body.velocity += new Vector3(0f, -9.81f * Time.deltaTime);
        body.velocity += body.force / body.mass * Time.deltaTime;
        body.force = Vector3.zero;
        Transform transform = body.transform;
        transform.position += body.velocity * Time.deltaTime;

        float radius = body.GetComponent<SphereCollider>().radius;
        List<Collider> others = All<Collider>().Where(c => c.gameObject != body.gameObject).ToList();
        foreach (Collider other in others)
        {
            Vector3 away = transform.position - other.ClosestPoint(transform.position);
            if (away.magnitude >= radius)
                continue;
            transform.position += away.normalized * (radius - away.magnitude);
            float into = Vector3.Dot(body.velocity, away.normalized);
            if (into < 0f)
            {
                // The velocity into the collider is removed, and friction takes 0.6 of it off the rest.
                Vector3 along = body.velocity - away.normalized * into;
                body.velocity = along.normalized * Math.Max(0f, along.magnitude + 0.6f * into);
            }
        }

        HashSet<Collider> touched = new HashSet<Collider>();
        List<MonoBehaviour> behaviours = body.gameObject.components.OfType<MonoBehaviour>().ToList();
        foreach (Collider other in others)
        {
            Vector3 away = transform.position - other.ClosestPoint(transform.position);
            if (away.magnitude > radius + 0.01f)
                continue;
            touched.Add(other);
            behaviours.ForEach(b => Send(b, "OnCollisionStay", new Collision(new ContactPoint { normal = away.normalized })));
        }
        foreach (Collider left in body.touching.Where(c => !touched.Contains(c)))
            behaviours.ForEach(b => Send(b, "OnCollisionExit", new Collision()));
        body.touching = touched;
    }
}
