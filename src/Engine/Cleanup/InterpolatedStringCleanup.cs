using System.Text;

/// <summary>
/// Tidies interpolated strings ($"...") after the cleanup pass has joined multiline literals.
/// </summary>
internal static class InterpolatedStringCleanup
{
	/// <summary>
	/// Within each interpolated string, a line join that fell inside a hole is only an expression
	/// going on, so it becomes a space, and the multiline markers there are dropped; when the text
	/// of the string then holds no line join, its open and close markers go too and marked doubled
	/// quotes become "" again. A plain literal inside a hole is written in single quotes (when its
	/// text has neither quote), so the quotes of the line pair up around the whole string, which
	/// the comment split that follows relies on, and a Python f-string hole may not repeat its
	/// enclosing quote. A comment ends the scan. The lines and index are the caller's context; the
	/// joined lines are already marked there.
	/// </summary>
	public static void TidyInterpolatedStrings(ref string line, System.Collections.Generic.List<string> lines, int index)
	{
		if (line.IndexOf("$\"", System.StringComparison.Ordinal) == -1)
			return;
		var result = new StringBuilder(line.Length);
		int pos = 0;
		while (pos < line.Length)
		{
			if (App.CancelConversion)
				return;
			char c = line[pos];
			if (c == '$' && pos + 1 < line.Length && line[pos + 1] == '"')
				pos = CopyInterpolated(line, pos, result);
			else if (c == '"')
				pos = CopyLiteral(line, pos, result, false);
			else if (c == '\'')
			{
				result.Append(line, pos, line.Length - pos);
				pos = line.Length;
			}
			else
			{
				result.Append(c);
				pos++;
			}
		}
		line = result.ToString();
	}

	private static bool At(string text, int index, string value) => string.CompareOrdinal(text, index, value, 0, value.Length) == 0;

	/// <summary>
	/// Copies the literal whose opening quote is at start and returns the index after it.
	/// </summary>
	private static int CopyLiteral(string line, int start, StringBuilder result, bool inHole)
	{
		int end = StringSearch.LiteralEndFrom(line, start);
		if (end < 0)
			end = line.Length;
		string text = line.Substring(start + 1, end - start - 1);
		if (inHole)
			text = text.Replace(SourceCleanup.MultilineOpenTagMarker, "").Replace(SourceCleanup.MultilineCloseTagMarker, "").Replace(SourceCleanup.MultilineLineJoinMarker, " ").Replace(SourceCleanup.MultilineDoubleQuoteMarker, "\"\"");
		// A char literal ("a"c) keeps its double quotes.
		bool isChar = end + 1 < line.Length && char.ToLower(line[end + 1]) == 'c' && (end + 2 >= line.Length || !StringSearch.IsWordChar(line[end + 2]));
		char quote = inHole && !isChar && end < line.Length && text.IndexOf('"') == -1 && text.IndexOf('\'') == -1 ? '\'' : '"';
		result.Append(quote).Append(text);
		if (end < line.Length)
			result.Append(quote);
		return end + 1;
	}

	private static int CopyInterpolated(string line, int start, StringBuilder result)
	{
		var literal = new StringBuilder("$\"");
		bool textJoined = false;
		int pos = start + 2;
		while (pos < line.Length)
		{
			char c = line[pos];
			if (c == '"' && pos + 1 < line.Length && line[pos + 1] == '"' || (c == '{' || c == '}') && pos + 1 < line.Length && line[pos + 1] == c)
			{
				literal.Append(c).Append(c);
				pos += 2;
				continue;
			}
			if (c == '{')
			{
				pos = CopyHole(line, pos, literal);
				continue;
			}
			literal.Append(c);
			pos++;
			if (c == '"')
				break;
			if (At(line, pos - 1, SourceCleanup.MultilineLineJoinMarker))
				textJoined = true;
		}
		string text = literal.ToString();
		if (!textJoined)
			text = text.Replace(SourceCleanup.MultilineOpenTagMarker, "").Replace(SourceCleanup.MultilineCloseTagMarker, "").Replace(SourceCleanup.MultilineDoubleQuoteMarker, "\"\"");
		result.Append(text);
		return pos;
	}

	/// <summary>
	/// Copies the hole whose '{' is at start and returns the index after its '}'.
	/// </summary>
	private static int CopyHole(string line, int start, StringBuilder literal)
	{
		literal.Append('{');
		int depth = 0, pos = start + 1;
		while (pos < line.Length)
		{
			char c = line[pos];
			if (c == '"')
				pos = CopyLiteral(line, pos, literal, true);
			else if (c == '$' && pos + 1 < line.Length && line[pos + 1] == '"')
				pos = CopyInterpolated(line, pos, literal);
			else if (At(line, pos, SourceCleanup.MultilineOpenTagMarker) || At(line, pos, SourceCleanup.MultilineCloseTagMarker))
				pos += At(line, pos, SourceCleanup.MultilineCloseTagMarker) ? SourceCleanup.MultilineCloseTagMarker.Length : SourceCleanup.MultilineOpenTagMarker.Length;
			else if (At(line, pos, SourceCleanup.MultilineLineJoinMarker))
			{
				literal.Append(' ');
				pos += SourceCleanup.MultilineLineJoinMarker.Length;
			}
			else if (At(line, pos, SourceCleanup.MultilineDoubleQuoteMarker))
			{
				// A doubled quote marked inside a hole is an empty literal.
				literal.Append("''");
				pos += SourceCleanup.MultilineDoubleQuoteMarker.Length;
			}
			else
			{
				if (c == '}' && depth == 0)
				{
					literal.Append(c);
					return pos + 1;
				}
				if (c == '(' || c == '[' || c == '{')
					depth++;
				else if (c == ')' || c == ']' || c == '}')
					depth--;
				literal.Append(c);
				pos++;
			}
		}
		return pos;
	}
}
