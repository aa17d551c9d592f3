/// <summary>
/// Exposes an aura both by id and as an object, with a presence check.
/// </summary>
public interface IAuraSystem {
	int CurrentAuraId { get; set; }
	Aura CurrentAura { get; set; }
	
	public bool HasAura();
}
