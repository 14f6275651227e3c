/*
 * Rewrites Visual Basic source text into Python text, one line or statement string at a time: most
 * methods take the text by ref, rewrite it in place and report extra facts through out parameters.
 * Declarations, For Each loops, Catch clauses and parameter lists record names and types in
 * VariableTracker.Current, which later inference and type hints read back. ConvertByRefArgument
 * wraps ByRef arguments in reference objects, inserting a declaration before the line and a
 * copy-back after it. Several methods match forms that ReplaceKeywords writes, such as "= null",
 * "new" and "base.finalize", and ExtractTypeArguments turns "(Of ...)" lists into "<...>" for the
 * other converters.
 */
using System;
using System.Text;
using System.Collections.Generic;

static partial class HelperClassesVBToPython
{

    #region Names

    /// <summary>
    /// Prefix of the temporary reference variables built by GetUniqueReferenceName, so a ByRef
    /// argument "count" gets a temporary such as "temp_ref_count" or "temp_ref_count2".
    /// </summary>
    public const string TempRefPrefix = "temp_ref_";
    /// <summary>
    /// Marker written right after the "{" of dictionary literals made by ConvertObjectCreations;
    /// ConvertBracesToLists skips any brace followed by it, so a dictionary is not rewritten into a
    /// Python list.
    /// </summary>
    public const string TempInitDictRefTag = "temp_map_init";
    private const string AnonymousTypePrefix = "AnonymousType";

    /// <summary>
    /// Shared by every read of AnonymousTypeName across the whole run; it only goes back to zero
    /// through ResetHelperAnonymousTypeCounter.
    /// </summary>
    private static int AnonymousTypeCounter = 0;
    /// <summary>
    /// Reading this property has a side effect: each read bumps the counter, so a name must be read
    /// once per generated class and kept in a local, as ConvertObjectCreations does.
    /// </summary>
    public static string AnonymousTypeName
    {
        get
        {
            AnonymousTypeCounter++;
            // The first read gives "AnonymousType" with no number, the second "AnonymousType2",
            // the third "AnonymousType3"; the number 1 is never written.
            return (AnonymousTypePrefix + (AnonymousTypeCounter > 1 ? AnonymousTypeCounter.ToString() : ""));
        }
    }
    
    /// <summary>
    /// After this call the next generated class is named "AnonymousType" again, so names restart
    /// from the unnumbered form.
    /// </summary>
    public static void ResetHelperAnonymousTypeCounter()
    {
        AnonymousTypeCounter = 0;
    }

    #endregion

    #region Translation

    /// <summary>
    /// Conversion and parse calls that SeparateConvertsFromParameters looks for, in both short and
    /// System-qualified forms and with lowercase aliases for the parse calls; each is searched as
    /// the name followed directly by "(".
    /// </summary>
    private static readonly List<string> ConvertMethodNames = new List<string>(new string[] { "Convert.ToInt32", "Convert.ToUInt32", "Convert.ToInt64", "Convert.ToUInt64", "Convert.ToInt16",
        "Convert.ToUInt16", "Convert.ToBoolean", "Convert.ToString", "Convert.ToDouble", "Convert.ToSingle", "Convert.ToChar", "Convert.ToDateTime",
        "Convert.ToByte", "Convert.ToSByte", "Convert.ToDecimal", "System.Convert.ToInt32", "System.Convert.ToUInt32", "System.Convert.ToInt64", "System.Convert.ToUInt64", "System.Convert.ToInt16",
        "System.Convert.ToUInt16", "System.Convert.ToBoolean", "System.Convert.ToString", "System.Convert.ToDouble", "System.Convert.ToSingle", "System.Convert.ToChar", "System.Convert.ToDateTime",
        "System.Convert.ToByte", "System.Convert.ToSByte", "System.Convert.ToDecimal", "Integer.Parse", "UInteger.Parse", "Long.Parse", "long.Parse", "ULong.Parse", "ulong.Parse", "Short.Parse", "short.Parse", "UShort.Parse", "ushort.Parse", "Boolean.Parse", "Double.Parse", "double.Parse", "Single.Parse",
        "Char.Parse", "char.Parse", "Byte.Parse", "byte.Parse", "SByte.Parse", "sbyte.Parse", "Decimal.Parse", "decimal.Parse", "Int32.Parse", "UInt32.Parse", "Int64.Parse", "UInt64.Parse", "Int16.Parse", "UInt16.Parse", "DateTime.Parse",
        "System.Int32.Parse", "System.UInt32.Parse", "System.Int64.Parse", "System.UInt64.Parse", "System.Int16.Parse", "System.UInt16.Parse", "System.Boolean.Parse", "System.Double.Parse", "System.Single.Parse",
        "System.Char.Parse", "System.DateTime.Parse", "System.Byte.Parse", "System.SByte.Parse", "System.Decimal.Parse"});

    /// <summary>
    /// VB keywords and the lowercase words that stand for them while lines are converted;
    /// ReplaceKeywords uses keys to values and RestoreKeywords uses values to keys.
    /// </summary>
    private static readonly Dictionary<string, string> KeywordReplacements = new Dictionary<string, string>()
    {
        { "Nothing", "null" },
        { "Me", "this" },
        { "MyBase", "base" },
        { "New", "new" },
        { "True", "true" },
        { "False", "false" },
        { "Return", "return" }
    };

    /// <summary>
    /// Every key is replaced as a whole word by its value, so "If x Is Nothing" becomes "If x Is
    /// null" while a name such as "NothingElse" is kept.
    /// </summary>
    public static void ReplaceKeywords(ref string codeBlock)
    {
        foreach (string keyword in KeywordReplacements.Keys)
        {
            codeBlock = App.ReplaceWholeWord(codeBlock, keyword, KeywordReplacements[keyword], true, true);
        }
    }

    /// <summary>
    /// Runs the map backwards: any whole word equal to a value ("null", "this", "true" and so on)
    /// becomes the VB keyword again, whether ReplaceKeywords wrote it or not.
    /// </summary>
    public static void RestoreKeywords(ref string codeBlock)
    {
        foreach (KeyValuePair<string, string> replacement in KeywordReplacements)
        {
            codeBlock = App.ReplaceWholeWord(codeBlock, replacement.Value, replacement.Key, true, true);
        }
    }

    /// <summary>
    /// Parameters passed ByRef are wrapped in reference objects, so every whole-word use of such a
    /// name is redirected to the object's value field; for refArgs ["count"], "count += 1" becomes
    /// "count.&lt;value field&gt; += 1", using the name in RefArgValueFieldName.
    /// </summary>
    public static void AppendRefArgValueFields(ref string codeBlock, List<string> refArgs)
    {
        foreach (string refArg in refArgs)
        {
            codeBlock = App.ReplaceWholeWord(codeBlock, refArg, refArg + "." + RefArgValueFieldName, true, true);
        }
    }

    /// <summary>
    /// Lowercases Finalize outside string literals and, when the whole statement is just the bare
    /// name or "base.finalize", appends "()" so the Python line calls the method instead of only
    /// naming it.
    /// </summary>
    public static void ConvertFinalizeCalls(ref string codeBlock)
    {
        // The cheap whole-word check skips the rewrite for lines that never mention Finalize.
        if (StringUtils.IndexOfWholeWord(codeBlock, "Finalize") > -1)
        {
            codeBlock = App.ReplaceOutsideStrings(codeBlock, "Finalize", "finalize", true, false, true);
            // The bare-statement tests compare trimmed text, so "    Finalize" matches while
            // "obj.Finalize" or "x = Finalize" are only lowercased.
            string trimmed = codeBlock.Trim();
            if (trimmed == "finalize")
            {
                // The leading whitespace is kept so the statement stays at its block's
                // indentation.
                codeBlock = App.GetLeadingWhitespace(codeBlock) + "finalize()";
                return;
            }
            if (trimmed == "base.finalize")
            {
                codeBlock = App.GetLeadingWhitespace(codeBlock) + "base.finalize()";
            }
        }
    }

    #endregion

    #region Var Declaration

    /// <summary>
    /// Handles one argument passed to a ByRef parameter: a reference object holding the value is
    /// declared before the current line, the argument text is replaced by that object's name, and
    /// when the argument names something assignable a copy-back statement writes the value field
    /// back after the call. The declaration goes through InsertStatementBefore and the copy-back
    /// through InsertStatementAfter, or into finishExpressionStatements for loop footers; the
    /// unique name comes from GetUniqueReferenceName and the objectTypeReferences counts that the
    /// caller keeps between arguments.
    /// </summary>
    public static void ConvertByRefArgument(ref string argument, string originalArgument, string parameterType, ref string currentLine, StringBuilder precedingStatements, List<string> bodyLines, ref int lineIndex, Dictionary<string, int> objectTypeReferences, ref bool bodyChanged, ref bool lineAppended, ref bool linesInserted, ref List<string> finishExpressionStatements, StatementContext context)
    {
        // With the option on, arguments in a statement starting with "Select Case" are left as
        // they are.
        if (Options.Current.SkipRefArgumentsInSelectCase && App.StartsWithWord(App.CurrentProgram, 0, "Select Case", true, false, true))
            return;

        // An argument ending in ".<value field>" is already a ByRef parameter of the enclosing
        // method, as AppendRefArgValueFields writes it; cutting the field passes the existing
        // reference object on, so the callee writes through to the outer caller. For example
        // "count.<value field>" becomes "count" and nothing is inserted.
        if (argument.EndsWith('.' + RefArgValueFieldName))
        {
            argument = argument.Substring(0, argument.Length - ('.' + RefArgValueFieldName).Length);
            return;
        }

        bool isLiteral, isComplexExpression, isProperty, isConstant, isField, isReadOnly, isCast;
        // The flags are taken from the original argument text, while the rewriting below works on
        // the converted text in argument.
        VariableTracker.Current.AnalyzeArgument(originalArgument, out isLiteral, out isComplexExpression, out isProperty, out isConstant, out isField, out isReadOnly, out isCast);

        bool isIdentifier = Helpers.variableNameIsValid(argument);
        // The flags are already computed, so the non-short-circuit | gives the same result as ||;
        // an argument that sets none of these flags is returned unchanged, even when isProperty is
        // set.
        if (isCast | isIdentifier | isLiteral | isComplexExpression | isConstant | isField)
        {
            if (isCast)
            {
                // The cast is stripped so the reference object wraps the value inside it rather
                // than the cast expression.
                argument = ExpressionHelpers.RemoveCast(argument);
            }

            // A plain identifier names its temporary after its last dotted segment, while
            // literals, casts and complex expressions all share the base "Object". For example
            // "obj.total" gives "temp_ref_total" and the literal "5" gives "temp_ref_Object", or
            // "temp_ref_Object2" the second time.
            string refName = GetUniqueReferenceName(argument, isIdentifier && !isComplexExpression, objectTypeReferences);
            // The declaration is written as a VB Dim statement and run through
            // ConvertSingleStatement, so the generic reference type and its constructor call pass
            // through the same conversion as any other declaration; for argument "x" and parameter
            // type Integer it is "Dim temp_ref_x As <RefObjectClassName>(Of Integer) = new
            // <RefObjectClassName>(Of Integer)(x)".
            string refDeclaration = CodeBlocks.ConvertSingleStatement(Keywords.Dim + " " + refName + " " + Keywords.As + " " + RefObjectClassName + "(Of " + parameterType + ") = new " + RefObjectClassName + "(Of " + parameterType + ")(" + argument + ")", true, null, false);
            string replacement = refName;

            // An empty copyBack means the value is not written back after the call.
            string copyBack = "";
            // A property cannot be the target of an assignment here, so the new value is passed to
            // a setter call whose name is derived from the getter or property name.
            if (isProperty)
            {
                string propertyText = "";
                // For an indexed or called property such as "obj.getItem(3)" only the text before
                // the argument list is used; when no opening bracket is found, propertyText stays
                // empty.
                if (StringUtils.EndsWith(argument, ')'))
                {
                    int openParen = Helpers.findOpeningBracket(argument, argument.Length - 1);
                    if (openParen > -1)
                    {
                        propertyText = argument.Substring(0, openParen);
                    }
                }
                else
                {
                    propertyText = argument;
                }

                // The qualifier keeps its trailing dot so it can be glued straight onto the setter
                // name: "a.b.getName" splits into qualifier "a.b." and member "getName"; a name
                // without a dot has an empty qualifier.
                int lastDot = propertyText.LastIndexOf('.');
                string memberName;
                string qualifier;
                if (lastDot == -1)
                {
                    memberName = propertyText;
                    qualifier = "";
                }
                else
                {
                    memberName = propertyText.Substring(lastDot + 1);
                    qualifier = propertyText.Substring(0, lastDot + 1);
                }

                string setterCall;
                // The "get_" test has to come before the "get" test, or "get_Name" would lose only
                // "get" and pass "_Name" on to ToSetterName.
                if (StringUtils.StartsWith(memberName, "get_"))
                {
                    setterCall = qualifier + NamingConventions.ToSetterName(memberName.Substring("get_".Length));
                }
                else if (StringUtils.StartsWith(memberName, "get"))
                {
                    setterCall = qualifier + NamingConventions.ToSetterName(memberName.Substring("get".Length));
                }
                else if (StringUtils.StartsWith(memberName, "Get"))
                {
                    setterCall = qualifier + NamingConventions.ToSetterName(memberName.Substring("Get".Length));
                }
                else
                {
                    setterCall = qualifier + NamingConventions.ToSetterName(memberName);
                }
                // The copy-back reads the value field of the temporary, for example qualifier +
                // setter name + "(temp_ref_Name.<value field>)".
                copyBack = setterCall + "(" + refName + "." + RefArgValueFieldName + ")";
            }
            else if (!isLiteral && !isConstant && !isComplexExpression && !isReadOnly && !isCast)
            {
                // Only a plain assignable target gets a copy-back assignment such as "x =
                // temp_ref_x.<value field>"; literals, constants, complex expressions, read-only
                // values and casts have nowhere to be written back to.
                copyBack = argument + " = " + refName + "." + RefArgValueFieldName;
            }

            // The declaration is placed before the current line so the temporary exists when the
            // call on that line runs.
            ExpressionHelpers.InsertStatementBefore(ref currentLine, context, precedingStatements, refDeclaration, bodyLines, lineIndex, ref linesInserted, ref bodyChanged, "");

            if (copyBack.Length > 0)
            {
                // For a "Loop Until" or "Loop While" statement the copy-back is not inserted after
                // the line; it is collected, at the line's indentation, in
                // finishExpressionStatements, which is created on first use.
                if (App.StartsWithWord(App.CurrentProgram, 0, "Loop Until", true, false, true)
                    || App.StartsWithWord(App.CurrentProgram, 0, "Loop While", true, false, true))
                {
                    if (finishExpressionStatements == null)
                    {
                        finishExpressionStatements = new System.Collections.Generic.List<string>();
                    }
                    finishExpressionStatements.Add(App.GetLeadingWhitespace(currentLine) + copyBack);
                }
                else
                {
                    // In every other statement the copy-back goes directly after the current line,
                    // so it runs once the call has returned.
                    ExpressionHelpers.InsertStatementAfter(ref currentLine, context, bodyLines, lineIndex, copyBack, ref lineAppended, true);
                }
            }
            // The argument is replaced only at the end because the declaration and the copy-back
            // above need the original argument text.
            argument = replacement;
        }
    }

    /// <summary>
    /// Builds a temporary name from a base name and the per-base count in objectTypeReferences,
    /// which the caller owns and keeps between calls. The first use of a base has no number and
    /// later uses get the count: "x" twice gives "temp_ref_x" and then "temp_ref_x2"; anything not
    /// named after an identifier uses the base "Object".
    /// </summary>
    private static string GetUniqueReferenceName(string codeBlock, bool useLastSegment, Dictionary<string, int> objectTypeReferences)
    {
        string baseName;
        if (useLastSegment)
        {
            int lastDot = codeBlock.LastIndexOf('.');
            // The lastDot < Length - 1 test keeps a trailing dot from giving an empty base; for
            // "a." the whole text becomes the base.
            if (lastDot > -1 && lastDot < codeBlock.Length - 1)
            {
                baseName = codeBlock.Substring(lastDot + 1);
            }
            else
            {
                baseName = codeBlock;
            }
        }
        else
        {
            baseName = "Object";
        }

        if (objectTypeReferences.ContainsKey(baseName))
        {
            objectTypeReferences[baseName]++;
        }
        else
        {
            objectTypeReferences.Add(baseName, 1);
        }

        // The count has just been raised or set to 1, so a count of 1 means first use and gets no
        // number.
        return TempRefPrefix + baseName + (objectTypeReferences[baseName] != 1 ? (objectTypeReferences[baseName]).ToString() : "");
    }

