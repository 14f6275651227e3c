using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MK = MemberSymbol.MemberKind;

/// <summary>
/// What is known of the code's types and members. Scan records the declarations of a file before
/// its main pass, so that members used before their declaration, overloads and constructors are
/// known; headers met during the pass are recorded as well. The Convert methods rewrite member
/// references in a line: instance members get "this.", shared and module members their type's
/// Python path, private members their underscore, properties their get_/set_ calls, and calls
/// their named and omitted arguments resolved.
/// </summary>
internal sealed partial class CodeModel
{
    public static CodeModel Instance { get; } = new CodeModel();

    private readonly Dictionary<string, TypeSymbol> types = new Dictionary<string, TypeSymbol>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, List<TypeSymbol>> typesByName = new Dictionary<string, List<TypeSymbol>>(StringComparer.OrdinalIgnoreCase);
    private List<TypeSymbol> modules;
    private bool scanned, operatorsDeclared;

    /// <summary>
    /// The members declared outside any type, as in a snippet. They are converted like the members
    /// of a class.
    /// </summary>
    public TypeSymbol FileType { get; private set; } = new TypeSymbol();

    private TypeSymbol Current => TypeContext.Instance.CurrentType ?? FileType;

    public TypeSymbol CurrentType => Current;

    public MemberSymbol CurrentMember => TypeContext.Instance.CurrentMember;

    /// <summary>
    /// Forgets every type, for a new conversion. Call it before scanning the files of one.
    /// </summary>
    public void Clear()
    {
        Forget();
        scanned = false;
    }

    private void Forget()
    {
        types.Clear();
        typesByName.Clear();
        modules = null;
        operatorsDeclared = false;
        FileType = new TypeSymbol();
        ScopeTracker.ResetFile();
    }

    /// <summary>
    /// Starts a main pass over a file: each declaration is met again in order. Without a scan the
    /// model holds only what the previous file's pass recorded, which is forgotten.
    /// </summary>
    internal void BeginFile()
    {
        if (!scanned)
            Forget();
        foreach (MemberSymbol member in types.Values.SelectMany(t => t.All).Concat(FileType.All))
            member.Entered = false;
    }

    private IEnumerable<TypeSymbol> Modules => modules ?? (modules = types.Values.Where(t => t.IsModule).ToList());

    /// <summary>
    /// The type parameters themselves are recorded by the BeginType that follows a header.
    /// </summary>
    public void RegisterType(string qualifiedName, int typeParameterCount, HashSet<MemberSignature> members) => Register(qualifiedName, null, members, null, null);

    /// <summary>
    /// Returns the type registered under the name, creating it when needed. A member set passed in
    /// becomes the type's set and receives the members already known; the type parameter
    /// declarations ("T", "U As New") are recorded once.
    /// </summary>
    internal TypeSymbol Register(string qualifiedName, IEnumerable<string> typeParameters, HashSet<MemberSignature> members, TypeSymbol outer, string pythonPath, TypeSymbol created = null)
    {
        if (!types.TryGetValue(qualifiedName, out TypeSymbol symbol))
        {
            symbol = created ?? new TypeSymbol();
            symbol.FullName = qualifiedName;
            symbol.Name = qualifiedName.Substring(qualifiedName.LastIndexOf('.') + 1);
            symbol.ContainerName = qualifiedName.Substring(0, Math.Max(0, qualifiedName.LastIndexOf('.')));
            symbol.PythonPath = symbol.Name;
            types[qualifiedName] = symbol;
            if (!typesByName.TryGetValue(symbol.Name, out List<TypeSymbol> sameName))
                typesByName[symbol.Name] = sameName = new List<TypeSymbol>();
            sameName.Add(symbol);
        }
        modules = null;
        if (symbol.TypeParameterCount == 0 && typeParameters != null)
        {
            foreach (string declaration in typeParameters)
            {
                symbol.AddTypeParameter(declaration);
                symbol.TypeParameterNames.Add(BaseTypeName(declaration));
            }
        }
        if (members != null && members != symbol.Members)
        {
            members.UnionWith(symbol.Members);
            symbol.Members = members;
        }
        if (outer != null)
            symbol.Outer = outer;
        if (pythonPath != null)
            symbol.PythonPath = pythonPath;
        return symbol;
    }

