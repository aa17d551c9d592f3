/*
 * Drives one card in the player's hand UI. SetCardParent, SetHandIndex and SetCardData place and
 * fill the card. After that, Update runs every frame: it lifts the card on hover or when it is the
 * selected card, brings its parent to the front while lifted, and tints its highlight from a
 * shared per-slot array. A click stores the card's hand index in a shared integer and then raises
 * a shared event, so listeners can read which card was pressed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class CardInterface : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private CardType            cardInterfaceType;
    [SerializeField] private TextMeshProUGUI     cardLevelTextLabel;
    [SerializeField] private TextMeshProUGUI     cardNameTextLabel;
    [SerializeField] private TextMeshProUGUI     cardClassTextLabel;
    /// <summary>
    /// The attack, range, health and movement labels may be left unassigned, since ResetCard skips
    /// them when null, but the Unit branch of SetCardData writes them without a check.
    /// </summary>
    [SerializeField] private TextMeshProUGUI     cardAttackTextLabel;
    [SerializeField] private TextMeshProUGUI     cardAttackRangeTextLabel;
    [SerializeField] private TextMeshProUGUI     cardHealthTextLabel;
    [SerializeField] private TextMeshProUGUI     cardMovementRangeTextLabel;
    [SerializeField] private TextMeshProUGUI     cardDescriptionTextLabel;
    [SerializeField] private Image               cardGraphicImage;

    [SerializeField] private Button              cardButton;
    /// <summary>
    /// Tinted green when the shared highlight value for this hand slot is above zero, and black
    /// otherwise.
    /// </summary>
    [SerializeField] private Image               greenlight;
    [SerializeField] private GameObject          graphic;

    [SerializeField] private BoolReference       isLocalPlayerTurn;

    [SerializeField] private UnityEvent          cardClickedEvent;
    [SerializeField] private IntegerVariable     cardClickedValue;

    [SerializeField] private BoolReference       playerHasSelection;
    [SerializeField] private GameObjectReference playerSelectedGameObject;
    [SerializeField] private IntegerReference    playerSelectedCardIndex;

    /// <summary>
    /// Indexed by handIndex; a value above zero turns this card's greenlight on.
    /// </summary>
    [SerializeField] private IntegerArrayReference cardHighlight;

    /// <summary>
    /// -1 means no hand slot is assigned. ButtonResponse refuses to act on it, and SetGreenlight
    /// indexes the highlight array with it, so SetHandIndex must run before the card updates.
    /// </summary>
    [SerializeField] private int                 handIndex = -1;

    private bool         mouseOver;
    /// <summary>
    /// The sibling slot the parent returns to whenever the card is not lifted; SetSiblingIndex
    /// keeps it in step.
    /// </summary>
    private int          baseSiblingIndex;
    private Transform    parent;

    /// <summary>
    /// Mirrors the last colour written, so Enable/DisableGreenlight only touch the Image when the
    /// state changes.
    /// </summary>
    private bool         greenlightActive;

    /// <summary>
    /// Uses the parent stored by SetCardParent, so that call must come first.
    /// </summary>
    public void SetSiblingIndex(int index)
    {
        parent.SetSiblingIndex(index);
        baseSiblingIndex = index;
    }

    private void Update()
    {
        Vector3 targetPosition = basePosition;
        bool moveToLast = false;

        // With nothing selected, the highlight and the hover lift both apply.
        if (!playerHasSelection.Value)
        {
            SetGreenlight();

            if (mouseOver)
            {
                // Example: a card based at (300, 40, 0) moves to (300, 50, 1) while hovered.
                targetPosition += new Vector3(0, 10f, 1f);
                moveToLast = true;
            }
        }
        else
        {
            // Turned off first so that only the -1 branch below can turn it back on; when some
            // card is selected, every card's greenlight stays off.
            DisableGreenlight();

            // -1 means no card is selected, so hand cards behave as they do with no selection at
            // all.
            if (playerSelectedCardIndex.Value == -1)
            {
                SetGreenlight();

                if (mouseOver)
                {
                    targetPosition += new Vector3(0, 10f, 1f);
                    moveToLast = true;
                }
            }
            else if (playerSelectedCardIndex.Value == handIndex)
            {
                // The selected card rises 100 units and stays up whatever the pointer does.
                targetPosition += new Vector3(0, 100f, 0);
                moveToLast = true;
            }
        }

        // Only assigns when the target differs, so an unmoved card leaves its transform untouched.
        if (transform.position != targetPosition)
            transform.position = targetPosition;

        // As the last sibling, the parent draws over its neighbours in the UI. Otherwise it goes
        // back to its stored slot every frame, which undoes an earlier lift.
        if (moveToLast) parent.SetAsLastSibling();
        else            parent.SetSiblingIndex(baseSiblingIndex);
    }

    private void SetGreenlight()
    {
        // handIndex must be a valid index into the shared array.
        var cardLvl = cardHighlight.Value[handIndex];

        if (cardLvl > 0)    EnableGreenlight();
        else                DisableGreenlight();
    }

    private void EnableGreenlight()
    {
        if (!greenlightActive)
        {
            greenlight.color    =   Color.green;
            greenlightActive    =   true;
        }
    }

    private void DisableGreenlight()
    {
        if (greenlightActive)
        {
            greenlight.color    =   Color.black;
            greenlightActive    =   false;
        }
    }

    /// <summary>
    /// Blanks every label and hides the art, so fields the new card type does not write don't keep
    /// the previous card's values.
    /// </summary>
    private void ResetCard()
    {
        cardLevelTextLabel.text         = "";
        cardNameTextLabel.text          = "";
        cardClassTextLabel.text         = "";
        if (cardAttackTextLabel      != null) cardAttackTextLabel.text      = "";
        if (cardAttackRangeTextLabel != null) cardAttackRangeTextLabel.text = "";
        if (cardHealthTextLabel      != null) cardHealthTextLabel.text      = "";
        if (cardMovementRangeTextLabel != null) cardMovementRangeTextLabel.text = "";
        cardDescriptionTextLabel.text   = "";
        cardGraphicImage.enabled        = false;
    }

    public void OnPointerEnter(PointerEventData eventData) => mouseOver = true;
    public void OnPointerExit(PointerEventData eventData)  => mouseOver = false;

    public void ButtonResponse()
    {
        if (handIndex == -1)
        {
            Debug.LogError("Impossible Call");
            return;
        }

        Debug.Log($"[UI] Pressed card with cardPosition {handIndex}");

        // The index is stored before the event fires, so listeners read this card's position.
        cardClickedValue.Value = handIndex;
        cardClickedEvent.Invoke();
    }


    public void SetCardParent(Transform parent)
    {
        this.parent = parent;
    }

    public void SetHandIndex(int handIndex)
    {
        this.handIndex = handIndex;
    }

    /// <summary>
    /// Fills the labels from cardModel, then moves the card to the anchor at
    /// cardPositions[cardPosition]. An unrecognised type logs an error and returns before
    /// positioning, leaving only cost, name and class filled and the card where it was.
    /// </summary>
    public void SetCardData(int cardPosition, GameObject[] cardPositions, CardModel cardModel)
    {
        ResetCard();
        cardLevelTextLabel.text = cardModel.StaminaCost.ToString();
        cardNameTextLabel.text  = cardModel.Name.ToString();
        cardClassTextLabel.text = cardModel.ClassName.ToString();
        switch (cardModel.Type)
        {
            case CardType.Unit:
                // A stat whose id is 0 is shown as N/A instead of its value; for example, AttackId
                // 0 shows N/A for both attack and range.
                cardAttackTextLabel.text        = cardModel.AttackStats.AttackId  == 0 ? "N/A" : cardModel.AttackStats.AttackPower.ToString();
                cardAttackRangeTextLabel.text   = cardModel.AttackStats.AttackId  == 0 ? "N/A" : cardModel.AttackStats.AttackRange.ToString();

                cardHealthTextLabel.text        = cardModel.HealthStats.HealthId  == 0 ? "N/A" : cardModel.HealthStats.MaxHealth.ToString();

                cardMovementRangeTextLabel.text = cardModel.MovementStats.MovementId == 0 ? "N/A" : cardModel.MovementStats.MovementRange.ToString();

                cardDescriptionTextLabel.text   = cardModel.SpecialDescription;
                cardGraphicImage.enabled        = true;

                break;

            // Action cards show only description and art, and the unit stat labels stay blank from
            // ResetCard.
            case CardType.Action:
                cardDescriptionTextLabel.text   = cardModel.SpecialDescription;
                cardGraphicImage.enabled        = true;
                break;
            default:
                Debug.LogError("Unable to generate card data from provided ID");
                return;
        }
        transform.position  =   cardPositions[cardPosition].transform.position;
        // Recorded as the resting point that Update adds its hover and selection offsets to.
        basePosition        =   transform.position;
    }
}
