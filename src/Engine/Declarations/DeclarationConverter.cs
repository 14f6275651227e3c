global using DeclarationConverter = HelperClassesVBToPython;
global using BraceContext = MethodState;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The declaration converter under the names the main pass (DeclarationConverter, through a using
/// alias) calls it by; each forwards to its implementation in HelperClassesVBToPython.cs.
/// </summary>
static partial class HelperClassesVBToPython
{
    public static void ConvertApiDeclaration(ref string line, out bool converted, out bool newerStyle) => RemoveAttributes(ref line, out converted, out newerStyle);
    public static void ConvertArrayInitializers(ref string line, StringBuilder output, PythonConversion.ConversionData data, bool isFragment) => ConvertObjectCreations(ref line, output, data, isFragment);
    public static void ConvertArrayLiterals(ref string line, bool topLevel, MethodState method) => ConvertBracesToLists(ref line, topLevel, method);
    public static void ConvertCatch(ref string line, PythonConversion.ConversionData data)
    {
        ConvertCatchStatement(ref line, data);
        ExpressionConverter.ConvertExceptType(ref line);
    }

    public static void ConvertClassHeaderLine(LineKind kind, ref string line, out bool isAbstractOrModule) => ConvertClassHeader(kind, ref line, out isAbstractOrModule);
    public static void ConvertCollectionInitializers(ref string line, StringBuilder precedingStatements) => ConvertTryCastExpressions(ref line, precedingStatements);
    public static void ConvertConditions(ref string line) => ConvertConditionExpression(ref line);
    public static void ConvertInterfaceHeaderLine(ref string line) => ConvertInterfaceHeader(ref line);
    public static void ConvertIsOperators(ref string line) => ConvertTypeOfExpressions(ref line);
    public static void ConvertLocalVariable(ref string line, PythonConversion.ConversionData data, out string variableName, out string arrayBrackets, List<string> lines, int lineIndex) => ConvertLocalDeclaration(ref line, data, out variableName, out arrayBrackets, lines, lineIndex);
    public static void ConvertObjectCreation(ref string line) => SeparateConvertsFromParameters(ref line);
    public static void ConvertQualifiedNames(ref string line) => ConvertStaticHelperMethodCalls(ref line);
    public static void ConvertRefArguments(ref string line, List<string> refParameters) => AppendRefArgValueFields(ref line, refParameters);
    public static void ConvertStructureHeaderLine(ref string line) => ConvertStructureHeader(ref line);
    public static void ConvertTypeConversions(ref string line) => ConvertTryParseCalls(ref line);
    public static void ConvertUsing(ref string line) => ConvertUsingBlock(ref line);
    public static void FinalizeLine(ref string line) => ConvertFinalizeCalls(ref line);
    public static void ParseImports(ref string line, out bool vbNamespaceImported, out string importTarget, out string importAlias, out bool allImportsRemoved) => UpdateImports(ref line, out vbNamespaceImported, out importTarget, out importAlias, out allImportsRemoved);
    /// <summary>
    /// Takes off the leading access modifiers only (Public, Private, Friend, Protected); the other
    /// modifiers stay for the callers that read them afterwards (ReadOnly, Shared, Shadows).
    /// </summary>
    public static void RemoveAccessModifiers(ref string line) => line = System.Text.RegularExpressions.Regex.Replace(line, @"^(\s*)(?:(?:Public|Private|Friend|Protected)\s+)+", "$1", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    public static string ConvertParameters(string parameters, out bool hasOptional, bool recordParameters, List<string> refParameters, PythonConversion.ConversionData data) => ConvertParameterList(parameters, out hasOptional, recordParameters, refParameters, data);

    /// <summary>
    /// Puts angle-bracket type arguments back in VB form, "List&lt;T&gt;" as "List(Of T)", so the
    /// type-argument extraction finds them.
    /// </summary>
    public static void ConvertAngleBracketsToOf(ref string text)
    {
        for (int open = text.IndexOf('<'); open > 0; open = text.IndexOf('<', open + 1))
        {
            int close = Helpers.IsIdentifierChar(text[open - 1]) ? Helpers.findClosingAngleBracket(text, open) : -1;
            if (close > -1)
                text = text.Substring(0, open) + "(Of " + text.Substring(open + 1, close - open - 1).Trim() + ")" + text.Substring(close + 1);
        }
    }

    private static readonly string[] StringFunctionNames = { "LCase", "UCase", "Left", "Right", "Mid", "Replace", "InStr", "InStrRev", "Trim", "LTrim", "RTrim", "StrReverse", "Len" };

    /// <summary>
    /// Rewrites the VB string functions as Python string methods and slices, for example Mid(y, 3, 2)
    /// becomes y[2:4] and InStr(y, z) becomes y.find(z) + 1. VB positions start at 1. The call
    /// that starts last is always taken first, so nested calls are turned inside out:
    /// Left(Right(y, 3), 2) gives y[len(y) - 3:][0:2].
    /// </summary>
    public static void ConvertStringFunctions(ref string line)
    {
        while (true)
        {
            int callStart = -1, openParen = -1;
            string name = "";
            foreach (string function in StringFunctionNames)
            {
                for (int index = StringSearch.IndexOfOutsideLiterals(line, function, 0, false, true); index > -1; index = StringSearch.IndexOfOutsideLiterals(line, function, index + 1, false, true))
                {
                    int paren = index + function.Length;
                    while (paren < line.Length && line[paren] == ' ')
                        paren++;
                    // A def of that name, or a method of the code that has it, is not the function.
                    if (index > callStart && paren < line.Length && line[paren] == '(' && (index == 0 || !StringSearch.IsWordChar(line[index - 1]) && App.GetLastNonSpaceChar(line, index - 1) != '.')
                        && ModelLexer.WordBefore(line, index) != "def" && !CodeModel.Instance.IsMethod(function))
                    {
                        callStart = index;
                        openParen = paren;
                        name = function;
                    }
                }
            }
            int closeParen = callStart > -1 ? Helpers.findClosingParen(line, openParen) : -1;
            if (closeParen == -1 || App.Cancelled)
                return;

            string[] args = App.SplitToArray(line.Substring(openParen + 1, closeParen - openParen - 1), ',', false);
            for (int i = 0; i < args.Length; i++)
                args[i] = args[i].Trim();
            string text = args.Length > 0 ? ExpressionHelpers.Operand(args[args.Length > 2 && name == "InStr" ? 1 : 0]) : "";
            string result;
            switch (name + args.Length)
            {
                case "LCase1": result = text + ".casefold()"; break;
                case "UCase1": result = text + ".upper()"; break;
                case "Trim1": result = text + ".strip()"; break;
                case "LTrim1": result = text + ".lstrip()"; break;
                case "RTrim1": result = text + ".rstrip()"; break;
                case "StrReverse1": result = text + "[::-1]"; break;
                case "Len1": result = "len(" + args[0] + ")"; break;
                case "Left2": result = text + "[0:" + args[1] + "]"; break;
                case "Right2": result = text + "[len(" + args[0] + ") - " + ExpressionHelpers.Operand(args[1]) + ":]"; break;
                case "Mid2": result = text + "[" + Offset(args[1], -1) + ":]"; break;
                case "Mid3":
                    string start = Offset(args[1], -1);
                    result = text + "[" + start + ":" + (int.TryParse(start, out int from) && int.TryParse(args[2], out int count) ? (from + count).ToString() : start + " + " + ExpressionHelpers.Operand(args[2])) + "]";
                    break;
                case "Replace3": result = text + ".replace(" + args[1] + ", " + args[2] + ")"; break;
                case "InStr2": result = text + ".find(" + args[1] + ") + 1"; break;
                case "InStr3": result = text + ".find(" + args[2] + ", " + Offset(args[0], -1) + ") + 1"; break;
                case "InStrRev2": result = text + ".rfind(" + args[1] + ") + 1"; break;
                default: result = ""; break;
            }
            // A call with an argument count that has no Python form is left as written; the search
            // then goes on with the calls before it.
            if (result.Length == 0)
            {
                string before = line.Substring(0, callStart);
                string rest = line.Substring(callStart);
                ConvertStringFunctions(ref before);
                line = before + rest;
                return;
            }
            // A sum next to a stronger operator keeps its meaning only inside parentheses.
            char previous = callStart > 0 ? App.GetLastNonSpaceChar(line, callStart - 1) : ' ';
            char next = App.GetCharAtIndex(line, closeParen + 1);
            if (result.EndsWith(" + 1") && ("*/%-".IndexOf(previous) > -1 || "*/%.[(".IndexOf(next) > -1))
                result = "(" + result + ")";
            line = StringUtils.ReplaceRange(line, callStart, closeParen + 1 - callStart, result);
        }
    }

    /// <summary>
    /// Adds delta to a position: an integer literal is computed ("3" and -1 give "2"), any other
    /// value gets the sum written out ("n - 1").
    /// </summary>
    private static string Offset(string value, int delta)
    {
        if (int.TryParse(value, out int number))
            return (number + delta).ToString();
        return delta == 0 ? value : ExpressionHelpers.Operand(value) + (delta > 0 ? " + " : " - ") + Math.Abs(delta);
    }
}
