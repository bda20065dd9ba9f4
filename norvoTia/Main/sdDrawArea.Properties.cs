/*
 * Exposes the drawing area's settings and working state as properties and internal Get/Set method
 * pairs. Most of them read or write one member of the partial class directly, with no checks. A
 * few setters do more: gLineTypeScale regenerates and notifies every object in Objects2, and the
 * four shading toggles pass the full shading state to SetShade. ObjectSnap needs an active
 * viewport and rebuilds its snap buffer, and ViewTransform saves and restores the control's
 * cursor. Several members are aliases for one backing value, so a write through one is seen by the
 * others; for example, CurTransformMode and ViewTransform both read NavigationMode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using norvoTia.Constants;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Professional.Misc;
using norvoTia.Visual;
using norvoTia.Utility;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.SymbolTable.Collections;
using norvoTia.View;
using norvoTia.Diagnostics;
using norvoTia.External.Rendering;
using GuideSnapping;

namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Handlers are combined straight into the animationTimer delegate instead of a separate
        /// event field, so subscribing here is the same as adding to animationTimer; removing a
        /// handler that was never added leaves the delegate unchanged.
        /// </summary>
        public event sdDrawArea.TimerHandler UpdateFrame
        {
            add
            {
                animationTimer += value;
            }
            remove
            {
                animationTimer -= value;
            }
        }

        internal RubberXor GetRubberXorTool()
        {
            return RubberBand;
        }

        internal void SetRubberXorTool(RubberXor value)
        {
            RubberBand = value;
        }

        /// <summary>
        /// The value is kept in WorldOrigin, so code that reads WorldOrigin sees whatever is
        /// assigned here, and the other way round.
        /// </summary>
        public Point3D LastSnapPoint
        {
            get
            {
                return WorldOrigin;
            }
            set
            {
                WorldOrigin = value;
            }
        }
        /// <summary>
        /// Shares PromptText as its storage, so setting a block name also replaces the prompt text
        /// held there.
        /// </summary>
        public string ActiveInsertBlkName
        {
            get
            {
                return PromptText;
            }
            set
            {
                PromptText = value;
            }
        }
        public sdMLineStyle ActiveMLineStyle
        {
            get
            {
                return currentMultiLineStyle;
            }
        }

        internal Point3D GetSnapPoint3D()
        {
            return LastPickPoint;
        }

        internal void SetSnapPoint3D(Point3D value)
        {
            this.LastPickPoint = value;
        }

        /// <summary>
        /// An index at or past the end of Grounds falls back to the single Ground instead of
        /// failing; for example, with two grounds, index 5 returns Ground.
        /// </summary>
        internal sdGround GetGroundAt(int index)
        {
            if (index < Grounds.Count)
            {
                return Grounds[index];
            }
            return Ground;
        }

        /// <summary>
        /// The pending flag is stored in IsPanActive, so both names report the same state.
        /// </summary>
        internal bool GetRegenPending()
        {
            return IsPanActive;
        }

        internal void SetRegenPending(bool value)
        {
            IsPanActive = value;
        }
        /// <summary>
        /// Only code in this assembly can set it, and the value lives in StatusText.
        /// </summary>
        public string LastCommand
        {
            get
            {
                return StatusText;
            }
            internal set
            {
                StatusText = value;
            }
        }

        public sdBackGroundColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }

        /// <summary>
        /// Erase mode shares isBackgroundSet with any code that tests that field.
        /// </summary>
        internal bool GetEraseMode()
        {
            return isBackgroundSet;
        }
 
        internal void SetEraseMode(bool value)
        {
            isBackgroundSet = value;
        }

        internal GuideSnapper GetBoundaryProfile()
        {
            return FrameNotifierField;
        }

        internal void SetBoundaryProfile(GuideSnapper value)
        {
            FrameNotifierField = value;
        }
        /// <summary>
        /// The value lives on ArcEntity, not on this draw area, and the description marks it as a
        /// smoothness setting.
        /// </summary>
        [Description("Arc smoothness")]
        public int ArcPointNum
        {
            get
            {
                return ArcEntity.SegmentCount;
            }
            set
            {
                ArcEntity.SegmentCount = value;
            }
        }
        [Description("Circle smoothness")]
        public int CirclePointNum
        {
            get
            {
                return sdCircle.PointCount;
            }
            set
            {
                sdCircle.PointCount = value;
            }
        }
        /// <summary>
        /// The offset distance is stored in PickBoxSize, so the two always hold the same number.
        /// </summary>
        public double OffsetDist
        {
            get
            {
                return PickBoxSize;
            }
            set
            {
                PickBoxSize = value;
            }
        }

        /// <summary>
        /// The fillet radius is stored in CrossHairSize.
        /// </summary>
        public double FilletRadius
        {
            get
            {
                return CrossHairSize;
            }
            set
            {
                CrossHairSize = value;
            }
        }
        public bool EnablePolar
        {
            get
            {
                return isPolarEnabled;
            }
            set
            {
                isPolarEnabled = value;
                // Disabling also switches off Polar.PolarStatus, so tracking stops at once;
                // enabling leaves PolarStatus as it was, so tracking must be turned on separately.
                // Polar must be assigned before this is set to false.
                if (!isPolarEnabled)
                {
                    Polar.PolarStatus = false;
                }
            }
        }
        /// <summary>
        /// Hidden from designer serialization, so the forms designer writes no code for this flag.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool SerializedFlag
        {
            get
            {
                return serializedFlag;
            }
            set
            {
                serializedFlag = value;
            }
        }
        public sdPolar Polar
        {
            get
            {
                return polarTracker;
            }
            internal set
            {
                polarTracker = value;
            }
        }

        internal sdCursor GetCursorObject()
        {
            return cursor;
        }

        internal void SetCursorObject(sdCursor value)
        {
            cursor = value;
        }

        public double gLineTypeScale
        {
            get
            {
                return globalLineTypeScale;
            }
            set
            {
                globalLineTypeScale = value;
                // Regen runs first, and only then is each object in Objects2 told it changed, so
                // every object is notified after the regeneration.
                Regen();
                foreach (sdBase objectBase in Objects2)
                {
                    objectBase.NotifyChanged();
                }
            }
        }
        public sdTextureManager TextureMng
        {
            get
            {
                return textureManager;
            }
            set
            {
                textureManager = value;
            }
        }

        public sdWindowSelectionRect WindowSelectionRectObj
        {
            get
            {
                return windowSelectionRect;
            }
            set
            {
                windowSelectionRect = value;
            }
        }

        public List<sdViewport> ViewList
        {
            get
            {
                // GetRange(0, Count) returns a new list, so adding to or removing from the result
                // leaves Viewports untouched; the viewport objects themselves are shared.
                return Viewports.GetRange(0, Viewports.Count);
            }
        }

        /// <summary>
        /// Unlike ViewList, this returns the Layouts list itself, so changes made through it change
        /// the draw area's list.
        /// </summary>
        internal List<sdViewport> GetViewList()
        {
            return Layouts;
        }

        public bool Ortho
        {
            get
            {
                return isOrtho;
            }
            set
            {
                isOrtho = value;
            }
        }

        public sdRenderMisc renderer
        {
            get
            {
                return renderMisc;
            }
            set
            {
                renderMisc = value;
            }
        }

        public sdClipPlanes ClipPlanes
        {
            get
            {
                return clipPlanes;
            }
        }
        public sdGlobalVisualProperty GlobalVisualProperty
        {
            get
            {
                return visualProperty;
            }
        }

        public sdLight[] Lights
        {
            get
            {
                return lights;
            }
            set
            {
                lights = value;
            }
        }

        /// <summary>
        /// Grid visibility shares isCursorVisible as its storage.
        /// </summary>
        internal bool GetShowGrid()
        {
            return isCursorVisible;
        }

        internal void SetShowGrid(bool value)
        {
            isCursorVisible = value;
        }

        /// <summary>
        /// The snap flag is kept in IsPanEnabled2.
        /// </summary>
        internal bool GetSnapEnabled()
        {
            return IsPanEnabled2;
        }

        internal void SetSnapEnabled(bool value)
        {
            IsPanEnabled2 = value;
        }

        public bool RegenHColor
        {
            get
            {
                return regenHColor;
            }
            set
            {
                regenHColor = value;
            }
        }

        /// <summary>
        /// Backed by IsAutoScale; only code in this assembly can set it.
        /// </summary>
        public bool SceneDirty
        {
            get
            {
                return IsAutoScale;
            }
            internal set
            {
                IsAutoScale = value;
            }
        }
        [Category("ActiveProperties")]
        public double ActiveLineTypeScale
        {
            get
            {
                return LineScale;
            }
            set
            {
                LineScale = value;
            }
        }

        /// <summary>
        /// Light0 through Light7 index Lights directly, so Lights must hold at least eight entries;
        /// a shorter array throws IndexOutOfRangeException and a null one throws
        /// NullReferenceException.
        /// </summary>
        public sdLight Light0
        {
            get
            {
                return Lights[0];
            }
        }

        public sdLight Light1
        {
            get
            {
                return Lights[1];
            }
        }

        public sdLight Light2
        {
            get
            {
                return Lights[2];
            }
        }

        public sdLight Light3
        {
            get
            {
                return Lights[3];
            }
        }

        public sdLight Light4
        {
            get
            {
                return Lights[4];
            }
        }

        public sdLight Light5
        {
            get
            {
                return Lights[5];
            }
        }

        public sdLight Light6
        {
            get
            {
                return Lights[6];
            }
        }

        public sdLight Light7
        {
            get
            {
                return Lights[7];
            }
        }

        internal ViewNavigation GetViewNavigation()
        {
            return previousNavigation;
        }

        internal void SetViewNavigation(ViewNavigation value)
        {
            previousNavigation = value;
            // Only NONE clears isCommandActive; any other mode leaves that flag as it was.
            if (value == ViewNavigation.NONE)
            {
                isCommandActive = false;
            }
        }
        public LineWeightEnum ActiveLineWeight
        {
            get
            {
                return LineWeight;
            }
            set
            {
                LineWeight = value;
            }
        }
        public IRenderer RenderGraphic
        {
            get
            {
                return Renderer;
            }
            set
            {
                Renderer = value;
            }
        }
        /// <summary>
        /// DefaultValue tells the designer and serializers which value counts as default; it does
        /// not initialise IsOrbitEnabled.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoPan
        {
            get
            {
                return IsOrbitEnabled;
            }
            set
            {
                IsOrbitEnabled = value;
            }
        }
        [DefaultValue(true)]
        public bool AutoZoom
        {
            get
            {
                return IsGridVisible;
            }
            set
            {
                IsGridVisible = value;
            }
        }
        public bool AutoOrbit
        {
            get
            {
                return IsSnapped;
            }
            set
            {
                IsSnapped = value;
            }
        }

        /// <summary>
        /// The list reference itself is stored, so later changes to the caller's list show up in
        /// hiddenEntities.
        /// </summary>
        internal void SetBaseObjects(List<sdBase> value)
        {
            hiddenEntities = value;
        }

        internal List<sdBase> GetBaseObjects()
        {
            return hiddenEntities;
        }

        /// <summary>
        /// Read-only alias of ViewTransform, so it returns the same NavigationMode value.
        /// </summary>
        public ViewNavigation CurTransformMode
        {
            get
            {
                return ViewTransform;
            }
        }
        [DefaultValue(true)]
        public bool AutoInput
        {
            get
            {
                return IsSelectionEnabled;
            }
            set
            {
                IsSelectionEnabled = value;
            }
        }
        [DefaultValue(true)]
        internal bool AutoRefreshEnabled
        {
            get
            {
                return IsDragEnabled;
            }
            set
            {
                IsDragEnabled = value;
            }
        }

        /// <summary>
        /// Read-only; ActiveView uses it to pick an entry from Viewports.
        /// </summary>
        public int ActiveViewIndex
        {
            get
            {
                return ActiveViewPosition;
            }
        }
        public ViewNavigation ViewTransform
        {
            get
            {
                return NavigationMode;
            }
            set
            {
                NavigationMode = value;
                // NavigationMode is updated before the cursor work, so a failure while switching
                // cursors still leaves the new mode in place.
                if (value == ViewNavigation.NONE)
                {
                    try
                    {
                        // Restores the cursor saved in PanCursor.cursor when navigation ends; any
                        // exception is passed to BugLogger and not rethrown.
                        SetCustomCursor(PanCursor.cursor);
                    }
                    catch (Exception e)
                    {
                        new BugLogger(e);
                        return;
                    }
                    return;
                }
                else
                {
                    // Entering any mode other than NONE saves the control's current cursor. Going
                    // straight from one navigation mode to another saves whatever cursor is
                    // showing at that moment, and that cursor is the one restored on return to
                    // NONE.
                    PanCursor.cursor = userControl.GetCursor();
                }
            }
        }

        public sdViewport ActiveView
        {
            get
            {
                // Returns null when Viewports is null or the index is past its end, so callers
                // must check for null.
                if (Viewports != null && ActiveViewIndex < Viewports.Count)
                {
                    return Viewports[ActiveViewIndex];
                }
                else
                {
                    return null;
                }
            }
        }
        public bool VertexOn
        {
            get
            {
                return IsVertexOn;
            }
            set
            {
                IsVertexOn = value;
                // Each of the four shading setters stores its own flag, then passes all four
                // current flags to SetShade, so SetShade always gets the whole combination; for
                // example, setting ShadedOn true with the others false calls SetShade(false,
                // false, true, false).
                SetShade(IsVertexOn, IsSmoothing, IsShadedOn, IsGouraudOn);
            }
        }
        /// <summary>
        /// Backed by IsSmoothing, which goes to SetShade as the second argument.
        /// </summary>
        public bool WireFrameOn
        {
            get
            {
                return IsSmoothing;
            }
            set
            {
                IsSmoothing = value;
                SetShade(IsVertexOn, IsSmoothing, IsShadedOn, IsGouraudOn);
            }
        }
        public bool ShadedOn
        {
            get
            {
                return IsShadedOn;
            }
            set
            {
                IsShadedOn = value;
                SetShade(IsVertexOn, IsSmoothing, IsShadedOn, IsGouraudOn);
            }
        }
        public bool GouroundOn
        {
            get
            {
                return IsGouraudOn;
            }
            set
            {
                IsGouraudOn = value;
                SetShade(IsVertexOn, IsSmoothing, IsShadedOn, IsGouraudOn);
            }
        }
        public Point3D OrbitCtr
        {
            get
            {
                return DisplayOrigin;
            }
            set
            {
                DisplayOrigin = value;
                // The new centre is also copied to Renderer.SpherePoint, so Renderer must be
                // assigned before this is set.
                Renderer.SpherePoint = DisplayOrigin;
            }
        }
        public DrawToolType ActiveTool
        {
            get
            {
                return ActiveToolType;
            }
            set
            {
                ActiveToolType = value;
            }
        }
        public sdSelection Selections
        {
            get
            {
                return selections;
            }
            set
            {
                selections = value;
            }
        }
        public double OrthoSize
        {
            get
            {
                return SnapDistance;
            }
            set
            {
                SnapDistance = value;
            }
        }
        public sdCamera camera
        {
            get
            {
                return camera2;
            }
        }

        internal EnumLineType GetLineType()
        {
            return currentLineType;
        }

        internal void SetLineType(EnumLineType value)
        {
            currentLineType = value;
            // The enum value is cast to int and used as an index into LineTypeList, so each
            // EnumLineType value must have an entry at that position. currentLineType is stored
            // first, so it keeps the new value even if the lookup throws.
            CurrentLineType = LineTypeList[(int)currentLineType];
        }
        [DefaultValue(false), Category("Grid")]
        public bool ObjectSnap
        {
            get
            {
                return isObjectSnapOn;
            }
            set
            {
                // With no active viewport the setter returns before anything is stored, so the
                // value is dropped and isObjectSnapOn keeps its old state.
                sdViewport sdViewport = GetActiveViewport();
                if (sdViewport == null)
                {
                    return;
                }
                if (!value)
                {
                    // Turning snapping off also resets the snap type to none, so turning it back
                    // on does not bring back the earlier snap modes.
                    Osnap.snapType = OSnapType.none;
                }
                isObjectSnapOn = value;
                // The active viewport's snap buffer is rebuilt after every accepted change, so it
                // matches the new setting.
                sdViewport.RebuildSnapBuffer();
            }
        }
        /// <summary>
        /// ExpandableObjectConverter lets a property grid expand Osnap to show and edit its own
        /// properties.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter)), Category("Grid")]
        public sdObjectSnap Osnap
        {
            get
            {
                return objectSnap;
            }
            set
            {
                objectSnap = value;
            }
        }
        /// <summary>
        /// The grip size is stored in HatchSpacing; the attribute gives 5 only as the designer
        /// default and does not set the field.
        /// </summary>
        [DefaultValue(5f), Category("Grid")]
        public float GripSize
        {
            get
            {
                return HatchSpacing;
            }
            set
            {
                HatchSpacing = value;
            }
        }
    }
}
