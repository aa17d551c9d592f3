/// <summary>
/// Shared cell size, camera height, floor level and button label strings.
/// </summary>
public class GridMakerConstants {
    public const int cellSize = 2;
    public const int cameraControllerHeight = 10;
    public const float floorLevel = 1.5f;
    public const string save = "SAVE", publish = "PUBLISH", edit = "EDIT";
}
