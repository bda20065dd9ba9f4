/*
 * Lists the drawing's text style names in the Properties Window drop-down when a
 * DimensionStyleProp is being edited. GetStandardValues reaches the sdDrawArea through the draw
 * field of the DimensionStyleProp. It then copies the Style of each entry of
 * TextStyles.FontStyles, in order.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Constants;

namespace Converters.DimTextStyle
{
    /// <summary>
    /// This class wil convert the Properties Window.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class DimTextStyleConverter : TypeConverter
    {
        /// <summary>
        /// show the avalible text styles in the Properties Windows ComboBox
        /// </summary>

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            sdDrawArea draw = null;
            DimensionStyleProp dimStyle1 = null;

            // get all
            if (context.Instance is DimensionStyleProp)
            {
                dimStyle1 = (context.Instance as DimensionStyleProp);
                // The drawing comes only from the DimensionStyleProp's draw field; no other
                // instance type is looked at.
                draw = dimStyle1.draw;
            }
            // Take the Array
            int count = draw.TextStyles.FontStyles.Count;
            // Entries keep the order of FontStyles, and each holds the Style string rather than
            // the style object.
            string[] se = new string[count];
            for (int i = 0; i < count; i++)
            {
                sdTextStyle lType = draw.TextStyles.FontStyles[i];
                se[i] = lType.Style;
            }
            return new StandardValuesCollection(se);
        }

        /// <summary>
        /// Returning true makes the grid show these names as a drop-down for the property.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        static DimTextStyleConverter()
        {
            LicenseManager.Validate(typeof(DimTextStyleConverter));
        }

    }

}
