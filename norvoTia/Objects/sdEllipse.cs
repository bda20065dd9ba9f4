/*
 * Models a planar ellipse or elliptical arc as a drawing entity, held as five grips in VertexList
 * (center, then points at 0°, 90°, 180° and 270°), two radii, start and end angles in degrees, and
 * a cached array of sample points. Radius, angle, grip and transform edits all lead to
 * UpdateEllipsePoints, which rebuilds the samples and the four axis handles from the radii,
 * angles, OCS matrix and center. Regen then copies the handles into the grips, recomputes bounds
 * and rebuilds the dash cache. Drawing, snapping, culling, bounds, hatching and comparison read
 * the first pointCount samples.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using norvoTia.Comparer;
using norvoTia.External.External;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.sdGeometry;

namespace norvoTia.Objects
{
	/// <summary>
	/// This class represents an ellipse
	///
	/// </summary>
	[Serializable()]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class sdEllipse : sdBase, IUnlitGeometry, IUnLitSingleRender, IOffset, IPlanarEntity
	{
		/// <summary>
		/// Center is grip 0. The setter computes the offset from the current center and passes it
		/// to OffsetVertex(0, ...). That shifts the OCS points and all five grips by the same
		/// vector and rebuilds the samples with unchanged radii.
		/// </summary>
		public Point3D Center
		{
			get
			{
				return new Point3D(VertexList[0]);
			}
			set
			{
				Point3D t = value - VertexList[0];
				OffsetVertex(0, t);
			}
		}

		/// <summary>
		/// Gives the same point as Center, grip 0, rather than an average of the samples, so an arc
		/// also reports its ellipse center.
		/// </summary>
		public Point3D Centroid
		{
			get
			{
				return new Point3D(VertexList[0]);
			}
		}

		/// <summary>
		/// start angle of ellipse
		/// </summary>
		internal double startAngleRaw;

		/// <summary>
		/// end angle of ellipse
		/// </summary>
		internal double endAngleRaw;
		/// <summary>
		/// Half-length along the OCS x direction. Samples use majorRadius * cos in x and
		/// minorRadius * sin in y. Nothing here keeps it larger than minorRadius.
		/// </summary>
		private double majorRadius;
		private double minorRadius;
		private Point3D auxPoint;
		/// <summary>
		/// Number of samples that every drawing, bounds, snapping and comparison loop reads from
		/// ellipsePoints. It is set to 30 in both constructors.
		/// </summary>
		private int pointCount;

		/// <summary>
		/// points for ellipse
		/// </summary>
		private Point3D[] ellipsePoints;

		/// <summary>
		/// basic point
		/// </summary>
		private Point3D basePoint;

		/// <summary>
		/// x-axis of ellipse
		/// </summary>
		private Point3D xAxis;

		/// <summary>
		/// dimension vector for x-axis, y-axis
		/// </summary>
		private Point3D[] axisVectors;

		/// <summary>
		/// handles for ellipse
		/// 0 == 0 or -180 angle
		/// 1 == 90 angle
		/// 2 == 180 or -180 angle
		/// 3 == 270 or -90 angle
		/// </summary>
		private Point3D[] handles;
		/// <summary>
		/// When true, the drawing paths also fill the sample polygon, and ReadHatch returns a
		/// hatch. Setting it triggers no rebuild.
		/// </summary>
		private bool fillMode;

		public double Rotation
		{
			get
			{
				// Uses ocsPoints[2] - ocsPoints[3] as the plane normal and builds the inverse of
				// its OCS matrix. It maps ocsPoints[0] and ocsPoints[3] into that frame and
				// returns the FindAngle of the vector from the second to the first, which gives
				// the in-plane direction as an angle.
				Point3D vec = ocsPoints[2] - ocsPoints[3];
				vec.Normalize();

				sdMatrix mat = new sdMatrix();
				sdMath.GetOcsMatrix(vec, mat);
				sdMatrix mat2 = mat.Inverse();

				Point3D[] pts = new Point3D[2];
				pts[0] = ocsPoints[0];
				pts[1] = ocsPoints[3];
				mat2.TransFormPts(pts);
				Point3D rotVec = pts[0] - pts[1];
				double rotAngle = sdMath.FindAngle(rotVec);

				return rotAngle;
			}
			set
			{
				SetRotation(value);
			}
		}

		public double StartAngle
		{
			// Angles are in degrees: UpdateEllipsePoints passes them through Toradian. Negative
			// values are stored as given and only folded into 0–360 while sampling, so a start of
			// -90 reads back as -90.
			get
			{
				return startAngleRaw;
			}
			set
			{
				// The setter rebuilds the samples directly, and then Regen rebuilds them again
				// along with the grips, bounds and dash cache, so the new angle is visible
				// everywhere.
				startAngleRaw = value;
				UpdateEllipsePoints(majorRadius, minorRadius);
				Regen();
			}
		}

		public double EndAngle
		{
			get
			{
				return endAngleRaw;
			}
			set
			{
				endAngleRaw = value;
				UpdateEllipsePoints(majorRadius, minorRadius);
				Regen();
			}
		}

		public double MajorR
		{
			get
			{
				return majorRadius;
			}
			set
			{
				// A zero or negative radius is ignored without an error, and nothing is
				// regenerated, so the previous radius stays in effect.
				if (value <= 0)
				{
					return;
				}

				majorRadius = value;
				UpdateEllipsePoints(majorRadius, minorRadius);
				Regen();
			}
		}

		public double MinorR
		{
			get
			{
				return minorRadius;
			}
			set
			{
				// Uses the same rule as MajorR: values of zero or less are dropped silently.
				if (value <= 0)
				{
					return;
				}

				minorRadius = value;
				UpdateEllipsePoints(majorRadius, minorRadius);
				Regen();
			}
		}

		/// <summary>
		/// Gets/Sets fillmode
		/// </summary>
		[Browsable(false)]
		public bool FillMode
		{
			get
			{
				return fillMode;
			}
			set
			{
				fillMode = value;
			}
		}

		static sdEllipse()
		{
			// Runs once before the type is first used. LicenseManager.Validate throws a
			// LicenseException when the provider grants no license, so in that case no sdEllipse
			// can be created or used.
			LicenseManager.Validate(typeof(sdEllipse));
		}

		/// <summary>
		/// constructor
		/// </summary>
		public sdEllipse()
		{
			// Builds a full 0–360 ellipse with 30 samples in a 50-slot array. It also creates five
			// zero grips and four zero handles, so indexing works before the first
			// UpdateEllipsePoints.
			pointCount = 30;
			ellipsePoints = new Point3D[50];
			basePoint = new Point3D(0, 0, 0);
			xAxis = new Point3D(0, 0, 0);
			axisVectors = new Point3D[3];
			handles = new Point3D[4];

			int i;

			// Only the first pointCount + 10 slots are filled. The rest of the 50-entry array
			// stays unset; the compare loop in IsCompatibleWith walks only the pointCount samples.
			for (i = 0; i < pointCount + 10; i++)
			{
				ellipsePoints[i] = new Point3D(0, 0, 0);
			}

			sdMatrix mat = new sdMatrix();
			mat.SetIdentity();

			for (i = 0; i < 4; i++)
			{
				handles[i] = new Point3D(0, 0, 0);
			}

			// Grip layout used throughout: 0 center, 1 at 0°, 2 at 90°, 3 at 180°, 4 at 270°.
			// Grips 1–4 receive handles 0–3 in OnEnterEdit.
			VertexList = new Point3DList(5);

			for (i = 0; i < 5; i++)
			{
				VertexList.Add(new Point3D(0, 0, 0));
			}

			startAngleRaw = 0;
			endAngleRaw = 360;
		}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="k"></param>
		internal sdEllipse(int k)
		{
			// Matches the default constructor except that VertexList is created empty with
			// capacity 5. Any code that indexes grips 0–4 needs them added first.
			pointCount = 30;

			ellipsePoints = new Point3D[50];

			basePoint = new Point3D(0, 0, 0);
			xAxis = new Point3D(0, 0, 0);

			axisVectors = new Point3D[3];
			handles = new Point3D[4];

			int i;

			for (i = 0; i < pointCount + 10; i++)
			{
				ellipsePoints[i] = new Point3D(0, 0, 0);
			}

			sdMatrix mat = new sdMatrix();
			mat.SetIdentity();

			for (i = 0; i < 4; i++)
			{
				handles[i] = new Point3D(0, 0, 0);
			}

			VertexList = new Point3DList(5);
			startAngleRaw = 0;
			endAngleRaw = 360;
		}

		internal override FrustumCulling.FrustumCullShape CreateCullInfo()
		{
			// Builds one culling segment from each sample to the next. The modulo joins the last
			// sample back to the first, so 30 samples give 30 segments, and for an arc the closing
			// segment spans the open gap.
			var outline = new FrustumCulling.FrustumCullShape();
			var points  = new Point3DList();
			GetAllPoint(points);

			for (int i = 0; i < points.Count; i++)
				outline.Lines.Add( new CullingLines.LineItem(points[i], points[(i+1)%points.Count]));

			return outline;
		}

		/// <summary>
		/// offsets entity
		/// </summary>
		/// <param name="dist"></param>
		/// <param name="pos"></param>
		/// <param name="objList"></param>
		/// <returns></returns>
		public bool Offset(double dist, Point3D pos, List<sdBase> objList)
		{
			// Turns the pick position into window coordinates and back into a world point on the
			// ellipse plane. If that mapping fails, no offset is made and false is returned.
			Point3D p3 = this.document.GetWindowPoint(pos);
			bool bResult = true;
			Point3D inxMapPt = ScreenToWorld(new Point2D(p3.X, p3.Y), ref bResult);

			if (!bResult)
			{
				return false;
			}

			// Both the pick and the center are mapped into the ellipse's own frame with the
			// inverse OCS matrix, so the angle and distances are measured in the ellipse plane.
			sdMatrix omat = GetOCSMatrix();
			sdMatrix iomat = omat.Inverse();
			iomat.TransFormPts(ref inxMapPt);

			Point3D center = VertexList[0];
			iomat.TransFormPts(ref center);

			Point3D temp = inxMapPt - center;
			double angle = sdMath.FindAngle(temp);

			// vAngle is the ellipse point whose parameter equals the pick's polar angle, treated
			// as degrees. If the pick lies closer to the center than that point, the pick counts
			// as inside. Example: major 10, minor 5, pick at angle 0 and distance 7 gives vAngle
			// (10,0), and 7 < 10 means inside.
			Point3D vAngle = new Point3D(majorRadius * Math.Cos(sdMath.Toradian(angle)), minorRadius * Math.Sin(sdMath.Toradian(angle)), 0);

			double dDis1 = inxMapPt.Distance(center);
			double dDis2 = sdMath.Magnitude(vAngle);

			if (dDis1 < dDis2)
			{
				// Shrinking is refused when dist exceeds either radius. A dist equal to a radius
				// passes and leaves that radius at zero. Example: major 10, minor 5, dist 2 gives
				// a copy with radii 8 and 3.
				if (dist > majorRadius || dist > minorRadius)
				{
					return false;
				}

				sdEllipse pEllipse = this.Clone() as sdEllipse;

				// The fields are changed directly, bypassing the positive-value checks in MajorR
				// and MinorR. Regen then rebuilds the copy's samples, grips and bounds from the
				// new radii.
				pEllipse.majorRadius -= dist;
				pEllipse.minorRadius -= dist;

				pEllipse.Regen();

				//Insert object
				objList.Add(pEllipse);
			} else
			{
				sdEllipse pEllipse = this.Clone() as sdEllipse;

				// Outside picks grow both radii by the same amount, for example 10 and 5 with dist
				// 2 become 12 and 7. The new ellipse is appended to objList, and this one is left
				// unchanged.
				pEllipse.majorRadius += dist;
				pEllipse.minorRadius += dist;

				pEllipse.Regen();

				//Insert object
				objList.Add(pEllipse);
			}

			return true;
		}

		/// <summary>
		/// creates a hatch from the filled ellipse
		/// </summary>
		/// <returns></returns>
		internal override sdPolyhatch ReadHatch(DxfImport.DxfEntityReader reader)
		{
			// Only a filled ellipse produces a hatch. It uses the document's first hatch pattern
			// and copies either the true color or the color index, plus the ByColor flag, before
			// CopyPropertiesTo.
			if (FillMode)
			{
				sdPolyhatch pHatch = Document.CreatePolyhatch(Document.HatchPatterns[0]);

				if (LineColor.UseTrueType)
				{
					pHatch.LineColor.FromSystemColor(LineColor.RGBColor);
				} else
				{
					pHatch.LineColor.ColorIndex = LineColor.ColorIndex;
				}

				pHatch.LineColor.ByColor = this.LineColor.ByColor;

				Point3DList ptList = new Point3DList();
				// The hatch boundary is the same first pointCount samples that are drawn, so it
				// follows the current start and end angles.
				for (int i = 0; i < pointCount; i++)
				{
					ptList.Add(ellipsePoints[i]);
				}

				pHatch.AddPolyPath(ptList);
				pHatch.RegenAll();

				CopyPropertiesTo(pHatch);
				return pHatch;
			}

			return null;
		}


		/// <summary>
		/// fill data for vertexbuffer and color buffer for fKernel rendering
		/// </summary>
		/// <param name="wireLine"></param>
		/// <param name="colorLine"></param>
		/// <param name="count"></param>
		/// <param name="NumVert"></param>
		internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
		{
			// Writes exactly one vertex, the sample at index 1, as three floats at count, followed
			// by the RGB part of the line color. count advances by 3 and NumVert by 1.
			if (ellipsePoints.Length != 0)
			{
				wireLine[count] = (float)ellipsePoints[1].x;
				wireLine[count + 1] = (float)ellipsePoints[1].y;
				wireLine[count + 2] = (float)ellipsePoints[1].z;
			}
			else
			{
				wireLine[count] = (float)this.VertexList[1].x;
				wireLine[count + 1] = (float)this.VertexList[1].y;
				wireLine[count + 2] = (float)this.VertexList[1].z;
			}

			System.Array.Copy(LineColor._colorOgl, 0, colorLine, count, 3);

			count += 3;
			NumVert += 1;
		}

		/// <summary>
		/// defines handles of ellipse entity
		/// </summary>
		/// <param name="pList"></param>
		internal override void AppendQuadrantPoints(Point3DList pList)
		{
			// Adds grips 1–4, the points at 0°, 90°, 180° and 270°. They are current only after
			// OnEnterEdit or Regen has copied the latest handles into them.
			pList.Add(this.VertexList[1]);
			pList.Add(this.VertexList[2]);
			pList.Add(this.VertexList[3]);
			pList.Add(this.VertexList[4]);
		}

		/// <summary>
		/// defines for extend operation snappoint of entity
		/// </summary>
		/// <param name="pList"></param>
		/// <param name="pt"></param>
		internal override void AppendNearestPoints(Point3DList pList, Point2D pt)
		{
			// Intersects the line from the document's last snap point to the cursor's map point
			// with the ellipse. Only lines within 0.0001 of the ellipse plane yield points. With
			// two or more hits, the one nearer the cursor of the first two is added.
			Point3D cPt = Document.GetMapPoint(pt, false);

			Point3DList tmpList = new Point3DList();
			CollectIntersections(Document.LastSnapPoint, cPt, tmpList);

			if (tmpList.Count == 0) { return; }
			if (tmpList.Count == 1)
			{
				pList.Add(tmpList[0]);
				return;
			}

			Point3D pAtt0 = tmpList[0];

			if (pAtt0.Distance(cPt) < tmpList[1].Distance(cPt))
			{
				pList.Add(tmpList[0]);
			}
			else
			{
				pList.Add(tmpList[1]);
			}
		}

		/// <summary>
		/// defines intersection for selected operation
		/// </summary>
		/// <param name="pObj"></param>
		/// <param name="pList"></param>
		internal override void AddSnapPoints(sdSelectBase pObj, List<SnapPoint> pList)
		{
			// For a drawing line, intersections are found by CollectSnapPoints and converted to
			// positions along the line. After sorting, only those from 0 to 1 are turned back into
			// points with GetPoint.
			if (pObj is sdLine)
			{
				sdLine pLine = pObj as sdLine;

				List<SnapPoint> p3AList = new List<SnapPoint>();
				CollectSnapPoints(pLine.VertexList[0], pLine.VertexList[1], p3AList);

				if (p3AList.Count == 0)
				{
					return;
				}

				Line3D line = new Line3D(pLine.VertexList[0], pLine.VertexList[1]);
				OSnapType type = OSnapType.none;

				List<double> dInxList = new List<double>();

				for (int i = 0; i < p3AList.Count; i++)
				{
					dInxList.Add(line.GetIpos(p3AList[i].point));
					// Reading the type from the last entry is enough: one AddLineSnapPoints call
					// tags every point it adds with the same type, either intersection or apparent
					// intersection.
					type = p3AList[i].type;
				}

				DoubleComparer compare = new DoubleComparer();
				compare.Ascend = true;
				dInxList.Sort(compare);
				p3AList.Clear();

				for (int i = 0; i < dInxList.Count; i++)
				{
					if ((dInxList[i] >= 0) && (dInxList[i] <= 1))
					{
						pList.Add(new SnapPoint(line.GetPoint(dInxList[i]), type));
					}
				}
			} else if (pObj is sdSelectLine)
			{
				// Selection lines follow the same sort-and-filter path but always report a plain
				// intersection, even when the line lies off the ellipse plane.
				sdSelectLine pLine = pObj as sdSelectLine;

				List<SnapPoint> p3AList = new List<SnapPoint>();
				CollectSnapPoints(pLine.Endpoints[0], pLine.Endpoints[1], p3AList);

				if (p3AList.Count == 0)
				{
					return;
				}

				Line3D line = new Line3D(pLine.Endpoints[0], pLine.Endpoints[1]);

				List<double> dInxList = new List<double>();

				for (int i = 0; i < p3AList.Count; i++)
				{
					dInxList.Add(line.GetIpos(p3AList[i].point));
				}

				DoubleComparer compare = new DoubleComparer();
				compare.Ascend = true;
				dInxList.Sort(compare);
				p3AList.Clear();

				for (int i = 0; i < dInxList.Count; i++)
				{
					if ((dInxList[i] >= 0) && (dInxList[i] <= 1))
					{
						pList.Add(new SnapPoint(line.GetPoint(dInxList[i]), OSnapType.intersection));
					}
				}
			}


		}


		/// <summary>
		/// check two objects are same
		/// </summary>
		/// <param name="pObj"></param>
		/// <returns></returns>
		internal override bool IsCompatibleWith(sdBase pObj)
		{
			// Requires the same raw angles and radii with exact double equality. It then requires
			// each of the first pointCount samples to match within 1e-07, which also compares
			// position and orientation.
			sdEllipse p = pObj as sdEllipse;

			if (this.startAngleRaw != p.startAngleRaw)
			{
				return false;
			}

			if (this.endAngleRaw != p.endAngleRaw)
			{
				return false;
			}

			if (this.minorRadius != p.minorRadius)
			{
				return false;
			}

			if (this.majorRadius != p.majorRadius)
			{
				return false;
			}

			for (int i = 0; i < this.pointCount; i++)
			{
				if (!this.ellipsePoints[i].Equal(p.ellipsePoints[i], 1e-07))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// free function
		/// </summary>
		/// <param name="disposing"></param>
		public override void Dispose(bool disposing)
		{
			// After the base cleanup, the sample, axis and handle arrays are released. Any later
			// drawing, bounds or regeneration call on this object would throw a
			// NullReferenceException.
			base.Dispose(disposing);

			ellipsePoints = null;
			axisVectors = null;
			handles = null;
		}

		/// <summary>
		/// rotate entity
		/// </summary>
		/// <param name="angle"></param>
		internal void SetRotation(double angle)
		{
			// Takes the plane normal from ocsPoints[2] - ocsPoints[3] before SetOcsOrigin can
			// change those points. The rotation about the axis from the origin to ocsPoints[2] by
			// -angle is applied to the first three OCS points. Then the DXF axis matrix for the
			// saved normal is applied to all four.
			Point3D ptOKVec = ocsPoints[2] - ocsPoints[3];
			ptOKVec.Normalize();

			SetOcsOrigin(VertexList[0]);

			Point3D ptOrginVec = new Point3D(0, 0, 0);
			sdMatrix mat = new sdMatrix();
			mat.SetIdentity();
			mat.Rotate(ptOrginVec, ocsPoints[2], -angle);
			sdMatrix.TransFormPts(ocsPoints, mat.mat, 3);

			//matrix OCS
			mat.SetIdentity();
			sdMath.GetMatrixDxf(ptOKVec, mat);
			mat.TransFormPts(ocsPoints, 4);

			// ocsPoints[3] is added to the first three only after both matrices, so they are
			// rotated as directions and then placed relative to the frame origin again.
			for (int i = 0; i < 3; i++)
			{
				ocsPoints[i].X += ocsPoints[3].X;
				ocsPoints[i].Y += ocsPoints[3].Y;
				ocsPoints[i].Z += ocsPoints[3].Z;
			}

			// GetOCSMatrix is called before Regen so the sampling in UpdateEllipsePoints reads the
			// rotated frame.
			GetOCSMatrix();
			Regen();
		}

		/// <summary>
		/// virtual function
		/// </summary>
		/// <param name="wireLine"></param>
		/// <param name="colorLine"></param>
		/// <param name="count"></param>
		/// <param name="NumVert"></param>
		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
		{
		}

		/// <summary>
		/// Both BuildWireLines overloads write nothing and leave count and NumVert unchanged.
		/// </summary>
		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
		{
		}

		/// <summary>
		/// function for virtual functionality
		/// </summary>
		/// <returns></returns>
		internal override bool IsSelfClosed()
		{
			// Reports closed even when the angles describe a partial arc.
			return true;
		}

		/// <summary>
		/// fill point3DList with extend entities
		/// </summary>
		/// <param name="pObj"></param>
		/// <param name="pList"></param>
		internal override void AppendSnapPointsFor(sdSelectBase pObj, Point3DList pList)
		{
			// Extends a drawing line to meet the ellipse. Intersections are computed only when the
			// line lies in the ellipse plane and are then sorted by position along the line.
			if (pObj is sdLine)
			{
				sdLine pLine = pObj as sdLine;
				if (pLine.VertexList == null)
				{
					return;
				}

				Point3DList tmpList = new Point3DList();
				CollectIntersections(pLine.VertexList[0], pLine.VertexList[1], tmpList);

				if (tmpList.Count == 0) { return; }

				Line3D line = new Line3D(pLine.VertexList[0], pLine.VertexList[1]);
				List<double> iPos = new List<double>();

				int i;

				for (i = 0; i < tmpList.Count; i++)
				{
					iPos.Add(line.GetIpos(tmpList[i]));
				}

				DoubleComparer compare = new DoubleComparer();
				compare.Ascend = true;

				iPos.Sort(compare);

				tmpList.Clear();

				for (i = 0; i < iPos.Count; i++)
				{
					// This filter is the opposite of the one in AddSnapPoints: it keeps positions
					// below 0 or above 1, which lie on the line's extension beyond its endpoints.
					if ((iPos[i] < 0) || (iPos[i] > 1))
					{
						tmpList.Add(line.GetPoint(iPos[i]));
					}
				}

				if (tmpList.Count == 0)
				{
					return;
				}

				if (tmpList.Count == 1)
				{
					pList.Add(tmpList[0]);
					return;
				}

				Point3D pAtt0 = tmpList[0];

				// With two or more extension points, the one of the first two nearer the line's
				// first vertex is added.
				if (pAtt0.Distance(pLine.VertexList[0]) < tmpList[1].Distance(pLine.VertexList[0]))
				{
					pList.Add(tmpList[0]);
				}
				else
				{
					pList.Add(tmpList[1]);
				}
			}
		}


		/// <summary>
		/// The plane is fixed by ocsPoints[3], [1] and [0]. IntersectLineInPlane adds nothing when
		/// either line end is more than 0.0001 away from it.
		/// </summary>
		internal void CollectIntersections(Point3D ptStart, Point3D ptEnd, Point3DList ptList)
		{
			sdPlane pPlane = new sdPlane();
			pPlane.Set(ocsPoints[3], ocsPoints[1], ocsPoints[0]);
			IntersectLineInPlane(ptStart, ptEnd, ptList, true, pPlane, VertexList[0]);
			pPlane = null;
		}

		/// <summary>
		/// Uses the same plane as CollectIntersections. AddLineSnapPoints does not reject off-plane
		/// lines but tags their points as apparent intersections.
		/// </summary>
		internal void CollectSnapPoints(Point3D ptStart, Point3D ptEnd, List<SnapPoint> ptList)
		{
			sdPlane pPlane = new sdPlane();
			pPlane.Set(ocsPoints[3], ocsPoints[1], ocsPoints[0]);
			AddLineSnapPoints(ptStart, ptEnd, ptList, true, pPlane, VertexList[0]);
			pPlane = null;
		}

		internal bool AddLineSnapPoints(Point3D ptStart, Point3D ptEnd, List<SnapPoint> ptList, bool bEllipse, sdPlane pPlane, Point3D center)
		{
			double d1 = pPlane.DisFromPlane(ptStart);
			double d2 = pPlane.DisFromPlane(ptEnd);

			bool apparent = true;

			// A line counts as coplanar only when both ends are within 0.0001 of the plane.
			// Otherwise its points are reported as apparent.
			if (Math.Abs(d1) < 0.0001 && Math.Abs(d2) < 0.0001)
				apparent = false;

			OSnapType type;
			if (apparent)
				type = OSnapType.Apparentintersect;
			else
				type = OSnapType.intersection;

			sdMatrix mat = GetOCSMatrix();

			double[] matrix = new double[16];
			sdMatrix.Past4x4to16Matrix(mat.mat, matrix);
			// GetUniUCSMatrix is applied to a 16-value copy of the OCS matrix before it is written
			// back and inverted. The forward matrix then maps the results out, and the inverse
			// maps the line in.
			matrix = sdMatrix.GetUniUCSMatrix(matrix);
			sdMatrix.Past16to4x4Matrix(matrix, mat.mat);

			sdMatrix imat = new sdMatrix();
			imat = mat.Inverse();

			// The line ends are taken relative to the center before the inverse transform, and the
			// same center is added back to each result after the forward transform.
			ptStart = ptStart - center;
			ptEnd = ptEnd - center;

			imat.TransFormPts(ref ptStart);
			imat.TransFormPts(ref ptEnd);

			Point3DList p3list = new Point3DList();
			sdMath.LineCircleIntersectionPoints2D(ptStart, ptEnd, center, MajorR, MinorR, p3list);
			mat.TransFormPts(p3list._array);

			int i;
			for (i = 0; i < p3list.Count; i++)
			{
				p3list[i] += center;
			}

			for (i = 0; i < p3list.Count; i++)
			{
				ptList.Add(new SnapPoint(p3list[i], type));
			}

			return true;
		}

		internal bool IntersectLineInPlane(Point3D ptStart, Point3D ptEnd, Point3DList ptList, bool bEllipse, sdPlane pPlane, Point3D center)
		{
			double d1 = pPlane.DisFromPlane(ptStart), d2 = pPlane.DisFromPlane(ptEnd);

			Point3DList p3list;

			// Runs the same local-frame intersection as AddLineSnapPoints, but only for coplanar
			// lines. It returns true and appends the points, or returns false and adds nothing.
			if ((Math.Abs(d1) < 0.0001) && (Math.Abs(d2) < 0.0001))
			{
				sdMatrix mat = GetOCSMatrix();
				double[] matrix = new double[16];
				sdMatrix.Past4x4to16Matrix(mat.mat, matrix);
				matrix = sdMatrix.GetUniUCSMatrix(matrix);
				sdMatrix.Past16to4x4Matrix(matrix, mat.mat);

				sdMatrix imat = new sdMatrix();
				imat = mat.Inverse();

				ptStart -= center;
				ptEnd -= center;

				imat.TransFormPts(ref ptStart);
				imat.TransFormPts(ref ptEnd);

				p3list = new Point3DList();
				sdMath.LineCircleIntersectionPoints2D(ptStart, ptEnd, center, MajorR, MinorR, p3list);
				mat.TransFormPts(p3list._array);
				for (int i = 0; i < p3list.Count; i++)
				{
					p3list[i] += center;
				}

				ptList.AddRange(p3list);
				return true;
			}


			return false;
		}

		internal override void ExportTo(DrawState.DrawLists p)
		{
			// Registers the ellipse in the wire-object list of the draw lists and does nothing
			// else.
			p.WireObjects.Add(this);
		}

		/// <summary>
		/// convert  data in Ellipse from Ellipse entities
		/// </summary>
		internal virtual void OnEnterEdit()
		{
			// Grips 1–4 take handles 0–3, the 0°, 90°, 180° and 270° points. This must follow
			// UpdateEllipsePoints for the grips to match the new radii and frame.
			// ResetLocalGeometry performs the same assignment.
			this.VertexList[1] = this.handles[0];
			this.VertexList[2] = this.handles[1];
			this.VertexList[3] = this.handles[2];
			this.VertexList[4] = this.handles[3];
		}

		/// <summary>
		/// convert data to ellipse to entity
		/// </summary>
		internal override void ResetLocalGeometry()
		{
			this.VertexList[1] = this.handles[0];
			this.VertexList[2] = this.handles[1];
			this.VertexList[3] = this.handles[2];
			this.VertexList[4] = this.handles[3];
		}

		/// <summary>
		/// Draw XORColor ellipse for rendering
		/// </summary>
		/// <param name="render"></param>
		internal override void RenderOverlay(IRenderer render)
		{
			// Sets the XOR color and then follows the drawing branch shared with DrawBody and
			// DrawEllipse. Unfilled draws only the outline. Filled with alpha below 1 adds a
			// transparent polygon, and filled and opaque adds a 2D polygon. The outline is solid
			// without a line pattern and comes from the dash cache with one. The Frozen flag is
			// not checked here.
			render.SetXorColor(LineColor._colorOgl);

			if (FillMode)
			{
				if (LineColor._colorOgl[3] < 1)
				{
					if (LineTypePtr.linePattern == null)
					{
						render.DrawLine(ellipsePoints, pointCount, false);
					}
					else
					{
						DrawLineCache(render);
					}

					render.DrawTranparentPolygon(ellipsePoints, pointCount);
				}
				else
				{
					if (LineTypePtr.linePattern == null)
					{
						render.DrawLine(ellipsePoints, pointCount, false);
					}
					else
					{
						DrawLineCache(render);
					}

					render.Draw2DPolygon(ellipsePoints, pointCount);
				}
			}
			else
			{
				if (LineTypePtr.linePattern == null)
				{
					render.DrawLine(ellipsePoints, pointCount, false);
				} else
				{
					DrawLineCache(render);
				}
			}
		}

		/// <summary>
		/// virtual function rendering
		/// </summary>
		/// <param name="render"></param>
		internal override void DrawBody(IRenderer render)
		{
			// A frozen ellipse draws nothing. Otherwise it draws like DrawEllipse but without
			// ApplyLineWidth.
			if (Frozen)
			{
				return;
			}

			if (FillMode)
			{
				if (LineColor._colorOgl[3] < 1)
				{
					if (LineTypePtr.linePattern == null)
					{
						render.DrawLine(ellipsePoints, pointCount, false);
					}
					else
					{
						DrawLineCache(render);
					}

					render.DrawTranparentPolygon(ellipsePoints, pointCount);
				}
				else
				{
					if (LineTypePtr.linePattern == null)
					{
						render.DrawLine(ellipsePoints, pointCount, false);
					}
					else
					{
						DrawLineCache(render);
					}

					render.Draw2DPolygon(ellipsePoints, pointCount);
				}
			}
			else
			{
				if (LineTypePtr.linePattern == null)
				{
					render.DrawLine(ellipsePoints, pointCount, false);
				} else
				{
					DrawLineCache(render);
				}
			}


		}

		/// <summary>
		/// draw ellipse for rendering
		/// </summary>
		/// <param name="render"></param>
		internal override void DrawHighlight(IRenderer render)
		{
			// Highlighting uses the full DrawEllipse path, including the Frozen check and line
			// width.
			DrawEllipse(render);
		}

		/// <summary>
		/// draw ellipse for ScreenXorMode rendering
		/// </summary>
		/// <param name="render"></param>
		internal override void RenderGeometry(IRenderer render)
		{
			// The XOR background color is set before drawing so the ellipse is drawn in that mode.
			render.SetXORBackgroundColor(LineColor._colorOgl);
			DrawEllipse(render);
		}

		/// <summary>
		/// draw by color
		/// </summary>
		/// <param name="color"></param>
		internal override void DrawColored(bool color)
		{
			// Draws with the document's active renderer. Colors are applied only when the flag is
			// true, so otherwise whatever colors the renderer already holds are used.
			IRenderer render = document.ActiveRenderer;

			if (color)
				SetDrawColors(render);

			DrawEllipse(render);
		}


		/// <summary>
		/// draw ellipse for highlight rendering
		/// </summary>
		/// <param name="render"></param>
		internal override void RenderShaded(IRenderer render)
		{
			// Skips ellipses that are not visible in this renderer. Otherwise it sets the entity
			// colors and draws.
			if (!IsVisibleIn(render))
			{
				return;
			}

			SetDrawColors(render);
			DrawEllipse(render);
		}


		/// <summary>
		/// draw ellipse for rendering
		/// </summary>
		internal override void DrawWireframe()
		{
			IRenderer render = document.ActiveRenderer;
			DrawEllipse(render);
		}

		/// <summary>
		/// draw ellipse for rendering
		/// </summary>
		/// <param name="render"></param>
		internal override void Draw(IRenderer render)
		{
			// Draws only the solid sample outline, ignoring fill mode, line pattern, Frozen and
			// line width.
			render.DrawLine(ellipsePoints, pointCount, false);
		}


		private void DrawEllipse(IRenderer render)
		{
            // Shared drawing path for highlight, XOR, colored, shaded and wireframe drawing.
            // ApplyLineWidth runs after the draw calls and is skipped when the ellipse is frozen.
            if (Frozen)
		    {
		        return;
		    }
    
		    if (FillMode)
		    {
		        if (LineColor._colorOgl[3] < 1)
		        {
		            if (LineTypePtr.linePattern == null)
		            {
		                render.DrawLine(ellipsePoints, pointCount, false);
		            }
		            else
		            {
		                DrawLineCache(render);
		            }
    
		            render.DrawTranparentPolygon(ellipsePoints, pointCount);
		        }
		        else
		        {
		            if (LineTypePtr.linePattern == null)
		            {
		                render.DrawLine(ellipsePoints, pointCount, false);
		            }
		            else
		            {
		                DrawLineCache(render);
		            }
    
		            render.Draw2DPolygon(ellipsePoints, pointCount);
		        }
		    }
		    else
		    {
		        if (LineTypePtr.linePattern == null)
		        {
		            render.DrawLine(ellipsePoints, pointCount, false);
		        }
		        else
		        {
		            DrawLineCache(render);
		        }
		    }

		    ApplyLineWidth();
		}

		/// <summary>
		/// highlight ellipse
		/// </summary>
		/// <param name="render"></param>
		internal void RenderOpenShape(IRenderer render)
		{
			// In the filled branches, the polygon gets pointCount - 1 samples and so leaves out
			// the last one. The opaque solid outline also does this, while the transparent and
			// unfilled outlines use all samples.
			if (this.FillMode)
			{
				if (LineColor._colorOgl[3] < 1)
				{
					if (LineTypePtr.linePattern == null)
					{
						render.DrawLine(ellipsePoints, pointCount, false);
					}
					else
					{
						DrawLineCache(render);
					}

					render.DrawTranparentPolygon(ellipsePoints, pointCount - 1);
				}
				else
				{
					if (LineTypePtr.linePattern == null)
					{
						render.DrawLine(ellipsePoints, pointCount - 1, false);
					}
					else
					{
						DrawLineCache(render);
					}


					render.Draw2DPolygon(ellipsePoints, pointCount - 1);
				}
			}
			else
			{
				if (LineTypePtr.linePattern == null)
				{
					render.DrawLine(ellipsePoints, pointCount, false);
				}
				else
				{
					DrawLineCache(render);
				}
			}


		}

		/// <summary>
		/// calculate singlelines and multilines with LineStyle
		/// </summary>
		internal override void NotifyChanged()
		{
			// Without a line pattern the dash cache is cleared. With one, the samples are split
			// into dash segments.
			if (LineTypePtr.linePattern == null)
			{
				base.ClearLineCache();
			}
			else
			{
				Point3DList SingleLines = new Point3DList();
				Point3DList MultiLines = new Point3DList();
				Point3DList Points = new Point3DList();

				int i;
				for (i = 0; i < pointCount; i++)
				{
					Points.Add(this.ellipsePoints[i]);
				}

				double[] pattern = new double[this.LineTypePtr.linePattern.Length];
				System.Array.Copy(this.LineTypePtr.linePattern, pattern, this.LineTypePtr.linePattern.Length);

				// Pattern lengths are scaled by the entity scale and the document's global scale.
				// Example: pattern [0.5, -0.25] with scales 2 and 1 becomes [1, -0.5].
				for (int k = 0; k < pattern.Length; k++)
				{
					pattern[k] *= this.LineTypeScale * document.gLineTypeScale;
				}

				sdMath.GenerateStraightPatternLine(pattern, Points, false, SingleLines, MultiLines);

				// The single-line output of GenerateStraightPatternLine goes to lineStartPoints
				// and the multi-line output to lineEndPoints, each sized to its point count.
				lineStartPoints = new Point3D[SingleLines.Count];

				System.Array.Copy(SingleLines._array, lineStartPoints, SingleLines.Count);

				lineEndPoints = new Point3D[MultiLines.Count];

				System.Array.Copy(MultiLines._array, lineEndPoints, MultiLines.Count);

				SingleLines.Clear();
				SingleLines = null;

				MultiLines.Clear();
				MultiLines = null;
			}
		}

		/// <summary>
		/// calculate ellipse when dimensions are changed
		/// </summary>
		/// <param name="majR">major radius</param>
		/// <param name="minR">minor radius</param>
		internal void InitializeEllipse(double majR, double minR)
		{
			// Samples a full ring, ignoring the start and end angles. Sample i sits at the angle
			// (i - 1) * dStep in radians, so sample 1 is at 0 and sample 0 is one step before it.
			// The step is the constant divided by pointCount - 2, which is 28 for 30 samples.
			sdMatrix mat = this.GetOCSMatrix();
			int i;
			double dStep = 6.285714285714286 / (pointCount - 2);
			double t;

			this.majorRadius = majR;
			this.minorRadius = minR;

			for (i = 0; i < pointCount; i++)
			{
				t = (i - 1) * dStep;

				ellipsePoints[i] =  new Point3D(
					                                 this.majorRadius * Math.Cos(t),
					(this.minorRadius * Math.Sin(t)), 0);
			}

			// After the loop i equals pointCount, so slot 30 of the 50 receives sample 0 before
			// the transform and translation, which only cover the first pointCount slots.
			ellipsePoints[i] = ellipsePoints[0];

			mat.TransFormPts(ellipsePoints, pointCount);

			for (i = 0; i < pointCount; i++)
			{
				ellipsePoints[i] += VertexList[0];
			}

			// The handles use the same quadrant formulas as UpdateEllipsePoints: (major,0),
			// (0,minor), (-major,0) and (0,-minor) in the ellipse frame. They are then mapped by
			// the OCS matrix and moved to the center.
			handles[0] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(0)),
				this.minorRadius * Math.Sin(sdMath.Toradian(0)), 0);

			handles[1] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(90)),
				this.minorRadius * Math.Sin(sdMath.Toradian(90)), 0);

			handles[2] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(180)),
				this.minorRadius * Math.Sin(sdMath.Toradian(180)), 0);

			handles[3] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(270)),
				this.minorRadius * Math.Sin(sdMath.Toradian(270)), 0);

			mat.TransFormPts(handles);

			for (i = 0; i < 4; i++)
			{
				handles[i] += VertexList[0];
			}
		}

		/// <summary>
		/// calculate ellipse when dimensions are changed
		/// </summary>
		/// <param name="majR">major radius</param>
		/// <param name="minR">minor radius</param>
		internal void UpdateEllipsePoints(double majR, double minR)
		{
			// Both radii are stored first. The samples run from the start angle to the end angle
			// in equal steps, are built in the ellipse frame around the origin, are mapped by the
			// OCS matrix and then have the center added. The four handles are rebuilt the same
			// way. Callers then run OnEnterEdit or Regen to copy the handles into the grips.
			sdMatrix mat = this.GetOCSMatrix();
			majorRadius = majR;
			minorRadius = minR;

			int i;
			double a1;
			double dStep;
			double f = endAngleRaw;
			double n = startAngleRaw;

			// Negative angles are folded into 0–360, and an end below the start is pushed up by
			// 360 so the arc always runs counterclockwise. Example: start -90 and end 90 become
			// 270 and 90, and the end then becomes 450.
			if (f < 0)
			{
				f = 360.0 + f;
			}

			if (n < 0)
			{
				n = 360.0 + n;
			}

			if (f < n)
			{
				f = f + 360.0;
			}

			a1 = n;
			// Dividing by pointCount - 1 puts the first sample on the start angle and the last on
			// the end angle. Example: start 0 and end 360 with 30 samples gives a step of 360/29,
			// about 12.41°, so the last sample coincides with the first and closes the ring. For
			// 270 to 450 the step is 180/29, about 6.21°.
			dStep = (f - n) / (pointCount - 1);

			for (i = 0; i < pointCount; i++)
			{
				ellipsePoints[i] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(a1)),
					(this.minorRadius * Math.Sin(sdMath.Toradian(a1))), 0);

				a1 += dStep;
			}

			// The center must be added after the matrix, not before, or the center offset would
			// itself be rotated by the OCS matrix.
			mat.TransFormPts(ellipsePoints, pointCount);

			for (i = 0; i < pointCount; i++)
			{
				ellipsePoints[i] += VertexList[0];
			}

			handles[0] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(0)),
				this.minorRadius * Math.Sin(sdMath.Toradian(0)), 0);

			handles[1] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(90)),
				this.minorRadius * Math.Sin(sdMath.Toradian(90)), 0);

			handles[2] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(180)),
				this.minorRadius * Math.Sin(sdMath.Toradian(180)), 0);

			handles[3] = new Point3D( this.majorRadius * Math.Cos(sdMath.Toradian(270)),
				this.minorRadius * Math.Sin(sdMath.Toradian(270)), 0);

			mat.TransFormPts(handles);

			for (i = 0; i < 4; i++)
			{
				handles[i] += VertexList[0];
			}
		}

		/// <summary>
		/// calculate minimal and maximum points of entity
		/// </summary>
		/// <param name="max">maximum point of entity</param>
		/// <param name="min">minimum point of entity</param>
		/// <param name="render"></param>
		internal override void ExpandBounds(ref Point3D max, ref Point3D min, IRenderer render)
		{
			// Grows the incoming max and min with each sample's window coordinates from
			// GetWindowPointEx, so the box is in screen space, not world space.
			for (int i = 0; i < pointCount; i++)
			{
				Point3D temp = render.GetWindowPointEx(ellipsePoints[i]);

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


		/// <summary>
		/// return points of entity
		/// </summary>
		/// <param name="Allpts">points of entity</param>
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			// The first pointCount samples are copied into a new array only when the grip list has
			// a backing array. Otherwise Allpts is left as it was.
			if (VertexList._array != null)
			{
				Allpts = new Point3D[pointCount];
				Array.Copy(ellipsePoints, 0, Allpts, 0, pointCount);
			}
		}

		/// <summary>
		/// find the extreme points of the entity in the frustum
		/// </summary>
		/// <param name="mostLeft">point of most left</param>
		/// <param name="mostRight">point of most right</param>
		/// <param name="mostTop">point of most top</param>
		/// <param name="mostBottom">point of most bottom</param>
		/// <param name="frus"></param>
		internal override void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight, OffsetTools.BoundsProbe mostTop, OffsetTools.BoundsProbe mostBottom, sdFrustum frus)
		{
			// For each sample, the frustum returns two zoom values. dMax decides the left and
			// right probes, and dMin decides the top and bottom probes. The probes come in with
			// their current extremes and are only replaced by more extreme samples.
			double dMax = 0, dMin = 0;

			for (int i = 0, c = pointCount; i < c; i++)
			{
				Point3D p = ellipsePoints[i];

				frus.GetFrustumZoomValue(ref p, ref dMax, ref dMin);

				if (dMax < mostLeft.Distance)
				{
					mostLeft.Position = p;
					mostLeft.Distance = dMax;
				}

				if (dMax > mostRight.Distance)
				{
					mostRight.Position = p;
					mostRight.Distance = dMax;
				}

				if (dMin < mostTop.Distance)
				{
					mostTop.Position = p;
					mostTop.Distance = dMin;
				}

				if (dMin > mostBottom.Distance)
				{
					mostBottom.Position = p;
					mostBottom.Distance = dMin;
				}
			}
		}

		/// <summary>
		/// calculate middle point of ellipse
		/// </summary>
		internal override void UpdateBounds()
		{
			// Builds a world-space axis box from the samples, starting from sample 0. Example: a
			// box from (0,0,0) to (6,8,0) gives middle (3,4,0) and bounding sphere radius 5, half
			// the diagonal.
			if (VertexList.Count == 0)
			{
				return;
			}

			maxBoundPoint.X = ellipsePoints[0].X;
			maxBoundPoint.Y = ellipsePoints[0].Y;
			maxBoundPoint.Z = ellipsePoints[0].Z;

			minBoundPoint.X = ellipsePoints[0].X;
			minBoundPoint.Y = ellipsePoints[0].Y;
			minBoundPoint.Z = ellipsePoints[0].Z;

			for (int i = 1; i < pointCount; i++)
			{
				if (maxBoundPoint.X < ellipsePoints[i].X)
				{
					maxBoundPoint.X = ellipsePoints[i].X;
				}
				else if (minBoundPoint.X > ellipsePoints[i].X)
				{
					minBoundPoint.X = ellipsePoints[i].X;
				}

				if (maxBoundPoint.Y < ellipsePoints[i].Y)
				{
					maxBoundPoint.Y = ellipsePoints[i].Y;
				}
				else if (minBoundPoint.Y > ellipsePoints[i].Y)
				{
					minBoundPoint.Y = ellipsePoints[i].Y;
				}

				if (maxBoundPoint.Z < ellipsePoints[i].Z)
				{
					maxBoundPoint.Z = ellipsePoints[i].Z;
				}
				else if (minBoundPoint.Z > ellipsePoints[i].Z)
				{
					minBoundPoint.Z = ellipsePoints[i].Z;
				}
			}

			middlePoint = maxBoundPoint.midPoint(minBoundPoint);
			BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
		}

		/// <summary>
		/// calculate ellipse for picking
		/// </summary>
		/// <param name="list"></param>
		/// <param name="mat"></param>
		/// <param name="p"></param>
		/// <param name="topPa"></param>
		internal override void AddToHold(SceneObjects.ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
		{
			// Wraps this ellipse and its transform in an EllipseHold with the given parents and
			// adds it to the picking group.
			EllipseHolders.EllipseHold qp = new EllipseHolders.EllipseHold(p, topPa);
			qp.pObj = this;
			qp.transform = mat;
			list.Objects.Add(qp);
		}

		/// <summary>
		/// return variables for extrude
		/// </summary>
		/// <param name="middle">middle point of entity</param>
		/// <param name="boundSphere">bounding sphere of entity</param>
		/// <param name="TextLen">length of text</param>
		/// <param name="mat"></param>
		internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
		{
			// Transforms a new list built from the grips, not the samples. The middle is the
			// transformed center, and the sphere radius is the larger of its distances to grips 2
			// and 1, the minor and major axis points. TextLen is not touched.
			Point3DList pts = new Point3DList(VertexList);
			mat.TransFormPts(pts, pts.Count);
			middle = pts[0];

			double dist1 = middle.Distance(pts[2]);
			double dist2 = middle.Distance(pts[1]);

			if (dist1 > dist2)
			{
				boundSphere = dist1;
			}
			else
			{
				boundSphere = dist2;
			}
		}

		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(19486));

			int version = 2;
			writer.Write(version);

			// The field order written here, a tag string, a version, the base data, both radii,
			// the fill flag and then the start and end angles, must match what Deserialize and
			// ReadGeometry read back.
			base.Serialize(writer);

			writer.Write(majorRadius);
			writer.Write(minorRadius);
			writer.Write(fillMode);
			writer.Write(startAngleRaw);
			writer.Write(endAngleRaw);
		}

		public override void Deserialize(BinaryReader reader)
		{
			// Deserialize expects the tag string to have been consumed already and starts at the
			// version number. Only versions 1 and 2 are understood, and anything else throws.
			int version = reader.ReadInt32();
			switch (version)
			{
				case 1:
				case 2:
					base.Deserialize(reader);
					ReadGeometry(reader, version);
					break;
				default:
					throw new Exception(Resources.StringTable.GetString2(16));
			}
		}

		internal void ReadGeometry(BinaryReader reader, int version)
		{
			majorRadius = reader.ReadDouble();
			minorRadius = reader.ReadDouble();

			fillMode = reader.ReadBoolean();

			// Version 1 stored no arc angles, so such an ellipse keeps whatever startAngleRaw and
			// endAngleRaw hold at this point.
			if (version >= 2)
			{
				startAngleRaw = reader.ReadDouble();
				endAngleRaw = reader.ReadDouble();
			}

			// The points are rebuilt from the radii and angles, and OnEnterEdit then copies the new
			// handles into the grip vertices.
			UpdateEllipsePoints(majorRadius, minorRadius);

			OnEnterEdit();
		}

		#region dxf

		internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
		{
			// The normalized AxisZ is written last as the extrusion direction in codes 210, 220
			// and 230.
			Point3D vec = this.AxisZ;
			vec.Normalize();

			dw.WriteStringValue(0, Resources.StringTable.GetString2(12640));

			base.WriteDxfBody(sw, dw);

			if (dw.IsSupportedVersion())
				dw.WriteStringValue(100, Resources.StringTable.GetString2(21192));

			double dis_x = 0, dis_y = 0, div = 0;
			Point3D v2 = new Point3D();
			Point3D position = this.VertexList[0];
			// Grip 1 marks the 0° axis end and grip 2 the 90° one. The longer one supplies the
			// major-axis vector relative to the center (codes 11, 21, 31), and code 40 gets the
			// shorter-to-longer ratio. Example: distances 4 and 2 give ratio 0.5 and the vector to
			// grip 1.
			dis_x = position.Distance(VertexList[1]);
			dis_y = position.Distance(VertexList[2]);

			div = 0.0;
			v2 = new Point3D();

			if (dis_x > dis_y)
			{
				div = dis_y / dis_x;
				v2 = VertexList[1] - VertexList[0];
			}
			else
			{
				v2 = VertexList[2] - VertexList[0];
				div = dis_x / dis_y;
			}


			dw.WriteDoubleValue(10, VertexList[0].X);
			dw.WriteDoubleValue(20, VertexList[0].Y);
			dw.WriteDoubleValue(30, VertexList[0].Z);
			dw.WriteDoubleValue(40, div);

			// Start and end angles are written in radians as the DXF start and end parameters,
			// codes 41 and 42.
			dw.WriteDoubleValue(41, sdMath.Toradian(StartAngle));
			dw.WriteDoubleValue(42, sdMath.Toradian(EndAngle));

			dw.WriteDoubleValue(11, v2.X);
			dw.WriteDoubleValue(21, v2.Y);
			dw.WriteDoubleValue(31, v2.Z);

			dw.WriteDoubleValue(210, vec.X);
			dw.WriteDoubleValue(220, vec.Y);
			dw.WriteDoubleValue(230, vec.Z);
		}

		#endregion dxf

		/// <summary>
		/// Applies the world-space difference between two screen points to a grip. Grip 0 moves the
		/// whole ellipse, and grips 1–4 change one radius.
		/// </summary>
		internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
		{
			Point3D AssistPoint = VertexList[vertexNum];
			bool bResult = false;

			Point3D pt = document.GetMapPoint(new Point2D(pt0.X, pt0.Y));
			Point3D pt2 = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
			Point3D diff = pt2 - pt;

			// Grip 0 moves the four OCS points and all five grips by the same vector, then
			// resamples with unchanged radii.
			if (vertexNum == 0)
			{
				for (int i = 0; i < 4; i++)
				{
					ocsPoints[i].X += diff.X;
					ocsPoints[i].Y += diff.Y;
					ocsPoints[i].Z += diff.Z;
				}

				VertexList[0] += diff;
				VertexList[1] += diff;
				VertexList[2] += diff;
				VertexList[3] += diff;
				VertexList[4] += diff;

				if (VertexList.Count >= 2)
				{
					UpdateEllipsePoints(majorRadius, minorRadius);
				}
			}
			else
			{
				AssistPoint += diff;

				Point3D temp = ScreenToWorld(new Point2D(pt1.X, pt1.Y), ref bResult);

				// When the screen point cannot be mapped onto the plane, AssistPoint keeps its
				// moved position. Otherwise it becomes the mapped point, and a NaN result stops
				// the edit with the shape unchanged.
				if (!bResult)
				{
					// When the screen point cannot be mapped onto the ellipse plane, the whole
					// frame is shifted by the vector GetOcsOffset returns instead. Every vertex
					// except the one being dragged moves with it.
					Point3D tv = GetOcsOffset(AssistPoint);

					for (int j = 0; j < 4; j++)
					{
						ocsPoints[j].X += tv.X;
						ocsPoints[j].Y += tv.Y;
						ocsPoints[j].Z += tv.Z;
					}

					for (int j = 0; j < VertexList.Count; j++)
					{
						if (j != vertexNum)
						{
							VertexList[j] += tv;
						}
					}
				}
				else
				{
					AssistPoint = temp;

					if (temp.IsNaN())
					{
						return;
					}
				}

				if (VertexList.Count >= 2)
				{
					// Grips 1 and 3 set the major radius to the distance from AssistPoint to the
					// plane through grip 2, the center and ocsPoints[2], keeping the minor radius
					// at the center-to-grip-4 distance. Grips 2 and 4 do the mirror: the plane
					// through grip 3 and the center gives the minor radius, and grip 3 keeps the
					// major.
					if (vertexNum == 1 || vertexNum == 3)
					{
						Point3D rt = sdMath.ProjectPointOntoPlane(new Point3D[] { VertexList[2], VertexList[0], ocsPoints[2] }, AssistPoint);
						double length = rt.Distance(AssistPoint);
						UpdateEllipsePoints(length, VertexList[0].Distance(VertexList[4]));
					} else
					{
						Point3D rt = sdMath.ProjectPointOntoPlane(new Point3D[] { VertexList[3], VertexList[0], ocsPoints[2] }, AssistPoint);
						double length = rt.Distance(AssistPoint);
						UpdateEllipsePoints(VertexList[0].Distance(VertexList[3]), length);
					}
				}
			}
		}

		internal override void AppendCenterPoints(Point3DList pList)
		{
			// The only center snap point is grip 0.
			pList.Add(VertexList[0]);
		}

		internal override void OffsetVertex(int vertexNum, Point3D vec)
		{
			Point3D AssistPoint = VertexList[vertexNum];
			int i;

			// Grip 0 translates the OCS points and all five grips by vec and resamples.
			if (vertexNum == 0)
			{
				for (i = 0; i < 4; i++)
				{
					ocsPoints[i].X += vec.X;
					ocsPoints[i].Y += vec.Y;
					ocsPoints[i].Z += vec.Z;
				}

				VertexList[0] += vec;
				VertexList[1] += vec;
				VertexList[2] += vec;
				VertexList[3] += vec;
				VertexList[4] += vec;

				if (VertexList.Count >= 2)
				{
					UpdateEllipsePoints(majorRadius, minorRadius);
				}
			}
			else
			{
				// For other grips, the vector from GetOcsOffset moves only the OCS points and the
				// center. Grips 1–4 stay in place until the resample and a later OnEnterEdit.
				AssistPoint += vec;
				Point3D tv = GetOcsOffset(AssistPoint);

				for (i = 0; i < 4; i++)
				{
					ocsPoints[i].X += tv.X;
					ocsPoints[i].Y += tv.Y;
					ocsPoints[i].Z += tv.Z;
				}

				VertexList[0] += tv;

				if (VertexList.Count >= 2)
				{
					// The radius is chosen as in MoveVertexWindow: grips 1 and 3 set the major
					// radius from the distance to the plane, and grips 2 and 4 set the minor one.
					if (vertexNum == 1 || vertexNum == 3)
					{
						Point3D rt = sdMath.ProjectPointOntoPlane(new Point3D[] { VertexList[2], VertexList[0], ocsPoints[2] }, AssistPoint);
						double length = rt.Distance(AssistPoint);
						UpdateEllipsePoints(length, VertexList[0].Distance(VertexList[4]));
					} else
					{
						Point3D rt = sdMath.ProjectPointOntoPlane(new Point3D[] { VertexList[3], VertexList[0], ocsPoints[2] }, AssistPoint);
						double length = rt.Distance(AssistPoint);
						UpdateEllipsePoints(VertexList[0].Distance(VertexList[3]), length);
					}
				}
			}
		}

		internal override void CopyVerticesTo(Point3DList pL)
		{
			// Copies the samples, not the five grips.
			for (int i = 0; i < pointCount; i++)
				pL.Add(ellipsePoints[i]);
		}

		internal override int GetVertexCount()
		{
			// Returns the sample count, 30, not the number of grips in VertexList.
			return this.pointCount;
		}



		/// <summary>
		/// Set world position of handle in ellipse
		/// </summary>
		/// <param name="vertexNum">handle number</param>
		/// <param name="point">position</param>
		public override void SetWorldVertex(int vertexNum, Point3D point)
		{
			// vec is the move from the current grip to the requested world point. For grip 0 it
			// translates the whole ellipse.
			Point3D vec = point - VertexList[vertexNum];

			int i;

			if (vertexNum == 0)
			{
				for (i = 0; i < 4; i++)
				{
					ocsPoints[i].X += vec.X;
					ocsPoints[i].Y += vec.Y;
					ocsPoints[i].Z += vec.Z;
				}

				VertexList[0] += vec;
				VertexList[1] += vec;
				VertexList[2] += vec;
				VertexList[3] += vec;
				VertexList[4] += vec;

				if (VertexList.Count >= 2)
				{
					UpdateEllipsePoints(majorRadius, minorRadius);
				}
			}
			else
			{
				// Other grips are first set to the point itself. A NaN point stays stored, and the
				// method returns before resampling and Regen.
				VertexList[vertexNum] = point;

				if (point.IsNaN())
				{
					return;
				}

				if (VertexList.Count >= 2)
				{
					// The radius is measured by projecting the newly set grip onto the plane
					// through the perpendicular axis grip, the center and ocsPoints[2]. Grips 1
					// and 3 change the major radius, and grips 2 and 4 the minor.
					if (vertexNum == 1 || vertexNum == 3)
					{
						Point3D rt = sdMath.ProjectPointOntoPlane(new Point3D[] { VertexList[2], VertexList[0], ocsPoints[2] }, VertexList[vertexNum]);
						double dis = rt.Distance(VertexList[vertexNum]);
						UpdateEllipsePoints(dis, VertexList[0].Distance(VertexList[4]));
					} else
					{
						Point3D rt = sdMath.ProjectPointOntoPlane(new Point3D[] { VertexList[3], VertexList[0], ocsPoints[2] }, VertexList[vertexNum]);
						double dis = rt.Distance(VertexList[vertexNum]);
						UpdateEllipsePoints(VertexList[0].Distance(VertexList[3]), dis);
					}
				}
			}

			// Regen resamples again and copies the handles into grips 1–4, so the grip that was
			// set is replaced by the recomputed quadrant point.
			Regen();
		}

		/// <summary>
		/// Set window position of handle in ellipse
		/// </summary>
		/// <param name="vertexNum">handle number</param>
		/// <param name="pt1">position</param>
		public override void SetWindowVertex(int vertexNum, Point2D pt1)
		{
			bool bResult = false;
			Point3D AssistPoint = VertexList[vertexNum];
			// Grip 0 is moved by the difference between the current map point under the cursor and
			// its position, which translates the entire ellipse.
			Point3D pGl = document.GetCurrentMapPoint(new Point2D(pt1.X, pt1.Y));
			Point3D diff = pGl - AssistPoint;

			int i;

			if (vertexNum == 0)
			{
				for (i = 0; i < 4; i++)
				{
					ocsPoints[i].X += diff.X;
					ocsPoints[i].Y += diff.Y;
					ocsPoints[i].Z += diff.Z;
				}

				VertexList[0] += diff;
				VertexList[1] += diff;
				VertexList[2] += diff;
				VertexList[3] += diff;
				VertexList[4] += diff;

				if (VertexList.Count >= 2)
				{
					UpdateEllipsePoints(majorRadius, minorRadius);
				}
			}
			else
			{
				// For other grips, a successful plane mapping replaces the grip with the mapped
				// point. On failure, the OCS points and every other grip are shifted by the
				// GetOcsOffset vector, and the dragged grip stays put.
				Point3D temp = ScreenToWorld(new Point2D(pt1.X, pt1.Y), ref bResult);

				if (!bResult)
				{
					Point3D ev = GetOcsOffset(VertexList[vertexNum]);

					for (i = 0; i < 4; i++)
					{
						ocsPoints[i].X += ev.X;
						ocsPoints[i].Y += ev.Y;
						ocsPoints[i].Z += ev.Z;
					}

					for (i = 0; i < VertexList.Count; i++)
					{
						if (i != vertexNum)
						{
							VertexList[i] += ev;
						}
					}
				}
				else
				{
					VertexList[vertexNum] = temp;

					if (temp.IsNaN())
					{
						return;
					}
				}

				if (VertexList.Count >= 2)
				{
					if (vertexNum == 1 || vertexNum == 3)
					{
						Point3D rt = sdMath.ProjectPointOntoPlane(new Point3D[] { VertexList[2], VertexList[0], ocsPoints[2] }, VertexList[vertexNum]);
						double dis = rt.Distance(VertexList[vertexNum]);
						UpdateEllipsePoints(dis, VertexList[0].Distance(VertexList[4]));
					} else
					{
						Point3D rt = sdMath.ProjectPointOntoPlane(new Point3D[] { VertexList[3], VertexList[0], ocsPoints[2] }, VertexList[vertexNum]);
						double dis = rt.Distance(VertexList[vertexNum]);
						UpdateEllipsePoints(VertexList[0].Distance(VertexList[3]), dis);
					}
				}
			}

			Regen();
		}

		/// <summary>
		/// Get all points in ellipse
		/// </summary>
		/// <param name="pointList">points</param>
		public override void GetAllPoint(Point3DList pointList)
		{
			// Appends the first pointCount samples in order, which is the ring that CreateCullInfo
			// walks.
			for (int i = 0; i < pointCount; i++)
			{
				pointList.Add(ellipsePoints[i]);
			}
		}

		/// <summary>
		/// Get ellipse sample points.
		/// </summary>
		/// <param name="center">center</param>
		/// <param name="majR">Major radius</param>
		/// <param name="minR">Minor radius</param>
		/// <param name="startAngle">Start angle</param>
		/// <param name="endAngle">End angle</param>
		/// <param name="numOfPoints">number of points of ellipse</param>
		/// <returns>Point of ellipse</returns>
		public static Point3DList GenEllipsePoints(Point3D center, double majR, double minR, double startAngle, double endAngle, int numOfPoints)
		{
			// Static helper that places numOfPoints points in the XY plane around center, with no
			// OCS rotation. It folds the angles as UpdateEllipsePoints does. Zero or fewer points
			// return an empty list. With one point the step divides by zero, but only the
			// start-angle point is produced.
			Point3DList pointList = new Point3DList();

			double a1, endAngle2 = endAngle, startAngle2 = startAngle;

			if (endAngle2 < 0)
			{
				endAngle2 = 360.0 + endAngle2;
			}

			if (startAngle2 < 0)
			{
				startAngle2 = 360.0 + startAngle2;
			}

			if (endAngle2 < startAngle2)
			{
				endAngle2 = endAngle2 + 360.0;
			}

			a1 = startAngle2;

			// Example: start 0, end 180 and 7 points give a 30° step, so the points fall at 0, 30,
			// up to 180, before center is added.
			double dStep = (endAngle2 - startAngle2) / (numOfPoints - 1);

			for (int i = 0; i < numOfPoints; i++)
			{
				pointList.Add(new Point3D( majR * Math.Cos(sdMath.Toradian(a1)),
					(minR * Math.Sin(sdMath.Toradian(a1))), 0));

				a1 += dStep;
			}

			for (int i = 0; i < numOfPoints; i++)
			{
				pointList[i] += center;
			}

			return pointList;
		}

		/// <summary>
		/// It gets sample points of ellipse
		/// </summary>
		/// <param name="numOfPoints">Number of poitns for ellipse</param>
		/// <returns>sample points</returns>
		public Point3DList GetSamplePoints(int numOfPoints)
		{
			// Two or fewer points return an empty list. Otherwise it samples a full ring in the
			// ellipse frame, ignoring the angles, with point i at (i - 1) * dStep radians, and
			// then maps the points by the OCS matrix and moves them to the center.
			Point3DList pointList = new Point3DList();
			if (numOfPoints <= 2)
			{
				return pointList;
			}

			sdMatrix mat = GetOCSMatrix();

			int i;
			double da1;
			double dStep = 6.285714285714286 / (numOfPoints - 2);

			for (i = 0; i < numOfPoints; i++)
			{
				da1 = (i - 1) * dStep;
				pointList.Add(new Point3D( this.majorRadius * Math.Cos(da1), 
					(this.minorRadius * Math.Sin(da1)), 0));
			}

			mat.TransFormPts(pointList, numOfPoints);

			for (i = 0; i < numOfPoints; i++)
			{
				pointList[i] += VertexList[0];
			}

			return pointList;
		}

		public void SetEllipse(double majR, double minR)
		{
			// Rebuilds a full ring like InitializeEllipse, ignoring the start and end angles, and
			// recomputes the four handles. The grips are not updated until OnEnterEdit runs.
			sdMatrix mat = GetOCSMatrix();
			int i;
			double angle;
			double dStep = 6.285714285714286 / (pointCount - 2);

			majorRadius = majR;
			minorRadius = minR;

			for (i = 0; i < pointCount; i++)
			{
				angle = (i - 1) * dStep;
				ellipsePoints[i] = new Point3D(majorRadius * Math.Cos(angle), minorRadius * Math.Sin(angle), 0);
			}

			ellipsePoints[i] = ellipsePoints[0];

			mat.TransFormPts(ellipsePoints, pointCount);

			for (i = 0; i < pointCount; i++)
			{
				ellipsePoints[i] += VertexList[0];
			}

			handles[0] = new Point3D(majorRadius * Math.Cos(sdMath.Toradian(0)), minorRadius * Math.Sin(sdMath.Toradian(0)), 0);
			handles[1] = new Point3D(majorRadius * Math.Cos(sdMath.Toradian(90)), minorRadius * Math.Sin(sdMath.Toradian(90)), 0);
			handles[2] = new Point3D(majorRadius * Math.Cos(sdMath.Toradian(180)), minorRadius * Math.Sin(sdMath.Toradian(180)), 0);
			handles[3] = new Point3D(majorRadius * Math.Cos(sdMath.Toradian(270)), minorRadius * Math.Sin(sdMath.Toradian(270)), 0);

			mat.TransFormPts(handles);

			for (i = 0; i < 4; i++)
				handles[i] += VertexList[0];
		}

		/// <summary>
		/// virtual function. move ellipse
		/// </summary>
		/// <param name="t">vector</param>
		public override void Move(Point3D t)
		{
			// After the base moves the stored geometry, the samples and bounds are rebuilt from
			// the moved center and frame with unchanged radii.
			base.Move(t);
			this.UpdateEllipsePoints(majorRadius, minorRadius);
			this.UpdateBounds();
		}

		/// <summary>
		/// virtual function. apply matrix for ellipse
		/// </summary>
		/// <param name="mat">matrix</param>
		public override void ApplyMatrix(sdMatrix mat)
		{
			// Transforms the grips and the OCS points, then takes the new radii from the grips:
			// grip 3 (180°) for the major radius and grip 2 (90°) for the minor. Example: a scale
			// by 2 about the center doubles both.
			mat.TransFormPts(VertexList._array);
			mat.TransFormPts(ocsPoints);

			double da1;
			da1 = VertexList[0].Distance(VertexList[2]);
			UpdateEllipsePoints(VertexList[0].Distance(VertexList[3]), da1);
			Regen();
		}

		/// <summary>
		/// virtual function. set OCS(Object Coordiate System) for ellipse
		/// </summary>
		/// <param name="mat">OCS</param>
		public override void SetOCSAxis(sdMatrix mat)
		{
			// After the base updates the frame, the grips and samples are mapped by the same
			// matrix. OnEnterEdit then assigns the current handles to grips 1–4, so of the
			// transformed grips only the center is kept.
			base.SetOCSAxis(mat);
			sdMatrix.TransFormPts(VertexList._array, mat.mat);
			mat.TransFormPts(ellipsePoints, pointCount);
			this.OnEnterEdit();
		}

		/// <summary>
		/// virtual function. scaling ellipse
		/// </summary>
		/// <param name="sx">A scale value on x axis</param>
		/// <param name="sy">A scale value on y axis</param>
		/// <param name="sz">A scale value on z axis</param>
		/// <param name="center">scale center</param>
		public override void Scaling(double sx, double sy, double sz, Point3D center)
		{
			// Example: sx = 2 and sy = 1 about the center, with the major axis along world x,
			// doubles the grip 3 distance and so the major radius, while the minor radius from
			// grip 2 stays the same.
			sdMatrix pMat = new sdMatrix();
			pMat.SetIdentity();
			pMat.Scale(sx, sy, sz, center);

			sdMatrix.TransFormPts(ocsPoints, pMat.mat, 4);

			pMat.TransFormPts(VertexList._array);

			// The vertices and OCS are scaled, and the radii are read back from the scaled grip
			// distances, with grip 3 for the major radius and grip 2 for the minor one.
			UpdateEllipsePoints(VertexList[0].Distance(VertexList[3]), VertexList[0].Distance(VertexList[2]));

			this.UpdateBounds();
		}

		/// <summary>
		/// virtual function. rotate ellipse
		/// </summary>
		/// <param name="p1">rotation center</param>
		/// <param name="p2">rotation axis</param>
		/// <param name="angle">angle of rotation</param>
		public override void Rotate(Point3D p1, Point3D p2, double angle)
		{
			// Builds a rotation about the axis from p1 to p2 and reuses ApplyMatrix, which rereads
			// the radii from the rotated grips and regenerates.
			sdMatrix tempMat = new sdMatrix();
			tempMat.SetIdentity();
			tempMat.Rotate(p1, p2, angle);
			ApplyMatrix(tempMat);
			this.UpdateBounds();
		}

		/// <summary>
		/// virtual function. clone ellipse
		/// </summary>
		/// <returns>cloned object</returns>
		public override sdBase Clone()
		{
			// Clears the default grips so that CloneInto supplies them, then copies the angles,
			// radii and fill flag. The copy's samples are rebuilt only when Regen runs on it, as
			// Offset does. UpdateBounds here reads whatever samples the new object already holds.
			sdEllipse res = new sdEllipse();
			res.VertexList.Clear();
			this.CloneInto(res);
			res.startAngleRaw = this.startAngleRaw;
			res.endAngleRaw = this.endAngleRaw;
			res.minorRadius = this.minorRadius;
			res.majorRadius = this.majorRadius;
			res.fillMode = this.fillMode;

			res.UpdateBounds();

			return res;
		}

		/// <summary>
		/// virtual function. regeneration
		/// </summary>
		public override void Regen()
		{
			// The order matters. The samples and handles are rebuilt first, the grips then take
			// the handles, and the bounds and dash cache read the new samples. Clearing needsRegen
			// marks the entity as up to date.
			this.UpdateEllipsePoints(this.majorRadius, this.minorRadius);
			this.OnEnterEdit();
			this.UpdateBounds();
			this.NotifyChanged();
			this.needsRegen = false;
		}
	}
}
