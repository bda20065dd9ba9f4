/*
 * Holds one element of a multi-element line style: an offset, a color and a line type. The
 * constructor gives every instance a white color and an empty line type, so the writing methods
 * can dereference both fields until Dispose sets them to null. Serialize and Deserialize form a
 * versioned binary round trip in a fixed field order. WriteDxf emits the same three properties as
 * DXF group codes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using norvoTia.Interface;

using norvoTia.Constants;
using System.IO;
using norvoTia.SymbolTable;
using System.Drawing.Drawing2D;
using norvoTia.Objects;
using System.Drawing.Imaging;
using System.Drawing.Text;
using norvoTia.Main;
using Export;
using System.Runtime.CompilerServices;

namespace norvoTia.SymbolTable
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class MElemProperty
    {
        private double elemOffset;
        private norvoTia.Professional.Misc.sdColor elemColor;
        private sdLineType elemLineType;

        public double ElemOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return elemOffset;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                elemOffset = value;
            }
        }
        public norvoTia.Professional.Misc.sdColor ElemColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return elemColor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                elemColor = value;
            }
        }
        public sdLineType ElemLineType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return elemLineType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                elemLineType = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MElemProperty()
        {
            // The color is created with this object as its owner; Dispose detaches it again
            // through ClearOwner.
            elemColor = new norvoTia.Professional.Misc.sdColor(this);
            elemColor.RGBColor = System.Drawing.Color.White;
            elemLineType = new sdLineType();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static MElemProperty()
        {
            LicenseManager.Validate(typeof(MElemProperty));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            if (elemLineType != null)
            {
                elemLineType.Dispose();
            }
            // After this, Serialize and WriteDxf must not be called, since both dereference
            // elemColor and elemLineType.
            elemLineType = null;
            if (elemColor != null)
            {
                elemColor.ClearOwner();
            }
            elemColor = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteDxf(StreamWriter writer, DxfWriter dxfWriter, sdDrawArea drawingdata)
        {
            // Group 49 carries the element offset and is written before the color and line type
            // entries.
            dxfWriter.WriteDoubleValue(0x31, elemOffset);
            // DXF color 256 means by layer and 0 means by block. Only an explicit color is
            // converted to a palette index, using the drawing's data.
            if (elemColor.ByColor == ByType.ByLayer)
            {
                dxfWriter.WriteIntValue(0x3e, 0x100);
            }
            else if (elemColor.ByColor == ByType.ByBlock)
            {
                dxfWriter.WriteIntValue(0x3e, 0);
            }
            else
            {
                dxfWriter.WriteIntValue(0x3e, DxfImport.DxfEntityReader.GetColorIndex(elemColor.RGBColor, drawingdata));
            }
            // The line type name written here comes from a string table entry, not from
            // elemLineType.
            dxfWriter.WriteStringValue(6, Resources.StringTable.GetString2(16132));
        }

        #region source
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Serialize(BinaryWriter writer)
        {
            // The format is an int version, the double offset, then the color and line type
            // blocks. ReadVersion1 reads them back in exactly this order.
            int version = 1;
            writer.Write(version);

            writer.Write(elemOffset);
            elemColor.Serialize(writer);
            elemLineType.Serialize(writer);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    ReadVersion1(reader);
                    break;
                default:
                    // Any version other than 1 is rejected with an exception before any field is
                    // changed.
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            elemOffset = reader.ReadDouble();
            // Fresh objects replace the current color and line type before reading, so nothing of
            // the old values survives. The new color again gets this object as its owner.
            elemColor = new norvoTia.Professional.Misc.sdColor(this);
            elemColor.Deserialize(reader);
            elemLineType = new sdLineType();
            elemLineType.Deserialize(reader);
        }
        #endregion
    }
}
