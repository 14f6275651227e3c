using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConversionData = PythonConversion.ConversionData;

/// <summary>
/// What a known library method call becomes: its Python name, whether it is read as a value, the
/// type it gives, the module it needs and the note it leaves.
/// </summary>
internal sealed class MethodCallInfo
{
	public readonly string NewName, NewType, RequiredImport, Note;
	public readonly bool IsProperty;

	public MethodCallInfo(string newName, bool isProperty, string newType, string requiredImport, string note)
	{
		NewName = newName;
		IsProperty = isProperty;
		NewType = newType;
		RequiredImport = requiredImport;
		Note = note;
	}
}

/// <summary>
/// A conversion a call's result needs in Python, to the named type.
/// </summary>
internal sealed class MethodReturnCast
{
	public readonly string TypeName;

	public MethodReturnCast(string typeName)
	{
		TypeName = typeName;
	}
}

/// <summary>
/// VB identifiers are the same whatever their case.
/// </summary>
internal static class IdentifierComparer
{
	public static bool AreEqual(string name, string other) => string.Equals(name, other, StringComparison.OrdinalIgnoreCase);
}

internal static class Identifiers
{
	/// <summary>
	/// The identifier that starts at index, or "" when none does ("5" after the '.' of "1.5").
	/// </summary>
	public static string GetIdentifierAt(string text, int index)
	{
		if (index < 0 || index >= text.Length || !ModelLexer.IsStart(text[index]))
			return "";
		int end = index;
		while (end < text.Length && ModelLexer.IsPart(text[end]))
			end++;
		return text.Substring(index, end - index);
	}
}

internal static class MethodCallParser
{
	/// <summary>
	/// The identifier the expression ends with. A call written without parentheses ends with its
	/// name, so Python needs them added; one ending in ')' or ']' has none.
	/// </summary>
	public static void GetLastIdentifier(ref string line, out string identifier, out int endIndexExclusive, out bool methodCallRequiresParentheses, out bool endsWithSquareBracket)
	{
		line = line.TrimEnd();
		endsWithSquareBracket = line.EndsWith("]");
		endIndexExclusive = line.Length;
		int start = endIndexExclusive;
		while (start > 0 && ModelLexer.IsPart(line[start - 1]))
			start--;
		identifier = start < endIndexExclusive && ModelLexer.IsStart(line[start]) ? line.Substring(start, endIndexExclusive - start) : "";
		methodCallRequiresParentheses = identifier.Length > 0;
	}
}

/// <summary>
/// The library members the conversion knows. QuickMethods are shared members found by their full
/// name alone (Console.WriteLine is print); Methods are members of the collection and string
/// types, found by the declared type of the variable they are used on (a List's Add is append).
/// </summary>
public class CommonMethodParameters
{
	internal abstract class KnownMethod
	{
		public readonly string Name, NewName;
		protected readonly bool IsValue;
		private readonly List<MethodReturnCast> returnCasts;

		protected KnownMethod(string name, string newName, bool isValue, List<MethodReturnCast> returnCasts = null)
		{
			Name = name;
			NewName = newName;
			IsValue = isValue;
			this.returnCasts = returnCasts;
		}

		/// <summary>
		/// The member name as the code writes it after its qualifier.
		/// </summary>
		protected virtual string MemberName => Name;

		public IEnumerable<string> PropertyNames => IsValue ? new[] { MemberName } : null;

		public bool HasName(string name) => IdentifierComparer.AreEqual(name, MemberName) || IdentifierComparer.AreEqual(name, Name);

		protected virtual bool TakesArguments(int argumentCount) => !IsValue || argumentCount == 0;

		public MethodCallInfo GetMethodCallInfo(string methodName, int argumentCount) => HasName(methodName) && TakesArguments(argumentCount) ? new MethodCallInfo(NewName, IsValue, "", "", "") : null;

		public bool IsMethodCall(string methodName, int argumentCount) => !IsValue && HasName(methodName) && TakesArguments(argumentCount);

