using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// The pieces of declaration conversion: array brackets and initializers, As New, initializer
/// elements, preprocessor lines and For Each variables. Array brackets come out square, with the
/// bounds they were written with: "z(1, 2)" gives "[1, 2]".
/// </summary>
internal static class Functions
{
    /// <summary>
    /// "As New T(...)" becomes "As T = New T(...)", so the declaration keeps its type and gets an
    /// initializer; asIndex is where "As" starts.
    /// </summary>
    public static void ConvertAsNew(ref string codeBlock, int asIndex)
    {
        string created = codeBlock.Substring(asIndex + 2).TrimStart();
        Match type = Regex.Match(created, @"^New\s+([\w.]+(?:\s*\(\s*Of\s(?:[^()]|\([^()]*\))*\))?)", RegexOptions.IgnoreCase);
        codeBlock = codeBlock.Substring(0, asIndex) + (type.Success ? "As " + type.Groups[1].Value + " " : "") + "= " + created;
    }

    /// <summary>
    /// Takes the array brackets that follow an identifier (before any "=") out of the text, in
    /// square form. In a New expression they keep their bounds, which size the new array: "New
    /// String(1)()" gives "[1][]". In a declaration they give the rank only, "Dim z(1)() As
    /// Integer" gives "[][]", and bounds stay in the text for BuildArrayInitializer (or for
    /// RemoveArrayBounds when an initializer gives the array). A name limits the search to the
    /// brackets after that name.
    /// </summary>
    public static void ExtractArrayBrackets(ref string codeBlock, out string arrayBrackets, string name)
    {
        arrayBrackets = "";
        if (!FindArrayBrackets(codeBlock, name, out int open, out int end))
            return;
        arrayBrackets = ExpressionHelpers.NormalizeArrayBrackets(codeBlock.Substring(open, end + 1 - open));
        bool isCreation = StringSearch.IsMatchEndingAt(codeBlock, NameStart(codeBlock, open) - 1, "new", true, true, true);
        bool hasBounds = HasBounds(arrayBrackets);
        if (!isCreation)
            arrayBrackets = RankOf(arrayBrackets);
        if (isCreation || !hasBounds)
            codeBlock = codeBlock.Remove(open, end + 1 - open);
    }

    /// <summary>
    /// The bracket groups that follow an identifier before any "=", from open to end. Type
    /// arguments "(Of ...)" are skipped whole; brackets right after them belong to an array of the
    /// generic type ("List(Of T)()"), except after New, where they hold the constructor's arguments.
    /// </summary>
    private static bool FindArrayBrackets(string codeBlock, string name, out int open, out int end)
    {
        end = -1;
        int limit = App.FindWordPosition(codeBlock, '=', 0), afterTypeArguments = -1;
        if (limit == -1)
            limit = codeBlock.Length;
        int start = name.Length > 0 ? App.IndexOfWord(codeBlock, name, 0, true) : 0;
        for (open = start < 0 ? -1 : App.FindWordPosition(codeBlock, '(', start); open > -1 && open < limit; open = App.FindWordPosition(codeBlock, '(', open + 1))
        {
            if (StringSearch.IsMatchAt(codeBlock, open, "(Of", false, true, true))
            {
                int close = Helpers.findClosingParen(codeBlock, open);
                if (close < 0)
                    return false;
                afterTypeArguments = StringSearch.IsMatchEndingAt(codeBlock, NameStart(codeBlock, open) - 1, "new", true, true, true) ? -1 : close + 1;
                open = close;
            }
            else if (open > 0 && Helpers.IsIdentifierChar(codeBlock[open - 1]) || open == afterTypeArguments)
            {
                end = DeclarationParser.FindArgumentListEnd(codeBlock, open);
                return end > -1;
            }
        }
        return false;
    }

    private static int NameStart(string codeBlock, int index)
    {
        while (index > 0 && (Helpers.IsIdentifierChar(codeBlock[index - 1]) || codeBlock[index - 1] == '.'))
            index--;
        return index;
    }

    private static bool HasBounds(string arrayBrackets) => (ExpressionHelpers.BracketGroups(arrayBrackets).FirstOrDefault() ?? "").Trim(',', ' ').Length > 0;

