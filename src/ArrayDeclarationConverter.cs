/*
 * Rewrites the size list inside an array declaration's brackets within the line held in s.
 * ConvertArrayDeclaration first lets ArrayDeclarationParser accept the declaration.
 * ConvertRankSpecifiers then splits the bracket contents at top-level commas and may fill in
 * implicit sizes. It converts each size through an InitializerValueConverter built from the
 * matching RankSpecifierInfo entry, and hoists entries marked passed by ref or out through
 * HoistingConverter. The constructor's values are read-only and shared by both steps, while the
 * hoist counter, name map, comment builder and hoist-info object belong to the caller and are
 * updated by the hoisting step. The changed sizes are joined back and written over the original
 * bracket text.
 */
using System.Collections.Generic;
using System.Text;

internal class ArrayDeclarationConverter {
    private readonly int _arrayUpperBounds;
    private readonly bool _arrayIsNonZeroLowerBounds;
    private readonly bool _isObject;
    private readonly string _declaredElementType;
    private readonly bool _isMultidimensionalArray;
    public readonly string VariableName;
    public readonly bool IsReferenceType;
    public readonly int Rank;
    public readonly List<RankSpecifierInfo> RankSpecifierInfoList;
    public readonly string VariableTypeName;
    public readonly int MultidimensionalArrayRank;
    public readonly MemberCallInfo SizePermittedRankSpecifierPositions;
    public readonly ConversionOptions Options;

    public ArrayDeclarationConverter(string pVariableTypeName, string pDeclaredElementType, string pVariableName, int pArrayUpperBounds, bool pArrayIsNonZeroLowerBounds, bool pIsReferenceType, bool pIsObject, int pRank, int pMultidimensionalArrayRank, List<RankSpecifierInfo> pRankSpecifierInfoList, bool pIsMultidimensionalArray, ConversionOptions pOptions) {
        VariableTypeName = pVariableTypeName;
        _declaredElementType = pDeclaredElementType;
        VariableName = pVariableName;
        _arrayUpperBounds = pArrayUpperBounds;
        _arrayIsNonZeroLowerBounds = pArrayIsNonZeroLowerBounds;
        IsReferenceType = pIsReferenceType;
        _isObject = pIsObject;
        Rank = pRank;
        MultidimensionalArrayRank = pMultidimensionalArrayRank;
        RankSpecifierInfoList = pRankSpecifierInfoList;
        _isMultidimensionalArray = pIsMultidimensionalArray;
        Options = pOptions;

        // Built once from the lower-bound flag, the rank values, the multidimensional flag and the
        // reference-type flag, then passed unchanged to both the parser and RankSpecifierMatcher.
        SizePermittedRankSpecifierPositions = new MemberCallInfo(_arrayIsNonZeroLowerBounds, false, false, Rank > 0, Rank, MultidimensionalArrayRank, pIsMultidimensionalArray, IsReferenceType);
    }

