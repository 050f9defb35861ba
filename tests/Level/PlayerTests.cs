/*
 * Drives the offline player through the level scene. Each test reloads it with Level.Load or
 * Level.Play, advances game time with World.Run or single frames, and fakes contacts with
 * Level.Touch and Level.Enter instead of relying on physics contacts. Assertions read back the
 * player's controller, its spawned marble, its HUD layers and the effect clones left in the scene,
 * found by name. The tests share the World collection, so they run one at a time over the same
 * static engine state.
 */
using System.Collections.Generic;
using System.Linq;
using NetworkingShim;
using UnityEngine;
using Xunit;

// G2-G7, G10, G11: the offline player in the level scene.
[Collection("World")]
public class PlayerTests
{
    /// <summary>
    /// Positions are compared exactly, so each spawn or respawn check expects the marble placed at
    /// the named transform with no offset.
    /// </summary>
    static Vector3 SpawnAt(string path) { return Level.Find(path).transform.position; }

    /// <summary>
    /// Collects the text of every exception-type log raised while run executes and ignores other
    /// log types. The handler is removed in finally, so a run that throws does not leave it
    /// subscribed for later tests.
    /// </summary>
    static List<string> Exceptions(System.Action run)
    {
        var logged = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception) logged.Add(text); };
        Application.logMessageReceived += onLog;
        try { run(); } finally { Application.logMessageReceived -= onLog; }
        return logged;
    }

    [Fact]
    public void PlayerSpawnsAtItsSpawnPointWithTheReviveEffectAndRespawnsOnlyAfterTheDelay()
    {
        Level.Load();
        World.Run(0.1f);
        Assert.Equal("Player_1_Avatar", Level.Marble.name);
        Assert.Equal("DynamicEntities", Level.Marble.transform.parent.name);
        Assert.Equal(SpawnAt("Players1/SpawnPoint1"), Level.Marble.transform.position);
        GameObject revive = Level.Find("FxRevive(Clone)");
        Assert.Equal(SpawnAt("Players1/SpawnPoint1"), revive.transform.position);
        // Killing the avatar starts the respawn delay: there is still no marble at 2.5 s and a new
        // one by 3.1 s. By then the first revive effect has removed itself, and a new one appears
        // at the same spawn point.
        Level.Player.KillAvatar();
        World.Run(2.5f);
        Assert.True(Level.Marble == null);
        World.Run(0.6f);
        Assert.True(Level.Marble != null);
        Assert.True(revive == null);
        Assert.Equal(SpawnAt("Players1/SpawnPoint1"), Level.Find("FxRevive(Clone)").transform.position);
    }

    [Fact]
    public void StartScreenEatsEarlyKeysThenGivesWayToTheScoreLayer()
    {
        Level.Load();
        // At 0.5 s the start screen still eats the key, so layer 0 stays shown and movement stays
        // off. A second tap at 1.5 s gets through, swapping layer 0 for the score layer and
        // enabling movement.
        World.Run(0.5f);
        Level.Tap(KeyCode.E);
        Assert.True(Level.Layer(0).activeSelf);
        Assert.False(Level.Player.m_Movement.enabled);
        World.Run(1f);
        Level.Tap(KeyCode.E);
        Assert.False(Level.Layer(0).activeSelf);
        Assert.True(Level.Layer(1).activeSelf);
        Assert.True(Level.Player.m_Movement.enabled);
    }

    [Fact]
    public void StartScreenGivesWayByItselfAfterItsDelay()
    {
        Level.Load();
        // With no key pressed, the start screen stays through 4.9 s and has given way by 5.2 s.
        World.Run(4.9f);
        Assert.True(Level.Layer(0).activeSelf);
        World.Run(0.3f);
        Assert.True(Level.Layer(1).activeSelf);
    }

    [Fact]
    public void MarbleIsPushedAlongTheCameraBasisAndHalfAsMuchInTheAir()
    {
        Level.Play();
        Level.Player.m_PlayerCamera.m_Offset = new Vector3(-10, 5, 0); // camera west of the marble: forward +x, right -z
        World.Run(0.1f);
        Assert.Equal(Level.Marble.transform.position + new Vector3(-10, 5, 0), Level.Player.m_PlayerCamera.transform.position);
        Rigidbody body = Level.Marble.GetComponent<Rigidbody>();
        // Velocity is zeroed before each 0.02 s frame, so each reading is that one frame's push
        // alone: first with the marble airborne, then after a touch on the track has marked it
        // grounded.
        Input.SetKey(KeyCode.D, true);
        body.velocity = Vector3.zero;
        EngineLoop.Frame(0.02f);
        Vector3 inAir = body.velocity;
        Level.Touch(Level.Marble, Level.Find("Track"));
        body.velocity = Vector3.zero;
        EngineLoop.Frame(0.02f);
        Input.SetKey(KeyCode.D, false);
        Assert.Equal(-0.2f, inAir.z, 4);   // 20 N x 0.5 air control x 0.02 s
        Assert.Equal(0f, inAir.x, 4);
        // Grounded, the full 20 N over 0.02 s gives 0.4, twice the airborne value.
        Assert.Equal(-0.4f, body.velocity.z, 4);
    }

    [Fact]
    public void CameraWithNoPlayerControllerWaitsForAnObjectToFollow()
    {
        // Built without the level: a bare PlayerCamera with nothing to follow must run frames
        // without logging an exception. Once given the ball, it tracks it at its offset: (1, 2, 3)
        // plus (0, 5, -10) is (1, 7, -7).
        World.Fresh();
        var ball = new GameObject("ball");
        var cam = new GameObject("cam", typeof(Camera)).AddComponent<PlayerCamera>();
        cam.m_DefaultCamera = cam.GetComponent<Camera>();
        cam.m_Offset = new Vector3(0, 5, -10);
        Assert.Empty(Exceptions(() => World.Run(0.1f)));
        cam.m_FollowObject = ball;
        ball.transform.position = new Vector3(1, 2, 3);
        World.Run(0.1f);
        Assert.Equal(new Vector3(1, 7, -7), cam.transform.position);
    }

    [Fact]
    public void TouchingACoinScoresItAndAHardKnockEjectsItsShareOfCoins()
    {
        Level.Load();
        World.Run(0.1f);
        GameObject coin = Level.Find("Coin1");
        // Capturing the coin destroys it, raises the score text by one and spawns the capture
        // effect.
        Level.Touch(coin, Level.Marble);
        World.Run(0.1f);
        Assert.True(coin == null);
        Assert.Equal("Coins: 101", Level.Player.GetComponent<HUDScoreUpdate>().text3d.text);
        Assert.NotNull(Level.Find("FxCoinCapture(Clone)"));
        // A second marble indexed as player 0 gives the knock handling another player's body to
        // collide with.
        var other = new GameObject("OtherMarble", typeof(SphereCollider), typeof(PlayerIndexer));
        other.GetComponent<PlayerIndexer>().m_Index = 0;
        // A knock at speed 5 is below the lower bound and costs no coins.
        Level.Touch(Level.Marble, other, new Vector3(0, 0, 5));
        Assert.Equal(101, Level.Player.m_Coins);
        Level.Touch(Level.Marble, other, new Vector3(0, 0, 55)); // halfway from 10 to 100: 5% of 101
        // 5% of 101 is 5.05, so 5 coins leave and 96 remain; each lost coin becomes a disabled
        // Oscillate clone named CoinDrop.
        Assert.Equal(96, Level.Player.m_Coins);
        Assert.Equal(5, Object.FindObjectsOfType<Oscillate>().Count(o => o.name == "CoinDrop(Clone)" && !o.enabled));
    }

    // The launcher's next game loads the level again in the same process: its coins register afresh, and the
    // server's sync gives each of them its id.
    [Fact]
    public void LevelLoadedAgainRegistersItsCoinsAfresh()
    {
        Level.Load();
        World.Run(0.1f);
        // Registered with LevelScene.Build rather than Level.Build, so the coin and spinner
        // registries from the first load are not cleared, as in a second game in the same process;
        // the reload must still log no exception.
        EngineLoop.RegisterScene("level", LevelScene.Build);
        Assert.Empty(Exceptions(() => { Application.LoadLevelAsync("level"); World.Run(0.1f); }));
        Level.Find("Game").GetComponent<CoinManager>().SyncCoins();
        // After the sync, every coin's view id belongs to this peer.
        Assert.All(new[] { "Coin1", "Coin2", "Coin3" }, coin => Assert.True(Level.Find(coin).GetComponent<NetworkView>().viewID.isMine));
    }

    [Fact]
    public void DeathRespawnsAtTheCheckpointAndTheNextHitCostsATenth()
    {
        Level.Load();
        World.Run(0.1f);
        // Entering the checkpoint first moves the respawn point. The death plane's touch kills the
        // marble at once and leaves its effect, and the respawn a moment later lands on
        // CheckpointSpawn.
        Level.Enter("Checkpoint", Level.Marble);
        Level.Touch(Level.Find("DeathPlane"), Level.Marble);
        Assert.NotNull(Level.Find("FxDeath(Clone)"));
        World.Run(0.1f);
        Assert.Equal(SpawnAt("CheckpointSpawn"), Level.Marble.transform.position);
        Level.Touch(Level.Marble, Level.Find("Track"), new Vector3(0, -15, 0));
        // A vertical impact of 15 after the respawn costs a tenth of the coins, leaving 90; the
        // same hit repeated costs nothing more.
        Assert.Equal(90, Level.Player.m_Coins);
        Level.Touch(Level.Marble, Level.Find("Track"), new Vector3(0, -15, 0));
        Assert.Equal(90, Level.Player.m_Coins);
    }

    [Fact]
    public void StartButtonRestartsThePlayerAtTheFirstSpawnPoint()
    {
        // Play comes first, so the start screen does not eat the Return key. The restart resets
        // coins to 100 and the clock to near zero, ignores the checkpoint and spawns at the first
        // spawn point.
        Level.Play();
        World.Run(2f);
        Level.Enter("Checkpoint", Level.Marble);
        Level.Player.m_Coins = 42;
        Level.Tap(KeyCode.Return);
        World.Run(0.1f);
        Assert.Equal(100, Level.Player.m_Coins);
        Assert.InRange(Level.Player.m_Time, 0f, 0.15f);
        Assert.Equal(SpawnAt("Players1/SpawnPoint1"), Level.Marble.transform.position);
    }

    [Fact]
    public void FinishLineStopsTheMarbleAndItsClockThenRestartsAfterTenSeconds()
    {
        // The marble is given speed before crossing, so the finish visibly zeroes it. 5 s later it
        // is frozen, movement is off and the clock is unchanged; by 10 s the old marble is gone
        // and a new one has spawned with movement back on.
        Level.Play();
        World.Run(2f);
        GameObject marble = Level.Marble;
        Rigidbody body = marble.GetComponent<Rigidbody>();
        body.velocity = new Vector3(0, 0, 5);
        Level.Enter("Finish", marble);
        World.Run(0.1f);
        Assert.NotNull(Level.Find("FxFinish(Clone)"));
        float time = Level.Player.m_Time;
        World.Run(5f);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Equal(RigidbodyConstraints.FreezeAll, body.constraints);
        Assert.False(Level.Player.m_Movement.enabled);
        Assert.Equal(time, Level.Player.m_Time);
        World.Run(5f);
        Assert.True(marble == null);
        Assert.Equal(SpawnAt("Players1/SpawnPoint1"), Level.Marble.transform.position);
        Assert.True(Level.Player.m_Movement.enabled);
    }

    [Fact]
    public void DeathEffectBurstsFlyingParticlesThenRemovesItself()
    {
        Level.Load();
        World.Run(0.1f);
        Level.Player.KillAvatar();
        // The effect is fetched at once and kept, since it is looked up by clone name. After a
        // frame it holds eight FlyAway children, which move and stay enabled through 0.5 s; they
        // are destroyed with the effect within 3.6 s.
        GameObject fx = Level.Find("FxDeath(Clone)");
        World.Run(0.1f);
        FlyAway[] particles = fx.GetComponentsInChildren<FlyAway>();
        Assert.Equal(8, particles.Length);
        Vector3 before = particles[0].transform.localPosition;
        World.Run(0.5f);
        Assert.True(particles[0].enabled);
        Assert.NotEqual(before, particles[0].transform.localPosition);
        World.Run(3f);
        Assert.True(fx == null);
    }

    [Fact]
    public void SpawnedMarbleWearsItsPlayersColourNameTextureAndTheGlobalCubeMap()
    {
        Level.Load();
        World.Run(0.1f);
        // Player 1's material is red, and its textures are compared by reference: the player's
        // texture from the manager and the render texture of the global cube map renderer.
        Material material = Level.Marble.GetComponent<Renderer>().sharedMaterial;
        Assert.Equal(Color.red, material.color);
        Assert.Same(Level.Find("Game").GetComponent<PlayerManager_Marbles>().m_PlayerTextures[0], material.GetTexture("_MainTex"));
        Assert.Same(Level.Find("GlobalCubemap").GetComponent<CubeMapRenderer>().rtex, material.GetTexture("_Cube"));
        Assert.Equal("Player_1", Level.Marble.GetComponent<TextField3D>().Text);
    }

    [Fact]
    public void F12ShowsTheEndScreenWithNameCoinsAndTimeAndSpaceResets()
    {
        Level.Play();
        // Coins set just before F12 show in the end screen's points column. The name column holds
        // the player's name in red markup, and the time pattern leaves room in its later digits
        // for frame timing.
        Level.Player.m_Coins = 123;
        Level.Tap(KeyCode.F12);
        var end = Level.Player.GetComponent<EndGame_TIFSM>();
        Assert.True(Level.Layer(2).activeSelf);
        Assert.Equal("<color=#ff0000ff>Player1</color>\n", end.m_NameColumnText.text);
        Assert.Equal("123\n", end.m_PointsColumnText.text);
        Assert.Matches(@"^00:01:0[45]\d\d\n$", end.m_TimeColumnText.text);
        // Space leaves the end screen for the start layer.
        Level.Tap(KeyCode.Space);
        Assert.False(Level.Layer(2).activeSelf);
        Assert.True(Level.Layer(0).activeSelf);
    }

    [Fact]
    public void GameTimeLimitEndsTheGame()
    {
        Level.Load();
        // A 2 s limit is set before any frame runs; the end screen is still hidden at 1.9 s and
        // shown by 2.1 s.
        Level.Find("Game").GetComponent<GameLifetime>().m_TotalGameTime = 2f;
        World.Run(1.9f);
        Assert.False(Level.Layer(2).activeSelf);
        World.Run(0.2f);
        Assert.True(Level.Layer(2).activeSelf);
    }

    [Fact]
    public void F2KillsPlayerOneByRpcAndEscapeQuits()
    {
        Level.Load();
        World.Run(0.1f);
        GameObject marble = Level.Marble;
        // F2 kills player one through an RPC within the same frame, leaving the death effect;
        // Escape only raises the loop's quit request.
        Level.Tap(KeyCode.F2);
        Assert.True(marble == null);
        Assert.NotNull(Level.Find("FxDeath(Clone)"));
        Level.Tap(KeyCode.Escape);
        Assert.True(EngineLoop.quitRequested);
    }
}
