// Stand-in for the product's hidden-string table (licence messages and registry entry names),
// whose real code is not part of these sources. Each member answers with its own member name,
// which keeps the registry entries apart; no hidden text is given in its place.
internal static class UtilityLang
{
	public static string FreeFilter() => nameof(FreeFilter);
	public static string FilterRestrictsTo() => nameof(FilterRestrictsTo);
	public static string SubscriptionFilterEnd() => nameof(SubscriptionFilterEnd);
	public static string FreeFilterEnd() => nameof(FreeFilterEnd);
	public static string FreeEditionNotice() => nameof(FreeEditionNotice);
	public static string MoreInfoAt() => nameof(MoreInfoAt);
	public static string Section() => nameof(Section);
	public static string RejectedLicenseKeyEntry() => nameof(RejectedLicenseKeyEntry);
	public static string LicenseKeyEntry() => nameof(LicenseKeyEntry);
	public static string LicenseUserEntry() => nameof(LicenseUserEntry);
	public static string LicenseTicksEntry() => nameof(LicenseTicksEntry);
	public static string LicenseTicksTestEntry() => nameof(LicenseTicksTestEntry);
}
