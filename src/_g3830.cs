using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

internal class _g3830 : Copyright_LorriVik_g2906
{
    private InitializerValueConverter returnConverter;
    private List<string> staticLocalNames = new List<string>();
    private List<string> setterLines = new List<string>();
    private List<string> preSetterLines = new List<string>();

    public bool _g3835 { get; private set; }

    new public _g3830 _g738
    {
        get
        {
            _g3830 @_g3830 = (_g3830)(object)base._g738;
            @_g3830.staticLocalNames = _g904._g738(this.staticLocalNames, null);
            @_g3830.setterLines = _g904._g738(this.setterLines, null);
            @_g3830.preSetterLines = _g904._g738(this.preSetterLines, null);
            return @_g3830;
        }
    }

    public void Copyright_LorriVik_g3836(ref string line)
    {
        // A return that names the method itself (the VB way of returning its own result) is
        // rewritten to return the value held in _g2952.
        if ((this.Copyright_LorriVik_g401 || this._g2930) && StringSearch.CompareIgnoreCase(line.Trim(), "return " + this._g2923))
        {
            line = StringSearch.LeadingWhitespace(line) + "return " + this._g2952 + ";";
        }
        else
        {
            // Otherwise the expression after "return" is passed through the return-type converter.
            // The line changes only when the converter reports that it made a change.
            if (this.Copyright_LorriVik_g401 || this._g403 || this._g2925)
            {
                int num = Copyright_LorriVik_g846._g857(line, "return");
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

    public void _g3837(string name)
    {
        this.staticLocalNames.Add(name);
    }

    /// <summary>
    /// Static locals are renamed to method-name_local so that each method's statics get their own
    /// names, for example counter in Foo becomes Foo_counter. Nothing is renamed when the method
    /// has no name.
    /// </summary>
    public void _g3838(ref string line)
    {
        if (this.staticLocalNames.Count > 0 && this._g2923.Length > 0)
        {
            for (int i = 0; i < this.staticLocalNames.Count; i++)
            {
                line = StringSearch.ReplaceAll(line, this.staticLocalNames[i], this._g2923 + "_" + this.staticLocalNames[i], true, true);
            }
        }
    }

    public void _g3839(ref string line, out bool captured)
    {
        captured = false;
        string text = line.TrimStart(new char[0]);
        if (!StringSearch.IsMatchAt(text, 0, _g292._g295, true, true, true))
        {
            _g292._g299(ref text, out string _);
        }
        if (this.Copyright_LorriVik_g2931 && text != Keywords.EndSet)
        {
            this.setterLines.Add(line);
            captured = true;
        }
    }

    /// <summary>
    /// An exit from a function, operator or property must still return something. It uses the named
    /// return variable when there is one, otherwise the value in _g2952. Subs get a bare return.
    /// </summary>
    public void _g3840(ref string line, Copyright_LorriVik_g4031._g4033 context)
    {
        if (this.Copyright_LorriVik_g401 || this._g2925 || this._g2930)
        {
            if (this._g2909.Length > 0)
            {
                // If the next statement already starts with return, a bare return is enough here.
                if (StringSearch.IsMatchAt(context.Copyright_LorriVik_g4036, 0, "return", true, false, true))
                {
                    line = StringSearch.LeadingWhitespace(line) + "return";
                }
                else
                {
                    line = StringSearch.LeadingWhitespace(line) + "return " + this._g2909;
                }
            }
            else
            {
                line = StringSearch.LeadingWhitespace(line) + "return " + this._g2952;
                // The fallback return value is used on this path, so the context flag _g3397 is
                // cleared.
                if (context._g4054)
                {
                    context._g4035._g3397 = false;
                }
            }
        }
        else
        {
            line = StringSearch.LeadingWhitespace(line) + "return";
        }
    }

    public void Copyright_LorriVik_g3841(ref string line, List<string> lines, int lineIndex, bool keepName, StringBuilder outsideLines)
    {
        this.preSetterLines.Clear();
        if (!this._g2913 && !this._g2915)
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
                _g292._g299(ref text2, out _);
                // A getter start flushes the pending loose lines to outsideLines, so they end up
                // outside the property body.
                if (!flag3 && _g3638._g3690(text2))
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
                else if (!flag4 && _g3638._g3689(text2))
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
        if (this._g2939)
        {
            this.setterLines.Clear();
        }
        // Only the getter side is renamed, and only when the property name does not already start
        // with "get", which avoids renaming it twice.
        if (!this._g2938 || StringSearch.IsMatchAt(this._g2923, 0, "get", false, false, true))
        {
            return;
        }
        // When the header has no '(', the name search starts from the last character instead of
        // the parameter list.
        int num3 = line.IndexOf('(');
        int num4;
        if (num3 > -1)
        {
            num4 = _g3054._g3112(line, this._g2923, num3, false);
        }
        else
        {
            num4 = _g3054._g3112(line, this._g2923, line.Length - 1, false);
        }
        if (!keepName)
        {
            string text4;
            // An indexed default property (_g2917) becomes a method named "get"; any other
            // property takes the name produced by _g1872.
            if (this._g2917)
            {
                text4 = "get";
            }
            else
            {
                text4 = _g1855._g1872(this._g2923);
            }
            line = StringSearch.ReplaceRange(line, num4, this._g2923.Length, text4);
        }
        string text5 = "";
        // Looks ahead for a modifier line before the end of the property; only the listed exact
        // combinations of keyword and the _g3245 token count.
        for (int j = lineIndex + 1; j < lines.Count; j++)
        {
            string text6 = lines[j].Trim();
            if (StringSearch.IsMatchAt(text6, 0, Keywords.EndProperty, false, false, true) || text6 == Keywords.Get)
            {
                break;
            }
            if (text6 == Keywords.Public + " " + Keywords.Get || text6 == Keywords.Private + " " + Keywords.Get || text6 == Keywords.Friend + " " + Keywords.Get || text6 == Keywords.Protected + " " + Keywords.Get || text6 == Keywords.Protected + " " + Keywords.Friend + " " + Keywords.Get)
            {
                text5 = _g3638.Copyright_LorriVik_g3701(text6);
                break;
            }
        }
        if (text5.Length > 0)
        {
            HelperClassesVBToPython.RemoveAccessModifiers(ref line);
        }
    }

    /// <summary>
    /// Inserts VB-style getter and setter headers after the current line, renamed through _g1872
    /// and _g1875. lineIndex moves forward past each inserted header so that later inserts go after
    /// it.
    /// </summary>
    public void _g3842(ref string line, List<string> lines, ref int lineIndex)
    {
        string text = this._g2918 + this._g2920 + this._g2919;
        if (this._g2938)
        {
            // An indexed default property becomes get(params) and set(params, value).
            if (this._g2917)
            {
                lineIndex = lineIndex + 1;
                if (this._g2913)
                {
                    lines.Insert(lineIndex, Keywords.Function + " get(" + this.Copyright_LorriVik_g2921 + ") As " + text);
                }
                else
                {
                    lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " get(" + this.Copyright_LorriVik_g2921 + ") As " + text);
                }
            }
            else
            {
                // A parameterized property (_g2940) keeps its parameters in the accessor
                // signature.
                if (this._g2940)
                {
                    lineIndex = lineIndex + 1;
                    if (this._g2913)
                    {
                        lines.Insert(lineIndex, Keywords.Function + " " + _g1855._g1872(this._g2923) + "(" + this.Copyright_LorriVik_g2921 + ") As " + text);
                    }
                    else
                    {
                        lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " " + _g1855._g1872(this._g2923) + "(" + this.Copyright_LorriVik_g2921 + ") As " + text);
                    }
                }
                else
                {
                    lineIndex = lineIndex + 1;
                    if (this._g2913)
                    {
                        lines.Insert(lineIndex, Keywords.Function + " " + _g1855._g1872(this._g2923) + "() As " + text);
                    }
                    else
                    {
                        lines.Insert(lineIndex, Keywords.MustOverride + " " + Keywords.Function + " " + _g1855._g1872(this._g2923) + "() As " + text);
                    }
                }
            }
        }
        if (!this._g2939)
        {
            return;
        }
        if (this._g2917)
        {
            lineIndex = lineIndex + 1;
            // When _g2913 is set, the _g3262 keyword and the access prefix (_g2910) are left off
            // the header.
            if (this._g2913)
            {
                lines.Insert(lineIndex, Keywords.Sub + " set(" + this.Copyright_LorriVik_g2921 + ", ByVal value As " + this._g2918 + this._g2920 + this._g2919 + ")");
            }
            else
            {
                lines.Insert(lineIndex, ((this._g2910.Length > 0) ? (this._g2910 + " ") : "") + Keywords.MustOverride + " " + Keywords.Sub + " set(" + this.Copyright_LorriVik_g2921 + ", ByVal value As " + this._g2918 + this._g2920 + this._g2919 + ")");
            }
        }
        else
        {
            if (this._g2940)
            {
                lineIndex = lineIndex + 1;
                if (this._g2913)
                {
                    lines.Insert(lineIndex, Keywords.Sub + " " + _g1855._g1875(this._g2923) + "(" + this.Copyright_LorriVik_g2921 + ", ByVal value As " + this._g2918 + this._g2920 + this._g2919 + ")");
                }
                else
                {
                    lines.Insert(lineIndex, ((this._g2910.Length > 0) ? (this._g2910 + " ") : "") + Keywords.MustOverride + " " + Keywords.Sub + " " + _g1855._g1875(this._g2923) + "(" + this.Copyright_LorriVik_g2921 + ", ByVal value As " + this._g2918 + this._g2920 + this._g2919 + ")");
                }
            }
            else
            {
                lineIndex = lineIndex + 1;
                if (this._g2913)
                {
                    lines.Insert(lineIndex, Keywords.Sub + " " + _g1855._g1875(this._g2923) + "(ByVal value As " + this._g2918 + this._g2920 + this._g2919 + ")");
                }
                else
                {
                    lines.Insert(lineIndex, ((this._g2910.Length > 0) ? (this._g2910 + " ") : "") + Keywords.MustOverride + " " + Keywords.Sub + " " + _g1855._g1875(this._g2923) + "(ByVal value As " + this._g2918 + this._g2920 + this._g2919 + ")");
                }
            }
        }
    }

    /// <summary>
    /// Writes the setter as a separate Sub. It does nothing unless this is a property that is
    /// abstract or has a setter.
    /// </summary>
    public void _g3843(List<string> lines, ref int lineIndex, bool isAbstract)
    {
        if (!this._g403 || (!(isAbstract || this._g2915) && !this._g2939))
        {
            return;
        }
        string text;
        if (this._g2932.Length > 0)
        {
            text = this._g2932;
        }
        else
        {
            text = "value";
        }
        string text2;
        // If _g2914 is empty, the setter access falls back to _g2910, the property access.
        if (this._g2914.Length > 0)
        {
            text2 = this._g2914;
        }
        else
        {
            text2 = this._g2910;
        }
        string text3;
        if (text2.Length > 0)
        {
            if (this._g167)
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
            if (this._g167)
            {
                text3 = Keywords.Shared + " ";
            }
            else
            {
                text3 = "";
            }
        }
        if (this.Copyright_LorriVik_g2916)
        {
            text3 = text3 + Keywords.Overridable + " ";
        }
        if (this.Copyright_LorriVik_g2911)
        {
            text3 = text3 + Keywords.NotOverridable + " ";
        }
        if (this._g2912)
        {
            text3 = text3 + Keywords.Overrides + " ";
        }
        if (this._g2915)
        {
            text3 = text3 + Keywords.MustOverride + " ";
        }
        string text4 = this.Copyright_LorriVik_g2921;
        // Default values are removed from the parameter text, because the setter adds value after
        // those parameters. For example "a As Integer = 1, b" becomes "a As Integer, b".
        if (this._g2940)
        {
            text4 = StringSearch.ReplaceAll(text4, Keywords.Optional + " ", "", true, true);
            int num;
            while ((num = text4.IndexOf('=')) > -1)
            {
                // App._g64 being set stops the setter generation at this point.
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
                int num3 = Copyright_LorriVik_g846._g857(text4, ",", num);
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
        if (this._g2917)
        {
            item2 = text3 + "Sub set(" + text4 + ", ByVal " + text + " As " + this._g2918 + this._g2920 + this._g2919 + ")";
        }
        else
        {
            item2 = text3 + "Sub " + _g1855._g1875(this._g2923) + "(" + (this._g2940 ? (text4 + ", ") : "") + "ByVal " + text + " As " + this._g2918 + this._g2920 + this._g2919 + ")";
        }
        lineIndex = lineIndex + 1;
        lines.Insert(lineIndex, item2);
        // Abstract setters get a header only, with no body and no End Sub.
        if (isAbstract || this._g2915)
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
        string text = _g3638.Copyright_LorriVik_g3681(line);
        if ((StringSearch.CompareIgnoreCase(text, "CType") && StringSearch.IndexOfWord(line, "Widening Operator", 0, true) > -1) || StringSearch.CompareIgnoreCase(text, "Like") || StringSearch.CompareIgnoreCase(text, "IsTrue") || StringSearch.CompareIgnoreCase(text, "IsFalse") || StringSearch.IndexOfWord(line, Keywords.Operator + " \\", 0, true) > -1 || StringSearch.IndexOfWord(line, Keywords.Operator + " ^", 0, true) > -1)
        {
            ConversionNotes.Add(ConversionMessageType.OperatorOverloadNotConverted);
            return;
        }
        _g554._g555(ref line);
        line = StringSearch.LeadingWhitespace(line) + "def " + line.TrimStart(new char[0]);
    }

    /// <summary>
    /// Converts a VB declaration line in place into a Python def header. It sets the parameter,
    /// return-type and property-kind state that the other methods in this class read.
    /// </summary>
    public void _g3845(string attributeText, ref string line, bool inInterface, bool inModule, bool suppressShared, bool convertDefaults, List<string> parameterComments, List<string> lines, int lineIndex, bool isDelegate, Copyright_LorriVik_g4031._g4033 context, out bool returnsTuple)
    {
        returnsTuple = false;
        parameterComments.Clear();
        this.Copyright_LorriVik_g2941(line, attributeText, inInterface, suppressShared, inModule);
        TransFunctions._g3539(ref line);
        line = StringSearch.ReplaceAll(line, "Async", "async", false, true);
        HelperClassesVBToPython.SetObjectReferenceCreation(ref line, out var _);
        // Modifier keywords are removed here, but their flags are kept so the setter header can
        // restore them later.
        if (this._g2915)
        {
            line = StringSearch.ReplaceAll(line, Keywords.MustOverride + " ", "", false, true);
        }
        if (this._g2912)
        {
            line = StringSearch.ReplaceAll(line, Keywords.Overrides + " ", "", false, true);
        }
        if (this.Copyright_LorriVik_g2911)
        {
            line = StringSearch.ReplaceAll(line, Keywords.NotOverridable + " ", "", false, true);
        }
        if (this.Copyright_LorriVik_g2916)
        {
            line = StringSearch.ReplaceAll(line, Keywords.Overridable + " ", "", false, true);
        }
        line = StringSearch.ReplaceAll(line, Keywords.Delegate + " ", "delegate ", false, true);
        bool markStatic = false;
        // A shared or module Main keeps its attributes but is never marked static.
        if ((this._g167 || inModule) && !inInterface && (StringSearch.IndexOfWord(line, "Sub Main", 0, false) > -1 || (StringSearch.IndexOfWord(line, "Function Main", 0, false) > -1 && StringSearch.IndexOfWord(line, "As Integer", 0, true) > -1)))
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
                markStatic = (this._g2924 && (inModule || this._g167));
            }
        }
        if (inModule && !inInterface && !suppressShared && StringSearch.IndexOfWord(line, Keywords.Shared + " ", 0, true) == -1)
        {
            TransFunctions._g3497(ref line, markStatic);
        }
        else
        {
            if (this._g167)
            {
                line = StringSearch.ReplaceAll(line, Keywords.Shared + " ", "", false, true);
            }
        }
        TransFunctions._g3520(ref line);
        // num is the index just after '('; num2 is the last index inside the matching ')'. If the
        // parentheses are empty, num2 < num.
        int num = line.IndexOf('(') + 1;
        int num2 = StringSearch.MatchingBracket(line, num - 1) - 1;
        string text = line.Substring(num2 + 2);
        // Generic text after the closing parenthesis (for example an "As List(Of T)" part) is
        // converted before the parameters are processed.
        if (text.Trim().IndexOf('<') > -1)
        {
            HelperClassesVBToPython._g3543(ref text);
            line = line.Substring(0, num2 + 2) + text;
        }
        if (num2 >= num)
        {
            int num3 = 1 + num2 - num;
            this.Copyright_LorriVik_g2921 = line.Substring(num, num3);
            string convertedParameters = HelperClassesVBToPython._g3963(this.Copyright_LorriVik_g2921, out var hasOptional, convertDefaults, parameterComments, context);
            this._g3835 = hasOptional;
            // Instance members and non-delegates get "self" as their first parameter, both when
            // the parameter list is empty and when it is not.
            if (!this._g167 && !isDelegate)
            {
                convertedParameters = "self, " + convertedParameters;
            }
            line = StringSearch.ReplaceRange(line, num, this.Copyright_LorriVik_g2921.Length, convertedParameters);
            // The parameter count is the number of comma-separated entries, split by a helper that
            // is given the separator and false, and 0 when there are no parameters.
            this._g2937 = ((this.Copyright_LorriVik_g2921.Length != 0) ? StringSearch.SplitOutside(this.Copyright_LorriVik_g2921, ',', false).Length : 0);
        }
        else
        {
            this.Copyright_LorriVik_g2921 = "";
            if (!this._g167 && !isDelegate)
            {
                line = line.Insert(num, "self");
            }
            this._g2937 = 0;
        }
        if (this._g403)
        {
            int num4 = StringSearch.IndexOfWord(line, Keywords.ReadOnly + " ", 0, true);
            // A modifier found inside round brackets does not count. With neither modifier, the
            // property has both a getter and a setter.
            if (num4 > -1 && !StringSearch.IsInside(line, num4, BracketKind.Round))
            {
                this._g2938 = true;
                this._g2939 = false;
                line = StringSearch.ReplaceAll(line, Keywords.ReadOnly + " ", "", false, true);
            }
            else
            {
                int num5 = StringSearch.IndexOfWord(line, Keywords.WriteOnly + " ", 0, true);
                if (num5 > -1 && !StringSearch.IsInside(line, num5, BracketKind.Round))
                {
                    this._g2939 = true;
                    this._g2938 = false;
                    line = StringSearch.ReplaceAll(line, Keywords.WriteOnly + " ", "", false, true);
                }
                else
                {
                    this._g2938 = true;
                    this._g2939 = true;
                }
            }
        }
        else
        {
            if (this._g2925)
            {
                // VB operator tokens are mapped to Python ones: Mod becomes % and = becomes ==.
                line = StringSearch.ReplaceAll(line, Keywords.Operator + " Mod", Keywords.Operator + " %", false, true);
                line = StringSearch.ReplaceAll(line, Keywords.Operator + " =", Keywords.Operator + " ==", false, true);
            }
            else
            {
                if (!this.Copyright_LorriVik_g401)
                {
                    line = StringSearch.ReplaceAll(line, Keywords.Sub + " ", "def ", false, true);
                }
            }
        }
        if (inInterface || this._g2915)
        {
            // In interfaces and abstract members, the name may be changed by the overload registry
            // before the line is emitted.
            if (this._g2923.Length > 0 && !this._g2924 && !this._g2925 && !this._g403 && !isDelegate && CodeModel.Instance.TryGetRenamedMethod(out string newName, out RenameKind renameKind))
            {
                if (renameKind != 0)
                {
                    CodeModel.Instance.RegisterRename(this._g2923, renameKind);
                }
                line = StringSearch.ReplaceAll(line, this._g2923, newName, false, true);
            }
        }
        if (this.Copyright_LorriVik_g401 || this._g403 || this._g2925)
        {
            string text2 = _g3638._g3683(line, out returnsTuple);
            // Tuple-returning methods are not converted. The header and its whole body are
            // commented out with the _g295 prefix, and the method returns early.
            if (returnsTuple)
            {
                ConversionNotes.Add(ConversionMessageType.TupleReturningMethod);
                line = _g292._g295 + App.Copyright_LorriVik_g1;
                if (lines != null)
                {
                    int num6 = _g3750.Copyright_LorriVik_g3766(lines, lineIndex);
                    if (num6 > -1)
                    {
                        for (int i = lineIndex + 1; i <= num6; i++)
                        {
                            lines[i] = _g292._g295 + lines[i];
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
                this._g2953(text2);
                if (this._g2925)
                {
                    this.ConvertOperatorDeclaration(ref line);
                } else if (this.Copyright_LorriVik_g401)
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
                this._g2920 = _g1814.Copyright_LorriVik_g1831(text2);
                if (this._g2920.Length > 0)
                {
                    HelperClassesVBToPython.ExtractTypeArguments(ref text2, out string genericPart, true, -1, -1);
                    this._g2935 = genericPart;
                }
                else
                {
                    this._g2935 = "";
                }
                this._g2919 = "";
                if (!returnsTuple)
                {
                    int num7 = text2.IndexOf('(');
                    if (num7 > -1)
                    {
                        int num8 = StringSearch.MatchingBracket(text2, num7);
                        if (num8 > -1)
                        {
                            this._g2919 = text2.Substring(num7, 1 + num8 - num7);
                        }
                    }
                }
                string arrayPart = "";
                if (!returnsTuple)
                {
                    Functions.ExtractArrayBrackets(ref text2, out arrayPart, "");
                    if (arrayPart.Length > 0)
                    {
                        this._g2254 = true;
                        this.Copyright_LorriVik_g2936 = arrayPart;
                    }
                }
                this._g2953(text2);
                if (this._g2925)
                {
                    this.ConvertOperatorDeclaration(ref line);
                } else if (this.Copyright_LorriVik_g401)
                {
                    line = StringSearch.ReplaceText(line, Keywords.Function, "def", false, false, true);
                } else if (this._g403)
                {
                    line = StringSearch.ReplaceText(line, Keywords.Property, "def", false, false, true);
                }
                line = StringSearch.ReplaceText(line, Keywords.As + " " + text3, "", false, false, true).TrimEnd(' ');
            }
            this._g2918 = text2;
            this.returnConverter = new InitializerValueConverter(this._g2933, this._g2935, this.Copyright_LorriVik_g2936);
            if (this._g403)
            {
                if (this.Copyright_LorriVik_g2921.Length > 0)
                {
                    // A property with parameters is either an indexed default property (the _g3198
                    // keyword is removed) or a parameterized property.
                    if (_g3638._g3673(line))
                    {
                        this._g2917 = true;
                        line = StringSearch.ReplaceAll(line, Keywords.Default + " ", "", false, true);
                    }
                    else
                    {
                        this._g2940 = true;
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
                line = line + " -> " + Copyright_LorriVik_g4226._g4227(this._g2918, this._g2920, this._g2919, context, false);
            }
        }
        else if (Options.Python.IncludeTypeHints && !this._g2924)
        {
            line = line + " -> None";
        }
        line = line + ":";
        // Names declared more than once are reported as overloads. Shared methods, properties and
        // operators are skipped.
        if (!this._g2924 && !this._g403 && !this._g2925 && this._g2923.Length > 0 && CodeModel.Instance.OverloadCount(this._g2923) > 1)
        {
            ConversionNotes.Add(ConversionMessageType.MethodOverloads);
        }
        // An abstract or interface method gets a body of "pass" followed by its end line.
        // Inserting both at lineIndex+1 in reverse order puts "pass" first.
        if ((this._g2915 || inInterface) && !isDelegate)
        {
            if (this.Copyright_LorriVik_g401)
            {
                lines.Insert(lineIndex + 1, "End Function");
                lines.Insert(lineIndex + 1, "pass");
                return;
            }
            if (!this._g403)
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
    public void Copyright_LorriVik_g3846(ref string line, StringBuilder output, int parameterCount, List<_g4027> parameters)
    {
        if (this._g2940 || this._g2922 == null)
        {
            return;
        }
        List<string> seenNames = new List<string>();
        bool flag = false;
        for (int i = 0; i < this._g2922.Count; i++)
        {
            string baseName;
            if (this._g2922[i].LastIndexOf('.') > -1)
            {
                baseName = _g1842._g1848(this._g2922[i], -1);
            }
            else
            {
                baseName = this._g2922[i];
            }
            // An implemented name equal to this member's own name produces no forwarder; only the
            // line itself is changed, and only once.
            if (baseName == this._g2923)
            {
                if (!flag)
                {
                    TransFunctions.Copyright_LorriVik_g3496(ref line);
                    flag = true;
                }
                continue;
            }
            if (!(baseName != this._g2923) || seenNames.Contains(baseName))
            {
                continue;
            }
            seenNames.Add(baseName);
            string text = StringSearch.LeadingWhitespace(line);
            string text2 = line;
            if (!this._g2917)
            {
                TransFunctions.Copyright_LorriVik_g3496(ref text2);
            }
            if (this._g2915)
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
            if (this._g2917)
            {
                continue;
            }
            string targetName = _g1842._g1848(this._g2922[i], -1);
            int num2 = -1;
            // The name is renamed only when it directly precedes the parameter list of a header
            // ending in "):". Otherwise the entry is skipped.
            if (StringSearch.EndsWith(text2, "):"))
            {
                int num3 = StringSearch.MatchingBracket(text2, text2.Length - 2);
                if (num3 > -1 && StringSearch.IsMatchEndingAt(text2, num3 - 1, this._g2923, true, false, true))
                {
                    num2 = StringSearch.LastIndexOfWord(text2, this._g2923, num3, true);
                }
            }
            if (num2 <= -1)
            {
                continue;
            }
            // A property forwards through its generated getter and setter methods, not under the
            // property name.
            if (this._g403)
            {
                if (this._g2938)
                {
                    string text3 = text2;
                    text3 = StringSearch.ReplaceRange(text3, num2, this._g2923.Length, _g1855._g1872(targetName));
                    string text4 = "\r\n" + text3;
                    text4 = text4 + "\r\n" + text + StringSearch.IndentUnit + "return self." + _g1855._g1872(this._g2923) + "()";
                    output.Append(text4);
                }
                if (this._g2939)
                {
                    string text5 = text2;
                    text5 = StringSearch.ReplaceRange(text5, num2, this._g2923.Length, _g1855._g1875(targetName));
                    text5 = text5.Insert(text5.Length - 2, ", value");
                    string text6 = "\r\n" + text5;
                    text6 = text6 + "\r\n" + text + StringSearch.IndentUnit + "self." + _g1855._g1875(this._g2923) + "(value)";
                    output.Append(text6);
                }
            }
            else
            {
                text2 = StringSearch.ReplaceRange(text2, num2, this._g2923.Length, targetName);
                string text7 = "\r\n" + text2;
                if (this.Copyright_LorriVik_g401)
                {
                    text7 = text7 + "\r\n" + text + StringSearch.IndentUnit + "return self." + this._g2923 + "(";
                }
                else
                {
                    text7 = text7 + "\r\n" + text + StringSearch.IndentUnit + "self." + this._g2923 + "(";
                }
                // Arguments come from the caller's parameter list; parameterCount must not exceed
                // parameters.Count.
                for (int j = 0; j < parameterCount; j++)
                {
                    text7 += parameters[j]._g652;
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
    /// True only for a member that has none of the shared, _g2924 or other modifier flags.
    /// </summary>
    public bool _g3847 => !this._g167 && !this._g2924 && !this.Copyright_LorriVik_g2916 && !this._g2912 && !this.Copyright_LorriVik_g2911;

    public string _g3848 => this._g2918;
}
