/*
 * Shows one row of the saved-map list: a map's name and size, with edit and delete actions. SetMap
 * must be called before the first LateUpdate, because LateUpdate reads the map directly. Each
 * frame the edit button turns green and reads SAVE when this map's id matches the map loaded in
 * GridMakerController; otherwise it goes back to blue and reads EDIT. What a click does depends on
 * that label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExistingMapUIController : MonoBehaviour
{
    [SerializeField] private Button editButton;
    [SerializeField] private TextMeshProUGUI mapNameText;
    [SerializeField] private TextMeshProUGUI mapHeightAndWidth;
    private Map map;
    Image buttonImage;
    TextMeshProUGUI buttonText;

    Color darkGreen = new Color32(16, 166, 0, 255);
    Color darkBlue = new Color32(0,116,171,255);
    Color lightBlue = new Color32(215,243,254,255);


    void Start()
    {
        buttonImage = editButton.GetComponent<Image>();
        buttonText = editButton.GetComponentInChildren<TextMeshProUGUI>();
        buttonImage.color = lightBlue;
        buttonText.color = darkBlue;
    }

    void LateUpdate()
    {
        // The ids are compared as strings, because GridMakerController exposes the loaded id as a
        // string.
        if (map.IsValid && GridMakerController.Instance.GetId() == map.Id.ToString()) {
            buttonImage.color = darkGreen;
            buttonText.color = lightBlue;
            buttonText.text = GridMakerConstants.save;
        } else if (buttonText != null && buttonImage != null && buttonImage.color != lightBlue) {
            buttonImage.color = lightBlue;
            buttonText.color = darkBlue;
            buttonText.text = GridMakerConstants.edit;
        }
    }

    public async void OnEditClicked() {
        if (map == null) return;
        string id = GridMakerController.Instance.GetId();
        // With SAVE showing, the editor's current template is written back to the stored map under
        // the loaded id. Otherwise this map is converted and loaded into the editor with EDIT.
        if (buttonText.text == GridMakerConstants.save) {
            await MongoMapApi.Instance.UpdateToMapsCollection(GridMakerController.Instance.GetTemplateMap(id));
        } else {
            MapModel mapModel = MapModel.FromGridMap(map);
            GridMakerController.Instance.SetMapModel(mapModel, UpdateMethod.EDIT);
        }
    }

    public async void OnDeleteClicked() {
        await MongoMapApi.Instance.DeleteFomMapsCollection(map);
    }

    public void SetMap(Map newMap) {
        map = newMap;
        SetMapName();
        SetMapHeightAndWidth();
    }

    void SetMapName() => mapNameText.text = map.MapName ?? "";

    void SetMapHeightAndWidth() => mapHeightAndWidth.text = map.Width.ToString() + " x " + map.Height.ToString(); 

}
