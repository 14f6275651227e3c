using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ConversionData = PythonConversion.ConversionData;

/// <summary>
/// Block layout and the expression forms of the main and final passes that need no other state:
/// indentation from the block depth, "pass" in empty blocks, type variables, and the operator,
/// literal and conditional-expression rewrites.
/// </summary>
internal static partial class CodeBlocks
{
    private static readonly string[] continuationWords = { "Else", "ElseIf", "Catch", "Finally", "Case" };

    /// <summary>
    /// The indentation of a line at the current block depth. A line that continues its block
    /// (Else, ElseIf, Catch, Finally, Case) stands one level out, where the block's header is; a
    /// match's cases stand one level in, because its Select opens two levels. An open With block
    /// is no Python block: the main pass adds the levels of its body back (WithExpressions).
    /// </summary>
    public static string InsertSpaceIndent(string line, ConversionData data)
    {
        int depth = Math.Max(0, data.BlockDepth - data.WithExpressions.Count);
        string trimmed = line.TrimStart();
        string word = continuationWords.FirstOrDefault(w => ModelLexer.StartsWithWord(trimmed, w));
        if (depth > 0 && word != null)
            depth--;
        return new string(' ', Options.Settings.SpaceIndent * depth);
    }

    /// <summary>
    /// Adds "pass" to a block whose body is empty, as Python needs. The post-processing test
    /// knows an If block by OffsetType.None (None is no block elsewhere, so the kinds stay apart).
    /// </summary>
    public static void MarkBlock(List<string> lines, int lineIndex, BlockKind kind) => PythonPostProcessing.TestAndAddPass(lines, lineIndex, kind == BlockKind.IfBlock ? OffsetType.None : kind);

    public static void AddTypeParameters(HashSet<string> typeParameters, List<string> names)
    {
        if (names != null)
            typeParameters.UnionWith(names.Where(n => n.Length > 0));
    }

    /// <summary>
    /// Adds the type parameters of the method whose header TypeContext.BeginMethod just read.
    /// </summary>
    public static void BeginMethodTypeParameters(HashSet<string> typeParameters)
    {
        MemberSymbol member = TypeContext.Instance.CurrentMember;
        if (member != null)
            AddTypeParameters(typeParameters, member.TypeParameters);
    }

    /// <summary>
    /// With type hints on, each type parameter of the file becomes a module-level TypeVar, above
    /// the code and below the imports, which are inserted after this. AppendGenericTypeVars writes
    /// them in reverse order, so they are handed over in descending order.
    /// </summary>
    public static void AddTypeVariableDeclarations(ConversionData data, StringBuilder output)
    {
        data.CustomTypeVars.AddRange(data.TypeParameters.OrderByDescending(n => n, StringComparer.Ordinal));
        PythonPostProcessing.AppendGenericTypeVars(data, output);
    }

    /// <summary>
    /// Writes what is still held back when the file ends: the comments waiting for a type header's
    /// colon or a constructor's base call, and lines waiting to follow a statement.
    /// </summary>
    public static void AddFileFooter(ConversionData data, StringBuilder output)
    {
        if (data.PendingInlineComment.Length > 0)
            output.Append(" " + CommentHelper.CommentMarker + data.PendingInlineComment);
        output.Append(data.PendingComments);
        if (data.PendingLines != null)
        {
            foreach (string line in data.PendingLines)
                output.Append("\r\n" + line);
            data.PendingLines.Clear();
        }
        data.PendingInlineComment = "";
        data.PendingComments = "";
    }

    /// <summary>
    /// Converts one generated VB statement inside the current conversion.
    /// </summary>
    public static string ConvertSingleStatement(string statement, bool insideMethod, ConversionData data, bool flushNotes) => PythonConversion.PerformPythonAdjustments(statement, insideMethod, data, flushNotes);

    public static void ConvertOperators(ref string line) => CodeModel.Instance.ConvertOperatorCalls(ref line);

    public static void ConvertBooleanOperators(ref string line) => PythonPostProcessing.LogicalOperators(ref line);

    public static void ConvertComparisonChains(ref string line) => PythonPostProcessing.RelationalOperatorChaining(ref line);

    /// <summary>
    /// C-style increments: "i++" becomes "i += 1".
    /// </summary>
    public static void ConvertIncrementOperators(ref string line)
    {
        string trimmed = line.TrimEnd().TrimEnd(';');
        foreach (string op in new[] { "++", "--" })
        {
            if (trimmed.EndsWith(op) && trimmed.Length > 2 && ModelLexer.IsPart(trimmed[trimmed.Length - 3]))
                line = trimmed.Substring(0, trimmed.Length - 2).TrimEnd() + " " + op[0] + "= 1";
        }
    }

