/*
 * Builds drawing entities and attaches them to this drawing area: rotated, aligned, angular and
 * curve-based dimensions, leaders, images, points and text. The dimension builders share one
 * sequence. They create the entity, call AttachEntity, set the arrow block names, apply
 * ActiveDimStyle, link the text to this document and set axes or OCS. They then append five mesh
 * vertices and shift the four ocsPoints by one common offset. Create* methods attach an entity but
 * never call AddObject. Add* methods call a Create* method, then AddObject, and for text also
 * RegenAll. Many overloads only fill in defaults and forward to a fuller overload.
 */
using System;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.MeshIndex;
using norvoTia.SymbolTable;
using norvoTia.View;

namespace norvoTia.Main
{
    public partial class sdDrawArea
    {
        /// <summary>
        /// Fullest matrix-based rotated overload; the two other matrix overloads forward here. Axes
        /// come from SetViewAxes with angle, and vertex 2 is placed with OffsetVertex. The matrix
        /// is applied only after the ocsPoints shift, so it transforms the finished dimension.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated CreateDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, sdMatrix mat, double angle, string overrideText, string arrowBlk1, string arrowBlk2)
        {
            sdDimRotated dim = new sdDimRotated(this);
            // The dimension is attached before any of its settings or vertices exist; this method
            // never calls AddObject, so adding it to the drawing is left to the caller.
            AttachEntity(dim);

            dim.arrowBlocks[0].BlockName = arrowBlk1;
            dim.arrowBlocks[1].BlockName = arrowBlk2;

            dim.SetDimStyle(ActiveDimStyle);

            // Only a non-empty string sets an override; forwarding overloads pass "" so nothing is
            // set. A null argument is not equal to "" and would be assigned.
            if (overrideText != "")
            {
                dim.TextOverride = overrideText;
            }

            dim.Text.document = this;

            dim.dimKind = DimType.Rotated;

            dim.TextInsideAlign = true;
            dim.TextOutsideAlign = true;

            SetViewAxes(dim, angle);

            // Vertices are appended in a fixed order. Indices 0 and 1 are the extension points,
            // index 2 starts at the origin, and indices 3 and 4 both hold textPos. The index-based
            // calls below rely on this order.
            sdVertex pt0 = new sdVertex(extPt0, dim);
            dim.AddMeshVertex(pt0);

            sdVertex pt1 = new sdVertex(extPt1, dim);
            dim.AddMeshVertex(pt1);

            sdVertex pt2 = new sdVertex(new Point3D(0, 0, 0), dim);
            dim.AddMeshVertex(pt2);

            sdVertex pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);

            //vertex 2 for text offset
            pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);
            // Runs after all five vertices exist, moving index 2 from its origin placeholder using
            // textPos.
            dim.OffsetVertex(2, textPos);

