/// <summary>
/// Id 2005, from the CPR card. When its character dies, the same character is spawned again on
/// that cell for the same owner, and the buff ends.
/// </summary>
public class CPR : Secret
{
    protected override void OnHealthDeath(DeathEventArgs e)
    {
        // The dying character has already left the grid, so its cell is free.
        GridPosition cell = e.CharacterReference.GetGridPosition();
        int characterId = e.CharacterReference.CharacterId;

        RemoveBuff();
        MainGameplayController.Instance.SpawnCharacter(cell, e.Owner, characterId);
    }
}
