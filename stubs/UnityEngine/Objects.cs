// A plain stand-in for the Unity engine, written from what the scripts call: game objects, their components and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class SerializeField : Attribute { }

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}

public class GameObject
{
    public string name;
    public string tag = "Untagged";
    public int layer;
    public readonly Transform transform;
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        // Only sets gameObject; Unity's AddComponent also calls a new behaviour's Awake and
        // OnEnable at once, while here none of its messages run until Engine.Start.
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    /// <summary>
    /// Any string is accepted here; Unity throws for a tag that the project does not define.
    /// </summary>
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    Transform parentTransform;
    readonly List<Transform> children = new List<Transform>();
    Vector3 localPosition;
    Quaternion localRotation = Quaternion.identity;

    // As in the engine, the world position and rotation stay when the parent changes.
    public Transform parent
    {
        get => parentTransform;
        set
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    /// <summary>
    /// Searches direct children only, by exact name; Unity's Find also takes a path with slashes to
    /// reach deeper children.
    /// </summary>
    public Transform Find(string name) => children.Find(child => child.gameObject.name == name);

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 right => rotation * new Vector3(1f, 0f, 0f);
}

public class MonoBehaviour : Component
{
    internal bool started;

    // Runs the routine to its first yield at once; the frame loop resumes it when its wait is over.
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
            Engine.coroutines.Add(routine);
    }

    public void StopCoroutine(IEnumerator routine) => Engine.coroutines.Remove(routine);
}

public class Material
{
    readonly Dictionary<string, object> properties = new Dictionary<string, object>();
    public Color color;

    public void SetFloat(string name, float value) => properties[name] = value;
    public void SetVector(string name, Vector3 value) => properties[name] = value;
    public void SetColor(string name, Color value) => properties[name] = value;
    public float GetFloat(string name) => properties.TryGetValue(name, out object value) ? (float)value : 0f;
    public Color GetColor(string name) => properties.TryGetValue(name, out object value) ? (Color)value : default;
}

public class MeshRenderer : Component
{
    public Material material = new Material();
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}
