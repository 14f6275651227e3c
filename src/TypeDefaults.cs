/*
 * Supplies the default-value text written for a declared type and splits one VB parameter
 * declaration into passing mode, name, type and flags. It also finds the closing line of a block
 * opened by a line that ends with an inline Function(...) or Sub(...) header. The string overload
 * of DefaultValue hands recognised built-in types to the enum overload and then checks a few named
 * cases. FindBlockEnd walks the following lines with a nesting counter chosen by the keyword the
 * header line starts with. It uses EndsWithLambdaHeader both to qualify the header line and, in
 * its last branch, to count nested lambdas.
 */
using System.Collections.Generic;

internal static class TypeDefaults
{
    /// <summary>
    /// Returns the output literal for a built-in type's default. Each numeric kind gives "0", and
    /// anything without a case, including BuiltInType.None, gives "None".
    /// </summary>
    public static string DefaultValue(BuiltInType type)
    {
        // Every type matched by BuiltInTypeTables.IsIntegralType defaults to "0" before the switch is reached.
        if(BuiltInTypeTables.IsIntegralType(type))
            return "0";
        switch(type)
        {
            case BuiltInType.String:
                return "None";
            case BuiltInType.Double:
                return "0";
            case BuiltInType.Float:
                return "0";
            case BuiltInType.Boolean:
                return "False";
            case BuiltInType.Object:
                return "None";
            case BuiltInType.Char:
                // The escaped C# literal produces a quoted backslash-zero character literal.
                return "'\\0'";
            case BuiltInType.Decimal:
                return "0";
            case BuiltInType.IntPtr:
                return "0";
            case BuiltInType.UIntPtr:
                return "0";
            case BuiltInType.Date:
                return "new System.DateTime()";
            default:
                return "None";
        }
    }

    /// <summary>
    /// If skipIntrinsic is false, any type that BuiltInTypeTables.BuiltInTypeOf recognises is handled by the enum
    /// overload first. Only unrecognised names fall through to the checks below.
    /// </summary>
    public static string DefaultValue(string typeName, string typeArguments, bool skipIntrinsic)
    {
        if(!skipIntrinsic)
        {
            BuiltInType type = BuiltInTypeTables.BuiltInTypeOf(typeName);
            if(type != BuiltInType.None)
                return DefaultValue(type);
        }
        // BigInteger is matched only by its exact full or short name.
        if(typeName == "System.Numerics.BigInteger" || typeName == "BigInteger")
            return "0";
        // System.Nullable yields None only when type arguments are given; without them it falls
        // through to the later checks.
        if(typeName == "System.Nullable" && typeArguments.Length > 0)
            return "None";
        // Structure types are checked before enums, so a name that both checks accept gets a
        // constructor call rather than "0".
        if(FrameworkTypes.IsStructureType(typeName))
            return "new " + typeName + "()";
        if(EnumRegistry.IsEnum(typeName))
            return "0";
        return "None";
    }

