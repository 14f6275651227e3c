using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Whole-line preparation of the main pass, declaration helpers, and the method-header steps the
/// cleanup pass and MethodState call.
/// </summary>
static partial class TransFunctions
{
    private static readonly string[] MemberModifiers = { "Shared", "Shadows", "Overloads", "Overrides", "Overridable", "NotOverridable", "MustOverride", "ReadOnly", "WriteOnly", "WithEvents", "Default", "Partial", "MustInherit", "NotInheritable", "Static", "Async", "Iterator", "Widening", "Narrowing", "Custom" };
    private static readonly string[] MemberKeywords = { "Sub", "Function", "Property", "Event", "Operator", "Declare", "Delegate" };
    private static readonly string[] TypeKeywords = { "Class", "Structure", "Module", "Interface", "Enum" };
    private static readonly string[] ContinuationEnds = { " _", ",", "(", "{", "&", "+", "-", "*", "/", "=", " AndAlso", " OrElse", " And", " Or" };

    /// <summary>
    /// Early rewrites every code line needs: a leading attribute goes (with its note), the If
    /// operator becomes IIf, so only the If statement starts with If, VB's "&amp;" concatenation
    /// becomes "+" (later steps write "&amp;" for And), and Me and MyBase become this and base.
    /// </summary>
    public static void PrepareLine(ref string line)
    {
        if (DeclarationLines.StartsWithAttribute(line))
        {
            int open = line.IndexOf('<');
            line = line.Substring(0, open) + line.Substring(StringSearch.MatchingBracket(line, open) + 1).TrimStart();
            ConversionNotes.Add(NoteType.NoEquivalentToAttributes);
        }
        ConvertIfOperator(ref line);
        CodeBlocks.ConvertConcatenationOperator(ref line);
        ConvertSingleLineLambdas(ref line);
        line = ReplaceWords(line, "Me", "this");
        line = ReplaceWords(line, "MyBase", "base");
    }

    /// <summary>"If(a, b, c)" and "If(a, b)" are the IIf forms ProcessIIfFunction converts.</summary>
    private static void ConvertIfOperator(ref string line)
    {
        int index = -1;
        while ((index = Find(line, "If(", index + 1, true, false)) > -1)
        {
            int close = BracketHelper.FindClosingBracket(line, index + 2);
            int count = close < 0 ? 0 : StringHelper.SplitOutsideBrackets(line.Substring(index + 3, close - index - 3), ',', false).Length;
            if (count == 2 || count == 3)
                line = line.Insert(index, "I");
        }
    }

    /// <summary>
    /// A single-line lambda, "Function(x) x * 2" or "Sub(s) Show(s)", takes the arrow form
    /// "(x) => x * 2" that the final pass makes a Python lambda; parameters keep only their names.
    /// Their types, an As clause's or else the element type of the List(Of T) whose method takes
    /// the lambda, are the code model's until the next line. A lambda header with nothing after its
    /// parameter list (or only an As clause) opens a multi-line lambda and is left alone.
    /// </summary>
    private static void ConvertSingleLineLambdas(ref string line)
    {
        foreach (string keyword in new[] { "Function", "Sub" })
        {
            for (int index = Find(line, keyword, 0, true, false); index > -1; index = Find(line, keyword, index + 1, true, false))
            {
                int open = index + keyword.Length;
                while (open < line.Length && line[open] == ' ')
                    open++;
                int close = open < line.Length && line[open] == '(' ? BracketHelper.FindClosingBracket(line, open) : -1;
                string body = close < 0 ? "" : line.Substring(close + 1).Trim();
                if (body.Length == 0 || StartsWord(body, "As") || (index > 0 && line[index - 1] == '.'))
                    continue;
                string owner = System.Text.RegularExpressions.Regex.Match(line.Substring(0, index), @"([\w.]+)\.\w+\s*\(\s*$").Groups[1].Value, ownerType = owner.Length == 0 ? "" : CodeModel.Instance.TypeNameOf(owner);
                string element = System.Text.RegularExpressions.Regex.IsMatch(CodeModel.BaseTypeName(ownerType), @"(^|\.)List$") ? CodeBlocks.ElementTypeName(ownerType) : "";
                List<string> names = new List<string>();
                foreach (string parameter in StringHelper.SplitOutsideBrackets(line.Substring(open + 1, close - open - 1), ',', true).Where(p => p.Length > 0))
                {
                    System.Text.RegularExpressions.Match declared = System.Text.RegularExpressions.Regex.Match(parameter, @"^(?:(?:ByVal|ByRef|ParamArray)\s+)*\[?(\w+)\]?(?:\s+As\s+(.+))?");
                    names.Add(declared.Groups[1].Value);
                    if (declared.Groups[2].Success || element.Length > 0)
                        CodeModel.Instance.LambdaParameterTypes[declared.Groups[1].Value] = declared.Groups[2].Success ? declared.Groups[2].Value.Trim() : element;
                }
                line = line.Substring(0, index) + "(" + string.Join(", ", names) + ") =>" + line.Substring(close + 1);
            }
        }
    }

