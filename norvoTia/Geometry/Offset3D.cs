/*
 * Holds three public double coordinates that start at 0.0, and validates the type's license in its
 * static constructor before the type can be used.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Geometry
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class Offset3D
    {
        
        public double CoordinateX;
        
        public double CoordinateY;
        
        public double CoordinateZ;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Offset3D()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Offset3D()
        {
            LicenseManager.Validate(typeof(Offset3D));
        }
    }
}
