/*
 * Shows one player's name, hand size, deck size and stamina on a UI card. InitializePlayerCard
 * binds the card to a player controller and grid position, fills the text, registers the card on
 * that player's grid cell and colours the frame. FixedUpdate then re-reads the counts on every
 * physics step while a controller is attached. DeInitializePlayerCard clears the binding, and
 * clicks are passed on to the bound grid cell.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.Rendering;

public class PlayerCardInterface : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI handCount;
    [SerializeField] TextMeshProUGUI deckCount;
    [SerializeField] TextMeshProUGUI staminaCount;
    [SerializeField] TextMeshProUGUI playerName;
    [SerializeField] Image avatarBackgroundGraphic;
    [SerializeField] Sprite avatarBackground;
    [SerializeField] Image avatarGraphic;
    [SerializeField] Sprite avatar;
    [SerializeField] Image avatarIndicator;
    [SerializeField] Button button;
    [SerializeField] Image greenlight;
    [SerializeField] Image avatarFrame;

    /// <summary>
    /// This is true only between InitializePlayerCard and DeInitializePlayerCard, and
    /// GameplayCanvasController checks it before reading AttachedPlayerController.
    /// </summary>
    public bool CardActive { get; private set; }

    public GridPosition AttachedPlayerGridPosition { get; private set; }
    public FusionGameplayPlayerController AttachedPlayerController { get; private set; }

    GridCellPlayer AttachedPlayerGridCell { get; set; }

    public void InitializePlayerCard(GridPosition position ,FusionGameplayPlayerController playerController)
    {
        AttachedPlayerGridPosition = position;
        AttachedPlayerController = playerController;

        // The label is the input authority's string form followed directly by the player name.
        playerName.text = playerController.Object.InputAuthority.ToString() + playerController.PlayerName.ToString();

        int handCardCount = 0;

        // Only non-zero ids count as cards, so a hand of {5,0,12,0} shows 2.
        int[] cards = playerController.PlayerHand.ToArray();

        for(int i = 0; i < cards.Length; i++)
        {
            if (cards[i] == 0)
                continue;
            ++handCardCount;
        }

        int deckSize = playerController.CurrentDeckSize;
        int currentStamina = playerController.CurrentStamina;

        deckCount.text = deckSize.ToString();
        handCount.text = handCardCount.ToString();
        staminaCount.text = currentStamina.ToString();

        Debug.Log($"Initializing card with information: {playerController.PlayerName.ToString()} | {playerController.PlayerRef}");
        
        CardActive = true;

        //setup gridpositon to playercard association

        var occupantCell = GridGameplayController.Instance.GetPlayerGridCell(position);

        if (occupantCell != null)
        {
            AttachedPlayerGridCell = occupantCell as GridCellPlayer;
            // Registers this card on the cell so that the grid cell can reach the card as well.
            AttachedPlayerGridCell.SetAttachedPlayerCard(this);
        }

        avatarFrame.color = playerController.PlayerAssociatedColor;

    }

    //Sets the highlight colour, Null sets it to black
    public void SetHighlight(GridHighlightType highlight)
    {

        // Any highlight value not listed here leaves the current colour unchanged.
        switch (highlight)
        {
            case GridHighlightType.Ally:
                greenlight.color = Color.green;
                break;

            case GridHighlightType.Enemy:
                greenlight.color = Color.red;
                break;

            case GridHighlightType.Null:
                greenlight.color = Color.black;
                break;
        }
    }

    private void FixedUpdate()
    {
        // Stops updating before the card is initialized and after it is de-initialized, because
        // both leave the controller null.
        if (AttachedPlayerController == null)
            return;

        int handCardCount = 0;

        int[] cards = AttachedPlayerController.PlayerHand.ToArray();

        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i] == 0)
                continue;
            ++handCardCount;
        }

        int deckSize = AttachedPlayerController.CurrentDeckSize;
        int currentStamina = AttachedPlayerController.CurrentStamina;

        deckCount.text = deckSize.ToString();
        handCount.text = handCardCount.ToString();
        staminaCount.text = currentStamina.ToString();
    }

    public void DeInitializePlayerCard()
    {
        AttachedPlayerGridPosition = null;
        AttachedPlayerController = null;

        playerName.text = "";
        deckCount.text = "";
        handCount.text = "";
        staminaCount.text = "";
        CardActive = false;
        // Clearing the cell link makes later clicks on this card do nothing.
        AttachedPlayerGridCell = null;
    }

    public void PlayerCardClicked()
    {
        Debug.Log($"Clicked Player Card {playerName.text}");

        // A click acts as if the player's grid cell itself had been clicked.
        if (AttachedPlayerGridCell != null)
            AttachedPlayerGridCell.OnMouseDownProxy();
    }
}
