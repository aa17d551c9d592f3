/*
 * Holds one serialized GameObject array in an asset; the getter hands out that same array, so
 * element edits are seen by all readers.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameObjectArrayVariable", menuName = "Scriptable Object/GameObject Array Variable")]
public class GameObjectArrayVariable : ScriptableObject
{
    [SerializeField]
    private GameObject[] value;

    public GameObject[] Value
    {
        get { return this.value; }
        set { this.value = value; }
    }
}
