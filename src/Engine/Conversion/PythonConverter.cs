using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Converts VB code to Python: the cleanup pass, the main pass, the final pass, the multi-line
/// strings, the helper classes and the post-processing (imports and layout). The main pass needs
/// some things before it gets to them, such as the declared members and the field initializers a
/// class's constructor sets at its header, so a run first collects them (Collect) and then
/// converts. ConvertSnippet does both; a folder conversion calls Reset once, Collect for each file
/// and then ConvertFile for each file.
/// </summary>
internal static class PythonConverter
{
    private static bool captureState;
    private static ConversionState fileState;

    /// <summary>
    /// The typing imports the type hints need; HelperMethodsVBToPython.ConvertTypeName sets them.
    /// </summary>
    internal class RequiredImports
    {
        public bool NeedsListImport;
        public bool NeedsDictImport;
        public bool NeedsCallableImport;
        public bool NeedsOptionalImport;
    }

    /// <summary>
    /// What the post-processing needs to know of a converted file. The main pass's ConversionData
    /// is one (it derives from this class), so the imports its type hints need are set on it while
    /// the file is converted. BlockOffsets and LineIndex place the end of the current block for a
    /// generated helper method (PythonPostProcessing.GetEndOfDefBlockForHelperMethod).
    /// </summary>
    internal class ConversionState : RequiredImports
    {
        public bool AddClassVar;
        public bool AddTypeVar;
        public bool AddGeneric;
        public List<string> CustomTypeVars = new List<string>();
        public List<BlockOffset> BlockOffsets = new List<BlockOffset>();
        public int LineIndex;

        public ConversionState()
        {
            // PerformMainPass makes a file's data before it reads a line, so the first state made
            // after Convert asked for one is the file's.
            if (captureState)
            {
                captureState = false;
                fileState = this;
            }
        }

        public bool AddList { get => NeedsListImport; set => NeedsListImport = value; }

        public bool AddDict { get => NeedsDictImport; set => NeedsDictImport = value; }

        public bool AddCallable { get => NeedsCallableImport; set => NeedsCallableImport = value; }

        public bool AddOptional { get => NeedsOptionalImport; set => NeedsOptionalImport = value; }
    }

    internal sealed class BlockOffset
    {
        public BlockOffset(BlockKind blockType, bool usesColonForEndBlock)
        {
            BlockType = blockType;
            UsesColonForEndBlock = usesColonForEndBlock;
        }

        public BlockKind BlockType { get; }

        /// <summary>
        /// True for a block whose end Python marks by the colon of the next clause (else, except)
        /// rather than by a line of its own.
        /// </summary>
        public bool UsesColonForEndBlock { get; }
    }

    /// <summary>
    /// Forgets everything an earlier conversion learned: types and members, field initializers,
    /// shared members, and the per-pass state.
    /// </summary>
    public static void Reset()
    {
        App.CancelConversion = false;
        InstanceFields.Reset();
        CodeModel.Instance.Clear();
        SharedMemberAccess.Reset();
        ResetPass();
    }

    /// <summary>
    /// Reads what a file declares, so that the conversion that follows knows it wherever it is
    /// used: the code model's types and members, and each type's field initializers.
    /// </summary>
    public static void Collect(string vbCode, string filePath)
    {
        App.CurrentFileName = filePath ?? "";
        OptionStatements.Reset();
        CodeModel.Instance.Scan(vbCode);
        ResetPass();
        string code = SourceCleanup.CleanSource(vbCode, out _, false, false, filePath);
        if (!StatementsOnly(code))
            RecordFields(StringHelper.SplitLines(code).ToList());
        ConversionNotes.Reset();
    }

    /// <summary>
    /// Converts the code typed or pasted in the main window. Helper classes the code needs are
    /// appended to it.
    /// </summary>
    public static string ConvertSnippet(string vbCode)
    {
        App.IsProjectConversion = false;
        Reset();
        Collect(vbCode, "");
        return Convert(vbCode, "", true);
    }

