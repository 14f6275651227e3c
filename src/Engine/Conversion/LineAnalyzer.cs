using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Reads what a VB line declares or closes. Keywords are matched without case, as VB does; the
/// line may already carry the cleanup pass's lower-case keywords (return, new, null).
/// </summary>
internal static class LineAnalyzer
{
    private static readonly string[] AccessWords = { "Public", "Private", "Protected", "Friend" };

    /// <summary>
    /// The words that may stand before a declaration's keyword or name.
    /// </summary>
    private static readonly HashSet<string> Modifiers = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "Public", "Private", "Protected", "Friend", "Shared", "Shadows", "Overloads", "Overrides", "Overridable", "NotOverridable",
        "MustOverride", "MustInherit", "NotInheritable", "ReadOnly", "WriteOnly", "WithEvents", "Default", "Partial", "Static",
        "Async", "Iterator", "Widening", "Narrowing", "Dim", "Const"
    };

    private static readonly (string Word, LineKind Kind)[] HeaderWords =
    {
        ("Imports", LineKind.ImportsStatement), ("Namespace", LineKind.NamespaceStatement), ("Class", LineKind.ClassHeader),
        ("Structure", LineKind.StructureHeader), ("Module", LineKind.ModuleHeader), ("Interface", LineKind.InterfaceHeader),
        ("Enum", LineKind.EnumHeader), ("Delegate", LineKind.DelegateDeclaration), ("Declare", LineKind.OlderStyleAPIDeclaration),
        ("Custom", LineKind.CustomEvent), ("Event", LineKind.EventDeclaration)
    };

    private static readonly Dictionary<string, StatementKind> EndKinds = new Dictionary<string, StatementKind>(StringComparer.OrdinalIgnoreCase)
    {
        { "If", StatementKind.EndIf }, { "Try", StatementKind.EndTry }, { "While", StatementKind.EndWhile }, { "Select", StatementKind.EndSelect },
        { "Using", StatementKind.EndUsing }, { "With", StatementKind.EndWith }, { "SyncLock", StatementKind.EndSyncLock },
        { "Class", StatementKind.EndClass }, { "Module", StatementKind.EndModule }, { "Structure", StatementKind.EndStructure },
        { "Interface", StatementKind.EndInterface }, { "Enum", StatementKind.EndEnum }, { "Namespace", StatementKind.EndNamespace },
        { "Sub", StatementKind.EndSub }, { "Function", StatementKind.EndFunction }, { "Operator", StatementKind.EndOperator },
        { "Property", StatementKind.EndProperty }, { "Event", StatementKind.EndCustomEvent }, { "Get", StatementKind.EndGet },
        { "Set", StatementKind.EndSet }, { "AddHandler", StatementKind.EndAddHandler }, { "RemoveHandler", StatementKind.EndRemoveHandler }
    };

    private static readonly Dictionary<string, StatementKind> MethodStatements = new Dictionary<string, StatementKind>(StringComparer.OrdinalIgnoreCase)
    {
        { "Exit Sub", StatementKind.ExitSub }, { "Exit Function", StatementKind.ExitFunction }, { "Exit Operator", StatementKind.ExitOperator },
        { "Exit Property", StatementKind.ExitProperty }, { "Return", StatementKind.Return }, { "Exit For", StatementKind.ExitFor },
        { "Exit Do", StatementKind.ExitDo }, { "Exit While", StatementKind.ExitWhile }, { "Exit Try", StatementKind.ExitTry },
        { "Exit Select", StatementKind.ExitSelect }, { "Continue For", StatementKind.ContinueFor }, { "Continue Do", StatementKind.ContinueDo },
        { "Continue While", StatementKind.ContinueWhile }, { "Resume", StatementKind.Resume }, { "Resume Next", StatementKind.ResumeNext },
        { "On Error Resume Next", StatementKind.OnErrorResumeNext }, { "On Error GoTo -1", StatementKind.OnErrorGotoMinusOne }
    };

    /// <summary>
    /// The access modifiers that lead the line, such as "Protected Friend"; "" when it has none.
    /// </summary>
    public static string GetAccessModifier(string line)
    {
        List<string> found = new List<string>();
        foreach (string word in LeadingModifiers(line))
        {
            string access = AccessWords.FirstOrDefault(a => a.Equals(word, StringComparison.OrdinalIgnoreCase));
            if (access != null)
                found.Add(access);
        }
        return string.Join(" ", found);
    }

    public static string GetClassName(string line) => NameAfter(line, "Class");

    public static string GetModuleName(string line) => NameAfter(line, "Module");

    public static string GetStructureName(string line) => NameAfter(line, "Structure");

    public static string GetInterfaceName(string line) => NameAfter(line, "Interface");

    public static string GetDelegateName(string line)
    {
        string rest = StripAfterWord(line, "Delegate");
        string name = NameAfter(rest, "Sub");
        return name.Length > 0 ? name : NameAfter(rest, "Function");
    }

    /// <summary>
    /// The dotted name after Namespace, such as "A.B".
    /// </summary>
    public static string GetNamespaceName(string line)
    {
        string core = Core(line, out _);
        return StartsWithWord(core, "Namespace") ? core.Substring("Namespace".Length).Trim() : "";
    }

    /// <summary>
    /// The parameter list of a delegate, without its parentheses; a generic "(Of T)" list before it
    /// is passed over.
    /// </summary>
    public static string GetDelegateParameters(string line)
    {
        string name = GetDelegateName(line);
        int position = name.Length == 0 ? -1 : StringHelper.IndexOfWord(line, name, 0, false);
        if (position < 0)
            return "";
        int open = line.IndexOf('(', position + name.Length);
        while (open > -1)
        {
            int close = BracketHelper.FindClosingBracket(line, open);
            if (close < 0)
                return "";
            string contents = line.Substring(open + 1, close - open - 1);
            if (!StartsWithWord(contents.TrimStart(), "Of"))
                return contents.Trim();
            open = line.IndexOf('(', close);
        }
        return "";
    }

    /// <summary>
    /// Classifies a line outside a method body. Inside an interface a member has no body, so every
    /// Sub, Function and Property is a MethodHeader there.
    /// </summary>
    public static LineKind GetLineKind(string line, string accessModifier, List<string> lines, int lineIndex, bool inInterface)
    {
        string core = Core(line, out List<string> modifiers);
        foreach (var header in HeaderWords)
        {
            if (StartsWithWord(core, header.Word))
                return header.Kind;
        }
        LineKind kind;
        bool isProperty = StartsWithWord(core, "Property");
        if (isProperty || StartsWithWord(core, "Sub") || StartsWithWord(core, "Function") || StartsWithWord(core, "Operator"))
        {
            if (inInterface)
                return LineKind.MethodHeader;
            if (modifiers.Any(m => m.Equals("MustOverride", StringComparison.OrdinalIgnoreCase)))
                return LineKind.AbstractMethodHeader;
            kind = isProperty && !HasAccessorBlock(lines, lineIndex) ? LineKind.AutomaticProperty : LineKind.MethodHeader;
        }
        else if ((accessModifier.Length > 0 || modifiers.Count > 0) && Regex.IsMatch(core, @"^\[?\w+\]?\s*(\(|\?|As\b|=|,|$)", RegexOptions.IgnoreCase))
            kind = LineKind.FieldDeclaration;
        else
            return LineKind.Other;
        // Shared members and constants are recorded, so that an access through the instance can be
        // written through the type (SharedMemberAccess).
        if (modifiers.Any(m => m.Equals("Shared", StringComparison.OrdinalIgnoreCase) || m.Equals("Const", StringComparison.OrdinalIgnoreCase)))
            SharedMemberAccess.Register(TypeContext.Instance.GetCurrentTypeName(), Regex.Match(Regex.Replace(core, @"^(Sub|Function|Property|Operator)\s+", "", RegexOptions.IgnoreCase), @"^\[?(\w+)").Groups[1].Value);
        return kind;
    }

    /// <summary>
    /// The block statement the line holds. Statements that only a method body has (Exit, Return,
    /// Continue, Resume, On Error) are ordinary text outside a method.
    /// </summary>
    public static StatementKind GetStatementKind(string line, bool insideMethod)
    {
        string text = Regex.Replace(line.Trim(), @"\s+", " ");
        if (text.Equals("Else", StringComparison.OrdinalIgnoreCase))
            return StatementKind.Else;
        if (text.Equals("Try", StringComparison.OrdinalIgnoreCase))
            return StatementKind.Try;
        if (text.Equals("Finally", StringComparison.OrdinalIgnoreCase))
            return StatementKind.Finally;
        if (StartsWithWord(text, "End") && EndKinds.TryGetValue(text.Substring(3).Trim(), out StatementKind endKind))
            return endKind;
        string accessor = Core(text, out _);
        if (accessor.Equals("Get", StringComparison.OrdinalIgnoreCase))
            return StatementKind.Get;
        if (Regex.IsMatch(accessor, @"^Set\s*(\(.*\))?$", RegexOptions.IgnoreCase))
            return StatementKind.Set;
        if (insideMethod && MethodStatements.TryGetValue(text, out StatementKind kind))
            return kind;
        if (insideMethod && Regex.IsMatch(text, @"^Resume\s+\w+$", RegexOptions.IgnoreCase))
            return StatementKind.Resume;
        return StatementKind.None;
    }

    /// <summary>
    /// The type of the first parameter in a parameter list, such as "Integer" for "ByVal v As
    /// Integer"; "" when it names none.
    /// </summary>
    public static string GetTypeFromParameters(string parameters)
    {
        string first = StringHelper.SplitOutsideBrackets(parameters, ',', false).FirstOrDefault() ?? "";
        Match match = Regex.Match(first, @"\bAs\s+(.+?)\s*(=.*)?$", RegexOptions.IgnoreCase);
        return match.Success ? match.Groups[1].Value.Trim() : "";
    }

    /// <summary>
    /// Gets the next file of a project ready for its main pass: what the line converters gathered
    /// for the previous file (the modules its lines import, the class members still pending) must
    /// not reach this one.
    /// </summary>
    public static void InitializeProject()
    {
        ImportMarkers.Reset();
        MemberConverter.Reset();
    }

    /// <summary>
    /// A method declared with a DllImport attribute (the newer style of API declaration).
    /// </summary>
    public static bool IsApiDeclaration(string line)
    {
        string text = line.TrimStart();
        return text.StartsWith("<", StringComparison.Ordinal) && Regex.IsMatch(text.Substring(0, Math.Max(AttributeEnd(text), 0)), @"\bDllImport(Attribute)?\s*\(", RegexOptions.IgnoreCase);
    }

    public static bool IsConstructorCall(string line) => IsConstructorCall(line, out _, out _, out _);

    /// <summary>
    /// A line that calls another constructor: base.New / MyBase.New, this.New / Me.New, or
    /// MyClass.New. The position of the one found is set; the others are -1.
    /// </summary>
    public static bool IsConstructorCall(string line, out int basePosition, out int thisPosition, out int myClassPosition)
    {
        basePosition = thisPosition = myClassPosition = -1;
        Match match = Regex.Match(line, @"^\s*((base|MyBase)|(this|Me)|(MyClass))\s*\.\s*New\b\s*(\(|$)", RegexOptions.IgnoreCase);
        if (!match.Success)
            return false;
        int position = match.Groups[1].Index;
        if (match.Groups[2].Success)
            basePosition = position;
        else if (match.Groups[3].Success)
            thisPosition = position;
        else
            myClassPosition = position;
        return true;
    }

    public static bool IsLocalDeclaration(string line) => Regex.IsMatch(line, @"^\s*(Dim|Static|Const)\s", RegexOptions.IgnoreCase);

    /// <summary>
    /// A local that holds the method's result: every value the rest of the method returns is this
    /// local.
    /// </summary>
    public static bool IsResultVariable(string variableName, List<string> lines, int lineIndex)
    {
        if (string.IsNullOrEmpty(variableName))
            return false;
        Regex valueReturn = new Regex(@"^\s*Return\s+(.+?)\s*$", RegexOptions.IgnoreCase);
        bool found = false;
        for (int index = lineIndex + 1; index < lines.Count; index++)
        {
            string text = lines[index].Trim();
            if (Regex.IsMatch(text, @"^End\s+(Function|Get|Operator|Property|Sub)\b", RegexOptions.IgnoreCase))
                break;
            Match match = valueReturn.Match(text);
            if (match.Success)
            {
                if (!match.Groups[1].Value.Equals(variableName, StringComparison.OrdinalIgnoreCase))
                    return false;
                found = true;
            }
        }
        return found;
    }

    /// <summary>
    /// "Inherits Base(Of T, U)" gives "Base" and "T, U".
    /// </summary>
    public static void ParseInheritedType(string line, out string typeName, out string typeArguments)
    {
        string text = Core(line, out _);
        text = StartsWithWord(text, "Inherits") ? text.Substring("Inherits".Length).Trim() : text;
        typeArguments = "";
        int open = text.IndexOf('(');
        if (open > -1 && StartsWithWord(text.Substring(open + 1).TrimStart(), "Of"))
        {
            int close = BracketHelper.FindClosingBracket(text, open);
            string contents = close > open ? text.Substring(open + 1, close - open - 1).TrimStart() : "";
            typeArguments = contents.Length > 2 ? contents.Substring(2).Trim() : "";
            text = text.Substring(0, open);
        }
        typeName = text.Trim();
    }

    /// <summary>
    /// The keywords that open a local declaration ("Dim", "Static", "Const" or "Static Dim").
    /// </summary>
    public static void ParseLocalDeclaration(string line, out string declarationKeyword, out bool isDim, out bool isStatic, out bool isConst)
    {
        Match match = Regex.Match(line, @"^\s*((?:(?:Dim|Static|Const)\s+)+)", RegexOptions.IgnoreCase);
        declarationKeyword = Regex.Replace(match.Groups[1].Value.Trim(), @"\s+", " ");
        string[] words = declarationKeyword.Split(' ');
        isStatic = words.Any(w => w.Equals("Static", StringComparison.OrdinalIgnoreCase));
        isConst = words.Any(w => w.Equals("Const", StringComparison.OrdinalIgnoreCase));
        isDim = !isStatic && !isConst && words.Any(w => w.Equals("Dim", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The modifier words (access, Shared, Dim and the like) that lead the line, after any
    /// attributes.
    /// </summary>
    internal static List<string> LeadingModifiers(string line)
    {
        Core(line, out List<string> modifiers);
        return modifiers;
    }

    /// <summary>
    /// The line without its indentation, attributes and leading modifiers.
    /// </summary>
    internal static string Core(string line, out List<string> modifiers)
    {
        modifiers = new List<string>();
        string text = line.Trim();
        for (int end; text.StartsWith("<", StringComparison.Ordinal) && (end = AttributeEnd(text)) > 0;)
            text = text.Substring(end + 1).TrimStart();
        for (Match word = Regex.Match(text, @"^(\w+)(\s+|$)"); word.Success && Modifiers.Contains(word.Groups[1].Value); word = Regex.Match(text, @"^(\w+)(\s+|$)"))
        {
            modifiers.Add(word.Groups[1].Value);
            text = text.Substring(word.Length);
        }
        return text;
    }

    internal static bool StartsWithWord(string text, string word) => StringSearch.IsMatchAt(text, 0, word, true, true, true);

    /// <summary>
    /// Index of the '>' that closes the attribute block starting the text, or -1.
    /// </summary>
    private static int AttributeEnd(string text)
    {
        int depth = 0;
        for (int index = 0; index < text.Length; index++)
        {
            if (text[index] == '"')
                index = StringSearch.LiteralEndFrom(text, index) is int end && end > index ? end : text.Length;
            else if (text[index] == '<')
                depth++;
            else if (text[index] == '>' && --depth == 0)
                return index;
        }
        return -1;
    }

    /// <summary>
    /// The name after the keyword in a declaration header, without type parameters.
    /// </summary>
    private static string NameAfter(string line, string keyword)
    {
        string core = Core(line, out _);
        if (!StartsWithWord(core, keyword))
            return "";
        Match match = Regex.Match(core.Substring(keyword.Length), @"^\s+\[?(\w+)");
        return match.Success ? match.Groups[1].Value : "";
    }

    private static string StripAfterWord(string line, string word)
    {
        string core = Core(line, out _);
        return StartsWithWord(core, word) ? core.Substring(word.Length).Trim() : core;
    }

    /// <summary>
    /// True when the property at lineIndex has a Get or Set block before its End Property.
    /// </summary>
    private static bool HasAccessorBlock(List<string> lines, int lineIndex)
    {
        int next = LineHelper.NextCodeLine(lines, lineIndex + 1);
        if (next < 0)
            return false;
        string text = Core(lines[next], out _);
        return Regex.IsMatch(text, @"^(Get|Set)\b\s*(\(|$)", RegexOptions.IgnoreCase) || Regex.IsMatch(text, @"^End\s+Property\b", RegexOptions.IgnoreCase);
    }
}

/// <summary>
/// Line navigation and small line rewrites the main and final passes share.
/// </summary>
internal static class LineHelper
{
    private static readonly Dictionary<string, string> CastTypes = new Dictionary<string, string>
    {
        { "int", "int" }, { "long", "int" }, { "short", "int" }, { "byte", "int" }, { "sbyte", "int" }, { "uint", "int" }, { "ulong", "int" },
        { "ushort", "int" }, { "float", "float" }, { "double", "float" }, { "decimal", "float" }, { "bool", "bool" }, { "string", "str" },
        { "char", "" }, { "object", "" }
    };

    /// <summary>
    /// C-style casts that earlier steps left, such as "(int)x", become Python calls: "int(x)".
    /// Casts to char or object only drop the cast, and a numeric literal needs no call.
    /// </summary>
    public static void ConvertCasts(ref string line)
    {
        int open = -1;
        while ((open = StringHelper.IndexOf(line, '(', open + 1)) > -1)
        {
            int close = line.IndexOf(')', open);
            if (close < 0 || !CastTypes.TryGetValue(line.Substring(open + 1, close - open - 1).Trim(), out string pythonName))
                continue;
            if (open > 0 && (StringSearch.IsWordChar(line[open - 1]) || line[open - 1] == ')' || line[open - 1] == ']'))
                continue;
            int start = close + 1;
            while (start < line.Length && line[start] == ' ')
                start++;
            int end = OperandEnd(line, start);
            if (end == start)
                continue;
            string operand = line.Substring(start, end - start);
            bool literal = Regex.IsMatch(operand, @"^-?\d+(\.\d+)?$");
            string replacement = pythonName.Length == 0 || (literal && pythonName != "str" && pythonName != "bool") ? operand : pythonName + "(" + StripParentheses(operand) + ")";
            line = line.Substring(0, open) + replacement + line.Substring(end);
        }
    }

    /// <summary>
    /// Joins a statement whose brackets are still open at the end of the line with the next line,
    /// which is where the rest of it stands. The joined text replaces the next line, so the caller
    /// converts it on its next turn and writes nothing for this one (true is returned). The
    /// original text of this line is used, since the caller converts the joined line from the
    /// start; its comment moves to the end.
    /// </summary>
    public static bool HandleMultiLineStatement(string line, List<string> lines, ref int index, string inlineComment)
    {
        if (index + 1 >= lines.Count || OpenBrackets(line) <= 0)
            return false;
        string next = lines[index + 1].Trim();
        if (next.Length == 0 || next == "ignore" || next.StartsWith("#", StringComparison.Ordinal) || next.StartsWith(CommentHelper.CommentMarker, StringComparison.Ordinal))
            return false;
        string original = lines[index].TrimEnd('\r');
        CommentHelper.ExtractInlineComment(ref original, out string comment);
        CommentHelper.ExtractInlineComment(ref next, out string nextComment);
        string comments = string.Join(" ", new[] { comment.Length > 0 ? comment : inlineComment, nextComment }.Where(c => c.Length > 0));
        lines[index + 1] = original + " " + next + (comments.Length > 0 ? " " + CommentHelper.CommentMarker + comments : "");
        index++;
        return true;
    }

    /// <summary>
    /// Index of the first line from start that holds code (a directive counts), or -1. Blank lines,
    /// comment lines and lines already consumed ("ignore") are passed over.
    /// </summary>
    public static int NextCodeLine(List<string> lines, int start)
    {
        for (int index = Math.Max(start, 0); index < lines.Count; index++)
        {
            string text = lines[index].Trim();
            if (text.Length > 0 && text != "ignore" && !text.StartsWith(CommentHelper.CommentMarker, StringComparison.Ordinal) && !text.StartsWith("'", StringComparison.Ordinal))
                return index;
        }
        return -1;
    }

    public static int NextNonBlankLine(List<string> lines, int start, bool skipComments) => Statements.GetNextCodeLineIndex(lines, start, skipComments);

    /// <summary>
    /// A loop condition in its simplest form: outer parentheses are dropped, a Boolean literal is
    /// written "true" or "false", and "Not" before a literal is applied.
    /// </summary>
    public static string SimplifyCondition(string condition)
    {
        string text = condition.Trim();
        while (text.StartsWith("(", StringComparison.Ordinal) && BracketHelper.FindClosingBracket(text, 0) == text.Length - 1)
            text = text.Substring(1, text.Length - 2).Trim();
        bool negate = false;
        Match not = Regex.Match(text, @"^(Not|!)\s*(.*)$", RegexOptions.IgnoreCase);
        if (not.Success && Regex.IsMatch(SimplifyCondition(not.Groups[2].Value), "^(true|false)$", RegexOptions.IgnoreCase))
        {
            negate = true;
            text = SimplifyCondition(not.Groups[2].Value);
        }
        if (Regex.IsMatch(text, "^(true|false)$", RegexOptions.IgnoreCase))
            return text.Equals("true", StringComparison.OrdinalIgnoreCase) != negate ? "true" : "false";
        return text;
    }

    /// <summary>
    /// Unclosed round, square and curly brackets outside double- and single-quoted literals.
    /// </summary>
    private static int OpenBrackets(string line)
    {
        int depth = 0;
        for (int index = 0; index < line.Length; index++)
        {
            char c = line[index];
            if (c == '"' || c == '\'')
                index = LiteralEnd(line, index) is int end && end > index ? end : line.Length;
            else if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
                depth--;
        }
        return depth;
    }

    /// <summary>
    /// End (exclusive) of the operand starting at start: a bracketed group or a name, number or
    /// literal with its member accesses, calls and indexes.
    /// </summary>
    internal static int OperandEnd(string text, int start)
    {
        int index = start;
        if (index < text.Length && text[index] == '-')
            index++;
        while (index < text.Length)
        {
            char c = text[index];
            if (c == '(' || c == '[')
            {
                int close = BracketHelper.FindClosingBracket(text, index);
                if (close < 0)
                    return index;
                index = close + 1;
            }
            else if (c == '"')
            {
                int close = LiteralEnd(text, index);
                index = close < 0 ? text.Length : close + 1;
            }
            else if (StringSearch.IsWordChar(c) || c == '.')
                index++;
            else
                break;
        }
        return index;
    }

    /// <summary>
    /// The quote of the opening kind that closes the literal opened at open, where a backslash
    /// escapes the next character, as in Python (a VB doubled quote closes and reopens); -1 when it
    /// is not closed.
    /// </summary>
    internal static int LiteralEnd(string text, int open)
    {
        for (int index = open + 1; index < text.Length; index++)
        {
            if (text[index] == '\\')
                index++;
            else if (text[index] == text[open])
                return index;
        }
        return -1;
    }

    internal static string StripParentheses(string text)
    {
        text = text.Trim();
        while (text.StartsWith("(", StringComparison.Ordinal) && BracketHelper.FindClosingBracket(text, 0) == text.Length - 1)
            text = text.Substring(1, text.Length - 2).Trim();
        return text;
    }
}

/// <summary>
/// Finds where blocks end and what they hold.
/// </summary>
internal static class BlockFinder
{
    /// <summary>
    /// True when the keyword occurs in the scope around lineIndex: the method body after it
    /// (Local), the rest of its type (ClassLevel) or the rest of the lines (Global). Comments,
    /// literals and member names (".Yield") do not count; a non-empty precedingText must stand
    /// right before the keyword. foundIndex is the line where it was found, or -1.
    /// </summary>
    public static bool ContainsKeyword(List<string> lines, string keyword, Scope scope, int lineIndex, bool matchCase, bool wholeWord, out int foundIndex, string precedingText)
    {
        foundIndex = -1;
        string endPattern = scope == Scope.Local ? @"^End\s+(Sub|Function|Property|Get|Set|Operator|Event|AddHandler|RemoveHandler|RaiseEvent)\b"
            : scope == Scope.ClassLevel ? @"^End\s+(Class|Module|Structure|Interface)\b" : null;
        for (int index = lineIndex + 1; index < lines.Count; index++)
        {
            string code = lines[index];
            CommentHelper.ExtractInlineComment(ref code, out _);
            code = code.Trim();
            if (endPattern != null && Regex.IsMatch(code, endPattern, RegexOptions.IgnoreCase))
                return false;
            for (int position = -1; (position = StringHelper.IndexOfOutsideStrings(code, keyword, position + 1, !matchCase, wholeWord)) > -1;)
            {
                if (position > 0 && code[position - 1] == '.')
                    continue;
                if (precedingText.Length > 0 && !code.Substring(0, position).TrimEnd().EndsWith(precedingText, StringComparison.OrdinalIgnoreCase))
                    continue;
                foundIndex = index;
                return true;
            }
        }
        return false;
    }

    public static int FindEndOfCustomEvent(List<string> lines, int lineIndex) => FindEnd(lines, lineIndex, "Event", @"^Custom\s+Event\b");

    public static int FindEndOfNamespace(List<string> lines, int lineIndex) => FindEnd(lines, lineIndex, "Namespace", @"^Namespace\b");

    /// <summary>
    /// Index of the "End keyword" line that closes the block opened at lineIndex, allowing for
    /// nested blocks of the same kind; -1 when there is none.
    /// </summary>
    private static int FindEnd(List<string> lines, int lineIndex, string keyword, string openPattern)
    {
        int depth = 1;
        for (int index = lineIndex + 1; index < lines.Count; index++)
        {
            string code = LineAnalyzer.Core(lines[index], out _);
            if (Regex.IsMatch(code, openPattern, RegexOptions.IgnoreCase))
                depth++;
            else if (Regex.IsMatch(code, @"^End\s+" + keyword + @"\b", RegexOptions.IgnoreCase) && --depth == 0)
                return index;
        }
        return -1;
    }
}

/// <summary>
/// Declaration lines before and during their conversion.
/// </summary>
internal static class DeclarationHelper
{
    private static readonly Regex DeclarationStart = new Regex(@"^(\s*)((?:(?:Public|Private|Protected|Friend|Shared|Shadows|ReadOnly|WithEvents|Dim|Const|Static)\s+)+)(.*)$", RegexOptions.IgnoreCase);

    /// <summary>
    /// An ordinary statement in Python form: VB6's Let and Set assignments lose their keyword,
    /// the compound operators Python spells differently are rewritten, and "Erase a, b" sets each
    /// array to None, one line each (the others are inserted after this one). "ReDim x(3)" of a
    /// known array assigns a new one (ConvertReDim).
    /// </summary>
    public static void ConvertAssignmentStatement(ref string line, List<string> lines, ref int insertIndex)
    {
        string indent = StringHelper.GetIndentation(line);
        string text = line.Trim();
        Match vb6 = Regex.Match(text, @"^(Let|Set)\s+(\w[\w.]*\s*(\(.*\))?\s*=[^=].*)$", RegexOptions.IgnoreCase);
        if (vb6.Success)
            text = vb6.Groups[2].Value;
        ConvertReDim(ref text);
        Match erase = Regex.Match(text, @"^Erase\s+(.+)$", RegexOptions.IgnoreCase);
        if (erase.Success)
        {
            string[] arrays = StringHelper.SplitOutsideBrackets(erase.Groups[1].Value, ',', false);
            for (int index = 1; index < arrays.Length; index++)
                lines.Insert(++insertIndex, indent + "Erase " + arrays[index].Trim());
            text = arrays[0].Trim() + " = None";
        }
        foreach (var pair in new[] { ("&=", "+="), ("^=", "**="), ("\\=", OutputCleanup.IntegerDivision + "=") })
        {
            int position = StringHelper.IndexOf(text, pair.Item1, 0, false, false);
            if (position > 0)
                text = text.Substring(0, position).TrimEnd() + " " + pair.Item2 + " " + text.Substring(position + pair.Item1.Length).TrimStart();
        }
        line = indent + text;
    }

    /// <summary>
    /// "ReDim x(3)" becomes "x = [0 for _ in range(4)]", a new array of the element type x was
    /// declared with; a jagged array keeps its inner arrays unset. "ReDim Preserve x(3)" becomes
    /// "ReDim Preserve x": a Python list has no fixed size to keep, and the main pass marks the
    /// line as not converted, as it marks a ReDim whose array is unknown.
    /// </summary>
    private static void ConvertReDim(ref string text)
    {
        Match redim = Regex.Match(text, @"^ReDim\s+(Preserve\s+)?([\w.]+)\s*(\(.*\))$", RegexOptions.IgnoreCase);
        if (!redim.Success || BracketHelper.FindClosingBracket(text, redim.Groups[3].Index) != text.Length - 1)
            return;
        string name = redim.Groups[2].Value;
        if (redim.Groups[1].Success)
            text = Keywords.ReDimPreserve + " " + name;
        else if (VariableTracker.Current.FindDeclared(name) is VariableInfo array)
            text = name + " = " + ArrayCreation.CreateEmptyArray(redim.Groups[3].Value + string.Concat(ExpressionHelpers.BracketGroups(array.ArrayBrackets).Skip(1).Select(group => "[]")), Declarations.GetDefaultValue(array.TypeName, array.TypeArguments, false));
    }

    /// <summary>
    /// Puts a declaration in the form the converters read: the declaration keywords and "As" in
    /// VB's casing, and single spaces outside literals.
    /// </summary>
    public static void PrepareDeclarations(ref string line)
    {
        Match match = DeclarationStart.Match(line);
        if (!match.Success)
            return;
        string keywords = string.Join(" ", match.Groups[2].Value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(Cased));
        string rest = match.Groups[3].Value;
        StringHelper.RemovePossibleDoubleSpaces(ref rest);
        rest = StringHelper.ReplaceWord(rest, "As", "As", false, true);
        line = match.Groups[1].Value + keywords + " " + rest;
    }

    /// <summary>
    /// "Dim a, b As Integer, c = 1" keeps "Dim a As Integer" in line and gives "Dim b As Integer,
    /// c = 1" back in remainingDeclaration ("" when there is one variable). A name without its own
    /// type takes the type of the next name that has one, as VB does. The declaration keywords are
    /// read from the line; declarationKeyword is used when the line has none.
    /// </summary>
    public static void SplitMultipleDeclarations(string declarationKeyword, ref string line, out string remainingDeclaration)
    {
        remainingDeclaration = "";
        Match match = DeclarationStart.Match(line);
        string prefix = match.Success ? match.Groups[1].Value + match.Groups[2].Value : StringHelper.GetIndentation(line) + (declarationKeyword.Length > 0 ? declarationKeyword + " " : "");
        string declarators = match.Success ? match.Groups[3].Value : line.Trim();
        if (declarators.StartsWith("(", StringComparison.Ordinal))
            return;
        string[] parts = StringHelper.SplitOutsideBrackets(declarators, ',', false);
        if (parts.Length < 2)
            return;
        string first = parts[0].Trim();
        if (!Regex.IsMatch(first, @"\bAs\b|=", RegexOptions.IgnoreCase))
        {
            string typed = parts.Skip(1).Select(p => p.Trim()).FirstOrDefault(p => Regex.IsMatch(p, @"\bAs\b", RegexOptions.IgnoreCase)) ?? "";
            Match type = Regex.Match(typed, @"\s(As\s+(?:New\s+)?[^=]+?)\s*(=.*)?$", RegexOptions.IgnoreCase);
            if (type.Success)
                first += " " + type.Groups[1].Value.Trim();
        }
        line = prefix + first;
        remainingDeclaration = prefix + string.Join(", ", parts.Skip(1).Select(p => p.Trim()));
    }

    private static string Cased(string word) => new[] { "Public", "Private", "Protected", "Friend", "Shared", "Shadows", "ReadOnly", "WithEvents", "Dim", "Const", "Static" }.First(k => k.Equals(word, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// Lambdas whose body spans several lines.
/// </summary>
internal static class LambdaDetector
{
    public static bool IsMultiLineLambda(ref string line, List<string> lines, int lineIndex, out int endIndex) => TypeDefaults.FindBlockEnd(ref line, lines, lineIndex, out endIndex);
}
