/// <summary>
/// Holds current and maximum stamina, a replenish modifier, and setters for both values.
/// </summary>
public interface IStaminaSystem {
	int CurrentStamina { get; set; }
	int MaxStamina { get; set; }

	int ReplenishStaminaModifier { get; set; }
	
	void ReplenishStamina();
	void SetMaxStamina(int value);
	void SetCurrentStamina(int value);
}
