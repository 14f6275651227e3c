using System;
using System.Linq;

/// <summary>
/// The local-variable registry as the statement converter reads it. It keeps no state of its own:
/// declarations go to VariableTracker.Current (CodeModel.Instance.AddLocal is the same registry),
/// and name lookups go to the code model.
/// </summary>
internal sealed class Session
{
    public static readonly Session Variables = new Session();

    public void Declare(string name, int level, string typeArguments, string arrayBrackets, bool isLoopVariable, string typeName, bool isConst, bool isStatic)
    {
        VariableTracker.Current.AddVariable(name, level, typeArguments, arrayBrackets, isLoopVariable, typeName, isConst, isStatic);
    }

    public string GetVariableType(string name) => VariableTracker.Current.GetVariableType(name);

    public bool IsArray(string name)
    {
        VariableInfo variable = VariableTracker.Current.Find(name);
        return variable != null && variable.ArrayBrackets.Length > 0;
    }

    /// <summary>True when the converted code declares the name itself, as a local, field, property or method.</summary>
    public bool IsDeclared(string name) => CodeModel.Instance.IsLocal(name) || CodeModel.Instance.IsField(name) || CodeModel.Instance.IsProperty(name) || CodeModel.Instance.IsMethod(name);

    /// <summary>The VB type of an expression (TypeInference.TryInferType), or "" when it cannot be told.</summary>
    public string GetExpressionType(string expression) => TypeInference.TryInferType(expression, out string typeName, out _, out _, false, false) ? typeName : "";
}

/// <summary>Wraps an expression in a conversion call, such as str(x), with optional text around it.</summary>
internal sealed class CastWrapper
{
    private readonly string castFunction, before, after;

    public CastWrapper(string castFunction, string before, string after)
    {
        this.castFunction = castFunction;
        this.before = before;
        this.after = after;
    }

    /// <summary>
    /// Wraps line[start..end) and appends member after the call. start and end are moved to the
    /// wrapped expression's new position.
    /// </summary>
    public void Wrap(ref string line, string member, ref int start, ref int end)
    {
        string prefix = before + castFunction + "(";
        line = line.Substring(0, start) + prefix + line.Substring(start, end - start) + ")" + member + after + line.Substring(end);
        start += prefix.Length;
        end += prefix.Length;
    }
}

/// <summary>A type name as written in a declaration, with the positions of its generic parts.</summary>
internal sealed class DeclaredScope
{
    public readonly string TypeName;

    /// <summary>Index of a C-style "&lt;" type-argument list, or -1.</summary>
    public readonly int angleBracketIndex;

    /// <summary>Index of a VB "(Of" type-argument list, or -1.</summary>
    public readonly int bracketIndex;

    public DeclaredScope(string typeName, string qualifier)
    {
        TypeName = qualifier.Length > 0 ? qualifier + "." + typeName : typeName;
        angleBracketIndex = TypeName.IndexOf('<');
        bracketIndex = TypeName.IndexOf("(Of ", StringComparison.Ordinal);
    }
}

internal static class PropertyAccess
{
    /// <summary>
    /// An assignment to an indexed property becomes a setter call: with member "Item" at index,
    /// "x.Item(i) = v" becomes "x.set(i, v)". target is the object whose property is set; the line
    /// already holds it before index.
    /// </summary>
    public static void ReplaceAssignment(ref string line, string member, int index, string value, string target, string accessor)
    {
        int open = line.IndexOf('(', index + member.Length);
        int close = open < 0 ? -1 : BracketHelper.FindClosingBracket(line, open);
        int equal = close < 0 ? -1 : line.IndexOf('=', close);
        if (equal < 0)
            return;
        string arguments = line.Substring(open + 1, close - open - 1).Trim();
        string end = line.TrimEnd().EndsWith(";", StringComparison.Ordinal) ? ";" : "";
        line = line.Substring(0, index) + accessor + "(" + arguments + (arguments.Length > 0 ? ", " : "") + value.Trim().TrimEnd(';') + ")" + end;
    }
}

internal static class Formatter
{
    /// <summary>Converts a generated VB statement to the target language by the main pass.</summary>
    public static string FormatStringForLanguage(string code, bool insideMethod, PythonConversion.ConversionData data, bool flushNotes)
        => PythonConversion.PerformPythonAdjustments(code, insideMethod, data, flushNotes);
}