    /// <summary>
    /// Example, assuming neither extraction call changes the text: "Optional count As Integer = 5"
    /// loses "Optional " and the default after '=', and gets "ByVal " prefixed. It then splits into
    /// ByVal, count, As, Integer, giving passing "", name "count", type "Integer" and isOptional
    /// true. The default value itself is discarded.
    /// </summary>
    public static void ParseParameter(string parameterText, out string passing, out string name, out string typeName, out string arraySuffix, out bool isOptional, out bool isParamArray, out string attributes)
    {
        attributes = "";
        arraySuffix = "";
        parameterText = parameterText.Trim();
        // A parameter counts as a tuple when it contains "(" and the keyword held in Keywords.As
        // is followed by " (". Attribute and array-suffix extraction are skipped for tuples.
        var isTuple = parameterText.IndexOf('(') > -1 && StringSearch.IndexOfOutsideLiterals(parameterText, Keywords.As + " (", 0, false, true) > -1;
        if(isTuple)
            ConversionNotes.Add(ConversionMessageType.TupleVariable);
        if(!isTuple)
            HelperClassesVBToPython.ExtractTypeArguments(ref parameterText, out attributes, true, -1, -1);

        if(StringSearch.IndexOfWord(parameterText, Keywords.Optional + " ", 0, true) > -1)
        {
            isOptional = true;
            parameterText = StringSearch.ReplaceText(parameterText, Keywords.Optional + " ", "", false, false, true);
            int equalsPos = parameterText.IndexOf('=');
            if(equalsPos > 0)
                parameterText = parameterText.Substring(0, equalsPos).Trim();
        }
        else 
            isOptional = false;

        if(StringSearch.IndexOfWord(parameterText, Keywords.ParamArray, 0, true) > -1)
        {
            isParamArray = true;
            parameterText = StringSearch.ReplaceText(parameterText, Keywords.ParamArray + " ", "", false, false, true);
        }
        else
            isParamArray = false;

        // If the text has neither passing keyword, Keywords.ByVal is prefixed. After that, arr[0]
        // is always a passing keyword and arr[1] is the name.
        if(!StringSearch.IsMatchAt(parameterText, 0, Keywords.ByRef, false, false, true) && !StringSearch.IsMatchAt(parameterText, 0, Keywords.ByVal, false, false, true))
            parameterText = Keywords.ByVal + " " + parameterText;

        if(!isTuple)
            Functions.ExtractArrayBrackets(ref parameterText, out arraySuffix, "");
        
        string[] arr = StringSearch.SplitOutside(parameterText, ' ', false);
        // Only ByRef maps to "ref". ByVal, including the prefixed one, gives an empty passing
        // string.
        if(arr[0].Trim() == Keywords.ByRef)
            passing = "ref";
        else
            passing = "";
        // Any split other than four parts, such as "ByVal x" with no As clause, takes arr[1] as
        // the name and falls back to type Object.
        if(arr.Length == 4)
        {
            name = arr[1].Trim();
            typeName = arr[3].Trim();
        }
        else
        {
            name = arr[1].Trim();
            typeName = "Object";
        }
    }

