/*
 * Turns the local player's grid clicks, card clicks and right clicks into a step-by-step selection
 * held in a PlayerGameplaySelection. Once an action or card has enough picks, it sends that
 * selection to MainGameplayController as an RPC. Grid and card clicks pass the same gates (input
 * authority, a pending acknowledge, a shared 0.1 second cooldown, the controller's IsInputValid
 * flag and the local turn flag), then a fresh or continuing selection step, then
 * CurrentlySelectedCheck, which either submits or redraws highlights. Cell and card highlights
 * come from a depth-first search over each action's picks, so only choices that can still reach
 * the mandatory pick count are offered. After a submission isAwaitingAcknowledge locks input until
 * Acknowledge clears it, and Update mirrors the selection into shared variables for the UI.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// This script should relegate control inputs to playerselection and the cells
/// It should also have responses to gameplaycontroller triggers
/// And also run game input checks like is input valid is is your turn
/// </summary>
public class PlayerSelectionManager : MonoBehaviour
{
    /// <summary>
    /// Its HasInputAuthority decides whether this instance handles input at all; every public entry
    /// point except Acknowledge returns early without it.
    /// </summary>
    [SerializeField] NetworkObject playerNetworkObject;
    [SerializeField] GridCellReference currentMouseOver;
    [Header("When changed, these broadcast to UI")]
    [SerializeField] BoolVariable hasSelection;
    [SerializeField] GameObjectVariable selectedUnitGamObject;
    [SerializeField] IntegerVariable selectedCardIndex;
    /// <summary>
    /// One slot per hand index: 1 marks a playable card and 0 anything else; HandGreenlightSet and
    /// HandGreenlightReset write its elements in place.
    /// </summary>
    [SerializeField] IntegerArrayVariable handGreenlightArray;
    /// <summary>
    /// Set true right after an action or card RPC is sent and cleared only by Acknowledge; while
    /// true, right clicks, grid clicks and card clicks are ignored.
    /// </summary>
    [SerializeField] BoolVariable isAwaitingAcknowledge;
    [SerializeField] BoolReference isLocalPlayerTurn;
    /// <summary>
    /// This and validCellsCount are rewritten on each run of GetAllValidCards and GetAllValidCells
    /// with the number of highlights produced.
    /// </summary>
    [SerializeField] IntegerVariable validCardsCount;
    [SerializeField] IntegerVariable validCellsCount;

    /// <summary>
    /// Time.time before which grid and card clicks are dropped; both handlers share it, so a grid
    /// click also blocks a card click for the next 0.1 seconds.
    /// </summary>
    private float clickCooldownEnd=0f;
    
    /// <summary>
    /// Created in Start only on the instance with input authority, so it stays null elsewhere; the
    /// authority checks at the top of the input handlers guard its use.
    /// </summary>
    private PlayerGameplaySelection playerSelection;
    private GridCell previouslyKnownMouseOver;
    private IAction prevKnownCardAction =null;

    /// <summary>
    /// Source of the local hand, stamina, faction, block flags and the Runner's LocalPlayer sent
    /// with every RPC.
    /// </summary>
    [SerializeField] private FusionGameplayPlayerController thisPlayer;
     void Start()
    {
        // Without input authority the component disables itself, so Unity stops calling Update and
        // FixedUpdate, and it never creates the selection or subscribes to events.
        if (!playerNetworkObject.HasInputAuthority)
        {
            this.enabled = false;
            return;
        }
        playerSelection = new PlayerGameplaySelection();
        if (MainGameplayController.Instance != null)
        {
            // Subscribing happens only if the controller instance already exists at Start;
            // turn-end events redraw for the player whose turn begins, animation-resolve events
            // redraw during the local turn.
            MainGameplayController.Instance.OnTurnEndPrimitiveEvent += OnTurnStart_ShowAllValidInputs;
            MainGameplayController.Instance.OnAnimationsResolvePrimitiveEvent += OnInputValid_ShowAllValidInputs;
        }
    }

     void Update()
    {
        //Mouse Pointer ---------------------------------------------
        if (!playerNetworkObject.HasInputAuthority)
        {
            return;
        }
        // Each value is compared with its shared variable first and written only on a difference,
        // so a write, and anything it triggers, happens on change rather than every frame.
        var currentHasSelection = playerSelection.HasSelection();
        if (currentHasSelection != hasSelection.Value)
        {
            hasSelection.Value = playerSelection.HasSelection();
        }
        var currentSelected = playerSelection.GetCurrentSelectedCharacterGameObject();
        if (currentSelected != selectedUnitGamObject.Value)
        {
            selectedUnitGamObject.Value = playerSelection.GetCurrentSelectedCharacterGameObject();
        }
        var currentCardIndex = playerSelection.GetCurrentSelectedCard();
        if (currentCardIndex != selectedCardIndex.Value)
        {
            selectedCardIndex.Value = playerSelection.GetCurrentSelectedCard();
        }
    }

    private void FixedUpdate()
    {
        if (!playerNetworkObject.HasInputAuthority)
        {
            return;
        }
        if (currentMouseOver.Value != null)
        {
            currentMouseOver.Value.GetGridPosition();
        }
    }

    public void RightClickResponse()
    {
        if (!playerNetworkObject.HasInputAuthority)
        {
            return;
        }

        // Right clicks skip the cooldown, IsInputValid and turn checks; after DeselectLast, cell
        // highlights and the hand greenlight are rebuilt from whatever selection remains, and
        // hasSelection is written directly instead of waiting for Update.
        if (isAwaitingAcknowledge.Value) { return; }

        playerSelection.DeselectLast();

        GridGameplayController.Instance.RedrawCellHighlights(GetAllValidCells());



        HandGreenlightSet(GetAllValidCards());
        hasSelection.Value = playerSelection.HasSelection();
    }

    

    public void GridCellClickedResponse(GridCellVariable gridCell)
    {
        if (!playerNetworkObject.HasInputAuthority)
        {
            return;
        }

        if (isAwaitingAcknowledge.Value) { return; }

        var targetPosition = gridCell.Value.GetGridPosition();
        Debug.Log($"Gridcell Clicked at {targetPosition.x}, {targetPosition.y}");


        // Example: a click at Time.time 5.00 sets the end to 5.10, so a second click at 5.05 is
        // dropped. The cooldown is armed before the IsInputValid and turn checks, so a rejected
        // click still starts it.
        if (clickCooldownEnd > Time.time) {
            Debug.Log("clickcooldown");
            return;
        }
        this.clickCooldownEnd = Time.time +.1f;

        if (!MainGameplayController.Instance.IsInputValid) { Debug.LogError("Not input Valid"); return; }
        if (!isLocalPlayerTurn.Value) { Debug.LogError("Not your turn"); return; }

        // With nothing selected the click can only pick a unit; otherwise it extends the current
        // selection. Either way CurrentlySelectedCheck then decides whether to submit or redraw.
        if (!playerSelection.HasSelection())
        {
            GridFreshSelection(targetPosition);
        }
        else
        {
            GridContinueSelection(targetPosition);
        }
        CurrentlySelectedCheck();
    }




    

    public void CardClickedResponse(IntegerVariable cardIndex)
    {
        if (!playerNetworkObject.HasInputAuthority)
        {
            return;
        }

        if (isAwaitingAcknowledge.Value) { return; }

        if (clickCooldownEnd > Time.time)
        {
            Debug.Log("clickcooldown");
            return;
        }
        this.clickCooldownEnd = Time.time + .1f;

        if (!MainGameplayController.Instance.IsInputValid) { Debug.LogError("Not input Valid"); return; }
        if (!isLocalPlayerTurn.Value) { Debug.Log("Not your turn"); return; }

        if (playerSelection.HasSelection()) 
        { 
            // A new card is refused only while a card action is mid-selection; a unit selection
            // without a card does not block it.
            if (playerSelection.GetCurrentAction() is ICardAction) { Debug.Log("Clicked card when already mid-card-action"); return; }
        }

        ICardAction cardPlayed = thisPlayer.GetLocalPlayerHand()[cardIndex.Value];
        // A CardId of 0 marks an empty hand slot, the same test GetAllValidCards uses to skip
        // slots.
        if (cardPlayed.CardId == 0)
        {
            Debug.LogError("Selected card id 0");
            return;
        }

        if (thisPlayer.CurrentStamina < cardPlayed.StaminaCost)
        {
            Debug.Log("Not enough stamina for card");
            return;
        }    

        // Cards with no mandatory pick skip the search, which would pass for them anyway because
        // depth 0 already meets a target of 0.
        if (cardPlayed.MandatorySelectionCount > 0)
        {
            var hasValidContinuation = PrimitiveDeepValidateAction(cardPlayed);
            if (!hasValidContinuation)
            {
                Debug.Log("Card no valid continuation");
                return;
            }
        }

        // The hand index is stored with the card because RPC_PlayCard later sends the index, not
        // the card.
        playerSelection.SelectCard(cardPlayed, cardIndex.Value);
        CurrentlySelectedCheck();
    }




    public void TurnEndResponse()
    {
        if (!playerNetworkObject.HasInputAuthority)
        {
            return;
        }

        // Clears the whole selection and hides every cell and card highlight, so nothing selected
        // this turn carries over.
        playerSelection.TotalDeselect();
        GridCellHighlightReset();
        HandGreenlightReset();
    }

    public void Acknowledge()
    {
        // Re-enables input after a submission; highlights are redrawn here only if the controller
        // reports input as valid at this moment.
        isAwaitingAcknowledge.Value = false;
        if (MainGameplayController.Instance.IsInputValid)
        {
            GridGameplayController.Instance.RedrawCellHighlights(GetAllValidCells());

            HandGreenlightSet(GetAllValidCards());
        }
    }

    //event args local as well
    private void OnTurnStart_ShowAllValidInputs(object o, TurnChangeEventPrimitiveArgs e)
    {
        // Raised on turn end with the next player; only the instance whose local player starts the
        // turn draws its fresh highlights.
        if(e.NextPlayer == this.thisPlayer.Runner.LocalPlayer)
        {
            GridGameplayController.Instance.RedrawCellHighlights(GetAllValidCells());

            HandGreenlightSet(GetAllValidCards());
        }
    }

    private void OnInputValid_ShowAllValidInputs(object o, EventArgs e)
    {
        // Fires when animations resolve; the redraw is limited to the local player's turn.
        if(isLocalPlayerTurn.Value)
        {
            GridGameplayController.Instance.RedrawCellHighlights(GetAllValidCells());

            HandGreenlightSet(GetAllValidCards());
        }
    }

    /// <summary>
    /// Runs after each grid or card click that got past the gates. It does nothing with no
    /// selection, redraws for a selected unit without an action, submits a complete action or card,
    /// or redraws the next choices of a partial one.
    /// </summary>
    private void CurrentlySelectedCheck()
    {
        if (!MainGameplayController.Instance.IsInputValid) { Debug.LogError("Not input Valid"); return; }
        if (!isLocalPlayerTurn.Value) { Debug.LogError("Not your turn, shouldnt get here, when turn ends should be deselected"); return; }

        // With no selection left the highlights are not touched here, so they keep whatever was
        // last drawn.
        if (!playerSelection.HasSelection()) { return; }

        if(!playerSelection.HasActionSelection())
        {
            GridGameplayController.Instance.RedrawCellHighlights(GetAllValidCells());

            HandGreenlightSet(GetAllValidCards());
            return;
        }
        else
        {
            // With enough mandatory picks, the action type picks the RPC: unit actions go through
            // RPC_WelbevexAction with the unit's NetworkObject, the picks and an ActionKeys tag,
            // cards through RPC_PlayCard with the hand index. The order of the type tests decides
            // the branch for an object matching several interfaces.
            if (playerSelection.SufficientMandatoryPositionsSelected())
            {
                if (playerSelection.GetCurrentAction() is IMovementAction)
                {
                    MainGameplayController.Instance.RPC_WelbevexAction(playerSelection.GetCurrentSelectedCharacterGameObject().GetComponent<NetworkObject>(),
                        playerSelection.GetCurrentSelectedGridPositions(), thisPlayer.Runner.LocalPlayer, new WelbevexActionNetworkStruct(ActionKeys.MOVEMENT));
                }
                else if (playerSelection.GetCurrentAction() is IAttackAction)
                {
                    MainGameplayController.Instance.RPC_WelbevexAction(playerSelection.GetCurrentSelectedCharacterGameObject().GetComponent<NetworkObject>(),
                        playerSelection.GetCurrentSelectedGridPositions(), thisPlayer.Runner.LocalPlayer, new WelbevexActionNetworkStruct(ActionKeys.ATTACK));
                }
                else if (playerSelection.GetCurrentAction() is ISpecialAction)
                {
                    MainGameplayController.Instance.RPC_WelbevexAction(playerSelection.GetCurrentSelectedCharacterGameObject().GetComponent<NetworkObject>(),
                        playerSelection.GetCurrentSelectedGridPositions(), thisPlayer.Runner.LocalPlayer, new WelbevexActionNetworkStruct(ActionKeys.SPECIAL));
                }
                else if (playerSelection.GetCurrentAction() is ICardAction)
                {
                    MainGameplayController.Instance.RPC_PlayCard(thisPlayer.Runner.LocalPlayer, playerSelection.GetCurrentSelectedGridPositions(), playerSelection.GetCurrentSelectedCard());
                }
                else 
                {
                    Debug.LogError("Did not account for this action");
                }

                // After sending, input is locked until Acknowledge and all local selection and
                // highlights are cleared, so the next click starts from scratch.
                isAwaitingAcknowledge.Value = true;
                playerSelection.TotalDeselect();
                GridCellHighlightReset();
                HandGreenlightReset();
            }
            else
            {
                if (playerSelection.GetCurrentAction() is ICardAction cardAction)
                {
                    // A card whose mandatory picks are satisfied but which still allows optional
                    // picks is played early, once no further valid position remains.
                    if (playerSelection.GetCurrentSelectedGridPositions().Length >= cardAction.MandatorySelectionCount)
                    {
                        var options = cardAction.GetValidPositionsPrimitive(playerSelection.GetCurrentSelectedGridPositions());
                        // Example: a card with MandatorySelectionCount 1 and one pick made, for
                        // which GetValidPositionsPrimitive returns an empty list, is sent on this
                        // click.
                        if (options.Count == 0)
                        {
                            MainGameplayController.Instance.RPC_PlayCard(thisPlayer.Runner.LocalPlayer, playerSelection.GetCurrentSelectedGridPositions(), playerSelection.GetCurrentSelectedCard());
                            isAwaitingAcknowledge.Value = true;
                            playerSelection.TotalDeselect();
                            GridCellHighlightReset();
                            HandGreenlightReset();
                            return;
                        }
                    }
                }

                // The selection is still partial, so the highlights show its next valid picks.
                GridGameplayController.Instance.RedrawCellHighlights(GetAllValidCells());

                HandGreenlightSet(GetAllValidCards());
            }
        }
    }



    



    /// <summary>
    /// Chooses the highlight set by selection stage: no selection shows selectable own units, a
    /// unit without an action shows the first cell of each usable action, a card shows card
    /// targets, and any other action shows its next picks.
    /// </summary>
    private GridCellHighlight[] GetAllValidCells()
    {
        GridCellHighlight[] resultingCells;
        //if there is a selection
        if (playerSelection.HasSelection())
        {
            IAction currentAction = playerSelection.GetCurrentAction();

            resultingCells = currentAction switch
            {
                null => GetAllCharacterValidCells(),
                ICardAction => GetAllCardValidCells(),
                _ => GetAllSubsequentCharacterValidCells()
            };
        }
        else
        {
            resultingCells = GetAllFreshValidCells();
        }

        validCellsCount.Value = resultingCells.Length;
        return resultingCells;
    }






    /// <summary>
    /// Selects the clicked cell's unit only if it is a character, belongs to the player's faction
    /// or has no faction component, and has at least one action passing every check; otherwise the
    /// click does nothing.
    /// </summary>
    private void GridFreshSelection(GridPosition targetPosition)
    {
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPosition) != Occupant.Character) { return; }

        var units = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPosition);

        if (units.FactionSystemReference != null)//may not work in tandem with the tutorial's void dirt
        {
            if (units.FactionSystemReference.Faction != thisPlayer.Faction)
            {
                Debug.LogError("Not your faction");
                return;
            }
        }
        
        bool hasValidActions = false;

        // An action counts only if neither player nor unit blocks it, both the player's and the
        // unit's stamina cover its cost, and a full run of mandatory picks exists. A unit without
        // a stamina system never qualifies. Every key is evaluated, with no early exit.
        foreach(ActionKeys action in Enum.GetValues(typeof(ActionKeys)))
        {
            IAction thisAction = units.CharacterReference.GetAction(action);
            bool thisActionValid = false;
            if (thisAction != null)
            {
                thisActionValid = !ActionBlockCheck(thisAction,thisPlayer) && !ActionBlockCheck(thisAction, units.CharacterReference) &&
                                  thisPlayer.CurrentStamina >= thisAction.StaminaCost && units.StaminaSystem != null && units.StaminaSystem.CurrentStamina >= thisAction.StaminaCost &&
                                  PrimitiveDeepValidateAction(thisAction);
            }
            hasValidActions |= thisActionValid;
        }

        if (!hasValidActions) { return; }

        playerSelection.SelectCharacter(units.GameObject, targetPosition);
    }

    /// <summary>
    /// With a unit selected but no action, the clicked cell picks the action: the unit's own cell
    /// starts its special, another character starts an attack, an empty cell starts a move and a
    /// wall is ignored. Once an action exists, the click adds a pick instead.
    /// </summary>
    private void GridContinueSelection(GridPosition targetPosition)
    {
        IAction currentAction = playerSelection.GetCurrentAction();
        if (currentAction == null)//the selection is either a character or an action base
        {
            Occupant occupant = PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPosition);

            switch (occupant)
            {
                case Occupant.Character:
                    PathfindingController.UnitReferences targetReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPosition);
                    if (playerSelection.GetCurrentSelectedCharacterGameObject() == targetReferences.GameObject)
                    {
                        GridContinueSpecial(targetPosition, targetReferences);
                    }
                    else
                    {
                        GridPosition currentGridPosition = playerSelection.GetCurrentlySelectedCharacterGridPosition();
                        // The references passed on are the selected unit's, looked up from its
                        // stored grid position, not the clicked target's.
                        var selectionReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(currentGridPosition);
                        GridContinueAttack(targetPosition, selectionReferences);
                    }
                    break;
                case Occupant.None:
                    GridPosition selectionPosition = playerSelection.GetCurrentlySelectedCharacterGridPosition();
                    var characterRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(selectionPosition);
                    GridContinueMove(targetPosition, characterRef);
                    break;
                case Occupant.Wall: break;
            }
        }
        else
        {
            GridContinueSubsequent(targetPosition, currentAction);
        }
    }

    /// <summary>
    /// Starts the selected unit's movement with the clicked cell as its first pick, only if the
    /// checks pass, the cell is valid for an empty selection and the remaining mandatory picks can
    /// still be completed from it.
    /// </summary>
    private void GridContinueMove(GridPosition targetPosition, PathfindingController.UnitReferences unitReferences)
    {
        bool thisActionValid = false;
        if (unitReferences.CharacterReference == null)
        {
            Debug.Log($"Unit on {targetPosition.x}, {targetPosition.y} doesnt have an ICharacter");
        }
        else
        {
            IAction thisAction = unitReferences.CharacterReference.GetAction(ActionKeys.MOVEMENT);
            if (thisAction != null)
            {
                // Example: with MandatorySelectionCount 1, the deep check on a one-cell seed
                // returns at once because depth 1 meets the target, so the single-cell test alone
                // decides.
                thisActionValid = !ActionBlockCheck(thisAction,thisPlayer) && !ActionBlockCheck(thisAction, unitReferences.CharacterReference) &&
                                  thisPlayer.CurrentStamina >= thisAction.StaminaCost && unitReferences.StaminaSystem != null &&
                                  unitReferences.StaminaSystem.CurrentStamina >= thisAction.StaminaCost &&
                                  PrimitiveValidateCell(targetPosition, thisAction, new GridPositionFusion[0]) && 
                                  PrimitiveDeepValidateAction(thisAction,new GridPositionFusion[] { new GridPositionFusion(targetPosition) });
            }
            if (!thisActionValid)
            {
                Debug.LogError("Movement action was not started because it failed a check");
            }
            else
            {
                // The action is stored before its first position; if one pick satisfies it,
                // CurrentlySelectedCheck can submit on this same click.
                playerSelection.SelectCharacterAction(thisAction);
                playerSelection.SelectNextPosition(targetPosition);
            }
        }
    }

    /// <summary>
    /// Same gate as movement but for the attack action, with the clicked character's cell as the
    /// first pick; the references passed in are the attacker's.
    /// </summary>
    private void GridContinueAttack(GridPosition targetPosition, PathfindingController.UnitReferences unitReferences)
    {
        bool thisActionValid = false;
        if (unitReferences.CharacterReference == null)
        {
            Debug.Log($"Unit on {targetPosition.x}, {targetPosition.y} doesnt have an ICharacter");
        }
        else
        {
            IAction thisAction = unitReferences.CharacterReference.GetAction(ActionKeys.ATTACK);
            if (thisAction != null)
            {
                thisActionValid = !ActionBlockCheck(thisAction, thisPlayer) && !ActionBlockCheck(thisAction, unitReferences.CharacterReference) &&
                                    thisPlayer.CurrentStamina >= thisAction.StaminaCost && unitReferences.StaminaSystem != null &&
                                    unitReferences.StaminaSystem.CurrentStamina >= thisAction.StaminaCost &&
                                    PrimitiveValidateCell(targetPosition, thisAction, new GridPositionFusion[0]) &&
                                    PrimitiveDeepValidateAction(thisAction, new GridPositionFusion[] { new GridPositionFusion(targetPosition) });
            }
            else { Debug.Log("Attack action null"); }
            if (!thisActionValid)
            {
                Debug.LogError("Attack action was not started because it failed a check");
            }
            else
            {
                playerSelection.SelectCharacterAction(thisAction);
                playerSelection.SelectNextPosition(targetPosition);
            }
        }
    }

    /// <summary>
    /// Starts the special action without recording a position; the deep check runs from an empty
    /// selection, and later clicks add picks through GridContinueSubsequent.
    /// </summary>
    private void GridContinueSpecial(GridPosition targetPosition, PathfindingController.UnitReferences unitReferences)
    {
        bool thisActionValid = false;
        if (unitReferences.CharacterReference == null)
        {
            Debug.Log($"Unit on {targetPosition.x}, {targetPosition.y} doesnt have an ICharacter");
        }
        else
        {
            IAction thisAction = unitReferences.CharacterReference.GetAction(ActionKeys.SPECIAL);
            if (thisAction != null)
            {
                thisActionValid = !ActionBlockCheck(thisAction, thisPlayer) && !ActionBlockCheck(thisAction, unitReferences.CharacterReference) &&
                                    thisPlayer.CurrentStamina >= thisAction.StaminaCost && unitReferences.StaminaSystem != null && unitReferences.StaminaSystem.CurrentStamina >= thisAction.StaminaCost
                                    && PrimitiveDeepValidateAction(thisAction);
            }
            if (!thisActionValid)
            {
                Debug.LogError("Special Action was not started because it failed a check");
            }
            else playerSelection.SelectCharacterAction(thisAction);
        }
    }

    /// <summary>
    /// Adds one pick to an action in progress after three tests: the cell is not already picked, it
    /// is valid given the picks so far, and a complete sequence still exists with it added.
    /// Example: picks [A], target 3, clicking B builds [A, B] and succeeds only if some third pick
    /// is valid after it.
    /// </summary>
    private void GridContinueSubsequent(GridPosition targetPosition, IAction currentAction)
    {
        if (playerSelection.SelectedPositionsContains(targetPosition))
        {
            Debug.Log("square already selected");
            return;
        }
        if (!PrimitiveValidateCell(targetPosition, currentAction, playerSelection.GetCurrentSelectedGridPositions()))
        {
            Debug.Log("no valid cont on that square");
            return;
        }

        
        var existingSelectedSquares = playerSelection.GetCurrentSelectedGridPositions();
        // The seed copies the existing picks and appends the target, so the search never writes
        // into the selection's own array.
        GridPositionFusion[] seed = new GridPositionFusion[existingSelectedSquares.Length + 1];
        for (int i = 0; i < existingSelectedSquares.Length; i++)
        {
            seed[i] = existingSelectedSquares[i];
        }
        seed[existingSelectedSquares.Length] = new GridPositionFusion(targetPosition);
        
        if (!PrimitiveDeepValidateAction(currentAction, seed))
        {
            Debug.Log("square is valid, but no path to get to end");
            return;
        }

        playerSelection.SelectNextPosition(targetPosition);
        return;
    }



    /// <summary>
    /// Collects every cell that would start a usable action for the selected unit, tagged with that
    /// action's MainHighlight. A cell valid for several actions gets one entry per action, in
    /// ActionKeys order.
    /// </summary>
    private GridCellHighlight[] GetAllCharacterValidCells()
    {
        GridPosition targetPosition = playerSelection.GetCurrentlySelectedCharacterGridPosition();
        var references = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPosition);
        List<GridCellHighlight> allCellHighlights = new List<GridCellHighlight>();

        foreach (ActionKeys actionKey in Enum.GetValues(typeof(ActionKeys)))
        {
            IAction thisAction = references.CharacterReference.GetAction(actionKey);
            bool thisActionValid = false;
            if (thisAction != null)
            {
                thisActionValid = !ActionBlockCheck(thisAction, thisPlayer) && !ActionBlockCheck(thisAction, references.CharacterReference) &&
                                    thisPlayer.CurrentStamina >= thisAction.StaminaCost && references.StaminaSystem != null
                                    && references.StaminaSystem.CurrentStamina >= thisAction.StaminaCost
                                    && PrimitiveDeepValidateAction(thisAction);
            }
            if (!thisActionValid) 
                continue; 
            
            List<GridPosition> cellPool = new List<GridPosition>();

            // The special action is started by clicking the unit itself, so its only cell is the
            // unit's own position.
            if (actionKey == ActionKeys.SPECIAL)
            {
                cellPool = new List<GridPosition>() { targetPosition };
            }
            else
            {
                List<GridPosition> allpossible = thisAction.GetValidPositionsPrimitive(new GridPositionFusion[0]);
                foreach (GridPosition thisPosition in allpossible)
                {
                    // Each first pick is kept only if the mandatory picks can still be completed
                    // after it, the same check GridContinueMove and GridContinueAttack apply on
                    // click.
                    if (PrimitiveDeepValidateAction(thisAction, new GridPositionFusion[] { new GridPositionFusion(thisPosition) }))
                    {
                        cellPool.Add(thisPosition);
                    }
                }
            }

            Debug.Log("[HIGHLIGHT DEBUG] this action's cell " + actionKey.ToString() + " count is " + cellPool.Count.ToString() + " with highlight color" + thisAction.MainHighlight.ToString());

            foreach (GridPosition thisPosition in cellPool)
            {
                allCellHighlights.Add(new GridCellHighlight(thisPosition, thisAction.MainHighlight));
            }
        }

        return allCellHighlights.ToArray();
    }

    /// <summary>
    /// Lists the next picks for a card in progress, colored by what occupies them, plus the picks
    /// already made as Selected. Output order is enemy cells, friendly cells, empty cells, then
    /// selected ones.
    /// </summary>
    private GridCellHighlight[] GetAllCardValidCells()
    {
        List<GridCellHighlight> allCellHighlights = new List<GridCellHighlight>();

        IAction currentAction = playerSelection.GetCurrentAction();
        GridPositionFusion[] selectedPositions = playerSelection.GetCurrentSelectedGridPositions();
        List<GridPosition> fusedAllpossible = new List<GridPosition>();

        var allpossible = currentAction.GetValidPositionsPrimitive(selectedPositions);
        foreach (GridPosition thisPosition in allpossible)
        {
            // Each candidate is tested as an extension of the current picks, so a highlighted cell
            // never leads to a dead end.
            GridPositionFusion[] seed = new GridPositionFusion[selectedPositions.Length + 1];
            for (int i = 0; i < selectedPositions.Length; i++)
            {
                seed[i] = selectedPositions[i];
            }
            seed[selectedPositions.Length] = new GridPositionFusion(thisPosition);
            if (PrimitiveDeepValidateAction(currentAction, seed))
            {
                fusedAllpossible.Add(thisPosition);
            }
        }

        //combines the currently selected squares into the options for display, then separates them by occupant faction
        var currentSelectedGridPositionsformatted = playerSelection.GetCurrentSelectedGridPositions().ToList();
        List<GridPosition> currentSelectedGridPositions = new List<GridPosition>();
        foreach (GridPositionFusion selected in currentSelectedGridPositionsformatted)
        {
            GridPosition selectedFormatted = new GridPosition(selected);
            // A cell already picked is removed from the candidates so it is drawn once, as
            // Selected; List.Remove drops the first equal entry, relying on GridPosition equality.
            if (fusedAllpossible.Contains(selectedFormatted))
            {
                fusedAllpossible.Remove(selectedFormatted);
            }
            currentSelectedGridPositions.Add(new GridPosition(selected));
        }

        List<GridPosition> enemyOccupied = new List<GridPosition> ();
        List<GridPosition> friendlyOccupied = new List<GridPosition> ();
        List<GridPosition> vacantOccupied = new List<GridPosition> ();
        foreach (GridPosition thisCell in fusedAllpossible)
        {
            if (PathfindingController.Instance.GetOccupantOnGridPrimitive(thisCell) == Occupant.Character)
            {
                // A character without a faction component is shown as an enemy.
                if (PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(thisCell).FactionSystemReference?.Faction
                    == thisPlayer.Faction)
                {
                    friendlyOccupied.Add(thisCell);
                }
                else
                {
                    enemyOccupied.Add(thisCell);
                }
            }
            else
            {
                vacantOccupied.Add(thisCell);
            }
        }


        foreach(GridPosition thisPosition in enemyOccupied)
        {
            allCellHighlights.Add(new GridCellHighlight(thisPosition, GridHighlightType.Enemy));
        }
        foreach (GridPosition thisPosition in friendlyOccupied)
        {
            allCellHighlights.Add(new GridCellHighlight(thisPosition, GridHighlightType.Ally));
        }
        foreach (GridPosition thisPosition in vacantOccupied)
        {
            // Empty cells share the Ally highlight with friendly ones.
            allCellHighlights.Add(new GridCellHighlight(thisPosition, GridHighlightType.Ally));
        }
        foreach (GridPosition thisPosition in currentSelectedGridPositions)
        {
            allCellHighlights.Add(new GridCellHighlight(thisPosition, GridHighlightType.Selected));
        }

        return allCellHighlights.ToArray();
    }

    /// <summary>
    /// Unit-action counterpart of GetAllCardValidCells: the same candidate search and removal of
    /// picked cells, but every candidate uses the action's MainHighlight with no occupant split.
    /// </summary>
    private GridCellHighlight[] GetAllSubsequentCharacterValidCells()
    {
        List<GridCellHighlight> allCellHighlights = new List<GridCellHighlight>();

        IAction currentAction = playerSelection.GetCurrentAction();
        List <GridPosition> allpossible = currentAction.GetValidPositionsPrimitive(playerSelection.GetCurrentSelectedGridPositions()).ToList();
        List<GridPosition> fusedAllpossible = new List<GridPosition>();

        foreach (GridPosition thisPosition in allpossible)
        {
            // Candidates are appended to the current selection, as on the card path.
            if (PrimitiveDeepValidateAction(currentAction, playerSelection.GetCurrentSelectedGridPositions().Append(new GridPositionFusion(thisPosition)).ToArray()))
            {
                fusedAllpossible.Add(thisPosition);
            }
        }
        var currentSelectedGridPositionsformatted = playerSelection.GetCurrentSelectedGridPositions().ToList();
        List<GridPosition> currentSelectedGridPositions = new List<GridPosition>();
        foreach (GridPositionFusion selected in currentSelectedGridPositionsformatted)
        {
            GridPosition selectedFormatted = new GridPosition(selected);
            if (fusedAllpossible.Contains(selectedFormatted))
            {
                fusedAllpossible.Remove(selectedFormatted);
            }
            currentSelectedGridPositions.Add(new GridPosition(selected));
        }

        foreach(GridPosition thisPosition in fusedAllpossible)
        {
            allCellHighlights.Add(new GridCellHighlight(thisPosition, currentAction.MainHighlight));
        }
        foreach(GridPosition thisPosition in currentSelectedGridPositions)
        {
            allCellHighlights.Add(new GridCellHighlight(thisPosition, GridHighlightType.Selected));
        }

        return allCellHighlights.ToArray();
    }

    /// <summary>
    /// With nothing selected, highlights as Ally each character the player may select, mirroring
    /// GridFreshSelection's faction and action tests.
    /// </summary>
    private GridCellHighlight[] GetAllFreshValidCells()
    {
        List<GridCellHighlight>  allCellHighlights = new List<GridCellHighlight>();

        List<GridPosition> allFactionPositions = PathfindingController.Instance.FindAllCharactersPrimitive();
        var allFriendPositions = new List<GridPosition>();
        foreach (var characterPosition in allFactionPositions)
        {
            PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(characterPosition);
            // Enemy units are never highlighted at the start of a selection; units without a
            // faction component can be selected by either player, as in GridFreshSelection.
            if (unitReferences.FactionSystemReference != null && thisPlayer.Faction != unitReferences.FactionSystemReference.Faction) { continue; }
            bool hasValidActions = false;

            foreach (ActionKeys action in Enum.GetValues(typeof(ActionKeys)))
            {
                IAction thisAction = unitReferences.CharacterReference.GetAction(action);
                bool thisActionValid = false;
                if (thisAction != null)
                {
                    thisActionValid = !ActionBlockCheck(thisAction,thisPlayer) && !ActionBlockCheck(thisAction, unitReferences.CharacterReference) &&
                                    thisPlayer.CurrentStamina >= thisAction.StaminaCost && unitReferences.StaminaSystem != null
                                    && unitReferences.StaminaSystem.CurrentStamina >= thisAction.StaminaCost &&
                                    PrimitiveDeepValidateAction(thisAction);
                }
                hasValidActions |= thisActionValid;
                // The loop stops at the first usable action, since one is enough to make the unit
                // selectable.
                if (hasValidActions) { break; }
            }
            if (!hasValidActions) { continue; }

            allFriendPositions.Add(characterPosition);
            
        }
        foreach(var thisPosition in allFriendPositions)
        {
            allCellHighlights.Add(new GridCellHighlight( thisPosition,GridHighlightType.Ally));
        }
        return allCellHighlights.ToArray();
    }





    private void GridCellHighlightReset()
    {
        GridGameplayController.Instance.HideAllHighlightedCells();
    }

    #region highlights & ui

    /// <summary>
    /// Marks each hand slot that holds a card the player has stamina for and, if it has picks, for
    /// which a full pick sequence exists. The result holds one normal highlight per playable slot
    /// keyed by hand index, and its length goes to validCardsCount.
    /// </summary>
    private HandHighlight[] GetAllValidCards()
    {
        ICardAction[] cards = thisPlayer.GetLocalPlayerHand();
        int actualCardsInHand = 0;
        bool[] cardsPlayable = new bool[cards.Length]; 
        for (int i = 0; i < cardsPlayable.Length; i++)
        {
            cardsPlayable[i] = false;
        }

        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i].CardId == 0)
            {
                continue;//null
            }

            if (thisPlayer.CurrentStamina < cards[i].StaminaCost)
            {
                continue;
            }
            if (cards[i].SelectionCount > 0)
            {
                var hasValidContinuation = PrimitiveDeepValidateAction(cards[i]);
                if (!hasValidContinuation)
                {
                    continue;
                }
            }

            actualCardsInHand++;
            cardsPlayable[i] = true;
        }

        List<HandHighlight> allHighlights = new List<HandHighlight>();
        for (int i = 0; i < cardsPlayable.Length; i++)
        {
            if (cardsPlayable[i]) {
                allHighlights.Add(new HandHighlight(i, HandHighlightType.normal));
            }
        }
        validCardsCount.Value = allHighlights.Count;
        return allHighlights.ToArray();
    }

    /// <summary>
    /// Clears every slot first so cards that stopped being playable drop to 0, then writes 1 per
    /// normal highlight. Each HandIndex must lie inside handGreenlightArray.Value, so that array
    /// needs as many slots as the hand.
    /// </summary>
    private void HandGreenlightSet( HandHighlight[] highlights)
    {
        HandGreenlightReset();
        foreach(var highlight in highlights)
        {
            handGreenlightArray.Value[highlight.HandIndex] = highlight.HandHighlightType switch
            {
                HandHighlightType.normal => 1,
                _ => 0
            };
        }
    }

    private void HandGreenlightReset()
    {
        for(int i = 0; i<handGreenlightArray.Value.Length; i++)
        {
            handGreenlightArray.Value[i] = 0;
        }
    }

    #endregion

    #region helper function

    //just goes through the entire possibility 
    //return true if there are still valid options after X selections
    private bool PrimitiveDeepValidateAction(IAction action)
    {
        // Searches from no picks at depth 0; a result at least MandatorySelectionCount long means
        // a full sequence exists. A count of 0 passes at once.
        var resulting = PrimitiveDeepValidateActionRecursive(action, new GridPositionFusion[0],0, action.MandatorySelectionCount);
        if (resulting.Length >= action.MandatorySelectionCount)
        {
            return true;
        }

        return false;
    }

    private bool PrimitiveDeepValidateAction(IAction action ,GridPositionFusion[] seed)
    {
        // The seed's length is the starting depth, so a seed already holding the mandatory count
        // returns itself and passes, while a failed search returns something shorter than the seed
        // and fails the length test.
        var resulting = PrimitiveDeepValidateActionRecursive(action, seed, seed.Length, action.MandatorySelectionCount);
        if (resulting.Length >= action.MandatorySelectionCount)
        {
            return true;
        }

        return false;
    }
    //return true means valid selectin
    private bool PrimitiveValidateCell(GridPosition targetPosition, IAction action, GridPositionFusion[] selectedSoFar)
    {
        // Valid means the action lists the cell among its options for the picks so far;
        // List.Contains relies on GridPosition equality.
        List<GridPosition> validTargets = action.GetValidPositionsPrimitive(selectedSoFar);

        return validTargets.Contains(targetPosition);
    }

    /// <summary>
    /// Maps the action's type to the character's matching block flag. Type tests run movement,
    /// attack, special; any other action type logs an error and throws, so every action passed here
    /// must implement one of the three.
    /// </summary>
    private bool ActionBlockCheck(IAction action, ICharacter character)
    {
        switch (action)
        {
            case IMovementAction:
                return character.MovementBlockedCharacter;
            case IAttackAction:
                return character.AttackBlockedCharacter;
            case ISpecialAction:
                return character.SpecialBlockedCharacter;
        }
        Debug.LogError("Not a valid action to check block status (on character)" + action.ActionName);
        throw new Exception();
    }

    /// <summary>
    /// Player-side twin of the check above, reading the player's block flags with the same order
    /// and the same throw.
    /// </summary>
    private bool ActionBlockCheck(IAction action , IPlayer player)
    {
        switch (action)
        {
            case IMovementAction:
                return player.MovementBlockedPlayer;
            case IAttackAction:
                return player.AttackBlockedPlayer;
            case ISpecialAction:
                return player.SpecialBlockedPlayer;
        }
        Debug.LogError("Not a valid action to check block status (on player)" + action.ActionName);
        throw new Exception();
    }

    /// <summary>
    /// Depth-first search for a pick sequence reaching targetDepth, where depth counts the picks
    /// held. Returns the first complete sequence found; on failure returns the input minus its last
    /// pick. Example, target 2: options [A, B]; [A] has no options and returns []; [B] offers C,
    /// and [B, C] reaches depth 2 and comes back up as the answer.
    /// </summary>
    private GridPositionFusion[] PrimitiveDeepValidateActionRecursive(IAction action,GridPositionFusion[] sequence,int depth, int targetDepth)
    {
        if (depth >= targetDepth)
        {
            return sequence;
        }
        // Options are recomputed from the whole sequence each step, so each pick can depend on all
        // earlier ones.
        var validOptions = action.GetValidPositionsPrimitive(sequence);

        for (int i = 0; i < validOptions.Count; i++)
        {
            var seed = new GridPositionFusion[sequence.Length+1];
            for(int j = 0; j < sequence.Length; j++)
            {
                seed[j] = sequence[j];
            }
            seed[sequence.Length] = new GridPositionFusion(validOptions[i]);

            GridPositionFusion[] thisSuccessful = PrimitiveDeepValidateActionRecursive(action,seed,depth+1,targetDepth);
            // Success shows as a result longer than the input, because every failure returns
            // something shorter or, for an empty input, equal.
            if (thisSuccessful.Length>sequence.Length)
            {
                return thisSuccessful;
            }
        }

        // An empty input cannot be shortened, so it comes back unchanged, which the length test
        // above still treats as failure.
        if (sequence.Length==0) return sequence;
        return sequence[..(sequence.Length-1)];
    }

    #endregion

}
