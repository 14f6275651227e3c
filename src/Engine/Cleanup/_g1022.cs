/// <summary>
/// The cleanup pass's name for the per-pass progress log; ProgressLog holds the log itself.
/// </summary>
internal static class _g1022
{
	public static bool _g1038 => ProgressLog.Enabled;

	public static void _g1039(string fileName, int milliseconds, string passTag) => ProgressLog.LogElapsed(fileName, milliseconds, passTag);

	public static void _g1040(string line, string passName, string fileName, bool isFragment) => ProgressLog.LogLine(line, passName, fileName, isFragment);
}
