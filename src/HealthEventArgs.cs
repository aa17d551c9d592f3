using System;

/// <summary>
/// Payload of a health change. It carries nothing; listeners read the health system.
/// </summary>
public class HealthEventArgs : EventArgs
{
}