            // Example: if VertexList[2] is (5,2,0) and ocsPoints[3] is (1,1,0), the offset is
            // (4,1,0). Adding it to all four points moves ocsPoints[3] onto (5,2,0) and keeps the
            // points' relative layout.
            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            // Needs ocsPoints to hold at least four entries; all four are shifted by the same
            // amount.
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }
            // Applied last, so the extension points, text vertices and shifted ocsPoints are all
            // transformed together.
            dim.ApplyMatrix(mat);
            return dim;
        }

        /// <summary>
        /// Rotated dimension whose axes come from SetAxesFromPlane using angle and the triangle
        /// points. Arrow names come from ActiveDimStyle.Dimblk1 and Dimblk2. Vertices are placed
        /// with SetWorldVertex, and no matrix is applied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated CreateDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, double angle, String overrideText, Point3D[] triangle)
        {
            sdDimRotated dim = new sdDimRotated(this);
            AttachEntity(dim);

            dim.arrowBlocks[0].BlockName = ActiveDimStyle.Dimblk1;
            dim.arrowBlocks[1].BlockName = ActiveDimStyle.Dimblk2;

            if (overrideText != "")
            {
                dim.TextOverride = overrideText;
            }

            dim.SetDimStyle(ActiveDimStyle);

            dim.Text.document = this;

            dim.dimKind = DimType.Rotated;

            dim.TextInsideAlign = true;
            dim.TextOutsideAlign = true;

            // The triangle array is passed on as given; its length is not checked in this method.
            SetAxesFromPlane(dim, angle, triangle);

            sdVertex pt0 = new sdVertex(extPt0, dim);
            dim.AddMeshVertex(pt0);
            // Each SetWorldVertex call comes after the AddMeshVertex that creates that index, so
            // the index exists when it is set.
            dim.SetWorldVertex(0, extPt0);

            sdVertex pt1 = new sdVertex(extPt0, dim);
            dim.AddMeshVertex(pt1);
            // Vertex 1 was constructed at extPt0; this call sets index 1 to extPt1.
            dim.SetWorldVertex(1, extPt1);

            sdVertex pt2 = new sdVertex(new Point3D(0, 0, 0), dim);
            dim.AddMeshVertex(pt2);

            sdVertex pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);

            //vertex 2 for text offset
            pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);
            // Vertex 2 is set to textPos only after vertices 3 and 4 are added; the ocsPoints
            // shift below then reads the updated VertexList[2].
            dim.SetWorldVertex(2, textPos);

            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }

            // Unlike the matrix overload, no transform is applied before returning.
            return dim;
        }

        /// <summary>
        /// Same as the triangle variant, but uses SetViewAxes and takes the arrow names
        /// from CurrentDimStyle rather than ActiveDimStyle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated CreateDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, double angle, String overrideText)
        {
            sdDimRotated dim = new sdDimRotated(this);
            AttachEntity(dim);

            // Only the arrow names come from CurrentDimStyle; the style applied to the dimension
            // on the next call is still ActiveDimStyle.
            dim.arrowBlocks[0].BlockName = CurrentDimStyle.Dimblk1Name;
            dim.arrowBlocks[1].BlockName = CurrentDimStyle.Dimblk2Name;

            if (overrideText != "")
            {
                dim.TextOverride = overrideText;
            }

            dim.SetDimStyle(ActiveDimStyle);


            dim.Text.document = this;

            dim.dimKind = DimType.Rotated;

            dim.TextInsideAlign = true;
            dim.TextOutsideAlign = true;

            SetViewAxes(dim, angle);

            sdVertex pt0 = new sdVertex(extPt0, dim);
            dim.AddMeshVertex(pt0);
            // The vertex placement matches the triangle overload step for step; only the axis
            // setup and arrow source differ.
            dim.SetWorldVertex(0, extPt0);

            sdVertex pt1 = new sdVertex(extPt0, dim);
            dim.AddMeshVertex(pt1);
            dim.SetWorldVertex(1, extPt1);

            sdVertex pt2 = new sdVertex(new Point3D(0, 0, 0), dim);
            dim.AddMeshVertex(pt2);

            sdVertex pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);

            //vertex 2 for text offset
            pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);
            dim.SetWorldVertex(2, textPos);

            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }

            return dim;
        }

        /// <summary>
        /// Forwards with an empty override and ConstantDefaultDimArrow for both arrows, not the
        /// style's arrow blocks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated CreateDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, sdMatrix mat, double angle)
        {
            return CreateDimensionRotated(extPt0, extPt1, textPos, mat, angle, "", ConstantDefaultDimArrow, ConstantDefaultDimArrow);
        }

        /// <summary>
        /// Forwards with an empty override and the caller's arrow names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated CreateDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, sdMatrix mat, double angle, string arrowblk1, string arrowblk2)
        {
            return CreateDimensionRotated(extPt0, extPt1, textPos, mat, angle, "", arrowblk1, arrowblk2);
        }

        /// <summary>
        /// Forwards to the view-axes overload without a matrix and with an empty override, so the
        /// arrow names come from CurrentDimStyle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated CreateDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, double angle)
        {
            return CreateDimensionRotated(extPt0, extPt1, textPos, angle, "");
        }

        /// <summary>
        /// Builds a leader with one mesh vertex per input point, in input order, and an arrow block
        /// named only in slot 0. Line color comes from ApplyLineColor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdLeader CreateLeader(Point3D[] extPt0)
        {
            sdLeader line = new sdLeader(this);
            AttachEntity(line);

            line.arrowBlocks[0].BlockName = ActiveDimStyle.Dimblk1;
            // Slot 1 is set to null rather than renamed, so any code reading arrowBlocks[1] on a
            // leader meets null.
            line.arrowBlocks[1] = null;

            line.SetDimStyle(this.ActiveDimStyle);

            ApplyLineColor(line);

            // dimLinePoints gets one more slot than there are inputs. With an empty array it has
            // length 1 and no vertices are added. A null array throws on Length.
            line.dimLinePoints = new Point3D[extPt0.Length + 1];
            for (int i = 0; i < extPt0.Length; i++)
            {
                sdVertex pt0 = new sdVertex(extPt0[i], line);
                line.AddMeshVertex(pt0);
            }

            // Regenerated once, after every vertex is in place.
            line.RegenAll();
            return line;

        }

        /// <summary>
        /// Aligned dimension whose OCS is built from the two extension points and the view normal.
        /// Arrow names come from ActiveDimStyle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated CreateDimensionAlign(Point3D extPt0, Point3D extPt1, Point3D textPos)
        {
            sdDimRotated dim = new sdDimRotated(this);
            AttachEntity(dim);

            dim.arrowBlocks[0].BlockName = ActiveDimStyle.Dimblk1;
            dim.arrowBlocks[1].BlockName = ActiveDimStyle.Dimblk2;

            dim.SetDimStyle(ActiveDimStyle);

            dim.Text.document = this;

            dim.dimKind = DimType.aligned;

            // Example: with extPt0 (0,0,0), extPt1 (3,0,0) and a view normal along Z, dir is
            // (3,0,0). The cross product is perpendicular to both dir and the normal, so it lies
            // in the view plane across the dimension.
            Point3D dir = extPt1 - extPt0;
            Point3D[] _axis = ActiveView.GetViewAxes();
            Point3D normal = _axis[2];
            Point3D dir_new = new Point3D();
            // If the extension points coincide, dir is zero, the cross product is zero, and the
            // third point handed to SetOcsFromPoints equals extPt0.
            dir_new.crossProd(normal, dir);

            // The OCS is set before any vertex is added, from three points: the two extension
            // points and extPt0 moved along the perpendicular.
            SetOcsFromPoints(dim, extPt0, extPt1, extPt0 + dir_new);

            sdVertex pt0 = new sdVertex(extPt0, dim);
            dim.AddMeshVertex(pt0);

            sdVertex pt1 = new sdVertex(extPt1, dim);
            dim.AddMeshVertex(pt1);

            sdVertex pt2 = new sdVertex(new Point3D(0, 0, 0), dim);
            dim.AddMeshVertex(pt2);

            sdVertex pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);

            //vertex 2 for text offset
            pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);
            // The text-offset steps follow the same order as the rotated overloads.
            dim.OffsetVertex(2, textPos);

            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }
            return dim;
        }

        /// <summary>
        /// This aligned variant takes its arrow names from the caller and uses
        /// ApplyLineColor instead of SetOcsFromPoints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated CreateDimensionAlign(Point3D extPt0, Point3D extPt1, Point3D textPos, string arrowblk1, string arrowblk2)
        {
            sdDimRotated dim = new sdDimRotated(this);
            AttachEntity(dim);

            dim.arrowBlocks[0].BlockName = arrowblk1;
            dim.arrowBlocks[1].BlockName = arrowblk2;

            dim.SetDimStyle(ActiveDimStyle);

            dim.Text.document = this;

            dim.dimKind = DimType.aligned;

            // No axes or OCS are set in this variant. The offset step below therefore reads
            // ocsPoints[3] as the new sdDimRotated holds it.
            ApplyLineColor(dim);

            sdVertex pt0 = new sdVertex(extPt0, dim);
            dim.AddMeshVertex(pt0);

            sdVertex pt1 = new sdVertex(extPt1, dim);
            dim.AddMeshVertex(pt1);

            sdVertex pt2 = new sdVertex(new Point3D(0, 0, 0), dim);
            dim.AddMeshVertex(pt2);

            sdVertex pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);

            //vertex 2 for text offset
            pt = new sdVertex(textPos, dim);
            dim.AddMeshVertex(pt);
            dim.OffsetVertex(2, textPos);

            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }

            return dim;
        }

        /// <summary>
        /// Angular dimension built from three points and a text point through AddVertex2, in that
        /// order. It sets no dimKind or text-alignment flags; arrow names come from ActiveDimStyle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimAngular CreateDimensionAngular(Point3D pt0, Point3D pt1, Point3D pt2, Point3D txtPt)
        {
            sdDimAngular dim = new sdDimAngular(this);
            AttachEntity(dim);

            dim.arrowBlocks[0].BlockName = ActiveDimStyle.Dimblk1;
            dim.arrowBlocks[1].BlockName = ActiveDimStyle.Dimblk2;

            dim.SetDimStyle(ActiveDimStyle);

            dim.Text.document = this;

            ApplyLineColor(dim);

            dim.AddVertex2(pt0);
            dim.AddVertex2(pt1);
            dim.AddVertex2(pt2);
            dim.AddVertex2(txtPt);

            // Uses the same shift as the other builders, reading index 2 of VertexList after the
            // four AddVertex2 calls.
            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }

            return dim;
        }

        /// <summary>
        /// Same as the previous overload except the arrow block names come from the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimAngular CreateDimensionAngular(Point3D pt0, Point3D pt1, Point3D pt2, Point3D txtPt, string arrowBlk1, string arrowBlk2)
        {
            sdDimAngular dim = new sdDimAngular(this);
            AttachEntity(dim);

            dim.arrowBlocks[0].BlockName = arrowBlk1;
            dim.arrowBlocks[1].BlockName = arrowBlk2;

            dim.SetDimStyle(ActiveDimStyle);

            dim.Text.document = this;

            ApplyLineColor(dim);

            dim.AddVertex2(pt0);
            dim.AddVertex2(pt1);
            dim.AddVertex2(pt2);
            dim.AddVertex2(txtPt);

            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }

            return dim;
        }

        /// <summary>
        /// Aligned dimension across a circle or arc near point cen. It starts from the curve's own
        /// ocsPoints, and the text sits at the midpoint of the two extension points. Any other
        /// entity type returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdDimRotated CreateDimensionOnCurve(sdBase entityBase, Point3D cen)
        {
            Point3D cenExt1 = new Point3D(0, 0, 0);
            Point3D cenExt2 = new Point3D(0, 0, 0);
            Point3D cenText = new Point3D(0, 0, 0);
            Point3D[] pointArray = new Point3D[4];

            if (entityBase is sdCircle)
            {
                sdCircle cir = entityBase as sdCircle;
                // cenExt1 comes from the window intersection, but cenExt2 is replaced at once by
                // the circle's VertexList[0].
                cir.GetWindowIntersections(ref cenExt1, ref cenExt2, cen);
                cenExt2 = cir.VertexList[0];
                
                // Example: extension points (0,0,0) and (4,2,0) put the text at (2,1,0).
                Point3D text_pos = cenExt1.midPoint(cenExt2);
                cenText = text_pos;

                // This still refers to the curve's own array; it is copied when handed to the
                // dimension.
                pointArray = cir.ocsPoints;

            }
            else if (entityBase is ArcEntity)
            {
                ArcEntity arc = entityBase as ArcEntity;
                // For an arc, the second extension point and the text midpoint both use the arc's
                // center.
                arc.ComputeWindowRayEnds(ref cenExt1, ref cenExt2, cen);
                cenExt2 = arc.center;

                Point3D text_pos = cenExt1.midPoint(arc.center);
                cenText = text_pos;

                pointArray = arc.ocsPoints;
            }
            else
            {
                // Returns before any dimension is created, so nothing is attached for an
                // unsupported type.
                return null;
            }

            sdDimRotated dim = new sdDimRotated(this);
            AttachEntity(dim);

            dim.arrowBlocks[0].BlockName = ActiveDimStyle.Dimblk1;
            dim.arrowBlocks[1].BlockName = ActiveDimStyle.Dimblk2;

            dim.SetDimStyle(ActiveDimStyle);

            dim.Text.document = this;

            dim.dimKind = DimType.aligned;

            // Clone gives the dimension its own array. Reassigning its slots in the offset loop
            // then leaves the curve's array slots unchanged.
            dim.ocsPoints = (Point3D[])pointArray.Clone();

            sdVertex pt0 = new sdVertex(cenExt1, dim);
            dim.AddMeshVertex(pt0);

            sdVertex pt1 = new sdVertex(cenExt2, dim);
            dim.AddMeshVertex(pt1);

            sdVertex pt2 = new sdVertex(new Point3D(0, 0, 0), dim);
            dim.AddMeshVertex(pt2);

            sdVertex pt = new sdVertex(cenText, dim);
            dim.AddMeshVertex(pt);

            //vertex 2 for text offset
            pt = new sdVertex(cenText, dim);
            dim.AddMeshVertex(pt);
            dim.OffsetVertex(2, cenText);

            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }

            return dim;
        }

        /// <summary>
        /// Same construction as CreateDimensionOnCurve, but the text sits on the curve's point
        /// rather than a midpoint. Both extension points keep the values the intersection call
        /// produced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdDimRotated CreateCurveRadiusDimension(sdBase entityBase, Point3D cen)
        {
            Point3D cenExt1 = new Point3D(0, 0, 0);
            Point3D cenExt2 = new Point3D(0, 0, 0);
            Point3D cenText = new Point3D(0, 0, 0);
            Point3D[] pointArray = new Point3D[4];

            if (entityBase is sdCircle)
            {
                sdCircle cir = entityBase as sdCircle;
                cir.GetWindowIntersections(ref cenExt1, ref cenExt2, cen);
                // For a circle the text uses VertexList[0], and cenExt2 is not overwritten.
                cenText = cir.VertexList[0];

                pointArray = cir.ocsPoints;
            }
            else if (entityBase is ArcEntity)
            {
                ArcEntity arc = entityBase as ArcEntity;
                arc.ComputeWindowRayEnds(ref cenExt1, ref cenExt2, cen);
                // For an arc the text uses the center, and cenExt2 is whatever
                // ComputeWindowRayEnds returned.
                cenText = arc.center;

                pointArray = arc.ocsPoints;
            }
            else
            {
                return null;
            }

            sdDimRotated dim = new sdDimRotated(this);
            AttachEntity(dim);

            dim.arrowBlocks[0].BlockName = ActiveDimStyle.Dimblk1;
            dim.arrowBlocks[1].BlockName = ActiveDimStyle.Dimblk2;

            dim.SetDimStyle(ActiveDimStyle);

            dim.Text.document = this;

            dim.dimKind = DimType.aligned;

            // The cloned array is shifted below, so the source curve's slots are left as they
            // were.
            dim.ocsPoints = (Point3D[])pointArray.Clone();

            sdVertex pt0 = new sdVertex(cenExt1, dim);
            dim.AddMeshVertex(pt0);

            sdVertex pt1 = new sdVertex(cenExt2, dim);
            dim.AddMeshVertex(pt1);

            sdVertex pt2 = new sdVertex(new Point3D(0, 0, 0), dim);
            dim.AddMeshVertex(pt2);

            sdVertex pt = new sdVertex(cenText, dim);
            dim.AddMeshVertex(pt);

            pt = new sdVertex(cenText, dim);
            dim.AddMeshVertex(pt);
            dim.OffsetVertex(2, cenText);

            Point3D text_offset = dim.VertexList[2] - dim.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                dim.ocsPoints[i] += text_offset;
            }

            return dim;
        }


        /// <summary>
        /// Returns null without touching the drawing when the texture cannot be set up; otherwise
        /// the image is also added through AddObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdImage AddImage(sdTextureItem item, Point3D pos, double scale)
        {
            sdImage image = CreateImage(item, pos, scale);
            if (image == null)
            {
                return null;
            }
            this.AddObject(image);
            return image;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdImage CreateImage(sdTextureItem item, Point3D pos, double scale)
        {
            sdImage image = new sdImage();
            // Line color is applied before the texture is initialized, on an image not yet
            // attached.
            ApplyLineColor(image);

            // The image is sized from the texture item's own Width and Height. A false result
            // drops the image before AttachEntity, so a failed image is never attached.
            if (!image.InitializeTexture(item, pos, scale, this, true, item.Width, item.Height))
            {
                image = null;
                return null;
            }

            AttachEntity(image);
            // Bounds are updated after attaching, once the texture and position are set.
            image.UpdateBounds();
            return image;
        }

        /// <summary>
        /// No null check here; CreatePoint always returns a new point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPoint AddPoint(Point3D pos)
        {
            sdPoint pt = CreatePoint(pos);
            this.AddObject(pt);
            return pt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPoint CreatePoint(Point3D pos)
        {
            sdPoint pt = new sdPoint(pos);
            AttachEntity(pt);
            // Style and size are read from the drawing's active settings at call time; later
            // changes to them do not reach this point.
            pt.SelectPointStyle(this.ActivePointStyle, this.ActualPointSize);
            return pt;
        }

        /// <summary>
        /// Each AddText overload forwards to a CreateText overload, adds the result and regenerates
        /// it. Missing arguments default to width factor 1.0, angle 0 and TopToBottom false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize, TextHoriJustification jusHori, TextVertJustification jusVert, bool TopToBottom)
        {
            // The float literal 0.0f is widened to the double angle parameter.
            sdText t = CreateText(text, point, textSize, 1.0, jusHori, jusVert, 0.0f, TopToBottom);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize, TextHoriJustification jusHori, TextVertJustification jusVert)
        {
            sdText t = CreateText(text, point, textSize, 1.0, jusHori, jusVert, 0.0f, false);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize, double widthFactor, sdMatrix mat,
            TextHoriJustification jusHori, TextVertJustification jusVert)
        {
            // Matrix overloads forward the matrix unchanged; only the angle-free form omits
            // rotation.
            sdText t = CreateText(text, point, textSize, widthFactor, mat, jusHori, jusVert);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize, double widthFactor, sdMatrix mat,
            TextHoriJustification jusHori, TextVertJustification jusVert, double angle)
        {
            sdText t = CreateText(text, point, textSize, widthFactor, mat, jusHori, jusVert, angle);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize, double widthFactor,
            TextHoriJustification jusHori, TextVertJustification jusVert, double angle)
        {
            sdText t = CreateText(text, point, textSize, widthFactor, jusHori, jusVert, angle, false);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize, double widthFactor,
            TextHoriJustification jusHori, TextVertJustification jusVert)
        {
            sdText t = CreateText(text, point, textSize, widthFactor, jusHori, jusVert, 0.0f, false);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize)
        {
            // The three-argument form leaves width factor and justification to that CreateText
            // overload.
            sdText t = CreateText(text, point, textSize);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize, double widthFactor, sdMatrix mat)
        {
            sdText t = CreateText(text, point, textSize, widthFactor, mat);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point3D point, double textSize, double widthFactor)
        {
            sdText t = CreateText(text, point, textSize, widthFactor);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText AddText(String text, Point3D point)
        {
            // Passes textSize 0 and width factor 1 to CreateText.
            sdText t = CreateText(text, point, 0, 1);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }

        /// <summary>
        /// Takes both justifications from the drawing's active settings instead of from the caller,
        /// with angle 0 and width factor 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdText AddTextWithActiveJustification(string s, Point3D pos, bool TopToBottom)
        {
            sdText t = CreateText(s, pos, 0, 1, ActiveTextHoriJustification, ActiveTextVertJustification, 0.0f, TopToBottom);
            this.AddObject(t);
            t.RegenAll();
            return t;
        }
    }
}
