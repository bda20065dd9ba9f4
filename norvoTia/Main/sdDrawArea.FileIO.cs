using System.IO;
using System.Runtime.CompilerServices;

using norvoTia.DXF;
using norvoTia.View;

namespace norvoTia.Main
{
    public partial class sdDrawArea
    {
        /// <summary>
        /// Writes the drawing in the native format that OpenFile reads back through LoadFile. The
        /// leading 1 makes LoadFile pick ReadDocument, and everything after it is written in the
        /// order ReadDocument and its callees read it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteFile(string fileName)
        {
            Stream stream = File.Open(fileName, FileMode.Create);
            BinaryWriter binaryWriter = new BinaryWriter(stream);
            binaryWriter.Write(1);
            WriteDocument(binaryWriter);
            binaryWriter.Close();
            stream.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteDocument(BinaryWriter writer)
        {
            // The tables, in the order ReadTablesAndEntities reads them.
            LineTypes.Serialize(writer);
            Layers.WriteLayers(writer);
            TextStyles.SaveBinary(writer);
            FontBitmapList.WriteStyles(writer);
            DimStyles.Save(writer);
            TextureMng.Serialize(writer);
            HatchPatterns.Serialize(writer);
            Blocks.WriteBlocks(writer);
            MlineStyles.Serialize(writer);

            // The entity count, then each entity with its own type tag ahead of its data.
            writer.Write(Objects2.Count);
            for (int i = 0; i < Objects2.Count; i++)
            {
                Objects2[i].Serialize(writer);
            }

            // ReadDocumentSettings, ReadViewSettings and ReadDocument read these in turn; the
            // multiline styles are read a second time at the end.
            writer.Write(ActivePointSize);
            writer.Write(ActivePointStyle);
            ActiveView.Serialize(writer);
            BackgroundColor.SerializeColors(writer);
            MlineStyles.Serialize(writer);
        }

        /// <summary>
        /// Writes the drawing as a DXF file of the given version through the DXF exporter, which
        /// OpenFile reads back for a .dxf name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteDxf(string fileName, DXFVersion version)
        {
            new DxfImport.DxfEntityReader().ExportDrawing(fileName, this, version);
        }

        /// <summary>
        /// Gives the layout with this name, adding one through AddLayout when none has it yet, so
        /// the DXF reader always has a layout to fill from a layout block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdLayout GetLayout(string name)
        {
            for (int i = 0; i < Layouts.Count; i++)
            {
                sdLayout layout = Layouts[i] as sdLayout;
                if (layout != null && layout.Name == name)
                {
                    return layout;
                }
            }
            return AddLayout(name);
        }
    }
}
