using System;
using System.Collections.Generic;

/// <summary>
/// The registry of the variables, parameters and fields seen so far. Items holds one scope per
/// variable-scope level; a variable recorded at a level drops the scopes below it, because the
/// line that declares it is no longer inside them. The locals belong to the member being
/// converted and are forgotten when another one begins. VB names ignore case, so lookups do too.
/// </summary>
internal sealed class VariableTracker
{
    public static VariableTracker Current { get; } = new VariableTracker();

    private readonly List<VariableScope> items = new List<VariableScope>();

    public List<VariableScope> Items
    {
        get
        {
            FollowMember();
            return items;
        }
    }

    private sealed class FieldEntry
    {
        public string TypeName, TypeArguments, ArrayBrackets, OwnerTypeName;
        public bool IsShared, IsConstant, IsProperty;
        public FieldKind Kind;
    }

    private readonly Dictionary<string, FieldEntry> fields = new Dictionary<string, FieldEntry>(StringComparer.OrdinalIgnoreCase);

    private object member;

    private void FollowMember()
    {
        object current = CodeModel.Instance?.CurrentMember;
        if (!ReferenceEquals(current, member))
        {
            items.Clear();
            member = current;
        }
    }

    /// <summary>
    /// Records a variable. When a visible variable of the same name is spelled with another case,
    /// the new one gets that spelling as its PythonName, since Python names are case-sensitive.
    /// </summary>
    public VariableInfo AddVariable(string name, int level, string typeArguments, string arrayBrackets, bool isLoopVariable, string typeName, bool isConstant, bool isReference)
    {
        List<VariableScope> scopes = Items;
        if (level < 0)
            level = 0;
        if (scopes.Count > level + 1)
            scopes.RemoveRange(level + 1, scopes.Count - level - 1);
        while (scopes.Count <= level)
            scopes.Add(new VariableScope());

        VariableInfo existing = Find(name);
        var variable = new VariableInfo { Name = name, Level = level, TypeName = typeName, TypeArguments = typeArguments, ArrayBrackets = arrayBrackets, IsLoopVariable = isLoopVariable, IsConstant = isConstant };
        if (existing != null && existing.Name != name)
            variable.PythonName = existing.PythonName.Length > 0 ? existing.PythonName : existing.Name;
        scopes[level].Variables[name] = variable;
        return variable;
    }

    public VariableInfo Find(string name)
    {
        List<VariableScope> scopes = Items;
        for (int level = scopes.Count - 1; level >= 0; level--)
            if (scopes[level].Variables.TryGetValue(name, out VariableInfo variable))
                return variable;
        return null;
    }

    /// <summary>
    /// The declared type of a local or parameter; "" when the name is not one.
    /// </summary>
    public string GetVariableType(string name) => Find(name)?.TypeName ?? "";

    public void AddField(string name, string ownerTypeName, string accessModifier, string typeArguments, bool isShared, string arrayBrackets, bool isProtected, string typeName, bool isConstant, bool isProperty, bool isWithEvents)
    {
        fields[name] = new FieldEntry { TypeName = typeName, TypeArguments = typeArguments, ArrayBrackets = arrayBrackets, OwnerTypeName = ownerTypeName, IsShared = isShared, IsConstant = isConstant, IsProperty = isProperty };
    }

    /// <summary>
    /// The local or parameter of the name, else the field (as a VariableInfo); null for neither.
    /// </summary>
    public VariableInfo FindDeclared(string name) => Find(name) ?? (fields.TryGetValue(name, out FieldEntry field) ? new VariableInfo { Name = name, TypeName = field.TypeName, TypeArguments = field.TypeArguments, ArrayBrackets = field.ArrayBrackets } : null);

    public bool TryGetField(string name, out string typeName, out FieldKind kind)
    {
        bool found = fields.TryGetValue(name, out FieldEntry field);
        typeName = found ? field.TypeName : "";
        kind = found ? field.Kind : FieldKind.None;
        return found;
    }

