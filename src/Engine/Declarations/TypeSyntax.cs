using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Type arguments are kept in angle-bracket form, "&lt;String, List&lt;Integer&gt;&gt;", with VB
/// type names; array brackets are square, "[]" or "[,]".
/// </summary>
internal static class TypeArguments
{
    /// <summary>
    /// Puts a type argument list, in any of its forms, in angle-bracket form.
    /// </summary>
    public static string Format(string typeArguments)
    {
        List<string> arguments = TypeArgumentParser.SplitTypeArguments(typeArguments);
        for (int i = 0; i < arguments.Count; i++)
        {
            string argument = arguments[i];
            ConvertTypeName(ref argument);
            arguments[i] = argument;
        }
        return arguments.Count == 0 ? "" : "<" + string.Join(", ", arguments) + ">";
    }

    public static List<string> Split(string typeArguments) => TypeArgumentParser.SplitTypeArguments(typeArguments);

    /// <summary>
    /// The list inside "&lt;...&gt;" or "(Of ...)"; other text is returned trimmed.
    /// </summary>
    public static string Unwrap(string typeArguments)
    {
        string text = typeArguments.Trim();
        if (text.StartsWith("<") && Helpers.findClosingAngleBracket(text, 0) == text.Length - 1)
            return text.Substring(1, text.Length - 2).Trim();
        if (StringSearch.IsMatchAt(text, 0, "(Of ", false, true, false) && Helpers.findClosingParen(text, 0) == text.Length - 1)
            return text.Substring(4, text.Length - 5).Trim();
        return text;
    }

    /// <summary>
    /// Writes a type name in the form used inside type arguments: "List(Of Integer())" becomes
    /// "List&lt;Integer[]&gt;".
    /// </summary>
    public static void ConvertTypeName(ref string typeName)
    {
        TypeNameParser.ParseTypeName(typeName, out string name, out string typeArguments, out string arrayRank);
        typeName = name + typeArguments + arrayRank;
    }
}

internal static class TypeArgumentParser
{
    /// <summary>
    /// The type arguments of a list, split at the commas that are not nested in brackets.
    /// </summary>
    public static List<string> SplitTypeArguments(string typeArguments)
    {
        string text = TypeArguments.Unwrap(typeArguments);
        var result = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i <= text.Length; i++)
        {
            char c = i < text.Length ? text[i] : ',';
            if ("(<[{".IndexOf(c) > -1)
                depth++;
            else if (")>]}".IndexOf(c) > -1)
                depth--;
            else if (c == ',' && depth == 0)
            {
                if (i > start || i < text.Length)
                    result.Add(text.Substring(start, i - start).Trim());
                start = i + 1;
            }
        }
        return result;
    }

    public static int CountTypeArguments(string typeArguments) => SplitTypeArguments(typeArguments).Count;
}

internal static class TypeNameParser
{
    /// <summary>
    /// Splits a type into its name, its type arguments in angle-bracket form and its array
    /// brackets: "Dictionary(Of String, Integer)()" gives "Dictionary", "&lt;String, Integer&gt;"
    /// and "[]". A nullable "Integer?" is "Nullable" of "&lt;Integer&gt;".
    /// </summary>
    public static void ParseTypeName(string text, out string typeName, out string typeArguments, out string arrayRank)
    {
        text = text.Trim();
        bool nullable = text.EndsWith("?");
        if (nullable)
            text = text.Substring(0, text.Length - 1).TrimEnd();
        int index = 0;
        while (index < text.Length && (StringSearch.IsWordChar(text[index]) || text[index] == '.'))
            index++;
        typeName = text.Substring(0, index);
        typeArguments = "";
        string rest = text.Substring(index).TrimStart();
        int close = rest.StartsWith("<") ? Helpers.findClosingAngleBracket(rest, 0) : StringSearch.IsMatchAt(rest, 0, "(Of", false, true, true) ? Helpers.findClosingParen(rest, 0) : -1;
        if (close > -1)
        {
            typeArguments = TypeArguments.Format(rest.Substring(0, close + 1));
            rest = rest.Substring(close + 1).TrimStart();
        }
        arrayRank = ExpressionHelpers.NormalizeArrayBrackets(rest);
        if (nullable)
        {
            typeArguments = "<" + typeName + typeArguments + arrayRank + ">";
            typeName = "Nullable";
            arrayRank = "";
        }
    }
}

