// Part of the start: the typed commands, as a person playing the game would give them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>The steady speed, in metres a second, at which the drive command moves the vehicle.</summary>
    public const float driveSpeed = 30f;

    public static string Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "show": return Show();
            case "tap": return Tap(arg);
            case "click": return Click(arg);
            case "press": return Press(arg);
            case "wait": Host.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return "ok";
            case "link": return Link(arg);
            case "crash": return Crash();
            case "drive": return Drive(float.Parse(arg, CultureInfo.InvariantCulture));
            default: return "unknown command: " + words[0];
        }
    }

    public static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    public static string Show()
    {
        var text = new StringBuilder();
        text.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        if (HUDManager.instance != null)
            text.AppendLine("screen: " + HUDManager.instance.GetCurrentScreen());
        foreach (GameObject go in Host.ActiveObjects())
        {
            if (!go.activeInHierarchy)
                continue;
            Text label = go.GetComponent<Text>();
            if (label != null && label.enabled)
                text.AppendLine("text " + PathOf(go.transform) + ": " + label.text);
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled && button.IsInteractable())
                text.AppendLine("button " + PathOf(go.transform));
        }
        return text.ToString().TrimEnd();
    }

    public static string Tap(string path)
    {
        GameObject go = Host.FindByPath(path);
        if (go == null)
            return "no object at " + path;
        Button button = go.GetComponent<Button>();
        if (button == null)
            return "no button at " + path;
        if (!go.activeInHierarchy)
            return "not active: " + path;
        if (!button.enabled)
            return "not enabled: " + path;
        if (!button.IsInteractable())
            return "not interactable: " + path;
        // The button clicks when the finger lifts, before the scripts' Update of that frame.
        Vector2 position = go.transform.position;
        Host.SetTouches(new Touch { phase = TouchPhase.Began, position = position });
        Host.Step();
        Host.SetTouches(new Touch { phase = TouchPhase.Ended, position = position });
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Host.Step();
        return "ok";
    }

    public static string Click(string xy)
    {
        string[] parts = xy.Split(' ');
        var position = new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), 0f);
        Host.SetMouse(position, true);
        Host.Step();
        Host.SetMouse(position, false);
        Host.Step();
        return "ok";
    }

    public static string Press(string name)
    {
        var button = (Gamepad.Button)Enum.Parse(typeof(Gamepad.Button), name.ToUpperInvariant());
        // The key that the device sends for the button, as the game's input layer reads it.
        var keys = (KeyCode[])typeof(Gamepad).GetField("buttonKeys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Host.SetKey(keys[(int)button], true);
        Host.Step();
        Host.SetKey(keys[(int)button], false);
        Host.Step();
        return "ok";
    }

    /// <summary>The player's vehicle hits a wall, as the engine's physics would report it.</summary>
    public static string Crash()
    {
        if (GameManager.instance == null || GameManager.instance.playerVehicle == null)
            return "no vehicle";
        Hit(GameManager.instance.playerVehicle, 10f);
        Host.Step();
        return "ok";
    }

    /// <summary>
    /// The engine's physics drives the player's vehicle the metres forward along the road that the
    /// sections lay, at driveSpeed over frames of 1/60 s, and reports each pickup that it passes through.
    /// </summary>
    public static string Drive(float metres)
    {
        if (GameManager.instance == null || GameManager.instance.playerVehicle == null)
            return "no vehicle";
        Vehicle vehicle = GameManager.instance.playerVehicle;
        Transform car = vehicle.transform;
        BoxCollider body = vehicle.GetComponentInChildren<BoxCollider>();
        // A run that is about to start (the start button's fade) gets a second of frames to begin.
        for (int i = 0; i < 60 && !GameManager.gameStarted; i++)
            Host.Step();
        float startZ = car.position.z;
        Vector3 road = Vector3.zero, height = Vector3.zero;
        var inside = new HashSet<Collider>();
        for (float driven = 0f; driven < metres; )
        {
            string why = !GameManager.gameStarted ? "the run has not started" : GameManager.instance.paused ? "the game is paused"
                : vehicle.crashed ? "the vehicle has crashed" : null;
            if (why != null)
                return why + string.Format(CultureInfo.InvariantCulture, " (driven {0:F0} m)", driven);
            if (driven == 0f)
            {
                road = RoadPoint(startZ, car.position);
                height = car.position - road;
            }
            driven = Mathf.Min(metres, driven + driveSpeed * Time.timeScale / 60f);
            Vector3 from = road;
            road = RoadPoint(startZ + driven, road);
            Bounds swept = body.bounds;
            car.position = road + height;
            car.rotation = Quaternion.Euler(0f, (float)Math.Atan2(road.x - from.x, road.z - from.z) * Mathf.Rad2Deg, 0f);
            vehicle.rBody.velocity = car.forward * driveSpeed;
            swept.Encapsulate(body.bounds.min);
            swept.Encapsulate(body.bounds.max);
            // The pickups' colliders that the body swept through this frame, each reported once while it stays inside.
            var now = new HashSet<Collider>();
            foreach (Pickup pickup in PickupPool.instance.GetComponentsInChildren<Pickup>())
            {
                BoxCollider trigger = pickup.GetComponent<BoxCollider>();
                Bounds b = trigger.bounds;
                if (b.min.x <= swept.max.x && b.max.x >= swept.min.x && b.min.y <= swept.max.y && b.max.y >= swept.min.y
                    && b.min.z <= swept.max.z && b.max.z >= swept.min.z)
                    now.Add(trigger);
            }
            foreach (Collider collider in now)
                if (!inside.Contains(collider))
                    Message(vehicle, "OnTriggerEnter", collider);
            inside = now;
            Host.Step();
        }
        return "ok";
    }

    /// <summary>The road's middle at z: between the ends of the section there (the start section too), else straight on from last.</summary>
    static Vector3 RoadPoint(float z, Vector3 last)
    {
        WorldSection first = WorldBuilder.instance.GetFirstSection();
        for (WorldSection section = first.previous ?? first; section != null; section = section.next)
        {
            Vector3 start = section.GetStartPoint().position, end = section.GetEndPoint().position;
            if (z >= start.z && z <= end.z)
                return Vector3.Lerp(start, end, (z - start.z) / (end.z - start.z));
        }
        return new Vector3(last.x, last.y, z);
    }

    /// <summary>The vehicle hits a wall at the speed, as the engine's physics would report it.</summary>
    public static void Hit(Vehicle vehicle, float speed)
    {
        var hit = new Collision { relativeVelocity = Vector3.back * speed, collider = new GameObject("Wall").AddComponent<BoxCollider>() };
        Message(vehicle, "OnCollisionEnter", hit);
    }

    /// <summary>Calls the component's message method (private, as the scripts write them), as the engine does.</summary>
    public static void Message(Component target, string name, object argument)
    {
        target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new[] { argument });
    }

    /// <summary>The game goes to the background and is opened again with the link, as Android does.</summary>
    public static string Link(string url)
    {
        SendToAll("OnApplicationPause", true);
        Host.LaunchIntentData = url;
        SendToAll("OnApplicationPause", false);
        Host.Step();
        return "ok";
    }

    static void SendToAll(string message, object value)
    {
        foreach (GameObject go in Host.ActiveObjects())
            if (go.activeInHierarchy)
                foreach (Component component in go.GetComponents<Component>())
                {
                    MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (method != null)
                        method.Invoke(component, new[] { value });
                }
    }
}
