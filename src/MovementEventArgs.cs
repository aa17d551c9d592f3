using System;

/// <summary>
/// Payload of the end of a movement action. It carries nothing.
/// </summary>
public class MovementEventArgs : EventArgs
{
}
