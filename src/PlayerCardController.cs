/*
 * Sets the text of a single player name label and holds no other state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerCardController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI playerNameLabel;

    public void SetPlayerNameLabel(string name)
        => playerNameLabel.text = name;

}