    /// <summary>
    /// The brackets without their bounds: "[1, 2][]" gives "[,][]".
    /// </summary>
    private static string RankOf(string arrayBrackets) => string.Concat(ExpressionHelpers.BracketGroups(arrayBrackets).Select(group => "[" + new string(',', Math.Max(0, App.SplitToArray(group, ',', false).Length - 1)) + "]"));

    /// <summary>
    /// Bounds still written on the declared name give a filled array: "Dim z(1) As Integer" gets
    /// " = [0 for _ in range(2)]", since VB bounds are upper bounds. Without bounds the array is
    /// left unset (None). arrayBrackets gets the rank brackets.
    /// </summary>
    public static void BuildArrayInitializer(string codeBlock, string typeArguments, string extractedBrackets, string elementType, out string arrayBrackets, out string initializer, out bool hasSeparateInitializer, out bool isArrayInitializer)
    {
        arrayBrackets = RankOf(extractedBrackets);
        string bounds = FindArrayBrackets(codeBlock, "", out int open, out int end) ? ExpressionHelpers.NormalizeArrayBrackets(codeBlock.Substring(open, end + 1 - open)) : "";
        hasSeparateInitializer = isArrayInitializer = HasBounds(bounds);
        initializer = hasSeparateInitializer ? " = " + ArrayCreation.CreateEmptyArray(bounds, Declarations.GetDefaultValue(elementType, typeArguments, false)) : "";
    }

    /// <summary>
    /// Converts the value of a String declaration: a Char literal becomes a string.
    /// </summary>
    public static void ConvertStringInitializer(ref string value)
    {
        string text = value.Trim();
        new Expression("String", "", "").NewSettingVBToPython(ref text, "", false, false);
        value = value.Substring(0, value.Length - value.TrimStart().Length) + text;
    }

    /// <summary>
    /// Converts each element of the braces from open to close to the element type (for a
    /// dictionary, the value of each "{key, value}" pair); nested braces are converted in turn.
    /// close is moved to the new closing brace.
    /// </summary>
    public static void ConvertInitializerElements(ref string codeBlock, string elementType, CollectionKind kind, int open, ref int close)
    {
        if (open < 0 || close <= open)
            return;
        string[] elements = App.SplitToArray(codeBlock.Substring(open + 1, close - open - 1), ',', false);
        for (int i = 0; i < elements.Length; i++)
        {
            string element = elements[i].Trim();
            if (element.StartsWith("{") && Helpers.findClosingParen(element, 0) == element.Length - 1)
            {
                int innerClose = element.Length - 1;
                if (kind == CollectionKind.DictionaryType)
                {
                    string[] pair = App.SplitToArray(element.Substring(1, innerClose - 1), ',', false);
                    if (pair.Length == 2)
                    {
                        string value = pair[1].Trim();
                        new Expression(elementType, "", "").NewSettingVBToPython(ref value, "", false, false);
                        element = "{" + pair[0].Trim() + ", " + value + "}";
                    }
                }
                else
                    ConvertInitializerElements(ref element, elementType, kind, 0, ref innerClose);
            }
            else if (element.Length > 0 && kind != CollectionKind.DictionaryType)
                new Expression(elementType, "", "").NewSettingVBToPython(ref element, "", false, false);
            elements[i] = element;
        }
        string joined = string.Join(", ", elements);
        codeBlock = codeBlock.Substring(0, open + 1) + joined + codeBlock.Substring(close);
        close = open + 1 + joined.Length;
    }

    public static void ExtractAnyEndOfLineComment(ref string line) => CommentHelper.ExtractInlineComment(ref line, out _);

    /// <summary>
    /// Drops the statement separators and terminators (":" and ";") that end a line.
    /// </summary>
    public static void RemoveEndOfStatementCharsOnLastSegmentOfLine(ref string line) => line = line.TrimEnd(' ', '\t', ':', ';');

    /// <summary>
    /// "#Const DEBUG = True" becomes "#Const DEBUG".
    /// </summary>
    public static void RemoveDirectiveValue(ref string line)
    {
        int equals = App.FindWordPosition(line, '=', 0);
        if (equals > -1)
            line = line.Substring(0, equals).TrimEnd();
    }

