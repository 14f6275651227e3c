using System;
using System.Collections.Generic;

/// <summary>
/// What the header of the method, property or operator being converted declares: its kind, name,
/// modifiers, parameter text and return type. MethodConverter (MethodState) converts the header and body
/// from these.
/// </summary>
internal class MemberHeader
{
    public string MemberName = "";
    public bool IsFunctionDeclaration;
    public bool IsPropertyDeclaration;
    public bool IsOperatorDeclaration;
    public bool IsConstructorDeclaration;
    public bool IsSharedMember;

    public string AccessModifier = "";
    public bool InInterface;
    public bool IsOverride;
    public bool IsNotOverridable;
    public bool IsOverridable;
    public bool IsMustOverride;

    public string ParameterText = "";
    public int ParameterCount;
    public List<string> ImplementedNames = new List<string>();

    public string ReturnTypeName = "";
    public string ReturnTypeArguments = "";
    public string ReturnArrayRank = "";
    public string DeclaredReturnType = "";
    public string DeclaredReturnTypeArguments = "";
    public string DeclaredReturnArrayBrackets = "";
    public bool ReturnsArray;
    /// <summary>
    /// The value a path that sets no result returns: the default of the return type.
    /// </summary>
    public string DefaultReturnValue = "None";
    /// <summary>
    /// The variable that holds the result while the body runs (temp + name), or "" when the
    /// body needs none.
    /// </summary>
    public string ResultVariable = "";

    public bool IsDefaultProperty;
    public bool HasGetter;
    public bool HasSetter;
    public bool IsParameterizedProperty;
    public bool InsideGetter;
    public bool InsideSetter;
    public string SetterAccessModifier = "";
    public string SetterParameterName = "";

    /// <summary>
    /// A copy that can be changed without changing this one.
    /// </summary>
    public MemberHeader Copy
    {
        get
        {
            var copy = (MemberHeader)MemberwiseClone();
            copy.ImplementedNames = new List<string>(ImplementedNames);
            return copy;
        }
    }

    /// <summary>
    /// Reads the header line. Members of a module are shared unless they belong to an interface
    /// or to a type nested in the module (suppressShared).
    /// </summary>
    public void ReadDeclaration(string line, string accessModifier, bool inInterface, bool suppressShared, bool inModule)
    {
        ReadHeader(line);
        AccessModifier = accessModifier;
        InInterface = inInterface;
        if (inModule && !inInterface && !suppressShared)
            IsSharedMember = true;
    }

    public void SetReturnType(string typeName)
    {
        DeclaredReturnType = typeName;
        DefaultReturnValue = TypeDefaults.DefaultValue(typeName, ReturnTypeArguments, false);
    }

    /// <summary>
    /// Sets the kind, name and modifier flags from the words before the parameter list, for example
    /// "Public Overrides Function Foo(...)" or "Shared Operator +(...)". Sub New is the constructor.
    /// </summary>
    protected void ReadHeader(string line)
    {
        string head = line.Trim();
        int paren = head.IndexOf('(');
        if (paren > -1)
            head = head.Substring(0, paren);
        string[] words = head.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

        MemberName = "";
        IsFunctionDeclaration = IsPropertyDeclaration = IsOperatorDeclaration = IsConstructorDeclaration = IsSharedMember = false;
        IsOverride = IsNotOverridable = IsOverridable = IsMustOverride = false;
        for (int i = 0; i < words.Length; i++)
        {
            string word = words[i];
            if (Is(word, Keywords.Shared))
                IsSharedMember = true;
            else if (Is(word, Keywords.Overrides))
                IsOverride = true;
            else if (Is(word, Keywords.Overridable))
                IsOverridable = true;
            else if (Is(word, Keywords.NotOverridable))
                IsNotOverridable = true;
            else if (Is(word, Keywords.MustOverride))
                IsMustOverride = true;
            else if (Is(word, Keywords.Function) || Is(word, Keywords.Sub) || Is(word, Keywords.Property) || Is(word, Keywords.Operator))
            {
                IsFunctionDeclaration = Is(word, Keywords.Function);
                IsPropertyDeclaration = Is(word, Keywords.Property);
                IsOperatorDeclaration = Is(word, Keywords.Operator);
                // An operator's name is its symbol or keyword, which may stand right before "(".
                MemberName = IsOperatorDeclaration ? string.Join(" ", words, i + 1, words.Length - i - 1) : (i + 1 < words.Length ? words[i + 1] : "");
                IsConstructorDeclaration = Is(word, Keywords.Sub) && Is(MemberName, "New");
                return;
            }
        }
    }

    private static bool Is(string word, string keyword) => string.Equals(word, keyword, StringComparison.OrdinalIgnoreCase);
}