    /// <summary>
    /// VB's compound concatenation: "s &amp;= t" becomes "s += t". The binary "&amp;" was made "+"
    /// when the line was prepared (ConvertConcatenationOperator), so an "&amp;" left here is the
    /// bitwise And the logical-operator step wrote.
    /// </summary>
    public static void ConvertConcatenation(ref string line) => line = ReplaceOutsideLiterals(line, "&=", "+=");

    /// <summary>
    /// VB's concatenation operator: "a &amp; b" becomes "a + b". It runs as a line is prepared,
    /// before the main pass writes "&amp;" as the C-like form of And. "&amp;&amp;", "&amp;=", the
    /// &amp;H / &amp;O / &amp;B literal prefixes and the name of an "Operator &amp;" declaration are
    /// left alone.
    /// </summary>
    public static void ConvertConcatenationOperator(ref string line)
    {
        List<int> joins = new List<int>(), appends = new List<int>();
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"' || c == '\'')
                i = ModelLexer.SkipLiteral(line, i) - 1;
            else if (c == '&')
            {
                char next = i + 1 < line.Length ? line[i + 1] : ' ';
                char previous = i > 0 ? line[i - 1] : ' ';
                if (next == '=' && previous != '&')
                    appends.Add(i + 1);
                if (next == '&' || next == '=' || previous == '&' || ("HhOoBb".IndexOf(next) > -1 && !ModelLexer.IsPart(previous) && previous != ')' && i + 2 < line.Length && Uri.IsHexDigit(line[i + 2])) || ModelLexer.WordBefore(line, i - 1).Equals(Keywords.Operator, StringComparison.OrdinalIgnoreCase))
                {
                    if (next == '&')
                        i++;
                    continue;
                }
                joins.Add(i);
                line = line.Substring(0, i) + "+" + line.Substring(i + 1);
            }
        }
        var spans = new SortedSet<(int Start, int End)>();
        foreach (int at in joins.Concat(appends))
        {
            int end = OperandEdge(line, at + 1, 1, joins), start = ModelLexer.NextNonSpace(line, at + 1);
            if (start > -1 && start < end)
                spans.Add((start, ModelLexer.PrevNonSpace(line, end) + 1));
            start = OperandEdge(line, at - 1, -1, joins) + 1;
            end = ModelLexer.PrevNonSpace(line, at) + 1;
            start = ModelLexer.NextNonSpace(line, start);
            if (joins.Contains(at) && start > -1 && start < end)
                spans.Add((start, end));
        }
        foreach (var span in spans.Reverse())
        {
            string operand = line.Substring(span.Start, span.End - span.Start);
            if (IsTextOf(operand))
                line = line.Substring(0, span.Start) + "CStr(" + operand + ")" + line.Substring(span.End);
        }
    }

    private static readonly Regex OperandBoundary = new Regex(@"^(Then|Else|ElseIf|If|And|Or|AndAlso|OrElse|Xor|Not|Is|IsNot|Like|To|Step|Return|While|Until)\b", RegexOptions.IgnoreCase);

    /// <summary>
    /// The edge of the operand of "&amp;" that starts at from, going forward (step 1) or back
    /// (step -1): the first index outside it. The operand ends at another "&amp;" or at what binds
    /// less tightly than "&amp;" outside brackets: a comparison, a separator, the bracket that
    /// encloses it, And/Or, Then, Return and the like.
    /// </summary>
    private static int OperandEdge(string text, int from, int step, List<int> joins)
    {
        int depth = 0, i = from;
        for (; i >= 0 && i < text.Length; i += step)
        {
            char c = text[i];
            if (c == '"')
            {
                if (step > 0)
                    i = ModelLexer.SkipLiteral(text, i) - 1;
                else
                    while (--i >= 0 && text[i] != '"') { }
                continue;
            }
            if ((step > 0 ? "([{" : ")]}").IndexOf(c) > -1)
                depth++;
            else if ((step > 0 ? ")]}" : "([{").IndexOf(c) > -1)
            {
                if (depth-- == 0)
                    return i;
            }
            else if (depth == 0 && (joins.Contains(i) || ",:=<>'".IndexOf(c) > -1))
                return i;
            else if (depth == 0 && ModelLexer.IsStart(c) && (i == 0 || !ModelLexer.IsPart(text[i - 1])) && OperandBoundary.Match(text.Substring(i)) is Match word && word.Success)
                return step > 0 ? i : i + word.Length - 1;
        }
        return i;
    }

    /// <summary>
    /// An operand of "&amp;" that VB converts to text itself: a number or Boolean, a comparison, a
    /// variable, field, property, function or collection element declared as a number, Boolean or
    /// Date, a numeric VB function (Len, InStr, CInt, Math...) or Convert.To... call, an Is or
    /// IsNot comparison, a library member that gives a number or Boolean (Length, Count, a date's
    /// Year..., Contains, IndexOf, Char.IsDigit...), or a group or sum of such terms.
    /// </summary>
    private static bool IsTextOf(string operand)
    {
        operand = operand.Trim();
        List<string> terms = ArithmeticTerms(operand);
        if (terms.Count > 1)
            return terms.All(IsTextOf);
        if (operand.StartsWith("(") && ModelLexer.MatchClose(operand, 0) == operand.Length - 1)
            return IsTextOf(operand.Substring(1, operand.Length - 2));
        if (Regex.IsMatch(operand, @"^(\d+(\.\d+)?|True|False|(Len|InStr|InStrRev|Asc|AscW|CInt|CLng|CShort|CByte|CDbl|CSng|CDec|CBool|UBound|LBound|Fix|Int|Math\.\w+|(System\.)?(Char|String)\.Is\w+|(System\.)?String\.Compare|(Integer|Int32|Long|Int64|Short|Double|Single|Decimal|Boolean)\.Parse)\s*\(.*)$", RegexOptions.IgnoreCase) || Regex.IsMatch(operand, @"^[^""]*\s(=|<>|<|>|<=|>=|Is|IsNot)\s", RegexOptions.IgnoreCase))
            return true;
        // A Convert.To... call gives the type its name gives: Convert.ToInt32(s) an Int32.
        Match convert = Regex.Match(operand, @"^(System\.)?Convert\.To(\w+)\s*\(", RegexOptions.IgnoreCase);
        if (convert.Success && ModelLexer.MatchClose(operand, convert.Length - 1) == operand.Length - 1)
            return IsNonTextType(TypeHelper.GetIntrinsicType(convert.Groups[2].Value));
        // The last argument list is the call's or the index's: "Square(i)", "lst(0)", "items(0).Twice()".
        int open = operand.EndsWith(")") ? ModelLexer.MatchOpen(operand, operand.Length - 1) : -1;
        // A collection's element taken by a member: "st.Peek()", "q.Dequeue()".
        Match taken = Regex.Match(operand, @"^([\w.]+)\.(Peek|Pop|Dequeue|First|Last|ElementAt)\s*\(");
        string typeName = CodeModel.Instance.TypeNameOf(taken.Success ? taken.Groups[1].Value : open > 0 ? operand.Substring(0, open) : operand);
        string element = open > 0 ? ElementTypeName(typeName) : "";
        BuiltInType type = TypeHelper.GetIntrinsicType(element.Length > 0 ? element : typeName);
        if (type == BuiltInType.None)
            return Regex.IsMatch(operand, @"\.(Length|Count|Year|Month|Day|Hour|Minute|Second)$|\.(Contains|ContainsKey|ContainsValue|StartsWith|EndsWith|IndexOf|LastIndexOf|Equals|CompareTo|Count)\s*\(.*\)$");
        return IsNonTextType(type);
    }

    /// <summary>
    /// What the elements of a generic collection type are, its last type argument: "List(Of
    /// Integer)" gives "Integer"; "" for another type.
    /// </summary>
    internal static string ElementTypeName(string typeName) => Regex.Match(typeName, @"(?:\(Of\s|<)(?:[^,()<>]+,)*\s*([^,()<>]+)[)>]$").Groups[1].Value.Trim();

    /// <summary>
    /// A number, Boolean or Date type, which VB writes as text itself where text is wanted.
    /// </summary>
    internal static bool IsNonTextType(BuiltInType type) => type != BuiltInType.None && type != BuiltInType.String && type != BuiltInType.Char && type != BuiltInType.Object;

    /// <summary>
    /// The terms of a sum or product outside brackets and literals: "i + 1" gives "i" and "1".
    /// </summary>
    private static List<string> ArithmeticTerms(string operand)
    {
        List<string> terms = new List<string>();
        int depth = 0, from = 0;
        for (int i = 0; i < operand.Length; i++)
        {
            char c = operand[i];
            if (c == '"')
                i = ModelLexer.SkipLiteral(operand, i) - 1;
            else if ("([{".IndexOf(c) > -1)
                depth++;
            else if (")]}".IndexOf(c) > -1)
                depth--;
            else if (depth == 0 && i > 0 && operand[i - 1] == ' ' && ("+-*/\\^".IndexOf(c) > -1 || (c == 'M' && Regex.IsMatch(operand.Substring(i), @"^Mod\s"))))
            {
                terms.Add(operand.Substring(from, i - from).Trim());
                from = i + (c == 'M' ? 3 : c == '*' && i + 1 < operand.Length && operand[i + 1] == '*' ? 2 : 1);
                i = from - 1;
            }
        }
        terms.Add(operand.Substring(from).Trim());
        return terms;
    }

    /// <summary>
    /// VB character literals lose their suffix: "\"a\"c" becomes "\"a\"".
    /// </summary>
    public static void ConvertCharacterLiterals(ref string line)
    {
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] != '"')
                continue;
            i = ModelLexer.SkipLiteral(line, i);
            if (i < line.Length && (line[i] == 'c' || line[i] == 'C') && (i + 1 == line.Length || !ModelLexer.IsPart(line[i + 1])))
                line = line.Remove(i, 1);
            i--;
        }
    }

    /// <summary>
    /// If(c, a, b) and IIf(c, a, b) become "a if c else b", and C-style "c ? a : b" is handed to
    /// the post-processing step. A conditional nested in another expression is parenthesized, and
    /// so is a condition that is not a single name or call.
    /// </summary>
    public static void ConvertTernaryExpressions(ref string line)
    {
        ConvertIfCalls(ref line, 3, parts => Operand(parts[1]) + " if " + Operand(parts[0]) + " else " + Operand(parts[2]));
        PythonPostProcessing.TernaryOperatorToConditionalExpression(ref line);
    }

    /// <summary>
    /// If(a, b) becomes "a if a is not None else b".
    /// </summary>
    public static void ConvertNullCoalescing(ref string line)
    {
        ConvertIfCalls(ref line, 2, parts => Operand(parts[0]) + " if " + Operand(parts[0]) + " is not None else " + Operand(parts[1]));
    }

    private static string Operand(string text)
    {
        text = text.Trim();
        if (text.Length == 0 || text.StartsWith("(") && ModelLexer.MatchClose(text, 0) == text.Length - 1)
            return text;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
                i = ModelLexer.SkipLiteral(text, i) - 1;
            else if (c == '(' || c == '[')
                i = Math.Max(i, ModelLexer.MatchClose(text, i));
            else if (c == ' ')
                return "(" + text + ")";
        }
        return text;
    }

    /// <summary>
    /// Rewrites each If(...)/IIf(...) call with the given argument count, innermost first, and
    /// parenthesizes the result unless it is the whole value of the statement.
    /// </summary>
    private static void ConvertIfCalls(ref string line, int argumentCount, Func<List<string>, string> build)
    {
        for (int guard = 0; guard < 64; guard++)
        {
            int found = -1, open = -1, close = -1;
            int i = 0;
            while (ModelLexer.NextIdentifier(line, ref i, out int start))
            {
                string word = line.Substring(start, i - start);
                int paren = ModelLexer.NextNonSpace(line, i);
                int previous = ModelLexer.PrevNonSpace(line, start);
                // An If at the start of a statement, or after Else, is the If statement.
                if ((word == "If" || word.Equals("IIf", StringComparison.OrdinalIgnoreCase)) && paren > -1 && line[paren] == '(' && previous > -1 && line[previous] != '.' && !ModelLexer.WordBefore(line, start).Equals("Else", StringComparison.OrdinalIgnoreCase))
                {
                    int end = ModelLexer.MatchClose(line, paren);
                    if (end > -1 && ModelLexer.SplitTopLevel(line.Substring(paren + 1, end - paren - 1), ',').Count == argumentCount && !ContainsIfCall(line.Substring(paren + 1, end - paren - 1), argumentCount))
                    {
                        found = start;
                        open = paren;
                        close = end;
                        break;
                    }
                }
            }
            if (found < 0)
                return;
            string result = build(ModelLexer.SplitTopLevel(line.Substring(open + 1, close - open - 1), ','));
            string before = line.Substring(0, found).TrimEnd();
            bool whole = close == line.TrimEnd().Length - 1 && (before.EndsWith("=") || ModelLexer.StartsWithWord(before.TrimStart(), "Return") && before.Trim().Length == "Return".Length || before.Trim().Length == 0);
            line = line.Substring(0, found) + (whole ? result : "(" + result + ")") + line.Substring(close + 1);
        }
    }

    private static bool ContainsIfCall(string text, int argumentCount)
    {
        int i = 0;
        while (ModelLexer.NextIdentifier(text, ref i, out int start))
        {
            string word = text.Substring(start, i - start);
            int paren = ModelLexer.NextNonSpace(text, i);
            if ((word == "If" || word.Equals("IIf", StringComparison.OrdinalIgnoreCase)) && paren > -1 && text[paren] == '(')
            {
                int end = ModelLexer.MatchClose(text, paren);
                if (end > -1 && ModelLexer.SplitTopLevel(text.Substring(paren + 1, end - paren - 1), ',').Count == argumentCount)
                    return true;
            }
        }
        return false;
    }

    private static string ReplaceOutsideLiterals(string line, string find, string replacement)
    {
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == '"' || line[i] == '\'')
                i = ModelLexer.SkipLiteral(line, i) - 1;
            else if (string.CompareOrdinal(line, i, find, 0, find.Length) == 0)
            {
                line = line.Substring(0, i) + replacement + line.Substring(i + find.Length);
                i += replacement.Length - 1;
            }
        }
        return line;
    }
}
