// Tests for the game scene: a match as the host plays it, driven by typed commands.
using System.Linq;
using Fusion;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a two-player match with Game.StartMatch, or starts the testing scene, then
/// drives it with typed commands and checks both live controllers and lines of the screen dump.
/// Game.Do tries the host's own commands before the engine's. State is read from Game.Main,
/// Game.Me, Game.Bob and the units PathfindingController finds on the grid. Players are compared by
/// RawEncoded, where Alice is 1 and Bob is 2. Waits such as "wait 3" come after spawns and turn
/// changes, before anything is asserted.
/// </summary>
public class GameTests
{
    [Fact]
    public void SetUp_PlayersOnTheirCells_ReadyCheck_BenchWarmerRound()
    {
        // With bobReady false, Bob has joined but is not ready, so no bench unit has been placed
        // yet.
        Game.StartMatch(bobReady: false);
        Assert.Empty(Game.Units());   // Bob is not ready: the game waits
        GridPosition[] reserved = GridGameplayController.Instance.GetReservedPlayerPositions;
        // The first two reserved cells hold the two players in player order: index 0 holds player
        // 1 and index 1 holds player 2.
        Assert.Equal(reserved.Take(2), PathfindingController.Instance.FindAllPlayersPrimitive());
        Assert.Equal(new[] { 1, 2 }, reserved.Take(2).Select(p => PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(p).FusionGameplayPlayerController.PlayerRef.RawEncoded));

        Game.Do("remote Bob ready");   // player 1's bench turn ends at once with a random bench unit
        // Bob sends two picks, but only one is placed: the faction check below finds one unit per
        // faction, and 501 sits at 6,6.
        Game.Do("remote Bob rpc RPC_PlayInitialUnit me 6,6 501", "remote Bob rpc RPC_PlayInitialUnit me 5,5 7");   // Bob picks his, once
        // This is sent straight to the server for player 1 during Bob's bench turn. The
        // one-unit-per-faction check below requires that it places nothing.
        Game.Main.RPC_PlayInitialUnit(Game.P1, new[] { new GridPositionFusion(new GridPosition(0, 0)) }, 7);   // not player 1's turn
        Game.Do("remote Bob endturn", "wait 3");
        WelbevexCharacterController[] units = Game.Units();
        Assert.Equal(new[] { 1, 2 }, units.Select(u => u.Faction).OrderBy(f => f));
        Assert.Equal(501, Game.Unit(6, 6).CharacterId);
        // Player 1's unit is picked at random, so the check only requires membership in
        // PREGAME_UNIT_IDS.
        Assert.All(units, u => Assert.Contains(u.CharacterId, StaticGameProperties.PREGAME_UNIT_IDS));
        Assert.Equal(1, Game.Main.CurrentTurnCycle);
        string screen = Game.Screen();
        // Names on the screen carry the [Player:N] prefix before the typed name.
        Assert.Contains("PlayerName: \"[Player:1]Alice\"", screen);
        Assert.Contains("PlayerName: \"[Player:2]Bob\"", screen);
    }

    [Fact]
    public void EndTurnButton_PassesTheTurn_StaminaAndDrawsFollowTheRules()
    {
        Game.StartMatch();
        // Alice's first card turn starts with 3 of 3 stamina and 4 cards in hand.
        Assert.Equal((3, 3, 4), (Game.Me.CurrentStamina, Game.Me.MaxStamina, Game.Me.PlayerHand.Count(id => id != 0)));
        Game.Click("EndTurnButton");
        Assert.Equal(2, Game.Main.CurrentPlayerTurn.RawEncoded);
        Assert.Equal((3, 4), (Game.Bob.CurrentStamina, Game.Bob.PlayerHand.Count(id => id != 0)));
        Game.Do("remote Bob endturn");
        // Bob's end turn returns play to player 1 and opens cycle 2. Max stamina rises from 3 to
        // 4, current stamina refills to 4, and the hand draws one card (4 to 5).
        Assert.Equal((1, 2), (Game.Main.CurrentPlayerTurn.RawEncoded, Game.Main.CurrentTurnCycle));
        Assert.Equal((4, 4, 5), (Game.Me.CurrentStamina, Game.Me.MaxStamina, Game.Me.PlayerHand.Count(id => id != 0)));
    }

