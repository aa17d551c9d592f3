/*
 * Drives the map template editor panel: the name field, the width and height sliders, and the
 * publish, delete and back buttons. UI changes build a MapModel and hand it to
 * GridMakerController.SetMapModel. That controller's OnNewGridSet event then syncs the fields
 * back. A MongoMapApi refresh after an insert stores the new map id. The publish button's label
 * follows whether the current grid has an id, and the label decides between update and insert.
 * Both singletons must exist when Start subscribes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GridEditUIController : MonoBehaviour
{
    [SerializeField] private TMP_InputField mapNameField;
    [SerializeField] private Slider widthField;
    [SerializeField] private Slider heightField;
    [SerializeField] private Button publishButton;
    [SerializeField] private Button destroyButton;
    [SerializeField] private Button backButton;
    [SerializeField] private TextMeshProUGUI publishButtonText;
    [SerializeField] private TextMeshProUGUI widthLabel;
    [SerializeField] private TextMeshProUGUI heightLabel;

    void Start()
    {
        // Publishing stays disabled until the map has a name.
        if (mapNameField.text == "") publishButton.interactable = false;
        GridMakerController.Instance.OnNewGridSet += OnNewGridSet_GridMakerController;
        MongoMapApi.Instance.OnRefresh += OnRefresh_MongoMapApi;
    }

    void Update() {
        // The destroy button is shown only while at least one obstacle exists.
        if (GridMakerController.Instance.GetObstacles().Count > 0) {
            destroyButton.gameObject.SetActive(true);
        } else if (GridMakerController.Instance.GetObstacles().Count == 0) {
            destroyButton.gameObject.SetActive(false);
        }
    }

    private void OnRefresh_MongoMapApi(object sender, MapCrud e)
    {
        // Recording the id of a newly inserted map turns the button into SAVE, so the next press
        // updates the map instead of inserting a copy.
        if (e.action == Action.ADD) {
            GridMakerController.Instance.SetMapId(e.mapId);
            SetPublishText(e.mapId);
        }
    }
    private void OnNewGridSet_GridMakerController(object sender, GridUpdateMethod e)
    {
        SetPublishText(e.grid.id);
        SetMapNameField(e.grid.mapName);
        // GENERATE updates come from the sliders themselves, so they skip this block. The sliders
        // are set without notification, so OnWidthChanged and OnHeightChanged don't run and send
        // another update back.
        if (e.updateMethod == UpdateMethod.NEW || e.updateMethod == UpdateMethod.DELETE || e.updateMethod == UpdateMethod.EDIT) {
            SetWidthLabel(e.grid.width.ToString());
            SetHeightLabel(e.grid.height.ToString());
            SetSliderWidthWithoutNotify(e.grid.width);
            SetSliderHeightWithoutNotify(e.grid.height);
        }
    }

    public void OnGenerateClicked() {
        // Resets to an unnamed 4 by 4 map with an empty id and no obstacles. Here the slider
        // values are assigned with notification, unlike the WithoutNotify setters.
        SetMapNameField("");
        SetSliderWidth(4);
        SetSliderHeight(4);
        GridMakerController.Instance.SetMapModel(GetMapModelFromUI(""), UpdateMethod.NEW);
    }

    public void OnDeleteClicked() => GridMakerController.Instance.SetMapModel(GetMapModelFromUI(GridMakerController.Instance.GetId()), UpdateMethod.DELETE);

    public void OnBackClicked() {
        SceneUtil.SwitchToScene(Scenes.menuScreen);
    }

    public async void OnPublishClicked() {
        string id = GridMakerController.Instance.GetId();
        // SAVE with a non-empty id updates the stored map. Any other case inserts the template
        // with a null id.
        if (publishButtonText.text == GridMakerConstants.save && id != "") {
            await MongoMapApi.Instance.UpdateToMapsCollection(GridMakerController.Instance.GetTemplateMap(id)); 
        } else {
            await MongoMapApi.Instance.WriteToMapsCollection(GridMakerController.Instance.GetTemplateMap(null));
        }
    }

    /// <summary>
    /// A resize keeps the current id and obstacles. SetMapModel then drops any obstacles that fall
    /// outside the new size.
    /// </summary>
    private void OnChange() => GridMakerController.Instance.SetMapModel(GetMapModelFromUI(GridMakerController.Instance.GetId(), GridMakerController.Instance.GetObstacles()), UpdateMethod.GENERATE);
    

    /// <summary>
    /// By default the id is empty and a fresh empty obstacle list is used when none is passed.
    /// </summary>
    private MapModel GetMapModelFromUI(string id = "", List<GridPosition> obstacles = null) => 
        new MapModel(
            id,
            mapNameField.text,
            (int) widthField.value,
            (int) heightField.value,
            obstacles == null ? new List<GridPosition>() : obstacles
        );

    public void OnMapNameChanged() {
        GridMakerController.Instance.SetMapName(mapNameField.text);
        publishButton.interactable = mapNameField.text != "";        
    }

    public void OnWidthChanged() {
        widthLabel.text = "WIDTH: "+ widthField.value.ToString();
        OnChange();
    }

    public void OnHeightChanged() {
        heightLabel.text = "HEIGHT: "  + heightField.value.ToString();
        OnChange();
    }

    /// <summary>
    /// An empty id means the map has never been stored, so the button reads PUBLISH; any other id
    /// gives SAVE.
    /// </summary>
    private void SetPublishText(string id) => publishButtonText.text = (id != "") ? GridMakerConstants.save : GridMakerConstants.publish;

    private void SetMapNameField(string mapName) => mapNameField.text = mapName;

    private void SetWidthLabel(string label) {
        widthLabel.text = "WIDTH: " + label;
    }

    private void SetHeightLabel(string label) {
        heightLabel.text = "HEIGHT: " + label;
    }
    /// <summary>
    /// The cast truncates, so 4.7 becomes 4.
    /// </summary>
    private void SetSliderWidth(float width) => widthField.value = (int)width;

    private void SetSliderHeight(float height) => heightField.value = (int)height;

    private void SetSliderWidthWithoutNotify(float width) => widthField.SetValueWithoutNotify(width);
    private void SetSliderHeightWithoutNotify(float height) => heightField.SetValueWithoutNotify(height);


}
