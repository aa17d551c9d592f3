using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Builds decks from the cards players can draw. Mukbang (16) is left out: only the console spawns it.
/// </summary>
public static class Deck
{
    private static readonly int[] deckCards = { 7, 8, 9, 13, 14, 15, 501, 10000, 10001, 10002, 10004, 10005, 10007, 10011, 10012 };

    private static readonly Random random = new();

    /// <summary>
    /// Returns size random card ids, repeats allowed, in random order. It holds at least one card of
    /// each InitialCardType (a unit costing 1, 2 and 3, and an action), so every initial draw finds
    /// one; a size below 4 still gives those four.
    /// </summary>
    public static int[] GenerateRandomDeck(int size)
    {
        List<int> deck = new();
        foreach (InitialCardType initialCardType in Enum.GetValues(typeof(InitialCardType)))
        {
            int[] matching = deckCards.Where(id => IsOfType(CardModel.GetCardData(id), initialCardType)).ToArray();
            deck.Add(matching[random.Next(matching.Length)]);
        }

        while (deck.Count < size)
        {
            deck.Add(deckCards[random.Next(deckCards.Length)]);
        }

        deck.Shuffle();
        return deck.ToArray();
    }

    // The same test InitialDrawSpecificCard uses: a unit's class is its stamina cost.
    private static bool IsOfType(CardModel card, InitialCardType initialCardType)
    {
        return initialCardType switch
        {
            InitialCardType.ClassOne => card.Type == CardType.Unit && card.StaminaCost == 1,
            InitialCardType.ClassTwo => card.Type == CardType.Unit && card.StaminaCost == 2,
            InitialCardType.ClassThree => card.Type == CardType.Unit && card.StaminaCost == 3,
            _ => card.Type == CardType.Action
        };
    }
}
