/*
 * Represents a construction line, an unbounded line through a base point, within the scene-object
 * framework of sdBase. VertexList holds the base point at index 0 and two handle points placed on
 * opposite sides of it a fixed on-screen distance away. extentPoints holds two far-off points
 * along the same line, and most drawing, bounds, culling and dash-pattern code uses them in place
 * of the vertices. Regen goes through GenEndPoint to rebuild both handles and extents. Vertex
 * edits, deserialization and cloning each end in a regen, so the extents follow the base point and
 * direction.
 */
namespace norvoTia.Objects
{
	using norvoTia.Frustum;
	using norvoTia.External.External;
	using norvoTia.External.Rendering;
	using norvoTia.Interface;
	using norvoTia.Objects;
	using norvoTia.sdGeometry;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using Drawing.Lines;
	using CullingLines;
	using ConstructionLines;
	using Export;
	using FrustumCulling;
	using SceneObjects;
	using DrawState;

	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class sdConstructionLine : sdBase, IUnlitGeometry, IUnLitSingleRender, IDynamicVertex
	{
		/// <summary>
		/// The two distant points that stand in for the infinite line when drawing, bounding and
		/// culling; they stay at the origin until GenEndPoint or UpdateFromVertex fills them.
		/// </summary>
		private Point3DList extentPoints;
		/// <summary>
		/// Shared across all instances: both constructors and OnSelected increment it.
		/// </summary>
		public static int Counter;

		public Point3D BasePoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Index 0 is the base; moving it through SetWorldVertex shifts the whole line.
				return base.VertexList[0];
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public Point3D SecondPoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.VertexList[1];
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		static sdConstructionLine()
		{
			// Runs once, before first use of the type; LicenseManager.Validate throws if no valid
			// license is granted, so no instance can be made without one.
			LicenseManager.Validate(typeof(sdConstructionLine));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdConstructionLine(Point3D v0, Point3D v1)
		{
			extentPoints = new Point3DList(2);
			Counter++;
			// Three slots: base, one handle, and a second handle that starts at the origin and
			// gets its real position from Regen.
			base.VertexList = new Point3DList(3);
			base.VertexList.Add(v0);
			base.VertexList.Add(v1);
			base.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
			extentPoints.Add(new Point3D(0.0, 0.0, 0.0));
			extentPoints.Add(new Point3D(0.0, 0.0, 0.0));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sdConstructionLine()
		{
			extentPoints = new Point3DList(2);
			// Leaves VertexList empty, so it must be filled before Regen, which reads indices 0 to
			// 2.
			base.VertexList = new Point3DList(2);
			Counter++;
			extentPoints.Add(new Point3D(0.0, 0.0, 0.0));
			extentPoints.Add(new Point3D(0.0, 0.0, 0.0));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			// Copies every stored vertex, handles included; when the backing array is null, Allpts
			// is left as passed in.
			if (base.VertexList._array != null)
			{
				Allpts = new Point3D[base.VertexList.Count];
				Array.Copy(base.VertexList._array, 0, Allpts, 0, base.VertexList.Count);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendMidPoints(Point3DList pList)
		{
			// The midpoint snap of an infinite line is the midpoint of the base and the first handle.
			Point3D midPoint = base.VertexList[0].midPoint(base.VertexList[1]);
			pList.Add(midPoint);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AddSnapPoints(sdSelectBase pObj, List<SnapPoint> pList)
		{
			Point3D point3D;
			// Each line-like case intersects the segment from the base to the first handle with
			// the other object's segment; the flag marks an apparent rather than a true
			// intersection and picks the snap type.
			if (pObj is sdLine)
			{
				point3D = new Point3D(0);
				sdLine sdLine = pObj as sdLine;
				if (sdLine.VertexList == null)
				{
					return;
				}
				bool isApparent = false;
				if (sdMath.LineSegmentIntersectionWithFlag(base.VertexList[0], base.VertexList[1], sdLine.VertexList[0], sdLine.VertexList[1], ref point3D, out isApparent))
				{
					OSnapType snapType = OSnapType.intersection;
					if (isApparent)
					{
						snapType = OSnapType.Apparentintersect;
					}
					pList.Add(new SnapPoint(point3D, snapType));
				}
				return;
			}
			if (pObj is sdCircle)
			{
				(pObj as sdBase).AddSnapPoints(this, pList);
				return;
			}
			if (pObj is ArcEntity)
			{
				(pObj as sdBase).AddSnapPoints(this, pList);
				return;
			}
			if (pObj is sdSelectLine)
			{
				point3D = new Point3D(0);
				sdSelectLine sdSelectLine = pObj as sdSelectLine;
				bool isApparent = false;
				if (sdMath.LineSegmentIntersectionWithFlag(base.VertexList[0], base.VertexList[1], sdSelectLine.Endpoints[0], sdSelectLine.Endpoints[1], ref point3D, out isApparent))
				{
					OSnapType snapType = OSnapType.intersection;
					if (isApparent)
					{
						snapType = OSnapType.Apparentintersect;
					}
					pList.Add(new SnapPoint(point3D, snapType));
				}
				return;
			}
			if (pObj is LineHoldObject)
			{
				point3D = new Point3D(0);
				LineHoldObject lineHoldObject = pObj as LineHoldObject;
				sdLine heldLine = lineHoldObject.pObj as sdLine;
				Point3D[] array = new Point3D[2];
				array[0] = heldLine.VertexList[0];
				array[1] = heldLine.VertexList[1];
				// The held line is moved into display coordinates before intersecting, so the snap
				// point agrees with where the held copy is drawn.
				lineHoldObject.GetDisplayMatrix().TransFormPts(array);
				bool isApparent = false;
				if (sdMath.LineSegmentIntersectionWithFlag(base.VertexList[0], base.VertexList[1], array[0], array[1], ref point3D, out isApparent))
				{
					OSnapType snapType = OSnapType.intersection;
					if (isApparent)
					{
						snapType = OSnapType.Apparentintersect;
					}
					pList.Add(new SnapPoint(point3D, snapType));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void OnSelected()
		{
			Counter++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void NotifyChanged()
		{
			// Without a pattern the line is drawn solid and no dash cache is kept.
			if (LineTypePtr.linePattern == null)
			{
				base.ClearLineCache();
				return;
			}
			Point3DList startPoints = new Point3DList();
			Point3DList endPoints = new Point3DList();
			// Works on a copy so the shared pattern isn't scaled in place; for example, pattern
			// entries 0.5 and -0.25 with LineTypeScale 2 and a document scale of 1 become 1.0 and
			// -0.5.
			double[] array = new double[LineTypePtr.linePattern.Length];
			Array.Copy(LineTypePtr.linePattern, array, LineTypePtr.linePattern.Length);
			for (int i = 0; i < array.Length; i++)
			{
				array[i] *= LineTypeScale * document.gLineTypeScale;
			}
			// Dashes are laid out between the two extent points, so the cache depends on the
			// extents being current when this runs.
			sdMath.GenerateStraightPatternLine(array, extentPoints, false, startPoints, endPoints);
			lineStartPoints = new Point3D[startPoints.Count];
			Array.Copy(startPoints._array, lineStartPoints, startPoints.Count);
			lineEndPoints = new Point3D[endPoints.Count];
			Array.Copy(endPoints._array, lineEndPoints, endPoints.Count);
			startPoints.Clear();
			startPoints = null;
			endPoints.Clear();
			endPoints = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawGripOverlay(IRenderer render)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CopyVerticesTo(Point3DList pList)
		{
			// Hands out only the base and first handle, unlike CollectPointArray, which also
			// copies the second handle.
			pList.Add(base.VertexList[0]);
			pList.Add(base.VertexList[1]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderOverlay(IRenderer render)
		{
			render.SetXorColor(LineColor._colorOgl);
			render.DrawLine(extentPoints, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer render)
		{
			if (base.Frozen)
			{
				return;
			}
			if (base.BoundingSphereRadius < render.TooSmallLimit)
			{
				// When the bounding sphere is below the renderer's size limit, a single point at
				// middlePoint stands in for the line.
				render.DrawSinglePoint(middlePoint);
			}
			else
			{
				render.DrawLine(extentPoints, false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderGeometry(IRenderer render)
		{
			if (!base.Frozen && IsVisibleIn(render))
			{
				render.SetXORBackgroundColor(LineColor._colorOgl);
				DrawWithWidth(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void Draw(IRenderer render)
		{
			if (!base.Frozen)
			{
				if (base.BoundingSphereRadius < render.TooSmallLimit)
				{
					render.DrawSinglePoint(middlePoint);
				}
				else
				{
					// Unlike DrawBody, this draws through the vertex list, from handle to handle,
					// and not through the far extents.
					render.DrawLine(base.VertexList, false);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawColored(bool color)
		{
			IRenderer right = document.ActiveRenderer;
			if (base.Frozen)
			{
				return;
			}
			SetDrawColors(right);
			DrawWithWidth(right);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderShaded(IRenderer render)
		{
			if (!base.Frozen && IsVisibleIn(render))
			{
				SetDrawColors(render);
				DrawWithWidth(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawHighlight(IRenderer render)
		{
			if (!base.Frozen)
			{
				DrawWithWidth(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWireframe()
		{
			if (base.Frozen)
			{
				return;
			}
			IRenderer right = document.ActiveRenderer;
			// A dashed line type draws the cached dash segments built in NotifyChanged; otherwise
			// one solid line spans the extents.
			if (LineTypePtr.linePattern != null)
			{
				DrawLineCache(right);
			}
			else
			{
				right.DrawLine(extentPoints, false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsSphereInFrustum(sdFrustumClass frus)
		{
			return base.IsSphereInFrustum(frus);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void UpdateBounds()
		{
			// Bounds come from the extents, so the bounding sphere covers the whole drawn length
			// and not just the handles.
			UpdateBounds(extentPoints);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExportTo(DrawLists p)
		{
			p.WireObjects.Add(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawWithWidth(IRenderer a)
		{
			// The width is only changed when it is above 1, and it is set back to 1 afterwards so
			// later lines don't inherit it.
			if (PenWidth > 1f)
			{
				a.SetLineWidth(PenWidth);
			}
			a.DrawLine(extentPoints, false);
			if (PenWidth > 1f)
			{
				a.SetLineWidth(1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
		{
			// Transforms a copy so the stored vertices are left unmoved.
			Point3DList point3DList = new Point3DList(base.VertexList);
			mat.TransFormPts(point3DList, point3DList.Count);
			maxBoundPoint.x = point3DList[0].x;
			maxBoundPoint.y = point3DList[0].y;
			maxBoundPoint.z = point3DList[0].z;
			minBoundPoint.x = point3DList[0].x;
			minBoundPoint.y = point3DList[0].y;
			minBoundPoint.z = point3DList[0].z;
			for (int i = 1; i < point3DList.Count; i++)
			{
				// An else-if is enough here: min never exceeds max, so a value that raises max
				// can't also lower min.
				if (maxBoundPoint.x < point3DList[i].x)
				{
					maxBoundPoint.x = point3DList[i].x;
				}
				else if (minBoundPoint.x > point3DList[i].x)
				{
					minBoundPoint.x = point3DList[i].x;
				}
				if (maxBoundPoint.y < point3DList[i].y)
				{
					maxBoundPoint.y = point3DList[i].y;
				}
				else if (minBoundPoint.y > point3DList[i].y)
				{
					minBoundPoint.y = point3DList[i].y;
				}
				if (maxBoundPoint.z < point3DList[i].z)
				{
					maxBoundPoint.z = point3DList[i].z;
				}
				else if (minBoundPoint.z > point3DList[i].z)
				{
					minBoundPoint.z = point3DList[i].z;
				}
			}
			// The sphere is centred on the box centre and reaches its max corner; for a box from
			// (0,0,0) to (2,2,1) the centre is (1,1,0.5) and the radius 1.5.
			middle = maxBoundPoint.midPoint(minBoundPoint);
			boundSphere = middle.Distance(maxBoundPoint);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(21112));
			// Version number read back by Deserialize; only 1 is accepted there.
			int value = 1;
			writer.Write(value);
			base.Serialize(writer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Deserialize(BinaryReader reader)
		{
			switch (reader.ReadInt32())
			{
				case 1:
					DeserializeVersion1(reader);
					break;
				default:
					throw new Exception(Resources.StringTable.GetString2(16));
			}
			// Serialized data holds no usable extents, so the line is regenerated after reading.
			Regen();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeserializeVersion1(BinaryReader a)
		{
			base.Deserialize(a);
			extentPoints.Clear();
			// Resets the extents to two placeholder points; the Regen that follows Deserialize
			// sets their real positions.
			extentPoints.Add(new Point3D(0.0, 0.0, 0.0));
			extentPoints.Add(new Point3D(0.0, 0.0, 0.0));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
		{
			Point3D axisZ = AxisZ;
			axisZ.Normalize();
			dw.WriteStringValue(0, Resources.StringTable.GetString2(12518));
			base.WriteDxfBody(sw, dw);
			// The subclass marker is only written when the DXF writer reports a version that
			// supports it.
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, Resources.StringTable.GetString2(21152));
			}
			dw.WriteDoubleValue(10, base.VertexList[0].X);
			dw.WriteDoubleValue(20, base.VertexList[0].Y);
			dw.WriteDoubleValue(30, base.VertexList[0].Z);
			// The line is written as a base point (codes 10/20/30) and a unit direction (codes
			// 11/21/31) from base to first handle, so the handle distance is not kept.
			Point3D point3D = base.VertexList[1] - base.VertexList[0];
			point3D.Normalize();
			dw.WriteDoubleValue(11, point3D.X);
			dw.WriteDoubleValue(21, point3D.Y);
			dw.WriteDoubleValue(31, point3D.Z);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenEndPoint()
		{
			// Runs along the line from the base through the first handle; extents sit at
			// parameters -10000 and 10000.
			Line3D line3D = new Line3D(base.VertexList[0], base.VertexList[1]);
			extentPoints[0] = line3D.GetPoint(-10000.0);
			extentPoints[1] = line3D.GetPoint(10000.0);
			Point3D windowPointEx = document.ActiveRenderer.GetWindowPointEx(base.VertexList[0], document.ActiveView);
			// A point 50 pixels to the right of the base in window space, mapped back to world
			// space, gives how far the handles sit from the base, so they keep a fixed on-screen
			// spacing at any zoom.
			Point3D worldPoint = document.ActiveRenderer.GetWorldPoint(new Point3D(windowPointEx.x + 50.0, windowPointEx.y, windowPointEx.z));
			double distance = worldPoint.Distance(base.VertexList[0]);
			// The distance is divided by the line length before it goes to GetPoint, and the two
			// handles take opposite signs, so they fall on either side of the base.
			base.VertexList[1] = line3D.GetPoint((0.0 - distance) / line3D.Length);
			base.VertexList[2] = line3D.GetPoint(distance / line3D.Length);
			base.Regen();
			// Cleared after base.Regen so the line isn't flagged for another regen right after
			// being rebuilt.
			needsRegen = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateFromVertex(int index)
		{
			// The direction comes from the base to the vertex just moved, and the extents here sit
			// at parameters -100000 and 100000.
			Line3D line3D = new Line3D(base.VertexList[0], base.VertexList[index]);
			extentPoints[0] = line3D.GetPoint(-100000.0);
			extentPoints[1] = line3D.GetPoint(100000.0);
			Point3D windowPointEx = document.ActiveRenderer.GetWindowPointEx(base.VertexList[0], document.ActiveView);
			Point3D worldPoint = document.ActiveRenderer.GetWorldPoint(new Point3D(windowPointEx.x + 50.0, windowPointEx.y, windowPointEx.z));
			double distance = worldPoint.Distance(base.VertexList[0]);
			// With index 1 the moved handle stays on the positive side and the other handle is put
			// opposite it; otherwise the signs swap, so the two handles stay on opposite sides of
			// the base.
			if (index == 1)
			{
				base.VertexList[1] = line3D.GetPoint(distance / line3D.Length);
				base.VertexList[2] = line3D.GetPoint((0.0 - distance) / line3D.Length);
			}
			else
			{
				base.VertexList[1] = line3D.GetPoint((0.0 - distance) / line3D.Length);
				base.VertexList[2] = line3D.GetPoint(distance / line3D.Length);
			}
			base.Regen();
			needsRegen = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
		{
			// The hold object keeps this line and the matrix, which is later used to place the
			// held copy.
			ConstructionLineObject holdObject = new ConstructionLineObject(p, topPa);
			holdObject.pObj = this;
			holdObject.transform = mat;
			list.Objects.Add(holdObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Regen()
		{
			GenEndPoint();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override FrustumCullShape CreateCullInfo()
		{
			FrustumCullShape cullShape = new FrustumCullShape();
			// One culling segment per neighbouring pair of extent points, which is one segment for
			// the two extents.
			for (int i = 0; i < extentPoints.Count - 1; i++)
			{
				cullShape.Lines.Add(new LineItem(extentPoints[i], extentPoints[i + 1]));
			}
			return cullShape;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsVisibleIn(IRenderer render)
		{
			// Always reports visible, so RenderGeometry and RenderShaded skip the line only when
			// it is frozen.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetWindowVertex(int vertexNum, Point2D pt0)
		{
			base.SetWindowVertex(vertexNum, pt0);
			Regen();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetWorldVertex(int vertexNum, Point3D point)
		{
			if (vertexNum == 0)
			{
				// Moving the base translates the whole line: the offset from the old base is added
				// to both handles and both extents, with no regen and no change of direction.
				Point3D point2 = base.VertexList[0];
				base.SetWorldVertex(vertexNum, point);
				Point3D point3 = base.VertexList[0] - point2;
				for (int i = 1; i < base.VertexList.Count; i++)
				{
					base.VertexList[i] += point3;
				}
				extentPoints[0] += point3;
				extentPoints[1] += point3;
			}
			else
			{
				base.SetWorldVertex(vertexNum, point);
				// Moving a handle turns the line about the base and rebuilds handles and extents
				// from the new direction.
				UpdateFromVertex(vertexNum);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sdBase Clone()
		{
			sdConstructionLine sdConstructionLine = new sdConstructionLine(base.VertexList[0], base.VertexList[1]);
			// The list is cleared before CloneInto, which fills it from this line's state; Regen
			// then rebuilds the handles and extents.
			sdConstructionLine.VertexList.Clear();
			CloneInto(sdConstructionLine);
			sdConstructionLine.Regen();
			return sdConstructionLine;
		}
	}
}
