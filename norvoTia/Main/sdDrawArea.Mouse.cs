/*
 * Gives new or attached entities the area's active layer, line, colour and shading settings,
 * redraws each viewport at pixel sizes derived from its stored fractions, and routes mouse enter,
 * leave, down, move and up events. A press goes first to the view cube, then to automatic pan or
 * orbit, then to an active navigation command, and only after those to a custom handler or to the
 * Tools slot for the active tool type. IsInitialized ties the three pointer handlers together. A
 * press on a cube face sets it, moves then only continue the rotate, and the release clears it. A
 * release within one pixel of the press, over a face, counts as a click that starts the turn to
 * that face. Each move also rebuilds the view-cube highlight, the tooltip overlay and the
 * object-snap state before the active tool sees it.
 */
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.View;
using Comparers2;
using Distances;
using Rendering.Selection;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace norvoTia.Main;

public partial class sdDrawArea : IDrawArea
{
	/// <summary>
	/// Registers a newly created entity in Objects2 and gives it the active settings. Unlike
	/// AttachEntity, it copies both RGBColor and ByColor whatever the colour mode and sets
	/// LineTypeScale as well as lineTypeScaleValue. It does not call ApplyBackgroundColor, and it
	/// ends with UpdateEntities, which drops the rubber band and resets drag anchors.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void InitializeObject(sdBase obj)
	{
		Objects2.Add(obj);
		obj.SetVisibilityFlag(false);
		obj.document = this;
		if (ActiveLayer == null)
		{
			// With no active layer the entity goes on the layer named "0".
			obj.LayerName = "0";
		}
		else
		{
			obj.LayerName = ActiveLayer.Name;
		}
		obj.lineTypeScaleValue = ActiveLineTypeScale;
		obj.LineType = ActiveLineTypeStr;
		obj.LineTypeScale = ActiveLineTypeScale;
		obj.LineColor.RGBColor = ActiveLineColor.RGBColor;
		obj.LineColor.ByColor = ActiveLineColor.ByColor;
		obj.PenWidth = ActiveLineWidth;
		obj.LineWeight = ActiveLineWeight;
		// The shading flags are assigned from their fields: GouraudOn takes IsGouraudOn, ShadedOn takes
		// IsShadedOn and WireFrameOn takes IsSmoothing. AttachEntity and SetObjectProperties
		// use the same mapping, so change all three together.
		if (obj is IShadingstatus)
		{
			IShadingstatus shadingstatus = obj as IShadingstatus;
			shadingstatus.GouraudOn = IsGouraudOn;
			shadingstatus.ShadedOn = IsShadedOn;
			shadingstatus.WireFrameOn = IsSmoothing;
		}
		obj.VertexOn = IsVertexOn;
		UpdateEntities();
	}

	/// <summary>
	/// Gives an existing entity the active settings without adding it to any list. Text and block
	/// inserts keep their own pen width, line type, scale and weight. ByColor is always copied. A
	/// concrete colour is copied only when the active mode is ByType.Color: as RGB when UseTrueType
	/// is set, and as a colour index otherwise.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void AttachEntity(sdBase pObj)
	{
		pObj.document = this;
		pObj.LayerName = ActiveLayer.Name;
		if (!(pObj is IText) && !(pObj is sdInsert))
		{
			pObj.PenWidth = ActiveLineWidth;
			pObj.lineTypeScaleValue = ActiveLineTypeScale;
			pObj.LineType = ActiveLineTypeStr;
			pObj.LineWeight = ActiveLineWeight;
		}
		pObj.LineColor.ByColor = ActiveLineColor.ByColor;
		if (ActiveLineColor.ByColor == ByType.Color)
		{
			if (ActiveLineColor.UseTrueType)
			{
				pObj.LineColor.RGBColor = ActiveLineColor.RGBColor;
			}
			else
			{
				pObj.LineColor.ColorIndex = ActiveLineColor.ColorIndex;
			}
		}
		pObj.ApplyBackgroundColor();
		if (pObj is IShadingstatus)
		{
			IShadingstatus shadingstatus = pObj as IShadingstatus;
			shadingstatus.GouraudOn = IsGouraudOn;
			shadingstatus.ShadedOn = IsShadedOn;
			shadingstatus.WireFrameOn = IsSmoothing;
		}
		pObj.VertexOn = IsVertexOn;
	}

