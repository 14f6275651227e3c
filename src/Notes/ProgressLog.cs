using Dorbevo_VB_Converter_To_Cs;

/// <summary>
/// Traces each line a pass reads and the time each pass took on a file ("MP" main pass, "FP"
/// final pass), while Enabled is set.
/// </summary>
internal static class ProgressLog
{
    public static bool Enabled { get; set; }

    public static void LogLine(string line, string passName, string filePath, bool isFragment)
    {
        if (Enabled)
            Log.WriteLine(passName + (isFragment ? " (fragment) " : " ") + filePath + ": " + line);
    }

    public static void LogElapsed(string filePath, int milliseconds, string passTag)
    {
        if (Enabled)
            Log.WriteLine(passTag + " " + filePath + ": " + milliseconds + " ms");
    }
}
