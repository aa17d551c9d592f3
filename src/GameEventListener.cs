/*
 * Registers with its GameEvent while enabled and unregisters when disabled, running the Response
 * UnityEvent each time the event is raised.
 */
using UnityEngine; 
using UnityEngine.Events; 

public class GameEventListener : MonoBehaviour
{
    public GameEvent Event; 
    public UnityEvent Response;

    private void OnEnable() 
    {  
        Event.RegisterListener(this); 
    } 
 
    private void OnDisable() 
    { 
        Event.UnregisterListener(this); 
    } 
 
    public void OnEventRaised() 
    { 
        Response.Invoke(); 
    } 
}
