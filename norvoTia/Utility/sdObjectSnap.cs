/*
 * Holds the object-snap settings, the current snap result and the markers drawn for it. The
 * settings are which snap kinds are enabled, plus the marker colour, line width and size. The
 * result is a window point, a world point and a kind. DrawSnapMarker picks a marker shape from the
 * current kind and converts the pixel size into world units through the renderer before drawing.
 * The push, pop and redraw methods store snap entries in snapHistory. They copy a point and kind
 * into the draw area's ObjectSnap2 and have the renderer draw that snap in every viewport. Colour
 * changes go through SetSnapColor so the float components used for drawing stay in step with the
 * Color value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using norvoTia.View;
using LegacyStorage;
using Licensing3;
using SnapHints;

namespace norvoTia.Utility
{
	/// <summary>
	/// Before the class is first used, its static constructor asks LicenseManager to validate it
	/// through the provider named in LicenseProvider.
	/// </summary>
	[LicenseProvider(typeof(LicenseKeyProvider))]
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class sdObjectSnap : IDisposable
	{
		
		/// <summary>
		/// Each entry is expected to be a SnapPoint2. The methods here read entries with an `as`
		/// cast and then use the result directly, so any other item type causes a
		/// NullReferenceException.
		/// </summary>
		internal LegacyItemList snapHistory;
		
		/// <summary>
		/// Four floats filled by sdColor.ToComponents from snapColor. DrawSnapMarker passes this
		/// array to Set2DColor, so it, not snapColor, decides the drawn colour.
		/// </summary>
		private float[] colorComponents;
		
		private Color snapColor;
		
		/// <summary>
		/// Line width used for every marker. Each marker branch puts the renderer back to width 1
		/// when it finishes.
		/// </summary>
		private float lineWidth;
		
		/// <summary>
		/// Quadrant and nearest are the only flags left out of the constructors' chained
		/// assignment, so they start false while the other nine start true.
		/// </summary>
		private bool quadrant;
		
		private bool node;
		
		private bool insertion;
		
		private bool nearest;
		
		private bool perpendicular;
		
		private bool tangent;
		
		private bool midPoint;
		
		private bool endPoint;
		
		private bool center;
		
		private bool intersection;
		
		private bool apparentIntersect;
		
		internal sdDrawArea drawArea;
		
		/// <summary>
		/// Backs both Type (read/write) and SnapType (read-only). A write through either name is
		/// seen by both.
		/// </summary>
		internal OSnapType snapType;
		
		/// <summary>
		/// Set only through WinPoint. Nothing in this class reads it.
		/// </summary>
		private Point3D winPoint;
		
		private Point3D worldPoint;
		
		
		/// <summary>
		/// Marker size in window units. DrawSnapMarker turns it into world units on each call.
		/// </summary>
		private double snapSize;
		
		public bool Quadrant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.quadrant;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.quadrant = value;
			}
		}

		
		public bool Node
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.node;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.node = value;
			}
		}

		
		public bool Insertion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.insertion;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.insertion = value;
			}
		}

		
		
		public bool Nearest
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.nearest;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.nearest = value;
			}
		}

		public bool Perpendicular
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.perpendicular;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.perpendicular = value;
			}
		}

		
		
		public bool Tangent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.tangent;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.tangent = value;
			}
		}

		public bool MidPoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.midPoint;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.midPoint = value;
			}
		}

		
		
		
		
		public bool EndPoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.endPoint;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.endPoint = value;
			}
		}

		public bool Center
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.center;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.center = value;
			}
		}

		public bool Intersection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.intersection;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.intersection = value;
			}
		}

		public bool ApparentIntersect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.apparentIntersect;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.apparentIntersect = value;
			}
		}
		
		
		
		public Point3D WinPoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.winPoint;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.winPoint = value;
			}
		}
		
		
		public Point3D WorldPoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.worldPoint;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.worldPoint = value;
			}
		}

		public OSnapType Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.snapType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.snapType = value;
			}
		}

		public OSnapType SnapType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.snapType;
			}
		}

		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal double GetSnapSize()
		{
			return this.snapSize;
		}

		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void SetSnapSize(double value)
		{
			this.snapSize = value;
		}

		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal Color GetSnapColor()
		{
			return this.snapColor;
		}

		
		
		/// <summary>
		/// Keeps snapColor and colorComponents in step. Assigning snapColor directly would leave
		/// the drawn colour unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void SetSnapColor(Color value)
		{
			this.snapColor = value;
			sdColor.ToComponents(value, this.colorComponents);
		}

		/// <summary>
		/// Leaves drawArea null, so the push, pop and redraw methods need the sdDrawArea overload
		/// or a drawArea set elsewhere.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdObjectSnap()
		{
			// Allocated before LoadDefault runs, because LoadDefault passes this array to
			// sdColor.ToComponents.
			this.colorComponents = new float[4];
			this.snapColor = Color.Yellow;
			this.lineWidth = 2f;
			// One chained assignment sets nine flags true. Quadrant and nearest keep their default
			// of false.
			this.node = (this.insertion = (this.perpendicular = (this.tangent = (this.midPoint = (this.endPoint = (this.center = (this.intersection = (this.apparentIntersect = true))))))));
			this.snapSize = 8.0;
			this.snapType = OSnapType.none;
			this.winPoint = new Point3D(0.0, 0.0, 0.0);
			this.worldPoint = new Point3D(0.0, 0.0, 0.0);
			this.snapHistory = new LegacyItemList();
			// Fills colorComponents for yellow. Without this call the array stays all zeros even
			// though snapColor is yellow.
			LoadDefault();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdObjectSnap(sdDrawArea d)
		{
			this.colorComponents = new float[4];
			this.snapColor = Color.Yellow;
			this.lineWidth = 2f;
			this.node = (this.insertion = (this.perpendicular = (this.tangent = (this.midPoint = (this.endPoint = (this.center = (this.intersection = (this.apparentIntersect = true))))))));
			this.snapSize = 8.0;
			this.drawArea = d;
			this.snapType = OSnapType.none;
			this.winPoint = new Point3D(0.0, 0.0, 0.0);
			this.worldPoint = new Point3D(0.0, 0.0, 0.0);
			this.snapHistory = new LegacyItemList();
			LoadDefault();
		}

		/// <summary>
		/// After this, any method that touches snapHistory throws a NullReferenceException. A
		/// second Dispose call does the same, since it dereferences the nulled field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			this.snapHistory.Release();
			this.snapHistory = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void ClearHistory()
		{
			this.snapHistory.Items.Clear();
		}

		
		
		/// <summary>
		/// Resets only the colour and line width. The snap flags, snapSize and the current point
		/// are left as they are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadDefault()
		{
			SetSnapColor(Color.Yellow);
			this.lineWidth = 2f;
		}

		
		
		/// <summary>
		/// Copies only the marker appearance: size, colour and width. The enabled snap kinds, the
		/// points and the kind are not copied.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopyFrom(sdObjectSnap source)
		{
			SetSnapSize(source.GetSnapSize());
			SetSnapColor(source.GetSnapColor());
			this.lineWidth = source.lineWidth;
		}

		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawSnapMarker(IRenderer a, int b)
		{
			// Draws only when the world point maps to a window Y below b - 5. For example, with b
			// = 600 the window Y must be under 595, otherwise nothing is drawn. Each kind has its
			// own branch, and a kind with no branch, such as none, draws nothing.
			if (a.GetWindowPointEx(WorldPoint).Y < b - 5)
			{
				if (this.snapType == OSnapType.end)
				{
					double worldSize = 1.0;
					Point3D[] square = new Point3D[4];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					// Maps window (0,0,0) and (snapSize,0,0) back to world space. Their distance
					// is snapSize pixels in world units, so markers keep a constant screen size at
					// any zoom. For example, snapSize 8 at 0.5 world units per pixel gives
					// worldSize 4.
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					worldSize = worldOrigin.Distance(worldAtSize);
					// The square's corners sit at ±worldSize around the origin, so each side is 2
					// × snapSize pixels long.
					square[0] = new Point3D(0.0 - worldSize, 0.0 - worldSize, 0.0);
					square[1] = new Point3D(worldSize, 0.0 - worldSize, 0.0);
					square[2] = new Point3D(worldSize, worldSize, 0.0);
					square[3] = new Point3D(0.0 - worldSize, worldSize, 0.0);
					a.DrawLineLoop(square);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.mid)
				{
					float halfWidth = 0.5f;
					float halfHeight = 0.6f;
					Point3D[] triangle = new Point3D[3];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					double worldSize = worldOrigin.Distance(worldAtSize);
					// Multiplying by 4 and dividing by 4 leaves halfWidth equal to worldSize,
					// while halfHeight is 1.25 × worldSize. With worldSize 4 the triangle has its
					// apex at (0,5) and its base from (-4,-5) to (4,-5).
					halfWidth = (float)worldSize * 4f / 4f;
					halfHeight = (float)worldSize * 5f / 4f;
					triangle[0] = new Point3D(0.0, halfHeight, 0.0);
					triangle[1] = new Point3D(halfWidth, 0f - halfHeight, 0.0);
					triangle[2] = new Point3D(0f - halfWidth, 0f - halfHeight, 0.0);
					a.DrawLineLoop(triangle);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.center)
				{
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					double worldSize = 1.0;
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					worldSize = worldOrigin.Distance(worldAtSize);
					// The circle radius is worldSize, i.e. snapSize pixels.
					a.DrawCircle(worldSize);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.intersection)
				{
					double worldSize = 1.0;
					Point3D[] risingLine = new Point3D[2];
					Point3D[] fallingLine = new Point3D[2];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					worldSize = worldOrigin.Distance(worldAtSize);
					risingLine[0] = new Point3D(0.0 - worldSize, 0.0 - worldSize, 0.0);
					risingLine[1] = new Point3D(worldSize, worldSize, 0.0);
					fallingLine[0] = new Point3D(0.0 - worldSize, worldSize, 0.0);
					fallingLine[1] = new Point3D(worldSize, 0.0 - worldSize, 0.0);
					// Two separate diagonals form an X across the same ±worldSize box used by the
					// end marker.
					a.DrawLine(risingLine, false);
					a.DrawLine(fallingLine, false);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.perpendicular)
				{
					a.DisableLight();
					a.Set2DColor(this.colorComponents);
					double worldSize = 1.0;
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					// Measures twice snapSize, and the arms below double it again. Each arm of the
					// L is therefore 4 × snapSize pixels long; snapSize 8 gives 32 pixels from the
					// corner at the origin.
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize * 2.0 + 0.0, 0.0, 0.0));
					worldSize = worldOrigin.Distance(worldAtSize);
					a.SetLineWidth(this.lineWidth);
					Point3D[] horizontalArm = new Point3D[2];
					horizontalArm[0] = new Point3D(0.0, 0.0, 0.0);
					horizontalArm[1] = new Point3D(worldSize * 2.0, 0.0, 0.0);
					a.DrawLine(horizontalArm, false);
					Point3D[] verticalArm = new Point3D[2];
					verticalArm[0] = new Point3D(0.0, 0.0, 0.0);
					verticalArm[1] = new Point3D(0.0, worldSize * 2.0, 0.0);
					a.DrawLine(verticalArm, false);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.tangent)
				{
					a.DisableLight();
					a.Set2DColor(this.colorComponents);
					double worldSize = 1.0;
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize * 2.0 + 0.0, 0.0, 0.0));
					worldSize = worldOrigin.Distance(worldAtSize);
					// The circle is drawn before SetLineWidth runs, so it uses whatever width the
					// renderer has on entry. Only the line gets lineWidth.
					a.DrawCircle(worldSize);
					a.SetLineWidth(this.lineWidth);
					Point3D[] tangentLine = new Point3D[2];
					// The horizontal line sits at y = worldSize, the circle's top, and runs from
					// -2 × worldSize to 2 × worldSize. With snapSize 8 the circle radius is 16
					// pixels and the line spans 64 pixels.
					tangentLine[0] = new Point3D((0.0 - worldSize) * 2.0, worldSize, 0.0);
					tangentLine[1] = new Point3D(worldSize * 2.0, worldSize, 0.0);
					a.DrawLine(tangentLine, false);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.nearest)
				{
					float halfWidth = 0.5f;
					float halfHeight = 0.6f;
					Point3D[] bowTie = new Point3D[4];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					double worldSize = worldOrigin.Distance(worldAtSize);
					halfWidth = (float)worldSize * 4f / 4f;
					halfHeight = (float)worldSize * 5f / 4f;
					// Visiting the corners in the order bottom-left, bottom-right, top-left,
					// top-right makes the closing loop cross itself. The result is two triangles
					// meeting at the centre, not a rectangle.
					bowTie[0] = new Point3D(0f - halfWidth, 0f - halfHeight, 0.0);
					bowTie[1] = new Point3D(halfWidth, 0f - halfHeight, 0.0);
					bowTie[2] = new Point3D(0f - halfWidth, halfHeight, 0.0);
					bowTie[3] = new Point3D(halfWidth, halfHeight, 0.0);
					a.DrawLineLoop(bowTie);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.insertion)
				{
					float halfWidth = 0.5f;
					Point3D[] outline = new Point3D[8];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					double worldSize = worldOrigin.Distance(worldAtSize);
					halfWidth = (float)worldSize * 4f / 4f;
					// The loop passes through the origin twice. It traces an upper-left square
					// from (-w,0) to (0,w) and a lower-right square from (0,-w) to (w,0) that
					// touch at the centre. Here w is halfWidth, which equals worldSize.
					outline[0] = new Point3D(0f - halfWidth, 0.0, 0.0);
					outline[1] = new Point3D(0.0, 0.0, 0.0);
					outline[2] = new Point3D(0.0, 0f - halfWidth, 0.0);
					outline[3] = new Point3D(halfWidth, 0f - halfWidth, 0.0);
					outline[4] = new Point3D(halfWidth, 0.0, 0.0);
					outline[5] = new Point3D(0.0, 0.0, 0.0);
					outline[6] = new Point3D(0.0, halfWidth, 0.0);
					outline[7] = new Point3D(0f - halfWidth, halfWidth, 0.0);
					a.DrawLineLoop(outline);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.node)
				{
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					double worldSize = 1.0;
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					// Uses 1.5 × snapSize. The circle radius is 0.9 of that, so the X's ends reach
					// past the circle. 30 is passed as DrawCircle's second argument.
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize * 1.5 + 0.0, 0.0, 0.0));
					worldSize = worldOrigin.Distance(worldAtSize);
					a.DrawCircle(worldSize * 0.9, 30);
					Point3D[] risingLine = new Point3D[2];
					Point3D[] fallingLine = new Point3D[2];
					risingLine[0] = new Point3D(0.0 - worldSize, 0.0 - worldSize, 0.0);
					risingLine[1] = new Point3D(worldSize, worldSize, 0.0);
					fallingLine[0] = new Point3D(0.0 - worldSize, worldSize, 0.0);
					fallingLine[1] = new Point3D(worldSize, 0.0 - worldSize, 0.0);
					a.DrawLine(risingLine, false);
					a.DrawLine(fallingLine, false);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.quadrant)
				{
					double worldSize = 1.0;
					Point3D[] diamond = new Point3D[4];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					worldSize = worldOrigin.Distance(worldAtSize);
					// The diamond has its vertices on the axes at ±worldSize.
					diamond[0] = new Point3D(0.0, 0.0 - worldSize, 0.0);
					diamond[1] = new Point3D(worldSize, 0.0, 0.0);
					diamond[2] = new Point3D(0.0, worldSize, 0.0);
					diamond[3] = new Point3D(0.0 - worldSize, 0.0, 0.0);
					a.DrawLineLoop(diamond);
					a.SetLineWidth(1f);
					return;
				}
				// Combines the end marker's square with the intersection marker's X at the same
				// size. As the last branch, it ends without a return.
				if (this.snapType == OSnapType.Apparentintersect)
				{
					double worldSize = 1.0;
					Point3D[] square = new Point3D[4];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldOrigin = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldAtSize = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					worldSize = worldOrigin.Distance(worldAtSize);
					square[0] = new Point3D(0.0 - worldSize, 0.0 - worldSize, 0.0);
					square[1] = new Point3D(worldSize, 0.0 - worldSize, 0.0);
					square[2] = new Point3D(worldSize, worldSize, 0.0);
					square[3] = new Point3D(0.0 - worldSize, worldSize, 0.0);
					a.DrawLineLoop(square);
					Point3D[] risingLine = new Point3D[2];
					Point3D[] fallingLine = new Point3D[2];
					risingLine[0] = new Point3D(0.0 - worldSize, 0.0 - worldSize, 0.0);
					risingLine[1] = new Point3D(worldSize, worldSize, 0.0);
					fallingLine[0] = new Point3D(0.0 - worldSize, worldSize, 0.0);
					fallingLine[1] = new Point3D(worldSize, 0.0 - worldSize, 0.0);
					a.DrawLine(risingLine, false);
					a.DrawLine(fallingLine, false);
					a.SetLineWidth(1f);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void PushSnapPoint(Point3D a)
		{
			// Draws straight to the front buffer with rubber-band mode on, until DisableRubberBand
			// and DrawBackBuffer switch back near the end.
			this.drawArea.Renderer.EnableRubberBand();
			this.drawArea.Renderer.DrawFrontBuffer();
			// A stored entry is first loaded into ObjectSnap2 and drawn in every viewport, then
			// one entry is removed. Within this class each push removes one entry before adding
			// one, so a list that starts empty never holds more than one entry, and index 0 is
			// also the last.
			if (this.snapHistory.Items.Count > 0)
			{
				SnapPoint2 snapPoint = this.snapHistory.Items[0] as SnapPoint2;
				this.drawArea.ObjectSnap2.WorldPoint = snapPoint.Location;
				this.drawArea.ObjectSnap2.Type = snapPoint.SnapType;

				for (int i = 0; i < this.drawArea.Viewports.Count; i++)
				{
					sdViewport sdViewport = this.drawArea.Viewports[i];
					// Recomputes pixel bounds from the fractional layout, with the casts
					// truncating. For example, xr 0.333 with ScaleX 800 gives OriginX 266, and yr
					// 0.5 with ClientHeight 600 gives OriginY 300.
					sdViewport.OriginX = (int)(sdViewport.xr * this.drawArea.ScaleX);
					sdViewport.OriginY = (int)(sdViewport.yr * this.drawArea.ClientHeight);
					sdViewport.Width = (int)(sdViewport.wr * this.drawArea.ScaleX);
					sdViewport.Height = (int)(sdViewport.hr * this.drawArea.ClientHeight);
					this.drawArea.Renderer.DrawOSnap(sdViewport);
				}
				this.snapHistory.Items.RemoveAt(this.snapHistory.Items.Count - 1);
			}
			// Takes the new snap from drawArea.Osnap, not from this instance. Use PushCurrentSnap
			// to push this instance's own point and kind.
			this.drawArea.ObjectSnap2.WorldPoint = this.drawArea.Osnap.WorldPoint;
			this.drawArea.ObjectSnap2.Type = this.drawArea.Osnap.Type;
			// The new snap is stored, then drawn in every viewport with the same layout step as
			// above.
			this.snapHistory.Items.Add(new SnapPoint2(this.drawArea.ObjectSnap2.WorldPoint, this.drawArea.ObjectSnap2.Type));
			for (int j = 0; j < this.drawArea.Viewports.Count; j++)
			{
				sdViewport viewport = this.drawArea.Viewports[j];
				viewport.OriginX = (int)(viewport.xr * this.drawArea.ScaleX);
				viewport.OriginY = (int)(viewport.yr * this.drawArea.ClientHeight);
				viewport.Width = (int)(viewport.wr * this.drawArea.ScaleX);
				viewport.Height = (int)(viewport.hr * this.drawArea.ClientHeight);
				this.drawArea.Renderer.DrawOSnap(viewport);
			}
			this.drawArea.Renderer.DisableRubberBand();
			this.drawArea.Renderer.DrawBackBuffer();
			// The draw area's base-object list is emptied after each push.
			this.drawArea.GetBaseObjects().Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void PopSnapPoint()
		{
			// Does nothing when the history is empty. Otherwise it draws the stored entry in every
			// viewport in rubber-band mode, restores back-buffer drawing, clears base objects and
			// then drops the entry.
			if (this.snapHistory.Items.Count != 0)
			{
				SnapPoint2 snapPoint = this.snapHistory.Items[0] as SnapPoint2;
				this.drawArea.ObjectSnap2.WorldPoint = snapPoint.Location;
				this.drawArea.ObjectSnap2.Type = snapPoint.SnapType;
				this.drawArea.Renderer.EnableRubberBand();
				this.drawArea.Renderer.DrawFrontBuffer();
				for (int i = 0; i < this.drawArea.Viewports.Count; i++)
				{
					sdViewport sdViewport = this.drawArea.Viewports[i];
					sdViewport.OriginX = (int)(sdViewport.xr * this.drawArea.ScaleX);
					sdViewport.OriginY = (int)(sdViewport.yr * this.drawArea.ClientHeight);
					sdViewport.Width = (int)(sdViewport.wr * this.drawArea.ScaleX);
					sdViewport.Height = (int)(sdViewport.hr * this.drawArea.ClientHeight);
					this.drawArea.Renderer.DrawOSnap(sdViewport);
				}
				this.drawArea.Renderer.DisableRubberBand();
				this.drawArea.Renderer.DrawBackBuffer();
				this.drawArea.GetBaseObjects().Clear();
				this.snapHistory.Items.RemoveAt(this.snapHistory.Items.Count - 1);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void PushCurrentSnap()
		{
			this.drawArea.Renderer.EnableRubberBand();
			this.drawArea.Renderer.DrawFrontBuffer();
			if (this.snapHistory.Items.Count > 0)
			{
				SnapPoint2 snapPoint = this.snapHistory.Items[0] as SnapPoint2;
				this.drawArea.ObjectSnap2.WorldPoint = snapPoint.Location;
				this.drawArea.ObjectSnap2.Type = snapPoint.SnapType;
				for (int i = 0; i < this.drawArea.Viewports.Count; i++)
				{
					sdViewport sdViewport = this.drawArea.Viewports[i];
					sdViewport.OriginX = (int)(sdViewport.xr * this.drawArea.ScaleX);
					sdViewport.OriginY = (int)(sdViewport.yr * this.drawArea.ClientHeight);
					sdViewport.Width = (int)(sdViewport.wr * this.drawArea.ScaleX);
					sdViewport.Height = (int)(sdViewport.hr * this.drawArea.ClientHeight);
					this.drawArea.Renderer.DrawOSnap(sdViewport);
				}
				this.snapHistory.Items.RemoveAt(this.snapHistory.Items.Count - 1);
			}
			// Unlike PushSnapPoint, this stores and draws this instance's WorldPoint and Type. It
			// also clears base objects before leaving rubber-band mode rather than after.
			this.drawArea.ObjectSnap2.WorldPoint = this.WorldPoint;
			this.drawArea.ObjectSnap2.Type = this.Type;
			this.snapHistory.Items.Add(new SnapPoint2(this.drawArea.ObjectSnap2.WorldPoint, this.drawArea.ObjectSnap2.Type));
			for (int j = 0; j < this.drawArea.Viewports.Count; j++)
			{
				sdViewport viewport = this.drawArea.Viewports[j];
				viewport.OriginX = (int)(viewport.xr * this.drawArea.ScaleX);
				viewport.OriginY = (int)(viewport.yr * this.drawArea.ClientHeight);
				viewport.Width = (int)(viewport.wr * this.drawArea.ScaleX);
				viewport.Height = (int)(viewport.hr * this.drawArea.ClientHeight);
				this.drawArea.Renderer.DrawOSnap(viewport);
			}
			this.drawArea.GetBaseObjects().Clear();
			this.drawArea.Renderer.DisableRubberBand();
			this.drawArea.Renderer.DrawBackBuffer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void RedrawCurrentSnap()
		{
			// Draws this instance's current snap in every viewport without touching snapHistory or
			// rubber-band mode. The caller chooses the buffer state.
			this.drawArea.ObjectSnap2.WorldPoint = this.WorldPoint;
			this.drawArea.ObjectSnap2.Type = this.Type;
			for (int i = 0; i < this.drawArea.Viewports.Count; i++)
			{
				sdViewport sdViewport = this.drawArea.Viewports[i];
				sdViewport.OriginX = (int)(sdViewport.xr * this.drawArea.ScaleX);
				sdViewport.OriginY = (int)(sdViewport.yr * this.drawArea.ClientHeight);
				sdViewport.Width = (int)(sdViewport.wr * this.drawArea.ScaleX);
				sdViewport.Height = (int)(sdViewport.hr * this.drawArea.ClientHeight);
				this.drawArea.Renderer.DrawOSnap(sdViewport);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static sdObjectSnap()
		{
			// Runs once, before the first instance is created or a static member is used. If
			// validation fails, LicenseManager throws and the type cannot be used.
			LicenseManager.Validate(typeof(sdObjectSnap));
		}
	}
}
