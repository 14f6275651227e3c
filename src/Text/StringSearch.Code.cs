using System;
using System.Collections.Generic;
using System.Linq;

internal enum BracketKind { None, Round, Square, Curly, Angle }

/// <summary>
/// How far an operand reaches: None takes one term (with its member accesses, calls and
/// indexes), UnaryOps also a leading unary operator, and each further level also takes binary
/// operators that bind at least that tightly.
/// </summary>
internal enum OperatorLevel { None, UnaryOps, MultiplicativeOrHigher, VBIntegerDivisionOrHigher, RelationalOrHigher }

internal static partial class StringSearch
{
	private const string Openers = "([{<", Closers = ")]}>", OperatorChars = "=<>!+-*/\\^&%|~:";
	private static readonly string[] SymbolOperators = { "**", "//", "<<", ">>", "<=", ">=", "==", "!=", "<>", "^", "*", "/", "\\", "%", "+", "-", "&", "<", ">" };
	private static readonly HashSet<string> WordOperators = new HashSet<string> { "Mod", "And", "Or", "Xor", "AndAlso", "OrElse", "Not", "Is", "IsNot", "Like", "and", "or", "not", "is", "in" };

	/// <summary>
	/// The bracket matching the one at index: forward from an opener, backward from a closer.
	/// </summary>
	public static int MatchingBracket(string text, int index)
	{
		if (text == null || index < 0 || index >= text.Length)
			return -1;
		int kind = Openers.IndexOf(text[index]), step = 1;
		if (kind < 0)
		{
			kind = Closers.IndexOf(text[index]);
			step = -1;
		}
		if (kind < 0)
			return -1;
		bool[] literal = LiteralMask(text);
		int depth = 0;
		for (int pos = index; pos >= 0 && pos < text.Length; pos += step)
		{
			if (pos != index && literal[pos])
				continue;
			if (text[pos] == Openers[kind])
				depth += step;
			else if (text[pos] == Closers[kind])
				depth -= step;
			if (depth == 0)
				return pos;
		}
		return -1;
	}

	public static string BracketContents(string text, int open, int close) => close > open ? text.Substring(open + 1, close - open - 1) : "";

	public static string BracketContents(string text, int open) => BracketContents(text, open, MatchingBracket(text, open));

	private static BracketKind KindOf(char c) => (BracketKind)(Openers.IndexOf(c) + 1);

	/// <summary>
	/// The unclosed openers before index, outermost first; '<' counts only with angle set.
	/// </summary>
	private static List<int> OpenBrackets(string text, int index, bool angle)
	{
		var open = new List<int>();
		for (int pos = 0; pos < Math.Min(index, text.Length); pos++)
		{
			char c = text[pos];
			if (c == '"')
			{
				pos = LiteralEndFrom(text, pos);
				if (pos < 0)
					break;
			}
			else if ("([{".IndexOf(c) > -1 || angle && c == '<')
				open.Add(pos);
			else if ((")]}".IndexOf(c) > -1 || angle && c == '>') && open.Count > 0)
				open.RemoveAt(open.Count - 1);
		}
		return open;
	}

	/// <summary>
	/// Index of the nearest unclosed opener of the kind before index (of any kind but angle for
	/// None), or -1.
	/// </summary>
	public static int EnclosingBracket(string text, int index, BracketKind kind)
	{
		List<int> open = OpenBrackets(text, index, kind == BracketKind.Angle);
		for (int i = open.Count - 1; i >= 0; i--)
			if (kind == BracketKind.None || KindOf(text[open[i]]) == kind)
				return open[i];
		return -1;
	}

	public static bool IsInside(string text, int index, BracketKind kind) => EnclosingBracket(text, index, kind) > -1;

	public static BracketKind EnclosingKind(string text, int index)
	{
		int open = EnclosingBracket(text, index, BracketKind.None);
		return open < 0 ? BracketKind.None : KindOf(text[open]);
	}

	public static int NestingLevel(string text, int index) => OpenBrackets(text, index, false).Count;

