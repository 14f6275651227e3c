using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Settings of the project being converted; empty for a snippet or a folder of files.
/// </summary>
internal sealed class ProjectSettings
{
    public static ProjectSettings Instance { get; } = new ProjectSettings();

    public string RootNamespace { get; set; } = "";
}

/// <summary>
/// Data gathered from the whole solution before its files are converted.
/// </summary>
internal sealed class ProcessingData
{
    public static ProcessingData Instance { get; } = new ProcessingData();

    /// <summary>
    /// The imports the solution's files had, added to each file when type hints are on; null when
    /// not gathered.
    /// </summary>
    public List<string> OriginalSolutionImports { get; set; }
}

/// <summary>
/// The namespaces the project's files declare, each written as a class.
/// </summary>
internal static class NamespaceRegistry
{
    private static readonly HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public static void Register(string name)
    {
        if (!string.IsNullOrEmpty(name))
            names.Add(name);
    }

    public static bool IsRegistered(string name) => names.Contains(name);
}

/// <summary>
/// VB Option statements at the top of a file. Option Compare Text makes string comparisons ignore
/// case; the other options have no effect on Python.
/// </summary>
internal static class OptionStatements
{
    public static bool CompareText { get; private set; }

    /// <summary>
    /// Forgets the Option statements of the file converted before.
    /// </summary>
    public static void Reset()
    {
        CompareText = false;
        ConversionSettings.OptionStrictStatement = ConversionSettings.OptionInferStatement = null;
    }

    /// <summary>
    /// True for an Option statement. Any other line that is not blank or a comment sets
    /// codeStarted, since Option statements must come before the code.
    /// </summary>
    public static bool IsOptionStatement(string line, ref bool codeStarted)
    {
        string trimmed = line.Trim();
        if (ModelLexer.StartsWithWord(trimmed, "Option"))
        {
            string[] words = trimmed.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 2 && words[1].Equals("Compare", StringComparison.OrdinalIgnoreCase))
                CompareText = words[2].Equals("Text", StringComparison.OrdinalIgnoreCase);
            // "Option Strict" and "Option Infer" without On or Off mean On.
            bool on = words.Length < 3 || words[2].Equals("On", StringComparison.OrdinalIgnoreCase);
            if (words.Length > 1 && words[1].Equals("Strict", StringComparison.OrdinalIgnoreCase))
                ConversionSettings.OptionStrictStatement = on;
            else if (words.Length > 1 && words[1].Equals("Infer", StringComparison.OrdinalIgnoreCase))
                ConversionSettings.OptionInferStatement = on;
            return words.Length > 1;
        }
        if (trimmed.Length > 0 && trimmed[0] != '\'' && !trimmed.StartsWith("//") && !ModelLexer.StartsWithWord(trimmed, "REM"))
            codeStarted = true;
        return false;
    }
}

/// <summary>
/// The instance field initializers of the current class, written into its constructor.
/// </summary>
internal static class ClassInitializers
{
    public static bool HasFieldInitializers => InstanceFields.CurrentClassHasInstanceFields;

    public static bool HasGlobalInitializers => InstanceFields.HasFieldsOutsideClass;

    public static void InsertInitializers(List<string> lines, ref int index, string indentation) => InstanceFields.InsertInstanceFields(lines, ref index, indentation);
}

internal static class InstanceFieldInitializers
{
    public static void Add(string initializer) => InstanceFields.AddInstanceField(initializer);
}

/// <summary>
/// Requests for the helper classes and the main function the output needs.
/// </summary>
internal static class HelperClasses
{
    public static void Require(HelperClass helper) => HelperCodeRegistry.MarkUsed(helper);

    public static void AddMainCall(int mainParameterCount) => HelperCodeRegistry.AddMainFunction(mainParameterCount);
}

internal static class HelperClassRequests
{
    public static void Add(HelperClass helper) => HelperClasses.Require(helper);
}

internal static partial class HelperCodeRegistry
{
    /// <summary>
    /// A file of a folder or project imports the helper classes it uses from the helper files
    /// written beside it (WriteHelperFiles): "from helper_ref_object import RefObject".
    /// </summary>
    internal static void AddHelperImports(ref string code)
    {
        string imports = string.Concat(entries.Where(entry => entry.Key != HelperClass.MainFunction && entry.Value.IsUsed)
            .Select(entry => "from " + Path.GetFileNameWithoutExtension(entry.Value.FileName) + " import " + Regex.Match(entry.Value.Text, @"\bclass (\w+)\s*[:(]").Groups[1].Value + "\r\n"));
        if (imports.Length > 0)
            code = imports + "\r\n" + code;
    }
}

/// <summary>
/// A helper class name added to a snippet's output, known to the code model as a type.
/// </summary>
internal static class SnippetHelperTypes
{
    public static void RegisterHelperClass(string className)
    {
        if (CodeModel.Instance.FindType(className) == null)
            CodeModel.Instance.RegisterType(className, 0, null);
    }
}

/// <summary>
/// Python stand-ins for Microsoft.VisualBasic's ControlChars and FileIO.FileSystem, and the
/// replacement of control-character constants by Python string literals. The helper texts are
/// registered under the HelperClass entries ControlChars and FileIOFileSystem.
/// </summary>
internal static class CreateHelperClasses
{
    private static readonly string[][] controlChars =
    {
        new[] { "CrLf", "\"\\r\\n\"" }, new[] { "NewLine", "\"\\r\\n\"" }, new[] { "Cr", "\"\\r\"" }, new[] { "Lf", "\"\\n\"" },
        new[] { "Tab", "\"\\t\"" }, new[] { "Back", "\"\\b\"" }, new[] { "FormFeed", "\"\\f\"" }, new[] { "VerticalTab", "\"\\v\"" },
        new[] { "NullChar", "\"\\0\"" }, new[] { "Quote", "'\"'" }
    };

