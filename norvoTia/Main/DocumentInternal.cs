/*
 * Wraps one sdDrawArea and exposes its state and operations under a separate set of property and
 * method names, forwarding each call straight to that object. Every member reads or writes the
 * shared `doc` instance, so all instances built on the same sdDrawArea see each other's changes. A
 * host attaches a renderer through InitializationFormApp, routes window input through the
 * DrawArea_* handlers, and drives drawing through the render, pick and timer methods. Loading the
 * type first validates a license, and only a few members do more than forward.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.External;
using norvoTia.Frustum;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.View;
using norvoTia.Visual;
using norvoTia.Professional.Shader;

namespace norvoTia.Main
{
	/// <summary>
	/// The license is checked once, in the static constructor, before any instance can be made.
	/// </summary>
	[LicenseProvider(typeof (LicenseKeys.LicenseKeyProvider))]
	public class DocumentInternal
	{
		/// <summary>
		/// The drawing area that every member delegates to. The constructor does not check it for
		/// null, so a null argument fails only at the first member access.
		/// </summary>
		public sdDrawArea doc;

		public norvoTia.View.VirtualTrackBall viewCube
		{
			get { return doc.TrackBall; }
			set { doc.TrackBall = value; }
		}

		public bool ShowDepthQuad
		{
			get { return doc.isShaderEnabled; }
			set { doc.isShaderEnabled = value; }
		}

		public bool EnableViewCube
		{
			get { return doc.IsInitialized; }
		}

		public norvoTia.Professional.Shader.ShaderQuad QuadShaders
		{
			get { return doc.quadShader; }
		}

		public norvoTia.Professional.Shader.ShaderShaded ShaderShd
		{
			get { return doc.shadedShader; }
		}

		public norvoTia.Professional.Shader.ShaderShadow ShadowShd
		{
			get { return doc.shadowShader; }
		}

		/// <summary>
		/// Despite its name, this integer reads and writes doc.retryCount.
		/// </summary>
		public int bDrawShadow
		{
			get { return doc.retryCount; }
			set { doc.retryCount = value; }
		}

		public norvoTia.Visual.RubberXor RubberXor
		{
			get { return doc.GetRubberXorTool(); }
		}

		public norvoTia.Objects.sdWindowSelectionRect WindowSelectionObj
		{
			get { return doc.WindowSelectionRectObj; }
		}

		public bool SpecialPerpectivePan
		{
			get { return doc.IsDimensioning; }
		}

		public norvoTia.External.Rendering.IUserControl Parent
		{
			get { return doc.userControl; }
			set { doc.userControl = value; }
		}

		public bool ShaderRunning
		{
			get { return doc.isHardwareAccelerated; }
			set { doc.isHardwareAccelerated = value; }
		}

		public bool RegenRubberObject
		{
			get { return doc.IsDrawingBlocked; }
			set { doc.IsDrawingBlocked = value; }
		}

		public norvoTia.Constants.PrintDisplay printDisplay
		{
			get { return doc.printDisplay; }
			set { doc.printDisplay = value; }
		}

		public norvoTia.Utility.sdPortionImage PortionPanImage
		{
			get { return doc.PortionImage; }
			set { doc.PortionImage = value; }
		}

		internal RenderMode.ToolHandler GetCurrentTool()
		{
			return doc.activeToolHandler;
		}

		internal void SetCurrentTool(RenderMode.ToolHandler value)
		{
			doc.activeToolHandler = value;
		}

		public bool IsPrintingDrawing
		{
			get { return doc.IsSnapEnabled; }
			set { doc.IsSnapEnabled = value; }
		}

		public IntPtr Handle
		{
			get { return doc.windowHandle; }
			set { doc.windowHandle = value; }
		}

		public bool DrawOnlyIGouround
		{
			get { return doc.FilterByType; }
			set { doc.FilterByType = value; }
		}

		public norvoTia.Utility.sdSelection CurrentRenderSelection
		{
			get { return doc.selection; }
		}

		public List<norvoTia.Objects.sdSelectBase> ColorSelectionList
		{
			get { return doc.SelectionList; }
			set { doc.SelectionList = value; }
		}

		/// <summary>
		/// Recomputed on every read: the stored c_down point goes through doc.GetWindowPoint and is
		/// then flattened with To2D. The result follows any view change made since the point was
		/// stored.
		/// </summary>
		public norvoTia.sdGeometry.Point2D c_down2d
		{
			get { return doc.GetWindowPoint(c_down).To2D; }
		}

		public norvoTia.sdGeometry.Point2D c_last2d
		{
			get { return doc.GetWindowPoint(c_last).To2D; }
		}

		/// <summary>
		/// Backed by doc.LastViewPoint. c_down2d is derived from this value.
		/// </summary>
		public norvoTia.sdGeometry.Point3D c_down
		{
			get { return doc.LastViewPoint; }
			set { doc.LastViewPoint = value; }
		}

		public norvoTia.sdGeometry.Point3D c_last
		{
			get { return doc.LastWorldPoint; }
			set { doc.LastWorldPoint = value; }
		}

		/// <summary>
		/// The getter always returns doc.backColor. The setter changes nothing until doc.Renderer
		/// exists, so a color set before a renderer is attached is dropped, not kept for later.
		/// </summary>
		public Color BackGroundColor
		{
			get { return doc.backColor; }
			set
			{
				if (doc.Renderer == null)
					return;
				doc.backColor = value;
				// The stored color and the renderer's background are set together, so the two stay
				// equal.
				doc.Renderer.SetBackgroundColor(value);
			}
		}

		public norvoTia.Utility.sdCursor MainCursor
		{
			get { return doc.GetCursorObject(); }
		}

		public List<norvoTia.Objects.sdBase> XORCollection
		{
			get { return doc.hiddenEntities; }
		}

		public bool Multisampling
		{
			get { return doc.SerializedFlag; }
			set { doc.SerializedFlag = value; }
		}

		public norvoTia.Utility.sdObjectSnap OsnapDraw
		{
			get { return doc.ObjectSnap2; }
			set { doc.ObjectSnap2 = value; }
		}

		/// <summary>
		/// LicenseManager.Validate throws when no valid license is granted. Because the call runs
		/// in a static constructor, the failure surfaces as a TypeInitializationException, and the
		/// type stays unusable for the rest of the application domain.
		/// </summary>
		static DocumentInternal()
		{
			LicenseManager.Validate(typeof (DocumentInternal));
		}

		public DocumentInternal(sdDrawArea d)
		{
			doc = d;
		}

		/// <summary>
		/// Hands the renderer to doc.AttachRenderer. BackGroundColor and the draw helpers below use
		/// doc.Renderer, so call this first.
		/// </summary>
		public void InitializationFormApp(bool bInitializeApp, norvoTia.External.Rendering.IRenderer ren)
		{
			doc.AttachRenderer(bInitializeApp, ren);
		}

		public void CalBoundingBox()
		{
			doc.UpdateBoundingBox();
		}

		public void CalculateTextScale()
		{
			doc.UpdateTextStyleLimits();
		}

		public void ActiveViewMultiplyMatrix(bool pushMatrix)
		{
			doc.MultiplyActiveViewMatrix(pushMatrix);
		}

		public void DrawArea_KeyDown(object sender, sdKeyEventArgs e)
		{
			doc.HandleKeyDown(sender, e);
		}

		/// <summary>
		/// Wheel events go to doc.HandleMouseMove, while plain moves go to doc.ProcessMouseMove.
		/// </summary>
		public void DrawArea_MouseWheel(object sender, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			doc.HandleMouseMove(sender, e);
		}

		public void DrawArea_MouseMove(object sender, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			doc.ProcessMouseMove(sender, e);
		}

		public void DrawArea_MouseUp(object sender, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			doc.OnNavigationMouseUp(sender, e);
		}

		public void DrawArea_MouseDown(object sender, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			doc.OnNavigationMouseDown(sender, e);
		}

		/// <summary>
		/// A double click is forwarded to doc.HandleRightClickOrbitCenter.
		/// </summary>
		public void DrawArea_MouseDoubleClick(object sender, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			doc.HandleRightClickOrbitCenter(sender, e);
		}

		public void DrawArea_Resize(object sender, EventArgs e)
		{
			doc.OnResize(sender, e);
		}

		public void DrawArea_MouseEnter(object sender, EventArgs e)
		{
			doc.OnToolMouseEnter(sender, e);
		}

		public void DrawArea_MouseLeave(object sender, EventArgs e)
		{
			doc.OnToolMouseLeave(sender, e);
		}

		public void GenerateFastPolyface()
		{
			doc.FlushInserts();
		}

		public void GenerateShadowMatrix()
		{
			doc.ProcessGroundAndObjects();
		}

		/// <summary>
		/// Only objects that are sdBase instances are drawn. Any other sdSelectBase passes through
		/// without effect or error.
		/// </summary>
		public void DrawSelectBaseObject(norvoTia.Objects.sdSelectBase b)
		{
			var sdbase = b as norvoTia.Objects.sdBase;
			if (sdbase != null)
				sdbase.DrawOverlay(doc.Renderer);
		}

		public void DrawForSelect(norvoTia.Objects.sdSelectBase b)
		{
			var sdbase = b as norvoTia.Objects.sdBase;
			if (sdbase != null)
				sdbase.DrawBody(doc.Renderer);
		}

		/// <summary>
		/// An sdBase is checked first and drawn for selection points against doc.SelectionList.
		/// Otherwise an sdSelectLine does its own picking. Any other type, or null, does nothing.
		/// </summary>
		public void PickExtra(norvoTia.Objects.sdSelectBase b)
		{
			var sdbase = b as norvoTia.Objects.sdBase;
			if (sdbase != null)
			{
				sdbase.DrawForSelectionPoint(doc.Renderer, doc.SelectionList);
				return;
			}
			var line = b as norvoTia.Objects.sdSelectLine;
			line?.PickExtra(doc.Renderer, doc.SelectionList);
		}

		/// <summary>
		/// Uses the same type order as PickExtra: an sdBase answers with its bounding-sphere test,
		/// and an sdSelectLine with its own test. Null or any other type yields false.
		/// </summary>
		public bool InFrustumEx(norvoTia.Objects.sdSelectBase b, norvoTia.Frustum.sdFrustumClass frus)
		{
			var sdbase = b as norvoTia.Objects.sdBase;
			if (sdbase != null)
			{
				return sdbase.IsSphereInFrustum(frus);
			}
			var line = b as norvoTia.Objects.sdSelectLine;
			return line?.InFrustumEx(frus) ?? false;
		}

		public void OnRender(bool IgnoreOutSideObject)
		{
			doc.DrawSpaceView(IgnoreOutSideObject);
		}

		public void DrawScene()
		{
			doc.RenderScene();
		}

		public void DrawXor(norvoTia.External.Rendering.IRenderer ren, List<norvoTia.Objects.sdBase> objList)
		{
			doc.DrawObjects(ren, objList);
		}

		public void DrawRubberBandEx(norvoTia.sdGeometry.Point2D down, norvoTia.sdGeometry.Point2D last)
		{
			doc.DrawRubberBands(down, last);
		}

		public void DrawOSnap()
		{
			doc.DrawObjectSnap();
		}

		public void DrawOverlay(norvoTia.Utility.sdBox box)
		{
			doc.DrawOverlay(box);
		}

		/// <summary>
		/// Forwards to the same doc.DrawPickExt overload as the three-argument DrawPickExt below,
		/// so the two calls behave identically.
		/// </summary>
		public void DrawPickEx(List<norvoTia.Objects.sdSelectBase> m_objects, norvoTia.Frustum.sdFrustumClass frus)
		{
			doc.DrawPickExt(m_objects, frus);
		}

		public void DrawPickExtra(norvoTia.Frustum.sdFrustumClass frus)
		{
			doc.DrawPickExtra(frus);
		}

		public void DrawPickExt(List<norvoTia.Objects.sdSelectBase> objList, norvoTia.Frustum.sdFrustumClass frus)
		{
			doc.DrawPickExt(objList, frus);
		}

		/// <summary>
		/// Calls the doc.DrawPickExt overload that takes no frustum.
		/// </summary>
		public void DrawPickExt(List<norvoTia.Objects.sdSelectBase> objList)
		{
			doc.DrawPickExt(objList);
		}

		public void PickExtraMan(norvoTia.Objects.sdInsert ins, List<norvoTia.Objects.sdSelectBase> objList)
		{
			doc.DrawInsertSelection(ins, objList);
		}

		/// <summary>
		/// Width and height are passed unchanged to doc.DrawGround.
		/// </summary>
		public void DrawPrintObjs(int width, int height)
		{
			doc.DrawGround(width, height);
		}

		public void ReCreateFontDC()
		{
			doc.RebuildFonts();
		}

		/// <summary>
		/// Returns whatever doc.ProcessFrame reports for this tick, so the caller decides what to
		/// do with that flag.
		/// </summary>
		public bool TimerTick()
		{
			return doc.ProcessFrame();
		}

		public void RecreateRenderingContext()
		{
			doc.RecreateRenderContexts();
		}
	}
}
