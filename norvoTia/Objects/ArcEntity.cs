/*
 * Models a circular arc held as three world-space vertices in VertexList (start, a point on the
 * arc, and end), and derives from them the center, radius, start and end angles and a sampled
 * polyline. RebuildGeometry does the main work. It maps the vertices into the object coordinate
 * system with the inverse of GetOCSMatrix and finds the circle through them in decimal arithmetic.
 * It then walks the sweep in SegmentCount steps and maps the samples back, filling curvePoints and
 * the anchor points mCopyPoint and mCopyPoint1. Edits, transforms and loading change VertexList or
 * ocsPoints, call RebuildGeometry, and often follow with OnEnterEdit and UpdateBounds. Drawing,
 * bounds, culling, snapping and DXF output then read curvePoints, center and mRadius.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;


using norvoTia.sdGeometry;
using norvoTia.Interface;
using norvoTia.External.Rendering;
using norvoTia.External.External;

namespace norvoTia.Objects
{
	/// <summary>
	/// Summary description for Arc.
	/// </summary>
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class ArcEntity : sdBase, IUnlitGeometry, IUnLitSingleRender, IPlanarEntity
	{
		#region Object Members.... 

		/// <summary>
		/// Static tally shared by all arcs; the constructor and OnSelected each add one to it.
		/// </summary>
		public static int Counter=0 ;
		/// <summary>
		/// Radius set by RebuildGeometry and RebuildArc; it is also the bounding-sphere radius and
		/// the sphere radius used for line intersections.
		/// </summary>
		double			mRadius;

		/// <summary>
		/// Arc center in world space after the OCS transform and the GetOcsOffset correction;
		/// RebuildGeometry holds OCS values here while it works.
		/// </summary>
		internal Point3D	center ;
		/// <summary>
		/// Number of polyline samples per arc, set to 30 in the static constructor; the sweep is
		/// split into SegmentCount - 1 steps, so the last sample lands on the end angle.
		/// </summary>
		internal static int SegmentCount;
        /// <summary>
        /// Sampled world-space polyline of the arc, replaced by RebuildGeometry and RebuildArc and
        /// read by drawing, bounds, culling and line-pattern code.
        /// </summary>
        internal Point3D[]	curvePoints ;
		/// <summary>
		/// Mid-sweep point in world space, returned by AppendMidPoints and written into
		/// VertexList[1] by ResetLocalGeometry.
		/// </summary>
		Point3D		mCopyPoint1 ;
		/// <summary>
		/// Three anchors on the rebuilt arc at start, middle and end; OnEnterEdit and
		/// ResetVerticesFromAnchors copy them into VertexList.
		/// </summary>
		Point3D[]	mCopyPoint ;
		/// <summary>
		/// Angles in degrees, as the 360 wraps and sdMath.Toradian calls show; RebuildGeometry
		/// stores them so the sweep runs with increasing angle from start to end once end is lifted
		/// past start.
		/// </summary>
		double		mStartAngle=0, mEndAngle = 0;

		public double StartAngle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return mStartAngle;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]set	
			{
				mStartAngle = value;
				// RebuildArc must run before OnEnterEdit, because OnEnterEdit copies the anchors
				// RebuildArc has just written; UpdateBounds then reads the new center and radius.
				this.RebuildArc(this.center , this.mStartAngle, this.mEndAngle, this.mRadius); 
				this.OnEnterEdit();
				this.UpdateBounds();
			}
		}

		public double EndAngle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return mEndAngle;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]set	
			{
				mEndAngle = value;
				// Same sequence as the StartAngle setter: rebuild from center and radius, copy
				// anchors into the vertices, refresh bounds.
				this.RebuildArc(this.center , this.mStartAngle , this.mEndAngle, this.mRadius); 
				this.OnEnterEdit();
				this.UpdateBounds();
			}
		}

		public Point3D Center
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get{return center ;}
		}

		public double Radius
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get{return mRadius ;}
		}

		public double NormalX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				Point3D temp = new Point3D(0,0,0);
				// The normal is the unit direction from ocsPoints[2] to ocsPoints[3], recomputed
				// on each read; NormalY and NormalZ repeat the same work for their own component.
				temp = sdMath.Vector (ocsPoints[2], ocsPoints[3]);
				temp.Normalize () ;
				return temp.X;
			}
		}
		public double NormalY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				Point3D temp = new Point3D(0,0,0);
				temp = sdMath.Vector (ocsPoints[2], ocsPoints[3]);
				temp.Normalize () ;
				return temp.Y;
			}
		}
		public double NormalZ
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				Point3D temp = new Point3D(0,0,0);
				temp = sdMath.Vector (ocsPoints[2], ocsPoints[3]);
				temp.Normalize () ;
				return temp.Z;
			}
		}
		public Point3D Centroid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				// The centroid reported is the circle center, not a point on the swept curve.
				return this.center;
			}
		}

		#endregion
		#region Object Construction

		[MethodImpl(MethodImplOptions.NoInlining)]public ArcEntity()
		{
			mCopyPoint1= new Point3D(0,0,0) ;
			mCopyPoint = new Point3D[3];
			// SetWorldVertex and SetWindowVertex leave the geometry alone until VertexList holds
			// three points.
			this.VertexList=new Point3DList(3) ;
			ArcEntity.Counter ++;

			// Sized from SegmentCount, which the static constructor has already set; the samples
			// are filled in by RebuildGeometry or RebuildArc.
			curvePoints = new Point3D[ArcEntity.SegmentCount];
		}

		#endregion

		#region Update Vertex From CC

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetWorldVertex(int vertexNum , Point3D point)
		{
			// Geometry is touched only once all three defining points exist; with fewer, only
			// NotifyChanged runs.
			if(this.VertexList.Count>=3 )
			{
				// The point is stored before the NaN test, so a NaN vertex stays in VertexList;
				// the early return skips both RebuildGeometry and NotifyChanged.
				VertexList[vertexNum] = point ;
				
				if(point.IsNaN ())
				{
					return;
				}
				RebuildGeometry(); 
			}
			this.NotifyChanged () ;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetWindowVertex(int vertexNum , Point2D pt1)
		{
			if(this.VertexList.Count>=3)
			{
				bool		status = false;
				// ScreenToWorld reports through status whether the window point could be mapped
				// into world space.
				Point3D		worldPoint = this.ScreenToWorld(new Point2D(pt1.X, pt1.Y) , ref status);
                if (status == false)
                {
                    // if x,y off, only z changed
                    Point3D offset = this.GetOcsOffset(this.VertexList[vertexNum]); //offset to add
                    // When mapping fails, the arc moves as a whole: the offset GetOcsOffset gives
                    // for the picked vertex is added to all four ocsPoints and to every vertex
                    // except the picked one, then the circle is solved again.
                    for (int i=0; i<4; i++)
                    {
                        this.ocsPoints[i].X += offset.X;
                        this.ocsPoints[i].Y += offset.Y;
                        this.ocsPoints[i].Z += offset.Z;
                    }
                    for (int i=0; i<this.VertexList.Count ; i++)
					{
						if(i != vertexNum) 
                            this.VertexList [i] = this.VertexList [i] + offset ;
					}
                    this.RebuildGeometry();
                }
                else
                {
                    // On success only the picked vertex moves and the circle through the three
                    // vertices is recomputed; a NaN point is stored but returns before the rebuild
                    // and NotifyChanged.
                    this.VertexList[vertexNum] = worldPoint;
				
                    if(worldPoint.IsNaN ())
                    {
                        return;
                    }
                    RebuildGeometry(); 
                }
			}
			else
			{
				// With fewer than three vertices the window point is mapped through
				// document.GetMapPoint and passed to SetWorldVertex, which in that state only
				// refreshes the line cache.
				Point3D vertexPoint=document.GetMapPoint(new Point2D(pt1.X , pt1.Y)) ;
				this.SetWorldVertex (vertexNum , vertexPoint ) ;
			}
			this.NotifyChanged () ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sdBase  Clone()
		{
			ArcEntity arc = new ArcEntity () ;
			// CloneInto copies this arc's state into the new instance; UpdateBounds then refreshes
			// the copy's bounds from that state.
			this.CloneInto (arc) ;
			arc.UpdateBounds () ;
			return arc;
		} 

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void GetAllPoint(Point3DList points)
		{
			// Samples 30 points along the arc without changing any field. The three vertices go
			// into OCS through the inverse OCS matrix, the circle through them is solved there,
			// and the samples are mapped back to world space. Points are appended. The later
			// transform covers the whole list, but the center is added only to indexes 0 to 29, so
			// points must arrive empty.
			sdMatrix mat1 = this.GetOCSMatrix () ;
			sdMatrix mat = new sdMatrix () ;
			mat = mat1.Inverse () ;
			Point3DList m_vListWCS = new Point3DList () ;
			m_vListWCS.Add (this.VertexList [0]);
			m_vListWCS.Add (this.VertexList [1]);
			m_vListWCS.Add (this.VertexList [2]);
			mat.TransFormPts (m_vListWCS, m_vListWCS.Count );
			// Coordinates become decimal for the circle solve; a NaN or a double outside decimal's
			// range makes this conversion throw, and this method lets it propagate.
			decimal x1 = (decimal)m_vListWCS[0].X  ;
			decimal x2 = (decimal)m_vListWCS[1].X ;
			decimal x3 = (decimal)m_vListWCS[2].X ;
			decimal y1 = (decimal)m_vListWCS[0].Y ;
			decimal y2 = (decimal)m_vListWCS[1].Y ;
			decimal y3 = (decimal)m_vListWCS[2].Y ;
			decimal a1 = 0;
			decimal a2 = 0;
			Point3D cen = new Point3D (0,0,0);
			bool collinear = false;
			// D = (y1-y2)(x3-x2) - (y3-y2)(x1-x2) is twice the triangle's area up to sign; zero
			// means the points are collinear and no circle passes through all three.
			if (Math.Abs((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)) <= 0)
			{
				collinear = true;
			}
			else
			{
				// a1 is the center's Y, from the two perpendicular bisectors. Example: P1(1,0),
				// P2(0,1), P3(-1,0) give D = 2 and a1 = 0; since x1 differs from x2, a2 = (1 - 0 +
				// 0 - 1 - 0)/2 = 0, so the center is (0,0) and r = 1.
				a1 = ((x1 * x1 - x2 * x2 + (y1 * y1 - y2 * y2)) * (x3 - x2) - (x3 * x3 - x2 * x2 + (y3 * y3 - y2 * y2)) * (x1 - x2)) / ( 2 *((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)));
			}

			// When x1 equals x2 the centre X is taken from the bisector of P2 and P3 instead.
			if (Math.Abs(x1 - x2) <= 0)
			{
				cen.x = 0;
				if (!collinear)
					a2 = (x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2 - 2 * a1 * (y3 - y2)) / (2 * (x3 - x2));
			}
			else
			{
				a2 = (x1 * x1 - x2 * x2 + y1 * y1 - y2 * y2  - 2 *a1 * ( y1 - y2 )) / ( 2 *( x1 - x2 ));
			}
			double r = 0;
			if(collinear)
			{
				// Collinear points fall back to the circle with P1 and P2 as diameter: center at
				// their midpoint, radius half their distance.
				cen = m_vListWCS[0].midPoint(m_vListWCS[1]);
				r = cen.Distance(m_vListWCS[1]);
			}
			else
			{
				r = Math.Pow((double)((x1 - a2) * (x1 - a2) + (y1 - a1) * (y1 - a1)), 0.5);
				cen.x = (double)a2;
				cen.y = (double)a1;
			}

			// Thirty samples give 29 equal angular steps, so the first sample lies on P1 and the
			// last on P3.
			int pointCount = 30;
			Point3D CornerVec = new Point3D (0,0,0);

			CornerVec.X = m_vListWCS[0].X - cen.X ;
			CornerVec.Y = m_vListWCS[0].Y - cen.Y ;
			CornerVec.Z = 0 ;
			// FindAngle gives each vertex's direction from the center in the OCS XY plane, in
			// degrees as the 360 wraps show.
			double angleP1 = sdMath.FindAngle (CornerVec);
			CornerVec.X = m_vListWCS[1].X - cen.X ;
			CornerVec.Y = m_vListWCS[1].Y - cen.Y ;
			CornerVec.Z = 0 ;
			double angleP2 = sdMath.FindAngle (CornerVec);
			CornerVec.X = m_vListWCS[2].X - cen.X ;
			CornerVec.Y = m_vListWCS[2].Y - cen.Y ;
			CornerVec.Z = 0 ;
			double angle = sdMath.FindAngle (CornerVec);
			double minAngle = angleP1 ;
			double maxAngle = angle ;
			// If P3's angle is below P1's, maxAngle is lifted by 360 so it sits above minAngle,
			// and P2 is lifted too when it is below P3, keeping all three in one turn. Example: P1
			// at 300, P2 at 10, P3 at 60 give maxAngle 420 and P2 at 370, inside the span.
			if ( angle < angleP1 )
			{
				maxAngle += 360 ;
			}
			if ( angle < angleP1 && angleP2 < angle)
			{
				angleP2 += 360 ;
			}
			double w = 0 ;
			// If P2 lies between P1 and P3 counterclockwise, the step is positive; otherwise the
			// arc runs the other way with a negative step over the remaining 360 - (max - min)
			// degrees. Example: P1 at 0, P3 at 180, P2 at 270 give w = -180/29, about -6.21, so
			// samples run from 0 down to -180 and pass through 270.
			if ( angleP2>minAngle && angleP2 < maxAngle )
			{
				w = ( maxAngle - minAngle ) / ( pointCount - 1 ) ;
			}
			else
			{
				w = ( -(360 - (maxAngle-minAngle)) ) / ( pointCount - 1 ) ;
			}
			double circumRaidan = minAngle ;
			for ( int i=0 ; i<pointCount ; i++)
			{
				points.Add (new Point3D (r* Math.Cos ( sdMath.Toradian(circumRaidan) ) , 
					r * Math.Sin ( sdMath.Toradian(circumRaidan) ) , 
					0));
				circumRaidan += w ;
			}
			// Samples were built around the origin, so after the OCS matrix maps them and the
			// center to world space, the center (corrected by GetOcsOffset) is added to each
			// sample.
			mat1.TransFormPts (points , points.Count );
			mat1.TransFormPts (ref cen) ;
			Point3D offset = this.GetOcsOffset(cen);
			cen.X -= offset.X ;
			cen.Y -= offset.Y ;
			cen.Z -= offset.Z ;
			for (int i=0 ; i<pointCount ; i++)
			{
				points[i] = points[i] + cen ;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetAllPoint(Point3DList points , int NumOfPoint)
		{
			sdMatrix mat1 = this.GetOCSMatrix () ;
			sdMatrix mat = new sdMatrix () ;
			mat = mat1.Inverse () ;
			Point3DList m_vListWCS = new Point3DList () ;
			m_vListWCS.Add (this.VertexList [0]);
			m_vListWCS.Add (this.VertexList [1]);
			m_vListWCS.Add (this.VertexList [2]);
			mat.TransFormPts (m_vListWCS, m_vListWCS.Count );
			decimal x1 = (decimal)m_vListWCS[0].X  ;
			decimal x2 = (decimal)m_vListWCS[1].X ;
			decimal x3 = (decimal)m_vListWCS[2].X ;
			decimal y1 = (decimal)m_vListWCS[0].Y ;
			decimal y2 = (decimal)m_vListWCS[1].Y ;
			decimal y3 = (decimal)m_vListWCS[2].Y ;
			decimal a1 = 0;
			decimal a2 = 0;
			Point3D cen = new Point3D (0,0,0);
			bool collinear = false;
			if (Math.Abs((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)) <= 0)
			{
				collinear = true;
			}
			else
			{
				a1 = ((x1 * x1 - x2 * x2 + (y1 * y1 - y2 * y2)) * (x3 - x2) - (x3 * x3 - x2 * x2 + (y3 * y3 - y2 * y2)) * (x1 - x2)) / ( 2 *((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)));
			}

			if (Math.Abs(x1 - x2) <= 0)
			{
				cen.x = 0;
				if (!collinear)
					a2 = (x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2 - 2 * a1 * (y3 - y2)) / (2 * (x3 - x2));
			}
			else
			{
				a2 = (x1 * x1 - x2 * x2 + y1 * y1 - y2 * y2  - 2 *a1 * ( y1 - y2 )) / ( 2 *( x1 - x2 ));
			}
			double r = 0;
			if(collinear)
			{
				cen = m_vListWCS[0].midPoint(m_vListWCS[1]);
				r = cen.Distance(m_vListWCS[1]);
			}
			else
			{
				r = Math.Pow((double)((x1 - a2) * (x1 - a2) + (y1 - a1) * (y1 - a1)), 0.5);
				cen.x = (double)a2;
				cen.y = (double)a1;
			}

			int pointCount = NumOfPoint;
			Point3D CornerVec = new Point3D (0,0,0);

			CornerVec.X = m_vListWCS[0].X - cen.X ;
			CornerVec.Y = m_vListWCS[0].Y - cen.Y ;
			CornerVec.Z = 0 ;
			double angleP1 = sdMath.FindAngle (CornerVec);
			CornerVec.X = m_vListWCS[1].X - cen.X ;
			CornerVec.Y = m_vListWCS[1].Y - cen.Y ;
			CornerVec.Z = 0 ;
			double angleP2 = sdMath.FindAngle (CornerVec);
			CornerVec.X = m_vListWCS[2].X - cen.X ;
			CornerVec.Y = m_vListWCS[2].Y - cen.Y ;
			CornerVec.Z = 0 ;
			double angle = sdMath.FindAngle (CornerVec);
			double minAngle = angleP1 ;
			double maxAngle = angle ;
			if ( angle < angleP1 )
			{
				maxAngle += 360 ;
			}
			if ( angle < angleP1 && angleP2 < angle)
			{
				angleP2 += 360 ;
			}
			double w = 0 ;
			if ( angleP2>minAngle && angleP2 < maxAngle )
			{
				w = ( maxAngle - minAngle ) / ( pointCount - 1 ) ;
			}
			else
			{
				w = ( -(360 - (maxAngle-minAngle)) ) / ( pointCount - 1 ) ;
			}
			double circumRaidan = minAngle ;
			for ( int i=0 ; i<pointCount ; i++)
			{
				points.Add (new Point3D (r* Math.Cos ( sdMath.Toradian(circumRaidan) ) , 
					r * Math.Sin ( sdMath.Toradian(circumRaidan) ) , 
					0));
				circumRaidan += w ;
			}
			mat1.TransFormPts (points , points.Count );
			mat1.TransFormPts (ref cen) ;
			Point3D offset = this.GetOcsOffset(cen);
			cen.X -= offset.X ;
			cen.Y -= offset.Y ;
			cen.Z -= offset.Z ;
			for (int i=0 ; i<pointCount ; i++)
			{
				points[i] = points[i] + cen ;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Move(Point3D t)
		{
			// After base.Move, the circle is solved again from VertexList and the bounds are
			// refreshed.
			base.Move (t) ;
			RebuildGeometry();
			this.UpdateBounds () ;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ApplyMatrix(sdMatrix mat)
		{
			// The OCS frame and the raw vertex array are transformed together so they stay
			// consistent; Regen then rebuilds, re-anchors the vertices and refreshes the cache and
			// bounds.
			mat.TransFormPts (this.ocsPoints);
			mat.TransFormPts (this.VertexList._array);
			this.Regen () ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Scaling (double sx, double sy, double sz, Point3D center)
		{
			sdMatrix mat=new sdMatrix () ;
			mat.SetIdentity () ;
			mat.Scale (sx, sy, sz, center ) ;
			// The scale about center applies to the four ocsPoints and to the vertex array; the
			// rebuild then derives the new radius and samples from the scaled vertices.
			sdMatrix.TransFormPts (this.ocsPoints , mat.mat , 4);
			mat.TransFormPts (this.VertexList._array );
			this.RebuildGeometry ();
			this.UpdateBounds () ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Rotate (Point3D p1, Point3D p2, double angle)
		{
			sdMatrix mat=new sdMatrix () ;
			mat.SetIdentity () ;
			mat.Rotate (p1, p2, angle);
			// Rotation about the axis through p1 and p2 moves the OCS frame and the vertices
			// together, and the circle is then solved again.
			sdMatrix.TransFormPts (this.ocsPoints , mat.mat , 4);
			mat.TransFormPts (this.VertexList._array );
			this.RebuildGeometry ();
			this.UpdateBounds () ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Regen()
		{
			try
			{
				// Exceptions from the rebuild are swallowed so the refresh steps after it still
				// run. OnEnterEdit snaps the vertices onto the new anchors, NotifyChanged rebuilds
				// the pattern cache from curvePoints, and UpdateBounds takes the center and
				// radius; needsRegen is cleared last.
				RebuildGeometry();
			}
			catch
			{
				
			}
			this.OnEnterEdit () ;
			this.NotifyChanged () ;
			this.UpdateBounds () ;
			this.needsRegen = false;
		}
		#endregion
	
		#region Update Object Dynamic

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override FrustumCulling.FrustumCullShape CreateCullInfo () 
		{
			// The culling shape is the 30-point sample joined into 29 consecutive line segments.
			FrustumCulling.FrustumCullShape shape = new FrustumCulling.FrustumCullShape ();
			Point3DList allPoints = new Point3DList ();
			this.GetAllPoint ( allPoints );
			for ( int i =0 ; i < allPoints.Count -1 ; i++)
			{
				shape.Lines.Add (new CullingLines.LineItem (allPoints[i] , allPoints[i+1])) ;
			}
			return shape;
		} 
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D [] Allpts)
        {
			// Allpts receives a new array holding the samples, so replacing curvePoints later does
			// not change it; when curvePoints is null Allpts is left as passed.
			if( this.curvePoints != null )
			{
                Allpts = new Point3D[this.curvePoints.Length];
                Array.Copy( this.curvePoints , 0 , Allpts , 0 , curvePoints.Length );
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
            // Only the middle vertex is written: three floats at count, its color copied from
            // LineColor, then count advances by 3 and NumVert by 1. Both arrays need room for
            // three floats from count.
            wireLine[count] = (float)this.VertexList[1].x;
            wireLine[count + 1] = (float)this.VertexList[1].y;
            wireLine[count + 2] = (float)this.VertexList[1].z;
            System.Array.Copy(this.LineColor._colorOgl, 0, colorLine, count, 3);
            count = count + 3;
            NumVert = NumVert + 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            // This adds vec to the vertex and stores the projected point in VertexList. The
            // fallback path shifts the whole arc instead.
            Point3D CopyPt = this.VertexList[vertexNum];
            try
            {
                //calculate new point location 
                CopyPt = CopyPt + vec;

                if (this.VertexList.Count >= 3)
                {
                    Point3D worldPoint = CopyPt;
                    bool status = false;

                    // The moved point is projected to the window and mapped back with
                    // ScreenToWorld, so the vertex stored is what the screen mapping yields for
                    // it.
                    Point3D pp = document.GetWindowPoint(worldPoint);//GETPOINT 2D

                    Point3D windowPoint = this.ScreenToWorld(new Point2D(pp.X, pp.Y), ref status);//CONVRERT TO WCS

                    if (status == false)
                    {
                        // if x,y off, only z changed
                        Point3D offset = this.GetOcsOffset(CopyPt); //offset to add
                        // Here the offset is taken from the moved point rather than the stored
                        // vertex; the arc shifts as a whole and the picked vertex stays where it
                        // was.
                        for (int i = 0; i < 4; i++)
                        {
                            this.ocsPoints[i].X += offset.X;
                            this.ocsPoints[i].Y += offset.Y;
                            this.ocsPoints[i].Z += offset.Z;
                        }
                        for (int i = 0; i < this.VertexList.Count; i++)
                        {
                            if (i != vertexNum)
                                this.VertexList[i] = this.VertexList[i] + offset;
                        }
                        this.RebuildGeometry();
                    }
                    else
                    {
                        // Both the requested point and the mapped point are reported through
                        // document.PrintPoint, with labels from the string table, before the
                        // mapped point replaces the vertex.
                        document.PrintPoint(Resources.StringTable.GetString2(20802), CopyPt);
                        document.PrintPoint(Resources.StringTable.GetString2(20818), windowPoint);
                        CopyPt = windowPoint;

                        if (windowPoint.IsNaN())//STOPS ERROR
                        {
                            return;
                        }
                        this.VertexList[vertexNum] = CopyPt;
                        RebuildGeometry();
                    }
                }
            }
            catch
            {

            }

        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetOCSAxis (sdMatrix mat)
		{
			// After base.SetOCSAxis, the vertices are transformed by the same matrix and the
			// circle is solved again.
			base.SetOCSAxis (mat) ;
			sdMatrix.TransFormPts (this.VertexList._array , mat.mat) ;
			this.RebuildGeometry();
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetArc(Point3D ctr, double startAng, double endAng, double radius, sdMatrix mat)
        {
            // Resetting from the anchors makes VertexList hold exactly three entries before they
            // are overwritten below.
            this.ResetVerticesFromAnchors();

            Point3D[] vertexPoints = new Point3D[3];

            vertexPoints[0] = new Point3D(radius * Math.Cos(sdMath.Toradian(startAng)), radius * Math.Sin(sdMath.Toradian(startAng)), 0);
            double centerAngle = (startAng + endAng) / 2;
            Point3D centerP = new Point3D(radius * Math.Cos(sdMath.Toradian(centerAngle)), radius * Math.Sin(sdMath.Toradian(centerAngle)), 0);
            Point3D temp2;
            temp2 = new Point3D();
            // The plain average of the two angles lands opposite the intended sweep when it wraps
            // past zero. For a usual cross product the z of start × middle is r²·sin(mid - start).
            // Example: r = 10, start 300, end 60 give mid 180 and z about -86.6, so mid becomes
            // 360, which lies between 300 and 60 counterclockwise.
            temp2.crossProd(vertexPoints[0], centerP);
            if (temp2.z <= -1)//move center to let it arch in correct direction
                centerAngle += 180;
            vertexPoints[1] = new Point3D(radius * Math.Cos(sdMath.Toradian(centerAngle)), radius * Math.Sin(sdMath.Toradian(centerAngle)), 0);
            vertexPoints[2] = new Point3D(radius * Math.Cos(sdMath.Toradian(endAng)), radius * Math.Sin(sdMath.Toradian(endAng)), 0);
            // The center is added to the four ocsPoints, moving the frame's origin, and to the
            // three circle points; mat then maps both into world space, and RebuildGeometry
            // recovers center and radius from those vertices.
            for (int i = 0; i < 4; i++)
            {
                this.ocsPoints[i].X += ctr.X;
                this.ocsPoints[i].Y += ctr.Y;
                this.ocsPoints[i].Z += ctr.Z;
                if (i < 3)
                {
                    vertexPoints[i].X += ctr.X;
                    vertexPoints[i].Y += ctr.Y;
                    vertexPoints[i].Z += ctr.Z;
                }
            }
            mat.TransFormPts(this.ocsPoints, 4);
            mat.TransFormPts(vertexPoints, 3);
            this.VertexList[0] = vertexPoints[0];
            this.VertexList[1] = vertexPoints[1];
            this.VertexList[2] = vertexPoints[2];
            RebuildGeometry();
            this.OnEnterEdit();
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RebuildArc (Point3D ctr , double  startAng, double endAng,  double radius )
		{
			// Builds the arc from center, angles and radius instead of from vertices. The end is
			// lifted by 360 when below the start: start 350 and end 10 give ee 370, mid 360 and w
			// = 20/29. The midpoint test fails only when start equals end; then the step covers a
			// full negative turn and mid turns 180.
			double ss = startAng ;
			double ee = endAng ;
			if ( endAng < startAng )
			{
				ee += 360 ;
			}

			double w ;
			double mid = ( ss + ee ) / 2 ;
			if ( mid > ss && mid < ee )
			{
				w = (ee - ss) / ( ArcEntity.SegmentCount - 1 ) ;
			}
			else
			{
				w = (-( 360 - ( ee - ss ))) / ( ArcEntity.SegmentCount - 1) ;
				mid += 180 ;
			}
			// The angles are stored as given, not lifted, so later wraps in IsOnArc start from the
			// original values.
			this.mStartAngle = startAng ;
			this.mEndAngle = endAng ;
			double roatateAng = ss ;
			this.center = ctr;
			this.mRadius = radius;
			double r = radius ;
			curvePoints = new Point3D[ArcEntity.SegmentCount];
			for ( int i=0 ; i<ArcEntity.SegmentCount ; i++)
			{
				curvePoints [i] = new Point3D (r* Math.Cos ( sdMath.Toradian(roatateAng) ) , 
					r * Math.Sin ( sdMath.Toradian(roatateAng) ) , 
					0);
				roatateAng += w ;
			}

			sdMatrix mat1 = this.GetOCSMatrix () ;
			sdMatrix mat = new sdMatrix () ;
			mat = mat1 ;
			// Samples go through the OCS matrix, but ctr does not; only the GetOcsOffset
			// correction is subtracted before ctr is added to each sample.
			mat.TransFormPts (curvePoints , curvePoints.Length );
			Point3D offset = this.GetOcsOffset(ctr);
			ctr.X -= offset.X ;
			ctr.Y -= offset.Y ;
			ctr.Z -= offset.Z ;
			for ( int i=0 ; i<curvePoints.Length ; i++)
			{
				curvePoints[i] = curvePoints[i] + ctr ;
			}

			// center is assigned twice: the raw argument above, and here the offset-corrected
			// value that drawing and bounds use.
			center = ctr ;
			// Anchors use the unlifted start and end angles and the possibly turned mid, mapped to
			// world space like the samples; mCopyPoint1 repeats the middle anchor.
			this.mCopyPoint [0] = new Point3D ( r* Math.Cos ( sdMath.Toradian(startAng) ) , 
				r * Math.Sin ( sdMath.Toradian(startAng)) , 
				0);
			this.mCopyPoint [1] = new Point3D ( r* Math.Cos ( sdMath.Toradian( mid) ) , 
				r * Math.Sin ( sdMath.Toradian( mid) ) , 
				0);
			this.mCopyPoint [2] = new Point3D ( r* Math.Cos ( sdMath.Toradian(endAng) ) , 
				r * Math.Sin ( sdMath.Toradian(endAng) ) , 
				0);
			mat.TransFormPts (this.mCopyPoint);
			for (int i=0 ; i<3 ; i++)
			{
				this.mCopyPoint[i] = this.mCopyPoint[i] + ctr ;
			}

			this.mCopyPoint1 = new Point3D ( r* Math.Cos ( sdMath.Toradian( mid ) ) , 
				r * Math.Sin ( sdMath.Toradian( mid ) ) , 
				0);
			mat.TransFormPts (ref this.mCopyPoint1);
			this.mCopyPoint1 = this.mCopyPoint1 + ctr ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetVerticesFromAnchors()
		{
			// Replaces the whole list with the three anchors, so it works even when VertexList
			// holds fewer than three entries.
			this.VertexList.Clear() ;
			this.VertexList.Add(this.mCopyPoint[0]) ;
			this.VertexList.Add(this.mCopyPoint[1]) ;              
			this.VertexList.Add(this.mCopyPoint[2]) ;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ResetLocalGeometry()
		{
			// Only the middle vertex is reset, to mCopyPoint1; the endpoints keep their current
			// values.
			this.VertexList[1]=this.mCopyPoint1 ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void OnEnterEdit()
		{
			// Copies the anchors from the last rebuild into the vertices, so the middle grip sits
			// halfway along the sweep; VertexList must already hold three entries for these
			// indexers.
			this.VertexList [0] = this.mCopyPoint [0] ;
			this.VertexList [1] = this.mCopyPoint [1] ;
			this.VertexList [2] = this.mCopyPoint [2] ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void MoveVertexWindow( int vertexNum , Point2D pt0 , Point2D pt1 )
		{
			// The vertex is placed from pt1 alone through SetWindowVertex, and only when three
			// vertices exist.
			if(this.VertexList.Count>=3) 
			{
				this.SetWindowVertex(vertexNum,pt1) ;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawWireframe(External.Rendering.IRenderer render)
		{
			// A null linePattern means a solid line, drawn straight from the samples; otherwise
			// the cached pattern segments are drawn.
			if (LineTypePtr.linePattern == null)
			{
				render.DrawLine (this.curvePoints, this.curvePoints.Length, false );
				return;
			}
			this.DrawLineCache(render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AddToHold(SceneObjects.ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
		{
			// Wraps this arc in an ArcObject carrying both parent objects and the transform, and
			// adds it to the group.
			Arcs.ArcObject holdObj = new Arcs.ArcObject(p, topPa);
			holdObj.pObj = this;
			holdObj.transform = mat;
			list.Objects.Add(holdObj);
		}

		#region PointSnap
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AddSnapPoints(sdSelectBase pObj, List<SnapPoint> pList)
		{
			// The circle's plane is built from ocsPoints 3, 1 and 0. Only the first intersection
			// found is tested, and it is added only if IsOnArc places it strictly inside the
			// sweep; both line kinds differ only in where their endpoints come from.
			if (pObj is sdLine)
			{
				sdLine line = pObj as sdLine;
				Point3D fromPoint = line.VertexList[0];
				Point3D toPoint = line.VertexList[1];
				sdPlane p = new sdPlane ();
				p.Set (this.ocsPoints [3], this.ocsPoints [1], this.ocsPoints [0]);
				List<SnapPoint> snaps = new List<SnapPoint>();
				this.IntersectLineWithCircle(fromPoint, toPoint, snaps, true, p, this.center, this.mRadius);
				if (snaps.Count > 0 && this.IsOnArc(snaps[0].point))
				{
					pList.Add(snaps[0]);
					return;
				}
			}
			else if (pObj is sdSelectLine)
			{
				sdSelectLine selectLine = pObj as sdSelectLine;
				Point3D fromPoint = selectLine.Endpoints[0];
				Point3D toPoint = selectLine.Endpoints[1];
				sdPlane p = new sdPlane ();
				p.Set (this.ocsPoints [3], this.ocsPoints [1], this.ocsPoints [0]);
				List<SnapPoint> snaps = new List<SnapPoint>();
				this.IntersectLineWithCircle(fromPoint, toPoint, snaps, true, p, this.center, this.mRadius);
				if (snaps.Count > 0 && this.IsOnArc(snaps[0].point))
				{
					pList.Add(snaps[0]);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsOnArc(Point3D point)
		{
			sdMatrix mat1 = this.GetOCSMatrix ();
			sdMatrix mat = new sdMatrix ();
			mat = mat1.Inverse ();
			Point3D[] pts = new Point3D[2];
			pts[0] = point;
			pts[1] = this.center;
			mat.TransFormPts (pts);
			Point3D CornerVec = new Point3D (0,0,0);
			CornerVec.X = pts[0].X - pts[1].X ;
			CornerVec.Y = pts[0].Y - pts[1].Y ;
			CornerVec.Z = 0 ;
			double angle = sdMath.FindAngle (CornerVec);
			double start = this.StartAngle;
			double end = this.EndAngle;
			if (this.EndAngle < this.StartAngle)
			{
				end += 360;
			}
			if (angle < this.StartAngle)
			{
				angle += 360;
			}
			if (angle > start && angle < end)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddLineIntersections(Point3D fromPoint , Point3D toPoint , Point3DList plist)
		{

			// Uses the same plane as AddSnapPoints; hits are clipped to the segment (rayORline is
			// true) and appended to plist as bare points.
			sdPlane p = new sdPlane () ;
			p.Set ( this.ocsPoints [3] , this.ocsPoints [1] , this.ocsPoints [0] );
			this.IntersectLineInPlane (fromPoint , toPoint ,plist , true , p, this.center , this.mRadius);
			p=null;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IntersectLineWithCircle(Point3D fromPoint , Point3D toPoint ,List<SnapPoint> plist, bool rayORline , sdPlane PlaneOfCircle , Point3D ctr , double radius )
		{
			// Signed distances of both endpoints from the circle's plane decide the case: both
			// within 0.0001 means the line lies in the plane and yields true intersection snaps;
			// otherwise snaps are marked apparent.
			double ds = PlaneOfCircle.DisFromPlane (fromPoint);
			double de = PlaneOfCircle.DisFromPlane (toPoint );
			bool PZ = false ;
            OSnapType snapType;
			if ( Math.Abs (ds)<0.0001 && Math.Abs (de)<0.0001 )
			{
				PZ = false;
			}
			else
				PZ = true ;
			if ( PZ ) 
				snapType = OSnapType.Apparentintersect ;
			else
				snapType = OSnapType.intersection;

			double	tempD1=0 , tempD2=0;
			// The line is tested against the sphere with the circle's center and radius; RaySphere
			// returns false on a miss and otherwise fills two parameters along the from-to line.
			bool inPlane = sdMath.RaySphere(fromPoint, toPoint, ctr, radius, ref tempD1, ref tempD2);
            if (!inPlane)
            {
                return false;
            }

			Line3D intersectLine = new Line3D(fromPoint, toPoint);

			// With rayORline true, only parameters from 0 to 1 (points on the segment itself) are
			// kept; otherwise both hits are added wherever they fall on the infinite line.
			if (rayORline)
			{
				if (tempD1 >= 0 && tempD1 <= 1)
				{
					plist.Add(new SnapPoint(intersectLine.GetPoint(tempD1), snapType));
				}
				if (tempD2 >= 0 && tempD2 <= 1)
				{
					plist.Add(new SnapPoint(intersectLine.GetPoint(tempD2), snapType));
				}
			}
			else
			{
				plist.Add(new SnapPoint(intersectLine.GetPoint(tempD1), snapType));
				plist.Add(new SnapPoint(intersectLine.GetPoint(tempD2), snapType));
			}


			if (!PZ)
			{
				return true;
			}

			// For a line leaving the plane, the sphere hits are already in plist. If the endpoints
			// lie on opposite sides or one touches the plane, the plane crossing is added when it
			// is within 0.001 of the radius. Same-side endpoints return false even when sphere
			// hits were added.
			if (ds*de > 0) 
				return false ;

			Point3D inp = PlaneOfCircle.intersectPoint ( fromPoint ,toPoint ) ;
			if (Math.Abs ( inp.Distance ( ctr)- radius ) < 0.001)
				plist.Add ( new SnapPoint ( inp , snapType) ) ;
			return true ;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IntersectLineInPlane(Point3D fromPoint , Point3D toPoint ,Point3DList plist , bool rayORline , sdPlane PlaneOfCircle , Point3D ctr , double radius)
		{

			// Here the off-plane case is settled first and returns with no sphere test: only a
			// plane crossing within 0.001 of the radius can be added, and same-side endpoints give
			// false.
			double ds = PlaneOfCircle.DisFromPlane(fromPoint) ;
			double de = PlaneOfCircle.DisFromPlane(toPoint);
			bool PZ = false ;
			if ( Math.Abs (ds)<0.0001 && Math.Abs (de)<0.0001 )
			{
				PZ = false;
			}
			else
				PZ = true ;

			if( PZ )
			{
				if (ds*de>0) 
					return false ;
				Point3D inp = PlaneOfCircle.intersectPoint ( fromPoint ,toPoint ) ;
				if (Math.Abs ( inp.Distance ( ctr)- radius ) < 0.001)
					plist.Add ( inp ) ;
				return true ;
			}

			double	tempD1=0 , tempD2=0;
			bool status = sdMath.RaySphere(fromPoint, toPoint, ctr, radius, ref tempD1, ref tempD2);
			if (!status)
			{
				return false;
			}
			
			Line3D intersectLine = new Line3D(fromPoint, toPoint);
			if (rayORline)
			{
				if (tempD1 >= 0 && tempD1 <= 1)
				{
					plist.Add(intersectLine.GetPoint(tempD1));
				}
				if (tempD2 >= 0 && tempD2 <= 1)
				{
					plist.Add(intersectLine.GetPoint(tempD2));
				}
			}
			else
			{
				plist.Add(intersectLine.GetPoint(tempD1));
				plist.Add(intersectLine.GetPoint(tempD2));
			}

			return true ;
		}
		#endregion
		#region vertex calculation

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ComputeWindowRayEnds(ref Point3D v0, ref Point3D v1, Point3D Point)
		{
			// Maps Point to the window and back into world space, then intersects the line from
			// that point through the center with the circle's sphere. Because the line passes
			// through the center, v0 and v1 are the two points at distance mRadius from it along
			// that line.
			Point3D temp = document.GetWindowPoint (Point);
			bool status = false;
			
			Point3D transPoint = this.ScreenToWorld (new Point2D (temp.X , temp.Y ) , ref status);

			double angle1 = 0, angle2 = 0;
			sdMath.RaySphere(transPoint, this.center, this.center, this.mRadius, ref angle1, ref angle2);

			Line3D line = new Line3D (transPoint, this.center);
			v0 = line.GetPoint(angle1);
			v1 = line.GetPoint(angle2);
		}

		#endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExportTo( DrawState.DrawLists p )
		{
			// Arcs are exported to the wire list only.
			p.WireObjects.Add ( this ) ;
		}

		#endregion
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		override public void Serialize (System.IO.BinaryWriter writer)
		{
			// Layout: a type tag string from the string table, an int version of 1, then the base
			// class data.
			writer.Write (Resources.StringTable.GetString2(19472));
			int version = 1;
			writer.Write (version) ;
			base.Serialize (writer);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Deserialize (System.IO.BinaryReader reader)
		{
			// Reads the version first, so the type tag written by Serialize must already have been
			// consumed by the caller. Version 1 loads the base data and rebuilds; any other
			// version throws.
			int version = reader.ReadInt32 ();
			switch (version)
			{
				case 1:
				{
					base.Deserialize (reader);
					this.RefreshAfterLoad (reader);
				}
					break;
				default:
				{
					throw new Exception (Resources.StringTable.GetString2(16));
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RefreshAfterLoad (System.IO.BinaryReader reader)
		{
			// Nothing further is read; the circle is solved from the loaded vertices and the
			// vertices are then snapped to the new anchors.
			this.RebuildGeometry ();
			this.OnEnterEdit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void GetStartEndAngles (sdMatrix OcsMat, out double start, out double end)
		{
			// Repeats RebuildGeometry's circle and direction logic in the frame given by OcsMat
			// without touching any field. The angles are ordered so the sweep runs with increasing
			// angle from start to end, which swaps them for a clockwise sweep: P1 at 0, P2 at 270,
			// P3 at 180 give start 180 and end 0.
			Point3D middle = new Point3D (0,0,0);
			sdMatrix matrix = new sdMatrix ();
			matrix = OcsMat.Inverse () ;
			Point3DList points = new Point3DList ();
			points.Add (new Point3D (this.VertexList[0]));
			points.Add (new Point3D (this.VertexList[1]));
			points.Add (new Point3D (this.VertexList[2]));
			matrix.TransFormPts (points, points.Count  );
			decimal x1 = ( decimal )points [0].X  ;
			decimal x2 = ( decimal )points [1].X ;
			decimal x3 = ( decimal )points [2].X ;
			decimal y1 = (decimal)points [0].Y ;
			decimal y2 = (decimal)points [1].Y ;
			decimal y3 = (decimal)points [2].Y ;
			decimal a1 = 0;
			decimal a2 = 0;
			bool collinear = false;
			if (Math.Abs((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)) <= 0)
			{
				middle.Y = 0 ;
				collinear = true;
			}
			else
			{
				a1 = ((x1 * x1 - x2 * x2 + (y1 * y1 - y2 * y2)) * (x3 - x2) - (x3 * x3 - x2 * x2 + (y3 * y3 - y2 * y2)) * (x1 - x2)) / ( 2 *((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)));
			}

			if (Math.Abs(x1 - x2) <= 0)
			{
				middle.X = 0 ;
				if (!collinear)
					a2 = (x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2  - new decimal (2) *a1 * ( y3 - y2 ))
						/ ( new decimal (2) *( x3 - x2 ));
			}
			else
			{
				// An exception in this division is swallowed, leaving a2 at 0.
				try 
				{
					a2 = (x1 * x1 - x2 * x2 + y1 * y1 - y2 * y2  - new decimal (2) *a1 * ( y1 - y2 ))
						/ ( new decimal (2) *( x1 - x2 ));
				}
				catch (System.Exception)
				{
				}
			}

			if(collinear)
			{
				middle = points[0].midPoint(points[1]);
			}
			else
			{
				middle.x = ( double ) a2  ;
				middle.y = ( double ) a1  ;
			}
			middle.Z = 0 ;
			Point3D CornerVec = new Point3D (0,0,0);

			CornerVec.X = points[0].X - middle.X;
			CornerVec.Y = points[0].Y - middle.Y;
			CornerVec.Z = 0 ;
			double angleP1 = sdMath.FindAngle (CornerVec);

			CornerVec.X = points[1].X - middle.X ;
			CornerVec.Y = points[1].Y - middle.Y ;
			CornerVec.Z = 0 ;
			double angleP2 = sdMath.FindAngle (CornerVec);

			CornerVec.X = points[2].X - middle.X;
			CornerVec.Y = points[2].Y - middle.Y ;
			CornerVec.Z = 0 ;
			double angle = sdMath.FindAngle (CornerVec);
			double minAngle = angleP1 ;
			double maxAngle = angle ;
			if ( angle < angleP1 )
			{
				maxAngle += 360 ;
			}
			if ( angle < angleP1 && angleP2 < angle)
			{
				angleP2 += 360 ;
			}
			if ( angleP2>minAngle && angleP2 < maxAngle )
			{
				start = angleP1;
				end = angle;
			}
			else
			{
				start = angle;
				end = angleP1;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		internal override void WriteDxfBody ( System.IO.StreamWriter sw , Export.DxfWriter dw)
		{
			// Writes a DXF arc record: group 0 type name, the base fields, then center (10/20/30),
			// radius (40), extrusion direction (210/220/230) and start and end angles (50/51).
			// Subclass markers (100) are written only when the writer's version supports them.
			Point3D po = this.AxisZ ;
			po.Normalize () ;
			dw.WriteStringValue (0 , Resources.StringTable.GetString2(12430));
			base.WriteDxfBody (sw , dw );
			if (dw.IsSupportedVersion ())
				dw.WriteStringValue (100 , Resources.StringTable.GetString2(20834));
			
            sdMatrix matOCS = new sdMatrix();
            // The OCS matrix is rebuilt from the normalized AxisZ, so the center is written in
            // that frame, as DXF expects for arcs, and the angles are measured there. If
            // GetStartEndAngles throws, both angles stay 0.
            norvoTia.sdGeometry.sdMath.GetOcsMatrix(po, matOCS);
            double start = 0, end = 0;
            try
            {
                GetStartEndAngles(matOCS, out start, out end);
            }

            catch
            {
            }
            sdMatrix mat = matOCS.Inverse () ;
			Point3D center = this.Center;
			mat.TransFormPts (ref center);
			dw.WriteDoubleValue (10 , center.x );
			dw.WriteDoubleValue (20 , center.y );
			dw.WriteDoubleValue (30 , center.z );
			dw.WriteDoubleValue (40 , this.mRadius );
			dw.WriteDoubleValue (210 , po.x);
			dw.WriteDoubleValue (220 , po.y );
			dw.WriteDoubleValue (230 , po.z );
			if (dw.IsSupportedVersion ())
				dw.WriteStringValue (100 , Resources.StringTable.GetString2(20858));
			dw.WriteDoubleValue (50 , start );
			dw.WriteDoubleValue (51 , end );
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            // Selection only counts: it adds one to the static Counter.
            ArcEntity.Counter ++;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawColored (bool color)
		{
			// Frozen arcs are skipped. Radii below the renderer's TooSmallLimit are drawn as a
			// single point at the center with DispStatus point; otherwise DispStatus is pass and
			// the arc is drawn solid or from the pattern cache.
			if( this.Frozen )
				return ;
			External.Rendering.IRenderer g = document.ActiveRenderer;
			if (color)
			{
				this.SetDrawColors (g);
			}
			if(this.Radius < g.TooSmallLimit)
			{
                this.InteractionAttributes.DispStatus = DisplayStatus.point;
				g.DrawSinglePoint (this.Center);
				return;
			}
			this.InteractionAttributes.DispStatus = DisplayStatus.pass;
			if (LineTypePtr.linePattern == null)
			{
				g.DrawLine (this.curvePoints, this.curvePoints.Length , false );
				return;
			}
			this.DrawLineCache ( g );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderOverlay (External.Rendering.IRenderer render)
		{
			// Draws in the XOR color taken from LineColor; no frozen, visibility or size checks
			// are made on this path.
			render.SetXorColor (this.LineColor._colorOgl);
			if (LineTypePtr.linePattern == null)
			{
				render.DrawLine (this.curvePoints,this.curvePoints.Length, false );
				return;
			}
			this.DrawLineCache ( render);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnMoveEnd()
        {
            // The sphere is 1.2 times the radius around the center, the same margin
            // IsSphereInFrustum uses.
            document.ActiveRenderer.DrawSphere(this.mRadius * 1.2, this.center, true);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(External.Rendering.IRenderer render)
        {
            if (this.Frozen)
                return;
            // Needs the three defining vertices; pattern and size are ignored, and the samples are
            // drawn as a plain line.
            if (this.VertexList.Count < 3)
                return;
            render.DrawLine(this.curvePoints, this.curvePoints.Length, false);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override 	void DrawHighlight(External.Rendering.IRenderer render)
		{
			// Highlighting goes through the same checks and drawing as DrawCurve.
			DrawCurve(render);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderGeometry( External.Rendering.IRenderer render )
		{
			if (this.Frozen)
				return;
			// Culling uses the exact radius through IsVisibleIn; the XOR background color is set
			// before the size test, so it applies also when only the center point is drawn.
			if (!this.IsVisibleIn (render))
				return ;
            render.SetXORBackgroundColor(this.LineColor._colorOgl);
			if(this.Radius < render.TooSmallLimit)
			{
				
				render.DrawSinglePoint (this.Center);
				return;
			}
			if (LineTypePtr.linePattern == null)
			{
				render.DrawLine (this.curvePoints, this.curvePoints.Length, false );
				return;
			}
			this.DrawLineCache(render) ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderShaded(External.Rendering.IRenderer render)
		{
			if (this.Frozen)
				return;
			if (!this.IsVisibleIn (render)) 
			{
				// DispStatus records the outcome: fail when culled, point when too small (nothing
				// is drawn), pass when the curve is drawn. Colors are set only on the pass path,
				// and ApplyLineWidth runs after drawing.
				this.InteractionAttributes.DispStatus = DisplayStatus.fail;
				return ;
			}
			if(this.Radius < render.TooSmallLimit)
			{
                this.InteractionAttributes.DispStatus = DisplayStatus.point;
				return;
			}
			this.SetDrawColors (render);
			this.InteractionAttributes.DispStatus = DisplayStatus.pass;
			if (LineTypePtr.linePattern == null)
			{
				render.DrawLine (this.curvePoints, this.curvePoints.Length , false );
			}
			else
			{
				this.DrawLineCache(render) ;
			}
			this.ApplyLineWidth () ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWireframe()
		{
			// Uses the document's active renderer with the shared DrawCurve checks.
			External.Rendering.IRenderer g = document.ActiveRenderer;
			DrawCurve (g);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void Draw (External.Rendering.IRenderer render)
		{
			DrawCurve (render);
		}		

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendPoints (Point3DList points)
		{
			// Appends every sample from start to end in order.
			for ( int i=0 ; i < curvePoints.Length ; i++)
			{
				points.Add ( this.curvePoints[i] ) ;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ComputeCircumcircleRadius(Point3D p0, Point3D p1, Point3D p2, out Point3D ctr, out double radius)
		{
			// Static circle solve on raw X and Y with no OCS transform; the inputs' Z is ignored
			// and ctr.Z ends at 0. Collinear points fall back to the P1–P2 diameter circle, and an
			// exception in the a2 division leaves a2 at 0.
			ctr = new Point3D(0, 0, 0);
			Point3DList pts = new Point3DList();
			pts.Add(p0);
			pts.Add(p1);
			pts.Add(p2);
			decimal x1 = (decimal)pts[0].X;
			decimal x2 = (decimal)pts[1].X;
			decimal x3 = (decimal)pts[2].X;
			decimal y1 = (decimal)pts[0].Y;
			decimal y2 = (decimal)pts[1].Y;
			decimal y3 = (decimal)pts[2].Y;
			decimal a1 = 0;
			decimal a2 = 0;
			bool collinear = false;
			if (Math.Abs((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)) <= 0)
			{
				ctr.Y = 0;
				collinear = true;
			}
			else
			{
				a1 = ((x1 * x1 - x2 * x2 + (y1 * y1 - y2 * y2)) * (x3 - x2) - (x3 * x3 - x2 * x2 + (y3 * y3 - y2 * y2)) * (x1 - x2)) / (2 * ((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)));
			}

			if (Math.Abs(x1 - x2) <= 0)
			{
				ctr.X = 0;
				if (!collinear)
					a2 = (x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2 - 2 * a1 * (y3 - y2)) / (2 * (x3 - x2));
			}
			else
			{
				try
				{
					a2 = (x1 * x1 - x2 * x2 + y1 * y1 - y2 * y2 - 2 * a1 * (y1 - y2)) / (2 * (x1 - x2));
				}
				catch (Exception)
				{
				}
			}

			if (collinear)
			{
				ctr = pts[0].midPoint(pts[1]);
				radius = ctr.Distance(pts[1]);
			}
			else
			{
				radius = Math.Pow((double)((x1 - a2) * (x1 - a2) + (y1 - a1) * (y1 - a1)), 0.5);
				ctr.x = (double)a2;
				ctr.y = (double)a1;
			}
			ctr.Z = 0;
		}

        #region for 2D Construtor. Get The Circle Center and Radius From A Circumcircle.

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateCircumCir(Point3D p0, Point3D p1, Point3D p2, out Point3D ctr, out double radius)
        {
            // Same solve as ComputeCircumcircleRadius, except that in the collinear case the
            // midpoint is returned with its own Z rather than a zeroed Z.
            Point3DList m_vList = new Point3DList();
            m_vList.Add(p0);
            m_vList.Add(p1);
            m_vList.Add(p2);
            decimal x1 = (decimal)m_vList[0].X;
            decimal x2 = (decimal)m_vList[1].X;
            decimal x3 = (decimal)m_vList[2].X;
            decimal y1 = (decimal)m_vList[0].Y;
            decimal y2 = (decimal)m_vList[1].Y;
            decimal y3 = (decimal)m_vList[2].Y;
            decimal a1 = 0;
            decimal a2 = 0;
            ctr = new Point3D(0, 0, 0);
            bool collinear = false;
            if (Math.Abs((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)) <= 0)
            {
                ctr.y = 0;
                collinear = true;
            }
            else
            {
                a1 = ((x1 * x1 - x2 * x2 + (y1 * y1 - y2 * y2)) * (x3 - x2) - (x3 * x3 - x2 * x2 + (y3 * y3 - y2 * y2)) * (x1 - x2)) / (2 * ((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)));
            }

            if (Math.Abs(x1 - x2) <= 0)
            {
                ctr.x = 0;
                if (!collinear)
                    a2 = (x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2 - 2 * a1 * (y3 - y2)) / (2 * (x3 - x2));
            }
            else
            {
                try
                {
                    a2 = (x1 * x1 - x2 * x2 + y1 * y1 - y2 * y2 - 2 * a1 * (y1 - y2)) / (2 * (x1 - x2));
                }
                catch(Exception)
                {
                }
            }
            if (collinear)
            {
                ctr = m_vList[0].midPoint(m_vList[1]);
                radius = ctr.Distance(m_vList[1]);
                return;
            }

            radius = Math.Pow((double)((x1 - a2) * (x1 - a2) + (y1 - a1) * (y1 - a1)), 0.5);
            ctr.x = (double)a2;
            ctr.y = (double)a1;
        }

        #endregion

        #region Get Center and Radius From 3 Points
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildGeometry()
        {
            // Any exception is swallowed and leaves whatever fields were already updated; center
            // and mRadius are assigned partway through, before the samples and anchors.
            try
            {
                sdMatrix mat = this.GetOCSMatrix();
                sdMatrix inverse = new sdMatrix();
                inverse = mat.Inverse();
                Point3DList m_vList = new Point3DList();
                m_vList.Add(new Point3D(this.VertexList[0]));
                m_vList.Add(new Point3D(this.VertexList[1]));
                m_vList.Add(new Point3D(this.VertexList[2]));
                // The copies, not VertexList itself, go into OCS, so the stored vertices stay in
                // world space.
                inverse.TransFormPts(m_vList, m_vList.Count);
                decimal x1 = (decimal)m_vList[0].X;
                decimal x2 = (decimal)m_vList[1].X;
                decimal x3 = (decimal)m_vList[2].X;
                decimal y1 = (decimal)m_vList[0].Y;
                decimal y2 = (decimal)m_vList[1].Y;
                decimal y3 = (decimal)m_vList[2].Y;
                decimal a1 = 0;
                decimal a2 = 0;
                bool collinear = false;
                // From here until the matrix transform below, this.center holds the circle center
                // in OCS coordinates, with Z forced to 0.
                if (Math.Abs((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)) <= 0)
                {
                    this.center.y = 0;
                    collinear = true;
                }
                else
                {
                    a1 = ((x1 * x1 - x2 * x2 + (y1 * y1 - y2 * y2)) * (x3 - x2) - (x3 * x3 - x2 * x2 + (y3 * y3 - y2 * y2)) * (x1 - x2)) / (2 * ((y1 - y2) * (x3 - x2) - (y3 - y2) * (x1 - x2)));
                }

                if (Math.Abs(x1 - x2) <= 0)
                {
                    this.center.x = 0;
                    // Example: P1(0,0), P2(0,2), P3(1,1) give D = -2 and a1 = 1, then a2 = (1 - 0
                    // + 1 - 4 - 2·1·(1 - 2))/(2·1) = 0, so the center is (0,1) with radius 1.
                    if (!collinear)
                        a2 = (x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2 - new decimal(2) * a1 * (y3 - y2)) / (new decimal(2) * (x3 - x2));
                }
                else
                {
                    try
                    {
                        a2 = (x1 * x1 - x2 * x2 + y1 * y1 - y2 * y2 - new decimal(2) * a1 * (y1 - y2)) / (new decimal(2) * (x1 - x2));
                    }
                    catch (System.Exception)
                    {
                    }
                }

                double r = 0;
                if (collinear)
                {
                    this.center = m_vList[0].midPoint(m_vList[1]);
                    r = this.center.Distance(m_vList[1]);
                }
                else
                {
                    r = Math.Pow((double)((x1 - a2) * (x1 - a2) + (y1 - a1) * (y1 - a1)), 0.5);
                    this.center.x = (double)a2;
                    this.center.y = (double)a1;
                }
                this.mRadius = r;

                this.center.Z = 0;
                Point3D CornerVec = new Point3D(0, 0, 0);

                CornerVec.X = m_vList[0].X - this.center.X;
                CornerVec.Y = m_vList[0].Y - this.center.Y;
                CornerVec.Z = 0;
                double angleP1 = sdMath.FindAngle(CornerVec);
                CornerVec.X = m_vList[1].X - this.center.X;
                CornerVec.Y = m_vList[1].Y - this.center.Y;
                CornerVec.Z = 0;
                double angleP2 = sdMath.FindAngle(CornerVec);
                CornerVec.X = m_vList[2].X - this.center.X;
                CornerVec.Y = m_vList[2].Y - this.center.Y;
                CornerVec.Z = 0;
                double angle = sdMath.FindAngle(CornerVec);
                double minAngle = angleP1;
                double maxAngle = angle;
                if (angle < angleP1)
                {
                    maxAngle += 360;
                }
                if (angle < angleP1 && angleP2 < angle)
                {
                    angleP2 += 360;
                }
                // midAngle is halfway across the counterclockwise span; for a clockwise sweep it
                // turns 180 so the middle anchor lands on the drawn arc. Example: P1 at 0, P3 at
                // 180, P2 at 270: midAngle 90 becomes 270.
                double midAngle = (minAngle + maxAngle) / 2;
                double w = 0;
                if (angleP2 > minAngle && angleP2 < maxAngle)
                {
                    w = (maxAngle - minAngle) / (ArcEntity.SegmentCount - 1);
                    // A clockwise sweep swaps the stored angles, e.g. 180 and 0 in the example
                    // above, so the sweep from mStartAngle to mEndAngle always runs with
                    // increasing angle.
                    this.mStartAngle = angleP1;
                    this.mEndAngle = angle;
                }
                else
                {
                    w = (-(360 - (maxAngle - minAngle))) / (ArcEntity.SegmentCount - 1);
                    midAngle += 180;
                    this.mStartAngle = angle;
                    this.mEndAngle = angleP1;
                }
                // Sampling starts at P1 in both cases; the sign of w sets the direction.
                double circumRaidan = minAngle;
                curvePoints = new Point3D[ArcEntity.SegmentCount];
                for (int i = 0; i < ArcEntity.SegmentCount; i++)
                {
                    curvePoints[i] = new Point3D(this.mRadius * Math.Cos(sdMath.Toradian(circumRaidan)),
                        this.mRadius * Math.Sin(sdMath.Toradian(circumRaidan)),
                        0);
                    circumRaidan += w;
                }

                mat.TransFormPts(curvePoints, curvePoints.Length);
                // The center goes through the same matrix as the samples; the GetOcsOffset
                // correction is then subtracted before it is added to each sample and anchor.
                mat.TransFormPts(ref this.center);
                Point3D offset = this.GetOcsOffset(this.center);
                this.center.X -= offset.X;
                this.center.Y -= offset.Y;
                this.center.Z -= offset.Z;
                for (int i = 0; i < curvePoints.Length; i++)
                {
                    curvePoints[i] += this.center;
                }

                // Anchors sit at P1's angle, midAngle and P3's angle, so OnEnterEdit moves the
                // middle vertex to mid-sweep while the endpoints stay where they were picked.
                this.mCopyPoint[0] = new Point3D(this.mRadius * Math.Cos(sdMath.Toradian(angleP1)),
                    this.mRadius * Math.Sin(sdMath.Toradian(angleP1)),
                    0);
                this.mCopyPoint[1] = new Point3D(this.mRadius * Math.Cos(sdMath.Toradian(midAngle)),
                    this.mRadius * Math.Sin(sdMath.Toradian(midAngle)),
                    0);
                this.mCopyPoint[2] = new Point3D(this.mRadius * Math.Cos(sdMath.Toradian(angle)),
                    this.mRadius * Math.Sin(sdMath.Toradian(angle)),
                    0);
                mat.TransFormPts(this.mCopyPoint);
                for (int i = 0; i < 3; i++)
                {
                    this.mCopyPoint[i] += this.center;
                }

                this.mCopyPoint1 = new Point3D(this.mRadius * Math.Cos(sdMath.Toradian(midAngle)),
                    this.mRadius * Math.Sin(sdMath.Toradian(midAngle)),
                    0);
                mat.TransFormPts(ref this.mCopyPoint1);
                this.mCopyPoint1 += this.center;
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExpandBounds(ref Point3D max, ref Point3D min, External.Rendering.IRenderer render)
		{
			// Grows max and min by the samples' window coordinates. A sample that raises max on an
			// axis is not tested against min on that axis, so the box is exact only when max and
			// min start from a common real point.
			for (int i = 0; i < this.curvePoints.Length; i++)
			{
				Point3D temp = render.GetWindowPointEx(this.curvePoints[i]);
			    if (max.x < temp.x)
			    {
			        max.x = temp.x;
			    }
			    else if (min.x > temp.x)
			    {
			        min.x = temp.x;
			    }
			    if (max.y < temp.y)
			    {
			        max.y = temp.y;
			    }
			    else if (min.y > temp.y)
			    {
			        min.y = temp.y;
			    }
			    if (max.z < temp.z)
			    {
			        max.z = temp.z;
			    }
			    else if (min.z > temp.z)
			    {
			        min.z = temp.z;
			    }
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight, OffsetTools.BoundsProbe mostTop, OffsetTools.BoundsProbe mostBottom, External.Rendering.sdFrustum frus)
		{
		    double x = 0;
			double y = 0;
            int length;
            Point3D[] pts = this.curvePoints;
            length = pts.Length;
			for (int i = 0; i < length; i++)
			{
                Point3D p = pts[i];
                // GetFrustumZoomValue gives each sample's x and y for the frustum; the probes keep
                // the samples with least and greatest x (left, right) and least and greatest y
                // (top, bottom), each compared with the distance already stored in the probe.
                frus.GetFrustumZoomValue(ref p, ref x, ref y);
                if (x < mostLeft.Distance)
                {
                    mostLeft.Position = p;
                    mostLeft.Distance = x;
                }
                if (x > mostRight.Distance)
                {
                    mostRight.Position = p;
                    mostRight.Distance = x;
                }
                if (y < mostTop.Distance)
                {
                    mostTop.Position = p;
                    mostTop.Distance = y;
                }
                if (y > mostBottom.Distance)
                {
                    mostBottom.Position = p;
                    mostBottom.Distance = y;
                }
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D mak, ref Point3D min)
        {
            // Frozen arcs add nothing to the bounds.
            if (this.Frozen)
                return;
            base.ExpandBounds(ref mak, ref min);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            base.UpdateBounds();
            // The bounding sphere covers the full circle, not only the swept part.
            this.middlePoint = this.Center;
            this.BoundingSphereRadius = this.mRadius;
        }


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsSphereInFrustum (norvoTia.Frustum.sdFrustumClass frus)
		{
			// The test radius is 1.2 times the arc's radius, a margin over the exact sphere that
			// IsVisibleIn uses.
			if (!frus.SphereInFrustum (this.center.X, this.center.Y, this.center.Z, this.mRadius * 1.2 ))
			{
				return false;
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendVertices(Point3DList pList)
		{
            for (int i = 0; i < this.VertexList.Count; i++)
			{
                // Index 1, the middle vertex, is skipped, so only the two endpoints are reported.
                if (i != 1)
				    pList.Add(this.VertexList[i]);
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendCenterPoints(Point3DList pList)
		{
			pList.Add(this.center);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendMidPoints(Point3DList pList)
		{
			// The midpoint reported is the anchor halfway along the sweep.
			pList.Add(this.mCopyPoint1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsVisibleIn (External.Rendering.IRenderer render)
		{
			if ( !render.Frustum.SphereInFrustum ((float)this.Center.X, (float)this.Center.Y, (float)this.Center.Z, (float)this.mRadius ))
			{
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void NotifyChanged()
		{

			// A solid line needs no cache, so it is cleared. For a pattern, the samples are split
			// into dash segments in lineStartPoints and lineEndPoints, scaled by LineTypeScale
			// times the document's gLineTypeScale.
			if (LineTypePtr.linePattern == null)
			{
				base.ClearLineCache();
				return;
			}
			Point3DList verts = new Point3DList();
			CopyVerticesTo(verts);
            sdMath.SplitPatternLines(ref lineStartPoints, ref lineEndPoints, verts, LineTypePtr.linePattern, LineTypeScale * document.gLineTypeScale);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CountVertexLines(ref int vertNum)
		{
			// Two vertices are counted per sample point, so 60 for 30 samples.
			vertNum += this.curvePoints.Length *2;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void BuildWireLines (float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
		{
			// Center and vertices pass through mat; the sphere radius is the distance from the
			// moved center to the moved middle vertex, which equals the radius when mat preserves
			// distances. TextLen is left unchanged.
			Point3DList points = new Point3DList (this.VertexList);
			Point3D cen = this.center;
			mat.TransFormPts (points , points.Count);
			mat.TransFormPts ( ref cen);
			middle = cen;
			boundSphere = middle.Distance (points[1]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override int GetVertexCount()
		{
			// Returns the segment count, one less than the samples: 29 for 30.
			int segmentCount = this.curvePoints.Length-1 ;
			return segmentCount;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CopyVerticesTo (Point3DList pL)
		{
			for (int i = 0; i < this.curvePoints.Length; i++)
			{
				pL.Add (this.curvePoints[i]);
			}
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawCurve(External.Rendering.IRenderer render)
        {
            // Shared by Draw, DrawWireframe and DrawHighlight: skips frozen or culled arcs, draws
            // a point for tiny radii, then a solid line or the pattern cache.
            if (this.Frozen)
                return;
            if (!this.IsVisibleIn(render))
                return;
            if(this.Radius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.Center);
                return;
            }
            if (LineTypePtr.linePattern == null)
            {
                render.DrawLine(this.curvePoints, this.curvePoints.Length, false);
                return;
            }
            this.DrawLineCache(render);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose (bool disposing)
		{
			// Drawing reads curvePoints, so the arc must not be drawn after disposal.
			base.Dispose ( disposing);
			this.curvePoints = null;
			this.mCopyPoint= null ;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D[] GetPoint3DList()
        {
            // Returns the live array, so changes made through it affect drawing until the next
            // rebuild replaces it.
            return this.curvePoints;
        }
		
		static ArcEntity()
		{
			// License validation runs before anything else in the type is used; if
			// LicenseManager.Validate throws, the type cannot initialize. SegmentCount is set here
			// so the constructor can size curvePoints.
			LicenseManager.Validate (typeof (ArcEntity));
			SegmentCount = 30;
		}
	}
}
