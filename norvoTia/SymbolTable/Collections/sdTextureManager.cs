/*
 * Keeps the textures used by one draw area as a list of items, loading each image through that
 * area's renderer and reusing an existing item when the same path is added again. Each method that
 * calls the renderer first calls MakeCurrent on it. Items record the renderer id, image size, path
 * and flags. They can be reloaded, replaced, removed or released. For DXF output, SetFilterNo
 * assigns handles that WriteNameTable then writes. The list is saved to a versioned binary format,
 * and reading it back reloads each image whose file still exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using norvoTia.External.Rendering;
using Licensing3;
using norvoTia.Main;
using Export;
using Resources;

namespace norvoTia.SymbolTable.Collections
{
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdTextureManager
    {
        /// <summary>
        /// Backing list returned by Items; Reset swaps in a new instance, so earlier references to
        /// Items stop seeing later changes.
        /// </summary>
        internal List<sdTextureItem> textureItems;
        /// <summary>
        /// Draw area whose renderer loads and frees the texture data.
        /// </summary>
        internal sdDrawArea m_DrawArea;
        public List<sdTextureItem> Items
        {
            get
            {
                return textureItems;
            }
        }
        /// <summary>
        /// Runs once before first use; LicenseManager.Validate throws when no valid license is
        /// found, which blocks use of the type.
        /// </summary>
        static sdTextureManager()
        {
            LicenseManager.Validate(typeof(sdTextureManager));
        }
        public sdTextureManager(sdDrawArea d)
        {
            textureItems = new List<sdTextureItem>();
            m_DrawArea = d;
        }
        public sdTextureItem Add(string path)
        {
            return Add(path, false, false);
        }
        /// <summary>
        /// A path already in the list returns its existing item, and this call's flags are ignored:
        /// Add("a.png", true, false) after Add("a.png") returns the first item with clampEdge
        /// false. Returns null when the renderer gives an id of zero or less, and nothing is added.
        /// </summary>
        public sdTextureItem Add(string path, bool clamp, bool CubeMap)
        {
            sdTextureItem item = Find(path);
            if (item != null)
            {
                return item;
            }
            m_DrawArea.Renderer.MakeCurrent();
            TextureProperty prop = new TextureProperty();
            int id = m_DrawArea.Renderer.LoadTextures(path, prop, clamp, CubeMap);
            if (id > 0)
            {
                sdTextureItem t = new sdTextureItem(this);
                t.Path = path;
                t.clampEdge = clamp;
                t.IsCubeMap = CubeMap;
                t.ID = id;
                t.Width = prop.Width;
                t.Height = prop.Height;
                Items.Add(t);
                return t;
            }
            return null;
        }
        /// <summary>
        /// Linear scan with exact string comparison, so paths that differ only in case or
        /// separators count as different; returns the first match.
        /// </summary>
        public sdTextureItem Find(string path)
        {
            foreach (sdTextureItem t in Items)
            {
                if (t.Path == path)
                {
                    return t;
                }
            }
            return null;
        }
        public void Remove(sdTextureItem item)
        {
            m_DrawArea.Renderer.MakeCurrent();
            // Frees the texture by the first entry of Ids, passed by ref so the renderer can
            // update it.
            m_DrawArea.Renderer.RemoveTexture(ref item.Ids[0]);
            Items.Remove(item);
        }
        public void RemoveAll()
        {
            m_DrawArea.Renderer.MakeCurrent();
            m_DrawArea.Renderer.RemoveAllTexture();
            Items.Clear();
        }
        /// <summary>
        /// Loads every item again from its stored path, storing the new id and size even when the
        /// id is zero or less.
        /// </summary>
        public void Reloadtexture()
        {
            m_DrawArea.Renderer.MakeCurrent();
            foreach (sdTextureItem item in Items)
            {
                TextureProperty prop = new TextureProperty();
                item.ID = m_DrawArea.Renderer.LoadTextures(item.Path, prop,item.IsCubeMap);
                item.Width = prop.Width;
                item.Height = prop.Height;
            }
        }
        /// <summary>
        /// The new image is loaded before the old texture is freed, so a failed load leaves the
        /// item unchanged and returns false.
        /// </summary>
        internal bool ReplaceTexture(sdTextureItem texture, string Path,bool CubeMap)
        {
            m_DrawArea.Renderer.MakeCurrent();
            TextureProperty prop = new TextureProperty();
            int id = m_DrawArea.Renderer.LoadTextures(Path, prop, CubeMap);
            if(id > 0)
            {
                m_DrawArea.Renderer.RemoveTexture(ref texture.Ids[0]);
                texture.Path = Path;
                texture.ID = id;
                texture.Width = prop.Width;
                texture.Height = prop.Height;
                return true;
            }
            return false;
        }
        internal void SaveItems(StreamWriter sw, DxfWriter DXF, int HEndsec)
        {
            foreach (sdTextureItem item in Items)
            {
                item.WriteDxf(sw, DXF, HEndsec);
            }
        }
        /// <summary>
        /// Gives consecutive handles and leaves filter one past the last: starting at 100 with
        /// three items gives 100, 101, 102 and filter 103. Call before WriteNameTable, which writes
        /// these handles.
        /// </summary>
        internal void SetFilterNo(ref int filter)
        {
            foreach (sdTextureItem item in Items)
            {
                item.handle = filter++;
            }
        }
        internal void WriteNameTable(StreamWriter sw, DxfWriter DXF, int HEndsec)
        {
            // Writes nothing at all when there are no items.
            if (Items.Count ==0) return;
            DXF.WriteStringValue(0, StringTable.GetString2(10790));
            DXF.WriteIntegerCode(5, HEndsec);
            DXF.WriteStringValue(102, StringTable.GetString2(10814));
            DXF.WriteStringValue(330, StringTable.GetString2(10846));
            DXF.WriteStringValue(102, StringTable.GetString2(10852));
            DXF.WriteStringValue(330, StringTable.GetString2(10846));
            DXF.WriteStringValue(100, StringTable.GetString2(10858));
            DXF.WriteIntValue(281, 1);

            foreach(sdTextureItem item in Items)
            {
                // Each entry is the file name without extension (group 3), e.g. "tex/wood.png"
                // gives "wood", followed by the item's handle (group 350).
                DXF.WriteStringValue(3,Path.GetFileNameWithoutExtension(item.Path));
                DXF.WriteIntegerCode(350,item.handle);
            }

        }
        /// <summary>
        /// Layout: int version 1, int item count, then each item's own data.
        /// </summary>
        internal void Serialize(BinaryWriter writer)
        {
            int version = 1;
            writer.Write(version);
            writer.Write(Items.Count);
            foreach (sdTextureItem t in Items)
            {
                t.Serialize(writer);
            }
        }
        internal virtual void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    InternalDeserialize1(reader);
                    break;
                default:
                    // Any version other than 1 throws.
                    throw new Exception(StringTable.GetString2(16));
            }
        }
        private void InternalDeserialize1(BinaryReader reader)
        {
            m_DrawArea.Renderer.MakeCurrent();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {              
                sdTextureItem t = new sdTextureItem(this);
                t.Deserialize(reader);

                // Items whose file is missing are kept without loading, so their path is still
                // written on the next save. Items whose file exists are loaded and kept only when
                // the returned id is zero or more.
                if (File.Exists(t.Path) == false)
                {
                    Items.Add(t);
                }
                else
                {
                    TextureProperty prop = new TextureProperty();
                    t.ID = m_DrawArea.Renderer.LoadTextures(t.Path, prop,t.IsCubeMap);
                    t.Width = prop.Width;
                    t.Height = prop.Height;
                    if (t.ID >= 0)
                    {
                        Items.Add(t);
                    }
                }
            }
        }
        internal void ReleaseItems()
        {
            for (int x = 0; x < Items.Count; x++)
            {
                sdTextureItem t = Items[x];
                // Releases each item's image data before the list is emptied.
                t.ClearImages();
                t = null;
            }
            Items.Clear();
        }
        internal void Reset()
        {
            ReleaseItems();
            textureItems = new List<sdTextureItem>();
        }
    }
}
