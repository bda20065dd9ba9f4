/*
 * Holds the drawing area's state fields and a few flag-backed properties, and provides solid
 * subtraction. The public subtract calls build an operand list and pass it to ApplyBooleanCore.
 * That method makes sure a face list exists and runs ExecuteBoolean with the operation fixed to
 * Subtract. A non-null result is then registered through AddObject or AttachEntity, and a null
 * result is returned without registering anything. TrySubtractInPlace and SplitSolids run the
 * lower-level steps themselves: rebuild indices, tag the solids, compute and process interference
 * pairs into a scratch solid, move the scratch faces into solid A, rebuild its topology and
 * validate it. Backups on both operands are restored or disposed depending on the outcome.
 */
using norvoTia;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using GuideSnapping;
using norvoTia.Hatch;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.Professional.Misc;
using norvoTia.Professional.Shader;
using norvoTia.SymbolTable;
using norvoTia.SymbolTable.Collections;
using norvoTia.Time;
using norvoTia.Tools;
using norvoTia.Utility;
using norvoTia.View;
using norvoTia.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using App.Solids.Csg;
using Culling;
using DimensionNumbering;
using NorvoTia.RubberBand;
using Helpers;
using Rendering;
using TemporaryObjects;
using TextBoundsCache;
using UndoHistory;
using ObjectListRat = norvoTia.Objects.Solid.ObjectListRat;
using sd3dSolid = norvoTia.Objects.Solid.sd3dSolid;
using sdInterectPairRat = norvoTia.Objects.Solid.sdInterectPairRat;

