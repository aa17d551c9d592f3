/*
 * Shows Unity log output in an on-screen panel: while enabled, each log message is added to the
 * front of a static buffer, and every frame copies that buffer into the text field. Pressing U
 * toggles the panel's image, text and button together. ReturnToMenu shuts down the gameplay runner
 * and destroys its object.
 */
using Fusion;
using TMPro;
using UnityEngine;

public class ConsolePrint : SimulationBehaviour
{
    private string output;
    private string stack;

    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private GameObject imgGO;
    [SerializeField]
    private GameObject textGO;
    [SerializeField]
    private GameObject buttonGO;

    static string myLog = "";
    private bool active = false;


    void OnEnable()
    {
        Application.logMessageReceived += Log;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= Log;
    }

    public void Log(string logString, string stackTrace, LogType type)
    {
        output = logString;
        stack = stackTrace;
        myLog = output + "\n" + myLog;
        // Newest messages sit at the front, so cutting to the first 4000 characters drops the
        // oldest text once the buffer passes 5000.
        if (myLog.Length > 5000)
        {
            myLog = myLog.Substring(0, 4000);
        }
    }

    void Update()
    {
        text.text = myLog;

        if (Input.GetKeyDown(KeyCode.U))
        {
            active = !active;
            imgGO.SetActive(active);
            textGO.SetActive(active);
            buttonGO.SetActive(active);
        }
    }

    public void ReturnToMenu()
    {
        FusionGameplayPlayerController.Instance.Runner.Shutdown(destroyGameObject: true);
    }
}
