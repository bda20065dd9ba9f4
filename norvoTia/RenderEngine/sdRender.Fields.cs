using System;
using System.Collections.Generic;
using System.Drawing;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.Main;
using norvoTia.Professional.Shader;
using norvoTia.sdGeometry;
using sap.ftgl;

namespace norvoTia.RenderEngine
{
	/// <summary>
	/// State of the renderer: the document it draws, the device and GL contexts, the cached
	/// matrices, the pen and the limits the document objects compare their sizes against.
	/// </summary>
	public partial class sdRender : IRenderer
	{
		#region document and contexts

		/// <summary>
		/// The document this renderer draws. It is handed over by AssignDC, which InitializeRender
		/// calls with the draw area (sdDrawArea.AttachRenderer and RecreateRenderContexts).
		/// </summary>
		internal sdDrawArea drawArea;

		internal IntPtr windowHandle;
		/// <summary>Device context of the draw area's window; the screen GL context renders into it.</summary>
		internal IntPtr DeviceContext;
		/// <summary>Second DC on the same window, taken in AssignDC; fonts are built through it.</summary>
		internal IntPtr DeviceContext2;
		/// <summary>The screen GL context, created in InitializeContext / InitializeMultisampleContext.</summary>
		internal IntPtr glContext2;
		/// <summary>The off-screen GL context used while rendering into a DIB.</summary>
		internal IntPtr glContext;
		internal IntPtr memoryDc;
		internal IntPtr currentDC;
		internal IntPtr previousContext;
		/// <summary>The DC that was current before an off-screen render; it is made current again afterwards.</summary>
		internal IntPtr previousDC;
		/// <summary>Pixel memory of the last DIB section created for an off-screen render.</summary>
		internal IntPtr bitsPointer;
		private BitmapInfoHeader bitmapInfo;
		/// <summary>Logical size of the last off-screen image.</summary>
		internal Size viewSize;

		// Pixel format asked for the window context.
		internal byte colorBits = 32;
		internal byte accumBits = 48;
		internal byte depthBits = 24;
		internal byte stencilBits = 8;
		internal int pixelFormatIndex;
		internal bool multisampleReady;

		internal bool extensionsQueried;
		internal bool ExtensionFlagA;
		internal bool ExtensionFlagB;
		internal bool NPOT;
		internal bool PassSupported;
		internal bool shadersLoaded;
		/// <summary>True when frame buffer objects are available, so images are rendered off-screen at their own size.</summary>
		internal bool useBitmapRendering;
		internal bool printTraditional;
		/// <summary>While set, line drawing sends immediate-mode vertices instead of client arrays (used for DIB renders).</summary>
		internal bool ImmediateMode;
		internal bool checkErrors;
		internal int lastErrorCode;

		/// <summary>Set until the first context has been made; the static constructor raises it.</summary>
		internal static bool InitPending;
		internal static float DefaultScale;

		internal string GlVendor;
		internal string GlRenderer;

		#endregion

		#region shaders, frame buffers and textures

		internal Fbo depthFb0;
		internal Fbo DepthFrameBuffer;
		internal Fbo ColorFrameBuffer;
		internal ShaderShadowMap ShadowMapShd;
		internal BlurShaders BlurShader;
		internal ShaderDepthTest DepthShaders;

		internal int[] DepthTexture = new int[1];
		internal int[] BlurTexture = new int[1];
		internal int[] ShadowTexture = new int[1];
		/// <summary>Texture names; [0] receives the captured view that RestoreCurrentView draws back.</summary>
		internal int[] ViewTextures = new int[2];
		/// <summary>Side of the square texture the last view capture was copied into (256 to 2048).</summary>
		internal int canvasHeight = 256;

		internal Dictionary<int, string> TextureNames = new Dictionary<int, string>();
		internal int NextTextureKey;
		internal FTFont[] ftglFonts = new FTFont[5];

		#endregion

		#region matrices and view

		internal double[] projectionMatrix = new double[16];
		internal double[] modelViewMatrix = new double[16];
		internal int[] cachedViewport = new int[4];
		internal double[] sceneMatrix = new double[16];
		internal double[] rotationMatrix = new double[16];
		internal double[] panMatrix = new double[16];
		internal double[] zoomMatrix = new double[16];

		/// <summary>Frustum of the view being drawn; document objects cull against it.</summary>
		internal sdFrustum frustum = new sdFrustum();
		/// <summary>Pick frustum of the last colour-picking request.</summary>
		internal sdFrustumClass frus;

		/// <summary>Window height in pixels; window y is flipped against it for GL's bottom-up rows.</summary>
		internal int TopOffset;
		/// <summary>Window width in pixels.</summary>
		internal int ViewWidth;
		/// <summary>Inset in pixels between a view's rectangle and the GL viewport drawn in it.</summary>
		internal int viewportInset = 2;
		/// <summary>Extra inset of the scissor on the right and top edges for full-view quads.</summary>
		internal int scissorInset = 1;
		/// <summary>Depth of the captured-view quad in its orthographic projection.</summary>
		internal double quadZ = 0.0;
		/// <summary>Half depth of the orthographic projections; grows with the model (UpdateScaleLimits).</summary>
		internal double DEPTH = 3000.0;
		internal float DefaultOrthoSize = 5f;
		/// <summary>Scale of the active view's model matrix, measured in UpdateScaleLimits.</summary>
		internal double ModelVectorLength;
		internal Point3D ViewCubeOffset = new Point3D(0.0, 0.0, 0.0);
		/// <summary>Counter of objects drawn in the current view pass; reset at the start of each view.</summary>
		internal int viewLineCount;

