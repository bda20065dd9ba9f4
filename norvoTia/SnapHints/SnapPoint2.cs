/*
 * Pairs a 3D snap location with its OSnapType. The constructor stores both values as given, and
 * both stay public fields, so callers can read or replace them afterwards without any checks.
 */
using System.Runtime.ConstrainedExecution;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using Licensing3;
namespace SnapHints;

/// <summary>
/// An OSnap point together with its snap type.
/// </summary>
[LicenseProvider(typeof(LicenseKeyProvider))]
internal class SnapPoint2
{

    /// <summary>
    /// The OSnap point.
    /// </summary>
    public Point3D Location;

    public OSnapType SnapType;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static SnapPoint2()
    {
        LicenseManager.Validate(typeof(SnapPoint2));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SnapPoint2(Point3D a, OSnapType b)
    {
        Location = a;
        SnapType = b;
    }
}
