using System.Reflection;
using UnityEngine;

// The `level` scene, loaded fresh, and the contacts the Host makes (touch, enter) for the level tests.
public static class Level
{
    public static void Load()
    {
        World.Fresh();
        Build();
    }

    /// <summary>The scene as a fresh process loads it, in a world that may hold other objects.</summary>
    public static void Build()
    {
        // A fresh process: the coin and spinner registries (static, refusing an id twice) and the game's start time.
        typeof(CoinManager).GetField("s_Coins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(SpinnerManager).GetField("s_Spinners", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(Game_Marbles).GetField("s_StartTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        LevelScene.Build();
    }

    public static PlayerController Player { get { return PlayerController.Fetch(0); } }
    public static GameObject Marble { get { return Player.m_SpawnedAvatarObject; } }
    public static GameObject Find(string name) { return GameObject.Find(name); }
    public static GameObject Layer(int index) { return Player.m_PlayerHud.m_HUDLayers[index]; }

    public static void Tap(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.Frame(World.Step);
        Input.SetKey(key, false);
    }

    /// <summary>Past the start screen: a key once its eat-input delay is over.</summary>
    public static void Play() { Load(); World.Run(1.5f); Tap(KeyCode.E); }

    public static void Touch(GameObject a, GameObject b, Vector3 velocity = default(Vector3))
    {
        a.SendMessage("OnCollisionEnter", new Collision(b.GetComponent<Collider>(), velocity), SendMessageOptions.DontRequireReceiver);
        b.SendMessage("OnCollisionEnter", new Collision(a.GetComponent<Collider>(), -velocity), SendMessageOptions.DontRequireReceiver);
    }

    public static void Enter(string trigger, GameObject other, bool entering = true)
    {
        Collider t = Find(trigger).GetComponent<Collider>(), o = other.GetComponent<Collider>();
        string message = entering ? "OnTriggerEnter" : "OnTriggerExit";
        t.gameObject.SendMessage(message, o, SendMessageOptions.DontRequireReceiver);
        other.SendMessage(message, t, SendMessageOptions.DontRequireReceiver);
        EngineLoop.SetTriggerStay(t, o, entering);
    }
}