	/// <summary>
	/// Splits at the separator where it is outside brackets and literals.
	/// </summary>
	public static string[] SplitOutside(string text, char separator, bool trim)
	{
		var parts = new List<string>();
		int depth = 0, from = 0;
		for (int pos = 0; pos < text.Length; pos++)
		{
			char c = text[pos];
			if (c == '"')
			{
				pos = LiteralEndFrom(text, pos);
				if (pos < 0)
					break;
			}
			else if ("([{".IndexOf(c) > -1)
				depth++;
			else if (")]}".IndexOf(c) > -1)
				depth--;
			else if (c == separator && depth == 0)
			{
				parts.Add(text.Substring(from, pos - from));
				from = pos + 1;
			}
		}
		parts.Add(text.Substring(from));
		return trim ? parts.Select(part => part.Trim()).ToArray() : parts.ToArray();
	}

	public static bool IsIdentifierStartChar(char c) => char.IsLetter(c) || c == '_';

	public static bool IsIdentifier(string text, bool allowDots) => !string.IsNullOrEmpty(text) && (allowDots ? text.Split('.') : new[] { text }).All(part => part.Length > 0 && IsIdentifierStartChar(part[0]) && part != "_" && part.All(IsWordChar));

	/// <summary>
	/// The word from index on, after any spaces; with dotted, a qualified name.
	/// </summary>
	public static string WordAt(string text, int index, bool dotted)
	{
		int pos = Math.Max(index, 0);
		while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t'))
			pos++;
		int start = pos;
		while (pos < text.Length && (IsWordChar(text[pos]) || dotted && text[pos] == '.' && pos > start && pos + 1 < text.Length && IsWordChar(text[pos + 1])))
			pos++;
		return text.Substring(start, pos - start);
	}

	/// <summary>
	/// The word ending at index (-1 for the end of the text), before any spaces there.
	/// </summary>
	public static string WordBefore(string text, int index, bool dotted)
	{
		int pos = index < 0 || index >= text.Length ? text.Length - 1 : index;
		while (pos >= 0 && (text[pos] == ' ' || text[pos] == '\t'))
			pos--;
		int end = pos;
		while (pos >= 0 && (IsWordChar(text[pos]) || dotted && text[pos] == '.' && pos < end && pos > 0 && IsWordChar(text[pos - 1])))
			pos--;
		return text.Substring(pos + 1, end - pos);
	}

	/// <summary>
	/// The characters from index (after spaces) up to the next whitespace.
	/// </summary>
	public static string NonSpaceRunAt(string text, int index)
	{
		string rest = text.Substring(Math.Min(Math.Max(index, 0), text.Length)).TrimStart();
		int end = rest.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
		return end < 0 ? rest : rest.Substring(0, end);
	}

	/// <summary>
	/// True when a name starts at index: no identifier character or '.' comes before it.
	/// </summary>
	public static bool IsWordStart(string text, int index) => index <= 0 || !IsWordChar(text[index - 1]) && text[index - 1] != '.';

	/// <summary>
	/// The operand after the operator at index: spaces and the operator are skipped first.
	/// </summary>
	public static string ExpressionAfter(string text, int index, OperatorLevel level)
	{
		int pos = SkipSpaces(text, Math.Max(index, 0), 1), first = pos;
		if (pos < text.Length && text[pos] == '.')
			pos++;
		else
			while (pos < text.Length && OperatorChars.IndexOf(text[pos]) > -1)
				pos++;
		if (pos == first && WordOperators.Contains(WordAt(text, pos, false)))
			pos += WordAt(text, pos, false).Length;
		int start = pos = SkipSpaces(text, pos, 1), end = start;
		while (pos < text.Length)
		{
			if (level >= OperatorLevel.UnaryOps)
				pos = SkipUnary(text, pos);
			int termEnd = TermEnd(text, pos);
			if (termEnd <= pos)
				break;
			end = termEnd;
			int next = SkipSpaces(text, end, 1);
			if (next >= text.Length)
				break;
			string op = SymbolOperators.FirstOrDefault(symbol => string.CompareOrdinal(text, next, symbol, 0, symbol.Length) == 0) ?? WordAt(text, next, false);
			if (Rank(op) > level)
				break;
			pos = SkipSpaces(text, next + op.Length, 1);
		}
		return text.Substring(start, end - start);
	}

