/// <summary>
/// What a map store write did; carried by MapCrud.
/// </summary>
public enum Action {
    ADD,
    UPDATE,
    DELETE
}
