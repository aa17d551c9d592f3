using Fusion;

/// <summary>
/// One slot of a networked Buffs array. A BuffId of 0 marks a free slot.
/// </summary>
public struct NetworkedBuff : INetworkStruct
{
    public int BuffId;

    public NetworkedBuff(int buffId)
    {
        BuffId = buffId;
    }
}