    /// <summary>
    /// Converts one file of a folder or project, after Collect has seen the files. The header
    /// comment of the options is put at the top; the helper classes are written as files of their
    /// own by the folder conversion.
    /// </summary>
    public static string ConvertFile(string vbCode, string filePath) => Convert(vbCode, filePath, false);

    private static void ResetPass()
    {
        HelperCodeRegistry.ResetAll();
        HelperClassesVBToPython.ResetHelperAnonymousTypeCounter();
        SourceCleanup.Reset();
        ImportMarkers.Reset();
        MemberConverter.Reset();
        ConversionNotes.Reset();
    }

    private static string Convert(string vbCode, string filePath, bool snippet)
    {
        App.CurrentFileName = filePath ?? "";
        ResetPass();
        OptionStatements.Reset();
        string code = SourceCleanup.CleanSource(vbCode, out _, false, false, filePath);
        if (App.CancelConversion)
            return "";
        try
        {
            StringSearch.BackslashEscapes = true;
            return ConvertPasses(code, filePath, snippet);
        }
        finally
        {
            StringSearch.BackslashEscapes = false;
        }
    }

    private static string ConvertPasses(string code, string filePath, bool snippet)
    {
        bool statementsOnly = StatementsOnly(code);
        // The fields a snippet declares outside any type are set in an __init__ at the top, as the
        // main pass does for a project file.
        if (snippet && !statementsOnly && InstanceFields.HasFieldsOutsideClass)
            code = GlobalInitializer() + code;

        ConversionState state;
        try
        {
            captureState = true;
            fileState = null;
            code = PythonConversion.PerformMainPass(code, false, true, statementsOnly, filePath);
            state = fileState ?? new ConversionState();
        }
        finally
        {
            captureState = false;
            fileState = null;
        }
        if (App.CancelConversion)
            return "";

        code = PythonConversion.PerformFinalPass(code, filePath);
        HelperClassesVBToPython.ConvertSingleQuotedMultilineStrings(ref code);
        if (snippet)
            HelperCodeRegistry.AppendHelpers(ref code);
        else
        {
            HelperCodeRegistry.AddHelperImports(ref code);
            CodeModel.Instance.AddTypeImports(ref code, filePath);
        }
        PostProcess(ref code, state, filePath.Length > 0 ? Options.Settings.HeaderComment : "");
        return Layout(code);
    }

