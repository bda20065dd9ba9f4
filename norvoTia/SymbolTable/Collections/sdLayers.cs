/*
 * Keeps a drawing's layers in a Hashtable keyed by layer name, and adds a default layer in its
 * constructor and again in RemoveAll. Layers enter through the two Add overloads, which never
 * replace a layer already stored under that name. They also enter through CopyFrom and the binary
 * reader, which skip names already present. The same table feeds the versioned binary format, the
 * DXF layer table, name-sorted listings and purging. Purging flags every layer, lets each drawing
 * object call SetPurged(false), and then reports or removes the layers still flagged and not
 * plottable. LayerNameComparer supplies the name order used for sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using norvoTia;
using System.IO;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.Main;
using Comparers;

namespace norvoTia.SymbolTable.Collections
{
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class sdLayers
    {        
        /// <summary>
        /// Owning drawing area; it supplies the active line type for new layers, the background
        /// colour, the drawing objects checked by purging, and the table read by Find and
        /// ExportDxf.
        /// </summary>
        internal sdDrawArea drawArea;
        /// <summary>
        /// Maps each layer name to its sdLayer. Hashtable enumeration order is unspecified, so
        /// every loop below visits layers in no particular order unless it sorts them.
        /// </summary>
        Hashtable _layerList = null;

        [TypeConverter("ExpandableObjectConverter")]
        public Hashtable Layers
        {
            get { return _layerList; }
            set { _layerList = value; }
        }
        /// <summary>
        /// The Hashtable indexer returns null for a missing key, so an unknown name gives null
        /// rather than an exception; a value that isn't an sdLayer also gives null through the as
        /// cast.
        /// </summary>
        public sdLayer this[string name]
        {
            get
            {
                sdLayer obj = _layerList[name] as sdLayer;
                if (obj == null) return null;
                return obj;
            }
        }
        /// <summary>
        /// The default layer is added right away, so a freshly built collection is not empty.
        /// </summary>
        public sdLayers(sdDrawArea d)
        {
            _layerList = new Hashtable();
            drawArea = d;
            Add(Resources.StringTable.GetString2(3172));
        }
        /// <summary>
        /// Adds the other collection's layer objects themselves, not copies. Add skips names
        /// already present here and sets each added layer's parent to this collection.
        /// </summary>
        internal void CopyFrom(sdLayers a)
        {
            IDictionaryEnumerator ider = a._layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer b = ider.Value as sdLayer;
                Add(b);
            }
        }
        /// <summary>
        /// The Hashtable is keyed by name, so the index returned here is the layer's position in
        /// the table's enumeration order.
        /// </summary>
        internal int GetIndex(string LayerName)
        {
            int i = 0;
            IDictionaryEnumerator ider = _layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer L = ider.Value as sdLayer;
                if (L.Name == LayerName) return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Passes each layer's line colour to the background colour's ApplyContrastTo, in table
        /// order.
        /// </summary>
        internal void RefreshLineColors()
        {
            IDictionaryEnumerator ider = _layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer a = ider.Value as sdLayer;
                drawArea.BackgroundColor.ApplyContrastTo(a.LineColor);
            }
        }
        /// <summary>
        /// Layout is an int version (1), the layer count, then each layer's own serialized data;
        /// Deserialize reads the same order back.
        /// </summary>
        internal void WriteLayers(BinaryWriter writer)
        {
            const int version = 1;
            writer.Write(version);
            writer.Write(_layerList.Count);
            IDictionaryEnumerator ider = _layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer a = ider.Value as sdLayer;
                a.Serialize(writer);
            }
        }
        /// <summary>
        /// Only version 1 is known; any other value throws with a string-table message before any
        /// layer is read.
        /// </summary>
        internal virtual void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    Deserialize1(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }
        /// <summary>
        /// Layers are added to the existing table without clearing it, and a layer whose layerName
        /// is already a key is skipped. Any exception from the Hashtable add is swallowed so the
        /// remaining layers still load; an exception from sdLayer.Deserialize itself is not caught.
        /// </summary>
        private void Deserialize1(BinaryReader r)
        {
            int count = r.ReadInt32();
            for (
                 int i = 0; i < count; i++)
            {
                sdLayer Obj = new sdLayer(this);
                Obj.Deserialize(r);
                try
                {

                    if (_layerList.ContainsKey(Obj.layerName))
                    {
                        continue;
                    }
                    _layerList.Add(Obj.Name, Obj);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the DXF layer table: groups 0 and 2 open a table, 100 is a subclass marker and 70
        /// carries 1. The default-named layer is taken out of the table first so the loop doesn't
        /// write it again after it goes out ahead of the others, and it is put back with Add after
        /// the closing group 0.
        /// </summary>
        internal void ExportDxf(StreamWriter file, Export.DxfWriter writer)
        {
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10342));
            writer.WriteStringValue(2, Resources.StringTable.GetString2(10502));
            writer.NextEntityId();
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10380));
            writer.WriteIntValue(70, 1);
            sdLayer obj = drawArea.Layers.Layers[Resources.StringTable.GetString2(3172)] as sdLayer;
            Remove(obj);
            obj.ExportDxf(file, writer);
            IDictionaryEnumerator ider = _layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer a = ider.Value as sdLayer;
                a.ExportDxf(file, writer);
            }
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10422));
            Add(obj);
        }


        /// <summary>
        /// Returns a new list sorted ascending by name; the caller's list keeps its original order.
        /// </summary>
        internal List<sdLayer> SortByName(List<sdLayer> list)
        {
            List<sdLayer> sortList = new List<sdLayer>();
            int i = 0;
            for (i = 0; i < list.Count; i++)
            {
                sortList.Add(list[i]);
            }
            LayerNameComparer c = new LayerNameComparer();
            c.ascending = true;
            sortList.Sort(c);
            return sortList;
        }
        /// <summary>
        /// Snapshot of all layers sorted ascending by name; later changes to the table don't alter
        /// the returned list.
        /// </summary>
        public List<sdLayer> GetSortLayer()
        {
            List<sdLayer> arrLayer = new List<sdLayer>();
            IDictionaryEnumerator ider = _layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                arrLayer.Add(ider.Value as sdLayer);
            }

            LayerNameComparer c = new LayerNameComparer();
            c.ascending = true;
            arrLayer.Sort(c);
            return arrLayer;
        }
        /// <summary>
        /// Returns the existing layer when the name is taken, so a caller can't tell a new layer
        /// from an old one. A new layer takes the draw area's active line type.
        /// </summary>
        public sdLayer Add(string name)
        {
            sdLayer obj = _layerList[name] as sdLayer;
            if (obj != null) return obj;
            obj = new sdLayer(this);
            obj.layerName = name;
            obj.LineTypeStr = drawArea.ActiveLineTypeStr;
            _layerList.Add(name, obj);
            return obj;
        }
        /// <summary>
        /// Unlike Add(string), a duplicate name returns false and leaves the passed layer's parent
        /// unchanged.
        /// </summary>
        public Boolean Add(sdLayer pObj)
        {
            sdLayer obj = _layerList[pObj.Name] as sdLayer;
            if (obj != null) return false;
            _layerList.Add(pObj.Name, pObj);
            pObj.parent = this;
            return true;
        }
        /// <summary>
        /// Clears without releasing the layers, then restores the default layer.
        /// </summary>
        public void RemoveAll()
        {
            _layerList.Clear();
            Add(Resources.StringTable.GetString2(3172));
        }
        /// <summary>
        /// Removes by layerName and returns true even when no such key existed, because
        /// Hashtable.Remove ignores missing keys.
        /// </summary>
        public Boolean Remove(sdLayer pL)
        {
            _layerList.Remove(pL.layerName);
            return true;
        }
        /// <summary>
        /// Reads through the draw area's Layers table rather than this instance's field, and
        /// returns null when the name is absent.
        /// </summary>
        public sdLayer Find(string name)
        {
            sdLayer obj = drawArea.Layers.Layers[name] as sdLayer;
            if (obj != null) return obj;
            return null;
        }

        /// <summary>
        /// Releases every layer before clearing; unlike RemoveAll, it does not add the default
        /// layer back.
        /// </summary>
        internal void ClearAll()
        {
            DisposeLayers();
            _layerList.Clear();
        }
        /// <summary>
        /// Also replaces the emptied table with a new Hashtable, still without a default layer.
        /// </summary>
        internal void ResetLayers()
        {
            ClearAll();
            _layerList = new Hashtable();
        }
        internal void DisposeLayers()
        {
            IDictionaryEnumerator ider = _layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer lyr = ider.Value as sdLayer;
                lyr.Release();
            }
        }
        /// <summary>
        /// Runs in three passes: flag every layer as Purged, let each object in drawArea.Objects2
        /// run SetPurged(false), then put layers still flagged and not plottable in canPurge and
        /// the rest in cantPurge. Both lists come back sorted ascending by name. The Purged flags
        /// stay as set here after the method returns.
        /// </summary>
        public void PurgeElement(out System.Collections.ArrayList canPurge, out System.Collections.ArrayList cantPurge)
        {
            canPurge = new ArrayList();
            cantPurge = new ArrayList();
            List<sdLayer> canPurgeList = new List<sdLayer>();
            List<sdLayer> cantPurgeList = new List<sdLayer>();
            IDictionaryEnumerator ider = _layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer ly = ider.Value as sdLayer;
                ly.Purged = true;
            }
            foreach (sdBase o in drawArea.Objects2)
            {
                o.SetPurged(false);
            }
            ider = _layerList.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer a = ider.Value as sdLayer;
                if (a.Purged && !a.isPlottable)
                {
                    canPurgeList.Add(a);
                }
                else cantPurgeList.Add(a);
            }
            //소팅한다.     
            canPurgeList = SortByName(canPurgeList);
            cantPurgeList = SortByName(cantPurgeList);
            int i;
            for (i = 0; i < canPurgeList.Count; i++)
            {
                canPurge.Add(canPurgeList[i]);
            }
            for (i = 0; i < cantPurgeList.Count; i++)
            {
                cantPurge.Add(cantPurgeList[i]);
            }
        }
        /// <summary>
        /// Removes from the table each layer that PurgeElement found purgeable and returns those
        /// layers; the cantPurge list is discarded.
        /// </summary>
        public System.Collections.ArrayList Purge()
        {
            System.Collections.ArrayList canPurge, cantPurge;
            PurgeElement(out canPurge, out cantPurge);
            for (int i = 0; i < canPurge.Count; i++)
            {
                _layerList.Remove((canPurge[i] as sdLayer).layerName);
            }
            return canPurge;
        }

    }
}

namespace Comparers
{
    /// <summary>
    /// Orders layers by Name. ascending defaults to false, which reverses the order, so the sorts
    /// above set it to true.
    /// </summary>
    internal class LayerNameComparer : System.Collections.Generic.IComparer<norvoTia.SymbolTable.sdLayer>
    {
        public Boolean ascending = false;
        #region IComparer<sdLayer> Members

        int System.Collections.Generic.IComparer<norvoTia.SymbolTable.sdLayer>.Compare(norvoTia.SymbolTable.sdLayer a, norvoTia.SymbolTable.sdLayer b)
        {
            // CompareTo may return any signed int, so it is mapped to -1, 0 or 1. Example: for
            // names A and B, t is negative, so ascending returns -1 and descending returns 1.
            int t = a.Name.CompareTo(b.Name);
            if (ascending)
            {
                if (t > 0) return 1;
                else if (t == 0) return 0;
                else return -1;
            }
            else
            {
                if (t < 0) return 1;
                else if (t == 0) return 0;
                else return -1;
            }
        }

        #endregion
    }
}
