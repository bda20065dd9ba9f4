/*
 * Gathers the dimensions of one draw area into a list of labels, numbers them, and gives each a
 * text label that is also written into the dimension's blockName. Top-level sdDimBase objects from
 * Objects2 come first, followed by dimensions collected from the area's blocks, so list order
 * fixes both numbers and label text. NumberLabels and AssignLabelText only act on entries that
 * CollectDimensions has already added, so it must run first. Labels is never cleared here, so a
 * second CollectDimensions call appends the same dimensions again.
 */
using System.Runtime.ConstrainedExecution;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.External;
using norvoTia.Main;
using norvoTia.Objects;
using Licensing3;
namespace DimensionNumbering;

/// <summary>
/// Dimension DimUpdate class for each drawarea.
/// </summary>
[LicenseProvider(typeof(LicenseKeyProvider))]
internal class DimensionLabelManager
{

    internal List<DimensionLabels.DimensionLabel> Labels;
    internal sdDrawArea DrawArea;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static DimensionLabelManager()
    {
        LicenseManager.Validate(typeof(DimensionLabelManager));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal DimensionLabelManager(sdDrawArea a)
    {
        Labels = new List<DimensionLabels.DimensionLabel>();
        DrawArea = a;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void CollectDimensions()
    {
        int i;
        for (i = 0; i < DrawArea.Objects2.Count; i++)
        {

            if (DrawArea.Objects2[i] is sdDimBase)
            {
                var a = new DimensionLabels.DimensionLabel();
                a.Dimension = DrawArea.Objects2[i] as sdDimBase;
                Labels.Add(a);
            }
        }

        List<sdDimBase> dims = new List<sdDimBase>();
        DrawArea.Blocks.CollectDimensions(dims);
        for (i = 0; i < dims.Count; i++)
        {
            var item = new DimensionLabels.DimensionLabel();
            item.Dimension = dims[i];
            Labels.Add(item);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void NumberLabels(ref int a)
    {
        // a is a running counter passed by reference. Each label takes the current value, and a
        // ends one past the last, e.g. a=5 with three labels gives 5, 6, 7 and leaves a at 8.
        for (int i = 0; i < Labels.Count; i++)
        {
            Labels[i].Number = a;
            a += 1;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void AssignLabelText()
    {
        for (int i = 0; i < Labels.Count; i++)
        {
            // Text comes from the list position counted from 1, not from Number, so the first
            // label is always #SDDIM1 whatever counter value NumberLabels used.
            Labels[i].Label = "#SDDIM" + (i + 1);
            Labels[i].Dimension.blockName = Labels[i].Label;
        }
    }
}