		public bool TryGetReturnCasts(string methodName, int argumentCount, out List<MethodReturnCast> casts)
		{
			casts = returnCasts;
			return IsMethodCall(methodName, argumentCount);
		}

		public virtual bool TryConvertFullName(ref string line, bool isStatement, string indentation, string methodName, ref int methodNameStart) => false;

		public virtual bool TryConvertCall(ref string line, bool isStatement, string indentation, string methodName, ref int methodNameStart) => false;

		public virtual bool TryConvertPropertyAccess(ref string line, bool isStatement, string indentation, string methodName, ref int methodNameStart) => false;

		/// <summary>
		/// Converts the member at methodNameStart used on a value whose type is known to have it.
		/// </summary>
		internal virtual bool ConvertOn(ref string line, string methodName, ref int methodNameStart) => false;

		public virtual bool ConvertMethodCall(ref string line, StringBuilder output, List<string> lines, ref int lineIndex, bool isStatement, string indentation, Dictionary<string, int> counters, string methodName, int methodNameStart, ref bool modified, bool option, ConversionPass.State state) => false;

		/// <summary>
		/// methodCalled is the dotted name the line ends with, methodCalledExtended the library
		/// family of its qualifier's type with the member ("List.Clear"); each is worked out once,
		/// by the first method that needs it.
		/// </summary>
		public abstract bool MatchesMethodCall(string line, int endIndexExclusive, ref string methodCalled, ref string methodCalledExtended, ref string methodCalledExtended2, string identifier);

		/// <summary>
		/// The expression before the '.' in front of the member at nameStart, with where it starts;
		/// null when the member has no qualifier.
		/// </summary>
		protected static string Qualifier(string line, int nameStart, out int start)
		{
			int dot = nameStart - 1;
			start = dot;
			if (dot < 1 || line[dot] != '.' || line[dot - 1] == '.')
				return null;
			start = ModelLexer.QualifierStart(line, dot);
			string target = line.Substring(start, dot - start).Trim();
			return target.Length > 0 ? target : null;
		}

		/// <summary>
		/// The argument list after the member name, as open and close indexes, or -1 without one.
		/// </summary>
		protected static void ArgumentList(string line, int nameEnd, out int open, out int close)
		{
			open = ModelLexer.NextNonSpace(line, nameEnd);
			close = open > -1 && line[open] == '(' ? ModelLexer.MatchClose(line, open) : -1;
			if (close < 0)
				open = -1;
		}
	}

	/// <summary>
	/// A shared library member written by its type: "Console.WriteLine(x)" is "print(x)", a
	/// value such as "String.Empty" is "\"\"". extraArgument is added to the call's arguments
	/// ("Console.Write(x)" is "print(x, end=\"\")").
	/// </summary>
	internal sealed class SharedMember : KnownMethod
	{
		private readonly string extraArgument;

		public SharedMember(string fullName, string newName, bool isValue = false, string extraArgument = "") : base(fullName, newName, isValue)
		{
			this.extraArgument = extraArgument;
		}

		protected override string MemberName => Name.Substring(Name.LastIndexOf('.') + 1);

		public string TypeName => Name.Substring(0, Name.LastIndexOf('.'));

		public override bool TryConvertFullName(ref string line, bool isStatement, string indentation, string methodName, ref int methodNameStart)
		{
			string qualifier = Qualifier(line, methodNameStart, out int start);
			if (qualifier == null || !IdentifierComparer.AreEqual(qualifier + "." + methodName, Name))
				return false;
			int end = methodNameStart + methodName.Length;
			string replacement = NewName;
			ArgumentList(line, end, out int open, out int close);
			if (extraArgument.Length > 0 && open > -1)
			{
				string arguments = line.Substring(open + 1, close - open - 1).Trim();
				replacement += "(" + arguments + (arguments.Length > 0 ? ", " : "") + extraArgument + ")";
				end = close + 1;
			}
			line = line.Substring(0, start) + replacement + line.Substring(end);
			methodNameStart = start;
			return true;
		}

