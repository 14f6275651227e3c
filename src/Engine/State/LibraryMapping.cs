using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConversionData = PythonConversion.ConversionData;
using VBtoPython;

/// <summary>
/// What the .NET library types and members become in Python. The members of a collection or
/// string are mapped by the declared type of the variable they are used on: a List's Add is
/// append, a Dictionary's Add an item assignment, Count and Length len(...).
/// </summary>
internal sealed partial class LibraryMapping
{
    public static LibraryMapping Instance { get; } = new LibraryMapping();

    private enum Family { None, List, Dictionary, Set, Text }

    private static readonly Dictionary<string, Family> families = new Dictionary<string, Family>(StringComparer.OrdinalIgnoreCase)
    {
        { "List", Family.List }, { "ArrayList", Family.List }, { "Collection", Family.List }, { "IList", Family.List }, { "ICollection", Family.List },
        { "Queue", Family.List }, { "Stack", Family.List }, { "LinkedList", Family.List },
        { "Dictionary", Family.Dictionary }, { "Hashtable", Family.Dictionary }, { "SortedDictionary", Family.Dictionary }, { "SortedList", Family.Dictionary }, { "IDictionary", Family.Dictionary },
        { "HashSet", Family.Set }, { "SortedSet", Family.Set }, { "ISet", Family.Set },
        { "String", Family.Text }, { "StringBuilder", Family.None }
    };

    private static readonly string[] namespacePrefixes = { "System.Collections.Generic.", "System.Collections.ObjectModel.", "System.Collections.", "System." };

    private static Family FamilyOf(string typeName)
    {
        string name = CodeModel.BaseTypeName(typeName);
        return families.TryGetValue(name.Substring(name.LastIndexOf('.') + 1), out Family family) ? family : Family.None;
    }

    /// <summary>
    /// Library type names lose their namespace, "System.Collections.Generic.List(Of T)" becoming
    /// "List(Of T)", so the later steps recognize them.
    /// </summary>
    public void ConvertTypes(ref string line, bool insideMethod)
    {
        foreach (string prefix in namespacePrefixes)
        {
            int at = -1;
            while ((at = line.IndexOf(prefix, at + 1, StringComparison.Ordinal)) > -1)
            {
                int nameStart = at + prefix.Length, nameEnd = nameStart;
                while (nameEnd < line.Length && ModelLexer.IsPart(line[nameEnd]))
                    nameEnd++;
                string name = line.Substring(nameStart, nameEnd - nameStart);
                if ((at == 0 || !ModelLexer.IsPart(line[at - 1]) && line[at - 1] != '.') && (families.ContainsKey(name) || MethodParameters.QuickMethods.All.OfType<MethodParameters.SharedMember>().Any(m => IdentifierComparer.AreEqual(m.TypeName, name))))
                    line = line.Remove(at, prefix.Length);
            }
        }
    }

    /// <summary>
    /// The family name ("List", "Dictionary", "Set", "Text") of the declared type of an
    /// expression, "" when it is not a library collection or string.
    /// </summary>
    internal static string FamilyName(string expression) => FamilyOfType(CodeModel.Instance.TypeNameOf(expression));

    internal static string FamilyOfType(string typeName)
    {
        Family family = FamilyOf(typeName);
        return family == Family.None ? "" : family.ToString();
    }

    /// <summary>
    /// Shared library members ("Console.WriteLine(x)" is "print(x)") and the members used on a
    /// variable of a library type ("myList.Insert(1, 2)" is "myList.insert(1, 2)", "s.Contains(x)"
    /// is "x in s", Count and Length len(...)), by MethodParameters' tables.
    /// </summary>
    public void ConvertMembers(ref string line, bool isDeclaration) => MethodParameters.Instance.ConvertMethodNames(ref line, !isDeclaration, StringSearch.LeadingWhitespace(line));

    public void ConvertQualifiedMembers(ref string line, bool isDeclaration, string typeName) => ConvertMembers(ref line, isDeclaration);

    public void ConvertLibraryProperties(ref string line, bool isDeclaration, string typeName) => ConvertMembers(ref line, isDeclaration);

    /// <summary>
    /// Calls that become statements of another form: "d.Add(k, v)" on a dictionary is "d[k] = v".
    /// </summary>
    public void ConvertLibraryCalls(ref string line, StringBuilder output, List<string> lines, ref int insertIndex, bool isDeclaration, string typeName, Dictionary<string, int> localCounts, ref bool continuesBlock, bool isStatement, ConversionData data)
    {
        bool converted = false;
        MethodParameters.Instance.ConvertMethodCalls(ref line, output, lines, ref insertIndex, isStatement, StringSearch.LeadingWhitespace(line), localCounts, ref converted, isDeclaration, data);
    }
}
