/*
 * Writes a drawing area out as a DXF file and provides small helpers for label names and block
 * removal. ExportDrawing sets the version, adds hatch and child helper objects to the drawing for
 * the duration of the export, then writes everything through one DxfWriter: header, its own and
 * the area's tables, block definitions, entity bodies and the objects part. Handles come from the
 * writer's shared EntityIdCounter, passed by reference in a fixed order, so moving a numbering
 * call shifts every later handle. The table and block writers ask IsSupportedVersion whether to
 * emit handle and subclass groups.
 */
namespace DxfImport
{
    using norvoTia.Diagnostics;
    using norvoTia.DXF;
    using norvoTia.Main;
    using norvoTia.Objects;
    using norvoTia.View;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using DimensionLabels;
    using Export;

    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Writes one table holding six fixed records from string-table text: groups 1, 2, 3 and 90
        /// per record, then 280 and 281 (0x119). Records 1 and 2 share their group 3 text. Record 2
        /// alone gets a different 90 and 281 value. Record 3's group 90 uses the same string that
        /// the others only get in the extra 2004 group. The opening and closing groups reuse the
        /// string ids ExportDrawing writes around its other parts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteStyleTable(StreamWriter writer, DxfWriter dxf)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(13996));
            dxf.WriteStringValue(2, Resources.StringTable.GetString2(14136));
            // i only selects which fixed case runs; each pass writes one record, opened by the
            // same group 0 text.
            for (int i = 0; i < 6; i++)
            {
                dxf.WriteStringValue(0, Resources.StringTable.GetString2(14154));
                switch (i)
                {
                    case 0:
                        dxf.WriteStringValue(1, Resources.StringTable.GetString2(14168));
                        dxf.WriteStringValue(2, Resources.StringTable.GetString2(14210));
                        dxf.WriteStringValue(3, Resources.StringTable.GetString2(14264));
                        dxf.WriteStringValue(90, Resources.StringTable.GetString2(3172));
                        break;

                    case 1:
                        dxf.WriteStringValue(1, Resources.StringTable.GetString2(14302));
                        dxf.WriteStringValue(2, Resources.StringTable.GetString2(14322));
                        dxf.WriteStringValue(3, Resources.StringTable.GetString2(14362));
                        dxf.WriteStringValue(90, Resources.StringTable.GetString2(3172));
                        break;

                    case 2:
                        dxf.WriteStringValue(1, Resources.StringTable.GetString2(14372));
                        dxf.WriteStringValue(2, Resources.StringTable.GetString2(14386));
                        dxf.WriteStringValue(3, Resources.StringTable.GetString2(14362));
                        dxf.WriteStringValue(90, Resources.StringTable.GetString2(14420));
                        break;

                    case 3:
                        dxf.WriteStringValue(1, Resources.StringTable.GetString2(14430));
                        dxf.WriteStringValue(2, Resources.StringTable.GetString2(14466));
                        dxf.WriteStringValue(3, Resources.StringTable.GetString2(14264));
                        dxf.WriteStringValue(90, Resources.StringTable.GetString2(4816));
                        break;

                    case 4:
                        dxf.WriteStringValue(1, Resources.StringTable.GetString2(14520));
                        dxf.WriteStringValue(2, Resources.StringTable.GetString2(14554));
                        dxf.WriteStringValue(3, Resources.StringTable.GetString2(14264));
                        dxf.WriteStringValue(90, Resources.StringTable.GetString2(3172));
                        break;

                    case 5:
                        dxf.WriteStringValue(1, Resources.StringTable.GetString2(13980));
                        dxf.WriteStringValue(2, Resources.StringTable.GetString2(13092));
                        dxf.WriteStringValue(3, Resources.StringTable.GetString2(14264));
                        dxf.WriteStringValue(90, Resources.StringTable.GetString2(3172));
                        break;
                }
                // When DxfVersion is DxfVersion2004, a second group 90 follows the one
                // written in the switch.
                if (this.DxfVersion == DxfVersion2004)
                {
                    dxf.WriteStringValue(90, Resources.StringTable.GetString2(4816));
                }
                dxf.WriteStringValue(280, Resources.StringTable.GetString2(3172));
                // Group 281 differs only for record 2, string 4816 there and 3172 for the other
                // five.
                if (i == 2)
                {
                    dxf.WriteStringValue(0x119, Resources.StringTable.GetString2(4816));
                }
                else
                {
                    dxf.WriteStringValue(0x119, Resources.StringTable.GetString2(3172));
                }
            }
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(14120));
        }

        /// <summary>
        /// Writes area to fileName in the layout chosen by version. The area is kept in drawArea,
        /// so the helper methods below act on the area of the latest export. StreamWriter(fileName)
        /// replaces an existing file, and any failure is logged through BugLogger and rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportDrawing(string fileName, sdDrawArea area, DXFVersion version)
        {
            this.Resolution = 0x60;
            // Only ver2004 selects DxfVersion2004. Every other version, including ver2000, uses
            // DxfVersion2000. Later checks against DxfVersion decide which optional
            // groups get written.
            if (DXFVersion.ver2000 == version)
            {
                this.DxfVersion = DxfVersion2000;
            }
            else if (DXFVersion.ver2004 == version)
            {
                this.DxfVersion = DxfVersion2004;
            }
            else
            {
                this.DxfVersion = DxfVersion2000;
            }
            // Cleared before ApplyToAll and the helper loop, so the finally only removes helpers
            // recorded during this export.
            this.ExportHelperOwners.Clear();
            this.drawArea = area;
            this.drawArea.Blocks.ApplyToAll(this);
            // The count is read once, so only objects present before the loop are asked for a
            // hatch and children.
            int count = this.drawArea.Objects2.Count;
            for (int i = 0; i < count; i++)
            {
                // A non-null hatch is recorded with the area as owner, which makes the finally
                // remove it with DeleteObj; children are handled the same way.
                sdPolyhatch polyhatch = this.drawArea.Objects2[i].ReadHatch(this);
                if (polyhatch != null)
                {
                    this.ExportHelperOwners.Add(polyhatch, this.drawArea);
                    this.drawArea.AddObject(polyhatch);
                }
                List<sdBase> children = this.drawArea.Objects2[i].GetChildren();
                if (children != null)
                {
                    for (int j = 0; j < children.Count; j++)
                    {
                        this.ExportHelperOwners.Add(children[j], this.drawArea);
                        this.drawArea.AddObject(children[j]);
                    }
                }
            }
            // Helper objects have already been added to the drawing at this point. If anything
            // below throws, the catch logs the error and passes it on, and the removal loop in the
            // finally still takes the helpers out again.
            StreamWriter writer = new StreamWriter(fileName);
            try
            {
                // The writer is created with DxfVersion2000 in every case; a 2004 choice takes
                // effect through this.DxfVersion checks such as the one in WriteStyleTable.
                DxfWriter dxf = new DxfWriter(writer, DxfVersion2000);
                this.WriteHeader(writer, dxf);
                this.WriteStyleTable(writer, dxf);
                dxf.WriteStringValue(0, Resources.StringTable.GetString2(13996));
                dxf.WriteStringValue(2, Resources.StringTable.GetString2(14588));
                this.WriteViewportTable(dxf);
                area.LineTypes.ExportDxf(writer, dxf);
                area.Layers.ExportDxf(writer, dxf);
                area.TextStyles.WriteTableSection(writer, dxf);
                this.WriteUcsTable(dxf);
                this.WriteAppIdTable(dxf);
                this.WriteViewTable(dxf);
                area.DimStyles.WriteDxf(writer, dxf);
                // Labels are rebuilt on each export: cleared, refilled by CollectDimensions and
                // given text by AssignLabelText, before any label is numbered or written.
                area.LabelManager.Labels.Clear();
                area.LabelManager.CollectDimensions();
                area.LabelManager.AssignLabelText();
                // Viewports take their ids before WriteBlockRecordTable runs, so the counter is
                // already past them when the block records are written.
                List<sdViewport> viewports = area.GetAllViewports();
                for (int k = 0; k < viewports.Count; k++)
                {
                    viewports[k].AssignNextId(ref dxf.EntityIdCounter);
                }
                this.WriteBlockRecordTable(dxf, area);
                dxf.WriteStringValue(0, Resources.StringTable.GetString2(14120));
                dxf.WriteStringValue(0, Resources.StringTable.GetString2(13996));
                dxf.WriteStringValue(2, Resources.StringTable.GetString2(14604));
                // m = 0 uses its own name string; m = 1 keeps the base name unchanged; from m = 2
                // the base name gets m − 2 appended, so m = 2 gives suffix 0 and m = 3 suffix 1.
                for (int m = 0; m < viewports.Count; m++)
                {
                    string blockName = Resources.StringTable.GetString2(11090);
                    if (m == 0)
                    {
                        blockName = Resources.StringTable.GetString2(14620);
                    }
                    else if ((m > 1) && (m > 0))
                    {
                        blockName = blockName + (m - 2).ToString();
                    }
                    viewports[m].WriteBlockDefinition(this, dxf, blockName);
                }
                // Each numbering step continues the shared counter where the previous one stopped:
                // blocks, labels, mline styles, images, texture filters, top-level objects, then
                // every view's objects. All of it runs before ExportBlocks, so every id exists
                // before blocks and entities are written.
                this.drawArea.Blocks.NumberAll(ref dxf.EntityIdCounter);
                this.drawArea.LabelManager.NumberLabels(ref dxf.EntityIdCounter);
                this.drawArea.MlineStyles.AssignIds(ref dxf.EntityIdCounter);
                List<sdImage> images = new List<sdImage>();
                this.drawArea.CollectImages(images);
                for (int imageIndex = 0; imageIndex < images.Count; imageIndex++)
                {
                    images[imageIndex].AssignHandle(ref dxf.EntityIdCounter);
                }
                this.drawArea.TextureMng.SetFilterNo(ref dxf.EntityIdCounter);
                for (int objectIndex = 0; objectIndex < this.drawArea.Objects2.Count; objectIndex++)
                {
                    this.drawArea.Objects2[objectIndex].AssignId(ref dxf.EntityIdCounter);
                }
                // Objects of every view get ids, but only views[0] is written in the entity part
                // below.
                List<sdViewport> views = this.drawArea.GetViewList();
                for (int viewIndex = 0; viewIndex < views.Count; viewIndex++)
                {
                    for (int objectIndex = 0; objectIndex < views[viewIndex].Objects.Count; objectIndex++)
                    {
                        views[viewIndex].Objects[objectIndex].AssignId(ref dxf.EntityIdCounter);
                    }
                }
                this.drawArea.Blocks.ExportBlocks(writer, dxf, this);
                // Each label becomes its own block through WriteLabelBlock, written after the
                // drawing's blocks and before the closing group.
                for (int labelIndex = 0; labelIndex < this.drawArea.LabelManager.Labels.Count; labelIndex++)
                {
                    this.WriteLabelBlock(dxf, writer, this.drawArea.LabelManager.Labels[labelIndex]);
                }
                dxf.WriteStringValue(0, Resources.StringTable.GetString2(14120));
                // The whole entity part, opening and closing groups included, is left out when
                // there are no top-level objects, even if views[0] has objects.
                if (this.drawArea.Objects2.Count > 0)
                {
                    dxf.WriteStringValue(0, Resources.StringTable.GetString2(13996));
                    dxf.WriteStringValue(2, Resources.StringTable.GetString2(13874));
                    try
                    {
                        for (int objectIndex = 0; objectIndex < this.drawArea.Objects2.Count; objectIndex++)
                        {
                            // A failure in one object's WriteDxfBody is caught here, and the loop
                            // goes on with the next object.
                            try
                            {
                                this.drawArea.Objects2[objectIndex].WriteDxfBody(writer, dxf);
                            }
                            catch
                            {
                            }
                        }
                        // A failure while writing views[0] lands in the outer catch, which stops
                        // the rest of the view output; the closing group below is still written.
                        if (views.Count > 0)
                        {
                            views[0].WriteViewport(writer, dxf);
                            for (int objectIndex = 0; objectIndex < views[0].Objects.Count; objectIndex++)
                            {
                                views[0].Objects[objectIndex].WriteDxfBody(writer, dxf);
                            }
                        }
                    }
                    catch
                    {
                    }
                    dxf.WriteStringValue(0, Resources.StringTable.GetString2(14120));
                }
                // Gets the images collected earlier, whose entries already hold handles from
                // AssignHandle.
                this.WriteObjectsSection(writer, dxf, images);
                dxf.WriteStringValue(0, Resources.StringTable.GetString2(13912));
                writer.Close();
            }
            catch (System.Exception exception)
            {
                new BugLogger(exception);
                throw;
            }
            finally
            {
                writer.Close();
                // Removes every helper object recorded in ExportHelperOwners, so the drawing ends up as
                // it was before the export, also when the export failed. A value of sdDrawArea means
                // the key was added to the top-level object list. A value of sdBlock means the key
                // was added to that block's children.
                System.Collections.IDictionaryEnumerator enumerator = this.ExportHelperOwners.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Value is sdDrawArea)
                    {
                        this.drawArea.DeleteObj(enumerator.Key as sdBase);
                    }
                    else if (enumerator.Value is sdBlock)
                    {
                        (enumerator.Value as sdBlock).Children.Remove(enumerator.Key as sdBase);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the labels of drawArea, the area of the latest ExportDrawing, with case-sensitive
        /// string equality; an empty label list gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HasLabelNamed(string name)
        {
            for (int i = 0; i < this.drawArea.LabelManager.Labels.Count; i++)
            {
                if (this.drawArea.LabelManager.Labels[i].Label == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each label, removes from area the block named by its dimension's blockName. Unlike
        /// HasLabelNamed, this reads the labels of the area passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveReferencedBlocks(sdDrawArea area)
        {
            for (int i = 0; i < area.LabelManager.Labels.Count; i++)
            {
                this.RemoveBlockByName(area.LabelManager.Labels[i].Dimension.blockName, area);
            }
        }

        /// <summary>
        /// A null result from the Blocks indexer means no block by that name, and nothing is
        /// removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveBlockByName(string name, sdDrawArea area)
        {
            sdBlock block = area.Blocks[name];
            if (block != null)
            {
                area.Blocks.Remove(block);
            }
        }

        /// <summary>
        /// A name counts as reserved when area.StringItems holds it or a label carries it. The
        /// label check goes through HasLabelNamed, so it looks at drawArea, not at area.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsNameReserved(string name, sdDrawArea area)
        {
            if (area.StringItems.Contains(name) || this.HasLabelNamed(name))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes a fixed string line, then handle on the next line, and advances the caller's
        /// counter: handle 41 writes 41 and leaves 42.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteNextHandle(StreamWriter writer, ref int handle)
        {
            writer.WriteLine(Resources.StringTable.GetString2(0x2af4));
            writer.WriteLine(handle.ToString());
            handle++;
        }

        /// <summary>
        /// Wraps label.Dimension's DXF output in a block named by label.Label, with group 70 set to
        /// 1 and the base point at the origin. The start uses label.Number as its handle, so the
        /// label must be numbered first, as ExportDrawing does with NumberLabels. The end takes its
        /// id from NextEntityId instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteLabelBlock(DxfWriter dxf, StreamWriter writer, DimensionLabel label)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(13780));
            if (this.IsSupportedVersion())
            {
                dxf.WriteHandle(label.Number);
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                dxf.WriteIntValue(0x43, 1);
                dxf.WriteStringValue(8, Resources.StringTable.GetString2(3172));
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(14648));
            }
            dxf.WriteStringValue(2, label.Label);
            dxf.WriteIntValue(70, 1);
            dxf.WriteCoordinateTriple(10, 0.0, 0.0, 0.0);
            dxf.WriteStringValue(3, label.Label);
            dxf.WriteStringValue(1, "");
            label.Dimension.ExportDxf(writer, dxf);
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(12678));
            if (this.IsSupportedVersion())
            {
                dxf.NextEntityId();
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                dxf.WriteIntValue(0x43, 1);
                dxf.WriteStringValue(8, Resources.StringTable.GetString2(3172));
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(14680));
            }
        }

        /// <summary>
        /// Writes a block with no content under name. The start uses handle and the end handle + 1,
        /// so the caller must reserve two ids: handle 20 gives start 20 and end 21. Group 0x46 is
        /// 70, set to 0 here and to 1 in WriteLabelBlock.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteEmptyBlock(DxfWriter dxf, string name, int handle)
        {
            this.WriteBlockStart(dxf, handle);
            dxf.WriteStringValue(2, name);
            dxf.WriteIntValue(0x46, 0);
            dxf.WriteCoordinateTriple(10, 0.0, 0.0, 0.0);
            dxf.WriteStringValue(3, name);
            dxf.WriteStringValue(1, "");
            this.WriteBlockEnd(dxf, handle + 1);
        }

        /// <summary>
        /// Subclass and owner groups are emitted only while IsSupportedVersion holds.
        /// Otherwise just the entity name is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteBlockStart(DxfWriter dxf, int handle)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(13780));
            if (this.IsSupportedVersion())
            {
                dxf.WriteIntegerCode(5, handle);
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                dxf.WriteIntValue(0x43, 1);
                dxf.WriteStringValue(8, Resources.StringTable.GetString2(3172));
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(14648));
            }
        }

        /// <summary>
        /// Mirrors WriteBlockStart with the end entity string and the other subclass string. The
        /// handle goes out as group 5 only in the supported case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteBlockEnd(DxfWriter dxf, int handle)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(12678));
            if (this.IsSupportedVersion())
            {
                dxf.WriteIntegerCode(5, handle);
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                dxf.WriteIntValue(0x43, 1);
                dxf.WriteStringValue(8, Resources.StringTable.GetString2(3172));
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(14680));
            }
        }

        /// <summary>
        /// Writes a table with count 1 and one record. The table's id is drawn from NextEntityId
        /// regardless of IsSupportedVersion. The record's id and subclass groups depend on it, and
        /// the record's name and flag 0 follow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteViewTable(DxfWriter dxf)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10342));
            dxf.WriteStringValue(2, Resources.StringTable.GetString2(14708));
            dxf.NextEntityId();
            dxf.WriteStringValue(100, Resources.StringTable.GetString2(10380));
            dxf.WriteIntValue(70, 1);
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(14708));
            if (this.IsSupportedVersion())
            {
                dxf.NextEntityId();
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(10530));
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(14722));
            }
            dxf.WriteStringValue(2, Resources.StringTable.GetString2(14768));
            dxf.WriteIntValue(70, 0);
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10422));
        }

        /// <summary>
        /// Writes only a table header with count 0 and its closing group; no records follow. Both
        /// IsSupportedVersion checks must hold for the id and the subclass group to appear.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteUcsTable(DxfWriter dxf)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10342));
            dxf.WriteStringValue(2, Resources.StringTable.GetString2(14780));
            if (this.IsSupportedVersion())
            {
                dxf.NextEntityId();
            }
            if (this.IsSupportedVersion())
            {
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(10380));
            }
            dxf.WriteIntValue(70, 0);
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10422));
        }

        /// <summary>
        /// Writes a table of count 1 with one record built from drawArea.ActiveView, so drawArea
        /// must already be set, as ExportDrawing does before calling it. Paired coordinates put y
        /// at the x code plus 10: view center 12 and 22 (0x16), snap base 13 and 23 (0x17). The
        /// direction uses 16, 26 (0x1a) and 36 (0x24).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteViewportTable(DxfWriter dxf)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10342));
            dxf.WriteStringValue(2, Resources.StringTable.GetString2(13766));
            if (this.IsSupportedVersion())
            {
                dxf.NextEntityId();
            }
            if (this.IsSupportedVersion())
            {
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(10380));
            }
            dxf.WriteIntValue(70, 1);
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(13766));
            if (this.IsSupportedVersion())
            {
                dxf.NextEntityId();
            }
            if (this.IsSupportedVersion())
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
            dxf.WriteDoubleValue(12, this.drawArea.ActiveView.ViewCenter.x);
            dxf.WriteDoubleValue(0x16, this.drawArea.ActiveView.ViewCenter.y);
            dxf.WriteDoubleValue(13, this.drawArea.ActiveView.SnapBaseX);
            dxf.WriteDoubleValue(0x17, this.drawArea.ActiveView.SnapBaseY);
            dxf.WriteDoubleValue(14, this.drawArea.ActiveView.SnapXSpace);
            dxf.WriteDoubleValue(0x18, this.drawArea.ActiveView.SnapYSpace);
            dxf.WriteDoubleValue(15, this.drawArea.ActiveView.GridXSpace);
            dxf.WriteDoubleValue(0x19, this.drawArea.ActiveView.GridYSpace);
            norvoTia.sdGeometry.Point3D axisZ = this.drawArea.ActiveView.AxisZ;
            dxf.WriteDoubleValue(0x10, axisZ.x);
            dxf.WriteDoubleValue(0x1a, axisZ.Y);
            dxf.WriteDoubleValue(0x24, axisZ.Z);
            // The second triple, 17, 27 and 37, is always zero, and the fixed values after
            // ViewHeight do not depend on the view.
            dxf.WriteDoubleValue(0x11, 0.0);
            dxf.WriteDoubleValue(0x1b, 0.0);
            dxf.WriteDoubleValue(0x25, 0.0);
            dxf.WriteDoubleValue(40, this.drawArea.ActiveView.ViewHeight);
            dxf.WriteDoubleValue(0x29, 1.0);
            dxf.WriteDoubleValue(0x2a, 50.0);
            dxf.WriteDoubleValue(0x2b, 0.0);
            dxf.WriteDoubleValue(0x2c, 0.0);
            dxf.WriteDoubleValue(50, 0.0);
            dxf.WriteDoubleValue(0x33, 0.0);
            dxf.WriteIntValue(0x47, 0);
            dxf.WriteIntValue(0x48, 100);
            dxf.WriteIntValue(0x49, 1);
            dxf.WriteIntValue(0x4a, 3);
            // Group 75 (0x4b) carries drawArea.ObjectSnap and group 76 (0x4c) carries
            // ActiveView.SnapGrid, each as 1 or 0.
            if (this.drawArea.ObjectSnap)
            {
                dxf.WriteIntValue(0x4b, 1);
            }
            else
            {
                dxf.WriteIntValue(0x4b, 0);
            }
            if (this.drawArea.ActiveView.SnapGrid)
            {
                dxf.WriteIntValue(0x4c, 1);
            }
            else
            {
                dxf.WriteIntValue(0x4c, 0);
            }
            dxf.WriteIntValue(0x4d, 0);
            dxf.WriteIntValue(0x4e, 0);
            // The extra groups written here (281, 65, the origin and the X/Y axes) are emitted
            // only while IsSupportedVersion holds.
            if (this.IsSupportedVersion())
            {
                dxf.WriteIntValue(0x119, 0);
                dxf.WriteIntValue(0x41, 1);
                dxf.WriteDoubleValue(110, 0.0);
                dxf.WriteDoubleValue(120, 0.0);
                dxf.WriteDoubleValue(130, 0.0);
                dxf.WriteDoubleValue(0x6f, this.drawArea.ActiveView.AxisX.x);
                dxf.WriteDoubleValue(0x79, this.drawArea.ActiveView.AxisX.y);
                dxf.WriteDoubleValue(0x83, this.drawArea.ActiveView.AxisX.z);
                dxf.WriteDoubleValue(0x70, this.drawArea.ActiveView.AxisY.x);
                dxf.WriteDoubleValue(0x7a, this.drawArea.ActiveView.AxisY.y);
                dxf.WriteDoubleValue(0x84, this.drawArea.ActiveView.AxisY.z);
                dxf.WriteIntValue(0x4f, 0);
                dxf.WriteDoubleValue(0x92, 0.0);
            }
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10422));
        }

        /// <summary>
        /// Same shape as WriteUcsTable: an empty table with count 0, differing only in its name
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteAppIdTable(DxfWriter dxf)
        {
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10342));
            dxf.WriteStringValue(2, Resources.StringTable.GetString2(14860));
            if (this.IsSupportedVersion())
            {
                dxf.NextEntityId();
            }
            if (this.IsSupportedVersion())
            {
                dxf.WriteStringValue(100, Resources.StringTable.GetString2(10380));
            }
            dxf.WriteIntValue(70, 0);
            dxf.WriteStringValue(0, Resources.StringTable.GetString2(10422));
        }
    }
}
