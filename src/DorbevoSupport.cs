/*
 * Shared helpers for the converter, with no state between them. Log forwards each line to Trace,
 * and FileHelper wraps System.IO.File reads and writes. The string extensions cover ordinal
 * search, tag extraction, a word test at the end of a text, VB-style truncation and trimmed
 * splitting. The rest are plain holders: a replacement rule whose options are fixed at
 * construction, a pair of a source project and a target folder, and the two default assembly
 * lists. UserSettings.LastDirectory reads and writes through mzRegistry under the key
 * "LastDirectory".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Dorbevo_VB_Converter_To_Cs
{
	/// <summary>
	/// The program's trace log: each line goes to the trace listeners that are set up.
	/// </summary>
	public static class Log
	{
		public static void WriteLine(string text)
		{
			Trace.WriteLine(text);
		}
	}
}

namespace Dorbevo_VB_Converter_To_Cs.Classes
{
	public static class FileHelper
	{
		public static void WriteAllText(string path, string text, Encoding encoding)
		{
			File.WriteAllText(path, text, encoding);
		}

		/// <summary>
		/// The text comes back through the out parameter. File.ReadAllText detects the encoding
		/// from a byte order mark and otherwise reads UTF-8.
		/// </summary>
		public static void ReadAllText(string path, out string text)
		{
			text = File.ReadAllText(path);
		}
	}

	public static class StringExtensions
	{
		/// <summary>
		/// Delegates to TextUtil.IndexOfOrdinal; with startIndex left out, the search starts at 0.
		/// </summary>
		public static int IndexOfText(this string text, string value, int startIndex = 0) => TextUtil.IndexOfOrdinal(text, value, startIndex);

		/// <summary>
		/// The text between &lt;tag&gt; and &lt;/tag&gt; found within start..end, or "" when either is missing.
		/// </summary>
		public static string GetTagValue(this string text, string tag, int start, int end)
		{
			int open = text.IndexOfText("<" + tag + ">", start);
			if (open == -1 || open > end)
				return "";
			// Moves open past the opening tag, so the value starts right after it: for tag "b",
			// "<b>" is 3 characters, which is tag.Length + 2.
			open += tag.Length + 2;
			int close = text.IndexOfText("</" + tag + ">", open);
			// The closing tag is searched only after the value's start. It must begin by end, but
			// it may run past end.
			if (close == -1 || close > end)
				return "";
			return text.Substring(open, close - open);
		}

		/// <summary>
		/// Hands the index of the last character and three fixed flags to
		/// StringSearch.IsMatchEndingAt.
		/// </summary>
		public static bool EndsWithWord(this string text, string value) => StringSearch.IsMatchEndingAt(text, text.Length - 1, value, false, false, true);

		/// <summary>
		/// The first 20 characters, as VB's Left(text, 20).
		/// </summary>
		public static string ToVbLen20(this string text) => text.Length > 20 ? text.Substring(0, 20) : text;

		/// <summary>
		/// Each piece is trimmed before the empty test. So "a, ,b" split on ',' gives [a, b], or
		/// [a, "", b] with keepEmpty.
		/// </summary>
		public static List<string> SplitWithTrim(this string text, char separator, bool keepEmpty) => text.Split(separator).Select(item => item.Trim()).Where(item => keepEmpty || item.Length > 0).ToList();
	}
}

namespace Dorbevo_VB_Converter_To_Cs.Main.Settings
{
	public class StringReplacement
	{
		public string Find { get; }
		public string Replace { get; }
		public bool Activated { get; }
		public bool PostConversion { get; }
		public bool MatchCase { get; }
		public bool MatchWholeWord { get; }
		public bool MatchInComments { get; }
		public bool MatchInStringLiterals { get; }
		public bool RegexExpression { get; }

		/// <summary>
		/// Every option is set once here; the properties have no setters.
		/// </summary>
		public StringReplacement(string find, string replace, bool active, bool postConversion, bool matchCase, bool matchWholeWord, bool matchInComments, bool matchInStrings, bool regex)
		{
			Find = find;
			Replace = replace;
			Activated = active;
			PostConversion = postConversion;
			MatchCase = matchCase;
			MatchWholeWord = matchWholeWord;
			MatchInComments = matchInComments;
			MatchInStringLiterals = matchInStrings;
			RegexExpression = regex;
		}
	}

	/// <summary>
	/// Settings of the user's that live outside the options file.
	/// </summary>
	public static class UserSettings
	{
		public static string LastDirectory
		{
			// Reads the value stored under the property's own name, with "" passed as the default.
			get => mzRegistry.RestoreString(nameof(LastDirectory), "");
			set => mzRegistry.SaveString(nameof(LastDirectory), value);
		}
	}
}

namespace Dorbevo_VB_Converter_To_Cs.Main.Project
{
	public class ProjectSourceFolderPair
	{
		public string SourceProjectPath { get; }
		public string TargetDiretory { get; }

		public ProjectSourceFolderPair(string sourceProjectPath, string targetDirectory)
		{
			SourceProjectPath = sourceProjectPath;
			TargetDiretory = targetDirectory;
		}
	}
}

namespace Dorbevo_VB_Converter_To_Cs.Main.Snippet
{
	/// <summary>
	/// The assemblies a snippet or folder conversion assumes when the options name none.
	/// </summary>
	public static class DefaultSnippetAssemblies
	{
		/// <summary>
		/// These lists are used when the options name no assemblies, one list for .NET Framework
		/// targets and one for .NET Core targets.
		/// </summary>
		public static readonly string[] NetFrameworkAssemblies = { "mscorlib", "System", "System.Core", "System.Data", "System.Drawing", "System.Windows.Forms", "System.Xml", "System.Xml.Linq", "Microsoft.VisualBasic" };
		public static readonly string[] NetCoreAssemblies = { "System.Private.CoreLib", "System.Runtime", "System.Collections", "System.Console", "System.Linq", "System.Text.RegularExpressions", "Microsoft.VisualBasic.Core" };
	}
}