    public void SetFieldKind(string name, FieldKind kind)
    {
        if (fields.TryGetValue(name, out FieldEntry field))
            field.Kind = kind;
    }

    /// <summary>
    /// True when the expression is a method call: a name or member chain followed by an argument
    /// list, where the name is not a variable or field (which would make it an index). The
    /// return type is not known to the registry, so the type outputs stay "".
    /// </summary>
    public bool TryGetMethodReturnType(string expression, out string typeName, out string typeArguments, out string arrayBrackets)
    {
        typeName = typeArguments = arrayBrackets = "";
        expression = expression.Trim();
        if (!expression.EndsWith(")"))
            return false;
        int open = Helpers.findOpeningBracket(expression, expression.Length - 1);
        if (open <= 0)
            return false;
        string callee = expression.Substring(0, open).TrimEnd();
        string name = callee.Substring(callee.LastIndexOf('.') + 1);
        return StringSearch.IsIdentifier(callee, true) && Find(name) == null && !fields.ContainsKey(name);
    }

    /// <summary>
    /// Classifies an argument passed by reference: a literal, a cast, a complex expression (an
    /// operator or a method call), or a name whose last member is a recorded property, constant
    /// or field (an element "x(i)" or "x[i]" is one of its array), also when the code model has
    /// already given it its Python name ("this._total"). Me, MyBase and For Each variables are
    /// read-only.
    /// </summary>
    public void AnalyzeArgument(string argument, out bool isLiteral, out bool isComplexExpression, out bool isProperty, out bool isConstant, out bool isField, out bool isReadOnly, out bool isCast)
    {
        argument = argument.Trim();
        isLiteral = argument == "null" || argument == "Nothing" || LiteralConverter.TokenIsNumeric(argument) || LiteralConverter.TypeAndAffixes(argument, out _, out _, out _, true, false);
        int open = argument.IndexOf('(');
        string callee = open > 0 ? argument.Substring(0, open).Trim() : "";
        isCast = open > 0 && Helpers.findClosingParen(argument, open) == argument.Length - 1 && (callee == "CType" || callee == "DirectCast" || callee == "TryCast" || CastFunctions.TargetTypeName(callee).Length > 0);
        string name = argument;
        if ((name.EndsWith(")") || name.EndsWith("]")) && !isCast)
        {
            int index = Helpers.findOpeningBracket(name, name.Length - 1);
            if (index > 0)
                name = name.Substring(0, index).TrimEnd();
        }
        MemberSymbol member = name.IndexOf('.') > -1 ? CodeModel.Instance.FindValue(name) : null;
        name = name.Substring(name.LastIndexOf('.') + 1);
        bool hasField = fields.TryGetValue(member?.Name ?? name, out FieldEntry field);
        VariableInfo variable = Find(name);
        isComplexExpression = !isLiteral && !isCast && (!Helpers.variableNameIsValid(name) || TryGetMethodReturnType(argument, out _, out _, out _) || App.SplitToArray(argument, ' ', false).Length > 1);
        isProperty = hasField && field.IsProperty;
        isConstant = hasField && field.IsConstant || variable != null && variable.IsConstant;
        // An element of a local array is stored back, as a field is.
        isField = hasField && !field.IsProperty && !field.IsConstant && variable == null || variable != null && !isCast && name != argument && !isComplexExpression;
        isReadOnly = argument == "this" || argument == "base" || argument == "Me" || argument == "MyBase" || variable != null && variable.IsLoopVariable;
    }
}

/// <summary>
/// The variables declared at one scope level.
/// </summary>
internal sealed class VariableScope
{
    public readonly Dictionary<string, VariableInfo> Variables = new Dictionary<string, VariableInfo>(StringComparer.OrdinalIgnoreCase);

    public bool TryGetVariable(string name, out string typeName, out string typeArguments, out string arrayBrackets)
    {
        bool found = Variables.TryGetValue(name, out VariableInfo variable);
        typeName = found ? variable.TypeName : "";
        typeArguments = found ? variable.TypeArguments : "";
        arrayBrackets = found ? variable.ArrayBrackets : "";
        return found;
    }
}
