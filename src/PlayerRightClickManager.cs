/*
 * Turns right-mouse input on the owning client into either a click event or a per-frame drag
 * displacement. While the button is held, each frame writes the mouse movement since the previous
 * frame into a shared vector. A release before holdThreshold seconds raises the click event
 * instead, and every frame with no drag writes zero.
 */
using Fusion;
using UnityEngine;
using UnityEngine.Events;

public class PlayerRightClickManager : MonoBehaviour
{
    private bool isHolding = false;
    private float holdStartTime;

    [SerializeField] private float holdThreshold = 0.3f;

    [SerializeField] private NetworkObject playerNetworkObject;

    [SerializeField] private Vector2Variable rightHoldDisplacement;

    [SerializeField] private UnityEvent rightClickEvent;

    private Vector2 previousPosition;

    private void Start()
    {
        if (!playerNetworkObject.HasInputAuthority)
        {
            enabled = false;
        }
    }

    void Update()
    {

        if (!playerNetworkObject.HasInputAuthority) return;

        if (Input.GetMouseButtonDown(1))
        {
            isHolding = true;
            holdStartTime = Time.time;
        }

        var result = Vector2.zero;

        Vector2 currentPosition = Input.mousePosition;

        if (isHolding)
        {
            var holdTime = Time.time - holdStartTime;

            if (Input.GetMouseButtonUp(1))
            {
                isHolding = false;

                // With the default 0.3, a release after 0.2 s counts as a click, while one after
                // 0.5 s ends a drag.
                if(holdTime >= holdThreshold)
                {
                    result = currentPosition - previousPosition;
                }
                else if(holdTime < holdThreshold)
                {
                    rightClickEvent.Invoke();
                }
            }
            else
            {
                result = currentPosition - previousPosition;
            }
        }
        
        rightHoldDisplacement.Value = result;

        // Saved every frame, even when not holding, so the first drag frame measures movement from
        // the previous frame rather than from an old position.
        previousPosition = Input.mousePosition;
    }
}