    /// <summary>
    /// True when the code has no type, member or Imports declaration, only statements (and
    /// local declarations). It is then converted as the body of a method.
    /// </summary>
    private static bool StatementsOnly(string code)
    {
        List<string> lines = StringHelper.SplitLines(code).ToList();
        for (int index = 0; index < lines.Count; index++)
        {
            string text = lines[index].Trim();
            if (text.Length == 0 || text.StartsWith(CommentHelper.CommentMarker, StringComparison.Ordinal) || text.StartsWith("#", StringComparison.Ordinal))
                continue;
            string access = LineAnalyzer.GetAccessModifier(lines[index]);
            LineKind kind = LineAnalyzer.GetLineKind(lines[index], access, lines, index, false);
            if (kind != LineKind.Other && !(kind == LineKind.FieldDeclaration && access.Length == 0 && LineAnalyzer.IsLocalDeclaration(lines[index])))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Records the fields outside method bodies as the main pass would convert them, type by type,
    /// so that the initializers of instance fields are known (InstanceFields). An automatic
    /// property is a field too.
    /// </summary>
    private static void RecordFields(List<string> lines)
    {
        PythonConversion.ConversionData data = new PythonConversion.ConversionData();
        Stack<TypeKind> kinds = new Stack<TypeKind>();
        Stack<int> namespaceParts = new Stack<int>();
        string bodyEnd = null;
        TypeContext.Instance.Reset();
        if (ProjectSettings.Instance.RootNamespace.Length > 0)
            TypeContext.Instance.PushNamespace(ProjectSettings.Instance.RootNamespace);
        for (int index = 0; index < lines.Count; index++)
        {
            string line = lines[index];
            CommentHelper.ExtractInlineComment(ref line, out _);
            string text = line.Trim();
            if (text.Length == 0 || text[0] == '#')
                continue;
            if (bodyEnd != null)
            {
                if (Regex.IsMatch(text, @"^End\s+" + bodyEnd + @"\b", RegexOptions.IgnoreCase))
                    bodyEnd = null;
                continue;
            }
            if (Regex.IsMatch(text, @"^End\s+(Class|Structure|Module|Interface|Enum)\b", RegexOptions.IgnoreCase))
            {
                if (kinds.Count > 0)
                {
                    kinds.Pop();
                    TypeContext.Instance.EndType();
                }
                continue;
            }
            if (Regex.IsMatch(text, @"^End\s+Namespace\b", RegexOptions.IgnoreCase))
            {
                for (int part = namespaceParts.Count > 0 ? namespaceParts.Pop() : 0; part > 0; part--)
                    TypeContext.Instance.PopNamespace();
                continue;
            }
            string access = LineAnalyzer.GetAccessModifier(line);
            LineKind kind = LineAnalyzer.GetLineKind(line, access, lines, index, false);
            if (kind == LineKind.NamespaceStatement)
            {
                // As in the main pass, "A.B" is namespace B inside A, and Global is not written.
                string[] parts = LineAnalyzer.GetNamespaceName(line).Split('.').Where(part => part != "Global").ToArray();
                foreach (string part in parts)
                    TypeContext.Instance.PushNamespace(part);
                namespaceParts.Push(parts.Length);
                continue;
            }
            TypeKind typeKind = kind == LineKind.StructureHeader ? TypeKind.DotNetStructType : kind == LineKind.InterfaceHeader ? TypeKind.InterfaceType : kind == LineKind.EnumHeader ? TypeKind.Enum : TypeKind.ClassType;
            if (kind == LineKind.ClassHeader || kind == LineKind.ModuleHeader || kind == LineKind.StructureHeader || kind == LineKind.InterfaceHeader || kind == LineKind.EnumHeader)
            {
                string name = Regex.Match(LineAnalyzer.Core(line, out _), @"^\w+\s+\[?(\w+)").Groups[1].Value;
                kinds.Push(typeKind);
                TypeContext.Instance.BeginType(name, new List<string>(), new Dictionary<string, List<string>>(), typeKind, 0, kind == LineKind.ModuleHeader, false, StringHelper.GetIndentation(line), new HashSet<MemberSignature>());
            }
            else if ((kind == LineKind.MethodHeader || kind == LineKind.CustomEvent) && (kinds.Count == 0 || kinds.Peek() != TypeKind.InterfaceType))
                bodyEnd = kind == LineKind.CustomEvent ? "Event" : Regex.Match(LineAnalyzer.Core(line, out _), @"^\w+").Value;
            else if (kind == LineKind.AutomaticProperty || kind == LineKind.FieldDeclaration && (kinds.Count == 0 || kinds.Peek() != TypeKind.Enum))
                RecordField(line, access, kind, kinds.Count > 0 && kinds.Peek() == TypeKind.DotNetStructType, data);
        }
        TypeContext.Instance.Reset();
    }

    /// <summary>
    /// Records each variable of a field declaration, with the steps the main pass takes before it
    /// converts one: the default access, an automatic property made a field, one line a variable.
    /// </summary>
    private static void RecordField(string line, string access, LineKind kind, bool inStructure, PythonConversion.ConversionData data)
    {
        if (kind == LineKind.AutomaticProperty && StringHelper.IndexOfWord(line, Keywords.Implements, 0, true) > -1)
        {
            // One that implements an interface member stays a property over its backing field,
            // which is the field recorded (ConvertAutomaticProperty's first line).
            List<string> expanded = new List<string> { line };
            int at = 0;
            StatementConverter.ConvertAutomaticProperty(line, expanded, ref at);
            line = expanded[1];
            access = "Private";
        }
        else if (kind == LineKind.AutomaticProperty)
            StatementConverter.ConvertAutoPropertyToField(ref line, ref kind);
        if (access.Length == 0)
            StatementConverter.AddDefaultAccessModifier(ref line, ref access);
        for (string remaining = line; remaining.Length > 0;)
        {
            string field = remaining;
            DeclarationHelper.SplitMultipleDeclarations(access, ref field, out remaining);
            DeclarationConverter.ConvertFieldDeclaration(access, ref field, inStructure, TypeContext.Instance.IsModule, out _, TypeContext.Instance.GetCurrentTypeName(), true, data, out _, out _, out _);
        }
    }

    /// <summary>
    /// "Public Sub __init__()" with the recorded field initializers, in VB for the main pass.
    /// </summary>
    private static string GlobalInitializer()
    {
        List<string> lines = new List<string> { "Public Sub __init__()" };
        int index = 0;
        InstanceFields.InsertInstanceFields(lines, ref index, CodeGenerator.Indent);
        lines.Add("End Sub");
        return string.Join("\r\n", lines) + "\r\n";
    }

    /// <summary>
    /// The imports the text needs and PythonPostProcessing's placeholder replacement. With type
    /// hints on, the typing names the hints use are imported: those the conversion recorded and
    /// those the text shows (a fragment converted with its own data records its own). The header
    /// comment stays the first line.
    /// </summary>
    private static void PostProcess(ref string code, ConversionState state, string headerComment)
    {
        bool hasHeader = headerComment.Length > 0 && code.StartsWith(headerComment, StringComparison.Ordinal);
        if (hasHeader)
            code = code.Substring(headerComment.Length);
        string[] lines = code.Split(new[] { "\r\n" }, StringSplitOptions.None);
        for (int index = 0; index < lines.Length; index++)
            PythonPostProcessing.UpdateVBFunctions(ref lines[index]);
        code = string.Join("\r\n", lines);
        ImportMarkers.AddImports(ref code);
        if (Options.Default.AddTypeHints)
        {
            state.AddList |= UsesTyping(code, "List");
            state.AddDict |= UsesTyping(code, "Dict");
            state.AddCallable |= UsesTyping(code, "Callable");
            state.AddOptional |= UsesTyping(code, "Optional");
            state.AddClassVar |= UsesTyping(code, "ClassVar");
            state.AddGeneric |= UsesTyping(code, "Generic");
            state.AddTypeVar |= Regex.IsMatch(code, @"^\w+ = TypeVar\(", RegexOptions.Multiline);
            StringBuilder text = new StringBuilder(code);
            PythonPostProcessing.AppendTypeHintsImports(state, text);
            code = text.ToString();
        }
        if (hasHeader)
            code = headerComment + code;
    }

    private static bool UsesTyping(string code, string name) => Regex.IsMatch(code, @"(?<![\w.""])" + name + @"\[");

    /// <summary>
    /// Line endings as the options ask ("\r\n", or "\n"), and each indentation in spaces, or in
    /// tabs (a tab for NumberOfSpaces spaces) when they ask for tabs. Lines inside a triple-quoted
    /// string are text, so they keep their own indentation.
    /// </summary>
    private static string Layout(string code)
    {
        string[] lines = code.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        int width = Math.Max(1, Options.Dest.NumberOfSpaces);
        bool inString = false;
        for (int index = 0; index < lines.Length; index++)
        {
            if (!inString)
            {
                string indentation = StringHelper.GetIndentation(lines[index]);
                int columns = indentation.Sum(c => c == '\t' ? width : 1);
                string rebuilt = Options.Dest.UseTabs ? new string('\t', columns / width) + new string(' ', columns % width) : new string(' ', columns);
                lines[index] = rebuilt + lines[index].Substring(indentation.Length);
            }
            if (Regex.Matches(lines[index], "\"\"\"").Count % 2 == 1)
                inString = !inString;
        }
        return string.Join(Options.Dest.UseSlashNLineEndings ? "\n" : "\r\n", lines);
    }
}
