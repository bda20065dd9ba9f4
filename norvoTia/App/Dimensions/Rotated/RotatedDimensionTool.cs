/*
 * Places a rotated dimension in three clicks with a rubber-band preview. DrawStep counts the
 * clicks. The first click starts a temporary line from the click point. The second replaces that
 * line with a dimension running from the line's start to a new point. The third commits the
 * dimension through FinishDimension. m_RubberMouseMove follows the cursor with whichever of
 * m_TempLine or m_DimRotated exists, and pDragHandleNum names the vertex it moves.
 */
using System.Collections.Generic;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using norvoTia.Constants;
using norvoTia.External.Rendering;




namespace App.Dimensions.Rotated
{
    /// <summary>
    /// ڰ׻ʵţD=5)
    /// </summary>
    [global::System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
internal class RotatedDimensionTool : norvoTia.Tools.sdTool
    {
        #region ˽
        /// <summary>
        /// The dimension being placed. It is null before the second click and again after
        /// finishing.
        /// </summary>
        private sdDimRotated m_DimRotated;
        /// <summary>
        /// Preview line from the first click to the cursor. It is deleted and set to null on the
        /// second click.
        /// </summary>
        private sdLine m_TempLine = null;
        /// <summary>
        /// 0 before the first click, 2 after the first, 3 after the second. FinishDimension resets
        /// it to 0.
        /// </summary>
        private int DrawStep = 0;
        #endregion 

        #region 캯
        /// <summary>
        /// Ĭϳʼ
        /// </summary>
         [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public RotatedDimensionTool()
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
            Point2D m_Point = new Point2D(b.X, b.Y);
            Point3D m_WorldPoint = a.GetMapPoint(m_Point);            
            // An active object snap replaces the raw map point on every click.
            if (a.Osnap.SnapType != OSnapType.none)
            {
                m_WorldPoint = a.Osnap.WorldPoint;
            }
            
            //жǷѾʵһϲ
            if (DrawStep == 2)
            {
                // Second click: the point is recomputed with grid snapping off and the screen x
                // moved by 0.2, and SnapGrid is restored right after. An active object snap still
                // takes precedence.
                bool flag = a.ActiveView.SnapGrid;
                a.ActiveView.SnapGrid = false;                
                m_Point.X += 0.2;              
                m_WorldPoint = a.GetMapPoint(m_Point);
                a.ActiveView.SnapGrid = flag;

                if (a.Osnap.SnapType != OSnapType.none)
                {
                    m_WorldPoint = a.Osnap.WorldPoint;
                }

                // The dimension starts at the temp line's first vertex and receives the new point
                // as both later vertices. Handle 2 is the one dragged from here on.
                m_DimRotated = a.CreateDimensionRotated(m_TempLine.VertexList[0], m_WorldPoint, m_WorldPoint, 90);
                this.pDragHandleNum = 2;
                
                a.Refresh();
                List<sdBase> EntitySet = new List<sdBase>();
                EntitySet.Add(m_DimRotated);
                // The rubber set switches to the dimension before the temp line is deleted. The
                // mouseMove handler subscribed on the first click stays in place and now moves the
                // dimension.
                a.GetRubberXorTool().Start(EntitySet);


                //ͻʱֱͷѡ
                a.Selections.Initialize();

                //ɾ
                a.DeleteObj(m_TempLine);
                m_TempLine = null;

            }

            
            // Only the first click gets here with m_DimRotated still null. DrawStep is reset to 0
            // and raised to 1, and a zero-length line is started at the click with its vertex 1
            // dragged.
            if (m_DimRotated == null)
            {
                a.Noop();
                DrawStep = 0;
                DrawStep++;
                m_TempLine = a.CreateLine(m_WorldPoint, m_WorldPoint);
                this.pDragHandleNum = 1;
                List<sdBase> entitySet = new List<sdBase>();
                entitySet.Add(m_TempLine);
                a.GetRubberXorTool().Start(entitySet);
                a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(m_RubberMouseMove);
            }
           

            // Third click: DrawStep reached 3 on the second click, so this click commits the
            // dimension and skips the bookkeeping below.
            if (DrawStep >= 3)//˺
            {
                FinishDimension(a);                
                return;
            }

            // Each earlier click records the point, sets Drawing drag mode and advances DrawStep.
            // The first click takes it from 1 to 2, and the second from 2 to 3.
            this.lastPoint = m_WorldPoint;
            this.DragMode = DrawStateHolder.DragModeType.Drawing;
            DrawStep++;
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
            a.GetRubberXorTool().MouseMove(new Point2D(b.X, b.Y));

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
                // Before the dimension exists, the temp line is deleted and the count reset. At
                // DrawStep 3 the temp line was already removed on the second click.
                if (DrawStep < 3)
                {
                    DrawStep = 0;
                    a.DeleteObj(m_TempLine);
                }

                // A dimension not yet committed was never added with AddObject, so it is only
                // regenerated and dropped.
                if (m_DimRotated != null)
                {
                    m_DimRotated.Regen();
                    m_DimRotated = null;
                }

                InitializeDrawing(a);
            }
        }
        #endregion 

        #region private method

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void FinishDimension(sdDrawArea a)
        {
            // An active object snap overrides the last dragged position of handle 2.
            if (a.Osnap.SnapType != OSnapType.none)
            {
                m_DimRotated.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
            }

            m_TempLine = null;


            // The dimension is added before the handler is removed and the rubber band ended.
            // Removal through a new delegate works because delegate equality compares target and
            // method.
            a.AddObject(m_DimRotated);

            a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(m_RubberMouseMove);
            a.GetRubberXorTool().End();
            // Initialize runs before Regen, and DrawStep returns to 0 so the next click starts a
            // new dimension.
            Initialize(a);
            m_DimRotated.Regen();
            m_DimRotated = null;

            DrawStep = 0;
            a.Refresh();

        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void m_RubberMouseMove(object sender, Point2D e)
        {
            // Before the second click, the temp line's end vertex follows the cursor; after it,
            // the dimension's handle 2 does.
            if (m_TempLine != null )
            {
                m_TempLine.SetWindowVertex(1, e);
            }
            
            if (m_DimRotated != null)
            {
                m_DimRotated.SetWindowVertex(pDragHandleNum, e);
            }
        }
        #endregion 

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static RotatedDimensionTool()
        {
            // Validate throws a LicenseException when no valid license is granted, so this type
            // cannot be initialized without one.
            global::System.ComponentModel.LicenseManager.Validate(typeof(RotatedDimensionTool));
        }
    }

}
