/*
 * Checks the track pieces of the level scene on a spawned marble, plus moving scenery and a few
 * components built in an empty world. Contacts are faked with Level.Enter and Level.Touch, and
 * outcomes are read from the marble's Rigidbody, transforms found by name and effect clones. Timed
 * checks use ranges where a frame boundary can shift the result.
 */
using UnityEngine;
using Xunit;

// G8, G9: the track parts acting on the marble, and moving scenery.
[Collection("World")]
public class TrackTests
{
    static Rigidbody Body() { return Level.Marble.GetComponent<Rigidbody>(); }

    /// <summary>
    /// Loads the level and runs 0.1 s so the first marble has spawned, then returns it.
    /// </summary>
    static GameObject Spawned()
    {
        Level.Load();
        World.Run(0.1f);
        return Level.Marble;
    }

    [Fact]
    public void BoostPadPushesAlongItsForwardWhileTheMarbleStays()
    {
        GameObject marble = Spawned();
        // Entering spawns the boost effect at once; the push goes on each frame for as long as the
        // trigger stay is set.
        Level.Enter("BoostPad", marble);
        Assert.NotNull(Level.Find("FxBoost(Clone)"));
        World.Run(0.5f);
        Level.Enter("BoostPad", marble, false);
        World.Run(0.1f);
        float speed = Body().velocity.z;
        World.Run(0.2f);
        Assert.InRange(speed, 19.5f, 20.5f); // 40 N for 0.5 s
        // After the exit the z speed stays where it was, so no push remains once the stay pair is
        // cleared.
        Assert.Equal(speed, Body().velocity.z);
        var rider = new GameObject("Rider").AddComponent<Rigidbody>();   // its collider on a child, and one with no body
        GameObject shell = new GameObject("Shell", typeof(SphereCollider)), loose = new GameObject("Loose", typeof(SphereCollider));
        shell.transform.parent = rider.transform;
        // The pad must push the parent body through its child's collider, and pass over the
        // collider that has no body without failing the run.
        Level.Enter("BoostPad", shell);
        Level.Enter("BoostPad", loose);
        World.Run(0.5f);
        Assert.InRange(rider.velocity.z, 19f, 20.5f);
    }

    [Fact]
    public void SpringLaunchesAtItsAngleOnceUntilItResets()
    {
        GameObject marble = Spawned();
        Level.Enter("Spring", marble);
        EngineLoop.Frame(0.02f);
        // The launch of 15 is split by the 30° angle: 15 cos 30 upward, and 15 sin 30 = 7.5 along
        // -z.
        Assert.Equal(15f * Mathf.Cos(30 * Mathf.Deg2Rad), Body().velocity.y, 3);
        Assert.Equal(-7.5f, Body().velocity.z, 3);
        // The spring's collider goes off after launching, so it cannot fire again; by 1.1 s it is
        // back on and the hinge is at rest.
        Assert.False(Level.Find("Spring").GetComponent<Collider>().enabled);
        World.Run(1.1f);
        Assert.True(Level.Find("Spring").GetComponent<Collider>().enabled);
        Assert.Equal(Quaternion.identity, Level.Find("Hinge").transform.localRotation);
    }

