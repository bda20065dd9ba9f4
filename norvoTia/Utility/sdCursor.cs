/*
 * Holds a drawing-area cursor's mode, cross and pick sizes, colours and last position in world and
 * window coordinates, and draws it. Draw builds the cross and pick box around the origin, turning
 * pixel-style sizes into world lengths through the renderer. The show, hide and DrawXorCursor
 * methods draw the cursor into every viewport on the front buffer with rubber band on, then return
 * to the back buffer. isCursorDrawn records whether a copy is on screen, so the old position is
 * drawn again before a new one is drawn. The static constructor validates the license on first
 * use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using norvoTia.View;
using Licensing3;

namespace norvoTia.Utility
{
	[Serializable]
	[LicenseProvider(typeof(LicenseKeyProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class sdCursor
	{
		private CursorMode mode;

		/// <summary>
		/// Half length of the cross arms before world conversion in Draw; defaults to 30.
		/// </summary>
		private double crossSize;

		internal List<sdBase> capturedObjects;

		/// <summary>
		/// True while a cursor copy is held to be on screen at worldPosition and windowPosition;
		/// ReplaceObjects and ClearObjects also reset it.
		/// </summary>
		internal bool isCursorDrawn;

		internal static int InstanceCount;

		private sdDrawArea drawArea;

		private Color crossColor;

		private Color boxColor;

		/// <summary>
		/// Filled by SetCrossColor, so it must exist before LoadDefault runs in the constructor;
		/// boxRgb works the same way for the box.
		/// </summary>
		private float[] crossRgb;

		private float[] boxRgb;

		internal Point3D worldPosition;

		internal Point2D windowPosition;

		/// <summary>
		/// Half size of the pick box before world conversion; defaults to 20.
		/// </summary>
		private double pickSize;

		/// <summary>
		/// DrawXorCursor does nothing while this is false; EraseCursorAt always clears it, and the
		/// Draw helpers clear it when XORMode is off.
		/// </summary>
		private bool drawCursorFlag;

		internal bool isEnabled;

		public bool drawCursor
		{
			get
			{
				return drawCursorFlag;
			}
			set
			{
				drawCursorFlag = value;
			}
		}

		internal CursorMode GetMode()
		{
			return mode;
		}

		internal void SetMode(CursorMode value)
		{
			// Hiding first means a copy marked drawn is redrawn on the front buffer, and the flag
			// is cleared, before the mode changes.
			HideCursor();
			mode = value;
		}

		internal double GetPickSize()
		{
			return pickSize;
		}

		internal void SetPickSize(double value)
		{
			pickSize = value;
		}

		internal double GetCrossSize()
		{
			return crossSize;
		}

		internal void SetCrossSize(double value)
		{
			crossSize = value;
		}

		internal Color GetCrossColor()
		{
			return crossColor;
		}

		/// <summary>
		/// Keeps the Color and its float components in step, so Draw can pass crossRgb straight to
		/// the renderer.
		/// </summary>
		internal void SetCrossColor(Color value)
		{
			crossColor = value;
			sdColor.ToComponents(value, crossRgb);
		}

		internal Color GetBoxColor()
		{
			return boxColor;
		}

		internal void SetBoxColor(Color value)
		{
			boxColor = value;
			sdColor.ToComponents(value, boxRgb);
		}

		public Point3D Position
		{
			get
			{
				return worldPosition;
			}
		}

		internal sdCursor(sdDrawArea d)
		{
			crossSize = 30.0;
			capturedObjects = new List<sdBase>();
			crossRgb = new float[4];
			boxRgb = new float[4];
			worldPosition = new Point3D(0.0, 0.0, 0.0);
			windowPosition = new Point2D(0.0, 0.0);
			pickSize = 20.0;
			drawCursorFlag = true;
			drawArea = d;
			LoadDefault();
		}

		/// <summary>
		/// Copies the given entries into this cursor's own list, replacing the old ones.
		/// </summary>
		internal void ReplaceObjects(List<sdBase> objects)
		{
			isCursorDrawn = false;
			capturedObjects.Clear();
			capturedObjects.AddRange(objects);
		}

		internal void ClearObjects()
		{
			isCursorDrawn = false;
			capturedObjects.Clear();
		}

		public void LoadDefault()
		{
			SetCrossSize(30.0);
			pickSize = 20.0;
			SetCrossColor(Color.White);
			SetBoxColor(Color.White);
		}

		/// <summary>
		/// Each length is the distance between the renderer's world points for (0,0,0) and
		/// (size,0,0). If pickSize 20 maps to points 10 units apart, boxHalfSize is 10 and the box
		/// runs from -10 to 10 on both axes. Any other mode draws nothing.
		/// </summary>
		public void Draw(IRenderer render)
		{
			double boxHalfSize = 0.5;
			Point3D[] boxCorners = new Point3D[4];
			render.DisableLight();
			render.Set2DColor(new float[3]
			{
				1f,
				1f,
				1f
			});
			render.SetLineWidth(1f);
			if (GetMode() == CursorMode.Circle_Standard)
			{
				Point3D worldOrigin = render.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
				Point3D worldAtSize = render.GetWorldPointEx(new Point3D(GetPickSize(), 0.0, 0.0));
				boxHalfSize = worldOrigin.Distance(worldAtSize);
				worldOrigin = render.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
				worldAtSize = render.GetWorldPointEx(new Point3D(crossSize, 0.0, 0.0));
				double crossHalfSize = worldOrigin.Distance(worldAtSize);
				render.Set2DColor(crossRgb);
				// The cross is two lines through the origin, vertical then horizontal, in
				// crossRgb; the box is a closed loop in boxRgb.
				Point3DList point3DList = new Point3DList();
				point3DList.Add(new Point3D(0.0, 0.0 - crossHalfSize, 0.0));
				point3DList.Add(new Point3D(0.0, crossHalfSize, 0.0));
				render.DrawLine(point3DList, false);
				point3DList.Clear();
				point3DList.Add(new Point3D(0.0 - crossHalfSize, 0.0, 0.0));
				point3DList.Add(new Point3D(crossHalfSize, 0.0, 0.0));
				render.DrawLine(point3DList, false);
				render.Set2DColor(boxRgb);
				boxCorners[0] = new Point3D(0.0 - boxHalfSize, 0.0 - boxHalfSize, 0.0);
				boxCorners[1] = new Point3D(boxHalfSize, 0.0 - boxHalfSize, 0.0);
				boxCorners[2] = new Point3D(boxHalfSize, boxHalfSize, 0.0);
				boxCorners[3] = new Point3D(0.0 - boxHalfSize, boxHalfSize, 0.0);
				render.DrawLineLoop(boxCorners);
			}
			else if (GetMode() == CursorMode.Circle_Solid)
			{
				// Circle_Solid draws only the pick box, with no cross.
				Point3D worldOrigin = render.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
				Point3D worldAtSize = render.GetWorldPointEx(new Point3D(GetPickSize(), 0.0, 0.0));
				boxHalfSize = worldOrigin.Distance(worldAtSize);
				worldOrigin = render.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
				worldAtSize = render.GetWorldPointEx(new Point3D(crossSize, 0.0, 0.0));
				worldOrigin.Distance(worldAtSize);
				render.Set2DColor(boxRgb);
				boxCorners[0] = new Point3D(0.0 - boxHalfSize, 0.0 - boxHalfSize, 0.0);
				boxCorners[1] = new Point3D(boxHalfSize, 0.0 - boxHalfSize, 0.0);
				boxCorners[2] = new Point3D(boxHalfSize, boxHalfSize, 0.0);
				boxCorners[3] = new Point3D(0.0 - boxHalfSize, boxHalfSize, 0.0);
				render.DrawLineLoop(boxCorners);
			}
			render.SetLineWidth(1f);
		}

		internal void ResetDrawn()
		{
			isCursorDrawn = false;
		}

		internal void NoOp()
		{
		}

		/// <summary>
		/// Each viewport's pixel rectangle is rebuilt from its fractions before drawing: x and
		/// width scale by ScaleX, y and height by ClientHeight. With xr 0.25 and ScaleX 800,
		/// OriginX is 200; the int cast truncates fractions.
		/// </summary>
		internal void DrawCursorAt(Point3D point)
		{
			for (int i = 0; i < drawArea.Viewports.Count; i++)
			{
				sdViewport viewport = drawArea.Viewports[i];
				viewport.OriginX = (int)(viewport.xr * drawArea.ScaleX);
				viewport.OriginY = (int)(viewport.yr * drawArea.ClientHeight);
				viewport.Width = (int)(viewport.wr * drawArea.ScaleX);
				viewport.Height = (int)(viewport.hr * drawArea.ClientHeight);
				drawArea.Renderer.DrawCursor(viewport, point);
			}
			if (!sdDrawArea.XORMode)
			{
				drawCursor = false;
			}
		}

		internal void DrawCursorWindow(Point2D point)
		{
			for (int i = 0; i < drawArea.Viewports.Count; i++)
			{
				sdViewport viewport = drawArea.Viewports[i];
				viewport.OriginX = (int)(viewport.xr * drawArea.ScaleX);
				viewport.OriginY = (int)(viewport.yr * drawArea.ClientHeight);
				viewport.Width = (int)(viewport.wr * drawArea.ScaleX);
				viewport.Height = (int)(viewport.hr * drawArea.ClientHeight);
				drawArea.Renderer.DrawCursor(viewport, point);
			}
			if (!sdDrawArea.XORMode)
			{
				drawCursor = false;
			}
		}

		/// <summary>
		/// Issues the same renderer call as DrawCursorAt, but clears drawCursor whatever XORMode
		/// is.
		/// </summary>
		internal void EraseCursorAt(Point3D point)
		{
			for (int i = 0; i < drawArea.Viewports.Count; i++)
			{
				sdViewport viewport = drawArea.Viewports[i];
				viewport.OriginX = (int)(viewport.xr * drawArea.ScaleX);
				viewport.OriginY = (int)(viewport.yr * drawArea.ClientHeight);
				viewport.Width = (int)(viewport.wr * drawArea.ScaleX);
				viewport.Height = (int)(viewport.hr * drawArea.ClientHeight);
				drawArea.Renderer.DrawCursor(viewport, point);
			}
			drawCursor = false;
		}

		/// <summary>
		/// Draws at the old world position first if a copy is marked drawn, then at the mouse's map
		/// point. It stores that point and its round-tripped window point, then refreshes the
		/// scene.
		/// </summary>
		internal void ShowCursorAtMouse(sdMouseEventArgs e)
		{
			drawArea.Renderer.EnableRubberBand();
			drawArea.Renderer.ClearStencil();
			if (isCursorDrawn)
			{
				DrawCursorAt(worldPosition);
			}
			Point3D mapPoint = drawArea.GetMapPoint(new Point2D(e.X, e.Y));
			DrawCursorAt(mapPoint);
			isCursorDrawn = true;
			worldPosition = mapPoint;
			Point3D windowPoint = drawArea.GetWindowPoint(mapPoint);
			windowPosition = new Point2D(windowPoint.X, windowPoint.Y);
			drawArea.Renderer.DisableRubberBand();
			drawArea.UpdateScene();
		}

		/// <summary>
		/// Only records positions, and only when XORMode is off; windowPosition is the raw mouse
		/// position, not one recomputed from the map point.
		/// </summary>
		public void MouseMoveCursor(sdMouseEventArgs e)
		{
			if (!sdDrawArea.XORMode)
			{
				Point3D mapPoint = drawArea.GetMapPoint(new Point2D(e.X, e.Y));
				worldPosition = mapPoint;
				windowPosition = new Point2D(e.X, e.Y);
			}
		}

		/// <summary>
		/// Orthographic views and non-snap views redraw at the stored window position; only a
		/// non-orthographic view with SnapGrid uses the world position.
		/// </summary>
		internal void HideCursor()
		{
			if (isCursorDrawn)
			{
				drawArea.Renderer.EnableRubberBand();
				drawArea.Renderer.DrawFrontBuffer();
				if (drawArea.ActiveView.Projection == ProjType.Orthographic)
				{
					DrawCursorWindow(windowPosition);
				}
				else if (drawArea.ActiveView.SnapGrid)
				{
					DrawCursorAt(worldPosition);
				}
				else
				{
					DrawCursorWindow(windowPosition);
				}
				isCursorDrawn = false;
				drawArea.Renderer.DisableRubberBand();
				drawArea.Renderer.DrawBackBuffer();
			}
		}

		/// <summary>
		/// Mirror of HideCursor: it returns when a copy is already marked drawn, otherwise draws
		/// with the same projection choice and sets the flag.
		/// </summary>
		public void DrawLastCursor()
		{
			if (isCursorDrawn)
			{
				return;
			}
			drawArea.Renderer.EnableRubberBand();
			drawArea.Renderer.DrawFrontBuffer();
			if (drawArea.ActiveView.Projection == ProjType.Orthographic)
			{
				DrawCursorWindow(windowPosition);
			}
			else if (drawArea.ActiveView.SnapGrid)
			{
				DrawCursorAt(worldPosition);
			}
			else
			{
				DrawCursorWindow(windowPosition);
			}
			isCursorDrawn = true;
			drawArea.Renderer.DisableRubberBand();
			drawArea.Renderer.DrawBackBuffer();
		}

		public void MouseMove(sdMouseEventArgs e)
		{
		}

		/// <summary>
		/// Needs both XORMode and drawCursor. It flushes, redraws any old copy, then draws at
		/// point.
		/// </summary>
		internal void DrawXorCursor(Point3D point)
		{
			if (!sdDrawArea.XORMode)
			{
				return;
			}

			if (!drawCursor)
			{
				return;
			}

			drawArea.Renderer.Flush();
			drawArea.Renderer.EnableRubberBand();
			drawArea.Renderer.DrawFrontBuffer();
			if (isCursorDrawn)
			{
				if (drawArea.ActiveView.Projection == ProjType.Orthographic)
				{
					DrawCursorWindow(windowPosition);
				}
				else if (drawArea.ActiveView.SnapGrid)
				{
					DrawCursorAt(worldPosition);
				}
				else
				{
					DrawCursorWindow(windowPosition);
				}
			}
			Point3D point2 = point;
			// In orthographic views the point is projected through the renderer and the active
			// view, then drawn as a window cursor; otherwise it is drawn in world space and
			// windowPosition comes from the draw area.
			if (drawArea.ActiveView.Projection == ProjType.Orthographic)
			{
				Point3D windowPointEx = drawArea.Renderer.GetWindowPointEx(point2, drawArea.ActiveView);
				DrawCursorWindow(new Point2D(windowPointEx.x, windowPointEx.y));
				windowPosition = new Point2D(windowPointEx.x, windowPointEx.y);
			}
			else
			{
				DrawCursorAt(point2);
				Point3D windowPoint = drawArea.GetWindowPoint(point);
				windowPosition = new Point2D(windowPoint.X, windowPoint.Y);
			}
			isCursorDrawn = true;
			worldPosition = point2;
			drawArea.Renderer.DisableRubberBand();
			drawArea.Renderer.DrawBackBuffer();
		}

		static sdCursor()
		{
			LicenseManager.Validate(typeof(sdCursor));
		}
	}
}
