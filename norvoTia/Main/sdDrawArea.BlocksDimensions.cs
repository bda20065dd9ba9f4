/*
 * Implements document-level editing commands: purging unused symbol-table entries, loading a
 * drawing file, arranging viewports and layouts, turning selections into blocks and exploding them
 * again, and building inserts, 3D faces, leaders and dimensions. Edits that change existing
 * objects are packaged into an operation or action object and passed to its Register method
 * instead of changing lists here. Each Create* method builds an entity and attaches it to this
 * document without adding it to the drawing. The matching Add* method calls it, passes the result
 * to AddObject and, for leaders and dimensions, regenerates it afterwards. LoadFile and the
 * viewport layouts clear their collections and rebuild them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Collections;
using System.IO;
using System.Numerics;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.SymbolTable.Collections;
using norvoTia.View;
using Drawing.Transforms;
using ObjectListUndo;
using SwapListUndo;
using TableImport;
using VertexEdit;

namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Purge()
        {
            // Holds the untyped list returned by each collection's Purge in turn; the first
            // allocation is replaced by the first Purge result.
            ArrayList purged = new ArrayList();

            // Typed lists for the PurgeOperation, one per symbol table, filled in the order
            // blocks, dim styles, layers, line types, text styles.
            List<sdBlock> blocks = new List<sdBlock>();
            List<sdDimStyle> dimStyles = new List<sdDimStyle>();
            List<sdLayer> layers = new List<sdLayer>();
            List<sdLineType> lineTypes = new List<sdLineType>();
            List<sdTextStyle> textStyles = new List<sdTextStyle>();

            purged = Blocks.Purge();
            for (int i = 0; i < purged.Count; i++)
            {
                // The cast uses as, so an entry of another type is added as null rather than
                // throwing.
                blocks.Add(purged[i] as sdBlock);
            }

            purged = DimStyles.Purge();
            for (int i = 0; i < purged.Count; i++)
            {
                dimStyles.Add(purged[i] as sdDimStyle);
            }

            purged = Layers.Purge();
            for (int i = 0; i < purged.Count; i++)
            {
                layers.Add(purged[i] as sdLayer);
            }

            purged = LineTypes.Purge();
            for (int i = 0; i < purged.Count; i++)
            {
                lineTypes.Add(purged[i] as sdLineType);
            }

            purged = TextStyles.Purge();
            for (int i = 0; i < purged.Count; i++)
            {
                textStyles.Add(purged[i] as sdTextStyle);
            }

            // The entries are already gone from their collections at this point; the operation
            // receives them so Register can act on the removed set as one step.
            PurgeOperation purge = new PurgeOperation(blocks, dimStyles, layers, lineTypes, textStyles, this);
            purge.Register();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadFile(string fileName)
        {
            // These instances are not stored here, so any effect comes from their constructors,
            // which receive this document.
            new sdLayers(this);
            new sdTextStyles(false, this);
            new sdBlocks(this);
            new sdDimStyles(this);
            // File.Open throws if the file is missing, before any collection is cleared.
            Stream stream = File.Open(fileName, FileMode.Open);
            BinaryReader binaryReader = new BinaryReader(stream);
            // The first Int32 of the file picks the reader: 1 selects the legacy layout and 2 the
            // settings layout. Any other value closes the file and leaves the current drawing as is.
            int formatVersion = binaryReader.ReadInt32();
            if (formatVersion != 1 && formatVersion != 2)
            {
                binaryReader.Close();
                stream.Close();
                return;
            }
            // Clearing happens only after the version check, so an unrecognised file leaves every
            // collection untouched.
            this.Objects2.Clear();
            this.Layers.Layers.Clear();
            this.TextStyles.RemoveAll();
            this.FontBitmapList.RemoveAll();
            this.Blocks.m_blocks.Clear();
            this.DimStyles.DimStyleList1.Clear();
            switch (formatVersion)
            {
                case 1:
                    this.ReadDocument(binaryReader);
                    break;
                case 2:
                    ReadDocumentSettings(binaryReader);
                    break;
            }
            binaryReader.Close();
            stream.Close();

            // Index 0 of each list becomes the active item, so the reader must leave at least one
            // dim style, text style and bitmap font, or the indexer throws.
            CurrentDimStyle = DimStyles.DimStyleList1[0];
            ActiveTextStyle = TextStyles.FontStyles[0];
            ActiveBitmapFont = FontBitmapList.FontStyles[0];

            Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadTemplate()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void TransformObjects(List<sdBase> objects, sdMatrix matrix)
        {
            // The matrix is not applied here; objects and matrix go into the action, and Register
            // carries out the change.
            MatrixTransformAction transformAction = new MatrixTransformAction(objects, matrix, this);
            transformAction.Register();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MoveObject(sdBase entity, Point3D point, int mode)
        {
            // The mode value goes to the operation unchanged and is not interpreted here.
            MoveObjectOperation moveOperation = new MoveObjectOperation(entity, this, point, mode);
            moveOperation.Register();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RegenerateObjects(List<sdBase> objects)
        {
            // The objects are handed to an AddRemoveAction rather than being regenerated directly
            // in this method.
            AddRemoveAction addRemoveAction = new AddRemoveAction(objects, this);
            addRemoveAction.Register();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdViewport AddViewport(double xRatio, double yRatio, double widthRatio, double heightRatio)
        {
            // The pixel size comes from the hosting control, while xr, yr, wr and hr store the
            // viewport's share of the area as fractions, e.g. 0.5 for half the width.
            sdViewport sdViewport = new sdViewport(this, true);
            sdViewport.OriginX = 0;
            sdViewport.OriginY = 0;
            sdViewport.Width = this.userControl.Width;
            sdViewport.Height = this.userControl.Height;
            sdViewport.xr = xRatio;
            sdViewport.yr = yRatio;
            sdViewport.wr = widthRatio;
            sdViewport.hr = heightRatio;
            this.Viewports.Add(sdViewport);
            // The active index is reset to 0 whatever the number of viewports after the add.
            this.ActiveViewPosition = 0;
            // The display name is looked up in the resource string table by numeric id.
            sdViewport.Name = Resources.StringTable.GetString2(16186);
            return sdViewport;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdLayout AddLayout(string name)
        {
            sdLayout sdLayout = new sdLayout(this, false);
            sdLayout.OriginX = 0;
            sdLayout.OriginY = 0;
            // A layout takes this area's current Width and Height at creation time, starting from
            // origin 0,0.
            sdLayout.Width = this.Width;
            sdLayout.Height = this.Height;
            this.Layouts.Add(sdLayout);
            sdLayout.Name = name;
            return sdLayout;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ShowSingleViewport()
        {
            // Every existing viewport is dropped before the single full-area one is built with
            // ratios 0,0,1,1.
            this.Viewports.Clear();
            sdViewport sdViewport = new sdViewport(this, true);
            sdViewport.OriginX = 0;
            sdViewport.OriginY = 0;
            sdViewport.Width = this.Width;
            sdViewport.Height = this.Height;
            sdViewport.xr = 0.0;
            sdViewport.yr = 0.0;
            sdViewport.wr = 1.0;
            sdViewport.hr = 1.0;
            this.AddViewport(sdViewport);
            this.ActiveViewPosition = 0;
            // Both the active index and IsLayoutActive are set after the viewport is added.
            this.IsLayoutActive = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ShowTwoViewports()
        {
            this.Viewports.Clear();
            sdViewport leftViewport = new sdViewport(this, true);
            leftViewport.OriginX = 0;
            leftViewport.OriginY = 0;
            // Integer division splits the width, so for Width 801 each half is 400 pixels and the
            // right one starts at x 400.
            leftViewport.Width = this.Width / 2;
            leftViewport.Height = this.Height;
            leftViewport.xr = 0.0;
            leftViewport.yr = 0.0;
            leftViewport.wr = 0.5;
            leftViewport.hr = 1.0;
            this.AddViewport(leftViewport);
            sdViewport rightViewport = new sdViewport(this, true);
            rightViewport.OriginX = this.Width / 2;
            rightViewport.OriginY = 0;
            rightViewport.Width = this.Width / 2;
            rightViewport.Height = this.Height;
            rightViewport.xr = 0.5;
            rightViewport.yr = 0.0;
            rightViewport.wr = 0.5;
            rightViewport.hr = 1.0;
            this.AddViewport(rightViewport);
            // Index 1 makes the right-hand viewport, the second one added, the active one.
            this.ActiveViewPosition = 1;
            this.IsLayoutActive = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ShowThreeViewports()
        {
            // Builds a left half at full height plus a right column split into an upper quarter
            // (yr 0.5) and a lower quarter (yr 0.0).
            this.Viewports.Clear();
            sdViewport leftViewport = new sdViewport(this, true);
            leftViewport.OriginX = 0;
            leftViewport.OriginY = 0;
            leftViewport.Width = this.Width / 2;
            leftViewport.Height = this.Height;
            leftViewport.xr = 0.0;
            leftViewport.yr = 0.0;
            leftViewport.wr = 0.5;
            leftViewport.hr = 1.0;

            this.AddViewport(leftViewport);
            sdViewport upperRightViewport = new sdViewport(this, true);
            upperRightViewport.OriginX = this.Width / 2;
            upperRightViewport.OriginY = this.Width / 2;
            upperRightViewport.Width = this.Width / 2;
            upperRightViewport.Height = this.Height;
            upperRightViewport.xr = 0.5;
            upperRightViewport.yr = 0.5;
            upperRightViewport.wr = 0.5;
            upperRightViewport.hr = 0.5;
            this.AddViewport(upperRightViewport);
            sdViewport lowerRightViewport = new sdViewport(this, true);
            lowerRightViewport.OriginX = this.Width / 2;
            lowerRightViewport.OriginY = 0;
            lowerRightViewport.Width = this.Width / 2;
            lowerRightViewport.Height = this.Height;
            lowerRightViewport.xr = 0.5;
            lowerRightViewport.yr = 0.0;
            lowerRightViewport.wr = 0.5;
            lowerRightViewport.hr = 0.5;
            this.AddViewport(lowerRightViewport);
            this.IsLayoutActive = true;
            // Index 2 makes the lower-right viewport, the last one added, the active one.
            this.ActiveViewPosition = 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExplodeBlocks(List<sdBase> objects)
        {
            // Collects the pieces of every object that implements IExplodeBlock; other objects
            // contribute nothing, and a null result is skipped.
            List<sdBase> explodedObjects = new List<sdBase>();
            for (int i = 0; i < objects.Count; i++)
            {
                IExplodeBlock expandable = objects[i] as IExplodeBlock;
                if (expandable != null)
                {
                    List<sdBase> pieces = expandable.ExplodeBlock(true);
                    if (pieces != null)
                    {
                        explodedObjects.AddRange(pieces);
                    }
                }
            }
            // Pieces are regenerated before the swap so they have computed geometry when they take
            // the place of the originals.
            for (int j = 0; j < explodedObjects.Count; j++)
            {
                if (explodedObjects[j] is IRegenAll)
                {
                    (explodedObjects[j] as IRegenAll).RegenAll();
                }
            }
            // The full input list is passed as the objects to replace, including any that did not
            // explode, with the collected pieces as their replacements.
            SwapObjectsAction swapObjectsAction = new SwapObjectsAction(objects, explodedObjects, this);
            swapObjectsAction.Register();
            // Selections are cleared because the selected objects may have just been swapped out
            // of the drawing.
            ResetSelections();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdBlock AddBlock(List<sdBase> blkList, string name, Point3D basePoint, AddBlockType abt)
        {
            // Only the empty string is refused; this check does not catch a null name.
            if (name == "")
                return null;

            int i;
            sdBlock block = new sdBlock();
            block.document = this;
            for (i = 0; i < blkList.Count; i++)
            {
                try
                {
                    sdBase entity = blkList[i];
                    // The source entity is attached to this document before cloning, so the clone
                    // starts out with this document set.
                    entity.AttachToDocument(this);
                    if (entity is sdAttribute)
                    {
                        // Attributes are cloned into the block's Attributes list rather than its
                        // object list, which CreateInsert later copies into each insert.
                        sdBase clone = entity.Clone();
                        if (clone is IRegenAll)
                        {
                            (clone as IRegenAll).RegenAll();
                        }
                        else
                        {
                            clone.Regen();
                        }
                        clone.AttachToDocument(this);

                        block.Attributes.Add(clone);
                    }
                    else
                    {
                        // For delete and convert modes, ApplyInverseToAttributes runs on the
                        // source insert before cloning, so the clone carries the adjusted
                        // attributes.
                        if (entity is sdInsert && abt != AddBlockType.normal)
                        {
                            (entity as sdInsert).ApplyInverseToAttributes();
                        }
                        sdBase clone = entity.Clone();
                        if (clone is IRegenAll)
                        {
                            (clone as IRegenAll).RegenAll();
                        }
                        else
                        {
                            clone.Regen();
                        }

                        // A dimension cloned into a block is flagged with ownsBlock = true.
                        if (clone is sdDimBase)
                        {
                            (clone as sdDimBase).ownsBlock = true;
                        }
                        clone.AttachToDocument(this);

                        block.AddObject(clone);
                    }
                }
                catch (Exception)
                {
                }
            }

            // The base point becomes the block's first vertex.
            block.VertexList.Add(basePoint);
            block.BlockName = name;
            // The block takes the active layer name and active line type at creation time.
            block.LayerName = this.ActiveLayer.Name;
            block.LineType = ActiveLineTypeStr;
            this.Blocks.Add(block);

            if (abt == AddBlockType.delete)
            {
                // Delete mode removes the source entities, leaving only the block definition.
                this.DeleteObjectsFast(blkList);
            }
            else if (abt == AddBlockType.convert)
            {
                this.DeleteObjectsFast(blkList);
                // Convert mode removes the sources and places an insert of the new block by name
                // at the base point, with unit scale and zero rotation.
                this.AddInsert(name, basePoint, 1.0, 1.0, 1.0, 0.0);
            }
            return block;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdInsert CreateInsert(sdBlock blk)
        {
            sdInsert insert = new sdInsert();
            // The insert and block reference each other: the block's InsertRefs list gains this
            // insert before its sub-entities are built.
            insert.ownerBlock = blk;
            blk.InsertRefs.Add(insert);
            // A zero origin vertex is the insert's initial position; this overload never moves it.
            insert.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
            this.InitDrawing(insert);
            this.AttachEntity(insert);
            // The insert starts with the block's attribute entries in the same order as the block
            // holds them.
            for (int i = 0; i < blk.Attributes.Count; i++)
            {
                insert.attributeList.Add(blk.Attributes[i]);
            }
            // Sub-entities are built from the block only after the attributes are in place, then
            // RegenAll computes the geometry.
            insert.BuildSubEntities(this);
            insert.RegenAll();
            return insert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdInsert AddInsert(sdBlock blk)
        {
            sdInsert insert = this.CreateInsert(blk);
            // Unlike CreateInsert, AddInsert also puts the insert into the drawing.
            this.AddObject(insert);
            return insert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdInsert AddInsert(sdBlock blk, Point3D pt)
        {
            sdInsert insert = this.CreateInsert(blk, pt);
            this.AddObject(insert);
            return insert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdInsert AddInsert(sdBlock blk, Point3D pt, double sx, double sy, double sz, double angle)
        {
            sdInsert insert = this.CreateInsert(blk, pt, sx, sy, sz, angle);
            this.AddObject(insert);
            return insert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdInsert AddInsert(string name, Point3D pt, double sx, double sy, double sz, double angle)
        {
            // Returns null without adding anything when no block with this name exists.
            sdInsert insert = this.CreateInsert(name, pt, sx, sy, sz, angle);
            if (insert == null)
            {
                return null;
            }
            this.AddObject(insert);
            return insert;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdInsert CreateInsert(sdBlock blk, Point3D pt)
        {
            // Defaults to unit scale on all three axes and zero rotation.
            sdInsert insert = this.CreateInsert(blk, pt, 1.0, 1.0, 1.0, 0.0);
            return insert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdInsert CreateInsert(string name, Point3D pt, double sx, double sy, double sz, double angle)
        {
            // The block is looked up by name; a missing block makes this return null instead of
            // throwing.
            sdBlock block = this.Blocks.Find(name);
            if (block == null)
            {
                return null;
            }
            sdInsert insert = this.CreateInsert(block, pt, sx, sy, sz, angle);
            return insert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdInsert CreateInsert(sdBlock blk, Point3D pt, double sx, double sy, double sz, double angle)
        {
            sdInsert insert = new sdInsert();
            insert.ownerBlock = blk;
            blk.InsertRefs.Add(insert);
            insert.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
            this.InitDrawing(insert);
            this.AttachEntity(insert);
            for (int i = 0; i < blk.Attributes.Count; i++)
            {
                insert.attributeList.Add(blk.Attributes[i]);
            }
            // Order matters: the insert is moved from the zero origin to pt, then scaled and
            // rotated, and only then are its sub-entities built and regenerated.
            insert.Move(pt);
            insert.ApplyScaleRotation(new Point3D(sx, sy, sz), angle);
            insert.BuildSubEntities(this);
            insert.RegenAll();
            return insert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3DFace Add3DFace(Point3D pt0, Point3D pt1, Point3D pt2, Point3D pt3)
        {
            sd3DFace sd3DFace = this.Create3DFace(pt0, pt1, pt2, pt3);
            this.AddObject(sd3DFace);
            return sd3DFace;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3DFace Create3DFace(Point3D pt0, Point3D pt1, Point3D pt2, Point3D pt3)
        {
            sd3DFace sd3DFace = new sd3DFace();
            // Vertices are added in argument order, and bounds are updated before the normal is
            // computed from the four points.
            sd3DFace.AddVertex2(pt0);
            sd3DFace.AddVertex2(pt1);
            sd3DFace.AddVertex2(pt2);
            sd3DFace.AddVertex2(pt3);
            sd3DFace.UpdateBounds();
            sd3DFace.ComputeNormal();
            this.AttachEntity(sd3DFace);
            return sd3DFace;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRadial AddDimensionRadial(Point3D center, Point3D extPt1, double textPos, string overrideText)
        {
            sdDimRadial dimension_ = this.CreateDimensionRadial(center, extPt1, textPos, overrideText);
            this.AddObject(dimension_);
            // RegenAll(1) runs after AddObject, so regeneration happens with the dimension already
            // in the drawing.
            dimension_.RegenAll(1);
            return dimension_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRadial CreateDimensionRadial(Point3D center, Point3D extPt1, double textPos, string overrideText)
        {
            sdDimRadial sdDimRadial = new sdDimRadial(this);
            this.AttachEntity(sdDimRadial);

            // Arrow block names come from CurrentDimStyle, while SetDimStyle below uses
            // ActiveDimStyle.
            sdDimRadial.arrowBlocks[0].BlockName = CurrentDimStyle.Dimblk1Name;
            sdDimRadial.arrowBlocks[1].BlockName = CurrentDimStyle.Dimblk2Name;
            // An empty override keeps the default text; any other string replaces it.
            if (overrideText != "")
            {
                sdDimRadial.TextOverride = overrideText;
            }
            sdDimRadial.SetDimStyle(this.ActiveDimStyle);
            sdDimRadial.Text.document = this;
            sdDimRadial.dimKind = DimType.Radial;
            sdDimRadial.TextInsideAlign = true;
            sdDimRadial.TextOutsideAlign = true;
            sdDimRadial.ChordDistance = textPos;
            // Four vertex slots are created first so that indices 0 and 1 can be assigned
            // directly.
            for (int i = 0; i < 4; i++)
            {
                sdDimRadial.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
            }
            sdDimRadial.VertexList[0] = center;
            // The radius is the distance from center to extPt1, e.g. center (0,0,0) and extPt1
            // (3,4,0) give 5.
            sdDimRadial.Radius = center.Distance(extPt1);
            sdDimRadial.VertexList[1] = extPt1;
            this.SetViewAxes(sdDimRadial, 0.0);
            // After SetViewAxes, all four ocsPoints are shifted by the same vector so ocsPoints[3]
            // lands on the center, e.g. ocsPoints[3] (1,1,0) and center (5,5,0) give a shift of
            // (4,4,0).
            Point3D vector = center - sdDimRadial.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                sdDimRadial.ocsPoints[i] += vector;
            }
            return sdDimRadial;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimDiameter AddDimensionDiameter(Point3D ChordPoint, Point3D FarChordPoint, double distFromChord, string overrideText)
        {
            // The chord point and far chord point are passed into the center and extPt1 parameters
            // of CreateDiameterDimension.
            sdDimDiameter Dimension_ = this.CreateDiameterDimension(ChordPoint, FarChordPoint, distFromChord, overrideText);
            this.AddObject(Dimension_);
            // Arc points are recalculated with argument 1 once the dimension is in the drawing.
            Dimension_.RecalculateArcPoints(1);
            return Dimension_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimDiameter CreateDiameterDimension(Point3D center, Point3D extPt1, double textPos, string overrideText)
        {
            sdDimDiameter sdDimDiameter = new sdDimDiameter(this);
            this.AttachEntity(sdDimDiameter);
            sdDimDiameter.arrowBlocks[0].BlockName = this.CurrentDimStyle.Dimblk1Name;
            sdDimDiameter.arrowBlocks[1].BlockName = this.CurrentDimStyle.Dimblk2Name;
            if (overrideText != "")
            {
                sdDimDiameter.TextOverride = overrideText;
            }
            sdDimDiameter.SetDimStyle(this.ActiveDimStyle);
            sdDimDiameter.Text.document = this;
            // This diameter dimension is given DimType.Radial as its kind.
            sdDimDiameter.dimKind = DimType.Radial;
            sdDimDiameter.TextInsideAlign = true;
            sdDimDiameter.TextOutsideAlign = true;
            // The text position argument is stored as distFromChord rather than ChordDistance.
            sdDimDiameter.distFromChord = textPos;
            for (int i = 0; i < 4; i++)
            {
                sdDimDiameter.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
            }
            sdDimDiameter.VertexList[0] = center;
            sdDimDiameter.Radius = center.Distance(extPt1);
            sdDimDiameter.VertexList[1] = extPt1;
            this.SetViewAxes(sdDimDiameter, 0.0);
            // The same shift as in the radial case moves ocsPoints[3] onto the first point.
            Point3D vector = center - sdDimDiameter.ocsPoints[3];
            for (int i = 0; i < 4; i++)
            {
                sdDimDiameter.ocsPoints[i] += vector;
            }
            return sdDimDiameter;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdLeader AddLeader(Point3D[] extPt0)
        {
            sdLeader Leader_ = CreateLeader(extPt0);
            this.AddObject(Leader_);
            // Regeneration follows AddObject so the leader is built in the drawing.
            Leader_.RegenAll();
            return Leader_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdLeader AddLeader(Point3D extPt0, Point3D extPt1, Point3D extPt2)
        {
            // The three points are packed in order into an array and then follow the same path as
            // the array overload.
            Point3D[] vertexes = new Point3D[3];
            vertexes[0] = extPt0;
            vertexes[1] = extPt1;
            vertexes[2] = extPt2;
            sdLeader sdLeader = this.CreateLeader(vertexes);
            this.AddObject(sdLeader);
            sdLeader.RegenAll();
            return sdLeader;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated AddDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, sdMatrix mat, double angle, string overrideText)
        {
            // Both arrow arguments are ConstantDefaultDimArrow.
            sdDimRotated dimension_ = CreateDimensionRotated(extPt0, extPt1, textPos, mat, angle, overrideText, ConstantDefaultDimArrow, ConstantDefaultDimArrow);
            this.AddObject(dimension_);
            dimension_.RegenAll();
            return dimension_;
        }
      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated AddDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, sdMatrix mat, double angle)
        {
            sdDimRotated dimension_ = CreateDimensionRotated(extPt0, extPt1, textPos, mat, angle);
            this.AddObject(dimension_);
            dimension_.RegenAll();
            return dimension_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated AddDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, sdMatrix mat)
        {
            // A zero rotation angle is used when only a matrix is given.
            sdDimRotated dimension_ = CreateDimensionRotated(extPt0, extPt1, textPos, mat, 0.0);
            this.AddObject(dimension_);
            dimension_.RegenAll();
            return dimension_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated AddDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, double angle)
        {
            sdDimRotated dimension_ = CreateDimensionRotated(extPt0, extPt1, textPos, angle);
            this.AddObject(dimension_);
            dimension_.RegenAll();
            return dimension_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated AddDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, double angle, string overrideText)
        {
            sdDimRotated dimension_ = CreateDimensionRotated(extPt0, extPt1, textPos, angle, overrideText);
            this.AddObject(dimension_);
            dimension_.RegenAll();
            return dimension_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated AddDimensionRotated(Point3D extPt0, Point3D extPt1, Point3D textPos, double angle, string overrideText, Point3D[] triangle)
        {
            sdDimRotated dimension_ = CreateDimensionRotated(extPt0, extPt1, textPos, angle, overrideText,triangle);
            this.AddObject(dimension_);
            dimension_.RegenAll();
            return dimension_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimRotated AddDimensionAlign(Point3D extPt0, Point3D extPt1, Point3D textPos)
        {
            // Uses CreateDimensionAlign, but the result is still an sdDimRotated and goes through
            // the same add-then-regenerate steps.
            var dimension_ = CreateDimensionAlign(extPt0, extPt1, textPos);
            this.AddObject(dimension_);
            dimension_.RegenAll();
            return dimension_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimAngular AddDimensionAngular(Point3D pt0, Point3D pt1, Point3D pt2, Point3D txtPt)
        {
            sdDimAngular dimension_ = CreateDimensionAngular(pt0, pt1, pt2, txtPt);
            this.AddObject(dimension_);
            dimension_.RegenAll();
            return dimension_;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdDimRotated AddRotatedDimensionToObject(sdBase entity, Point3D point)
        {
            // The dimension is derived from the given entity and point by CreateDimensionOnCurve.
            sdDimRotated sdDimRotated = CreateDimensionOnCurve(entity, point);
            this.AddObject(sdDimRotated);
            sdDimRotated.RegenAll();
            return sdDimRotated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdDimRotated AddRotatedDimensionAtPoint(sdBase entity, Point3D point)
        {
            // Despite its name, this method builds the dimension with CreateCurveRadiusDimension
            // from the entity and point.
            sdDimRotated sdDimRotated = this.CreateCurveRadiusDimension(entity, point);
            this.AddObject(sdDimRotated);
            sdDimRotated.RegenAll();
            return sdDimRotated;
        }

    }
}
