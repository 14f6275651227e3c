using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Block statements of the main pass: If, ElseIf, For, While/Do, Select Case, With and the Exit
/// and Continue statements.
/// </summary>
static partial class TransFunctions
{
    private static readonly string[] MemberEnds = { "Sub", "Function", "Property", "Get", "Set", "Operator", "Class", "Module", "Structure" };
    private static readonly string[] FloatingTypes = { "Double", "Single", "Decimal", "System.Double", "System.Single", "System.Decimal" };

    internal static bool StartsWord(string text, string word) => text.StartsWith(word, StringComparison.Ordinal) && (text.Length == word.Length || !IsIdent(text[word.Length]));

    private static bool IsComment(string trimmed) => trimmed.StartsWith("'", StringComparison.Ordinal) || trimmed.StartsWith(CommentHelper.CommentMarker + "", StringComparison.Ordinal);

    public static void ConvertIf(ref string line) => ConvertCondition(ref line, "If", "if");

    public static void ConvertElseIf(ref string line) => ConvertCondition(ref line, "ElseIf", "elif");

    /// <summary>
    /// "If cond Then" becomes "if cond:". A statement after Then stays on the line in Python's
    /// one-line form, which ConvertSingleLineIf later spreads over two lines.
    /// </summary>
    private static void ConvertCondition(ref string line, string keyword, string python)
    {
        string text = line.TrimStart();
        if (!StartsWord(text, keyword))
            return;
        text = text.Substring(keyword.Length).Trim();
        string body = "";
        int then = Find(text, "Then", 0, true, true);
        if (then > -1)
        {
            body = text.Substring(then + 4).Trim();
            text = text.Substring(0, then).Trim();
        }
        line = StringHelper.GetIndentation(line) + python + " " + text + ":" + (body.Length > 0 ? " " + body : "");
    }

    /// <summary>"While c" and "Do While c" become "while c:", "Do Until c" becomes "while not(c):".</summary>
    public static void ConvertWhileLoop(ref string line, List<string> lines, int lineIndex, StringBuilder output)
    {
        string text = line.Trim();
        bool until = StartsWord(text, "Do") && StartsWord(text.Substring(2).TrimStart(), "Until");
        if (StartsWord(text, "Do"))
            text = text.Substring(2).TrimStart();
        if (!StartsWord(text, "While") && !StartsWord(text, "Until"))
            return;
        string condition = text.Substring(5).Trim();
        line = StringHelper.GetIndentation(line) + "while " + (until ? "not(" + condition + ")" : condition) + ":";
    }

    /// <summary>
    /// ProcessForFunction writes the range() form. A loop over floating-point values cannot use
    /// range, so its loop variable and step are handed out for AddForLoopStep; stepExpression
    /// stays empty for an ordinary integer loop.
    /// </summary>
    public static void ConvertForLoop(ref string line, int level, List<string> lines, int lineIndex, StringBuilder output, out string loopVariable, out string stepExpression)
    {
        ProcessForFunction(ref line, level, lines, lineIndex, output, out string type, out _);
        stepExpression = "";
        if (!ParseRange(line, out loopVariable, out string[] args))
            return;
        bool floating = Array.IndexOf(FloatingTypes, type) > -1;
        foreach (string arg in args)
            floating |= Numbers.IsNumeric(arg.Trim()) && arg.IndexOf('.') > -1;
        if (floating)
            stepExpression = args.Length > 2 ? args[2].Trim() : "1";
    }

    /// <summary>Reads "for id in range(a, b[, s]):" back into its loop variable and arguments.</summary>
    private static bool ParseRange(string line, out string loopVariable, out string[] args)
    {
        loopVariable = "";
        args = null;
        int forAt = line.IndexOf("for ", StringComparison.Ordinal);
        int rangeAt = line.IndexOf(" in range(", StringComparison.Ordinal);
        if (forAt < 0 || rangeAt < forAt)
            return false;
        int open = rangeAt + " in range".Length;
        int close = BracketHelper.FindClosingBracket(line, open);
        if (close < 0)
            return false;
        loopVariable = line.Substring(forAt + 4, rangeAt - forAt - 4).Trim();
        args = StringHelper.SplitOutsideBrackets(line.Substring(open + 1, close - open - 1), ',', false);
        return args.Length > 1;
    }

