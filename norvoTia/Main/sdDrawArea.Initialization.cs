/*
 * Sets up the drawing area's rendering and its default drawing state. AttachRenderer or
 * AttachRendererToDC stores a renderer and builds clip plane 0 before InitializeDrawingState runs,
 * because that method passes Renderer into its helpers and sets its default line type.
 * InitializeDrawingState rebuilds the entity lists and the default tables (line types, layers,
 * text and bitmap fonts, dimension style, hatches), then the lights and the shaders. Shaders are
 * read from embedded resources through GetFileStream. RecreateRenderContexts rebuilds the render
 * contexts and fonts of an existing drawing and refinishes its geometry. MergeSymbolTables copies
 * another drawing's tables in and removes the merged entries from that drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using norvoTia.External.Rendering;
using GuideSnapping;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.Professional.Misc;
using norvoTia.Diagnostics;
using norvoTia.SymbolTable.Collections;
using norvoTia.SymbolTable;
using norvoTia.Constants;
using norvoTia.Visual;
using norvoTia.Objects;
using Gl = OpenGl.Gl;
using OpenGl;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using System.ComponentModel.Design;
using System.Numerics;
using System.Management;
using norvoTia.External;
using norvoTia.View;
using norvoTia.Hatch;
using norvoTia.Professional.Shader;
using UndoHistory;
using Helpers;
using Rendering;
using TextBoundsCache;
using ArrowSymbols.Secondary;
using Grips;
using NorvoTia.RubberBand;

namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Rebuilds rendering for a drawing that already holds content, and does nothing when no
        /// renderer is attached. It destroys the old contexts, reinitializes them with the default
        /// text style, gives the current bitmap text style a size-20 font and rebuilds the fonts.
        /// Only after that does it complete every block and finish the geometry of each entity in
        /// Objects2, so that this work runs against the new contexts and fonts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RecreateRenderContexts()
        {
            if (Renderer == null) return;
            Renderer.DestroyContexts();

            DefaultTextStyle.CurrentFont = new sdFont("Tahoma", 10);
            this.Renderer.InitializeRender(this, DefaultTextStyle);

            currentBitTextStyle.currentFont = new sdFont("Tahoma", 20);
            RebuildFonts();

            Blocks.CompleteAll();
            for (int ik = 0; ik < Objects2.Count; ik++)
            {
                // Only Objects2 is walked here; hiddenEntities, deletedEntities and the other
                // entity lists are not touched.
                Objects2[ik].FinishGeometry();
            }
        }
        /// <summary>
        /// Binds a renderer and sets up clip planes. The full default drawing state is built only
        /// when initializeDrawing is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AttachRenderer(bool initializeDrawing, IRenderer mainRenderer)
        {
            Renderer = mainRenderer;
            DefaultTextStyle.CurrentFont = new sdFont("Tahoma", 10);
            this.Renderer.InitializeRender(this, DefaultTextStyle);

            // isEditingMode is true only when the renderer reports the paletted-texture extension.
            isEditingMode = Renderer.IsExtensionSupported("GL_EXT_paletted_texture");

            // The version string must parse as one invariant-culture number, or it is replaced.
            // For example "2.1" is kept, while "4.6.0" or a null value throws and becomes "1.0".
            try { double Dim = double.Parse(Renderer.GlVersion, System.Globalization.CultureInfo.InvariantCulture); }
            catch { Renderer.GlVersion = "1.0"; }

            clipPlanes = new sdClipPlanes(Renderer);

            sdClipPlane clip = clipPlanes.GetClipPlane(0);
            // All three points have x = 0, so clip plane 0 becomes the plane x = 0.
            clip.GetPlane().Set(new Point3D(0, 0, 0), new Point3D(0, 0, 10), new Point3D(0, 10, 10));

            if (initializeDrawing == true)//Default layers initialization
            {
                InitializeDrawingState();
            }
        }
        /// <summary>
        /// Differs from AttachRenderer in three ways: it binds the renderer to this control with
        /// AssignDC instead of InitializeRender, sets no default font, and skips the version check.
        /// It then always builds the full default drawing state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AttachRendererToDC(IRenderer mainRenderer)
        {
            Renderer = mainRenderer;
            Renderer.AssignDC(this);

            clipPlanes = new sdClipPlanes(Renderer);

            sdClipPlane clip = clipPlanes.GetClipPlane(0);
            clip.GetPlane().Set(new Point3D(0, 0, 0), new Point3D(0, 0, 10), new Point3D(0, 10, 10));

            InitializeDrawingState();
        }
        /// <summary>
        /// Copies every symbol table from source into this drawing, then strips from source the
        /// entries this drawing now holds, so source keeps only what was not merged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MergeSymbolTables(sdDrawArea source)
        {
            //Line Types
            LineTypes.CopyFrom(source.LineTypes);

            //Layer
            this.Layers.CopyFrom(source.Layers);

            //Text Styles
            TextStyles.CopyFrom(source.TextStyles);

            //Font of bitmaps
            FontBitmapList.CopyFrom(source.FontBitmapList);

            //Dimension Styles
            DimStyles.CopyFrom(source.DimStyles);

            //HatchPatterns
            HatchPatterns.CopyFrom(source.HatchPatterns);

            //Blocks
            Blocks.MergeFrom(source.Blocks);

            // Multiline styles are copied like the other tables. Blocks alone use MergeFrom.
            MLineTypes.CopyFrom(source.MLineTypes);

            /////// REMOVING SYMBOLS FROM PERSISTENT LISTS ////////
            //LineType in Line Types
            for (int i = source.LineTypes.LineTypeList.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so that RemoveAt does not shift entries that have not
                // been checked yet. A source line type is dropped when this drawing has one with
                // the same DisplayName.
                if (LineTypes.Find(source.LineTypes.LineTypeList[i].DisplayName) != null)
                    source.LineTypes.LineTypeList.RemoveAt(i);
            }
            //Layers
            IDictionaryEnumerator enm1 = Layers.Layers.GetEnumerator();
            // Walks every layer this drawing now holds, both the ones it had before and the ones
            // just copied in.
            while (enm1.MoveNext())
            {
                // The name is lowercased before it is compared with the string-table entry, so the
                // kept layer matches whatever its case.
                sdLayer LayerAdd = enm1.Value as sdLayer;
                // Layer "0" is never removed from source. Every other layer of this drawing is.
                if (LayerAdd.layerName.ToLower() != Resources.StringTable.GetString2(3172))
                    source.Layers.Remove(LayerAdd);
            }

            //Text Styles
            for (int i = 0; i < TextStyles.FontStyles.Count; i++)
            {
                // Text styles, bitmap fonts, dimension styles and hatch patterns are removed from
                // source by passing this drawing's instance. Line types and multiline styles, by
                // contrast, are matched by name.
                sdTextStyle TextStyleAdd = this.TextStyles.styles[i];
                source.TextStyles.styles.Remove(TextStyleAdd);
            }

            //Font of bitmaps
            for (int i = 0; i < this.FontBitmapList.FontStyles.Count; i++)
            {
                sdBitTextStyle BitmapAdd = this.FontBitmapList.Styles[i];
                source.FontBitmapList.Styles.Remove(BitmapAdd);
            }
            //Dimension styles
            for (int i = 0; i < this.DimStyles.DimStyleList1.Count; i++)
            {
                sdDimStyle DimAdd = this.DimStyles.DimStyleList1[i];
                source.DimStyles.Remove(DimAdd);
            }
            //Hatch Patterns
            for (int i = 0; i < this.HatchPatterns.hatchPatternList.Count; i++)
            {
                sdHatchPattern hatchAdd = this.HatchPatterns.hatchPatternList[i];
                source.HatchPatterns.hatchPatternList.Remove(hatchAdd);
            }
            //Blocks
            enm1 = this.Blocks.Blocks.GetEnumerator();
            while (enm1.MoveNext())
            {
                sdBlock BlockAdd = enm1.Value as sdBlock;
                // Blocks are removed from source by name, not by reference.
                source.Blocks.Blocks.Remove(BlockAdd.Name);
            }
            //Multiline
            for (int i = source.MLineTypes.MLineStyles.Count - 1; i >= 0; i--)
            {
                // Backwards for the same reason as the line-type loop. Here the match is on the
                // Style name.
                if (this.MLineTypes.Find(source.MLineTypes.MLineStyles[i].Style) != null)
                    source.MLineTypes.MLineStyles.RemoveAt(i);
            }
        }
        /// <summary>
        /// Returns the main viewport first, then the views from GetViewList. Viewports must hold at
        /// least one entry, or the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sdViewport> GetAllViewports()
        {
            List<sdViewport> vps = new List<sdViewport>();
            vps.Add(Viewports[0]);
            vps.AddRange(GetViewList());
            return vps;
        }
        #region Default Layers Initialization

        /// <summary>
        /// Rebuilds the full default state. Every entity list, the undo manager, the symbol map and
        /// the tables are replaced, so calling it again discards whatever the drawing held. The
        /// nested blocks below only group statements and run straight through in order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InitializeDrawingState()
        {
            // Asks for the view cube to be recalculated on the next render.
            RenderGraphic.ReCalculateViewCube = true;

            renderer = new sdRenderMisc(Renderer);

            backgroundColor = new sdBackGroundColor(this);
            OverlayItem = new OverlayItem(this);

            DrawState = new TextBoundsCache2();
            SnapEnabled = false;
            MlineStyles = new sdMLineStyles();
            SetCursorObject(new sdCursor(this));
            CurrentMatrix = new sdMatrix();
            camera2 = new sdCamera(userControl);
            objectSnap = new sdObjectSnap(this);
            ObjectSnap2 = new sdObjectSnap(this);
            HatchPatternTable = new sdHatchPatterns(this);
            BlockTable = new sdBlocks(this);
            #region //// REGENERATION LISTS ////
            // All regeneration and entity lists start empty here.
            Objects2 = new List<sdBase>();
            hiddenEntities = new List<sdBase>();
            deletedEntities = new List<sdBase>();
            Viewports = new List<sdViewport>();
            Layouts = new List<sdViewport>();
            pendingCommands = new ArrayList();
            Objects = new List<sdBase>();
            #endregion
            UndoManager = new UndoManager();
            symbolMap = new Hashtable();
            windowSelectionRect = new sdWindowSelectionRect();
            loadedObjects = new List<sdBase>();

            #region // initialization of color ID's //
            // gcolorID is static, so resetting it to three zeros affects every selectable object
            // in the process, not only this drawing.
            sdSelectBase.gcolorID = new int[3];
            sdSelectBase.gcolorID[0] = 0;
            sdSelectBase.gcolorID[1] = 0;
            sdSelectBase.gcolorID[2] = 0;
            #endregion

            TextureMng = new sdTextureManager(this);
            RenderCache = new RenderCache(this);
            pageSetup = new RenderCache(this);
            Highlighter = new SceneRenderer(this);
            RubberBand = new RubberXor(this);
            Title = System.Environment.CurrentDirectory;
            TextStyleTable = new sdTextStyles(false, this);
            defaultTextStyles = new sdTextStyles(false, this);
            BitmapFontTable = new sdBitTextStyles(true, this);
            ScaleX = Width; ClientHeight = Height;
            selection = Selections;
            AddViewport(0, 0, 1, 1);
            SetProjection("perspective");
            NavigationMode = ViewNavigation.NONE;
            InitializeTools();
            // The array is sized by the NumberOfState member, so each state has a slot, and every
            // slot starts false.
            drawingStates = new bool[(int)DrawingState.NumberOfState];
            drawingStates[(int)DrawingState.DrawSelectObjectOnly] = false;
            Selections = new sdSelection(this);
            activeToolHandler = RenderMode.ToolHandler.Select;

            #region Commands

            // This depends on InitializeTools, a few lines up, having filled Tools.
            Tools[(int)DrawToolType.Paste].Initialize(this);

            #endregion

            #region Initialize Line Types
            LineTypeTable = new sdLineTypes(this);
            // add Linetypes
            sdLineType linetype = LineTypes.Add(Resources.StringTable.GetString2(20038)); linetype.IsAdaptive = true;
            // In these patterns positive values are dash lengths, negative values are gaps and 0
            // is a dot. So {0.5, -0.25} repeats a 0.5 dash followed by a 0.25 gap.
            linetype = LineTypes.Add("ACAD_ISO02W100", new double[] { 0.5, -0.25 });
            linetype = LineTypes.Add("ACAD_ISO03W100", new double[] { 0.5, -0.25, 0.5, -0.25, 0, -0.25 });
            linetype = LineTypes.Add("ACAD_ISO04W100", new double[] { 0.5, -0.5 });
            linetype = LineTypes.Add("ACAD_ISO05W100", new double[] { 0.25, -0.125, 0.25, -0.125, 0, -0.125 });
            linetype = LineTypes.Add("ACAD_ISO06W100", new double[] { 1.0, -0.5, 1.0, -0.5, 0, -0.5 });
            linetype = LineTypes.Add("ACAD_ISO07W100", new double[] { 1.25, -0.25, 0.25, -0.25 });
            linetype = LineTypes.Add("ACAD_ISO08W100", new double[] { 0.75, -0.125, 0.125, -0.125 });
            linetype = LineTypes.Add("ACAD_ISO09W100", new double[] { 2.50, -0.50, 0.50, -0.50 });
            linetype = LineTypes.Add("ACAD_ISO10W100", new double[] { 0.5, -0.25, 0, -0.25 });
            linetype = LineTypes.Add("ACAD_ISO11W100", new double[] { 0.4, -0.3, 0, -0.3 });
            linetype = LineTypes.Add("ACAD_ISO12W100", new double[] { 0.25, -0.125, 0, -0.125 });
            linetype = LineTypes.Add("ACAD_ISO13W100", new double[] { 0.3, -0.23, 0, -0.24, 0, -0.23 });
            linetype = LineTypes.Add("ACAD_ISO14W100", new double[] { 1.0, -0.50, 0, -0.50 });
            linetype = LineTypes.Add("ACAD_ISO15W100", new double[] { 0.25, -0.125 });
            linetype = LineTypes.Add("ACAD_ISO16W100", new double[] { 1, -0.5 });
            linetype = LineTypes.Add("ACAD_ISO17W100", new double[] { 0.5, -0.25, 0, -0.25, 0, -0.25 });
            linetype = LineTypes.Add("ACAD_ISO18W100", new double[] { 0.25, -0.125, 0, -0.125, 0, -0.125 });
            linetype = LineTypes.Add("ACAD_ISO19W100", new double[] { 1.0, -0.5, 0, -0.5, 0, -0.5 });
            linetype = LineTypes.Add("DOT", new double[] { 0, -0.25 });
            linetype = LineTypes.Add("ACAD_ISO20W100", new double[] { 0, -0.25, 0, -0.25, 0, -0.25, 0, -0.25 });
            linetype = LineTypes.Add("ACAD_ISO21W100", new double[] { 0, -0.125 });
            linetype = LineTypes.Add("BATTING", new double[] { 0.5, -0.5 });
            linetype = LineTypes.Add("DASH", new double[] { 0.25, -0.125 });
            linetype = LineTypes.Add("DASHDOT", new double[] { 0.125, -0.0625 });
            linetype = LineTypes.Add("ACAD_ISO01W100", new double[] { 0.5, -0.25 });
            linetype = LineTypes.Add("DASHED", new double[] { 0.5, -0.5 });
            linetype = LineTypes.Add("DASHDOTDOT", new double[] { 1.25, -0.25, 0.25, -0.25, 0.25, -0.25 });
            linetype = LineTypes.Add("DASHED2", new double[] { 0.625, -0.125, 0.125, -0.125, 0.125, -0.125 });
            linetype = LineTypes.Add("HIDDEN2", new double[] { 2.5, -0.5, 0.5, -0.5, 0.5, -0.5 });
            #endregion

            // LineTypeList is refilled with the same instances the table holds, in table order.
            LineTypeList.Clear();
            foreach (sdLineType LtAdd in LineTypes.LineTypeList)
            {
                LineTypeList.Add(LtAdd);
            }

            linetype = null; // initialize Line type of current line object
            // The renderer's user line type and CurrentLineType share entry 0 of the table, so at
            // least one line type must exist.
            Renderer.UserLineType = LineTypes.LineTypeList[0];
            CurrentLineType = LineTypes.LineTypeList[0];

            #region Layers
            LayerTable = new sdLayers(this);
            // Initialize current layer pointer
            CurrentLayer = Layers.Find(Resources.StringTable.GetString2(3172)); CurrentLayer.isPlottable = true;
            this.ActiveLineTypeStr = "by Layer"; ActiveLineWidth = 1.0f;
            #endregion

            #region Text styles
            CurrentColor = new sdColor(this);
            // Default line color is white and is resolved by layer.
            ActiveLineColor.RGBColor = Color.FromArgb(255, 255, 255);
            ActiveLineColor.ByColor = ByType.ByLayer;

            // The Standard text style is flagged for serialization and then taken as the active
            // text style.
            sdTextStyle TXAdd = TextStyles.Add("Standard", "Arial", CodePageEnum.ANSI_1200, 1.0, 0); TXAdd.IsSerializedFlag = true;
            {
                sdTextStyle TextStyleAdd = TextStyles.FontStyles[0]; ActiveTextStyle = TextStyleAdd;
                FontBitmapList.Add(new sdFont("모그2_15N", 15), "MOG215");
                // The second bitmap font becomes current and is then removed from FontStyles. It
                // stays current but is not listed, and the first bitmap font becomes the active
                // one.
                currentBitTextStyle = FontBitmapList.Add(new sdFont("모그2_15N", 16), "MOG216");
                FontBitmapList.FontStyles.Remove(currentBitTextStyle);
                {
                    ActiveBitmapFont = FontBitmapList.FontStyles[0];
                    DimStyleTable = new sdDimStyles(this);
                    // The arrow block is created before the Standard dimension style, whose two
                    // arrow block names are then set to it.
                    ArrowMarker.CreateArrowBlock(ConstantDefaultDimArrow, this, 1.0);
                    {
                        // The dimension style uses the Standard text style's Style value and a
                        // fixed text height.
                        sdDimStyle DimStyleAdd = DimStyles.Add("Standard", TextStyleAdd.Style);
                        DimStyleAdd.FixedTextHeight = true;
                        {
                            CurrentDimStyle = DimStyles.DimStyleList[0];
                            CurrentDimStyle.Dimblk1Name = ConstantDefaultDimArrow;
                            CurrentDimStyle.Dimblk2Name = ConstantDefaultDimArrow;
                            OrbitCtr = new Point3D(0, 0, 0);
                            Selections.LineType = EnumLineType.DASHED;
                            Polar = new sdPolar(this);
                            {
                                Point3DList P3l = new Point3DList();
                                P3l.Add(new Point3D(-5, 0, 0));
                                P3l.Add(new Point3D(-10, 5, 0));
                                P3l.Add(new Point3D(-15, 0, 0));
                                P3l.Add(new Point3D(-5, 0, 0));
                                backColor = Color.Black;
                                naviBox = new NaviBox(this);
                                naviBox.BuildNavigator();
                                try
                                {
                                    // The renderer gets the window size before the navigation view
                                    // is drawn. Any failure is logged and initialization carries
                                    // on.
                                    Renderer.WinHeight = ClientHeight; Renderer.WinWidth = ScaleX;
                                    ActiveView.DrawNorViewEx(Renderer);
                                }
                                catch (Exception ee) { BugLogger bugLogger = new BugLogger(ee); }
                                Lights = new sdLight[8];
                                {
                                    // All eight lights start at (10000, 10000, 10000) with their
                                    // own index. Only light 0 gets explicit ambient (0.2) and
                                    // specular and diffuse (0.5) RGBA values.
                                    for (int i = 0; i < 8; i++) { Lights[i] = new sdLight(new Point3D(10000, 10000, 10000), i, this); }
                                    Lights[0].PAmbient = new float[] { 0.2f, 0.2f, 0.2f, 1.0f };
                                    Lights[0].PSpecular = new float[] { 0.5f, 0.5f, 0.5f, 1.0f };
                                    Lights[0].PDiffuse = new float[] { 0.5f, 0.5f, 0.5f, 1.0f };
                                    Light0.CastLightFromCenter = true; Light0.Enable = true;
                                    // The Standard multiline style receives its default elements
                                    // through ActiveMLineStyle.
                                    currentMultiLineStyle = MlineStyles.Add("Standard");
                                    ActiveMLineStyle.AddDefaultElements();
                                    try
                                    {
                                        // If loading fails or leaves the list empty, the exception
                                        // is logged and CurrentHatchPattern is not set here.
                                        LoadHatchPatterns();
                                        CurrentHatchPattern = HatchPatterns.hatchPatternList[0];
                                    }
                                    catch (Exception ex) { BugLogger bugLogger = new BugLogger(ex); }
                                    visualProperty = new sdGlobalVisualProperty(this);
                                    GlobalVisualProperty.GetVisualStyle().Initialize();

#region //// XOR OBJECT SETTING ////
                                    // DirtyItems is cleared and then holds the rubber-band tool,
                                    // which owns the grip marker as an XOR object.
                                    DirtyItems.Clear();
                                    activeDimension = new RubberBandTool(this);
                                    DirtyItems.Add(activeDimension);
                                    {
                                        GripMarker gripMarker = new GripMarker(this);
                                        
                                        activeDimension.XorObjects.Add(gripMarker);
                                        FrameNotifierField = new GuideSnapper(this);

                                       // The ground list starts with the single Ground object.
                                       Grounds = new List<sdGround>();Grounds.Add(Ground);
                                        #region // SHADER //
                                        normalShader = new ShaderNormal();//Normal Shader
                                        depthShader = new ShaderDepth();
                                        quadShader = new ShaderQuad();
                                        quadDepthShader = new ShaderQuadDepth();
                                        shadowShader = new ShaderShadow();
                                        shadedShader = new ShaderShaded();
                                        // Each shader is loaded from the "3_0" resource folder,
                                        // except normalShader, which is loaded from "webgl". The
                                        // quad and quad-depth shaders share one vertex shader
                                        // file.
                                        LoadShaderProgram(shadedShader, true, "shaderShade_v.glsl", "shaderShade_f.glsl", "3_0");
                                        LoadShaderProgram(shadowShader, true, "shaderShadow_v.glsl", "shaderShadow_f.glsl", "3_0");
                                        LoadShaderProgram(quadDepthShader, true, "shaderShadowQuad_v.glsl", "shaderShadowQuad_f.glsl", "3_0");

                                        LoadShaderProgram(quadShader, true, "shaderShadowQuad_v.glsl", "shaderShaded_light_f.glsl", "3_0");
                                        LoadShaderProgram(normalShader, true, "shaderShaded_light_v.glsl", "shaderShaded_light_lf.glsl", "webgl");
                                        LoadShaderProgram(depthShader, true, "shaderShaded_light_d_v.glsl", "shaderShaded_light_d_f.glsl", "3_0");
                                        #endregion
#endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// When shaderChk is true, shaderPass is set from the separate-shader-objects extension.
        /// The program is compiled only when that check passes, and a throw during loading sets
        /// shaderPass back to false. When shaderChk is false, shaderPass keeps its previous value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadShaderProgram(ShaderBase shaderM, bool shaderChk, string pathName1, string pathName2, string openglVer)
        {
            if (shaderChk == true)
            {
                // This check goes through the static Gl class, not through the attached Renderer.
                shaderM.shaderPass = Gl.IsExtensionSupported("GL_EXT_separate_shader_objects");
                try
                {
                    if (shaderM.shaderPass == true)
                    {
                        shaderM.InitializeEx(GetFileStream(pathName1, openglVer), GetFileStream(pathName2, openglVer));
                    }
                }
                catch
                {
                    shaderM.shaderPass = false;
                }
            }
        }
        /// <summary>
        /// Builds the manifest resource name "&lt;assembly name&gt;.&lt;pa&gt;.&lt;name&gt;". For
        /// an assembly named X, pa "3_0" and name "shaderShade_v.glsl", it looks up
        /// "X.3_0.shaderShade_v.glsl". GetManifestResourceStream returns null when no resource has
        /// that name, and the caller owns any stream returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stream GetFileStream(string name, string pa)
        {
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string fileName = assembly.GetName().Name + "." + pa + "." + name;
            Stream stream = assembly.GetManifestResourceStream(fileName);
            return stream;
        }
        /// <summary>
        /// Same lookup as above, but always in the fixed "Resource" folder, giving "&lt;assembly
        /// name&gt;.Resource.&lt;name&gt;".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stream GetFileStream(string name)
        {
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string fileName = assembly.GetName().Name + ".Resource." + name;
            Stream stream = assembly.GetManifestResourceStream(fileName);
            return stream;
        }
    }
}
