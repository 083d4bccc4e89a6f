// Plain stand-in for the Everyplay recording SDK: this device cannot record, so nothing starts.
public static class Everyplay
{
	public static bool IsRecordingSupported() => false;
	public static bool IsRecording() => false;
	public static void StartRecording() { }
	public static void StopRecording() { }
	public static void PlayLastRecording() { }
}
