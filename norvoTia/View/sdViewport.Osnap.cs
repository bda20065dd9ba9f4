/*
 * Finds the object snap point closest to a screen position, keeps the viewport's anchor, UCS,
 * camera and combined render matrices current, and writes the viewport's view table entry to DXF.
 * DrOsnap collects candidate points for each enabled snap kind from the selected objects, projects
 * each one to window pixels through DrawArea.Renderer, and leaves the winner in DrawArea.Osnap.
 * SetUCS and ApplyViewTransform both work on the four Anchors, and SetUCS calls ResetAnchors first
 * so that each UCS is built from the AxisNormals base. GetCenter must run before IsInViewRange or
 * IsPointInView, because those two read the CenterWorld and ViewRadius it stores. ZoomWindow
 * builds a zoomed matrix from this viewport's GlMatrix and stores it in the tView argument, using
 * the renderer's matrix stack only for the duration of the call.
 */
using System;
using System.Windows.Forms;
using norvoTia;
using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.View;
using norvoTia.External.Rendering;
using System.IO;
using System.Runtime.CompilerServices;

namespace norvoTia.View
{
    /// <summary>
    /// the view port
    /// </summary>
    public partial class sdViewport : IViewPort
    {
        /// <summary>
        /// osnap has two phases:
        ///     first, search object inside a range for possible objects to do the OSNAP
        ///     then, from the possible objects, do OSNAP
        /// </summary>
        /// <param name="p"></param>
        /// <param name="inRange"></param>
        /// <param name="selObjs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
	    internal void DrOsnap(global::norvoTia.sdGeometry.Point2D p, int inRange, global::System.Collections.ArrayList selObjs)
	    {
		    // Type is cleared first, so a call with no enabled kinds or no candidates ends with
		    // none. WorldPoint is written only when a candidate is picked, so in that case it
		    // keeps its earlier value.
		    this.DrawArea.Osnap.Type = OSnapType.none;
		    int i;
		    Point3D windowPoint;
		    sdGeometry.Point2D windowPoint2D;
		    // bestDistance holds the best screen distance found so far, in window pixels, and is shared by
		    // every snap kind below. A later kind replaces the current pick only when it is
		    // strictly closer. On a tie, the kind tested earlier wins, so changing the order of
		    // these blocks changes the snap priority.
		    double bestDistance = 0.0;
		    // isFirst stays true until the first candidate point is seen. The first point is always
		    // accepted without a comparison, because bestDistance starts at 0 and no real distance could
		    // beat that.
		    bool isFirst = true;
		    // Every snap kind below follows the same pattern: collect world-space candidates from
		    // selObjs into a fresh list, project each one to window pixels with GetWindowPointEx,
		    // and measure its 2D distance to p.
		    if (this.DrawArea.Osnap.EndPoint)
		    {
			    Point3DList endPoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    // Entries that are not sdBase are treated as sdSelectLine, which supplies its
				    // own end points through CollectSnapEnd.
				    Objects.sdBase entity = selObjs[i] as Objects.sdBase;
				    if (entity != null)
				    {
					    entity.AppendVertices(endPoints);
				    }
				    else
				    {
					    (selObjs[i] as sdSelectLine).CollectSnapEnd(endPoints);
				    }
				    i++;
			    }
			    // Example: with p at (100, 100) and end points projecting to (103, 104) and (90,
			    // 100), the distances are 5 and 10. The first point becomes the pick, with
			    // bestDistance 5.
			    for (int j = 0; j < endPoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(endPoints[j]);
				    // GetWindowPointEx returns a 3D window point, but only X and Y are kept, so
				    // depth never affects which candidate wins.
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (isFirst)
				    {
					    bestDistance = distance;
					    this.DrawArea.Osnap.Type = OSnapType.end;
					    this.DrawArea.Osnap.WorldPoint = endPoints[j];
					    isFirst = false;
				    }
				    else
				    {
					    if (distance < bestDistance)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.end;
						    this.DrawArea.Osnap.WorldPoint = endPoints[j];
					    }
				    }
			    }
		    }
		    // Center candidates come only from sdBase entries, so sdSelectLine entries add nothing
		    // to this kind.
		    if (this.DrawArea.Osnap.Center)
		    {
			    Point3DList centerPoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    Objects.sdBase entity = selObjs[i] as Objects.sdBase;
				    if (entity != null)
				    {
					    entity.AppendCenterPoints(centerPoints);
				    }
				    i++;
			    }
			    for (int j = 0; j < centerPoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(centerPoints[j]);
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (isFirst)
				    {
					    bestDistance = distance;
					    this.DrawArea.Osnap.Type = OSnapType.center;
					    this.DrawArea.Osnap.WorldPoint = centerPoints[j];
					    isFirst = false;
				    }
				    else
				    {
					    if (distance < bestDistance)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.center;
						    this.DrawArea.Osnap.WorldPoint = centerPoints[j];
					    }
				    }
			    }
		    }
		    // Mid points, like end points, come from sdBase entities, or from the sdSelectLine
		    // mid-point collector for other entries.
		    if (this.DrawArea.Osnap.MidPoint)
		    {
			    Point3DList midPoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    Objects.sdBase entity = selObjs[i] as Objects.sdBase;
				    if (entity != null)
				    {
					    entity.AppendMidPoints(midPoints);
				    }
				    else
				    {
					    (selObjs[i] as sdSelectLine).CollectSnapMid(midPoints);
				    }
				    i++;
			    }
			    for (int j = 0; j < midPoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(midPoints[j]);
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (isFirst)
				    {
					    bestDistance = distance;
					    this.DrawArea.Osnap.Type = OSnapType.mid;
					    this.DrawArea.Osnap.WorldPoint = midPoints[j];
					    isFirst = false;
				    }
				    else
				    {
					    if (distance < bestDistance)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.mid;
						    this.DrawArea.Osnap.WorldPoint = midPoints[j];
					    }
				    }
			    }
		    }
		    // Tangent and perpendicular candidates are gathered only while DrawArea.IsPanActive is
		    // true. Otherwise these two kinds are skipped even when they are enabled.
		    if (this.DrawArea.Osnap.Tangent && this.DrawArea.IsPanActive)
		    {
			    Point3DList tangentPoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    Objects.sdBase entity = selObjs[i] as Objects.sdBase;
				    if (entity != null)
				    {
					    entity.AppendTangentPoints(tangentPoints);
				    }
				    i++;
			    }
			    for (int j = 0; j < tangentPoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(tangentPoints[j]);
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (isFirst)
				    {
					    bestDistance = distance;
					    this.DrawArea.Osnap.Type = OSnapType.tangent;
					    this.DrawArea.Osnap.WorldPoint = tangentPoints[j];
					    isFirst = false;
				    }
				    else
				    {
					    if (distance < bestDistance)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.tangent;
						    this.DrawArea.Osnap.WorldPoint = tangentPoints[j];
					    }
				    }
			    }
		    }
		    if (this.DrawArea.Osnap.Perpendicular && this.DrawArea.IsPanActive)
		    {
			    Point3DList perpendicularPoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    Objects.sdBase entity = selObjs[i] as Objects.sdBase;
				    if (entity != null)
				    {
					    entity.AppendPerpendicularPoints(perpendicularPoints);
				    }
				    i++;
			    }
			    for (int j = 0; j < perpendicularPoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(perpendicularPoints[j]);
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (isFirst)
				    {
					    bestDistance = distance;
					    this.DrawArea.Osnap.Type = OSnapType.perpendicular;
					    this.DrawArea.Osnap.WorldPoint = perpendicularPoints[j];
					    isFirst = false;
				    }
				    else
				    {
					    if (distance < bestDistance)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.perpendicular;
						    this.DrawArea.Osnap.WorldPoint = perpendicularPoints[j];
					    }
				    }
			    }
		    }
		    // Nearest is the only kind filtered by inRange. A candidate farther than inRange
		    // pixels from p is ignored, while one exactly at inRange is kept. Example: with
		    // inRange 5, a nearest point 6 pixels away is dropped even if it is the only
		    // candidate, yet an end point 20 pixels away found earlier still stands.
		    if (this.DrawArea.Osnap.Nearest)
		    {
			    Point3DList nearestPoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    Objects.sdBase entity = selObjs[i] as Objects.sdBase;
				    if (entity != null)
				    {
					    // Unlike the other collectors, which take only the list,
					    // AppendNearestPoints also receives the screen point p.
					    entity.AppendNearestPoints(nearestPoints, p);
				    }
				    i++;
			    }
			    for (int j = 0; j < nearestPoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(nearestPoints[j]);
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (!(distance > inRange))
				    {
					    if (isFirst)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.nearest;
						    this.DrawArea.Osnap.WorldPoint = nearestPoints[j];
						    isFirst = false;
					    }
					    else
					    {
						    if (distance < bestDistance)
						    {
							    bestDistance = distance;
							    this.DrawArea.Osnap.Type = OSnapType.nearest;
							    this.DrawArea.Osnap.WorldPoint = nearestPoints[j];
						    }
					    }
				    }
			    }
		    }
		    // Insertion points come only from sdHoldObj entries whose topParent is an sdInsert.
		    // Any other entry, including a plain sdBase object, contributes nothing here.
		    if (this.DrawArea.Osnap.Insertion)
		    {
			    Point3DList insertionPoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    if (selObjs[i] is sdHoldObj)
				    {
					    global::norvoTia.Objects.sdInsert sdInsert = (selObjs[i] as sdHoldObj).topParent as global::norvoTia.Objects.sdInsert;
					    if (sdInsert != null)
					    {
						    sdInsert.AppendInsertionPoints(insertionPoints);
					    }
				    }
				    i++;
			    }
			    for (int j = 0; j < insertionPoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(insertionPoints[j]);
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (isFirst)
				    {
					    bestDistance = distance;
					    this.DrawArea.Osnap.Type = OSnapType.insertion;
					    this.DrawArea.Osnap.WorldPoint = insertionPoints[j];
					    isFirst = false;
				    }
				    else
				    {
					    if (distance < bestDistance)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.insertion;
						    this.DrawArea.Osnap.WorldPoint = insertionPoints[j];
					    }
				    }
			    }
		    }
		    if (this.DrawArea.Osnap.Node)
		    {
			    Point3DList nodePoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    Objects.sdBase entity = selObjs[i] as Objects.sdBase;
				    if (entity != null)
				    {
					    entity.AppendNodePoints(nodePoints);
				    }
				    i++;
			    }
			    for (int j = 0; j < nodePoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(nodePoints[j]);
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (isFirst)
				    {
					    bestDistance = distance;
					    this.DrawArea.Osnap.Type = OSnapType.node;
					    this.DrawArea.Osnap.WorldPoint = nodePoints[j];
					    isFirst = false;
				    }
				    else
				    {
					    if (distance < bestDistance)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.node;
						    this.DrawArea.Osnap.WorldPoint = nodePoints[j];
					    }
				    }
			    }
		    }
		    // Quadrant is tested last, so it wins only when it is strictly closer than every
		    // candidate found before it.
		    if (this.DrawArea.Osnap.Quadrant)
		    {
			    Point3DList quadrantPoints = new Point3DList();
			    i = 0;
			    while (i < selObjs.Count)
			    {
				    Objects.sdBase entity = selObjs[i] as Objects.sdBase;
				    if (entity != null)
				    {
					    entity.AppendQuadrantPoints(quadrantPoints);
				    }
				    i++;
			    }
			    for (int j = 0; j < quadrantPoints.Count; j++)
			    {
				    windowPoint = this.DrawArea.Renderer.GetWindowPointEx(quadrantPoints[j]);
				    windowPoint2D = new global::norvoTia.sdGeometry.Point2D(windowPoint.X, windowPoint.Y);
				    double distance = windowPoint2D.Distance(p);
				    if (isFirst)
				    {
					    bestDistance = distance;
					    this.DrawArea.Osnap.Type = OSnapType.quadrant;
					    this.DrawArea.Osnap.WorldPoint = quadrantPoints[j];
					    isFirst = false;
				    }
				    else
				    {
					    if (distance < bestDistance)
					    {
						    bestDistance = distance;
						    this.DrawArea.Osnap.Type = OSnapType.quadrant;
						    this.DrawArea.Osnap.WorldPoint = quadrantPoints[j];
					    }
				    }
			    }
		    }
	    }

        /// <summary>
        /// Transforms the four Anchors by TransformMatrix, resets UCSform to identity, and then
        /// refreshes CameraMatrix from GetMatrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyViewTransform()
        {
            sdMatrix.TransFormPts(this.Anchors, TransformMatrix, 4);
            Point3D xAxis = new Point3D(0.0, 0.0, 0.0);
            Point3D yAxis = new Point3D(0.0, 0.0, 0.0);
            Point3D zAxis = new Point3D(0.0, 0.0, 0.0);
            this.UCSform.SetIdentity();
            xAxis = sdMath.Vector(this.Anchors[0], this.Anchors[3]);
            yAxis = sdMath.Vector(this.Anchors[1], this.Anchors[3]);
            zAxis = sdMath.Vector(this.Anchors[2], this.Anchors[3]);
            xAxis.Normalize();
            yAxis.Normalize();
            zAxis.Normalize();
            this.CameraMatrix = this.GetMatrix();
        }

        /// <summary>
        /// Rebuilds all four Anchors from the matching AxisNormals entries and sets UCSform back to
        /// identity. This gives SetUCS a fixed starting frame, so a new UCS is not built on top of
        /// the previous one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetAnchors()
        {
            for (int i = 0; i < 4; i++)
            {
                this.Anchors[i] = new Point3D(this.AxisNormals[i]);
            }
            this.UCSform.SetIdentity();
        }

        /// <summary>
        /// View port is axis aligned by default.
        /// </summary>
        /// <param name="pointUCS"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetUCS(Point3D[] pointUCS)
        {
            this.ResetAnchors();

            sdMatrix m = new sdMatrix();
            // The plane normal of pointUCS sets the frame's orientation through GetMatrixDxf, and
            // the translation then moves the frame to pointUCS[0]. Because pointUCS[0] is read,
            // the array must not be empty.
            Point3D pNormal = sdMath.Normal(pointUCS);
            sdMath.GetMatrixDxf(pNormal, m);
            m.Translate(pointUCS[0].x, pointUCS[0].y, pointUCS[0].z);

            m.TransFormPts(this.Anchors);

            Point3D xAxis = new Point3D(0.0, 0.0, 0.0);
            Point3D yAxis = new Point3D(0.0, 0.0, 0.0);
            Point3D zAxis = new Point3D(0.0, 0.0, 0.0);
            this.UCSform.SetIdentity();
            // Each axis is the vector between one of the first three anchors and Anchors[3]. It is
            // normalized so that UCSform carries only direction, not the spacing between anchors.
            xAxis = sdMath.Vector(this.Anchors[0], this.Anchors[3]);
            yAxis = sdMath.Vector(this.Anchors[1], this.Anchors[3]);
            zAxis = sdMath.Vector(this.Anchors[2], this.Anchors[3]);
            xAxis.Normalize();
            yAxis.Normalize();
            zAxis.Normalize();
            this.UCSform.SetMatrix(xAxis, yAxis, zAxis);
        }

        /// <summary>
        /// Calibrate the view.
        /// </summary>
        /// <param name="g"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Calibrate(IRenderer g)
        {
            g.DrawCalibrate(this);
        }

        
        /// <summary>
        /// Zooms to the pixel box from pt1 to pt2. The scale is the smaller of the two view-to-box
        /// ratios, so the whole box fits, and the offset moves the box centre to the view centre.
        /// Example: an 800 by 600 viewport and a 200 by 100 box give scaleX 4 and scaleY 6, so
        /// scale is 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ZoomWindow(global::norvoTia.sdGeometry.Point2D pt1, global::norvoTia.sdGeometry.Point2D pt2, sdViewport tView)
        {
            IRenderer window = this.DrawArea.Renderer;
            Point3D corner1 = new Point3D((double)pt1.X, (double)pt1.Y, 0.5);
            Point3D corner2 = new Point3D((double)pt2.X, (double)pt2.Y, 0.5);
            double scaleY = Math.Abs((double)(pt1.Y - pt2.Y));
            double scaleX = Math.Abs((double)(pt1.X - pt2.X));
            scaleY = ViewHeight2 / scaleY;
            scaleX = ViewWidth2 / scaleX;
            double scale;
            // If the box has zero width, scaleX is positive infinity in double arithmetic, so the
            // finite scaleY is chosen. A zero height does the same the other way round.
            if (scaleY < scaleX)
            {
                scale = scaleY;
            }
            else
            {
                scale = scaleX;
            }
            // topGap is the gap between the viewport's top edge and the top of the client area.
            // Subtracting it, and ViewOriginX, moves the picked points into viewport-local pixels
            // before the centre offset is measured.
            double topGap = this.DrawArea.ClientHeight - (this.ViewOriginY + this.ViewHeight2);
            corner1.X -= ViewOriginX;
            corner2.X -= ViewOriginX;
            corner1.Y -= topGap;
            corner2.Y -= topGap;
            Point3D center = new Point3D(0.0, 0.0, 0.0);
            center = corner1.midPoint(corner2);
            double halfWidth = this.ViewWidth2 / 2;
            double halfHeight = this.ViewHeight2 / 2;
            // The offsets run in pixels from the box centre to the viewport centre. A box lying
            // right of centre gives a negative offsetX.
            double offsetX = halfWidth - center.X;
            double offsetY = halfHeight - center.Y;
            // Pixels are converted to view units with the shorter viewport side, scaled by
            // OrthoSize × 2. Example: an 800 by 600 view with OrthoSize 10 and a box centre 100
            // pixels right of centre gives offsetX = -100 × 20 / 600 ≈ -3.33.
            if (this.ViewWidth2 <= this.ViewHeight2)
            {
                offsetX = offsetX * this.DrawArea.OrthoSize * 2.0 / ViewWidth2;
                offsetY = offsetY * this.DrawArea.OrthoSize * 2.0 / ViewWidth2;
            }
            else
            {
                offsetX = offsetX * this.DrawArea.OrthoSize * 2.0 / ViewHeight2;
                offsetY = offsetY * this.DrawArea.OrthoSize * 2.0 / ViewHeight2;
            }
            // PushMatrix and PopMatrix bracket the work, so the renderer's current matrix is the
            // same after the call. Only tView.GlMatrix keeps the result.
            window.PushMatrix();
            window.LoadIdentity();
            window.Scale(scale, scale, scale);
            window.Translate(offsetX, -offsetY, 0.0);
            window.MultMatrix16(this.GlMatrix);
            tView.GlMatrix = window.GetCurrentMatrix();
            window.PopMatrix();
        }

        /// <summary>
        /// Inverts the renderer's current model-view matrix and stores it in InverseCubeMapMatrix
        /// in the 16-element OpenGL layout. It then zeroes elements 12 to 14, which hold the
        /// translation in that column-major layout, so only the rotation and scale part remains.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalCubeMapMatrix()
        {
            sdMatrix m1 = new sdMatrix();

            double[] modelView = this.DrawArea.GetCurrentMatrix();
            sdMatrix.PastOpenGL16to4x4Matrix(modelView, m1.mat);
            sdMatrix m0 = m1.Inverse();
            sdMatrix.Past4x4to16MatrixOpenGL(m0.mat, this.InverseCubeMapMatrix);
            this.InverseCubeMapMatrix[12] = 0.0;
            this.InverseCubeMapMatrix[13] = 0.0;
            this.InverseCubeMapMatrix[14] = 0.0;
        }

        /// <summary>
        /// Builds the float matrices stored on the viewport. ModelViewMatrixF comes from ProjMatrix
        /// and ModelMatrix, DepthMatrix from a view of the first light, DepthBiasMatrix from
        /// folding CubeMapMatrix into m1, and ViewMatrixF is identity. Because m1 is reused from
        /// step to step, the starting point of DepthBiasMatrix depends on whether the light block
        /// ran.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalCombineMatrix()
        {
            // Combine projection matrix, viewing matrix, and modelling matrix
            // for helping calculating xyz from window2d
            sdMatrix m2 = new sdMatrix();
            sdMatrix.PastOpenGL16to4x4Matrix(ProjMatrix, m2.mat);
            sdMatrix m1 = new sdMatrix();
            sdMatrix.PastOpenGL16to4x4Matrix(ModelMatrix, m1.mat);
            // matrixPreMultiply leaves the product in its second argument, which is why m1 is the
            // matrix written out next.
            sdMatrix.matrixPreMultiply(m2.mat, m1.mat);
            double[] transform = new double[16];
            sdMatrix.Past4x4to16MatrixOpenGL(m1.mat, transform);


            this.ModelViewMatrixF = sdMatrix.ConvertToFloat(transform);

            // The light matrix is built only when at least one light exists. Otherwise
            // DepthMatrix keeps its previous value.
            if (this.DrawArea.Lights != null && this.DrawArea.Lights.Length > 0)
            {
                // The light view looks from the first vertex of Light1 toward the world origin,
                // with +Z as the up direction.
                float[] LookAtLight = this.DrawArea.Renderer.LookAt(this.DrawArea.Light1.VertexList[0],
                    new Point3D(0, 0, 0), new Point3D(0, 0, 1.0));
                sdMatrix InverseLookAt = new sdMatrix();
                sdMatrix.PastOpenGL16to4x4Matrix(sdMatrix.ConvertToDouble(LookAtLight), InverseLookAt.mat);
                // The projection m2 is folded into InverseLookAt here, and that product is then
                // folded into a fresh copy of ModelMatrix. The result combines projection, light
                // view and model.
                sdMatrix.matrixPreMultiply(m2.mat, InverseLookAt.mat);

                // Model matrix for light
                sdMatrix.PastOpenGL16to4x4Matrix(ModelMatrix, m1.mat);
                sdMatrix.matrixPreMultiply(InverseLookAt.mat, m1.mat);
                transform = new double[16];
                sdMatrix.Past4x4to16MatrixOpenGL(m1.mat, transform);

                this.DepthMatrix = sdMatrix.ConvertToFloat(transform);
            }

            // Combine cubemap matrix and modelling matrix
            sdMatrix m3 = new sdMatrix();
            // When no light exists, m1 still holds the camera projection × model product from the
            // first step, so DepthBiasMatrix is built from that product instead of the light
            // product.
            sdMatrix.PastOpenGL16to4x4Matrix(this.CubeMapMatrix, m3.mat);
            // Here, since CubeMapMatrix is OpenGL Matrix, but we use row major matrix
            // OpenGL transposed matrix is X * R(M), so M.preMultiply(m3);
            sdMatrix.matrixPreMultiply(m3.mat, m1.mat);
            transform = new double[16];
            sdMatrix.Past4x4to16MatrixOpenGL(m1.mat, transform);
            this.DepthBiasMatrix = sdMatrix.ConvertToFloat(transform);

            // Identity matrix
            m2.SetIdentity();
            // m2 is reset to identity and reused, so ViewMatrixF is always the identity matrix.
            sdMatrix.Past4x4to16MatrixOpenGL(m2.mat, transform);
            this.ViewMatrixF = sdMatrix.ConvertToFloat(transform);
        }

        /// <summary>
        /// Stores CenterPixel, CenterWorld and ViewRadius, which IsInViewRange reads later, so the
        /// stored values reflect the view only as of the last call. The centre is unprojected with
        /// GetWorldPoint and the ViewOriginX/ViewOriginY pixel with GetWorldPointEx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetCenter()
        {
            IRenderer window = this.DrawArea.Renderer;
            // CenterPixel is the viewport's centre pixel, using the same top-edge offset from
            // ClientHeight as ZoomWindow.
            this.CenterPixel = new Point3D(this.ViewOriginX + this.ViewWidth2 / 2, this.ViewOriginY + (this.DrawArea.ClientHeight - this.ViewHeight2 / 2), 0.0);
            this.CenterWorld = window.GetWorldPoint(new Point3D(this.CenterPixel.x, this.CenterPixel.y, 0.0));
            Point3D a = window.GetWorldPointEx(new Point3D(ViewOriginX, ViewOriginY, 0.0));
            // ViewRadius is the world distance from the view centre to the ViewOriginX/ViewOriginY
            // pixel. IsInViewRange uses it as the radius of the visible circle.
            this.ViewRadius = this.CenterWorld.Distance(a);
        }

        /// <summary>
        /// Projects p2D to window coordinates, forces depth to 0, and unprojects it, so the point
        /// is compared on that depth plane rather than at its own depth. It then tests the point
        /// against a circle of radius ViewRadius + mul around CenterWorld. Example: with ViewRadius
        /// 50 and mul 5 the limit is 55 world units, and a point exactly at 55 counts as inside.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsInViewRange(Point3D p2D, double mul)
        {
            IRenderer window = this.DrawArea.Renderer;
            Point3D windowPointEx = window.GetWindowPointEx(p2D);
            windowPointEx.Z = 0.0;
            Point3D worldPoint = window.GetWorldPointEx(windowPointEx);
            double radius = this.ViewRadius + mul;
            double distance = this.CenterWorld.Distance(worldPoint);
            return distance <= radius;
        }

        // get vertical and horizontal point, convenience for drawing line
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetOrthoPoint(Point3D prePt, Point3D pt)
        {
            // Snaps pt onto the line through prePt that runs along AxisX or along AxisY, working
            // in the frame built by GetMatrixDxf from AxisZ. The points and both axis directions
            // move into that frame through the inverse matrix, pt is projected onto the closer
            // line, and m0 maps the result back. Example: local prePt (0, 0) and pt (10, 3) lie 3
            // from the X line and 10 from the Y line, giving (10, 0). A tie picks the Y line.
            sdMatrix m0 = new sdMatrix();
            sdMath.GetMatrixDxf(AxisZ, m0);
            Point3D[] vt_ori = new Point3D[2];
            vt_ori[0] = new Point3D(0.0, 0.0, 0.0);
            vt_ori[1] = AxisX;
            Point3D[] vt_orj = new Point3D[2];
            vt_orj[0] = new Point3D(0.0, 0.0, 0.0);
            vt_orj[1] = AxisY;
            sdMatrix m1 = m0.Inverse();
            // The axis direction vectors pass through the same inverse as the points, so the lines
            // and the points are compared in one frame.
            m1.TransFormPts(vt_ori);
            m1.TransFormPts(vt_orj);
            m1.TransFormPts(ref prePt);
            m1.TransFormPts(ref pt);
            Line3D l1 = new Line3D(vt_ori[0], vt_ori[1]);
            l1.Move(prePt);
            Line3D l2 = new Line3D(vt_orj[0], vt_orj[1]);
            l2.Move(prePt);
            double dl1 = l1.distance(pt);
            double dl2 = l2.distance(pt);
            if (dl1 < dl2)
            {
                Point3D p3d = l1.MapPointToLine(pt);
                m0.TransFormPts(ref p3d);
                return p3d;
            }
            else
            {
                Point3D p3d = l2.MapPointToLine(pt);
                m0.TransFormPts(ref p3d);
                return p3d;
            }

        }

        /// <summary>
        /// Uses the same frame and the same two lines through p1w as GetOrthoPoint, but returns the
        /// smaller distance from p2w to those lines instead of a point. Example: local p1w (0, 0)
        /// and p2w (10, 3) return 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetOrthoDistance(Point3D p1w, Point3D p2w)
        {
            sdMatrix m = new sdMatrix();
            sdMath.GetMatrixDxf(this.AxisZ, m);
            Point3D[] start0 = new Point3D[2];
            start0[0] = new Point3D(0.0, 0.0, 0.0);
            start0[1] = this.AxisX;
            Point3D[] start1 = new Point3D[2];
            start1[0] = new Point3D(0.0, 0.0, 0.0);
            start1[1] = this.AxisY;
            sdMatrix minverse = m.Inverse();
            minverse.TransFormPts(start0);
            minverse.TransFormPts(start1);
            minverse.TransFormPts(ref p1w);
            minverse.TransFormPts(ref p2w);
            Line3D l0 = new Line3D(start0[0], start0[1]);
            l0.Move(p1w);
            Line3D l1 = new Line3D(start1[0], start1[1]);
            l1.Move(p1w);
            double d1 = l0.distance(p2w);
            double d2 = l1.distance(p2w);
            if (d1 < d2)
                return d1;
            else
                return d2;
        }

        /// <summary>
        /// Writes a table with one entry as DXF group-code and value pairs through dxf. Groups
        /// guarded by IsSupportedVersion are written only when that check passes and are left out
        /// otherwise. The values that vary come from ViewCenter, Origin, the snap and grid spacing,
        /// ViewHeight, snapEnabled and GridDisp; all other values are fixed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteDxf(StreamWriter sw, Export.DxfWriter dxf)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10342));
            dxf.WriteStringValue(2, Resources.StringTable.GetString2(13766));
            if (dxf.IsSupportedVersion())
            {
                dxf.WriteIntegerCode(5, 8);
            }
            if (dxf.IsSupportedVersion())
            {
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(10380));
            }
            dxf.WriteIntValue(70, 1);
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(13766));
            if (dxf.IsSupportedVersion())
            {
                dxf.NextEntityId();
            }
            if (dxf.IsSupportedVersion())
            {
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(10530));
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(14792));
            }
            dxf.WriteStringValue(2, Resources.StringTable.GetString2(14842));
            dxf.WriteIntValue(70, 0);
            dxf.WriteDoubleValue(10, 0.0);
            dxf.WriteDoubleValue(20, 0.0);
            dxf.WriteDoubleValue(11, 1.0);
            dxf.WriteDoubleValue(21, 1.0);
            dxf.WriteDoubleValue(12, this.ViewCenter.x);
            dxf.WriteDoubleValue(22, this.ViewCenter.y);
            dxf.WriteDoubleValue(13, this.Origin.x);
            dxf.WriteDoubleValue(23, this.Origin.y);
            dxf.WriteDoubleValue(14, this.SnapXSpace);
            dxf.WriteDoubleValue(24, this.SnapYSpace);
            dxf.WriteDoubleValue(15, this.GridXSpace);
            dxf.WriteDoubleValue(25, this.GridYSpace);
            dxf.WriteDoubleValue(16, 0.0);
            dxf.WriteDoubleValue(26, 0.0);
            dxf.WriteDoubleValue(36, 1.0);
            dxf.WriteDoubleValue(17, 0.0);
            dxf.WriteDoubleValue(27, 0.0);
            dxf.WriteDoubleValue(37, 0.0);
            dxf.WriteDoubleValue(40, this.ViewHeight);
            dxf.WriteDoubleValue(41, 1.9279835390946499);
            dxf.WriteDoubleValue(42, 50.0);
            dxf.WriteDoubleValue(43, 0.0);
            dxf.WriteDoubleValue(44, 0.0);
            dxf.WriteDoubleValue(50, 0.0);
            dxf.WriteDoubleValue(51, 0.0);
            dxf.WriteIntValue(71, 0);
            dxf.WriteIntValue(72, 100);
            dxf.WriteIntValue(73, 1);
            dxf.WriteIntValue(74, 3);
            // Group 75 carries snapEnabled as 1 or 0, and group 76 below is 1 whenever GridDisp,
            // cast to int, is non-zero.
            if (this.snapEnabled)
            {
                dxf.WriteIntValue(75, 1);
            }
            else
            {
                dxf.WriteIntValue(75, 0);
            }
            int gridDisp = (int)this.GridDisp;
            if (gridDisp != 0)
            {
                dxf.WriteIntValue(76, 1);
            }
            else
            {
                dxf.WriteIntValue(76, 0);
            }
            dxf.WriteIntValue(77, 0);
            dxf.WriteIntValue(78, 0);
            if (dxf.IsSupportedVersion())
            {
                dxf.WriteIntValue(281, 0);
                dxf.WriteIntValue(65, 1);
                dxf.WriteDoubleValue(110, 0.0);
                dxf.WriteDoubleValue(120, 0.0);
                dxf.WriteDoubleValue(130, 0.0);
                dxf.WriteDoubleValue(111, 1.0);
                dxf.WriteDoubleValue(121, 0.0);
                dxf.WriteDoubleValue(131, 0.0);
                dxf.WriteDoubleValue(112, 0.0);
                dxf.WriteDoubleValue(122, 1.0);
                dxf.WriteDoubleValue(132, 0.0);
                dxf.WriteIntValue(79, 0);
                dxf.WriteDoubleValue(146, 0.0);
            }
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10422));
        }

        /// <summary>
        /// Runs the same test as IsInViewRange, so it also needs GetCenter to have run first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsPointInView(Point3D p2D, double mul)
        {
            return this.IsInViewRange(p2D, mul);
        }

    }
}
