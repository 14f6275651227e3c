using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Property accessors become methods named get_/set_ plus the snake_case property name, for example
/// ParameterizedProperty gives get_parameterized_property and set_parameterized_property.
/// </summary>
internal static class PropertyAccessorNames
{
    public static string GetterName(string propertyName) => "get_" + ToSnakeCase(propertyName);

    public static string SetterName(string propertyName) => "set_" + ToSnakeCase(propertyName);

    /// <summary>
    /// An underscore goes before each capital that follows a lower-case letter or digit, and before
    /// the last capital of a run followed by a lower-case letter: URLPath gives url_path.
    /// </summary>
    private static string ToSnakeCase(string name)
    {
        var result = new StringBuilder();
        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            if (char.IsUpper(c) && i > 0 && name[i - 1] != '_' && (char.IsLower(name[i - 1]) || char.IsDigit(name[i - 1]) || (char.IsUpper(name[i - 1]) && i + 1 < name.Length && char.IsLower(name[i + 1]))))
                result.Append('_');
            result.Append(char.ToLowerInvariant(c));
        }
        return result.ToString();
    }
}

/// <summary>
/// Operator declarations become static methods with fixed names, for example "Operator +(X, Y)"
/// gives "op_add(X, Y)" and "Operator -(X)" gives "op_unary_negation(X)". A keyword operator
/// takes the spaces after it ("Operator And (X, Y)" gives "op_bitwise_and(X, Y)"); after a symbol
/// they are kept. "Narrowing Operator CType(X)" gives "op_explicit(X)".
/// </summary>
internal static partial class OperatorDeclarations
{
    private static readonly Dictionary<string, string> BinaryNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "+", "op_add" }, { "-", "op_subtract" }, { "*", "op_multiply" }, { "/", "op_divide" }, { "%", "op_mod" }, { "Mod", "op_mod" },
        { "&", "op_concatenate" }, { "And", "op_bitwise_and" }, { "Or", "op_bitwise_or" }, { "Xor", "op_xor" },
        { "<<", "op_left_shift" }, { ">>", "op_right_shift" }, { "==", "op_equals" }, { "=", "op_equals" }, { "<>", "op_not_equals" }, { "!=", "op_not_equals" },
        { "<", "op_less_than" }, { "<=", "op_less_than_or_equals" }, { ">", "op_greater_than" }, { ">=", "op_greater_than_or_equals" },
        { "CType", "op_explicit" }
    };

    private static readonly Dictionary<string, string> UnaryNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "+", "op_unary_plus" }, { "-", "op_unary_negation" }, { "Not", "op_logical_not" }, { "CType", "op_explicit" }
    };

    private static readonly Regex OperatorToken = new Regex(@"(?:\bNarrowing\s+)?\b" + Regex.Escape(Keywords.Operator) + @"\s*(?:(<=|>=|<>|!=|<<|>>|==|[-+*/%&=<>])|\b(Mod|And|Or|Xor|Not|CType)\s*)(?=\s*\()", RegexOptions.IgnoreCase);

    public static void ConvertOperatorName(ref string line)
    {
        Match match = OperatorToken.Match(line);
        if (!match.Success)
            return;
        // One operand (no comma at the top level of the parameter list) makes a unary operator.
        int open = line.IndexOf('(', match.Index + match.Length);
        bool unary = true;
        for (int i = open + 1, depth = 0; i < line.Length && depth >= 0; i++)
        {
            if (line[i] == '(') depth++;
            else if (line[i] == ')') depth--;
            else if (line[i] == ',' && depth == 0) { unary = false; break; }
        }
        string symbol = match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
        if ((unary && UnaryNames.TryGetValue(symbol, out string name)) || BinaryNames.TryGetValue(symbol, out name))
            line = line.Substring(0, match.Index) + name + line.Substring(match.Index + match.Length);
    }
}

/// <summary>
/// The generic part of a VB type name: "List(Of Integer)()" gives "(Of Integer)", "Integer()"
/// gives "".
/// </summary>
internal static partial class GenericTypeParts
{
    public static string GetGenericPart(string typeName)
    {
        int start = typeName.IndexOf("(Of ", StringComparison.OrdinalIgnoreCase);
        if (start < 0)
            return "";
        for (int i = start, depth = 0; i < typeName.Length; i++)
        {
            if (typeName[i] == '(') depth++;
            else if (typeName[i] == ')' && --depth == 0)
                return typeName.Substring(start, i - start + 1);
        }
        return "";
    }

