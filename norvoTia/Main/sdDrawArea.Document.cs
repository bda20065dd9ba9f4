using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using norvoTia.View;
using DimensionNumbering;

namespace norvoTia.Main
{
	/// <summary>
	/// The document's entity list: adding and taking out entities, and the members that keep the
	/// list, the layers, the selection, the handle table and the render caches in step with it.
	/// </summary>
	public partial class sdDrawArea : IDrawArea
	{
		/// <summary>
		/// Window the renderer draws into; DocumentInternal.Handle reads and writes it, and
		/// sdRender takes its device context from it, so the host sets it before
		/// InitializationFormApp.
		/// </summary>
		internal IntPtr windowHandle;

		/// <summary>
		/// Set by sdSelection while a selection is moved as an XOR preview; ProcessFrame then draws
		/// the moving objects step by step instead of the whole scene.
		/// </summary>
		internal bool IsXorMotion;

		/// <summary>
		/// Last handle given out by AssignEntityId.
		/// </summary>
		private int lastEntityId;

		/// <summary>
		/// Backs SerializedFlag (DocumentInternal.Multisampling).
		/// </summary>
		private bool serializedFlag;

		/// <summary>
		/// Backs gLineTypeScale, the scale applied to every line type pattern.
		/// </summary>
		private double globalLineTypeScale = 1;

		/// <summary>
		/// Set during a mouse move when an object snap point was found and is to be drawn.
		/// </summary>
		private bool hasSnapPoint;

		/// <summary>
		/// Read when a frame ends: the drawing's own cursor is shown only after the mouse moved;
		/// cleared after every frame.
		/// </summary>
		internal bool IsCursorMoved;

		/// <summary>
		/// Number of objects the culled draw pass drew in the last frame; shown in the frame-rate
		/// title.
		/// </summary>
		internal int visibleObjectCount;

		public IRenderer ActiveRenderer
		{
			get { return Renderer; }
		}

		internal DimensionLabelManager LabelManager
		{
			get { return dimensionLabels; }
		}

		/// <summary>
		/// Adds an entity to the drawing. The entity joins the entity list once, is listed in its
		/// layer once, gets a handle in the handle table, and the caches and the bounds are marked
		/// stale so the next frame draws it and the spatial index is rebuilt with it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddObject(sdBase obj)
		{
			if (obj == null)
			{
				return;
			}
			if (addObjectHandler != null)
			{
				addObjectHandler(this, obj);
			}
			obj.document = this;
			if (!Objects2.Contains(obj))
			{
				Objects2.Add(obj);
			}
			// Removed then added, so an entity that never left its layer is not listed twice.
			if (obj.LayerPtr != null)
			{
				obj.LayerPtr.RemoveObject(obj);
				obj.LayerPtr.AddObject(obj);
			}
			AssignEntityId(ref obj.EntityId);
			PropertyTable[obj.EntityId] = obj;
			MarkEntitiesChanged();
			if (afterAddObjectHandler != null)
			{
				afterAddObjectHandler(this, obj);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddObjects(List<sdBase> objects)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				AddObject(objects[i]);
			}
		}

		/// <summary>
		/// Takes the entity out of the drawing: the entity list, its layer, the selection and the
		/// handle table. The entity itself is kept intact, so an undo step can add it back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveObj(sdBase obj)
		{
			DetachObject(obj);
			MarkEntitiesChanged();
		}

		/// <summary>
		/// Like RemoveObj, and the entity is flagged as erased. Tools also pass their temporary
		/// objects here, which were never added; they are only flagged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteObj(sdBase obj)
		{
			if (obj == null)
			{
				return;
			}
			DetachObject(obj);
			obj.SetVisibilityFlag(true);
			MarkEntitiesChanged();
		}

