// The rules, branches and error paths the match rests on, grouped: turns, card validation, actions, buffs, HUD.
using System.Linq;
using Fusion;
using UnityEngine;
using Xunit;

public class TurnRuleTests
{
    [Fact]
    public void TurnTimer_EndsTheTurnOfWhoeverHoldsIt()
    {
        // Game.StartMatch sets up a fresh match with player 1 to move, so every test here starts
        // from turn cycle 1.
        Game.StartMatch();
        // 55 seconds leave the turn with player 1 and 6 more pass it to player 2, so the limit
        // falls between 55 and 61 seconds.
        Game.Do("wait 55");
        Assert.Equal(1, Game.Main.CurrentPlayerTurn.RawEncoded);
        Game.Do("wait 6");
        Assert.Equal(2, Game.Main.CurrentPlayerTurn.RawEncoded);
        Game.Do("wait 61");   // Bob idles too: his turn runs out the same way
        Assert.Equal(1, Game.Main.CurrentPlayerTurn.RawEncoded);
    }

    [Fact]
    public void MaxStamina_GrowsByOneEachCycleFromTheSecond_CappedAtTen()
    {
        Game.StartMatch();
        // The first entry is cycle 1's maximum, read before any turn passes; each loop pass ends
        // both players' turns and adds one entry, so the list covers cycles 1 to 10.
        var max = new System.Collections.Generic.List<int> { Game.Me.MaxStamina };
        for (int cycle = 2; cycle <= 10; cycle++)
        {
            Game.Click("EndTurnButton");
            Game.Do("remote Bob endturn");
            max.Add(Game.Me.MaxStamina);
        }
        // Worked: 3 at cycle 1, then one more per cycle, reaches 10 at cycle 8, and cycles 9 and
        // 10 stay at 10. The current stamina is also 10 at the start of cycle 10.
        Assert.Equal(new[] { 3, 4, 5, 6, 7, 8, 9, 10, 10, 10 }, max);
        Assert.Equal(10, Game.Me.CurrentStamina);
    }

    [Fact]
    public void Draw_OneCardATurn_AFullHandLosesTheDrawnCard()
    {
        Game.StartMatch();
        // The first argument sets stamina, here 3. The rest fill the hand with six copies of card
        // 7, one short of the seven slots.
        Game.Hand(3, 7, 7, 7, 7, 7, 7);
        Game.Click("EndTurnButton");
        Game.Do("remote Bob endturn");
        // The first draw fills the seventh slot and leaves 10 cards in the deck.
        Assert.Equal((7, 10), (Game.Me.PlayerHand.Count(id => id != 0), Game.Me.CurrentDeckSize));
        Game.Click("EndTurnButton");
        Game.Do("remote Bob endturn");
        // The second draw still takes a card off the deck, 10 down to 9, but the hand stays at 7,
        // so that card is lost.
        Assert.Equal((7, 9), (Game.Me.PlayerHand.Count(id => id != 0), Game.Me.CurrentDeckSize));
        // The seven positions still run 0 to 6 in order, so the lost draw left no gap.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, Game.Me.PlayerCardHandPositions.ToArray());
    }

    [Fact]
    public void EndingATurnWithoutUnits_ForfeitsTheGame()
    {
        Game.StartMatch();
        // Board tuples read as x, y, owning player, character id. Here only player 2 has a unit.
        Game.Board((5, 5, 2, 7));
        var log = new System.IO.StringWriter();
        // The capture starts after setup, so only the messages from ending the turn are searched.
        Engine.LogOutput = log;
        Game.Click("EndTurnButton");
        Assert.Contains("WINNER IS: [Player:2]", log.ToString());
        Assert.Equal(2, Game.Main.CurrentPlayerTurn.RawEncoded);
        // No client runner is still running once player 1 has forfeited.
        Assert.DoesNotContain(NetworkRunner.Instances, r => r.IsRunning && !r.IsServer);   // player 1 is disconnected
        Game.Do("remote Bob endturn");
        // Bob's end turn hands the turn to nobody else, because he is the only player left.
        Assert.Equal(2, Game.Main.CurrentPlayerTurn.RawEncoded);   // Bob is the only one left
    }

