/*
 * Stand-in for the Kamcord gameplay-recording service: recording is not enabled on this machine,
 * GetDisabledReason says so, and the other calls do nothing.
 */
public static class Kamcord
{
	public static bool IsEnabled() { return false; }
	public static string GetDisabledReason() { return "gameplay recording is not available on this machine"; }
	public static bool IsWhitelisted(string deviceName) { return false; }
	public static void StartRecording() { }
	public static void StopRecording() { }
	public static void Pause() { }
	public static void Resume() { }
	public static void ShowView() { }
}
