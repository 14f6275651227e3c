using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Final-pass conversions: the line already has Python's True, False, None and self; these turn
/// the remaining VB functions, keywords and C-like forms into Python.
/// </summary>
static partial class TransFunctions
{
    private static readonly string[] BuiltInNames = { "Len", "Chr", "ChrW", "Asc", "AscW", "Fix", "Abs", "UBound", "LBound" };
    private static readonly string[] BuiltInPython = { "len", "chr", "chr", "ord", "ord", "int", "abs", "len", "" };
    private static readonly string[] KeywordNames = { "Nothing", "Me", "MyBase", "AndAlso", "OrElse", "IsNot", "Not", "Mod", "&&", "||" };
    private static readonly string[] KeywordPython = { "None", "self", "super()", "and", "or", "is not", "not", "%", "and", "or" };

    /// <summary>
    /// VB runtime functions with Python built-ins: Len gives len, Chr/ChrW chr, Asc/AscW ord, Fix
    /// int, Abs abs. UBound(a) is len(a) - 1 (so "UBound(a) + 1" is len(a)) and LBound(a) is 0.
    /// </summary>
    public static void ConvertBuiltInFunctions(ref string line)
    {
        for (int k = 0; k < BuiltInNames.Length; k++)
        {
            int index = -1;
            while ((index = Find(line, BuiltInNames[k] + "(", index + 1, true, false)) > -1)
            {
                int open = index + BuiltInNames[k].Length;
                int close = BracketHelper.FindClosingBracket(line, open);
                // A method of the code with the function's name (or its def) is called instead, as in VB.
                if (close < 0 || (index > 0 && line[index - 1] == '.') || ModelLexer.WordBefore(line, index) == "def" || CodeModel.Instance.IsMethod(BuiltInNames[k]))
                    continue;
                string argument = line.Substring(open + 1, close - open - 1).Trim();
                string replacement = BuiltInPython[k] + "(" + argument + ")";
                int end = close + 1;
                if (BuiltInNames[k] == "LBound")
                    replacement = "0";
                else if (BuiltInNames[k] == "UBound")
                {
                    argument = StringHelper.SplitOutsideBrackets(argument, ',', false)[0].Trim();
                    replacement = "len(" + argument + ")";
                    string after = line.Substring(end);
                    if (after.TrimStart().StartsWith("+ 1", StringComparison.Ordinal) && (after.TrimStart().Length == 3 || !char.IsDigit(after.TrimStart()[3])))
                        end += after.Length - after.TrimStart().Length + 3;
                    else
                    {
                        // Next to an operator that binds tighter than "-" the difference is grouped.
                        string before = line.Substring(0, index).TrimEnd(), rest = after.TrimStart();
                        bool grouped = (before.Length > 0 && "*/\\^-%".IndexOf(before[before.Length - 1]) > -1) || (rest.Length > 0 && "*/\\^%".IndexOf(rest[0]) > -1) || StartsWord(rest, "Mod");
                        replacement = grouped ? "(" + replacement + " - 1)" : replacement + " - 1";
                    }
                }
                line = line.Substring(0, index) + replacement + line.Substring(end);
            }
        }
    }

    /// <summary>
    /// VB keywords and C-like operators that no earlier step converted: Nothing, Me, MyBase,
    /// AndAlso/OrElse/&amp;&amp;/||, IsNot, Not and "!", Mod. A C-like "var " before a local and a VB
    /// "Call " at the start of the statement are dropped.
    /// </summary>
    public static void ConvertRemainingKeywords(ref string line)
    {
        for (int k = 0; k < KeywordNames.Length; k++)
            line = ReplaceWords(line, KeywordNames[k], KeywordPython[k]);
        int index = -1;
        while ((index = Find(line, "!", index + 1, false, false)) > -1)
        {
            if (index + 1 < line.Length && line[index + 1] == '=')
                continue;
            int next = index + 1;
            while (next < line.Length && line[next] == ' ')
                next++;
            line = line.Substring(0, index) + "not " + line.Substring(next);
        }
        string text = line.TrimStart();
        string rest = text.IndexOf(' ') > 0 ? text.Substring(text.IndexOf(' ') + 1).TrimStart() : "";
        if ((StartsWord(text, "var") || StartsWord(text, "Call")) && rest.Length > 0 && (char.IsLetter(rest[0]) || rest[0] == '_'))
            line = StringHelper.GetIndentation(line) + rest;
    }

