using UnityEngine;
using Xunit;

// Harness for the other tests: a fresh world, frames at a fixed step.
public static class World
{
    public const float Step = 1f / 60f;
    public static void Fresh() { EngineLoop.Reset(); }
    public static void Run(float seconds) { for (int i = 0; i < Mathf.RoundToInt(seconds / Step); i++) EngineLoop.Frame(Step); }
}

[Collection("World")]
public class FrameLoopTests
{
    [Fact]
    public void DestroyAfterRemovesTheObjectAfterItsDelay()
    {
        World.Fresh();
        var go = new GameObject("fx");
        go.AddComponent<DestroyAfter>().m_Delay = 0.5f;
        World.Run(0.4f);
        Assert.True(go);
        World.Run(0.2f);
        Assert.True(go == null);
    }
}