    /// <summary>
    /// Finds a type by its qualified or simple name. Generic arguments and array brackets are
    /// ignored; among types with the same simple name, one nested in the current type wins.
    /// </summary>
    public TypeSymbol FindType(string name)
    {
        name = BaseTypeName(name);
        if (name.Length == 0)
            return null;
        if (types.TryGetValue(name, out TypeSymbol symbol))
            return symbol;
        string simple = name.Substring(name.LastIndexOf('.') + 1);
        TypeSymbol found = null;
        if (!typesByName.TryGetValue(simple, out List<TypeSymbol> candidates))
            return null;
        foreach (TypeSymbol type in candidates)
        {
            if (name == simple || type.PythonPath.EndsWith(name, StringComparison.OrdinalIgnoreCase))
            {
                if (found == null || Encloses(type.Outer, Current))
                    found = type;
            }
        }
        return found;
    }

    private static bool Encloses(TypeSymbol outer, TypeSymbol type)
    {
        for (; type != null; type = type.Outer)
        {
            if (type == outer)
                return true;
        }
        return false;
    }

    /// <summary>
    /// "System.Collections.Generic.List(Of Integer)()" gives "System.Collections.Generic.List".
    /// </summary>
    internal static string BaseTypeName(string name)
    {
        name = (name ?? "").Trim();
        if (ModelLexer.StartsWithWord(name, "New"))
            name = name.Substring(3).Trim();
        int cut = name.IndexOfAny(new[] { '(', '<', '[', '?', ' ', '{' });
        return cut > -1 ? name.Substring(0, cut) : name;
    }

    #region Members

    private static MemberSymbol FindMember(TypeSymbol type, string name, Func<MemberSymbol, bool> filter, int depth = 0)
    {
        if (type == null || depth > 16)
            return null;
        foreach (MemberSymbol member in type.Named(name))
        {
            if (filter == null || filter(member))
                return member;
        }
        foreach (string baseName in type.BaseTypes)
        {
            MemberSymbol member = FindMember(Instance.FindType(baseName), name, filter, depth + 1);
            if (member != null)
                return member;
        }
        return null;
    }

    /// <summary>
    /// The member a bare name reaches from the current code: a member of the current type or its
    /// bases, a shared member of an enclosing type, a member of any module, or a member declared
    /// outside types. Parameters and locals hide members.
    /// </summary>
    private MemberSymbol FindInScope(string name, Func<MemberSymbol, bool> filter)
    {
        if (IsLocalName(name))
            return null;
        for (TypeSymbol type = Current; type != null; type = type.Outer)
        {
            MemberSymbol member = FindMember(type, name, filter);
            if (member != null && (type == Current || member.IsShared || type.IsModule || member.Kind == MK.Constant))
                return member;
        }
        foreach (TypeSymbol type in Modules)
        {
            if (type != Current)
            {
                MemberSymbol member = FindMember(type, name, m => !m.IsPrivate && (filter == null || filter(m)));
                if (member != null)
                    return member;
            }
        }
        return Current != FileType ? FindMember(FileType, name, filter) : null;
    }

    /// <summary>
    /// What goes in front of a member reached by its bare name: "this." for instance members, the
    /// owner's Python path for shared and module members and constants.
    /// </summary>
    private string Qualifier(MemberSymbol member)
    {
        TypeSymbol owner = member.Owner;
        if (owner == null || owner == FileType || owner.PythonPath.Length == 0 || (!member.IsShared && !owner.IsModule && member.Kind != MK.Constant))
            return "this.";
        return owner.PythonPath + ".";
    }

