/*
 * Checks App's licence state against the registry entry named by UtilityLang.LicenseKeyEntry: no
 * entry leaves App unregistered with empty expiry values, and a stored key that fails validation
 * is handed back and its entry removed.
 */
using Xunit;

public class LicenceTests
{
	[Fact]
	public void UnregisteredStartEndsUnregistered()
	{
		mzRegistry.RemoveString(UtilityLang.LicenseKeyEntry());
		Assert.False(App.RestoreRegistration(out string userName));
		Assert.Equal("", userName);
		Assert.False(App.IsRegistered);
		Assert.Equal(System.DateTime.MinValue, App.ExpirationDate);
		Assert.Equal("", App.ExpirationMessage);
	}

	[Fact]
	public void StoredKeyThatFailsValidationIsReturnedAndWiped()
	{
		App.StoreRegistration("SOME-KEY", "someone");
		Assert.True(App.IsRegistered);
		Assert.False(App.RestoreRegistration(out string userName));
		Assert.Equal("SOME-KEY", userName);
		Assert.False(App.IsRegistered);
		Assert.Equal("missing", mzRegistry.RestoreString(UtilityLang.LicenseKeyEntry(), "missing"));
	}
}
