/*
 * Lets the user click a circle or arc and immediately adds a dimension for it at the clicked
 * point, with no preview step.
 */
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Tools;
using Licensing3;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CircleArcPick
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class CircleArcPickTool : sdTool
    {
        private sdImage image;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CircleArcPickTool()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            End = false;
            norvoTia.sdGeometry.Point2D Point2D = new norvoTia.sdGeometry.Point2D(b.X, b.Y);
            if (this.image == null)
            {
                norvoTia.sdGeometry.Point3D Point3D;
                // Picks the topmost object within twice the normal pick tolerance of the click.
                // Any other kind of object, or none, leaves the tool waiting.
                var obj = a.SelectTopObject(Point2D, (a.GlobalVisualProperty.GetPickTolerance() * 2));

                if (obj is sdCircle || obj is ArcEntity)
                {
                    Point3D = a.GetMapPoint(Point2D);
                    // The click mapped to world coordinates sets where the dimension is placed;
                    // the tool then reinitializes and the view refreshes.
                    a.AddRotatedDimensionAtPoint(obj, Point3D);

                    this.Initialize(a);

                    image = null;
                    a.Refresh();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
        {
            base.OnMouseUp(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
        {
            // Escape regenerates a held image, if there is one, and then reinitializes.
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                if (this.image != null)
                {
                    this.image.Regen();
                    this.image = null;
                }
                this.InitializeDrawing(a);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CircleArcPickTool()
        {
            // Validates the license before the type is first used; LicenseManager.Validate throws
            // when no valid license is granted.
            LicenseManager.Validate(typeof(CircleArcPickTool));
        }
    }
}
