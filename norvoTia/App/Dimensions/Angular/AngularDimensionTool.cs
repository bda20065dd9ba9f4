/*
 * Builds an angular dimension from picks, with a rubber-band preview driven through the view's
 * RubberXor tool. ProcessPick is a small state machine keyed on EntitySet, angularType and
 * m_DimAngular. The first pick stores one entity and a point on it. If that entity is a circle,
 * the tool switches to three-point mode with the circle's center as the vertex. Otherwise the
 * second pick must be a non-parallel line, and its intersection with the first line becomes the
 * vertex. Once m_DimAngular exists, m_RubberMouseMove drags handle 3, and the next pick calls
 * FinishDimension to add the dimension and clear all state.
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



namespace App.Dimensions.Angular
{
    /// <summary>
    /// ڰ׻ʵţ保涨
    /// </summary>
    [global::System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
internal class AngularDimensionTool : norvoTia.Tools.sdTool
    {
        #region ˽
        /// <summary>
        /// The dimension being placed. When it is non-null, the next pick finishes it instead of
        /// hit-testing.
        /// </summary>
        private sdDimAngular m_DimAngular;
        /// <summary>
        /// Rubber-band line from a circle's center to the cursor. It exists only in three-point
        /// mode, before the dimension is created.
        /// </summary>
        private sdLine m_TempLine = null;
        /// <summary>
        /// Only ever assigned 0 in this class, so KeyDown's DrawStep &lt; 3 test holds on every
        /// Escape.
        /// </summary>
        private int DrawStep = 0;
        /// <summary>
        /// For a line pick, this holds the click projected onto the line. For a circle pick, it
        /// holds the click point followed by the center, so index 0 lies on the first entity and
        /// index 1 is the vertex in three-point mode.
        /// </summary>
        private Point3DList angularPts;//ǽϣβ汣ǽϣβ
        /// <summary>
        /// Holds at most one entity. Only the first pick is added; the second pick is checked
        /// against it but never stored.
        /// </summary>
        private List<sdBase> EntitySet;//ڴǽʵ
        /// <summary>
        /// normal when the first pick is not a circle, ThreePoint when it is. It is set on the
        /// first pick.
        /// </summary>
        private DimAngularType angularType;
        #endregion


        #region 캯
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public AngularDimensionTool()
        {
            angularPts = new Point3DList();
            EntitySet = new List<sdBase>();
            DrawStep = 0;
        }
        #endregion 
        #region д
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void InitialAction(sdInterpreter m_in)
        {
            // Clears End and switches the document cursor to pick mode for the first selection.
            End = false;
            m_in.UpdateCommandText(Resources.StringTable.GetString2(40968));
            m_in.doc.GetCursorObject().SetMode(CursorMode.Pick);
            
        }

        /// <summary>
        /// ˹
        /// </summary>
[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void ProcessPick(sdDrawArea a, sdMouseEventArgs b)
        {
            // A click after the dimension is created only commits it; no hit test is done.
            if (m_DimAngular != null)
            {
                FinishDimension(a);
                return;
            }


            Point2D m_Point = new Point2D(b.X, b.Y);
            Point3D m_WorldPoint = a.GetMapPoint(m_Point);            

            // In three-point mode the second click needs no entity. The snapped or raw world point
            // is passed twice after angularPts[0] and the center. The handler subscribed on the
            // first pick then drives handle 3 instead of the temp line.
            if (EntitySet.Count == 1 && angularType == DimAngularType.ThreePoint)
            {
                if (a.Osnap.SnapType != OSnapType.none)
                {
                    m_WorldPoint = a.Osnap.WorldPoint;
                }                
                a.Refresh();

                m_DimAngular = a.CreateDimensionAngular(this.angularPts[0], this.angularPts[1], m_WorldPoint, m_WorldPoint);
                this.pDragHandleNum = 3;
                m_DimAngular.DimAngType = angularType;
                a.Selections.Initialize();
                List<sdBase> EntitySets = new List<sdBase>();
                EntitySets.Add(m_DimAngular);
                this.m_TempLine = null;
                a.GetRubberXorTool().Start(EntitySets);

                return;
            }

            sdBase m_Entity = null;
            // Hit-tests with twice the pick tolerance. A click on empty space leaves all state
            // unchanged.
            m_Entity = a.SelectTopObject(new Point2D(b.X, b.Y), a.GlobalVisualProperty.GetPickTolerance() * 2);
            if (m_Entity == null)
            {
                return;
            }
            if (EntitySet.Count == 1)
            {
                if(angularType == DimAngularType.normal)
                {
                    
                    // In two-line mode the second pick must be an sdLine. Otherwise a message is
                    // shown and the first pick is kept for another try.
                    if (!(m_Entity is sdLine))
                    {
                        a.Inter.RaiseUpdateBigDisplayBox(Resources.StringTable.GetString2(40998));
                        return;
                    }
                    else
                    {
                        // The matrix that GetMatrixDxf builds from the view's Z axis, and its
                        // inverse, move points between world space and a space whose x and y are
                        // used as 2D lines. Endpoints go through the inverse; results come back
                        // through m_WorldToPlan.
                        sdMatrix m_WorldToPlan = new sdMatrix();
                        sdMath.GetMatrixDxf(a.ActiveView.AxisZ, m_WorldToPlan);
                        sdMatrix m_PlanToworld = m_WorldToPlan.Inverse();
                        //еļƽϵ
                        Point3D[] firstpts = { EntitySet[0].VertexList[0], EntitySet[0].VertexList[1] };
                        Point3D[] secondpts = { m_Entity.VertexList[0], m_Entity.VertexList[1] };
                        m_PlanToworld.TransFormPts(firstpts);
                        m_PlanToworld.TransFormPts(secondpts);
                        Line2D m_firstline = new Line2D(firstpts[0], firstpts[1]);
                        Line2D m_secondline = new Line2D(secondpts[0], secondpts[1]);
                        //ȥƺƽ
                        if (m_firstline.IsLineParallelEx(m_secondline, 0.1))
                        {
                            a.Inter.RaiseUpdateInputWithoutCommand(Resources.StringTable.GetString2(41042));
                            return;
                        }
                        if (a.Osnap.SnapType != OSnapType.none)//Ƿ׽ҲеͨĺdzȨѳ˽
                        {
                            m_WorldPoint = a.Osnap.WorldPoint;
                        }
                        Point2D pOut = new Point2D(0, 0);
                        // The 2D intersection is lifted to 3D with the first transformed
                        // endpoint's z and mapped back as the dimension's vertex.
                        m_firstline.LineIntersection(m_secondline, out pOut);
                        Point3D r_position = new Point3D(pOut.x, pOut.y, firstpts[0].z);//Ľ
                        m_WorldToPlan.TransFormPts(ref r_position);
                        // The click is moved into the same space and projected onto the second
                        // line, so the second arm point lies on that line wherever the user
                        // clicked. It is mapped back before use.
                        Line3D m_Line = new Line3D(secondpts[0], secondpts[1]);
                        m_PlanToworld.TransFormPts(ref m_WorldPoint);
                        Point3D point3d = m_Line.MapPointToLine(m_WorldPoint);
                        m_WorldToPlan.TransFormPts(ref point3d);
                        a.Refresh();
                        // Vertex order is: point on the first line, intersection, point on the
                        // second line. The last point is passed twice, and handle 3 is the one the
                        // rubber band drags.
                        m_DimAngular = a.CreateDimensionAngular(this.angularPts[0], r_position, point3d, point3d);
                        this.pDragHandleNum = 3;
                        m_DimAngular.DimAngType = angularType;

                        m_DimAngular.ExtLine1 = false;
                        m_DimAngular.ExtLine2 = false;
                        a.Selections.Initialize();
                        List<sdBase> EntitySets = new List<sdBase>();
                        EntitySets.Add(m_DimAngular);
                        this.m_TempLine = null;
                        a.GetRubberXorTool().Start(EntitySets);
                        // Subscribing here lets later mouse moves reach m_RubberMouseMove.
                        // FinishDimension removes this subscription.
                        a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(m_RubberMouseMove);
                        a.GetCursorObject().SetMode(CursorMode.Normal);//ʾͶ
                    }
                }
                else if (angularType == DimAngularType.ThreePoint)//ͬ
                {
                    return;
                }
            }
            else
            {
                // First pick: the entity is stored and one point is recorded on it.
                EntitySet.Add(m_Entity);
                if (m_Entity is sdLine)
                {
                    Line3D line = new Line3D(m_Entity.VertexList[0], m_Entity.VertexList[1]);
                    // Projects the click onto the picked line along the view's Z axis, so the
                    // stored point lies on the line.
                    Point3D m_position = line.MapPointToLine(m_WorldPoint,a.ActiveView.AxisZ);
                    angularPts.Add(new Point3D(m_position));
                }
                else if(m_Entity is sdCircle)
                {
                    angularPts.Add(m_WorldPoint);
                }
                else
                {
                    angularPts.Add(m_WorldPoint);
                }
                
                // A circle as the first pick switches to three-point mode. Its center is passed
                // through window coordinates and GetMapPoint before being stored as angularPts[1].
                // A rubber line from that point to the click then follows the cursor until the
                // second pick.
                if (EntitySet[0] is sdCircle)//жǷǰԲͶԲĵһΪԲĵѡһѡԲȷʽӦ
                {
                    Point3D position = (EntitySet[0] as sdCircle).Center;
                    this.angularType = DimAngularType.ThreePoint;
                    Point3D pt1= a.GetWindowPoint(position);
                    pt1= a.GetMapPoint(new Point2D(pt1.x, pt1.y));
                    m_TempLine = a.CreateLine(pt1, m_WorldPoint);
                    angularPts.Add(pt1);
                    List<sdBase> EntitySets = new List<sdBase>();
                    EntitySets.Add(m_TempLine);
                    a.GetRubberXorTool().Start(EntitySets);
                    a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(m_RubberMouseMove);
                }
                else
                {
                    // Any non-circle first pick, not only a line, selects two-line mode. The
                    // second pick then reads this entity's first two vertices.
                    this.angularType = DimAngularType.normal;
                }
            }
        }
[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            ProcessPick(a, b);
        }
[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
            // Cursor moves go to the rubber-band tool, whose mouseMove event this class handles in
            // m_RubberMouseMove.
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
                // Because DrawStep is 0 here, the temp line is deleted on every Escape.
                if (DrawStep < 3)
                {
                    DrawStep = 0;
                    a.DeleteObj(m_TempLine);
                }

                // A dimension still being placed was never added with AddObject, so it is only
                // regenerated and dropped.
                if (m_DimAngular != null)
                {
                    m_DimAngular.Regen();
                    m_DimAngular = null;
                }

                // Both lists are cleared so the next pick starts again from the first entity.
                InitializeDrawing(a);
                this.m_TempLine = null;
                this.angularPts.Clear();
                this.EntitySet.Clear();
                a.GetCursorObject().SetMode(CursorMode.Normal);//ʾͶ
            }
        }
        #endregion 
        #region ˽
[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void FinishDimension(sdDrawArea a)
        {
            // An active object snap overrides the last dragged position of handle pDragHandleNum.
            if (a.Osnap.SnapType != OSnapType.none)
            {
                m_DimAngular.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
            }
            this.m_TempLine = null;
            // The dimension joins the drawing before the rubber band ends. The handler is removed
            // through a new delegate, which works because delegate removal matches on target and
            // method.
            a.AddObject(m_DimAngular);
            a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(m_RubberMouseMove);
            a.GetRubberXorTool().End();
            // Initialize runs before Regen and before the lists are cleared. The reset ends with
            // the cursor back in normal mode for the next dimension.
            Initialize(a);
            m_DimAngular.Regen();
            m_DimAngular = null;
            DrawStep = 0;
            a.Refresh();
            angularPts.Clear();
            EntitySet.Clear();
            a.GetCursorObject().SetMode(CursorMode.Normal);//ʾͶ
        }
[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void m_RubberMouseMove(object sender, Point2D e)
        {
            // Vertex 1 is the temp line's moving end; its start is the circle's center.
            if (m_TempLine != null )
            {
                m_TempLine.SetWindowVertex(1, e);
                m_TempLine.document.GetCursorObject().SetMode(CursorMode.Normal);//ʾͶ
            }

            // Moves the dimension's drag handle to the cursor in window coordinates.
            if (m_DimAngular != null)
            {
                m_DimAngular.SetWindowVertex(pDragHandleNum, e);
            }
        }

        #endregion

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static AngularDimensionTool()
        {
            // Validate throws a LicenseException when no valid license is granted, so the type
            // cannot be used without one.
            global::System.ComponentModel.LicenseManager.Validate(typeof(AngularDimensionTool));
        }
    }

}
