/*
 * Turns VB enum declarations into Python Enum classes and keeps a static registry of helper code
 * that converted output may need. HelperCodeRegistry holds one HelperEntry per HelperClass key.
 * Conversion code marks entries used, and the used ones are later either appended to the converted
 * code by AppendHelpers, which clears their flags, or written to separate files by
 * WriteHelperFiles, which leaves the flags set. AddMainFunction builds the main entry's text in a
 * static field that both output paths read, so it has to run before them.
 */
using System.Collections.Generic;
using Dorbevo_VB_Converter_To_Cs.Classes;

/// <summary>
/// Stores a method's description exactly as passed; the two counts are not derived from the
/// parameters list.
/// </summary>
internal class MethodDetails : MethodDetailsBase
{
    public MethodDetails(string name, int index, bool isFunction, string returnType, string typeArguments, string modifiers, string declaration, int parameterCount, int requiredParameterCount, List<MethodParameter> parameters)
    {
        Name = name;
        Index = index;
        IsFunction = isFunction;
        ParameterCount = parameterCount;
        RequiredParameterCount = requiredParameterCount;
        Parameters = parameters;
        ReturnType = returnType;
        TypeArguments = typeArguments;
        Modifiers = modifiers;
        Declaration = declaration;
    }
    public string Name {get; private set;}
    public int Index {get; private set;}
    public readonly bool IsFunction;
    public readonly int ParameterCount;
    public readonly int RequiredParameterCount;
    public readonly List<MethodParameter> Parameters;
    public readonly string ReturnType;
    public readonly string TypeArguments;
    public readonly string Modifiers;
    public readonly string Declaration;
}

/// <summary>
/// ConvertHeader sets the underlying type and resets lastValue, and each ConvertMember reads both,
/// so an enum's header must be converted before its members.
/// </summary>
internal class EnumConverter
{
    private BuiltInType underlyingType;
    private string underlyingTypeName = "";
    private string lastValue = "";

    public EnumConverter() {}

    public void Reset()
    {
        // Until ConvertHeader runs, lastValue is "-1", so the first member without an explicit
        // value is numbered from -1 onward, and the first one gets whatever Numbers.GetNextIntegral derives
        // from "-1".
        lastValue = "-1";
        underlyingTypeName = "";
    }

    public void ConvertHeader(ref string line, string leadingText)
    {
        lastValue = "-1";
        if(leadingText.Length > 0)
            HelperClassesVBToPython.RemoveAccessModifiers(ref line);
        if(StringSearch.IndexOfWord(line, Keywords.Shadows, 0, true) > -1)
        {
            ConversionNotes.Add(ConversionMessageType.NoEquivalentToShadows);
            line = StringSearch.ReplaceAll(line, Keywords.Shadows + " ", "", false, true);
        }
        // Without an explicit underlying type, the enum is treated as Int. That choice decides how
        // ConvertMember's TransFunctions.ProcessEnumMember call handles member values.
        int pos = StringSearch.IndexOfWord(line, Keywords.As, 0, true);
        if(pos > -1)
        {
            // For "Enum Sizes As Byte" the type text is "Byte": everything after As, trimmed, is
            // passed to BuiltInTypeOf.
            underlyingTypeName = line.Substring(pos + Keywords.As.Length).Trim();
            underlyingType = BuiltInTypeTables.BuiltInTypeOf(underlyingTypeName);
        }
        else
        {
            underlyingTypeName = "";
            underlyingType = BuiltInType.Int;
        }
        line = StringSearch.LeadingWhitespace(line) + "class " + DeclarationLines.GetEnumName(line) + "(Enum):";
    }

