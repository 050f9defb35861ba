// The `level` scene: the marble level as its scene file would hold it (game root, spawn sets, prefabs, one of each
// track and scenery piece), built in code. Textures, meshes, clips and sounds are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NetworkingShim;
using TiltFive;

/// <summary>
/// Builds the level in code. Roots are created inactive and collected, prefabs are created under
/// one container object, and all roots are activated together at the very end of Build.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// This list is cleared at the start of Build, so a second build does not activate objects left
    /// over from an earlier one.
    /// </summary>
    static readonly List<GameObject> s_Roots = new List<GameObject>();

    // A scene object; roots wait inactive until the whole scene is built, so fields are set before Awake as a loaded scene has them.
    static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        // A child is parented before its position is set, so x, y and z are local to the parent. A
        // root is deactivated and recorded so it can be switched on later.
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        else { go.SetActive(false); s_Roots.Add(go); }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    // Prefabs sit under one object marked as a prefab: out of the scene's callbacks and finds, their clones live.
    static GameObject s_Prefabs;
    /// <summary>
    /// Because prefabs are children of s_Prefabs, they are never roots and never go into s_Roots.
    /// This relies on Build creating s_Prefabs first; while it is null, Prefab would create
    /// ordinary inactive roots.
    /// </summary>
    static GameObject Prefab(string name) { return Obj(name, s_Prefabs); }

    static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        // The setup delegate runs right after AddComponent and before the component is returned,
        // so callers can read what it set straight away.
        T c = go.AddComponent<T>();
        if (setup != null) setup(c);
        return c;
    }

    /// <summary>
    /// The mesh has only two vertices, the origin and (width, 1, 0), so width is its only variable
    /// extent.
    /// </summary>
    static Mesh BlankMesh(float width) { return new Mesh { name = "Blank", vertices = new[] { Vector3.zero, new Vector3(width, 1, 0) } }; }

    // A visible part: mesh, renderer with its own material of that colour.
    static GameObject Look(GameObject go, Color color)
    {
        Add<MeshFilter>(go, f => f.sharedMesh = BlankMesh(1));
        // Each call creates a new Material from the Standard shader, named after the object.
        // Objects therefore never share a material, and recolouring one does not affect the
        // others.
        Add<MeshRenderer>(go, r => r.sharedMaterial = new Material(Shader.Find("Standard")) { name = go.name, color = color });
        return go;
    }

    static BoxCollider Box(GameObject go, bool trigger, float sx = 1, float sy = 1, float sz = 1)
    {
        // A box collider can be a trigger or solid, and its size defaults to one unit on each
        // axis.
        return Add<BoxCollider>(go, b => { b.isTrigger = trigger; b.size = new Vector3(sx, sy, sz); });
    }

    static Rigidbody Body(GameObject go, bool kinematic) { return Add<Rigidbody>(go, r => r.isKinematic = kinematic); }

    static TextMeshDropshadow Text(string name, GameObject parent, string text)
    {
        GameObject go = Obj(name, parent);
        // The shadow is a black copy of the text on a child offset by 0.05 right, down and
        // forward. The main TextMesh sits on the parent object, and TextMeshDropshadow holds
        // references to both.
        TextMesh shadow = Add<TextMesh>(Obj("Shadow", go, 0.05f, -0.05f, 0.05f), t => { t.text = text; t.color = Color.black; });
        TextMesh main = Add<TextMesh>(go, t => t.text = text);
        return Add<TextMeshDropshadow>(go, d => { d.m_Text = main; d.m_DropShadow = shadow; });
    }

    // An effect that bursts particles (FlyAway, waiting disabled in its prefab) and then destroys itself.
    static GameObject Burst(string name, GameObject particle, int count)
    {
        // ParticleFX spawns count clones of the particle prefab, and EmitterDestroy's timer is set
        // to 3 so the effect object is removed afterwards.
        GameObject fx = Prefab(name);
        Add<ParticleFX>(fx, p => { p.m_ParticlePrefab = particle; p.m_ParticleCount = count; });
        Add<EmitterDestroy>(fx, e => e.m_Timer = 3f);
        return fx;
    }

    static GameObject Particle(string name, Color color)
    {
        // Particles are coloured prefabs whose FlyAway starts disabled.
        GameObject p = Look(Prefab(name), color);
        Add<FlyAway>(p).enabled = false;
        return p;
    }

    public static void Build()
    {
        // The order matters here: the root list is cleared and the Prefabs container exists before
        // the first Prefab or Obj call below.
        s_Roots.Clear();
        s_Prefabs = EngineLoop.Prefab(new GameObject("Prefabs"));
        // These four colours are shared: confetti takes them as its colour list, players take them
        // as their colours, and one 1x1 texture is made per colour, named Player1 to Player4.
        Color[] colors = { Color.red, Color.blue, Color.green, Color.yellow };

        // ---- effect prefabs ----
        GameObject spark = Particle("FxParticle", Color.white);
        GameObject confetti = Particle("FxConfetti", Color.white);
        Add<Confetti>(confetti, c => c.m_ColorList = colors);
        // The particle counts per burst are 8 sparks for a death, 4 for a revive, 3 for a coin
        // capture and 12 confetti for the finish.
        GameObject fxDeath = Burst("FxDeath", spark, 8), fxRevive = Burst("FxRevive", spark, 4), fxCoin = Burst("FxCoinCapture", spark, 3);
        GameObject fxFinish = Burst("FxFinish", confetti, 12);
        GameObject fxBoost = Prefab("FxBoost"), fxSpring = Prefab("FxSpring"), fxSpin = Prefab("FxSpin"), fxFlash = Prefab("FxFlash");
        // The simpler effects only need to remove themselves: 1 second for boost, spring and spin,
        // and 1.5 seconds for the flash, which also carries an AutoHider.
        Add<EmitterDestroy>(fxBoost, e => e.m_Timer = 1f);
        Add<DestroyAfter>(fxSpring, d => d.m_Delay = 1f);
        Add<DestroyAfter>(fxSpin, d => d.m_Delay = 1f);
        Add<AutoHider>(Look(fxFlash, Color.white));
        Add<DestroyAfter>(fxFlash, d => d.m_Delay = 1.5f);

        // ---- the coin a pouch ejects (no Coin: ids are the placed coins' own) ----
        GameObject coinDrop = Look(Prefab("CoinDrop"), Color.yellow);
        // The ejected coin has a rigidbody with gravity turned off, spins and bobs, and is
        // destroyed after 5 seconds.
        Body(coinDrop, false).useGravity = false;
        Add<SphereCollider>(coinDrop);
        Add<Rotator>(coinDrop);
        Add<Oscillate>(coinDrop);
        Add<DestroyAfter>(coinDrop, d => d.m_Delay = 5f);

        // ---- marble prefab ----
        var glyphs = ScriptableObject.CreateInstance<TextGlyphData>();
        glyphs.name = "GlyphData";
        glyphs.m_SpaceWidth = 0.5f;
        glyphs.m_GlyphHeight = 1f;
        glyphs.m_Glyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_".Select(ch => new GlyphData { m_Char = ch.ToString(), m_Mesh = BlankMesh(0.6f) }).ToList();
        GameObject marble = Look(Prefab("Marble"), Color.white);
        Body(marble, false);
        Add<SphereCollider>(marble);
        Add<PlayerIndexer>(marble);
        Add<GroundTracking>(marble);
        Add<AudioSource>(marble);
        // The coin pouch ejects the coinDrop prefab and plays a 0.5-second penalty clip.
        Add<CoinPouch>(marble, p => { p.m_CoinPrefab = coinDrop; p.m_CoinPenaltySound = new AudioClip { name = "CoinPenalty", length = 0.5f }; });
        Add<PlatformFollow>(marble);
        // GetComponent finds the Rigidbody only because Body was added a few lines above. Moving
        // this line earlier would leave the NetworkView observing nothing. The proxy below depends
        // on the same order.
        Add<NetworkView>(marble, v => { v.observed = marble.GetComponent<Rigidbody>(); v.stateSynchronization = NetworkStateSynchronization.Unreliable; });
        Add<SetMaterialForward>(marble);
        Add<SetMeshTexture>(marble);
        Add<FetchGlobalCubemap>(marble);
        // The floating name uses the glyph set above, a material from the "Text" shader, empty
        // initial text and 0.1 padding between glyphs.
        Add<TextField3D>(marble, t => { t.m_GlyphData = glyphs; t.m_Material = new Material(Shader.Find("Text")); t.m_InternalText = ""; t.m_GlyphPadding = 0.1f; });
        Add<HUDPlayerName>(marble);

        // ---- remote controller and proxy marble (networked game) ----
        GameObject proxy = Look(Prefab("MarbleProxy"), Color.white);
        Body(proxy, false);
        Add<SphereCollider>(proxy);
        Add<PlayerIndexer>(proxy);
        Add<NetworkView>(proxy, v => { v.observed = proxy.GetComponent<Rigidbody>(); v.stateSynchronization = NetworkStateSynchronization.Unreliable; });
        GameObject remote = Prefab("PlayerControllerRemote");
        // The remote controller prefab holds the proxy marble prefab it is given.
        Add<PlayerControllerRemote>(remote, r => r.m_RemoteProxyPrefab = proxy);
        Add<NetworkView>(remote);

        // ---- scene roots ----
        GameObject dynamic = Obj("DynamicEntities", null);
        dynamic.tag = "DynamicEntities";
        // The sun's light is rotated 50 degrees about x and -30 about y.
        Add<Light>(Obj("Sun", null, 0, 20, 0)).transform.rotation = Quaternion.Euler(50, -30, 0);
        GameObject cube = Obj("GlobalCubemap", null, 0, 5, 50);
        cube.tag = "GlobalCubemap";
        // The cubemap object carries a camera that starts disabled, together with the
        // CubeMapRenderer.
        Add<Camera>(cube).enabled = false;
        Add<CubeMapRenderer>(cube);
        GameObject tiltFive = Obj("TiltFive", null);
        // The game board object is created inside the setup as a child of TiltFive, so it is not a
        // separate root.
        Add<TiltFiveManager>(tiltFive, t => t.gameBoardSettings.currentGameBoard = Obj("GameBoard", tiltFive).transform);

        // ---- player controller prefab: movement, camera, HUD with its start, score and end layers ----
        GameObject player = Prefab("PlayerController");
        player.tag = "Player1";
        // The player prefab carries its own camera, tagged MainCamera. PlayerCamera is given that
        // camera, a (0, 5, -10) offset and the TiltFiveManager from the scene root.
        GameObject camera = Obj("Camera", player);
        camera.tag = "MainCamera";
        Camera view = Add<Camera>(camera);
        Add<AudioListener>(camera);
        Add<PlayerCamera>(camera, c => { c.m_DefaultCamera = view; c.m_Offset = new Vector3(0, 5, -10); c.m_TiltFiveManager = tiltFive.GetComponent<TiltFiveManager>(); });
        GameObject hud = Obj("HUD", player);
        // The HUD has three layers. HUDLayers receives them in the order start, score, end, and
        // starts on the layer named "StartScreen"; a Camera is added to the HUD object itself
        // inside the setup.
        GameObject startLayer = Obj("StartScreen", hud), scoreLayer = Obj("ScoreScreen", hud), endLayer = Obj("EndScreen", hud);
        Text("Prompt", startLayer, "Press E, Q, F or R to start");
        TextMeshDropshadow score = Text("CoinsText", scoreLayer, "Coins:");
        TextMeshDropshadow title = Text("Title", endLayer, "Game Over"), names = Text("NameColumn", endLayer, ""),
            points = Text("PointsColumn", endLayer, ""), times = Text("TimeColumn", endLayer, "");
        HUDLayers layers = Add<HUDLayers>(hud, h => { h.m_HUDLayers = new[] { startLayer, scoreLayer, endLayer }; h.m_DefaultEnable = startLayer.name; h.m_HudCamera = Add<Camera>(hud); });
        Add<PlayerIndexer>(player);
        Add<PlayerController>(player, p => { p.m_AvatarPrefab = marble; p.m_FxAvatarDeathPrefab = fxDeath; p.m_FxAvatarRevivePrefab = fxRevive; });
        // Both keyframes have a tangent of -1, which equals the slope from (0, 1) to (1, 0), so
        // the force curve is a straight line. For example, it gives 0.5 at an input of 0.5.
        Add<MarbleMovement>(player, m => { m.m_TopSpeed = 10; m.m_ForceMagnitude = 20; m.m_ForceCurve = new AnimationCurve(new Keyframe(0, 1, -1, -1), new Keyframe(1, 0, -1, -1)); });
        Add<CameraBasis>(player);
        Add<NetworkView>(player);
        // The start and end state machines share the HUD layers. The end screen state also
        // receives the title text and the three column texts.
        Add<StartGame_TIFSM>(player, s => { s.m_HudLayers = layers; s.m_StartScreen = startLayer; s.m_ScoreScreen = scoreLayer; });
        Add<EndGame_TIFSM>(player, e => { e.m_HudLayers = layers; e.m_EndScreen = endLayer; e.m_Text = title; e.m_NameColumnText = names; e.m_PointsColumnText = points; e.m_TimeColumnText = times; });
        Add<HUDScoreUpdate>(player, h => h.text3d = score);

        // ---- spawn sets by player count ----
        GameObject sets = Obj("SpawnSets", null);
        GameObject[] spawnSets = new GameObject[4];
        // Set n holds n + 1 spawn points placed 2 units apart on x. For example, Players3 has
        // SpawnPoint1 to SpawnPoint3 at x = 0, 2 and 4, all at y = 1.
        for (int n = 0; n < 4; n++)
        {
            spawnSets[n] = Obj("Players" + (n + 1), sets);
            for (int i = 0; i <= n; i++)
            {
                GameObject point = Obj("SpawnPoint" + (i + 1), spawnSets[n], i * 2f, 1, 0);
                // The lambda reads the shared loop variable i, but Add runs it before the loop
                // moves on, so each point stores its own index.
                Add<SpawnPoint>(point, s => { s.m_PlayerIndex = i; s.m_SpawnDelay = 3f; });
            }
        }
        // The green marker is placed under the first spawn point of the one-player set.
        Add<AutoDisable>(Look(Obj("SpawnMarker", spawnSets[0].transform.GetChild(0).gameObject), Color.green));
        GameObject playerRoot = Obj("Players", null);

        // ---- game root ----
        GameObject game = Obj("Game", null);
        Add<NetworkView>(game);
        // The player manager receives both player prefabs, the Players root as its spawn parent,
        // the four spawn sets indexed by player count minus one, and the colours with their
        // matching textures.
        Add<PlayerManager_Marbles>(game, m =>
        {
            m.m_PlayerControllerPrefab = player; m.m_PlayerRemotePrefab = remote; m.m_SpawnRoot = playerRoot.transform;
            m.m_SpawnSets = spawnSets; m.m_PlayerColors = colors;
            m.m_PlayerTextures = colors.Select((c, i) => new Texture2D(1, 1) { name = "Player" + (i + 1) }).ToArray();
        });
        Add<CoinManager>(game, c => c.m_FxCoinCapturePrefab = fxCoin);
        Add<SpinnerManager>(game);
        Add<GameLifetime>(game);
        Add<InControlManager>(game);
        Add<Game_Marbles>(game);
        Add<EndGame>(game);

        // ---- track: along +z from the spawn point ----
        GameObject track = Obj("Track", null, -2, 0, -5);
        track.tag = "Ground";
        Add<LevelModule>(track, l => l.m_Dimensions = new Vector2(4, 120));
        // Three coins are placed at z = 5, 6 and 7 with local ids 1 to 3, each bobbing with an
        // amplitude of 0.2.
        for (int i = 1; i <= 3; i++)
        {
            GameObject coin = Look(Obj("Coin" + i, null, 0, 1, 4 + i), Color.yellow);
            int id = i;
            Add<SphereCollider>(coin);
            Add<NetworkView>(coin);
            Add<Rotator>(coin);
            Add<Oscillate>(coin, o => o.m_Amplitude = 0.2f);
            Add<Coin>(coin, c => c.localId = id);
        }
        GameObject boost = Look(Obj("BoostPad", null, 0, 0.5f, 15), Color.cyan);
        Box(boost, true, 3, 1, 3);
        Add<BoostPad>(boost, b => { b.m_ForceMagnitude = 40; b.m_FxBoostPrefab = fxBoost; });
        GameObject checkpoint = Look(Obj("Checkpoint", null, 0, 1, 30), Color.green);
        Box(checkpoint, true, 4, 2, 1);
        Add<AutoHider>(checkpoint);
        // The checkpoint's respawn point is a child one unit ahead of it on local z.
        Add<Checkpoint>(checkpoint, c => c.m_SpawnPoint = Add<SpawnPoint>(Obj("CheckpointSpawn", checkpoint, 0, 0, 1)));
        GameObject spring = Obj("Spring", null, 0, 0.5f, 40);
        Box(spring, true, 2, 1, 2);
        Add<SpringHinge>(spring, s => { s.m_LaunchAngle = -30; s.m_ForceMagnitude = 15; s.m_ResetDelay = 1; s.m_HingeObject = Look(Obj("Hinge", spring), Color.gray); s.m_FxSpringPrefab = fxSpring; });
        // The two portals reference each other, and portal B is turned 180 degrees about y.
        GameObject portalA = Obj("PortalA", null, 0, 1, 50), portalB = Obj("PortalB", null, 20, 1, 60);
        portalB.transform.rotation = Quaternion.Euler(0, 180, 0);
        Box(portalA, true, 2, 2, 0.5f);
        Box(portalB, true, 2, 2, 0.5f);
        Portal portal1 = Add<Portal>(portalA), portal2 = Add<Portal>(portalB);
        portal1.m_OtherPortal = portal2;
        portal2.m_OtherPortal = portal1;
        // The platform is a solid, kinematic, Ground-tagged box that oscillates along x with an
        // amplitude of 3.
        GameObject platform = Look(Obj("Platform", null, 20, 0, 70), Color.gray);
        Box(platform, false, 4, 0.5f, 4);
        platform.tag = "Ground";
        Body(platform, true);
        Add<Oscillate>(platform, o => { o.m_Axis = Vector3.right; o.m_Amplitude = 3; });
        Add<MovingPlatform>(platform);
        // The bridge trigger sits 4 units before the bridge. DrawBridge receives the trigger's
        // Trigger component, a down rate of -30 and its deck transform.
        GameObject bridgeTrigger = Obj("BridgeTrigger", null, 20, 1, 76);
        Box(bridgeTrigger, true, 4, 2, 1);
        Trigger trigger = Add<Trigger>(bridgeTrigger);
        GameObject bridge = Obj("DrawBridge", null, 20, 0, 80);
        Add<DrawBridge>(bridge, d => { d.m_DownRate = -30; d.m_Trigger = trigger; d.m_BridgeTransform = Look(Obj("Deck", bridge), Color.gray).transform; });
        // The spinner's hub has a non-kinematic body and a HingeJoint. The spinner panel under it
        // has its own body, a trigger box and a sync id of 1.
        GameObject hub = Obj("SpinnerHub", null, 20, 1, 88);
        Body(hub, false);
        Add<HingeJoint>(hub);
        GameObject spinner = Look(Obj("Spinner", hub), Color.magenta);
        Box(spinner, true, 6, 1, 0.5f);
        Body(spinner, false);
        Add<NetworkView>(spinner);
        Add<Spinner>(spinner, s => { s.m_FxSpinPrefab = fxSpin; s.m_SpinPanel = spinner.transform; });
        Add<SpinnerSync>(spinner, s => s.localId = 1);
        GameObject fxTrigger = Obj("FxTrigger", null, 20, 1, 95);
        Box(fxTrigger, true, 4, 2, 1);
        Add<FxTrigger>(fxTrigger, f => f.m_FxPrefabs = new[] { fxFlash });
        GameObject finish = Look(Obj("Finish", null, 20, 1, 110), Color.white);
        Box(finish, true, 4, 2, 1);
        Add<AutoHider>(finish);
        Add<FinishLine>(finish, f => f.m_FxPrefab = fxFinish);
        // A solid 500 by 500 box 20 units below the track serves as the death plane.
        GameObject death = Obj("DeathPlane", null, 0, -20, 50);
        Box(death, false, 500, 1, 500);
        Add<DeathPlane>(death);

        // ---- scenery ----
        Add<Rotator>(Look(Obj("Windmill", null, -10, 5, 20), Color.white), r => r.m_DegreesPerSecond = new Vector3(0, 0, 45));
        GameObject bobber = Look(Obj("Bobber", null, -10, 2, 30), Color.blue);
        Add<Oscillate>(bobber, o => o.m_Amplitude = 1.5f);
        // The projector prefab is created inside the setup and is still a child of the Prefabs
        // container.
        Add<ProjectorShadow>(bobber, p => p.m_ProjectorPrefab = Prefab("ShadowProjector"));
        Add<Orbit>(Look(Obj("Moon", null, -10, 10, 40), Color.gray));
        Add<EarthSpinScript>(Look(Obj("Earth", null, -10, 10, 50), Color.blue));
        GameObject pivot = Obj("PendulumPivot", null, -10, 8, 60);
        GameObject arm = Obj("PendulumArm", pivot);
        Look(Obj("PendulumBob", arm, 0, -4, 0), Color.red);
        Add<Pendulum>(pivot, p => p.m_Pendulum = Body(arm, true));
        GameObject pistonSine = Obj("PistonSine", null, -10, 0, 70);
        // PistonSine takes the rod's GameObject, while PistonLerp takes the rod's Rigidbody. Both
        // rods are kinematic.
        Add<PistonSine>(pistonSine, p => { p.m_Period = 2; p.m_OffsetHigh = new Vector3(0, 3, 0); p.m_PistonObject = Body(Look(Obj("SineRod", pistonSine), Color.gray), true).gameObject; });
        GameObject pistonLerp = Obj("PistonLerp", null, -10, 0, 80);
        Add<PistonLerp>(pistonLerp, p => { p.m_Offset = 0.25f; p.m_PistonObject = Body(Look(Obj("LerpRod", pistonLerp), Color.gray), true); });
        GameObject section = Look(Prefab("WaveSection"), Color.cyan);
        Box(section, false);
        // The wave section prefab is a solid cyan box. Wave is given 8 divisions and a length of
        // 8.
        Add<Wave>(Obj("Wave", null, -20, 0, 90), w => { w.SectionPrefab = section; w.Divisions = 8; w.Length = 8; });
        Add<ObjectFacing>(Look(Obj("Signpost", null, 5, 2, 10), Color.white), f => f.m_ObjectToFace = spawnSets[0].transform.GetChild(0).gameObject);
        Add<InheritOrientation>(Obj("SunShadow", null), i => i.m_Object = bobber);
        GameObject flag = Look(Obj("Flag", null, 5, 3, 0), Color.red);
        // The flag's looping 2-second clip is added under the name FlagWave and does not play by
        // itself.
        Add<Animation>(flag, a => { a.playAutomatically = false; a.clip = new AnimationClip { name = "FlagWave", length = 2, wrapMode = WrapMode.Loop }; a.AddClip(a.clip, "FlagWave"); });
        Add<AnimationSync>(flag);
        Add<FxSpawner>(Obj("Fireworks", null, 0, 15, 110), f => { f.m_Duration = 60; f.m_Interval = 2; f.m_FxPrefabs = new[] { fxFlash }; f.m_BoxExtents = new Vector3(10, 4, 10); });

        // The roots are switched on only here, so every field assigned above is already in place
        // before any of them becomes active.
        foreach (GameObject root in s_Roots) root.SetActive(true);
    }
}
