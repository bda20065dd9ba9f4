/*
 * Holds one viewport's view state and exposes it through properties: matrices, clip planes, grid
 * and snap spacing, fly and spin flags, and a linked magnifier viewport. Most properties plainly
 * wrap a private field. Others derive their value: axis vectors and plane triples come from the
 * four Anchors points, and the view extents and centre come from unprojecting screen corners
 * through DrawArea.Renderer. Setting Projection, View or EnableMagnifierView triggers
 * recomputation in other viewport methods, and Projection also pushes the new type to the
 * magnifier. RenderScene wraps DrawArea.DrawScene in a temporary translate-and-scale transform
 * derived from the bounding box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Geometry3;

namespace norvoTia.View
{
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public partial class sdViewport : IViewPort
	{
		public VirtualTrackBall vtb = new VirtualTrackBall();

		internal int CurrentId;

		internal int DrawOrder;

		/// <summary>
		/// Scene objects owned by this viewport; RenderScene switches each one to coloured drawing
		/// before the scene is drawn and does not switch them back.
		/// </summary>
		internal List<sdBase> Objects = new List<sdBase>();

		internal double MarginLeft;

		internal double MarginTop;

		internal double MarginRight;

		internal double MarginBottom;

		internal double PageWidth;

		internal double PageHeight;

		internal double TiltAngle;

		internal double SpinSpeed;

		internal double LastTime;

		internal double DragDistance;

		internal Point2D StartCorner;

		internal Point2D ScreenOffset;

		internal Point2D EndCorner;

		internal Point3D CameraPosition;

		internal Point3D CameraTarget;

		internal Point3D LightPosition;

		internal double NearPlaneOffset;

		internal Point3D LastSpinPoint;

		internal Point3D SelectionCorner;

		internal Point3D DragOrigin;

		internal int ActiveHandle;

		private GridDisplay gridDisplay;

		internal int ClickCount;

		internal double BoxWidth;

		internal double BoxHeight;

		/// <summary>
		/// BoxCenter is the point where RenderScene places BoxOrigin after scaling.
		/// </summary>
		internal Point3D BoxCenter;

		internal Point3D BoxOrigin;

		/// <summary>
		/// RenderScene divides the bounding-box height by this value to get its draw scale, so its
		/// size sets how large the scene is drawn.
		/// </summary>
		internal double BaseScale;

		internal Point3D RotationPivot;

		internal int Orientation;

		private string StatusText;

		private bool needsRedraw;

		private double gridXSpace;

		private double gridYSpace;

		private double snapXSpace;

		private double snapYSpace;

		/// <summary>
		/// The snap base point; SnapBaseX, SnapBaseY and SnapBaseZ each read and write one
		/// coordinate of it directly.
		/// </summary>
		internal Point3D Origin;

		private bool snapEnabled;

		internal bool FlyEnabled;

		private bool SpinActive;

		public Point3D dirAutoSpin;

		private Point3D SpinDirectionCache;

		/// <summary>
		/// A second viewport tied to this one. EnableMagnifierView makes it recompute its clip
		/// planes, and the Projection setter copies the projection type into it.
		/// </summary>
		internal sdViewport Magnifier;

		internal bool isLinked;

		internal sdDrawArea DrawArea;

		private double DefaultFovDegrees;

		private float PickRadius;

		private int MagnifierSize2;

		internal double nearPlane;

		internal double farPlane;

		public CRectD m_rcCurrent = new CRectD(0.0, 0.0, 0.0, 0.0);

		public CRectD m_rcFull = new CRectD(0.0, 0.0, 0.0, 0.0);

		internal double ZoomFactor;

		public double SizeAllObject;

		internal bool IsUpdatingMatrix;

		internal float LensRadius;

		internal int DrawPass;

		internal Point2D DragStartPoint;

		internal double SelectionTolerance;

		internal sdBox ClipBox = new sdBox();

		public PerspectiveClass perspectView;

		private double[] ModelMatrixValues;

		private double[] ProjMatrixValues;

		private float[] ModelViewMatrixF;

		private int[] ViewportBuffer;

		internal ProjType ProjectionType;

		private double[,] TransformMatrix;

		/// <summary>
		/// A flat 16-element matrix exposed as Object16form; the Projection setter unpacks it to
		/// 4x4 and then replaces it with the result of sdMatrix.GetUniUCSMatrix.
		/// </summary>
		private double[] GlMatrix = new double[16];

		public double[] zoomMatrix = new double[16];

		internal sdMatrix CameraMatrix = new sdMatrix();

		/// <summary>
		/// Four reference points. Every axis and plane getter uses Anchors[3] as the shared base,
		/// with indices 0, 1 and 2 giving the X, Y and Z arms.
		/// </summary>
		internal Point3D[] Anchors = new Point3D[4];

		internal Point3D[] AxisNormals = new Point3D[4];

		public double xr;

		public double yr;

		public double wr;

		public double hr;

		internal int ViewOriginX;

		internal int ViewOriginY;

		internal int ViewWidth2;

		internal int ViewHeight2;

		internal int MagnifierMargin;

		internal ViewMode CurrentView;

		public double temDist = 5.0;

		internal bool magnifierEnabled;

		private Point3D[] PixelVertices;

		private double[] PixelDepths;

		private Point3D CenterPixel;

		private double ViewRadius;

		private Point3D CenterWorld;

		public Color GridColor;

		private float gridPointSize = 1f;

		private int GridCountX;

		private int GridCountY;

		internal sdPolyline BoxOutline;

		private string viewName;

		private bool isNamed;

		internal double SceneExtent;

		public Point3D offsetOfPerpective;

		internal bool hasOffset;

		private float[] PickedWorldPoint;

		private float[,] RotationBasis;

		private float PickTolerance;

		private float[] PickDirection;

		private float PixelScale;

		private float DepthStep;

		private ViewParameters CurrentFrustum;

		private float[,] LastBasis;

		public Point2D m_LastMouse = new Point2D(0.0, 0.0);

		private Point3D StartWorldPoint;

		private Point3D EndWorldPoint;

		private float Epsilon;

		private Point2D LastScreenPoint;

		internal float[] ViewMatrixF;

		internal float[] DepthBiasMatrix;

		private float[] FrustumValues = new float[7];

		internal float[] DepthMatrix;

		// Nothing else sets it: CalCombineMatrix multiplies it before the light's projection x
		// look-at x model product to give DepthBiasMatrix, the shadow shader's depth-bias uniform, so
		// it is the shadow-map bias matrix that takes clip coordinates [-1, 1] to texture [0, 1].
		private double[] CubeMapMatrix = new double[] { 0.5, 0, 0, 0, 0, 0.5, 0, 0, 0, 0, 0.5, 0, 0.5, 0.5, 0.5, 1 };

		public double[] InverseCubeMapMatrix = new double[16];

		/// <summary>
		/// The Spin setter resets this to the zero vector whenever spinning is switched off.
		/// </summary>
		public Point3D RotAxisAutoSpin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SpinDirectionCache;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SpinDirectionCache = value;
			}
		}

		/// <summary>
		/// Reads and writes PickRadius under a different public name.
		/// </summary>
		public float CalibarateSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return PickRadius;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				PickRadius = value;
			}
		}

		public int MagnifierSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return MagnifierSize2;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MagnifierSize2 = value;
			}
		}

		public double Fov
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DefaultFovDegrees;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DefaultFovDegrees = value;
			}
		}

		/// <summary>
		/// Returns the stored array reference itself, which is the same field that SetColorBuffer
		/// assigns, so changes made through either path are shared.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal float[] GetMvpMatrix()
		{
			return ModelViewMatrixF;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetColorBuffer(float[] value)
		{
			ModelViewMatrixF = value;
		}

		public double[] ModelMatrix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ModelMatrixValues;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ModelMatrixValues = value;
			}
		}

		public double[] ProjMatrix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProjMatrixValues;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ProjMatrixValues = value;
			}
		}

		public int[] Viewport
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ViewportBuffer;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ViewportBuffer = value;
			}
		}

		public double[] Object16form
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GlMatrix;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GlMatrix = value;
			}
		}

		/// <summary>
		/// Builds the three column vectors of the upper-left 3x3 block and returns true when their
		/// lengths agree. For example, a uniform scale of 2 gives column lengths 2, 2 and 2, so the
		/// result is true. The test compares lengths only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsOrthonormal(double[,] a)
		{
			Point3D columnX = new Point3D(a[0, 0], a[1, 0], a[2, 0]);
			Point3D columnY = new Point3D(a[0, 1], a[1, 1], a[2, 1]);
			Point3D columnZ = new Point3D(a[0, 2], a[1, 2], a[2, 2]);
			double tolerance = 0.001;
			// Both checks measure against the X column, so Y and Z pass even if they differ from
			// each other by up to 0.002. For example, lengths 1.0, 1.001 and 0.999 are accepted.
			if (System.Math.Abs(columnX.Length() - columnY.Length()) > tolerance || System.Math.Abs(columnX.Length() - columnZ.Length()) > tolerance)
			{
				return false;
			}
			return true;
		}

		public int Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ViewHeight2;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ViewHeight2 = value;
			}
		}

		public int Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ViewWidth2;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ViewWidth2 = value;
			}
		}

		public int OriginY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ViewOriginY;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ViewOriginY = value;
			}
		}

		public int OriginX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ViewOriginX;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ViewOriginX = value;
			}
		}

		public double zNear
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return nearPlane;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				nearPlane = value;
			}
		}

		public double zFar
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return farPlane;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				farPlane = value;
			}
		}

		public int GridPointNumberX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GridCountX;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GridCountX = value;
			}
		}

		public int GridPointNumberY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GridCountY;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GridCountY = value;
			}
		}

		public float GridPointSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gridPointSize;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				gridPointSize = value;
			}
		}

		[Category("Grid")]
		public GridDisplay GridDisp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gridDisplay;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				gridDisplay = value;
			}
		}

		public bool EnableMagnifierView
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return magnifierEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The flag is stored first, and then the magnifier, if one is attached, recomputes
				// its near and far clip planes.
				magnifierEnabled = value;
				if (Magnifier != null)
				{
					Magnifier.ReAdjustNearFarClippingPlaneValue();
				}
			}
		}

		[DefaultValue(false)]
		[Category("Grid")]
		public bool SnapGrid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return snapEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				snapEnabled = value;
			}
		}

		[DefaultValue(0.5)]
		[Category("Grid")]
		public double SnapXSpace
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return snapXSpace;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				snapXSpace = value;
			}
		}

		[DefaultValue(0.5)]
		[Category("Grid")]
		public double SnapYSpace
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return snapYSpace;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				snapYSpace = value;
			}
		}

		/// <summary>
		/// Like SnapBaseY and SnapBaseZ, this has no backing field of its own: it writes straight
		/// into Origin.
		/// </summary>
		[Category("Grid")]
		[DefaultValue(5)]
		public double SnapBaseX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Origin.x;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Origin.x = value;
			}
		}

		[Category("Grid")]
		[DefaultValue(5)]
		public double SnapBaseY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Origin.y;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Origin.y = value;
			}
		}

		[DefaultValue(5)]
		[Category("Grid")]
		public double SnapBaseZ
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Origin.z;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Origin.z = value;
			}
		}

		[DefaultValue(5)]
		[Category("Grid")]
		public double GridXSpace
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gridXSpace;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				gridXSpace = value;
			}
		}

		[Category("Grid")]
		[DefaultValue(5)]
		public double GridYSpace
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gridYSpace;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				gridYSpace = value;
			}
		}

		public double ScalingFactor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ZoomFactor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ZoomFactor = value;
			}
		}

		public bool Fly
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return FlyEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				FlyEnabled = value;
			}
		}

		public bool Spin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SpinActive;
			}
			// Ignored entirely while Fly is off, so Spin cannot be switched
			// either way until Fly is on.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (!FlyEnabled)
				{
					return;
				}
				SpinActive = value;
				// Turning spin off clears the spin axis and restores the pan cursor. Turning it on
				// sets the arrow cursor both on the user control and in DrawArea's custom cursor
				// record. Either branch needs DrawArea to be non-null.
				if (!SpinActive)
				{
					RotAxisAutoSpin = new Point3D(0.0, 0.0, 0.0);
					DrawArea.SetCustomCursor(DrawArea.PanCursor.cursor);
				}
				else
				{
					DrawArea.userControl.SetCursor(CursorType.Arrow);
					DrawArea.CustomCursor.cursor = CursorType.Arrow;
				}
			}
		}

		public Point3D AxisX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The unit direction from Anchors[3] to Anchors[0]. AxisY does the same with
				// Anchors[1].
				Point3D axis = Anchors[0] - Anchors[3];
				axis.Normalize();
				return axis;
			}
		}

		public Point3D AxisY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				Point3D axis = Anchors[1] - Anchors[3];
				axis.Normalize();
				return axis;
			}
		}

		public Point3D AxisZ
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Left and right views build the normal from the Z and X arms; every other view
				// uses X and Y. Unlike AxisX and AxisY, the cross product is returned without
				// normalising, so its length is the product of the two arm lengths times the sine
				// of the angle between them.
				if (CurrentView == ViewMode.LEFT || CurrentView == ViewMode.RIGHT)
				{
					Point3D xAxis = Anchors[0] - Anchors[3];
					Point3D zAxis = Anchors[2] - Anchors[3];
					Point3D result = default(Point3D);
					result.crossProd(zAxis, xAxis);
					return result;
				}
				Point3D xDirection = Anchors[0] - Anchors[3];
				Point3D yDirection = Anchors[1] - Anchors[3];
				Point3D normal = default(Point3D);
				normal.crossProd(xDirection, yDirection);
				return normal;
			}
		}

		public ProjType Projection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProjectionType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Clip planes are readjusted before anything else changes. GlMatrix is then
				// replaced, and only after the new type is stored does ZoomExtend run.
				ReAdjustNearFarClippingPlaneValue();
				Point3D p = new Point3D(0.0, 0.0, 0.0);
				double[,] mat = new double[4, 4];
				sdMatrix.Past16to4x4Matrix(GlMatrix, mat);
				sdMath.MatrixColumnMagnitudes(mat, ref p);
				GlMatrix = sdMatrix.GetUniUCSMatrix(GlMatrix);
				ProjectionType = value;
				ZoomExtend();
				// When a magnifier exists, its field is written directly, so its own setter logic
				// does not run.
				if (Magnifier != null)
				{
					Magnifier.ProjectionType = ProjectionType;
				}
			}
		}

		/// <summary>
		/// Unprojects the viewport's two opposite screen corners at depth 0.5 and takes only the
		/// world X difference. ViewHeight takes the world Y difference of the same two points.
		/// </summary>
		public double ViewWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Unprojection here passes this viewport to GetWorldPointEx; ViewCenter calls the
				// overload without it.
				Point3D topLeft = DrawArea.Renderer.GetWorldPointEx(new Point3D(ViewOriginX, ViewOriginY, 0.5), this);
				Point3D bottomRight = DrawArea.Renderer.GetWorldPointEx(new Point3D(ViewOriginX + ViewWidth2, ViewOriginY + ViewHeight2, 0.5), this);
				return System.Math.Abs(topLeft.x - bottomRight.x);
			}
		}

		public double ViewHeight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				Point3D topLeft = DrawArea.Renderer.GetWorldPointEx(new Point3D(ViewOriginX, ViewOriginY, 0.5), this);
				Point3D bottomRight = DrawArea.Renderer.GetWorldPointEx(new Point3D(ViewOriginX + ViewWidth2, ViewOriginY + ViewHeight2, 0.5), this);
				return System.Math.Abs(topLeft.y - bottomRight.y);
			}
		}

		public Point3D ViewCenter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the world midpoint of the top-left and bottom-right screen corners, both
				// unprojected at depth 0.5.
				Point3D topLeft = DrawArea.Renderer.GetWorldPointEx(new Point3D(ViewOriginX, ViewOriginY, 0.5));
				Point3D bottomRight = DrawArea.Renderer.GetWorldPointEx(new Point3D(ViewOriginX + ViewWidth2, ViewOriginY + ViewHeight2, 0.5));
				return topLeft.midPoint(bottomRight);
			}
		}

		public Point3D ViewDirection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Built from Anchors[2] and Anchors[3] through sdMath.Vector and returned without
				// normalising.
				return sdMath.Vector(Anchors[2], Anchors[3]);
			}
		}

		public sdMatrix UCSform
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return CameraMatrix;
			}
		}

		public double[,] UCSMatrix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Fills a newly allocated 4x4 array through CopyMatrix, whereas UCSform returns
				// the CameraMatrix object itself.
				double[,] matrix = new double[4, 4];
				sdMatrix.CopyMatrix(CameraMatrix.mat, matrix);
				return matrix;
			}
		}

		public ViewMode View
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return CurrentView;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The mode is stored before ProjViewing runs, and the new mode is also passed to
				// it as an argument.
				CurrentView = value;
				ProjViewing(CurrentView);
			}
		}

		public Point3D[] PlaneXY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Each plane property returns three points with Anchors[3] in the middle, giving
				// the two arm endpoints on either side of the shared base.
				return new Point3D[3]
				{
					Anchors[0],
					Anchors[3],
					Anchors[1]
				};
			}
		}

		public Point3D[] PlaneXZ
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new Point3D[3]
				{
					Anchors[0],
					Anchors[3],
					Anchors[2]
				};
			}
		}

		public Point3D[] PlaneYZ
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new Point3D[3]
				{
					Anchors[1],
					Anchors[3],
					Anchors[2]
				};
			}
		}

		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return viewName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				viewName = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RenderScene(IRenderer renderer, sdDrawArea drawArea, bool renderOnly4Screen)
		{
			// The draw scale is the bounding-box height divided by BaseScale. For example, a
			// height of 20 with BaseScale 10 gives a scale of 2.
			sdBox box = GetBoundingBox();
			double scale = box.GetHeight() / BaseScale;
			for (int i = 0; i < Objects.Count; i++)
			{
				Objects[i].DrawColored(true);
			}
			// The push here and the pop after DrawScene confine the translation and scale to this
			// scene draw, so later drawing on the renderer starts from the previous matrix.
			renderer.PushMatrix();
			// The translation is BoxCenter minus BoxOrigin times the scale. With the
			// translate-then-scale order below, a vertex P lands at translation + scale·P, so
			// BoxOrigin itself lands exactly on BoxCenter. For example, with BoxOrigin (1,1,0),
			// BoxCenter (5,5,0) and scale 2, the translation is (3,3,0), and BoxOrigin maps to
			// (3,3,0) + (2,2,0) = (5,5,0).
			Point3D offset = BoxOrigin * scale;
			Point3D translation = BoxCenter - offset;
			renderer.Translate(translation.x, translation.y, translation.z);
			renderer.Scale(scale, scale, scale);
			drawArea.DrawScene(renderOnly4Screen);
			renderer.PopMatrix();
		}
	}
}
