/*
 * Checks components that stand outside the marble game, each in a freshly emptied world: the
 * InControl keyboard pads read by SimpleExample, the editor-time mesh of LevelModule,
 * AnimationDriver's action tracking and NavMeshPathHandler's request states. Frames are stepped by
 * EngineLoop.Frame or World.Run, and keys are set through the Input shim.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// G12-G14: input devices, the editor's level module, nav requests, the animation driver.
[Collection("World")]
public class ToolsTests
{
    [Fact]
    public void SimpleExampleReadsTheKeyboardStickThatInControlManagerSetUp()
    {
        World.Fresh();
        new GameObject("Input", typeof(InControlManager), typeof(SimpleExample));
        // Every log message is kept, not only exceptions, because the checks read ordinary log
        // output; the handler is removed before the asserts.
        var logs = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => logs.Add(text);
        Application.logMessageReceived += onLog;
        Input.SetKey(KeyCode.D, true);
        Input.SetKey(KeyCode.S, true);
        EngineLoop.Frame(World.Step);
        Application.logMessageReceived -= onLog;
        Assert.Contains("Attached: Keyboard 1", logs);   // the manager's handler sees the example's pads
        Assert.Contains("1\n-1\n1\n-1\n", logs);       // both pads' stick: right and down
    }

    [Fact]
    public void LevelModuleBuildsItsGridMeshInTheEditorWhenItsDimensionsChange()
    {
        World.Fresh();
        // Editor mode is global loop state; the finally resets it so later tests in the collection
        // run in play mode.
        EngineLoop.editorMode = true;
        try
        {
            var module = new GameObject("Module").AddComponent<LevelModule>();
            World.Run(0.05f);
            // At the default dimensions the mesh has no vertices.
            Assert.Empty(module.m_Mesh.vertices);
            module.m_Dimensions = new Vector2(3, 2.5f);
            World.Run(0.05f);
            Assert.Equal(4 * 4, module.m_Mesh.vertices.Length);        // 3 x ceil(2.5) cells
            Assert.Equal(3 * 3 * 2 * 3, module.m_Mesh.triangles.Length); // two triangles a cell
            // Vertex 15, the last of the 4 by 4 grid, is the far corner at (3, 0, 2.5).
            Assert.Equal(new Vector3(3, 0, 2.5f), module.m_Mesh.vertices[15]);
            module.m_Angle = 90;
            World.Run(0.05f);
            Assert.Equal(-2.5f, module.m_Mesh.vertices[15].y, 4);  // turned a quarter about x
            Assert.Same(module.m_Mesh, module.GetComponent<MeshCollider>().sharedMesh);
        }
        finally { EngineLoop.editorMode = false; }
    }

    [Fact]
    public void AnimationDriverTracksTheActionItBlendsIn()
    {
        World.Fresh();
        var anim = new GameObject("Figure").AddComponent<Animation>();
        // The clip is added by hand as a 1 s loop and is not played on start, so only BlendAction
        // starts it.
        anim.playAutomatically = false;
        anim.AddClip(new AnimationClip { name = "Wave", length = 1, wrapMode = WrapMode.Loop }, "Wave");
        var driver = anim.gameObject.AddComponent<AnimationDriver>();
        driver.MotionNames = new string[0];
        driver.ActionNames = new[] { "Wave" };
        World.Run(0.05f);
        driver.BlendAction("Wave");
        Assert.True(driver.HasAction());
        Assert.False(driver.IsAnimationDone());
        // The driver reports done once the 1 s length has passed, although the clip loops.
        World.Run(1.1f);
        Assert.True(driver.IsAnimationDone());
    }

    [Fact]
    public void NavRequestGoesPendingThenCompleteAndTheAgentFollowsItsPath()
    {
        World.Fresh();
        var agent = new GameObject("Agent").AddComponent<NavMeshAgent>();
        var handler = agent.gameObject.AddComponent<NavMeshPathHandler>();
        World.Run(0.05f);
        // A new target is pending for one frame, complete on the next, and back to none once the
        // handler has taken the path. Within 1 s the agent stands on the target.
        handler.SetNavTarget(new Vector3(3, 0, 0));
        EngineLoop.Frame(World.Step);
        Assert.Equal(PathingStatus.Pending, handler.m_PathRequest.Status());
        EngineLoop.Frame(World.Step);
        Assert.Equal(PathingStatus.Complete, handler.m_PathRequest.Status());
        EngineLoop.Frame(World.Step);
        Assert.Equal(PathingStatus.None, handler.m_PathRequest.Status());
        World.Run(1f);
        Assert.Equal(new Vector3(3, 0, 0), agent.transform.position);
    }

    [Fact]
    public void ClearedNavRequestIsDroppedUnprocessed()
    {
        World.Fresh();
        var agent = new GameObject("Agent").AddComponent<NavMeshAgent>();
        var handler = agent.gameObject.AddComponent<NavMeshPathHandler>();
        // Cleared after one frame, before the request completes: it ends as none and the agent
        // never leaves the origin.
        handler.SetNavTarget(new Vector3(3, 0, 0));
        EngineLoop.Frame(World.Step);
        handler.ClearTarget();
        World.Run(1f);
        Assert.Equal(PathingStatus.None, handler.m_PathRequest.Status());
        Assert.Equal(Vector3.zero, agent.transform.position);
    }
}
