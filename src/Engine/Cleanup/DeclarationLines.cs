using System.Text.RegularExpressions;

/// <summary>
/// Tests and parts of declaration lines (enum, property accessor, operator and method headers)
/// and of date literals.
/// </summary>
internal static partial class DeclarationLines
{
	private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
	private const string Access = @"(?:(?:Public|Private|Friend|Protected)\s+)*";
	private const string Modifiers = @"^\s*(?:<.*?>\s*)?(?:(?:Public|Private|Friend|Protected|Shared|Shadows|Overloads|Overrides|Overridable|NotOverridable|MustOverride|MustInherit|NotInheritable|ReadOnly|WriteOnly|Default|Partial|Static|Async|Iterator|Widening|Narrowing)\s+)*";
	private static readonly Regex EnumHeader = new Regex(Modifiers + @"Enum\s+([@\[]?[A-Za-z_]\w*\]?)", Options);
	private static readonly Regex Getter = new Regex(@"^\s*" + Access + @"Get\s*$", Options);
	private static readonly Regex Setter = new Regex(@"^\s*" + Access + @"Set\s*(?:\(.*\))?\s*$", Options);
	private static readonly Regex AccessPrefix = new Regex(@"^\s*((?:(?:Public|Private|Friend|Protected)\s+)+)", Options);
	private const string Time = @"\d{1,2}(?::\d{1,2}(?::\d{1,2})?\s*(?:AM|PM|A|P)?|\s*(?:AM|PM|A|P))";
	private static readonly Regex DateLiteral = new Regex(@"^\s*(?:\d{1,4}([/-])\d{1,2}\1\d{1,4}(?:\s+" + Time + @")?|" + Time + @")\s*$", Options);

	/// <summary>
	/// True for an Enum declaration line, with any attribute and modifiers before the keyword.
	/// </summary>
	public static bool IsEnumDeclaration(string line) => EnumHeader.IsMatch(line);

	/// <summary>
	/// The name an Enum declaration declares.
	/// </summary>
	public static string GetEnumName(string line)
	{
		Match match = EnumHeader.Match(line);
		return match.Success ? match.Groups[1].Value.Trim('[', ']') : "";
	}

	/// <summary>
	/// True when the line starts with an attribute block "&lt;...&gt;" that closes on the line.
	/// </summary>
	public static bool StartsWithAttribute(string line)
	{
		string text = line.TrimStart();
		if (text.Length < 2 || text[0] != '<' || text[1] == '=' || text[1] == '>')
			return false;
		int open = line.IndexOf('<');
		return StringSearch.MatchingBracket(line, open) > open;
	}

	/// <summary>
	/// True for the header of a property getter block: "Get", with any access modifiers.
	/// </summary>
	public static bool IsGetterHeader(string line) => Getter.IsMatch(line);

	/// <summary>
	/// True for the header of a property setter block: "Set" or "Set(value As T)", with any access
	/// modifiers. A "Set x = y" statement does not count.
	/// </summary>
	public static bool IsSetterHeader(string line) => Setter.IsMatch(line);

	/// <summary>
	/// The access modifiers a line starts with, such as "Protected Friend", or "".
	/// </summary>
	public static string GetAccessModifiers(string line)
	{
		Match match = AccessPrefix.Match(line);
		return match.Success ? Regex.Replace(match.Groups[1].Value.Trim(), @"\s+", " ") : "";
	}

	/// <summary>
	/// True when a property header carries the Default modifier (outside its parameter list).
	/// </summary>
	public static bool HasDefaultModifier(string line)
	{
		int index = StringSearch.IndexOfWord(line, "Default", 0, false);
		return index > -1 && !StringSearch.IsInside(line, index, BracketKind.Round);
	}

	/// <summary>
	/// The operator an Operator declaration defines: the text between the keyword and its parameter
	/// list, such as "+", "&lt;&gt;", "CType" or "IsTrue".
	/// </summary>
	public static string GetOperatorSymbol(string line)
	{
		int keyword = StringSearch.IndexOfWord(line, Keywords.Operator, 0, false);
		if (keyword == -1)
			return "";
		int start = keyword + Keywords.Operator.Length;
		int open = line.IndexOf('(', start);
		return (open == -1 ? line.Substring(start) : line.Substring(start, open - start)).Trim();
	}

	/// <summary>
	/// The return type of a Function, Property or Operator header: the text after the last "As"
	/// that is outside the parameter list, up to an Implements or Handles clause or an initializer.
	/// "As New T" gives T. returnsTuple is set for a tuple type "(T1, T2)". "" when there is no
	/// return type.
	/// </summary>
	public static string GetReturnType(string line, out bool returnsTuple)
	{
		returnsTuple = false;
		int asIndex = -1;
		for (int found = -1; (found = StringSearch.IndexOfWord(line, Keywords.As, found + 1, false)) > -1;)
			if (!StringSearch.IsInside(line, found, BracketKind.Round) && !StringSearch.IsInsideLiteral(line, found))
				asIndex = found;
		if (asIndex == -1)
			return "";
		string type = line.Substring(asIndex + Keywords.As.Length);
		foreach (string clause in new[] {" Implements ", " Handles ", "="})
		{
			int end = StringSearch.IndexOfOutsideLiterals(type, clause, 0, false, false);
			if (end > -1 && !StringSearch.IsInside(type, end, BracketKind.Round))
				type = type.Substring(0, end);
		}
		type = type.Trim();
		if (StringSearch.IsMatchAt(type, 0, "New ", false, false, true))
			type = type.Substring("New ".Length).Trim();
		returnsTuple = type.StartsWith("(");
		return type;
	}

	/// <summary>
	/// True for the text between the '#' signs of a date literal: a date (month/day/year or
	/// year-month-day), a time (h:mm[:ss] or h AM/PM), or a date and a time.
	/// </summary>
	public static bool IsDateLiteralText(string text) => DateLiteral.IsMatch(text);

	/// <summary>
	/// True when the colon at colonIndex is part of a time inside a date literal "#...#", so it does
	/// not separate statements.
	/// </summary>
	public static bool IsColonInDateLiteral(string line, int colonIndex)
	{
		int open = line.LastIndexOf('#', colonIndex);
		int close = open == -1 ? -1 : line.IndexOf('#', colonIndex);
		return close > -1 && IsDateLiteralText(line.Substring(open + 1, close - open - 1));
	}
}
