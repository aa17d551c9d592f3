/*
 * Sets the text of one name label, used for lobby cards.
 */
using TMPro;
using UnityEngine;

public class NameLabelController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI nameLabel;

    public void SetNameLabel(string name)
        => nameLabel.text = name;

}
