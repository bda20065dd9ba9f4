/*
 * Orders sdBlock instances by LastSaveId for sorts that take an IComparer<sdBlock>. The static
 * constructor runs a license check before the type is first used.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.Objects;
using norvoTia.Diagnostics;
using norvoTia.SymbolTable;
using norvoTia.SymbolTable.Collections;
using norvoTia.Hatch;
using norvoTia.Main;


namespace BlockOrdering
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class BlockComparer : IComparer<sdBlock>
    {
        public bool Descending;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static BlockComparer()
        {
            LicenseManager.Validate(typeof(BlockComparer));
        }

        int IComparer<sdBlock>.Compare(sdBlock a, sdBlock b)
        {
            // With Descending set, a larger LastSaveId compares greater, so a sort puts ids 3,1,2
            // in the order 1,2,3. Otherwise the signs flip and larger ids come first.
            if (Descending)
            {
                if (a.LastSaveId > b.LastSaveId)
                    return 1;
                if (a.LastSaveId == b.LastSaveId)
                    return 0;
                return -1;
            }

            if (a.LastSaveId < b.LastSaveId)
                return 1;
            if (a.LastSaveId == b.LastSaveId)
                return 0;
            return -1;
        }
    }
}
