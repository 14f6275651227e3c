/*
 * Rewrites single lines of Visual Basic-style source (indexed members, .Chars lookups, For
 * headers, IIf calls, Enum members, '=' and Is/IsNot/<> comparisons) into target-language syntax,
 * branching on App.IsJava, IsPython, IsCSharp and IsCpp. Each method takes the line by ref and
 * edits it through index arithmetic, so after any insert or removal the positions that follow are
 * recomputed or shifted by hand. The scanning loops check App.IsConvertProcessCancelled and return
 * early, which leaves the line partly converted. Session.Variables is the shared state: For loop
 * variables with an As type are declared into it, and IIf is skipped when it names a declared
 * symbol.
 */
using System;
using System.Collections.Generic;
using System.Text;

static partial class TransFunctions
{
    /// <summary>
    /// Converts the member whichFunc found at index, with charAt just past its name, when a ( or [
    /// argument group follows. It returns untouched for a colon token before '(', for "default"
    /// when moveToBeforeArgs, after "new", and after Private/Public. For Java and Python it ensures
    /// a ".funcPlus" suffix and renames that suffix to get, or to a set call for assignments. Other
    /// targets pass the parentheses to RemoveCharAt and then keep or drop ".funcPlus" depending on
    /// leaveExisting.
    /// </summary>
    public static void ProcessLimitedFunction(ref string line, string whichFunc, ref int index, ref int charAt, int maxArgs, int minArgs, string funcPlus, bool moveToBeforeArgs, bool noSpaceBeforeParentheses, bool removeExtraClosings, bool methodIfArgCountNotMet, bool leaveExisting)
    {
        // A colon token followed by '(' is left unchanged.
        if (whichFunc == BaseConverter.COLON && charAt < line.Length && Parser.GetNextNonSpaceChar(line, charAt) == '(')
            return;

        if (moveToBeforeArgs && whichFunc == "default" && Parser.IsFunction(line, index, "default", false, true, true))
            return;

        // A name that Parser.IsFunctionBefore reports as preceded by "new" is a constructor call
        // and keeps its form.
        if (Parser.IsFunctionBefore(line, index - 1, "new", true, true, true))
            return;

        // find the opening parenthesis or bracket of the arguments

        int dotIndex = -1;
        int open = -1;
        int close;
        string inside;

        // Dotted form: the name is already followed by "." + funcPlus. dotIndex is placed straight
        // after whichFunc, which is where that dot sits.
        if (line.IndexOf('.') > -1 && Parser.IsFunction(line, charAt, "." + funcPlus, false, false, false))
        {
            dotIndex = index + whichFunc.Length;

            if (dotIndex > 0)
            {
                // The argument group must come after ".funcPlus". Anything other than ( or [ there
                // means this is not an indexed access, so nothing changes.
                char c = Parser.GetNextNonSpaceChar(line, dotIndex + ("." + funcPlus).Length);

                if (c == '(')
                    open = line.IndexOf('(', dotIndex);
                else if (c == '[')
                    open = line.IndexOf('[', dotIndex);
                else
                    return;
            }
        }
        else
        {
            // Undotted form: the group must start at the first non-space character from charAt.
            char c = Parser.GetNextNonSpaceChar(line, charAt);

            if (c == '(')
                open = line.IndexOf('(', charAt);
            else if (c == '[')
                open = line.IndexOf('[', charAt);
            else
                return;
        }

        if (index > 0)
        {
            // Drops the character just before the name (the separating space) so that a trailing
            // "Private " or "Public " can be matched. That pattern marks a member declaration,
            // which is left alone.
            string lineBefore = line.Substring(0, index - 1);

            if (Parser.IsFunctionBefore(lineBefore, -1, Keywords.PRIVATE + " ", false, false, true) || Parser.IsFunctionBefore(lineBefore, -1, Keywords.PUBLIC + " ", false, false, true))  // declaring a private or public subroutine
                return;
        }

        // open is always set here, because every path that would leave it at -1 has already
        // returned.
        close = Parentheses.FindClosingParenthesis(line, open);
        inside = Parentheses.GetContentsOfOuterParentheses(line, open, close);

        // ensure we don't return if we have 0 arguments passed to the function
        if (inside.Length > 0 && !Parser.IsFunction(inside, 0, "Of ", false, false, true))
        {
            // When inside is empty or starts with "Of " (a generic type list), this whole block is
            // skipped and the line stays as it was.
            int argCount = Parser.SplitAndPreserveGroupings(inside, ',', false).Length;

            // ensure we don't return if we have fewer or more than the min and max values
            if (argCount < minArgs)
                return;

            // Extra arguments only abort the conversion when methodIfArgCountNotMet is false.
            // Otherwise the call is converted anyway.
            if (argCount > maxArgs && !methodIfArgCountNotMet)
                return;

            if (App.IsJava || App.IsPython)
            {
                // if a bracket is used around argument (rather than parenthesis), replace it with parenthesis
                if (line[open] == '[')
                {
                    // Each swap replaces exactly one character, so close still points at the
                    // matching closer.
                    line = Replace.SetCharAt(line, open, '(');
                    line = Replace.SetCharAt(line, close, ')');
                }

                if (dotIndex == -1)
                {
                    // Example: funcPlus "Item" and open 5. Inserting ".Item" at 5 puts the dot at
                    // 5 and moves the '(' to 5 + 1 + 4 = 10.
                    line = line.Insert(open, "." + funcPlus);
                    dotIndex = open;
                    open = dotIndex + 1 + funcPlus.Length;
                }

                // An assignment to the member becomes a "set" call through
                // PropertyAccess.ReplaceAssignment. Any other use is read access.
                if (Operators.IsAssignmentOperator(line, funcPlus, dotIndex + 1, out string sourceVar, out string assignVal))
                    PropertyAccess.ReplaceAssignment(ref line, funcPlus, dotIndex + 1, assignVal, sourceVar, "set");
                else
                {
                    string replaceWith = "get";
                    // Overwrites only the funcPlus text after the dot, so ".Item(" becomes ".get("
                    // and the arguments keep their positions.
                    line = Replace.StringAtIndex(line, dotIndex + 1, funcPlus.Length, replaceWith);
                }
            }
            else
            {
                // Only a round parenthesis is handed to RemoveCharAt. A bracket group is left in
                // place.
                if (line[open] == '(')
                    RemoveCharAt(ref line, open, 1);

                // Walks chained groups such as a(1)(2) or a(1)[2]. It stops at the end of the
                // line, at any other character, or when the text so far is not a declaration.
                while (close + 1 < line.Length)
                {
                    if (App.IsConvertProcessCancelled)
                        return;

                    char followingChar = Parser.GetNextNonSpaceChar(line, close + 1);

                    if (followingChar != '(' && followingChar != '[')
                        break;

                    int newOpen;

                    if (followingChar == '(')
                        newOpen = line.IndexOf('(', close + 1);
                    else
                        newOpen = line.IndexOf('[', close + 1);

                    // This check guards a line that declares two variables in a row, so neither
                    // declaration is lost.
                    string arg0, arg1, declarationArgs;  // we need to ensure that we don't remove parentheses pair here if we dim two variables in a row, as it eliminates one of them (issue143C)

                    // The span tested runs from the name through the current closer.
                    if (!Declarations.IsDeclaration(line.Substring(index, (1 + close) - index), out arg0, out arg1, out declarationArgs, false, false))
                        break;

                    if (declarationArgs.Length > 0)
                    {
                        if (line[newOpen] == '(')
                        {
                            // The count given to RemoveCharAt is one more than the offset of ")("
                            // inside the declaration arguments.
                            int k = 1 + Parser.IndexOfTextNotInsideComments(declarationArgs, ")(");

                            RemoveCharAt(ref line, newOpen, k);
                        }

                        // close is recomputed from the next group so the loop moves on to whatever
                        // follows it.
                        close = Parentheses.FindClosingParenthesis(line, newOpen);
                    }
                    else
                    {
                        // Without declaration arguments, the loop only continues when TypeChecks
                        // accepts arg0 with its type name mapped by
                        // TypeNames.ReplacedAsVarTypeOrCollection.
                        if (!TypeChecks.IsKnownDeclaration(arg0, TypeNames.ReplacedAsVarTypeOrCollection(arg1)))
                            break;

                        if (line[newOpen] == '(')
                            RemoveCharAt(ref line, newOpen, 1);

                        close = Parentheses.FindClosingParenthesis(line, newOpen);
                    }
                }

                // leaveExisting adds ".funcPlus" when it was missing. Otherwise an existing
                // ".funcPlus" (funcPlus.Length + 1 characters starting at the dot) is removed.
                if (leaveExisting)
                {
                    if (dotIndex == -1)
                        line = line.Insert(open, '.' + funcPlus);
                }
                else
                {
                    if (dotIndex > 0)
                        line = line.Remove(dotIndex, funcPlus.Length + 1);
                }
            }

            // When whichFunc matches at index under the looser IsFunction flags but not the
            // stricter ones, that span is overwritten with whichFunc's own text.
            if (!noSpaceBeforeParentheses && index < line.Length && !Parser.IsFunction(line, index, whichFunc, false, true, true) && Parser.IsFunction(line, index, whichFunc, false, false, false))
                line = Replace.StringAtIndex(line, index, whichFunc.Length, whichFunc);
        }
    }

