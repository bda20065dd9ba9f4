using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using norvoTia.Comparer;
using norvoTia.Main;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	public class LicensingTests
	{
		private static readonly Assembly Library = typeof(DoubleComparer).Assembly;

		[Fact]
		public void ClassesCarryingTheProviderLoad()
		{
			LicenseProviderAttribute attribute = (LicenseProviderAttribute)Attribute.GetCustomAttribute(typeof(DoubleComparer), typeof(LicenseProviderAttribute));
			Assert.Equal("Licensing3.LicenseKeyProvider", attribute.LicenseProvider.FullName);

			// The static constructors call LicenseManager.Validate; a refused licence would throw
			// TypeInitializationException here.
			DoubleComparer comparer = new DoubleComparer();
			Assert.Equal(7, new sdKeyEventArgs(7).KeyValue);

			Assert.True(LicenseManager.IsValid(typeof(DoubleComparer)));
			using (License license = LicenseManager.Validate(typeof(DoubleComparer), comparer))
			{
				Assert.NotNull(license);
			}
		}

		[Theory]
		[InlineData("Licensing3.LicenseKeyProvider")]
		[InlineData("Licensing3.LicenseChecker")]
		[InlineData("LicenseKeys.LicenseKeyProvider")]
		public void EveryProviderHandsOutALicenceForTheType(string providerName)
		{
			LicenseProvider provider = (LicenseProvider)Activator.CreateInstance(Library.GetType(providerName, true), true);
			using (License license = provider.GetLicense(LicenseManager.CurrentContext, typeof(DoubleComparer), null, true))
			{
				Assert.NotNull(license);
			}
		}

		[Fact]
		public void DocumentStartedByTheControlRunsUnlicensedWithTheWatermark()
		{
			WithControl(control =>
			{
				// The control builds its document with the constructor that runs the licence check;
				// no licence file or registration passes it, so HideLabel stays false.
				sdDrawArea doc = control.Document;
				Assert.False(doc.IsLicense);
				// The runtime limit is counted from the check on and is far from reached.
				Assert.False(doc.RuntimeLimitReach);

				// Unlicensed, the overlay pass builds and draws the watermark text.
				control.Refresh();
				object watermark = typeof(sdDrawArea).GetField("LabelText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(doc);
				Assert.NotNull(watermark);
			});
		}

		[Fact]
		public void LicenseStoreHoldsNoValidLicence()
		{
			Type store = Library.GetType("Licensing.LicenseStore", true);
			const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

			store.GetMethod("Load", flags).Invoke(null, new object[] { new byte[] { 1, 2, 3, 4 } });
			store.GetMethod("LoadHardwareInfo", flags).Invoke(null, null);

			Assert.False((bool)store.GetMethod("IsValid", flags).Invoke(null, null));
			Assert.Empty((ICollection)store.GetMethod("GetEntries", flags).Invoke(null, null));
			string recorded = (string)store.GetProperty("License_HardwareID", flags).GetValue(null);
			string machine = (string)store.GetMethod("GetHardwareId", flags).Invoke(null, new object[] { false, true, false, false });
			Assert.NotEqual(recorded, machine);
		}
	}
}
