/*
 * Holds a constructive solid geometry tree in which each node either has a primitive leaf solid or
 * joins two child nodes with a boolean operation, and each node carries its own transform matrix.
 * BuildSolid evaluates the tree bottom-up through the draw area's boolean routine. CloneNode makes
 * a deep copy of the structure. Serialize and Deserialize write and read the tree recursively in a
 * versioned binary layout, and on load the leaf type is recovered from an identifier string that
 * each leaf writes at the start of its own data.
 */
using System;
using Licensing3;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Geometry2;
using norvoTia.sdGeometry;
using norvoTia;
using norvoTia.Objects;
using norvoTia.Main;
using BooleanOperations;
using norvoTia.Objects.Solid;
using norvoTia.Interface;
using SolidModels;
using TiledSolids;
using PyramidSolids;
using ConeSolids;
using CylinderSolids;
using BoxSolids;
using ExtrudedSolids;
using App.Solids.PointSweep;
using App.Solids.LinearExtrusion;
using App.Solids.PolylineExtrusion;
namespace App.Solids.Csg
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class SolidNode
    {
        /// <summary>
        /// Local placement of this node. The constructor sets it to identity, so BuildSolid skips
        /// it until it is changed. Deserialize reads into this existing matrix, so it must be
        /// non-null before loading.
        /// </summary>
        internal sdMatrix Transform = null;
        /// <summary>
        /// Only used when both children are set; leaves keep the default value, though Serialize
        /// writes it for every node.
        /// </summary>
        internal BooleanOperation2 Operation;
        internal SolidBase Leaf = null;
        /// <summary>
        /// A node acts as an interior node only when both children are non-null; if either is
        /// missing, BuildSolid and CloneNode use Leaf instead.
        /// </summary>
        internal SolidNode Left = null, Right = null;
        public static bool IsEnabled = false;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SolidNode()
        {
            Transform = new sdMatrix();
            Transform.SetIdentity();
        }
        /// <summary>
        /// Evaluates the subtree depth first. Both children are built, each with its own transform
        /// already applied, and then combined with Operation, so a child's matrix acts before its
        /// parent's. A leaf simply converts itself with ToSolid. The node's transform is applied
        /// last and only to a non-null result, so a leaf that fails to build yields null here as
        /// well.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid BuildSolid(sdDrawArea drawArea)
        {
            sd3dSolid solid = null;
            if (Left != null && Right != null)
            {
                solid = drawArea.ApplyBooleanOperation(Left.BuildSolid(drawArea), Right.BuildSolid(drawArea), Operation, false, false, null, false);
            }
            else
                solid = Leaf.ToSolid();
            if (solid != null && !Transform.IsIdentity())
                solid.ApplyMatrix(Transform);
            return solid;
        }
        /// <summary>
        /// Makes a deep copy: children are cloned recursively and the leaf is copied through its
        /// own Clone. The matrix is a new sdMatrix built from Transform.mat, and Operation is
        /// copied only for interior nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SolidNode CloneNode()
        {
            SolidNode copy = new SolidNode();
            if (Left != null && Right != null)
            {
                copy.Left = Left.CloneNode();
                copy.Right = Right.CloneNode();
                copy.Operation = Operation;
            }
            else
                copy.Leaf = Leaf.Clone();
            copy.Transform = new sdMatrix(Transform.mat);
            return copy;
        }
        /// <summary>
        /// Layout per node: a version int, the matrix, the operation as a 16-bit value, then three
        /// presence flags (leaf, left child, right child), each followed by its data when true.
        /// Children are written by recursion, so each nested node repeats the full layout,
        /// including its own version.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(BinaryWriter writer)
        {
            int version = 1;
            writer.Write(version);
            Transform.Serialize(writer);
            writer.Write((short)Operation);
            if (Leaf != null)
            {
                // The leaf writes its own type identifier string first; ReadVersion1 reads that
                // string to choose the concrete type before the leaf reads the rest.
                writer.Write(true);
                Leaf.Serialize(writer);
            }
            else
                writer.Write(false);
            if (Left != null)
            {
                writer.Write(true);
                Left.Serialize(writer);
            }
            else
                writer.Write(false);
            if (Right != null)
            {
                writer.Write(true);
                Right.Serialize(writer);
            }
            else
                writer.Write(false);
        }
        /// <summary>
        /// Dispatches on the leading version. Any value other than 1 throws, so a stream in an
        /// unknown layout is rejected before any field is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    ReadVersion1(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(0x10));
            }
        }
        /// <summary>
        /// Reads fields in exactly the order Serialize wrote them. Each string-table key compared
        /// below is the identifier that the matching leaf type writes at the start of its
        /// Serialize; for example, the key written by LinearExtrusionSolid.Serialize selects
        /// LinearExtrusionSolid here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            Transform.Deserialize(reader);
            Operation = (BooleanOperation2)reader.ReadInt16();
            bool present = reader.ReadBoolean();
            if (present)
            {
                string typeName = reader.ReadString();
                if (typeName == Resources.StringTable.GetString2(0x4CB2))
                {
                    // Each branch creates a placeholder with zero or null arguments only to get an
                    // instance of the right type; Deserialize then overwrites its state from the
                    // stream.
                    Leaf = new TiledSolid(0, 0, 0, 0);
                    Leaf.Deserialize(reader);
                }
                else if (typeName == Resources.StringTable.GetString2(0x4C94))
                {
                    Leaf = new PyramidSolid(0, 0, 0);
                    Leaf.Deserialize(reader);
                }
                else if (typeName == Resources.StringTable.GetString2(0x4C7A))
                {
                    Leaf = new ConeSolid(0, 0, 0);
                    Leaf.Deserialize(reader);
                }
                else if (typeName == Resources.StringTable.GetString2(0x4C64))
                {
                    Leaf = new CylinderSolid(0, 0, 0);
                    Leaf.Deserialize(reader);
                }
                else if (typeName == Resources.StringTable.GetString2(0x4C50))
                {
                    Leaf = new BoxSolid(0, 0, 0);
                    Leaf.Deserialize(reader);
                }
                else if (typeName == Resources.StringTable.GetString2(0x4CCA))
                {
                    Leaf = new ExtrudedSolid(null, 0, 0);
                    Leaf.Deserialize(reader);
                }
                else if (typeName == Resources.StringTable.GetString2(0x4D34))
                {
                    Leaf = new PointListSolid(null, null);
                    Leaf.Deserialize(reader);
                }
                else if (typeName == Resources.StringTable.GetString2(0x4D16))
                {
                    Leaf = new LinearExtrusionSolid(null, 0, 0, Point3D.Zero, Point3D.Zero);
                    Leaf.Deserialize(reader);
                }
                else if (typeName == Resources.StringTable.GetString2(0x4CF2))
                {
                    Leaf = new PlanarPolylineSolid(null, null, 0);
                    Leaf.Deserialize(reader);
                }
            }
            present = reader.ReadBoolean();
            if (present)
            {
                // Child nodes are newly constructed, so their Transform is an identity matrix
                // ready to be read into, and each child's Deserialize reads its own version
                // prefix.
                Left = new SolidNode();
                Left.Deserialize(reader);
            }
            present = reader.ReadBoolean();
            if (present)
            {
                Right = new SolidNode();
                Right.Deserialize(reader);
            }
        }
        /// <summary>
        /// The type initializer calls LicenseManager.Validate, which uses the LicenseKeyProvider
        /// named in the attribute; if validation fails it throws and the type cannot be used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SolidNode()
        {
            LicenseManager.Validate(typeof(SolidNode));
        }
    }
}
