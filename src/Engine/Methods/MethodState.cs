using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// The method being converted, under the names PythonConversion uses. The members that MethodConverter
/// already has forward to it.
/// </summary>
internal class MethodState : MethodConverter
{
    private const string InsertedReturnNote = "Inserted the following 'return' since all code paths must return a value in Python:";

    private bool inFragment;

    public MethodState Clone => (MethodState)Copy;

    public string Name => MemberName;
    public bool IsFunction => IsFunctionDeclaration;
    public bool IsProperty => IsPropertyDeclaration;
    public bool IsOperator => IsOperatorDeclaration;
    public bool IsConstructor => IsConstructorDeclaration;
    public bool IsShared => IsSharedMember;

    /// <summary>
    /// Properties are written as get_/set_ methods, so their own header, Get and Set lines are
    /// left out of the output.
    /// </summary>
    public bool IsOmitted => IsPropertyDeclaration;

    /// <summary>
    /// A property without a getter has no method to turn its header into.
    /// </summary>
    public bool RemoveHeader => IsPropertyDeclaration && !HasGetter;

    public bool NeedsResultVariable => ResultVariable.Length > 0;

    public bool InSetter => InsideSetter;
    public string SetterValueName => SetterParameterName;
    public string SetterTypeName { get; private set; } = "";
    public string SetterTypeArguments { get; private set; } = "";
    /// <summary>
    /// The array suffix of the setter's value type, for example "()", or "".
    /// </summary>
    public string SetterIsArray { get; private set; } = "";

    /// <summary>
    /// The line that starts the getter body, declaring the result variable; "" when none is
    /// needed.
    /// </summary>
    public string GetterPrelude { get; private set; } = "";

    public bool BaseCallInDirective { get; private set; }

    public void SetBaseCallInDirective(bool inDirective) => BaseCallInDirective = inDirective;

    /// <summary>
    /// Reads the kind, name and modifiers from the header. Overloads and Iterator have no Python
    /// counterpart and are dropped.
    /// </summary>
    public void ParseHeader(ref string line, bool isFragment)
    {
        inFragment = isFragment;
        int paren = line.IndexOf('(');
        string head = paren > -1 ? line.Substring(0, paren) : line;
        line = Regex.Replace(head, @"\b(Overloads|Iterator)\s+", "", RegexOptions.IgnoreCase) + line.Substring(head.Length);
        ReadHeader(line);
    }

    /// <summary>
    /// "Function F() As Integer Implements I.F, I.G" keeps I.F and I.G for the implementation
    /// aliases, and the clause is removed from the line.
    /// </summary>
    public void ExtractImplementsClause(ref string line, out bool found)
    {
        int searchFrom = 0;
        int open = line.IndexOf('(');
        for (int i = open, depth = 0; open > -1 && i < line.Length; i++)
        {
            if (line[i] == '(') depth++;
            else if (line[i] == ')' && --depth == 0) { searchFrom = i; break; }
        }
        Match clause = new Regex(@"\s+" + Keywords.Implements + @"\s+(.+)$", RegexOptions.IgnoreCase).Match(line, searchFrom);
        found = clause.Success;
        if (!found)
            return;
        ImplementedNames.Clear();
        foreach (string name in clause.Groups[1].Value.Split(','))
        {
            if (name.Trim().Length > 0)
                ImplementedNames.Add(name.Trim());
        }
        line = line.Substring(0, clause.Index);
    }

    /// <summary>
    /// Converts the header into a def line (see ConvertDeclaration) and then prepares the body's return
    /// values.
    /// </summary>
    public void ConvertHeader(string accessModifier, ref string line, bool inInterface, bool inModule, bool suppressShared, bool convertDefaults, List<string> parameterComments, List<string> lines, int lineIndex, bool isDelegate, PythonConversion.ConversionData data, out bool skipMethod)
    {
        ConvertDeclaration(accessModifier, ref line, inInterface, inModule, suppressShared, convertDefaults, parameterComments, lines, lineIndex, isDelegate, data, out skipMethod);
        if (!skipMethod && !inInterface && !IsMustOverride && !isDelegate && lines != null)
            PrepareReturnValues(lines, lineIndex);
    }

