/*
 * Defines the abstract base for drawable entities: each keeps a vertex list, a four-point object
 * coordinate system (three axis tips plus an origin), layer, line type, colour and weight
 * settings, and cached bounds with a bounding sphere. Edits such as Move, ApplyMatrix or
 * SetWorldVertex change the vertices and set needsRegen. Regen recomputes the bounds, either when
 * called directly or on the next IsVisibleIn or IsSphereInFrustum check, and frustum culling then
 * tests the cached sphere. Rendering, colour-id picking, wireframe buffer filling and DXF export
 * all read these shared fields. Grip editing runs a Begin, Update and End motion method in that
 * order around a list of temporary helper entities. Serialize writes a version-3 record, and
 * Deserialize reads it back through a chain of per-version readers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using norvoTia.External.Rendering;
using norvoTia.View;
using norvoTia.Utility;
using norvoTia.Frustum;

using norvoTia.Professional.Misc;
using norvoTia.External.External;
using norvoTia.SymbolTable;
using System.ComponentModel;
using System.ComponentModel.Design;
using norvoTia.Constants;
using norvoTia.sdGeometry;
using norvoTia.Main;
using norvoTia.MeshIndex;
using norvoTia.Objects.Solid;

namespace norvoTia.Objects
{	
	[System.Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public abstract partial class sdBase : sdSelectBase
	{
		/// <summary>
		/// Set by edits that move vertices (Move, ApplyMatrix, SetWindowVertex) so that bounds are
		/// rebuilt lazily; IsVisibleIn and IsSphereInFrustum call Regen when it is set, and Regen
		/// clears it.
		/// </summary>
		internal bool needsRegen = false;
        internal int pendingIndex = 0;
        /// <summary>
        /// Process-wide count of constructed entities, raised by one in the instance constructor;
        /// nothing in this class lowers it.
        /// </summary>
        internal static int InstanceCount = 0;

		/// <summary>
		/// Entity handle: assigned by AssignId or by the document during Serialize, written as the
		/// DXF handle in WriteDxfBody, and used as the PropertyTable key on version-3 reads.
		/// </summary>
		internal int EntityId;
        /// <summary>
        /// Cached segment start and end points drawn together by DrawLineCache; ClearCachedLines
        /// and ClearLineCache drop both arrays, so the two arrays are always set or cleared as a
        /// pair.
        /// </summary>
        internal Point3D[] lineStartPoints = null;
        internal Point3D[] lineEndPoints = null;
        /// <summary>
        /// Owning entity: the ByBlock colour source in ApplyBlockColor and SetColorFromBlock, and
        /// the next link up the chain that NotifyFrozenChanged walks.
        /// </summary>
        internal sdBase parentObject = null;
        /// <summary>
        /// Drag state for grip editing; created by BeginCopyMotion or BeginMoveMotion and set back
        /// to null by the matching End method, so the Update methods expect a motion to be in
        /// progress.
        /// </summary>
        internal SelectionTools.SelectionContext motionState = null;
        /// <summary>
        /// Temporary helper entities for grip dragging. editVertexIndices runs in parallel: entry i
        /// is the vertex of editEntities[i] that follows the cursor, so both lists must be added to
        /// together.
        /// </summary>
        internal List<sdBase> editEntities = null;
        internal List<int> editVertexIndices = null;

        /// <summary>
        /// Holds the ByLayer/ByBlock/ByOwn mode and the explicit line type behind LineType and
        /// LineTypePtr; Dispose sets it to null, after which those members can no longer reach a
        /// line type.
        /// </summary>
        private Helpers2.LineTypeResolver lineTypeResolver = null;
        private Point3DList vertexList = null;
        internal double lineTypeScaleValue = 1.0;
        internal bool isDisposed = false;
        internal bool vertexVisible = false;
        private bool visibilityFlag = false;
        internal bool isHiddenFlag = false;
        /// <summary>
        /// Object coordinate system kept as points, not vectors: [0], [1] and [2] are the tips of
        /// the X, Y and Z axes and [3] is the origin, so each axis is a tip minus [3].
        /// </summary>
        internal Point3D[] ocsPoints = new Point3D[4];
        private float penWidth = 0;
        private String label = "";
        private sdColor lineColor = null;
        /// <summary>
        /// Starts true but the constructor sets it to false; when true, bounds, selection drawing,
        /// grips and matrix wireframe output skip this entity.
        /// </summary>
        private bool frozen = true;
        /// <summary>
        /// Three-part colour id used for picking; AssignSelectionColor fills it from the shared
        /// counter and SetSelectionColor sends it to the renderer.
        /// </summary>
        internal int[] selectionColorId = new int[3] { 0, 0, 0};
        internal bool isPurged = false;
        internal LineWeightEnum lineWeightValue = 0;
        internal bool isFlagged = false;
        /// <summary>
        /// Read only by WriteDxfBody, which writes its draw order and a flag when the document's
        /// view list contains it.
        /// </summary>
        internal sdViewport viewport = null;
        internal sdLayer layerRef = null;
        private string toolTips = "";
        internal sdDrawArea document = null;
        
        /// <summary>
        /// Radius of the sphere around middlePoint that frustum tests use; UpdateBounds sets it to
        /// the distance from the centre to the max corner, and 10 is only a default until then.
        /// </summary>
        public double BoundingSphereRadius = 10;
        /// <summary>
        /// Centre of the last computed box; middlePoint, maxBoundPoint and minBoundPoint are
        /// recomputed together by the UpdateBounds family, and UpdateWindowBounds fills only the
        /// corners, in window coordinates.
        /// </summary>
        internal Point3D middlePoint = new Point3D(0, 0, 0);
        internal Point3D maxBoundPoint = new Point3D(0, 0, 0);
        internal Point3D minBoundPoint = new Point3D(0, 0, 0);
		#region abstractmembers
        /// <summary>
        /// Each concrete entity must supply these drawing and export routines; the virtual helpers
        /// below call some of them, for example DrawOverlay forwards to RenderOverlay and
        /// Draw(bool) picks DrawColored or DrawWireframe.
        /// </summary>
        internal abstract void RenderGeometry(IRenderer render);
        internal abstract void RenderShaded(IRenderer render);
		/// <summary>
		/// Draw entity without color
		/// </summary>
		internal abstract void DrawWireframe();
        internal abstract void ExportTo(DrawState.DrawLists p);
        internal abstract void RenderOverlay(IRenderer render);
        internal abstract void DrawColored(bool color);
        /// <summary>
        /// Takes the array by ref so an implementation can replace it with a new array of a
        /// different length.
        /// </summary>
        internal abstract void CollectPointArray(ref Point3D[] Allpts);
		#endregion
        #region Property
		/// <summary>
		/// Tooltips
		/// </summary>
        public string ToolTips
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return toolTips;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                toolTips = value;
            }
        }
		/// <summary>
		/// Check wether the object has been disposed
		/// </summary>
		/// <remarks>
		/// Read only
		/// </remarks>
        public bool IsDispose
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isDisposed;
            }
        }
		/// <summary>
		/// Layer of object
		/// </summary>
		/// <remarks>
		/// Read only
		/// </remarks>
		public sdLayer LayerPtr 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return layerRef;
            }
        }
		/// <summary>
		/// Line Weight
		/// </summary>
		/// <value>
		/// Container of LineWeightEnum item
		/// </value>
		[Category("\t\t\t\t\t\t\t\t\t\tGeneral")]
        public LineWeightEnum LineWeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return lineWeightValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The stored weight drives PenWidth: ByLayer takes the layer's weight times
                // LineWeightRatio, ByBlock uses a width of 1, and any other value is its enum
                // number times the same ratio.
                lineWeightValue = value;
                if (value == LineWeightEnum.ByLayer)
                {
                    // Reads LayerPtr without a null check, so the ByLayer case needs a layer to be
                    // assigned first.
                    PenWidth = (float)((int)LayerPtr.LineWeight * LineWeightManipulate.LineWeightRatio);
                }
                else if (value == LineWeightEnum.ByBlock)
                {
                    PenWidth = 1;
                }
                else
                {
                    // With an enum value of 25 and a ratio r the pen width becomes 25 times r;
                    // assigning PenWidth directly afterwards overrides this until LineWeight is
                    // set again.
                    PenWidth = LineWeightManipulate.LineWeightRatio * (int)lineWeightValue;
                }
                
            }
        }

		/// <summary>
		/// Layer of object
		/// </summary>
		/// <value>
		/// Container of LayerName
		/// </value>
		[TypeConverter(typeof(LayerNameConverters.LayerNameConverter))]
		[Category("\t\t\t\t\t\t\t\t\t\tGeneral")]
        public virtual string LayerName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // An entity with no layer reports "0" as its layer name, and that name is also
                // written by Serialize and WriteDxfBody.
                if (LayerPtr != null)
                    return LayerPtr.Name;
                return "0";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Without a document or its layer table the assignment is dropped silently, so
                // CloneInto and AttachToDocument set the document before assigning a layer name.
                if (document == null) return;
                if (document.Layers == null) return;
                if (LayerPtr != null)
                {
                    // The entity already has a layer: it moves only when the requested name
                    // resolves, first leaving the old layer's object list and then joining the new
                    // one, so it never sits on two layers.
                    sdLayer layer = document.Layers.Layers[value] as sdLayer;
                    if(layer != null)
                    {
                        LayerPtr.RemoveObject(this);
                        layerRef = layer;
                        LayerPtr.AddObject(this);
                    }
                    
                }
                else
                {
                    // No current layer: the named layer is used if found, otherwise the layer
                    // named by string-table entry 3172 is looked up, and the entity is added only
                    // if that lookup succeeds.
                    sdLayer lyr = document.Layers.Layers[value] as sdLayer;
                    if(lyr != null)
                    {
                        layerRef = lyr;
                        LayerPtr.AddObject(this);
                    }
                    else
                    {
                    	sdLayer l = document.Layers.Layers[Resources.StringTable.GetString2(3172)] as sdLayer; 
                        layerRef = l;
                        if (LayerPtr != null)
                            LayerPtr.AddObject(this);
                    }

                }
                // Runs after every branch that reaches it, so a ByLayer line type is re-read from
                // whichever layer the entity now has.
                SyncLineTypeFromLayer();
            }
        }
		/// <summary>
		/// Line type scale
		/// </summary>
		/// <value>
		/// Double value
		/// </value>
		[Category("\t\t\t\t\t\t\t\t\t\tGeneral")]
        public double LineTypeScale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return lineTypeScaleValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only the scale value is stored here; NotifyChanged lets subclasses rebuild their
                // dash patterns.
                lineTypeScaleValue = value;
                NotifyChanged();
            }
        }
		/// <summary>
		/// Pen width
		/// </summary>
		/// <value>
		/// Float value
		/// </value>
		[Category("\t\t\t\t\t\t\t\t\t\tGeneral")]
		[Browsable(false)]
        public float PenWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return penWidth;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Plain store; the LineWeight setter writes this too, so whichever of the two is
                // assigned last decides the width used by SetDrawColors and SetMaterialColor.
                penWidth = value; 
            }
        }
		/// <summary>
		/// Color of object
		/// </summary>
		/// <value>
		/// Container of sdColor item
		/// </value>
		[TypeConverter(typeof(Converters.Color.ColorConverter))]
		[Category("\t\t\t\t\t\t\t\t\t\tGeneral")]
        public virtual sdColor LineColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The setter below stores nothing, so colour changes go through the returned
                // sdColor object itself (RGBColor, SetComponentsFromColor, CopyTo).
                return lineColor; 
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {
            }
        }
        /// <summary>
        /// Transparency Value
        /// </summary>
        /// <value>
        /// Integer
        /// </value>
        public int Transparency
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
               
                // Alpha is kept as a float in the fourth colour component and scaled to 0–255 with
                // truncation: 0.5 gives 127.5, returned as 127.
                return (int)(LineColor._colorOgl[3] * 255);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The inverse scaling: 128 becomes 128/255, about 0.502; values outside 0–255 are
                // stored without clamping.
                LineColor._colorOgl[3] = value / 255f;
            }
        }
		/// <summary>
		/// Line type of object
		/// </summary>
		/// <value>
		/// Container of LineType
		/// </value>
		[TypeConverter(typeof(Converters.LineType.LineTypeConverter))]
		[Category("\t\t\t\t\t\t\t\t\t\tGeneral")]
        public virtual string LineType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                	// The mode is checked first, so an entity in ByLayer or ByBlock mode reports
                	// that word even when it also holds an explicit line type.
                	if(lineTypeResolver.GetByType() == ByType.ByLayer)
                    {
                        return "ByLayer";
                    }
                    else if (lineTypeResolver.GetByType() == ByType.ByBlock)
                    {
                        return "ByBlock";
                    }
                    else
                    {
                        if (lineTypeResolver.GetLineType() == null)
                        {
                            return "ByLayer";
                        }
                        return lineTypeResolver.GetLineType().Name;
                    }
                }
                catch (Exception)
                {
                    // Any exception, for example a null resolver after Dispose, is logged to the
                    // console and the getter falls back to "ByLayer".
                    System.Console.WriteLine("Error sdBase.cs LineType_Get()");
                }
                return "ByLayer";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                try
                {
                    // The two mode names only switch the resolver's mode and keep whatever
                    // explicit line type it holds.
                    if (value == "ByLayer")
                    {
                        lineTypeResolver.SetByType(ByType.ByLayer);
                        NotifyChanged();
                    }
                    else if (value == "ByBlock")
                    {
                        lineTypeResolver.SetByType(ByType.ByBlock);
                        NotifyChanged();
                    }
                    else
                    {
                        // A named line type is looked up in the document's table, so without a
                        // document nothing changes.
                        if (document == null) return;
                        if (lineTypeResolver != null && lineTypeResolver.GetLineType() != null)
                        {
                            // Assigning the name the entity already holds returns at once: no
                            // notification, no insert refresh and no mode change.
                            if (lineTypeResolver.GetLineType().Name == value)
                                return;
                            // Only names found in the document's line type table are applied;
                            // after applying, the mode becomes ByOwn and subclasses are notified.
                            int lineTypeIndex = document.LineTypes.IndexOfName(value);
                            if (lineTypeIndex >= 0)
                            {
                                sdLineType lt = document.LineTypes.LineTypeList[lineTypeIndex];
                                lineTypeResolver.SetLineType(lt);
                                lineTypeResolver.SetByType(ByType.ByOwn);
                                NotifyChanged();
                            }
                        }
                        else
                        {
                            // No explicit line type yet: the looked-up entry is handed to the
                            // resolver and NotifyChanged is raised.
                            int lineTypeIndex = document.LineTypes.IndexOfName(value);
                            if (lineTypeIndex >= 0)
                            {
                                sdLineType lt = document.LineTypes.LineTypeList[lineTypeIndex];
                                lineTypeResolver.SetLineType(lt);
                            }
                            else
                            {
                                sdLineType lt = document.LineTypes.LineTypeList[lineTypeIndex];
                                lineTypeResolver.SetLineType(lt);
                            }
                            NotifyChanged();
                        }
                        // Inserts also clear their cached content after a line type change,
                        // through RefreshAndClear.
                        if (this is sdInsert)
                        {
                            sdInsert ins = this as sdInsert;
                            ins.RefreshAndClear();
                        }
                        // Any named assignment that gets this far leaves the resolver in ByOwn
                        // mode.
                        lineTypeResolver.SetByType(ByType.ByOwn);
                    }
                }
                catch (Exception)
                {
                    System.Console.WriteLine("Error sdBase.cs LineType_Set()");
                }
            }
        }

		[TypeConverter(typeof(Converters.PropertyValue.PropertyValueConverter))]
        public sdLineType LineTypePtr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the resolver's explicit line type, which can be null; after Dispose the
                // resolver is null and this getter throws.
                return lineTypeResolver.GetLineType(); 
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only the incoming object's ByLineType flag is used: ByLayer switches the
                // resolver to ByLayer mode, any other flag leaves it unchanged, and the object
                // itself isn't stored. The value must be non-null.
                if (value.ByLineType == ByType.ByLayer)
                    lineTypeResolver.SetByType(ByType.ByLayer);
                NotifyChanged();
            }
        }
		/// <summary>
		/// Entity's OCS Axis X
		/// </summary>
		/// <remarks>
		/// Read Only
		/// </remarks>
		[Browsable(false)]
        public Point3D AxisX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The X axis is the X tip minus the origin, normalised to unit length.
                Point3D temp = ocsPoints[0] - ocsPoints[3];
                temp.Normalize();
                return temp;
            }
        }
		/// <summary>
		/// Entity's OCS Axis Y
		/// </summary>
		/// <remarks>
		/// Read Only
		/// </remarks>
        [Browsable(false)]
        public Point3D AxisY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Unlike AxisX the result isn't normalised, so its length is the distance from the
                // origin to the Y tip.
                return ocsPoints[1] - ocsPoints[3];
            }
        }
		/// <summary>
		/// Entity's OCS Axis Z
		/// </summary>
		/// <remarks>
		/// Read Only
		/// </remarks>
        [Browsable(false)]
        public Point3D AxisZ
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Also not normalised; GetOCSMatrix(true) is the way to get all three axes at unit
                // length.
                return ocsPoints[2] - ocsPoints[3];
            }
        }
		/// <summary>
		/// Entity's tag label or path
		/// </summary>
        public String Label
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return label;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                label = value; 
            }
        }
		/// <summary>
		/// Container of Point3D
		/// </summary>
        public virtual Point3DList VertexList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return vertexList;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                vertexList = value; 
            }
        }
        /// <summary>
        /// Display vertices of current entity (true) or not (false)
        /// </summary>
		[Browsable(false)]
        public virtual bool VertexOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return vertexVisible;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                vertexVisible = value;
            }
        }
        
		/// <summary>
		/// Hidden state of entity
		/// </summary>
		/// <remarks>
		/// Readonly
		/// </remarks>
        [Browsable(false)]
        internal bool IsHidden
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isHiddenFlag;
            }
        }
		/// <summary>
		/// Document of entity 
		/// </summary>
		[Browsable(false)]
		public sdDrawArea Document 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return document;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                document = value;
            }
        }
		/// <summary>
		/// Returns the Type of Object
		/// </summary>
        public string ObjectType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Full runtime type name including the namespace, so subclasses report their own
                // type.
                return GetType().ToString();
            }
        }
		/// <summary>
		/// Frozen property
		/// </summary>
        public virtual bool Frozen
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return frozen;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Propagates up the parent chain so that owners refresh after a child's frozen
                // state changes.
                frozen = value;
                NotifyFrozenChanged();
            }
        }

        #region Extension
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetVisibilityFlag()
        { return visibilityFlag; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetVisibilityFlag(bool value)
        { visibilityFlag = value; }
        #endregion
        #region Extension
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool GetPurged()
        {
            return isPurged;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetPurged(bool value)
        {
            // Needs a document and an explicit line type, as both are dereferenced. The purged
            // flag is mirrored onto the matching line type's IsEnabled and onto the layer's Purged
            // flag.
            isPurged = value;
            int lineTypeIndex = document.LineTypes.IndexOfName(lineTypeResolver.GetLineType().Name);
            if (lineTypeIndex >= 0)
            {
                sdLineType lt = document.LineTypes.LineTypeList[lineTypeIndex];
                lt.IsEnabled = value;
            }
            // The layer flag is shared by every entity on that layer, so purging one entity marks
            // the whole layer.
            if (LayerPtr != null)
                LayerPtr.Purged = value;
        }
        #endregion
        #region Extension
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool GetHidden()
        { return isHiddenFlag; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetHidden(bool value)
        { isHiddenFlag = value; }
        #endregion

		/// <summary>
		/// Middle point of entity
		/// </summary>
		/// <remarks>
		/// Readonly
		/// </remarks>
        public Point3D MiddlePt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only valid after one of the UpdateBounds overloads has run; until then it is the
                // origin set by the constructor.
                return middlePoint;
            }
        }
        #region Extension
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetMaxBoundPoint()
        { return maxBoundPoint; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetMinBoundPoint()
        { return minBoundPoint; }
        #endregion
        #endregion


		#region Constructor
		/// <summary>
		/// Standard Constructor
		/// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdBase() 
        {
            // Several fields are reset here even though their declarations already set them; the
            // later assignments win, for example frozen ends up false.
            lineTypeScaleValue = 1;
            ocsPoints = new Point3D[4];
            label = "";
            frozen = true;
            selectionColorId = new int[3];

            toolTips = "";
            BoundingSphereRadius = 10;
            middlePoint = new Point3D(0, 0, 0);
            maxBoundPoint = new Point3D(0, 0, 0);
            minBoundPoint = new Point3D(0, 0, 0);
            frozen = false;
            // New entities start opaque white; the sdColor keeps a link back to this entity, which
            // Dispose clears with ClearOwner.
            lineColor = new sdColor(this);
            lineColor.RGBColor = System.Drawing.Color.FromArgb(255, 255, 255, 255);
            lineTypeResolver = new Helpers2.LineTypeResolver(this);
            // Identity coordinate system: axis tips at the unit points and the origin at zero, the
            // same layout ResetAxes restores.
            ocsPoints[0] = new Point3D(1, 0, 0);
			ocsPoints[1] = new Point3D(0, 1, 0);
			ocsPoints[2] = new Point3D(0, 0, 1);
			ocsPoints[3] = new Point3D(0, 0, 0);
            Locked = false;
			InstanceCount++;
		}
		#endregion

		#region Virtual Methods

		/// <summary>
		/// Extend minimum and maximum point by the entity's vertices
		/// </summary>
		/// <param name="mak"></param>
		/// <param name="mini"></param>

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ExpandBounds(ref Point3D mak, ref Point3D mini)
        {
            // Frozen entities don't contribute to the bounds, so hidden geometry never widens the
            // caller's box.
            if (Frozen)
                return ;
		    // Grows the caller's max and min in place. The min of an axis is only checked when the
		    // point did not raise the max of that axis, so the caller's box should already be
		    // valid before the call.
		    for(int i = 0 ; i < VertexList.Count ; i++)
		    {
			    if (mak.x<VertexList[i].x)
				    mak.x = VertexList[i].x;
			    else if (mini.x>VertexList[i].x)
				    mini.x = VertexList[i].x;
			    if (mak.y<VertexList[i].y)
				    mak.y = VertexList[i].y;
			    else if (mini.y>VertexList[i].y)
			 		mini.y = VertexList[i].y;
			    if (mak.z<VertexList[i].z)
				    mak.z = VertexList[i].z;
			    else if (mini.z>VertexList[i].z)
				    mini.z = VertexList[i].z;
		    };
		}
		
        #region ChangeEvent
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ExpandBoundsWindow(IRenderer rend, ref Point3D mak, ref Point3D mini)
        {
            // Only the window-space depth of the entity's centre is folded into the range; x and y
            // are left to other routines.
            Point3D tpt = rend.GetWindowPointEx(middlePoint);
            if (mak.z < tpt.z)
                mak.z = tpt.z;
            if (mini.z > tpt.z)
                mini.z = tpt.z;
        }
        /// <summary>
        /// Base entities add nothing; subclasses that expose extra vertices override this.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CollectVertexPoints(Point3D[] vLine, List<Point3D> pts)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight, OffsetTools.BoundsProbe mostTop, OffsetTools.BoundsProbe mostBottom, sdFrustum frus)
        {
            // The frustum turns each vertex into two scalar values. The first value is tested
            // against the left and right probes and the second against the top and bottom probes,
            // so each probe keeps the vertex with the extreme value seen so far.
            double left = 0;
            double right = 0;
            for (int j = 0; j < VertexList.Count; j++)
            {
                // Passes the vertex from the backing array by ref without copying it, so no
                // temporary point is made per vertex.
                frus.GetFrustumZoomValue(ref VertexList._array[j], ref left, ref right);

                // The caller seeds the probe distances; a probe whose distance already beats every
                // vertex is left unchanged.
                if (left < mostLeft.Distance)
                {
                    mostLeft.Position = VertexList._array[j];
                    mostLeft.Distance = left;
                }
                if (left > mostRight.Distance)
                {
                    mostRight.Position = VertexList._array[j];
                    mostRight.Distance = left;
                }
                if (right < mostTop.Distance)
                {
                    mostTop.Position = VertexList._array[j];
                    mostTop.Distance = right;
                }
                if (right > mostBottom.Distance)
                {
                    mostBottom.Position = VertexList._array[j];
                    mostBottom.Distance = right;
                }
            }
        }


        /// <summary>
        /// Empty hooks in the base, called around geometry work by code that treats all entities
        /// alike.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void PrepareGeometry()
        {}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void FinishGeometry()
        {}


        #endregion

        #region ChangeEvent
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopyPropertiesTo(sdBase target)
		{
			// PenWidth is copied first but the LineWeight assignment below recomputes the target's
			// pen width, so the final width follows the weight.
			target.PenWidth = PenWidth;
			target.LineColor.RGBColor = LineColor.RGBColor;
            // The layer goes before LineType and LineWeight because a ByLayer line type and a
            // ByLayer weight both read the target's layer; the target also needs a document, or
            // the layer assignment is skipped.
            target.LayerName = LayerName;
			target.LineType = LineType;
            target.LineTypeScale = LineTypeScale;
            // A ByLayer weight on a target that still has no layer throws a NullReferenceException
            // here.
            target.LineWeight = LineWeight;
            target.Locked = Locked;
		}
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ExplodeInto(sdDrawArea sdraw,sdMatrix mat, sdInsert parent, List<sdBase> temList, bool Add)
        {
        }
        #region ChangeEvent
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void RefreshScene()
        {
            if (document != null)
            {
                // Marks the render cache for a rebuild and then rebuilds its lists right away,
                // before flagging the scene as changed for the next redraw.
                document.RenderCache.NeedsRebuild = true;
                document.RenderCache.UpdateLists();
                document.SceneDirty = true;
            }
        }
        #endregion
		

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ResetAxes()
        {
            // Writes through the existing point objects rather than allocating new ones;
            // ResetOcsAxes performs the same reset.
            ocsPoints[0].x = 1;
            ocsPoints[0].y = 0;
            ocsPoints[0].z = 0;

            ocsPoints[1].x = 0;
            ocsPoints[1].y = 1;
            ocsPoints[1].z = 0;

            ocsPoints[2].x = 0;
            ocsPoints[2].y = 0;
            ocsPoints[2].z = 1;

            ocsPoints[3].x = 0;
            ocsPoints[3].y = 0;
            ocsPoints[3].z = 0;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetOCSAxis(sdMatrix mat)
        {
            // Resetting first makes the result absolute: the axes become the matrix applied to the
            // identity system, not to the previous axes.
            ResetAxes();
            mat.TransFormPts(ocsPoints,4);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void TranslateAxes(Point3D displace)
        {
            // Moves all four points by the same offset, so the axis directions are kept and only
            // the origin shifts.
            for (int i = 0; i < 4; ++i)
            {
                ocsPoints[i].x += displace.x;
                ocsPoints[i].y += displace.y;
                ocsPoints[i].z += displace.z;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SyncLineTypeFromLayer()
        {
            // Only in ByLayer mode does this read the layer's line type, and then LayerPtr must be
            // non-null.
            if (lineTypeResolver.GetByType() == ByType.ByLayer)
            {
                LineTypePtr = LayerPtr.LineType;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AddToHold(SceneObjects.ObjectGroups list, sdMatrix mat, sdBase pa, sdBase topPa)
		{
            // Wraps this entity with its owner, top-level owner and the transform, so grouped
            // drawing can place it without changing its vertices.
            sdHoldObj hobj = new sdHoldObj(pa,topPa);
			hobj.pObj = this;
            hobj.transform = mat;
            list.Objects.Add(hobj);
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual Int32 GetPreviousVertexIndex(Int32 i)
        {
            // Wraps around at the start: with 5 vertices the vertex before index 0 is 4.
            int previousIndex = i - 1;
            if (previousIndex < 0)
            {
                previousIndex = VertexList.Count - 1;
            }
            return previousIndex;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual Int32 GetNextVertexIndex(Int32 i)
        { 
            // Wraps around at the end: with 5 vertices the vertex after index 4 is 0; an empty
            // list yields 0.
            int nextIndex = i + 1;
            if (nextIndex >= VertexList.Count)
            {
                nextIndex = 0;
            }
            return nextIndex;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OffsetVertex(int vertexNum, Point3D vec)
        {
            // Adds the offset to the stored vertex without regenerating; callers run Regen or set
            // needsRegen afterwards.
            VertexList[vertexNum] += vec;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ResetDragAnchor()
        {
            if (motionState != null)
            {
                // 10000 in the x coordinate is the "no previous screen point" marker; the Update
                // motion methods compare against it before erasing an old preview.
                motionState.ScreenPoint.x = 10000;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void OnVertexPress(int vertexNum, Point2D pt0)
		{
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void OnVertexRelease(int vertexNum, Point2D pt0)
		{
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CollectEntities(List<sdBase> col)
        {
        }
        /// <summary>
        /// Object-snap collectors; the base adds no points and subclasses fill the list with their
        /// own kinds of snap point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendQuadrantPoints(Point3DList pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendNodePoints(Point3DList pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendInsertionPoints(Point3DList pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendTangentPoints(Point3DList pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendPerpendicularPoints(Point3DList pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendNearestPoints(Point3DList pList, Point2D pt)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendMidPoints(Point3DList pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendCenterPoints(Point3DList pList)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HasDefaultAppearance()
        {
            bool val = false;
            // True only when the colour is ByBlock and the layer name equals string-table entry
            // 3172; SetDrawColors and SetMaterialColor then leave the renderer colour as it is.
            if (LineColor.ByColor == ByType.ByBlock && LayerName == Resources.StringTable.GetString2(3172))
            {
                val = true;
            }
            return val;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void RegisterOnLayer()
        {
            // The base only removes the entity from its layer's object list; it does not clear
            // layerRef and it adds nothing.
            if (LayerPtr != null)
            {
                LayerPtr.RemoveObject(this);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetGeometry()
        {
            // Fresh empty vertex list, colour id and coordinate-system array; the four
            // coordinate-system slots are not filled here.
            isDisposed = false;
            selectionColorId = new int[3];

            vertexList = new Point3DList();
            this.ocsPoints = new Point3D[4];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual sdPolyhatch ReadHatch(DxfImport.DxfEntityReader reader)
        {
            // Base entities read no hatch from DXF input and return null.
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ApplyBlockColor()
        {
            // ByBlock takes the parent's RGB colour, but only when a parent exists; ByLayer takes
            // the layer's colour and needs a layer. Any other mode leaves the colour unchanged.
            if (LineColor.ByColor == ByType.ByBlock && parentObject!= null)
            {
                LineColor.SetComponentsFromColor(parentObject.LineColor.RGBColor);
            }
            else if(LineColor.ByColor == ByType.ByLayer)
            {
                LineColor.SetComponentsFromColor(LayerPtr.LineColor.RGBColor);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetColorFromBlock(System.Drawing.Color c)
        {
            // Same choice as ApplyBlockColor but assigns RGBColor instead of
            // SetComponentsFromColor; the colour argument is not read.
            if (LineColor.ByColor == ByType.ByBlock && parentObject != null)
            {
                LineColor.RGBColor = parentObject.LineColor.RGBColor;
            }
            else if (LineColor.ByColor == ByType.ByLayer)
            {
                LineColor.RGBColor = LayerPtr.LineColor.RGBColor;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetLineTypeAndRefresh(sdLineType lt)
        {
            // Goes through LineTypePtr, so only a ByLayer line type changes the mode; both
            // notifications fire either way.
            LineTypePtr = lt;
            NotifyChanged();
            NotifyFrozenChanged();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnSelected()
        {}


        /// <summary>
        /// Divides each id part by 255 to get the renderer's 0–1 range, so id {3,0,0} is drawn as
        /// about (0.0118, 0, 0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetSelectionColor(IRenderer rend)
        { rend.Set2DColor(new float[3] {selectionColorId[0]/255f, selectionColorId[1]/255f, selectionColorId[2]/255f}); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AssignSelectionColor()
        {
            // Takes the current shared id, then advances the counter like an odometer, so
            // consecutive calls hand out different ids until the third part runs past its range.
            selectionColorId[0] = sdSelectBase.gcolorID[0];
            selectionColorId[1] = sdSelectBase.gcolorID[1];
            selectionColorId[2] = sdSelectBase.gcolorID[2];
            // Each part counts from 0 to ColorArraySize inclusive; only when the first part goes
            // above that does it wrap to 0 and carry into the next part.
            sdSelectBase.gcolorID[0]++;
            // With ColorArraySize written N: {N,4,0} becomes {N+1,4,0}, which is above N, so it
            // resets to {0,5,0}. The third part has no wrap.
            if (sdSelectBase.gcolorID[0] > sdSelectBase.ColorArraySize)
                {
                    sdSelectBase.gcolorID[0] = 0;
                    sdSelectBase.gcolorID[1]++;
                    if (sdSelectBase.gcolorID[1] > sdSelectBase.ColorArraySize)
                    {
                        sdSelectBase.gcolorID[1] = 0;
                        sdSelectBase.gcolorID[2]++;
                    }
                }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawForSelection(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        { 
            // Each call uses the next id from the shared counter and appends this entity to the
            // list, so ids and list positions advance together and a colour read back from the
            // pick buffer can be matched to an entity.
            AssignSelectionColor();
            rend.Set2DColor(new float[3] {selectionColorId[0]/255f, selectionColorId[1]/255f, selectionColorId[2]/255f});
            DrawBody(rend);
            // The list must be appended in the same order as the ids were assigned, which is why
            // the add comes after drawing.
            ColorSelectionList.Add(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawForSelectionIfVisible(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        {
            // Same as DrawForSelection but frozen entities take no id and are not listed.
            if (Frozen)
                return;
            AssignSelectionColor();
            rend.Set2DColor(new float[3] { selectionColorId[0] / 255f, selectionColorId[1] / 255f, selectionColorId[2] / 255f });
            DrawBody(rend);
            ColorSelectionList.Add(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawForSelectionPoint(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        {
            AssignSelectionColor();
            rend.Set2DColor(new float[3] { selectionColorId[0] / 255f, selectionColorId[1] / 255f, selectionColorId[2] / 255f });

            // When the shared display status is point, only the centre is drawn in the id colour;
            // otherwise the full body is drawn.
            if (InteractionAttributes.DispStatus == DisplayStatus.point)
            {
                rend.DrawSinglePoint(middlePoint);
            }
            else
            {
                DrawBody(rend);
            }
            ColorSelectionList.Add(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendVertices(Point3DList pList)
        {
            for (int i = 0; i < VertexList.Count; i++)
            {
                pList.Add(VertexList[i]);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            // Marks the entity disposed first, then drops or clears every reference; after this,
            // most members that read the vertex list, colour or resolver will throw.
            isDisposed = true;
            if (editEntities != null)
            {
                editEntities.Clear();
                editEntities = null;
            }
            if (editVertexIndices != null)
            {
                editVertexIndices.Clear();
                editVertexIndices = null;
            }

            selectionColorId = null;
            parentObject = null;
            if (vertexList != null)
                vertexList.Clear();
            vertexList = null;
            lineStartPoints = null;
            lineEndPoints = null;
            ocsPoints = null;
            label = "";
            document = null;
            if (lineTypeResolver != null)
                lineTypeResolver.Reset();
            lineTypeResolver = null;
            // Leaving the layer's object list before layerRef is cleared keeps the layer from
            // holding a disposed entity.
            if (LayerPtr != null)
            {
                LayerPtr.RemoveObject(this);
            }
            layerRef = null;
            if (lineColor != null)
                lineColor.ClearOwner();
            lineColor = null;
            selectionColorId = null;


            // Finalization is suppressed because all cleanup has already happened here.
            GC.SuppressFinalize(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ApplyTextStyle(sdTextStyle ft)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetColor2(System.Drawing.Color c)
        {
            LineColor.RGBColor = c;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsCompatibleWith(sdBase pObj)
        {
            // The base accepts any entity as compatible.
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ClearCachedLines()
        {
            // Drops both cached segment arrays; the next draw has to rebuild them.
            if (lineStartPoints != null)
            {
                lineStartPoints = null;
            }
            if (lineEndPoints != null)
            {
                lineEndPoints = null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void WriteWireVertex(float[] wireLine, float[] colorLine,ref int count, ref int NumVert)
        {
            // Writes only the first vertex as one xyz triple, so the vertex list must not be
            // empty.
            wireLine[count] = (float)VertexList[0].x;
            wireLine[count + 1] = (float)VertexList[0].y;
            wireLine[count + 2] = (float)VertexList[0].z;
            // The colour's RGB is copied to the same offset as the position, so both buffers stay
            // aligned; count moves on by 3 floats and NumVert by one vertex.
            Array.Copy(LineColor._colorOgl, 0, colorLine, count,3);
            count = count + 3;
            NumVert = NumVert + 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnUpdateEnd()
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnMoveEnd()
        {}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void NotifyChanged()
        {}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AppendSnapPointsFor(sdSelectBase pObj, Point3DList pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ComputePattern(ref Point3D[] _patPoints, ref Point3D[] _patPts, double[] lt, double lts)
        {
            // Works on a copy of the vertices, so splitting the lines by the dash pattern and
            // scale never changes the entity's own vertices.
            Point3DList pList = new Point3DList();
            CopyVerticesTo(pList);
            sdMath.SplitPatternLines(ref _patPoints, ref _patPts, pList, lt, lts);
            pList = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ClearLineCache()
        {
            lineStartPoints = null;
            lineEndPoints = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawLineCache(IRenderer render)
        {
            // Requires both cached arrays to be filled; each start point pairs with the end point
            // at the same index.
            render.DrawLines(lineStartPoints,lineEndPoints);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
           
            // The current vertex is read first because the non-snapping branch moves it by a delta
            // rather than placing it.
            Point3D vp = VertexList[vertexNum];
            Point3D o;
            if (document.ActiveView.SnapGrid)
            {
                // Grid snapping on: the vertex is placed at the mapped position of the new screen
                // point, and the old position is ignored.
                o = document.GetMapPoint(new Point2D(pt1.x, pt1.y));
                SetWorldVertex(vertexNum, o);
            }
            else
            {
                // Grid snapping off: the vertex moves by the world difference of the two screen
                // points; if pt0 maps to (1,1,0) and pt1 to (3,2,0), a vertex at (5,5,0) ends at
                // (7,6,0).
                Point3D v1 = document.GetMapPoint(new Point2D(pt0.x, pt0.y));
                Point3D v2 = document.GetMapPoint(new Point2D(pt1.x, pt1.y));
                Point3D vd = v2 - v1;
                vp += vd;
                SetWorldVertex(vertexNum, vp);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void GetBoundsInMatrix(Point3D max, Point3D min,
                                              double scaleFactorEx, Point3D point, sdMatrix MatrixFormEx)
        {

            // Collects the entity's points into a scratch list, so the transform below never
            // touches the real vertices.
            Point3DList tVertexList = new Point3DList();

            GetAllPoint(tVertexList);
            // Only the inverse of MatrixFormEx is applied to the points; MatrixForm is built here,
            // but the points never go through it.
            sdMatrix matScaleBack = MatrixFormEx.Inverse();
            sdMatrix MatrixForm = new sdMatrix();
            MatrixForm.SetIdentity();
            MatrixForm.Translate(point.x, point.y, point.z);
            MatrixForm.matrix4x4PreMultiply(MatrixForm.mat, matScaleBack.mat);
            MatrixForm.SetIdentity();
            MatrixForm.Scale(scaleFactorEx, scaleFactorEx, scaleFactorEx, point);
            MatrixForm.matrix4x4PreMultiply(MatrixForm.mat, matScaleBack.mat);

            // Points are moved into MatrixFormEx's local space before the max/min pass.
            matScaleBack.TransFormPts(tVertexList, tVertexList.Count);

            for (int i = 0; i < tVertexList.Count; i++)
            {
                if (max.x < tVertexList[i].x)
                    max.x = tVertexList[i].x;
                else if (min.x > tVertexList[i].x)
                    min.x = tVertexList[i].x;
                if (max.y < tVertexList[i].y)
                    max.y = tVertexList[i].y;
                else if (min.y > tVertexList[i].y)
                    min.y = tVertexList[i].y;
                if (max.z < tVertexList[i].z)
                    max.z = tVertexList[i].z;
                else if (min.z > tVertexList[i].z)
                    min.z = tVertexList[i].z;
            }
            tVertexList.Clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AddVertex2(Point3D pt)
        {
            VertexList.Add(pt);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsInFrustum(sdFrustumClass frus)
        {
            // True as soon as any one vertex lies inside the frustum; an empty list gives false.
            for(int x = 0; x < VertexList.Count; x++)
            {
                if (frus.PointInFrustum(VertexList[x].x, VertexList[x].y, VertexList[x].z))
                    return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateWindowBounds(IRenderer render)
        {
            // Works in window coordinates and updates only the two corners; middlePoint and the
            // sphere radius keep their world-space values.
            if (VertexList.Count == 0) return;
            Point3D p = render.GetWindowPointEx(VertexList[0]);
            maxBoundPoint.x = p.x;
            maxBoundPoint.y = p.y;
            maxBoundPoint.z = p.z;
            minBoundPoint.x = p.x;
            minBoundPoint.y = p.y;
            minBoundPoint.z = p.z;
            // Starts at index 0, so the first vertex is projected a second time; the result
            // doesn't change, it just costs one extra projection.
            for (int i = 0; i < VertexList.Count; i++)
            {
                p = render.GetWindowPointEx(VertexList[i]);
                if (maxBoundPoint.x < p.x)
                    maxBoundPoint.x = p.x;
                else if (minBoundPoint.x > p.x)
                    minBoundPoint.x = p.x;
                if (maxBoundPoint.y < p.y)
                    maxBoundPoint.y = p.y;
                else if (minBoundPoint.y > p.y)
                    minBoundPoint.y = p.y;
                if (maxBoundPoint.z < p.z)
                    maxBoundPoint.z = p.z;
                else if (minBoundPoint.z > p.z)
                    minBoundPoint.z = p.z;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateBounds()
        {

          
            // With an empty list the previous bounds are kept, including the default radius of 10.
            if (VertexList.Count == 0) return;
            var points = VertexList._array;
            maxBoundPoint.x = points[0].x;
            maxBoundPoint.y = points[0].y;
            maxBoundPoint.z = points[0].z;
            minBoundPoint.x = points[0].x;
            minBoundPoint.y = points[0].y;
            minBoundPoint.z = points[0].z;

            // Both corners are seeded from vertex 0 first, so each axis value is either above the
            // max, below the min, or between them, which is why an else-if is enough.
            for (int i = 1; i < VertexList.Count; ++i)
            {
                if (maxBoundPoint.x < points[i].x)
                    maxBoundPoint.x = points[i].x;
                else if (minBoundPoint.x > points[i].x)
                    minBoundPoint.x = points[i].x;
                if (maxBoundPoint.y < points[i].y)
                    maxBoundPoint.y = points[i].y;
                else if (minBoundPoint.y > points[i].y)
                    minBoundPoint.y = points[i].y;
                if (maxBoundPoint.z < points[i].z)
                    maxBoundPoint.z = points[i].z;
                else if (minBoundPoint.z > points[i].z)
                    minBoundPoint.z = points[i].z;
            }
            // For vertices (0,0,0) and (4,2,0): max (4,2,0), min (0,0,0), centre (2,1,0), radius
            // √5 ≈ 2.236, the sphere that encloses the whole box.
            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateBounds(Point3DList pList)
        {
            
            // Same computation over a caller-supplied list, for entities whose drawn points differ
            // from their vertex list.
            if (pList.Count == 0) return;
            var points = pList._array;
            maxBoundPoint.x = points[0].x;
            maxBoundPoint.y = points[0].y;
            maxBoundPoint.z = points[0].z;
            minBoundPoint.x = points[0].x;
            minBoundPoint.y = points[0].y;
            minBoundPoint.z = points[0].z;

            for (int i = 1; i < pList.Count; ++i)
            {
                if (maxBoundPoint.x < points[i].x)
                    maxBoundPoint.x = points[i].x;
                else if (minBoundPoint.x > points[i].x)
                    minBoundPoint.x = points[i].x;
                if (maxBoundPoint.y < points[i].y)
                    maxBoundPoint.y = points[i].y;
                else if (minBoundPoint.y > points[i].y)
                    minBoundPoint.y = points[i].y;
                if (maxBoundPoint.z < points[i].z)
                    maxBoundPoint.z = points[i].z;
                else if (minBoundPoint.z > points[i].z)
                    minBoundPoint.z = points[i].z;
            }
            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnCullPass()
        { }
		/// <summary>
		/// returns true when object is visible
		/// returns false when object is invisible
		/// </summary>
		/// <param name="render"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsVisibleIn(IRenderer render)
        {
            // When the document draws only Gouraud objects, every other type is reported invisible
            // before any work is done.
            if (document.DocInter.DrawOnlyIGouround && !(this is Drawing2.GouraudObject))
                return false;
            // The flag is cleared before Regen so the regeneration pass is not started twice;
            // dimension entities clear the flag without regenerating here.
            if (needsRegen)
            {
                needsRegen = false;
                if (!(this is sdDimBase))
                    Regen();
            }
            // The cull uses the cached sphere, so it is only correct after bounds are current,
            // which is why the regeneration step comes first.
            if (!render.Frustum.SphereInFrustum((float)middlePoint.x, (float)middlePoint.y, (float)middlePoint.z, (float)BoundingSphereRadius))
            {
                InteractionAttributes.DispStatus = DisplayStatus.fail;
                return false;
            }
                
            // The per-entity hook runs only for entities that passed the cull, and the shared
            // display status is set to pass only after it returns.
            OnCullPass();
            InteractionAttributes.DispStatus = DisplayStatus.pass;
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsSphereInFrustum(sdFrustumClass frus)
        {
            // Unlike IsVisibleIn, this regenerates every entity type, including dimensions, and it
            // leaves the shared display status alone.
            if (needsRegen)
            {
                needsRegen = false;
                Regen();
            }
            if (!frus.SphereInFrustum(middlePoint.x, middlePoint.y, middlePoint.z, BoundingSphereRadius))
                return false;
            
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsAllPointsInFrustum(sdFrustumClass frus)
        {
            // Every vertex must lie inside; an empty vertex list returns true.
            for (int i = 0; i < VertexList.Count; ++i)
            {
                if (!frus.PointInFrustum(VertexList[i].x, VertexList[i].y, VertexList[i].z))
                    return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual FrustumCulling.FrustumCullShape CreateCullInfo()
        {
            return new FrustumCulling.FrustumCullShape();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool CullFrustum(sdFrustumClass frus)
        {
            // The base builds an empty cull shape; subclasses return a shape that describes their
            // own geometry.
            FrustumCulling.FrustumCullShape box = CreateCullInfo();
            return box.TestFrustum(frus);
        }
        /// <summary>
        /// Return true when any portion of given vertice are in the view frustum
        /// </summary>
        /// <param name="frustum"></param>
        /// <param name="vertice"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsPolylineInFrustum(sdFrustumClass frustum, Point3DList vertice)
        {
            // Tests consecutive segments, so the vertices form an open chain and no closing
            // segment is tried; a list with fewer than two points gives false.
            for (int i = 0; i < vertice.Count - 1; ++i)
            {
                if (frustum.LineInFrustum(vertice[i], vertice[i + 1]))
                    return true;
            }

            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawWithAssign(IRenderer render, int AssignAll)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ExportToFile(IRenderer render, String fileName)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateBoundsTransformed(sdMatrix mat)
		{
            // Computes the same box, centre and radius as UpdateBounds from the untransformed
            // vertex list; the matrix argument is not read.
            if (VertexList.Count == 0) return;
            maxBoundPoint.x = VertexList[0].x;
            maxBoundPoint.y = VertexList[0].y;
            maxBoundPoint.z = VertexList[0].z;
            minBoundPoint.x = VertexList[0].x;
            minBoundPoint.y = VertexList[0].y;
            minBoundPoint.z = VertexList[0].z;
            for (int i = 1; i < VertexList.Count; ++i)
            {
                if (maxBoundPoint.x < VertexList[i].x)
                    maxBoundPoint.x = VertexList[i].x;
                else if (minBoundPoint.x > VertexList[i].x)
                    minBoundPoint.x = VertexList[i].x;
                if (maxBoundPoint.y < VertexList[i].y)
                    maxBoundPoint.y = VertexList[i].y;
                else if (minBoundPoint.y > VertexList[i].y)
                    minBoundPoint.y = VertexList[i].y;
                if (maxBoundPoint.z < VertexList[i].z)
                    maxBoundPoint.z = VertexList[i].z;
                else if (minBoundPoint.z > VertexList[i].z)
                    minBoundPoint.z = VertexList[i].z;
            }
            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void GetWindowBounds(ref Point3D max, ref Point3D min, IRenderer render, sdMatrix mat)
		{
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void NotifyFrozenChanged()
        {
            // Walks up the ownership chain recursively, so each ancestor up to the top one runs
            // its own override.
            if (parentObject != null)
            {
                parentObject.NotifyFrozenChanged();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnBeforeDraw()
        {
           
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void GetTriangles(float[] vert, float[] color, float[] normal, ref int count, ref int NumVert, sdMatrix mat)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void GetTriangles(float[] vert, float[] color, float[] normal, ref int count, ref int NumVert)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual int GetVertexCount()
        {
            return VertexList.Count;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CopyVerticesTo(Point3DList pList)
        {
            pList.AddRange(VertexList);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnGeometryChanged()
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ApplyLineWidth()
        {
            // Any non-zero pen width resets the renderer to a width of 1; a width of zero leaves
            // the current width unchanged.
            if (PenWidth!=0)Document.Renderer.SetLineWidth(1f);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CopyVerticesTo(ref Point3D[] pList)
        {
            // Always allocates an exact-length array and copies only the first Count slots of the
            // backing array.
            pList = new Point3D[VertexList.Count];
            Array.Copy(VertexList._array, 0, pList, 0, VertexList.Count);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void BuildWireLines(float[] wireLine, float[] colorLine,
            ref int count, ref int NumVert, sdMatrix mat)
        {
            try
            {
                // Frozen entities add no lines, so count and NumVert are left unchanged.
                if (Frozen)
                    return;
                Point3DList tVList = new Point3DList();
                CopyVerticesTo(tVList);

                // The copy is transformed, so the stored vertices stay in local space.
                mat.TransFormPts(tVList, tVList.Count);

                // Each pair of neighbouring vertices becomes one segment of two endpoints: 3
                // vertices give 2 segments, which add 12 floats to count and 4 to NumVert.
                for (int i = 0; i < tVList.Count - 1; ++i)
                {
                    int c = count;
                    wireLine[c + 0] = (float)(tVList[i].x);
                    wireLine[c + 1] = (float)(tVList[i].y);
                    wireLine[c + 2] = (float)(tVList[i].z);
                    wireLine[c + 3] = (float)(tVList[i + 1].x);
                    wireLine[c + 4] = (float)(tVList[i + 1].y);
                    wireLine[c + 5] = (float)(tVList[i + 1].z);
                    NumVert += 2;

                    colorLine[c + 0] = LineColor._colorOgl[0];
                    colorLine[c + 1] = LineColor._colorOgl[1];
                    colorLine[c + 2] = LineColor._colorOgl[2];
                    colorLine[c + 3] = LineColor._colorOgl[0];
                    colorLine[c + 4] = LineColor._colorOgl[1];
                    colorLine[c + 5] = LineColor._colorOgl[2];
                    // Positions and colours share the same offset, so both buffers must have room
                    // for count plus six floats per segment; any exception, including an
                    // out-of-range write, is swallowed, and what was written up to that point is
                    // kept.
                    count += 6;
                }
                tVList.Clear();
                tVList = null;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void BuildWireLines(float[] wireLine, float[] colorLine,
            ref int count, ref int NumVert)
        {
            // Copies into a fresh array through the ref overload; this version does not check
            // Frozen.
            Point3D[] tVList = null;
            CopyVerticesTo(ref tVList);

            if (tVList == null)
                return;

            for (int i = 0; i < tVList.Length - 1; i++)
            {
                int c = count;
                wireLine[c + 0] = (float)(tVList[i].x);
                wireLine[c + 1] = (float)(tVList[i].y);
                wireLine[c + 2] = (float)(tVList[i].z);
                wireLine[c + 3] = (float)(tVList[i + 1].x);
                wireLine[c + 4] = (float)(tVList[i + 1].y);
                wireLine[c + 5] = (float)(tVList[i + 1].z);

                Array.Copy(LineColor._colorOgl, 0, colorLine, c, 3);
                Array.Copy(LineColor._colorOgl, 0, colorLine, c + 3, 3);
                count += 6;
            }

            // NumVert is updated once after the loop, two endpoints per segment: 4 vertices add 6.
            NumVert += (2 * (tVList.Length - 1));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void BuildWireLinesFromList(float[] wireLine, float[] colorLine,
            ref int count, ref int NumVert)
        {
            // Same output layout as the other overloads, with no matrix and no frozen check;
            // NumVert rises inside the loop.
            Point3DList tVList = new Point3DList();
            CopyVerticesTo(tVList);

            for (int i = 0; i < tVList.Count - 1; ++i)
            {
                
                int c = count;
                wireLine[c + 0] = (float)(tVList[i].x);
                wireLine[c + 1] = (float)(tVList[i].y);
                wireLine[c + 2] = (float)(tVList[i].z);
                wireLine[c + 3] = (float)(tVList[i + 1].x);
                wireLine[c + 4] = (float)(tVList[i + 1].y);
                wireLine[c + 5] = (float)(tVList[i + 1].z);
                NumVert += 2;

                colorLine[c + 0] = LineColor._colorOgl[0];
                colorLine[c + 1] = LineColor._colorOgl[1];
                colorLine[c + 2] = LineColor._colorOgl[2];
                colorLine[c + 3] = LineColor._colorOgl[0];
                colorLine[c + 4] = LineColor._colorOgl[1];
                colorLine[c + 5] = LineColor._colorOgl[2];
                count += 6;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawWithOwnColor(IRenderer render, bool OwnColor)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawPreview(IRenderer render)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawBody(IRenderer rend){ }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawHighlight(IRenderer render){ }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Draw(IRenderer render)
        {}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawGripOverlay(IRenderer render)
        {}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CountVertexLines(ref int vertNum)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CountPatternVertices(ref int vertNum)
        {
            // Patterned line types are counted elsewhere; a solid line adds two vertices per
            // segment, so 4 vertices add 6. LineTypePtr must be non-null.
            if (LineTypePtr.linePattern != null)
                return;
            vertNum += (VertexList.Count - 1) * 2;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsSelfClosed()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawGrip(IRenderer render, float size)
        {
            // Grip handles are drawn at every vertex unless the entity is frozen.
            if (!Frozen)
                render.DrawVertex(VertexList,size);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetHitIndex(Point3D point)
        {
            // The base always reports index 0, whatever the point.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetWorldVector(Point2D from, Point2D to)
        {
            // Both screen points are projected onto the entity's XY plane and subtracted; the
            // found flag is not checked, so a parallel ray contributes (0,0,0).
            bool ok=false;
            Point3D pt = ScreenToWorld(new Point2D(from.x, from.y), ref ok);
            Point3D t = ScreenToWorld(new Point2D(to.x, to.y), ref ok);
            Point3D v= t - pt;
            return v;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		internal bool CanEdit()
		{
			// The base always allows editing.
			return true;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D ScreenToWorld(Point2D screenPoint, ref bool found)
        {
			// Builds a pick ray by unprojecting the screen point at depths 0.01 and 0.99 in the
			// active viewport, giving one near and one far point on the same screen position.
			sdViewport view = document.Viewports[document.ActiveViewIndex];

            Point3D[] tRp = new Point3D[2];
            tRp[0] = new Point3D(screenPoint.x, screenPoint.y, 0.01);
            tRp[0] = document.Renderer.GetWorldPointEx(tRp[0], view);
            tRp[1] = new Point3D(screenPoint.x, screenPoint.y, 0.99);
            tRp[1] = document.Renderer.GetWorldPointEx(tRp[1], view); ;
            Point3D pt = new Point3D(0, 0, 0);
            double par = 0;
            // The plane passes through the X tip, the origin and the Y tip, the same points
            // GetPlanePointsXY returns.
            Point3D[] planept = new Point3D[3];
            planept[0] = new Point3D(ocsPoints[0]);
            planept[1] = new Point3D(ocsPoints[3]);
            planept[2] = new Point3D(ocsPoints[1]);
            double dist1 = sdMath.PointDistanceFromPlane(planept, tRp[0]);
            double dist2 = sdMath.PointDistanceFromPlane(planept, tRp[1]);

            // If both ray points are within 0.001 of the same distance to the plane, the ray runs
            // parallel to it; found is false and the origin is returned.
            if (Math.Abs(dist1 - dist2) < 0.001)
            {
                found = false;
                return new Point3D(0, 0, 0);
            }

            // Works out the ray's crossing parameter against the plane, then the intersection
            // point for that parameter.
            sdMath.AreEndpointsOnOppositeSidesWithNormal(planept, tRp, ref pt, ref par);
            Point3D tt = sdMath.LinePlaneIntersectionPoint(pt, tRp, par);
            // The hit point is snapped to the document grid before it is returned, so callers get
            // grid-aligned positions when snapping is on.
            document.SnapToGrid(ref tt);
            found = true;
            return tt;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetOcsOffset(Point3D point)
        {

            // Returns the part of the point's offset along the Z axis: the point's signed distance
            // from the XY plane, as a vector along Z.
            double dist = 0;
            Point3D[] pt = new Point3D[3];
            Point3D[] pt1 = new Point3D[3];
            Point3D[] pt2 = new Point3D[3];
            pt1[0] = ocsPoints[0];
            pt1[1] = ocsPoints[3];
            pt1[2] = ocsPoints[1];

            pt2[0] = ocsPoints[1];
            pt2[1] = ocsPoints[3];
            pt2[2] = ocsPoints[0];

            Point3D nm1 = sdMath.Normal(pt1);
            Point3D nm2 = sdMath.Normal(pt2);
            Point3D nm = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
            nm.Normalize();
            Point3D Normal = new Point3D(0, 0, 0);

            // Two winding orders of the XY plane points give opposite normals; the one whose
            // components are closer to the Z direction is kept, so the sign of the distance
            // follows Z.
            if (Math.Abs(nm1.x - nm.x) > Math.Abs(nm2.x - nm.x) || Math.Abs(nm1.y - nm.y) > Math.Abs(nm2.y - nm.y)
                || Math.Abs(nm1.z - nm.z) > Math.Abs(nm2.z - nm.z))
            {
                pt[0] = pt2[0];
                pt[1] = pt2[1];
                pt[2] = pt2[2];
            }
            else
            {
                pt[0] = pt1[0];
                pt[1] = pt1[1];
                pt[2] = pt1[2];
            }

            Normal = sdMath.Normal(pt);

            double D = sdMath.PlaneOffset(Normal, pt[0]);

            // Plane equation: normal dot point plus D gives the signed distance from the chosen
            // plane.
            dist = Normal.x * point.x + Normal.y * point.y + Normal.z * point.z + D;

            Point3D temppt = new Point3D(0, 0, 0);
            double Distance = Math.Pow(Math.Pow((ocsPoints[2].x - ocsPoints[3].x), 2) + Math.Pow((ocsPoints[2].y - ocsPoints[3].y), 2) + Math.Pow((ocsPoints[2].z - ocsPoints[3].z), 2), 0.5);
            double ScalingFactor = 0.0;

            // The Z axis vector is scaled by distance divided by its own length: a distance of 5
            // along a Z axis of length 2 scales it by 2.5, giving length 5. A zero-length axis
            // gives a zero vector.
            if (Distance != 0)
                ScalingFactor = dist / Distance;

            temppt.x = ScalingFactor * (ocsPoints[2].x - ocsPoints[3].X);
            temppt.y = ScalingFactor * (ocsPoints[2].y - ocsPoints[3].y);
            temppt.z = ScalingFactor * (ocsPoints[2].z - ocsPoints[3].z);

            return temppt;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawUnlit(IRenderer render)
        {
            // Turns lighting off so the colour is shown flat, then hands the renderer the entity's
            // colour.
            render.DisableLight();
            render.NoLightColor(LineColor._colorOgl);
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ApplyBackgroundColor() {
            // The document's background colour adjusts this entity's colour for contrast;
            // LineColor is the object being changed.
            document.BackgroundColor.ApplyContrastTo(LineColor);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetDrawColors(IRenderer render)
        {
            // Entities with the default appearance keep whatever colour the renderer already has.
            if (!HasDefaultAppearance())
                render.Set2DColor(LineColor._colorOgl);
            // With a non-zero ActiveSpaceView, pure white is drawn as opaque black, which
            // overrides the colour set just above.
            if (Document.ActiveSpaceView != 0 && LineColor.RGBColor.R == 255 && LineColor.RGBColor.G == 255 && LineColor.RGBColor.B == 255)
                render.Set2DColor(0, 0, 0, 1);
            // Widths below 1.5 leave the renderer's current line width unchanged.
            if (PenWidth >= 1.5)
                render.SetLineWidth(PenWidth);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetMaterialColor(IRenderer render)
        {
            // Material-colour version of SetDrawColors, without the white-to-black rule.
            if (!HasDefaultAppearance())
                render.MaterialColor(LineColor._colorOgl);
            if (PenWidth >= 1.5)
                render.SetLineWidth(PenWidth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildPlaneReflection(double[,] mat, float[] m, float[] p)
        {
            // The index table is the identity, so element k is used directly. dis is the
            // 4-component dot product of m and p.
            int[] orth = { 0, 1, 2, 3 };
            float dis = m[orth[0]] * p[orth[0]] + m[orth[1]] * p[orth[1]] + m[orth[2]] * p[orth[2]] + m[orth[3]] * p[orth[3]];
            // Each entry is dis on the diagonal minus p[col]·m[row]; this overload fills the
            // transpose of what BuildPlaneProjection writes and does no normalising.
            mat[0, 0] = dis - p[orth[0]] * m[orth[0]];
            mat[1, 0] = -p[orth[0]] * m[orth[1]];
            mat[2, 0] = -p[orth[0]] * m[orth[2]];
            mat[3, 0] = -p[orth[0]] * m[orth[3]];

            mat[0, 1] = -p[orth[1]] * m[orth[0]];
            mat[1, 1] = dis - p[orth[1]] * m[orth[1]];
            mat[2, 1] = -p[orth[1]] * m[orth[2]];
            mat[3, 1] = -p[orth[1]] * m[orth[3]];

            mat[0, 2] = -p[orth[2]] * m[orth[0]];
            mat[1, 2] = -p[orth[2]] * m[orth[1]];
            mat[2, 2] = dis - p[orth[2]] * m[orth[2]];
            mat[3, 2] = -p[orth[2]] * m[orth[3]];

            mat[0, 3] = -p[orth[3]] * m[orth[0]];
            mat[1, 3] = -p[orth[3]] * m[orth[1]];
            mat[2, 3] = -p[orth[3]] * m[orth[2]];
            mat[3, 3] = dis - p[orth[3]] * m[orth[3]];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildPlaneProjection(double[,] mat, float[] m, float[] p)
        {
            // Same dot product and same entries as BuildPlaneReflection, written in the other
            // orientation: row i uses p[i].
            int[] orth = { 0, 1, 2, 3 };

            float dis = m[orth[0]] * p[orth[0]] + m[orth[1]] * p[orth[1]] + m[orth[2]] * p[orth[2]] + m[orth[3]] * p[orth[3]];
            // mat[i,j] = dis − p[i]·m[j] when i equals j, otherwise −p[i]·m[j].
            mat[0, 0] = dis - p[orth[0]] * m[orth[0]];
            mat[0, 1] = -p[orth[0]] * m[orth[1]];
            mat[0, 2] = -p[orth[0]] * m[orth[2]];
            mat[0, 3] = -p[orth[0]] * m[orth[3]];

            mat[1, 0] = -p[orth[1]] * m[orth[0]];
            mat[1, 1] = dis - p[orth[1]] * m[orth[1]];
            mat[1, 2] = -p[orth[1]] * m[orth[2]];
            mat[1, 3] = -p[orth[1]] * m[orth[3]];

            mat[2, 0] = -p[orth[2]] * m[orth[0]];
            mat[2, 1] = -p[orth[2]] * m[orth[1]];
            mat[2, 2] = dis - p[orth[2]] * m[orth[2]];
            mat[2, 3] = -p[orth[2]] * m[orth[3]];

            mat[3, 0] = -p[orth[3]] * m[orth[0]];
            mat[3, 1] = -p[orth[3]] * m[orth[1]];
            mat[3, 2] = -p[orth[3]] * m[orth[2]];
            mat[3, 3] = dis - p[orth[3]] * m[orth[3]];

            // Every entry is divided by mat[3,3]. That entry is last in the loop, so all others
            // use its original value and it ends as 1; if it is zero the double division gives
            // infinity or NaN instead of throwing.
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    mat[i, j] /= mat[3, 3];
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnSave()
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawPickId(ref int counter, IRenderer render)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawPickIdMode(ref int counter, IRenderer render)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Point3D GetFirstPoint()
        {
            // An empty entity returns a point of NaN coordinates so callers can tell there is no
            // vertex, and the copy keeps callers from changing the stored vertex.
            if (VertexList.Count == 0)
                return new Point3D(double.NaN, double.NaN, double.NaN);

            return new Point3D(VertexList[0]);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual Point3D GetFirstPoint(sdMatrix mat)
        {
            // The matrix overload returns new Point3D(0) rather than NaN for an empty list.
            if (VertexList.Count == 0)
                return new Point3D(0);
            
            Point3D tpoint = VertexList[0];
            // The first vertex is passed to the matrix transform by ref.
            mat.TransFormPts(ref tpoint);
            return tpoint ;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void TransformPoints(List<sdVertex> pts, double[,] UCSform)
        {
            // Treats UCSform as an affine transform: each output coordinate is a row of the
            // rotation part times the point plus that row's translation, and the result is written
            // back into each vertex.
            int i, j;
            double[] p1 = new double[3];
            for (i = 0; i < pts.Count; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    // With an identity rotation and translation (1,2,3) in column 3, the point
                    // (4,0,0) becomes (5,2,3).
                    p1[j] = UCSform[j, 0] * pts[i].X + UCSform[j, 1] * pts[i].Y + UCSform[j, 2] * pts[i].Z + UCSform[j, 3];
                }
                pts[i].SetPoint(new Point3D(p1[0], p1[1], p1[2]));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void BuildOcsMatrix(double[,] matrixUCS)
        {
            // Produces only a translation to the coordinate-system origin; the axis directions are
            // not written into the matrix.
            sdMatrix.SetIdentity(matrixUCS);
            matrixUCS[0, 3] = ocsPoints[3].x;
            matrixUCS[1, 3] = ocsPoints[3].y;
            matrixUCS[2, 3] = ocsPoints[3].z;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetNormal(Point3D N)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ExpandBounds(ref Point3D max, ref Point3D min, IRenderer render)
        {
            // Projects the backing array directly to window coordinates and only widens the
            // caller's box; the box should already hold a valid point for the else-if to work.
            int indexMax=VertexList.Count;
            Point3D[] dparray=VertexList._array;
            for (int i = 0; i < indexMax; ++i)
            {
                Point3D p = render.GetWindowPointEx(dparray[i]);
                if (max.x < p.x)
                    max.x = p.x;
                else if (min.x > p.x)
                    min.x = p.x;
                if (max.y < p.y)
                    max.y = p.y;
                else if (min.y > p.y)
                    min.y = p.y;
                if (max.z < p.z)
                    max.z = p.z;
                else if (min.z > p.z)
                    min.z = p.z;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AddSnapPoints(sdSelectBase pObj, List<SnapPoint> pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AddSnapPointList(sdSelectBase pObj, Point3DList pList)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ExpandBoundsTransformed(ref Point3D max, ref Point3D mini, sdMatrix mat)
        {
            // Transforms a copy of the vertices, so the entity is not moved, and folds the results
            // into the caller's box.
            Point3DList pList = new Point3DList();
            pList.AddRange(VertexList);
            Point3D[] pPointsArray = pList._array;
            mat.TransFormPts(pList, pList.Count);
            for (int i = 0; i < pList.Count; i++)
            {
                if (max.x < pPointsArray[i].x)
                    max.x = pPointsArray[i].x;
                else if (mini.x > pPointsArray[i].x)
                    mini.x = pPointsArray[i].x;
                if (max.y < pPointsArray[i].y)
                    max.y = pPointsArray[i].y;
                else if (mini.y > pPointsArray[i].y)
                    mini.y = pPointsArray[i].y;
                if (max.z < pPointsArray[i].z)
                    max.z = pPointsArray[i].z;
                else if (mini.z > pPointsArray[i].z)
                    mini.z = pPointsArray[i].z;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AttachToDocument(sdDrawArea d)
        {
            // Binds the entity to a document and rebinds its references by name: the layer comes
            // from the new document's layer table.
            document = d;
            // Assigns layerRef directly rather than through the LayerName setter, so the entity is
            // not added to the layer's object list here.
            layerRef = d.Layers.Find(LayerName);
			// Reading the name and writing it back makes the setter look the name up in the new
			// document's line type table.
			LineType = LineType;
            if (this is sdText)
            {
            	sdText tx = this as sdText;
                if(tx.FontType == null)
                    return ;
                // A text style with the same name in the new document is reused; otherwise a style
                // is added from the font file name (FreeType fonts) or from the font.
                sdTextStyle style = d.TextStyles.Find(tx.FontType.Style);
                if (style != null)
                    tx.FontType = style;
                else
                {
                    // Only the file name is kept from the font path, so the added style refers to
                    // the font by file name.
                    if (tx.FontType.m_UseFTFont)
                    {
                        String fontFile =System.IO.Path.GetFileName( tx.FontType.FontFile);
                        tx.FontType = d.TextStyles.Add(fontFile, tx.Style, tx.FontType.FontFileHandler.CodePage, tx.FontType.WidthFactor, tx.FontType.Height);
                    }
                    else
                    {
                        tx.FontType = d.TextStyles.Add(tx.FontType.Font, tx.Style, tx.FontType.WidthFactor, tx.FontType.Height);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AddMeshVertex(sdVertex vert)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual sdBase CloneInto(sdBase pObj)
        {
            // Copies the coordinate system by component into the target's existing point objects,
            // so the target must already have its four points (any constructed entity does).
            for (int i = 0; i < 4; i++)
            {
                pObj.ocsPoints[i].x = ocsPoints[i].x;
                pObj.ocsPoints[i].y = ocsPoints[i].y;
                pObj.ocsPoints[i].z = ocsPoints[i].z;
            }
            // Vertices are deep-copied and appended, so vertices the target already has are kept
            // in front of them.
            for (int i = 0; i < VertexList.Count; i++)
            {
                pObj.VertexList.Add(new Point3D(VertexList[i]));
            }
            // The document is set before LayerName because the layer setter returns without a
            // document.
            pObj.document = document;
            pObj.LayerName = LayerName;
            LineColor.CopyTo(pObj.LineColor);
            // Line type and its scale are not copied for 3D solids.
            if (!(this is sd3dSolid))
            {
                pObj.LineType = LineType;
                pObj.LineTypeScale = LineTypeScale;
            }
            pObj.Label = Label;
            // Set after CopyTo so the source's transparency is the final alpha value.
            pObj.Transparency = Transparency;
            return pObj;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal virtual Point3D[] GetPlanePointsXY()
        {
            // Returns the X tip, origin and Y tip in the same order ScreenToWorld uses, so the
            // same orientation holds wherever the plane is rebuilt.
            return new Point3D[3] 
            {
                ocsPoints[0], 
                ocsPoints[3], 
                ocsPoints[1] 
            };
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal virtual Point3D[] GetPlanePointsXZ()
        {
            return new Point3D[3] 
            {
                ocsPoints[0], 
                ocsPoints[3], 
                ocsPoints[2] 
            };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual Point3D[] GetPlanePointsYZ()
        {
            return new Point3D[3] 
            {
                ocsPoints[1], 
                ocsPoints[3], 
                ocsPoints[2] 
            };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ResetLocalGeometry()
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetOcsOrigin(Point3D p)
        {
            // The axis tips are reset to the unit points and only the origin takes p, so the tips
            // are not offset by p.
            ocsPoints[0].x = 1;
            ocsPoints[0].y = 0;
            ocsPoints[0].z = 0;

            ocsPoints[1].x = 0;
            ocsPoints[1].y = 1;
            ocsPoints[1].z = 0;

            ocsPoints[2].x = 0;
            ocsPoints[2].y = 0;
            ocsPoints[2].z = 1;

            ocsPoints[3].x = p.x;
            ocsPoints[3].y = p.y;
            ocsPoints[3].z = p.z;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ResetOcsAxes()
        {
            // Same reset as ResetAxes, writing through the existing points.
            ocsPoints[0].x = 1;
            ocsPoints[0].y = 0;
            ocsPoints[0].z = 0;

            ocsPoints[1].x = 0;
            ocsPoints[1].y = 1;
            ocsPoints[1].z = 0;

            ocsPoints[2].x = 0;
            ocsPoints[2].y = 0;
            ocsPoints[2].z = 1;

            ocsPoints[3].x = 0;
            ocsPoints[3].y = 0;
            ocsPoints[3].z = 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnEnterEdit()
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnLayerChanged(String lyrName)
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawAxes(double[,] MatrixForm, IRenderer render)
        {
            // Draws the three axes from the origin to each tip, unlit: X in red, Y in green and Z
            // in blue. CenterPoint and MatrixForm are not used in the drawing.
            Point3D[] point = new Point3D[2];
            Point3D[] CenterPoint = new Point3D[4];
            for (int i = 0; i < 4; ++i)
            {
                CenterPoint[i] = new Point3D(0, 0, 0);
            }
            CenterPoint[0].x = 10;
            CenterPoint[0].y = 0;
            CenterPoint[0].z = 0;

            CenterPoint[1].x = 0;
            CenterPoint[1].y = 10;
            CenterPoint[1].z = 0;

            CenterPoint[2].x = 0;
            CenterPoint[2].y = 0;
            CenterPoint[2].z = 10;

            CenterPoint[3].x = 0;
            CenterPoint[3].y = 0;
            CenterPoint[3].z = 0;

            // One RGBA array is reused for the three colours, so each step must change every
            // component that differs from the previous colour.
            float[] color = new float[] { 1.0f, 0.0f, 0.0f, 1f };

            point[0] = ocsPoints[3];
            point[1] = ocsPoints[0];

			render.DisableLight();
			render.Set2DColor(color);
		    render.DrawLine(point,false);
            
            point[0] = ocsPoints[3];
            point[1] = ocsPoints[1];
            // Red (1,0,0) becomes green (0,1,0) by changing the first two components.
            color[0] = 0;
            color[1] = 1;
			render.Set2DColor(color);
		    render.DrawLine(point,false);    

            point[0] = ocsPoints[3];
            point[1] = ocsPoints[2];
            // Green (0,1,0) becomes blue (0,0,1) by changing all three.
            color[0] = 0;
            color[1] = 0;
            color[2] = 1;
			render.Set2DColor(color);
		    render.DrawLine(point,false);    
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SetRgbColor(System.Drawing.Color color)
        {
            // Writes the normalised RGB straight into the colour components and leaves alpha
            // unchanged; e.g. R=51 becomes 0.2.
            LineColor._colorOgl[0] = color.R / 255.0f;
            LineColor._colorOgl[1] = color.G / 255.0f;
            LineColor._colorOgl[2] = color.B / 255.0f;
            NotifyFrozenChanged();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual String GetDescription()
        {
            // Base entities have an empty description.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            // Record layout: version, vertex count and xyz doubles, the four coordinate-system
            // points, layer name, pen width, transparency, colour, line type, label and entity id.
            // ReadVersion1 to ReadVersion3 must read the fields in this order.
            int version = 3;
            writer.Write(version);
            {
                // The count comes first so the reader knows how many xyz triples follow.
                writer.Write(VertexList.Count);
                for (int i = 0; i < VertexList.Count; ++i)
                {
                    writer.Write(VertexList[i].x);
                    writer.Write(VertexList[i].y);
                    writer.Write(VertexList[i].z);
                }
                for (int i = 0; i < 4; ++i)
                {
                    writer.Write(ocsPoints[i].x);
                    writer.Write(ocsPoints[i].y);
                    writer.Write(ocsPoints[i].z);
                }
                writer.Write(LayerName);
                // Pen width is widened to double on write and narrowed back to float on read.
                writer.Write((double)PenWidth);
                writer.Write(Transparency);
                LineColor.Serialize(writer);
                writer.Write(LineType);
                writer.Write(Label);
                // The document may assign the id first; without a document, the current id is
                // written unchanged.
                if (document != null)
                    document.AssignEntityId(ref EntityId);
                writer.Write(EntityId);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Deserialize(System.IO.BinaryReader reader)
        {
            // The leading int picks the reader; each newer reader calls the one before it and then
            // reads its extra fields.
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
                    // Any version other than 1, 2 or 3 throws, and nothing more is read.
                    throw new Exception("sdbase Deserialize");
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadVersion3(System.IO.BinaryReader reader)
        {
            // Version 3 is version 2 plus the entity id.
            ReadVersion2(reader);
            EntityId = reader.ReadInt32();
            // The entity is registered under its id only if the id is free, so on a duplicate the
            // first entity keeps the entry.
            if (document != null && !document.PropertyTable.ContainsKey(EntityId))
                document.PropertyTable.Add(EntityId, this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadVersion2(System.IO.BinaryReader reader)
        {
            // Version 2 adds the label after the version-1 fields.
            ReadVersion1(reader);
            Label = reader.ReadString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadVersion1(System.IO.BinaryReader reader)
        {
            // Existing vertices are cleared so reading replaces the geometry instead of appending
            // to it.
            VertexList.Clear();
            int numVert = reader.ReadInt32();
            for (int i = 0; i < numVert; ++i)
            {
                double x = reader.ReadDouble();
                double y = reader.ReadDouble();
                double z = reader.ReadDouble();
                VertexList.Add(new Point3D(x, y, z));
            }

            for (int i = 0; i < 4; ++i)
            {
                double x = reader.ReadDouble();
                double y = reader.ReadDouble();
                double z = reader.ReadDouble();
                ocsPoints[i] = new Point3D(x, y, z);
            }
            // Goes through the LayerName setter, so the layer resolves only if a document is
            // already attached.
            LayerName = reader.ReadString();
            double pw = reader.ReadDouble();
            PenWidth = (float)pw;
            Transparency = reader.ReadInt32();
            LineColor.Deserialize(reader);
            string lt = reader.ReadString();
            // Goes through the LineType setter, which looks the name up in the document's table.
            LineType = lt;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void AssignId(ref int id)
        {
            // Takes the caller's running id and advances it: id 7 gives this entity 7 and leaves
            // the counter at 8.
            EntityId = id;
            id += 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ExportDxf(System.IO.StreamWriter sw, Export.DxfWriter dw)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteDxfColor(System.IO.StreamWriter stream, Export.DxfWriter sw)
        {
            // ByLayer colour is written as 256 and ByBlock as 0 under code 62.
            if (LineColor.ByColor == ByType.ByLayer)
            {
                sw.WriteIntValue(62, 256);
            }
            else if (LineColor.ByColor == ByType.ByBlock)
            {
                sw.WriteIntValue(62, 0);
            }
            else
            {
                if (LineColor.UseTrueType)
                {
                    if (sw.IsExtendedVersion())
                    {
                        // Builds six hex digits RRGGBB and parses them as one integer: R=255,
                        // G=128, B=0 gives "FF8000", which is 16744448.
                        System.Drawing.Color c = LineColor.RGBColor;
                        String hexpara = c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
                        int bit32Val = Int32.Parse(hexpara, System.Globalization.NumberStyles.HexNumber);
                        sw.WriteIntValue(420, bit32Val);
                    }
                    else
                    {
                        // Writers without the extended code fall back to the nearest colour index
                        // for the document.
                        sw.WriteIntValue(62, DxfImport.DxfEntityReader.GetColorIndex(LineColor.RGBColor, Document));
                    }
                }
                else
                {
                    if (LineColor.ByColor == ByType.ByLayer)
                    {
                        sw.WriteIntValue(62, 256);

                    }
                    else if (LineColor.ByColor == ByType.ByBlock)
                    {
                        sw.WriteIntValue(62, 0);
                    }
                    else
                    {
                        sw.WriteIntValue(62, DxfImport.DxfEntityReader.GetColorIndex(LineColor.RGBColor, Document));
                    }
                }
            }
        }

        /// <summary>
        /// The common entity codes that follow the layer name in records written without
        /// WriteDxfBody: line weight (370) and colour (62, or 420 for true colour). The line type
        /// is left to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteDxfCommon(System.IO.StreamWriter sw, Export.DxfWriter dw)
        {
            // 0x172 is the decimal 370 named in the summary above; the weight is written as its
            // enum number in text.
            dw.WriteStringValue(0x172, ((int)LineWeight).ToString());
            WriteDxfColor(sw, dw);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void WriteDxfBody(System.IO.StreamWriter sw, Export.DxfWriter dw)
        {
            // Group codes are written in a fixed order starting with the handle; an exception at
            // any step is swallowed, so the record stops where the failure happened.
            try
            {
                dw.WriteHandle(EntityId);
                // Draw order is written only for supported writer versions and only when a
                // viewport is set.
                if (dw.IsSupportedVersion() && viewport != null)
                    dw.WriteIntegerCode(0x14A, viewport.DrawOrder);

                if (dw.IsSupportedVersion())
                    dw.WriteStringValue(0x64, "AcDbEntity");


                if (dw.IsSupportedVersion() && viewport != null && Document.GetViewList().Contains(viewport))
                {
                    dw.WriteIntValue(0x43, 1);
                }
                // Blocks also write their owner handle under code 330.
                if (this is sdBlock)
                {
                    dw.WriteStringValue(330, ((sdBlock)this).OwnerHandle);
                }

                // Layer name, weight and colour always follow, in that order.
                dw.WriteStringValue(0x08, LayerName);
                dw.WriteStringValue(0x172, ((int)LineWeight).ToString());
                
                WriteDxfColor(sw, dw);
                // An empty line type name is omitted.
                if (LineType != "")
                    dw.WriteStringValue(0x06, LineType);
                // A scale of exactly 1 is left out of the output.
                if (LineTypeScale != 1)
                    dw.WriteDoubleValue(48, LineTypeScale);
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CollectSelectables(List<sdSelectBase> cols)
        {
            // A single entity contributes only itself; grouping types override this to add their
            // members.
            cols.Add(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawOverlay(IRenderer render)
        {
            RenderOverlay(render);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Draw(bool color)
        {
            // Nothing is drawn while the document is drawing its overlay; otherwise the flag
            // chooses the coloured or wireframe routine.
            if (Document.IsDrawingOverlay)
                return ;
            if (color)
                DrawColored(color);
            else
                DrawWireframe();
        }

        /// <summary>
        /// Appends every vertex to the caller's list without clearing it first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Copy all Points of entity to pList
        /// </summary>
        /// <param name="pList"></param>

        #endregion
        public override void CollectAllPoint(Point3DList pList)
        {
            pList.AddRange(VertexList);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Returns vertex number on given point
        /// if not found return -1
        /// </summary>
        /// <param name="point"></param>
        /// <param name="size"></param>
        /// <returns></returns>

        #endregion
        public override int SelectVertexNum(Point2D point, int size)
        {
            // The pick box is size wide, so half of it goes each side; integer division makes size
            // 7 a half-width of 3.
            size /= 2;
            for (int i = 0; i < VertexList.Count; i++)
            {
                Point3D p = document.Renderer.GetWindowPointEx(VertexList[i], Document.ActiveView);
                // A hit needs both coordinates within the half-width: with half-width 5, point
                // (103,98) hits a vertex shown at (100,100). The first matching vertex wins and -1
                // means none.
                if (point.x > p.x + size || point.x < p.x - size)
                    continue;
                if (point.y > p.y + size || point.y < p.y - size)
                    continue;
                return i;
            }
            return -1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Returns vertex pt on given point
        /// if not found return false
        /// </summary>
        /// <param name="point"></param>
        /// <param name="size"></param>
        /// <param name="pt"></param>
        /// <returns></returns>

        #endregion
        public override bool SelectVertex(Point2D point, int size, ref Point3D pt)
        {
            // Same square test as SelectVertexNum, but it returns the world position of the first
            // vertex hit.
            size /= 2;
            for (int i = 0; i < VertexList.Count; i++)
            {
                Point3D p = document.Renderer.GetWindowPointEx(VertexList[i], Document.ActiveView);
                if (point.x > p.x + size || point.x < p.x - size)
                    continue;
                if (point.y > p.y + size || point.y < p.y - size)
                    continue;
                pt = VertexList[i];
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Change vertex by windows point
        /// </summary>
        /// <param name="vertexNum"></param>
        /// <param name="pt0"></param>

        #endregion
        public virtual void SetWindowVertex(int vertexNum, Point2D pt0)
        {
            // Only the active viewport's current map point of the screen position is used; the
            // anchor points in t are computed but never read.
            Point3D p = VertexList[vertexNum];
            sdViewport view = document.Viewports[document.ActiveViewIndex];
            Point3D[] t = new Point3D[3];
            t[0] = new Point3D(view.Anchors[0]);
            t[1] = new Point3D(view.Anchors[3]);
            t[2] = new Point3D(view.Anchors[1]);
            t[0] += p;
            t[1] += p;
            t[2] += p;
            // The current map point becomes the vertex's new world position.
            Point3D tt = document.GetCurrentMapPoint(new Point2D(pt0.x, pt0.y));
            SetWorldVertex(vertexNum, tt);

            // SetWorldVertex has already regenerated and cleared the flag; setting it again makes
            // the next visibility check regenerate once more.
            needsRegen = true;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Change the vertex position by world point
        /// </summary>
        /// <param name="vertexNum"></param>
        /// <param name="point"></param>

        #endregion
        public virtual void SetWorldVertex(int vertexNum, Point3D point)
        {
            // Indices at or beyond the count are ignored silently.
            if (vertexNum >= VertexList.Count)
            {
                return;
            }
            VertexList[vertexNum] = point;
            needsRegen = true;
			// Regenerates immediately, so bounds are current as soon as this returns.
			Regen();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Apply matrix transformation
        /// </summary>
        /// <param name="matrix"></param>

        #endregion
        public virtual void ApplyMatrix(sdMatrix matrix)
        {
            // The vertices and the coordinate system are transformed together, so they stay
            // consistent; bounds are only marked stale.
            if (VertexList == null)
                return;
            matrix.TransFormPts(VertexList._array);
            matrix.TransFormPts(ocsPoints);
            NotifyChanged();
            // Setting needsRegen leaves the bounds recomputation to the next visibility check or
            // explicit Regen.
            needsRegen = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Return OCS matrix
        /// </summary>
        /// <param name="Normalize"></param>
        /// <returns></returns>

        #endregion
        public virtual sdMatrix GetOCSMatrix(bool Normalize)
        {
            // Builds the axes as vectors from the origin; with Normalize each axis is scaled to
            // unit length, otherwise scale is kept in the matrix.
            Point3D vpx = sdMath.Vector(ocsPoints[0], ocsPoints[3]);
            Point3D vpy = sdMath.Vector(ocsPoints[1], ocsPoints[3]);
            Point3D vpz = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
            if (Normalize)
            {
                vpx.Normalize();
                vpy.Normalize();
                vpz.Normalize();
            }
            sdMatrix m = new sdMatrix();
            m.SetMatrix(vpx, vpy, vpz);
            return m;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual sdMatrix GetOCSMatrix()
        {
            // The parameterless overload always normalises.
            return GetOCSMatrix(true);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual List<sdBase> GetChildren()
        {
            // Base entities have no children and return null, not an empty list.
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual sdMatrix GetOcsMatrixIfRotated()
        {
            // Unit axes are compared with the world axes; an entity in the world orientation gets
            // null so callers can skip a transform.
            Point3D vpx = ocsPoints[0] - ocsPoints[3];
            Point3D vpy = ocsPoints[1] - ocsPoints[3];
            Point3D vpz = ocsPoints[2] - ocsPoints[3];
            vpx.Normalize();
            vpy.Normalize();
            vpz.Normalize();

            // Each axis passes if its own component is within 0.0001 of 1; an X axis of (0.99995,
            // 0.01, 0) still counts as unrotated.
            if (Math.Abs(vpx.x - 1) < 0.0001 && Math.Abs(vpy.y - 1) < 0.0001 && Math.Abs(vpz.z - 1) < 0.0001)
            {
                return null;
            }
            sdMatrix m = new sdMatrix();
            m.SetMatrix(vpx, vpy, vpz);
            return m;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Scale entity
        /// </summary>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        /// <param name="sz"></param>
        /// <param name="center"></param>

        #endregion
        public virtual void Scaling(double sx, double sy, double sz, Point3D center)
        {
            // Builds a scale about the given centre and applies it through ApplyMatrix, so the
            // coordinate system is scaled too.
            sdMatrix r = new sdMatrix();
            r.SetIdentity();
            r.Scale(sx, sy, sz, center);
            ApplyMatrix(r);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Move entity
        /// </summary>
        /// <param name="t"></param>

        #endregion
        public virtual void Move(Point3D t)
        {
            // Translates all four coordinate-system points and every vertex by the same vector, so
            // the axis directions stay the same.
            for (int i = 0; i < 4; i++)
            {
                ocsPoints[i].x += t.x;
                ocsPoints[i].y += t.y;
                ocsPoints[i].z += t.z;
            }
            for (int i = 0; i < VertexList.Count; i++)
            {
                VertexList._array[i] = VertexList._array[i] + t;
            }
            // Bounds are not recomputed here; needsRegen defers that.
            NotifyChanged();
            needsRegen = true;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// rotate entity by p1, p2, angle
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="angle"></param>

        #endregion
        public virtual void Rotate(Point3D p1, Point3D p2, double angle)
        {
            // Rotates by angle about the axis through p1 and p2, by way of ApplyMatrix.
            sdMatrix r = new sdMatrix();
            r.SetIdentity();
            r.Rotate(p1, p2, angle);
            ApplyMatrix(r);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Clone the sdBase
        /// </summary>
        /// <returns></returns>

        #endregion
        public virtual sdBase Clone()
        {
            // The base returns null; each concrete entity supplies its own copy.
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Copy all Points of entity to points
        /// </summary>
        /// <param name="points"></param>

        #endregion
        public virtual void GetAllPoint(Point3DList points)
        {
            // A null vertex list adds nothing.
            if (VertexList != null)
                points.AddRange(VertexList);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Regenerate the sdBase
        /// </summary>

        #endregion
        public virtual void Regen()
        {
            // Local geometry is rebuilt before the bounds so that UpdateBounds sees the
            // regenerated vertices; subclasses are notified before the flag clears.
            ResetLocalGeometry();
            UpdateBounds();
            NotifyChanged();
            needsRegen = false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Get Boundingboxes point
        /// </summary>
        /// <param name="maximun"></param>
        /// <param name="minimun"></param>

        #endregion
        public virtual void GetBoundingBox(out Point3D maximun, out Point3D minimun)
        {
            // Returns the cached corners without recomputing them.
            maximun = maxBoundPoint;
            minimun = minBoundPoint;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Get BoundingBox of sdBase
        /// </summary>
        /// <returns></returns>

        #endregion
        public virtual sdBox GetBoundingBox()
        {
            
            // This overload refreshes the bounds first, so it reflects edits made since the last
            // Regen.
            UpdateBounds();
            sdBox box = new sdBox();
            box.max = maxBoundPoint;
            box.min = minBoundPoint;
            return box;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void BeginCopyMotion(int vertexNum)
        {
            // Clears the document's working object list; this entity is added back at the end, so
            // it is the only member there while dragging.
            document.Objects.Clear();
            editEntities = new List<sdBase>();
            editVertexIndices = new List<int>();
            motionState = new SelectionTools.SelectionContext(Document);
            
            // The clone follows the cursor at the grabbed vertex, which is recorded at the same
            // position in the parallel index list.
            sdBase copy = Clone();
            editEntities.Add(copy);
            editVertexIndices.Add(vertexNum);
            motionState.Index = vertexNum;
            motionState.ScreenPoint.x = 10000;
            
            // A guide line from the grabbed vertex to vertex 0; its index 1 entry makes its second
            // endpoint follow the cursor.
            sdLine line = document.CreateLine(VertexList[vertexNum], VertexList[0]);
            line.LineColor.FromSystemColor(System.Drawing.Color.White);
            System.Drawing.Color col = document.DocInter.BackGroundColor;
            System.Drawing.Color c = line.LineColor.RGBColor;

            // If the guide line would match the background it is inverted: on a white background
            // (255,255,255) it becomes black.
            if (c.R == col.R && c.G == col.G && c.B == col.B)
                line.LineColor.RGBColor = System.Drawing.Color.FromArgb(255 - col.R, 255 - col.G, 255 - col.B);

            editEntities.Add(line);
            editVertexIndices.Add(1);
            // Both Begin methods fill editEntities and editVertexIndices before adding this entity
            // to the document's list.
            document.Objects.Add(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateCopyMotion(Point2D pt0)
        {
            if (editEntities == null)
                return ;
            // Without XOR drawing the scene is refreshed and each helper is moved and redrawn;
            // with XOR drawing, the previous preview is drawn again to erase it, unless the stored
            // screen point is still the 10000 marker.
            if (!sdDrawArea.XORMode)
            {
                document.RefreshQuick();
                for (int i = 0; i < editEntities.Count; i++)
                {
                    editEntities[i].SetWindowVertex(editVertexIndices[i], pt0);
                    document.DrawEntity(editEntities[i]);
                }
                document.UpdateScene();
            }
            else if (editEntities.Count > 0)
            {
                // The x coordinate of 10000 means no preview has been drawn yet, so there is
                // nothing to erase.
                if (motionState.ScreenPoint.x != 10000)
                    document.PreviewObjects(editEntities);
                for (int i = 0; i < editEntities.Count; i++)
                {
                    editEntities[i].SetWindowVertex(editVertexIndices[i], pt0);
                }
                document.PreviewObjects(editEntities);
                motionState.ScreenPoint = pt0;
            }
            // The latest screen point is stored on every call; EndCopyMotion uses it when no snap
            // applies.
            motionState.ScreenPoint = pt0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawCopyMotion()
        {
            // Draws every helper as an overlay; it needs a motion in progress, as editEntities is
            // dereferenced directly.
            for (int i = 0; i < editEntities.Count; i++)
            {
                editEntities[i].RenderOverlay(Document.Renderer);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CommitCopyPoint(Point3D pt0)
        {
            if (editEntities == null)
                return ;
            if (editEntities.Count > 0)
            {
                // An x coordinate of 10000 in the anchor marks the first committed point, when
                // there is no earlier preview to erase.
                if (motionState.AnchorPoint.x == 10000)
                    motionState.AnchorPoint = pt0;
                else
                    document.PreviewObjects(editEntities);
                for (int i = 0; i < editEntities.Count; i++)
                {
                    editEntities[i].SetWorldVertex(editVertexIndices[i], pt0);
                }
                document.PreviewObjects(editEntities);
                motionState.AnchorPoint = pt0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void EndCopyMotion(bool undo)
        {
            if (editEntities == null)
                return ;
            // Where the vertex finally goes follows a fixed priority: an active object snap first,
            // then polar tracking, then the last screen point.
            Point3D op = VertexList[motionState.Index];
            if (document.ObjectSnap && document.Osnap.SnapType != OSnapType.none)
            {
                op = document.Osnap.WorldPoint;
                SetWorldVertex(motionState.Index, document.Osnap.WorldPoint);
            }
            else if (document.Polar.PolarStatus)
            {
                op = document.Polar.LastPoint;
                SetWorldVertex(motionState.Index, op);
            }
            else
            {
                SetWindowVertex(motionState.Index, motionState.ScreenPoint);
            }
            // With undo, the document records a move of this vertex to the final position op.
            if (undo)
                document.MoveObject(this, op, motionState.Index);
            motionState.ScreenPoint.x = 10000;
            if (editEntities != null)
            {
                for (int i = 0; i < editEntities.Count; i++)
                {
                    // Every helper is disposed, including the clone, before the lists are cleared.
                    editEntities[i].Dispose(true);
                }
                editEntities.Clear();
                editEntities = null;
            }
            motionState = null;
            if (editVertexIndices != null)
            {
                editVertexIndices.Clear();
                editVertexIndices = null;
            }

            // The working object list is emptied, and the entity regenerates so its bounds match
            // the final vertex.
            document.Objects.Clear();
            Regen();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        #region DOC

        /// <summary>
        /// Return Vertex[vertexNum]
        /// </summary>
        /// <param name="vertexNum"></param>
        /// <returns></returns>

        #endregion
        public virtual Point3D GetVertex(int vertexNum)
        {
            // No range check; an out-of-range index is passed straight to the list indexer.
            return VertexList[vertexNum];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void BeginMoveMotion(int vertexNum)
        {
            // Like BeginCopyMotion, but the entity itself moves: it joins a motion selection and
            // the anchor starts at the grabbed vertex, with no clone.
            document.Objects.Clear();
            editEntities = new List<sdBase>();
            editVertexIndices = new List<int>();
            motionState = new SelectionTools.SelectionContext(Document);
            motionState.OriginPoint = GetVertex(vertexNum);
            motionState.Index = vertexNum;
            motionState.ScreenPoint.x = 10000;
            // The selection's motion is started here and must be ended by EndMoveMotion.
            motionState.Selection.Add(this, false);
            motionState.Selection.StartMotion();
            motionState.AnchorPoint = GetVertex(vertexNum);
            sdLine line = document.CreateLine(GetVertex(vertexNum), GetVertex(0));
            line.LineColor.FromSystemColor(System.Drawing.Color.White);
            System.Drawing.Color col = document.DocInter.BackGroundColor;
            System.Drawing.Color c = line.LineColor.RGBColor;

            if (c.R == col.R && c.G == col.G && c.B == col.B)
                line.LineColor.RGBColor = System.Drawing.Color.FromArgb(255 - col.R, 255 - col.G, 255 - col.B);

            // Only the guide line is a helper here; its second endpoint follows the cursor.
            editEntities.Add(line);
            editVertexIndices.Add(1);
            document.Objects.Add(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateMoveMotion(Point2D pt0)
        {
            if (editEntities == null)
                return ;
            int i = 0;
            int j = 0;
            // The preview work matches UpdateCopyMotion; then the selection moves by the world
            // step since the last call.
            if (!sdDrawArea.XORMode)
            {
                document.RefreshQuick();
                for (i = 0; i < editEntities.Count; i++)
                {
                    editEntities[i].SetWindowVertex(editVertexIndices[i], pt0);
                    document.DrawEntity(editEntities[i]);
                }
                document.UpdateScene();
            }
            else if (editEntities.Count > 0)
            {
                if (motionState.ScreenPoint.x != 10000)
                    document.PreviewObjects(editEntities);
                for (j = 0; j < editEntities.Count; j++)
                {
                    editEntities[j].SetWindowVertex(editVertexIndices[j], pt0);
                }
                document.PreviewObjects(editEntities);
                motionState.ScreenPoint = pt0;
            }
            motionState.ScreenPoint = pt0;
            // With the anchor at (1,1,0) and the cursor mapping to (4,3,0), the selection moves by
            // (3,2,0) and the anchor becomes (4,3,0), so steps never add up twice.
            Point3D op = document.GetMapPoint(pt0);
            motionState.Selection.TranslationMotion(op - motionState.AnchorPoint);
            motionState.AnchorPoint = op;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void EndMoveMotion(bool undo)
        {
            // The selection's motion ends before the null check, so motionState must exist even
            // when there are no helpers.
            motionState.Selection.EndMotion();
            if (editEntities == null)
                return ;
            Point3D op = GetVertex(motionState.Index);
            if (document.ObjectSnap && document.Osnap.SnapType != OSnapType.none)
            {
                op = document.Osnap.WorldPoint;
                SetWorldVertex(motionState.Index, document.Osnap.WorldPoint);
            }
            else if (document.Polar.PolarStatus)
            {
                op = document.Polar.LastPoint;
                SetWorldVertex(motionState.Index, op);
            }
            else
            {
                SetWindowVertex(motionState.Index, motionState.ScreenPoint);
            }
            if (undo)
                document.MoveObject(this, op, motionState.Index);
            motionState.ScreenPoint.x = 10000;
            if (editEntities != null)
            {
                for (int i = 0; i < editEntities.Count; i++)
                {
                    // Inserts in the helper list are not disposed.
                    if(!(editEntities[i] is sdInsert))
                        editEntities[i].Dispose(true);
                }
                editEntities.Clear();
                editEntities = null;
            }
            // The motion state is released before its reference is dropped.
            motionState.Release();
            motionState = null;
            if (editVertexIndices != null)
            {
                editVertexIndices.Clear();
                editVertexIndices = null;
            }
            document.Objects.Clear();
            Regen();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnReset()
        {
        }
        #endregion
        /// <summary>
        /// The type's static constructor checks the license when the class is first used;
        /// LicenseManager.Validate throws a LicenseException if the check fails, so no entity can
        /// be created without a valid license.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdBase() { LicenseManager.Validate(typeof(sdBase)); }
    }
}
