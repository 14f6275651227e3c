using System.Collections.Generic;
using System.IO;

/// <summary>
/// Where the main pass is in the file: the namespaces and types around the current line, and the
/// member whose body is being converted. A conditional-compilation branch keeps a Clone on its
/// stack and puts it back through Instance when the branch ends.
/// </summary>
internal sealed class TypeContext
{
    public static TypeContext Instance { get; set; } = new TypeContext();

    private sealed class Frame
    {
        public TypeSymbol Symbol;
        public List<string> TypeParameters;
        public TypeKind Kind;
    }

    private List<string> namespaces = new List<string>();
    private List<Frame> types = new List<Frame>();
    private string filePath = "";

    /// <summary>
    /// Set once an Inherits or Implements line has opened the Python base list "(", so that the
    /// next one continues it with ", ".
    /// </summary>
    public bool BaseListStarted;

    public MemberSymbol CurrentMember { get; private set; }

    public TypeContext Clone
    {
        get
        {
            TypeContext copy = (TypeContext)MemberwiseClone();
            copy.namespaces = new List<string>(namespaces);
            copy.types = new List<Frame>(types);
            return copy;
        }
    }

    public void Reset()
    {
        namespaces.Clear();
        types.Clear();
        filePath = "";
        BaseListStarted = false;
        CurrentMember = null;
        CodeModel.Instance.BeginFile();
    }

    public void SetFilePath(string path) => filePath = path ?? "";

    /// <summary>
    /// The Python module name: the file name without its extension; a snippet, which has no file,
    /// goes by its outermost type.
    /// </summary>
    public string ModuleName => filePath.Length > 0 ? Path.GetFileNameWithoutExtension(filePath) : types.Count > 0 ? types[0].Symbol.Name : "";

    public string GetModuleName() => ModuleName;

    public void PushNamespace(string name) => namespaces.Add(name);

    public void PopNamespace()
    {
        if (namespaces.Count > 0)
            namespaces.RemoveAt(namespaces.Count - 1);
    }

    /// <summary>
    /// The number of namespaces written as classes around the current line.
    /// </summary>
    public int NamespaceDepth => namespaces.Count - RootCount;

    public string QualifiedNamespace => string.Join(".", namespaces);

    /// <summary>
    /// The namespaces that the main pass writes as classes. The project's root namespace at the
    /// bottom of the stack is not written, so it is left out of Python paths.
    /// </summary>
    public string WrittenNamespacePath => string.Join(".", namespaces.GetRange(RootCount, namespaces.Count - RootCount));

    private int RootCount => namespaces.Count > 0 && namespaces[0] == ProjectSettings.Instance.RootNamespace ? 1 : 0;

    public void BeginType(string name, List<string> typeParameters, Dictionary<string, List<string>> constraints, TypeKind kind, int typeParameterCount, bool isModule, bool isAbstract, string indentation, HashSet<MemberSignature> members)
    {
        string qualifiedName = namespaces.Count == 0 ? name : QualifiedNamespace + "." + name;
        TypeSymbol outer = CurrentType;
        string path = outer != null ? outer.PythonPath : WrittenNamespacePath;
        TypeSymbol symbol = CodeModel.Instance.Register(qualifiedName, typeParameters, members, outer, path.Length == 0 ? name : path + "." + name);
        symbol.Kind = kind;
        symbol.IsModule = isModule;
        symbol.IsAbstract = isAbstract;
        types.Add(new Frame { Symbol = symbol, TypeParameters = typeParameters ?? new List<string>(), Kind = kind });
        CurrentMember = null;
        BaseListStarted = false;
    }

    public void EndType()
    {
        if (types.Count > 0)
            types.RemoveAt(types.Count - 1);
        CurrentMember = null;
    }

    private Frame Top => types.Count > 0 ? types[types.Count - 1] : null;

    internal TypeSymbol CurrentType => Top?.Symbol;

    public int TypeDepth => types.Count;

    /// <summary>
    /// Code outside any type is converted like the body of a class.
    /// </summary>
    public TypeKind CurrentKind => Top?.Kind ?? TypeKind.ClassType;

    public bool IsModule => Top != null && Top.Symbol.IsModule;

    public List<string> GenericParameters => Top?.TypeParameters ?? new List<string>();

    public string GetCurrentTypeName() => Top?.Symbol.Name ?? "";

    /// <summary>
    /// The class whose instance fields are collected (InstanceFields): its Python path, so that
    /// nested classes of the same name keep their own fields.
    /// </summary>
    public string ClassName => MemberQualifier;

    /// <summary>
    /// The Python path of the current type, for example "Outer.Inner", which is how its shared
    /// members are reached.
    /// </summary>
    public string MemberQualifier => Top?.Symbol.PythonPath ?? "";

    public string CurrentTypePath => MemberQualifier;

    public void AddBaseType(string typeName, string typeArguments)
    {
        if (Top != null && typeName.Length > 0 && !Top.Symbol.BaseTypes.Contains(typeName))
            Top.Symbol.BaseTypes.Add(typeName);
    }

    public void AddBaseTypeArguments(string typeName, IEnumerable<string> typeArguments)
    {
        if (Top != null && typeArguments != null)
            Top.Symbol.BaseTypeArguments[typeName] = new List<string>(typeArguments);
    }

    public void AddInterfaces(List<string> interfaceNames)
    {
        if (Top == null)
            return;
        foreach (string name in interfaceNames)
        {
            if (!Top.Symbol.BaseTypes.Contains(name))
                Top.Symbol.BaseTypes.Add(name);
        }
    }

    /// <summary>
    /// Makes the member declared by this header line the current one, recording it in the type
    /// when the code model does not know it yet.
    /// </summary>
    public void BeginMethod(string headerLine)
    {
        CurrentMember = CodeModel.Instance.EnterMember(CurrentType ?? CodeModel.Instance.FileType, headerLine);
    }

    public void EndMethod() => CurrentMember = null;
}

/// <summary>
/// The class whose instance fields are being collected or written: the current type.
/// </summary>
internal static class CurrentClass
{
    public static TypeContext Instance => TypeContext.Instance;
}