namespace norvoTia.Main
{
    [Serializable]
    [LicenseProvider(typeof(LicenseKeys.LicenseKeyProvider))]
    public partial class sdDrawArea : IDrawArea
    {
        internal bool IsInitialized;
        internal VirtualTrackBall TrackBall;
        private bool showViewCube;
        private Point2D ScreenOrigin;
        private bool OverlayEnabled;
        private OverlayItem OverlayItem;
        private bool isPanning;
        /// <summary>
        /// Backing flag read by the IsLicense property; nothing in this file sets it.
        /// </summary>
        private bool HideLabel;
        private bool isLoaded;
        internal bool IsModified;
        internal bool IsSelecting;
        internal int ViewportIndex;
        internal int ToolIndex;
        /// <summary>
        /// Backing flag for the RealtimeUpdate property, despite its name.
        /// </summary>
        private bool SnapOnRedraw;
        public NaviBox naviBox;
        private ObjectChangedHandler navigationHandler;
        private ViewChangedHandler viewChanged;
        private GenericEventHandler panHandler;
        private MouseDownEventHandler mouseDownHandler;
        private MouseMoveEventHandler mouseMoveHandler;
        private MouseUpEventHandler mouseUpHandler;
        private GetMaxMinWinHandler MaxMinWinHandler;
        private DrawSimplifyEventHandler drawSimplifyHandler;
        private GetLODScaleEventHandler lodScaleHandler;
        private GetPrintMaxMinWinHandler PrintMaxMinWinHandler;
        private DrawOSnapBeforeEventHandler OSnapBeforeEventHandler;
        private DrawBeforeEventHandler drawBeforeHandler;
        private DrawAfterEventHandler drawAfterHandler;
        private DrawOverlayEventHandler drawOverlayHandler;
        private AddObjectEventHandler addObjectHandler;
        private RemoveObjEventHandler removeObjectHandler;
        private AfterAddObjectEventHandler afterAddObjectHandler;
        private AfterNewDocumentEventHandler afterNewDocumentHandler;
        private PolarToolTipEventHandler polarToolTipHandler;
        internal TextBoundsCache2 DrawState;
        private sdFilterObject FilterObject;
        private bool applyActiveFilter;
        internal int selectionCount;
        internal bool IsRedrawPending;
        internal DateTime lastRedrawTime;
        internal DateTime lastMoveTime;
        private bool antiAliasLine;
        private bool IsActive;
        internal bool IsZoomed;
        private List<string> PendingNames;
        /// <summary>
        /// Static, so it is shared by every sdDrawArea instance rather than held per drawing area.
        /// </summary>
        internal static Hashtable PendingLinks;
        internal sdTextStyle DefaultTextStyle;
        private sdBitTextStyle currentBitTextStyle;
        internal bool IsDimensioning;
        internal bool IsPrinting;
        private bool isSuspended;
        /// <summary>
        /// Static flag shared by all drawing areas; it is public, so code outside the class can
        /// also change it.
        /// </summary>
        public static bool XORMode;
        internal ArrayList LegacyItems;
        internal List<string> StringItems;
        internal bool cullingEnabled;
        private sdGround Ground2;
        internal List<sdGround> Grounds;
        private bool AllowRedraw;
        private string LastCommand2;
        private bool SnapEnabled;
        private SpatialIndexer SelectionModel;
        private bool isOrtho;
        internal ViewHistory.CommandHandler Document;
        private int cursorStyle;
        internal Hashtable PropertyTable;
        internal bool IsSnapEnabled;
        private bool isEditing;
        private bool ShowCursor;
        private string StatusText;
        internal ObjectBuffer EventRouter;
        internal bool drawOSnapObject;
        private bool isGridVisible;
        private sdBox BoundingBox2;
        internal PrintDisplay printDisplay;
        private int activeSpaceView;
        private DocumentInternal document;
        private bool useAxis3D;
        private TimerHandler animationTimer;
        private int XorIndex;
        private sdMatrix CurrentMatrix;
        internal bool needsRegen;
        internal sdSelection selection;
        internal sdMLineStyles MlineStyles;
        internal DimensionLabelManager dimensionLabels;
        internal bool IsDrawingBlocked;
        internal List<sdBase> Objects;
        internal UndoManager UndoManager;
        internal SceneRenderer Highlighter;
        private Hashtable symbolMap;
        private string Title;
        internal IUserControl userControl;
        internal IntPtr hostHandle;
        private RubberXor RubberBand;
        private sdObjectSnap objectSnap;
        internal sdObjectSnap ObjectSnap2;
        internal bool IsPanActive;
        private Point3D WorldOrigin;
        internal LineWeightEnum LineWeight;
        internal double zoomFactor;
        internal double viewCenterX;
        internal double CrossHairSize;
        internal double PickBoxSize;
        private string PromptText;
        internal List<RubberBandTool> DirtyItems;
        private sdTextureManager textureManager;
        private List<sdBase> loadedObjects;
        private bool IsAutoScale;
        private EnumLineType currentLineType;
        private bool isCommandActive;
        private double savedScale;
        private bool isPolarEnabled;
        private ViewNavigation previousNavigation;
        private sdWindowSelectionRect windowSelectionRect;
        internal sdMLineStyle currentMultiLineStyle;
        private bool isOrbiting;
        private bool isWalking;
        private bool ResetNavigationPending;
        private sdInterpreter CommandInterpreter;
        private bool ZoomInward;
        private bool IsRegenLocked;
        private sdPolar polarTracker;
        private sdCursor cursor;
        private bool isCursorVisible;
        private bool IsPanEnabled2;
        internal sdOwnCursor ArrowCursor;
        internal sdOwnCursor CustomCursor;
        internal sdOwnCursor PanCursor;
        private bool isBackgroundSet;
        private sdBackGroundColor backgroundColor;
        internal bool BoundsDirty;
        private GuideSnapper FrameNotifierField;
        internal RubberBandTool activeDimension;
        private Point3D LastPickPoint;
        private bool isCameraLocked;
        private Point3D[] clipCorners;
        private bool IsSnapped;
        private bool IsGridVisible;
        private bool IsOrbitEnabled;
        private bool IsSelectionEnabled;
        private bool IsDragEnabled;
        private bool isObjectSnapOn;
        internal sdHatchPatterns HatchPatternTable;
        internal sdBlocks BlockTable;
        /// <summary>
        /// TrySubtractInPlace removes a consumed operand solid from this list when that operand is
        /// not kept.
        /// </summary>
        internal List<sdBase> Objects2;
        internal List<sdBase> hiddenEntities;
        internal List<sdBase> deletedEntities;
        internal bool IsLayoutActive;
        internal List<sdViewport> Layouts;
        internal List<sdViewport> Viewports;
        internal ArrayList pendingCommands;
        internal bool IsBackViewDrawn;
        internal sdSelection selections;
        internal int ScaleX;
        internal int ClientHeight;
        internal Point3D LastViewPoint;
        internal Point3D LastWorldPoint;
        internal Point2D LastScreenPoint;
        internal Point2D ScreenAnchor;
        internal int ActiveViewPosition;
        private ViewMode viewMode;
        internal ViewNavigation NavigationMode;
        private sdDimStyles DimStyleTable;
        internal sdTextStyles defaultTextStyles;
        internal sdTextStyles TextStyleTable;
        internal sdBitTextStyles BitmapFontTable;
        internal sdBitTextStyles defaultBitTextStyles;
        internal bool IsVertexOn;
        internal bool IsSmoothing;
        internal bool IsShadedOn;
        internal bool IsGouraudOn;
        private float HatchSpacing;
        private sdLayer CurrentLayer;
        internal sdColor CurrentColor;
        private string currentFontName;
        private float CurrentLineWidth;
        private sdTextStyle CurrentTextStyle;
        private double CurrentTextHeight;
        private sdLineType CurrentLineType;
        private sdLayers LayerTable;
        private Point3D DisplayOrigin;
        internal bool[] drawingStates;
        internal DrawStateHolder.DragModeType DragMode;
        internal sdVertex hoverVertex;
        internal DrawToolType ActiveToolType;
        internal sdTool[] Tools;
        internal RenderCache pageSetup;
        internal RendererInterpreter rendererInterpreter;
        internal RenderCache RenderCache;
        internal sdClipPlanes clipPlanes;
        internal IRenderer Renderer;
        private sdRenderMisc renderMisc;
        private Point3D PickPoint;
        private double SnapDistance;
        private DateTime lastUpdateTime;
        private DateTime lastSaveTime;
        private int ResolutionLevel;
        private bool isPixelPointSize;
        internal double PointSizeValue;
        internal Color backColor;
        private int PointStyleValue;
        internal bool ShowHatch;
        internal bool IsMatrixDirty;
        internal RenderMode.ToolHandler toolHandler;
        internal RenderMode.ToolHandler activeToolHandler;
        private sdGlobalVisualProperty visualProperty;
        private double LineScale;
        private sdLight[] lights;
        private bool regenHColor;
        private sdCamera camera2;
        private List<sdLineType> LineTypeList;
        private sdHatchPattern CurrentHatchPattern;
        internal string CurrentLayerName;
        private sdDimStyle CurrentDimStyle;
        private TextJustification CurrentJustification;
        private TextHoriJustification CurrentHorizontalJustification;
        private TextVertJustification CurrentVerticalJustification;
        private sdBitTextStyle CurrentBitmapFont;
        private sdLineTypes LineTypeTable;
        internal IMeasureString measureString;
        private int[] DefaultColorIndices;
        private TimeGetTimeObj DisplayTimer;
        internal List<sdSelectBase> SelectionList;
        internal bool IsDirectRender;
        internal bool isTextEditing;
        internal bool isEditingMode;
        internal ShaderShaded shadedShader;
        internal ShaderQuadDepth quadDepthShader;
        internal ShaderShadow shadowShader;
        internal ShaderQuad quadShader;
        internal ShaderNormal normalShader;
        internal ShaderDepth depthShader;
        internal bool isShaderEnabled;
        /// <summary>
        /// Static cache shared across every sdDrawArea instance.
        /// </summary>
        internal static Hashtable ObjectCache;
        private int AnimationDuration;
        internal AnimateOrientation animateOrientation;
        private int animationStep;
        internal float DefaultLineWidth;
        private double ZoomRate;
        private float OrbitSpeed;
        private float DampingFactor;
        internal Point3D orbitCenter;
        internal int errorCode;
        private bool isFileLocked;
        internal int retryCount;
        internal bool isHardwareAccelerated;
        internal bool FilterByType;
        internal int textureCount;
        internal bool IsExporting;
        private bool isMirrored;
        private double FieldOfView;
        private bool IsFlyNavigating;
        private bool IsPanEnabled;
        internal sdPortionImage PortionImage;
        private bool IsRubberbandRedrawing;
        internal bool IsClipped;
        internal Point2D CursorPosition;
        internal sdMouseEventArgs lastMouseArgs;
        private int clickCount;
        private bool IsPerspective;
        private bool drawPointsMode;
        private bool isKeyHeld;
        private bool drawTextOnly;
        private bool isShiftPressed;
        private bool isAltPressed;
        private bool NeedsLayoutUpdate;
        private int LayoutIndex;
        private bool IsAnimating2;
        private int RedrawMode;
        private bool IsInitialized2;
        private int frameCount;
        internal bool IsDrawingOverlay;
        private sdText LabelText;
        private bool showUCSIcon;

