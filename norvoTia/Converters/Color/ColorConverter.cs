/*
 * Turns color properties into display text for the Properties Window. ConvertTo picks the object
 * by the type of context.Instance and the property by its DisplayName, and returns that color's
 * name. Any case it does not match, and any exception raised along the way, falls through to the
 * default TypeConverter conversion. The static constructor validates the license once, before
 * first use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Constants;


namespace Converters.Color
{
    /// <summary>
    /// This class wil convert the Properties Window .
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class ColorConverter : TypeConverter
    {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Every exception inside the lookup is swallowed, so a failing cast or member access
            // ends in the base conversion instead of an error in the grid.
            try
            {
                // sdDimBase is tested before sdBase. Because of the else-if chain, an sdDimBase
                // whose DisplayName is not one of the four below returns no name and reaches the
                // base conversion.
                if (context.Instance is sdDimBase)
                {
                    sdDimBase dim = context.Instance as sdDimBase;
                    if (context.PropertyDescriptor.DisplayName == "DimLineColor")
                    {
                        return dim.DimLineColor.GetColorName();
                    }
                    else if (context.PropertyDescriptor.DisplayName == "ExtLineColor")
                    {
                        // ExtLineColor is read through the IDimExtension interface rather than
                        // through sdDimBase.
                        norvoTia.Interface.IDimExtension dit = context.Instance as norvoTia.Interface.IDimExtension;
                        return dit.ExtLineColor.GetColorName();
                    }
                    else if (context.PropertyDescriptor.DisplayName == "TextFillColor")
                    {
                        return dim.TextFillColor.GetColorName();
                    }
                    else if (context.PropertyDescriptor.DisplayName == "TextColor")
                    {
                        return dim.TextColor.GetColorName();
                    }
                }
                else if (context.Instance is sdBase)
                {
                    // For other drawing objects only the property shown as Color is converted, and
                    // it maps to LineColor.
                    if (context.PropertyDescriptor.DisplayName == "Color")
                    {
                        sdBase basi = context.Instance as norvoTia.Objects.sdBase;
                        return basi.LineColor.GetColorName();
                    }
                }
                else
                {
                    if (context.Instance is sdLayer)
                    {
                        // Layers return the Name of their RGBColor instead of calling GetColorName
                        // like the other branches.
                        return (context.Instance as norvoTia.SymbolTable.sdLayer).LineColor.RGBColor.Name;
                    }
                    else if (context.Instance is sdDrawArea)
                    {
                        return (context.Instance as norvoTia.Main.sdDrawArea).ActiveLineColor.GetColorName();
                    }
                    else if (context.Instance is DimensionStyleProp)
                    {
                        // DimensionStyleProp offers the same four color properties as sdDimBase,
                        // matched by the same display names.
                        DimensionStyleProp ds = context.Instance as DimensionStyleProp;
                        if (context.PropertyDescriptor.DisplayName == "DimLineColor")
                        {
                            return ds.DimLineColor.GetColorName();
                        }
                        else if (context.PropertyDescriptor.DisplayName == "ExtLineColor")
                        {
                            return ds.ExtLineColor.GetColorName();
                        }
                        else if (context.PropertyDescriptor.DisplayName == "TextFillColor")
                        {
                            return ds.TextFillColor.GetColorName();
                        }
                        else if (context.PropertyDescriptor.DisplayName == "TextColor")
                        {
                            return ds.TextColor.GetColorName();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when nothing above returned, with value and destinationType passed on
            // unchanged.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        static ColorConverter()
        {
            // LicenseManager.Validate throws when no license can be granted. In a static
            // constructor that makes the type fail to initialize, so the converter cannot be used
            // at all.
            LicenseManager.Validate(typeof(ColorConverter));
        }


    }


}
