// Plain stand-in for the crash-reporting plug-in: keeps its two settings, reports nothing.
using UnityEngine;

public class CrashReporter : MonoBehaviour
{
	public bool CrashReportingEnabled { get; set; }
	public bool HasPromptedUserToEnableCrashReporting { get; set; }
}