    /// <summary>
    /// Rewrites a local declaration into Python "name[: hint] = value" at the same indentation. In
    /// order it drops a lone "= null", finds the "=" and "As" positions, expands "As New", pulls
    /// out "(Of ...)" type arguments, lets ProcessDeclarationInitializer classify any initializer,
    /// handles array bounds, falls back to inferring a type, builds the declaration text and
    /// records the variable at the block's depth. Each step that edits the text recomputes the
    /// positions it shifts.
    /// </summary>
    public static void ConvertLocalDeclaration(ref string codeBlock, CodeBlocks.Block block, out string variableName, out string arrayBrackets, List<string> bodyLines, int lineIndex)
    {
        arrayBrackets = "";
        // The declared name is read before any edit, and the final line is rebuilt from it, so the
        // Dim or Const keyword and the As clause do not survive.
        variableName = DeclarationParser.GetDeclaredName(codeBlock);
        bool isConst = App.StartsWithWord(codeBlock, 0, Keywords.Const, true, false, true);

        // The single "=" check makes sure "= null" is the declaration's only assignment; "Dim x As
        // Foo = null" becomes "Dim x As Foo" and later takes the default-value branch.
        if (StringUtils.EndsWith(codeBlock, "= null") && codeBlock.IndexOf('=') == codeBlock.LastIndexOf('='))
        {
            codeBlock = codeBlock.Replace("= null", "").TrimEnd(new char[] { ' ' });
        }

        // "=" and " As " are both located at word level; positions found here are recomputed below
        // whenever an edit shifts the text.
        int equalsIndex = App.FindWordPosition(codeBlock, '=', 0);
        int typeStart = 0;
        // An " As " after the "=" belongs to the initializer expression, not to the declaration,
        // so it is ignored.
        int asIndex = App.FindWordPosition(codeBlock, " As ", 0, false, true);
        if (equalsIndex > -1 && asIndex > equalsIndex)
        {
            asIndex = -1;
        }
        // Under Option Infer Off a local without "As" is an Object. Its value's type still guides
        // the conversion, as late binding calls the value's own members.
        bool declaredObject = asIndex < 1 && !isConst && !ConversionSettings.OptionInfer;
        // Only when the first " As " is directly followed by "new" is the line an "As New"
        // declaration; ConvertAsNew rewrites it and the "=" has to be found again.
        if (asIndex > 0 && asIndex == App.FindWordPosition(codeBlock, " As new ", 0, false, true))
        {
            Functions.ConvertAsNew(ref codeBlock, asIndex + 1);
            equalsIndex = codeBlock.IndexOf('=');
        }

        string typeArguments;
        // removeOnly is true, so "(Of ...)" before the "=" is cut from the text and kept in
        // typeArguments as "<...>"; the cut moves the "=", so it is searched again.
        bool hasTypeArguments = ExtractTypeArguments(ref codeBlock, out typeArguments, true, 0, equalsIndex);
        if (hasTypeArguments)
        {
            equalsIndex = codeBlock.IndexOf('=');
        }

        string typeName = "";
        bool isObjectInitializer = false;
        bool isArray = false;
        bool isArrayInitializer = false;
        bool hasSeparateInitializer = false;
        string initializer = "";
        bool hasAssignment = equalsIndex > 0;
        if (hasAssignment)
        {
            // The call may move an array initializer into initializer and clear hasAssignment,
            // which sends the line through the no-assignment branch below.
            ProcessDeclarationInitializer(ref codeBlock, false, isConst, ref hasAssignment, ref equalsIndex, ref isObjectInitializer, ref isArrayInitializer, ref isArray, ref hasSeparateInitializer, ref initializer, ref arrayBrackets, ref asIndex, ref typeStart, ref typeName, ref typeArguments, ref hasTypeArguments);
        }

        // With no assignment left, a "(" marks an array declaration such as "Dim a(5) As Integer"
        // or "Dim a() As Integer".
        if (!hasAssignment)
        {
            int parenIndex = codeBlock.IndexOf('(');
            isArray = parenIndex > -1;
            if (isArray)
            {
                // A bounds-only array with no As clause, such as "Dim a(5)", is given " As Object"
                // so the element type can be read; the test needs an identifier character before
                // the "(" and the matching ")" to be the last character.
                if (asIndex == -1 && !hasSeparateInitializer && Helpers.findMatchingCloseParen(codeBlock, parenIndex) == codeBlock.Length - 1
                    && parenIndex - 1 > 0 && Helpers.IsIdentifierChar(App.GetLastNonSpaceChar(codeBlock, parenIndex - 1)))
                {
                    codeBlock = codeBlock + " As Object";
                }
                string elementType = DeclarationParser.GetArrayElementType(codeBlock);
                string extractedBrackets;
                Functions.ExtractArrayBrackets(ref codeBlock, out extractedBrackets, "");
                // Brackets made only of "[", "]", spaces and commas carry no bounds, so
                // BuildArrayInitializer builds the initializer; brackets with bounds are kept as
                // they are, and that declaration later gets "= None".
                if (!hasSeparateInitializer && App.ContainsOnlyChars(extractedBrackets, "[] ,"))
                {
                    Functions.BuildArrayInitializer(codeBlock, typeArguments, extractedBrackets, elementType, out arrayBrackets, out initializer, out hasSeparateInitializer, out isArrayInitializer);
                }
                else
                {
                    arrayBrackets = extractedBrackets;
                }
            }

            // " As " is found again because the bracket extraction and the added " As Object"
            // moved it.
            asIndex = App.FindWordPosition(codeBlock, " " + Keywords.As + " ", 0, false, true);
            if (asIndex > 0)
            {
                // The 2 skips the spaces on both sides of the keyword: in "x As Integer" asIndex
                // is 1 and the keyword is 2 long, so typeStart is 5 and the type is "Integer".
                typeStart = asIndex + 2 + Keywords.As.Length;
                typeName = codeBlock.Substring(typeStart).Trim();
            }
            else
            {
                // With no As clause the type is Object unless the separate initializer lets
                // TryInferType work out a type from the text after its "=".
                typeName = "Object";
                if (hasSeparateInitializer)
                {
                    // The separate initializer starts with " = ", as ProcessDeclarationInitializer
                    // stores it, so joining it to the text gives a searchable "=".
                    string fullDeclaration = codeBlock + initializer;
                    int initializerEquals = fullDeclaration.IndexOf('=');
                    string inferredType, inferredTypeArguments, inferredArrayBrackets;
                    if (initializerEquals > -1 && TypeInference.TryInferType(fullDeclaration.Substring(initializerEquals + 1).Trim(), out inferredType, out inferredTypeArguments, out inferredArrayBrackets, false, false))
                    {
                        typeName = inferredType;
                        if (inferredTypeArguments.Length > 0)
                        {
                            typeArguments = TypeArguments.Format(inferredTypeArguments);
                            hasTypeArguments = true;
                        }
                        if (inferredArrayBrackets.Length > 0)
                        {
                            arrayBrackets = ExpressionHelpers.NormalizeArrayBrackets(inferredArrayBrackets);
                            isArray = true;
                        }
                    }
                }
            }
        }

        string declaration = variableName;
        if (Options.Current.AddTypeHints)
        {
            // Under Option Infer Off an untyped local is hinted as Object even when a type was
            // inferred; the inferred type is still recorded below.
            string typeHint = ": " + (declaredObject ? TypeHints.GetTypeHint("Object", "", "", block, false) : TypeHints.GetTypeHint(typeName, typeArguments, arrayBrackets, block, false));
            declaration += typeHint;
        }

        // With an assignment the text from the "=" onward is kept: "x As Integer = 5" becomes "x:
        // <hint> = 5", or "x = 5" without hints.
        if (hasAssignment && equalsIndex > -1)
        {
            declaration = declaration + " " + codeBlock.Substring(equalsIndex);
        }
        else if (hasSeparateInitializer)
        {
            // A separate initializer already starts with " = ", so it is appended directly.
            declaration += initializer;
        }
        else if (isArray)
        {
            // An array with no initializer starts as None.
            declaration += " = None";
        }
        else
        {
            // Any other declaration without a value gets the default value of its type, so the
            // Python name is always bound.
            declaration = declaration + " = " + Declarations.GetDefaultValue(typeName, typeArguments, false);
        }

        // The variable is recorded at the block's depth, which scopes it for later lookups such as
        // type inference.
        VariableTracker.Current.AddVariable(variableName, block.Header.Depth, typeArguments, arrayBrackets, false, typeName, isConst, false);
        // The original indentation is kept and everything else is replaced by the rebuilt
        // declaration.
        codeBlock = App.GetLeadingWhitespace(codeBlock) + declaration;
    }

    /// <summary>
    /// Rewrites a field declaration the same way as ConvertLocalDeclaration, with extra handling
    /// for Shadows (warning), ReadOnly, Shared and WithEvents, and it never infers a type from a
    /// non-constant value. Shared fields and constants are rewritten in place with a ClassVar hint
    /// for shared ones; an instance field with recordField set is queued as "this." + declaration
    /// in InstanceFieldInitializers, and codeBlock is not rebuilt for instance fields. With
    /// recordField set the field is recorded in VariableTracker for the owning type.
    /// </summary>
    public static void ConvertFieldDeclaration(string accessModifier, ref string codeBlock, bool isNested, bool forceShared, out string fieldName, string ownerTypeName, bool recordField, CodeBlocks.Block block, out string arrayBrackets, out bool isReadOnly, out bool isInstanceField)
    {
        arrayBrackets = "";
        isReadOnly = false;
        fieldName = DeclarationParser.GetDeclaredName(codeBlock);
        isInstanceField = false;
        // Const is searched anywhere in the line as a whole word, since modifiers may come before
        // it.
        bool isConst = App.IndexOfWord(codeBlock, Keywords.Const, 0, true) > -1;

        if (App.IndexOfWord(codeBlock, Keywords.Shadows, 0, true) > -1)
        {
            CommentWarnings.Warning(WarningMessages.NoEquivalentToShadows);
            codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Shadows + " ", "", false, true);
        }

