/*
 * Runs a floating label over one character that shows its name, health, attack damage and attack
 * range, and tints the name background by stamina. Everything is refreshed in Start and again
 * whenever the character raises OnUpdateCharacterUI. Update rotates the label against the
 * character's local rotation and adds a fixed -45° tilt.
 */
using TMPro;
using UnityEngine;

public class WelbevexInterface : MonoBehaviour
{
    [SerializeField] WelbevexCharacterController character;
    [SerializeField] TextMeshPro nameValue;
    [SerializeField] TextMeshPro attackDamageValue;
    [SerializeField] TextMeshPro attackRangeValue;
    [SerializeField] TextMeshPro healthValue;
    [SerializeField] MeshRenderer nameBackgroundMesh;

    MaterialPropertyBlock _propertyBlock;

    private void Start()
    {
        // Needs the character field set in the inspector; the subscription is made once, in Start.
        character.OnUpdateCharacterUI += UpdateUI_OnUpdateCharacterUI;

        UpdateUI();
    }

    private void OnDestroy()
    {
        // The instance that .material made for this label goes with it.
        Destroy(nameBackgroundMesh.material);
    }

    private void UpdateUI_OnUpdateCharacterUI(object sender, System.EventArgs e)
    {
        UpdateUI();    
    }

    private void UpdateUI()
    {
        UpdateName();
        UpdateHealthBar();
        UpdateStaminaCount();
        UpdateBuffStatus();
    }

    private void Update()
    {
        // Reverses the character's local Euler angles and then tilts the label. For example, a
        // character turned 90° about Y gives the label a local -90° that cancels the turn.
        Quaternion rotation = Quaternion.Euler(-character.transform.localEulerAngles) * Quaternion.Euler(-45, 0, 0);

       
        if (transform.localRotation != rotation)
            transform.localRotation = Quaternion.Euler(-character.transform.localEulerAngles) * Quaternion.Euler(-45, 0, 0);

    }

    public void InitializeHealthBar(Color healthBarColor)
    {

    }

    private void UpdateHealthRemaining()
    {
    }

    public void UpdateName()
    {
        nameValue.text = character.Name.ToString();
    }

    private void UpdateHealthBar()
    {
        healthValue.text = character.GetCurrentHealth().ToString();
    }

    private void UpdateStaminaCount()
    {

        // Stamina is capped at 2: 2 or more shows green, 1 yellow and 0 gray; a negative value
        // matches no case and keeps the old colour.
        switch (Mathf.Min(2, character.CurrentStamina))
        {
            case 2:
                nameBackgroundMesh.material.color = Color.green;
                break;

            case 1:
                nameBackgroundMesh.material.color = Color.yellow;
                break;

            case 0:
                nameBackgroundMesh.material.color = Color.gray;
                break;
        }
    }

    private void UpdateBuffStatus()
    {

        // Negative stats are shown as 0.
        attackDamageValue.text = Mathf.Max(0,character.AttackDamage).ToString();
        attackRangeValue.text = Mathf.Max(0,character.AttackRange).ToString();
    }
}
