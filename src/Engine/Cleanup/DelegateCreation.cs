/// <summary>
/// Delegate creation in the cleanup pass.
/// </summary>
internal static partial class DelegateCreation
{
	/// <summary>
	/// Drops delegate wrapping that the target does not need. The handler of AddHandler or
	/// RemoveHandler written as "New T(AddressOf f)" or "New T(lambda)" becomes just the inner
	/// expression, as the event fixes the delegate type. "AddressOf f" passed as an argument of a
	/// call becomes "f", the method itself. An AddressOf that is assigned, or passed to a New, is
	/// left for the declaration passes, which build the delegate object from it.
	/// </summary>
	public static void RemoveDelegateWrapping(ref string line)
	{
		if (line.IndexOf("AddressOf", System.StringComparison.OrdinalIgnoreCase) == -1 && line.IndexOf("Handler", System.StringComparison.OrdinalIgnoreCase) == -1)
			return;
		string statement = line.TrimStart();
		if (StringSearch.IsMatchAt(statement, 0, "AddHandler", false, true, true) || StringSearch.IsMatchAt(statement, 0, "RemoveHandler", false, true, true))
		{
			string[] parts = StringSearch.SplitOutside(statement.Substring(statement.IndexOf(' ') + 1), ',', false);
			if (parts.Length == 2)
			{
				string handler = UnwrapDelegateCreation(parts[1].Trim());
				if (handler.Length > 0)
					line = StringSearch.LeadingWhitespace(line) + statement.Substring(0, statement.IndexOf(' ') + 1) + parts[0].Trim() + ", " + handler;
			}
			return;
		}

		int start = -1;
		while ((start = StringSearch.IndexOfWord(line, "AddressOf", start + 1, false)) > -1)
		{
			if (App.CancelConversion)
				return;
			int open = EnclosingCall(line, start);
			if (open > -1 && !IsNewCall(line, open))
			{
				int nameStart = start + "AddressOf".Length;
				while (nameStart < line.Length && line[nameStart] == ' ')
					nameStart++;
				line = line.Remove(start, nameStart - start);
			}
		}
	}

	/// <summary>
	/// The inner expression of "New T(AddressOf f)" or "New T(Sub(...) ...)", or "" for any other
	/// text.
	/// </summary>
	private static string UnwrapDelegateCreation(string expression)
	{
		if (!StringSearch.IsMatchAt(expression, 0, "New ", false, true, false))
			return "";
		int open = expression.IndexOf('(');
		if (open > -1 && StringSearch.IsMatchAt(expression, open, "(Of ", false, true, false))
			open = expression.IndexOf('(', StringSearch.MatchingBracket(expression, open) + 1);
		if (open == -1 || StringSearch.MatchingBracket(expression, open) != expression.Length - 1)
			return "";
		string inner = expression.Substring(open + 1, expression.Length - open - 2).Trim();
		bool isDelegateValue = StringSearch.IsMatchAt(inner, 0, "AddressOf ", false, true, false) || StringSearch.IsMatchAt(inner, 0, "Function", false, true, true) || StringSearch.IsMatchAt(inner, 0, "Sub", false, true, true);
		return isDelegateValue ? inner : "";
	}

	/// <summary>
	/// The '(' of the call whose argument list holds the position directly, that is after a '(' or
	/// ','; -1 when the position is not such an argument.
	/// </summary>
	private static int EnclosingCall(string line, int position)
	{
		string before = line.Substring(0, position).TrimEnd();
		if (before.Length == 0 || before[before.Length - 1] != '(' && before[before.Length - 1] != ',')
			return -1;
		int depth = 0;
		for (int i = before.Length - 1; i >= 0; i--)
		{
			char c = before[i];
			if (c != '(' && c != ')' || StringSearch.IsInsideLiteral(line, i))
				continue;
			if (c == ')')
				depth++;
			else if (depth > 0)
				depth--;
			else
			{
				// A call has a name before its '('; a bare '(' only groups an expression.
				string callee = line.Substring(0, i).TrimEnd();
				return callee.Length > 0 && (StringSearch.IsWordChar(callee[callee.Length - 1]) || callee[callee.Length - 1] == ')') ? i : -1;
			}
		}
		return -1;
	}

	/// <summary>
	/// True when the call at the '(' is "New T(" or "New T(Of U)(".
	/// </summary>
	private static bool IsNewCall(string line, int open)
	{
		string callee = line.Substring(0, open).TrimEnd();
		if (callee.EndsWith(")"))
		{
			int typeArgumentsOpen = StringSearch.MatchingBracket(callee, callee.Length - 1);
			if (typeArgumentsOpen == -1 || !StringSearch.IsMatchAt(callee, typeArgumentsOpen, "(Of ", false, true, false))
				return false;
			callee = callee.Substring(0, typeArgumentsOpen).TrimEnd();
		}
		int nameStart = callee.Length;
		while (nameStart > 0 && (StringSearch.IsWordChar(callee[nameStart - 1]) || callee[nameStart - 1] == '.'))
			nameStart--;
		return nameStart < callee.Length && StringSearch.IsMatchEndingAt(callee.Substring(0, nameStart), -1, "New", true, true, true);
	}
}