    /// <summary>
    /// x.ToString() becomes str(x); x.ToString("F2") and the other standard numeric formats become
    /// format(x, ".2f"). Custom format strings are left as they are, with a note.
    /// </summary>
    public static void ConvertStringFormatting(ref string line)
    {
        int index = -1;
        while ((index = Find(line, ".ToString(", index + 1, false, false)) > -1)
        {
            int open = index + ".ToString".Length;
            int close = BracketHelper.FindClosingBracket(line, open);
            int start = OperandStart(line, index - 1);
            if (close < 0 || start >= index)
                continue;
            string target = line.Substring(start, index - start);
            string format = line.Substring(open + 1, close - open - 1).Trim();
            string pythonFormat = format.Length > 2 && format[0] == '"' && format[format.Length - 1] == '"' ? StringConverter.PythonFormatSpec(format.Substring(1, format.Length - 2)) : null;
            if (format.Length > 0 && pythonFormat == null)
            {
                ConversionNotes.Add(NoteType.FormatSpecifierIsNotConverted);
                continue;
            }
            string replacement = format.Length == 0 ? "str(" + target + ")" : "format(" + target + ", \"" + pythonFormat + "\")";
            line = line.Substring(0, start) + replacement + line.Substring(close + 1);
            index = start + replacement.Length - 1;
        }
    }

    /// <summary>
    /// IsNothing(x) and IsDBNull(x) become "x is None"; String.IsNullOrEmpty(x) becomes "not x",
    /// grouped inside a larger expression.
    /// </summary>
    public static void ConvertNullChecks(ref string line)
    {
        foreach (string function in new[] { "IsNothing(", "IsDBNull(", "System.String.IsNullOrEmpty(", "String.IsNullOrEmpty(", "string.IsNullOrEmpty(" })
        {
            int index = -1;
            while ((index = Find(line, function, index + 1, true, false)) > -1)
            {
                int open = index + function.Length - 1;
                int close = BracketHelper.FindClosingBracket(line, open);
                if (close < 0 || (index > 0 && line[index - 1] == '.'))
                    continue;
                string argument = line.Substring(open + 1, close - open - 1).Trim();
                string replacement = ExpressionConverter.Group(function.EndsWith("IsNullOrEmpty(", StringComparison.Ordinal) ? "not " + argument : argument + " is None", line, index, close + 1);
                line = line.Substring(0, index) + replacement + line.Substring(close + 1);
            }
        }
    }

    /// <summary>The statements "x++", "++x", "x--" and "--x" become "x += 1" and "x -= 1".</summary>
    public static void ConvertIncrementOperators(ref string line)
    {
        string text = line.Trim().TrimEnd(';').TrimEnd();
        foreach (string op in new[] { "++", "--" })
        {
            string target = text.EndsWith(op, StringComparison.Ordinal) ? text.Substring(0, text.Length - 2) : text.StartsWith(op, StringComparison.Ordinal) ? text.Substring(2) : "";
            target = target.Trim();
            if (target.Length > 0 && OperandEnd(target, 0) == target.Length && OperandStart(target, target.Length - 1) == 0)
                line = StringHelper.GetIndentation(line) + target + (op == "++" ? " += 1" : " -= 1");
        }
    }

    /// <summary>
    /// The If operator and IIf become Python conditional expressions through ProcessIIfFunction. A
    /// temporary it declares before the line is written on the lines above it.
    /// </summary>
    public static void ConvertTernaryExpressions(ref string line)
    {
        ConvertIfOperator(ref line);
        if (Find(line, "IIf", 0, true, false) < 0)
            return;
        StringBuilder declarations = new StringBuilder();
        bool elseAdded = false;
        ProcessIIfFunction(ref line, declarations, new List<string> { line }, 0, ref elseAdded, out _);
        if (declarations.Length > 0)
            line = declarations.ToString().Trim('\r', '\n') + "\r\n" + line;
    }

    /// <summary>
    /// A concatenation with VB char literals ("a"c) drops their suffix through
    /// ConvertCharConcatenation, applied to the value of an assignment or return, or to the line.
    /// </summary>
    public static void ConvertStringConcatenation(ref string line)
    {
        bool charLiteral = false;
        for (int i = 0; i < line.Length && !charLiteral; i++)
        {
            if (line[i] != '"' && line[i] != '\'')
                continue;
            i = LiteralEnd(line, i);
            charLiteral = i + 1 < line.Length && (line[i + 1] == 'c' || line[i + 1] == 'C') && (i + 2 == line.Length || !IsIdent(line[i + 2]));
        }
        if (!charLiteral || Find(line, "+", 0, false, true) < 0)
            return;

        string text = line.TrimStart();
        int valueStart = StartsWord(text, "return") ? 6 : Find(text, "=", 0, false, true) + 1;
        if ((valueStart > 0 && valueStart < text.Length && "=!<>".IndexOf(text[valueStart]) > -1) || (valueStart > 1 && "=!<>".IndexOf(text[valueStart - 2]) > -1))
            valueStart = 0;
        string expression = text.Substring(valueStart);
        ConvertCharConcatenation(ref expression);
        line = StringHelper.GetIndentation(line) + (valueStart > 0 ? text.Substring(0, valueStart).TrimEnd() + " " : "") + expression.Trim();
    }
}
