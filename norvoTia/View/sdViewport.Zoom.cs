/*
 * Zooming and screen-extent code for sdViewport. The bounds methods seed a screen-space min/max
 * box from the first usable point and then widen it through per-object callbacks; an origin-valued
 * maxPoint or minPoint counts as unset. The window-zoom methods turn two drag corners into one of
 * three changes: a scale and translation folded into GlMatrix, a smaller OrthoSize, or a rectangle
 * passed to MapCurrentRect. The Zoomming overloads and ZoomStep inset or outset the whole view
 * rectangle by a margin. The cursor-anchored zooms record the world point under the cursor first
 * and pan afterwards so it stays under the cursor, while dimensioning mode routes zooms to
 * perspectView.
 */
using OffsetTools;
using norvoTia.Utility;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace norvoTia.View
{
	public partial class sdViewport : IViewPort
	{
	#region methods
        /// <summary>
        /// Computes the screen-space extent of objects for orthographic projection. It finds four
        /// extreme world positions, minimum and maximum along the frustum's horizontal and vertical
        /// zoom values, and projects only those to the window. An origin maxPoint or minPoint is
        /// seeded here; otherwise the caller's values are only widened. When objects is empty and
        /// NotifyMaxMinWindow adds nothing, the method returns without touching them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetOrthographicBounds(List<norvoTia.Objects.sdBase> objects, ref Point3D maxPoint, ref Point3D minPoint, bool skipFrozen)
        {
            Point3D point = default(Point3D);
            OffsetTools.BoundsProbe minHorz = new OffsetTools.BoundsProbe();
            OffsetTools.BoundsProbe maxHorz = new OffsetTools.BoundsProbe();
            OffsetTools.BoundsProbe minVert = new OffsetTools.BoundsProbe();
            OffsetTools.BoundsProbe maxVert = new OffsetTools.BoundsProbe();
            double horizontal = 0d;
            double vertical = 0d;
            // The list goes to the draw area before any object point is added, so points[0] may
            // come from there rather than from the first object.
            Point3DList points = new Point3DList();
            DrawArea.NotifyMaxMinWindow(points);
            norvoTia.Objects.sdBase firstObject;
            int index;
            // Picks the first object whose first point is not NaN, skipping frozen ones when
            // skipFrozen is set. If none qualifies, firstObject stays objects[0], so that object's
            // point is still added.
            if (objects.Count > 0)
            {
                firstObject = objects[0];
                for (index = 0; index < objects.Count; index++)
                {
                    if (skipFrozen)
                    {
                        if (objects[index].Frozen)
                        {
                            continue;
                        }
                        point = objects[index].GetFirstPoint();
                        if (point.IsNaN())
                        {
                            continue;
                        }
                        firstObject = objects[index];
                        break;
                    }
                    else
                    {
                        point = objects[index].GetFirstPoint();
                        if (!point.IsNaN())
                        {
                            firstObject = objects[index];
                            break;
                        }
                    }
                }
                // Read again from the chosen object because the loop's last point may belong to a
                // skipped object.
                point = firstObject.GetFirstPoint();
                points.Add(point);
            }
            // Only reached with an empty objects list and nothing added by NotifyMaxMinWindow.
            if (points.Count == 0)
            {
                return;
            }
            // All four probes start at points[0] with its horizontal and vertical zoom values, so
            // every later comparison is against a real position.
            point = points[0];
            DrawArea.Renderer.Frustum.GetFrustumZoomValue(ref point, ref horizontal, ref vertical);
            minHorz.Distance = horizontal;
            minHorz.Position = point;
            maxHorz.Distance = horizontal;
            maxHorz.Position = point;
            minVert.Distance = vertical;
            minVert.Position = point;
            maxVert.Distance = vertical;
            maxVert.Position = point;
            int objIndex;
            // Each eligible object updates the probes itself through FindExtremeVertices, using
            // the same frustum. The frozen filter matches the one in the seed search.
            for (objIndex = 0; objIndex < objects.Count; objIndex++)
            {
                if (!skipFrozen || !objects[objIndex].Frozen)
                {
                    objects[objIndex].FindExtremeVertices(minHorz, maxHorz, minVert, maxVert, DrawArea.Renderer.Frustum);
                }
            }
            int pointIndex;
            // Index 0 already seeded the probes, so only the remaining list points are compared.
            // The backing array is used because GetFrustumZoomValue needs the point by ref.
            for (pointIndex = 1; pointIndex < points.Count; pointIndex++)
            {
                DrawArea.Renderer.Frustum.GetFrustumZoomValue(ref points._array[pointIndex], ref horizontal, ref vertical);
                // The four checks are independent, so one point can become the new minimum on one
                // axis and the new maximum on the other.
                if (horizontal < minHorz.Distance)
                {
                    minHorz.Position = points._array[pointIndex];
                    minHorz.Distance = horizontal;
                }
                if (horizontal > maxHorz.Distance)
                {
                    maxHorz.Position = points._array[pointIndex];
                    maxHorz.Distance = horizontal;
                }
                if (vertical < minVert.Distance)
                {
                    minVert.Position = points._array[pointIndex];
                    minVert.Distance = vertical;
                }
                if (vertical > maxVert.Distance)
                {
                    maxVert.Position = points._array[pointIndex];
                    maxVert.Distance = vertical;
                }
            }
            // An extreme along one frustum direction can still decide any window axis, so all four
            // positions go through the x, y and z checks below.
            norvoTia.External.Rendering.IRenderer renderer = DrawArea.Renderer;
            int cornerCount = 4;
            Point3D[] corners = new Point3D[4];
            corners[0] = new Point3D(minHorz.Position);
            corners[1] = new Point3D(maxHorz.Position);
            corners[2] = new Point3D(minVert.Position);
            corners[3] = new Point3D(maxVert.Position);
            // Refreshes the renderer's matrix before any GetWindowPointEx call so projections use
            // the current view.
            DrawArea.Renderer.UpdateCurrentMatrix();
            // An origin maxPoint counts as unset and is seeded with the projected corners[0];
            // otherwise the caller's value is kept.
            if (maxPoint.IsOrigin())
            {
                maxPoint = renderer.GetWindowPointEx(corners[0]);
            }
            // An unset minPoint copies maxPoint field by field, giving a zero-size box to grow
            // from.
            if (minPoint.IsOrigin())
            {
                minPoint.X = maxPoint.X;
                minPoint.Y = maxPoint.Y;
                minPoint.Z = maxPoint.Z;
            }
            // The else-if is enough once min <= max holds, because a coordinate above max cannot
            // also be below min. Example: min.x 10, max.x 50 and point.x 70 raise max.x to 70 and
            // leave min.x as it is.
            for (int cornerIndex = 1; cornerIndex < cornerCount; cornerIndex++)
            {
                point = DrawArea.Renderer.GetWindowPointEx(corners[cornerIndex]);
                if (maxPoint.x < point.x)
                {
                    maxPoint.x = point.x;
                }
                else if (minPoint.x > point.x)
                {
                    minPoint.x = point.x;
                }
                if (maxPoint.y < point.y)
                {
                    maxPoint.y = point.y;
                }
                else if (minPoint.y > point.y)
                {
                    minPoint.y = point.y;
                }
                if (maxPoint.z < point.z)
                {
                    maxPoint.z = point.z;
                }
                else if (minPoint.z > point.z)
                {
                    minPoint.z = point.z;
                }
            }
        }

        /// <summary>
        /// Same contract as GetOrthographicBounds: origin values mean unset and existing values
        /// only widen. For perspective, each eligible object widens the box itself through
        /// ExpandBounds with the renderer. Orthographic projection is handed off entirely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetObjectsBounds(List<norvoTia.Objects.sdBase> objects, ref Point3D maxPoint, ref Point3D minPoint, bool skipFrozen)
        {
            if (Projection == ProjType.Orthographic)
            {
                GetOrthographicBounds(objects, ref maxPoint, ref minPoint, skipFrozen);
                return;
            }
            Point3D point = default(Point3D);
            Point3DList points = new Point3DList();
            DrawArea.NotifyMaxMinWindow(points);
            norvoTia.Objects.sdBase firstObject;
            // Takes the first non-frozen object when skipFrozen is set, otherwise objects[0].
            // There is no NaN check here, and if every object is frozen it falls back to
            // objects[0].
            int index;
            if (objects.Count > 0)
            {
                firstObject = objects[0];
                for (index = 0; index < objects.Count; index++)
                {
                    if (skipFrozen)
                    {
                        if (objects[index].Frozen)
                        {
                            continue;
                        }
                        firstObject = objects[index];
                        break;
                    }
                    else
                    {
                        firstObject = objects[index];
                        break;
                    }
                }
                point = firstObject.GetFirstPoint();
                points.Add(point);
            }
            if (points.Count == 0)
            {
                return;
            }
            point = points[0];
            norvoTia.External.Rendering.IRenderer renderer = DrawArea.Renderer;
            // The matrix is refreshed right before projecting, so the seed uses the current view.
            if (maxPoint.IsOrigin())
            {
                renderer.UpdateCurrentMatrix();
                maxPoint = renderer.GetWindowPointEx(point);
            }
            if (minPoint.IsOrigin())
            {
                minPoint.X = maxPoint.X;
                minPoint.Y = maxPoint.Y;
                minPoint.Z = maxPoint.Z;
            }
            // Refreshed again before projecting the remaining list points, and the min/max updates
            // follow the same else-if rule as the orthographic version.
            renderer.UpdateCurrentMatrix();
            for (int pointIndex = 1; pointIndex < points.Count; pointIndex++)
            {
                point = renderer.GetWindowPointEx(points[pointIndex]);
                if (maxPoint.x < point.x)
                {
                    maxPoint.x = point.x;
                }
                else if (minPoint.x > point.x)
                {
                    minPoint.x = point.x;
                }
                if (maxPoint.y < point.y)
                {
                    maxPoint.y = point.y;
                }
                else if (minPoint.y > point.y)
                {
                    minPoint.y = point.y;
                }
                if (maxPoint.z < point.z)
                {
                    maxPoint.z = point.z;
                }
                else if (minPoint.z > point.z)
                {
                    minPoint.z = point.z;
                }
            }
            for (int objIndex = 0; objIndex < objects.Count; objIndex++)
            {
                norvoTia.Objects.sdBase obj = objects[objIndex];
                // Refreshed before every object, skipped or not, so each ExpandBounds call sees a
                // freshly updated matrix.
                renderer.UpdateCurrentMatrix();
                if (!skipFrozen || !objects[objIndex].Frozen)
                {
                    obj.ExpandBounds(ref maxPoint, ref minPoint, renderer);
                }
            }
        }

        /// <summary>
        /// Corners closer than 0.01 are treated as a click and ignored. Otherwise orthographic and
        /// perspective views take separate paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ZoomWindow(norvoTia.sdGeometry.Point2D point0, norvoTia.sdGeometry.Point2D point1)
        {
            if (point0.Distance(point1) < 0.01)
            {
                return;
            }
            if (Projection == ProjType.Orthographic)
            {
                ZoomWindowOrthographic(point0, point1);
                return;
            }
            ZoomWindowPerspective(point0, point1);
        }

        /// <summary>
        /// Zooms so the dragged rectangle fills targetRect. The renderer's viewport values are
        /// replaced by targetRect, the scale is the smaller of the two size ratios so the whole
        /// drag fits, and the offset brings the drag center to the target center. Both are combined
        /// with GlMatrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ZoomWindowInRect(norvoTia.sdGeometry.Point2D corner0, norvoTia.sdGeometry.Point2D corner1, CRectD targetRect)
        {
            norvoTia.External.Rendering.IRenderer renderer = DrawArea.Renderer;
            Point3D start = new Point3D(corner0.X, corner0.Y, 0.5);
            Point3D end = new Point3D(corner1.X, corner1.Y, 0.5);
            // Drag height and width in pixels; below they are replaced by the fit ratios.
            double scaleY = Math.Abs(corner0.Y - corner1.Y);
            double scaleX = Math.Abs(corner0.X - corner1.X);
            double scale;
            int[] viewport = new int[4];
            renderer.GetViewport(viewport);
            viewport[0] = (int)targetRect.left;
            viewport[1] = (int)targetRect.bottom;
            viewport[2] = (int)targetRect.Width();
            viewport[3] = (int)Math.Abs(targetRect.Height());
            // Example: a target of 800x600 and a drag of 200x100 give scaleY 6 and scaleX 4. The
            // smaller value, 4, is chosen so the 200-pixel width still fits.
            scaleY = viewport[3] / scaleY;
            scaleX = viewport[2] / scaleX;
            if (scaleY < scaleX)
            {
                scale = scaleY;
            }
            else
            {
                scale = scaleX;
            }
            Point3D center = new Point3D(0d, 0d, 0d);
            center = start.midPoint(end);
            double halfWidth = viewport[2] / 2d;
            double halfHeight = viewport[3] / 2d;
            // Makes the drag center relative to the viewport origin and flips Y against the client
            // height.
            center.x = center.x - viewport[0];
            center.y = DrawArea.ClientHeight - center.Y - viewport[1];
            // Pixel offset from the drag center to the viewport center; translating by it brings
            // the drag center to the middle.
            double offsetX = halfWidth - center.X;
            double offsetY = halfHeight - center.Y;
            // Pixels become world units through the smaller viewport side, which spans 2 *
            // OrthoSize. Example: 800x600 with OrthoSize 10 gives 20/600 units per pixel, so a
            // 60-pixel offset becomes 2 units.
            if (viewport[2] <= viewport[3])
            {
                offsetX = offsetX * DrawArea.OrthoSize * 2d / viewport[2];
                offsetY = offsetY * DrawArea.OrthoSize * 2d / viewport[2];
            }
            else
            {
                offsetX = offsetX * DrawArea.OrthoSize * 2d / viewport[3];
                offsetY = offsetY * DrawArea.OrthoSize * 2d / viewport[3];
            }
            // Resets the renderer's current matrix; the resulting view is written into GlMatrix.
            renderer.LoadIdentity();
            double[,] matrix = new double[4, 4];
            // GlMatrix is in the 16-element OpenGL layout. It is unpacked to 4x4, combined with
            // the translation and scale by matrix4x4PreMultiply, and packed back.
            sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, matrix);
            sdMatrix transform = new sdMatrix();
            transform.SetIdentity();
            transform.Translate(offsetX, offsetY, 0d);
            // The scale is about the origin and is added after the translation.
            transform.Scale(scale, scale, scale, new Point3D(0d, 0d, 0d));
            transform.matrix4x4PreMultiply(transform.mat, matrix);
            sdMatrix.Past4x4to16MatrixOpenGL(matrix, GlMatrix);
        }

        /// <summary>
        /// Orthographic window zoom. It divides OrthoSize by the fit scale and only translates
        /// GlMatrix. The offsets are converted with the old OrthoSize because the pixel offset was
        /// measured at the current zoom.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ZoomWindowOrthographic(norvoTia.sdGeometry.Point2D corner0, norvoTia.sdGeometry.Point2D corner1)
        {
            norvoTia.External.Rendering.IRenderer renderer = DrawArea.Renderer;
            Point3D start = new Point3D(corner0.X, corner0.Y, 0.5);
            Point3D end = new Point3D(corner1.X, corner1.Y, 0.5);
            double scaleY = Math.Abs(corner0.Y - corner1.Y);
            double scaleX = Math.Abs(corner0.X - corner1.X);
            double scale;
            int[] viewport = new int[4];
            renderer.GetViewport(viewport);
            // Uses the renderer's current viewport, including its origin, as reported by
            // GetViewport.
            scaleY = viewport[3] / scaleY;
            scaleX = viewport[2] / scaleX;
            if (scaleY < scaleX)
            {
                scale = scaleY;
            }
            else
            {
                scale = scaleX;
            }
            Point3D center = new Point3D(0d, 0d, 0d);
            center = start.midPoint(end);
            double halfWidth = viewport[2] / 2d;
            double halfHeight = viewport[3] / 2d;
            center.x = center.x - viewport[0];
            center.y = DrawArea.ClientHeight - center.Y - viewport[1];
            double offsetX = halfWidth - center.X;
            double offsetY = halfHeight - center.Y;
            if (viewport[2] <= viewport[3])
            {
                offsetX = offsetX * DrawArea.OrthoSize * 2d / viewport[2];
                offsetY = offsetY * DrawArea.OrthoSize * 2d / viewport[2];
            }
            else
            {
                offsetX = offsetX * DrawArea.OrthoSize * 2d / viewport[3];
                offsetY = offsetY * DrawArea.OrthoSize * 2d / viewport[3];
            }
            // Example: OrthoSize 10 and scale 4 give 2.5, so a smaller region fills the view. This
            // must follow the offset conversion above.
            DrawArea.OrthoSize = DrawArea.OrthoSize / scale;
            renderer.LoadIdentity();
            double[,] matrix = new double[4, 4];
            sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, matrix);
            sdMatrix transform = new sdMatrix();
            transform.SetIdentity();
            transform.Translate(offsetX, offsetY, 0d);
            transform.matrix4x4PreMultiply(transform.mat, matrix);
            sdMatrix.Past4x4to16MatrixOpenGL(matrix, GlMatrix);
        }

        /// <summary>
        /// Same computation as ZoomWindowInRect, but against the renderer's current viewport
        /// instead of a given rectangle. The zoom goes into GlMatrix as a scale while OrthoSize is
        /// left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ZoomWindowScaled(norvoTia.sdGeometry.Point2D corner0, norvoTia.sdGeometry.Point2D corner1)
        {
            norvoTia.External.Rendering.IRenderer renderer = DrawArea.Renderer;
            Point3D start = new Point3D(corner0.X, corner0.Y, 0.5);
            Point3D end = new Point3D(corner1.X, corner1.Y, 0.5);
            double scaleY = Math.Abs(corner0.Y - corner1.Y);
            double scaleX = Math.Abs(corner0.X - corner1.X);
            double scale;
            int[] viewport = new int[4];
            renderer.GetViewport(viewport);
            scaleY = viewport[3] / scaleY;
            scaleX = viewport[2] / scaleX;
            if (scaleY < scaleX)
            {
                scale = scaleY;
            }
            else
            {
                scale = scaleX;
            }
            Point3D center = new Point3D(0d, 0d, 0d);
            center = start.midPoint(end);
            double halfWidth = viewport[2] / 2d;
            double halfHeight = viewport[3] / 2d;
            center.x = center.x - viewport[0];
            center.y = DrawArea.ClientHeight - center.Y - viewport[1];
            double offsetX = halfWidth - center.X;
            double offsetY = halfHeight - center.Y;
            if (viewport[2] <= viewport[3])
            {
                offsetX = offsetX * DrawArea.OrthoSize * 2d / viewport[2];
                offsetY = offsetY * DrawArea.OrthoSize * 2d / viewport[2];
            }
            else
            {
                offsetX = offsetX * DrawArea.OrthoSize * 2d / viewport[3];
                offsetY = offsetY * DrawArea.OrthoSize * 2d / viewport[3];
            }
            renderer.LoadIdentity();
            double[,] matrix = new double[4, 4];
            sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, matrix);
            sdMatrix transform = new sdMatrix();
            transform.SetIdentity();
            transform.Translate(offsetX, offsetY, 0d);
            transform.Scale(scale, scale, scale, new Point3D(0d, 0d, 0d));
            transform.matrix4x4PreMultiply(transform.mat, matrix);
            sdMatrix.Past4x4to16MatrixOpenGL(matrix, GlMatrix);
        }

        /// <summary>
        /// Measures scale and centering against ViewWidth2 and ViewHeight2 instead of the renderer
        /// viewport. It composes scale, translation and the old GlMatrix with the renderer's matrix
        /// calls, then reads the result back into GlMatrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ZoomWindowGl(norvoTia.sdGeometry.Point2D corner0, norvoTia.sdGeometry.Point2D corner1)
        {
            norvoTia.External.Rendering.IRenderer renderer = DrawArea.Renderer;
            Point3D start = new Point3D(corner0.X, corner0.Y, 0.5);
            Point3D end = new Point3D(corner1.X, corner1.Y, 0.5);
            double scaleY = Math.Abs(corner0.Y - corner1.Y);
            double scaleX = Math.Abs(corner0.X - corner1.X);
            scaleY = ViewHeight2 / scaleY;
            scaleX = ViewWidth2 / scaleX;
            double scale;
            if (scaleY < scaleX)
            {
                scale = scaleY;
            }
            else
            {
                scale = scaleX;
            }
            int[] viewport = new int[4];
            renderer.GetViewport(viewport);
            // Gap between the client height and the view's far edge. Subtracting it and
            // ViewOriginX moves the corners into view-local pixels, and Y is not flipped here as
            // it is in the other variants.
            double bottomOffset = DrawArea.ClientHeight - (double)(ViewOriginY + ViewHeight2);
            start.X -= ViewOriginX;
            end.X -= ViewOriginX;
            start.Y -= bottomOffset;
            end.Y -= bottomOffset;
            // The viewport origin is removed as well, so the corners are relative to both the view
            // and the viewport.
            start.x = start.x - viewport[0];
            start.y = start.y - viewport[1];
            end.x = end.x - viewport[0];
            end.y = end.y - viewport[1];
            Point3D center = new Point3D(0d, 0d, 0d);
            center = start.midPoint(end);
            double halfWidth = ViewWidth2 / 2d;
            double halfHeight = ViewHeight2 / 2d;
            double offsetX = halfWidth - center.X;
            double offsetY = halfHeight - center.Y;
            // Same pixel-to-unit rule as the other variants, based on the smaller of the two view
            // sides.
            if (ViewWidth2 <= ViewHeight2)
            {
                offsetX = offsetX * DrawArea.OrthoSize * 2d / ViewWidth2;
                offsetY = offsetY * DrawArea.OrthoSize * 2d / ViewWidth2;
            }
            else
            {
                offsetX = offsetX * DrawArea.OrthoSize * 2d / ViewHeight2;
                offsetY = offsetY * DrawArea.OrthoSize * 2d / ViewHeight2;
            }
            renderer.LoadIdentity();
            double[,] matrix = new double[4, 4];
            sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, matrix);
            renderer.GetCurrentMatrix();
            // The renderer applies scale, then translation, then multiplies by the old GlMatrix.
            // The translation's Y is negated because the corner Y values were not flipped above.
            renderer.Scale(scale, scale, scale);
            renderer.Translate(offsetX, -offsetY, 0d);
            renderer.GetCurrentMatrix();
            renderer.GetCurrentMatrix();
            renderer.MultMatrix16(GlMatrix);
            // The product becomes the new GlMatrix.
            GlMatrix = renderer.GetCurrentMatrix();
        }

        /// <summary>
        /// Perspective window zoom. In dimensioning mode the rectangle goes to
        /// perspectView.Zoom3DRect and the draw area is refreshed. Otherwise the drag is converted
        /// to view-local coordinates and MapCurrentRect maps it against the whole viewport
        /// rectangle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ZoomWindowPerspective(norvoTia.sdGeometry.Point2D point0, norvoTia.sdGeometry.Point2D point1)
        {
            if (DrawArea.IsDimensioning)
            {
                perspectView.Zoom3DRect(point0, point1);
                DrawArea.Refresh();
            }
            else
            {
                int[] viewport = new int[4];
                DrawArea.Renderer.GetViewport(viewport);
                norvoTia.Utility.sdRect windowRect = new norvoTia.Utility.sdRect(point0.X, point0.Y, point1.X, point1.Y);
                // Uses the renderer viewport height, not ViewHeight2, for the bottom gap.
                double bottomOffset = DrawArea.ClientHeight - (double)(ViewOriginY + viewport[3]);
                CRectD zoomRect = new CRectD();
                zoomRect.left = windowRect.left - ViewOriginX;
                zoomRect.right = windowRect.right - ViewOriginX;
                zoomRect.bottom = windowRect.bottom - bottomOffset;
                zoomRect.top = windowRect.top - bottomOffset;
                // The viewport spans from 0,0 to its width and height.
                CRectD viewRect = new CRectD();
                viewRect.left = 0d;
                viewRect.right = viewport[2];
                viewRect.top = 0d;
                viewRect.bottom = viewport[3];
                MapCurrentRect(viewRect, zoomRect);
            }
        }

        /// <summary>
        /// Converts the drag into view-local coordinates in the same way, but maps it against a
        /// rectangle supplied by the caller instead of the whole view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ZoomWindowToRect(norvoTia.sdGeometry.Point2D corner0, norvoTia.sdGeometry.Point2D corner1, CRectD fullRect)
        {
            norvoTia.Utility.sdRect windowRect = new norvoTia.Utility.sdRect(corner0.X, corner0.Y, corner1.X, corner1.Y);
            double bottomOffset = DrawArea.ClientHeight - (double)(ViewOriginY + ViewHeight2);
            CRectD zoomRect = new CRectD();
            zoomRect.left = windowRect.left - ViewOriginX;
            zoomRect.right = windowRect.right - ViewOriginX;
            zoomRect.bottom = windowRect.bottom - bottomOffset;
            zoomRect.top = windowRect.top - bottomOffset;
            MapCurrentRect(fullRect, zoomRect);
        }

        /// <summary>
        /// Applies this viewport's window zoom to another viewport. The target first takes this
        /// viewport's current and full rectangles so the mapping starts from the same state. It
        /// then maps the drag and finally gets its own copy of GlMatrix; because Clone creates a
        /// separate array, later element changes in one viewport do not reach the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ZoomWindowInto(norvoTia.sdGeometry.Point2D corner0, norvoTia.sdGeometry.Point2D corner1, sdViewport target)
        {
            norvoTia.Utility.sdRect windowRect = new norvoTia.Utility.sdRect(corner0.X, corner0.Y, corner1.X, corner1.Y);
            double bottomOffset = DrawArea.ClientHeight - (double)(ViewOriginY + ViewHeight2);
            CRectD zoomRect = new CRectD();
            zoomRect.left = windowRect.left - ViewOriginX;
            zoomRect.right = windowRect.right - ViewOriginX;
            zoomRect.bottom = windowRect.bottom - bottomOffset;
            zoomRect.top = windowRect.top - bottomOffset;
            CRectD viewRect = new CRectD();
            viewRect.left = 0d;
            viewRect.right = ViewWidth2;
            viewRect.top = 0d;
            viewRect.bottom = ViewHeight2;
            target.m_rcCurrent.Set(m_rcCurrent);
            target.m_rcFull.Set(m_rcFull);
            target.MapCurrentRect(viewRect, zoomRect);
            target.GlMatrix = (double[])GlMatrix.Clone();
        }

        /// <summary>
        /// Zooms by an arbitrary factor about the cursor point win. The view rectangle is inset by
        /// margins to 1/scale of its size, centered on win and mapped to the view. The world point
        /// that was under win is projected again and the view is panned by the difference. A scale
        /// below 1 gives negative margins and zooms out; for example, 0.5 on width 1000 gives -500
        /// and a 2000-wide rectangle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Zoomming(double scale, Point3D win)
        {
            // Insets per side that make the view rectangle shrink by the scale. For example, width
            // 1000 and scale 2 give a margin of 250 on each side.
            double margin = (ViewWidth2 - 1d / scale * ViewWidth2) / 2d;
            double marginY = (ViewHeight2 - 1d / scale * ViewHeight2) / 2d;
            // Refreshes the view matrix before unprojecting, so worldPoint comes from the view as
            // it was before the zoom.
            DrawArea.Renderer.UpdateCurrentViewMatrix(this);
            Point3D worldPoint = DrawArea.GetWorldPoint(win);
            double bottomOffset = DrawArea.ClientHeight - (double)(ViewOriginY + ViewHeight2);
            // The rectangle is built in client coordinates and then shifted back by the same
            // origin and bottom gap, so zoomRect is the view inset by margin and marginY in
            // view-local coordinates.
            norvoTia.Utility.sdRect windowRect = new norvoTia.Utility.sdRect(ViewOriginX + margin, bottomOffset + marginY, ViewOriginX + (double)ViewWidth2 - margin, bottomOffset + ViewHeight2 - marginY);
            CRectD zoomRect = new CRectD();
            zoomRect.left = windowRect.left - ViewOriginX;
            zoomRect.right = windowRect.right - ViewOriginX;
            zoomRect.bottom = windowRect.bottom - bottomOffset;
            zoomRect.top = windowRect.top - bottomOffset;
            // Moves the inset rectangle so that its center lands on win.
            norvoTia.sdGeometry.Point2D shift = new norvoTia.sdGeometry.Point2D(win.x - zoomRect.Center.x, win.y - zoomRect.Center.y);
            zoomRect.Move(shift);
            CRectD viewRect = new CRectD();
            viewRect.left = 0d;
            viewRect.right = ViewWidth2;
            viewRect.top = 0d;
            viewRect.bottom = ViewHeight2;
            MapCurrentRect(viewRect, zoomRect);
            // Refreshed again so GetWindowPoint projects with the zoomed view.
            DrawArea.Renderer.UpdateCurrentViewMatrix(this);
            Point3D movedPoint = DrawArea.GetWindowPoint(worldPoint);
            // Pans by the pixel drift of the anchored point. Example: if the point now appears at
            // 420,310 while win is 400,300, the pan is 20,10.
            Pan(movedPoint.x - win.x, movedPoint.y - win.y);
        }

        /// <summary>
        /// One fixed zoom step using ScalingFactor. A positive direction insets each side by W -
        /// W/ScalingFactor; any other value gives a negative margin that enlarges the rectangle.
        /// Example: width 1000 and factor 1.25 give 200 and a 200..800 rectangle (zoom in), or -250
        /// and -250..1250 (zoom out). The margin comes from the width alone, is truncated to whole
        /// pixels and is applied to both axes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ZoomStep(int direction)
        {
            int margin = 0;
            if (direction > 0)
            {
                margin = (int)(ViewWidth2 - ViewWidth2 / ScalingFactor);
            }
            else
            {
                margin = (int)(ViewWidth2 - ViewWidth2 * ScalingFactor);
            }
            double bottomOffset = DrawArea.ClientHeight - (double)(ViewOriginY + ViewHeight2);
            norvoTia.Utility.sdRect windowRect = new norvoTia.Utility.sdRect(ViewOriginX + (double)margin, bottomOffset + margin, ViewOriginX + (double)ViewWidth2 - margin, bottomOffset + ViewHeight2 - margin);
            CRectD zoomRect = new CRectD();
            zoomRect.left = windowRect.left - ViewOriginX;
            zoomRect.right = windowRect.right - ViewOriginX;
            zoomRect.bottom = windowRect.bottom - bottomOffset;
            zoomRect.top = windowRect.top - bottomOffset;
            CRectD viewRect = new CRectD();
            viewRect.left = 0d;
            viewRect.right = ViewWidth2;
            viewRect.top = 0d;
            viewRect.bottom = ViewHeight2;
            MapCurrentRect(viewRect, zoomRect);
        }

        /// <summary>
        /// Same as ZoomStep, but the factor comes from the parameter, which hides the ScalingFactor
        /// member inside this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Zoomming(int dir, double ScalingFactor)
        {
            int margin = 0;
            if (dir > 0)
            {
                margin = (int)(ViewWidth2 - ViewWidth2 / ScalingFactor);
            }
            else
            {
                margin = (int)(ViewWidth2 - ViewWidth2 * ScalingFactor);
            }
            double bottomOffset = DrawArea.ClientHeight - (double)(ViewOriginY + ViewHeight2);
            norvoTia.Utility.sdRect windowRect = new norvoTia.Utility.sdRect(ViewOriginX + (double)margin, bottomOffset + margin, ViewOriginX + (double)ViewWidth2 - margin, bottomOffset + ViewHeight2 - margin);
            CRectD zoomRect = new CRectD();
            zoomRect.left = windowRect.left - ViewOriginX;
            zoomRect.right = windowRect.right - ViewOriginX;
            zoomRect.bottom = windowRect.bottom - bottomOffset;
            zoomRect.top = windowRect.top - bottomOffset;
            CRectD viewRect = new CRectD();
            viewRect.left = 0d;
            viewRect.right = ViewWidth2;
            viewRect.top = 0d;
            viewRect.bottom = ViewHeight2;
            MapCurrentRect(viewRect, zoomRect);
        }

        /// <summary>
        /// Wheel-style zoom about win, with three paths. Dimensioning mode hands the step to
        /// perspectView's frustum zoom. On screen it applies a margin step anchored at the cursor.
        /// While printing it scales GlMatrix directly by 1.1 or 1/1.1 and pans to keep the cursor
        /// point in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Zoomming(int dir, Point3D win)
        {
            if (DrawArea.IsDimensioning)
            {
                // Picks again only when the cursor has moved since the last call, then records the
                // new position truncated to int.
                if (LastScreenPoint.X != win.x || LastScreenPoint.Y != win.y)
                {
                    perspectView.PickAt(new Point2D((int)win.x, (int)win.y));
                }
                LastScreenPoint = new Point2D((int)win.x, (int)win.y);
                if (dir > 0)
                {
                    // 0.8333333 is 1/1.2, so one step in and one step out cancel.
                    perspectView.ZoomFrustum(0.8333333f, new Point2D((int)win.x, (int)win.y));
                    return;
                }
                perspectView.ZoomFrustum(1.2f, new Point2D((int)win.x, (int)win.y));
                return;
            }
            int margin, shrinkX, shrinkY, growX, growY;
            Point3D worldPoint;
            double bottomOffset;
            norvoTia.Utility.sdRect windowRect;
            CRectD zoomRect;
            Point2D shift;
            CRectD viewRect;
            Point3D movedPoint;
            if (!DrawArea.IsPrinting)
            {
                margin = 0;
                if (dir > 0)
                {
                    shrinkX = (int)(ViewWidth2 - ViewWidth2 / ScalingFactor);
                    shrinkY = (int)(ViewHeight2 - ViewHeight2 / ScalingFactor);
                    if (Math.Abs(shrinkX) < Math.Abs(shrinkY))
                    {
                        margin = shrinkX;
                    }
                    else
                    {
                        margin = shrinkY;
                    }
                }
                else
                {
                    growX = (int)(ViewWidth2 - ViewWidth2 * ScalingFactor);
                    growY = (int)(ViewHeight2 - ViewHeight2 * ScalingFactor);
                    if (Math.Abs(growX) < Math.Abs(growY))
                    {
                        margin = growX;
                    }
                    else
                    {
                        margin = growY;
                    }
                }
                // From here the steps match Zoomming(double, Point3D): anchor the world point, map
                // the recentred rectangle, then pan by the drift.
                DrawArea.Renderer.UpdateCurrentViewMatrix(this);
                worldPoint = DrawArea.GetWorldPoint(win);
                bottomOffset = DrawArea.ClientHeight - (double)(ViewOriginY + ViewHeight2);
                windowRect = new norvoTia.Utility.sdRect(ViewOriginX + (double)margin, bottomOffset + margin, ViewOriginX + (double)ViewWidth2 - margin, bottomOffset + ViewHeight2 - margin);
                zoomRect = new CRectD();
                zoomRect.left = windowRect.left - ViewOriginX;
                zoomRect.right = windowRect.right - ViewOriginX;
                zoomRect.bottom = windowRect.bottom - bottomOffset;
                zoomRect.top = windowRect.top - bottomOffset;
                shift = new Point2D(win.x - zoomRect.Center.x, win.y - zoomRect.Center.y);
                zoomRect.Move(shift);
                viewRect = new CRectD();
                viewRect.left = 0d;
                viewRect.right = ViewWidth2;
                viewRect.top = 0d;
                viewRect.bottom = ViewHeight2;
                MapCurrentRect(viewRect, zoomRect);
                DrawArea.Renderer.UpdateCurrentViewMatrix(this);
                movedPoint = DrawArea.GetWindowPoint(worldPoint);
                Pan(movedPoint.x - win.x, movedPoint.y - win.y);
                return;
            }
            // Printing path: 1.1 zooms in and 0.9090909 (1/1.1) zooms out.
            double factor = 1d;
            if (dir > 0)
            {
                factor = 1.1;
            }
            else
            {
                factor = 0.9090909090909091;
            }
            bool found;
            // The cursor's world position, taken before the matrix changes so it can be projected
            // again afterwards.
            Point3D glPoint = DrawArea.Renderer.GetOGLPos((int)win.X, (int)win.Y, 100, out found);
            // Push and pop leave the GL matrix stack as it was. In between, the identity is
            // scaled, multiplied by GlMatrix, and the product is read back into GlMatrix.
            OpenGl.Gl.glPushMatrix();
            OpenGl.Gl.glLoadIdentity();
            OpenGl.Gl.glScaled(factor, factor, factor);
            OpenGl.Gl.glMultMatrixd(GlMatrix);
            OpenGl.Gl.glGetDoublev(2982, GlMatrix);
            OpenGl.Gl.glPopMatrix();
            // Refreshes and projects again, then pans by the drift to keep the point under the
            // cursor.
            DrawArea.Renderer.UpdateCurrentViewMatrix(this);
            Point3D movedGlPoint = DrawArea.GetWindowPoint(glPoint);
            Pan(movedGlPoint.x - win.x, movedGlPoint.y - win.y);
        }

        /// <summary>
        /// Recomputes the perspective camera distance and the GlMatrix translation from the world
        /// width visible across the view. It does so only when that width has reached the length of
        /// the scene or clip box; narrower views are left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReAdjustNearFarClippingPlaneValueAfterZoomOrPan()
        {
            DrawArea.UpdateBoundingBox();
            norvoTia.Utility.sdBox box = DrawArea.BoundingBox;
            // A clip box with positive length replaces the scene bounding box for the comparison.
            if (ClipBox.Length > 0d)
            {
                box = ClipBox;
            }
            // Unprojects the left and right view edges at mid height and depth 0; their distance
            // is the visible width in world units.
            Point3D leftPoint = DrawArea.Renderer.GetWorldPoint(new Point3D(0.0, DrawArea.ClientHeight / 2, 0.0));
            Point3D rightPoint = DrawArea.Renderer.GetWorldPoint(new Point3D(DrawArea.ScaleX, DrawArea.ClientHeight / 2, 0.0));
            double width = leftPoint.Distance(rightPoint);
            Console.WriteLine(Resources.StringTable.GetString2(39866) + width);
            // Example: with a box length of 50, a visible width of 30 returns here and a width of
            // 80 continues.
            if (width < box.Length)
            {
                return;
            }
            Point3DList points = new Point3DList();
            points.Add(leftPoint);
            points.Add(rightPoint);
            // From here box is the box of the two edge points, not the scene box.
            box = new norvoTia.Utility.sdBox();
            box.SetBoundingBox(points, 2);
            double size = box.Length;
            // When the two points coincide, the size falls back to 10 so the distance below is not
            // zero.
            if (size == 0d)
            {
                size = 10.0;
            }
            offsetOfPerpective = box.MidPoint();
            // Adds the magnitude of the box's minimum Z to the size.
            size += Math.Abs(box.min.z);
            // Distance is size / tan(Fov) with Fov in degrees. Example: a size of 10 and a Fov of
            // 45 give 10.
            double distance = size / Math.Tan(sdMath.Toradian(Fov));
            temDist = distance;
            SizeAllObject = size;
            // Called only after temDist and SizeAllObject hold the new values.
            CalNearFarClipPlane();
            // Elements 12 to 14 are the translation of the column-major OpenGL matrix. They are
            // set to minus the midpoint's X and Y and to minus temDist.
            GlMatrix[12] = -offsetOfPerpective.x;
            GlMatrix[13] = -offsetOfPerpective.y;
            GlMatrix[14] = -temDist;
        }
	#endregion
	}
}