        public bool ShowUCSIcon
        {
            get { return showUCSIcon; }
            set { showUCSIcon = value; }
        }

        public bool ShowViewCube
        {
            get { return showViewCube; }
            set { showViewCube = value; }
        }

        /// <summary>
        /// Reads and writes the SnapOnRedraw field.
        /// </summary>
        public bool RealtimeUpdate
        {
            get { return SnapOnRedraw; }
            set { SnapOnRedraw = value; }
        }

        /// <summary>
        /// Read-only here, so its value can only change from inside the class.
        /// </summary>
        public bool IsLicense
        {
            get { return HideLabel; }
        }

        /// <summary>
        /// Subtracts pB from pA and registers the result with AddObject. Passing null lets
        /// ApplyBooleanCore create a fresh face list. On failure it returns null and adds nothing.
        /// </summary>
        public sd3dSolid AddSolidOpSubtract(sd3dSolid pA, sd3dSolid pB, bool KeepA = false, bool KeepB = false)
        {
            return SubtractSolids(pA, pB, KeepA, KeepB, null);
        }

        /// <summary>
        /// Wraps solidB in a one-element operand list so the single-operand call can share the
        /// multi-operand core. Post-processing is always requested. Only a non-null result is added
        /// to the drawing.
        /// </summary>
        internal sd3dSolid SubtractSolids(sd3dSolid solidA, sd3dSolid solidB, bool keepA, bool keepB, ObjectListRat faceList)
        {
            List<sd3dSolid> operands = new List<sd3dSolid>();
            operands.Add(solidB);
            TimeGetTimeObj timer = new TimeGetTimeObj();
            timer.GetBeginTime();
            sd3dSolid result = ApplyBooleanCore(solidA, operands, keepA, keepB, faceList, true);
            timer.GetEndTime();
            // A failed boolean returns null here, so callers must check for null before using the
            // result.
            if (result == null)
            {
                return null;
            }
            AddObject(result);
            return result;
        }