        bool isShared = false;
        bool isWithEvents = false;
        // Constants skip the modifier handling, so a constant is neither shared nor an instance
        // field and isInstanceField stays false.
        if (!isConst)
        {
            if (App.IndexOfWord(codeBlock, Keywords.ReadOnly, 0, true) > -1)
            {
                codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.ReadOnly + " ", "", false, true);
                isReadOnly = true;
            }
            // forceShared makes the field shared even without the Shared keyword.
            if (forceShared || App.IndexOfWord(codeBlock, Keywords.Shared + " ", 0, true) > -1)
            {
                isShared = true;
                codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Shared + " ", "static ", false, true);
            }
            else
            {
                isInstanceField = true;
            }
            // WithEvents is only removed from the text and passed on to AddField as a flag.
            if (App.IndexOfWord(codeBlock, Keywords.WithEvents + " ", 0, true) > -1)
            {
                isWithEvents = true;
                codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.WithEvents + " ", "", false, true);
            }
        }

        // The same lone "= null" rule as for locals applies.
        if (StringUtils.EndsWith(codeBlock, "= null") && codeBlock.IndexOf('=') == codeBlock.LastIndexOf('='))
        {
            codeBlock = codeBlock.Replace("= null", "").TrimEnd(new char[] { ' ' });
        }

        int equalsIndex = App.FindWordPosition(codeBlock, '=', 0);
        int typeStart = 0;
        int asIndex = App.FindWordPosition(codeBlock, " As ", 0, false, true);
        if (equalsIndex > -1 && asIndex > equalsIndex)
        {
            asIndex = -1;
        }
        // As for locals, an "As new" declaration is expanded and the "=" found again.
        if (asIndex > 0 && asIndex == App.FindWordPosition(codeBlock, " As new ", 0, false, true))
        {
            Functions.ConvertAsNew(ref codeBlock, asIndex + 1);
            equalsIndex = codeBlock.IndexOf('=');
        }

        string typeArguments;
        // Type arguments before the "=" are cut from the text and kept in typeArguments as
        // "<...>".
        bool hasTypeArguments = ExtractTypeArguments(ref codeBlock, out typeArguments, true, 0, equalsIndex);
        if (hasTypeArguments)
        {
            equalsIndex = codeBlock.IndexOf('=');
        }

        string typeName = "";
        bool isObjectInitializer = false;
        bool isArray = false;
        bool isArrayInitializer = false;
        bool hasSeparateInitializer = false;
        string initializer = "";
        bool hasAssignment = equalsIndex > 0;
        if (hasAssignment)
        {
            // isField is true, so ProcessDeclarationInitializer leaves non-constant fields without
            // a declared type as Object.
            ProcessDeclarationInitializer(ref codeBlock, true, isConst, ref hasAssignment, ref equalsIndex, ref isObjectInitializer, ref isArrayInitializer, ref isArray, ref hasSeparateInitializer, ref initializer, ref arrayBrackets, ref asIndex, ref typeStart, ref typeName, ref typeArguments, ref hasTypeArguments);
        }

        if (!hasAssignment)
        {
            int parenIndex = codeBlock.IndexOf('(');
            isArray = parenIndex > -1;
            if (isArray)
            {
                // The same bounds-only array rule as for locals: "Private a(5)" gains " As Object"
                // before its element type is read.
                if (asIndex == -1 && !hasSeparateInitializer && Helpers.findMatchingCloseParen(codeBlock, parenIndex) == codeBlock.Length - 1
                    && parenIndex - 1 > 0 && Helpers.IsIdentifierChar(App.GetLastNonSpaceChar(codeBlock, parenIndex - 1)))
                {
                    codeBlock = codeBlock + " As Object";
                }
                string elementType = DeclarationParser.GetArrayElementType(codeBlock);
                string extractedBrackets;
                Functions.ExtractArrayBrackets(ref codeBlock, out extractedBrackets, "");
                if (!hasSeparateInitializer && App.ContainsOnlyChars(extractedBrackets, "[] ,"))
                {
                    Functions.BuildArrayInitializer(codeBlock, typeArguments, extractedBrackets, elementType, out arrayBrackets, out initializer, out hasSeparateInitializer, out isArrayInitializer);
                }
                else
                {
                    arrayBrackets = extractedBrackets;
                }
            }

            // " As " is found again after any bracket edits; fields without it stay Object, with
            // no inference from a separate initializer.
            asIndex = App.FindWordPosition(codeBlock, " " + Keywords.As + " ", 0, false, true);
            if (asIndex > 0)
            {
                typeStart = asIndex + 2 + Keywords.As.Length;
                typeName = codeBlock.Substring(typeStart).Trim();
            }
            else
            {
                typeName = "Object";
            }
        }

        string declaration = fieldName;
        if (Options.Current.AddTypeHints)
        {
            string typeHint;
            // A shared field is a class attribute in Python, so its hint is wrapped in
            // ClassVar[...].
            if (isShared)
            {
                typeHint = ": ClassVar[" + TypeHints.GetTypeHint(typeName, typeArguments, arrayBrackets, block, false) + "]";
            }
            else
            {
                typeHint = ": " + TypeHints.GetTypeHint(typeName, typeArguments, arrayBrackets, block, false);
            }
            declaration += typeHint;
        }

        // The value branches match ConvertLocalDeclaration: text from the "=", a separate
        // initializer, "= None" for arrays, else the type's default value.
        if (hasAssignment && equalsIndex > -1)
        {
            declaration = declaration + " " + codeBlock.Substring(equalsIndex);
        }
        else if (hasSeparateInitializer)
        {
            declaration += initializer;
        }
        else if (isArray)
        {
            declaration += " = None";
        }
        else
        {
            declaration = declaration + " = " + Declarations.GetDefaultValue(typeName, typeArguments, false);
        }

        // A constant is recorded, when recordField is set, with no type arguments or brackets and
        // with the constant flag true.
        if (isConst)
        {
            if (recordField)
            {
                VariableTracker.Current.AddField(fieldName, ownerTypeName, accessModifier, "", false, "", false, typeName, true, false, false);
            }
        }
        else if (recordField)
        {
            // The protected flag is set only when accessModifier is exactly "Protected".
            VariableTracker.Current.AddField(fieldName, ownerTypeName, accessModifier, typeArguments, isShared, arrayBrackets, accessModifier == "Protected", typeName, false, false, isWithEvents);
        }
        else
        {
            // When recordField is false, a field already known with a kind other than None has
            // that kind set again.
            string existingType;
            FieldKind fieldKind;
            if (VariableTracker.Current.TryGetField(fieldName, out existingType, out fieldKind) && fieldKind != FieldKind.None)
            {
                VariableTracker.Current.SetFieldKind(fieldName, fieldKind);
            }
        }

        // Shared fields and constants stay at class level, so their rebuilt declaration replaces
        // the line.
        if (isShared | isConst)
        {
            codeBlock = App.GetLeadingWhitespace(codeBlock) + declaration;
            return;
        }

        // The queued entry is "this." + declaration, for example "this.count: <hint> = 0"; when
        // recordField is false nothing is queued.
        if (recordField)
        {
            InstanceFieldInitializers.Add("this." + declaration);
        }
    }

    /// <summary>
    /// Shared by the local and field converters once an "=" is found. A value ending in "}" is
    /// classified as a collection initializer ("From", left as is), an object initializer ("With"
    /// after "new") or an array initializer; otherwise array bounds before the "=" move the value
    /// into a separate initializer. If an assignment remains, the type is read from "As" or
    /// inferred, string values are converted, and array initializer elements are converted to the
    /// element type. Outputs go back through the ref parameters, and hasAssignment false tells the
    /// caller to take its array branch.
    /// </summary>
    private static void ProcessDeclarationInitializer(ref string codeBlock, bool isField, bool isConst, ref bool hasAssignment, ref int equalsIndex, ref bool isObjectInitializer, ref bool isArrayInitializer, ref bool isArray, ref bool hasSeparateInitializer, ref string initializer, ref string arrayBrackets, ref int asIndex, ref int typeStart, ref string typeName, ref string typeArguments, ref bool hasTypeArguments)
    {
        if (StringUtils.EndsWith(codeBlock, '}'))
        {
            // The opening brace matching the final "}" marks where the initializer list starts.
            int openBrace = Helpers.findOpeningBracket(codeBlock, codeBlock.Length - 1);
            if (openBrace > -1)
            {
                // The expression before the brace shows what kind of initializer follows it.
                string beforeBrace = ExpressionHelpers.GetExpressionBefore(codeBlock, openBrace, ChangeToType.None).Trim();
                // "From" marks a collection initializer, which is left to ConvertObjectCreations.
                if (!App.ContainsWholeWord(beforeBrace, -1, "From", false, false, false))
                {
                    if (App.ContainsWholeWord(beforeBrace, -1, Keywords.With, false, false, true))
                    {
                        // "With" counts as an object initializer only when "new" directly follows
                        // the "=".
                        if (App.StartsWithWord(codeBlock, equalsIndex + 1, "new", true, true, true))
                        {
                            isObjectInitializer = true;
                        }
                    }
                    else
                    {
                        // Any other braced value is an array literal, as in "Dim a As Integer() =
                        // {1, 2}" or "Dim a = new Integer() {1, 2}".
                        isArrayInitializer = true;
                        isArray = true;
                        // When "= new" sits at the declaration's own "=", the whole creation moves
                        // out: "a = new Integer() {1, 2}" leaves "a" in codeBlock and " = new
                        // Integer() {1, 2}" in initializer.
                        int newIndex = App.FindWordPosition(codeBlock, "= new", 0, false, true);
                        if (newIndex > 0 && newIndex == equalsIndex)
                        {
                            hasSeparateInitializer = true;
                            initializer = " " + codeBlock.Substring(newIndex);
                            codeBlock = codeBlock.Substring(0, newIndex).TrimEnd(new char[] { ' ' });
                            hasAssignment = false;
                        }
                        else
                        {
                            // Otherwise the brackets come from the declaration itself, and the
                            // number of dimensions is the comma count plus one, so "[,]" gives 2;
                            // RemoveArrayBounds then strips bounds for that many dimensions.
                            Functions.ExtractArrayBrackets(ref codeBlock, out arrayBrackets, "");
                            int dimensionCount = 1 + App.CountChar(arrayBrackets, ',');
                            ExpressionHelpers.RemoveArrayBounds(ref codeBlock, dimensionCount);
                        }
                    }
                }
            }
        }
        else
        {
            // ")=" is spaced out first so the ") =" search below also finds it.
            codeBlock = App.ReplaceOutsideStrings(codeBlock, ")=", ") =", false, false, true);
            int parenEqualsIndex = App.FindWordPosition(codeBlock, ") =", 0, false, true);
            // Bounds written on the name, as in "a(2) As Integer = ..." or "a() = ...", mean the
            // value is an array expression and is moved to the separate initializer; the test
            // reads as A || (B && C).
            if (App.FindWordPosition(codeBlock, ") " + Keywords.As, 0, false, true) > 0 || parenEqualsIndex > 0 && parenEqualsIndex < equalsIndex)
            {
                isArray = true;
                equalsIndex = codeBlock.IndexOf('=');
                hasSeparateInitializer = true;
                initializer = " " + codeBlock.Substring(equalsIndex);
                codeBlock = codeBlock.Substring(0, equalsIndex).TrimEnd(new char[] { ' ' });
                hasAssignment = false;
            }
        }

        if (hasAssignment)
        {
            // " As " is searched again because the edits above may have shifted or removed text.
            asIndex = App.FindWordPosition(codeBlock, " As ", 0, false, true);
            if (equalsIndex > -1 && asIndex > equalsIndex)
            {
                asIndex = -1;
            }
            if (asIndex > 0)
            {
                // The type is the text between " As " and "=": in "x As Integer = 5" asIndex is 1,
                // typeStart is 5, "=" is at 13 and the type is "Integer".
                typeStart = asIndex + " As ".Length;
                equalsIndex = codeBlock.IndexOf('=');
                typeName = codeBlock.Substring(typeStart, equalsIndex - typeStart).Trim();
            }
            else if (isObjectInitializer || equalsIndex + 1 < codeBlock.Length && App.StartsWithWord(codeBlock, equalsIndex + 1, "From", true, false, false))
            {
                // Object and "From" collection initializers keep Object as their type.
                typeName = "Object";
            }
            else
            {
                typeName = "Object";
                // Constants take their type from the value through InferConstantType, which also
                // sets equalsIndex; non-constant fields stay Object.
                if (isConst)
                {
                    DeclarationParser.InferConstantType(codeBlock, ref typeName, out equalsIndex);
                }
                else if (!isField)
                {
                    // Locals infer the type, type arguments and array brackets from the text after
                    // the "=".
                    equalsIndex = codeBlock.IndexOf('=');
                    string inferredType, inferredTypeArguments, inferredArrayBrackets;
                    if (equalsIndex > -1 && TypeInference.TryInferType(codeBlock.Substring(equalsIndex + 1).Trim(), out inferredType, out inferredTypeArguments, out inferredArrayBrackets, false, false))
                    {
                        typeName = inferredType;
                        if (inferredTypeArguments.Length > 0)
                        {
                            typeArguments = TypeArguments.Format(inferredTypeArguments);
                            hasTypeArguments = true;
                        }
                        if (inferredArrayBrackets.Length > 0)
                        {
                            arrayBrackets = ExpressionHelpers.NormalizeArrayBrackets(inferredArrayBrackets);
                            isArray = true;
                        }
                    }
                }
            }

            // A String-typed value, for example "x As String = ...", has its initializer text
            // converted by ConvertStringInitializer; array initializers are left out because their
            // value is a list.
            if (TypeInference.GetBasicType(typeName) == BasicType.String && !isArrayInitializer)
            {
                string valueText = codeBlock.Substring(equalsIndex + 1);
                Functions.ConvertStringInitializer(ref valueText);
                codeBlock = codeBlock.Substring(0, equalsIndex + 1) + valueText;
            }

            // Brackets containing "][" belong to a jagged array, whose elements are not converted
            // here; for other array initializers each element between the braces is converted to
            // the element type typeName.
            if (isArrayInitializer && StringUtils.IndexOf(arrayBrackets, "][") == -1)
            {
                int initializerOpen = codeBlock.IndexOf('{');
                int initializerClose = Helpers.findClosingParen(codeBlock, initializerOpen);
                Functions.ConvertInitializerElements(ref codeBlock, typeName, CollectionKind.ArrayType, initializerOpen, ref initializerClose);
            }
        }
    }

    #endregion


    #region Helper Methods

    /// <summary>
    /// Works in two passes over the line. The first scans every name in ConvertMethodNames and
    /// converts each single-argument call through ConvertMethodObj; the second converts
    /// two-argument CType and DirectCast calls into casts to their type argument. In both passes a
    /// call wrapped in redundant parentheses, as in "(Convert.ToInt32(s)).ToString()", is unwrapped
    /// first when the wrapper is followed by ".", "[" or "(". Each search resumes just after the
    /// previous hit and indices are shifted back when a character before them is removed.
    /// </summary>
    public static void SeparateConvertsFromParameters(ref string codeBlock)
    {
        // Without any "(" there can be no call to convert.
        if (codeBlock.IndexOf('(') == -1)
            return;

        List<string> methodNames = new List<string>();
        methodNames.AddRange(ConvertMethodNames);

        foreach (string methodName in methodNames)
        {
            int convertIndex = -1;
            // The name is searched with "(" attached, so only call forms match, starting one
            // character after the previous hit.
            while ((convertIndex = App.IndexOfWord(codeBlock, methodName + '(', convertIndex + 1, true)) > -1)
            {
                // On cancellation the line is returned with whatever has been converted so far.
                if (App.Cancelled)
                    return;

                // A "(" just before the call may be a wrapper around it; closeParen is the end of
                // the call's own argument list.
                if (convertIndex > 0 && App.GetLastNonSpaceChar(codeBlock, convertIndex - 1) == '(')
                {
                    int openParen = codeBlock.IndexOf('(', convertIndex);
                    int closeParen = Helpers.findClosingParen(codeBlock, openParen);
                    if (closeParen > -1)
                    {
                        // Despite their names, closeParen2 is the wrapper's opening "(" and
                        // openParen2 its matching ")".
                        int closeParen2 = codeBlock.LastIndexOf('(', convertIndex);
                        int openParen2 = Helpers.findClosingParen(codeBlock, closeParen2);
                        // The wrapper counts only when its ")" comes right after the call's ")",
                        // so it encloses nothing but the call.
                        if (openParen2 == closeParen + 1)
                        {
                            char nextChar = App.GetCharAtIndex(codeBlock, openParen2 + 1);
                            if (nextChar == '.' || nextChar == '[' || nextChar == '(')
                            {
                                char before = App.GetLastNonSpaceChar(codeBlock, closeParen2 - 1);
                                // A wrapper preceded by an identifier character, digit, ")" or ">"
                                // is an argument list or generic, not a redundant wrapper, and is
                                // kept.
                                if (!Helpers.IsIdentifierStartChar(before) && !Char.IsDigit(before) && before != ')' && before != '>')
                                {
                                    // The closing paren is removed first because it lies further
                                    // right, so the opening paren's index is still valid for the
                                    // second removal.
                                    codeBlock = codeBlock.Remove(openParen2, 1);
                                    codeBlock = codeBlock.Remove(closeParen2, 1);
                                    // One character before the call was removed, so the call
                                    // starts one position earlier; the next search starts from the
                                    // old index.
                                    convertIndex--;
                                }
                            }
                        }
                    }
                }

                // The argument list is found again since the unwrapping may have moved it.
                int parenIndex = codeBlock.IndexOf('(', convertIndex);
                int endParenIndex = Helpers.findClosingParen(codeBlock, parenIndex);

                // A call with no matching ")", or whose ")" is the line's last character, is not
                // converted here, and the scan for this name stops.
                if (endParenIndex == -1 || endParenIndex == codeBlock.Length - 1)
                {
                    break;
                }
                int endConvert = endParenIndex + 1;

                // Only single-argument calls are converted: "Convert.ToInt32(s, 16)" has two
                // arguments and is left as it is.
                String paramList = Helpers.sGetJustParamList(codeBlock, parenIndex, endParenIndex);
                if (paramList.Length > 0)
                {
                    if (App.SplitToArray(paramList, ',', false).Length == 1)
                    {
                        string convert;
                        if (methodName.IndexOf('.') > -1)
                        {
                            convert = ConversionHelpers.getMethodCallReplacementObject(methodName);
                        }
                        else
                        {
                            convert = ConversionHelpers.getMethodCallReplacement(methodName);
                        }
                        // The replacement name from ConversionHelpers becomes the method object
                        // that rewrites the call over the range from convertIndex to endConvert.
                        ConvertMethodObj conv = new ConvertMethodObj(convert, "", "", new ObjectInitialization(), false);
                        bool handled, wrapped;
                        conv.ConvertMethodMethodCall(ref codeBlock, "", false, ref convertIndex, ref endConvert, "", out handled, out wrapped);
                    }
                }
            }
        }

        // The same unwrapping rule is applied to CType and DirectCast; equalsIndex here holds the
        // position of the cast keyword.
        foreach (string equalsMethod in new string[] { "CType", "DirectCast" })
        {
            int equalsIndex = -1;

            while ((equalsIndex = App.IndexOfWord(codeBlock, equalsMethod, equalsIndex + 1, true)) > -1)
            {
                if (App.Cancelled)
                    return;

                // Only a name directly followed by "(" is a cast call.
                if (App.GetCharAtIndex(codeBlock, equalsIndex + equalsMethod.Length) != '(')
                    continue;
                if (equalsIndex > 0 && App.GetLastNonSpaceChar(codeBlock, equalsIndex - 1) == '(')
                {
                    int openParen = codeBlock.IndexOf('(', equalsIndex);
                    int closeParen = Helpers.findClosingParen(codeBlock, openParen);
                    if (closeParen > -1)
                    {
                        int closeParen2 = codeBlock.LastIndexOf('(', equalsIndex);
                        int openParen2 = Helpers.findClosingParen(codeBlock, closeParen2);
                        if (openParen2 == closeParen + 1)
                        {
                            char nextChar = App.GetCharAtIndex(codeBlock, openParen2 + 1);
                            if (nextChar == '.' || nextChar == '[' || nextChar == '(')
                            {
                                char before = App.GetLastNonSpaceChar(codeBlock, closeParen2 - 1);
                                if (!Helpers.IsIdentifierStartChar(before) && !Char.IsDigit(before) && before != ')' && before != '>')
                                {
                                    codeBlock = codeBlock.Remove(openParen2, 1);
                                    codeBlock = codeBlock.Remove(closeParen2, 1);
                                    equalsIndex--;
                                }
                            }
                        }
                    }
                }
                // The argument list is located again after any unwrapping.
                int parenIndex = codeBlock.IndexOf('(', equalsIndex);
                int endParenIndex = Helpers.findClosingParen(codeBlock, parenIndex);

                if (endParenIndex == -1 || endParenIndex == codeBlock.Length - 1)
                {
                    break;
                }
                int endEquals = endParenIndex + 1;

                String paramList = Helpers.sGetJustParamList(codeBlock, parenIndex, endParenIndex);
                if (paramList.Length > 0)
                {
                    // Only two-argument casts are converted; the second argument is the target
                    // type.
                    string[] parameters = App.SplitToArray(paramList, ',', false);
                    if (parameters.Length == 2)
                    {
                        string typeValue, typeArguments, arrayBrackets;
                        // Square brackets in the type are turned into parentheses before
                        // SplitTypeExpression splits off the type name, type arguments and array
                        // brackets.
                        ExpressionHelpers.SplitTypeExpression(App.ReplaceOutsideStrings(App.ReplaceOutsideStrings(parameters[1].Trim(), "[", "(", true, false, true), "]", ")", true, false, true), out typeValue, out typeArguments, out arrayBrackets);

                        ConversionHelpers.ConvertTypeArguments(ref typeArguments, ref arrayBrackets);

                        ConvertMethodObj cast = new ConvertMethodObj(typeValue, typeArguments, arrayBrackets, new ObjectInitialization(), false);
                        bool handled, wrapped;
                        // ConvertMethodObj rewrites the cast call in place using the split target
                        // type.
                        cast.ConvertMethodMethodCall(ref codeBlock, "", false, ref equalsIndex, ref endEquals, "", out handled, out wrapped);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rewrites one preprocessor directive line: "#If" and "#ElseIf" become "#if" and "#elif"
    /// without "Then", end-of-line comments or statement-end characters, and "#Const" becomes
    /// "#define" or "#undef". A value of TRUE gives "#define" and FALSE or Nothing gives "#undef",
    /// both with the value removed, while any other value keeps its text after "#define". Other
    /// lines get "#Else" and "#End If" rewritten.
    /// </summary>
    public static void PreProcessPreprocessorDirectives(ref string fileText)
    {
        fileText = ExpressionHelpers.PrepareDirectiveLine(fileText);
        // "#Else If" is joined to "#ElseIf" first, so it is caught by the #ELSEIF test below
        // instead of being turned into "#else If".
        fileText = App.ReplaceOutsideStrings(fileText, "#Else If", "#ElseIf", false, false, false);

        if (App.StartsWithWord(fileText, 0, "#IF", true, true, false))
        {
            fileText = App.ReplaceOutsideStrings(fileText, "#If", "#if", false, false, false);

            int thenIndex = App.FindKeyword(fileText, " " + Keywords.Then, -1, true);
            if (thenIndex > 0)
            {
                // One extra character covers the space before "Then", so " Then" is removed whole.
                fileText = fileText.Remove(thenIndex, 1 + Keywords.Then.Length);
            }
            Functions.ExtractAnyEndOfLineComment(ref fileText);
            Functions.RemoveEndOfStatementCharsOnLastSegmentOfLine(ref fileText);
        }
        else if (App.StartsWithWord(fileText, 0, "#ELSEIF", true, true, false))
        {
            fileText = App.ReplaceOutsideStrings(fileText, "#ElseIf", "#elif", false, false, false);

            int thenIndex = App.FindKeyword(fileText, " " + Keywords.Then, -1, true);
            if (thenIndex > 0)
            {
                fileText = fileText.Remove(thenIndex, 1 + Keywords.Then.Length);
            }
            Functions.ExtractAnyEndOfLineComment(ref fileText);
            Functions.RemoveEndOfStatementCharsOnLastSegmentOfLine(ref fileText);
        }
        else if (App.FindWordPosition(fileText, "#Const", 0, false, false) > -1)
        {
            // TRUE is accepted with or without a space after "=" and with or without quotes.
            if (App.ContainsWholeWord(fileText, -1, "= TRUE", true, true, false)
                || App.ContainsWholeWord(fileText, -1, "=TRUE", true, true, false)
                || App.ContainsWholeWord(fileText, -1, "= \"TRUE\"", true, true, false)
                || App.ContainsWholeWord(fileText, -1, "=\"TRUE\"", true, true, false))
            {
                Functions.RemoveDirectiveValue(ref fileText);
                fileText = App.ReplaceOutsideStrings(fileText, "#Const", "#define", false, false, false);
            }
            else if (App.ContainsWholeWord(fileText, -1, "= FALSE", true, true, false)
                || App.ContainsWholeWord(fileText, -1, "=FALSE", true, true, false)
                || App.ContainsWholeWord(fileText, -1, "= \"FALSE\"", true, true, false)
                || App.ContainsWholeWord(fileText, -1, "=\"FALSE\"", true, true, false))
            {
                Functions.RemoveDirectiveValue(ref fileText);
                fileText = App.ReplaceOutsideStrings(fileText, "#Const", "#undef", false, false, false);
            }
            else if (App.ContainsWholeWord(fileText, -1, "= Nothing", true, true, true))
            {
                Functions.RemoveDirectiveValue(ref fileText);
                fileText = App.ReplaceOutsideStrings(fileText, "#Const", "#undef", false, false, false);
            }
            else
            {
                // Any other constant value is kept and the line becomes "#define" followed by the
                // rest of the text.
                fileText = App.ReplaceOutsideStrings(fileText, "#Const", "#define", false, false, false);
            }
        }
        else
        {
            // "#ElseIf" lines were handled above, so the "#Else" replacement here only meets plain
            // "#Else".
            fileText = App.ReplaceOutsideStrings(fileText, "#Else", "#else", false, false, false);
            fileText = App.ReplaceOutsideStrings(fileText, "#End If", "#endif", false, false, false);
            fileText = App.ReplaceOutsideStrings(fileText, "#EndIf", "#endif", false, false, false);
        }
    }

    /// <summary>
    /// Overload for callers that only need the line rewritten and not the generic parameter text.
    /// </summary>
    private static void SetObjectReferenceCreation(ref string Object_Reference_Creation_Line)
    {
        string newObjectType;
        SetObjectReferenceCreation(ref Object_Reference_Creation_Line, out newObjectType);
    }

    /// <summary>
    /// Turns a type header's "(Of ...)" generic parameter list into "&lt;...&gt;" text returned in
    /// newObjectType and removes the list from the line. Each parameter's As constraint becomes "
    /// extends " plus the constraint, a brace list of constraints is joined with " &amp; " after
    /// dropping Class, a lone Class constraint is dropped, and In/Out variance words are removed.
    /// For example "class Box(Of T As IComparable)" becomes "class Box" with newObjectType "&lt;T
    /// extends IComparable&gt;", and "(Of K, V)" gives "&lt;K, V&gt;".
    /// </summary>
    public static void SetObjectReferenceCreation(ref string Object_Reference_Creation_Line, out string newObjectType)
    {
        newObjectType = "";
        int genericFirstChar = App.FindWordPosition(Object_Reference_Creation_Line, "(Of", 0, false, true);
        if (genericFirstChar == -1)
            return;
        // A "(Of" after the line's first "(" belongs to something other than the type name, such
        // as a parameter list, so the line is left alone.
        if (genericFirstChar > (Object_Reference_Creation_Line.IndexOf('(')))
            return;

        int genericLastChar = Helpers.findClosingParen(Object_Reference_Creation_Line, genericFirstChar);
        if (genericLastChar == -1)
            return;

        // The text inside the list with "Of " removed holds the parameters, for example "K, V".
        string typeName = App.ReplaceOutsideStrings(Helpers.sGetParamListAt(Object_Reference_Creation_Line, genericFirstChar), "Of ", "", false, false, true);

        string typeArguments = "";

        string[] typeNamesList = App.SplitToArray(typeName, ',', false);
        foreach (string currentTypeName in typeNamesList)
        {
            string originalTypeName = currentTypeName.Trim();

            int asTypeInfoIndex = App.IndexOfWord(originalTypeName, Keywords.As, 0, true);
            if (asTypeInfoIndex > -1)
            {
                // The 2 is the length of "As"; the constraint text starts after it.
                string patternName = originalTypeName.Substring(asTypeInfoIndex + 2).Trim();
                if (StringUtils.StartsWith(patternName, '{'))
                {
                    // The outer braces are cut, leaving the comma-separated constraints.
                    string patternName2 = patternName.Substring(1, patternName.Length - 2).Trim();
                    string[] options = App.SplitToArray(patternName2, ',', false);
                    if (options.Length == 1)
                    {
                        patternName = patternName2;
                    }
                    else
                    {
                        string patternName3 = "";
                        int patternIndex = 0;
                        for (int i = 0; i < options.Length; i++)
                        {
                            string option = options[i].Trim();
                            // A Class constraint has nothing to be written as in a brace list, so
                            // it is skipped and patternIndex is not raised.
                            if (option == Keywords.Class)
                                continue;
                            patternIndex++;
                            // A generic constraint such as "IList(Of T)" has its "(Of ...)"
                            // converted in place to "<...>".
                            if (App.FindWordPosition(option, "(Of ", 0, false, true) > -1)
                            {
                                string optionTypeArguments;
                                ExtractTypeArguments(ref option, out optionTypeArguments, false, -1, -1);
                            }
                            if (patternIndex > 1)
                            {
                                patternName3 += " & ";
                            }
                            patternName3 += option;
                        }
                        patternName = patternName3;
                    }
                }
                // A lone "new" constraint, without "new()", is written back as "New".
                if (App.IndexOfWord(patternName, "new", 0, true) > -1 && App.IndexOfWord(patternName, "new()", 0, true) == -1)
                {
                    patternName = App.ReplaceWholeWord(patternName, "new", "New", false, true);
                }

                // When the only constraint is Class, the parameter keeps just its name.
                if (patternName == Keywords.Class)
                {
                    originalTypeName = originalTypeName.Substring(0, asTypeInfoIndex).Trim();
                }
                else
                {
                    originalTypeName = originalTypeName.Substring(0, asTypeInfoIndex).Trim() + " extends " + patternName;
                }
            }

            // Variance words such as "Out T" or "In T" are dropped by keeping the text after the
            // first space.
            if (App.StartsWithWord(originalTypeName, 0, "Out ", false, false, true)
                || App.StartsWithWord(originalTypeName, 0, "In ", false, false, true))
            {

                int space = originalTypeName.IndexOf(' ');
                originalTypeName = originalTypeName.Substring(space + 1);
            }

            if (typeArguments.Length == 0)
            {
                typeArguments = originalTypeName;
            }
            else
            {
                typeArguments = typeArguments + ", " + originalTypeName;
            }
        }
        typeArguments = "<" + typeArguments + ">";
        newObjectType = typeArguments;
        // The generic list is removed from its "(" through its matching ")"; the length includes
        // both parens.
        Object_Reference_Creation_Line = Object_Reference_Creation_Line.Remove(genericFirstChar, 1 + genericLastChar - genericFirstChar);
    }

    /// <summary>
    /// Classifies one Imports line and rewrites it. Microsoft.VisualBasic namespaces only set
    /// VBNamespaceImported and leave the line as is, apart from creating helper classes for
    /// ControlChars or FileIO.FileSystem. Other imports go through ImportMappings.ConvertImport: a
    /// matching alias becomes "from X import Alias", other aliases and types needing conversion
    /// become comments with a warning, and a plain namespace becomes "from X import *".
    /// allImportsRemoved starts true and is set false where an alias line or its comment stays in
    /// the output.
    /// </summary>
    public static void UpdateImports(ref string ImportsLine, out bool VBNamespaceImported, out string importTarget, out string importAlias, out bool allImportsRemoved)
    {
        VBNamespaceImported = false;
        allImportsRemoved = true;
        ImportsLine = ImportsLine.Trim();
        // An "=" marks an alias import such as "Imports IO = System.IO".
        int equalsSign = ImportsLine.IndexOf('=');
        bool usingAliasTypeDeclaration = equalsSign > -1;
        if (usingAliasTypeDeclaration)
        {
            importTarget = ImportsLine.Substring(equalsSign + 1).Trim();
            // For "Imports IO = System.IO" the target is "System.IO" and the alias "IO"; the line
            // has to begin with "Imports ".
            importAlias = ImportsLine.Substring(0, equalsSign).Trim().Substring("Imports ".Length).Trim();
        }
        else
        {
            importTarget = ImportsLine.Substring("Imports ".Length).Trim();
            importAlias = "";
        }
        // A whole-word Microsoft.VisualBasic import needs no Python import; only the flag is set,
        // and an alias form counts as not removed.
        if (App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC", false, true, false))
        {
            if (usingAliasTypeDeclaration)
                allImportsRemoved = false;
            VBNamespaceImported = true;
            return;
        }
        // Other Microsoft.VisualBasic imports are handled here, leaving the Compatibility
        // namespaces to the checks further down.
        if (App.FindWordPosition(ImportsLine, "MICROSOFT.VISUALBASIC", 0, false, false) > -1 
            && !App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC.COMPATIBILITY", false, false, false)
            && !App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC.COMPATIBILITY.VB6", false, false, false))
        {
            if (App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC", false, false, false))
            {
                VBNamespaceImported = true;
                return;
            }

            VBNamespaceImported = true;
            // These four sub-namespaces fall through to ConvertImport; every other
            // Microsoft.VisualBasic import ends here with the flag set.
            if (!App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC.APPLICATIONSERVICES", false, false, false)
                && !App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC.DEVICES", false, false, false)
                && !App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC.FILEIO", false, false, false)
                && !App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC.LOGGING", false, false, false))
            {
                if (usingAliasTypeDeclaration)
                    allImportsRemoved = false;

                // ControlChars and FileIO.FileSystem get Python helper classes generated in place
                // of an import.
                if (App.ContainsWholeWord(ImportsLine, -1, "Microsoft.VisualBasic.ControlChars", false, false, false))
                {
                    CreateHelperClasses.PyCreateControlCharsClass();
                }
                else if (App.ContainsWholeWord(ImportsLine, -1, "Microsoft.VisualBasic.FileIO.FileSystem", false, false, false))
                {
                    CreateHelperClasses.PyCreateFileIOFileSystemClass();
                }
                return;
            }
        }

        bool isType, isNamespace, needsConverting;
        string converted;
        // ConvertImport may rewrite importTarget and reports whether the target is a type, a
        // namespace, or needs converting, with the mapped text in converted.
        ImportMappings.ConvertImport(ref importTarget, usingAliasTypeDeclaration, out isType, out isNamespace, out needsConverting, out converted);
        if (needsConverting)
        {
            if (usingAliasTypeDeclaration)
            {
                // An alias that equals the last segment of the target, as in "Imports Foo =
                // A.B.Foo", can be written as "from <converted> import Foo"; any other alias is
                // commented out with a warning.
                if (importAlias == Helpers.getLastWord(importTarget, -1)
                    && converted.Length > 0)
                {
                    ImportsLine = App.GetLeadingWhitespace(ImportsLine) + @"from " + converted + @" import " + importAlias;
                }
                else
                {
                    ImportsLine = CommentHelpers.FormComment(App.CurrentProgram);
                    CommentWarnings.Warning(WarningMessages.TypeAliases);
                    allImportsRemoved = false;
                }
            }
            else
            {
                // A non-alias import that needs conversion is commented out with a warning, and
                // allImportsRemoved stays true.
                ImportsLine = CommentHelpers.FormComment(App.CurrentProgram);
                CommentWarnings.Warning(WarningMessages.ImportingType);
            }
        }
        else if (isType)
        {
            // A type import only sets the flag and leaves the line unchanged.
            VBNamespaceImported = true;
        }
        else if (usingAliasTypeDeclaration)
        {
            // An alias whose target needed no conversion is commented out; the warning says
            // whether the target was found to be a namespace.
            ImportsLine = CommentHelpers.FormComment(App.CurrentProgram);
            if (isNamespace)
            {
                CommentWarnings.Warning(WarningMessages.NamespaceAliases);
            }
            else
            {
                CommentWarnings.Warning(WarningMessages.CouldNotConfirmAliasAsNamespaceOrType);
            }
            allImportsRemoved = false;
        }
        else if (App.ContainsWholeWord(ImportsLine, -1, "MICROSOFT.VISUALBASIC.COMPATIBILITY", false, false, false))
        {
            VBNamespaceImported = true;
        }
        else
        {
            // A plain namespace becomes a wildcard import, for example "from System.IO import *".
            ImportsLine = App.GetLeadingWhitespace(ImportsLine) + @"from " + importTarget + @" import *";
        }
    }

    /// <summary>
    /// Finds each "TypeOf" and the first "==" or "!=" after it, and replaces "TypeOf expr op Type"
    /// with "isinstance(expr, Type)". For example "if TypeOf obj == Foo:" becomes "if
    /// isinstance(obj, Foo):": the tested expression is the text between the keyword and the
    /// operator, and the type is the expression after the operator. A "!=" first goes through
    /// SwitchOrderOfInnerParenCloseAndQuestionMarkIfNeeded, which can move the keyword and the
    /// operator.
    /// </summary>
    public static void ConvertTypeOfExpressions(ref string codeBlock)
    {
        int typeOfIndex = -1;
        // The length test keeps the next search start inside the text.
        while (codeBlock.Length > typeOfIndex + 1 && (typeOfIndex = App.IndexOfWord(codeBlock, Keywords.TypeOf, typeOfIndex + 1, true)) > -1)
        {
            if (App.Cancelled)
                return;
            
            // A "TypeOf" preceded by "." is a member name and is skipped.
            if (typeOfIndex > 0 && codeBlock[typeOfIndex - 1] == '.')
            {
                continue;
            }

            int first = typeOfIndex + Keywords.TypeOf.Length;

            int open;

            // For "TypeOf(...)" the operator search starts at the closing paren, so an operator
            // inside the parens is not taken.
            if (App.GetCharAtIndex(codeBlock, first) == '(')
            {
                int firstParenOpen = App.FindWordPosition(codeBlock, '(', first);
                int firstParenClose = Helpers.findClosingParen(codeBlock, firstParenOpen);

                if (firstParenClose == -1)
                {
                    continue;
                }

                open = firstParenClose;
            }
            else
            {
                open = typeOfIndex;
            }

            // Both operators are searched from the same start, and whichever comes first is used.
            int equalsOpIndex = App.FindWordPosition(codeBlock, "==", open, false, true);
            int notEqualsOpIndex = App.FindWordPosition(codeBlock, "!=", open, false, true);
            int opIndex;

            if (equalsOpIndex > -1 && ((notEqualsOpIndex == -1) || (equalsOpIndex < notEqualsOpIndex)))
            {
                opIndex = equalsOpIndex;
            }
            else
            {
                if (notEqualsOpIndex > -1 && ((equalsOpIndex == -1) || (notEqualsOpIndex < equalsOpIndex)))
                {
                    opIndex = notEqualsOpIndex;
                    // The swap may move text, so the end of the keyword is recomputed from the
                    // updated typeOfIndex.
                    Functions.SwitchOrderOfInnerParenCloseAndQuestionMarkIfNeeded(ref codeBlock, ref typeOfIndex, ref opIndex);
                    first = typeOfIndex + Keywords.TypeOf.Length;
                }
                else
                {
                    opIndex = -1;
                }
            }

            if (opIndex > -1)
            {
                // The type text is the expression after the operator.
                string typeText = ExpressionHelpers.GetExpressionAfter(codeBlock, opIndex + 1, ChangeToType.None).Trim();

                if (typeText.Length > 0)
                {
                    // A type ending in a parenthesized list that holds more than "()", spaces and
                    // commas, such as "List(Of Integer)", is cut back to "List" and the list is
                    // removed from the line.
                    if (StringUtils.EndsWith(typeText, ')'))
                    {
                        // The type's end is found from the first place its text occurs in the
                        // line.
                        int typeEnd = StringUtils.IndexOf(codeBlock, typeText) + typeText.Length - 1;
                        int typeParenOpen = Helpers.findOpeningBracket(codeBlock, typeEnd);
                        if (typeParenOpen > -1 && !App.ContainsOnlyChars(codeBlock.Substring(typeParenOpen, 1 + typeEnd - typeParenOpen), "() ,"))
                        {
                            typeText = typeText.Substring(0, typeText.Length - (1 + typeEnd - typeParenOpen)).TrimEnd();
                            Functions.RemoveAnyFollowingTypeArgumentsInParentheses(ref codeBlock, typeParenOpen);
                        }
                    }

                    if (App.EnableExtraAnalysis)
                    {
                        TypeReferences.Add(typeText);
                    }

                    // The tested expression is everything between the keyword and the operator,
                    // trimmed.
                    string testedExpression = codeBlock.Substring(first, opIndex - first).Trim();
                    int expressionEnd = codeBlock.IndexOf(typeText, opIndex) + typeText.Length;
                    // The whole span from the keyword through the end of the type text is replaced
                    // by the isinstance call.
                    codeBlock = StringUtils.ReplaceRange(codeBlock, typeOfIndex, expressionEnd - typeOfIndex, "isinstance(" + testedExpression + ", " + typeText + ")");
                }
            }
        }
    }

    /// <summary>
    /// Rewrites each "TryCast(expr, Type)" as "expr if isinstance(expr, Type) else None". When expr
    /// is a method call whose return type VariableTracker knows, its value is first assigned to a
    /// temporary in precedingStatements so the call runs once; for example "y = TryCast(GetItem(),
    /// Foo).Name" becomes a temporary assignment plus "y = (&lt;temp&gt; if
    /// isinstance(&lt;temp&gt;, Foo) else None).Name".
    /// </summary>
    public static void ConvertTryCastExpressions(ref string codeBlock, StringBuilder precedingStatements)
    {
        int tryCastIndex = -1;
        while ((tryCastIndex = App.IndexOfWord(codeBlock, "TryCast", tryCastIndex + 1, true)) > -1)
        {
            if (App.Cancelled)
                return;

            // Only "TryCast" directly followed by "(" is a call.
            if (App.GetCharAtIndex(codeBlock, tryCastIndex + "TryCast".Length) != '(')
                continue;

            int parenIndex = tryCastIndex + "TryCast".Length;
            string[] arguments = App.SplitToArray(Helpers.sGetParamListAt(codeBlock, parenIndex), ',', false);
            // A call without exactly two arguments ends the method, so later TryCast calls on the
            // line stay as they are.
            if (arguments.Length != 2)
                return;

            int endParenIndex = Helpers.findClosingParen(codeBlock, parenIndex);
            string castExpression = arguments[0].Trim();
            string castType = arguments[1].Trim();
            string castTypeArguments;
            // The cast type's "(Of ...)" is converted in place to "<...>".
            ExtractTypeArguments(ref castType, out castTypeArguments, false, -1, -1);

            // A trailing parenthesized type-argument list left on the type is removed as well.
            if (StringUtils.EndsWith(castType, ')'))
            {
                int openParen = Helpers.findOpeningParen(castType, castType.Length - 1);
                if (openParen > -1)
                {
                    Functions.RemoveAnyFollowingTypeArgumentsInParentheses(ref castType, openParen);
                }
            }

            string testedName;
            string returnType, returnTypeArguments, returnArrayBrackets;
            if (VariableTracker.Current.TryGetMethodReturnType(castExpression, out returnType, out returnTypeArguments, out returnArrayBrackets))
            {
                // The tested name comes from PythonText.TempVariableName, and the assignment keeps
                // the line's indentation.
                testedName = PythonText.TempVariableName;
                string tempAssignment = App.GetLeadingWhitespace(codeBlock) + testedName + " = " + castExpression + ";";
                precedingStatements.Append("\r\n" + tempAssignment);
            }
            else
            {
                testedName = castExpression;
            }

            if (App.EnableExtraAnalysis)
            {
                string typeName, typeArguments, arrayBrackets;
                ExpressionHelpers.SplitTypeExpression(castType, out typeName, out typeArguments, out arrayBrackets);
                TypeReferences.Add(typeName);
            }

            string conditional = testedName + " if isinstance(" + testedName + ", " + castType + ") else None";
            char nextChar = App.GetCharAtIndex(codeBlock, endParenIndex + 1);
            // Python's conditional expression binds loosest, so it is wrapped in parens when a
            // ".", "=" or "!" follows; otherwise ".Name" would apply only to None.
            if (nextChar == '.' || nextChar == '=' || nextChar == '!')
            {
                codeBlock = StringUtils.ReplaceRange(codeBlock, tryCastIndex, 1 + endParenIndex - tryCastIndex, "(" + conditional + ")");
            }
            else
            {
                // Anywhere else the conditional replaces the call without extra parens.
                codeBlock = StringUtils.ReplaceRange(codeBlock, tryCastIndex, 1 + endParenIndex - tryCastIndex, conditional);
            }
        }
    }

    /// <summary>
    /// Rewrites a Catch line as an except clause: a bare "Catch" becomes "except:", "Catch ex As
    /// IOException" becomes "except IOException as ex:", and "Catch ex" takes ex's type from the
    /// block's declarations, or Object. A named exception is recorded at the block's depth.
    /// </summary>
    public static void ConvertCatchStatement(ref string codeBlock, CodeBlocks.Block block)
    {
        // A bare Catch is handled before any When filter is looked at.
        if (codeBlock.Trim() == Keywords.Catch)
        {
            codeBlock = App.ReplaceOutsideStrings(codeBlock, Keywords.Catch, "except:", false, false, true);
            return;
        }

        int catchIndex = App.IndexOfWord(codeBlock, Keywords.Catch, 0, true);
        int whenIndex = App.FindWordPosition(codeBlock, " When ", 0, false, true);
        // The except clause has no filter, so the When filter is cut before the name and type are
        // read.
        if (whenIndex > 0)
            codeBlock = codeBlock.Substring(0, whenIndex).TrimEnd();
        string exceptionName = "";
        string exceptionType = "";
        string typeArguments = "";
        string arrayBrackets = "";
        int asIndex = App.IndexOfWord(codeBlock, Keywords.As, catchIndex, true);
        // The name starts one character past the keyword, after its space.
        int nameStart = catchIndex + Keywords.Catch.Length + 1;
        string exceptClause;

        if (asIndex > -1)
        {
            string declaredType;
            // The text after Catch is split into name and declared type, and the type is then
            // split into name, type arguments and brackets.
            DeclarationParser.SplitNameAndType(codeBlock.Substring(nameStart).Trim(), out exceptionName, out declaredType);
            ExpressionHelpers.SplitTypeExpression(declaredType, out exceptionType, out typeArguments, out arrayBrackets);
        }
        else if (codeBlock.Trim().Length > Keywords.Catch.Length)
        {
            // Without As, the rest of the line is the name of a variable declared earlier; the
            // first declaration item that knows it supplies the type.
            exceptionName = codeBlock.Substring(nameStart).Trim();
            bool found = false;
            for (int i = 0; i < block.Declarations.Items.Count; i++)
            {
                if (block.Declarations.Items[i].TryGetVariable(exceptionName, out exceptionType, out typeArguments, out arrayBrackets))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                exceptionType = "Object";
            }
        }

        if (exceptionName.Length > 0)
        {
            exceptClause = "except " + exceptionType + " as " + exceptionName + ":";
            VariableTracker.Current.AddVariable(exceptionName, block.Header.Depth, typeArguments, arrayBrackets, false, exceptionType, false, false);
        }
        else
        {
            // Reached when the line is "Catch" with only a cut When filter, as in "Catch When
            // ready", so the clause is "except" plus an empty type and ":".
            exceptClause = "except " + exceptionType + ":";
        }

        // Everything from the Catch keyword to the end of the line is replaced, keeping the
        // indentation before it.
        codeBlock = StringUtils.ReplaceRange(codeBlock, catchIndex, codeBlock.Length - catchIndex, exceptClause);

        if (App.EnableExtraAnalysis)
        {
            TypeReferences.Add(exceptionType);
        }

        // A cut When filter raises a warning when an exception name exists.
        if (whenIndex > 0 && exceptionName.Length > 0)
        {
            CommentWarnings.Warning(WarningMessages.CatchFilter);
        }
    }

    /// <summary>
    /// Rewrites "For Each x As T In items" as "for x in items:". The loop variable's type comes
    /// from the As clause, then from VariableTracker, then from the collection: an array's element
    /// type, IEnumerable's type argument, KeyValuePair for maps, Char for strings, else the type of
    /// "items[0]"; Object is the fallback. The As clause is removed from the text, the typed
    /// variable is recorded, and when the body assigns the loop variable, InsertLoopVariableCopy is
    /// called.
    /// </summary>
    public static void ConvertForEachLoop(ref string codeBlock, CodeBlocks.Block block, out string replacementLine, out bool removeLine, List<string> bodyLines, int lineIndex, StringBuilder precedingStatements)
    {
        replacementLine = "";
        removeLine = false;

        int forEachIndex = App.FindWordPosition(codeBlock, Keywords.ForEach + " ", 0, false, true);
        string loopVariable = Helpers.getVariableName(codeBlock, forEachIndex + (Keywords.ForEach + " ").Length);
        string loopVariableType = "";
        string typeArguments = "";
        string arrayBrackets = "";
        int inIndex = App.IndexOfWord(codeBlock, Keywords.In, forEachIndex, true);
        string collection = codeBlock.Substring(inIndex + Keywords.In.Length).Trim();
        // A trailing ")" with no matching "(" in the collection text is dropped.
        if (StringUtils.EndsWith(collection, ')') && Helpers.findOpeningBracket(collection, collection.Length - 1) == -1)
        {
            collection = collection.Substring(0, collection.Length - 1);
        }

        // A dotted loop variable, such as a member, gets no type handling.
        if (loopVariable.IndexOf('.') == -1)
        {
            int asIndex = App.IndexOfWord(codeBlock, Keywords.As, forEachIndex, true);
            // An As clause only counts between "For Each" and "In".
            if (asIndex > forEachIndex && asIndex < inIndex)
            {
                // Type arguments between As and In are cut out and kept in typeArguments; the cut
                // moves "In", so it is found again.
                if (ExtractTypeArguments(ref codeBlock, out typeArguments, true, asIndex, inIndex))
                {
                    inIndex = App.IndexOfWord(codeBlock, Keywords.In, forEachIndex, true);
                }
                loopVariableType = Helpers.getVariableName(codeBlock, asIndex + Keywords.As.Length + 1);
                int typeIndex = App.FindWordPosition(codeBlock, loopVariableType, asIndex + Keywords.As.Length + 1, false, true);
                // Array brackets right after the type, as in "As Integer()", are normalized into
                // arrayBrackets and removed from the text.
                if (App.GetCharAtIndex(codeBlock, typeIndex + loopVariableType.Length) == '(')
                {
                    int bracketsOpen = codeBlock.IndexOf('(', typeIndex + loopVariableType.Length);
                    int bracketsClose = Helpers.findMatchingCloseParen(codeBlock, bracketsOpen);
                    if (bracketsClose > -1)
                    {
                        arrayBrackets = ExpressionHelpers.NormalizeArrayBrackets(codeBlock.Substring(bracketsOpen, 1 + bracketsClose - bracketsOpen));
                        codeBlock = codeBlock.Remove(bracketsOpen, 1 + bracketsClose - bracketsOpen);
                    }
                }
                // Starting one before As, the removal covers the leading space, the keyword, the
                // following space and the type: "For Each x As Integer In a" becomes "For Each x
                // In a".
                codeBlock = codeBlock.Remove(asIndex - 1, 2 + Keywords.As.Length + loopVariableType.Length);
                VariableTracker.Current.AddVariable(loopVariable, block.Header.Depth, typeArguments, arrayBrackets, true, loopVariableType, false, false);
                // The loop variable is also passed to RecordLoopVariable with the body lines and
                // its line index.
                Functions.RecordLoopVariable(codeBlock, bodyLines, lineIndex, loopVariable, loopVariableType, typeArguments, arrayBrackets);
            }

            if (loopVariableType.Length == 0)
            {
                loopVariableType = VariableTracker.Current.GetVariableType(loopVariable);
            }

            if (loopVariableType.Length == 0)
            {
                string collectionType, collectionTypeArguments, collectionArrayBrackets;
                if (TypeInference.TryInferType(collection, out collectionType, out collectionTypeArguments, out collectionArrayBrackets, false, false))
                {
                    // When the collection is an array, TryInferType's type is the element type.
                    if (collectionArrayBrackets.Length > 0)
                    {
                        loopVariableType = collectionType;
                        typeArguments = collectionTypeArguments;
                    }
                    else if (collectionTypeArguments.Length > 0 && (collectionType == "IEnumerable" || collectionType == "System.Collections.Generic.IEnumerable"))
                    {
                        // For IEnumerable(Of T) the single type argument is unwrapped and split
                        // into the element's type, type arguments and brackets.
                        string elementType, elementTypeArguments, elementArrayBrackets;
                        ExpressionHelpers.SplitTypeExpression(TypeArguments.Unwrap(collectionTypeArguments), out elementType, out elementTypeArguments, out elementArrayBrackets);
                        loopVariableType = elementType;
                        typeArguments = elementTypeArguments;
                        arrayBrackets = elementArrayBrackets;
                    }
                    else if (collectionTypeArguments.Length > 0 && GenericCollections.IsMapType(collectionType))
                    {
                        // A map yields key-value pairs, so the variable is typed KeyValuePair with
                        // the map's type arguments.
                        loopVariableType = "KeyValuePair";
                        typeArguments = collectionTypeArguments;
                        arrayBrackets = collectionArrayBrackets;
                    }
                    else if (collectionTypeArguments.Length == 0 && TypeInference.GetBasicType(collectionType) == BasicType.String)
                    {
                        loopVariableType = "Char";
                    }
                    else
                    {
                        string itemType, itemTypeArguments, itemArrayBrackets;
                        // Any other collection takes the type that indexing its first element
                        // would have.
                        if (TypeInference.TryInferType(collection + "[0]", out itemType, out itemTypeArguments, out itemArrayBrackets, false, false))
                        {
                            loopVariableType = itemType;
                            typeArguments = itemTypeArguments;
                            arrayBrackets = itemArrayBrackets;
                        }
                    }
                }

                // Only an inferred type is recorded; the Object fallback is not stored in the
                // tracker.
                if (loopVariableType.Length > 0)
                {
                    VariableTracker.Current.AddVariable(loopVariable, block.Header.Depth, typeArguments, arrayBrackets, true, loopVariableType, false, false);
                }
                else
                {
                    loopVariableType = "Object";
                }
            }
        }

        // The keywords are swapped outside strings and ":" ends the Python loop header.
        codeBlock = App.ReplaceOutsideStrings(codeBlock, Keywords.ForEach + " ", "for ", false, false, true);
        codeBlock = App.ReplaceOutsideStrings(codeBlock, " " + Keywords.In + " ", " in ", false, false, true);
        codeBlock = codeBlock + ":";

        int usageIndex = ConversionHelpers.FindLoopVariableAssignment(bodyLines, lineIndex);
        if (usageIndex > -1)
        {
            Functions.InsertLoopVariableCopy(codeBlock, bodyLines, lineIndex, usageIndex, precedingStatements);
        }
    }

    public static void RemoveModifiers(ref string codeBlock)
    {
        // The modifiers found are removed as one whole-word run followed by a space.
        string modifiers = DeclarationParser.GetModifiers(codeBlock);
        if (modifiers.Length > 0)
        {
            codeBlock = App.ReplaceWholeWord(codeBlock, modifiers + " ", "", false, true);
        }
    }

    /// <summary>
    /// Turns a Structure header into a Python class header: Partial is dropped, Shadows is warned
    /// about and removed, generic parameters are moved out and modifiers are removed.
    /// </summary>
    public static void ConvertStructureHeader(ref string codeBlock)
    {
        codeBlock = App.ReplaceWholeWord(codeBlock, "Partial ", "", false, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Structure, "class", false, true);
        if (App.IndexOfWord(codeBlock, Keywords.Shadows, 0, true) > -1)
        {
            CommentWarnings.Warning(WarningMessages.NoEquivalentToShadows);
            codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Shadows + " ", "", false, true);
        }
        // The generic list is converted before modifiers are stripped, using the overload that
        // discards the generic text.
        SetObjectReferenceCreation(ref codeBlock);
        RemoveModifiers(ref codeBlock);
    }

    /// <summary>
    /// Turns a Class or Module header into a Python class header; isAbstractOrModule is set for
    /// MustInherit classes and for modules.
    /// </summary>
    public static void ConvertClassHeader(HeaderKind headerKind, ref string codeBlock, out bool isAbstractOrModule)
    {
        isAbstractOrModule = false;
        codeBlock = App.ReplaceWholeWord(codeBlock, "Partial ", "", false, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Class, "class", false, true);
        // NotInheritable has no counterpart and is dropped without any flag.
        codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.NotInheritable + " ", "", false, true);
        if (App.IndexOfWord(codeBlock, Keywords.MustInherit, 0, true) > -1)
        {
            isAbstractOrModule = true;
            codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.MustInherit + " ", "", false, true);
        }
        if (App.IndexOfWord(codeBlock, Keywords.Shadows, 0, true) > -1)
        {
            CommentWarnings.Warning(WarningMessages.NoEquivalentToShadows);
            codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Shadows + " ", "", false, true);
        }
        if (headerKind == HeaderKind.ModuleHeader)
        {
            isAbstractOrModule = true;
            codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Module, "class", false, true);
        }
        SetObjectReferenceCreation(ref codeBlock);
        RemoveModifiers(ref codeBlock);
    }

    /// <summary>
    /// Interfaces also become Python classes, with the same Partial, Shadows, generic and modifier
    /// handling.
    /// </summary>
    public static void ConvertInterfaceHeader(ref string codeBlock)
    {
        codeBlock = App.ReplaceWholeWord(codeBlock, "Partial ", "", false, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Interface, "class", false, true);
        if (App.IndexOfWord(codeBlock, Keywords.Shadows, 0, true) > -1)
        {
            CommentWarnings.Warning(WarningMessages.NoEquivalentToShadows);
            codeBlock = App.ReplaceWholeWord(codeBlock, Keywords.Shadows + " ", "", false, true);
        }
        SetObjectReferenceCreation(ref codeBlock);
        RemoveModifiers(ref codeBlock);
    }

    /// <summary>
    /// Turns each "{...}" on the line into a Python list "[...]". A brace is skipped when it
    /// carries TempInitDictRefTag, lies inside curly or square brackets, starts the line, or
    /// follows "]", "From" or "With"; nested braces in its elements are converted too unless
    /// preceded by "]" or an identifier character. When the new list sits in a "list(" call, the
    /// call is removed, so "list({1, 2})" becomes "[1, 2]".
    /// </summary>
    public static void ConvertBracesToLists(ref string codeBlock, bool topLevel, BraceContext context)
    {
        int braceIndex = -1;
        while ((braceIndex = App.FindWordPosition(codeBlock, '{', braceIndex + 1)) > -1)
        {
            if (App.Cancelled)
                return;

            // A tagged dictionary literal from ConvertObjectCreations is stepped over.
            if (App.StartsWithWord(codeBlock, braceIndex + 1, TempInitDictRefTag, true, true, true))
            {
                braceIndex++;
                continue;
            }

            int closeBrace = Helpers.findClosingParen(codeBlock, braceIndex);
            // An unmatched brace ends the scan.
            if (closeBrace == -1)
                return;

            if (!Helpers.isInsideBrackets(codeBlock, braceIndex, BracketKind.Curly)
                && !Helpers.isInsideBrackets(codeBlock, braceIndex, BracketKind.Square)
                && codeBlock.Substring(0, braceIndex).Trim().Length != 0)
            {
                string elements = Helpers.sGetJustParamList(codeBlock, braceIndex, closeBrace);
                // An empty "{}" becomes "[]".
                if (elements.Length == 0)
                {
                    codeBlock = StringUtils.ReplaceCharAt(codeBlock, braceIndex, '[');
                    codeBlock = StringUtils.ReplaceCharAt(codeBlock, closeBrace, ']');
                }
                else if (braceIndex <= 0
                    || App.GetLastNonSpaceChar(codeBlock, braceIndex - 1) != ']'
                    && !App.ContainsWholeWord(codeBlock, braceIndex - 1, "From", true, false, false)
                    && !App.ContainsWholeWord(codeBlock, braceIndex - 1, Keywords.With, true, false, true))
                {
                    // The condition reads braceIndex <= 0 || (A && B && C): collection and object
                    // initializers after "From" or "With" and braces after "]" are kept.
                    int innerBrace = -1;
                    while ((innerBrace = App.FindWordPosition(elements, '{', innerBrace + 1)) > -1)
                    {
                        char before = App.GetLastNonSpaceChar(elements, innerBrace - 1);
                        // A nested brace after "]" or an identifier character is not a plain list
                        // and is kept.
                        if (before != ']' && !Helpers.IsIdentifierChar(before))
                        {
                            int innerClose = Helpers.findClosingParen(elements, innerBrace);
                            if (innerClose > -1)
                            {
                                elements = StringUtils.ReplaceCharAt(elements, innerBrace, '[');
                                elements = StringUtils.ReplaceCharAt(elements, innerClose, ']');
                            }
                        }
                    }

                    // The converted elements replace the whole braced range, outer brackets
                    // included.
                    codeBlock = StringUtils.ReplaceRange(codeBlock, braceIndex, 1 + closeBrace - braceIndex, "[" + elements + "]");

                    if (App.ContainsWholeWord(codeBlock, braceIndex - 1, "list(", true, false, true))
                    {
                        int openParen = codeBlock.LastIndexOf('(', braceIndex);
                        int closeParen = Helpers.findClosingParen(codeBlock, openParen);
                        if (closeParen > -1)
                        {
                            int listIndex = StringUtils.LastIndexOf(codeBlock, "list", braceIndex);
                            // The ")" is removed before "list(" because it lies further right, so
                            // listIndex is still valid.
                            codeBlock = codeBlock.Remove(closeParen, 1);
                            codeBlock = codeBlock.Remove(listIndex, "list(".Length);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Strips attributes from the text; the extracted attributes are not used.
    /// </summary>
    public static void RemoveAttributes(ref string codeBlock)
    {
        List<string> attributes;
        AttributeParser.ExtractAttributes(ref codeBlock, out attributes);
    }

    /// <summary>
    /// Strips attributes and reports whether any marked an extension method or a DllImport, matched
    /// by substring in the attribute text.
    /// </summary>
    public static void RemoveAttributes(ref string codeBlock, out bool isExtensionMethod, out bool isDllImport)
    {
        isExtensionMethod = false;
        isDllImport = false;
        List<string> attributes;
        AttributeParser.ExtractAttributes(ref codeBlock, out attributes);
        foreach (string attribute in attributes)
        {
            // Once a flag is set its test is skipped for later attributes, and one attribute sets
            // at most one flag.
            if (!isExtensionMethod && attribute.Contains("CompilerServices.Extension"))
            {
                isExtensionMethod = true;
            }
            else if (!isDllImport && attribute.Contains("InteropServices.DllImport"))
            {
                isDllImport = true;
            }
        }
    }

    /// <summary>
    /// Rewrites a VB parameter list as a Python one, for example "ByVal a As Integer, Optional b As
    /// String = \"\"" gives "a: &lt;hint&gt;, b: &lt;hint&gt; = &lt;default&gt;" with hints on.
    /// ByRef and out names are added to refArgsFound, ParamArray becomes "*name", ext is set when
    /// any parameter is optional, and with recordParameters each name is recorded at depth 0 and
    /// may be renamed to its Python name. An empty list returns "" at once.
    /// </summary>
    public static string ConvertParameterList(string paramList, out bool ext, bool recordParameters, List<string> refArgsFound, CodeBlocks.Block block)
    {
        ext = false;
        if (paramList.Length == 0)
            return "";
        string newParamList = "";

        // first turns true after the first parameter, so ", " is written only between parameters.
        bool first = false;

        string[] parameters = App.SplitToArray(paramList, ',', false);
        // The ByRef Optional warning is given once for the whole list, before the loop.
        if (App.IndexOfWord(paramList, "Optional ByRef", 0, true) > -1
            || App.IndexOfWord(paramList, "ByRef Optional", 0, true) > -1)
        {
            CommentWarnings.Warning(WarningMessages.ByRefOptionalParameters);
        }
        for (int i = 0; i < parameters.Length; i++)
        {
            parameters[i] = parameters[i].Trim();
            bool hadAttributes;

            // A parameter starting with "<" carries attributes, which are removed and later warned
            // about.
            if (App.StartsWithWord(parameters[i], 0, '<', true))
            {
                RemoveAttributes(ref parameters[i]);
                hadAttributes = true;
            }
            else
            {
                hadAttributes = false;
            }

            string byRef;
            string varName;
            string paramType;
            string arrayBrackets;
            bool optional;
            bool paramArray;
            string typeArguments;

            // ParseParameter splits the text into its passing mode, name, type, brackets, Optional
            // and ParamArray flags, and type arguments.
            Declarations.ParseParameter(parameters[i], out byRef, out varName, out paramType, out arrayBrackets, out optional, out paramArray, out typeArguments);

            bool refOrOutArg;
            if (byRef == "ref" || byRef == "out")
            {
                refOrOutArg = true;
                if (refArgsFound != null)
                {
                    refArgsFound.Add(varName);
                }
            }
            else
            {
                refOrOutArg = false;
            }

            string identifiersFromExpression = "";
            // Only an optional parameter that has an "=" gets a default; its text is taken after
            // the "=".
            if (optional)
            {
                ext = true;

                int assignmentOperatorIndex = parameters[i].IndexOf('=');
                if (assignmentOperatorIndex > -1)
                {
                    // TrimStart with an empty array trims whitespace.
                    string Default_Value = parameters[i].Substring(assignmentOperatorIndex + 1).TrimStart(new char[] { });
                    // Scalar defaults are converted as expressions of the parameter's type; array
                    // defaults are not.
                    if (arrayBrackets.Length == 0)
                    {
                        Expression expr = new Expression(paramType, typeArguments, arrayBrackets);
                        expr.NewSettingVBToPython(ref Default_Value, "", false, false);
                    }
                    CreateHelperClasses.ReplaceControlChars(ref Default_Value, false, "ControlChars");
                    CreateHelperClasses.ReplaceConstants(ref Default_Value, false, "Constants");
                    // An empty-string default on an Object-typed parameter becomes None.
                    if (Default_Value == "\"\"" && TypeInference.GetBasicType(paramType) == BasicType.Object)
                    {
                        Default_Value = "None";
                    }
                    identifiersFromExpression = " = " + Default_Value;
                }
            }

            string newParamText = "";

            if (hadAttributes)
            {
                CommentWarnings.Warning(WarningMessages.ParameterAttributes);
            }
            // ByRef parameters keep their plain name; the reference object is handled at the call
            // sites.
            if (refOrOutArg)
            {
                newParamText = newParamText + varName;
            }
            else if (paramArray)
            {
                newParamText = newParamText + "*" + varName;
            }
            else
            {
                newParamText = newParamText + varName;
            }

            if (Options.Current.AddTypeHints)
            {
                string typeHint = ": " + TypeHints.GetTypeHint(paramType, typeArguments, arrayBrackets, block, false);

                newParamText = newParamText + typeHint;
            }            

            if (first)
            {
                newParamList = newParamList + ", ";
            }

            if (recordParameters)
            {
                VariableInfo variable = VariableTracker.Current.AddVariable(varName, 0, typeArguments, arrayBrackets, false, paramType, false, false);
                if (refOrOutArg)
                {
                    // A ByRef parameter is also recorded as "name.<value field>", matching how
                    // AppendRefArgValueFields rewrites its uses.
                    VariableTracker.Current.AddVariable(varName + "." + RefArgValueFieldName, 0, typeArguments, arrayBrackets, false, paramType, false, false);
                }
                // When the tracker gives the parameter a Python name, it replaces the VB name in
                // the parameter text.
                if (variable != null && variable.PythonName.Length > 0)
                {
                    newParamText = App.ReplaceWholeWord(newParamText, varName, variable.PythonName, false, true);
                }
            }

            // The default is appended after the type hint, as Python requires.
            if (optional && identifiersFromExpression.Length > 0)
            {
                newParamText = newParamText + identifiersFromExpression;
            }
            
            newParamList = newParamList + newParamText;

            first = true;
        }

        return newParamList;
    }

    /// <summary>
    /// Maps every TryParse call to a helper method: Boolean to try_parse_bool, Single and Double to
    /// try_parse_float, and all integer and byte types to try_parse_int. For example
    /// "Integer.TryParse(s, n)" becomes "&lt;TryParseHelperClassName&gt;.try_parse_int(s, n)".
    /// </summary>
    public static void ConvertTryParseCalls(ref string codeBlock)
    {
        string helperPrefix = TryParseHelperClassName + ".";
        // Each qualified form is replaced before its short form, which would otherwise replace its
        // tail and leave "System." before the helper.
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.Boolean.TryParse", helperPrefix + "try_parse_bool", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Boolean.TryParse", helperPrefix + "try_parse_bool", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.Single.TryParse", helperPrefix + "try_parse_float", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Single.TryParse", helperPrefix + "try_parse_float", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.Double.TryParse", helperPrefix + "try_parse_float", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Double.TryParse", helperPrefix + "try_parse_float", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Integer.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.Int32.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Int32.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "UInteger.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.UInt32.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "UInt32.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.Byte.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Byte.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.SByte.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "SByte.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Short.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.Int16.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Int16.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "UShort.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.UInt16.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "UInt16.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Long.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.Int64.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "Int64.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "ULong.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "System.UInt64.TryParse", helperPrefix + "try_parse_int", true, true);
        codeBlock = App.ReplaceWholeWord(codeBlock, "UInt64.TryParse", helperPrefix + "try_parse_int", true, true);

        // When any call was rewritten, the TryParse helper class and the RefObject helper class
        // are both requested.
        if (StringUtils.IndexOf(codeBlock, TryParseHelperClassName) > -1)
        {
            HelperClassRequests.Add(HelperClass.TryParseHelper);
            HelperClassRequests.Add(HelperClass.RefObject);
        }
    }

    /// <summary>
    /// Finds each member call on KnownClasses.StaticHelperClassName, with or without type arguments
    /// written as "&lt;...&gt;" or "(Of ...)", and hands the call's bounds to a ConvertMethodObj
    /// for that method. A "." must appear in the line, or it is returned at once.
    /// </summary>
    public static void ConvertStaticHelperMethodCalls(ref string codeBlock)
    {
        if (codeBlock.IndexOf('.') == -1)
            return;

        int classIndex = -1;
        while ((classIndex = App.IndexOfWord(codeBlock, KnownClasses.StaticHelperClassName, classIndex + 1, true)) > -1)
        {
            if (App.Cancelled)
                return;

            // afterClass is the index just past the class name.
            int afterClass = classIndex + KnownClasses.StaticHelperClassName.Length;
            if (afterClass == codeBlock.Length)
                continue;

            // A "(" or "=" right after the class name means it is not used as "Class.Method", so
            // it is skipped.
            char nextChar = App.GetCharAtIndex(codeBlock, afterClass);
            if (nextChar == '(' || nextChar == '=')
                continue;

            // The method name is read one character past the class name, over the "." between
            // them.
            string methodName = Helpers.getVariableName(codeBlock, afterClass + 1);
            if (methodName.Length == 0)
                continue;

            int firstParen = codeBlock.IndexOf('(', classIndex);
            if (firstParen == -1)
                continue;

            string typeArguments;
            int argumentsStart;
            // afterMethod is found by searching for the method name after the class, then adding
            // its length.
            int afterMethod = StringUtils.IndexOf(codeBlock, methodName, afterClass + 1) + methodName.Length;
            char afterMethodChar = App.GetCharAtIndex(codeBlock, afterMethod);
            // With "<...>" type arguments, a "(" must follow the closing ">" or the member is not
            // a call.
            if (afterMethodChar == '<')
            {
                int angleOpen = codeBlock.IndexOf('<', afterMethod);
                int angleClose = Helpers.findClosingAngleBracket(codeBlock, angleOpen);
                if (App.GetCharAtIndex(codeBlock, angleClose + 1) != '(')
                    continue;
                argumentsStart = codeBlock.IndexOf('(', angleClose + 1);
                typeArguments = codeBlock.Substring(angleOpen, 1 + angleClose - angleOpen);
            }
            else
            {
                if (afterMethodChar != '(')
                    continue;

                int parenOpen = codeBlock.IndexOf('(', afterMethod);
                if (App.StartsWithWord(codeBlock, parenOpen, "(Of ", false, true, true))
                {
                    int parenClose = Helpers.findClosingParen(codeBlock, parenOpen);
                    // A "(Of" list that is unmatched or ends the line stops the whole method.
                    if (parenClose == -1 || parenClose == codeBlock.Length - 1)
                        return;
                    if (App.GetCharAtIndex(codeBlock, parenClose + 1) != '(')
                        continue;
                    argumentsStart = codeBlock.IndexOf('(', parenClose + 1);
                    typeArguments = codeBlock.Substring(parenOpen, 1 + parenClose - parenOpen);
                }
                else
                {
                    // Without type arguments the call's arguments start at the first "(" after the
                    // class name.
                    argumentsStart = firstParen;
                    typeArguments = "";
                }
            }

            int callStart, callEnd;
            if (ExpressionHelpers.FindMethodCallBounds(ref codeBlock, ref classIndex, ref argumentsStart, out callStart, out callEnd))
            {
                ConvertMethodObj method = new ConvertMethodObj(methodName, typeArguments, "", new ObjectInitialization(), false);
                int endIndex = callEnd + 1;
                // The word after the call's end is read to see whether another call follows, as in
                // a chained "...).Next(".
                string followingWord = Helpers.getVariableName(codeBlock, endIndex + 1);
                int followingEnd = endIndex + 1 + followingWord.Length;
                bool followedByCall = followingEnd < codeBlock.Length && App.GetCharAtIndex(codeBlock, followingEnd) == '(';
                bool handled, wrapped;
                method.ConvertMethodMethodCall(ref codeBlock, "", followedByCall, ref callStart, ref endIndex, "", out handled, out wrapped);
            }
        }
    }

    /// <summary>
    /// Rewrites each "new" expression on the line. "new With {.A = 1, .B = y}" becomes a generated
    /// class appended to convertedClasses and a call "AnonymousType(1, y)", while "new T(...) With
    /// {...}" only raises a warning. "From {...}" initializers become list or dictionary literals,
    /// "new T() {...}" array creations become list literals or empty arrays, "new String(c, n)"
    /// becomes "c * n", and list and dictionary types become [] or {tag}, or list(...) and
    /// dict(...) when arguments are given. Other types keep their "new T(...)" text with "()" added
    /// where missing.
    /// </summary>
    public static void ConvertObjectCreations(ref string codeBlock, StringBuilder convertedClasses, CodeBlocks.Block block, bool suppressClassGeneration)
    {
        // "){}" is spaced to ") {}" before the scan.
        if (codeBlock.IndexOf(')') > -1 && codeBlock.IndexOf('{') > -1)
        {
            codeBlock = App.ReplaceOutsideStrings(codeBlock, "){}", ") {}", true, true, true);
        }

        int newIndex = -1;

        while ((newIndex = App.IndexOfWord(codeBlock, "new", newIndex + 1, true)) > -1)
        {
            if (App.Cancelled)
                return;

            // "new" must be followed by a space or end the line; "newValue" and "new(" are
            // skipped.
            if (newIndex + "new".Length < codeBlock.Length && codeBlock[newIndex + "new".Length] != ' ')
            {
                continue;
            }
            string word = Helpers.getVariableName(codeBlock, newIndex + "new ".Length);
            if (word == Keywords.With)
            {
                // The anonymous class is only generated when there is an output buffer and a block
                // and generation is not suppressed; otherwise the text is left as it is.
                if (convertedClasses != null && block != null && !suppressClassGeneration)
                {
                    int wordPos = StringUtils.IndexOf(codeBlock, word, newIndex);
                    if (App.GetCharAtIndex(codeBlock, wordPos + word.Length) == '{')
                    {
                        int firstBlockIndex = codeBlock.IndexOf('{', wordPos);
                        int lastBlockIndex = Helpers.findClosingParen(codeBlock, firstBlockIndex);
                        if (lastBlockIndex > -1)
                        {
                            string command = Helpers.sGetJustParamList(codeBlock, firstBlockIndex, lastBlockIndex);
                            if (command.Length > 0)
                            {
                                System.Collections.Generic.List<string> New_parameterList = new System.Collections.Generic.List<string>();
                                System.Collections.Generic.List<string> expressions_For_Constructor = new System.Collections.Generic.List<string>();
                                System.Collections.Generic.List<string> property_With_Underscore_Prefix = new System.Collections.Generic.List<string>();
                                bool allParseableAssignments = true;

                                // The initializer text is split into its property assignments.
                                string[] propertyAssignments = App.SplitToArray(command, ',', false);
                                for (int j = 0; j < propertyAssignments.Length; j++)
                                {
                                    string param = propertyAssignments[j].Trim();

                                    // The "Key " prefix is dropped; a key property becomes an
                                    // ordinary field.
                                    if (StringUtils.StartsWith(param, "Key "))
                                    {
                                        param = param.Substring("Key ".Length);
                                    }

                                    string param_Value, Param_Name;
                                    int assignmentIndex = param.IndexOf('=');
                                    if (assignmentIndex == -1)
                                    {
                                        // An item without "=", such as "x", names the property
                                        // after its last word and uses the item itself as the
                                        // value.
                                        if (Helpers.variableNameIsValid(param))
                                        {
                                            Param_Name = Helpers.getLastWord(param, -1);
                                            param_Value = param;
                                        }
                                        else
                                        {
                                            // Any item that is neither an assignment nor a valid
                                            // name stops generation, and the text is left
                                            // unchanged.
                                            allParseableAssignments = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // ".A = 1" gives the name "A", with its leading dot
                                        // trimmed, and the value "1".
                                        Param_Name = param.Substring(0, assignmentIndex).Trim().TrimStart('.',' ');
                                        param_Value = param.Substring(assignmentIndex + 1).Trim();
                                    }
                                    New_parameterList.Add(Param_Name);
                                    expressions_For_Constructor.Add(param_Value);
                                    property_With_Underscore_Prefix.Add("_" + Param_Name);
                                }

                                if (allParseableAssignments)
                                {
                                    // Reading AnonymousTypeName uses up one number, so it is read
                                    // once and kept.
                                    string classNameNoConflicts = AnonymousTypeName;
                                    // Despite its name, trimmedSource is the line's leading
                                    // whitespace, so the class is written at the statement's
                                    // indentation.
                                    string trimmedSource = App.GetLeadingWhitespace(codeBlock);
                                    convertedClasses.Append("\r\n" + trimmedSource + "class " + classNameNoConflicts + ":");
                                    string constructorParameters = "";
                                    string constructorArguments = "";

                                    // Constructor parameters are the property names prefixed with
                                    // "_", and the call arguments are the value expressions in the
                                    // same order.
                                    for (int paramsNow = 0; paramsNow < propertyAssignments.Length; paramsNow++)
                                    {
                                        if (paramsNow > 0)
                                        {
                                            constructorParameters = constructorParameters + ", ";
                                            constructorArguments = constructorArguments + ", ";
                                        }

                                        constructorArguments = constructorArguments + expressions_For_Constructor[paramsNow];

                                        constructorParameters = constructorParameters + property_With_Underscore_Prefix[paramsNow];
                                    }
                                    // The generated class is "class AnonymousType:" with "def
                                    // __init__(self, _A, _B):" and "self.A = _A" lines, indented
                                    // one and two levels.
                                    convertedClasses.Append("\r\n" + trimmedSource + PythonText.Indent + "def __init__(self, " + constructorParameters + "):");
                                    for (int paramsNow = 0; paramsNow < propertyAssignments.Length; paramsNow++)
                                    {
                                        convertedClasses.Append("\r\n" + trimmedSource + PythonText.Indent + PythonText.Indent + "self." + New_parameterList[paramsNow] + " = " + property_With_Underscore_Prefix[paramsNow]);
                                    }
                                    convertedClasses.Append("\r\n");
                                    // The span from "new" through the closing brace is replaced by
                                    // the constructor call, for example "AnonymousType(1, y)".
                                    codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + lastBlockIndex - newIndex, classNameNoConflicts + "(" + constructorArguments + ")");

                                }
                            }
                        }
                    }
                }
                continue;
            }

            string createdTypeName = word;
            if (App.EnableExtraAnalysis)
            {
                TypeReferences.Add(createdTypeName);
            }

            // wordPos2 is the index just past "new " and the type name.
            int wordPos2 = newIndex + "new ".Length + createdTypeName.Length;

            bool isVBAnonymousType = false;
            // A "With" after the constructor's closing paren, or right after the type name, marks
            // a VB object initializer, for which only a warning is raised.
            if (wordPos2 < codeBlock.Length && App.GetCharAtIndex(codeBlock, wordPos2) == '(')
            {
                int openingParenIndex = codeBlock.IndexOf('(', newIndex);
                int closingParenIndex1 = Helpers.findMatchingCloseParen(codeBlock, openingParenIndex);
                if (closingParenIndex1 > -1 && Helpers.getVariableName(codeBlock, closingParenIndex1 + 1) == Keywords.With)
                {
                    isVBAnonymousType = true;
                }
            }
            else if (App.StartsWithWord(codeBlock, newIndex, "new " + createdTypeName + " " + Keywords.With, false, false, true))
            {
                isVBAnonymousType = true;
            }

            if (isVBAnonymousType)
            {
                CommentWarnings.Warning(WarningMessages.NoEquivalentToObjectInitializers);
            }
            else
            {
                // "<" directly after the type name means the type arguments are already in angle
                // form; a "(Of " list is instead converted in place to "<...>" and also kept in
                // typeArgs.
                bool hasAngleTypeArguments = wordPos2 < codeBlock.Length && App.GetCharAtIndex(codeBlock, wordPos2) == '<';
                string typeArgs = "";
                bool firstGenericType;
                if (hasAngleTypeArguments)
                {
                    firstGenericType = true;
                }
                else
                {
                    firstGenericType = wordPos2 < codeBlock.Length && App.StartsWithWord(codeBlock, wordPos2, "(Of ", true, false, true);
                    if (firstGenericType)
                    {
                        ExtractTypeArguments(ref codeBlock, out typeArgs, false, newIndex, -1);
                    }
                }

                int nextCharIndex;
                char nextChar;
                if (firstGenericType)
                {
                    // The closing ">" marks where the constructor's argument list should start; if
                    // none is found the method returns, leaving the rest of the line unchanged.
                    int lessThanIndex = App.FindWordPosition(codeBlock, '<', newIndex);
                    int lastLessThan = Helpers.findClosingAngleBracket(codeBlock, lessThanIndex);
                    if (lastLessThan > -1)
                    {
                        nextCharIndex = lastLessThan + 1;
                        nextChar = App.GetCharAtIndex(codeBlock, nextCharIndex);
                        if (hasAngleTypeArguments)
                        {
                            typeArgs = codeBlock.Substring(lessThanIndex, 1 + lastLessThan - lessThanIndex);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    nextCharIndex = wordPos2;
                    nextChar = App.GetCharAtIndex(codeBlock, nextCharIndex);
                }

                // With no "(" or "[" after the type, "()" is added so the constructor is called:
                // before "From", after the ">" of type arguments, or after the type name, so "new
                // Foo" becomes "new Foo()".
                if (nextChar != '(' && nextChar != '[')
                {
                    if (App.StartsWithWord(codeBlock, nextCharIndex, "From", true, false, false))
                    {
                        codeBlock = codeBlock.Insert(nextCharIndex, "()");
                        nextChar = '(';
                    }
                    else if (firstGenericType || nextChar == '<')
                    {
                        int angleOpen = App.FindWordPosition(codeBlock, '<', newIndex);
                        int angleClose = Helpers.findClosingAngleBracket(codeBlock, angleOpen);
                        if (angleClose > -1)
                        {
                            // Type arguments ending the line get "()" appended.
                            if (angleClose == codeBlock.Length - 1)
                            {
                                codeBlock = codeBlock + "()";
                                nextChar = '(';
                            }
                            else
                            {
                                char afterAngle = App.GetCharAtIndex(codeBlock, angleClose + 1);
                                // A member access after the type arguments, such as "new
                                // Foo<T>.Bar", puts "()" after the member unless it already ends
                                // with "()" or is already followed by "(".
                                if (afterAngle == '.')
                                {
                                    int dotIndex = codeBlock.IndexOf('.', angleClose + 1);
                                    string member = ExpressionHelpers.GetExpressionAfter(codeBlock, dotIndex, ChangeToType.UnaryOps);
                                    int memberEnd = StringUtils.IndexOf(codeBlock, member, dotIndex + 1) + member.Length;
                                    if (memberEnd == codeBlock.Length)
                                    {
                                        if (!StringUtils.EndsWith(member, "()"))
                                        {
                                            codeBlock = codeBlock + "()";
                                            nextChar = '(';
                                        }
                                    }
                                    else if (App.GetCharAtIndex(codeBlock, memberEnd) != '(')
                                    {
                                        codeBlock = codeBlock.Insert(memberEnd, "()");
                                        nextChar = '(';
                                    }
                                }
                                else if (afterAngle != '(')
                                {
                                    codeBlock = codeBlock.Insert(angleClose + 1, "()");
                                    nextChar = '(';
                                }
                            }
                        }
                    }
                    else
                    {
                        codeBlock = codeBlock.Insert(nextCharIndex, "()");
                        nextChar = '(';
                    }
                }

                if (nextChar == '(')
                {
                    int parenIndex = codeBlock.IndexOf('(', wordPos2);
                    // The argument list's end is found so any "From" or "{" after it can be
                    // checked.
                    int endParenIndex = DeclarationParser.FindArgumentListEnd(codeBlock, parenIndex);

                    // "From {...}" after the arguments is a collection initializer.
                    if (App.StartsWithWord(codeBlock, endParenIndex + 1, "From", true, false, false))
                    {
                        int fromEnd = App.IndexOfWord(codeBlock, "From", endParenIndex + 1, false) + "From".Length;
                        if (fromEnd < codeBlock.Length && App.GetCharAtIndex(codeBlock, fromEnd) == '{')
                        {
                            int bracesAssignment = codeBlock.IndexOf('{', fromEnd);
                            int closingBrace = Helpers.findClosingParen(codeBlock, bracesAssignment);
                            if (closingBrace > -1)
                            {
                                if (firstGenericType)
                                {
                                    List<string> typeArgumentList = TypeArguments.Split(typeArgs);
                                    // One type argument means a list: "new List<Integer>() From
                                    // {1, 2}" has its elements converted and becomes "[1, 2]".
                                    if (typeArgumentList.Count == 1)
                                    {
                                        Functions.ConvertInitializerElements(ref codeBlock, typeArgumentList[0], CollectionKind.ListType, bracesAssignment, ref closingBrace);
                                        string listInit = "[" + codeBlock.Substring(bracesAssignment + 1, closingBrace - bracesAssignment - 1).Trim() + "]";
                                        codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + closingBrace - newIndex, listInit);
                                    }
                                    else if (typeArgumentList.Count == 2)
                                    {
                                        // Two type arguments mean a dictionary: the values are
                                        // converted to the second type argument's type and the
                                        // "{k, v}" pairs become "k: v" entries after the tag.
                                        Functions.ConvertInitializerElements(ref codeBlock, typeArgumentList[1], CollectionKind.DictionaryType, bracesAssignment, ref closingBrace);

                                        string Replace_Code;
                                        string[] codePart;

                                        StringBuilder dictionaryData = new StringBuilder(200);
                                        codePart = App.SplitToArray(codeBlock.Substring(bracesAssignment + 1, closingBrace - bracesAssignment - 1).Trim(), ',', false);
                                        dictionaryData.Append("{ " + HelperClassesVBToPython.TempInitDictRefTag);
                                        for (int partIndex = 0; partIndex < codePart.Length; partIndex++)
                                        {
                                            if (partIndex > 0)
                                            {
                                                dictionaryData.Append(", ");
                                            }
                                            string nextAssignmentSet = codePart[partIndex].Trim();
                                            if (StringUtils.StartsWith(nextAssignmentSet, '{') && StringUtils.EndsWith(nextAssignmentSet, '}'))
                                            {
                                                nextAssignmentSet = nextAssignmentSet.Substring(1, nextAssignmentSet.Length - 2);
                                                string[] keyValueArray = App.SplitToArray(nextAssignmentSet, ',', false);
                                                // Only pairs with exactly two parts are written as
                                                // entries.
                                                if (keyValueArray.Length == 2)
                                                {
                                                    dictionaryData.Append(keyValueArray[0].Trim() + ": " + keyValueArray[1].Trim());
                                                }
                                            }
                                        }
                                        dictionaryData.Append(" }");
                                        Replace_Code = dictionaryData.ToString();
                                        codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + closingBrace - newIndex, Replace_Code);
                                    }
                                }
                                else if (createdTypeName == "ArrayList" || createdTypeName == "System.Collections.ArrayList")
                                {
                                    // An ArrayList initializer becomes a list literal without
                                    // element conversion.
                                    string arrayInit = "[" + codeBlock.Substring(bracesAssignment + 1, closingBrace - bracesAssignment - 1).Trim() + "]";
                                    codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + closingBrace - newIndex, arrayInit);
                                }
                            }
                        }
                    }
                    else if (App.GetCharAtIndex(codeBlock, endParenIndex + 1) == '{')
                    {
                        // "new T(...)" followed directly by "{" is an array creation with
                        // initializer values.
                        string unmodifiedString = codeBlock.Substring(newIndex, 1 + endParenIndex - newIndex);
                        int lengthOriginal = unmodifiedString.Length;
                        string arrayBrackets;
                        // The brackets taken from "new T(...)" are appended back after the type
                        // text.
                        Functions.ExtractArrayBrackets(ref unmodifiedString, out arrayBrackets, "");
                        unmodifiedString = unmodifiedString + arrayBrackets;
                        codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, lengthOriginal, unmodifiedString);

                        // The braces are searched after the rebuilt creation text, since its
                        // length may have changed.
                        int assignment = codeBlock.IndexOf('{', newIndex + unmodifiedString.Length);
                        int closingBrace = Helpers.findClosingParen(codeBlock, assignment);
                        string elements = Helpers.sGetJustParamList(codeBlock, assignment, closingBrace);
                        if (elements.Length > 0)
                        {
                            // Elements of non-jagged arrays are converted to the created type and
                            // read again, as conversion can change their text.
                            if (StringUtils.IndexOf(arrayBrackets, "][") == -1)
                            {
                                Functions.ConvertInitializerElements(ref codeBlock, createdTypeName, CollectionKind.ArrayType, assignment, ref closingBrace);
                                elements = Helpers.sGetJustParamList(codeBlock, assignment, closingBrace);
                            }

                            // Nested braces in the elements become lists, except after "]" or an
                            // identifier character.
                            int innerBrace = -1;
                            while ((innerBrace = App.FindWordPosition(elements, '{', innerBrace + 1)) > -1)
                            {
                                char before = App.GetLastNonSpaceChar(elements, innerBrace - 1);
                                if (before != ']' && !Helpers.IsIdentifierChar(before))
                                {
                                    int innerClose = Helpers.findClosingParen(elements, innerBrace);
                                    if (innerClose > -1)
                                    {
                                        elements = StringUtils.ReplaceCharAt(elements, innerBrace, '[');
                                        elements = StringUtils.ReplaceCharAt(elements, innerClose, ']');
                                    }
                                }
                            }
                            codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + closingBrace - newIndex, "[" + elements + "]");
                        }
                        else
                        {
                            // An empty initializer becomes an empty array of the bracket shape,
                            // filled with the created type's default value.
                            CollectionTypes.NormalizeArrayBrackets(ref arrayBrackets);
                            string emptyArray = ArrayCreation.CreateEmptyArray(arrayBrackets, Declarations.GetDefaultValue(createdTypeName, "", false));
                            codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + closingBrace - newIndex, emptyArray);
                        }

                        // As in ConvertBracesToLists, an enclosing "list(" call is removed, ")"
                        // first.
                        if (App.ContainsWholeWord(codeBlock, newIndex - 1, "list(", true, false, true))
                        {
                            int openParen = codeBlock.LastIndexOf('(', newIndex);
                            int closeParen = Helpers.findClosingParen(codeBlock, openParen);
                            if (closeParen > -1)
                            {
                                int listIndex = StringUtils.LastIndexOf(codeBlock, "list", newIndex);
                                codeBlock = codeBlock.Remove(closeParen, 1);
                                codeBlock = codeBlock.Remove(listIndex, "list(".Length);
                            }
                        }
                    }
                    else
                    {
                        string paramList = Helpers.sGetJustParamList(codeBlock, parenIndex, endParenIndex);
                        // "new String(c, n)" becomes "c * n", repeating the character; other
                        // String constructors become "str(...)" with their arguments kept.
                        if (createdTypeName == "String" || createdTypeName == "System.String")
                        {
                            string[] parameterArray = App.SplitToArray(paramList, ',', false);
                            if (parameterArray.Length == 2)
                            {
                                codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + endParenIndex - newIndex, parameterArray[0].Trim() + " * " + parameterArray[1].Trim());
                            }
                            else
                            {
                                codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, nextCharIndex - newIndex, "str");
                            }
                        }
                        else if (CollectionTypes.isCollectionList(createdTypeName))
                        {
                            // A list type with no arguments becomes "[]"; with arguments "new T"
                            // is replaced by "list", keeping the argument list.
                            if (paramList.Length == 0)
                            {
                                codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + endParenIndex - newIndex, @"[]");
                            }
                            else
                            {
                                codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, nextCharIndex - newIndex, "list");
                            }
                        }
                        else if (CollectionTypes.isCollectionDict(createdTypeName))
                        {
                            // A dictionary type with no arguments becomes "{" plus the tag plus
                            // "}", which ConvertBracesToLists skips; with arguments it becomes
                            // "dict(...)".
                            if (paramList.Length == 0)
                            {
                                codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, 1 + endParenIndex - newIndex, "{" + HelperClassesVBToPython.TempInitDictRefTag + "}");
                            }
                            else
                            {
                                codeBlock = StringUtils.ReplaceRange(codeBlock, newIndex, nextCharIndex - newIndex, "dict");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the first "(Of" at or after start_in (anywhere when -1) and not past firstLimit (no
    /// limit when -1), converts each type argument, and returns them as "&lt;A, B&gt;" in
    /// typeArguments. The "(Of ...)" text is cut from codeBlock, and when removeOnly is false the
    /// angle form is inserted in its place; the return value is true whenever a list was cut. For
    /// "Dim x As List(Of Integer) = y" with removeOnly true, codeBlock becomes "Dim x As List = y"
    /// and typeArguments holds the converted Integer in angle brackets.
    /// </summary>
    public static bool ExtractTypeArguments(ref string codeBlock, out string typeArguments, bool removeOnly, int start_in, int firstLimit)
    {
        typeArguments = "";
        // Without any "(" there is no "(Of" to find.
        if (codeBlock.IndexOf('(') == -1)
            return false;

        int firstGenericChars;
        if (start_in == -1)
        {
            firstGenericChars = App.FindWordPosition(codeBlock, "(Of", 0, false, true);
        }
        else
        {
            firstGenericChars = App.FindWordPosition(codeBlock, "(Of", start_in, false, true);
        }
        if (firstGenericChars > -1)
        {
            // The extra position checks keep a list found outside start_in or past firstLimit,
            // such as one in the initializer, from being taken.
            if (start_in == -1 || firstGenericChars >= start_in)
            {
                if (firstLimit == -1 || firstGenericChars <= firstLimit)
                {
                    int lastGenericChars = Helpers.findClosingParen(codeBlock, firstGenericChars);
                    // genericLength covers the "(" through its matching ")".
                    int genericLength = 1 + lastGenericChars - firstGenericChars;
                    // The text inside the parens has its leading "Of" cut, leaving, for example,
                    // "K, V".
                    string typeArgumentListText = Helpers.sGetJustParamList(codeBlock, firstGenericChars,
                        lastGenericChars).Substring("Of".Length).Trim();
                    
                    // An empty "(Of)" gives "<>".
                    if (typeArgumentListText.Length == 0)
                    {
                        typeArguments = "<>";
                    }
                    else
                    {
                        string extraText = "";
                        // A dotted member after the list, as in "Dictionary(Of K,
                        // V).KeyCollection", is cut from the line and kept to be appended as "<K,
                        // V>.KeyCollection".
                        if (codeBlock.Length > lastGenericChars + 1 && codeBlock[lastGenericChars + 1] == '.')
                        {
                            extraText = ExpressionHelpers.GetExpressionAfter(codeBlock, lastGenericChars + 1, ChangeToType.UnaryOps);
                            if (extraText.Length > 0)
                            {
                                codeBlock = codeBlock.Remove(lastGenericChars + 1, 1 + extraText.Length);
                            }
                        }

                        // On cancellation false is returned, though a member cut just above stays
                        // cut.
                        if (App.Cancelled)
                            return false;
                        string[] typeArgumentsString = App.SplitToArray(typeArgumentListText, ',', false);
                        string typeArgumentListNow = "";
                        for (int index = 0; index < typeArgumentsString.Length; index++)
                        {
                            if (index > 0)
                            {
                                typeArgumentListNow += ", ";
                            }
                            string typeArg = typeArgumentsString[index].Trim();
                            string typeArguments2;
                            // The recursive call converts any nested "(Of ...)" inside this
                            // argument in place.
                            ExtractTypeArguments(ref typeArg, out typeArguments2, false, -1, -1);
                            // A tuple type "(a As Integer, b As String)" is rebuilt item by item
                            // as type then name, each type converted.
                            if (StringUtils.StartsWith(typeArg, '(') && StringUtils.EndsWith(typeArg, ')'))
                            {
                                int closingParen = Helpers.findClosingParen(typeArg, 0);
                                if (closingParen > -1)
                                {
                                    string tupleString = Helpers.sGetJustParamList(typeArg, 0, closingParen);
                                    if (tupleString.Length > 0)
                                    {
                                        string[] items = App.SplitToArray(tupleString, ',', false);
                                        typeArg = "(";
                                        for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
                                        {
                                            if (itemIndex > 0)
                                            {
                                                typeArg += ", ";
                                            }
                                            string item = items[itemIndex].Trim();
                                            int asIndex = App.IndexOfWord(item, Keywords.As, 0, true);
                                            if (asIndex > -1)
                                            {
                                                // TrimStart and TrimEnd with an empty array trim
                                                // whitespace.
                                                string typeName = item.Substring(asIndex + Keywords.As.Length).TrimStart(new char[] { });
                                                string itemName = item.Substring(0, asIndex).TrimEnd(new char[] { });
                                                TypeArguments.ConvertTypeName(ref typeName);
                                                typeArg = typeArg + typeName + " " + itemName;
                                                if (App.EnableExtraAnalysis)
                                                    TypeReferences.Add(typeName);
                                            }
                                            else
                                            {
                                                TypeArguments.ConvertTypeName(ref item);
                                                typeArg += item;
                                                if (App.EnableExtraAnalysis)
                                                    TypeReferences.Add(item);
                                            }
                                        }
                                        typeArg = typeArg + ")";
                                    }
                                }
                            }
                            else
                            {
                                // Plain arguments are converted by TypeArguments.ConvertTypeName;
                                // with extra analysis on, the first name in the result is recorded
                                // as a referenced type.
                                TypeArguments.ConvertTypeName(ref typeArg);
                                if (App.EnableExtraAnalysis)
                                {
                                    string nextTypeName = Helpers.getVariableName(typeArg, 0);
                                    if (nextTypeName.Length > 0)
                                    {
                                        TypeReferences.Add(nextTypeName);
                                    }
                                }
                            }
                            typeArgumentListNow += typeArg;
                        }

                        typeArguments = "<" + typeArgumentListNow + ">";

                        if (extraText.Length > 0)
                        {
                            typeArguments += "." + extraText;
                        }
                    }
                    // The list is cut and, unless removeOnly is set, the angle form is inserted at
                    // the same index.
                    codeBlock = codeBlock.Remove(firstGenericChars, genericLength);
                    if (!removeOnly)
                    {
                        codeBlock = codeBlock.Insert(firstGenericChars, typeArguments);
                    }

                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Converts the condition of a line already starting with "if ", "elif " or "while " as a
    /// Boolean expression and rebuilds the line only when NewSettingVBToPython returns true; any
    /// other line is left alone.
    /// </summary>
    public static void ConvertConditionExpression(ref string codeBlock)
    {
        string checkConditionStart;
        string condition;
        if (App.StartsWithWord(codeBlock, 0, "if ", true, false, true))
        {
            checkConditionStart = "if ";
            // TrimEnd(':') removes every trailing colon, and the colon is added back once when the
            // line is rebuilt.
            condition = codeBlock.TrimStart().Substring("if ".Length).TrimEnd(new char[] { ':' });
        }
        else if (App.StartsWithWord(codeBlock, 0, "elif ", true, false, true))
        {
            checkConditionStart = "elif ";
            condition = codeBlock.TrimStart().Substring("elif ".Length).TrimEnd(new char[] { ':' });
        }
        else if (App.StartsWithWord(codeBlock, 0, "while ", true, false, true))
        {
            checkConditionStart = "while ";
            condition = codeBlock.TrimStart().Substring("while ".Length).TrimEnd(new char[] { ':' });
        }
        else
        {
            return;
        }

        string convertedCondition = condition;
        Expression conditionExpression = new Expression(TypeInference.GetTypeName(BasicType.Boolean), "", "");

        // When the conversion returns false the line keeps its original text.
        if (conditionExpression.NewSettingVBToPython(ref convertedCondition, "", false, false))
        {
            codeBlock = App.GetLeadingWhitespace(codeBlock) + checkConditionStart + convertedCondition + ":";
        }
    }

    /// <summary>
    /// Rewrites a Using statement as a Python with statement, item by item: "r" stays "r", "r = new
    /// Reader(p)" becomes "new Reader(p) as r", "new X()" stays as is, and "r As new X()" becomes
    /// "new X() as r".
    /// </summary>
    public static void ConvertUsingBlock(ref string codeBlock)
    {
        string py_Equivalent = "";

        // The text after "Using" is split at commas; TrimStart with an empty array trims
        // whitespace.
        string[] usingStatementItems = App.SplitToArray(codeBlock.TrimStart(new char[] { }).Substring("Using"
            .Length).TrimStart(new char[] { }), ',', false);

        for (int index = 0; index < usingStatementItems.Length; index++)
        {
            if (index > 0)
            {
                py_Equivalent = py_Equivalent + ", ";
            }
            string item = usingStatementItems[index].Trim();
            string firstWord = Helpers.getVariableName(item, 0);
            // An item that is just a name is kept as it is.
            if (item == firstWord)
            {
                py_Equivalent += item;
            }
            else if (StringUtils.StartsWith(StringUtils.RemoveWhitespace(item), firstWord + "="))
            {
                string variableName = firstWord;

                // The text after the "=" becomes the context expression, named by the variable.
                int equalsIndex = item.IndexOf('=');
                string commandPart = item.Substring(equalsIndex + 1).TrimStart(new char[] { });
                py_Equivalent = py_Equivalent + commandPart + " as " + variableName;
            }
            else if (App.StartsWithWord(item, 0, "new", false, false, true))
            {
                py_Equivalent += item;
            }
            else
            {
                // The name is read from the start of the item before " As new" is rewritten to " =
                // new".
                string variableName = Helpers.getTrailingNonSpaceChars(item, 0);

                item = App.ReplaceOutsideStrings(item, " As new", " = new", false, false, true);
                int equalsIndex_2 = item.IndexOf('=');
                if (equalsIndex_2 > -1)
                {
                    string fieldName_Value = item.Substring(equalsIndex_2 + 1).TrimStart(new char[] { });
                    py_Equivalent = py_Equivalent + fieldName_Value + " as " + variableName;
                }
            }
        }

        // The items are joined into "with ...:" at the original indentation.
        codeBlock = App.GetLeadingWhitespace(codeBlock) + @"with " + py_Equivalent + ":";
    }

    /// <summary>
    /// Rewrites string literals that SourceCleanup marked as multiline into Python triple-quoted
    /// strings. The content between the open and close markers has its backslashes doubled, its
    /// double-quote marker turned back into quotes, quote runs escaped where they could end the
    /// string, and its line-join marker turned into CRLF. The span from the opening quote through
    /// the closing quote is then replaced.
    /// </summary>
    public static void ConvertSingleQuotedMultilineStrings(ref string fileText)
    {
        int tempTagIndex = -1;
        // Only a quote directly followed by the open marker starts a marked literal.
        while ((tempTagIndex = StringUtils.IndexOf(fileText, "\"" + SourceCleanup.MultilineOpenTagMarker, tempTagIndex + 1)) > -1)
        {
            if (App.Cancelled)
                return;

            // A missing close marker or closing quote ends the scan and leaves the rest of the
            // text unchanged.
            int tempCloseTagIndex = StringUtils.IndexOf(fileText, SourceCleanup.MultilineCloseTagMarker, tempTagIndex + SourceCleanup.MultilineOpenTagMarker.Length);
            if (tempCloseTagIndex == -1)
                break;

            int lastQuoteIndex = StringUtils.IndexOf(fileText, "\"", tempCloseTagIndex);
            if (lastQuoteIndex == -1)
                break;

            // The content starts just past the quote and the open marker.
            int first = tempTagIndex + "\"".Length + SourceCleanup.MultilineOpenTagMarker.Length;
            string stringContent = fileText.Substring(first, tempCloseTagIndex - first);

            // Backslashes are doubled before any escapes are added, so the backslashes written
            // below are not doubled again.
            stringContent = stringContent.Replace("\\", "\\\\");
            stringContent = stringContent.Replace(SourceCleanup.MultilineDoubleQuoteMarker, "\"");

            int checkDoubleOpenIndex = -1;
            // Scans each run of quotes in the content to decide which ones must be escaped inside
            // a triple-quoted string.
            while (checkDoubleOpenIndex < stringContent.Length && (checkDoubleOpenIndex = stringContent.IndexOf('"', checkDoubleOpenIndex + 1)) > -1)
            {
                int checkCharOccurrences = 1;
                // The run length counts the quote at checkDoubleOpenIndex and every quote right
                // after it.
                for (int index = checkDoubleOpenIndex + 1; index < stringContent.Length; index++)
                {
                    if (stringContent[index] != '"')
                        break;

                    checkCharOccurrences++;
                }

                // A run reaching the end of the content would merge with the closing triple quote,
                // so all of it is escaped: content ending in "\"hi\"" ends with an escaped quote.
                if (checkDoubleOpenIndex + checkCharOccurrences == stringContent.Length)
                {
                    stringContent = StringUtils.ReplaceRange(stringContent, checkDoubleOpenIndex, checkCharOccurrences, App.RepeatString(checkCharOccurrences, "\\\""));
                    break;
                }
                else if (checkCharOccurrences > 2)
                {
                    // A run of three or more would close the string early, so each quote becomes
                    // an escaped quote: three quotes become three escaped quotes.
                    stringContent = StringUtils.ReplaceRange(stringContent, checkDoubleOpenIndex, checkCharOccurrences, App.RepeatString(checkCharOccurrences, "\\\""));

                    // Each escaped quote is two characters, so the index moves by twice the run
                    // length; the character there is not a quote, so the search skipping it misses
                    // nothing.
                    checkDoubleOpenIndex += checkCharOccurrences * 2;
                }
                else
                {
                    // Runs of one or two quotes are left as they are, since they cannot end a
                    // triple-quoted string.
                    checkDoubleOpenIndex += checkCharOccurrences;
                }
            }

            // Line-join markers become CRLF line breaks inside the literal.
            stringContent = stringContent.Replace(SourceCleanup.MultilineLineJoinMarker, "\r\n");

            // The whole marked literal, from its opening quote through its closing quote, becomes
            // the triple-quoted string.
            fileText = StringUtils.ReplaceRange(fileText, tempTagIndex, 1 + lastQuoteIndex - tempTagIndex, "\"\"\"" + stringContent + "\"\"\"");
        }
    }

    #endregion Helper Methods

}
