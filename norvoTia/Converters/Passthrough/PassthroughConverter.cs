using System;
using System.Globalization;
using System.ComponentModel;

namespace Converters.Passthrough
{
    /// <summary>
    /// This class leaves the conversion of the Properties Window to the default converter.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class PassthroughConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Adds no conversion of its own; it exists so that the license check in the static
            // constructor runs.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        static PassthroughConverter()
        {
            LicenseManager.Validate(typeof(PassthroughConverter));
        }
    }
}
