/*
 * Defines the string keys under which player entries are stored in lobby player data, such as
 * name, role and ready status.
 */
using UnityEngine;

public class PlayerDataObjectKey
{
    public static string NAME = "PlayerName";
    public static string ROLE = "PlayerRole";
    public static string DECK = "PlayerDeck";
    public static string READY_STATUS = "ReadyStatus";
}