    /// <summary>
    /// Rewrites a loop that range() cannot express as a while loop: the loop variable is set
    /// before it, the bound is tested in the header, and "variable += step" is inserted before the
    /// loop's Next line.
    /// </summary>
    public static void AddForLoopStep(ref string line, string stepExpression, ref string loopVariable, List<string> lines, int lineIndex, StringBuilder output)
    {
        string header = lines[lineIndex];
        CommentHelper.ExtractInlineComment(ref header, out string comment);
        header = header.Trim();
        int equal = Find(header, "=", 0, false, true);
        int to = Find(header, " To ", Math.Max(equal, 0), false, true);
        if (equal < 0 || to < 0)
            return;
        int step = Find(header, " Step ", to, false, true);
        string from = header.Substring(equal + 1, to - equal - 1).Trim();
        string limit = (step > -1 ? header.Substring(to + 4, step - to - 4) : header.Substring(to + 4)).Trim();
        string indent = StringHelper.GetIndentation(line);

        output.Append("\r\n" + indent + PythonConversion.PerformPythonAdjustments(loopVariable + " = " + from, true, null, false).Trim());
        // VB reads the bound once, the while header on every pass; the option keeps it in a variable.
        if (Options.Other.InsertForLoopEndingConditionVariable && !Numbers.IsNumeric(limit))
        {
            output.Append("\r\n" + indent + PythonConversion.PerformPythonAdjustments(loopVariable + "_end = " + limit, true, null, false).Trim());
            limit = loopVariable + "_end";
        }
        line = indent + "while " + loopVariable + (stepExpression.TrimStart().StartsWith("-", StringComparison.Ordinal) ? " >= " : " <= ") + limit + ":";
        int next = Loop.GetForStatementBodyEnd(lines, lineIndex);
        if (next > -1)
            lines.Insert(next, StringHelper.GetIndentation(lines[lineIndex]) + CodeGenerator.Indent + loopVariable + " += " + stepExpression);
    }

    /// <summary>
    /// VB leaves the loop variable one step past the bound, Python's range on the last value. When
    /// the variable is read after a loop with step 1 or -1 and no Exit For, VB's final value is
    /// assigned after the Next line: max(from, end) counting up, min(from, end) counting down.
    /// </summary>
    public static void AddIndexedVariable(string line, List<string> lines, int lineIndex, int forStatementEnd, StringBuilder output)
    {
        if (!ParseRange(line, out string variable, out string[] args))
            return;
        string step = args.Length > 2 ? args[2].Trim() : "1";
        if (step != "1" && step != "-1")
            return;
        for (int i = lineIndex + 1; i < forStatementEnd; i++)
        {
            if (Find(lines[i], "Exit For", 0, true, false) > -1)
                return;
        }
        for (int i = forStatementEnd + 1; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (StartsWord(text, "End") && Array.IndexOf(MemberEnds, text.Substring(3).Trim()) > -1)
                return;
            if (IsComment(text) || Find(text, variable, 0, true, false) < 0)
                continue;
            if (StartsWord(text, "For") || (StartsWord(text, variable) && text.Substring(variable.Length).TrimStart().StartsWith("=") && !text.Substring(variable.Length).TrimStart().StartsWith("==")))
                return;
            lines.Insert(forStatementEnd + 1, StringHelper.GetIndentation(lines[lineIndex]) + variable + " = " + (step == "1" ? "max(" : "min(") + args[0].Trim() + ", " + args[1].Trim() + ")");
            return;
        }
    }

