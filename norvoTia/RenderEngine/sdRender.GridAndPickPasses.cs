/*
 * Draws the renderer's helper passes: the construction grid, the axis icon, cone and arrow glyphs,
 * viewport borders, a hatch-pattern preview sheet, the print and screen scene setup, and a family
 * of color-picking passes. The picking passes clear to black, switch off texturing, fog, lighting
 * and dithering, reset sdSelectBase.gcolorID to (1,0,0), and draw each candidate in a flat color
 * into the back buffer. SelectTopObjectOverlay then reads those pixels back and turns a color into
 * an index of ColorSelectionList. Most pick passes run only while isPicking (or RegenHColor) is
 * set and clear that flag afterwards, so one request yields one pass. The frustum in frus is built
 * by SelectTopObjectOverlay and passed to the document's pick drawing by the regen and frustum
 * passes; each pass ends by copying the view into one of the blur, shadow or depth textures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.sdGeometry;
using norvoTia.Hatch;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using norvoTia.View;

using OpenGl;
namespace norvoTia.RenderEngine
{
	public partial class sdRender : IRenderer
    {
        /// <summary>
        /// Emits one filled quad with vertices (0,0), (10,10), (20,0) and (10,-10) in the current
        /// modelview space. This gives a diamond 20 units wide and 20 tall whose left tip sits on
        /// the current origin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawDiamondMarker()
        {
            OpenGl.Gl.glBegin(OpenGl.Gl.GL_QUADS);
            OpenGl.Gl.glVertex3f(0f, 0f, 0f);
            OpenGl.Gl.glVertex3f(10f, 10f, 0f);
            OpenGl.Gl.glVertex3f(20f, 0f, 0f);
            OpenGl.Gl.glVertex3f(10f, -10f, 0f);
            OpenGl.Gl.glEnd();
        }

        /// <summary>
        /// Returns the four corners of the square from -OrthoSize to +OrthoSize on z = 0, ordered
        /// (-,-), (-,+), (+,+), (+,-). Element 0 is the minimum corner, and the hatch preview uses
        /// it as the left margin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private norvoTia.sdGeometry.Point3D[] GetOrthoCorners()
        {
            return new norvoTia.sdGeometry.Point3D[]
            {
                new norvoTia.sdGeometry.Point3D(
                    -this.drawArea.OrthoSize, 
                    -this.drawArea.OrthoSize, 
                    0.0),
                new norvoTia.sdGeometry.Point3D(
                    -this.drawArea.OrthoSize, 
                    this.drawArea.OrthoSize, 
                    0.0),
                new norvoTia.sdGeometry.Point3D(
                    this.drawArea.OrthoSize, 
                    this.drawArea.OrthoSize, 
                    0.0),
                new norvoTia.sdGeometry.Point3D(
                    this.drawArea.OrthoSize, 
                    -this.drawArea.OrthoSize, 
                    0.0)
            };
        }

        /// <summary>
        /// Lays every hatch pattern out in a table of 10-unit cells, ten to a row, under a plain
        /// orthographic projection with lighting off. The first cell starts at x = -OrthoSize and y
        /// = OrthoSize - 10, and each later row sits 10 units lower. For example, 23 patterns fill
        /// rows at y = S-10 and S-20 and put the last 3 at S-30.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawHatchPreview(int width, int height)
        {
            sdViewport activeView = this.drawArea.ActiveView;
            OpenGl.Gl.glViewport(0, 0, width, height);
            this.glClear();
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
            OpenGl.Gl.glLoadIdentity();
            this.orthographic(width, height);
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
            OpenGl.Gl.glLoadIdentity();
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
            norvoTia.sdGeometry.Point3D[] corners = this.GetOrthoCorners();
            norvoTia.sdGeometry.Point3D point;
            point = default(norvoTia.sdGeometry.Point3D);
            point = corners[0];
            double cellSize = 10.0;
            int column = 0;
            point.y = this.drawArea.OrthoSize - cellSize;
            int i = 0;
            while(i < this.drawArea.HatchPatterns.HatchPats.Count)
            {
                // Each pattern builds line geometry for the current cell at scale 1.0 and is drawn
                // in black. Remove then discards that geometry, so the patterns hold no preview
                // geometry afterwards.
                sdHatchPattern pattern = this.drawArea.HatchPatterns.HatchPats[i];
                pattern.GenPatternLine(point, cellSize, 1.0);
                OpenGl.Gl.glColor3f(0f, 0f, 0f);
                pattern.DrawPattern(this);
                pattern.Remove();
                point.x += cellSize;
                column++;
                // Once ten cells are placed, x returns to the left edge and y drops one cell.
                // Column is already 1 after the first pattern, so i is never 0 when column reaches
                // 10.
                if(i != 0 && column == 10)
                {
                    column = 0;
                    point.x = corners[0].x;
                    point.y -= cellSize;
                }
                i++;
            }
        }

        /// <summary>
        /// Chooses the drawing color for XOR-style feedback so pure white stays visible. During
        /// printing a white request (1,1,1) is always drawn black. On screen it becomes black only
        /// when the background's top color is also white; every other color goes through Set2DColor
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetXORBackgroundColor(float[] color)
        {
            if(this.drawArea.DocInter.IsPrintingDrawing)
            {
                if(color[0] == 1f && color[1] == 1f && color[2] == 1f)
                {
                    OpenGl.Gl.glColor3f(0f, 0f, 0f);
                    return;
                }
                this.Set2DColor(color);
                return;
            }
            else
            {
                if(this.drawArea.BackgroundColor.TopColor == Color.White && color[0] == 1f && color[1] == 1f && color[2] == 1f)
                {
                    OpenGl.Gl.glColor3f(0f, 0f, 0f);
                    return;
                }
                this.Set2DColor(color);
                return;
            }
        }

        /// <summary>
        /// Prepares a full-size scissor and viewport, draws the ortho overlay, then sets the
        /// projection for the active view. The projection and modelview matrices are read back and
        /// the frustum is computed from them, so DrawPrintObjs culls against this view. Unlike
        /// RenderScreenScene, it does not clear the buffer first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderPrintScene(int viewWidth, int viewHeight, bool overlay)
        {
            sdViewport activeView = this.drawArea.ActiveView;
            int x = 0;
            int y = 0;
            int width = viewWidth;
            int height = viewHeight;
            OpenGl.Gl.glScissor(x, y, width, height);
            OpenGl.Gl.glViewport(0, 0, width, height);
            this.DrawOverlayWithOrtho(viewWidth, viewHeight, overlay);
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
            OpenGl.Gl.glLoadIdentity();
            this.ConfigureProjection(activeView, false, viewWidth, viewHeight);
            // The matrices must be read after ConfigureProjection, because CalculateFrustum and
            // CopyCurrentMatrix use the values captured here.
            OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_PROJECTION_MATRIX, this.projectionMatrix);
            OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_MODELVIEW_MATRIX, this.modelViewMatrix);
            this.frustum.CalculateFrustum(this.projectionMatrix, this.modelViewMatrix);
            this.CopyCurrentMatrix(this.drawArea.ActiveView);
            this.drawArea.DocInter.DrawPrintObjs(viewWidth, viewHeight);
        }

        /// <summary>
        /// Follows the same sequence as RenderPrintScene, except that it clears the buffer and
        /// draws the overlay box instead of the ortho overlay before setting up the view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderScreenScene(int viewWidth, int viewHeight, bool overlay)
        {
            sdViewport activeView = this.drawArea.ActiveView;
            int x = 0;
            int y = 0;
            int width = viewWidth;
            int height = viewHeight;
            OpenGl.Gl.glScissor(x, y, width, height);
            OpenGl.Gl.glViewport(0, 0, width, height);
            this.glClear();
            this.DrawOverlayBox(viewWidth, viewHeight, overlay);
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
            OpenGl.Gl.glLoadIdentity();
            this.ConfigureProjection(activeView, false, viewWidth, viewHeight);
            OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_PROJECTION_MATRIX, this.projectionMatrix);
            OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_MODELVIEW_MATRIX, this.modelViewMatrix);
            this.frustum.CalculateFrustum(this.projectionMatrix, this.modelViewMatrix);
            this.CopyCurrentMatrix(this.drawArea.ActiveView);
            this.drawArea.DocInter.DrawPrintObjs(viewWidth, viewHeight);
        }

        /// <summary>
        /// Draws the grid in the view's object space combined with its UCS transform, inside a
        /// matrix push and pop, so the caller's modelview is left as it was. The grid spans -N..N
        /// steps on each axis. For example, GridPointNumberX = 5 with GridXSpace = 10 gives lines
        /// from x = -50 to 50.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawGrid(sdViewport view, sdDrawArea area)
        {
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
            double[] ucsMatrix = new double[16];
            OpenGl.Gl.glPushMatrix();
            OpenGl.Gl.glLoadIdentity();
            OpenGl.Gl.glMultMatrixd(view.Object16form);
            // The 4x4 UCS matrix is flattened into OpenGL's 16-element layout before it is
            // multiplied onto the view matrix. As a result, grid coordinates are measured in the
            // UCS plane.
            sdMatrix.Past4x4to16MatrixOpenGL(view.UCSform.mat, ucsMatrix);
            OpenGl.Gl.glMultMatrixd(ucsMatrix);
            if(view.GridDisp == GridDisplay.GridLine)
            {
                // On a white background the gray level is gridPointAlpha itself; on any other
                // background it is inverted (1 - alpha). The alpha stays the same in both cases.
                if(this.drawArea.BackgroundColor.SynColor == Color.White)
                {
                    OpenGl.Gl.glColor4f(this.gridPointAlpha, this.gridPointAlpha, this.gridPointAlpha, this.gridPointAlpha);
                }
                else
                {
                    OpenGl.Gl.glColor4f(1f - this.gridPointAlpha, 1f - this.gridPointAlpha, 1f - this.gridPointAlpha, this.gridPointAlpha);
                }
                OpenGl.Gl.glBegin(OpenGl.Gl.GL_LINES);
                // This loop draws 2N+1 vertical lines, each running the full Y extent, and the
                // next loop draws 2M+1 horizontal ones. For N = M = 5 that is 11 + 11 lines.
                int i = -view.GridPointNumberX;
                while(i <= view.GridPointNumberX)
                {
                    OpenGl.Gl.glVertex3d(i * view.GridXSpace, (double)(-(double)view.GridPointNumberY) * view.GridYSpace, 0.0);
                    OpenGl.Gl.glVertex3d(i * view.GridXSpace, view.GridPointNumberY * view.GridYSpace, 0.0);
                    i++;
                }
                for(int j = -view.GridPointNumberY; j <= view.GridPointNumberY; j++)
                {
                    OpenGl.Gl.glVertex3d((double)(-(double)view.GridPointNumberX) * view.GridXSpace, j * view.GridYSpace, 0.0);
                    OpenGl.Gl.glVertex3d(view.GridPointNumberX * view.GridXSpace, j * view.GridYSpace, 0.0);
                }
                OpenGl.Gl.glEnd();
                // The two axis lines through the grid origin are drawn again over the grid in the
                // opaque gridOriginGrey shade, inverted on non-white backgrounds.
                if(this.drawArea.BackgroundColor.SynColor == Color.White)
                {
                    OpenGl.Gl.glColor4f(this.gridOriginGrey, this.gridOriginGrey, this.gridOriginGrey, 1f);
                }
                else
                {
                    OpenGl.Gl.glColor4f(1f - this.gridOriginGrey, 1f - this.gridOriginGrey, 1f - this.gridOriginGrey, 1f);
                }
                OpenGl.Gl.glBegin(OpenGl.Gl.GL_LINES);
                OpenGl.Gl.glVertex3d(0.0, (double)(-(double)view.GridPointNumberY) * view.GridYSpace, 0.0);
                OpenGl.Gl.glVertex3d(0.0, view.GridPointNumberY * view.GridYSpace, 0.0);
                OpenGl.Gl.glVertex3d((double)(-(double)view.GridPointNumberX) * view.GridXSpace, 0.0, 0.0);
                OpenGl.Gl.glVertex3d(view.GridPointNumberX * view.GridXSpace, 0.0, 0.0);
                OpenGl.Gl.glEnd();
            }
            else
            {
                // In point mode the color is black on a white background and white otherwise. Only
                // the alpha comes from gridPointAlpha.
                if(this.drawArea.BackgroundColor.SynColor == Color.White)
                {
                    OpenGl.Gl.glColor4f(0f, 0f, 0f, this.gridPointAlpha);
                }
                else
                {
                    OpenGl.Gl.glColor4f(1f, 1f, 1f, this.gridPointAlpha);
                }
                OpenGl.Gl.glPointSize(view.GridPointSize);
                OpenGl.Gl.glBegin(OpenGl.Gl.GL_POINTS);
                // The nested loops place (2N+1)·(2M+1) points, for example 121 points for N = M =
                // 5. Point size is reset to 1 afterwards, so later point drawing is not enlarged.
                int k = -view.GridPointNumberX;
                while(k <= view.GridPointNumberX)
                {
                    int l = -view.GridPointNumberY;
                    while(l <= view.GridPointNumberY)
                    {
                        OpenGl.Gl.glVertex3d(k * view.GridXSpace, l * view.GridYSpace, 0.0);
                        l++;
                    }
                    k++;
                }
                OpenGl.Gl.glEnd();
                OpenGl.Gl.glPointSize(1f);
            }
            OpenGl.Gl.glPopMatrix();
        }

        /// <summary>
        /// Replaces the projection with an axis-icon projection sized 50 for the view's pixel size.
        /// The modelview becomes only the view's object matrix, so the icon turns with the view but
        /// ignores pan and zoom. This leaves the matrix mode at MODELVIEW with that matrix loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawAxes(sdViewport view)
        {
            double orthoSize = this.drawArea.OrthoSize;
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
            OpenGl.Gl.glLoadIdentity();
            double axisSize = 50.0;
            this.ApplyAxisIconProjection(view.Width, view.Height, axisSize);
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
            OpenGl.Gl.glLoadIdentity();
            OpenGl.Gl.glMultMatrixd(view.Object16form);
            OpenGl.Gl.glPushMatrix();
            sdXYAxis axis = new sdXYAxis();
            axis.draw3D = this.drawArea.UseAxis3D;
            axis.DrawAxis(view, this, axisSize, drawArea.Height);
            OpenGl.Gl.glPopMatrix();
        }

        /// <summary>
        /// Draws a lit cone whose base is centered on the midpoint of p1 and p2 and whose axis
        /// follows the direction p1 to p2. Its base radius is 5 and its height 15 (half of length
        /// 30), both scaled by size; size 2 gives radius 10 and height 30.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawCone(Point3D p1, Point3D p2, double size)
        {
            OpenGl.Glu.GLUquadric quadric = OpenGl.Glu.gluNewQuadric();
            double length = 30.0;
            double radius = 5.0;
            double height = 5.0;
            int slices = 10;
            height = length / 2.0;
            norvoTia.sdGeometry.sdMatrix rotation = new norvoTia.sdGeometry.sdMatrix();
            norvoTia.sdGeometry.Point3D direction = p2 - p1;
            norvoTia.sdGeometry.Point3D axis = new norvoTia.sdGeometry.Point3D(direction.X, direction.Y, direction.Z);
            norvoTia.sdGeometry.Point3D reference = new norvoTia.sdGeometry.Point3D(0.0, 1.0, 0.0);
            axis.Normalize();
            // Crossing the axis with a parallel reference would give a zero normal. When the
            // direction is within 0.001 of ±Y, the reference is therefore switched to X, keeping
            // the rotation built by GetMatrixAx well defined.
            if(axis.Equal(reference, 0.001) || axis.InverseVec().Equal(reference, 0.001))
            {
                reference = new norvoTia.sdGeometry.Point3D(1.0, 0.0, 0.0);
            }
            norvoTia.sdGeometry.Point3D normal = new norvoTia.sdGeometry.Point3D(0.0, 0.0, 0.0);
            normal.crossProd(axis, reference);
            norvoTia.sdGeometry.sdMath.GetMatrixAx(axis, normal, rotation);
            double[] matrix16 = new double[16];
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(rotation.mat, matrix16);
            this.EnableLight();
            norvoTia.sdGeometry.Point3D center = p1.midPoint(p2);
            // The order is translate, then rotate, then scale. The cone is scaled in its own
            // frame, rotated onto the direction, and only then moved to the midpoint.
            OpenGl.Gl.glPushMatrix();
            OpenGl.Gl.glTranslated(center.x, center.y, center.z);
            OpenGl.Gl.glMultMatrixd(matrix16);
            OpenGl.Gl.glScaled(size, size, size);
            OpenGl.Glu.gluCylinder(quadric, radius, 0.0, height, slices, slices);
            OpenGl.Glu.gluDeleteQuadric(quadric);
            OpenGl.Gl.glPopMatrix();
            this.DisableLight();
        }

        /// <summary>
        /// Draws an arrow along +Z: a shaft of radius cylinR and length cylinL, a disk closing the
        /// head's base, and a cone of radius conR and height conH. The translate is not wrapped in
        /// a push or pop, so the caller's current matrix ends up moved by cylinL along Z.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawSingleAxis(double cylinL, double cylinR, double conR, double conH, int r, int n)
        {
            OpenGl.Glu.GLUquadric quadric = OpenGl.Glu.gluNewQuadric();
            OpenGl.Glu.gluCylinder(quadric, cylinR, cylinR, cylinL, n, n);
            OpenGl.Gl.glTranslated(0.0, 0.0, cylinL);
            OpenGl.Glu.gluDisk(quadric, 0.0, conR, n, r);
            OpenGl.Glu.gluCylinder(quadric, conR, 0.0, conH, n, n);
            OpenGl.Glu.gluDeleteQuadric(quadric);
        }

        /// <summary>
        /// Outlines a viewport rectangle given in window pixels with y measured from the top. Each
        /// corner is pulled 1.5 pixels inward and unprojected into world space, then drawn as four
        /// white 1-pixel segments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawViewBorder(int x, int y, int width, int height, IDrawArea area)
        {
            double inset = 1.5;
            OpenGl.Gl.glPushMatrix();
            OpenGl.Gl.glLoadIdentity();
            norvoTia.sdGeometry.Point3D[] corners = new norvoTia.sdGeometry.Point3D[4];
            // These are read right after glLoadIdentity, so the cached modelview holds the
            // identity and the cached viewport is the current GL viewport at call time.
            OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_PROJECTION_MATRIX, this.projectionMatrix);
            OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_MODELVIEW_MATRIX, this.modelViewMatrix);
            OpenGl.Gl.glGetIntegerv(OpenGl.Gl.GL_VIEWPORT, this.cachedViewport);
            // Window y is flipped with area.Height - y. For x = 0, y = 0, width 100, height 50 and
            // area height 400, the corners are (1.5, 398.5), (98.5, 398.5), (98.5, 351.5) and
            // (1.5, 351.5).
            corners[0] = this.GetWorldPoint(new norvoTia.sdGeometry.Point3D(x + inset, area.Height - (double)y - inset, 0.0));
            corners[1] = this.GetWorldPoint(new norvoTia.sdGeometry.Point3D(x - inset + width, area.Height - (double)y - inset, 0.0));
            corners[2] = this.GetWorldPoint(new norvoTia.sdGeometry.Point3D(x - inset + width, area.Height - (height + (double)y) + inset, 0.0));
            corners[3] = this.GetWorldPoint(new norvoTia.sdGeometry.Point3D(x + inset, area.Height - (height + (double)y) + inset, 0.0));
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
            OpenGl.Gl.glLineWidth(1f);
            OpenGl.Gl.glColor3f(1f, 1f, 1f);
            // GL_LINES takes vertex pairs, so each corner appears twice to make a closed loop of
            // four separate segments.
            OpenGl.Gl.glBegin(OpenGl.Gl.GL_LINES);
            OpenGl.Gl.glVertex3d(corners[0].x, corners[0].y, corners[0].z);
            OpenGl.Gl.glVertex3d(corners[1].x, corners[1].y, corners[1].z);
            OpenGl.Gl.glVertex3d(corners[1].x, corners[1].y, corners[1].z);
            OpenGl.Gl.glVertex3d(corners[2].x, corners[2].y, corners[2].z);
            OpenGl.Gl.glVertex3d(corners[2].x, corners[2].y, corners[2].z);
            OpenGl.Gl.glVertex3d(corners[3].x, corners[3].y, corners[3].z);
            OpenGl.Gl.glVertex3d(corners[3].x, corners[3].y, corners[3].z);
            OpenGl.Gl.glVertex3d(corners[0].x, corners[0].y, corners[0].z);
            OpenGl.Gl.glEnd();
            OpenGl.Gl.glLineWidth(1f);
            OpenGl.Gl.glPopMatrix();
        }

        /// <summary>
        /// With only one view there are no borders to separate, so nothing is drawn. Otherwise the
        /// full window is set up with an identity modelview and pixel-sized ortho, and every view's
        /// border is drawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawAllBorder(bool DrawActiveBorder)
        {
            if(this.drawArea.ViewList.Count == 1)
            {
                return;
            }
            this.DisableRubberBand();
            this.DrawBackBuffer();
            OpenGl.Gl.glViewport(0, 0, this.drawArea.Width, this.drawArea.Height);
            // The window is cleared only when DrawActiveBorder is true. Otherwise the borders are
            // drawn over what DrawBackBuffer just put in place.
            if(DrawActiveBorder)
            {
                this.glClear();
            }
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
            OpenGl.Gl.glLoadIdentity();
            this.orthographic(this.drawArea.Width, this.drawArea.Height);
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
            OpenGl.Gl.glLoadIdentity();
            this.DisableLineStipple();
            for(int i = 0; i < this.drawArea.ViewList.Count; i++)
            {
                sdViewport view = this.drawArea.ViewList[i];
                // Pixel rectangles are recomputed from the stored ratios, truncated by the int
                // cast. For example, xr = 0.5 on an 800-pixel-wide area gives X = 400, and wr =
                // 0.333 gives Width = 266.
                view.X = (int)(view.xr * drawArea.Width);
                view.Y = (int)(view.yr * drawArea.Height);
                view.Width = (int)(view.wr * drawArea.Width);
                view.Height = (int)(view.hr * drawArea.Height);
                this.DrawViewBorder(view.X, view.Y, view.Width, view.Height, this.drawArea);
            }
        }

        /// <summary>
        /// Uses the same inset corner math as DrawViewBorder but draws a 4-pixel white outline for
        /// the given view, then restores the line width to 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawActiveViewBorder(sdViewport view, sdDrawArea area)
        {
            double inset = 1.5;
            norvoTia.sdGeometry.Point3D[] corners = new norvoTia.sdGeometry.Point3D[4];
            int x = view.X;
            int y = view.Y;
            int width = view.Width;
            int height = view.Height;
            corners[0] = this.GetWorldPoint(new norvoTia.sdGeometry.Point3D(x + inset, area.Height - (double)y - inset, 0.0));
            corners[1] = this.GetWorldPoint(new norvoTia.sdGeometry.Point3D(x - inset + width, area.Height - (double)y - inset, 0.0));
            corners[2] = this.GetWorldPoint(new norvoTia.sdGeometry.Point3D(x - inset + width, area.Height - (height + (double)y) + inset, 0.0));
            corners[3] = this.GetWorldPoint(new norvoTia.sdGeometry.Point3D(x + inset, area.Height - (height + (double)y) + inset, 0.0));
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
            OpenGl.Gl.glLineWidth(4f);
            OpenGl.Gl.glColor3f(1f, 1f, 1f);
            OpenGl.Gl.glBegin(OpenGl.Gl.GL_LINES);
            OpenGl.Gl.glVertex3d(corners[0].x, corners[0].y, corners[0].z);
            OpenGl.Gl.glVertex3d(corners[1].x, corners[1].y, corners[1].z);
            OpenGl.Gl.glVertex3d(corners[1].x, corners[1].y, corners[1].z);
            OpenGl.Gl.glVertex3d(corners[2].x, corners[2].y, corners[2].z);
            OpenGl.Gl.glVertex3d(corners[2].x, corners[2].y, corners[2].z);
            OpenGl.Gl.glVertex3d(corners[3].x, corners[3].y, corners[3].z);
            OpenGl.Gl.glVertex3d(corners[3].x, corners[3].y, corners[3].z);
            OpenGl.Gl.glVertex3d(corners[0].x, corners[0].y, corners[0].z);
            OpenGl.Gl.glEnd();
            OpenGl.Gl.glLineWidth(1f);
        }

        /// <summary>
        /// Color-pick pass for generic ISelect items inside the active view, shrunk by 2 pixels on
        /// every side. For example, a 400 by 300 view becomes a 396 by 296 viewport starting at
        /// (X+2, Y+2).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderSelectionPass(List<ISelect> selectables)
        {
            if (this.isPicking)
            {
                sdViewport activeView = this.drawArea.ActiveView;
                int x;
                int y; 
                int width;
                int height;
                int margin = 2;
                x = activeView.X + margin;
                y = activeView.Y + margin;
                width = activeView.Width - margin - margin;
                height = activeView.Height - margin - margin;
                OpenGl.Gl.glViewport(x, y, width, height);
                int width2 = this.drawArea.Width;
                int height2 = this.drawArea.Height;
                // The black clear is the "nothing here" color. Texturing, fog, lighting and
                // dithering are switched off so each item's flat pick color reaches the buffer
                // exactly as set.
                this.SetBackgroundColor(Color.Black);
                this.glClear();
                OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_TEXTURE_2D);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_FOG);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_DITHER);
                // Resetting the shared ID counter to (1,0,0) makes numbering restart for this
                // pass. Any color read back then refers to the list built below.
                sdSelectBase.gcolorID[0] = 1;
                sdSelectBase.gcolorID[1] = 0;
                sdSelectBase.gcolorID[2] = 0;
                OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
                OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
                OpenGl.Gl.glLoadIdentity();
                OpenGl.Gl.glViewport(x, y, width, height);

                this.orthographic(activeView.Width, activeView.Height);

                OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                OpenGl.Gl.glPushMatrix();
                OpenGl.Gl.glLoadIdentity();
                this.drawnSelectables.Clear();
                for (int i = 0; i < selectables.Count; i++)
                {
                    ISelect sel = selectables[i];
                    // Each item receives the next pick color before it draws, and drawnSelectables
                    // is filled in the same order. Position i in that list therefore matches the
                    // i-th color issued.
                    this.AdvancePickColor();
                    this.Set2DColor(new float[]
                    {
                        this.currentColor[0] / 255f,
                        this.currentColor[1] / 255f,
                        this.currentColor[2] / 255f
                    });
                    sel.DrawSelect(this.drawArea.renderer);
                    this.drawnSelectables.Add(sel);
                }
                OpenGl.Gl.glPopMatrix();
                // Clearing the flag stops this pass from running again until picking is requested
                // anew.
                this.isPicking = false;
                this.CopyViewToTexture(this.drawArea, this.BlurTexture[0]);
                // Reassigns the document background after the black clear used for picking.
                this.drawArea.DocInter.BackGroundColor = this.drawArea.DocInter.BackGroundColor;
            }
        }

        /// <summary>
        /// Same color-pick drawing as RenderSelectionPass, but it runs without checking isPicking
        /// and uses the whole active view with no margin. It draws the view-cube frame first and
        /// leaves isPicking unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderSelectionFullView(List<ISelect> selectables)
        {
            sdViewport activeView = this.drawArea.ActiveView;
            int x;
            int y; 
            int width;
            int height;
            int margin = 0;
            x = activeView.X + margin;
            y = activeView.Y + margin;
            width = activeView.Width - margin - margin;
            height = activeView.Height - margin - margin;

            OpenGl.Gl.glViewport(x, y, width, height);
            int Width = this.drawArea.Width;
            int Height = this.drawArea.Height;
            this.SetBackgroundColor(Color.Black);
            this.glClear();
            OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_TEXTURE_2D);
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_FOG);
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_DITHER);
            sdSelectBase.gcolorID[0] = 1;
            sdSelectBase.gcolorID[1] = 0;
            sdSelectBase.gcolorID[2] = 0;
            OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
            this.DrawViewCubeFrame(Width, Height, false);
            this.drawnSelectables.Clear();
            for (int i = 0; i < selectables.Count; i++)
            {
                ISelect sel = selectables[i];
                this.AdvancePickColor();
                this.Set2DColor(new float[]
                {
                    this.currentColor[0] / 255f,
                    this.currentColor[1] / 255f,
                    this.currentColor[2] / 255f
                });
                sel.DrawSelect(this.drawArea.renderer);
                this.drawnSelectables.Add(sel);
            }
            OpenGl.Gl.glPopMatrix();
            this.CopyViewToTexture(this.drawArea, this.BlurTexture[0]);
            this.drawArea.DocInter.BackGroundColor = this.drawArea.DocInter.BackGroundColor;
        }

        /// <summary>
        /// Color-pick pass for document objects, with no margin on the viewport. The list filled
        /// through DrawPickExt is what SelectTopObjectOverlay decodes, so that list has to be
        /// cleared before drawing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderPickSelection(List<sdSelectBase> objects)
        {
            if (this.isPicking)
            {
                sdViewport activeView = this.drawArea.ActiveView;
                int x;
                int y; 
                int width;
                int height;
                int margin = 0;
                x = activeView.X + margin;
                y = activeView.Y + margin;
                width = activeView.Width - margin - margin;
                height = activeView.Height - margin - margin;

                OpenGl.Gl.glViewport(x, y, width, height);
                int width2 = this.drawArea.Width;
                int height2 = this.drawArea.Height;
                this.SetBackgroundColor(Color.Black);
                this.glClear();
                OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_TEXTURE_2D);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_FOG);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_DITHER);
                sdSelectBase.gcolorID[0] = 1;
                sdSelectBase.gcolorID[1] = 0;
                sdSelectBase.gcolorID[2] = 0;
                OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
                OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
                OpenGl.Gl.glLoadIdentity();
                // OrthoSize is set to DefaultOrthoSize only for the orthographic call and then
                // restored. This way the pick projection does not depend on the current zoom, and
                // the document keeps its zoom.
                double orthoSize = this.drawArea.OrthoSize;
                this.drawArea.OrthoSize = DefaultOrthoSize;
                this.orthographic(activeView.Width, activeView.Height);
                this.drawArea.OrthoSize = orthoSize;
                OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                OpenGl.Gl.glLoadIdentity();
                OpenGl.Gl.glPushMatrix();
                this.drawArea.DocInter.ColorSelectionList.Clear();
                this.drawArea.DocInter.DrawPickExt(objects);
                OpenGl.Gl.glPopMatrix();
                this.isPicking = false;
                this.CopyViewToTexture(this.drawArea, this.BlurTexture[0]);
                this.drawArea.DocInter.BackGroundColor = this.drawArea.DocInter.BackGroundColor;
            }
        }

        /// <summary>
        /// Runs the object pick pass only when RegenHColor is set and clears that flag afterwards.
        /// It uses the active view's own matrix and the frustum in frus, inset by 2 pixels, and
        /// stores the result in ShadowTexture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderRegenPick(List<sdSelectBase> objects)
        {
            if (this.drawArea.RegenHColor)
            {
                sdViewport activeView = this.drawArea.ActiveView;
                int x;
                int y; 
                int width;
                int height;
                int margin = 2;
                x = activeView.X + margin;
                y = activeView.Y + margin;
                width = activeView.Width - margin - margin;
                height = activeView.Height - margin - margin;
                OpenGl.Gl.glViewport(x, y, width, height);
                int width2 = this.drawArea.Width;
                int height2 = this.drawArea.Height;
                this.SetBackgroundColor(Color.Black);
                this.glClear();
                OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_TEXTURE_2D);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_FOG);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_DITHER);
                sdSelectBase.gcolorID[0] = 1;
                sdSelectBase.gcolorID[1] = 0;
                sdSelectBase.gcolorID[2] = 0;
                OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
                OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
                OpenGl.Gl.glLoadIdentity();
                this.drawArea.DocInter.ActiveViewMultiplyMatrix(true);
                this.drawArea.DocInter.ColorSelectionList.Clear();
                this.drawArea.DocInter.DrawPickExt(objects, this.frus);
                OpenGl.Gl.glPopMatrix();
                this.drawArea.RegenHColor = false;
                this.CopyViewToTexture(this.drawArea, this.ShadowTexture[0]);
                this.drawArea.DocInter.BackGroundColor = this.drawArea.DocInter.BackGroundColor;
            }
        }

        /// <summary>
        /// Object pick pass over the whole window, clearing to black directly through glClearColor
        /// and culling with frus. The result is copied into DepthTexture and isPicking is cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderPickWithFrustum(List<sdSelectBase> objects)
        {
            if (this.isPicking)
            {
                int width = this.drawArea.Width;
                int height = this.drawArea.Height;
                float clearShade = 0f;
                OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
                OpenGl.Gl.glClearColor(clearShade, clearShade, clearShade, 1f);
                this.glClear();
                OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_TEXTURE_2D);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_FOG);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGl.Gl.glDisable(OpenGl.Gl.GL_DITHER);
                sdSelectBase.gcolorID[0] = 1;
                sdSelectBase.gcolorID[1] = 0;
                sdSelectBase.gcolorID[2] = 0;
                OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
                OpenGl.Gl.glLoadIdentity();
                this.drawArea.DocInter.ActiveViewMultiplyMatrix(true);
                this.drawArea.DocInter.ColorSelectionList.Clear();
                this.drawArea.DocInter.DrawPickEx(objects, this.frus);
                OpenGl.Gl.glPopMatrix();
                this.isPicking = false;
                this.CopyViewToTexture(this.drawArea, this.DepthTexture[0]);
                this.drawArea.DocInter.BackGroundColor = this.drawArea.DocInter.BackGroundColor;
            }
        }

        /// <summary>
        /// Finds the object under a square region centered on point. It builds the pick frustum,
        /// renders the color-pick pass, and reads the region back from the back buffer. It returns
        /// the first object whose color decodes to a valid index, or null when every pixel is black
        /// or out of range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdSelectBase SelectTopObjectOverlay(Point2D point, double RegionSize, List<sdSelectBase> objs)
        {
            sdViewport activeView = this.drawArea.ActiveView;
            double halfRegion = RegionSize / 2.0;
            int x = (int)(point.x - halfRegion);
            int y = (int)(point.y - halfRegion);
            this.frus = new sdFrustumClass(point, x, y, RegionSize, RegionSize, this);
            OpenGl.Gl.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
            this.RenderPickSelection(objs);
            OpenGl.Gl.glReadBuffer(OpenGl.Gl.GL_BACK);
            // RegionSize is truncated to whole pixels, and halfSize uses integer division. For
            // example, RegionSize 7.6 reads a 7 by 7 block starting 3 pixels left of point.x.
            int size = (int)RegionSize;
            byte[] pixels = new byte[3 * size * size];
            double halfSize = size / 2;
            int readX = (int)(point.x - halfSize);
            // Screen y is flipped against TopOffset because glReadPixels counts rows from the
            // bottom of the buffer.
            int readY = (int)(TopOffset - (point.y + halfSize));
            if(this.Is32Bit)
            {
                OpenGl.Gl.glReadPixels(readX, readY, size, size, OpenGl.Gl.GL_RGB, OpenGl.Gl.GL_UNSIGNED_BYTE, pixels);
            }
            else
            {
                OpenGl.Gl.glReadPixels(readX, readY, size, size, OpenGl.Gl.GL_RGB, OpenGl.Gl.GL_UNSIGNED_BYTE, pixels);
            }
            // Colors encode indexes in base B = ColorArraySize + 1, low digit in red, with 0
            // reserved for black. With B = 10, pixel (3,2,0) gives 3 + 2·10 - 1 = 22.
            int colorBase = sdSelectBase.ColorArraySize + 1;
            int byteCount = size * size * 3;
            int i = 0;
            // Pixels are scanned row by row from the lower-left of the read block. The first hit
            // wins, which is not necessarily the pixel nearest point.
            while(i < byteCount)
            {
                if(pixels[i] != 0 || pixels[i + 1] != 0 || pixels[i + 2] != 0)
                {
                    int index = pixels[i] + pixels[i + 1] * colorBase + pixels[i + 2] * colorBase * colorBase - 1;
                    if(index < this.drawArea.DocInter.ColorSelectionList.Count)
                    {
                        sdSelectBase selected = this.drawArea.DocInter.ColorSelectionList[index];
                        return selected;
                    }
                }
                i += 3;
            }
            return null;
        }
	}
}