    [Fact]
    public void PlayerLeavingInHisTurn_PassesIt_AndIsSkippedAfter()
    {
        Game.StartMatch();
        Game.Click("EndTurnButton");
        // Bob leaves during his own turn. The short wait lets the server handle the departure.
        Game.Do("remote Bob leave", "wait 0.2");
        // The turn comes back to player 1 and a new cycle starts, just as if Bob had ended it.
        Assert.Equal((1, 2), (Game.Main.CurrentPlayerTurn.RawEncoded, Game.Main.CurrentTurnCycle));
        Assert.DoesNotContain("[Player:2]Bob", Game.Screen());
        Game.Click("EndTurnButton");
        // The next end turn goes straight to cycle 3 on player 1 and skips the departed player.
        Assert.Equal((1, 3), (Game.Main.CurrentPlayerTurn.RawEncoded, Game.Main.CurrentTurnCycle));
    }

    [Fact]
    public void EndTurn_RefusedFromAPlayerWhoseTurnItIsNot()
    {
        Game.StartMatch();
        Game.Do("remote Bob endturn");
        // Turn and cycle are unchanged, so an end turn sent out of turn is ignored.
        Assert.Equal((1, 1), (Game.Main.CurrentPlayerTurn.RawEncoded, Game.Main.CurrentTurnCycle));
    }
}

public class CardRuleTests
{
    [Fact]
    public void PlayCard_ServerRefusesWrongTarget_MissingStamina_OutOfTurn()
    {
        Game.StartMatch();
        Game.Board((3, 3, 1, 7), (3, 4, 2, 7));
        Game.Hand(1, 10000);   // Spotlight: 2 damage to an enemy, cost 1
        // The target is player 1's own unit. Stamina is still 1 at this point, so only the
        // enemy-only target rule can refuse this play.
        Game.Main.RPC_PlayCard(Game.P1, new[] { new GridPositionFusion(new GridPosition(3, 3)) }, 0);   // own unit
        Game.Me.SetCurrentStamina(0);
        // The enemy target is valid, but stamina 0 is below the card's cost of 1.
        Game.Main.RPC_PlayCard(Game.P1, new[] { new GridPositionFusion(new GridPosition(3, 4)) }, 0);   // no stamina
        Game.Bob.PlayerHand.Set(0, 10000);
        Game.Bob.SetCurrentStamina(3);
        // Bob gets the card and enough stamina, so only the turn rule can refuse him. The first
        // wait lets his hand sync before he sends the play.
        Game.Do("wait 0.1", "remote Bob rpc RPC_PlayCard me 3,3 0");   // Bob (his hand synced), out of turn
        Game.Do("wait 3");
        // Both units keep health 3, so none of the three plays dealt its 2 damage. The lines after
        // it show that no card left a hand and no stamina was spent.
        Assert.Equal((3, 3), (Game.Unit(3, 3).CurrentHealth, Game.Unit(3, 4).CurrentHealth));
        Assert.Equal((0, 10000, 3), (Game.Me.CurrentStamina, Game.Me.PlayerHand[0], Game.Bob.CurrentStamina));
        // Stamina is still 0, so spawning character 7 directly is refused as well.
        Game.Main.RPC_SpawnUnit(new GridPositionFusion(new GridPosition(6, 6)), Game.P1, 7);   // a unit costs its card's stamina
        Assert.Null(Game.Unit(6, 6));
    }