    /// <summary>
    /// Opens a Select Case. The cases become an if/elif chain (the Select line itself is then not
    /// written) unless the match option is on and every case value is a literal or dotted name,
    /// in which case the line becomes "match expression:".
    /// </summary>
    public static void ConvertSelect(ref string line, List<string> lines, int lineIndex, Stack<SelectBlockInfo> selectBlocks, Stack<string> withExpressions, ref bool opensBlock, out bool convertedToIf)
    {
        string test = line.Trim();
        test = (StartsWord(test, "Select") ? test.Substring(6).TrimStart() : test);
        test = (StartsWord(test, "Case") ? test.Substring(4) : test).Trim();
        if (test.StartsWith(".", StringComparison.Ordinal) && withExpressions.Count > 0)
            test = withExpressions.Peek() + test;

        SelectBlockInfo block = new SelectBlockInfo { TestExpression = test, IsEmpty = true };
        if (test == CodeGenerator.SelectVariableName)
            block.TempVariable = test;
        bool patternsOnly = true, strings = false;
        for (int i = lineIndex + 1, depth = 0; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (StartsWord(text, "Select"))
                depth++;
            else if (StartsWord(text, "End") && StartsWord(text.Substring(3).TrimStart(), "Select") && depth-- == 0)
                break;
            else if (depth == 0 && StartsWord(text, "Case"))
            {
                block.IsEmpty = false;
                CommentHelper.ExtractInlineComment(ref text, out string comment);
                string values = text.Substring(4).Trim();
                if (values == "Else")
                    continue;
                string[] items = StringHelper.SplitOutsideBrackets(values, ',', false);
                foreach (string item in items)
                {
                    // A lone "Is = value" is the value itself (ConvertCaseStatement drops the "Is =").
                    string value = item.Trim();
                    if (items.Length == 1 && StartsWord(value, "Is") && value.Substring(2).TrimStart().StartsWith("=", StringComparison.Ordinal))
                        value = value.Substring(2).TrimStart().Substring(1).Trim();
                    strings |= value.StartsWith("\"", StringComparison.Ordinal);
                    patternsOnly &= !StartsWord(value, "Is") && Find(value, "To", 0, true, true) < 0 && IsMatchPattern(value);
                }
            }
        }

        block.IsStringComparison = strings && OptionStatements.CompareText;
        convertedToIf = block.IsEmpty || !patternsOnly || block.IsStringComparison || !Options.Python.UseMatchStatement;
        block.ConvertedToIf = convertedToIf;
        selectBlocks.Push(block);
        opensBlock = !convertedToIf;
        if (!convertedToIf)
            line = StringHelper.GetIndentation(line) + "match " + test + ":";
    }

    /// <summary>Literals and dotted names are value patterns in a Python match; a bare name would capture.</summary>
    private static bool IsMatchPattern(string value)
    {
        if (value.StartsWith("\"", StringComparison.Ordinal) || Numbers.IsNumeric(value) || value == "True" || value == "False" || value == "Nothing")
            return true;
        foreach (char c in value)
        {
            if (!IsIdent(c) && c != '.')
                return false;
        }
        return value.IndexOf('.') > 0;
    }

