/*
 * Builds a revolved surface from two picks. The first click takes the top object within twice the
 * pick tolerance as the profile and shows it as a dashed selection with grips. A later click on a
 * line uses that line as the axis and revolves the profile's points a full 360 degrees into a
 * polyface. It then also adds a rational B-surface built from the polyface's vertex grid. Escape,
 * or a finished surface, clears the profile and resets the tool.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.Tools;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using norvoTia.Constants;
using norvoTia.Visual;

namespace RevolveSurfaceTools
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class RevolveSurfaceTool : sdTool
	{
        /// <summary>
        /// Null until a profile is picked; whether it is null decides if a click picks the profile
        /// or the axis.
        /// </summary>
        private sdBase profileObject;
        public RevolveSurfaceTool()
	    {
	    }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static RevolveSurfaceTool()
        {
            LicenseManager.Validate(typeof(RevolveSurfaceTool));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
        {
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                profileObject = null;
                Initialize(a);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            var point = new Point2D(b.X, b.Y);
            if (profileObject == null)
            {
                profileObject = a.SelectTopObject(point, a.GlobalVisualProperty.GetPickTolerance() * 2d);
                if (profileObject == null)
                {
                    // A click on empty space leaves the tool waiting for a profile.
                    return;
                }
                a.Selections.Add(profileObject, true);
                a.Selections.ShowGrips = true;
                a.Selections.LineType = EnumLineType.DASHED;
                a.Refresh();
                return;
            }
            sdBase sdbase = a.SelectTopObject(point, a.GlobalVisualProperty.GetPickTolerance() * 2d);
            // Only a line is accepted as the axis; any other pick, or none, keeps the profile and
            // waits for another click.
            if (sdbase is sdLine)
            {
                sdLine line = sdbase as sdLine;
                var pntList = new Point3DList();
                profileObject.GetAllPoint(pntList);
                sdPolyface polyface = a.AddRevolveSurface(line.StartPoint, line.EndPoint, 360d, pntList, 8);
                int num = pntList.Count;
                // The polyface vertices form a grid with one column per profile point, so dividing
                // gives the row count: 5 profile points and 45 vertices give 9 rows. Integer
                // division drops any remainder, and an empty profile makes it throw
                // DivideByZeroException.
                int rows = polyface.VertexList.Count / num;
                var verts = new Point3DList(polyface.VertexList.Count);
                polyface.GetAllPoint(verts);
                a.AddRationalBSurface(rows, num, verts, true);
                profileObject = null;
                Initialize(a);
            }
        }

        /// <summary>
        /// No preview is drawn between clicks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
        {
            base.OnMouseUp(a, b);
        }
	}
}