    /// <summary>
    /// For "TypeOf x != T" the comparison is consumed by the isinstance call, so the negation is
    /// moved in front of it as "not "; both indexes follow the inserted text.
    /// </summary>
    public static void SwitchOrderOfInnerParenCloseAndQuestionMarkIfNeeded(ref string codeBlock, ref int typeOfIndex, ref int operatorIndex)
    {
        codeBlock = codeBlock.Insert(typeOfIndex, "not ");
        typeOfIndex += "not ".Length;
        operatorIndex += "not ".Length;
    }

    public static void RemoveAnyFollowingTypeArgumentsInParentheses(ref string codeBlock, int openParen)
    {
        int close = Helpers.findClosingParen(codeBlock, openParen);
        if (close > -1)
            codeBlock = codeBlock.Remove(openParen, close + 1 - openParen);
    }

    /// <summary>
    /// VB scopes a variable declared in a For Each header to the loop, but in Python it stays bound
    /// after the loop, so it is recorded in the scope around the loop (which the body also sees).
    /// </summary>
    public static void RecordLoopVariable(string codeBlock, List<string> bodyLines, int lineIndex, string name, string typeName, string typeArguments, string arrayBrackets)
    {
        VariableTracker.Current.AddVariable(name, Math.Max(0, VariableTracker.Current.Items.Count - 2), typeArguments, arrayBrackets, true, typeName, false, false);
    }

    /// <summary>
    /// A loop body that assigns the loop variable works on a copy instead: "x_copy = x" opens the
    /// body and x is renamed in it, so the iteration variable keeps the collection's values.
    /// </summary>
    public static void InsertLoopVariableCopy(string codeBlock, List<string> bodyLines, int lineIndex, int usageIndex, StringBuilder precedingStatements)
    {
        string name = Helpers.getVariableName(codeBlock, codeBlock.IndexOf("for ") + "for ".Length);
        int end = ConversionHelpers.FindLoopEnd(bodyLines, lineIndex);
        if (name.Length == 0 || end == -1)
            return;
        for (int i = lineIndex + 1; i < end; i++)
            bodyLines[i] = App.ReplaceWholeWord(bodyLines[i], name, name + "_copy", true, true);
        bodyLines.Insert(lineIndex + 1, App.GetLeadingWhitespace(bodyLines[usageIndex]) + name + "_copy = " + name);
    }
}

internal static class ExpressionHelpers
{
    public static string GetExpressionBefore(string text, int index, ChangeToType level) => StringSearch.ExpressionBefore(text, index, level);

    public static string GetExpressionAfter(string text, int index, ChangeToType level) => StringSearch.ExpressionAfter(text, index, level);

    /// <summary>
    /// The value inside a cast: CType(x, T), DirectCast(x, T), TryCast(x, T) or CInt(x) give x.
    /// </summary>
    public static string RemoveCast(string argument)
    {
        string text = argument.Trim();
        int open = text.IndexOf('(');
        string callee = open > 0 ? text.Substring(0, open).Trim() : "";
        if (!(callee == Keywords.CType || callee == "DirectCast" || callee == "TryCast" || CastFunctions.TargetTypeName(callee).Length > 0) || Helpers.findClosingParen(text, open) != text.Length - 1)
            return argument;
        string[] arguments = App.SplitToArray(text.Substring(open + 1, text.Length - open - 2), ',', false);
        return arguments.Length > 0 ? arguments[0].Trim() : argument;
    }

    /// <summary>
    /// A value used before a member access, call or slice: a name, member chain, call, index or
    /// literal is used as it is, anything else is put in parentheses.
    /// </summary>
    internal static string Operand(string value)
    {
        int depth = 0;
        bool inString = false;
        foreach (char c in value)
        {
            if (c == '"')
                inString = !inString;
            else if (!inString && (c == '(' || c == '['))
                depth++;
            else if (!inString && (c == ')' || c == ']'))
                depth--;
            else if (!inString && depth == 0 && !StringSearch.IsWordChar(c) && c != '.')
                return "(" + value + ")";
        }
        return value;
    }