    /// <summary> Handle single character together, like "somethingString".Chars(0) = somethingString.charAt(0) + '' </summary>
    public static void RemoveExcessCharsAndParentheses(ref string line)
    {
        // Every rewrite below needs an argument group, so a line without '(' is returned at once.
        if (line.IndexOf('(') == -1)
            return;

        if (line.IndexOf('.') > -1)
        {
            int index = -1;

            // Each ".Chars(x)" with exactly one argument becomes a character access. The length
            // check stops the search once index reaches the end of the line.
            while (line.Length > index + 1 && (index = Parser.IndexOfFunction(line, ".Chars", index + 1, false, false)) > -1)
            {
                if (App.IsConvertProcessCancelled)
                    return;

                int charAt = -1;
                if (Parser.GetNextNonSpaceChar(line, index + ".Chars".Length) == '(')
                {
                    charAt = line.IndexOf('(', index);

                    int close = Parentheses.FindClosingParenthesis(line, charAt);

                    if (close > -1)
                    {
                        string inside = Parentheses.GetContentsOfOuterParentheses(line, charAt, close);

                        if (inside.Length > 0 && Parser.SplitAndPreserveGroupings(inside, ',', false).Length == 1)
                        {
                            // When the receiving expression is found, the whole span from it
                            // through the closing parenthesis is wrapped in a cast to the char
                            // type name.
                            string objVar = Statements.GetVarOrInstantiationOrFunctionEnd(line, index, FindParsingDirection.None);

                            if (objVar.Length > 0)
                            {
                                int startObjVar = Replace.IndexOfVariable(line, objVar, index);
                                int afterClose = close + 1;
                                CastWrapper charCast = new CastWrapper(Declarations.GetTypeName(VariableType.Char), "", "");
                                charCast.Wrap(ref line, "", ref startObjVar, ref afterClose);

                                // Wrapping inserts text before ".Chars", so its position and the
                                // '(' are searched again from after the object.
                                index = Replace.IndexOfText(line, ".Chars", startObjVar + objVar.Length);
                                charAt = line.IndexOf('(', index);
                            }

                            // Java renames the member to charAt, giving s.charAt(0).
                            if (App.IsJava)
                                line = Replace.StringAtIndex(line, index, ".Chars".Length, ".charAt");
                            else
                            {
                                // ASSUMPTION - if the char argument is a string, it will return a string, not a char (see algorithm in function GetTermsInSpecifiedParentheses() )

                                RemoveCharAt(ref line, charAt, 1);
                                // The later position (the '(') is edited before ".Chars" is
                                // removed at index, so index is still valid for this removal.
                                line = line.Remove(index, ".Chars".Length);
                            }
                        }
                    }
                }
            }
        }

        // A string literal indexed directly, as in "abc"(0), is handled when the character after a
        // quote (skipping spaces) is '('.
        if (line.IndexOf('"') > -1)
        {
            int index = -1;

            while ((index = Replace.IndexOfText(line, "\"", index + 1)) > -1)
            {
                if (App.IsConvertProcessCancelled)
                    return;

                if (Parser.GetNextNonSpaceChar(line, index + "\"".Length) == '(')
                {
                    // fromIndex is the character right after the quote. Java inserts ".charAt"
                    // there, which turns "abc"(0) into "abc".charAt(0).
                    int fromIndex = index + 1;

                    // Quotes that are part of a string concatenation are skipped.
                    if (!Parser.IsStringConcatenation(line, fromIndex))
                    {
                        if (App.IsJava)
                            line = line.Insert(fromIndex, ".charAt");
                        else
                            RemoveCharAt(ref line, fromIndex, 1);
                    }
                }
            }
        }

        // Handles calls with empty parentheses followed by a single-argument group, for example
        // f()(0). In Java this becomes f().charAt(0).
        foreach (string func in Declarations.METHODS_WITH_CHAR_ARG)
        {
            int loc = -1;

            while ((loc = Parser.IndexOfFunction(line, func, loc + 1, false, false)) > -1)
            {
                if (App.IsConvertProcessCancelled)
                    return;

                // Words.IsWordStart rejects matches that sit inside a longer identifier.
                if (Parser.GetNextNonSpaceChar(line, loc + func.Length) == '(' && Words.IsWordStart(line, loc))
                {
                    int charAt = line.IndexOf('(', loc);

                    // Only a call with no arguments qualifies here. Calls that take arguments are
                    // handled by the keyword loop below.
                    if (Parentheses.GetContentsOfOuterParentheses(line, charAt).Length == 0)
                    {
                        int close = Parentheses.FindClosingParenthesis(line, charAt);

                        if (close > -1 && close + 1 < line.Length && Parser.GetNextNonSpaceChar(line, close + 1) == '(')
                        {
                            int index = line.IndexOf('(', close + 1);
                            string inside = Parentheses.GetContentsOfOuterParentheses(line, index);

                            if (inside.Length > 0 && Parser.SplitAndPreserveGroupings(inside, ',', false).Length == 1)
                            {
                                if (App.IsJava)
                                    line = line.Insert(index, ".charAt");
                                else
                                {
                                    // ASSUMPTION - if the char argument is a string, it will return a string, not a char (see algorithm in function GetTermsInSpecifiedParentheses() )

                                    RemoveCharAt(ref line, index, 1);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Keywords here must have a non-empty argument list before the index group, as in the CStr
        // example below.
        foreach (string func in Declarations.KEYWORDS_WITH_CHAR_ARGS)
        {
            int loc = -1;

            while ((loc = Parser.IndexOfFunction(line, func, loc + 1, false, false)) > -1)
            {
                if (App.IsConvertProcessCancelled)
                    return;

                if (Parser.GetNextNonSpaceChar(line, loc + func.Length) == '(' && Words.IsWordStart(line, loc))  // we need indexOfFunction instead of indexOfMethod because we're looking for "Asc(" and when comparing "Asc" to ".Asc" (with dot before), they don't match, so it won't be detected as a function
                {
                    int charAt = line.IndexOf('(', loc);
                    int close = Parentheses.FindClosingParenthesis(line, charAt);

                    if (close > -1 && Parentheses.GetContentsOfOuterParentheses(line, charAt, close).Length > 0 && close > -1 && close + 1 < line.Length && Parser.GetNextNonSpaceChar(line, close + 1) == '(') // for CStr(d).Chars(0) = CStr(d).charAt(0)
                    {
                        int index = line.IndexOf('(', close + 1);
                        string inside = Parentheses.GetContentsOfOuterParentheses(line, index);

                        if (inside.Length > 0 && Parser.SplitAndPreserveGroupings(inside, ',', false).Length == 1)
                        {
                            if (App.IsJava)
                                line = line.Insert(index, ".charAt");
                            else
                            {
                                // ASSUMPTION - if the char argument is a string, it will return a string, not a char (see algorithm in function GetTermsInSpecifiedParentheses() )

                                RemoveCharAt(ref line, index, 1);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses "For id [As T] = from To to [Step s]" and replaces the line with a Python "for id in
    /// range(...):" header, whatever the target flags are. It outputs the loop variable's type and
    /// the trimmed To bound. If Loop.GetForStatementBodyEnd finds the end of the body, it then
    /// passes the new line and the body span to AddIndexedVariable.
    /// </summary>
    public static void ProcessForFunction(ref string line, int indentToUse, List<string> lines, int lineIndex, StringBuilder sbImports, out string type, out string toVal)
    {
        int fromIndex = Parser.IndexOfMethod(line, "For ", 0, true);
        int indexEqual = line.IndexOf('=');
        int indexTo = Parser.IndexOfFunction(line, " " + Keywords.TO + " ", 0, false, true);
        int indexStep = Parser.IndexOfFunction(line, " " + Keywords.STEP + " ", 0, false, true);
        // fromValue is the length of the text between the For header keyword and '='. It is used
        // with Substring to pull out the loop variable.
        int fromValue = indexEqual - (fromIndex + Keywords.FOR_HEADER.Length);
        int toLen = indexTo - (indexEqual + 1);
        string id = line.Substring(fromIndex + Keywords.FOR_HEADER.Length, fromValue).Trim();
        string fromVal = line.Substring(indexEqual + 1, toLen).Trim();
        int idTypePosition = Parser.IndexOfFunction(id, Keywords.AS, 0, false, true);
        string stepValText;

        if (idTypePosition > 0)
        {
            string dim = Words.GetRemainingContentAfterFunctionEnd(id, idTypePosition + Keywords.AS.Length + 1);
            // Removes " As T": the removal starts one character before As and covers the space,
            // As, the following space and the type. Example: "i As Integer" has As at 2, so 2 + 2
            // + 7 = 11 characters are removed from 1, leaving "i".
            id = id.Remove(idTypePosition - 1, 2 + Keywords.AS.Length + dim.Length);
            type = dim;
            // A typed loop variable is registered so later lookups know its type. An untyped one
            // takes its type from Session.Variables.
            Session.Variables.Declare(id, indentToUse, "", "", false, type, false, false); // add dictionary entry for typed variable
        }
        else
        {
            type = Session.Variables.GetVariableType(id);
        }

        // Fixed offsets (3 past " To " and 5 past " Step ") reach the bound text, and Trim absorbs
        // any leftover space.
        const int ENDING_ARG_LOC = 3;

        // A Step clause counts only when it appears after To. A search result of -1 never exceeds
        // indexTo.
        if (indexStep > indexTo)
        {
            int arg3 = indexStep - (indexTo + ENDING_ARG_LOC);

            toVal = line.Substring(indexTo + ENDING_ARG_LOC, arg3).Trim();
            stepValText = line.Substring(indexStep + 5).Trim();
        }
        else
        {
            toVal = line.Substring(indexTo + ENDING_ARG_LOC).Trim();
            stepValText = "";   // no step increment specified so we can infer a 1 value
        }

        // The header keeps the For keyword's column.
        string indent = "".PadLeft(fromIndex, ' ');

        string op;

        // A negative step counts down (>=). The exception is a step other than -1 with integer
        // literal bounds where from < to, which keeps <=.
        if (stepValText.Length > 0 && stepValText[0] == '-')
        {
            op = " >= ";

            if (stepValText != "-1")
            {
                if (Numbers.IsNumeric(fromVal, out VariableType fromType) && Numbers.IsNumeric(toVal, out VariableType toType) && fromType == VariableType.Int && toType == VariableType.Int && Numbers.ToInt(fromVal) < Numbers.ToInt(toVal))
                    op = " <= ";
            }
        }
        else
        {
            op = " <= ";

            if (stepValText.Length > 0)
            {
                // Example: "Step +2" becomes "2". The direction then stays ascending, because a
                // numeric step keeps <=.
                stepValText = stepValText.TrimStart('+', ' ');

                if (stepValText != "1")
                {
                    bool isNumeric = false;
                    bool isObjectVariable = false;

                    if (Numbers.IsNumeric(stepValText))
                        isNumeric = true;
                    else
                    {
                        if (Declarations.IsDeclaration(stepValText, out string arg0, out string arg1, out string declArgs, false, false) && arg1.Length == 0 && Declarations.IsVariableWithObjectAttached(arg0))
                            isObjectVariable = true;
                    }

                    // For a step that is neither numeric nor an object variable, the direction
                    // comes from integer literal bounds: from > to switches to >=. Any other case
                    // only posts a status bar warning.
                    if (!isNumeric && !isObjectVariable)
                    {
                        if (Numbers.IsNumeric(fromVal, out VariableType fromType) && Numbers.IsNumeric(toVal, out VariableType toType))
                        {
                            if (fromType == VariableType.Int && toType == VariableType.Int)
                            {
                                if (Numbers.ToInt(fromVal) > Numbers.ToInt(toVal))
                                    op = " >= ";
                            }
                            else
                                Status.UpdateStatusBarText(ConversionMessages.StepIncrementNotConfirmedPositiveOrNegative);
                        }
                        else
                            Status.UpdateStatusBarText(ConversionMessages.StepIncrementNotConfirmedPositiveOrNegative);
                    }
                }
            }
        }

        // This is captured before the "- 1" and "+ 1" trimming below changes op. A descending loop
        // therefore always takes the first branch, even after op has become " > ", where the
        // trimmed bound is range's end as it is.
        bool lessThanVsLessOrEqual = (op == " >= ");

        // A bound written as "n - 1" with <= becomes "<" with bound n, and "n + 1" with >= becomes
        // ">" with bound n. Example: "For i = 0 To n - 1" yields range(0, n).
        if (toVal[toVal.Length - 1] == '1')
        {
            if (op == " <= " && Parser.GetPriorNonSpaceChar(toVal, toVal.Length - 2) == '-')
            {
                int minusIndex = toVal.LastIndexOf('-');

                if (op == " <= ")
                {
                    op = " < ";
                    toVal = toVal.Substring(0, minusIndex).TrimEnd();
                }
            }
            else if (op == " >= " && Parser.GetPriorNonSpaceChar(toVal, toVal.Length - 2) == '+')
            {
                int plusIndex = toVal.LastIndexOf('+');

                if (op == " >= ")
                {
                    op = " > ";
                    toVal = toVal.Substring(0, plusIndex).TrimEnd();
                }
            }
        }

        // The bound goes through Statements.OnlyUseParenthesesInGroupings before it is used in
        // range.
        toVal = Statements.OnlyUseParenthesesInGroupings(toVal);


        // range() excludes its end. So an inclusive bound is moved one step by GetPriorIntegral
        // (descending) or GetNextIntegral (ascending), except when the strict operator already
        // gives an exclusive bound.
        if (lessThanVsLessOrEqual)
            line = indent + "for " + id + " in range(" + fromVal + ", " + (op == " > " ? toVal : Numbers.GetPriorIntegral(toVal)) + ", " + stepValText + "):";
        else if (stepValText.Length == 0 || stepValText == "1")
            line = indent + "for " + id + " in range(" + fromVal + ", " + (op == " < " ? toVal : Numbers.GetNextIntegral(toVal)) + "):";
        else
            line = indent + "for " + id + " in range(" + fromVal + ", " + (op == " < " ? toVal : Numbers.GetNextIntegral(toVal)) + ", " + stepValText + "):";

        // The indexed-variable pass runs only when the loop body's end is found.
        int forStatementEnd = Loop.GetForStatementBodyEnd(lines, lineIndex);
        if (forStatementEnd > -1)
            AddIndexedVariable(line, lines, lineIndex, forStatementEnd, sbImports);
    }

    /// <summary>
    /// Replaces each IIf(...) on the line with a conditional expression. Three arguments give "b if
    /// a else c" in Python or "a ? b : c" elsewhere. Two arguments give "a if a is not NOTHING else
    /// b" in that Python-style form for every target. Two-argument calls whose first argument is a
    /// typed call may be hoisted into a temporary declared through Statements.AddVariable.
    /// </summary>
    public static void ProcessIIfFunction(ref string line, System.Text.StringBuilder sbImports, List<string> lines, int lineIndex, ref bool elseAdded, out bool elseRemoved)
    {
        // elseRemoved is assigned first so it has a value on every early return.
        elseRemoved = false;

        if (line.IndexOf('(') == -1)
            return;

        if (Parser.IndexOfFunction(line, Keywords.IIF, 0, false, true) == -1)
            return;

        // When IIf is a declared variable, it is not the built-in call and the line is left alone.
        if (Session.Variables.IsDeclared(Keywords.IIF))
            return;

        int charAt = 0;

        // Skipped occurrences advance charAt by one. After a replacement, the search resumes at
        // the same position within the new text.
        while (line.Length > charAt + 1 && (charAt = Parser.IndexOfMethod(line, Keywords.IIF, charAt, true)) > -1)
        {
            if (App.IsConvertProcessCancelled)
                return;

            if (Parser.GetNextNonSpaceChar(line, charAt + Keywords.IIF.Length) != '(')
            {
                charAt++;
                continue;
            }

            // An IIf that starts the statement, or follows only "else", is not rewritten.
            if (charAt == 0 || line.Substring(0, charAt).Trim().Length == 0 || line.Substring(0, charAt).Trim() == "else")
            {
                charAt++;
                continue;
            }

            int open = line.IndexOf('(', charAt);
            int close = Parentheses.FindClosingParenthesis(line, open);

            // An unmatched parenthesis stops processing of the rest of the line.
            if (close == -1)
                return;

            string inside = Parentheses.GetContentsOfOuterParentheses(line, open, close);

            if (inside.Length == 0)
            {
                charAt++;
                continue;
            }

            string[] args = Parser.SplitAndPreserveGroupings(inside, ',', false);

            // The result is wrapped in parentheses unless the context makes them redundant.
            bool addParentheses = true;

            if (charAt > 0)
            {
                char charBefore = Parser.GetPriorNonSpaceChar(line, charAt - 1);

                if (charBefore == '=')
                {
                    // A single '=' (not "==" or "!=") together with an IIf that ends the statement
                    // (apart from ';') means the IIf is the whole right-hand side. Example: "x =
                    // IIf(a, b, c);" is not wrapped.
                    int indexOf = line.LastIndexOf('=', charAt - 1);

                    // we don't want to remove parentheses if there are other elements after, like if (string.Chars(IIf(IsNumeric(CStr(UCase(Left(Trim(mNN), 1))[0])), UCase(Left(Trim(mNN), 1))[0] - ZERO_CHAR, VERTICAL_PIPE)) == VERTICAL_PIPE) return null;
                    if (indexOf > 0 && line[indexOf - 1] != '=' && line[indexOf - 1] != '!' && close == line.TrimEnd(';').Length - 1)
                        addParentheses = false;
                }
                else if (charBefore == '(')
                {
                    // When the '(' before IIf closes right after IIf's own closer, the IIf is
                    // already the sole content of that parenthesis, as in f(IIf(a, b, c)).
                    int indexOf = line.LastIndexOf('(', charAt - 1);
                    int indexClose = Parentheses.FindClosingParenthesis(line, indexOf);

                    if (indexClose == close + 1)
                    {
                        addParentheses = false;
                    }
                }
            }

            int argCount = args.Length;
            string wrap;
            string firstArg, secondArg, hostVar;

            switch (argCount)
            {
                case 2:
                    {
                        firstArg = args[0].Trim();
                        secondArg = args[1].Trim();
                        hostVar = "";

                        // firstArg is written twice in the two-argument form. When it is a call of
                        // known type, a temporary holds its value and appears in those two places
                        // instead of the call.
                        if (Replace.EndsWithChar(firstArg, ')'))
                        {
                            StatementType statementType = Statements.GetStatementType(line, !Replace.EndsWithChar(line, ':'));

                            if (statementType != StatementType.SwitchBlock && statementType != StatementType.DoWhileBlock && statementType != StatementType.OtherBlock)
                            {
                                string firstArgType = Session.Variables.GetExpressionType(firstArg);
                                if (firstArgType.Length > 0)
                                {
                                    hostVar = TempNames.IIF_VARIABLE;
                                    string assignment = hostVar + " = " + firstArg;
                                    // The declaration is built in Visual Basic form and converted
                                    // by Formatter.FormatStringForLanguage before it is placed.
                                    string declaration = "Dim " + hostVar + " As " + firstArgType + " = " + firstArg;
                                    declaration = Formatter.FormatStringForLanguage(declaration, true, null, false);
                                    Statements.AddVariable(ref line, statementType, sbImports, declaration, lines, lineIndex, ref elseAdded, ref elseRemoved, assignment);
                                    // since we just declared the code in a separate location, we need to get the relevant indexes to the location for the next section

                                    if (elseRemoved)
                                    {
                                        // AddVariable changed the line, so the IIf is located
                                        // again from the start.
                                        charAt = Parser.IndexOfMethod(line, Keywords.IIF, 0, true);
                                        open = line.IndexOf('(', charAt);
                                        close = Parentheses.FindClosingParenthesis(line, open);
                                    }
                                }
                            }
                        }

                        if (hostVar.Length > 0)
                            wrap = (addParentheses ? "(" : "") + hostVar + " if " + hostVar + " is not " + BaseConverter.NOTHING + " else " + secondArg + (addParentheses ? ")" : "");
                        else
                        {
                            // Arguments that Statements.IsTypicalVar accepts are put in
                            // parentheses in the null test.
                            if (Statements.IsTypicalVar(firstArg))
                                wrap = (addParentheses ? "(" : "") + firstArg + " if (" + firstArg + ") is not " + BaseConverter.NOTHING + " else " + secondArg + (addParentheses ? ")" : "");
                            else
                                wrap = (addParentheses ? "(" : "") + firstArg + " if " + firstArg + " is not " + BaseConverter.NOTHING + " else " + secondArg + (addParentheses ? ")" : "");
                        }

                        // Replaces from the IIf name through its closing parenthesis, which is 1 +
                        // close - charAt characters.
                        line = Replace.StringAtIndex(line, charAt, 1 + close - charAt, wrap);
                        break; // For only 2 arguments, there's the '!= null' check that's needed since null is an option for output for the left operand (first arg).
                    }
                case 3:
                    {
                        if (line.Substring(0, charAt).Trim().Length == 0)
                        {
                            if (App.IsCSharp)
                                line = Parser.GetOnlyIndentSpaces(line) + "var " + TempNames.IIF_VARIABLE + " = " + line.TrimStart();
                            else if (App.IsCpp)
                                line = Parser.GetOnlyIndentSpaces(line) + "auto " + TempNames.IIF_VARIABLE + " = " + line.TrimStart();
                            else if (App.IsJava)
                                line = Parser.GetOnlyIndentSpaces(line) + "Object " + TempNames.IIF_VARIABLE + " = " + line.TrimStart();
                            else if (App.IsPython)
                                line = Parser.GetOnlyIndentSpaces(line) + TempNames.IIF_VARIABLE + " = " + line.TrimStart();

                            charAt = Parser.IndexOfMethod(line, Keywords.IIF + "(", charAt + 1, true);
                            open = charAt + Keywords.IIF.Length;
                            close = Parentheses.FindClosingParenthesis(line, open);
                        }

                        // The Python order puts the true value first and the condition in the
                        // middle.
                        if (App.IsPython)
                        {
                            if (Statements.IsTypicalVar(args[0].Trim()))
                                wrap = (addParentheses ? "(" : "") + args[1].Trim() + " if (" + args[0].Trim() + ") else " + args[2].Trim() + (addParentheses ? ")" : "");
                            else
                                wrap = (addParentheses ? "(" : "") + args[1].Trim() + " if " + args[0].Trim() + " else " + args[2].Trim() + (addParentheses ? ")" : "");
                        }
                        else
                        {
                            if (Statements.IsTypicalVar(args[0].Trim()))
                                wrap = (addParentheses ? "(" : "") + "(" + args[0].Trim() + ") ? " + args[1].Trim() + " : " + args[2].Trim() + (addParentheses ? ")" : "");
                            else
                                wrap = (addParentheses ? "(" : "") + args[0].Trim() + " ? " + args[1].Trim() + " : " + args[2].Trim() + (addParentheses ? ")" : "");
                        }

                        line = Replace.StringAtIndex(line, charAt, 1 + close - charAt, wrap);
                        break;
                    }
                default:
                    // Any argument count other than 2 or 3 is left as written, and the scan moves
                    // on one character.
                    charAt++;
                    break;
            }
        }
    }

    /// <summary>
    /// Rewrites one enum member line. A member with a value gets its literals and operators
    /// converted, 2-to-the-power calls folded to integers, and Asc/AscW of a string literal turned
    /// into a char literal. Java uses NAME(value), other targets NAME = value. A comma is added
    /// unless the next code line is End Enum.
    /// </summary>
    public static void ProcessEnumMember(ref string line, List<string> lines, int lineIndex, VariableType memberType)
    {
        int indexEqual = line.IndexOf('=');
        int nextLineIndex;

        if (indexEqual > -1)
        {
            // Literal and operator conversion runs first, so the power call can be matched below
            // by its converted name.
            ConvertNumericLiterals(ref line);
            ConvertLogicalOperators(ref line);
            ConvertArithmeticOperators(ref line);

            string powFunc;

            if (App.IsJava)
                powFunc = "Math.pow";
            else
                powFunc = "System.Math.Pow";

            if (line.IndexOf('.') > -1)
            {
                int index = -1;

                while ((index = Parser.IndexOfMethod(line, powFunc, index + 1, true)) > -1)
                {
                    if (App.IsConvertProcessCancelled)
                        return;

                    if (Parser.GetNextNonSpaceChar(line, index + powFunc.Length) == '(')
                    {
                        int open = line.IndexOf('(', index);
                        int close = Parentheses.FindClosingParenthesis(line, open);

                        if (close > -1)
                        {
                            string inside = Parentheses.GetContentsOfOuterParentheses(line, open, close);

                            if (inside.Length > 0)
                            {
                                string[] args = Parser.SplitAndPreserveGroupings(inside, ',', false);

                                // Only a literal base "2" with a numeric exponent is folded.
                                // Example: System.Math.Pow(2, 10) becomes 1024.
                                if (args.Length == 2 && args[0].Trim() == "2")
                                {
                                    string exponent = args[1].Trim();

                                    if (Numbers.IsNumeric(exponent))
                                    {
                                        try
                                        {
                                            // The double result is truncated to long. Any
                                            // exception from the conversion leaves the call text
                                            // unchanged.
                                            long value = (long)Math.Pow(2d, Convert.ToDouble(exponent));
                                            line = Replace.StringAtIndex(line, index, 1 + close - index, value.ToString());
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            RemoveExcessParentheses(ref line);

            // Folding and parenthesis removal moved text, so '=' is located again.
            indexEqual = line.IndexOf('=');
            string memberValue = line.Substring(indexEqual + 1).Trim();

            // Only an Asc/AscW call that spans the whole value is unwrapped.
            if (memberValue.IndexOf('(') > -1 && (Replace.StartsWithText(memberValue, "AscW(") || Replace.StartsWithText(memberValue, "Asc(")))
            {
                int open = memberValue.IndexOf('(');
                int close = Parentheses.FindClosingParenthesis(memberValue, open);

                if (close > -1 && close == memberValue.Length - 1)
                {
                    string arg = Parentheses.GetContentsOfOuterParentheses(memberValue, open, close);

                    if (Parser.IsStringLiteral(arg))
                        arg = "'" + arg.Substring(1, arg.Length - 2) + "'";

                    if (App.IsJava)
                        line = line.Substring(0, indexEqual).TrimEnd() + "(" + arg + ")";
                    else
                        line = line.Substring(0, indexEqual).TrimEnd() + " = " + arg;
                }
            }
            else if (App.IsJava)
                line = line.Substring(0, indexEqual).TrimEnd() + "(" + line.Substring(indexEqual + 1).TrimStart() + ")";
        }

        // When no following code line exists, the index is -1 and no comma is added.
        nextLineIndex = Statements.GetNextCodeLineIndex(lines, lineIndex + 1, true);

        if (nextLineIndex > -1 && !Parser.IsFunction(lines[nextLineIndex], 0, Keywords.END_ENUM, true, false, true))
            line = line + ",";
    }

    public static void ConvertComparisonOperators(ref string line)
    {
        // Turns each '=' used as a comparison into "==", then handles negation, Is/IsNot, and <>
        // or >< as "!=".
        if (line.IndexOf('=') > -1)
        {
            // The search starts at index + 2. The first search therefore begins at 0, and after a
            // rewrite it steps over the two-character "==".
            int index = -2;
            int firstEqual = -1;

            do
            {
                index = Parser.IndexOfFunction(line, '=', index + 2);

                // A '=' at position 0 is never rewritten.
                if (index > 0)
                {
                    // The first '=' outside curly and round groupings is recorded and passed to
                    // Operators.IsComparisonEquals for every later '='.
                    if (firstEqual == -1 && !Parentheses.IsInsideGrouping(line, index, GroupingType.Curly) && !Parentheses.IsInsideGrouping(line, index, GroupingType.Round))
                        firstEqual = index;

                    if (Operators.IsComparisonEquals(line, index, firstEqual))
                        line = Replace.SetCharAt(line, index, "==");
                }

                if (App.IsConvertProcessCancelled)
                    return;
            }
            while (index > -1);
        }

        ConvertNegationOperators(ref line);

        line = Parser.ReplaceKeyword(line, Keywords.IS_NOT, "!=", true, true);
        line = Parser.ReplaceKeyword(line, Keywords.IS, "==", true, true);

        if (line.IndexOf('<') > -1)
        {
            // The spaced forms are replaced first so an existing space is not doubled. Example: "a
            // <> b" becomes "a != b", while "a<>b" becomes "a !=b".
            line = Parser.ReplaceText(line, " <>", " !=", true, true, true);
            line = Parser.ReplaceText(line, "<>", " !=", true, true, true);
            line = Parser.ReplaceText(line, " ><", " !=", true, true, true);
            line = Parser.ReplaceText(line, "><", " !=", true, true, true);
        }
    }
}
