/*
 * Holds one texture's data: its source path, a name string, a size, edge clamping, a cube-map
 * flag, its ID and the images that use it. Edits to the path or clamping go through the owning
 * sdTextureManager's ReplaceTexture. After a path change succeeds, each linked image is
 * re-initialized. The texture is also written out as a DXF object and stored in a versioned binary
 * form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using norvoTia.Constants;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.SymbolTable.Collections;
using Export;
using Licensing3;
using Resources;
namespace norvoTia.SymbolTable
{
    /// <summary>
    /// The static constructor checks the licence through this provider before the type is first
    /// used, so a failed check stops every instance from being created.
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdTextureItem 
    {
        /// <summary>
        /// Written as the DXF handle (group 5) in WriteDxf.
        /// </summary>
        internal int handle;

        internal int version;

        /// <summary>
        /// Always holds a single element, and ID reads and writes slot 0.
        /// </summary>
        public int[] Ids;

        /// <summary>
        /// Images linked to this texture; ChangePath re-initializes them and WriteDxf lists their
        /// handles as reactors.
        /// </summary>
        internal List<norvoTia.Objects.sdImage> Images= new List<Objects.sdImage>();
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdTextureItem(sdTextureManager tex)
        {
            Ids = new int[1];

            // Starts the name as an empty string rather than null, because Serialize writes it
            // with BinaryWriter.Write(string), which throws on null.
            SetName("");

            Ids[0] = 0;

            _texture = tex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdTextureItem()
        {
            LicenseManager.Validate(typeof(sdTextureItem));
        }


        private sdTextureManager _texture;
        
        private string _path;
       
        private string _thumbnailPath;
        
        internal bool clampEdge = true;

        private bool _isCubeMap;

        public bool IsCubeMap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return _isCubeMap; }
            [MethodImpl(MethodImplOptions.NoInlining)]set { _isCubeMap = value; }
        }

        public int ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return Ids[0]; }
            [MethodImpl(MethodImplOptions.NoInlining)]set { Ids[0] = value; }
        }

        public bool ClampEdge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return clampEdge; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {
                clampEdge = value;
                // Reloads the texture right away through the manager, passing the current Path, so
                // the new clamp mode takes effect.
                RefreshTexture();
            }
        }

        public string Path
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return _path; }
            [MethodImpl(MethodImplOptions.NoInlining)]set { _path = value; }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetName()
        {
            // Returns the string stored in _thumbnailPath, which Serialize writes second, after
            // Path.
            return _thumbnailPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetName(string value)
        {
            _thumbnailPath = value;
        }

        internal double width;
        
        internal double height;
        
        public double Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return width; }
            [MethodImpl(MethodImplOptions.NoInlining)]set { width = value; }
        }
        
        public double Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return height; }
            [MethodImpl(MethodImplOptions.NoInlining)]set { height = value; }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RefreshTexture()
        {
            this._texture.ReplaceTexture(this, this.Path, this.clampEdge);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ChangePath(string path)
        {
            // Images are updated only when the manager reports a successful replacement; on
            // failure they are left as they were and false is returned.
            if (_texture.ReplaceTexture(this, path, clampEdge))
            {
               
                for (int i = 0; i < Images.Count; i++)
                {
                    Images[i].InitializeTexture(this, Images[i].ocsPoints[3], Width,
                        Images[i].document, false, Width, Height);
                }
                return true;
            }
            return false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteDxf(StreamWriter wolfWriter, DxfWriter writer, int refID)
        {
            writer.WriteStringValue(0, StringTable.GetString2(14302));
            writer.WriteIntegerCode(5, handle);
            // The two group-102 strings open and close the reactor list: the owner refID comes
            // first, then one group 330 per linked image.
            writer.WriteStringValue(102, StringTable.GetString2(10814));
            writer.WriteIntegerCode(330, refID);

            foreach (norvoTia.Objects.sdImage image in Images)
            {
                writer.WriteIntegerCode(330, image.HandleId);
            }

            writer.WriteStringValue(102, StringTable.GetString2(10852));

            // After the reactor list, group 330 repeats refID as the owner pointer, and group 100
            // marks the subclass.
            writer.WriteIntegerCode(330, refID);
            writer.WriteStringValue(100, StringTable.GetString2(14322));
            writer.WriteIntValue(90, 0);
            writer.WriteStringValue(1, this.Path);
            // Width goes to group 10 and Height to group 20, in that order.
            writer.WriteDoubleValue(10, this.Width);
            writer.WriteDoubleValue(20, this.Height);
            // Group codes 11 and 21 and the flags 280 and 281 are always written with these same
            // values, whatever the texture's state.
            writer.WriteDoubleValue(11, 0.127);
            writer.WriteDoubleValue(21, 0.127);
            writer.WriteIntValue(280, 1);
            writer.WriteIntValue(281, 5);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Serialize(BinaryWriter writer)
        {
            // Serialize always writes format 2, so Deserialize's case 2 must read the same fields
            // in the same order: path, name, width, height, clamp, cube map.
            int version = 2;

            writer.Write(version);

            writer.Write(this.Path);

            writer.Write(GetName());

            writer.Write((double)this.Width);

            writer.Write((double)this.Height);

            writer.Write(this.clampEdge);

            writer.Write(this._isCubeMap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();

            switch (version)
            {
                case 1:
                    // Format 1 holds only path, name and size, so clampEdge and _isCubeMap keep
                    // whatever values this instance already had.
                    this.ReadVersion1(reader);
                    break;

                case 2:
                    this.Path = reader.ReadString();

                    this._thumbnailPath = reader.ReadString();

                    // Sets the backing fields directly, so no texture refresh is triggered while
                    // loading.
                    this.width = reader.ReadDouble();

                    this.height = reader.ReadDouble();

                    this.clampEdge = reader.ReadBoolean();

                    this._isCubeMap = reader.ReadBoolean();
                    break;

                default:
                    // Any format number other than 1 or 2 stops loading with an exception, and no
                    // fields after the version number are read.
                    throw new Exception(StringTable.GetString2(16));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            this.Path = reader.ReadString();

            this._thumbnailPath = reader.ReadString();

            this.width = reader.ReadDouble();

            this.height = reader.ReadDouble();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ClearImages()
        {
            // Only unlinks the images from this texture, leaving the images themselves untouched,
            // so later path changes and DXF reactor lists skip them.
            this.Images.Clear();
        }
    }
}