		public override bool MatchesMethodCall(string line, int endIndexExclusive, ref string methodCalled, ref string methodCalledExtended, ref string methodCalledExtended2, string identifier)
		{
			if (methodCalled == null)
				methodCalled = StringSearch.WordBefore(line, endIndexExclusive, true);
			return !IsValue && IdentifierComparer.AreEqual(methodCalled, Name);
		}
	}

	/// <summary>
	/// A shared member of a value type that gives its result through its last argument, as
	/// "Integer.TryParse(s, n)" does: the argument goes in a holder that is copied back after the
	/// call, as the TryParse helper class reads it.
	/// </summary>
	internal sealed class OutArgumentMember : KnownMethod
	{
		public OutArgumentMember(string name) : base(name, name, false) {}

		public override bool ConvertMethodCall(ref string line, StringBuilder output, List<string> lines, ref int lineIndex, bool isStatement, string indentation, Dictionary<string, int> counters, string methodName, int methodNameStart, ref bool modified, bool option, ConversionPass.State state)
		{
			string type = HasName(methodName) ? Qualifier(line, methodNameStart, out _) : null;
			ArgumentList(line, methodNameStart + methodName.Length, out int open, out int close);
			if (type == null || open < 0 || TypeInference.GetBasicType(type.Substring(type.LastIndexOf('.') + 1)) == BuiltInType.None)
				return false;
			List<string> arguments = ModelLexer.SplitTopLevel(line.Substring(open + 1, close - open - 1), ',');
			string result = arguments[arguments.Count - 1].Trim(), holder = result;
			if (arguments.Count < 2 || result.StartsWith(HelperClassesVBToPython.TempRefPrefix))
				return false;
			bool changed = false, appended = false, inserted = false;
			HelperClassesVBToPython.ConvertByRefArgument(ref holder, result, type, ref line, output, lines, ref lineIndex, counters, ref changed, ref appended, ref inserted, ref state.TemporaryNames, ExpressionParser.GetStatementContext(line, false));
			arguments[arguments.Count - 1] = " " + holder;
			line = line.Substring(0, open + 1) + string.Join(",", arguments) + line.Substring(close);
			modified |= holder != result;
			return holder != result;
		}

		public override bool MatchesMethodCall(string line, int endIndexExclusive, ref string methodCalled, ref string methodCalledExtended, ref string methodCalledExtended2, string identifier) => false;
	}

	/// <summary>
	/// A member of a library family (List, Dictionary, Set, Text) used on a variable of such a
	/// type. NewName " in " makes a membership test ("(x in items)"), "[]" an item assignment
	/// ("d[k] = v"), "len" the length with its truth tests; anything else is the Python method.
	/// </summary>
	internal sealed class TypedMember : KnownMethod
	{
		public readonly string Family;

		public TypedMember(string family, string name, string newName) : base(name, newName, newName == "len")
		{
			Family = family;
		}

		/// <summary>
		/// typeKnown says the caller has found the qualifier's type to be of this family.
		/// </summary>
		private bool AppliesTo(string qualifier, bool typeKnown) => qualifier != null && (typeKnown || (Family.Length == 0 ? LibraryMapping.FamilyName(qualifier).Length > 0 : LibraryMapping.FamilyName(qualifier) == Family));

		public override bool TryConvertCall(ref string line, bool isStatement, string indentation, string methodName, ref int methodNameStart) => ConvertCall(ref line, methodName, ref methodNameStart, false);

		public override bool TryConvertPropertyAccess(ref string line, bool isStatement, string indentation, string methodName, ref int methodNameStart) => ConvertPropertyAccess(ref line, methodName, ref methodNameStart, false);

		internal override bool ConvertOn(ref string line, string methodName, ref int methodNameStart) => ConvertCall(ref line, methodName, ref methodNameStart, true) || ConvertPropertyAccess(ref line, methodName, ref methodNameStart, true);

