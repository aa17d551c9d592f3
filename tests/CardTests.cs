// Each of the 16 Card_ classes played from the hand by clicks; the server validates, pays stamina, the effect lands.
using System.Linq;
using Xunit;

public class CardTests
{
    /// <summary>
    /// Board: player 1's Expert Dancer at (3,3) down to 1 health, player 1's Basic Dancer at (5,5), Bob's Expert Dancer
    /// at (3,4). The card is the only one in hand, with 5 stamina; CELLS are clicked after the card.
    /// </summary>
    [Theory]
    [InlineData(7, "2_4", "unit@2,4", 7)]
    [InlineData(8, "2_4", "unit@2,4", 8)]
    [InlineData(9, "2_4", "unit@2,4", 9)]
    [InlineData(13, "2_4 3_4", "unit@2,4", 13)]
    [InlineData(14, "2_4 3_4", "unit@2,4", 14)]
    [InlineData(15, "2_4 3_4", "unit@2,4", 15)]
    [InlineData(501, "2_4", "unit@2,4", 501)]
    [InlineData(10000, "3_4", "hp@3,4", 3)]
    [InlineData(10001, "5_5", "hp@3,3", 4)]
    [InlineData(10002, "3_3", "hp@3,3", 4)]
    [InlineData(10004, "3_3", "hp@3,3", 5)]
    [InlineData(10005, "", "cards", 2)]
    [InlineData(10007, "", "stamina", 6)]
    [InlineData(10011, "3_3", "cpr@3,3", 1)]
    [InlineData(10012, "3_3 3_4", "faction@3,3", 2)]
    public void PlayCardFromHand(int cardId, string cells, string effect, int expected)
    {
        Game.StartMatch();
        Game.Board((3, 3, 1, 9), (5, 5, 1, 7), (3, 4, 2, 9));
        Game.Unit(3, 3).Damage(4);
        Game.Hand(5, cardId);
        CardModel card = CardModel.GetCardData(cardId);
        Game.Click(new[] { $"HandSlot_0/{card.Type}Card(Clone)" }.Concat(cells.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(c => "Cell_" + c)).ToArray());
        Game.Do("wait 5");

        string[] what = effect.Split('@');
        int[] xy = what.Length > 1 ? what[1].Split(',').Select(int.Parse).ToArray() : null;
        int actual = what[0] switch
        {
            "unit" => Game.Unit(xy[0], xy[1]).CharacterId,
            "hp" => Game.Unit(xy[0], xy[1]).CurrentHealth,
            "cpr" => Game.Unit(xy[0], xy[1]).FindBuffPrimitive(2005).Length,
            "faction" => Game.Unit(xy[0], xy[1]).Faction,
            "cards" => Game.Me.PlayerHand.Count(id => id != 0),
            _ => Game.Me.CurrentStamina,
        };
        Assert.Equal(expected, actual);
        if (what[0] != "stamina") Assert.Equal(5 - card.StaminaCost, Game.Me.CurrentStamina);
        if (what[0] == "unit" && cardId < 10000) Assert.Equal(1, Game.Unit(2, 4).Faction);
    }
}
