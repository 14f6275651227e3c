using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Text;

/// <summary>
/// The notes raised while one line is converted. They wait until the line is written: Flush puts
/// them above it as comment lines at column 0. Notes raised inside a fragment wait for the line
/// that asked for the fragment.
/// </summary>
internal static class ConversionNotes
{
    public const string LineNotConverted = "The following line could not be converted:";

    private static readonly List<ConversionMessageType> pending = new List<ConversionMessageType>();
    private static Dictionary<ConversionMessageType, ConversionMessageInfo> messages;

    /// <summary>
    /// Built on first use, so texts that name the product use the current product name.
    /// </summary>
    public static Dictionary<ConversionMessageType, ConversionMessageInfo> Messages
    {
        get
        {
            if (messages == null)
            {
                var table = new Dictionary<ConversionMessageType, ConversionMessageInfo>();
                VBtoPython.Defaults.AddConversionMessages(table);
                messages = table;
            }
            return messages;
        }
    }

    /// <summary>
    /// For example "#VB TO PYTHON CONVERTER TASK: ".
    /// </summary>
    public static string Prefix(MessageSeverity severity) => CodeComment.LinePrefix + App.ProductName.ToUpperInvariant() + " " + severity.ToString().ToUpperInvariant() + ": ";

    public static void Reset() => pending.Clear();

    /// <summary>
    /// A note raised twice for the same line is written once.
    /// </summary>
    public static void Add(ConversionMessageType type)
    {
        if (!pending.Contains(type))
            pending.Add(type);
    }

    /// <summary>
    /// Writes a note with its own text at once.
    /// </summary>
    public static void Add(StringBuilder output, MessageSeverity severity, string text) => AppendLine(output, Prefix(severity) + text);

    public static void Flush(StringBuilder output)
    {
        bool showOriginalLine = false;
        foreach (ConversionMessageType type in pending)
        {
            ConversionMessageInfo info = Messages[type];
            AppendLine(output, Prefix(info.Severity) + info.Text);
            showOriginalLine |= info.ShowOriginalLine;
        }
        pending.Clear();

        string originalLine = App.ExamineLineConvert.Trim();
        if (showOriginalLine && originalLine.Length > 0)
            AppendLine(output, CodeComment.LinePrefix + "ORIGINAL LINE: " + originalLine);
    }

    /// <summary>
    /// A fragment passes the exception on, so the line that asked for the fragment is the one
    /// reported.
    /// </summary>
    public static void AddException(StringBuilder output, bool isFragment, Exception ex)
    {
        if (isFragment)
            ExceptionDispatchInfo.Capture(ex).Throw();
        else
            AddException(output);
    }

    /// <summary>
    /// The line is written as it was read, under a task note; the notes raised for it are dropped.
    /// </summary>
    public static void AddException(StringBuilder output)
    {
        pending.Clear();
        Add(output, MessageSeverity.Task, LineNotConverted);
        output.Append("\r\n" + App.ExamineLineConvert);
    }

    private static void AppendLine(StringBuilder output, string line) => output.Append(output.Length == 0 ? line : "\r\n" + line);
}

internal static class CommentWarnings
{
    public static void Warning(ConversionMessageType type) => ConversionNotes.Add(type);
}

/// <summary>
/// The step direction of a For loop that could not be decided is reported as a note on the loop.
/// </summary>
internal static class Status
{
    public static void UpdateStatusBarText(ConversionMessageType type) => ConversionNotes.Add(type);
}

internal static class Logger
{
    public static void LogWarning(ConversionMessageType type) => ConversionNotes.Add(type);
}

/// <summary>
/// A cast rewritten with a meaning of its own (True as -1 or as the maximum value) is noted on its
/// line.
/// </summary>
internal static class TokenLocationRecorder
{
    public static void RecordCsToVbSpecialTransformation(ConversionMessageType type) => ConversionNotes.Add(type);
}
