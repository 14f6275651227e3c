internal static class SourceCleanup
{
	/// <summary>
	/// Temporary text that ReplaceColonsAndDashes puts in place of ':' while CleanSource joins an
	/// xml literal. RestoreColonsAndDashes turns it back, so it must not survive into the result.
	/// </summary>
	private const string ColonMarker = "Quorvex_temp_colon";
	/// <summary>
	/// Same role as ColonMarker, but for '-'. The pair handling in ReplaceColonsAndDashes keeps the
	/// "&lt;!--" and "--&gt;" comment delimiters as dashes.
	/// </summary>
	private const string DashMarker = "Quorvex_temp_dash";

	/// <summary>
	/// Every public Multiline*Marker constant below begins with this text, so
	/// ContainsMultilineMarker finds any of them with one ordinal search.
	/// </summary>
	private const string MultilineMarker = "QuorvexTempMultiline";
	/// <summary>
	/// JoinMultilineStringLiterals inserts this right after the opening quote of a literal that
	/// runs past the end of its line.
	/// </summary>
	public const string MultilineOpenTagMarker = "QuorvexTempMultilineOpenTag";
	/// <summary>
	/// Inserted at the end position of the joined literal once a later line closes it, so the
	/// literal's span is marked on both sides.
	/// </summary>
	public const string MultilineCloseTagMarker = "QuorvexTempMultilineCloseTag";
	/// <summary>
	/// Removed together with the other markers when a literal never closes.
	/// </summary>
	public const string MultilineLineBreakMarker = "QuorvexTempMultilineSlashRSlashN";
	/// <summary>
	/// Takes the place of each doubled quote inside a joined literal, counted from its opening
	/// quote up to its end.
	/// </summary>
	public const string MultilineDoubleQuoteMarker = "QuorvexTempMultilineDoubleQuote";
	/// <summary>
	/// Put between the original lines of a joined literal. When the literal never closes, it is
	/// turned back into a carriage return and line feed, so the commented text keeps its line
	/// breaks.
	/// </summary>
	public const string MultilineLineJoinMarker = "QuorvexTempMultilineStringLiteralLineJoin";
	/// <summary>
	/// FindInterpolatedStringEnd builds temporary texts as this marker, then a running number, then
	/// this marker again, so each hidden interpolation gets a distinct key.
	/// </summary>
	private const string PlaceholderMarker = "quorvex_temp";
	/// <summary>
	/// The six type suffix characters. GetTypeCharacterType maps each one to a type name, and both
	/// suffix passes walk them in this order.
	/// </summary>
	private static readonly char[] TypeCharacters = {'%', '&', '#', '!', '@', '$'};
	/// <summary>
	/// Searched by ConvertConcatenationOperators. Either character can end up as '&amp;' before the
	/// final switch of every '&amp;' to '+'.
	/// </summary>
	private static readonly char[] ConcatenationOperators = {'+', '&'};
	/// <summary>
	/// Leading words that IsVb6Statement checks for; a match followed by an identifier marks the
	/// line as VB6 code.
	/// </summary>
	private static readonly System.Collections.Generic.List<string> Vb6Statements = new System.Collections.Generic.List<string> {"Set", "Let", "Kill", "Close", "Open"};

	/// <summary>
	/// Case-sensitive set, since it uses the default string comparer, so a name must match its
	/// stored spelling exactly.
	/// </summary>
	private static readonly System.Collections.Generic.HashSet<string> EscapedNames = new System.Collections.Generic.HashSet<string>();
	/// <summary>
	/// Holds the same names as EscapedNames but compares ignoring case, which lets
	/// IsUnescapedKeyword tell a case variant from the exact spelling.
	/// </summary>
	private static readonly System.Collections.Generic.HashSet<string> AllNames = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// Tracks what kind of xml construct the join loop in CleanSource is reading. Version and comment
	/// states end at their closing tag. Hierarchy ends when the root element closes.
	/// </summary>
	private enum XmlLiteralState
	{
		VersionState,
		CommentState,
		HierarchyState,
		/// <summary>
		/// Used before any tag has been read and again after a version or comment tag closes, so
		/// the next '&lt;' picks a state anew.
		/// </summary>
		NoState
	}

	static SourceCleanup()
	{
		// Names listed in PythonReservedWords but not in VBReservedWords must always be escaped with '@' when they
		// appear. "system" is added so a local named system does not clash with the System
		// namespace.
		foreach (string type in NameLists.PythonReservedWords)
			if (!NameLists.VBReservedWords.Contains(type))
			{
				EscapedNames.Add(type);
				AllNames.Add(type);
			}
		EscapedNames.Add("system");
		AllNames.Add("system");
	}


	public static void Reset()
	{
	}

	/// <summary>
	/// True only for a name that matches a stored entry in some casing but not in its exact
	/// spelling. With "system" stored, "System" gives true and "system" gives false.
	/// </summary>
	public static bool IsUnescapedKeyword(string name)
	{
		return AllNames.Contains(name) && !EscapedNames.Contains(name);
	}

	/// <summary>
	/// Counts the interpolations that FindInterpolatedStringEnd has hidden in the current line. The
	/// finally block of JoinMultilineStringLiterals sets it back to zero, so numbering restarts
	/// with each call.
	/// </summary>
	private static int placeholderCount = 0;
	/// <summary>
	/// Maps each temporary text to the {...} interpolation it replaced. The finally block of
	/// JoinMultilineStringLiterals writes the originals back into the line and clears the table.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<string, string> placeholders = new System.Collections.Generic.Dictionary<string, string>();

	/// <summary>
	/// Removes escaping square brackets from identifiers and prefixes names that need it with '@'.
	/// </summary>
	private static void EscapeKeywords(ref string line)
	{
		// Three passes run in order: bracketed names are unwrapped first, then words from
		// EscapedNames get '@', then VB reserved words that follow a dot get '@'.
		int Start = -1;
		while ((Start = StringSearch.IndexOfOutsideLiterals(line, '[', Start + 1)) > -1)
		{
			if (App.CancelConversion)
				return;
			// -1 means there is no matching ']', and the '[' is left as it is; the next search
			// starts one character later.
			int End = StringSearch.MatchingBracket(line, Start);

			if (End > -1)
			{
				string newText = line.Substring(Start + 1, End - Start - 1);

				if (WordSearch.IsIdentifier(newText))
				{
					// Start > 0 keeps a name at the very start of the line out of this check,
					// since no As, Is, New or Of can come before it.
					if (Start > 0 && (newText == Keywords.Delegate || newText == Keywords.Enum))
					{
						// String may be part of As Delegate or As Enum
						string before = line.Substring(0, Start).TrimEnd();
						if (StringSearch.IsMatchEndingAt(before, -1, "As", false, false, true) || 
						    StringSearch.IsMatchEndingAt(before, -1, "Is", false, false, true) || 
						    StringSearch.IsMatchEndingAt(before, -1, "New", false, false, true) || 
						    StringSearch.IsMatchEndingAt(before, -1, "Of", false, false, true))
						{
							// The whole bracketed name, brackets included, becomes the System type
							// name, and continue skips the '@' logic below.
							if (newText == Keywords.Delegate)
								line = StringSearch.ReplaceRange(line, Start, End + 1 - Start, "System.Delegate");
							else if (newText == Keywords.Enum)
								line = StringSearch.ReplaceRange(line, Start, End + 1 - Start, "System.Enum");
							continue;
						}
					}

					// We remove the bracket.
					line = line.Remove(End, 1);
					line = line.Remove(Start, 1);
					if (NameLists.IsPythonReservedWord(newText))
						line = line.Substring(0, Start) + "@" + line.Substring(Start).TrimStart();
					else if (NameLists.IsVBReservedWord(newText))
					{
						// After both removals, End - 1 is the index just past the name. The name
						// gets '@' when it is not a built-in type name (Enum included). It also
						// gets '@' when it is not a capitalized name followed by '.' and is not
						// preceded by " As " or " New ". So "Dim x As [String]" becomes "Dim x As
						// String", since End - 1 equals the line length and " As " comes before
						// it.
						if (!BuiltInTypeTables.IsBuiltInTypeName(newText) && newText != Keywords.Enum ||
						    (End - 1 >= line.Length || line[End - 1] != '.' || !char.IsUpper(newText[0])) &&
						    !StringSearch.IsMatchEndingAt(line, Start - 1, " As ", false, false, false) &&
						    !StringSearch.IsMatchEndingAt(line, Start - 1, " New ", false, false, false))
							line = line.Substring(0, Start) + "@" + line.Substring(Start).TrimStart();
					}
				}
			}
		}

		// Every occurrence the search finds gets '@' in front of it. Start2++ moves the index onto
		// the word itself, now one place to the right, so the next search from Start2 + 1 begins
		// inside that word and does not find it again.
		foreach (string strToAt in EscapedNames)
		{
			int Start2 = -1;
			while ((Start2 = StringSearch.IndexOfOutsideLiterals(line, strToAt, Start2 + 1, false, true)) > -1)
			{
				line = line.Insert(Start2, "@");
				Start2++;
			}
		}

		// The third pass only looks for a dot followed by a reserved word, so lines without a dot
		// skip it.
		if (line.IndexOf('.') > -1)
		{
			foreach (string strToAt in NameLists.VBReservedWords)
			{
				int Start3 = -1;
				while ((Start3 = StringSearch.IndexOfOutsideLiterals(line, "." + strToAt, Start3 + 1, false, true)) > -1)
				{
					if (App.CancelConversion)
						return;
					// A member named gettype keeps its name. The search still advances, because it
					// restarts one past the match.
					if (strToAt == "gettype")
						continue;
					string before = line.Substring(0, Start3);
					// Reserved words reached through System or System.Reflection are left as
					// members of those namespaces.
					if (StringSearch.IsMatchEndingAt(before, -1, "System", false, false, false) || StringSearch.IsMatchEndingAt(before, -1, "System.Reflection", false, false, false))
						continue;
					// Me.New, MyBase.New and MyClass.New stay as constructor calls.
					if (strToAt == "new" && (StringSearch.IsMatchEndingAt(before, -1, "Me", false, false, false) || StringSearch.IsMatchEndingAt(before, -1, "MyBase", false, false, false) || StringSearch.IsMatchEndingAt(before, -1, "MyClass", false, false, false)))
						continue;
					// The word is read from the line so that its original casing is kept. The
					// replacement puts '@' right after the dot, and Start3++ moves the next search
					// past the dot.
					string keyword = line.Substring(Start3 + 1, strToAt.Length);
					line = StringSearch.ReplaceRange(line, Start3 + 1, strToAt.Length, "@" + keyword);
					Start3++;
				}
			}
		}
	}

	/// <summary>
	/// Decides whether a line is a REM comment. After trimming, index 3 is the character right
	/// after the three letters. "REM" alone, "REM note" and "REM:" give true, while a word such as
	/// REMARKS gives false because the letter after REM could continue an identifier.
	/// </summary>
	private static bool IsRemComment(string line)
	{
		if (StringSearch.IsMatchAt(line, 0, "REM", true, false, false))
		{
			string rest = line.Trim();
			if (rest.Length == 3)
				return true;
			if (char.IsWhiteSpace(rest[3]))
				return true;
			if (char.IsLetter(rest[3]) || char.IsDigit(rest[3]) || rest[3] == '_')
				return false;
			else
				return true;
		}
		return false;
	}

	public static void
		SplitMultipleDeclaration(string keyword, ref string line,
			out string newLine)
	{
		// newLine stays empty unless the declaration is split, so callers can test its length.
		newLine = "";
		// Declarations whose initializer is a From or Aggregate query are never split, since their
		// commas belong to the query.
		if (line.IndexOf('=') > -1)
			if (StringSearch.IndexOfWord(line, "=from", 0, false) > -1 ||
			    StringSearch.IndexOfWord(line, "=aggregate", 0, false) > -1)
				// Don't convert
				return;
			else if
				(StringSearch.IndexOfWord(line, "= from", 0, false) > -1 ||
				 StringSearch.IndexOfWord(line, "= aggregate", 0, false) > -1)
				// Don't convert
				return;

		// The split goes at the first comma outside parentheses, braces and literals.
		int Index = FindDeclarationSplitComma(line);

		if (Index > 0)
		{
			string type = "";
			string seek = keyword;
			int keyLoc = StringSearch.IndexOfOutsideLiterals(line, seek, 0, false, true);
			bool search = true;
			do
			{
				// Walks the words after the keyword. Modifiers such as Keywords.Shadows and
				// Keywords.ReadOnly are stepped over, and the first other word is taken as the
				// variable name. Everything before that name, trimmed, becomes the prefix repeated
				// on the new line, so "Private ReadOnly a, b" gives the prefix "Private ReadOnly".
				// With no word after the keyword, the keyword alone is used.
				int startIndex = keyLoc + seek.Length;
				seek = WordSearch.WordAt(line, startIndex);

				if (seek.Length == 0)
				{
					type = keyword;
					search = false;
				}
				else if (seek == Keywords.Shadows || seek == Keywords.ReadOnly || seek == Keywords.Const || seek == Keywords.Shared || seek == Keywords.WithEvents)
				{
					keyLoc = StringSearch.IndexOfOutsideLiterals(line, seek, startIndex, false, true);
				}
				else
				{
					keyLoc = StringSearch.IndexOfOutsideLiterals(line, seek, startIndex, false, true);
					type = line.Substring(0, keyLoc).Trim();
					search = false;
				}

				if (App.CancelConversion)
					return;
			} while (search);


			// The text after the comma becomes the new declaration, and the current line keeps the
			// part before it.
			string initialization = line.Substring(Index + 1).Trim();
			line = line.Substring(0, Index).TrimEnd(' ');
			// When the first part has no As clause, it borrows the type from the second part: "Dim
			// a, b As Integer" leaves "Dim a As Integer" here and puts "Dim b As Integer" in
			// newLine. Only the text up to the next comma in the rest is borrowed.
			if (StringSearch.IndexOfOutsideLiterals(line, " " + Keywords.As + " ", 0, false, true) == -1)
			{
				int typeIndex = StringSearch.IndexOfOutsideLiterals(initialization, " " + Keywords.As + " ", 0, false, true);
				if (typeIndex > -1)
				{
					string nextSection = StringSearch.SplitOutside(initialization.Substring(typeIndex), ',', false)[0];
					line = line + nextSection;
				}
			}
			// The new line takes the indentation held in StringSearch.CurrentIndentation rather
			// than this line's own leading whitespace, and it may still contain commas.
			newLine = StringSearch.CurrentIndentation + type + " " + initialization;
		}
	}


	/// <summary>
	/// Splits a multi-variable declaration led by either of the two keywords in Keywords.ReDimPreserve and Keywords.ReDim
	/// into two lines. The second line is inserted after index, and index is moved to it.
	/// </summary>
	public static void SplitReDimStatement(ref string line, System.Collections.Generic.List<string> lines, ref int index)
	{
		// Without a comma there is nothing to split.
		if (line.IndexOf(',') == -1)
			return;
		if (OrdinalSearch.IndexOf(line, Keywords.ReDim) > -1)
		{
			// The Keywords.ReDimPreserve form is tested first, and the new line repeats whichever
			// keyword matched. "ReDim a(2, 3), b(4)" keeps "ReDim a(2, 3)" here and inserts "ReDim
			// b(4)", because the comma inside a(2, 3) is skipped.
			if (StringSearch.IsMatchAt(line, 0, Keywords.ReDimPreserve, true, false, true))
			{
				int Index = FindDeclarationSplitComma(line);
				if (Index > 0)
				{
					string initialization = line.Substring(Index + 1).Trim();
					line = line.Substring(0, Index).TrimEnd(' ');
					string indent = StringSearch.CurrentIndentation;
					// index moves onto the inserted line, so the caller continues from it.
					index++;
					lines.Insert(index, indent + Keywords.ReDimPreserve + " " + initialization);
				}
			}
			else if (StringSearch.IsMatchAt(line, 0, Keywords.ReDim, true, false, true))
			{
				int Index = FindDeclarationSplitComma(line);
				if (Index > 0)
				{
					string initialization = line.Substring(Index + 1).Trim();
					line = line.Substring(0, Index).TrimEnd(' ');
					string indent = StringSearch.CurrentIndentation;
					index++;
					lines.Insert(index, indent + Keywords.ReDim + " " + initialization);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first comma that is neither inside round or curly brackets nor in a literal, or
	/// -1 if there is none. The search starts at index 1, so a comma at index 0 is never returned.
	/// In "Dim a(1, 2), b" the comma after 1 is skipped and the one after the closing parenthesis
	/// is returned.
	/// </summary>
	private static int FindDeclarationSplitComma(string line)
	{
		int Start = 0;
		while ((Start = line.IndexOf(',', Start + 1)) > 0)
		{
			if (!StringSearch.IsInside(line, Start, BracketKind.Round) && !StringSearch.IsInside(line, Start, BracketKind.Curly) && !StringSearch.IsInsideLiteral(line, Start))
				return Start;
		}
		return -1;
	}

	/// <summary>
	/// Runs the cleanup pass over the source and returns the normalized code.
	/// </summary>
	public static string CleanSource(string source, out int lineCount, bool forDocumentation, bool reserved, string fileName)
	{
		// Start tick for the elapsed time that is logged at the end when ProgressLog is enabled.
		int Time = System.Environment.TickCount;
		lineCount = 0;

		// Special characters are normalized before the text is split into lines.
		CharacterCleanup.NormalizeSpecialCharacters(ref source);

		// Lines is edited while the loop runs: helpers insert lines after the current index and
		// overwrite consumed lines with "ignore".
		var Lines = new System.Collections.Generic.List<string>(StringSearch.SplitLines(source));
		if (App.TargetIsCpp)
		{
			int Start = -1;
			while ((Start = OrdinalSearch.IndexOf(source, Keywords.Imports + " System.Collections", Start + 1)) > -1)
			{
				if (App.CancelConversion)
					return "";

				int end = Start + (Keywords.Imports + " System.Collections").Length;
				if (end < source.Length && StringSearch.NextNonSpaceChar(source, end) != '.')
					break;
			}
		}

		var result = new System.Text.StringBuilder();

		// InLineJoin and State carry a statement across loop passes. State holds the text so far,
		// and the next line is appended to it instead of being read on its own.
		bool InLineJoin = false;
		string State = "";

		// Blank lines and converted comment lines are subtracted from the count returned in
		// lineCount.
		int BlankLineCount = 0;
		int ConvertedCommentCount = 0;
		// Set while inside an enum block; those lines get a short conversion and skip the later
		// steps.
		bool inEnum = false;
		// Passed by reference to IsImplicitLineContinuation and kept across lines.
		bool isQueryContinuation = false;
		bool isAttributeContinuation = false;

		bool timingEnabled = ProgressLog.Enabled;
		string Log = "";
		// i starts at -1 and is incremented first in the try block, so every continue still
		// advances. Lines.Count is read on each pass, so lines inserted during the loop are
		// processed too.
		int i = -1;
		while (i < Lines.Count - 1)
		{
			if (App.CancelConversion)
				return "";

			// Notes are gathered per line and flushed into result just before that line's text.
			ConversionNotes.Reset();

			string strLine = "";
			try
			{
				i++;
				// Insertions made for this line go at insertIndex, which moves forward with each
				// one, so several new lines stay in order right after the current line.
				int insertIndex = i;
				// Trailing carriage returns and zero-width spaces are removed.
				Log = Lines[i].TrimEnd('\r', '\u200B');

				if (Log == "ignore")
					// Ignore because line was a partial translation of last
					continue;

				// A carriage return inside the entry splits it: for "a\rb", Log becomes "a" and
				// "b" is inserted as the next line.
				int sublineIndex = Log.IndexOf('\r');
				if (sublineIndex > -1)
				{
					insertIndex++;
					Lines.Insert(insertIndex, Log.Substring(sublineIndex + 1));
					Log = Log.Substring(0, sublineIndex);
				}

				// If this line throws, the catch block writes App.CurrentLine unchanged.
				App.CurrentLine = Log;


				if (timingEnabled)
					ProgressLog.LogLine(Log, "CleanupPass", fileName, false);

				// lineDone stops the later steps from touching the line. wasJoined means Log
				// begins with earlier text, so the start-of-line checks for tabs, comment markers,
				// REM and blank lines are skipped.
				bool lineDone = false;
				bool wasJoined = false;
				bool isXmlLiteral = false;

				if (!InLineJoin && Log.Length > 0)
				{
					// Imports of an xml namespace are commented out with a note.
					if (StringSearch.IsMatchAt(Log, 0, Keywords.Imports + " <", true, true, true) || StringSearch.IsMatchAt(Log, 0, Keywords.Imports + "<", true, true, true))
					{
						ConversionNotes.Add(ConversionMessageType.TargetLanguageDoesNotAllowImportingXMLNamespaces);
						Log = CommentHelper.CommentOut(Log);
						lineDone = true;
					}
					else if (StringSearch.IsMatchAt(Log, 0, Keywords.Imports + " ", true, false, false) && Log.IndexOf(',') > -1)
					{
						// An Imports line listing several namespaces is replaced by one Imports
						// line per namespace, inserted after it, and continue drops the original
						// without output. "Imports A, B" becomes "Imports A" and "Imports B",
						// which later pass through unchanged since they hold no comma.
						int keyLoc = StringSearch.IndexOfOutsideLiterals(Log, Keywords.Imports + " ", 0, false, false);
						string[] namespaces = StringSearch.SplitOutside(Log.Substring(keyLoc + (Keywords.Imports + " ").Length).Trim(), ',', false);
						if (namespaces.Length > 1)
						{
							string indent = StringSearch.LeadingWhitespace(Log);

							for (int j2 = 0; j2 < namespaces.Length; j2++)
							{
								insertIndex++;
								Lines.Insert(insertIndex, indent + Keywords.Imports + " " + namespaces[j2].Trim());
							}
							continue;
						}
					}
				}

				if (InLineJoin)
				{
					wasJoined = true;

					// Replace indent with new indent.
					StringSearch.CollapseSpaces(ref Log);

					// replace tabs with the new indent
					Log = StringSearch.ReplaceText(Log, "\t", StringSearch.IndentUnit, true, false, true);

					// The join relies on State ending in a space, so "x = a + _" followed by "b"
					// gives "x = a + b". A State ending in '.' or '(' is joined without any space.
					if (StringSearch.IsMatchEndingAt(State, -1, '.', true) || StringSearch.IsMatchEndingAt(State, -1, '(', true))
						// don't add a space after a line ending in a period or an open parenthesis
						Log = State.TrimEnd() + Log.Trim();
					else if
						(StringSearch.IsMatchAt(Log, 0, '.', true) &&
						!StringSearch.IsMatchEndingAt(State, -1, ',', true) && !StringSearch.IsMatchEndingAt(State, -1, '{', true))
					{
						string previousWord = WordSearch.DottedNameBefore(State.TrimEnd(), -1);
						if (previousWord.Length > 0 &&
						    NameLists.IsVBReservedWord(previousWord))
							Log = State + Log.Trim();
						// make sure we do not add space 
						else
							Log = State.TrimEnd() + Log.Trim();
					}
					else
						Log = State + Log.Trim();

					// Cleared so that the next line is read on its own unless this one continues
					// too.
					InLineJoin = false;
				}

				// Remove tabs
				if (!lineDone && !wasJoined && Log.Length > 0)
				{
					// In a comment line only the tabs in the leading indent are replaced, so tabs
					// inside the comment text stay. Any other line goes through ReplaceText for
					// every tab.
					if (StringSearch.IsMatchAt(Log, 0, CommentMarkers.SourceMarker, true, true, true))
					{
						if (OrdinalSearch.IndexOf(Log, "\t") > -1)
						{
							int indent = Log.Length - Log.TrimStart().Length;
							Log = Log.Substring(0, indent).Replace("\t", StringSearch.IndentUnit) + Log.Substring(indent);
						}
					}
					else
						Log = StringSearch.ReplaceText(Log, "\t", StringSearch.IndentUnit, true, false, true);
				}

				// if line is a comment, ok change comment symbol
				if (!lineDone && !wasJoined && StringSearch.IsMatchAt(Log, 0, CommentMarkers.SourceMarker, true, true, true))
				{
					// Both branches swap the source comment marker for CommentPrefix and count the
					// line as a converted comment. Lines starting with three markers, but not
					// four, skip the trailing-whitespace trim; in the other branch, a line that
					// trims to nothing is dropped.
					if (StringSearch.IsMatchAt(Log, 0, "'''", true, true, true) && !StringSearch.IsMatchAt(Log, 0, "''''", true, true, true))
					{
						ConvertedCommentCount++;
						Log = StringSearch.ReplaceText(Log, CommentMarkers.SourceMarker, CommentMarkers.CommentPrefix, false, false, true);
					}
					else
					{
						CharacterCleanup.TrimTrailingWhiteSpace(ref Log);
						if (Log.Trim().Length == 0)
							continue;
						ConvertedCommentCount++;
						Log = StringSearch.ReplaceText(Log, CommentMarkers.SourceMarker, CommentMarkers.CommentPrefix, false, false, true);
					}
					// lineDone keeps comment text away from all the code rewrites below.
					lineDone = true;
				}

				if (!lineDone && !wasJoined && IsRemComment(Log))
				{
					// change rem into a comment by getting rid of rem and adding the comment symbol
					int remLoc = StringSearch.IndexOfWord(Log, "rem", 0, false);
					// If IndexOfWord returns -1, the line is left to the code rewrites below.
					if (remLoc > -1)
					{
						Log = StringSearch.ReplaceRange(Log, remLoc, 3, CommentMarkers.CommentPrefix);
						if (remLoc + CommentMarkers.CommentPrefix.Length < Log.Length && char.IsWhiteSpace(Log[remLoc + CommentMarkers.CommentPrefix.Length]))
						{
							// replace whitespace with the space needed after the comment symbol
							Log = Log.Remove(remLoc + CommentMarkers.CommentPrefix.Length, 1);
						}

						ConvertedCommentCount++;
						lineDone = true;
					}
				}

				if (!lineDone)
				{
					// A joined line was already collapsed when it was joined.
					if (!wasJoined)
						StringSearch.CollapseSpaces(ref Log);

					if (Log.Length > 0)
					{
						// When ExpandReDim or ExpandErase reports continueProcess, the current
						// line is not appended and the loop moves to the next entry of Lines.
						StatementExpansion.ExpandReDim(Log, Lines, i, out bool continueProcess);
						if (continueProcess)
							continue;

						StatementExpansion.ExpandErase(Log, Lines, i, out continueProcess);
						if (continueProcess)
							continue;

						// For lines with an interpolated string, the trailing comment is split off
						// only after TidyInterpolatedStrings has run, further below; other lines
						// split it off now.
						bool hasInterpolatedString = StringSearch.IndexOfOutsideLiterals(Log, "$\"", 0, false, true) > -1;

						// SplitComment moves a trailing comment into strLine, which is appended
						// after the rewritten code at the end of this pass.
						if (!hasInterpolatedString)
							CommentMarkers.SplitComment(ref Log, out strLine);

						// When a string literal runs past the end of the line, this may append
						// following lines to Log and mark them "ignore".
						JoinMultilineStringLiterals(ref Log, Lines, i, out bool inMultiLineString, out bool notClosed);

						if (notClosed)
						{
							ConversionNotes.Add(ConversionMessageType.StringLiteralCloseNotFound);
							// Remove the tags because they are no longer needed.
							Log = Log.Replace(
								MultilineOpenTagMarker, "").Replace(
								MultilineCloseTagMarker, "").Replace(
								MultilineLineBreakMarker, "").Replace(
								MultilineDoubleQuoteMarker, "").Replace(
								MultilineLineJoinMarker, "\r\n");
							// The whole unclosed literal becomes a comment, and no further rewrite
							// applies.
							Log = CommentMarkers.CommentPrefix + Log;
							lineDone = true;
						}
						else if (hasInterpolatedString)
						{
							InterpolatedStringCleanup.TidyInterpolatedStrings(ref Log, Lines, i);
							CommentMarkers.SplitComment(ref Log, out strLine);
						}
					}
				}

				if (!lineDone)
				{
					// A line that is only "_" becomes empty and is later counted as blank. A '_'
					// without a space before it is not treated as a continuation here.
					if (StringSearch.IsMatchEndingAt(Log, -1, '_', true))
					{
						// line continuation
						if (Log.Trim() == "_")
							Log = "";
						else if (StringSearch.IsMatchEndingAt(Log, Log.Length - 1, " _", true, true, true))
						{
							// if the next line is a comment the continuation character is dropped
							if (i + 1 < Lines.Count && (StringSearch.IsMatchAt(Lines[i + 1], 0, CommentMarkers.SourceMarker, true, true, true) || IsRemComment(Lines[i + 1])))
								Log = Log.TrimEnd(' ', '_');
							else
							{
								// multi lined statements are joined. Line continuations are not used.
								InLineJoin = true;
								// TrimEnd(' ') and then TrimEnd('_') remove the '_' but keep the
								// space before it, so "x = a + _" stores "x = a + ". continue
								// writes nothing until the statement ends.
								State = Log.TrimEnd(' ').TrimEnd('_');
								continue;
							}
						}
					}
					else if (!StringSearch.IsMatchAt(Log, 0, '<', true))
					{
						// A '<' after the start of a line may open an xml literal; a line starting
						// with '<' is not checked here.
						int xmllit = StringSearch.IndexOfOutsideLiterals(Log, '<', 0);
						if (xmllit > 0)
						{
							if (StringSearch.IsMatchAt(Log, xmllit, "<![CDATA[", true, true, true))
							{
								// xmllitQEnd is the index of the last '[' of "<![CDATA[". In "x =
								// <![CDATA[abc]]>" it is 12, the close is at 16 and closeEnd is
								// 18. For a C# target, characters 4 through 18 become new
								// System.Xml.XmlDocument().CreateCDataSection("abc").
								int xmllitQEnd = xmllit + "<![CDATA[".Length - 1;
								int closeLoc = OrdinalSearch.IndexOf(Log, "]]>", xmllitQEnd);
								if (closeLoc > -1)
								{
									if (App.TargetIsCSharp)
									{
										int closeEnd = closeLoc + 2;
										string cdata = '"' + Log.Substring(xmllitQEnd + 1, closeLoc - xmllitQEnd - 1) + '"';
										Log = StringSearch.ReplaceRange(Log, xmllit, closeEnd - xmllit + 1, "new System.Xml.XmlDocument().CreateCDataSection(" + cdata + ")");
									}
								}
								else
								{
									// When the close is on a later line, every line up to and
									// including the one holding "]]>" is marked "ignore". Only the
									// text after "]]>" on that line is added to Log.
									for (int j = i + 1; j < Lines.Count; j++)
									{
										string line = Lines[j].TrimEnd();

										closeLoc = OrdinalSearch.IndexOf(line, "]]>", 0);
										if (closeLoc > -1)
										{
											int closeEnd = closeLoc + 2;

											// move any line stuff to this converted line
											if (closeEnd < line.Length - 1)
												Log += line.Substring(closeEnd + 1);

											Lines[j] = "ignore";
											break;
										}

										Lines[j] = "ignore";
									}
								}
							}
							else
							{
								// '<' counts as the start of an xml literal in three cases. It
								// follows '='; or it is an argument after '(' or ',' on a line
								// without the words function, sub, property, operator, delegate or
								// event; or it follows select or return. Otherwise it is read as
								// an operator.
								char previous = StringSearch.PreviousNonSpaceChar(Log, xmllit - 1);

								bool isBlock = StringSearch.IsInside(Log, xmllit, BracketKind.Round);
								bool isParen = previous != '=' && isBlock && (previous == '(' || previous == ',') && (StringSearch.IndexOfWord(Log, "function", 0, false) == -1 && StringSearch.IndexOfWord(Log, "sub", 0, false) == -1 && StringSearch.IndexOfWord(Log, "property", 0, false) == -1 && StringSearch.IndexOfWord(Log, "operator", 0, false) == -1 && StringSearch.IndexOfWord(Log, "delegate", 0, false) == -1) && StringSearch.IndexOfWord(Log, "event", 0, false) == -1;

								if (previous == '=' || isParen || StringSearch.IsMatchEndingAt(Log, xmllit - 1, "select", true, false, false) || StringSearch.IsMatchEndingAt(Log, xmllit - 1, "return", true, false, false))
								{
									// it is xml literal
									XmlLiteralState _state = XmlLiteralState.NoState;
									bool done = false;
									int xmlModifyIndex = 0;
									bool markculprit = false;
									string rootElement = "";

									isXmlLiteral = true;
									// Colons and dashes stay hidden for the whole join, including
									// each appended line, and the finally block restores them even
									// if the loop throws.
									ReplaceColonsAndDashes(ref Log);
									try
									{
										// The first pass examines Log as it is. Each later pass
										// appends Lines[ctr] and marks it "ignore", until done is
										// set or the lines run out.
										for (int ctr = i; ctr < Lines.Count; ctr++)
										{
											if (ctr > i)
											{
												bool endsWithUnderscore = StringSearch.IsMatchEndingAt(Log, -1, '_', true);
												if (endsWithUnderscore)
													Log = Log.TrimEnd('_', ' ');

												bool notLineJoin = false;
												// A line not starting with '<' is attached after a
												// space. A line starting with '<' gets a space only
												// when Log ended with '_' or an operator.
												if (!StringSearch.IsMatchAt(Lines[ctr], 0, '<', true))
												{
													// attach next line to Log with a space
													Log += " ";
													notLineJoin = true;
												}

												bool queryContinuation = false;
												bool attributeContinuation = false;
												bool isOperator;
												if (endsWithUnderscore)
													isOperator = false;
												else if (StringSearch.EndsWith(Log, '>'))
													isOperator = false;
												else
													isOperator = IsImplicitLineContinuation(Log, Lines, ctr, ref queryContinuation, ref attributeContinuation);

												if (!notLineJoin && (endsWithUnderscore || isOperator))
													Log += " ";

												// attach current line to Log
												Log += Lines[ctr].Trim();
												// The appended text arrives with its own colons and
												// dashes, so they are hidden again.
												ReplaceColonsAndDashes(ref Log);

												// ignore joined line
												Lines[ctr] = "ignore";
											}

											// On the first pass xmlModifyIndex is 0, and the '<'
											// found earlier is kept. After a version or comment
											// tag closes, the search restarts from that tag's end.
											if (xmlModifyIndex < Log.Length)
											{
												if (xmllit == -1 || xmlModifyIndex > 0)
													xmllit = StringSearch.IndexOfOutsideLiterals(Log, '<', xmlModifyIndex);
											}

											if (_state == XmlLiteralState.NoState)
											{
												// The character after '<' picks the state: '?' means
												// a version declaration, "!--" a comment, and
												// anything else an element hierarchy. A '<' at the
												// very end leaves NoState, and the next pass appends
												// another line.
												if (xmllit < Log.Length - 1)
												{
													if (Log[xmllit + 1] == '?')
														// we have xml info
														_state = XmlLiteralState.VersionState;
													else if (StringSearch.IsMatchAt(Log, xmllit + 1, "!--", true, true, true))
														// xml comment
														_state = XmlLiteralState.CommentState;
													else
														// xml statement
														_state = XmlLiteralState.HierarchyState;
												}
												else
													// keep searching for state change
													_state = XmlLiteralState.NoState;

												if (_state == XmlLiteralState.HierarchyState)
												{
													// exceptions for embedded code
													if (StringSearch.IsMatchAt(Log, xmllit, "<<%=", true, true, true) || StringSearch.IsMatchAt(Log, xmllit, "<<%:", true, true, true))
														markculprit = true;
													else
													{
														// The root element name is read after '<'. If "/>"
														// follows it directly, as in "x = <a/>", the literal
														// is complete.
														rootElement = WordSearch.DottedNameAt(Log, xmllit + 1);
														int rootElementEndingIndex = OrdinalSearch.IndexOf(Log, rootElement, xmllit + 1) + rootElement.Length;
														if (StringSearch.IsMatchAt(Log, rootElementEndingIndex, "/>", true, true, true))
															done = true;
													}
												}
											}

											// a version declaration or comment finishes with its closing tag
											if (_state == XmlLiteralState.VersionState || _state == XmlLiteralState.CommentState)
											{
												string xmllitTag;
												if (_state == XmlLiteralState.VersionState)
													xmllitTag = "?>";
												else
													xmllitTag = "-->";

												// The closing tag is "?>" or "-->". The dashes of
												// "-->" survive the hiding because
												// ReplaceColonsAndDashes puts them back.
												int tagEndingIndex = StringSearch.IndexOfOutsideLiterals(Log, xmllitTag, xmllit, false, true);
												if (tagEndingIndex > -1)
												{
													xmlModifyIndex = tagEndingIndex;
													_state = XmlLiteralState.NoState;
													// If more text follows the tag, a following '<'
													// continues the literal with the next element, and
													// anything else ends it. When the tag ends Log, the
													// literal goes on only if the next non-blank line
													// starts with '<'.
													if (tagEndingIndex + xmllitTag.Length < Log.Length)
													{
														if (StringSearch.NextNonSpaceChar(Log, tagEndingIndex + xmllitTag.Length) == '<')
															xmllit = StringSearch.IndexOfOutsideLiterals(Log, '<', tagEndingIndex);
														else
															done = true;
													}
													else
													{
														// Must be a partial xml literal
														int nextLineIndex = LineHelpers.NextNonBlankLineIndex(Lines, ctr + 1);
														if (nextLineIndex > -1)
														{
															if (!StringSearch.IsMatchAt(Lines[nextLineIndex], 0, '<', true))
																done = true;
														}
														else
															done = true;
													}
												}
											}

											// rules for hierarchy only
											if (_state == XmlLiteralState.HierarchyState)
											{
												if (markculprit)
												{
													// With an embedded expression at the root, the
													// literal ends at a "/>" that ends Log, unless the
													// next non-blank line starts with '<'.
													if (StringSearch.EndsWith(Log, "/>"))
													{
														// if the xml literal is part of an expression, then
														// it doesn't finish on this line.
														int nextLineIndex = LineHelpers.NextNonBlankLineIndex(Lines, ctr + 1);
														if (nextLineIndex <= -1 || !StringSearch.IsMatchAt(Lines[nextLineIndex], 0, '<', true))
															done = true;
													}
												}
												else
												{
													// a hierarchy finishes on the closing tag of its root element
													int rootElementClosingCount = StringSearch.Count(Log, "</" + rootElement + ">");
													int rootElementMismatchOpeningCount = 0;
													if (rootElementClosingCount > 0)
													{
														rootElementMismatchOpeningCount = StringSearch.Count(Log, "<" + rootElement + ">");
														rootElementMismatchOpeningCount -= StringSearch.Count(Log, ".<" + rootElement + ">");
													}
													int rootElementOpeningCount = StringSearch.Count(Log, "<" + rootElement + " ");
													rootElementOpeningCount -= StringSearch.Count(Log, ".<" + rootElement + " ");

													int endTag = StringSearch.IndexOfOutsideLiterals(Log, "/>", xmllit + 1, false, true);
													// The literal is done in three cases. A single
													// attributed root closes itself with a "/>" whose
													// matching '<' is the root's. Or one attributed
													// opening meets one closing and no bare opening. Or
													// openings of both kinds equal the closings, as in
													// "<a><a></a></a>", which has two bare openings and
													// two closings.
													if (rootElementOpeningCount == 1 && rootElementClosingCount == 0 && endTag > -1 && xmllit == StringSearch.MatchingBracket(Log, endTag + 1))
														done = true;
													// first element is open bracket and next element is closing root
													else if (rootElementOpeningCount == 1 && rootElementClosingCount == 1 && rootElementMismatchOpeningCount == 0)
														done = true;
													// equal number
													else if (rootElementClosingCount > 0 && (rootElementMismatchOpeningCount + rootElementOpeningCount) == rootElementClosingCount)
														done = true;
												}
											}

											// Abort line joining.
											if (done)
												break;
										}
									}
									finally
									{
										RestoreColonsAndDashes(ref Log);
									}

									// The whole joined literal is commented out with "//" and a
									// note. lineDone stays false, so later rewrites still run on
									// the commented text, while isXmlLiteral makes the If and
									// colon splitting below skip it.
									ConversionNotes.Add(ConversionMessageType.NoEquivalentToXMLLiterals);
									Log = "//" + Log;
								}
							}
						}
					}
				}

				if (!lineDone && !wasJoined)
				{
					// Blank lines are counted and still written. Joined text is never treated as
					// blank.
					if (Log.Trim().Length == 0)
					{
						BlankLineCount++;
						lineDone = true;
					}
					else if (Log.Trim().Trim('\0').Length == 0)
					{
						// deal with blank line with null characters
						Log = "";
						BlankLineCount++;
						lineDone = true;
					}
				}

				if (!lineDone)
				{
					// Xml axis properties are rewritten before the continuation test looks at the
					// line's last character.
					ConvertXmlAxisProperties(ref Log);

					// An implicit continuation stores Log plus a space in State and writes nothing
					// for now; the next line is joined to it.
					if (IsImplicitLineContinuation(Log, Lines, i, ref isQueryContinuation, ref isAttributeContinuation))
					{
						InLineJoin = true;
						State = Log + " ";
						continue;
					}

					App.CurrentLine = Log;

					CharacterCleanup.TrimTrailingWhiteSpace(ref Log);

					if (Log.Trim().Length == 0)
						// In case the line was ' followed by blanks
						continue;

					FixKeywordCasing(ref Log);
					StringSearch.NormalizeIndentation(ref Log);

					// When building documentation, comment lines get no further rewriting.
					if (forDocumentation && LineHelpers.IsCommentLine(ref Log))
						lineDone = true;
				}

				if (!lineDone)
				{
					// Later checks for "Assembly:", in the colon splitting and the continuation
					// test, expect no space before the colon.
					Log = StringSearch.ReplaceAll(Log, "Assembly :", "Assembly:", false, false);

					if (Log.IndexOf('=') > -1)
					{
						// Puts spaces around '=' before True. The second call restores named
						// arguments: "f(a:=True)" becomes "f(a: = True)" after the first call and
						// "f(a:=True)" after the second. The third call removes the double space
						// that "x =True" gets from the first call.
						if (OrdinalSearch.IndexOf(Log, "True") > -1)
						{
							Log = StringSearch.ReplaceText(Log, "=True", " = True", true, true, true);
							Log = StringSearch.ReplaceText(Log, ": = True", ":=True", true, true, true);
							Log = StringSearch.ReplaceText(Log, "  = True", " = True", true, true, true);
							Log = StringSearch.ReplaceText(Log, " =True", " = True", true, true, true);
						}
						if (OrdinalSearch.IndexOf(Log, "False") > -1)
						{
							Log = StringSearch.ReplaceText(Log, "=False", " = False", true, true, true);
							Log = StringSearch.ReplaceText(Log, ": = False", ":=False", true, true, true);
							Log = StringSearch.ReplaceText(Log, "  = False", " = False", true, true, true);
							Log = StringSearch.ReplaceText(Log, " =False", " = False", true, true, true);
						}
						if (OrdinalSearch.IndexOf(Log, "Nothing") > -1)
						{
							Log = StringSearch.ReplaceText(Log, "=Nothing", " = Nothing", true, true, true);
							Log = StringSearch.ReplaceText(Log, ": = Nothing", ":=Nothing", true, true, true);
							Log = StringSearch.ReplaceText(Log, "  = Nothing", " = Nothing", true, true, true);
							Log = StringSearch.ReplaceText(Log, " =Nothing", " = Nothing", true, true, true);
						}
						// Only Count and Length compared with 0 are spaced, and only after quick
						// searches for '0' and for the name.
						if (Log.IndexOf('0') > -1)
						{
							if (StringSearch.IndexOfIgnoreCase(Log, "Count") > -1)
							{
								Log = StringSearch.ReplaceText(Log, "Count=0", "Count = 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Count =0", "Count = 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Count= 0", "Count = 0", true, true, false);
							}
							if (StringSearch.IndexOfIgnoreCase(Log, "Length") > -1)
							{
								Log = StringSearch.ReplaceText(Log, "Length=0", "Length = 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Length =0", "Length = 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Length= 0", "Length = 0", true, true, false);
							}
						}
					}

					// same for >
					if (Log.IndexOf('>') > -1)
					{
						if (OrdinalSearch.IndexOf(Log, "True") > -1)
						{
							// The same three-step spacing applies to "<>" before True, False and
							// Nothing. For Count and Length, '>' is spaced as well.
							Log = StringSearch.ReplaceText(Log, "<>True", " <> True", true, true, true);
							Log = StringSearch.ReplaceText(Log, "  <> True", " <> True", true, true, true);
							Log = StringSearch.ReplaceText(Log, " <>True", " <> True", true, true, true);
						}
						if (OrdinalSearch.IndexOf(Log, "False") > -1)
						{
							Log = StringSearch.ReplaceText(Log, "<>False", " <> False", true, true, true);
							Log = StringSearch.ReplaceText(Log, "  <> False", " <> False", true, true, true);
							Log = StringSearch.ReplaceText(Log, " <>False", " <> False", true, true, true);
						}
						if (OrdinalSearch.IndexOf(Log, "Nothing") > -1)
						{
							Log = StringSearch.ReplaceText(Log, "<>Nothing", " <> Nothing", true, true, true);
							Log = StringSearch.ReplaceText(Log, "  <> Nothing", " <> Nothing", true, true, true);
							Log = StringSearch.ReplaceText(Log, " <>Nothing", " <> Nothing", true, true, true);
						}
						if (Log.IndexOf('0') > -1)
						{
							if (StringSearch.IndexOfIgnoreCase(Log, "Count") > -1)
							{
								Log = StringSearch.ReplaceText(Log, "Count<>0", "Count <> 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Count <>0", "Count <> 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Count<> 0", "Count <> 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Count>0", "Count > 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Count >0", "Count > 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Count> 0", "Count > 0", true, true, false);
							}
							if (StringSearch.IndexOfIgnoreCase(Log, "Length") > -1)
							{
								Log = StringSearch.ReplaceText(Log, "Length<>0", "Length <> 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Length <>0", "Length <> 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Length<> 0", "Length <> 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Length>0", "Length > 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Length >0", "Length > 0", true, true, false);
								Log = StringSearch.ReplaceText(Log, "Length> 0", "Length > 0", true, true, false);
							}
						}
					}

					LineHelpers.NormalizeSpaces(ref Log);

					// Remove Dim when it accompanies another modifier
					if (OrdinalSearch.IndexOf(Log, Keywords.Dim) > -1)
					{
						// The Keywords.Dim keyword is dropped when another modifier stands next to
						// it in either order. A Keywords.Private and Keywords.Dim pair leaves only
						// Keywords.Private, and likewise for the other modifiers.
						Log = StringSearch.ReplaceAll(Log, Keywords.Private + " " + Keywords.Dim, Keywords.Private, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Dim + " " + Keywords.Private, Keywords.Private, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Public + " " + Keywords.Dim, Keywords.Public, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Dim + " " + Keywords.Public, Keywords.Public, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Friend + " " + Keywords.Dim, Keywords.Friend, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Dim + " " + Keywords.Friend, Keywords.Friend, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Protected + " " + Keywords.Dim, Keywords.Protected, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Dim + " " + Keywords.Protected, Keywords.Protected, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Shared + " " + Keywords.Dim, Keywords.Shared, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Dim + " " + Keywords.Shared, Keywords.Shared, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.WithEvents + " " + Keywords.Dim, Keywords.WithEvents, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Dim + " " + Keywords.WithEvents, Keywords.WithEvents, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.ReadOnly + " " + Keywords.Dim, Keywords.ReadOnly, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Dim + " " + Keywords.ReadOnly, Keywords.ReadOnly, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Shadows + " " + Keywords.Dim, Keywords.Shadows, false, true);
						Log = StringSearch.ReplaceAll(Log, Keywords.Dim + " " + Keywords.Shadows, Keywords.Shadows, false, true);
					}

					// Track whether we are inside an enum block
					if (!inEnum && DeclarationLines.IsEnumDeclaration(Log))
					{
						// An enum counts only when nothing, or a plain access modifier or modifier
						// pair, stands before Keywords.Enum. inEnum is cleared by a line equal to
						// Keywords.EndEnum.
						int index = StringSearch.IndexOfWord(Log, Keywords.Enum, 0, true);
						string beginning = Log.Substring(0, index).Trim();

						if (beginning.Length == 0 || beginning == Keywords.Public || beginning == Keywords.Private || beginning == Keywords.Friend || beginning == Keywords.Protected || beginning == Keywords.Private + " " + Keywords.Protected || beginning == Keywords.Protected + " " + Keywords.Friend)
							inEnum = true;
					}
					else if (inEnum && Log.Trim() == Keywords.EndEnum)
					{
						inEnum = false;
					}

					if (Log.IndexOf('(') > -1)
						Log = StringSearch.ReplaceText(Log, "( Of", "(Of", true, false, true);

					// preprocessor directives
					if (StringSearch.IsMatchAt(Log, 0, '#', true))
					{
						HelperClassesVBToPython.PreProcessPreprocessorDirectives(ref Log);
						if (Log.Length == 0)
							continue;
						if (StringSearch.IsMatchAt(Log, 0, CommentMarkers.CommentPrefix, true, true, true) || (App.TargetIsCSharp || App.TargetIsCpp) && (StringSearch.IsMatchAt(Log, 0, "#pragma warning", true, true, true) || StringSearch.IsMatchAt(Log, 0, "#pragma warning", true, true, true)))
							lineDone = true;
						else if (App.TargetIsCSharp)
						{
							if (StringSearch.IsMatchAt(Log, 0, "#region", true, true, true) || StringSearch.IsMatchAt(Log, 0, "#endregion", true, true, true))
								lineDone = true;
						}
						else if (App.TargetIsCpp)
						{
							if (StringSearch.IsMatchAt(Log, 0, "#pragma region", true, true, true) || StringSearch.IsMatchAt(Log, 0, "#pragma endregion", true, true, true))
								lineDone = true;
						}
					}
				}

				if (!lineDone)
				{
					// Single-line If and lambda bodies are moved onto inserted lines first, so the
					// colon split below works on what remains of this line.
					if (!isXmlLiteral)
						SplitSingleLineIf(ref Log, ref insertIndex, Lines);

					// statements separated by a colon are moved to their own line
					int colonIndex = StringSearch.IndexOfOutsideLiterals(Log, ':', 0);
					// Colons inside angle brackets, as in attributes, or inside an xml literal are
					// not statement separators.
					if (colonIndex > 0 && !isXmlLiteral && !StringSearch.IsInside(Log, colonIndex, BracketKind.Angle))
					{
						// A trailing colon is dropped unless the text before it is a plain
						// non-reserved identifier or a number, since those are labels. "Else:"
						// becomes "Else", while "Retry:" and "10:" keep their colon.
						if (colonIndex == Log.Length - 1)
						{
							string strToCheck = Log.Substring(0, colonIndex).Trim();

							if ((!WordSearch.IsIdentifier(strToCheck) || NameLists.IsVBReservedWord(strToCheck)) && !Numbers.IsNumeric(strToCheck))
							    Log = Log.TrimEnd(':').TrimEnd();
						}
						else if (StringSearch.IndexOfOutsideLiterals(Log, "Assembly:", 0, false, false) == -1 && StringSearch.NextNonSpaceChar(Log, colonIndex + 1) != '=' && !DeclarationLines.IsColonInDateLiteral(Log, colonIndex))
						{
							bool skipColonHandling = false;
							string nextStatement = Log.Substring(colonIndex + 1).Trim();
							string before = Log.Substring(0, colonIndex).TrimEnd();
							if (StringSearch.IsMatchAt(Log, 0, Keywords.Dim, true, false, true) && before.IndexOf('=') == -1)
							{
								int declarationIndex = StringSearch.IndexOfWord(Log, Keywords.Dim, 0, true);
								string varName = WordSearch.WordAt(Log, declarationIndex + Keywords.Dim.Length);
								// Trace for "Dim x: x = 5": varName is "x". The x after the colon
								// is removed, then the colon, giving "Dim x  = 5", and
								// CollapseSpaces gives "Dim x = 5". The colon search then runs
								// again on the rewritten line.
								if (StringSearch.StartsWith(StringSearch.RemoveWhitespace(nextStatement), varName + "="))
								{
									// rewrite 'Dim x: x = 5' as 'Dim x = 5'
									int varNameIndex = OrdinalSearch.IndexOf(Log, varName, colonIndex);
									Log = Log.Remove(varNameIndex, varName.Length);
									Log = Log.Remove(colonIndex, 1);
									StringSearch.CollapseSpaces(ref Log);

									colonIndex = StringSearch.IndexOfOutsideLiterals(Log, ':', 0);
									if (colonIndex > -1 && StringSearch.NextNonSpaceChar(Log, colonIndex + 1) != '=' && !DeclarationLines.IsColonInDateLiteral(Log, colonIndex))
										nextStatement = Log.Substring(colonIndex + 1).Trim();
									else
										skipColonHandling = true;
								}
							}
							if (!skipColonHandling)
							{
								// A label keeps its colon on this line; otherwise the colon is
								// dropped. The text after the colon is inserted as the next line
								// with the same indentation, so "a = 1: b = 2" leaves "a = 1" and
								// inserts "b = 2", which gets its own pass. A Keywords.EndIf
								// statement is moved back one indent unit.
								if (WordSearch.IsIdentifier(before.Trim()) && !NameLists.IsVBReservedWord(before.Trim()))
									// keep the label
									Log = Log.Substring(0, colonIndex + 1);
								else
									Log = Log.Substring(0, colonIndex).TrimEnd(' ');

								string newLog = StringSearch.LeadingWhitespace(Log) + nextStatement;
								if (nextStatement == Keywords.EndIf && StringSearch.StartsWith(newLog, StringSearch.IndentUnit))
									newLog = newLog.Substring(StringSearch.IndentUnit.Length);
								insertIndex++;
								Lines.Insert(insertIndex, newLog);
							}
						}
					}

					// Access modifiers move to the front before keywords are escaped.
					MoveModifiersToFront(ref Log);
					EscapeKeywords(ref Log);

					// hexadecimal and binary literals
					if (Log.IndexOf('&') > -1)
					{
						if (StringSearch.IndexOfIgnoreCase(Log, "&H") > -1)
						{
							Log = StringSearch.ReplaceText(Log, "&H", "0x", true, true, false);
							int hexStart = -1;
							while ((hexStart = StringSearch.IndexOfOutsideLiterals(Log, "0x", hexStart + 1, true, true)) > -1)
							{
								if (App.CancelConversion)
									return "";
								int hexLength = Numbers.HexLiteralLength(Log.Substring(hexStart));
								if (Log.Length > hexStart + hexLength)
								{
									int suffixIndex = hexStart + hexLength;
									string suffix = Log[suffixIndex].ToString().ToUpper();
									if (suffix == "I" || suffix == "S")
										Log = Log.Remove(suffixIndex, 1);
								}
							}
						}

						Numbers.ConvertOctalLiterals(ref Log);

						if (StringSearch.IndexOfIgnoreCase(Log, "&B") > -1)
						{
							// Binary literals that have 0 or 1 after &B become 0b literals.
							Log = StringSearch.ReplaceText(Log, "&B0", "0b0", true, true, false);
							Log = StringSearch.ReplaceText(Log, "&B1", "0b1", true, true, false);
						}

						int ampIndex = -1;
						// Any '&' still directly followed by an identifier or a digit gets a space
						// after it, so "a&b" reads "a& b" and is taken as an operator. For C#, an
						// '&' followed by 'O' or 'o' is left as it is.
						while ((ampIndex = StringSearch.IndexOfOutsideLiterals(Log, '&', ampIndex + 1)) > -1)
						{
							if (App.CancelConversion)
								return "";
							if (ampIndex < Log.Length - 1 && (StringSearch.IsIdentifierStartChar(Log[ampIndex + 1]) || char.IsDigit(Log[ampIndex + 1])))
							{
								if (App.TargetIsCSharp)
								{
									if (Log[ampIndex + 1] != 'O' && Log[ampIndex + 1] != 'o')
										Log = Log.Insert(ampIndex + 1, " ");
								}
								else
									Log = Log.Insert(ampIndex + 1, " ");
							}
						}
					}

					if (Log.IndexOf('.') > -1 && StringSearch.IndexOfIgnoreCase(Log, "Global") > -1)
					{
						// References through "Global." get a scope prefix, except for the two root
						// namespaces that the next calls restore. "Namespace Global." is renamed
						// before and restored after, so the prefix never lands in a namespace
						// declaration.
						Log = StringSearch.ReplaceAll(Log, "Global .", "Global.", true, false);
						Log = StringSearch.ReplaceAll(Log, "Namespace Global.", "Namespace xGlobal.", false, false);
						Log = StringSearch.ReplaceAll(Log, "Global.", "QuorvexGlobalScope.", true, true);
						Log = StringSearch.ReplaceAll(Log, "QuorvexGlobalScope.System", "System", true, true);
						Log = StringSearch.ReplaceAll(Log, "QuorvexGlobalScope.Microsoft", "Microsoft", true, true);
						Log = StringSearch.ReplaceAll(Log, "Namespace xGlobal.", "Namespace Global.", false, false);
					}

					ConvertDateLiteralsAndTypeSuffixes(ref Log);

					if (Log.IndexOf('^') > -1)
					{
						if (StringSearch.IndexOfOutsideLiterals(Log, "Operator ^", 0, false, true) == -1 && StringSearch.IndexOfOutsideLiterals(Log, "Operator^", 0, false, true) == -1)
						{
							// "x ^= y" is expanded before ConvertExponentiation. For "x ^= 2" the
							// expression before the operator is "x", giving "x  = x ^  2", and
							// after collapsing, "x = x ^ 2". Operator declarations for '^' are
							// left alone.
							int Index = StringSearch.IndexOfOutsideLiterals(Log, "^=", 0, false, true);
							if (Index > -1)
							{
								string ending = StringSearch.ExpressionBefore(Log, Index, OperatorLevel.None).Trim();
								Log = StringSearch.ReplaceRange(Log, Index, 2, " = " + ending + " ^ ");
								StringSearch.CollapseSpaces(ref Log);
							}
							ConvertExponentiation(ref Log);
						}
					}

					if (inEnum)
					{
						// Enum member lines get their CType calls shortened and, for Java,
						// conversion calls turned into casts; attribute lines also get keyword
						// replacement. lineDone then skips every later rewrite.
						ConvertCTypeCalls(ref Log);
						if (App.TargetIsJava && Log.IndexOf('(') > -1)
						{
							ConversionFunctionCalls.ReplaceCallsByCast(ref Log, "CShort", "short", true);
							ConversionFunctionCalls.ReplaceCallsByCast(ref Log, "CInt", "int", true);
							ConversionFunctionCalls.ReplaceCallsByCast(ref Log, "CLng", "long", true);
							ConversionFunctionCalls.ReplaceCallsByCast(ref Log, "CByte", "byte", true);
							ConversionFunctionCalls.ReplaceCallsByCast(ref Log, "CSByte", "sbyte", true);
							ConversionFunctionCalls.ReplaceCallsByCast(ref Log, "CUShort", "ushort", true);
							ConversionFunctionCalls.ReplaceCallsByCast(ref Log, "CUInt", "uint", true);
							ConversionFunctionCalls.ReplaceCallsByCast(ref Log, "CULng", "ulong", true);
						}

						if (StringSearch.IsMatchAt(Log, 0, '<', true))
						{
							HelperClassesVBToPython.ReplaceKeywords(ref Log);
							DelegateCreation.RemoveDelegateWrapping(ref Log);
						}
						lineDone = true;
					}
				}

				if (!lineDone)
				{
					if (Log.IndexOf('(') > -1 && OrdinalSearch.IndexOf(Log, "True") > -1)
					{
						// A conversion of True to a signed or floating type becomes -1, and to an
						// unsigned type that type's MaxValue. Conversions of False become 0.
						Log = StringSearch.ReplaceAll(Log, "CShort(True)", "-1", true, true);
						Log = StringSearch.ReplaceAll(Log, "CInt(True)", "-1", true, true);
						Log = StringSearch.ReplaceAll(Log, "CLng(True)", "-1", true, true);
						Log = StringSearch.ReplaceAll(Log, "CSByte(True)", "-1", true, true);
						Log = StringSearch.ReplaceAll(Log, "CDec(True)", "-1", true, true);
						Log = StringSearch.ReplaceAll(Log, "CDbl(True)", "-1", true, true);
						Log = StringSearch.ReplaceAll(Log, "CSng(True)", "-1", true, true);

						Log = StringSearch.ReplaceAll(Log, "CUShort(True)", "UShort.MaxValue", true, true);
						Log = StringSearch.ReplaceAll(Log, "CUInt(True)", "UInteger.MaxValue", true, true);
						Log = StringSearch.ReplaceAll(Log, "CULng(True)", "ULong.MaxValue", true, true);
						Log = StringSearch.ReplaceAll(Log, "CByte(True)", "Byte.MaxValue", true, true);
					}
					if (Log.IndexOf('(') > -1 && OrdinalSearch.IndexOf(Log, "False") > -1)
					{
						Log = StringSearch.ReplaceAll(Log, "CShort(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CUShort(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CInt(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CUInt(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CLng(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CULng(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CSByte(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CByte(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CDec(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CDbl(False)", "0", true, true);
						Log = StringSearch.ReplaceAll(Log, "CSng(False)", "0", true, true);
					}

					if (OrdinalSearch.IndexOf(Log, Keywords.CType) > -1)
					{
						int castIndex = -1;
						// The same rule applies to CType calls, decided by BuiltInTypeTables for
						// the second argument. When it reports the type as unsigned, "CType(True,
						// UInteger)" becomes "UInteger.MaxValue"; an integral target with False
						// gives "0". Calls with any other argument count are left.
						while ((castIndex = StringSearch.IndexOfWord(Log, Keywords.CType + "(", castIndex + 1, true)) > -1)
						{
							int openPar = Log.IndexOf('(', castIndex);
							int closePar = StringSearch.MatchingBracket(Log, openPar);
							if (closePar > -1)
							{
								string[] args = StringSearch.SplitOutside(StringSearch.BracketContents(Log, openPar, closePar), ',', false);
								if (args.Length == 2)
								{
									string booleanValue = args[0].Trim();
									string targetType = args[1].Trim();
									if (StringSearch.CompareIgnoreCase(booleanValue, "True"))
									{
										BuiltInType numericType = BuiltInTypeTables.BuiltInTypeOf(targetType);
										if (BuiltInTypeTables.IsUnsignedType(numericType))
											Log = StringSearch.ReplaceRange(Log, castIndex, closePar + 1 - castIndex, targetType + ".MaxValue");
										else if (BuiltInTypeTables.IsIntegralType(numericType))
											Log = StringSearch.ReplaceRange(Log, castIndex, closePar + 1 - castIndex, "-1");
									}
									else if (StringSearch.CompareIgnoreCase(booleanValue, "False") && BuiltInTypeTables.IsIntegralType(targetType))
										Log = StringSearch.ReplaceRange(Log, castIndex, closePar + 1 - castIndex, "0");
								}
							}
						}
					}

					// VB6-only statements get a note, but the line itself is still converted.
					if (IsVb6Statement(Log))
					{
						// don't allow statements which are incompatible with VB.NET
						ConversionNotes.Add(ConversionMessageType.AppConvertsFromVBDotNetNotVB6);
					}

					TransFunctions.RemoveLetAndSet(ref Log);

					if (Log.IndexOf('(') > -1)
					{
						// In Font constructor calls, a '!' suffix before ',' or ')' becomes 'F',
						// so "10!)" becomes "10F)".
						if (OrdinalSearch.IndexOf(Log, "System.Drawing.Font(") > -1 || StringSearch.IndexOfOutsideLiterals(Log, "new Font(", 0, false, false) > -1)
						{
							Log = Log.Replace("!,", "F,");
							Log = Log.Replace("!)", "F)");
						}

						Log = StringSearch.ReplaceAll(Log, "Nullable(Of ", "System.Nullable(Of ", true, false);
					}

					if (Log.IndexOf('.') > -1 && StringSearch.IndexOfWord(Log, "MyClass.", 0, true) > -1)
						ConversionNotes.Add(ConversionMessageType.MyClassKeyword);

					TransFunctions.ConvertWend(ref Log);

					// Keywords.Overloads is removed along with the space after it.
					Log = StringSearch.ReplaceAll(Log, Keywords.Overloads + " ", "", false, true);
					HelperClassesVBToPython.ReplaceKeywords(ref Log);
					DelegateCreation.RemoveDelegateWrapping(ref Log);

					ConversionFunctionCalls.ReplaceCallsByArgument(ref Log, "CObj", 1, true);

					if (Log.IndexOf('=') > -1)
					{
						Log = StringSearch.ReplaceText(Log, " =new ", " = new ", true, false, true);
						Log = StringSearch.ReplaceText(Log, "=new ", " = new ", true, false, true);
					}

					// Bang access such as "rs!Name" becomes an indexer with a string key, and then
					// '?' type markers become System.Nullable.
					ConvertDictionaryAccess(ref Log);
					ConvertNullableTypes(ref Log);

					// When the null-conditional rewrite has inserted an If block in place of this
					// statement, nothing is written for the current line.
					ConvertNullConditional(ref Log, Lines, ref insertIndex, out bool wasSplit);
					if (wasSplit)
						continue;

					DoubleBackslashesInStrings(ref Log);

					if (StringSearch.IsMatchEndingAt(Log, Log.Length - 1, "Class MyApplication", true, true, true))
					{
						// A MyApplication class that holds nothing but blank lines before its
						// Keywords.EndClass line is commented out together with that closing line.
						int j = LineHelpers.NextNonBlankLineIndex(Lines, i + 1);
						if (j > -1 && Lines[j].Trim() == Keywords.EndClass)
						{
							Log = CommentHelper.CommentOut(Log);
							Lines[j] = CommentMarkers.SourceMarker + TextOperations.Trim(Lines[j].TrimEnd('\r'));
							lineDone = true;
						}
					}
				}

				if (!lineDone)
				{
					// Spacing and operator order are normalized: "=<" becomes "<=" and "=>"
					// becomes ">=". "<=%" goes back to "=<%" so that an '=' before an embedded
					// "<%" expression is kept.
					Log = StringSearch.ReplaceText(Log, "{ }", "{}", true, false, true);
					Log = StringSearch.ReplaceText(Log, "< >", "<>", true, false, true);

					if (Log.IndexOf('=') > -1)
					{
						Log = StringSearch.ReplaceText(Log, "=<", "<=", true, false, true);
						Log = StringSearch.ReplaceText(Log, "<=%", "=<%", true, false, true);
						Log = StringSearch.ReplaceText(Log, "=>", ">=", true, false, true);
						Log = StringSearch.ReplaceText(Log, "< =", "<=", true, false, true);
						Log = StringSearch.ReplaceText(Log, "> =", ">=", true, false, true);
						Log = StringSearch.ReplaceText(Log, ": =", ":=", true, false, true);
					}

					Log = StringSearch.ReplaceText(Log, ") (", ")(", true, false, true);
					Log = StringSearch.ReplaceText(Log, "( ", "(", true, false, true);
					Log = StringSearch.ReplaceText(Log, " )", ")", true, false, true);
					Log = StringSearch.ReplaceText(Log, " ,", ",", true, false, true);
					Log = StringSearch.ReplaceText(Log, ")As", ") As", true, false, true);

					if (Log.IndexOf('.') > -1)
					{
						// The search and replacement texts are identical in these calls, so they
						// can only change text that the call matches under its own options, such
						// as a different letter case.
						Log = StringSearch.ReplaceAll(Log, "System.EventArgs", "System.EventArgs", false, false);

						Log = StringSearch.ReplaceAll(Log, "String.Empty", "String.Empty", true, false);
						Log = StringSearch.ReplaceAll(Log, "Boolean.FalseString", "Boolean.FalseString", true, false);
						Log = StringSearch.ReplaceAll(Log, "Boolean.TrueString", "Boolean.TrueString", true, false);


						if (StringSearch.IndexOfIgnoreCase(Log, "Convert") > -1)
						{
							Log = StringSearch.ReplaceText(Log, "Convert.ToInt16", "Convert.ToInt16", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToInt32", "Convert.ToInt32", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToInt64", "Convert.ToInt64", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToUInt16", "Convert.ToUInt16", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToUInt32", "Convert.ToUInt32", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToUInt64", "Convert.ToUInt64", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToString", "Convert.ToString", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToDecimal", "Convert.ToDecimal", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToBoolean", "Convert.ToBoolean", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToDouble", "Convert.ToDouble", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToSingle", "Convert.ToSingle", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToByte", "Convert.ToByte", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToSByte", "Convert.ToSByte", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToChar", "Convert.ToChar", true, false, false);
							Log = StringSearch.ReplaceText(Log, "Convert.ToDateTime", "Convert.ToDateTime", true, false, false);
						}

						Log = StringSearch.ReplaceText(Log, "console.", "Console.", true, false, false);
						Log = StringSearch.ReplaceText(Log, ".writeline(", ".WriteLine(", true, false, false);
						Log = StringSearch.ReplaceText(Log, ".readline()", ".ReadLine()", true, false, false);

						if (StringSearch.IndexOfIgnoreCase(Log, "System") > -1)
						{
							Log = StringSearch.ReplaceText(Log, "System.", "System.", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.CodeDom", "System.CodeDom", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Collections", "System.Collections", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Collections.Generic", "System.Collections.Generic", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.ComponentModel", "System.ComponentModel", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Configuration", "System.Configuration", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Data", "System.Data", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Design", "System.Design", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Diagnostics", "System.Diagnostics", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.DirectoryServices", "System.DirectoryServices", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Drawing", "System.Drawing", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.EnterpriseServices", "System.EnterpriseServices", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Globalization", "System.Globalization", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.IO", "System.IO", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Linq", "System.Linq", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Management", "System.Management", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Messaging", "System.Messaging", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Net", "System.Net", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Reflection", "System.Reflection", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Resources", "System.Resources", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Runtime", "System.Runtime", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Runtime.InteropServices", "System.Runtime.InteropServices", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Runtime.Remoting", "System.Runtime.Remoting", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Runtime.Serialization", "System.Runtime.Serialization", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Security", "System.Security", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.ServiceProcess", "System.ServiceProcess", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Text", "System.Text", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Threading", "System.Threading", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Threading.Tasks", "System.Threading.Tasks", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Timers", "System.Timers", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Web", "System.Web", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Web.Services", "System.Web.Services", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Web.UI", "System.Web.UI", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Windows", "System.Windows", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Windows.Forms", "System.Windows.Forms", true, false, false);
							Log = StringSearch.ReplaceText(Log, "System.Xml", "System.Xml", true, false, false);
						}
					}

					if (OrdinalSearch.IndexOf(Log, Keywords.Operator) > -1)
					{
						// An operator symbol written directly after Keywords.Operator is separated
						// by a space, so "Operator+" becomes "Operator +".
						Log = StringSearch.ReplaceAll(Log, "Operator&", "Operator & ", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator^", "Operator ^", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator+", "Operator +", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator-", "Operator -", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator*", "Operator *", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator/", "Operator /", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator\\", "Operator \\", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator=", "Operator =", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator<", "Operator <", false, true);
						Log = StringSearch.ReplaceAll(Log, "Operator>", "Operator >", false, true);
					}

					if (Log.IndexOf('(') > -1)
					{
						if (Log.IndexOf('\"') > -1)
						{
							// Conversions of an empty string to Char become vbNullChar.
							Log = StringSearch.ReplaceAll(Log, "CChar(\"\")", "vbNullChar", true, false);
							Log = StringSearch.ReplaceAll(Log, "System.Convert.ToChar(\"\")", "vbNullChar", true, false);
							Log = StringSearch.ReplaceAll(Log, "Convert.ToChar(\"\")", "vbNullChar", true, false);
							if (OrdinalSearch.IndexOf(Log, Keywords.CType) > -1)
							{
								Log = StringSearch.ReplaceAll(Log, "CType(\"\", Char)", "vbNullChar", true, false);
								Log = StringSearch.ReplaceAll(Log, "CType(\"\",Char)", "vbNullChar", true, false);
								Log = StringSearch.ReplaceAll(Log, "CType(\"\", System.Char)", "vbNullChar", true, false);
								Log = StringSearch.ReplaceAll(Log, "CType(\"\",System.Char)", "vbNullChar", true, false);
							}
						}
						ConvertCTypeCalls(ref Log);
					}

					// A statement that lists several targets after the keyword in Keywords.Next gets one
					// extra copy of the keyword line for each comma.
					if (StringSearch.IsMatchAt(Log, 0, Keywords.Next, true, false, true) && Log.Trim() != Keywords.Next)
					{
						// For a line listing three targets, commaCount is 2, and two lines holding
						// only the keyword follow it.
						int startA = StringSearch.IndexOfWord(Log, Keywords.Next, 0, true) + Keywords.Next.Length;
						int commaCount = StringSearch.CountChar(Log.Substring(startA).Trim(), ',');

						if (commaCount > 0)
						{
							for (int x = 1; x <= commaCount; x++)
							{
								insertIndex++;
								Lines.Insert(insertIndex, StringSearch.LeadingWhitespace(Log) + Keywords.Next);
							}
						}
					}

					// An empty "From {}" initializer is removed.
					Log = StringSearch.ReplaceText(Log, "From {}", "", true, false, true);
					Log = StringSearch.ReplaceText(Log, "From{}", "", true, false, true);

					if (App.TargetIsJava || App.TargetIsCpp)
					{
						// Only Java and C++ targets get the nullable constructor rewrite.
						ConvertNullableConstructors(ref Log);
					}

					// Keywords.Dim next to Keywords.Static is dropped in either order.
					Log = StringSearch.ReplaceText(Log, Keywords.Static + " " + Keywords.Dim, Keywords.Static, false, false, true);
					Log = StringSearch.ReplaceText(Log, Keywords.Dim + " " + Keywords.Static, Keywords.Static, false, false, true);

					ConvertTypeCharacters(ref Log);
				}

				// Notes for this line are written before its text, and the first line of output
				// gets no leading line break.
				ConversionNotes.Flush(result);
				if (result.Length == 0)
					result.Append(Log);
				else
					result.Append("\r\n" + Log);

				// The comment split off earlier is re-attached after the code with CommentPrefix.
				// A comment that is empty after trimming is dropped.
				if (strLine.Length > 0)
				{
					CharacterCleanup.TrimTrailingWhiteSpace(ref strLine);
					if (strLine.Length > 0)
					{
						result.Append(" " + CommentMarkers.CommentPrefix + strLine);
						strLine = "";
					}
				}
			}
			catch
			{
				// A line that throws is written as App.CurrentLine after a task note, and the loop
				// moves on to the next line.
				ConversionNotes.Add(result, MessageSeverity.Task, "The following line could not be converted:");
				result.Append("\r\n" + App.CurrentLine);
			}
		}

		// The source ended in the middle of a continuation, so the pending text, which already
		// holds the last line, is written.
		if (InLineJoin)
		{
			// catch ending join
			ConversionNotes.Flush(result);
			result.Append("\r\n" + State.TrimEnd());
		}

		// Lines.Count includes the lines inserted during the pass and the entries overwritten with
		// "ignore".
		lineCount = Lines.Count - (BlankLineCount + ConvertedCommentCount);

		if (timingEnabled)
			ProgressLog.LogElapsed(fileName, System.Environment.TickCount - Time, "CP");

		return result.ToString();
	}

	private static void ConvertDateLiteralsAndTypeSuffixes(ref string line)
	{
		// replace #.../.../...# with a convertible form

		int Start = -1;
		// Each pair of '#' outside literals is tested as a date literal. Text that is not a date
		// is left, and the search resumes one past the first '#'.
		while ((Start = StringSearch.IndexOfOutsideLiterals(line, "#", Start + 1, true, true)) > -1)
		{
			if (App.CancelConversion)
				return;
			int end = StringSearch.IndexOfOutsideLiterals(line, "#", Start + 1, true, true);
			if (end > Start)
			{
				string datePart = line.Substring(Start + 1, end - Start - 1);
				if (DeclarationLines.IsDateLiteralText(datePart))
				{
					string[] parts;
					// Parts are split on '-' when present and otherwise on '/'. A first part of
					// four characters means year first, kept as written; otherwise the order is
					// month, day, year, with leading zeros stripped from month and day.
					if (datePart.IndexOf('-') > -1)
						parts = datePart.Split('-');
					else
						parts = datePart.Split('/');

					bool YMD;
					if (parts[0].Length == 4)
						YMD = true;
					else
						YMD = false;
					// Anything other than three parts goes through System.Convert.ToDateTime, with
					// the text passed as a string.
					if (parts.Length == 3)
					{
						if (YMD)
						{
							string Year = parts[0].Trim();
							string Month = parts[1].Trim();
							string Day = parts[2].Trim();
							line = StringSearch.ReplaceRange(line, Start, end - Start + 1, "new System.DateTime(" + Year + ", " + Month + ", " + Day + ")");
						}
						else
						{
							string Month = parts[0].Trim().TrimStart('0');
							string Day = parts[1].Trim().TrimStart('0');
							string Rest = parts[2].Trim();
							// More than four characters in the last part means a time follows the
							// four-character year; the time is read from index 5 on.
							if (Rest.Length > 4)
							{
								string Year = Rest.Substring(0, 4);
								string Time = Rest.Substring(5).Trim();
								bool AM = StringSearch.EndsWithIgnoreCase(Time, "am");
								bool PM = !AM && StringSearch.EndsWithIgnoreCase(Time, "pm");
								// An am or pm suffix is removed and folded into the hour: 12 with
								// am becomes 0, 3 with pm becomes 15, and 12 with pm stays 12.
								if (AM)
									Time = Time.Substring(0, Time.Length - "am".Length);
								else if (PM)
									Time = Time.Substring(0, Time.Length - "pm".Length);
								string[] TimeParts = StringSearch.SplitOutside(Time, ':', false);
								if (TimeParts.Length == 2 || TimeParts.Length == 3)
								{
									string Hour = TimeParts[0].Trim();
									int numHour = Numbers.ToInt(Hour);
									if (AM)
									{
										if (numHour == 12)
											Hour = "0";
									}
									else if (PM)
									{
										if (numHour < 12)
											Hour = (numHour + 12).ToString();
									}
									// Leading zeros are stripped from hour, minute and second,
									// keeping a single 0 for "00", and a missing second becomes 0.
									// Only two or three time parts produce a DateTime call;
									// otherwise the literal is left.
									if (Hour == "00")
										Hour = "0";
									else if (Hour != "0")
										Hour = Hour.TrimStart('0');

									string minute = TimeParts[1].Trim();
									if (minute == "00")
										minute = "0";
									else if (minute != "0")
										minute = minute.TrimStart('0');

									string seconds;
									if (TimeParts.Length == 3)
									{
										seconds = TimeParts[2].Trim();
										if (seconds == "00")
											seconds = "0";
										else if (seconds != "0")
											seconds = seconds.TrimStart('0');
									}
									else
										seconds = "0";

									line = StringSearch.ReplaceRange(line, Start, end - Start + 1, "new System.DateTime(" + Year + ", " + Month + ", " + Day + ", " + Hour + ", " + minute + ", " + seconds + ")");
								}
							}
							else
							{
								string Year = Rest;
								line = StringSearch.ReplaceRange(line, Start, end - Start + 1, "new System.DateTime(" + Year + ", " + Month + ", " + Day + ")");
							}
						}
					}
					else
						line = StringSearch.ReplaceRange(line, Start, end - Start + 1, "System.Convert.ToDateTime(\"" + datePart + "\")");
				}
			}

		}


		// For each suffix except '$', a suffix character right after a numeric literal, with no
		// space between, becomes the letter for that type. So "10&" becomes "10L" and "10!"
		// becomes "10F". The search requires Start > 0, since it reads the character before.
		if (line.IndexOfAny(TypeCharacters) > -1)
		{
			for (int j = 0; j < TypeCharacters.Length; j++)
			{
				if (TypeCharacters[j] != '$')
				{
					Start = -1;
					while ((Start = StringSearch.IndexOfOutsideLiterals(line, TypeCharacters[j], Start + 1)) > 0)
					{
						if (App.CancelConversion)
							return;
						if (line[Start - 1] != ' ' && Numbers.IsNumeric(TextOperations.LastDottedName(line.Substring(0, Start))))
						{
							// numeric literal type suffixes
							if (TypeCharacters[j] == '&')
								line = StringSearch.ReplaceCharAt(line, Start, 'L');
							else if (TypeCharacters[j] == '#')
								line = StringSearch.ReplaceCharAt(line, Start, 'R');
							else if (TypeCharacters[j] == '!')
								line = StringSearch.ReplaceCharAt(line, Start, 'F');
							else if (TypeCharacters[j] == '@')
								line = StringSearch.ReplaceCharAt(line, Start, 'D');
							else if (TypeCharacters[j] == '%')
								line = StringSearch.ReplaceCharAt(line, Start, 'I');
							else
								line = line.Remove(Start, 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes type suffix characters from identifiers and adds the matching As clause in
	/// declarations. In a Sub, Function, Property or Operator header the clause goes after the
	/// parameter list, so "Function F$(x)" becomes "Function F(x) As String". After Dim, Const,
	/// access modifiers, ByVal or ByRef it follows the name, so "Dim s$" becomes "Dim s As String".
	/// </summary>
	private static void ConvertTypeCharacters(ref string line)
	{
		if (line.IndexOfAny(TypeCharacters) > -1)
		{
			for (int i = 0; i < TypeCharacters.Length; i++)
			{
				int index = -1;
				while ((index = StringSearch.IndexOfOutsideLiterals(line, TypeCharacters[i], index + 1)) > 0)
				{
					if (App.CancelConversion)
						return;
					// Only a suffix right after an identifier character is handled. A name at
					// index 0 loses its suffix without getting a type.
					if (StringSearch.IsIdentifierStartChar(line[index - 1]))
					{
						string identifier = WordSearch.WordBefore(line, index - 1);
						if (identifier.Length > 0)
						{
							int identifierIndex = StringSearch.LastIndexOf(line, identifier, index);
							if (identifierIndex > 0)
							{
								string typeBefore = line.Substring(0, identifierIndex).Trim();
								if (StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Sub, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Function, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Property, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Operator, false, false, true))
								{
									if (StringSearch.NextNonSpaceChar(line, index + 1) == '(')
									{
										int startPar = line.IndexOf('(', index + 1);
										int endPar = StringSearch.MatchingBracket(line, startPar);
										if (endPar > -1)
										{
											string paramType = GetTypeCharacterType(TypeCharacters[i]);
											if (paramType.Length > 0)
											{
												line = line.Insert(endPar + 1, " " + Keywords.As + " " + paramType);
											}
										}
									}
									else
									{
										string paramType = GetTypeCharacterType(TypeCharacters[i]);
										if (paramType.Length > 0)
										{
											line = line.Insert(index + 1, " " + Keywords.As + " " + paramType);
										}
									}
								}
								else if (StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Dim, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Const, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Static, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Shared, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.ReadOnly, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Private, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Public, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Protected, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.Friend, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.ByVal, false, false, true) || StringSearch.IsMatchEndingAt(typeBefore, -1, Keywords.ByRef, false, false, true))
								{
									string paramType = GetTypeCharacterType(TypeCharacters[i]);
									if (paramType.Length > 0)
										line = line.Insert(index + 1, " " + Keywords.As + " " + paramType);
								}
								else if (StringSearch.EndsWith(typeBefore, '(') || StringSearch.EndsWith(typeBefore, ','))
								{
									if (StringSearch.IndexOfWord(line, Keywords.Sub, 0, true) > -1 || StringSearch.IndexOfWord(line, Keywords.Function, 0, true) > -1 || StringSearch.IndexOfWord(line, Keywords.Property, 0, true) > -1 || StringSearch.IndexOfWord(line, Keywords.Operator, 0, true) > -1)
									{
										string type = GetTypeCharacterType(TypeCharacters[i]);
										if (type.Length > 0)
											line = line.Insert(index + 1, " " + Keywords.As + " " + type);
									}
									else if (StringSearch.EndsWith(typeBefore, ',') && !StringSearch.IsInside(line, index, BracketKind.Round) && (StringSearch.IsMatchAt(typeBefore, 0, Keywords.Dim, false, false, true) || StringSearch.IsMatchAt(typeBefore, 0, Keywords.Const, false, false, true) || StringSearch.IsMatchAt(typeBefore, 0, Keywords.Static, false, false, true) || StringSearch.IsMatchAt(typeBefore, 0, Keywords.Shared, false, false, true) || StringSearch.IsMatchAt(typeBefore, 0, Keywords.ReadOnly, false, false, true) || StringSearch.IsMatchAt(typeBefore, 0, Keywords.Private, false, false, true) || StringSearch.IsMatchAt(typeBefore, 0, Keywords.Public, false, false, true) || StringSearch.IsMatchAt(typeBefore, 0, Keywords.Protected, false, false, true) || StringSearch.IsMatchAt(typeBefore, 0, Keywords.Friend, false, false, true)))
									{
										string type = GetTypeCharacterType(TypeCharacters[i]);
										if (type.Length > 0)
											line = line.Insert(index + 1, " " + Keywords.As + " " + type);
									}
								}
								else if (TypeCharacters[i] == '&')
								{
									char next = StringSearch.NextNonSpaceChar(line, index + 1);
									if (StringSearch.IsIdentifierStartChar(next) || char.IsDigit(next))
										// it's an operator
										continue;
									else if (next == '(')
									{
										int openPar = line.IndexOf('(', index + 1);
										if (StringSearch.NextNonSpaceChar(line, openPar + 1) != ')')
											// it's an operator
											continue;
									}
								}
							}
							// The suffix is removed after any insertion; since the inserted text
							// lies after it, index is still valid.
							line = line.Remove(index, 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns an empty string for any other character, and callers then skip the As clause.
	/// </summary>
	private static string GetTypeCharacterType(char typeCharacter)
	{
		switch (typeCharacter)
		{
			case '$':
				return "String";
			case '%':
				return "Integer";
			case '&':
				return "Long";
			case '#':
				return "Double";
			case '!':
				return "Single";
			case '@':
				return "Decimal";
			default:
				return "";
		}
	}

	/// <summary>
	/// Rewrites calls of the form "new System.Nullable(Of T)(value)". After As, the arguments move
	/// into an initializer, so "Dim x As new System.Nullable(Of Integer)()" becomes "Dim x As
	/// System.Nullable(Of Integer) = null". Elsewhere the call becomes null or its argument. A call
	/// followed by '{' is left as it is.
	/// </summary>
	private static void ConvertNullableConstructors(ref string line)
	{
		int Start = -1;
		while ((Start = StringSearch.IndexOfWord(line, "new System.Nullable", Start + 1, true)) > 0)
		{
			if (StringSearch.NextNonSpaceChar(line, Start + "new System.Nullable".Length) == '(')
			{
				int firstPar = line.IndexOf('(', Start);
				if (StringSearch.IsMatchAt(line, firstPar, "(Of ", false, false, true))
				{
					int secondParEnd = StringSearch.MatchingBracket(line, firstPar);
					if (secondParEnd > -1 && secondParEnd + 1 < line.Length && StringSearch.NextNonSpaceChar(line, secondParEnd + 1) == '(')
					{
						int firstValPar = line.IndexOf('(', secondParEnd + 1);
						int firstValParEnd = StringSearch.MatchingBracket(line, firstValPar);
						if (firstValParEnd > -1)
						{
							if (firstValParEnd + 1 >= line.Length || StringSearch.NextNonSpaceChar(line, firstValParEnd + 1) != '{')
							{
								string typeStr = line.Substring(firstPar, secondParEnd + 1 - firstPar);
								string firstValue = StringSearch.BracketContents(line, firstValPar, firstValParEnd);
								bool hasFirstValue = firstValue.Length > 0;

								if (!hasFirstValue)
								{
									if (StringSearch.IsMatchEndingAt(line, Start - 1, Keywords.As, true, false, true))
									{
										// The initializer is inserted first, after the arguments,
										// so removing the arguments and then "new " (four
										// characters) before it does not disturb it.
										line = line.Insert(firstValParEnd + 1, " = null");
										// remove the arguments
										line = line.Remove(firstValPar, firstValParEnd + 1 - firstValPar);
										// remove the new keyword
										line = line.Remove(Start, "new".Length + 1);

									}
									else
										line = StringSearch.ReplaceRange(line, Start, firstValParEnd + 1 - Start, "null");
								}
								else
								{
									if (StringSearch.IsMatchEndingAt(line, Start - 1, Keywords.As, true, false, true))
									{
										line = line.Insert(firstValParEnd + 1, " = " + firstValue);
										// remove the arguments
										line = line.Remove(firstValPar, firstValParEnd + 1 - firstValPar);
										// remove the new keyword
										line = line.Remove(Start, "new".Length + 1);

									}
									else
										line = StringSearch.ReplaceRange(line, Start, firstValParEnd + 1 - Start, firstValue);
								}
								// For "Dim x = new System.Nullable(Of Integer)(5)", the call has
								// become 5. The word before '=' is x and the word before that is
								// the Dim keyword, so the line becomes "Dim x As
								// System.Nullable(Of Integer) = 5".
								if (StringSearch.IsMatchAt(line, 0, Keywords.Dim + " ", true, false, true) && StringSearch.PreviousNonSpaceChar(line, Start - 1) == '=' && StringSearch.EnclosingKind(line, line.LastIndexOf('=', Start - 1)) == BracketKind.None)
								{
									int equalIndex = line.LastIndexOf('=', Start);
									string prevWord1 = WordSearch.DottedNameBefore(line, equalIndex - 1);
									if (prevWord1.Length > 0)
									{
										int prevWord1Loc = StringSearch.LastIndexOf(line, prevWord1, equalIndex);

										string prevWord2 = WordSearch.DottedNameBefore(line, prevWord1Loc - 1);
										if (StringSearch.CompareIgnoreCase(prevWord2, Keywords.Dim))
										{
											// declare the variable with the nullable type
											line = line.Insert(equalIndex, " As System.Nullable" + typeStr + " ");
											StringSearch.CollapseSpaces(ref line);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Doubles backslashes inside string literals.
	/// </summary>
	public static void DoubleBackslashesInStrings(ref string line)
	{
		// Start begins at -2 and steps by 2, so after a backslash is doubled the next search
		// starts past both backslashes. Index 0 is never examined.
		int Start = -2;
		while ((Start = line.IndexOf('\\', Start + 2)) > 0)
		{
			if (App.CancelConversion)
				return;

			if (StringSearch.IsInsideLiteral(line, Start))
			{
				int end = StringSearch.LiteralEnd(line, Start);

				// Backslashes in a literal are left alone when IsFollowedByMultilineOpenTag finds
				// the open tag one past the index that LiteralEnd returns.
				if (!IsFollowedByMultilineOpenTag(line, end))
					line = StringSearch.ReplaceCharAt(line, Start, "\\\\");
			}
		}
	}

	public static bool IsFollowedByMultilineOpenTag(string line, int index)
	{
		// A negative index gives false.
		return index > -1 && StringSearch.IsMatchAt(line, index + 1, MultilineOpenTagMarker, false, true, true);
	}

	/// <summary>
	/// Turns two-argument CType calls whose target names a primitive type, in any casing and with
	/// or without "System.", into the matching conversion function. For example, "CType(a,
	/// system.int32)" becomes "CInt(a)". Other target types and other argument counts are left.
	/// </summary>
	private static void ConvertCTypeCalls(ref string line)
	{
		if (line.IndexOf('(') > -1)
		{
			int Start = -1;
			while ((Start = StringSearch.IndexOfWord(line, Keywords.CType, Start + 1, true)) > -1)
			{
				if (App.CancelConversion)
					return;
				if (StringSearch.NextNonSpaceChar(line, Start + Keywords.CType.Length) == '(')
				{
					int firstPar = line.IndexOf('(', Start);
					int secondPar = StringSearch.MatchingBracket(line, firstPar);
					if (secondPar > -1)
					{
						string validFunctionCall = StringSearch.BracketContents(line, firstPar, secondPar);
						if (validFunctionCall.Length > 0)
						{
							string[] arguments = StringSearch.SplitOutside(validFunctionCall, ',', false);
							if (arguments.Length == 2)
							{
								switch (arguments[1].Trim().ToLower())
								{
									case "integer":
									case "int32":
									case "system.int32":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CInt(" + arguments[0].Trim() + ")");
										break;
									case "long":
									case "int64":
									case "system.int64":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CLng(" + arguments[0].Trim() + ")");
										break;
									case "short":
									case "int16":
									case "system.int16":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CShort(" + arguments[0].Trim() + ")");
										break;
									case "uinteger":
									case "uint32":
									case "system.uint32":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CUInt(" + arguments[0].Trim() + ")");
										break;
									case "ulong":
									case "uint64":
									case "system.uint64":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CULng(" + arguments[0].Trim() + ")");
										break;
									case "ushort":
									case "uint16":
									case "system.uint16":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CUShort(" + arguments[0].Trim() + ")");
										break;
									case "double":
									case "system.double":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CDbl(" + arguments[0].Trim() + ")");
										break;
									case "single":
									case "system.single":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CSng(" + arguments[0].Trim() + ")");
										break;
									case "byte":
									case "system.byte":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CByte(" + arguments[0].Trim() + ")");
										break;
									case "sbyte":
									case "system.sbyte":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CSByte(" + arguments[0].Trim() + ")");
										break;
									case "string":
									case "system.string":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CStr(" + arguments[0].Trim() + ")");
										break;
									case "boolean":
									case "system.boolean":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CBool(" + arguments[0].Trim() + ")");
										break;
									case "char":
									case "system.char":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CChar(" + arguments[0].Trim() + ")");
										break;
									case "date":
									case "datetime":
									case "system.datetime":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CDate(" + arguments[0].Trim() + ")");
										break;
									case "decimal":
									case "system.decimal":
										line = StringSearch.ReplaceRange(line, Start, secondPar + 1 - Start, "CDec(" + arguments[0].Trim() + ")");
										break;
								}
							}
						}
					}
				}
			}
		}
	}

	private static bool IsVb6Statement(string line)
	{
		foreach (string element in Vb6Statements)
		{
			// A leading Set, Let, Kill, Close or Open followed by a space and an identifier marks
			// VB6 code, as in "Set x = y". So does a line reading "BEGIN" or "Unload Me", or one
			// starting with "VERSION " followed by a digit.
			if (StringSearch.IsMatchAt(line, 0, element + " ", true, true, true))
			{
				int letLoc = OrdinalSearch.IndexOf(line, element);
				if (StringSearch.IsIdentifierStartChar(StringSearch.NextNonSpaceChar(line, letLoc + element.Length)))
					// VB6 feature missing in VB.NET
					return true;
			}
		}

		if (line.Trim() == "BEGIN")
			return true;

		if (line.Trim() == "Unload Me")
			return true;

		if (StringSearch.StartsWith(line, "VERSION "))
		{
			int versionLoc = OrdinalSearch.IndexOf(line, "VERSION ");
			if (char.IsDigit(StringSearch.NextNonSpaceChar(line, versionLoc + "VERSION ".Length)))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Converts the string concatenation operators so that literal operands are concatenated as strings.
	/// </summary>
	public static void ConvertConcatenationOperators(ref string line)
	{
		// First pass: each '+' or '&' outside literals and comments, and not at either end of the
		// line, is checked for literal operands.
		int Start = -1;
		while ((Start = line.IndexOfAny(ConcatenationOperators, Start + 1)) > -1)
		{
			if (App.CancelConversion)
				return;
			if (!StringSearch.IsWithinLiteralOrComment(line, Start) && Start > 0 && Start < line.Length - 1)
			{
				string rightOperand = StringSearch.ExpressionAfter(line, Start + 1, OperatorLevel.None).Trim();
				int rightOperandIndex = OrdinalSearch.IndexOf(line, rightOperand, Start + 1);
				bool rightOperandIsLiteral = rightOperand.Length > 0 && BuiltInTypeTables.IsNumericOrCharLiteral(rightOperand);
				// For a compound assignment, "&=" or "+=" with a literal on the right, the literal
				// becomes a string and '+' becomes '&'. So "s += 5" gives "s &= 5.ToString()", and
				// a char literal loses its c suffix.
				if (rightOperandIsLiteral && StringSearch.NextNonSpaceChar(line, Start + 1) == '=')
				{
					if (StringSearch.IsCharLiteral(rightOperand))
						line = StringSearch.ReplaceRange(line, rightOperandIndex, rightOperand.Length, rightOperand.TrimEnd('c', 'C'));
					else
						line = StringSearch.ReplaceRange(line, rightOperandIndex, rightOperand.Length, rightOperand + ".ToString()");

					if (line[Start] == '+')
						line = StringSearch.ReplaceCharAt(line, Start, '&');
				}
				else
				{
					string leftOperand = "";
					int leftOperandIndex = -1;
					bool leftOperandIsLiteral = false;
					if (rightOperandIsLiteral)
					{
						leftOperand = StringSearch.ExpressionBefore(line, Start, OperatorLevel.None).Trim();
						leftOperandIndex = StringSearch.LastIndexOf(line, leftOperand, Start - 1);

						// When the left operand is itself preceded by '&', the '+' becomes '&' and
						// the operands stay as they are.
						if (leftOperandIndex > 0 && StringSearch.PreviousNonSpaceChar(line, leftOperandIndex - 1) == '&')
						{
							if (line[Start] == '+')
								line = StringSearch.ReplaceCharAt(line, Start, '&');
							continue;
						}

						leftOperandIsLiteral = leftOperand.Length > 0 && BuiltInTypeTables.IsNumericOrCharLiteral(leftOperand);
					}

					if ((leftOperandIsLiteral || rightOperandIsLiteral) && line[Start] == '+')
						line = StringSearch.ReplaceCharAt(line, Start, '&');

					// With literals on both sides, both get .ToString() or lose a c suffix, so "1
					// + 2" becomes "1.ToString() & 2.ToString()", and the final rewrite turns the
					// '&' into '+'. Start moves forward by the added text.
					if (leftOperandIsLiteral && rightOperandIsLiteral)
					{
						if (StringSearch.IsCharLiteral(rightOperand))
							line = StringSearch.ReplaceRange(line, rightOperandIndex, rightOperand.Length, rightOperand.TrimEnd('c', 'C'));
						else
						{
							line = StringSearch.ReplaceRange(line, rightOperandIndex, rightOperand.Length, rightOperand + ".ToString()");
							Start += ".ToString()".Length;
						}

						if (StringSearch.IsCharLiteral(leftOperand))
							line = StringSearch.ReplaceRange(line, leftOperandIndex, leftOperand.Length, leftOperand.TrimEnd('c', 'C'));
						else
						{
							line = StringSearch.ReplaceRange(line, leftOperandIndex, leftOperand.Length, leftOperand + ".ToString()");
							Start += ".ToString()".Length;
						}
					}
				}
			}
		}

		if (StringSearch.IndexOfOutsideLiterals(line, '&', 0) == -1)
			// don't bother fixing because no concatenation operator
			return;

		// Surround arithmetic expressions next to a concatenation operator with parentheses so that
		// the arithmetic is evaluated before the concatenation.
		if (StringSearch.IndexOfOutsideLiterals(line, '+', 0) > -1)
		{
			// Second pass, run only when a '+' is present: arithmetic on either side of an '&' is
			// wrapped in parentheses. Operands are walked across '+', '-', '*' and '/' until a
			// neighbour is not arithmetic. A string operand stops the walk without wrapping.
			Start = -1;
			while ((Start = StringSearch.IndexOfOutsideLiterals(line, '&', Start + 1)) > -1)
			{
				if (App.CancelConversion)
					return;
				if (Start == line.Length - 1)
					break;
				if (Start + 1 >= line.Length || line[Start + 1] != '=')
				{
					if (StringSearch.LastIndexOfOutsideLiterals(line, '+', Start) > -1)
					{
						// arithmetic to the left
						if (line[Start - 1] != ' ')
						{
							// force a space before the & so our logic will work in handling this case
							line = line.Insert(Start, " ");
							// Start follows the inserted space, so it still points at the '&'.
							Start++;
						}

						bool wrapLeft = false;
						int beginInvalidArgs = -1;
						int findAmp = Start;
						while (true)
						{
							string leftOperand = StringSearch.ExpressionBefore(line, findAmp - 1, OperatorLevel.None).Trim();
							if (leftOperand.Length == 0)
								break;
							if (StringSearch.StartsWith(leftOperand, '"') || StringSearch.EndsWith(leftOperand, '"'))
							{
								// string operands are left as they are
								wrapLeft = false;
								break;
							}
							int leftOperandIndex = StringSearch.LastIndexOf(line, leftOperand, findAmp);
							char previous = StringSearch.PreviousNonSpaceChar(line, leftOperandIndex - 1);

							if (leftOperandIndex - 1 > 0 && (previous == '+' || previous == '-' || previous == '*' || previous == '/'))
							{
								// Check the previous operand
								wrapLeft = true;
								findAmp = StringSearch.LastIndexOfOutsideLiterals(line, previous, leftOperandIndex);
								if (App.CancelConversion)
									return;
								continue;
							}

							if (wrapLeft)
								// Use this leftOperand spot as the beginning of the parenthesis
								beginInvalidArgs = leftOperandIndex;
							break;
						}
						if (wrapLeft)
						{
							// For "a + b & c", the walk passes b and then a, beginInvalidArgs is
							// 0, and the line becomes "(a + b) & c". ')' is inserted first, at
							// Start - 1, so beginInvalidArgs, which lies before it, stays valid.
							line = line.Insert(Start - 1, ")");
							line = line.Insert(beginInvalidArgs, "(");
							// Start follows the two inserted parentheses so it still points at the '&'.
							Start += 2;
						}
					}

					if (StringSearch.IndexOfOutsideLiterals(line, '+', Start) > -1)
					{
						// arithmetic to the right
						if (line[Start + 1] != ' ')
						{
							// force a space after the & so our logic will work in handling this case
							line = line.Insert(Start + 1, " ");
						}

						bool wrapRight = false;
						int endInvalidArgs = -1;
						int findOperator = Start;
						while (true)
						{
							string rightOperand = StringSearch.ExpressionAfter(line.Substring(findOperator + 1), -1, OperatorLevel.None).Trim();
							if (rightOperand.Length == 0)
								break;
							if (StringSearch.StartsWith(rightOperand, '"') || StringSearch.EndsWith(rightOperand, '"'))
							{
								// string operands are left as they are
								wrapRight = false;
								break;
							}

							int rightOperandIndex = StringSearch.IndexOfOutsideLiterals(line, rightOperand, findOperator, false, false);
							char next = StringSearch.NextNonSpaceChar(line, rightOperandIndex + rightOperand.Length);
							if (rightOperandIndex - 1 > 0 && (next == '+' || next == '-' || next == '*' || next == '/'))
							{
								// Check the next operand
								wrapRight = true;
								findOperator = StringSearch.IndexOfOutsideLiterals(line, next, rightOperandIndex + rightOperand.Length);
								if (App.CancelConversion)
									return;
								continue;
							}

							if (wrapRight)
								endInvalidArgs = rightOperandIndex + rightOperand.Length;
							break;
						}
						if (wrapRight && endInvalidArgs > Start + 2)
						{
							// ')' goes in first, at the end of the last operand, so that Start +
							// 2, just past "& ", is still the right place for '('.
							line = line.Insert(endInvalidArgs, ")");
							line = line.Insert(Start + 2, "(");
						}
					}
				}
			}
		}

		// integer literals concatenated with & are converted to strings
		int converted = -1;
		// Third pass: an integer literal separated from '&' by exactly one space gets .ToString(),
		// unless arithmetic follows it (for "& 5") or precedes it (for "5 &"). So "s & 5" becomes
		// "s & 5.ToString()".
		while ((converted = StringSearch.IndexOfOutsideLiterals(line, '&', converted + 1)) > -1)
		{
			if (App.CancelConversion)
				return;
			if (converted == line.Length - 1)
				break;

			if (converted < line.Length - 1 && char.IsDigit(StringSearch.NextNonSpaceChar(line, converted + 1)))
			{
				// get the integer
				string intlit = StringSearch.ExpressionAfter(line, converted, OperatorLevel.None).Trim();

				if (intlit.Length > 0 && Numbers.IsNumeric(intlit))
				{
					int intLitIndex = OrdinalSearch.IndexOf(line, intlit, converted + 1);

					if (intLitIndex == converted + 2)
					{
						int totalAdded = intLitIndex + intlit.Length;
						if (totalAdded < line.Length)
						{
							char c = StringSearch.NextNonSpaceChar(line, totalAdded);
							switch (c)
							{
								case '*':
								case '+':
								case '-':
								case '/':
									continue;
							}
						}

						line = line.Insert(intLitIndex + intlit.Length, ".ToString()");
					}
				}
			}
			if (converted > 0)
			{
				// this part processes forms like 3 & x
				char digit = StringSearch.PreviousNonSpaceChar(line, converted - 1);
				if (char.IsDigit(digit))
				{
					int oldIndex = line.LastIndexOf(digit, converted - 1);

					if (oldIndex == converted - 2)
					{
						string intlit = StringSearch.ExpressionBefore(line, converted, OperatorLevel.None).Trim();

						if (intlit.Length > 0 && Numbers.IsNumeric(intlit))
						{
							int intLitIndex = StringSearch.LastIndexOf(line, intlit, converted);

							if (intLitIndex > 0)
							{
								char previous = StringSearch.PreviousNonSpaceChar(line, intLitIndex - 1);
								switch (previous)
								{
									case '*':
									case '+':
									case '-':
									case '/':
										continue;
								}
							}

							// insert the .ToString() at end of literal and also
							// move ahead to avoid infinite loop.
							line = line.Insert(oldIndex + 1, ".ToString()");
							// converted moves past the inserted text so the same '&' is not
							// reached twice.
							converted += ".ToString()".Length;
						}
					}
				}
			}
		}

		// now fix case where both operands are non-expressions
		line = StringSearch.ReplaceText(line, "&", "+", true, false, true);
	}

	/// <summary>
	/// Puts access modifiers at the front of a declaration. Friend Protected and Protected Private
	/// are first reordered to Protected Friend and Private Protected. Then a modifier found in the
	/// middle of the text, with spaces around it, is removed and written at the front, after any
	/// leading attribute. So "Shared Public Sub F()" becomes "Public Shared Sub F()".
	/// </summary>
	private static void MoveModifiersToFront(ref string line)
	{
		line = StringSearch.ReplaceText(line, Keywords.Friend + " " + Keywords.Protected, Keywords.Protected + " " + Keywords.Friend, false, false, true);
		line = StringSearch.ReplaceText(line, Keywords.Protected + " " + Keywords.Private, Keywords.Private + " " + Keywords.Protected, false, false, true);

		string Tempvar = line.Trim();

		string attrPrefix;
		bool hasAttribute = DeclarationLines.StartsWithAttribute(line);
		if (hasAttribute)
		{
			int ind = line.IndexOf('<');
			int ind2 = StringSearch.MatchingBracket(line, ind);
			attrPrefix = line.Substring(ind, 1 + ind2 - ind);
			Tempvar = line.Substring(ind2 + 1).Trim();
			// A line that is only an attribute is left unchanged.
			if (Tempvar.Length == 0)
				return;
		}
		else
			attrPrefix = "";

		string keyWord;
		if (StringSearch.IndexOfOutsideLiterals(Tempvar, " " + Keywords.Public + " ", 0, false, true) > -1)
			keyWord = Keywords.Public + " ";
		else if (StringSearch.IndexOfOutsideLiterals(Tempvar, " " + Keywords.Private + " ", 0, false, true) > -1)
			keyWord = Keywords.Private + " ";
		else if (StringSearch.IndexOfOutsideLiterals(Tempvar, " " + Keywords.Protected + " " + Keywords.Friend + " ", 0, false, true) > -1)
			keyWord = Keywords.Protected + " " + Keywords.Friend + " ";
		else if (StringSearch.IndexOfOutsideLiterals(Tempvar, " " + Keywords.Private + " " + Keywords.Protected + " ", 0, false, true) > -1)
			keyWord = Keywords.Private + " " + Keywords.Protected + " ";
		else if (StringSearch.IndexOfOutsideLiterals(Tempvar, " " + Keywords.Friend + " ", 0, false, true) > -1)
		{
			// When Protected Friend already starts the text, the earlier test, which needs a space
			// before it, misses it, and this check keeps its Friend from being moved alone.
			if (StringSearch.IndexOfOutsideLiterals(Tempvar, Keywords.Protected + " " + Keywords.Friend, 0, false, true) == -1)
				keyWord = Keywords.Friend + " ";
			else
				keyWord = "";
		}
		else if (StringSearch.IndexOfOutsideLiterals(Tempvar, " " + Keywords.Protected + " ", 0, false, true) > -1)
		{
			if (StringSearch.IndexOfOutsideLiterals(Tempvar, Keywords.Protected + " " + Keywords.Friend, 0, false, true) == -1 && StringSearch.IndexOfOutsideLiterals(Tempvar, Keywords.Private + " " + Keywords.Protected, 0, false, true) == -1)
				keyWord = Keywords.Protected + " ";
			else
				keyWord = "";
		}
		else
			keyWord = "";

		// move the modifier to the front of the declaration
		if (keyWord.Length > 0)
		{
			if (hasAttribute)
			{
				Tempvar = StringSearch.ReplaceText(Tempvar, keyWord, "", false, false, true);
				line = StringSearch.LeadingWhitespace(line) + attrPrefix + " " + keyWord + Tempvar;
			}
			else
			{
				line = StringSearch.ReplaceText(line, keyWord, "", false, false, true);
				line = StringSearch.LeadingWhitespace(line) + keyWord + line.Trim();
			}
		}
	}

	/// <summary>
	/// Puts single-line If, Else and lambda bodies on their own lines, inserting them after index.
	/// "ElseIf" is written as "Else If" while the method works and is turned back at the end and on
	/// the early return.
	/// </summary>
	private static void SplitSingleLineIf(ref string line, ref int index, System.Collections.Generic.List<string> lines)
	{
		line = StringSearch.ReplaceAll(line, "ElseIf", "Else If", true, true);

		int thenIndex = StringSearch.IndexOfWord(line, Keywords.Then, 0, true);

		string objectName = "";
		int choicePos = -1;
		if (line.IndexOf('(') > -1)
		{
			choicePos = StringSearch.IndexOfWord(line, Keywords.Function + "(", 0, true);
			if (choicePos > -1)
				objectName = Keywords.Function;
			else
			{
				choicePos = StringSearch.IndexOfWord(line, Keywords.Sub + "(", 0, true);
				if (choicePos > -1)
					objectName = Keywords.Sub;
			}
		}

		// Handles a Function( or Sub( lambda whose parameter list is followed by If. The If part
		// moves to an indented line, an End line for the lambda follows, and closing parentheses
		// that belonged to the enclosing call go on a last line. "F(Sub() If a Then b())" keeps
		// "F(Sub()" and inserts "If a Then b()" indented, then "End Sub", then ")".
		if (choicePos > -1)
		{
			// A lambda line without Then is left as it is.
			if (thenIndex == -1)
			{
				line = StringSearch.ReplaceAll(line, "Else If", "ElseIf", true, true);
				return;
			}
			int openParen = line.IndexOf('(', choicePos);
			int closeParen = StringSearch.MatchingBracket(line, openParen);
			if (closeParen > -1 && closeParen + 1 < line.Length)
			{
				string restOfStrLit = line.Substring(closeParen + 1).TrimStart();
				if (StringSearch.IsMatchAt(restOfStrLit, 0, Keywords.If, false, false, true))
				{
					line = line.Substring(0, closeParen + 1);
					int thirdParenCount = 0;
					while (StringSearch.EndsWith(restOfStrLit, ')'))
					{
						if (App.CancelConversion)
							return;
						if (StringSearch.MatchingBracket(restOfStrLit, restOfStrLit.Length - 1) != -1)
							break;
						restOfStrLit = restOfStrLit.Substring(0, restOfStrLit.Length - 1).TrimEnd();
						thirdParenCount++;
					}

					// move the single line statement to its own block
					string spaces = StringSearch.LeadingWhitespace(line);
					index++;
					lines.Insert(index, spaces + StringSearch.IndentUnit + restOfStrLit);

					index++;
					lines.Insert(index, spaces + "End " + objectName);

					if (thirdParenCount > 0)
					{
						index++;
						lines.Insert(index, spaces + StringSearch.Repeat(thirdParenCount, ")"));
					}
				}
			}
		}

		if (StringSearch.IsMatchAt(line, 0, Keywords.If, true, false, true) || StringSearch.IsMatchAt(line, 0, "Else If", true, false, true))
		{
			// An If or Else If line without Then gets Then added. When code follows Then, it moves
			// to an indented line: "If a Then b = 1 Else c = 2" keeps "If a Then" and inserts "b =
			// 1" indented, then "Else c = 2", then the Keywords.EndIf line. A body starting with
			// ':' loses the colon and gets no Else split and no End If.
			if (thenIndex == -1)
				line = line + " " + Keywords.Then;
			else if (!StringSearch.IsMatchEndingAt(line, line.Length - 1, Keywords.Then, true, false, true))
			{
				string restOfStrLit = line.Substring(thenIndex + Keywords.Then.Length).Trim();

				line = line.Substring(0, thenIndex + Keywords.Then.Length).TrimEnd();

				bool needsEndIf;
				if (StringSearch.StartsWith(restOfStrLit, ':'))
				{
					restOfStrLit = restOfStrLit.Substring(1).TrimStart();
					needsEndIf = false;
				}
				else
					needsEndIf = true;

				string firstLine = StringSearch.LeadingWhitespace(line) + StringSearch.IndentUnit + restOfStrLit;
				string secondLine = "";
				if (needsEndIf)
				{
					// an Else part goes onto its own line
					int thenCount = StringSearch.Count(firstLine, Keywords.Then);
					if (StringSearch.Count(firstLine, Keywords.Else) > thenCount)
					{
						int elseLoc = StringSearch.LastIndexOfWord(firstLine, Keywords.Else, -1, true);
						secondLine = StringSearch.LeadingWhitespace(line) + firstLine.Substring(elseLoc);
						firstLine = firstLine.Substring(0, elseLoc).TrimEnd();
					}
				}

				index++;
				lines.Insert(index, firstLine);

				if (secondLine.Length > 0)
				{
					index++;
					lines.Insert(index, secondLine);
				}

				if (needsEndIf && StringSearch.IsMatchAt(line, 0, Keywords.If, true, false, true) && !StringSearch.IsMatchEndingAt(firstLine, firstLine.Length - 1, Keywords.EndIf, true, false, true))
				{
					index++;
					lines.Insert(index, StringSearch.LeadingWhitespace(line) + Keywords.EndIf);
				}
			}
		}

		int elseIndex = StringSearch.IndexOfWord(line, Keywords.Else, 0, true);
		// The Else check skips lines that start with the keyword kept in Keywords.Case, and an Else that
		// sits inside square brackets (an escaped name).
		if (elseIndex > -1 && !StringSearch.IsMatchAt(line, 0, Keywords.Case, true, false, true) && !StringSearch.IsInside(line, elseIndex, BracketKind.Square))
		{
			// A line starting with Else and followed by more text keeps Else and moves the rest to
			// an indented line, dropping a ':' right after Else. So "Else c = 2" becomes "Else"
			// plus an indented "c = 2".
			if (StringSearch.IsMatchAt(line, 0, Keywords.Else, true, false, true) && line.Trim() != Keywords.Else && !StringSearch.IsMatchAt(line, 0, "Else If", true, false, true))
			{
				string restOfStrLit = line.Substring(elseIndex + Keywords.Else.Length).Trim();
				line = line.Substring(0, elseIndex + Keywords.Else.Length).TrimEnd();

				if (StringSearch.StartsWith(restOfStrLit, ':'))
				{
					restOfStrLit = restOfStrLit.Substring(1);
				}

				string newline = StringSearch.LeadingWhitespace(line) + StringSearch.IndentUnit + restOfStrLit;
				index++;
				lines.Insert(index, newline);
			}
			else
			{
				// The search starts past the first character of the trimmed text, so an Else at
				// the start is not found here. An Else after other code, with no colon before it,
				// starts a new line one indent unit to the left: "b = 1 Else c = 2" keeps "b = 1"
				// and inserts "Else c = 2".
				int indentLength = line.Length - line.TrimStart().Length;
				elseIndex = StringSearch.IndexOfWord(line, Keywords.Else, indentLength + 1, true);

				int colonIndex = StringSearch.IndexOfOutsideLiterals(line, ':', 0);
				if (elseIndex > -1)
				{
					// Else after a colon statement separator is left for the colon splitting in
					// CleanSource.
					if (colonIndex == -1 || colonIndex > elseIndex)
					{
						string restOfStrLit = line.Substring(elseIndex).Trim();
						line = line.Substring(0, elseIndex).TrimEnd();
						string newline = StringSearch.LeadingWhitespace(line) + restOfStrLit;

						if (StringSearch.StartsWith(newline, StringSearch.IndentUnit))
						{
							newline = newline.Substring(StringSearch.IndentUnit.Length);
						}

						index++;
						lines.Insert(index, newline);
					}
				}
			}
		}
		line = StringSearch.ReplaceAll(line, "Else If", "ElseIf", true, true);
	}

	/// <summary>
	/// Rewrites xml axis properties into member calls. ".@name" and ".@&lt;name&gt;" become
	/// Attribute("name"), read through DirectCast(..., String), or SetAttributeValue("name", value)
	/// when assigned. "...&lt;name&gt;" becomes Descendants("name") and ".&lt;name&gt;" becomes
	/// Elements("name"). An index right after either call goes through ElementAtOrDefault.
	/// </summary>
	private static void ConvertXmlAxisProperties(ref string line)
	{
		if (line.IndexOf('.') > -1)
		{
			int Start = -1;
			while ((Start = StringSearch.IndexOfOutsideLiterals(line, ".@", Start + 1, true, true)) > -1)
			{
				if (App.CancelConversion)
					return;

				string varAttr;
				if (StringSearch.NextNonSpaceChar(line, Start + ".@".Length) == '<')
				{
					int varAttrStart = line.IndexOf('<', Start);
					int varAttrEnd = StringSearch.MatchingBracket(line, varAttrStart);
					varAttr = StringSearch.BracketContents(line, varAttrStart, varAttrEnd);
					if (varAttr.Length == 0 || !StringSearch.IsMatchAt(line, Start, ".@<" + varAttr + ">", true, true, true))
						continue;
					// The attribute reference is first replaced by the member name Foo, so
					// IsAssignmentTarget can test whether the line assigns to it.
					line = StringSearch.ReplaceRange(line, Start + 1, varAttrEnd - Start, "Foo");
				}
				else
				{
					varAttr = WordSearch.WordAt(line, Start + 2);
					if (varAttr.Length == 0 || !StringSearch.IsMatchAt(line, Start, ".@" + varAttr, true, true, true))
						continue;
					line = StringSearch.ReplaceRange(line, Start + 1, 1 + varAttr.Length, "Foo");
				}

				string assignment;
				string assignedValue;
				if (ConversionFunctionCalls.IsAssignmentTarget(line, "Foo", Start + 1, out assignment, out assignedValue))
				{
					// For an assignment, the text up to the dot is kept and the rest of the line
					// is replaced by the call. So "e.@id = v" becomes "e.SetAttributeValue("id",
					// v)" when IsAssignmentTarget reports v.
					line = line.Substring(0, Start + 1) + "SetAttributeValue(\"" + varAttr + "\", " + assignment + ")";
				}
				else
				{
					// Trace of a read: "x = e.@id" gives "x = e.Foo". Then ", String)" goes after
					// Foo and "DirectCast(" before e, giving "x = DirectCast(e.Foo, String)".
					// Start moves with the inserted text, and Foo becomes Attribute("id").
					string validWordBefore = StringSearch.ExpressionBefore(line, Start, OperatorLevel.None);

					if (validWordBefore.Length > 0)
					{
						int validWordBeforeIndex = StringSearch.LastIndexOf(line, validWordBefore, Start);
						line = line.Insert(Start + 1 + "Foo".Length, ", String)");
						line = line.Insert(validWordBeforeIndex, "DirectCast(");
						Start += "DirectCast(".Length;
					}

					line = StringSearch.ReplaceRange(line, Start + 1, "Foo".Length, "Attribute(\"" + varAttr + "\")");
				}
			}
		}

		if (line.IndexOf('.') > -1)
		{
			int Start = -1;
			// The Descendants form runs before the single-dot form, since "...<" also contains
			// ".<". For "doc...<item>", the range from the second dot to '>' is replaced, giving
			// "doc.Descendants("item")".
			while ((Start = StringSearch.IndexOfOutsideLiterals(line, "...<", Start + 1, true, true)) > -1)
			{
				if (App.CancelConversion)
					return;
				int openAngle = Start + 3;
				int closeAngle = StringSearch.MatchingBracket(line, openAngle);

				if (closeAngle > -1)
				{
					string elementName = StringSearch.BracketContents(line, openAngle, closeAngle);
					if (elementName.Length > 0)
					{
						line = StringSearch.ReplaceRange(line, Start + 1, closeAngle - Start, "Descendants(\"" + elementName + "\")");
					}
				}
			}
		}

		if (line.IndexOf('(') > -1)
		{
			int Start = -1;
			while ((Start = StringSearch.IndexOfOutsideLiterals(line, "Descendants(", Start + 1, false, true)) > -1)
			{
				if (App.CancelConversion)
					return;
				int openPar = line.IndexOf('(', Start);
				int closePar = StringSearch.MatchingBracket(line, openPar);

				if (closePar > -1 && closePar + 1 < line.Length && StringSearch.NextNonSpaceChar(line, closePar + 1) == '(')
				{
					// A call followed by '(' is being indexed, so ".ElementAtOrDefault" goes
					// between the call and the index.
					line = line.Insert(closePar + 1, ".ElementAtOrDefault");
				}
			}
		}

		if (line.IndexOf('.') > -1)
		{
			int Start = -1;
			while ((Start = StringSearch.IndexOfOutsideLiterals(line, ".<", Start + 1, true, true)) > -1)
			{
				if (App.CancelConversion)
					return;
				int openAngle = Start + 1;
				int closeAngle = StringSearch.MatchingBracket(line, openAngle);
				if (closeAngle > -1)
				{
					string elementName = StringSearch.BracketContents(line, openAngle, closeAngle);
					if (elementName.Length > 0)
					{
						line = StringSearch.ReplaceRange(line, Start + 1, closeAngle - Start, "Elements(\"" + elementName + "\")");
					}
				}
			}
		}

		if (line.IndexOf('(') > -1)
		{
			int Start = -1;
			while ((Start = StringSearch.IndexOfOutsideLiterals(line, "Elements(", Start + 1, false, true)) > -1)
			{
				if (App.CancelConversion)
					return;
				int openPar = line.IndexOf('(', Start);
				int closePar = StringSearch.MatchingBracket(line, openPar);

				if (closePar > -1 && closePar + 1 < line.Length && StringSearch.NextNonSpaceChar(line, closePar + 1) == '(')
				{
					// "doc.Elements("a")(0)" becomes "doc.Elements("a").ElementAtOrDefault(0)".
					line = line.Insert(closePar + 1, ".ElementAtOrDefault");
				}
			}
		}
	}

	/// <summary>
	/// Replaces colons and dashes with temporary markers while an xml literal is joined.
	/// </summary>
	public static void ReplaceColonsAndDashes(ref string line)
	{
		line = StringSearch.ReplaceText(line, ":", ColonMarker, true, true, true);
		line = StringSearch.ReplaceText(line, "-", DashMarker, true, true, true);

		// "%:" is put back so that the embedded-expression check for "<<%:" in CleanSource still
		// matches.
		line = StringSearch.ReplaceText(line, "%" + ColonMarker, "%:", true, true, true);

		// keep xml comment delimiters intact
		line = StringSearch.ReplaceText(line, "!" + DashMarker + DashMarker, "!--", true, true, true);
		line = StringSearch.ReplaceText(line, DashMarker + DashMarker + ">", "-->", true, true, true);
	}

	/// <summary>
	/// Reverses ReplaceColonsAndDashes. It must run after every call to ReplaceColonsAndDashes, or the marker text stays in the
	/// output.
	/// </summary>
	public static void RestoreColonsAndDashes(ref string line)
	{
		line = line.Replace(ColonMarker, ":");
		line = line.Replace(DashMarker, "-");
	}

	private static void ConvertDictionaryAccess(ref string line)
	{
		if (StringSearch.IsMatchAt(line, 0, '#', true))
			// Preprocessed directives are not examined.
			return;

		int Start = -1;
		while ((Start = StringSearch.IndexOfOutsideLiterals(line, '!', Start + 1)) > -1)
		{
			if (App.CancelConversion)
				return;

			if (Start + 1 == line.Length)
				break;
			// Unless the '!' follows '?', it needs a non-numeric expression before it. So a number
			// with a '!' suffix, or a '!' with nothing before it, is skipped.
			if (Start <= 0 || StringSearch.PreviousNonSpaceChar(line, Start - 1) != '?')
			{
				string idBefore = StringSearch.ExpressionBefore(line, Start, OperatorLevel.None).Trim();
				if (idBefore.Length > 0 && Numbers.IsNumeric(idBefore) || idBefore.Length == 0)
					continue;
			}

			string idAfter = WordSearch.WordAt(line, Start + 1);
			if (idAfter.Length > 0)
			{
				if (line[Start + 1] == ' ')
					line = line.Remove(Start + 1, 1);
				// A space after '!' is removed, then the '!' and the word become an indexer:
				// "rs!Name" turns into rs["Name"].
				line = StringSearch.ReplaceRange(line, Start, 1 + idAfter.Length, "[\"" + idAfter + "\"]");
			}
		}
	}

	/// <summary>
	/// Rewrites '?' nullable markers into System.Nullable(Of ...).
	/// </summary>
	private static void ConvertNullableTypes(ref string line)
	{
		int Start = -1;
		while ((Start = StringSearch.IndexOfOutsideLiterals(line, '?', Start + 1)) > -1)
		{
			if (App.CancelConversion)
				return;
			if (Start + 1 < line.Length)
			{
				char next = StringSearch.NextNonSpaceChar(line, Start + 1);
				// '?.' and '?[' are null-conditional access, which ConvertNullConditional handles.
				if (next == '.' || next == '[')
					// null-conditional member access
					continue;
				// '?(' is a nullable marker only when As follows the parentheses or when the name
				// before it follows New or As. After a declaring word such as Keywords.Dim, the
				// '?' is removed and the rest of the line is not examined.
				if (next == '(')
				{
					bool isNullableType = false;
					int openParentheses = line.IndexOf('(', Start + 1);
					int endParentheses = StringSearch.MatchingBracket(line, openParentheses);
					if (endParentheses > -1)
					{
						if (endParentheses + 1 < line.Length && StringSearch.IsMatchAt(line, endParentheses + 1, Keywords.As, true, false, true))
							isNullableType = true;
						else
						{
							string idBeforeParentheses = WordSearch.DottedNameBefore(line, Start - 1);
							if (idBeforeParentheses.Length > 0)
							{
								int idIndex = StringSearch.LastIndexOf(line, idBeforeParentheses, Start);
								string nextToLast = WordSearch.DottedNameBefore(line, idIndex - 1);
								if (nextToLast.Length > 0)
								{
									if (StringSearch.CompareIgnoreCase(nextToLast, "new") || nextToLast == Keywords.As)
										isNullableType = true;
									else if (nextToLast == Keywords.Dim || nextToLast == Keywords.Static || nextToLast == Keywords.Public || nextToLast == Keywords.Private || nextToLast == Keywords.Protected || nextToLast == Keywords.Friend || nextToLast == Keywords.Shared || nextToLast == Keywords.ReadOnly)
									{
										line = line.Remove(Start, 1);
										return;
									}
								}
							}
						}
					}
					if (!isNullableType)
						continue;
				}
			}

			// A '?' inside angle brackets is left.
			if (!StringSearch.IsInside(line, Start, BracketKind.Angle))
			{
				if (Start + 1 < line.Length)
				{
					int possibleOpenBlockIndex = Start + 1;
					char possibleOpenBlock = StringSearch.NextNonSpaceChar(line, Start + 1);
					if (possibleOpenBlock == '(')
					{
						int openParenthesis = line.IndexOf('(', Start);
						int endParentheses = StringSearch.MatchingBracket(line, openParenthesis);
						if (endParentheses > -1 && endParentheses + 1 < line.Length)
							possibleOpenBlockIndex = endParentheses + 1;
					}
					else if (possibleOpenBlock == '=')
					{
						string token = WordSearch.DottedNameBefore(line, Start - 1);
						if (token.Length > 0)
						{
							int tokenStart = StringSearch.LastIndexOf(line, token, Start);

							string leftToken = line.Substring(0, tokenStart).Trim();
							if (leftToken == Keywords.Dim || leftToken == Keywords.Static)
							{
								int equalLoc = line.IndexOf('=', Start + 1);
								string numType;
								string newNum;
								string newConvert;
								if (!LiteralConverter.TypeAndAffixes(line.Substring(equalLoc + 1).Trim(), out numType, out newNum, out newConvert, false, false))
									continue;

								// declare the nullable type from the initializer
								line = line.Insert(Start + 1, " As System.Nullable(Of " + numType + ")");
								line = line.Remove(Start, 1);
								continue;
							}
						}
					}
					// With As after the marker, "Dim x? As Integer" becomes "Dim x As
					// System.Nullable(Of Integer)".
					if (StringSearch.IsMatchAt(line, possibleOpenBlockIndex, Keywords.As, true, false, true))
					{
						int seenAs = StringSearch.IndexOfOutsideLiterals(line, Keywords.As, possibleOpenBlockIndex, false, true);
						string rest = StringSearch.ExpressionAfter(line, seenAs + Keywords.As.Length, OperatorLevel.None);

						int restOffset = OrdinalSearch.IndexOf(line, rest, seenAs + Keywords.As.Length);

						line = StringSearch.ReplaceRange(line, restOffset, rest.Length, "System.Nullable(Of " + rest + ")");
						line = line.Remove(Start, 1);
						continue;
					}
				}

				// A marker after a generic type wraps the name together with its parentheses: "As
				// Pair(Of A, B)?" becomes "As System.Nullable(Of Pair(Of A, B))". Otherwise the
				// name before the '?' is wrapped, so "As Integer?" gives "As System.Nullable(Of
				// Integer)".
				if (StringSearch.PreviousNonSpaceChar(line, Start - 1) == ')')
				{
					int prevClosePar = line.LastIndexOf(')', Start - 1);
					int prevOpenPar = StringSearch.MatchingBracket(line, prevClosePar);
					if (prevOpenPar > -1)
					{
						string expr = WordSearch.DottedNameBefore(line, prevOpenPar - 1);
						if (expr.Length > 0)
						{
							int exprStart = StringSearch.LastIndexOf(line, expr, prevOpenPar);
							line = line.Remove(Start, 1);
							line = line.Insert(Start, ")");
							line = line.Insert(exprStart, "System.Nullable(Of ");
						}
					}
				}
				else
				{
					// insert nullable
					string expr = WordSearch.DottedNameBefore(line, Start - 1);
					if (expr.Length > 0)
					{
						int exprStart = StringSearch.LastIndexOf(line, expr, Start);
						line = line.Remove(Start, 1);
						line = line.Insert(Start, ")");
						line = line.Insert(exprStart, "System.Nullable(Of ");
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns whether the line contains a multiline string literal marker.
	/// </summary>
	public static bool ContainsMultilineMarker(string line)
	{
		return OrdinalSearch.IndexOf(line, MultilineMarker) > -1;
	}

	/// <summary>
	/// Joins a string literal that does not close on its own line with the following lines, marking
	/// them "ignore". The joined text gets MultilineOpenTagMarker after the opening quote,
	/// MultilineLineJoinMarker between lines, and MultilineCloseTagMarker at the end position.
	/// notClosed is set when no later line closes the literal.
	/// </summary>
	private static void JoinMultilineStringLiterals(ref string line, System.Collections.Generic.List<string> lines, int index, out bool isMultiline, out bool notClosed)
	{
		isMultiline = false;
		notClosed = false;

		if (line.IndexOf('"') == -1)
			return;

		try
		{
			// searchIndex is the next unread line, so a second open literal in the joined text
			// continues after the lines already taken.
			int searchIndex = index + 1;
			int end = -1;
			int start;
			while ((start = StringSearch.IndexOfOutsideLiterals(line, "\"", end + 1, false, true)) > -1)
			{
				if (App.CancelConversion)
					return;
				bool isInterpolation = start > 0 && line[start - 1] == '$';
				if (isInterpolation)
				{
					// Interpolated literals are measured by FindInterpolatedStringEnd, which may
					// hide interpolations in line; the finally block restores them.
					end = FindInterpolatedStringEnd(ref line, start);
				}
				else
				{
					end = StringSearch.LiteralEnd(line, start);
				}
				if (end <= start)
				{
					// multiline with no close
					// go until there is a close tag
					line = line.Insert(start + 1, MultilineOpenTagMarker);
					int i;
					string strLit;
					for (i = searchIndex; i < lines.Count; i++)
					{
						strLit = lines[i].TrimEnd('\r');
						line = line + MultilineLineJoinMarker + strLit;
						isMultiline = true;
						lines[i] = "ignore";

						// Empty lines are joined but cannot close the literal.
						if (strLit.Length > 0)
						{
							if (isInterpolation)
							{
								end = FindInterpolatedStringEnd(ref line, start);
							}
							else
							{
								end = StringSearch.LiteralEnd(line, start);
							}
							if (end > -1)
							{
								searchIndex = i + 1;
								break;
							}
						}
					}

					if (end == -1)
					{
						notClosed = true;
						return;
					}
					// end grows by the marker length so it still points at the closing position.
					line = line.Insert(end, MultilineCloseTagMarker);
					end += MultilineCloseTagMarker.Length;

					// remove concatenations with empty strings
					int findAddBlankStringLiteral = -1;
					while ((findAddBlankStringLiteral = StringSearch.IndexOfOutsideLiterals(line, "+ \"\" +", findAddBlankStringLiteral + 1, false, true)) > -1)
					{
						if (App.CancelConversion)
							return;
						line = StringSearch.ReplaceRange(line, findAddBlankStringLiteral, "+ \"\" +".Length, "+");
						// Concatenations with an empty string are removed, and end shrinks by the
						// removed length: 5 characters when "+ \"\" +" becomes "+".
						end -= ("+ \"\" +".Length - "+".Length);
					}

					findAddBlankStringLiteral = -1;
					while ((findAddBlankStringLiteral = StringSearch.IndexOfOutsideLiterals(line, "& \"\" &", findAddBlankStringLiteral + 1, false, true)) > -1)
					{
						if (App.CancelConversion)
							return;
						line = StringSearch.ReplaceRange(line, findAddBlankStringLiteral, "& \"\" &".Length, "&");
						end -= ("& \"\" &".Length - "&".Length);
					}

					// mark escaped double quotes
					int findBlankStrLiteral = start;
					// Scanning starts at the opening quote and stops once a pair reaches end. Each
					// replacement grows end by the marker length minus 2.
					while (findBlankStrLiteral + 2 < line.Length && (findBlankStrLiteral = OrdinalSearch.IndexOf(line, "\"\"", findBlankStrLiteral + 2)) > -1)
					{
						if (App.CancelConversion)
							return;
						if (findBlankStrLiteral + 1 >= end)
							break;
						line = StringSearch.ReplaceRange(line, findBlankStrLiteral, 2, MultilineDoubleQuoteMarker);
						end += (MultilineDoubleQuoteMarker.Length - 2);
					}
				}
			}
		}
		finally
		{
			// Runs on every exit path, including the cancel and notClosed returns, so no temporary
			// interpolation text stays in line.
			foreach (string key in placeholders.Keys)
			{
				line = line.Replace(key, placeholders[key]);
			}

			placeholderCount = 0;
			placeholders.Clear();
		}
	}

	/// <summary>
	/// Returns the index of the quote that ends an interpolated string starting at start, or -1 if
	/// there is none. A doubled quote is skipped. For a single quote, the last '{' before it is
	/// checked. A '{' preceded by another '{' is an escaped brace, so the quote ends the string. If
	/// that brace's '}' lies after the quote, the quote is inside an interpolation, and the whole
	/// {...} is replaced by numbered temporary text recorded in placeholders. In $"a{f("x")}b",
	/// {f("x")} is hidden this way and the final quote is returned.
	/// </summary>
	private static int FindInterpolatedStringEnd(ref string line, int start)
	{
		int index = start;
		while ((index = line.IndexOf('"', index + 1)) > -1)
		{
			if (index < line.Length - 1 && line[index + 1] == '"')
				index++;
			else
			{
				int insideBracketIndex = line.LastIndexOf('{', index);
				if (insideBracketIndex > start)
				{
					if (line[insideBracketIndex - 1] == '{')
					{
						return index;
					}
					
					int insideBracketEndIndex = StringSearch.MatchingBracket(line, insideBracketIndex);
					if (insideBracketEndIndex > -1 && insideBracketEndIndex > index)
					{
						// replace the interpolated expression with a placeholder so that
						// quotes inside it are not taken as the end of the string
						placeholderCount++;
						string replaceTxt = PlaceholderMarker + placeholderCount.ToString() + PlaceholderMarker;

						int length = 1 + insideBracketEndIndex - insideBracketIndex;

						placeholders.Add(replaceTxt, line.Substring(insideBracketIndex, length));
						line = StringSearch.ReplaceRange(line, insideBracketIndex, length, replaceTxt);
						// index moves to the last character of the inserted text, so the search
						// resumes right after it.
						index = insideBracketIndex + replaceTxt.Length - 1;
					}
					else
					{
						return index;
					}
				}
				else
				{
					return index;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Rewrites null-conditional access. When the chain starts the statement it becomes an If ...
	/// &lt;&gt; Nothing block over three new lines, and wasSplit is set so the caller drops the
	/// current line. Inside an expression it becomes a conditional that yields the null value kept
	/// in NameLists.NothingLiteral when the receiver equals it.
	/// </summary>
	private static void ConvertNullConditional(ref string line, System.Collections.Generic.List<string> lines, ref int index, out bool wasSplit)
	{
		wasSplit = false;
		int Start = -1;
		while ((Start = StringSearch.IndexOfOutsideLiterals(line, '?', Start + 1)) > -1)
		{
			if (App.CancelConversion)
				return;
			if (Start + 1 > line.Length - 1)
				break;
			// Only a '?' directly followed by '.', '(' or '[' is converted. The ternary '?' this
			// method writes is followed by a space, so later passes skip it.
			if (line[Start + 1] == '.' || line[Start + 1] == '(' || line[Start + 1] == '[')
			{
				int closeParen = FindNullConditionalEnd(line, Start);
				if (closeParen > -1)
				{
					string argument = StringSearch.ExpressionBefore(line, Start, OperatorLevel.None);

					if (argument.Length == 0)
						break;
					int argumentIndex = StringSearch.LastIndexOf(line, argument, Start);
					line = line.Remove(Start, 1);
					// closeParen moves back one because the '?' before it was removed.
					// methodCallPart is the receiver followed by the chain without the '?'.
					closeParen -= 1;
					int length = 1 + closeParen - argumentIndex;
					string methodCallPart = line.Substring(argumentIndex, length);

					// convert variable?.method() into a check against Nothing
					if (line.Substring(0, argumentIndex).Trim().Length == 0)
					{
						string spaces = StringSearch.LeadingWhitespace(line);

						lines.Insert(++index, spaces + "If " + argument + " <> Nothing Then");
						lines.Insert(++index, spaces + StringSearch.IndentUnit + methodCallPart);
						lines.Insert(++index, spaces + "End If");
						wasSplit = true;
						// The rest of the chain is in the inserted call line, converted there.
						return;
					}
					else if (methodCallPart.IndexOf('?') > -1)
					{
						// For "x = a?.b" the result is "x = (a = N ? N : a.b)", where N is
						// NameLists.NothingLiteral. A chain that still holds another '?' is
						// wrapped in its own parentheses.
						line = StringSearch.ReplaceRange(line, argumentIndex, length, "(" + argument + " = " + NameLists.NothingLiteral + " ? " + NameLists.NothingLiteral + " : (" + methodCallPart + "))");
					}
					else
						line = StringSearch.ReplaceRange(line, argumentIndex, length, "(" + argument + " = " + NameLists.NothingLiteral + " ? " + NameLists.NothingLiteral + " : " + methodCallPart + ")");
				}
			}
		}
	}

	/// <summary>
	/// Returns the index of the last character of the null-conditional chain that starts at start.
	/// The chain can hold member names, (Of ...) type arguments, argument lists and further '?'
	/// steps. For "a?.b(1) + c", 'b' ends at 3, the arguments end at 6, and '+' stops the walk, so
	/// the result is 6. At the end of the line, or at an unmatched bracket, it returns
	/// lastIndexEnd.
	/// </summary>
	private static int FindNullConditionalEnd(string line, int start)
	{
		int lastIndexEnd = start, resultEnd = start;
		char openBlock = StringSearch.NextNonSpaceChar(line, start + 1);
		while (true)
		{
			if (App.CancelConversion)
				return lastIndexEnd;

			if (openBlock == '.')
			{
				int openIndex = line.IndexOf(openBlock, lastIndexEnd + 1);
				string nextIdentifier = WordSearch.DottedNameAt(line, openIndex + 1);
				if (nextIdentifier.Length == 0)
					return resultEnd;

				lastIndexEnd = openIndex + nextIdentifier.Length;
				if (lastIndexEnd == line.Length - 1)
					return lastIndexEnd;

				resultEnd = lastIndexEnd;
				openBlock = StringSearch.NextNonSpaceChar(line, lastIndexEnd + 1);
				if (openBlock == '(' && StringSearch.IsMatchAt(line, lastIndexEnd + 1, "(Of ", true, true, true))
				{
					// generics part
					int methodOf = line.IndexOf(openBlock, lastIndexEnd + 1);
					int methodOfEnd = StringSearch.MatchingBracket(line, methodOf);
					if (methodOfEnd == -1)
						return lastIndexEnd;
					lastIndexEnd = methodOfEnd;
					if (lastIndexEnd == line.Length - 1)
						return lastIndexEnd;
					resultEnd = methodOfEnd;
					openBlock = StringSearch.NextNonSpaceChar(line, methodOfEnd + 1);
				}
				if (openBlock == '(')
				{
					// arguments part
					int methodMarker = line.IndexOf(openBlock, lastIndexEnd + 1);
					int methodEnd = StringSearch.MatchingBracket(line, methodMarker);
					if (methodEnd == -1)
						return lastIndexEnd;
					lastIndexEnd = methodEnd;
					if (lastIndexEnd == line.Length - 1)
						return lastIndexEnd;
					resultEnd = methodEnd;
					openBlock = StringSearch.NextNonSpaceChar(line, methodEnd + 1);
				}
			}
			else if (openBlock == '(')
			{
				// method call
				int methodMarker = line.IndexOf(openBlock, lastIndexEnd + 1);
				int methodEnd = StringSearch.MatchingBracket(line, methodMarker);
				if (methodEnd == -1)
					return lastIndexEnd;
				lastIndexEnd = methodEnd;
				if (lastIndexEnd == line.Length - 1)
					return lastIndexEnd;
				resultEnd = methodEnd;
				openBlock = StringSearch.NextNonSpaceChar(line, methodEnd + 1);
			}
			else if (openBlock == '?')
			{
				// chained conditional
				lastIndexEnd = line.IndexOf(openBlock, lastIndexEnd + 1);
				if (lastIndexEnd == line.Length - 1)
					return lastIndexEnd;

				resultEnd = lastIndexEnd;
				openBlock = StringSearch.NextNonSpaceChar(line, lastIndexEnd + 1);
			}
			else
				break;
		}

		return resultEnd;
	}

	/// <summary>
	/// Decides whether line continues on the next line without a '_'. Trailing operators, commas,
	/// open brackets and operator keywords say yes. So does a next line starting with ')', '&gt;',
	/// '{' or '}', an In line after For Each, or query text that goes on. Blank lines in between
	/// are marked "ignore".
	/// </summary>
	private static bool IsImplicitLineContinuation(string line, System.Collections.Generic.List<string> lines, int index, ref bool isQueryContinuation, ref bool isAttributeContinuation)
	{
		if (line.Length == 0)
			return false;

		char lastChar = line[line.Length - 1];

		switch (lastChar)
		{
			case '_':
				// A '_' with a space before it is an explicit continuation, which CleanSource
				// handles, so the result is false. Otherwise the checks below decide.
				int prevSpace = line.LastIndexOf('_');
				if (prevSpace > 0 && line[prevSpace - 1] == ' ')
					return false;
				break;
			case ',':
			case '.':
				// ',' or '.' continues the line unless TextOperations.ContainsOtherChars finds
				// nothing but dots in the trimmed line.
				if (TextOperations.ContainsOtherChars(line.Trim(), "."))
					return true;
				return false;
			case '(':
			case '{':
				return true;
			case '+':
				return true;
			case '&':
				// '&' continues only after whitespace or a quote, so an identifier with an '&'
				// suffix does not continue by this rule.
				if (line.Length < 2 || char.IsWhiteSpace(line[line.Length - 2]) || line[line.Length - 2] == '"')
					return true;
				break;
			case '*':
			case '-':
			case '/':
			case '<':
			case '\\':
			case '^':
				return true;
			case '=':
				return true;
			case '%':
				if (line.Length < 2 || char.IsWhiteSpace(line[line.Length - 2]))
					return true;
				break;
			case '>':
				// An attribute line ending in '>' continues onto what it decorates, unless it is
				// an Assembly: or Module: attribute.
				if (StringSearch.IsMatchAt(line, 0, '<', true))
				{
					if (StringSearch.IndexOfOutsideLiterals(line, "Assembly:", 0, false, false) == -1 && StringSearch.IndexOfOutsideLiterals(line, "Module:", 0, false, false) == -1)
					{
						isAttributeContinuation = true;
						return true;
					}
				}
				else if (line.Length - 2 > -1)
				{
					char beforeLast = StringSearch.PreviousNonSpaceChar(line, line.Length - 2);
					// For other lines ending in '>', but not in "/>" or "%>": no matching '<'
					// means a trailing comparison, and "<>" is the inequality operator, so both
					// continue. A tag opened with "<%" or "</", or a '<' after '.' or '=', is an
					// xml construct that ends here.
					if (beforeLast != '/' && beforeLast != '%') // avoid -->  and %>
					{
						int opBeforeIndex = StringSearch.MatchingBracket(line, line.Length - 1);
						if (opBeforeIndex == -1)
							return true;
						else if (opBeforeIndex == line.Length - 2)
							// empty angle brackets
							return true;

						char opAfter = StringSearch.NextNonSpaceChar(line, opBeforeIndex + 1);

						if (opAfter == '%' || opAfter == '/')
							break;

						char opBefore = StringSearch.PreviousNonSpaceChar(line, opBeforeIndex - 1);


						if (opBefore == '.' || opBefore == '=')
							break;

						return true;
					}
				}
				break;
		}
		// A trailing operator keyword continues the line unless it follows a dot as a member name,
		// as in ".And".
		if (StringSearch.IsMatchEndingAt(line, -1, Keywords.Or, false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".or", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, Keywords.OrElse, false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".orelse", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, Keywords.And, false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".and", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, Keywords.AndAlso, false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".andalso", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, Keywords.Xor, false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".xor", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, Keywords.Is, false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".is", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, Keywords.IsNot, false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".isnot", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, Keywords.In, false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".in", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, "Of", false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".of", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, "Mod", false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".mod", false, false, false) ||
		    StringSearch.IsMatchEndingAt(line, -1, "Like", false, false, true) && !StringSearch.IsMatchEndingAt(line, -1, ".like", false, false, false))
			return true;

		if (index + 1 < lines.Count)
		{
			int nextLine = LineHelpers.NextNonBlankLineIndex(lines, index + 1);
			if (nextLine > -1)
			{
				bool skipNextLine = false;
				if (StringSearch.IsMatchAt(line, 0, Keywords.ForEach, true, false, true) &&
				    (lines[nextLine].Trim() == Keywords.In || StringSearch.IsMatchAt(lines[nextLine], 0, Keywords.In + " ", true, false, false)))
				{
					// In keyword on the next line
					skipNextLine = true;
				}
				else
				{
					char start = lines[nextLine].TrimStart()[0];
					if (start == ')' || start == '>' || start == '{' || start == '}')
					{
						skipNextLine = true;
					}
					else if (StringSearch.IndexOfWord(line, "from", 0, false) > -1 && !StringSearch.IsMatchAt(line, 0, "from", true, false, false) || StringSearch.IndexOfWord(line, "aggregate", 0, false) > -1 && !StringSearch.IsMatchAt(line, 0, "aggregate", true, false, false))
					{
						// On a line that holds from or aggregate after its start, Then ends the
						// statement. A query keyword at the end continues the line unless it is
						// one of the listed final words; Group continues only when the next line
						// starts with a query keyword. A next line starting with a query keyword
						// also continues, except for Select Case, and except for While unless it
						// comes after Take or Skip.
						if (StringSearch.IsMatchEndingAt(line, -1, Keywords.Then, false, false, true))
							return false;

						string previousWord = WordSearch.DottedNameBefore(line, -1);
						bool isKeyword = previousWord.Length > 0 && NameLists.IsQueryKeyword(previousWord);
						string nextWord = WordSearch.DottedNameAt(lines[nextLine], 0);

						if (isKeyword && previousWord != "Distinct" && previousWord != "Ascending" && previousWord != "Descending" && previousWord != "Count" && previousWord != "Order" && previousWord != "Sum" && previousWord != "Average" && previousWord != "Max" && previousWord != "Min" &&
						    (previousWord != "Group" || nextWord.Length > 0 && NameLists.IsQueryKeyword(nextWord)))
						{
							isQueryContinuation = true;
							skipNextLine = true;
						}
						else if (nextWord.Length > 0 && NameLists.IsQueryKeyword(nextWord))
						{
							if (nextWord != "Select" || !StringSearch.IsMatchAt(lines[nextLine], 0, "Select Case", true, false, false))
							{
								if (nextWord != Keywords.While || previousWord == "Take" || previousWord == "Skip")
								{
									skipNextLine = true;
									isQueryContinuation = true;
								}
							}
						}
					}
				}

				if (skipNextLine)
				{
					if (nextLine > index + 1)
					{
						// ignore skipped lines
						for (int i = index + 1; i < nextLine; i++)
						{
							lines[i] = "ignore";
						}
					}
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Fixes the casing of keywords
	/// </summary>
	private static void FixKeywordCasing(ref string line)
	{
		// Multi-word keywords are fixed first. Then every name from NameLists.KeywordsAndFunctions
		// found as a word takes the list's spelling. Escaped names in square brackets are left,
		// and so is a word after '!', whose text ConvertDictionaryAccess later uses as a string
		// key.
		line = StringSearch.ReplaceAll(line, "redim preserve", "ReDim Preserve", true, false);
		line = StringSearch.ReplaceAll(line, "custom event", "Custom Event", true, false);
		line = StringSearch.ReplaceAll(line, "do until", "Do Until", true, false);
		line = StringSearch.ReplaceAll(line, "loop until", "Loop Until", true, false);
		line = StringSearch.ReplaceAll(line, "iterator function", "Iterator Function", true, false);
		line = StringSearch.ReplaceAll(line, "iterator property", "Iterator Property", true, false);

		bool hasOpenSquareBrace = line.IndexOf('[') > -1;
		bool hasBang = line.IndexOf('!') > -1;

		foreach (string functionName in NameLists.KeywordsAndFunctions)
		{
			int Start = -1;
			while ((Start = StringSearch.IndexOfWord(line, functionName, Start + 1, false)) > -1)
			{
				if (hasOpenSquareBrace && ((Start > 0 && line[Start - 1] == '[') || (Start + functionName.Length < line.Length && line[Start + functionName.Length] == ']')))
					// escaped name
					continue;

				if (hasBang && Start > 0 && line[Start - 1] == '!')
					continue;

				line = StringSearch.ReplaceRange(line, Start, functionName.Length, functionName);
			}
		}
	}

	/// <summary>
	/// Rewrites '^' exponentiation for the target. "x ^= y" is first expanded to "x = x ^ y". For
	/// Python, the character at Start becomes "**". C# gets System.Math.Pow, C++ gets Math.Pow and
	/// Java gets Math.pow over the base and exponent, with one pair of outer parentheses stripped
	/// from each. So "(a + b) ^ 2" becomes "System.Math.Pow(a + b, 2)" for C#.
	/// </summary>
	private static void ConvertExponentiation(ref string line)
	{
		int Start = -1;
		while (line.Length > Start + 1 && (Start = StringSearch.IndexOfOutsideLiterals(line, "^", Start + 1, true, true)) > -1)
		{
			if (App.CancelConversion)
				return;
			// The '^' in an Operator declaration is left.
			if (StringSearch.CompareIgnoreCase(WordSearch.WordBefore(line, Start - 1), Keywords.Operator))
				continue;

			// Gets the base.
			string firstValue = StringSearch.ExpressionBefore(line, Start, OperatorLevel.UnaryOps);
			if (firstValue.Trim().Length != 0)
			{
				if (Start + 1 < line.Length && line[Start + 1] == '=')
				{
					// x ^= y becomes x = x ^ y
					line = line.Substring(0, Start).TrimEnd() + " = " + firstValue.Trim() + " ^ " + line.Substring(Start + 2).TrimStart();
				}
				if (App.TargetIsPython)
					line = StringSearch.ReplaceCharAt(line, Start, "**");
				else
				{
					// Gets the exponent.
					string lastValue = StringSearch.ExpressionAfter(line, Start + "^".Length - 1, OperatorLevel.UnaryOps);
					if (lastValue.Trim().Length != 0)
					{
						int firstStart = StringSearch.LastIndexOf(line, firstValue, Start);
						int lastEnd = OrdinalSearch.IndexOf(line, lastValue, Start) + lastValue.Length;

						firstValue = StringSearch.StripOuterParentheses(firstValue.Trim());
						lastValue = StringSearch.StripOuterParentheses(lastValue.Trim());

						if (App.TargetIsCSharp)
						{
							line = StringSearch.ReplaceRange(line, firstStart, lastEnd - firstStart, "System.Math.Pow(" + firstValue + ", " + lastValue + ")");
						}
						else if (App.TargetIsCpp)
						{
							line = StringSearch.ReplaceRange(line, firstStart, lastEnd - firstStart, "Math.Pow(" + firstValue + ", " + lastValue + ")");
						}
						else if (App.TargetIsJava)
						{
							line = StringSearch.ReplaceRange(line, firstStart, lastEnd - firstStart, "Math.pow(" + firstValue + ", " + lastValue + ")");
						}
					}
				}
			}
		}
	}
}
