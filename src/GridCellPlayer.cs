/*
 * Routes a grid cell's highlight to an attached player card instead of its own material, and does
 * nothing while no card is attached. Unity's direct mouse-down is emptied out, so clicks arrive
 * only through OnMouseDownProxy. That path calls ClickGridCell without the base class's check for
 * UI under the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GridCellPlayer : GridCell
{
    [SerializeField] protected GameObject highlightVisual;
    [SerializeField] protected GameObject model;
    private PlayerCardInterface attachedPlayerCardInterface;

    /// <summary>
    /// The highlight, hover and model objects all start hidden.
    /// </summary>
    void Start()
    {
        highlightVisual.SetActive(false);
        mouseoverVisual.SetActive(false);
        model.SetActive(false);
    }


    public void SetAttachedPlayerCard(PlayerCardInterface pci) {
        attachedPlayerCardInterface = pci;
    }
    public override void ShowGridVisual(GridHighlightType highlightType)
    {
        if (attachedPlayerCardInterface != null){
            attachedPlayerCardInterface.SetHighlight(highlightType);
            }      
    }


     public override void HideGridVisual() {
        if (attachedPlayerCardInterface != null) {
            attachedPlayerCardInterface.SetHighlight(GridHighlightType.Null);
        }
    }

    public void OnMouseDownProxy() {
        ClickGridCell();
    }

    public override void OnMouseDown() {}
}
