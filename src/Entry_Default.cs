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
    /// Queued with the game's animations; the testing scene, which has no gameplay controller,
    /// runs it at once through TestingMainController.
    /// </summary>
    protected void PlayEntry()
    {
        if (MainGameplayController.Instance != null)
        {
            MainGameplayController.Instance.EnqueueSequentialAnimation(Entry());
        }
        else
        {
            TestingMainController.Instance.RunCoroutine(Entry());
        }
    }

    IEnumerator Entry()
    {
        yield return new WaitForSeconds(controller.EntryAnimation());
    }
}
