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
	/// The static constructor validates the licence once, on first use of the type. A failed check
	/// throws there, and no instance can then be created.
	/// </summary>
	[LicenseProvider(typeof(LicenseKeyProvider))]
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class sdObjectSnap : IDisposable
	{
		
		internal LegacyItemList snapHistory;
		
		private float[] colorComponents;
		
		private Color snapColor;
		
		private float lineWidth;
		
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
		
		internal OSnapType snapType;
		
		private Point3D winPoint;
		
		private Point3D worldPoint;
		
		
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

		/// <summary>
		/// SnapType is a read-only view of the same field that Type sets.
		/// </summary>
		public OSnapType SnapType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.snapType;
			}
		}

		
		
		
		/// <summary>
		/// snapSize is in window pixels. The markers convert it to world units each time they draw,
		/// so zoom does not change their size on screen.
		/// </summary>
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

		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void SetSnapColor(Color value)
		{
			this.snapColor = value;
			// colorComponents is kept in step with snapColor because the marker code passes the
			// float components to Set2DColor, never the Color itself. Change the colour only
			// through this setter.
			sdColor.ToComponents(value, this.colorComponents);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdObjectSnap()
		{
			// The colour buffer must exist before LoadDefault runs, because SetSnapColor writes
			// the colour's components into it.
			this.colorComponents = new float[4];
			this.snapColor = Color.Yellow;
			this.lineWidth = 2f;
			// This chained assignment turns on every mode except Quadrant and Nearest, which keep
			// their default of false.
			this.node = (this.insertion = (this.perpendicular = (this.tangent = (this.midPoint = (this.endPoint = (this.center = (this.intersection = (this.apparentIntersect = true))))))));
			this.snapSize = 8.0;
			this.snapType = OSnapType.none;
			this.winPoint = new Point3D(0.0, 0.0, 0.0);
			this.worldPoint = new Point3D(0.0, 0.0, 0.0);
			this.snapHistory = new LegacyItemList();
			// LoadDefault sets the colour and the line width again. This also fills
			// colorComponents, which the field initialisers above do not.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			// After Dispose the history is null, so any later call that touches snapHistory throws
			// NullReferenceException.
			this.snapHistory.Release();
			this.snapHistory = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void ClearHistory()
		{
			// Only the stored entries are dropped. Nothing is redrawn, so a marker already on
			// screen stays there.
			this.snapHistory.Items.Clear();
		}

		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadDefault()
		{
			SetSnapColor(Color.Yellow);
			this.lineWidth = 2f;
		}

		
		
		/// <summary>
		/// CopyFrom copies only appearance: size, colour and line width. Snap modes and the current
		/// point are left unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopyFrom(sdObjectSnap a)
		{
			SetSnapSize(a.GetSnapSize());
			SetSnapColor(a.GetSnapColor());
			this.lineWidth = a.lineWidth;
		}

		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawSnapMarker(IRenderer a, int b)
		{
			// Markers are drawn only when the snap point's window Y is less than b - 5. A point
			// within five pixels of b, or past it, gets no marker.
			if (a.GetWindowPointEx(WorldPoint).Y < b - 5)
			{
				if (this.snapType == OSnapType.end)
				{
					double num = 1.0;
					Point3D[] array = new Point3D[4];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					// Every marker converts snapSize from pixels to a world distance. It measures
					// the world gap between window x = 0 and x = snapSize. For example, snapSize 8
					// at 0.5 world units per pixel gives a half size of 4, so the square spans 8
					// units, or 16 pixels.
					Point3D worldPointEx = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx2 = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					num = worldPointEx.Distance(worldPointEx2);
					array[0] = new Point3D(0.0 - num, 0.0 - num, 0.0);
					array[1] = new Point3D(num, 0.0 - num, 0.0);
					array[2] = new Point3D(num, num, 0.0);
					array[3] = new Point3D(0.0 - num, num, 0.0);
					a.DrawLineLoop(array);
					// Each branch sets the line width back to 1 before returning, so later drawing
					// is not left at the marker width.
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.mid)
				{
					float num2 = 0.5f;
					float num3 = 0.6f;
					Point3D[] array2 = new Point3D[3];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldPointEx3 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx4 = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					double num4 = worldPointEx3.Distance(worldPointEx4);
					// Multiplying by 4 and dividing by 4 leaves the half width equal to the
					// converted size. The height is 5/4 of it, so a size of 4 gives a triangle 8
					// wide and 10 tall.
					num2 = (float)num4 * 4f / 4f;
					num3 = (float)num4 * 5f / 4f;
					array2[0] = new Point3D(0.0, num3, 0.0);
					array2[1] = new Point3D(num2, 0f - num3, 0.0);
					array2[2] = new Point3D(0f - num2, 0f - num3, 0.0);
					a.DrawLineLoop(array2);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.center)
				{
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					double num5 = 1.0;
					Point3D worldPointEx5 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx6 = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					num5 = worldPointEx5.Distance(worldPointEx6);
					a.DrawCircle(num5);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.intersection)
				{
					double num6 = 1.0;
					Point3D[] array3 = new Point3D[2];
					Point3D[] array4 = new Point3D[2];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldPointEx7 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx8 = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					num6 = worldPointEx7.Distance(worldPointEx8);
					array3[0] = new Point3D(0.0 - num6, 0.0 - num6, 0.0);
					array3[1] = new Point3D(num6, num6, 0.0);
					array4[0] = new Point3D(0.0 - num6, num6, 0.0);
					array4[1] = new Point3D(num6, 0.0 - num6, 0.0);
					a.DrawLine(array3, false);
					a.DrawLine(array4, false);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.perpendicular)
				{
					a.DisableLight();
					a.Set2DColor(this.colorComponents);
					double num7 = 1.0;
					Point3D worldPointEx9 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					// The perpendicular marker measures twice snapSize and then doubles the result
					// again. Its arms are therefore four times snapSize long: 32 pixels at the
					// default 8.
					Point3D worldPointEx10 = a.GetWorldPointEx(new Point3D(this.snapSize * 2.0 + 0.0, 0.0, 0.0));
					num7 = worldPointEx9.Distance(worldPointEx10);
					a.SetLineWidth(this.lineWidth);
					Point3D[] array5 = new Point3D[2];
					array5[0] = new Point3D(0.0, 0.0, 0.0);
					array5[1] = new Point3D(num7 * 2.0, 0.0, 0.0);
					a.DrawLine(array5, false);
					Point3D[] array6 = new Point3D[2];
					array6[0] = new Point3D(0.0, 0.0, 0.0);
					array6[1] = new Point3D(0.0, num7 * 2.0, 0.0);
					a.DrawLine(array6, false);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.tangent)
				{
					a.DisableLight();
					a.Set2DColor(this.colorComponents);
					double num8 = 1.0;
					Point3D worldPointEx11 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx12 = a.GetWorldPointEx(new Point3D(this.snapSize * 2.0 + 0.0, 0.0, 0.0));
					num8 = worldPointEx11.Distance(worldPointEx12);
					// The tangent circle is drawn before SetLineWidth is called. It uses whatever
					// width the renderer already had, and only the line uses lineWidth.
					a.DrawCircle(num8);
					a.SetLineWidth(this.lineWidth);
					Point3D[] array7 = new Point3D[2];
					// The tangent line sits one radius above the centre and runs from -2r to 2r.
					// With r = 4 it goes from (-8, 4) to (8, 4).
					array7[0] = new Point3D((0.0 - num8) * 2.0, num8, 0.0);
					array7[1] = new Point3D(num8 * 2.0, num8, 0.0);
					a.DrawLine(array7, false);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.nearest)
				{
					float num9 = 0.5f;
					float num10 = 0.6f;
					Point3D[] array8 = new Point3D[4];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldPointEx13 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx14 = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					double num11 = worldPointEx13.Distance(worldPointEx14);
					num9 = (float)num11 * 4f / 4f;
					// The nearest marker's four points are ordered so the loop crosses itself,
					// drawing a bow-tie rather than a rectangle.
					num10 = (float)num11 * 5f / 4f;
					array8[0] = new Point3D(0f - num9, 0f - num10, 0.0);
					array8[1] = new Point3D(num9, 0f - num10, 0.0);
					array8[2] = new Point3D(0f - num9, num10, 0.0);
					array8[3] = new Point3D(num9, num10, 0.0);
					a.DrawLineLoop(array8);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.insertion)
				{
					float num12 = 0.5f;
					// These eight points trace the insertion outline by passing through the origin
					// twice. Reordering them changes the shape.
					Point3D[] array9 = new Point3D[8];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldPointEx15 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx16 = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					double num13 = worldPointEx15.Distance(worldPointEx16);
					num12 = (float)num13 * 4f / 4f;
					array9[0] = new Point3D(0f - num12, 0.0, 0.0);
					array9[1] = new Point3D(0.0, 0.0, 0.0);
					array9[2] = new Point3D(0.0, 0f - num12, 0.0);
					array9[3] = new Point3D(num12, 0f - num12, 0.0);
					array9[4] = new Point3D(num12, 0.0, 0.0);
					array9[5] = new Point3D(0.0, 0.0, 0.0);
					array9[6] = new Point3D(0.0, num12, 0.0);
					array9[7] = new Point3D(0f - num12, num12, 0.0);
					a.DrawLineLoop(array9);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.node)
				{
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					double num14 = 1.0;
					Point3D worldPointEx17 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					// The node marker is sized at 1.5 times snapSize. Its circle uses 0.9 of that
					// radius and 30 segments, so the cross arms reach past the circle.
					Point3D worldPointEx18 = a.GetWorldPointEx(new Point3D(this.snapSize * 1.5 + 0.0, 0.0, 0.0));
					num14 = worldPointEx17.Distance(worldPointEx18);
					a.DrawCircle(num14 * 0.9, 30);
					Point3D[] array10 = new Point3D[2];
					Point3D[] array11 = new Point3D[2];
					array10[0] = new Point3D(0.0 - num14, 0.0 - num14, 0.0);
					array10[1] = new Point3D(num14, num14, 0.0);
					array11[0] = new Point3D(0.0 - num14, num14, 0.0);
					array11[1] = new Point3D(num14, 0.0 - num14, 0.0);
					a.DrawLine(array10, false);
					a.DrawLine(array11, false);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.quadrant)
				{
					double num15 = 1.0;
					Point3D[] array12 = new Point3D[4];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldPointEx19 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx20 = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					num15 = worldPointEx19.Distance(worldPointEx20);
					array12[0] = new Point3D(0.0, 0.0 - num15, 0.0);
					array12[1] = new Point3D(num15, 0.0, 0.0);
					array12[2] = new Point3D(0.0, num15, 0.0);
					array12[3] = new Point3D(0.0 - num15, 0.0, 0.0);
					a.DrawLineLoop(array12);
					a.SetLineWidth(1f);
					return;
				}
				if (this.snapType == OSnapType.Apparentintersect)
				{
					double num16 = 1.0;
					Point3D[] array13 = new Point3D[4];
					a.DisableLight();
					a.SetLineWidth(this.lineWidth);
					a.Set2DColor(this.colorComponents);
					Point3D worldPointEx21 = a.GetWorldPointEx(new Point3D(0.0, 0.0, 0.0));
					Point3D worldPointEx22 = a.GetWorldPointEx(new Point3D(this.snapSize + 0.0, 0.0, 0.0));
					num16 = worldPointEx21.Distance(worldPointEx22);
					// The apparent-intersection marker is the end-point square with the
					// intersection cross drawn inside it.
					array13[0] = new Point3D(0.0 - num16, 0.0 - num16, 0.0);
					array13[1] = new Point3D(num16, 0.0 - num16, 0.0);
					array13[2] = new Point3D(num16, num16, 0.0);
					array13[3] = new Point3D(0.0 - num16, num16, 0.0);
					a.DrawLineLoop(array13);
					Point3D[] array14 = new Point3D[2];
					Point3D[] array15 = new Point3D[2];
					array14[0] = new Point3D(0.0 - num16, 0.0 - num16, 0.0);
					array14[1] = new Point3D(num16, num16, 0.0);
					array15[0] = new Point3D(0.0 - num16, num16, 0.0);
					array15[1] = new Point3D(num16, 0.0 - num16, 0.0);
					a.DrawLine(array14, false);
					a.DrawLine(array15, false);
					a.SetLineWidth(1f);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void PushSnapPoint(Point3D a)
		{
			// Rubber-band mode and the front buffer are switched on first, so the old marker is
			// redrawn over the on-screen image before the new one is drawn.
			this.drawArea.Renderer.EnableRubberBand();
			this.drawArea.Renderer.DrawFrontBuffer();
			if (this.snapHistory.Items.Count > 0)
			{
				// The stored snap is copied into ObjectSnap2 because DrawOSnap draws from that
				// object, not from this one.
				SnapPoint2 snapPoint = this.snapHistory.Items[0] as SnapPoint2;
				this.drawArea.ObjectSnap2.WorldPoint = snapPoint.Location;
				this.drawArea.ObjectSnap2.Type = snapPoint.SnapType;

				for (int i = 0; i < this.drawArea.Viewports.Count; i++)
				{
					sdViewport sdViewport = this.drawArea.Viewports[i];
					// Each viewport's pixel rectangle is rebuilt from its ratios before drawing. X
					// and width scale by ScaleX, while Y and height scale by ClientHeight. For
					// example, xr 0.5 with ScaleX 800 gives OriginX 400; the result is truncated
					// to int.
					sdViewport.OriginX = (int)(sdViewport.xr * this.drawArea.ScaleX);
					sdViewport.OriginY = (int)(sdViewport.yr * this.drawArea.ClientHeight);
					sdViewport.Width = (int)(sdViewport.wr * this.drawArea.ScaleX);
					sdViewport.Height = (int)(sdViewport.hr * this.drawArea.ClientHeight);
					this.drawArea.Renderer.DrawOSnap(sdViewport);
				}
				// One entry is removed here and one is added below. A history holding a single
				// entry still holds exactly one afterwards.
				this.snapHistory.Items.RemoveAt(this.snapHistory.Items.Count - 1);
			}
			// The new point comes from drawArea.Osnap, not from this instance. PushCurrentSnap is
			// the variant that uses this object's own point.
			this.drawArea.ObjectSnap2.WorldPoint = this.drawArea.Osnap.WorldPoint;
			this.drawArea.ObjectSnap2.Type = this.drawArea.Osnap.Type;
			this.snapHistory.Items.Add(new SnapPoint2(this.drawArea.ObjectSnap2.WorldPoint, this.drawArea.ObjectSnap2.Type));
			for (int j = 0; j < this.drawArea.Viewports.Count; j++)
			{
				sdViewport sdViewport2 = this.drawArea.Viewports[j];
				sdViewport2.OriginX = (int)(sdViewport2.xr * this.drawArea.ScaleX);
				sdViewport2.OriginY = (int)(sdViewport2.yr * this.drawArea.ClientHeight);
				sdViewport2.Width = (int)(sdViewport2.wr * this.drawArea.ScaleX);
				sdViewport2.Height = (int)(sdViewport2.hr * this.drawArea.ClientHeight);
				this.drawArea.Renderer.DrawOSnap(sdViewport2);
			}
			this.drawArea.Renderer.DisableRubberBand();
			this.drawArea.Renderer.DrawBackBuffer();
			// The base objects are cleared once the marker has been drawn.
			this.drawArea.GetBaseObjects().Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void PopSnapPoint()
		{
			// With an empty history, nothing is drawn and nothing is removed.
			if (this.snapHistory.Items.Count != 0)
			{
				SnapPoint2 snapPoint = this.snapHistory.Items[0] as SnapPoint2;
				this.drawArea.ObjectSnap2.WorldPoint = snapPoint.Location;
				this.drawArea.ObjectSnap2.Type = snapPoint.SnapType;
				this.drawArea.Renderer.EnableRubberBand();
				// The stored marker is drawn again in rubber-band mode on the front buffer before
				// its entry is removed from the history.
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
			// The same steps as PushSnapPoint follow, except the point and type pushed are this
			// object's WorldPoint and Type.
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
			this.drawArea.ObjectSnap2.WorldPoint = this.WorldPoint;
			this.drawArea.ObjectSnap2.Type = this.Type;
			this.snapHistory.Items.Add(new SnapPoint2(this.drawArea.ObjectSnap2.WorldPoint, this.drawArea.ObjectSnap2.Type));
			for (int j = 0; j < this.drawArea.Viewports.Count; j++)
			{
				sdViewport sdViewport2 = this.drawArea.Viewports[j];
				sdViewport2.OriginX = (int)(sdViewport2.xr * this.drawArea.ScaleX);
				sdViewport2.OriginY = (int)(sdViewport2.yr * this.drawArea.ClientHeight);
				sdViewport2.Width = (int)(sdViewport2.wr * this.drawArea.ScaleX);
				sdViewport2.Height = (int)(sdViewport2.hr * this.drawArea.ClientHeight);
				this.drawArea.Renderer.DrawOSnap(sdViewport2);
			}
			// Here the base objects are cleared before rubber-band mode ends, whereas
			// PushSnapPoint clears them afterwards.
			this.drawArea.GetBaseObjects().Clear();
			this.drawArea.Renderer.DisableRubberBand();
			this.drawArea.Renderer.DrawBackBuffer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		
		
		internal void RedrawCurrentSnap()
		{
			// Draws the current point in every viewport without touching the history or the buffer
			// mode. It draws in whatever mode the renderer is in.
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
			LicenseManager.Validate(typeof(sdObjectSnap));
		}
	}
}
