using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// The built-in type tables: VB and .NET type names (BuiltInTypesByName), literal type characters (LiteralSuffixes),
/// the VB conversion functions (CastFunctions) and the identifier type characters (TypeCharacters).
/// </summary>
internal static partial class BuiltInTypeTables
{
    /// <summary>
    /// A VB conversion function: the type it converts to.
    /// </summary>
    internal sealed class ConversionFunction
    {
        public readonly string TypeName;

        public ConversionFunction(string typeName)
        {
            TypeName = typeName;
        }
    }

    /// <summary>
    /// A literal type character or suffix (such as "L" or "&amp;") and the type it gives.
    /// </summary>
    internal sealed class LiteralSuffix
    {
        public readonly string Suffix, TypeName;

        public LiteralSuffix(string suffix, string typeName)
        {
            Suffix = suffix;
            TypeName = typeName;
        }
    }

    static BuiltInTypeTables()
    {
        void Add(BuiltInType type, string names, string systemNames)
        {
            foreach (string name in names.Split(' '))
                BuiltInTypesByName[name] = type;
            foreach (string name in systemNames.Split(' '))
                BuiltInTypesByName[name] = BuiltInTypesByName["System." + name] = type;
        }
        Add(BuiltInType.Int, "Integer UInteger Short UShort", "Int32 UInt32 Int16 UInt16 Byte SByte");
        Add(BuiltInType.Long, "Long ULong", "Int64 UInt64");
        Add(BuiltInType.Float, "Single", "Single");
        Add(BuiltInType.Double, "Double", "Double");
        Add(BuiltInType.Decimal, "Decimal", "Decimal");
        Add(BuiltInType.Boolean, "Boolean", "Boolean");
        Add(BuiltInType.Char, "Char", "Char");
        Add(BuiltInType.String, "String", "String");
        Add(BuiltInType.Object, "Object", "Object");
        Add(BuiltInType.Date, "Date", "DateTime");
        Add(BuiltInType.IntPtr, "IntPtr", "IntPtr");
        Add(BuiltInType.UIntPtr, "UIntPtr", "UIntPtr");
        foreach (string pair in "US:UShort UI:UInteger UL:ULong S:Short I:Integer L:Long F:Single R:Double D:Decimal %:Integer &:Long @:Decimal !:Single #:Double".Split(' '))
            LiteralSuffixes.Add(new LiteralSuffix(pair.Substring(0, pair.IndexOf(':')), pair.Substring(pair.IndexOf(':') + 1)));
        foreach (string pair in "CBool:Boolean CByte:Byte CSByte:SByte CShort:Short CUShort:UShort CInt:Integer CUInt:UInteger CLng:Long CULng:ULong CSng:Single CDbl:Double CDec:Decimal CStr:String CChar:Char CObj:Object CDate:Date".Split(' '))
            CastFunctions.Add(pair.Substring(0, pair.IndexOf(':')), new ConversionFunction(pair.Substring(pair.IndexOf(':') + 1)));
        TypeCharacters = new[] { '%', '&', '@', '!', '#', '$' };
    }

    /// <summary>
    /// The built-in type of a type name; a nullable "T?" is its T. None for any other name.
    /// </summary>
    public static BuiltInType BuiltInTypeOf(string typeName) => BuiltInTypesByName.TryGetValue(typeName.Trim().TrimEnd('?'), out BuiltInType type) ? type : BuiltInType.None;

    /// <summary>
    /// The integral types: each of them defaults to 0, and True converts to -1 in them.
    /// </summary>
    public static bool IsIntegralType(BuiltInType type) => type == BuiltInType.Int || type == BuiltInType.Long || type == BuiltInType.IntPtr || type == BuiltInType.UIntPtr;

    public static bool IsIntegralType(string typeName) => IsIntegralType(BuiltInTypeOf(typeName));

    /// <summary>
    /// The unsigned types, where True converts to the type's MaxValue.
    /// </summary>
    public static bool IsUnsignedType(BuiltInType type) => type == BuiltInType.UIntPtr;

    /// <summary>
    /// True for the name of a built-in type.
    /// </summary>
    public static bool IsBuiltInTypeName(string name) => BuiltInTypeOf(name) != BuiltInType.None;

