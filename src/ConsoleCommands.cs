/*
 * Provides a text console for spawning units by command. Update turns Y and Enter key presses into
 * flags, and FixedUpdate consumes them: Y focuses the input field, and Enter parses its text. Once
 * MainGameplayController exists and the runner is not the server, the component disables itself.
 * ParseCommand recognises only a SPAWN command, which spawns a unit and immediately runs its entry
 * action.
 */
using Fusion;
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConsoleCommands : SimulationBehaviour
{
    [SerializeField]
    private GameObject UIElement;

    [SerializeField]
    private TMP_InputField inputField;

    [SerializeField]
    Image consoleCommandBackground;
    /// <summary>
    /// These flags carry key presses from Update to FixedUpdate, since GetKeyDown is true only
    /// during the frame of the press and FixedUpdate may not run in that frame.
    /// </summary>
    bool yInput = false;
    bool enterInput = false;


    bool checkedIfServer = false;
    // Update is called once per frame
    void Update()
    {
        // The server check happens once, after MainGameplayController exists; until then it is
        // retried every frame.
        if(!checkedIfServer)
        {
            if (MainGameplayController.Instance != null)
            {
                if (!MainGameplayController.Instance.Runner.IsServer)
                {
                    this.enabled = false;
                }

                checkedIfServer = true;
            }
        }    


        if (Input.GetKeyDown(KeyCode.Y))
        {
            yInput = true;
            
        }

        if (Input.GetKeyDown(KeyCode.Return))
        {
            enterInput = true;
        }
    }

    private void FixedUpdate()
    {
        if (yInput)
        {
            // Focuses the field and makes the background visible, but only if the field is not
            // already selected, so typing Y inside the field changes nothing.
            if(EventSystem.current.currentSelectedGameObject != inputField.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(inputField.gameObject);
                consoleCommandBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }

            yInput = false;
        }

        if (enterInput)
        {

            // Deselecting before parsing makes the check at the end of this method clear the text
            // and hide the background in the same step.
            EventSystem.current.SetSelectedGameObject(null);


            string command = inputField.text;

            enterInput = false;

            ParseCommand(command);

        }

        // Whenever the field loses focus, its text is thrown away and the background becomes fully
        // transparent.
        if (EventSystem.current.currentSelectedGameObject != inputField.gameObject)
        {
            consoleCommandBackground.color = new Color(1.0f, 1.0f, 1.0f, 0f);
            inputField.text = "";
        }
    }

    private void ParseCommand(string command)
    {
        // Matches the leading letters only when whitespace follows them. With no match, Value is
        // empty and the command falls to the default case.
        string pattern = @"^[A-Za-z]+(?=\s)";

        Match match = Regex.Match(command, pattern);

        string commandWord = match.Value.ToUpper();
        // For example, "spawn 3 4 7" gives commandWord "SPAWN" and arguments ["3", "4", "7"].
        string[] restOfStri = command.Substring(command.IndexOf(' ') + 1).Split(new char[] { ' ' });


        switch (commandWord)
        {
            // Handling Spawn
            case "SPAWN":
                if (restOfStri.Length < 3)
                {
                    Debug.LogError("Insufficient command parameters");
                    break;
                }

                int xPos = -1;
                int yPos = -1;

                // int.TryParse writes 0 on failure, so unparsable coordinates become 0, and an
                // unparsable unit id becomes 0 and is rejected below.
                int.TryParse(restOfStri[0], out xPos);
                int.TryParse(restOfStri[1], out yPos);

                int unitId = -1;

                int.TryParse(restOfStri[2], out unitId);

                if (xPos == -1 || yPos == -1 || unitId == -1 || unitId == 0)
                {
                    Debug.LogError($"Command parameters did not match format of (Xpos, Ypos, unitId)");
                    break;
                }

                Debug.Log($"[Command] Spawning Unit (ID= {unitId} ) on pos {xPos}, {yPos}");

                // Without MainGameplayController, spawning goes through TestingMainController. In
                // both paths the unit is owned by PlayerRef 100, and its entry action runs with no
                // targets.
                if (MainGameplayController.Instance == null)
                {
                    NetworkObject commandUnitQuick = TestingMainController.Instance.SpawnCharacter(new GridPosition(xPos, yPos), (PlayerRef)100, unitId);
                    commandUnitQuick.GetComponent<WelbevexCharacterController>().GetEntryAction().EntryInvoke(null);
                }
                else
                {
                    NetworkObject commandUnit = MainGameplayController.Instance.SpawnCharacter(new GridPosition(xPos, yPos), (PlayerRef)100, unitId);
                    commandUnit.GetComponent<WelbevexCharacterController>().GetEntryAction().EntryInvoke(null);
                }

                break;
            default:
                Debug.LogError($"No command with that name found");
                break;
        }
    }
}
