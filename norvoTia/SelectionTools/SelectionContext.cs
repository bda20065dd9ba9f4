/*
 * Holds one selection's state: an sdSelection tied to a draw area, plus an index and screen,
 * anchor and origin points. Release frees the selection's resources and then clears the field, so
 * later use of Selection finds null.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;

using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.External;
using norvoTia.Main;



namespace SelectionTools
{
	internal class SelectionContext
	{	internal sdSelection Selection;
		internal Int32  Index;
		internal Point2D ScreenPoint;
		internal Point3D AnchorPoint;
		internal Point3D OriginPoint;
		internal SelectionContext(sdDrawArea a)
		{	ScreenPoint = new Point2D(10000, 0);
			AnchorPoint = new Point3D(10000, 0, 0);
			OriginPoint = new Point3D(0, 0, 0);
            Selection = new sdSelection(a);
        }
		
		internal void Release()
		{	this.Selection.ReleaseResources();
			Selection=null;
		}
    }
}
