using UnityEngine;

/// <summary>
/// A UI object's own sound: the audio id to play instead of the common one, and on which event.
/// </summary>
public class UIEventAudio : MonoBehaviour
{
	/// <summary>
	/// UIEventTrigger has only OnClick, so this is the only choice.
	/// </summary>
	public UIEventTrigger trigger = UIEventTrigger.OnClick;
	public string audioID;
}
