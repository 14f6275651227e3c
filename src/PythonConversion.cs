/*
 * Converts Visual Basic source text into Python in two line-by-line passes. PerformMainPass walks
 * a mutable list of lines and sends each one through ConvertCodeLine, ConvertStatementLine,
 * ConvertDeclarationLine, ConvertKeywordStatement and ConvertExpressions, sharing one
 * ConversionData and a reused LineState. Any stage may rewrite the line, insert or blank later
 * lines, or append text straight to the output, and FinishLine then writes what is left. The main
 * pass leaves an intermediate text with // comments and words such as this, null and true.
 * PerformFinalPass turns that into Python spelling and # comments, then strips internal marker
 * text. Generated fragments such as temporary assignments are run through the main pass again via
 * PerformPythonAdjustments.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class PythonConversion
{
    /// <summary>
    /// Marker text that other code may put into names; PerformFinalPass deletes every occurrence of
    /// it from the finished output.
    /// </summary>
    public const string TempPrivatePrefix = "tempTangiblePrivatePrefix";

    /// <summary>
    /// Sentinel that stands in for a dropped line in the working list. Both passes skip any line
    /// equal to it, and the main loop never records it as PreviousLine.
    /// </summary>
    private const string IGNORE_LINE = "ignore";

    /// <summary>
    /// ConversionData of each active PerformPythonAdjustments call, innermost on top. A fragment
    /// pass reads the top entry so it can share its caller's state; a null entry makes the fragment
    /// start from fresh state.
    /// </summary>
    private static readonly Stack<ConversionData> _conversionData = new Stack<ConversionData>();

    /// <summary>
    /// Result of one conversion stage. Proceed lets later stages run on the line, Finish stops
    /// converting but the line is still written, and Skip stops and writes nothing. When a stage's
    /// result is returned to ConvertCodeLine, Skip maps to true and Finish to false.
    /// </summary>
    private enum LineOutcome
    {
        Proceed,
        Finish,
        Skip
    }

    /// <summary>
    /// Scratch state for the line being converted. One instance is reused for the whole main pass:
    /// Line and InsertIndex are assigned anew on each iteration, and Reset clears everything else.
    /// </summary>
    private sealed class LineState
    {
        /// <summary>
        /// Keeps the previous line's converted text until the next iteration replaces it, which is
        /// how the loop can store that text in data.PreviousLine first.
        /// </summary>
        public string Line = "";
        /// <summary>
        /// Trailing comment split off the line by ExtractInlineComment. FinishLine writes it after
        /// the line, or holds it in PendingInlineComment while a type header is still open.
        /// </summary>
        public string InlineComment = "";
        /// <summary>
        /// Index in the working list after which lines generated for this line are inserted. It
        /// starts at the line's own index, and each insertion advances it so that later insertions
        /// land after earlier ones.
        /// </summary>
        public int InsertIndex;
        /// <summary>
        /// End-of flags set by ConvertBlockStatement. FinishLine writes no line text when one of
        /// them is set, and the tail of the main loop does the per-kind cleanup after FinishLine.
        /// </summary>
        public bool EndOfMethod;
        public bool EndOfClass;
        public bool EndOfStructure;
        public bool EndOfInterface;
        public bool EndOfEnum;
        public bool EndOfNamespace;
        /// <summary>
        /// Block-shape flags that the stages set for opening headers and for continuations such as
        /// Else, Catch or a later Case.
        /// </summary>
        public bool OpensBlock;
        public bool ContinuesBlock;
        public bool IsStatement;
        public bool IsDeclaration;
        /// <summary>
        /// Marks If, ElseIf, While and Do While lines so that ConvertExpressions applies
        /// ConvertConditions to them.
        /// </summary>
        public bool IsConditionHeader;
        /// <summary>
        /// Block closed by this line. When it is not None, FinishLine asks the innermost OpenBlocks
        /// entry to close and then removes that entry, instead of writing the line itself.
        /// </summary>
        public BlockType ClosedBlock = BlockType.None;

        /// <summary>
        /// Clears every field except Line and InsertIndex. Line has to survive so that the loop can
        /// record it as PreviousLine before reading the next line.
        /// </summary>
        public void Reset()
        {
            InlineComment = "";
            EndOfMethod = false;
            EndOfClass = false;
            EndOfStructure = false;
            EndOfInterface = false;
            EndOfEnum = false;
            EndOfNamespace = false;
            OpensBlock = false;
            ContinuesBlock = false;
            IsStatement = false;
            IsDeclaration = false;
            IsConditionHeader = false;
            ClosedBlock = BlockType.None;
        }
    }

    /// <summary>
    /// Converts a fragment through the main pass, using the given state as shared context. The pop
    /// in finally keeps the stack balanced even when conversion throws. The callers in this file
    /// pass null, so their fragments get a fresh ConversionData with InsideMethod from
    /// insideMethod.
    /// </summary>
    public static string PerformPythonAdjustments(string sourceCode, bool insideMethod = true, ConversionData conversionData = null, bool flushNotes = false)
    {
        try
        {
            _conversionData.Push(conversionData);
            // isFragment is true here, so the file-level resets, imports and footer are skipped
            // and the file path is empty.
            return PerformMainPass(sourceCode, true, flushNotes, insideMethod, "");
        }
        finally
        {
            _conversionData.Pop();
        }
    }

    public static string PerformMainPass(string sourceCode, bool isFragment, bool flushNotes, bool insideMethod, string filePath)
    {
        // Start time for the elapsed-time entry in the progress log at the end of the pass.
        int startTickCount = Environment.TickCount;
        StringBuilder convertedCode = new StringBuilder();

        ConversionData data;
        // A fragment reuses the innermost pushed state when it is non-null. A whole file, or a
        // fragment whose pushed state is null, starts from fresh state with the caller's
        // InsideMethod.
        if (isFragment && _conversionData.Count > 0 && _conversionData.Peek() != null)
        {
            data = _conversionData.Peek();
        }
        else
        {
            data = new ConversionData();
            data.InsideMethod = insideMethod;
        }

        // Saved state copies that CodeGenerator.HandleDirective receives along with data by
        // reference, so a directive line can replace the current ConversionData. Both stacks live
        // for one pass.
        Stack<ConversionData> conditionalDataStack = new Stack<ConversionData>();
        Stack<TypeContext> conditionalTypeStack = new Stack<TypeContext>();
        // Per-method counters handed to the call and library converters. ConvertBlockStatement
        // clears them at each method end, and refParameters with them.
        Dictionary<string, int> localCounts = new Dictionary<string, int>();
        // Names filled in by method-header conversion. A non-empty list makes the RefObject helper
        // class required.
        List<string> refParameters = new List<string>();
        // Working copy of the source. Stages insert lines ahead of the cursor and overwrite later
        // ones, so the loop below reads lines.Count afresh on every iteration.
        List<string> lines = new List<string>(StringHelper.SplitLines(sourceCode));

        bool codeStarted = false;
        // Blanks leading option statements. IsOptionStatement sets codeStarted by reference, and
        // once that is set the first line that is not an option statement ends the scan, so later
        // lines are left alone.
        for (int index = 0; index < lines.Count; index++)
        {
            if (OptionStatements.IsOptionStatement(lines[index], ref codeStarted))
                lines[index] = IGNORE_LINE;
            else if (codeStarted)
                break;
        }

        // Whole-file setup: the shared singletons and scope trackers are reset for this file, and
        // the configured root namespace, if any, becomes the outermost namespace.
        if (!isFragment)
        {
            TypeContext.Instance.Reset();
            TypeContext.Instance.SetFilePath(filePath);
            if (ProjectSettings.Instance.RootNamespace.Length > 0)
                TypeContext.Instance.PushNamespace(ProjectSettings.Instance.RootNamespace);

            ScopeTracker.ResetFile();
            ScopeTracker.ResetType();
            ScopeTracker.ResetMethod();

            if (App.IsProjectConversion)
                LineAnalyzer.InitializeProject();

            // For a project with global initializers, a synthetic __init__ Sub that holds them is
            // prepended as Visual Basic text, so the normal pipeline converts it. InsideMethod is
            // cleared so that the header is classified as a member declaration. InsertInitializers
            // receives the header's index by reference, and End Sub goes one past the index it
            // leaves behind.
            if (App.IsProjectConversion && ClassInitializers.HasGlobalInitializers)
            {
                data.InsideMethod = false;
                int insertIndex = 0;
                lines.Insert(insertIndex, CodeGenerator.Indent + "Public Sub __init__()");
                ClassInitializers.InsertInitializers(lines, ref insertIndex, CodeGenerator.Indent + CodeGenerator.Indent);
                insertIndex++;
                lines.Insert(insertIndex, CodeGenerator.Indent + "End Sub");
            }
        }

        // Read once so that the option cannot change partway through the pass.
        bool logProgress = ProgressLog.Enabled;
        LineState state = new LineState();
        // Starts at -1 because the index is advanced at the top of each iteration; that way every
        // continue still moves on to the next line.
        int lineIndex = -1;

        while (lineIndex < lines.Count - 1)
        {
            // A cancelled conversion returns an empty string, and the partial output is discarded.
            if (App.CancelConversion)
                return "";

            // Notes are reset before each line, except in a fragment without flushNotes, where
            // they build up for the caller to flush.
            if (!isFragment | flushNotes)
                ConversionNotes.Reset();

            state.Reset();

            try
            {
                // Records the previous line's converted text as PreviousLine unless it is empty,
                // the sentinel, or starts with the doc-comment marker. The '/' test is a quick
                // pre-check ahead of the marker test. AddDefaultReturn reads PreviousLine when a
                // function or getter ends.
                if (state.Line.Length > 0)
                {
                    if (state.Line.IndexOf('/') <= -1 || !StringHelper.LineStartsWith(state.Line, 0, CommentHelper.DocCommentMarker, true, true, true))
                    {
                        if (state.Line != IGNORE_LINE)
                            data.PreviousLine = state.Line;
                    }
                }

                lineIndex++;
                state.InsertIndex = lineIndex;
                // Split lines can keep a trailing carriage return, so it is removed before any
                // comparison with the sentinel.
                state.Line = lines[lineIndex].TrimEnd('\r');
                // A continue here, or from any stage below, skips both FinishLine and the
                // end-of-block handling after the try, so nothing of the line is written.
                if (state.Line == IGNORE_LINE)
                    continue;

                // Only whole-file passes publish the current line and its indentation to the
                // shared App and StringHelper state; fragments leave them as they were.
                if (!isFragment)
                    App.ExamineLineSource = state.Line;

                if (logProgress)
                    ProgressLog.LogLine(state.Line, "MainPass", filePath, isFragment);

                if (!isFragment)
                    StringHelper.CurrentIndentation = StringHelper.GetIndentation(state.Line);

                // Non-blank lines that are neither directives nor End statements have their
                // leading whitespace replaced by the indentation CodeBlocks.InsertSpaceIndent
                // computes from data.
                if (!isFragment && state.Line.Trim().Length > 0 && !StringHelper.LineStartsWith(state.Line, 0, '#', true) && !StringHelper.LineStartsWith(state.Line, 0, "End ", true, false, true))
                    state.Line = CodeBlocks.InsertSpaceIndent(state.Line, data) + state.Line.TrimStart();

                // Comments inside type headers and constructors are held back and added later:
                if (data.InClassHeader || data.InStructureHeader || data.InInterfaceHeader || data.CurrentMethod.IsConstructor)
                {
                    // The header line may still receive its base list or colon, so comment lines
                    // are buffered into PendingComments with CRLF separators. CloseTypeHeader,
                    // HandleInterfaceHeaderLine, HandleConstructorCall or the method-end case
                    // writes them later.
                    if (StringHelper.LineStartsWith(state.Line, 0, CommentHelper.CommentMarker, true, true, true))
                    {
                        data.PendingComments = data.PendingComments + "\r\n" + state.Line;
                        continue;
                    }

                    if (state.Line.Trim().Length == 0)
                    {
                        // A blank line inside a header or constructor is kept as a bare CRLF in
                        // the buffer, so the spacing survives.
                        data.PendingComments += "\r\n";
                        continue;
                    }
                }

                // Inside a method marked as omitted, SkipOmittedLine may rewrite the line in place
                // or report that it should be dropped.
                if (data.CurrentMethod.IsOmitted)
                {
                    data.CurrentMethod.SkipOmittedLine(ref state.Line, out bool skipLine);
                    if (skipLine)
                        continue;
                }

                // Whole-line comments skip conversion. Inside With blocks they are shifted right
                // by one SpaceIndent per open With, the same shift ConvertStatementLine gives body
                // lines.
                if (state.Line.IndexOf('/') > -1 && StringHelper.LineStartsWith(state.Line, 0, CommentHelper.CommentMarker, true, true, true))
                {
                    state.IsStatement = false;
                    if (data.WithExpressions.Count > 0)
                        state.Line = StringHelper.InsertSpacesAtBeginning(state.Line, Options.Settings.SpaceIndent * data.WithExpressions.Count);
                }
                else if (ConvertCodeLine(ref state.Line, state, ref data, convertedCode, lines, ref lineIndex, isFragment, conditionalDataStack, conditionalTypeStack, refParameters, localCounts))
                {
                    continue;
                }

                FinishLine(state, data, convertedCode, isFragment, flushNotes);
            }
            catch (Exception ex)
            {
                ConversionNotes.AddException(convertedCode, isFragment, ex);
            }

            // End of a class, module or structure. The type leaves method scope, and a header that
            // was never closed (a type with no members) is closed. Pending members are added for
            // classes and modules only. The inline comment is written here because FinishLine
            // writes none for type ends.
            if (state.EndOfClass | state.EndOfStructure)
            {
                data.InsideMethod = false;
                ScopeTracker.ResetType();
                if (data.InClassHeader || data.InStructureHeader)
                    CloseTypeHeader(convertedCode, data);

                if (state.EndOfClass)
                    MemberConverter.AddPendingClassMembers(convertedCode, StringHelper.GetIndentation(state.Line));

                if (state.InlineComment.Length > 0)
                    convertedCode.Append(" " + CommentHelper.CommentMarker + state.InlineComment);

                // Reset so that FinishLine records the output position of the next method's first
                // line.
                data.MethodStartPosition = -1;
                TypeContext.Instance.EndType();
            }
            else if (state.EndOfInterface)
            {
                // An interface whose header is still open when it ends (one with no members) gets
                // its header closed before the type context ends.
                if (data.InInterfaceHeader)
                {
                    HandleInterfaceHeaderLine(state.Line, data, convertedCode, lines, lineIndex, ref state.InlineComment, out bool handled);
                    if (handled)
                        continue;
                }
                TypeContext.Instance.EndType();
            }
            else if (state.EndOfMethod)
            {
                // A fresh MethodState leaves later lines outside any method. A Shared constructor
                // was emitted as _static_initializer, so its call is added after the method, at
                // the End line's indentation and after a blank line.
                data.InsideMethod = false;
                data.CurrentMethod = new MethodState();
                if (data.HasStaticInitializer)
                {
                    convertedCode.Append("\r\n\r\n" + StringHelper.GetIndentation(state.Line) + "_static_initializer()");
                    data.HasStaticInitializer = false;
                }
            }
        }

        if (!isFragment)
        {
            // Whole-file finish: declarations of type variables are added, then imports, then the
            // footer.
            CodeBlocks.AddTypeVariableDeclarations(data, convertedCode);

            // Each import is inserted at position 0, so they come out in reverse order of these
            // checks. Example with all four flags set: from enum import Enum, then import
            // datetime, import random, import math, then the blank line that was inserted first,
            // then the code.
            if (data.NeedsMathImport || data.NeedsRandomImport || data.NeedsDatetimeImport || data.NeedsEnumImport)
            {
                convertedCode.Insert(0, "\r\n");
                if (data.NeedsMathImport)
                    convertedCode.Insert(0, "import math\r\n");
                if (data.NeedsRandomImport)
                    convertedCode.Insert(0, "import random\r\n");
                if (data.NeedsDatetimeImport)
                    convertedCode.Insert(0, "import datetime\r\n");
                if (data.NeedsEnumImport)
                    convertedCode.Insert(0, "from enum import Enum\r\n");
            }

            CodeBlocks.AddFileFooter(data, convertedCode);
        }

        if (logProgress)
            ProgressLog.LogElapsed(filePath, Environment.TickCount - startTickCount, "MP");

        return convertedCode.ToString();
    }

    // Returns true when the line is finished and must not be written.
    private static bool ConvertCodeLine(ref string line, LineState state, ref ConversionData data, StringBuilder convertedCode, List<string> lines, ref int lineIndex, bool isFragment, Stack<ConversionData> dataStack, Stack<TypeContext> typeStack, List<string> refParameters, Dictionary<string, int> localCounts)
    {
        // Line-wide rewrites run in a fixed order before the line is classified. The inline
        // comment is split off first, so the later rewrites work only on code. Then come
        // interpolated strings, type names from the code model and the library map, and statement
        // and declaration preparation.
        if (!isFragment)
            App.ExamineLineConvert = line;

        // A blank line is written as it is and does not count as a statement.
        if (line.Trim().Length == 0)
        {
            state.IsStatement = false;
            return false;
        }

        ScopeTracker.ResetLine();
        CommentHelper.ExtractInlineComment(ref line, out state.InlineComment);
        StringConverter.ConvertInterpolatedStrings(ref line);
        CodeModel.Instance.ConvertTypes(ref line, data.InsideMethod);
        LibraryMapping.Instance.ConvertTypes(ref line, data.InsideMethod);
        StatementConverter.PrepareLine(ref line);
        DeclarationHelper.PrepareDeclarations(ref line);

        // Every line outside an enum starts out as a statement. Headers, block ends, comments and
        // directives clear the flag later.
        state.IsStatement = !data.InsideEnum;

        // Aliases from earlier Imports lines are expanded here. Near the end of
        // ConvertExpressions, the type aliases in ImportAliases are put back; the namespace
        // aliases are not.
        CodeModel.Instance.ApplyImportAliases(ref line, data.ImportAliases);
        CodeModel.Instance.ApplyImportAliases(ref line, data.NamespaceImports);

        // Imports lines keep their names, so reserved-word escaping cannot alter a namespace path.
        if (!StringHelper.LineStartsWith(line, 0, "Imports ", true, true, true))
            NameConverter.EscapeReservedWords(ref line);

        // API declarations get a note saying whether they used the newer style or could not be
        // converted. If conversion empties the line, it is written as a blank non-statement.
        if (LineAnalyzer.IsApiDeclaration(line))
        {
            DeclarationConverter.ConvertApiDeclaration(ref line, out bool converted, out bool newerStyle);
            if (newerStyle)
                ConversionNotes.Add(NoteType.UnmanagedDLLAccessNewerStyle);
            else if (!converted)
                ConversionNotes.Add(NoteType.UnmanagedDLLAccess);

            if (line.Trim().Length == 0)
            {
                state.IsStatement = false;
                return false;
            }
        }

        // Lines starting with '#' are handled entirely by ConvertPreprocessorLine. It takes data
        // by reference because a directive can switch to saved state, and it decides whether the
        // line is removed. No other stage runs on such a line.
        if (line.IndexOf('#') > -1 && StringHelper.LineStartsWith(line, 0, '#', true))
        {
            ConvertPreprocessorLine(ref line, ref data, convertedCode, lines, ref lineIndex, dataStack, typeStack, ref state.IsStatement, out bool removeLine);
            return removeLine;
        }

        // While a type header is open, Inherits and Implements lines are folded into it and not
        // written. Any other line closes the header first and is then converted normally, unless a
        // default constructor was inserted ahead of it.
        if (data.InInterfaceHeader)
        {
            HandleInterfaceHeaderLine(line, data, convertedCode, lines, lineIndex, ref state.InlineComment, out bool handled);
            if (handled)
                return true;
        }
        else if (data.InClassHeader || data.InStructureHeader)
        {
            HandleClassHeaderLine(ref line, data, convertedCode, lines, ref lineIndex, state.InlineComment, out bool handled);
            if (handled)
                return true;
        }

        // A pass line is already Python and is written without further conversion.
        if (line.TrimStart() == "pass")
            return false;

        return ConvertStatementLine(ref line, state, data, convertedCode, lines, lineIndex, isFragment, refParameters, localCounts);
    }

    /// <summary>
    /// Second stage for a code line. Block keywords come first, then With indentation, access
    /// modifiers, enum members, interface methods, block lambdas, declarations, executable
    /// statements and finally expression rewrites; each step may end the line early. Returns true
    /// when nothing should be written.
    /// </summary>
    private static bool ConvertStatementLine(ref string line, LineState state, ConversionData data, StringBuilder convertedCode, List<string> lines, int lineIndex, bool isFragment, List<string> refParameters, Dictionary<string, int> localCounts)
    {
        ConvertBlockStatement(ref line, data, out bool isBlockStatement, out bool skipLine, convertedCode, lines, lineIndex, ref state.InsertIndex, out state.EndOfMethod, out state.EndOfClass, out state.EndOfStructure, out state.EndOfInterface, out state.EndOfEnum, out state.EndOfNamespace, ref state.IsStatement, ref state.OpensBlock, ref state.ContinuesBlock, ref state.ClosedBlock, refParameters, localCounts);
        // A closed block, or the end of a method, type, enum or namespace, lowers BlockDepth by
        // one, but never below zero. The matching increments sit in the header and block-opening
        // code.
        if ((state.ClosedBlock != BlockType.None | state.EndOfMethod | state.EndOfClass | state.EndOfStructure | state.EndOfInterface | state.EndOfEnum | state.EndOfNamespace) && data.BlockDepth > 0)
            data.BlockDepth -= 1;
        if (skipLine)
            return true;

        // In a constructor every line goes through HandleConstructorCall, which flushes the
        // comments held since the header. A line reduced to this() is a call to the class's own
        // parameterless constructor, and it is written without further conversion.
        if (data.CurrentMethod.IsConstructor)
        {
            HandleConstructorCall(ref line, data, lines, lineIndex, convertedCode, ref state.InlineComment);
            if (line.Trim() == "this()")
                return false;
        }

        // Lines inside With blocks are shifted right by one SpaceIndent per open With. Lines other
        // than block statements also get the innermost With expression applied to their member
        // accesses.
        if (data.WithExpressions.Count > 0)
        {
            line = StringHelper.InsertSpacesAtBeginning(line, Options.Settings.SpaceIndent * data.WithExpressions.Count);
            if (!isBlockStatement)
                StatementConverter.ApplyWithExpression(ref line, data.WithExpressions.Peek());
        }

        // Block statements are complete at this point, except inside a constructor, where they go
        // on through the remaining stages.
        if (isBlockStatement && !data.CurrentMethod.IsConstructor)
            return false;

        string accessModifier;
        // Outside methods and enums, the line's access modifier is read. When there is none, a
        // default is added, except inside interfaces.
        if (data.InsideMethod || data.InsideEnum)
        {
            accessModifier = "";
        }
        else
        {
            accessModifier = LineAnalyzer.GetAccessModifier(line);
            if (accessModifier.Length == 0 && TypeContext.Instance.CurrentKind != TypeKind.InterfaceType)
                StatementConverter.AddDefaultAccessModifier(ref line, ref accessModifier);
        }

        if (data.InsideEnum && line.Trim().Length > 0)
        {
            data.EnumConverter.ConvertMember(ref line, lines, lineIndex);
            return false;
        }

        // In an interface, a method header is converted on its own, and the outcome depends only
        // on whether its body was skipped.
        if (TypeContext.Instance.CurrentKind == TypeKind.InterfaceType && LineAnalyzer.GetLineKind(line, accessModifier, lines, lineIndex, true) == LineKind.MethodHeader)
        {
            ConvertInterfaceMethod(ref line, data, lines, ref state.InsertIndex, refParameters, isFragment, out _, out bool bodySkipped);
            return bodySkipped;
        }

        StatementConverter.PrepareMultiLineLambda(ref line);
        // A block lambda is not converted. Its first line is commented out in place, and every
        // line up to lambdaEndIndex is commented out in the list, with a note. A Loop While or
        // Loop Until line that starts such a lambda still ends its Do, so the Do bookkeeping is
        // unwound here, because ConvertKeywordStatement never sees that line.
        if (LambdaDetector.IsMultiLineLambda(ref line, lines, lineIndex, out int lambdaEndIndex))
        {
            if (StringHelper.LineStartsWith(line, 0, Keywords.LoopWhile, true, false, true) || StringHelper.LineStartsWith(line, 0, Keywords.LoopUntil, true, false, true))
            {
                if (data.DoLoopConditions.Count > 0)
                    data.DoLoopConditions.Pop();
                data.VariableScopes.Pop();
                if (data.BlockDepth > 0)
                    data.BlockDepth -= 1;
            }

            // The line keeps its indentation and gets a // prefix; the final pass turns that first
            // // of a comment line into #.
            line = StringHelper.GetIndentation(line) + "//" + line.TrimStart();
            for (int index = lineIndex + 1; index <= lambdaEndIndex; index++)
            {
                lines[index] = CommentHelper.CommentOut(lines[index]);
            }
            ConversionNotes.Add(NoteType.BlockLambda);
            return false;
        }

        StatementConverter.JoinContinuedLines(ref line, lines, lineIndex);

        // Inside a method every line is classified as Other, an executable statement, and the
        // declaration analysis is skipped.
        LineKind lineKind;
        if (data.InsideMethod)
            lineKind = LineKind.Other;
        else
            lineKind = LineAnalyzer.GetLineKind(line, accessModifier, lines, lineIndex, false);

        // An automatic property with no Implements clause is turned into a plain field and
        // reclassified.
        if (lineKind == LineKind.AutomaticProperty && StringHelper.IndexOfWord(line, Keywords.Implements, 0, true) == -1)
            StatementConverter.ConvertAutoPropertyToField(ref line, ref lineKind);

        LineOutcome outcome = ConvertDeclarationLine(ref line, state, data, lineKind, accessModifier, convertedCode, lines, lineIndex, isFragment, refParameters);
        if (outcome != LineOutcome.Proceed)
            return outcome == LineOutcome.Skip;

        bool isStatementLine = lineKind == LineKind.Other;
        bool isStatementOrField = isStatementLine || lineKind == LineKind.FieldDeclaration;

        // Control-character names, constants, string literals and operators are rewritten for
        // statements and fields before any expression work.
        if (isStatementOrField)
        {
            CreateHelperClasses.ReplaceControlChars(ref line, false, "ControlChars");
            CreateHelperClasses.ReplaceConstants(ref line, false, "Constants");
            StatementConverter.ConvertStringLiterals(ref line);
            CodeBlocks.ConvertOperators(ref line);
        }

        if (isStatementLine)
        {
            outcome = ConvertExecutableStatement(ref line, state, data, convertedCode, lines, lineIndex);
            if (outcome != LineOutcome.Proceed)
                return outcome == LineOutcome.Skip;
        }

        return ConvertExpressions(ref line, state, data, lineKind, convertedCode, lines, lineIndex, isFragment, refParameters, localCounts);
    }

    /// <summary>
    /// Converts member and type declarations by kind. Returns Proceed for kinds that still need
    /// expression conversion (fields, custom events whose end is not found, and any other kind).
    /// Returns Finish when the line is complete, and Skip when the line was emitted or replaced
    /// some other way.
    /// </summary>
    private static LineOutcome ConvertDeclarationLine(ref string line, LineState state, ConversionData data, LineKind lineKind, string accessModifier, StringBuilder convertedCode, List<string> lines, int lineIndex, bool isFragment, List<string> refParameters)
    {
        switch (lineKind)
        {
            case LineKind.AutomaticProperty:
                // ConvertAutomaticProperty inserts the replacement lines after InsertIndex, and
                // the original line is not written.
                StatementConverter.ConvertAutomaticProperty(line, lines, ref state.InsertIndex);
                return LineOutcome.Skip;

            case LineKind.AbstractMethodHeader:
            {
                ConvertAbstractMethod(ref line, data, convertedCode, lines, ref state.InsertIndex, accessModifier, isFragment, refParameters, out _, out bool bodySkipped);
                return bodySkipped ? LineOutcome.Skip : LineOutcome.Finish;
            }

            case LineKind.DelegateDeclaration:
            {
                // A delegate becomes a Python class that wraps a method and an optional instance.
                // invoke calls the method alone when the instance is None, and otherwise passes
                // the instance as the first argument. If the code model has no matching delegate,
                // the line is written as it is.
                string delegateName = LineAnalyzer.GetDelegateName(line);
                string delegateParameters = LineAnalyzer.GetDelegateParameters(line);
                DelegateSymbol delegateSymbol = CodeModel.Instance.FindDelegate(delegateName, TypeParser.ParseParameterList(delegateParameters));
                if (delegateSymbol == null)
                    return LineOutcome.Finish;

                string indent = StringHelper.GetIndentation(line);
                // Strips the outer parentheses from the parameter list. Example: (a, b) gives a,
                // b, so the method is def invoke(self, a, b): and the calls are self._method(a, b)
                // or self._method(self._instance, a, b).
                string parameters = delegateSymbol.Parameters.TrimStart('(').TrimEnd(')');
                string indent1 = indent + CodeGenerator.Indent;
                string indent2 = indent1 + CodeGenerator.Indent;
                string indent3 = indent2 + CodeGenerator.Indent;

                convertedCode.Append("\r\n" + indent + "class " + delegateName + ":");
                convertedCode.Append("\r\n" + indent1 + "def __init__(self, method, instance):");
                convertedCode.Append("\r\n" + indent2 + "self._method = method");
                convertedCode.Append("\r\n" + indent2 + "self._instance = instance");
                convertedCode.Append("\r\n");
                if (parameters.Length > 0)
                {
                    convertedCode.Append("\r\n" + indent1 + "def invoke(self, " + parameters + "):");
                    convertedCode.Append("\r\n" + indent2 + "if self._instance is None:");
                    convertedCode.Append("\r\n" + indent3 + "self._method(" + parameters + ")");
                    convertedCode.Append("\r\n" + indent2 + "else:");
                    convertedCode.Append("\r\n" + indent3 + "self._method(self._instance, " + parameters + ")");
                }
                else
                {
                    convertedCode.Append("\r\n" + indent1 + "def invoke(self):");
                    convertedCode.Append("\r\n" + indent2 + "if self._instance is None:");
                    convertedCode.Append("\r\n" + indent3 + "self._method()");
                    convertedCode.Append("\r\n" + indent2 + "else:");
                    convertedCode.Append("\r\n" + indent3 + "self._method(self._instance)");
                }
                return LineOutcome.Skip;
            }

            case LineKind.OlderStyleAPIDeclaration:
                // An older-style API declaration is kept only as a commented-out line, with a
                // note.
                line = CommentHelper.CommentOut(line);
                ConversionNotes.Add(NoteType.UnmanagedDLLAccessOlderStyle);
                return LineOutcome.Finish;

            case LineKind.MethodHeader:
            {
                // A true handled result means the header itself was replaced, for example an
                // omitted method whose header was removed.
                ConvertMethodHeader(ref line, data, convertedCode, lines, lineIndex, ref state.InsertIndex, isFragment, accessModifier, ref state.IsStatement, ref state.OpensBlock, refParameters, out bool handled, out _);
                return handled ? LineOutcome.Skip : LineOutcome.Finish;
            }

            case LineKind.ClassHeader:
                // A new type resets the type scope, and the block is marked in the list for later
                // matching. The header stays open in data until a line that is not part of the
                // base list arrives.
                ScopeTracker.ResetType();
                CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.ClassBlock);
                ConvertClassHeader(ref line, lineKind, data, ref state.IsStatement);
                return LineOutcome.Finish;

            case LineKind.StructureHeader:
                ScopeTracker.ResetType();
                CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.StructureBlock);
                ConvertStructureHeader(ref line, data, ref state.IsStatement);
                return LineOutcome.Finish;

            case LineKind.ModuleHeader:
                // A module is converted through the class-header path, with its kind passed along
                // so it is treated as a module.
                ScopeTracker.ResetType();
                CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.ModuleBlock);
                ConvertClassHeader(ref line, lineKind, data, ref state.IsStatement);
                return LineOutcome.Finish;

            case LineKind.InterfaceHeader:
                CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.InterfaceBlock);
                ConvertInterfaceHeader(ref line, data, ref state.IsStatement);
                return LineOutcome.Finish;

            case LineKind.EnumHeader:
                // An enum header opens a block and switches the following lines to enum-member
                // conversion. NeedsEnumImport adds the Enum import when the file is finished.
                data.BlockDepth++;
                data.InsideEnum = true;
                data.NeedsEnumImport = true;
                data.EnumConverter.ConvertHeader(ref line, accessModifier);
                data.InsideEnum = true;
                state.OpensBlock = true;
                state.IsStatement = false;
                return LineOutcome.Finish;

            case LineKind.CustomEvent:
            {
                // A custom event cannot be converted. When its end is found, the whole block is
                // commented out; otherwise the line goes on to later stages.
                ConversionNotes.Add(NoteType.EventCannotBeConvertedToPython);
                int endIndex = BlockFinder.FindEndOfCustomEvent(lines, lineIndex);
                if (endIndex > -1)
                {
                    line = CommentHelper.CommentOut(line);
                    for (int index = lineIndex + 1; index <= endIndex; index++)
                    {
                        lines[index] = CommentHelper.CommentOut(lines[index]);
                    }
                    return LineOutcome.Finish;
                }
                return LineOutcome.Proceed;
            }

            case LineKind.EventDeclaration:
                line = CommentHelper.CommentOut(line);
                ConversionNotes.Add(NoteType.EventCannotBeConvertedToPython);
                return LineOutcome.Finish;

            case LineKind.FieldDeclaration:
            {
                // Multiple declarators are split. The first stays on this line, and the rest is
                // inserted after InsertIndex, so it is converted as a line of its own in a later
                // iteration.
                state.IsDeclaration = true;
                DeclarationHelper.SplitMultipleDeclarations(accessModifier, ref line, out string remainingDeclaration);
                if (remainingDeclaration.Length > 0)
                {
                    state.InsertIndex++;
                    lines.Insert(state.InsertIndex, remainingDeclaration);
                }

                string typeName = TypeContext.Instance.GetCurrentTypeName();
                DeclarationConverter.ConvertFieldDeclaration(accessModifier, ref line, TypeContext.Instance.CurrentKind == TypeKind.DotNetStructType, TypeContext.Instance.IsModule, out _, typeName, false, data, out _, out _, out bool skipField);
                CodeModel.Instance.ConvertMembers(ref line, true);
                LibraryMapping.Instance.ConvertMembers(ref line, true);
                if (skipField)
                    return LineOutcome.Skip;

                // Records that typed fields were written, for use when the file is finished.
                if (Options.Python.AddTypeHints)
                    data.HasTypedFields = true;

                return LineOutcome.Proceed;
            }

            case LineKind.ImportsStatement:
            {
                ConvertImports(ref line, data, ref state.IsStatement, out bool skipImport);
                return skipImport ? LineOutcome.Skip : LineOutcome.Finish;
            }

            case LineKind.NamespaceStatement:
            {
                string namespaceName = LineAnalyzer.GetNamespaceName(line);
                // A dotted name such as A.B is never emitted itself. With or without a matching
                // end, the line is skipped.
                if (namespaceName.IndexOf('.') > -1)
                {
                    // A dotted namespace is split into nested namespaces:
                    int endIndex = BlockFinder.FindEndOfNamespace(lines, lineIndex);
                    if (endIndex > -1)
                    {
                        // Example: Namespace A.B at index i ending at index e. The old end line
                        // becomes the sentinel. The first part inserts Namespace A at i+1 and End
                        // Namespace at e+1. The second part inserts Namespace B at i+2 and End
                        // Namespace at e+2, which pushes A's end to e+3. The body, shifted down by
                        // two, sits between them, correctly nested.
                        string[] parts = namespaceName.Split('.');
                        lines[endIndex] = IGNORE_LINE;
                        int offset = 0;
                        foreach (string part in parts)
                        {
                            offset++;
                            lines.Insert(lineIndex + offset, "Namespace " + part);
                            lines.Insert(endIndex + offset, "End Namespace");
                        }
                    }
                    return LineOutcome.Skip;
                }

                // Global leaves the root namespace for the extent of this block and emits no
                // class. EndNamespace pushes the root namespace back once the namespace depth
                // returns to zero.
                data.BlockDepth++;
                if (namespaceName == "Global")
                {
                    if (ProjectSettings.Instance.RootNamespace.Length > 0)
                        TypeContext.Instance.PopNamespace();
                    data.InGlobalNamespace = true;
                    return LineOutcome.Skip;
                }

                // Any other namespace is emitted as a Python class of the same name, with an
                // inline comment that explains the replacement.
                TypeContext.Instance.PushNamespace(namespaceName);
                line = StringHelper.GetIndentation(line) + "class " + namespaceName + ":";
                CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.NamespaceBlock);
                state.InlineComment = "this class replaces the original namespace '" + namespaceName + "'";
                if (App.IsProjectConversion)
                    NamespaceRegistry.Register(namespaceName);
                return LineOutcome.Finish;
            }

            default:
                return LineOutcome.Proceed;
        }
    }

    /// <summary>
    /// Handles a line classified as an executable statement. Call keywords are dropped, and calls
    /// and members are resolved through the code model and the library map. Then come local
    /// declarations, keyword statements, setter value names and qualification of shared members.
    /// </summary>
    private static LineOutcome ConvertExecutableStatement(ref string line, LineState state, ConversionData data, StringBuilder convertedCode, List<string> lines, int lineIndex)
    {
        // A statement line always marks the state as being inside a method.
        data.InsideMethod = true;
        bool isLocalDeclaration = LineAnalyzer.IsLocalDeclaration(line);
        string firstWord = WordHelper.GetWordAt(line, 0);
        // Drops a leading Call keyword and keeps the indentation. Example: Call Save(1) becomes
        // Save(1).
        if (firstWord == "Call")
            line = StringHelper.GetIndentation(line) + line.TrimStart().Substring("Call".Length).TrimStart();

        CodeModel.Instance.ConvertCallTargets(ref line, isLocalDeclaration);
        // The current method rewrites assignments to its own return value before members are
        // converted.
        data.CurrentMethod.ConvertReturnValueAssignment(ref line);
        CodeModel.Instance.ConvertMembers(ref line, isLocalDeclaration);
        LibraryMapping.Instance.ConvertMembers(ref line, isLocalDeclaration);

        // A local declaration that ConvertLocalDeclaration reports as done is written as a
        // non-statement, with no keyword or expression stages.
        if (isLocalDeclaration)
        {
            state.IsDeclaration = true;
            ConvertLocalDeclaration(ref line, data, lines, lineIndex, ref state.InsertIndex, ref state.IsStatement, out bool done, out _);
            if (done)
            {
                state.IsStatement = false;
                return LineOutcome.Finish;
            }
        }

        data.CurrentMethod.ConvertStaticLocalAccess(ref line, lines, lineIndex, 0);

        // Keyword statements are tried only when the line is not a local declaration.
        if (!isLocalDeclaration)
        {
            LineOutcome outcome = ConvertKeywordStatement(ref line, state, data, firstWord, convertedCode, lines, lineIndex);
            if (outcome != LineOutcome.Proceed)
                return outcome;
        }

        // In a setter, the declared value parameter is renamed to value; when none is declared,
        // the implicit Value is renamed. This matches the value local that ConvertBlockStatement
        // registers for the setter.
        if (data.CurrentMethod.InSetter)
        {
            if (data.CurrentMethod.SetterValueName.Length > 0)
                line = StringHelper.ReplaceWord(line, data.CurrentMethod.SetterValueName, "value", true, false);
            else
                line = StringHelper.ReplaceWord(line, "Value", "value", true, true);
        }

        // Inside a type, shared members are qualified with the qualifier TypeContext supplies,
        // when there is one.
        if (TypeContext.Instance.TypeDepth > 0)
        {
            string qualifier = TypeContext.Instance.MemberQualifier;
            if (qualifier.Length > 0)
                SharedMemberAccess.Qualify(ref line, qualifier);
        }

        // Query syntax cannot be converted, so only a note is added.
        if (IsLinqQuery(line) || ExpressionConverter.ContainsQuerySyntax(line))
            ConversionNotes.Add(NoteType.NoEquivalentToLINQQueries);

        StatementConverter.FinishStatement(ref line);
        return LineOutcome.Proceed;
    }

    /// <summary>
    /// Dispatches on the first word. Block openers push a variable scope, an OpenBlocks entry and
    /// BlockDepth, and closers pop them. When tracking is on, the return-path tracker gets a branch
    /// per If, ElseIf, Else, Case and Catch. Returns Finish when the line is complete, Skip when it
    /// must not be written, and Proceed to let expression conversion continue.
    /// </summary>
    private static LineOutcome ConvertKeywordStatement(ref string line, LineState state, ConversionData data, string firstWord, StringBuilder convertedCode, List<string> lines, int lineIndex)
    {
        string trimmedLine = line.TrimStart();

        if (firstWord == Keywords.If)
        {
            // Else and End If are handled in ConvertBlockStatement, which swaps or pops this scope
            // and branch.
            data.BlockDepth++;
            data.OpenBlocks.Add(new BlockInfo(BlockType.IfBlock));
            StatementConverter.ConvertIf(ref line);
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.IfBlock);
            data.VariableScopes.Push();
            if (data.TrackReturnPaths)
                data.ReturnPaths.PushBranch(true);
            state.IsConditionHeader = true;
            state.OpensBlock = true;
            state.IsStatement = false;
            return LineOutcome.Proceed;
        }

        if (firstWord == Keywords.ElseIf)
        {
            // ElseIf continues the If block. It swaps the branch's variable scope for a fresh one
            // and adds no BlockDepth or OpenBlocks entry.
            StatementConverter.ConvertElseIf(ref line);
            state.ContinuesBlock = true;
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.ElseIfBlock);
            data.VariableScopes.Pop();
            data.VariableScopes.Push();
            if (data.TrackReturnPaths)
                data.ReturnPaths.NextBranch(false);
            state.IsConditionHeader = true;
            state.OpensBlock = true;
            state.IsStatement = false;
            return LineOutcome.Proceed;
        }

        if (firstWord == Keywords.For)
        {
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.ForBlock);
            // For Each has to be tested first, because its line also begins with the word For.
            if (StringHelper.LineStartsWith(trimmedLine, 0, Keywords.ForEach, false, false, true))
            {
                data.BlockDepth++;
                data.OpenBlocks.Add(new BlockInfo(BlockType.ForBlock));
                data.VariableScopes.Push();
                DeclarationConverter.ConvertForEachLoop(ref line, data, out _, out _, lines, lineIndex, convertedCode);
                state.OpensBlock = true;
                state.IsStatement = false;
            }
            else if (StringHelper.LineStartsWith(trimmedLine, 0, Keywords.For, false, false, true))
            {
                data.BlockDepth++;
                data.OpenBlocks.Add(new BlockInfo(BlockType.ForBlock));
                data.VariableScopes.Push();
                StatementConverter.ConvertForLoop(ref line, data.VariableScopes.Level, lines, lineIndex, convertedCode, out string loopVariable, out string stepExpression);
                // When ConvertForLoop reports a Step expression, AddForLoopStep rewrites the loop
                // for that step.
                if (stepExpression.Length > 0)
                    StatementConverter.AddForLoopStep(ref line, stepExpression, ref loopVariable, lines, lineIndex, convertedCode);
                state.OpensBlock = true;
                state.IsStatement = false;
            }
            return LineOutcome.Proceed;
        }

        if (firstWord == Keywords.Next)
        {
            // Next closes a For block. BlockDepth is lowered here, and ClosedBlock makes
            // FinishLine close the OpenBlocks entry instead of writing Next.
            data.VariableScopes.Pop();
            if (data.BlockDepth > 0)
                data.BlockDepth -= 1;
            state.ClosedBlock = BlockType.ForBlock;
            state.IsStatement = false;
            return LineOutcome.Finish;
        }

        if (firstWord == Keywords.While)
        {
            data.BlockDepth++;
            data.OpenBlocks.Add(new BlockInfo(BlockType.WhileBlock));
            data.VariableScopes.Push();
            // While loops mark their header as a condition so that ConvertConditions runs on it
            // later.
            StatementConverter.ConvertWhileLoop(ref line, lines, lineIndex, convertedCode);
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.WhileBlock);
            state.IsConditionHeader = true;
            state.OpensBlock = true;
            state.IsStatement = false;
            return LineOutcome.Proceed;
        }

        if (firstWord == Keywords.Do)
        {
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.DoBlock);
            // Do While and Do Until are converted like While loops. Their DoLoopConditions entry
            // is false, because the condition stays in the header and no condition variable is
            // needed.
            if (StringHelper.LineStartsWith(trimmedLine, 0, Keywords.DoWhile, false, false, true) || StringHelper.LineStartsWith(trimmedLine, 0, Keywords.DoUntil, false, false, true))
            {
                data.BlockDepth++;
                data.OpenBlocks.Add(new BlockInfo(BlockType.DoBlock));
                data.VariableScopes.Push();
                data.DoLoopConditions.Push(false);
                StatementConverter.ConvertWhileLoop(ref line, lines, lineIndex, convertedCode);
                state.IsConditionHeader = true;
                state.OpensBlock = true;
                state.IsStatement = false;
                return LineOutcome.Proceed;
            }

            // Any other line that starts with Do but is not a bare Do is treated as an ordinary
            // statement.
            if (trimmedLine != Keywords.Do)
                return LineOutcome.Proceed;

            // A loop with the condition at the bottom uses a condition variable:
            data.BlockDepth++;
            data.OpenBlocks.Add(new BlockInfo(BlockType.DoBlock));
            data.VariableScopes.Push();
            data.DoLoopConditions.Push(true);
            string indent = StringHelper.GetIndentation(line);
            // The counter counts every open Do loop, so nested bottom-tested loops get numbered
            // variables. Example: an outer bare Do writes loop_condition = True and while
            // loop_condition:. A bare Do inside it, with the count at 2, writes loop_condition2 =
            // True and while loop_condition2:.
            if (data.DoLoopConditions.Count > 1)
            {
                convertedCode.Append("\r\n" + indent + "loop_condition" + data.DoLoopConditions.Count + " = True");
                line = indent + "while loop_condition" + data.DoLoopConditions.Count + ":";
            }
            else
            {
                convertedCode.Append("\r\n" + indent + "loop_condition = True");
                line = indent + "while loop_condition:";
            }
            state.OpensBlock = true;
            state.IsStatement = false;
            return LineOutcome.Finish;
        }

        if (firstWord == Keywords.Loop)
        {
            if (StringHelper.LineStartsWith(trimmedLine, 0, Keywords.LoopUntil, false, false, true))
            {
                data.VariableScopes.Pop();
                // The condition is named by the depth its Do had, before this loop's entry goes.
                int depth = data.DoLoopConditions.Count;
                if (data.DoLoopConditions.Count > 0)
                    data.DoLoopConditions.Pop();
                if (data.BlockDepth > 0)
                    data.BlockDepth -= 1;

                // Takes the text after Loop Until as the condition. When the condition is empty,
                // the line is left to the later stages.
                string condition = line.TrimStart().Substring("Loop Until".Length).TrimStart();
                if (condition.Length <= 0)
                    return LineOutcome.Proceed;

                condition = LineHelper.SimplifyCondition(condition);
                // Until false never ends the loop, and loop_condition stays True, so no assignment
                // is needed and the line is dropped; the loop's block still closes.
                if (condition == "false")
                {
                    data.OpenBlocks.RemoveAt(data.OpenBlocks.Count - 1);
                    line = IGNORE_LINE;
                    return LineOutcome.Finish;
                }

                // Example: Loop Until x > 5 that closes the Do entered at depth 2 becomes
                // loop_condition2 = not(x > 5), at the Loop line's indentation.
                if (depth > 1)
                    line = StringHelper.GetIndentation(line) + "loop_condition" + depth + " = not(" + condition + ")";
                else
                    line = StringHelper.GetIndentation(line) + "loop_condition = not(" + condition + ")";

                // The Do entry is removed here and ClosedBlock is not set, so FinishLine writes
                // the assignment as an ordinary line.
                data.OpenBlocks.RemoveAt(data.OpenBlocks.Count - 1);
                return LineOutcome.Proceed;
            }

            if (StringHelper.LineStartsWith(trimmedLine, 0, Keywords.LoopWhile, false, false, true))
            {
                data.VariableScopes.Pop();
                // The condition is named by the depth its Do had, before this loop's entry goes.
                int depth = data.DoLoopConditions.Count;
                if (data.DoLoopConditions.Count > 0)
                    data.DoLoopConditions.Pop();
                if (data.BlockDepth > 0)
                    data.BlockDepth -= 1;

                string condition = line.TrimStart().Substring("Loop While".Length).TrimStart();
                if (condition.Length <= 0)
                    return LineOutcome.Proceed;

                condition = LineHelper.SimplifyCondition(condition);
                // While true never ends the loop, and loop_condition stays True, so the line is
                // dropped; the loop's block still closes.
                if (condition == "true")
                {
                    data.OpenBlocks.RemoveAt(data.OpenBlocks.Count - 1);
                    line = IGNORE_LINE;
                    return LineOutcome.Finish;
                }

                // Example: Loop While i < n that closes the only open Do becomes loop_condition =
                // i < n.
                if (depth > 1)
                    line = StringHelper.GetIndentation(line) + "loop_condition" + depth + " = " + condition;
                else
                    line = StringHelper.GetIndentation(line) + "loop_condition = " + condition;

                data.OpenBlocks.RemoveAt(data.OpenBlocks.Count - 1);
                return LineOutcome.Proceed;
            }

            // Any other line that starts with Loop but is not a bare Loop is treated as an
            // ordinary statement.
            if (trimmedLine != Keywords.Loop)
                return LineOutcome.Proceed;

            // A bare Loop closes its Do. All bookkeeping is unwound and the line is skipped,
            // because the while body ends by indentation.
            if (data.DoLoopConditions.Count > 0)
                data.DoLoopConditions.Pop();
            data.VariableScopes.Pop();
            if (data.BlockDepth > 0)
                data.BlockDepth -= 1;
            data.OpenBlocks.RemoveAt(data.OpenBlocks.Count - 1);
            return LineOutcome.Skip;
        }

        if (firstWord == Keywords.Case)
        {
            ConvertCase(ref line, data, lines, lineIndex, ref state.IsStatement, ref state.OpensBlock, ref state.ContinuesBlock, out bool finished);
            return finished ? LineOutcome.Finish : LineOutcome.Proceed;
        }

        // BlockDepth rises once for the Select itself, and once more when it stays a Select rather
        // than becoming if/elif. End Select undoes both: once through the closed-block rule and
        // once when it pops SelectBlocks.
        if (firstWord == "Select")
        {
            data.BlockDepth++;
            data.VariableScopes.Push();
            state.IsStatement = false;
            data.IsFirstCase = true;

            // When the match-statement option is off, a Select on a call is evaluated once into a
            // temporary. Example: for Select Case GetKind(), the assignment to the temporary is
            // converted as a fragment and appended first, and the line becomes Select Case
            // followed by the temporary's name.
            if (!Options.Python.UseMatchStatement)
            {
                string selectExpression;
                if (StringHelper.LineStartsWith(line, 0, Keywords.SelectCase, true, false, true))
                    selectExpression = line.TrimStart().Substring(Keywords.SelectCase.Length).TrimStart();
                else if (StringHelper.LineStartsWith(line, 0, "Select", true, false, true))
                    selectExpression = line.TrimStart().Substring("Select".Length).TrimStart();
                else
                    selectExpression = "";

                if (selectExpression.Length > 0)
                {
                    // Calls are evaluated once into a temporary variable:
                    if (TextHelper.Contains(selectExpression, "()") || CodeModel.Instance.IsMethodCall(selectExpression))
                    {
                        string indent = StringHelper.GetIndentation(line);
                        string tempVariable = CodeGenerator.SelectVariableName;
                        string assignment = indent + tempVariable + " = " + selectExpression;
                        convertedCode.Append("\r\n" + PerformPythonAdjustments(assignment, true, null, false));
                        line = indent + "Select Case " + tempVariable;
                    }
                }
            }

            StatementConverter.ConvertSelect(ref line, lines, lineIndex, data.SelectBlocks, data.WithExpressions, ref state.OpensBlock, out bool convertedToIf);
            if (!convertedToIf)
                data.BlockDepth++;
            // The OpenBlocks entry records whether the Select became an if chain. In that case the
            // Select line itself is not written, and the Case lines form the if/elif headers.
            data.OpenBlocks.Add(new BlockInfo(BlockType.SelectBlock, convertedToIf));
            return convertedToIf ? LineOutcome.Skip : LineOutcome.Proceed;
        }

        if (firstWord == Keywords.Catch)
        {
            // Catch swaps in a fresh variable scope for its body and continues the Try block; the
            // tracker advances to a branch that is not an else branch.
            data.VariableScopes.Pop();
            data.VariableScopes.Push();
            DeclarationConverter.ConvertCatch(ref line, data);
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.CatchBlock);
            state.ContinuesBlock = true;
            state.OpensBlock = true;
            state.IsStatement = false;
            if (data.TrackReturnPaths)
                data.ReturnPaths.NextBranch(false);
            return LineOutcome.Proceed;
        }

        if (firstWord == Keywords.Throw)
        {
            // Only the first Throw becomes raise. A throw also means this path does not reach the
            // end of the function.
            line = StringHelper.ReplaceFirst(line, Keywords.Throw, "raise", false, false, true);
            if (data.TrackReturnPaths)
                data.ReturnPaths.ReachesEnd = false;
            return LineOutcome.Proceed;
        }

        if (firstWord == Keywords.With)
        {
            // The With line is dropped after ConvertWithBlock pushes its expression for the lines
            // inside the block.
            ConvertWithBlock(ref line, data, lines, lineIndex, convertedCode);
            return LineOutcome.Skip;
        }

        if (firstWord == Keywords.RaiseEvent)
        {
            // RaiseEvent Foo(x) becomes Foo(x), so the event is invoked like a call.
            line = StringHelper.ReplaceFirst(line, Keywords.RaiseEvent + " ", "", false, false, true);
            return LineOutcome.Proceed;
        }

        if (firstWord == Keywords.AddHandler)
        {
            ConversionNotes.Add(NoteType.NoEquivalentToAddHandler);
            return LineOutcome.Proceed;
        }

        if (firstWord == Keywords.RemoveHandler)
        {
            ConversionNotes.Add(NoteType.NoEquivalentToRemoveHandler);
            return LineOutcome.Proceed;
        }

        if (StringHelper.EqualsKeyword(firstWord, Keywords.Yield))
        {
            ConversionNotes.Add(NoteType.NoEquivalentToYield);
            return LineOutcome.Proceed;
        }

        // Resume, On Error GoTo and GoTo have no equivalent. They get a note and are written
        // without further conversion.
        if (firstWord == "Resume")
        {
            ConversionNotes.Add(NoteType.NoEquivalentToResume);
            return LineOutcome.Finish;
        }

        if (StringHelper.LineStartsWith(trimmedLine, 0, "On Error GoTo", false, false, true))
        {
            ConversionNotes.Add(NoteType.OnErrorGoTo);
            return LineOutcome.Finish;
        }

        if (firstWord == "GoTo")
        {
            ConversionNotes.Add(NoteType.NoGoto);
            return LineOutcome.Finish;
        }

        // Labels are kept as they are:
        if (TextHelper.EndsWith(trimmedLine, ':'))
            return LineOutcome.Finish;

        // SyncLock gets a note and opens a block with no lock. Using pushes a scope and is
        // converted by DeclarationConverter.ConvertUsing.
        if (firstWord == Keywords.SyncLock)
        {
            data.BlockDepth++;
            ConversionNotes.Add(NoteType.SyncLockBlock);
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.SyncLockBlock);
            data.OpenBlocks.Add(new BlockInfo(BlockType.SyncLockBlock));
            state.OpensBlock = true;
            state.IsStatement = false;
        }
        else if (firstWord == Keywords.Using)
        {
            data.BlockDepth++;
            data.VariableScopes.Push();
            DeclarationConverter.ConvertUsing(ref line);
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.UsingBlock);
            data.OpenBlocks.Add(new BlockInfo(BlockType.UsingBlock));
        }
        else
        {
            // Any other statement is handled as a possible assignment, which may insert lines
            // after InsertIndex.
            DeclarationHelper.ConvertAssignmentStatement(ref line, lines, ref state.InsertIndex);
        }

        return LineOutcome.Proceed;
    }

    /// <summary>
    /// Final stage for one line: expression rewrites in a fixed order. Most steps apply to
    /// statements and fields; some only to executable statements. The code-model converters may
    /// take over a line entirely, by appending output or inserting lines, and report it as handled.
    /// Then true is returned and the line is not written.
    /// </summary>
    private static bool ConvertExpressions(ref string line, LineState state, ConversionData data, LineKind lineKind, StringBuilder convertedCode, List<string> lines, int lineIndex, bool isFragment, List<string> refParameters, Dictionary<string, int> localCounts)
    {
        bool isStatementLine = lineKind == LineKind.Other;
        bool isStatementOrField = isStatementLine || lineKind == LineKind.FieldDeclaration;

        if (isStatementOrField)
        {
            DeclarationConverter.ConvertArrayInitializers(ref line, convertedCode, data, isFragment);
            if (line.IndexOf('0') > -1)
                StatementConverter.ConvertNumericLiterals(ref line);
            StatementConverter.ConvertComparisonOperators(ref line);
            StatementConverter.ConvertLogicalOperators(ref line);
        }

        if (isStatementOrField)
        {
            // Object creation can only occur with a '(' on the line, so the check is a quick
            // filter.
            if (line.IndexOf('(') > -1)
                DeclarationConverter.ConvertObjectCreation(ref line);
        }

        // Identifiers and string literals are converted for every kind of line, declarations
        // included.
        NameConverter.ConvertIdentifiers(ref line, state.IsDeclaration);
        StringConverter.ConvertStringLiterals(ref line);

        if (isStatementOrField)
        {
            MemberConverter.ConvertPropertyAccess(ref line, false);
            if (line.IndexOf('.') > -1)
                DeclarationConverter.ConvertQualifiedNames(ref line);

            // The current type's name is passed on, so member lookups resolve against the
            // enclosing type.
            string typeName = TypeContext.Instance.GetCurrentTypeName();
            if (line.IndexOf('.') > -1)
            {
                LibraryMapping.Instance.ConvertQualifiedMembers(ref line, state.IsDeclaration, typeName);
                LibraryMapping.Instance.ConvertLibraryCalls(ref line, convertedCode, lines, ref state.InsertIndex, state.IsDeclaration, typeName, localCounts, ref state.ContinuesBlock, state.IsStatement, data);
                LibraryMapping.Instance.ConvertLibraryProperties(ref line, state.IsDeclaration, typeName);
            }

            if (TypeContext.Instance.TypeDepth > 0)
                StatementConverter.QualifyMembers(ref line, false);

            // By-reference arguments are wrapped only in executable statements, using the ref
            // parameter names collected from the method header.
            if (isStatementLine)
                DeclarationConverter.ConvertRefArguments(ref line, refParameters);

            bool handled;
            // The first of these converters to report handled ends the line. Their order therefore
            // decides which one wins when a line matches several.
            CodeModel.Instance.ConvertMethodCalls(ref line, convertedCode, typeName, lines, lineIndex, ref state.InsertIndex, state.IsDeclaration, localCounts, out handled, ref state.ContinuesBlock, state.IsStatement, data);
            if (handled)
                return true;

            CodeModel.Instance.ConvertPropertyCalls(ref line, convertedCode, typeName, lines, lineIndex, ref state.InsertIndex, state.IsDeclaration, localCounts, out handled, ref state.ContinuesBlock, state.IsStatement, data);
            if (handled)
                return true;

            CodeModel.Instance.ConvertStaticCalls(ref line, convertedCode, typeName, lines, ref state.InsertIndex, state.IsDeclaration, localCounts, out handled, ref state.ContinuesBlock, state.IsStatement, data);
            if (handled)
                return true;

            if (line.IndexOf('.') > -1)
            {
                CodeModel.Instance.ConvertQualifiedCalls(ref line, convertedCode, typeName, lines, ref state.InsertIndex, state.IsDeclaration, localCounts, out handled, ref state.ContinuesBlock, state.IsStatement, data);
                if (handled)
                    return true;
            }

            if (line.IndexOf('(') > -1)
                DeclarationConverter.ConvertCollectionInitializers(ref line, convertedCode);
        }

        // A return statement ends this path for the return-path tracker, and the current method
        // then rewrites it.
        if (isStatementLine && StringHelper.LineStartsWith(line, 0, "return ", true, false, true))
        {
            if (data.TrackReturnPaths)
                data.ReturnPaths.ReachesEnd = false;
            if (data.CurrentMethod != null)
                data.CurrentMethod.ConvertReturnStatement(ref line);
        }

        if (isStatementOrField)
        {
            StatementConverter.ConvertNothingChecks(ref line);
            string typeName = TypeContext.Instance.GetCurrentTypeName();
            DeclarationConverter.ConvertTypeConversions(ref line);
            // Compound assignment operators are rewritten only when the line contains '='.
            if (line.IndexOf('=') > -1)
                StatementConverter.ConvertAssignmentOperators(ref line);

            bool handled;
            CodeModel.Instance.ConvertAssignments(ref line, typeName, convertedCode, lines, lineIndex, ref state.InsertIndex, state.IsDeclaration, out handled, localCounts, data);
            if (handled)
                return true;

            CodeModel.Instance.ConvertPropertyAssignments(ref line, typeName, convertedCode, lines, lineIndex, ref state.InsertIndex, state.IsDeclaration, out handled, localCounts, data);
            if (handled)
                return true;

            if (line.IndexOf('.') > -1)
            {
                CodeModel.Instance.ConvertQualifiedAssignments(ref line, typeName, convertedCode, lines, ref state.InsertIndex, state.IsDeclaration, out handled, localCounts, data);
                if (handled)
                    return true;
            }

            if (isStatementLine)
            {
                CodeModel.Instance.ConvertEventCalls(ref line, typeName, convertedCode, lines, lineIndex, ref state.InsertIndex, state.IsDeclaration, out handled, localCounts, data);
                if (handled)
                    return true;
            }

            // ReDim cannot be converted; a note says whether Preserve was used.
            if (StringHelper.LineStartsWith(line, 0, Keywords.ReDimPreserve, true, false, true))
                ConversionNotes.Add(NoteType.ReDimPreserve);
            else if (StringHelper.LineStartsWith(line, 0, Keywords.ReDim, true, false, true))
                ConversionNotes.Add(NoteType.ReDimCouldNotBeResolved);

            // The condition of an If, ElseIf, While or Do While header is rewritten.
            if (state.IsConditionHeader)
                DeclarationConverter.ConvertConditions(ref line);

            // Named arguments are only checked for, with a note; they are not converted.
            if (line.IndexOf(':') > -1)
                CheckNamedArguments(line);

            if (line.IndexOf('_') > -1)
                StatementConverter.ConvertLineContinuations(ref line);

            if (StringHelper.IndexOfWord(line, "Like", 0, true) > -1)
                ConversionNotes.Add(NoteType.LikeOperator);

            if (StringHelper.IndexOfWord(line, "GoTo", 0, true) > -1)
                ConversionNotes.Add(NoteType.NoGoto);

            // The declaration flag is passed along with division, because declarations are
            // converted differently.
            if (line.IndexOf('/') > -1)
                StatementConverter.ConvertDivision(ref line, state.IsDeclaration);

            StatementConverter.ConvertArithmeticOperators(ref line);

            if (line.IndexOf('(') > -1)
            {
                StatementConverter.ConvertArrayAccess(ref line);
                StatementConverter.ConvertMethodCalls(ref line);
            }

            if (line.IndexOf('{') > -1)
                DeclarationConverter.ConvertArrayLiterals(ref line, state.IsDeclaration, data.CurrentMethod);

            // With Option Compare Text in effect, string comparisons are rewritten.
            if (OptionStatements.CompareText)
                StatementConverter.ConvertStringComparisons(ref line);

            if (line.IndexOf('(') > -1)
                StatementConverter.ConvertCasts(ref line);

            ExpressionConverter.ConvertStringMethods(ref line);
            ExpressionConverter.ConvertConversionFunctions(ref line);
            ExpressionConverter.ConvertCollectionMethods(ref line);
            CodeBlocks.ConvertIncrementOperators(ref line);
            CodeBlocks.ConvertConcatenation(ref line);
        }

        if (isStatementOrField)
        {
            // When ConvertSingleLineIf turns a single-line If into a block header, a scope and
            // BlockDepth are pushed as for a block If. With tracking on, the tracker gets
            // NextBranch(true) and then a new branch.
            StatementConverter.ConvertSingleLineIf(ref line, convertedCode, lines, lineIndex, ref state.ContinuesBlock, out bool opensBlock);
            if (opensBlock)
            {
                data.VariableScopes.Push();
                data.BlockDepth++;
                if (data.TrackReturnPaths)
                {
                    data.ReturnPaths.NextBranch(true);
                    data.ReturnPaths.PushBranch(true);
                }
            }
        }

        if (isStatementLine)
        {
            DeclarationConverter.ConvertIsOperators(ref line);
            CodeBlocks.ConvertTernaryExpressions(ref line);
            CodeBlocks.ConvertNullCoalescing(ref line);
            ExpressionConverter.ConvertTypeOf(ref line);
            ExpressionConverter.ConvertNameOf(ref line);
        }

        // Type aliases expanded at the start of ConvertCodeLine are put back.
        CodeModel.Instance.RestoreImportAliases(ref line, data.ImportAliases);

        if (isStatementOrField)
        {
            CodeBlocks.ConvertCharacterLiterals(ref line);
            ExpressionConverter.ConvertNewExpressions(ref line);
            // Any new that is left after the conversions above is removed, because Python creates
            // objects by calling the class.
            line = StringHelper.ReplaceWord(line, "new ", "", true, true);
        }

        if (isStatementLine)
        {
            ExpressionConverter.ConvertMathFunctions(ref line);
            // Once set, the math import flag is never cleared during the pass.
            if (!data.NeedsMathImport)
                data.NeedsMathImport = StringHelper.IndexOfWord(line, "math.", 0, true) > -1;
            ExpressionConverter.ConvertRandom(ref line);
            ExpressionConverter.ConvertDateTime(ref line);
        }

        return false;
    }

    /// <summary>
    /// Writes a converted line and settles block closing. The order is: record where the method's
    /// output starts, flush notes, let the innermost block emit text before it closes, write the
    /// line and its inline comment, then close and remove the block.
    /// </summary>
    private static void FinishLine(LineState state, ConversionData data, StringBuilder convertedCode, bool isFragment, bool flushNotes)
    {
        // Set once, at the first line written inside a method; it is reset to -1 when a type ends.
        if (data.InsideMethod && data.MethodStartPosition == -1)
            data.MethodStartPosition = convertedCode.Length;

        // Notes are appended ahead of the line they belong to. A fragment flushes only when
        // flushNotes is set.
        if (!isFragment | flushNotes)
            ConversionNotes.Flush(convertedCode);

        if (data.OpenBlocks.Count > 0 && state.ClosedBlock != BlockType.None)
            data.OpenBlocks[data.OpenBlocks.Count - 1].BeforeClose(state.Line, convertedCode, state.ClosedBlock);

        // Lines that end a type, enum or namespace are not written, and neither is their inline
        // comment.
        if (!(state.EndOfClass | state.EndOfStructure | state.EndOfInterface | state.EndOfEnum | state.EndOfNamespace))
        {
            if (state.ClosedBlock == BlockType.None && !state.EndOfMethod)
            {
                // The first line is written without a leading CRLF, so the output does not start
                // with a blank line.
                if (convertedCode.Length == 0)
                {
                    convertedCode.Append(state.Line);
                }
                else
                {
                    convertedCode.Append("\r\n" + state.Line);
                    // PendingLines go directly after the line just written, and the list is then
                    // emptied.
                    if (data.PendingLines != null && data.PendingLines.Count > 0)
                    {
                        foreach (string pendingLine in data.PendingLines)
                        {
                            convertedCode.Append("\r\n" + pendingLine);
                        }
                        data.PendingLines.Clear();
                    }
                }
            }

            if (state.InlineComment.Length > 0)
            {
                // While a header is open, the inline comment is held, because the header's base
                // list or colon still follows on the same output line.
                if (data.InClassHeader || data.InStructureHeader || data.InInterfaceHeader)
                    data.PendingInlineComment = state.InlineComment;
                else
                    convertedCode.Append(" " + CommentHelper.CommentMarker + state.InlineComment);
            }
            state.InlineComment = "";
        }

        if (data.OpenBlocks.Count > 0 && state.ClosedBlock != BlockType.None)
        {
            BlockInfo closedBlock = data.OpenBlocks[data.OpenBlocks.Count - 1];
            closedBlock.Close(state.Line, convertedCode, state.ClosedBlock);
            data.OpenBlocks.RemoveAt(data.OpenBlocks.Count - 1);

            // Leaving a Finally: return tracking was switched off when the Finally began, and its
            // previous value was saved. It is restored only when no enclosing Try is also in its
            // Finally, so tracking stays off across nested finally blocks.
            if (closedBlock.InFinally && !data.TrackReturnPaths && closedBlock.SavedReturnTracking)
            {
                bool insideOtherFinally = false;
                foreach (BlockInfo block in data.OpenBlocks)
                {
                    if (block.Type == BlockType.TryBlock && block.InFinally)
                    {
                        insideOtherFinally = true;
                        break;
                    }
                }
                if (!insideOtherFinally)
                    data.TrackReturnPaths = closedBlock.SavedReturnTracking;
            }
        }
    }

    /// <summary>
    /// Second pass over the main pass's output. Each code line gets Python spelling, and code lines
    /// are counted against the line limit. Comment lines get # markers, and internal marker strings
    /// are removed from the whole text. StringConverter.CloseHoles and OutputCleanup.Finish run
    /// last.
    /// </summary>
    public static string PerformFinalPass(string sourceCode, string filePath, bool ignoreLineLimit = false)
    {
        int startTickCount = Environment.TickCount;
        StringBuilder convertedCode = new StringBuilder();
        List<string> lines = new List<string>(StringHelper.SplitLines(sourceCode));
        int lineCount = 0;
        bool logProgress = ProgressLog.Enabled;
        int lineIndex = -1;

        while (lineIndex < lines.Count - 1)
        {
            if (App.CancelConversion)
                return "";

            lineIndex++;
            // A copy of the index is what HandleMultiLineStatement may move; the loop's own index
            // is unaffected.
            int currentIndex = lineIndex;
            string line = lines[lineIndex].TrimEnd('\r');
            if (line == IGNORE_LINE)
                continue;

            if (logProgress)
                ProgressLog.LogLine(line, "FinalPass", filePath, false);

            // Notes are reset per line and flushed right after the line's conversion, so they come
            // out ahead of the line.
            ConversionNotes.Reset();
            string inlineComment = "";

            try
            {
                bool isComment = false;
                if (line.Trim().Length != 0)
                {
                    // Import markers are processed before the comment test, on every non-blank
                    // line.
                    ImportMarkers.Process(ref line);
                    if (StringHelper.LineStartsWith(line, 0, CommentHelper.CommentMarker, true, true, true))
                    {
                        isComment = true;
                    }
                    else
                    {
                        // Only non-blank lines that are not comments count, and the pre-increment
                        // counts the first one as 1. When the limit is reached the loop stops, and
                        // the text so far still goes through the final steps below.
                        if (!ignoreLineLimit && App.IsFreeEdition && App.LineLimitReached(++lineCount, convertedCode))
                            break;

                        App.ExamineLineConvert = line;

                        // Directive lines are not converted here, but they are still finalized and
                        // written.
                        if (!(line.IndexOf('#') > -1 && StringHelper.LineStartsWith(line, 0, '#', true)))
                        {
                            ConvertFinalPassLine(ref line, out inlineComment);
                            ConversionNotes.Flush(convertedCode);

                            // When HandleMultiLineStatement reports true, this line is not written
                            // in this iteration.
                            if (LineHelper.HandleMultiLineStatement(line, lines, ref currentIndex, inlineComment))
                                continue;

                            StatementConverter.ConvertBuiltInFunctions(ref line);
                            StatementConverter.ConvertRemainingKeywords(ref line);
                        }
                    }
                }

                // Every line, including comments and blank lines, is finalized and loses its
                // trailing whitespace.
                DeclarationConverter.FinalizeLine(ref line);
                line = StringHelper.TrimTrailingWhitespace(line);

                // Example: a comment line written as //  note, after CommentConverter has run, has
                // its first // replaced, giving #  note.
                if (isComment)
                {
                    CommentConverter.ConvertCommentLine(ref line, ref inlineComment);
                    line = StringHelper.ReplaceFirst(line, "//", "#", false, false, true);
                }

                // The length and '.' tests are quick filters before the qualifier prefix is
                // removed.
                if (line.IndexOf('.') > -1 && line.Length > "TangibleGlobalScope".Length)
                    line = StringHelper.ReplaceWord(line, "TangibleGlobalScope.", "", true, true);

                if (convertedCode.Length == 0)
                    convertedCode.Append(line);
                else
                    convertedCode.Append("\r\n" + line);

                if (inlineComment.Length > 0)
                    convertedCode.Append(" #" + inlineComment);
            }
            catch
            {
                ConversionNotes.AddException(convertedCode);
            }
        }

        // Both internal marker strings are removed from the whole output at once.
        convertedCode.Replace("TangibleTempFlag_", "");
        convertedCode.Replace(TempPrivatePrefix, "");

        if (logProgress)
            ProgressLog.LogElapsed(filePath, Environment.TickCount - startTickCount, "FP");

        string result = StringConverter.CloseHoles(convertedCode.ToString());
        OutputCleanup.Finish(ref result);

        // The configured header comment is prepended only for real files, which have a non-empty
        // path.
        if (filePath.Length > 0 && Options.Settings.HeaderComment.Length > 0)
            return Options.Settings.HeaderComment + result;

        return result;
    }

    /// <summary>
    /// Rewrites one non-comment line into Python spelling. The word replacements come first. null
    /// must become None before the comparison replacements, which match that result. Example: if x
    /// == null: becomes if x == None: and then if x is None:.
    /// </summary>
    private static void ConvertFinalPassLine(ref string line, out string inlineComment)
    {
        CommentHelper.ExtractInlineComment(ref line, out inlineComment);

        line = StringHelper.ReplaceFirst(line, "temp_map_init", "", true, true, true);
        line = StringHelper.ReplaceWord(line, "true", "True", true, true);
        line = StringHelper.ReplaceWord(line, "false", "False", true, true);
        line = StringHelper.ReplaceWord(line, "this", "self", true, true);
        line = StringHelper.ReplaceWord(line, "null", "None", true, true);
        line = StringHelper.ReplaceWord(line, " == None", " is None", true, true);
        line = StringHelper.ReplaceWord(line, "== None", " is None", true, true);
        line = StringHelper.ReplaceWord(line, " != None", " is not None", true, true);
        line = StringHelper.ReplaceWord(line, "!= None", " is not None", true, true);
        // Constructor calls on base become calls to the parent's __init__. ConvertBaseReferences
        // handles the remaining uses of base.
        line = StringHelper.ReplaceWord(line, "base(", "super().__init__(", true, true);
        line = StringHelper.ReplaceWord(line, "base.New(", "super().__init__(", true, true);

        ConvertBaseReferences(ref line);

        StringConverter.ConvertFormatStrings(ref line);
        StatementConverter.ConvertStringFormatting(ref line);
        StatementConverter.ConvertNullChecks(ref line);
        DeclarationConverter.ConvertStringFunctions(ref line);
        StatementConverter.ConvertIncrementOperators(ref line);
        StatementConverter.ConvertTernaryExpressions(ref line);
        ConversionFunctions.Convert(ref line);
        // Literals the main pass did not reach (it takes lines with a '0') lose their type suffix.
        StatementConverter.ConvertNumericLiterals(ref line);
        CodeBlocks.ConvertBooleanOperators(ref line);
        LineHelper.ConvertCasts(ref line);

        ConvertLambdas(ref line);

        StatementConverter.ConvertStringConcatenation(ref line);
        DictionaryConverter.ConvertAccess(ref line);
        CodeBlocks.ConvertComparisonChains(ref line);
    }

    /// <summary>
    /// Rewrites each remaining base word according to what follows it. base.Name( becomes
    /// super().Name(, while base.Name without a call becomes self.Name. base[args] becomes super(),
    /// and the indexer is converted using the number of arguments. A base at the very end of the
    /// line is left alone.
    /// </summary>
    private static void ConvertBaseReferences(ref string line)
    {
        int basePosition = -1;
        while ((basePosition = StringHelper.IndexOfWord(line, "base", basePosition + 1, true)) > -1)
        {
            if (basePosition + "base".Length < line.Length)
            {
                char nextChar = StringHelper.NextNonSpaceChar(line, basePosition + "base".Length);
                if (nextChar == '.')
                {
                    int memberStart = basePosition + "base".Length + 1;
                    string memberName = WordHelper.GetWordAt(line.Substring(memberStart), 0);
                    if (StringHelper.NextNonSpaceChar(line, memberStart + memberName.Length) == '(')
                        line = TextHelper.ReplaceAt(line, basePosition, "base".Length, "super()");
                    else
                        line = TextHelper.ReplaceAt(line, basePosition, "base".Length, "self");
                }
                else if (nextChar == '[')
                {
                    int openBracket = line.IndexOf('[', basePosition);
                    int closeBracket = BracketHelper.FindClosingBracket(line, openBracket);
                    if (closeBracket > -1)
                    {
                        // Example: base[i, j] splits into two arguments outside brackets, so
                        // ConvertIndexerCall receives a count of 2.
                        int argumentCount = StringHelper.SplitOutsideBrackets(BracketHelper.GetBracketContents(line, openBracket, closeBracket), ',', false).Length;
                        line = TextHelper.ReplaceAt(line, basePosition, "base".Length, "super()");
                        IndexerConverter.ConvertIndexerCall(ref line, basePosition + "base()".Length, argumentCount, "get", "set");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns arrows outside strings into Python lambdas; each search resumes one past the previous
    /// arrow. With a parenthesised list, each parameter keeps only its last word. Without
    /// parentheses, the word before =&gt; is the single parameter. An arrow at position 0 is not
    /// matched.
    /// </summary>
    private static void ConvertLambdas(ref string line)
    {
        int arrowPosition = -1;
        while ((arrowPosition = StringHelper.IndexOfOutsideStrings(line, "=>", arrowPosition + 1, false, true)) > 0)
        {
            if (App.CancelConversion)
                break;

            if (StringHelper.PreviousNonSpaceChar(line, arrowPosition - 1) == ')')
            {
                int closeParen = line.LastIndexOf(')', arrowPosition - 1);
                int openParen = BracketHelper.FindOpeningBracket(line, closeParen);
                if (openParen > -1)
                {
                    string parameterList = BracketHelper.GetBracketContents(line, openParen, closeParen);
                    if (parameterList.Length > 0)
                    {
                        string parameterNames = "";
                        string[] parameters = StringHelper.SplitOutsideBrackets(parameterList, ',', false);
                        for (int index = 0; index < parameters.Length; index++)
                        {
                            if (index > 0)
                                parameterNames += ", ";

                            string parameter = parameters[index].Trim();
                            string parameterName;
                            // Example: (int x, y) => x + y. int x contains a space and gives x, y
                            // stays y, and the result is lambda x, y : x + y. An empty list gives
                            // lambda :.
                            if (parameter.Contains(" "))
                                parameterName = WordHelper.GetLastWord(parameter, -1);
                            else
                                parameterName = parameter;

                            parameterNames += parameterName;
                        }
                        line = TextHelper.ReplaceAt(line, openParen, arrowPosition + "=>".Length - openParen, "lambda " + parameterNames + " :");
                    }
                    else
                    {
                        line = TextHelper.ReplaceAt(line, openParen, arrowPosition + "=>".Length - openParen, "lambda :");
                    }
                }
            }
            else
            {
                string parameterName = WordHelper.GetWordBefore(line, arrowPosition - 1);
                if (parameterName.Length > 0)
                {
                    int parameterStart = TextHelper.LastIndexOfWord(line, parameterName, arrowPosition - 1);
                    line = TextHelper.ReplaceAt(line, parameterStart, arrowPosition + "=>".Length - parameterStart, "lambda " + parameterName + " :");
                }
            }
        }
    }

    private static void ConvertMethodHeader(ref string line, ConversionData data, StringBuilder output, List<string> lines, int lineIndex, ref int insertIndex, bool isFragment, string accessModifier, ref bool isStatement, ref bool opensBlock, List<string> refParameters, out bool handled, out bool skipMethod)
    {
        handled = false;
        skipMethod = false;
        data.BlockDepth++;
        data.VariableScopes.Reset();
        data.InsideMethod = true;

        // Partial is dropped from the header, with a note.
        if (StringHelper.IndexOfWord(line, Keywords.Partial, 0, true) > -1)
        {
            ConversionNotes.Add(NoteType.PartialMethods);
            line = StringHelper.ReplaceWord(line, "Partial ", "", false, true);
        }

        data.CurrentMethod = new MethodState();
        isStatement = false;
        data.CurrentMethod.ParseHeader(ref line, isFragment);
        data.CurrentMethod.ExtractImplementsClause(ref line, out bool implementsFound);

        StatementConverter.RemoveHandlesClause(ref line, out bool hasHandlesClause, out _);
        if (hasHandlesClause)
            ConversionNotes.Add(NoteType.NoEquivalentToHandlesClause);

        // A Finalize override becomes def finalizer(self):, with no ConvertHeader, BeginMethod or
        // return tracking.
        if (StringHelper.IndexOfOutsideStrings(line, "Protected Overrides Sub finalize", 0, false, false) > -1)
        {
            line = StringHelper.GetIndentation(line) + "def finalizer(self):";
        }
        else
        {
            TypeContext.Instance.BeginMethod(line);
            CodeBlocks.BeginMethodTypeParameters(data.TypeParameters);
            data.CurrentMethod.ConvertHeader(accessModifier, ref line, false, TypeContext.Instance.IsModule, TypeContext.Instance.CurrentKind == TypeKind.DotNetStructType, true, refParameters, lines, lineIndex, false, data, out skipMethod);
            // A method that ConvertHeader marks for skipping leaves method mode. The caller still
            // writes the line as ConvertHeader left it.
            if (skipMethod)
            {
                data.InsideMethod = false;
                return;
            }

            if (refParameters.Count > 0)
                HelperClasses.Require(HelperClass.RefObject);

            // Only functions whose body has no yield get a fresh return-path tracker, which lets
            // AddDefaultReturn decide at End Function.
            if (data.CurrentMethod.IsFunction && !BlockFinder.ContainsKeyword(lines, "yield", Scope.Local, lineIndex, false, true, out _, ""))
            {
                data.TrackReturnPaths = true;
                data.ReturnPaths = new ReturnPathTracker();
            }
        }

        if (data.CurrentMethod.IsConstructor)
        {
            data.CurrentMethod.ConvertConstructorHeader(ref line, out _);
            TypeSymbol typeSymbol = CodeModel.Instance.CurrentType;
            // More than one constructor on the type gets a note.
            if (typeSymbol != null && typeSymbol.ConstructorCount > 1)
                ConversionNotes.Add(NoteType.MultipleConstructors);
        }

        // A return variable is inserted after InsertIndex for functions, and for any method that
        // needs a result variable.
        if (data.CurrentMethod.IsFunction || data.CurrentMethod.NeedsResultVariable)
            data.CurrentMethod.AddReturnVariable(lines, lineIndex, ref insertIndex);

        if (!data.CurrentMethod.IsConstructor)
        {
            // An Implements clause adds an alias for the implemented member name, written straight
            // to the output.
            if (implementsFound)
            {
                MemberSymbol member = CodeModel.Instance.CurrentMember;
                if (member != null)
                    data.CurrentMethod.AddImplementationAlias(ref line, output, member.Name, member.ImplementedName);
            }

            if (StringHelper.IndexOfWord(line, Keywords.Shadows, 0, true) > -1)
            {
                ConversionNotes.Add(NoteType.NoEquivalentToShadows);
                line = StringHelper.ReplaceWord(line, Keywords.Shadows + " ", "", false, true);
            }

            // Constructors do not set opensBlock here.
            opensBlock = true;
        }

        bool isMainMethod = false;
        // Main is recognised on the original line. It must be Shared (as a module's members are)
        // and have no parameters or exactly one array parameter, shown by "()". Only then is it
        // kept unrenamed and, if the option is on, given a call to Main.
        if (data.CurrentMethod.IsShared && data.CurrentMethod.Name == "Main")
        {
            string originalLine = App.ExamineLineConvert;
            if (StringHelper.IndexOfWord(originalLine, "Sub Main(", 0, true) > -1 || StringHelper.IndexOfWord(originalLine, "Function Main(", 0, true) > -1)
            {
                // Example: Sub Main(args() As String) has one parameter containing (), so it is
                // Main and AddMainCall gets 1. Sub Main() gets 0. Sub Main(x As Integer) is not
                // Main and may be renamed below.
                int openParen = originalLine.IndexOf('(');
                if (BracketHelper.FindClosingBracket(originalLine, openParen) > -1)
                {
                    string parameters = BracketHelper.GetBracketContents(originalLine, openParen);
                    if (parameters.Length > 0)
                    {
                        int parameterCount = StringHelper.SplitOutsideBrackets(parameters, ',', false).Length;
                        if (parameterCount == 1 && parameters.Contains("()"))
                        {
                            isMainMethod = true;
                            if (Options.Conversion.AddMainCall)
                                HelperClasses.AddMainCall(parameterCount);
                        }
                    }
                    else
                    {
                        isMainMethod = true;
                        if (Options.Conversion.AddMainCall)
                            HelperClasses.AddMainCall(0);
                    }
                }
            }
        }

        // Main, constructors, operators and omitted methods keep their names. For other methods
        // the code model may supply a new name, and a rename kind other than None is registered
        // with it.
        if (!isMainMethod && !data.CurrentMethod.IsConstructor && !data.CurrentMethod.IsOperator && !data.CurrentMethod.IsOmitted && CodeModel.Instance.TryGetRenamedMethod(out string newName, out RenameKind renameKind))
        {
            if (renameKind != RenameKind.None)
                CodeModel.Instance.RegisterRename(data.CurrentMethod.Name, renameKind);
            line = StringHelper.ReplaceWord(line, data.CurrentMethod.Name, newName, false, true);
        }

        if (data.CurrentMethod.IsOmitted)
        {
            data.CurrentMethod.ConvertOmittedHeader(ref line, lines, lineIndex, false, output);
            // A removed header is not written. The BlockDepth added at the start of this method is
            // taken back at its End line, as for any method.
            if (data.CurrentMethod.RemoveHeader && !data.CurrentMethod.NeedsResultVariable)
            {
                line = IGNORE_LINE;
                ConversionNotes.Flush(output);
                handled = true;
                return;
            }
        }

        // The @staticmethod decorator is appended to the output ahead of the header. A Shared
        // constructor becomes def _static_initializer():, and its call is added when the method
        // ends; the early return skips the constructor-body insertions.
        if (data.CurrentMethod.IsShared)
        {
            output.Append("\r\n" + StringHelper.GetIndentation(line) + "@staticmethod");
            if (data.CurrentMethod.IsConstructor)
            {
                data.HasStaticInitializer = true;
                line = StringHelper.GetIndentation(line) + "def _static_initializer():";
                return;
            }
        }

        // Runs only for an instance constructor with a code line after its header. The inserted
        // lines take the header's indentation, minus one Indent inside a namespace.
        if (data.CurrentMethod.IsConstructor && !data.CurrentMethod.IsShared && LineHelper.NextCodeLine(lines, lineIndex + 1) > -1)
        {
            string indent = StringHelper.GetIndentation(line);
            if (TypeContext.Instance.NamespaceDepth > 0 && indent.Length > CodeGenerator.Indent.Length)
                indent = indent.Substring(CodeGenerator.Indent.Length);

            // VB runs the base class's parameterless constructor first where the body calls no
            // other constructor.
            TypeSymbol currentType = CodeModel.Instance.CurrentType;
            // True when the type's first base type is a known class and the first code line of the
            // body is not itself a constructor call.
            bool callsBase = currentType?.BaseTypes.Count > 0 && CodeModel.Instance.FindType(currentType.BaseTypes[0])?.Kind == TypeKind.ClassType && !LineAnalyzer.IsConstructorCall(lines[LineHelper.NextCodeLine(lines, lineIndex + 1)]);
            // A type with a single constructor has its field initializers inserted right after the
            // header. A type with several gets a call to the initialize-fields method, which
            // AddDefaultConstructor creates when the class header closes.
            if (ClassInitializers.HasFieldInitializers)
            {
                TypeSymbol typeSymbol = CodeModel.Instance.CurrentType;
                if (typeSymbol != null)
                {
                    int insertAt = lineIndex;
                    if (typeSymbol.ConstructorCount == 1)
                    {
                        ClassInitializers.InsertInitializers(lines, ref insertAt, indent);
                    }
                    else if (typeSymbol.ConstructorCount > 1)
                    {
                        insertAt++;
                        lines.Insert(insertAt, indent + "this." + CodeGenerator.InitializeFieldsMethod + "();");
                    }
                }
            }
            // Inserted last at lineIndex+1, so base() comes before the initializers or the
            // initialize-fields call. The final pass turns it into super().__init__().
            if (callsBase)
                lines.Insert(lineIndex + 1, indent + "base()");
        }

        // Subs are marked as SubBlock; functions, properties and operators are not.
        if (!data.CurrentMethod.IsFunction && !data.CurrentMethod.IsProperty && !data.CurrentMethod.IsOperator)
            CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.SubBlock);
    }

    /// <summary>
    /// Runs for every line of a constructor body. A call to another constructor (base.New, this.New
    /// or MyClass.New) is shortened to base or this, with () appended if the line does not end in
    /// ')', and held comment lines are written before it. Any other line first appends the held and
    /// current inline comments to the output as it stands, then the held comment lines.
    /// SetBaseCallInDirective is set only when the next code line after a constructor call is a
    /// directive.
    /// </summary>
    private static void HandleConstructorCall(ref string line, ConversionData data, List<string> lines, int lineIndex, StringBuilder output, ref string inlineComment)
    {
        data.CurrentMethod.SetBaseCallInDirective(false);

        if (LineAnalyzer.IsConstructorCall(line, out int basePosition, out int thisPosition, out int myClassPosition))
        {
            if (basePosition > -1)
                line = StringHelper.ReplaceFirst(line, "base.New", "base", false, false, false);
            else if (thisPosition > -1)
                line = StringHelper.ReplaceFirst(line, "this.New", "this", false, false, false);
            else if (myClassPosition > -1)
                line = StringHelper.ReplaceFirst(line, "MyClass.New", "this", false, false, false);

            if (!TextHelper.EndsWith(line, ')'))
                line = line + "()";

            int nextIndex = LineHelper.NextCodeLine(lines, lineIndex + 1);
            if (nextIndex > -1 && StringHelper.LineStartsWith(lines[nextIndex], 0, '#', true))
                data.CurrentMethod.SetBaseCallInDirective(true);

            output.Append(data.PendingComments);
            data.PendingComments = "";
            return;
        }

        if (data.PendingInlineComment.Length > 0)
        {
            output.Append(" //" + data.PendingInlineComment);
            data.PendingInlineComment = "";
        }

        if (inlineComment.Length > 0)
        {
            output.Append(" //" + inlineComment);
            inlineComment = "";
        }

        output.Append(data.PendingComments);
        data.PendingComments = "";
    }

    /// <summary>
    /// Handles a line while an interface header is open. An Inherits line becomes the parenthesised
    /// base list, with generic arguments dropped. The blank line after it is dropped, and the
    /// Inherits line is not written. Any other line closes the header with its colon and the held
    /// comments, and with type hints adds a Generic base if none was written yet.
    /// </summary>
    private static void HandleInterfaceHeaderLine(string line, ConversionData data, StringBuilder output, List<string> lines, int lineIndex, ref string inlineComment, out bool handled)
    {
        handled = false;
        if (StringHelper.LineStartsWith(line, 0, Keywords.Inherits, true, false, true))
        {
            if (lineIndex + 1 < lines.Count && lines[lineIndex + 1].Trim().Length == 0)
                lines[lineIndex + 1] = IGNORE_LINE;

            string[] baseTypes = StringHelper.SplitOutsideBrackets(StringHelper.ReplaceFirst(line.Trim(), Keywords.Inherits + " ", "", false, false, true), ',', false);
            string baseList = "";
            for (int index = 0; index < baseTypes.Length; index++)
            {
                if (index > 0)
                    baseList += ", ";

                string baseType = baseTypes[index].Trim();
                // Example: IList(Of T) is cut at (Of and becomes IList.
                int genericStart = TextHelper.IndexOf(baseType, "(Of ");
                if (genericStart > -1)
                    baseType = baseType.Substring(0, genericStart).TrimEnd();

                baseList += baseType;
            }

            string header = "(" + baseList;
            // GenericBaseWritten records that Generic[...] is already in the base list, so closing
            // the header adds no second one; the flag is cleared there.
            if (Options.Python.AddTypeHints && !data.GenericBaseWritten)
            {
                string genericBase = GetGenericBase(data);
                if (genericBase.Length > 0)
                    header = header + ", " + genericBase;
                data.GenericBaseWritten = true;
            }
            header += ")";

            // After a directive line the header is no longer the last output, so the base list
            // starts a new line at this line's indentation.
            if (lineIndex > 0 && StringHelper.LineStartsWith(lines[lineIndex - 1], 0, '#', true))
                output.Append("\r\n" + StringHelper.GetIndentation(line) + header);
            else
                output.Append(header);

            handled = true;
            return;
        }

        if (Options.Python.AddTypeHints)
        {
            if (data.GenericBaseWritten)
            {
                data.GenericBaseWritten = false;
            }
            else
            {
                string genericBase = GetGenericBase(data);
                if (genericBase.Length > 0)
                    output.Append("(" + genericBase + ")");
            }
        }

        output.Append(':');

        if (data.PendingInlineComment.Length > 0)
        {
            output.Append(" //" + data.PendingInlineComment);
            data.PendingInlineComment = "";
        }

        if (inlineComment.Length > 0)
        {
            output.Append(" //" + inlineComment);
            inlineComment = "";
        }

        data.InInterfaceHeader = false;
        output.Append(data.PendingComments);
        data.PendingComments = "";
    }

    /// <summary>
    /// Handles a line while a class or structure header is open. Inherits (classes only) and
    /// Implements lines are added to the header as a base list and not written. Any other line
    /// closes the header with ':' and the held comments, and may insert a default constructor
    /// before itself.
    /// </summary>
    private static void HandleClassHeaderLine(ref string line, ConversionData data, StringBuilder output, List<string> lines, ref int lineIndex, string inlineComment, out bool handled)
    {
        handled = false;
        if (data.InClassHeader && StringHelper.LineStartsWith(line, 0, Keywords.Inherits, true, false, true))
        {
            if (lineIndex + 1 < lines.Count && lines[lineIndex + 1].Trim().Length == 0)
                lines[lineIndex + 1] = IGNORE_LINE;

            string baseType = StringHelper.ReplaceFirst(line.Trim(), Keywords.Inherits + " ", "", false, false, true);
            int genericStart = TextHelper.IndexOf(baseType, "(Of ");
            if (genericStart > -1)
                baseType = baseType.Substring(0, genericStart).TrimEnd();

            ExpressionConverter.ConvertTypeNames(ref baseType);
            string header = "(" + baseType;

            // The list is left open when an Implements line follows, so the interfaces join it.
            // Example: Inherits Base then Implements IDisposable gives (Base here and then ,
            // Disposable) before type-name conversion.
            int nextIndex = LineHelper.NextNonBlankLine(lines, lineIndex + 1, true);
            if (nextIndex > -1 && !StringHelper.LineStartsWith(lines[nextIndex], 0, Keywords.Implements, true, false, true))
            {
                if (Options.Python.AddTypeHints && !data.GenericBaseWritten)
                {
                    string genericBase = GetGenericBase(data);
                    if (genericBase.Length > 0)
                        header = header + ", " + genericBase;
                    data.GenericBaseWritten = true;
                }
                header += ")";
            }

            if (lineIndex > 0 && StringHelper.LineStartsWith(lines[lineIndex - 1], 0, '#', true))
                output.Append("\r\n" + StringHelper.GetIndentation(line) + header);
            else
                output.Append(header);

            // Inside a type, the base type and its type arguments are recorded in TypeContext for
            // member lookups.
            if (TypeContext.Instance.TypeDepth > 0)
            {
                LineAnalyzer.ParseInheritedType(line, out string typeName, out string typeArguments);
                TypeContext.Instance.AddBaseType(typeName, typeArguments);
                TypeContext.Instance.AddBaseTypeArguments(typeName, TypeParser.ParseParameterList(typeArguments));
            }

            TypeContext.Instance.BaseListStarted = true;
            line = IGNORE_LINE;
            handled = true;
            ConversionNotes.Flush(output);
            return;
        }

        if (StringHelper.LineStartsWith(line, 0, Keywords.Implements, true, false, true))
        {
            if (lineIndex + 1 < lines.Count && lines[lineIndex + 1].Trim().Length == 0)
                lines[lineIndex + 1] = IGNORE_LINE;

            string interfaceList = StringHelper.ReplaceFirst(line.Trim(), Keywords.Implements + " ", "", false, false, true);
            string[] interfaces = StringHelper.SplitOutsideBrackets(interfaceList, ',', false);
            string convertedList = "";
            for (int index = 0; index < interfaces.Length; index++)
            {
                if (index > 0)
                    convertedList += ", ";

                string interfaceName = interfaces[index].Trim();
                int genericStart = TextHelper.IndexOf(interfaceName, "(Of ");
                if (genericStart > -1)
                    interfaceName = interfaceName.Substring(0, genericStart).TrimEnd();

                // IDisposable maps to the Disposable helper class, which is then marked as
                // required.
                if (interfaceName == "System.IDisposable" || interfaceName == "IDisposable")
                {
                    interfaceName = "Disposable";
                    HelperClasses.Require(HelperClass.DisposableInterface);
                }

                convertedList += interfaceName;
            }

            interfaceList = convertedList;
            ExpressionConverter.ConvertTypeNames(ref interfaceList);

            string header;
            // After an Inherits line the list is already open, so the interfaces are added after a
            // comma; otherwise they open it.
            if (TypeContext.Instance.BaseListStarted)
                header = ", " + interfaceList;
            else
                header = "(" + interfaceList;

            if (Options.Python.AddTypeHints && !data.GenericBaseWritten)
            {
                string genericBase = GetGenericBase(data);
                if (genericBase.Length > 0)
                    header = header + ", " + genericBase;
                data.GenericBaseWritten = true;
            }
            header += ")";

            if (lineIndex > 0 && StringHelper.LineStartsWith(lines[lineIndex - 1], 0, '#', true))
                output.Append("\r\n" + StringHelper.GetIndentation(line) + header);
            else
                output.Append(header);

            List<string> interfaceNames = new List<string>();
            foreach (string interfaceName in StringHelper.SplitOutsideBrackets(interfaceList, ',', false))
            {
                interfaceNames.Add(interfaceName.Trim());
            }
            TypeContext.Instance.AddInterfaces(interfaceNames);

            TypeContext.Instance.BaseListStarted = true;
            line = IGNORE_LINE;
            handled = true;
            ConversionNotes.Flush(output);
            return;
        }

        if (Options.Python.AddTypeHints)
        {
            if (data.GenericBaseWritten)
            {
                data.GenericBaseWritten = false;
            }
            else
            {
                string genericBase = GetGenericBase(data);
                if (genericBase.Length > 0)
                    output.Append("(" + genericBase + ")");
            }
        }

        output.Append(':');
        CloseTypeHeader(output, data);

        // AddDefaultConstructor inserts its lines at lineIndex, ahead of the current line.
        // Stepping lineIndex back one and reporting handled makes the next iteration read the
        // first inserted line. The current line, now further down, is converted after the inserted
        // ones, with the header already closed.
        if (AddDefaultConstructor(line, lines, lineIndex))
        {
            lineIndex = lineIndex - 1;
            handled = true;
        }
    }

    /// <summary>
    /// Builds Generic[...] from the current type's generic parameters and sets UsesGeneric.
    /// Example: T and U give Generic[T, U]. Returns an empty string when there are none.
    /// </summary>
    private static string GetGenericBase(ConversionData data)
    {
        List<string> genericParameters = TypeContext.Instance.GenericParameters;
        if (genericParameters != null && genericParameters.Count > 0)
        {
            string genericBase = "Generic[";
            for (int index = 0; index < genericParameters.Count; index++)
            {
                if (index > 0)
                    genericBase += ", ";
                genericBase += genericParameters[index];
            }
            genericBase += "]";
            data.UsesGeneric = true;
            return genericBase;
        }
        return "";
    }

    /// <summary>
    /// Converts an interface method header with its own MethodState and leaves data.CurrentMethod
    /// untouched. BeginMethod and EndMethod bracket only the header. An omitted method has its body
    /// skipped; otherwise BlockDepth rises and the state enters method mode.
    /// </summary>
    private static void ConvertInterfaceMethod(ref string line, ConversionData data, List<string> lines, ref int insertIndex, List<string> refParameters, bool isFragment, out bool skipMethod, out bool bodySkipped)
    {
        bodySkipped = false;
        MethodState method = new MethodState();
        method.ParseHeader(ref line, isFragment);
        TypeContext.Instance.BeginMethod(line);
        CodeBlocks.BeginMethodTypeParameters(data.TypeParameters);
        method.ConvertHeader("", ref line, true, false, TypeContext.Instance.CurrentKind == TypeKind.DotNetStructType, false, refParameters, lines, insertIndex, false, data, out skipMethod);
        TypeContext.Instance.EndMethod();
        if (skipMethod)
            return;

        if (refParameters.Count > 0)
            HelperClasses.Require(HelperClass.RefObject);

        if (StringHelper.IndexOfWord(line, Keywords.Shadows, 0, true) > -1)
        {
            ConversionNotes.Add(NoteType.NoEquivalentToShadows);
            line = StringHelper.ReplaceWord(line, Keywords.Shadows + " ", "", false, true);
        }

        if (method.IsOmitted)
        {
            bodySkipped = true;
            method.SkipBody(ref line, lines, ref insertIndex);
            return;
        }

        data.BlockDepth++;
        data.InsideMethod = true;
    }

    /// <summary>
    /// Converts an abstract method header like an interface method, but it also drops Partial and
    /// keeps the access modifier. It adds an Implements alias when the clause was present.
    /// </summary>
    private static void ConvertAbstractMethod(ref string line, ConversionData data, StringBuilder output, List<string> lines, ref int insertIndex, string accessModifier, bool isFragment, List<string> refParameters, out bool skipMethod, out bool bodySkipped)
    {
        bodySkipped = false;
        if (StringHelper.IndexOfWord(line, Keywords.Partial, 0, true) > -1)
        {
            ConversionNotes.Add(NoteType.PartialMethods);
            line = StringHelper.ReplaceWord(line, "Partial ", "", false, true);
        }

        MethodState method = new MethodState();
        method.ParseHeader(ref line, isFragment);
        method.ExtractImplementsClause(ref line, out bool implementsFound);
        TypeContext.Instance.BeginMethod(line);
        CodeBlocks.BeginMethodTypeParameters(data.TypeParameters);
        method.ConvertHeader(accessModifier, ref line, false, false, TypeContext.Instance.CurrentKind == TypeKind.DotNetStructType, false, refParameters, lines, insertIndex, false, data, out skipMethod);
        TypeContext.Instance.EndMethod();
        if (skipMethod)
            return;

        if (refParameters.Count > 0)
            HelperClasses.Require(HelperClass.RefObject);

        if (method.IsOmitted)
        {
            bodySkipped = true;
            method.SkipBody(ref line, lines, ref insertIndex);
        }
        else
        {
            data.BlockDepth++;
            data.InsideMethod = true;
        }

        if (implementsFound)
        {
            MemberSymbol member = CodeModel.Instance.CurrentMember;
            if (member != null)
                method.AddImplementationAlias(ref line, output, member.Name, member.ImplementedName);
        }
    }

    /// <summary>
    /// Handles a '#' line. It converts logical operators in directive conditions, except in Region
    /// and #define lines, and may close an open type header. In a constructor it flushes held
    /// comments before an #if. The directive is passed to CodeGenerator.HandleDirective and the
    /// line is commented out. Region lines are removed or noted per option, and any other directive
    /// except #else, #elif and #endif adds a note.
    /// </summary>
    private static void ConvertPreprocessorLine(ref string line, ref ConversionData data, StringBuilder output, List<string> lines, ref int lineIndex, Stack<ConversionData> dataStack, Stack<TypeContext> typeStack, ref bool isStatement, out bool removeLine)
    {
        removeLine = false;
        isStatement = false;
        string trimmedLine = line.Trim();
        bool isRegion = TextHelper.StartsWith(trimmedLine, "#Region") || TextHelper.StartsWith(trimmedLine, "#End Region");
        if (!isRegion && !TextHelper.StartsWith(trimmedLine, "#define"))
            StatementConverter.ConvertLogicalOperators(ref line);

        if (data.InClassHeader || data.InStructureHeader || data.InInterfaceHeader)
        {
            if (!TextHelper.StartsWith(trimmedLine, "#endif") && !TextHelper.StartsWith(trimmedLine, "#else") && !TextHelper.StartsWith(trimmedLine, "#elif"))
            {
                // The header is closed only when the next line is not Inherits or Implements,
                // since those still extend the base list.
                int nextIndex = LineHelper.NextNonBlankLine(lines, lineIndex, true);
                if (nextIndex > -1 && !StringHelper.LineStartsWith(lines[nextIndex], 0, Keywords.Implements, true, false, true) && !StringHelper.LineStartsWith(lines[nextIndex], 0, Keywords.Inherits, true, false, true))
                {
                    // The header is closed as by any member line: its colon and, for a class, the
                    // constructor with the field initializers, converted before this line.
                    string noComment = "";
                    if (data.InInterfaceHeader)
                        HandleInterfaceHeaderLine(line, data, output, lines, lineIndex, ref noComment, out _);
                    else
                    {
                        // When a default constructor was inserted, the directive is dropped this
                        // time and read again after the inserted lines, with the header now
                        // closed.
                        HandleClassHeaderLine(ref line, data, output, lines, ref lineIndex, "", out removeLine);
                        if (removeLine)
                            return;
                    }
                }
            }
        }

        if (data.CurrentMethod.IsConstructor && TextHelper.StartsWith(trimmedLine, "#if"))
        {
            int nextIndex = LineHelper.NextNonBlankLine(lines, lineIndex + 1, true);
            // The line after #if is handed over as a copy that is then discarded, so the only
            // effect here is that held comments are written before the directive.
            if (nextIndex > -1 && !LineAnalyzer.IsConstructorCall(lines[nextIndex]))
            {
                string nextLine = lines[nextIndex];
                string nextComment = "";
                HandleConstructorCall(ref nextLine, data, lines, nextIndex, output, ref nextComment);
            }
        }

        // data is passed by reference and may be replaced by a saved copy held in the conditional
        // stacks.
        CodeGenerator.HandleDirective(trimmedLine, lines, lineIndex, dataStack, ref data, typeStack);

        if (isRegion)
        {
            if (Options.Conversion.RegionHandling == RegionOption.RemoveRegion)
            {
                removeLine = true;
                return;
            }
            if (Options.Conversion.RegionHandling == RegionOption.Comment)
                ConversionNotes.Add(NoteType.NoPreprocessor);
        }
        else if (!TextHelper.StartsWith(trimmedLine, "#else") && !TextHelper.StartsWith(trimmedLine, "#elif") && !TextHelper.StartsWith(trimmedLine, "#endif"))
        {
            ConversionNotes.Add(NoteType.NoPreprocessor);
        }

        // The directive stays as a // comment at its indentation, which the final pass turns into
        // #.
        line = StringHelper.GetIndentation(line) + "//" + trimmedLine;
    }

    /// <summary>
    /// Converts a local declaration. Declarators are split, and the tuple form Dim (a, b) gets a
    /// note and is left as it is. Dim lines are converted, and a result variable is handed to the
    /// current method. Static locals are replaced by the commented-out line, and Const goes through
    /// local conversion. done=true means the keyword and expression stages do not run.
    /// </summary>
    private static void ConvertLocalDeclaration(ref string line, ConversionData data, List<string> lines, int lineIndex, ref int insertIndex, ref bool isStatement, out bool done, out bool isTuple)
    {
        done = false;
        isTuple = false;
        LineAnalyzer.ParseLocalDeclaration(line, out string declarationKeyword, out bool isDim, out bool isStatic, out bool isConst);

        DeclarationHelper.SplitMultipleDeclarations(declarationKeyword, ref line, out string remainingDeclaration);
        if (remainingDeclaration.Length > 0)
        {
            insertIndex = insertIndex + 1;
            lines.Insert(insertIndex, remainingDeclaration);
        }

        if (StringHelper.IndexOfWord(line, Keywords.Dim + " (", 0, true) > -1 || StringHelper.IndexOfWord(line, Keywords.Dim + "(", 0, true) > -1)
        {
            isTuple = true;
            ConversionNotes.Add(NoteType.TupleVariable);
            done = true;
            isStatement = false;
            return;
        }

        if (isDim)
        {
            DeclarationConverter.ConvertLocalVariable(ref line, data, out string variableName, out _, lines, lineIndex);
            if (LineAnalyzer.IsResultVariable(variableName, lines, lineIndex))
            {
                data.CurrentMethod.ConvertResultVariable(ref line, variableName);
                done = true;
            }
        }
        else
        {
            if (isStatic)
            {
                ConversionNotes.Add(NoteType.LocalStaticVariablesNotConverted);
                // The line recorded at the start of ConvertCodeLine is commented out, not the
                // partly converted one.
                line = CommentHelper.CommentOut(App.ExamineLineConvert);
                isStatement = false;
                done = true;
                return;
            }

            if (isConst)
                DeclarationConverter.ConvertLocalVariable(ref line, data, out _, out _, lines, lineIndex);
        }
    }

    /// <summary>
    /// Ends header mode for classes and structures (interfaces close theirs in
    /// HandleInterfaceHeaderLine). It clears BaseListStarted and appends the held inline comment
    /// and the held comment lines after the header.
    /// </summary>
    private static void CloseTypeHeader(StringBuilder output, ConversionData data)
    {
        data.InClassHeader = false;
        data.InStructureHeader = false;
        TypeContext.Instance.BaseListStarted = false;

        if (data.PendingInlineComment.Length > 0)
        {
            output.Append(" " + CommentHelper.CommentMarker + data.PendingInlineComment);
            data.PendingInlineComment = "";
        }

        output.Append(data.PendingComments);
        data.PendingComments = "";
    }

    /// <summary>
    /// Converts one Case line of the innermost Select. If the Select became an if chain, the case
    /// turns into a condition on the test expression, and every case after the first continues the
    /// block. An empty result is written as a blank line. The first case opens a return-path
    /// branch; later ones advance it, with Case Else as the else branch.
    /// </summary>
    private static void ConvertCase(ref string line, ConversionData data, List<string> lines, int lineIndex, ref bool isStatement, ref bool opensBlock, ref bool continuesBlock, out bool finished)
    {
        finished = false;
        bool isCaseElse;
        string tempVariable;
        if (data.SelectBlocks.Count > 0)
            tempVariable = data.SelectBlocks.Peek().TempVariable;
        else
            tempVariable = "";

        if (data.SelectBlocks.Count > 0)
        {
            if (data.SelectBlocks.Peek().ConvertedToIf)
            {
                StatementConverter.ConvertCaseToCondition(ref line, data.SelectBlocks.Peek().TestExpression, data.IsFirstCase, data.SelectBlocks.Peek().IsStringComparison, out isCaseElse);
                if (isCaseElse)
                    CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.CaseElseBlock);
                else
                    CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.CaseBlock);

                if (line.Length == 0)
                {
                    isStatement = false;
                    finished = true;
                    return;
                }

                opensBlock = true;
                if (!data.IsFirstCase)
                    continuesBlock = true;
            }
            else
            {
                StatementConverter.ConvertCase(ref line, data.SelectBlocks, out isCaseElse);
                CodeBlocks.MarkBlock(lines, lineIndex, isCaseElse ? BlockKind.CaseElseBlock : BlockKind.CaseBlock);
            }
        }
        else
        {
            isCaseElse = false;
        }

        if (data.TrackReturnPaths)
        {
            if (data.IsFirstCase)
                data.ReturnPaths.PushBranch(true);
            else
                data.ReturnPaths.NextBranch(isCaseElse);
        }

        isStatement = false;
        data.IsFirstCase = false;
        // Case Else, and a Select with a temporary variable, finish the line here, and no
        // expression stages run on it.
        if (isCaseElse || !string.IsNullOrEmpty(tempVariable))
            finished = true;
    }

    /// <summary>
    /// Converts a With statement. ConvertWithStatement may introduce a temporary. Its assignment is
    /// converted as a fragment, written with its type, or var when there is none, and the temporary
    /// becomes the With expression. The expression is pushed for the body, and End With pops it.
    /// </summary>
    private static void ConvertWithBlock(ref string line, ConversionData data, List<string> lines, int lineIndex, StringBuilder output)
    {
        StatementConverter.ConvertWithStatement(ref line, data.VariableScopes.Level, lines, lineIndex, output, out string withExpression, out string tempName, out string tempType);
        if (tempName.Length > 0)
        {
            string assignment = tempName + " = " + withExpression;
            assignment = PerformPythonAdjustments(assignment, true, null, false).Trim();
            if (string.IsNullOrEmpty(tempType))
                tempType = "var";
            output.Append("\r\n" + StringHelper.GetIndentation(line) + tempType + " " + assignment);
            withExpression = tempName;
        }

        data.WithExpressions.Push(withExpression);
        line = IGNORE_LINE;
    }

    /// <summary>
    /// Records aliases and decides whether the Imports line stays. Type aliases go into
    /// ImportAliases and namespace aliases into NamespaceImports, and the first definition of a
    /// name wins. Imports of System, System.* and Microsoft.* are not written, and removable
    /// imports become the sentinel.
    /// </summary>
    private static void ConvertImports(ref string line, ConversionData data, ref bool isStatement, out bool skipLine)
    {
        skipLine = false;
        DeclarationConverter.ParseImports(ref line, out bool removeImport, out string importedNamespace, out string alias, out bool isTypeAlias);

        if (alias.Length > 0)
        {
            if (isTypeAlias)
            {
                if (!data.ImportAliases.ContainsKey(alias))
                    data.ImportAliases.Add(alias, importedNamespace);
            }
            else
            {
                if (!data.NamespaceImports.ContainsKey(alias))
                    data.NamespaceImports.Add(alias, importedNamespace);

                if (removeImport)
                {
                    line = IGNORE_LINE;
                    skipLine = true;
                    return;
                }
            }
        }

        if (importedNamespace == "System" || TextHelper.StartsWith(importedNamespace, "System.") || TextHelper.StartsWith(importedNamespace, "Microsoft."))
        {
            skipLine = true;
            return;
        }

        if (removeImport)
        {
            line = IGNORE_LINE;
            skipLine = true;
            return;
        }

        // When ParseImports left a comment, the line is not a statement.
        if (StringHelper.LineStartsWith(line, 0, CommentHelper.CommentMarker, true, true, true))
            isStatement = false;
    }

    /// <summary>
    /// Opens a structure. It enters header mode, adds its type parameters to the shared set, and
    /// starts a TypeContext entry of kind DotNetStructType with an empty member set. Unlike
    /// classes, it is not registered with CodeModel.RegisterType here.
    /// </summary>
    private static void ConvertStructureHeader(ref string line, ConversionData data, ref bool isStatement)
    {
        data.BlockDepth++;
        data.InStructureHeader = true;
        string structureName = LineAnalyzer.GetStructureName(line);
        TypeParser.ParseTypeParameters(line, out List<string> typeParameters, out Dictionary<string, List<string>> constraints);
        CodeBlocks.AddTypeParameters(data.TypeParameters, typeParameters);

        int typeParameterCount;
        if (typeParameters != null)
            typeParameterCount = typeParameters.Count;
        else
            typeParameterCount = 0;

        DeclarationConverter.ConvertStructureHeaderLine(ref line);
        isStatement = false;
        TypeContext.Instance.BeginType(structureName, typeParameters, constraints, TypeKind.DotNetStructType, typeParameterCount, false, true, StringHelper.GetIndentation(line), new HashSet<MemberSignature>());
    }

    /// <summary>
    /// Opens a class or module. It registers the namespace-qualified name with CodeModel and starts
    /// the TypeContext entry with the same member set instance, so both see members added later.
    /// Example: with QualifiedNamespace A.B, class Foo is registered as A.B.Foo.
    /// </summary>
    private static void ConvertClassHeader(ref string line, LineKind lineKind, ConversionData data, ref bool isStatement)
    {
        data.BlockDepth++;
        data.InClassHeader = true;

        string className;
        if (lineKind == LineKind.ClassHeader)
            className = LineAnalyzer.GetClassName(line);
        else
            className = LineAnalyzer.GetModuleName(line);

        TypeParser.ParseTypeParameters(line, out List<string> typeParameters, out Dictionary<string, List<string>> constraints);
        CodeBlocks.AddTypeParameters(data.TypeParameters, typeParameters);

        int typeParameterCount;
        if (typeParameters != null)
            typeParameterCount = typeParameters.Count;
        else
            typeParameterCount = 0;

        DeclarationConverter.ConvertClassHeaderLine(lineKind, ref line, out bool isAbstract);

        string namespaceName = TypeContext.Instance.QualifiedNamespace;
        string qualifiedName = namespaceName.Length == 0 ? className : namespaceName + "." + className;
        HashSet<MemberSignature> members = new HashSet<MemberSignature>();
        CodeModel.Instance.RegisterType(qualifiedName, typeParameterCount, members);
        TypeContext.Instance.BeginType(className, typeParameters, constraints, TypeKind.ClassType, typeParameterCount, lineKind == LineKind.ModuleHeader, isAbstract, StringHelper.GetIndentation(line), members);
        isStatement = false;
    }

    /// <summary>
    /// Opens an interface: header mode, type parameters, and a TypeContext entry of kind
    /// InterfaceType with an empty member set.
    /// </summary>
    private static void ConvertInterfaceHeader(ref string line, ConversionData data, ref bool isStatement)
    {
        data.BlockDepth++;
        data.InInterfaceHeader = true;
        string interfaceName = LineAnalyzer.GetInterfaceName(line);
        TypeParser.ParseTypeParameters(line, out List<string> typeParameters, out Dictionary<string, List<string>> constraints);
        CodeBlocks.AddTypeParameters(data.TypeParameters, typeParameters);

        int typeParameterCount;
        if (typeParameters != null)
            typeParameterCount = typeParameters.Count;
        else
            typeParameterCount = 0;

        DeclarationConverter.ConvertInterfaceHeaderLine(ref line);
        TypeContext.Instance.BeginType(interfaceName, typeParameters, constraints, TypeKind.InterfaceType, typeParameterCount, false, false, StringHelper.GetIndentation(line), new HashSet<MemberSignature>());
        isStatement = false;
    }

    /// <summary>
    /// Classifies the line with GetStatementKind and handles block keywords: exits, If branches,
    /// ends of types, methods and accessors, Get and Set, Try, loop exits and continues, Select,
    /// With and SyncLock. isBlockStatement is false only for kind None. Closing kinds set
    /// closedBlock, so that FinishLine closes the OpenBlocks entry rather than writing the line.
    /// </summary>
    private static void ConvertBlockStatement(ref string line, ConversionData data, out bool isBlockStatement, out bool skipLine, StringBuilder output, List<string> lines, int lineIndex, ref int insertIndex, out bool endOfMethod, out bool endOfClass, out bool endOfStructure, out bool endOfInterface, out bool endOfEnum, out bool endOfNamespace, ref bool isStatement, ref bool opensBlock, ref bool continuesBlock, ref BlockType closedBlock, List<string> refParameters, Dictionary<string, int> localCounts)
    {
        skipLine = false;
        endOfMethod = false;
        endOfClass = false;
        endOfStructure = false;
        endOfInterface = false;
        endOfEnum = false;
        endOfNamespace = false;

        StatementKind kind = LineAnalyzer.GetStatementKind(line, data.InsideMethod);
        if (kind == StatementKind.None)
        {
            isBlockStatement = false;
            return;
        }

        isBlockStatement = true;
        switch (kind)
        {
            case StatementKind.ExitFunction:
            case StatementKind.ExitOperator:
            case StatementKind.ExitProperty:
            case StatementKind.ExitSub:
            case StatementKind.Return:
                // Exit statements and Return are rewritten by the current method, which knows
                // whether a result variable is in use.
                data.CurrentMethod.ConvertExitStatement(ref line, data);
                return;

            case StatementKind.EndIf:
                isStatement = false;
                // End If pops the If's scope and branch. ConvertStatementLine lowers BlockDepth
                // because closedBlock is set.
                closedBlock = BlockType.IfBlock;
                data.VariableScopes.Pop();
                if (data.TrackReturnPaths)
                    data.ReturnPaths.PopBranch();
                return;

            case StatementKind.Else:
                // Else swaps in a fresh scope for its body, and NextBranch(true) marks it as the
                // else branch, which can make the tracker see every path covered.
                line = StringHelper.GetIndentation(line) + "else:";
                opensBlock = true;
                continuesBlock = true;
                isStatement = false;
                CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.ElseBlock);
                data.VariableScopes.Pop();
                data.VariableScopes.Push();
                if (data.TrackReturnPaths)
                    data.ReturnPaths.NextBranch(true);
                return;

            case StatementKind.EndClass:
            case StatementKind.EndModule:
                endOfClass = true;
                isStatement = false;
                return;

            case StatementKind.EndStructure:
                endOfStructure = true;
                isStatement = false;
                return;

            case StatementKind.EndInterface:
                endOfInterface = true;
                isStatement = false;
                return;

            case StatementKind.EndEnum:
                endOfEnum = true;
                isStatement = false;
                // Leaving an enum switches member conversion off and resets its converter for the
                // next enum.
                data.InsideEnum = false;
                data.EnumConverter.Reset();
                return;

            case StatementKind.EndNamespace:
                endOfNamespace = true;
                isStatement = false;
                // A Global block gives way to the root namespace again once the namespace depth is
                // back to zero.
                TypeContext.Instance.PopNamespace();
                if (data.InGlobalNamespace && TypeContext.Instance.NamespaceDepth == 0)
                {
                    data.InGlobalNamespace = false;
                    if (ProjectSettings.Instance.RootNamespace.Length > 0)
                        TypeContext.Instance.PushNamespace(ProjectSettings.Instance.RootNamespace);
                }
                return;

            case StatementKind.EndCustomEvent:
            case StatementKind.EndFunction:
            case StatementKind.EndOperator:
            case StatementKind.EndProperty:
            case StatementKind.EndSub:
                endOfMethod = true;
                isStatement = false;
                // Per-method state is cleared: scope tracking, label counters, ref parameters and
                // local counts.
                ScopeTracker.ResetMethod();
                data.ExitLabelCount = 0;
                data.ContinueLabelCount = 0;
                refParameters.Clear();
                localCounts.Clear();
                TypeContext.Instance.EndMethod();

                // A constructor's held comments are written out at its end.
                if (data.CurrentMethod.IsConstructor)
                {
                    data.CurrentMethod.SetBaseCallInDirective(false);
                    if (data.PendingInlineComment.Length > 0)
                    {
                        output.Append(" " + CommentHelper.CommentMarker + data.PendingInlineComment);
                        data.PendingInlineComment = "";
                    }
                    output.Append(data.PendingComments);
                    data.PendingComments = "";
                }

                if (data.CurrentMethod.IsOmitted)
                {
                    // An omitted method's End line is dropped, unless the method still needs a
                    // result variable.
                    data.CurrentMethod.EndOmitted(lines, ref insertIndex, false);
                    data.InsideMethod = false;
                    if (!data.CurrentMethod.NeedsResultVariable)
                    {
                        data.CurrentMethod = new MethodState();
                        line = IGNORE_LINE;
                        skipLine = true;
                        return;
                    }
                }

                // && binds tighter than ||, so this reads as (function and End Function) or
                // (operator and End Operator). Properties get their default return at End Get
                // instead.
                if (data.CurrentMethod.IsFunction && kind == StatementKind.EndFunction || data.CurrentMethod.IsOperator && kind == StatementKind.EndOperator)
                    data.CurrentMethod.AddDefaultReturn(data.ReturnPaths, ref data.TrackReturnPaths, data.PreviousLine, StringHelper.GetIndentation(line), output, false);
                return;

            case StatementKind.Get:
            case StatementKind.Set:
                // Each accessor body is a method scope of its own, with fresh variable scopes.
                data.InsideMethod = true;
                data.VariableScopes.Reset();
                if (kind == StatementKind.Get)
                {
                    string trimmedLine = line.Trim();
                    if (trimmedLine == Keywords.Get)
                    {
                        // A bare Get becomes get; an access-modified Get loses its modifiers and
                        // then becomes get.
                        line = StringHelper.GetIndentation(line) + "get";
                    }
                    else
                    {
                        string modifier = LineAnalyzer.GetAccessModifier(trimmedLine);
                        if (modifier.Length > 0 && StringHelper.LineStartsWith(trimmedLine, 0, modifier + " " + Keywords.Get, false, false, true))
                        {
                            DeclarationConverter.RemoveAccessModifiers(ref line);
                            line = StringHelper.ReplaceFirst(line, Keywords.Get, "get", false, false, true);
                        }
                    }

                    opensBlock = true;
                    isStatement = false;
                    data.CurrentMethod.BeginGetter(StringHelper.GetIndentation(line).Length);
                    if (data.CurrentMethod.GetterPrelude.Length > 0)
                    {
                        // The getter's prelude line is inserted after InsertIndex, one Indent
                        // deep.
                        insertIndex = insertIndex + 1;
                        lines.Insert(insertIndex, CodeGenerator.Indent + data.CurrentMethod.GetterPrelude);
                    }

                    if (!BlockFinder.ContainsKeyword(lines, Keywords.Yield, Scope.Local, lineIndex, false, true, out _, ""))
                    {
                        data.TrackReturnPaths = true;
                        data.ReturnPaths = new ReturnPathTracker();
                    }
                }
                else if (kind == StatementKind.Set)
                {
                    // The parameter type is read before the line is cut after the Set keyword.
                    // Example: Set(ByVal v As Integer) becomes set, and a local named value is
                    // registered with the setter's type.
                    DeclarationConverter.RemoveAccessModifiers(ref line);
                    string parameterType = GetSetterParameterType(line);
                    int setPosition = StringHelper.IndexOfOutsideStrings(line, Keywords.Set, 0, false, true);
                    line = line.Substring(0, setPosition + Keywords.Set.Length);
                    line = StringHelper.ReplaceFirst(line, Keywords.Set, "set", false, false, true);
                    opensBlock = true;
                    isStatement = false;
                    // The access modifier is taken from the recorded original line, because the
                    // modifiers were already removed from this one.
                    data.CurrentMethod.BeginSetter(StringHelper.GetIndentation(line).Length, LineAnalyzer.GetAccessModifier(App.ExamineLineConvert), parameterType);
                    CodeModel.Instance.AddLocal("value", data.VariableScopes.Level, data.CurrentMethod.SetterTypeName, data.CurrentMethod.SetterTypeArguments, false, data.CurrentMethod.SetterIsArray, false, false);
                }

                // Accessor lines of an omitted property are dropped.
                if (data.CurrentMethod.IsOmitted)
                {
                    opensBlock = false;
                    line = IGNORE_LINE;
                    skipLine = true;
                }
                return;

            case StatementKind.EndGet:
            case StatementKind.EndSet:
                isStatement = false;
                if (kind == StatementKind.EndGet)
                {
                    if (data.CurrentMethod.IsProperty)
                        data.CurrentMethod.AddDefaultReturn(data.ReturnPaths, ref data.TrackReturnPaths, data.PreviousLine, StringHelper.GetIndentation(line), output, false);
                    data.CurrentMethod.EndGetter();
                }
                else if (kind == StatementKind.EndSet)
                {
                    data.CurrentMethod.EndSetter();
                }

                if (data.CurrentMethod.IsOmitted)
                {
                    opensBlock = false;
                    line = IGNORE_LINE;
                    skipLine = true;
                }
                return;

            case StatementKind.EndAddHandler:
            case StatementKind.EndRemoveHandler:
                isStatement = false;
                return;

            // End Try pops the Try's scope. With tracking on, the branch is popped. With tracking
            // off, it is popped only if the Try is in its Finally and tracking was on before it,
            // because the branch pushed at Try is still there. FinishLine then restores tracking.
            case StatementKind.EndTry:
                isStatement = false;
                data.VariableScopes.Pop();
                if (data.TrackReturnPaths)
                {
                    data.ReturnPaths.PopBranch();
                }
                else if (data.OpenBlocks.Count > 0)
                {
                    BlockInfo tryBlock = data.OpenBlocks[data.OpenBlocks.Count - 1];
                    if (tryBlock.InFinally && tryBlock.SavedReturnTracking)
                        data.ReturnPaths.PopBranch();
                }
                closedBlock = BlockType.TryBlock;
                return;

            case StatementKind.EndWhile:
                isStatement = false;
                data.VariableScopes.Pop();
                closedBlock = BlockType.WhileBlock;
                return;

            case StatementKind.ExitFor:
                // When ConvertExitLoop returns false, the line becomes a plain break at its
                // indentation.
                if (!StatementConverter.ConvertExitLoop(ref line, ref data.ExitLabelCount, data.OpenBlocks, BlockType.ForBlock, Keywords.ExitFor))
                    line = StringHelper.GetIndentation(line) + "break";
                return;

            case StatementKind.ExitDo:
                if (!StatementConverter.ConvertExitLoop(ref line, ref data.ExitLabelCount, data.OpenBlocks, BlockType.DoBlock, Keywords.ExitDo))
                    line = StringHelper.GetIndentation(line) + "break";
                return;

            case StatementKind.ExitWhile:
                if (!StatementConverter.ConvertExitLoop(ref line, ref data.ExitLabelCount, data.OpenBlocks, BlockType.WhileBlock, Keywords.ExitWhile))
                    line = StringHelper.GetIndentation(line) + "break";
                return;

            case StatementKind.ExitTry:
                if (!StatementConverter.ConvertExitLoop(ref line, ref data.ExitLabelCount, data.OpenBlocks, BlockType.TryBlock, Keywords.ExitTry))
                    line = StringHelper.GetIndentation(line) + "break";
                return;

            // In a Select that became an if chain, an Exit Select right before another Case or End
            // Select is dropped, and any other one gets a note. Otherwise it is handled like a
            // loop exit, falling back to break.
            case StatementKind.ExitSelect:
                if (data.SelectBlocks.Count > 0 && data.SelectBlocks.Peek().ConvertedToIf)
                {
                    int nextIndex = LineHelper.NextNonBlankLine(lines, lineIndex + 1, true);
                    if (nextIndex > -1)
                    {
                        if (StringHelper.LineStartsWith(lines[nextIndex], 0, Keywords.Case, true, false, true) || StringHelper.LineStartsWith(lines[nextIndex], 0, Keywords.CaseElse, true, false, true) || StringHelper.LineStartsWith(lines[nextIndex], 0, Keywords.EndSelect, true, false, true))
                        {
                            skipLine = true;
                            return;
                        }
                    }
                    ConversionNotes.Add(NoteType.ExitSelectMustBeManuallyConverted);
                    return;
                }

                if (!StatementConverter.ConvertExitLoop(ref line, ref data.ExitLabelCount, data.OpenBlocks, BlockType.SelectBlock, Keywords.ExitSelect))
                    line = StringHelper.ReplaceFirst(line, Keywords.ExitSelect, "break", false, false, true);
                return;

            case StatementKind.ContinueFor:
                // When ConvertContinueLoop returns false, the line becomes a plain continue at its
                // indentation.
                if (!StatementConverter.ConvertContinueLoop(ref line, ref data.ContinueLabelCount, data.OpenBlocks, BlockType.ForBlock, Keywords.ContinueFor))
                    line = StringHelper.GetIndentation(line) + "continue";
                return;

            case StatementKind.ContinueDo:
                if (!StatementConverter.ConvertContinueLoop(ref line, ref data.ContinueLabelCount, data.OpenBlocks, BlockType.DoBlock, Keywords.ContinueDo))
                    line = StringHelper.GetIndentation(line) + "continue";
                return;

            case StatementKind.ContinueWhile:
                if (!StatementConverter.ConvertContinueLoop(ref line, ref data.ContinueLabelCount, data.OpenBlocks, BlockType.WhileBlock, Keywords.ContinueWhile))
                    line = StringHelper.GetIndentation(line) + "continue";
                return;

            // Resume and On Error forms are not converted. They get a note and are written as
            // non-statements.
            case StatementKind.Resume:
                ConversionNotes.Add(NoteType.ResumeStatementNotConverted);
                isStatement = false;
                return;

            case StatementKind.ResumeNext:
                ConversionNotes.Add(NoteType.ResumeNextStatementNotConverted);
                isStatement = false;
                return;

            case StatementKind.OnErrorResumeNext:
                ConversionNotes.Add(NoteType.OnErrorResumeNextStatementNotConverted);
                isStatement = false;
                return;

            case StatementKind.OnErrorGotoMinusOne:
                ConversionNotes.Add(NoteType.OnErrorGotoNegativeOneNotConverted);
                isStatement = false;
                return;

            case StatementKind.EndSelect:
                isStatement = false;
                closedBlock = BlockType.SelectBlock;
                if (data.SelectBlocks.Count > 0)
                {
                    // An empty Select pushed no case scope or branch, so nothing is popped for it.
                    if (!data.SelectBlocks.Peek().IsEmpty)
                    {
                        data.VariableScopes.Pop();
                        if (data.TrackReturnPaths)
                            data.ReturnPaths.PopBranch();
                    }
                    if (!data.SelectBlocks.Pop().ConvertedToIf && data.BlockDepth > 0)
                        data.BlockDepth--;
                }
                return;

            case StatementKind.EndUsing:
                isStatement = false;
                data.VariableScopes.Pop();
                closedBlock = BlockType.UsingBlock;
                return;

            case StatementKind.EndWith:
                // End With restores the outer With expression and is not written.
                if (data.WithExpressions.Count > 0)
                    data.WithExpressions.Pop();
                line = IGNORE_LINE;
                skipLine = true;
                return;

            case StatementKind.EndSyncLock:
                isStatement = false;
                closedBlock = BlockType.SyncLockBlock;
                return;

            case StatementKind.Try:
                // Try opens a block and a non-else branch, and adds a TryBlock entry that Finally
                // and End Try use later.
                data.BlockDepth++;
                line = StringHelper.GetIndentation(line) + "try:";
                opensBlock = true;
                isStatement = false;
                data.InsideMethod = true;
                CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.TryBlock);
                data.VariableScopes.Push();
                if (data.TrackReturnPaths)
                    data.ReturnPaths.PushBranch(false);
                data.OpenBlocks.Add(new BlockInfo(BlockType.TryBlock));
                return;

            case StatementKind.Finally:
                line = StringHelper.GetIndentation(line) + "finally:";
                continuesBlock = true;
                opensBlock = true;
                isStatement = false;
                CodeBlocks.MarkBlock(lines, lineIndex, BlockKind.FinallyBlock);
                // EnterFinally saves the current tracking state on the Try entry, and tracking is
                // then switched off for the Finally body.
                if (data.OpenBlocks.Count > 0)
                    data.OpenBlocks[data.OpenBlocks.Count - 1].EnterFinally(data.TrackReturnPaths);
                data.TrackReturnPaths = false;
                data.VariableScopes.Pop();
                data.VariableScopes.Push();
                return;

            default:
                return;
        }
    }

    /// <summary>
    /// Adds a note, at most once, when any := outside strings sits within round brackets, which
    /// marks a named argument. The search restarts one past each match.
    /// </summary>
    private static void CheckNamedArguments(string line)
    {
        int position = -1;
        while ((position = StringHelper.IndexOfOutsideStrings(line, ":=", position + 1, false, true)) > -1)
        {
            if (App.CancelConversion)
                return;

            if (BracketHelper.FindEnclosingBracket(line, position, BracketType.Round) != -1)
            {
                ConversionNotes.Add(NoteType.CouldNotResolveNamedParameters);
                return;
            }
        }
    }

    /// <summary>
    /// The parameter type is taken from the contents of the first parentheses. Returns an empty
    /// string when there are none.
    /// </summary>
    private static string GetSetterParameterType(string line)
    {
        int openParen = line.IndexOf('(');
        if (openParen > -1)
            return LineAnalyzer.GetTypeFromParameters(BracketHelper.GetBracketContentsAt(line, openParen));
        return "";
    }

    /// <summary>
    /// Runs when a class header closes and field initializers exist. With no type symbol, or no
    /// constructors, it inserts a blank line and a Public Sub new() with the initializers. With
    /// more than one constructor, it inserts the initialize-fields method that each constructor
    /// calls. A single constructor gets its initializers in ConvertMethodHeader instead. Returns
    /// true when lines were inserted.
    /// </summary>
    private static bool AddDefaultConstructor(string line, List<string> lines, int lineIndex)
    {
        if (ClassInitializers.HasFieldInitializers)
        {
            int insertAt = lineIndex;
            if (insertAt > -1)
            {
                // Inserted lines sit one Indent deeper than the header, less one level inside a
                // namespace.
                string indent = StringHelper.GetIndentation(line) + CodeGenerator.Indent;
                if (TypeContext.Instance.NamespaceDepth > 0 && indent.Length > CodeGenerator.Indent.Length)
                    indent = indent.Substring(CodeGenerator.Indent.Length);

                TypeSymbol typeSymbol = CodeModel.Instance.CurrentType;
                if (typeSymbol == null || typeSymbol.ConstructorCount == 0)
                {
                    lines.Insert(insertAt, "");
                    insertAt++;
                    lines.Insert(insertAt, indent + "Public Sub new()");
                    ClassInitializers.InsertInitializers(lines, ref insertAt, indent);
                    insertAt++;
                    lines.Insert(insertAt, indent + "End Sub");
                    return true;
                }

                if (typeSymbol.ConstructorCount > 1)
                {
                    lines.Insert(insertAt, "");
                    insertAt++;
                    lines.Insert(insertAt, indent + "Public Sub " + CodeGenerator.InitializeFieldsMethod + "()");
                    ClassInitializers.InsertInitializers(lines, ref insertAt, indent);
                    insertAt++;
                    lines.Insert(insertAt, indent + "End Sub");
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The word From counts as a query keyword unless it is followed by '(', '.' or '{', or the
    /// code model knows a local, field, property or method named From. A From at the very end of
    /// the line is not counted.
    /// </summary>
    private static bool IsLinqQuery(string line)
    {
        int fromPosition = StringHelper.IndexOfWord(line, "From", 0, true);
        if (fromPosition > -1)
        {
            int afterFrom = fromPosition + "From".Length;
            if (afterFrom < line.Length)
            {
                char nextChar = StringHelper.NextNonSpaceChar(line, afterFrom);
                if (nextChar == '(' || nextChar == '.' || nextChar == '{')
                    return false;

                if (!CodeModel.Instance.IsLocal("From") && !CodeModel.Instance.IsField("From") && !CodeModel.Instance.IsProperty("From") && !CodeModel.Instance.IsMethod("From"))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Mutable state for one main pass. Flags track which header or body is open, stacks and lists
    /// track open blocks, and the held comments wait for their header.
    /// </summary>
    internal class ConversionData : PythonConverter.ConversionState
    {
        /// <summary>
        /// Number of open blocks, as counted by the openers and closers in this file. Every
        /// decrement is guarded so the count never goes below zero.
        /// </summary>
        public int BlockDepth;
        public bool InClassHeader;
        public bool InStructureHeader;
        public bool InInterfaceHeader;
        /// <summary>
        /// Decides how lines are classified: while it is true, every line is an executable
        /// statement.
        /// </summary>
        public bool InsideMethod;
        public bool InsideEnum;
        public bool HasStaticInitializer;
        public bool IsFirstCase;
        /// <summary>
        /// Counters passed by reference to the loop exit and continue converters; they are reset at
        /// each method end.
        /// </summary>
        public int ExitLabelCount;
        public int ContinueLabelCount;
        /// <summary>
        /// Whether return paths are followed for the current function or getter. It is switched off
        /// inside Finally bodies.
        /// </summary>
        public bool TrackReturnPaths;
        /// <summary>
        /// Extra lines that FinishLine writes after the next line it writes, and then clears. It
        /// may be null.
        /// </summary>
        public List<string> PendingLines;
        public bool InGlobalNamespace;
        public bool NeedsEnumImport;
        public bool NeedsMathImport;
        public bool NeedsRandomImport;
        public bool NeedsDatetimeImport;
        public bool HasTypedFields;
        public bool StateFlag1;
        public bool StateFlag2;
        public bool StateFlag3;
        public bool UsesGeneric;
        public bool StateFlag4;
        public bool StateFlag5;
        public bool GenericBaseWritten;

        /// <summary>
        /// MemberwiseClone shares reference fields, so the return tracker, the current method, the
        /// Select and With stacks, the open blocks and the Do flags are replaced by copies.
        /// VariableScopes, the import dictionaries, EnumConverter, TypeParameters and PendingLines
        /// stay shared with the original.
        /// </summary>
        public ConversionData Clone
        {
            get
            {
                ConversionData copy = (ConversionData)MemberwiseClone();
                if (ReturnPaths != null)
                    copy.ReturnPaths = ReturnPaths.Clone;
                if (CurrentMethod != null)
                    copy.CurrentMethod = CurrentMethod.Clone;
                copy.SelectBlocks = CollectionHelper.Clone<SelectBlockInfo>(SelectBlocks, block => block.Clone);
                copy.OpenBlocks = CollectionHelper.Clone<BlockInfo>(OpenBlocks, block => block.Clone);
                copy.WithExpressions = CollectionHelper.Clone<string>(WithExpressions, null);
                copy.DoLoopConditions = CollectionHelper.Clone<bool>(DoLoopConditions, null);
                return copy;
            }
        }

        public VariableScopes VariableScopes = new VariableScopes();
        public ReturnPathTracker ReturnPaths = new ReturnPathTracker();
        /// <summary>
        /// Last converted line that was not a doc comment, the sentinel or empty. AddDefaultReturn
        /// reads it at the end of a function or getter.
        /// </summary>
        public string PreviousLine = "";
        public Dictionary<string, string> ImportAliases = new Dictionary<string, string>();
        public Dictionary<string, string> NamespaceImports = new Dictionary<string, string>();
        public MethodState CurrentMethod = new MethodState();
        /// <summary>
        /// One entry per open Do loop, true when the loop uses a condition variable; the count
        /// numbers those variables.
        /// </summary>
        public Stack<bool> DoLoopConditions = new Stack<bool>();
        public Stack<SelectBlockInfo> SelectBlocks = new Stack<SelectBlockInfo>();
        /// <summary>
        /// Open blocks with the innermost last. FinishLine closes and removes from the end, and
        /// Loop lines remove their Do entry directly.
        /// </summary>
        public List<BlockInfo> OpenBlocks = new List<BlockInfo>();
        /// <summary>
        /// With expressions with the innermost on top. The count also sets how far body lines are
        /// indented.
        /// </summary>
        public Stack<string> WithExpressions = new Stack<string>();
        /// <summary>
        /// Comment lines held while a header or constructor is open, each prefixed with CRLF.
        /// </summary>
        public string PendingComments = "";
        public string PendingInlineComment = "";
        /// <summary>
        /// Output offset of the current method's first written line, or -1 when it is not set.
        /// </summary>
        public int MethodStartPosition = -1;
        public EnumConverter EnumConverter = new EnumConverter();
        public HashSet<string> TypeParameters = new HashSet<string>();
    }
}
