using System;
using System.Collections.Generic;

/// <summary>
/// Operands and conditionals of a value. A token is a word or a run of operator characters.
/// </summary>
internal static partial class ExpressionHelper
{
    private const string OperatorChars = "=<>!+-*/\\^&%|~";
    private static readonly HashSet<string> Comparisons = new HashSet<string> { "==", "!=", "<>", "<", ">", "<=", ">=", "Is", "IsNot", "is" };

    public static bool NeedsParentheses(string expression) => OperandFinder.NeedsParentheses(expression);

    /// <summary>
    /// Nothing, as VB writes it or as the cleanup pass leaves it ("null").
    /// </summary>
    public static bool IsNothing(string expression) => expression.Trim() == Keywords.Nothing || expression.Trim() == BaseConverter.NOTHING;

    /// <summary>
    /// Splits "condition ? whenTrue : whenFalse" at its first '?' outside brackets and literals and
    /// the ':' that pairs with it. Each branch is given trimmed, with the index where it starts;
    /// whenTrue comes first in the text.
    /// </summary>
    public static bool TrySplitConditional(string text, out int trueIndex, out string whenTrue, out int falseIndex, out string whenFalse)
    {
        trueIndex = falseIndex = -1;
        whenTrue = whenFalse = "";
        bool[] literal = StringSearch.LiteralMask(text);
        for (int pos = 0, depth = 0, question = -1, open = 0; pos < text.Length; pos++)
        {
            char c = text[pos];
            if (literal[pos])
                continue;
            if ("([{".IndexOf(c) > -1)
                depth++;
            else if (")]}".IndexOf(c) > -1)
                depth--;
            else if (depth == 0 && c == '?' && StringSearch.CharAt(text, pos + 1) != '.' && open++ == 0)
                question = pos;
            else if (depth == 0 && c == ':' && open > 0 && --open == 0)
            {
                whenTrue = text.Substring(question + 1, pos - question - 1).Trim();
                whenFalse = text.Substring(pos + 1).Trim();
                trueIndex = text.IndexOf(whenTrue, question + 1, StringComparison.Ordinal);
                falseIndex = text.IndexOf(whenFalse, pos + 1, StringComparison.Ordinal);
                return whenTrue.Length > 0 && whenFalse.Length > 0;
            }
        }
        return false;
    }

    /// <summary>
    /// The token that starts at index, after spaces; isComparison tells a comparison operator from
    /// others, such as the assignment "=".
    /// </summary>
    public static string GetNextWord(string text, int index, out bool isComparison)
    {
        int start = index;
        while (start < text.Length && char.IsWhiteSpace(text[start]))
            start++;
        int end = start;
        while (end < text.Length && SameToken(text, start, end))
            end++;
        string word = text.Substring(start, end - start);
        isComparison = Comparisons.Contains(word);
        return word;
    }

    /// <summary>
    /// The token that ends before index, before any spaces there.
    /// </summary>
    public static string GetPreviousWord(string text, int index)
    {
        int end = Math.Min(index, text.Length) - 1;
        while (end >= 0 && char.IsWhiteSpace(text[end]))
            end--;
        int start = end;
        while (start >= 0 && SameToken(text, end, start))
            start--;
        return text.Substring(start + 1, end - start);
    }

    private static bool SameToken(string text, int first, int pos) => StringSearch.IsWordChar(text[pos]) ? StringSearch.IsWordChar(text[first]) : OperatorChars.IndexOf(text[pos]) > -1 && !StringSearch.IsWordChar(text[first]);

    /// <summary>
    /// The operand after the token that ends at index.
    /// </summary>
    public static string GetExpressionToRight(string text, int index, ExpressionBoundary level) => StringSearch.ExpressionAfter(text, index + 1 - GetPreviousWord(text, index + 1).Length, level);

    /// <summary>
    /// The operand before the token that starts at index.
    /// </summary>
    public static string GetExpressionToLeft(string text, int index, ExpressionBoundary level) => StringSearch.ExpressionBefore(text, index, level);
}
