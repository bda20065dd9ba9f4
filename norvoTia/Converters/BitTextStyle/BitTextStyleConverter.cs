using System;
using System.Windows.Forms;
using System.ComponentModel;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Constants;

namespace Converters.BitTextStyle
{
    /// <summary>
    /// This class wil convert the Properties Window.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class BitTextStyleConverter : TypeConverter
    {
        /// <summary>
        /// show the avalible bitmap text styles in the Properties Windows ComboBox
        /// </summary>

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Stays null when the instance is neither an sdBase nor an sdDrawArea, and the count
            // read below then throws.
            sdDrawArea draw = null;

            // With several objects selected the instance is an array; use its first element.
            object inst = context.Instance;
            object[] arr = inst as object[];
            if (arr != null && arr.Length > 0)
                inst = arr[0];

            // get all
            if (inst is sdBase)
            {
                sdBase f = inst as sdBase;
                draw = f.document;
            }
            else if (inst is sdDrawArea)
                draw = inst as sdDrawArea;

            // Take the Array
            int count = draw.FontBitmapList.FontStyles.Count;
            // The names come from the drawing's bitmap font list, not from TextStyles.
            string[] se = new string[count];
            for (int i = 0; i < count; i++)
            {
                sdBitTextStyle ft = draw.FontBitmapList.FontStyles[i];
                se[i] = ft.Style;
            }

            return new StandardValuesCollection(se);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        static BitTextStyleConverter()
        {
            // Runs once, before the first use of the type; a failed license check stops the
            // converter from being used.
            LicenseManager.Validate(typeof(BitTextStyleConverter));
        }

    }

}