    [Fact]
    public void Hud_ShowsTurnTimerStaminaHandPlayersToast_TabHidesIt()
    {
        Game.StartMatch();
        string screen = Game.Screen();
        // Expected card names come from the live hand, so the check holds whichever four cards
        // were dealt.
        string[] hand = Game.Me.PlayerHand.Where(id => id != 0).Select(id => $"CardName: \"{CardModel.GetCardData(id).Name}\"").ToArray();
        Assert.Equal(4, hand.Length);
        foreach (string line in hand.Concat(new[] { "CurrentPlayerText: \"YOU!\"", "StaminaText: \"3\"",
            "PlayerHandCount: \"4\"", "PlayerDeckCount: \"11\"", "ToastText: \"Toast:\\nITS YOUR TURN!\"", "EndTurnButton: color RGBA(1.000, 0.922, 0.016, 1.000)", "UnitHealth: \"3\"" }))
            Assert.Contains(line, screen);
        Assert.Matches("TurnTimerText: \"5[0-9] seconds\"", screen);
        Game.Click("EndTurnButton");
        screen = Game.Screen();
        Assert.Contains("CurrentPlayerText: \"Bob\"", screen);
        // Once the turn has passed to Bob, the end-turn button turns grey.
        Assert.Contains("EndTurnButton: color RGBA(0.500, 0.500, 0.500, 1.000)", screen);
        // Tab hides the HUD, and a second Tab shows it again.
        Game.Do("key tab");
        Assert.DoesNotContain("CurrentPlayerText", Game.Screen());
        Game.Do("key tab");
        Assert.Contains("CurrentPlayerText", Game.Screen());
    }

    [Fact]
    public void Camera_PlacedOverTheGrid_RightDragPansWithinLimits()
    {
        Game.StartMatch();
        Transform camera = Camera.main.transform;
        Assert.Equal(new Vector3(7, 10, -3), camera.position);   // centred on the 8 x 8 grid, looking down at 45 degrees
        Game.Do("drag 10 0");   // right-drag: 10 px at 4 units/px/s over 0.02 s frames
        // With the 0.8 units from the drag above, x goes from 7 to 6.2.
        Assert.Equal(6.2f, camera.position.x, 3);
        Game.Do("drag 1000 -1000");
        // A large drag stops at the pan limits, x = 0.6 and z = 3.4. Both are rounded to three
        // decimals before they are compared.
        Assert.Equal((0.6f, -3f + 6.4f), (Mathf.Round(camera.position.x * 1000) / 1000, Mathf.Round(camera.position.z * 1000) / 1000));
    }

    [Fact]
    public void HostConsole_SpawnsAUnit_UTogglesTheLog_LeaveShutsTheRunnerDown()
    {
        Game.StartMatch();
        Game.Board((0, 0, 1, 7));   // no random bench unit on the cell
        Game.Do("key y", "type ConsoleInput SPAWN 2 3 16", "key return", "wait 3");
        Assert.Equal("Mukbang", Game.Unit(2, 3).Name.Value);
        Game.Click("EndTurnButton");   // the console's unit belongs to no player: the turn still passes
        Assert.Equal(2, Game.Main.CurrentPlayerTurn.RawEncoded);
        // The log panel stays hidden until U is pressed.
        Assert.DoesNotContain("LogText", Game.Screen());
        Game.Do("key u");
        Assert.Contains("[Command] Spawning Unit (ID= 16 ) on pos 2, 3", Engine.Find("LogText").GetComponent<TMPro.TMP_Text>().text);
        Assert.Contains("LeaveButtonLabel: \"Return to menu\"", Game.Screen());
        Game.Click("LeaveButton");
        // After leaving, no NetworkRunner is left running.
        Assert.DoesNotContain(NetworkRunner.Instances, r => r.IsRunning);
    }

    [Fact]
    public void TestingScene_HostSessionLoadsTestingMain_SpawnPlacesUnits()
    {
        Game.Start("testingStaging");
        Game.Do("wait 0.1");
        Assert.Contains("scene testingMain", Game.Screen());
        Assert.True(NetworkRunner.Instances.Single().IsServer);
        Game.Do("key y", "type ConsoleInput SPAWN 4 1 7", "key return", "wait 3");
        // A unit spawned from the console in the testing scene has faction 101, not a player
        // number.
        Assert.Equal((7, 101), (Game.Unit(4, 1).CharacterId, Game.Unit(4, 1).Faction));
        Assert.Contains("UnitName: \"Basic Dancer\"", Game.Screen());
    }
}
