/*
 * Loads three strings from the resource table into public static fields. This happens once, on the
 * type's first use, and only after the license check in the static constructor passes.
 */
using System.Management;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel;

using norvoTia.Objects;


namespace Strings {
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class StringTable {
        public static string StringOne;
        public static string StringTwo;
        public static string StringThree;

        static StringTable() {
            LicenseManager.Validate(typeof(StringTable));
            StringOne = Resources.StringTable.GetString2(39978);
            StringTwo = Resources.StringTable.GetString2(39984);
            StringThree = Resources.StringTable.GetString2(39990);
        }
    }
}