internal static class CollectionTypes
{
    private static readonly HashSet<string> lists = new HashSet<string> { "List", "IList", "ICollection", "IEnumerable", "IReadOnlyList", "IReadOnlyCollection", "Collection", "ReadOnlyCollection", "ObservableCollection", "ArrayList", "LinkedList", "Queue", "Stack", "HashSet", "SortedSet" };
    private static readonly HashSet<string> dictionaries = new HashSet<string> { "Dictionary", "IDictionary", "IReadOnlyDictionary", "SortedDictionary", "SortedList", "Hashtable", "ConcurrentDictionary", "OrderedDictionary" };
    private static readonly HashSet<string> newLists = new HashSet<string> { "List", "Collection", "ObservableCollection", "ArrayList", "LinkedList", "Queue", "Stack" };
    private static readonly HashSet<string> newDictionaries = new HashSet<string> { "Dictionary", "SortedDictionary", "SortedList", "Hashtable", "ConcurrentDictionary", "OrderedDictionary" };

    /// <summary>
    /// The type's own name: no namespace, type arguments or arity suffix.
    /// </summary>
    private static string SimpleName(string typeName)
    {
        TypeNameParser.ParseTypeName(typeName, out string name, out _, out _);
        name = name.Substring(name.LastIndexOf('.') + 1);
        int tick = name.IndexOf('`');
        return tick > -1 ? name.Substring(0, tick) : name;
    }

    /// <summary>
    /// Collection types hinted as a Python List.
    /// </summary>
    public static bool IsListType(string typeName) => lists.Contains(SimpleName(typeName));

    public static bool IsDictionaryType(string typeName) => dictionaries.Contains(SimpleName(typeName));

    /// <summary>
    /// Collection classes whose new instance is a Python list.
    /// </summary>
    public static bool isCollectionList(string typeName) => newLists.Contains(SimpleName(typeName));

    public static bool isCollectionDict(string typeName) => newDictionaries.Contains(SimpleName(typeName));

    public static void NormalizeArrayBrackets(ref string arrayBrackets) => arrayBrackets = ExpressionHelpers.NormalizeArrayBrackets(arrayBrackets);
}

internal static class GenericCollections
{
    public static bool IsMapType(string typeName) => CollectionTypes.IsDictionaryType(typeName);
}

internal static class NullableTypes
{
    public static bool IsNullableType(string typeName) => typeName == "Nullable" || typeName == "System.Nullable";
}

internal static class TypeHints
{
    /// <summary>
    /// The Python hint for a declared type; the typing imports it needs are noted on the block's
    /// conversion data.
    /// </summary>
    public static string GetTypeHint(string typeName, string typeArguments, string arrayBrackets, CodeBlocks.Block block, bool isTypeArgument) => HelperMethodsVBToPython.ConvertTypeName(typeName, typeArguments, arrayBrackets, block?.Data, isTypeArgument);
}

/// <summary>
/// The delegate types declared in the converted code.
/// </summary>
internal sealed class UserDelegates
{
    public static UserDelegates Instance { get; } = new UserDelegates();

    public bool IsDelegate(string typeName, int typeArgumentCount) => CodeModel.Instance.FindType(typeName) is DelegateSymbol symbol && symbol.TypeParameterCount == typeArgumentCount;
}

/// <summary>
/// The framework's delegate types, by name and number of type arguments.
/// </summary>
internal sealed class FrameworkDelegates
{
    public static FrameworkDelegates Instance { get; } = new FrameworkDelegates();

