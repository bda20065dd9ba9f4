/*
 * Places a radial dimension with a single click on a circle or an arc, using the click point and
 * the entity's center. OnMouseDown does the hit test, adds the dimension directly through
 * AddDimensionRadial, then resets through Initialize. Mouse moves draw no preview. The image field
 * is only guarded and cleared here: OnMouseDown acts while it is null, and Escape regenerates and
 * drops it if it is set.
 */
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.External.Rendering;
using norvoTia.Objects;

namespace App.Dimensions.Radial
{
    [global::System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    /// <summary>
    /// Ƶ
    /// </summary>
    class RadialDimensionTool : norvoTia.Tools.sdTool
    {
        #region ˽
        /// <summary>
        /// ͼؼ
        /// </summary>
        private sdImage image ;
        #endregion
       
        #region 캯
        /// <summary>
        /// Ĭϳʼ
        /// </summary>
         [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public RadialDimensionTool()
        {
        }
        #endregion

        #region ߼
        /// <summary>
        /// ƽ¼Ӧ
        /// </summary>
[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            End = false;
            Point2D point = new Point2D(b.X, b.Y);

            if (image == null)
            {
                Point3D m_WorldPoint;
                sdBase m_Entity = null;
                // Hit-tests within twice the pick tolerance. A miss, or any entity other than
                // sdCircle or ArcEntity, leaves the tool waiting for another click.
                m_Entity = a.SelectTopObject(new Point2D(b.X, b.Y), a.GlobalVisualProperty.GetPickTolerance() * 2);
                if ((m_Entity is sdCircle) || (m_Entity is ArcEntity))
                {

                    // The unsnapped click point and the entity's center are the two points given
                    // to AddDimensionRadial. Circles and arcs differ only in which Center property
                    // is read.
                    m_WorldPoint = a.GetMapPoint(point);

                    if (m_Entity is sdCircle)
                    {
                        a.AddDimensionRadial(m_WorldPoint, (m_Entity as sdCircle).Center, 0.5, "");
                    }
                    else
                    {
                        a.AddDimensionRadial(m_WorldPoint, (m_Entity as ArcEntity).Center, 0.5, "");
                    }
                    // The dimension is already added, so the tool is reset with Initialize and the
                    // view refreshed; ActiveToolType is not changed here.
                    Initialize(a);
                    image = null;
                    a.Refresh();


                    
                }

             
            }
   
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
           
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
        {
            base.OnMouseUp(a, b);
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
        {
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                // Escape regenerates and drops any image, then resets drawing state. No dimension
                // is removed, because each one is added at the moment of the click.
                if (image != null)
                {
                    image.Regen();
                    image = null;
                }
                InitializeDrawing(a);
            }
        }
    

        #endregion

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static RadialDimensionTool()
        {
            // Validate throws a LicenseException when no valid license is granted for this type.
            global::System.ComponentModel.LicenseManager.Validate(typeof(RadialDimensionTool));
        }
    }
}