    [Fact]
    public void PortalMovesTheMarbleToTheOtherAndTurnsItsVelocity()
    {
        GameObject marble = Spawned();
        marble.transform.position = new Vector3(0.5f, 1, 50);
        Body().velocity = new Vector3(0, 0, 5);
        Level.Enter("PortalA", marble);
        // The marble moves by (20, 0, 10), and here its velocity comes out unchanged within 1e-4.
        Assert.Equal(new Vector3(20.5f, 1, 60), marble.transform.position);
        Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, 5), Body().velocity), 4);
        Level.Enter("PortalB", marble); // arriving in B does not send it back
        Assert.Equal(new Vector3(20.5f, 1, 60), marble.transform.position);
    }

    [Fact]
    public void MovingPlatformCarriesTheMarbleByItsOwnStep()
    {
        GameObject marble = Spawned();
        Transform platform = Level.Find("Platform").transform;
        // A single touch puts the marble on the platform; over 0.5 s the marble moves by the
        // platform's own x displacement, to one decimal place.
        Level.Touch(platform.gameObject, marble);
        float platformX = platform.position.x, marbleX = marble.transform.position.x;
        World.Run(0.5f);
        Assert.Equal(platform.position.x - platformX, marble.transform.position.x - marbleX, 1);
        Assert.NotEqual(platformX, platform.position.x);
    }

    [Fact]
    public void DrawBridgeLowersWhileItsTriggerIsDownAndRisesAfter()
    {
        GameObject marble = Spawned();
        Transform deck = Level.Find("Deck").transform;
        // The deck starts at 90°. Held down for 1 s it lowers to 60, after the release it rises
        // only to 75, and reversed with the trigger up it lowers to 45: 30° a second down and 15
        // up.
        Assert.Equal(90f, deck.localEulerAngles.z, 1);
        Level.Enter("BridgeTrigger", marble);
        World.Run(1f);
        Assert.Equal(60f, deck.localEulerAngles.z, 0);
        Level.Enter("BridgeTrigger", marble, false);
        World.Run(1f);
        Assert.Equal(75f, deck.localEulerAngles.z, 0);
        Level.Find("DrawBridge").GetComponent<DrawBridge>().m_Reverse = true;   // reversed: lowers while the trigger is up
        World.Run(1f);
        Assert.Equal(45f, deck.localEulerAngles.z, 0);
    }

    [Fact]
    public void FinishLineTakesAPlayerOnceUntilItRestarts()
    {
        Level.Play();
        World.Run(2f);
        // An exit and re-entry before the restart must not finish a second time, so only one
        // finish effect exists.
        Level.Enter("Finish", Level.Marble);
        Level.Enter("Finish", Level.Marble, false);
        Level.Enter("Finish", Level.Marble);
        World.Run(0.1f);
        Assert.Single(Object.FindObjectsOfType<ParticleFX>(), p => p.name == "FxFinish(Clone)");
        World.Run(14f);   // one restart, and the marble spawned again
        Assert.True(Level.Player.m_Movement.enabled);
        // After the restart the line takes the player again and disables movement at once.
        Level.Enter("Finish", Level.Marble);
        Assert.False(Level.Player.m_Movement.enabled);
    }

    [Fact]
    public void TextField3DLaysOutEachTextAfresh()
    {
        World.Fresh();
        var glyphs = ScriptableObject.CreateInstance<TextGlyphData>();
        // One glyph whose mesh spans 1 unit in x, with a 0.5 space, makes "A A" 1 + 0.5 + 1 = 2.5
        // wide.
        glyphs.m_SpaceWidth = 0.5f;
        Mesh a = new Mesh { vertices = new[] { Vector3.zero, new Vector3(1, 1, 0) } };
        glyphs.m_Glyphs = new System.Collections.Generic.List<GlyphData> { new GlyphData { m_Char = "A", m_Mesh = a } };
        var text = new GameObject("Text").AddComponent<TextField3D>();
        text.m_GlyphData = glyphs;
        text.m_Material = new Material(Shader.Find("Text"));
        text.m_InternalText = "A A";   // as the inspector sets it
        EngineLoop.Frame(World.Step);
        Assert.Equal(2.5f, text.stringWidth);
        // Glyph children are named by character index, so Glyph2 is the second A.
        Assert.Same(a, Level.Find("Text/Glyph2").GetComponent<MeshFilter>().sharedMesh);
        text.Text = "\\qA";   // an unknown escape is dropped and the rest laid out
        EngineLoop.Frame(World.Step);
        Assert.Equal(1f, text.stringWidth);
        // Index 0 held the dropped escape and gets no mesh.
        Assert.Null(Level.Find("Text/Glyph0").GetComponent<MeshFilter>().sharedMesh);
        text.Text = "{FF0000}A";
        EngineLoop.Frame(World.Step);
        // Glyph8 is the A after the 8-character colour code. Its material is replaced when the
        // colour changes, and the old red one is destroyed.
        Material red = Level.Find("Text/Glyph8").GetComponent<MeshRenderer>().sharedMaterial;
        text.Text = "{00FF00}A";
        EngineLoop.Frame(World.Step);
        Assert.True(red == null);
        Assert.Equal(Color.green, Level.Find("Text/Glyph8").GetComponent<MeshRenderer>().sharedMaterial.color);
    }

    [Fact]
    public void SpinnerAndFxTriggerSpawnTheirEffects()
    {
        GameObject marble = Spawned();
        // Each trigger spawns its effect on entry; the flash lands under DynamicEntities at the
        // trigger's position.
        Level.Enter("Spinner", marble);
        Level.Enter("FxTrigger", marble);
        Assert.NotNull(Level.Find("FxSpin(Clone)"));
        Assert.Equal(Level.Find("FxTrigger").transform.position, Level.Find("DynamicEntities/FxFlash(Clone)").transform.position);
    }

    [Fact]
    public void PistonsFollowTheirPhases()
    {
        World.Fresh();
        var lerpRod = new GameObject("LerpRod").AddComponent<Rigidbody>();
        var sineRod = new GameObject("SineRod").AddComponent<Rigidbody>();
        // Kinematic rods are moved only by the pistons, so their positions read exactly.
        lerpRod.isKinematic = sineRod.isKinematic = true;
        new GameObject("Lerp").AddComponent<PistonLerp>().m_PistonObject = lerpRod;
        var sine = new GameObject("Sine").AddComponent<PistonSine>();
        sine.m_PistonObject = sineRod.gameObject;
        sine.m_OffsetHigh = Vector3.up * 2;
        // rise 0-0.25 s, high to 0.75, fall to 1, low to 1.5; the sine (period 1) is high at a quarter, low at three quarters
        World.Run(0.25f);
        Assert.InRange(lerpRod.position.y, 0.5f, 1f);
        Assert.InRange(sineRod.position.y, 1.95f, 2f);
        World.Run(0.5f);
        Assert.Equal(1f, lerpRod.position.y);
        Assert.InRange(sineRod.position.y, 0f, 0.05f);
        // At 1.15 s the lerp piston rests at its low position, -1.
        World.Run(0.4f);
        Assert.Equal(-1f, lerpRod.position.y);
    }

    [Fact]
    public void SceneryMovesOverGameTime()
    {
        Level.Load();
        Level.Find("Wave").transform.rotation = Quaternion.Euler(90, 0, 0);   // tipped: sections stay across the wave's plane
        World.Run(0.5f);
        // Each wave section's right axis stays along the tipped wave's forward axis, with either
        // sign.
        Assert.Equal(1f, Mathf.Abs(Vector3.Dot(Level.Find("Wave/WaveSection(Clone)").transform.right, Level.Find("Wave").transform.forward)), 3);
        Assert.InRange(Level.Find("Windmill").transform.eulerAngles.z, 21f, 22.5f);   // 45 degrees a second
        Assert.InRange(Level.Find("Moon").transform.eulerAngles.y, 7f, 7.5f);         // 15 degrees a second
        Assert.InRange(Level.Find("PendulumArm").transform.eulerAngles.z, 44f, 45f);  // swing of 45 at sin(90 degrees)
        // The sun's shadow follows the bobber, and the projector copies the sun's rotation.
        Assert.Equal(Level.Find("Bobber").transform.position, Level.Find("SunShadow").transform.position);
        Assert.Equal(Level.Find("Sun").transform.rotation, Level.Find("ShadowProjector(Clone)").transform.rotation);
        Assert.True(Level.Find("Flag").GetComponent<Animation>()["FlagWave"].enabled);
        // The wave is built from eight sections with box colliders.
        Assert.Equal(8, Level.Find("Wave").GetComponentsInChildren<BoxCollider>().Length);
    }
}