    [Fact]
    public void DeepSelectionSearch_ACardIsPickedOnlyWhenAllItsTargetsCanBeFilled()
    {
        Game.StartMatch();
        Game.Board((3, 3, 1, 7));
        Game.Hand(5, 10012);   // SWAP needs two characters
        // With one unit on the board, the second character can't be filled, so the card is not
        // picked and stays at y 0.
        Game.Click("HandSlot_0/ActionCard(Clone)");
        Assert.Equal(0f, Engine.Find("HandSlot_0/ActionCard(Clone)").transform.position.y);
        // Because the card was not picked, this click selects the unit and shows the unit's own
        // highlights instead.
        Game.Click("Cell_3_3");   // so the click selects the unit instead
        Assert.Contains("Cell_3_2: material Ally", Game.Screen());

        Game.Board((3, 3, 1, 7), (6, 6, 2, 7));
        // The right click clears the earlier selection before the card is tried again.
        Game.Do("mouse right");
        Game.Click("HandSlot_0/ActionCard(Clone)");
        // With an ally and an enemy both on the board, every target can be filled, so the card is
        // picked, raised and its candidates highlighted.
        Assert.Equal(100f, Engine.Find("HandSlot_0/ActionCard(Clone)").transform.position.y);   // picked: raised
        string screen = Game.Screen();
        Assert.Contains("Cell_3_3: material Ally", screen);
        Assert.Contains("Cell_6_6: material Enemy", screen);
    }
}

public class ActionRuleTests
{
    [Fact]
    public void Movement_GoesAroundWalls_WithinItsRange()
    {
        Game.StartMatch();
        Game.Board((0, 0, 1, 7));   // Basic Dancer: movement range 3
        // Walls at 1,0 and 1,1 block both straight routes east from the corner.
        Game.Main.SpawnWall(new GridPosition(1, 0));
        Game.Main.SpawnWall(new GridPosition(1, 1));
        // The short wait lets the spawned walls register before the unit is selected.
        Game.Do("wait 0.1");
        Game.Click("Cell_0_0");
        string screen = Game.Screen();
        // Worked: 0,0 to 0,1 to 0,2 to 1,2 is 3 steps, within range 3.
        Assert.Contains("Cell_1_2: material Ally", screen);      // around the walls in 3 steps
        // Cell 2,0 is 2 away in a straight line, but the walls make the route 6 steps, so it is
        // not offered.
        Assert.DoesNotContain("Cell_2_0:", screen);              // 2 away in a line, 6 steps around
        Assert.DoesNotContain("Cell_1_0:", screen);
        WelbevexCharacterController dancer = Game.Unit(0, 0);
        // The same out-of-range move sent straight to the server is refused too, so the unit stays
        // on 0,0.
        Game.Main.RPC_WelbevexAction(dancer.Object, new[] { new GridPositionFusion(new GridPosition(2, 0)) }, Game.P1, new WelbevexActionNetworkStruct(ActionKeys.MOVEMENT));
        Assert.Equal(dancer, Game.Unit(0, 0));
        // Two right clicks clear the selection before the legal move is made by clicking.
        Game.Do("mouse right", "mouse right");
        Game.Click("Cell_0_0", "Cell_1_2");
        Game.Do("wait 2");
        Assert.Equal(dancer, Game.Unit(1, 2));
    }

    [Fact]
    public void Attacks_ReachExactlyTheirRange_RangedAtThree_MeleeNotDiagonal()
    {
        Game.StartMatch();
        Game.Board((0, 0, 1, 501), (0, 3, 2, 7), (5, 5, 1, 7), (6, 6, 2, 7));
        // Selecting the pilot and then clicking an enemy exactly 3 cells away is the attack.
        Game.Click("Cell_0_0", "Cell_0_3");   // Drone Pilot, range 3
        Game.Do("wait 3");
        Assert.Equal(2, Game.Unit(0, 3).CurrentHealth);
        // The projectile ends parked at -200 on every axis once it has hit.
        Assert.Equal(new Vector3(-200, -200, -200), UnityEngine.Object.FindObjectOfType<Projectile>().transform.position);   // flew, hit, parked
        WelbevexCharacterController dancer = Game.Unit(5, 5);
        // 5,5 to 6,6 is diagonal, so the melee attack sent directly is refused.
        Game.Main.RPC_WelbevexAction(dancer.Object, new[] { new GridPositionFusion(new GridPosition(6, 6)) }, Game.P1, new WelbevexActionNetworkStruct(ActionKeys.ATTACK));
        // Worked: player stamina 3, minus 1 for the drone shot, is 2, so the refused attack cost
        // nothing.
        Assert.Equal((3, 2), (Game.Unit(6, 6).CurrentHealth, Game.Me.CurrentStamina));
    }

