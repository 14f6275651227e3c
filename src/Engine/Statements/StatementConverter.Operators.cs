using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Operator and literal conversions of the main pass. TransFunctions is the class PythonConversion
/// calls StatementConverter. The main pass writes C-like
/// operators (==, !=, &amp;&amp;, ||, !, null); the final pass turns them into Python.
/// </summary>
static partial class TransFunctions
{
    /// <summary>Conversion functions rewritten by ConvertExplicitCastExpressions.</summary>
    private static readonly string[] CastFunctionNames = { "CBool", "CByte", "CChar", "CDate", "CDbl", "CDec", "CInt", "CLng", "CObj", "CSByte", "CShort", "CSng", "CStr", "CUInt", "CULng", "CUShort" };

    /// <summary>System.Convert methods rewritten by ConvertNonExplicitCastMethods.</summary>
    private static readonly string[] SystemConvertMethods = { "ToBoolean", "ToByte", "ToChar", "ToDateTime", "ToDecimal", "ToDouble", "ToInt16", "ToInt32", "ToInt64", "ToSByte", "ToSingle", "ToString", "ToUInt16", "ToUInt32", "ToUInt64" };

    /// <summary>The comparison operators (already converted) whose Nothing operand may stand for "".</summary>
    private static readonly string[] NothingComparisonOperators = { "==", "!=" };

    private static readonly string[] Comparisons = { "==", "!=", "<>", "<=", ">=", "<", ">", "IsNot", "Is" };
    private static readonly string[] Negated = { "!=", "==", "==", ">", "<", ">=", "<=", "Is", "IsNot" };
    private static readonly string[] TypeHintGenerics = { "Dict", "Tuple", "Callable", "Union", "Generic", "Mapping", "dict", "tuple", "typing.Dict", "typing.Tuple", "typing.Callable", "typing.Union" };
    private static readonly string[] LogicalWords = { "AndAlso", "OrElse", "And", "Or", "Xor" };

    public static void RemoveCharAt(ref string text, int index, int count)
    {
        if (index > -1 && index < text.Length)
            text = text.Remove(index, Math.Min(count, text.Length - index));
    }

    private static bool IsIdent(char c) => char.IsLetterOrDigit(c) || c == '_';

    /// <summary>
    /// Index of the quote that closes the string or char literal opening at start. Doubled VB quotes
    /// and backslash escapes both stay inside the literal.
    /// </summary>
    private static int LiteralEnd(string s, int start)
    {
        char quote = s[start];
        for (int i = start + 1; i < s.Length; i++)
        {
            if (s[i] == '\\')
                i++;
            else if (s[i] == quote)
            {
                if (quote == '"' && i + 1 < s.Length && s[i + 1] == '"')
                    i++;
                else
                    return i;
            }
        }
        return s.Length - 1;
    }

