// Character actions by clicks on the grid: select a unit (highlights), move, attack.
using Xunit;

public class ActionTests
{
    [Fact]
    public void SelectHighlightsMoveThenMeleeAttack()
    {
        Game.StartMatch();
        Game.Board((1, 1, 1, 7), (1, 5, 2, 7));
        Game.Click("Cell_1_1");
        string screen = Game.Screen();
        Assert.Contains("Cell_1_4: material Ally", screen);      // 3 steps: within the dancer's movement range
        Assert.DoesNotContain("Cell_1_5:", screen);              // the enemy is 4 away: out of reach and range
        Assert.DoesNotContain("Cell_4_2:", screen);              // 4 steps away

        Game.Click("Cell_1_4");
        Game.Do("wait 2");
        Assert.Null(Game.Unit(1, 1));
        Assert.Equal(1, Game.Unit(1, 4).Faction);

        Game.Click("Cell_1_4");
        Assert.Contains("Cell_1_5: material Enemy", Game.Screen());
        Game.Click("Cell_1_5");
        Game.Do("wait 2");
        Assert.Equal(2, Game.Unit(1, 5).CurrentHealth);
        Assert.Contains("UnitHealth: \"2\"", Game.Screen());
        Assert.Equal((1, 0), (Game.Me.CurrentStamina, Game.Unit(1, 4).CurrentStamina));

        Game.Do("remote Bob rpc RPC_WelbevexAction 1,5 2,5 me MOVEMENT");   // Bob, out of turn
        Game.Main.RPC_WelbevexAction(Game.Unit(1, 5).Object, new[] { new GridPositionFusion(new GridPosition(2, 5)) }, Game.P1, new WelbevexActionNetworkStruct(ActionKeys.MOVEMENT));   // Bob's unit
        Game.Do("wait 2");
        Assert.NotNull(Game.Unit(1, 5));
    }
}
