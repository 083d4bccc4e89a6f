// Plain stand-in for the Everyplay recording SDK: this device cannot record, so nothing starts; the
// calls the game makes are noted for the host.
public static class Everyplay
{
	internal static readonly System.Collections.Generic.List<string> calls = new System.Collections.Generic.List<string>();
	public static bool IsRecordingSupported() => false;
	public static bool IsRecording() => false;
	public static void StartRecording() => calls.Add("StartRecording");
	public static void StopRecording() => calls.Add("StopRecording");
	public static void PlayLastRecording() => calls.Add("PlayLastRecording");
}
