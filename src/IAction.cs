/*
 * Describes a grid action by its selection counts, stamina cost and highlight, with a call that
 * lists candidate positions given the picks so far and one that validates the chosen targets.
 */
using System.Collections.Generic;
using Fusion;

public interface IAction {
	int SelectionCount { get; }
	int MandatorySelectionCount { get; }
	string ActionName { get; }
	int StaminaCost { get; }
	GridHighlightType MainHighlight { get; }

	List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar);
	bool ValidateAction(GridPosition[] targetPositions);
}
