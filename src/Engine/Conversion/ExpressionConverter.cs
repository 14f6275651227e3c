using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// The .NET library calls of a statement in their Python form: string and collection methods,
/// conversions, Math, Random, DateTime, types and New. Method names are matched in .NET's casing,
/// VB function names without case.
/// </summary>
internal static class ExpressionConverter
{
    private static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "Object", "object" }, { "String", "str" }, { "Char", "str" }, { "Boolean", "bool" }, { "Integer", "int" }, { "Int32", "int" },
        { "Long", "int" }, { "Int64", "int" }, { "Short", "int" }, { "Int16", "int" }, { "Byte", "int" }, { "SByte", "int" },
        { "UInteger", "int" }, { "ULong", "int" }, { "UShort", "int" }, { "Double", "float" }, { "Single", "float" }, { "Decimal", "float" },
        { "List", "list" }, { "ArrayList", "list" }, { "Dictionary", "dict" }, { "Hashtable", "dict" }, { "HashSet", "set" },
        { "Exception", "Exception" }, { "SystemException", "Exception" }, { "ApplicationException", "Exception" },
        { "ArgumentException", "ValueError" }, { "ArgumentNullException", "ValueError" }, { "ArgumentOutOfRangeException", "ValueError" },
        { "FormatException", "ValueError" }, { "InvalidOperationException", "RuntimeError" }, { "NotImplementedException", "NotImplementedError" },
        { "NotSupportedException", "NotImplementedError" }, { "IndexOutOfRangeException", "IndexError" }, { "KeyNotFoundException", "KeyError" },
        { "DivideByZeroException", "ZeroDivisionError" }, { "OverflowException", "OverflowError" }, { "InvalidCastException", "TypeError" },
        { "IOException", "IOError" }, { "FileNotFoundException", "FileNotFoundError" }
    };

    private static readonly (string Types, string Min, string Max)[] NumericLimits =
    {
        ("Integer Int32 System.Int32", "-2147483648", "2147483647"), ("Long Int64 System.Int64", "-9223372036854775808", "9223372036854775807"),
        ("Short Int16 System.Int16", "-32768", "32767"), ("Byte System.Byte", "0", "255"), ("Double System.Double", "-1.7976931348623157e+308", "1.7976931348623157e+308")
    };

    private static readonly string[] MathToBuiltIn = { "Abs", "Max", "Min", "Round" };

    private static readonly string[] MathToModule = { "Sqrt", "Pow", "Floor", "Sin", "Cos", "Tan", "Asin", "Acos", "Atan", "Atan2", "Sinh", "Cosh", "Tanh", "Exp", "Log", "Log10" };

    private static readonly Dictionary<string, string> StringMethods = new Dictionary<string, string>
    {
        { "ToUpper", "upper" }, { "ToUpperInvariant", "upper" }, { "ToLower", "lower" }, { "ToLowerInvariant", "lower" }, { "Trim", "strip" },
        { "TrimStart", "lstrip" }, { "TrimEnd", "rstrip" }, { "StartsWith", "startswith" }, { "EndsWith", "endswith" }, { "Replace", "replace" },
        { "Split", "split" }, { "LastIndexOf", "rfind" }, { "PadLeft", "rjust" }, { "PadRight", "ljust" }
    };

    private static readonly Dictionary<string, string> TimeSpans = new Dictionary<string, string>
    {
        { "FromDays", "days" }, { "FromHours", "hours" }, { "FromMinutes", "minutes" }, { "FromSeconds", "seconds" }, { "FromMilliseconds", "milliseconds" }
    };

    private static readonly (string Member, int Count, Func<string, string[], string> Build)[] CollectionRules =
    {
        ("AddRange", 1, (r, a) => r + ".extend(" + a[0] + ")"), ("RemoveAt", 1, (r, a) => r + ".pop(" + a[0] + ")"), ("Clear", 0, (r, a) => r + ".clear()"),
        ("Sort", 0, (r, a) => r + ".sort()"), ("Reverse", 0, (r, a) => r + ".reverse()"), ("ToList", 0, (r, a) => "list(" + r + ")"),
        ("ToArray", 0, (r, a) => "list(" + r + ")"), ("Contains", 1, (r, a) => a[0] + " in " + r), ("ContainsKey", 1, (r, a) => a[0] + " in " + r),
        ("ContainsValue", 1, (r, a) => a[0] + " in " + r + ".values()")
    };

    private static readonly string[] LooseWords = { "if", "elif", "while", "return", "and", "or", "not", "else", "in", "lambda", "yield", "assert" };

    /// <summary>
    /// A LINQ query: "From x In source" or "Aggregate x In source" followed by query clauses.
    /// </summary>
    public static bool ContainsQuerySyntax(string line)
    {
        int position = StringHelper.IndexOfOutsideStrings(line, "Aggregate", 0, true, true);
        if (position < 0)
            position = StringHelper.IndexOfOutsideStrings(line, "From", 0, true, true);
        return position > -1 && Regex.IsMatch(line.Substring(position), @"^\w+\s+\w+(\s+As\s+[\w.]+)?\s+In\s+\S", RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// List and Dictionary members: Add becomes append (or an item assignment for a dictionary),
    /// Insert insert, Remove remove (pop for a dictionary), Contains and ContainsKey the in
    /// operator, and a collection indexed with parentheses is indexed with brackets. A variable
    /// known to be of another type keeps its own members.
    /// </summary>
    public static void ConvertCollectionMethods(ref string line)
    {
        string statement = line;
        ReplaceMemberCalls(ref line, "Add", (receiver, args) =>
        {
            if (args == null || !MayBeCollection(receiver))
                return null;
            if (args.Length == 2 && IsDictionary(receiver))
                return IsWholeStatement(statement, receiver, "Add") ? receiver + "[" + args[0] + "] = " + args[1] : receiver + ".update({" + args[0] + ": " + args[1] + "})";
            return args.Length == 1 ? receiver + (IsTypeOf(receiver, "HashSet") ? ".add(" : ".append(") + args[0] + ")" : null;
        });
        // The members that take a test: Find gives the first element it accepts (or None), FindAll
        // all of them, FindIndex the first one's index (or -1), Exists and TrueForAll any and all,
        // ForEach runs the action on each element.
        var tests = new (string Member, Func<string, string, string> Build)[]
        {
            ("FindAll", (r, f) => "list(filter(" + f + ", " + r + "))"), ("FindIndex", (r, f) => "next((i for i, x in enumerate(" + r + ") if (" + f + ")(x)), -1)"),
            ("Find", (r, f) => "next(filter(" + f + ", " + r + "), None)"), ("Exists", (r, f) => "any(map(" + f + ", " + r + "))"),
            ("TrueForAll", (r, f) => "all(map(" + f + ", " + r + "))"), ("ForEach", (r, f) => "list(map(" + f + ", " + r + "))")
        };
        foreach (var test in tests)
            ReplaceMemberCalls(ref line, test.Member, (receiver, args) => args?.Length == 1 && IsList(receiver) ? test.Build(receiver, args[0]) : null);
        // RemoveRange(i, n), a statement, deletes the slice.
        ReplaceMemberCalls(ref line, "RemoveRange", (receiver, args) => args?.Length == 2 && IsList(receiver) && IsWholeStatement(statement, receiver, "RemoveRange") ? "del " + receiver + "[" + args[0] + ":" + Sum(args[0], args[1]) + "]" : null);
        // A Queue takes from its front, a Stack from its end.
        ReplaceMemberCalls(ref line, "Dequeue", (receiver, args) => args?.Length == 0 && MayBeCollection(receiver) ? receiver + ".pop(0)" : null);
        ReplaceMemberCalls(ref line, "Peek", (receiver, args) => args?.Length == 0 && MayBeCollection(receiver) ? receiver + (IsTypeOf(receiver, "Stack") ? "[-1]" : "[0]") : null);
        // TryGetValue(k, v) tests the key and, when it is there, sets v to its value.
        ReplaceMemberCalls(ref line, "TryGetValue", (receiver, args) => args?.Length == 2 && IsDictionary(receiver) && Regex.IsMatch(args[1], @"^\w+$") ? "(" + args[0] + " in " + receiver + " and ((" + args[1] + " := " + receiver + "[" + args[0] + "]) or True))" : null);
        ReplaceMemberCalls(ref line, "Insert", (receiver, args) => args?.Length == 2 && MayBeCollection(receiver) && !IsString(receiver) ? receiver + ".insert(" + args[0] + ", " + args[1] + ")" : null);
        ReplaceMemberCalls(ref line, "Remove", (receiver, args) => args?.Length == 1 && MayBeCollection(receiver) && !IsString(receiver) ? receiver + (IsDictionary(receiver) ? ".pop(" : ".remove(") + args[0] + ")" : null);
        foreach (var rule in CollectionRules)
            ReplaceMemberCalls(ref line, rule.Member, (receiver, args) => args?.Length == rule.Count && MayBeCollection(receiver) ? rule.Build(receiver, args) : null, rule.Member.StartsWith("Contains", StringComparison.Ordinal));
        ReplaceMemberCalls(ref line, "IndexOf", (receiver, args) => args?.Length == 1 && IsList(receiver) ? receiver + ".index(" + args[0] + ")" : null);
        ConvertCollectionIndexes(ref line);
    }

    /// <summary>
    /// Convert.ToInt32(x) and the other Convert methods give int(x), float(x), str(x) or bool(x);
    /// Integer.Parse(s) and the other Parse methods of the numeric types give int(s) or float(s).
    /// </summary>
    public static void ConvertConversionFunctions(ref string line)
    {
        foreach (string prefix in new[] { "System.Convert.", "Convert." })
        {
            foreach (Match method in Regex.Matches(line, Regex.Escape(prefix) + @"To(\w+)\s*\("))
            {
                string target = PythonNumberType(method.Groups[1].Value);
                if (target != null)
                    ReplaceCalls(ref line, prefix + "To" + method.Groups[1].Value, args => args.Length == 1 ? target + "(" + args[0] + ")" : null);
            }
        }
        foreach (Match parse in Regex.Matches(line, @"(?<![\w.])(System\.)?(\w+)\.Parse\s*\("))
        {
            string type = parse.Groups[2].Value;
            string target = type.Equals("Boolean", StringComparison.OrdinalIgnoreCase) || type == "bool" ? "bool" : PythonNumberType(type);
            if (target == "bool")
                ReplaceCalls(ref line, parse.Groups[1].Value + type + ".Parse", args => args.Length == 1 ? "(" + args[0] + ".strip().lower() == \"true\")" : null);
            else if (target == "int" || target == "float")
                ReplaceCalls(ref line, parse.Groups[1].Value + type + ".Parse", args => args.Length == 1 ? target + "(" + args[0] + ")" : null);
        }
    }

    /// <summary>
    /// DateTime.Now, Today and UtcNow, DateTime(...) (with no arguments the default date, min),
    /// MinValue and MaxValue, TimeSpan.FromX, and a date's parts (Year...) and additions (AddDays...)
    /// in the datetime module.
    /// </summary>
    public static void ConvertDateTime(ref string line)
    {
        string module = ImportMarkers.Qualify("datetime");
        foreach (string type in new[] { "System.DateTime", "DateTime", "Date" })
        {
            line = ReplaceMember(line, type + ".Now", module + "datetime.now()");
            line = ReplaceMember(line, type + ".UtcNow", module + "datetime.utcnow()");
            line = ReplaceMember(line, type + ".Today", module + "date.today()");
            line = ReplaceMember(line, type + ".MinValue", module + "datetime.min");
            line = ReplaceMember(line, type + ".MaxValue", module + "datetime.max");
        }
        line = ReplaceMember(line, "Now", module + "datetime.now()");
        line = ReplaceMember(line, "Today", module + "date.today()");
        foreach (string type in new[] { "System.DateTime", "DateTime" })
            ReplaceCalls(ref line, type, args => args.Length >= 3 ? module + "datetime(" + string.Join(", ", args) + ")" : args.Length == 0 ? module + "datetime.min" : null);
        foreach (var span in TimeSpans)
            ReplaceCalls(ref line, "TimeSpan." + span.Key, args => args.Length == 1 ? module + "timedelta(" + span.Value + "=" + args[0] + ")" : null);
        // A date's parts and additions: d.Year is d.year, d.AddDays(n) is d + timedelta(days=n).
        bool IsDate(string receiver) => receiver.Contains("datetime.") || Regex.IsMatch(VariableTypeOf(receiver), @"^(System\.)?(Date|DateTime)$");
        foreach (string part in new[] { "Year", "Month", "Day", "Hour", "Minute", "Second" })
            ReplaceMemberCalls(ref line, part, (receiver, args) => args == null && IsDate(receiver) ? receiver + "." + part.ToLowerInvariant() : null);
        foreach (var span in TimeSpans)
            ReplaceMemberCalls(ref line, "Add" + span.Key.Substring(4), (receiver, args) => args?.Length == 1 && IsDate(receiver) ? "(" + receiver + " + " + module + "timedelta(" + span.Value + "=" + args[0] + "))" : null);
    }

    /// <summary>
    /// Math.Abs, Max, Min and Round are Python built-ins; the other Math functions, PI and E are
    /// in the math module (which the main pass then imports). The numeric types' MinValue and
    /// MaxValue are their limits as literals.
    /// </summary>
    public static void ConvertMathFunctions(ref string line)
    {
        foreach (var limit in NumericLimits)
            foreach (string type in limit.Types.Split(' '))
            {
                line = ReplaceMember(line, type + ".MinValue", limit.Min);
                line = ReplaceMember(line, type + ".MaxValue", limit.Max);
            }
        foreach (string prefix in new[] { "System.Math.", "Math." })
        {
            foreach (string name in MathToBuiltIn)
                ReplaceCalls(ref line, prefix + name, args => name.ToLowerInvariant() + "(" + string.Join(", ", args) + ")");
            foreach (string name in MathToModule)
                ReplaceCalls(ref line, prefix + name, args => "math." + name.ToLowerInvariant() + "(" + string.Join(", ", args) + ")");
            ReplaceCalls(ref line, prefix + "Ceiling", args => "math.ceil(" + string.Join(", ", args) + ")");
            ReplaceCalls(ref line, prefix + "Truncate", args => "math.trunc(" + string.Join(", ", args) + ")");
            ReplaceCalls(ref line, prefix + "Sign", args => args.Length == 1 ? "((" + args[0] + " > 0) - (" + args[0] + " < 0))" : null);
            line = ReplaceMember(line, prefix + "PI", "math.pi");
            line = ReplaceMember(line, prefix + "E", "math.e");
        }
    }

    /// <summary>
    /// NameOf(a.b) is the literal "b".
    /// </summary>
    public static void ConvertNameOf(ref string line) => ReplaceCalls(ref line, "NameOf", args => args.Length == 1 ? "\"" + Regex.Match(args[0], @"(\w+)\W*$").Groups[1].Value + "\"" : null);

    /// <summary>
    /// Collections made with New become Python literals or calls (List → [] or list(x), Dictionary
    /// → {}, HashSet → set()), a type argument list "(Of T)" or "<T>" is dropped, a New without an
    /// argument list gets "()" and a .NET exception its Python counterpart (New FormatException(m) →
    /// ValueError(m)). The remaining "new " is removed by the caller.
    /// </summary>
    public static void ConvertNewExpressions(ref string line)
    {
        for (int position = -1; (position = StringHelper.IndexOfWord(line, "new", position + 1, false)) > -1;)
        {
            int start = position + 3;
            while (start < line.Length && line[start] == ' ')
                start++;
            Match type = Regex.Match(line.Substring(start), @"^[\w.]+");
            if (!type.Success)
                continue;
            int end = start + type.Length;
            int open = SkipSpaces(line, end);
            bool angle = open == end && open < line.Length && line[open] == '<';
            if (angle || (open < line.Length && line[open] == '(' && LineAnalyzer.StartsWithWord(line.Substring(open + 1).TrimStart(), "Of")))
            {
                int close = angle ? Helpers.findClosingAngleBracket(line, open) : BracketHelper.FindClosingBracket(line, open);
                if (close < 0)
                    continue;
                line = line.Remove(end, close + 1 - end);
                open = SkipSpaces(line, end);
            }
            string[] args = null;
            int after = end;
            if (open < line.Length && line[open] == '(')
            {
                int close = BracketHelper.FindClosingBracket(line, open);
                if (close < 0)
                    continue;
                args = Arguments(line.Substring(open + 1, close - open - 1));
                after = close + 1;
            }
            string name = type.Value.Substring(type.Value.LastIndexOf('.') + 1);
            string literal = CollectionLiteral(name, args);
            int next = SkipSpaces(line, after);
            if (literal != null)
                line = line.Substring(0, position) + literal + line.Substring(after);
            else
            {
                if (args == null && name != "With" && (next >= line.Length || line[next] != '{'))
                    line = line.Insert(end, "()");
                if (name.EndsWith("Exception") && TypeNames.TryGetValue(name, out string error))
                    line = line.Remove(start, end - start).Insert(start, error);
            }
        }
    }

    /// <summary>
    /// Rnd() and Randomize in the random module; a Random object's Next and NextDouble become
    /// randrange and random.
    /// </summary>
    public static void ConvertRandom(ref string line)
    {
        string module = ImportMarkers.Qualify("random");
        ReplaceCalls(ref line, "Rnd", args => module + "random()");
        line = ReplaceMember(line, "Rnd", module + "random()");
        ReplaceCalls(ref line, "Randomize", args => module + "seed(" + string.Join(", ", args) + ")");
        if (Regex.IsMatch(line.Trim(), "^Randomize$", RegexOptions.IgnoreCase))
            line = StringHelper.GetIndentation(line) + module + "seed()";
        foreach (string type in new[] { "System.Random", "Random" })
            ReplaceCalls(ref line, type, args => module + "Random(" + string.Join(", ", args) + ")");
        ReplaceMemberCalls(ref line, "NextDouble", (receiver, args) => args?.Length == 0 ? receiver + ".random()" : null);
        ReplaceMemberCalls(ref line, "Next", (receiver, args) => args != null && IsTypeOf(receiver, "Random") ? receiver + ".randrange(" + (args.Length == 0 ? "2147483647" : string.Join(", ", args)) + ")" : null);
    }

    /// <summary>
    /// A StringBuilder is a list of the parts appended to it: Append(x) is append(str(x)),
    /// AppendLine(x) appends x and a line break, ToString() joins the parts, Length is the length of
    /// that text and Clear() clears the list. A statement that chains Appends, sb.Append(a).Append(b),
    /// extends the list by their parts in order, since Python's append returns None.
    /// </summary>
    private static void ConvertStringBuilderMembers(ref string line)
    {
        if (AppendedParts(line.Trim(), out string builder) is List<string> parts && parts.Count > 1)
            line = StringHelper.GetIndentation(line) + builder + ".extend([" + string.Join(", ", parts) + "])";
        ReplaceMemberCalls(ref line, "AppendLine", (receiver, args) => IsTypeOf(receiver, "StringBuilder") && AppendedPart("AppendLine", args) is string part ? receiver + ".append(" + part + ")" : null);
        ReplaceMemberCalls(ref line, "Append", (receiver, args) => IsTypeOf(receiver, "StringBuilder") && AppendedPart("Append", args) is string part ? receiver + ".append(" + part + ")" : null);
        ReplaceMemberCalls(ref line, "ToString", (receiver, args) => IsTypeOf(receiver, "StringBuilder") && args?.Length == 0 ? "\"\".join(" + receiver + ")" : null);
        ReplaceMemberCalls(ref line, "Length", (receiver, args) => IsTypeOf(receiver, "StringBuilder") && args == null ? "len(\"\".join(" + receiver + "))" : null);
        ReplaceMemberCalls(ref line, "Clear", (receiver, args) => IsTypeOf(receiver, "StringBuilder") && args?.Length == 0 ? receiver + ".clear()" : null);
    }

    /// <summary>
    /// What Append(x) adds, str(x), and what AppendLine(x) adds, x and a line break; null for
    /// arguments that they do not take.
    /// </summary>
    private static string AppendedPart(string member, string[] args)
    {
        string Text(string value) => value.StartsWith("\"", StringComparison.Ordinal) ? value : "str(" + value + ")";
        if (member == "Append")
            return args?.Length == 1 ? Text(args[0]) : null;
        return args != null && args.Length <= 1 ? (args.Length == 0 ? "" : Text(args[0]) + " + ") + "\"\\n\"" : null;
    }

    /// <summary>
    /// The parts that a chain of Append and AppendLine calls on a StringBuilder adds, in order,
    /// with the StringBuilder; null for another expression.
    /// </summary>
    private static List<string> AppendedParts(string chain, out string builder)
    {
        builder = chain;
        if (IsTypeOf(chain, "StringBuilder"))
            return new List<string>();
        Match call = Regex.Match(chain, @"^(.+)\.(Append|AppendLine)\s*\((.*)\)$", RegexOptions.Singleline);
        if (!call.Success || ModelLexer.MatchOpen(chain, chain.Length - 1) != call.Groups[3].Index - 1)
            return null;
        List<string> parts = AppendedParts(call.Groups[1].Value, out builder);
        string part = AppendedPart(call.Groups[2].Value, Arguments(call.Groups[3].Value));
        parts?.Add(part);
        return part == null ? null : parts;
    }

    private static readonly Dictionary<string, string> CharMethods = new Dictionary<string, string>
    {
        { "IsLetter", "isalpha" }, { "IsLetterOrDigit", "isalnum" }, { "IsDigit", "isdigit" }, { "IsUpper", "isupper" }, { "IsLower", "islower" },
        { "IsWhiteSpace", "isspace" }, { "ToUpper", "upper" }, { "ToLower", "lower" }
    };

    /// <summary>
    /// String members: ToUpper gives upper, Trim strip, IndexOf find, Substring a slice, String.Join
    /// a join and String.IsNullOrWhiteSpace a not test (IsNullOrEmpty is StatementConverter's).
    /// Char's shared tests are methods of the character: Char.IsDigit(c) gives c.isdigit(), and
    /// IsLetter and IsLetterOrDigit, which Python's isalpha and isalnum do not match on every
    /// character, leave their note.
    /// </summary>
    public static void ConvertStringMethods(ref string line)
    {
        ConvertStringBuilderMembers(ref line);
        // An array's GetLowerBound has no Python counterpart.
        if (StringHelper.IndexOfOutsideStrings(line, ".GetLowerBound(", 0, false, false) > -1)
            ConversionNotes.Add(NoteType.NoEquivalentToGetLowerBound);
        foreach (var method in CharMethods)
        {
            ReplaceCalls(ref line, "Char." + method.Key, args =>
            {
                if (args.Length != 1)
                    return null;
                if (method.Key == "IsLetter")
                    ConversionNotes.Add(NoteType.DotNetIsLetterVsPythonIsAlpha);
                else if (method.Key == "IsLetterOrDigit")
                    ConversionNotes.Add(NoteType.DotNetIsLetterOrDigitVsPythonIsAlnum);
                return ExpressionHelpers.Operand(args[0]) + "." + method.Value + "()";
            }, false, true);
        }
        // A comparison's sign: String.Compare(a, b) and a.CompareTo(b) are (a > b) - (a < b).
        string Sign(string a, string b) => "((" + a + " > " + b + ") - (" + a + " < " + b + "))";
        foreach (string type in new[] { "System.String", "String" })
            ReplaceCalls(ref line, type + ".Compare", args => args.Length == 2 ? Sign(args[0], args[1]) : null, false, true);
        ReplaceMemberCalls(ref line, "CompareTo", (receiver, args) => args?.Length == 1 && CodeModel.Instance.Resolve(receiver, out _) == null ? Sign(receiver, args[0]) : null);
        // Split at several separators, or dropping empty parts, is a regular-expression split.
        ReplaceMemberCalls(ref line, "Split", (receiver, args) =>
        {
            string text = args == null ? "" : string.Join(",", args);
            List<string> separators = Regex.Matches(text, @"""([^""]*)""c?").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            bool dropEmpty = text.Contains("RemoveEmptyEntries");
            bool listed = args != null && args.Length > 0 && Regex.IsMatch(args[0].Trim(), @"^(\[|\{|New\s)", RegexOptions.IgnoreCase);
            if (separators.Count == 0 || (separators.Count == 1 && !text.Contains("StringSplitOptions") && !listed))
                return null;
            if (separators.Count == 1 && !dropEmpty)
                return receiver + ".split(\"" + separators[0] + "\")";
            string split = ImportMarkers.Require("re") + "split(\"" + string.Join("|", separators.Select(Regex.Escape)).Replace("\\", "\\\\") + "\", " + receiver + ")";
            return dropEmpty ? "[part for part in " + split + " if part]" : split;
        });
        foreach (var method in StringMethods)
            ReplaceMemberCalls(ref line, method.Key, (receiver, args) => args == null ? null : receiver + "." + method.Value + "(" + string.Join(", ", args) + ")");
        // Array's shared members work on their first argument: Array.IndexOf(a, x) is a.index(x).
        foreach (var member in new[] { ("IndexOf", "index"), ("Sort", "sort"), ("Reverse", "reverse") })
            ReplaceCalls(ref line, "Array." + member.Item1, args => args.Length >= 1 ? ExpressionHelpers.Operand(args[0]) + "." + member.Item2 + "(" + string.Join(", ", args.Skip(1)) + ")" : null, false, true);
        ReplaceMemberCalls(ref line, "IndexOf", (receiver, args) => args != null && !IsList(receiver) ? receiver + (IsArray(receiver) ? ".index(" : ".find(") + string.Join(", ", args) + ")" : null);
        ReplaceMemberCalls(ref line, "Substring", (receiver, args) =>
        {
            if (args == null || args.Length == 0 || args.Length > 2)
                return null;
            return receiver + "[" + args[0] + ":" + (args.Length == 2 ? Sum(args[0], args[1]) : "") + "]";
        });
        ReplaceMemberCalls(ref line, "ToCharArray", (receiver, args) => args?.Length == 0 ? "list(" + receiver + ")" : null);
        ReplaceMemberCalls(ref line, "Chars", (receiver, args) => args?.Length == 1 ? receiver + "[" + args[0] + "]" : null);
        foreach (string type in new[] { "System.String", "String", "string", "str" })
        {
            ReplaceCalls(ref line, type + ".IsNullOrWhiteSpace", args => args.Length == 1 ? "not (" + args[0] + " and " + args[0] + ".strip())" : null, true);
            ReplaceCalls(ref line, type + ".Join", args => args.Length == 2 ? args[0] + ".join(" + (HoldsNonText(args[1]) ? "map(str, " + args[1] + ")" : args[1]) + ")" : null);
            ReplaceCalls(ref line, type + ".Concat", args => args.Length > 0 ? string.Join(" + ", args) : null, true);
            line = ReplaceMember(line, type + ".Empty", "\"\"");
        }
    }

    /// <summary>
    /// The types of an Inherits or Implements list as Python names: Object becomes object,
    /// Exception types their Python counterparts, collections list, dict and set.
    /// </summary>
    public static void ConvertTypeNames(ref string typeList)
    {
        string[] types = StringHelper.SplitOutsideBrackets(typeList, ',', false);
        for (int index = 0; index < types.Length; index++)
        {
            string type = Regex.Replace(types[index].Trim(), @"^(Global\.)?(System\.(Collections\.(Generic\.)?|IO\.)?)?", "");
            types[index] = TypeNames.TryGetValue(type, out string python) ? python : types[index].Trim();
        }
        typeList = string.Join(", ", types);
    }

    /// <summary>
    /// The .NET exception type of an except clause as its Python counterpart ("except
    /// FormatException as ex:" → "except ValueError as ex:"); other types stay.
    /// </summary>
    public static void ConvertExceptType(ref string line) => line = Regex.Replace(line, @"^(\s*except\s+)(?:System\.(?:IO\.|Collections\.Generic\.)?)?(\w+Exception)\b", m => TypeNames.TryGetValue(m.Groups[2].Value, out string error) ? m.Groups[1].Value + error : m.Value);

    /// <summary>
    /// GetType(T) is the type T itself, x.GetType() is type(x) (its Name is __name__), and the type
    /// an isinstance test names takes its Python name.
    /// </summary>
    public static void ConvertTypeOf(ref string line)
    {
        ReplaceCalls(ref line, "GetType", args =>
        {
            if (args.Length != 1)
                return null;
            string type = args[0];
            ConvertTypeNames(ref type);
            return type;
        });
        ReplaceMemberCalls(ref line, "GetType", (receiver, args) => args?.Length == 0 ? "type(" + receiver + ")" : null);
        line = Regex.Replace(line, @"(?<![\w.])(type\([^()]*\))\.Name\b", "$1.__name__");
        // "TypeOf x Is String" became "isinstance(x, String)"; the type takes its Python name.
        for (int index = line.LastIndexOf("isinstance("); index > -1; index = index > 0 ? line.LastIndexOf("isinstance(", index - 1) : -1)
        {
            int open = index + "isinstance".Length, close = BracketHelper.FindClosingBracket(line, open);
            string[] args = close > open ? Arguments(line.Substring(open + 1, close - open - 1)) : new string[0];
            if (args.Length != 2)
                continue;
            string type = args[1];
            ConvertTypeNames(ref type);
            line = line.Substring(0, open + 1) + args[0] + ", " + type + line.Substring(close);
        }
    }

    /// <summary>
    /// Replaces each call of the function (a name that is not a member, so not after a '.') with
    /// what build gives for its arguments; null leaves the call. Inner calls are replaced first,
    /// and a replacement that is an operator expression is parenthesized unless the call stands
    /// alone (grouped).
    /// </summary>
    internal static void ReplaceCalls(ref string line, string name, Func<string[], string> build, bool grouped = false, bool matchCase = false)
    {
        List<int> found = new List<int>();
        for (int index = -1; (index = StringHelper.IndexOfOutsideStrings(line, name, index + 1, !matchCase, true)) > -1;)
        {
            if (index == 0 || !(StringSearch.IsWordChar(line[index - 1]) || line[index - 1] == '.'))
                found.Add(index);
        }
        for (int k = found.Count - 1; k >= 0; k--)
        {
            int start = found[k], open = SkipSpaces(line, start + name.Length);
            if (open >= line.Length || line[open] != '(')
                continue;
            int close = BracketHelper.FindClosingBracket(line, open);
            if (close < 0)
                continue;
            string replacement = build(Arguments(line.Substring(open + 1, close - open - 1)));
            if (replacement != null)
                line = line.Substring(0, start) + (grouped ? Group(replacement, line, start, close + 1) : replacement) + line.Substring(close + 1);
        }
    }

    /// <summary>
    /// Replaces each use of the member (".Member" after an operand) with what build gives for the
    /// operand and the arguments, which are null when the member has no argument list.
    /// </summary>
    internal static void ReplaceMemberCalls(ref string line, string member, Func<string, string[], string> build, bool grouped = false)
    {
        List<int> found = new List<int>();
        for (int index = -1; (index = StringHelper.IndexOfOutsideStrings(line, "." + member, index + 1, false, true)) > -1;)
            found.Add(index);
        for (int k = found.Count - 1; k >= 0; k--)
        {
            int dot = found[k];
            string receiver = StringHelper_Object.PrecedesOperator(line, dot, OperatorLevel.None);
            int start = dot - receiver.Length, end = dot + 1 + member.Length, open = SkipSpaces(line, end);
            if (receiver.Length == 0 || string.CompareOrdinal(line, start, receiver, 0, receiver.Length) != 0)
                continue;
            if (member != "GetType" && Regex.IsMatch(receiver, "^(this|self|base|super\\(\\)|Me|MyBase|MyClass)$"))
                continue;
            string[] args = null;
            if (open < line.Length && line[open] == '(')
            {
                int close = BracketHelper.FindClosingBracket(line, open);
                if (close < 0)
                    continue;
                args = Arguments(line.Substring(open + 1, close - open - 1));
                end = close + 1;
            }
            string replacement = build(receiver, args);
            if (replacement != null)
                line = line.Substring(0, start) + (grouped ? Group(replacement, line, start, end) : replacement) + line.Substring(end);
        }
    }

    /// <summary>
    /// The type of the variable or field an operand names, as the declarations give it (the element
    /// type for an array); "" otherwise.
    /// </summary>
    internal static string VariableTypeOf(string operand) => Declared(operand).Type;

    /// <summary>
    /// A bare name is looked up as a local, parameter or field of the type; a qualified one
    /// ("this.__items", "Me.items", "Zoo.__animals") as the member of the type its qualifier
    /// resolves to.
    /// </summary>
    private static (string Type, bool IsArray) Declared(string operand)
    {
        operand = operand.Trim();
        if (Regex.IsMatch(operand, @"^\w+$") && VariableTracker.Current.FindDeclared(operand) is VariableInfo variable)
            return (variable.TypeName ?? "", variable.ArrayBrackets?.Length > 0);
        MemberSymbol member = Regex.IsMatch(operand, @"^\w+(\.\w+)*$") ? CodeModel.Instance.FindValue(operand.IndexOf('.') < 0 ? "this." + operand : operand) : null;
        // A property with parameters is read through its getter call, not as a value.
        return member != null && !(member.Kind == MemberSymbol.MemberKind.Property && member.Parameters.Count > 0) ? (member.TypeName ?? "", member.IsArray) : ("", false);
    }

    private static bool IsArray(string operand) => Declared(operand).IsArray;

    internal static bool IsDictionary(string operand) => VariableTypeOf(operand) is string type && type.Length > 0 && CollectionTypes.IsDictionaryType(type);

    internal static bool IsList(string operand) => VariableTypeOf(operand) is string type && type.Length > 0 && CollectionTypes.IsListType(type);

    internal static string[] Arguments(string contents) => contents.Trim().Length == 0 ? new string[0] : StringHelper.SplitOutsideBrackets(contents, ',', false).Select(a => a.Trim()).ToArray();

    internal static int SkipSpaces(string text, int index)
    {
        while (index < text.Length && text[index] == ' ')
            index++;
        return index;
    }

    /// <summary>
    /// Parenthesizes an operator expression that replaces text[start..end) unless it stands where
    /// the expression is bounded anyway: after "=", "(", "," or a keyword such as if and before
    /// the end, ")", ",", ":" or and/or.
    /// </summary>
    internal static string Group(string expression, string line, int start, int end)
    {
        char before = start > 0 ? StringHelper.PreviousNonSpaceChar(line, start - 1) : '\0';
        char after = StringHelper.NextNonSpaceChar(line, end);
        string wordBefore = start > 0 ? WordHelper.GetWordBefore(line, start - 1) : "";
        string wordAfter = WordHelper.GetWordAt(line, end);
        bool openBefore = before == '\0' || "=(,[:".IndexOf(before) > -1 || (wordBefore.Length > 0 && LooseWords.Contains(wordBefore) && line.Substring(0, start).TrimEnd().EndsWith(wordBefore, StringComparison.Ordinal));
        bool openAfter = after == '\0' || "),]:".IndexOf(after) > -1 || wordAfter == "and" || wordAfter == "or" || wordAfter == "if" || wordAfter == "else";
        return openBefore && openAfter ? expression : "(" + expression + ")";
    }

    /// <summary>
    /// Replaces the member (or bare name) where it is not followed by an argument list, a further
    /// name character or a member access of its own.
    /// </summary>
    internal static string ReplaceMember(string line, string name, string replacement)
    {
        for (int index = -1; (index = StringHelper.IndexOfOutsideStrings(line, name, index + 1, false, true)) > -1;)
        {
            int end = index + name.Length;
            if (index > 0 && (StringSearch.IsWordChar(line[index - 1]) || line[index - 1] == '.') || SkipSpaces(line, end) < line.Length && line[SkipSpaces(line, end)] == '(')
                continue;
            line = line.Substring(0, index) + replacement + line.Substring(end);
            index += replacement.Length - 1;
        }
        return line;
    }

    /// <summary>
    /// A collection or a string, or an operand whose type is not known.
    /// </summary>
    /// <summary>
    /// An array or collection whose elements are declared as numbers, Booleans or dates, which
    /// String.Join writes as text.
    /// </summary>
    private static bool HoldsNonText(string operand)
    {
        string type = CodeModel.Instance.TypeNameOf(operand.Trim());
        return CodeBlocks.IsNonTextType(TypeHelper.GetIntrinsicType(IsArray(operand) ? type : CodeBlocks.ElementTypeName(type)));
    }

    internal static bool MayBeCollection(string operand)
    {
        string type = VariableTypeOf(operand);
        // A type of the code ("TodoList") has its own members, unless it derives from a collection.
        if ((type.Length == 0 ? CodeModel.Instance.Resolve(operand, out _) : CodeModel.Instance.FindType(type)) is TypeSymbol own && !own.BaseTypes.Any(b => CollectionTypes.IsListType(b) || CollectionTypes.IsDictionaryType(b)))
            return false;
        return type.Length == 0 || IsArray(operand) || IsString(operand) || CollectionTypes.IsListType(type) || CollectionTypes.IsDictionaryType(type) || Regex.IsMatch(type, @"(Set|Collection|Queue|Stack|List|Array)$", RegexOptions.IgnoreCase);
    }

    private static bool IsTypeOf(string operand, string typeName) => CodeModel.BaseTypeName(VariableTypeOf(operand)).EndsWith(typeName, StringComparison.OrdinalIgnoreCase);

    private static bool IsString(string operand) => operand.StartsWith("\"", StringComparison.Ordinal) || !IsArray(operand) && Regex.IsMatch(VariableTypeOf(operand), "^(System\\.)?(String|str)$", RegexOptions.IgnoreCase);

    /// <summary>
    /// True when the statement is only the call "receiver.Member(...)".
    /// </summary>
    private static bool IsWholeStatement(string statement, string receiver, string member) => Regex.IsMatch(statement.Trim(), "^" + Regex.Escape(receiver) + @"\." + member + @"\s*\(.*\)$");

    /// <summary>
    /// "name(k)" becomes "name[k]" where name is a List, Dictionary or String variable or field,
    /// bare or qualified (its default member, Item or Chars).
    /// </summary>
    private static void ConvertCollectionIndexes(ref string line)
    {
        foreach (Match use in Regex.Matches(line, @"(?<![\w.])((?:\w+\.)*\w+)\s*\(").Cast<Match>().Reverse())
        {
            string name = use.Groups[1].Value;
            if (StringHelper.IndexOfOutsideStrings(line, name, use.Index, false, true) != use.Index || !IsDictionary(name) && !IsList(name) && !IsString(name))
                continue;
            int open = use.Index + use.Length - 1, close = BracketHelper.FindClosingBracket(line, open);
            if (close > open + 1)
                line = line.Substring(0, open) + "[" + line.Substring(open + 1, close - open - 1) + "]" + line.Substring(close + 1);
        }
    }

    private static string PythonNumberType(string type)
    {
        if (Regex.IsMatch(type, "^(U?Int(16|32|64|eger)?|U?Long|U?Short|S?Byte|int|long|short|byte)$", RegexOptions.IgnoreCase))
            return "int";
        if (Regex.IsMatch(type, "^(Double|Single|Decimal|float|double|decimal)$", RegexOptions.IgnoreCase))
            return "float";
        if (type.Equals("String", StringComparison.OrdinalIgnoreCase))
            return "str";
        return type.Equals("Boolean", StringComparison.OrdinalIgnoreCase) ? "bool" : null;
    }

    /// <summary>
    /// The Python form of a new collection, or null for other types.
    /// </summary>
    private static string CollectionLiteral(string name, string[] args)
    {
        // A StringBuilder is the list of its parts (ConvertStringBuilderMembers).
        if (name == "StringBuilder")
            return args == null || args.Length == 0 || Numbers.IsNumeric(args[0]) ? "[]" : "[" + args[0] + "]";
        string python;
        if (!TypeNames.TryGetValue(name, out python) || !(python == "list" || python == "dict" || python == "set") && !name.Equals("Stack", StringComparison.OrdinalIgnoreCase) && !name.Equals("Collection", StringComparison.Ordinal))
            return null;
        python = python == "list" || python == "dict" || python == "set" ? python : "list";
        bool empty = args == null || args.Length == 0 || args.Length == 1 && Numbers.IsNumeric(args[0]);
        if (!empty)
            return python + "(" + args[0] + ")";
        return python == "list" ? "[]" : python == "dict" ? "{}" : "set()";
    }

    /// <summary>
    /// "a + b" for a slice end, worked out when both are integer literals.
    /// </summary>
    internal static string Sum(string first, string second) => int.TryParse(first, out int a) && int.TryParse(second, out int b) ? (a + b).ToString() : first + " + " + second;
}

/// <summary>
/// VB's conversion functions without a Python built-in of the same kind: Val and Str, Hex and
/// Oct, Int (floor) and FormatNumber.
/// </summary>
internal static class ConversionFunctions
{
    public static void Convert(ref string line)
    {
        ExpressionConverter.ReplaceCalls(ref line, "Val", args => args.Length == 1 ? "float(" + args[0] + ")" : null, false, true);
        ExpressionConverter.ReplaceCalls(ref line, "Str", args => args.Length == 1 ? "str(" + args[0] + ")" : null, false, true);
        ExpressionConverter.ReplaceCalls(ref line, "Hex", args => args.Length == 1 ? "format(" + args[0] + ", \"X\")" : null, false, true);
        ExpressionConverter.ReplaceCalls(ref line, "Oct", args => args.Length == 1 ? "format(" + args[0] + ", \"o\")" : null, false, true);
        ExpressionConverter.ReplaceCalls(ref line, "Int", args => args.Length == 1 ? ImportMarkers.Require("math") + "floor(" + args[0] + ")" : null, false, true);
        // FormatNumber(x[, digits]) groups thousands and rounds to the digits (2 by default).
        ExpressionConverter.ReplaceCalls(ref line, "FormatNumber", args => args.Length == 1 || args.Length == 2 && Regex.IsMatch(args[1], @"^\d+$") ? "format(" + args[0] + ", \",." + (args.Length == 2 ? args[1] : "2") + "f\")" : null, false, true);
    }
}

/// <summary>
/// Property reads with a Python form of their own, and the class members that have to wait for
/// the end of their class.
/// </summary>
internal static class MemberConverter
{
    private static readonly List<string> pending = new List<string>();

    /// <summary>
    /// Count and Length give len(x), and a test for no elements ("x.Count == 0") gives "not x".
    /// Keys and Values give keys() and values(), an exception's Message str(e); a loop over a
    /// dictionary goes over items(), whose pairs give Key [0] and Value [1]. In a class-level
    /// declaration, a value that creates the class being declared cannot run inside the class
    /// body; the declaration keeps None and the assignment waits for the end of the class
    /// (AddPendingClassMembers).
    /// </summary>
    public static void ConvertPropertyAccess(ref string line, bool isDeclaration)
    {
        foreach (string member in new[] { "Count", "Length" })
            ExpressionConverter.ReplaceMemberCalls(ref line, member, (receiver, args) => (args == null || args.Length == 0) && ExpressionConverter.MayBeCollection(receiver) ? "len(" + receiver + ")" : null);
        string statement = line;
        line = Regex.Replace(line, @"len\((?<x>[^()]*(\([^()]*\))?[^()]*)\)\s*==\s*0(?![\w.])", m => ExpressionConverter.Group("x", statement, m.Index, m.Index + m.Length) == "x" ? "not " + m.Groups["x"].Value : m.Value);
        ExpressionConverter.ReplaceMemberCalls(ref line, "Keys", (receiver, args) => args == null ? receiver + ".keys()" : null);
        ExpressionConverter.ReplaceMemberCalls(ref line, "Values", (receiver, args) => args == null ? receiver + ".values()" : null);
        foreach (string member in new[] { "Key", "Value" })
            ExpressionConverter.ReplaceMemberCalls(ref line, member, (receiver, args) => args == null && ExpressionConverter.VariableTypeOf(receiver).EndsWith("KeyValuePair") ? receiver + (member == "Key" ? "[0]" : "[1]") : null);
        Match loop = Regex.Match(line, @"^\s*(for|For Each)\s+\w+(\s+As\s+[\w.]+)?\s+in\s+(?<d>[\w.]+):?$", RegexOptions.IgnoreCase);
        if (loop.Success && ExpressionConverter.IsDictionary(loop.Groups["d"].Value))
            line = line.Insert(loop.Groups["d"].Index + loop.Groups["d"].Length, ".items()");
        ExpressionConverter.ReplaceMemberCalls(ref line, "Message", (receiver, args) => args == null && ExpressionConverter.VariableTypeOf(receiver).EndsWith("Exception") ? "str(" + receiver + ")" : null);
        string typeName = TypeContext.Instance.GetCurrentTypeName();
        if (!isDeclaration || typeName.Length == 0)
            return;
        Match selfCreation = Regex.Match(line, @"^(\s*)(\w+)\s*=\s*(.*(?<![\w.])" + Regex.Escape(typeName) + @"\s*\(.*)$");
        if (selfCreation.Success)
        {
            pending.Add(TypeContext.Instance.MemberQualifier + "." + selfCreation.Groups[2].Value + " = " + selfCreation.Groups[3].Value);
            line = selfCreation.Groups[1].Value + selfCreation.Groups[2].Value + " = None";
        }
    }

    /// <summary>
    /// Writes the members that waited for the end of the class, at the class's own indentation.
    /// </summary>
    public static void AddPendingClassMembers(StringBuilder output, string indentation)
    {
        foreach (string member in pending)
            output.Append("\r\n" + indentation + member);
        pending.Clear();
    }

    public static void Reset() => pending.Clear();
}

/// <summary>
/// Indexers written as calls of the type's get and set methods.
/// </summary>
internal static class IndexerConverter
{
    /// <summary>
    /// From position, "[args]" becomes ".get(args)"; when it is assigned to ("[args] = value"),
    /// the whole assignment becomes ".set(args, value)". argumentCount is the number of index
    /// arguments; with none, only the value is passed.
    /// </summary>
    public static void ConvertIndexerCall(ref string line, int position, int argumentCount, string getName, string setName)
    {
        int open = line.IndexOf('[', Math.Max(position, 0));
        int close = open < 0 ? -1 : BracketHelper.FindClosingBracket(line, open);
        if (close < 0)
            return;
        string arguments = argumentCount == 0 ? "" : line.Substring(open + 1, close - open - 1).Trim();
        Match assignment = Regex.Match(line.Substring(close + 1), @"^\s*=(?!=)\s*(.*)$");
        if (assignment.Success)
            line = line.Substring(0, open) + "." + setName + "(" + (arguments.Length > 0 ? arguments + ", " : "") + assignment.Groups[1].Value.Trim() + ")";
        else
            line = line.Substring(0, open) + "." + getName + "(" + arguments + ")" + line.Substring(close + 1);
    }
}

/// <summary>
/// Dictionary and collection access written through the Item member.
/// </summary>
internal static class DictionaryConverter
{
    /// <summary>
    /// "d.Item(k)" is "d[k]" (a dictionary's "d!k" was made "d[\"k\"]" by the cleanup pass).
    /// </summary>
    public static void ConvertAccess(ref string line) => ExpressionConverter.ReplaceMemberCalls(ref line, "Item", (receiver, args) => args?.Length > 0 ? receiver + "[" + string.Join(", ", args) + "]" : null);
}

/// <summary>
/// Shared members reached through the instance. In Python an assignment through self creates an
/// instance attribute, so shared members are reached through their type.
/// </summary>
internal static class SharedMemberAccess
{
    private static readonly Dictionary<string, HashSet<string>> sharedMembers = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Records a shared member (or constant) of the type; LineAnalyzer meets their declarations.
    /// </summary>
    public static void Register(string typeName, string memberName)
    {
        if (memberName.Length == 0)
            return;
        if (!sharedMembers.TryGetValue(typeName, out HashSet<string> names))
            sharedMembers[typeName] = names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        names.Add(memberName);
    }

    public static void Reset() => sharedMembers.Clear();

    /// <summary>
    /// "this.X" (or "self.X") where X is a shared member of the current type, by its VB or its
    /// Python name, becomes "qualifier.X".
    /// </summary>
    public static void Qualify(ref string line, string qualifier)
    {
        if (!sharedMembers.TryGetValue(TypeContext.Instance.GetCurrentTypeName(), out HashSet<string> names))
            return;
        foreach (string prefix in new[] { "this.", "self.", "Me." })
        {
            for (int index = -1; (index = StringHelper.IndexOfOutsideStrings(line, prefix, index + 1, false, false)) > -1;)
            {
                if (index > 0 && (StringSearch.IsWordChar(line[index - 1]) || line[index - 1] == '.'))
                    continue;
                Match member = Regex.Match(line.Substring(index + prefix.Length), @"^\w+");
                if (member.Success && (names.Contains(member.Value) || names.Contains(CodeModel.Instance.FindValue("this." + member.Value)?.Name ?? "")))
                    line = line.Substring(0, index) + qualifier + "." + line.Substring(index + prefix.Length);
            }
        }
    }
}
