/*
 * Holds one serialized Fusion PlayerRef in an asset, so scripts referencing the asset share one
 * player reference; PlayerRefReference exposes it as a number.
 */
using UnityEngine;
using Fusion;

[CreateAssetMenu(fileName = "PlayerRefVariable", menuName = "Scriptable Object/PlayerRef Variable")]
public class PlayerRefVariable : ScriptableObject
{
    [SerializeField]
    private PlayerRef value;

    public PlayerRef Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