        /// <summary>
        /// Multi-operand variant that starts without a caller face list; the core creates one.
        /// </summary>
        internal sd3dSolid ApplyBooleanAndAdd(sd3dSolid solidA, List<sd3dSolid> operands, bool keepA, bool keepB)
        {
            return ApplyBooleanAndAddCore(solidA, operands, keepA, keepB, null);
        }

        /// <summary>
        /// Same flow as SubtractSolids, but it takes the operand list as given, so several solids
        /// can be subtracted from solidA in one call.
        /// </summary>
        internal sd3dSolid ApplyBooleanAndAddCore(sd3dSolid solidA, List<sd3dSolid> operands, bool keepA, bool keepB, ObjectListRat faceList)
        {
            sd3dSolid result = ApplyBooleanCore(solidA, operands, keepA, keepB, faceList, true);
            if (result == null)
            {
                return null;
            }
            AddObject(result);
            return result;
        }

        /// <summary>
        /// Runs the subtraction without adding the result to the drawing and lets the caller choose
        /// whether post-processing runs. Registering the result is left to the caller.
        /// </summary>
        internal sd3dSolid ApplyBoolean(sd3dSolid solidA, List<sd3dSolid> operands, bool keepA, bool keepB, bool postProcess)
        {
            return ApplyBooleanCore(solidA, operands, keepA, keepB, null, postProcess);
        }

        /// <summary>
        /// Every path in this file reaches ExecuteBoolean through here, and the operation is always
        /// Subtract whatever the caller passes.
        /// </summary>
        internal sd3dSolid ApplyBooleanCore(sd3dSolid solidA, List<sd3dSolid> operands, bool keepA, bool keepB, ObjectListRat faceList, bool postProcess)
        {
            // Guarantees ExecuteBoolean always receives a list. A list the caller supplies is
            // passed through unchanged, so the caller can inspect it afterwards.
            if (faceList == null)
            {
                faceList = new ObjectListRat();
            }
            return ExecuteBoolean(solidA, operands, BooleanOperations.BooleanOperation2.Subtract, keepA, keepB, faceList, postProcess);
        }