    /// <summary>
    /// The declared type of a member reached through qualifier, with the type arguments of the use
    /// in place of the type parameters it mentions (see TypeSignature.Bind). matchCase compares the
    /// parameter names with case, which VB does not.
    /// </summary>
    public static bool TryBindMemberType(string typeArguments, TypeSignature signature, string qualifier, ref string typeName, ref string declaredArguments, ref string arraySuffix, bool matchCase) => signature != null && signature.Bind(typeArguments, qualifier, matchCase, ref typeName, ref declaredArguments, ref arraySuffix);
}

/// <summary>
/// Finds the End line of the method, property, accessor or operator whose header is at headerIndex:
/// "Function Foo()" ends at its own "End Function". Multi-line lambdas of the same keyword nest.
/// Declarations without a body (MustOverride) give -1.
/// </summary>
internal static partial class MethodBlock
{
    private static readonly Regex Modifier = new Regex(@"^(Public|Private|Protected|Friend|Shared|Overrides|Overridable|NotOverridable|Overloads|Shadows|ReadOnly|WriteOnly|Default|Partial|Async|Iterator|Widening|Narrowing)$", RegexOptions.IgnoreCase);
    private static readonly Regex Lambda = new Regex(@"\b(Function|Sub)\s*\([^()]*\)\s*$", RegexOptions.IgnoreCase);

    public static int FindEndLine(List<string> lines, int headerIndex)
    {
        string keyword = BlockKeyword(lines[headerIndex]);
        if (keyword.Length == 0)
            return -1;
        Regex ends = new Regex(@"^End\s+" + keyword + @"\b", RegexOptions.IgnoreCase);
        int depth = 0;
        for (int i = headerIndex + 1; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (ends.IsMatch(text))
            {
                if (depth == 0)
                    return i;
                depth--;
            }
            else if (string.Equals(BlockKeyword(text), keyword, StringComparison.OrdinalIgnoreCase))
            {
                depth++;
            }
        }
        return -1;
    }

    /// <summary>
    /// "Public Shared Function F()" gives "Function", and so does a lambda such as
    /// "Dim f = Function(x)" that has nothing after its parameters.
    /// </summary>
    private static string BlockKeyword(string line)
    {
        foreach (string word in line.Trim().Split(new[] { ' ', '\t', '(' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (Regex.IsMatch(word, @"^(Sub|Function|Property|Operator|Get|Set|AddHandler|RemoveHandler|RaiseEvent)$", RegexOptions.IgnoreCase))
                return word;
            if (!Modifier.IsMatch(word))
                break;
        }
        Match lambda = Lambda.Match(line.Trim());
        return lambda.Success ? lambda.Groups[1].Value : "";
    }
}

/// <summary>
/// The Python type hint for a return type, for example "-> Optional[str]".
/// </summary>
internal static class ReturnTypeHint
{
    public static string ConvertTypeName(string typeName, string typeArguments, string arrayRank, ConversionPass.SharedPassContext context, bool isTypeArgument) => HelperMethodsVBToPython.ConvertTypeName(typeName, typeArguments, arrayRank, context?.Data, isTypeArgument);
}

/// <summary>
/// A parameter of the member being converted, by name.
/// </summary>
internal class NamedParameter
{
    public readonly string Name;

    public NamedParameter(string name)
    {
        Name = name;
    }
}

internal static partial class ConversionPass
{
    /// <summary>
    /// The conversion state under the names the shared passes use, a Context on PythonConversion's
    /// ConversionData: PreviousLine is the last line written, TrackReturnPaths says
    /// whether return paths are tracked and ReturnPaths holds them.
    /// </summary>
    internal class SharedPassContext : Context
    {
        public SharedPassContext(PythonConversion.ConversionData data) : base(data)
        {
        }

        public static implicit operator SharedPassContext(PythonConversion.ConversionData data) => data == null ? null : new SharedPassContext(data);

        public string PreviousLine => Data.PreviousLine;

        public bool TrackReturnPaths => Data.TrackReturnPaths;

        public ReturnPathTracker ReturnPaths => Data.ReturnPaths;
    }
}