    /// <summary>
    /// Puts a generated statement before the current one: into the text written before the line
    /// when there is one, or else as a line of its own ahead of it. The statement takes the
    /// line's indentation unless one is given.
    /// </summary>
    public static void InsertStatementBefore(ref string currentLine, StatementContext context, StringBuilder precedingStatements, string statement, List<string> bodyLines, int lineIndex, ref bool linesInserted, ref bool bodyChanged, string indentation)
    {
        if (indentation.Length == 0)
            indentation = context != null && context.Indentation.Length > 0 ? context.Indentation : App.GetLeadingWhitespace(currentLine);
        if (precedingStatements != null)
            precedingStatements.Append("\r\n" + indentation + statement.TrimStart());
        else
        {
            bodyLines.Insert(lineIndex, indentation + statement.TrimStart());
            bodyChanged = true;
        }
        linesInserted = true;
    }

    /// <summary>
    /// Puts a generated statement on the line after the current one, where it is converted in its
    /// turn. After a block header (a condition) it goes one indentation deeper, into the block;
    /// after an If's condition it also opens the If's Else and ElseIf branches (an Else is added
    /// for it when the If has none), and after a loop's condition it also follows the loop.
    /// </summary>
    public static void InsertStatementAfter(ref string currentLine, StatementContext context, List<string> bodyLines, int lineIndex, string statement, ref bool lineAppended, bool keepIndentation)
    {
        string indentation = context != null && context.Indentation.Length > 0 ? context.Indentation : App.GetLeadingWhitespace(currentLine);
        if (context != null && context.IsCondition && Regex.IsMatch(currentLine, @"^\s*if\b"))
        {
            bool hasElse = false;
            for (int k = lineIndex + 1, depth = 0; k < bodyLines.Count; k++)
            {
                string text = bodyLines[k].Trim();
                if (Regex.IsMatch(text, @"^If\b.*\bThen$", RegexOptions.IgnoreCase))
                    depth++;
                else if (Regex.IsMatch(text, @"^End\s+If\b", RegexOptions.IgnoreCase) && depth-- == 0)
                {
                    // Without an Else, one is added for the statement, so it runs on every path.
                    if (!hasElse)
                    {
                        bodyLines.Insert(k, App.GetLeadingWhitespace(bodyLines[k]) + CodeGenerator.Indent + statement.TrimStart());
                        bodyLines.Insert(k, App.GetLeadingWhitespace(bodyLines[k + 1]) + Keywords.Else);
                    }
                    break;
                }
                else if (depth == 0 && Regex.IsMatch(text, @"^(Else|ElseIf\b.*\bThen)$", RegexOptions.IgnoreCase))
                {
                    hasElse |= text.Equals(Keywords.Else, StringComparison.OrdinalIgnoreCase);
                    bodyLines.Insert(++k, App.GetLeadingWhitespace(bodyLines[k - 1]) + CodeGenerator.Indent + statement.TrimStart());
                }
            }
        }
        if (context != null && context.IsCondition && !keepIndentation)
            indentation += CodeGenerator.Indent;
        // After a loop's condition it also follows the loop, for the last test's value.
        if (context != null && context.IsCondition && Regex.IsMatch(currentLine, @"^\s*while\b"))
        {
            for (int k = lineIndex + 1, depth = 0; k < bodyLines.Count; k++)
            {
                string text = bodyLines[k].Trim();
                if (Regex.IsMatch(text, @"^(While|Do)\b", RegexOptions.IgnoreCase))
                    depth++;
                else if (Regex.IsMatch(text, @"^(End\s+While|Loop)\b", RegexOptions.IgnoreCase) && depth-- == 0)
                {
                    bodyLines.Insert(k + 1, App.GetLeadingWhitespace(bodyLines[k]) + statement.TrimStart());
                    break;
                }
            }
        }
        bodyLines.Insert(lineIndex + 1, indentation + statement.TrimStart());
        lineAppended = true;
    }

    /// <summary>
    /// The bracket groups of an array suffix, each without its brackets: "(1)()" gives "1" and "".
    /// </summary>
    internal static List<string> BracketGroups(string brackets)
    {
        var groups = new List<string>();
        string text = brackets.Trim();
        for (int open = 0; open < text.Length && (text[open] == '(' || text[open] == '[');)
        {
            int close = Helpers.findClosingParen(text, open);
            if (close == -1)
                break;
            groups.Add(text.Substring(open + 1, close - open - 1).Trim());
            open = close + 1;
            while (open < text.Length && text[open] == ' ')
                open++;
        }
        return groups;
    }

