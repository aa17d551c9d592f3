/*
 * Keeps a list of listeners registered on this event asset and, on Raise, calls OnEventRaised on
 * each of them.
 */
using UnityEngine; 
using System.Collections.Generic; 
 
[CreateAssetMenu(fileName = "GameEvent", menuName = "Scriptable Object/Game Event")]
public class GameEvent : ScriptableObject
{
    private readonly List<GameEventListener> listeners = new List<GameEventListener>(); 
 
    public void Raise() 
    { 
        // Walks the list backwards so a listener that unregisters itself inside its response does
        // not make the loop skip the next listener.
        for (int i = listeners.Count - 1; i >= 0; i--) 
            listeners[i].OnEventRaised(); 
    } 
 
    public void RegisterListener(GameEventListener listener) 
    { 
        listeners.Add(listener); 
    } 
 
    public void UnregisterListener(GameEventListener listener) 
    { 
        listeners.Remove(listener); 
    } 
}