    /// <summary>
    /// Value choice, in order: an explicit value after '=' is kept and remembered. Otherwise, when
    /// the line ends with a comma and a later line before End Enum contains '=', the member gets "
    /// = 0". Otherwise it gets the value GetNextIntegral derives from lastValue.
    /// </summary>
    public void ConvertMember(ref string line, List<string> lines, int lineIndex)
    {
        TransFunctions.ProcessEnumMember(ref line, lines, lineIndex, underlyingType);
        bool endsWithoutComma = !StringSearch.EndsWith(line, ',');
        bool isFlags = false;
        // The look-ahead stops at the first line starting with End Enum, so '=' signs after the
        // enum are not seen.
        if(!endsWithoutComma)
            for(int i = lineIndex + 1; i < lines.Count; i++)
            {
                if(StringSearch.IsMatchAt(lines[i], 0, Keywords.EndEnum, true, false, true))
                    break;
                if(lines[i].IndexOf('=') > -1)
                {
                    isFlags = true;
                    break;
                }
            }
        
        if(Options.Python.EnumItemsAllCaps)
        {
            string memberName = WordSearch.WordAt(line, 0);
            line = StringSearch.ReplaceAll(line, memberName, memberName.ToUpper(), false, true);
        }
        // Trailing commas and spaces go first, so "Red = 5," leaves lastValue as "5", not "5,".
        line = line.TrimEnd(new char[] {',', ' '});
        int equalsPos = line.IndexOf('=');
        if(equalsPos > -1)
            lastValue = line.Substring(equalsPos + 1).TrimStart();
        else if(isFlags)
        {
            lastValue = "0";
            line += " = 0";
        }
        else if(lastValue.Length > 0)
        {
            string nextValue = Numbers.GetNextIntegral(lastValue);
            line += " = " + nextValue;
            lastValue = nextValue;
        }
    }
}

internal static partial class HelperCodeRegistry
{
    /// <summary>
    /// The class name is used only for snippet registration. FileName starts from the constructor
    /// and can be replaced through SetFileName.
    /// </summary>
    private class HelperEntry
    {
        private readonly string className;
        public readonly string Text;
        public string FileName;

        public HelperEntry(string className, string fileName, string text)
        {
            this.className = className;
            FileName = fileName;
            Text = text;
        }

        public bool IsUsed {get; private set;}

        public void MarkUsed()
        {
            // The class name is passed on only when App.IsSnippetConversion is set. The MainFunction entry has an
            // empty class name and is never passed.
            IsUsed = true;
            if(App.IsSnippetConversion && className.Length > 0)
                SnippetHelperTypes.RegisterHelperClass(className);
        }

        public void Reset()
        {
            IsUsed = false;
        }

        public void SetFileName(string fileName)
        {
            FileName = fileName;
        }
    }

    /// <summary>
    /// Keys not added in Initialize are ignored by MarkUsed and SetFileName and read as unused.
    /// </summary>
    private static readonly Dictionary<HelperClass, HelperEntry> entries;
    private static string moduleName;
    private static string mainFunctionText;

    /// <summary>
    /// Runs once before first use, so the file names keep App.TargetFileExt as it was at that
    /// moment.
    /// </summary>
    static HelperCodeRegistry()
    {
        entries = new Dictionary<HelperClass, HelperEntry>();
        Initialize();
    }

    private static void Initialize()
    {
        entries.Clear();
        entries.Add(HelperClass.RefObject, new HelperEntry(HelperClassesVBToPython.RefObjectClassName, "helper_ref_object" + App.TargetFileExt, HelperClassesVBToPython.RefObjectText));
        entries.Add(HelperClass.TryParseHelper, new HelperEntry(HelperClassesVBToPython.TryParseHelperClassName, "helper_try_parse" + App.TargetFileExt, HelperClassesVBToPython.TryParseHelperText));
        entries.Add(HelperClass.DisposableInterface, new HelperEntry(HelperClassesVBToPython.DisposableInterfaceClassName, "helper_disposable" + App.TargetFileExt, HelperClassesVBToPython.DisposableInterfaceClassText));
        entries.Add(HelperClass.ControlChars, new HelperEntry(CreateHelperClasses.ControlCharsClassName, "helper_control_chars" + App.TargetFileExt, CreateHelperClasses.ControlCharsClassText));
        entries.Add(HelperClass.FileIOFileSystem, new HelperEntry(CreateHelperClasses.FileSystemClassName, "helper_file_system" + App.TargetFileExt, CreateHelperClasses.FileSystemClassText));
        // Its file name comes from AddMainFunction, and both output methods read mainFunctionText
        // instead of its Text.
        entries.Add(HelperClass.MainFunction, new HelperEntry("", "", ""));
    }

    internal static void MarkUsed(HelperClass helper)
    {
        if(entries.ContainsKey(helper))
            entries[helper].MarkUsed();
    }

    internal static bool IsUsed(HelperClass helper)
    {
        return entries.ContainsKey(helper) && entries[helper].IsUsed;
    }

    public static void ResetAll()
    {
        foreach(HelperClass key in entries.Keys)
            entries[key].Reset();
    }