    [Fact]
    public void SecondWind_ClickingTheUnitItselfHealsTwo_ForTwoStamina()
    {
        Game.StartMatch();
        Game.Board((2, 2, 1, 9));   // Expert Dancer, 5 health
        Game.Unit(2, 2).Damage(3);
        Game.Click("Cell_2_2", "Cell_2_2");
        Game.Do("wait 3");
        // Worked: 5 minus 3 damage leaves 2, and the heal of 2 brings it to 4. Player stamina goes
        // from 3 to 1, and the unit's own stamina ends at 0.
        Assert.Equal((4, 0, 1), (Game.Unit(2, 2).CurrentHealth, Game.Unit(2, 2).CurrentStamina, Game.Me.CurrentStamina));
    }
}

public class BuffRuleTests
{
    [Fact]
    public void ClassBuffs_CountTheOwnersUnitsOfTheClass_AtItsTurnEnd()
    {
        Game.StartMatch();
        // Player 1 has two dancers (7), three of character 13 and four drone pilots (501). Bob has
        // one dancer at 4,7.
        Game.Board((0, 0, 1, 7), (0, 1, 1, 7), (7, 0, 1, 13), (7, 1, 1, 13), (7, 2, 1, 13),
            (3, 0, 1, 501), (3, 1, 1, 501), (3, 2, 1, 501), (3, 3, 1, 501), (4, 7, 2, 7));
        // Before the turn ends, no class buff has been applied yet.
        Assert.Equal((1, 1), (Game.Unit(0, 0).AttackDamage, Game.Unit(0, 0).AttackRange));
        Game.Click("EndTurnButton");
        Assert.Equal((2, 1), (Game.Unit(0, 0).AttackDamage, Game.Unit(0, 0).AttackRange));   // 2 dancers (Bob's is not counted): +1 damage
        Assert.Equal((2, 2), (Game.Unit(7, 2).AttackDamage, Game.Unit(7, 2).AttackRange));   // 3 paparazzi: and +1 range
        // Worked from the pilot's base of 1 damage and range 3: four pilots give 1 + 2 = 3 damage
        // and 3 + 1 = 4 range.
        Assert.Equal((3, 4), (Game.Unit(3, 3).AttackDamage, Game.Unit(3, 3).AttackRange));   // 4 drone pilots: and +1 damage more
        Assert.Equal((1, 1), (Game.Unit(4, 7).AttackDamage, Game.Unit(4, 7).AttackRange));   // Bob's lone dancer
    }

    [Fact]
    public void Aura_UntargetableAtExactlyItsRange_FollowsAlliesWalkingOutAndIn()
    {
        Game.StartMatch();
        Game.Board((4, 5, 1, 7), (5, 5, 1, 7), (4, 4, 1, 16));   // Mukbang's aura: range 1
        // 4,5 is exactly 1 from the aura owner at 4,4, so it counts as within range 1.
        Assert.True(Game.Unit(4, 5).Untargetable);
        Assert.False(Game.Unit(5, 5).Untargetable);   // diagonal: 1.41 away
        Game.Click("Cell_4_5", "Cell_3_6");
        Game.Do("wait 2");
        // After moving to 3,6, the unit is out of range and loses the effect.
        Assert.False(Game.Unit(3, 6).Untargetable);
        Game.Click("Cell_5_5", "Cell_5_4");   // and one walking into range gets it
        Game.Do("wait 2");
        // 5,4 is exactly 1 from 4,4, so the unit that walked there gains the effect.
        Assert.True(Game.Unit(5, 4).Untargetable);
        Game.Main.SpawnCharacter(new GridPosition(4, 6), (PlayerRef)1, 7);
        Game.Click("EndTurnButton");
        Game.Do("remote Bob rpc RPC_WelbevexAction 4,6 4,5 me MOVEMENT", "wait 2");
        // The unit that moved in Bob's turn reaches 4,5, at distance 1, yet stays targetable.
        Assert.False(Game.Unit(4, 5).Untargetable);   // an enemy walking in does not get it
        // The 10 damage is meant to kill the aura owner before the last ally move.
        Game.Unit(4, 4).Damage(10);
        Game.Do("remote Bob endturn", "wait 5");
        Game.Click("Cell_3_6", "Cell_3_4");
        Game.Do("wait 2");
        // 3,4 is at distance 1, but with the owner dead no aura is applied.
        Assert.False(Game.Unit(3, 4).Untargetable);   // nor an ally, once the owner is dead
    }

