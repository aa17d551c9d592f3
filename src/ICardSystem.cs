/*
 * Card handling for a player: a networked hand and hand positions, a server-side deck list and
 * size, and calls to draw, shuffle and play cards against grid targets.
 */
using System;
using System.Collections.Generic;
using Fusion;

public interface ICardSystem {
	NetworkArray<int> PlayerHand { get; }
	NetworkArray<int> PlayerCardHandPositions { get; }
	int CurrentDeckSize { get; set; }
	List<int> ServerSidePlayerDeck { get; set; }
	ICardAction GetLocalPlayerCard(int handIndex);
	void DrawCard();
	void ShuffleDeck();
	void InitializeDeck(int[] deck);
	
	void PlayCard(PlayerRef sender, GridPosition[] targetPositions, int cardIndex);
	/// <summary>
	/// Draws a card by initial type, which is either one of three class character cards or an
	/// action card.
	/// </summary>
	void InitialDrawSpecificCard(InitialCardType initialCardType);
	
	/// <summary>
	/// The four events mark the stages of a player action: secret trigger, counter, invoke and end.
	/// </summary>
	public event EventHandler<PlayerActionEventArgs> OnPlayerActionSecretTrigger;
	public event EventHandler<PlayerActionEventArgs> OnPlayerActionCounter;
	public event EventHandler<PlayerActionEventArgs> OnPlayerActionInvoke;
	public event EventHandler<PlayerActionEventArgs> OnPlayerActionEnd;
}
