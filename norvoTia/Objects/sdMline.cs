/*
 * Models a multiline: a centre polyline held in VertexList, plus one offset polyline for each
 * style element after the first, kept in _vertexLineList. Regen first calls BuildOffsetLines,
 * which offsets the centre polyline by each element's distance from element 0. It then calls
 * UpdateBounds, which sizes the box and sphere that the draw methods test before drawing.
 * AddVertex and RemoveVertex only set needsRegen, while the vertex setters and version 1 loading
 * call Regen themselves. Serialization writes version 3 and reads versions 1 to 3, resolving the
 * style by name through the owning document. WriteDxfBody emits the multiline as DXF group codes,
 * with a mitre and per-element offsets at each vertex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using sdGeo = norvoTia.sdGeometry;
using sdMath = norvoTia.sdGeometry.sdMath;
using sdRender = norvoTia.External.Rendering;
using sdMain = norvoTia.Main;
using sdSymbol = norvoTia.SymbolTable;
using norvoTia.Interface;

namespace norvoTia.Objects
{
	/// <summary>
	/// Represents a sdMline object.
	/// </summary>
	[Serializable]
	[LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
	public class sdMline : sdBase, IUnlitGeometry, IUnLitSingleRender
	{
		internal static int StyleLimit = 0x10;
		#region Private Fields

		/// <summary>
		/// Static and shared by every instance: each constructor call and each OnSelected call adds
		/// one, so it counts both together.
		/// </summary>
		public static int Counter = 0;
		/// <summary>
		/// Holds objects that OnGeometryChanged disposes one by one and Dispose only clears; null
		/// means there is nothing to release.
		/// </summary>
		List<sdBase> _slope = null;
		bool _closed = false;
		/// <summary>
		/// One polyline per style element from index 1 on, in style order, so entry i pairs with
		/// Style.elemProperties[i + 1] when drawing. BuildOffsetLines clears and rebuilds it.
		/// </summary>
		List<sdGeo.Point3DList> _vertexLineList = null;
		/// <summary>
		/// Element 0 of this style colours the centre line, and its offset is the reference that
		/// the other elements' offsets are measured from.
		/// </summary>
		internal sdSymbol.sdMLineStyle Style = null;
		double _totalLength = 1;

		#endregion

		#region Public Properties

		/// <summary>
		/// Identifies whether or not a sdMline is closed or not.
		/// </summary>
		public bool Closed
		{
			get { return _closed; }
			set { _closed = value; }
		}
		#endregion

		#region Constructors

		/// <summary>
		/// LicenseManager.Validate throws a LicenseException when the provider named by the
		/// attribute grants no license; thrown from a static constructor, it leaves the type
		/// unusable for the rest of the process.
		/// </summary>
		static sdMline()
		{
			LicenseManager.Validate(typeof(sdMline));
		}

		/// <summary>
		/// Constructs a empty sdMline.
		/// </summary>
		public sdMline()
		{
			// An empty offset list lets the draw, cull and bounds loops run zero times before the
			// first Regen.
			_vertexLineList = new List<sdGeo.Point3DList>();
			_totalLength = 1;
			VertexList = new sdGeo.Point3DList(8);
			Counter++;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Regens a sdMline object. Recalculates the attribute list.
		/// </summary>
		public override void Regen()
		{
			// Offset lines are built before UpdateBounds because the bounds include their points;
			// needsRegen is cleared only after both steps.
			BuildOffsetLines();
			UpdateBounds();
			base.Regen();
			needsRegen = false;
		}
		/// <summary>
		/// Sets vertex world point of a sdMline object.
		/// </summary>
		/// <param name="vertexNum">specifies a vertex.</param>
		/// <param name="point">coordinates to be set.</param>
		public override void SetWorldVertex(int vertexNum, sdGeo.Point3D point)
		{
			// After the next two steps newPt equals point. Example: vertex (1,1,0) and point
			// (3,2,0) give diff (2,1,0) and newPt (3,2,0).
			sdGeo.Point3D newPt = VertexList[vertexNum];

			sdGeo.Point3D diff = point - newPt;
			newPt += diff;

			sdGeo.Point3D savePt = point;
			// The shift is computed from the new point and then applied to the four ocsPoints and
			// to every vertex, so the whole entity moves rather than a single vertex. With a shift
			// of length 0.001 or less, the vertex takes the point as is.
			sdGeo.Point3D pt3 = GetOcsOffset(newPt);
			double len = pt3.Length();
			if (len > 1.0e-3)
			{
				for (int i = 0; i < 4; i++)
				{
					ocsPoints[i].X += pt3.X;
					ocsPoints[i].Y += pt3.Y;
					ocsPoints[i].Z += pt3.Z;
				}

				for (int i = 0; i < VertexList.Count; i++)
				{
					VertexList[i] += pt3;
				}
			}
			else
			{
				// A NaN point returns before anything is written, so neither Regen nor
				// NotifyChanged runs.
				if (savePt.IsNaN())
				{
					return;
				}
				VertexList[vertexNum] = savePt;
			}
			// Regen rebuilds the offset lines and bounds from the moved vertices; NotifyChanged is
			// empty in this class.
			Regen();
			NotifyChanged();
		}

		/// <summary>
		/// Sets vertex window point of a sdMline object.
		/// </summary>
		/// <param name="vertexNum">specifies a vertex.</param>
		/// <param name="pt1">window point to be set.</param>
		public override void SetWindowVertex(int vertexNum, sdGeo.Point2D pt1)
		{
			bool outSight = false;
			// ScreenToWorld maps the window point into world space and reports through outSight.
			sdGeo.Point3D newPt = ScreenToWorld(new sdGeo.Point2D(pt1.X, pt1.Y), ref outSight);
			if (!outSight)
			{
				// In this branch the shift comes from the vertex's current position, not from
				// newPt. It is applied to the four ocsPoints and to every vertex except vertexNum.
				sdGeo.Point3D newCOP = GetOcsOffset(VertexList[vertexNum]);
				for (int i = 0; i < 4; i++)
				{
					ocsPoints[i].X += newCOP.X;
					ocsPoints[i].Y += newCOP.Y;
					ocsPoints[i].Z += newCOP.Z;
				}

				for (int i = 0; i < VertexList.Count; i++)
				{
					if (i == vertexNum)
						continue;
					VertexList[i] += newCOP;
				}
			}
			else
			{
				// The NaN test follows the store, so a NaN point is kept in VertexList, but Regen
				// and NotifyChanged are skipped.
				VertexList[vertexNum] = newPt;

				if (newPt.IsNaN())
				{
					return;
				}
			}
			Regen();
			NotifyChanged();
		}

		/// <summary>
		/// Clones a sdMline object.
		/// </summary>
		/// <returns>copied sdMline object(sdBase type).</returns>
		public override sdBase Clone()
		{
			// The constructor raises the shared Counter for the clone as well.
			sdMline mline = new sdMline();
			mline._closed = this._closed;
			CloneInto(mline);
			mline.document = this.document;
			// Style is a reference, so the clone and this object share one style instance.
			mline.Style = this.Style;
			// Bounds are computed directly without Regen, so BuildOffsetLines does not run for the
			// clone here.
			mline.UpdateBounds();
			return mline;
		}

		/// <summary>
		/// Adds an vertex.
		/// </summary>
		/// <param name="pt"></param>
		public void AddVertex(sdGeo.Point3D pt)
		{
			VertexList.Add(pt);
			// Offset lines and bounds stay as they were until the next Regen.
			needsRegen = true;
		}

		/// <summary>
		/// Removes a vertex.
		/// </summary>
		/// <param name="idx"></param>
		internal void RemoveVertex(int idx)
		{
			// idx must be a valid index. As with AddVertex, the derived data waits for Regen.
			VertexList.RemoveAt(idx);
			needsRegen = true;
		}
		#endregion

		#region Internal Methods

		internal override FrustumCulling.FrustumCullShape CreateCullInfo()
		{
			FrustumCulling.FrustumCullShape lStream = new FrustumCulling.FrustumCullShape();
			// Adds one segment per consecutive vertex pair and per consecutive pair in each offset
			// line; no closing segment is added, even when Closed.
			for (int i = 0; i < VertexList.Count - 1; i++)
			{
				lStream.Lines.Add(new CullingLines.LineItem(VertexList[i], VertexList[i + 1]));
			}
			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				for (int j = 0; j < _vertexLineList[i].Count - 1; j++)
				{
					lStream.Lines.Add(new CullingLines.LineItem(_vertexLineList[i][j], _vertexLineList[i][j + 1]));
				}
			}
			return lStream;
		}

		internal override void AttachToDocument(sdMain.sdDrawArea drawArea)
		{
			document = drawArea;
			layerRef = document.Layers.Find(LayerName);
			// A self-assignment that makes the LineType setter run again now that document is set.
			LineType = LineType;
			// Style must already be non-null. It is replaced by the document's entry of the same
			// name, or kept as is when Find returns null.
			sdSymbol.sdMLineStyle mlineType = drawArea.MLineTypes.Find(Style.style);
			if (mlineType != null)
				Style = mlineType;
		}

		internal override void AddSnapPointList(sdSelectBase pObj, sdGeo.Point3DList pList)
		{
			// Only segments between consecutive vertices are tested; offset lines and the closing
			// segment are not. The line is taken from its first two vertices, and other object
			// types add nothing.
			if (pObj is sdLine)
			{
				sdGeo.Point3D pt = new sdGeo.Point3D(0);
				sdLine line = pObj as sdLine;
				for (int i = 0; i < VertexList.Count - 1; i++)
				{
					bool res = sdMath.LineSegmentIntersectionPlanar(VertexList[i], VertexList[i + 1], line.VertexList[0], line.VertexList[1], ref pt);
					if (res == true)
					{
						pList.Add(pt);
					}
				}
			}
			if (pObj is sdCircle)
			{
				sdCircle cir = pObj as sdCircle;
				for (int i = 0; i < VertexList.Count - 1; i++)
				{
					cir.CollectLineIntersections(VertexList[i], VertexList[i + 1], pList);
				}
			}
		}

		internal override void DrawForSelection(sdRender.IRenderer rend, List<sdSelectBase> ColorSelectionList)
		{
			AssignSelectionColor();
			// Converts the selection id's three 0 to 255 components to the 0 to 1 range that
			// Set2DColor takes.
			rend.Set2DColor(new float[] { selectionColorId[0] / 255.0f, selectionColorId[1] / 255.0f, selectionColorId[2] / 255.0f });
			DrawWireframe();
			// Added after drawing, so the list holds every object drawn with its id colour.
			ColorSelectionList.Add(this);
		}

		internal override void OnGeometryChanged()
		{
			if (_slope != null)
			{
				for (int i = 0; i < _slope.Count; i++)
				{
					// Each entry is disposed and its slot nulled before the list itself is
					// dropped.
					_slope[i].Dispose(true);
					_slope[i] = null;
				}
				_slope.Clear();
				_slope = null;
			}
		}

		internal void CollectSelfIntersections(sdGeo.Point3DList pL)
		{
			sdGeo.Point3D pt = new sdGeo.Point3D(0);
			for (int i = 0; i < VertexList.Count - 1; i++)
			{
				// Tests every pair of segments i < j, adjacent ones included. Example: 4 vertices
				// give segments 0, 1, 2 and the pairs (0,1), (0,2) and (1,2).
				for (int j = i + 1; j < VertexList.Count - 1; j++)
				{
					bool res = sdMath.LineSegmentIntersectionPlanar(VertexList[i], VertexList[i + 1], VertexList[j], VertexList[j + 1], ref pt);
					if (res == true)
					{
						pL.Add(pt);
					}
				}
			}
		}

		internal void ExplodeToLines(List<sdBase> list)
		{
			int i = 0;
			for (; i < VertexList.Count - 1; i++)
			{
				list.Add(new sdLine(VertexList[i], VertexList[i + 1]));
			}

			if (Closed)
			{
				list.Add(new sdLine(VertexList[i], VertexList[0]));
			}
		}

		internal override void OnSelected()
		{
			Counter++;
		}

		internal override void CopyVerticesTo(sdGeo.Point3DList pL)
		{
			// With no vertices pL is left unchanged; a closed multiline repeats its first vertex
			// at the end.
			if (VertexList.Count < 1)
				return;
			for (int i = 0; i < VertexList.Count; i++)
			{
				pL.Add(VertexList[i]);
			}
			if (Closed)
			{
				pL.Add(VertexList[0]);
			}
		}

		/// <summary>
		/// Replaces pList with a new array only when there are vertices; otherwise the caller's
		/// array stays as passed. Only Count elements of the backing _array are copied.
		/// </summary>
		internal override void CopyVerticesTo(ref sdGeo.Point3D[] pList)
		{
			if (VertexList.Count < 1)
				return;
			if (Closed)
			{
				pList = new sdGeo.Point3D[VertexList.Count + 1];
				Array.Copy(VertexList._array, 0, pList, 0, VertexList.Count);
				pList[VertexList.Count] = VertexList[0];
			}
			else
			{
				pList = new sdGeo.Point3D[VertexList.Count];
				Array.Copy(VertexList._array, 0, pList, 0, VertexList.Count);
			}
			return;
		}

		internal override int GetVertexCount()
		{
			// Counts the first vertex twice when closed, matching what CopyVerticesTo produces.
			int tmLen = VertexList.Count;
			if (Closed)
				tmLen++;
			return tmLen;
		}

		internal override void DrawColored(bool color)
		{
			// The color argument is not used; drawing always goes through DrawStyled on the
			// document's renderer.
			if (Frozen == true)
				return;
			sdRender.IRenderer rend = document.Renderer;
			DrawStyled(rend);
		}

		internal override void RenderOverlay(sdRender.IRenderer render)
		{
			DrawStyled(render);
		}

		internal override void DrawBody(sdRender.IRenderer render)
		{
			if (Frozen == true)
				return;

			// BoundingSphereRadius and middlePoint come from UpdateBounds, so they reflect the
			// last Regen.
			if (BoundingSphereRadius < render.TooSmallLimit)
			{
				render.DrawSinglePoint(middlePoint);
				return;
			}

			if (!IsVisibleIn(render))
				return;

			// Offset lines first, then the centre line, all drawn open whatever the value of
			// Closed.
			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				render.DrawLine(_vertexLineList[i], false);
			}
			render.DrawLine(VertexList, false);
		}

		internal override void Draw(sdRender.IRenderer render)
		{
			if (Frozen == true)
				return;

			if (BoundingSphereRadius < render.TooSmallLimit)
			{
				render.DrawSinglePoint(middlePoint);
				return;
			}

			if (!IsVisibleIn(render))
				return;
			//set up pt list
			if (!Closed)
			{
				render.DrawLine(VertexList, false);
			}
			else
			{
				render.DrawLine(VertexList, true);
			}
		}

		/// <summary>
		/// Overrides the base with no action, so the calls in SetWorldVertex and SetWindowVertex
		/// end after Regen.
		/// </summary>
		internal override void NotifyChanged()
		{
		}

		internal override void RenderGeometry(sdRender.IRenderer render)
		{
			if (Frozen == true)
				return;

			// The XOR colour is set before the early returns, so it applies to the single point as
			// well.
			render.SetXORBackgroundColor(LineColor._colorOgl);

			if (BoundingSphereRadius < render.TooSmallLimit)
			{
				render.DrawSinglePoint(middlePoint);
				return;
			}

			if (!IsVisibleIn(render))
				return;
			//print center line
			if (IsWhiteColor(Style.elemProperties[0].ElemColor.RGBColor))
			{
				render.Set2DColor(new float[4] { 0, 0, 0, 0 });
			}
			else
			{
				render.Set2DColor(Style.elemProperties[0].ElemColor._colorOgl);
			}

			render.DrawLine(VertexList, false);

			//print outer lines
			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				// Entry i of the offset list uses element i + 1, so the style must have one more
				// element than there are offset lines.
				if (IsWhiteColor(Style.elemProperties[i + 1].ElemColor.RGBColor))
				{
					render.Set2DColor(new float[4] { 0, 0, 0, 0 });
				}
				else
				{
					render.Set2DColor(Style.elemProperties[i + 1].ElemColor._colorOgl);
				}
				render.DrawLine(_vertexLineList[i], false);
			}
		}

		internal static bool IsWhiteColor(System.Drawing.Color clr)
		{
			// Alpha is ignored, so any colour with all three RGB components at 255 counts as
			// white.
			if (clr.R == 255 && clr.G == 255 && clr.B == 255)
				return true;
			return false;
		}

		internal override void RenderShaded(sdRender.IRenderer render)
		{
			if (Frozen == true)
				return;

			// Only this branch calls SetDrawColors; DrawStyled sets the element colours itself.
			if (BoundingSphereRadius < render.TooSmallLimit)
			{
				SetDrawColors(render);
				render.DrawSinglePoint(middlePoint);
				return;
			}

			if (!IsVisibleIn(render))
				return;
			//print center line
			DrawStyled(render);
		}

		internal void DrawStyled(sdRender.IRenderer render)
		{
			// Widths below 1.5 leave the renderer's current width in place.
			if (PenWidth >= 1.5)
			{
				render.SetLineWidth(PenWidth);
			}
			render.Set2DColor(Style.elemProperties[0].ElemColor._colorOgl);
			render.DrawLine(VertexList, false);

			//print outer lines
			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				render.Set2DColor(Style.elemProperties[i + 1].ElemColor._colorOgl);
				render.DrawLine(_vertexLineList[i], false);
			}
			// Called whatever the value of PenWidth, after all lines are drawn.
			base.ApplyLineWidth();
		}

		internal override void DrawHighlight(sdRender.IRenderer render)
		{
			if (Frozen == true)
				return;
			// The highlight draws only the centre polyline, closed when Closed, in the colours
			// that SetDrawColors sets.
			SetDrawColors(render);
			if (!Closed)
			{
				render.DrawLine(VertexList, false);
			}
			else
			{
				render.DrawLine(VertexList, true);
			}
		}

		internal override void DrawWireframe()
		{
			if (Frozen == true)
				return;

			// No colour is set here; the caller's current colour is used, as in DrawForSelection.
			sdRender.IRenderer render = this.document.Renderer;
			//print outer lines
			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				render.DrawLine(_vertexLineList[i], false);
			}
			render.DrawLine(VertexList, false);
		}

		/// <summary>
		/// Adds the offset lines of the sdMline to the given list.
		/// </summary>
		/// <param name="pList"></param>
		public void GetAllLines(List<sdGeo.Point3DList> pList)
		{
			pList.AddRange(_vertexLineList);
		}

		internal override void ExpandBounds(ref sdGeo.Point3D mak, ref sdGeo.Point3D min, sdRender.IRenderer render)
		{
			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				for (int j = 0; j < _vertexLineList[i].Count; j++)
				{
					// Each point is projected to window coordinates, and mak and min, which the
					// caller passes in, are widened to include it.
					sdGeo.Point3D newPos = render.GetWindowPointEx(_vertexLineList[i][j]);
					if (mak.x < newPos.x)
					{
						mak.x = newPos.x;
					}
					else if (min.x > newPos.x)
					{
						min.x = newPos.x;
					}
					if (mak.y < newPos.y)
					{
						mak.y = newPos.y;
					}
					else if (min.y > newPos.y)
					{
						min.y = newPos.y;
					}
					if (mak.z < newPos.z)
					{
						mak.z = newPos.z;
					}
					else if (min.z > newPos.z)
					{
						min.z = newPos.z;
					}
				}
			}

			for (int i = 0; i < VertexList.Count; i++)
			{
				sdGeo.Point3D newPos = render.GetWindowPointEx(VertexList[i]);
				if (mak.x < newPos.x)
				{
					mak.x = newPos.x;
				}
				else if (min.x > newPos.x)
				{
					min.x = newPos.x;
				}
				if (mak.y < newPos.y)
				{
					mak.y = newPos.y;
				}
				else if (min.y > newPos.y)
				{
					min.y = newPos.y;
				}
				if (mak.z < newPos.z)
				{
					mak.z = newPos.z;
				}
				else if (min.z > newPos.z)
				{
					min.z = newPos.z;
				}
			}
		}

		internal override void CollectPointArray(ref sdGeo.Point3D[] Allpts)
		{
			// Points are gathered offset lines first, then the centre vertices.
			sdGeo.Point3DList points = new sdGeo.Point3DList();
			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				points.AddRange(_vertexLineList[i]);
			}
			points.AddRange(VertexList);
			Allpts = new sdGeo.Point3D[points.Count];
			Array.Copy(points._array, 0, Allpts, 0, points.Count);
		}

		internal override void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight,
			OffsetTools.BoundsProbe mostTop, OffsetTools.BoundsProbe mostBottom, sdRender.sdFrustum frus)
		{
			// Each probe keeps the point with the smallest or largest screen x or y seen so far,
			// so the caller must seed each Distance before the call.
			double screenX = 0;
			double screenY = 0;
			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				for (int j = 0, len = _vertexLineList[i].Count; j < len; j++)
				{
					sdGeo.Point3D pt = _vertexLineList[i][j];
					frus.GetFrustumZoomValue(ref pt, ref screenX, ref screenY);
					if (screenX < mostLeft.Distance)
					{
						mostLeft.Position = pt;
						mostLeft.Distance = screenX;
					}
					if (screenX > mostRight.Distance)
					{
						mostRight.Position = pt;
						mostRight.Distance = screenX;
					}
					if (screenY < mostTop.Distance)
					{
						mostTop.Position = pt;
						mostTop.Distance = screenY;
					}
					if (screenY > mostBottom.Distance)
					{
						mostBottom.Position = pt;
						mostBottom.Distance = screenY;
					}
				}
			}
			for (int i = 0; i < VertexList.Count; i++)
			{
				sdGeo.Point3D pt1 = VertexList[i];
				frus.GetFrustumZoomValue(ref pt1, ref screenX, ref screenY);
				if (screenX < mostLeft.Distance)
				{
					mostLeft.Position = pt1;
					mostLeft.Distance = screenX;
				}
				if (screenX > mostRight.Distance)
				{
					mostRight.Position = pt1;
					mostRight.Distance = screenX;
				}
				if (screenY < mostTop.Distance)
				{
					mostTop.Position = pt1;
					mostTop.Distance = screenY;
				}
				if (screenY > mostBottom.Distance)
				{
					mostBottom.Position = pt1;
					mostBottom.Distance = screenY;
				}
			}
		}

		internal void DrawWithPenWidth(sdRender.IRenderer render)
		{
			// Any width above 1 is set for this call and then reset to 1 afterwards. Offset lines
			// are not drawn here.
			if (PenWidth > 1)
			{
				render.SetLineWidth(PenWidth);
			}

			// Without a line pattern the centre polyline is drawn directly, closed when Closed;
			// with a pattern, DrawLineCache draws it.
			if (LineTypePtr.linePattern == null)
			{
				render.DrawLine(VertexList, Closed);
			}
			else
			{
				DrawLineCache(render);
			}
			if (PenWidth > 1)
			{
				render.SetLineWidth(1);
			}
		}

		internal override void AddToHold(SceneObjects.ObjectGroups list, sdGeo.sdMatrix mat, sdBase p, sdBase topPa)
		{
			// Wraps this entity together with the given transform so the hold list can draw it
			// under that matrix.
			Drawing.Multilines.MultilineHoldObject base1 = new Drawing.Multilines.MultilineHoldObject(p, topPa);
			base1.pObj = this;
			base1.transform = mat;
			list.Objects.Add(base1);
		}

		#endregion

		internal override void UpdateBounds()
		{
			// With no vertices the previous bounds are kept.
			if (VertexList.Count == 0)
				return;

			sdGeo.Point3D[] pts = VertexList._array;
			maxBoundPoint = pts[0];
			minBoundPoint = pts[0];
			int len = pts.Length;
			for (int i = 1; i < len; i++)
			{
				if (maxBoundPoint.x < pts[i].x)
				{
					maxBoundPoint.x = pts[i].x;
				}
				else if (minBoundPoint.x > pts[i].x)
				{
					minBoundPoint.x = pts[i].x;
				}
				if (maxBoundPoint.y < pts[i].y)
				{
					maxBoundPoint.y = pts[i].y;
				}
				else if (minBoundPoint.y > pts[i].y)
				{
					minBoundPoint.y = pts[i].y;
				}
				if (maxBoundPoint.z < pts[i].z)
				{
					maxBoundPoint.z = pts[i].z;
				}
				else if (minBoundPoint.z > pts[i].z)
				{
					minBoundPoint.z = pts[i].z;
				}
			}

			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				pts = _vertexLineList[i]._array;
				len = pts.Length;
				for (int j = 1; j < len; j++)
				{
					if (maxBoundPoint.x < pts[j].x)
					{
						maxBoundPoint.x = pts[j].x;
					}
					else if (minBoundPoint.x > pts[j].x)
					{
						minBoundPoint.x = pts[j].x;
					}
					if (maxBoundPoint.y < pts[j].y)
					{
						maxBoundPoint.y = pts[j].y;
					}
					else if (minBoundPoint.y > pts[j].y)
					{
						minBoundPoint.y = pts[j].y;
					}
					if (maxBoundPoint.z < pts[j].z)
					{
						maxBoundPoint.z = pts[j].z;
					}
					else if (minBoundPoint.z > pts[j].z)
					{
						minBoundPoint.z = pts[j].z;
					}
				}
			}

			// Example: max (4,2,0) and min (0,0,0) give middle (2,1,0) and radius √5, about 2.236.
			middlePoint = maxBoundPoint.midPoint(minBoundPoint);
			BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
		}

		internal override void GetTransformedBounds(ref sdGeo.Point3D middle, ref double boundSphere,
			ref double TextLen, sdGeo.sdMatrix mat)
		{
			if (VertexList.Count == 0)
				return;

			// The vertices and the offset lines are transformed as copies, so VertexList and
			// _vertexLineList keep their coordinates.
			sdGeo.Point3DList pL = new sdGeo.Point3DList(VertexList);
			mat.TransFormPts(pL, pL.Count);
			sdGeo.Point3D[] pts = pL._array;
			maxBoundPoint = pL[0];
			minBoundPoint = pL[0];
			int len = pL.Count;
			for (int i = 1; i < len; i++)
			{
				if (maxBoundPoint.x < pts[i].x)
				{
					maxBoundPoint.x = pts[i].x;
				}
				else if (minBoundPoint.x > pts[i].x)
				{
					minBoundPoint.x = pts[i].x;
				}
				if (maxBoundPoint.y < pts[i].y)
				{
					maxBoundPoint.y = pts[i].y;
				}
				else if (minBoundPoint.y > pts[i].y)
				{
					minBoundPoint.y = pts[i].y;
				}
				if (maxBoundPoint.z < pts[i].z)
				{
					maxBoundPoint.z = pts[i].z;
				}
				else if (minBoundPoint.z > pts[i].z)
				{
					minBoundPoint.z = pts[i].z;
				}
			}
			pL.Clear();

			for (int i = 0; i < _vertexLineList.Count; i++)
			{
				pL = new sdGeo.Point3DList(_vertexLineList[i]);
				mat.TransFormPts(pL, pL.Count);
				pts = pL._array;
				len = pts.Length;
				for (int j = 1; j < len; j++)
				{
					if (maxBoundPoint.x < pts[j].x)
					{
						maxBoundPoint.x = pts[j].x;
					}
					else if (minBoundPoint.x > pts[j].x)
					{
						minBoundPoint.x = pts[j].x;
					}
					if (maxBoundPoint.y < pts[j].y)
					{
						maxBoundPoint.y = pts[j].y;
					}
					else if (minBoundPoint.y > pts[j].y)
					{
						minBoundPoint.y = pts[j].y;
					}
					if (maxBoundPoint.z < pts[j].z)
					{
						maxBoundPoint.z = pts[j].z;
					}
					else if (minBoundPoint.z > pts[j].z)
					{
						minBoundPoint.z = pts[j].z;
					}
				}
			}

			// The results go to middle and boundSphere; TextLen is not touched.
			middle = maxBoundPoint.midPoint(minBoundPoint);
			boundSphere = middle.Distance(maxBoundPoint);
		}

		internal override void OffsetVertex(int vertexNum, sdGeo.Point3D vec)
		{
			base.OffsetVertex(vertexNum, vec);
		}

		internal override void MoveVertexWindow(int vertexNum, sdGeo.Point2D pt0, sdGeo.Point2D pt1)
		{
			base.MoveVertexWindow(vertexNum, pt0, pt1);
		}

		internal override void ExportTo(DrawState.DrawLists p)
		{
			// A multiline is listed only with the wire objects.
			p.WireObjects.Add(this);
		}

		#region Split Lines for Slope
		internal void BuildOffsetLines()
		{
			// _vertexLineList is left as it was when there are no vertices.
			if (VertexList.Count == 0)
				return;
			_vertexLineList.Clear();

			sdGeo.sdMatrix orgMat = GetOCSMatrix();
			sdGeo.sdMatrix invMat = orgMat.Inverse();

			invMat.TransFormPts(VertexList._array);
			// Every offset point takes the first vertex's OCS z, which puts all offset lines in
			// one plane.
			double oz = VertexList[0].z;

			double origOffset = Style.elemProperties[0].ElemOffset;
			for (int i = 1; i < Style.elemProperties.Count; i++)
			{
				sdGeo.Point3DList pts = new sdGeo.Point3DList();
				if (VertexList.Count == 2)
				{
					sdGeo.Line2D line1oo = new sdGeo.Line2D(VertexList[0], VertexList[1]);
					// Offsets are relative to element 0. Example: element offsets 0.5 and -0.5
					// give a distance of -1.
					double dist = Style.elemProperties[i].ElemOffset - origOffset;
					sdGeo.Line2D tmline = line1oo.GetParallelLine(dist);
					pts.Add(new sdGeo.Point3D(tmline.Start.x, tmline.Start.y, oz));
					pts.Add(new sdGeo.Point3D(tmline.End.x, tmline.End.y, oz));
				}
				else
				{
					// Walks consecutive segment pairs; segments shorter than 0.01 are skipped, and
					// the closing segment is never offset, even when Closed.
					for (int vertex = 0; vertex < VertexList.Count - 2; vertex++)
					{
						sdGeo.Line2D line1 = new sdGeo.Line2D(VertexList[vertex], VertexList[vertex + 1]);
						sdGeo.Line2D line2 = new sdGeo.Line2D(VertexList[vertex + 1], VertexList[vertex + 2]);
						if (line1.Length < 1.0e-2 || line2.Length < 1.0e-2)
							continue;
						double dist = Style.elemProperties[i].ElemOffset - origOffset;
						sdGeo.Line2D parallelLine1 = line1.GetParallelLine(dist);
						sdGeo.Line2D parallelLine2 = line2.GetParallelLine(dist);

						sdGeo.Point2D pt;
						// Nearly parallel neighbours, within 0.1, have no usable intersection, so
						// both offset segments are added whole.
						if (parallelLine1.IsLineParallelEx(parallelLine2, 1.0e-1))
						{
							pts.Add(new sdGeo.Point3D(parallelLine1.Start));
							pts.Add(new sdGeo.Point3D(parallelLine1.End));
							pts.Add(new sdGeo.Point3D(parallelLine2.Start));
							pts.Add(new sdGeo.Point3D(parallelLine2.End));
						}
						else
						{
							// Worked for positive distances to the left: vertices (0,0), (10,0),
							// (10,10) at distance 1 give offset lines y = 1 and x = 9. The corner
							// is (9,1) and the polyline is (0,1), (9,1), (9,10).
							bool res = parallelLine1.LineIntersection(parallelLine2, out pt);
							if (vertex == 0)
							{
								pts.Add(new sdGeo.Point3D(parallelLine1.Start.x, parallelLine1.Start.y, oz));
							}
							pts.Add(new sdGeo.Point3D(pt.x, pt.y, oz));
							if (vertex + 2 == VertexList.Count - 1)
							{
								pts.Add(new sdGeo.Point3D(parallelLine2.End.x, parallelLine2.End.y, oz));
							}
						}
					}
				}
				// The offset points were built in OCS and are moved to world space before being
				// stored.
				orgMat.TransFormPts(pts._array);
				_vertexLineList.Add(pts);

			}
			orgMat.TransFormPts(VertexList._array);
		}
		#endregion

		/// <summary>
		/// Serializes objects.
		/// </summary>
		/// <param name="writer"></param>
		public override void Serialize(BinaryWriter writer)
		{
			// Deserialize begins at the version number, so this string is read before Deserialize
			// is reached.
			writer.Write(Resources.StringTable.GetString2(21398));
			int ver = 3;
			writer.Write(ver);
			//BaseClass
			base.Serialize(writer);
			// Version 3 is written: the fields of version 1 and then the closed flag. Version 2 is
			// only read.
			writer.Write(Style.style);
			writer.Write(_closed);
		}

		/// <summary>
		/// Deserializes objects.
		/// </summary>
		/// <param name="reader"></param>
		public override void Deserialize(BinaryReader reader)
		{
			int ver = reader.ReadInt32();

			switch (ver)
			{
				case 1:
					ReadVersion1(reader);
					break;
				case 2:
					ReadVersion2(reader);
					break;
				case 3:
					ReadVersion3(reader);
					break;
				default:
					// Versions other than 1 to 3 raise an exception with a message from the
					// resource table.
					throw new Exception(Resources.StringTable.GetString2(16));
			}
		}

		private void ReadVersion1(BinaryReader reader)
		{
			//BaseClass
			base.Deserialize(reader);

			string styleName = reader.ReadString();
			// document must be set before deserializing, because the style is looked up by name in
			// it.
			Style = document.MlineStyles.Find(styleName);

			if (Style == null)
			{
				// When the style is missing, this object is stored in the shared static
				// ObjectCache under the style name, and Regen is not run here.
				sdMain.sdDrawArea.ObjectCache.Add(styleName, this);
			}
			else
				Regen();
		}

		private void ReadVersion2(BinaryReader reader)
		{
			ReadVersion1(reader);
			// The string is read only to move the reader past it; its value is not used.
			string height = reader.ReadString();
		}

		private void ReadVersion3(BinaryReader reader)
		{
			ReadVersion1(reader);
			// Version 1 and 2 data never reach this line, so _closed keeps its default of false.
			_closed = reader.ReadBoolean();
		}

		/// <summary>
		/// Disposes resources of the sdMline object as soon as possible.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (_slope != null)
			{
				// Unlike OnGeometryChanged, the entries are not disposed here; they are only
				// removed from the list.
				_slope.Clear();
			}
			_slope = null;
		}

		internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
		{
			sdGeo.Point3D normal = AxisZ;
			// The normalized axis becomes the extrusion direction written under groups 210 to 230.
			normal.Normalize();
			dw.WriteStringValue(0, Resources.StringTable.GetString2(13942));
			base.WriteDxfBody(sw, dw);
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, Resources.StringTable.GetString2(21424));
			}
			// Groups 2 and 340 link the entity to its style by name and by handle.
			dw.WriteStringValue(2, Style.Style);
			dw.WriteIntegerCode(340, Style.handle);
			// Scale is always 1. The flags of group 71 are 1 (has vertices) and, for a closed
			// multiline, 2.
			dw.WriteDoubleValue(40, 1.0);

			dw.WriteIntValue(70, 0);
			dw.WriteIntValue(71, Closed ? 3 : 1);
			// Groups 72 and 73 give the vertex count and the number of style elements, which set
			// how many parameter blocks follow.
			dw.WriteIntValue(72, VertexList.Count);
			dw.WriteIntValue(73, Style.elemProperties.Count);
			dw.WriteDoubleValue(10, VertexList[0].x);
			dw.WriteDoubleValue(20, VertexList[0].y);
			dw.WriteDoubleValue(30, VertexList[0].z);
			sdGeo.sdMatrix ormat = new sdGeo.sdMatrix();
			sdMath.GetOcsMatrix(normal, ormat);
			dw.WriteDoubleValue(210, normal.x);
			dw.WriteDoubleValue(220, normal.y);
			dw.WriteDoubleValue(230, normal.z);
			for (int i = 0; i < VertexList.Count; i++)
			{
				dw.WriteDoubleValue(11, VertexList[i].x);
				dw.WriteDoubleValue(21, VertexList[i].y);
				dw.WriteDoubleValue(31, VertexList[i].z);
				// The last vertex has no following segment, so it reuses the direction of the
				// segment that ends at it.
				if (i + 1 >= VertexList.Count)
				{
					sdGeo.Point3D pt = VertexList[i] - VertexList[i - 1];
					pt.Normalize();
					dw.WriteDoubleValue(12, pt.x);
					dw.WriteDoubleValue(22, pt.y);
					dw.WriteDoubleValue(32, pt.z);
				}
				else
				{
					sdGeo.Point3D pt0 = VertexList[i + 1] - VertexList[i];
					pt0.Normalize();
					dw.WriteDoubleValue(12, pt0.x);
					dw.WriteDoubleValue(22, pt0.y);
					dw.WriteDoubleValue(32, pt0.z);
				}
				// The mitre is taken from the vertices, not from the offset lines, whose points
				// need not match the vertices one to one (see BuildOffsetLines). It halves the turn
				// from the segment coming in to the one going on (at the ends of an open multiline
				// both are its end segment, at those of a closed one the closing segment is the
				// other), turned to the left about the normal: the side GetParallelLine offsets a
				// positive distance to.
				sdGeo.Point3D dirIn = i > 0 ? VertexList[i] - VertexList[i - 1] : (Closed ? VertexList[0] - VertexList[VertexList.Count - 1] : VertexList[1] - VertexList[0]);
				sdGeo.Point3D dirOut = i + 1 < VertexList.Count ? VertexList[i + 1] - VertexList[i] : (Closed ? VertexList[0] - VertexList[i] : dirIn);
				dirIn.Normalize();
				dirOut.Normalize();
				sdGeo.Point3D pt1 = normal * (dirIn + dirOut);
				pt1.Normalize();
				dw.WriteDoubleValue(13, pt1.x);
				dw.WriteDoubleValue(23, pt1.y);
				dw.WriteDoubleValue(33, pt1.z);
				// Element 0 is the reference line, so both of its parameters are zero.
				dw.WriteIntValue(74, 2);
				dw.WriteDoubleValue(41, 0);
				dw.WriteDoubleValue(41, 0);
				dw.WriteDoubleValue(75, 0);
				// Element j lies its offset from element 0 along the mitre, lengthened by one over
				// the cosine of half the turn. Example: offsets 0.5 and then -0.5 at a right-angled
				// corner give -1 / cos 45 degrees, about -1.414, to the right of the path.
				double mitreScale = sdMath.Dot(pt1, normal * dirOut);
				for (int j = 1; j < Style.elemProperties.Count; j++)
				{
					dw.WriteIntValue(74, 2);
					dw.WriteDoubleValue(41, (Style.elemProperties[j].ElemOffset - Style.elemProperties[0].ElemOffset) / mitreScale);
					dw.WriteDoubleValue(41, 0);
					dw.WriteDoubleValue(75, 0);
				}
			}
		}
	}
}
