/*
 * Fills the Properties Window drop-down for a dimension-style property with the names of the
 * drawing's dimension styles. GetStandardValues finds the sdDrawArea from the selected object,
 * either a drawing object's document or the draw area itself. It then copies each style's Name in
 * list order, and GetStandardValuesSupported turns the list on.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Constants;

namespace Converters.DimStyle
{
    /// <summary>
    /// This class will convert the Properties Window
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class DimStyleConverter : TypeConverter
    {

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            sdDrawArea draw = null;

            // With several objects selected the instance is an array; use its first element.
            object inst = context.Instance;
            // When several objects are selected the instance is an array, and only its first
            // element picks the drawing.
            object[] arr = inst as object[];
            if (arr != null && arr.Length > 0)
                inst = arr[0];

            // get all
            if (inst is sdBase)
            {
                sdBase f = inst as sdBase;
                draw = f.document;
            }
            else  if (inst is sdDrawArea)
                draw = inst as sdDrawArea;

            // Take the Array
            int count = draw.DimStyles.DimStyleList.Count;
            // One slot per style, so a drawing with three dimension styles gives three names, and
            // one with none gives an empty list.
            string[] se = new string[count];
            for (int i = 0; i < count; i++)
            {
                sdDimStyle ft = draw.DimStyles.DimStyleList[i];
                se[i] = ft.Name;
            }

            return new StandardValuesCollection(se);
        }

        /// <summary>
        /// GetStandardValuesExclusive is not overridden, so its base answer of false lets the grid
        /// accept text outside this list.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        static DimStyleConverter()
        {
            LicenseManager.Validate(typeof(DimStyleConverter));
        }

    }


}
