using System;
using System.Collections.Generic;

/// <summary>
/// The token walk the code model rewrites lines with: identifiers outside string literals, the
/// brackets around argument lists and the expression in front of a '.'.
/// </summary>
internal static class ModelLexer
{
    public static bool IsStart(char c) => char.IsLetter(c) || c == '_';

    public static bool IsPart(char c) => char.IsLetterOrDigit(c) || c == '_';

    /// <summary>
    /// Returns the index just past the literal that starts at i. A doubled quote (VB) and a
    /// backslash escape (a single-quoted literal, or any literal while the passes run on text
    /// whose backslashes are doubled) both stay inside the literal.
    /// </summary>
    public static int SkipLiteral(string s, int i)
    {
        char quote = s[i];
        for (i++; i < s.Length; i++)
        {
            if (s[i] == '\\' && (quote == '\'' || StringSearch.BackslashEscapes))
                i++;
            else if (s[i] == quote)
            {
                if (i + 1 < s.Length && s[i + 1] == quote)
                    i++;
                else
                    return i + 1;
            }
        }
        return s.Length;
    }

    /// <summary>
    /// Finds the next identifier at or after i. On success start is its first character and i is
    /// just past it.
    /// </summary>
    public static bool NextIdentifier(string s, ref int i, out int start)
    {
        for (; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '"' || c == '\'')
                i = SkipLiteral(s, i) - 1;
            else if (IsStart(c) && (i == 0 || !IsPart(s[i - 1])))
            {
                start = i;
                while (i < s.Length && IsPart(s[i]))
                    i++;
                return true;
            }
        }
        start = -1;
        return false;
    }

    public static int MatchClose(string s, int open)
    {
        int depth = 0;
        for (int i = open; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '"' || c == '\'')
                i = SkipLiteral(s, i) - 1;
            else if (c == '(' || c == '[' || c == '{')
                depth++;
            else if ((c == ')' || c == ']' || c == '}') && --depth == 0)
                return i;
        }
        return -1;
    }

    public static int MatchOpen(string s, int close)
    {
        Stack<int> opens = new Stack<int>();
        for (int i = 0; i < close; i++)
        {
            char c = s[i];
            if (c == '"' || c == '\'')
                i = SkipLiteral(s, i) - 1;
            else if (c == '(' || c == '[' || c == '{')
                opens.Push(i);
            else if ((c == ')' || c == ']' || c == '}') && opens.Count > 0)
                opens.Pop();
        }
        return opens.Count > 0 ? opens.Peek() : -1;
    }

    /// <summary>
    /// Splits at separators outside literals and brackets. Empty parts are kept, so "(,)" gives
    /// two empty arguments.
    /// </summary>
    public static List<string> SplitTopLevel(string s, char separator)
    {
        List<string> parts = new List<string>();
        int depth = 0, from = 0;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '"' || c == '\'')
                i = SkipLiteral(s, i) - 1;
            else if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
                depth--;
            else if (c == separator && depth == 0)
            {
                parts.Add(s.Substring(from, i - from));
                from = i + 1;
            }
        }
        parts.Add(s.Substring(from));
        return parts;
    }

    public static int PrevNonSpace(string s, int i)
    {
        for (i--; i >= 0; i--)
        {
            if (!char.IsWhiteSpace(s[i]))
                return i;
        }
        return -1;
    }

    public static int NextNonSpace(string s, int i)
    {
        for (; i < s.Length; i++)
        {
            if (!char.IsWhiteSpace(s[i]))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The identifier that ends just before i, skipping spaces, or "".
    /// </summary>
    public static string WordBefore(string s, int i)
    {
        int end = PrevNonSpace(s, i);
        int start = end;
        while (start >= 0 && IsPart(s[start]))
            start--;
        return end < 0 ? "" : s.Substring(start + 1, end - start);
    }

    /// <summary>
    /// The start of the expression in front of the '.' at dot, for example 0 for "a.b(1).c" when
    /// dot is the last '.'.
    /// </summary>
    public static int QualifierStart(string s, int dot)
    {
        int i = dot;
        while (true)
        {
            int j = PrevNonSpace(s, i);
            if (j < 0)
                return i;
            if (s[j] == ')' || s[j] == ']')
            {
                int open = MatchOpen(s, j);
                if (open < 0)
                    return i;
                i = open;
                j = PrevNonSpace(s, i);
                if (j < 0 || !IsPart(s[j]))
                    return i;
            }
            if (!IsPart(s[j]))
                return i;
            while (j >= 0 && IsPart(s[j]))
                j--;
            i = j + 1;
            int k = PrevNonSpace(s, i);
            if (k < 0 || s[k] != '.' || (k > 0 && s[k - 1] == '.'))
                return i;
            i = k;
        }
    }

    /// <summary>
    /// The index of the top-level assignment operator, or -1. op receives the operator in front of
    /// '=' for a compound assignment ("+" for "+="), or "" for a plain one. Comparisons (==, &lt;=,
    /// &gt;=, &lt;&gt;, !=) and named arguments (:=) are not assignments.
    /// </summary>
    public static int AssignmentIndex(string s, out string op)
    {
        op = "";
        int depth = 0;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '"' || c == '\'')
                i = SkipLiteral(s, i) - 1;
            else if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
                depth--;
            else if (c == '=' && depth == 0)
            {
                char before = i > 0 ? s[i - 1] : ' ';
                if ((i + 1 < s.Length && (s[i + 1] == '=' || s[i + 1] == '>')) || before == '=' || before == '!' || before == ':')
                    return -1;
                if (before == '<' || before == '>')
                {
                    if (i < 2 || s[i - 2] != before)
                        return -1;
                    op = new string(before, 2);
                    return i - 2;
                }
                if ("+-*/\\^&".IndexOf(before) > -1)
                {
                    op = before.ToString();
                    return i - 1;
                }
                return i;
            }
        }
        return -1;
    }

    public static bool StartsWithWord(string s, string word) => s.StartsWith(word, StringComparison.OrdinalIgnoreCase) && (s.Length == word.Length || !IsPart(s[word.Length]));
}
