// The map editor (new map, resize, walls by clicking, clear, publish, save, edit, delete, list).
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests drive the grid editor scene, gridMaker, by clicking named cells, walls and buttons.
/// They check the objects the editor shows and the maps MongoMapApi holds. Cells and walls are
/// named Cell_x_y and Wall_x_y, and Shown reports whether such an object exists. Tests that restart
/// the editor pass the same data folder to both Game.Start calls so the published map carries over;
/// the others start in a fresh folder.
/// </summary>
public class MapTests
{
    static string NewDir() => Directory.CreateTempSubdirectory("game-test").FullName;

    static bool Shown(string name) => Engine.Find(name) != null;

    [Fact]
    public void PublishedMapSurvivesRestartAndLoadsForEditing()
    {
        string dir = NewDir();
        Game.Start("gridMaker", dir);
        // Clicking Cell_2_3 places a wall there before the map is published.
        Game.Do("type MapNameField Arena", "slide WidthSlider 6", "click Cell_2_3", "click PublishButton");
        Assert.Contains("Wall_2_3: material Wall", Game.Screen());
        // After the first publish, the button reads SAVE.
        Assert.Contains("PublishButtonText: \"SAVE\"", Game.Screen());

        Game.Start("gridMaker", dir);
        // After the restart, the map list shows Arena's tile with its size as width x height.
        Assert.Contains("MapTileName: \"Arena\"\nMapTileSize: \"6 x 4\"\n", Game.Screen());
        Game.Do("click EditButton");

        string screen = Game.Screen();
        Assert.Contains("MapNameField: input \"Arena\"", screen);
        Assert.Contains("WidthSlider: value 6", screen);
        Assert.Contains("Wall_2_3: material Wall", screen);
        // Cell_5_3 exists only because the loaded width of 6 was restored.
        Assert.True(Shown("Cell_5_3"));
    }

    [Fact]
    public void ClickingTogglesOneWallAndTheClearButton()
    {
        Game.Start("gridMaker");
        Game.Do("click NewMapButton", "click Cell_1_1", "click Cell_1_1");
        Assert.True(Shown("Wall_1_1"));
        // The second click on the cell adds no second wall; "#2" would name a duplicate object.
        Assert.False(Shown("Wall_1_1#2"));
        Assert.True(Shown("ClearButton"));

        // Clicking the wall itself removes it.
        Game.Do("click Wall_1_1");

        Assert.False(Shown("Wall_1_1"));
        Assert.Empty(GridMakerController.Instance.GetObstacles());
        // With no walls left, the clear button is hidden.
        Assert.False(Shown("ClearButton"));
    }

    [Fact]
    public void ResizeDropsWallsOutsideTheGrid()
    {
        Game.Start("gridMaker");
        Game.Do("click NewMapButton", "click Cell_3_1", "click Cell_1_3", "click Cell_1_1");

        // Width 3 keeps columns 0 to 2, so the wall at x 3 goes while the one at 1,3 stays.
        Game.Do("slide WidthSlider 3");
        Assert.False(Shown("Wall_3_1"));
        Assert.True(Shown("Wall_1_3"));
        // Height 3 then drops row 3, removing Wall_1_3 and the cells in that row.
        Game.Do("slide HeightSlider 3");

        Assert.False(Shown("Wall_1_3"));
        Assert.True(Shown("Wall_1_1"));
        Assert.False(Shown("Cell_2_3"));
        // Only the wall at 1,1 is left.
        Assert.Single(GridMakerController.Instance.GetObstacles());
    }

    [Fact]
    public void ClearRemovesWallsKeepsNameAndSize()
    {
        Game.Start("gridMaker");
        Game.Do("click NewMapButton", "type MapNameField Moat", "slide WidthSlider 5", "click Cell_1_1", "click Cell_4_2");

        Game.Do("click ClearButton");

        Assert.False(Shown("Wall_1_1"));
        Assert.False(Shown("Wall_4_2"));
        // The width of 5 survives the clear, since column 4 still has cells.
        Assert.True(Shown("Cell_4_3"));
        Assert.Contains("MapNameField: input \"Moat\"", Game.Screen());
    }

    [Fact]
    public void SaveUpdatesInPlaceAndNewMapPublishesAnother()
    {
        Game.Start("gridMaker");
        // A second publish of the open map saves it, so the store still holds one Arena with one
        // obstacle.
        Game.Do("type MapNameField Arena", "slide WidthSlider 6", "click PublishButton", "click Cell_0_0", "click PublishButton");
        Map arena = MongoMapApi.Instance.GetMaps().Single();
        Assert.Equal((6, 1), (arena.Width.Value, arena.ObstaclePositions.Count));

        Game.Do("click NewMapButton", "type MapNameField Bay", "click PublishButton");

        // A new map is published as a second entry, not over Arena.
        Assert.Equal(new[] { "Arena", "Bay" }, MongoMapApi.Instance.GetMaps().Select(m => m.MapName));
        Assert.Contains("MapTileName: \"Bay\"\nMapTileSize: \"4 x 4\"\n", Game.Screen());
    }

    [Fact]
    public void TileSaveWritesTheEditedGrid()
    {
        Game.Start("gridMaker");
        Game.Do("type MapNameField Arena", "slide WidthSlider 6", "click PublishButton");
        // The tile of the open map also offers SAVE.
        Assert.Contains("EditButtonText: \"SAVE\"", Game.Screen());

        // The wall is added after publishing, and it reaches the store only through the tile's
        // SAVE.
        Game.Do("click Cell_4_2", "click EditButton");

        Map stored = MongoMapApi.Instance.GetMaps().Single();
        Assert.Equal((4, 2), (stored.ObstaclePositions.Single().X.Value, stored.ObstaclePositions.Single().Y.Value));
    }

    [Fact]
    public void DeletingTheOpenMapResetsEditorAndStore()
    {
        string dir = NewDir();
        Game.Start("gridMaker", dir);
        Game.Do("type MapNameField Arena", "slide WidthSlider 6", "click Cell_1_1", "click PublishButton");

        Game.Do("click DeleteButton");

        string screen = Game.Screen();
        Assert.DoesNotContain("MapTileName", screen);
        Assert.Contains("MapNameField: input \"\"", screen);
        Assert.Contains("PublishButtonText: \"PUBLISH\"", screen);
        // The editor returns to an unnamed map with the default width of 4.
        Assert.Contains("WidthSlider: value 4", screen);
        Assert.False(Shown("Wall_1_1"));
        // Restarting on the same folder shows the deletion also reached the store.
        Game.Start("gridMaker", dir);
        Assert.DoesNotContain("MapTileName", Game.Screen());
    }
}