    /// <summary>
    /// Writes array brackets square: "(1)()" gives "[1][]", "(,)" gives "[,]".
    /// </summary>
    public static string NormalizeArrayBrackets(string arrayBrackets) => string.Concat(BracketGroups(arrayBrackets).Select(group => "[" + group + "]"));

    /// <summary>
    /// Directive lines are read in one spelling: "# If  X  Then" becomes "#If X Then".
    /// </summary>
    public static string PrepareDirectiveLine(string line)
    {
        string text = line.Trim();
        if (text.StartsWith("#"))
            text = "#" + text.Substring(1).TrimStart();
        var result = new StringBuilder();
        bool inString = false;
        foreach (char c in text)
        {
            if (c == '"')
                inString = !inString;
            if (inString || c != ' ' || result.Length == 0 || result[result.Length - 1] != ' ')
                result.Append(c == '\t' && !inString ? ' ' : c);
        }
        return App.GetLeadingWhitespace(line) + result;
    }

    /// <summary>
    /// Removes bounds still written on the declared name before "=" once the initializer gives
    /// the array, when they have the given number of dimensions.
    /// </summary>
    public static void RemoveArrayBounds(ref string codeBlock, int dimensionCount)
    {
        int limit = App.FindWordPosition(codeBlock, '=', 0);
        for (int open = App.FindWordPosition(codeBlock, '(', 0); open > 0 && (limit == -1 || open < limit); open = App.FindWordPosition(codeBlock, '(', open + 1))
        {
            int close = Helpers.findClosingParen(codeBlock, open);
            if (close > -1 && Helpers.IsIdentifierChar(codeBlock[open - 1]) && !StringSearch.IsMatchAt(codeBlock, open, "(Of", false, true, true) && App.SplitToArray(codeBlock.Substring(open + 1, close - open - 1), ',', false).Length == dimensionCount)
            {
                codeBlock = codeBlock.Remove(open, close + 1 - open);
                return;
            }
        }
    }

    public static void SplitTypeExpression(string text, out string typeName, out string typeArguments, out string arrayBrackets) => TypeNameParser.ParseTypeName(text, out typeName, out typeArguments, out arrayBrackets);

    /// <summary>
    /// The call that starts at the method name after the class qualifier and ends at the ")" of
    /// its argument list, which opens at argumentsStart.
    /// </summary>
    public static bool FindMethodCallBounds(ref string codeBlock, ref int classIndex, ref int argumentsStart, out int callStart, out int callEnd)
    {
        callStart = codeBlock.IndexOf('.', classIndex) + 1;
        callEnd = Helpers.findClosingParen(codeBlock, argumentsStart);
        return callStart > 0 && callStart < argumentsStart && callEnd > -1;
    }
}

internal static class DeclarationParser
{
    private static readonly HashSet<string> modifiers = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Public", "Private", "Protected", "Friend", "Shared", "Static", "Partial", "MustInherit", "NotInheritable", "Overrides", "Overridable", "NotOverridable", "MustOverride", "Overloads", "Shadows", "ReadOnly", "WriteOnly", "Default", "WithEvents", "Async", "Iterator", "Narrowing", "Widening" };

