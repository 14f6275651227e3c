/*
 * Rewrites Python text produced by the converter and tidies the output folder after conversion.
 * PostProcessCleanUp deletes generated helper files and "*_main.py" stubs, picking them by the App
 * source-language flags. The header methods prepend TypeVar declarations and a typing import line
 * to the output builder; AppendGenericTypeVars must run before AppendTypeHintsImports because it
 * sets AddTypeVar, and because both insert at position 0 the imports end up above the TypeVar
 * lines. The remaining methods rewrite one statement in place through a ref string, such as
 * operators, null/this comparisons, division, remainder, chained comparisons and ternaries.
 * TestAndAddPass and TranslateMultipleDimensionInitialisation work on line lists and array sizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal static class PythonPostProcessing
{
    /// <summary>
    /// Marker that UpdateVBFunctions swaps for the real "print" call.
    /// </summary>
    public const string PythonPrintPlaceholder = "python_print";

    public const string Underscore = "_";

    public const string StaticInitializerSuffix = "_static_initializer";

    /// <summary>
    /// Characters that, when they sit directly before a null/this term, make ConvertNullThisCompare
    /// leave the comparison alone; the set includes binary symbols such as '*', '/', '&lt;' and
    /// '&gt;', not only unary ones.
    /// </summary>
    private static readonly HashSet<char> UnaryOperators = new HashSet<char> { '+', '-', '!', '~', '*', '/', '%', '<', '>' };

    /// <summary>
    /// RelationalOperatorChaining processes every "==" in the code before it looks at any "!=".
    /// </summary>
    private static readonly List<string> RelationalOperatorsWithEquals = new List<string> { "==", "!=" };

    #region PostProcessCleanUp

    /// <summary>
    /// Returns without deleting anything unless one of the three source flags is set; C++ is tested
    /// first, so it wins if several flags are set at once.
    /// </summary>
    public static void PostProcessCleanUp(string savePath)
    {
        List<string> helperFilesForDeletion;

        if (App.CppSource)
        {
            helperFilesForDeletion = new List<string>
            {
                "Arrays.py",
                "RefObject.py",
            };
        }

        else if (App.CSharpSource)
        {
            helperFilesForDeletion = new List<string>
            {
                "RefObject.py",
                "OutObject.py",
                "TryParseHelper.py",
                "Disposable.py",
            };
        }

        else if (App.JavaSource)
        {
            helperFilesForDeletion = new List<string>
            {
                "Arrays.py",
                "Closeable.py",
            };
        }

        else
        {
            return;
        }

        // Only C# and Java output gets its generated "*_main.py" entry files removed, and only
        // when they contain a Python main guard.
        if (App.CSharpSource || App.JavaSource)
        {
            var pyFilePaths = new List<string>();
            // The paths found for the pattern are collected into pyFilePaths.
            IOUtilities.EnumerateDirectories(savePath, "*_main.py", pyFilePaths);
            foreach (var path in pyFilePaths)
            {
                // Any path containing "tangible_" is kept, whatever its content.
                if (path.Contains("tangible_"))
                {
                    continue;
                }

                IOUtilities.ReadAllText(path, out string pyContent);
                // Ordinal search; one occurrence anywhere in the file is enough to delete it.
                int initDefLastIndex = pyContent.LastIndexOf("if __name__ == ", StringComparison.Ordinal);

                if (initDefLastIndex > -1)
                {
                    File.Delete(path);
                }
            }
        }

        foreach (string pyFileName in helperFilesForDeletion)
        {
            string pyFilePath = savePath + Path.DirectorySeparatorChar + pyFileName;
            if (File.Exists(pyFilePath))
            {
                IOUtilities.ReadAllText(pyFilePath, out string pyContent);
                // A helper is deleted only if it still carries this notice text, so a user file
                // that happens to share a helper's name is kept.
                int copyrightLastIndex = pyContent.LastIndexOf(" can be used by anyone provided that the copyright notice remains intact.", StringComparison.Ordinal);

                if (copyrightLastIndex > -1)
                {
                    File.Delete(pyFilePath);
                }
            }
        }
    }
    #endregion

    #region OutputHeaderHandling

    /// <summary>
    /// Merges the singleton's import list into the caller's set when type hints are enabled; the
    /// HashSet drops duplicates, and a null list adds nothing.
    /// </summary>
    public static void AddSolutionImports(HashSet<string> baseClassImports)
    {
        if (Options.Default.AddTypeHints && ProcessingData.Instance.OriginalSolutionImports != null)
        {
            foreach (var import in ProcessingData.Instance.OriginalSolutionImports)
            {
                baseClassImports.Add(import);
            }
        }
    }

    /// <summary>
    /// Same merge as AddSolutionImports, but from a list passed in rather than from
    /// ProcessingData.Instance.
    /// </summary>
    public static void AddOriginalSolutionImports(HashSet<string> baseClassImports, List<string> originalSolutionImports)
    {
        if (Options.Default.AddTypeHints && originalSolutionImports != null)
        {
            foreach (var import in originalSolutionImports)
            {
                baseClassImports.Add(import);
            }
        }
    }

    /// <summary>
    /// Each declaration is inserted at position 0, so they come out in reverse order:
    /// CustomTypeVars {T, U} yields "U = TypeVar("U")", then "T = TypeVar("T")", then a blank line,
    /// all ahead of the existing code.
    /// </summary>
    public static void AppendGenericTypeVars(PythonConverter.ConversionState typeHintFlags, StringBuilder postProcessedCode)
    {
        if (Options.Default.AddTypeHints)
        {
            if (typeHintFlags.CustomTypeVars.Count > 0)
            {
                // The blank line goes in first so that, after the later inserts at position 0, it
                // sits below every TypeVar line.
                postProcessedCode.Insert(0, "\r\n");
                foreach (var typeVarType in typeHintFlags.CustomTypeVars)
                {
                    postProcessedCode.Insert(0, typeVarType + " = TypeVar(\"" + typeVarType + "\")\r\n");
                }

                // Sets the flag so that AppendTypeHintsImports, if called afterwards, lists
                // TypeVar in its import line.
                typeHintFlags.AddTypeVar = true;
            }
        }
    }

    public static void AppendTypeHintsImports(PythonConverter.ConversionState typeHintFlags, StringBuilder postProcessedCode)
    {
        if (Options.Default.AddTypeHints)
        {
            // Nothing is written when no flag is set, so files without hints get no typing import
            // at all.
            if (typeHintFlags.AddClassVar || typeHintFlags.AddDict || typeHintFlags.AddList || typeHintFlags.AddTypeVar || typeHintFlags.AddGeneric || typeHintFlags.AddCallable || typeHintFlags.AddOptional)
            {
                postProcessedCode.Insert(0, "\r\n");
                // The hints are left unevaluated, so they may name their own class, one defined
                // further down, or a .NET type that Python does not have.
                var typeHints = "from __future__ import annotations\r\nfrom typing import ";
                // Names are added in a fixed order, with ", " placed only between them; for
                // example, AddList and AddOptional give "from typing import List, Optional".
                var imports = "";

                if (typeHintFlags.AddClassVar)
                {
                    imports += (imports.Length > 0 ? ", " : "") + "ClassVar";
                }

                if (typeHintFlags.AddDict)
                {
                    imports += (imports.Length > 0 ? ", " : "") + "Dict";
                }

                if (typeHintFlags.AddList)
                {
                    imports += (imports.Length > 0 ? ", " : "") + "List";
                }

                if (typeHintFlags.AddTypeVar)
                {
                    imports += (imports.Length > 0 ? ", " : "") + "TypeVar";
                }

                if (typeHintFlags.AddGeneric)
                {
                    imports += (imports.Length > 0 ? ", " : "") + "Generic";
                }

                if (typeHintFlags.AddCallable)
                {
                    imports += (imports.Length > 0 ? ", " : "") + "Callable";
                }

                if (typeHintFlags.AddOptional)
                {
                    imports += (imports.Length > 0 ? ", " : "") + "Optional";
                }

                // Inserted at position 0, so these two import lines come before anything an
                // earlier call placed at the top.
                postProcessedCode.Insert(0, typeHints + imports + "\r\n");
            }
        }
    }

    #endregion

    #region StepHelpers

    /// <summary>
    /// Returns the relative line marker for the end of the current block, allowing for clauses that close it (else, catch, case).
    /// </summary>
    public static string GetEndOfDefBlockForHelperMethod(string statement, PythonConverter.ConversionState data)
    {
        // Only the innermost open block, the last entry of BlockOffsets, decides the result.
        if (data.BlockOffsets.Count > 0)
        {
            var block = data.BlockOffsets[data.BlockOffsets.Count - 1];
            if (block.BlockType == BlockKind.IfBlock)
            {
                if (StringHelper.StartsWith(statement, 0, Keywords.ElseIfKeyword, true, false, true) || StringHelper.StartsWith(statement, 0, Keywords.ElseKeyword, true, false, true))
                {
                    // An else or elseif continues the same if, so the marker points one line back
                    // and the block end falls before that clause.
                    return StringHelper.LineRelative(data.LineIndex - 1);
                }
            }
            else if (block.BlockType == BlockKind.TryBlock)
            {
                if (StringHelper.StartsWith(statement, 0, Keywords.CatchKeyword, true, false, true) || StringHelper.StartsWith(statement, 0, Keywords.FinallyKeyword, true, false, true))
                {
                    return StringHelper.LineRelative(data.LineIndex - 1);
                }
            }
            else if (block.BlockType == BlockKind.SelectBlock && Options.Default.UsePythonMatch)
            {
                // Counts open blocks that do not end with a colon; with LineIndex 10 and two such
                // blocks, a case line yields LineRelative(11) and any other line yields
                // LineRelative(12).
                var lineOffset = 0;
                for (int n = 0; n < data.BlockOffsets.Count; n++)
                {
                    if (!data.BlockOffsets[n].UsesColonForEndBlock)
                    {
                        lineOffset++;
                    }
                }

                if (StringHelper.StartsWith(statement, 0, Keywords.CaseKeyword, true, false, true))
                {
                    return StringHelper.LineRelative(data.LineIndex + lineOffset - 1);
                }

                return StringHelper.LineRelative(data.LineIndex + lineOffset);
            }
        }

        // Used when there are no open blocks or the statement does not continue the innermost one.
        return StringHelper.LineRelative(data.LineIndex);
    }

    #endregion

    #region PythonCodeCleanup

    #region GeneralCleanup

    #region BracketClean

    /// <summary>
    /// Removes generic type argument lists ("(Of ...)" and "&lt;...&gt;") that are directly followed by a call, member access, closing parenthesis or indexer.
    /// </summary>
    public static void ReducedFalseMultiBracketIndexers(ref string code)
    {
        int index = -1;
        // First pass handles the "(Of ...)" generic form; the removed span runs from the "(" up to
        // and including the matching ")".
        while ((index = StringHelper.IndexOf(code, "(Of ", index + 1, false, true)) > -1)
        {
            var closingIndex = IndexOf.CloseParen(code, index);
            // Requires a character after the closing parenthesis; a generic list at the very end
            // of the code is kept.
            if (closingIndex > -1 && closingIndex < code.Length - 1)
            {
                var c = StringHelper.CharAt(code, closingIndex + 1);
                if (c == '(')
                {
                    // For example, "List(Of Integer)(5)" becomes "List(5)".
                    code = code.Remove(index, 1 + closingIndex - index);
                }
                else if (c == '.' || c == ')' || c == '[')
                {
                    code = code.Remove(index, 1 + closingIndex - index);
                }
            }
        }

        index = -1;
        // Second pass handles the angle-bracket form, for example "Foo<int>(x)" becoming "Foo(x)".
        while ((index = StringHelper.IndexOf(code, '<', index + 1)) > -1)
        {
            var closingIndex = IndexOf.CloseBracket(code, index);
            if (closingIndex > -1 && closingIndex < code.Length - 1)
            {
                var c = StringHelper.CharAt(code, closingIndex + 1);
                if (c == '(')
                {
                    // In C++ source, const_cast<...>(...) and reinterpret_cast<...>(...) keep
                    // their angle brackets.
                    if (!App.CppSource || (!StringHelper.EndsWith(code, index - 1, "const_cast", true, false, true) && !StringHelper.EndsWith(code, index - 1, "reinterpret_cast", true, false, true)))
                    {
                        code = code.Remove(index, 1 + closingIndex - index);
                    }
                }
                else if (c == '.' || c == ')' || c == '[')
                {
                    code = code.Remove(index, 1 + closingIndex - index);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Converts &&, || and ! to 'and', 'or' and 'not'.
    /// </summary>
    public static void LogicalOperators(ref string code)
    {
        // "&&" and "||" become operators padded with spaces, and the next lines collapse the
        // doubled spaces this creates, so "a && b" becomes "a  and  b" and then "a and b".
        code = StringHelper.ReplaceExcept(code, "&&", " and ", true, false, true);
        code = StringHelper.ReplaceExcept(code, "  and", " and", true, false, true);
        code = StringHelper.ReplaceExcept(code, "and  ", "and ", true, false, true);
        code = StringHelper.ReplaceExcept(code, "||", " or ", true, false, true);
        code = StringHelper.ReplaceExcept(code, "  or", " or", true, false, true);
        code = StringHelper.ReplaceExcept(code, "or  ", "or ", true, false, true);
        // Joins "! x" into "!x" so that the operand starts right after the '!'.
        code = StringHelper.ReplaceExcept(code, "! ", "!", true, false, true);

        var index = -1;
        while ((index = StringHelper.IndexOf(code, '!', index + 1)) > -1)
        {
            // "!=" is the comparison, not a negation.
            if (code[index + 1] == '=')
                continue;
            // A '!' directly before '(' is replaced in place, so "!(a)" becomes "not(a)".
            if (code[index + 1] == '(')
            {
                code = Strings.ReplaceCharAt(code, index, "not");
            }
            else
            {
                var operand = StringHelper_Object.FollowsOperator(code, index, OperatorLevel.None);

                if (operand.Length > 0)
                {
                    var operandEnd = index + operand.Length;
                    // When the operand reaches the end of the code, or only a trailing ';' or ':'
                    // follows it, a plain "not " prefix is enough, because nothing after it can
                    // bind more tightly.
                    if (operandEnd == code.Length - 1 || (operandEnd == code.Length - 2 && code[code.Length - 1] == ';') || (operandEnd == code.Length - 2 && code[code.Length - 1] == ':'))
                    {
                        code = Strings.ReplaceCharAt(code, index, "not ");
                    }
                    else if (index > 0 && code[index - 1] == '(' && IndexOf.CloseParen(code, index - 1) == operandEnd + 1)
                    {
                        // The operand is already enclosed by parentheses that close right after
                        // it, so "(!x)" becomes "(not x)" without adding another pair.
                        code = Strings.ReplaceAt(code, index, 1 + operandEnd - index, "not " + operand.Trim());
                    }
                    else
                    {
                        // Otherwise the negation gets its own parentheses so that Python's low
                        // precedence of "not" cannot change the meaning; for example "!a and b"
                        // gives "(not a) and b".
                        code = Strings.ReplaceAt(code, index, 1 + operandEnd - index, "(not " + operand.Trim() + ")");
                    }
                }
            }
        }
    }
    #endregion

    #region PythonSpecificCleanUp

    /// <summary>
    /// Converts '==' and '!=' comparisons against 'null' and 'this' to 'is' and 'is not'.
    /// </summary>
    public static void Null(ref string code)
    {
        // Finds whole-word "null" first, then "this"; ConvertIsComparisons can move index forward
        // past text it inserts, so the next search starts after the rewritten part.
        var index = -1;
        while ((index = StringHelper.IndexOfWord(code, "null", index + 1, true)) > -1)
        {
            if (App.CancelRequested)
            {
                return;
            }

            // end is one past the term; it is passed by ref so both edges stay valid as the text
            // around the term changes.
            var end = index + "null".Length;
            ConvertIsComparisons(ref code, "null", ref index, ref end);
        }

        var thisIndex = -1;
        while ((thisIndex = StringHelper.IndexOfWord(code, "this", thisIndex + 1, true)) > -1)
        {
            if (App.CancelRequested)
            {
                return;
            }

            var end = thisIndex + "this".Length;
            ConvertIsComparisons(ref code, "this", ref thisIndex, ref end);
        }
    }

    /// <summary>
    /// Handles two forms: the operator after the term ("null == x") and the operator before it ("x
    /// == null"). The original code and indices are saved, and the finally block restores them if
    /// changedCode was never set. Returns taken before that point therefore also undo the spaces
    /// inserted around the operator, while returns taken after it keep the edits made so far.
    /// </summary>
    private static void ConvertNullThisCompare(ref string code, string withText, string op, string pyOp, ref int startIndex, ref int endIndex)
    {
        var opLen = op.Length;
        var originalCode = code;
        var changedCode = false;
        var originalStartIndex = startIndex;
        var originalEndIndex = endIndex;

        try
        {
            // The operator follows the term.
            if (endIndex < code.Length && StringHelper.StartsWith(code, endIndex, op, true, true, true))
            {
                var opIndex = Strings.IndexOf(code, op, endIndex);

                // Puts exactly one space on each side of the operator, so the later replacement
                // gives "x is y" rather than "xisy".
                if (code[opIndex - 1] != ' ')
                {
                    code = code.Insert(opIndex, " ");
                    opIndex++;
                }

                if (opIndex < code.Length - opLen && code[opIndex + opLen] != ' ')
                {
                    code = code.Insert(opIndex + opLen, " ");
                }

                var operand = StringHelper_Object.FollowsOperator(code, opIndex + opLen - 1, OperatorLevel.None).Trim();

                // No operand on the far side, so there is nothing to compare; the finally block
                // undoes the spacing.
                if (operand.Length == 0)
                {
                    return;
                }

                // An operand that splits into a type-name prefix with no member name and no suffix
                // is left as a plain comparison.
                if (ExtractedMethodsReceiverAssignmentInfo.MemberAccessExists(operand, out var prefix, out var memberName, out var suffix, false, false) && memberName.Length == 0 && suffix.Length == 0 && ExtractedMethodsReceiverAssignmentInfo.IsTypeName(prefix))
                {
                    return;
                }

                // Skip if the term is preceded by an operator.
                if (startIndex > 0)
                {
                    var check = StringHelper.CharAtOrDefault(code, startIndex - 1);
                    if (UnaryOperators.Contains(check))
                    {
                        return;
                    }
                }

                // If the helper's result for the operand is non-empty and matches the identifier
                // pattern, the comparison is left unchanged.
                var strChanged = StringHelper_Object.PreceedsAndFollowsOperator(operand);

                if (strChanged.Length > 0 && RegExForOther.Instance.RegExIsIdentifierMatch(strChanged))
                {
                    return;
                }

                changedCode = true;

                // An empty pyOp keeps the original operator text.
                if (pyOp.Length > 0)
                {
                    code = Strings.ReplaceAt(code, opIndex, opLen, pyOp);
                }

                // For "!=" mapped to something other than "is not", the negation moves onto the
                // term as "not null" or "not this", and both indices shift by the 4 characters of
                // "not ".
                if (op == "!=" && pyOp != "is not")
                {
                    var newOperand = "not " + withText;
                    var skip = "not ".Length;
                    code = Strings.ReplaceAt(code, startIndex, withText.Length, newOperand);

                    startIndex += skip;
                    endIndex += skip;
                }
            }

            // The operator precedes the term.
            if (StringHelper.EndsWith(code, startIndex - 1, op, true, true, true))
            {
                // The operator is located by searching backwards from the term's start.
                var opIndex = Strings.LastIndexOf(code, op, startIndex);

                // Skip if the term is a member or an index of another object.
                if (endIndex < code.Length)
                {
                    var nextChar = StringHelper.CharAt(code, endIndex);
                    // A term followed by '.' or '[' is the object of a member access or indexer,
                    // as in "x == this.y", so it is not the comparison operand.
                    if (nextChar == '.' || nextChar == '[')
                    {
                        return;
                    }
                }

                // Each inserted space shifts the term right by one, so startIndex and endIndex
                // move with it.
                if (opIndex > 0 && code[opIndex - 1] != ' ')
                {
                    code = code.Insert(opIndex, " ");

                    opIndex++;
                    startIndex++;
                    endIndex++;
                }

                var operand = StringHelper_Object.PrecedesOperator(code, opIndex - 1, OperatorLevel.None).Trim();

                if (ExtractedMethodsReceiverAssignmentInfo.MemberAccessExists(operand, out var prefix, out var memberName, out var suffix, false, false) && memberName.Length == 0 && suffix.Length == 0 && ExtractedMethodsReceiverAssignmentInfo.IsTypeName(prefix))
                {
                    return;
                }

                if (code[opIndex + opLen] != ' ')
                {
                    code = code.Insert(opIndex + opLen, " ");

                    startIndex++;
                    endIndex++;
                }

                changedCode = true;

                if (pyOp.Length > 0)
                {
                    code = Strings.ReplaceAt(code, opIndex, opLen, pyOp);

                    // The shift is the size of the length difference: "==" to "is" is 0, and "!="
                    // to "is not" is 4, so in "x != null" the term moves 4 characters to the
                    // right.
                    var lengthChange = pyOp.Length > opLen ? pyOp.Length - opLen : opLen - pyOp.Length;
                    startIndex += lengthChange;
                    endIndex += lengthChange;
                }

                if (op == "!=")
                {
                    // The identifier check is skipped for null, so "x != null" is always converted
                    // once this point is reached.
                    if (withText != "null")
                    {
                        var strChanged = StringHelper_Object.PreceedsAndFollowsOperator(operand);

                        if (strChanged.Length > 0 && RegExForOther.Instance.RegExIsIdentifierMatch(strChanged))
                        {
                            return;
                        }
                    }

                    if (pyOp != "is not")
                    {
                        // Finds the left operand in the rewritten code by searching backwards from
                        // the operator, then prefixes it with "not ".
                        var operandInCode = StringHelper.LastIndexOf(code, operand, opIndex, true);

                        code = Strings.ReplaceAt(code, operandInCode, operand.Length, "not " + operand);

                        var skip2 = "not ".Length;
                        startIndex += skip2;
                        endIndex += skip2;
                    }
                }
            }
        }
        finally
        {
            // No conversion was committed, so the code and both indices go back to their values on
            // entry.
            if (!changedCode)
            {
                code = originalCode;
                startIndex = originalStartIndex;
                endIndex = originalEndIndex;
            }
        }
    }

    public static void ConvertIsComparisons(ref string code, string withText, ref int startIndex, ref int endIndex)
    {
        // Quick exit when neither operator appears anywhere in the code.
        if (Strings.IndexOf(code, "==") == -1 && Strings.IndexOf(code, "!=") == -1)
        {
            return;
        }

        // "==" is handled before "!=", and the term's indices carry the shifts from the first call
        // into the second.
        ConvertNullThisCompare(ref code, withText, "==", "is", ref startIndex, ref endIndex);
        ConvertNullThisCompare(ref code, withText, "!=", "is not", ref startIndex, ref endIndex);
    }

    /// <summary>
    /// Handles '/' that may be integer division: float casts become float(), otherwise a warning is logged or the division is wrapped in math.trunc().
    /// </summary>
    public static void PossibleIntegerDivision(ref string code)
    {
        var index = -1;

        // Casts and parse calls on either side are turned into float(...) and scanning goes on.
        // The division is wrapped in math.trunc only when both sides are member accesses on plain
        // identifiers; when either side has no member access, a warning is logged and the division
        // is left unchanged.
        while ((index = StringHelper.IndexOf(code, '/', index + 1)) > -1)
        {
            if (App.CancelRequested)
            {
                return;
            }

            // Recorded before any rewrite, because "/=" needs the whole statement expanded later.
            var isCompoundAssignment = index + 1 < code.Length && code[index + 1] == '=';

            var left = StringHelper_Object.PrecedesOperator(code, index, OperatorLevel.None).Trim();
            if (left.Length == 0)
            {
                continue;
            }

            // Finds where the dividend text sits by searching backwards from the '/'.
            var leftIndex = Strings.LastIndexOf(code, left, index);

            // Casts of the dividend.
            if (Strings.StartsWith(left, "(float)"))
            {
                // "(float)x" becomes "float(x)"; "(double)" maps to the same call below, since
                // Python's float is double precision.
                var identifier = left.Substring("(float)".Length).TrimStart();
                var newDividend = "float(" + identifier + ")";

                code = Strings.ReplaceAt(code, leftIndex, left.Length, newDividend);
                continue;
            }

            if (Strings.StartsWith(left, "(double)"))
            {
                var identifier = left.Substring("(double)".Length).TrimStart();
                var newDividend = "float(" + identifier + ")";
                code = Strings.ReplaceAt(code, leftIndex, left.Length, newDividend);
                continue;
            }

            if (Strings.StartsWith(left, "Float.parseFloat(") || Strings.StartsWith(left, "Double.parseDouble(") || Strings.StartsWith(left, "Float.valueOf(") || Strings.StartsWith(left, "Double.valueOf("))
            {
                // Only when the call's parenthesis closes at the end of the operand is the method
                // name replaced, so "Double.parseDouble(s)" becomes "float(s)".
                if (IndexOf.CloseParen(left, left.IndexOf('(')) == left.Length - 1)
                {
                    var argStart = code.IndexOf('(', leftIndex);
                    code = Strings.ReplaceAt(code, leftIndex, argStart - leftIndex, "float");
                    continue;
                }
            }

            bool leftIsPlain;
            // A member access whose prefix is not an identifier, such as a call result, makes the
            // division be skipped entirely.
            if (ExtractedMethodsReceiverAssignmentInfo.MemberAccessExists(left, out var leftPrecedingMemberAccess, out _, out _, false, false))
            {
                if (!ExtractedMethodsReceiverAssignmentInfo.IsIdentifier(leftPrecedingMemberAccess))
                {
                    continue;
                }

                leftIsPlain = false;
            }
            else
            {
                leftIsPlain = true;
            }

            string right;

            // For "/=" the divisor starts after the '='.
            if (code[index + 1] == '=')
            {
                right = StringHelper_Object.FollowsOperator(code, index + 1, OperatorLevel.None).Trim();
            }
            else
            {
                right = StringHelper_Object.FollowsOperator(code, index, OperatorLevel.None).Trim();
            }

            if (right.Length == 0)
            {
                continue;
            }

            var divisor = StringHelper_Object.NormalizeOperand(right);
            // The position is found from the raw operand text, while the checks below use the
            // normalized form.
            var rightIndex = Strings.IndexOf(code, right, index);

            // Casts of the divisor.
            if (Strings.StartsWith(divisor, "(float)"))
            {
                var identifier = divisor.Substring("(float)".Length).TrimStart();
                var newDivisor = "float(" + identifier + ")";

                code = Strings.ReplaceAt(code, rightIndex, right.Length, newDivisor);
                continue;
            }

            if (Strings.StartsWith(divisor, "(double)"))
            {
                var identifier = divisor.Substring("(double)".Length).TrimStart();
                var newDivisor = "float(" + identifier + ")";
                code = Strings.ReplaceAt(code, rightIndex, right.Length, newDivisor);
                continue;
            }

            if (Strings.StartsWith(divisor, "Float.parseFloat(") || Strings.StartsWith(divisor, "Double.parseDouble(") || Strings.StartsWith(divisor, "Float.valueOf(") || Strings.StartsWith(divisor, "Double.valueOf("))
            {
                if (IndexOf.CloseParen(divisor, divisor.IndexOf('(')) == divisor.Length - 1)
                {
                    var argStart = code.IndexOf('(', rightIndex);
                    code = Strings.ReplaceAt(code, rightIndex, argStart - rightIndex, "float");
                    continue;
                }
            }

            bool rightIsPlain;
            if (ExtractedMethodsReceiverAssignmentInfo.MemberAccessExists(divisor, out var rightPrecedingMemberAccess, out _, out _, false, false))
            {
                if (!ExtractedMethodsReceiverAssignmentInfo.IsIdentifier(rightPrecedingMemberAccess))
                {
                    continue;
                }

                rightIsPlain = false;
            }
            else
            {
                rightIsPlain = true;
            }

            if (leftIsPlain || rightIsPlain)
            {
                Logger.LogWarning(LogStyle.PossibleIntegerDivision);
            }
            else
            {
                int divisionEndIndex = rightIndex + right.Length;
                if (isCompoundAssignment)
                {
                    // The whole statement is rebuilt from the leading whitespace, so "a.b /= c.d"
                    // becomes "a.b = math.trunc(a.b / float(c.d))"; index is then moved to the end
                    // of "float(" so that scanning resumes past the inserted '/'.
                    code = StringHelper.GetLeadingWhiteSpace(code) + left + " = math.trunc(" + left + " / float(" + divisor + "))";
                    index = (StringHelper.GetLeadingWhiteSpace(code) + left + " = math.trunc(" + left + " / float(").Length;
                }
                else
                {
                    // The replacement runs from the start of the dividend to the end of the
                    // divisor; adding 12 to index moves the next search start past the '/' that
                    // now sits inside the math.trunc call.
                    code = Strings.ReplaceAt(code, leftIndex, divisionEndIndex - leftIndex, "math.trunc(" + left + " / float(" + divisor + "))");
                    index += "math.trunc(".Length + 1;
                }
            }
        }
    }

    /// <summary>
    /// Handles converting '%' to math.fmod and expanding '%=' into an assignment.
    /// </summary>
    public static void PossibleFloatingPointRemainder(ref string code)
    {
        // Expand '%=' into an assignment.
        int index = StringHelper.IndexOf(code, "%=", 0, false, true);
        // Only the first "%=" is expanded; everything before it is the target, so "x %= 3" becomes
        // "x = x %  3" before the loop below turns the '%' into math.fmod.
        if (index > -1)
        {
            var left = code.Substring(0, index).Trim();
            var right = code.Substring(index + "%=".Length);

            code = StringHelper.GetLeadingWhiteSpace(code) + left + " = " + left + " % " + right;
        }

        index = -1;

        // Each '%' with operands on both sides is replaced by math.fmod(left, right); the inserted
        // text contains no '%', so the search from index + 1 cannot meet it again.
        while ((index = StringHelper.IndexOf(code, '%', index + 1)) > -1)
        {
            var left = StringHelper_Object.PrecedesOperator(code, index, OperatorLevel.None);
            var right = StringHelper_Object.FollowsOperator(code, index, OperatorLevel.None);

            if (left.Length == 0 || right.Length == 0)
            {
                continue;
            }

            var leftIndex = Strings.LastIndexOf(code, left, index);
            // rightIndex is the end of the right operand, which makes the replaced span cover both
            // operands and the operator.
            var rightIndex = Strings.IndexOf(code, right, index) + right.Length;

            code = Strings.ReplaceAt(code, leftIndex, rightIndex - leftIndex, "math.fmod(" + left.Trim() + ", " + right.Trim() + ")");
        }
    }
    #endregion

    #region Keyword Replacements

    public static void UpdateVBFunctions(ref string code)
    {
        // The empty end argument of print is rewritten with single quotes only when the
        // placeholder is present.
        if (Strings.IndexOf(code, PythonPrintPlaceholder) > -1)
        {
            code = StringHelper.ReplaceAll(code, PythonPrintPlaceholder, "print", true, true);
            code = StringHelper.ReplaceAll(code, "end = \"\"", "end = ''", true, true);
        }
    }
    #endregion

    #region OtherMethods

    /// <summary>
    /// Adds parentheses around relational comparisons on either side of '==' or '!='.
    /// </summary>
    public static void RelationalOperatorChaining(ref string code)
    {
        // Python reads "a < b == c" as a chained comparison, "a < b and b == c", so a relational
        // operand on either side of "==" or "!=" is wrapped in parentheses to keep the
        // comparison-of-a-comparison meaning.
        foreach (var opWithEquals in RelationalOperatorsWithEquals)
        {
            var index = -1;

            while ((index = StringHelper.IndexOf(code, opWithEquals, index + 1, false, true)) > -1)
            {
                // Check for a preceding relational operator.
                var preceding = StringHelper_Object.PrecedesOperator(code, index, OperatorLevel.RelationalOrHigher);

                if (StringHelper.IndexOf(preceding, '>', 0) > -1 || StringHelper.IndexOf(preceding, '<', 0) > -1)
                {
                    // If it starts with a curly/paren, and ends with one, then do nothing
                    if (!StringHelper_Object.StartsEndsWithCurlyOrParen(preceding.Trim()))
                    {
                        var start = Strings.LastIndexOf(code, preceding, index);
                        code = Strings.ReplaceAt(code, start, preceding.Length, "(" + preceding.Trim() + ") ");
                        // The wrapping adds text before the operator, so its position is found
                        // again before the trailing side is read.
                        index = Strings.IndexOf(code, opWithEquals, index);
                    }
                }

                var trailing = StringHelper_Object.FollowsOperator(code, index + opWithEquals.Length - 1, OperatorLevel.RelationalOrHigher);
                if (StringHelper.IndexOf(trailing, '>', 0) > -1 || StringHelper.IndexOf(trailing, '<', 0) > -1)
                {
                    // If it starts with a curly/paren, and ends with one, then do nothing
                    if (!StringHelper_Object.StartsEndsWithCurlyOrParen(trailing.Trim()))
                    {
                        if (App.CSharpSource)
                        {
                            // For C# source, a trailing operand containing "(<" or "(>" is left
                            // unwrapped.
                            if (trailing.Contains("(<") || trailing.Contains("(>"))
                            {
                                continue;
                            }
                        }

                        // The trailing operand is searched for only after the operator, so an
                        // identical text earlier in the line is not touched.
                        var start = Strings.IndexOf(code, trailing, index + opWithEquals.Length);
                        code = Strings.ReplaceAt(code, start, trailing.Length, " (" + trailing.Trim() + ")");
                    }
                }
            }
        }
    }
    #endregion

    #region RearrangingCode

    /// <summary>
    /// Removes the parentheses when the first opening one is closed at the end of the code, leaving a space before the former contents.
    /// </summary>
    public static void ExtraneousBrackets(ref string code)
    {
        // For example, "return(x + 1)" becomes "returnx + 1" after both parentheses are removed,
        // and the space inserted below restores "return x + 1".
        var index = code.IndexOf('(');

        if (index > -1)
        {
            var closingIndex = IndexOf.CloseParen(code, index);

            // Nothing changes unless the first "(" is closed by the very last character of the
            // code.
            if (closingIndex == code.Length - 1)
            {
                // Remove the brackets.
                code = code.Remove(closingIndex, 1);
                code = code.Remove(index, 1);

                if (index > 0 && code[index - 1] != ' ')
                {
                    code = code.Insert(index, " ");
                }
            }
        }
    }

    /// <summary>
    /// Handles the translating of ternary operators ('? :' usually in parenthesis) to Python Conditional Expression ('if - else')
    /// </summary>
    public static void TernaryOperatorToConditionalExpression(ref string code)
    {
        // '?' characters are handled from right to left, so a nested ternary to the right is
        // converted before the one that contains it.
        if (StringHelper.IndexOf(code, '?', 0) == -1)
        {
            return;
        }

        // Starting at Length makes the first backward search begin at the last character.
        var searchIndex = code.Length;

        while ((searchIndex = StringHelper.LastIndexOf(code, '?', searchIndex - 1)) > -1)
        {
            var level = IndexOf.NestingLevel(code, searchIndex);

            var colonIndex = searchIndex;
            while ((colonIndex = StringHelper.IndexOf(code, ':', colonIndex + 1)) > -1)
            {
                // Skips colons at a different nesting level, such as one inside a nested bracket,
                // so the matching ':' of this '?' is found.
                if (IndexOf.NestingLevel(code, colonIndex) == level)
                {
                    break;
                }
            }

            // A '?' with no matching colon is left as it is, and the search moves further left.
            if (colonIndex > -1)
            {
                // Replace colon and add spaces around 'else'
                code = Strings.ReplaceCharAt(code, colonIndex, " else ");

                // Copy true result
                var trueResultInString = code.Substring(searchIndex + 1, colonIndex - searchIndex - 1);

                // Copy condition
                StringHelper_Object.BoundaryOfContaining(code, searchIndex, true, out var condStart);

                var condition = code.Substring(condStart, searchIndex - condStart).Trim();

                // Convert ternary c ? x : y to Python x if c else y.
                code = Strings.ReplaceAt(code, condStart, 1 + colonIndex - condStart, trueResultInString.Trim() + " if " + condition + " ");

                // Remove possible double spaces caused by deletions
                StringHelper.RemovePossibleDoubleSpaces(ref code);
            }
        }
    }

    /// <summary>
    /// Python needs at least one statement in a block. When the next non-skipped line closes or
    /// continues the block given by type, meaning the block is empty, a "pass" line is inserted
    /// with the opening line's indentation plus the relative-line marker. Nothing is inserted when
    /// NextLine returns -1 or when the type is not listed.
    /// </summary>
    public static void TestAndAddPass(List<string> lines, int lineIndex, OffsetType type)
    {
        var nextLine = StringHelper_Object.NextLine(lines, lineIndex + 1);
        if (nextLine > -1)
        {
            var needsPass = false;

            if (type == OffsetType.None || type == OffsetType.ElseIfBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.ElseIfKeyword, true, false, true) || StringHelper.StartsWith(lines[nextLine], 0, Keywords.ElseKeyword, true, false, true) || StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndIfKeyword, true, false, true);
            }

            else if (type == OffsetType.ElseBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndIfKeyword, true, false, true);
            }

            else if (type == OffsetType.CaseBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.CaseKeyword, true, false, true) || StringHelper.StartsWith(lines[nextLine], 0, Keywords.CaseElseKeyword, true, false, true) || StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndSelectKeyword, true, false, true);
            }

            else if (type == OffsetType.CaseElseBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndSelectKeyword, true, false, true);
            }

            else if (type == OffsetType.DoBlock)
            {
                // A Do block counts as empty when a bare "Loop" follows, or when "Loop While true"
                // or "Loop Until false" follows (spaces ignored); a Loop line with any other
                // condition gets no pass.
                if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.LoopKeyword, true, false, true))
                {
                    if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.LoopWhileKeyword, true, false, true))
                    {
                        if (Strings.RemoveSpaces(lines[nextLine]) == "LoopWhiletrue")
                        {
                            needsPass = true;
                        }
                    }

                    else if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.LoopUntilKeyword, true, false, true))
                    {
                        if (Strings.RemoveSpaces(lines[nextLine]) == "LoopUntilfalse")
                        {
                            needsPass = true;
                        }
                    }

                    else
                    {
                        needsPass = true;
                    }
                }
            }

            else if (type == OffsetType.WhileBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndWhileKeyword, true, false, true);
            }

            else if (type == OffsetType.ForBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.NextKeyword, true, false, true);
            }

            else if (type == OffsetType.TryBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.CatchKeyword, true, false, true) || StringHelper.StartsWith(lines[nextLine], 0, Keywords.FinallyKeyword, true, false, true);
            }

            else if (type == OffsetType.CatchBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.CatchKeyword, true, false, true) || StringHelper.StartsWith(lines[nextLine], 0, Keywords.FinallyKeyword, true, false, true) || StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndTryKeyword, true, false, true);
            }

            else if (type == OffsetType.FinallyBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndTryKeyword, true, false, true);
            }

            else if (type == OffsetType.SyncLockBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndSyncLockKeyword, true, false, true);
            }

            else if (type == OffsetType.UsingBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndUsingKeyword, true, false, true);
            }

            else if (type == OffsetType.SubBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndSubKeyword, true, false, true);
            }

            else if (type == OffsetType.ModuleBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndModuleKeyword, true, false, true);
            }

            else if (type == OffsetType.ClassBlock)
            {
                // Inherits and Implements lines directly after the class header are skipped before
                // looking for End Class.
                if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.InheritsKeyword, true, false, true))
                {
                    nextLine = StringHelper_Object.NextLine(lines, nextLine + 1);
                    if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.ImplementsKeyword, true, false, true))
                    {
                        nextLine = StringHelper_Object.NextLine(lines, nextLine + 1);
                    }
                }

                else if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.ImplementsKeyword, true, false, true))
                {
                    nextLine = StringHelper_Object.NextLine(lines, nextLine + 1);
                }

                if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndClassKeyword, true, false, true))
                {
                    needsPass = true;
                }
            }

            else if (type == OffsetType.StructureBlock)
            {
                if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.ImplementsKeyword, true, false, true))
                {
                    nextLine = StringHelper_Object.NextLine(lines, nextLine + 1);
                }

                if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndStructureKeyword, true, false, true))
                {
                    needsPass = true;
                }
            }

            else if (type == OffsetType.InterfaceBlock)
            {
                if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.InheritsKeyword, true, false, true))
                {
                    nextLine = StringHelper_Object.NextLine(lines, nextLine + 1);
                }

                if (StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndInterfaceKeyword, true, false, true))
                {
                    needsPass = true;
                }
            }

            else if (type == OffsetType.NamespaceBlock)
            {
                needsPass = StringHelper.StartsWith(lines[nextLine], 0, Keywords.EndNamespaceKeyword, true, false, true);
            }

            else
            {
                return;
            }

            if (needsPass)
            {
                // Inserted at nextLine, so the pass line sits just before the closing or
                // continuing line.
                lines.Insert(nextLine, StringHelper.GetLeadingWhiteSpace(lines[lineIndex]) + PythonCode.RelativeLineText + "pass");
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds nested Python list comprehensions from bracketed sizes, recursing once per dimension.
    /// For example, "[2][3]" with default "0" gives "[[0 for _ in range(3)] for _ in range(2)]". An
    /// empty or "0" size gives "[]" on the last dimension and a single-element wrapper elsewhere,
    /// so "[][3]" gives "[[0 for _ in range(3)]]". Input that does not start with '[', or whose
    /// first bracket has no closing match, yields "".
    /// </summary>
    public static string TranslateMultipleDimensionInitialisation(string value, string initialiserDefaultValue)
    {
        if (Strings.StartsWith(value, '['))
        {
            // Find the matching bracket
            var firstBracketEnd = IndexOf.CloseParen(value, 0);

            if (firstBracketEnd > -1)
            {
                var insideFirstBracket = value.Substring(1, firstBracketEnd - 1);

                // Check if this is the final dimension
                if (firstBracketEnd == value.Length - 1)
                {
                    if (insideFirstBracket.Length == 0 || insideFirstBracket == "0")
                    {
                        // Then no size specified - use empty list
                        return "[]";
                    }

                    // Last dimension - no nesting needed
                    return "[" + initialiserDefaultValue + " for _ in range(" + insideFirstBracket + ")]";
                }

                // Multiple dimensions remaining - create nested list
                var remainingDimensions = value.Substring(firstBracketEnd + 1).TrimStart();

                if (insideFirstBracket.Length == 0 || insideFirstBracket == "0")
                {
                    return "[" + TranslateMultipleDimensionInitialisation(remainingDimensions, initialiserDefaultValue) + "]";
                }

                // For each index in this dimension, create a list based on remaining dimensions
                return "[" + TranslateMultipleDimensionInitialisation(remainingDimensions, initialiserDefaultValue) + " for _ in range(" + insideFirstBracket + ")]";
            }

            return "";
        }

        return "";
    }
    #endregion
}
