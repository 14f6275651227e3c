using System;

// Stand-in for the product's licence server and key library, whose real code is not part of
// these sources. It always refuses: every key counts as revoked and carries no range or date.
internal static class UtilityLib
{
	public static string PriceURLString => nameof(PriceURLString);

	public static long FutureTicks => 0L;

	public static DateTime FutureDate => DateTime.MinValue;

	public static bool IsArchiveKey => false;

	public static bool IsRevokedLicense(string license, string user)
	{
		return true;
	}

	public static void RetrieveLicenseRange(string license, out int minimum, out int maximum)
	{
		minimum = 0;
		maximum = 0;
	}

	public static long RetrieveDateData(string license, out bool perpetual, out bool potentialSubscription)
	{
		perpetual = false;
		potentialSubscription = false;
		return 0L;
	}
}
