using System.Collections;
using UnityEngine;

/// <summary>
/// Entry 1: plays the entry animation.
/// </summary>
public class Entry_Default : IEntry
{
    protected WelbevexCharacterController controller;

    public void Setup(WelbevexCharacterController controller)
    {
        this.controller = controller;
    }

    public virtual void EntryInvoke(GridPosition[] targetPositions)
    {
        PlayEntry();
    }

    // The animation events need no work of their own: the queued visual plays the entry.
    public void EntryHit_AnimationTrigger()
    {
    }

    public void EntryHitFinal_AnimationTrigger()
    {
    }

    public void EntryFinish_AnimationTrigger()
    {
    }

    /// <summary>
    /// Queued with the game's animations; a scene without a gameplay controller (the testing
    /// scene) plays it on the character at once.
    /// </summary>
    protected void PlayEntry()
    {
        if (MainGameplayController.Instance != null)
        {
            MainGameplayController.Instance.EnqueueSequentialAnimation(Entry());
        }
        else
        {
            controller.StartCoroutine(Entry());
        }
    }

    IEnumerator Entry()
    {
        yield return new WaitForSeconds(controller.EntryAnimation());
    }
}
