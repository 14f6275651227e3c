using System.Collections.Generic;

/// <summary>
/// Statements that the cleanup pass expands into several lines before it cleans them. A handler
/// that expands its line inserts the new lines after index, where the pass reads them next, and
/// sets handled, so the pass drops the original line. A trailing comment goes to the last new
/// line. A line that is continued on the next one is left until the pass has joined it.
/// </summary>
internal static class StatementExpansion
{
	/// <summary>
	/// "ReDim a(1), b(2)" becomes one ReDim (or ReDim Preserve) line per array.
	/// </summary>
	public static void ExpandReDim(string line, List<string> lines, int index, out bool handled)
	{
		handled = false;
		if (line.IndexOf(',') == -1 || !SplitStatement(line, out string code, out string comment))
			return;
		string statement = code.TrimStart();
		// The split only knows the keywords in their usual casing.
		foreach (string keyword in new[] {Keywords.ReDimPreserve, Keywords.ReDim})
			if (StringSearch.IsMatchAt(statement, 0, keyword, false, true, true))
			{
				statement = keyword + statement.Substring(keyword.Length);
				break;
			}
		int last = index;
		SourceCleanup.SplitReDimStatement(ref statement, lines, ref last);
		if (last == index)
			return;
		string indent = StringSearch.LeadingWhitespace(line);
		lines[last] = indent + lines[last].TrimStart() + comment;
		lines.Insert(index + 1, indent + statement.Trim());
		handled = true;
	}

	/// <summary>
	/// "Erase a, b" sets each array to Nothing, one assignment line per array.
	/// </summary>
	public static void ExpandErase(string line, List<string> lines, int index, out bool handled)
	{
		handled = false;
		if (line.IndexOf("Erase", System.StringComparison.OrdinalIgnoreCase) == -1 || !SplitStatement(line, out string code, out string comment))
			return;
		string statement = code.Trim();
		if (!StringSearch.IsMatchAt(statement, 0, "Erase ", false, true, false))
			return;
		string[] arrays = StringSearch.SplitOutside(statement.Substring("Erase ".Length).Trim(), ',', false);
		string indent = StringSearch.LeadingWhitespace(line);
		for (int i = 0; i < arrays.Length; i++)
			lines.Insert(index + 1 + i, indent + arrays[i].Trim() + " = Nothing" + (i == arrays.Length - 1 ? comment : ""));
		handled = arrays.Length > 0;
	}

	/// <summary>
	/// Separates the trailing comment, kept with its marker and spacing, from the code. False when
	/// the code goes on on the next line (" _" or a trailing comma).
	/// </summary>
	private static bool SplitStatement(string line, out string code, out string comment)
	{
		code = line;
		CommentMarkers.SplitComment(ref code, out string commentText);
		if (commentText.Length == 0)
			comment = "";
		else if (line.StartsWith(code, System.StringComparison.Ordinal))
			comment = line.Substring(code.Length);
		else
			comment = " " + CommentMarkers.SourceMarker + commentText;
		string end = code.TrimEnd();
		return !end.EndsWith(",") && !end.EndsWith(" _") && end != "_";
	}
}
