using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

using norvoTia.sdGeometry;

using Export;

namespace norvoTia.Hatch
{
    /// <summary>
    /// Represents simple poly boundaryPath
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class BoundaryPathPoly : BoundaryPath
    {
        #region Fileds

        /// <summary>
        /// Current count
        /// </summary>
        public static int Counter;
        # endregion

        #region Lishen
        internal int Order;


        #endregion

        #region Properties

        /// <summary>
        /// Determain that boundaryPath is a bluge or not.
        /// </summary>
        private bool isBulge;
        public bool Bulge
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get { return isBulge; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { isBulge = value; }
        }


        /// <summary>
        /// Determain that boundaryPath is a close or open.
        /// </summary>
        private bool isClose;
        public bool IsClose
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get { return isClose; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { isClose = value; }
        }
        #endregion

        #region Constructor & Destructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        static BoundaryPathPoly()
        {
            LicenseManager.Validate(typeof(BoundaryPathPoly));
        }

        /// <summary>
        /// Creates the instance of the <see cref="norvoTia.Hatch.BoundaryPathPoly"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public BoundaryPathPoly()
            : base()
        {
            isClose = true;

            //Increase current count value.
            Counter++;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a point to the boundary path.
        /// </summary>
        /// <param name="pt"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPoint(Point3D pt)
        {
            pList.Add(pt);
        }

        /// <summary>
        /// Adds a list of points to the boundary path.
        /// </summary>
        /// <param name="pl"></param>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal void AddPoints(Point3DList pl)
        {
            pList.AddRange(pl);
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override BoundaryPath Clone()
        {
            var clone = new BoundaryPathPoly();
            clone.pList.AddRange(pList);
            clone.Bulge = Bulge;
            clone.IsClose = IsClose;
            return clone;
        }

        #region IO Methods
        /// <summary>
        /// Writes the object data in the stream object of the <see cref="Export.DxfWriter"/> class.
        /// </summary>
        /// <param name="sw">An instance of the <see cref="System.IO.StreamWriter"/> class.</param>
        /// <param name="dw">An instance of the <see cref="Export.DxfWriter"/> class.</param>

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxf(StreamWriter sw, DxfWriter dw)
        {
            // The DXF group codes written here form a polyline boundary loop: 92 holds the path
            // type, 72 the bulge flag, 73 the closed flag, 93 the vertex count and 97 the count of
            // source objects, which is 0 here.
            dw.WriteIntValue(92, 2);
            if (Bulge)
            {
                dw.WriteIntValue(72, 1);
            }
            else
            {
                dw.WriteIntValue(72, 0);
            }
            if (IsClose)
            {
                dw.WriteIntValue(73, 1);
            }
            else
            {
                dw.WriteIntValue(73, 0);
            }

            // Drops any point closer than 1e-7 to the point kept just before it, so the 93 count
            // matches the vertices written.
            var h = 0.0000001;
            Point3DList norepeat = new Point3DList();
            for (int i = 0; i < this.pList.Count; i++)
            {
                bool trueOrFalse = norepeat.Count > 0 && norepeat[norepeat.Count - 1].Distance(this.pList[i]) < h;
                if (trueOrFalse == false) { norepeat.Add(this.pList[i]); }
            }

            dw.WriteIntValue(93, norepeat.Count);

            for (int i = 0; i < norepeat.Count; i++)
            {
                var tPt = norepeat[i];

                // Writes only X and Y; Z is dropped, and no bulge values are written, even when
                // the bulge flag is 1.
                dw.WriteDoubleValue(10, tPt.X);
                dw.WriteDoubleValue(20, tPt.Y);
            }
            dw.WriteIntValue(97, 0);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Dispose()
        {
            if (pList != null)
                pList.Clear();
            // After this the path can't be used again; any base member that reads pList will
            // throw.
            pList = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Serialize(BinaryWriter writer)
        {
            // A type tag goes first, then the version. Deserialize starts by reading the version,
            // so the caller must have read the tag already.
            writer.Write(Resources.StringTable.GetString2(20672));

            // Deserialize accepts only version 1; a change to the layout needs a new number and a
            // matching reader.
            int version = 1;
            writer.Write(version);

            writer.Write(Bulge);                //Write bulge
            writer.Write(IsClose);              //Write is close

            writer.Write(pList.Count);          //Write count of points
            for (int i = 0; i < pList.Count; i++)
            {
                // ReadVersion1 reads three doubles, x, y and z, for each point; Point3D.Serialize
                // must write exactly that.
                pList[i].Serialize(writer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    {
                        ReadVersion1(reader);
                    }
                    break;
                default:
                    {
                        throw new Exception(Resources.StringTable.GetString2(16));
                    }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            // Clears the list first so the loaded points replace the current ones instead of
            // adding to them.
            pList.Clear();

            Bulge = reader.ReadBoolean();
            IsClose = reader.ReadBoolean();

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                double x = reader.ReadDouble();
                double y = reader.ReadDouble();
                double z = reader.ReadDouble();

                pList.Add(new Point3D(x, y, z));
            }
        }
    }
}
