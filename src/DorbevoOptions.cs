/*
 * Keeps the converter's options in one shared in-memory store and moves them to and from a
 * tag-delimited text file. The static constructor works out the per-user options file path and
 * either imports that file or fills in defaults. Each option group has a private string builder,
 * which Export joins into a single <options> document, and a private Get method, which import runs
 * on the whole file text. Readers find their own opening tag anywhere in the text, so the order of
 * sections in the file does not matter. Public getters and setters read and change the store in
 * between exports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Dorbevo_VB_Converter_To_Cs;
using Dorbevo_VB_Converter_To_Cs.Classes;
using Dorbevo_VB_Converter_To_Cs.Main.Project;
using Dorbevo_VB_Converter_To_Cs.Main.Settings;
using Dorbevo_VB_Converter_To_Cs.Main.Snippet;

/// <summary>
/// Every member is static and works on the single _instance store, so any change made through a
/// setter shows up in the next Export without further steps.
/// </summary>
public static class DorbevoOptions
{
    public const string OptionsFileExtension = ".opt";

    /// <summary>
    /// Holds each option group in its own collection; the private Get* readers and *String writers
    /// below each work on exactly one of these fields.
    /// </summary>
    private class OptionStore
    {
        public Dictionary<string, string> SimpleOptions = new Dictionary<string, string>();
        public List<StringReplacement> StringReplacements = new List<StringReplacement>();
        public Dictionary<SnippetColorItem, string> SnippetColorCodings = new Dictionary<SnippetColorItem, string>();
        public List<string> BypassConversionsTypes = new List<string>();
        public Dictionary<string, List<ProjectSourceFolderPair>> ProjectGroups = new Dictionary<string, List<ProjectSourceFolderPair>>();
        public List<string> NetCoreSnippetAssemblies = new List<string>();
        public List<string> NetFrameworkSnippetAssemblies = new List<string>();
        public Dictionary<string, List<string>> NetFrameworkSdks = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> NetCoreSdks = new Dictionary<string, List<string>>();
        public List<string> AssumedImportedNamespaces = new List<string>();
        public List<string> IgnoredAssemblies = new List<string>();
    }

    /// <summary>
    /// Set once in the static constructor before any import; the Set* methods replace its fields
    /// but never the store itself.
    /// </summary>
    private static readonly OptionStore _instance;
    /// <summary>
    /// Path of the per-user options file that Export() writes and MakeOptionsFileBackup copies; it
    /// must be set before the import call in the constructor, because that import makes a backup of
    /// this path.
    /// </summary>
    private static readonly string _appOptionsFilePath;

    /// <summary>
    /// Runs on first use of DorbevoOptions; an existing per-user file is loaded, otherwise the
    /// built-in defaults are used.
    /// </summary>
    static DorbevoOptions()
    {
        _instance = new OptionStore();

        Log.WriteLine("+ DorbevoOptions constructor");

        // Forward slashes in the product name are turned into spaces so the name stays a single
        // file name, e.g. a product name "A/B" gives "<profile>\A B.opt".
        _appOptionsFilePath = App.UserProfile + Path.DirectorySeparatorChar.ToString() + App.ProductName.Replace('/', ' ') + OptionsFileExtension;

        // The import result and the bad-format flag are thrown away, so a file that fails to load
        // leaves whatever the readers managed to fill before stopping.
        if (File.Exists(_appOptionsFilePath))
			_ = DorbevoOptions.ImportFromFile(_appOptionsFilePath, out _);
		else
			MakeDefaultOptions();

		Log.WriteLine("- DorbevoOptions constructor");
    }

    /// <summary>
    /// Adds defaults on top of the current collections; the namespace and assembly lists are
    /// appended without clearing, so callers must empty them first, as SetOptionsStringToFile does.
    /// </summary>
    private static void MakeDefaultOptions()
    {
        // The SDK maps only get the default entry when they are empty, so existing SDK entries are
        // kept.
        if (_instance.NetFrameworkSdks.Count == 0)
            _instance.NetFrameworkSdks.Add("Microsoft.NET.Sdk", new List<string>());
        if (_instance.NetCoreSdks.Count == 0)
            _instance.NetCoreSdks.Add("Microsoft.NET.Sdk", new List<string>());


        _instance.AssumedImportedNamespaces.Add("System");
        _instance.AssumedImportedNamespaces.Add("System.Collections");
        _instance.AssumedImportedNamespaces.Add("System.Collections.Generic");
        _instance.AssumedImportedNamespaces.Add("System.ComponentModel");
        _instance.AssumedImportedNamespaces.Add("System.Configuration");
        _instance.AssumedImportedNamespaces.Add("System.Data");
        _instance.AssumedImportedNamespaces.Add("System.Diagnostics");
        _instance.AssumedImportedNamespaces.Add("System.Drawing");
        _instance.AssumedImportedNamespaces.Add("System.IO");
        _instance.AssumedImportedNamespaces.Add("System.Linq");
        _instance.AssumedImportedNamespaces.Add("System.Text");
        _instance.AssumedImportedNamespaces.Add("System.Threading");
        _instance.AssumedImportedNamespaces.Add("System.Threading.Tasks");
        _instance.AssumedImportedNamespaces.Add("System.Web");
        _instance.AssumedImportedNamespaces.Add("System.Xml");

        // Copies the entries one by one so the store gets its own lists, not references to the
        // DefaultSnippetAssemblies collections.
        foreach (string assembly in DefaultSnippetAssemblies.NetFrameworkAssemblies)
            _instance.NetFrameworkSnippetAssemblies.Add(assembly);

        foreach (string assembly in DefaultSnippetAssemblies.NetCoreAssemblies)
            _instance.NetCoreSnippetAssemblies.Add(assembly);
    }

    /// <summary>
    /// The &amp;&amp; short-circuits: the path is lowercased so an upper-case extension still
    /// passes EndsWithWord, and ImportFromFile only runs after both file checks succeed.
    /// </summary>
    public static bool ReadyToImportWithFileExtensionCheck(string optionsFilePath)
    {
        return File.Exists(optionsFilePath) && optionsFilePath.ToLower().EndsWithWord(DorbevoOptions.OptionsFileExtension) && DorbevoOptions.ImportFromFile(optionsFilePath, out _);
    }

    /// <summary>
    /// Overwrites the per-user options file with the full serialised store.
    /// </summary>
    public static void Export()
    {
        FileHelper.WriteAllText(_appOptionsFilePath, ConvertedOptionsString, Encoding.UTF8);
    }


    /// <summary>
    /// Writes the same serialised text as Export() to a caller-chosen path; the per-user file is
    /// left alone.
    /// </summary>
    public static void Export(string optionsFilePath)
    {
        FileHelper.WriteAllText(optionsFilePath, ConvertedOptionsString, Encoding.UTF8);
    }

    /// <summary>
    /// Returns true only when every section reader finished. A missing &lt;options&gt; tag sets
    /// fileBadFormat and returns false. An empty path or an exception returns false with
    /// fileBadFormat still false, and any sections read before the exception stay loaded.
    /// </summary>
    public static bool ImportFromFile(string optionsFilePath, out bool fileBadFormat)
    {
        fileBadFormat = false;
        Log.WriteLine("+ DorbevoOptions.ImportFromFile");
        // This runs before the try block, so an I/O error while copying the backup reaches the
        // caller instead of turning into a false return.
        MakeOptionsFileBackup();

        try
        {
            if (optionsFilePath.Length > 0)
            {
                FileHelper.ReadAllText(optionsFilePath, out string optionsFileContent);
                // The only format check is that "<options>" appears somewhere in the text; the
                // content around it is not checked.
                if(optionsFileContent.IndexOfText("<options>") == -1)
                {
                    fileBadFormat = true;
                    Log.WriteLine("- DorbevoOptions.ImportFromFile - bad format");
                    return false;
                }

                // Simple options must be read before GetIgnoredAssemblies, which moves the
                // "ignored_assemblies" simple option loaded here into its own list.
                GetSimpleOptions(optionsFileContent);
                GetSnippetColorCodings(optionsFileContent);

                // When this flag is false the section is neither read nor written, so the next
                // Export leaves it out of the file.
                if(NeedSnippetBypassTypes)
                    GetSnippetBypassTypes(optionsFileContent);

                if (NeedCSProjects)
                    GetCSProjects(optionsFileContent);

                GetNetCoreSnippetAssemblies(optionsFileContent);
                GetNetFrameworkSnippetAssemblies(optionsFileContent);
                GetNetFrameworkProjectSdks(optionsFileContent);
                GetNetCoreProjectSdks(optionsFileContent);
                GetStringReplacements(optionsFileContent);
                GetAssumedImportedNamespaces(optionsFileContent);
                GetIgnoredAssemblies(optionsFileContent);

                Log.WriteLine("- DorbevoOptions.ImportFromFile");
                return true;
            }
            else
                Log.WriteLine("- DorbevoOptions.ImportFromFile - empty string passed for options file");
        }
        catch (Exception ex)
        {
            // Errors of any kind end up here, including ArgumentException from a duplicate group
            // or SDK name passed to Dictionary.Add in the readers below.
            Log.WriteLine("- DorbevoOptions.ImportFromFile - exception: " + ex.Message);
        }

        return false;
    }

    /// <summary>
    /// Joins every section inside one &lt;options&gt; root. Each section string starts with its own
    /// CRLF and indentation, so the file ends up with one tag per line.
    /// </summary>
    private static string ConvertedOptionsString
    {
        get
        {
            string buffer = "<options>";

            buffer += SimpleOptionsString;
            buffer += "\r\n" + SnippetColorCodingsString;

            // These two sections are conditional in the same way as in ImportFromFile, so writing
            // and reading stay in step.
            if (NeedSnippetBypassTypes)
                buffer += "\r\n" + SnippetBypassTypesString;

            if (NeedCSProjects)
                buffer += "\r\n" + ProjectGroupsString;

            buffer += "\r\n" + NetCoreSnippetAssembliesString;
            buffer += "\r\n" + NetFrameworkSnippetAssembliesString;
            buffer += "\r\n" + NetCoreProjectSdksString;
            buffer += "\r\n" + NetFrameworkProjectSdksString;
            buffer += "\r\n" + AssumedImportedNamespacesString;
            buffer += "\r\n" + IgnoredAssembliesString;
            buffer += "\r\n" + StringReplacementsString;

            buffer += "\r\n</options>";

            return buffer;
        }
    }

    /// <summary>
    /// Saves the current options to optionsFileName, then resets the store to defaults and writes
    /// those defaults to the per-user file. The caller's options survive only in the file they
    /// named.
    /// </summary>
    public static void SetOptionsStringToFile(string optionsFileName)
    {
        Export(optionsFileName);

        // Remembers the folder of the exported file as the last directory used.
        UserSettings.LastDirectory = Path.GetDirectoryName(optionsFileName);

        // The backup copies the per-user file as it was before the defaults overwrite it in the
        // final Export().
        MakeOptionsFileBackup();

        // New dictionaries are created here, so any dictionary a caller passed earlier to
        // SetSnippetColorCodingsDictionary is no longer used by the store.
        _instance.SimpleOptions = new Dictionary<string, string>();
        _instance.SnippetColorCodings = new Dictionary<SnippetColorItem, string>();

        if(NeedSnippetBypassTypes)
            _instance.BypassConversionsTypes.Clear();

        _instance.ProjectGroups.Clear();
        _instance.NetCoreSnippetAssemblies.Clear();
        _instance.NetFrameworkSnippetAssemblies.Clear();
        _instance.NetFrameworkSdks.Clear();
        _instance.NetCoreSdks.Clear();
        _instance.AssumedImportedNamespaces.Clear();
        _instance.IgnoredAssemblies.Clear();

        ClearStringReplacements();

        // Every list and SDK map was emptied just above, so MakeDefaultOptions adds the default
        // SDK entries and fills the lists without duplicating anything.
        MakeDefaultOptions();

        Export();
    }

    /// <summary>
    /// Copies the per-user file to a copy named after the day of the week, then renames or deletes
    /// older "Bak" files depending on the current date.
    /// </summary>
    private static void MakeOptionsFileBackup()
    {
        Log.WriteLine("+ MakeOptionsFileBackup");

        if (File.Exists(_appOptionsFilePath))
        {
            // Example: ".../App.opt" becomes ".../App - Tuesday.opt". DayOfWeek has seven values
            // and the copy overwrites, so at most seven rotating backups exist, each replaced a
            // week later.
            string fileName = _appOptionsFilePath.Replace(OptionsFileExtension, " - " + DateTime.Now.DayOfWeek.ToString() + OptionsFileExtension);

            File.Copy(_appOptionsFilePath, fileName, true);

            // Before the cutoff in this condition, old "Bak" files are renamed to "legacy" names;
            // from the cutoff on, both kinds are deleted. Errors in either branch are swallowed by
            // the empty catch blocks.
            if (DateTime.Now < new DateTime(2023, 6, 1))
            {
                try
                {
                    for (int i = 1; i <= 5; i++)
                    {
                        if (i == 1)
                        {
                            // The first backup has no number: "App - Bak.opt" becomes "App - Bak1
                            // legacy.opt" through the Replace on the line below. An existing
                            // legacy file is never overwritten.
                            string fileNameBak = _appOptionsFilePath.Replace(App.ProductName + OptionsFileExtension, App.ProductName + " - Bak.opt");
                            if (File.Exists(fileNameBak))
                            {
                                string fileNameBakLegacy = fileNameBak.Replace(OptionsFileExtension, "1 legacy.opt");
                                if (!File.Exists(fileNameBakLegacy))
                                    File.Move(fileNameBak, fileNameBakLegacy);
                            }
                        }
                        else
                        {
                            // For i = 2..5, "App - Bak2.opt" becomes "App - Bak2 legacy.opt", and
                            // so on.
                            string fileNameBaki = _appOptionsFilePath.Replace(App.ProductName + OptionsFileExtension, App.ProductName + " - Bak"+ i.ToString() + OptionsFileExtension);
                            if (File.Exists(fileNameBaki))
                            {
                                string fileNameBakiLegacy = fileNameBaki.Replace(OptionsFileExtension, " legacy.opt");
                                if (!File.Exists(fileNameBakiLegacy))
                                    File.Move(fileNameBaki, fileNameBakiLegacy);
                            }
                        }
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    for (int i = 1; i <= 5; i++)
                    {
                        // These names match the ones the rename branch reads and writes: "Bak"
                        // with no number for i = 1, then "Bak2" to "Bak5".
                        string fileNameBaki = _appOptionsFilePath.Replace(App.ProductName + OptionsFileExtension, App.ProductName + " - Bak" + (i == 1 ? "" : i.ToString()) + OptionsFileExtension);
                        if (File.Exists(fileNameBaki))
                            File.Delete(fileNameBaki);

                        // Legacy names always carry the number, from "Bak1 legacy.opt" to "Bak5
                        // legacy.opt", which are the names the rename branch produced.
                        string fileNameBakiLegacy = _appOptionsFilePath.Replace(App.ProductName + OptionsFileExtension, App.ProductName + " - Bak" + i.ToString() + " legacy.opt");
                        if (File.Exists(fileNameBakiLegacy))
                            File.Delete(fileNameBakiLegacy);
                    }
                }
                catch { }
            }
        }

        Log.WriteLine("- MakeOptionsFileBackup");
    }

    #region Simple Options Key - Values
    /// <summary>
    /// Returns the stored string if the key is present, otherwise defaultValue. Keys are exactly
    /// the trimmed tag names read by GetSimpleOptions.
    /// </summary>
    [DebuggerHidden]
    public static string GetSimpleOption(string key, string defaultValue)
    {
        if (_instance.SimpleOptions.TryGetValue(key, out var mapped))
            return mapped;

        return defaultValue;
    }

    /// <summary>
    /// The default is turned into "true" or "false" so one lookup covers both cases;
    /// Convert.ToBoolean ignores case but throws FormatException for any other stored text.
    /// </summary>
    [DebuggerHidden]
    public static bool GetAsBool(string key, bool defaultValue)
    {
        return Convert.ToBoolean(GetSimpleOption(key, defaultValue ? "true" : "false"));
    }

    /// <summary>
    /// int.Parse throws on a stored value that is not a valid integer; only a missing key falls
    /// back to defaultValue.
    /// </summary>
    [DebuggerHidden]
    public static int GetAsInt(string key, int defaultValue)
    {
        return int.Parse(GetSimpleOption(key, defaultValue.ToString()));
    }

    /// <summary>
    /// Maps the stored string through convertDictionary. An unknown value falls back to the entry
    /// for defaultValue, so defaultValue must be a key of the dictionary or the fallback lookup
    /// throws.
    /// </summary>
    [DebuggerHidden]
    public static T GetAsEnum<T>(string key, string defaultValue, Dictionary<string, T> convertDictionary) where T : struct
    {
        try
        {
            string val = GetSimpleOption(key, defaultValue);
            // Example: the stored value "Fast" with a dictionary {"Fast", "Slow"} returns the Fast
            // entry, while a stored "Turbo" returns convertDictionary[defaultValue].
            if (convertDictionary.TryGetValue(val, out var result))
                return result;
            else
                return convertDictionary[defaultValue];
        }
        catch
        {
            // Any exception in the lookups above, such as a null value passed to TryGetValue, also
            // ends in the default entry; if that key is missing, the KeyNotFoundException from
            // this line escapes.
            return convertDictionary[defaultValue];
        }
    }

    /// <summary>
    /// Inserts or overwrites the value. The string, bool and int overloads are chosen before the
    /// generic one whenever the argument type matches exactly.
    /// </summary>
    [DebuggerHidden]
    public static void SetSimpleOption(string key, string val)
    {
        if (_instance.SimpleOptions.ContainsKey(key))
            _instance.SimpleOptions[key] = val;
        else
            _instance.SimpleOptions.Add(key, val);
    }

    [DebuggerHidden]
    public static void SetSimpleOption(string key, bool val)
    {
        SetSimpleOption(key, val ? "true" : "false");
    }

    [DebuggerHidden]
    public static void SetSimpleOption(string key, int val)
    {
        SetSimpleOption(key, val.ToString());
    }

    /// <summary>
    /// Stores an enum by its name. Enum.IsDefined throws ArgumentException when T is not an enum
    /// type, and values that are not defined, such as flag combinations, are silently not stored.
    /// </summary>
    [DebuggerHidden]
    public static void SetSimpleOption<T>(string key, T val)
    {
        if(Enum.IsDefined(typeof(T), val))
            SetSimpleOption(key, val.ToString());
    }

    [DebuggerHidden]
    public static void RemoveSimpleOption(string key)
    {
        if (_instance.SimpleOptions.ContainsKey(key))
            _instance.SimpleOptions.Remove(key);
    }

    [DebuggerHidden]
    internal static bool SimpleOptionsContainsKey(string key)
    {
        return _instance.SimpleOptions.ContainsKey(key);
    }

    /// <summary>
    /// Keys are sorted so the same options always serialise in the same order. Values are written
    /// as they are, so a value must not contain its own closing tag if it is to read back whole.
    /// </summary>
    private static string SimpleOptionsString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <simple_options>");

            List<string> AppOptionKeys = _instance.SimpleOptions.Keys.ToList();
            AppOptionKeys.Sort();
            foreach (string key in AppOptionKeys)
            {
                // The same transformed key is used for the opening and the closing tag, which lets
                // GetSimpleOptions pair them when reading.
                string keyValue = key.ToVbLen20();
                buffer.Append("\r\n    <" + keyValue + ">" + _instance.SimpleOptions[key] + "</" + keyValue + ">");
            }

            buffer.Append("\r\n  </simple_options>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Walks every '&lt;' between &lt;simple_options&gt; and its closing tag. Each one is treated
    /// as an opening tag whose trimmed name becomes the key, and the text up to the matching
    /// "&lt;/key&gt;" becomes the value.
    /// </summary>
    private static void GetSimpleOptions(string optionsFileContent)
    {
        // Replaces the dictionary instead of clearing it, so a file with no simple_options section
        // leaves the store empty.
        _instance.SimpleOptions = new Dictionary<string, string>();
        int iStart = optionsFileContent.IndexOfText("<simple_options>");
        if (iStart > -1)
        {
            // This end index bounds every later match, so tags after the section are never taken
            // as simple options.
            int iEnd = optionsFileContent.IndexOfText("</simple_options", iStart);
            if (iEnd > -1)
            {
                int i = iStart;
                while (true)
                {
                    // When a tag has no matching close, i stays at its '<' and this search simply
                    // moves on to the next '<'.
                    int iNextStart = optionsFileContent.IndexOf('<', i + 1);
                    i = iNextStart;
                    if (iNextStart <= -1 || i >= iEnd)
                        break;

                    int iGT = optionsFileContent.IndexOf('>', i);
                    // Everything between '<' and the next '>' becomes the key, e.g. "<  width >"
                    // gives "width".
                    string key = optionsFileContent.Substring(i + 1, iGT - i - 1).Trim();
                    // The close is searched from the '>' onward, so a '<' inside the value is
                    // skipped over by the jump below rather than read as a new tag.
                    int valEnd = optionsFileContent.IndexOfText("</" + key + ">", iGT);
                    if (valEnd > -1 && valEnd < iEnd)
                    {
                        string val;
                        // Example: in "<a></a>" the close starts right after '>', so the value is
                        // "".
                        if (valEnd == iGT + 1)
                            val = "";
                        else
                            val = optionsFileContent.Substring(iGT + 1, valEnd - iGT - 1);

                        // On duplicate keys the first occurrence wins and later ones are ignored.
                        if (!_instance.SimpleOptions.ContainsKey(key))
                            _instance.SimpleOptions.Add(key, val);


                        // This lands inside the closing tag past its '<'. Example: key "ab" with
                        // "</ab>" at index 10 sets i to 12, so the next search starts at 13 and
                        // skips this close.
                        i = valEnd + key.Length;
                    }
                }
            }
        }
    }

    #endregion

    #region Snippet Syntax Color Codings


    /// <summary>
    /// Stores the caller's dictionary itself, not a copy, so later changes the caller makes to it
    /// affect the exported colours.
    /// </summary>
    public static void SetSnippetColorCodingsDictionary(Dictionary<SnippetColorItem, string> dictionary)
    {
        _instance.SnippetColorCodings = dictionary;
    }

    /// <summary>
    /// Parses in the same way as GetSimpleOptions but keeps only tags whose names parse as
    /// SnippetColorItem; other tags are skipped and the scan moves on to the next '&lt;'.
    /// </summary>
    private static void GetSnippetColorCodings(string optionsFileContent)
    {
        _instance.SnippetColorCodings = new Dictionary<SnippetColorItem, string>();

        int iStart = optionsFileContent.IndexOfText("<snippet_color_codings>");
        if (iStart > -1)
        {
            int iEnd = optionsFileContent.IndexOfText("</snippet_color_codings", iStart);
            if (iEnd > -1)
            {
                int i = iStart;
                while (true)
                {
                    int iNextStart = optionsFileContent.IndexOf('<', i + 1);
                    i = iNextStart;
                    if (iNextStart <= -1 || i >= iEnd)
                        break;

                    int iGT = optionsFileContent.IndexOf('>', i);
                    string key = optionsFileContent.Substring(i + 1, iGT - i - 1).Trim();
                    // The value is only looked for after the name parses, so unknown tag names add
                    // nothing and do not move i past their closing tag.
                    if (Enum.TryParse<SnippetColorItem>(key, out var keyActual))
                    {
                        int valEnd = optionsFileContent.IndexOfText("</" + key + ">", iGT);
                        if (valEnd > -1 && valEnd < iEnd)
                        {
                            string val;
                            if (valEnd == iGT + 1)
                                val = "";
                            else
                                val = optionsFileContent.Substring(iGT + 1, valEnd - iGT - 1);

                            if (!_instance.SnippetColorCodings.ContainsKey(keyActual))
                                _instance.SnippetColorCodings.Add(keyActual, val);

                            i = valEnd + key.Length;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes each item's stored colour string, which is a Color.Name value set by SetColorForItem
    /// or SetColorForItemByName, or whatever was read from the file.
    /// </summary>
    private static string SnippetColorCodingsString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <snippet_color_codings>");

            foreach (SnippetColorItem key in _instance.SnippetColorCodings.Keys.ToList())
            {
                string keyValue = key.ToString();
                buffer.Append("\r\n    <" + keyValue + ">" + _instance.SnippetColorCodings[key] + "</" + keyValue + ">");
            }

            buffer.Append("\r\n  </snippet_color_codings>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Built-in colours for the known items; every other item gets an empty Color from the
    /// fallthrough below.
    /// </summary>
    public static Color GetDefaultColorForItem(SnippetColorItem item)
    {
        switch (item)
        {
            case SnippetColorItem.KeywordItems:
                return Color.Blue;

            case SnippetColorItem.TypeItems:
                return Color.Teal;

            case SnippetColorItem.CommentItems:
                return Color.Green;

            case SnippetColorItem.PreprocessorTermItems:
                return Color.Gray;

            case SnippetColorItem.StringLiteralItems:
                return Color.DarkRed;

            case SnippetColorItem.IncludeFilesOrModuleNames:
                return Color.DarkRed;
        }

        return new Color();
    }

    /// <summary>
    /// Resets an item to its default colour only if it already has an entry; items with no entry
    /// are left alone.
    /// </summary>
    public static void SetColorForItemByName(SnippetColorItem item)
    {
        if(_instance.SnippetColorCodings.ContainsKey(item))
            _instance.SnippetColorCodings[item] = GetDefaultColorForItem(item).Name;
    }

    /// <summary>
    /// Tries the stored string as hex ARGB first, then as a colour name. Example: "ff0000ff" parses
    /// as a negative int whose ARGB bytes are FF, 00, 00, FF, which gives opaque blue; "Blue" fails
    /// the hex parse and goes to Color.FromName.
    /// </summary>
    public static Color GetColorForItem(SnippetColorItem item)
    {
        // A colour with no name is stored by Color.Name as its ARGB value in hex.
        if (_instance.SnippetColorCodings.ContainsKey(item))
            return int.TryParse(_instance.SnippetColorCodings[item], System.Globalization.NumberStyles.HexNumber, null, out int argb) ? Color.FromArgb(argb) : Color.FromName(_instance.SnippetColorCodings[item]);

        // Items with no stored entry use the built-in default, so a missing section in the file
        // still gives usable colours.
        return GetDefaultColorForItem(item);
    }

    /// <summary>
    /// Stores Color.Name, which GetColorForItem can turn back into the same colour through either
    /// the hex or the named branch.
    /// </summary>
    public static void SetColorForItem(SnippetColorItem item, Color newColor)
    {
        if (_instance.SnippetColorCodings.ContainsKey(item))
            _instance.SnippetColorCodings[item] = newColor.Name;
        else
            _instance.SnippetColorCodings.Add(item, newColor.Name);
    }

    #endregion

    #region String Replacements

    /// <summary>
    /// The current list is cleared only when a complete section is found, so a file without
    /// &lt;string_replacements&gt; keeps the existing replacements.
    /// </summary>
    private static void GetStringReplacements(string optionsFileContent)
    {
        int iStart = optionsFileContent.IndexOfText("<string_replacements>");
        if (iStart > -1)
        {
            int iEnd = optionsFileContent.IndexOfText("</string_replacements", iStart);
            if (iEnd > -1)
            {
                ClearStringReplacements();

                int iRepStart = iStart;
                while (true)
                {
                    // Each <replacement> block is bounded by its own close, so GetTagValue only
                    // looks at that block's fields.
                    int iNextRepStart = optionsFileContent.IndexOfText("<replacement>", iRepStart + 1);
                    iRepStart = iNextRepStart;
                    if (iNextRepStart <= -1 || iRepStart >= iEnd)
                        break;

                    int iRepEnd = optionsFileContent.IndexOfText("</replacement>", iRepStart);
                    if (iRepEnd == -1)
                        break;

                    string find = optionsFileContent.GetTagValue("find", iRepStart, iRepEnd);

                    string replace = optionsFileContent.GetTagValue("replace", iRepStart, iRepEnd);

                    // A flag is true only when the tag's value is exactly "true", as written by
                    // StringReplacementsString; any other text or a missing value counts as false.
                    bool active = optionsFileContent.GetTagValue("active", iRepStart, iRepEnd) == "true";
                    bool regex = optionsFileContent.GetTagValue("regex", iRepStart, iRepEnd) == "true";
                    bool matchCase = optionsFileContent.GetTagValue("match_case", iRepStart, iRepEnd) == "true";
                    bool matchInStrings = optionsFileContent.GetTagValue("match_in_string_literals", iRepStart, iRepEnd) == "true";
                    bool matchInComments = optionsFileContent.GetTagValue("match_in_comments", iRepStart, iRepEnd) == "true";
                    bool matchWholeWord = optionsFileContent.GetTagValue("match_whole_word", iRepStart, iRepEnd) == "true";
                    bool postConversion = optionsFileContent.GetTagValue("post_conversion", iRepStart, iRepEnd) == "true";

                    // The constructor's argument order differs from the order of the tags, so the
                    // named locals must be kept matched to the constructor's parameters.
                    AddStringReplacement(new StringReplacement(find, replace, active, postConversion, matchCase, matchWholeWord, matchInComments, matchInStrings, regex));

                    iRepStart = iRepEnd;
                }
            }
        }
    }

    /// <summary>
    /// Writes one &lt;replacement&gt; block per entry, with a blank line between blocks; Find and
    /// Replace are written without escaping.
    /// </summary>
    private static string StringReplacementsString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <string_replacements>");

            // Makes the blank-line separator go only between blocks, not before the first one.
            bool firstTime = true;
            foreach (StringReplacement sr in _instance.StringReplacements)
            {
                if (!firstTime)
                    buffer.Append("\r\n");
                else
                    firstTime = false;

                buffer.Append("\r\n    <replacement>");
                buffer.Append("\r\n      <find>" + sr.Find + "</find>");
                buffer.Append("\r\n      <replace>" + sr.Replace + "</replace>");
                buffer.Append("\r\n      <active>" + (sr.Activated ? "true" : "false") + "</active>");
                buffer.Append("\r\n      <regex>" + (sr.RegexExpression ? "true" : "false") + "</regex>");
                buffer.Append("\r\n      <match_case>" + (sr.MatchCase ? "true" : "false") + "</match_case>");
                buffer.Append("\r\n      <match_in_string_literals>" + (sr.MatchInStringLiterals ? "true" : "false") + "</match_in_string_literals>");
                buffer.Append("\r\n      <match_in_comments>" + (sr.MatchInComments ? "true" : "false") + "</match_in_comments>");
                buffer.Append("\r\n      <match_whole_word>" + (sr.MatchWholeWord ? "true" : "false") + "</match_whole_word>");
                buffer.Append("\r\n      <post_conversion>" + (sr.PostConversion ? "true" : "false") + "</post_conversion>");
                buffer.Append("\r\n    </replacement>");
            }

            buffer.Append("\r\n  </string_replacements>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Returns the live list through a read-only type; AddStringReplacement and
    /// ClearStringReplacements are the ways to change it.
    /// </summary>
    public static IReadOnlyList<StringReplacement> StringReplacements
    {
        get
        {
            return _instance.StringReplacements;
        }
    }

    public static void ClearStringReplacements()
    {
        _instance.StringReplacements.Clear();
    }

    public static void AddStringReplacement(StringReplacement sr)
    {
        _instance.StringReplacements.Add(sr);
    }

    #endregion

    #region Project Groups

    /// <summary>
    /// Writes each group with its name and a &lt;project_items&gt; list of &lt;project_item&gt;
    /// source and target pairs; only these element names are written.
    /// </summary>
    private static string ProjectGroupsString
    {
        get
        {
            const string optionTag = "<project_groups>";

            System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            buffer.Append("\r\n  " + optionTag);

            bool firstTime = true;
            foreach (string group in _instance.ProjectGroups.Keys)
            {
                if (!firstTime)
                    buffer.Append("\r\n");
                else
                    firstTime = false;

                buffer.Append("\r\n    <group>");
                buffer.Append("\r\n      <group_name>" + group + "</group_name>");

                buffer.Append("\r\n      <project_items>");
                bool firstSecondTime = true;
                foreach (ProjectSourceFolderPair projectSourceFolderPair in _instance.ProjectGroups[group])
                {
                    if (!firstSecondTime)
                        buffer.Append("\r\n");
                    else
                        firstSecondTime = false;

                    buffer.Append("\r\n        <project_item>");
                    buffer.Append("\r\n          <source_project>" + projectSourceFolderPair.SourceProjectPath + "</source_project>");
                    buffer.Append("\r\n          <target_folder>" + projectSourceFolderPair.TargetDiretory + "</target_folder>");
                    buffer.Append("\r\n        </project_item>");
                }
                buffer.Append("\r\n      </project_items>");

                buffer.Append("\r\n    </group>");
            }

            buffer.Append("\r\n  </project_groups>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Rebuilds ProjectGroups from the file. Inside each group both &lt;project_folder_pair&gt; and
    /// &lt;project_item&gt; entries are read, so a file read and written again has all of its pairs
    /// as &lt;project_item&gt;.
    /// </summary>
    private static void GetCSProjects(string optionsFileContent)
    {
        int iStart = optionsFileContent.IndexOfText("<project_groups>");
        if (iStart > -1)
        {
            int iEnd = optionsFileContent.IndexOfText("</project_groups", iStart);
            if (iEnd > -1)
            {
                // Cleared only once the section's closing tag is found, so a file without the
                // section keeps the current groups.
                _instance.ProjectGroups.Clear();

                int iGroupStart = iStart;
                while (true)
                {
                    // Groups are found by searching forward from the previous group's end, and
                    // anything at or after the section close is ignored.
                    int iGroupNextStart = optionsFileContent.IndexOfText("<group>", iGroupStart + 1);
                    iGroupStart = iGroupNextStart;
                    if (iGroupNextStart <= -1 || iGroupStart >= iEnd)
                        break;

                    // Nested searches below stop at this index, so entries from the next group are
                    // never attached to this one.
                    int iGroupEnd = optionsFileContent.IndexOfText("</group>", iGroupStart);
                    if (iGroupEnd == -1)
                        break;

                    string groupName = optionsFileContent.GetTagValue("group_name", iGroupStart, iGroupEnd);

                    // Dictionary.Add throws on a group name seen twice; ImportFromFile's catch
                    // then returns false and the later sections are not read.
                    _instance.ProjectGroups.Add(groupName, new List<ProjectSourceFolderPair>());

                    // Both inner loops start again from the group's opening tag, so the pairs of
                    // each element kind are appended in document order, one kind after the other.
                    int iGroupProjectFolderStart = iGroupStart;
                    while(true)
                    {
                        int iGroupProjectFolderNextStart = optionsFileContent.IndexOfText("<project_folder_pair>", iGroupProjectFolderStart + 1);
                        iGroupProjectFolderStart = iGroupProjectFolderNextStart;
                        if (iGroupProjectFolderNextStart <= -1 || iGroupProjectFolderStart >= iGroupEnd)
                            break;

                        int iGroupProjectFolderEnd = optionsFileContent.IndexOfText("</project_folder_pair>", iGroupProjectFolderStart);
                        if (iGroupProjectFolderEnd == -1)
                            break;

                        string sourceProjectPath = optionsFileContent.GetTagValue("source_project", iGroupProjectFolderStart, iGroupProjectFolderEnd);
                        string targetDirectory = optionsFileContent.GetTagValue("target_folder", iGroupProjectFolderStart, iGroupProjectFolderEnd);

                        _instance.ProjectGroups[groupName].Add(new ProjectSourceFolderPair(sourceProjectPath, targetDirectory));

                        iGroupProjectFolderStart = iGroupProjectFolderEnd;
                    }

                    // get new project item types
                    var iItemStart = iGroupStart;
                    while (true)
                    {
                        var iItemNextStart = optionsFileContent.IndexOfText("<project_item>", iItemStart + 1);
                        iItemStart = iItemNextStart;
                        if (iItemNextStart <= -1 || iItemStart >= iGroupEnd)
                            break;

                        var iItemEnd = optionsFileContent.IndexOfText("</project_item>", iItemStart);
                        if (iItemEnd == -1)
                            break;

                        string sourceProjectPath = optionsFileContent.GetTagValue("source_project", iItemStart, iItemEnd);
                        string targetDirectory = optionsFileContent.GetTagValue("target_folder", iItemStart, iItemEnd);
                        _instance.ProjectGroups[groupName].Add(new ProjectSourceFolderPair(sourceProjectPath, targetDirectory));

                        iItemStart = iItemEnd;
                    }

                    // Resumes the group search at this group's close, so the next "<group>" match
                    // is after it.
                    iGroupStart = iGroupEnd;
                }
            }
        }
    }

    /// <summary>
    /// Project groups are read and written only when the App flags here allow it.
    /// </summary>
    private static bool NeedCSProjects
    {
        get
        {
            return App.IsCS2PYActive && !App.IsBasicComboActive;
        }
    }

    /// <summary>
    /// Returns the live list for the group, or null for an unknown name, so callers must check for
    /// null.
    /// </summary>
    public static IReadOnlyList<ProjectSourceFolderPair> GetProjects(string groupName)
    {
        if (_instance.ProjectGroups.ContainsKey(groupName))
            return _instance.ProjectGroups[groupName];

        return null;
    }

    /// <summary>
    /// Builds a new, sorted list each time, so callers can enumerate it while groups are renamed or
    /// removed.
    /// </summary>
    public static IReadOnlyList<string> GetGroupNames
    {
        get
        {
            List<string> groupNames = new List<string>();
            foreach (string k in _instance.ProjectGroups.Keys)
                groupNames.Add(k);

            if(groupNames.Count > 0)
                groupNames.Sort();

            return groupNames;
        }
    }

    /// <summary>
    /// Returns the dictionary's live key collection, so enumerating it while groups are added,
    /// renamed or removed throws InvalidOperationException.
    /// </summary>
    public static Dictionary<string, List<ProjectSourceFolderPair>>.KeyCollection GroupNameKeys
    {
        get
        {
            return _instance.ProjectGroups.Keys;
        }
    }

    /// <summary>
    /// Does nothing if the old name is missing or the new name is already taken; the project list
    /// object itself moves unchanged to the new key.
    /// </summary>
    public static void RenameGroup(string existingGroupName, string newGroupName)
    {
        if (_instance.ProjectGroups.ContainsKey(existingGroupName) && !_instance.ProjectGroups.ContainsKey(newGroupName))
        {
            List<ProjectSourceFolderPair> boundValue = _instance.ProjectGroups[existingGroupName];
            _instance.ProjectGroups.Remove(existingGroupName);
            _instance.ProjectGroups.Add(newGroupName, boundValue);
        }
    }

    public static void RemoveGroup(string groupName)
    {
        if (_instance.ProjectGroups.ContainsKey(groupName))
            _instance.ProjectGroups.Remove(groupName);
    }

    public static bool GroupExists(string groupName)
    {
        return _instance.ProjectGroups.ContainsKey(groupName);
    }

    /// <summary>
    /// True only for an existing group with at least one project.
    /// </summary>
    public static bool GroupHasProjects(string groupName)
    {
        return _instance.ProjectGroups.TryGetValue(groupName, out var projectList) && projectList != null && projectList.Count > 0;
    }

    /// <summary>
    /// Removes the first pair whose source path matches exactly, by ordinal string equality.
    /// </summary>
    public static void RemoveFromGroup(string groupName, string projectPath)
    {
        if (_instance.ProjectGroups.ContainsKey(groupName))
        {
            foreach(ProjectSourceFolderPair projectSourceFolderPair in _instance.ProjectGroups[groupName])
            {
                if(projectSourceFolderPair.SourceProjectPath == projectPath)
                {
                    // Returning straight after Remove ends the foreach before it could go on over
                    // the list it has just changed.
                    _instance.ProjectGroups[groupName].Remove(projectSourceFolderPair);
                    return;
                }
            }
        }
    }

    public static bool IsMemberofGroup(string groupName, string projectPath)
    {
        if (_instance.ProjectGroups.ContainsKey(groupName))
            foreach (ProjectSourceFolderPair projectSourceFolderPair in _instance.ProjectGroups[groupName])
                if(projectSourceFolderPair.SourceProjectPath == projectPath)
                    return true;

        return false;
    }

    /// <summary>
    /// Adding an existing group name does nothing, so its projects are kept.
    /// </summary>
    public static void AddProjectGroup(string groupName)
    {
        if(!_instance.ProjectGroups.ContainsKey(groupName))
            _instance.ProjectGroups.Add(groupName, new List<ProjectSourceFolderPair>());
    }

    /// <summary>
    /// Creates the group if needed and skips any project whose source path is already in it.
    /// Example: adding "a.csproj" twice with different targets keeps the first target.
    /// </summary>
    public static void AddProjectToGroup(string groupName, string projectFilePath, string targetDirectory)
    {
        if (!_instance.ProjectGroups.ContainsKey(groupName))
            _instance.ProjectGroups.Add(groupName, new List<ProjectSourceFolderPair>());

        foreach (ProjectSourceFolderPair projectSourceFolderPair in _instance.ProjectGroups[groupName])
            if (projectSourceFolderPair.SourceProjectPath == projectFilePath)
                return;

        _instance.ProjectGroups[groupName].Add(new ProjectSourceFolderPair(projectFilePath, targetDirectory));
    }

    #endregion

    #region Snippet Types to Bypass

    /// <summary>
    /// Writes one &lt;type&gt; line per bypass type in list order.
    /// </summary>
    private static string SnippetBypassTypesString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <bypass_conversion_types>");

            foreach (string type in _instance.BypassConversionsTypes)
                buffer.Append("\r\n    <type>" + type + "</type>");

            buffer.Append("\r\n  </bypass_conversion_types>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// The list is replaced only when a complete section exists.
    /// </summary>
    private static void GetSnippetBypassTypes(string optionsFileContent)
    {
        int iStart = optionsFileContent.IndexOfText("<bypass_conversion_types>");
        if (iStart > -1)
        {
            int iEnd = optionsFileContent.IndexOfText("</bypass_conversion_types", iStart);
            if (iEnd > -1)
            {
                _instance.BypassConversionsTypes.Clear();

                int iTypeStart = iStart;
                while (true)
                {
                    // Searching from one past the last match is enough to move forward, because
                    // "</type>" does not contain "<type>".
                    int iTypeNextStart = optionsFileContent.IndexOfText("<type>", iTypeStart + 1);
                    iTypeStart = iTypeNextStart;
                    if (iTypeNextStart <= -1 || iTypeStart >= iEnd)
                        break;

                    int iTypeEnd = optionsFileContent.IndexOfText("</type>", iTypeStart);
                    if (iTypeEnd == -1)
                        break;

                    string type = optionsFileContent.GetTagValue("type", iTypeStart, iTypeEnd);

                    _instance.BypassConversionsTypes.Add(type);
                }
            }
        }
    }

    /// <summary>
    /// Bypass types are read and written only when one of these App flags is set.
    /// </summary>
    private static bool NeedSnippetBypassTypes
    {
        get
        {
            return App.IsToolkitActive || App.IsStronglyTypeActive || App.IsFluentActive || App.IsLINQQueryActive || App.IsRegexActive || App.IsCSLProjectConvertActive || App.IsExpressionTreeActive;
        }
    }

    public static IReadOnlyList<string> SnippetBypassTypes
    {
        get
        {
            return _instance.BypassConversionsTypes;
        }
    }

    /// <summary>
    /// The caller's list becomes the store's list, so changes the caller makes to it later are
    /// exported too.
    /// </summary>
    public static void SetSnippetBypassTypes(List<string> types)
    {
        _instance.BypassConversionsTypes = types;
    }

    #endregion

    #region Assumed Imported Namespaces

    /// <summary>
    /// Writes the namespace list in order, one &lt;namespace&gt; element per entry.
    /// </summary>
    private static string AssumedImportedNamespacesString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <assumed_imported_namespaces>");

            foreach (string namespaceName in _instance.AssumedImportedNamespaces)
                buffer.Append("\r\n    <namespace>" + namespaceName + "</namespace>");

            buffer.Append("\r\n  </assumed_imported_namespaces>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Clears and refills the list only when the section is complete, so a missing section keeps
    /// the current namespaces or defaults.
    /// </summary>
    private static void GetAssumedImportedNamespaces(string optionsFileContent)
    {
        int iStart = optionsFileContent.IndexOfText("<assumed_imported_namespaces>");
        if (iStart > -1)
        {
            int iEnd = optionsFileContent.IndexOfText("</assumed_imported_namespaces", iStart);
            if (iEnd > -1)
            {
                _instance.AssumedImportedNamespaces.Clear();

                int iNamespaceStart = iStart;
                while (true)
                {
                    int iNamespaceNextStart = optionsFileContent.IndexOfText("<namespace>", iNamespaceStart + 1);
                    iNamespaceStart = iNamespaceNextStart;
                    if (iNamespaceNextStart <= -1 || iNamespaceStart >= iEnd)
                        break;

                    int iNamespaceEnd = optionsFileContent.IndexOfText("</namespace>", iNamespaceStart);
                    if (iNamespaceEnd == -1)
                        break;

                    string namespaceName = optionsFileContent.GetTagValue("namespace", iNamespaceStart, iNamespaceEnd);

                    _instance.AssumedImportedNamespaces.Add(namespaceName);
                }
            }
        }
    }

    /// <summary>
    /// Returns the live list through a read-only type; use SetAssumedImportedNamespaces to replace
    /// it.
    /// </summary>
    public static IReadOnlyList<string> AssumedImportedNamespaces
    {
        get
        {
            return _instance.AssumedImportedNamespaces;
        }
    }

    /// <summary>
    /// The list is stored by reference, not copied.
    /// </summary>
    public static void SetAssumedImportedNamespaces(List<string> namespaces)
    {
        _instance.AssumedImportedNamespaces = namespaces;
    }

    #endregion

    #region Ignored Assemblies

    /// <summary>
    /// Writes one &lt;assembly&gt; element per ignored assembly.
    /// </summary>
    private static string IgnoredAssembliesString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <ignored_assemblies>");

            foreach (string assembly in _instance.IgnoredAssemblies)
                buffer.Append("\r\n    <assembly>" + assembly + "</assembly>");

            buffer.Append("\r\n  </ignored_assemblies>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// First moves a ':'-separated "ignored_assemblies" simple option into the list, then reads the
    /// &lt;ignored_assemblies&gt; section. This depends on GetSimpleOptions having already run on
    /// the same file.
    /// </summary>
    private static void GetIgnoredAssemblies(string optionsFileContent)
    {
        // convert to new format
        string asms = DorbevoOptions.GetSimpleOption("ignored_assemblies", "");
        // Example: a value of "a.dll: b.dll:" adds "a.dll" and "b.dll"; blank parts are skipped
        // after trimming.
        if (asms.Length > 0)
        {
            foreach (string asm in asms.SplitWithTrim(':', false))
            {
                if (asm.Trim().Length > 0)
                    _instance.IgnoredAssemblies.Add(asm.Trim());
            }
            // Removing the simple option stops the next Export from writing the old form again.
            DorbevoOptions.RemoveSimpleOption("ignored_assemblies");
        }

        // The migrated entries are appended to the current list; the section below, when present,
        // clears the list before filling it.
        int iStart = optionsFileContent.IndexOfText("<ignored_assemblies>");
        if (iStart > -1)
        {
            int iEnd = optionsFileContent.IndexOfText("</ignored_assemblies", iStart);
            if (iEnd > -1)
            {
                _instance.IgnoredAssemblies.Clear();

                int iAssemblyStart = iStart;
                while (true)
                {
                    int iAssemblyNextStart = optionsFileContent.IndexOfText("<assembly>", iAssemblyStart + 1);
                    iAssemblyStart = iAssemblyNextStart;
                    if (iAssemblyNextStart <= -1 || iAssemblyStart >= iEnd)
                        break;

                    int iAssemblyEnd = optionsFileContent.IndexOfText("</assembly>", iAssemblyStart);
                    if (iAssemblyEnd == -1)
                        break;

                    string assemblyName = optionsFileContent.GetTagValue("assembly", iAssemblyStart, iAssemblyEnd);

                    _instance.IgnoredAssemblies.Add(assemblyName);
                }
            }
        }
    }

    public static IReadOnlyList<string> IgnoredAssemblies
    {
        get
        {
            return _instance.IgnoredAssemblies;
        }
    }

    public static void SetIgnoredAssemblies(List<string> assemblies)
    {
        _instance.IgnoredAssemblies = assemblies;
    }

    /// <summary>
    /// Duplicates are not checked, so the same name can be added more than once.
    /// </summary>
    public static void AddIgnoredAssembly(string assembly)
    {
        _instance.IgnoredAssemblies.Add(assembly);
    }

    /// <summary>
    /// Uses List.Contains, which needs an exact, case-sensitive match of the name.
    /// </summary>
    public static bool AssemblyIsIgnored(string assembly)
    {
        return _instance.IgnoredAssemblies.Contains(assembly);
    }

    #endregion

    #region .Net Snippet and Folder Assemblies

    /// <summary>
    /// Writes the .NET Framework assemblies under their own section tag, so the shared
    /// &lt;assembly_name&gt; element stays apart from the .NET Core list.
    /// </summary>
    private static string NetFrameworkSnippetAssembliesString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <dotnetframework_snippet_and_folder_assemblies>");

            foreach (string assembly in _instance.NetFrameworkSnippetAssemblies)
                buffer.Append("\r\n    <assembly_name>" + assembly + "</assembly_name>");

            buffer.Append("\r\n  </dotnetframework_snippet_and_folder_assemblies>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Only &lt;assembly_name&gt; elements before this section's close are read. That bound keeps
    /// the same tag name in the Core and SDK sections out of this list.
    /// </summary>
    private static void GetNetFrameworkSnippetAssemblies(string optionsFileContent)
    {
        int iStart = optionsFileContent.IndexOfText("<dotnetframework_snippet_and_folder_assemblies>");
        if (iStart > -1)
        {
            int iEnd = optionsFileContent.IndexOfText("</dotnetframework_snippet_and_folder_assemblies", iStart);
            if (iEnd > -1)
            {
                _instance.NetFrameworkSnippetAssemblies.Clear();

                int iAssemblyStart = iStart;
                while (true)
                {
                    int iAssemblyNextStart = optionsFileContent.IndexOfText("<assembly_name>", iAssemblyStart + 1);
                    iAssemblyStart = iAssemblyNextStart;
                    if (iAssemblyNextStart <= -1 || iAssemblyStart >= iEnd)
                        break;

                    int iAssemblyEnd = optionsFileContent.IndexOfText("</assembly_name>", iAssemblyStart);
                    if (iAssemblyEnd == -1)
                        break;

                    string assemblyName = optionsFileContent.GetTagValue("assembly_name", iAssemblyStart, iAssemblyEnd);

                    _instance.NetFrameworkSnippetAssemblies.Add(assemblyName);
                }
            }
        }
    }

    /// <summary>
    /// Returns the live list through a read-only type.
    /// </summary>
    public static IReadOnlyList<string> NetFrameworkSnippetAssemblies
    {
        get
        {
            return _instance.NetFrameworkSnippetAssemblies;
        }
    }

    /// <summary>
    /// Replaces the .NET Framework snippet list, not the .NET Core one, with the caller's own list
    /// object.
    /// </summary>
    public static void SetDotNetSnippetAssemblies(List<string> dotNetAssemblies)
    {
        _instance.NetFrameworkSnippetAssemblies = dotNetAssemblies;
    }

    #endregion

    #region .Net Core Snippet and Folder Assemblies

    /// <summary>
    /// Has the same layout as the .NET Framework section but its own outer tag.
    /// </summary>
    private static string NetCoreSnippetAssembliesString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <dotnetcore_snippet_and_folder_assemblies>");

            foreach (string assembly in _instance.NetCoreSnippetAssemblies)
                buffer.Append("\r\n    <assembly_name>" + assembly + "</assembly_name>");

            buffer.Append("\r\n  </dotnetcore_snippet_and_folder_assemblies>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Reads in the same way as GetNetFrameworkSnippetAssemblies, bounded by the Core section's
    /// closing tag.
    /// </summary>
    private static void GetNetCoreSnippetAssemblies(string optionsFileContent)
    {
        int iStart = optionsFileContent.IndexOfText("<dotnetcore_snippet_and_folder_assemblies>");
        if (iStart > -1)
        {
            int iEnd = optionsFileContent.IndexOfText("</dotnetcore_snippet_and_folder_assemblies", iStart);
            if (iEnd > -1)
            {
                _instance.NetCoreSnippetAssemblies.Clear();

                int iAssemblyStart = iStart;
                while (true)
                {
                    int iAssemblyNextStart = optionsFileContent.IndexOfText("<assembly_name>", iAssemblyStart + 1);
                    iAssemblyStart = iAssemblyNextStart;
                    if (iAssemblyNextStart <= -1 || iAssemblyStart >= iEnd)
                        break;

                    int iAssemblyEnd = optionsFileContent.IndexOfText("</assembly_name>", iAssemblyStart);
                    if (iAssemblyEnd == -1)
                        break;

                    string assemblyName = optionsFileContent.GetTagValue("assembly_name", iAssemblyStart, iAssemblyEnd);

                    _instance.NetCoreSnippetAssemblies.Add(assemblyName);
                }
            }
        }
    }

    public static IReadOnlyList<string> NetCoreSnippetAssemblies
    {
        get
        {
            return _instance.NetCoreSnippetAssemblies;
        }
    }

    /// <summary>
    /// Stores the caller's list by reference.
    /// </summary>
    public static void SetNetCoreSnippetAssemblies(List<string> netCoreAssemblies)
    {
        _instance.NetCoreSnippetAssemblies = netCoreAssemblies;
    }

    #endregion

    #region .Net Framework Project SDKs

    /// <summary>
    /// Each SDK is written as an &lt;sdk&gt; block holding its name and an &lt;assemblies&gt; list
    /// of &lt;assembly_name&gt; entries, with a blank line between SDK blocks.
    /// </summary>
    private static string NetFrameworkProjectSdksString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <dotnetframework_project_sdks>");

            bool firstTime = true;
            foreach (string sdk in _instance.NetFrameworkSdks.Keys)
            {
                if (!firstTime)
                    buffer.Append("\r\n");
                else
                    firstTime = false;

                buffer.Append("\r\n    <sdk>");
                buffer.Append("\r\n      <sdk_name>" + sdk + "</sdk_name>");

                buffer.Append("\r\n      <assemblies>");
                foreach (string assembly in _instance.NetFrameworkSdks[sdk])
                    buffer.Append("\r\n        <assembly_name>" + assembly + "</assembly_name>");
                buffer.Append("\r\n      </assemblies>");

                buffer.Append("\r\n    </sdk>");
            }

            buffer.Append("\r\n  </dotnetframework_project_sdks>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Rebuilds the SDK map from nested &lt;sdk&gt; blocks and always leaves at least one SDK
    /// entry, even when the file has no such section.
    /// </summary>
    private static void GetNetFrameworkProjectSdks(string optionsFileContent)
    {
        const string sdkTag = "dotnetframework_project_sdks";

        int iSdkStart = optionsFileContent.IndexOfText("<" + sdkTag + ">");
        if (iSdkStart > -1)
        {
            int iSdkEnd = optionsFileContent.IndexOfText("</" + sdkTag, iSdkStart);
            if (iSdkEnd > -1)
            {
                // The map is cleared only when the section is complete; otherwise the existing
                // SDKs stay.
                _instance.NetFrameworkSdks.Clear();

                int iSdkKey = iSdkStart;
                while (true)
                {
                    int iKeyNextStart = optionsFileContent.IndexOfText("<sdk>", iSdkKey + 1);
                    iSdkKey = iKeyNextStart;
                    if (iKeyNextStart <= -1 || iSdkKey >= iSdkEnd)
                        break;

                    int iKeyEnd = optionsFileContent.IndexOfText("</sdk>", iSdkKey);
                    if (iKeyEnd == -1)
                        break;

                    string sdkKey = optionsFileContent.GetTagValue("sdk_name", iSdkKey, iKeyEnd);

                    // A repeated SDK name makes Dictionary.Add throw, which ends the whole import
                    // with a false result.
                    _instance.NetFrameworkSdks.Add(sdkKey, new List<string>());

                    int iAssemblyStart = iSdkKey;
                    while (true)
                    {
                        int iAssemblyNextStart = optionsFileContent.IndexOfText("<assembly_name>", iAssemblyStart + 1);
                        iAssemblyStart = iAssemblyNextStart;
                        // Assembly names are only taken up to this SDK's "</sdk>", so each list
                        // holds just its own block's entries.
                        if (iAssemblyNextStart <= -1 || iAssemblyStart >= iKeyEnd)
                            break;

                        int iAssemblyEnd = optionsFileContent.IndexOfText("</assembly_name>", iAssemblyStart);
                        if (iAssemblyEnd == -1)
                            break;

                        string sdkVaue = optionsFileContent.GetTagValue("assembly_name", iAssemblyStart, iAssemblyEnd);

                        _instance.NetFrameworkSdks[sdkKey].Add(sdkVaue);

                        iAssemblyStart = iAssemblyEnd;
                    }

                    // The next SDK search starts from this block's close.
                    iSdkKey = iKeyEnd;
                }
            }
        }

        // Example: a section with no <sdk> blocks, or no section at all with an empty map, ends
        // with a single "Microsoft.NET.Sdk" entry that has an empty list.
        if (_instance.NetFrameworkSdks.Count == 0)
            _instance.NetFrameworkSdks.Add("Microsoft.NET.Sdk", new List<string>());
    }

    /// <summary>
    /// The map is exposed read-only, but its inner List&lt;string&gt; values are the live lists and
    /// can still be changed.
    /// </summary>
    public static IReadOnlyDictionary<string, List<string>> NetFrameworkSdks
    {
        get
        {
            return _instance.NetFrameworkSdks;
        }
    }

    /// <summary>
    /// Builds a deep copy with new lists, so edits to it leave the store unchanged until the copy
    /// is passed to SetNetFrameworkSdks.
    /// </summary>
    public static Dictionary<string, List<string>> NewNetFrameworkSdkDictionary
    {
        get
        {
            Dictionary<string, List<string>> localDict = new Dictionary<string, List<string>>();
            foreach (string sdkKey in _instance.NetFrameworkSdks.Keys)
            {
                localDict.Add(sdkKey, new List<string>());
                foreach (string key in _instance.NetFrameworkSdks[sdkKey])
                    localDict[sdkKey].Add(key);
            }
            return localDict;
        }
    }

    /// <summary>
    /// Replaces the whole map with the caller's dictionary object; an empty dictionary stays empty
    /// until the next import adds the default entry.
    /// </summary>
    public static void SetNetFrameworkSdks(Dictionary<string, List<string>> sdks)
    {
        _instance.NetFrameworkSdks = sdks;
    }

    #endregion

    #region .Net Core Project SDKs

    /// <summary>
    /// Unlike the .NET Framework SDK section, each entry inside &lt;assemblies&gt; is written as
    /// &lt;path&gt;, and GetNetCoreProjectSdks reads that same element.
    /// </summary>
    private static string NetCoreProjectSdksString
    {
        get
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("\r\n  <dotnetcore_project_sdks>");

            bool firstTime = true;
            foreach (string sdk in _instance.NetCoreSdks.Keys)
            {
                if (!firstTime)
                    buffer.Append("\r\n");
                else
                    firstTime = false;

                buffer.Append("\r\n    <sdk>");
                buffer.Append("\r\n      <sdk_name>" + sdk + "</sdk_name>");

                buffer.Append("\r\n      <assemblies>");
                foreach (string path in _instance.NetCoreSdks[sdk])
                    buffer.Append("\r\n        <path>" + path + "</path>");
                buffer.Append("\r\n      </assemblies>");

                buffer.Append("\r\n    </sdk>");
            }

            buffer.Append("\r\n  </dotnetcore_project_sdks>");

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Follows the same steps as GetNetFrameworkProjectSdks but reads &lt;path&gt; elements; a
    /// duplicate SDK name also throws here.
    /// </summary>
    private static void GetNetCoreProjectSdks(string optionsFileContent)
    {
        const string sdkTag = "dotnetcore_project_sdks";

        int iSdkStart = optionsFileContent.IndexOfText("<" + sdkTag + ">");
        if (iSdkStart > -1)
        {
            int iSdkEnd = optionsFileContent.IndexOfText("</" + sdkTag, iSdkStart);
            if (iSdkEnd > -1)
            {
                _instance.NetCoreSdks.Clear();

                int iSdkKey = iSdkStart;
                while (true)
                {
                    int iKeyNextStart = optionsFileContent.IndexOfText("<sdk>", iSdkKey + 1);
                    iSdkKey = iKeyNextStart;
                    if (iKeyNextStart <= -1 || iSdkKey >= iSdkEnd)
                        break;

                    int iKeyEnd = optionsFileContent.IndexOfText("</sdk>", iSdkKey);
                    if (iKeyEnd == -1)
                        break;

                    string sdkKey = optionsFileContent.GetTagValue("sdk_name", iSdkKey, iKeyEnd);

                    _instance.NetCoreSdks.Add(sdkKey, new List<string>());

                    int iPathStart = iSdkKey;
                    while (true)
                    {
                        // Paths are bounded by this SDK's "</sdk>", so each list holds only its
                        // own block's paths.
                        int iPathNextStart = optionsFileContent.IndexOfText("<path>", iPathStart + 1);
                        iPathStart = iPathNextStart;
                        if (iPathNextStart <= -1 || iPathStart >= iKeyEnd)
                            break;

                        int iPathEnd = optionsFileContent.IndexOfText("</path>", iPathStart);
                        if (iPathEnd == -1)
                            break;

                        string sdkVaue = optionsFileContent.GetTagValue("path", iPathStart, iPathEnd);

                        _instance.NetCoreSdks[sdkKey].Add(sdkVaue);

                        iPathStart = iPathEnd;
                    }

                    iSdkKey = iKeyEnd;
                }
            }
        }

        // Makes sure at least one .NET Core SDK entry exists after every import.
        if (_instance.NetCoreSdks.Count == 0)
            _instance.NetCoreSdks.Add("Microsoft.NET.Sdk", new List<string>());
    }

    /// <summary>
    /// The map is read-only, but its lists are the live ones.
    /// </summary>
    public static IReadOnlyDictionary<string, List<string>> NetCoreSdks
    {
        get
        {
            return _instance.NetCoreSdks;
        }
    }

    /// <summary>
    /// Returns a deep copy, so changes to it are kept only once the copy is passed to
    /// SetNetCoreSdks.
    /// </summary>
    public static Dictionary<string, List<string>> NewNetCoreSdkDictionary
    {
        get
        {
            Dictionary<string, List<string>> localDict = new Dictionary<string, List<string>>();
            foreach (string sdkKey in _instance.NetCoreSdks.Keys)
            {
                localDict.Add(sdkKey, new List<string>());
                foreach (string key in _instance.NetCoreSdks[sdkKey])
                    localDict[sdkKey].Add(key);
            }
            return localDict;
        }
    }

    /// <summary>
    /// Stores the caller's dictionary by reference.
    /// </summary>
    public static void SetNetCoreSdks(Dictionary<string, List<string>> sdks)
    {
        _instance.NetCoreSdks = sdks;
    }

    #endregion

}