    /// <summary>
    /// True for a numeric or character literal.
    /// </summary>
    public static bool IsNumericOrCharLiteral(string text) => LiteralConverter.TokenIsNumeric(text) || LiteralConverter.TypeAndAffixes(text, out string typeName, out _, out _, true, false) && typeName == "Char";

    /// <summary>
    /// The type of a literal and the type character or suffix it carries: "5L" gives Long and "L",
    /// "2.5" gives Double, "\"a\"c" gives Char and "c", "\"a\"" gives String.
    /// </summary>
    internal static bool LiteralType(string text, out string typeName, out string literalSuffix)
    {
        typeName = literalSuffix = "";
        if (text.Length > 1 && text[0] == '"')
        {
            int end = 1;
            for (; end < text.Length; end++)
            {
                if (text[end] != '"')
                    continue;
                if (end + 1 < text.Length && text[end + 1] == '"')
                    end++;
                else
                    break;
            }
            if (end == text.Length - 1)
                typeName = "String";
            else if (end == text.Length - 2 && (text[end + 1] == 'c' || text[end + 1] == 'C'))
            {
                typeName = "Char";
                literalSuffix = text.Substring(end + 1);
            }
            return typeName.Length > 0;
        }
        if (text == "true" || text == "false" || text == "True" || text == "False")
        {
            typeName = "Boolean";
            return true;
        }
        Match match = NumericLiteral.Match(text);
        if (!match.Success)
            return false;
        literalSuffix = match.Groups[2].Value;
        foreach (LiteralSuffix suffix in LiteralSuffixes)
            if (string.Equals(suffix.Suffix, literalSuffix, StringComparison.OrdinalIgnoreCase))
                typeName = suffix.TypeName;
        if (typeName.Length == 0)
            typeName = match.Groups[1].Value.IndexOfAny(new[] { '.', 'e', 'E' }) > -1 && match.Groups[1].Value[0] != '&' ? "Double" : long.TryParse(match.Groups[1].Value.TrimStart('+', '-'), out long value) && value > int.MaxValue ? "Long" : "Integer";
        return true;
    }

    private static readonly Regex NumericLiteral = new Regex(@"^[+-]?(&[Hh][0-9A-Fa-f]+|&[Oo][0-7]+|&[Bb][01]+|(?:\d+\.?\d*|\.\d+)(?:[Ee][+-]?\d+)?)(US|UI|UL|[SILFRD%&@!#])?$", RegexOptions.IgnoreCase);

    internal static string CastTypeName(string castFunction) => CastFunctions.TryGetValue(castFunction, out ConversionFunction cast) ? cast.TypeName : "";

    internal static bool IsTypeCharacter(char c) => Array.IndexOf(TypeCharacters, c) > -1;
}

internal static class LiteralConverter
{
    public static BuiltInType ExpressionTypeFromString(string typeName) => BuiltInTypeTables.BuiltInTypeOf(typeName);

    public static bool ExpressionTypeIsIntegral(BuiltInType type) => BuiltInTypeTables.IsIntegralType(type);

    public static bool IsIntegralNot64Bit(BuiltInType type) => type == BuiltInType.Int;

    public static bool TokenIsNumeric(string text) => BuiltInTypeTables.LiteralType(text.Trim(), out string typeName, out _) && typeName != "String" && typeName != "Char" && typeName != "Boolean";

    /// <summary>
    /// The type of an expression with its array suffix and, for a literal, its type character.
    /// literalsOnly looks at literals alone; unknownAsObject types what is not known as Object.
    /// </summary>
    public static bool TypeAndAffixes(string expression, out string typeName, out string arraySuffix, out string literalSuffix, bool literalsOnly, bool unknownAsObject)
    {
        arraySuffix = "";
        if (BuiltInTypeTables.LiteralType(expression.Trim(), out typeName, out literalSuffix))
            return true;
        return !literalsOnly && TypeInference.TryInferType(expression, out typeName, out _, out arraySuffix, false, unknownAsObject);
    }

    /// <summary>
    /// The type name of a token, "" when it cannot be told (or Object with unknownAsObject).
    /// </summary>
    public static string MostSpecificType(string expression, bool unknownAsObject) => TypeInference.TryInferType(expression, out string typeName, out _, out _, false, unknownAsObject) ? typeName : "";
}

