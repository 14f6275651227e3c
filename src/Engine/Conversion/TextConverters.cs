using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Names that Python reserves. The cleanup pass marks a bracketed VB name that is a keyword with
/// '@' ("[Class]" gives "@Class"); EscapeReservedWords marks the Python keywords VB allows as plain
/// names the same way, and ConvertIdentifiers writes each marked name in its Python form.
/// </summary>
internal static class NameConverter
{
    private static readonly HashSet<string> PythonKeywords = new HashSet<string>
    {
        "False", "None", "True", "and", "as", "assert", "async", "await", "break", "class", "continue", "def", "del", "elif", "else",
        "except", "finally", "for", "from", "global", "if", "import", "in", "is", "lambda", "nonlocal", "not", "or", "pass", "raise",
        "return", "try", "while", "with", "yield"
    };

    /// <summary>
    /// The Python keywords that are not VB keywords, so VB code may use them as names.
    /// </summary>
    private static readonly string[] PythonOnlyKeywords = { "assert", "break", "def", "del", "elif", "except", "import", "lambda", "nonlocal", "pass", "raise" };

    private static readonly Regex Decorator = new Regex(@"^\s*@(staticmethod|classmethod|property|abstractmethod|abc\.abstractmethod|\w+\.(setter|getter|deleter))\s*$");

    /// <summary>
    /// Marks a name that is a Python keyword with '@'. A line that is only the pass statement an
    /// earlier step inserted is left alone.
    /// </summary>
    public static void EscapeReservedWords(ref string line)
    {
        if (Regex.IsMatch(line, @"^\W*pass\s*$"))
            return;
        foreach (string word in PythonOnlyKeywords)
        {
            for (int index = -1; (index = StringHelper.IndexOfOutsideStrings(line, word, index + 1, false, true)) > -1;)
            {
                if (index == 0 || !(StringSearch.IsWordChar(line[index - 1]) || line[index - 1] == '@'))
                    line = line.Insert(index++, "@");
            }
        }
    }

    /// <summary>
    /// Writes each name marked with '@' in its Python form: a Python keyword gets a trailing
    /// underscore ("@pass" gives "pass_"), any other name loses the mark. Decorator lines and the
    /// text after a '#' comment are left as they are. A declaration's names are written the same
    /// way as the names that use them, so isDeclaration changes nothing.
    /// </summary>
    public static void ConvertIdentifiers(ref string line, bool isDeclaration)
    {
        if (line.IndexOf('@') < 0 || Decorator.IsMatch(line))
            return;
        for (int index = 0; index < line.Length && line[index] != '#'; index++)
        {
            if (line[index] == '"')
            {
                index = LineHelper.LiteralEnd(line, index);
                if (index < 0)
                    return;
                continue;
            }
            Match name = line[index] == '@' ? Regex.Match(line.Substring(index + 1), @"^[A-Za-z_]\w*") : Match.Empty;
            if (!name.Success || index > 0 && StringSearch.IsWordChar(line[index - 1]))
                continue;
            string python = PythonKeywords.Contains(name.Value) ? name.Value + "_" : name.Value;
            line = line.Substring(0, index) + python + line.Substring(index + 1 + name.Length);
            index += python.Length - 1;
        }
    }
}

/// <summary>
/// String literals, interpolated strings and format strings in Python form.
/// </summary>
internal static class StringConverter
{
    private static readonly Regex FormatItem = new Regex(@"\{(\d+)\s*(,\s*(-?\d+))?\s*(:([^}]*))?\}");

    /// <summary>
    /// The literal form every line needs: VB's typographic quotes, which it reads as '"', are
    /// written '"', and a doubled quote inside a literal is escaped (StatementConverter's step,
    /// which leaves already escaped quotes alone).
    /// </summary>
    public static void ConvertStringLiterals(ref string line)
    {
        if (line.IndexOf('\u201C') > -1 || line.IndexOf('\u201D') > -1)
            line = line.Replace('\u201C', '"').Replace('\u201D', '"');
        StatementConverter.ConvertStringLiterals(ref line);
    }

    /// <summary>
    /// $"..." becomes an f-string. In each hole an alignment ",n" and a .NET format become a
    /// Python format spec. Each hole's expression, with the backslashes that the cleanup pass
    /// doubled inside the literal single again, is left outside the literal in brackets between
    /// the hole markers, so the line's steps convert it as code; CloseHoles puts it back once the
    /// final pass is done.
    /// </summary>
    public static void ConvertInterpolatedStrings(ref string line)
    {
        for (int start = -1; (start = StringHelper.IndexOfOutsideStrings(line, "$\"", start + 1, false, false)) > -1;)
        {
            StringBuilder result = new StringBuilder("f\"");
            int index = start + 2;
            for (; index < line.Length; index++)
            {
                char c = line[index];
                if (c == '\\' && index + 1 < line.Length)
                    result.Append(c).Append(line[++index]);
                else if (c == '"' && index + 1 < line.Length && line[index + 1] == '"')
                {
                    result.Append("\\\"");
                    index++;
                }
                else if (c == '"')
                    break;
                else if (c == '{' && index + 1 < line.Length && line[index + 1] == '{')
                    result.Append(line[index++]).Append('{');
                else if (c == '{')
                {
                    int close = HoleEnd(line, index);
                    result.Append(ConvertHole(line.Substring(index + 1, close - index - 1)));
                    index = close;
                }
                else
                    result.Append(c);
            }
            line = line.Substring(0, start) + result.Append('"') + (index + 1 < line.Length ? line.Substring(index + 1) : "");
        }
    }

