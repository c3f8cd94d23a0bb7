using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// The host's part: builds the level in code, as a scene would, and plays lines of input through the frame loop.
public class Level
{
    /// <summary>
    /// Property names in envMat, indexed like statues, so Glow(i) reads the slot of statues[i]; an
    /// index past 2 throws.
    /// </summary>
    static readonly string[] glowSlots = { "Vector1_3CDE126B", "Vector1_A1682D30", "Vector1_4BB1DF8A" };

    public readonly Material envMat = new Material();
    public readonly Transform cam;
    public readonly Transformable[] statues;
    public readonly Rigidbody player;
    public readonly ParticleSystem spray;
    float yaw, pitch;

    public Level()
    {
        // Engine state is static, so this drops the objects, coroutines, input and time of any
        // earlier Level; each Level, one per test, then starts empty at time 0.
        Engine.Reset();
        cam = new GameObject("Camera").transform;
        Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f));
        // Raycast filters by the bit 1 << layer, so only a mask with bit 256 sees this ledge; the
        // ground and statues stay on layer 0.
        Box("Ledge", new Vector3(-6f, 1.25f, 0f), new Vector3(4f, 2.5f, 4f)).layer = 8;
        statues = new[] { Statue(1, new Vector3(0f, 1f, -3f)), Statue(2, new Vector3(0f, 1f, 3f)), Statue(3, new Vector3(3f, 1f, 3f)) };

        GameObject body = new GameObject("Player");
        // Radius 0.5 at y 0.5 rests the ball on the ground, whose box spans y -1 to 0.
        body.transform.position = new Vector3(0f, 0.5f, 0f);
        player = body.AddComponent<Rigidbody>();
        body.AddComponent<SphereCollider>().radius = 0.5f;
        PlayerController controller = body.AddComponent<PlayerController>();
        controller.cam = cam;
        Serialize(controller, ("speed", 20f), ("topSpeed", 5f), ("sprintSpeed", 8f), ("dampSpeed", 10f), ("wallJumpAngle", 100f), ("jumpSpeed", 6f),
            ("slideDampForce", 1f), ("headHeight", 0.6f), ("chestHeight", 0.2f), ("edgeDetectionRayLength", 1f));

        GameObject can = Child("sprayCan", body.transform);
        can.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
        Serialize(can.AddComponent<SprayPaint>(), ("distance", 4f), ("coneAngle", 0.7f));
        spray = Child("Spray", can.transform).AddComponent<ParticleSystem>();
    }

    static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        GameObject box = new GameObject(name);
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    /// <summary>
    /// Position is copied before parenting, and the parent setter keeps the world pose, so the
    /// child starts at the parent's position with identity world rotation, not the parent's.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        GameObject child = new GameObject(name);
        child.transform.position = parent.position;
        child.transform.parent = parent;
        return child;
    }

    // Hands the serialized fields their values by name, as the engine's serializer does.
    static void Serialize(object target, params (string field, object value)[] values)
    {
        // GetField gives null for an unknown name, so a misspelt field throws; a value whose type
        // doesn't fit the field makes SetValue throw.
        foreach ((string field, object value) in values)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    Transformable Statue(int origin, Vector3 position)
    {
        GameObject statue = Box("Statue " + origin, position, new Vector3(1f, 2f, 1f));
        statue.tag = "Statue";
        statue.AddComponent<MeshRenderer>();
        Child("Origin", statue.transform);
        Child("StatueOutline", statue.transform).AddComponent<MeshRenderer>();
        Transformable transformable = statue.AddComponent<Transformable>();
        transformable.envMat = envMat;
        transformable.concentration = 0.02f;
        Serialize(transformable, ("dark", new Color(0.2f, 0.2f, 0.2f, 1f)), ("bright", Color.white), ("highlightColor", new Color(1f, 0.8f, 0f, 1f)),
            ("reverseSpeed", 0.01f), ("effectSize", 5f), ("effectLength", 1f), ("origin", origin));
        return transformable;
    }

    public float Glow(int statue) => envMat.GetFloat(glowSlots[statue]);

    public Color Outline(int statue) => statues[statue].transform.Find("StatueOutline").GetComponent<MeshRenderer>().material.GetColor("Color_6947B314");

    // One line of input: the keys held, yaw=N and pitch=N for the camera (kept until changed) and xN to hold it for N frames.
    public void Play(string line)
    {
        int frames = 1;
        // Keys last only for this line's frames; since heldBefore still holds the last frame's
        // keys, Space on two lines in a row is a key-down only on the first.
        Input.held.Clear();
        foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // The prefixes are tested before the key case, so any other word must name a KeyCode
            // exactly or Enum.Parse throws; numbers parse with the current culture.
            if (word.StartsWith("yaw="))
                yaw = float.Parse(word.Substring(4));
            else if (word.StartsWith("pitch="))
                pitch = float.Parse(word.Substring(6));
            else if (word.StartsWith("x"))
                frames = int.Parse(word.Substring(1));
            else
                Input.held.Add(Enum.Parse<KeyCode>(word));
        }
        // Set once per line; yaw=90 turns forward (0, 0, 1) into (1, 0, 0).
        cam.rotation = Quaternion.Euler(pitch, yaw, 0f);
        for (int i = 0; i < frames; i++)
            Engine.Frame();
    }

    public string Report()
    {
        string line = $"t={Time.time:F2} pos={player.transform.position} vel={player.velocity} yaw={player.transform.eulerAngles.y:F1}"
            + $" gravity={(player.useGravity ? "on" : "off")} spray={(spray.isPlaying ? "on" : "off")}";
        for (int i = 0; i < statues.Length; i++)
            line += $" | {statues[i].gameObject.name}: value={statues[i].value:F2} colour={statues[i].GetComponent<MeshRenderer>().material.color}"
                + $" glow={Glow(i):F2} outline={Outline(i)}";
        return line;
    }

    static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Level level = new Level();
        // Runs Start before the first line is read, so the printed cursor state is the one the
        // Start methods leave.
        Engine.Start();
        Console.WriteLine($"cursor lockState={Cursor.lockState} visible={Cursor.visible}");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            level.Play(line);
            Console.WriteLine(level.Report());
        }
    }
}
