/*
 * Builds the line type drop-down for the Properties Window. GetStandardValues finds the sdDrawArea
 * from a drawing object's document, from a LayerStyle's DrawArea, from the draw area itself, or
 * from the first element when several objects are selected. It returns "ByBlock" and "ByLayer"
 * followed by the name of each line type in list order.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Constants;
using LayerStyling;

namespace Converters.LineType
{
    /// <summary>
    /// This class wil convert the Properties Window > LineStyle.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class LineTypeConverter : TypeConverter
    {
        /// <summary>
        /// show the avalible polt line styles in the Properties Windows ComboBox
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            sdDrawArea draw = null;
            // get all
            if (context.Instance is sdBase)
            {
                sdBase f = context.Instance as sdBase;
                draw = f.document;
            }
            else if (context.Instance is LayerStyle)
            {
                LayerStyle pen1 = context.Instance as LayerStyle;
                draw = pen1.DrawArea;
            }
            else if (context.Instance is sdDrawArea)
                draw = context.Instance as sdDrawArea;
            else if (context.Instance is object[])
            {
                // A multi-selection arrives as an object array, and its first element decides
                // which drawing supplies the list.
                object[] vobj = context.Instance as object[];
                if (vobj[0] is sdBase)
                {
                    sdBase f = vobj[0] as sdBase;
                    draw = f.document;
                }
                else if (vobj[0] is sdDrawArea)
                    draw = vobj[0] as sdDrawArea;
            }

            // Take the Array
            int count = draw.LineTypes.LineTypeList.Count;
            // Two extra slots hold the fixed entries. With three line types in the drawing, the
            // list has five names: ByBlock, ByLayer, then the three type names.
            string[] se = new string[count + 2];
            int index = 0;
            // The fixed entries come first and match the strings PropertyValueConverter shows for
            // ByBlock and ByLayer line types.
            se[index++] = "ByBlock";
            se[index++] = "ByLayer";
            for (int i = 0; i < count; i++)
            {
                sdLineType ft = draw.LineTypes.LineTypeList[i];
                se[index++] = ft.Name;
            }

            return new StandardValuesCollection(se);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        static LineTypeConverter()
        {
            LicenseManager.Validate(typeof(LineTypeConverter));
        }
    }
}
