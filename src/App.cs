/*
 * Holds the program-wide settings of one converter edition and its licensing state. Read-only
 * flags pick the edition, source language and target language. The naming, help, language and
 * extension properties derive from those flags through ordered if-chains, so the first flag that
 * is on wins. Licensing loads and saves a key, user and start tick count through mzRegistry,
 * validates them, and works out expiry from those ticks, the key's date data and the fixed build
 * ticks. The free-edition limit wraps over-limit output in comment banners, and a few static
 * fields track whether custom node conversion is running and which nodes it left unconverted.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using Language = CodeLanguage;

public static partial class App
{
	public const string Version = "23.3.26";
	/// <summary>
	/// Value that the decoded LimitedMilestone must match; IsLimitedInput also uses it as the width
	/// of the '=' banner bars.
	/// </summary>
	private const int ExpectedLimitedMilestone = 100;
	/// <summary>
	/// Sentinel held in licenseKey when no key is stored: IsRegistered treats it like an empty key,
	/// and RestoreRegistration uses it as the default when the registry entry is absent.
	/// </summary>
	private const string NotLicensedString = "missing";

	internal static string StartupArgument;
	/// <summary>
	/// Set by IsLimitedInput once an input passes the limit; nothing in this class clears it.
	/// </summary>
	public static bool LimitedExceeded;
	internal static string StartupMessage;
	/// <summary>
	/// Chooses the subscription ending in LimitedInputMessage instead of the free-edition ending.
	/// </summary>
	public static bool IsSubscription;
	internal static bool StartupFlag;

	public static bool LimitedVersion = true;
	/// <summary>
	/// Edition flags: of these XToY and Instant flags only VBToPythonVersion is true in this build,
	/// and ProductName and HelpPathFileName test them in one fixed order.
	/// </summary>
	public static readonly bool JavaToPythonVersion = false;
	public static readonly bool InstantCSharpVersion = false;
	public static readonly bool InstantVBVersion = false;
	public static readonly bool CPlusToCSharpVersion = false;
	public static readonly bool CPlusToJavaVersion = false;
	public static readonly bool CPlusToVBVersion = false;
	public static readonly bool CPlusToPythonVersion = false;
	public static readonly bool JavaToCSharpVersion = false;
	public static readonly bool JavaToCPlusVersion = false;
	public static readonly bool JavaToVBVersion = false;
	public static readonly bool CSharpToCPlusVersion = false;
	public static readonly bool CSharpToJavaVersion = false;
	public static readonly bool CSharpToPythonVersion = false;
	public static readonly bool VBToCPlusVersion = false;
	public static readonly bool VBToJavaVersion = false;
	public static readonly bool VBToPythonVersion = true;
	/// <summary>
	/// Source flags (…Code) and target flags (…Conversion) drive SourceCode, TargetCode and the
	/// string and extension properties, giving VB source and Python target here.
	/// </summary>
	public static readonly bool VBCode = true;
	public static readonly bool CPlusCode = false;
	public static readonly bool JavaCode = false;
	public static readonly bool CSharpCode = false;
	public static readonly bool VBConversion = false;
	public static readonly bool CPlusConversion = false;
	public static readonly bool JavaConversion = false;
	public static readonly bool CSharpConversion = false;
	public static readonly bool PythonConversion = true;
	/// <summary>
	/// Static readonly initializers run top to bottom, so each derived flag must be declared after
	/// the flags it reads, or it would see their default false.
	/// </summary>
	public static readonly bool NetCode = CSharpCode || VBCode;
	public static readonly bool CPlusToNetVersion = CPlusToCSharpVersion || CPlusToVBVersion;
	public static readonly bool JavaToNetVersion = JavaToCSharpVersion || JavaToVBVersion;
	public static readonly bool NetToJavaVersion = CSharpToJavaVersion || VBToJavaVersion;
	public static readonly bool NetToCPlusVersion = CSharpToCPlusVersion || VBToCPlusVersion;
	public static readonly bool NetToPythonVersion = CSharpToPythonVersion || VBToPythonVersion;
	public static readonly bool NetConversion = CSharpConversion || VBConversion;
	public static readonly bool UsesVB = VBCode || VBConversion;
	public static readonly bool UsesCPlus = CPlusCode || CPlusConversion;
	public static readonly bool UsesJava = JavaCode || JavaConversion;
	public static readonly bool UsesCSharp = CSharpCode || CSharpConversion;
	/// <summary>
	/// Set only by the seven editions listed here; no CPlusTo or Python edition sets it.
	/// </summary>
	public static readonly bool JavaOrCPlusVersion = JavaToCSharpVersion || JavaToVBVersion || CSharpToJavaVersion || VBToJavaVersion || JavaToCPlusVersion || CSharpToCPlusVersion || VBToCPlusVersion;
	/// <summary>
	/// Features of the other editions; the options file keeps their sections only where one is on.
	/// </summary>
	public static readonly bool IsCS2PYActive = CSharpToPythonVersion;
	/// <summary>
	/// These stay false in this build, and so does IsCS2PYActive above, because
	/// CSharpToPythonVersion is off.
	/// </summary>
	public static readonly bool IsBasicComboActive = false;
	public static readonly bool IsToolkitActive = false;
	public static readonly bool IsStronglyTypeActive = false;
	public static readonly bool IsFluentActive = false;
	public static readonly bool IsLINQQueryActive = false;
	public static readonly bool IsRegexActive = false;
	public static readonly bool IsCSLProjectConvertActive = false;
	public static readonly bool IsExpressionTreeActive = false;
	/// <summary>
	/// True when no C-style language is source or target; with VB source and Python target it is
	/// true here.
	/// </summary>
	public static readonly bool IgnoreBlockComments = !UsesCSharp && !UsesJava && !UsesCPlus;
	/// <summary>
	/// Used with " Inc" as the vendor folder name in UserDataFolder.
	/// </summary>
	public static string CompanyName => "Corvane Labs";

	public static string ProductName
	{
		get
		{
			// Tested in the same order as HelpPathFileName; with no edition flag on, the name is
			// empty, and so is the folder name UserDataFolder builds from it.
			if (CPlusToCSharpVersion)
				return "C++ to C# Converter";
			else if (CPlusToJavaVersion)
				return "C++ to Java Converter";
			else if (CPlusToVBVersion)
				return "C++ to VB Converter";
			else if (CPlusToPythonVersion)
				return "C++ to Python Converter";
			else if (CSharpToCPlusVersion)
				return "C# to C++ Converter";
			else if (CSharpToJavaVersion)
				return "C# to Java Converter";
			else if (CSharpToPythonVersion)
				return "C# to Python Converter";
			else if (InstantCSharpVersion)
				return "Instant C#";
			else if (InstantVBVersion)
				return "Instant VB";
			else if (JavaToCPlusVersion)
				return "Java to C++ Converter";
			else if (JavaToCSharpVersion)
				return "Java to C# Converter";
			else if (JavaToVBVersion)
				return "Java to VB Converter";
			else if (JavaToPythonVersion)
				return "Java to Python Converter";
			else if (VBToCPlusVersion)
				return "VB to C++ Converter";
			else if (VBToJavaVersion)
				return "VB to Java Converter";
			else if (VBToPythonVersion)
				return "VB to Python Converter";
			return "";
		}
	}
	/// <summary>
	/// The help pages lie in the executable's folder, wherever the program was started from.
	/// </summary>
	private static string baseDir => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

	public static string HelpPathFileName
	{
		get
		{
			// Each help file sits directly in baseDir, joined with a backslash that HelpFilePath
			// converts for the running system; with no edition flag on, the result is empty.
			if (CPlusToCSharpVersion)
				return App.baseDir + @"\cplusplus-to-csharp-help.html";
			else if (CPlusToJavaVersion)
				return App.baseDir + @"\cplusplus-to-java-help.html";
			else if (CPlusToVBVersion)
				return App.baseDir + @"\cplusplus-to-vb-help.html";
			else if (CPlusToPythonVersion)
				return App.baseDir + @"\cplusplus-to-python-help.html";
			else if (CSharpToCPlusVersion)
				return App.baseDir + @"\csharp-to-cplusplus-help.html";
			else if (CSharpToJavaVersion)
				return App.baseDir + @"\csharp-to-java-help.html";
			else if (CSharpToPythonVersion)
				return App.baseDir + @"\csharp-to-python-help.html";
			else if (InstantCSharpVersion)
				return App.baseDir + @"\instant-csharp-help.html";
			else if (InstantVBVersion)
				return App.baseDir + @"\instant-vb-help.html";
			else if (JavaToCPlusVersion)
				return App.baseDir + @"\java-to-cplusplus-help.html";
			else if (JavaToCSharpVersion)
				return App.baseDir + @"\java-to-csharp-help.html";
			else if (JavaToVBVersion)
				return App.baseDir + @"\java-to-vb-help.html";
			else if (JavaToPythonVersion)
				return App.baseDir + @"\java-to-python-help.html";
			else if (VBToCPlusVersion)
				return App.baseDir + @"\vb-to-cplusplus-help.html";
			else if (VBToJavaVersion)
				return App.baseDir + @"\vb-to-java-help.html";
			else if (VBToPythonVersion)
				return App.baseDir + @"\vb-to-python-help.html";
			return "";
		}
	}

	/// <summary>
	/// Decoded lazily and cached in _LimitedMilestone, where zero means not yet decoded; int.Parse
	/// throws if the decoded text is not a number, and nothing here catches that.
	/// </summary>
	private static int LimitedMilestone
	{
		get
		{
			if (_LimitedMilestone == 0)
				_LimitedMilestone = int.Parse(StringProtection.Decode(StringProtection.Unscramble("goezWzaotioD")));
			return _LimitedMilestone;
		}
	}
	private static int _LimitedMilestone;

	[DebuggerHidden()]
	public static string LimitedInputMessage
	{
		get
		{
			// Rebuilt on each read from UtilityLang fragments, ProductName and the limit;
			// IsSubscription picks which ending is appended.
			string message = "The " + UtilityLang.FreeFilter() + " of " + App.ProductName + " " + UtilityLang.FilterRestrictsTo() + " to " + LimitedMilestone.ToString() + " ";
			if (IsSubscription)
				return message + UtilityLang.SubscriptionFilterEnd() + ".";
			return message + UtilityLang.FreeFilterEnd() + ".";
		}
	}

	/// <summary>
	/// Returns true when the caller should treat the input as over the limit. If the decoded limit
	/// differs from ExpectedLimitedMilestone, every call returns true without touching output or
	/// LimitedExceeded.
	/// </summary>
	[DebuggerHidden()]
	internal static bool IsLimitedInput(int size, StringBuilder output)
	{
		if (LimitedMilestone != ExpectedLimitedMilestone)
			return true;
		// Only sizes strictly above the limit count, and the limit equals ExpectedLimitedMilestone
		// here: size 100 passes, size 101 is wrapped.
		if (size > LimitedMilestone)
		{
			LimitedExceeded = true;
			int barSize = ExpectedLimitedMilestone;
			// Header banner: an '=' bar, the limit message, the price link and a closing bar, each
			// line prefixed by CodeComment.LinePrefix so it reads as comments in the output. It is
			// inserted at the front and a similar footer is appended, so the converted code ends
			// up between them.
			string watermark = CodeComment.LinePrefix + "".PadRight(barSize, '=') + "\r\n" + CodeComment.LinePrefix + LimitedInputMessage + "\r\n\r\n" + CodeComment.LinePrefix + UtilityLang.MoreInfoAt() + ":\r\n" + CodeComment.LinePrefix + UtilityLib.PriceURLString + "\r\n" + CodeComment.LinePrefix + "".PadRight(barSize, '=') + "\r\n\r\n";
			output.Insert(0, watermark);
			string additionalWatermark = "\r\n\r\n" + CodeComment.LinePrefix + "".PadRight(barSize, '=') + "\r\n" + CodeComment.LinePrefix + UtilityLang.FreeEditionNotice() + " of " + App.ProductName + ".\r\n\r\n" + CodeComment.LinePrefix + UtilityLang.MoreInfoAt() + ":\r\n" + CodeComment.LinePrefix + UtilityLib.PriceURLString + "\r\n" + CodeComment.LinePrefix + "".PadRight(barSize, '=') + "\r\n";
			output.Append(additionalWatermark);
			return true;
		}

		return false;
	}

	public static string HelperClassPackageName => "corvane";
	/// <summary>
	/// Latches customConversionEverInUse; nothing in this class clears it, so
	/// IsCustomConversionInUse stays true even after StopConsideringTimeSavings.
	/// </summary>
	public static void SetCustomConversionInUse()
	{
		customConversionEverInUse = true;
	}

	public static bool IsCustomConversionInUse
	{
		get
		{
			// True while a run is active, meaning after StartConsideringTimeSavings and before
			// StopConsideringTimeSavings, or at any time once SetCustomConversionInUse has been
			// called.
			if (customConversionInUse || customConversionEverInUse)
				return true;
			return false;
		}
	}

	internal static bool HasCustomUnConvertedNodes
	{
		get
		{
			return customUnconvertedNodes;
		}
	}

	/// <summary>
	/// Records one unconverted node. The two lists grow in step, so index i of each describes the
	/// same node, and duplicates are kept.
	/// </summary>
	internal static void AddCustomUnConvertedNode(string node, string symbol)
	{
		customUnconvertedNodes = true;
		UnconvertedCustomNodeSyntax.Add(node);
		UnconvertedCustomNodeSymbols.Add(symbol);
	}

	/// <summary>
	/// Hands out the live list rather than a copy, so a caller holding it sees it emptied by
	/// StopConsideringTimeSavings.
	/// </summary>
	public static IReadOnlyList<string> CustomUnConvertedNodeSyntaxValues
	{
		get
		{
			return UnconvertedCustomNodeSyntax;
		}
	}

	public static IReadOnlyList<string> CustomUnConvertedNodeSymbolValues
	{
		get
		{
			return UnconvertedCustomNodeSymbols;
		}
	}

	/// <summary>
	/// Marks a custom conversion as running and sets forceRefresh once more than five seconds have
	/// passed since the first Start of the current run. The stamp is set only by that first call
	/// and not updated later, so calls at 0 s, 3 s and 7 s give false, false, true.
	/// </summary>
	public static void StartConsideringTimeSavings(out bool forceRefresh)
	{
		forceRefresh = false;
		customConversionInUse = true;
		if (! lastConversionTime.HasValue)
			lastConversionTime = DateTime.Now;
		else if ((DateTime.Now - lastConversionTime.Value).TotalSeconds > 5)
			forceRefresh = true;
		ConvertNodeOnClick.SetProcessing();
	}

	/// <summary>
	/// Ends the run: clearing lastConversionTime makes the next Start open a new timing window, and
	/// both node lists and the unconverted flag are reset together; customConversionEverInUse is
	/// left set.
	/// </summary>
	public static void StopConsideringTimeSavings()
	{
		customConversionInUse = false;
		lastConversionTime = null;
		customUnconvertedNodes = false;
		UnconvertedCustomNodeSyntax.Clear();
		UnconvertedCustomNodeSymbols.Clear();
	}

	/// <summary>
	/// Formatted with the current culture's long date pattern.
	/// </summary>
	public static string BuildDateString => "Current version date: " + new DateTime(buildTicks).ToLongDateString();
	/// <summary>
	/// False for the empty key held before RestoreRegistration runs and for the sentinel; any other
	/// text counts, whether or not it is valid.
	/// </summary>
	public static bool IsRegistered => licenseKey.Length > 0 && licenseKey != NotLicensedString;

	[DebuggerHidden()]
	public static string LicenseKey => licenseKey;

	[DebuggerHidden()]
	public static string LicenseUser => licenseUser;

	[DebuggerHidden()]
	public static void SaveRegistration()
	{
		// Sets the removal flag and records the current key as rejected before
		// RemoveOldRegistration resets licenseKey to the sentinel; reversing the order would
		// record the sentinel instead. Afterwards IsValidLicense refuses that key and
		// RemoveRegistration makes RestoreRegistration fail for any key.
		mzRegistry.SaveBool(UtilityLang.Section(), true);
		mzRegistry.SaveString(UtilityLang.RejectedLicenseKeyEntry(), licenseKey);
		RemoveOldRegistration();
	}

	/// <summary>
	/// Reads the flag written by SaveRegistration; false when the entry is absent.
	/// </summary>
	[DebuggerHidden()]
	public static bool RemoveRegistration => mzRegistry.RestoreBool(UtilityLang.Section(), false);

	[DebuggerHidden()]
	private static void RemoveOldRegistration()
	{
		// Resets the in-memory key, user and ticks, then deletes the stored key, user and both
		// tick entries.
		licenseKey = NotLicensedString;
		licenseUser = "";
		licenseTicks = 0;
		mzRegistry.RemoveString(UtilityLang.LicenseKeyEntry());
		mzRegistry.RemoveString(UtilityLang.LicenseUserEntry());
		mzRegistry.RemoveString(UtilityLang.LicenseTicksEntry());
		mzRegistry.RemoveString(UtilityLang.LicenseTicksTestEntry());
	}

	/// <summary>
	/// Returns true only when a key is stored, removal was not requested, the key passes
	/// IsValidLicense and it has not expired. An invalid key is handed back in userName and its
	/// registration is wiped; on the other false paths userName stays empty and the loaded key and
	/// user remain set.
	/// </summary>
	[DebuggerHidden()]
	public static bool RestoreRegistration(out string userName)
	{
		userName = "";
		licenseUser = mzRegistry.RestoreString(UtilityLang.LicenseUserEntry(), "");
		licenseKey = mzRegistry.RestoreString(UtilityLang.LicenseKeyEntry(), NotLicensedString);
		if (licenseKey == NotLicensedString)
			return false;
		if (RemoveRegistration)
			return false;
		if (! IsValidLicense(licenseKey, licenseUser))
		{
			userName = licenseKey;
			RemoveOldRegistration();
			return false;
		}

		licenseTicks = mzRegistry.RestoreLong(UtilityLang.LicenseTicksEntry(), 0L);
		// When the main ticks entry is zero, the test entry is read instead; a positive value
		// there is moved to the main entry and deleted, so the move happens at most once.
		if (licenseTicks == 0)
		{
			licenseTicks = mzRegistry.RestoreLong(UtilityLang.LicenseTicksTestEntry(), 0L);
			if (licenseTicks > 0)
			{
				mzRegistry.SaveLong(UtilityLang.LicenseTicksEntry(), licenseTicks);
				mzRegistry.RemoveString(UtilityLang.LicenseTicksTestEntry());
			}
		}

		if (IsExpiredLicense)
			return false;
		return true;
	}

	[DebuggerHidden()]
	public static void StoreRegistration(string key, string user)
	{
		// Registers the key with the current time as its start ticks, in memory and in the
		// registry; no validation happens here.
		licenseKey = key;
		licenseUser = user;
		licenseTicks = DateTime.Now.Ticks;
		mzRegistry.SaveString(UtilityLang.LicenseKeyEntry(), licenseKey);
		mzRegistry.SaveString(UtilityLang.LicenseUserEntry(), licenseUser);
		mzRegistry.SaveLong(UtilityLang.LicenseTicksEntry(), licenseTicks);
	}

	/// <summary>
	/// Parses the user text as a number and checks it against the key's inclusive range: 10..20
	/// accepts 10 and 20 and rejects 21. A non-positive bound or non-integer user text returns
	/// true.
	/// </summary>
	[DebuggerHidden()]
	private static bool IsWithinLicenseRange(string license, string user)
	{
		int minimum;
		int maximum;
		UtilityLib.RetrieveLicenseRange(license, out minimum, out maximum);
		if (minimum <= 0 || maximum <= 0)
			return true;
		int number;
		if (! int.TryParse(user, out number))
			return true;
		return number >= minimum && number <= maximum;
	}

	[DebuggerHidden()]
	private static bool IsValidLicense(string license, string user)
	{
		// Checks in order: non-empty, not the recorded rejected key, not revoked, then
		// StringProtection.IsValidKey. A revoked key is recorded as rejected, so the next check
		// stops at the second step.
		if (license.Length == 0)
			return false;
		if (mzRegistry.RestoreString(UtilityLang.RejectedLicenseKeyEntry(), "") == license)
			return false;
		if (UtilityLib.IsRevokedLicense(license, user))
		{
			mzRegistry.SaveString(UtilityLang.RejectedLicenseKeyEntry(), license);
			return false;
		}

		return StringProtection.IsValidKey(license);
	}

	[DebuggerHidden()]
	public static DateTime ExpirationDate
	{
		get
		{
			// The term runs one year from a start point. That start is the stored ticks when
			// positive and earlier than the key's date ticks, else the key's date ticks; for
			// example, stored day 10 and key day 40 give day 10 plus a year. Keys without date
			// ticks that may be subscriptions use the stored ticks; everything else gives
			// DateTime.MinValue.
			if (IsRegistered)
			{
				bool perpetual;
				bool potentialSubscription;
				long expireTicks = UtilityLib.RetrieveDateData(licenseKey, out perpetual, out potentialSubscription);
				if (expireTicks > 0)
				{
					if (licenseTicks > 0 && licenseTicks < expireTicks)
					{
						return new DateTime(licenseTicks + OneYearTicks);
					}

					return new DateTime(expireTicks + OneYearTicks);
				}

				if (potentialSubscription)
					return new DateTime(licenseTicks + OneYearTicks);
			}
			return DateTime.MinValue;
		}
	}

	[DebuggerHidden()]
	public static string ExpirationMessage
	{
		get
		{
			// MinValue means no expiry to report; the tense comes from IsExpiredLicense, not from
			// comparing the date with now.
			DateTime expireDate = ExpirationDate;
			if (expireDate == DateTime.MinValue)
				return "";
			if (IsExpiredLicense)
				return "Your one-year subscription license expired on " + expireDate.ToLongDateString() + ".";
			return "Your one-year subscription license expires on " + expireDate.ToLongDateString() + ".";
		}
	}

	/// <summary>
	/// True when UtilityLib.FutureTicks is later than the build ticks.
	/// </summary>
	[DebuggerHidden()]
	public static bool IsFutureCodeModule => UtilityLib.FutureTicks > buildTicks;

	[DebuggerHidden()]
	public static bool IsFutureModuleAfterGracePeriod
	{
		get
		{
			// Same test as IsFutureCodeModule with three days of grace after the build date.
			DateTime date = new DateTime(buildTicks);
			DateTime dateRelease = date.AddDays(3.0);
			return UtilityLib.FutureTicks > dateRelease.Ticks;
		}
	}

	/// <summary>
	/// Length of the calendar year starting now, so 365 or 366 days of ticks depending on leap
	/// days.
	/// </summary>
	private static long OneYearTicks
	{
		get
		{
			DateTime future = DateTime.Now;
			future = future.AddYears(1);
			return future.Ticks - DateTime.Now.Ticks;
		}
	}

	/// <summary>
	/// About one day of ticks, used as the grace margin in IsExpiredLicense.
	/// </summary>
	private static long OneDayTicks
	{
		get
		{
			DateTime future = DateTime.Now;
			future = future.AddDays(1.0);
			return future.Ticks - DateTime.Now.Ticks;
		}
	}

	/// <summary>
	/// Length of the month starting now, between 28 and 31 days of ticks; used as the grace margin
	/// in IsBackwardsSubscriptionLicense.
	/// </summary>
	private static long OneMonthTicks
	{
		get
		{
			DateTime future = DateTime.Now;
			future = future.AddMonths(1);
			return future.Ticks - DateTime.Now.Ticks;
		}
	}

	[DebuggerHidden()]
	public static bool IsExpiredLicense
	{
		get
		{
			// Archive keys never expire, and unregistered state gives false. With positive start
			// ticks, the license expires when UtilityLib.FutureDate (if set) or the build date
			// lies beyond start + one year + one day.
			if (IsRegistered)
			{
				if (UtilityLib.IsArchiveKey)
					return false;
				if (licenseTicks > 0)
				{
					if (UtilityLib.FutureDate != DateTime.MinValue)
					{
						if (UtilityLib.FutureDate.Ticks > licenseTicks + OneYearTicks + OneDayTicks)
							return true;
					}
					// For example, with a start on day 0, a build dated day 360 still works, while
					// one dated day 400 (past 365 + 1) is expired.
					if (buildTicks > licenseTicks + OneYearTicks + OneDayTicks)
						return true;
				}
				if (IsBackwardsSubscriptionLicense(licenseKey))
					return true;
			}
			return false;
		}
	}

	[DebuggerHidden()]
	public static bool IsSubscriptionLicense(string license, string user)
	{
		// IsValidLicense runs first and can record a revoked key as rejected as a side effect,
		// even when the result is false for another reason.
		return IsValidLicense(license, user) && IsWithinLicenseRange(license, user) && !RemoveRegistration;
	}

	[DebuggerHidden()]
	private static bool IsBackwardsSubscriptionLicense(string license)
	{
		bool perpetual;
		bool potentialSubscription;
		// With date ticks in the key, true once FutureDate (if set) or the build date is past key
		// date + one year + one month; without date ticks, true only for perpetual keys.
		long expireTicks = UtilityLib.RetrieveDateData(license, out perpetual, out potentialSubscription);
		if (expireTicks > 0)
		{
			if (UtilityLib.FutureDate != DateTime.MinValue)
			{
				if (UtilityLib.FutureDate.Ticks > expireTicks + OneYearTicks + OneMonthTicks)
					return true;
			}
			if (buildTicks > expireTicks + OneYearTicks + OneMonthTicks)
				return true;
			return false;
		}
		if (perpetual)
			return true;
		return false;
	}

	public static Language SourceCode
	{
		get
		{
			// The first source flag that is on wins; FooCode when none is.
			if (CSharpCode)
				return Language.CSharpCode;
			else if (VBCode)
				return Language.VBCode;
			else if (JavaCode)
				return Language.JavaCode;
			else if (CPlusCode)
				return Language.CPlusCode;
			return Language.FooCode;
		}
	}

	public static Language TargetCode
	{
		get
		{
			// Unlike SourceCode, this also checks Python, since Python appears only as a target.
			if (CSharpConversion)
				return Language.CSharpCode;
			else if (VBConversion)
				return Language.VBCode;
			else if (JavaConversion)
				return Language.JavaCode;
			else if (CPlusConversion)
				return Language.CPlusCode;
			else if (PythonConversion)
				return Language.PythonCode;
			return Language.FooCode;
		}
	}

	public static string SourceStr
	{
		get
		{
			if (CSharpCode)
				return "C#";
			else if (VBCode)
				return "VB";
			else if (JavaCode)
				return "Java";
			else if (CPlusCode)
				return "C++";
			return "";
		}
	}

	public static string TargetStr
	{
		get
		{
			if (CSharpConversion)
				return "C#";
			else if (VBConversion)
				return "VB";
			else if (JavaConversion)
				return "Java";
			else if (CPlusConversion)
				return "C++";
			else if (PythonConversion)
				return "Python";
			return "";
		}
	}

	public static string SourceFileExt
	{
		get
		{
			// C++ gives the same empty string as no flag, so callers cannot tell those two apart
			// by extension.
			if (CSharpCode)
				return ".cs";
			else if (VBCode)
				return ".vb";
			else if (JavaCode)
				return ".java";
			else if (CPlusCode)
				return "";
			return "";
		}
	}

	public static string TargetFileExt
	{
		get
		{
			if (CSharpConversion)
				return ".cs";
			else if (VBConversion)
				return ".vb";
			else if (JavaConversion)
				return ".java";
			else if (CPlusConversion)
				return "";
			else if (PythonConversion)
				return ".py";
			return "";
		}
	}

	public static string SourceProjFileExt
	{
		get
		{
			// Only the .NET languages have a project extension; the others give empty.
			if (CSharpCode)
				return ".csproj";
			else if (VBCode)
				return ".vbproj";
			return "";
		}
	}

	public static string TargetProjFileExt
	{
		get
		{
			if (CSharpConversion)
				return ".csproj";
			else if (VBConversion)
				return ".vbproj";
			return "";
		}
	}

	/// <summary>
	/// Starts empty, so IsRegistered is false before RestoreRegistration; RemoveOldRegistration
	/// sets the sentinel instead.
	/// </summary>
	private static string licenseKey = "";
	private static string licenseUser = "";
	/// <summary>
	/// Start of the license term in DateTime ticks; zero skips the start-based checks in
	/// IsExpiredLicense.
	/// </summary>
	private static long licenseTicks;
	/// <summary>
	/// Fixed build timestamp in ticks, compared with license dates to decide expiry and used by the
	/// future-module checks.
	/// </summary>
	private static readonly long buildTicks = 638154379810836263L;
	public static DateTime BuildDate => new DateTime(buildTicks);
	/// <summary>
	/// Parallel lists filled by AddCustomUnConvertedNode and emptied by StopConsideringTimeSavings.
	/// </summary>
	private static readonly List<string> UnconvertedCustomNodeSyntax = new List<string>();
	private static readonly List<string> UnconvertedCustomNodeSymbols = new List<string>();
	/// <summary>
	/// Null means no timing window is open.
	/// </summary>
	private static DateTime? lastConversionTime;
	private static bool customConversionEverInUse;
	private static bool customConversionInUse;
	private static bool customUnconvertedNodes;

	public static string SourceLanguageName => SourceStr;
	public static string TargetLanguageName => TargetStr;
	// HelpPathFileName joins with '\\'; other systems take their own separator.
	public static string HelpFilePath => HelpPathFileName.Replace('\\', Path.DirectorySeparatorChar);
	public static string UserProfile => UserDataFolder;

	/// <summary>
	/// Cached result: if no base folder is found it stays null, so the lookup runs again on each
	/// read.
	/// </summary>
	private static string userDataFolder;
	public static string UserDataFolder
	{
		get
		{
			if (userDataFolder != null)
				return userDataFolder;
			// Appended to whichever base folder is found: separator, CompanyName plus " Inc",
			// separator, ProductName.
			string subFolders = Path.DirectorySeparatorChar.ToString() + CompanyName + " Inc" + Path.DirectorySeparatorChar.ToString() + ProductName;
			bool notFoundInRoaming = false;
			try
			{
				// Tries roaming, then local, then machine-wide application data; an empty path or
				// an exception moves to the next, and if all three fail the result is null.
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				if (string.IsNullOrEmpty(folder))
				{
					notFoundInRoaming = true;
				}
				else
				{
					userDataFolder = folder + subFolders;
				}
			}
			catch
			{
				notFoundInRoaming = true;
			}

			if (notFoundInRoaming)
			{
				bool notFoundInLocal = false;
				try
				{
					string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (string.IsNullOrEmpty(folder))
					{
						notFoundInLocal = true;
					}
					else
					{
						userDataFolder = folder + subFolders;
					}
				}
				catch
				{
					notFoundInLocal = true;
				}
				if (notFoundInLocal)
				{
					try
					{
						string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
						if (! string.IsNullOrEmpty(folder))
						{
							userDataFolder = folder + subFolders;
						}
					}
					catch
					{
					}
				}
			}

			// Creates the folder on first use, including its vendor parent; a failure here is not
			// caught and reaches the caller.
			if (!string.IsNullOrEmpty(userDataFolder) && !Directory.Exists(userDataFolder))
			{
				Directory.CreateDirectory(userDataFolder);
			}
			return userDataFolder;
		}
	}
}
