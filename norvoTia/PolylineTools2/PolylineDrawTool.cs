/*
 * Draws chained line segments from clicks or typed coordinates. Each input commits the line being
 * dragged, if there is one, and starts a new line from the committed end. The rubber XOR tool
 * drags the new line's end vertex. It calls sdLineTool_mouseMove on each move, which stores the
 * dragged end in polar. ProcessInput starts its next line from the typed point to polar. Polar
 * tracking and object snap can replace a clicked point. Escape discards the line in progress,
 * unsubscribes the handler and ends the rubber tool.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using norvoTia.Tools;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.Utility;
using System.Windows.Forms;
using norvoTia.Main;
using norvoTia.Constants;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;

namespace PolylineTools2
{
    //선 툴
	 [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	class PolylineDrawTool : sdTool
	{
		/// <summary>
		/// Line being dragged; null before the first point and after Escape.
		/// </summary>
		sdLine line;
		/// <summary>
		/// Last dragged end position, used as the second vertex of lines started from typed input.
		/// </summary>
		Point3D polar;

        static PolylineDrawTool()
        {
            LicenseManager.Validate(typeof(PolylineDrawTool));
        }

        public PolylineDrawTool(sdDrawArea kc)
        {
            polar = new Point3D(0, 0, 0);
        }

        //선을 그릴수 있도록 초기화
        public override void InitialAction(sdInterpreter cui)
        {
            cui.UpdateCommandText("\t선 펴기: 첫번째 좌표 입력:");
        }

        public override void InputText(string s, sdInterpreter cui)
        {
            // Splits on single spaces: "10 20" gives two parts with z = 0, and "10 20 5" gives
            // three; a double space yields an empty part that fails to parse.
            string[] points = s.Split(" ".ToCharArray(), 100);
            if (points.Length == 2)
            {
                double x;
                if (double.TryParse(points[0], out x) == false)
                {
                    // A parse failure returns without updating the prompt.
                    return;
                }
                double y;
                if (double.TryParse(points[1], out y) == false)
                {
                    return;
                }
                ProcessInput(new Point3D(x, y, 0), cui.doc);
                cui.UpdateCommandText("\t선 펴기: 다음 좌표 입력(취소)");
            }
            else if (points.Length == 3)
            {
                double x;
                if (double.TryParse(points[0], out x) == false)
                {
                    return;
                }
                double y;
                if (double.TryParse(points[1], out y) == false)
                {
                    return;
                }
                double z;
                if (double.TryParse(points[2], out z) == false)
                {
                    return;
                }
                ProcessInput(new Point3D(x, y, z), cui.doc);
                cui.UpdateCommandText("\t선 펴기: 다음 좌표 입력(취소)");
            }
            else
            {
                cui.UpdateCommandText("\t선 펴기: 다음 좌표 입력(취소)");
            }
        }

		//마우스 버튼을 누르면 호출됨.
		public override void OnMouseDown(sdDrawArea m_KCanvas,sdMouseEventArgs wn)
		{
			End = false;
			Point3D p;

            // Commits the dragged line and takes its end vertex as the start of the next segment.
            if (line != null)
            {
                line.Regen();
                m_KCanvas.AddObject(line);
                m_KCanvas.EventRouter.Items.Add(line);
                p = line.VertexList[1];
                m_KCanvas.GetBoundaryProfile().DeactivateGuides();
                m_KCanvas.LastSnapPoint = p;
            }
            else
            {
                // First click only: enables polar tracking, subscribes the move handler once, and
                // uses the polar point when polar is active.
                base.EnablePolar(m_KCanvas);
				m_KCanvas.GetRubberXorTool().mouseMove += new RubberXorMouseMove(sdLineTool_mouseMove);
				Point2D pp = new Point2D(wn.X, wn.Y);
				p = m_KCanvas.GetMapPoint(pp);
				if(m_KCanvas.Polar.PolarStatus)
					p = m_KCanvas.Polar.LastPoint;
                m_KCanvas.LastSnapPoint = p;
            }
			if(m_KCanvas.EnablePolar)
				m_KCanvas.Polar.FirstPoint = p;

            m_KCanvas.SetRegenPending(true);
			m_KCanvas.Selections.Initialize();

            // With object snap active, the snapped world point replaces p, and the dragged handle
            // is moved there between removing and redrawing the XOR image.
            if (m_KCanvas.Osnap.SnapType != OSnapType.none)
            {
                if (pDragHandleNum != -1)
                {
                    m_KCanvas.GetRubberXorTool().RemoveExisting();
                    line.SetWorldVertex(pDragHandleNum, m_KCanvas.Osnap.WorldPoint);
                    m_KCanvas.GetRubberXorTool().RedrawExistingDrawing();

                }
                p = m_KCanvas.Osnap.WorldPoint;
                m_KCanvas.LastSnapPoint = p;
            }

			// Starts a zero-length line at p; handle 1, its end vertex, follows the cursor.
			line = m_KCanvas.CreateLine(p, p);
			List<sdBase> objList = new List<sdBase>();
			objList.Add( line );
			m_KCanvas.GetRubberXorTool().Start( objList );
			pDragHandleNum = 1;
            DragMode = DrawStateHolder.DragModeType.QuitPending;
            m_KCanvas.Inter.FillInputBox(p.GetString(4));

			m_KCanvas.Inter.UpdateCommandText("\t 선 펴기: 다음 좌표 입력(취소)", false);
		}

        //마우스가 움직일때 호출됨.
		public override void OnMouseMove(sdDrawArea m_KCanvas,sdMouseEventArgs wn)
		{
            m_KCanvas.GetRubberXorTool().MouseMove(new Point2D(wn.X, wn.Y));

            System.Console.WriteLine("m_KCanvas.Osnap.SnapType : " + m_KCanvas.Osnap.SnapType);
		}

		//마우스 버튼에서 손을 떼면 호출됨.
		public override void OnMouseUp(sdDrawArea m_KCanvas,sdMouseEventArgs wn)
		{
            base.OnMouseUp(m_KCanvas, wn);
		}

        //키보드 누르면 호출됨.
        public override void KeyDown(sdDrawArea kc, sdKeyEventArgs ke)
        {
            if (ke.KeyValue == (int)Keys.Escape)
            {
                Initialize(kc);
                line = null;
                InitializeDrawing(kc);
                // Removing a new delegate instance works because delegate removal matches by
                // target and method.
                kc.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(sdLineTool_mouseMove);
                kc.GetRubberXorTool().End();
            }
        }

		private void ProcessInput(Point3D pp, sdDrawArea m_KCanvas__)
		{
			End = false;

            if (line != null)
            {
                // Sets the dragged vertex to the typed point before committing the line.
                line.VertexList[pDragHandleNum] = pp;
                line.Regen();
                m_KCanvas__.AddObject(line);
                m_KCanvas__.Refresh();
            }
			m_KCanvas__.Selections.Initialize();
            line = m_KCanvas__.CreateLine(pp, polar);
			List<sdBase> objList = new List<sdBase>();
			objList.Add( line );
			m_KCanvas__.GetRubberXorTool().Start( objList );
			pDragHandleNum = 1;
            DragMode = DrawStateHolder.DragModeType.QuitPending;

            // Sends a synthetic left-button move at the cursor position, so the new line follows
            // without a physical move.
            m_KCanvas__.ProcessMouseMove(null, new sdMouseEventArgs(ButtonEnum.Left, 1, (int)m_KCanvas__.GetCursorObject().Position.x, (int)m_KCanvas__.GetCursorObject().Position.y, 0));
            m_KCanvas__.GetCursorObject().DrawLastCursor();
        }

        /// <summary>
        /// Rubber-tool move callback: moves HandleMoveLine's vertex 1 when set, and records the
        /// dragged vertex in polar.
        /// </summary>
        void sdLineTool_mouseMove(object sender, Point2D end)
        {
            if (HandleMoveLine != null) HandleMoveLine.SetWindowVertex(1, end);

            if (line != null) 
            {
                base.MouseMove(sender, end, line);
                polar = line.VertexList[pDragHandleNum];
            }
        }
	}
}
