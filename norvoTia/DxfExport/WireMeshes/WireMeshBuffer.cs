/*
 * Builds flat float arrays of wire segments from a list of drawing entities or hold objects, so a
 * renderer can draw them in one call. Each of the three build methods follows the same steps. It
 * filters the input into the scratch list SelectedObjects and sums the vertex count each item
 * reports. It grows the start and end point arrays when that sum exceeds WireCapacity, then has
 * every selected item write its segments into the arrays through a shared offset. A build only
 * runs while IsDirty is true and clears it afterwards, so a caller must set IsDirty again to force
 * a rebuild. The draw methods then pass the arrays and WireCount to the renderer.
 */
namespace DxfExport.WireMeshes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using LicenseKeyProvider = Licensing3.LicenseKeyProvider;
    using sdBase = norvoTia.Objects.sdBase;
    using sdHoldObj = norvoTia.Objects.sdHoldObj;
    using sdInsert = norvoTia.Objects.sdInsert;
    using sd3DFace = norvoTia.Objects.sd3DFace;
    using sdLine = norvoTia.Objects.sdLine;
    using sdPolyline = norvoTia.Objects.sdPolyline;

    /// <summary>
    /// The LicenseProvider attribute names the provider that LicenseManager.Validate consults in
    /// the static constructor.
    /// </summary>
    [Serializable]
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(LicenseKeyProvider))]
    internal class WireMeshBuffer
    {
        /// <summary>
        /// Scratch list that a build fills during filtering and empties before it returns; it holds
        /// sdHoldObj items in BuildWireFromHoldObjects and sdBase items in the other two builds.
        /// </summary>
        internal ArrayList SelectedObjects;
        /// <summary>
        /// Sized at WireCapacity * 3 * 2 floats, the same as WireEndPoints; for example a capacity
        /// of 100 gives 600 floats, and BuildWireLines fills both arrays from index 0 through a
        /// shared offset.
        /// </summary>
        internal float[] WireStartPoints;
        internal float[] WireEndPoints;
        internal int[] WireIndices;
        /// <summary>
        /// Starts at 0, so the first build with a nonzero count allocates; it only ever grows, so
        /// the arrays are reused whenever a later count fits.
        /// </summary>
        internal int WireCapacity;
        /// <summary>
        /// Holds the counted total during filtering, then is reset to 0 and advanced by
        /// BuildWireLines; it is 0 after a build that found nothing.
        /// </summary>
        internal int WireCount;
        /// <summary>
        /// Starts true so that the first build call does its work; after that, builds return at
        /// once until IsDirty is set true again.
        /// </summary>
        internal bool IsDirty = true;
        internal bool IsVisible = true;
        internal bool IsPickable = true;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ClearSelection()
        {
            // Throws once ReleaseAll has set SelectedObjects to null.
            SelectedObjects.Clear();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ReleaseAll()
        {
            // The null check lets ReleaseAll run a second time without throwing.
            if (this.SelectedObjects != null)
            {
                this.SelectedObjects.Clear();
            }
            this.SelectedObjects = null;
            this.WireStartPoints = null;
            this.WireEndPoints = null;
            this.WireIndices = null;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WireMeshBuffer()
        {
            // Only the list is created here; the point arrays stay null until a build finds a
            // nonzero vertex count.
            SelectedObjects = new System.Collections.ArrayList();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static WireMeshBuffer()
        {
            // Validate throws a LicenseException when no license is granted; a throw in a static
            // constructor surfaces as a TypeInitializationException on every later use of the
            // type.
            global::System.ComponentModel.LicenseManager.Validate(typeof(WireMeshBuffer));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ValidateStartPoints()
        {
            _ = WireStartPoints;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildWireFromHoldObjects(ArrayList holdObjects, bool skipHidden)
        {
            if (IsDirty)
            {
                int index;
                int vertexTotal = 0;
                // Clears leftovers so the count and the fill pass see only this call's selection.
                SelectedObjects.Clear();
                // With skipHidden, an item must be neither hidden nor frozen; without it, only
                // frozen items are left out.
                if (skipHidden)
                {
                    for (index = 0; index < holdObjects.Count; index++)
                    {
                        // An element that is not an sdHoldObj becomes null through the as cast,
                        // and the pObj read on the next line then throws a NullReferenceException.
                        sdHoldObj holdObj = holdObjects[index] as sdHoldObj;
                        sdBase entity = holdObj.pObj;
                        if (!entity.IsHidden && !entity.Frozen)
                        {
                            this.SelectedObjects.Add(holdObj);
                            // The count is passed by ref, so each selected item adds its share to
                            // the running total.
                            holdObj.CountPatternVertices(ref vertexTotal);
                        }
                    }
                }
                else
                {
                    for (index = 0; index < holdObjects.Count; index++)
                    {
                        sdHoldObj holdItem = holdObjects[index] as sdHoldObj;
                        sdBase itemEntity = holdItem.pObj;
                        if (!itemEntity.Frozen)
                        {
                            this.SelectedObjects.Add(holdItem);
                            holdItem.CountPatternVertices(ref vertexTotal);
                        }
                    }
                }
                this.WireCount = vertexTotal;
                // With nothing to draw, the method returns without touching the arrays; IsDirty is
                // false and WireCount is 0, so the renderers are given a count of zero.
                if (vertexTotal == 0)
                {
                    this.IsDirty = false;
                    SelectedObjects.Clear();
                    return;
                }
                // Grows to the exact count, with no headroom, unlike BuildLineWires.
                if (vertexTotal > this.WireCapacity)
                {
                    this.WireCapacity = vertexTotal;
                    this.WireEndPoints = null;
                    this.WireIndices = null;
                    this.WireStartPoints = null;
                    // Example: a count of 40 against a capacity of 25 sets the capacity to 40 and
                    // makes two new arrays of 240 floats each. Old contents are not copied,
                    // because every selected item rewrites the arrays from offset 0.
                    this.WireEndPoints = new float[this.WireCapacity * 3 * 2];
                    this.WireStartPoints = new float[this.WireCapacity * 3 * 2];
                }
                // offset is the float index where the next item starts writing; BuildWireLines
                // advances both offset and WireCount through their ref parameters.
                int offset = 0;
                this.WireCount = 0;
                for (index = 0; index < this.SelectedObjects.Count; index++)
                {
                    sdHoldObj selected = this.SelectedObjects[index] as sdHoldObj;
                    sdBase selectedEntity = selected.pObj;
                    if (!selectedEntity.Frozen)
                    {
                        // Each hold object passes its own transform, so the wires come out already
                        // placed.
                        selected.BuildWireLines(this.WireEndPoints, this.WireStartPoints, ref offset, ref this.WireCount, selected.transform);
                    }
                }
                // Marks the buffer clean and drops the scratch references, while the arrays keep
                // the new wires for the draw methods.
                this.IsDirty = false;
                SelectedObjects.Clear();
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildLineWires(global::System.Collections.Generic.List<sdBase> entities, bool skipHidden)
        {
            if (IsDirty)
            {
                int index;
                int vertexTotal = 0;
                SelectedObjects.Clear();
                // Filter chain, in order: not hidden, not frozen unless it is an sdInsert, not an
                // sd3DFace, PenWidth not above 1, no line pattern, and finally an sdLine or
                // sdPolyline.
                if (skipHidden)
                {
                    for (index = 0; index < entities.Count; index++)
                    {
                        sdBase entity = entities[index];
                        if (!entity.IsHidden && (!entity.Frozen || entity is sdInsert))
                        {
                            if (!(entity is sd3DFace) && !(entity.PenWidth > 1))
                            {
                                // A null LineTypePtr counts as having no pattern, and the
                                // short-circuit || keeps linePattern from being read on a null
                                // pointer.
                                if (((entity.LineTypePtr == null) || (entity.LineTypePtr.linePattern == null)))
                                {
                                    if (entity is sdLine || entity is sdPolyline)
                                    {
                                        this.SelectedObjects.Add(entity);
                                        entity.CountPatternVertices(ref vertexTotal);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The same chain as the skipHidden branch, without the hidden test.
                    for (index = 0; index < entities.Count; index++)
                    {
                        sdBase item = entities[index];
                        if (!item.Frozen || item is sdInsert)
                        {
                            if (!(item is sd3DFace) && !(item.PenWidth > 1))
                            {
                                if (((item.LineTypePtr == null) || (item.LineTypePtr.linePattern == null)))
                                {
                                    if (item is sdLine || item is sdPolyline)
                                    {
                                        this.SelectedObjects.Add(item);
                                        item.CountPatternVertices(ref vertexTotal);
                                    }
                                }
                            }
                        }
                    }
                }
                this.WireCount = vertexTotal;
                if (vertexTotal == 0)
                {
                    // RebuildDisplay runs on every sdInsert on both exits, even when no wire was
                    // built.
                    for (index = 0; index < entities.Count; index++)
                    {
                        if (entities[index] is sdInsert)
                        {
                            (entities[index] as sdInsert).RebuildDisplay();
                        }
                    }
                    this.IsDirty = false;
                    SelectedObjects.Clear();
                    return;
                }
                if (vertexTotal > this.WireCapacity)
                {
                    // Adds 10000 wires of headroom so small growth does not reallocate. Example:
                    // 50 wires give 10050 and arrays of 60300 floats.
                    this.WireCapacity = vertexTotal + 10000;
                    this.WireEndPoints = null;
                    this.WireIndices = null;
                    this.WireStartPoints = null;
                    this.WireEndPoints = new float[this.WireCapacity * 3 * 2];
                    this.WireStartPoints = new float[this.WireCapacity * 3 * 2];
                }
                int offset = 0;
                this.WireCount = 0;
                // Unlike the other two builds, no transform matrix is passed to BuildWireLines
                // here.
                for (index = 0; index < this.SelectedObjects.Count; index++)
                {
                    sdBase selected = this.SelectedObjects[index] as sdBase;
                    if (!selected.Frozen)
                    {
                        selected.BuildWireLines(this.WireEndPoints, this.WireStartPoints, ref offset, ref this.WireCount);
                    }
                }
                this.IsDirty = false;
                SelectedObjects.Clear();
                // On this path the inserts are refreshed only after the arrays have been filled
                // and IsDirty cleared.
                for (index = 0; index < entities.Count; index++)
                {
                    if (entities[index] is sdInsert)
                    {
                        (entities[index] as sdInsert).RebuildDisplay();
                    }
                }
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildWireFromBases(global::System.Collections.Generic.List<sdBase> entities, bool skipHidden)
        {
            // Same steps as BuildWireFromHoldObjects, but over plain entities, and each one gets
            // an identity matrix instead of its own transform.
            if (IsDirty)
            {
                int index;
                int vertexTotal = 0;
                SelectedObjects.Clear();
                if (skipHidden)
                {
                    for (index = 0; index < entities.Count; index++)
                    {
                        sdBase entity = entities[index];
                        if (!entity.IsHidden && !entity.Frozen)
                        {
                            this.SelectedObjects.Add(entity);
                            entity.CountPatternVertices(ref vertexTotal);
                        }
                    }
                }
                else
                {
                    for (index = 0; index < entities.Count; index++)
                    {
                        sdBase item = entities[index];
                        if (!item.Frozen)
                        {
                            this.SelectedObjects.Add(item);
                            item.CountPatternVertices(ref vertexTotal);
                        }
                    }
                }
                this.WireCount = vertexTotal;
                if (vertexTotal == 0)
                {
                    this.IsDirty = false;
                    SelectedObjects.Clear();
                    return;
                }
                // Grows to the exact count, with no headroom, as in BuildWireFromHoldObjects.
                if (vertexTotal > this.WireCapacity)
                {
                    this.WireCapacity = vertexTotal;
                    this.WireEndPoints = null;
                    this.WireIndices = null;
                    this.WireStartPoints = null;
                    this.WireEndPoints = new float[this.WireCapacity * 3 * 2];
                    this.WireStartPoints = new float[this.WireCapacity * 3 * 2];
                }
                int offset = 0;
                this.WireCount = 0;
                // A fresh identity matrix is made for each rebuild and shared by all entities.
                norvoTia.sdGeometry.sdMatrix identity = new norvoTia.sdGeometry.sdMatrix();
                identity.SetIdentity();
                for (index = 0; index < this.SelectedObjects.Count; index++)
                {
                    sdBase selected = this.SelectedObjects[index] as sdBase;
                    if (!selected.Frozen)
                    {
                        selected.BuildWireLines(this.WireEndPoints, this.WireStartPoints, ref offset, ref this.WireCount, identity);
                    }
                }
                this.IsDirty = false;
                SelectedObjects.Clear();
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RenderWire(norvoTia.External.Rendering.IRenderer renderer)
        {
            // Delegates to DrawExtensionWire, so both entry points draw from the start and end
            // arrays together.
            DrawExtensionWire(renderer);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawSelectionWire(norvoTia.External.Rendering.IRenderer renderer)
        {
            // Passes only the end point array, with WireCount.
            renderer.DrawSelectExtensionWire(this.WireEndPoints, this.WireCount);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawExtensionWire(norvoTia.External.Rendering.IRenderer renderer)
        {
            // Draws WireCount wires from the arrays as the last build left them; a rebuild changes
            // what is drawn only after IsDirty has been set again.
            renderer.DrawExtensionWire(this.WireStartPoints, this.WireEndPoints, this.WireCount);
        }
    }
}
