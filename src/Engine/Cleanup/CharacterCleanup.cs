/// <summary>
/// Character cleanup of the source, before the cleanup pass splits it into lines, and of single
/// lines and comment texts while it runs.
/// </summary>
internal static class CharacterCleanup
{
	private static readonly char[] SpecialChars = {'\u201C', '\u201D', '\uFF02', '\u2018', '\u2019', '\uFF07', '\u00A0'};

	/// <summary>
	/// VB reads the typographic and full-width quotes as its own: “ ” ＂ delimit strings like '"',
	/// and ‘ ’ ＇ start a comment like '\''. They become the ASCII characters so later passes see
	/// one form. In code a no-break space becomes a space. Comment text is kept as written; inside
	/// strings only the double-quote forms change, since VB takes them as delimiters there too. A
	/// string may run over line ends (multiline literal); a comment ends with its line.
	/// </summary>
	public static void NormalizeSpecialCharacters(ref string source)
	{
		if (source.IndexOfAny(SpecialChars) == -1)
			return;
		var result = new System.Text.StringBuilder(source.Length);
		bool inString = false, inComment = false, lineStart = true;
		for (int i = 0; i < source.Length; i++)
		{
			char c = source[i];
			if (c == '\r' || c == '\n')
			{
				inComment = false;
				lineStart = true;
			}
			else if (!inComment)
			{
				if (c == '"' || c == '\u201C' || c == '\u201D' || c == '\uFF02')
				{
					// A doubled quote inside a string toggles twice, so it stays inside.
					inString = !inString;
					c = '"';
				}
				else if (!inString)
				{
					if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\uFF07')
					{
						c = '\'';
						inComment = true;
					}
					else if (c == '\u00A0')
						c = ' ';
					else if (lineStart && i + 3 <= source.Length && string.Compare(source, i, "REM", 0, 3, System.StringComparison.OrdinalIgnoreCase) == 0 && (i + 3 == source.Length || char.IsWhiteSpace(source[i + 3])))
						inComment = true;
				}
				if (!char.IsWhiteSpace(c))
					lineStart = false;
			}
			result.Append(c);
		}
		source = result.ToString();
	}

	/// <summary>
	/// Trims trailing white space from a line or a comment text. A line that is only the comment
	/// marker becomes empty, and so does a comment text of blanks, so the caller can drop them.
	/// </summary>
	public static void TrimTrailingWhiteSpace(ref string line)
	{
		line = line.TrimEnd();
		if (line.TrimStart() == CommentMarkers.SourceMarker)
			line = "";
	}
}