internal static class TypeInference
{
    public static BuiltInType GetBasicType(string typeName) => BuiltInTypeTables.BuiltInTypeOf(typeName);

    public static string GetTypeName(BuiltInType type)
    {
        switch (type)
        {
            case BuiltInType.Int: return "Integer";
            case BuiltInType.Float: return "Single";
            case BuiltInType.None: return "";
            default: return type.ToString();
        }
    }

    /// <summary>
    /// The type of an expression: a literal, a New expression (with its type arguments and, for an
    /// array creation, its rank brackets), a brace array literal, or a recorded variable, indexed
    /// or not. An index into an array, a string, a list or a dictionary gives the element type.
    /// Type arguments come in angle-bracket form and array brackets square, as recorded.
    /// </summary>
    public static bool TryInferType(string expression, out string typeName, out string typeArguments, out string arrayBrackets, bool literalsOnly, bool unknownAsObject)
    {
        typeName = typeArguments = arrayBrackets = "";
        string text = expression.Trim();
        if (BuiltInTypeTables.LiteralType(text, out typeName, out _))
            return true;
        if (!literalsOnly && text.Length > 0)
        {
            if (text.StartsWith("new ", StringComparison.OrdinalIgnoreCase))
            {
                if (ParseNew(text.Substring(4).TrimStart(), out typeName, out typeArguments, out arrayBrackets))
                    return true;
            }
            else if (text[0] == '{' && Helpers.findClosingParen(text, 0) == text.Length - 1)
            {
                string[] elements = App.SplitToArray(text.Substring(1, text.Length - 2), ',', false);
                if (elements.Length > 0 && TryInferType(elements[0], out typeName, out typeArguments, out arrayBrackets, false, false))
                {
                    arrayBrackets = "[]" + arrayBrackets;
                    return true;
                }
            }
            else if (TryInferVariable(text, out typeName, out typeArguments, out arrayBrackets) || CodeModel.Instance.TryGetCallType(text, out typeName, out typeArguments))
                return true;
        }
        typeName = unknownAsObject ? "Object" : "";
        typeArguments = arrayBrackets = "";
        return unknownAsObject;
    }

    private static bool ParseNew(string text, out string typeName, out string typeArguments, out string arrayBrackets)
    {
        typeArguments = arrayBrackets = "";
        int index = 0;
        while (index < text.Length && (StringSearch.IsWordChar(text[index]) || text[index] == '.'))
            index++;
        typeName = text.Substring(0, index);
        if (StringSearch.IsMatchAt(text, index, "(Of ", true, true, false) || App.GetCharAtIndex(text, index) == '<')
        {
            int open = text.IndexOf(text[index] == '<' ? '<' : '(', index);
            int close = text[open] == '<' ? Helpers.findClosingAngleBracket(text, open) : Helpers.findClosingParen(text, open);
            if (close == -1)
                return false;
            typeArguments = TypeArguments.Format(text.Substring(open, close + 1 - open));
            index = close + 1;
        }
        string groups = "";
        while (index < text.Length && text[index] == '(')
        {
            int close = Helpers.findClosingParen(text, index);
            if (close == -1)
                break;
            groups += "[" + new string(',', Math.Max(0, App.SplitToArray(text.Substring(index + 1, close - index - 1), ',', false).Length - 1)) + "]";
            index = close + 1;
        }
        // Only groups followed by an initializer are array bounds; otherwise they are arguments.
        if (text.Substring(index).TrimStart().StartsWith("{"))
            arrayBrackets = groups;
        return typeName.Length > 0;
    }

