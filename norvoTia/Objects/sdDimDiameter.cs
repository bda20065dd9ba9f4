/*
 * Models a diameter dimension. Vertex 0 is the centre, vertices 1 and 2 are the diameter ends set
 * at plus and minus Radius along a line from the centre, and vertex 3 is the text point, so
 * Measurement is twice Radius. RecalculateArcPoints rebuilds these points from whichever vertex
 * moved, then runs LayoutDimension, ApplyTextFrame and UpdateArrows in that order, because arrow
 * trimming reads the text frame and textWidth that the earlier steps fill in. Their results sit in
 * shared fields that the draw, bounds and cull methods read. A named owned block is drawn in place
 * of this geometry, and the entity also saves versioned binary data and writes DXF.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Numerics;

using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;
using OffsetTools;
using FrustumCulling;
using CullingLines;
using DrawState;
using Export;
using DxfImport;

namespace norvoTia.Objects
{
	/// <summary>
	/// Implements IRegenAll through RegenAll, which the rotate, scale, OCS-change, load and
	/// drag-end paths call after changing geometry.
	/// </summary>
	[Serializable]
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdDimDiameter : sdDimBase, IUnlitGeometry, IRegenAll
	{
		/// <summary>
		/// Shared by all instances; each constructor call and each OnSelected call increments it,
		/// and nothing in this class resets it.
		/// </summary>
		public static int Counter;
		/// <summary>
		/// When true, DrawDimensionLines skips the dimension lines and arrows and draws at most the
		/// forced centre-to-vertex-1 line; RecalculateArcPoints sets it only while SuppressArrows
		/// is on and text that stayed inside does not fit.
		/// </summary>
		private Boolean VertDimForce;
		/// <summary>
		/// Set by LayoutDimension when the text is pushed past vertex 1; LayoutArrows and
		/// RecalculateArcPoints then pick line layouts that reach that outside position.
		/// </summary>
		private Boolean textOutsideLine;
		private Boolean textAboveLine;
		private Boolean enabledFirst;
		private Boolean enabledSecond;
		/// <summary>
		/// Half the diameter: RecalculateArcPoints places vertices 1 and 2 at +Radius and -Radius
		/// from the centre. It starts at 1, and loading recomputes it from the saved centre and
		/// vertex 1.
		/// </summary>
		internal double Radius;
		/// <summary>
		/// Two endpoints of the first dimension-line segment, filled in by the arrow-placement
		/// methods and translated with the entity by Move.
		/// </summary>
		internal Point3D[] DimLine1Points;
		internal Point3D[] DimLine2Points;
		/// <summary>
		/// Four corners of the gap-padded frame around the text, rebuilt by ApplyTextFrame;
		/// FindNearestIntersection trims lines against its edges, and the draw methods outline it
		/// when the style asks for a text frame.
		/// </summary>
		internal Point3D[] TextFrameCorners;
		/// <summary>
		/// Leader polyline: two points when LayoutDimension adds a leader, three when
		/// UpdateTextPlacement builds one; it is drawn only while HasLeader is true.
		/// </summary>
		internal Point3D[] LeaderPoints;
		/// <summary>
		/// Text width measured by UpdateTextWidth; TextDoesNotFit and TextWiderThanLine compare it
		/// with the centre-to-vertex-1 distance, so it must be refreshed before those tests run.
		/// </summary>
		private double textWidth;
		internal Boolean HasLeader;
		/// <summary>
		/// Distance along the centre line at which the chord point is placed, used for vertex 3 and
		/// for inside line ends; Clone copies it.
		/// </summary>
		internal double distFromChord;
		/// <summary>
		/// True when vertex 3 lies within Radius of the centre, boundary included; PlaceArrows and
		/// LayoutDimension use it to reverse arrow and leader directions.
		/// </summary>
		private Boolean textInsideCircle;

		static sdDimDiameter()
		{
			// Runs once, before the type is first used; LicenseManager.Validate throws when no
			// valid licence is granted, so the type cannot be used without one.
			System.ComponentModel.LicenseManager.Validate(typeof(sdDimDiameter));
		}

		public Point3D CenterPoint
		{
			get
			{
				// Vertex 0 is the circle centre, and every regeneration measures the other points
				// from it.
				return this.VertexList[0];
			}
			set
			{
				this.VertexList[0] = value;
			}
		}

		/// <summary>
		/// Runs from the centre to vertex 1, so it spans one radius and not the whole diameter;
		/// MoveVertexByWindow uses it to keep the radius length while the direction changes.
		/// </summary>
		internal Line3D GetDiameterLine()
		{
			return new Line3D(this.VertexList[0], this.VertexList[1]);
		}
		public double DistFromChord
		{
			get
			{
				return this.distFromChord;
			}
			set
			{
				this.distFromChord = value;
			}
		}
		/// <summary>
		/// Symbol placed in front of the prefix and value in LayoutDimension when no override text
		/// is set; it is virtual so a derived dimension can supply its own symbol.
		/// </summary>
		internal virtual string GetMeasurementLabel()
		{
			return "\u00D8";
		}
		/// <summary>
		/// Distance between the two diameter ends; after RecalculateArcPoints this equals 2 ×
		/// Radius, so a Radius of 5 gives 10.
		/// </summary>
		public override double Measurement
		{
			get
			{
				return sdMath.Distance(this.VertexList[1], this.VertexList[2]);
			}
		}

		/// <summary>
		/// Applies the style, then forces centred vertical justification and clears both alignment
		/// flags, the same three settings the constructor sets, so a newly applied style cannot
		/// change them.
		/// </summary>
		public override void SetDimStyle(sdDimStyle ds)
		{
			base.SetDimStyle(ds);
			this.TextVerJust = DimTextVerJust.Center;
			this.TextOutsideAlign = false;
			this.TextInsideAlign = false;
		}
		/// <summary>
		/// Sizes both dimension-line arrays to two points and the frame to four, so later indexed
		/// writes need no checks; LeaderPoints stays null until a layout creates it.
		/// </summary>
		internal sdDimDiameter(sdDrawArea d): base(d)
		{
			this.enabledFirst = true;
			this.enabledSecond = true;
			this.Radius = 1;
			this.DimLine1Points = new Point3D[2];
			this.DimLine2Points = new Point3D[2];
			this.TextFrameCorners = new Point3D[4];
			Counter++;
			this.TextVerJust = DimTextVerJust.Center;
			this.TextOutsideAlign = false;
			this.TextInsideAlign = false;
		}
		/// <summary>
		/// Recomputes the cached axis-aligned box, its midpoint and a bounding-sphere radius. The
		/// box covers vertex 0, the arrow bounds and line endpoints of each enabled line, the
		/// remaining vertices and the text corners. An empty vertex list leaves the previous values
		/// in place.
		/// </summary>
		internal override void UpdateBounds()
		{
			if (this.VertexList.Count == 0)
			{
				return;
			}
			// Reads the backing array directly; only the first Count entries are valid, and the
			// vertex loop below stays within them.
			Point3D[] _array = this.VertexList._array;
			// Seeding both corners with a real point keeps min ≤ max on every axis, which the
			// else-branches below depend on: a coordinate that raises the maximum can never also
			// lie below the minimum.
			this.maxBoundPoint.x = _array[0].x;
			this.maxBoundPoint.y = _array[0].y;
			this.maxBoundPoint.z = _array[0].z;
			this.minBoundPoint.x = _array[0].x;
			this.minBoundPoint.y = _array[0].y;
			this.minBoundPoint.z = _array[0].z;
			// Line and arrow points are gathered first; an arrow's bounds are added only when its
			// insert exists.
			Point3DList point3DList = new Point3DList();
			if (this.DimLine1)
			{
				if (this.arrowBlocks[0].Insert != null)
				{
					point3DList.Add(this.arrowBlocks[0].Insert.maxBoundPoint);
					point3DList.Add(this.arrowBlocks[0].Insert.minBoundPoint);
				}
				point3DList.Add(this.DimLine1Points[0]);
				point3DList.Add(this.DimLine1Points[1]);
			}
			if (this.DimLine2)
			{
				if (this.arrowBlocks[1].Insert != null)
				{
					point3DList.Add(this.arrowBlocks[1].Insert.maxBoundPoint);
					point3DList.Add(this.arrowBlocks[1].Insert.minBoundPoint);
				}
				point3DList.Add(this.DimLine2Points[0]);
				point3DList.Add(this.DimLine2Points[1]);
			}
			for (int i = 0; i < point3DList.Count; i++)
			{
				if (this.maxBoundPoint.x < point3DList[i].x)
				{
					this.maxBoundPoint.x = point3DList[i].x;
				}
				else
				{
					if (this.minBoundPoint.x > point3DList[i].x)
					{
						this.minBoundPoint.x = point3DList[i].x;
					}
				}
				if (this.maxBoundPoint.y < point3DList[i].y)
				{
					this.maxBoundPoint.y = point3DList[i].y;
				}
				else
				{
					if (this.minBoundPoint.y > point3DList[i].y)
					{
						this.minBoundPoint.y = point3DList[i].y;
					}
				}
				if (this.maxBoundPoint.z < point3DList[i].z)
				{
					this.maxBoundPoint.z = point3DList[i].z;
				}
				else
				{
					if (this.minBoundPoint.z > point3DList[i].z)
					{
						this.minBoundPoint.z = point3DList[i].z;
					}
				}
			}
			for (int j = 1; j < this.VertexList.Count; j++)
			{
				if (this.maxBoundPoint.x < _array[j].x)
				{
					this.maxBoundPoint.x = _array[j].x;
				}
				else
				{
					if (this.minBoundPoint.x > _array[j].x)
					{
						this.minBoundPoint.x = _array[j].x;
					}
				}
				if (this.maxBoundPoint.y < _array[j].y)
				{
					this.maxBoundPoint.y = _array[j].y;
				}
				else
				{
					if (this.minBoundPoint.y > _array[j].y)
					{
						this.minBoundPoint.y = _array[j].y;
					}
				}
				if (this.maxBoundPoint.z < _array[j].z)
				{
					this.maxBoundPoint.z = _array[j].z;
				}
				else
				{
					if (this.minBoundPoint.z > _array[j].z)
					{
						this.minBoundPoint.z = _array[j].z;
					}
				}
			}
			for (int k = 0; k < this.textObject.BoundingCorners.Length; k++)
			{
				if (this.maxBoundPoint.x < this.textObject.BoundingCorners[k].x)
				{
					this.maxBoundPoint.x = this.textObject.BoundingCorners[k].x;
				}
				else
				{
					if (this.minBoundPoint.x > this.textObject.BoundingCorners[k].x)
					{
						this.minBoundPoint.x = this.textObject.BoundingCorners[k].x;
					}
				}
				if (this.maxBoundPoint.y < this.textObject.BoundingCorners[k].y)
				{
					this.maxBoundPoint.y = this.textObject.BoundingCorners[k].y;
				}
				else
				{
					if (this.minBoundPoint.y > this.textObject.BoundingCorners[k].y)
					{
						this.minBoundPoint.y = this.textObject.BoundingCorners[k].y;
					}
				}
				if (this.maxBoundPoint.z < this.textObject.BoundingCorners[k].z)
				{
					this.maxBoundPoint.z = this.textObject.BoundingCorners[k].z;
				}
				else
				{
					if (this.minBoundPoint.z > this.textObject.BoundingCorners[k].z)
					{
						this.minBoundPoint.z = this.textObject.BoundingCorners[k].z;
					}
				}
			}
			// The sphere is centred on the box midpoint and its radius is the half-diagonal; a box
			// from (0,0,0) to (4,3,0) gives centre (2,1.5,0) and radius 2.5.
			this.middlePoint = this.maxBoundPoint.midPoint(this.minBoundPoint);
			this.BoundingSphereRadius = this.middlePoint.Distance(this.maxBoundPoint);
		}
		internal void ApplyRadius(double radius)
		{
		}
		/// <summary>
		/// Refreshes this entity's own box, then grows the caller's max/mini to include it. The
		/// caller must pass max ≥ mini on each axis, because a coordinate is tested against mini
		/// only when it does not raise max.
		/// </summary>
		internal override void ExpandBounds(ref Point3D max, ref Point3D mini)
		{
			this.UpdateBounds();
			Point3DList point3DList = new Point3DList();
			point3DList.Add(this.maxBoundPoint);
			point3DList.Add(this.minBoundPoint);
			for (int i = 0; i < point3DList.Count; i++)
			{
				if (max.x < point3DList[i].x)
				{
					max.x = point3DList[i].x;
				}
				else
				{
					if (mini.x > point3DList[i].x)
					{
						mini.x = point3DList[i].x;
					}
				}
				if (max.y < point3DList[i].y)
				{
					max.y = point3DList[i].y;
				}
				else
				{
					if (mini.y > point3DList[i].y)
					{
						mini.y = point3DList[i].y;
					}
				}
				if (max.z < point3DList[i].z)
				{
					max.z = point3DList[i].z;
				}
				else
				{
					if (mini.z > point3DList[i].z)
					{
						mini.z = point3DList[i].z;
					}
				}
			}
		}
		internal override void CollectEntities(List<sdBase> col)
		{
		}
		/// <summary>
		/// Queues the entity as a wire object and each enabled line's arrow block as an annotation,
		/// marking the arrow inactive while the entity is hidden.
		/// </summary>
		internal override void ExportTo(DrawLists p)
		{
			p.WireObjects.Add(this);
			if (this.DimLine1)
			{
				this.arrowBlocks[0].IsActive = !this.IsHidden;
				p.Annotations.Add(this.arrowBlocks[0]);
			}
			if (this.DimLine2)
			{
				this.arrowBlocks[1].IsActive = !this.IsHidden;
				p.Annotations.Add(this.arrowBlocks[1]);
			}
		}
		internal override void OnSelected()
		{
			Counter++;
		}
		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
		{
		}
		/// <summary>
		/// Ignores the colour flag and always draws through DrawDimension with the document's
		/// renderer.
		/// </summary>
		internal override void DrawColored(bool color)
		{
			IRenderer renderer = this.document.Renderer;
			this.DrawDimension(renderer);
		}
		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
		{
		}
		internal void BuildLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, Point3D[] points)
		{
		}
		/// <summary>
		/// Grows a box in window coordinates. The arrow blocks update it themselves, then each line
		/// endpoint and text corner is projected with GetWindowPointEx before it is compared. As
		/// with the other box methods, max ≥ min is expected on entry.
		/// </summary>
		internal override void ExpandBounds(ref Point3D max, ref Point3D min, IRenderer render)
		{
			this.arrowBlocks[0].UpdateBounds(ref max, ref min, render);
			this.arrowBlocks[1].UpdateBounds(ref max, ref min, render);
			Point3D[] array = new Point3D[8];
			array[0] = this.DimLine1Points[0];
			array[1] = this.DimLine1Points[1];
			array[2] = this.DimLine2Points[0];
			array[3] = this.DimLine2Points[1];
			array[4] = this.Text.BoundingCorners[0];
			array[5] = this.Text.BoundingCorners[1];
			array[6] = this.Text.BoundingCorners[2];
			array[7] = this.Text.BoundingCorners[3];
			for (int i = 0; i < array.Length; i++)
			{
				Point3D windowPointEx = render.GetWindowPointEx(array[i]);
				if (max.x < windowPointEx.x)
				{
					max.x = windowPointEx.x;
				}
				else
				{
					if (min.x > windowPointEx.x)
					{
						min.x = windowPointEx.x;
					}
				}
				if (max.y < windowPointEx.y)
				{
					max.y = windowPointEx.y;
				}
				else
				{
					if (min.y > windowPointEx.y)
					{
						min.y = windowPointEx.y;
					}
				}
				if (max.z < windowPointEx.z)
				{
					max.z = windowPointEx.z;
				}
				else
				{
					if (min.z > windowPointEx.z)
					{
						min.z = windowPointEx.z;
					}
				}
			}
		}
		/// <summary>
		/// Projects the eight line endpoints and text corners through the frustum and keeps, for
		/// each probe, the point with the smallest or largest horizontal or vertical zoom value.
		/// The comparisons are strict, so on a tie the probe keeps the earlier point, and the
		/// probes' starting Distance values decide what counts as extreme.
		/// </summary>
		internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
		{
			Point3D[] array = new Point3D[8];
			array[0] = this.DimLine1Points[0];
			array[1] = this.DimLine1Points[1];
			array[2] = this.DimLine2Points[0];
			array[3] = this.DimLine2Points[1];
			array[4] = this.Text.BoundingCorners[0];
			array[5] = this.Text.BoundingCorners[1];
			array[6] = this.Text.BoundingCorners[2];
			array[7] = this.Text.BoundingCorners[3];
			double horizontal = 0.0;
			double vertical = 0.0;
			for (int i = 0; i < array.Length; i++)
			{
				Point3D point3D = array[i];
				frus.GetFrustumZoomValue(ref point3D, ref horizontal, ref vertical);
				if (horizontal < mostLeft.Distance)
				{
					mostLeft.Position = point3D;
					mostLeft.Distance = horizontal;
				}
				if (horizontal > mostRight.Distance)
				{
					mostRight.Position = point3D;
					mostRight.Distance = horizontal;
				}
				if (vertical < mostTop.Distance)
				{
					mostTop.Position = point3D;
					mostTop.Distance = vertical;
				}
				if (vertical > mostBottom.Distance)
				{
					mostBottom.Position = point3D;
					mostBottom.Distance = vertical;
				}
			}
		}
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			Allpts = new Point3D[8];
			Allpts[0] = this.DimLine1Points[0];
			Allpts[1] = this.DimLine1Points[1];
			Allpts[2] = this.DimLine2Points[0];
			Allpts[3] = this.DimLine2Points[1];
			Allpts[4] = this.Text.BoundingCorners[0];
			Allpts[5] = this.Text.BoundingCorners[1];
			Allpts[6] = this.Text.BoundingCorners[2];
			Allpts[7] = this.Text.BoundingCorners[3];
		}
		/// <summary>
		/// Transforms a copy of the vertices by mat and returns the midpoint and half-diagonal of
		/// their box. It also overwrites this entity's cached max/min bound points with the
		/// transformed box, and it returns without touching the outputs when there are no vertices.
		/// </summary>
		internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
		{
			if (this.VertexList.Count == 0)
			{
				return;
			}
			// Copying first keeps VertexList in world space, so only the copy is transformed.
			Point3DList point3DList = new Point3DList(this.VertexList);
			mat.TransFormPts(point3DList, point3DList.Count);
			this.maxBoundPoint = point3DList[0];
			this.minBoundPoint = point3DList[0];
			Point3D[] array = point3DList._array;
			for (int i = 1; i < point3DList.Count; i++)
			{
				if (this.maxBoundPoint.x < array[i].x)
				{
					this.maxBoundPoint.x = array[i].x;
				}
				else
				{
					if (this.minBoundPoint.x > array[i].x)
					{
						this.minBoundPoint.x = array[i].x;
					}
				}
				if (this.maxBoundPoint.y < array[i].y)
				{
					this.maxBoundPoint.y = array[i].y;
				}
				else
				{
					if (this.minBoundPoint.y > array[i].y)
					{
						this.minBoundPoint.y = array[i].y;
					}
				}
				if (this.maxBoundPoint.z < array[i].z)
				{
					this.maxBoundPoint.z = array[i].z;
				}
				else
				{
					if (this.minBoundPoint.z > array[i].z)
					{
						this.minBoundPoint.z = array[i].z;
					}
				}
			}
			middle = this.maxBoundPoint.midPoint(this.minBoundPoint);
			boundSphere = middle.Distance(this.maxBoundPoint);
		}
		/// <summary>
		/// Frozen entities draw nothing. With an owned, named block, only the block is drawn,
		/// placed by a matrix built from the plane normal. An owned block with no name triggers
		/// RegenAll, which clears ownsBlock, and drawing then continues from the computed geometry.
		/// </summary>
		internal override void RenderGeometry(IRenderer render)
		{
			if (base.Frozen)
			{
				return;
			}
			if (this.ownsBlock)
			{
				if (this.blockName != "")
				{
					sdBlock sdBlock = this.Document.Blocks.Find(this.blockName);
					render.SetXORBackgroundColor(this.LineColor._colorOgl);
					if (sdBlock != null)
					{
						// ocsPoints[2] − ocsPoints[3] is the plane normal used throughout this
						// class; GetMatrixDxf turns it into the block's orientation, and the
						// matrix is pushed and popped so later drawing is unaffected.
						Point3D point3D = this.ocsPoints[2] - this.ocsPoints[3];
						point3D.Normalize();
						sdMatrix sdMatrix = new sdMatrix();
						sdMath.GetMatrixDxf(point3D, sdMatrix);
						render.PushMatrix();
						render.MultMatrix44(sdMatrix.mat);
						sdBlock.DrawColored(true);
						render.PopMatrix();
					}
					return;
				}
				else
				{
					this.RegenAll();
				}
			}
			// Only a four-vertex dimension gets its own drawing. A tiny one collapses to its
			// midpoint, and lines and text are drawn only after a successful layout has set
			// isUpdating; in both cases the base class renders afterwards.
			if (this.VertexList.Count == 4)
			{
				if (!this.IsVisibleIn(render))
				{
					return;
				}
				if (this.BoundingSphereRadius < render.TooSmallLimit)
				{
					render.DrawSinglePoint(this.middlePoint);
				}
				else
				{
					if (this.isUpdating)
					{
						this.Text.RenderGeometry(render);
						render.SetXORBackgroundColor(this.dimStyleData.DimLineColor._colorOgl);
						this.DrawDimensionLines(render, false);
					}
				}
				base.RenderGeometry(render);
				return;
			}
			else
			{
				base.RenderGeometry(render);
				return;
			}
		}
		/// <summary>
		/// Handles an owned block like RenderGeometry, but looks it up by dictionary index and
		/// draws it without the matrix. With colour on, each part uses the entity colour when its
		/// style colour is ByBlock and the style colour otherwise; with colour off, only
		/// DrawExtensionLines and the text body are drawn.
		/// </summary>
		internal override void DrawWithBounds(IRenderer render, bool drawColor, double boundsphere, double textsize)
		{
			if (this.ownsBlock)
			{
				if (this.blockName != "")
				{
					sdBlock sdBlock = this.Document.Blocks.Blocks[this.blockName] as sdBlock;
					if (sdBlock != null)
					{
						if (drawColor)
						{
							render.Set2DColor(this.LineColor._colorOgl);
						}
						sdBlock.DrawColored(drawColor);
					}
					return;
				}
				else
				{
					this.RegenAll();
				}
			}
			if (drawColor)
			{
				if (this.dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
				{
					render.Set2DColor(this.LineColor._colorOgl);
				}
				else
				{
					render.Set2DColor(this.dimStyleData.ExtLineColor._colorOgl);
				}
				if (this.isUpdating)
				{
					if (this.dimStyleData.TextColor.ByColor == ByType.ByBlock)
					{
						this.Text.DrawColored(false);
					}
					else
					{
						render.Set2DColor(this.Text.LineColor._colorOgl);
						this.Text.DrawWithDetail(render, boundsphere, 1000.0, true);
					}
				}
				if (this.dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
				{
					render.Set2DColor(this.LineColor._colorOgl);
				}
				else
				{
					render.Set2DColor(this.dimStyleData.DimLineColor._colorOgl);
				}
				this.DrawDimensionLines(render, false);
				return;
			}
			else
			{
				if (this.isUpdating)
				{
					this.DrawExtensionLines(render, false);
					this.Text.DrawBody(render);
					return;
				}
				return;
			}
		}
		/// <summary>
		/// XOR variant of DrawDimension used for overlays. It records in DispStatus whether the
		/// entity was drawn in full (pass) or as a single point. Text and dimension lines appear
		/// only after a layout has set isUpdating, while the frame and leader are drawn whenever
		/// they are enabled.
		/// </summary>
		internal override void RenderOverlay(IRenderer render)
		{
			if (base.Frozen)
			{
				return;
			}
			if (this.ownsBlock)
			{
				if (this.blockName != "")
				{
					sdBlock sdBlock = this.Document.Blocks.Find(this.blockName);
					render.SetXorColor(this.LineColor._colorOgl);
					if (sdBlock != null)
					{
						sdBlock.DrawColored(true);
					}
					return;
				}
				else
				{
					this.RegenAll();
				}
			}
			if (this.VertexList.Count == 4)
			{
				this.InteractionAttributes.DispStatus = DisplayStatus.pass;
				if (this.BoundingSphereRadius < render.TooSmallLimit)
				{
					render.DrawSinglePoint(this.middlePoint);
					this.InteractionAttributes.DispStatus = DisplayStatus.point;
					return;
				}
				if (this.dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
				{
					render.SetXorColor(this.LineColor._colorOgl);
				}
				else
				{
					render.SetXorColor(this.dimStyleData.ExtLineColor._colorOgl);
				}
				// A nonzero extension-line offset marks the centre and vertex 1 with single
				// points.
				if (this.ExtLineOffset != 0.0)
				{
					render.DrawSinglePoint(this.VertexList[0]);
					render.DrawSinglePoint(this.VertexList[1]);
				}
				if (this.extLineWeight != 0f)
				{
					render.SetLineWidth(this.extLineWeight);
				}
				if (this.extLineWeight != 0f)
				{
					render.SetLineWidth(1f);
				}
				if (this.isUpdating)
				{
					if (this.TextColor.ByColor == ByType.ByBlock)
					{
						this.Text.DrawColored(false);
					}
					else
					{
						this.Text.DrawTextBody(render, true);
					}
					if (this.dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
					{
						render.SetXorColor(this.LineColor._colorOgl);
					}
					else
					{
						render.SetXorColor(this.dimStyleData.DimLineColor._colorOgl);
					}
					this.DrawDimensionLines(render, false);
				}
				if (this.dimStyleData.TextFrame)
				{
					render.DrawLineLoop(this.TextFrameCorners);
				}
				if (this.HasLeader)
				{
					render.DrawLine(this.LeaderPoints, false);
				}
			}
		}
		/// <summary>
		/// Builds the culling outline from the text's own lines plus one segment for each
		/// consecutive pair of each enabled line's points, and adds arrow-block edges for each
		/// enabled line.
		/// </summary>
		internal override FrustumCullShape CreateCullInfo()
		{
			FrustumCullShape textShape = this.Text.CreateCullInfo();
			FrustumCullShape shape = new FrustumCullShape();
			shape.Lines.AddRange(textShape.Lines);
			if (this.DimLine1)
			{
				for (int i = 0; i < this.DimLine1Points.Length - 1; i++)
				{
					shape.Lines.Add(new LineItem(this.DimLine1Points[i], this.DimLine1Points[i + 1]));
				}
				this.arrowBlocks[1].ExportEdges(shape);
			}
			if (this.DimLine2)
			{
				for (int j = 0; j < this.DimLine2Points.Length - 1; j++)
				{
					shape.Lines.Add(new LineItem(this.DimLine2Points[j], this.DimLine2Points[j + 1]));
				}
				this.arrowBlocks[0].ExportEdges(shape);
			}
			return shape;
		}
		/// <summary>
		/// Body pass: an owned, named block is drawn through the normal-based matrix without
		/// colour. Otherwise, after a successful layout, the lines are drawn, and the text body is
		/// left out while the selection is being dragged.
		/// </summary>
		internal override void DrawBody(IRenderer render)
		{
			if (base.Frozen)
			{
				return;
			}
			if (this.ownsBlock && this.blockName != "")
			{
				sdBlock sdBlock = this.Document.Blocks.Blocks[this.blockName] as sdBlock;
				if (sdBlock != null)
				{
					Point3D point3D = this.ocsPoints[2] - this.ocsPoints[3];
					point3D.Normalize();
					sdMatrix sdMatrix = new sdMatrix();
					sdMath.GetMatrixDxf(point3D, sdMatrix);
					render.PushMatrix();
					render.MultMatrix44(sdMatrix.mat);
					sdBlock.DrawColored(false);
					render.PopMatrix();
				}
				return;
			}
			if (this.VertexList.Count == 4)
			{
				if (this.BoundingSphereRadius < render.TooSmallLimit)
				{
					render.DrawSinglePoint(this.middlePoint);
					return;
				}
				if (this.isUpdating)
				{
					this.DrawExtensionLines(render, false);
					if (this.Document.Selections.IsInMotion)
					{
						return;
					}
					this.Text.DrawBody(render);
				}
			}
		}
		/// <summary>
		/// Wireframe pass for four-vertex dimensions: it draws the dimension lines and text
		/// wireframe after a successful layout, or a single point when the entity is too small on
		/// screen.
		/// </summary>
		internal override void Draw(IRenderer render)
		{
			if (this.VertexList.Count == 4)
			{
				if (this.BoundingSphereRadius < render.TooSmallLimit)
				{
					render.DrawSinglePoint(this.middlePoint);
					return;
				}
				if (this.isUpdating)
				{
					this.DrawDimensionLines(render, false);
					this.Text.DrawWireframe();
				}
			}
		}
		/// <summary>
		/// The highlight and shaded passes skip entities that are not visible in the renderer and
		/// otherwise draw the full dimension; DrawWireframe does the same without the visibility
		/// test.
		/// </summary>
		internal override void DrawHighlight(IRenderer render)
		{
			if (!this.IsVisibleIn(render))
			{
				return;
			}
			this.DrawDimension(render);
		}
		internal override void DrawWireframe()
		{
			IRenderer renderer = this.document.Renderer;
			this.DrawDimension(renderer);
		}
		internal override void RenderShaded(IRenderer render)
		{
			if (!this.IsVisibleIn(render))
			{
				return;
			}
			this.DrawDimension(render);
		}
		/// <summary>
		/// Draws one segment between two vertex indices, both of which must be below
		/// VertexList.Count.
		/// </summary>
		internal void DrawVertexLine(int a, int b, IRenderer c)
		{
			Point3DList point3DList = new Point3DList();
			point3DList.Add(this.VertexList[a]);
			point3DList.Add(this.VertexList[b]);
			c.DrawLine(point3DList, false);
		}
		/// <summary>
		/// Works in the text's object coordinates: the vertices are mapped into them, the text
		/// point and leader are computed there, then the text point, vertices and leader are mapped
		/// back, so the inverse and forward transforms must stay paired. It reads vertices 3 and 4
		/// and TextFrameCorners, so all of these must exist.
		/// </summary>
		internal void UpdateTextPlacement()
		{
			sdMatrix oCSMatrix = this.Text.GetOCSMatrix();
			sdMatrix sdMatrix = oCSMatrix.Inverse();
			sdMatrix.TransFormPts(this.VertexList._array);
			Line3D line3D = new Line3D(this.VertexList[3], this.VertexList[4]);
			// The leader's horizontal run is one eighth of the 3–4 line. A line of length 8 gives
			// a run of 1, so the line moves right by 4 + 1 = 5 and up by 1.5 × (text height + gap)
			// + gap.
			double leaderRun = line3D.Length / 8.0;
			line3D.Move(new Point3D(line3D.Length / 2.0 + leaderRun,
                (this.Text.Height + (double)this.DimGap) * 1.5 + (double)this.DimGap, 0.0));
			Point3D point3D = line3D.GetPoint(0.5);
			Point3D lineMidPoint = this.VertexList[3].midPoint(this.VertexList[4]);
			// The three leader points are the 3–4 midpoint, a point one run to the right and one
			// text-height-plus-gap up, and a point at that height shifted right by the length of
			// the frame's first edge.
			this.LeaderPoints = new Point3D[3];
			this.LeaderPoints[0] = lineMidPoint;
			this.LeaderPoints[1] = new Point3D(lineMidPoint.x + leaderRun, lineMidPoint.y + (this.Text.Height + (double)this.DimGap), 0.0);
			this.LeaderPoints[2] = new Point3D(lineMidPoint.x + this.TextFrameCorners[0].Distance(this.TextFrameCorners[1]), lineMidPoint.y + (this.Text.Height + (double)this.DimGap), 0.0);
			oCSMatrix.TransFormPts(ref point3D);
			this.Text.SetWorldVertex(0, point3D);
			oCSMatrix.TransFormPts(this.VertexList._array);
			oCSMatrix.TransFormPts(this.LeaderPoints);
		}
		/// <summary>
		/// ApplyTextFrame runs first so TextFrameCorners match the current text; textWidth is then
		/// read from text vertices 3 and 4.
		/// </summary>
		private void UpdateTextWidth()
		{
			this.ApplyTextFrame();
			this.textWidth = this.Text.VertexList[3].Distance(this.Text.VertexList[4]);
		}

		/// <summary>
		/// Lays out the text. It sets the height and width factor from the style, picks an
		/// orientation and builds the label. It then places the text inside, above, outside past
		/// vertex 1 or beside a short leader, depending on fit and on the style's movement and
		/// justification settings. isUpdating ends true after a layout and false when the normal or
		/// direction is NaN, which stops the draw methods from drawing lines and text.
		/// </summary>
		internal void LayoutDimension()
		{
			this.UpdatePrecisionFormat();
			// A text-style height of 0 means the style does not fix the height, so the dimension
			// text height times the overall scale is used instead; 0.18 × 2 gives 0.36.
			if (this.dimStyleData.GetTextStyle().Height == 0.0)
			{
				this.Text.TextHeight = this.dimStyleData.TextHeight * this.OverallScale;
			}
			else
			{
				this.Text.TextHeight = this.dimStyleData.GetTextStyle().Height;
			}
			// The text is rebuilt only when the width factor actually changes.
			if (this.Text.WidthScale != this.dimStyleData.GetTextStyle().WidthFactor)
			{
				this.Text.WidthScale = this.dimStyleData.GetTextStyle().WidthFactor;
				this.Text.RebuildText();
			}
			Point3D point3D = new Point3D(1.0, 0.0, 0.0);
			Point3D planeNormal = new Point3D(0.0, 0.0, 0.0);
			planeNormal = sdMath.Vector(this.ocsPoints[2], this.ocsPoints[3]);
			this.Text.VertexList[0] = new Point3D(0.0, 0.0, 0.0);
			// The direction starts as the x axis and becomes the diameter direction for Above
			// justification or for the zero value of the horizontal-justification enum.
			if (this.dimStyleData.TextVerJustValue == DimTextVerJust.Above)
			{
				point3D = sdMath.Vector(this.VertexList[1], this.VertexList[0]);
			}
			else
			{
				if (this.dimStyleData.TextHorJustValue == default(DimTextHorJust))
				{
					point3D = sdMath.Vector(this.VertexList[1], this.VertexList[0]);
				}
			}
			Point3D vec = new Point3D(0.0, 0.0, 0.0);
			planeNormal.Normalize();
			point3D.Normalize();
			// The cross product of the normal and the direction is tested against world +Y. When
			// its dot product is ≤ 0, the direction is reversed so the text's up side faces
			// upward; a direction exactly equal to +Y skips the test.
			vec.crossProd(planeNormal, point3D);
			vec.Normalize();
			if (!point3D.Equal(new Point3D(0.0, 1.0, 0.0)))
			{
				Point3D v = new Point3D(0.0, 1.0, 0.0);
				double upDot = sdMath.Dot(vec, v);
				if (upDot <= 0.0)
				{
					point3D = point3D.InverseVec();
				}
			}
			double measurement = this.Measurement;
			if (!planeNormal.IsNaN() && !point3D.IsNaN())
			{
				this.Text.SetOcsOrigin(new Point3D(0.0, 0.0, 0.0));
				Point3D[] array = this.Document.ActiveView.GetViewAxes();
				Point3D textAxis = this.AxisX;
				// The fit test needs a current textWidth, so it is refreshed before the axis is
				// chosen.
				this.UpdateTextWidth();
				// Text that fits is laid along the view's x axis, and the style's inside alignment
				// is switched off for add-leader or the zero movement value and on otherwise. Text
				// that does not fit follows the dimension direction only when outside alignment is
				// set.
				if (!this.TextDoesNotFit())
				{
					if (this.dimStyleData.TextMovementValue == TextMoveEnum.MoveTextAddLeader || this.dimStyleData.TextMovementValue == default(TextMoveEnum))
					{
						this.dimStyleData.TextInsideAlign = false;
					}
					else
					{
						this.dimStyleData.TextInsideAlign = true;
					}
					textAxis = array[0];
				}
				else
				{
					if (this.TextOutsideAlign)
					{
						if (this.DimensionType == DimType.Rotated)
						{
							textAxis = point3D;
						}
						else
						{
							textAxis = sdMath.Vector(this.VertexList[1], this.VertexList[0]);
						}
					}
				}
				// An axis that points against the view x axis is reversed so the text reads left
				// to right on screen.
				double viewXDot = sdMath.Dot(array[0], textAxis);
				if (viewXDot < 0.0)
				{
					textAxis = textAxis.InverseVec();
				}
				sdMatrix sdMatrix = new sdMatrix();
				sdMath.GetMatrixAx(this.AxisZ, textAxis, sdMatrix);
				this.Text.ApplyMatrix(sdMatrix);
				this.Text.VertexList[0] = this.VertexList[3];
				// An empty override gives symbol + prefix + FormatMeasurement(measurement ×
				// LinearScale) + suffix; with measurement 10 and LinearScale 1, the value
				// formatted is 10. With an override, the first layout segment, if there is one, is
				// replaced by the formatted value.
				if (this.TextOverride == "")
				{
					this.Text.Text = this.GetMeasurementLabel() + this.Prefix + this.FormatMeasurement(measurement * (double)this.LinearScale) + this.Suffix;
				}
				else
				{
					this.Text.Text = this.TextOverride;
					this.layerLink = this.Text.TextLayout.GetFirstSegment();
					if (this.layerLink != null)
					{
						this.layerLink.Text = this.FormatMeasurement(measurement * (double)this.LinearScale);
						this.layerLink.TextObject.Text = this.layerLink.Text;
					}
				}
				sdUnits units = new sdUnits();
				units.ParseArchitectural(this.Text.Text);
				// The text rectangle is made 10% wider than the computed text width, so 2.0
				// becomes 2.2.
				this.Text.RectWidth = this.Text.ComputeTextWidth() * 1.1;
				this.Text.UpdateGeometry();
				// The placement below recomputes these three flags, so they must start false.
				this.textAboveLine = false;
				this.textOutsideLine = false;
				this.HasLeader = false;
				this.UpdateTextWidth();
				// textWidth is measured again because the label and rectangle have just changed.
				if (this.TextDoesNotFit())
				{
					// flag stays true unless the fit mode is Arrows or BestFit and the text is no
					// wider than the line; when it is false, the outside offset below uses the
					// doubled arrow allowance.
					bool flag = true;
					if (this.DimFit == DimFitEnum.Arrows || this.DimFit == DimFitEnum.BestFit)
					{
						if (!this.TextWiderThanLine())
						{
							flag = false;
						}
					}
					if (this.dimStyleData.TextMovementValue == TextMoveEnum.MoveTextAddLeader || this.dimStyleData.TextMovementValue == default(TextMoveEnum))
					{
						Point3D aboveOffset = new Point3D();
						// For Above justification, the text's left edge is shifted to start at
						// vertex 3, and the text point moves along that edge by gap × scale plus
						// half the edge length; the resulting offset is kept in aboveOffset for
						// the branches below.
						if (this.dimStyleData.TextVerJustValue == DimTextVerJust.Above)
						{
							Line3D line3D = new Line3D(this.Text.ocsPoints[3], this.Text.ocsPoints[1]);
							Point3D pointAbs = this.VertexList[3] - this.Text.ocsPoints[3];
							line3D.Move(pointAbs);
							double length = this.Text.GetLeftEdgeLength();
							double edgeFraction = ((double)this.DimGap * this.OverallScale + length / 2.0) / line3D.Length;
							aboveOffset = line3D.GetPoint(edgeFraction) - this.Text.VertexList[0];
							this.textAboveLine = true;
						}
						if (this.TextInside)
						{
							this.Text.VertexList[0] += aboveOffset;
							this.Text.UpdateGeometry();
						}
						else
						{
							if (this.dimStyleData.TextVerJustValue == DimTextVerJust.Above)
							{
								double ye = this.Text.BoundingCorners[0].Distance(this.Text.BoundingCorners[1]);
								Line3D diameterLine = new Line3D(this.VertexList[0], this.VertexList[1]);
								double arrowFactor = 1.0;
								if (this.IsTextOutsideArrows() || this.DimFit == DimFitEnum.Arrows || this.DimFit == default(DimFitEnum))
								{
									arrowFactor = 2.0;
								}
								double outsideDistance = 0.0;
								// Pushes the text past vertex 1 along the centre-to-vertex-1 line.
								// With ArrowSize 0.18, factor 2, scale 1, a corner 0–1 extent of
								// 0.5 and a line length of 5, the distance is 0.36 + 0.25 + 5 =
								// 5.61, a fraction of 1.122, so the text sits 0.61 beyond vertex
								// 1.
								outsideDistance = this.ArrowSize * arrowFactor * this.OverallScale + ye / 2.0 + diameterLine.Length;
								Point3D outsidePoint = diameterLine.GetPoint(outsideDistance / diameterLine.Length);
								this.Text.VertexList[0] = outsidePoint + aboveOffset;
								this.Text.UpdateGeometry();
								this.textOutsideLine = true;
							}
							else
							{
								// Without Above justification, the text moves outside only for the
								// Text, BestFit or zero fit modes; in other modes it stays where
								// the earlier UpdateGeometry left it.
								if (this.DimFit == DimFitEnum.Text || this.DimFit == default(DimFitEnum) || this.DimFit == DimFitEnum.BestFit)
								{
									double ye = this.Text.BoundingCorners[0].Distance(this.Text.BoundingCorners[1]);
									Line3D diameterLine = new Line3D(this.VertexList[0], this.VertexList[1]);
									double arrowFactor = 1.0;
									if (!flag || this.IsTextOutsideArrows() || this.DimFit == DimFitEnum.Arrows || this.DimFit == default(DimFitEnum))
									{
										arrowFactor = 2.0;
									}
									double outsideDistance = 0.0;
									outsideDistance = this.ArrowSize * arrowFactor * this.OverallScale + ye / 2.0 + diameterLine.Length;
									Point3D outsidePoint = diameterLine.GetPoint(outsideDistance / diameterLine.Length);
									this.Text.VertexList[0] = outsidePoint;
									this.Text.UpdateGeometry();
									this.textOutsideLine = true;
								}
							}
						}
					}
					else
					{
						// For other text-movement settings, the text is placed above the line the
						// same way as in the Above case, with no outside move.
						Line3D line3D = new Line3D(this.Text.ocsPoints[3], this.Text.ocsPoints[1]);
						Point3D pointAbs = this.VertexList[3] - this.Text.ocsPoints[3];
						line3D.Move(pointAbs);
						double length = this.Text.GetLeftEdgeLength();
						double edgeFraction = ((double)this.DimGap * this.OverallScale + length / 2.0) / line3D.Length;
						this.Text.VertexList[0] = line3D.GetPoint(edgeFraction);
						this.Text.UpdateGeometry();
						this.textAboveLine = true;
					}
				}
				else
				{
					// When the text fits, a leader is added only for add-leader or the zero
					// movement value. The text shifts along x by half its corner 0–1 extent plus a
					// run of 0.2 × scale, so an extent of 0.5 at scale 1 gives 0.45; the sign
					// depends on how the diameter direction faces the view x axis.
					this.Text.UpdateGeometry();
					if (this.dimStyleData.TextMovementValue == TextMoveEnum.MoveTextAddLeader || this.dimStyleData.TextMovementValue == default(TextMoveEnum))
					{
						this.HasLeader = true;
						double leaderRun = 0.2 * this.OverallScale;
						this.LeaderPoints = new Point3D[2];
						this.LeaderPoints[0] = this.VertexList[3];
						Point3D dimDirection = sdMath.Vector(this.VertexList[1], this.VertexList[0]);
						// Outside the circle the direction is reversed, so the text and leader go
						// to the opposite side.
						if (!this.textInsideCircle)
						{
							dimDirection = dimDirection.InverseVec();
						}
						double halfTextHeight = this.Text.BoundingCorners[0].Distance(this.Text.BoundingCorners[1]) / 2.0;
						viewXDot = sdMath.Dot(array[0], dimDirection);
						if (viewXDot < 0.0)
						{
							this.Text.Move(new Point3D(halfTextHeight + leaderRun, 0.0, 0.0));
							this.LeaderPoints[1] = this.LeaderPoints[0] + new Point3D(leaderRun, 0.0, 0.0);
						}
						else
						{
							this.Text.Move(new Point3D(-(halfTextHeight + leaderRun), 0.0, 0.0));
							this.LeaderPoints[1] = this.LeaderPoints[0] - new Point3D(leaderRun, 0.0, 0.0);
						}
						this.Text.UpdateGeometry();
					}
					else
					{
						this.HasLeader = false;
					}
				}
				this.isUpdating = true;
				return;
			}
			this.isUpdating = false;
		}
		/// <summary>
		/// Lays out arrows for text that does not fit and falls back to PlaceInsideArrows when it
		/// does fit. When the arrows do not fit, the fit mode is Arrows or its zero value, or the
		/// text stayed inside the line, both arrows sit at the diameter ends pointing toward the
		/// midpoint. The lines then run outward two arrow sizes past each end, and the vertex-1
		/// side is extended further by the text width for Above justification.
		/// </summary>
		internal void LayoutArrows()
		{
			if (this.TextDoesNotFit())
			{
				Point3D textNormal = sdMath.Vector(this.Text.ocsPoints[2], this.Text.ocsPoints[3]);
				Point3D arrowDir0 = new Point3D(0.0, 0.0, 0.0);
				Point3D arrowDir1 = new Point3D(0.0, 0.0, 0.0);
				if (this.ArrowsDoNotFit() || this.DimFit == DimFitEnum.Arrows || this.DimFit == default(DimFitEnum) || (!this.textOutsideLine))
				{
					Point3D point3D = this.VertexList[0];
					Point3D midPoint = point3D.midPoint(this.VertexList[1]);
					arrowDir0 = sdMath.Vector(this.VertexList[0], midPoint);
					arrowDir1 = sdMath.Vector(this.VertexList[1], midPoint);
					this.arrowBlocks[0].Configure(textNormal, arrowDir0, this.VertexList[0], this.LineColor.RGBColor, this.dimStyleData.ArrowSize * this.OverallScale);
					this.arrowBlocks[1].Configure(textNormal, arrowDir1, this.VertexList[1], this.LineColor.RGBColor, this.dimStyleData.ArrowSize * this.OverallScale);
					sdBox boundingBox = this.Text.GetBoundingBox();
					Line3D line3D = new Line3D(this.VertexList[0], this.VertexList[1]);
					double width = boundingBox.GetWidth();
					// With ArrowSize 0.18 and a line length of 5, this gives 5.36, so the second
					// line ends 0.36 beyond vertex 1; the first line's end uses the negative
					// fraction −0.072, which is 0.36 behind the centre.
					double extendedLength = this.ArrowSize * 2.0 + line3D.Length;
					if (this.dimStyleData.TextVerJustValue == DimTextVerJust.Above)
					{
						extendedLength += width;
					}
					Point3D line2End = line3D.GetPoint(extendedLength / line3D.Length);
					this.DimLine2Points[0] = this.VertexList[1];
					this.DimLine2Points[1] = line2End;
					Point3D line1End = line3D.GetPoint(-(this.ArrowSize * 2.0 / line3D.Length));
					this.DimLine1Points[0] = this.VertexList[0];
					this.DimLine1Points[1] = line1End;
					return;
				}
				Point3D diameterMid = this.VertexList[0].midPoint(this.VertexList[1]);
				arrowDir0 = sdMath.Vector(diameterMid, this.VertexList[0]);
				arrowDir1 = sdMath.Vector(diameterMid, this.VertexList[1]);
				this.arrowBlocks[0].Configure(textNormal, arrowDir0, this.VertexList[0], this.LineColor.RGBColor, this.dimStyleData.ArrowSize * this.OverallScale);
				this.arrowBlocks[1].Configure(textNormal, arrowDir1, this.VertexList[1], this.LineColor.RGBColor, this.dimStyleData.ArrowSize * this.OverallScale);
				this.DimLine1Points[0] = this.VertexList[0];
				this.DimLine1Points[1] = diameterMid;
				if (this.textOutsideLine)
				{
					sdBox boundingBox = this.Text.GetBoundingBox();
					Line3D line3D = new Line3D(this.VertexList[0], this.VertexList[1]);
					double width = boundingBox.GetWidth();
					double extendedLength = this.ArrowSize * 2.0 + line3D.Length;
					if (this.dimStyleData.TextVerJustValue == DimTextVerJust.Above)
					{
						extendedLength += width;
					}
					Point3D line2End = line3D.GetPoint(extendedLength / line3D.Length);
					this.DimLine2Points[0] = diameterMid;
					this.DimLine2Points[1] = line2End;
					return;
				}
				this.DimLine2Points[0] = this.VertexList[1];
				this.DimLine2Points[1] = diameterMid;
				return;
			}
			else
			{
				this.PlaceInsideArrows();
			}
		}
		/// <summary>
		/// Builds a frame around the text: the text corners are mapped into text object
		/// coordinates, scaled about the frame centre so the frame clears the text by the dim gap,
		/// then mapped back. With a gap of 0.1, a corner 0–1 extent of 0.5 gives a factor of 1 +
		/// 0.1/0.5 = 1.2, and a corner 0–3 extent of 2 gives 1 + 0.1/1 = 1.1.
		/// </summary>
		internal void ApplyTextFrame()
		{
			sdMatrix oCSMatrix = this.Text.GetOCSMatrix();
			sdMatrix sdMatrix = oCSMatrix.Inverse();
			// Cloning leaves the text's own corner array unchanged while the frame is transformed.
			this.TextFrameCorners = (Point3D[])this.Text.BoundingCorners.Clone();
			sdMatrix.TransFormPts(this.TextFrameCorners);
			double heightRatio = Math.Abs((double)this.DimGap);
			double dy = this.Text.BoundingCorners[0].Distance(this.Text.BoundingCorners[1]);
			heightRatio /= dy;
			double heightScale = heightRatio + 1.0;
			double widthScale = Math.Abs((double)this.DimGap);
			dy = this.Text.BoundingCorners[0].Distance(this.Text.BoundingCorners[3]);
			widthScale /= dy / 2.0;
			widthScale += 1.0;
			sdMatrix frameScale = new sdMatrix();
			frameScale.SetIdentity();
			frameScale.Scale(heightScale, widthScale, 1.0, this.TextFrameCorners[0].midPoint(this.TextFrameCorners[2]));
			frameScale.TransFormPts(this.TextFrameCorners);
			oCSMatrix.TransFormPts(this.TextFrameCorners);
		}
		/// <summary>
		/// True only when the text does not fit and the arrows do not fit either.
		/// </summary>
		internal bool IsTextOutsideArrows()
		{
			if (this.TextDoesNotFit())
			{
				if (this.ArrowsDoNotFit())
				{
					return true;
				}
				return false;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Lays the first line from vertex 1 to vertex 3 with its arrow at vertex 1. With no-leader
		/// text movement, it also trims both lines where they meet the text frame, toward vertex 3
		/// inside the circle and toward the centre outside it, and adds the second line and
		/// reversed arrow at vertex 2. It reads TextFrameCorners, so ApplyTextFrame must run first.
		/// </summary>
		private void PlaceArrows()
		{
			this.DimLine1Points[0] = this.VertexList[1];
			this.DimLine1Points[1] = this.VertexList[3];
			Point3D textNormal = sdMath.Vector(this.Text.ocsPoints[2], this.Text.ocsPoints[3]);
			Point3D arrowDir0 = sdMath.Vector(this.DimLine1Points[1], this.DimLine1Points[0]);
			// Text outside the circle with no leader reverses the first arrow's direction.
			if ((!this.textInsideCircle) && this.TextMovement == TextMoveEnum.MoveTextNoLeader)
			{
				arrowDir0 = sdMath.Vector(this.DimLine1Points[0], this.DimLine1Points[1]);
			}
			this.arrowBlocks[0].Configure(textNormal, arrowDir0, this.VertexList[1], this.LineColor.RGBColor, this.dimStyleData.ArrowSize * this.OverallScale);
			if (this.TextMovement == TextMoveEnum.MoveTextNoLeader)
			{
				Point3D arrowDir1 = arrowDir0.InverseVec();
				if (this.textInsideCircle)
				{
					this.DimLine1Points[1] = this.FindNearestIntersection(this.DimLine1Points[0], this.VertexList[3], true);
					this.DimLine2Points[0] = this.VertexList[2];
					this.DimLine2Points[1] = this.FindNearestIntersection(this.DimLine2Points[0], this.VertexList[3], true);
				}
				else
				{
					this.DimLine1Points[1] = this.FindNearestIntersection(this.DimLine1Points[0], this.VertexList[0], true);
					this.DimLine2Points[0] = this.VertexList[2];
					this.DimLine2Points[1] = this.FindNearestIntersection(this.DimLine2Points[0], this.VertexList[0], true);
				}
				this.arrowBlocks[1].Configure(textNormal, arrowDir1, this.VertexList[2], this.LineColor.RGBColor, this.dimStyleData.ArrowSize * this.OverallScale);
			}
		}
		/// <summary>
		/// Arrow step of regeneration; RecalculateArcPoints calls it after the text frame has been
		/// rebuilt.
		/// </summary>
		internal override void UpdateArrows()
		{
			this.PlaceArrows();
		}
		/// <summary>
		/// Puts arrows at both diameter ends, pointing outward from the midpoint. With Above
		/// justification and inside alignment, both lines stop at the chord point; otherwise each
		/// line is cut at its nearest text-frame crossing and keeps its target end when there is
		/// none. It then clears DimLine1, which the draw and bounds methods test.
		/// </summary>
		private void PlaceInsideArrows()
		{
			Point3D textNormal = sdMath.Vector(this.Text.ocsPoints[2], this.Text.ocsPoints[3]);
			Point3D arrowDir0 = new Point3D(0.0, 0.0, 0.0);
			Point3D arrowDir1 = new Point3D(0.0, 0.0, 0.0);
			Point3D point3D = this.VertexList[0].midPoint(this.VertexList[1]);
			arrowDir0 = sdMath.Vector(point3D, this.VertexList[0]);
			arrowDir1 = sdMath.Vector(point3D, this.VertexList[1]);
			Line3D line3D = new Line3D(this.VertexList[0], this.VertexList[1]);
			Point3D chordPoint = line3D.GetPointAbs(this.DistFromChord);
			if (this.dimStyleData.TextVerJustValue == DimTextVerJust.Above && this.dimStyleData.TextInsideAlign)
			{
				this.DimLine1Points[0] = this.VertexList[0];
				this.DimLine1Points[1] = chordPoint;
				this.DimLine2Points[0] = this.VertexList[1];
				this.DimLine2Points[1] = chordPoint;
			}
			else
			{
				this.DimLine1Points[0] = this.VertexList[0];
				this.DimLine1Points[1] = this.FindNearestIntersection(this.VertexList[0], this.VertexList[2], true);
				this.DimLine2Points[0] = this.VertexList[1];
				this.DimLine2Points[1] = this.FindNearestIntersection(this.VertexList[1], chordPoint, true);
			}
			this.DimLine1 = false;
			this.arrowBlocks[0].Configure(textNormal, arrowDir0, this.VertexList[0], this.LineColor.RGBColor, this.dimStyleData.ArrowSize * this.OverallScale);
			this.arrowBlocks[1].Configure(textNormal, arrowDir1, this.VertexList[1], this.LineColor.RGBColor, this.dimStyleData.ArrowSize * this.OverallScale);
		}
		/// <summary>
		/// True when the arrows do not fit or the fit mode is Arrows or its zero value.
		/// </summary>
		private bool ArrowsOutside()
		{
			if (this.ArrowsDoNotFit() || this.DimFit == DimFitEnum.Arrows || this.DimFit == default(DimFitEnum))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Tests the centre-to-vertex-1 distance, which is one radius.
		/// </summary>
		private bool ArrowsDoNotFit()
		{
			double dy = this.VertexList[0].Distance(this.VertexList[1]);
			return this.IsTooShort(dy);
		}
		/// <summary>
		/// A distance counts as too short when two arrows and two gaps at the current scale reach
		/// it. With ArrowSize 0.18, a gap of 0.09 and scale 1, (0.18 + 0.09) × 2 = 0.54, so 0.54 or
		/// less is too short; the sign of the gap is ignored.
		/// </summary>
		private bool IsTooShort(double distance)
		{
			return (this.ArrowSize + Math.Abs((double)this.DimGap)) * 2.0 * this.OverallScale >= distance;
		}
		/// <summary>
		/// With Above justification, the text fails to fit when the line is too short or the text
		/// is at least as long as the line; otherwise text plus two arrow lengths must not exceed
		/// the line. With width 2, ArrowSize 0.18 and scale 1, 2.36 &gt; 2.3, so a line of 2.3
		/// fails and one of 2.36 passes.
		/// </summary>
		private bool TextDoesNotFit()
		{
			double width = this.textWidth;
			double lineLength = this.VertexList[0].Distance(this.VertexList[1]);
			if (this.dimStyleData.TextVerJustValue == DimTextVerJust.Above)
			{
				if (this.IsTooShort(lineLength))
				{
					return true;
				}
				if (width >= lineLength)
				{
					return true;
				}
			}
			else
			{
				if (width + this.ArrowSize * this.OverallScale * 2.0 > lineLength)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Text forced inside is never treated as too wide; otherwise the result is true only when
		/// textWidth strictly exceeds the centre-to-vertex-1 distance.
		/// </summary>
		private bool TextWiderThanLine()
		{
			if (this.dimStyleData.TextInside)
			{
				return false;
			}
			double width = this.textWidth;
			double lineLength = this.VertexList[0].Distance(this.VertexList[1]);
			if (width > lineLength)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Full regeneration driven from the text point: it takes the third branch of
		/// RecalculateArcPoints, which any value other than 1 or 2 selects.
		/// </summary>
		public void RegenAll()
		{
			this.RecalculateArcPoints(3);
		}
		/// <summary>
		/// Rebuilds the geometry after a vertex changed. RI 1 or 2 means that diameter end was
		/// dragged: the line from the centre through it sets the direction, both ends go to ±Radius
		/// with RI's end on the positive side, and vertex 3 goes to DistFromChord. Any other RI
		/// keeps vertex 3 and aims the diameter at it. With fewer than four vertices nothing
		/// changes.
		/// </summary>
		internal void RecalculateArcPoints(int RI)
		{
			if (this.VertexList.Count < 4)
			{
				return;
			}
			Line3D line3D = null;
			if (RI == 1)
			{
				line3D = new Line3D(this.CenterPoint, this.VertexList[1]);
				this.VertexList[1] = line3D.GetPointAbs(this.Radius);
				this.VertexList[2] = line3D.GetPointAbs(-this.Radius);
				Point3D chordPoint = line3D.GetPointAbs(this.DistFromChord);
				this.VertexList[3] = chordPoint;
			}
			else
			{
				if (RI == 2)
				{
					line3D = new Line3D(this.CenterPoint, this.VertexList[2]);
					this.VertexList[1] = line3D.GetPointAbs(-this.Radius);
					this.VertexList[2] = line3D.GetPointAbs(this.Radius);
					Point3D chordPoint = line3D.GetPointAbs(this.DistFromChord);
					this.VertexList[3] = chordPoint;
				}
				else
				{
					Point3D centerPoint = this.CenterPoint;
					// When vertex 3 sits on the centre (within 1e-9), a line through it would have
					// no direction, so vertex 1 supplies the direction and vertex 3 moves to
					// DistFromChord.
					if (centerPoint.Distance(this.VertexList[3]) < 1E-09)
					{
						line3D = new Line3D(this.CenterPoint, this.VertexList[1]);
						Point3D chordPoint = line3D.GetPointAbs(this.DistFromChord);
						this.VertexList[3] = chordPoint;
					}
					else
					{
						line3D = new Line3D(this.CenterPoint, this.VertexList[3]);
					}
					this.VertexList[1] = line3D.GetPointAbs(this.Radius);
					this.VertexList[2] = line3D.GetPointAbs(-this.Radius);
				}
			}
			// A text point exactly Radius from the centre counts as inside.
			if (this.VertexList[3].Distance(this.CenterPoint) > this.Radius)
			{
				this.textInsideCircle = false;
			}
			else
			{
				this.textInsideCircle = true;
			}
			// Every OCS point shifts by the same vector so ocsPoints[0] lands on vertex 2; this
			// moves the plane's origin and keeps its orientation.
			Point3D ocsShift = this.VertexList[2] - this.ocsPoints[0];
			for (int i = 0; i < 4; i++)
			{
				this.ocsPoints[i].X += ocsShift.X;
				this.ocsPoints[i].Y += ocsShift.Y;
				this.ocsPoints[i].Z += ocsShift.Z;
			}
			// The order matters: layout fills textWidth and places the text, the frame is then
			// built around the placed text, and arrow placement trims lines against that frame.
			this.LayoutDimension();
			this.ApplyTextFrame();
			this.UpdateArrows();
			if (this.SuppressArrows)
			{
				if (!this.textOutsideLine && this.TextDoesNotFit())
				{
					this.VertDimForce = true;
				}
				else
				{
					this.VertDimForce = false;
				}
			}
			// Clearing ownsBlock makes later draws use this geometry instead of the owned block.
			// Bounds are refreshed last so they include the new lines and text.
			this.ownsBlock = false;
			this.needsRegen = false;
			this.UpdateBounds();
		}
		/// <summary>
		/// Finds where segment p1–p2 crosses the text-frame edges (corner i to corner i+1, wrapping
		/// after the fourth) and returns the crossing nearest p1, or p2 when none is found. With
		/// segment false, every edge's computed point is kept even when no crossing is reported.
		/// With p1 at the origin and crossings at distances 3 and 1, the one at 1 is returned.
		/// </summary>
		internal Point3D FindNearestIntersection(Point3D p1, Point3D p2, bool segment)
		{
			Point3DList point3DList = new Point3DList();
			Point3D vec = new Point3D(0.0, 0.0, 0.0);
			for (int i = 0; i < this.Text.BoundingCorners.Length; i++)
			{
				bool intersects = sdMath.LineSegmentIntersectionOrdered(p1, p2, this.TextFrameCorners[i], this.TextFrameCorners[(i + 1) % 4], ref vec);
				if (segment)
				{
					if (intersects)
					{
						point3DList.Add(vec);
					}
				}
				else
				{
					point3DList.Add(vec);
				}
			}
			Point3D result = p2;
			if (point3DList.Count > 0)
			{
				double distance = p1.Distance(point3DList[0]);
				double bestDistance = distance;
				result = point3DList[0];
				for (int j = 1; j < point3DList.Count; j++)
				{
					distance = p1.Distance(point3DList[j]);
					if (distance < bestDistance)
					{
						bestDistance = distance;
						result = point3DList[j];
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Full immediate-mode drawing, shared by the highlight, shaded, wireframe and coloured
		/// paths. Like RenderOverlay it sets DispStatus, but it uses 2D colours and applies the
		/// line width at the end.
		/// </summary>
		internal void DrawDimension(IRenderer render)
		{
			if (base.Frozen)
			{
				return;
			}
			if (this.ownsBlock)
			{
				if (this.blockName != "")
				{
					sdBlock sdBlock = this.Document.Blocks.Find(this.blockName);
					render.Set2DColor(this.LineColor._colorOgl);
					if (sdBlock != null)
					{
						Point3D point3D = this.ocsPoints[2] - this.ocsPoints[3];
						point3D.Normalize();
						sdMatrix sdMatrix = new sdMatrix();
						sdMath.GetMatrixDxf(point3D, sdMatrix);
						render.PushMatrix();
						render.MultMatrix44(sdMatrix.mat);
						sdBlock.DrawColored(true);
						render.PopMatrix();
					}
					return;
				}
				else
				{
					this.RegenAll();
				}
			}
			if (this.VertexList.Count == 4)
			{
				this.InteractionAttributes.DispStatus = DisplayStatus.pass;
				if (this.BoundingSphereRadius < render.TooSmallLimit)
				{
					render.DrawSinglePoint(this.middlePoint);
					this.InteractionAttributes.DispStatus = DisplayStatus.point;
				}
				else
				{
					// ByBlock text takes the entity colour; otherwise the text draws its body with
					// its own colour handling.
					if (this.TextColor.ByColor == ByType.ByBlock)
					{
						render.Set2DColor(this.LineColor._colorOgl);
						this.Text.DrawColored(false);
					}
					else
					{
						this.Text.DrawTextBody(render, true);
					}
					if (this.dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
					{
						render.Set2DColor(this.LineColor._colorOgl);
					}
					else
					{
						render.Set2DColor(this.dimStyleData.ExtLineColor._colorOgl);
					}
					if (this.ExtLineOffset != 0.0)
					{
						render.DrawSinglePoint(this.VertexList[0]);
						render.DrawSinglePoint(this.VertexList[1]);
					}
					if (this.extLineWeight != 0f)
					{
						render.SetLineWidth(this.extLineWeight);
					}
					if (this.extLineWeight != 0f)
					{
						render.SetLineWidth(1f);
					}
					if (this.isUpdating)
					{
						if (this.dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
						{
							render.Set2DColor(this.LineColor._colorOgl);
						}
						else
						{
							render.Set2DColor(this.dimStyleData.DimLineColor._colorOgl);
						}
						this.DrawDimensionLines(render, false);
					}
					if (this.dimStyleData.TextFrame)
					{
						render.DrawLineLoop(this.TextFrameCorners);
					}
					if (this.HasLeader)
					{
						render.DrawLine(this.LeaderPoints, false);
					}
				}
				this.ApplyLineWidth();
			}
		}
		/// <summary>
		/// Draws each enabled line and hides the arrow insert paired with it.
		/// </summary>
		internal void DrawExtensionLines(IRenderer render, bool color)
		{
			if (this.DimLine1)
			{
				render.DrawLine(this.DimLine1Points, false);
				this.arrowBlocks[1].HideInsert(render);
			}
			if (this.DimLine2)
			{
				render.DrawLine(this.DimLine2Points, false);
				this.arrowBlocks[0].HideInsert(render);
			}
		}
		/// <summary>
		/// Draws the dimension lines and arrows with the style's line weight and resets the width
		/// to 1 afterwards. The centre-to-vertex-1 line is drawn when DimLineForce is set, even
		/// while VertDimForce hides everything else. The second line and its arrow appear only with
		/// no-leader text movement.
		/// </summary>
		internal void DrawDimensionLines(IRenderer render, bool color)
		{
			if (this.dimLineWeight != 0f)
			{
				render.SetLineWidth(this.dimLineWeight);
			}
			if (this.DimLineForce)
			{
				render.DrawALine(this.VertexList[0], this.VertexList[1]);
			}
			if (!this.VertDimForce)
			{
				if (this.DimLine1 && this.DimLine2)
				{
					Point3D[] array = new Point3D[4];
					Array.Copy(this.DimLine1Points, 0, array, 0, 2);
					if (this.TextMovement == TextMoveEnum.MoveTextNoLeader)
					{
						Array.Copy(this.DimLine2Points, 0, array, 2, 2);
					}
					render.DrawLines(array);
				}
				else
				{
					if (this.DimLine1)
					{
						render.DrawLine(this.DimLine1Points, false);
						if (this.TextMovement == TextMoveEnum.MoveTextNoLeader)
						{
							render.DrawLine(this.DimLine2Points, false);
						}
					}
				}
				if (this.DimLine1)
				{
					this.arrowBlocks[0].DrawInsert(render, color);
				}
				if (this.TextMovement == TextMoveEnum.MoveTextNoLeader && this.DimLine2)
				{
					this.arrowBlocks[1].DrawInsert(render, color);
				}
			}
			if (this.dimLineWeight != 0f)
			{
				render.SetLineWidth(1f);
			}
		}
		/// <summary>
		/// Moves vertex a to the world point under a window position. If that point is off the
		/// plane, the entity is translated instead: the offset for vertex a is added to all OCS
		/// points and to every other vertex. Vertex 1 keeps its distance from the centre and takes
		/// only the new direction; vertices 0, 2 and 3 take the point as it is.
		/// </summary>
		internal void MoveVertexByWindow(int a, Point2D wndPoint1)
		{
			bool onPlane = false;
			Point3D left = this.ScreenToWorld(new Point2D(wndPoint1.X, wndPoint1.Y), ref onPlane);
			if (!onPlane)
			{
				Point3D pointAbs = this.GetOcsOffset(this.VertexList[a]);
				for (int i = 0; i < 4; i++)
				{
					this.ocsPoints[i].X += pointAbs.X;
					this.ocsPoints[i].Y += pointAbs.Y;
					this.ocsPoints[i].Z += pointAbs.Z;
				}
				for (int j = 0; j < this.VertexList.Count; j++)
				{
					if (j != a)
					{
						this.VertexList[j] += pointAbs;
					}
				}
				return;
			}
			if (a == 0)
			{
				this.VertexList[a] = left;
				return;
			}
			if (a == 1)
			{
				// The old length is captured before the move, so a radius of 5 stays 5 while the
				// direction follows the cursor.
				Line3D line3D = this.GetDiameterLine();
				double length = line3D.Length;
				this.VertexList[a] = left;
				line3D = this.GetDiameterLine();
				this.VertexList[1] = line3D.GetPointAbs(length);
				return;
			}
			if (a == 2)
			{
				this.VertexList[a] = left;
				return;
			}
			if (a == 3)
			{
				this.VertexList[a] = left;
			}
		}
		/// <summary>
		/// With at least three vertices, the vertex follows pt1 and the whole dimension is
		/// regenerated.
		/// </summary>
		internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
		{
			Point3D point3D = this.VertexList[vertexNum];
			Point3D startPoint = this.document.GetMapPoint(new Point2D(pt0.X, pt0.Y));
			Point3D endPoint = this.document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
			Point3D pointAbs = endPoint - startPoint;
			if (this.VertexList.Count >= 3)
			{
				this.MoveVertexByWindow(vertexNum, pt1);
				this.RegenAll();
				return;
			}
			point3D += pointAbs;
		}
		/// <summary>
		/// Projects the point onto the entity plane through OCS points 0, 3 and 1 by subtracting
		/// its scaled normal offset, then moves the vertex by the difference through OffsetVertex.
		/// It re-centres vertex 2 between vertices 0 and 1, moves the OCS origin with it, and
		/// regenerates, with vertexNum choosing the RecalculateArcPoints branch.
		/// </summary>
		public override void SetWorldVertex(int vertexNum, Point3D point)
		{
			Point3D point3D = this.VertexList[vertexNum];
			Point3D projectedPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D xAxisEnd = this.ocsPoints[0];
			Point3D yAxisEnd = this.ocsPoints[1];
			Point3D ocsOrigin = this.ocsPoints[3];
			Point3D normalOffset = sdMath.PlaneScaledNormal(new Point3D[]
			{
				new Point3D(xAxisEnd),
				new Point3D(ocsOrigin),
				new Point3D(yAxisEnd)
			}, point);
			projectedPoint.X = point.X - normalOffset.X;
			projectedPoint.Y = point.Y - normalOffset.Y;
			projectedPoint.Z = point.Z - normalOffset.Z;
			Point3D vertexOffset = new Point3D(0.0, 0.0, 0.0);
            vertexOffset.X = projectedPoint.X - point3D.X;
            vertexOffset.Y = projectedPoint.Y - point3D.Y;
            vertexOffset.Z = projectedPoint.Z - point3D.Z;
			this.OffsetVertex(vertexNum, vertexOffset);
			if (this.VertexList.Count >= 3)
			{
				this.VertexList[2] = this.VertexList[0].midPoint(this.VertexList[1]);
				Point3D ocsShift = this.VertexList[2] - this.ocsPoints[0];
				for (int i = 0; i < 4; i++)
				{
					this.ocsPoints[i].X += ocsShift.X;
					this.ocsPoints[i].Y += ocsShift.Y;
					this.ocsPoints[i].Z += ocsShift.Z;
				}
			}
			this.RecalculateArcPoints(vertexNum);
		}
		/// <summary>
		/// Writes a tag, format version 3, the base data, the text, the dimension type as a 16-bit
		/// value, the style, the override and both arrow block names. Deserialize and ReadVersion3
		/// read the same sequence after the tag, so both sides must change together.
		/// </summary>
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write("DIAMETER_SELF");
			int value = 3;
			writer.Write(value);
			base.Serialize(writer);
			this.textObject.Serialize(writer);
			writer.Write((short)this.DimensionType);
			this.dimStyleData.Serialize(writer);
			writer.Write(this.TextOverride);
			writer.Write(this.arrowBlocks[0].BlockName);
			writer.Write(this.arrowBlocks[1].BlockName);
		}
		public override void Deserialize(BinaryReader reader)
		{
			// Dispatches on the stored version. Each newer reader first runs the older one, so
			// version 3 reads everything versions 1 and 2 read; an unknown version throws before
			// any regeneration.
			int version = reader.ReadInt32();
			switch (version)
			{
			case 1:
				this.ReadVersion1(reader);
				break;
			case 2:
				this.ReadVersion2(reader);
				break;
			case 3:
				this.ReadVersion3(reader);
				break;
			default:
				throw new Exception("临时创建");
			}
			this.RegenAll();
		}
		private void ReadVersion1(BinaryReader reader)
		{
			base.Deserialize(reader);
			// The radius is not saved; vertex 1 lies on the circle around the centre, vertex 0.
			this.Radius = this.VertexList[0].Distance(this.VertexList[1]);
			// One string is read here and discarded.
			reader.ReadString();
			this.textObject = new sdMText(this.document);
			this.textObject.document = this.document;
			this.textObject.Deserialize(reader);
			this.dimKind = (DimType)reader.ReadInt16();
		}
		private void ReadVersion2(BinaryReader reader)
		{
			this.ReadVersion1(reader);
		}
		private void ReadVersion3(BinaryReader reader)
		{
			this.ReadVersion2(reader);
			this.dimStyleData = new sdDimStyle(this.document);
			this.dimStyleData.Deserialize(reader);
			this.TextFill = this.Text.Fill;
			this.TextOverride = reader.ReadString();
			// The two strings are the arrow block names in save order. An arrow whose name is
			// still null after assignment is registered in PendingLinks under that string so it
			// can be resolved later.
			string filePath = reader.ReadString();
			string filePath2 = reader.ReadString();
			this.arrowBlocks[0].BlockName = filePath;
			this.arrowBlocks[1].BlockName = filePath2;
			if (this.arrowBlocks[0].BlockName == null)
			{
				sdDrawArea.PendingLinks.Add(this.arrowBlocks[0], filePath);
			}
			if (this.arrowBlocks[1].BlockName == null)
			{
				sdDrawArea.PendingLinks.Add(this.arrowBlocks[1], filePath2);
			}
			this.RegenAll();
		}
		public override void Regen()
		{
			this.RegenAll();
		}
		/// <summary>
		/// Moves the vertex by window position with regeneration when there are three or more
		/// vertices, and through SetWorldVertex otherwise. Afterwards vertex 2 is reset to the
		/// midpoint of vertices 0 and 1, and the OCS origin is moved onto it.
		/// </summary>
		public override void SetWindowVertex(int vertexNum, Point2D pt1)
		{
			if (this.VertexList.Count >= 3)
			{
				this.MoveVertexByWindow(vertexNum, pt1);
				this.RecalculateArcPoints(vertexNum);
			}
			else
			{
				Point3D mapPoint = this.document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
				this.SetWorldVertex(vertexNum, mapPoint);
			}
			if (this.VertexList.Count >= 3)
			{
				this.VertexList[2] = this.VertexList[0].midPoint(this.VertexList[1]);
				Point3D pointAbs = this.VertexList[2] - this.ocsPoints[0];
				for (int i = 0; i < 4; i++)
				{
					this.ocsPoints[i].X += pointAbs.X;
					this.ocsPoints[i].Y += pointAbs.Y;
					this.ocsPoints[i].Z += pointAbs.Z;
				}
			}
		}
		/// <summary>
		/// Finishes a vertex drag. The final point comes from the object snap when it is active,
		/// else from polar tracking, else from the last screen point, and an undoable move is
		/// recorded when undo is set. The preview entities are disposed, the edit state is cleared,
		/// the document's object list is emptied and the dimension is regenerated.
		/// </summary>
		internal override void EndCopyMotion(bool undo)
		{
			if (this.editEntities == null)
			{
				return;
			}
			Point3D v = this.VertexList[this.motionState.Index];
			if (this.document.ObjectSnap && this.document.Osnap.SnapType != OSnapType.none)
			{
				v = this.document.Osnap.WorldPoint;
				this.SetWorldVertex(this.motionState.Index, this.document.Osnap.WorldPoint);
			}
			else
			{
				if (this.document.Polar.PolarStatus)
				{
					v = this.document.Polar.LastPoint;
					this.SetWorldVertex(this.motionState.Index, v);
				}
				else
				{
					this.SetWindowVertex(this.motionState.Index, this.motionState.ScreenPoint);
				}
			}
			if (undo)
			{
				this.document.MoveObject(this, v, this.motionState.Index);
			}
			this.motionState.ScreenPoint.X = 10000.0;
			if (this.editEntities != null)
			{
				// The first rotated-dimension preview supplies vertex 2 for zero-type dimensions
				// unless vertex 2 itself was dragged.
				sdDimRotated sdDimRotated = null;
				for (int i = 0; i < this.editEntities.Count; i++)
				{
					if (this.editEntities[i] is sdDimRotated)
					{
						sdDimRotated = (this.editEntities[i] as sdDimRotated);
						break;
					}
				}
				if (this.DimensionType == default(DimType) && this.motionState.Index != 2)
				{
					this.SetWorldVertex(2, sdDimRotated.VertexList[2]);
				}
				for (int j = 0; j < this.editEntities.Count; j++)
				{
					this.editEntities[j].Dispose(true);
				}
				this.editEntities.Clear();
				this.editEntities = null;
			}
			this.motionState = null;
			if (this.editVertexIndices != null)
			{
				this.editVertexIndices.Clear();
				this.editVertexIndices = null;
			}
			this.document.Objects.Clear();
			this.RegenAll();
		}
		/// <summary>
		/// Offsets one vertex and re-derives vertices 3 and 4. For the zero dimension type they
		/// become vertices 0 and 1 shifted by vertex 2's offset from the plane through vertices 0
		/// and 1 and vertex 0 plus the normal. For other types, moving vertex 2 shifts the OCS and
		/// projects vertices 0 and 1, while moving 0 or 1 projects only that vertex. RegenAll then
		/// runs; with fewer than three vertices only the addition happens.
		/// </summary>
		internal virtual void ApplyVertexOffset(int vertexNum, Point3D vec)
		{
			if (this.VertexList.Count >= 3)
			{
				if (this.DimensionType == default(DimType))
				{
					this.VertexList[vertexNum] += vec;
					Point3D vertex0 = new Point3D(this.VertexList[0]);
					Point3D vertex1 = new Point3D(this.VertexList[1]);
					Point3D vertex2 = new Point3D(this.VertexList[2]);
					Point3D planeNormal = sdMath.Vector(this.ocsPoints[2], this.ocsPoints[3]);
					Point3D normalPoint = new Point3D(0.0, 0.0, 0.0);
					normalPoint.X = planeNormal.X + vertex0.X;
					normalPoint.Y = planeNormal.Y + vertex0.Y;
					normalPoint.Z = planeNormal.Z + vertex0.Z;
					Point3D pointAbs = sdMath.PlaneScaledNormal(new Point3D[]
					{
						new Point3D(normalPoint),
						new Point3D(vertex0),
						new Point3D(vertex1)
					}, vertex2);
					this.VertexList[3] = vertex0;
					this.VertexList[3] += pointAbs;
					this.VertexList[4] = vertex1;
					this.VertexList[4] += pointAbs;
				}
				else
				{
					this.VertexList[vertexNum] += vec;
					Point3D[] array;
					if (vertexNum == 2)
					{
						for (int i = 0; i < 4; i++)
						{
							this.ocsPoints[i].X += vec.X;
							this.ocsPoints[i].Y += vec.Y;
							this.ocsPoints[i].Z += vec.Z;
						}
						array = this.GetPlanePointsXZ();
						Point3D projectedPoint = sdMath.ProjectPointOntoPlane(array, this.VertexList[0]);
						this.VertexList[3] = projectedPoint;
						projectedPoint = sdMath.ProjectPointOntoPlane(array, this.VertexList[1]);
						this.VertexList[4] = projectedPoint;
					}
					else if (vertexNum == 0)
					{
						array = this.GetPlanePointsXZ();
						Point3D projectedPoint = sdMath.ProjectPointOntoPlane(array, this.VertexList[0]);
						this.VertexList[3] = projectedPoint;
					}
					else if (vertexNum == 1)
					{
						array = this.GetPlanePointsXZ();
						Point3D projectedPoint = sdMath.ProjectPointOntoPlane(array, this.VertexList[1]);
						this.VertexList[4] = projectedPoint;
					}
				}
				this.RegenAll();
				return;
			}
			this.VertexList[vertexNum] += vec;
		}
		/// <summary>
		/// Re-derives vertices 3 and 4 for the zero dimension type like ApplyVertexOffset, but
		/// without regeneration, and it stops before touching them when the plane offset is NaN.
		/// Other types with four or more vertices move only indices 0 to 3; with fewer than four
		/// vertices the vector is simply added.
		/// </summary>
		internal override void OffsetVertex(int vertexNum, Point3D vec)
		{
			if (this.VertexList.Count >= 4)
			{
				if (this.DimensionType == default(DimType))
				{
					this.VertexList[vertexNum] += vec;
					Point3D vertex0 = new Point3D(this.VertexList[0]);
					Point3D vertex1 = new Point3D(this.VertexList[1]);
					Point3D vertex2 = new Point3D(this.VertexList[2]);
					Point3D planeNormal = sdMath.Vector(this.ocsPoints[2], this.ocsPoints[3]);
					Point3D normalPoint = new Point3D(0.0, 0.0, 0.0);
					normalPoint.X = planeNormal.X + vertex0.X;
					normalPoint.Y = planeNormal.Y + vertex0.Y;
					normalPoint.Z = planeNormal.Z + vertex0.Z;
					Point3D pointAbs = sdMath.PlaneScaledNormal(new Point3D[]
					{
						new Point3D(normalPoint),
						new Point3D(vertex0),
						new Point3D(vertex1)
					}, vertex2);
					if (double.IsNaN(pointAbs.x))
					{
						return;
					}
					this.VertexList[3] = vertex0;
					this.VertexList[3] += pointAbs;
					this.VertexList[4] = vertex1;
					this.VertexList[4] += pointAbs;
					return;
				}
				if (vertexNum >= 0 && vertexNum < 4)
				{
					this.VertexList[vertexNum] += vec;
					return;
				}
			}
			else
			{
				this.VertexList[vertexNum] += vec;
			}
		}
		/// <summary>
		/// CloneInto copies the shared dimension state; Radius and distFromChord belong to this
		/// class and are copied here.
		/// </summary>
		public override sdBase Clone()
		{
			sdDimDiameter sdDimDiameter = new sdDimDiameter(this.document);
			this.CloneInto(sdDimDiameter);
			sdDimDiameter.Radius = this.Radius;
			sdDimDiameter.distFromChord = this.distFromChord;
			return sdDimDiameter;
		}
		public override void ApplyMatrix(sdMatrix mat)
		{
			base.ApplyMatrix(mat);
		}
		/// <summary>
		/// Transforms the vertices directly with the matrix after the base update, then regenerates
		/// so the lines, text and arrows follow.
		/// </summary>
		public override void SetOCSAxis(sdMatrix mat)
		{
			base.SetOCSAxis(mat);
			sdMatrix.TransFormPts(this.VertexList._array, mat.mat);
			this.RegenAll();
		}
		public override void Rotate(Point3D p1, Point3D p2, double angle)
		{
			base.Rotate(p1, p2, angle);
			this.RegenAll();
		}
		/// <summary>
		/// Translates the cached line endpoints alongside the base move, so they stay in step
		/// without a regeneration.
		/// </summary>
		public override void Move(Point3D t)
		{
			for (int i = 0; i < this.DimLine1Points.Length; i++)
			{
				this.DimLine1Points[i] += t;
			}
			for (int i = 0; i < this.DimLine2Points.Length; i++)
			{
				this.DimLine2Points[i] += t;
			}
			base.Move(t);
		}
		public override void Scaling(double sx, double sy, double sz, Point3D center)
		{
			base.Scaling(sx, sy, sz, center);
			this.RegenAll();
		}
		/// <summary>
		/// Writes the dimension as separate DXF entities: each enabled line as a LINE in the
		/// dimension-line colour, each arrow block, and the text, all mapped into DXF object
		/// coordinates and flattened to z = 0. Afterwards it restores the active layer, the arrows'
		/// transform, and the text's layer, entity id, orientation and position.
		/// </summary>
		internal override void ExportDxf(StreamWriter sw, DxfWriter dw)
		{
			string activeLayerStr = this.document.ActiveLayerStr;
			this.document.ActiveLayerStr = this.LayerName;
			sdLine sdLine = null;
			if (this.ownsBlock)
			{
				this.RegenAll();
			}
			Point3D point3D = this.ocsPoints[2] - this.ocsPoints[3];
			point3D.Normalize();
			sdMatrix sdMatrix = new sdMatrix();
			sdMath.GetMatrixDxf(point3D, sdMatrix);
			// The inverse takes world points into object coordinates, and the forward matrix puts
			// the arrow blocks and text back.
			sdMatrix sdMatrix2 = sdMatrix.Inverse();
			Point3D[] linePoints = new Point3D[2];
			if (this.dimStyleData.DimLine1)
			{
			    linePoints[0] = this.DimLine1Points[0];
			    linePoints[1] = this.DimLine1Points[1];
				sdMatrix2.TransFormPts(linePoints);
				linePoints[0].z = 0.0;
				linePoints[1].z = 0.0;
				sdLine = this.document.CreateLine(linePoints[0], linePoints[1]);
				sdLine.LineColor.RGBColor = this.dimStyleData.DimLineColor.RGBColor;
				sdLine.LineColor.ByColor = this.dimStyleData.DimLineColor.ByColor;
				// Each written entity takes the next id from the writer's counter.
				sdLine.EntityId = dw.EntityIdCounter;
				dw.EntityIdCounter++;
				sdLine.WriteDxfBody(sw, dw);
				sdLine.Dispose();
				this.arrowBlocks[0].ApplyTransform(sdMatrix2);
				this.arrowBlocks[0].ExportToStream(sw, dw);
				this.arrowBlocks[0].ApplyTransform(sdMatrix);
			}
			if (this.dimStyleData.DimLine2)
			{
			    linePoints[0] = this.DimLine2Points[0];
			    linePoints[1] = this.DimLine2Points[1];
				sdMatrix2.TransFormPts(linePoints);
				linePoints[0].z = 0.0;
				linePoints[1].z = 0.0;
				sdLine = this.document.CreateLine(linePoints[0], linePoints[1]);
				sdLine.LineColor.RGBColor = this.dimStyleData.DimLineColor.RGBColor;
				sdLine.LineColor.ByColor = this.dimStyleData.DimLineColor.ByColor;
				sdLine.EntityId = dw.EntityIdCounter;
				dw.EntityIdCounter++;
				sdLine.WriteDxfBody(sw, dw);
				sdLine.Dispose();
				this.arrowBlocks[1].ApplyTransform(sdMatrix2);
				this.arrowBlocks[1].ExportToStream(sw, dw);
				this.arrowBlocks[1].ApplyTransform(sdMatrix);
			}
			string textLayerName = this.Text.LayerName;
			int entityId = this.Text.EntityId;
			Point3D textPosition = this.Text.VertexList[0];
			this.Text.ApplyMatrix(sdMatrix2);
			this.Text.VertexList._array[0].z = 0.0;
			this.Text.LayerName = this.LayerName;
			this.Text.EntityId = dw.EntityIdCounter;
			dw.EntityIdCounter++;
			this.Text.WriteDxfBody(sw, dw);
			this.Text.EntityId = entityId;
			this.Text.LayerName = textLayerName;
			this.Text.ApplyMatrix(sdMatrix);
			this.Text.VertexList[0] = textPosition;
			this.document.ActiveLayerStr = activeLayerStr;
		}
		/// <summary>
		/// Virtual so a derived dimension can write its own subclass marker and type flags.
		/// </summary>
		internal virtual string GetSubclassMarker()
		{
			return "AcDbDiametricDimension";
		}
		internal virtual int GetExtraFlags()
		{
			return 3;
		}
		/// <summary>
		/// Writes a DIMENSION entity with standard DXF group codes and an extended-data list of
		/// overrides. Points 10 and 15 are written in world coordinates, while the text point
		/// (group 11) and the rotation edge go through the inverse DXF matrix; the extrusion
		/// (210–230) is written only when the normal differs from +Z.
		/// </summary>
		internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
		{
			dw.WriteStringValue(0, "DIMENSION");
			dw.WriteHandle(this.EntityId);
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, "AcDbEntity");
			}
			dw.WriteStringValue(8, this.LayerName);
			dw.WriteIntValue(62, DxfEntityReader.GetColorIndex(this.LineColor.RGBColor, this.Document));
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, "AcDbDimension");
			}
			if (this.blockName != "")
			{
				dw.WriteStringValue(2, this.blockName);
			}
			Point3D p = this.ocsPoints[2] - this.ocsPoints[3];
			p.Normalize();
			Point3D[] array = new Point3D[4];
			// Group 10 takes the end of the diameter opposite the point on the circle written
			// under group 15; the centre (vertex 0) lies midway between them.
			array[0] = this.VertexList[0] + (this.VertexList[0] - this.VertexList[1]);
			array[1] = this.VertexList[1];
			array[2] = this.VertexList[2];
			sdMatrix sdMatrix = new sdMatrix();
			sdMath.GetMatrixDxf(p, sdMatrix);
			sdMatrix sdMatrix2 = sdMatrix.Inverse();
			dw.WriteDoubleValue(10, array[0].X);
			dw.WriteDoubleValue(20, array[0].Y);
			dw.WriteDoubleValue(30, array[0].Z);
			sdMatrix2.TransFormPts(ref array[2]);
			dw.WriteDoubleValue(11, array[2].X);
			dw.WriteDoubleValue(21, array[2].Y);
			dw.WriteDoubleValue(31, array[2].Z);
			// A flag value of 32 is added when the dimension references a block, together with the
			// subclass's own type flags, which are 3 (diameter) here.
			int dimFlags = 0;
			if (this.blockName != "")
			{
				dimFlags += 32;
			}
			dimFlags += this.GetExtraFlags();
			dw.WriteIntValue(70, dimFlags);
			if (this.TextOverride != "")
			{
				dw.WriteStringValue(1, this.TextOverride);
			}
			if (!p.Equal(new Point3D(0.0, 0.0, 1.0)))
			{
				dw.WriteDoubleValue(210, p.x);
				dw.WriteDoubleValue(220, p.y);
				dw.WriteDoubleValue(230, p.z);
			}
			dw.WriteStringValue(3, this.dimStyleData.Name);
			dw.WriteStringValue(100, this.GetSubclassMarker());
			dw.WriteDoubleValue(15, array[1].X);
			dw.WriteDoubleValue(25, array[1].Y);
			dw.WriteDoubleValue(35, array[1].Z);
			Point3D[] textEdge = new Point3D[2];
			textEdge[0] = this.ocsPoints[0];
			textEdge[1] = this.ocsPoints[3];
			sdMatrix2.TransFormPts(textEdge);
			Point3D vec = textEdge[0] - textEdge[1];
			// The rotation goes straight to the stream, and only when it is nonzero; the invariant
			// culture makes the decimal separator a period under every locale.
			double textRotation = sdMath.FindAngle(vec);
			if (textRotation != 0.0)
			{
				sw.WriteLine(" 50");
				sw.WriteLine(textRotation.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			// Each override is written as a 1070 pair, the dimension-variable code and then its
			// value. 75/76 and 281/282 are suppress flags, so an enabled extension or dimension
			// line writes 0 and a disabled one writes 1.
			dw.WriteStringValue(1001, "DSTYLE");
			dw.WriteStringValue(1000, "DIMJUST");
			dw.WriteStringValue(1002, "{");
			dw.WriteIntValue(1070, 75);
			if (this.dimStyleData.ExtLine1)
			{
				dw.WriteIntValue(1070, 0);
			}
			else
			{
				dw.WriteIntValue(1070, 1);
			}
			dw.WriteIntValue(1070, 76);
			if (this.dimStyleData.ExtLine2)
			{
				dw.WriteIntValue(1070, 0);
			}
			else
			{
				dw.WriteIntValue(1070, 1);
			}
			// Codes 40, 140, 144 and 147 carry the overall scale, text height, linear factor and
			// gap as real values under group 1040.
			dw.WriteIntValue(1070, 40);
			dw.WriteDoubleValue(1040, this.dimStyleData.OverallScaleValue);
			dw.WriteIntValue(1070, 281);
			if (this.dimStyleData.DimLine1)
			{
				dw.WriteIntValue(1070, 0);
			}
			else
			{
				dw.WriteIntValue(1070, 1);
			}
			dw.WriteIntValue(1070, 282);
			if (this.dimStyleData.DimLine2)
			{
				dw.WriteIntValue(1070, 0);
			}
			else
			{
				dw.WriteIntValue(1070, 1);
			}
			dw.WriteIntValue(1070, 73);
			if (this.TextInsideAlign)
			{
				dw.WriteDoubleValue(1070, 0.0);
			}
			else
			{
				dw.WriteDoubleValue(1070, 1.0);
			}
			dw.WriteIntValue(1070, 77);
			if (this.dimStyleData.TextVerJustValue == DimTextVerJust.Above)
			{
				dw.WriteIntValue(1070, 1);
			}
			else
			{
				dw.WriteIntValue(1070, 0);
			}
			dw.WriteIntValue(1070, 140);
			dw.WriteDoubleValue(1040, this.TextHeight);
			dw.WriteIntValue(1070, 144);
			dw.WriteDoubleValue(1040, (double)this.LinearScale);
			dw.WriteIntValue(1070, 147);
			dw.WriteDoubleValue(1040, (double)this.DimGap);
			dw.WriteIntValue(1070, 172);
			if (this.DimLineForce)
			{
				dw.WriteDoubleValue(1070, 1.0);
			}
			else
			{
				dw.WriteDoubleValue(1070, 0.0);
			}
			dw.WriteIntValue(1070, 173);
			dw.WriteDoubleValue(1070, 1.0);
			dw.WriteIntValue(1070, 174);
			if (this.TextInside)
			{
				dw.WriteDoubleValue(1070, 1.0);
			}
			else
			{
				dw.WriteDoubleValue(1070, 0.0);
			}
			dw.WriteIntValue(1070, 175);
			if (this.DimLineInside)
			{
				dw.WriteDoubleValue(1070, 1.0);
			}
			else
			{
				dw.WriteDoubleValue(1070, 0.0);
			}
			dw.WriteIntValue(1070, 176);
			dw.WriteIntValue(1070, dw.ResolveColorIndex(this.DimLineColor, this.Document));
			dw.WriteIntValue(1070, 178);
			dw.WriteIntValue(1070, dw.ResolveColorIndex(this.TextColor, this.Document));
			// WriteArrowBlockHandles writes the arrow block references between the colour codes
			// and the fit code.
			this.WriteArrowBlockHandles(dw);
			// Fit modes map to 0 for the zero value, 1 for Arrows, 2 for Text and 3 for anything
			// else, such as BestFit.
			dw.WriteIntValue(1070, 287);
			if (this.DimFit == default(DimFitEnum))
			{
				dw.WriteDoubleValue(1070, 0.0);
			}
			else
			{
				if (this.DimFit == DimFitEnum.Arrows)
				{
					dw.WriteDoubleValue(1070, 1.0);
				}
				else
				{
					if (this.DimFit == DimFitEnum.Text)
					{
						dw.WriteDoubleValue(1070, 2.0);
					}
					else
					{
						dw.WriteDoubleValue(1070, 3.0);
					}
				}
			}
			dw.WriteIntValue(1070, 277);
			dw.WriteIntValue(1070, (int)this.dimStyleData.DimUnit);
			dw.WriteStringValue(1002, "}");
		}
		/// <summary>
		/// Disposes the text object and releases the style's references before dropping both; the
		/// arrow blocks and precision format are just set to null, so the instance must not be
		/// drawn or regenerated afterwards.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			this.arrowBlocks = null;
			if (this.dimStyleData != null)
			{
				this.dimStyleData.ReleaseReferences();
			}
			this.dimStyleData = null;
			if (this.textObject != null)
			{
				this.textObject.Dispose(disposing);
			}
			this.textObject = null;
			this.precisionFormat = null;
		}
	}
}