    public static void SetFileName(HelperClass helper, string fileName)
    {
        if(entries.ContainsKey(helper))
            entries[helper].SetFileName(fileName);
    }

    /// <summary>
    /// Each used helper follows two line breaks and a Python comment naming App.ProductName. Its
    /// flag is then cleared, so a second call adds nothing and AnyUsed turns false.
    /// </summary>
    internal static void AppendHelpers(ref string code)
    {
        foreach(HelperClass key in entries.Keys)
        {
            if(entries[key].IsUsed)
            {
                string text;
                if(key == HelperClass.MainFunction)
                    text = "\r\n\r\n# Main function added by " + App.ProductName + ":";
                else
                    text = "\r\n\r\n# Helper class added by " + App.ProductName + ":";
                if(key == HelperClass.MainFunction)
                    text += "\r\n\r\n" + mainFunctionText;
                else
                    text += "\r\n\r\n" + entries[key].Text;
                code += text;
                entries[key].Reset();
            }
        }
    }

    /// <summary>
    /// Leaves the flags set. Only the separator kind the folder ends with is trimmed, every repeat
    /// of it, so "out//" becomes "out" before DirectorySeparatorChar and the file name are added.
    /// </summary>
    public static void WriteHelperFiles(string folder)
    {
        if(StringSearch.EndsWith(folder, '\\'))
            folder = folder.TrimEnd(new char[] {'\\'});
        else if(StringSearch.EndsWith(folder, '/'))
            folder = folder.TrimEnd(new char[] {'/'});

        foreach(HelperClass key in entries.Keys)
        {
            if(entries[key].IsUsed)
            {
                string path = folder + System.IO.Path.DirectorySeparatorChar + entries[key].FileName;
                string contents;
                if(key == HelperClass.MainFunction)
                    contents = mainFunctionText + "\r\n";
                else
                    contents = entries[key].Text + "\r\n";
                // Every CRLF, including the appended last one, becomes LF when the option is set.
                if(Options.Dest.UseSlashNLineEndings)
                    contents = contents.Replace("\r\n", "\n");
                FileHelper.WriteAllText(path, contents, new System.Text.UTF8Encoding(OutputFileEncoding.WriteByteOrderMark));
            }
        }
    }

    internal static bool AnyUsed
    {
        get
        {
            foreach(HelperClass key in entries.Keys)
                if(entries[key].IsUsed)
                    return true;
            return false;
        }
    }

    /// <summary>
    /// Example outside snippet mode, with module "app" and type path "Outer.Inner": the file name
    /// is "helper_app_main" plus the extension. The text starts "from app import Outer", and main()
    /// calls "Outer.Inner.Main()" after an indent unit.
    /// </summary>
    public static void AddMainFunction(int mainParameterCount)
    {
        // Cleared so a repeated call replaces the text rather than adding to it.
        mainFunctionText = "";
        moduleName = TypeContext.Instance.GetModuleName();
        // An empty module name is replaced by "snippet" only when App.IsSnippetConversion is set. Otherwise the
        // file name becomes "helper__main" plus the extension.
        if(App.IsSnippetConversion && moduleName.Length == 0)
            moduleName = "snippet";
        MarkUsed(HelperClass.MainFunction);
        SetFileName(HelperClass.MainFunction, "helper_" + moduleName.ToLower() + "_main" + App.TargetFileExt);

        string className = TypeContext.Instance.CurrentTypePath;
        // The trailing dot lets the call be written as prefix plus Main. An empty type path gives
        // a bare Main() call and no import line.
        if(className.Length > 0)
            className += ".";
        // In a folder or project, main() stands in a file of its own and imports what it calls.
        if(!App.IsSnippetConversion && className.Length > 0)
            mainFunctionText += "from " + moduleName + " import " + className.Substring(0, className.IndexOf('.')) + "\r\n\r\n";

        mainFunctionText += "def main():";
        // A Main that takes parameters is called with an empty list.
        if(mainParameterCount == 0)
            mainFunctionText += "\r\n" + StringSearch.IndentUnit + className + "Main()";
        else
            mainFunctionText += "\r\n" + StringSearch.IndentUnit + className + "Main([])";
        mainFunctionText += "\r\n";
        mainFunctionText += "\r\nif __name__ == \"__main__\":";
        mainFunctionText += "\r\n" + StringSearch.IndentUnit + "main()";
        if(!App.IsSnippetConversion)
            mainFunctionText += "\r\n";
    }
}
