/*
 * Color picking: each candidate object is drawn into the back buffer in a flat color that encodes
 * its position in a list, and the pixels of a square around the cursor are read back. Any
 * non-black pixel is decoded into that index. The index is looked up in drawnSelectables or in
 * drawArea.DocInter.ColorSelectionList, whichever list the drawing pass filled. Shared state ties
 * the steps together: the frus field is set before each pass, and the static sdSelectBase.gcolorID
 * counter is reset at the start of a pass and advanced per object. The readback must follow the
 * pass on the same back buffer. The last methods copy the view into a texture and compute the
 * world and texture coordinates of a rectangle of that image.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.View;
using OpenGl;

namespace norvoTia.RenderEngine
{
    /// <summary>
    /// Все алгоритмы рисования через библиотеку OpenGl описываются классом sdRender, который
    /// реализует интерфейс IRenderer.
    /// </summary>
    public partial class sdRender : IRenderer
    {
        /// <summary>
        /// Выбор верхнего объекта цветовым пикингом в области вокруг точки.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ISelect SelectTopObjectOverlay(Point2D point, double RegionSize, List<ISelect> objs)
        {
            // RegionSize is a double here, so the half is not rounded; an odd size such as 5 gives
            // 2.5.
            double halfRegion;
            {
                halfRegion = RegionSize / 2;
            }
            // The lower-left corner of the square pick region in window coordinates, truncated
            // toward zero, e.g. point (100, 80) with RegionSize 10 gives left 95, bottom 75.
            int left = (int)(point.x - halfRegion);
            int bottom = (int)(point.y - halfRegion);
            // frus is a field, so it must be assigned before the drawing pass that follows.
            frus = new sdFrustumClass(point, left, bottom, RegionSize, RegionSize, this);
            RenderSelectionPass(objs);


            {
                Gl.glReadBuffer(Gl.GL_BACK);
                // RegionSize is truncated to whole pixels, and the buffer holds 3 bytes (R, G, B)
                // per pixel of a size × size square.
                int size = (int)RegionSize; byte[] pixels = new byte[3 * size * size];
                // size is an int, so this is integer division: size 7 gives half 3.
                double half = size / 2;
                int readX = (int)(point.x - half);
                // The window y grows downward while OpenGL rows grow upward, so the top of the
                // region is flipped against TopOffset. For example, TopOffset 600, point.y 100 and
                // size 10 give readY 495, covering GL rows 495 to 504.
                int readY = (int)(this.TopOffset - (point.y + half));
                if (Is32Bit)
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                else
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);

                // Each channel counts from 0 to ColorArraySize, so the three bytes form a number
                // in base ColorArraySize + 1.
                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                int byteCount = size * size * 3;
                // glReadPixels returns rows from bottom to top, so the first hit found is the
                // lowest-leftmost non-black pixel of the square, not necessarily the one under the
                // cursor.
                for (int k = 0; k < byteCount; k += 3)
                {
                    // Black, the color the pass clears to, reads back as three zero bytes and is
                    // treated as empty background.
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        // This is the inverse of AdvancePickColor, which starts at (1,0,0). Red 1
                        // decodes to index 0 and red 2 to index 1. Red 0 with green 1 decodes to
                        // ColorArraySize, the index that follows red = ColorArraySize.
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        // A decoded index past the end of the list matches no drawn object, so the
                        // pixel is ignored and scanning continues.
                        if (colorIndex < drawnSelectables.Count)
                        {
                            ISelect picked = drawnSelectables[colorIndex];
                            return picked;
                        }
                    }
                }
            }
            // null means no pixel in the square decoded to a listed object.
            return null;
        }


        /// <summary>
        /// Метод для расчета цветового пикинга при перспективной проекции.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ISelect SelectTopObjectPerspectiveOverlay(Point2D point, double RegionSize, List<ISelect> objs)
        {
            // Same region setup as SelectTopObjectOverlay; only the drawing pass differs.
            double halfRegion;
            {
                halfRegion = RegionSize / 2;
            }
            int left = (int)(point.x - halfRegion);
            int bottom = (int)(point.y - halfRegion);
            frus = new sdFrustumClass(point, left, bottom, RegionSize, RegionSize, this);
            // The pass must run before the readback below, since the pixels are taken from the
            // back buffer it draws into.
            this.RenderSelectionFullView(objs);


            {
                Gl.glReadBuffer(Gl.GL_BACK);
                int size = (int)RegionSize; byte[] pixels = new byte[3 * size * size];
                // Integer division of size, as in SelectTopObjectOverlay.
                double half = size / 2;
                int readX = (int)(point.x - half);
                int readY = (int)(this.TopOffset - (point.y + half));
                if (Is32Bit)
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                else
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);

                // Same base-(ColorArraySize + 1) decoding as the other pickers.
                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                int byteCount = size * size * 3;
                for (int k = 0; k < byteCount; k += 3)
                {
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        // As in SelectTopObjectOverlay: the first non-black pixel in bottom-up row
                        // order wins.
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        if (colorIndex < drawnSelectables.Count)
                        {
                            ISelect picked = drawnSelectables[colorIndex];
                            return picked;
                        }
                    }
                }
            }
            // null when the square holds only background or indices beyond drawnSelectables.
            return null;
        }

        /// <summary>
        /// Рендеринг в режиме пикинга.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RenderSelectablePick(List<ISelect> objs)
        {
            // The scissor box is set to the same rectangle as the viewport, so clearing and
            // drawing stay inside the active view.
            EnableScissor();

            sdViewport viewport = drawArea.ActiveView;
            int x, y, width, height;

            // With a margin of 0, the scissor and viewport match the active view exactly.
            int margin = 0;
            x = viewport.X + margin; y = viewport.Y + margin;
            width = viewport.Width - margin - margin;
            height = viewport.Height - margin - margin;

            Gl.glScissor(x, y, width, height);

            Gl.glViewport(x, y, width, height);

            // Black is the background, so untouched pixels decode as zero and never map to an
            // object.
            this.SetBackgroundColor(Color.Black);
            Gl.glDrawBuffer(Gl.GL_BACK);
            Gl.glDisable(Gl.GL_FOG);

            // Lighting is off so each object's ID color reaches the framebuffer unchanged; a lit
            // color would decode to a different index.
            Gl.glDisable(Gl.GL_LIGHTING);
            glClear();

            // The counter is reset to (1,0,0) at the start of every pass, so the first object
            // drawn gets index 0 and indices line up with drawnSelectables, which is cleared
            // below.
            norvoTia.Objects.sdSelectBase.gcolorID[0] = 1;
            norvoTia.Objects.sdSelectBase.gcolorID[1] = 0;
            norvoTia.Objects.sdSelectBase.gcolorID[2] = 0;


            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();

            drawArea.DocInter.ActiveViewMultiplyMatrix(true);
            // drawnSelectables is rebuilt in draw order, so entry k is the object drawn with the
            // k-th color.
            drawnSelectables.Clear();
            for (int k = 0; k < objs.Count; k++)
            {
                ISelect e = objs[k];

                // AdvancePickColor copies the counter into currentColor before stepping it. The
                // bytes are scaled to 0..1 floats, so a byte value b is written back as b.
                AdvancePickColor(); Set2DColor(new float[3] { this.currentColor[0] / 255.0f, this.currentColor[1] / 255.0f, this.currentColor[2] / 255.0f });
                e.DrawSelect(drawArea.renderer);
                // The object is added after it is drawn, keeping the list index equal to the color
                // index it was given.
                drawnSelectables.Add(e);
            }
            Gl.glPopMatrix();
            // isPicking is cleared once all ID colors have been drawn.
            isPicking = false;
            DisableScissor();
        }

        /// <summary>
        /// The current gcolorID value is copied into currentColor, and then the counter is stepped
        /// like a three-digit number in base ColorArraySize + 1. Red counts up; past ColorArraySize
        /// it wraps to 0 and green increments; green overflowing likewise bumps blue. Blue has no
        /// wrap, so the count is bounded only by how high blue may go.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdvancePickColor()
        {
            currentColor[0] = sdSelectBase.gcolorID[0]; currentColor[1] = sdSelectBase.gcolorID[1]; currentColor[2] = sdSelectBase.gcolorID[2];
            sdSelectBase.gcolorID[0]++; if (sdSelectBase.gcolorID[0] > sdSelectBase.ColorArraySize) { sdSelectBase.gcolorID[0] = 0; sdSelectBase.gcolorID[1]++; if (sdSelectBase.gcolorID[1] > sdSelectBase.ColorArraySize) { sdSelectBase.gcolorID[1] = 0; sdSelectBase.gcolorID[2]++; } }
        }

        /// <summary>
        /// Рисует список объектов в режиме пикинга.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawPickList(List<sdSelectBase> objects)
        {
            // Same scissor, viewport and black clear as RenderSelectablePick.
            EnableScissor();

            sdViewport viewport = drawArea.ActiveView;
            int x, y, width, height;

            int margin = 0;
            x = viewport.X + margin; y = viewport.Y + margin;
            width = viewport.Width - margin - margin;
            height = viewport.Height - margin - margin;

            Gl.glScissor(x, y, width, height);

            Gl.glViewport(x, y, width, height);

            this.SetBackgroundColor(Color.Black);
            Gl.glDrawBuffer(Gl.GL_BACK);
            Gl.glDisable(Gl.GL_FOG);

            Gl.glDisable(Gl.GL_LIGHTING);
            glClear();

            // Resetting to (1,0,0) makes the first entry of ColorSelectionList correspond to
            // decoded index 0.
            norvoTia.Objects.sdSelectBase.gcolorID[0] = 1;
            norvoTia.Objects.sdSelectBase.gcolorID[1] = 0;
            norvoTia.Objects.sdSelectBase.gcolorID[2] = 0;


            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();

            drawArea.DocInter.ActiveViewMultiplyMatrix(true);
            // ColorSelectionList is cleared before DrawPickExt draws the objects, so readers index
            // only the entries of this pass.
            drawArea.DocInter.ColorSelectionList.Clear();
            drawArea.DocInter.DrawPickExt(objects);
            Gl.glPopMatrix();
            isPicking = false;
            DisableScissor();
        }

        /// <summary>
        /// Рисует для пикинга объекты, попадающие в пирамиду выбора.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PickInFrustum(List<sdSelectBase> objects)
        {
            // Like DrawPickList, but only objects inside the frus pick volume are drawn.
            EnableScissor();

            sdViewport viewport = drawArea.ActiveView;
            int x, y, width, height;

            int margin = 0;
            x = viewport.X + margin; y = viewport.Y + margin;
            width = viewport.Width - margin - margin;
            height = viewport.Height - margin - margin;

            Gl.glScissor(x, y, width, height);

            Gl.glViewport(x, y, width, height);

            this.SetBackgroundColor(Color.Black);
            Gl.glDrawBuffer(Gl.GL_BACK);
            Gl.glDisable(Gl.GL_FOG);
            Gl.glDisable(Gl.GL_LIGHTING);
            // Dithering, blending and texturing are disabled so each drawn pixel holds exactly the
            // ID color; any of them could alter the bytes and decode to a wrong index.
            Gl.glDisable(Gl.GL_DITHER);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glDisable(Gl.GL_TEXTURE_1D);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glDisable(Gl.GL_TEXTURE_3D);

            // Flat shading keeps one color per primitive instead of interpolating between vertex
            // colors.
            Gl.glShadeModel(Gl.GL_FLAT);
            glClear();

            norvoTia.Objects.sdSelectBase.gcolorID[0] = 1;
            norvoTia.Objects.sdSelectBase.gcolorID[1] = 0;
            norvoTia.Objects.sdSelectBase.gcolorID[2] = 0;


            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();

            drawArea.DocInter.ActiveViewMultiplyMatrix(true);
            // The list is emptied before the loop refills it, so the decoded indices refer to this
            // pass only.
            drawArea.DocInter.ColorSelectionList.Clear();

            for (int k = 0; k < objects.Count; k++)
            {
                norvoTia.Objects.sdSelectBase item = objects[k];

                // The test uses the frus field, which callers must set before calling this method.
                if (drawArea.DocInter.InFrustumEx(item, frus))
                {
                    drawArea.DocInter.PickExtra(item);
                }
            }

            Gl.glPopMatrix();
            // Smooth shading is switched back on after the ID pass.
            Gl.glShadeModel(Gl.GL_SMOOTH);

            DisableScissor();
        }

        /// <summary>
        /// Метод для выбора цветового пикинга динимически изменяя границы выбора объектов.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ISelect colorPickingDynamic(Point2D point, int RegionSize, List<ISelect> objList)
        {
            // RegionSize is an int, so the division truncates before conversion: RegionSize 5
            // gives halfRegion 2.0.
            double halfRegion = RegionSize / 2;
            int left = (int)(point.x - halfRegion);
            int bottom = (int)(point.y - halfRegion);

            frus = new sdFrustumClass(point, left, bottom, RegionSize, RegionSize, this);

            // Fills drawnSelectables in draw order; the lookup below depends on it.
            RenderSelectablePick(objList);


            {
                int size = RegionSize; byte[] pixels = new byte[3 * size * size];


                double half = size / 2;
                int readX = (int)(point.x - half);
                int readY = (int)(this.TopOffset - (point.y + half));

                // With pack alignment 1, rows of 3-byte pixels are not padded to 4 bytes, so a
                // size × size RGB read fits the 3 * size * size buffer for any size. The unpack
                // setting affects uploads, not this read.
                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);

                Gl.glReadBuffer(Gl.GL_BACK);
                if (Is32Bit)
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                else
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);


                //restore colors after rendering framebuffer with ID colors
                drawArea.DocInter.BackGroundColor = drawArea.DocInter.BackGroundColor;

                // Same base-(ColorArraySize + 1) decoding as SelectTopObjectOverlay.
                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                int byteCount = size * size * 3;
                for (int k = 0; k < byteCount; k += 3)
                {
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        if (colorIndex < drawnSelectables.Count)
                        {
                            // Only the first matching pixel in bottom-up scan order is returned.
                            ISelect picked = drawnSelectables[colorIndex];

                            return picked;
                        }
                    }
                }
            }

            return null;

        }


        /// <summary>
        /// Метод движка цветового пикинга.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.Objects.sdSelectBase colorPickingDynamic(Point2D point, int RegionSize, List<sdSelectBase> objList)
        {
            // Same integer region computation as the ISelect overload.
            double halfRegion = RegionSize / 2;
            int left = (int)(point.x - halfRegion);
            int bottom = (int)(point.y - halfRegion);

            frus = new sdFrustumClass(point, left, bottom, RegionSize, RegionSize, this);

            // PickInFrustum draws only the objects inside frus and rebuilds
            // drawArea.DocInter.ColorSelectionList, which the lookup below indexes.
            PickInFrustum(objList);


            {
                int size = RegionSize; byte[] pixels = new byte[3 * size * size];


                double half = size / 2;
                int readX = (int)(point.x - half);
                int readY = (int)(this.TopOffset - (point.y + half));

                // Row alignment of 1 keeps the RGB read within the 3-bytes-per-pixel buffer.
                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);


                Gl.glReadBuffer(Gl.GL_BACK);
                if (Is32Bit)
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                else
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);

                //restore colors after rendering framebuffer with ID colors
                drawArea.DocInter.BackGroundColor = drawArea.DocInter.BackGroundColor;

                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                int byteCount = size * size * 3;
                for (int k = 0; k < byteCount; k += 3)
                {
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        // Indices at or past ColorSelectionList.Count are skipped.
                        if (colorIndex < drawArea.DocInter.ColorSelectionList.Count)
                        {
                            norvoTia.Objects.sdSelectBase picked = drawArea.DocInter.ColorSelectionList[colorIndex];

                            return picked;
                        }
                    }
                }
            }

            // null when no pixel in the square maps to an object drawn by PickInFrustum.
            return null;

        }

        /// <summary>
        /// Выбор объекта цветовым пикингом по всей области вида.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdSelectBase SaveColorDynamic(Point2D point, int RegionSize, List<sdSelectBase> objList)
        {
            // The passed size is overridden, so the read covers a fixed 1000 × 1000 square centred
            // on point, and the pixel buffer is about 3 million bytes.
            RegionSize = 1000;

            // The pick volume is built around the centre of the whole view (ViewWidth by
            // TopOffset) rather than around point.
            frus = new sdFrustumClass(new Point2D(ViewWidth / 2, TopOffset / 2), ViewWidth, TopOffset, RegionSize, RegionSize, this);

            // DrawPickList refills ColorSelectionList, which the decoding below relies on.
            DrawPickList(objList);


            {
                int size = RegionSize; byte[] pixels = new byte[3 * size * size];


                // size is 1000 here, so half is 500 and the read square spans point ± 500 pixels.
                double half = size / 2;
                int readX = (int)(point.x - half);
                int readY = (int)(this.TopOffset - (point.y + half));
                Gl.glReadBuffer(Gl.GL_BACK);
                LogGlError(global::Resources.ResourceStrings.GetString(6344));
                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);

                Gl.glReadBuffer(Gl.GL_BACK);
                if (Is32Bit)
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                else
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);


                //restore colors after rendering framebuffer with ID colors
                drawArea.DocInter.BackGroundColor = drawArea.DocInter.BackGroundColor;

                // Same decoding; the first non-black pixel in bottom-up order decides the result.
                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                int byteCount = size * size * 3;
                for (int k = 0; k < byteCount; k += 3)
                {
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        if (colorIndex < drawArea.DocInter.ColorSelectionList.Count)
                        {
                            return drawArea.DocInter.ColorSelectionList[colorIndex];
                        }
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// Метод для выбора большого количества объектов.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<norvoTia.Objects.sdSelectBase> PickObjectsAtPoint(norvoTia.sdGeometry.Point2D point, norvoTia.Main.sdDrawArea area, int regionSize, System.Collections.Generic.List<norvoTia.Objects.sdSelectBase> objects)
        {
            // Integer division, as in the other int-sized pickers.
            double halfRegion = regionSize / 2;
            int left = (int)(point.x - halfRegion);
            int bottom = (int)(point.y - halfRegion);

            frus = new sdFrustumClass(point, left, bottom, regionSize, regionSize, this);

            // PickInFrustum refills ColorSelectionList before the readback.
            this.PickInFrustum(objects);


            {
                int size = regionSize; byte[] pixels = new byte[3 * size * size];


                double half = size / 2;
                int readX = (int)(point.x - half);
                int readY = (int)(this.TopOffset - (point.y + half));

                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);

                Gl.glReadBuffer(Gl.GL_BACK);

                // This read is not split on Is32Bit; it always requests RGB bytes.
                Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);


                //restore colors after rendering framebuffer with ID colors
                drawArea.DocInter.BackGroundColor = drawArea.DocInter.BackGroundColor;

                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                // One entry is added per matching pixel, so an object that covers n pixels of the
                // square appears n times, in bottom-up scan order.
                List<norvoTia.Objects.sdSelectBase> objAR = new List<norvoTia.Objects.sdSelectBase>();
                int byteCount = size * size * 3;
                for (int k = 0; k < byteCount; k += 3)
                {
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        if (colorIndex < drawArea.DocInter.ColorSelectionList.Count)
                        {
                            norvoTia.Objects.sdSelectBase picked = drawArea.DocInter.ColorSelectionList[colorIndex];
                            objAR.Add(picked);
                        }
                    }
                }

                // An empty list, never null, is returned when nothing is hit.
                return objAR;
            }

        }

        /// <summary>
        /// Метод для выбора большого количества объектов.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<norvoTia.Objects.sdSelectBase> colorPickingManyObject(Point2D point, int RegionSize, System.Collections.Generic.List<sdSelectBase> objs)
        {
            // With no entities in the draw area the method returns null rather than an empty list.
            if (drawArea.Entities.Count == 0) return null;

            sdViewport viewport = drawArea.ActiveView;
            int x, y, width, height;

            // The viewport is inset by 2 pixels on each side: a 800 × 600 view at (0,0) becomes
            // 796 × 596 at (2,2).
            int margin = 2;
            {
                x = viewport.X + margin;
                y = viewport.Y + margin;
                width = viewport.Width - margin - margin;
                height = viewport.Height - margin - margin;
            }
            Gl.glViewport(x, y, width, height);

            List<norvoTia.Objects.sdSelectBase> result = new List<sdSelectBase>();

            // The pick pass draws into the back buffer, and RestoreColorPickerViewEx is called
            // with the first depth texture before any pixels are read.
            RenderPickWithFrustum(objs);



            sdViewport activeView = drawArea.ActiveView;
            RestoreColorPickerViewEx(drawArea, activeView, objs, this.DepthTexture[0]);


            {
                Gl.glReadBuffer(Gl.GL_BACK);
                int size = RegionSize; byte[] pixels = new byte[3 * size * size];


                double half = size / 2;
                int readX = (int)(point.x - half);
                int readY = (int)(this.TopOffset - (point.y + half));

                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);

                Gl.glReadBuffer(Gl.GL_BACK);

                Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);



                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                int byteCount = size * size * 3;
                // Keyed by decoded index, so each object is added once, in the order its first
                // pixel appears in the scan.
                Dictionary<int, norvoTia.Objects.sdSelectBase> seen = new Dictionary<int, norvoTia.Objects.sdSelectBase>();
                for (int k = 0; k < byteCount; k += 3)
                {
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        if (colorIndex < drawArea.DocInter.ColorSelectionList.Count)
                        {
                            norvoTia.Objects.sdSelectBase picked = drawArea.DocInter.ColorSelectionList[colorIndex];

                            // A repeated index means the same object covers another pixel; it is
                            // not added twice.
                            if (!seen.ContainsKey(colorIndex))
                            {
                                result.Add(picked);
                                seen.Add(colorIndex, picked);
                            }
                        }
                    }
                }
            }

            // Returns an empty list when the square has no decodable pixels.
            return result;

        }

        /// <summary>
        /// Метод для выделения области в пикинг буфере
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal System.Collections.ArrayList PickManyArrayList(norvoTia.sdGeometry.Point2D point, int regionSize, System.Collections.Generic.List<sdSelectBase> objects)
        {
            // null for an empty draw area, unlike the empty ArrayList returned below when
            // ColorSelectionList is empty.
            if (drawArea.Entities.Count == 0) return null;

            sdViewport viewport = drawArea.ActiveView;
            int x, y, width, height;

            int margin = 2;
            {
                x = viewport.X + margin;
                y = viewport.Y + margin;
                width = viewport.Width - margin - margin;
                height = viewport.Height - margin - margin;
            }
            Gl.glViewport(x, y, width, height);

            System.Collections.ArrayList result = new System.Collections.ArrayList();

            // The pick volume covers the whole view from (0,0), ViewWidth wide and TopOffset high.
            frus = new sdFrustumClass(default(Point2D), 0, 0, ViewWidth, TopOffset, this);

            RenderFrustumPickPass();



            sdViewport activeView = drawArea.ActiveView;
            RestoreColorPickerViewEx(drawArea, activeView, objects, this.DepthTexture[0]);


            {
                Gl.glReadBuffer(Gl.GL_BACK);
                int size = regionSize; byte[] pixels = new byte[3 * size * size];


                double half = size / 2;
                int readX = (int)(point.x - half);
                int readY = (int)(this.TopOffset - (point.y + half));

                // No alignment is set here, so the read uses whatever GL_PACK_ALIGNMENT is
                // currently in effect.
                Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);


                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                // This check comes after the readback, so the pass and the read always run even
                // when the list is empty.
                if (drawArea.DocInter.ColorSelectionList.Count == 0) return result;
                Dictionary<int, norvoTia.Objects.sdSelectBase> seen = new Dictionary<int, norvoTia.Objects.sdSelectBase>();
                // The result is a non-generic ArrayList holding each distinct object once, in
                // order of first appearance.
                for (int k = 0, byteCount = size * size * 3; k < byteCount; k += 3)
                {
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        if (colorIndex < drawArea.DocInter.ColorSelectionList.Count)
                        {
                            norvoTia.Objects.sdSelectBase picked = drawArea.DocInter.ColorSelectionList[colorIndex];

                            if (!seen.ContainsKey(colorIndex))
                            {
                                result.Add(picked);
                                seen.Add(colorIndex, picked);
                            }
                        }
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Block picker that returns each distinct object found in a square around point as an
        /// ArrayList. It returns null when the draw area has no entities and an empty list when
        /// ColorSelectionList is empty. The pick volume spans the whole view, RenderColorPickPass
        /// draws the ID colors, and RestoreColorPickerViewEx runs before the back buffer is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Collections.ArrayList IcolorPickingManyObjectBlock(norvoTia.sdGeometry.Point2D point, int RegionSize, System.Collections.Generic.List<sdSelectBase> objs)
        {
            if (drawArea.Entities.Count == 0) return null;

            System.Collections.ArrayList result = new System.Collections.ArrayList();

            frus = new sdFrustumClass(default(Point2D), 0, 0, ViewWidth, TopOffset, this);

            RenderColorPickPass();



            sdViewport activeView = drawArea.ActiveView;
            RestoreColorPickerViewEx(drawArea, activeView, objs, this.DepthTexture[0]);


            {

                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);

                Gl.glReadBuffer(Gl.GL_BACK);
                // The buffer holds 4 bytes per pixel, but the read is RGB and the loop below scans
                // only the first 3 * size * size bytes.
                int size = RegionSize; byte[] pixels = new byte[4 * size * size];

                double half = size / 2;
                int readX = (int)(point.x - half);
                int readY = (int)(this.TopOffset - (point.y + half));

                if (Is32Bit)
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                else
                    Gl.glReadPixels(readX, readY, size, size, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);


                int colorBase = norvoTia.Objects.sdSelectBase.ColorArraySize + 1;
                if (drawArea.DocInter.ColorSelectionList.Count == 0) return result;
                Dictionary<int, norvoTia.Objects.sdSelectBase> seen = new Dictionary<int, norvoTia.Objects.sdSelectBase>();
                // Decoded indices are deduplicated through seen, so each object is added once in
                // bottom-up scan order.
                for (int k = 0, byteCount = size * size * 3; k < byteCount; k += 3)
                {
                    if (pixels[k] != 0 || pixels[k + 1] != 0 || pixels[k + 2] != 0)
                    {
                        int colorIndex = pixels[k] - 1 + pixels[k + 1] * colorBase + pixels[k + 2] * colorBase * colorBase;
                        if (colorIndex < drawArea.DocInter.ColorSelectionList.Count)
                        {
                            norvoTia.Objects.sdSelectBase picked = drawArea.DocInter.ColorSelectionList[colorIndex];

                            if (!seen.ContainsKey(colorIndex))
                            {
                                result.Add(picked);
                                seen.Add(colorIndex, picked);
                            }
                        }
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Метод для выделеления текстуры.
        /// </summary>
        /// <param name="id"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AssignTextureID(int[] id)
        {
            // Generates one texture name and stores it in id[0]; id needs at least one element.
            Gl.glGenTextures(1, id);
        }

        /// <summary>
        /// Метод для создания текстур.
        /// </summary>
        /// <param name="num"></param>
        /// <param name="id"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void glGenTextures(int num, out int id)
        {
            // Thin wrapper over Gl.glGenTextures that returns a single generated name through id.
            Gl.glGenTextures(num, out id);
        }


        /// <summary>
        /// Метод копирования порции draw назначенного в качестве текстуры.
        /// </summary>
        /// <param name="portionImage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CopyViewToTexture(norvoTia.Utility.sdPortionImage portionImage)
        {
            Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
            Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
            Gl.glReadBuffer(Gl.GL_BACK);
            // Chooses the smallest square of 256, 512, 1024 or 2048 that holds both the view width
            // and TopOffset. For example, an 800 × 600 view fails the 256 and 512 tests and gets
            // 1024; anything larger than 1024 in either direction gets 2048.
            if (ViewWidth <= 256 && TopOffset <= 256) portionImage.saizView = 256;
            else
            if (ViewWidth <= 512 && TopOffset <= 512) portionImage.saizView = 512;
            else
            if (ViewWidth <= 1024 && TopOffset <= 1024) portionImage.saizView = 1024;
            else portionImage.saizView = 2048;

            // TextureIds[0] must already be a generated texture name, for example from
            // AssignTextureID.
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, portionImage.TextureIds[0]);


            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
            // Nearest filtering samples copied pixels without blending neighbours.
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
            // Copies a saizView × saizView square from the lower-left corner of the back buffer
            // into level 0 of the bound texture. A view smaller than that square leaves part of
            // the texture outside the drawn area.
            Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, 0, 0, portionImage.saizView, portionImage.saizView, 0);
        }


        /// <summary>
        /// Обновляет координаты порции изображения.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="portionImage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdatePortionImage(norvoTia.Main.sdDrawArea area, norvoTia.Utility.sdPortionImage portionImage)
        {
            // Delegates entirely to ComputePortionPoints.
            ComputePortionPoints(area, portionImage);
        }

        /// <summary>
        /// Вычисляет мировые координаты углов порции изображения и их текстурные координаты.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="portionImage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputePortionPoints(norvoTia.Main.sdDrawArea area, norvoTia.Utility.sdPortionImage portionImage)
        {
            int[] viewportParams = new int[4];

            // The current viewport is queried into the array, which is then refilled from
            // portionImage.rect below.
            Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewportParams);
            int i = 0;
            for (; i < 4; ++i)
                portionImage.Vertices[i] = new norvoTia.sdGeometry.Point3D(0, 0, 0);



            // The four corners of rect go through GetWorldPointEx in the order (X,Y), (X,Y+H),
            // (X+W,Y+H), (X+W,Y), so Vertices and Points share corner order.
            portionImage.Vertices[0] = this.GetWorldPointEx(new norvoTia.sdGeometry.Point3D(portionImage.rect.X, portionImage.rect.Y, 0));
            portionImage.Vertices[1] = this.GetWorldPointEx(new norvoTia.sdGeometry.Point3D(portionImage.rect.X, portionImage.rect.Y + portionImage.rect.Height, 0));
            portionImage.Vertices[2] = this.GetWorldPointEx(new norvoTia.sdGeometry.Point3D(portionImage.rect.X + portionImage.rect.Width, portionImage.rect.Y + portionImage.rect.Height, 0));
            portionImage.Vertices[3] = this.GetWorldPointEx(new norvoTia.sdGeometry.Point3D(portionImage.rect.X + portionImage.rect.Width, portionImage.rect.Y, 0));


            // Fresh zero points are stored first so that only x and y are written below and z
            // stays 0.
            for (i = 0; i < 4; ++i)
                portionImage.Points[i] = new Point3D(0, 0, 0);


            {
                // The rectangle is truncated to integers here, and these values feed Points 1 to
                // 3, while Points[0].x uses the unrounded rect.X.
                viewportParams[0] = (int)portionImage.rect.X; viewportParams[1] = (int)portionImage.rect.Y; viewportParams[2] = (int)portionImage.rect.Width; viewportParams[3] = (int)portionImage.rect.Height;

                float offsetY = viewportParams[1];

                portionImage.Points[0].x = (double)portionImage.rect.X / portionImage.saizView;
                // Texture coordinates are pixel positions divided by saizView, with y flipped
                // against TopOffset. For example, rect (100, 50, 200, 100), TopOffset 600 and
                // saizView 1024 give Points[0] = (100/1024, 550/1024) ≈ (0.098, 0.537).
                portionImage.Points[0].y = (double)(TopOffset - offsetY) / portionImage.saizView;

                portionImage.Points[1].x = (double)viewportParams[0] / portionImage.saizView;
                // The bottom edge in texture space lies H rows lower. With the same numbers,
                // Points[1] = (100/1024, 450/1024) ≈ (0.098, 0.439).
                portionImage.Points[1].y = (double)(TopOffset - (offsetY + viewportParams[3])) / portionImage.saizView;

                // The right edge adds the width: Points[2] = (300/1024, 450/1024) ≈ (0.293, 0.439)
                // for the same rectangle.
                portionImage.Points[2].x = (double)(viewportParams[0] + viewportParams[2]) / portionImage.saizView;
                portionImage.Points[2].y = (double)(TopOffset - (offsetY + viewportParams[3])) / portionImage.saizView;

                // Points[3] closes the quad at the top-right: (300/1024, 550/1024) ≈ (0.293,
                // 0.537) in the example.
                portionImage.Points[3].x = (double)(viewportParams[0] + viewportParams[2]) / portionImage.saizView;
                portionImage.Points[3].y = (double)(TopOffset - offsetY) / portionImage.saizView;
            }
        }
    }
}