    /// <summary>
    /// Declares the member read from a header line in the type, or finds its declaration there: the
    /// first one with the same signature that the pass has not met yet.
    /// </summary>
    internal MemberSymbol EnterMember(TypeSymbol type, string header)
    {
        List<MemberSymbol> read = ReadMembers(header, type, type.Kind == TypeKind.InterfaceType);
        if (read.Count == 0 || read[0].Kind == MK.Field || read[0].Kind == MK.Constant)
            return null;
        MemberSymbol member = read[0];
        List<MemberSymbol> candidates = type.Named(member.Name).OrderBy(m => m.Kind == member.Kind ? 0 : 1).ToList();
        MemberSymbol known = candidates.FirstOrDefault(m => !m.Entered && m.SameSignature(member))
            ?? candidates.FirstOrDefault(m => !m.Entered && m.Parameters.Count == member.Parameters.Count)
            ?? candidates.FirstOrDefault(m => !m.Entered);
        if (known == null)
        {
            member.Generated = scanned;
            type.Members.Add(member);
            if (member.Kind == MK.Operator)
                type.AddOperator(header);
            known = member;
        }
        operatorsDeclared |= known.Kind == MK.Operator;
        known.Entered = true;
        return known;
    }

    public bool TryGetRenamedMethod(out string newName, out RenameKind renameKind)
    {
        MemberSymbol member = CurrentMember;
        renameKind = member != null ? member.Rename : RenameKind.None;
        newName = member != null ? member.PythonName : "";
        return member != null && member.Kind == MK.Method && newName != member.Name;
    }

    /// <summary>
    /// Records how the members with this name in the current type were renamed.
    /// </summary>
    public void RegisterRename(string name, RenameKind renameKind)
    {
        foreach (MemberSymbol member in Current.Named(name))
            member.Rename = renameKind;
    }

    public int OverloadCount(string name) => Current.Named(name).Count(m => m.Kind == MK.Method);

    public bool IsLocal(string name) => IsLocalName(name);

    public bool IsField(string name) => FindInScope(name, m => m.IsValue) != null;

    public bool IsProperty(string name) => FindInScope(name, m => m.Kind == MK.Property) != null;

    public bool IsMethod(string name) => FindInScope(name, m => m.Kind == MK.Method) != null;

    /// <summary>
    /// True when evaluating the expression calls a method or a property getter of the code, so
    /// it should be evaluated only once.
    /// </summary>
    public bool IsMethodCall(string expression)
    {
        int i = 0;
        while (ModelLexer.NextIdentifier(expression, ref i, out int start))
        {
            Ref reference = ReadRef(expression, start, i);
            MemberSymbol member = reference.IsQualified ? FindMember(Resolve(reference.Qualifier, out _), reference.Name, null) : FindInScope(reference.Name, null);
            if (member != null && (member.Kind == MK.Method || member.Kind == MK.Property))
                return true;
        }
        return false;
    }

    public void AddLocal(string name, int level, string typeName, string typeArguments, bool isLoopVariable, string arrayBrackets, bool isConstant, bool isReference) => VariableTracker.Current.AddVariable(name, level, typeArguments, arrayBrackets, isLoopVariable, typeName, isConstant, isReference);

    /// <summary>
    /// Finds the delegate type declared with this name, or records it from the declaration's
    /// parameter list as a type nested in the current one.
    /// </summary>
    public DelegateSymbol FindDelegate(string name, IEnumerable<string> parameters)
    {
        DelegateSymbol symbol = FindType(name) as DelegateSymbol;
        string names = string.Join(", ", (parameters ?? Enumerable.Empty<string>()).Select(p => ReadParameter(p).Name).Where(n => n.Length > 0));
        if (symbol == null)
        {
            TypeSymbol outer = TypeContext.Instance.CurrentType;
            string path = outer != null ? outer.PythonPath + "." + name : name;
            string qualified = TypeContext.Instance.NamespaceDepth == 0 ? name : TypeContext.Instance.QualifiedNamespace + "." + name;
            symbol = Register(qualified, null, null, outer, path, new DelegateSymbol()) as DelegateSymbol;
            if (symbol == null)
                return null;
        }
        if (names.Length > 0 || symbol.Parameters.Length == 0)
            symbol.Parameters = "(" + names + ")";
        return symbol;
    }

    #endregion

    #region Local variables

    private bool IsLocalName(string name) => LocalType(name) != null;

