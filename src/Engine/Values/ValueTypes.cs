using System;
using System.Collections.Generic;
using System.Linq;

internal static class TypeHelper
{
    private static readonly HashSet<string> BooleanOperators = new HashSet<string> { "AndAlso", "OrElse", "Is", "IsNot", "Like", "TypeOf", "and", "or", "not", "is" };
    private static readonly Dictionary<string, BuiltInType> PythonConversions = new Dictionary<string, BuiltInType> { { "int", BuiltInType.Int }, { "float", BuiltInType.Double }, { "str", BuiltInType.String }, { "bool", BuiltInType.Boolean } };

    public static BuiltInType GetIntrinsicType(string typeName) => BuiltInTypeTables.BuiltInTypeOf(typeName);

    public static bool IsIntegralType(BuiltInType type) => BuiltInTypeTables.IsIntegralType(type);

    public static bool IsNumericType(BuiltInType type) => IsIntegralType(type) || type == BuiltInType.Float || type == BuiltInType.Double || type == BuiltInType.Decimal;

    public static bool TryGetExpressionType(string expression, out string typeName, out string arraySuffix, out string literalSuffix, bool literalsOnly, bool unknownAsObject) => LiteralConverter.TypeAndAffixes(expression, out typeName, out arraySuffix, out literalSuffix, literalsOnly, unknownAsObject);

    /// <summary>
    /// The type an expression shows by its form alone, without looking up names: a literal's type,
    /// Boolean for a comparison (or AndAlso, OrElse, Is, Like) outside brackets, String for a "+"
    /// join with a string literal (VB's "&amp;" is "+" by now; "&amp;" is the bitwise And), or the
    /// target of a conversion function (CInt(...), str(...)) around the whole text.
    /// An object creation, a conditional "c ? a : b" and anything else give None.
    /// </summary>
    public static BuiltInType GetLiteralType(string expression)
    {
        string text = StringSearch.StripOuterParentheses(expression);
        if (StringSearch.IsStringLiteral(text))
            return BuiltInType.String;
        if (StringSearch.IsCharLiteral(text))
            return BuiltInType.Char;
        if (text == "true" || text == "false" || text == "True" || text == "False")
            return BuiltInType.Boolean;
        if (Numbers.IsNumeric(text, out BuiltInType type))
            return type;
        if (text.StartsWith("new ", StringComparison.Ordinal))
            return BuiltInType.None;
        bool comparison = false, join = false, literal = false;
        for (int pos = 0, depth = 0; pos < text.Length; pos++)
        {
            char c = text[pos], next = StringSearch.CharAt(text, pos + 1);
            if (c == '"')
            {
                literal |= depth == 0;
                if ((pos = StringSearch.LiteralEndFrom(text, pos)) < 0)
                    break;
            }
            else if ("([{".IndexOf(c) > -1)
                depth++;
            else if (")]}".IndexOf(c) > -1)
                depth--;
            else if (depth > 0)
                continue;
            else if (c == '?' && next != '.')
                return BuiltInType.None;
            else if ((c == '<' || c == '>') && next == c)
                pos++;
            else if ("<>=".IndexOf(c) > -1 || c == '!' && next == '=' || StringSearch.IsWordStart(text, pos) && BooleanOperators.Contains(StringSearch.WordAt(text, pos, false)))
                comparison = true;
            else if (c == '+' && next != '=')
                join = true;
        }
        join &= literal;
        if (comparison || join)
            return comparison ? BuiltInType.Boolean : BuiltInType.String;
        int open = text.IndexOf('(');
        if (open < 1 || StringSearch.MatchingBracket(text, open) != text.Length - 1 || !StringSearch.IsIdentifier(text.Substring(0, open), false))
            return BuiltInType.None;
        return PythonConversions.TryGetValue(text.Substring(0, open), out type) ? type : CastFunctions.TargetType(text.Substring(0, open));
    }

    /// <summary>
    /// A string by its form (a literal, a join) or by the type recorded for it (a String variable).
    /// </summary>
    public static bool IsStringExpression(string expression) => GetLiteralType(expression) == BuiltInType.String || TryGetExpressionType(expression, out string typeName, out string arraySuffix, out _, false, false) && arraySuffix.Length == 0 && GetIntrinsicType(typeName) == BuiltInType.String;
}

/// <summary>
/// The integral types narrower than Integer, and UInteger, by their VB and .NET names.
/// </summary>
internal static class IntegralTypes
{
    private static readonly HashSet<string> Names = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Byte", "SByte", "Short", "UShort", "UInteger", "Int16", "UInt16", "UInt32" };

    public static bool IsSmallIntegralType(string typeName) => Names.Contains(typeName.StartsWith("System.") ? typeName.Substring(7) : typeName);
}

