/*
 * Maps fixed strings to encoded forms and back, using pairs from the string table. EncodeMarkers
 * and DecodeMarkers apply the same two pairs in opposite directions. StripMarkers maps two further
 * strings onto the encoded forms and then deletes three others.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Licensing3;
using Resources;

namespace DxfText
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class MarkerText
    {
        /// <summary>
        /// Returns a new string and leaves the caller's reference alone. A null text throws
        /// NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string EncodeMarkers(string text)
        {
            text = text.Replace(StringTable.GetString2(16406), StringTable.GetString2(16412));
            text = text.Replace(StringTable.GetString2(16422), StringTable.GetString2(16428));
            return text;
        }

        /// <summary>
        /// Reverses EncodeMarkers in place. Text that already held an encoded form before encoding
        /// is also turned back, so the round trip does not always return the input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DecodeMarkers(ref string text)
        {
            text = text.Replace(StringTable.GetString2(16412), StringTable.GetString2(16406));
            text = text.Replace(StringTable.GetString2(16428), StringTable.GetString2(16422));
        }

        /// <summary>
        /// Mapping to the encoded forms runs first, so the three removals act on text that has
        /// already been mapped. The argument is replaced in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StripMarkers(ref string text)
        {
            text = text.Replace(StringTable.GetString2(16438), StringTable.GetString2(16412));
            text = text.Replace(StringTable.GetString2(16448), StringTable.GetString2(16428));
            text = text.Replace(StringTable.GetString2(9966), "");
            text = text.Replace(StringTable.GetString2(16458), "");
            text = text.Replace(StringTable.GetString2(16464), "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MarkerText()
        {
        }

        /// <summary>
        /// Validation runs once, before first use, and a missing license makes the type unusable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static MarkerText()
        {
            LicenseManager.Validate(typeof(MarkerText));
        }
    }
}
