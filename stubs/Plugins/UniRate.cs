// Plain stand-in for the UniRate rating plug-in: it prompts nothing and raises no event by itself.
using System;
using UnityEngine;

public class UniRate : MonoBehaviour
{
	static UniRate instance;
	public static UniRate Instance => instance ? instance : instance = new GameObject("UniRate").AddComponent<UniRate>();
	public event Action OnUserAttemptToRate;
	public event Action OnUserDeclinedToRate;
	public event Action OnUserWantReminderToRate;
	public void LogEvent(bool canPromptForRating) { }
}
