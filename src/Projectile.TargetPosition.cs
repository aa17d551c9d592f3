using UnityEngine;

public partial class Projectile
{
    /// <summary>
    /// Local flight target. A field, so its height can be set on its own.
    /// </summary>
    private Vector3 targetPos;
}