		internal Point3D LastTrackBallPoint = new Point3D(0.0, 0.0, 0.0);
		/// <summary>Last mouse position of a navigation drag (LastP).</summary>
		internal Point lastMousePosition;
		internal Point3D depthReference = new Point3D(0.5, 0.5, 0.0);
		internal Point3D worldOrigin = new Point3D(0.0, 0.0, 0.0);
		internal Point3D worldCorner = new Point3D(0.0, 0.0, 0.0);
		internal Point3D pressedWorldPoint = new Point3D(0.0, 0.0, 0.0);
		internal bool usePerspectiveZoom;
		internal norvoTia.Constants.DisplayType CurrentDisplayMode;

		#endregion

		#region picking

		/// <summary>Raised when the colour-pick image must be drawn again; a pick pass clears it.</summary>
		internal bool isPicking = true;
		/// <summary>Objects in the order they received pick colours in the last pick pass.</summary>
		internal List<ISelect> drawnSelectables = new List<ISelect>();
		/// <summary>Pick colour (0..ColorArraySize per channel) handed to the object being drawn.</summary>
		internal int[] currentColor = new int[3];

		#endregion

		#region pen and colours

		internal Color LineColor = Color.White;
		internal Color FillColor = Color.White;
		internal double LineWidth = 1.0;
		/// <summary>Line type of the current pen; null draws solid lines.</summary>
		internal ILineType lineType;
		/// <summary>Line type scale of the current pen; dash and gap lengths are multiplied by it.</summary>
		internal double lineTypeScale = 1.0;
		/// <summary>Alpha used for polygons whose colour is translucent.</summary>
		internal double TransparentAlpha = 0.5;
		/// <summary>Grey level and alpha of the grid on a white background (inverted on dark ones).</summary>
		internal float gridPointAlpha = 0.3f;
		/// <summary>Grey level of the grid's origin lines on a white background (inverted on dark ones).</summary>
		internal float gridOriginGrey = 0.5f;

		#endregion

		#region size limits

		internal double SmallLimitLine;

		#endregion

		#region IRenderer properties

		public bool ReCalculateViewCube { get; set; } = true;

		/// <summary>World length of 10 pixels, below which hatch patterns are not generated.</summary>
		public double SmallLimitHatchPattern { get; set; }

		/// <summary>World length of 6 pixels, below which hatches are drawn simplified.</summary>
		public double SmallLimitHatch { get; set; }

		/// <summary>
		/// Requests a new colour-pick pass: the next pick draws the objects in their pick colours
		/// again instead of reusing the last pick image.
		/// </summary>
		public bool RegenerateColorPicker
		{
			get { return isPicking; }
			set { isPicking = value; }
		}

		/// <summary>Window height, set by the draw area on resize; window y is flipped against it.</summary>
		public int WinHeight
		{
			get { return TopOffset; }
			set { TopOffset = value; }
		}

		/// <summary>Window width, set by the draw area on resize.</summary>
		public int WinWidth
		{
			get { return ViewWidth; }
			set { ViewWidth = value; }
		}

		/// <summary>Line type scale of the current pen.</summary>
		public double LineTypeScale
		{
			get { return lineTypeScale; }
			set { lineTypeScale = value; }
		}

		/// <summary>World length of one pixel; objects smaller than this are drawn as a point.</summary>
		public double TooSmallLimit { get; set; }

		/// <summary>World length of 3 pixels, below which text is drawn as a box.</summary>
		public double SmallLimitText { get; set; }

		/// <summary>The OpenGL version as "major.minor" (ReadGlInfo).</summary>
		public string GlVersion { get; set; }

		public sdFrustum Frustum
		{
			get { return frustum; }
			set { frustum = value; }
		}

		/// <summary>Pivot of view rotations (the centre of the objects).</summary>
		public Point3D SpherePoint { get; set; } = new Point3D(0.0, 0.0, 0.0);

		public ViewNavigation Movement { get; set; }

		/// <summary>The document's default line type.</summary>
		public ILineType UserLineType { get; set; }

		/// <summary>
		/// Anchor of the next navigation drag step, in window pixels. The draw area sets it when
		/// the button goes down and after every step; RotateAndPan measures the drag from it.
		/// </summary>
		public Point2D LastP
		{
			get { return new Point2D(lastMousePosition.X, lastMousePosition.Y); }
			set { lastMousePosition = new Point((int)value.x, (int)value.y); }
		}

		public IShaderDepthTest DepthShadersEx
		{
			get { return DepthShaders; }
		}

		public double TooSmallPolymesh { get; set; }

		/// <summary>The cached model-view matrix used by the window/world conversions.</summary>
		public double[] ModelMatrix
		{
			get { return modelViewMatrix; }
			set { modelViewMatrix = value; }
		}

		/// <summary>The cached projection matrix used by the window/world conversions.</summary>
		public double[] ProjMatrix
		{
			get { return projectionMatrix; }
			set { projectionMatrix = value; }
		}

		/// <summary>Base of the 256 display lists of the 2D bitmap font (BuildFont).</summary>
		public int Font2D { get; set; }

		/// <summary>The cached model-view matrix in single precision, as shaders take it.</summary>
		public float[] CurViewMatrix
		{
			get
			{
				return sdMatrix.ConvertToFloat(modelViewMatrix);
			}
			set
			{
				for (int i = 0; i < 16; i++)
				{
					modelViewMatrix[i] = value[i];
				}
			}
		}

		#endregion

		/// <summary>The pick readers decode 8-bit channels when the window format has 32 colour bits.</summary>
		internal bool Is32Bit
		{
			get { return colorBits == 32; }
		}
	}
}
