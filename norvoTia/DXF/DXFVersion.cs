/*
 * Declares the two DXF output versions, pinned explicitly to 0 and 1.
 */
using System.Windows.Forms;

namespace norvoTia.DXF
{
    public enum DXFVersion{
	    ver2000=0,
	    ver2004=1
    }
}
