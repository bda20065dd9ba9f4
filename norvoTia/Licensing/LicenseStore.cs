using System.Collections;

namespace Licensing
{
	/// <summary>
	/// The licence store read by sdDrawArea's licence check (sdDrawArea.Construction.cs). The licence format and
	/// its signing key are not in the code, so the store verifies nothing it is given: it keeps no
	/// licence, is never valid, has no entries and no hardware id, and the check stays unlicensed.
	/// </summary>
	internal static class LicenseStore
	{
		/// <summary>
		/// The hardware id recorded in the loaded licence; no licence is kept, so there is none.
		/// </summary>
		internal static string License_HardwareID
		{
			get { return null; }
		}

		/// <summary>
		/// Takes the licence data read from the licence file. Without the format and the signing key
		/// it cannot be verified, so none of it is kept.
		/// </summary>
		internal static void Load(byte[] data)
		{
		}

		/// <summary>
		/// Reads the hardware id recorded in the loaded licence; no licence is kept, so there is
		/// nothing to read and License_HardwareID stays empty.
		/// </summary>
		internal static void LoadHardwareInfo()
		{
		}

		/// <summary>
		/// Whether a verified licence is loaded: never.
		/// </summary>
		internal static bool IsValid()
		{
			return false;
		}

		/// <summary>
		/// The entries (key to value) of the loaded licence: none.
		/// </summary>
		internal static SortedList GetEntries()
		{
			return new SortedList();
		}

		/// <summary>
		/// This machine's hardware id as the licence would record it. The way it is made is not in the
		/// code, so there is none; the empty id never equals License_HardwareID.
		/// </summary>
		internal static string GetHardwareId(bool a, bool b, bool c, bool d)
		{
			return string.Empty;
		}
	}
}