    /// <summary>
    /// The declared type of a parameter of the current member or of a tracked local, "" when it has
    /// none, or null when the name is neither.
    /// </summary>
    /// <summary>
    /// A local or parameter declared as an array, whose element an index gives.
    /// </summary>
    private bool IsLocalArray(string name) => CurrentMember?.FindParameter(name) is MethodParameter parameter ? parameter.IsArray : (VariableTracker.Current.Find(name)?.ArrayBrackets ?? "").Length > 0;

    /// <summary>
    /// The types of the current line's lambda parameters, which TransFunctions.PrepareLine records
    /// and ScopeTracker.ResetLine forgets.
    /// </summary>
    internal readonly Dictionary<string, string> LambdaParameterTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    private string LocalType(string name)
    {
        if (LambdaParameterTypes.TryGetValue(name, out string lambdaType))
            return lambdaType;
        MethodParameter parameter = CurrentMember?.FindParameter(name);
        if (parameter != null)
            return parameter.TypeName + parameter.TypeArguments;
        // Inside a type but outside its members there are no locals, and inside a function its own
        // name is the VB6 result variable.
        if (CurrentMember == null ? TypeContext.Instance.CurrentType != null : string.Equals(name, CurrentMember.Name, StringComparison.OrdinalIgnoreCase))
            return null;
        VariableInfo variable = VariableTracker.Current.Find(name);
        return variable == null ? null : (variable.TypeName ?? "") + variable.TypeArguments;
    }

    #endregion

    #region Expression types

    /// <summary>
    /// The type of an expression such as "this", "x", "x.y(1)" or "New T()", when the code model
    /// knows it. typeAccess is true when the expression names a type, so what follows it is shared.
    /// </summary>
    internal TypeSymbol Resolve(string expression, out bool typeAccess)
    {
        typeAccess = false;
        expression = (expression ?? "").Trim();
        if (expression.Length == 0 || expression.Length > 200)
            return null;
        string key = expression;
        if (ScopeTracker.TryGetResolved(key, out TypeSymbol cached, out typeAccess))
            return cached;
        TypeSymbol result = ResolveUncached(expression, out typeAccess);
        ScopeTracker.StoreResolved(key, result, typeAccess);
        return result;
    }

    private TypeSymbol ResolveUncached(string expression, out bool typeAccess)
    {
        typeAccess = false;
        if (ModelLexer.StartsWithWord(expression, "New"))
            return FindType(expression);
        int groups = 0;
        while (expression.EndsWith(")") || expression.EndsWith("]"))
        {
            int open = ModelLexer.MatchOpen(expression, expression.Length - 1);
            if (open < 0)
                return null;
            if (open == 0)
                return Resolve(expression.Substring(1, expression.Length - 2), out typeAccess);
            expression = expression.Substring(0, open).TrimEnd();
            groups++;
        }
        int dot = LastTopLevelDot(expression);
        string name = expression.Substring(dot + 1).Trim();
        if (dot < 0)
        {
            if (name == "this" || name == "self" || name == "Me" || name == "MyClass")
                return Current;
            if (name == "base" || name == "MyBase")
                return FindType(Current.BaseTypes.FirstOrDefault());
            string local = LocalType(name);
            if (local != null && groups > 0 && FindType(local) == null)
            {
                // An element of a library collection: "items(0)" of a List(Of Node) is a Node.
                TypeNameParser.ParseTypeName(local, out string typeName, out string typeArguments, out string arraySuffix);
                return new DataTypeInfo(typeName, typeArguments, arraySuffix, new TypeSignature(), false).TryResolveElementType("", out string element, out _, out _, false) ? FindType(element) : null;
            }
            if (local != null)
                return ElementOrDefault(FindType(local), groups > 0, IsLocalArray(name));
            MemberSymbol member = FindInScope(name, null);
            if (member != null)
                return MemberType(member, groups > 0);
            typeAccess = groups == 0;
            return FindType(name);
        }
        TypeSymbol owner = Resolve(expression.Substring(0, dot), out bool ownerIsType);
        if (owner == null)
        {
            string pairMember = groups == 0 ? PairMemberType(expression.Substring(0, dot), name) : null;
            typeAccess = groups == 0 && pairMember == null;
            return FindType(pairMember ?? expression);
        }
        MemberSymbol found = FindMember(owner, name, null) ?? owner.All.FirstOrDefault(m => m.IsValue && m.PythonName == name);
        if (found != null)
            return MemberType(found, groups > 0);
        // A property the conversion has already made a getter call: "p.get_next_node()".
        found = groups > 0 ? owner.All.FirstOrDefault(m => m.Kind == MK.Property && m.GetterName == name) : null;
        if (found != null)
            return MemberType(found, groups > 1);
        TypeSymbol nested = FindType(owner.PythonPath + "." + name);
        typeAccess = nested != null && ownerIsType;
        return nested;
    }

