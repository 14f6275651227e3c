/*
 * Builds the code model's symbol table from VB source without converting it. Scan joins continued
 * lines, strips comments and walks the lines with a stack of open namespaces and a stack of open
 * types. Each line goes through ReadKeyword, which peels off attributes and modifiers and names
 * the declaration keyword. Type headers are registered and pushed. Member headers go through
 * ReadMembers to ReadHeader, ReadParameter and ReadAsClause, and field lines go through
 * ReadFields. Once a member with a body is read, lines are skipped until its matching End, so
 * statements inside bodies are never taken as declarations. RegisterModule reuses ReadMembers to
 * record a module from declaration strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MK = MemberSymbol.MemberKind;

/// <summary>
/// Reading VB declarations: type headers, member headers with their parameters, fields, and the
/// scan of a whole file.
/// </summary>
internal sealed partial class CodeModel
{
    #region Reading

    /// <summary>
    /// These words are collected and skipped before the declaration keyword, matched
    /// case-insensitively as in VB. Dim and Const are among them, so "Dim x As Integer" reads as a
    /// Field line.
    /// </summary>
    private static readonly HashSet<string> modifierWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "Public", "Private", "Protected", "Friend", "Shared", "Static", "Overrides", "Overridable", "NotOverridable", "MustOverride",
        "Overloads", "Shadows", "ReadOnly", "WriteOnly", "Default", "Partial", "Async", "Iterator", "WithEvents", "Dim", "Const",
        "Widening", "Narrowing", "MustInherit", "NotInheritable", "Custom"
    };

    /// <summary>
    /// The keywords in their canonical casing. ReadKeyword returns the entry from this list, so
    /// callers can compare it with == whatever casing the source used.
    /// </summary>
    private static readonly string[] keywords = { "Class", "Structure", "Module", "Interface", "Enum", "Namespace", "Sub", "Function", "Property", "Operator", "Event", "Declare", "Delegate", "Inherits", "Implements", "End", "Option" };

    /// <summary>
    /// Reads the attributes and modifiers at the start of a line and returns its declaration
    /// keyword ("Class", "Sub", ...), "Field" for modifiers followed by a name, or "". rest is the
    /// text after the keyword.
    /// </summary>
    private static string ReadKeyword(string code, out HashSet<string> modifiers, out string rest)
    {
        modifiers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        int i = 0;
        while (true)
        {
            i = ModelLexer.NextNonSpace(code, i);
            if (i < 0)
                break;
            // An attribute block such as <Serializable()> is skipped up to the first '>'. With no
            // '>', reading stops and the line yields "".
            if (code[i] == '<')
            {
                int close = code.IndexOf('>', i);
                if (close < 0)
                    break;
                i = close + 1;
                continue;
            }
            int start = i;
            while (i < code.Length && ModelLexer.IsPart(code[i]))
                i++;
            // A character that cannot be part of a name, such as '=' or '(', ends reading with no
            // keyword.
            if (i == start)
                break;
            string word = code.Substring(start, i - start);
            if (modifierWords.Contains(word))
            {
                modifiers.Add(word);
                continue;
            }
            string keyword = keywords.FirstOrDefault(k => string.Equals(k, word, StringComparison.OrdinalIgnoreCase));
            if (keyword != null)
            {
                rest = code.Substring(i).Trim();
                return keyword;
            }
            // The first word that is neither a modifier nor a keyword is a name. After modifiers,
            // the line is a field and rest starts at that name. With no modifiers, as in "x = 1",
            // the line is no declaration.
            rest = code.Substring(start).Trim();
            return modifiers.Count > 0 ? "Field" : "";
        }
        rest = "";
        return "";
    }

    /// <summary>
    /// Returns the first access word found in the order Private, Protected, Friend, Public, so
    /// "Protected Friend" gives "Protected". Returns "" when none is written.
    /// </summary>
    private static string AccessOf(HashSet<string> modifiers)
    {
        foreach (string access in new[] { "Private", "Protected", "Friend", "Public" })
        {
            if (modifiers.Contains(access))
                return access;
        }
        return "";
    }

    /// <summary>
    /// Skips spaces and reads a name. A bracketed name such as [Error] gives Error, with i left
    /// after the ']'. Returns "" when no name character follows; if only spaces remain, i falls
    /// back to 0.
    /// </summary>
    private static string ReadName(string text, ref int i)
    {
        i = Math.Max(0, ModelLexer.NextNonSpace(text, i));
        int start = i;
        if (i < text.Length && text[i] == '[')
        {
            int close = text.IndexOf(']', i);
            if (close > i)
            {
                i = close + 1;
                return text.Substring(start + 1, close - start - 1);
            }
        }
        while (i < text.Length && ModelLexer.IsPart(text[i]))
            i++;
        return text.Substring(start, i - start);
    }

    /// <summary>
    /// Reads the members a declaration line declares: one for a method, property, operator or
    /// event header, one or more for a field line. Returns an empty list for other lines.
    /// </summary>
    private static List<MemberSymbol> ReadMembers(string code, TypeSymbol owner, bool inInterface)
    {
        List<MemberSymbol> members = new List<MemberSymbol>();
        string keyword = ReadKeyword(code, out HashSet<string> modifiers, out string rest);
        // Builds a member with the flags that every kind takes from the modifiers. Members of an
        // interface are abstract whether or not MustOverride is written.
        MemberSymbol Make(MK kind) => new MemberSymbol
        {
            Kind = kind,
            Owner = owner,
            Access = AccessOf(modifiers),
            IsShared = modifiers.Contains("Shared") || modifiers.Contains("Static"),
            IsDefault = modifiers.Contains("Default"),
            IsReadOnly = modifiers.Contains("ReadOnly"),
            IsWriteOnly = modifiers.Contains("WriteOnly"),
            IsAbstract = inInterface || modifiers.Contains("MustOverride")
        };
        switch (keyword)
        {
            case "Declare":
                {
                    // For "Declare [Ansi|Unicode|Auto] Sub|Function Name Lib ... (params) As T",
                    // the charset word is skipped and the Lib part up to '(' is cut out. For
                    // example, " Foo Lib "x" Alias "y" (a As Integer) As Integer" becomes " Foo(a
                    // As Integer) As Integer" before ReadHeader.
                    int i = 0;
                    string word = ReadName(rest, ref i);
                    if (word == "Ansi" || word == "Unicode" || word == "Auto")
                        word = ReadName(rest, ref i);
                    MemberSymbol member = Make(MK.Method);
                    member.IsShared = true;
                    member.IsFunction = word == "Function";
                    string header = rest.Substring(i);
                    // " Lib " counts only when it comes before the first '(', so the same text
                    // inside the parameter list is not cut. With no '(' at all, everything from
                    // Lib on is dropped.
                    int libIndex = header.IndexOf(" Lib ", StringComparison.OrdinalIgnoreCase);
                    int open = header.IndexOf('(');
                    if (libIndex > -1 && (open < 0 || libIndex < open))
                        header = header.Substring(0, libIndex) + (open > -1 ? header.Substring(open) : "");
                    ReadHeader(member, header, false);
                    members.Add(member);
                    break;
                }
            case "Sub":
            case "Function":
            case "Property":
            case "Operator":
            case "Event":
                {
                    MK kind = keyword == "Property" ? MK.Property : keyword == "Operator" ? MK.Operator : keyword == "Event" ? MK.Event : MK.Method;
                    MemberSymbol member = Make(kind);
                    member.IsFunction = keyword == "Function";
                    ReadHeader(member, rest, kind == MK.Operator);
                    // "Sub New" becomes the constructor.
                    if (keyword == "Sub" && member.Name.Equals("New", StringComparison.OrdinalIgnoreCase))
                        member.Kind = MK.Constructor;
                    // An operator is recorded as shared whether or not Shared is written.
                    if (kind == MK.Operator)
                        member.IsShared = true;
                    members.Add(member);
                    break;
                }
            case "Field":
                ReadFields(rest, modifiers.Contains("Const") ? MK.Constant : MK.Field, Make, members);
                break;
        }
        return members;
    }

    private static readonly string[] operatorWords = { "Not", "Mod", "And", "Or", "Xor", "Like", "IsTrue", "IsFalse", "CType" };

    /// <summary>
    /// Reads "Name(Of T)(parameters) As Type Implements I.M" into the member.
    /// </summary>
    private static void ReadHeader(MemberSymbol member, string text, bool isOperator)
    {
        int i = 0;
        if (isOperator)
        {
            // An operator's name is either a word (Not, CType, IsTrue) or a run of symbol
            // characters, so "<>(a, b) As Boolean" gives the name "<>".
            i = Math.Max(0, ModelLexer.NextNonSpace(text, 0));
            int start = i;
            if (i < text.Length && ModelLexer.IsStart(text[i]))
            {
                while (i < text.Length && ModelLexer.IsPart(text[i]))
                    i++;
            }
            else
            {
                while (i < text.Length && "+-*/\\^&=<>".IndexOf(text[i]) > -1)
                    i++;
            }
            member.Name = text.Substring(start, i - start);
        }
        else
            member.Name = ReadName(text, ref i);

        // The first group is either the type parameter list "(Of ...)" or the parameter list;
        // after an Of list, the next group, if any, holds the parameters. "Map(Of K, V)(k As K) As
        // V" gives type parameters K and V and one parameter k. An unmatched '(' ends reading with
        // only the name set.
        int open = ModelLexer.NextNonSpace(text, i);
        if (open > -1 && text[open] == '(')
        {
            int close = ModelLexer.MatchClose(text, open);
            if (close < 0)
                return;
            string inner = text.Substring(open + 1, close - open - 1).Trim();
            i = close + 1;
            if (ModelLexer.StartsWithWord(inner, "Of"))
            {
                // Substring(2) drops "Of"; each entry is passed through BaseTypeName.
                foreach (string typeParameter in ModelLexer.SplitTopLevel(inner.Substring(2), ','))
                    member.TypeParameters.Add(BaseTypeName(typeParameter));
                open = ModelLexer.NextNonSpace(text, i);
                if (open > -1 && text[open] == '(' && (close = ModelLexer.MatchClose(text, open)) > -1)
                {
                    inner = text.Substring(open + 1, close - open - 1).Trim();
                    i = close + 1;
                }
                else
                    inner = "";
            }
            if (inner.Length > 0)
            {
                foreach (string part in ModelLexer.SplitTopLevel(inner, ','))
                    member.Parameters.Add(ReadParameter(part));
            }
        }
        // Each parameter's type, with "()" appended for an array parameter, is kept as a flat
        // list.
        member.ParameterTypes = member.Parameters.Select(p => p.TypeName + (p.IsArray ? "()" : "")).ToList();
        string tail = text.Substring(Math.Min(i, text.Length));
        // Implements is cut from the tail before the As clause is read, and only the first listed
        // member is kept. A Handles clause is cut the same way, so "As T Handles b.Click" gives T.
        int implementsAt = IndexOfWord(tail, "Implements");
        if (implementsAt > -1)
        {
            string implemented = ModelLexer.SplitTopLevel(tail.Substring(implementsAt + "Implements".Length), ',')[0].Trim();
            member.ImplementedName = implemented;
            tail = tail.Substring(0, implementsAt);
        }
        int handlesAt = IndexOfWord(tail, "Handles");
        if (handlesAt > -1)
            tail = tail.Substring(0, handlesAt);
        ReadAsClause(tail, out member.TypeName, out bool isArray);
        member.IsArray = isArray;
    }

    /// <summary>
    /// Compares whole identifiers case-insensitively and returns the start of the first one equal
    /// to word, or -1. A longer name such as "Aside" does not match "As".
    /// </summary>
    private static int IndexOfWord(string text, string word)
    {
        int i = 0;
        while (ModelLexer.NextIdentifier(text, ref i, out int start))
        {
            if (string.Equals(text.Substring(start, i - start), word, StringComparison.OrdinalIgnoreCase))
                return start;
        }
        return -1;
    }

    /// <summary>
    /// Reads " As [New] Type" up to an initializer. "Integer()" gives Integer and isArray.
    /// </summary>
    private static void ReadAsClause(string text, out string typeName, out bool isArray)
    {
        typeName = "";
        isArray = false;
        int asAt = IndexOfWord(text, "As");
        if (asAt < 0)
            return;
        // The type is the text after "As", cut at the first initializer that AssignmentIndex
        // finds.
        string type = text.Substring(asAt + 2);
        int equals = ModelLexer.AssignmentIndex(type, out _);
        if (equals > -1)
            type = type.Substring(0, equals);
        type = type.Trim();
        // After New, a last argument list is the constructor's: "New List(Of T)()" is a list.
        bool created = ModelLexer.StartsWithWord(type, "New");
        if (created)
            type = type.Substring(3).Trim();
        // When the type ends in a group that is not an Of list, that group is dropped. After New
        // it is the constructor's argument list and marks no array; without New, only an empty or
        // comma-only group, as in "Integer()" or "Integer(,)", is dropped and marks an array. open
        // > 0 keeps a type that is wholly parenthesized.
        if (type.EndsWith(")"))
        {
            int open = ModelLexer.MatchOpen(type, type.Length - 1);
            string inner = open > -1 ? type.Substring(open + 1, type.Length - open - 2).Trim() : "";
            if (open > 0 && !ModelLexer.StartsWithWord(inner, "Of") && (created || inner.Replace(",", "").Trim().Length == 0))
            {
                isArray = !created;
                type = type.Substring(0, open).TrimEnd();
            }
        }
        // A nullable mark is dropped: "Integer?" gives Integer.
        typeName = type.TrimEnd('?');
    }

    /// <summary>
    /// Maps a default value of Nothing, True, False or Me to null, true, false or this; any other
    /// value is returned trimmed.
    /// </summary>
    private static string NormalizeLiteral(string value)
    {
        switch (value.Trim())
        {
            case "Nothing": return "null";
            case "True": return "true";
            case "False": return "false";
            case "Me": return "this";
            default: return value.Trim();
        }
    }

    /// <summary>
    /// Reads "[Optional] [ByVal|ByRef] [ParamArray] name[()] [As Type] [= default]". A bare name is
    /// read as the parameter name.
    /// </summary>
    internal static MethodParameter ReadParameter(string text)
    {
        bool isOptional = false, isByRef = false, isParamArray = false, isOut = false;
        int i = 0;
        while (true)
        {
            int at = ModelLexer.NextNonSpace(text, i);
            if (at > -1 && text[at] == '<')
            {
                int close = text.IndexOf('>', at);
                // An attribute that contains the word Out, as <Out()>, marks the parameter. IsOut
                // is set only when the parameter is also ByRef.
                isOut |= IndexOfWord(text.Substring(at, (close > -1 ? close : text.Length) - at), "Out") > -1;
                i = close > -1 ? close + 1 : text.Length;
                continue;
            }
            // Modifier words are read through a probe index, so the first word that is not a
            // modifier stays in place and is read below as the name.
            int probe = i;
            string word = ReadName(text, ref probe);
            if (word.Equals("Optional", StringComparison.OrdinalIgnoreCase))
                isOptional = true;
            else if (word.Equals("ByRef", StringComparison.OrdinalIgnoreCase))
                isByRef = true;
            else if (word.Equals("ParamArray", StringComparison.OrdinalIgnoreCase))
                isParamArray = true;
            else if (!word.Equals("ByVal", StringComparison.OrdinalIgnoreCase))
                break;
            i = probe;
        }
        string name = ReadName(text, ref i);
        string rest = text.Substring(Math.Min(i, text.Length));
        string trimmed = rest.TrimStart();
        // Parentheses right after the name, as in "x() As Integer", mark an array and are skipped
        // before the As clause is read.
        bool isArray = trimmed.StartsWith("(");
        if (isArray)
        {
            int close = ModelLexer.MatchClose(trimmed, 0);
            rest = close > -1 ? trimmed.Substring(close + 1) : "";
        }
        ReadAsClause(rest, out string type, out bool typeIsArray);
        // The default is the text after the first top-level '=', normalized, so "Optional x As
        // Object = Nothing" gives "null". With no '=', the default is "".
        int equals = ModelLexer.AssignmentIndex(rest, out _);
        TypeNameParser.ParseTypeName(type + (isArray || typeIsArray ? "()" : ""), out string typeName, out string typeArguments, out string arraySuffix);
        return new MethodParameter(name, isByRef, isOptional, typeName, typeArguments, arraySuffix, equals > -1 ? NormalizeLiteral(rest.Substring(equals + 1)) : "", null, isParamArray) { IsOut = isOut && isByRef };
    }

    /// <summary>
    /// Reads "a, b As Integer, c() As String = Nothing": names without a type take the type of the
    /// next name that has one, as in VB.
    /// </summary>
    private static void ReadFields(string text, MK kind, Func<MK, MemberSymbol> make, List<MemberSymbol> members)
    {
        // first marks where this line's fields begin, so the backward fill below touches only
        // them.
        int first = members.Count;
        foreach (string part in ModelLexer.SplitTopLevel(text, ','))
        {
            int i = 0;
            string name = ReadName(part, ref i);
            if (name.Length == 0)
                continue;
            MemberSymbol field = make(kind);
            field.Name = name;
            string rest = part.Substring(i);
            // Parentheses after the name, as in "buf(10) As Byte", mark an array whatever is
            // inside them.
            if (rest.TrimStart().StartsWith("("))
            {
                field.IsArray = true;
                int close = ModelLexer.MatchClose(rest, rest.IndexOf('('));
                rest = close > -1 ? rest.Substring(close + 1) : "";
            }
            ReadAsClause(rest, out field.TypeName, out bool typeIsArray);
            field.IsArray |= typeIsArray;
            members.Add(field);
        }
        // Walking back from the second-last field, a field with no type and no array mark takes
        // the type of the field after it. Going backwards carries the type along a chain, so "a,
        // b, c As T" types all three as T.
        for (int k = members.Count - 2; k >= first; k--)
        {
            if (members[k].TypeName.Length == 0 && !members[k].IsArray)
                members[k].TypeName = members[k + 1].TypeName;
        }
    }

    #endregion

    /// <summary>
    /// Records a helper class as a module with the members its VB declarations give, once.
    /// </summary>
    internal void RegisterModule(string name, IEnumerable<string> declarations)
    {
        // The name serves as both the qualified name and the path. A module that already lists
        // members keeps them, so registering twice adds nothing.
        TypeSymbol module = Register(name, null, null, null, name);
        module.IsModule = true;
        if (!module.All.Any())
        {
            foreach (MemberSymbol member in declarations.SelectMany(declaration => ReadMembers(declaration, module, false)))
                module.Members.Add(member);
        }
    }

    #region Scan

    /// <summary>
    /// Records the types and members a file declares, before its main pass. Code inside member
    /// bodies is skipped. Option Compare is read as well.
    /// </summary>
    public void Scan(string source)
    {
        scanned = true;
        List<string> lines = JoinContinuations(source ?? "");
        List<TypeSymbol> typeStack = new List<TypeSymbol>();
        List<string> namespaceStack = new List<string>();
        string root = ProjectSettings.Instance.RootNamespace;
        // bodyEnd holds the keyword of the member whose body is being skipped, such as "Sub"; it
        // is null outside bodies.
        string bodyEnd = null;
        for (int index = 0; index < lines.Count; index++)
        {
            string code = StripComment(lines[index]).Trim();
            // Blank lines and preprocessor lines that start with '#' carry no declarations.
            if (code.Length == 0 || code[0] == '#')
                continue;
            string keyword = ReadKeyword(code, out HashSet<string> modifiers, out string rest);
            // restWord is the first word after the keyword, for example "Sub" in "End Sub".
            string restWord = rest.Split(' ', '(')[0];
            if (bodyEnd != null)
            {
                // Inside a property body, the one line that is read is an accessor with a
                // modifier, such as "Private Set(value As T)". ReadKeyword reads that line as a
                // Field whose rest starts with Set, and its access is recorded as the setter
                // access of the last member of the current type.
                if (keyword == "End" && restWord.Equals(bodyEnd, StringComparison.OrdinalIgnoreCase))
                    bodyEnd = null;
                else if (bodyEnd == "Property" && keyword == "Field" && restWord.Equals("Set", StringComparison.OrdinalIgnoreCase) && (typeStack.Count > 0 ? typeStack[typeStack.Count - 1] : FileType).Members.LastOrDefault() is MemberSymbol property)
                    property.SetterAccess = AccessOf(modifiers);
                continue;
            }
            TypeSymbol top = typeStack.Count > 0 ? typeStack[typeStack.Count - 1] : null;
            TypeSymbol owner = top ?? FileType;
            // Inside an enum, every line up to its End declares one member, typed by the enum's
            // name.
            if (top != null && top.IsEnum && keyword != "End")
            {
                int i = 0;
                string name = ReadName(code, ref i);
                if (name.Length > 0)
                    top.Members.Add(new MemberSymbol { Kind = MK.EnumMember, Name = name, Owner = top, IsShared = true, TypeName = top.Name });
                continue;
            }
            switch (keyword)
            {
                case "Option":
                    // The Option line is passed to OptionStatements.IsOptionStatement with a fresh
                    // codeStarted flag, and its return value is not used.
                    bool codeStarted = false;
                    OptionStatements.IsOptionStatement(code, ref codeStarted);
                    break;
                case "Namespace":
                    // "Namespace Global" pushes an empty entry. It adds nothing to qualified names
                    // but still pairs with its End Namespace.
                    namespaceStack.Add(rest.Trim() == "Global" ? "" : rest.Trim());
                    break;
                case "Class":
                case "Structure":
                case "Module":
                case "Interface":
                case "Enum":
                    {
                        int i = 0;
                        string name = ReadName(rest, ref i);
                        string nsPath = string.Join(".", namespaceStack.Where(n => n.Length > 0));
                        // With root "App", Namespace Core and Class Foo, the qualified name is
                        // "App.Core.Foo". The path leaves out the root and, for a nested type,
                        // builds on the enclosing type's PythonPath, as in "Outer.Foo".
                        string qualified = string.Join(".", new[] { root, nsPath, name }.Where(n => n.Length > 0));
                        string path = top != null ? top.PythonPath + "." + name : (nsPath.Length > 0 ? nsPath + "." + name : name);
                        int open = rest.IndexOf('(');
                        // The text in the first parenthesis after the name gives the type
                        // parameters when it starts with Of; otherwise typeParameters stays null.
                        string ofList = open > -1 ? rest.Substring(open + 1, Math.Max(0, ModelLexer.MatchClose(rest, open) - open - 1)).Trim() : "";
                        List<string> typeParameters = ModelLexer.StartsWithWord(ofList, "Of") ? ModelLexer.SplitTopLevel(ofList.Substring(2), ',').Select(p => p.Trim()).ToList() : null;
                        TypeSymbol symbol = Register(qualified, typeParameters, null, top, path);
                        // Only top-level types record the current file name, and only when none is
                        // set yet.
                        if (top == null && symbol.SourceFile.Length == 0)
                            symbol.SourceFile = App.CurrentFileName;
                        symbol.Kind = keyword == "Structure" ? TypeKind.DotNetStructType : keyword == "Interface" ? TypeKind.InterfaceType : keyword == "Enum" ? TypeKind.Enum : TypeKind.ClassType;
                        symbol.IsModule = keyword == "Module";
                        symbol.IsAbstract = modifiers.Contains("MustInherit");
                        typeStack.Add(symbol);
                        break;
                    }
                case "End":
                    // End Namespace pops a namespace, and the End of a type kind pops a type.
                    // Other End lines, such as End If, change nothing.
                    if (restWord.Equals("Namespace", StringComparison.OrdinalIgnoreCase) && namespaceStack.Count > 0)
                        namespaceStack.RemoveAt(namespaceStack.Count - 1);
                    else if (typeStack.Count > 0 && new[] { "Class", "Structure", "Module", "Interface", "Enum" }.Contains(restWord, StringComparer.OrdinalIgnoreCase))
                        typeStack.RemoveAt(typeStack.Count - 1);
                    break;
                case "Inherits":
                case "Implements":
                    // Inherits and Implements lines add base types to the type being read; outside
                    // a type they are ignored.
                    if (top != null)
                    {
                        foreach (string baseType in ModelLexer.SplitTopLevel(rest, ','))
                            top.BaseTypes.Add(BaseTypeName(baseType));
                    }
                    break;
                case "Delegate":
                    {
                        int i = 0;
                        // "Delegate Sub|Function Name(Of T)(params) As R" is read with the member
                        // header reader to get its name, type parameters and parameter names. It
                        // is registered as a type whose Parameters holds only the names, as in
                        // "(sender, e)".
                        bool isFunction = ReadName(rest, ref i).Equals("Function", StringComparison.OrdinalIgnoreCase);
                        MemberSymbol header = new MemberSymbol();
                        ReadHeader(header, rest.Substring(i), false);
                        string qualified = string.Join(".", new[] { root, string.Join(".", namespaceStack.Where(n => n.Length > 0)), header.Name }.Where(n => n.Length > 0));
                        DelegateSymbol symbol = Register(qualified, header.TypeParameters, null, top, top != null ? top.PythonPath + "." + header.Name : header.Name, new DelegateSymbol()) as DelegateSymbol;
                        // When Register does not return a DelegateSymbol, the delegate's details
                        // are not recorded.
                        if (symbol == null)
                            break;
                        symbol.IsFunction = isFunction;
                        symbol.Parameters = "(" + string.Join(", ", header.Parameters.Select(p => p.Name)) + ")";
                        break;
                    }
                case "Sub":
                case "Function":
                case "Property":
                case "Operator":
                case "Event":
                case "Declare":
                case "Field":
                    {
                        // Outside types, as in a snippet, a Dim or Const without an access modifier
                        // declares a local of the statements there.
                        if (keyword == "Field" && top == null && AccessOf(modifiers).Length == 0 && !modifiers.Contains("Shared"))
                            break;
                        // Members declared inside an interface are read as abstract, so they never
                        // open a body.
                        bool inInterface = top != null && top.Kind == TypeKind.InterfaceType;
                        List<MemberSymbol> members = ReadMembers(code, owner, inInterface);
                        foreach (MemberSymbol member in members)
                        {
                            if (member.Kind == MK.Operator)
                            {
                                // Setting operatorsDeclared turns on ConvertOperatorCalls, and the
                                // operator's whole line is also handed to its owner.
                                operatorsDeclared = true;
                                owner.AddOperator(code);
                            }
                            // A property without Get or Set blocks is auto-implemented and becomes
                            // a plain field; one that implements an interface member stays a
                            // property over its backing field "_Name" (ConvertAutomaticProperty).
                            if (member.Kind == MK.Property && !member.IsAbstract && !NextIsAccessor(lines, index))
                            {
                                if (member.ImplementedName.Length > 0)
                                    owner.Members.Add(new MemberSymbol { Kind = MK.Field, Name = "_" + member.Name, Access = "Private", TypeName = member.TypeName, IsShared = member.IsShared, IsArray = member.IsArray, Owner = owner });
                                else
                                    member.Kind = MK.Field;
                            }
                            owner.Members.Add(member);
                        }
                        // A body follows only for a single non-abstract member. Declare and field
                        // lines never have one, an event has one only when Custom, and a property
                        // has one only when Get or Set comes next. While bodyEnd is set, every
                        // line up to "End <keyword>" is skipped.
                        bool hasBody = members.Count == 1 && !members[0].IsAbstract && keyword != "Declare" && keyword != "Field"
                            && (keyword != "Event" || modifiers.Contains("Custom")) && (keyword != "Property" || (members[0].Kind == MK.Property && NextIsAccessor(lines, index)));
                        if (hasBody)
                            bodyEnd = keyword;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Looks only at the next line that has code. Returns true when its first word after modifiers
    /// is Get or Set, as in "Get" or "Private Set(value As T)".
    /// </summary>
    private static bool NextIsAccessor(List<string> lines, int index)
    {
        for (int k = index + 1; k < lines.Count; k++)
        {
            string code = StripComment(lines[k]).Trim();
            if (code.Length == 0 || code[0] == '#')
                continue;
            ReadKeyword(code, out _, out string rest);
            string word = (rest.Length > 0 ? rest : code).Split(' ', '(')[0];
            return word.Equals("Get", StringComparison.OrdinalIgnoreCase) || word.Equals("Set", StringComparison.OrdinalIgnoreCase);
        }
        return false;
    }

    private static List<string> JoinContinuations(string source)
    {
        List<string> lines = new List<string>();
        string pending = "";
        foreach (string raw in source.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
        {
            string line = raw.TrimEnd();
            // A line ending in " _", or a lone "_", continues onto the next line. The underscore
            // becomes a space, so "Sub A(x As Integer, _" followed by "y As Integer)" reads as one
            // line.
            if (line.EndsWith(" _") || line == "_")
            {
                pending += line.Substring(0, line.Length - 1) + " ";
                continue;
            }
            lines.Add(pending + line);
            pending = "";
        }
        // A continuation at the very end of the source is still kept as a line.
        if (pending.Length > 0)
            lines.Add(pending);
        return lines;
    }

    /// <summary>
    /// Removes a ' or // comment (and REM) outside string literals.
    /// </summary>
    private static string StripComment(string line)
    {
        // A line that starts with the word REM is all comment.
        if (ModelLexer.StartsWithWord(line.TrimStart(), "REM"))
            return "";
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            // String literals are skipped whole, so a quote or "//" inside one is kept.
            if (c == '"')
                i = ModelLexer.SkipLiteral(line, i) - 1;
            else if (c == '\'' || (c == '/' && i + 1 < line.Length && line[i + 1] == '/'))
                return line.Substring(0, i);
        }
        return line;
    }

    #endregion
}
