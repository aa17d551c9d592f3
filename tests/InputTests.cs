// The client's input each tick (FusionClientInputs -> NetworkInputData), read as a networked object of the player reads it.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fusion;
using UnityEngine;
using Xunit;

/// <summary>A runner callback added after FusionClientInputs: records the input each tick carries.</summary>
public class InputProbe : DispatchProxy
{
    public readonly List<NetworkInputData> Seen = new List<NetworkInputData>();

    protected override object Invoke(MethodInfo method, object[] args)
    {
        if (method.Name == nameof(INetworkRunnerCallbacks.OnInput) && ((NetworkInput)args[1]).TryGet(out NetworkInputData data)) Seen.Add(data);
        return null;
    }
}

public class InputTests
{
    /// <summary>The testing scene's host session with a probe among its runner's callbacks.</summary>
    static InputProbe Probe()
    {
        Game.Start("testingStaging");
        INetworkRunnerCallbacks probe = DispatchProxy.Create<INetworkRunnerCallbacks, InputProbe>();
        NetworkRunner.Instances.Single(r => r.IsServer).AddCallbacks(probe);
        return (InputProbe)probe;
    }

    /// <summary>Holds or releases keys through the engine's Input (the typed `key` command holds one key for one frame).</summary>
    static void Keys(string method, IEnumerable<KeyCode> keys)
    {
        MethodInfo m = typeof(Input).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic);
        foreach (KeyCode k in keys) m.Invoke(null, new object[] { k });
    }

    [Fact]
    public void HeldKeyReachesTheTickInput()
    {
        InputProbe probe = Probe();

        Game.Do("key w");

        Assert.Contains(probe.Seen, d => d.direction == Vector3.forward);
        Assert.Equal(Vector3.zero, probe.Seen.Last().direction);
    }

    [Theory]
    [InlineData("X R", 0, 0, true, true)]
    public void HeldKeysGiveDirectionJumpAndReset(string held, float x, float z, bool jump, bool reset)
    {
        InputProbe probe = Probe();
        KeyCode[] keys = held.Split(' ').Select(k => System.Enum.Parse<KeyCode>(k)).ToArray();

        Keys("Press", keys);
        Engine.Frame();
        Engine.Frame();
        Keys("Release", keys);

        NetworkInputData[] last = probe.Seen.TakeLast(2).ToArray();
        Assert.All(last, d => Assert.Equal(new Vector3(x, 0, z), d.direction));
        Assert.All(last, d => Assert.Equal((jump, reset), ((bool)d.jump, (bool)d.resetPos)));
    }
}
