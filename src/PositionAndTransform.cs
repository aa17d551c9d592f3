/*
 * Event data for a cell click: the cell's grid position and its transform.
 */
using System;
using UnityEngine;
public class PositionAndTransform : EventArgs
{
    public GridPosition gridPosition { get; set; }
    public Transform transform { get; set; }
    public PositionAndTransform() { }
}