    /// <summary>
    /// The type of a member, or of an element of it when indexed, by its MemberEntry's type: an
    /// array's element, a generic collection's last type argument, what a default property gives.
    /// </summary>
    private TypeSymbol MemberType(MemberSymbol member, bool indexed)
    {
        bool takesArguments = member.IsCallable || (member.Kind == MK.Property && member.Parameters.Count > 0);
        DataTypeInfo type = member.Entry.TypeInfo;
        if (!indexed || takesArguments || type == null)
            return FindType(member.TypeName);
        return type.TryResolveElementType("", out string element, out _, out _, false) ? FindType(element) : null;
    }

    /// <summary>
    /// The type an index into a value gives: the element of an array, or what the type's default
    /// property returns.
    /// </summary>
    private TypeSymbol ElementOrDefault(TypeSymbol type, bool indexed, bool isArray)
    {
        if (!indexed || isArray || type == null)
            return type;
        MemberSymbol property = type.DefaultProperty;
        return property != null ? FindType(property.TypeName) : null;
    }

    private static int LastTopLevelDot(string s)
    {
        int depth = 0;
        for (int i = s.Length - 1; i >= 0; i--)
        {
            char c = s[i];
            if (c == ')' || c == ']')
                depth++;
            else if (c == '(' || c == '[')
                depth--;
            else if (c == '.' && depth == 0 && i > 0 && s[i - 1] != '.')
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The field, constant or property a qualified expression names, by its VB or its Python name:
    /// "Me.total", "this._total".
    /// </summary>
    /// <summary>
    /// A file of a folder or project imports the outermost classes that the other files declare
    /// and it names: "from Zoo import Zoo", "from Sub.Shapes import Shape" for a file under Sub.
    /// </summary>
    internal void AddTypeImports(ref string code, string filePath)
    {
        List<TypeSymbol> declared = types.Values.Where(t => t.SourceFile.Length > 0).ToList();
        if (declared.Count == 0 || filePath.Length == 0)
            return;
        string root = VBtoPython.ConversionProcessRunner.CommonFolder(declared.Select(t => t.SourceFile).Append(filePath).Distinct().ToList());
        HashSet<string> own = new HashSet<string>(declared.Where(t => t.SourceFile == filePath).Select(t => t.PythonPath.Split('.')[0]));
        string text = code, imports = "";
        // A name that several files declare (a namespace written as a class in each), and a file
        // whose name has a '.' (not importable by name), give no import.
        foreach (var use in declared.Select(t => (Name: t.PythonPath.Split('.')[0], t.SourceFile)).Distinct().GroupBy(t => t.Name).Where(g => g.Count() == 1).Select(g => g.First())
            .Where(t => t.SourceFile != filePath && Path.GetFileNameWithoutExtension(t.SourceFile).IndexOf('.') < 0))
        {
            string module = Path.ChangeExtension(use.SourceFile.Substring(Math.Min(use.SourceFile.Length, root.Length)).TrimStart(Path.DirectorySeparatorChar), null).Replace(Path.DirectorySeparatorChar, '.');
            if (!own.Contains(use.Name) && Regex.IsMatch(text, @"(?<![\w.""])" + use.Name + @"\b"))
                imports += "from " + module + " import " + use.Name + "\r\n";
        }
        if (imports.Length > 0)
            code = imports + (code.StartsWith("from ", StringComparison.Ordinal) ? "" : "\r\n") + code;
    }

    internal MemberSymbol FindValue(string expression) => FindMember(expression, m => m.IsValue || m.Kind == MK.Property, true);

    /// <summary>
    /// The declared type of what a call of a method or property of the code gives:
    /// "Account.Open()" gives Account. None for an array, which the caller writes otherwise.
    /// </summary>
    internal bool TryGetCallType(string expression, out string typeName, out string typeArguments)
    {
        typeName = typeArguments = "";
        int open = expression.IndexOf('(');
        MemberSymbol member = open > 0 && expression.EndsWith(")") && ModelLexer.MatchClose(expression, open) == expression.Length - 1 ? FindMember(expression.Substring(0, open).Trim(), m => m.IsCallable || m.Kind == MK.Property, false) : null;
        if (member == null || member.IsArray || member.TypeName.Length == 0)
            return false;
        TypeNameParser.ParseTypeName(member.TypeName, out typeName, out typeArguments, out _);
        return true;
    }

    /// <summary>
    /// The member a qualified expression names ("Me.total"), or, with byPythonName false, a bare
    /// one in scope; with byPythonName its Python name is matched too ("this._total").
    /// </summary>
    private MemberSymbol FindMember(string expression, Func<MemberSymbol, bool> filter, bool byPythonName)
    {
        int dot = LastTopLevelDot(expression);
        string name = expression.Substring(dot + 1).Trim();
        if (dot < 0)
            return byPythonName ? null : FindInScope(name, filter);
        TypeSymbol type = Resolve(expression.Substring(0, dot), out _);
        return type == null ? null : FindMember(type, name, filter) ?? (byPythonName ? type.All.FirstOrDefault(m => filter(m) && m.PythonName == name) : null);
    }

    /// <summary>
    /// The declared type name of a variable, field or property expression, "" when unknown.
    /// </summary>
    internal string TypeNameOf(string expression)
    {
        expression = expression.Trim();
        int dot = LastTopLevelDot(expression);
        string name = expression.Substring(dot + 1).Trim();
        if (dot < 0)
        {
            string local = LocalType(name);
            if (local != null)
                return local;
            return FindInScope(name, null)?.TypeName ?? "";
        }
        string owner = expression.Substring(0, dot);
        TypeSymbol type = Resolve(owner, out _);
        string memberType = FindMember(type, name, null)?.TypeName;
        return PairMemberType(owner, name) ?? TypeArgumentOf(type, owner, memberType) ?? memberType ?? "";
    }

    /// <summary>
    /// The type a member declared as its class's type parameter has through the owner's declared
    /// type: T of "Box(Of T)" is Integer for an owner declared as "Box(Of Integer)"; null for
    /// another member type or an owner without type arguments.
    /// </summary>
    private string TypeArgumentOf(TypeSymbol type, string owner, string memberType)
    {
        int index = type == null || memberType == null ? -1 : type.TypeParameterNames.FindIndex(p => p.Equals(memberType, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
            return null;
        TypeNameParser.ParseTypeName(TypeNameOf(owner), out _, out string typeArguments, out string arraySuffix);
        List<string> arguments = TypeArgumentParser.SplitTypeArguments(typeArguments);
        return arraySuffix.Length == 0 && index < arguments.Count ? arguments[index] : null;
    }

    /// <summary>
    /// The type a KeyValuePair's Key or Value has: the first or the second of the pair's type
    /// arguments, "KeyValuePair(Of String, Integer)" giving String and Integer; null for another
    /// member or type.
    /// </summary>
    private string PairMemberType(string owner, string name)
    {
        bool key = name.Equals("Key", StringComparison.OrdinalIgnoreCase);
        if (!key && !name.Equals("Value", StringComparison.OrdinalIgnoreCase))
            return null;
        TypeNameParser.ParseTypeName(TypeNameOf(owner), out string typeName, out string typeArguments, out string arraySuffix);
        List<string> arguments = TypeArgumentParser.SplitTypeArguments(typeArguments);
        return typeName.EndsWith("KeyValuePair") && arraySuffix.Length == 0 && arguments.Count == 2 ? arguments[key ? 0 : 1] : null;
    }

    #endregion
}