    /// <summary>
    /// VB returns a function's (or getter's) value by assigning to its name. An assignment right
    /// before Exit or the end of the body becomes a plain Return, and the Exit line is dropped.
    /// Any other assignment needs a result variable, temp + name, which holds the value until
    /// the method returns.
    /// </summary>
    private void PrepareReturnValues(List<string> lines, int lineIndex)
    {
        if (!IsFunctionDeclaration && !(IsPropertyDeclaration && HasGetter))
            return;
        int end = MethodBlock.FindEndLine(lines, lineIndex);
        if (end < 0)
            return;
        Regex assignment = new Regex(@"^(\s*)" + Regex.Escape(MemberName) + @"\s*=(?!=)\s*(.*)$", RegexOptions.IgnoreCase);
        Regex exit = new Regex(@"^(Exit\s+(Function|Property)|End\s+(Function|Get))\b", RegexOptions.IgnoreCase);
        bool inGetter = !IsPropertyDeclaration;
        for (int i = lineIndex + 1; i < end; i++)
        {
            string text = lines[i].Trim();
            if (IsPropertyDeclaration && Regex.IsMatch(text, @"^End\s+Get\b", RegexOptions.IgnoreCase))
                inGetter = false;
            else if (IsPropertyDeclaration && Regex.IsMatch(text, @"^(\w+\s+)?Get\b", RegexOptions.IgnoreCase))
                inGetter = true;
            Match match = inGetter ? assignment.Match(lines[i]) : Match.Empty;
            if (!match.Success)
                continue;
            int next = i + 1;
            while (next < end && !IsCode(lines[next]))
                next++;
            if (next <= end && exit.IsMatch(lines[next].Trim()))
            {
                lines[i] = match.Groups[1].Value + "return " + match.Groups[2].Value;
                if (lines[next].Trim().StartsWith("Exit", StringComparison.OrdinalIgnoreCase))
                    lines[next] = "ignore";
            }
            else
            {
                ResultVariable = "temp" + MemberName;
            }
        }
    }

    private static bool IsCode(string line)
    {
        string text = line.Trim();
        return text.Length > 0 && text != "ignore" && !text.StartsWith("//") && !text.StartsWith("'");
    }

    /// <summary>
    /// Declares the result variable at the top of the body: right after a function's header, and
    /// for a property at the start of its getter (GetterPrelude), because the lines between a
    /// property header and its Get are moved out of the property.
    /// </summary>
    public void AddReturnVariable(List<string> lines, int lineIndex, ref int insertIndex)
    {
        if (ResultVariable.Length == 0 || IsPropertyDeclaration)
            return;
        insertIndex++;
        lines.Insert(insertIndex, Regex.Match(lines[lineIndex], @"^\s*").Value + Indent + ResultDeclaration);
    }

    private string ResultDeclaration => "Dim " + ResultVariable + " As " + ReturnTypeName + ReturnTypeArguments + ReturnArrayRank;

    private static string Indent => new string(' ', Options.Settings.SpaceIndent);