	/// <summary>
	/// The operand before index, which is left out, as ExpressionAfter the other way.
	/// </summary>
	public static string ExpressionBefore(string text, int index, OperatorLevel level)
	{
		int pos = SkipSpaces(text, (index < 0 || index > text.Length ? text.Length : index) - 1, -1), last = pos;
		while (pos >= 0 && OperatorChars.IndexOf(text[pos]) > -1)
			pos--;
		if (pos == last && pos >= 0 && WordOperators.Contains(WordBefore(text, pos, false)))
			pos -= WordBefore(text, pos, false).Length;
		int end = pos = SkipSpaces(text, pos, -1), start = end + 1;
		while (pos >= 0)
		{
			int termStart = TermStart(text, pos);
			if (termStart > pos)
				break;
			start = termStart;
			pos = SkipSpaces(text, termStart - 1, -1);
			if (level >= OperatorLevel.UnaryOps && pos >= 0 && (text[pos] == '-' || text[pos] == '+' || WordBefore(text, pos, false) == "Not"))
			{
				int before = pos - (text[pos] == '-' || text[pos] == '+' ? 1 : 3);
				char previous = PreviousNonSpaceChar(text, before);
				if (previous == '\0' || "=(,".IndexOf(previous) > -1 || OperatorChars.IndexOf(previous) > -1)
				{
					start = before + 1;
					pos = SkipSpaces(text, before, -1);
				}
			}
			if (pos < 0)
				break;
			string op = SymbolOperators.FirstOrDefault(symbol => pos - symbol.Length + 1 >= 0 && string.CompareOrdinal(text, pos - symbol.Length + 1, symbol, 0, symbol.Length) == 0) ?? WordBefore(text, pos, false);
			if (Rank(op) > level)
				break;
			pos = SkipSpaces(text, pos - op.Length, -1);
		}
		return start > end ? "" : text.Substring(start, end - start + 1);
	}

	private static int SkipSpaces(string text, int pos, int step)
	{
		while (pos >= 0 && pos < text.Length && char.IsWhiteSpace(text[pos]))
			pos += step;
		return pos;
	}

	private static int SkipUnary(string text, int pos)
	{
		if (pos < text.Length && (text[pos] == '-' || text[pos] == '+'))
			return SkipSpaces(text, pos + 1, 1);
		return WordAt(text, pos, false) == "Not" ? SkipSpaces(text, pos + 3, 1) : pos;
	}

	/// <summary>
	/// The level from which a binary operator belongs to an operand; above all levels for others.
	/// </summary>
	private static OperatorLevel Rank(string op)
	{
		switch (op)
		{
			case "^": case "**": case "*": case "/":
				return OperatorLevel.MultiplicativeOrHigher;
			case "\\": case "//":
				return OperatorLevel.VBIntegerDivisionOrHigher;
			case "Mod": case "%": case "+": case "-": case "&": case "<<": case ">>": case "<": case ">": case "<=": case ">=": case "==": case "!=": case "<>": case "Is": case "IsNot": case "is": case "Like":
				return OperatorLevel.RelationalOrHigher;
			default:
				return OperatorLevel.RelationalOrHigher + 1;
		}
	}

