/*
 * Gives the text the Properties Window shows for properties whose type is a drawing table entry.
 * ConvertTo branches on the property's declared type. Line types resolve to ByBlock, ByLayer or
 * their own name. Dimension styles and layers give the active entry's name only for a draw area.
 * Text styles give their Style string, and Point3D values show as empty text. Other property types
 * use the default conversion.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Constants;

namespace Converters.PropertyValue
{
    /// <summary>
    /// This class will convert the Properties Window
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class PropertyValueConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The branch is chosen by the declared property type, so every property of that type
            // on any object goes through it.
            if (context.PropertyDescriptor.PropertyType == typeof(sdLineType))
            {
                sdLineType lType = null;
                if (context.Instance is sdBase)
                {
                    sdBase f = context.Instance as sdBase;
                    lType = f.LineTypePtr;
                }
                else if (context.Instance is sdDrawArea)
                {
                    lType = (context.Instance as sdDrawArea).ActiveLineType;
                }
                else if (context.Instance is sdLayer)
                {
                    lType = (context.Instance as sdLayer).LineType;
                }
                else
                {
                    // Instances of any other type show nothing, because null is returned instead
                    // of the base conversion.
                    return null;
                }
                string strName = "";

                // The By flag wins over the name, so a line type set to ByLayer shows "ByLayer"
                // whatever its Name holds.
                if (lType.ByLineType == ByType.ByBlock)
                    strName = "ByBlock";
                else if (lType.ByLineType == ByType.ByLayer)
                    strName = "ByLayer";
                else
                    strName = lType.Name;

                return strName;
            }
            else if (context.PropertyDescriptor.PropertyType == typeof(sdDimStyle))
            {
                string strName = "";
                // Only a draw area that is not also an sdBase gives a name; every other instance
                // shows an empty string.
                if (!(context.Instance is sdBase) && context.Instance is sdDrawArea)
                {
                    strName = (context.Instance as sdDrawArea).ActiveDimStyle.Name;
                }
                return strName;
            }
            else if (context.PropertyDescriptor.PropertyType == typeof(sdLayer))
            {
                string strName = "";
                if (!(context.Instance is sdBase) && context.Instance is sdDrawArea)
                {
                    strName = (context.Instance as sdDrawArea).ActiveLayer.Name;
                }
                return strName;
            }
            else if (context.PropertyDescriptor.PropertyType == typeof(sdTextStyle))
            {
                // Drawing objects give their FontType and the draw area gives its ActiveTextStyle.
                // Other instances and a null style both show as empty text.
                sdTextStyle textynpe = null;
                if (context.Instance is sdBase)
                {
                    sdText f = context.Instance as sdText;
                    textynpe = f.FontType;
                }
                else  if (context.Instance is sdDrawArea)
                {
                    textynpe =  (context.Instance as sdDrawArea).ActiveTextStyle;
                }
                else
                {
                    return "";
                }
                if (textynpe == null)
                    return "";

                return textynpe.Style;
            }
            else if (context.PropertyDescriptor.PropertyType == typeof(norvoTia.sdGeometry.Point3D))
            {
                // Point3D properties always show empty text in the value column.
                return "";
            }

            // For any other property type, value, culture and destinationType are passed on
            // unchanged.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        static PropertyValueConverter()
        {
            LicenseManager.Validate(typeof(PropertyValueConverter));
        }

    }


}
