/// <summary>
/// The conversion settings. Each one is a single value in DorbevoOptions' store, so it is saved
/// and loaded with the options file; the dialog's names and the converter's names reach the same
/// value. Store keys stay within 20 characters, the length the options file writes.
/// </summary>
public static class Options
{
	/// <summary>
	/// Overload resolution picks this method or the int version below by the type of the default,
	/// so Get("use_tabs", false) reads a Boolean and Get("number_of_spaces", 4) reads an integer;
	/// the default is handed to DorbevoOptions along with the key.
	/// </summary>
	private static bool Get(string key, bool defaultValue) => DorbevoOptions.GetAsBool(key, defaultValue);

	private static int Get(string key, int defaultValue) => DorbevoOptions.GetAsInt(key, defaultValue);

	/// <summary>
	/// The default's name is passed to GetSimpleOption as its fallback text, so that fallback
	/// parses back to the default itself. Enum.TryParse here matches names case-sensitively and
	/// also accepts numeric text, so "1" gives RemoveRegion. Text that does not parse returns the
	/// default.
	/// </summary>
	private static T GetEnum<T>(string key, T defaultValue) where T : struct => System.Enum.TryParse(DorbevoOptions.GetSimpleOption(key, defaultValue.ToString()), out T value) ? value : defaultValue;

	public static class Dest
	{
		public static bool UseSlashNLineEndings { get => Get("slash_n_endings", false); set => DorbevoOptions.SetSimpleOption("slash_n_endings", value); }
		public static int NumberOfSpaces { get => Get("number_of_spaces", 4); set => DorbevoOptions.SetSimpleOption("number_of_spaces", value); }
		public static bool UseTabs { get => Get("use_tabs", false); set => DorbevoOptions.SetSimpleOption("use_tabs", value); }
		public static bool CopyNonCodeFiles { get => Get("copy_non_code_files", false); set => DorbevoOptions.SetSimpleOption("copy_non_code_files", value); }
	}

	public static class Region
	{
		public static RegionHandlingOption RegionHandling { get => GetEnum("region_handling", RegionHandlingOption.CommentRegion); set => DorbevoOptions.SetSimpleOption("region_handling", value); }
		public static bool GenerateMainFunction { get => Get("generate_main", true); set => DorbevoOptions.SetSimpleOption("generate_main", value); }
	}

	public static class Python
	{
		public static int PrivateUnderscores { get => Get("private_underscores", 1); set => DorbevoOptions.SetSimpleOption("private_underscores", value); }
		public static bool IncludeTypeHints { get => Get("type_hints", false); set => DorbevoOptions.SetSimpleOption("type_hints", value); }
		/// <summary>
		/// AddTypeHints here, Default.AddTypeHints and Current.AddTypeHints are read-only views of
		/// the type_hints key. Setting IncludeTypeHints changes all three, and all three are false
		/// by default.
		/// </summary>
		public static bool AddTypeHints => IncludeTypeHints;
		public static bool LimitOptionalTypeHintsToOuterLevel { get => Get("limit_type_hints", true); set => DorbevoOptions.SetSimpleOption("limit_type_hints", value); }
		public static bool ConstantsAllCaps { get => Get("constants_all_caps", true); set => DorbevoOptions.SetSimpleOption("constants_all_caps", value); }
		public static bool EnumItemsAllCaps { get => Get("enum_items_all_caps", true); set => DorbevoOptions.SetSimpleOption("enum_items_all_caps", value); }
		public static bool ConvertToMatchCase { get => Get("match_case", false); set => DorbevoOptions.SetSimpleOption("match_case", value); }
		public static bool UseMatchStatement => ConvertToMatchCase;
		/// <summary>
		/// Reads limit_type_hints, the key behind LimitOptionalTypeHintsToOuterLevel, so it is true
		/// unless that setting is turned off.
		/// </summary>
		public static bool NonNullableTypeArguments => LimitOptionalTypeHintsToOuterLevel;
	}

	public static class Miscellaneous
	{
		public static bool BypassAssemblyResolutionDialogs { get => Get("bypass_asm_dialogs", false); set => DorbevoOptions.SetSimpleOption("bypass_asm_dialogs", value); }
	}

	public static class Other
	{
		public static bool InsertForLoopEndingConditionVariable { get => Get("for_loop_end_var", false); set => DorbevoOptions.SetSimpleOption("for_loop_end_var", value); }
		public static bool AssumeOptionStrictOn { get => Get("option_strict_on", false); set => DorbevoOptions.SetSimpleOption("option_strict_on", value); }
		public static bool AssumeOptionInferOn { get => Get("option_infer_on", true); set => DorbevoOptions.SetSimpleOption("option_infer_on", value); }
	}

	public static class Settings
	{
		/// <summary>
		/// Reads number_of_spaces through Dest, so it is 4 until NumberOfSpaces is set.
		/// </summary>
		public static int SpaceIndent => Dest.NumberOfSpaces;
		public static string HeaderComment { get => DorbevoOptions.GetSimpleOption("header_comment", ""); set => DorbevoOptions.SetSimpleOption("header_comment", value); }
	}

	public static class Conversion
	{
		/// <summary>
		/// AddMainCall and RegionHandling here only read the Region settings: generate_main, true
		/// by default, and region_handling.
		/// </summary>
		public static bool AddMainCall => Region.GenerateMainFunction;
		public static RegionHandlingOption RegionHandling => Region.RegionHandling;
	}

	public static class Default
	{
		public static bool AddTypeHints => Python.IncludeTypeHints;
		public static bool UsePythonMatch => Python.ConvertToMatchCase;
	}

	public static class Current
	{
		public static bool AddTypeHints => Python.IncludeTypeHints;
		public static bool SkipRefArgumentsInSelectCase { get => Get("skip_ref_args_case", false); set => DorbevoOptions.SetSimpleOption("skip_ref_args_case", value); }
	}

	public static class Instance
	{
		public static TargetFramework FrameworkForProject { get => GetEnum("framework", TargetFramework.DotNetFramework); set => DorbevoOptions.SetSimpleOption("framework", value); }
	}
}

/// <summary>
/// Comment has the same underlying value, 0, as CommentRegion, so a stored "Comment" parses to
/// CommentRegion.
/// </summary>
public enum RegionHandlingOption
{
	CommentRegion,
	RemoveRegion,
	Comment = CommentRegion
}

/// <summary>
/// DotNetFramework is value 0 and is the default for the framework key.
/// </summary>
public enum TargetFramework
{
	DotNetFramework,
	DotNetCore
}