	/// <summary>
	/// End (exclusive) of the term at pos: a literal, a bracketed group or a name or number, with
	/// "New", member accesses, calls and indexes; pos itself when no term starts there.
	/// </summary>
	internal static int TermEnd(string text, int pos)
	{
		if (pos >= text.Length)
			return pos;
		int p = pos;
		char c = text[p];
		if (c == '"')
		{
			p = LiteralEndFrom(text, p);
			if (p < 0)
				return text.Length;
			p++;
			if (p < text.Length && char.ToLower(text[p]) == 'c' && (p + 1 == text.Length || !IsWordChar(text[p + 1])))
				p++;
		}
		else if ("([{".IndexOf(c) > -1)
		{
			p = MatchingBracket(text, p);
			if (p < 0)
				return text.Length;
			p++;
		}
		else if (IsWordChar(c) || c == '-' && p + 1 < text.Length && char.IsDigit(text[p + 1]))
		{
			string word = WordAt(text, p + (c == '-' ? 1 : 0), false);
			p += word.Length + (c == '-' ? 1 : 0);
			if ((word == "New" || word == "new") && p < text.Length && text[p] == ' ')
				p = TermEnd(text, SkipSpaces(text, p, 1));
		}
		while (p > pos && p < text.Length)
		{
			c = text[p];
			if ((c == '.' || c == '!') && p + 1 < text.Length && IsWordChar(text[p + 1]) || c == '?' && p + 1 < text.Length && text[p + 1] == '.')
				p = c == '?' ? p + 1 : p + 1 + WordAt(text, p + 1, false).Length;
			else if (c == '(' || c == '[')
			{
				p = MatchingBracket(text, p);
				if (p < 0)
					return text.Length;
				p++;
			}
			else
				break;
		}
		return p;
	}

	/// <summary>
	/// Start of the term that ends at pos, as TermEnd the other way; pos + 1 when none ends there.
	/// </summary>
	internal static int TermStart(string text, int pos)
	{
		int p = pos;
		bool[] literal = LiteralMask(text);
		while (p >= 0)
		{
			char c = text[p];
			bool group = false;
			if (literal[p] || char.ToLower(c) == 'c' && p > 0 && text[p - 1] == '"' && literal[p - 1])
			{
				p -= literal[p] ? 0 : 1;
				while (p > 0 && literal[p - 1])
					p--;
				p--;
			}
			else if (")]}".IndexOf(c) > -1)
			{
				p = MatchingBracket(text, p) - 1;
				if (p < -1)
					return pos + 1;
				group = true;
			}
			else if (IsWordChar(c))
				p -= WordBefore(text, p, false).Length;
			else
				break;
			if (p > 1 && text[p] == '.' && text[p - 1] == '?')
				p -= 2;
			else if (p > 0 && (text[p] == '.' || text[p] == '!') && (IsWordChar(text[p - 1]) || ")]\"".IndexOf(text[p - 1]) > -1))
				p--;
			else if (!(group && p >= 0 && (IsWordChar(text[p]) || text[p] == ')' || text[p] == ']')))
				break;
		}
		if (p == pos)
			return pos + 1;
		int before = SkipSpaces(text, p, -1);
		string word = before > -1 && before < p ? WordBefore(text, before, false) : "";
		return word == "New" || word == "new" ? before - 2 : p + 1;
	}

	/// <summary>
	/// Removes parentheses that enclose the whole text, as often as they do.
	/// </summary>
	public static string StripOuterParentheses(string text)
	{
		text = text.Trim();
		while (text.Length > 1 && text[0] == '(' && MatchingBracket(text, 0) == text.Length - 1)
			text = text.Substring(1, text.Length - 2).Trim();
		return text;
	}

	/// <summary>
	/// Start (backward) or end (forward) of the expression holding index: the nearest unclosed
	/// bracket, a separating ',' or ';', an assignment '=', or the text's edge.
	/// </summary>
	public static int ExpressionBoundary(string text, int index, bool backward)
	{
		bool[] literal = LiteralMask(text);
		int step = backward ? -1 : 1, depth = 0;
		for (int pos = index + step; pos >= 0 && pos < text.Length; pos += step)
		{
			char c = text[pos];
			if (literal[pos])
				continue;
			if ((backward ? ")]}" : "([{").IndexOf(c) > -1)
				depth++;
			else if ((backward ? "([{" : ")]}").IndexOf(c) > -1 && depth-- == 0 || depth == 0 && (c == ',' || c == ';' || c == '=' && "=!<>".IndexOf(CharAt(text, pos - 1)) < 0 && CharAt(text, pos + 1) != '='))
				return backward ? pos + 1 : pos;
			else if (backward && depth == 0 && IsWordStart(text, pos) && (WordAt(text, pos, false) == "return" || WordAt(text, pos, false) == "yield"))
				return pos + WordAt(text, pos, false).Length;
		}
		return backward ? 0 : text.Length;
	}
}
