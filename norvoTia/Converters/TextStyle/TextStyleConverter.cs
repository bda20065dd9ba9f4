using System;
// PropertyGrid contained with .net 4.0
using System.Windows.Forms;
using System.ComponentModel;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Constants;

namespace Converters.TextStyle
{
    /// <summary>
    /// This class wil convert the Properties Window > TextStyle.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class TextStyleConverter : TypeConverter
    {
        /// <summary>
        /// show the avalible text styles in the Properties Windows ComboBox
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
            int count = draw.TextStyles.FontStyles.Count;
            // One entry per text style, in list order, with no extra "ByBlock" or "ByLayer"
            // entries.
            string[] se = new string[count];
            for (int i = 0; i < count; i++)
            {
                sdTextStyle ft = draw.TextStyles.FontStyles[i];
                se[i] = ft.Style;
            }

            // The grid lists these strings as they are; an empty style list gives an empty
            // drop-down.
            return new StandardValuesCollection(se);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        static TextStyleConverter()
        {
            // Runs once, before the first use of the type; a failed license check stops the
            // converter from being used.
            LicenseManager.Validate(typeof(TextStyleConverter));
        }

    }

}
