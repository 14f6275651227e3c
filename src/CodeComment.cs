/// <summary>
/// Comment markers of the target language.
/// </summary>
internal static class CodeComment
{
	public static string LinePrefix => App.TargetCode == CodeLanguage.PythonCode ? "#" : "//";
}

/// <summary>
/// Marks that a conversion started from a node click is being processed.
/// </summary>
internal static class ConvertNodeOnClick
{
	public static bool IsProcessing { get; private set; }

	public static void SetProcessing()
	{
		IsProcessing = true;
	}
}
