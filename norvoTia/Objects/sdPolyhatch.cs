/*
 * Represents a hatch entity: a list of boundary paths filled with a named hatch pattern at a given
 * angle and scale, or filled solid. Setters and loaders only raise a pending flag. The draw paths
 * (DrawHatchPatern, RenderShaded) check that flag and call RegenerateHatchLines. It moves the
 * boundaries into pattern space, lays out staggered parallel lines for each pattern line,
 * intersects them with the boundaries and cuts them into dashes and dots. It then moves the
 * boundaries back and keeps the inverse transform for the renderer. Bounds, the movable vertex,
 * binary serialization and DXF export all work directly on the boundary paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.Hatch;
using norvoTia.Interface;
using norvoTia.sdGeometry;

namespace norvoTia.Objects
{
	/// <summary>
	/// The type is license-checked; the static constructor at the end calls
	/// LicenseManager.Validate, which runs once before the type is first used.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class sdPolyhatch : sdBase, IUnLitSingleRender, Normals.IShadedMesh, IRegenAll, IPolyhatch
	{
		/// <summary>
		/// Static and shared by every instance; each constructor bumps it, and so does each
		/// DrawHatchPatern call that gets past its solid-or-tiny check.
		/// </summary>
		public static int Counter;

		/// <summary>
		/// The closed outlines being hatched. Index 0 supplies the seed point for every extents
		/// scan. The generators transform these paths in place and transform them back afterwards.
		/// </summary>
		internal List<BoundaryPath> boundaryPaths;

		/// <summary>
		/// Rotation of the pattern; the generators rotate the boundaries by it into pattern space,
		/// and DXF export adds the OCS x-axis angle to it.
		/// </summary>
		internal double patternAngle;

		/// <summary>
		/// Starts at 1.0 and is used as 1/patternScale to enter pattern space, so it must stay
		/// positive.
		/// </summary>
		internal double patternScale;

		/// <summary>
		/// Recomputed from IsSolidPattern at the start of each generator. When true, the generators
		/// return false and drawing fills or outlines the boundaries instead.
		/// </summary>
		internal bool solidFlag;

		/// <summary>
		/// Largest absolute pattern OffsetY times patternScale. Draw code compares it with renderer
		/// limits to decide whether lines are worth drawing, and ApplyMatrix rescales it.
		/// </summary>
		internal double hatchSpacing;

		/// <summary>
		/// Selects the RenderShaded branch that skips the frozen, visibility and colour handling.
		/// </summary>
		internal bool checkingEnabled;

		/// <summary>
		/// Set by MarkRegenPending; cleared only by the draw paths right after they call
		/// RegenerateHatchLines.
		/// </summary>
		private bool regenPending;

		/// <summary>
		/// Shared pattern definition; Clone hands the same object to the copy, and SetPurged writes
		/// its isEnabled.
		/// </summary>
		private sdHatchPattern hatchPattern;

		/// <summary>
		/// Each generator run appends four corners of the extents box here, then maps them with the
		/// OCS matrix.
		/// </summary>
		private Point3DList boundsOutline;

		/// <summary>
		/// Line end points in drawing coordinates, filled by RegenerateHatchGeometry and
		/// GenerateRotatedHatchLines. ApplyMatrix transforms them and measures their first pair.
		/// </summary>
		private Point3DList hatchLines;

		private Point3DList hatchDots;

		/// <summary>
		/// Flat float buffer from RegenerateHatchLines, still in pattern space; DrawHatchPatern
		/// draws it under hatchTransform.
		/// </summary>
		private float[] hatchLineData;

		private float[] hatchDotData;

		/// <summary>
		/// Makes IsSolidPattern report true regardless of the pattern, but only once the solid flag
		/// is next recomputed.
		/// </summary>
		public bool ForceSolid;

		/// <summary>
		/// When true, RenderShaded also draws the boundary outlines before the hatch.
		/// </summary>
		public bool Boundary;

		/// <summary>
		/// Z of the first boundary point in pattern space. DrawHatchPatern translates by it inside
		/// hatchTransform, so the flat z=0 line data lands at the boundary's height.
		/// </summary>
		private double hatchElevation;

		/// <summary>
		/// Multiplier on how far generated lines reach past the extents; set to 1.0 by both
		/// constructors.
		/// </summary>
		private double lengthFactor;

		/// <summary>
		/// Inverse of the pattern-space transform from the last RegenerateHatchLines; while null,
		/// DrawHatchPatern draws no lines.
		/// </summary>
		private sdMatrix hatchTransform;

		/// <summary>
		/// Sums the area of a Polygon built from each path's point list; with no paths the result
		/// is 0.
		/// </summary>
		public double Area
		{
			get
			{
				double totalArea = 0.0;
				// Each path's area counts on its own, whatever paths lie inside it.
				for (int i = 0; i < Hatchs.Count; i++)
				{
					Polygon polygon = new Polygon(Hatchs[i].pList);
					totalArea += polygon.Area;
				}
				return totalArea;
			}
		}

		public bool Checking
		{
			get
			{
				return checkingEnabled;
			}
			set
			{
				checkingEnabled = value;
			}
		}

		public sdHatchPattern HatchPattern
		{
			get
			{
				return hatchPattern;
			}
			// The pattern is stored before IsSolidPattern runs, because that method reads
			// HatchPattern. RegenAll then marks lines pending and refreshes bounds.
			set
			{
				hatchPattern = value;
				SetSolidFlag(IsSolidPattern());
				RegenAll();
			}
		}

		public double Angle
		{
			get
			{
				return patternAngle;
			}
			// Changing the angle leaves the boundaries unchanged, so only regeneration is flagged;
			// bounds stay as they are.
			set
			{
				patternAngle = value;
				MarkRegenPending();
			}
		}

		public double Scale
		{
			get
			{
				return patternScale;
			}
			set
			{
				// Zero or negative scales are ignored, since the scale is used as a divisor;
				// like Angle, a change here marks regeneration pending.
				if (value <= 0.0)
				{
					return;
				}
				patternScale = value;
				MarkRegenPending();
			}
		}

		/// <summary>
		/// Live list; adding or removing paths through it neither marks regeneration nor updates
		/// bounds, so callers need RegenAll afterwards.
		/// </summary>
		public List<BoundaryPath> Hatchs => boundaryPaths;

		internal bool GetSolidFlag()
		{
			return solidFlag;
		}

		internal void SetSolidFlag(bool value)
		{
			solidFlag = value;
		}

		internal override bool GetPurged()
		{
			return base.GetPurged();
		}

		/// <summary>
		/// Mirrors the purge state into the shared pattern's isEnabled, so hatchPattern must
		/// already be set (the parameterless constructor leaves it null).
		/// </summary>
		internal override void SetPurged(bool value)
		{
			base.SetPurged(value);
			hatchPattern.isEnabled = value;
		}

		/// <summary>
		/// The pattern is assigned before the solid flag is computed, since IsSolidPattern reads
		/// it. Vertex slot 0 later holds the boundary center used for moving.
		/// </summary>
		public sdPolyhatch(sdHatchPattern hp)
		{
			boundaryPaths = new List<BoundaryPath>();
			patternScale = 1.0;
			boundsOutline = new Point3DList();
			hatchLines = new Point3DList();
			hatchDots = new Point3DList();
			lengthFactor = 1.0;
			VertexList = new Point3DList(2);
			hatchPattern = hp;
			SetSolidFlag(IsSolidPattern());
			Counter++;
		}

		/// <summary>
		/// Leaves hatchPattern null and the solid flag false; ReadBody or the HatchPattern setter
		/// must supply a pattern before any generation or SetPurged call.
		/// </summary>
		public sdPolyhatch()
		{
			boundaryPaths = new List<BoundaryPath>();
			patternScale = 1.0;
			boundsOutline = new Point3DList();
			hatchLines = new Point3DList();
			hatchDots = new Point3DList();
			lengthFactor = 1.0;
			VertexList = new Point3DList(2);
			Counter++;
		}

		/// <summary>
		/// A copy drag behaves exactly like a move drag of this entity.
		/// </summary>
		internal override void BeginCopyMotion(int vertexNum)
		{
			BeginMoveMotion(vertexNum);
		}

		internal override void UpdateCopyMotion(Point2D pt0)
		{
			UpdateMoveMotion(pt0);
		}

		internal override void EndCopyMotion(bool undo)
		{
			EndMoveMotion(undo);
		}

		/// <summary>
		/// A hatch adds nothing to the shared wire vertex buffers; its outlines are drawn by
		/// DrawWireframe instead.
		/// </summary>
		internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
		{
		}

		/// <summary>
		/// Wraps this hatch, its parent, its top parent and the accumulated transform in a
		/// HatchObject and queues it in the group list.
		/// </summary>
		internal override void AddToHold(SceneObjects.ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
		{
			Hatches.HatchObject hatchObject = new Hatches.HatchObject(p, topPa);
			hatchObject.pObj = this;
			hatchObject.transform = mat;
			list.Objects.Add(hatchObject);
		}

		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
		{
		}

		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
		{
		}

		internal override void CollectEntities(List<sdBase> col)
		{
			col.Add(this);
		}

		/// <summary>
		/// Registered in both the wire and shaded draw lists, so it takes part in both passes.
		/// </summary>
		internal override void ExportTo(DrawState.DrawLists p)
		{
			p.WireObjects.Add(this);
			p.ShadedObjects.Add(this);
		}

		/// <summary>
		/// Wraps the points in a new polygon path; bounds and hatch lines are not refreshed here.
		/// </summary>
		public void AddPolyPath(Point3DList tem)
		{
			BoundaryPathPoly boundaryPathPoly = new BoundaryPathPoly();
			boundaryPathPoly.AddPoints(tem);
			boundaryPaths.Add(boundaryPathPoly);
		}

		public void AddPolyPath(BoundaryPath path)
		{
			boundaryPaths.Add(path);
		}

		/// <summary>
		/// Transforms every path in place. The generators call this with a matrix and later with
		/// its inverse, so the round trip must stay paired.
		/// </summary>
		internal void TransformBoundaries(sdMatrix matrix)
		{
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				boundaryPaths[i].Transform(matrix);
			}
		}

		/// <summary>
		/// Half the extents diagonal divided by the row spacing, truncated, times two. For extents
		/// (0,0)-(6,8) and OffsetY 2: diagonal 10, half 5, (int)2.5 = 2, result 4.
		/// </summary>
		internal double CountDashesAlongSegment(double offsetX, double offsetY, double baseX, double baseY, double angle, Point3D maxPoint, Point3D minPoint)
		{
			double spacing = offsetY;
			double diagonal = maxPoint.Distance(minPoint);
			_ = (diagonal - (maxPoint.X - minPoint.X)) / 2.0;
			diagonal /= 2.0;
			minPoint.midPoint(maxPoint);
			// The cast truncates toward zero, so a partial step does not count.
			double stepCount = (int)Math.Abs(diagonal / spacing);
			return stepCount * 2.0;
		}

		/// <summary>
		/// Largest absolute OffsetY over all pattern lines, or 0 when the pattern has no lines. For
		/// offsets 0.5 and -1.25 it returns 1.25.
		/// </summary>
		internal double GetMaxPatternOffsetY()
		{
			double maxOffsetY = 0.0;
			for (int i = 0; i < hatchPattern.patternLines.Count; i++)
			{
				sdPatternLine sdPatternLine = hatchPattern.patternLines[i];
				if (Math.Abs(sdPatternLine.OffsetY) > maxOffsetY)
				{
					maxOffsetY = Math.Abs(sdPatternLine.OffsetY);
				}
			}
			return maxOffsetY;
		}

		/// <summary>
		/// Needs at least one boundary path, because index 0 seeds the extents. The box is shrunk
		/// by 1/patternScale around its center, and the result is the largest per-line count from
		/// CountDashesAlongSegment.
		/// </summary>
		internal double GetBoundaryExtent()
		{
			Point3D maxPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D minPoint = new Point3D(0.0, 0.0, 0.0);
			BoundaryPath boundaryPath = boundaryPaths[0];
			maxPoint = boundaryPath.GetFirstPoint();
			minPoint = boundaryPath.GetFirstPoint();
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				boundaryPaths[i].GetExtents(ref maxPoint, ref minPoint);
			}
			Point3D center = maxPoint.midPoint(minPoint);
			sdMatrix sdMatrix = new sdMatrix();
			sdMatrix.SetIdentity();
			// With scale 2 the box halves around its center, so a 6x8 box becomes 3x4 and each
			// count roughly halves.
			sdMatrix.Scale(1.0 / patternScale, 1.0 / patternScale, 1.0 / patternScale, center);
			sdMatrix.TransFormPts(ref minPoint);
			sdMatrix.TransFormPts(ref maxPoint);
			double extent = 0.0;
			for (int j = 0; j < hatchPattern.patternLines.Count; j++)
			{
				sdPatternLine sdPatternLine = hatchPattern.patternLines[j];
				double lineExtent = CountDashesAlongSegment(sdPatternLine.OffsetX, sdPatternLine.OffsetY, sdPatternLine.BaseX, sdPatternLine.BaseY, sdPatternLine.Angle, maxPoint, minPoint);
				if (extent < lineExtent)
				{
					extent = lineExtent;
				}
			}
			return extent;
		}

		/// <summary>
		/// ForceSolid wins outright. Otherwise exactly one pattern line whose angle, base point and
		/// offsets equal the constants below counts as solid, using exact double comparison. A null
		/// line list gives false.
		/// </summary>
		private bool IsSolidPattern()
		{
			if (ForceSolid)
			{
				return true;
			}
			if (HatchPattern.patternLines != null && HatchPattern.patternLines.Count == 1)
			{
				sdPatternLine sdPatternLine = HatchPattern.patternLines[0];
				if (sdPatternLine.Angle != 45.0)
				{
					return false;
				}
				if (sdPatternLine.BaseX == 0.0 && sdPatternLine.BaseY == 0.0 && sdPatternLine.OffsetX == 0.0 && sdPatternLine.OffsetY == 0.125)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds hatchLines and hatchDots in drawing coordinates. It gives up when there are no
		/// paths or when the extent count exceeds 1000. Raw lines are cut into dashes with
		/// GenerateSegmentsWithGaps, without intersecting them with the boundaries.
		/// </summary>
		internal bool RegenerateHatchGeometry()
		{
			if (boundaryPaths.Count == 0)
			{
				return false;
			}
			double extent = GetBoundaryExtent();
			if (extent > 1000.0)
			{
				return false;
			}
			hatchSpacing = GetMaxPatternOffsetY();
			hatchSpacing *= patternScale;
			if (boundaryPaths.Count == 0)
			{
				return false;
			}
			// Boundaries are moved into OCS-local coordinates here and restored with the OCS
			// matrix after the outline is built.
			sdMatrix oCSMatrix = GetOCSMatrix();
			sdMatrix a = oCSMatrix.Inverse();
			TransformBoundaries(a);
			BoundaryPath boundaryPath = boundaryPaths[0];
			Point3D maxPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D minPoint = new Point3D(0.0, 0.0, 0.0);
			maxPoint = boundaryPath.GetFirstPoint();
			minPoint = boundaryPath.GetFirstPoint();
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				boundaryPaths[i].GetExtents(ref maxPoint, ref minPoint);
			}
			// Every output point is flattened to this height before the world transform is
			// applied.
			double z = minPoint.z;
			Point3D center = maxPoint.midPoint(minPoint);
			double diagonal = maxPoint.Distance(minPoint);
			// Half the gap between the diagonal and the width; for a 6x8 box, (10 - 6) / 2 = 2. It
			// pads the outline box.
			double margin = (diagonal - (maxPoint.X - minPoint.X)) / 2.0;
			sdMatrix sdMatrix = new sdMatrix();
			sdMatrix.SetIdentity();
			// Shrinking the box by 1/patternScale lets the pattern's own offsets be used unscaled;
			// toWorld scales the result back by patternScale.
			sdMatrix.Scale(1.0 / patternScale, 1.0 / patternScale, 1.0 / patternScale, center);
			sdMatrix.TransFormPts(ref minPoint);
			sdMatrix.TransFormPts(ref maxPoint);
			hatchLines.Clear();
			Point3DList linePoints = new Point3DList();
			Point3DList dotPoints = new Point3DList();
			for (int i = 0; i < hatchPattern.patternLines.Count; i++)
			{
				Point3DList rawLines = new Point3DList();
				Point3DList reversedLines = new Point3DList();
				sdPatternLine sdPatternLine = hatchPattern.patternLines[i];
				double dashLength = 0.0;
				for (int j = 0; j < sdPatternLine.Dashs.Count; j++)
				{
					dashLength += Math.Abs(sdPatternLine.Dashs[j]);
				}
				// Raw lines come back as start/end pairs, so the loop below steps by two.
				GenerateDashedPatternLines(sdPatternLine.OffsetX, sdPatternLine.OffsetY, sdPatternLine.BaseX, sdPatternLine.BaseY, sdPatternLine.Angle, maxPoint, minPoint, rawLines, dashLength);
				for (int j = 0; j < rawLines.Count - 1; j += 2)
				{
					Point3D[] segment = new Point3D[2];
					segment[0] = rawLines[j];
					segment[1] = rawLines[j + 1];
					sdMath.GenerateSegmentsWithGaps(sdPatternLine.Dashs.ToArray(), segment, false, linePoints, dotPoints);
				}
				// The dash sequence reversed, used for lines traced in the opposite direction.
				double[] reversedDashes = new double[sdPatternLine.Dashs.Count];
				int writeIndex = 0;
				for (int j = sdPatternLine.Dashs.Count - 1; j >= 0; j--)
				{
					reversedDashes[writeIndex++] = sdPatternLine.Dashs[j];
				}
				for (int k = 0; k < reversedLines.Count - 1; k += 2)
				{
					Point3D[] pPts = new Point3D[2]
					{
						reversedLines[k],
						reversedLines[k + 1]
					};
					sdMath.GenerateSegmentsWithGaps(reversedDashes, pPts, false, linePoints, dotPoints);
				}
			}
			hatchLines = new Point3DList(linePoints.Count + 10);
			hatchDots.Clear();
			for (int i = 0; i < linePoints.Count; i++)
			{
				hatchLines.Add(new Point3D(linePoints._array[i].x, linePoints._array[i].y, z));
			}
			for (int i = 0; i < dotPoints.Count; i++)
			{
				hatchDots.Add(new Point3D(dotPoints._array[i].x, dotPoints._array[i].y, z));
			}
			boundsOutline.Add(new Point3D(minPoint.X - margin, minPoint.Y - margin, 0.0));
			boundsOutline.Add(new Point3D(minPoint.X - margin, maxPoint.Y + margin, 0.0));
			boundsOutline.Add(new Point3D(maxPoint.X + margin, maxPoint.Y + margin, 0.0));
			boundsOutline.Add(new Point3D(maxPoint.X + margin, minPoint.Y - margin, 0.0));
			TransformBoundaries(oCSMatrix);
			Point3D pt = new Point3D(center.x, center.Y, 0.0);
			Point3D axisEnd = new Point3D(center.x, center.Y, 10.0);
			sdMatrix toWorld = new sdMatrix();
			toWorld.SetIdentity();
			// Rotates by -patternAngle about the vertical axis through the center, then scales by
			// patternScale around the center. This undoes the pattern-space step, and the OCS
			// matrix is combined in.
			toWorld.Rotate(pt, axisEnd, -patternAngle);
			toWorld.Scale(patternScale, patternScale, patternScale, center);
			sdMatrix ocsCopy = new sdMatrix();
			// The OCS matrix array is cloned so combining it does not alter oCSMatrix, which is
			// still used for the outline and vertex below.
			ocsCopy.mat = (double[,])oCSMatrix.mat.Clone();
			toWorld.matrix4x4PreMultiply(ocsCopy.mat, toWorld.mat);
			toWorld.TransFormPts(hatchLines, hatchLines.Count);
			toWorld.TransFormPts(hatchDots, hatchDots.Count);
			oCSMatrix.TransFormPts(boundsOutline, boundsOutline.Count);
			if (VertexList.Count == 0)
			{
				VertexList.Add(new Point3D(0.0, 0.0, 0.0));
			}
			// Scaling around the center keeps the midpoint at the center, so vertex 0 is the
			// OCS-local boundary center mapped back by the OCS matrix.
			VertexList[0] = maxPoint.midPoint(minPoint);
			oCSMatrix.TransFormPts(VertexList._array);
			return true;
		}

		internal bool MarkRegenPending()
		{
			regenPending = true;
			return true;
		}

		internal bool UpdatePatternSpacing()
		{
			hatchSpacing = GetMaxPatternOffsetY();
			hatchSpacing *= patternScale;
			if (boundaryPaths.Count == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Main generator used by the draw paths. It returns false for an empty pattern, a solid
		/// pattern, or no boundaries. On success it fills hatchLineData, hatchDotData,
		/// hatchElevation and hatchTransform, and leaves the boundaries where they started.
		/// </summary>
		internal bool RegenerateHatchLines()
		{
			if (hatchPattern.patternLines.Count == 0)
			{
				return false;
			}
			solidFlag = IsSolidPattern();
			if (GetSolidFlag())
			{
				return false;
			}
			hatchSpacing = GetMaxPatternOffsetY();
			hatchSpacing *= patternScale;
			if (boundaryPaths.Count == 0)
			{
				return false;
			}
			// Pattern space: rotate by patternAngle about the z axis through the origin, then
			// scale by 1/patternScale about the origin.
			sdMatrix oCSMatrix = GetOCSMatrix();
			sdMatrix sdMatrix = oCSMatrix.Inverse();
			BoundaryPath boundaryPath = boundaryPaths[0];
			Point3D maxPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D minPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D firstPoint = boundaryPath.GetFirstPoint();
			sdMatrix.TransFormPts(ref firstPoint);
			hatchElevation = firstPoint.z;
			Point3D origin = new Point3D(0.0, 0.0, 0.0);
			Point3D pt = new Point3D(origin.x, origin.Y, origin.z);
			Point3D axisEnd = new Point3D(origin.x, origin.Y, origin.z + 10.0);
			sdMatrix toPattern = new sdMatrix();
			toPattern.SetIdentity();
			toPattern.Rotate(pt, axisEnd, patternAngle);
			toPattern.Scale(1.0 / patternScale, 1.0 / patternScale, 1.0 / patternScale, new Point3D(0.0, 0.0, 0.0));
			sdMatrix.matrix4x4PreMultiply(sdMatrix.mat, toPattern.mat);
			// From here until TransformBoundaries(fromPattern) at the end, the boundaries stay in
			// pattern space; any early exit added in between would leave them rotated and scaled.
			TransformBoundaries(toPattern);
			maxPoint = boundaryPath.GetFirstPoint();
			minPoint = boundaryPath.GetFirstPoint();
			// Rotating about z keeps z, and the uniform scale divides it by patternScale. Drawing
			// under hatchTransform multiplies it back, so the lines sit at the boundary's original
			// height.
			hatchElevation = minPoint.z;
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				boundaryPath = boundaryPaths[i];
				boundaryPath.GetExtents(ref maxPoint, ref minPoint);
				// Center and Diameter must be computed after the move into pattern space, because
				// the rejection test below uses them in that space.
				boundaryPath.ComputeCenter();
			}
			hatchLines.Clear();
			Point3DList point3DList = new Point3DList();
			Point3DList point3DList2 = new Point3DList();
			// Large initial capacity avoids repeated growth of the float buffers for dense
			// patterns.
			List<float> lineData = new List<float>(500000);
			List<float> dotData = new List<float>(500000);
			for (int i = 0; i < hatchPattern.patternLines.Count; i++)
			{
				Point3DList rawLines = new Point3DList();
				_ = new Point3DList();
				_ = new Point3DList();
				_ = new Point3DList();
				sdPatternLine sdPatternLine = hatchPattern.patternLines[i];
				List<float> dashes = new List<float>();
				// Total length of one dash period; a line with no dashes gives 0, which
				// GenerateDashedPatternLines treats as a continuous line.
				double dashLength = 0.0;
				for (int j = 0; j < sdPatternLine.Dashs.Count; j++)
				{
					dashLength += Math.Abs(sdPatternLine.Dashs[j]);
					dashes.Add((float)sdPatternLine.Dashs[j]);
				}
				GenerateDashedPatternLines(sdPatternLine.OffsetX, sdPatternLine.OffsetY, sdPatternLine.BaseX, sdPatternLine.BaseY, sdPatternLine.Angle, maxPoint, minPoint, rawLines, dashLength);
				List<float> intersections = new List<float>();
				for (int j = 0; j < rawLines.Count - 1; j += 2)
				{
					Point3D[] segment = new Point3D[2];
					try
					{
						segment[0] = rawLines[j];
						segment[1] = rawLines[j + 1];
						Line2D line2D = new Line2D(segment[0], segment[1]);
						intersections.Clear();
						float dx = (float)(line2D.EndPoint.x - line2D.StartPoint.x);
						float dy = (float)(line2D.EndPoint.y - line2D.StartPoint.y);
						float length = (float)Math.Sqrt(dx * dx + dy * dy);
						float lengthSquared = length * length;
						// Near-vertical lines (|dx| below 1e-7) use a separate intersection
						// routine.
						if (Math.Abs(dx) < 1E-07)
						{
							for (int k = 0; k < boundaryPaths.Count; k++)
							{
								boundaryPath = boundaryPaths[k];
								// Boundaries whose center lies farther from the line than their
								// Diameter are skipped without testing their edges.
								if (!(sdMath.PendDistToLine(line2D.StartPoint, boundaryPath.Center, lengthSquared, length, dx, dy) > boundaryPath.Diameter))
								{
									boundaryPath.CollectVerticalIntersections(ref segment[0], ref segment[1], intersections, ref dx, ref dy);
								}
							}
						}
						else
						{
							for (int k = 0; k < boundaryPaths.Count; k++)
							{
								boundaryPath = boundaryPaths[k];
								if (!(sdMath.PendDistToLine(line2D.StartPoint, boundaryPath.Center, lengthSquared, length, dx, dy) > boundaryPath.Diameter))
								{
									boundaryPath.CollectUniqueIntersections(ref segment[0], ref segment[1], intersections, ref dx, ref dy);
								}
							}
						}
					}
					catch (Exception)
					{
					}
					// Intersections must be in ascending order before dash generation.
					External.sdMathX.SortDoubleList(intersections);
					// Segment packed as start x, y, z then end x, y, z.
					float[] segmentCoords = new float[6];
					segmentCoords[0] = (float)segment[0].x;
					segmentCoords[1] = (float)segment[0].y;
					segmentCoords[2] = (float)segment[0].z;
					segmentCoords[3] = (float)segment[1].x;
					segmentCoords[4] = (float)segment[1].y;
					segmentCoords[5] = (float)segment[1].z;
					External.sdMathX.GeneratePatternLineExt(dashes, segmentCoords, lineData, dotData, intersections);
				}
			}
			// Arrays are snapshots handed to the renderer; the temporary lists are dropped.
			hatchLineData = lineData.ToArray();
			hatchDotData = dotData.ToArray();
			double margin = 0.0;
			boundsOutline.Add(new Point3D(minPoint.X - margin, minPoint.Y - margin, 0.0));
			boundsOutline.Add(new Point3D(minPoint.X - margin, maxPoint.Y + margin, 0.0));
			boundsOutline.Add(new Point3D(maxPoint.X + margin, maxPoint.Y + margin, 0.0));
			boundsOutline.Add(new Point3D(maxPoint.X + margin, minPoint.Y - margin, 0.0));
			sdMatrix fromPattern = new sdMatrix();
			fromPattern = toPattern.Inverse();
			// Stored as a separate inverse so the renderer can map the pattern-space buffers back
			// without rebuilding the matrix.
			hatchTransform = toPattern.Inverse();
			oCSMatrix.TransFormPts(boundsOutline, boundsOutline.Count);
			// Restores the boundaries to their coordinates from before the toPattern step;
			// subsequent calls rely on this.
			TransformBoundaries(fromPattern);
			if (VertexList.Count == 0)
			{
				VertexList.Add(new Point3D(0.0, 0.0, 0.0));
			}
			VertexList[0] = maxPoint.midPoint(minPoint);
			oCSMatrix.TransFormPts(VertexList._array);
			return true;
		}

		/// <summary>
		/// Same clipping pipeline as RegenerateHatchLines, but its results go into the caller's
		/// lists as points in drawing coordinates. Both ref lists are replaced with new ones. It
		/// leaves hatchLineData, hatchTransform and hatchElevation untouched.
		/// </summary>
		internal bool GenerateHatchPoints(ref Point3DList lineList, ref Point3DList dotList)
		{
			if (hatchPattern.patternLines.Count == 0)
			{
				return false;
			}
			solidFlag = IsSolidPattern();
			if (GetSolidFlag())
			{
				return false;
			}
			hatchSpacing = GetMaxPatternOffsetY();
			hatchSpacing *= patternScale;
			if (boundaryPaths.Count == 0)
			{
				return false;
			}
			sdMatrix oCSMatrix = GetOCSMatrix();
			sdMatrix sdMatrix = oCSMatrix.Inverse();
			BoundaryPath boundaryPath = boundaryPaths[0];
			Point3D maxPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D minPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D firstPoint = boundaryPath.GetFirstPoint();
			sdMatrix.TransFormPts(ref firstPoint);
			double z = firstPoint.z;
			Point3D origin = new Point3D(0.0, 0.0, 0.0);
			Point3D pt = new Point3D(origin.x, origin.Y, origin.z);
			Point3D axisEnd = new Point3D(origin.x, origin.Y, origin.z + 10.0);
			sdMatrix toPattern = new sdMatrix();
			toPattern.SetIdentity();
			toPattern.Rotate(pt, axisEnd, patternAngle);
			toPattern.Scale(1.0 / patternScale, 1.0 / patternScale, 1.0 / patternScale, new Point3D(0.0, 0.0, 0.0));
			sdMatrix.matrix4x4PreMultiply(sdMatrix.mat, toPattern.mat);
			TransformBoundaries(toPattern);
			maxPoint = boundaryPath.GetFirstPoint();
			minPoint = boundaryPath.GetFirstPoint();
			z = minPoint.z;
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				boundaryPath = boundaryPaths[i];
				boundaryPath.GetExtents(ref maxPoint, ref minPoint);
				boundaryPath.ComputeCenter();
			}
			lineList.Clear();
			_ = new Point3DList();
			_ = new Point3DList();
			List<float> lineData = new List<float>(500000);
			List<float> dotData = new List<float>(500000);
			for (int i = 0; i < hatchPattern.patternLines.Count; i++)
			{
				Point3DList rawLines = new Point3DList();
				_ = new Point3DList();
				_ = new Point3DList();
				_ = new Point3DList();
				sdPatternLine sdPatternLine = hatchPattern.patternLines[i];
				List<float> dashes = new List<float>();
				double dashLength = 0.0;
				for (int j = 0; j < sdPatternLine.Dashs.Count; j++)
				{
					dashLength += Math.Abs(sdPatternLine.Dashs[j]);
					dashes.Add((float)sdPatternLine.Dashs[j]);
				}
				GenerateDashedPatternLines(sdPatternLine.OffsetX, sdPatternLine.OffsetY, sdPatternLine.BaseX, sdPatternLine.BaseY, sdPatternLine.Angle, maxPoint, minPoint, rawLines, dashLength);
				List<float> intersections = new List<float>();
				for (int j = 0; j < rawLines.Count - 1; j += 2)
				{
					Point3D[] segment = new Point3D[2];
					try
					{
						segment[0] = rawLines[j];
						segment[1] = rawLines[j + 1];
						Line2D line2D = new Line2D(segment[0], segment[1]);
						intersections.Clear();
						float dx = (float)(line2D.EndPoint.x - line2D.StartPoint.x);
						float dy = (float)(line2D.EndPoint.y - line2D.StartPoint.y);
						float length = (float)Math.Sqrt(dx * dx + dy * dy);
						float lengthSquared = length * length;
						if (Math.Abs(dx) < 1E-07)
						{
							for (int k = 0; k < boundaryPaths.Count; k++)
							{
								boundaryPath = boundaryPaths[k];
								if (!(sdMath.PendDistToLine(line2D.StartPoint, boundaryPath.Center, lengthSquared, length, dx, dy) > boundaryPath.Diameter))
								{
									boundaryPath.CollectVerticalIntersections(ref segment[0], ref segment[1], intersections, ref dx, ref dy);
								}
							}
						}
						else
						{
							for (int k = 0; k < boundaryPaths.Count; k++)
							{
								boundaryPath = boundaryPaths[k];
								if (!(sdMath.PendDistToLine(line2D.StartPoint, boundaryPath.Center, lengthSquared, length, dx, dy) > boundaryPath.Diameter))
								{
									boundaryPath.CollectUniqueIntersections(ref segment[0], ref segment[1], intersections, ref dx, ref dy);
								}
							}
						}
					}
					catch (Exception)
					{
					}
					External.sdMathX.SortDoubleList(intersections);
					float[] segmentCoords = new float[6];
					segmentCoords[0] = (float)segment[0].x;
					segmentCoords[1] = (float)segment[0].y;
					segmentCoords[2] = (float)segment[0].z;
					segmentCoords[3] = (float)segment[1].x;
					segmentCoords[4] = (float)segment[1].y;
					segmentCoords[5] = (float)segment[1].z;
					External.sdMathX.GeneratePatternLineExt(dashes, segmentCoords, lineData, dotData, intersections);
				}
			}
			lineList = new Point3DList(lineData.Count / 2 + 10);
			dotList = new Point3DList(dotData.Count / 2 + 10);
			lineList.Clear();
			dotList.Clear();
			// Float pairs are expanded into points at the pattern-space height z; fromPattern then
			// restores the original height.
			External.sdMathX.ConverPoints(lineData, lineList, z);
			External.sdMathX.ConverPoints(dotData, dotList, z);
			double margin = 0.0;
			boundsOutline.Add(new Point3D(minPoint.X - margin, minPoint.Y - margin, 0.0));
			boundsOutline.Add(new Point3D(minPoint.X - margin, maxPoint.Y + margin, 0.0));
			boundsOutline.Add(new Point3D(maxPoint.X + margin, maxPoint.Y + margin, 0.0));
			boundsOutline.Add(new Point3D(maxPoint.X + margin, minPoint.Y - margin, 0.0));
			sdMatrix fromPattern = new sdMatrix();
			fromPattern = toPattern.Inverse();
			// A zero angle with scale 1 makes the inverse an identity, so the transform pass is
			// skipped.
			if (!fromPattern.IsIdentity())
			{
				fromPattern.TransFormPts(lineList, lineList.Count);
				fromPattern.TransFormPts(dotList, dotList.Count);
			}
			oCSMatrix.TransFormPts(boundsOutline, boundsOutline.Count);
			TransformBoundaries(fromPattern);
			if (VertexList.Count == 0)
			{
				VertexList.Add(new Point3D(0.0, 0.0, 0.0));
			}
			VertexList[0] = maxPoint.midPoint(minPoint);
			oCSMatrix.TransFormPts(VertexList._array);
			return true;
		}

		/// <summary>
		/// Double-precision variant that writes hatchLines and hatchDots. Every line goes through
		/// CollectIntersections without a vertical special case, and intersections are sorted with
		/// SortDashValues. GenerateDashedArcSegments then cuts the lines into dashes and dots.
		/// </summary>
		internal bool GenerateRotatedHatchLines()
		{
			if (hatchPattern.patternLines.Count == 0)
			{
				return false;
			}
			solidFlag = IsSolidPattern();
			if (GetSolidFlag())
			{
				return false;
			}
			hatchSpacing = GetMaxPatternOffsetY();
			hatchSpacing *= patternScale;
			if (boundaryPaths.Count == 0)
			{
				return false;
			}
			sdMatrix oCSMatrix = GetOCSMatrix();
			sdMatrix sdMatrix = oCSMatrix.Inverse();
			BoundaryPath boundaryPath = boundaryPaths[0];
			Point3D maxPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D minPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D firstPoint = boundaryPath.GetFirstPoint();
			sdMatrix.TransFormPts(ref firstPoint);
			double z = firstPoint.z;
			Point3D origin = new Point3D(0.0, 0.0, 0.0);
			Point3D pt = new Point3D(origin.x, origin.Y, origin.z);
			Point3D axisEnd = new Point3D(origin.x, origin.Y, origin.z + 10.0);
			sdMatrix toPattern = new sdMatrix();
			toPattern.SetIdentity();
			toPattern.Rotate(pt, axisEnd, patternAngle);
			toPattern.Scale(1.0 / patternScale, 1.0 / patternScale, 1.0 / patternScale, new Point3D(0.0, 0.0, 0.0));
			sdMatrix.matrix4x4PreMultiply(sdMatrix.mat, toPattern.mat);
			TransformBoundaries(toPattern);
			maxPoint = boundaryPath.GetFirstPoint();
			minPoint = boundaryPath.GetFirstPoint();
			z = minPoint.z;
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				boundaryPath = boundaryPaths[i];
				boundaryPath.GetExtents(ref maxPoint, ref minPoint);
				boundaryPath.ComputeCenter();
			}
			hatchLines.Clear();
			Point3DList linePoints = new Point3DList();
			Point3DList dotPoints = new Point3DList();
			for (int i = 0; i < hatchPattern.patternLines.Count; i++)
			{
				Point3DList rawLines = new Point3DList();
				_ = new Point3DList();
				_ = new Point3DList();
				_ = new Point3DList();
				sdPatternLine sdPatternLine = hatchPattern.patternLines[i];
				double dashLength = 0.0;
				for (int j = 0; j < sdPatternLine.Dashs.Count; j++)
				{
					dashLength += Math.Abs(sdPatternLine.Dashs[j]);
				}
				GenerateDashedPatternLines(sdPatternLine.OffsetX, sdPatternLine.OffsetY, sdPatternLine.BaseX, sdPatternLine.BaseY, sdPatternLine.Angle, maxPoint, minPoint, rawLines, dashLength);
				List<double> intersections = new List<double>();
				for (int j = 0; j < rawLines.Count - 1; j += 2)
				{
					Point3D[] segment = new Point3D[2]
					{
						rawLines[j],
						rawLines[j + 1]
					};
					Line2D line2D = new Line2D(segment[0], segment[1]);
					intersections.Clear();
					double dx = line2D.EndPoint.x - line2D.StartPoint.x;
					double dy = line2D.EndPoint.y - line2D.StartPoint.y;
					double length = Math.Sqrt(dx * dx + dy * dy);
					double lengthSquared = length * length;
					for (int k = 0; k < boundaryPaths.Count; k++)
					{
						boundaryPath = boundaryPaths[k];
						if (!(sdMath.PendDistToLine(line2D.StartPoint, boundaryPath.Center, lengthSquared, length, dx, dy) > boundaryPath.Diameter))
						{
							boundaryPath.CollectIntersections(ref segment[0], ref segment[1], intersections, ref dx, ref dy);
						}
					}
					// Intersections must be ascending before GenerateDashedArcSegments splits the
					// segment.
					SortDashValues(intersections);
					sdMath.GenerateDashedArcSegments(sdPatternLine.Dashs.ToArray(), segment, linePoints, dotPoints, intersections);
				}
			}
			hatchLines = new Point3DList(linePoints.Count + 10);
			hatchLines.Clear();
			hatchDots.Clear();
			for (int i = 0; i < linePoints.Count; i++)
			{
				hatchLines.Add(new Point3D(linePoints._array[i].x, linePoints._array[i].y, z));
			}
			for (int i = 0; i < dotPoints.Count; i++)
			{
				hatchDots.Add(new Point3D(dotPoints._array[i].x, dotPoints._array[i].y, z));
			}
			double margin = 0.0;
			boundsOutline.Add(new Point3D(minPoint.X - margin, minPoint.Y - margin, 0.0));
			boundsOutline.Add(new Point3D(minPoint.X - margin, maxPoint.Y + margin, 0.0));
			boundsOutline.Add(new Point3D(maxPoint.X + margin, maxPoint.Y + margin, 0.0));
			boundsOutline.Add(new Point3D(maxPoint.X + margin, minPoint.Y - margin, 0.0));
			sdMatrix fromPattern = new sdMatrix();
			fromPattern.SetIdentity();
			fromPattern.Rotate(pt, axisEnd, -patternAngle);
			fromPattern.Scale(patternScale, patternScale, patternScale, origin);
			sdMatrix ocsCopy = new sdMatrix();
			ocsCopy.mat = (double[,])oCSMatrix.mat.Clone();
			fromPattern.matrix4x4PreMultiply(ocsCopy.mat, fromPattern.mat);
			// The inverse of toPattern maps the flattened points, including their pattern-space z,
			// back to the boundaries' original frame.
			fromPattern = toPattern.Inverse();
			fromPattern.TransFormPts(hatchLines, hatchLines.Count);
			fromPattern.TransFormPts(hatchDots, hatchDots.Count);
			oCSMatrix.TransFormPts(boundsOutline, boundsOutline.Count);
			TransformBoundaries(fromPattern);
			if (VertexList.Count == 0)
			{
				VertexList.Add(new Point3D(0.0, 0.0, 0.0));
			}
			VertexList[0] = maxPoint.midPoint(minPoint);
			oCSMatrix.TransFormPts(VertexList._array);
			return true;
		}

		/// <summary>
		/// Lays out rows every offsetY around the extents center, for a count of half the diagonal
		/// over the spacing, upward and then downward. Each row is emitted as a pair running right
		/// in lines and left in mirroredLines from a start shifted by offsetX per row. Rows are
		/// then rotated by -angle and shifted by the base point.
		/// </summary>
		internal void GeneratePatternLines(double offsetX, double offsetY, double baseX, double baseY, double angle, Point3D maxPoint, Point3D minPoint, Point3DList lines, Point3DList mirroredLines)
		{
			double spacing = offsetY;
			double reach = maxPoint.Distance(minPoint);
			double margin = (reach - (maxPoint.X - minPoint.X)) / 2.0;
			reach /= 2.0;
			Point3D center = minPoint.midPoint(maxPoint);
			margin = 0.0;
			// For a 6x8 box with spacing 1: reach 5, so 5 rows up and 5 down, with the center row
			// emitted by both loops.
			double lineCount = (int)Math.Abs(reach / spacing);
			double shiftX = 0.0;
			for (int i = 0; i < lineCount; i++)
			{
				double y = center.Y + i * spacing - margin;
				double startX = center.x - margin + shiftX;
				lines.Add(new Point3D(startX, y, 0.0));
				lines.Add(new Point3D(center.x + reach, y, 0.0));
				mirroredLines.Add(new Point3D(startX, y, 0.0));
				mirroredLines.Add(new Point3D(center.x - reach, y, 0.0));
				shiftX += offsetX;
			}
			shiftX = 0.0;
			for (int i = 0; i < lineCount; i++)
			{
				double y2 = center.Y + -i * spacing - margin;
				double startX = center.x - margin + shiftX;
				lines.Add(new Point3D(startX, y2, 0.0));
				lines.Add(new Point3D(center.x + reach + margin, y2, 0.0));
				mirroredLines.Add(new Point3D(startX, y2, 0.0));
				mirroredLines.Add(new Point3D(center.x - reach, y2, 0.0));
				shiftX -= offsetX;
			}
			RotatePoints2D(center, 0.0 - angle, lines);
			RotatePoints2D(center, 0.0 - angle, mirroredLines);
			for (int i = 0; i < lines.Count; i++)
			{
				lines._array[i].x += baseX;
				lines._array[i].y += baseY;
			}
			for (int i = 0; i < mirroredLines.Count; i++)
			{
				mirroredLines._array[i].x += baseX;
				mirroredLines._array[i].y += baseY;
			}
		}

		/// <summary>
		/// Like GenerateDashedPatternLines, but reach is one diagonal times lengthFactor rather
		/// than two.
		/// </summary>
		internal void GenerateScaledPatternLines(double offsetX, double offsetY, double baseX, double baseY, double angle, Point3D maxPoint, Point3D minPoint, Point3DList lines, double dashLength)
		{
			double spacing = offsetY;
			double reach = maxPoint.Distance(minPoint);
			double margin = (reach - (maxPoint.X - minPoint.X)) / 2.0;
			reach *= lengthFactor;
			Point3D center = minPoint.midPoint(maxPoint);
			margin = 0.0;
			double lineCount = (int)Math.Abs(reach / spacing);
			// Half-length is rounded up to whole dash periods so the dash phase at startX is zero.
			// With reach 10 and period 3: (int)3.33 = 3, so halfLength is (3 + 1) * 3 = 12.
			int periodCount = (int)(reach / dashLength);
			double halfLength = (periodCount + 1) * dashLength;
			if (dashLength == 0.0)
			{
				halfLength = reach;
			}
			double shiftX = 0.0;
			for (int i = 0; i < lineCount; i++)
			{
				double y = center.Y + i * spacing - margin;
				double startX = center.x - margin + shiftX;
				lines.Add(new Point3D(startX - halfLength, y, 0.0));
				lines.Add(new Point3D(startX + halfLength, y, 0.0));
				shiftX += offsetX;
			}
			shiftX = 0.0;
			for (int i = 0; i < lineCount; i++)
			{
				double y2 = center.Y + -i * spacing - margin;
				double startX = center.x - margin + shiftX;
				lines.Add(new Point3D(startX - halfLength, y2, 0.0));
				lines.Add(new Point3D(startX + halfLength, y2, 0.0));
				shiftX -= offsetX;
			}
			RotatePoints2D(center, 0.0 - angle, lines);
			for (int i = 0; i < lines.Count; i++)
			{
				lines._array[i].x += baseX;
				lines._array[i].y += baseY;
			}
		}

		/// <summary>
		/// Produces start/end pairs for rows spaced offsetY apart, centered on the extents and
		/// reaching twice the diagonal. Rows are staggered by offsetX per row, rotated by -angle
		/// about the center and shifted by the base point. The doubled reach keeps the lines
		/// covering the boundaries after rotation.
		/// </summary>
		internal void GenerateDashedPatternLines(double offsetX, double offsetY, double baseX, double baseY, double angle, Point3D maxPoint, Point3D minPoint, Point3DList lines, double dashLength)
		{
			double spacing = offsetY;
			double reach = maxPoint.Distance(minPoint) * 2.0;
			double margin = (reach - (maxPoint.X - minPoint.X)) / 2.0;
			reach *= lengthFactor;
			Point3D center = minPoint.midPoint(maxPoint);
			margin = 0.0;
			// For a 6x8 box with spacing 1: reach 20, so 20 rows up and 20 down, with the center
			// row in both loops.
			double lineCount = (int)Math.Abs(reach / spacing);
			int periodCount = (int)(reach / dashLength);
			double halfLength = (periodCount + 1) * dashLength;
			if (dashLength == 0.0)
			{
				halfLength = reach;
			}
			// shiftX advances offsetX per row so successive rows' dashes slide along the line
			// direction.
			double shiftX = 0.0;
			for (int i = 0; i < lineCount; i++)
			{
				double y = center.Y + i * spacing - margin;
				double startX = center.x - margin + shiftX;
				lines.Add(new Point3D(startX - halfLength, y, 0.0));
				lines.Add(new Point3D(startX + halfLength, y, 0.0));
				shiftX += offsetX;
			}
			shiftX = 0.0;
			for (int i = 0; i < lineCount; i++)
			{
				double y2 = center.Y + -i * spacing - margin;
				double startX = center.x - margin + shiftX;
				lines.Add(new Point3D(startX - halfLength, y2, 0.0));
				lines.Add(new Point3D(startX + halfLength, y2, 0.0));
				shiftX -= offsetX;
			}
			// Rotation happens before the base offset, so the base point is applied in unrotated
			// pattern axes.
			RotatePoints2D(center, 0.0 - angle, lines);
			for (int i = 0; i < lines.Count; i++)
			{
				lines._array[i].x += baseX;
				lines._array[i].y += baseY;
			}
		}

		/// <summary>
		/// The copy shares the pattern object but gets its own cloned paths. Generated line buffers
		/// are not copied; the pending flag rebuilds them on first draw. UpdateBounds recomputes
		/// the copy's center and sphere.
		/// </summary>
		public override sdBase Clone()
		{
			sdPolyhatch sdPolyhatch = new sdPolyhatch(hatchPattern);
			sdPolyhatch.VertexList.Clear();
			CloneInto(sdPolyhatch);
			sdPolyhatch.patternAngle = patternAngle;
			sdPolyhatch.patternScale = patternScale;
			sdPolyhatch.SetSolidFlag(GetSolidFlag());
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath path = boundaryPaths[i];
				sdPolyhatch.boundaryPaths.Add(path.Clone());
			}
			sdPolyhatch.MarkRegenPending();
			sdPolyhatch.UpdateBounds();
			return sdPolyhatch;
		}

		/// <summary>
		/// Rotates points about the vertical axis through center using only x and y.
		/// </summary>
		internal void RotatePoints2D(Point3D center, double angle, Point3DList points)
		{
			sdMatrix sdMatrix = new sdMatrix();
			sdMatrix.SetIdentity();
			Point3D axisStart = new Point3D(center.X, center.Y, 0.0);
			Point3D pt = new Point3D(center.X, center.Y, 10.0);
			sdMatrix.Rotate(axisStart, pt, angle);
			sdMatrix.TransFormPts2D(points, points.Count);
		}

		/// <summary>
		/// Rotates the stored hatchLines about the vertical axis through center.
		/// </summary>
		internal void RotateVertices(Point3D center, double angle)
		{
			sdMatrix sdMatrix = new sdMatrix();
			sdMatrix.SetIdentity();
			Point3D axisStart = new Point3D(center.X, center.Y, 0.0);
			Point3D pt = new Point3D(center.X, center.Y, 10.0);
			sdMatrix.Rotate(axisStart, pt, angle);
			sdMatrix.TransFormPts(hatchLines, hatchLines.Count);
		}

		/// <summary>
		/// The vertex index is ignored: the whole hatch moves so vertex 0 (the boundary center)
		/// lands on the picked point. Center (5,5,0) and pick (7,5,0) give a move of (2,0,0).
		/// </summary>
		public override void SetWindowVertex(int vertexNum, Point2D pt0)
		{
			bool isPlane = true;
			Point3D point3D = ScreenToWorld(pt0, ref isPlane);
			Point3D pt = point3D - VertexList[0];
			Move(pt);
		}

		public override void SetWorldVertex(int vertexNum, Point3D point)
		{
			Point3D pt = point - VertexList[0];
			Move(pt);
		}

		/// <summary>
		/// Returns the box cached by UpdateBounds; it is stale until that runs.
		/// </summary>
		public override void GetBoundingBox(out Point3D maximun, out Point3D minimun)
		{
			maximun = maxBoundPoint;
			minimun = minBoundPoint;
		}

		internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
		{
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath boundaryPath = boundaryPaths[i];
				boundaryPath.GetWindowExtents(ref mak, ref min, render);
			}
		}

		internal override void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight, OffsetTools.BoundsProbe mostTop, OffsetTools.BoundsProbe mostBottom, sdFrustum frus)
		{
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath boundaryPath = boundaryPaths[i];
				boundaryPath.FindExtremes(mostLeft, mostRight, mostTop, mostBottom, frus);
			}
		}

		/// <summary>
		/// Concatenates every path's points into a fresh array sized to the total count.
		/// </summary>
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			Point3DList point3DList = new Point3DList();
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath boundaryPath = boundaryPaths[i];
				point3DList.AddRange(boundaryPath.GetPoints());
			}
			Allpts = new Point3D[point3DList.Count];
			Array.Copy(point3DList._array, 0, Allpts, 0, point3DList.Count);
		}

		internal void PrepareRender(IRenderer renderer)
		{
		}

		public void DrawAllObject(IRenderer render)
		{
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath boundaryPath = boundaryPaths[i];
				boundaryPath.Draw(render);
			}
		}

		/// <summary>
		/// With no paths, bounds and vertex are left as they were. A first path with points seeds
		/// the box. Otherwise the box starts inverted (max -1e6, min 1e6) so any point widens it.
		/// The sphere radius stored is the full diagonal.
		/// </summary>
		internal override void UpdateBounds()
		{
			if (boundaryPaths.Count <= 0)
			{
				return;
			}
			BoundaryPath boundaryPath = boundaryPaths[0];
			if (boundaryPath.PointCount() > 0)
			{
				maxBoundPoint = new Point3D(0.0, 0.0, 0.0);
				minBoundPoint = new Point3D(0.0, 0.0, 0.0);
				_ = maxBoundPoint.midPoint(minBoundPoint);
				maxBoundPoint = boundaryPath.GetFirstPoint();
				minBoundPoint = boundaryPath.GetFirstPoint();
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					boundaryPath = boundaryPaths[i];
					boundaryPath.GetExtents(ref maxBoundPoint, ref minBoundPoint);
				}
				middlePoint = maxBoundPoint.midPoint(minBoundPoint);
				BoundingSphereRadius = maxBoundPoint.Distance(minBoundPoint);
			}
			else
			{
				maxBoundPoint = new Point3D(0.0, 0.0, 0.0);
				minBoundPoint = new Point3D(0.0, 0.0, 0.0);
				_ = maxBoundPoint.midPoint(minBoundPoint);
				maxBoundPoint = new Point3D(-1000000.0, -1000000.0, -1000000.0);
				minBoundPoint = new Point3D(1000000.0, 1000000.0, 1000000.0);
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					boundaryPath = boundaryPaths[i];
					boundaryPath.GetExtents(ref maxBoundPoint, ref minBoundPoint);
				}
				middlePoint = maxBoundPoint.midPoint(minBoundPoint);
				BoundingSphereRadius = maxBoundPoint.Distance(minBoundPoint);
			}
			if (VertexList.Count == 0)
			{
				VertexList.Add(new Point3D(0.0, 0.0, 0.0));
			}
			// Vertex 0 tracks the center, which SetWorldVertex and SetWindowVertex use as the move
			// handle.
			VertexList[0] = middlePoint;
		}

		/// <summary>
		/// Bounds of the hatch as seen through mat, without changing the paths. TextLen is the
		/// length hatchSpacing takes after mat, measured from the transformed origin; with mat
		/// scaling by 2 and spacing 0.5 it is 1.
		/// </summary>
		internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
		{
			if (boundaryPaths.Count <= 0)
			{
				return;
			}
			UpdatePatternSpacing();
			BoundaryPath boundaryPath = boundaryPaths[0];
			Point3D maxPoint = new Point3D(0.0, 0.0, 0.0);
			_ = new Point3D(0.0, 0.0, 0.0);
			Point3D firstPoint = boundaryPath.GetFirstPoint();
			mat.TransFormPts(ref firstPoint);
			maxPoint = firstPoint;
			Point3D minPoint = firstPoint;
			Point3D pt = new Point3D(0.0, 0.0, 0.0);
			Point3D spacingVector = new Point3D(hatchSpacing, 0.0, 0.0);
			mat.TransFormPts(ref pt);
			mat.TransFormPts(ref spacingVector);
			TextLen = pt.Distance(spacingVector);
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				boundaryPath = boundaryPaths[i];
				boundaryPath.GetExtents(ref maxPoint, ref minPoint, mat);
			}
			middle = maxPoint.midPoint(minPoint);
			boundSphere = maxPoint.Distance(minPoint);
		}

		/// <summary>
		/// In-place ascending bubble sort, count passes over adjacent pairs; [3,1,2] becomes
		/// [1,2,3]. Empty and single-item lists pass through unchanged.
		/// </summary>
		internal void SortDashValues(List<double> values)
		{
			int count = values.Count;
			double swap = 0.0;
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < count - 1; j++)
				{
					if (values[j] > values[j + 1])
					{
						swap = values[j];
						values[j] = values[j + 1];
						values[j + 1] = swap;
					}
				}
			}
		}

		/// <summary>
		/// Outlines only, drawn in XOR colour for drag feedback.
		/// </summary>
		internal override void RenderOverlay(IRenderer render)
		{
			render.SetXorColor(LineColor._colorOgl);
			DrawWireframe();
		}

		/// <summary>
		/// Uses the document's active renderer; a frozen hatch draws nothing. Outlines come first,
		/// then the renderer's hatch fill.
		/// </summary>
		internal override void DrawColored(bool color)
		{
			IRenderer renderer = document.ActiveRenderer;
			if (!Frozen)
			{
				if (color)
				{
					SetMaterialColor(renderer);
				}
				DrawWireframe();
				renderer.DrawHatchFinal(this);
			}
		}

		internal void DrawOptionalColor(IRenderer renderer, bool color)
		{
			if (color)
			{
				SetMaterialColor(renderer);
			}
			DrawWireframe();
		}

		internal override void DrawBody(IRenderer render)
		{
			if (!Frozen)
			{
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					BoundaryPath boundaryPath = boundaryPaths[i];
					boundaryPath.Draw(render);
				}
			}
		}

		/// <summary>
		/// Below the renderer's too-small limit the whole hatch collapses to one point at its
		/// center.
		/// </summary>
		internal override void Draw(IRenderer render)
		{
			if (!Frozen)
			{
				if (BoundingSphereRadius < render.TooSmallLimit)
				{
					render.DrawSinglePoint(middlePoint);
				}
				else
				{
					DrawWireframe();
				}
			}
		}

		/// <summary>
		/// Widens max and mini per axis by the points of every path transformed through mat.
		/// </summary>
		internal override void ExpandBoundsTransformed(ref Point3D max, ref Point3D mini, sdMatrix mat)
		{
			Point3DList point3DList = new Point3DList();
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath boundaryPath = boundaryPaths[i];
				point3DList.AddRange(boundaryPath.pList);
			}
			Point3D[] array = point3DList._array;
			mat.TransFormPts(point3DList, point3DList.Count);
			for (int j = 0; j < point3DList.Count; j++)
			{
				if (max.x < array[j].x)
				{
					max.x = array[j].x;
				}
				else if (mini.x > array[j].x)
				{
					mini.x = array[j].x;
				}
				if (max.y < array[j].y)
				{
					max.y = array[j].y;
				}
				else if (mini.y > array[j].y)
				{
					mini.y = array[j].y;
				}
				if (max.z < array[j].z)
				{
					max.z = array[j].z;
				}
				else if (mini.z > array[j].z)
				{
					mini.z = array[j].z;
				}
			}
		}

		/// <summary>
		/// Solid hatches, or spacing below half the renderer's SmallLimitHatch, draw only the
		/// boundary paths. With limit 0.4 and spacing 0.1, 0.1 &lt; 0.2 selects that branch.
		/// Otherwise pending lines are regenerated and the float buffers are drawn through
		/// hatchTransform.
		/// </summary>
		public void DrawHatchPatern(IRenderer render)
		{
			if (GetSolidFlag() || hatchSpacing < render.SmallLimitHatch / 2.0)
			{
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					BoundaryPath boundaryPath = boundaryPaths[i];
					boundaryPath.Draw(render);
				}
				return;
			}
			if (regenPending)
			{
				RegenerateHatchLines();
				regenPending = false;
			}
			Counter++;
			if (hatchTransform != null)
			{
				// Push/pop keeps the pattern-space transform and elevation from leaking into later
				// draws.
				render.PushMatrix();
				render.MultMatrix44(hatchTransform.mat);
				render.Translate(0.0, 0.0, hatchElevation);
				render.DrawLines(hatchLineData, hatchDotData);
				render.PopMatrix();
			}
		}

		/// <summary>
		/// IsVisibleIn may run a deferred Regen before the frustum test; tiny hatches become one
		/// point, the rest go to the renderer's DrawHatchFinal.
		/// </summary>
		internal override void RenderGeometry(IRenderer render)
		{
			if (!Frozen && IsVisibleIn(render))
			{
				render.SetXORBackgroundColor(LineColor._colorOgl);
				if (BoundingSphereRadius < render.TooSmallLimit)
				{
					render.DrawSinglePoint(middlePoint);
				}
				else if (GetSolidFlag() || hatchSpacing < render.TooSmallLimit)
				{
					render.DrawHatchFinal(this);
				}
				else
				{
					render.DrawHatchFinal(this);
				}
			}
		}

		/// <summary>
		/// Runs a deferred Regen first, then tests the center and bounding radius against the
		/// frustum. The result is recorded in DispStatus, and OnCullPass runs only on pass.
		/// </summary>
		internal override bool IsVisibleIn(IRenderer render)
		{
			if (needsRegen)
			{
				needsRegen = false;
				Regen();
			}
			if (!render.Frustum.SphereInFrustum((float)middlePoint.x, (float)middlePoint.y, (float)middlePoint.Z, (float)BoundingSphereRadius))
			{
				InteractionAttributes.DispStatus = DisplayStatus.fail;
				return false;
			}
			OnCullPass();
			InteractionAttributes.DispStatus = DisplayStatus.pass;
			return true;
		}

		/// <summary>
		/// The checking branch skips the frozen and visibility tests and the colour handling. The
		/// normal branch picks a level of detail by size: a point, boundaries only, fill without
		/// line regeneration, or regenerate then fill.
		/// </summary>
		internal override void RenderShaded(IRenderer render)
		{
			if (checkingEnabled)
			{
				DrawWireframe();
				if (regenPending)
				{
					RegenerateHatchLines();
					regenPending = false;
				}
				render.DrawLines(hatchLines, hatchDots);
			}
			else
			{
				if (Frozen || !IsVisibleIn(render))
				{
					return;
				}
				// Colors with alpha below 1 use the 3D color path, which must be closed with
				// End3DColor after drawing, including on the early return for tiny hatches.
				if (LineColor._colorOgl[3] != 1f)
				{
					render.Start3DColor(LineColor._colorOgl);
				}
				else
				{
					render.Set2DColor(LineColor._colorOgl);
				}
				if (BoundingSphereRadius < render.SmallLimitHatch)
				{
					render.DrawSinglePoint(middlePoint);
					if (LineColor._colorOgl[3] != 1f)
					{
						render.End3DColor(LineColor._colorOgl);
					}
					return;
				}
				else
				{
					if (regenPending)
					{
						// Refreshing the spacing keeps the comparison with SmallLimitHatch below
						// current after an angle or scale change, without rebuilding lines.
						_ = UpdatePatternSpacing();
					}
					if (Boundary)
					{
						DrawWireframe();
					}
					// Hatches smaller than the pattern limit draw only their boundary paths, never
					// generating lines.
					if (BoundingSphereRadius < render.SmallLimitHatchPattern)
					{
						for (int i = 0; i < boundaryPaths.Count; i++)
						{
							BoundaryPath boundaryPath = boundaryPaths[i];
							boundaryPath.Draw(render);
						}
					}
					else if (GetSolidFlag() || hatchSpacing < render.SmallLimitHatch)
					{
						render.DrawHatchFinal(this);
					}
					else
					{
						if (regenPending)
						{
							RegenerateHatchLines();
							regenPending = false;
						}
						render.DrawHatchFinal(this);
					}
				}
				if (LineColor._colorOgl[3] != 1f)
				{
					render.End3DColor(LineColor._colorOgl);
				}
			}
		}

		internal override void DrawHighlight(IRenderer render)
		{
		}

		/// <summary>
		/// Draws each path's outline with the document's active renderer; frozen hatches draw
		/// nothing.
		/// </summary>
		internal override void DrawWireframe()
		{
			IRenderer renderer = document.ActiveRenderer;
			if (!Frozen)
			{
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					BoundaryPath boundaryPath = boundaryPaths[i];
					boundaryPath.DrawOutline(renderer);
				}
			}
		}

		/// <summary>
		/// Uses the 2D colour call regardless of alpha.
		/// </summary>
		public void DrawShadedObj(IRenderer render)
		{
			render.Set2DColor(LineColor._colorOgl);
			render.DrawHatchFinal(this);
		}

		/// <summary>
		/// With no paths, the origin is returned rather than failing.
		/// </summary>
		public override Point3D GetFirstPoint()
		{
			if (boundaryPaths.Count < 1)
			{
				return new Point3D(0.0, 0.0, 0.0);
			}
			BoundaryPath boundaryPath = boundaryPaths[0];
			return boundaryPath.GetFirstPoint();
		}

		/// <summary>
		/// Swaps in the caller's spacing so DrawHatchFinal sees it, then restores the stored value.
		/// </summary>
		internal void DrawHatchWithSpacing(IRenderer renderer, double maxNumHatch)
		{
			if (Frozen)
			{
				return;
			}
			double savedSpacing = hatchSpacing;
			hatchSpacing = maxNumHatch;
			renderer.DrawHatchFinal(this);
			hatchSpacing = savedSpacing;
		}

		internal void DrawBoundaryWithSpacing(IRenderer renderer, double maxNumHatch)
		{
			if (!Frozen)
			{
				double savedSpacing = hatchSpacing;
				hatchSpacing = maxNumHatch;
				DrawWireframe();
				hatchSpacing = savedSpacing;
			}
		}

		/// <summary>
		/// Every path must be fully inside; with no paths the result is true.
		/// </summary>
		internal override bool IsAllPointsInFrustum(sdFrustumClass frus)
		{
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				if (!boundaryPaths[i].IsInsideFrustum(frus))
				{
					return false;
				}
			}
			return true;
		}

		internal void DrawBoundaryPathsPlain(IRenderer renderer)
		{
			if (!Frozen)
			{
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					BoundaryPath boundaryPath = boundaryPaths[i];
					boundaryPath.Draw(renderer);
				}
			}
		}

		internal override bool IsSphereInFrustum(sdFrustumClass frus)
		{
			return base.IsSphereInFrustum(frus);
		}

		/// <summary>
		/// Writes a type tag and version 1, then the base data, pattern name, solid flag, angle,
		/// scale, path count and each path. ReadBody must read these fields in the same order.
		/// </summary>
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(21714));
			int version = 1;
			writer.Write(version);
			base.Serialize(writer);
			writer.Write(hatchPattern.patternName);
			writer.Write(GetSolidFlag());
			writer.Write(patternAngle);
			writer.Write(patternScale);
			writer.Write(boundaryPaths.Count);
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				boundaryPaths[i].Serialize(writer);
			}
		}

		/// <summary>
		/// Starts at the version integer, not at the tag Serialize writes first; any version other
		/// than 1 throws.
		/// </summary>
		public override void Deserialize(BinaryReader reader)
		{
			int version = reader.ReadInt32();
			if (version != 1)
			{
				throw new Exception(Resources.StringTable.GetString2(16));
			}
			base.Deserialize(reader);
			ReadBody(reader);
		}

		/// <summary>
		/// A pattern name not found in the document falls back to the document's first pattern. The
		/// solid flag is taken from the stream rather than recomputed. Each path's tag picks the
		/// path type to read.
		/// </summary>
		private void ReadBody(BinaryReader reader)
		{
			string text = reader.ReadString();
			sdHatchPattern foundPattern = document.HatchPatterns.Find(text);
			hatchPattern = ((foundPattern != null) ? foundPattern : document.HatchPatterns.hatchPatternList[0]);
			SetSolidFlag(reader.ReadBoolean());
			patternAngle = reader.ReadDouble();
			patternScale = reader.ReadDouble();
			int pathCount = reader.ReadInt32();
			for (int i = 0; i < pathCount; i++)
			{
				string pathTag = reader.ReadString();
				if (pathTag == Resources.StringTable.GetString2(20708))
				{
					Hatching2.HatchBoundaryPath hatchBoundaryPath = new Hatching2.HatchBoundaryPath();
					hatchBoundaryPath.Deserialize(reader);
					boundaryPaths.Add(hatchBoundaryPath);
				}
				else if (pathTag == Resources.StringTable.GetString2(20672))
				{
					BoundaryPathPoly boundaryPathPoly = new BoundaryPathPoly();
					boundaryPathPoly.Deserialize(reader);
					boundaryPaths.Add(boundaryPathPoly);
				}
			}
			// Loading ends by flagging regeneration and rebuilding bounds, as RegenAll does.
			MarkRegenPending();
			UpdateBounds();
		}

		/// <summary>
		/// Writes a DXF HATCH entity; nothing is written when there are no boundaries. The
		/// extrusion direction comes from the OCS points. Boundaries are written in OCS
		/// coordinates, and pattern data follows only for non-solid hatches.
		/// </summary>
		internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
		{
			if (boundaryPaths.Count == 0)
			{
				return;
			}
			dw.WriteStringValue(0, Resources.StringTable.GetString2(12588));
			dw.WriteHandle(EntityId);
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
			}
			_ = PenWidth;
			dw.WriteStringValue(8, LayerName);
			WriteDxfCommon(sw, dw);
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, Resources.StringTable.GetString2(21740));
			}
			// Extrusion vector from OCS point 3 to point 2, normalized; GetMatrixDxf builds the
			// OCS from it and its inverse maps drawing coordinates into OCS.
			Point3D point3D = ocsPoints[2] - ocsPoints[3];
			point3D.Normalize();
			BoundaryPath boundaryPath = boundaryPaths[0];
			sdMatrix sdMatrix = new sdMatrix();
			sdMath.GetMatrixDxf(point3D, sdMatrix);
			sdMatrix toOcs = sdMatrix.Inverse();
			Point3D firstPoint = boundaryPath.GetFirstPoint();
			toOcs.TransFormPts(ref firstPoint);
			// Elevation point: x and y zero, z the first boundary point's OCS height.
			dw.WriteDoubleValue(10, 0.0);
			dw.WriteDoubleValue(20, 0.0);
			dw.WriteDoubleValue(30, firstPoint.Z);
			// Invariant culture keeps a dot decimal separator in the extrusion components whatever
			// the system locale.
			dw.WriteStringValue(210, point3D.x.ToString(System.Globalization.CultureInfo.InvariantCulture));
			dw.WriteStringValue(220, point3D.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
			dw.WriteStringValue(230, point3D.z.ToString(System.Globalization.CultureInfo.InvariantCulture));
			dw.WriteStringValue(2, hatchPattern.Name);
			_ = hatchPattern.Name.ToLower();
			if (GetSolidFlag())
			{
				dw.WriteIntValue(70, 1);
			}
			else
			{
				dw.WriteIntValue(70, 0);
			}
			dw.WriteIntValue(71, 0);
			dw.WriteIntValue(91, boundaryPaths.Count);
			bool transformPaths = false;
			transformPaths = true;
			if (transformPaths)
			{
				// Paths are moved into OCS in place for writing and moved back with sdMatrix
				// afterwards.
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					BoundaryPath path = boundaryPaths[i];
					path.Transform(toOcs);
				}
			}
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath path = boundaryPaths[i];
				path.WriteDxf(sw, dw);
			}
			if (transformPaths)
			{
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					BoundaryPath path = boundaryPaths[i];
					path.Transform(sdMatrix);
				}
			}
			// Hatch style 0 and pattern type 1 (predefined), per the DXF HATCH group codes.
			dw.WriteIntValue(75, 0);
			dw.WriteIntValue(76, 1);
			if (!GetSolidFlag())
			{
				// The OCS x axis, from point 3 to point 0, is measured inside the OCS, and its
				// angle is added to patternAngle for group 52.
				Point3D xAxis = ocsPoints[0] - ocsPoints[3];
				toOcs.TransFormPts(ref xAxis);
				double xAxisAngle = sdMath.FindAngle(xAxis);
				dw.WriteDoubleValue(52, patternAngle + xAxisAngle);
				dw.WriteDoubleValue(41, patternScale);
				dw.WriteIntValue(77, 0);
				hatchPattern.ExportLines(sw, dw, this, xAxisAngle);
			}
			// Zero seed points follow.
			dw.WriteIntValue(98, 0);
		}

		/// <summary>
		/// Disposes each boundary path and drops every list; the pattern is only dereferenced
		/// because other hatches may share it.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			hatchPattern = null;
			if (boundsOutline != null)
			{
				boundsOutline.Clear();
			}
			boundsOutline = null;
			if (hatchLines != null)
			{
				hatchLines.Clear();
			}
			hatchLines = null;
			if (hatchDots != null)
			{
				hatchDots.Clear();
			}
			hatchDots = null;
			if (boundaryPaths != null)
			{
				for (int i = 0; i < boundaryPaths.Count; i++)
				{
					BoundaryPath boundaryPath = boundaryPaths[i];
					boundaryPath.Dispose();
					boundaryPath = null;
				}
				boundaryPaths.Clear();
			}
			boundaryPaths = null;
		}

		/// <summary>
		/// Flags line regeneration and refreshes bounds, center and vertex 0 immediately.
		/// </summary>
		public void RegenAll()
		{
			MarkRegenPending();
			UpdateBounds();
		}

		/// <summary>
		/// Builds a translation and applies it through ApplyMatrix, then UpdateBounds moves vertex
		/// 0 with the hatch.
		/// </summary>
		public override void Move(Point3D t)
		{
			sdMatrix sdMatrix = new sdMatrix();
			sdMatrix.SetIdentity();
			sdMatrix.Translate(t.X, t.Y, t.Z);
			ApplyMatrix(sdMatrix);
			UpdateBounds();
		}

		/// <summary>
		/// Transforms the paths and stored hatchLines in place. hatchSpacing is scaled by how much
		/// the first line pair's length changed: a length going from 2 to 4 doubles it. With two or
		/// fewer points, or a zero length, the spacing stays as it was.
		/// </summary>
		public override void ApplyMatrix(sdMatrix matrix)
		{
			double lengthBefore = 0.0;
			double lengthAfter = 0.0;
			if (hatchLines.Count > 2)
			{
				Point3D point3D = hatchLines[0];
				lengthBefore = point3D.Distance(hatchLines[1]);
			}
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath boundaryPath = boundaryPaths[i];
				boundaryPath.Transform(matrix);
			}
			matrix.TransFormPts(hatchLines, hatchLines.Count);
			base.ApplyMatrix(matrix);
			if (hatchLines.Count > 2)
			{
				lengthAfter = hatchLines[0].Distance(hatchLines[1]);
			}
			if (lengthBefore != 0.0 && lengthAfter != 0.0)
			{
				double ratio = lengthAfter / lengthBefore;
				hatchSpacing *= ratio;
			}
		}

		public void ReComputeFaceAndVertexNormal()
		{
		}

		/// <summary>
		/// Widens the given box by every path's extents.
		/// </summary>
		internal override void ExpandBounds(ref Point3D max, ref Point3D mini)
		{
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath boundaryPath = boundaryPaths[i];
				boundaryPath.GetExtents(ref max, ref mini);
			}
		}

		/// <summary>
		/// Each path with n points contributes n-1 culling lines between consecutive points.
		/// </summary>
		internal override FrustumCulling.FrustumCullShape CreateCullInfo()
		{
			FrustumCulling.FrustumCullShape cullShape = new FrustumCulling.FrustumCullShape();
			for (int i = 0; i < boundaryPaths.Count; i++)
			{
				BoundaryPath boundaryPath = boundaryPaths[i];
				Point3DList points = boundaryPath.GetPoints();
				for (int j = 0; j < points.Count - 1; j++)
				{
					cullShape.Lines.Add(new CullingLines.LineItem(points[j], points[j + 1]));
				}
			}
			return cullShape;
		}

		/// <summary>
		/// Runs once per application domain before first use; LicenseManager.Validate throws a
		/// LicenseException when no valid license is granted.
		/// </summary>
		static sdPolyhatch()
		{
			LicenseManager.Validate(typeof(sdPolyhatch));
		}
	}
}
