using UnityEngine;
using Xunit;

// Effect and helper components doing their work in a running scene.
public class EffectTests
{
    public EffectTests() { Host.Reset(); Example.Scenes.Register(); }

    [Fact]
    public void JAniSimpleTurnsItsTargetEveryFrame()
    {
        Host.LoadScene(Example.Scenes.Start);
        var logo = Host.Find<JAniSimple>("Logo");
        Host.RunSeconds(0.5f);
        Assert.Equal(45f, logo.transform.eulerAngles.y, 1);
    }
}
