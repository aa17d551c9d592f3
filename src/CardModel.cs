using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One card's data, looked up by card id. For a unit card the card id is also the character id, and
/// its stat blocks set up the spawned character. A stat block with id 0 means the card has none.
/// </summary>
public class CardModel
{
    public class AttackData
    {
        public int AttackId { get; private set; }
        public int AttackPower { get; private set; }
        public int AttackRange { get; private set; }
        public AttackData(int attackId, int attackPower, int attackRange) { AttackId = attackId; AttackPower = attackPower; AttackRange = attackRange; }
    }
    public class HealthData
    {
        public int HealthId { get; private set; }
        public int MaxHealth { get; private set; }
        public HealthData(int healthId, int maxHealth) { HealthId = healthId; MaxHealth = maxHealth; }
    }
    public class MovementData
    {
        public int MovementId { get; private set; }
        public int MovementRange { get; private set; }
        public MovementData(int movementId, int movementRange) { MovementId = movementId; MovementRange = movementRange; }
    }
    public class SpecialData
    {
        public int SpecialId { get; private set; }
        public SpecialData(int specialId) { SpecialId = specialId; }
    }
    public class AuraData
    {
        public int AuraId { get; private set; }
        public AuraData(int auraId) { AuraId = auraId; }
    }
    public class EntryData
    {
        public int EntryId { get; private set; }
        public EntryData(int entryId) { EntryId = entryId; }
    }
    public class EncoreData
    {
        public int EncoreId { get; private set; }
        public EncoreData(int encoreId) { EncoreId = encoreId; }
    }

    // Class names shared by units, so class buffs count the allies of one class.
    private const string DANCER = "Dancer";
    private const string PAPARAZZI = "Paparazzi";
    private const string DRONE_PILOT = "Drone Pilot";
    private const string MUKBANG = "Mukbang";
    private const string ACTION = "Action";

    // Stat ids: movement 1 walk; attack 1 melee, 2 ranged; special 1 second wind; aura 1 untargetable
    // allies; entry 1 default, 2 apply a buff.
    private static readonly Dictionary<int, CardModel> cards = new()
    {
        [7]     = Unit("Basic Dancer",      DANCER,      1, typeof(Card_DancerBasic),       3, 3, 1, 1, 1, 0, 0, 1, ""),
        [8]     = Unit("Advanced Dancer",   DANCER,      2, typeof(Card_DancerAdvanced),    4, 3, 1, 2, 1, 0, 0, 1, ""),
        [9]     = Unit("Expert Dancer",     DANCER,      3, typeof(Card_DancerExpert),      5, 3, 1, 2, 1, 1, 0, 1, "Second Wind: heals itself 2."),
        [13]    = Unit("Basic Paparazzi",   PAPARAZZI,   1, typeof(Card_PaparazziBasic),    3, 2, 1, 1, 1, 0, 0, 2, "Entry: an enemy next to it deals 1 less damage for a turn."),
        [14]    = Unit("Advanced Paparazzi", PAPARAZZI,  2, typeof(Card_PaparazziAdvanced), 4, 2, 1, 1, 1, 0, 0, 2, "Entry: an enemy next to it deals 2 less damage for a turn."),
        [15]    = Unit("Expert Paparazzi",  PAPARAZZI,   3, typeof(Card_PaparazziExpert),   5, 2, 1, 2, 1, 0, 0, 2, "Entry: an enemy next to it deals 3 less damage for a turn."),
        [16]    = Unit("Mukbang",           MUKBANG,     2, null,                           6, 1, 1, 1, 1, 0, 1, 1, "Aura: allies next to it cannot be targeted."),
        [501]   = Unit("Drone Pilot",       DRONE_PILOT, 3, typeof(Card_DronePilot),        3, 2, 2, 1, 3, 0, 0, 1, "Attacks from range 3."),

        [10000] = ActionCard("Spotlight",       1, typeof(Card_Spotlight),     "", "Deals 2 damage to an enemy."),
        [10001] = ActionCard("Coffee",          3, typeof(Card_Coffee),        "AssetBundles/prefabs/coffee", "Heals every ally 3."),
        [10002] = ActionCard("Dim Sum",         1, typeof(Card_DimSum),        "AssetBundles/prefabs/dimsum", "Heals an ally 3."),
        [10004] = ActionCard("Durian",          1, typeof(Card_Durian),        "", "Heals an ally 5."),
        [10005] = ActionCard("Sleight of Hand", 1, typeof(Card_SleightOfHand), "", "Draws two cards."),
        [10007] = ActionCard("Curry Rice",      0, typeof(Card_CurryRice),     "", "Gives 1 stamina."),
        [10011] = ActionCard("CPR",             2, typeof(Card_CPR),           "", "When the ally dies, it comes back on its cell."),
        [10012] = ActionCard("SWAP",            1, typeof(Card_SWAP),          "", "Swaps the cells of two characters."),
    };

    public string Name { get; private set; }
    public string ClassName { get; private set; }
    public int StaminaCost { get; private set; }
    public CardType Type { get; private set; }
    public string SpecialDescription { get; private set; }
    /// <summary>
    /// StreamingAssets-relative bundle: a unit's animation overrides, an action's effect prefab.
    /// "" means none.
    /// </summary>
    public string AnimationAssetBundle { get; private set; }
    /// <summary>
    /// The ICardAction class that plays this card; null for a unit that is never in a deck.
    /// </summary>
    public Type CardAction { get; private set; }

    public AttackData AttackStats { get; private set; }
    public HealthData HealthStats { get; private set; }
    public MovementData MovementStats { get; private set; }
    public SpecialData SpecialStats { get; private set; }
    public AuraData AuraStats { get; private set; }
    public EntryData EntryStats { get; private set; }
    public EncoreData EncoreStats { get; private set; }

    /// <summary>
    /// Returns null, and logs, for an unknown id.
    /// </summary>
    public static CardModel GetCardData(int id)
    {
        if (cards.TryGetValue(id, out CardModel card)) return card;

        Debug.LogError($"No card data for card id {id}");
        return null;
    }

    private static CardModel Unit(string name, string className, int cost, Type cardAction, int maxHealth,
        int movementRange, int attackId, int attackPower, int attackRange, int specialId, int auraId, int entryId,
        string description)
    {
        return new CardModel
        {
            Name = name, ClassName = className, StaminaCost = cost, Type = CardType.Unit,
            SpecialDescription = description, AnimationAssetBundle = "", CardAction = cardAction,
            AttackStats = new AttackData(attackId, attackPower, attackRange),
            HealthStats = new HealthData(1, maxHealth),
            MovementStats = new MovementData(1, movementRange),
            SpecialStats = new SpecialData(specialId),
            AuraStats = new AuraData(auraId),
            EntryStats = new EntryData(entryId),
            EncoreStats = new EncoreData(0)
        };
    }

    private static CardModel ActionCard(string name, int cost, Type cardAction, string bundle, string description)
    {
        return new CardModel
        {
            Name = name, ClassName = ACTION, StaminaCost = cost, Type = CardType.Action,
            SpecialDescription = description, AnimationAssetBundle = bundle, CardAction = cardAction,
            AttackStats = new AttackData(0, 0, 0),
            HealthStats = new HealthData(0, 0),
            MovementStats = new MovementData(0, 0),
            SpecialStats = new SpecialData(0),
            AuraStats = new AuraData(0),
            EntryStats = new EntryData(0),
            EncoreStats = new EncoreData(0)
        };
    }
}
