/*
 * Implements a clickable grid tile. It stores its grid coordinates, swaps its material to show a
 * highlight type, toggles a hover visual, and reports hover and clicks through shared
 * GridCellVariable assets, a UnityEvent and a C# event that carries the cell's position and
 * transform. InitializeGridCell should run before clicks or GetGridPosition; otherwise the
 * coordinates read 0,0. Subclasses override the visual and mouse methods and reuse ClickGridCell
 * to raise the same notifications.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class GridCell : MonoBehaviour
{
    [SerializeField] protected MeshRenderer meshRenderer;
    [SerializeField] protected GameObject mouseoverVisual;
    [SerializeField] protected Material allyVisual;
    [SerializeField] protected Material enemyVisual;
    [SerializeField] protected Material specialVisual;
    [SerializeField] protected Material selectedVisual;
    [SerializeField] protected Material nullVisual;
    protected int X { get; set; }
    protected int Y { get; set; }
    [SerializeField] private GridCellVariable currentMouseOverGridCell;
    [SerializeField] private GridCellVariable clickedGridCell;
    [SerializeField] private UnityEvent GridCellClicked;
    public event EventHandler<PositionAndTransform> OnClick;

    public void InitializeGridCell(int x, int y)
    {
        X = x;
        Y = y;
    }

    public virtual void ShowGridVisual(GridHighlightType highlightType)
    {

        // Any highlight type without its own case, Null included, gets nullVisual, the same result
        // as HideGridVisual.
        switch (highlightType) {
            case GridHighlightType.Ally:
                meshRenderer.material = allyVisual;
                break;
            case GridHighlightType.Enemy:
                 meshRenderer.material = enemyVisual;
                break;
            case GridHighlightType.Special:
                 meshRenderer.material = specialVisual;
                break;
            case GridHighlightType.Selected:
                 meshRenderer.material = selectedVisual;
                break;
            default:
                 meshRenderer.material = nullVisual;
                 break;
        }
     }

    public virtual void HideGridVisual() => meshRenderer.material = nullVisual;
    
    public virtual void OnMouseOver()
    {
        currentMouseOverGridCell.Value = this;
        mouseoverVisual.SetActive(true);
    }
    

    public virtual void OnMouseExit()
    {
        currentMouseOverGridCell.Value = null;

        mouseoverVisual.SetActive(false);
    }

    public GridPosition GetGridPosition()
    {
        return new GridPosition(X, Y);
    }

    public virtual void OnMouseDown()
    {
        // A click that lands on UI drawn over the cell is ignored.
        if (!(EventSystem.current.IsPointerOverGameObject())) { // Check if mouse is over ui
            ClickGridCell();
        } 
    }
    
    protected void ClickGridCell()
    {
        // The shared clicked cell is set before either event fires, so listeners that read it see
        // this cell.
        clickedGridCell.Value = this;

        GridCellClicked.Invoke();
        OnClick?.Invoke(this, new PositionAndTransform { gridPosition = GetGridPosition(), transform = transform });
    }

}
