/*
 * Describes a named line type: a dash pattern of doubles, a scale, comments, a ByType mode and an
 * optional owner. The ByLineType setter can pull a line type from the owning block, from an insert
 * that contains the owner, or from the owner's layer. Serialize and Deserialize write and read a
 * versioned binary record in one fixed field order. ExportText writes a DXF line type record
 * through both a text writer and a DxfWriter. Clone and CopyFrom make copies whose pattern arrays
 * are independent of the source, and Counter counts constructor calls across all instances.
 */
using System;
using System.IO;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Constants;
using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.Main;
using Export;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace norvoTia.SymbolTable
{
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class sdLineType : IDisposable, ILineType
    {
        /// <summary>
        /// Each constructor adds one, and nothing here subtracts, so Dispose does not lower it.
        /// </summary>
        public static int Counter;

        internal string DisplayName;
        private ByType byLineType;
        internal object Owner;
        /// <summary>
        /// Public field shared with the LinePattern property, which returns this same array, so
        /// changing an element changes this line type.
        /// </summary>
        public double[] linePattern;
        internal double Scale;
        private string comments;
        internal bool IsEnabled;
        internal bool IsAdaptive;

        #region source

        public ByType ByLineType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return byLineType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The value is stored first, so it stays set even if no branch below applies.
                byLineType = value;
                if (value == ByType.ByBlock)
                {
                    if (Owner is sdBlock)
                    {
                        sdBlock block = Owner as sdBlock;
                        sdLineType blockLineType = block.LineTypePtr;
                        block.SetLineTypeAndRefresh(blockLineType);
                        return;
                    }
                    else if (Owner is sdBase)
                    {
                        sdBase entity = Owner as sdBase;
                        // An entity takes its line type from a parent that is an sdInsert; any
                        // other parent leaves the entity as it is.
                        sdInsert insert = entity.parentObject as sdInsert;
                        if (insert != null)
                        {
                            entity.LineTypePtr = insert.LineTypePtr;
                            return;
                        }
                    }
                }
                else if (value == ByType.ByLayer)
                {
                    if (Owner is sdBlock)
                    {
                        sdBlock block = Owner as sdBlock;
                        block.SetLineTypeAndRefresh(block.LineTypePtr);
                        return;
                    }
                    else if (Owner is sdBase)
                    {
                        sdBase entity = Owner as sdBase;
                        // Requires the entity to have a layer, since LayerPtr is dereferenced.
                        // CopyFrom takes the layer's pattern, name, scale and comments, but not
                        // its mode, owner or adaptive flag.
                        this.CopyFrom(entity.LayerPtr.LineType);
                        return;
                    }
                }
            }
        }
        public int GetDashNum
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A null pattern counts as zero dashes, the same as an empty array.
                if (linePattern == null)
                    return 0;
                return linePattern.Length;
            }
        }
        public double[] LinePattern
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return linePattern; }
        }
        public String Comments
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return comments; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { comments = value; }
        }
        public String Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DisplayName; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdLineType()
        {
            Scale = 1;
            comments = "";
            DisplayName = "";
            // A line type built this way has an empty name and no owner. The other two
            // constructors take the name from the string table.
            Counter++;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdLineType(object la)
        {
            Scale = 1;
            comments = "";
            Owner = la;
            DisplayName = Resources.StringTable.GetString2(20038);
            Counter++;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdLineType(object la, double[] d)
        {
            Scale = 1;
            comments = "";
            Owner = la;
            DisplayName = Resources.StringTable.GetString2(20038);
            // Keeps the caller's array without copying, so later changes by the caller show up
            // here.
            linePattern = d;
            Counter++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdLineType()
        {
            LicenseManager.Validate(typeof(sdLineType));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Serialize(BinaryWriter writer)
        {
            int version = 1;
            writer.Write(version);
            writer.Write(DisplayName);
            // The field order must match ReadVersion1: version, name, mode as a short, scale,
            // comments, dash count and dashes, then the adaptive flag. Owner and IsEnabled are not
            // stored.
            writer.Write((short)byLineType);
            writer.Write(Scale);
            writer.Write(comments);
            if (linePattern != null)
            {
                writer.Write(linePattern.Length);
                for (int i = 0; i < linePattern.Length; i++)
                {
                    writer.Write(linePattern[i]);
                }
            }
            else
            {
                // A null pattern is written as count 0. ReadVersion1 only builds an array when the
                // count is positive, so both null and empty patterns read back as null.
                writer.Write(0);
            }
            writer.Write(IsAdaptive);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    ReadVersion1(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            DisplayName = reader.ReadString();
            // Assigned through the property, so its owner-dependent side effects run in the middle
            // of the read. The scale, comments and any non-empty pattern read afterwards replace
            // whatever the setter copied.
            ByLineType = (ByType)(int)reader.ReadInt16();
            Scale = reader.ReadDouble();
            comments = reader.ReadString();
            int j = reader.ReadInt32();
            if (j > 0)
            {
                Stream stream = reader.BaseStream;
                // On a seekable stream the count is checked against the bytes left before
                // allocating. With 40 bytes remaining at most 5 doubles fit, so a count of 6
                // throws. A zero or negative count means no pattern.
                if (stream.CanSeek && j > (stream.Length - stream.Position) / sizeof(double))
                {
                    throw new Exception(Resources.StringTable.GetString2(16));
                }
                linePattern = new double[j];
                for (int i = 0; i < j; i++)
                {
                    linePattern[i] = reader.ReadDouble();
                }
            }
            IsAdaptive = reader.ReadBoolean();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExportText(StreamWriter writer, DxfWriter dxfWriter)
        {
            // The total pattern length is the sum of absolute dash values; for {0.5, -0.25} it is
            // 0.75.
            double asumpattern = 0;
            int i;
            if (linePattern != null)
            {
                for (i = 0; i < linePattern.Length; i++)
                {
                    asumpattern += Math.Abs(linePattern[i]);
                }
            }

            writer.WriteLine(Resources.StringTable.GetString2(3172));
            writer.WriteLine(Resources.StringTable.GetString2(10516));
            dxfWriter.NextEntityId();
            // The group code 100 entries go through dxfWriter, after it has advanced the entity id
            // with NextEntityId.
            dxfWriter.WriteStringValue(0x64, Resources.StringTable.GetString2(10530));
            dxfWriter.WriteStringValue(0x64, Resources.StringTable.GetString2(10576));
            writer.WriteLine(Resources.StringTable.GetString2(10978));
            writer.WriteLine(DisplayName);
            writer.WriteLine(Resources.StringTable.GetString2(10414));
            writer.WriteLine(Resources.StringTable.GetString2(3172));
            writer.WriteLine(Resources.StringTable.GetString2(10984));
            writer.WriteLine(comments);
            writer.WriteLine(Resources.StringTable.GetString2(11336));
            writer.WriteLine(Resources.StringTable.GetString2(10644));
            writer.WriteLine(Resources.StringTable.GetString2(11344));
            if (linePattern != null)
            {
                writer.WriteLine(linePattern.Length.ToString());
            }
            else
            {
                // Without a pattern, a string table entry is written where the dash count would
                // go, and the dash loop below writes nothing.
                writer.WriteLine(Resources.StringTable.GetString2(10652));
            }
            writer.WriteLine(Resources.StringTable.GetString2(11260));
            // InvariantCulture keeps a decimal point in the output whatever the current culture,
            // so 0.75 is written rather than 0,75.
            writer.WriteLine(asumpattern.ToString(CultureInfo.InvariantCulture));
            if (linePattern != null)
            {
                for (i = 0; i < linePattern.Length; i++)
                {
                    writer.WriteLine(Resources.StringTable.GetString2(11352));
                    writer.WriteLine(linePattern[i].ToString(CultureInfo.InvariantCulture));
                    // Each dash is followed by a group 74 entry with value 0, written through
                    // dxfWriter.
                    dxfWriter.WriteIntValue(0x4a, 0);
                }
            }
        }
        #endregion

        /// <summary>
        /// 获取拷贝
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdLineType Clone()
        {
            // The parameterless constructor leaves the copy without an owner, and CopyFrom does
            // not carry over ByLineType, IsAdaptive or IsEnabled.
            sdLineType lt = new sdLineType();
            lt.CopyFrom(this);
            return lt;
        }
        /// <summary>
        /// 拷贝线型的属性
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CopyFrom(sdLineType source)
        {
            // A null source leaves every field unchanged.
            if (source != null)
            {
                if (source.linePattern != null)
                {
                    // Elements are copied into a new array, so later changes to either pattern do
                    // not affect the other.
                    this.linePattern = new double[source.linePattern.Length];
                    for (int i = 0; i < source.linePattern.Length; i++)
                    {
                        this.linePattern[i] = source.linePattern[i];
                    }
                }
                else
                {
                    this.linePattern = null;
                }
                this.comments = source.Comments;
                this.DisplayName = source.Name;
                this.Scale = source.Scale;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NotifyOwnerChanged(object owner)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Refresh()
        {
           
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsOwnedBy(object owner)
        {
            return false;
        }
        /// <summary>
        /// 设置指定位置的线型
        /// </summary>
        /// <param name="index"></param>
        /// <param name="v"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDashAt(int index, double v)
        {
            // A null pattern or an index outside 0 to Length-1 is ignored silently; with three
            // dashes, index 3 changes nothing.
            if (this.linePattern == null || (index < 0) || (index >= this.linePattern.Length))
            {
                return;
            }
            this.linePattern[index] = v;
        }
        
        #region IDisposable 成员

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Clearing the pattern makes GetDashNum return 0 afterwards; the static Counter is not
            // affected.
            Owner = null;
            linePattern = null;
        }

        #endregion
        #region ILineType 成员
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadPattern(double[] d)
        {
            // Stores the caller's array by reference, as the two-argument constructor does.
            this.linePattern = d;
        }

        #endregion
    }
}