    /// <summary>
    /// The declared name: the first word after the modifiers and Dim or Const.
    /// </summary>
    public static string GetDeclaredName(string declaration)
    {
        foreach (string word in declaration.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            if (!modifiers.Contains(word) && word != Keywords.Dim && word != Keywords.Const)
                return Helpers.getVariableName(word, 0);
        return "";
    }

    /// <summary>
    /// The type after "As", without array brackets or type arguments; Object when there is none.
    /// </summary>
    public static string GetArrayElementType(string declaration)
    {
        int asIndex = App.FindWordPosition(declaration, " " + Keywords.As + " ", 0, false, true);
        if (asIndex == -1)
            return "Object";
        TypeNameParser.ParseTypeName(declaration.Substring(asIndex + Keywords.As.Length + 2), out string typeName, out _, out _);
        return typeName.Length > 0 ? typeName : "Object";
    }

    /// <summary>
    /// The type of a constant from its literal value, and where its "=" is.
    /// </summary>
    public static void InferConstantType(string declaration, ref string typeName, out int equalsIndex)
    {
        equalsIndex = App.FindWordPosition(declaration, '=', 0);
        if (equalsIndex > -1 && BuiltInTypeTables.LiteralType(declaration.Substring(equalsIndex + 1).Trim(), out string literalType, out _))
            typeName = literalType;
    }

    /// <summary>
    /// "ex As Exception" gives "ex" and "Exception".
    /// </summary>
    public static void SplitNameAndType(string text, out string name, out string typeName)
    {
        int asIndex = App.IndexOfWord(text, Keywords.As, 0, true);
        name = asIndex > -1 ? text.Substring(0, asIndex).Trim() : text.Trim();
        typeName = asIndex > -1 ? text.Substring(asIndex + Keywords.As.Length).Trim() : "";
    }

    /// <summary>
    /// The modifier keywords a declaration starts with, as written: "Public Shared".
    /// </summary>
    public static string GetModifiers(string declaration)
    {
        string[] words = declaration.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        return string.Join(" ", words.TakeWhile(word => modifiers.Contains(word)));
    }

    /// <summary>
    /// The ")" that ends the argument list opening at parenIndex, taking in the bracket groups
    /// that follow it directly, as in "New String(1)()".
    /// </summary>
    public static int FindArgumentListEnd(string codeBlock, int parenIndex)
    {
        int end = Helpers.findClosingParen(codeBlock, parenIndex);
        while (end > -1 && end + 1 < codeBlock.Length && codeBlock[end + 1] == '(')
        {
            int next = Helpers.findClosingParen(codeBlock, end + 1);
            if (next == -1)
                break;
            end = next;
        }
        return end;
    }
}

internal static class ConversionHelpers
{
    /// <summary>
    /// The Python function for a qualified conversion method: Convert.ToInt32 and Integer.Parse
    /// give int; "" when there is none.
    /// </summary>
    public static string getMethodCallReplacementObject(string methodName)
    {
        string[] parts = methodName.Split('.');
        string method = parts[parts.Length - 1];
        return method == "Parse" && parts.Length > 1 ? CastConverter.ConvertTypeName(parts[parts.Length - 2]) : CastConverter.ReplacementMethodName(method);
    }

    /// <summary>
    /// The Python function for a VB conversion function: CInt gives int.
    /// </summary>
    public static string getMethodCallReplacement(string methodName) => CastConverter.CastFor(methodName);

    public static void ConvertTypeArguments(ref string typeArguments, ref string arrayBrackets)
    {
        typeArguments = TypeArguments.Format(typeArguments);
        arrayBrackets = ExpressionHelpers.NormalizeArrayBrackets(arrayBrackets);
    }

