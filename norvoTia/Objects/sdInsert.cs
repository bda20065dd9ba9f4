/*
 * Places a block definition in a drawing as one entity. It holds an insertion point, an OCS frame
 * of four points whose first three are axis end points measured from the fourth, a ±1 sign per
 * scale axis, and a list of attribute entities. ComputeTransform and UpdateTransformFromBlock turn
 * that frame into a block-to-drawing matrix. Drawing, bounds, triangle and wire export either push
 * that matrix on the renderer or combine it with a parent matrix, then hand the work to the owning
 * block. BuildSubEntities flattens block and attributes into an object group kept in block space,
 * and Regen/RegenAll push the transform through it, refresh the cached wire and recompute bounds,
 * which are copied back onto the block. DXF export, binary serialization, explode and clone all
 * read this same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using SceneObjects;
using OffsetTools;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.External.Rendering;
using norvoTia.Diagnostics;
using norvoTia.Utility;
using norvoTia.Frustum;
using norvoTia.sdGeometry;

namespace norvoTia.Objects
{
    /// <summary>
    /// Insert entity that draws an sdBlock through its own transform; many rendering, bounds and
    /// export calls here delegate to ownerBlock after applying that transform, so the block must be
    /// attached before they run.
    /// </summary>
    [Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class sdInsert : sdBase, norvoTia.Interface.IShadingstatus, norvoTia.Interface.ILit
    , Drawing2.GouraudObject, Normals.IShadedMesh, IRegenAll, IExplodeBlock
    {
        internal sdInsert parentInsert;
        /// <summary>
        /// Handle for the record that closes the attribute list in DXF output; AssignId sets it
        /// after all attribute ids, so it is the last id given to this insert.
        /// </summary>
        internal int SerialId;
        /// <summary>
        /// Backing value for GouraudOn, whose setter changes it only while ownerBlock is set.
        /// </summary>
        internal bool GouraudFlag;
        /// <summary>
        /// Backing value for WireFrameOn; the constructor turns it on, and the draw passes choose
        /// wire polygons over lit polygons while it is true.
        /// </summary>
        internal bool WireFrameFlag;
        /// <summary>
        /// Backing value for ShadedOn, changed by its setter only while ownerBlock is set.
        /// </summary>
        internal bool ShadedFlag;
        /// <summary>
        /// Counts instances made by the constructor, including the ones Clone makes; nothing in
        /// this class lowers it.
        /// </summary>
        public static int Counter;
        /// <summary>
        /// Cached wire buffer for the flattened block; BuildSubEntities creates it, layer, scale
        /// and placement changes mark it dirty, RebuildDisplay refills it and Dispose releases it.
        /// </summary>
        internal DxfExport.WireMeshes.WireMeshBuffer display;
        /// <summary>
        /// Flattened hold objects of the block and attributes, built under an identity matrix so
        /// they stay in block space; the polygon and wire parts are drawn after the insert
        /// transform is pushed on the renderer.
        /// </summary>
        private SceneObjects.ObjectGroups objectGroups;

        /// <summary>
        /// Sign of each scale axis, ±1 after the Scale setters and ApplyBlockMatrix; the magnitude
        /// lives in the OCS axis lengths, and ScaleX/Y/Z and the transform builders multiply the
        /// two back together. Example: an X axis of length 2 with ScaleFactors.x = -1 gives ScaleX
        /// = -2.
        /// </summary>
        internal norvoTia.sdGeometry.Point3D ScaleFactors;

        /// <summary>
        /// True once BuildSubEntities has filled objectGroups; CollectEntities,
        /// CountPatternVertices and BuildWireLines then treat the insert as one unit instead of
        /// walking the block. ResetSubEntities clears it.
        /// </summary>
        private bool subEntitiesBuilt = false;

        /// <summary>
        /// Attributes owned by this insert; draw, export and serialize code casts entries to
        /// sdAttribute, and the explicit casts in Serialize and WriteDxfBody throw
        /// InvalidCastException for any other type.
        /// </summary>
        internal List<sdBase> attributeList;

        /// <summary>
        /// Block drawn by this insert; SetBlock and the name lookup in ReadInsertData both set it
        /// and register the insert in the block's InsertRefs.
        /// </summary>
        internal sdBlock ownerBlock;

        /// <summary>
        /// Written and read as one double in the binary format, between the scale signs and the
        /// attribute count.
        /// </summary>
        internal double reservedValue;

        /// <summary>
        /// Block-to-drawing matrix built by ComputeTransform or UpdateTransformFromBlock and read
        /// by the draw, bounds and export paths.
        /// </summary>
        private norvoTia.sdGeometry.sdMatrix transform = new norvoTia.sdGeometry.sdMatrix();

        /// <summary>
        /// Id list passed to DrawShadows when this insert casts shadows.
        /// </summary>
        private List<int> attributeIds = new List<int>();

        /// <summary>
        /// Gate for DrawReflection; off by default.
        /// </summary>
        private bool reflectionOn = false;

        /// <summary>
        /// Gate for DrawShadow; off by default.
        /// </summary>
        private bool shadowOn = false;

        /// <summary>
        /// LicenseManager.Validate throws a LicenseException when the provider grants no valid
        /// license; thrown from a static constructor it surfaces as a TypeInitializationException
        /// on first use of the type, so no insert can be created without a license.
        /// </summary>
        static sdInsert()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(sdInsert));
        }

        /// <summary>
        /// Returns the live matrix, not a copy; Move and ComputeTransform change it in place, and
        /// code that combines it with another matrix clones its array first, as AddToHold does.
        /// </summary>
        internal norvoTia.sdGeometry.sdMatrix GetTransform()
        {
            return transform;
        }

        /// <summary>
        /// Stores the reference it is given, so later in-place edits act on the caller's matrix
        /// too.
        /// </summary>
        internal void AssignTransform(norvoTia.sdGeometry.sdMatrix value)
        {
            transform = value;
        }

        public override string LayerName
        {
            get
            {
                return base.LayerName;
            }
            set
            {
                // After the base class stores the layer, the cached wire is marked for rebuild
                // when it exists; nothing is redrawn here.
                base.LayerName = value;
                if (this.display != null)
                {
                    display.IsDirty = true;
                }
            }
        }

        public List<sdBase> Attributes
        {
            get
            {
                // Returns a shallow copy: adding to or removing from the result leaves the
                // insert's list alone, but the attribute objects are shared.
                List<sdBase> l = new List<sdBase>(this.attributeList);
                return l;
            }
        }

        public sdBlock Block
        {
            get
            {
                return ownerBlock;
            }
        }

        /// <summary>
        /// Angle of the OCS X axis within the plane normal to the extrusion: the extrusion (Z end
        /// minus origin) builds an OCS matrix, its inverse maps the X end and the origin into that
        /// plane, and FindAngle measures their difference. The setter keeps current axis lengths
        /// and signs, rebuilds the frame at the new angle, and then Regen refreshes geometry and
        /// bounds.
        /// </summary>
        public Double Rotation
        {
            get
            {
                norvoTia.sdGeometry.Point3D vec = this.ocsPoints[2] - this.ocsPoints[3];
                vec.Normalize();
                norvoTia.sdGeometry.sdMatrix rotMatrix = new norvoTia.sdGeometry.sdMatrix();
                norvoTia.sdGeometry.sdMath.GetOcsMatrix(vec, rotMatrix);
                norvoTia.sdGeometry.sdMatrix invertedMat = rotMatrix.Inverse();
                norvoTia.sdGeometry.Point3D[] pPs = new norvoTia.sdGeometry.Point3D[2];
                pPs[0] = this.ocsPoints[0];
                pPs[1] = this.ocsPoints[3];
                invertedMat.TransFormPts(pPs);
                norvoTia.sdGeometry.Point3D vec1 = pPs[0] - pPs[1];
                double tReturn = norvoTia.sdGeometry.sdMath.FindAngle(vec1);
                return tReturn;
            }
            set
            {
                // Axis lengths are measured from the origin point ocsPoints[3]; ApplyScaleRotation
                // uses their absolute values, so the signs in ScaleFactors are left as they are.
                norvoTia.sdGeometry.Point3D tScale = new norvoTia.sdGeometry.Point3D(1, 1, 1);
                tScale.X = ocsPoints[0].Distance(ocsPoints[3]) / 1;
                tScale.Y = ocsPoints[1].Distance(ocsPoints[3]) / 1;
                tScale.Z = ocsPoints[2].Distance(ocsPoints[3]) / 1;

                ApplyScaleRotation(tScale, value);

                Regen();
            }
        }

        /// <summary>
        /// The setter does nothing when no block is attached; otherwise the value goes to both the
        /// insert and its block.
        /// </summary>
        public override bool VertexOn
        {
            get
            {
                return this.vertexVisible;
            }
            set
            {
                if (ownerBlock == null)
                {
                    return;
                }
                this.vertexVisible = value;
                this.ownerBlock.VertexOn = value;
            }
        }

        /// <summary>
        /// Like ShadedOn and GouraudOn, a set with no block attached is dropped entirely, local
        /// flag included; otherwise the block is updated before the flag.
        /// </summary>
        public bool WireFrameOn
        {
            get
            {
                return WireFrameFlag;
            }
            set
            {
                if (this.ownerBlock == null)
                {
                    return;
                }
                this.ownerBlock.WireFrameOn = value;
                WireFrameFlag = value;
            }
        }

        public bool ShadedOn
        {
            get
            {
                return ShadedFlag;
            }
            set
            {
                if (this.ownerBlock == null)
                {
                    return;
                }
                this.ownerBlock.ShadedOn = value;
                ShadedFlag = value;
            }
        }

        public bool GouraudOn
        {
            get
            {
                return GouraudFlag;
            }
            set
            {
                if (this.ownerBlock == null)
                {
                    return;
                }
                this.ownerBlock.GouraudOn = value;
                GouraudFlag = value;
            }
        }

        /// <summary>
        /// Getter multiplies the X axis length by the stored sign. Setter keeps Y and Z lengths and
        /// the current angle and rebuilds the frame with the new X size.
        /// </summary>
        public double ScaleX
        {
            get
            {
                double t1 = ocsPoints[0].Distance(ocsPoints[3]) / 1;
                return t1 * ScaleFactors.x;
            }
            set
            {
                // Zero is ignored, leaving scale unchanged.
                if (value == 0)
                {
                    return;
                }
                // The sign goes into ScaleFactors and the magnitude into the axis length: setting
                // -3 stores x = -1, ApplyScaleRotation makes the X axis length |-3| = 3, and the
                // getter then returns 3 × -1 = -3.
                if (value < 0)
                {
                    ScaleFactors.x = -1;
                }
                else
                {
                    ScaleFactors.x = 1;
                }
                norvoTia.sdGeometry.Point3D tScale = new norvoTia.sdGeometry.Point3D(1, 1, 1);
                tScale.X = ocsPoints[0].Distance(ocsPoints[3]) / 1;
                tScale.Y = ocsPoints[1].Distance(ocsPoints[3]) / 1;
                tScale.Z = ocsPoints[2].Distance(ocsPoints[3]) / 1;
                tScale.x = value;
                // Rotation is evaluated from the current frame before ApplyScaleRotation changes
                // it, so the existing angle is kept.
                this.ApplyScaleRotation(tScale, this.Rotation);

                Regen();
            }
        }
        /// <summary>
        /// Same scheme as ScaleX, applied to the Y axis and ScaleFactors.y.
        /// </summary>
        public double ScaleY
        {
            get
            {
                double t1 = ocsPoints[1].Distance(ocsPoints[3]) / 1;
                return t1 * ScaleFactors.y;
            }
            set
            {
                if (value == 0)
                {
                    return;
                }
                if (value < 0)
                {
                    ScaleFactors.y = -1;
                }
                else
                {
                    ScaleFactors.y = 1;
                }
                norvoTia.sdGeometry.Point3D tScale = new norvoTia.sdGeometry.Point3D(1, 1, 1);
                tScale.X = ocsPoints[0].Distance(ocsPoints[3]) / 1;
                tScale.Y = ocsPoints[1].Distance(ocsPoints[3]) / 1;
                tScale.Z = ocsPoints[2].Distance(ocsPoints[3]) / 1;
                tScale.y = value;

                this.ApplyScaleRotation(tScale, this.Rotation);

                Regen();
            }
        }

        /// <summary>
        /// Same scheme as ScaleX, applied to the Z axis and ScaleFactors.z.
        /// </summary>
        public double ScaleZ
        {
            get
            {
                double t1 = ocsPoints[2].Distance(ocsPoints[3]) / 1;
                return t1 * ScaleFactors.z;
            }
            set
            {
                if (value == 0)
                {
                    return;
                }
                if (value < 0)
                {
                    ScaleFactors.z = -1;
                }
                else
                {
                    ScaleFactors.z = 1;
                }
                norvoTia.sdGeometry.Point3D tScale = new norvoTia.sdGeometry.Point3D(1, 1, 1);
                tScale.X = ocsPoints[0].Distance(ocsPoints[3]) / 1;
                tScale.Y = ocsPoints[1].Distance(ocsPoints[3]) / 1;
                tScale.Z = ocsPoints[2].Distance(ocsPoints[3]) / 1;
                tScale.z = value;

                this.ApplyScaleRotation(tScale, this.Rotation);

                Regen();
            }
        }

        /// <summary>
        /// Vertex 0 is the insertion point. The setters write it in place without marking anything
        /// dirty, so the transform and bounds follow only after a later RegenAll or
        /// UpdateTransform.
        /// </summary>
        public double PositionX
        {
            get
            {
                return this.VertexList[0].X;
            }
            set
            {
                VertexList._array[0].X = value;
            }
        }
        public double PositionY
        {
            get
            {
                return VertexList[0].Y;
            }
            set
            {
                VertexList._array[0].Y = value;
            }
        }
        public double PositionZ
        {
            get
            {
                return VertexList[0].Z;
            }
            set
            {
                VertexList._array[0].Z = value;
            }
        }

        /// <summary>
        /// Comes from the block's description, so a block must be attached.
        /// </summary>
        public string Name
        {
            get
            {
                return this.ownerBlock.GetDescription();
            }
        }

        internal override bool GetPurged()
        {
            return base.GetPurged();
        }

        /// <summary>
        /// Purging the insert also purges its block through Block, which needs ownerBlock set.
        /// </summary>
        internal override void SetPurged(bool value)
        {
            base.SetPurged(value);
            Block.SetPurged(value);
        }

        internal override bool GetHidden()
        {
            return isHiddenFlag;
        }

        /// <summary>
        /// The block follows the hidden state when present, but the insert's own flag is set either
        /// way.
        /// </summary>
        internal override void SetHidden(bool value)
        {
            if (ownerBlock != null)
            {
                this.ownerBlock.SetHidden(value);
            }
            this.isHiddenFlag = value;
        }

        /// <summary>
        /// Creates an insert with no block: wireframe on, unit scale signs, a one-entry vertex list
        /// for the insertion point, and axis end points along world X, Y and Z, then seeds the
        /// transform from that frame. ScaleFactors is first made as zeros and then set to 1 on each
        /// axis.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters", MessageId = "info", Justification = "Nothing to do with default constructor")]
        public sdInsert()
        {
            WireFrameFlag = true;
            objectGroups = new SceneObjects.ObjectGroups();

            ScaleFactors = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            attributeList = new List<sdBase>();

            transform = new norvoTia.sdGeometry.sdMatrix();
            attributeIds = new List<int>();

            this.VertexList = new norvoTia.sdGeometry.Point3DList(1);

            this.ScaleFactors.X = 1;
            this.ScaleFactors.Y = 1;
            this.ScaleFactors.Z = 1;

            ocsPoints[0].X = 1; ocsPoints[0].Y = 0; ocsPoints[0].Z = 0;
            ocsPoints[1].X = 0; ocsPoints[1].Y = 1; ocsPoints[1].Z = 0;
            ocsPoints[2].X = 0; ocsPoints[2].Y = 0; ocsPoints[2].Z = 1;

            // ComputeTransform returns early while ownerBlock is null, so this seeded matrix is
            // the one in use until a block is attached and the transform recomputed.
            this.AssignTransform(this.GetOCSMatrix());
            sdInsert.Counter += 1;
        }

        internal List<int> GetAttributeIds()
        {
            return attributeIds;
        }

        /// <summary>
        /// Stores the list reference, not a copy.
        /// </summary>
        internal void SetAttributeIds(List<int> value)
        {
            attributeIds = value;
        }

        internal bool GetReflectionOn()
        {
            return reflectionOn;
        }

        internal void SetReflectionOn(bool value)
        {
            reflectionOn = value;
        }

        internal bool GetShadowOn()
        {
            return shadowOn;
        }

        internal void SetShadowOn(bool value)
        {
            shadowOn = value;
        }

        internal void AddAttribute(sdAttribute a)
        {
            attributeList.Add(a);
        }

        /// <summary>
        /// List.Remove matches by Equals and removes only the first match.
        /// </summary>
        internal void RemoveAttribute(sdAttribute a)
        {
            attributeList.Remove(a);
        }

        void Drawing2.GouraudObject.DrawWireEx(norvoTia.External.Rendering.IRenderer render)
        {

        }

        internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
        }

        /// <summary>
        /// Walks the block's children depth-first, descends into nested inserts and appends
        /// dimensions in child order; other entity types are skipped. The block and every nested
        /// block must be attached.
        /// </summary>
        internal void CollectDimensions(List<sdDimBase> a)
        {
            for (int i = 0; i < ownerBlock.Children.Count; i++)
            {
                if (ownerBlock.Children[i] is sdInsert)
                {
                    (ownerBlock.Children[i] as sdInsert).CollectDimensions(a);
                }
                else if (ownerBlock.Children[i] is sdDimBase)
                {
                    a.Add(ownerBlock.Children[i] as sdDimBase);
                }
            }
        }

        /// <summary>
        /// Attributes are attached before the base call, so they already have the document when the
        /// insert itself is attached.
        /// </summary>
        internal override void AttachToDocument(norvoTia.Main.sdDrawArea d)
        {
            foreach (sdAttribute a in attributeList)
            {
                a.AttachToDocument(d);
            }
            base.AttachToDocument(d);
        }

        /// <summary>
        /// Geometry is finished on the block definition, not on the insert.
        /// </summary>
        internal override void FinishGeometry()
        {
            Block.FinishGeometry();
        }

        /// <summary>
        /// Public entry to ApplyScaleRotation; signs of sx, sy and sz are dropped there, and no
        /// regen follows.
        /// </summary>
        public void SetTransform(double sx, double sy, double sz, double angle)
        {
            ApplyScaleRotation(new norvoTia.sdGeometry.Point3D(sx, sy, sz), angle);
        }

        /// <summary>
        /// Rebuilds the OCS frame. The first three points are treated as axis vectors: scaled by
        /// the absolute scale values, rotated by -angle about the axis from the origin to the Z
        /// end, then mapped with the matrix GetMatrixDxf builds from the old extrusion. They are
        /// then offset by ocsPoints[3] to become end points again. Only the wire is marked dirty;
        /// the transform itself is not recomputed here.
        /// </summary>
        internal void ApplyScaleRotation(norvoTia.sdGeometry.Point3D scale, double angle)
        {

            // The extrusion is read before SetOcsOrigin runs, so the rebuilt frame keeps the old Z
            // direction.
            norvoTia.sdGeometry.Point3D temp1 = ocsPoints[2] - ocsPoints[3];
            temp1.Normalize();
            this.SetOcsOrigin(VertexList[0]);
            norvoTia.sdGeometry.Point3D tPoint = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            norvoTia.sdGeometry.sdMatrix ret = new norvoTia.sdGeometry.sdMatrix();
            ret.SetIdentity();
            ret.Scale(System.Math.Abs(scale.X), System.Math.Abs(scale.Y), System.Math.Abs(scale.Z));
            // A count of 3 leaves ocsPoints[3] out of the scale and the rotation.
            norvoTia.sdGeometry.sdMatrix.TransFormPts(ocsPoints, ret.mat, 3);

            ret.SetIdentity();
            ret.Rotate(tPoint, ocsPoints[2], -angle);
            norvoTia.sdGeometry.sdMatrix.TransFormPts(ocsPoints, ret.mat, 3);

            ret.SetIdentity();
            norvoTia.sdGeometry.sdMath.GetMatrixDxf(temp1, ret);
            // All four points, origin included, go through the extrusion matrix.
            ret.TransFormPts(this.ocsPoints, 4);

            // The offset turns axis vectors back into end points measured from ocsPoints[3], which
            // the Scale and Rotation getters rely on.
            for (int i = 0; i < 3; i++)
            {
                ocsPoints[i].X = ocsPoints[i].X + ocsPoints[3].X;
                ocsPoints[i].Y = ocsPoints[i].Y + ocsPoints[3].Y;
                ocsPoints[i].Z = ocsPoints[i].Z + ocsPoints[3].Z;
            }
            if (this.display != null)
            {
                this.display.IsDirty = true;
            }
        }

        /// <summary>
        /// Places the insert at position. The axes are reset, scaled by scale passed without Abs,
        /// mapped by matrix, and then all four points, origin included, are shifted by position.
        /// The transform is not recomputed here.
        /// </summary>
        internal void SetFromMatrix(sdGeometry.Point3D position, sdGeometry.Point3D scale, sdGeometry.sdMatrix matrix)
        {
            VertexList[0] = position;
            this.ResetOcsAxes();
            norvoTia.sdGeometry.sdMatrix ret = new norvoTia.sdGeometry.sdMatrix();
            ret.ScaleDirect(scale.X, scale.Y, scale.Z);
            ret.TransFormPts(ocsPoints, 4);
            matrix.TransFormPts(ocsPoints);

            for (int i = 0; i < 4; i++)
            {
                ocsPoints[i].X = ocsPoints[i].X + position.X;
                ocsPoints[i].Y = ocsPoints[i].Y + position.Y;
                ocsPoints[i].Z = ocsPoints[i].Z + position.Z;
            }
            if (this.display != null)
            {
                this.display.IsDirty = true;
            }
        }

        /// <summary>
        /// Like SetFromMatrix without the matrix step; only the scale magnitudes are used, so sign
        /// lives in ScaleFactors alone.
        /// </summary>
        internal void SetFromScale(norvoTia.sdGeometry.Point3D position, norvoTia.sdGeometry.Point3D scale)
        {
            VertexList[0] = position;
            this.ResetOcsAxes();
            norvoTia.sdGeometry.sdMatrix ret = new norvoTia.sdGeometry.sdMatrix();

            ret.SetIdentity();
            ret.Scale(System.Math.Abs(scale.X), System.Math.Abs(scale.Y), System.Math.Abs(scale.Z));
            ret.TransFormPts(ocsPoints, 4);

            for (int i = 0; i < 4; i++)
            {
                ocsPoints[i].X = ocsPoints[i].X + position.X;
                ocsPoints[i].Y = ocsPoints[i].Y + position.Y;
                ocsPoints[i].Z = ocsPoints[i].Z + position.Z;
            }

            if (this.display != null)
            {
                this.display.IsDirty = true;
            }
        }

        /// <summary>
        /// Copies the matrix array element by element, so ExplodeBlock can map other entities with
        /// it without touching this insert's transform.
        /// </summary>
        private norvoTia.sdGeometry.sdMatrix CopyTransform()
        {
            norvoTia.sdGeometry.sdMatrix ret = new norvoTia.sdGeometry.sdMatrix();
            ret.mat = (double[,])GetTransform().mat.Clone();

            return ret;
        }

        #region threading
        /// <summary>
        /// Empties the flattened objects and clears the flag, so CollectEntities and the wire
        /// builders walk the block again until BuildSubEntities runs.
        /// </summary>
        internal void ResetSubEntities()
        {
            subEntitiesBuilt = false;
            this.objectGroups.ClearObjects();
        }

        /// <summary>
        /// Flattens the block and attributes into objectGroups under an identity matrix, so the
        /// hold objects stay in block space and the insert transform is applied at draw time. It
        /// does nothing without a block. Any exception goes to BugLogger and is not rethrown.
        /// </summary>
        internal void BuildSubEntities(norvoTia.Main.sdDrawArea a)
        {
            try
            {
                if (ownerBlock == null)
                {
                    return;
                }
                this.ownerBlock.RemoveOrphanInserts();

                subEntitiesBuilt = true;

                norvoTia.sdGeometry.sdMatrix ret = new norvoTia.sdGeometry.sdMatrix();
                ret.SetIdentity();

                objectGroups.ClearObjects();
                ownerBlock.AddToHold(objectGroups, ret, this, this);

                foreach (sdAttribute sdA in attributeList)
                {
                    sdA.AddToHold(objectGroups, ret, this, this);
                }

                objectGroups.CategorizeObjects();

                // Each build replaces the wire buffer with a new one; RebuildDisplay fills it
                // later when it is dirty.
                this.display = new DxfExport.WireMeshes.WireMeshBuffer();
            }
            catch (Exception r)
            {
                Diagnostics.BugLogger bug = new Diagnostics.BugLogger(r);
            }
        }

        internal override void ApplyTextStyle(norvoTia.SymbolTable.sdTextStyle ft)
        {
            this.Block.ApplyTextStyle(ft);
        }

        #endregion

        /// <summary>
        /// Rebuilds only the flattened objects; the transform and bounds are not recomputed.
        /// </summary>
        public void Update()
        {
            BuildSubEntities(Document);
        }

        /// <summary>
        /// Does nothing unless the buffer exists and is dirty. Block colors are applied first, then
        /// the wire is built from the objects CollectHiddenObjects puts in the list.
        /// </summary>
        internal void RebuildDisplay()
        {
            if (this.display != null && this.display.IsDirty)
            {
                ApplyBlockColor();
                System.Collections.ArrayList lData = new System.Collections.ArrayList();
                this.objectGroups.CollectHiddenObjects(lData);
                display.BuildWireFromHoldObjects(lData, false);
            }
        }

        /// <summary>
        /// Used when this insert is nested in another block: the parent matrix is combined with a
        /// copy of this transform, leaving the stored one untouched, and the block and attributes
        /// add their objects under the combined matrix. Without a block nothing is added.
        /// </summary>
        internal override void AddToHold(SceneObjects.ObjectGroups list, norvoTia.sdGeometry.sdMatrix mat, sdBase p, sdBase topPa)
        {
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();
            mat.matrix4x4PreMultiply(mat.mat, newMat.mat);

            if (ownerBlock != null)
            {
                this.ownerBlock.AddToHold(list, newMat, p, topPa);

                foreach (sdAttribute sdA in attributeList)
                {
                    sdA.AddToHold(list, newMat, p, topPa);
                }
            }
        }

        /// <summary>
        /// Once flattened, the insert is collected as one entity; otherwise the block's entities
        /// are collected directly, which needs ownerBlock.
        /// </summary>
        internal override void CollectEntities(List<sdBase> col)
        {
            if (subEntitiesBuilt)
            {
                col.Add(this);
                return;
            }
            ownerBlock.CollectEntities(col);
        }

        /// <summary>
        /// Flattened inserts add nothing to the count; otherwise the block counts its own pattern
        /// vertices.
        /// </summary>
        internal override void CountPatternVertices(ref int vertNum)
        {
            if (subEntitiesBuilt) return;
            ownerBlock.CountPatternVertices(ref vertNum);
        }

        /// <summary>
        /// Flattened inserts write no wire lines here; otherwise the block writes its lines into
        /// the shared arrays.
        /// </summary>
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
            if (subEntitiesBuilt)
            {
                return;
            }

            ownerBlock.BuildWireLines(wireLine, colorLine, ref count, ref NumVert);
        }

        /// <summary>
        /// The insert's own color is set first, then the block's when one is attached.
        /// </summary>
        internal override void SetColorFromBlock(System.Drawing.Color c)
        {
            LineColor.RGBColor = c;
            if (ownerBlock != null)
            {
                this.ownerBlock.SetColorFromBlock(c);
            }
        }

        internal override void OnSelected()
        {
            ownerBlock.OnSelected();
        }
        
        /// <summary>
        /// A hidden insert still passes when a sphere of the renderer's TooSmallLimit around the
        /// insertion point is in the frustum; otherwise the bounding sphere around middlePoint
        /// decides, so bounds must be current.
        /// </summary>
        internal override bool IsSphereInFrustum(Frustum.sdFrustumClass frus)
        {
            if (IsHidden)
            {
                if (frus.SphereInFrustum(VertexList[0].x, VertexList[0].Y, VertexList[0].Z, document.Renderer.TooSmallLimit))
                {
                    return true;
                }
            }
            if (!frus.SphereInFrustum(middlePoint.X, middlePoint.Y, middlePoint.Z, this.BoundingSphereRadius))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Color picking: the three selection id bytes become floats in 0..1, so (12, 0, 255) gives
        /// about (0.047, 0, 1.0). The body is drawn in that color and the insert is appended to
        /// ColorSelectionList in drawing order.
        /// </summary>
        internal override void DrawForSelectionIfVisible(norvoTia.External.Rendering.IRenderer rend, System.Collections.Generic.List<sdSelectBase> ColorSelectionList)
        {
            AssignSelectionColor();

            rend.Set2DColor(new float[] { this.selectionColorId[0] / 255.0f, this.selectionColorId[1] / 255.0f, this.selectionColorId[2] / 255.0f });
            this.DrawBody(rend);
            ColorSelectionList.Add(this);
        }

        /// <summary>
        /// Forces a rebuild even when the buffer was clean; RebuildDisplay does nothing when
        /// display is null.
        /// </summary>
        internal override void ApplyBackgroundColor()
        {
            if (display != null)
            {
                this.display.IsDirty = true;
            }
            RebuildDisplay();
        }

        /// <summary>
        /// The XOR color is set even for a frozen insert; only the drawing is skipped. The block
        /// and attributes are drawn inside the pushed transform.
        /// </summary>
        internal override void RenderOverlay(norvoTia.External.Rendering.IRenderer render)
        {
            render.SetXorColor(this.LineColor._colorOgl);

            if (Frozen)
            {
                return;
            }
            render.PushMatrix();
            render.MultMatrix44(this.GetTransform().mat);
            this.ownerBlock.RenderOverlay(render);
            foreach (sdAttribute sdA in attributeList)
            {
                sdA.RenderOverlay(render);
            }
            render.PopMatrix();
        }

        /// <summary>
        /// Frozen inserts draw nothing in this pass.
        /// </summary>
        internal override void RenderGeometry(norvoTia.External.Rendering.IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            DrawShadedPass(render);
        }

        /// <summary>
        /// The wire and polygon part is drawn only when not frozen. Text, hatches, dimensions,
        /// polyfaces and attribute previews draw even when frozen. display must exist once
        /// PolygonData.VertexBuffer is null.
        /// </summary>
        internal override void DrawBody(norvoTia.External.Rendering.IRenderer render)
        {
            if (!Frozen)
            {
                // The grip is drawn before the transform is pushed, so it uses drawing
                // coordinates.
                DrawGrip(render, this.document.GripSize);

                if (objectGroups.PolygonData.VertexBuffer != null || display.WireEndPoints != null)
                {
                    render.PushMatrix();
                    render.MultMatrix44(GetTransform().mat);

                    if (display.WireEndPoints != null)
                    {
                        display.DrawSelectionWire(document.Renderer);
                    }


                    objectGroups.RenderPolygonWire(render, false);
                    render.PopMatrix();
                }
            }

            // Lighting is switched off for the flat objects that follow, which are drawn after the
            // transform has been popped.
            render.DisableLight();
            this.objectGroups.DrawTextObjects(render, false);
            this.objectGroups.DrawPolyhatches(render, false);
            this.objectGroups.DrawDimensions(render, false);
            this.objectGroups.DrawPolyfaces(render, false);
            this.objectGroups.DrawUnlitObjects(this.document.Renderer, false);

            // DrawPreview pushes its own transform for the attributes and the block preview.
            DrawPreview(render);
        }

        /// <summary>
        /// Draws only the block, under the transform, and only when visible in this renderer;
        /// attributes are not drawn here.
        /// </summary>
        internal override void Draw(IRenderer render)
        {
            if (IsVisibleIn(render))
            {
                render.PushMatrix();
                render.MultMatrix44(this.GetTransform().mat);
                this.ownerBlock.Draw(render);
                render.PopMatrix();
            }
        }

        internal override void DrawWireframe()
        {
            norvoTia.External.Rendering.IRenderer render = document.Renderer;
            if (!IsVisibleIn(render))
            {
                return;
            }

            // When the bounding radius is below the renderer's TooSmallLimit, one point at
            // middlePoint stands in for the whole insert.
            if (this.BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
                return;
            }

            if (objectGroups.PolygonData.VertexBuffer != null || display.WireEndPoints != null)
            {
                render.PushMatrix();
                render.MultMatrix44(GetTransform().mat);
                DrawWireBuffer(render);
                objectGroups.RenderPolygonWire(render, true);
                render.PopMatrix();
            }

            // Attributes and block then draw in the current renderer color (OwnColor false),
            // followed by the flat objects with lighting off.
            DrawWithOwnColor(render, false);
            render.DisableLight();
            this.objectGroups.DrawTextObjects(render, true);
            this.objectGroups.DrawPolyhatches(render, true);
            this.objectGroups.DrawDimensions(document.Renderer, true);
            this.objectGroups.DrawPolyfaces(document.Renderer, true);
        }

        /// <summary>
        /// Attribute bodies are drawn before the block preview, all inside the insert transform.
        /// </summary>
        internal override void DrawPreview(norvoTia.External.Rendering.IRenderer render)
        {
            render.PushMatrix();
            render.MultMatrix44(this.GetTransform().mat);

            foreach (sdAttribute sdA in this.attributeList)
            {
                sdA.DrawBody(render);
            }
            ownerBlock.DrawPreview(render);

            render.PopMatrix();
        }

        /// <summary>
        /// With OwnColor, each attribute's line color is set before it is drawn; otherwise
        /// attributes use whatever color is current. The flag is passed on to the block.
        /// </summary>
        internal override void DrawWithOwnColor(norvoTia.External.Rendering.IRenderer render, bool OwnColor)
        {
            render.PushMatrix();
            render.MultMatrix44(this.GetTransform().mat);

            if (OwnColor)
            {
                foreach (sdAttribute sdA in this.attributeList)
                {
                    render.Set2DColor(sdA.LineColor._colorOgl);
                    sdA.RenderShaded(render);
                }
            }
            else
            {
                foreach (sdAttribute sdA in this.attributeList)
                {
                    sdA.RenderShaded(render);
                }
            }
            ownerBlock.DrawWithOwnColor(render, OwnColor);

            render.PopMatrix();
        }

        #region drawShadow
        /// <summary>
        /// Both shaded-object interfaces forward to the same block method.
        /// </summary>
        void Drawing2.GouraudObject.DrawShadedObj(norvoTia.External.Rendering.IRenderer render)
        {
            ownerBlock.DrawShadedObj(render);
        }

        void Normals.IShadedMesh.DrawShadedObj(norvoTia.External.Rendering.IRenderer render)
        {
            ownerBlock.DrawShadedObj(render);
        }

        void Drawing2.GouraudObject.DrawGouroundObj(norvoTia.External.Rendering.IRenderer render)
        {
            ownerBlock.DrawGouroundObj(render);
        }

        internal override void DrawHighlight(norvoTia.External.Rendering.IRenderer render)
        {
            ownerBlock.DrawHighlight(render);
        }
        #endregion

        /// <summary>
        /// Draws the cached wire only when it has end points; any exception is dropped so the
        /// calling pass can carry on.
        /// </summary>
        private void DrawWireBuffer(norvoTia.External.Rendering.IRenderer a)
        {
            try
            {
                if (display.WireEndPoints != null)
                {
                    display.RenderWire(document.Renderer);
                }
            }
            catch { }
        }
        /// <summary>
        /// A null block is ignored and the current one kept; otherwise the insert adds itself to
        /// the block's InsertRefs.
        /// </summary>
        internal void SetBlock(sdBlock a)
        {
            if (a != null)
            {
                ownerBlock = a;
                this.ownerBlock.InsertRefs.Add(this);
            }
        }
        /// <summary>
        /// Full pass: polygons and wire inside the transform, wire polygons when WireFrameOn and
        /// lit polygons otherwise, then the flat objects with lighting off. Unlike DrawShadedPass
        /// it has no Frozen, visibility or size check. Errors go to BugLogger.
        /// </summary>
        internal void DrawFull(norvoTia.External.Rendering.IRenderer a)
        {
            try
            {
                if (objectGroups.PolygonData.VertexBuffer != null || display.WireEndPoints != null)
                {
                    a.PushMatrix();
                    a.MultMatrix44(GetTransform().mat);
                    DrawWireBuffer(a);
                    if (this.WireFrameOn)
                    {
                        objectGroups.RenderPolygonWire(a, true);
                    }
                    else
                    {
                        objectGroups.RenderLitPolygon(a, true);
                    }

                    a.PopMatrix();
                }

                a.DisableLight();
                this.objectGroups.DrawTextObjects(document.Renderer, true);
                this.objectGroups.DrawPolyhatches(document.Renderer, true);
                this.objectGroups.DrawDimensions(document.Renderer, true);
                this.objectGroups.DrawUnlitObjects(document.Renderer, true);
                this.objectGroups.DrawPolyfaces(document.Renderer, true);
            }
            catch (Exception r)
            {
                Diagnostics.BugLogger bug = new Diagnostics.BugLogger(r);
            }
        }

        /// <summary>
        /// Tests the flattened objects rather than the insert's bounding sphere, so it depends on
        /// BuildSubEntities having filled objectGroups.
        /// </summary>
        internal override bool CullFrustum(norvoTia.Frustum.sdFrustumClass frus)
        {
            return objectGroups.IntersectsFrustum(frus);
        }

        /// <summary>
        /// Attributes are drawn from objectGroups before the transform is pushed; SetMaterialColor
        /// runs only when color is requested, and the block then draws under the transform.
        /// </summary>
        internal override void DrawColored(bool color)
        {
            if (Frozen)
            {
                return;
            }
            norvoTia.External.Rendering.IRenderer render = document.Renderer;

            objectGroups.DrawAttributes(document.Renderer, true);
            render.PushMatrix();
            render.MultMatrix44(GetTransform().mat);

            if (color)
            {
                SetMaterialColor(render);
            }

            ownerBlock.DrawColored(color);
            render.PopMatrix();
        }

        /// <summary>
        /// Draws only the block under the transform, with no attributes and no Frozen or visibility
        /// check.
        /// </summary>
        internal void DrawBlockPass(norvoTia.External.Rendering.IRenderer a, bool b)
        {
            a.PushMatrix();
            a.MultMatrix44(GetTransform().mat);
            ownerBlock.DrawColored(b);
            a.PopMatrix();
        }

        /// <summary>
        /// Differs from DrawShadedPass in switching lighting off first, drawing polyfaces, and
        /// having no Frozen check; both draw the flat objects before the transformed polygons.
        /// </summary>
        internal override void RenderShaded(norvoTia.External.Rendering.IRenderer render)
        {
            if (!IsVisibleIn(render))
            {
                return;
            }

            if (this.BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
                return;
            }

            try
            {
                render.DisableLight();
                SetMaterialColor(render);

                this.objectGroups.DrawAttributes(document.Renderer, true);
                this.objectGroups.DrawTextObjects(document.Renderer, true);
                this.objectGroups.DrawPolyhatches(document.Renderer, true);
                this.objectGroups.DrawDimensions(document.Renderer, true);
                this.objectGroups.DrawUnlitObjects(document.Renderer, true);
                this.objectGroups.DrawPolyfaces(document.Renderer, true);

                if (objectGroups.PolygonData.VertexBuffer != null || display.WireEndPoints != null)
                {
                    render.PushMatrix();
                    render.MultMatrix44(GetTransform().mat);
                    DrawWireBuffer(render);

                    if (this.WireFrameOn)
                    {
                        objectGroups.RenderPolygonWire(render, true);
                    }
                    else
                    {
                        objectGroups.RenderLitPolygon(render, true);
                    }
                    render.PopMatrix();
                }

            }
            catch (Exception r)
            {
                Diagnostics.BugLogger bug = new Diagnostics.BugLogger(r);
            }
        }

        /// <summary>
        /// Checks run in order: frozen, visibility, then size. Flat objects draw before the
        /// transformed polygons. Errors go to BugLogger and the pass ends without rethrowing.
        /// </summary>
        internal void DrawShadedPass(norvoTia.External.Rendering.IRenderer a)
        {
            if (Frozen)
            {
                return;
            }
            if (!IsVisibleIn(a))
            {
                return;
            }

            if (this.BoundingSphereRadius < a.TooSmallLimit)
            {
                a.DrawSinglePoint(middlePoint);
                return;
            }

            try
            {
                SetMaterialColor(a);

                this.objectGroups.DrawAttributes(document.Renderer, true);
                this.objectGroups.DrawTextObjects(document.Renderer, true);
                this.objectGroups.DrawPolyhatches(document.Renderer, true);
                this.objectGroups.DrawDimensions(document.Renderer, true);
                this.objectGroups.DrawUnlitObjects(document.Renderer, true);

                if (objectGroups.PolygonData.VertexBuffer != null || display.WireEndPoints != null)
                {
                    a.PushMatrix();
                    a.MultMatrix44(GetTransform().mat);
                    DrawWireBuffer(a);
                    if (this.WireFrameOn)
                    {
                        objectGroups.RenderPolygonWire(a, true);
                    }
                    else
                    {
                        objectGroups.RenderLitPolygon(a, true);
                    }
                    a.PopMatrix();
                }

            }
            catch (Exception r)
            {
                Diagnostics.BugLogger bug = new Diagnostics.BugLogger(r);
            }
        }

        /// <summary>
        /// Draws the flattened polyfaces and reports false to the caller.
        /// </summary>
        bool Drawing2.GouraudObject.DrawPolyfaceFast(IRenderer render)
        {
            objectGroups.DrawPolyfaces(document.Renderer, true);
            return false;
        }




        /// <summary>
        /// Triangle export for nested use: the parent matrix is combined with a copy of the
        /// transform, and the block writes its triangles under the combined matrix.
        /// </summary>
        internal override void GetTriangles(float[] vert, float[] color, float[] nor, ref int count, ref int NumVert, norvoTia.sdGeometry.sdMatrix mat)
        {
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();
            mat.matrix4x4PreMultiply(mat.mat, newMat.mat);
            this.ownerBlock.GetTriangles(vert, color, nor, ref count, ref NumVert, newMat);
        }

        #region Trans

        /// <summary>
        /// Order matters: the transform is recomputed first because ScaleAndTranslate reads it, and
        /// bounds come last because they are measured through the block.
        /// </summary>
        internal void UpdateBlockTransform()
        {
            UpdateTransform();
            ownerBlock.ScaleAndTranslate(this.ScaleFactors, VertexList[0], GetTransform());
            UpdateBounds();
        }
        /// <summary>
        /// Listed with the wire objects of the draw lists.
        /// </summary>
        internal override void ExportTo(DrawState.DrawLists p)
        {
            p.WireObjects.Add(this);
        }

        internal override bool IsSelfClosed()
        {
            return true;
        }

        /// <summary>
        /// Asks the block for its first point through a copy of the transform; without a block the
        /// origin is returned.
        /// </summary>
        public override Point3D GetFirstPoint()
        {
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();

            if (ownerBlock == null)
            {
                return new norvoTia.sdGeometry.Point3D(0, 0, 0);
            }
            norvoTia.sdGeometry.Point3D ret = ownerBlock.GetFirstPoint(newMat);
            return ret;
        }

        /// <summary>
        /// Same as ComputeTransform; other code here calls it by this name.
        /// </summary>
        internal void UpdateTransform()
        {
            this.ComputeTransform();
        }

        /// <summary>
        /// Builds the transform from a work matrix holding a translation from the block base point
        /// to the insertion point, a scale about the insertion point, and a rotation about the
        /// extrusion through it. For an exact +Z extrusion that result replaces the transform;
        /// otherwise it is combined with the frame matrix GetMatrixDxf builds from the extrusion.
        /// Unlike ComputeTransform, scale goes into the work matrix rather than the frame matrix.
        /// </summary>
        internal void UpdateTransformFromBlock()
        {
            if (ownerBlock == null)
            {
                return;
            }

            if (VertexList.Count == 0)
            {
                return;
            }

            norvoTia.sdGeometry.Point3D[] pPs = new norvoTia.sdGeometry.Point3D[2];
            pPs[0] = this.ocsPoints[0];
            pPs[1] = this.ocsPoints[3];
            bool ret = false;
            bool retB = false;
            norvoTia.sdGeometry.sdMatrix temp = new norvoTia.sdGeometry.sdMatrix();
            Point3D temp3 = ownerBlock.VertexList[0];
            norvoTia.sdGeometry.Point3D temp1 = this.ocsPoints[2] - this.ocsPoints[3];
            temp1.Normalize();
            // Exact comparison: only a normalized extrusion that is exactly (0,0,1) skips the
            // frame matrix.
            if (temp1.x == 0 && temp1.y == 0 && temp1.z == 1)
            {
                this.GetTransform().SetIdentity();
                retB = true;
            }
            else
            {
                norvoTia.sdGeometry.sdMath.GetMatrixDxf(temp1, temp);
                GetTransform().mat = (double[,])temp.mat.Clone();

                // The inverse frame maps the X axis points and the block base point into the
                // extrusion plane, so the angle and offset below are measured in that plane.
                norvoTia.sdGeometry.sdMatrix temp2 = temp.Inverse();
                temp2.TransFormPts(pPs);
                temp2.TransFormPts(ref temp3);
                retB = false;
            }
            norvoTia.sdGeometry.Point3D temp4 = pPs[0] - pPs[1];
            double retD = norvoTia.sdGeometry.sdMath.FindAngle(temp4);
            norvoTia.sdGeometry.Point3D scale = new norvoTia.sdGeometry.Point3D(1, 1, 1);
            scale.x = ocsPoints[0].Distance(ocsPoints[3]);
            scale.y = ocsPoints[1].Distance(ocsPoints[3]);
            scale.z = ocsPoints[2].Distance(ocsPoints[3]);

            temp.SetIdentity();
            norvoTia.sdGeometry.Point3D temp5 = VertexList[0] - temp3;
            if (temp5.x != 0 || temp5.y != 0 || temp5.z != 0)
            {
                temp.TranslateDirect(temp5.x, temp5.y, temp5.z);
                ret = true;
            }

            double tempA1 = scale.x * ScaleFactors.x;
            double tempA2 = scale.y * ScaleFactors.y;
            double tempA3 = scale.z * ScaleFactors.z;
            // Scale is used when a translation is already in temp, and ScaleDirect while temp is
            // still the identity, both about the insertion point. Example: X axis length 2 with
            // sign -1 gives tempA1 = -2, a mirrored X at double size.
            if (tempA1 != 1 || tempA2 != 1 || tempA3 != 1)
            {
                if (ret)
                {
                    temp.Scale(tempA1, tempA2, tempA3, VertexList[0]);
                }
                else
                {
                    temp.ScaleDirect(tempA1, tempA2, tempA3, VertexList[0]);
                }
            }

            if (retD != 0)
            {
                temp.Rotate(VertexList[0], new norvoTia.sdGeometry.Point3D(VertexList[0].x + temp1.x, VertexList[0].y + temp1.y, VertexList[0].z + temp1.z), -retD);
                ret = true;
            }
            if (retB)
            {
                GetTransform().mat = (double[,])temp.mat.Clone();
                return;
            }
            temp.matrix4x4PreMultiply(temp.mat, GetTransform().mat);
        }

        /// <summary>
        /// Computes the block-to-drawing transform from the OCS frame, the scale signs and the
        /// block base point. Scale and frame go into the stored transform first. Then a work matrix
        /// holding the base-to-insertion translation and the rotation about the extrusion either
        /// replaces the transform, when nothing else is in it, or is combined with it. Does nothing
        /// without a block or an insertion point.
        /// </summary>
        internal void ComputeTransform()
        {
            if (ownerBlock == null)
            {
                return;
            }

            if (VertexList.Count == 0)
            {
                return;
            }

            norvoTia.sdGeometry.Point3D[] pPs = new norvoTia.sdGeometry.Point3D[2];
            pPs[0] = this.ocsPoints[0];
            pPs[1] = this.ocsPoints[3];
            bool retB = false;
            norvoTia.sdGeometry.sdMatrix temp = new norvoTia.sdGeometry.sdMatrix();
            // The block base point; its offset from the insertion point becomes the translation.
            Point3D temp3 = ownerBlock.VertexList[0];
            norvoTia.sdGeometry.Point3D temp1 = this.ocsPoints[2] - this.ocsPoints[3];
            temp1.Normalize();



            norvoTia.sdGeometry.Point3D scale = new norvoTia.sdGeometry.Point3D(1, 1, 1);
            scale.x = ocsPoints[0].Distance(ocsPoints[3]);
            scale.y = ocsPoints[1].Distance(ocsPoints[3]);
            scale.z = ocsPoints[2].Distance(ocsPoints[3]);


            norvoTia.sdGeometry.sdMatrix temp7;
            double tt1, tt2, tt3;

            // Exact +Z extrusion needs no frame matrix; retB stays true only when the scale is
            // also exactly 1 on each axis, so the later work matrix can replace the transform
            // outright.
            if (temp1.x == 0 && temp1.y == 0 && temp1.z == 1)
            {
                this.GetTransform().SetIdentity();
                retB = true;

                temp7 = new sdMatrix();
                tt1 = scale.x * ScaleFactors.x;
                tt2 = scale.y * ScaleFactors.y;
                tt3 = scale.z * ScaleFactors.z;

                if (tt1 == 1 && tt2 == 1 && tt3 == 1)
                {
                    this.GetTransform().mat = (double[,])temp.mat.Clone();  
                }
                else
                {
                    temp7.SetIdentity();
                    // Scale about the origin with signs folded in; for example an X length of 1
                    // with sign -1 gives factors (-1, 1, 1).
                    temp7.ScaleDirect(tt1, tt2, tt3, new Point3D(0, 0, 0));

                    this.GetTransform().mat = (double[,])temp7.mat.Clone();
                    retB = false;
                }
            }
            else
            {
                // General extrusion: the frame matrix from GetMatrixDxf maps block space onto the
                // tilted plane, and its inverse brings the X axis points and base point into that
                // plane.
                norvoTia.sdGeometry.sdMath.GetMatrixDxf(temp1, temp);

                norvoTia.sdGeometry.sdMatrix temp2 = temp.Inverse();
                temp2.TransFormPts(pPs);
                temp2.TransFormPts(ref temp3);

                norvoTia.sdGeometry.sdMatrix retM = new sdMatrix();

                double tempA1, tempA2, tempA3;

                tempA1 = scale.x * ScaleFactors.x;
                tempA2 = scale.y * ScaleFactors.y;
                tempA3 = scale.z * ScaleFactors.z;


                if (tempA1 == 1 && tempA2 == 1 && tempA3 == 1)
                {
                    this.GetTransform().mat = (double[,])temp.mat.Clone();
                }
                else
                {
                    retM.SetIdentity();
                    retM.ScaleDirect(tempA1, tempA2, tempA3, new Point3D(0, 0, 0));

                    // The scale matrix is combined with the frame matrix and the result stored, so
                    // scale is already in the transform before translation and rotation are added.
                    temp.matrix4x4PreMultiply(temp.mat, retM.mat);

                    this.GetTransform().mat = (double[,])retM.mat.Clone();
                }
                retB = false;
            }

            // temp4 is the X axis within the extrusion plane (in drawing coordinates for the +Z
            // case); its angle drives the rotation about the extrusion axis through the insertion
            // point.
            norvoTia.sdGeometry.Point3D temp4 = pPs[0] - pPs[1];
            double retD = norvoTia.sdGeometry.sdMath.FindAngle(temp4);
            temp.SetIdentity();
            // Worked case: +Z extrusion, unit axes with positive signs, block base (0,0,0),
            // insertion (10,5,0) and an X axis whose FindAngle is 0: only the translation (10,5,0)
            // is added, and with retB true it becomes the whole transform.
            norvoTia.sdGeometry.Point3D temp5 = VertexList[0] - temp3;
            if (temp5.x != 0 || temp5.y != 0 || temp5.z != 0)
            {
                temp.TranslateDirect(temp5.x, temp5.y, temp5.z);
            }

            if (retD != 0)
            {
                temp.Rotate(VertexList[0], new norvoTia.sdGeometry.Point3D(VertexList[0].x + temp1.x, VertexList[0].y + temp1.y, VertexList[0].z + temp1.z), -retD);
            }
            if (retB)
            {
                GetTransform().mat = (double[,])temp.mat.Clone();
            }
            else
            {
                temp.matrix4x4PreMultiply(temp.mat, GetTransform().mat);
            }
        }

        /// <summary>
        /// Delegates to the block, so a block must be attached.
        /// </summary>
        internal bool ContainsBlock(sdBlock a)
        {
            return ownerBlock.ContainsBlock(a);
        }

        /// <summary>
        /// Maps each attribute through the inverse of the current transform, taking attributes held
        /// in drawing coordinates into block space; the inverse is recomputed for each attribute.
        /// </summary>
        internal void ApplyInverseToAttributes()
        {
            for (int i = 0; i < this.attributeList.Count; i++)
            {
                sdAttribute sA = this.attributeList[i] as sdAttribute;
                norvoTia.sdGeometry.sdMatrix aa = new norvoTia.sdGeometry.sdMatrix();
                aa = this.GetTransform().Inverse();
                sA.ApplyMatrix(aa);
            }
        }

        /// <summary>
        /// Rebuilds the OCS frame from a general matrix a: the images of the unit axes give the
        /// scale lengths, the extrusion and the in-plane angle, and a mirror test sets the X sign.
        /// The translation column of a is zeroed in place, so the caller's matrix changes. The
        /// frame is placed at the current insertion point and the transform is recomputed at the
        /// end.
        /// </summary>
        internal void ApplyBlockMatrix(norvoTia.sdGeometry.sdMatrix a)
        {
            if (VertexList.Count == 0)
            {
                return;
            }

            norvoTia.sdGeometry.Point3D[] pPs = new norvoTia.sdGeometry.Point3D[4];
            pPs[0] = new norvoTia.sdGeometry.Point3D(1, 0, 0);
            pPs[1] = new norvoTia.sdGeometry.Point3D(0, 1, 0);
            pPs[2] = new norvoTia.sdGeometry.Point3D(0, 0, 1);
            pPs[3] = new norvoTia.sdGeometry.Point3D(0, 0, 0);

            norvoTia.sdGeometry.Point3D one = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            norvoTia.sdGeometry.Point3D two = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            norvoTia.sdGeometry.Point3D three = new norvoTia.sdGeometry.Point3D(0, 0, 0);

            norvoTia.sdGeometry.Point3D position = new norvoTia.sdGeometry.Point3D(a.mat[0, 3], a.mat[1,3], a.mat[2,3]);
            a.mat[0, 3] = 0;
            a.mat[1, 3] = 0;
            a.mat[2, 3] = 0;

            a.TransFormPts(pPs);
            one = pPs[0] - pPs[3];
            two = pPs[1] - pPs[3];
            three = pPs[2] - pPs[3];


            // A frame is built from the image of Z, and the images of X and Y are mapped into it.
            norvoTia.sdGeometry.sdMatrix temp4 = new norvoTia.sdGeometry.sdMatrix();
            norvoTia.sdGeometry.sdMath.GetMatrixDxf(three, temp4);
            norvoTia.sdGeometry.sdMatrix temp5 = temp4.Inverse();

            norvoTia.sdGeometry.Point3D[] pPs2 = new norvoTia.sdGeometry.Point3D[2];
            pPs2[0] = pPs[0];
            pPs2[1] = pPs[3];

            temp5.TransFormPts(pPs2);
            norvoTia.sdGeometry.Point3D[] pPs1 = new norvoTia.sdGeometry.Point3D[2];
            pPs1[0] = pPs[1];
            pPs1[1] = pPs[3];

            temp5.TransFormPts(pPs1);
            norvoTia.sdGeometry.Point3D temp1 = pPs1[0] - pPs1[1];

            norvoTia.sdGeometry.Point3D temp2 = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            // Crossing the in-plane Y image with +Z gives the direction X takes without mirroring;
            // a negative dot with the actual X image marks a mirror. Example: temp1 = (0,1,0)
            // gives temp2 = (1,0,0), and one = (-1,0,0) gives a dot of -1, so ScaleFactors.x
            // becomes -1. Y and Z signs are reset to +1.
            temp2.crossProd(temp1, new sdGeometry.Point3D(0, 0, 1));

            double temp3 = norvoTia.sdGeometry.sdMath.Dot(temp2, one);
            if (temp3 < 0)
            {
                this.ScaleFactors.x = -1;
            }
            else
            {
                this.ScaleFactors.x = 1;
            }
            this.ScaleFactors.y = 1;
            this.ScaleFactors.z = 1;

            // The axis image lengths become the new scale magnitudes, and the angle comes from
            // temp2, the unmirrored X direction.
            norvoTia.sdGeometry.Point3D temp11 = new sdGeometry.Point3D(one.Length(), two.Length(), three.Length());
            double retD = norvoTia.sdGeometry.sdMath.FindAngle(temp2);

            norvoTia.sdGeometry.Point3D origin = new sdGeometry.Point3D(0, 0, 0);
            this.SetOcsOrigin(new sdGeometry.Point3D(0, 0, 0));

            norvoTia.sdGeometry.sdMatrix ret = new norvoTia.sdGeometry.sdMatrix();
            ret.SetIdentity();
            ret.Scale(System.Math.Abs(temp11.X), System.Math.Abs(temp11.Y), System.Math.Abs(temp11.Z));
            // As in ApplyScaleRotation, only the three axis points are scaled and rotated, here
            // around +Z with no extrusion step.
            norvoTia.sdGeometry.sdMatrix.TransFormPts(ocsPoints, ret.mat, 3);

            ret.SetIdentity();
            ret.Rotate(origin, ocsPoints[2], -retD);
            norvoTia.sdGeometry.sdMatrix.TransFormPts(ocsPoints, ret.mat, 3);

            ret.SetIdentity();
            // The offsets use the current insertion point in VertexList[0].
            position = this.VertexList[0];
            for (int i = 0; i < 4; i++)
            {
                ocsPoints[i].X = ocsPoints[i].X + position.X;
                ocsPoints[i].Y = ocsPoints[i].Y + position.Y;
                ocsPoints[i].Z = ocsPoints[i].Z + position.Z;
            }

            this.UpdateTransform();
        }
        #endregion

        /// <summary>
        /// Attribute bounds are updated through the transform before the block finishes; errors are
        /// logged and not rethrown.
        /// </summary>
        internal override void OnUpdateEnd()
        {
            try
            {
                foreach (sdAttribute sdA in attributeList)
                {
                    sdA.UpdateBoundsTransformed(GetTransform());
                }
                ownerBlock.OnUpdateEnd();
            }
            catch (Exception r)
            {
                Diagnostics.BugLogger bug = new Diagnostics.BugLogger(r);
            }
        }

        /// <summary>
        /// The box starts at the first point of the flattened objects, grows by non-empty
        /// attributes and by the block through a copy of the transform, and is copied onto the
        /// block so both report the same bounds. Example: min (0,0,0) and max (4,2,0) give
        /// middlePoint (2,1,0) and radius √5 ≈ 2.24.
        /// </summary>
        internal override void UpdateBounds()
        {
            try
            {
                norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
                newMat.mat = (double[,])GetTransform().mat.Clone();

                norvoTia.sdGeometry.Point3D temp2 = objectGroups.GetFirstPoint();
                this.maxBoundPoint = temp2;
                this.minBoundPoint = temp2;

                foreach (sdAttribute sdA in attributeList)
                {
                  // Attributes with empty text do not widen the box.
                  if (sdA.Text == "") continue;
                    sdA.ExpandBoundsTransformed(ref maxBoundPoint, ref minBoundPoint, newMat);
                }

                ownerBlock.ExpandBoundsTransformed(ref maxBoundPoint, ref minBoundPoint, newMat);

                this.middlePoint = maxBoundPoint.midPoint(minBoundPoint);
                this.BoundingSphereRadius = middlePoint.Distance(this.maxBoundPoint);

                ownerBlock.maxBoundPoint = this.maxBoundPoint;
                ownerBlock.minBoundPoint = this.minBoundPoint;
                ownerBlock.middlePoint = this.middlePoint;
                ownerBlock.BoundingSphereRadius = this.BoundingSphereRadius;
            }
            catch (Exception r)
            {
                Diagnostics.BugLogger bug = new Diagnostics.BugLogger(r);
            }
        }

        /// <summary>
        /// Nested version: the parent matrix is combined with a copy of the transform, empty-text
        /// attributes are skipped, and the block adds its points; mak and mini are running max and
        /// min shared with the caller.
        /// </summary>
        internal override void ExpandBoundsTransformed(ref norvoTia.sdGeometry.Point3D mak, ref norvoTia.sdGeometry.Point3D mini, norvoTia.sdGeometry.sdMatrix mat)
        {
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();
            mat.matrix4x4PreMultiply(mat.mat, newMat.mat);

            foreach (sdAttribute sdA in attributeList)
            {
              if (sdA.Text == "") continue;
                sdA.ExpandBoundsTransformed(ref mak, ref mini, newMat);
            }
            if (ownerBlock != null)
            {
                ownerBlock.ExpandBoundsTransformed(ref mak, ref mini, newMat);
                middlePoint = mak.midPoint(mini);
                this.BoundingSphereRadius = middlePoint.Distance(this.maxBoundPoint);
            }
        }

        /// <summary>
        /// The block computes its bounds under the combined matrix, and the insert copies them.
        /// </summary>
        internal override void UpdateBoundsTransformed(norvoTia.sdGeometry.sdMatrix mat)
        {
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();
            mat.matrix4x4PreMultiply(mat.mat, newMat.mat);
            this.ownerBlock.UpdateBoundsTransformed(newMat);
            this.minBoundPoint = ownerBlock.minBoundPoint;
            this.maxBoundPoint = ownerBlock.maxBoundPoint;
            this.middlePoint = ownerBlock.middlePoint;
            this.BoundingSphereRadius = ownerBlock.BoundingSphereRadius;
        }

        /// <summary>
        /// Nested first point: parent matrix combined with a copy of the transform; without a block
        /// the origin is returned.
        /// </summary>
        internal override Point3D GetFirstPoint(norvoTia.sdGeometry.sdMatrix mat)
        {
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();
            mat.matrix4x4PreMultiply(mat.mat, newMat.mat);
            if (ownerBlock == null)
            {
                return new norvoTia.sdGeometry.Point3D(0, 0, 0);
            }
            return ownerBlock.GetFirstPoint(newMat);
        }

        /// <summary>
        /// Returns the cached corners, which are current only after UpdateBounds.
        /// </summary>
        public override norvoTia.Utility.sdBox GetBoundingBox()
        {
            norvoTia.Utility.sdBox r = new norvoTia.Utility.sdBox();
            r.min = minBoundPoint;
            r.max = maxBoundPoint;
            return r;
        }

        /// <summary>
        /// A frozen insert or one without a block adds nothing; attributes are not included here.
        /// </summary>
        internal override void ExpandBounds(ref norvoTia.sdGeometry.Point3D mak, ref norvoTia.sdGeometry.Point3D mini)
        {
            if (Frozen)
            {
                return;
            }
            if (ownerBlock == null)
            {
                return;
            }
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();
            ownerBlock.ExpandBoundsTransformed(ref mak, ref mini, newMat);
        }

        /// <summary>
        /// Nested wire export: the block writes its lines under the parent matrix combined with a
        /// copy of the transform.
        /// </summary>
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, norvoTia.sdGeometry.sdMatrix mat)
        {
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();
            mat.matrix4x4PreMultiply(mat.mat, newMat.mat);

            ownerBlock.BuildWireLines(wireLine, colorLine, ref count, ref NumVert, newMat);
        }

        /// <summary>
        /// MatrixFormEx is premultiplied in place with this insert's transform, so the caller's
        /// matrix keeps the change; the scale passed on is the incoming factor times
        /// ScaleFactors.X.
        /// </summary>
        internal override void GetBoundsInMatrix(norvoTia.sdGeometry.Point3D max, norvoTia.sdGeometry.Point3D min, double scaleFactorEx,
            norvoTia.sdGeometry.Point3D point, norvoTia.sdGeometry.sdMatrix MatrixFormEx)
        {
            norvoTia.sdGeometry.sdMatrix.matrixPreMultiply( GetTransform().mat, MatrixFormEx.mat);
            ownerBlock.GetBoundsInMatrix(max, min, ScaleFactors.X * scaleFactorEx, point, MatrixFormEx);
        }

        /// <summary>
        /// Any vertex edit triggers a full regen, since vertex 0 is the insertion point that feeds
        /// the transform.
        /// </summary>
        public override void SetWorldVertex(int vertexNum, norvoTia.sdGeometry.Point3D point)
        {
            VertexList[vertexNum] = point;
            RegenAll();
        }

        internal override void DrawWithAssign(norvoTia.External.Rendering.IRenderer render, int AssignAll)
        {
            ownerBlock.DrawWithAssign(render, 1);
        }

        /// <summary>
        /// Renderer-based bounds: the block is measured with the insert transform pushed.
        /// </summary>
        internal override void ExpandBounds(ref norvoTia.sdGeometry.Point3D mak, ref norvoTia.sdGeometry.Point3D min, norvoTia.External.Rendering.IRenderer render)
        {
            render.PushMatrix();
            render.MultMatrix44(GetTransform().mat);
            ownerBlock.ExpandBounds(ref mak, ref min, render);
            render.PopMatrix();
        }

        /// <summary>
        /// Extremes come from the flattened objects.
        /// </summary>
        internal override void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight, OffsetTools.BoundsProbe mostTop, OffsetTools.BoundsProbe mostBottom, norvoTia.External.Rendering.sdFrustum frus)
        {
            objectGroups.FindExtremeVertices(mostLeft, mostRight, mostTop, mostBottom, frus);
        }

        /// <summary>
        /// Replaces the array with two points, the cached min and max corners.
        /// </summary>
        internal override void CollectPointArray(ref norvoTia.sdGeometry.Point3D[] Allpts)
        {
            Allpts = new norvoTia.sdGeometry.Point3D[2];
            Allpts[0] = minBoundPoint;
            Allpts[1] = maxBoundPoint;
        }

        /// <summary>
        /// The wire buffer stores end points as flat x, y, z floats, so WireCount counts floats: a
        /// WireCount of 6 yields two points. Points are mapped by the transform and projected with
        /// GetWindowPointEx; a takes larger window coordinates and b smaller ones. Needs display to
        /// exist.
        /// </summary>
        internal void FindWindowExtents(ref norvoTia.sdGeometry.Point3D a, ref norvoTia.sdGeometry.Point3D b, norvoTia.External.Rendering.IRenderer c)
        {
            norvoTia.sdGeometry.sdMatrix newMat = new norvoTia.sdGeometry.sdMatrix();
            newMat.mat = (double[,])GetTransform().mat.Clone();

            norvoTia.sdGeometry.Point3DList pt = new Point3DList();
            for (int i = 0; i < this.display.WireCount; i += 3)
            {
                pt.Add(new Point3D(
                  this.display.WireEndPoints[i + 0],
                  this.display.WireEndPoints[i + 1],
                  this.display.WireEndPoints[i + 2]));
            }
            newMat.TransFormPts(pt, pt.Count);

            for (int i = 0; i < pt.Count; i++)
            {
                norvoTia.sdGeometry.Point3D p1 = c.GetWindowPointEx(pt[i]);
                if (a.X < p1.X)
                {
                    a.X = p1.X;
                }
                else if (b.X > p1.X)
                {
                    b.X = p1.X;
                }
                if (a.Y < p1.Y)
                {
                    a.Y = p1.Y;
                }
                else if (b.Y > p1.Y)
                {
                    b.Y = p1.Y;
                }
                if (a.Z < p1.Z)
                {
                    a.Z = p1.Z;
                }
                else if (b.Z > p1.Z)
                {
                    b.Z = p1.Z;
                }
            }
        }

        /// <summary>
        /// Ids are given out base first, then each attribute, then SerialId, so the closing DXF
        /// record gets this insert's last id. Example: if the base call and two attributes each
        /// take one id starting at 10, they use 10 to 12, SerialId is 13 and id leaves as 14.
        /// </summary>
        internal override void AssignId(ref int id)
        {
            base.AssignId(ref id);

            for (int i = 0; i < this.attributeList.Count; i++)
            {
                this.attributeList[i].AssignId(ref id);
            }

            SerialId = id;
            id = id + 1;
        }

        /// <summary>
        /// Writes the insert as a DXF entity, then one entity per attribute and, when attributes
        /// exist, a closing record. Group codes follow the DXF standard: 8 layer, 2 block name,
        /// 10/20/30 point, 41-43 scale, 50 rotation, 210-230 extrusion. Subclass markers and some
        /// codes are written only when IsSupportedVersion is true.
        /// </summary>
        internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
        {
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12456));

            dw.WriteHandle(EntityId);

            if (dw.IsSupportedVersion())
            {
                if (viewport != null)
                {
                    dw.WriteIntegerCode(330, viewport.DrawOrder);
                }
            }

            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
            }

            // Code 67, the DXF paper space flag, is written as 1 only when the viewport is in the
            // document's view list.
            if (dw.IsSupportedVersion())
            {
                if (viewport != null && this.Document.GetViewList().Contains(viewport))
                {
                    dw.WriteIntValue(67, 1);
                }
            }

            dw.WriteStringValue(8, LayerName);
            WriteDxfCommon(sw, dw);
            // Linetype is written only when it is set.
            if (LineType != "")
            {
                dw.WriteStringValue(6, LineType);
            }

            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(21236));
            }
            // Code 66 = 1 tells readers that attribute records follow.
            if (this.attributeList.Count > 0)
            {
                dw.WriteIntValue(66, 1);
            }

            // DXF stores the insertion point in the entity's OCS, so the point is mapped through
            // the inverse of the OCS matrix built from the extrusion.
            norvoTia.sdGeometry.Point3D temp1 = this.ocsPoints[2] - this.ocsPoints[3];
            temp1.Normalize();
            norvoTia.sdGeometry.sdMatrix rotMatrix = new norvoTia.sdGeometry.sdMatrix();
            norvoTia.sdGeometry.sdMath.GetOcsMatrix(temp1, rotMatrix);
            norvoTia.sdGeometry.sdMatrix invertedMat = rotMatrix.Inverse();
            Point3D position = this.VertexList[0];
            invertedMat.TransFormPts(ref position);

            dw.WriteStringValue(2, ownerBlock.BlockName);
            dw.WriteDoubleValue(10, position.X);
            dw.WriteDoubleValue(20, position.Y);
            dw.WriteDoubleValue(30, position.Z);

            // Scale values carry the signs from ScaleFactors.
            dw.WriteDoubleValue(41, this.ScaleX);
            dw.WriteDoubleValue(42, this.ScaleY);
            dw.WriteDoubleValue(43, this.ScaleZ);
            dw.WriteDoubleValue(50, this.Rotation);
            dw.WriteDoubleValue(210, temp1.x);
            dw.WriteDoubleValue(220, temp1.y);
            dw.WriteDoubleValue(230, temp1.z);


            for (int i = 0; i < this.attributeList.Count; i++)
            {
                sdAttribute sdA = (sdAttribute)this.attributeList[i];

                temp1 = sdA.ocsPoints[2] - sdA.ocsPoints[3];
                temp1.Normalize();

                dw.WriteStringValue(0, Resources.StringTable.GetString2(12734));

                dw.WriteHandle(sdA.EntityId);

                if (dw.IsSupportedVersion())
                {
                    if (viewport != null)
                    {
                        dw.WriteIntegerCode(330, viewport.DrawOrder);
                    }
                }

                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                }

                if (dw.IsSupportedVersion())
                {
                    if (viewport != null && this.Document.GetViewList().Contains(viewport))
                    {
                        dw.WriteIntValue(67, 1);
                    }
                }

                dw.WriteStringValue(8, sdA.LayerName);
                sdA.WriteDxfCommon(sw, dw);

                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, Resources.StringTable.GetString2(20912));
                }

                // Each attribute point is mapped through the insert transform before export, and
                // its height and rotation come from GetRotationAndHeight under the same transform.
                Point3D pPs = sdA.VertexList[0];
                this.GetTransform().TransFormPts(ref pPs);
                double retHigh, retWide;

                sdA.GetRotationAndHeight(this.GetTransform(), out retHigh, out retWide);

                dw.WriteDoubleValue(10, pPs.X);
                dw.WriteDoubleValue(20, pPs.Y);
                dw.WriteDoubleValue(30, pPs.Z);

                dw.WriteDoubleValue(40, retHigh);
                dw.WriteDoubleValue(50, retWide);

                dw.WriteStringValue(1, sdA.Value);
                dw.WriteStringValue(7, sdA.Style);

                dw.WriteStringValue(100, Resources.StringTable.GetString2(21276));
                dw.WriteStringValue(2, sdA.Tag);
                dw.WriteIntValue(70, 0);

            }

            // The closing record uses SerialId as its handle.
            if (this.attributeList.Count > 0)
            {
                dw.WriteStringValue(0, Resources.StringTable.GetString2(12718));
                dw.WriteHandle(SerialId);
                dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                dw.WriteStringValue(8, LayerName);
            }
        }
        /// <summary>
        /// Binary layout: a marker string, class version 1, base data, block name, three scale
        /// signs, reservedValue, attribute count, then each attribute. The order must match
        /// ReadInsertData.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters", MessageId = "doc", Justification = "nothing to do with this fuction.")]
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Resources.StringTable.GetString2(21306));

            const int classVersion = 1;
            writer.Write(classVersion);

            base.Serialize(writer);

            writer.Write(this.ownerBlock.BlockName);
            writer.Write(this.ScaleFactors.x);
            writer.Write(this.ScaleFactors.y);
            writer.Write(this.ScaleFactors.z);
            writer.Write(this.reservedValue);


            writer.Write(attributeList.Count);
            for (int i = 0; i < attributeList.Count; i++)
            {
                sdAttribute sdA = (sdAttribute)attributeList[i];
                sdA.Serialize(writer);
            }
        }
        /// <summary>
        /// Reads from the version number on: the marker string that Serialize writes first is not
        /// read here, so the caller must consume it. Unknown versions throw.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "reader is not null.")]
        public override void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    base.Deserialize(reader);
                    ReadInsertData(reader);
                    break;
                default:
                    throw (new Exception(Resources.StringTable.GetString2(16)));
            }
        }

        /// <summary>
        /// Looks the block up by name in the document, so the document must be set and the block
        /// already present in Blocks; an unknown name leaves ownerBlock unset and puts the insert
        /// in LegacyItems.
        /// </summary>
        private void ReadInsertData(BinaryReader a)
        {
            string name = a.ReadString();

            sdBlock blk = this.document.Blocks.Find(name);
            if (blk != null)
            {
                ownerBlock = blk;
                this.ownerBlock.InsertRefs.Add(this);
            }
            else
            {
                this.document.LegacyItems.Add(this);
            }

            this.ScaleFactors.x = a.ReadDouble();
            this.ScaleFactors.y = a.ReadDouble();
            this.ScaleFactors.z = a.ReadDouble();
            this.reservedValue = a.ReadDouble();
            int temp4 = a.ReadInt32();

            // UpdateTransform runs before the attributes are read and returns early when no block
            // was found.
            this.UpdateTransform();

            for (int i = 0; i < temp4; i++)
            {
                string rett1 = a.ReadString();
                // An attribute record is read only when its leading string matches the expected
                // marker; each new attribute gets the document before it deserializes.
                if (rett1 == Resources.StringTable.GetString2(20954))
                {
                    sdAttribute myA = new sdAttribute();
                    myA.document = this.document;
                    myA.Deserialize(a);
                    this.attributeList.Add(myA);
                }
            }
        }


        /// <summary>
        /// Colors are applied to the insert first, then to the block.
        /// </summary>
        internal override void ApplyBlockColor()
        {
            base.ApplyBlockColor();
            ownerBlock.ApplyBlockColor();
        }

        /// <summary>
        /// Forces the buffer dirty and rebuilds it when it exists, then refreshes the flattened
        /// objects.
        /// </summary>
        internal void RefreshAndClear()
        {
            if (this.display != null)
            {
                this.display.IsDirty = true;
                this.RebuildDisplay();
            }
            objectGroups.RefreshObjects();
        }

        /// <summary>
        /// Pushes the current transform into each flattened object, then refreshes; Regen and
        /// RegenAll both go through this.
        /// </summary>
        internal void ApplyTransformAndRefresh()
        {
            objectGroups.TransformAll(GetTransform());
            RefreshAndClear();
        }

        /// <summary>
        /// Base cleanup runs first; then the object group is cleared, the wire buffer released, and
        /// the attribute list and block reference dropped.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (objectGroups != null) { objectGroups.ClearObjects(); }
            objectGroups = null;

            if (display != null) { display.ReleaseAll(); }
            display = null;
            if (attributeList != null)
            {
                attributeList.Clear();
            }
            attributeList = null;
            ownerBlock = null;
        }

        /// <summary>
        /// Each flattened object is cast to sdHoldObj and given the same display status.
        /// </summary>
        internal void SetDisplayStatus(norvoTia.External.Rendering.DisplayStatus stats)
        {
            for (int i = 0; i < objectGroups.Objects.Count; i++)
            {
                sdHoldObj a = (objectGroups.Objects[i] as sdHoldObj);
                a.InteractionAttributes.DispStatus = stats;
            }
        }

        /// <summary>
        /// Each flattened object draws itself for point selection into the shared list.
        /// </summary>
        internal void RenderHoldObjects(IRenderer a, List<sdSelectBase> b)
        {
            for (int i = 0; i < objectGroups.Objects.Count; i++)
            {
                (objectGroups.Objects[i] as sdHoldObj).DrawForSelectionPoint(a, b);
            }
        }

        /// <summary>
        /// Adds only the hold objects whose bounding sphere is in the frustum.
        /// </summary>
        internal void CollectVisibleHoldObjects(System.Collections.ArrayList colAll, Frustum.sdFrustumClass frus)
        {
            for (int i = 0; i < objectGroups.Objects.Count; i++)
            {
                sdHoldObj s = (objectGroups.Objects[i] as sdHoldObj);
                if (s.IsSphereInFrustum(frus))
                {
                    colAll.Add(s);
                }
            }
        }

        /// <summary>
        /// The insert comes first, then its flattened objects except effectively frozen ones; line
        /// and polyline holders are added only while needsRegen2 is true.
        /// </summary>
        internal override void CollectSelectables(List<sdSelectBase> cols)
        {
            cols.Add(this);
            for (int i = 0; i < objectGroups.Objects.Count; i++)
            {
                sdHoldObj s = (objectGroups.Objects[i] as sdHoldObj);
                if (s.IsEffectivelyFrozen()) continue;
                if (s is global::Drawing.Lines.LineHoldObject
                     || s is PolylineHolders.PolylineHolder

                    )
                {
                    if (s.needsRegen2 == false)
                        continue;
                }

                cols.Add(s);
            }
        }

        /// <summary>
        /// Overlay uses the same polygon choice as the shaded passes, then draws attributes outside
        /// the transform.
        /// </summary>
        internal override void DrawOverlay(IRenderer render)
        {
            if (objectGroups.PolygonData.VertexBuffer != null || display.WireEndPoints != null)
            {
                render.PushMatrix();
                render.MultMatrix44(GetTransform().mat);
                DrawWireBuffer(render);
                if (this.WireFrameOn)
                {
                    objectGroups.RenderPolygonWire(render, true);
                }
                else
                {
                    objectGroups.RenderLitPolygon(render, true);
                }
                render.PopMatrix();
            }

            this.objectGroups.DrawAttributes(document.Renderer, true);

        }

        /// <summary>
        /// Copy motion reuses move motion; the same holds for the update and end steps below.
        /// </summary>
        internal override void BeginCopyMotion(int vertexNum)
        {
            BeginMoveMotion(vertexNum);
        }

        internal override void UpdateCopyMotion(Point2D pt0)
        {
            UpdateMoveMotion(pt0);
        }

        internal override void EndCopyMotion(bool undo)
        {
            EndMoveMotion(undo);
        }

        /// <summary>
        /// The insertion point is the only point this insert adds.
        /// </summary>
        internal override void AppendInsertionPoints(norvoTia.sdGeometry.Point3DList pList)
        {
            pList.Add(VertexList[0]);
        }

        #region IExplodeBlock Members

        /// <summary>
        /// Replaces the insert by its contents. It is removed from Objects2 first, and the block
        /// explodes through a copy of the transform. Attributes are cloned, mapped, regenerated and
        /// added to the result, then the flattened objects are cleared. With Add false the
        /// attribute clones are not added to the document.
        /// </summary>
        public List<sdBase> ExplodeBlock(bool Add)
        {
            List<sdBase> retList = new List<sdBase>();
            Document.Objects2.Remove(this);
            norvoTia.sdGeometry.sdMatrix mat = CopyTransform();
            ownerBlock.ExplodeInto(Document, mat, this, retList, Add);

            sdBase tEnt;
            foreach (sdAttribute sdA in attributeList)
            {
                tEnt = sdA.Clone();
                tEnt.ApplyMatrix(mat);

                if (Add)
                {
                    Document.AddObject(tEnt);
                }
                tEnt.Regen();
                retList.Add(tEnt);
            }
            objectGroups.ClearObjects();
            return retList;
        }
        #endregion


        /// <summary>
        /// Copies base data and scale signs and shares the same block, with the clone registered in
        /// its refs. The document is set before BuildSubEntities and RegenAll run; attribute clones
        /// are added after that.
        /// </summary>
        public override sdBase Clone()
        {
            sdInsert inst = new sdInsert();
            CloneInto(inst);

            inst.ScaleFactors.X = this.ScaleFactors.X;
            inst.ScaleFactors.Y = this.ScaleFactors.Y;
            inst.ScaleFactors.Z = this.ScaleFactors.Z;
            inst.SetBlock(ownerBlock);
            inst.document = this.document;

            inst.BuildSubEntities(this.document);
            inst.RegenAll();

            sdBase tt;
            foreach (sdAttribute sdA in attributeList)
            {
                tt = sdA.Clone();
                inst.attributeList.Add(tt);
            }

            return inst;
        }

        /// <summary>
        /// Besides ApplyMatrix, the middle point and the stored transform are shifted by t directly
        /// rather than recomputed.
        /// </summary>
        public override void Move(Point3D t)
        {
            norvoTia.sdGeometry.sdMatrix m = new sdGeometry.sdMatrix();
            m.SetIdentity();
            m.Translate(t.X, t.Y, t.Z);
            this.ApplyMatrix(m);

            this.middlePoint += t;
            this.GetTransform().Translate(t);
        }

        /// <summary>
        /// The transform is not recomputed here; only bounds are refreshed after ApplyMatrix.
        /// </summary>
        public override void Rotate(norvoTia.sdGeometry.Point3D p1, norvoTia.sdGeometry.Point3D p2, double angle)
        {
            norvoTia.sdGeometry.sdMatrix m = new norvoTia.sdGeometry.sdMatrix();
            m.SetIdentity();
            m.Rotate(p1, p2, angle);
            this.ApplyMatrix(m);
            this.UpdateBounds();
        }

        /// <summary>
        /// As with Rotate, only ApplyMatrix and a bounds refresh run.
        /// </summary>
        public override void Scaling(double sx, double sy, double sz, norvoTia.sdGeometry.Point3D center)
        {
            norvoTia.sdGeometry.sdMatrix m = new norvoTia.sdGeometry.sdMatrix();
            m.SetIdentity();
            m.Scale(sx, sy, sz, center);
            this.ApplyMatrix(m);
            this.UpdateBounds();
        }

        /// <summary>
        /// Reuses the stored transform, whereas RegenAll recomputes it first; clears needsRegen.
        /// </summary>
        public override void Regen()
        {
            this.ApplyTransformAndRefresh();
            this.UpdateBounds();
            this.needsRegen = false;
        }

        /// <summary>
        /// Attribute objects are updated, then a full regen follows.
        /// </summary>
        internal override void OnReset()
        {
            objectGroups.UpdateAttributes();
            RegenAll();
        }

        /// <summary>
        /// Order matters: the transform is recomputed before it is pushed into the flattened
        /// objects, and bounds are measured after.
        /// </summary>
        public void RegenAll()
        {
            UpdateTransform();
            ApplyTransformAndRefresh();
            UpdateBounds();
        }


        public override void ApplyMatrix(norvoTia.sdGeometry.sdMatrix matrix)
        {
            base.ApplyMatrix(matrix);
        }

        /// <summary>
        /// Window edits regenerate fully, as SetWorldVertex does.
        /// </summary>
        public override void SetWindowVertex(int vertexNum, norvoTia.sdGeometry.Point2D pt0)
        {
            base.SetWindowVertex(vertexNum, pt0);
            RegenAll();
        }

        #region DrawShadow
        /// <summary>
        /// Normals are recomputed on the block definition.
        /// </summary>
        void Normals.IShadedMesh.ReComputeFaceAndVertexNormal()
        {
            ownerBlock.ReComputeFaceAndVertexNormal();
        }

        void Drawing2.GouraudObject.DrawShadowStencil(norvoTia.External.Rendering.IRenderer render)
        {
        }

        /// <summary>
        /// objectGroups splits its objects into ObjList and ShadowVolumeList by opacity.
        /// </summary>
        internal void CollectShadowCasters(List<Drawing2.GouraudObject> ObjList,
            List<Drawing2.GouraudObject> ShadowVolumeList)
        {
            objectGroups.SplitByOpacity(ObjList, ShadowVolumeList);
        }

        /// <summary>
        /// Reflections draw only when enabled and not frozen.
        /// </summary>
        void Drawing2.GouraudObject.DrawReflection(IRenderer render)
        {
            if (!this.GetReflectionOn())
            {
                return;
            }

            if (Frozen)
            {
                return;
            }
            objectGroups.DrawReflections(document.Renderer, true);
        }

        /// <summary>
        /// Shadows draw only when enabled and not frozen; attributeIds is passed to DrawShadows.
        /// </summary>
        void Drawing2.GouraudObject.DrawShadow(IRenderer render)
        {
            if (!GetShadowOn())
            {
                return;
            }
            if (Frozen)
            {
                return;
            }
            objectGroups.DrawShadows(document.Renderer, true, this.attributeIds);
        }
        #endregion
    }
}
