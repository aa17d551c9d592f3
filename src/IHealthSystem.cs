/*
 * Tracks current and maximum health, applies damage and healing, and raises events when health
 * changes and on death.
 */
using System;

public interface IHealthSystem {
	int CurrentHealth { get; set; }
	int CurrentMaxHealth { get; set; }

	void Damage(int DamageTaken);
	void Heal(int HealAmount);

	float GetHealthNormalized();
	float GetCurrentHealth();

	// Health Events
	public event EventHandler<HealthEventArgs> OnHealthChange;
	public event EventHandler<DeathEventArgs> OnHealthDeath;
}