    /// <summary>
    /// String.Format("text {0}", a) becomes "text {0}".format(a), with each format item's .NET
    /// format written as a Python format spec. A print with more than one positional argument
    /// comes from Console.Write(Line)(format, args), so it prints the formatted text.
    /// </summary>
    public static void ConvertFormatStrings(ref string line)
    {
        foreach (string type in new[] { "System.String", "String", "string", "str" })
            ExpressionConverter.ReplaceCalls(ref line, type + ".Format", args => args.Length == 0 ? null : Format(args), false, true);
        ExpressionConverter.ReplaceCalls(ref line, "print", args =>
        {
            int positional = args.TakeWhile(a => !Regex.IsMatch(a, @"^\w+\s*=(?!=)")).Count();
            return positional < 2 ? null : "print(" + string.Join(", ", new[] { Format(args.Take(positional).ToArray()) }.Concat(args.Skip(positional))) + ")";
        }, false, true);
    }

    private static string Format(string[] args) => (StringSearch.IsMatchAt(args[0], 0, "\"", false, false, false) ? FormatItem.Replace(args[0], m => "{" + m.Groups[1].Value + Spec(m.Groups[3].Value, m.Groups[5].Value) + "}") : args[0]) + ".format(" + string.Join(", ", args.Skip(1)) + ")";

    /// <summary>
    /// The Python format spec for a .NET standard format such as "N2" ("," grouping and two
    /// decimals), "F2", "D3", "X", "P1" or "E2"; null for a custom format.
    /// </summary>
    internal static string PythonFormatSpec(string format)
    {
        Match match = Regex.Match(format.Trim(), @"^([NnFfDdXxPpEeCcGg])(\d*)$");
        if (!match.Success)
            return null;
        string digits = match.Groups[2].Value;
        switch (char.ToUpperInvariant(match.Groups[1].Value[0]))
        {
            case 'N':
            case 'C':
                return ",." + (digits.Length > 0 ? digits : "2") + "f";
            case 'F':
                return "." + (digits.Length > 0 ? digits : "2") + "f";
            case 'D':
                return digits.Length > 0 ? "0" + digits + "d" : "d";
            case 'X':
                return (digits.Length > 0 ? "0" + digits : "") + match.Groups[1].Value;
            case 'P':
                return "." + (digits.Length > 0 ? digits : "2") + "%";
            case 'E':
                return "." + (digits.Length > 0 ? digits : "6") + match.Groups[1].Value;
            default:
                return digits.Length > 0 ? "." + digits + "g" : "";
        }
    }

    /// <summary>
    /// ":spec" for an alignment ("5" right, "-5" left) and a .NET format; "" when there is neither.
    /// </summary>
    private static string Spec(string alignment, string format)
    {
        string align = alignment.Length == 0 ? "" : alignment.StartsWith("-", StringComparison.Ordinal) ? "<" + alignment.Substring(1) : ">" + alignment;
        string spec = format.Length == 0 ? "" : PythonFormatSpec(format) ?? format;
        // A custom format ("0.00", "#,##0") is left as it is, with a note.
        if (format.Length > 0 && PythonFormatSpec(format) == null)
            ConversionNotes.Add(NoteType.FormatSpecifierIsNotConverted);
        return align.Length + spec.Length == 0 ? "" : ":" + align + spec;
    }

    private const char OpenHole = '\u0002', ClosedHole = '\u0003';

    private static string ConvertHole(string hole)
    {
        Match parts = Regex.Match(hole, @"^(?<expr>.*?)(,\s*(?<align>-?\d+))?(:(?<format>[^:""]*))?$", RegexOptions.Singleline);
        return "{\"" + OpenHole + "(" + parts.Groups["expr"].Value.Trim().Replace("\\\\", "\\") + ")" + ClosedHole + "\"" + Spec(parts.Groups["align"].Value, parts.Groups["format"].Value) + "}";
    }

    /// <summary>
    /// Puts each converted hole expression back inside its f-string, with its quotes made single
    /// quotes, which an f-string needs.
    /// </summary>
    public static string CloseHoles(string code) => code.IndexOf(OpenHole) < 0 ? code : Regex.Replace(code, "\"" + OpenHole + "\\((.*?)\\)" + ClosedHole + "\"", m => m.Groups[1].Value.Replace('"', '\''));