    private static readonly Dictionary<string, Func<int, bool>> delegates = new Dictionary<string, Func<int, bool>>
    {
        { "Action", n => n <= 16 },
        { "Func", n => n >= 1 && n <= 17 },
        { "Predicate", n => n == 1 },
        { "Comparison", n => n == 1 },
        { "Converter", n => n == 2 },
        { "EventHandler", n => n <= 1 },
        { "MethodInvoker", n => n == 0 },
        { "ThreadStart", n => n == 0 },
        { "ParameterizedThreadStart", n => n == 0 },
        { "AsyncCallback", n => n == 0 }
    };

    public bool IsDelegateType(string typeName, int typeArgumentCount) => delegates.TryGetValue(typeName.Substring(typeName.LastIndexOf('.') + 1), out Func<int, bool> arity) && arity(typeArgumentCount);

    /// <summary>
    /// The arguments of typing's Callable[[parameters], result] for a framework delegate, from its
    /// converted type arguments: "int, str" of a Func gives "[int], str"; an Action returns None.
    /// Empty (a bare Callable) when there are none or the delegate's signature is not known.
    /// </summary>
    public static string CallableArguments(string typeName, string typeArguments)
    {
        string[] args = StringHelper.SplitOutsideBrackets(typeArguments, ',', true);
        switch (typeArguments.Length == 0 ? "" : typeName.Substring(typeName.LastIndexOf('.') + 1))
        {
            case "Func":
            case "Converter":
                return "[" + string.Join(", ", args.Take(args.Length - 1)) + "], " + args[args.Length - 1];
            case "Action":
                return "[" + typeArguments + "], None";
            case "Predicate":
                return "[" + typeArguments + "], bool";
            case "Comparison":
                return "[" + typeArguments + ", " + typeArguments + "], int";
            case "EventHandler":
                return "[object, " + typeArguments + "], None";
        }
        return "";
    }
}

/// <summary>
/// The type names the converted code refers to, gathered when extra analysis is on.
/// </summary>
internal static class TypeReferences
{
    private static readonly HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public static IEnumerable<string> All => names.OrderBy(name => name);

    public static void Add(string typeName)
    {
        if (typeName.Trim().Length > 0)
            names.Add(typeName.Trim());
    }
}

/// <summary>
/// Reads the parameter and type-parameter lists of a declaration line.
/// </summary>
internal static class TypeParser
{
    /// <summary>
    /// The comma-separated items of a list, trimmed; brackets and literals keep their commas.
    /// </summary>
    public static List<string> ParseParameterList(string text) => StringSearch.SplitOutside(text, ',', true).Where(item => item.Length > 0).ToList();

    /// <summary>
    /// The "(Of T As {IComparable, New}, U)" list after a type or method name: the names, and for
    /// each constrained name its constraints.
    /// </summary>
    public static void ParseTypeParameters(string line, out List<string> typeParameters, out Dictionary<string, List<string>> constraints)
    {
        typeParameters = new List<string>();
        constraints = new Dictionary<string, List<string>>();
        int open = StringSearch.IndexOfOutsideLiterals(line, "(Of ", 0, true, false);
        if (open < 0)
            return;
        int close = StringSearch.MatchingBracket(line, open);
        if (close < 0)
            return;
        foreach (string item in ParseParameterList(line.Substring(open + 4, close - open - 4)))
        {
            int asIndex = StringSearch.IndexOfWord(item, Keywords.As, 0, false);
            string name = (asIndex < 0 ? item : item.Substring(0, asIndex)).Trim();
            name = StringSearch.IsMatchAt(name, 0, "In ", false, true, false) || StringSearch.IsMatchAt(name, 0, "Out ", false, true, false) ? name.Substring(name.IndexOf(' ') + 1).Trim() : name;
            typeParameters.Add(name);
            if (asIndex > -1)
                constraints[name] = ParseParameterList(item.Substring(asIndex + 2).Trim().Trim('{', '}'));
        }
    }
}
