/*
 * Declares the whole drawing contract the rest of the program calls: view and projection matrices,
 * primitive and mesh drawing, text and fonts, textures and shaders, lights, clipping, stencil and
 * blending state, picking of objects near a screen point, view navigation, and image saving and
 * printing. Many members carry OpenGL-style gl names, and state toggles come as Enable and Disable
 * pairs. Data crosses the boundary as Point3D arrays or Point3DLists, float colour arrays and
 * double matrix arrays. Setup takes a draw control through InitializeRender or an IDrawArea
 * through AssignDC, and MakeCurrent reports its outcome as a bool.
 */
using System;
using System.Collections;
using System.Drawing;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.Constants; 
using norvoTia.Objects;
using System.Collections.Generic;

namespace norvoTia.External.Rendering
{
    public interface IRenderer
    {
        bool ReCalculateViewCube { get; set; }
        double SmallLimitHatchPattern { get;set; }
        double SmallLimitHatch { get;set; }
        bool RegenerateColorPicker { get;set; }
	    int WinHeight { get; set; }
        int WinWidth { get; set; }
        double LineTypeScale { get; set; }
        double TooSmallLimit { get; set; }
        double SmallLimitText { get; set; }
        string GlVersion { get; set; }
        sdFrustum Frustum { get; set; }
        norvoTia.sdGeometry.Point3D SpherePoint { get; set; }
        bool PrintTraditional { get; set; }
        ViewNavigation Movement { get; set; }
        ILineType UserLineType { get; set; }
        Point2D LastP { get; set; }
        /// <summary>
        /// DepthShadersEx is the only read-only property here; every other property can also be
        /// set.
        /// </summary>
        IShaderDepthTest DepthShadersEx { get; }
        double TooSmallPolymesh { get; set; }
        /// <summary>
        /// Model and projection matrices are double arrays while CurViewMatrix is a float array, so
        /// moving values between them needs an element-type conversion.
        /// </summary>
        double[] ModelMatrix { get; set; }
        double[] ProjMatrix { get; set; }
        int Font2D { get; set; }
        float[] CurViewMatrix { get; set; }
        int LoadCubeMap(List<string> filenames);
        int LoadCubeMap(string filename);
        void SetLightTwoSide(bool sts);
        void DrawRect2D(double x, double y, double width, double height);
        void DrawEllipse(Point3D center, double major, double minor, double angle);
        void DrawArc(Point3D ctr, double startAng, double endAng, double radius);
        void FillEllipse(Color c, Point3D center, double major, double minor, double angle);
        void glRasterPos3d(Point3D pt);
        /// <summary>
        /// Returns its result as a float array, whereas gluLookAt takes the same eye, target and up
        /// as nine separate doubles and returns nothing.
        /// </summary>
        float[] LookAt(Point3D eye, Point3D target, Point3D up);

        void SaveAsImage(string filename);
        void glFrontFace(bool front);
        /// <summary>
        /// Returns a float array, whereas orthographic takes the same width and height and returns
        /// nothing.
        /// </summary>
        float[] CreateOrthographicMatrix(int width, int height);
        /// <summary>
        /// Picking is overloaded over ISelect lists and sdSelectBase lists. The top-object variants
        /// take the region size as a double, while every colour-picking variant takes it as an int.
        /// </summary>
        ISelect SelectTopObjectPerspectiveOverlay(Point2D point, double RegionSize, List<ISelect> objs);
        ISelect SelectTopObjectOverlay(Point2D point, double regionSize, List<ISelect> objs);
        List<sdSelectBase> colorPickingManyObject(Point2D point, int RegionSize, List<sdSelectBase> objs);
        void DrawSingleAxis(double cylinL, double cylinR, double conR, double conH, int r, int n);
        void DrawHatchPattern(IPolyhatch poly);
        double GetDistanceFromScreen(double z);

