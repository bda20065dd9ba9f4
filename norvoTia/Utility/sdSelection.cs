/*
 * Holds the set of selected drawing entities for one draw area and handles everything done to
 * them: adding, filtering and clearing them, drawing them highlighted with stippled lines and
 * grips, and moving them. Entities enter through Add, AddRange or ApplyFilter. Each one is also
 * passed to a SceneRenderer that sorts it into wire, shaded and Gouraud lists, and the selection
 * box and the draw area's render cache are marked for rebuild. An interactive move runs
 * StartMotion, then any of the motion calls that update the shared m_matrix and redraw with it,
 * then EndMotion, which writes the matrix into each entity. Most drawing and transform methods do
 * nothing unless the draw area's toolHandler is Wireframe2Dx.
 */
using Helpers;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Runtime.CompilerServices;
using System.Threading;
using System.ComponentModel;
using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.sdGeometry;
using Licensing3;
using System.Drawing;
using norvoTia.External.Rendering;
using Normals;
using Drawing2;
using Drawing.Transforms;
using RenderMode;

using Rendering;
namespace norvoTia.Utility
{
	[LicenseProvider(typeof(LicenseKeyProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Serializable]
	public partial class sdSelection
	{
		/// <summary>
		/// Backing delegate for OnDrawGrips. When it has subscribers, DrawSelectedObjectExt calls
		/// it instead of drawing each entity's own grips.
		/// </summary>
		private DrawGripsEventHandler OnDrawGripsEvent;

	    private ClearAll OnClearAllEvent;

        /// <summary>
        /// Collects each selected entity into its WireObjects, ShadedObjects and GouraudObjects
        /// lists, which DrawLitObjects walks. Its lists are emptied by ClearSelection and
        /// Initialize.
        /// </summary>
        private SceneRenderer selection_selectBase_Manager;

		/// <summary>
		/// The selection itself. It is public, so code that adds to it directly skips the Collect
		/// call and the rebuild flags that Add and AddRange set.
		/// </summary>
		public List<sdBase> m_sObject;

		private ArrayList m_pj;

		private ArrayList m_sklp;

		internal bool Modified;

		internal bool IsModify;

		private Point3D maxPoint;

		private Point3D minPoint;

		internal Point3D[] BoundCorners;

		internal RenderCache SelectionBox;

		private sdDrawArea DrawArea;

		private bool showGrips;

		private Point3D motionAxisStart;

		private Point3D motionAxisEnd;

		internal List<sdBase> MovingObjects;

		internal bool IsInMotion;

		/// <summary>
		/// True only while SelectionBox.BuildAll runs inside DrawSelectedObjectExt.
		/// </summary>
		internal bool IsDrawing;

		internal List<sdSelectBase> MotionSelectBases;

		public List<sdSelectBase> DrawedSelectBaseObjs;

		/// <summary>
		/// Motion transform. StartMotion resets it to identity, the motion methods change it and
		/// redraw with it, and EndMotion applies it to every selected entity.
		/// </summary>
		private sdMatrix m_matrix;

		private EnumLineType _currentLineType;

		/// <summary>
		/// RGBA of PenColor scaled to 0..1. DrawLitObjects passes it to NoLightColor. It must hold
		/// four elements, because the PenColor setter writes indexes 0 to 3.
		/// </summary>
		private float[] penColorComponents;

		private float lineWidth;

		private Color sptippleLineColor;

		private bool stippleEnabled;

		private short lineStipplePattern;

		/// <summary>
		/// Repeat factor passed to SetLineStipple: 1 from construction, then 2 once LineType is set
		/// to any non-solid type that has a pattern.
		/// </summary>
		private int scaleLineWeichtSptippleF;

		private HighLightConst highLight;

		/// <summary>
		/// RGBA grip color in 0..1, written by the GripColor setter and sent to Set2DColor before
		/// grips are drawn.
		/// </summary>
		private float[] _gripPrimColor;

		public bool ShowGrips
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return showGrips;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				showGrips = value;
			}
		}

		/// <summary>
		/// Setting HighLight also sets LineType: Dot gives DOT, Normal gives SOLID and DASHED gives
		/// DASHED. Any other value leaves LineType as it was.
		/// </summary>
		public HighLightConst HighLight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return highLight;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				highLight = value;
				if (highLight == HighLightConst.Dot)
				{
					LineType = EnumLineType.DOT;
					return;
				}
				if (highLight == HighLightConst.Normal)
				{
					LineType = EnumLineType.SOLID;
					return;
				}
				if (highLight == HighLightConst.DASHED)
				{
					LineType = EnumLineType.DASHED;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool GetStippleEnabled() {
			return this.stippleEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetStippleEnabled(bool value) {
			this.stippleEnabled = value;
		}

		public EnumLineType LineType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _currentLineType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// SOLID only turns stippling off and keeps the last pattern and factor. Every
				// other type turns it on, and a type matched below also sets its own 16-bit
				// pattern with factor 2.
				_currentLineType = value;
				if (value == EnumLineType.SOLID)
				{
					stippleEnabled = false;
					return;
				}
				stippleEnabled = true;
				int interactiveScaleFactor = 2;
				if (value == EnumLineType.DASHED)
				{
					lineStipplePattern = 0x3333;
					scaleLineWeichtSptippleF = interactiveScaleFactor;
					return;
				}
				if (value == EnumLineType.DASHDOT)
				{
					lineStipplePattern = 0x10ff;
					scaleLineWeichtSptippleF = interactiveScaleFactor;
					return;
				}
				if (value == EnumLineType.DASHDOT2)
				{
					lineStipplePattern = 0x24ff;
					scaleLineWeichtSptippleF = interactiveScaleFactor;
					return;
				}
				if (value == EnumLineType.DASHED0)
				{
					lineStipplePattern = 255;
					scaleLineWeichtSptippleF = interactiveScaleFactor;
					return;
				}
				if (value == EnumLineType.DASHDOTX2)
				{
					lineStipplePattern = 0x54fe;
					scaleLineWeichtSptippleF = interactiveScaleFactor;
					return;
				}
				if (value == EnumLineType.DOT)
				{
					lineStipplePattern = 0x101;
					scaleLineWeichtSptippleF = interactiveScaleFactor;
					return;
				}
				if (value == EnumLineType.DASHDOTX2)
				{
					lineStipplePattern = 0x11ef;
					scaleLineWeichtSptippleF = interactiveScaleFactor;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal float GetLineWidth() {
			return this.lineWidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetLineWidth(float value) {
			this.lineWidth = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal float[] GetPenColorComponents() {
			return this.penColorComponents;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetPenColorComponents(float[] value) {
			this.penColorComponents = value;
		}

		/// <summary>
		/// The getter returns the stored Color. The setter also refreshes penColorComponents, so
		/// Color.White (255,255,255,255) gives {1,1,1,1}. SetPenColorComponents can later make the
		/// two disagree.
		/// </summary>
		public Color PenColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return sptippleLineColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				sptippleLineColor = value;
				penColorComponents[0] = sptippleLineColor.R / 255f;
				penColorComponents[1] = sptippleLineColor.G / 255f;
				penColorComponents[2] = sptippleLineColor.B / 255f;
				penColorComponents[3] = sptippleLineColor.A / 255f;
			}
		}

		public Color GripColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Rebuilds the Color from the float array in FromArgb's alpha, red, green, blue
				// order. Color.Blue stored as {0,0,1,1} comes back as A=255, R=0, G=0, B=255.
				Color result = Color.FromArgb((int)(_gripPrimColor[3] * 255f), (int)(_gripPrimColor[0] * 255f), (int)(_gripPrimColor[1] * 255f), (int)(_gripPrimColor[2] * 255f));
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_gripPrimColor[0] = value.R / 255f;
				_gripPrimColor[1] = value.G / 255f;
				_gripPrimColor[2] = value.B / 255f;
				_gripPrimColor[3] = value.A / 255f;
			}
		}

		public sdMatrix currMatrix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_matrix;
			}
		}

		public List<sdBase> SelectedObjs
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_sObject;
			}
		}

		public event DrawGripsEventHandler OnDrawGrips
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Lock-free subscribe. It combines against a snapshot and swaps it in only if the
				// field still holds that snapshot, retrying when another thread changed it in
				// between so no handler is lost.
				DrawGripsEventHandler current = OnDrawGripsEvent;
				DrawGripsEventHandler expected;
				do
				{
					expected = current;
					DrawGripsEventHandler updated = (DrawGripsEventHandler)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange(ref OnDrawGripsEvent, updated, expected);
				}
				while ((object)current != expected);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				// Same compare-and-swap loop as add, using Delegate.Remove.
				DrawGripsEventHandler current = OnDrawGripsEvent;
				DrawGripsEventHandler expected;
				do
				{
					expected = current;
					DrawGripsEventHandler updated = (DrawGripsEventHandler)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange(ref OnDrawGripsEvent, updated, expected);
				}
				while ((object)current != expected);
			}
		}

		public event ClearAll OnClearAll
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same lock-free compare-and-swap pattern as OnDrawGrips.
				ClearAll current = OnClearAllEvent;
				ClearAll expected;
				do
				{
					expected = current;
					ClearAll updated = (ClearAll)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange(ref OnClearAllEvent, updated, expected);
				}
				while ((object)current != expected);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				ClearAll current = OnClearAllEvent;
				ClearAll expected;
				do
				{
					expected = current;
					ClearAll updated = (ClearAll)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange(ref OnClearAllEvent, updated, expected);
				}
				while ((object)current != expected);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdSelection(sdDrawArea vm)
		{
			// The arrays behind PenColor and GripColor are allocated here, before the setters
			// below write into them. Running those setters earlier would throw.
			m_sObject = new List<sdBase>();
			m_pj = new ArrayList();
			m_sklp = new ArrayList();
			maxPoint = new Point3D(0.0, 0.0, 0.0);
			minPoint = new Point3D(0.0, 0.0, 0.0);
			BoundCorners = new Point3D[8];
			IsModify = true;
			showGrips = true;
			motionAxisStart = new Point3D(0.0, 0.0, 0.0);
			motionAxisEnd = new Point3D(0.0, 0.0, 0.0);
			MovingObjects = new List<sdBase>();
			MotionSelectBases = new List<sdSelectBase>();
			DrawedSelectBaseObjs = new List<sdSelectBase>();
			m_matrix = new sdMatrix();
			penColorComponents = new float[4];
			lineWidth = 1f;
			sptippleLineColor = default(Color);
			lineStipplePattern = 255;
			scaleLineWeichtSptippleF = 1;
			_gripPrimColor = new float[4];
			// Fill every slot, because UpdateBoundCorners writes into these existing points rather
			// than replacing them.
			for (int i = 0; i < 8; i++)
			{
				BoundCorners[i] = new Point3D(0.0, 0.0, 0.0);
			}
			DrawArea = vm;
			SetStippleEnabled(true);
			// DASHED turns stippling on, sets pattern 0x3333 and sets factor 2, overriding the
			// defaults above.
			LineType = EnumLineType.DASHED;
			PenColor = Color.White;
			GripColor = Color.Blue;
			// Both render helpers are built last and bound to the same draw area vm.
			selection_selectBase_Manager = new SceneRenderer(vm);
			SelectionBox = new RenderCache(vm);
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RefreshSelection()
		{
			// Empties the list without resetting hidden flags or raising OnClearAll, then has both
			// helpers update their lists.
			m_sObject.Clear();
			SelectionBox.UpdateLists();
			selection_selectBase_Manager.SubmitLists();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReleaseResources()
		{
			// After this the list, corners and matrix are null, so calling most other members
			// would throw. Make this the last call.
			if (selection_selectBase_Manager != null)
			{
				selection_selectBase_Manager.Release();
			}
			selection_selectBase_Manager = null;
			if (SelectionBox != null)
			{
				SelectionBox.Release();
			}
			SelectionBox = null;
			if (m_sObject != null)
			{
				m_sObject.Clear();
			}
			m_sObject = null;
			BoundCorners = null;
			m_matrix = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawSelectedObjectExt()
		{
			int index = 0;
			IRenderer renderer = DrawArea.Renderer;
			int count = m_sObject.Count;
			// An empty selection returns before any renderer state is changed.
			if (count == 0)
			{
				return;
			}
			IsDrawing = true;
			// Line and polygon stipple are switched together from the same flag. The polygon
			// stipple uses the halftone hatch pattern.
			if (GetStippleEnabled())
			{
				DrawArea.Renderer.EnableLineStipple();
				DrawArea.Renderer.SetLineStipple(scaleLineWeichtSptippleF, lineStipplePattern);
			}
			else
			{
				DrawArea.Renderer.DisableLineStipple();
			}
			if (GetStippleEnabled())
			{
				renderer.EnablePolygonStipple();
				renderer.SetPolystipple(HatchPatternSelection.halftone);
			}
			else
			{
				renderer.DisablePolygonStipple();
			}
			// The selection box is rebuilt from the current list on every draw. IsDrawing brackets
			// only this build.
			SelectionBox.BuildAll(m_sObject, false);
			IsDrawing = false;
			SelectionBox.DrawLitWithWireframe(renderer, DrawArea.ShadedOn, true);
			SelectionBox.DrawWires(renderer, DrawArea.WireFrameOn);
			selection_selectBase_Manager.RenderFlat();
			// Stippling is turned off before grips are drawn, so grips never use the dashed
			// pattern.
			renderer.DisablePolygonStipple();
			DrawArea.Renderer.DisableLineStipple();
			if (!ShowGrips)
			{
				return;
			}
			DrawArea.Renderer.Set2DColor(_gripPrimColor);
			// Subscribers to OnDrawGrips take over grip drawing completely, and the per-entity
			// DrawGrip loop is skipped.
			if (OnDrawGripsEvent != null)
			{
				OnDrawGripsEvent(m_sObject, renderer);
				return;
			}
			for (index = 0; index < count; index++)
			{
				m_sObject[index].DrawGrip(DrawArea.Renderer, DrawArea.GripSize);
			}
		}
        
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawLitObjects()
		{
			int count = m_sObject.Count;
			if (count == 0)
			{
				return;
			}
			// This path, like RefreshObjects and RecomputeNormals, runs only in Wireframe2Dx mode.
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			if (GetStippleEnabled())
			{
				DrawArea.Renderer.EnableLineStipple();
				DrawArea.Renderer.SetLineStipple(scaleLineWeichtSptippleF, lineStipplePattern);
			}
			else
			{
				DrawArea.Renderer.DisableLineStipple();
			}
			DrawArea.Renderer.DisableLight();
			// Selected entities are drawn unlit in the pen color. The grips just below use a fixed
			// blue {0,0,1,0}, not GripColor.
			DrawArea.Renderer.NoLightColor(GetPenColorComponents());
			if (ShowGrips)
			{
				float[] fcolor = new float[] { 0f, 0f, 1f, 0f };
				DrawArea.Renderer.Set2DColor(fcolor);
				for (int i = 0; i < count; i++)
				{
					sdBase entity = m_sObject[i];
					entity.DrawGrip(DrawArea.Renderer, DrawArea.GripSize);
				}
			}
			count = m_sObject.Count;
			for (int i = 0; i < count; i++)
			{
				sdBase entity = m_sObject[i];
				entity.DrawWithAssign(DrawArea.Renderer, 0);
			}
			// Wire objects collected by the manager are drawn unlit, each in its own line color
			// and not the pen color.
			DrawArea.Renderer.DisableLight();
			List<sdBase> wireObjects = selection_selectBase_Manager.Lists.WireObjects;
			for (int i = 0; i < wireObjects.Count; i++)
			{
				DrawArea.Renderer.NoLightColor(wireObjects[i].LineColor._colorOgl);
				wireObjects[i].DrawWireframe();
			}
			IRenderer renderer = DrawArea.Renderer;
			if (GetStippleEnabled())
			{
				renderer.EnablePolygonStipple();
				renderer.SetPolystipple(HatchPatternSelection.halftone);
			}
			else
			{
				renderer.DisablePolygonStipple();
			}
			selection_selectBase_Manager.RenderFlat();
			renderer.DisablePolygonStipple();
			// Lighting is turned back on for the shaded and Gouraud lists. Entries that are not
			// IShadedMesh or GouraudObject are skipped without drawing.
			DrawArea.Renderer.EnableLight();
			List<sdBase> shadedObjects = selection_selectBase_Manager.Lists.ShadedObjects;
			for (int i = 0; i < shadedObjects.Count; i++)
			{
				if (shadedObjects[i] is IShadedMesh)
				{
					DrawArea.Renderer.MaterialColor(shadedObjects[i].LineColor._colorOgl);
					(shadedObjects[i] as IShadedMesh).DrawShadedObj(DrawArea.Renderer);
				}
			}
			List<sdBase> gouraudObjects = selection_selectBase_Manager.Lists.GouraudObjects;
			for (int i = 0; i < gouraudObjects.Count; i++)
			{
				if (gouraudObjects[i] is GouraudObject)
				{
					DrawArea.Renderer.MaterialColor(gouraudObjects[i].LineColor._colorOgl);
					(gouraudObjects[i] as GouraudObject).DrawGouroundObj(DrawArea.Renderer);
				}
			}
			// Line stipple stays on from the start of the method through all these passes and is
			// turned off only here.
			DrawArea.Renderer.DisableLineStipple();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RefreshObjects()
		{
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			int count = m_sObject.Count;
			if (count == 0)
			{
				return;
			}
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			for (int i = 0; i < m_sObject.Count; i++)
			{
				sdBase entity = m_sObject[i];
				entity.RenderShaded(DrawArea.Renderer);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnBeforeDraw()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearSelection(bool clearBasePoint)
		{
			// Modified is set even when the selection is already empty, but then the method
			// returns and neither caches are cleared nor OnClearAll raised.
			Modified = true;
			if (m_sObject.Count == 0)
			{
				return;
			}
			DrawArea.RenderCache.ClearLists();
			DrawArea.RenderCache.NeedsRebuild = true;
			DrawArea.MarkSceneDirty();
			// Only with clearBasePoint are the entities' isHiddenFlag values reset. Otherwise they
			// keep the flag set when they were added.
			if (clearBasePoint)
			{
				int i = 0;
				for (int count = m_sObject.Count; i < count; i++)
				{
					sdBase entity = m_sObject[i];
					entity.isHiddenFlag = false;
				}
			}
			m_sObject.Clear();
			selection_selectBase_Manager.ClearLists();
			m_sklp.Clear();
			if (OnClearAllEvent != null)
			{
				OnClearAllEvent(this);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize()
		{
			// Unlike ClearSelection, this always runs. It ends any motion, calls SetHidden(false)
			// on every entity and raises OnClearAll even for an empty selection.
			IsInMotion = false;
			DrawArea.IsXorMotion = false;
			DrawArea.RenderCache.NeedsRebuild = true;
			Modified = true;
			int i = 0;
			for (int count = m_sObject.Count; i < count; i++)
			{
				sdBase entity = m_sObject[i];
				entity.SetHidden(false);
			}
			m_sObject.Clear();
			selection_selectBase_Manager.ClearLists();
			IsModify = true;
			m_sklp.Clear();
			if (OnClearAllEvent != null)
			{
				OnClearAllEvent(this);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnAfterDraw()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RecomputeNormals()
		{
			// Only entities that implement IShadedMesh get their face and vertex normals
			// recomputed. Others are skipped.
			if (DrawArea.toolHandler == ToolHandler.Wireframe2Dx)
			{
				int count = m_sObject.Count;
				for (int i = 0; i < count; i++)
				{
					IShadedMesh mesh = m_sObject[i] as IShadedMesh;
					if (mesh != null)
					{
						mesh.ReComputeFaceAndVertexNormal();
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddRange(List<sdBase> pList, bool setSelectStatus)
		{
			// Locked entities are skipped. There is no duplicate check, so an entity passed twice
			// is listed twice.
			for (int i = 0; i < pList.Count; i++)
			{
				if (pList[i].Locked)
				{
					continue;
				}
				if (setSelectStatus)
				{
					pList[i].isHiddenFlag = true;
				}
				m_sObject.Add(pList[i]);
				selection_selectBase_Manager.Collect(pList[i]);
				if (pList[i] is IDynamicVertex)
				{
					(pList[i] as IDynamicVertex).GenEndPoint();
				}
			}
			// The dirty flags are set once after the loop, even when pList is empty or every item
			// was locked.
			DrawArea.MarkSceneDirty();
			SelectionBox.NeedsRebuild = true;
			DrawArea.RenderCache.NeedsRebuild = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Add(sdBase pObj, bool setSelectStatus)
		{
			// With setSelectStatus false the entity is always added. With true, an entity whose
			// IsHidden is already true is skipped. Locked is not checked here, and SetHidden(true)
			// is called either way.
			if (!setSelectStatus || !pObj.IsHidden)
			{
				pObj.SetHidden(true);
				m_sObject.Add(pObj);
				selection_selectBase_Manager.Collect(pObj);
				SelectionBox.NeedsRebuild = true;
				DrawArea.RenderCache.NeedsRebuild = true;
				DrawArea.MarkSceneDirty();
				if (pObj is IDynamicVertex)
				{
					(pObj as IDynamicVertex).GenEndPoint();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyFilter(sdFilterObject filter)
		{
			// Copy first, because Initialize empties m_sObject and un-hides every entity. Only
			// unlocked entities that pass the filter are added back and marked hidden again.
			List<sdBase> previousSelection = new List<sdBase>(m_sObject);
			Initialize();
			foreach (sdBase entity in previousSelection)
			{
				if (!entity.Locked && filter.ApplyFilter(entity))
				{
					entity.isHiddenFlag = true;
					m_sObject.Add(entity);
					selection_selectBase_Manager.Collect(entity);
				}
			}
			DrawArea.MarkSceneDirty();
			SelectionBox.NeedsRebuild = true;
			DrawArea.RenderCache.NeedsRebuild = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Remove(sdBase pObj)
		{
			// Only the list and the selection box are updated. The entity stays in the manager's
			// lists and keeps its hidden flag.
			m_sObject.Remove(pObj);
			SelectionBox.NeedsRebuild = true;
			DrawArea.MarkSceneDirty();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Scaling(double sx, double sy, double sz, Point3D ctr)
		{
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			// Builds a new scale matrix about ctr from identity and applies it to each entity.
			// Unlike Reflection and Rotation, no Regen follows.
			sdMatrix matrix = new sdMatrix();
			matrix.SetIdentity();
			matrix.Scale(sx, sy, sz, ctr);
			double[,] mat = new double[4, 4];
			sdMatrix.CopyMatrix(matrix.mat, mat);
			int count = m_sObject.Count;
			for (int i = 0; i < count; i++)
			{
				sdBase entity = m_sObject[i];
				entity.ApplyMatrix(matrix);
			}
			DrawArea.RenderCache.NeedsRebuild = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reflection(Point3D p1, Point3D p2, int option)
		{
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			sdMatrix matrix = new sdMatrix();
			matrix.SetIdentity();
			// option is passed straight to reflection3. Each entity is regenerated after the
			// matrix is applied.
			matrix.reflection3(p1, p2, option);
			double[,] mat = new double[4, 4];
			sdMatrix.CopyMatrix(matrix.mat, mat);
			int count = m_sObject.Count;
			for (int i = 0; i < count; i++)
			{
				sdBase entity = m_sObject[i];
				entity.ApplyMatrix(matrix);
				entity.Regen();
			}
			DrawArea.RenderCache.NeedsRebuild = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Rotation(Point3D p1, Point3D p2, double sudut)
		{
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			sdMatrix matrix = new sdMatrix();
			matrix.SetIdentity();
			// The rotation is about the axis through p1 and p2 by sudut, followed by a Regen of
			// each entity.
			matrix.Rotate(p1, p2, sudut);
			double[,] mat = new double[4, 4];
			sdMatrix.CopyMatrix(matrix.mat, mat);
			int count = m_sObject.Count;
			for (int i = 0; i < count; i++)
			{
				sdBase entity = m_sObject[i];
				entity.ApplyMatrix(matrix);
				entity.Regen();
			}
			DrawArea.RenderCache.NeedsRebuild = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartMotion()
		{
			// Registers this selection with the draw area and resets m_matrix, so motion starts
			// from no transform.
			DrawArea.selection = this;
			m_matrix.SetIdentity();
			MovingObjects.Clear();
			DrawedSelectBaseObjs.Clear();
			IsInMotion = true;
			// Full viewport redraw when only selected objects are drawn or XOR mode is off.
			// Otherwise the motion is drawn in XOR.
			if (DrawArea.GetDrawingState(DrawingState.DrawSelectObjectOnly) || !sdDrawArea.XORMode)
			{
				DrawArea.RenderViewports(true);
			}
			else
			{
				DrawArea.IsXorMotion = true;
			}
			MotionSelectBases.Clear();
			for (int i = 0; i < m_sObject.Count; i++)
			{
				m_sObject[i].CollectSelectables(MotionSelectBases);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MultiMatrixMotion(sdMatrix mat)
		{
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			// The array is cloned, so later changes to the caller's matrix do not reach m_matrix.
			// Unlike TranslationMotion, this does not check IsInMotion.
			m_matrix.mat = (double[,])mat.mat.Clone();
			DrawArea.RedrawWithMatrix(m_matrix);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ScalingMotion(double sx, double sy, double sz, Point3D ctr)
		{
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			// Applied to the running m_matrix, which is not reset here. IsInMotion is not checked.
			m_matrix.Scale(sx, sy, sz, ctr);
			DrawArea.RedrawWithMatrix(m_matrix);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TranslationMotion(Point3D vector)
		{
			// Runs only between StartMotion and EndMotion in Wireframe2Dx mode. The translation is
			// applied to the running m_matrix.
			if (IsInMotion && DrawArea.toolHandler == ToolHandler.Wireframe2Dx)
			{
				m_matrix.Translate(vector.X, vector.Y, vector.Z);
				DrawArea.RedrawWithMatrix(m_matrix);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetMatrixMotion(sdMatrix mat)
		{
			if (IsInMotion && DrawArea.toolHandler == ToolHandler.Wireframe2Dx)
			{
				// Replaces the running transform with mat instead of adding to it: reset to
				// identity, then premultiplied by mat.
				m_matrix.SetIdentity();
				m_matrix.matrix4x4PreMultiply(mat.mat, m_matrix.mat);
				DrawArea.RedrawWithMatrix(m_matrix);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		internal void RotateMotionAboutAxis(double angle)
		{
			if (DrawArea.toolHandler == ToolHandler.Wireframe2Dx)
			{
				// Redraws with the current matrix, rotates it about the motion axis, then redraws
				// with the result.
				DrawArea.RedrawWithMatrix(m_matrix);
				m_matrix.Rotate(motionAxisStart, motionAxisEnd, angle);
				DrawArea.RedrawWithMatrix(m_matrix);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SelectRect(Point2D p0, Point2D p1)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RotationMotion(Point3D pt0, Point3D pt1, double angle)
		{
			if (DrawArea.toolHandler == ToolHandler.Wireframe2Dx)
			{
				// Same draw-rotate-draw sequence as RotateMotionAboutAxis, but about the axis from
				// pt0 to pt1.
				DrawArea.RedrawWithMatrix(m_matrix);
				m_matrix.Rotate(pt0, pt1, angle);
				DrawArea.RedrawWithMatrix(m_matrix);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndMotion()
		{
			if (IsInMotion)
			{
				// The accumulated matrix is applied to each entity. Entities that implement
				// IRegenAll get RegenAll, the rest get Regen.
				if (DrawArea.toolHandler == ToolHandler.Wireframe2Dx)
				{
					int count = m_sObject.Count;
					for (int i = 0; i < count; i++)
					{
						sdBase entity = m_sObject[i];
						entity.ApplyMatrix(m_matrix);
						if (entity is IRegenAll)
						{
							(entity as IRegenAll).RegenAll();
						}
						else
						{
							entity.Regen();
						}
					}
				}
				// The transform action is registered whenever a motion was active, even outside
				// Wireframe2Dx mode where nothing was applied.
				MatrixTransformAction transformAction = new MatrixTransformAction(m_sObject, DrawArea.Selections.m_matrix, DrawArea);
				transformAction.Register();
			}
			// These resets run even when no motion was active, unlike the overload below.
			SelectionBox.NeedsRebuild = true;
			DrawArea.RenderCache.NeedsRebuild = true;
			DrawArea.ShowHatch = true;
			IsInMotion = false;
			DrawArea.IsXorMotion = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndMotion(bool Apply)
		{
			if (IsInMotion)
			{
				// With Apply false the motion is dropped: entities keep their geometry and
				// m_matrix is left as it was.
				if (DrawArea.toolHandler == ToolHandler.Wireframe2Dx && Apply)
				{
					int count = m_sObject.Count;
					for (int i = 0; i < count; i++)
					{
						sdBase entity = m_sObject[i];
						entity.ApplyMatrix(m_matrix);
						if (!(entity is IRegenAll))
						{
							entity.Regen();
						}
						else
						{
							(entity as IRegenAll).RegenAll();
						}
					}
				}
				// In this overload the flags are reset only when a motion was active.
				SelectionBox.NeedsRebuild = true;
				DrawArea.RenderCache.NeedsRebuild = true;
				DrawArea.ShowHatch = true;
				IsInMotion = false;
				DrawArea.IsXorMotion = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Translation(Point3D vector)
		{
			if (DrawArea.toolHandler != ToolHandler.Wireframe2Dx)
			{
				return;
			}
			// Builds a fresh translation matrix and applies it to each entity without Regen, then
			// marks the render cache for rebuild.
			sdMatrix matrix = new sdMatrix();
			matrix.SetIdentity();
			matrix.Translate(vector.X, vector.Y, vector.Z);
			int count = m_sObject.Count;
			for (int i = 0; i < count; i++)
			{
				sdBase entity = m_sObject[i];
				entity.ApplyMatrix(matrix);
			}
			DrawArea.RenderCache.NeedsRebuild = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnMotionReset()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateBoundCorners()
		{
			// Corners 0 to 3 take minPoint.X and 4 to 7 take maxPoint.X. Within each group the Y
			// and Z pattern is the same: (max,max), (max,min), (min,min), (min,max).
			BoundCorners[0].X = minPoint.X;
			BoundCorners[0].Y = maxPoint.Y;
			BoundCorners[0].Z = maxPoint.Z;
			BoundCorners[1].X = minPoint.X;
			BoundCorners[1].Y = maxPoint.Y;
			BoundCorners[1].Z = minPoint.Z;
			BoundCorners[2].X = minPoint.X;
			BoundCorners[2].Y = minPoint.Y;
			BoundCorners[2].Z = minPoint.Z;
			BoundCorners[3].X = minPoint.X;
			BoundCorners[3].Y = minPoint.Y;
			BoundCorners[3].Z = maxPoint.Z;
			BoundCorners[4].X = maxPoint.X;
			BoundCorners[4].Y = maxPoint.Y;
			BoundCorners[4].Z = maxPoint.Z;
			BoundCorners[5].X = maxPoint.X;
			BoundCorners[5].Y = maxPoint.Y;
			BoundCorners[5].Z = minPoint.Z;
			BoundCorners[6].X = maxPoint.X;
			BoundCorners[6].Y = minPoint.Y;
			BoundCorners[6].Z = minPoint.Z;
			BoundCorners[7].X = maxPoint.X;
			BoundCorners[7].Y = minPoint.Y;
			BoundCorners[7].Z = maxPoint.Z;
			Point3D basePoint = new Point3D(0.0, 0.0, 0.0);
			// The box is grown by 5% about its centre. With min (0,0,0) and max (10,10,10), the
			// centre is (5,5,5), so corner (10,10,10) moves to (10.25,10.25,10.25) and corner
			// (0,0,0) to (-0.25,-0.25,-0.25).
			double sx = 1.05;
			sdMatrix matrix = new sdMatrix();
			basePoint = minPoint.midPoint(maxPoint);
			matrix.SetIdentity();
			matrix.Scale(sx, sx, sx, basePoint);
			sdMatrix.TransFormPts(BoundCorners, matrix.mat);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static sdSelection()
		{
			// Runs once before the class is first used. LicenseManager.Validate throws a
			// LicenseException when the provider grants no valid license, so the type cannot be
			// used.
			LicenseManager.Validate(typeof(sdSelection));
		}
	}
}