		private bool ConvertCall(ref string line, string methodName, ref int methodNameStart, bool typeKnown)
		{
			if (IsValue || NewName == "[]" || !HasName(methodName))
				return false;
			string target = Qualifier(line, methodNameStart, out int start);
			if (!AppliesTo(target, typeKnown))
				return false;
			ArgumentList(line, methodNameStart + methodName.Length, out int open, out int close);
			string arguments = open > -1 ? line.Substring(open + 1, close - open - 1).Trim() : "";
			int end = open > -1 ? close + 1 : methodNameStart + methodName.Length;
			if (NewName == " in ")
			{
				string test = "(" + arguments + " in " + target + ")";
				line = line.Substring(0, start) + test + line.Substring(end);
				methodNameStart = start;
			}
			else
			{
				// A comparison given to Sort is Python's key: "items.Sort(AddressOf Cmp)" is
				// "items.sort(key=functools.cmp_to_key(Cmp))".
				if (Name == "Sort" && arguments.Length > 0 && !arguments.StartsWith("key=", StringComparison.Ordinal))
					arguments = "key=" + ImportMarkers.Require("functools") + "cmp_to_key(" + arguments + ")";
				line = line.Substring(0, methodNameStart) + NewName + "(" + arguments + ")" + line.Substring(end);
			}
			return true;
		}

		/// <summary>
		/// "items.Count" is "len(items)"; compared with zero it is a truth test: "d.Count = 0" is
		/// "not d", "d.Count > 0" is "d".
		/// </summary>
		private bool ConvertPropertyAccess(ref string line, string methodName, ref int methodNameStart, bool typeKnown)
		{
			if (!IsValue || !HasName(methodName))
				return false;
			string target = Qualifier(line, methodNameStart, out int start);
			int end = methodNameStart + methodName.Length;
			int next = ModelLexer.NextNonSpace(line, end);
			if (!AppliesTo(target, typeKnown) || (next > -1 && line[next] == '('))
				return false;
			string rest = line.Substring(end).TrimStart();
			foreach (string comparison in new[] { "== 0", "= 0", "<> 0", "!= 0", "> 0" })
			{
				if (rest.StartsWith(comparison) && (rest.Length == comparison.Length || !char.IsDigit(rest[comparison.Length])))
				{
					string test = comparison.EndsWith("= 0") && comparison.Length <= 4 && !comparison.StartsWith("!") ? "not " + target : target;
					line = line.Substring(0, start) + test + line.Substring(line.IndexOf(comparison, end, StringComparison.Ordinal) + comparison.Length);
					methodNameStart = start;
					return true;
				}
			}
			line = line.Substring(0, start) + "len(" + target + ")" + line.Substring(end);
			methodNameStart = start;
			return true;
		}

		/// <summary>
		/// A statement "d.Add(k, v)" on a dictionary is the item assignment "d[k] = v".
		/// </summary>
		public override bool ConvertMethodCall(ref string line, StringBuilder output, List<string> lines, ref int lineIndex, bool isStatement, string indentation, Dictionary<string, int> counters, string methodName, int methodNameStart, ref bool modified, bool option, ConversionPass.State state)
		{
			if (NewName != "[]" || !HasName(methodName))
				return false;
			string target = Qualifier(line, methodNameStart, out int start);
			ArgumentList(line, methodNameStart + methodName.Length, out int open, out int close);
			if (!AppliesTo(target, false) || open < 0 || line.Substring(0, start).Trim().Length > 0)
				return false;
			List<string> arguments = ModelLexer.SplitTopLevel(line.Substring(open + 1, close - open - 1), ',');
			if (arguments.Count != 2)
				return false;
			line = line.Substring(0, start) + target + "[" + arguments[0].Trim() + "] = " + arguments[1].Trim() + line.Substring(close + 1);
			modified = true;
			return true;
		}