    [Fact]
    public void Cpr_BringsTheAllyBackOnItsCellOnce()
    {
        Game.StartMatch();
        Game.Board((3, 3, 1, 8));
        Game.Hand(5, 10011);
        // The card goes onto the ally at 3,3 and costs nothing from the hand beyond this one play.
        Game.Click("HandSlot_0/ActionCard(Clone)", "Cell_3_3");
        Game.Do("wait 3");
        WelbevexCharacterController first = Game.Unit(3, 3);
        first.Damage(10);
        Game.Do("wait 5");
        WelbevexCharacterController second = Game.Unit(3, 3);
        // A new unit object stands on the same cell after the first death.
        Assert.NotEqual(first, second);
        // The revived unit keeps its character and owner and comes back with 4 health.
        Assert.Equal((8, 1, 4), (second.CharacterId, second.Faction, second.CurrentHealth));
        second.Damage(10);
        Game.Do("wait 5");
        Assert.Null(Game.Unit(3, 3));
        // The second death removes it for good, so the card works only once.
        Assert.Empty(Game.Units());
    }

    [Fact]
    public void PaparazziEntry_WeakensTheEnemyNextToIt_UntilItsOwnersNextTurnEnds()
    {
        Game.StartMatch();
        Game.Board((3, 3, 2, 9));   // Bob's Expert Dancer: 2 damage
        Game.Hand(5, 14);           // Advanced Paparazzi: -2
        Game.Click("HandSlot_0/UnitCard(Clone)", "Cell_3_2", "Cell_3_3");
        Game.Do("wait 3");
        // Worked: the dancer's 2 damage minus 2 gives 0.
        Assert.Equal((14, 0), (Game.Unit(3, 2).CharacterId, Game.Unit(3, 3).AttackDamage));
        Game.Click("EndTurnButton");
        // The weakening still holds during Bob's turn.
        Assert.Equal(0, Game.Unit(3, 3).AttackDamage);
        Game.Do("remote Bob endturn");
        // Once Bob ends his turn, the dancer's damage is back to 2.
        Assert.Equal(2, Game.Unit(3, 3).AttackDamage);
        Game.Hand(5, 13);
        // With no enemy next to 0,0, the unit is placed without that second pick.
        Game.Click("HandSlot_0/UnitCard(Clone)", "Cell_0_0");   // no enemy next to it: the enemy pick is optional
        Game.Do("wait 3");
        Assert.Equal(13, Game.Unit(0, 0).CharacterId);
    }

    [Fact]
    public void Blocks_ServerRefusesABlockedMoveAndABlockedPlayersCard_UntilRemoved()
    {
        Game.StartMatch();
        Game.Board((2, 2, 1, 7));
        Game.Hand(3, 10007);
        // Buff 2002 goes on the unit at 2,2 and buff 3004 on player 1. Both are blocks.
        Game.Main.RPC_ApplyBuffToUnit(Game.P1, null, new GridPositionFusion(new GridPosition(2, 2)), 2002);
        Game.Main.RPC_ApplyBuffToPlayer(Game.P1, null, Game.P1, 3004);
        Game.Main.RPC_WelbevexAction(Game.Unit(2, 2).Object, new[] { new GridPositionFusion(new GridPosition(2, 3)) }, Game.P1, new WelbevexActionNetworkStruct(ActionKeys.MOVEMENT));
        Game.Main.RPC_PlayCard(Game.P1, new GridPositionFusion[0], 0);
        Game.Do("wait 2");
        Assert.NotNull(Game.Unit(2, 2));
        // The unit did not move off 2,2, and both stamina and the card in slot 0 are unchanged, so
        // both actions were refused.
        Assert.Equal((3, 10007), (Game.Me.CurrentStamina, Game.Me.PlayerHand[0]));
        Game.Main.RPC_RemoveAllBuffsFromPlayer(Game.P1, null, Game.P1);   // lifts the player's block
        Game.Main.RPC_PlayCard(Game.P1, new GridPositionFusion[0], 0);
        // With the player's block removed, the same card resolves: 3 + 1 = 4.
        Assert.Equal(4, Game.Me.CurrentStamina);
    }

