/*
 * Represents a block definition: a list of child entities (Children), attribute definitions
 * (Attributes) and the inserts that reference it (InsertRefs). Most drawing, bounds, transform,
 * export and state operations are forwarded to each child in list order. Most drawing paths skip
 * the whole block when it is Frozen, and most bounds paths skip frozen children. Nested blocks are
 * reached through sdInsert children, which is how ContainsBlock, ApplyTextStyle, AddToHold and
 * ExplodeInto recurse. AssignId, Serialize and AttachToDocument visit Children before Attributes,
 * so ids and the stream layout follow that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.Diagnostics;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;
using Drawing2;
using DrawState;
using DxfImport;
using Export;
using Licensing3;
using Normals;
using OffsetTools;
using Resources;
using SceneObjects;

namespace norvoTia.Objects
{
	[Serializable]
	[LicenseProvider(typeof(LicenseKeyProvider))]
	public class sdBlock : sdBase, IShadingstatus, GouraudObject, IShadedMesh, IExplodeBlock
	{
		internal bool IsExploded;

		internal int LastSaveId;

		/// <summary>
		/// Written as the owner handle (DXF group 330) for both the block header and the end record
		/// in WriteDxfBody; empty unless set elsewhere.
		/// </summary>
		internal string OwnerHandle = "";

		/// <summary>
		/// Read by CheckNesting: only a referenced block that contains this one can undo this
		/// block's purge flag.
		/// </summary>
		internal bool IsReferenced;

		/// <summary>
		/// Set by AssignId to the id reserved after the block's own id, its children's ids and its
		/// attributes' ids.
		/// </summary>
		internal int EndId;

		/// <summary>
		/// Incremented by every instance construction, Clone included, and never decremented here,
		/// so it counts creations rather than live blocks.
		/// </summary>
		public static int Counter;

		/// <summary>
		/// Every element must be an sdAttribute: AssignId, WriteDxfBody, Serialize and Dispose cast
		/// each one with "as" and use the result directly.
		/// </summary>
		internal List<sdBase> Attributes = new List<sdBase>();

		/// <summary>
		/// The block's entities, with sdInsert entries standing for nested block references.
		/// Dispose sets this to null, after which members that walk it throw.
		/// </summary>
		internal List<sdBase> Children = new List<sdBase>();

		/// <summary>
		/// Inserts that reference this block. RemoveInsert drops entries, NotifyFrozenChanged flags
		/// their displays and ResolveInsert searches them.
		/// </summary>
		internal List<sdBase> InsertRefs = new List<sdBase>();

		internal string BlockName = "";

		internal bool WireFrameFlag = true;

		internal bool ShadedFlag;

		internal bool GouraudFlag;

		/// <summary>
		/// Holds the bounding-box width that Regen recomputes; it stays 1.0 until Regen runs.
		/// </summary>
		internal double Width = 1.0;

		private List<int> groundShaReflIdx = new List<int>();

		/// <summary>
		/// Reading returns BlockName. Writing looks up the block registered under the current
		/// BlockName, removes it from document.Blocks, renames it and re-adds it so the collection
		/// holds it under the new name. If no block is registered under that name, nothing changes,
		/// not even this instance's BlockName.
		/// </summary>
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return BlockName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				sdBlock sdBlock = document.Blocks[BlockName];
				if (sdBlock != null)
				{
					document.Blocks.Remove(sdBlock);
					sdBlock.BlockName = value;
					document.Blocks.Add(sdBlock);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal override bool GetPurged()
		{
			return isPurged;
		}

		/// <summary>
		/// Pushes the purge state to every child so the definition and its contents are purged or
		/// kept together. The null check covers a block that has already been disposed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal override void SetPurged(bool value)
		{
			base.SetPurged(value);
			if (Children != null)
			{
				foreach (sdBase sdBase in Children)
				{
					sdBase.SetPurged(value);
				}
			}
		}

		public override bool VertexOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return vertexVisible;
			}
			// Gives the value to each child before recording it. When Children is null the setter
			// returns early and vertexVisible keeps its old value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (Children == null)
				{
					return;
				}
				for (int i = 0; i < Children.Count; i++)
				{
					sdBase sdBase = Children[i];
					sdBase.VertexOn = value;
				}
				vertexVisible = value;
			}
		}

		/// <summary>
		/// Depth-first search that is true when block is this instance, or when any sdInsert
		/// child's ContainsBlock reports it. Entities that are not inserts are never searched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ContainsBlock(sdBlock block)
		{
			if (block == this)
			{
				return true;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				if (Children[i] is sdInsert)
				{
					sdInsert sdInsert = Children[i] as sdInsert;
					if (sdInsert.ContainsBlock(block))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Scans every entry of document.Blocks.Blocks. On the first other block that is referenced
		/// and contains this one, this block and its children are un-purged and the scan stops. If
		/// no such block exists, the purge flag is left as it was.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CheckNesting()
		{
			IDictionaryEnumerator enumerator = document.Blocks.Blocks.GetEnumerator();
			while (enumerator.MoveNext())
			{
				sdBlock sdBlock = enumerator.Value as sdBlock;
				if (sdBlock != this && sdBlock.IsReferenced && sdBlock.ContainsBlock(this))
				{
					SetPurged(false);
					return;
				}
			}
		}

		public bool WireFrameOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return WireFrameFlag;
			}
			// Sets the value on every child that implements IShadingstatus and skips the rest. The
			// flag itself is stored only when Children is not null.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (Children != null)
				{
					for (int i = 0; i < Children.Count; i++)
					{
						IShadingstatus shadingstatus = Children[i] as IShadingstatus;
						if (shadingstatus != null)
						{
							shadingstatus.WireFrameOn = value;
						}
					}
					WireFrameFlag = value;
				}
			}
		}

		public bool ShadedOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ShadedFlag;
			}
			// Propagates the shaded state to children the same way WireFrameOn does, with the same
			// null rule.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (Children != null)
				{
					for (int i = 0; i < Children.Count; i++)
					{
						IShadingstatus shadingstatus = Children[i] as IShadingstatus;
						if (shadingstatus != null)
						{
							shadingstatus.ShadedOn = value;
						}
					}
					ShadedFlag = value;
				}
			}
		}

		public bool GouraudOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GouraudFlag;
			}
			// Propagates the Gouraud state to children the same way WireFrameOn does, with the
			// same null rule.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (Children != null)
				{
					for (int i = 0; i < Children.Count; i++)
					{
						IShadingstatus shadingstatus = Children[i] as IShadingstatus;
						if (shadingstatus != null)
						{
							shadingstatus.GouraudOn = value;
						}
					}
					GouraudFlag = value;
				}
			}
		}

		/// <summary>
		/// Has two modes. A non-null insert is simply dropped from this block's InsertRefs. With
		/// null, each nested insert child asks the block it refers to to drop that insert from its
		/// InsertRefs, which detaches this definition from every block it references.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveInsert(sdInsert insert)
		{
			if (insert != null)
			{
				InsertRefs.Remove(insert);
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				if (Children[i] is sdInsert)
				{
					(Children[i] as sdInsert).Block.RemoveInsert(Children[i] as sdInsert);
				}
			}
		}

		/// <summary>
		/// Exposes the Children list itself. Assigning a new list swaps it without attaching or
		/// re-parenting its entries, unlike AddObject.
		/// </summary>
		public List<sdBase> blockP
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Children;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Children = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return BlockName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal override bool GetHidden()
		{
			return isHiddenFlag;
		}

		/// <summary>
		/// Stores the flag and then pushes it to every child, frozen or not.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal override void SetHidden(bool value)
		{
			isHiddenFlag = value;
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.SetHidden(value);
			}
		}

		/// <summary>
		/// VertexList is created with 1 as its argument. WriteDxfBody reads VertexList[0] as the
		/// block's base point.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdBlock()
		{
			VertexList = new Point3DList(1);
			Counter++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void FinishGeometry()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].FinishGeometry();
			}
		}

		/// <summary>
		/// Seeds both corners with the first unfrozen child's first point, or the origin when there
		/// is none, and then lets ExpandBounds grow them. Seeding with a real point keeps the
		/// min/max comparisons meaningful. An empty or all-frozen block therefore yields a box of
		/// zero size at (0,0,0).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sdBox GetBoundingBox()
		{
			sdBox sdBox = new sdBox();
			sdBox.max = GetFirstPoint();
			sdBox.min = sdBox.max;
			ExpandBounds(ref sdBox.max, ref sdBox.min);
			return sdBox;
		}

		/// <summary>
		/// Only unfrozen children are affected. Nested inserts recurse, and text whose FontType
		/// equals ft rebuilds its geometry. All other entity types and other text styles are left
		/// alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ApplyTextStyle(sdTextStyle ft)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (!sdBase.Frozen)
				{
					if (sdBase is sdInsert)
					{
						sdBase.ApplyTextStyle(ft);
					}
					else if (sdBase is sdText && (sdBase as sdText).FontType == ft)
					{
						(sdBase as sdText).RebuildGeometry();
					}
				}
			}
		}

		/// <summary>
		/// Walks backwards so that RemoveAt does not shift entries not yet visited. Each insert
		/// whose ownerBlock is null is removed. An exception on one entry is swallowed and the scan
		/// goes on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveOrphanInserts()
		{
			for (int i = Children.Count - 1; i >= 0; i--)
			{
				try
				{
					sdBase sdBase = Children[i];
					if (sdBase is sdInsert && (sdBase as sdInsert).ownerBlock == null)
					{
						Children.RemoveAt(i);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Each insert child gets p recorded as its parentInsert and passes itself as the new
		/// parent, so deeper entities see their nearest enclosing insert. Other children are added
		/// with p. Then, if the child or p is on the layer named by string-table entry 3172, the
		/// last object in list.Objects is re-parented to the nearest ancestor insert not on that
		/// layer. That object is taken to be the one this child's AddToHold just appended. A
		/// failing child is skipped silently.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				try
				{
					sdBase sdBase = Children[i];
					if (sdBase is sdInsert)
					{
						(sdBase as sdInsert).parentInsert = (p as sdInsert);
						sdBase.AddToHold(list, mat, sdBase, topPa);
					}
					else
					{
						sdBase.AddToHold(list, mat, p, topPa);
						if (sdBase.LayerName == StringTable.GetString2(3172) || p.LayerName == StringTable.GetString2(3172))
						{
							sdInsert sdInsert = ResolveLayerInsert(p as sdInsert);
							(list.Objects[list.Objects.Count - 1] as sdHoldObj).parentObj = sdInsert;
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Climbs parentInsert links while the current insert is on that layer and returns the
		/// first insert that is not. If the chain ends first, it returns the starting insert.
		/// Example: I1 (layer) → I2 (layer) → I3 (other layer) returns I3, while I1 (layer) → I2
		/// (layer) → null returns I1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sdInsert ResolveLayerInsert(sdInsert insert)
		{
			sdInsert sdInsert = insert;
			while (sdInsert.LayerName == StringTable.GetString2(3172))
			{
				sdInsert = sdInsert.parentInsert;
				if (sdInsert == null)
				{
					return insert;
				}
			}
			return sdInsert;
		}

		/// <summary>
		/// Looks insert up by reference in block.InsertRefs. A match that is not on that layer is
		/// returned as is. A match on that layer repeats the search in the block that owns the
		/// insert (its parentObject), still looking for the same insert. The insert comes back
		/// unchanged when it is not found or its owner is not an sdBlock.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sdInsert ResolveInsert(sdBlock block, sdInsert insert)
		{
			for (int i = 0; i < block.InsertRefs.Count; i++)
			{
				if (block.InsertRefs[i] == insert)
				{
					if (block.InsertRefs[i].LayerName != StringTable.GetString2(3172))
					{
						return block.InsertRefs[i] as sdInsert;
					}
					sdBlock sdBlock = (block.InsertRefs[i] as sdInsert).parentObject as sdBlock;
					if (sdBlock == null)
					{
						return insert;
					}
					return sdBlock.ResolveInsert(sdBlock, block.InsertRefs[i] as sdInsert);
				}
			}
			return insert;
		}

		/// <summary>
		/// Only children whose color is ByBlock take c; children with an explicit color keep it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void SetColorFromBlock(Color c)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (sdBase.LineColor.ByColor == ByType.ByBlock)
				{
					sdBase.SetColorFromBlock(c);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ApplyBlockColor()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.ApplyBlockColor();
			}
		}

		/// <summary>
		/// Only children whose line type is ByBlock take lt; the others keep their own.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void SetLineTypeAndRefresh(sdLineType lt)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (sdBase.LineTypePtr.ByLineType == ByType.ByBlock)
				{
					sdBase.SetLineTypeAndRefresh(lt);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void OnSelected()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.OnSelected();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsSphereInFrustum(sdFrustumClass frus)
		{
			return base.IsSphereInFrustum(frus);
		}

		/// <summary>
		/// Returns the first entry that is not frozen, in list order, or null for an empty or
		/// all-frozen list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static sdBase FirstUnfrozen(List<sdBase> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (!list[i].Frozen)
				{
					return list[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Falls back to the origin, which GetBoundingBox then uses as its seed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Point3D GetFirstPoint()
		{
			sdBase sdBase = sdBlock.FirstUnfrozen(Children);
			if (sdBase == null)
			{
				return new Point3D(0.0, 0.0, 0.0);
			}
			return sdBase.GetFirstPoint();
		}

		/// <summary>
		/// Unlike the untransformed overload, a block with no unfrozen child yields NaN
		/// coordinates. NaN compares false with every value, so min/max tests against it never
		/// succeed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override Point3D GetFirstPoint(sdMatrix mat)
		{
			sdBase sdBase = sdBlock.FirstUnfrozen(Children);
			if (sdBase == null)
			{
				return new Point3D(double.NaN, double.NaN, double.NaN);
			}
			return sdBase.GetFirstPoint(mat);
		}

		/// <summary>
		/// Nested inserts apply mat through their own override. Every other child recomputes its
		/// local bounds, and then both of its corners are transformed in place. The block's box is
		/// the per-axis union of the children's boxes, and the sphere is centred on its midpoint
		/// with the half-diagonal as radius. Example: (0,0,0)-(2,2,0) and (1,-1,0)-(3,1,4) give
		/// (0,-1,0)-(3,2,4), centre (1.5,0.5,2) and radius √8.5 ≈ 2.92.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void UpdateBoundsTransformed(sdMatrix mat)
		{
			// An empty block leaves its bounds, centre and radius untouched. The early return is
			// needed because Children[0] is read below.
			if (Children.Count == 0)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (sdBase is sdInsert)
				{
					sdBase.UpdateBoundsTransformed(mat);
				}
				else
				{
					sdBase.UpdateBounds();
					mat.TransFormPts(ref sdBase.maxBoundPoint);
					mat.TransFormPts(ref sdBase.minBoundPoint);
				}
			}
			sdBase child = Children[0];
			maxBoundPoint = child.maxBoundPoint;
			minBoundPoint = child.minBoundPoint;
			for (int j = 1; j < Children.Count; j++)
			{
				child = Children[j];
				if (maxBoundPoint.X < child.maxBoundPoint.X)
				{
					maxBoundPoint.X = child.maxBoundPoint.X;
				}
				if (minBoundPoint.X > child.minBoundPoint.X)
				{
					minBoundPoint.X = child.minBoundPoint.X;
				}
				if (maxBoundPoint.Y < child.maxBoundPoint.Y)
				{
					maxBoundPoint.Y = child.maxBoundPoint.Y;
				}
				if (minBoundPoint.Y > child.minBoundPoint.Y)
				{
					minBoundPoint.Y = child.minBoundPoint.Y;
				}
				if (maxBoundPoint.Z < child.maxBoundPoint.Z)
				{
					maxBoundPoint.Z = child.maxBoundPoint.Z;
				}
				if (minBoundPoint.Z > child.minBoundPoint.Z)
				{
					minBoundPoint.Z = child.minBoundPoint.Z;
				}
			}
			middlePoint = maxBoundPoint.midPoint(minBoundPoint);
			BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
		}

		/// <summary>
		/// Builds the same per-axis union as UpdateBoundsTransformed but in local coordinates.
		/// Every child, frozen or not, refreshes its own bounds first and then contributes to the
		/// union.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void UpdateBounds()
		{
			if (Children.Count == 0)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.UpdateBounds();
			}
			sdBase child = Children[0];
			maxBoundPoint = child.maxBoundPoint;
			minBoundPoint = child.minBoundPoint;
			for (int j = 1; j < Children.Count; j++)
			{
				child = Children[j];
				if (maxBoundPoint.x < child.maxBoundPoint.x)
				{
					maxBoundPoint.x = child.maxBoundPoint.x;
				}
				if (minBoundPoint.X > child.minBoundPoint.x)
				{
					minBoundPoint.x = child.minBoundPoint.x;
				}
				if (maxBoundPoint.y < child.maxBoundPoint.y)
				{
					maxBoundPoint.y = child.maxBoundPoint.y;
				}
				if (minBoundPoint.y > child.minBoundPoint.y)
				{
					minBoundPoint.y = child.minBoundPoint.y;
				}
				if (maxBoundPoint.z < child.maxBoundPoint.z)
				{
					maxBoundPoint.z = child.maxBoundPoint.z;
				}
				if (minBoundPoint.z > child.minBoundPoint.z)
				{
					minBoundPoint.z = child.minBoundPoint.z;
				}
			}
			middlePoint = maxBoundPoint.midPoint(minBoundPoint);
			BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
		}

		/// <summary>
		/// Reports the block as visible for any renderer, without testing bounds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsVisibleIn(IRenderer render)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override string GetDescription()
		{
			return BlockName;
		}

		/// <summary>
		/// The XOR color is set from this block's LineColor before the Frozen check, so it takes
		/// effect even when nothing is drawn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderOverlay(IRenderer render)
		{
			render.SetXorColor(LineColor._colorOgl);
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.RenderOverlay(render);
			}
		}

		/// <summary>
		/// Draws in two passes that each keep list order. The first pass covers every non-polyface
		/// child and every polyface whose Transparency is 255. The second pass covers polyfaces
		/// with any other Transparency value. This places translucent faces after the geometry they
		/// may blend over.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderGeometry(IRenderer render)
		{
			if (Frozen)
			{
				return;
			}
			List<sdBase> transparentFaces = new List<sdBase>();
			List<sdBase> opaqueChildren = new List<sdBase>();
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (sdBase is sdPolyface)
				{
					if ((sdBase as sdPolyface).Transparency != byte.MaxValue)
					{
						transparentFaces.Add(sdBase);
					}
					else
					{
						opaqueChildren.Add(sdBase);
					}
				}
				else
				{
					opaqueChildren.Add(sdBase);
				}
			}
			for (int j = 0; j < opaqueChildren.Count; j++)
			{
				sdBase child = opaqueChildren[j];
				child.RenderGeometry(render);
			}
			for (int k = 0; k < transparentFaces.Count; k++)
			{
				sdBase child = transparentFaces[k];
				child.RenderGeometry(render);
			}
		}

		/// <summary>
		/// Renders only the children that are not polyfaces; frozen blocks draw nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawNonPolyface(IRenderer render)
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (!(sdBase is sdPolyface))
				{
					sdBase.RenderGeometry(render);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer render)
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.DrawBody(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void Draw(IRenderer render)
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.Draw(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWireframe()
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.DrawWireframe();
			}
		}

		/// <summary>
		/// Only children implementing IShadedMesh are drawn; all others are skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawShadedObj(IRenderer render)
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				IShadedMesh shadedMesh = sdBase as IShadedMesh;
				if (shadedMesh != null)
				{
					shadedMesh.DrawShadedObj(render);
				}
			}
		}

		/// <summary>
		/// Only children implementing GouraudObject are drawn; all others are skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawGouroundObj(IRenderer render)
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				GouraudObject gouraudObject = sdBase as GouraudObject;
				if (gouraudObject != null)
				{
					gouraudObject.DrawGouroundObj(render);
				}
			}
		}

		/// <summary>
		/// Each child draws between PushAttribute and PopAttribute on the document's renderer, so
		/// attribute changes made by one child do not carry into the next. Unlike the other draw
		/// paths, this one does not check Frozen.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawColored(bool color)
		{
			IRenderer renderer = document.Renderer;
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				renderer.PushAttribute();
				sdBase.DrawColored(color);
				renderer.PopAttribute();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderShaded(IRenderer render)
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.RenderShaded(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawHighlight(IRenderer render)
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.DrawHighlight(render);
			}
		}

		/// <summary>
		/// Grows max and mini over the unfrozen children. A child that throws gets a console
		/// message and is skipped, so the remaining children still contribute. The block's own
		/// Frozen flag is not checked here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExpandBoundsTransformed(ref Point3D max, ref Point3D mini, sdMatrix mat)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				try
				{
					sdBase sdBase = Children[i];
					if (!sdBase.Frozen)
					{
						sdBase.ExpandBoundsTransformed(ref max, ref mini, mat);
					}
				}
				catch (Exception)
				{
					Console.WriteLine(StringTable.GetString2(21058));
				}
			}
		}

		/// <summary>
		/// Leaves Allpts untouched; no block points are gathered by this method.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
		}

		/// <summary>
		/// A frozen block adds nothing. Otherwise the caller's running box grows over the unfrozen
		/// children, so the caller must seed it with a real point as GetBoundingBox does. A failing
		/// child is reported to the console and skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExpandBounds(ref Point3D max1, ref Point3D min1)
		{
			if (Frozen)
			{
				return;
			}
			for (int i = 0; i < Children.Count; i++)
			{
				try
				{
					sdBase sdBase = Children[i];
					if (!sdBase.Frozen)
					{
						sdBase.ExpandBounds(ref max1, ref min1);
					}
				}
				catch (Exception)
				{
					Console.WriteLine(StringTable.GetString2(21058));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWithOwnColor(IRenderer render, bool OwnColor)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.DrawWithOwnColor(render, OwnColor);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void OnUpdateEnd()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.OnUpdateEnd();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawPreview(IRenderer render)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.DrawPreview(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsPolyface(sdBase obj)
		{
			return obj is sdPolyface;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.BuildWireLines(wireLine, colorLine, ref count, ref NumVert, mat);
			}
		}

		/// <summary>
		/// Only unfrozen children are asked; each works with the same max, min, scale, point and
		/// matrix arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GetBoundsInMatrix(Point3D max, Point3D min, double scaleFactorEx, Point3D point, sdMatrix MatrixFormEx)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (!sdBase.Frozen)
				{
					sdBase.GetBoundsInMatrix(max, min, scaleFactorEx, point, MatrixFormEx);
				}
			}
		}

		/// <summary>
		/// Produces transformed copies of the children and leaves the block itself unchanged. A
		/// nested insert is cloned and its insertion point is transformed by mat. Its own transform
		/// is then combined with mat and applied, its sub-entities are rebuilt, and it is refreshed
		/// and re-bounded. Any other entity is cloned, given mat and regenerated. Every copy goes
		/// to temList. A child that throws is logged through BugLogger and skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExplodeInto(sdDrawArea sdraw, sdMatrix mat, sdInsert parent, List<sdBase> temList, bool Add)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				try
				{
					sdBase sdBase = Children[i];
					if (sdBase is sdInsert)
					{
						sdInsert sdInsert = sdBase.Clone() as sdInsert;
						mat.TransFormPts(sdInsert.VertexList, 1);
						sdMatrix sdMatrix = new sdMatrix(sdInsert.GetTransform().mat);
						mat.matrix4x4PreMultiply(mat.mat, sdMatrix.mat);
						sdInsert.ApplyBlockMatrix(sdMatrix);
						sdInsert.BuildSubEntities(sdInsert.document);
						// When Add is set, the copy is added to the draw area before the refresh
						// and bounds update that follow.
						if (Add)
						{
							sdraw.AddObject(sdInsert);
						}
						sdInsert.ApplyTransformAndRefresh();
						sdInsert.UpdateBounds();
						temList.Add(sdInsert);
					}
					else
					{
						sdBase copy = sdBase.Clone();
						copy.ApplyMatrix(mat);
						if (Add)
						{
							sdraw.AddObject(copy);
						}
						copy.Regen();
						temList.Add(copy);
					}
				}
				catch (Exception exc)
				{
					new BugLogger(exc);
				}
			}
		}

		/// <summary>
		/// Hands each child, not a copy, to drawArea.InitializeObject and then removes this block
		/// from drawArea.Objects2. The parameters p1, p2 and matrix are not read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ExplodeInto(sdDrawArea drawArea, Point3D p1, Point3D p2, sdMatrix matrix)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				drawArea.InitializeObject(sdBase);
			}
			drawArea.Objects2.Remove(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectEntities(List<sdBase> col)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.CollectEntities(col);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CountPatternVertices(ref int vertNum)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.CountPatternVertices(ref vertNum);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GetTriangles(float[] vert, float[] color, float[] nor, ref int count, ref int NumVert, sdMatrix mat)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.GetTriangles(vert, color, nor, ref count, ref NumVert, mat);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.BuildWireLines(wireLine, colorLine, ref count, ref NumVert);
			}
		}

		/// <summary>
		/// Works on a copy of matrix, whose array is cloned, so the caller's matrix is untouched.
		/// The copy is given Translate to basePoint and then Scale about basePoint. Each child then
		/// gets the combined matrix and regenerates, and shaded normals are rebuilt last.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ScaleAndTranslate(Point3D scale, Point3D basePoint, sdMatrix matrix)
		{
			sdMatrix sdMatrix = new sdMatrix();
			sdMatrix.mat = (double[,])matrix.mat.Clone();
			sdMatrix.Translate(basePoint.x, basePoint.Y, basePoint.Z);
			sdMatrix.Scale(scale.x, scale.Y, scale.Z, basePoint);
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.ApplyMatrix(sdMatrix);
				sdBase.Regen();
			}
			ReComputeFaceAndVertexNormal();
		}

		/// <summary>
		/// UpdateCurrentMatrix is called on the renderer before each unfrozen child reports its
		/// bounds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (!sdBase.Frozen)
				{
					render.UpdateCurrentMatrix();
					sdBase.ExpandBounds(ref mak, ref min, render);
				}
			}
		}

		/// <summary>
		/// All unfrozen children update the same four probe objects, so the result is the extreme
		/// over the whole block.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (!sdBase.Frozen)
				{
					sdBase.FindExtremeVertices(mostLeft, mostRight, mostTop, mostBottom, frus);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWithAssign(IRenderer render, int AssignAll)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.DrawWithAssign(render, AssignAll);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExportTo(DrawLists p)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.ExportTo(p);
			}
		}

		/// <summary>
		/// Asks each child for a hatch. A returned hatch is recorded in reader.ExportHelperOwners
		/// with this block as owner and appended to Children. Because the loop re-reads
		/// Children.Count, appended hatches are also visited in the same loop. The block always
		/// returns null to its own caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override sdPolyhatch ReadHatch(DxfEntityReader reader)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdPolyhatch sdPolyhatch = sdBase.ReadHatch(reader);
				if (sdPolyhatch != null)
				{
					reader.ExportHelperOwners.Add(sdPolyhatch, this);
					Children.Add(sdPolyhatch);
				}
			}
			return null;
		}

		/// <summary>
		/// Numbers the block depth-first: base takes the block's own id(s), then each child, then
		/// each attribute. EndId takes the next value, and id advances past it. Example: if
		/// children and attributes leave id at 25, EndId becomes 25 and the caller gets 26.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AssignId(ref int id)
		{
			base.AssignId(ref id);
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.AssignId(ref id);
			}
			for (int j = 0; j < Attributes.Count; j++)
			{
				sdAttribute sdAttribute = Attributes[j] as sdAttribute;
				sdAttribute.AssignId(ref id);
			}
			EndId = id;
			id++;
		}

		/// <summary>
		/// Writes the header first: type (0), handle, owner (330), layer (8), name (2 and 3), flags
		/// 70 = 0 and the base point from VertexList[0] (10/20/30). Each child's body follows, then
		/// the attributes, then the end record. Group-100 markers are written only when the writer
		/// reports a supported version. A child that throws is skipped with no output and no log.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
		{
			dw.WriteStringValue(0, StringTable.GetString2(13780));
			dw.WriteHandle(this.EntityId);
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, StringTable.GetString2(12990));
			}
			if (this != null)
			{
				dw.WriteStringValue(330, OwnerHandle);
			}
			dw.WriteStringValue(8, LayerName);
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, StringTable.GetString2(14648));
			}
			dw.WriteStringValue(2, BlockName);
			dw.WriteIntValue(70, 0);
			dw.WriteDoubleValue(10, VertexList[0].X);
			dw.WriteDoubleValue(20, VertexList[0].Y);
			dw.WriteDoubleValue(30, VertexList[0].Z);
			dw.WriteStringValue(3, BlockName);
			for (int i = 0; i < Children.Count; i++)
			{
				try
				{
					sdBase sdBase = Children[i];
					sdBase.WriteDxfBody(sw, dw);
					continue;
				}
				catch
				{
					continue;
				}
			}
			// Attribute handles are numbered consecutively from the writer's last handle; with
			// LastObjectHandle 40, attributes get 41, 42 and so on.
			int lastHandle = dw.LastObjectHandle;
			for (int j = 0; j < Attributes.Count; j++)
			{
				sdAttribute sdAttribute = Attributes[j] as sdAttribute;
				sdAttribute.WriteDxfEntity(sw, dw, lastHandle + j + 1);
			}
			dw.WriteStringValue(0, StringTable.GetString2(12678));
			// The end record's handle is derived from LastObjectHandle as it stands after the
			// attributes have been written.
			dw.WriteHandle(dw.LastObjectHandle + 1);
			dw.WriteStringValue(330, OwnerHandle);
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, StringTable.GetString2(12990));
			}
			// These lines go straight to sw instead of through dw: a string-table line and then
			// the layer name.
			sw.WriteLine(StringTable.GetString2(11014));
			sw.WriteLine(LayerName);
			dw.WriteStringValue(100, StringTable.GetString2(14680));
		}

		/// <summary>
		/// The stream layout is int version 1, base data, BlockName, child count, each child,
		/// attribute count, then each attribute. DeserializeBody reads in the same order and
		/// expects a string before each attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Serialize(BinaryWriter writer)
		{
			int version = 1;
			writer.Write(version);
			base.Serialize(writer);
			writer.Write(BlockName);
			writer.Write(Children.Count);
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.Serialize(writer);
			}
			writer.Write(Attributes.Count);
			for (int j = 0; j < Attributes.Count; j++)
			{
				sdAttribute sdAttribute = Attributes[j] as sdAttribute;
				sdAttribute.Serialize(writer);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Deserialize(BinaryReader reader)
		{
			// Any version other than 1 throws before anything else is read.
			int version = reader.ReadInt32();
			if (version != 1)
			{
				throw new Exception(StringTable.GetString2(16));
			}
			base.Deserialize(reader);
			DeserializeBody(reader);
		}

		/// <summary>
		/// Children are rebuilt through document.DeserializeEntities with this block passed in, so
		/// document must already be set. For each attribute entry the leading string is compared
		/// with string-table entry 20954. Only a match is read as an sdAttribute and added; for
		/// other entries the loop reads nothing beyond the string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeserializeBody(BinaryReader reader)
		{
			BlockName = reader.ReadString();
			int num = reader.ReadInt32();
			document.DeserializeEntities(num, reader, this);
			num = reader.ReadInt32();
			for (int i = 0; i < num; i++)
			{
				string text = reader.ReadString();
				if (text == StringTable.GetString2(20954))
				{
					sdAttribute sdAttribute = new sdAttribute();
					sdAttribute.document = document;
					sdAttribute.Deserialize(reader);
					Attributes.Add(sdAttribute);
				}
			}
		}

		public List<int> GroundShaReflIdx
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return groundShaReflIdx;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				groundShaReflIdx = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ApplyBackgroundColor()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].ApplyBackgroundColor();
			}
		}

		/// <summary>
		/// Draws nothing, and the children are not asked to draw either.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawWireEx(IRenderer render)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool DrawPolyfaceFast(IRenderer render)
		{
			// Always reports false without drawing anything.
			return false;
		}

		/// <summary>
		/// Only children implementing GouraudObject draw reflections; Frozen is not checked here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawReflection(IRenderer render)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				GouraudObject gouraudObject = Children[i] as GouraudObject;
				if (gouraudObject != null)
				{
					gouraudObject.DrawReflection(render);
				}
			}
		}

		/// <summary>
		/// Does nothing; shadows are not drawn through the block.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawShadow(IRenderer render)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawShadowStencil(IRenderer render)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void OnReset()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].OnReset();
			}
		}

		/// <summary>
		/// Children and attributes are attached first and base last, so the block's own document is
		/// updated after its contents.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AttachToDocument(sdDrawArea d)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].AttachToDocument(d);
			}
			for (int j = 0; j < Attributes.Count; j++)
			{
				Attributes[j].AttachToDocument(d);
			}
			base.AttachToDocument(d);
		}

		/// <summary>
		/// Matches exact runtime types only, so subclasses of type are not collected. Only direct
		/// children are searched, not the contents of nested inserts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectByType(Type type, List<sdBase> result)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				if (Children[i].GetType() == type)
				{
					result.Add(Children[i]);
				}
			}
		}

		/// <summary>
		/// Attaches the entity to this block's document, appends it and sets its parentObject to
		/// this block. ResolveInsert follows parentObject back to the owning block.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddObject(sdBase pObj)
		{
			pObj.AttachToDocument(document);
			Children.Add(pObj);
			pObj.parentObject = this;
		}

		/// <summary>
		/// Flags the display of each insert in InsertRefs as dirty. Inserts without a display are
		/// skipped, and any exception is swallowed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void NotifyFrozenChanged()
		{
			try
			{
				if (InsertRefs.Count > 0)
				{
					for (int i = 0; i < InsertRefs.Count; i++)
					{
						sdInsert sdInsert = InsertRefs[i] as sdInsert;
						if (sdInsert.display != null)
						{
							sdInsert.display.IsDirty = true;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns the live Children list, not a copy, so changes to the result change the block.
		/// With Add set, each child is first handed to Document.InitializeObject.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<sdBase> ExplodeBlock(bool Add)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				if (Add)
				{
					Document.InitializeObject(sdBase);
				}
			}
			return Children;
		}

		/// <summary>
		/// Refreshes the scene, then stores the bounding-box width in Width.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Regen()
		{
			RefreshScene();
			sdBox boundingBox = GetBoundingBox();
			Width = boundingBox.GetWidth();
		}

		/// <summary>
		/// Each child is cloned and added through AddObject, so every copy is attached to the new
		/// block's document and parented to the new block. This method copies neither Attributes
		/// nor InsertRefs. Bounds are computed once after all children have been added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sdBase Clone()
		{
			sdBlock sdBlock = new sdBlock();
			CloneInto(sdBlock);
			sdBlock.BlockName = BlockName;
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBlock.AddObject(sdBase.Clone());
			}
			sdBlock.UpdateBounds();
			return sdBlock;
		}

		/// <summary>
		/// Every child gets the same matrix, and shaded normals are rebuilt afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ApplyMatrix(sdMatrix matrix)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.ApplyMatrix(matrix);
			}
			ReComputeFaceAndVertexNormal();
		}

		/// <summary>
		/// After each child moves, children implementing IRegenAll regenerate fully. Bounds are
		/// recomputed once at the end.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Move(Point3D t)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.Move(t);
				IRegenAll regenAll = sdBase as IRegenAll;
				if (regenAll != null)
				{
					regenAll.RegenAll();
				}
			}
			UpdateBounds();
		}

		/// <summary>
		/// Every child gets the same p1, p2 and angle, and bounds are recomputed once afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Rotate(Point3D p1, Point3D p2, double angle)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.Rotate(p1, p2, angle);
			}
			UpdateBounds();
		}

		/// <summary>
		/// Every child is scaled about the same center, and bounds are recomputed once afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Scaling(double sx, double sy, double sz, Point3D center)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				sdBase.Scaling(sx, sy, sz, center);
			}
			UpdateBounds();
		}

		/// <summary>
		/// Only children implementing IShadedMesh have their normals recomputed; the others are
		/// skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReComputeFaceAndVertexNormal()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				sdBase sdBase = Children[i];
				IShadedMesh shadedMesh = sdBase as IShadedMesh;
				if (shadedMesh != null)
				{
					shadedMesh.ReComputeFaceAndVertexNormal();
				}
			}
		}

		/// <summary>
		/// Disposes each attribute and child, then clears and nulls all three lists. InsertRefs
		/// entries are only dropped, not disposed. Afterwards, members that walk these lists
		/// without a null check throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (Attributes != null)
			{
				for (int i = 0; i < Attributes.Count; i++)
				{
					sdAttribute sdAttribute = Attributes[i] as sdAttribute;
					sdAttribute.Dispose(true);
				}
				Attributes.Clear();
				Attributes = null;
			}
			if (Children != null)
			{
				for (int j = 0; j < Children.Count; j++)
				{
					sdBase sdBase = Children[j];
					sdBase.Dispose(true);
				}
				Children.Clear();
				Children = null;
			}
			if (InsertRefs != null)
			{
				InsertRefs.Clear();
				InsertRefs = null;
			}
		}

		/// <summary>
		/// Runs once before sdBlock is first used. LicenseManager.Validate throws LicenseException
		/// when no valid license is granted, which surfaces as TypeInitializationException and
		/// leaves the type unusable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static sdBlock()
		{
			LicenseManager.Validate(typeof(sdBlock));
		}
	}
}