    private static bool TryInferVariable(string text, out string typeName, out string typeArguments, out string arrayBrackets)
    {
        typeName = typeArguments = arrayBrackets = "";
        int index = 0;
        while (index < text.Length && (StringSearch.IsWordChar(text[index]) || text[index] == '.'))
            index++;
        VariableInfo variable = index > 0 ? VariableTracker.Current.FindDeclared(text.Substring(0, index)) : null;
        if (variable == null)
            return false;
        typeName = variable.TypeName;
        typeArguments = variable.TypeArguments;
        arrayBrackets = variable.ArrayBrackets;
        while (index < text.Length && (text[index] == '(' || text[index] == '['))
        {
            int close = Helpers.findClosingParen(text, index);
            if (close == -1)
                return false;
            if (arrayBrackets.Length > 0)
            {
                int groupEnd = arrayBrackets.IndexOfAny(new[] { ']', ')' });
                arrayBrackets = arrayBrackets.Substring(groupEnd + 1);
            }
            else if (GetBasicType(typeName) == BuiltInType.String)
                typeName = "Char";
            else
            {
                List<string> arguments = TypeArgumentParser.SplitTypeArguments(typeArguments);
                if (arguments.Count == 0 || !CollectionTypes.IsListType(typeName) && !CollectionTypes.IsDictionaryType(typeName))
                    return false;
                TypeNameParser.ParseTypeName(arguments[arguments.Count - 1], out typeName, out typeArguments, out arrayBrackets);
            }
            index = close + 1;
        }
        return index == text.Length;
    }
}

internal static class CastFunctions
{
    public static string TargetTypeName(string castFunction) => BuiltInTypeTables.CastTypeName(castFunction);

    public static BuiltInType TargetType(string castFunction) => BuiltInTypeTables.BuiltInTypeOf(TargetTypeName(castFunction));
}

/// <summary>
/// The Python conversion functions: int, float, bool and str. Types with no Python conversion
/// (Char, Object, Date and user types) give "", and their casts are left to be dropped.
/// </summary>
internal static class CastConverter
{
    public static string CastFor(string castFunction) => ConvertTypeName(CastFunctions.TargetTypeName(castFunction));

    public static string LiteralCastFor(string castFunction) => CastFor(castFunction);

    public static string ConvertTypeName(string typeName)
    {
        switch (BuiltInTypeTables.BuiltInTypeOf(typeName))
        {
            case BuiltInType.Int:
            case BuiltInType.Long:
                return "int";
            case BuiltInType.Float:
            case BuiltInType.Double:
            case BuiltInType.Decimal:
                return "float";
            case BuiltInType.Boolean:
                return "bool";
            case BuiltInType.String:
                return "str";
            default:
                return "";
        }
    }

    /// <summary>
    /// The conversion for a System.Convert method: ToInt32 gives int, ToString gives str.
    /// </summary>
    public static string ReplacementMethodName(string convertMethod) => convertMethod.StartsWith("To") ? ConvertTypeName(convertMethod.Substring(2)) : "";

    public static bool IsCharExpression(string expression) => LiteralConverter.TypeAndAffixes(expression, out string typeName, out string arraySuffix, out _, false, false) && typeName == "Char" && arraySuffix.Length == 0;
}

internal static class DefaultValue
{
    public static string For(BuiltInType type) => TypeDefaults.DefaultValue(type);

    public static string For(string typeName, string typeArguments, bool skipIntrinsic) => TypeDefaults.DefaultValue(typeName, typeArguments, skipIntrinsic);
}

internal static class DefaultValues
{
    public static string GetDefaultValue(BuiltInType type) => TypeDefaults.DefaultValue(type);

    public static string GetDefaultValue(string typeName, string typeArguments, bool skipIntrinsic) => TypeDefaults.DefaultValue(typeName, typeArguments, skipIntrinsic);
}

internal static class Declarations
{
    /// <summary>
    /// String methods called with no arguments whose result can be indexed for a character, as in
    /// "s.Trim()(0)".
    /// </summary>
    public static readonly string[] METHODS_WITH_CHAR_ARG = { "ToString", "Trim", "TrimStart", "TrimEnd", "ToUpper", "ToLower", "ToUpperInvariant", "ToLowerInvariant" };

    /// <summary>
    /// VB functions returning a string whose result can be indexed for a character, as in
    /// "CStr(d)(0)".
    /// </summary>
    public static readonly string[] KEYWORDS_WITH_CHAR_ARGS = { "CStr", "Chr", "ChrW", "Mid", "Left", "Right", "LCase", "UCase", "Trim", "LTrim", "RTrim", "Space", "StrReverse" };

    public static string GetDefaultValue(string typeName, string typeArguments, bool skipIntrinsic) => TypeDefaults.DefaultValue(typeName, typeArguments, skipIntrinsic);

