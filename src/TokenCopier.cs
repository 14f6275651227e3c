/*
 * Rewrites VB-style statement and expression text into the target language picked by the App
 * language flags (C#, Java, C++ or Python): Case labels, char-literal concatenation, the "\" and
 * Mod operators, the C-prefixed conversion functions, System.Convert calls, CType, DirectCast, and
 * Nothing in comparisons. Each method takes the text by ref and edits it in place. Most scan it
 * with a moving index through JavaCharIterator, Parentheses, OperandFinder and StringTools. The
 * scanning loops return early once App.cancellationRequested is set. Case conversion reads the
 * innermost entry of a caller-owned stack of select-block info. Some rewrites log themselves
 * through TokenLocationRecorder.
 */
using System.Collections.Generic;
using StmtComponent = SelectBlockInfo;

internal static partial class TransFunctions
{
	/// <summary>
	/// Turns one Case line into switch/match labels: one "case x:" line per value, joined with
	/// CRLF, or for Python a single "case a | b:" line. isCaseElse is true only for the case-else
	/// form.
	/// </summary>
	public static void ConvertCaseStatement(ref string expression, Stack<StmtComponent> stmtComponents, out bool isCaseElse)
	{
		// The comparison is against the trimmed line, so only a line holding nothing but the
		// case-else token matches. Replace runs on the untrimmed text, so the indentation
		// survives.
		if (expression.Trim() == Token.CASE_ELSE)
		{
			isCaseElse = true;
			if (App.languageIsPython)
				expression = JavaCharIterator.Replace(expression, Token.CASE_ELSE, "case other", false, false, true);
			else
				expression = JavaCharIterator.Replace(expression, Token.CASE_ELSE, "default", false, false, true);
			// The colon is added after the keyword swap, giving "default:" or, for Python, "case
			// other:".
			expression += ":";
			return;
		}

		// The out parameter must be assigned on every path past the early return above.
		isCaseElse = false;
		// A single-value "Case Is = 5" drops its "Is =" to become "Case 5". Multi-value labels,
		// which contain a comma, keep it. The two replacements cover " Is = " with a trailing
		// space and " Is =" without one, so "Case Is =5" also becomes "Case 5".
		if (expression.IndexOf('=') > -1 && JavaCharIterator.StartsAtWord(expression, 0, Token.CASE + " " + Token.IS + " =", true, true, true) && expression.IndexOf(',') == -1)
		{
			expression = JavaCharIterator.Replace(expression, " " + Token.IS + " = ", " ", false, false, true);
			expression = JavaCharIterator.Replace(expression, " " + Token.IS + " =", " ", false, false, true);
		}

		// Indentation is captured before the line is rebuilt, so each emitted label keeps the
		// original indent.
		string indentation = JavaCharIterator.Indentation(expression);

		// Everything after the Case keyword is the value list. "  Case 1, 2" gives valueText "1,
		// 2".
		int caseIndex = JavaCharIterator.IndexOfWord(expression, Token.CASE, 0, true);
		string valueText = expression.Substring(caseIndex + Token.CASE.Length).Trim();

		string[] valueSections = JavaCharIterator.Split(valueText, ',', true);
		// With one value the label is rebuilt directly. Python also takes this path and gets "case
		// x:".
		if (valueSections.Length == 1)
		{
			if (App.languageIsCSharp || App.languageIsJava)
				CastEnumMemberToSwitchType(ref valueText, stmtComponents);

			expression = indentation + "case " + valueText + ":";
			return;
		}

		// The result is built from nothing. "  Case 1, 2" becomes "  case 1 | 2:" for Python and "
		// case 1:\r\n  case 2:" otherwise.
		expression = "";
		for (int i = 0; i < valueSections.Length; i++)
		{
			string text = valueSections[i].Trim();

			if (App.languageIsCSharp || App.languageIsJava)
				CastEnumMemberToSwitchType(ref text, stmtComponents);

			if (App.languageIsPython)
			{
				if (i == 0)
					expression = indentation + "case " + text;
				else
					expression += " | " + text;
			}
			else
			{
				// Every non-Python label repeats the indentation. A line break separates labels
				// but does not follow the last one.
				expression += indentation + "case " + text + ":";
				if (i < valueSections.Length - 1)
					expression += "\r\n";
			}
		}
		// Python gets one colon after all alternatives, not one per value.
		if (App.languageIsPython)
			expression += ":";
	}