		public override bool MatchesMethodCall(string line, int endIndexExclusive, ref string methodCalled, ref string methodCalledExtended, ref string methodCalledExtended2, string identifier)
		{
			if (methodCalledExtended == null)
			{
				string target = Qualifier(line, endIndexExclusive - identifier.Length, out _);
				methodCalledExtended = target == null ? "" : LibraryMapping.FamilyName(target) + "." + identifier;
			}
			return !IsValue && IdentifierComparer.AreEqual(methodCalledExtended, Family + "." + Name);
		}
	}

	/// <summary>
	/// The members of a library family ("List", "Dictionary", "Set", "Text") with the ones every
	/// family has (Count, Length); "Array" gives only those. Null for no family.
	/// </summary>
	internal static List<KnownMethod> MembersOf(string family) => string.IsNullOrEmpty(family) ? null : Methods.All.OfType<TypedMember>().Where(m => m.Family.Length == 0 || m.Family == family).ToList<KnownMethod>();

	internal static bool ConvertMemberAfter(ref string line, string family, int tokenStart, ref int tokenEnd) => ConvertMemberAfter(ref line, MembersOf(family), tokenStart, ref tokenEnd);

	/// <summary>
	/// Converts the member used right after the token ("items.Add(x)" after "items") by the
	/// first of the members that has it. tokenEnd moves to the end of a rewrite that took the
	/// token in ("len(items)").
	/// </summary>
	internal static bool ConvertMemberAfter(ref string line, List<KnownMethod> members, int tokenStart, ref int tokenEnd)
	{
		int dot = members == null ? -1 : ModelLexer.NextNonSpace(line, tokenEnd);
		if (dot < 0 || line[dot] != '.')
			return false;
		int nameStart = ModelLexer.NextNonSpace(line, dot + 1);
		string name = nameStart < 0 ? "" : Identifiers.GetIdentifierAt(line, nameStart);
		string before = line;
		foreach (KnownMethod member in members)
		{
			int start = nameStart;
			if (name.Length > 0 && member.ConvertOn(ref line, name, ref start))
			{
				if (start <= tokenStart)
				{
					int same = 0;
					while (same < line.Length && same < before.Length && line[line.Length - 1 - same] == before[before.Length - 1 - same])
						same++;
					tokenEnd = Math.Max(tokenStart, line.Length - same);
				}
				return true;
			}
		}
		return false;
	}

	internal static class QuickMethods
	{
		public static readonly KnownMethod[] All =
		{
			new SharedMember("Console.WriteLine", "print"), new SharedMember("Console.Write", "print", false, "end=\"\""), new SharedMember("Console.ReadLine", "input"),
			new SharedMember("String.Empty", "\"\"", true), new SharedMember("Environment.NewLine", "\"\\n\"", true), new SharedMember("String.Join", "str.join"),
			new OutArgumentMember("TryParse")
		};
	}

	internal static class Methods
	{
		public static readonly KnownMethod[] All = Members("List", "Add=append", "AddRange=extend", "Insert=insert", "Remove=remove", "RemoveAt=pop", "Clear=clear", "Sort=sort", "Reverse=reverse", "IndexOf=index", "Contains= in ", "Enqueue=append", "Push=append", "Pop=pop")
			.Concat(Members("Dictionary", "Add=[]", "Remove=pop", "Clear=clear", "ContainsKey= in ", "Contains= in "))
			.Concat(Members("Set", "Add=add", "Remove=remove", "Clear=clear", "Contains= in ", "UnionWith=update"))
			.Concat(Members("Text", "ToUpper=upper", "ToLower=lower", "Trim=strip", "TrimStart=lstrip", "TrimEnd=rstrip", "StartsWith=startswith", "EndsWith=endswith", "Contains= in "))
			.Concat(Members("", "Count=len", "Length=len")).ToArray();

		private static IEnumerable<KnownMethod> Members(string family, params string[] pairs) => pairs.Select(p => new TypedMember(family, p.Substring(0, p.IndexOf('=')), p.Substring(p.IndexOf('=') + 1)));
	}
}