    /// <summary>
    /// A Case line of a Select turned into an if chain: "Case 3, 4" gives "elif (z == 3) or (z ==
    /// 4):", "Case 1 To 2" gives "x &gt;= 1 and x &lt;= 2", "Case Is &gt; 3" gives "x &gt; 3" and Case
    /// Else gives "else:". Under Option Compare Text strings are compared through casefold().
    /// </summary>
    public static void ConvertCaseToCondition(ref string line, string testExpression, bool isFirstCase, bool isStringComparison, out bool isCaseElse)
    {
        string indent = StringHelper.GetIndentation(line);
        string values = line.Trim();
        values = (StartsWord(values, "Case") ? values.Substring(4) : values).Trim();
        isCaseElse = values == "Else";
        if (isCaseElse)
        {
            line = indent + (isFirstCase ? "if True:" : "else:");
            return;
        }

        string test = isStringComparison ? CaseFold(testExpression) : testExpression;
        string[] parts = StringHelper.SplitOutsideBrackets(values, ',', false);
        string condition = "";
        foreach (string part in parts)
        {
            string value = part.Trim(), single;
            int to = Find(value, "To", 0, true, true);
            if (StartsWord(value, "Is"))
            {
                string rest = value.Substring(2).TrimStart();
                int length = rest.StartsWith("<>", StringComparison.Ordinal) || rest.StartsWith("<=", StringComparison.Ordinal) || rest.StartsWith(">=", StringComparison.Ordinal) ? 2 : 1;
                string op = rest.Substring(0, length);
                single = test + " " + (op == "=" ? "==" : op == "<>" ? "!=" : op) + " " + Fold(rest.Substring(length).Trim(), isStringComparison);
            }
            else if (to > 0)
                single = test + " >= " + Fold(value.Substring(0, to).Trim(), isStringComparison) + " and " + test + " <= " + Fold(value.Substring(to + 2).Trim(), isStringComparison);
            else
                single = test + " == " + Fold(IsComparison(value) ? "(" + value + ")" : value, isStringComparison);
            condition += (condition.Length > 0 ? " or " : "") + (parts.Length > 1 ? "(" + single + ")" : single);
        }
        line = indent + (isFirstCase ? "if " : "elif ") + condition + ":";
    }

    private static string Fold(string value, bool fold) => fold ? CaseFold(value) : value;

    /// <summary>A Case value that is itself a comparison ("n = 0", "a &lt;&gt; b") is compared as a whole.</summary>
    private static bool IsComparison(string value) => Find(value, "=", 0, false, true) > -1 || Find(value, "<", 0, false, true) > -1 || Find(value, ">", 0, false, true) > -1;

    public static void ConvertCase(ref string line, Stack<SelectBlockInfo> selectBlocks, out bool isCaseElse) => ConvertCaseStatement(ref line, selectBlocks, out isCaseElse);

    /// <summary>
    /// Reads "With expression". A plain name or member chain is used as it is; anything else (a
    /// call, an index, New) is evaluated once into a temporary whose name comes back in tempName.
    /// Python declares no types, so tempType stays empty.
    /// </summary>
    public static void ConvertWithStatement(ref string line, int level, List<string> lines, int lineIndex, StringBuilder output, out string withExpression, out string tempName, out string tempType)
    {
        string text = line.Trim();
        withExpression = (StartsWord(text, "With") ? text.Substring(4) : text).Trim();
        tempName = "";
        tempType = "";
        foreach (char c in withExpression)
        {
            if (IsIdent(c) || c == '.')
                continue;
            tempName = "withVar" + (level > 0 ? level.ToString() : "");
            Session.Variables.Declare(tempName, level, "", "", false, Session.Variables.GetExpressionType(withExpression), false, false);
            return;
        }
    }

    /// <summary>
    /// Python's break leaves the innermost loop only. It is enough when that loop is the one the
    /// Exit names (false is returned and the caller writes "break"). Exit Try, an Exit Select of a
    /// match statement and an Exit of an outer loop get a note and keep their line.
    /// </summary>
    public static bool ConvertExitLoop(ref string line, ref int labelCount, List<BlockInfo> openBlocks, BlockType blockType, string keyword)
    {
        if (blockType == BlockType.TryBlock)
        {
            ConversionNotes.Add(NoteType.ExitTry);
            return true;
        }
        if (blockType == BlockType.SelectBlock)
        {
            ConversionNotes.Add(NoteType.ExitSelectMustBeManuallyConverted);
            return true;
        }
        return LeavesOuterLoop(ref line, openBlocks, blockType, keyword, NoteType.ExitStatementNotMatchingImmediatelyEnclosingBlock);
    }