        /// <summary>
        /// Both results come back through out parameters, which C# requires the implementation to
        /// assign before it returns.
        /// </summary>
        void GetMaxTextureSize(out int maxExt, out int maxTextureSize);
        sdSelectBase SelectTopObjectOverlay(Point2D point, double regionSize, List<sdSelectBase> objs);
        ISelect SelectTopObject(Point2D point, double regionSize, List<ISelect> selects);
        void ZoomInOut(IViewPort pView, double d, Point3D ctr, Point3D winPos);
        void DrawLineEx(Point3D a, Point3D b);
        void FillRect(Color c, double x, double y, double width, double height);
        void FillRect2D(Color c, double x, double y, double width, double height);

        double GetPixelSizeFromOverlaidMatrix();
        Point3D GetWorldPointFromOverlaidMatrix(Point3D point);
        void FillCircle(Color c, Point3D center, double radius);
        /// <summary>
        /// DrawLine is overloaded on two points, on Point3D arrays and on a Point3DList; only this
        /// overload adds an int limit.
        /// </summary>
        void DrawLine(Point3D a, Point3D b, int numberOfLineLimit);
        /// <summary>
        /// SelectPen has three overloads: this one, one without the line-type scale, and one with
        /// neither the scale nor the line type. The fuller forms take an ILineType, whose pattern
        /// is an array of doubles.
        /// </summary>
        void SelectPen(ILineType line, Color color, double lineWidth, double lineTypeScale);
        /// <summary>
        /// Callers that leave out the last three arguments get no fill, a line width of 1 and a
        /// Transparent value of 100.
        /// </summary>
        void DrawNetSelectionLine(Point2D c_down, Point2D c_last, Color FillColor, Color LineColor, bool Fill = false, double lineWidth = 1, int Transparent = 100);
        void LoadMatrix(double[] mat);
        void BillboardSpherical();
        void DrawBitmapText(string text, Point3D pos, TextJustification just);
        void DrawCircle(Point3D center, double radius);
        void EnableMultisample();
        void DisableMultisample();
        void DrawText(Point3D pt, string text, ITextStyle fs, double height, double angle);
        void DrawSoftShadowExt();
        bool IsSoftShadowSupported();
        /// <summary>
        /// The id comes back through an out parameter, so only one id is returned even though num
        /// is passed in.
        /// </summary>
        void glGenTextures(int num, out int id);
        bool IsExtensionSupported(string str);
        /// <summary>
        /// The ref parameters let the caller pass in its printer width, height and world length and
        /// see any values the implementation writes back. Both SaveImage overloads share these, and
        /// they differ only by the IsPrinting flag.
        /// </summary>
        IImageGeneral PrintingEx(bool zoomWindow, ref int PrinterAttWidth, ref int PrinterAttHeight, ref double PrinterAttWorldLen);
        IImageGeneral SaveImage(sdBox boundBox, int PageWidth, int PageHeight,bool IsPrinting, ref int PrinterAttWidth, ref int PrinterAttHeight, ref double PrinterAttWorldLen);
        IImageGeneral SaveImage(sdBox boundBox, int PageWidth, int PageHeight, ref int PrinterAttWidth, ref int PrinterAttHeight, ref double PrinterAttWorldLen);
        IImageGeneral PrintHatchPattern(double width1, double height1, double sizeFrame);
        void RestoreCurrentView(IViewPort v);
        void RemoveCollection();
        /// <summary>
        /// MouseDownRotatePan takes the event and a ViewNavigation mode, while RotateAndPan and
        /// MouseWheel also take the viewport they act on.
        /// </summary>
        void MouseDownRotatePan(sdMouseEventArgs e, ViewNavigation move);
        void RotateAndPan(IViewPort v,sdMouseEventArgs e, ViewNavigation Move);
        void MouseWheel(IViewPort v, int delta, int x, int y, Point3D ctr);
        void CopyMatrixFrom(IViewPort view);
        void SetBackgroundColor(Color c);

