using UnityEngine;

public class TestSceneCameraController : CameraController
{
    // Defaults match the base camera: 10 units high, tilted 45 degrees, cells 2 units apart.
    [SerializeField] private float distCameraToCenter = 10.0f;
    [SerializeField] private float Anchor_to_vertex_height = 2.0f;
    [SerializeField] private float cameraRotX = 45.0f;
    [SerializeField] private float cameraRotY = 0.0f;
    [SerializeField] private float cameraRotZ = 0.0f;

    public override void PlaceCamera(int width, int height, int padding, float xOffset, float zOffset)
    {
        //The anchor is always a tile right in the middle
        float distCameraCenterToXZTile = distCameraToCenter;
        float vWidthCameraCenterToXAxis, vLengthCameraCenterToZAxis;
        //Difference between center and edge
        vWidthCameraCenterToXAxis = ((width - 1) * Anchor_to_vertex_height / 2);
        vLengthCameraCenterToZAxis = ((height - 1) * Anchor_to_vertex_height / 2);

        //Distance of camera to target
        float distCameraToTarget = distCameraCenterToXZTile / Mathf.Sin(cameraRotX / 180 * Mathf.PI);

        //Vertical distance -> this value used to find the y value of the camera
        float verticalDistCameraCenterToZAxis;
        // Moves the camera back along Z by the ground distance, so it looks at the board's middle.
        verticalDistCameraCenterToZAxis =
            vLengthCameraCenterToZAxis - Mathf.Sqrt(Mathf.Pow(distCameraToTarget, 2) - Mathf.Pow(distCameraCenterToXZTile, 2));

        Camera.main.transform.SetPositionAndRotation(new Vector3(
            vWidthCameraCenterToXAxis + xOffset ,  /*x*/
            distCameraCenterToXZTile,  /*y*/
            verticalDistCameraCenterToZAxis + zOffset), /*z*/
            Quaternion.Euler(cameraRotX, cameraRotY, cameraRotZ));

        //To find orthographic camera size
        float distance = Mathf.Max(width, height);
        // The larger side sets the orthographic size, so the whole board fits, plus padding.
        Camera.main.orthographicSize = distance + padding;
    }
}
