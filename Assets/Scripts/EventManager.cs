/*
 * Routes named events through one scene component. Listeners register under a name and are added
 * to a UnityEvent created on first use. TriggerEvent invokes every listener registered under that
 * name. The static accessor finds the component in the scene on demand and creates its dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManager : MonoBehaviour
{
	//Dictionary to associate the event's name with corresponding UnityEvent
    private Dictionary<string, UnityEvent> eventDictionary;

        private static EventManager eventManager;

    /// <summary>
    /// Looks the component up only while the cached field is empty. If none is in the scene, it
    /// returns null and the dictionary is never created.
    /// </summary>
    public static EventManager instance
        {
            get
            {
                if (!eventManager)
                {
            eventManager = FindObjectOfType (typeof (EventManager)) as EventManager;

                    if (!eventManager)
                    {
                //"The script needs to be attached to any gameobject in your scene"
                    }
                    else
                    {
                        eventManager.Init ();
                    }
                }

                return eventManager;
            }
        }

    void Init()
        {
        // Guarded, so a repeat lookup keeps the listeners already registered.
        if(eventDictionary == null)
            {
            eventDictionary = new Dictionary <string, UnityEvent>();
            }
        }

    public static void StartListening(string eventName, UnityAction listener)
        {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
            {
                thisEvent.AddListener (listener);
            } 
            else
            {
                thisEvent = new UnityEvent ();
                thisEvent.AddListener (listener);
                instance.eventDictionary.Add (eventName, thisEvent);
            }
        }

    public static void StopListening(string eventName, UnityAction listener)
        {
        // Checks the cached field directly, so stopping never starts a scene lookup.
        if (eventManager == null) return;
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
            {
                thisEvent.RemoveListener (listener);
            }
        }

    public static void TriggerEvent(string eventName)
        {
        UnityEvent thisEvent = null;
        // The instance test makes a trigger with no manager in the scene do nothing. A name with
        // no listeners is also ignored.
        if (instance && instance.eventDictionary.TryGetValue (eventName, out thisEvent))
            {
                thisEvent.Invoke ();
            }
        }
}