        int GetLightName(int ID);
        ArrayList IcolorPickingManyObjectBlock(Point2D point, int RegionSize, List<sdSelectBase> objs);
        /// <summary>
        /// Lights are addressed here by an int ID, while SetLight takes a whole ILight, which
        /// carries its own LightID.
        /// </summary>
        void DisableLight(int ID);
        void EableLight(int ID);
        void SetLight(ILight L);
        void DrawCircle(double radius, int number);
        /// <summary>
        /// DrawLines takes either paired inputs (two float arrays, two Point3D arrays or two
        /// Point3DLists) or a single Point3D array or Point3DList.
        /// </summary>
        void DrawLines(float[] point, float[] pts);
        void DrawHatchFinal(IPolyhatch poly);
        void SaveCurrentViewFrontBuffer();

        /// <summary>
        /// counter is passed by ref, so any change the implementation makes is seen by the caller
        /// and carried into the next call when the same variable is passed again. The shorter
        /// overload takes only the viewport, matrix and object list.
        /// </summary>
        void DrawXorObjectViewMatrix(IViewPort view, sdMatrix mymatrix, List<sdSelectBase> objList,ref int counter,int number,bool once);
        void DrawPolygonEx(Point3DList point);
        void DrawPortionView(Point3D[] pt, Point3D[] A, int ID);
        void DrawCircle(double radius);
        void ZoomInOutScale(IViewPort v, double d, Point3D ctr, Point3D winPos);
        sdSelectBase colorPickingDynamic(Point2D point, int RegionSize, List<sdSelectBase> objList);
        Point3D GetWorldPoint(Point3D point, IViewPort pView);
        void DrawXorObjectViewMatrix(IViewPort v, sdMatrix mymatrix, List<sdSelectBase> objList);
        void DrawXorObj(IViewPort v, Point3D pt, XorObj obj);
        void UpdateCurrentViewMatrix(IViewPort v);
        void DrawRubberBand(IViewPort v, Point2D down, Point2D last);
        void DrawNotSelectedObject(IViewPort v,bool notselect1);
        void DrawNorViewExShadowSaveImage(IViewPort v, int width, int height);
        void DrawNorViewExNonShadowObjects(IViewPort v);
        void SaveCurrentView();
        void DrawSelectedObjectViewMatrix(IViewPort v, sdMatrix mymatrix);
        void DrawNorViewEx(IViewPort v);
        void DrawPanFast(IViewPort v);
        void DrawCalibrate(IViewPort sview);

        void DrawTriangle(Point3DList vertList, float[] color);
        void DrawAllPassEntities(IViewPort view);
        void AssignDC(IDrawArea drawControl);
        /// <summary>
        /// foundObject is an out bool the implementation must set; a second overload drops the size
        /// argument.
        /// </summary>
        Point3D GetOGLPos(int x, int y, int size, out bool foundObject);

        void DrawBitmapText(string text, Point3D pos, int fontStyle);
        void DrawCursor(IViewPort view, Point2D pt);
        int LoadTextures(string str, TextureProperty textpty, bool Clamp, bool CubeMap);
        /// <summary>
        /// DrawShadeMeshFast and DrawShadeMesh are overloaded on IsTriangle, shadow and colour
        /// arguments, and all of them take an IMesh.
        /// </summary>
        void DrawShadeMeshFast(IMesh mesh, bool IsTriangle);
        void DrawShadeMesh(IMesh mesh, bool IsTriangle, bool shadow);
        void GetError();
        void End3DColor(float[] color);
        /// <summary>
        /// These are thin shader calls: the program and texture are bound by int id, and each
        /// uniform is set by an int location.
        /// </summary>
        void glUseProgramObjectARB(int id);
        void glActiveTexture0();
        void glBindTexture2D(int id);
        void glUniform1iARB(int location, int v);
        void glUniformMatrix4fvARB(int MVPIdx, int count, float[] MVP);
        void glUniform2fARB(int location, float v0, float v1);
        void Start3DColor(float[] color);

