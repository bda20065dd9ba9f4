/*
 * Builds entities for the drawing area and keeps the document's regeneration and state flags in
 * step. Each Create method builds an entity and attaches it to this document through AttachEntity.
 * Each matching Add method calls Create and then passes the result to AddObject so it joins the
 * drawing. CreateSweptPolyfaces turns a path's XY vertices and a planar cross-section into
 * polyface meshes by placing a copy of the section at each path vertex. The other methods refresh
 * colours, fonts, text styles and cached render data, switch entries of the drawingStates array,
 * and reset the document in NewDocument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

using norvoTia;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Hatch;
using norvoTia.Interface;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.SymbolTable.Collections;
using norvoTia.Utility;
#pragma warning disable 1591
namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Returns one mesh for a closed path, or the start cap, end cap and side mesh, in that
        /// order, for an open one. The section needs at least three points and an open path at
        /// least two vertices. The caller's section list is changed in place: it is centred and
        /// transformed before any ring is placed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<sdPolyface> CreateSweptPolyfaces(Polygon path, Point3DList section, bool closed)
        {
            List<sdPolyface> list = new List<sdPolyface>();
            // The plane normal is the cross product of the two edges that meet at the section's
            // second point, so only the first three points decide the plane.
            Point3D direction = section[0] - section[1];
            Point3D other = section[2] - section[1];
            Point3D normal = default(Point3D);
            normal.crossProd(direction, other);
            Point3D min = default(Point3D);
            Point3D max = default(Point3D);
            GetMinMaxBounds(section, ref min, ref max);
            // Moves the section so its bounding-box midpoint sits at the origin. For example, a
            // section spanning x 2..6 and y 0..4 is shifted by (4, 2) in X and Y.
            Point3D center = min.midPoint(max);
            for (int i = 0; i < section.Count; i++)
            {
                section[i] = section[i] - center;
            }
            sdMatrix planeMatrix = new sdMatrix();
            planeMatrix.SetIdentity();
            sdMath.GetMatrixDxf(normal, planeMatrix);
            sdMatrix inverseMatrix = planeMatrix.Inverse();
            // Expresses the section in the frame GetMatrixDxf derives from its normal. Every later
            // placement starts from this transformed list, and placed keeps a copy for the open
            // case's first ring.
            inverseMatrix.TransFormPts(section);
            Point3DList placed = new Point3DList(section);
            sdMatrix placement = new sdMatrix();
            placement.SetIdentity();
            if (closed)
            {
                sdPolyface mesh = CreatePolyface();
                // Each path vertex gets one ring of section.Count vertices. Ring j therefore holds
                // the 1-based vertex numbers j*section.Count+1 through (j+1)*section.Count, which
                // the face loop relies on.
                for (int j = 0; j < path.profile.Count; j++)
                {
                    int previous = GetPreviousIndex(path.profile.Count, j);
                    int next = GetNextIndex(path.profile.Count, j);
                    direction = new Point3D(path[previous] - path[j]);
                    other = new Point3D(path[next] - path[j]);
                    // The ring is turned by half the angle between the edges to the previous and
                    // next vertices, plus 180 when the angle is negative. So 90 gives 45 and -90
                    // gives 135. The rotated direction then goes to GetMatrixAxAy with Z, and the
                    // result is moved to the vertex at z 0.
                    double angle = sdMath.GetAngle(direction, other);
                    placement.SetIdentity();
                    if (angle < 0.0)
                    {
                        placement.Rotate(new Point3D(0.0, 0.0, 0.0), new Point3D(0.0, 0.0, 1.0), angle / 2.0 + 180.0);
                    }
                    else
                    {
                        placement.Rotate(new Point3D(0.0, 0.0, 0.0), new Point3D(0.0, 0.0, 1.0), angle / 2.0);
                    }

                    placement.TransFormPts(ref direction);
                    sdMath.GetMatrixAxAy(direction, new Point3D(0.0, 0.0, 1.0), placement);
                    placement.Translate(path[j].X, path[j].Y, 0.0);
                    // A fresh copy is taken for each ring because TransFormPts changes the list it
                    // is given.
                    placed = new Point3DList(section);
                    placement.TransFormPts(placed);
                    for (int v = 0; v < placed.Count; v++)
                    {
                        mesh.AddVertex(new Point3D(placed[v]));
                    }
                }

                // Each quad joins points v and v+1 of ring j to the same points of ring j+1. Both
                // indices wrap by modulo, so the last section edge and the last ring close back
                // onto the first. With 4 section points, j 0 and v 3 give 4, 1, 5, 8.
                for (int j = 0; j < path.profile.Count; j++)
                {
                    for (int v = 0; v < section.Count; v++)
                    {
                        Face3d face = new Face3d(v + j % path.profile.Count * section.Count + 1, (v + 1) % section.Count + j % path.profile.Count * section.Count + 1, (j + 1) % path.profile.Count * section.Count + (v + 1) % section.Count + 1, (j + 1) % path.profile.Count * section.Count + v + 1);
                        mesh.AddFace(face);
                    }
                }

                list.Add(mesh);
                return list;
            }

            // Open-path end rings are not bisected. Each uses the cross product of its end segment
            // and Z, which lies across that segment, as the axis passed to GetMatrixAxAy.
            sdPolyface sideMesh = CreatePolyface();
            direction = new Point3D(path[0] - path[1]);
            normal.crossProd(direction, new Point3D(0.0, 0.0, 1.0));
            sdMath.GetMatrixAxAy(normal, new Point3D(0.0, 0.0, 1.0), placement);
            placement.Translate(path[0].X, path[0].Y, 0.0);
            // placed still holds the copy made right after the plane transform, so the start ring
            // uses the section as transformed there.
            placement.TransFormPts(placed);
            for (int v = 0; v < placed.Count; v++)
            {
                sideMesh.AddVertex(new Point3D(placed[v]));
            }

            // Each cap is triangulated from the section's own 2D coordinates with indices 0 to
            // n-1. It is then moved by its ring's placement so it covers that ring. The empty
            // polygons collection and the indices array are reused for the end cap.
            Polygons polygons = new Polygons();
            Point3DList capPoints = new Point3DList();
            for (int v = 0; v < section.Count; v++)
            {
                capPoints.Add(new Point3D(section[v]));
            }

            sdPolyface capMesh = CreatePolyface(capPoints);
            int[] indices = new int[capPoints.Count];
            for (int v = 0; v < capPoints.Count; v++)
            {
                indices[v] = v;
            }

            capMesh.TriangulateRegion(false, polygons, capPoints.To2DList(), indices);
            capMesh.ApplyMatrix(placement);
            list.Add(capMesh);
            // Only interior vertices 1 to count-2 get bisected rings here; the first and last
            // vertices are placed separately.
            for (int j = 1; j < path.profile.Count - 1; j++)
            {
                direction = new Point3D(path[j - 1] - path[j]);
                other = new Point3D(path[j + 1] - path[j]);
                double angle = sdMath.GetAngle(direction, other);
                placement.SetIdentity();
                if (angle < 0.0)
                {
                    placement.Rotate(new Point3D(0.0, 0.0, 0.0), new Point3D(0.0, 0.0, 1.0), angle / 2.0 + 180.0);
                }
                else
                {
                    placement.Rotate(new Point3D(0.0, 0.0, 0.0), new Point3D(0.0, 0.0, 1.0), angle / 2.0);
                }

                placement.TransFormPts(ref direction);
                sdMath.GetMatrixAxAy(direction, new Point3D(0.0, 0.0, 1.0), placement);
                placement.Translate(path[j].X, path[j].Y, 0.0);
                placed = new Point3DList(section);
                placement.TransFormPts(placed);
                for (int v = 0; v < placed.Count; v++)
                {
                    sideMesh.AddVertex(new Point3D(placed[v]));
                }
            }

            placed = new Point3DList(section);
            // The end ring points from the last vertex back to the one before it, mirroring how
            // the start ring uses path[0] minus path[1].
            direction = new Point3D(path[path.profile.Count - 2] - path[path.profile.Count - 1]);
            normal.crossProd(direction, new Point3D(0.0, 0.0, 1.0));
            sdMath.GetMatrixAxAy(normal, new Point3D(0.0, 0.0, 1.0), placement);
            placement.Translate(path[path.profile.Count - 1].X, path[path.profile.Count - 1].Y, 0.0);
            placement.TransFormPts(placed);
            for (int v = 0; v < placed.Count; v++)
            {
                sideMesh.AddVertex(new Point3D(placed[v]));
            }

            capPoints = new Point3DList();
            for (int v = 0; v < section.Count; v++)
            {
                capPoints.Add(new Point3D(section[v]));
            }

            capMesh = CreatePolyface(capPoints);
            capMesh.TriangulateRegion(false, polygons, capPoints.To2DList(), indices);
            // placement now holds the end-ring matrix, so this cap lands on the last vertex.
            capMesh.ApplyMatrix(placement);
            list.Add(capMesh);
            // Only count-1 bands of quads are built. For j up to count-2, (j+1) % count is just
            // j+1, so no face joins the last ring back to the first.
            for (int j = 0; j < path.profile.Count - 1; j++)
            {
                for (int v = 0; v < section.Count; v++)
                {
                    Face3d face = new Face3d(v + j % path.profile.Count * section.Count + 1, (v + 1) % section.Count + j % path.profile.Count * section.Count + 1, (j + 1) % path.profile.Count * section.Count + (v + 1) % section.Count + 1, (j + 1) % path.profile.Count * section.Count + v + 1);
                    sideMesh.AddFace(face);
                }
            }

            list.Add(sideMesh);
            return list;
        }

        /// <summary>
        /// Corners lie size away from pos along X and Y, so the side is twice size. Size 1 at pos
        /// (5,5,0) gives (4,4), (6,4), (6,6), (4,6). The hatch joins the drawing through
        /// AddPolyhatch before its path exists. RegenAll runs after the path and colour are set, so
        /// both take effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyhatch AddBox(Point3D pos, double size, Color co)
        {
            sdPolyhatch hatch = AddPolyhatch ();
            Point3DList points = new Point3DList();
            points.Add(new Point3D(0.0 - size, 0.0 - size, 0.0));
            points.Add(new Point3D(size, 0.0 - size, 0.0));
            points.Add(new Point3D(size, size, 0.0));
            points.Add(new Point3D(0.0 - size, size, 0.0));
            for(int i = 0; i<4; i++)
            {
                points[i] = points[i] + pos;
            }

            hatch.AddPolyPath(points);
            hatch.LineColor.FromSystemColor(co);
            hatch.RegenAll();
            return hatch;
        }

        /// <summary>
        /// Uses CurrentHatchPattern and adds the hatch to the drawing straight away.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyhatch AddPolyhatch()
        {
            sdPolyhatch hatch = CreatePolyhatch(CurrentHatchPattern);
            AddObject(hatch);
            return hatch;
        }

        /// <summary>
        /// Both overloads only attach the hatch, with the default or the given pattern. The caller
        /// must call AddObject to make it part of the drawing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyhatch CreatePolyhatch()
        {
            sdPolyhatch hatch = new sdPolyhatch();
            AttachEntity(hatch);
            return hatch;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyhatch CreatePolyhatch(sdHatchPattern hp)
        {
            sdPolyhatch hatch = new sdPolyhatch(hp);
            AttachEntity(hatch);
            return hatch;
        }

        /// <summary>
        /// Copies the active layer, line type, colour, pen width, vertex flag and text style onto
        /// the text. It sets document directly instead of calling AttachEntity and does not add the
        /// entity. A height of 0 means ActiveTextHeight. Height is assigned after the style and
        /// ApplyActiveTextSettings, so it is the value in force when Regen runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdText CreateTextEntity(string text, Point3D position, double height)
        {
            sdText entity = new sdText(text, position);
            entity.document = this;
            entity.LayerName = ActiveLayer.Name;
            entity.LineType = ActiveLineTypeStr;
            entity.LineColor.RGBColor = ActiveLineColor.RGBColor;
            entity.PenWidth = ActiveLineWidth;
            entity.VertexOn = IsVertexOn;
            entity.ApplyTextStyle(ActiveTextStyle);
            ApplyActiveTextSettings(entity);
            if (height == 0.0)
            {
                entity.Height = ActiveTextHeight;
            }
            else
            {
                entity.Height = height;
            }

            entity.Regen();
            return entity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdBitmapText AddBitmapText(string text, Point3D point)
        {
            sdBitmapText bitmapText = CreateBitmapText(text, point);
            AddObject(bitmapText);
            return bitmapText;
        }

        /// <summary>
        /// The bitmap font is set before AttachEntity, and Regen then builds the entity from that
        /// font and the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdBitmapText CreateBitmapText(string text, Point3D point)
        {
            sdBitmapText bitmapText = new sdBitmapText(text, point);
            bitmapText.SetTextStyle(ActiveBitmapFont);
            AttachEntity(bitmapText);
            bitmapText.Regen();
            return bitmapText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdAttribute AddAttribute(Point3D pt, string tag, string prompt, string value, double angle, double textHeight, double widthFactor)
        {
            sdAttribute attribute = CreateAttribute(pt, tag, prompt, value, angle, textHeight, widthFactor);
            AddObject(attribute);
            return attribute;
        }

        /// <summary>
        /// A textHeight of 0 falls back to ActiveTextHeight. Justification comes from the active
        /// text settings, not from the arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdAttribute CreateAttribute(Point3D pt, string tag, string prompt, string value, double angle, double textHeight, double widthFactor)
        {
            sdAttribute attribute = new sdAttribute();
            AttachEntity(attribute);
            attribute.ApplyTextStyle(ActiveTextStyle);
            attribute.WidthScale = widthFactor;
            attribute.Tag = tag;
            attribute.Prompt = prompt;
            attribute.Value = value;
            if (textHeight == 0.0)
            {
                attribute.TextHeight = ActiveTextHeight;
            }
            else
            {
                attribute.TextHeight = textHeight;
            }

            attribute.HorizJustification = ActiveTextHoriJustification;
            attribute.VertJustification = ActiveTextVertJustification;
            // ResetAxes comes first; only then are the four ocsPoints shifted by pt, which moves
            // the attribute's frame to the insertion point.
            attribute.ResetAxes();
            for(int i = 0; i<4; i++)
            {
                attribute.ocsPoints[i].X += pt.X;
                attribute.ocsPoints[i].Y += pt.Y;
                attribute.ocsPoints[i].Z += pt.Z;
            }

            attribute.VertexList.Add(pt);
            // Rotation is assigned only for a non-zero angle, so 0 leaves whatever rotation the
            // attribute already holds.
            if (angle != 0.0)
            {
                attribute.Rotation = angle;
            }

            attribute.Regen();
            return attribute;
        }

        /// <summary>
        /// Pushes background-dependent colour through the document. It applies contrast to the
        /// active line colour, then refreshes layer colours, blocks, each object in Objects2 and
        /// finally naviBox.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SyncDocumentState()
        {
            BackgroundColor.ApplyContrastTo(ActiveLineColor);
            Layers.RefreshLineColors();
            Blocks.RegenAll();
            for(int i = 0; i<Objects2.Count; i++)
            {
                Objects2[i].ApplyBackgroundColor();
            }

            naviBox.RegenerateObjects();
        }

        /// <summary>
        /// Blocks are rebuilt before OnReset runs on every object in Objects2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTextStyle()
        {
            Blocks.RebuildAll();
            for(int i = 0; i<Objects2.Count; i++)
            {
                Objects2[i].OnReset();
            }
        }

        /// <summary>
        /// Appends each sdImage in Objects2 to images; the list is not cleared first, so earlier
        /// items stay.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectImages(List<sdImage> images)
        {
            for(int i = 0; i<Objects2.Count; i++)
            {
                if (Objects2[i] is sdImage)
                {
                    images.Add(Objects2[i] as sdImage);
                }
            }
        }

        /// <summary>
        /// The renderer's font is built last, after the default text styles, FontBitmapList and
        /// TextStyles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildFonts()
        {
            defaultTextStyles.RebuildFonts();
            FontBitmapList.RebuildFonts();
            TextStyles.RebuildFonts();
            Renderer.BuildFont();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegenAll()
        {
            // With this limit every drawing below a million objects is regenerated.
            var maxObjectCount = 1000000;
            // At or above the limit no entity is regenerated. The count tested is Objects2.Count,
            // while the loop walks Entities.
            if (Objects2.Count < maxObjectCount)
            {
                for (int i = 0; i < Entities.Count; i++)
                {
                    // Entities implementing IRegenAll get their full RegenAll; all others get
                    // Regen.
                    if (Entities[i] is IRegenAll)
                    {
                        (Entities[i] as IRegenAll).RegenAll();
                    }
                    else
                    {
                        Entities[i].Regen();
                    }
                }
            }
        }

        /// <summary>
        /// Only raises flags; the actual rebuilding happens wherever these flags are read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MarkSceneDirty()
        {
            SceneDirty = true;
            RegenHColor = true;
        }

        /// <summary>
        /// Rebuilds no entity geometry; RegenAll does that. It invalidates the views, empties the
        /// render cache lists, sets IsDrawingBlocked and flags the colour picker, selection box and
        /// bounds for later rebuilding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Regen()
        {
            MarkSceneDirty();
            InvalidateViews();
            RenderCache.ClearLists();
            Renderer.RegenerateColorPicker = true;
            Selections.SelectionBox.NeedsRebuild = true;
            IsDrawingBlocked = true;
            BoundsDirty = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Refresh()
        {
            // Forwards to userControl, which redraws the control.
            userControl.Refresh();
        }

        /// <summary>
        /// Enable and Disable index drawingStates by enum value without the length check
        /// GetDrawingState makes. A value past the array end throws IndexOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enable(DrawingState drw)
        {
            drawingStates[(int)drw] = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Disable(DrawingState drw)
        {
            drawingStates[(int)drw] = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDrawingState(DrawingState drw)
        {
            // Any state beyond the array reads as false instead of throwing.
            if (drawingStates.Length <= (int)drw)
            {
                return false;
            }

            return drawingStates[(int)drw];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetActiveTool(DrawToolType tool)
        {
            ActiveTool = tool;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NewDocument()
        {
            // The handler runs after the document is cleared and reinitialised, so it sees fresh
            // state. RenderScene runs last, so the handler's changes are drawn.
            ClearDocument();
            InitializeDrawingState();
            if (afterNewDocumentHandler != null)
            {
                afterNewDocumentHandler(this);
            }

            RenderScene();
        }
    }
}
