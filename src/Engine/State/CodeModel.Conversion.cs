using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MK = MemberSymbol.MemberKind;
using ConversionData = PythonConversion.ConversionData;

/// <summary>
/// The rewrites of member references. Each step handles one kind of reference, so that a line is
/// never rewritten twice: a reference another step has already qualified has a '.' in front of it.
/// </summary>
internal sealed partial class CodeModel
{
    private sealed class Ref
    {
        public string Name = "";
        public int Start, End;
        public bool IsQualified;
        public string Qualifier = "";
        public int QualifierStart;
        public int Open = -1, Close = -1;
        public string PreviousWord = "";
        public bool IsNamedArgument;

        public string Arguments(string line) => Open > -1 ? line.Substring(Open + 1, Close - Open - 1) : "";
    }

    /// <summary>
    /// Words after which a name is being declared, or is a label or event, not a member use.
    /// </summary>
    private static readonly HashSet<string> declarationWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "Class", "Structure", "Module", "Interface", "Enum", "Namespace", "Sub", "Function", "Property", "Event", "Operator", "Delegate",
        "Declare", "Dim", "Const", "Static", "Each", "Catch", "Imports", "Inherits", "Implements", "GoTo", "Handles", "RaiseEvent"
    };

    /// <summary>
    /// Words after which a name is a type.
    /// </summary>
    private static readonly HashSet<string> typeWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "As", "New", "Of", "GetType" };

    private static Ref ReadRef(string line, int start, int end)
    {
        Ref reference = new Ref { Name = line.Substring(start, end - start), Start = start, End = end, QualifierStart = start };
        int before = ModelLexer.PrevNonSpace(line, start);
        if (before > -1 && line[before] == '.' && (before == 0 || line[before - 1] != '.'))
        {
            reference.IsQualified = true;
            reference.QualifierStart = ModelLexer.QualifierStart(line, before);
            reference.Qualifier = line.Substring(reference.QualifierStart, before - reference.QualifierStart).Trim();
        }
        else
            reference.PreviousWord = ModelLexer.WordBefore(line, start);
        int after = ModelLexer.NextNonSpace(line, end);
        if (after > -1 && line[after] == ':' && after + 1 < line.Length && line[after + 1] == '=')
            reference.IsNamedArgument = true;
        else if (after > -1 && line[after] == '(')
        {
            reference.Close = ModelLexer.MatchClose(line, after);
            reference.Open = reference.Close > -1 ? after : -1;
        }
        return reference;
    }

    private delegate bool RefConverter(Ref reference, ref string line, out int resume);

    /// <summary>
    /// Where the calls a step has written in writtenLine begin: a later step that finds the
    /// qualifier the step put in front of one does not take it for a qualified call and convert
    /// it again.
    /// </summary>
    private readonly List<int> written = new List<int>();
    private string writtenLine;

    /// <summary>
    /// Offers each name of the line to convert. On a declaration only the initializer after '=' is
    /// looked at. When convert changes the line, the walk goes on from resume.
    /// </summary>
    private void Rewrite(ref string line, bool isDeclaration, bool skipTypeNames, RefConverter convert)
    {
        if (line != writtenLine)
            written.Clear();
        if (line.Length == 0 || (types.Count == 0 && !FileType.Members.Any()))
            return;
        int i = 0;
        if (isDeclaration)
        {
            int equals = ModelLexer.AssignmentIndex(line, out string op);
            if (equals < 0)
                return;
            i = equals + op.Length + 1;
        }
        while (ModelLexer.NextIdentifier(line, ref i, out int start))
        {
            Ref reference = ReadRef(line, start, i);
            if (reference.IsNamedArgument || declarationWords.Contains(reference.PreviousWord) || (skipTypeNames && typeWords.Contains(reference.PreviousWord)) || (reference.IsQualified && written.Contains(reference.QualifierStart) && !reference.Qualifier.EndsWith(")")))
                continue;
            int length = line.Length;
            if (convert(reference, ref line, out int resume))
            {
                i = Math.Max(resume, start + 1);
                for (int k = 0; k < written.Count; k++)
                {
                    if (written[k] > start)
                        written[k] += line.Length - length;
                }
            }
        }
        writtenLine = line;
    }

    private static string Splice(string line, int from, int to, string text) => line.Substring(0, from) + text + line.Substring(to);

    private static string Indentation(string line) => line.Substring(0, line.Length - line.TrimStart().Length);

    /// <summary>
    /// True when the reference is what the statement assigns to: it starts the line and an
    /// assignment operator follows it.
    /// </summary>
    private static bool IsAssignmentTarget(string line, Ref reference) => AssignmentDetector.IsAssignmentTarget(line, reference.Name, reference.Start);

    /// <summary>
    /// Writes the call of the overload the arguments fit: a method's MethodMemberInfo writes it
    /// (CallSite.ConvertReference), a property read becomes prefix + getter + "(" + arguments +
    /// ")". The walk resumes inside the arguments, so calls nested in them are converted too.
    /// </summary>
    private bool RewriteCall(ref string line, Ref reference, MemberSymbol member, string prefix, CallSite site, out int resume)
    {
        string arguments = "", typeArguments = "";
        int to = reference.End;
        if (reference.Open > -1)
        {
            to = reference.Close + 1;
            arguments = reference.Arguments(line);
            // Type arguments, as in Create(Of T)(x), have no Python form.
            if (ModelLexer.StartsWithWord(arguments.Trim(), "Of"))
            {
                typeArguments = TypeArguments.Format(line.Substring(reference.Open, to - reference.Open));
                int next = ModelLexer.NextNonSpace(line, to);
                int close = next > -1 && line[next] == '(' ? ModelLexer.MatchClose(line, next) : -1;
                arguments = close > -1 ? line.Substring(next + 1, close - next - 1) : "";
                line = Splice(line, reference.End, close > -1 ? next : to, "");
                to = close > -1 ? close + 1 - (next - reference.End) : reference.End;
            }
            member = ChooseOverload(member, arguments);
        }
        if (member.Kind == MK.Method)
        {
            written.Add(reference.QualifierStart);
            bool converted = site.ConvertReference(ref line, reference, member, typeArguments, out resume);
            // The code's own ToString stays a call of it: the final pass writes x.ToString() as
            // str(x), and the flag it takes off when it is done keeps this call from that.
            int name = resume - member.Name.Length;
            if (member.Name == "ToString" && name > 0 && string.CompareOrdinal(line, name, member.Name, 0, member.Name.Length) == 0)
            {
                line = line.Insert(name, "TangibleTempFlag_");
                resume += "TangibleTempFlag_".Length;
                return true;
            }
            return converted;
        }
        if (reference.Open > -1)
            arguments = ConvertArguments(member, arguments) ?? arguments.Trim();
        string head = prefix + (member.Kind == MK.Property ? member.GetterName : member.PythonName) + "(";
        line = Splice(line, reference.Start, to, head + arguments + ")");
        written.Add(reference.QualifierStart);
        resume = reference.Start + head.Length;
        return true;
    }

    /// <summary>
    /// Where a call stands in the pass, as MethodMemberInfo needs it: a ByRef argument's holder is
    /// declared in the output before the line, and its value copied back on a line put after it
    /// in lines.
    /// </summary>
    private sealed class CallSite
    {
        private readonly StringBuilder output;
        private readonly List<string> lines;
        private readonly Dictionary<string, int> counters;
        private readonly ConversionData data;
        public int LineIndex;

        public CallSite(StringBuilder output, List<string> lines, int lineIndex, Dictionary<string, int> counters, ConversionData data)
        {
            this.output = output;
            this.lines = lines;
            LineIndex = lineIndex;
            this.counters = counters;
            this.data = data;
        }

        /// <summary>
        /// Has the member's MethodMemberInfo write the call: its qualifier, Python name and
        /// arguments. The walk resumes after the name, inside the arguments.
        /// </summary>
        public bool ConvertReference(ref string line, Ref reference, MemberSymbol member, string typeArguments, out int resume)
        {
            int qualifierStart = reference.QualifierStart, nameIndex = reference.Start, end = reference.End;
            string qualifier = reference.Qualifier;
            bool changed = false;
            MethodMemberInfo info = member.Info;
            bool converted = info.ConvertReference(ref line, ref qualifierStart, ref nameIndex, ref end, member.Name, ref qualifier, typeArguments, output, lines, ref LineIndex, counters, false, out _, ref changed, false, data);
            resume = nameIndex + (info.NewName.Length > 0 ? info.NewName : member.Name).Length;
            return converted;
        }
    }

    private static MemberSymbol ChooseOverload(MemberSymbol member, string arguments)
    {
        if (member.Owner == null)
            return member;
        int count = arguments.Trim().Length == 0 ? 0 : ModelLexer.SplitTopLevel(arguments, ',').Count;
        List<MemberSymbol> overloads = member.Owner.Named(member.Name).Where(m => m.Kind == member.Kind).ToList();
        return overloads.FirstOrDefault(m => m.Parameters.Count == count)
            ?? overloads.FirstOrDefault(m => m.RequiredCount <= count && (m.Parameters.Count >= count || m.Parameters.Any(p => p.IsParamArray)))
            ?? member;
    }

    /// <summary>
    /// Puts named arguments in their positions and fills skipped optional ones with their
    /// defaults (OptionalArguments): xx(1, b := 2) with an optional c = 0 gives "1, 2, 0",
    /// SubTwo(, b) gives "3, b". Returns null when the arguments do not fit the parameters.
    /// </summary>
    private static string ConvertArguments(MemberSymbol member, string arguments)
    {
        OptionalArguments.ExpandNamedArguments(ref arguments, member.Parameters.Count, member.Parameters, out _, out bool failed);
        string[] parts = ModelLexer.SplitTopLevel(arguments, ',').Select(p => p.Trim()).ToArray();
        if (failed || (parts.Length == 1 && parts[0].Length == 0))
            return failed ? null : "";
        bool filled = false;
        OptionalArguments.FillMissing(member.Parameters, parts, ref filled, out failed);
        return failed ? null : string.Join(", ", parts);
    }

    #region Types and import aliases

    /// <summary>
    /// A nested type, or a type of a namespace written as a class, used by its bare name inside a
    /// method gets its Python path: inside class Sample, "New myVoidDelegate(" becomes
    /// "New Sample.myVoidDelegate(". Outside methods the name is left, since Python reaches a
    /// class body's names there directly.
    /// </summary>
    public void ConvertTypes(ref string line, bool insideMethod)
    {
        if (!insideMethod)
            return;
        Rewrite(ref line, false, false, (Ref reference, ref string text, out int resume) =>
        {
            resume = reference.End;
            if (reference.IsQualified || IsLocalName(reference.Name))
                return false;
            TypeSymbol type = FindType(reference.Name);
            if (type == null || type.PythonPath.Length <= type.Name.Length || FindInScope(reference.Name, null) != null)
                return false;
            string qualifier = type.PythonPath.Substring(0, type.PythonPath.Length - type.Name.Length);
            string container = qualifier.TrimEnd('.');
            // A type nested in a module is visible everywhere, as the module's members are.
            if (Current.PythonPath != container && !Current.PythonPath.StartsWith(qualifier, StringComparison.OrdinalIgnoreCase) && !(type.Outer != null && type.Outer.IsModule))
                return false;
            text = Splice(text, reference.Start, reference.Start, qualifier);
            resume = reference.End + qualifier.Length;
            return true;
        });
    }

    /// <summary>
    /// Replaces an Imports alias with what it stands for, so that the later steps see the real
    /// name. Imports lines keep their alias.
    /// </summary>
    public void ApplyImportAliases(ref string line, Dictionary<string, string> aliases)
    {
        if (aliases == null || aliases.Count == 0 || ModelLexer.StartsWithWord(line.TrimStart(), "Imports"))
            return;
        int i = 0;
        while (ModelLexer.NextIdentifier(line, ref i, out int start))
        {
            Ref reference = ReadRef(line, start, i);
            string alias = reference.Name;
            string target = aliases.FirstOrDefault(p => string.Equals(p.Key, alias, StringComparison.OrdinalIgnoreCase)).Value;
            if (target == null || reference.IsQualified || reference.IsNamedArgument || declarationWords.Contains(reference.PreviousWord) || IsLocalName(alias))
                continue;
            line = Splice(line, start, i, target);
            i = start + target.Length;
        }
    }

    /// <summary>
    /// Puts the aliases back where their full names are still in the line after the conversion.
    /// </summary>
    public void RestoreImportAliases(ref string line, Dictionary<string, string> aliases)
    {
        if (aliases == null)
            return;
        foreach (KeyValuePair<string, string> alias in aliases)
        {
            if (alias.Value.Length == 0)
                continue;
            int at = -1;
            while ((at = line.IndexOf(alias.Value, at + 1, StringComparison.Ordinal)) > -1)
            {
                int end = at + alias.Value.Length;
                if ((at > 0 && (ModelLexer.IsPart(line[at - 1]) || line[at - 1] == '.')) || (end < line.Length && ModelLexer.IsPart(line[end])) || InsideLiteral(line, at))
                    continue;
                line = Splice(line, at, end, alias.Key);
            }
        }
    }

    private static bool InsideLiteral(string line, int index)
    {
        for (int i = 0; i < index; i++)
        {
            if (line[i] == '"' || line[i] == '\'')
            {
                i = ModelLexer.SkipLiteral(line, i) - 1;
                if (i >= index)
                    return true;
            }
        }
        return false;
    }

    #endregion

    #region Members and calls

    /// <summary>
    /// Fields and constants reached through a qualifier ("X.IntValue") get their Python name, and
    /// an array's index list becomes brackets; bare ones are converted with the calls
    /// (ConvertFields).
    /// </summary>
    public void ConvertMembers(ref string line, bool isDeclaration)
    {
        if (isDeclaration && CurrentMember == null)
            ConvertDeclaredName(ref line);
        Rewrite(ref line, isDeclaration, true, (Ref reference, ref string text, out int resume) =>
        {
            resume = reference.End;
            MemberSymbol member = reference.IsQualified ? FindMember(Resolve(reference.Qualifier, out _), reference.Name, m => m.IsValue) : null;
            if (member == null || (member.PythonName == reference.Name && !IsElementAccess(member, reference)))
                return false;
            return WriteMember(ref text, reference, member, member.PythonName, out resume);
        });
    }

    /// <summary>
    /// Each field or constant the line names bare is converted by its FieldMemberInfo, which qualifies
    /// and renames every reference to it: a class's own at class level (ConvertClassLevelReferences),
    /// another module's in that module's scope (ConvertSharedOrGlobalReferences). On a declaration only the initializer
    /// after '=' is looked at.
    /// </summary>
    private void ConvertFields(ref string line, bool isDeclaration, StringBuilder output, List<string> lines, ref int lineIndex, Dictionary<string, int> localCounts, bool isStatement, ConversionData data)
    {
        int from = 0;
        if (isDeclaration)
        {
            int equals = ModelLexer.AssignmentIndex(line, out string op);
            if (equals < 0)
                return;
            from = equals + op.Length + 1;
        }
        string code = line.Substring(from), scopeName = Current.PythonPath;
        List<string> names = new List<string>();
        for (int i = 0; ModelLexer.NextIdentifier(code, ref i, out int start);)
            names.Add(code.Substring(start, i - start));
        foreach (string name in names.Distinct())
        {
            MemberSymbol member = FindInScope(name, m => m.Kind == MK.Field || m.Kind == MK.Constant);
            if (member == null || member.Owner == null)
                continue;
            if (member.Owner.IsModule && member.Owner != Current)
                member.Field.ConvertSharedOrGlobalReferences(ref code, member.Owner.PythonPath, scopeName, output, lines, lineIndex, ref lineIndex, isStatement, out _, localCounts, data);
            else
                member.Field.ConvertClassLevelReferences(ref code, scopeName, output, lines, lineIndex, ref lineIndex, isStatement, out _, localCounts, data);
        }
        line = line.Substring(0, from) + code;
    }

    /// <summary>
    /// An array field with an index list, other than the bounds of a ReDim.
    /// </summary>
    private static bool IsElementAccess(MemberSymbol member, Ref reference) => member.IsArray && reference.Open > -1 && !string.Equals(reference.PreviousWord, "ReDim", StringComparison.OrdinalIgnoreCase) && !string.Equals(reference.PreviousWord, "Preserve", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Writes name over the reference; an array field's element access "(i, j)" becomes "[i][j]",
    /// and the walk goes on inside the indexes.
    /// </summary>
    private static bool WriteMember(ref string text, Ref reference, MemberSymbol member, string name, out int resume)
    {
        int end = reference.End;
        resume = reference.Start + name.Length;
        if (IsElementAccess(member, reference))
        {
            name += "[" + string.Join("][", ModelLexer.SplitTopLevel(reference.Arguments(text), ',').Select(index => index.Trim())) + "]";
            end = reference.Close + 1;
            resume++;
        }
        text = Splice(text, reference.Start, end, name);
        return true;
    }

    /// <summary>
    /// A field or constant declared at type level, converted to "Name = value" or "Name: hint =
    /// value", gets its Python name, as its uses do (a private prefix, an upper-cased constant).
    /// </summary>
    private void ConvertDeclaredName(ref string line)
    {
        int start = line.Length - line.TrimStart().Length, end = start;
        while (end < line.Length && ModelLexer.IsPart(line[end]))
            end++;
        int next = ModelLexer.NextNonSpace(line, end);
        if (end == start || next < 0 || (line[next] != '=' && line[next] != ':'))
            return;
        MemberSymbol member = Current.Named(line.Substring(start, end - start)).FirstOrDefault(m => m.Kind == MK.Field || m.Kind == MK.Constant);
        if (member != null)
            line = Splice(line, start, end, member.PythonName);
    }

    /// <summary>
    /// A statement that calls a method without parentheses gets them: "Refresh" becomes
    /// "Refresh()", and "Log a, b" becomes "Log(a, b)".
    /// </summary>
    public void ConvertCallTargets(ref string line, bool isLocalDeclaration)
    {
        string trimmed = line.TrimStart();
        if (isLocalDeclaration || trimmed.Length == 0 || !ModelLexer.IsStart(trimmed[0]))
            return;
        int i = line.Length - trimmed.Length;
        int end = i;
        while (end < line.Length && (ModelLexer.IsPart(line[end]) || line[end] == '.'))
            end++;
        string target = line.Substring(i, end - i);
        int dot = target.LastIndexOf('.');
        MemberSymbol member = dot < 0 ? FindInScope(target, m => m.Kind == MK.Method) : FindMember(Resolve(target.Substring(0, dot), out _), target.Substring(dot + 1), m => m.Kind == MK.Method);
        if (member == null)
            return;
        string rest = line.Substring(end).Trim();
        if (rest.Length == 0)
            line = line.Substring(0, end) + "()";
        else if (line[end] == ' ' && "(=.+-*/\\^&<>:".IndexOf(rest[0]) < 0 && !ModelLexer.StartsWithWord(rest, "Mod") && !ModelLexer.StartsWithWord(rest, "And") && !ModelLexer.StartsWithWord(rest, "Or"))
            line = line.Substring(0, end) + "(" + rest + ")";
    }

    /// <summary>
    /// Calls of methods reached by their bare name: "xx (1, b := 2)" becomes "this._xx(1, 2, 0)"
    /// and a module method "Module.Method(...)". Inside a function its own name without arguments
    /// is the result variable and is left alone.
    /// </summary>
    public void ConvertMethodCalls(ref string line, StringBuilder output, string typeName, List<string> lines, int lineIndex, ref int insertIndex, bool isDeclaration, Dictionary<string, int> localCounts, out bool handled, ref bool continuesBlock, bool isStatement, ConversionData data)
    {
        handled = false;
        ConvertFields(ref line, isDeclaration, output, lines, ref insertIndex, localCounts, isStatement, data);
        ConvertConstructions(ref line, output, lines, ref insertIndex, localCounts, data);
        CallSite site = new CallSite(output, lines, insertIndex, localCounts, data);
        Rewrite(ref line, isDeclaration, true, (Ref reference, ref string text, out int resume) =>
        {
            resume = reference.End;
            if (reference.IsQualified || (reference.Open < 0 && IsCurrentMemberName(reference.Name)))
                return false;
            MemberSymbol member = FindInScope(reference.Name, m => m.Kind == MK.Method);
            // A Python built-in the conversion wrote ("print" for Console.WriteLine) is not the
            // method of the code that differs from it in case only.
            if (member != null && reference.Name != member.Name && PythonBuiltIns.Contains(reference.Name))
                return false;
            if (member != null && (string.Equals(reference.PreviousWord, "AddressOf", StringComparison.OrdinalIgnoreCase) || (reference.Open < 0 && member.RequiredCount > 0 && ModelLexer.NextNonSpace(text, reference.End) is int next && (next < 0 || ",)".IndexOf(text[next]) > -1))))
                return WriteMethodReference(ref text, reference, member, out resume);
            return member != null && RewriteCall(ref text, reference, member, Qualifier(member), site, out resume);
        });
        insertIndex = site.LineIndex;
    }

    /// <summary>
    /// "AddressOf m" passed or assigned as a value (or m where an argument list it needs is
    /// missing, once AddressOf has gone) is the method itself, "this._m" (bound to the instance) or
    /// "Owner.m"; inside "New D(AddressOf m)" it is left to the delegate creation.
    /// </summary>
    private bool WriteMethodReference(ref string text, Ref reference, MemberSymbol member, out int resume)
    {
        int from = string.Equals(reference.PreviousWord, "AddressOf", StringComparison.OrdinalIgnoreCase) ? text.LastIndexOf("AddressOf", reference.Start, StringComparison.OrdinalIgnoreCase) : reference.Start;
        resume = reference.End;
        if (Regex.IsMatch(text.Substring(0, from), @"\bNew\s+[\w.]+\s*\(\s*$", RegexOptions.IgnoreCase))
            return false;
        string method = Qualifier(member) + member.PythonName;
        text = Splice(text, from, reference.End, method);
        resume = from + method.Length;
        return true;
    }

    /// <summary>
    /// A variable given a new instance of a type of the code, "v = New T(1, c := 3)", has the
    /// arguments of the constructor they fit put in order, omitted optional ones filled in and
    /// ByRef ones held (ArrayDeclarationConverter).
    /// </summary>
    private void ConvertConstructions(ref string line, StringBuilder output, List<string> lines, ref int insertIndex, Dictionary<string, int> localCounts, ConversionData data)
    {
        int i = 0;
        while (ModelLexer.NextIdentifier(line, ref i, out int start))
        {
            if (!string.Equals(ModelLexer.WordBefore(line, start), "New", StringComparison.OrdinalIgnoreCase))
                continue;
            while (i + 1 < line.Length && line[i] == '.' && ModelLexer.IsStart(line[i + 1]))
                ModelLexer.NextIdentifier(line, ref i, out _);
            string typeName = line.Substring(start, i - start);
            int open = ExpressionParser.FindArgumentListStart(line, start, typeName, out _);
            TypeSymbol type = FindType(typeName);
            MemberSymbol constructor = type?.All.FirstOrDefault(m => m.Kind == MK.Constructor && !m.IsShared);
            if (open < 0 || constructor == null)
                continue;
            constructor = ChooseOverload(constructor, line.Substring(open + 1, Math.Max(open, ModelLexer.MatchClose(line, open)) - open - 1));
            int count = constructor.Parameters.Count;
            bool hasParamArray = constructor.Parameters.Any(p => p.IsParamArray);
            ArrayDeclarationConverter converter = new ArrayDeclarationConverter(typeName, "", "", count, false, true, false, count, hasParamArray ? count - 1 : constructor.RequiredCount, constructor.Parameters, hasParamArray, new ConversionOptions());
            bool linesInserted = false;
            converter.ConvertArrayDeclaration(ref line, start, "", true, output, lines, ref insertIndex, localCounts, ref linesInserted, false, true, data);
        }
    }

    private static readonly HashSet<string> PythonBuiltIns = new HashSet<string> { "print", "input", "len", "str", "int", "float", "bool", "chr", "ord", "abs", "max", "min", "round", "range", "sum", "list", "dict", "set", "type", "isinstance", "format", "sorted", "reversed", "raise" };

    private bool IsCurrentMemberName(string name) => CurrentMember != null && string.Equals(CurrentMember.Name, name, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Reads of properties reached by their bare name become getter calls:
    /// "ParameterizedProperty(1)" becomes "this.get_parameterized_property(1)". A variable whose
    /// type has a default property is read through it: "y(3)" becomes "y.get(3)".
    /// </summary>
    public void ConvertPropertyCalls(ref string line, StringBuilder output, string typeName, List<string> lines, int lineIndex, ref int insertIndex, bool isDeclaration, Dictionary<string, int> localCounts, out bool handled, ref bool continuesBlock, bool isStatement, ConversionData data)
    {
        handled = false;
        CallSite site = new CallSite(output, lines, insertIndex, localCounts, data);
        Rewrite(ref line, isDeclaration, true, (Ref reference, ref string text, out int resume) =>
        {
            resume = reference.End;
            if (reference.IsQualified || IsAssignmentTarget(text, reference) || (reference.Open < 0 && IsCurrentMemberName(reference.Name)))
                return false;
            MemberSymbol property = FindInScope(reference.Name, m => m.Kind == MK.Property);
            if (property != null)
                return RewriteCall(ref text, reference, property, Qualifier(property), site, out resume);
            if (reference.Open < 0)
                return false;
            MemberSymbol defaultProperty = FindType(LocalType(reference.Name))?.DefaultProperty;
            return defaultProperty != null && ReadThroughDefault(ref text, reference, defaultProperty, out resume);
        });
        insertIndex = site.LineIndex;
    }

    private static bool ReadThroughDefault(ref string line, Ref reference, MemberSymbol defaultProperty, out int resume)
    {
        string accessor = "." + defaultProperty.GetterName;
        line = Splice(line, reference.End, reference.Open, accessor);
        resume = reference.End + accessor.Length;
        return true;
    }

    /// <summary>
    /// Members reached through a type name: "SomeType.Create(x)", "ModuleSample.ModuleMethod".
    /// </summary>
    public void ConvertStaticCalls(ref string line, StringBuilder output, string typeName, List<string> lines, ref int insertIndex, bool isDeclaration, Dictionary<string, int> localCounts, out bool handled, ref bool continuesBlock, bool isStatement, ConversionData data)
    {
        handled = false;
        CallSite site = new CallSite(output, lines, insertIndex, localCounts, data);
        Rewrite(ref line, isDeclaration, true, (Ref reference, ref string text, out int resume) =>
        {
            resume = reference.End;
            if (!reference.IsQualified)
                return false;
            TypeSymbol type = Resolve(reference.Qualifier, out bool typeAccess);
            if (type == null || !typeAccess || IsAssignmentTarget(text, reference))
                return false;
            MemberSymbol member = FindMember(type, reference.Name, m => m.Kind == MK.Method || m.Kind == MK.Property);
            return member != null && RewriteCall(ref text, reference, member, "", site, out resume);
        });
        insertIndex = site.LineIndex;
    }

    /// <summary>
    /// Members reached through an object: "obj.Method(x)" gets its Python name and arguments,
    /// "obj.Prop" its getter call, "y.item(3)" (the default property) "y.get(3)", and a field
    /// whose type has a default property is read through it.
    /// </summary>
    public void ConvertQualifiedCalls(ref string line, StringBuilder output, string typeName, List<string> lines, ref int insertIndex, bool isDeclaration, Dictionary<string, int> localCounts, out bool handled, ref bool continuesBlock, bool isStatement, ConversionData data)
    {
        handled = false;
        CallSite site = new CallSite(output, lines, insertIndex, localCounts, data);
        Rewrite(ref line, isDeclaration, true, (Ref reference, ref string text, out int resume) =>
        {
            resume = reference.End;
            if (!reference.IsQualified || IsAssignmentTarget(text, reference))
                return false;
            TypeSymbol type = Resolve(reference.Qualifier, out bool typeAccess);
            if (type == null || typeAccess)
                return false;
            MemberSymbol member = FindMember(type, reference.Name, m => m.Kind == MK.Method || m.Kind == MK.Property);
            if (member != null)
                return RewriteCall(ref text, reference, member, "", site, out resume);
            if (reference.Open < 0)
                return false;
            MemberSymbol field = FindMember(type, reference.Name, m => m.Kind == MK.Field && !m.IsArray);
            MemberSymbol defaultProperty = field != null ? FindType(field.TypeName)?.DefaultProperty : null;
            return defaultProperty != null && ReadThroughDefault(ref text, reference, defaultProperty, out resume);
        });
        insertIndex = site.LineIndex;
    }

    #endregion

    #region Assignments

    /// <summary>
    /// Delegates: "New D(AddressOf m)" becomes "D(Owner.m, this)", and so does a bare name that is
    /// no known variable, taken as a method as C# takes a method group. Any other value assigned
    /// to a delegate-typed target is wrapped as "D(value, null)", since a lambda binds its own
    /// arguments.
    /// </summary>
    public void ConvertAssignments(ref string line, string typeName, StringBuilder output, List<string> lines, int lineIndex, ref int insertIndex, bool isDeclaration, out bool handled, Dictionary<string, int> localCounts, ConversionData data)
    {
        handled = false;
        ConvertDelegateCreations(ref line);
        int equals = ModelLexer.AssignmentIndex(line, out string op);
        if (equals < 0 || op.Length > 0)
            return;
        string target = line.Substring(0, equals).Trim();
        string targetType;
        if (isDeclaration)
            ReadAsClause(target, out targetType, out _);
        else
            targetType = TypeNameOf(target);
        DelegateSymbol symbol = FindType(targetType) as DelegateSymbol;
        string value = line.Substring(equals + 1).Trim();
        if (symbol == null || value.Length == 0 || value == "null" || value.StartsWith(symbol.PythonPath + "(", StringComparison.OrdinalIgnoreCase))
            return;
        string method = ModelLexer.StartsWithWord(value, "AddressOf") ? value.Substring("AddressOf".Length).Trim() : StringSearch.IsIdentifier(value, true) && TypeNameOf(value).Length == 0 ? value : null;
        string wrapped = method != null ? MethodReference(method) : value + ", null";
        line = line.Substring(0, equals + 1) + " " + symbol.PythonPath + "(" + wrapped + ")";
    }

    private void ConvertDelegateCreations(ref string line)
    {
        int i = 0;
        while (ModelLexer.NextIdentifier(line, ref i, out int start))
        {
            if (!string.Equals(line.Substring(start, i - start), "AddressOf", StringComparison.OrdinalIgnoreCase))
                continue;
            int open = ModelLexer.PrevNonSpace(line, start);
            int close = open > -1 && line[open] == '(' ? ModelLexer.MatchClose(line, open) : -1;
            int typeEnd = ModelLexer.PrevNonSpace(line, open);
            if (close < 0 || typeEnd < 0 || !ModelLexer.IsPart(line[typeEnd]))
                continue;
            int typeStart = typeEnd;
            while (typeStart > 0 && (ModelLexer.IsPart(line[typeStart - 1]) || line[typeStart - 1] == '.'))
                typeStart--;
            DelegateSymbol symbol = FindType(line.Substring(typeStart, typeEnd + 1 - typeStart)) as DelegateSymbol;
            if (symbol == null)
                continue;
            int from = string.Equals(ModelLexer.WordBefore(line, typeStart), "New", StringComparison.OrdinalIgnoreCase) ? line.LastIndexOf("New", typeStart, StringComparison.OrdinalIgnoreCase) : typeStart;
            string replacement = symbol.PythonPath + "(" + MethodReference(line.Substring(i, close - i).Trim()) + ")";
            line = Splice(line, from, close + 1, replacement);
            i = from + replacement.Length;
        }
    }

    /// <summary>
    /// The method and the instance a delegate calls: "Sample.instanceMethod, this" for an instance
    /// method, "Owner.method, null" for a shared one. A method the model does not know is taken
    /// to be an instance method of the current type.
    /// </summary>
    private string MethodReference(string method)
    {
        if (method.StartsWith("this.", StringComparison.Ordinal))
            method = method.Substring(5);
        if (method.IndexOf('.') > -1)
            return method + ", null";
        MemberSymbol member = FindInScope(method, m => m.Kind == MK.Method);
        TypeSymbol owner = member?.Owner ?? Current;
        string name = member?.PythonName ?? method;
        bool isShared = member != null && (member.IsShared || owner.IsModule);
        return (owner.PythonPath.Length > 0 ? owner.PythonPath + "." : "") + name + (isShared ? ", null" : ", this");
    }

    /// <summary>
    /// Assignments to properties reached by their bare name become setter calls:
    /// "ParameterizedProperty(1) = x" becomes "this.set_parameterized_property(1, x)".
    /// </summary>
    public void ConvertPropertyAssignments(ref string line, string typeName, StringBuilder output, List<string> lines, int lineIndex, ref int insertIndex, bool isDeclaration, out bool handled, Dictionary<string, int> localCounts, ConversionData data)
    {
        handled = false;
        if (!isDeclaration)
            ConvertPropertyAssignment(ref line, false);
    }

    /// <summary>
    /// Assignments to properties reached through an object or type: "obj.Prop = v" becomes
    /// "obj.set_prop(v)", "obj(1) = v" with a default property "obj.set(1, v)".
    /// </summary>
    public void ConvertQualifiedAssignments(ref string line, string typeName, StringBuilder output, List<string> lines, ref int insertIndex, bool isDeclaration, out bool handled, Dictionary<string, int> localCounts, ConversionData data)
    {
        handled = false;
        if (!isDeclaration)
            ConvertPropertyAssignment(ref line, true);
    }

    private void ConvertPropertyAssignment(ref string line, bool qualified)
    {
        int equals = ModelLexer.AssignmentIndex(line, out string op);
        if (equals < 0)
            return;
        string head = line.Substring(0, equals).TrimEnd();
        Ref target = null;
        int i = 0;
        while (ModelLexer.NextIdentifier(head, ref i, out int start))
        {
            Ref reference = ReadRef(head, start, i);
            if ((reference.Open > -1 ? reference.Close + 1 : reference.End) == head.Length)
                target = reference;
        }
        if (target == null || target.IsQualified != qualified || head.Substring(0, target.QualifierStart).Trim().Length > 0 || (!qualified && IsCurrentMemberName(target.Name)))
            return;
        string prefix = head.Substring(target.QualifierStart, target.Start - target.QualifierStart);
        MemberSymbol property = qualified ? FindMember(Resolve(target.Qualifier, out _), target.Name, m => m.Kind == MK.Property) : FindInScope(target.Name, m => m.Kind == MK.Property);
        string arguments = target.Arguments(head).Trim();
        string setter, getter;
        if (property != null)
        {
            if (!qualified)
                prefix = Qualifier(property);
            setter = prefix + property.SetterName;
            getter = prefix + property.GetterName;
        }
        else
        {
            string variableType = qualified ? FindMember(Resolve(target.Qualifier, out _), target.Name, m => m.Kind == MK.Field)?.TypeName : LocalType(target.Name);
            MemberSymbol defaultProperty = target.Open > -1 ? FindType(variableType)?.DefaultProperty : null;
            if (defaultProperty == null)
                return;
            string variable = head.Substring(target.QualifierStart, target.End - target.QualifierStart);
            setter = variable + "." + defaultProperty.SetterName;
            getter = variable + "." + defaultProperty.GetterName;
        }
        string value = line.Substring(equals + op.Length + 1).Trim();
        // A ReadOnly auto-property, set in its class's constructor, is set through its backing field.
        MemberSymbol backing = property != null && property.IsReadOnly ? property.Owner?.Named("_" + property.Name).FirstOrDefault(m => m.Kind == MK.Field) : null;
        if (backing != null)
        {
            line = Indentation(line) + prefix + backing.PythonName + " " + (op == "&" ? "+" : op) + "= " + value;
            return;
        }
        if (op.Length > 0)
            value = getter + "(" + arguments + ") " + (op == "&" ? "+" : op) + " " + value;
        line = Indentation(line) + PropertyAccessorConverter.SetterCall(setter, arguments, value);
    }

    /// <summary>
    /// A delegate held in a variable, field or parameter is called through invoke:
    /// "voidDelegateVar(0)" becomes "voidDelegateVar.invoke(0)".
    /// </summary>
    public void ConvertEventCalls(ref string line, string typeName, StringBuilder output, List<string> lines, int lineIndex, ref int insertIndex, bool isDeclaration, out bool handled, Dictionary<string, int> localCounts, ConversionData data)
    {
        handled = false;
        Rewrite(ref line, isDeclaration, true, (Ref reference, ref string text, out int resume) =>
        {
            resume = reference.End;
            if (reference.Open < 0)
                return false;
            string variableType = reference.IsQualified
                ? FindMember(Resolve(reference.Qualifier, out _), reference.Name, m => m.IsValue)?.TypeName
                : LocalType(reference.Name) ?? FindInScope(reference.Name, m => m.IsValue)?.TypeName;
            if (!(FindType(variableType) is DelegateSymbol))
                return false;
            text = Splice(text, reference.End, reference.Open, ".invoke");
            resume = reference.End + ".invoke".Length;
            return true;
        });
    }

    #endregion
}