    /// <summary>
    /// Returns true only when the parser accepts the declaration, its non-initializer left part is
    /// non-empty and ConvertRankSpecifiers succeeds. s is passed by reference and can come back
    /// changed even on false, because ConvertRankSpecifiers may insert "()" before failing.
    /// </summary>
    public bool ConvertArrayDeclaration(ref string s, int p, string expression, bool pIsDim, StringBuilder pBlockCommentBuilder, List<string> pHoistToOutsidePreBlock, ref int pHoistCounter, Dictionary<string, int> pMapVbHoistedNameAndTypeDescriptorIndexToCSharpHoistedName, ref bool pBlockNeedsIndentAdded, bool pDimIntIsBaseZeroMinusOne, bool pIndexIsBase0, ConversionPass.ArrayHoistInfo pHoistArrayAsNonNullable) {
        string collectionLeftNonInit;
        string rankSpecifiers;
        int endIndex;
        int rankSpecifiersPosOrig;
        // The index base follows pIndexIsBase0, and Options.PreserveArraySizes is forwarded so the
        // parser works with the same setting that the size check in ConvertRankSpecifiers reads.
        if (ArrayDeclarationParser.TryParseArrayDeclaration(s, VariableTypeName, p, Scope.Global, IsReferenceType, VariableName, _arrayUpperBounds, null, out collectionLeftNonInit, out rankSpecifiers, expression, out rankSpecifiersPosOrig, out endIndex, SizePermittedRankSpecifierPositions, _isObject, pIsDim, pIndexIsBase0 ? IndexBase.Zero : IndexBase.One, RankSpecifierInfoList, Options.PreserveArraySizes, false)) {
            if (collectionLeftNonInit.Length == 0) {
                return false;
            }
            // Passes false for pIsOverTyped, so the type searched for in the line is
            // VariableTypeName, and hands the parser's left part on as pRankSpecifiersFixed for
            // CreateValueConverter.
            if (ConvertRankSpecifiers(ref s, collectionLeftNonInit, false, p, pBlockCommentBuilder, pHoistToOutsidePreBlock, ref pHoistCounter, pMapVbHoistedNameAndTypeDescriptorIndexToCSharpHoistedName, ref pBlockNeedsIndentAdded, pDimIntIsBaseZeroMinusOne, pIndexIsBase0, pHoistArrayAsNonNullable)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true when the bracket contents were examined, whether or not any entry changed, and
    /// false on any early exit.
    /// </summary>
    private bool ConvertRankSpecifiers(ref string s, string pRankSpecifiersFixed, bool pIsOverTyped, int p, StringBuilder pBlockCommentBuilder, List<string> pHoistToOutsidePreBlock, ref int pHoistCounter, Dictionary<string, int> pMapVbHoistedNameAndTypeDescriptorIndexToCSharpHoistedName, ref bool pBlockNeedsIndentAdded, bool pDimIntIsBaseZeroMinusOne, bool pIndexIsBase0, ConversionPass.ArrayHoistInfo pHoistArrayAsNonNullable) {
        string typeName;
        if (pIsOverTyped)
            typeName = _declaredElementType;
        else
            typeName = VariableTypeName;

        // Without per-dimension info no size can be matched to a type, so nothing is rewritten.
        if (RankSpecifierInfoList == null)
            return false;

        // bracketContainer is filled here and later forwarded to every converter as its bracket
        // context.
        int rankSpecifiersOpenBracketIndex = ExpressionHelper.FindRankSpecifierBracket(s, p, typeName, out string bracketContainer);
        // When no rank bracket follows the type, empty parentheses are inserted right after the
        // type name (at p + typeName.Length) and false is still returned, so the caller gets a
        // changed line.
        if (rankSpecifiersOpenBracketIndex == -1) {
            s = s.Insert(p + typeName.Length, "()");
            return false;
        }

        // Copy used to hand back the line as it stood before the sizes were examined when a later
        // check fails.
        string sOrig = s;
        string commaSeparatedRankSectionOrInitExpr = BracketHelper.GetBracketContents(s, rankSpecifiersOpenBracketIndex);
        // Length of the raw contents, taken before normalization, so the final ReplaceRange
        // overwrites exactly the original span even if the text changed in between.
        int commaSeparatedRankSectionOrInitExprLength = commaSeparatedRankSectionOrInitExpr.Length;

        List<int> rankSpecifierPositions;
        bool criticalErrorCheckArrayCloseBracket;

        RankSpecifierHelper.NormalizeRankSection(ref commaSeparatedRankSectionOrInitExpr, Rank, RankSpecifierInfoList, out rankSpecifierPositions, out criticalErrorCheckArrayCloseBracket);
        if (criticalErrorCheckArrayCloseBracket)
            return false;

        string[] commaSeparatedRankSectionOrInitExprArray;
        // Example: contents "n, m + 1" split at commas outside nested brackets give ["n", "m +
        // 1"]. Blank contents yield null instead of an array.
        if (commaSeparatedRankSectionOrInitExpr.Trim().Length > 0) {
            commaSeparatedRankSectionOrInitExprArray = StringHelper.SplitOutsideBrackets(commaSeparatedRankSectionOrInitExpr, ',', false);
            for (int n = 0; n < commaSeparatedRankSectionOrInitExprArray.Length; n++)
                commaSeparatedRankSectionOrInitExprArray[n] = commaSeparatedRankSectionOrInitExprArray[n].Trim();
        } else
            commaSeparatedRankSectionOrInitExprArray = null;

        if (pIsOverTyped && Options.PreserveArraySizes && Rank > 0 && commaSeparatedRankSectionOrInitExprArray != null && RankSpecifierMatcher.SizesMatchRank(commaSeparatedRankSectionOrInitExprArray, Rank, SizePermittedRankSpecifierPositions, RankSpecifierInfoList)) {
            s = sOrig;
            return false;
        }

        bool magicCodeFileWasChanged = false;
        bool implicitSizesAdded = false;
        // Implicit sizes can only be added when the declared rank exceeds the multidimensional
        // rank, and the changed flag set by AddImplicitSizes is what marks implicitSizesAdded.
        if (Rank > MultidimensionalArrayRank) {
            bool implicitSizeError;
            RankSpecifierHelper.AddImplicitSizes(RankSpecifierInfoList, commaSeparatedRankSectionOrInitExprArray, ref magicCodeFileWasChanged, out implicitSizeError);
            if (implicitSizeError) {
                s = sOrig;
                return false;
            }

            if (magicCodeFileWasChanged)
                implicitSizesAdded = true;
        }

        // AddImplicitSizes receives the array reference by value, so a null array stays null and
        // there is nothing to rebuild.
        if (commaSeparatedRankSectionOrInitExprArray == null)
            return false;

        bool wasRearranged = false;
        bool wasHoisted = false;
        if (commaSeparatedRankSectionOrInitExpr.Length > 0 | implicitSizesAdded) {
            for (int rankOrderSpecifierConstMatchArrayIndex = 0; rankOrderSpecifierConstMatchArrayIndex < commaSeparatedRankSectionOrInitExprArray.Length; rankOrderSpecifierConstMatchArrayIndex++) {
                // In a multidimensional declaration, every entry from index
                // MultidimensionalArrayRank on is converted with the type info stored at that
                // single index. The entry at exactly that index is skipped when it is also the
                // last entry and TryGetExpressionType leaves a non-empty remainder after the type
                // it reads.
                if (_isMultidimensionalArray) {
                    bool isLastOutputDimension = false;
                    if (rankOrderSpecifierConstMatchArrayIndex == MultidimensionalArrayRank && rankOrderSpecifierConstMatchArrayIndex == commaSeparatedRankSectionOrInitExprArray.Length - 1 && TypeHelper.TryGetExpressionType(commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex], out _, out _, out string remainder, false, false) && remainder.Length > 0)
                        isLastOutputDimension = true;

                    if (rankOrderSpecifierConstMatchArrayIndex >= MultidimensionalArrayRank) {
                        if (isLastOutputDimension || commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex] == null || !new InitializerValueConverter(RankSpecifierInfoList[MultidimensionalArrayRank].TypeName, RankSpecifierInfoList[MultidimensionalArrayRank].TypeArguments, "").TryConvert(ref commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex], bracketContainer, true, false))
                            continue;

                        magicCodeFileWasChanged = true;
                        // Entries handled here never reach the per-index conversion or the
                        // hoisting below.
                        continue;
                    }
                }

                // Other entries use the RankSpecifierInfo at their own index, with the parser's
                // left part as input.
                InitializerValueConverter specifier = RankSpecifierInfoList[rankOrderSpecifierConstMatchArrayIndex].CreateValueConverter(pRankSpecifiersFixed, bracketContainer, out _);
                // Entries marked passed by ref or out are not value-converted here; they go to the
                // hoisting step below.
                if (specifier != null && commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex] != null && !RankSpecifierInfoList[rankOrderSpecifierConstMatchArrayIndex].IsPassedByRef && !RankSpecifierInfoList[rankOrderSpecifierConstMatchArrayIndex].IsPassedOut && specifier.TryConvert(ref commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex], bracketContainer, true, false)) {
                    magicCodeFileWasChanged = true;
                }

                if (RankSpecifierInfoList[rankOrderSpecifierConstMatchArrayIndex].IsPassedByRef || RankSpecifierInfoList[rankOrderSpecifierConstMatchArrayIndex].IsPassedOut) {
                    // Entries whose text already starts with temp_ref_ are kept as they are and
                    // are not hoisted.
                    if (!TextHelper.StartsWith(commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex], "temp_ref_")) {
                        HoistedExpressionType getLineCommentTypeExpDescrType = ExpressionHelper.GetHoistedExpressionType(s, pDimIntIsBaseZeroMinusOne);
                        string varNameInFile = commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex];
                        specifier.GetTypeParts(out string name, out string typeArguments, out string typeDescriptors);
                        // HoistExpression may replace varNameInFile and edit s itself, and it
                        // reports this through wasHoisted and wasRearranged. The type passed is
                        // the converter's name, type arguments and descriptors joined together.
                        HoistingConverter.HoistExpression(ref varNameInFile, commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex], name + typeArguments + typeDescriptors, ref s, pBlockCommentBuilder, pHoistToOutsidePreBlock,
                            ref pHoistCounter, pMapVbHoistedNameAndTypeDescriptorIndexToCSharpHoistedName, ref wasHoisted,
                            ref wasRearranged, ref pBlockNeedsIndentAdded, ref pHoistArrayAsNonNullable.RequiresNonNullable,
                            getLineCommentTypeExpDescrType);

