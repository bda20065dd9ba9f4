/*
 * Reads DXF key and value line pairs from a StreamReader and turns them into drawing geometry: an
 * sdEllipse entity, point lists for lightweight polylines with optional bulge arcs, and the arc,
 * ellipse and vertex-list edges of hatch boundaries. Each reader loops over lines and compares
 * each key line with strings fetched from Resources.StringTable. On a match it reads the following
 * value line into a local, and it stops on a terminator key, a point count or a flag key. Most
 * readers also hand records to ParseRecord or ReadIntVariable with their own ColorApplier.
 * Geometry is built only after the loop, so each reader expects the stream at the start of its
 * records. ComputeEllipseParameters and GetQuadrantAngle are pure helpers that turn ellipse
 * directions into full-circle angles.
 */
using IoStreamReader = System.IO.StreamReader;
using norvoTia.Hatch;
using norvoTia.Constants;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using sdGeometry = norvoTia.sdGeometry;
using DxfEntityStore;
using Debug = System.Diagnostics.Debug;
using IoFileInfo = System.IO.FileInfo;
using IoFileStream = System.IO.FileStream;
using System.Collections;
using IoFileMode = System.IO.FileMode;
using IoFileAccess = System.IO.FileAccess;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Numerics;
using System.Management;
namespace DxfImport
{
	internal partial class DxfEntityReader
	{
		#region "Ellipse"
		/// <summary>
		/// Collects one ellipse entity's records, then builds an sdEllipse whose semi-major length
		/// is the length of the major-axis vector and whose semi-minor length is that times the
		/// ratio. It returns null when the hidden flag value is 1, when the major axis has zero
		/// length, or when the ratio is zero. In each of these cases the records up to the
		/// terminator have already been read.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public sdEllipse ReadEllipse(IoStreamReader reader)
		{
			//DXF파일에서 타원정보를 읽어 sdEllpse 로 생성
			string text = "";
			// These are the defaults kept when a record is absent: the center at the origin and
			// the normal along (0,0,1).
			sdGeometry.Point3D centerPoint = new sdGeometry.Point3D(0, 0, 0);
			sdGeometry.Point3D normal = new sdGeometry.Point3D(0, 0, 1);
			string layerName = Resources.StringTable.GetString2(3172);
			double Ratio = 0;
			sdGeometry.Point3D majorAxis = new sdGeometry.Point3D(0, 0, 0);
			double StartAngle = 0;
			// The end angle defaults to 2π (360/180·π), so an entity with no end-angle record
			// still gets an end value that goes through the same ToDegree step as a read one.
			double EndAngle = 360.0f / 180.0f * System.Math.PI;
			string linetype = Resources.StringTable.GetString2(10662);
			// -1 marks that no color record was read, and it is passed to SetEntityColor as it is.
			int colorindex = -1;
			LineWeightEnum lineweight = LineWeightEnum.ByLayer;
			double linescale = 1;
			ColorApplier colorApplier = new ColorApplier();
			int pendingIndex = 0;
			int layoutNumber = 0;
			bool visible = true;
			// Each iteration reads one key line. A matched branch reads the value line after it
			// and clears text, so a value line is never tested against the terminator. The loop
			// ends only when a key line that no branch and no ParseRecord call consumed equals the
			// terminator string.
			do
			{
				text = ReadCleanLine(reader);
				if (text == Resources.StringTable.GetString2(11896))
				{
					text = ReadCleanLine(reader);
					centerPoint.x = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(12174))
				{
					text = ReadRawLine(reader);
					int hiddenFlag = ParseInt(text);
					// Only the value 1 hides the entity. The loop still runs to the terminator
					// before null is returned below.
					if (hiddenFlag == 1)
						visible = false;
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11026))
				{
					text = ReadRawLine(reader);
					layoutNumber = ParseInt(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11904))
				{
					text = ReadCleanLine(reader);
					centerPoint.y = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(12252))
				{
					text = ReadCleanLine(reader);
					centerPoint.z = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11416))
				{
					text = ReadRawLine(reader);
					linescale = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11250))
				{
					text = ReadRawLine(reader);
					lineweight = (LineWeightEnum)ParseInt(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11912))
				{
					text = ReadCleanLine(reader);
					majorAxis.x = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11920))
				{
					text = ReadCleanLine(reader);
					majorAxis.y = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(12260))
				{
					text = ReadCleanLine(reader);
					majorAxis.z = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11260))
				{
					text = ReadCleanLine(reader);
					Ratio = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11268))
				{
					text = ReadCleanLine(reader);
					StartAngle = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11292))
				{
					text = ReadCleanLine(reader);
					EndAngle = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(12182))
				{
					text = ReadCleanLine(reader);
					normal.x = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(12192))
				{
					text = ReadCleanLine(reader);
					normal.y = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(12202))
				{
					text = ReadCleanLine(reader);
					normal.z = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11014))
				{
					text = ReadRawLine(reader);
					layerName = text;
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11002))
				{
					text = ReadRawLine(reader);
					linetype = text;
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11242))
				{
					text = ReadRawLine(reader);
					colorindex = ParseInt(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(12236))
				{
					text = ReadCleanLine(reader);
					pendingIndex = ParseInt(text);
					text = "";
				}
				else if (ParseRecord(text, reader, colorApplier) == 1)
				{
					text = "";
				}

			} while (text != Resources.StringTable.GetString2(3172));

			if (visible == false)
				return null;


			sdEllipse newellipse = new sdEllipse();
			// ResetAxes comes first because it sets the four ocsPoints that the matrix below
			// transforms and that are then shifted by the center.
			newellipse.ResetAxes();
			newellipse.pendingIndex = pendingIndex;
			newellipse.viewport = FindLayoutByNumber(layoutNumber);

			sdGeometry.sdMatrix matrix = new sdGeometry.sdMatrix();
			// majorAxis is an offset from the center, so centerpos is the absolute end of the axis
			// and d below is the axis length. For example, center (10,0,0) and axis (3,4,0) give
			// centerpos (13,4,0) and d = 5, and a Ratio of 0.5 gives a minor length of 2.5.
			sdGeometry.Point3D centerpos = majorAxis + centerPoint;

			sdGeometry.sdMatrix transmatrix = new sdGeometry.sdMatrix();
			transmatrix.SetIdentity();
			// GetMatrixAx fills matrix from the normal and the major-axis direction. The points
			// are transformed before the center is added, so the transform acts on them about the
			// origin.
			sdGeometry.sdMath.GetMatrixAx(normal, majorAxis, matrix);

			matrix.TransFormPts(newellipse.ocsPoints, 4);
			for (int i = 0; i < 4; i++)
			{
				newellipse.ocsPoints[i].x += centerPoint.x;
				newellipse.ocsPoints[i].y += centerPoint.y;
				newellipse.ocsPoints[i].z += centerPoint.z;
			}
			double d = centerpos.Distance(centerPoint);
			// A zero-length axis or a zero ratio gives no ellipse, so null is returned. The
			// ocsPoints set up above are then not used.
			if (d == 0 || Ratio == 0)
				return null;
			newellipse.VertexList[0] = centerPoint;
			// Both angles are stored after ToDegree. An absent end angle keeps the 2π default
			// through this same step.
			newellipse.startAngleRaw = sdGeometry.sdMath.ToDegree(StartAngle);
			newellipse.endAngleRaw = sdGeometry.sdMath.ToDegree(EndAngle);
			newellipse.UpdateEllipsePoints(d, d * Ratio);
			newellipse.ResetLocalGeometry();

			newellipse.document = drawArea;
			newellipse.LayerName = layerName;
			SetEntityColor(newellipse, colorindex);
			newellipse.LineType = linetype;
			newellipse.LineWeight = lineweight;
			newellipse.LineTypeScale = linescale;
			// ApplyLineColor runs after SetEntityColor, so whatever colorApplier gathered through
			// ParseRecord is applied to the entity last.
			colorApplier.ApplyLineColor(newellipse);
			return newellipse;
		}
		#endregion
		//폴리선을 그리는 함수 Lwpolyline
		#region "Polyline"
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public sdGeometry.Point3DList ReadPointList(IoStreamReader reader, int count)
		{

			// Points come in two key pairs. Each y of the first pair appends (x, y, 0) without
			// counting. The y of the second pair appends one more point, bumps npts and breaks.
			// With a count of 1 or more the method returns right after that second-pair y. With a
			// count of 0 or less the loop condition fails after one line.
			int npts = 0;
			double x = 0.0f;
			double y = 0.0f;
			sdGeometry.Point3DList polyptlist = new sdGeometry.Point3DList();
			string text;
			ColorApplier colorApplier = new ColorApplier();
			do
			{
				text = ReadCleanLine(reader);
				// Records that ReadIntVariable reports as consumed (result 1) are skipped before
				// the coordinate keys are tested.
				if (ReadIntVariable(text, reader, colorApplier) == 1) { text = ""; }
				else if (text == Resources.StringTable.GetString2(11896))//십진수로 표시된 DXF 그룹코드 10 20 30 = x,y,z 의미함
				{
					text = ReadCleanLine(reader);
					x = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11904))
				{
					text = ReadCleanLine(reader);
					y = ParseDouble(text);
					polyptlist.Add(new sdGeometry.Point3D(x, y, 0));
				}
				else if (text == Resources.StringTable.GetString2(11912))
				{
					text = ReadCleanLine(reader);
					x = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11920))
				{
					text = ReadCleanLine(reader);
					y = ParseDouble(text);
					polyptlist.Add(new sdGeometry.Point3D(x, y, 0));
					npts++;
					break;
				}
			} while (npts < count);

			return polyptlist;
		}
		/// <summary>
		/// Reads vertices and bulge values until the terminator key, then expands the polyline.
		/// Each bulge is tied to the vertex read just before it. When a following vertex exists and
		/// the bulge is non-zero, the bulge is replaced by the points of the arc that
		/// CreateBulgeArc builds between those two vertices.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public sdGeometry.Point3DList ReadBulgePolyline(IoStreamReader reader, int count)
		{

			int npts = 0;
			double x = 0.0f;
			double y = 0.0f;
			sdGeometry.Point3DList polydrtptlist = new sdGeometry.Point3DList();
			string text;
			ArrayList newlinelist = new ArrayList();
			// samplept keeps vertices and bulge entries in file order. The expansion loop below
			// walks it, so arc points land between the vertices they join.
			ArrayList samplept = new ArrayList();
			sdGeometry.Point3DList polyptlist = new sdGeometry.Point3DList();
			ColorApplier colorApplier = new ColorApplier();
			do
			{
				text = ReadCleanLine(reader);
				if (ReadIntVariable(text, reader, colorApplier) == 1) { text = ""; }
				else if (text == Resources.StringTable.GetString2(11896))//site 십진수로 표시된 DXF 그룹코드 10 20 = x,y,z 의미함
				{
					text = ReadCleanLine(reader);
					x = ParseDouble(text);
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11904))
				{
					text = ReadCleanLine(reader);
					y = ParseDouble(text);
					polyptlist.Add(new sdGeometry.Point3D(x, y, 0));
					npts++;
					samplept.Add(new sdGeometry.Point3D(x, y, 0));
					text = "";
				}
				else if (text == Resources.StringTable.GetString2(11292))
				{//42 bulge 하락일때 그 다음 점간 폴리선 그림
					text = ReadCleanLine(reader);
					// Index is polyptlist.Count - 1, the last vertex read. For example, after
					// vertices A (0) and B (1), a bulge record is stored with Index 1 and later
					// joins B to the next vertex C.
					DxfExport.Geometry.IndexedValue polylinebulge = new DxfExport.Geometry.IndexedValue(polyptlist.Count - 1, ParseDouble(text));
					newlinelist.Add(polylinebulge);
					samplept.Add(polylinebulge);
					text = "";
				}
			} while (text != Resources.StringTable.GetString2(12786));


			// The line after the terminator key is read and dropped, so the stream moves past it.
			text = ReadCleanLine(reader);//enity close의미 
			sdGeometry.sdMatrix matrix = new sdGeometry.sdMatrix();
			// An identity matrix is passed, so CreateBulgeArc gets the vertices in their own
			// coordinates.
			matrix.SetIdentity();

			for (int k = 0; k < samplept.Count; k++)
			{
				if (samplept[k] is DxfExport.Geometry.IndexedValue)
				{
					DxfExport.Geometry.IndexedValue pLinePt = samplept[k] as DxfExport.Geometry.IndexedValue;
					// A bulge on the last vertex has no following vertex and adds nothing. A bulge
					// of 0 also adds no points, so the two vertices are joined directly.
					if (pLinePt.Index + 1 < polyptlist.Count)
					{
						sdGeometry.Point3D pt1 = polyptlist[pLinePt.Index];
						sdGeometry.Point3D pt2 = polyptlist[pLinePt.Index + 1];
						double bulge = pLinePt.Value;
						if (bulge != 0)
						{
							ArcEntity arc = CreateBulgeArc(pt1, pt2, matrix, bulge);
							arc.SetVisibilityFlag(true);

							sdGeometry.Point3DList arcpts = new sdGeometry.Point3DList();
							arc.GetAllPoint(arcpts);
							for (int j = 0; j < arcpts.Count; j++)
							{
								polydrtptlist.Add(arcpts[j]);
							}
						}
					}
				}
				else {
					// Plain vertices are copied through unchanged. For vertices A and B with a
					// bulge on A, the output is A, then the arc points, then B.
					polydrtptlist.Add((sdGeometry.Point3D)samplept[k]);
				}
			}

			return polydrtptlist;
		}
		#endregion
		#region "HatchEdge"
		/// <summary>
		/// Reads one arc edge of a hatch boundary: the center, radius and two angles, stopping at
		/// the direction-flag key, whose value line is read after the loop. The angles go into the
		/// HatchArc without conversion. RebuildPoints is called only after every field, including
		/// the direction flag, has been set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public HatchArc ReadHatchArc(IoStreamReader reader)
		{
			//그루핑 되어있는 해치선을 분해해서 그림
			double X = 0;
			double Y = 0;
			sdGeometry.Point3DList edgepoints = new sdGeometry.Point3DList();
			string text;
			double radius = 0;
			double Sa = 0;
			double Ea = 0;
			bool CounterClockwise = true;
			ColorApplier colorApplier = new ColorApplier();
			while (true)
			{
				text = ReadCleanLine(reader);
				// The branches here do not clear text. The loop has no terminator test and leaves
				// only through the flag-key break.
				if (ReadIntVariable(text, reader, colorApplier) == 1) { text = ""; }
				else if (text == Resources.StringTable.GetString2(11896))//10
				{
					text = ReadCleanLine(reader);
					X = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11904))//20
				{
					text = ReadCleanLine(reader);
					Y = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11260))//40
				{
					text = ReadCleanLine(reader);
					radius = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11276))//50
				{
					text = ReadCleanLine(reader);
					Sa = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(12040))//51
				{
					text = ReadCleanLine(reader);
					Ea = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11344))//TRUE/False여부 Counter clockwise
				{
					break;
				}
			}
			// A flag value of 1 means counter-clockwise. Any other parsed value, including 0,
			// means clockwise.
			text = ReadCleanLine(reader);
			int trueorfalse = ParseInt(text);
			if (trueorfalse == 1)
				CounterClockwise = true;
			else {
				CounterClockwise = false;
			}
			text = "";
			HatchArc hatchArc = new HatchArc();
			hatchArc.StartAngle = Sa;
			hatchArc.EndAngle = Ea;
			hatchArc.Radius = radius;
			hatchArc.center = new sdGeometry.Point3D(X, Y, 0);

			hatchArc.counterClockWiseFlag = CounterClockwise;
			hatchArc.RebuildPoints();

			return hatchArc;
		}
		/// <summary>
		/// Places an angle in degrees on the full circle using the signs of the point's
		/// coordinates. Points on an axis get a fixed 0, 90 or 180, and the other quadrants combine
		/// |angle| with 180 or 360. For example, (-1,-1) with 45 gives 225, and (1,-1) with -30
		/// falls to the last branch and gives 330. In the first quadrant the angle is returned
		/// unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public double GetQuadrantAngle(sdGeometry.Point3D point, double angle)
		{
			if (point.x == 0 && point.y > 0)
				return 90;
			else if (point.x == 0 && point.Y < 0)
				return 270;
			else if (point.x < 0 && point.y == 0)
				return 180;
			else if (point.x > 0 && point.y == 0)
				return 0;
			else if (point.x > 0 && point.y > 0)
				return angle;
			else if (point.x < 0 && point.y < 0)
				return 180 + System.Math.Abs(angle);
			else if (point.x < 0 && point.y > 0)
				return 180 - System.Math.Abs(angle);
			else
				return 360 - System.Math.Abs(angle);
		}
		/// <summary>
		/// For each of two directions, finds where a ray from the center meets an ellipse with
		/// maxradius along x and minradius along y, then turns that point into an angle with
		/// GetQuadrantAngle. rotatedegree gives stdangle, using the point's y through
		/// asin(y/minradius). stratparam gives enddegree, using its x through acos(|x|/maxradius).
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void ComputeEllipseParameters(double maxradius, double minradius, double rotatedegree, double stratparam, ref double stdangle, ref double enddegree)
		{
			sdGeometry.Point3D intersecpt1 = new sdGeometry.Point3D(0, 0, 0);
			sdGeometry.Point3D intersecpt2 = new sdGeometry.Point3D(0, 0, 0);
			double a2 = minradius * minradius;
			double b2 = maxradius * maxradius;
			double sin2 = System.Math.Pow(System.Math.Sin(sdGeometry.sdMath.Toradian(rotatedegree)), 2);
			double cos2 = System.Math.Pow(System.Math.Cos(sdGeometry.sdMath.Toradian(rotatedegree)), 2);
			// With θ = Toradian(rotatedegree), both denominators equal a2·cos²θ + b2·sin²θ. So
			// midx = minradius·maxradius·|cosθ| / √that and midy = minradius·maxradius·|sinθ| /
			// √that, which satisfy midx²/b2 + midy²/a2 = 1. For example, minradius 1, maxradius 2
			// and sinθ = 1 give midx = 0 and midy = √(4/4) = 1.
			double midx = System.Math.Pow((a2 * b2 - b2 * a2 * sin2) / (sin2 * (b2 - a2) + a2), 0.5);
			double midy = System.Math.Pow((a2 * b2 - b2 * a2 * cos2) / (cos2 * (a2 - b2) + b2), 0.5);
			// The square roots are never negative, so the signs are restored from sinθ and cosθ to
			// put the point in the ray's quadrant.
			if (System.Math.Sin(sdGeometry.sdMath.Toradian(rotatedegree)) < 0)
				midy = -midy;
			if (System.Math.Cos(sdGeometry.sdMath.Toradian(rotatedegree)) < 0)
				midx = -midx;
			intersecpt1.x = midx;
			intersecpt1.y = midy;
			double radian = System.Math.Asin(midy / minradius);
			// Continuing the example, the point (0, 1) has x == 0 and y > 0, so GetQuadrantAngle
			// returns 90 whatever the asin term is.
			stdangle = GetQuadrantAngle(intersecpt1, sdGeometry.sdMath.ToDegree(radian));


			// The same intersection is repeated for stratparam. Only the final angle differs: it
			// uses the x coordinate instead of y.
			sin2 = System.Math.Pow(System.Math.Sin(sdGeometry.sdMath.Toradian(stratparam)), 2);
			cos2 = System.Math.Pow(System.Math.Cos(sdGeometry.sdMath.Toradian(stratparam)), 2);
			midx = System.Math.Pow((a2 * b2 - b2 * a2 * sin2) / (sin2 * (b2 - a2) + a2), 0.5);
			midy = System.Math.Pow((a2 * b2 - b2 * a2 * cos2) / (cos2 * (a2 - b2) + b2), 0.5);
			if (System.Math.Sin(sdGeometry.sdMath.Toradian(stratparam)) < 0)
				midy = -midy;
			if (System.Math.Cos(sdGeometry.sdMath.Toradian(stratparam)) < 0)
				midx = -midx;
			intersecpt2.x = midx;
			intersecpt2.y = midy;
			radian = System.Math.Acos(System.Math.Abs(midx) / maxradius);
			enddegree = GetQuadrantAngle(intersecpt2, sdGeometry.sdMath.ToDegree(radian));
		}
		/// <summary>
		/// Reads an elliptic hatch edge (center, major-axis offset, ratio, angles and direction
		/// flag) and returns sampled points of it rather than an object. When the flag is
		/// clockwise, the point order is reversed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public sdGeometry.Point3DList ReadEllipseArcPoints(IoStreamReader reader)
		{
			double X = 0;
			double Y = 0;
			double ex = 0;
			double ey = 0;
			sdGeometry.Point3DList edgepoints = new sdGeometry.Point3DList();
			string text;
			double radioration = 0;
			double Sa = 0;
			double Ea = 0;
			bool CounterClockwise = true;
			ColorApplier colorApplier = new ColorApplier();
			while (true)
			{
				text = ReadCleanLine(reader);
				if (ReadIntVariable(text, reader, colorApplier) == 1) { text = ""; }
				else if (text == Resources.StringTable.GetString2(11896))//10
				{
					text = ReadCleanLine(reader);
					X = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11904))//20
				{
					text = ReadCleanLine(reader);
					Y = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11912))//11
				{
					text = ReadCleanLine(reader);
					ex = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11920))//21
				{
					text = ReadCleanLine(reader);
					ey = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11260))//40
				{
					text = ReadCleanLine(reader);
					radioration = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11276))//50
				{
					text = ReadCleanLine(reader);
					Sa = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(12040))//51
				{
					text = ReadCleanLine(reader);
					Ea = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11344))//counter클럭-0
				{
					break;
				}
			}
			text = ReadCleanLine(reader);
			int trueorfalse = ParseInt(text);
			// The same flag rule as ReadHatchArc applies: only 1 means counter-clockwise.
			if (trueorfalse == 1)
				CounterClockwise = true;
			else {
				CounterClockwise = false;
			}
			text = "";
			sdGeometry.Point3D intersecpt1 = new sdGeometry.Point3D(X, Y, 0);
			sdGeometry.Point3D intersecpt2 = new sdGeometry.Point3D(ex, ey, 0);
			// (ex, ey) is an offset from the center, so d is the length of that offset. For
			// example, center (1,1) with offset (0,4) gives d = 4, and with a ratio of 0.25 the
			// minor length is 1.
			sdGeometry.Point3D centerpos = intersecpt2 + intersecpt1;
			double d = centerpos.Distance(intersecpt1);
			sdEllipse newellipse = new sdEllipse();
			newellipse.ResetAxes();
			int k = 0;
			// Unlike ReadEllipse, the reset axis points are moved to the center first and only
			// afterwards transformed by the rotation below.
			for (k = 0; k < 4; k++)
			{
				newellipse.ocsPoints[k].x += intersecpt1.x;
				newellipse.ocsPoints[k].y += intersecpt1.y;
				newellipse.ocsPoints[k].z += intersecpt1.z;
			}
			// The angles are stored as read, without the ToDegree step that ReadEllipse applies.
			if (CounterClockwise)
			{
				newellipse.startAngleRaw = Sa;
				newellipse.endAngleRaw = Ea;
			}
			else {
				newellipse.startAngleRaw = Sa;
				newellipse.endAngleRaw = Ea;
			}
			double angle = sdGeometry.sdMath.FindAngle(intersecpt2);
			sdGeometry.sdMatrix transmatrix = new sdGeometry.sdMatrix();
			transmatrix.SetIdentity();
			// FindAngle of the axis offset gives the major-axis direction. Rotate gets
			// ocsPoints[3] and ocsPoints[2], which are already shifted to the center, together
			// with the negative of that angle.
			transmatrix.Rotate(newellipse.ocsPoints[3], newellipse.ocsPoints[2], -angle);
			sdGeometry.sdMatrix.TransFormPts(newellipse.ocsPoints, transmatrix.mat, 4);
			newellipse.VertexList[0] = intersecpt1;//center point                                               
			newellipse.UpdateEllipsePoints(d, d * radioration);
			sdGeometry.Point3DList linec = new sdGeometry.Point3DList();
			newellipse.GetAllPoint(linec);
			// Clockwise edges are reversed by copying the points into store and re-adding them
			// from the end, so the returned order is the reverse of what GetAllPoint produced.
			if (CounterClockwise == false)
			{
				sdGeometry.Point3DList store = new sdGeometry.Point3DList(linec);
				linec.Clear();
				for (int i = store.Count - 1; i >= 0; i--)
				{
					linec.Add(store[i]);
				}
			}



			return linec;
		}
		/// <summary>
		/// Reads the same records as ReadEllipseArcPoints but returns a HatchEllipse holding the
		/// values: the angles as read, the ratio, the center and the direction flag.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public HatchEllipse ReadHatchEllipse(IoStreamReader reader)
		{
			double X = 0;
			double Y = 0;
			double ex = 0;
			double ey = 0;
			string text;
			double ratio = 0;
			double Sa = 0;
			double Ea = 0;
			bool CounterClockwise = true;
			ColorApplier colorApplier = new ColorApplier();
			while (true)
			{
				text = ReadCleanLine(reader);
				if (ReadIntVariable(text, reader, colorApplier) == 1) { text = ""; }
				else if (text == Resources.StringTable.GetString2(11896))//10
				{
					text = ReadCleanLine(reader);
					X = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11904))//20
				{
					text = ReadCleanLine(reader);
					Y = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11912))//11
				{
					text = ReadCleanLine(reader);
					ex = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11920))//21
				{
					text = ReadCleanLine(reader);
					ey = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11260))//40
				{
					text = ReadCleanLine(reader);
					ratio = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11276))//50
				{
					text = ReadCleanLine(reader);
					Sa = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(12040))//51
				{
					text = ReadCleanLine(reader);
					Ea = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11344))
				{
					break;
				}
			}
			text = ReadCleanLine(reader);
			// Only 1 means counter-clockwise; any other value sets the clockwise flag.
			int trueorfalse = ParseInt(text);
			if (trueorfalse == 1)
				CounterClockwise = true;
			else {
				CounterClockwise = false;
			}
			text = "";
			sdGeometry.Point3D startpt = new sdGeometry.Point3D(X, Y, 0);
			sdGeometry.Point3D axispt = new sdGeometry.Point3D(ex, ey, 0);
			HatchEllipse hatchellipse = new HatchEllipse();
			hatchellipse.StartAngle = Sa;
			hatchellipse.EndAngle = Ea;
			hatchellipse.Ratio = ratio;
			hatchellipse.center = new sdGeometry.Point3D(X, Y, 0);
			// majorAxis is stored as the center plus the offset, which is the absolute end of the
			// axis and not the offset itself. For example, center (1,1) with offset (0,4) gives
			// (1,5).
			hatchellipse.majorAxis = axispt + startpt;
			hatchellipse.counterClockWiseFlag = CounterClockwise;
			return hatchellipse;
		}
		/// <summary>
		/// Reads the vertices of a polyline hatch boundary and stops once the number of points
		/// reaches the count read from the edge-count key. The value lines of the other listed keys
		/// are read and dropped, so they are not taken as keys on the next pass.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public sdGeometry.Point3DList ReadVertexList(IoStreamReader reader)
		{
			//지정된 axis 파일에 enity 정보를 읽어 hatchline list 형태로 만듦. 
			double x = 0.0f;
			double y = 0.0f;
			sdGeometry.Point3DList polyptlist = new sdGeometry.Point3DList();
			string text;
			// ngroup starts at 0, so a y value read before the count record ends the loop with a
			// single point.
			int ngroup = 0;
			sdGeometry.Point3D leftbottom = new sdGeometry.Point3D(0, 0, 0);
			sdGeometry.Point3D rightupper = new sdGeometry.Point3D(0, 0, 0);
			List<double> bulges = new List<double>();
			sdGeometry.Point3DList hatchpls = new sdGeometry.Point3DList();
			sdGeometry.Point3D pt1 = new sdGeometry.Point3D(0, 0, 0);
			do
			{
				text = ReadCleanLine(reader);
				if (text == Resources.StringTable.GetString2(11896))//site 십진수로 표시된 DXF 그룹코드 10 20 30 = x,y,z 의미함
				{
					text = ReadCleanLine(reader);
					x = ParseDouble(text);
				}
				else if (text == Resources.StringTable.GetString2(11904))
				{
					text = ReadCleanLine(reader);
					y = ParseDouble(text);
					// Each y value appends (x, y, 0) with the latest x. A y with no x before it
					// reuses the previous x, or 0 at the start.
					hatchpls.Add(new sdGeometry.Point3D(x, y, 0));
					if (hatchpls.Count >= ngroup)
						break;
				}
				else if (text == Resources.StringTable.GetString2(12794))
				{
					text = ReadCleanLine(reader);
				}
				else if (text == Resources.StringTable.GetString2(11344))
				{
					text = ReadCleanLine(reader);
				}
				else if (text == Resources.StringTable.GetString2(11360))
				{
					text = ReadCleanLine(reader);
				}
				else if (text == Resources.StringTable.GetString2(12802))
				{
					text = ReadCleanLine(reader);
				}
				else if (text == Resources.StringTable.GetString2(12810))//Edge count
				{
					text = ReadCleanLine(reader);
					ngroup = ParseInt(text);
				}
				else if (text == Resources.StringTable.GetString2(11292))
				{//42 
					text = ReadCleanLine(reader);
				}
				else if (text == Resources.StringTable.GetString2(11260))
				{
					text = ReadCleanLine(reader);
				}


			} while (true);

			sdGeometry.Point3DList hatch2lineEdges = new sdGeometry.Point3DList(hatchpls);
			return hatch2lineEdges;
		}
		#endregion		
	}
}