        /// <summary>
        /// Same subtraction as AddSolidOpSubtract, except that the result is registered through
        /// AttachEntity instead of AddObject.
        /// </summary>
        public sd3dSolid CreateSolidOpSubtract(sd3dSolid pA, sd3dSolid pB, bool KeepA = false, bool KeepB = false)
        {
            return SubtractSolidsAndAttach(pA, pB, KeepA, KeepB, null);
        }

        internal sd3dSolid SubtractSolidsAndAttach(sd3dSolid solidA, sd3dSolid solidB, bool keepA, bool keepB, ObjectListRat faceList)
        {
            List<sd3dSolid> operands = new List<sd3dSolid>();
            operands.Add(solidB);
            sd3dSolid result = ApplyBooleanCore(solidA, operands, keepA, keepB, faceList, true);
            if (result == null)
            {
                return null;
            }
            AttachEntity(result);
            return result;
        }

        /// <summary>
        /// Returns null when interference processing or validation fails. It returns an empty list
        /// when solidA ends up with no faces, and otherwise a one-element list holding a copy of
        /// solidA. solidA itself is modified, because the scratch faces are moved into it.
        /// </summary>
        private List<sd3dSolid> SplitSolids(sd3dSolid solidA, sd3dSolid solidB)
        {
            sd3dSolid scratch = new sd3dSolid();
            // Indices are rebuilt on both operands before the interference pairs are computed from
            // them.
            solidA.RebuildIndices();
            solidB.RebuildIndices();
            // Tags the two operands and the scratch solid with three distinct Kind values before
            // pairing begins.
            solidA.Kind = 10;
            solidB.Kind = 11;
            scratch.Kind = 12;
            List<sdInterectPairRat> pairs = new List<sdInterectPairRat>();
            ObjectListRat faceList = new ObjectListRat();
            ComputeInterferencePairs(pairs, solidA, solidB, faceList);
            List<sd3dSolid> list = new List<sd3dSolid>();
            // On this early failure no backups are restored, and solidB is left as processing left
            // it.
            if (!ProcessInterferencePairs(pairs, solidA, solidB, scratch, faceList, BooleanOperations.BooleanOperation2.Subtract))
            {
                return null;
            }
            // With no collected faces and an empty scratch solid the operands did not interfere,
            // so an unchanged copy of solidA is the whole result.
            if (faceList.Faces.Count == 0 && scratch.Faces.Count == 0)
            {
                sd3dSolid copy = solidA.Clone2();
                list.Add(copy);
                return list;
            }
            // The scratch faces are merged into solidA, and its topology is rebuilt both before
            // and after the face data is cleared. Keep this order when changing the sequence.
            scratch.MoveFacesTo(solidA);
            solidA.RebuildTopology();
            faceList.ClearFaceData();
            solidA.RebuildTopology();
            if (!solidA.ValidateSolid(faceList))
            {
                // Only the scratch geometry is cleared on validation failure; solidA keeps the
                // merged faces.
                scratch.ClearGeometry();
                return null;
            }
            // The subtraction removed everything from solidA, so solidB is restored and an empty
            // list signals that no solid remains.
            if (solidA.Faces.Count == 0)
            {
                solidB.RestoreBackup();
                return list;
            }
            // The copy method depends on whether face data remained after validation: Clone when
            // there is some, Clone2 when there is none.
            if (faceList.Faces.Count > 0)
            {
                list.Add((solidA.Clone() as sd3dSolid));
            }
            else
            {
                sd3dSolid copy2 = solidA.Clone2();
                list.Add(copy2);
            }
            // solidB is restored from its backup, so in this method it is never consumed.
            solidB.RestoreBackup();
            scratch.Dispose();
            return list;
        }