                        // After a hoist the pending lines are cleared and the hoist count goes up
                        // by one. When there is an outer block, its lines are also flushed and
                        // then reset.
                        if (wasHoisted) {
                            pHoistArrayAsNonNullable.PendingLines.Reset();
                            pHoistArrayAsNonNullable.HoistCount = pHoistArrayAsNonNullable.HoistCount + 1;
                            if (pHoistArrayAsNonNullable.HasOuterBlock) {
                                pHoistArrayAsNonNullable.OuterLines.Flush(true);
                                pHoistArrayAsNonNullable.OuterLines.Reset(true);
                            }
                        }

                        commaSeparatedRankSectionOrInitExprArray[rankOrderSpecifierConstMatchArrayIndex] = varNameInFile;
                        magicCodeFileWasChanged = true;
                    }
                }
            }
        }

        // Example: entries ["a", "b"] are joined as "a, b".
        if (magicCodeFileWasChanged) {
            string commaSeparatedRankSectionOrInitExprNew = "";
            for (int f = 0; f < commaSeparatedRankSectionOrInitExprArray.Length; f++) {
                commaSeparatedRankSectionOrInitExprNew += commaSeparatedRankSectionOrInitExprArray[f];
                if (f < commaSeparatedRankSectionOrInitExprArray.Length - 1)
                    commaSeparatedRankSectionOrInitExprNew += ", ";
            }

            // Hoisting or rearranging edits s, so the earlier indexes may no longer point at the
            // type and bracket. Both are searched again from the start of the line, and if the
            // type is gone, false is returned with s already edited.
            if (wasHoisted | wasRearranged) {
                p = StringHelper.FindTypeName(s, typeName, 0, false, true);
                if (p == -1)
                    return false;

                rankSpecifiersOpenBracketIndex = ExpressionHelper.FindRankSpecifierBracket(s, p, typeName);
            }

            // Writes over the original contents, starting just past the open bracket, using the
            // length measured before normalization.
            s = TextHelper.ReplaceRange(s, rankSpecifiersOpenBracketIndex + 1, commaSeparatedRankSectionOrInitExprLength, commaSeparatedRankSectionOrInitExprNew);
        }

        // True is returned even when no entry changed.
        return true;
    }
}
