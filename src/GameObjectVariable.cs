/*
 * Holds one serialized GameObject reference in an asset so that scripts using the asset share the
 * same object.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameObjectVariable", menuName = "Scriptable Object/Game Object Variable")]
public class GameObjectVariable : ScriptableObject
{
    [SerializeField]
    private GameObject value;

    public GameObject Value
    {
        get { return this.value; }
        set { this.value = value; }
    }
}
