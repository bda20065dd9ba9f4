/*
 * Pairs one dimension object with a number and a label string. DimensionLabelManager creates these
 * objects and sets Dimension, then Number, then Label.
 */
using System.Runtime.ConstrainedExecution;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.External;
using Licensing3;
namespace DimensionLabels;

/// <summary>
/// Dimension DimUpdate holder
/// </summary>
[LicenseProvider(typeof(LicenseKeyProvider))]
internal class DimensionLabel
{

    internal int Number;
    internal string Label;
    internal sdDimBase Dimension;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static DimensionLabel()
    {
        LicenseManager.Validate(typeof(DimensionLabel));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal DimensionLabel()
    {
        // Label starts as an empty string rather than null, so it can be read before text is
        // assigned.
        Label = "";
    }
}