    /// <summary>
    /// Inside a function or getter with a result variable, its name stands for that variable:
    /// "Foo = x" becomes "tempFoo = x". Calls (the name followed by "(") and member accesses are
    /// left alone.
    /// </summary>
    public void ConvertReturnValueAssignment(ref string line)
    {
        if (ResultVariable.Length == 0 || MemberName.Length == 0 || !(IsFunctionDeclaration || InsideGetter))
            return;
        line = Regex.Replace(line, @"(?<![\w.])" + Regex.Escape(MemberName) + @"(?![\w(])", ResultVariable, RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// A declared local that holds the method's result becomes its result variable, so Exit and
    /// the default return give its value.
    /// </summary>
    /// <summary>
    /// The local that every Return gives back becomes the method's result variable; its
    /// declaration is finished here, as a fragment of its own, since the main pass converts the
    /// line no further.
    /// </summary>
    public void ConvertResultVariable(ref string line, string variableName)
    {
        if (ResultVariable.Length == 0 && (IsFunctionDeclaration || InsideGetter))
            ResultVariable = variableName;
        line = StringHelper.GetIndentation(line) + PythonConversion.PerformPythonAdjustments(line.Trim()).Trim();
    }

    public void ConvertReturnStatement(ref string line) => RewriteReturnStatement(ref line);

    public void ConvertExitStatement(ref string line, PythonConversion.ConversionData data) => RewriteExitStatement(ref line, data);

    public void SkipOmittedLine(ref string line, out bool skipLine) => CaptureSetterLine(ref line, out skipLine);

    public void ConvertOmittedHeader(ref string line, List<string> lines, int lineIndex, bool keepName, StringBuilder outsideLines) => ConvertPropertyHeader(ref line, lines, lineIndex, keepName, outsideLines);

    public void SkipBody(ref string line, List<string> lines, ref int insertIndex) => InsertAccessorHeaders(ref line, lines, ref insertIndex);

    public void EndOmitted(List<string> lines, ref int insertIndex, bool isAbstract) => InsertSetterSub(lines, ref insertIndex, isAbstract);

    /// <summary>
    /// Static locals are renamed only from start on.
    /// </summary>
    public void ConvertStaticLocalAccess(ref string line, List<string> lines, int lineIndex, int start)
    {
        string rest = line.Substring(start);
        RenameStaticLocals(ref rest);
        line = line.Substring(0, start) + rest;
    }

    /// <summary>
    /// "def New(self, x):" becomes "def __init__(self, x):".
    /// </summary>
    public void ConvertConstructorHeader(ref string line, out int parameterCount)
    {
        line = Regex.Replace(line, @"\bdef\s+New\b", "def __init__", RegexOptions.IgnoreCase);
        parameterCount = ParameterCount;
    }

    /// <summary>
    /// Writes forwarding methods for the interface members this one implements under other names.
    /// The name the code model resolved for this member is added to those of the Implements
    /// clause.
    /// </summary>
    public void AddImplementationAlias(ref string line, StringBuilder output, string name, string implementedName)
    {
        if (name == MemberName && !string.IsNullOrEmpty(implementedName) && !ImplementedNames.Contains(implementedName))
            ImplementedNames.Add(implementedName);
        var parameters = new List<NamedParameter>();
        if (ParameterText.Trim().Length > 0)
        {
            foreach (string parameter in StringSearch.SplitOutside(ParameterText, ',', false))
            {
                TypeDefaults.ParseParameter(parameter, out _, out string parameterName, out _, out _, out _, out _, out _);
                parameters.Add(new NamedParameter(parameterName));
            }
        }
        WriteImplementationForwarders(ref line, output, parameters.Count, parameters);
    }

    /// <summary>
    /// The getter's result variable is declared at the accessor's own indentation; the caller adds
    /// the body's level.
    /// </summary>
    public void BeginGetter(int indentation)
    {
        InsideGetter = true;
        GetterPrelude = IsPropertyDeclaration && ResultVariable.Length > 0 ? new string(' ', indentation) + ResultDeclaration : "";
    }

    public void EndGetter()
    {
        InsideGetter = false;
        GetterPrelude = "";
    }

    /// <summary>
    /// The value parameter's name is read from the Set line as written ("Set(ByVal v As Integer)"),
    /// which a fragment does not record; without one it is "value".
    /// </summary>
    public void BeginSetter(int indentation, string accessModifier, string parameterType)
    {
        InsideSetter = true;
        SetterAccessModifier = accessModifier;
        SetterTypeArguments = GenericTypeParts.GetGenericPart(parameterType);
        string typeName = SetterTypeArguments.Length > 0 ? parameterType.Replace(SetterTypeArguments, "") : parameterType;
        int rank = typeName.IndexOf('(');
        SetterIsArray = rank > -1 ? typeName.Substring(rank) : "";
        SetterTypeName = rank > -1 ? typeName.Substring(0, rank) : typeName;

        SetterParameterName = "";
        string setLine = App.ExamineLineConvert;
        int open = setLine.IndexOf('(');
        int close = setLine.LastIndexOf(')');
        if (!inFragment && open > -1 && close > open && setLine.Substring(open + 1, close - open - 1).Trim().Length > 0)
        {
            TypeDefaults.ParseParameter(setLine.Substring(open + 1, close - open - 1), out _, out string valueName, out _, out _, out _, out _, out _);
            SetterParameterName = valueName;
        }
    }

    public void EndSetter() => InsideSetter = false;

    /// <summary>
    /// At the end of a function, operator or getter whose end can still be reached, a return is
    /// added: of the result variable, or of the return type's default with a note saying so.
    /// </summary>
    public void AddDefaultReturn(ReturnPathTracker returnPaths, ref bool trackReturnPaths, string previousLine, string indentation, StringBuilder output, bool withoutNote)
    {
        if (trackReturnPaths && returnPaths != null && returnPaths.ReachesEnd && !Regex.IsMatch(previousLine.Trim(), @"^return\b", RegexOptions.IgnoreCase))
        {
            // A getter's End Get stands at the level of its body; End Function one level above.
            string bodyIndentation = indentation.Replace("\t", Indent) + (IsPropertyDeclaration ? "" : Indent);
            if (ResultVariable.Length == 0 && !withoutNote)
                ConversionNotes.Add(output, MessageSeverity.Note, InsertedReturnNote);
            output.Append("\r\n" + bodyIndentation + "return " + (ResultVariable.Length > 0 ? ResultVariable : DefaultReturnValue));
        }
        trackReturnPaths = false;
    }
}
