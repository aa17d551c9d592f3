/*
 * Extends an action with setup against a character controller and invocation on target positions.
 */
using Fusion;

public interface IWelbevexAction : IAction {
    void Setup(WelbevexCharacterController controller);
    void Invoke(GridPosition[] targetPositions);
}