    /// <summary>
    /// The first line of a For Each body that assigns the loop variable, or -1.
    /// </summary>
    public static int FindLoopVariableAssignment(List<string> bodyLines, int lineIndex)
    {
        string header = bodyLines[lineIndex].Trim();
        int start = App.IndexOfWord(header, Keywords.ForEach, 0, true);
        string name = start > -1 ? Helpers.getVariableName(header, start + Keywords.ForEach.Length + 1) : "";
        int end = FindLoopEnd(bodyLines, lineIndex);
        for (int i = lineIndex + 1; name.Length > 0 && i < end; i++)
        {
            string line = bodyLines[i].Trim();
            if (StringSearch.IsMatchAt(line, 0, name, false, true, true))
            {
                string rest = line.Substring(name.Length).TrimStart();
                if (rest.Length > 1 && rest[0] == '=' && rest[1] != '=' || rest.Length > 1 && "+-*/&\\^".IndexOf(rest[0]) > -1 && rest[1] == '=')
                    return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The Next line that closes the For loop opened at lineIndex, or -1.
    /// </summary>
    internal static int FindLoopEnd(List<string> bodyLines, int lineIndex)
    {
        int depth = 0;
        for (int i = lineIndex + 1; i < bodyLines.Count; i++)
        {
            string line = bodyLines[i].Trim();
            if (StringSearch.IsMatchAt(line, 0, Keywords.For, false, false, true))
                depth++;
            else if (StringSearch.IsMatchAt(line, 0, Keywords.Next, false, false, true) && depth-- == 0)
                return i;
        }
        return -1;
    }
}

/// <summary>
/// The VB and .NET names an Imports line can name: the framework types and namespaces, and the
/// Python modules that stand for some of them.
/// </summary>
internal static class ImportMappings
{
    private static readonly Dictionary<string, string> modules = new Dictionary<string, string>
    {
        { "System.Math", "math" }, { "System.Random", "random" }, { "System.DateTime", "datetime" }, { "System.IO.Path", "os.path" },
        { "System.Text.RegularExpressions", "re" }, { "System.Text.RegularExpressions.Regex", "re" }, { "System.Threading", "threading" },
        { "System.Collections", "collections" }, { "System.Collections.Generic", "collections" }, { "System.IO", "os" }
    };

    private static readonly HashSet<string> frameworkTypes = new HashSet<string> { "System.Math", "System.Random", "System.DateTime", "System.Console", "System.Convert", "System.String", "System.Char", "System.Environment", "System.IO.Path", "System.IO.File", "System.IO.Directory", "System.Text.RegularExpressions.Regex", "System.Threading.Thread", "Microsoft.VisualBasic.Strings", "Microsoft.VisualBasic.Interaction" };

    /// <summary>
    /// Classifies an Imports target. A framework type has nothing Python can import by name, so
    /// it needs converting: converted is the Python module standing for it, if any. A type of the
    /// converted code is a type; any other framework name is a namespace.
    /// </summary>
    public static void ConvertImport(ref string importTarget, bool isAlias, out bool isType, out bool isNamespace, out bool needsConverting, out string converted)
    {
        if (importTarget.StartsWith("Global."))
            importTarget = importTarget.Substring("Global.".Length);
        bool framework = importTarget == "System" || importTarget.StartsWith("System.") || importTarget.StartsWith("Microsoft.");
        isType = framework ? frameworkTypes.Contains(importTarget) : CodeModel.Instance.FindType(importTarget) != null;
        isNamespace = framework && !isType;
        needsConverting = framework && isType;
        converted = modules.TryGetValue(importTarget, out string module) ? module : "";
    }
}

internal static class AttributeParser
{
    private static readonly Dictionary<string, string> qualified = new Dictionary<string, string> { { "Extension", "System.Runtime.CompilerServices.Extension" }, { "DllImport", "System.Runtime.InteropServices.DllImport" } };

    /// <summary>
    /// Takes the attribute blocks ("&lt;A(1), B&gt;") off the front of the text and lists the
    /// attributes, the framework ones by their full names.
    /// </summary>
    public static void ExtractAttributes(ref string text, out List<string> attributes)
    {
        attributes = new List<string>();
        string indentation = App.GetLeadingWhitespace(text);
        string rest = text.TrimStart();
        while (rest.StartsWith("<"))
        {
            int close = Helpers.findClosingAngleBracket(rest, 0);
            if (close == -1)
                break;
            foreach (string attribute in App.SplitToArray(rest.Substring(1, close - 1), ',', false))
            {
                string item = attribute.Trim();
                int nameEnd = item.IndexOf('(') > -1 ? item.IndexOf('(') : item.Length;
                string name = item.Substring(0, nameEnd).Trim();
                name = name.EndsWith("Attribute") ? name.Substring(0, name.Length - "Attribute".Length) : name;
                attributes.Add((qualified.TryGetValue(name, out string full) ? full : name) + item.Substring(nameEnd));
            }
            rest = rest.Substring(close + 1).TrimStart(' ', '\t', '_').TrimStart();
        }
        text = indentation + rest;
    }
}

internal static class NamingConventions
{
    public static string ToSetterName(string propertyName) => PropertyAccessorNames.SetterName(propertyName);
}

internal static class ArrayCreation
{
    /// <summary>
    /// A new array sized by its bounds, with VB bounds as upper bounds: "[1, 2]" gives
    /// "[[d for _ in range(3)] for _ in range(2)]" and "[1][]" gives "[[] for _ in range(2)]".
    /// Brackets without bounds give an empty list. The sizes, one bracket each, go to
    /// PythonPostProcessing.TranslateMultipleDimensionInitialisation.
    /// </summary>
    public static string CreateEmptyArray(string arrayBrackets, string defaultValue)
    {
        List<string> groups = ExpressionHelpers.BracketGroups(arrayBrackets);
        if (groups.Count == 0 || groups[0].Trim(',', ' ').Length == 0)
            return "[]";
        string sizes = string.Concat(App.SplitToArray(groups[0], ',', true).Select(bound => "[" + (int.TryParse(bound, out int upper) ? (upper + 1).ToString() : bound + " + 1") + "]"));
        return PythonPostProcessing.TranslateMultipleDimensionInitialisation(sizes, groups.Count > 1 ? "[]" : defaultValue);
    }
}

/// <summary>
/// The target of a converted call: a conversion function (Convert.ToInt32 becomes int), a cast
/// type (CType(x, Integer) becomes int(x), a cast to a class leaves x), or a method whose type
/// arguments Python does not write.
/// </summary>
internal sealed class ConvertMethodObj
{
    private readonly string name, typeArguments, arrayBrackets;
    private readonly bool keepTypeArguments;

    /// <summary>
    /// keepTypeArguments writes the type arguments as a subscript, "name[T](...)".
    /// </summary>
    public ConvertMethodObj(string name, string typeArguments, string arrayBrackets, ObjectInitialization initialization, bool keepTypeArguments)
    {
        this.name = name;
        this.typeArguments = typeArguments;
        this.arrayBrackets = arrayBrackets;
        this.keepTypeArguments = keepTypeArguments;
    }

    /// <summary>
    /// Rewrites the call from start up to end (one past its ")"); end is moved to the end of the
    /// new text. wrapped tells that a cast value was put in parentheses because member access,
    /// an index or a call follows it.
    /// </summary>
    public void ConvertMethodMethodCall(ref string codeBlock, string qualifier, bool followedByCall, ref int start, ref int end, string suffix, out bool handled, out bool wrapped)
    {
        handled = wrapped = false;
        int open = end > start ? Helpers.findOpeningBracket(codeBlock, end - 1) : -1;
        if (open <= start)
            return;
        string callee = codeBlock.Substring(start, open - start);
        int typeList = callee.IndexOfAny(new[] { '(', '<' });
        callee = (typeList > -1 ? callee.Substring(0, typeList) : callee).Trim();
        string[] arguments = App.SplitToArray(codeBlock.Substring(open + 1, end - open - 2), ',', false).Select(argument => argument.Trim()).ToArray();
        bool isCast = callee == Keywords.CType || callee == "DirectCast" || callee == "TryCast";
        string function = arrayBrackets.Length > 0 ? "" : CastConverter.ConvertTypeName(name);
        if (function.Length == 0 && !isCast)
            function = name;
        if (function.Length == 0 && (!isCast || arguments.Length == 0))
            return;
        string result;
        if (function.Length == 0)
        {
            result = arguments[0];
            char next = App.GetCharAtIndex(codeBlock, end);
            if (followedByCall || next == '.' || next == '[' || next == '(')
            {
                result = ExpressionHelpers.Operand(result);
                wrapped = result != arguments[0];
            }
        }
        else
            result = function + (keepTypeArguments && typeArguments.Length > 0 ? "[" + TypeArguments.Unwrap(typeArguments) + "]" : "") + "(" + string.Join(", ", isCast ? arguments.Take(1) : arguments) + ")";
        result = qualifier + result + suffix;
        codeBlock = codeBlock.Substring(0, start) + result + codeBlock.Substring(end);
        end = start + result.Length;
        handled = true;
    }
}

/// <summary>
/// The "With {...}" part of a New expression; the calls converted here have none.
/// </summary>
internal sealed class ObjectInitialization
{
}

internal static class CopyrightInfo
{
    /// <summary>
    /// The years of the copyright notice in the generated helper classes: from the year the
    /// product was built to the year they are generated in.
    /// </summary>
    public static string CopyrightYearRange(string productName) => App.BuildDate.Year < DateTime.Now.Year ? App.BuildDate.Year + "-" + DateTime.Now.Year : DateTime.Now.Year.ToString();
}