    private static readonly string[][] constants = controlChars.Select(c => new[] { "vb" + c[0], c[1] }).Concat(new[] { new[] { "vbNullString", "\"\"" } }).ToArray();

    public const string ControlCharsClassName = "ControlChars", FileSystemClassName = "FileSystem";

    public static string ControlCharsClassText => "class " + ControlCharsClassName + ":" + string.Concat(controlChars.Select(c => "\r\n    " + c[0] + " = " + c[1]));

    public const string FileSystemClassText = "import os\r\nimport shutil\r\n\r\nclass " + FileSystemClassName + ":\r\n"
        + "    @staticmethod\r\n    def ReadAllText(file):\r\n        with open(file) as f:\r\n            return f.read()\r\n\r\n"
        + "    @staticmethod\r\n    def WriteAllText(file, text, append):\r\n        with open(file, \"a\" if append else \"w\") as f:\r\n            f.write(text)\r\n\r\n"
        + "    @staticmethod\r\n    def FileExists(file):\r\n        return os.path.isfile(file)\r\n\r\n"
        + "    @staticmethod\r\n    def DirectoryExists(directory):\r\n        return os.path.isdir(directory)\r\n\r\n"
        + "    @staticmethod\r\n    def CreateDirectory(directory):\r\n        os.makedirs(directory, exist_ok=True)\r\n\r\n"
        + "    @staticmethod\r\n    def DeleteFile(file):\r\n        os.remove(file)\r\n\r\n"
        + "    @staticmethod\r\n    def DeleteDirectory(directory):\r\n        shutil.rmtree(directory)\r\n\r\n"
        + "    @staticmethod\r\n    def CopyFile(source, destination, overwrite=False):\r\n        if overwrite or not os.path.exists(destination):\r\n            shutil.copyfile(source, destination)\r\n\r\n"
        + "    @staticmethod\r\n    def MoveFile(source, destination):\r\n        shutil.move(source, destination)\r\n\r\n"
        + "    @staticmethod\r\n    def GetFiles(directory):\r\n        return [os.path.join(directory, name) for name in os.listdir(directory) if os.path.isfile(os.path.join(directory, name))]";

    /// <summary>
    /// The members of FileSystemClassText as VB declares them, so that the code model knows their
    /// parameters and types.
    /// </summary>
    private static readonly string[] fileSystemMembers =
    {
        "Function ReadAllText(file As String) As String", "Sub WriteAllText(file As String, text As String, append As Boolean)",
        "Function FileExists(file As String) As Boolean", "Function DirectoryExists(directory As String) As Boolean",
        "Sub CreateDirectory(directory As String)", "Sub DeleteFile(file As String)", "Sub DeleteDirectory(directory As String)",
        "Sub CopyFile(source As String, destination As String, Optional overwrite As Boolean = False)",
        "Sub MoveFile(source As String, destination As String)", "Function GetFiles(directory As String) As List(Of String)"
    };

    public static void PyCreateControlCharsClass() => Require(HelperClass.ControlChars, ControlCharsClassName, controlChars.Select(c => "Public " + c[0] + " As String"));

    public static void PyCreateFileIOFileSystemClass() => Require(HelperClass.FileIOFileSystem, FileSystemClassName, fileSystemMembers);

    /// <summary>
    /// Adds the helper class, and makes it known to the code model as a module: the members the
    /// imported type gives by their bare names are then reached through the class.
    /// </summary>
    private static void Require(HelperClass entry, string className, IEnumerable<string> members)
    {
        HelperCodeRegistry.MarkUsed(entry);
        CodeModel.Instance.RegisterModule(className, members);
    }

    /// <summary>
    /// Replaces "ControlChars.CrLf" and the like (qualifier names the class as written) by Python
    /// literals; the bare names too when the class is imported.
    /// </summary>
    public static void ReplaceControlChars(ref string text, bool bareNamesImported, string qualifier) => Replace(ref text, controlChars, qualifier, bareNamesImported);

    /// <summary>
    /// Replaces the VB constants vbCrLf, vbTab, vbNullString and the like, bare or qualified.
    /// </summary>
    public static void ReplaceConstants(ref string text, bool bareNamesImported, string qualifier) => Replace(ref text, constants, qualifier, true);

    private static void Replace(ref string text, string[][] table, string qualifier, bool bareNames)
    {
        int i = 0;
        while (ModelLexer.NextIdentifier(text, ref i, out int start))
        {
            string name = text.Substring(start, i - start);
            string[] entry = table.FirstOrDefault(c => c[0].Equals(name, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
                continue;
            int from = start;
            int dot = ModelLexer.PrevNonSpace(text, start);
            if (dot > -1 && text[dot] == '.')
            {
                int qualifierStart = ModelLexer.QualifierStart(text, dot);
                string written = text.Substring(qualifierStart, dot - qualifierStart).Trim();
                if (!written.Equals(qualifier, StringComparison.OrdinalIgnoreCase) && !written.EndsWith("." + qualifier, StringComparison.OrdinalIgnoreCase))
                    continue;
                from = qualifierStart;
            }
            else if (!bareNames)
                continue;
            text = text.Substring(0, from) + entry[1] + text.Substring(i);
            i = from + entry[1].Length;
        }
    }
}
