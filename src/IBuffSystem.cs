using System.Collections.Generic;
using Fusion;

/// <summary>
/// Something that can hold buffs: a character or a player controller. Buffs is the networked copy
/// of the buff ids (id 0 marks a free slot), and ServerBuffList holds the server-side Buff objects.
/// </summary>
public interface IBuffSystem
{
    NetworkArray<NetworkedBuff> Buffs { get; }
    List<Buff> ServerBuffList { get; }

    /// <summary>
    /// Returns the new buff, or null on a non-authority peer or when every slot is taken.
    /// </summary>
    Buff ApplyBuff(int buffId);

    /// <summary>
    /// Frees the networked slot at index and drops the buff object that was given it.
    /// </summary>
    void RemoveBuff(int index);
}