        void ActiveViewMultiplyMatrix(bool pushMatrix);
        void SetMatrixMode();
        int LoadTextures(string str, TextureProperty textpty, bool CubeMap);
        double GetPixelSize();

        void DrawTriangles(Point3D[] vertList, float[] color);
        void DrawPolar(IViewPort view, Point3D pt, Point3D textPos);
        void DrawOSnap(IViewPort view);
        void CopyCurrentMatrix(IViewPort view);

        /// <summary>
        /// ID is passed by ref, so the caller's variable may hold a different value on return.
        /// </summary>
        void RemoveTexture(ref int ID);
        void PanTransform(IViewPort pView, double x, double y);
        void RemoveAllTexture();
        void MaterialColor(float[] color);

        /// <summary>
        /// The pair takes no arguments, so whatever it saves and restores is held inside the
        /// implementation between the two calls.
        /// </summary>
        void PushAttribute();
 
        void PopAttribute();

        /// <summary>
        /// There are three matrix-multiply entry points: MultMatrix and MultMatrix44 take a
        /// two-dimensional array, while MultMatrix16 takes a flat one.
        /// </summary>
        void MultMatrix(double[,] matrixUCS);
        Point3D GetWindowPointEx(Point3D point, IViewPort pView);
        Point3D GetWorldPointEx(Point3D point);
        void glFinish();
        void glScissor(int x, int y, int wid, int hei);
        void glViewport(int x, int y, int wid, int hei);

        void EnableCulling();
        void DrawSelectExtensionWire(float[] Vertexbuffer, int numVertexFast);
        void DrawExtensionWire(float[] VertexColor, float[] Vertexbuffer, int numVertexFast);

        void DrawExtensionPoints(float[] VertexColor, float[] Vertexbuffer, int numVertexFast);
        void DrawOpaqePolygon(Point3DList vertList, float[] color);

        /// <summary>
        /// Stencil use is split into separate enable, start, end, draw, clear and disable calls;
        /// DrawStencilObject takes a polyhatch to draw.
        /// </summary>
        void EnableStencil();
        void DisableStencil();
        void StartStencil();

        void EndStencil();
        void DrawStencilObject(IPolyhatch poly);
        void DisableVertexArray();
        void DisableNormalArray();
        void EnableVertexArray();
     
        void EnableNormalArray();
        void DrawExtensionPolygonWire(float[] VertexNormal, float[] VertexColor, float[] Vertexbuffer, int numVertexFast,bool drawColor);
        void DrawExtensionPolygon(float[] VertexNormal, float[] VertexColor, float[] Vertexbuffer, int numVertexFast);
        void EnableAntiAliaseLine();
        void DisableAntiAliaseLine();

        void DisablePolygonOffset() ; 

        void DisableCulling() ;
        void SwapBuffers();
        void glDepthMask(bool sts);
        void DrawTexture(int tex, Point3DList vert, double size);
        void DisableBlending() ;
        void DisableAlphaTest() ;

        void EnableBlending() ;
        void SetPolygonMode(bool wire) ;
        void glPolygonOffset(float PolygonOffsetFac, float PolygonOffsetUnit) ;

        void DisablePolygonOffsetFill() ;
        void EnablePolygonOffsetFill() ;

        void DisableTransparent() ;
        void EnableTransparent() ;
        
        void orthographic(int width, int height);
        void glLoadIdentity() ;

        /*************************************************/
        /*              PolygonMask                  	 */
        /*************************************************/
        void SetPolystipple(byte[] sts) ;
        /// <summary>
        /// The mask arrives through SetPolystipple as a byte array; this call and
        /// DisablePolygonStipple turn its use on and off.
        /// </summary>
        void EnablePolygonStipple() ;

