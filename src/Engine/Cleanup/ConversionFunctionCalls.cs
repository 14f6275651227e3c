/// <summary>
/// Calls of VB conversion functions and assignment targets, for the cleanup pass.
/// </summary>
internal static class ConversionFunctionCalls
{
	/// <summary>
	/// True when the member name at index is the target of a plain assignment that makes up the
	/// statement, as in "x.name = value": value gets the right-hand side, and target the assigned
	/// expression from the statement start through the name. A comparison ("If x.name = 1 Then",
	/// where the target does not start the statement), "==" and compound assignments give false.
	/// </summary>
	public static bool IsAssignmentTarget(string line, string name, int index, out string value, out string target)
	{
		value = "";
		target = "";
		if (index < 0 || !StringSearch.IsMatchAt(line, index, name, false, false, true))
			return false;
		int equals = index + name.Length;
		while (equals < line.Length && line[equals] == ' ')
			equals++;
		if (equals >= line.Length || line[equals] != '=' || equals + 1 < line.Length && line[equals + 1] == '=')
			return false;
		string assigned = line.Substring(0, index + name.Length).TrimStart();
		// The target is a single member chain: no space outside brackets and literals.
		int offset = line.Length - line.TrimStart().Length;
		for (int i = 0; i < assigned.Length; i++)
			if (char.IsWhiteSpace(assigned[i]) && !StringSearch.IsInside(line, offset + i, BracketKind.Round) && !StringSearch.IsInside(line, offset + i, BracketKind.Square) && !StringSearch.IsInsideLiteral(line, offset + i))
				return false;
		value = line.Substring(equals + 1).Trim();
		if (value.Length == 0)
			return false;
		target = assigned;
		return true;
	}

	/// <summary>
	/// Replaces each call of the conversion function that has argumentCount arguments by its first
	/// argument, so "CObj(y)" becomes "y". With parenthesize, an argument that is more than one
	/// operand stays in parentheses, so "CObj(a + b).ToString()" keeps its meaning. Calls with
	/// another argument count, and members of the same name (".CObj("), are left alone.
	/// </summary>
	public static void ReplaceCallsByArgument(ref string line, string function, int argumentCount, bool parenthesize)
	{
		int start = -1;
		while ((start = FindCall(line, function, start + 1, out int open, out int close)) > -1)
		{
			if (App.CancelConversion)
				return;
			string[] arguments = StringSearch.SplitOutside(line.Substring(open + 1, close - open - 1), ',', false);
			if (arguments.Length != argumentCount)
				continue;
			string argument = Operand(arguments[0].Trim(), parenthesize);
			line = line.Substring(0, start) + argument + line.Substring(close + 1);
			// The kept argument may hold another call of the function, so the search goes on at start.
			start--;
		}
	}

	/// <summary>
	/// Rewrites each one-argument call of the conversion function as a cast to typeName, so
	/// "CShort(x)" becomes "(short)x". With parenthesize, an argument that is more than one operand
	/// stays in parentheses: "(short)(a + b)".
	/// </summary>
	public static void ReplaceCallsByCast(ref string line, string function, string typeName, bool parenthesize)
	{
		int start = -1;
		while ((start = FindCall(line, function, start + 1, out int open, out int close)) > -1)
		{
			if (App.CancelConversion)
				return;
			string[] arguments = StringSearch.SplitOutside(line.Substring(open + 1, close - open - 1), ',', false);
			if (arguments.Length != 1)
				continue;
			line = line.Substring(0, start) + "(" + typeName + ")" + Operand(arguments[0].Trim(), parenthesize) + line.Substring(close + 1);
		}
	}

	/// <summary>
	/// Index of the next call "function(...)" at or after start, as a whole word that is not a
	/// member access, with its parentheses; -1 when there is none.
	/// </summary>
	private static int FindCall(string line, string function, int start, out int open, out int close)
	{
		open = close = -1;
		while ((start = StringSearch.IndexOfWord(line, function, start, false)) > -1)
		{
			if (StringSearch.PreviousNonSpaceChar(line, start - 1) != '.' && StringSearch.NextNonSpaceChar(line, start + function.Length) == '(')
			{
				open = line.IndexOf('(', start + function.Length);
				close = StringSearch.MatchingBracket(line, open);
				if (close > -1)
					return start;
			}
			start++;
		}
		return -1;
	}

	/// <summary>
	/// The argument, in parentheses when parenthesize is set and it is more than one operand, that
	/// is when it holds a space outside brackets and literals or starts with a sign.
	/// </summary>
	private static string Operand(string argument, bool parenthesize)
	{
		if (!parenthesize || argument.Length == 0)
			return argument;
		bool single = argument[0] != '-' && argument[0] != '+';
		for (int i = 0; single && i < argument.Length; i++)
			single = !char.IsWhiteSpace(argument[i]) || StringSearch.IsInside(argument, i, BracketKind.Round) || StringSearch.IsInside(argument, i, BracketKind.Square) || StringSearch.IsInsideLiteral(argument, i);
		return single ? argument : "(" + argument + ")";
	}
}
