/*
 * Flies a test camera: Update records WASD, Space, C and right-mouse look into an InputSpace and
 * two angle fields, then FixedUpdate moves and rotates mainTransform from them and clears the
 * input. Update only writes fixed values and FixedUpdate consumes them once, so movement continues
 * only while a key stays held. Holding left Shift halves horizontal movement.
 */
using UnityEngine;

public class TestingCameraController : MonoBehaviour
{ 
    [SerializeField] private Transform mainTransform;
    [SerializeField] private float mouseSensitivity = 1f;
    [SerializeField] private float cameraSpeed = 1f;
    private float xMouseRot = 0f;
    private float yMouseRot = 0f;

    private InputSpace userInput;

    private void Awake()
    {
        // Seeds the look angles from this object's current rotation: eulerAngles.y becomes yaw and
        // eulerAngles.x becomes pitch.
        xMouseRot = transform.eulerAngles.y;
        yMouseRot = transform.eulerAngles.x;
        userInput = new InputSpace();
    }

    void Update()
    {
        //Input
        if(Input.GetKey(KeyCode.W))
        {
            // Each key assigns a fixed value rather than adding, so several Update calls before
            // one FixedUpdate still give 1 or -1; W, D and Space are positive, A, S and C
            // negative.
            userInput.w = 1f;
        }
        if (Input.GetKey(KeyCode.A))
        {
            userInput.a = -1f;
        }
        if (Input.GetKey(KeyCode.S))
        {
            userInput.s = -1f;
        }
        if (Input.GetKey(KeyCode.D))
        {
            userInput.d = 1f;
        }
        if(Input.GetKey(KeyCode.Space))
        {
            userInput.up = 1f;
        }
        if(Input.GetKey(KeyCode.C))
        {
            userInput.down = -1f;
        }

        if (Input.GetKey(KeyCode.Mouse1))
        {
            // Look changes only while the right mouse button is held; moving the mouse up lowers
            // yMouseRot, which is used as pitch, so the camera tilts upward.
            xMouseRot += Input.GetAxis("Mouse X") * mouseSensitivity;
            yMouseRot += -Input.GetAxis("Mouse Y") * mouseSensitivity;
        }
        //Half Speed
        if(Input.GetKey(KeyCode.LeftShift))
        {
            // Halves only the four WASD values, leaving Space and C at full speed. Example: W and
            // Shift held give w = 1, then 0.5.
            userInput.InputMultiplier(0.5f);
        }
    }

    void FixedUpdate()
    {
        //Movement
        float W_A_S_DMove = userInput.w + userInput.s;
        // Opposite keys cancel: A and D together give -1 + 1 = 0, and W with S likewise.
        float A_D_LRMove = userInput.a + userInput.d;
        float Up_Down_UDMove = userInput.up + userInput.down;

        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so cameraSpeed is in
        // units per second; moving along mainTransform's own axes makes direction follow its
        // rotation.
        mainTransform.position += mainTransform.forward * W_A_S_DMove * Time.deltaTime * cameraSpeed;
        mainTransform.position += mainTransform.right * A_D_LRMove * Time.deltaTime * cameraSpeed;
        mainTransform.position += mainTransform.up * Up_Down_UDMove * Time.deltaTime * cameraSpeed;

        // Sets the rotation absolutely each step from the stored yaw and pitch with roll held at
        // zero, replacing any rotation applied elsewhere.
        mainTransform.rotation = Quaternion.Euler(yMouseRot, xMouseRot, 0f);
        // Clearing here makes each input last one physics step, so Update must set it again for
        // movement to continue.
        userInput.ResetInput();
    }

}

/// <summary>
/// Holds one step's movement input, with each direction in its own field so opposing keys can be
/// summed and scaled.
/// </summary>
class InputSpace
{
    public float w = 0f;
    public float a = 0f;
    public float s = 0f;
    public float d = 0f;
    public float up = 0f;
    public float down = 0f;

    public void ResetInput()
    {
        w = 0f;
        a = 0f;
        s = 0f;
        d = 0f;
        up = 0f;
        down = 0f;
    }

    /// <summary>
    /// Scales only the horizontal inputs; up and down keep their values.
    /// </summary>
    public void InputMultiplier(float value)
    {
        w *= value;
        a *= value;
        s *= value;
        d *= value;
    }
}