        void Scale(double x, double y, double z) ;
        void gluPerspective(double fov, double aspect_ratio, double near, double far) ;
        void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ) ;
        /// <summary>
        /// Takes a bool rather than a mode value, so only two matrix modes can be chosen through
        /// it.
        /// </summary>
        void glMatrixMode(bool sts);
        void glFrustum(double left,double right,double top,double bottom,
		     double near, double far) ;
        void DrawBackground(int width, int height);
        void glClear();

        void Flush();
        void DrawCursor(IViewPort view, Point3D pt);
        void DrawAllBorder(bool DrawActiveBorder);
	    void Rotate(double angle, double x, double y, double z);
        void AssignTextureID(int[] id);
        void UpdateCurrentMatrix();

        void DrawALine(Point3D a, Point3D b);
        void DrawLines(Point3D[] point, Point3D[] pts);
        void DrawLines(Point3DList point, Point3DList pts);

        void DrawLines(Point3D[] point);

        /// <summary>
        /// Both return void, so results come back only by writing into the array the caller passes,
        /// which must be allocated beforehand.
        /// </summary>
        void GetProjectionMatrix(double[] projMatrix);
	    void GetModelViewMatrix(double[] modelMatrix);

        /// <summary>
        /// glGenLists returns an int for a requested range, and the other display-list calls take
        /// int ids or a base back.
        /// </summary>
        void glListBase(int baseId);
        void glNewList(int id);
        void glEndList();
        int glGenLists(int range);
        void MultMatrix44(double[,] matrixUCS);
        void DrawLine(Point3D[] point, bool closed);
        void DisablePolygonStipple() ;

        void DrawTextureNoColor(int tex, Point3DList vert, Point2DList coor, float transParent);
        void TextureType(bool clamp);
        void DrawVertex(Point3DList pList, float size);
        void DrawVertex(Point3D vert, float size);
        
        void SelectPen(ILineType line, Color color, double lineWidth);
        Point3D GetWorldPointEx(Point3D point, IViewPort view);
        Point3D GetWorldPoint(Point3D point);
	    /// <summary>
	    /// Like the matrix getters, fills an int array the caller supplies.
	    /// </summary>
	    void GetViewport(int[] viewportA);
        Point3D GetOGLPos(int x, int y, out bool foundObject);
        void FillPolygon(Color c,Point3DList point);
        void DrawLine(Point3D a, Point3D b);

        void SetXORBackgroundColor(float[] color);
        void DrawPolygon(Point3DList vertList, Point3D normal, float[] color);

        /// <summary>
        /// Each preset view method takes a double array, the same type as ModelMatrix.
        /// </summary>
        void TopView(double[] mat);

        void BottomView(double[] mat);

        void LeftView(double[] mat);

        void RightView(double[] mat);

        void FrontView(double[] mat);

        void RearView(double[] mat);
        void DrawText(Point3D pt, string text, double height, double angle);
        
        void DrawSphere(double radius, Point3D center, bool IsWire);
        void DrawNormal(Point3D nor, Point3D pos, float[] color);
        
        void ImproveTextQuality();
        
        void DrawShadeMeshFast(IMesh mesh);
        void DrawShadeMesh(IMesh mesh, bool IsTriangle, float[] color);
        void DrawShadeMesh(IMesh mesh, bool shadow);
       
        Point3D GetWindowPoint(Point3D point, bool UpdateCurrentMatrix);
        Point3D GetWindowPointEx(Point3D point);
        void LoadIdentity();    
        void Translate(double x, double y,double z) ;
	    double[] GetCurrentMatrix();
	    int GetClipPlaneNumber() ;
        
        void DrawPolygonVertexNormal(Point3DList vertList, Point3DList norList);
        void DrawPolygon(Point3DList vertList, Point3D normal);
        void DrawPolygon(Point3DList point) ;

        void DrawPoints(Point3DList point, float PointSize);
        
        void DrawMeshPoints(IMesh mesh, float size);
        void SetColor(Color color);
        
        void DrawGrip(Point3D pt, double BoxSize) ;
        void DrawExtensionPolygon(Point3DList pList);
        void DrawLines(Point3DList point);

