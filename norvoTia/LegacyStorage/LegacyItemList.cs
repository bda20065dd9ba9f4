/*
 * Wraps an untyped ArrayList of items in a serializable object. The constructor creates an empty
 * list, and Release clears it and then drops the reference.
 */
using System.Runtime.ConstrainedExecution;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.External;
using norvoTia.Main;
using norvoTia.Objects;
using Licensing3;
namespace LegacyStorage;

/// <summary>
/// Holds a list of items.
/// </summary>
[Serializable, LicenseProvider(typeof(LicenseKeyProvider))]
internal class LegacyItemList
{

    /// <summary>
    /// The stored items.
    /// </summary>
    public ArrayList Items;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static LegacyItemList()
    {
        LicenseManager.Validate(typeof(LegacyItemList));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public LegacyItemList()
    {
        Items = new ArrayList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void Release()
    {
        Items.Clear();
        // After Release, Items is null, so touching its members without assigning a new list
        // throws NullReferenceException.
        Items = null;
    }
}
