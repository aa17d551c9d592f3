/*
 * Pans the main camera across a grid on the X/Z plane, driven by a shared displacement value,
 * while keeping its height fixed and its position inside a square window. PlaceCamera has to run
 * first. It places and tilts the camera for a width-by-height grid, sets the orthographic size,
 * and records the base position and clamp ranges that Update reads every frame. Until PlaceCamera
 * runs, both clamp ranges are zero and basePos is zero, so Update keeps the camera at the origin.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController Instance { get; set; }
    [SerializeField] private float camSpeedMult = 4.0f; 
    [SerializeField] private Vector2Reference mouseDisplacement;
    private Camera maincam;
    private Vector2 horizClamp = Vector2.zero;
    private Vector2 vertClamp = Vector2.zero;
    private Vector3 basePos = Vector3.zero;
    void Awake()
    {
        // A second instance destroys itself, so Instance keeps pointing at the first one.
        if (Instance != null) 
        {
            Debug.Log("More that one MainGameplayController");
            Destroy(gameObject);
            return;
        } 
        Instance = this;
        maincam = Camera.main;

    }
    void Update() 
    {
        // The input is negated, so the camera moves opposite to the displacement.
        float x = -mouseDisplacement.Value.x;
        float y = -mouseDisplacement.Value.y;
        Vector3 cameraPosition = maincam.transform.position;

        // Scaling by deltaTime makes the speed per second: an input of 1 with a multiplier of 4
        // over half a second moves the camera 2 units.
        float rawHorizNewPos = cameraPosition.x + x * camSpeedMult * Time.deltaTime;  
        float rawVertNewPos = cameraPosition.z + y * camSpeedMult * Time.deltaTime;  

        float newHorizPos = Mathf.Clamp(rawHorizNewPos, horizClamp.x , horizClamp.y);
        float newVertPos = Mathf.Clamp(rawVertNewPos, vertClamp.x , vertClamp.y);

        maincam.transform.position = new Vector3(newHorizPos, basePos.y, newVertPos) ;
    } 
    
    public virtual void PlaceCamera(int width, int height, int padding, float xOffset, float zOffset)
    {
        float xRot = Mathf.Deg2Rad * 45;
        float semicircleRadius = 10.0f;

        // At 45 degrees, ray = 10 / sin 45° ≈ 14.14, and the square root below comes to 10. The
        // camera therefore sits 10 units behind the grid's centre along z.
        float ray = semicircleRadius / Mathf.Sin(xRot);

        // This is the centre of the grid's cells: a width of 5 with cellSize 2 gives (5 - 1) * 2 /
        // 2 = 4.
        float widthOffset = (width - 1) * GridMakerConstants.cellSize / 2.0f;
        float heightOffset = (height - 1) * GridMakerConstants.cellSize / 2.0f;
        

        float z = heightOffset - Mathf.Sqrt(Mathf.Pow(ray, 2) - Mathf.Pow(semicircleRadius, 2));


        maincam.transform.SetPositionAndRotation(new Vector3(widthOffset + xOffset, GridMakerConstants.cameraControllerHeight, z + zOffset), Quaternion.Euler(45, 0, 0));

        float maxDim = Mathf.Max(width, height);
        Camera.main.orthographicSize = maxDim + padding;

        basePos = transform.position;

        // The clamp radius is 0.8 times the larger grid side, so a 10 by 6 grid lets the camera
        // move 8 units either way from basePos.
        float radiusClamp = Mathf.Max(width * 0.8f, height * 0.8f);

        horizClamp = new Vector2(basePos.x - radiusClamp, basePos.x + radiusClamp);
        vertClamp = new Vector2(basePos.z - radiusClamp, basePos.z + radiusClamp);


    }
}
