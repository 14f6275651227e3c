using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

internal class MethodConverter : MemberHeader
{
    private InitializerValueConverter returnConverter;
    private List<string> staticLocalNames = new List<string>();
    private List<string> setterLines = new List<string>();
    private List<string> preSetterLines = new List<string>();

    public bool HasOptionalParameters { get; private set; }

    new public MethodConverter Copy
    {
        get
        {
            MethodConverter copy = (MethodConverter)base.Copy;
            copy.staticLocalNames = ListHelper.Clone(this.staticLocalNames, null);
            copy.setterLines = ListHelper.Clone(this.setterLines, null);
            copy.preSetterLines = ListHelper.Clone(this.preSetterLines, null);
            return copy;
        }
    }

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
            // Otherwise the expression after "return" is passed through the return-type converter.
            // The line changes only when the converter reports that it made a change.
            if (this.IsFunctionDeclaration || this.IsPropertyDeclaration || this.IsOperatorDeclaration)
            {
                int num = OrdinalSearch.IndexOf(line, "return");
                if (num > -1)
                {
                    string text = line.Substring(num + "return".Length).Trim();
                    if (this.returnConverter != null && this.returnConverter.TryConvert(ref text, "", false, false))
                    {
                        line = StringSearch.LeadingWhitespace(line) + "return " + text;
                    }
                }
            }
        }
    }

    public void AddStaticLocal(string name)
    {
        this.staticLocalNames.Add(name);
    }

    /// <summary>
    /// Static locals are renamed to method-name_local so that each method's statics get their own
    /// names, for example counter in Foo becomes Foo_counter. Nothing is renamed when the method
    /// has no name.
    /// </summary>
    public void RenameStaticLocals(ref string line)
    {
        if (this.staticLocalNames.Count > 0 && this.MemberName.Length > 0)
        {
            for (int i = 0; i < this.staticLocalNames.Count; i++)
            {
                line = StringSearch.ReplaceAll(line, this.staticLocalNames[i], this.MemberName + "_" + this.staticLocalNames[i], true, true);
            }
        }
    }

    public void CaptureSetterLine(ref string line, out bool captured)
    {
        captured = false;
        string text = line.TrimStart(new char[0]);
        if (!StringSearch.IsMatchAt(text, 0, CommentMarkers.CommentPrefix, true, true, true))
        {
            CommentMarkers.SplitComment(ref text, out string _);
        }
        if (this.InsideSetter && text != Keywords.EndSet)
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
                // If the next statement already starts with return, a bare return is enough here.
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
            line = StringSearch.LeadingWhitespace(line) + "return";
        }
    }

    public void ConvertPropertyHeader(ref string line, List<string> lines, int lineIndex, bool keepName, StringBuilder outsideLines)
    {
        this.preSetterLines.Clear();
        if (!this.InInterface && !this.IsMustOverride)
        {
            List<string> list = new List<string>();
            bool flag = false;
            bool flag2 = false;
            // Scans the lines after the property header: lines before a getter block go to the
            // output outside the property, lines before a setter block are kept for the setter,
            // and loose lines are pulled out and re-inserted after the end line.
            bool flag3 = false;
            bool flag4 = false;
            for (int i = lineIndex + 1; i < lines.Count; i++)
            {
                string text = lines[i].TrimEnd(new char[0]);
                string text2 = text.TrimStart(new char[0]);
                string _ = default(string);
                CommentMarkers.SplitComment(ref text2, out _);
                // A getter start flushes the pending loose lines to outsideLines, so they end up
                // outside the property body.
                if (!flag3 && DeclarationLines.IsGetterHeader(text2))
                {
                    foreach (string text3 in list)
                    {
                        outsideLines.Append("\r\n" + text3);
                    }
                    list.Clear();
                    flag = true;
                }
                else if (!flag3 && text2 == Keywords.EndGet)
                {
                    flag = false;
                    flag3 = true;
                }
                else if (!flag4 && DeclarationLines.IsSetterHeader(text2))
                {
                    this.preSetterLines.AddRange(list);
                    list.Clear();
                    flag2 = true;
                }
                else
                {
                    if (!flag4 && text2 == Keywords.EndSet)
                    {
                        flag2 = false;
                        flag4 = true;
                    }
                    else
                    {
                        // When the end line is reached after a getter or setter was seen, the held
                        // lines go back in right after it, in their original order, and the scan
                        // stops.
                        if ((flag3 || flag4) && text2 == Keywords.EndProperty)
                        {
                            int num = 0;
                            foreach (string value in list)
                            {
                                num++;
                                lines.Insert(i + num, value);
                            }
                            list.Clear();
                            break;
                        }
                        if (!flag && !flag2)
                        {
                            // Loose lines lose one indent level of four spaces; for example 12
                            // leading spaces become 8. Lines indented four or fewer keep their
                            // indentation.
                            int count = text.Length - text2.Length;
                            if (count > 4)
                            {
                                int num2 = count - 4;
                                text = new string(' ', num2) + text2;
                            }
                            list.Add(text);
                            // The line is marked "ignore" rather than removed, so later indexes
                            // into lines stay valid during this scan.
                            lines[i] = "ignore";
                        }
                    }
                }
            }
        }
        // A property that has a setter starts from an empty setter line list.
        if (this.HasSetter)
        {
            this.setterLines.Clear();
        }
        // Only the getter side is renamed, and only when the property name does not already start
        // with "get", which avoids renaming it twice.
        if (!this.HasGetter || StringSearch.IsMatchAt(this.MemberName, 0, "get", false, false, true))
        {
            return;
        }
        // When the header has no '(', the name search starts from the last character instead of
        // the parameter list.
        int num3 = line.IndexOf('(');
        int num4;
        if (num3 > -1)
        {
            num4 = TextOperations.LastIndexOf(line, this.MemberName, num3, false);
        }
        else
        {
            num4 = TextOperations.LastIndexOf(line, this.MemberName, line.Length - 1, false);
        }
        if (!keepName)
        {
            string text4;
            // An indexed default property (IsDefaultProperty) becomes a method named "get"; any other
            // property takes the name produced by GetterName.
            if (this.IsDefaultProperty)
            {
                text4 = "get";
            }
            else
            {
                text4 = PropertyAccessorNames.GetterName(this.MemberName);
            }
            line = StringSearch.ReplaceRange(line, num4, this.MemberName.Length, text4);
        }
        string text5 = "";
        // Looks ahead for a modifier line before the end of the property; only the listed exact
        // combinations of keyword and the Keywords.Get token count.
        for (int j = lineIndex + 1; j < lines.Count; j++)
        {
            string text6 = lines[j].Trim();
            if (StringSearch.IsMatchAt(text6, 0, Keywords.EndProperty, false, false, true) || text6 == Keywords.Get)
            {
                break;
            }
            if (text6 == Keywords.Public + " " + Keywords.Get || text6 == Keywords.Private + " " + Keywords.Get || text6 == Keywords.Friend + " " + Keywords.Get || text6 == Keywords.Protected + " " + Keywords.Get || text6 == Keywords.Protected + " " + Keywords.Friend + " " + Keywords.Get)
            {
                text5 = DeclarationLines.GetAccessModifiers(text6);
                break;
            }
        }
        if (text5.Length > 0)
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
        string text = this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank;
        if (this.HasGetter)
        {
            // An indexed default property becomes get(params) and set(params, value).
            if (this.IsDefaultProperty)
            {
                lineIndex = lineIndex + 1;
                if (this.InInterface)
                {
                    lines.Insert(lineIndex, Keywords.Function + " get(" + this.ParameterText + ") As " + text);
                }
                else
                {
                    lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " get(" + this.ParameterText + ") As " + text);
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
                        lines.Insert(lineIndex, Keywords.Function + " " + PropertyAccessorNames.GetterName(this.MemberName) + "(" + this.ParameterText + ") As " + text);
                    }
                    else
                    {
                        lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " " + PropertyAccessorNames.GetterName(this.MemberName) + "(" + this.ParameterText + ") As " + text);
                    }
                }
                else
                {
                    lineIndex = lineIndex + 1;
                    if (this.InInterface)
                    {
                        lines.Insert(lineIndex, Keywords.Function + " " + PropertyAccessorNames.GetterName(this.MemberName) + "() As " + text);
                    }
                    else
                    {
                        lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " " + PropertyAccessorNames.GetterName(this.MemberName) + "() As " + text);
                    }
                }
            }
        }
        if (!this.HasSetter)
        {
            return;
        }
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
    /// Writes the setter as a separate Sub. It does nothing unless this is a property that is
    /// abstract or has a setter.
    /// </summary>
    public void InsertSetterSub(List<string> lines, ref int lineIndex, bool isAbstract)
    {
        if (!this.IsPropertyDeclaration || (!(isAbstract || this.IsMustOverride) && !this.HasSetter))
        {
            return;
        }
        string text;
        if (this.SetterParameterName.Length > 0)
        {
            text = this.SetterParameterName;
        }
        else
        {
            text = "value";
        }
        string text2;
        // If SetterAccessModifier is empty, the setter access falls back to AccessModifier, the property access.
        if (this.SetterAccessModifier.Length > 0)
        {
            text2 = this.SetterAccessModifier;
        }
        else
        {
            text2 = this.AccessModifier;
        }
        string text3;
        if (text2.Length > 0)
        {
            if (this.IsSharedMember)
            {
                text3 = text2 + " " + Keywords.Shared + " ";
            }
            else
            {
                text3 = text2 + " ";
            }
        }
        else
        {
            if (this.IsSharedMember)
            {
                text3 = Keywords.Shared + " ";
            }
            else
            {
                text3 = "";
            }
        }
        if (this.IsOverridable)
        {
            text3 = text3 + Keywords.Overridable + " ";
        }
        if (this.IsNotOverridable)
        {
            text3 = text3 + Keywords.NotOverridable + " ";
        }
        if (this.IsOverride)
        {
            text3 = text3 + Keywords.Overrides + " ";
        }
        if (this.IsMustOverride)
        {
            text3 = text3 + Keywords.MustOverride + " ";
        }
        string text4 = this.ParameterText;
        // Default values are removed from the parameter text, because the setter adds value after
        // those parameters. For example "a As Integer = 1, b" becomes "a As Integer, b".
        if (this.IsParameterizedProperty)
        {
            text4 = StringSearch.ReplaceAll(text4, Keywords.Optional + " ", "", true, true);
            int num;
            while ((num = text4.IndexOf('=')) > -1)
            {
                // App.CancelConversion being set stops the setter generation at this point.
                if (App.CancelConversion)
                {
                    return;
                }
                // Drops the space before '=' so that removing from '=' up to the next comma leaves
                // no trailing space.
                if (text4[num - 1] == ' ')
                {
                    text4 = text4.Remove(num - 1, 1);
                    num--;
                }
                int num2;
                int num3 = OrdinalSearch.IndexOf(text4, ",", num);
                if (num3 > -1)
                {
                    num2 = num3;
                }
                else
                {
                    num2 = text4.Length;
                }
                if (num2 > -1)
                {
                    text4 = text4.Remove(num, num2 - num);
                    continue;
                }
                break;
            }
        }
        // Lines found before the setter block go directly above the setter header, and then the
        // list is cleared.
        foreach (string item in this.preSetterLines)
        {
            lineIndex = lineIndex + 1;
            lines.Insert(lineIndex, item);
        }
        this.preSetterLines.Clear();
        string item2;
        if (this.IsDefaultProperty)
        {
            item2 = text3 + "Sub set(" + text4 + ", ByVal " + text + " As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")";
        }
        else
        {
            item2 = text3 + "Sub " + PropertyAccessorNames.SetterName(this.MemberName) + "(" + (this.IsParameterizedProperty ? (text4 + ", ") : "") + "ByVal " + text + " As " + this.ReturnTypeName + this.ReturnTypeArguments + this.ReturnArrayRank + ")";
        }
        lineIndex = lineIndex + 1;
        lines.Insert(lineIndex, item2);
        // Abstract setters get a header only, with no body and no End Sub.
        if (isAbstract || this.IsMustOverride)
        {
            return;
        }
        foreach (string item3 in this.setterLines)
        {
            lineIndex = lineIndex + 1;
            lines.Insert(lineIndex, item3);
        }
        this.setterLines.Clear();
        lineIndex = lineIndex + 1;
        lines.Insert(lineIndex, "End Sub");
    }

    /// <summary>
    /// Operators that cannot be expressed this way, such as widening CType, Like, IsTrue, IsFalse,
    /// \ and ^, are reported and left unchanged.
    /// </summary>
    private void ConvertOperatorDeclaration(ref string line)
    {
        string text = DeclarationLines.GetOperatorSymbol(line);
        if ((StringSearch.CompareIgnoreCase(text, "CType") && StringSearch.IndexOfWord(line, "Widening Operator", 0, true) > -1) || StringSearch.CompareIgnoreCase(text, "Like") || StringSearch.CompareIgnoreCase(text, "IsTrue") || StringSearch.CompareIgnoreCase(text, "IsFalse") || StringSearch.IndexOfWord(line, Keywords.Operator + " \\", 0, true) > -1 || StringSearch.IndexOfWord(line, Keywords.Operator + " ^", 0, true) > -1)
        {
            ConversionNotes.Add(ConversionMessageType.OperatorOverloadNotConverted);
            return;
        }
        OperatorDeclarations.ConvertOperatorName(ref line);
        line = StringSearch.LeadingWhitespace(line) + "def " + line.TrimStart(new char[0]);
    }

    /// <summary>
    /// Converts a VB declaration line in place into a Python def header. It sets the parameter,
    /// return-type and property-kind state that the other methods in this class read.
    /// </summary>
    public void ConvertDeclaration(string attributeText, ref string line, bool inInterface, bool inModule, bool suppressShared, bool convertDefaults, List<string> parameterComments, List<string> lines, int lineIndex, bool isDelegate, ConversionPass.SharedPassContext context, out bool returnsTuple)
    {
        returnsTuple = false;
        parameterComments.Clear();
        this.ReadDeclaration(line, attributeText, inInterface, suppressShared, inModule);
        TransFunctions.RemoveMethodTypeParameters(ref line);
        line = StringSearch.ReplaceAll(line, "Async", "async", false, true);
        HelperClassesVBToPython.SetObjectReferenceCreation(ref line, out var _);
        // Modifier keywords are removed here, but their flags are kept so the setter header can
        // restore them later.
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
        // A shared or module Main keeps its attributes but is never marked static.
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
                markStatic = (this.IsConstructorDeclaration && (inModule || this.IsSharedMember));
            }
        }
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
        // num is the index just after '('; num2 is the last index inside the matching ')'. If the
        // parentheses are empty, num2 < num.
        int num = line.IndexOf('(') + 1;
        int num2 = StringSearch.MatchingBracket(line, num - 1) - 1;
        string text = line.Substring(num2 + 2);
        // Generic text after the closing parenthesis (for example an "As List(Of T)" part) is
        // converted before the parameters are processed.
        if (text.Trim().IndexOf('<') > -1)
        {
            HelperClassesVBToPython.ConvertAngleBracketsToOf(ref text);
            line = line.Substring(0, num2 + 2) + text;
        }
        if (num2 >= num)
        {
            int num3 = 1 + num2 - num;
            this.ParameterText = line.Substring(num, num3);
            string convertedParameters = HelperClassesVBToPython.ConvertParameters(this.ParameterText, out var hasOptional, convertDefaults, parameterComments, context);
            this.HasOptionalParameters = hasOptional;
            // Instance members and non-delegates get "self" as their first parameter, both when
            // the parameter list is empty and when it is not.
            if (!this.IsSharedMember && !isDelegate)
            {
                convertedParameters = "self, " + convertedParameters;
            }
            line = StringSearch.ReplaceRange(line, num, this.ParameterText.Length, convertedParameters);
            // The parameter count is the number of comma-separated entries, split by a helper that
            // is given the separator and false, and 0 when there are no parameters.
            this.ParameterCount = ((this.ParameterText.Length != 0) ? StringSearch.SplitOutside(this.ParameterText, ',', false).Length : 0);
        }
        else
        {
            this.ParameterText = "";
            if (!this.IsSharedMember && !isDelegate)
            {
                line = line.Insert(num, "self");
            }
            this.ParameterCount = 0;
        }
        if (this.IsPropertyDeclaration)
        {
            int num4 = StringSearch.IndexOfWord(line, Keywords.ReadOnly + " ", 0, true);
            // A modifier found inside round brackets does not count. With neither modifier, the
            // property has both a getter and a setter.
            if (num4 > -1 && !StringSearch.IsInside(line, num4, BracketKind.Round))
            {
                this.HasGetter = true;
                this.HasSetter = false;
                line = StringSearch.ReplaceAll(line, Keywords.ReadOnly + " ", "", false, true);
            }
            else
            {
                int num5 = StringSearch.IndexOfWord(line, Keywords.WriteOnly + " ", 0, true);
                if (num5 > -1 && !StringSearch.IsInside(line, num5, BracketKind.Round))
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
                // VB operator tokens are mapped to Python ones: Mod becomes % and = becomes ==.
                line = StringSearch.ReplaceAll(line, Keywords.Operator + " Mod", Keywords.Operator + " %", false, true);
                line = StringSearch.ReplaceAll(line, Keywords.Operator + " =", Keywords.Operator + " ==", false, true);
            }
            else
            {
                if (!this.IsFunctionDeclaration)
                {
                    line = StringSearch.ReplaceAll(line, Keywords.Sub + " ", "def ", false, true);
                }
            }
        }
        if (inInterface || this.IsMustOverride)
        {
            // In interfaces and abstract members, the name may be changed by the overload registry
            // before the line is emitted.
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
            string text2 = DeclarationLines.GetReturnType(line, out returnsTuple);
            // Tuple-returning methods are not converted. The header and its whole body are
            // commented out with the CommentPrefix prefix, and the method returns early.
            if (returnsTuple)
            {
                ConversionNotes.Add(ConversionMessageType.TupleReturningMethod);
                line = CommentMarkers.CommentPrefix + App.CurrentLine;
                if (lines != null)
                {
                    int num6 = MethodBlock.FindEndLine(lines, lineIndex);
                    if (num6 > -1)
                    {
                        for (int i = lineIndex + 1; i <= num6; i++)
                        {
                            lines[i] = CommentMarkers.CommentPrefix + lines[i];
                        }
                    }
                }
                return;
            }
            bool flag2;
            // A missing return type is treated as Object.
            if (text2.Length == 0)
            {
                text2 = "Object";
                flag2 = true;
            }
            else
            {
                flag2 = false;
            }
            if (flag2)
            {
                this.SetReturnType(text2);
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
                string text3 = text2;
                this.ReturnTypeArguments = GenericTypeParts.GetGenericPart(text2);
                if (this.ReturnTypeArguments.Length > 0)
                {
                    HelperClassesVBToPython.ExtractTypeArguments(ref text2, out string genericPart, true, -1, -1);
                    this.DeclaredReturnTypeArguments = genericPart;
                }
                else
                {
                    this.DeclaredReturnTypeArguments = "";
                }
                this.ReturnArrayRank = "";
                if (!returnsTuple)
                {
                    int num7 = text2.IndexOf('(');
                    if (num7 > -1)
                    {
                        int num8 = StringSearch.MatchingBracket(text2, num7);
                        if (num8 > -1)
                        {
                            this.ReturnArrayRank = text2.Substring(num7, 1 + num8 - num7);
                        }
                    }
                }
                string arrayPart = "";
                if (!returnsTuple)
                {
                    Functions.ExtractArrayBrackets(ref text2, out arrayPart, "");
                    if (arrayPart.Length > 0)
                    {
                        this.ReturnsArray = true;
                        this.DeclaredReturnArrayBrackets = arrayPart;
                    }
                }
                this.SetReturnType(text2);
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
                line = StringSearch.ReplaceText(line, Keywords.As + " " + text3, "", false, false, true).TrimEnd(' ');
            }
            this.ReturnTypeName = text2;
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
                // Properties always end up with a call-style header, so "()" is added when there
                // is no closing parenthesis.
                if (!StringSearch.EndsWith(line, ')'))
                {
                    line = line + "()";
                }
            }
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
        // Names declared more than once are reported as overloads. Shared methods, properties and
        // operators are skipped.
        if (!this.IsConstructorDeclaration && !this.IsPropertyDeclaration && !this.IsOperatorDeclaration && this.MemberName.Length > 0 && CodeModel.Instance.OverloadCount(this.MemberName) > 1)
        {
            ConversionNotes.Add(ConversionMessageType.MethodOverloads);
        }
        // An abstract or interface method gets a body of "pass" followed by its end line.
        // Inserting both at lineIndex+1 in reverse order puts "pass" first.
        if ((this.IsMustOverride || inInterface) && !isDelegate)
        {
            if (this.IsFunctionDeclaration)
            {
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
    /// For each interface member this one implements under a different name, writes a forwarding
    /// method into output. That method calls this member with the same arguments, so callers can
    /// use either name.
    /// </summary>
    public void WriteImplementationForwarders(ref string line, StringBuilder output, int parameterCount, List<NamedParameter> parameters)
    {
        if (this.IsParameterizedProperty || this.ImplementedNames == null)
        {
            return;
        }
        List<string> seenNames = new List<string>();
        bool flag = false;
        for (int i = 0; i < this.ImplementedNames.Count; i++)
        {
            string baseName;
            if (this.ImplementedNames[i].LastIndexOf('.') > -1)
            {
                baseName = WordSearch.WordBefore(this.ImplementedNames[i], -1);
            }
            else
            {
                baseName = this.ImplementedNames[i];
            }
            // An implemented name equal to this member's own name produces no forwarder; only the
            // line itself is changed, and only once.
            if (baseName == this.MemberName)
            {
                if (!flag)
                {
                    TransFunctions.RemovePrivateMarking(ref line);
                    flag = true;
                }
                continue;
            }
            if (!(baseName != this.MemberName) || seenNames.Contains(baseName))
            {
                continue;
            }
            seenNames.Add(baseName);
            string text = StringSearch.LeadingWhitespace(line);
            string text2 = line;
            if (!this.IsDefaultProperty)
            {
                TransFunctions.RemovePrivateMarking(ref text2);
            }
            if (this.IsMustOverride)
            {
                text2 = StringSearch.ReplaceAll(text2, "abstract ", "", false, true);
                if (StringSearch.IsMatchEndingAt(text2, -1, '}', true))
                {
                    int num = text2.LastIndexOf('{');
                    if (num > -1)
                    {
                        text2 = text2.Substring(0, num).TrimEnd(new char[0]);
                    }
                }
            }
            // Indexed default properties get no forwarding methods.
            if (this.IsDefaultProperty)
            {
                continue;
            }
            string targetName = WordSearch.WordBefore(this.ImplementedNames[i], -1);
            int num2 = -1;
            // The name is renamed only when it directly precedes the parameter list of a header
            // ending in "):". Otherwise the entry is skipped.
            if (StringSearch.EndsWith(text2, "):"))
            {
                int num3 = StringSearch.MatchingBracket(text2, text2.Length - 2);
                if (num3 > -1 && StringSearch.IsMatchEndingAt(text2, num3 - 1, this.MemberName, true, false, true))
                {
                    num2 = StringSearch.LastIndexOfWord(text2, this.MemberName, num3, true);
                }
            }
            if (num2 <= -1)
            {
                continue;
            }
            // A property forwards through its generated getter and setter methods, not under the
            // property name.
            if (this.IsPropertyDeclaration)
            {
                if (this.HasGetter)
                {
                    string text3 = text2;
                    text3 = StringSearch.ReplaceRange(text3, num2, this.MemberName.Length, PropertyAccessorNames.GetterName(targetName));
                    string text4 = "\r\n" + text3;
                    text4 = text4 + "\r\n" + text + StringSearch.IndentUnit + "return self." + PropertyAccessorNames.GetterName(this.MemberName) + "()";
                    output.Append(text4);
                }
                if (this.HasSetter)
                {
                    string text5 = text2;
                    text5 = StringSearch.ReplaceRange(text5, num2, this.MemberName.Length, PropertyAccessorNames.SetterName(targetName));
                    text5 = text5.Insert(text5.Length - 2, ", value");
                    string text6 = "\r\n" + text5;
                    text6 = text6 + "\r\n" + text + StringSearch.IndentUnit + "self." + PropertyAccessorNames.SetterName(this.MemberName) + "(value)";
                    output.Append(text6);
                }
            }
            else
            {
                text2 = StringSearch.ReplaceRange(text2, num2, this.MemberName.Length, targetName);
                string text7 = "\r\n" + text2;
                if (this.IsFunctionDeclaration)
                {
                    text7 = text7 + "\r\n" + text + StringSearch.IndentUnit + "return self." + this.MemberName + "(";
                }
                else
                {
                    text7 = text7 + "\r\n" + text + StringSearch.IndentUnit + "self." + this.MemberName + "(";
                }
                // Arguments come from the caller's parameter list; parameterCount must not exceed
                // parameters.Count.
                for (int j = 0; j < parameterCount; j++)
                {
                    text7 += parameters[j].Name;
                    if (j < parameterCount - 1)
                    {
                        text7 += ", ";
                    }
                }
                text7 += ")";
                output.Append(text7);
            }
        }
    }

    /// <summary>
    /// True only for a member that has none of the shared, IsConstructorDeclaration or other modifier flags.
    /// </summary>
    public bool HasNoModifiers => !this.IsSharedMember && !this.IsConstructorDeclaration && !this.IsOverridable && !this.IsOverride && !this.IsNotOverridable;

    public string ReturnType => this.ReturnTypeName;
}