    /// <summary>
    /// Returns true with endIndex set to the closing line when the line ends with an inline
    /// Function(...) or Sub(...) header and a matching close is found below it. It returns false
    /// with endIndex -1 when the header test fails, the lines run out, or conversion is cancelled.
    /// </summary>
    public static bool FindBlockEnd(ref string line, List<string> lines, int lineIndex, out int endIndex)
    {
        endIndex = -1;
        bool isFunctionLambda, isSubLambda;
        if(EndsWithLambdaHeader(line, out isFunctionLambda, out isSubLambda))
        {
            // The block kind follows the keyword at the start of the header line, not the lambda.
            // An If or ElseIf line closes at End If, a While line at End While, a Do While or Do
            // Until line at Loop, and anything else at End Function or End Sub.
            if(StringSearch.IsMatchAt(line, 0, Keywords.If, true, false, true) || StringSearch.IsMatchAt(line, 0, Keywords.ElseIf, true, false, true))
            {
                // The depth starts at 1 for the block the header line opens. Each nested opener
                // adds 1 and each closer subtracts 1, and the closer that brings it to 0 is the
                // answer.
                int indentation = 1;
                for(int i = lineIndex + 1; i < lines.Count; i++)
                {
                    string current = lines[i].Trim();
                    // Blank lines, lines starting with CommentMarkers.CommentMarker (matched at the start of the
                    // trimmed line), lines starting with "#" and "ignore" placeholder lines are
                    // not counted.
                    if(current.Length > 0 && !StringSearch.IsMatchAt(current, 0, CommentMarkers.CommentMarker, false, true, true) && current.TrimStart()[0] != '#' && current != "ignore")
                    {
                        string comment;
                        CommentMarkers.SplitComment(ref current, out comment);
                        // If App.CancelConversion is set after the comment split, the search stops with false.
                        if(App.CancelConversion)
                            return false;
                        if(StringSearch.IsMatchAt(current, 0, Keywords.If, false, false, true))
                            indentation++;
                        else if(StringSearch.IsMatchAt(current, 0, Keywords.EndIf, false, false, true))
                        {
                            indentation--;
                            if(indentation == 0)
                            {
                                endIndex = i;
                                return true;
                            }
                        }
                    }
                }
            }
            else if(StringSearch.IsMatchAt(line, 0, Keywords.While, true, false, true))
            {
                int indentation = 1;
            	for(int i = lineIndex + 1; i < lines.Count; i++)
            	{
                    string current = lines[i].Trim();
                    if(current.Length > 0 && !StringSearch.IsMatchAt(current, 0, CommentMarkers.CommentMarker, false, true, true) && current.TrimStart()[0] != '#' && current != "ignore")
                    {
                        string comment;
                        CommentMarkers.SplitComment(ref current, out comment);
                        if(App.CancelConversion)
                            return false;
                        if(StringSearch.IsMatchAt(current, 0, Keywords.While, false, false, true))
                            indentation++;
                        else if(StringSearch.IsMatchAt(current, 0, Keywords.EndWhile, false, false, true))
                        {
                            indentation--;
                            if(indentation == 0)
                            {
                                endIndex = i;
                                return true;
                            }
                        }
                    }
                }
            }
            else if(StringSearch.IsMatchAt(line, 0, Keywords.DoWhile, true, false, true) || StringSearch.IsMatchAt(line, 0, Keywords.DoUntil, true, false, true))
            {
                int indentation = 1;
                for(int i = lineIndex + 1; i < lines.Count; i++)
                {
                    string current = lines[i].Trim();
                    if(current.Length > 0 && !StringSearch.IsMatchAt(current, 0, CommentMarkers.CommentMarker, false, true, true) && current.TrimStart()[0] != '#' && current != "ignore")
                    {
                        string comment;
                        CommentMarkers.SplitComment(ref current, out comment);
                        if(App.CancelConversion)
                            return false;
                        // Any line starting with the Do keyword opens a level here, so Do While,
                        // Do Until and a plain Do all nest.
                        if(StringSearch.IsMatchAt(current, 0, Keywords.Do, false, false, true))
                            indentation++;
                        else if(StringSearch.IsMatchAt(current, 0, Keywords.Loop, false, false, true))
                        {
                            indentation--;
                            if(indentation == 0)
                            {
                                endIndex = i;
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                int indentation = 1;
                for(int i = lineIndex + 1; i < lines.Count; i++)
                {
                    string current = lines[i].Trim();
                    if(current.Length > 0 && !StringSearch.IsMatchAt(current, 0, CommentMarkers.CommentMarker, false, true, true) && current.TrimStart()[0] != '#' && current != "ignore")
                    {
                        string comment;
                        CommentMarkers.SplitComment(ref current, out comment);
                        if(App.CancelConversion)
                            return false;
                        // Here the depth counts lambdas: End Function and End Sub close one, and a
                        // line ending with another lambda header opens one. Example: after header
                        // "f = Function(a)" the depth is 1. "g = Sub()" raises it to 2, "End Sub"
                        // lowers it to 1, and the later "End Function" reaches 0 and becomes
                        // endIndex.
                        bool closed = false;
                        if(StringSearch.IsMatchAt(current, 0, Keywords.EndFunction, false, false, true))
                        {
                            indentation--;
                            closed = true;
                        }
                        else if(StringSearch.IsMatchAt(current, 0, Keywords.EndSub, false, false, true))
                        {
                            indentation--;
                            closed = true;
                        }

                        // A line that closes one level and also ends with a lambda header goes
                        // back up without returning, so it is never the end line.
                        if(EndsWithLambdaHeader(current, out bool _, out bool _))
                            indentation++;
                        else if(closed && indentation == 0)
                        {
                            endIndex = i;
                            return true;
                        }
                    }
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// True when the line ends with a ')' whose matching '(' is past position 0 and the text before
    /// it ends with Function or Sub but not End Function or End Sub. Example: "Dim f = Function(x)"
    /// sets isFunction, while "(x)" alone fails the position test.
    /// </summary>
    private static bool EndsWithLambdaHeader(string line, out bool isFunction, out bool isSub)
    {
        isFunction = false;
        isSub = false;
        if(StringSearch.EndsWith(line, ')'))
        {
            int pos = StringSearch.MatchingBracket(line, line.Length - 1);
            if(pos > 0)
            {
                string header = line.Substring(0, pos).TrimEnd();
                isFunction = StringSearch.IsMatchEndingAt(header, -1, Keywords.Function, false, false, true) && !StringSearch.IsMatchEndingAt(header, -1, Keywords.EndFunction, false, false, true);
                isSub = !isFunction && StringSearch.IsMatchEndingAt(header, -1, Keywords.Sub, false, false, true) && !StringSearch.IsMatchEndingAt(header, -1, Keywords.EndSub, false, false, true);
                if(isFunction || isSub)
                    return true;
            }
        }

        return false;
    }
}
