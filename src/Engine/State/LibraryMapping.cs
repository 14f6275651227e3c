using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConversionData = PythonConversion.ConversionData;

/// <summary>
/// What the .NET library types and members become in Python. The members of a collection or
/// string are mapped by the declared type of the variable they are used on: a List's Add is
/// append, a Dictionary's Add an item assignment, Count and Length len(...).
/// </summary>
internal sealed class LibraryMapping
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

    /// <summary>
    /// Method renames per family; a value ending in "[]" is an item assignment, one starting with
    /// " in " a membership test.
    /// </summary>
    private static readonly Dictionary<Family, Dictionary<string, string>> methods = new Dictionary<Family, Dictionary<string, string>>
    {
        { Family.List, Names("Add=append", "AddRange=extend", "Insert=insert", "Remove=remove", "RemoveAt=pop", "Clear=clear", "Sort=sort", "Reverse=reverse", "IndexOf=index", "Contains= in ", "Enqueue=append", "Push=append", "Pop=pop") },
        { Family.Dictionary, Names("Add=[]", "Remove=pop", "Clear=clear", "ContainsKey= in ", "Contains= in ") },
        { Family.Set, Names("Add=add", "Remove=remove", "Clear=clear", "Contains= in ", "UnionWith=update") },
        { Family.Text, Names("ToUpper=upper", "ToLower=lower", "Trim=strip", "TrimStart=lstrip", "TrimEnd=rstrip", "StartsWith=startswith", "EndsWith=endswith", "Contains= in ") }
    };

    private static Dictionary<string, string> Names(params string[] pairs) => pairs.ToDictionary(p => p.Substring(0, p.IndexOf('=')), p => p.Substring(p.IndexOf('=') + 1), StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Shared library members with a Python builtin: Console.WriteLine(x) is print(x).
    /// </summary>
    private static readonly Dictionary<string, string> sharedMembers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "Console.WriteLine", "print" }, { "Console.Write", "print" }, { "Console.ReadLine", "input" }, { "String.Empty", "\"\"" },
        { "Environment.NewLine", "\"\\n\"" }, { "String.Join", "str.join" }
    };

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
                if ((at == 0 || !ModelLexer.IsPart(line[at - 1]) && line[at - 1] != '.') && (families.ContainsKey(name) || sharedMembers.Keys.Any(k => k.StartsWith(name + ".", StringComparison.OrdinalIgnoreCase))))
                    line = line.Remove(at, prefix.Length);
            }
        }
    }

    /// <summary>
    /// Shared library members: "Console.WriteLine(x)" becomes "print(x)", "Console.Write(x)"
    /// becomes "print(x, end=\"\")", "String.Empty" becomes "\"\"".
    /// </summary>
    public void ConvertMembers(ref string line, bool isDeclaration)
    {
        int i = 0;
        while (ModelLexer.NextIdentifier(line, ref i, out int start))
        {
            int dot = ModelLexer.NextNonSpace(line, i);
            if (dot < 0 || line[dot] != '.' || (start > 0 && line[start - 1] == '.'))
                continue;
            int memberStart = ModelLexer.NextNonSpace(line, dot + 1), memberEnd = memberStart;
            while (memberEnd > -1 && memberEnd < line.Length && ModelLexer.IsPart(line[memberEnd]))
                memberEnd++;
            if (memberStart < 0 || !sharedMembers.TryGetValue(line.Substring(start, i - start) + "." + line.Substring(memberStart, memberEnd - memberStart), out string python))
                continue;
            int open = ModelLexer.NextNonSpace(line, memberEnd);
            bool isWrite = line.Substring(memberStart, memberEnd - memberStart).Equals("Write", StringComparison.OrdinalIgnoreCase);
            if (isWrite && open > -1 && line[open] == '(' && ModelLexer.MatchClose(line, open) is int close && close > -1)
            {
                string arguments = line.Substring(open + 1, close - open - 1).Trim();
                line = line.Substring(0, start) + python + "(" + arguments + (arguments.Length > 0 ? ", " : "") + "end=\"\")" + line.Substring(close + 1);
            }
            else
                line = line.Substring(0, start) + python + line.Substring(memberEnd);
            i = start + python.Length;
        }
    }

    /// <summary>
    /// Renames the members used on a variable of a library type: "myList.Insert(1, 2)" becomes
    /// "myList.insert(1, 2)", "s.Contains(x)" becomes "x in s".
    /// </summary>
    public void ConvertQualifiedMembers(ref string line, bool isDeclaration, string typeName)
    {
        ForEachMember(ref line, (string target, Family family, string member, int start, int nameStart, int open, int close, ref string text) =>
        {
            if (!methods[family].TryGetValue(member, out string python) || python == "[]")
                return -1;
            string arguments = open > -1 ? text.Substring(open + 1, close - open - 1).Trim() : "";
            int end = open > -1 ? close + 1 : nameStart + member.Length;
            string replacement = python == " in " ? "(" + arguments + " in " + target + ")" : target + "." + python + "(" + arguments + ")";
            text = text.Substring(0, start) + replacement + text.Substring(end);
            return start + replacement.Length;
        });
    }

    /// <summary>
    /// Calls that become statements of another form: "d.Add(k, v)" on a dictionary becomes
    /// "d[k] = v".
    /// </summary>
    public void ConvertLibraryCalls(ref string line, StringBuilder output, List<string> lines, ref int insertIndex, bool isDeclaration, string typeName, Dictionary<string, int> localCounts, ref bool continuesBlock, bool isStatement, ConversionData data)
    {
        ForEachMember(ref line, (string target, Family family, string member, int start, int nameStart, int open, int close, ref string text) =>
        {
            if (family != Family.Dictionary || !member.Equals("Add", StringComparison.OrdinalIgnoreCase) || open < 0 || text.Substring(0, start).Trim().Length > 0)
                return -1;
            List<string> arguments = ModelLexer.SplitTopLevel(text.Substring(open + 1, close - open - 1), ',');
            if (arguments.Count != 2)
                return -1;
            string replacement = target + "[" + arguments[0].Trim() + "] = " + arguments[1].Trim();
            text = text.Substring(0, start) + replacement + text.Substring(close + 1);
            return start + replacement.Length;
        });
    }

    /// <summary>
    /// Count and Length become len(...); compared with zero they become a truth test:
    /// "d.Count = 0" is "not d".
    /// </summary>
    public void ConvertLibraryProperties(ref string line, bool isDeclaration, string typeName)
    {
        ForEachMember(ref line, (string target, Family family, string member, int start, int nameStart, int open, int close, ref string text) =>
        {
            if (open > -1 || !(member.Equals("Count", StringComparison.OrdinalIgnoreCase) || member.Equals("Length", StringComparison.OrdinalIgnoreCase)))
                return -1;
            int end = nameStart + member.Length;
            string rest = text.Substring(end).TrimStart();
            foreach (string comparison in new[] { "== 0", "= 0", "<> 0", "!= 0", "> 0" })
            {
                if (rest.StartsWith(comparison) && (rest.Length == comparison.Length || !char.IsDigit(rest[comparison.Length])))
                {
                    string test = comparison.EndsWith("= 0") && comparison.Length <= 4 && !comparison.StartsWith("!") ? "not " + target : target;
                    text = text.Substring(0, start) + test + text.Substring(text.IndexOf(comparison, end, StringComparison.Ordinal) + comparison.Length);
                    return start + test.Length;
                }
            }
            string length = "len(" + target + ")";
            text = text.Substring(0, start) + length + text.Substring(end);
            return start + length.Length;
        });
    }

    private delegate int MemberRewrite(string target, Family family, string member, int start, int nameStart, int open, int close, ref string line);

    /// <summary>
    /// Offers each "target.Member" whose target has a library type to rewrite, which returns where
    /// to go on, or -1 to leave it.
    /// </summary>
    private static void ForEachMember(ref string line, MemberRewrite rewrite)
    {
        int i = 0;
        while (ModelLexer.NextIdentifier(line, ref i, out int nameStart))
        {
            int dot = ModelLexer.PrevNonSpace(line, nameStart);
            if (dot < 1 || line[dot] != '.' || line[dot - 1] == '.')
                continue;
            int start = ModelLexer.QualifierStart(line, dot);
            string target = line.Substring(start, dot - start).Trim();
            Family family = target.Length > 0 ? FamilyOf(CodeModel.Instance.TypeNameOf(target)) : Family.None;
            if (family == Family.None)
                continue;
            string member = line.Substring(nameStart, i - nameStart);
            int open = ModelLexer.NextNonSpace(line, i);
            int close = open > -1 && line[open] == '(' ? ModelLexer.MatchClose(line, open) : -1;
            int next = rewrite(target, family, member, start, nameStart, close > -1 ? open : -1, close, ref line);
            if (next > -1)
                i = next;
        }
    }
}
