using UnityEngine;

/// <summary>
/// Enables crash reporting on start without asking the user.
/// </summary>
[RequireComponent(typeof(CrashReporter))]
public class nwCrashReporterStart : MonoBehaviour {
	private CrashReporter CR;
	
	
	// Use this for initialization
	void Start () {
	
		CR = GetComponent(typeof(CrashReporter)) as CrashReporter;
		CR.CrashReportingEnabled = true; 	
		// Marks the prompt as already shown, so it is skipped.
		CR.HasPromptedUserToEnableCrashReporting = true;
			
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