    [Fact]
    public void PlayerCounter_DiscardsTheNextCardWithoutEffect_ThenEnds()
    {
        Game.StartMatch();
        Game.Hand(3, 10007, 10007);   // Curry Rice: +1 stamina, cost 0
        Game.Main.RPC_ApplyBuffToPlayer(Game.P1, null, Game.P1, 3005);
        Game.Click("HandSlot_0/ActionCard(Clone)");
        Game.Do("wait 2");
        // The first card leaves the hand, but stamina stays at 3, so it had no effect.
        Assert.Equal((3, 0), (Game.Me.CurrentStamina, Game.Me.PlayerHand[0]));
        // The counter buff is used up by that single card.
        Assert.Empty(Game.Me.FindBuffPrimitive(3005));
        Game.Click("HandSlot_1/ActionCard(Clone)");
        Game.Do("wait 2");
        // The second card resolves normally: 3 + 1 = 4.
        Assert.Equal(4, Game.Me.CurrentStamina);
    }

    [Fact]
    public void ReplenishStaminaModifier_GivesOneMoreStaminaAtEachTurnStart()
    {
        Game.StartMatch();
        Game.Main.RPC_ApplyBuffToPlayer(Game.P1, null, Game.P1, 3006);
        for (int turn = 0; turn < 2; turn++)
        {
            Game.Click("EndTurnButton");
            Game.Do("remote Bob endturn");
            // Each turn start gives 1 more than the maximum, checked in two cycles so the modifier
            // is shown to stay.
            Assert.Equal(Game.Me.MaxStamina + 1, Game.Me.CurrentStamina);
        }
    }
}

public class HudRuleTests
{
    [Fact]
    public void Toasts_QueueAndShowOneAfterAnother()
    {
        Game.StartMatch();
        // The turn's own toast has to finish first, or it would sit ahead of the two queued ones.
        Game.Do("wait 2");   // the turn's own toast ends
        Game.Main.RPC_InformationToastRelay("first", 1f);
        Game.Main.RPC_InformationToastRelay("second", 1f);
        Game.Do("wait 0.1");
        // After 0.1 seconds only the first toast shows. The second waits behind it.
        Assert.Contains("ToastText: \"Toast:\\nfirst\"", Game.Screen());
        Game.Do("wait 1");
        Assert.Contains("ToastText: \"Toast:\\nsecond\"", Game.Screen());
        Game.Do("wait 1");
        // Each toast lasts its 1 second, so after both the queue is empty.
        Assert.DoesNotContain("ToastText", Game.Screen());
    }

    [Fact]
    public void Hand_ShownInItsOrder_PlayingACardClosesTheGap()
    {
        Game.StartMatch();
        Game.Hand(3, 10007, 10005, 10002);
        // Each slot's entry is its place in the shown order.
        Game.Me.PlayerCardHandPositions.Set(0, 2);   // slot 0 shows third, slots 1 and 2 before it
        Game.Me.PlayerCardHandPositions.Set(1, 0);
        Game.Me.PlayerCardHandPositions.Set(2, 1);
        Game.Me.PlayerCardHandPositions.Set(3, 3);
        // Filling slot 3 changes the hand, and that change redraws the cards in the new order.
        Game.Me.PlayerHand.Set(3, 10007);            // the hand change shows the new order
        Game.Do("wait 0.1");
        // X reads a slot's card x position, which steps 100 per shown place.
        float X(int slot) => Engine.Find($"HandSlot_{slot}/ActionCard(Clone)").transform.position.x;
        // Worked: places 2, 0, 1, 3 times 100 give 200, 0, 100, 300.
        Assert.Equal((200f, 0f, 100f, 300f), (X(0), X(1), X(2), X(3)));
        Game.Click("HandSlot_1/ActionCard(Clone)");   // Sleight of Hand, shown first: draws two
        Game.Do("wait 2");
        // The remaining cards close the gap: slot 2 moves to 0, slot 0 to 1 and slot 3 to 2. The
        // two drawn cards take places 3 and 4, and -1 marks an empty slot.
        Assert.Equal(new[] { 1, 3, 0, 2, 4, -1, -1 }, Game.Me.PlayerCardHandPositions.ToArray());
        Assert.Equal((100f, 0f, 200f), (X(0), X(2), X(3)));
    }