	/// <summary>
	/// Prefixes an enum-member case value with a cast to the switch's type name taken from the
	/// innermost select block. With switchTypeName "int", "Color.Red" becomes "(int)Color.Red" when
	/// "Color" is a registered enum. An empty stack, an empty type name, a non-identifier or a name
	/// without a registered enum qualifier leaves the value unchanged.
	/// </summary>
	private static void CastEnumMemberToSwitchType(ref string caseValue, Stack<StmtComponent> stmtComponents)
	{
		if (stmtComponents.Count > 0)
		{
			StmtComponent component = stmtComponents.Peek();
			if (component.switchTypeName.Length > 0)
			{
				if (Lexer.IsIdentifier(caseValue))
				{
					// The qualifier is everything before the last period, so "A.Color.Red" is
					// checked as "A.Color".
					int lastPeriodIndex = caseValue.LastIndexOf('.');
					if (lastPeriodIndex > -1 && EnumRegistry.IsEnum(caseValue.Substring(0, lastPeriodIndex)))
					{
						caseValue = "(" + component.switchTypeName + ")" + caseValue;
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Splits the text on '+' and removes trailing 'c'/'C' markers from single-char literals, then
	/// rejoins the pieces with " + ". For example, "\"a\"c + x" becomes " \"a\" + x".
	/// </summary>
	public static void ConvertCharConcatenation(ref string expression)
	{
		string[] lines = JavaCharIterator.Split(expression, '+', false);
		string convertedText = "";

		for (int i = 0; i < lines.Length; i++)
		{
			// TrimEnd removes every trailing 'c' or 'C', stopping at the closing quote, so the
			// character inside the quotes is untouched.
			if (JavaCharIterator.IsSingleCharLiteral(lines[i].Trim()))
				lines[i] = JavaCharIterator.Indentation(lines[i]) + lines[i].Trim().TrimEnd(new char[] { 'c', 'C' });

			if (i > 0)
				convertedText += " + ";
			// Each piece is trimmed, so the spacing around '+' in the result is always exactly one
			// space on each side.
			convertedText += lines[i].Trim();
		}

		// When the original contained a space anywhere, one leading space is put back in front of
		// the rebuilt text.
		if (StringTools.Contains(expression, ' '))
			expression = " " + convertedText;
		else
			expression = convertedText;
	}

	/// <summary>
	/// Replaces each "\" that lies outside strings and comments with the word marker "
	/// TangibleIntDiv ", parenthesizing operands as needed so grouping survives the change from
	/// symbol to word.
	/// </summary>
	public static void ConvertIntegerDivision(ref string expression)
	{
		int index = -1;
		// The scan only accepts matches past position 0, and each search starts one past the last
		// match.
		while ((index = expression.IndexOf('\\', index + 1)) > 0)
		{
			if (App.cancellationRequested)
				return;

			if (!JavaCharIterator.IsWithinStringOrComment(expression, index))
			{
				// A backslash directly after a period stops the whole scan, so any later
				// backslashes stay as they are.
				if (Lexer.CharAt(expression, index - 1) == Token.PERIOD)
					break;

				// The left operand is bounded at multiplicative precedence, the level the "\"
				// itself binds at.
				string firstOperand = OperandFinder.LeftOperand(expression, index, OperatorPrecedence.MultiplicativeOrHigher);
				if (firstOperand.Length > 0 && OperandFinder.NeedsParentheses(firstOperand))
				{
					// Wrapping the left operand inserts two characters before the operator, so
					// index is moved by 2 to keep pointing at the "\".
					int firstOperandLocation = StringTools.IndexOf(expression, firstOperand, index);
					expression = StringTools.Replace(expression, firstOperandLocation, firstOperand.Length, "(" + firstOperand + ")");
					index += 2;
				}

				// The right operand follows the operator, so wrapping it does not move index.
				string secondOperand = OperandFinder.RightOperand(expression, index, OperatorPrecedence.MultiplicativeOrHigher);
				if (secondOperand.Length > 0 && OperandFinder.NeedsParentheses(secondOperand))
				{
					int secondOperandLocation = StringTools.IndexOfPostIndex(expression, secondOperand, index);
					expression = StringTools.Replace(expression, secondOperandLocation, secondOperand.Length, "(" + secondOperand + ")");
				}

				// A compound "a \= b" becomes "a = a TangibleIntDiv b", with the left operand
				// copied ahead of the marker so the assignment keeps its meaning.
				if (JavaCharIterator.CharAt(expression, index + 1) == '=')
					expression = StringTools.Replace(expression, index, "\\=".Length, " = " + firstOperand + " TangibleIntDiv ");
				else
					expression = StringTools.Replace(expression, index, 1, " TangibleIntDiv ");

				// The replacements add spaces around the marker. RemoveExtraSpaces collapses any
				// doubled spacing before the next search.
				JavaCharIterator.RemoveExtraSpaces(ref expression);
			}
		}
	}

	/// <summary>
	/// Replaces the word operator " Mod " with " % ", first parenthesizing either operand that
	/// needs it. Operands are bounded at VB integer-division precedence, so "a Mod b" becomes "a %
	/// b".
	/// </summary>
	public static void ConvertModOperator(ref string expression)
	{
		int index = -1;
		while ((index = JavaCharIterator.IndexOfWord(expression, " Mod ", index + 1, true)) > -1)
		{
			if (App.cancellationRequested)
				return;

			// The left operand is looked for from the last character of the " Mod " match, and the
			// right operand from the match start.
			string firstOperand = OperandFinder.LeftOperand(expression, index + " Mod ".Length - 1, OperatorPrecedence.VBIntegerDivisionOrHigher);
			if (firstOperand.Length > 0 && OperandFinder.NeedsParentheses(firstOperand))
			{
				int firstOperandLocation = StringTools.IndexOf(expression, firstOperand, index);
				expression = StringTools.Replace(expression, firstOperandLocation, firstOperand.Length, "(" + firstOperand + ")");
				// Parentheses added around the left operand sit before the keyword, so index moves
				// by 2 to stay on it.
				index += 2;
			}

			string secondOperand = OperandFinder.RightOperand(expression, index, OperatorPrecedence.VBIntegerDivisionOrHigher);
			if (secondOperand.Length > 0 && OperandFinder.NeedsParentheses(secondOperand))
			{
				int secondOperandLocation = StringTools.IndexOfPostIndex(expression, secondOperand, index);
				expression = StringTools.Replace(expression, secondOperandLocation, secondOperand.Length, "(" + secondOperand + ")");
			}

			// Five characters become three. The following search starts from index + 1 in the
			// changed text.
			expression = StringTools.Replace(expression, index, " Mod ".Length, " % ");
			JavaCharIterator.RemoveExtraSpaces(ref expression);
		}
	}

	/// <summary>
	/// For each cast function name, finds every "Name(...)" call and applies the first matching
	/// rule. Nothing becomes a default value, and CBool of 0 or 1 becomes false or true. Array
	/// types use their conversion method. Numeric casts of literals that already have a fitting
	/// type are dropped. Boolean-to-number casts become ternaries, and CStr has special forms.
	/// Trailing-minus numeric strings are normalized. Anything left gets the target cast name.
	/// </summary>
	public static void ConvertExplicitCastExpressions(ref string expression)
	{
		// Every handled form needs a parenthesis, so text without one is returned untouched.
		if (!expression.Contains("("))
			return;

		foreach (string typeName in CastFunctionNames)
		{
			int index = -1;
			while ((index = JavaCharIterator.IndexOfWord(expression, typeName, index + 1, true)) > -1)
			{
				if (App.cancellationRequested)
					return;

				// Only a name followed directly by "(" is treated as a call. "CInt (x)" with a
				// space is skipped.
				if (JavaCharIterator.CharAt(expression, index + typeName.Length) == '(')
				{
					int expressionStart = expression.IndexOf('(', index);
					int expressionEnd = Parentheses.IndexOfClosing(expression, expressionStart);

					// An unmatched parenthesis ends the whole method, including the remaining cast
					// names.
					if (expressionEnd == -1)
						return;

					string innerExpression = Parentheses.WithoutBeginningAndEnding(expression, expressionStart, expressionEnd);
					// An empty argument list such as "CInt()" is left as it is.
					if (innerExpression.Length > 0)
					{
						// A Nothing argument makes the whole call "default(T)" in C#. In other
						// languages it becomes the literal default for the target type, but only
						// when a target type name is known.
						if (innerExpression == VBKeyword.NOTHING)
						{
							if (App.languageIsCSharp)
							{
								string defaultTypeName = CastFunctions.TargetTypeName(typeName);
								expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "default(" + defaultTypeName + ")");
							}
							else
							{
								string defaultTypeName = CastFunctions.TargetTypeName(typeName);
								if (defaultTypeName.Length > 0)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, DefaultValue.For(LiteralConverter.ExpressionTypeFromString(defaultTypeName)));
							}
							continue;
						}

						// CBool of 0 or "0" becomes false and of 1 or "1" becomes true. Other
						// arguments fall through to the later rules.
						if (typeName == "CBool")
						{
							if (innerExpression == "0" || innerExpression == "\"0\"")
							{
								expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "false");
								continue;
							}
							if (innerExpression == "1" || innerExpression == "\"1\"")
							{
								expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "true");
								continue;
							}
						}

						ExpressionType innerType;
						string prefix, suffix, literalPostfix;
						// TypeAndAffixes returns the inner type name in prefix, an array suffix in
						// suffix and a literal type marker in literalPostfix. These three are read
						// by the later rules even when classification fails.
						if (LiteralConverter.TypeAndAffixes(innerExpression, out prefix, out suffix, out literalPostfix, false, false))
							innerType = LiteralConverter.ExpressionTypeFromString(prefix);
						else
							innerType = ExpressionType.None;

						// With an unclassified argument, an array type of rank
						// ArraySuffix.Rank(suffix) can supply a conversion method. Only the
						// function name is swapped for "prefix.snippet", and the parenthesized
						// argument is kept.
						if (innerType == ExpressionType.None)
						{
							ExpressionType targetType = CastFunctions.TargetType(typeName);
							if (targetType != ExpressionType.None)
							{
								int arrayDimCount = suffix.Length > 0 ? ArraySuffix.Rank(suffix) : 0;
								var arrayType = GeneratedParser.Instance.GetArrayType(prefix, arrayDimCount);
								if (arrayType != null)
								{
									var arrayMethod = arrayType.GetMethod(targetType);
									if (arrayMethod != null)
									{
										expression = StringTools.Replace(expression, index, typeName.Length, prefix + "." + arrayMethod.CodeSnippet);
										continue;
									}
								}
							}
						}

						// For numeric casts of a plain argument with no suffix or literal marker,
						// an integral argument replaces the whole call, so "CLng(5)" becomes "5".
						// A floating argument is also kept bare for CDbl, CSng and CDec. For
						// integral targets the floating argument only has the function renamed. A
						// BigInteger argument drops the call.
						switch (typeName)
						{
						case "CSByte":
						case "CByte":
						case "CShort":
						case "CUShort":
						case "CInt":
						case "CUInt":
						case "CLng":
						case "CULng":
						case "CDec":
						case "CDbl":
						case "CSng":
							if (suffix.Length == 0 && literalPostfix.Length == 0)
							{
								if (LiteralConverter.ExpressionTypeIsIntegral(innerType))
								{
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, innerExpression);
									continue;
								}
								else if (innerType == ExpressionType.Double || innerType == ExpressionType.Float || innerType == ExpressionType.Decimal)
								{
									if (typeName == "CDbl" || typeName == "CSng" || typeName == "CDec")
									{
										expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, innerExpression);
										continue;
									}
									else
									{
										expression = StringTools.Replace(expression, index, typeName.Length, CastConverter.CastFor(typeName));
										continue;
									}
								}
								else if (prefix == "BigInteger" || prefix == "System.Numerics.BigInteger")
								{
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, innerExpression);
									continue;
								}
							}
							// This break leaves only the switch, so unmatched cases go on to the
							// boolean and CStr rules.
							break;
						}

						// A Boolean argument to a signed or floating cast becomes "(b ? -1 : 0)",
						// matching True's VB numeric value of -1.
						if (suffix.Length == 0 && literalPostfix.Length == 0 && innerType == ExpressionType.Boolean)
						{
							if (typeName == "CShort" || typeName == "CInt" || typeName == "CLng" || typeName == "CDec" || typeName == "CSByte" || typeName == "CDbl" || typeName == "CSng")
							{
								expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? -1 : 0)");
								TokenLocationRecorder.RecordCsToVbSpecialTransformation(CsToVbTransformation.CastOfBooleanToSignedIntegerOrFloatingPoint);
								continue;
							}
							else if (typeName == "CUShort")
							{
								if (App.languageIsCSharp)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? ushort.MaxValue : 0)");
								else if (App.languageIsJava)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? Short.MAX_VALUE : 0)");
								else if (App.languageIsCpp)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? std::numeric_limits<unsigned short>::max() : 0)");

								TokenLocationRecorder.RecordCsToVbSpecialTransformation(CsToVbTransformation.CastOfBooleanToUnsignedInteger);
								continue;
							}
							else if (typeName == "CUInt")
							{
								if (App.languageIsCSharp)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? uint.MaxValue : 0)");
								else if (App.languageIsJava)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? Integer.MAX_VALUE : 0)");
								else if (App.languageIsCpp)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? std::numeric_limits<unsigned int>::max() : 0)");

								TokenLocationRecorder.RecordCsToVbSpecialTransformation(CsToVbTransformation.CastOfBooleanToUnsignedInteger);
								continue;
							}
							else if (typeName == "CULng")
							{
								if (App.languageIsCSharp)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? ulong.MaxValue : 0)");
								else if (App.languageIsJava)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? Long.MAX_VALUE : 0)");
								else if (App.languageIsCpp)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? std::numeric_limits<unsigned long long>::max() : 0)");

								TokenLocationRecorder.RecordCsToVbSpecialTransformation(CsToVbTransformation.CastOfBooleanToUnsignedInteger);
								continue;
							}
							else if (typeName == "CByte")
							{
								if (App.languageIsCSharp)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? byte.MaxValue : 0)");
								else if (App.languageIsJava)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? Byte.MAX_VALUE : 0)");
								else if (App.languageIsCpp)
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " ? std::numeric_limits<unsigned char>::max() : 0)");

								TokenLocationRecorder.RecordCsToVbSpecialTransformation(CsToVbTransformation.CastOfBooleanToUnsignedInteger);
								continue;
							}
						}

						// CStr of a non-64-bit integral value in C# becomes ".ToString()" on the
						// value, wrapped in parentheses when OperandFinder says it needs them.
						if (typeName == "CStr" && suffix.Length == 0 && literalPostfix.Length == 0)
						{
							if (App.languageIsCSharp && LiteralConverter.IsIntegralNot64Bit(innerType))
							{
								if (OperandFinder.NeedsParentheses(innerExpression))
								{
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + ").ToString()");
									continue;
								}
								expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, innerExpression + ".ToString()");
								continue;
							}
							// An Object-typed argument gets a null-guarded ternary that keeps
							// Nothing when the value is Nothing and casts otherwise.
							if (App.languageIsCSharp || App.languageIsJava || App.languageIsPython)
							{
								if (innerType == ExpressionType.Object)
								{
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "(" + innerExpression + " == " + VBKeyword.NOTHING + " ? " + VBKeyword.NOTHING + " : " + CastConverter.CastFor(typeName) + "(" + innerExpression + "))");
									continue;
								}
							}
						}

						// This switch handles a quoted number with a trailing minus by moving the
						// minus to the front. For "\"12-\"" (length 5), Substring(1, 2) gives
						// "12", so the argument becomes "\"-12\"" under the literal cast name.
						string convertedName = "";
						switch (typeName)
						{
						case "CSByte":
						case "CByte":
						case "CShort":
						case "CUShort":
						case "CInt":
						case "CUInt":
						case "CLng":
						case "CULng":
						case "CDbl":
						case "CSng":
							if (innerExpression.Length > 1 && JavaCharIterator.IsDoubleQuote(innerExpression) && StringTools.EndsWith(innerExpression, "-\""))
							{
								string numberText = innerExpression.Substring(1, innerExpression.Length - 3);
								if (NumberLiteral.IsNumber(numberText))
								{
									innerExpression = "\"-" + numberText + "\"";
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, CastConverter.LiteralCastFor(typeName) + "(" + innerExpression + ")");
									continue;
								}
							}
							break;
						}
						// Numeric-literal arguments of any cast except CStr use the literal cast
						// name, and all other arguments use the general cast name.
						if (convertedName.Length == 0)
						{
							if (typeName != "CStr" && LiteralConverter.TokenIsNumeric(innerExpression))
								convertedName = CastConverter.LiteralCastFor(typeName);
							else
								convertedName = CastConverter.CastFor(typeName);
						}

						// An empty target name leaves the call unchanged.
						if (convertedName.Length > 0)
						{
							// CChar of a single-char literal becomes that literal, with a 'c'
							// suffix added if it does not already end in one. Any other argument
							// keeps the call and has the function renamed.
							if (typeName == "CChar")
							{
								if (JavaCharIterator.IsSingleCharLiteral(innerExpression))
								{
									if (JavaCharIterator.StartsAt(innerExpression, -1, "c", false, false, false))
										expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, innerExpression);
									else
										expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, innerExpression + "c");
								}
								else
								{
									expression = StringTools.Replace(expression, index, typeName.Length, convertedName);
								}
							}
							else if (convertedName == "System.Convert.ToString")
							{
								if (CastConverter.IsCharExpression(innerExpression))
									expression = StringTools.Replace(expression, index, 1 + expressionEnd - index, "((int)" + innerExpression + ").ToString()");
								else
									expression = StringTools.Replace(expression, index, typeName.Length, "System.Convert.ToString");
							}
							else
								expression = StringTools.Replace(expression, index, typeName.Length, convertedName);
						}
					}
				}
			}
		}
		return;
	}

	/// <summary>
	/// Finds "System.Convert.Name(...)" calls for each name in SystemConvertMethods that has a
	/// replacement. It either removes the call so only the bare argument is left, or puts the
	/// replacement text in place of the method name.
	/// </summary>
	private static void ConvertNonExplicitCastMethods(ref string expression)
	{
		if (!expression.Contains("("))
			return;

		foreach (string typeName in SystemConvertMethods)
		{
			string methodName = "System.Convert." + typeName;
			int methodNameIndex = -1;
			while ((methodNameIndex = JavaCharIterator.IndexOfWord(expression, methodName, methodNameIndex + 1, false)) > -1)
			{
				if (App.cancellationRequested)
					return;

				if (JavaCharIterator.CharAt(expression, methodNameIndex + methodName.Length) == '(')
				{
					string replacementMethodName = CastConverter.ReplacementMethodName(typeName);
					if (replacementMethodName.Length > 0)
					{
						// expressionStart is the "(" position, since the character after the name
						// was checked to be "(".
						int expressionStart = methodNameIndex + methodName.Length;
						int expressionEnd = Parentheses.IndexOfClosing(expression, expressionStart);
						if (expressionEnd > -1)
						{
							if (App.languageIsPython)
							{
								// The closing parenthesis is removed before the name. Because it
								// lies later in the text, the earlier removal indices stay valid.
								expression = expression.Remove(expressionEnd, 1);
								expression = expression.Remove(methodNameIndex, methodName.Length + 1);
							}
							else
							{
								string innerExpression = Parentheses.WithoutBeginningAndEnding(expression, expressionStart, expressionEnd);

								// For an identifier argument, the name and both parentheses give
								// way to the replacement text placed directly before the
								// identifier.
								if (Lexer.IsIdentifier(innerExpression))
								{
									expression = expression.Remove(expressionEnd, 1);
									expression = StringTools.Replace(expression, methodNameIndex, methodName.Length + 1, replacementMethodName);
								}
								else if (NumberLiteral.StartsAsNonNumberLiteral(innerExpression))
								{
									expression = expression.Remove(expressionEnd, 1);
									expression = expression.Remove(methodNameIndex, methodName.Length + 1);
								}
								else
									expression = StringTools.Replace(expression, methodNameIndex, methodName.Length + 1, replacementMethodName + "(");
							}
						}
					}
				}
			}
		}
		return;
	}
	/// <summary>
	/// Rewrites two-argument "CType(value, Type)" calls. Any other argument count is skipped.
	/// Generic or bracketed target types are recorded.
	/// </summary>
	public static void ConvertCType(ref string expression)
	{
		if (!expression.Contains("("))
			return;

		int index = -1;
		while ((index = JavaCharIterator.IndexOfWord(expression, Token.CTYPE, index + 1, true)) > -1)
		{
			if (App.cancellationRequested)
				return;

			if (JavaCharIterator.CharAt(expression, index + Token.CTYPE.Length) == '(')
			{
				int openParenthesisIndex = index + Token.CTYPE.Length;
				int closeParenthesisIndex = Parentheses.IndexOfClosing(expression, openParenthesisIndex);
				string argumentList = Parentheses.WithoutBeginningAndEnding(expression, openParenthesisIndex, closeParenthesisIndex);

				if (argumentList.Length > 0)
				{
					string[] arguments = JavaCharIterator.Split(argumentList, ',', false);

					if (arguments.Length == 2)
					{
						string valueArgument = arguments[0].Trim();
						string typeArgument = arguments[1].Trim();
						DeclaredScope genericClassScope = new DeclaredScope(typeArgument, "");

						if (genericClassScope.angleBracketIndex > -1 || genericClassScope.bracketIndex > -1)
							TokenLocationRecorder.RecordCsToVbSpecialTransformation(CsToVbTransformation.CTypeTargetIsGenericTypeParameter);

						// A Nothing value gives "default(Type)" in C#. Other languages get
						// DefaultValue.For using the type name and its "(Of ...)" text separately.
						if (valueArgument == VBKeyword.NOTHING)
						{
							if (App.languageIsCSharp)
								expression = StringTools.Replace(expression, index, 1 + closeParenthesisIndex - index, "default(" + typeArgument + ")");
							else
							{
								string typeName;
								string genericArgumentsText;
								// For "List(Of Integer)" the split gives typeName "List" and
								// genericArgumentsText "(Of Integer)".
								int typeParameterDelimiterIndex = JavaCharIterator.IndexOf(typeArgument, "(Of ", 0, false, true);
								if (typeParameterDelimiterIndex > -1)
								{
									genericArgumentsText = typeArgument.Substring(typeParameterDelimiterIndex);
									typeName = typeArgument.Substring(0, typeParameterDelimiterIndex).TrimEnd();
								}
								else
								{
									genericArgumentsText = "";
									typeName = typeArgument;
								}

								expression = StringTools.Replace(expression, index, 1 + closeParenthesisIndex - index, DefaultValue.For(typeName, genericArgumentsText, false));
							}
						}
						else
						{
							string convertedTypeName;
							// For C++, "::" in the type is turned into "." before the type-name
							// lookup.
							if (App.languageIsCpp)
								convertedTypeName = CastConverter.ConvertTypeName(typeArgument.Replace("::", "."));
							else
								convertedTypeName = CastConverter.ConvertTypeName(typeArgument);

							if (convertedTypeName.Length > 0)
							{
								// The argument list is swapped for the value before the keyword is
								// replaced. This edit lies after index, so index stays valid for
								// the second replacement, which gives "Converted(value)".
								expression = StringTools.Replace(expression, openParenthesisIndex + 1, closeParenthesisIndex - openParenthesisIndex - 1, valueArgument);
								expression = StringTools.Replace(expression, index, Token.CTYPE.Length, convertedTypeName);
							}
							else
							{
								// Without a converted type name the cast is dropped. index-- makes
								// the next search start at the same spot, so "CType(CType(x, A),
								// B)" can reach the inner call once it moves into place.
								expression = StringTools.Replace(expression, index, 1 + closeParenthesisIndex - index, valueArgument);
								index--;
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Rewrites two-argument DirectCast calls by the target's type category into int(), bool(),
	/// str() or float() calls, with no check of the language flags. Any other target leaves just
	/// the value.
	/// </summary>
	public static void ConvertDirectCast(ref string expression)
	{
		if (!expression.Contains("("))
			return;

		int index = -1;
		while ((index = JavaCharIterator.IndexOfWord(expression, "DirectCast", index + 1, true)) > -1)
		{
			if (App.cancellationRequested)
				return;

			if (JavaCharIterator.CharAt(expression, index + "DirectCast".Length) == '(')
			{
				int openParenthesisIndex = index + "DirectCast".Length;
				int closeParenthesisIndex = Parentheses.IndexOfClosing(expression, openParenthesisIndex);
				string argumentList = Parentheses.WithoutBeginningAndEnding(expression, openParenthesisIndex, closeParenthesisIndex);

				if (argumentList.Length > 0)
				{
					string[] arguments = JavaCharIterator.Split(argumentList, ',', false);

					if (arguments.Length == 2)
					{
						string expressionArgument = arguments[0].Trim();
						ExpressionType typeArgument = LiteralConverter.ExpressionTypeFromString(arguments[1].Trim());

						if (LiteralConverter.ExpressionTypeIsIntegral(typeArgument))
							expression = StringTools.Replace(expression, index, 1 + closeParenthesisIndex - index, "int(" + expressionArgument + ")");
						else if (typeArgument == ExpressionType.Boolean)
							expression = StringTools.Replace(expression, index, 1 + closeParenthesisIndex - index, "bool(" + expressionArgument + ")");
						else if (typeArgument == ExpressionType.String)
							expression = StringTools.Replace(expression, index, 1 + closeParenthesisIndex - index, "str(" + expressionArgument + ")");
						else if (typeArgument == ExpressionType.Double || typeArgument == ExpressionType.Float)
							expression = StringTools.Replace(expression, index, 1 + closeParenthesisIndex - index, "float(" + expressionArgument + ")");
						else
						{
							// After dropping the cast, index-- re-examines the same position,
							// where a nested DirectCast may now start.
							expression = StringTools.Replace(expression, index, 1 + closeParenthesisIndex - index, expressionArgument);
							index--;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// In text containing '=' or '&lt;', replaces Nothing after the comparison operators in
	/// NothingComparisonOperators with an empty string literal when the comparison involves a
	/// string.
	/// </summary>
	private static void ConvertNothingInStringComparisons(ref string expression)
	{
		if (expression.IndexOf('=') > -1 || expression.IndexOf('<') > -1)
		{
			foreach (string text in NothingComparisonOperators)
			{
				// A space is first put between each operator and Nothing, so the search below
				// matches a single spelling.
				expression = JavaCharIterator.Replace(expression, text + VBKeyword.NOTHING, text + " " + VBKeyword.NOTHING, true, false, true);

				int delimiterIndex = -1;
				while ((delimiterIndex = JavaCharIterator.IndexOf(expression, text + " " + VBKeyword.NOTHING, delimiterIndex + 1, false, true)) > -1)
				{
					if (App.cancellationRequested)
						return;

					// When the operand found from the match position classifies as String, the
					// Nothing three characters past the match becomes "\"\"".
					string rightTokenText = OperandFinder.RightOperand(expression, delimiterIndex, OperatorPrecedence.None);
					if (rightTokenText.Length > 0)
					{
						string rightTokenType = LiteralConverter.MostSpecificType(rightTokenText, false);
						if (rightTokenType.Length > 0 && LiteralConverter.ExpressionTypeFromString(rightTokenType) == ExpressionType.String)
							expression = StringTools.Replace(expression, delimiterIndex + 3, VBKeyword.NOTHING.Length, "\"\"");
					}
					else if (JavaCharIterator.StartsAt(expression, delimiterIndex - 1, '$', true))
					{
						expression = StringTools.Replace(expression, delimiterIndex + 3, VBKeyword.NOTHING.Length, "\"\"");
					}
				}
			}
		}
	}
}