internal static partial class Statements
{
    /// <summary>
    /// What a temporary declared before the line would break: a match header or a while loop
    /// evaluates its expression again, and other block headers (elif, for, with...) have no
    /// place before them in the same block. A plain statement or an if header is None.
    /// </summary>
    public static StatementType GetStatementType(string line, bool isStatement)
    {
        if (isStatement)
            return StatementType.None;
        string text = line.TrimStart();
        if (StringSearch.IsMatchAt(text, 0, "match", false, false, true))
            return StatementType.SwitchBlock;
        if (StringSearch.IsMatchAt(text, 0, "while", false, false, true))
            return StatementType.DoWhileBlock;
        return StringSearch.IsMatchAt(text, 0, "if", false, false, true) ? StatementType.None : StatementType.OtherBlock;
    }

    /// <summary>
    /// Writes the declaration of a temporary on the line before the statement, at its indentation.
    /// </summary>
    public static void AddVariable(ref string line, StatementType statementType, System.Text.StringBuilder declarations, string declaration, System.Collections.Generic.List<string> lines, int lineIndex, ref bool elseAdded, ref bool elseRemoved, string assignment)
    {
        declarations.Append(StringSearch.LeadingWhitespace(line) + declaration.Trim() + "\r\n");
    }
}

internal static partial class LineHelpers
{
    /// <summary>
    /// Runs of spaces between tokens become one space; the indentation, string literals and a
    /// trailing comment keep theirs. A space between a name and its "(" goes, as in VB's own
    /// layout ("CInt (x)" is "CInt(x)"); after a keyword such as If, And or Set it stays.
    /// </summary>
    public static void NormalizeSpaces(ref string line)
    {
        string indent = StringSearch.LeadingWhitespace(line);
        System.Text.StringBuilder result = new System.Text.StringBuilder(indent);
        for (int i = indent.Length; i < line.Length; i++)
        {
            if (line[i] == '"')
            {
                int end = StringSearch.LiteralEndFrom(line, i);
                result.Append(line, i, end - i + 1);
                i = end;
            }
            else if (line[i] == '/' && i + 1 < line.Length && line[i + 1] == '/')
            {
                result.Append(line, i, line.Length - i);
                break;
            }
            else if (line[i] == ' ' && i + 1 < line.Length && line[i + 1] == '(' && IsCallName(NameBefore(result.ToString())))
                continue;
            else if (line[i] == '=' && (i + 1 == line.Length || line[i + 1] != '>') && result[result.Length - 1] != ':')
            {
                // An operator ending in '=' (=, <=, >=, +=, ...) stands between spaces: "x<=(a)"
                // gives "x <= (a)".
                int start = result.Length;
                while (start > indent.Length && "<>+-*/\\^&".IndexOf(result[start - 1]) > -1)
                    start--;
                if (start > indent.Length && result[start - 1] != ' ')
                    result.Insert(start, ' ');
                result.Append(i + 1 < line.Length && line[i + 1] != ' ' ? "= " : "=");
            }
            else if (line[i] != ' ' || result[result.Length - 1] != ' ')
                result.Append(line[i]);
        }
        line = result.ToString();
    }

    /// <summary>
    /// The name the text ends with; a type character glued to it ("x%") is not part of the name.
    /// </summary>
    private static string NameBefore(string text)
    {
        if (text.Length > 1 && "%&#!@$".IndexOf(text[text.Length - 1]) > -1 && StringSearch.IsWordChar(text[text.Length - 2]))
            text = text.Substring(0, text.Length - 1);
        return StringSearch.WordBefore(text, -1, false);
    }

    private static bool IsCallName(string word) => word.Length > 0 && !char.IsDigit(word[0]) && (!NameLists.IsVBReservedWord(word) || NameLists.IsBuiltInFunction(word)) && !NameLists.IsQueryKeyword(word);

    /// <summary>
    /// A documentation build keeps comment lines as they are; true when the line is one.
    /// </summary>
    public static bool IsCommentLine(ref string line)
    {
        line = line.TrimEnd();
        return line.TrimStart().StartsWith("//", StringComparison.Ordinal);
    }
}
