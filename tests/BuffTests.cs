// The buff RPCs, buff recomputation, timed endings, blocks and counters.
using Xunit;

public class BuffTests
{
    [Fact]
    public void BuffRpc_SnaresUntilTheEndOfTheHoldersNextTurn_RemoveAllTakesSecrets()
    {
        Game.StartMatch();
        Game.Board((2, 2, 1, 7), (2, 3, 2, 7));
        Game.Main.RPC_ApplyBuffToUnit(Game.P1, null, new GridPositionFusion(new GridPosition(2, 3)), 2001);   // snare Bob's dancer
        Game.Main.RPC_ApplyBuffToUnit(Game.P1, null, new GridPositionFusion(new GridPosition(2, 3)), 2);      // and -2 attack damage
        WelbevexCharacterController bobs = Game.Unit(2, 3);
        Assert.True(bobs.Snared);
        Assert.Equal(-1, bobs.AttackDamage);
        Game.Do("wait 0.1");
        Assert.Contains("UnitAttack: \"0\"", Game.Screen());

        Game.Click("EndTurnButton");                 // applied in player 1's turn: lasts through Bob's next turn
        Game.Do("remote Bob rpc RPC_WelbevexAction 2,3 2,4 me MOVEMENT");
        Assert.True(bobs.Snared);
        Assert.Equal(bobs, Game.Unit(2, 3));         // a snared unit cannot move
        Game.Do("remote Bob endturn");
        Assert.False(bobs.Snared);
        Assert.Equal(1, bobs.AttackDamage);

        GridPositionFusion mine = new GridPositionFusion(new GridPosition(2, 2));
        Game.Main.RPC_ApplyBuffToUnit(Game.P1, null, mine, 2001);
        Game.Main.RPC_ApplyBuffToUnit(Game.P1, null, mine, 2005);
        Game.Main.RPC_RemoveAllBuffsFromUnit(Game.P1, null, mine);   // a unit's remove-all takes its Secrets (CPR) only
        Assert.Empty(Game.Unit(2, 2).FindBuffPrimitive(2005));
        Assert.True(Game.Unit(2, 2).Snared);
    }
}