    public static void ParseParameter(string parameterText, out string passing, out string name, out string typeName, out string arraySuffix, out bool isOptional, out bool isParamArray, out string typeArguments) => TypeDefaults.ParseParameter(parameterText, out passing, out name, out typeName, out arraySuffix, out isOptional, out isParamArray, out typeArguments);

    public static string GetTypeName(BuiltInType type) => TypeInference.GetTypeName(type);

    public static bool IsDeclaration(string expression, out string typeName, out string typeArguments, out string arrayBrackets, bool literalsOnly, bool unknownAsObject) => TypeInference.TryInferType(expression, out typeName, out typeArguments, out arrayBrackets, literalsOnly, unknownAsObject);

    /// <summary>
    /// True for a reference type, whose variables hold an object: not a number, Boolean, Char or
    /// Date.
    /// </summary>
    public static bool IsVariableWithObjectAttached(string typeName)
    {
        BuiltInType type = BuiltInTypeTables.BuiltInTypeOf(typeName);
        return typeName.Length > 0 && (type == BuiltInType.None || type == BuiltInType.Object || type == BuiltInType.String);
    }
}

internal static class TypeChecks
{
    /// <summary>
    /// True when a value of the type can be indexed once more: a string, or a list or dictionary
    /// with a known element type.
    /// </summary>
    public static bool IsKnownDeclaration(string typeName, string elementType) => TypeInference.GetBasicType(typeName) == BuiltInType.String || elementType.Length > 0 && (CollectionTypes.IsListType(typeName) || CollectionTypes.IsDictionaryType(typeName));
}

internal static class TypeNames
{
    /// <summary>
    /// Type arguments in angle-bracket form, array brackets square.
    /// </summary>
    public static void Normalize(ref string typeArguments, ref string arraySuffix)
    {
        typeArguments = typeArguments.Length > 0 ? TypeArguments.Format(typeArguments) : "";
        arraySuffix = ExpressionHelpers.NormalizeArrayBrackets(arraySuffix);
    }

    /// <summary>
    /// The element type a collection's type arguments give: the last one (a dictionary's value).
    /// </summary>
    public static string ReplacedAsVarTypeOrCollection(string typeArguments)
    {
        List<string> arguments = TypeArgumentParser.SplitTypeArguments(typeArguments);
        return arguments.Count > 0 ? arguments[arguments.Count - 1] : "";
    }
}

/// <summary>
/// The enum types declared in the code converted so far, as the code model records them.
/// </summary>
internal sealed partial class EnumRegistry
{
    public static TypeRegistry Instance => TypeRegistry.Enums;
    public static bool IsEnum(string name) => Instance.Contains(name);
}

internal static class ArraySuffix
{
    /// <summary>
    /// The rank of the first bracket group: "()" is 1, "(,)" is 2.
    /// </summary>
    public static int Rank(string suffix)
    {
        int end = suffix.IndexOfAny(new[] { ')', ']' });
        return end < 0 ? 0 : 1 + App.CountChar(suffix.Substring(0, end), ',');
    }
}

/// <summary>
/// The typed array classes of a generated parser, with the conversions their methods offer. A
/// conversion to Python has no such classes, so no array type is found.
/// </summary>
internal sealed class GeneratedParser
{
    public static GeneratedParser Instance { get; } = new GeneratedParser();

    public ArrayType GetArrayType(string elementType, int rank) => null;

    internal sealed class ArrayType
    {
        public ArrayMethod GetMethod(BuiltInType target) => null;
    }

    internal sealed class ArrayMethod
    {
        public string CodeSnippet = "";
    }
}

internal static partial class FrameworkTypes
{
    private static readonly HashSet<string> structures = new HashSet<string> { "TimeSpan", "Guid", "Point", "PointF", "Size", "SizeF", "Rectangle", "RectangleF", "Color", "KeyValuePair" };

    /// <summary>
    /// A structure, of the framework or of the converted code, whose default is a new instance.
    /// </summary>
    public static bool IsStructureType(string typeName) => structures.Contains(typeName.Substring(typeName.LastIndexOf('.') + 1)) || CodeModel.Instance.FindType(typeName) is TypeSymbol type && type.Kind == TypeKind.DotNetStructType;
}
