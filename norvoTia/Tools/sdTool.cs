/*
 * Provides the base behavior shared by drawing tools: no-op input handlers that subclasses
 * override, plus the reset routine that returns the drawing area to the select tool. Initialize
 * sets End, and the base OnMouseUp calls InitializeDrawing while End is true. Escape goes through
 * KeyDown to ClearAll, which runs the two-argument reset. GetPoint parses typed coordinates, and
 * MouseMove moves the vertex at pDragHandleNum to a snapped, constrained or raw cursor position.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using norvoTia;
using norvoTia.Constants;

namespace norvoTia.Tools
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [Serializable()]
    public abstract class sdTool : IDisposable
    {
        public norvoTia.sdGeometry.Point3D lastPoint;

        public norvoTia.sdGeometry.Point2D lastWindPt;

        /// <summary>
        /// -1 means no handle is being dragged; MouseMove writes to the vertex at this index, so it
        /// must hold a valid vertex index during a drag.
        /// </summary>
        public int pDragHandleNum;

        /// <summary>
        /// While true, the base OnMouseUp resets the drawing area to the select tool.
        /// </summary>
        public bool End;

        internal DrawStateHolder.DragModeType DragMode;

        internal ExAction OwnerTool;
        protected bool bUserDefineFace;

        /// <summary>
        /// Both reset routines delete this line from the drawing and set it to null.
        /// </summary>
        public norvoTia.Objects.sdLine HandleMoveLine;

        static sdTool()
        {
            LicenseManager.Validate(typeof(sdTool));
        }

        public sdTool()
        {
            lastPoint = new sdGeometry.Point3D(0, 0, 0);
            lastWindPt = new sdGeometry.Point2D();
            pDragHandleNum = -1;
            bUserDefineFace = false;
        }

        public virtual void EnablePolar(norvoTia.Main.sdDrawArea sdraw)
        {
            sdraw.Polar.Enable = true;
        }

        public virtual void SetInitialize(norvoTia.Main.sdDrawArea draw)
        {

        }

        public virtual void DrawAfter(norvoTia.Main.sdDrawArea draw)
        {
            draw.GetRubberXorTool().Drawing(draw.renderer);
        }

        public virtual Objects.sdLine CreateLine(sdGeometry.Point3D p0, sdGeometry.Point3D p1, norvoTia.Main.sdDrawArea sdraw)
        {
            Objects.sdLine tmp = sdraw.CreateLine(p0, p1);
            // Every line made through this helper starts out white; an override can choose another
            // color.
            tmp.LineColor.FromSystemColor(Color.White);
            return tmp;
        }

        public virtual bool GetPoint(ref sdGeometry.Point3D pt, string text)
        {
            // Splits on commas into at most 100 pieces, and only 2 or 3 pieces are accepted: "3,4"
            // gives (3,4,0), "3,4,5" gives (3,4,5), while "3" or "1,2,3,4" return false and leave
            // pt unchanged. TryParse uses the current culture, so that culture's decimal separator
            // applies.
            string[] charList = text.Split(",".ToCharArray(), 100);
            if (charList.Length == 2)
            {
                double x, y;
                if (!double.TryParse(charList[0], out x))
                    return false;
                if (!double.TryParse(charList[1], out y))
                    return false;

                pt = new sdGeometry.Point3D(x, y, 0);
                return true;
            }

            if (charList.Length == 3)
            {
                double x, y, z;
                if (!double.TryParse(charList[0], out x))
                    return false;
                if (!double.TryParse(charList[1], out y))
                    return false;
                if (!double.TryParse(charList[2], out z))
                    return false;

                pt = new sdGeometry.Point3D(x, y, z);
                return true;
            }

            return false;
        }



        internal virtual void Attach(ExAction tool, norvoTia.Main.sdDrawArea sdraw)
        {
            // The owner is stored before SetInitialize runs, so an override of that hook can
            // already use OwnerTool.
            OwnerTool = tool;
            this.SetInitialize(sdraw);
        }

        public virtual void SetEnter(norvoTia.Main.sdDrawArea sdraw)
        {
        }

        public virtual void OnMouseEnter(norvoTia.Main.sdDrawArea sdraw, EventArgs e)
        {
        }

        public virtual void OnMouseLeave(norvoTia.Main.sdDrawArea sdraw, EventArgs e)
        {
        }

        //마우스 이벤트 함수
        public virtual void OnMouseDown(norvoTia.Main.sdDrawArea sdraw, norvoTia.External.Rendering.sdMouseEventArgs e)
        {
        }

        public virtual void OnMouseMove(norvoTia.Main.sdDrawArea sdraw, norvoTia.External.Rendering.sdMouseEventArgs e)
        {
        }

        public virtual void Initialize(norvoTia.Main.sdDrawArea sdraw)
        {
            sdraw.EventRouter.Items.Clear();
            // Unless a subclass clears End, the first base OnMouseUp after this call resets the
            // area to the select tool.
            End = true;
            sdraw.DrawOSnapObject = false;
        }

        public virtual void InsertDouble(double len, norvoTia.Utility.sdInterpreter inter)
        {
        }


        public virtual void InsertPoint(sdGeometry.Point3D pt, norvoTia.Utility.sdInterpreter inter)
        {
        }
        

        public virtual void InitialAction(norvoTia.Utility.sdInterpreter inter)
        {
            inter.UpdateCommandText("대상을 선택한 다음 동작을 선택하십시오");
        }

        public virtual void InputText(string text, norvoTia.Utility.sdInterpreter inter)
        {
            inter.UpdateCommandText("대상을 선택한 다음 동작을 선택하십시오");
        }

        public virtual void OnMouseUp(norvoTia.Main.sdDrawArea sdraw, norvoTia.External.Rendering.sdMouseEventArgs e)
        {
            if (End)
                InitializeDrawing(sdraw);
        }



        public virtual void InitializeDrawing(norvoTia.Main.sdDrawArea sdraw, bool cancel)
        {
            sdraw.Polar.Enable = false;

            sdraw.Disable(Constants.DrawingState.DrawSelectObjectOnly);
            sdraw.Disable(Constants.DrawingState.RubberbandRect);
            sdraw.Disable(Constants.DrawingState.DrawSelectObjectOnly);
            // This must be set first because the next line uses it as the index into Tools, which
            // makes the select tool the interpreter's active tool.
            sdraw.ActiveToolType = Constants.DrawToolType.Select;
            sdraw.Inter.activeTool = sdraw.Tools[(int)sdraw.ActiveToolType];
            DragMode = DrawStateHolder.DragModeType.None;
            pDragHandleNum = -1;
            sdraw.Selections.Initialize();

            // Setting the field to null after deletion keeps a second reset from deleting the same
            // line again.
            if (HandleMoveLine != null)
            {
                sdraw.DeleteObj(HandleMoveLine);
                HandleMoveLine = null;
            }
            


            // Only this overload prefills the input box with the construction prompt; the
            // one-argument version instead turns off panning and re-renders the viewports.
            sdraw.Inter.FillInputBox("건설명령:");
            sdraw.Inter.CancelTool();



            sdraw.DrawOSnapObject = false;

            sdraw.Refresh();

        }

        public virtual void InitializeDrawing(norvoTia.Main.sdDrawArea sdraw)
        {
            sdraw.Polar.Enable = false;

            sdraw.Disable(Constants.DrawingState.DrawSelectObjectOnly);
            sdraw.Disable(Constants.DrawingState.RubberbandRect);
            sdraw.Disable(Constants.DrawingState.DrawSelectObjectOnly);
            sdraw.ActiveToolType = Constants.DrawToolType.Select;
            sdraw.Inter.activeTool = sdraw.Tools[(int)sdraw.ActiveToolType];
            DragMode = DrawStateHolder.DragModeType.None;
            pDragHandleNum = -1;
            sdraw.Selections.Initialize();

            if (HandleMoveLine != null)
            {
                sdraw.DeleteObj(HandleMoveLine);
                HandleMoveLine = null;
            }

            sdraw.Inter.CancelTool();
            sdraw.DrawOSnapObject = false;
            sdraw.IsPanActive = false;
            sdraw.RenderViewports(false);
            sdraw.Refresh();
        }

        public virtual void ClearAll(norvoTia.Main.sdDrawArea sdraw)
        {
            // Escape ends here, through the overload that prefills the input box.
            InitializeDrawing(sdraw, true);
       
            pDragHandleNum = -1;


        }


        public virtual void KeyDown(norvoTia.Main.sdDrawArea sdraw, norvoTia.Main.sdKeyEventArgs e)
        {
            // Only Escape is handled by default; every other key is ignored unless a subclass
            // overrides this.
            if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
                ClearAll(sdraw);
        }

        public virtual void AddOCSicon(norvoTia.Objects.sdBase m_pDrawObj, norvoTia.Main.sdDrawArea sdraw)
        {
            //기준점 계산
            sdGeometry.Point3D pt = new sdGeometry.Point3D(0, 0, 0);
            // The base point is the object's first vertex, or the origin when it has none.
            if (m_pDrawObj.VertexList.Count > 0)
            {
                pt = new sdGeometry.Point3D(m_pDrawObj.VertexList[0]);
            }
            else
            {
                pt = new sdGeometry.Point3D(0, 0, 0);
            }

            norvoTia.View.sdViewport vp = sdraw.GetActiveViewport();

            // A matrix built from the active viewport's UCS matrix becomes the OCS axes before
            // TranslateAxes anchors them on the base point.
            norvoTia.sdGeometry.sdMatrix mat4 = new norvoTia.sdGeometry.sdMatrix(vp.UCSMatrix);
            m_pDrawObj.SetOCSAxis(mat4);
            m_pDrawObj.TranslateAxes(pt);
        }

        public virtual void MouseMove(object source, sdGeometry.Point2D pt, norvoTia.Objects.sdBase m_pDrawObj)
        {

            if (m_pDrawObj != null)
            {

                norvoTia.Main.sdDrawArea doc = m_pDrawObj.Document;

                // Cases are tried in priority order: an object snap near the cursor, then ortho,
                // then the erase-mode boundary snap, then polar tracking, and otherwise the raw
                // window point. Each accepted case returns, so later cases do not overwrite the
                // vertex.
                if (doc.Osnap.SnapType != norvoTia.External.Rendering.OSnapType.none)
                {
                    norvoTia.sdGeometry.Point3D tmpPt = doc.RenderGraphic.GetWindowPointEx(doc.Osnap.WorldPoint, doc.ActiveView);



                    norvoTia.sdGeometry.Point2D windpt = new norvoTia.sdGeometry.Point2D(tmpPt);

                    // A snap counts only within half the grip size in window distance: with
                    // GripSize 10, a cursor 4 away snaps, while one 6 away falls through to the
                    // other modes.
                    if (windpt.Distance(pt) < doc.GripSize / 2.0f)
                    {
                        // A left-button move at the snap point's window position is forwarded, so
                        // the document reacts as if the cursor sat exactly on the snap.
                        norvoTia.External.Rendering.sdMouseEventArgs e = new norvoTia.External.Rendering.sdMouseEventArgs(norvoTia.External.Rendering.ButtonEnum.Left, 0, (int)tmpPt.x, (int)tmpPt.y, 0);

                        doc.ForwardMouseMove(e);

                        m_pDrawObj.SetWorldVertex(pDragHandleNum, doc.Osnap.WorldPoint);

                        // In erase mode the snapped point is also added as a guide on the boundary
                        // profile.
                        if (doc.GetEraseMode())
                            doc.GetBoundaryProfile().AddGuide(doc.Osnap.WorldPoint);

                        return;
                    }
                }

                if (m_pDrawObj.Document.Ortho)
                {
                        norvoTia.sdGeometry.Point3D pt2 = m_pDrawObj.Document.GetMapPoint(pt);


                       // Ortho needs a previous vertex to project from, and it uses pDragHandleNum
                       // - 1, so the dragged handle must be at least 1. With one vertex or none,
                       // or on the first handle, the code falls through and no position is set in
                       // this branch.
                       if(m_pDrawObj.VertexList.Count > 1 && pDragHandleNum > 0)
                       {
                           pt2 = m_pDrawObj.Document.ActiveView.GetOrthoPoint(m_pDrawObj.VertexList[pDragHandleNum - 1], pt2);
                           m_pDrawObj.SetWorldVertex(pDragHandleNum, pt2);
                           return;
                       }
                }
                else if (m_pDrawObj.Document.GetEraseMode() && m_pDrawObj.Document.GetBoundaryProfile().IsSnapped)
                {
                    // Boundary snapping is reached only when ortho is off, because it sits in the
                    // else branch.
                    m_pDrawObj.SetWorldVertex(pDragHandleNum, m_pDrawObj.Document.GetBoundaryProfile().LastSnapPoint);
                    return;
                }
                else if (m_pDrawObj.Document.Polar.PolarStatus)
                {
                    m_pDrawObj.SetWorldVertex(pDragHandleNum, doc.Polar.LastPoint);
                    return;
                }
                else
                    m_pDrawObj.SetWindowVertex(pDragHandleNum, pt);
            }
        }

        public void Dispose()
        {

        }
    }
}
