using System;
using System.ComponentModel;

namespace Licensing3
{
	/// <summary>
	/// The provider named by [LicenseProvider] on the library's classes, whose static constructors call
	/// LicenseManager.Validate. It holds no key logic and decides nothing: it hands LicenseManager a
	/// licence for the type. The product's licence check is the one in the sdDrawArea constructor.
	/// </summary>
	internal class LicenseKeyProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return new TypeLicense();
		}

		/// <summary>
		/// The licence handed out for a type; it carries no key and holds nothing to release.
		/// </summary>
		private sealed class TypeLicense : License
		{
			public override string LicenseKey
			{
				get { return string.Empty; }
			}

			public override void Dispose()
			{
			}
		}
	}
}
