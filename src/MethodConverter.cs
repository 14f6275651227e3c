/*
 * Converts VB method, operator and property declarations into Python-style "def" headers and keeps
 * per-member state while the member's body lines are converted. ConvertDeclaration runs first on
 * the header line. It reads the declaration, rewrites modifiers, parameters (adding self), the
 * return type and type hints, and sets the getter, setter, default-property and return-converter
 * state. The body-line helpers read that state: RewriteReturnStatement, RewriteExitStatement,
 * RenameStaticLocals and CaptureSetterLine. For properties, ConvertPropertyHeader and
 * CaptureSetterLine fill preSetterLines and setterLines, and InsertSetterSub later turns them into
 * a separate setter Sub. InsertAccessorHeaders and WriteImplementationForwarders emit accessor
 * headers and forwarding methods built from the same state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

internal class MethodConverter : MemberHeader
{
    /// <summary>
    /// Built near the end of ConvertDeclaration for functions, properties and operators. It stays
    /// null until then, and also when a tuple-returning declaration makes ConvertDeclaration return
    /// early. RewriteReturnStatement checks it for null before use.
    /// </summary>
    private InitializerValueConverter returnConverter;
    /// <summary>
    /// Names registered through AddStaticLocal, in the order added; RenameStaticLocals prefixes
    /// each one with the member name.
    /// </summary>
    private List<string> staticLocalNames = new List<string>();
    /// <summary>
    /// Raw setter body lines collected by CaptureSetterLine. InsertSetterSub emits them inside the
    /// generated setter Sub and then clears the list.
    /// </summary>
    private List<string> setterLines = new List<string>();
    /// <summary>
    /// Lines found between the property header and its Set block but outside any Get/Set body.
    /// ConvertPropertyHeader fills this list; InsertSetterSub inserts it ahead of the setter header
    /// and clears it.
    /// </summary>
    private List<string> preSetterLines = new List<string>();

    /// <summary>
    /// Set by ConvertDeclaration from the hasOptional result of
    /// HelperClassesVBToPython.ConvertParameters, and only when the declaration has a non-empty
    /// parameter list.
    /// </summary>
    public bool HasOptionalParameters { get; private set; }

    /// <summary>
    /// Hides the base Copy. The cast requires base.Copy to return an object that really is a
    /// MethodConverter.
    /// </summary>
    new public MethodConverter Copy
    {
        get
        {
            MethodConverter copy = (MethodConverter)base.Copy;
            // The copy is given lists produced by ListHelper.Clone from this instance's lists.
            // returnConverter is whatever the base copy carries.
            copy.staticLocalNames = ListHelper.Clone(this.staticLocalNames, null);
            copy.setterLines = ListHelper.Clone(this.setterLines, null);
            copy.preSetterLines = ListHelper.Clone(this.preSetterLines, null);
            return copy;
        }
    }

    /// <summary>
    /// Example of the first branch: inside function Total, the line "    Return Total" matches
    /// case-insensitively and becomes "    return " plus DefaultReturnValue plus ";". Other return
    /// lines in functions, properties and operators keep their expression unless returnConverter
    /// converts it.
    /// </summary>
    public void RewriteReturnStatement(ref string line)
    {
        // A return that names the method itself (the VB way of returning its own result) is
        // rewritten to return the value held in DefaultReturnValue.
        if ((this.IsFunctionDeclaration || this.InsideGetter) && StringSearch.CompareIgnoreCase(line.Trim(), "return " + this.MemberName))
        {
            line = StringSearch.LeadingWhitespace(line) + "return " + this.DefaultReturnValue + ";";
        }
        else
        {
            if (this.IsFunctionDeclaration || this.IsPropertyDeclaration || this.IsOperatorDeclaration)
            {
                // Only the first "return" on the line is used. When the line is rebuilt, any text
                // before it, other than leading whitespace, is dropped.
                int returnIndex = OrdinalSearch.IndexOf(line, "return");
                if (returnIndex > -1)
                {
                    string returnExpression = line.Substring(returnIndex + "return".Length).Trim();
                    // TryConvert rewrites the expression in place. When it returns false, or no
                    // converter exists yet, the line is left exactly as it was.
                    if (this.returnConverter != null && this.returnConverter.TryConvert(ref returnExpression, "", false, false))
                    {
                        line = StringSearch.LeadingWhitespace(line) + "return " + returnExpression;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Duplicates are not checked; a name added twice is passed to ReplaceAll twice.
    /// </summary>
    public void AddStaticLocal(string name)
    {
        this.staticLocalNames.Add(name);
    }

    /// <summary>
    /// Example: with MemberName "Count" and a static local "total", each match of "total" in the
    /// line becomes "Count_total". Nothing happens when the member has no name, so a bare "_total"
    /// is never produced.
    /// </summary>
    public void RenameStaticLocals(ref string line)
    {
        if (this.staticLocalNames.Count > 0 && this.MemberName.Length > 0)
        {
            for (int i = 0; i < this.staticLocalNames.Count; i++)
            {
                // Replaces one registered name per pass, in the order the names were added.
                line = StringSearch.ReplaceAll(line, this.staticLocalNames[i], this.MemberName + "_" + this.staticLocalNames[i], true, true);
            }
        }
    }

    public void CaptureSetterLine(ref string line, out bool captured)
    {
        captured = false;
        // The statement is stripped of leading whitespace and, unless the whole line is a comment,
        // of its trailing comment. This lets a line such as "End Set ' done" still equal
        // Keywords.EndSet.
        string statement = line.TrimStart(new char[0]);
        if (!StringSearch.IsMatchAt(statement, 0, CommentMarkers.CommentPrefix, true, true, true))
        {
            CommentMarkers.SplitComment(ref statement, out string _);
        }
        // The original line, with its indentation and comment, is what gets stored. captured tells
        // the caller the line now belongs to the setter, so the caller should not emit it in
        // place. The End Set line itself is never captured.
        if (this.InsideSetter && statement != Keywords.EndSet)
        {
            this.setterLines.Add(line);
            captured = true;
        }
    }

    /// <summary>
    /// An exit from a function, operator or property must still return something. It uses the named
    /// return variable when there is one, otherwise the value in DefaultReturnValue. Subs get a bare return.
    /// </summary>
    public void RewriteExitStatement(ref string line, ConversionPass.SharedPassContext context)
    {
        if (this.IsFunctionDeclaration || this.IsOperatorDeclaration || this.InsideGetter)
        {
            if (this.ResultVariable.Length > 0)
            {
                // When the previous line already starts with "return", a bare return is emitted
                // instead of returning ResultVariable. Example: ResultVariable "result" after the
                // line "x = 1" gives leading whitespace plus "return result".
                if (StringSearch.IsMatchAt(context.PreviousLine, 0, "return", true, false, true))
                {
                    line = StringSearch.LeadingWhitespace(line) + "return";
                }
                else
                {
                    line = StringSearch.LeadingWhitespace(line) + "return " + this.ResultVariable;
                }
            }
            else
            {
                line = StringSearch.LeadingWhitespace(line) + "return " + this.DefaultReturnValue;
                // The fallback return value is used on this path, so the context flag IsReachable is
                // cleared.
                if (context.TrackReturnPaths)
                {
                    context.ReturnPaths.IsReachable = false;
                }
            }
        }
        else
        {
            // Subs, constructors and setters have no value to return.
            line = StringSearch.LeadingWhitespace(line) + "return";
        }
    }

    /// <summary>
    /// Moves lines that sit between the property header and its accessors but outside any Get or
    /// Set body. Held lines found before Get are appended to outsideLines, each preceded by "\r\n".
    /// Held lines found before Set go into preSetterLines. Those still held at End Property are
    /// reinserted right after it. Every moved line is replaced in lines by the marker "ignore". The
    /// method then optionally renames the header to the getter name and strips its access modifiers
    /// when a getter-specific modifier line exists.
    /// </summary>
    public void ConvertPropertyHeader(ref string line, List<string> lines, int lineIndex, bool keepName, StringBuilder outsideLines)
    {
        // Cleared up front so lines held from a previously converted property cannot reach this
        // property's setter.
        this.preSetterLines.Clear();
        // Interface and MustOverride properties have no accessor bodies, so no lines need to be
        // moved.
        if (!this.InInterface && !this.IsMustOverride)
        {
            List<string> heldLines = new List<string>();
            bool inGetter = false;
            bool inSetter = false;
            bool getterSeen = false;
            bool setterSeen = false;
            // Runs until End Property is reached after an accessor block has closed; without such
            // a line it scans to the end of the list.
            for (int i = lineIndex + 1; i < lines.Count; i++)
            {
                string lineText = lines[i].TrimEnd(new char[0]);
                string statement = lineText.TrimStart(new char[0]);
                CommentMarkers.SplitComment(ref statement, out string _);
                // The getterSeen and setterSeen flags make only the first Get/End Get and the
                // first Set/End Set pair count.
                if (!getterSeen && DeclarationLines.IsGetterHeader(statement))
                {
                    foreach (string heldLine in heldLines)
                    {
                        outsideLines.Append("\r\n" + heldLine);
                    }
                    heldLines.Clear();
                    inGetter = true;
                }
                else if (!getterSeen && statement == Keywords.EndGet)
                {
                    inGetter = false;
                    getterSeen = true;
                }
                else if (!setterSeen && DeclarationLines.IsSetterHeader(statement))
                {
                    this.preSetterLines.AddRange(heldLines);
                    heldLines.Clear();
                    inSetter = true;
                }
                else
                {
                    if (!setterSeen && statement == Keywords.EndSet)
                    {
                        inSetter = false;
                        setterSeen = true;
                    }
                    else
                    {
                        // An End Property that comes before any accessor block has closed is
                        // treated like any other line. Inserting at i+1, i+2 and so on keeps held
                        // lines A, B in order directly after End Property.
                        if ((getterSeen || setterSeen) && statement == Keywords.EndProperty)
                        {
                            int insertOffset = 0;
                            foreach (string value in heldLines)
                            {
                                insertOffset++;
                                lines.Insert(i + insertOffset, value);
                            }
                            heldLines.Clear();
                            break;
                        }
                        // Lines inside a Get or Set body stay where they are; only lines between
                        // blocks are held.
                        if (!inGetter && !inSetter)
                        {
                            // count is the number of leading whitespace characters. Example: 12
                            // leading spaces become 8. A line with 4 or fewer leading characters
                            // keeps its indentation as it is.
                            int count = lineText.Length - statement.Length;
                            if (count > 4)
                            {
                                int newIndent = count - 4;
                                lineText = new string(' ', newIndent) + statement;
                            }
                            heldLines.Add(lineText);
                            // The held copy is the one that gets emitted later; the original slot
                            // keeps only the marker.
                            lines[i] = "ignore";
                        }
                    }
                }
            }
        }
        // Setter body lines from any earlier member are discarded before CaptureSetterLine starts
        // collecting this property's setter.
        if (this.HasSetter)
        {
            this.setterLines.Clear();
        }
        // A write-only property, or one whose name already begins with "get" according to
        // StringSearch.IsMatchAt, keeps its header name and access modifiers unchanged.
        if (!this.HasGetter || StringSearch.IsMatchAt(this.MemberName, 0, "get", false, false, true))
        {
            return;
        }
        // The search for the name runs backward from the first '(' when there is one, so the match
        // is the member name in front of the parameter list rather than text inside it.
        int parenIndex = line.IndexOf('(');
        int nameIndex;
        if (parenIndex > -1)
        {
            nameIndex = TextOperations.LastIndexOf(line, this.MemberName, parenIndex, false);
        }
        else
        {
            nameIndex = TextOperations.LastIndexOf(line, this.MemberName, line.Length - 1, false);
        }
        if (!keepName)
        {
            string getterName;
            // An indexed default property (IsDefaultProperty) becomes a method named "get"; any other
            // property takes the name produced by GetterName.
            if (this.IsDefaultProperty)
            {
                getterName = "get";
            }
            else
            {
                getterName = PropertyAccessorNames.GetterName(this.MemberName);
            }
            // Exactly MemberName.Length characters at nameIndex are swapped for the getter name;
            // the rest of the header is kept.
            line = StringSearch.ReplaceRange(line, nameIndex, this.MemberName.Length, getterName);
        }
        string getterAccess = "";
        // Looks ahead for a modifier line before the end of the property; only the listed exact
        // combinations of keyword and the Keywords.Get token count.
        for (int j = lineIndex + 1; j < lines.Count; j++)
        {
            string nextLine = lines[j].Trim();
            if (StringSearch.IsMatchAt(nextLine, 0, Keywords.EndProperty, false, false, true) || nextLine == Keywords.Get)
            {
                break;
            }
            if (nextLine == Keywords.Public + " " + Keywords.Get || nextLine == Keywords.Private + " " + Keywords.Get || nextLine == Keywords.Friend + " " + Keywords.Get || nextLine == Keywords.Protected + " " + Keywords.Get || nextLine == Keywords.Protected + " " + Keywords.Friend + " " + Keywords.Get)
            {
                getterAccess = DeclarationLines.GetAccessModifiers(nextLine);
                break;
            }
        }
        // When a modifier line is found, the header's own access modifiers are removed from line.
        if (getterAccess.Length > 0)
        {
            HelperClassesVBToPython.RemoveAccessModifiers(ref line);
        }
    }

    /// <summary>
    /// Inserts VB-style getter and setter headers after the current line, renamed through GetterName
    /// and SetterName. lineIndex moves forward past each inserted header so that later inserts go after
    /// it.
    /// </summary>
    public void InsertAccessorHeaders(ref string line, List<string> lines, ref int lineIndex)
    {
        // Used for all three getter header forms. The setter headers below rebuild the same text
        // inline.
        string returnTypeText = this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank;
        if (this.HasGetter)
        {
            // Getter header forms: a default property gets "get(parameters)"; a parameterized
            // property gets GetterName(MemberName) with its parameters; any other property gets
            // GetterName(MemberName) with "()". Example: a plain, non-interface property Name As
            // String becomes "MustOverride Function " plus GetterName("Name") plus "() As String".
            // Getter headers never carry AccessModifier.
            if (this.IsDefaultProperty)
            {
                lineIndex = lineIndex + 1;
                if (this.InInterface)
                {
                    lines.Insert(lineIndex, Keywords.Function + " get(" + this.ParameterText + ") As " + returnTypeText);
                }
                else
                {
                    lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " get(" + this.ParameterText + ") As " + returnTypeText);
                }
            }
            else
            {
                // A parameterized property (IsParameterizedProperty) keeps its parameters in the accessor
                // signature.
                if (this.IsParameterizedProperty)
                {
                    lineIndex = lineIndex + 1;
                    if (this.InInterface)
                    {
                        lines.Insert(lineIndex, Keywords.Function + " " + PropertyAccessorNames.GetterName(this.MemberName) + "(" + this.ParameterText + ") As " + returnTypeText);
                    }
                    else
                    {
                        lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " " + PropertyAccessorNames.GetterName(this.MemberName) + "(" + this.ParameterText + ") As " + returnTypeText);
                    }
                }
                else
                {
                    lineIndex = lineIndex + 1;
                    if (this.InInterface)
                    {
                        lines.Insert(lineIndex, Keywords.Function + " " + PropertyAccessorNames.GetterName(this.MemberName) + "() As " + returnTypeText);
                    }
                    else
                    {
                        lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " " + PropertyAccessorNames.GetterName(this.MemberName) + "() As " + returnTypeText);
                    }
                }
            }
        }
        // A read-only property stops after its getter header, with lineIndex pointing at that
        // header.
        if (!this.HasSetter)
        {
            return;
        }
        // Setter headers append "ByVal value As" plus the return type text after any property
        // parameters. Outside an interface they are also prefixed with AccessModifier when it is
        // non-empty.
        if (this.IsDefaultProperty)
        {
            lineIndex = lineIndex + 1;
            // When InInterface is set, the Keywords.MustOverride keyword and the access prefix (AccessModifier) are left off
            // the header.
            if (this.InInterface)
            {
                lines.Insert(lineIndex, Keywords.Sub + " set(" + this.ParameterText + ", ByVal value As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")");
            }
            else
            {
                lines.Insert(lineIndex, ((this.AccessModifier.Length > 0) ? (this.AccessModifier + " ") : "") + Keywords.MustOverride + " " + Keywords.Sub + " set(" + this.ParameterText + ", ByVal value As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")");
            }
        }
        else
        {
            if (this.IsParameterizedProperty)
            {
                lineIndex = lineIndex + 1;
                if (this.InInterface)
                {
                    lines.Insert(lineIndex, Keywords.Sub + " " + PropertyAccessorNames.SetterName(this.MemberName) + "(" + this.ParameterText + ", ByVal value As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")");
                }
                else
                {
                    lines.Insert(lineIndex, ((this.AccessModifier.Length > 0) ? (this.AccessModifier + " ") : "") + Keywords.MustOverride + " " + Keywords.Sub + " " + PropertyAccessorNames.SetterName(this.MemberName) + "(" + this.ParameterText + ", ByVal value As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")");
                }
            }
            else
            {
                lineIndex = lineIndex + 1;
                if (this.InInterface)
                {
                    lines.Insert(lineIndex, Keywords.Sub + " " + PropertyAccessorNames.SetterName(this.MemberName) + "(ByVal value As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")");
                }
                else
                {
                    lines.Insert(lineIndex, ((this.AccessModifier.Length > 0) ? (this.AccessModifier + " ") : "") + Keywords.MustOverride + " " + Keywords.Sub + " " + PropertyAccessorNames.SetterName(this.MemberName) + "(ByVal value As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")");
                }
            }
        }
    }

    /// <summary>
    /// Builds a full setter Sub for a property: preSetterLines first, then the header, then the
    /// captured setterLines, then "End Sub". lineIndex ends on the last inserted line. When
    /// isAbstract or IsMustOverride is set, only preSetterLines and the header are inserted, and
    /// setterLines is kept. A property that is neither abstract nor MustOverride and has no setter
    /// gets nothing.
    /// </summary>
    public void InsertSetterSub(List<string> lines, ref int lineIndex, bool isAbstract)
    {
        if (!this.IsPropertyDeclaration || (!(isAbstract || this.IsMustOverride) && !this.HasSetter))
        {
            return;
        }
        string valueName;
        if (this.SetterParameterName.Length > 0)
        {
            valueName = this.SetterParameterName;
        }
        else
        {
            valueName = "value";
        }
        string setterAccess;
        // If SetterAccessModifier is empty, the setter access falls back to AccessModifier, the property access.
        if (this.SetterAccessModifier.Length > 0)
        {
            setterAccess = this.SetterAccessModifier;
        }
        else
        {
            setterAccess = this.AccessModifier;
        }
        string modifiers;
        // Modifier order is access, Shared, Overridable, NotOverridable, Overrides, MustOverride.
        // Example: setter access "Public" on a shared member gives "Public Shared ".
        if (setterAccess.Length > 0)
        {
            if (this.IsSharedMember)
            {
                modifiers = setterAccess + " " + Keywords.Shared + " ";
            }
            else
            {
                modifiers = setterAccess + " ";
            }
        }
        else
        {
            if (this.IsSharedMember)
            {
                modifiers = Keywords.Shared + " ";
            }
            else
            {
                modifiers = "";
            }
        }
        if (this.IsOverridable)
        {
            modifiers = modifiers + Keywords.Overridable + " ";
        }
        if (this.IsNotOverridable)
        {
            modifiers = modifiers + Keywords.NotOverridable + " ";
        }
        if (this.IsOverride)
        {
            modifiers = modifiers + Keywords.Overrides + " ";
        }
        if (this.IsMustOverride)
        {
            modifiers = modifiers + Keywords.MustOverride + " ";
        }
        string setterParameters = this.ParameterText;
        // Optional markers and default values are stripped so the property parameters can be
        // followed by the value parameter. Example: "Optional ByVal i As Integer = 0, ByVal j As
        // Integer" loses "Optional ". Then the space before '=' is removed, and then "= 0" up to
        // the comma, giving "ByVal i As Integer, ByVal j As Integer". The loop ends when no '='
        // remains.
        if (this.IsParameterizedProperty)
        {
            setterParameters = StringSearch.ReplaceAll(setterParameters, Keywords.Optional + " ", "", true, true);
            int equalsIndex;
            while ((equalsIndex = setterParameters.IndexOf('=')) > -1)
            {
                // App.CancelConversion being set stops the setter generation at this point.
                if (App.CancelConversion)
                {
                    // No line has been inserted yet on this path, so lines, lineIndex and
                    // preSetterLines are left unchanged.
                    return;
                }
                // Removing the space shifts the '=' one position left, so equalsIndex is moved
                // with it.
                if (setterParameters[equalsIndex - 1] == ' ')
                {
                    setterParameters = setterParameters.Remove(equalsIndex - 1, 1);
                    equalsIndex--;
                }
                int defaultEnd;
                int commaIndex = OrdinalSearch.IndexOf(setterParameters, ",", equalsIndex);
                if (commaIndex > -1)
                {
                    defaultEnd = commaIndex;
                }
                else
                {
                    // The last parameter has no following comma, so its default runs to the end of
                    // the text.
                    defaultEnd = setterParameters.Length;
                }
                if (defaultEnd > -1)
                {
                    setterParameters = setterParameters.Remove(equalsIndex, defaultEnd - equalsIndex);
                    continue;
                }
                break;
            }
        }
        foreach (string preSetterLine in this.preSetterLines)
        {
            lineIndex = lineIndex + 1;
            lines.Insert(lineIndex, preSetterLine);
        }
        this.preSetterLines.Clear();
        string setterHeader;
        if (this.IsDefaultProperty)
        {
            // A default property's setter is named "set"; any other property uses
            // SetterName(MemberName), and only parameterized properties keep their parameters
            // ahead of the value parameter.
            setterHeader = modifiers + "Sub set(" + setterParameters + ", ByVal " + valueName + " As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")";
        }
        else
        {
            setterHeader = modifiers + "Sub " + PropertyAccessorNames.SetterName(this.MemberName) + "(" + (this.IsParameterizedProperty ? (setterParameters + ", ") : "") + "ByVal " + valueName + " As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")";
        }
        lineIndex = lineIndex + 1;
        lines.Insert(lineIndex, setterHeader);
        // Abstract setters end at the header, with no body and no End Sub.
        if (isAbstract || this.IsMustOverride)
        {
            return;
        }
        foreach (string setterLine in this.setterLines)
        {
            lineIndex = lineIndex + 1;
            lines.Insert(lineIndex, setterLine);
        }
        this.setterLines.Clear();
        lineIndex = lineIndex + 1;
        lines.Insert(lineIndex, "End Sub");
    }

    /// <summary>
    /// Widening CType, Like, IsTrue, IsFalse and the operators written as "\" and "^" are not
    /// converted: a conversion note is added and the line is left unchanged. Any other operator has
    /// its name rewritten by OperatorDeclarations.ConvertOperatorName, and "def " is placed after
    /// the leading whitespace.
    /// </summary>
    private void ConvertOperatorDeclaration(ref string line)
    {
        string operatorSymbol = DeclarationLines.GetOperatorSymbol(line);
        if ((StringSearch.CompareIgnoreCase(operatorSymbol, "CType") && StringSearch.IndexOfWord(line, "Widening Operator", 0, true) > -1) || StringSearch.CompareIgnoreCase(operatorSymbol, "Like") || StringSearch.CompareIgnoreCase(operatorSymbol, "IsTrue") || StringSearch.CompareIgnoreCase(operatorSymbol, "IsFalse") || StringSearch.IndexOfWord(line, Keywords.Operator + " \\", 0, true) > -1 || StringSearch.IndexOfWord(line, Keywords.Operator + " ^", 0, true) > -1)
        {
            ConversionNotes.Add(ConversionMessageType.OperatorOverloadNotConverted);
            return;
        }
        OperatorDeclarations.ConvertOperatorName(ref line);
        line = StringSearch.LeadingWhitespace(line) + "def " + line.TrimStart(new char[0]);
    }

    /// <summary>
    /// Rewrites one VB declaration header into a Python "def" line ending in ':'. It also records
    /// ParameterText, ParameterCount, the return type parts, returnConverter and the property
    /// flags, which the other methods read later. ReadDeclaration must run first because every
    /// later flag check depends on it. For abstract or interface functions and subs, a "pass" line
    /// and an end line are inserted after the header. returnsTuple reports whether the method was
    /// commented out instead of converted.
    /// </summary>
    public void ConvertDeclaration(string attributeText, ref string line, bool inInterface, bool inModule, bool suppressShared, bool convertDefaults, List<string> parameterComments, List<string> lines, int lineIndex, bool isDelegate, ConversionPass.SharedPassContext context, out bool returnsTuple)
    {
        returnsTuple = false;
        // Cleared so comments from a previous declaration do not carry over; ConvertParameters
        // refills the list.
        parameterComments.Clear();
        this.ReadDeclaration(line, attributeText, inInterface, suppressShared, inModule);
        TransFunctions.RemoveMethodTypeParameters(ref line);
        line = StringSearch.ReplaceAll(line, "Async", "async", false, true);
        HelperClassesVBToPython.SetObjectReferenceCreation(ref line, out var _);
        if (this.IsMustOverride)
        {
            line = StringSearch.ReplaceAll(line, Keywords.MustOverride + " ", "", false, true);
        }
        if (this.IsOverride)
        {
            line = StringSearch.ReplaceAll(line, Keywords.Overrides + " ", "", false, true);
        }
        if (this.IsNotOverridable)
        {
            line = StringSearch.ReplaceAll(line, Keywords.NotOverridable + " ", "", false, true);
        }
        if (this.IsOverridable)
        {
            line = StringSearch.ReplaceAll(line, Keywords.Overridable + " ", "", false, true);
        }
        line = StringSearch.ReplaceAll(line, Keywords.Delegate + " ", "delegate ", false, true);
        bool markStatic = false;
        // A shared or module-level Sub Main, or Function Main returning Integer, never gets
        // markStatic. Its access modifiers are removed only when attributes are present.
        if ((this.IsSharedMember || inModule) && !inInterface && (StringSearch.IndexOfWord(line, "Sub Main", 0, false) > -1 || (StringSearch.IndexOfWord(line, "Function Main", 0, false) > -1 && StringSearch.IndexOfWord(line, "As Integer", 0, true) > -1)))
        {
            if (attributeText.Length > 0)
            {
                HelperClassesVBToPython.RemoveAccessModifiers(ref line);
            }
        }
        else
        {
            if (attributeText.Length > 0)
            {
                markStatic = false;
                HelperClassesVBToPython.RemoveAccessModifiers(ref line);
            }
            else
            {
                // markStatic is true only for a constructor in a module or a shared constructor,
                // and only when no attribute text precedes the declaration.
                markStatic = (this.IsConstructorDeclaration && (inModule || this.IsSharedMember));
            }
        }
        // Module members not written with "Shared " are passed to AddStaticMethodDecorator; for
        // other members the Shared keyword is simply removed.
        if (inModule && !inInterface && !suppressShared && StringSearch.IndexOfWord(line, Keywords.Shared + " ", 0, true) == -1)
        {
            TransFunctions.AddStaticMethodDecorator(ref line, markStatic);
        }
        else
        {
            if (this.IsSharedMember)
            {
                line = StringSearch.ReplaceAll(line, Keywords.Shared + " ", "", false, true);
            }
        }
        TransFunctions.AddMissingParameterList(ref line);
        // parametersStart is the index just after '('; parametersEnd is the last index inside the
        // matching ')'. If the parentheses are empty, parametersEnd < parametersStart.
        int parametersStart = line.IndexOf('(') + 1;
        // Example: for "Sub Foo()", the ')' sits at parametersStart, so parametersEnd is
        // parametersStart - 1 and the empty-list branch is taken. Substring(parametersEnd + 2) is
        // the text after the ')'.
        int parametersEnd = StringSearch.MatchingBracket(line, parametersStart - 1) - 1;
        string afterParameters = line.Substring(parametersEnd + 2);
        if (afterParameters.Trim().IndexOf('<') > -1)
        {
            HelperClassesVBToPython.ConvertAngleBracketsToOf(ref afterParameters);
            line = line.Substring(0, parametersEnd + 2) + afterParameters;
        }
        if (parametersEnd >= parametersStart)
        {
            // ParameterText keeps the original VB text; InsertAccessorHeaders and InsertSetterSub
            // reuse it to build accessor signatures.
            this.ParameterText = line.Substring(parametersStart, 1 + parametersEnd - parametersStart);
            string convertedParameters = HelperClassesVBToPython.ConvertParameters(this.ParameterText, out var hasOptional, convertDefaults, parameterComments, context);
            this.HasOptionalParameters = hasOptional;
            // Shared members and delegates do not get the self parameter.
            if (!this.IsSharedMember && !isDelegate)
            {
                convertedParameters = "self, " + convertedParameters;
            }
            line = StringSearch.ReplaceRange(line, parametersStart, this.ParameterText.Length, convertedParameters);
            // ParameterCount is the number of pieces StringSearch.SplitOutside yields on ','; it
            // is zero for an empty list.
            this.ParameterCount = ((this.ParameterText.Length != 0) ? StringSearch.SplitOutside(this.ParameterText, ',', false).Length : 0);
        }
        else
        {
            this.ParameterText = "";
            if (!this.IsSharedMember && !isDelegate)
            {
                line = line.Insert(parametersStart, "self");
            }
            this.ParameterCount = 0;
        }
        if (this.IsPropertyDeclaration)
        {
            // ReadOnly and WriteOnly count only when found outside round brackets, so text inside
            // the parameter list is not mistaken for a modifier. A property with neither modifier
            // gets both accessors.
            int readOnlyIndex = StringSearch.IndexOfWord(line, Keywords.ReadOnly + " ", 0, true);
            if (readOnlyIndex > -1 && !StringSearch.IsInside(line, readOnlyIndex, BracketKind.Round))
            {
                this.HasGetter = true;
                this.HasSetter = false;
                line = StringSearch.ReplaceAll(line, Keywords.ReadOnly + " ", "", false, true);
            }
            else
            {
                int writeOnlyIndex = StringSearch.IndexOfWord(line, Keywords.WriteOnly + " ", 0, true);
                if (writeOnlyIndex > -1 && !StringSearch.IsInside(line, writeOnlyIndex, BracketKind.Round))
                {
                    this.HasSetter = true;
                    this.HasGetter = false;
                    line = StringSearch.ReplaceAll(line, Keywords.WriteOnly + " ", "", false, true);
                }
                else
                {
                    this.HasGetter = true;
                    this.HasSetter = true;
                }
            }
        }
        else
        {
            if (this.IsOperatorDeclaration)
            {
                // Mod becomes % and = becomes == in operator headers. The def prefix is added
                // later by ConvertOperatorDeclaration.
                line = StringSearch.ReplaceAll(line, Keywords.Operator + " Mod", Keywords.Operator + " %", false, true);
                line = StringSearch.ReplaceAll(line, Keywords.Operator + " =", Keywords.Operator + " ==", false, true);
            }
            else
            {
                // Only subs are turned into def here; functions and properties are handled after
                // the return type is read.
                if (!this.IsFunctionDeclaration)
                {
                    line = StringSearch.ReplaceAll(line, Keywords.Sub + " ", "def ", false, true);
                }
            }
        }
        if (inInterface || this.IsMustOverride)
        {
            // For interface and abstract methods, CodeModel may supply a new name. A non-zero
            // renameKind is registered against the old name before every occurrence is replaced in
            // the line.
            if (this.MemberName.Length > 0 && !this.IsConstructorDeclaration && !this.IsOperatorDeclaration && !this.IsPropertyDeclaration && !isDelegate && CodeModel.Instance.TryGetRenamedMethod(out string newName, out RenameKind renameKind))
            {
                if (renameKind != 0)
                {
                    CodeModel.Instance.RegisterRename(this.MemberName, renameKind);
                }
                line = StringSearch.ReplaceAll(line, this.MemberName, newName, false, true);
            }
        }
        if (this.IsFunctionDeclaration || this.IsPropertyDeclaration || this.IsOperatorDeclaration)
        {
            string returnTypeText = DeclarationLines.GetReturnType(line, out returnsTuple);
            // Tuple-returning methods are not converted. The header and its whole body are
            // commented out with the CommentPrefix prefix, and the method returns early.
            if (returnsTuple)
            {
                ConversionNotes.Add(ConversionMessageType.TupleReturningMethod);
                // The header becomes the comment prefix plus App.CurrentLine. When
                // MethodBlock.FindEndLine finds the end line, each body line through it is also
                // prefixed, so the whole method stays in the output as comments.
                line = CommentMarkers.CommentPrefix + App.CurrentLine;
                if (lines != null)
                {
                    int endLineIndex = MethodBlock.FindEndLine(lines, lineIndex);
                    if (endLineIndex > -1)
                    {
                        for (int i = lineIndex + 1; i <= endLineIndex; i++)
                        {
                            lines[i] = CommentMarkers.CommentPrefix + lines[i];
                        }
                    }
                }
                return;
            }
            bool missingReturnType;
            if (returnTypeText.Length == 0)
            {
                // A missing return type is treated as Object. There is no "As" clause to strip
                // from the line on this path.
                returnTypeText = "Object";
                missingReturnType = true;
            }
            else
            {
                missingReturnType = false;
            }
            if (missingReturnType)
            {
                this.SetReturnType(returnTypeText);
                if (this.IsOperatorDeclaration)
                {
                    this.ConvertOperatorDeclaration(ref line);
                } else if (this.IsFunctionDeclaration)
                {
                    line = StringSearch.ReplaceText(line, Keywords.Function, "def", false, false, true);
                } else
                {
                    line = StringSearch.ReplaceText(line, Keywords.Property, "def", false, false, true);
                }
            }
            else
            {
                string originalReturnType = returnTypeText;
                // Generic arguments are pulled off the return type first, so a later '(' search
                // sees only an array rank.
                this.ReturnTypeArguments = GenericTypeParts.GetGenericPart(returnTypeText);
                if (this.ReturnTypeArguments.Length > 0)
                {
                    HelperClassesVBToPython.ExtractTypeArguments(ref returnTypeText, out string genericPart, true, -1, -1);
                    this.DeclaredReturnTypeArguments = genericPart;
                }
                else
                {
                    this.DeclaredReturnTypeArguments = "";
                }
                this.ReturnArrayRank = "";
                if (!returnsTuple)
                {
                    int rankStart = returnTypeText.IndexOf('(');
                    if (rankStart > -1)
                    {
                        int rankEnd = StringSearch.MatchingBracket(returnTypeText, rankStart);
                        if (rankEnd > -1)
                        {
                            // ReturnArrayRank is the text from the first '(' through its matching
                            // bracket. It is left empty when no matching bracket is found.
                            this.ReturnArrayRank = returnTypeText.Substring(rankStart, 1 + rankEnd - rankStart);
                        }
                    }
                }
                string arrayPart = "";
                if (!returnsTuple)
                {
                    Functions.ExtractArrayBrackets(ref returnTypeText, out arrayPart, "");
                    if (arrayPart.Length > 0)
                    {
                        this.ReturnsArray = true;
                        this.DeclaredReturnArrayBrackets = arrayPart;
                    }
                }
                this.SetReturnType(returnTypeText);
                if (this.IsOperatorDeclaration)
                {
                    this.ConvertOperatorDeclaration(ref line);
                } else if (this.IsFunctionDeclaration)
                {
                    line = StringSearch.ReplaceText(line, Keywords.Function, "def", false, false, true);
                } else if (this.IsPropertyDeclaration)
                {
                    line = StringSearch.ReplaceText(line, Keywords.Property, "def", false, false, true);
                }
                // The "As" clause is removed using the return type as it was written, before any
                // generic or array parts were split off.
                line = StringSearch.ReplaceText(line, Keywords.As + " " + originalReturnType, "", false, false, true).TrimEnd(' ');
            }
            this.ReturnTypeName = returnTypeText;
            // Built after SetReturnType and the generic and array steps, so it sees the declared
            // return type fields of this declaration.
            this.returnConverter = new InitializerValueConverter(this.DeclaredReturnType, this.DeclaredReturnTypeArguments, this.DeclaredReturnArrayBrackets);
            if (this.IsPropertyDeclaration)
            {
                if (this.ParameterText.Length > 0)
                {
                    // A property with parameters is either an indexed default property (the Keywords.Default
                    // keyword is removed) or a parameterized property.
                    if (DeclarationLines.HasDefaultModifier(line))
                    {
                        this.IsDefaultProperty = true;
                        line = StringSearch.ReplaceAll(line, Keywords.Default + " ", "", false, true);
                    }
                    else
                    {
                        this.IsParameterizedProperty = true;
                    }
                }
                // A property without a parameter list is given "()" so that it reads as a method
                // header.
                if (!StringSearch.EndsWith(line, ')'))
                {
                    line = line + "()";
                }
            }
            // With type hints on, functions, properties and operators get the converted return
            // type. Non-constructor subs get "-> None", and constructors get no hint.
            if (Options.Python.IncludeTypeHints)
            {
                line = line + " -> " + ReturnTypeHint.ConvertTypeName(this.ReturnTypeName, this.ReturnTypeArguments, this.ReturnArrayRank, context, false);
            }
        }
        else if (Options.Python.IncludeTypeHints && !this.IsConstructorDeclaration)
        {
            line = line + " -> None";
        }
        line = line + ":";
        // A note is added when CodeModel reports more than one overload of this method name;
        // constructors, properties and operators are excluded.
        if (!this.IsConstructorDeclaration && !this.IsPropertyDeclaration && !this.IsOperatorDeclaration && this.MemberName.Length > 0 && CodeModel.Instance.OverloadCount(this.MemberName) > 1)
        {
            ConversionNotes.Add(ConversionMessageType.MethodOverloads);
        }
        if ((this.IsMustOverride || inInterface) && !isDelegate)
        {
            if (this.IsFunctionDeclaration)
            {
                // Both inserts use lineIndex + 1, so "pass" pushes "End Function" down and the
                // order becomes header, pass, End Function. Abstract properties get no body lines
                // here.
                lines.Insert(lineIndex + 1, "End Function");
                lines.Insert(lineIndex + 1, "pass");
                return;
            }
            if (!this.IsPropertyDeclaration)
            {
                lines.Insert(lineIndex + 1, "End Sub");
                lines.Insert(lineIndex + 1, "pass");
            }
        }
    }

    /// <summary>
    /// Appends a forwarding method to output for each distinct implemented name that differs from
    /// the member's own name. Each forwarder calls the real member through self. Parameterized
    /// properties and default properties get none. When an implemented name matches the member
    /// name, the private marking is removed from line once instead. parameters must hold at least
    /// parameterCount entries.
    /// </summary>
    public void WriteImplementationForwarders(ref string line, StringBuilder output, int parameterCount, List<NamedParameter> parameters)
    {
        if (this.IsParameterizedProperty || this.ImplementedNames == null)
        {
            return;
        }
        List<string> seenNames = new List<string>();
        bool privateMarkingRemoved = false;
        for (int i = 0; i < this.ImplementedNames.Count; i++)
        {
            string baseName;
            // Dotted names are reduced with WordSearch.WordBefore; undotted names are used whole.
            if (this.ImplementedNames[i].LastIndexOf('.') > -1)
            {
                baseName = WordSearch.WordBefore(this.ImplementedNames[i], -1);
            }
            else
            {
                baseName = this.ImplementedNames[i];
            }
            if (baseName == this.MemberName)
            {
                if (!privateMarkingRemoved)
                {
                    TransFunctions.RemovePrivateMarking(ref line);
                    privateMarkingRemoved = true;
                }
                continue;
            }
            // seenNames ensures each distinct base name produces at most one forwarder.
            if (!(baseName != this.MemberName) || seenNames.Contains(baseName))
            {
                continue;
            }
            seenNames.Add(baseName);
            string indent = StringSearch.LeadingWhitespace(line);
            string header = line;
            if (!this.IsDefaultProperty)
            {
                TransFunctions.RemovePrivateMarking(ref header);
            }
            // Forwarders always have a body, so the "abstract " marker and any trailing brace
            // block are removed from the copied header.
            if (this.IsMustOverride)
            {
                header = StringSearch.ReplaceAll(header, "abstract ", "", false, true);
                if (StringSearch.IsMatchEndingAt(header, -1, '}', true))
                {
                    int braceIndex = header.LastIndexOf('{');
                    if (braceIndex > -1)
                    {
                        header = header.Substring(0, braceIndex).TrimEnd(new char[0]);
                    }
                }
            }
            if (this.IsDefaultProperty)
            {
                continue;
            }
            string targetName = WordSearch.WordBefore(this.ImplementedNames[i], -1);
            int nameIndex = -1;
            // The name is replaced only when the header ends with "):" and the member name sits
            // directly before the matching '('. Otherwise no forwarder is written for this name.
            if (StringSearch.EndsWith(header, "):"))
            {
                int openParenIndex = StringSearch.MatchingBracket(header, header.Length - 2);
                if (openParenIndex > -1 && StringSearch.IsMatchEndingAt(header, openParenIndex - 1, this.MemberName, true, false, true))
                {
                    nameIndex = StringSearch.LastIndexOfWord(header, this.MemberName, openParenIndex, true);
                }
            }
            if (nameIndex <= -1)
            {
                continue;
            }
            if (this.IsPropertyDeclaration)
            {
                if (this.HasGetter)
                {
                    string getterHeader = StringSearch.ReplaceRange(header, nameIndex, this.MemberName.Length, PropertyAccessorNames.GetterName(targetName));
                    string getterForwarder = "\r\n" + getterHeader;
                    // The getter forwarder renames the header to GetterName of the implemented
                    // name and returns the result of calling the member's own getter through self.
                    getterForwarder = getterForwarder + "\r\n" + indent + StringSearch.IndentUnit + "return self." + PropertyAccessorNames.GetterName(this.MemberName) + "()";
                    output.Append(getterForwarder);
                }
                if (this.HasSetter)
                {
                    string setterHeader = StringSearch.ReplaceRange(header, nameIndex, this.MemberName.Length, PropertyAccessorNames.SetterName(targetName));
                    // ", value" is inserted just before the closing "):" so that the setter
                    // forwarder takes the new value and passes it on.
                    setterHeader = setterHeader.Insert(setterHeader.Length - 2, ", value");
                    string setterForwarder = "\r\n" + setterHeader;
                    setterForwarder = setterForwarder + "\r\n" + indent + StringSearch.IndentUnit + "self." + PropertyAccessorNames.SetterName(this.MemberName) + "(value)";
                    output.Append(setterForwarder);
                }
            }
            else
            {
                header = StringSearch.ReplaceRange(header, nameIndex, this.MemberName.Length, targetName);
                string forwarder = "\r\n" + header;
                if (this.IsFunctionDeclaration)
                {
                    // Example: member DoWork with parameters a and b forwarding to Run gives the
                    // renamed header, then an indented "return self.DoWork(a, b)". A sub gets the
                    // same call without "return".
                    forwarder = forwarder + "\r\n" + indent + StringSearch.IndentUnit + "return self." + this.MemberName + "(";
                }
                else
                {
                    forwarder = forwarder + "\r\n" + indent + StringSearch.IndentUnit + "self." + this.MemberName + "(";
                }
                for (int j = 0; j < parameterCount; j++)
                {
                    forwarder += parameters[j].Name;
                    if (j < parameterCount - 1)
                    {
                        forwarder += ", ";
                    }
                }
                forwarder += ")";
                output.Append(forwarder);
            }
        }
    }

    /// <summary>
    /// True only for a member that has none of the shared, IsConstructorDeclaration or other modifier flags.
    /// </summary>
    public bool HasNoModifiers => !this.IsSharedMember && !this.IsConstructorDeclaration && !this.IsOverridable && !this.IsOverride && !this.IsNotOverridable;

    /// <summary>
    /// Returns ReturnTypeName as last set by ConvertDeclaration, with any generic or array parts
    /// already removed.
    /// </summary>
    public string ReturnType => this.ReturnTypeName;
}