        void DrawCone(Point3D p1, Point3D p2, double size);
        void DrawBitmapText(string text, Point3D pos);

        void Draw2DPolygon(Point3DList vert);
        void DrawTransparentPolygon(Point3D[] vertList, float[] color);
        void Draw2DPolygon(Point3D[] vert, int num);

        void Dispose(bool sts);
        void DisableScissor() ;
        void EnableScissor();
        void DisableImproveTextQuality() ;

        void EnableDepthTest();
        void DisableDepthTest() ;
        void DestroyContexts() ;

        void SelectPen(Color color, double lineWidth);
        void DrawPolyline(Point3DList point, bool closed);
        void DrawPoint(Point3D vert, float PointSize);

        void DisableLight();
        void CullFace(bool front);

        void CallVertex(Point3D vert);
        void BuildFont();
        void EnableLight();

        void DrawShadeMeshSelect(IMesh mesh);
        void DrawShadeMesh(IMesh mesh);
        void DrawWireMesh(IMesh mesh);
        void DrawVertex(Point3D vert);

        /// <summary>
        /// The two DrawText3D overloads take the same kinds of values in different orders, and only
        /// the first adds a size.
        /// </summary>
        void DrawText3D(string text, Point3D pos, int fontStyle, double size, double[] mat);
        void DrawText3D(string text, int fontStyle, double[] mat, Point3D pos);

        void DrawTranparentPolygon(Point3D[] vertList,int num);
        void DrawLine(Point3D[] point,int num, bool closed);

        void NoLightColor(float[] color);
        void PopMatrix();
        void Set2DColor(float r, float g, float b, float a);

        void MultMatrix16(double[] a);
        void PushMatrix();
        Point3D GetWorldPointCurrent(Point3D point);
        void DrawSinglePoint(Point3D p);
        void DrawClippingPlane(double a, double b, double c, double d, int ID);
        void DrawLinesPrint(Point3D[] point, Point3D[] pts);
        void DrawFrontBuffer();
        ISelect colorPickingDynamic(Point2D point, int RegionSize, List<ISelect> objList);
        void DrawLineLoop(Point3D[] vertList);
        void SetXorColor(float[] ColorOgl);
        void SetLineWidth(float width);

        void EnableLineStipple();

        void DisableLineStipple();
        /// <summary>
        /// The pattern is a short, so it holds 16 bits, while factor is an int.
        /// </summary>
        void SetLineStipple(int factor, short pattern);
        void DrawLineLoop(Point3DList vertList);
        void DrawLineLoop(Point3DList vertList, float[] color);
        void DisableAllClippingPlane();
        /// <summary>
        /// Wire, normal and vertex data of an IMesh are bound by separate calls, and
        /// DrawShadeMeshVBO draws a mesh.
        /// </summary>
        void BindVBOWire(IMesh m);
        void BindVBONormal(IMesh mesh);
        void DrawShadeMeshVBO(IMesh mesh);
        void BindVBOVertex(IMesh m);
        void DrawPolygonEx(Point3DList vList, Point3D normal, float[] color);
        void Set2DColor(float[] color);
        void DrawLine(Point3DList point, bool closed);
        void RemoveCurrentContext();
        void RemoveFontEx(int i, int range);

        bool MakeCurrent();
        void DrawBackBuffer();
        void ClearStencil();
        void EnableRubberBand();

        void DisableRubberBand();
        int GetFirstClipNum();
        /// <summary>
        /// Both font builders return an int. Build3DFont takes a second ITextStyle, the same type
        /// InitializeRender takes as uniFont.
        /// </summary>
        int Build2DFont(ITextStyle f);
        int Build3DFont(ITextStyle fs, ITextStyle uniFont);
        /// <summary>
        /// Takes the draw control as a plain Object, whereas AssignDC takes a typed IDrawArea.
        /// </summary>
        void InitializeRender(Object drawControl, ITextStyle uniFont);
    }
}
