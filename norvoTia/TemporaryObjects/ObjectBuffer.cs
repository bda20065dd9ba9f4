/*
 * Holds a list of sdBase objects that starts empty when the buffer is built. Callers add, remove
 * and read entries through Items directly, because the class has no other members.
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
namespace TemporaryObjects;

/// <summary>
/// Mouse move event handler with path(block) drawing.
/// </summary>
[LicenseProvider(typeof(LicenseKeyProvider))]
internal class ObjectBuffer
{

    public List<sdBase> Items;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static ObjectBuffer()
    {
        LicenseManager.Validate(typeof(ObjectBuffer));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal ObjectBuffer()
    {
        // Items is created here, so it is not null after construction unless a caller replaces it.
        Items = new List<sdBase>();
    }
}