    [Fact]
    public void HandCards_GreenlitWhenPlayable_RaisedOnHover()
    {
        Game.StartMatch();
        // Stamina 1 covers the cost-0 card but not the cost-3 one.
        Game.Hand(1, 10007, 9);   // Curry Rice costs 0, the Expert Dancer 3
        Game.Do("mouse right", "wait 0.1");
        string screen = Game.Screen();
        Assert.Contains("CardGreenlight: color RGBA(0.000, 1.000, 0.000, 1.000)", screen);
        // The screen text from the Expert Dancer's name onward has no green, which ties the one
        // greenlight to Curry Rice.
        Assert.DoesNotContain("CardGreenlight: color RGBA(0.000, 1.000, 0.000, 1.000)", screen.Substring(screen.IndexOf("CardName: \"Expert Dancer\"")));
        Game.Do("hover HandSlot_1/UnitCard(Clone)");
        // Only the hovered card rises, to y 10. The other stays at 0.
        Assert.Equal((0f, 10f), (Engine.Find("HandSlot_0/ActionCard(Clone)").transform.position.y, Engine.Find("HandSlot_1/UnitCard(Clone)").transform.position.y));
    }

    [Fact]
    public void EndTurnButton_GreenOnceNothingIsLeftToDo()
    {
        Game.StartMatch();
        // Player 1 has no units, an empty hand and 3 stamina, so nothing is left to do.
        Game.Board((5, 5, 2, 7));
        Game.Hand(3);
        Game.Do("mouse right", "wait 0.1");   // a right click redraws the highlights and counts
        Assert.Contains("EndTurnButton: color RGBA(0.000, 1.000, 0.000, 1.000)", Game.Screen());
    }
}

public class ConsoleRuleTests
{
    [Fact]
    public void ARefusedCommandRunsOnce()
    {
        Game.Start("testingStaging");
        // The first SPAWN puts character 7 on cell 4,1.
        Game.Do("wait 0.1", "key y", "type ConsoleInput SPAWN 4 1 7", "key return", "wait 1");
        var log = new System.IO.StringWriter();
        Engine.LogOutput = log;
        // The second SPAWN aims at the same cell. The log was swapped in just before it, so only
        // its messages are counted.
        Game.Do("key y", "type ConsoleInput SPAWN 4 1 8", "key return", "wait 1");
        // The occupied-cell refusal appears on exactly one line, so the refused command ran once.
        Assert.Single(log.ToString().Split('\n'), l => l.Contains("occupied gridPosition"));
    }
}

public class CameraRuleTests
{
    [Fact]
    public void TestingCamera_PlacedOverTheGrid_WMovesItAlongItsView()
    {
        Game.Start("testingStaging");
        Game.Do("wait 0.1");
        Transform camera = Camera.main.transform;
        // The staging camera starts at 7, 10, -3, above the grid.
        Assert.Equal(new Vector3(7, 10, -3), camera.position);
        Game.Do("key w");   // one fixed step at speed 1 along the 45-degree view
        // Worked: a step of 0.02 along the 45-degree view splits as 0.02 × √0.5, about 0.0141,
        // down on y and the same forward on z.
        Assert.Equal(new Vector3(7, 10 - 0.02f * Mathf.Sqrt(0.5f), -3 + 0.02f * Mathf.Sqrt(0.5f)), camera.position);
    }
}
