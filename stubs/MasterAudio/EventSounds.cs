// Replacement for the Master Audio plug-in: the event-sounds component, in its plainest form: on trigger enter it fires the custom event named in its field.
using UnityEngine;

public class EventSounds : MonoBehaviour {
	public string customEventName = "";

	void OnTriggerEnter(Collider other) {
		MasterAudio.FireCustomEvent(customEventName);
	}
}