internal static class DateTypes
{
    private static readonly HashSet<string> Names = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Date", "DateTime", "DateTimeOffset", "System.DateTime", "System.DateTimeOffset" };

    public static bool IsDateType(string typeName) => Names.Contains(typeName);
}

internal static class NumberHelper
{
    public static bool IsNumericLiteral(string text) => Numbers.IsNumeric(text);

    /// <summary>
    /// A Single literal, such as 1.5F or 2!.
    /// </summary>
    public static bool IsFloatLiteral(string text) => Numbers.IsNumeric(text, out BuiltInType type) && type == BuiltInType.Float;

    public static bool IsIntegerLiteral(string text) => Numbers.IsNumeric(text, out BuiltInType type) && (type == BuiltInType.Int || type == BuiltInType.Long);
}

/// <summary>
/// The types declared in the converted code, as the code model records them. Enums finds only
/// enums (it is EnumRegistry.Instance); a generic type matches only with its number of type
/// arguments.
/// </summary>
internal sealed class TypeRegistry
{
    public static TypeRegistry Instance { get; } = new TypeRegistry(false);
    public static TypeRegistry Enums { get; } = new TypeRegistry(true);

    private readonly bool enumsOnly;

    private TypeRegistry(bool enumsOnly) => this.enumsOnly = enumsOnly;

    private TypeSymbol Find(string name)
    {
        TypeSymbol type = CodeModel.Instance.FindType(name);
        return type != null && (type.IsEnum || !enumsOnly) ? type : null;
    }

    public RegisteredType FindType(string name, int typeArgumentCount) => Find(name) is TypeSymbol type && type.TypeParameterCount == typeArgumentCount ? type : null;

    public RegisteredType FindEnum(string name, int typeArgumentCount) => FindType(name, typeArgumentCount);

    public bool Contains(string name) => Find(name) != null;
}

internal static class ExpressionTypes
{
    /// <summary>
    /// A member of an enum declared in the converted code, such as "Color.Red" or "Ns.Color.Red".
    /// </summary>
    public static bool IsEnumMember(string expression)
    {
        string text = expression.Trim();
        int dot = text.LastIndexOf('.');
        return dot > 0 && StringSearch.IsIdentifier(text, true) && TypeRegistry.Enums.FindEnum(text.Substring(0, dot), 0) != null;
    }
}

/// <summary>
/// The keywords that start a value the converter wraps in a constructor call of the target type,
/// in VB casing as Keywords writes them. The cleanup pass writes New as "new", which is not matched,
/// so a New expression is not wrapped in another one.
/// </summary>
internal static class KeywordStrings
{
    public const string NewKeyword = "New", CastKeyword = "DirectCast", ConvertKeyword = Keywords.CType;
}

internal static class ConversionSettings
{
    /// <summary>
    /// The Option Strict statement of the file being converted, null when it has none.
    /// </summary>
    public static bool? OptionStrictStatement { get; set; }

    /// <summary>
    /// Without a statement, a snippet follows the "Assume Option Strict On" option and a project
    /// converts with Option Strict Off, VB's default.
    /// </summary>
    public static bool OptionStrict => OptionStrictStatement ?? (!App.IsProjectConversion && Options.Other.AssumeOptionStrictOn);

    public static bool? OptionInferStatement { get; set; }

    /// <summary>
    /// Whether a local declared without a type takes its initializer's type. Without a statement,
    /// a snippet follows the "Assume Option Infer On" option and a project infers, as VB projects
    /// are set up to.
    /// </summary>
    public static bool OptionInfer => OptionInferStatement ?? (App.IsProjectConversion || Options.Other.AssumeOptionInferOn);
}

internal static class BooleanConverter
{
    /// <summary>
    /// Nothing becomes the Boolean default and a numeric literal becomes True unless it is zero, as
    /// VB converts them. Python tests the truth of any other value itself, so it is left alone.
    /// </summary>
    public static bool ConvertToBoolean(ref string value)
    {
        string text = value.Trim();
        if (ExpressionHelper.IsNothing(text))
            value = DefaultValues.GetDefaultValue(BuiltInType.Boolean);
        else if (Numbers.IsNumeric(text))
        {
            string body = text.TrimStart('+', '-');
            bool prefixed = body.Length > 1 && (body[0] == '&' || char.ToLower(body[1]) == 'x');
            value = body.Skip(prefixed ? 2 : 0).TakeWhile(c => prefixed ? Uri.IsHexDigit(c) : char.IsDigit(c) || c == '.').All(c => c == '0' || c == '.') ? "False" : "True";
        }
        else
            return false;
        return true;
    }
}