    /// <summary>Inside a With block, a member access that starts with "." gets the With expression.</summary>
    public static void ApplyWithExpression(ref string line, string withExpression)
    {
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"' || c == '\'')
                i = LiteralEnd(line, i);
            else if (c == '.' && i + 1 < line.Length && (char.IsLetter(line[i + 1]) || line[i + 1] == '_') && (i == 0 || !(IsIdent(line[i - 1]) || ")]}\"".IndexOf(line[i - 1]) > -1)))
            {
                line = line.Insert(i, withExpression);
                i += withExpression.Length;
            }
        }
    }

    /// <summary>
    /// Gives a member without an access modifier VB's default: fields (Dim, Const, or a name after
    /// modifiers) are Private, or Public in a Structure; methods, properties and events are Public;
    /// nested types are Friend. Dim itself is replaced by the modifier.
    /// </summary>
    public static void AddDefaultAccessModifier(ref string line, ref string accessModifier)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int w = 0;
        while (w < words.Length && Array.IndexOf(MemberModifiers, words[w]) > -1)
            w++;
        if (w >= words.Length)
            return;
        string keyword = words[w];
        bool field = keyword == "Dim" || keyword == "Const" || (w > 0 && IsIdent(keyword[0]) && (w + 1 == words.Length || words[w + 1] == "As" || words[w + 1] == "=" || keyword.IndexOf('(') > 0));
        string modifier;
        if (field)
            modifier = TypeContext.Instance.CurrentKind == TypeKind.DotNetStructType ? "Public" : "Private";
        else if (Array.IndexOf(MemberKeywords, keyword.Split('(')[0]) > -1)
            modifier = "Public";
        else if (Array.IndexOf(TypeKeywords, keyword) > -1)
            modifier = "Friend";
        else
            return;
        string text = line.Trim();
        if (keyword == "Dim")
            text = RemoveWord(text, "Dim");
        line = StringHelper.GetIndentation(line) + modifier + " " + text;
        accessModifier = modifier;
    }

    /// <summary>
    /// The multi-line lambda check expects the header line to end with the parameter list, so a
    /// return type after "Function(...)" at the end of the line is removed.
    /// </summary>
    public static void PrepareMultiLineLambda(ref string line)
    {
        string text = line.TrimEnd();
        int asAt = text.LastIndexOf(" As ", StringComparison.Ordinal);
        if (asAt < 0)
            return;
        string header = text.Substring(0, asAt).TrimEnd();
        int open = header.EndsWith(")", StringComparison.Ordinal) ? BracketHelper.FindOpeningBracket(header, header.Length - 1) : -1;
        string before = open > 0 ? header.Substring(0, open).TrimEnd() : "";
        if (before.EndsWith("Function", StringComparison.Ordinal) && (before.Length == 8 || !IsIdent(before[before.Length - 9])))
            line = header;
    }

    /// <summary>
    /// Joins the following lines onto a line that ends with an explicit " _" or with a token that
    /// cannot end a statement (a comma, an open bracket, an operator). Joined lines become "ignore".
    /// </summary>
    public static void JoinContinuedLines(ref string line, List<string> lines, int lineIndex)
    {
        for (int next = lineIndex + 1; next < lines.Count; next++)
        {
            string text = line.TrimEnd();
            string end = null;
            foreach (string candidate in ContinuationEnds)
            {
                string token = candidate.Trim();
                if (end == null && text.EndsWith(candidate, StringComparison.Ordinal) && Find(text, token, text.Length - token.Length, candidate[0] == ' ', false) > -1)
                    end = candidate;
            }
            if (end == null)
                return;
            string following = lines[next].Trim();
            if (following == "ignore")
                continue;
            if (following.Length == 0 || IsComment(following))
                return;
            line = (end == " _" ? text.Substring(0, text.Length - 2).TrimEnd() : text) + " " + following;
            lines[next] = "ignore";
        }
    }

    /// <summary>
    /// Removes a line-continuation underscore left at the end of the line. An underscore within
    /// the line is a name the conversion wrote, as in "[0 for _ in range(2)]".
    /// </summary>
    public static void ConvertLineContinuations(ref string line)
    {
        line = line.TrimEnd();
        if (line.EndsWith(" _", StringComparison.Ordinal))
            line = line.Substring(0, line.Length - 2).TrimEnd();
    }

    /// <summary>"Public Property Foo As Integer = 1" is written as the field "Public Foo As Integer = 1".</summary>
    public static void ConvertAutoPropertyToField(ref string line, ref LineKind lineKind)
    {
        string text = line.Trim();
        int at = Find(text, "Property", 0, true, true);
        if (at < 0)
            return;
        int name = at + 8;
        while (name < text.Length && text[name] == ' ')
            name++;
        int end = name;
        while (end < text.Length && IsIdent(text[end]))
            end++;
        if (string.CompareOrdinal(text, end, "()", 0, 2) == 0)
            text = text.Remove(end, 2);
        text = text.Substring(0, at) + text.Substring(name);
        foreach (string modifier in new[] { "Overridable", "Overrides", "NotOverridable", "Default", "Iterator" })
            text = RemoveWord(text, modifier);
        line = StringHelper.GetIndentation(line) + text;
        lineKind = LineKind.FieldDeclaration;
    }

    /// <summary>Removes the first top-level occurrence of a keyword and the spaces after it.</summary>
    private static string RemoveWord(string text, string word)
    {
        int at = Find(text, word, 0, true, true);
        return at < 0 ? text : (text.Substring(0, at) + text.Substring(at + word.Length).TrimStart()).Trim();
    }

    /// <summary>
    /// An auto-property that stays a property (one with Implements) is expanded into its backing
    /// field "_Name" and a full property whose Get and Set use it, inserted as VB lines after the
    /// current one; the main pass converts them next.
    /// </summary>
    public static void ConvertAutomaticProperty(string line, List<string> lines, ref int insertIndex)
    {
        string indent = StringHelper.GetIndentation(line), unit = CodeGenerator.Indent, text = line.Trim();
        int at = Find(text, "Property", 0, true, true);
        if (at < 0)
            return;
        string head = text.Substring(0, at + 8), rest = text.Substring(at + 8).Trim(), implements = "", initializer = "";
        int split = Find(rest, "Implements", 0, true, true);
        if (split > -1)
        {
            implements = " " + rest.Substring(split);
            rest = rest.Substring(0, split).Trim();
        }
        split = Find(rest, "=", 0, false, true);
        if (split > -1)
        {
            initializer = " " + rest.Substring(split);
            rest = rest.Substring(0, split).Trim();
        }
        split = Find(rest, "As", 0, true, true);
        string name = (split > -1 ? rest.Substring(0, split) : rest).Trim();
        if (name.EndsWith("()", StringComparison.Ordinal))
            name = name.Substring(0, name.Length - 2);
        string type = split > -1 ? rest.Substring(split + 2).Trim() : "Object", propertyType = type;
        if (StartsWord(type, "New"))
        {
            propertyType = type.Substring(3).Trim();
            int open = propertyType.EndsWith(")", StringComparison.Ordinal) ? BracketHelper.FindOpeningBracket(propertyType, propertyType.Length - 1) : -1;
            if (open > 0 && !propertyType.Substring(open + 1).StartsWith("Of ", StringComparison.Ordinal))
                propertyType = propertyType.Substring(0, open);
        }
        string field = "_" + name;

        lines.Insert(++insertIndex, indent + (Find(head, "Shared", 0, true, false) > -1 ? "Private Shared " : "Private ") + field + " As " + type + initializer);
        lines.Insert(++insertIndex, indent + head + " " + name + " As " + propertyType + implements);
        lines.Insert(++insertIndex, indent + unit + "Get");
        lines.Insert(++insertIndex, indent + unit + unit + "return " + field);
        lines.Insert(++insertIndex, indent + unit + "End Get");
        if (Find(head, "ReadOnly", 0, true, false) < 0)
        {
            lines.Insert(++insertIndex, indent + unit + "Set(ByVal value As " + propertyType + ")");
            lines.Insert(++insertIndex, indent + unit + unit + field + " = value");
            lines.Insert(++insertIndex, indent + unit + "End Set");
        }
        lines.Insert(++insertIndex, indent + "End Property");
    }

    /// <summary>Statements with a direct Python form: "Erase a, b" sets the arrays to null, Stop breaks into the debugger.</summary>
    public static void FinishStatement(ref string line)
    {
        string text = line.Trim();
        if (StartsWord(text, "Erase") && text.Length > 5)
        {
            string names = "";
            foreach (string name in StringHelper.SplitOutsideBrackets(text.Substring(5), ',', false))
                names += name.Trim() + " = ";
            line = StringHelper.GetIndentation(line) + names + "null";
        }
        else if (text == "Stop")
            line = StringHelper.GetIndentation(line) + "breakpoint()";
    }

    /// <summary>
    /// Inside a type, MyClass means the current instance: "this" (the type name when isShared).
    /// Fields read by their bare name are qualified by their FieldMemberInfo (CodeModel.ConvertFields).
    /// </summary>
    public static void QualifyMembers(ref string line, bool isShared)
    {
        string owner = isShared ? TypeContext.Instance.GetCurrentTypeName() : "this";
        line = ReplaceWords(line, "MyClass", owner);
    }

    /// <summary>Removes "Handles a.B, c.D" from a method header; the list comes back in handledEvents.</summary>
    public static void RemoveHandlesClause(ref string line, out bool hasHandlesClause, out string handledEvents)
    {
        int at = Find(line, "Handles", 0, true, true);
        hasHandlesClause = at > 0;
        handledEvents = hasHandlesClause ? line.Substring(at + 7).Trim() : "";
        if (hasHandlesClause)
            line = line.Substring(0, at).TrimEnd();
    }

    /// <summary>Drops the VB6 assignment keywords Let and Set in "Let x = 1" and "Set x = y".</summary>
    public static void RemoveLetAndSet(ref string line)
    {
        string text = line.TrimStart();
        if ((StartsWord(text, "Let") || StartsWord(text, "Set")) && text.Length > 4 && (char.IsLetter(text[4]) || text[4] == '_') && Find(text, "=", 4, false, true) > 4)
            line = line.Substring(0, line.Length - text.Length) + text.Substring(4).TrimStart();
    }

    /// <summary>The VB6 loop end Wend is the End While VB.NET expects.</summary>
    public static void ConvertWend(ref string line)
    {
        if (line.Trim() == "Wend")
            line = StringHelper.GetIndentation(line) + "End While";
    }

    /// <summary>Index just past the member name after Sub/Function/Property/Operator/Event, or -1.</summary>
    private static int MemberNameEnd(string line)
    {
        foreach (string keyword in new[] { "Sub", "Function", "Property", "Operator", "Event" })
        {
            int at = Find(line, keyword, 0, true, true);
            if (at < 0)
                continue;
            int end = at + keyword.Length;
            while (end < line.Length && line[end] == ' ')
                end++;
            int start = end;
            while (end < line.Length && (keyword == "Operator" ? line[end] != ' ' && line[end] != '(' : IsIdent(line[end])))
                end++;
            return end > start ? end : -1;
        }
        return -1;
    }

    /// <summary>Removes a method's type-parameter list "(Of T)", so the first "(" is the parameter list.</summary>
    public static void RemoveMethodTypeParameters(ref string line)
    {
        int open = MemberNameEnd(line);
        while (open > -1 && open < line.Length && line[open] == ' ')
            open++;
        if (open < 0 || open >= line.Length || line[open] != '(' || !line.Substring(open + 1).TrimStart().StartsWith("Of ", StringComparison.Ordinal))
            return;
        int close = BracketHelper.FindClosingBracket(line, open);
        if (close > -1)
            line = line.Remove(open, close - open + 1);
    }

    /// <summary>A member header without a parameter list gets "()" after its name.</summary>
    public static void AddMissingParameterList(ref string line)
    {
        int end = MemberNameEnd(line);
        if (end > -1 && (end >= line.Length || line.Substring(end).TrimStart().Length == 0 || line.Substring(end).TrimStart()[0] != '('))
            line = line.Insert(end, "()");
    }

    /// <summary>A module member is shared: with markStatic its def gets the @staticmethod decorator.</summary>
    public static void AddStaticMethodDecorator(ref string line, bool markStatic)
    {
        if (markStatic)
            line = StringHelper.GetIndentation(line) + "@staticmethod\r\n" + line;
    }

    /// <summary>
    /// A member that implements an interface member under the same name must keep that name, so
    /// the private marking (the temporary prefix or the leading underscores) leaves its def name.
    /// </summary>
    public static void RemovePrivateMarking(ref string line)
    {
        int def = Find(line, "def", 0, true, false);
        if (def < 0)
            return;
        int start = def + 4;
        if (string.CompareOrdinal(line, start, PythonConversion.TempPrivatePrefix, 0, PythonConversion.TempPrivatePrefix.Length) == 0)
            line = line.Remove(start, PythonConversion.TempPrivatePrefix.Length);
        int underscores = 0;
        while (start + underscores < line.Length && line[start + underscores] == '_')
            underscores++;
        if (underscores > 0 && underscores <= Options.Python.PrivateUnderscores && start + underscores < line.Length && IsIdent(line[start + underscores]))
            line = line.Remove(start, underscores);
    }
}