		/// <summary>
		/// RemoveObj for a whole list; the caches are marked stale once at the end.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveObjectsFast(List<sdBase> objects)
		{
			// A copy is walked, so the caller may pass the entity list itself.
			List<sdBase> list = new List<sdBase>(objects);
			for (int i = 0; i < list.Count; i++)
			{
				DetachObject(list[i]);
			}
			MarkEntitiesChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteObjectsFast(List<sdBase> objects)
		{
			List<sdBase> list = new List<sdBase>(objects);
			for (int i = 0; i < list.Count; i++)
			{
				DetachObject(list[i]);
				list[i].SetVisibilityFlag(true);
			}
			MarkEntitiesChanged();
		}

		/// <summary>
		/// Takes every entity out of the drawing; the tables (layers, styles, blocks) stay.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAll()
		{
			RemoveObjectsFast(Objects2);
		}

		/// <summary>
		/// Deletes the selected entities. With registerUndo the step goes into the undo history
		/// (AddRemoveAction), so undo puts them back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteSelectedObjects(bool registerUndo)
		{
			List<sdBase> list = new List<sdBase>(Selections.SelectedObjs);
			Selections.Initialize();
			if (list.Count == 0)
			{
				return;
			}
			if (registerUndo)
			{
				RegenerateObjects(list);
			}
			DeleteObjectsFast(list);
		}

		/// <summary>
		/// Empties the drawing before InitializeDrawingState builds a new one: the selection is
		/// cleared and every entity is disposed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearDocument()
		{
			if (Selections != null)
			{
				Selections.Initialize();
			}
			if (Objects2 != null)
			{
				for (int i = 0; i < Objects2.Count; i++)
				{
					if (removeObjectHandler != null)
					{
						removeObjectHandler(this, Objects2[i]);
					}
					Objects2[i].Dispose(true);
				}
				Objects2.Clear();
			}
			if (hiddenEntities != null)
			{
				hiddenEntities.Clear();
			}
			if (deletedEntities != null)
			{
				deletedEntities.Clear();
			}
			PropertyTable.Clear();
			lastEntityId = 0;
			BoundsDirty = true;
		}

		/// <summary>
		/// Gives id a new handle when it has none yet (0); a handle already given is kept, so an
		/// entity keeps its handle across saves.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AssignEntityId(ref int id)
		{
			if (id != 0)
			{
				return;
			}
			do
			{
				lastEntityId++;
			}
			while (PropertyTable.ContainsKey(lastEntityId));
			id = lastEntityId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void GetEntityID(ref int id)
		{
			AssignEntityId(ref id);
		}

		/// <summary>
		/// Bookkeeping shared by the remove and delete members; the caches are left to the caller.
		/// </summary>
		private void DetachObject(sdBase obj)
		{
			if (!Objects2.Remove(obj))
			{
				return;
			}
			if (removeObjectHandler != null)
			{
				removeObjectHandler(this, obj);
			}
			obj.RegisterOnLayer();
			if (Selections != null)
			{
				Selections.Remove(obj);
			}
			obj.SetHidden(false);
			if (PropertyTable[obj.EntityId] == obj)
			{
				PropertyTable.Remove(obj.EntityId);
			}
		}

		/// <summary>
		/// After the entity list changed: the bounds, the render cache and the culling cache in
		/// pageSetup (from which the spatial index is rebuilt) are stale, and the colour picker is
		/// rebuilt.
		/// </summary>
		private void MarkEntitiesChanged()
		{
			BoundsDirty = true;
			MarkSceneDirty();
			// Through NeedsRebuild, as sdBase.RefreshScene does: it also marks the wire and face
			// buffers and the batch, which otherwise keep drawing the old entity list.
			if (RenderCache != null)
			{
				RenderCache.NeedsRebuild = true;
			}
			if (pageSetup != null)
			{
				pageSetup.NeedsRebuild = true;
			}
			if (Renderer != null)
			{
				Renderer.RegenerateColorPicker = true;
			}
		}

		/// <summary>
		/// Sets the four display modes of the drawing and of every entity. The drawing keeps them
		/// in its fields the way AttachEntity reads them for new entities: gouraud in IsGouraudOn,
		/// shaded in IsShadedOn, wireframe in IsSmoothing and vertex in IsVertexOn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetShade(bool vertex, bool wireframe, bool shaded, bool gouraud)
		{
			IsVertexOn = vertex;
			IsSmoothing = wireframe;
			IsShadedOn = shaded;
			IsGouraudOn = gouraud;
			if (Objects2 == null)
			{
				return;
			}
			for (int i = 0; i < Objects2.Count; i++)
			{
				sdBase obj = Objects2[i];
				if (obj is IShadingstatus)
				{
					IShadingstatus shadingstatus = obj as IShadingstatus;
					shadingstatus.GouraudOn = gouraud;
					shadingstatus.ShadedOn = shaded;
					shadingstatus.WireFrameOn = wireframe;
				}
				obj.VertexOn = vertex;
			}
			MarkEntitiesChanged();
		}

		/// <summary>
		/// "perspective" gives the active view a perspective projection; any other word an
		/// orthographic one. The document calls it while it starts, before its selection exists,
		/// so the projection is stored without the zoom to extents that the view's setter does.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetProjection(string projection)
		{
			IsPerspective = projection.ToLower() == "perspective";
			ActiveView.ProjectionType = IsPerspective ? ProjType.Perspective : ProjType.Orthographic;
			MarkSceneDirty();
		}

		/// <summary>
		/// The entity under the point, picked by colour from the unfrozen entities of the drawing;
		/// null when none is hit.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdBase SelectTopObject(Point2D point, double regionSize)
		{
			List<sdBase> candidates = new List<sdBase>();
			for (int i = 0; i < Objects2.Count; i++)
			{
				if (!Objects2[i].Frozen)
				{
					candidates.Add(Objects2[i]);
				}
			}
			return SelectTopObject(point, regionSize, candidates);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdBase SelectTopObject(Point2D point, double regionSize, List<sdBase> candidates)
		{
			if (candidates.Count == 0)
			{
				return null;
			}
			return Renderer.colorPickingDynamic(point, (int)regionSize, new List<sdSelectBase>(candidates)) as sdBase;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ISelect SelectTopObject(Point2D point, double regionSize, List<ISelect> candidates)
		{
			return Renderer.SelectTopObject(point, regionSize, candidates);
		}

		/// <summary>
		/// Links a new entity to this drawing before its geometry is built: the Create members
		/// call it ahead of RebuildArc, RebuildText or Regen, which read the drawing's styles and
		/// settings through the document link, and before AttachEntity stamps the active
		/// properties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InitDrawing(sdBase obj)
		{
			obj.document = this;
		}

		/// <summary>
		/// Gives a new text the drawing's active justification; the caller sets the height and
		/// regenerates it after.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ApplyActiveTextSettings(sdText text)
		{
			text.HorizJustification = ActiveTextHoriJustification;
			text.VertJustification = ActiveTextVertJustification;
		}

		/// <summary>
		/// Adds one entity to the selection, the way SelectRect adds each entity it finds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SelectObject(sdBase obj)
		{
			Selections.Add(obj, true);
		}

		/// <summary>
		/// Makes the tool chosen by ActiveTool the interpreter's active tool; with initialize the
		/// tool is also reset to its starting state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ActivateTool(bool initialize)
		{
			sdTool tool = Tools[(int)ActiveToolType];
			Inter.SetActiveTool(tool);
			if (initialize)
			{
				tool.Initialize(this);
			}
			Refresh();
		}

		/// <summary>
		/// The entities as the list type the renderer's pick and XOR passes take.
		/// </summary>
		private List<sdSelectBase> ConvertTosdSelectBase(List<sdBase> objects)
		{
			return new List<sdSelectBase>(objects);
		}

		/// <summary>
		/// Colour-pick pass: every object gets the next identity colour and is listed in
		/// SelectionList, so a colour read back maps to its object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawPickExt(List<sdSelectBase> objects)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				document.PickExtra(objects[i]);
			}
		}

		/// <summary>
		/// As DrawPickExt, for the objects inside the pick frustum only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawPickExt(List<sdSelectBase> objects, Frustum.sdFrustumClass frus)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				if (document.InFrustumEx(objects[i], frus))
				{
					document.PickExtra(objects[i]);
				}
			}
		}

		/// <summary>
		/// Pick pass over the drawing's unfrozen entities inside the pick frustum.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawPickExtra(Frustum.sdFrustumClass frus)
		{
			for (int i = 0; i < Objects2.Count; i++)
			{
				if (!Objects2[i].Frozen && document.InFrustumEx(Objects2[i], frus))
				{
					document.PickExtra(Objects2[i]);
				}
			}
		}

		/// <summary>
		/// The snap buffers of the views are built from what is on screen; after a regeneration
		/// each view rebuilds its buffer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InvalidateViews()
		{
			List<sdViewport> views = GetAllViewports();
			for (int i = 0; i < views.Count; i++)
			{
				views[i].isLinked = true;
			}
		}
	}
}