    /// <summary>
    /// The '}' that closes the hole opened at open; literals and brackets inside it are passed
    /// over.
    /// </summary>
    private static int HoleEnd(string line, int open)
    {
        int depth = 0;
        for (int index = open + 1; index < line.Length; index++)
        {
            char c = line[index];
            if (c == '"')
                index = Math.Max(index, line.IndexOf('"', index + 1));
            else if (c == '(' || c == '[' || c == '{')
                depth++;
            else if ((c == ')' || c == ']' || c == '}') && depth > 0)
                depth--;
            else if (c == '}')
                return index;
            if (index < 0)
                break;
        }
        return line.Length - 1;
    }
}

/// <summary>
/// Comment lines of the final pass.
/// </summary>
internal static class CommentConverter
{
    /// <summary>
    /// A documentation comment ("'''", which the cleanup pass left as the doc comment marker) is
    /// written as an ordinary comment. A comment line takes no inline comment of its own; one that
    /// is passed becomes part of its text.
    /// </summary>
    public static void ConvertCommentLine(ref string line, ref string inlineComment)
    {
        string indentation = StringHelper.GetIndentation(line);
        string text = line.Substring(indentation.Length);
        if (text.StartsWith(CommentHelper.DocCommentMarker, StringComparison.Ordinal))
            text = CommentHelper.CommentMarker + text.Substring(CommentHelper.DocCommentMarker.Length);
        if (inlineComment.Length > 0)
        {
            text += " " + inlineComment.Trim();
            inlineComment = "";
        }
        line = indentation + text;
    }
}

/// <summary>
/// The modules the converted code uses. A converter of the main pass writes a module's name with
/// a marker (Qualify); the final pass removes the marker and records the module (Process), so a
/// line that ends up commented out, or a pass whose text is thrown away, imports nothing.
/// </summary>
internal static class ImportMarkers
{
    private const string Marker = "TangibleImport_";

    private static readonly SortedSet<string> modules = new SortedSet<string>(StringComparer.Ordinal);

    /// <summary>
    /// The marked prefix for a name from the module: Qualify("random") + "random()".
    /// </summary>
    public static string Qualify(string module) => Marker + module + ".";

    /// <summary>
    /// The prefix for a step of the final pass, which records the module at once.
    /// </summary>
    public static string Require(string module)
    {
        modules.Add(module);
        return module + ".";
    }

    public static void Process(ref string line)
    {
        string text = line.TrimStart();
        bool isComment = text.StartsWith(CommentHelper.CommentMarker, StringComparison.Ordinal) || text.StartsWith("#", StringComparison.Ordinal);
        for (int index; (index = line.IndexOf(Marker, StringComparison.Ordinal)) > -1;)
        {
            Match module = Regex.Match(line.Substring(index + Marker.Length), @"^(\w+)\.");
            if (module.Success && !isComment)
                modules.Add(module.Groups[1].Value);
            line = line.Remove(index, Marker.Length);
        }
    }

    public static void Reset() => modules.Clear();

    /// <summary>
    /// Puts "import module" at the top for each recorded module the text does not import yet; a
    /// blank line follows unless other imports do.
    /// </summary>
    public static void AddImports(ref string code)
    {
        string text = code;
        List<string> missing = modules.Where(m => !Regex.IsMatch(text, "^import " + Regex.Escape(m) + @"\s*$", RegexOptions.Multiline)).ToList();
        if (missing.Count > 0)
            code = string.Concat(missing.Select(m => "import " + m + "\r\n")) + (Regex.IsMatch(code, @"^(import|from)\s") ? "" : "\r\n") + code;
    }
}

/// <summary>
/// The last touches to the text of the final pass.
/// </summary>
internal static class OutputCleanup
{
    /// <summary>
    /// The passes write Python's "//" as this marker (TransFunctions.ConvertIntegerDivision spells
    /// it out), since "//" is their comment marker; Finish writes "//".
    /// </summary>
    public const string IntegerDivision = "TangibleIntDiv";

    /// <summary>
    /// Writes the names still marked with '@' (method headers and the other lines the expression
    /// steps did not see) in their Python form, writes "//" for IntegerDivision, removes trailing
    /// spaces, and drops the blank lines before the first line and after the last.
    /// </summary>
    public static void Finish(ref string code)
    {
        string[] lines = code.Replace("\r\n", "\n").Replace(IntegerDivision, "//").Split('\n');
        for (int index = 0; index < lines.Length; index++)
        {
            string line = lines[index].TrimEnd();
            if (!line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                NameConverter.ConvertIdentifiers(ref line, false);
            lines[index] = line;
        }
        code = string.Join("\r\n", lines.SkipWhile(l => l.Length == 0)).TrimEnd();
    }
}

/// <summary>
/// Line texts of the Python output that depend on where a line stands.
/// </summary>
internal static class PythonCode
{
    /// <summary>
    /// What a line inserted after a block's opener, with the opener's indentation, puts before its
    /// text to stand inside the block: one indentation level.
    /// </summary>
    public static string RelativeLineText => CodeGenerator.Indent;

    /// <summary>
    /// A marker that names the line with the index, where text generated for the current block
    /// (a helper method) goes; the step that places the text replaces the marker.
    /// </summary>
    public static string LineRelative(int lineIndex) => "TangibleRelativeLine" + lineIndex;
}