	/// <summary>
	/// Follows the same steps as AttachEntity, except that the layer and line type come from the
	/// caller rather than from ActiveLayer and ActiveLineTypeStr. Pen width, scale and weight still
	/// come from the active settings.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void SetObjectProperties(sdBase obj, string layerName, string lineType)
	{
		obj.document = this;
		obj.LayerName = layerName;
		if (!(obj is IText) && !(obj is sdInsert))
		{
			obj.PenWidth = ActiveLineWidth;
			obj.lineTypeScaleValue = ActiveLineTypeScale;
			obj.LineType = lineType;
			obj.LineWeight = ActiveLineWeight;
		}
		obj.LineColor.ByColor = ActiveLineColor.ByColor;
		if (ActiveLineColor.ByColor == ByType.Color)
		{
			if (ActiveLineColor.UseTrueType)
			{
				obj.LineColor.RGBColor = ActiveLineColor.RGBColor;
			}
			else
			{
				obj.LineColor.ColorIndex = ActiveLineColor.ColorIndex;
			}
		}
		obj.ApplyBackgroundColor();
		if (obj is IShadingstatus)
		{
			IShadingstatus shadingstatus = obj as IShadingstatus;
			shadingstatus.GouraudOn = IsGouraudOn;
			shadingstatus.ShadedOn = IsShadedOn;
			shadingstatus.WireFrameOn = IsSmoothing;
		}
		obj.VertexOn = IsVertexOn;
	}

	/// <summary>
	/// Copies only the active colour and leaves ByColor as the entity has it. When the active mode
	/// is not ByType.Color, only document and the background step change.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void ApplyLineColor(sdBase obj)
	{
		obj.document = this;
		if (ActiveLineColor.ByColor == ByType.Color)
		{
			if (ActiveLineColor.UseTrueType)
			{
				obj.LineColor.RGBColor = ActiveLineColor.RGBColor;
			}
			else
			{
				obj.LineColor.ColorIndex = ActiveLineColor.ColorIndex;
			}
		}
		obj.ApplyBackgroundColor();
	}

	/// <summary>
	/// Turns off every clipping plane and passes drawBorders on to the renderer's border drawing.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void ResetClippingAndDrawBorders(bool drawBorders)
	{
		Renderer.DisableAllClippingPlane();
		Renderer.DrawAllBorder(drawBorders);
	}

	/// <summary>
	/// Redraws each viewport after converting its stored fractions to pixels against the current
	/// client size. With xr 0.25 and ScaleX 800, OriginX is 200; with hr 0.5 and ClientHeight 601,
	/// Height is 300 because the cast truncates 300.5. OnResize sets ScaleX and ClientHeight from
	/// Width and Height. drawAll goes to DrawNotSelectedObject, and the view is saved after the
	/// last viewport.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void RenderViewports(bool drawAll)
	{
		Renderer.EnableScissor();
		ResetClippingAndDrawBorders(true);
		Renderer.DisableRubberBand();
		UpdateEntities();
		for (int i = 0; i < Viewports.Count; i++)
		{
			sdViewport sdViewport = Viewports[i];
			sdViewport.OriginX = (int)(sdViewport.xr * ScaleX);
			sdViewport.OriginY = (int)(sdViewport.yr * ClientHeight);
			sdViewport.Width = (int)(sdViewport.wr * ScaleX);
			sdViewport.Height = (int)(sdViewport.hr * ClientHeight);
			Renderer.DrawNotSelectedObject(sdViewport, drawAll);
		}
		Renderer.SaveCurrentView();
	}

