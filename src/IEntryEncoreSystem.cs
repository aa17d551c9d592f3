/// <summary>
/// Holds entry and encore ids and returns entry and encore action objects.
/// </summary>
public interface IEntryEncoreSystem {
	int EntryId { get; set; }
	int EncoreId { get; set; }
	
	IEntry GetEntryAction();
	IEncore GetEncoreAction();
}
