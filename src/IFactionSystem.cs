/// <summary>
/// Stores a faction as a plain integer, with no fixed set of values.
/// </summary>
public interface IFactionSystem {
	int Faction { get; set; }
}