        /// <summary>
        /// Subtracts solidB from solidA in place. It returns true when the subtraction succeeded or
        /// was not needed. It returns false when processing fails, or when validation fails, in
        /// which case both backups are restored first.
        /// </summary>
        internal bool TrySubtractInPlace(sd3dSolid solidA, sd3dSolid solidB, bool keepB, ObjectListRat faceList)
        {
            // Quick rejection test. For example, centers 10 apart with radii 3 and 4 give 10 > 7,
            // so the solids cannot touch and true is returned without any change to either solid.
            if (solidA.MiddlePt.Distance(solidB.MiddlePt) > solidA.BoundingSphereRadius + solidB.BoundingSphereRadius)
            {
                return true;
            }
            // Pending transforms are applied before indices are rebuilt, so that pairing uses each
            // solid's current placement.
            solidA.ApplyPendingTransform();
            solidB.ApplyPendingTransform();
            if (faceList == null)
            {
                faceList = new ObjectListRat();
            }
            sd3dSolid scratch = new sd3dSolid();
            solidA.RebuildIndices();
            solidB.RebuildIndices();
            solidA.Kind = 10;
            solidB.Kind = 11;
            scratch.Kind = 12;
            // State on both operands is reset before pairing begins.
            solidA.ResetState();
            solidB.ResetState();
            List<sdInterectPairRat> list = new List<sdInterectPairRat>();
            // The caller's list is not passed to pairing directly; a new ObjectListRat is built
            // from it.
            ObjectListRat workList = new ObjectListRat(faceList);
            ComputeInterferencePairs(list, solidA, solidB, workList);
            // A false result returns immediately, and no backups are restored or disposed on this
            // path.
            if (!ProcessInterferencePairs(list, solidA, solidB, scratch, workList, BooleanOperations.BooleanOperation2.Subtract))
            {
                return false;
            }
            // There was no interference, so solidA is left unchanged. solidB is restored only if
            // it is being kept, and both backups are then disposed.
            if (workList.Faces.Count == 0 && scratch.Faces.Count == 0)
            {
                if (keepB)
                {
                    solidB.RestoreBackup();
                }
                solidB.DisposeBackup();
                solidA.DisposeBackup();
                return true;
            }
            scratch.MoveFacesTo(solidA);
            solidA.RebuildTopology();
            workList.ClearFaceData();
            solidA.RebuildTopology();
            // On validation failure both operands are rolled back from their backups.
            if (!solidA.ValidateSolid(workList))
            {
                solidA.RestoreBackup();
                solidB.RestoreBackup();
                return false;
            }
            // From here solidA's new geometry is final, so its backup and the scratch solid are no
            // longer needed.
            solidA.DisposeBackup();
            scratch.ClearAndDeleteFile(true);
            // A consumed solidB is cleared and also taken out of Objects2. A kept solidB is
            // restored to its pre-operation state.
            if (!keepB)
            {
                solidB.ClearAndDeleteFile(true);
                Objects2.Remove(solidB);
            }
            else
            {
                solidB.RestoreBackup();
            }
            // solidA is passed as both left operand and target. This relies on SetBooleanResult
            // reading the left data before it overwrites the target.
            SetBooleanResult(solidA, solidB, solidA, BooleanOperations.BooleanOperation2.Subtract);
            return true;
        }

        /// <summary>
        /// Records a Left/Right node built from the operands' AuxiliaryData on the target. If
        /// either operand has no AuxiliaryData, the target's AuxiliaryData is set to null, so a
        /// history is kept only when both sides had one.
        /// </summary>
        private void SetBooleanResult(sd3dSolid left, sd3dSolid right, sd3dSolid target, BooleanOperations.BooleanOperation2 operation)
        {
            SolidNode node = new SolidNode();
            // node.Left is captured before target.AuxiliaryData is replaced. This matters when
            // target and left are the same solid.
            node.Left = left.AuxiliaryData;
            node.Right = right.AuxiliaryData;
            target.AuxiliaryData = node;
            target.AuxiliaryData.Operation = operation;
            if (node.Left == null || node.Right == null)
            {
                target.AuxiliaryData = null;
            }
        }

        /// <summary>
        /// Returns TryIntersectInPlace's result directly, using a fresh scratch solid and false for
        /// its sixth argument. Any changes that call makes to the operands remain.
        /// </summary>
        internal bool CheckSolidIntersection(sd3dSolid solidA, sd3dSolid solidB, bool keepA, bool keepB, ObjectListRat faceList)
        {
            sd3dSolid scratch = new sd3dSolid();
            if (TryIntersectInPlace(solidA, solidB, scratch, keepA, keepB, false, faceList))
            {
                return true;
            }
            return false;
        }
    }
}
