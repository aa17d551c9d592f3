// Stand-in for Photon Fusion (value types): plain structs that hold their value in managed memory.
using System;

namespace Fusion
{
    /// <summary>Marks a struct that may be stored in networked state.</summary>
    public interface INetworkStruct { }

    /// <summary>Marks a struct that a runner collects as a player's input each tick.</summary>
    public interface INetworkInput : INetworkStruct { }

    /// <summary>A player of the session. Players are numbered from 1; None is 0.</summary>
    public struct PlayerRef
    {
        public int RawEncoded { get; private set; }
        public bool IsValid => RawEncoded > 0;
        public static PlayerRef None => default;

        // The encoded value is the player index plus one, so that None (0) is no index: (PlayerRef)100 is encoded 101.
        public static implicit operator PlayerRef(int value) => new PlayerRef { RawEncoded = value + 1 };
        public static implicit operator int(PlayerRef player) => player.RawEncoded - 1;
        public static bool operator ==(PlayerRef a, PlayerRef b) => a.RawEncoded == b.RawEncoded;
        public static bool operator !=(PlayerRef a, PlayerRef b) => a.RawEncoded != b.RawEncoded;
        public override bool Equals(object obj) => obj is PlayerRef other && RawEncoded == other.RawEncoded;
        public override int GetHashCode() => RawEncoded;
        public override string ToString() => RawEncoded == 0 ? "[Player:None]" : $"[Player:{RawEncoded}]";
    }

    /// <summary>A bool that may be stored in networked state.</summary>
    public struct NetworkBool
    {
        private bool _value;

        public static implicit operator NetworkBool(bool value) => new NetworkBool { _value = value };
        public static implicit operator bool(NetworkBool value) => value._value;
        public override bool Equals(object obj) => obj is NetworkBool other && _value == other._value;
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value.ToString();
    }

    /// <summary>Size markers of NetworkString.</summary>
    public struct _32 { }
    public struct _128 { }

    /// <summary>A string of at most as many characters as its size marker says (longer ones are cut).</summary>
    public struct NetworkString<TSize> where TSize : struct
    {
        private static readonly int Capacity = int.Parse(typeof(TSize).Name.Substring(1));
        private string _value;

        public NetworkString(string value)
        {
            _value = value == null || value.Length <= Capacity ? value : value.Substring(0, Capacity);
        }

        public string Value => _value ?? "";

        public static implicit operator NetworkString<TSize>(string value) => new NetworkString<TSize>(value);
        public static implicit operator string(NetworkString<TSize> value) => value.Value;
        public override bool Equals(object obj) => obj is NetworkString<TSize> other && Value == other.Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value;
    }

    /// <summary>Identifies a spawned NetworkObject within its session; 0 is invalid.</summary>
    public struct NetworkId
    {
        public uint Raw;

        public static bool operator ==(NetworkId a, NetworkId b) => a.Raw == b.Raw;
        public static bool operator !=(NetworkId a, NetworkId b) => a.Raw != b.Raw;
        public override bool Equals(object obj) => obj is NetworkId other && Raw == other.Raw;
        public override int GetHashCode() => (int)Raw;
        public override string ToString() => $"[Id:{Raw}]";
    }

    /// <summary>A timer counted in simulation ticks of a runner; None (default) is not running.</summary>
    public struct TickTimer
    {
        private int _targetTick;

        public static TickTimer None => default;
        public bool IsRunning => _targetTick != 0;

        public static TickTimer CreateFromSeconds(NetworkRunner runner, float seconds)
        {
            // The small margin keeps float noise from adding a tick (3 s at 0.02 s is 150 ticks).
            int ticks = (int)Math.Ceiling(seconds / runner.DeltaTime - 0.0001);
            return new TickTimer { _targetTick = runner.Tick + Math.Max(0, ticks) };
        }

        public bool Expired(NetworkRunner runner) => IsRunning && runner.Tick >= _targetTick;

        public float? RemainingTime(NetworkRunner runner)
        {
            if (!IsRunning) return null;
            return Math.Max(0, _targetTick - runner.Tick) * runner.DeltaTime;
        }
    }

    /// <summary>One tick's input of one player, filled by OnInput with Set.</summary>
    public class NetworkInput
    {
        private object _data;

        public void Set<T>(T input) where T : struct, INetworkInput => _data = input;

        public bool TryGet<T>(out T input) where T : struct, INetworkInput
        {
            input = _data is T data ? data : default;
            return _data is T;
        }
    }
}