    /// <summary>
    /// Finds text outside literals from start; top keeps the search at bracket depth 0, word asks
    /// for identifier boundaries on the sides where text begins or ends with an identifier char.
    /// </summary>
    private static int Find(string s, string text, int start, bool word, bool top)
    {
        int depth = 0;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (i >= start && (depth == 0 || !top) && string.CompareOrdinal(s, i, text, 0, text.Length) == 0
                && (!word || ((!IsIdent(text[0]) || i == 0 || !IsIdent(s[i - 1])) && (!IsIdent(text[text.Length - 1]) || i + text.Length >= s.Length || !IsIdent(s[i + text.Length])))))
                return i;
            if (c == '"' || c == '\'')
                i = LiteralEnd(s, i);
            else if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
                depth--;
        }
        return -1;
    }

    private static string ReplaceWords(string s, string find, string replacement)
    {
        int index = -1;
        while ((index = Find(s, find, index + 1, true, false)) > -1)
        {
            s = s.Substring(0, index) + replacement + s.Substring(index + find.Length);
            index += replacement.Length - 1;
        }
        return s;
    }

    /// <summary>Start of the operand that ends at end: names, member chains, calls, indexes and literals.</summary>
    private static int OperandStart(string s, int end)
    {
        int i = end;
        while (i >= 0 && s[i] == ' ')
            i--;
        int start = i + 1;
        for (; i >= 0; i--)
        {
            char c = s[i];
            if (c == ')' || c == ']')
                i = BracketHelper.FindOpeningBracket(s, i);
            else if (c == '"' || c == '\'')
                i = LiteralStart(s, i);
            else if (!IsIdent(c) && c != '.')
                break;
            if (i < 0)
                break;
            start = i;
        }
        return start;
    }

    /// <summary>Index of the quote that opens the literal whose closing quote is at end, or -1.</summary>
    private static int LiteralStart(string s, int end)
    {
        for (int i = 0; i < end; i++)
        {
            if (s[i] != '"' && s[i] != '\'')
                continue;
            int close = LiteralEnd(s, i);
            if (close == end)
                return i;
            i = close;
        }
        return -1;
    }

    /// <summary>Index just past the operand that starts at or after start.</summary>
    private static int OperandEnd(string s, int start)
    {
        int i = start;
        while (i < s.Length && s[i] == ' ')
            i++;
        if (i < s.Length && (s[i] == '-' || s[i] == '+'))
            i++;
        while (i < s.Length)
        {
            char c = s[i];
            if (c == '(' || c == '[')
            {
                int close = BracketHelper.FindClosingBracket(s, i);
                if (close < 0)
                    return s.Length;
                i = close + 1;
            }
            else if (c == '"' || c == '\'')
                i = LiteralEnd(s, i) + 1;
            else if (IsIdent(c) || c == '.')
                i++;
            else
                break;
        }
        return i;
    }

    /// <summary>
    /// Removes the VB type suffix from numeric literals and the leading zeros Python rejects, for
    /// example "007" to 7, "10L" to 10 and "1.5F" to 1.5. Hex, octal and binary literals only lose
    /// their suffix.
    /// </summary>
    public static void ConvertNumericLiterals(ref string line)
    {
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"' || c == '\'')
            {
                i = LiteralEnd(line, i);
                continue;
            }
            if (IsIdent(c) && !char.IsDigit(c))
            {
                while (i + 1 < line.Length && IsIdent(line[i + 1]))
                    i++;
                continue;
            }
            if (!char.IsDigit(c))
                continue;

            int start = i, end = i;
            bool prefixed = c == '0' && i + 1 < line.Length && "xXoObB".IndexOf(line[i + 1]) > -1;
            if (prefixed)
            {
                end = i + 2;
                while (end < line.Length && Uri.IsHexDigit(line[end]))
                    end++;
            }
            else
            {
                while (end < line.Length && (char.IsDigit(line[end]) || (line[end] == '.' && end + 1 < line.Length && char.IsDigit(line[end + 1]))))
                    end++;
                if (end + 1 < line.Length && (line[end] == 'E' || line[end] == 'e') && (char.IsDigit(line[end + 1]) || ((line[end + 1] == '+' || line[end + 1] == '-') && end + 2 < line.Length && char.IsDigit(line[end + 2]))))
                {
                    end += 2;
                    while (end < line.Length && char.IsDigit(line[end]))
                        end++;
                }
            }

            int suffixEnd = end;
            while (suffixEnd < line.Length && "SILUDFRsiludfr".IndexOf(line[suffixEnd]) > -1)
                suffixEnd++;
            string number = line.Substring(start, end - start);
            if (suffixEnd < line.Length && IsIdent(line[suffixEnd]))
            {
                i = suffixEnd;
                continue;
            }
            if (!prefixed && number.Length > 1 && number[0] == '0' && char.IsDigit(number[1]))
            {
                string trimmed = number.TrimStart('0');
                number = trimmed.Length > 0 && char.IsDigit(trimmed[0]) ? trimmed : "0" + trimmed;
            }
            line = line.Substring(0, start) + number + line.Substring(suffixEnd);
            i = start + number.Length - 1;
        }
    }

    /// <summary>
    /// Drops a Not in front of a single comparison by negating the comparison, so "Not (a Is
    /// Nothing)" becomes "a IsNot Nothing" and "Not x == y" becomes "x != y". Runs after "=" has
    /// become "==" and before Is, IsNot and "&lt;&gt;" are converted.
    /// </summary>
    public static void ConvertNegationOperators(ref string line)
    {
        int index = -1;
        while ((index = Find(line, "Not", index + 1, true, false)) > -1)
        {
            if (App.IsConvertProcessCancelled)
                return;

            int start = index + 3;
            while (start < line.Length && line[start] == ' ')
                start++;
            int end = line.Length;
            int close = start < line.Length && line[start] == '(' ? BracketHelper.FindClosingBracket(line, start) : -1;
            string after = close < 0 ? "" : line.Substring(close + 1).TrimStart();
            bool grouped = close > -1 && (after.Length == 0 || ":),".IndexOf(after[0]) > -1 || StartsWithLogical(after));
            if (grouped)
                end = close + 1;
            else
            {
                for (int i = start, depth = 0; i < line.Length && end == line.Length; i++)
                {
                    char c = line[i];
                    if (c == '"' || c == '\'')
                        i = LiteralEnd(line, i);
                    else if (c == '(' || c == '[')
                        depth++;
                    else if (c == ')' || c == ']')
                    {
                        if (--depth < 0)
                            end = i;
                    }
                    else if (depth == 0 && (c == ',' || c == ':' || (c == ' ' && StartsWithLogical(line.Substring(i + 1)))))
                        end = i;
                }
            }

            string operand = grouped ? line.Substring(start + 1, end - start - 2) : line.Substring(start, end - start);
            int count = 0, at = -1, kind = -1;
            for (int i = 0; i < operand.Length; i++)
            {
                char c = operand[i];
                if (c == '"' || c == '\'')
                    i = LiteralEnd(operand, i);
                else if (c == '(' || c == '[')
                    i = Math.Max(BracketHelper.FindClosingBracket(operand, i), i);
                else if ((kind = ComparisonAt(operand, i)) > -1)
                {
                    count++;
                    at = i;
                    i += Comparisons[kind].Length - 1;
                }
            }
            foreach (string logical in LogicalWords)
                count += Find(operand, logical, 0, true, true) > -1 ? 2 : 0;
            if (count != 1 || at == 0)
                continue;

            kind = ComparisonAt(operand, at);
            string negated = operand.Substring(0, at).TrimEnd() + " " + Negated[kind] + " " + operand.Substring(at + Comparisons[kind].Length).TrimStart();
            line = line.Substring(0, index) + negated + line.Substring(end);
        }
    }

    /// <summary>Index in Comparisons of the comparison operator that starts at i, or -1.</summary>
    private static int ComparisonAt(string s, int i)
    {
        for (int k = 0; k < Comparisons.Length; k++)
        {
            string op = Comparisons[k];
            if (string.CompareOrdinal(s, i, op, 0, op.Length) != 0)
                continue;
            if (char.IsLetter(op[0]) ? (i > 0 && IsIdent(s[i - 1])) || (i + op.Length < s.Length && IsIdent(s[i + op.Length]))
                : op.Length == 1 && ((i + 1 < s.Length && "<>=".IndexOf(s[i + 1]) > -1) || (i > 0 && "<>=".IndexOf(s[i - 1]) > -1)))
                continue;
            return k;
        }
        return -1;
    }

    private static bool StartsWithLogical(string text)
    {
        foreach (string word in new[] { "AndAlso", "OrElse", "And", "Or", "Xor", "Then" })
            if (text.StartsWith(word, StringComparison.Ordinal) && (text.Length == word.Length || !IsIdent(text[word.Length])))
                return true;
        return false;
    }

    /// <summary>
    /// VB logical and bitwise operators to their C-like forms: AndAlso and OrElse give &amp;&amp; and ||,
    /// Not gives ! (~ on an integer), Xor gives ^. And and Or are logical when the line compares or tests something
    /// (a condition header or a line with a comparison), unless an operand is an integer, and
    /// bitwise otherwise.
    /// </summary>
    public static void ConvertLogicalOperators(ref string line)
    {
        string trimmed = line.TrimStart();
        bool logical = trimmed.StartsWith("if ", StringComparison.Ordinal) || trimmed.StartsWith("elif ", StringComparison.Ordinal) || trimmed.StartsWith("while ", StringComparison.Ordinal) || trimmed.StartsWith("#", StringComparison.Ordinal);
        foreach (string test in new[] { "==", "!=", "<", ">", "Is", "IsNot", "TypeOf", "true", "false", "True", "False", "Not", "AndAlso", "OrElse" })
            logical |= Find(line, test, 0, char.IsLetter(test[0]), false) > -1;

        line = ReplaceWords(line, "AndAlso", "&&");
        line = ReplaceWords(line, "OrElse", "||");
        foreach (string op in new[] { "And", "Or" })
        {
            for (int at = Find(line, op, 0, true, false); at > -1; at = Find(line, op, at + 1, true, false))
            {
                bool bitwise = !logical || IsIntegerOperand(StringSearch.ExpressionBefore(line, at, OperatorLevel.RelationalOrHigher)) || IsIntegerOperand(StringSearch.ExpressionAfter(line, at, OperatorLevel.RelationalOrHigher));
                line = line.Substring(0, at) + (op == "And" ? (bitwise ? "&" : "&&") : (bitwise ? "|" : "||")) + line.Substring(at + op.Length);
            }
        }
        line = ReplaceWords(line, "Xor", "^");
        int index = -1;
        while ((index = Find(line, "Not", index + 1, true, false)) > -1)
        {
            int next = index + 3;
            while (next < line.Length && line[next] == ' ')
                next++;
            // Not of an integer is its complement.
            line = line.Substring(0, index) + (IsIntegerOperand(StringSearch.ExpressionAfter(line, index, OperatorLevel.UnaryOps)) ? "~" : "!") + line.Substring(next);
        }
    }

    /// <summary>
    /// An operand that makes And and Or bitwise in a test: an integer literal, or a name declared
    /// as an integer or an enum ("(flags And 4) <> 0", "p And Perm.Write").
    /// </summary>
    private static bool IsIntegerOperand(string operand)
    {
        operand = operand.Trim().Trim('(', ')').Trim();
        if (operand.Length > 0 && operand.All(char.IsDigit))
            return true;
        string type = operand.Length > 0 && operand.All(c => IsIdent(c) || c == '.') ? CodeModel.Instance.TypeNameOf(operand) : "";
        return TypeHelper.IsIntegralType(TypeHelper.GetIntrinsicType(type)) || EnumRegistry.IsEnum(type);
    }

    /// <summary>
    /// Integer division and Mod: "a \ b" becomes "a // b" and "a Mod b" becomes math.fmod(a, b),
    /// which keeps the sign of the dividend as VB's Mod does.
    /// </summary>
    public static void ConvertArithmeticOperators(ref string line)
    {
        if (line.IndexOf('\\') > 0)
            ConvertIntegerDivision(ref line);
        if (Find(line, " Mod ", 0, false, false) > -1)
            ConvertModOperator(ref line);

        int index;
        while ((index = Find(line, " % ", 0, false, false)) > -1)
        {
            if (App.IsConvertProcessCancelled)
                return;
            int start = OperandStart(line, index - 1);
            int end = OperandEnd(line, index + 3);
            line = line.Substring(0, start) + "math.fmod(" + line.Substring(start, index - start).Trim() + ", " + line.Substring(index + 3, end - index - 3).Trim() + ")" + line.Substring(end);
        }
    }

    /// <summary>
    /// VB's / always divides as floating point, so a divisor that is not a numeric literal is made
    /// a float: "a / b" becomes "a / float(b)". In a declaration only the initializer is looked at.
    /// </summary>
    public static void ConvertDivision(ref string line, bool isDeclaration)
    {
        int index = isDeclaration ? Math.Max(Find(line, "=", 0, false, true), -1) : -1;
        while ((index = Find(line, "/", index + 1, false, false)) > -1)
        {
            if (index + 1 < line.Length && (line[index + 1] == '/' || line[index + 1] == '='))
            {
                index++;
                continue;
            }
            int end = OperandEnd(line, index + 1);
            string divisor = line.Substring(index + 1, end - index - 1).Trim();
            if (divisor.Length == 0 || Numbers.IsNumeric(divisor) || divisor.StartsWith("float(", StringComparison.Ordinal))
                continue;
            bool grouped = divisor[0] == '(' && BracketHelper.FindClosingBracket(divisor, 0) == divisor.Length - 1;
            line = line.Substring(0, index) + "/ float" + (grouped ? divisor : "(" + divisor + ")") + line.Substring(end);
        }
    }

    /// <summary>Compound assignments Python spells differently: "&amp;=" and "\=".</summary>
    public static void ConvertAssignmentOperators(ref string line)
    {
        int index = Find(line, "&=", 0, false, true);
        if (index > -1)
            line = line.Substring(0, index) + "+=" + line.Substring(index + 2);
        index = Find(line, "\\=", 0, false, true);
        if (index > -1)
            line = line.Substring(0, index) + OutputCleanup.IntegerDivision + "=" + line.Substring(index + 2);
    }

    /// <summary>
    /// A comparison with Nothing on a string compares with "" (VB treats both alike); every other
    /// Nothing becomes null, which the final pass turns into None.
    /// </summary>
    public static void ConvertNothingChecks(ref string line)
    {
        if (Find(line, "Nothing", 0, true, false) < 0)
            return;
        ConvertNothingInStringComparisons(ref line);
        line = ReplaceWords(line, "Nothing", "null");
    }

    /// <summary>Under Option Compare Text, comparisons with a string literal ignore case.</summary>
    public static void ConvertStringComparisons(ref string line)
    {
        foreach (string op in new[] { " == ", " != ", " <= ", " >= ", " < ", " > " })
        {
            int index = -1;
            while ((index = Find(line, op, index + 1, false, false)) > -1)
            {
                int start = OperandStart(line, index - 1);
                int end = OperandEnd(line, index + op.Length);
                string left = line.Substring(start, index - start).Trim();
                string right = line.Substring(index + op.Length, end - index - op.Length).Trim();
                if (left.Length == 0 || right.Length == 0 || (left[0] != '"' && right[0] != '"') || left.EndsWith(".casefold()") || right.EndsWith(".casefold()"))
                    continue;
                string replacement = CaseFold(left) + op + CaseFold(right);
                line = line.Substring(0, start) + replacement + line.Substring(end);
                index = start + replacement.Length - 1;
            }
        }
    }

    private static string CaseFold(string operand) => operand.EndsWith(".casefold()") ? operand : operand + ".casefold()";

    /// <summary>
    /// Array element access in Python form: "a(1, 2)" on a variable the registry knows as an array
    /// (also "a.arg_value", a ByRef array parameter's value) becomes "a[1][2]", an index written "a[1, 2]" becomes "a[1][2]", and a further "(2)" after
    /// an index, as in jagged "a[1](2)", or after a call, as in "s.split(\",\")(0)", becomes "[2]".
    /// </summary>
    public static void ConvertArrayAccess(ref string line)
    {
        for (int close = line.IndexOf(")("); close > -1; close = line.IndexOf(")(", close + 1))
        {
            int open = ModelLexer.MatchOpen(line, close), next = BracketHelper.FindClosingBracket(line, close + 1);
            if (open > 0 && IsIdent(line[open - 1]) && next > close + 2 && line.Substring(close + 2, next - close - 2).Trim().Length > 0 && Find(line, ")(", close, false, false) == close)
                line = line.Substring(0, close + 1) + "[" + line.Substring(close + 2, next - close - 2) + "]" + line.Substring(next + 1);
        }
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"' || c == '\'')
                i = LiteralEnd(line, i);
            if (c == '"' || c == '\'' || !(char.IsLetter(c) || c == '_') || (i > 0 && (IsIdent(line[i - 1]) || line[i - 1] == '.')))
                continue;
            int end = i;
            while (end < line.Length && (IsIdent(line[end]) || (line[end] == '.' && end + 1 < line.Length && IsIdent(line[end + 1]))))
                end++;
            int close = end < line.Length && line[end] == '(' ? BracketHelper.FindClosingBracket(line, end) : -1;
            if (close > end && Session.Variables.IsArray(line.Substring(i, end - i)))
                line = line.Substring(0, end) + "[" + line.Substring(end + 1, close - end - 1) + "]" + line.Substring(close + 1);
            i = end - 1;
        }

        for (int open = line.IndexOf('['); open > -1 && open < line.Length; open = line.IndexOf('[', open + 1))
        {
            if (App.IsConvertProcessCancelled)
                return;
            if (open == 0 || !(IsIdent(line[open - 1]) || line[open - 1] == ']' || line[open - 1] == ')') || Find(line, "[", open, false, false) != open
                || Array.IndexOf(TypeHintGenerics, line.Substring(OperandStart(line, open - 1), open - OperandStart(line, open - 1))) > -1)
                continue;
            int close = BracketHelper.FindClosingBracket(line, open);
            if (close < 0)
                return;
            string[] indexes = StringHelper.SplitOutsideBrackets(line.Substring(open + 1, close - open - 1), ',', false);
            if (indexes.Length > 1)
            {
                string nested = "";
                foreach (string item in indexes)
                    nested += "[" + item.Trim() + "]";
                line = line.Substring(0, open) + nested + line.Substring(close + 1);
                close = open + nested.Length - 1;
            }
            while (close + 1 < line.Length && line[close + 1] == '(')
            {
                int next = BracketHelper.FindClosingBracket(line, close + 1);
                if (next < 0 || line.Substring(close + 2, next - close - 2).Trim().Length == 0)
                    break;
                line = line.Substring(0, close + 1) + "[" + line.Substring(close + 2, next - close - 2) + "]" + line.Substring(next + 1);
                close = next;
            }
        }
    }

    /// <summary>
    /// Argument forms Python writes differently: a named argument "name := value" that the member
    /// conversion left becomes the keyword argument "name=value", and "AddressOf m" passes m itself.
    /// </summary>
    public static void ConvertMethodCalls(ref string line)
    {
        int index;
        while ((index = Find(line, ":=", 0, false, false)) > -1)
            line = line.Substring(0, index).TrimEnd() + "=" + line.Substring(index + 2).TrimStart();
        line = ReplaceWords(line, "AddressOf ", "");
    }

    /// <summary>
    /// CType, DirectCast, the C* conversion functions and System.Convert calls. A C* function whose
    /// type has no Python conversion (CChar, CObj, CDate) keeps only its argument, as CType and
    /// DirectCast do for such a type.
    /// </summary>
    public static void ConvertCasts(ref string line)
    {
        ConvertCType(ref line);
        ConvertDirectCast(ref line);
        ConvertExplicitCastExpressions(ref line);
        ConvertNonExplicitCastMethods(ref line);
        foreach (string function in CastFunctionNames)
            if (CastConverter.CastFor(function).Length == 0)
                ConversionFunctionCalls.ReplaceCallsByArgument(ref line, function, 1, true);
    }

    /// <summary>
    /// VB doubles a quote inside a string literal; Python escapes it: """a"" b" becomes "\"a\" b".
    /// Backslashes were doubled by the cleanup pass. Already escaped quotes are left alone, so the
    /// step can run twice. A single-quoted Python literal, such as ControlChars.Quote's '"', is kept.
    /// </summary>
    public static void ConvertStringLiterals(ref string line)
    {
        if (line.IndexOf('"') < 0)
            return;
        StringBuilder result = new StringBuilder(line.Length + 8);
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == '\'')
            {
                int end = ModelLexer.SkipLiteral(line, i);
                result.Append(line, i, end - i);
                i = end - 1;
                continue;
            }
            result.Append(line[i]);
            if (line[i] != '"')
                continue;
            for (i++; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '\\' && i + 1 < line.Length)
                {
                    result.Append(c).Append(line[++i]);
                }
                else if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    result.Append("\\\"");
                    i++;
                }
                else
                {
                    result.Append(c);
                    if (c == '"')
                        break;
                }
            }
        }
        line = result.ToString();
    }

    /// <summary>
    /// Removes parentheses that add nothing: around the whole value after "=" and around a single
    /// name or number that is not a call argument, for example "X = (1 + (8))" gives "X = 1 + 8".
    /// </summary>
    public static void RemoveExcessParentheses(ref string line)
    {
        int equal = Find(line, "=", 0, false, true);
        int valueStart = equal + 1;
        while (valueStart < line.Length && line[valueStart] == ' ')
            valueStart++;
        while (valueStart < line.Length && line[valueStart] == '(' && BracketHelper.FindClosingBracket(line, valueStart) == line.TrimEnd().Length - 1)
            line = line.Substring(0, valueStart) + line.Substring(valueStart + 1, line.TrimEnd().Length - valueStart - 2).Trim();

        for (int open = line.IndexOf('('); open > -1; open = line.IndexOf('(', open + 1))
        {
            int close = BracketHelper.FindClosingBracket(line, open);
            if (close < 0 || (open > 0 && (IsIdent(line[open - 1]) || line[open - 1] == ')' || line[open - 1] == ']')))
                continue;
            string inner = line.Substring(open + 1, close - open - 1).Trim();
            bool single = inner.Length > 0;
            foreach (char c in inner)
                single &= IsIdent(c) || c == '.';
            if (single)
                line = line.Substring(0, open) + inner + line.Substring(close + 1);
        }
    }
}