    /// <summary>Like ConvertExitLoop, for Continue; the caller writes "continue".</summary>
    public static bool ConvertContinueLoop(ref string line, ref int labelCount, List<BlockInfo> openBlocks, BlockType blockType, string keyword)
    {
        return LeavesOuterLoop(ref line, openBlocks, blockType, keyword, NoteType.ContinueStatementNotMatchingImmediatelyEnclosingBlock);
    }

    private static bool LeavesOuterLoop(ref string line, List<BlockInfo> openBlocks, BlockType blockType, string keyword, NoteType note)
    {
        for (int i = openBlocks.Count - 1; i >= 0; i--)
        {
            BlockType type = openBlocks[i].Type;
            if (type != BlockType.ForBlock && type != BlockType.WhileBlock && type != BlockType.DoBlock)
                continue;
            if (type == blockType)
                return false;
            ConversionNotes.Add(note);
            line = StringHelper.GetIndentation(line) + keyword;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A single-line If still on the line, VB "If c Then s [Else t]" or Python "if c: s", is
    /// written in block form over several lines. A VB "If c Then" with nothing after it is a block
    /// header the keyword step did not see: it becomes "if c:" and opensBlock is set.
    /// </summary>
    public static void ConvertSingleLineIf(ref string line, StringBuilder output, List<string> lines, int lineIndex, ref bool continuesBlock, out bool opensBlock)
    {
        opensBlock = false;
        string text = line.TrimStart();
        bool vb = StartsWord(text, "If");
        if (!vb && !StartsWord(text, "if"))
            return;
        int split = vb ? Find(text, "Then", 0, true, true) : Find(text, ":", 0, false, true);
        if (split < 0)
            return;
        string indent = StringHelper.GetIndentation(line);
        string condition = text.Substring(2, split - 2).Trim();
        string body = text.Substring(split + (vb ? 4 : 1)).Trim();
        if (body.Length == 0)
        {
            if (vb)
            {
                line = indent + "if " + condition + ":";
                opensBlock = true;
            }
            return;
        }
        int elseAt = vb ? Find(body, "Else", 0, true, true) : Find(body, "else:", 0, true, true);
        line = indent + "if " + condition + ":\r\n" + indent + CodeGenerator.Indent + (elseAt < 0 ? body : body.Substring(0, elseAt).Trim());
        if (elseAt > -1)
            line += "\r\n" + indent + "else:\r\n" + indent + CodeGenerator.Indent + body.Substring(elseAt + (vb ? 4 : 5)).Trim();
    }
}

internal static class Loop
{
    /// <summary>Index of the Next line that closes the For at lineIndex ("Next i, j" closes two), or -1.</summary>
    public static int GetForStatementBodyEnd(List<string> lines, int lineIndex)
    {
        int depth = 0;
        for (int i = lineIndex + 1; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (TransFunctions.StartsWord(text, "For"))
                depth++;
            else if (TransFunctions.StartsWord(text, "Next"))
            {
                string names = text.Substring(4).Trim();
                depth -= names.Length == 0 || names.StartsWith("'", StringComparison.Ordinal) ? 1 : names.Split(',').Length;
                if (depth < 0)
                    return i;
            }
        }
        return -1;
    }
}

/// <summary>
/// One open Select Case: its test expression, whether its cases became an if chain, and the
/// temporary variable that holds a test expression evaluated once. TokenCopier calls it
/// StmtComponent.
/// </summary>
internal sealed class SelectBlockInfo
{
    public string TestExpression = "";
    public string TempVariable = "";
    public bool ConvertedToIf;
    public bool IsStringComparison;
    public bool IsEmpty;

    /// <summary>Type a typed switch casts enum case values to; a Python match needs none.</summary>
    public string switchTypeName = "";

    public SelectBlockInfo Clone => (SelectBlockInfo)MemberwiseClone();
}
