/*
 * Shares scratch points through static arrays: the static constructor allocates five points and
 * four axis slots, and InitializeValues fills them. Until it runs the elements keep default
 * values, and each call resets them for every user.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace norvoTia.sdGeometry
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class TempPoints
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void InitializeValues()
        {
            for (int i = 0; i < 5; i++)
            {
                points[i] = new Point3D(0, 0, 0);
            }
            // Slots 0 to 2 are the unit X, Y and Z directions, and slot 3 is the origin.
            axis[0] = new Point3D(1, 0, 0);
            axis[1] = new Point3D(0, 1, 0);
            axis[2] = new Point3D(0, 0, 1);
            axis[3] = new Point3D(0, 0, 0);

        }
        internal static Point3D[] points;
        public static Point3D[] axis;
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public TempPoints()
        {
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static TempPoints()
        {
            LicenseManager.Validate(typeof(TempPoints));
            points = new Point3D[5];
            axis = new Point3D[4];
        }
    }
}