	/// <summary>
	/// Draws every viewport in full like RenderViewports(true), but with the setup in another
	/// order: UpdateEntities and the clipping reset come before EnableScissor.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void RenderAllViewports()
	{
		UpdateEntities();
		ResetClippingAndDrawBorders(true);
		Renderer.EnableScissor();
		Renderer.DisableRubberBand();
		for (int i = 0; i < Viewports.Count; i++)
		{
			sdViewport sdViewport = Viewports[i];
			sdViewport.OriginX = (int)(sdViewport.xr * ScaleX);
			sdViewport.OriginY = (int)(sdViewport.yr * ClientHeight);
			sdViewport.Width = (int)(sdViewport.wr * ScaleX);
			sdViewport.Height = (int)(sdViewport.hr * ClientHeight);
			Renderer.DrawNotSelectedObject(sdViewport, true);
		}
		Renderer.SaveCurrentView();
	}

	/// <summary>
	/// Marks the rubber band as not drawn, resets the drag anchor of each entity in Objects (not
	/// Objects2) and sets IsDrawingBlocked. OnResize repeats these steps inline.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void UpdateEntities()
	{
		RubberBand.isDrawn = false;
		for (int i = 0; i < Objects.Count; i++)
		{
			Objects[i].ResetDragAnchor();
		}
		IsDrawingBlocked = true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal bool IsNavigationIdle()
	{
		if (ViewTransform == ViewNavigation.NONE && !IsLayoutActive)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Computes frames per second from the whole milliseconds between lastSaveTime and
	/// lastUpdateTime. A gap of 40 ms gives 25, 3 ms gives 333 by integer division, and any gap
	/// over 1000 ms gives 0. A gap under 1 ms truncates to zero, so the method returns 0 instead of
	/// dividing by it.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal int GetFrameRate()
	{
		TimeSpan timeSpan = lastUpdateTime - lastSaveTime;
		if ((int)timeSpan.TotalMilliseconds == 0)
		{
			return 0;
		}
		return 1000 / (int)timeSpan.TotalMilliseconds;
	}

	/// <summary>
	/// While animation is on, the zoom is handed to animateOrientation in ZoomWindow mode.
	/// Otherwise the window between the screen positions of LastViewPoint and LastWorldPoint is
	/// applied to the active viewport at once, and the area is refreshed.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void ZoomToWindow()
	{
		sdViewport sdViewport = GetActiveViewport();
		if (IsAnimating())
		{
			animateOrientation.mode = AnimateMode.ZoomWindow;
			animateOrientation.Start(this);
		}
		else
		{
			sdViewport.ZoomWindow(GetWindowPoint(LastViewPoint).To2D, GetWindowPoint(LastWorldPoint).To2D);
			Refresh();
		}
	}

	/// <summary>
	/// Maps a pixel onto a unit sphere for trackball rotation. X and Y are scaled to about -1..1,
	/// using viewport entries 2 and 3 as width and height: with width 800, X 600 gives (1200 - 800)
	/// / 800 = 0.5. The planar length is capped at 1, so Z is at least the square root of 0.001 on
	/// the rim and never zero, and the vector is then normalized.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal Point3D ProjectToTrackball(Point2D point)
	{
		Point3D result = new Point3D(0.0, 0.0, 0.0);
		int[] viewport = new int[4];
		Renderer.GetViewport(viewport);
		result.X = (2.0 * point.X - viewport[2]) / viewport[2];
		result.Y = (2.0 * point.Y - viewport[3]) / viewport[3];
		result.Z = 0.0;
		double length = result.Length();
		length = ((!(length < 1.0)) ? 1.0 : length);
		result.Z = Math.Sqrt(1.001 - length * length);
		result.Normalize();
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void MultiplyActiveViewMatrix(bool update)
	{
		sdViewport viewport = Viewports[ActiveViewIndex];
		rendererInterpreter.ActiveViewMultiplyMatrix(viewport, update, Renderer);
	}

	/// <summary>
	/// Changes the first count points in place. Each point is multiplied by the inverse of the
	/// active viewport's UCS matrix and then shifted by p0. Because p0 is added after the
	/// transform, it must already be in world coordinates. Points past count are left alone.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void TransformToWorld(Point3D[] pts, int count, Point3D p0)
	{
		sdViewport sdViewport = GetActiveViewport();
		sdMatrix sdMatrix = sdViewport.UCSform.Inverse();
		sdMatrix.TransFormPts(pts, count);
		for (int i = 0; i < count; i++)
		{
			pts[i].X += p0.X;
			pts[i].Y += p0.Y;
			pts[i].Z += p0.Z;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void AddViewport(sdViewport viewport)
	{
		Viewports.Add(viewport);
	}

	/// <summary>
	/// Writes the label and the point to the console, with a separator from the string table
	/// between fields. X and Y get three decimals and Z gets four.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void PrintPoint(string label, Point3D Vec)
	{
		string format = "0.000";
		Console.WriteLine(label + Resources.StringTable.GetString2(16470) + Vec.X.ToString(format) + Resources.StringTable.GetString2(16470) + Vec.Y.ToString(format) + Resources.StringTable.GetString2(16470) + Vec.Z.ToString("0.0000"));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ResetBackgroundColor(object sender, EventArgs e)
	{
		document.BackGroundColor = Color.Black;
	}

	/// <summary>
	/// Ends any drag before clearing the selection set.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void ResetSelections()
	{
		DragMode = DrawStateHolder.DragModeType.None;
		Selections.Initialize();
	}

	/// <summary>
	/// Mouse enter goes to the slot of ActiveToolType as it stands. It does not switch to the
	/// Select slot for None or Select, as leave, down, move and up do.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void OnToolMouseEnter(object sender, EventArgs e)
	{
		Tools[(int)ActiveToolType].OnMouseEnter(this, e);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void OnToolMouseLeave(object sender, EventArgs e)
	{
		// None and Select have no tool of their own. The Select slot's tool handles the pointer in
		// both cases, and the mouse-down, mouse-up and mouse-move handlers follow the same rule.
		if (ActiveToolType == DrawToolType.none || ActiveToolType == DrawToolType.Select)
		{
			Tools[(int)DrawToolType.Select].OnMouseLeave(this, e);
		}
		else
		{
			Tools[(int)ActiveToolType].OnMouseLeave(this, e);
		}
	}

	/// <summary>
	/// Stores Width and Height as ScaleX and ClientHeight, which both viewport redraws read, and
	/// flags the layout and matrix for rebuild. It then clears the rubber band and drag anchors as
	/// UpdateEntities does, redraws, and drops any label text.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void OnResize(object sender, EventArgs e)
	{
		Renderer.RegenerateColorPicker = true;
		ScaleX = Width;
		ClientHeight = Height;
		IsLayoutActive = true;
		IsMatrixDirty = true;
		MarkSceneDirty();
		if (RubberBand != null)
		{
			RubberBand.isDrawn = false;
			for (int i = 0; i < Objects.Count; i++)
			{
				Objects[i].ResetDragAnchor();
			}
			IsDrawingBlocked = true;
		}
		RenderScene();
		LabelText = null;
	}

	/// <summary>
	/// On a right click with automatic orbit centring, sets the centre at the clicked pixel and
	/// sets IsClipped. IsClipped stops OnNavigationMouseDown from picking a new centre on later
	/// right presses in orthographic view.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void HandleRightClickOrbitCenter(object sender, sdMouseEventArgs e)
	{
		if (e.Button == ButtonEnum.Right && AutoCalCenterOfOrbit)
		{
			SetOrbitCenter(new Point2D(e.X, e.Y));
			IsClipped = true;
			Refresh();
		}
	}

	/// <summary>
	/// Takes the orbit centre from Renderer.GetOGLPos at the pixel. When its Depth flag comes back
	/// false, it uses GetMapPoint for the same pixel instead.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void SetOrbitCenter(Point2D screenPoint)
	{
		OrbitCtr = Renderer.GetOGLPos((int)screenPoint.X, (int)screenPoint.Y, 30, out var Depth);
		if (!Depth)
		{
			OrbitCtr = GetMapPoint(screenPoint);
		}
	}

	/// <summary>
	/// A hit on the view cube starts a rotate, records the press point for the click test in
	/// OnNavigationMouseUp, re-initializes the active tool and returns; a miss clears
	/// IsInitialized. Automatic pan and orbit begin navigation whatever the button, and the button
	/// only picks the transform: middle for pan, right for rotate. An active navigation command
	/// begins, saves the view and returns before any tool or handler sees the press.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void OnNavigationMouseDown(object sender, sdMouseEventArgs e)
	{
		if (naviBox != null && ShowViewCube)
		{
			ISelect selected = naviBox.SelectAt(new Point2D(e.X, e.Y));
			if (selected != null)
			{
				IsInitialized = true;
				ViewTransform = ViewNavigation.ROTATE;
				BeginViewNavigation(e, NavigationMode);
				naviBox.cursorPoint = new Point2D(e.X, e.Y);
				Tools[(int)ActiveToolType].Initialize(this);
				return;
			}
			IsInitialized = false;
		}
		if (AutoPan || AutoOrbit)
		{
			// Keeps BeginViewNavigation to one call when both AutoPan and AutoOrbit are on.
			bool navigationBegun = false;
			if (AutoPan)
			{
				if (e.Button == ButtonEnum.Middle)
				{
					ViewTransform = ViewNavigation.PAN;
					Document.SaveView(GetCurrentMatrix());
				}
				if (!navigationBegun)
				{
					BeginViewNavigation(e, NavigationMode);
				}
				navigationBegun = true;
			}
			if (AutoOrbit)
			{
				if (e.Button == ButtonEnum.Right)
				{
					new sdRect(0.0, 0.0, ScaleX, ClientHeight);
					// In orthographic view, a right press picks a new orbit centre unless
					// HandleRightClickOrbitCenter has set IsClipped.
					if (ActiveView.Projection == ProjType.Orthographic && !IsClipped && AutoCalCenterOfOrbit)
					{
						SetOrbitCenter(new Point2D(e.X, e.Y));
					}
					ViewTransform = ViewNavigation.ROTATE;
				}
				if (!navigationBegun)
				{
					BeginViewNavigation(e, NavigationMode);
				}
			}
		}
		else if (GetViewNavigation() != ViewNavigation.NONE)
		{
			isCommandActive = true;
			BeginViewNavigation(e, GetViewNavigation());
			Document.SaveView(GetCurrentMatrix());
			return;
		}
		ActivateViewportAt(e);
		if (AutoInput || IsToolNavigating())
		{
			// ActivateViewportAt runs twice, and only this second result counts. The tool or
			// handler sees the press only when it returns false.
			if (!ActivateViewportAt(e))
			{
				// With polar tracking on, the event is rebuilt at the screen position of the polar
				// point, so the tool and mouseDownHandler see the tracked point rather than the
				// raw cursor.
				if (Polar.PolarStatus)
				{
					Point3D windowPoint = GetWindowPoint(Polar.LastPoint);
					e = new sdMouseEventArgs(e.Button, e.Clicks, (int)windowPoint.x, (int)windowPoint.y, e.Delta);
				}
				// A registered navigationHandler takes the press instead of any tool. Tools only
				// get left-button presses.
				if (navigationHandler != null)
				{
					navigationHandler(this, e);
				}
				else if (ActiveToolType != DrawToolType.none && ActiveToolType != DrawToolType.Select)
				{
					if (e.Button == ButtonEnum.Left)
					{
						Tools[(int)ActiveToolType].OnMouseDown(this, e);
					}
				}
				else if (e.Button == ButtonEnum.Left)
				{
					Tools[(int)DrawToolType.Select].OnMouseDown(this, e);
				}
			}
		}
		// Runs for every press that gets past the early returns, after any tool, with the possibly
		// rebuilt event.
		if (mouseDownHandler != null)
		{
			mouseDownHandler(this, e);
		}
		RenderGraphic.RegenerateColorPicker = true;
		// A press stops a view left spinning by the previous rotate release and redraws it.
		if (ActiveView.Spin)
		{
			ActiveView.Spin = false;
			Refresh();
		}
	}

	/// <summary>
	/// A release within one pixel of the cube press point, over a face, starts the animated turn to
	/// that face's label through SetCommandDrawEx and returns. A release farther away just ends the
	/// drag.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void OnNavigationMouseUp(object sender, sdMouseEventArgs e)
	{
		if (naviBox != null)
		{
			Point2D p = new Point2D(e.X, e.Y);
			if (IsInitialized && !animateOrientation.AnimateOn)
			{
				if (naviBox.cursorPoint.Distance(p) < 1.0)
				{
					ISelect selected = naviBox.SelectAt(new Point2D(e.X, e.Y));
					if (selected != null)
					{
						animateOrientation.mode = AnimateMode.View;
						SelectionRenderer selectionRenderer = selected as SelectionRenderer;
						IsInitialized = false;
						SetCommandDrawEx(selectionRenderer.Target.Label);
						EndViewNavigation(e, NavigationMode);
						Tools[(int)ActiveToolType].Initialize(this);
						return;
					}
				}
				else
				{
					IsInitialized = false;
					EndViewNavigation(e, NavigationMode);
					return;
				}
			}
			else if (IsInitialized)
			{
				// While the view still turns to a face, a press on the cube is taken as no click:
				// its release only ends the rotate.
				IsInitialized = false;
				EndViewNavigation(e, NavigationMode);
				return;
			}
		}
		if (AutoPan)
		{
			// With automatic pan on, a pan mode ends here and the release goes no further.
			if (NavigationMode == ViewNavigation.PAN)
			{
				EndViewNavigation(e, NavigationMode);
				return;
			}
		}
		else if (GetViewNavigation() == ViewNavigation.ROTATE && e.Button == ButtonEnum.Left)
		{
			// A left release ends an explicit rotate command, also ends NavigationMode, and leaves
			// the view spinning with auto scale on. Tools and handlers do not see it.
			EndViewNavigation(e, GetViewNavigation());
			EndViewNavigation(e, NavigationMode);
			IsAutoScale = true;
			ActiveView.Spin = true;
			return;
		}
		// An automatic orbit release also starts the spin, but the event still goes on to the tool
		// and handlers.
		if (AutoOrbit && NavigationMode == ViewNavigation.ROTATE)
		{
			IsAutoScale = true;
			EndViewNavigation(e, NavigationMode);
			ActiveView.Spin = true;
		}
		if (AutoInput || IsToolNavigating())
		{
			// Uses the same dispatch as the press, with panHandler taking precedence over the
			// tools.
			if (panHandler != null)
			{
				panHandler(this, e);
			}
			else if (ActiveToolType != DrawToolType.none && ActiveToolType != DrawToolType.Select)
			{
				if (e.Button == ButtonEnum.Left)
				{
					Tools[(int)ActiveToolType].OnMouseUp(this, e);
				}
			}
			else if (e.Button == ButtonEnum.Left)
			{
				Tools[(int)DrawToolType.Select].OnMouseUp(this, e);
			}
		}
		if (mouseUpHandler != null)
		{
			mouseUpHandler(this, e);
		}
	}

	/// <summary>
	/// Collects, in list order, the entities in Objects2 whose ToolTips is not the empty string.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private List<sdBase> GetTooltipObjects()
	{
		List<sdBase> list = new List<sdBase>();
		for (int i = 0; i < Objects2.Count; i++)
		{
			if (Objects2[i].ToolTips != "")
			{
				list.Add(Objects2[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// The cube highlight is cleared on every move and set again only while the cursor is over a
	/// face and fly mode is off. A visible tooltip overlay forces a repaint so it can be hidden.
	/// Outside animation and fly mode, the overlay comes back on only if an entity with a tooltip
	/// is the top pick within 10 of the cursor.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void ProcessMouseMove(object sender, sdMouseEventArgs e)
	{
		lastMouseArgs = e;
		CursorPosition = new Point2D(e.X, e.Y);
		IsCursorMoved = true;
		bool needsRepaint = false;
		if (naviBox != null)
		{
			naviBox.highlightedObj = null;
		}
		if (naviBox != null && !IsFlyNavigating && ShowViewCube)
		{
			ISelect selected = naviBox.SelectAt(new Point2D(e.X, e.Y));
			if (selected is SelectionRenderer selectionRenderer)
			{
				naviBox.highlightedObj = selectionRenderer.Target;
				needsRepaint = true;
			}
		}
		if (OverlayEnabled)
		{
			needsRepaint = true;
		}
		if (animationTimer == null && !ActiveView.IsFlyOn())
		{
			OverlayEnabled = false;
			List<sdBase> list = GetTooltipObjects();
			if (list.Count > 0)
			{
				ScreenOrigin = new Point2D(e.X, e.Y);
				sdBase sdBase = SelectTopObject(new Point2D(e.X, e.Y), 10.0, list);
				if (sdBase != null)
				{
					OverlayEnabled = true;
					OverlayItem.Text = sdBase.ToolTips;
					needsRepaint = true;
				}
			}
		}
		// While a cube drag is in progress, the move only continues the rotate; snaps, tools and
		// handlers are skipped.
		if (IsInitialized)
		{
			ContinueViewNavigation(e, ViewTransform);
			Refresh();
			return;
		}
		// With the camera off, automatic pan continues only while the middle button is held, and
		// automatic orbit only while the right one is.
		if (!camera.On)
		{
			if (AutoPan || AutoOrbit)
			{
				if (AutoPan && e.Button == ButtonEnum.Middle)
				{
					isCommandActive = true;
					ContinueViewNavigation(e, ViewTransform);
					needsRepaint = true;
				}
				if (AutoOrbit && e.Button == ButtonEnum.Right)
				{
					ContinueViewNavigation(e, ViewTransform);
					needsRepaint = true;
				}
			}
			else if (GetViewNavigation() != ViewNavigation.NONE)
			{
				// The first move begins an explicit navigation command that OnNavigationMouseDown
				// has not already started. A rotate without automatic centring takes its orbit
				// centre from that first cursor position, and later moves continue it.
				if (!isCommandActive)
				{
					BeginViewNavigation(e, GetViewNavigation());
					isCommandActive = true;
					if (GetViewNavigation() == ViewNavigation.ROTATE && !AutoCalCenterOfOrbit)
					{
						SetOrbitCenter(new Point2D(e.X, e.Y));
					}
				}
				else
				{
					ContinueViewNavigation(e, GetViewNavigation());
				}
				Refresh();
				return;
			}
		}
		Point2D point2D = new Point2D(e.X, e.Y);
		// Object snap runs only when no navigation mode is set and XOR drawing is off. A hit is
		// kept as a snap point only when snapping is not suspended and DrawOSnapObject is set.
		// ObjectSnap2.Type follows Osnap.Type either way.
		if (NavigationMode == ViewNavigation.NONE && !XORMode)
		{
			hasSnapPoint = false;
			if (SnapToObjects(point2D, visualProperty.OsnapSize, new List<sdSelectBase>(Objects2)))
			{
				ObjectSnap2.Type = Osnap.Type;
				if (!isSuspended && DrawOSnapObject)
				{
					ObjectSnap2.WorldPoint = Osnap.WorldPoint;
					ObjectSnap2.Type = Osnap.Type;
					hasSnapPoint = true;
				}
			}
			else
			{
				hasSnapPoint = false;
			}
			ObjectSnap2.Type = Osnap.Type;
		}
		Point3D point3D = GetMapPoint(point2D);
		// Stores the world point under the cursor on the None slot's tool on each move that gets
		// this far.
		Tools[(int)DrawToolType.none].lastPoint = point3D;
		if (NavigationMode == ViewNavigation.NONE)
		{
			if (!XORMode)
			{
				if (hasSnapPoint)
				{
					RefreshQuick();
					UpdateScene();
				}
			}
			else
			{
				// In XOR mode the snap marker is redrawn on a hit and cleared when the type is
				// none. Neither happens when snapping is suspended, DrawOSnapObject is off or
				// SnapOnRedraw is set.
				if (SnapToObjects(point2D, visualProperty.OsnapSize, new List<sdSelectBase>(Objects2)))
				{
					ObjectSnap2.Type = Osnap.Type;
					if (!isSuspended && DrawOSnapObject && !SnapOnRedraw)
					{
						RefreshObjectSnap();
					}
				}
				ObjectSnap2.Type = Osnap.Type;
				if (ObjectSnap2.Type == OSnapType.none && !isSuspended && DrawOSnapObject && !SnapOnRedraw)
				{
					ClearObjectSnap();
				}
				if (isBackgroundSet)
				{
					FrameNotifierField.UpdateSnapState(Renderer, point3D);
				}
			}
		}
		if (AutoInput || IsToolNavigating())
		{
			// Moves that already need a repaint, such as a cube highlight, a tooltip or an
			// automatic pan or orbit drag, are not forwarded to the tool. Unlike presses and
			// releases, moves are forwarded for any button.
			if (!needsRepaint)
			{
				if (Polar.PolarStatus)
				{
					Point3D windowPoint = GetWindowPoint(Polar.LastPoint);
					e = new sdMouseEventArgs(e.Button, e.Clicks, (int)windowPoint.x, (int)windowPoint.y, e.Delta);
				}
				// A registered viewChanged handler takes the move instead of any tool.
				if (viewChanged != null)
				{
					viewChanged(this, e);
				}
				else if (ActiveToolType != DrawToolType.none && ActiveToolType != DrawToolType.Select)
				{
					Tools[(int)ActiveToolType].OnMouseMove(this, e);
				}
				else
				{
					Tools[(int)DrawToolType.Select].OnMouseMove(this, e);
				}
			}
		}
		if (mouseMoveHandler != null)
		{
			mouseMoveHandler(this, e);
		}
		// The magnifier follows the cursor and forces a repaint.
		if (ActiveView.EnableMagnifierView)
		{
			needsRepaint = true;
			ActiveView.ShowPickAt(new Point2D(e.X, e.Y));
		}
		// needsRepaint collects every reason to repaint on this move. The repaint is suppressed during fly
		// mode or animation, which redraw on their own.
		if (needsRepaint && !ActiveView.IsFlyOn() && animationTimer == null)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Picks an orbit centre on geometry under the cursor. The pixel becomes world points at Z 0.01
	/// and 0.99 in the active viewport, which form a ray. Each entity in Objects2 adds its vertex
	/// points for that ray, each vertex is weighted by ray.GetIpos, and after an ascending sort the
	/// lowest weight wins. With no vertices, SetOrbitCenter supplies the centre instead.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void PickOrbitCenter(sdMouseEventArgs e)
	{
		Point3D[] rayPoints = new Point3D[2]
		{
			new Point3D(0.0, 0.0, 0.0),
			new Point3D(0.0, 0.0, 0.0)
		};
		Point2D point2D = new Point2D(e.X, e.Y);
		sdViewport viewPortInfo = Viewports[ActiveViewIndex];
		rayPoints[0] = new Point3D(point2D.X, point2D.Y, 0.01);
		rayPoints[0] = Renderer.GetWorldPointEx(rayPoints[0], viewPortInfo);
		rayPoints[1] = new Point3D(point2D.X, point2D.Y, 0.99);
		rayPoints[1] = Renderer.GetWorldPointEx(rayPoints[1], viewPortInfo);
		List<Point3D> vertices = new List<Point3D>();
		for (int i = 0; i < Objects2.Count; i++)
		{
			Objects2[i].CollectVertexPoints(rayPoints, vertices);
		}
		if (vertices.Count > 0)
		{
			Line3D ray = new Line3D(rayPoints[0], rayPoints[1]);
			DistanceComparer distanceComparer = new DistanceComparer();
			distanceComparer.Ascending = true;
			List<WeightedPoint> weightedPoints = new List<WeightedPoint>();
			for (int j = 0; j < vertices.Count; j++)
			{
				weightedPoints.Add(new WeightedPoint(vertices[j], ray.GetIpos(vertices[j])));
			}
			weightedPoints.Sort(distanceComparer);
			OrbitCtr = weightedPoints[0].Position;
		}
		else
		{
			SetOrbitCenter(new Point2D(e.X, e.Y));
		}
	}

	/// <summary>
	/// Returns true only while the grid is shown and the active tool is Pan, Orbit3D or ZoomWindow.
	/// The pointer handlers then pass events to tools even with AutoInput off.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal bool IsToolNavigating()
	{
		if (GetShowGrid())
		{
			if (ActiveToolType != DrawToolType.Pan && ActiveToolType != DrawToolType.Orbit3D)
			{
				return ActiveToolType == DrawToolType.ZoomWindow;
			}
			return true;
		}
		return false;
	}
}
