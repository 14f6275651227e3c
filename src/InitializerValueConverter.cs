internal partial class InitializerValueConverter : VariableTypeDescriptor {
    private readonly RegisteredType _enumFullTypeNameLookup;
    private readonly RegisteredType _otherTypeFullTypeNameLookup;
    /// <summary>
    /// Text written in place of Nothing. For nullable or array types it is Nothing itself.
    /// </summary>
    private readonly string _defaultInitializationString;
    /// <summary>
    /// True when the default text is Nothing, so TryConvert leaves a Nothing value untouched
    /// instead of replacing it with the same word.
    /// </summary>
    private readonly bool _doesNotUseDefaultInitializationString;
    private readonly bool _isCharArray;
    private readonly bool _isObjectArray;
    /// <summary>
    /// Position of the first '[' in ArraySuffix; it stays 0 when there is no array suffix.
    /// </summary>
    private readonly int _firstSquareBracketIndex;
    private readonly bool _isDateType;
    private readonly bool _isObject;
    private readonly bool _isIntegralType;
    private readonly bool _isIntegralNonIntOrLongType;
    private readonly bool _isDouble;
    private readonly bool _isFloat;
    private readonly bool _isString;
    private readonly bool _isChar;
    private readonly bool _isBoolean;
    /// <summary>
    /// True only for a type that is not built in and was found in the enum or type registry.
    /// Built-in types leave it false.
    /// </summary>
    public readonly bool CompareOrToDefaultInitializer;

    /// <summary>
    /// Classifies the descriptor once into the flags that TryConvert branches on. At most one of
    /// the kind flags (date, small integral, integral, float, double, char, string, object,
    /// boolean) is set, and registry lookups happen only for non-built-in types that are neither
    /// small integral nor date types.
    /// </summary>
    public InitializerValueConverter(string pExpDescrType, string pVar, string pBracketContainer) : base(pExpDescrType, pVar, pBracketContainer) {
        if (ArraySuffix.Length > 0) {
            switch (TypeHelper.GetIntrinsicType(TypeName)) {
                case BuiltInType.Char:
                    // Only a char array whose suffix is exactly "[]" counts, so "[,]" or longer
                    // suffixes leave the flag false.
                    _isCharArray = ArraySuffix == "[]";
                    break;
                case BuiltInType.Object:
                    _isObjectArray = true;
                    break;
            }
            
            _firstSquareBracketIndex = StringHelper.IndexOfChar(ArraySuffix, '[');
        }

        // Nullable and array types keep Nothing as their default and are marked as not using a
        // default replacement.
        if (IsNullable || ArraySuffix.Length > 0) {
            _defaultInitializationString = Keywords.Nothing;
            _doesNotUseDefaultInitializationString = true;
        } else {
            // Non-built-in types get their default by name and type arguments, built-in ones by
            // their BuiltInType.
            if (BuiltIn == BuiltInType.None)
                _defaultInitializationString = DefaultValues.GetDefaultValue(TypeName, TypeArguments, true);
            else
                _defaultInitializationString = DefaultValues.GetDefaultValue(BuiltIn);

            _doesNotUseDefaultInitializationString = _defaultInitializationString == Keywords.Nothing;
        }

        if (BuiltIn == BuiltInType.None) {
            if (IntegralTypes.IsSmallIntegralType(TypeName)) {
                _isIntegralNonIntOrLongType = true;
            } else if (DateTypes.IsDateType(TypeName)) {
                _isDateType = true;
            } else {
                // dotLen holds the count of generic type arguments, or 0 when there are none, and
                // is passed to both registries along with the name.
                int dotLen;
                if (TypeArguments.Length > 0)
                    dotLen = GenericHelper.CountTypeArguments(TypeArguments);
                else
                    dotLen = 0;

                // The enum registry is tried first; the type registry is consulted only when no
                // enum matched, so at most one lookup field is set.
                _enumFullTypeNameLookup = EnumRegistry.Instance.FindEnum(TypeName, dotLen);
                CompareOrToDefaultInitializer = _enumFullTypeNameLookup != null;
                if (!CompareOrToDefaultInitializer) {
                    _otherTypeFullTypeNameLookup = TypeRegistry.Instance.FindType(TypeName, dotLen);
                    CompareOrToDefaultInitializer = _otherTypeFullTypeNameLookup != null;
                }
            }
        } else if (TypeHelper.IsIntegralType(BuiltIn)) {
            _isIntegralType = true;
        } else {
            switch (BuiltIn) {
                case BuiltInType.Float:
                    _isFloat = true;

                    break;
                case BuiltInType.Double:
                    _isDouble = true;

                    break;
                case BuiltInType.Char:
                    _isChar = true;

                    break;
                case BuiltInType.String:
                    _isString = true;

                    break;
                case BuiltInType.Object:
                    _isObject = true;

                    break;
                case BuiltInType.Boolean:
                    _isBoolean = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Tries the rewrites in order: conditional operands, Nothing to the stored default, wrapping
    /// in a constructor for registered types, the converter chosen by the type flags, and finally
    /// "null" to a default. The first step that applies wins, and true means pLineRight was
    /// replaced.
    /// </summary>
    public bool TryConvert(ref string pLineRight, string pBracketContainer, bool hoistingCheckSameRank, bool pCompareOrToDefaultInitializer) {
        if (pLineRight != null && TryConvertConditional(ref pLineRight, pBracketContainer, hoistingCheckSameRank))
            return true;
        
        // Nothing becomes the stored default unless the type is nullable, an array, String, or a
        // type whose default is Nothing itself.
        if (!_doesNotUseDefaultInitializationString && BuiltIn != BuiltInType.String && pLineRight.Trim() == Keywords.Nothing) {
            pLineRight = _defaultInitializationString;
            return true;
        }

        if (CompareOrToDefaultInitializer) {
            bool thisVarNameIsDefaultInitializedValue = false;
            // A value that starts with the new keyword followed by a space, or with the cast or
            // convert keyword, is wrapped as a constructor call of the declared type.
            if (StringHelper.StartsWithWord(pLineRight, 0, KeywordStrings.NewKeyword + " ", false, false, true))
                thisVarNameIsDefaultInitializedValue = true;
            else if (StringHelper.StartsWithWord(pLineRight, 0, KeywordStrings.CastKeyword, false, false, true) || StringHelper.StartsWithWord(pLineRight, 0, KeywordStrings.ConvertKeyword, false, false, true))
                thisVarNameIsDefaultInitializedValue = true;

            if (thisVarNameIsDefaultInitializedValue) {
                string storedTypeDescriptor;
                // A non-empty bracket context from the caller takes the place of the type's own
                // type arguments.
                if (pBracketContainer.Length > 0)
                    storedTypeDescriptor = pBracketContainer;
                else
                    storedTypeDescriptor = TypeArguments;

                if (_enumFullTypeNameLookup != null) {
                    // Example: for a value "x", an enum whose full name starts with the root
                    // namespace and a dot is written as "new " + TypeName + descriptor + "(x)". An
                    // enum outside that namespace gets its full registered name instead.
                    if (TextHelper.StartsWith(_enumFullTypeNameLookup.FullName, ProjectSettings.Instance.RootNamespace + "."))
                        pLineRight = "new " + TypeName + storedTypeDescriptor + "(" + pLineRight + ")";
                    else
                        pLineRight = "new " + _enumFullTypeNameLookup.FullName + storedTypeDescriptor + "(" + pLineRight + ")";
                } else if (_otherTypeFullTypeNameLookup != null) {
                    if (_otherTypeFullTypeNameLookup.FullName.Length > 0)
                        pLineRight = "new " + _otherTypeFullTypeNameLookup.FullName + storedTypeDescriptor + "(" + pLineRight + ")";
                    else
                        pLineRight = "new " + TypeName + storedTypeDescriptor + "(" + pLineRight + ")";
                }
                else 
                    pLineRight = "new " + TypeName + storedTypeDescriptor + "(" + pLineRight + ")";
                return true;
            }
        }

        // Only the converter for the first set flag runs, and if it declines, TryConvert returns
        // false without trying another. IsNullable is passed as the Nothing-check flag, so for
        // nullable types these converters leave Nothing unchanged.
        if (_isDouble) {
            if (ConvertToDouble(ref pLineRight, IsNullable))
                return true;
        } else if (_isFloat) {
            if (ConvertToFloat(ref pLineRight, IsNullable))
                return true;
        } else if (_isString) {
            if (ConvertToString(ref pLineRight, false, false))
                return true;
        } else if (_isChar) {
            // A char value whose text starts with a quote and '[' and ends with ']' and a quote is
            // not passed to ConvertToChar.
            if ((!TextHelper.StartsWith(pLineRight, "\"[") || !TextHelper.EndsWith(pLineRight, "]\"")) && ConvertToChar(ref pLineRight, IsNullable)) {
                return true;
            }
        } else if (_isIntegralType) {
            if (ConvertToInt(ref pLineRight, TypeName, BuiltIn, pCompareOrToDefaultInitializer, false, IsNullable))
                return true;
        } else if (_isIntegralNonIntOrLongType) {
            if (ConvertToSmallIntegral(ref pLineRight, TypeName, pCompareOrToDefaultInitializer, IsNullable))
                return true;
        }
        else if (_isBoolean) {
            if (BooleanConverter.ConvertToBoolean(ref pLineRight))
                return true;
        }
        else if (!IsNullable && pLineRight == "null" && ArraySuffix.Length == 0) {
            if (BuiltIn != BuiltInType.None) { 
                pLineRight = DefaultValues.GetDefaultValue(BuiltIn);
            } else {
                pLineRight = DefaultValues.GetDefaultValue(TypeName, TypeArguments, true);
            }
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Rewrites a value for an integer target. Nothing becomes the Int default, and enum members
    /// are wrapped in int(...). Under OptionStrict every remaining case is declined.
    /// </summary>
    public static bool ConvertToInt(ref string pVar, string pGetIntExpPreIntType, BuiltInType pGetIntExpPreIntTypeEnt, bool pCompareOrToDefaultInitializer, bool pCalledAsSecondExpression, bool pCheckConstantNothing) 
    {
        if (!pCheckConstantNothing && pVar.Trim() == Keywords.Nothing)
        {
            pVar = DefaultValues.GetDefaultValue(BuiltInType.Int);
            return true;
        }

        BuiltInType ent =
            TypeHelper.GetLiteralType(
                pVar);

        if (ent == BuiltInType.None) {
            if (ExpressionTypes.IsEnumMember(pVar)) {
                pVar = "int(" + pVar + ")";
                return true;
            }
        }

        if (ConversionSettings.OptionStrict) {
            return false;
        }

        // True maps to -1 and False to 0, as in VB. Other boolean expressions become a conditional
        // choosing -1 or 0, parenthesized first when NeedsParentheses says so.
        if (ent == BuiltInType.Boolean) {
            if (pVar == "true")
                pVar = "-1";
            else if (pVar == "false")
                pVar = "0";
            else {
                if (ExpressionHelper.NeedsParentheses(pVar))
                    pVar = "(" + pVar + ") ? -1 : 0";
                else
                    pVar = pVar + " ? -1 : 0";

                // Example: "flag" for a target named "short" whose BuiltIn is neither Int nor Long
                // becomes "(short)(flag ? -1 : 0)" when flag needs no parentheses. For Int or Long
                // the result is only wrapped in parentheses when pCompareOrToDefaultInitializer is
                // set.
                if (pGetIntExpPreIntTypeEnt != BuiltInType.Int &&
                    pGetIntExpPreIntTypeEnt != BuiltInType.Long)
                    pVar = "(" + pGetIntExpPreIntType + ")(" + pVar + ")";
                else {
                    if (pCompareOrToDefaultInitializer)
                        pVar = "(" + pVar + ")";
                }
            }

            return true;
        } 
        // An Object value is wrapped in int(...).
        if (ent == BuiltInType.Object) {
            pVar = "int(" + pVar + ")";
            return true;
        }

        if (ent == BuiltInType.String) {
            // Example: the literal "42" with its quotes loses the quotes and becomes 42. A literal
            // whose inside is not numeric, or the two-character empty literal, is declined.
            if (StringHelper.IsStringLiteral(pVar)) {
                // just allows us to convert char numeric string to numeric non string (int) type
                if (pVar.Length > 2 && NumberHelper.IsNumericLiteral(pVar.Substring(1, pVar.Length - 2)))
                {
                    pVar = pVar.Substring(1, pVar.Length - 2);
                    return true;
                }

                return false;
            }

            // A string expression that is not a literal is wrapped in int(...) after trimming.
            pVar = "int(" + pVar.Trim() + ")";
            return true;
        }

        // Double, float and decimal values are wrapped in int(...) only outside the
        // compare-or-default context; inside it they are declined.
        if (ent == BuiltInType.Double || ent == BuiltInType.Float || ent == BuiltInType.Decimal) {
            if (!pCompareOrToDefaultInitializer) {
                pVar = "int(" + pVar + ")";
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Handles only Nothing, which becomes "0" unless the Nothing-check flag is set. Every other
    /// value is declined.
    /// </summary>
    public static bool ConvertToSmallIntegral(ref string pVar, string pGetIntExpPreIntTypeID, bool pCompareOrToDefaultInitializer, bool pCheckConstantNothing) {
        if (!pCheckConstantNothing && pVar.Trim() == Keywords.Nothing)
        {
            pVar = "0";
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rewrites a value for a String target, using the expression type first and then a
    /// part-by-part look at a '+' chain. Under OptionStrict the Object, numeric, small integral and
    /// all-numeric cases are declined.
    /// </summary>
    public static bool ConvertToString(ref string pVar, bool pCompareOrToDefaultInitializer, bool pCalledAsSecondExpression) {
        string pVar1 = pVar.Trim();

        // Nothing is declined here, and TryConvert's own Nothing step also skips String, so a
        // Nothing string value stays as written.
        if (pVar1 == Keywords.Nothing)
            return false;
        BuiltInType ent;
        // chComprHrdCbstr receives what TryGetExpressionType leaves after the type it reads. A
        // Char with such a remainder is wrapped in str(...).
        if (TypeHelper.TryGetExpressionType(pVar, out string pLineRightExpTypeDescType,
                out _, out string chComprHrdCbstr, false, false))
            ent = TypeHelper.GetIntrinsicType(pLineRightExpTypeDescType);
        else
            ent = BuiltInType.None;

        if (ent == BuiltInType.Char && chComprHrdCbstr.Length > 0) {
            pVar = "str(" + pVar + ")";
            return true;
        }

        if (ent == BuiltInType.Object) {
            if (ConversionSettings.OptionStrict)
            {
                return false;
            }

            pVar = "str(" + pVar + ")";
            return true;
        }

        if (ent == BuiltInType.Boolean) {
            return false;
        }

        if (TypeHelper.IsNumericType(ent)) {
            if (ConversionSettings.OptionStrict)
            {
                return false;
            }

            // Example: the numeric literal 5 becomes "5" in quotes, while a numeric variable n
            // becomes str(n).
            if (NumberHelper.IsNumericLiteral(pVar))
                pVar = "\"" + pVar + "\"";
            else
                pVar = "str(" + pVar + ")";

            return true;
        }

        // A small integral type is widened through int(...) before str(...).
        if (ent == BuiltInType.None && pLineRightExpTypeDescType.Length > 0 && IntegralTypes.IsSmallIntegralType(pLineRightExpTypeDescType)) {
            if (ConversionSettings.OptionStrict)
            {
                return false;
            }

            pVar = "str(int(" + pVar + "))";
            return true;
        }

        bool lineEquivStrcLtr = true;
        bool multipleNumbers = false;
        bool multipleStringType = false;
        bool strOrCharQuotesHaveAdditiveOps = false;
        bool isChar = false;
        string lineEquivStrcLtrOld = "";
        // The value is split at top-level '+' and rebuilt part by part into lineEquivStrcLtrOld,
        // with " + " between parts. Char literals lose their trailing c or C, and any part that is
        // not a char, string or numeric literal ends the attempt.
        string[] vars = StringHelper.SplitOutsideBrackets(pVar, '+', false);
        for (int i = 0; i < vars.Length; i++) {
            if (i > 0)
                lineEquivStrcLtrOld += " + ";

            string sb = vars[i].Trim();
            BuiltInType eb = TypeHelper.GetLiteralType(sb);
            // A char part after a string part is declined, and so is a string part after a char
            // part.
            if (eb == BuiltInType.Char) {
                isChar = true;
                lineEquivStrcLtr = false;
                if (strOrCharQuotesHaveAdditiveOps)
                    return false;

                if (StringHelper.IsCharLiteral(sb)) 
                    lineEquivStrcLtrOld += sb.TrimEnd('c', 'C');
                else 
                    lineEquivStrcLtrOld += sb;
            } else if (eb == BuiltInType.String) {
                if (isChar)
                    return false;

                // A string part that follows two numeric parts in a row is declined.
                if (multipleStringType)
                    return false;
                
                strOrCharQuotesHaveAdditiveOps = true;
                multipleNumbers = false;
                lineEquivStrcLtr = false;
                lineEquivStrcLtrOld += sb;
            } else if (TypeHelper.IsNumericType(eb)) {
                // A second numeric part in a row is declined once a string part has been seen;
                // otherwise it sets multipleStringType.
                if (multipleNumbers) {
                    if (strOrCharQuotesHaveAdditiveOps)
                        return false;
                    else
                        multipleStringType = true;
                } else
                    multipleNumbers = true;

                lineEquivStrcLtrOld += sb;
            } else 
                return false;
        }

        // lineEquivStrcLtr stays true only when no part was a char or string, so "1 + 2" becomes
        // "str(1 + 2)" unless OptionStrict is on.
        if (lineEquivStrcLtr) {
            if (ConversionSettings.OptionStrict)
            {
                return false;
            }

            pVar = "str(" + pVar + ")";
            return true;
        }

        // The rebuilt text is used only if it differs. For example, "a"+"b" with no spaces comes
        // back as "a" + "b", and a char part like "x"c drops its suffix when GetLiteralType reads
        // it as Char.
        if (pVar != lineEquivStrcLtrOld) {
            pVar = lineEquivStrcLtrOld;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Integer and float literals, as well as double and decimal literals, are declined before the
    /// OptionStrict check. Past that check, only Object values and string expressions are
    /// rewritten.
    /// </summary>
    private static bool ConvertToFloat(ref string pVar, bool pCalledAsSecondExpression) {
        string pVar1 = pVar.Trim();

        if (!pCalledAsSecondExpression && pVar1 == Keywords.Nothing) {
            pVar = DefaultValues.GetDefaultValue(BuiltInType.Float);
            return true;
        }

        if (NumberHelper.IsFloatLiteral(pVar1))
            return false;

        if (NumberHelper.IsIntegerLiteral(pVar1))
            return false;

        BuiltInType ent;
        ent = TypeHelper.GetLiteralType(pVar1);
        if (ent == BuiltInType.Double || ent == BuiltInType.Decimal)
            return false;

        if (ConversionSettings.OptionStrict)
        {
            return false;
        }

        // An Object value is wrapped in float(...).
        if (ent == BuiltInType.Object) {
            pVar = "float(" + pVar + ")";
            return true;
        } 

        // A string literal with a numeric inside loses its quotes, and any other string expression
        // is wrapped in float(...) after trimming.
        if (ent == BuiltInType.String) {
            if (StringHelper.IsStringLiteral(pVar))
            {
                // just allows us to convert char numeric string to numeric non string (float) type
                if (pVar.Length > 2 && NumberHelper.IsNumericLiteral(pVar.Substring(1, pVar.Length - 2)))
                {
                    pVar = pVar.Substring(1, pVar.Length - 2);
                    return true;
                }

                return false;
            }

            pVar = "float(" + pVar1 + ")";
            return true;
        }

        return false;
    }

    /// <summary>
    /// Follows the same steps as ConvertToFloat, except that only decimal literals are declined
    /// before the OptionStrict check. Object values and string expressions are wrapped in
    /// float(...) here as well.
    /// </summary>
    private static bool ConvertToDouble(ref string pVar, bool pCalledAsSecondExpression) {
        string pVar1 = pVar.Trim();

        if (!pCalledAsSecondExpression && pVar1 == Keywords.Nothing) {
            pVar = DefaultValues.GetDefaultValue(BuiltInType.Double);
            return true;
        }

        BuiltInType ent;
        ent = TypeHelper.GetLiteralType(pVar1);

        if (ent == BuiltInType.Decimal)
            return false;

        if (ConversionSettings.OptionStrict)
        {
            return false;
        }

        if (ent == BuiltInType.Object) {
            pVar = "float(" + pVar + ")";
            return true;
        } 
        if (ent == BuiltInType.String) {
            if (StringHelper.IsStringLiteral(pVar))
            {
                // just allows us to convert char numeric string to numeric non string (double) type
                if (pVar.Length > 2 && NumberHelper.IsNumericLiteral(pVar.Substring(1, pVar.Length - 2)))
                {
                    pVar = pVar.Substring(1, pVar.Length - 2);
                    return true;
                }

                return false;
            }

            pVar = "float(" + pVar1 + ")";
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rewrites a value for a Char target. Nothing becomes the Char default unless the flag is set,
    /// char literals gain the c suffix, and string expressions are reduced to their first
    /// character.
    /// </summary>
    public static bool ConvertToChar(ref string pVar, bool pCalledAsSecondExpression) {
        if (!pCalledAsSecondExpression && pVar.Trim() == Keywords.Nothing)
        {
            pVar = DefaultValues.GetDefaultValue(BuiltInType.Char);
            return true;
        }

        if (StringHelper.IsCharLiteral(pVar) && !StringHelper.HasCharAt(pVar, -1, 'c', true) && !StringHelper.HasCharAt(pVar, -1, 'C', true))
        {
            // if is a char already and doesnt end in c, append c
            pVar = pVar + "c";
            return true;
        }
        // The empty string literal and vbNullChar, bare or fully qualified, become the
        // null-character literal written as quote, backslash, 0, quote, c.
        if (pVar == "\"\"" || pVar == "vbNullChar" || pVar == "Microsoft.VisualBasic.Constants.vbNullChar") {
            pVar = "\"\\0\"c";
            return true;
        }

        // Example: a string expression s becomes s[0]. One that NeedsParentheses is wrapped first,
        // giving (expr)[0].
        if (TypeHelper.IsStringExpression(pVar) && !StringHelper.IsCharLiteral(pVar))
        {
            if (ExpressionHelper.NeedsParentheses(pVar))
                pVar = "(" + pVar + ")[0]";
            else
                pVar = pVar + "[0]";
            return true;
        }

        return false;
    }

    /// <summary>
    /// Converts the result operands of a conditional instead of the whole expression. It recurses
    /// through TryConvert with the compare-or-default flag off, so nested conditionals and the
    /// operands themselves go through the same steps.
    /// </summary>
    private bool TryConvertConditional(ref string pVar, string pUpperBoundExpr, bool hoistingCheckSameRank) {
        int commaEqIndx;
        string ifConditionContainer;
        int ifConditionLeftOperandIndex;
        string expIC;
        // When TrySplitConditional recognizes the text, expIC (starting at
        // ifConditionLeftOperandIndex) and ifConditionContainer (starting at commaEqIndx) are each
        // converted and written back in place. Operands that are Nothing are skipped.
        if (ExpressionHelper.TrySplitConditional(pVar, out commaEqIndx, out ifConditionContainer,
                out ifConditionLeftOperandIndex, out expIC)) {
            bool leftChanged = false;
            if (!ExpressionHelper.IsNothing(expIC)) {
                int oldLength = expIC.Length;
                if (TryConvert(ref expIC, pUpperBoundExpr, hoistingCheckSameRank, false)) {
                    leftChanged = true;
                    pVar = TextHelper.ReplaceRange(pVar, ifConditionLeftOperandIndex, oldLength, expIC);
                }
            }

            bool rightChanged = false;
            if (!ExpressionHelper.IsNothing(ifConditionContainer)) {
                int oldLength = ifConditionContainer.Length;
                if (TryConvert(ref ifConditionContainer, pUpperBoundExpr, hoistingCheckSameRank, false)) {
                    rightChanged = true;
                    pVar = TextHelper.ReplaceRange(pVar, commaEqIndx, oldLength, ifConditionContainer);
                }
            }

            if (rightChanged || leftChanged)
                return true;
        } else if (pVar.IndexOf('(') > -1) {
            // Otherwise only an If(, IIf( or fully qualified Interaction.IIf( call is handled, and
            // only when its matching closing parenthesis is the last character.
            if (TextHelper.StartsWith(pVar, "If(") || TextHelper.StartsWith(pVar, "IIf(") || (pVar.Length > "Microsoft.VisualBasic.Interaction.IIf(".Length && TextHelper.StartsWith(pVar, "Microsoft.VisualBasic.Interaction.IIf("))) {
                int openIndex = pVar.IndexOf('(');
                int closeIndex = BracketHelper.FindMatchingCloseBracket(pVar, openIndex);
                if (closeIndex > -1 && closeIndex == pVar.Length - 1) {
                    string arguments = BracketHelper.GetBracketContents(pVar, openIndex, closeIndex);
                    if (arguments.Length > 0) {
                        string[] argumentArray = StringHelper.SplitOutsideBrackets(arguments, ',', false);
                        // A two-argument form is taken only for If(, and both of its arguments are
                        // converted.
                        if (argumentArray.Length == 2 && TextHelper.StartsWith(pVar, "If(")) {
                            ifConditionContainer = argumentArray[0].Trim();
                            expIC = argumentArray[1].Trim();
                            bool firstChanged = false;
                            if (!ExpressionHelper.IsNothing(ifConditionContainer) && TryConvert(ref ifConditionContainer, pUpperBoundExpr, hoistingCheckSameRank, false))
                                firstChanged = true;

                            bool secondChanged = false;
                            if (!ExpressionHelper.IsNothing(expIC) && TryConvert(ref expIC, pUpperBoundExpr, hoistingCheckSameRank, false))
                                secondChanged = true;

                            if (firstChanged | secondChanged) {
                                pVar = TextHelper.ReplaceRange(pVar, openIndex + 1, closeIndex - openIndex - 1, ifConditionContainer + ", " + expIC);
                                return true;
                            }
                        } else if (argumentArray.Length == 3) {
                            string condition = argumentArray[0].Trim();
                            ifConditionContainer = argumentArray[1].Trim();
                            expIC = argumentArray[2].Trim();
                            bool trueChanged = false;
                            if (!ExpressionHelper.IsNothing(ifConditionContainer) && TryConvert(ref ifConditionContainer, pUpperBoundExpr, hoistingCheckSameRank, false))
                                trueChanged = true;

                            bool falseChanged = false;
                            if (!ExpressionHelper.IsNothing(expIC) && TryConvert(ref expIC, pUpperBoundExpr, hoistingCheckSameRank, false))
                                falseChanged = true;

                            if (trueChanged | falseChanged) {
                                pVar = TextHelper.ReplaceRange(pVar, openIndex + 1, closeIndex - openIndex - 1, condition + ", " + ifConditionContainer + ", " + expIC);
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Converts the expression next to the token at tokenStart: first the operand after the next
    /// word, otherwise the operand before tokenStart. tokenStart and pEndIndex are moved by the
    /// change in length so callers can keep scanning.
    /// </summary>
    public void ConvertAdjacentExpression(ref string line, string pUpperBoundExpr, ref int tokenStart, ref int pEndIndex) {
        string pNextWord;
        bool pEqSanitized;
        // A token right after a closing parenthesis is left alone on both sides.
        if (tokenStart > 0 && StringHelper.PreviousNonSpaceChar(line, tokenStart - 1) == ')')
            return;

        // The right side is tried first. Once a next word exists, the method returns after trying
        // it, whether or not anything was converted, so the left side is only tried when no word
        // follows.
        if (pEndIndex < line.Length) {
            pNextWord = ExpressionHelper.GetNextWord(line, pEndIndex, out pEqSanitized);
            if (pNextWord.Length > 0) {
                // What "+" (VB's "&") joins to a Char is text, not a value given to the Char.
                if (_isChar && pNextWord == "+")
                    return;
                // Index just past the next word, found by searching from pEndIndex.
                int firstNonWhiteSpaceCharIndAfterNextWord = TextHelper.IndexOfFrom(line, pNextWord, pEndIndex) + pNextWord.Length;

                string pRight =
                    ExpressionHelper.GetExpressionToRight(line, firstNonWhiteSpaceCharIndAfterNextWord - 1,
                        ExpressionBoundary.None).Trim();

                // An empty initializer assigned after ']' is left as is.
                if (pRight == "{}" && pNextWord == "=" && StringHelper.PreviousNonSpaceChar(line, tokenStart - 1) == ']')
                    return;

                int len = pRight.Length;
                if (len == 0) return;

                // The trimmed expression is located by searching forward from just after the word,
                // which gives the start for ReplaceRange.
                int pExpStart = TextHelper.IndexOfFrom(line,
                    pRight, firstNonWhiteSpaceCharIndAfterNextWord);
                
                // pEqSanitized from GetNextWord is passed as the compare-or-default flag.
                if (TryConvert(ref pRight, pUpperBoundExpr, false, pEqSanitized))
                    line = TextHelper.ReplaceRange(line, pExpStart, len, pRight);
                return;
            }
        }

        if (tokenStart > 0) {
            // A '.' after the token means member access on it, so the left operand is not touched.
            if (pEndIndex < line.Length && StringHelper.NextNonSpaceChar(line, pEndIndex) == '.')
                return;

            string pLeft = ExpressionHelper.GetPreviousWord(line, tokenStart);
            if (pLeft.Length > 0) {
                int firstNonWhiteSpaceCharIndBegPrevWord =
                    TextHelper.LastIndexOfFrom(line, pLeft, tokenStart - 1);

                string pRight =
                    ExpressionHelper.GetExpressionToLeft(line, firstNonWhiteSpaceCharIndBegPrevWord, ExpressionBoundary.None)
                        .Trim();

                int len = pRight.Length;
                if (len == 0) return;

                int pExpStart = TextHelper.LastIndexOfFrom(line,
                    pRight, firstNonWhiteSpaceCharIndBegPrevWord);

                // The left operand is always converted with the compare-or-default flag set, so
                // ConvertToInt, for example, declines to wrap a fractional value in int(...) here.
                if (TryConvert(ref pRight, pUpperBoundExpr, false, true)) {
                    line = TextHelper.ReplaceRange(line, pExpStart, len, pRight);
                    // Only the left-side rewrite shifts the indexes; a right-side rewrite lies
                    // after tokenStart and pEndIndex, so they stay valid.
                    tokenStart = tokenStart + (pRight.Length - len);
                    pEndIndex = pEndIndex + (pRight.Length - len);
                }
            }
        }
    }
}
