/*
 * Holds a drawing's line types in a List whose order sets index lookups, purge order and output
 * order. Entries come from pattern text files, where LoadPattern replaces the whole list once at
 * least one definition parses. Others come from the Add overloads, CopyFrom and a versioned binary
 * stream. Name lookups go through IndexOfName, an exact match that returns the first hit. Purging
 * resets flags on every line type, object and layer, then splits the line types into purgeable and
 * kept lists. The same list is written to binary and to a DXF line type table.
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

namespace norvoTia.SymbolTable.Collections
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class sdLineTypes
    {
        /// <summary>
        /// Entries added through Add keep names unique through IndexOfName; LoadPattern and
        /// Deserialize1 append without that check.
        /// </summary>
        List<sdLineType> _TypeList = null;
        sdDrawArea _draw;
        [TypeConverter("ExpandableObjectConverter")]
        public List<sdLineType> LineTypeList
        {
            get { return _TypeList; }
            set { _TypeList = value; }
        }
        public sdLineType this[string name]
        {
            get
            {
                sdLineType obj = Find(name);
                if (obj == null) return null;
                return obj;
            }
        }
        /// <summary>
        /// List indexer: an index outside 0..Count-1 throws ArgumentOutOfRangeException instead of
        /// returning null.
        /// </summary>
        public sdLineType this[int index]
        {
            get
            {
                sdLineType obj = _TypeList[index];
                if (obj == null) return null;
                return obj;
            }
        }
        public sdLineTypes(sdDrawArea d)
        {
            _TypeList = new List<sdLineType>();
            _draw = d;
        }
        internal void Render(norvoTia.External.Rendering.IRenderer R)
        {
            for (int i = 0; i < _TypeList.Count; i++)
            {
                sdLineType LT = _TypeList[i];
            }
        }

        /// <summary>
        /// Linear scan with an exact, case-sensitive match on Name; returns the first matching
        /// position or -1.
        /// </summary>
        internal int IndexOfName(string LineTypeName)
        {
            for (int i = 0; i < _TypeList.Count; i++)
            {
                sdLineType L = _TypeList[i];
                if (L.Name == LineTypeName) return i;
            }
            return -1;
        }


        /// <summary>
        /// Each definition spans two lines. The header starts with the string-table prefix and is
        /// split on the delimiter characters into at most 20 fields; the following line holds the
        /// pattern numbers. The header's first field without its first character becomes
        /// DisplayName, and the remaining fields are joined without delimiters into Comments. A
        /// header on the last line ends reading, and a header whose next line yields no numbers is
        /// dropped.
        /// </summary>
        public void LoadPattern(string filename)
        {
            List<sdLineType> arrLT = new List<sdLineType>();
            string delimStr = Resources.StringTable.GetString2(78);
            char[] delimiter = delimStr.ToCharArray();
            string[] split = null;
            using (StreamReader objReader = new StreamReader(filename))
            {
                String Line = "";
                sdLineType LT = null;
                while ((Line = objReader.ReadLine()) != null)
                {
                    if (Line.StartsWith(Resources.StringTable.GetString2(10496)))
                    {

                        split = Line.Split(delimiter, 20);
                        char[] cNa = new Char[split[0].Length - 1];
                        cNa = split[0].ToCharArray(1, split[0].Length - 1);
                        LT = new sdLineType();
                        LT.DisplayName = new string(cNa);
                        string CT = "";
                        for (int i = 1; i < split.Length; i++)
                        {
                            CT += split[i];
                        }
                        LT.Comments = CT;
                        Line = objReader.ReadLine();
                        if (Line == null) break;
                        List<double> ap = Parserdbl(Line);
                        if (ap.Count > 0)
                        {
                            LT.LoadPattern(ap.ToArray());
                            arrLT.Add(LT);
                        }
                    }
                }
            }
            // The current list is replaced only when at least one definition was read, so a file
            // with none leaves the existing line types in place.
            if (arrLT.Count > 0)
            {
                _TypeList.Clear();
                _TypeList.AddRange(arrLT);
            }
        }
        /// <summary>
        /// Splits the line like the header, skips the first field and parses the rest as doubles in
        /// the current culture. A single unparsable field empties the result and rejects the whole
        /// pattern. For example, an empty field left by a trailing or doubled delimiter fails
        /// TryParse and gives an empty list.
        /// </summary>
        private List<double> Parserdbl(string strV)
        {
            string delimStr = Resources.StringTable.GetString2(78);
            char[] delimiter = delimStr.ToCharArray();
            string[] split = null;
            split = strV.Split(delimiter, 20);
            List<double> arrP = new List<double>();

            for (int i = 1; i < split.Length; i++)
            {
                double xV;
                if (double.TryParse(split[i], out xV))
                {
                    arrP.Add(xV);
                }
                else
                {
                    arrP.Clear();
                    break;
                }
            }
            return arrP;
        }


        /// <summary>
        /// Removes each listed line type by reference; List.Remove ignores entries that aren't in
        /// the list.
        /// </summary>
        public void Remove(System.Collections.ArrayList list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                sdLineType t = list[i] as sdLineType;
                _TypeList.Remove(t);
            }
        }
        /// <summary>
        /// Removes the line types PurgeElement marks purgeable and returns them.
        /// </summary>
        public System.Collections.ArrayList Purge()
        {
            System.Collections.ArrayList canPurge, cantPurge;
            PurgeElement(out canPurge, out cantPurge);
            for (int i = 0; i < canPurge.Count; i++)
            {
                _TypeList.Remove(canPurge[i] as sdLineType);
            }
            return canPurge;
        }
        /// <summary>
        /// Sets IsEnabled on every line type, lets each drawing object call SetPurged(false) and
        /// clears every layer's Purged flag. A line type still enabled afterwards and not adaptive
        /// is purgeable. Scanning from the end leaves both lists in reverse list order, not sorted
        /// by name.
        /// </summary>
        public void PurgeElement(out System.Collections.ArrayList canPurge, out System.Collections.ArrayList cantPurge)
        {
            canPurge = new ArrayList();
            cantPurge = new ArrayList();
            foreach (sdLineType t in _TypeList)
            {
                t.IsEnabled = true;
            }
            foreach (sdBase o in _draw.Objects2)
            {
                o.SetPurged(false);
            }
            IDictionaryEnumerator ider = _draw.Layers.Layers.GetEnumerator();
            while (ider.MoveNext())
            {
                sdLayer ly = ider.Value as sdLayer;
                ly.Purged = false;
            }
            for (int i = _TypeList.Count - 1; i >= 0; i--)//type이 나중에 생성될때 purge될수 있으므로 뒤에서 부터 검사
            {
                sdLineType a = _TypeList[i];
                if (a.IsEnabled && !a.IsAdaptive)
                {
                    canPurge.Add(a);
                }
                else cantPurge.Add(a);
            }
        }
        /// <summary>
        /// Adds the source's objects themselves; Add(sdLineType) replaces any same-named entry and
        /// sets Owner to this collection.
        /// </summary>
        internal void CopyFrom(sdLineTypes a)
        {
            for (int i = 0; i < a._TypeList.Count; i++)
            {
                sdLineType obj = a._TypeList[i];
                Add(obj);
            }
        }
        /// <summary>
        /// Returns null when the name is already used, unlike Add(string, double[]), which updates
        /// the existing entry.
        /// </summary>
        public sdLineType Add(string name)
        {
            int index = IndexOfName(name);
            if (index >= 0) return null;
            sdLineType obj = new sdLineType(this);
            obj.DisplayName = name;
            _TypeList.Add(obj);
            return obj;
        }
        /// <summary>
        /// For an existing name, only the pattern array is replaced and the same object is
        /// returned, so its list position stays.
        /// </summary>
        public sdLineType Add(string name, double[] d)
        {
            int index = IndexOfName(name);
            if (index >= 0)
            {
                _TypeList[index].linePattern = d;
                return _TypeList[index];
            }
            sdLineType obj = new sdLineType(this, d);
            obj.DisplayName = name;
            _TypeList.Add(obj);
            return obj;
        }
        /// <summary>
        /// A same-named entry is removed and the new one appended, so a replacement moves that name
        /// to the end; the result is true in every case.
        /// </summary>
        public Boolean Add(sdLineType pObj)
        {
            int index = IndexOfName(pObj.Name);
            if (index >= 0) _TypeList.RemoveAt(index);
            _TypeList.Add(pObj);
            pObj.Owner = this;
            return true;
        }
        /// <summary>
        /// Clears without calling Dispose on the line types, unlike DisposeAll.
        /// </summary>
        internal void ClearAll()
        {
            _TypeList.Clear();
        }
        /// <summary>
        /// Matches DisplayName case-insensitively through ToLower, whereas IndexOfName matches Name
        /// exactly. Returning right after the removal stops the foreach from moving on over a
        /// modified list, which would throw.
        /// </summary>
        public void Remove(string name)
        {
            foreach (sdLineType t in _TypeList)
            {
                if (t.DisplayName.ToLower() == name.ToLower())
                {
                    _TypeList.Remove(t);
                    return;
                }
            }
        }
        public sdLineType Find(string name)
        {
            int index = IndexOfName(name);
            if (index >= 0) return _TypeList[index];
            return null;
        }

        /// <summary>
        /// Layout is an int version (1), the entry count, then each line type's own data in list
        /// order.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            const int version = 1;
            writer.Write(version);
            writer.Write(_TypeList.Count);
            for (int i = 0; i < _TypeList.Count; i++)
            {
                sdLineType Obj = _TypeList[i];
                Obj.Serialize(writer);
            }
        }
        /// <summary>
        /// Any version other than 1 throws with a string-table message.
        /// </summary>
        public virtual void Deserialize(BinaryReader reader)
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
        /// Appends to the current list with no name check, so loading into a non-empty collection
        /// can leave duplicate names; ClearAll or ResetLineTypes empties it.
        /// </summary>
        private void Deserialize1(BinaryReader r)
        {
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                sdLineType Obj = new sdLineType(this);
                Obj.Deserialize(r);
                _TypeList.Add(Obj);
            }
        }

        /// <summary>
        /// Writes the DXF line type table: the header with 25 in group 70, then two fixed entries
        /// built only from string-table values, then each list entry through ExportText, then the
        /// closing group 0. List entries therefore always follow the two fixed entries in the file.
        /// </summary>
        internal void ExportDxf(StreamWriter file, Export.DxfWriter writer)
        {
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10342));
            writer.WriteStringValue(2, Resources.StringTable.GetString2(10516));
            writer.NextEntityId();
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10380));
            writer.WriteIntValue(70, 25);
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10516));
            writer.NextEntityId();
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10530));
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10576));
            writer.WriteStringValue(2, Resources.StringTable.GetString2(10626));
            writer.WriteStringValue(70, Resources.StringTable.GetString2(3172));
            writer.WriteStringValue(3, "");
            writer.WriteStringValue(72, Resources.StringTable.GetString2(10644));
            writer.WriteStringValue(73, Resources.StringTable.GetString2(3172));
            writer.WriteStringValue(40, Resources.StringTable.GetString2(10652));
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10516));
            writer.NextEntityId();
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10530));
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10576));
            writer.WriteStringValue(2, Resources.StringTable.GetString2(10662));
            writer.WriteStringValue(70, Resources.StringTable.GetString2(3172));
            writer.WriteStringValue(3, "");
            writer.WriteStringValue(72, Resources.StringTable.GetString2(10644));
            writer.WriteStringValue(73, Resources.StringTable.GetString2(3172));
            writer.WriteStringValue(40, Resources.StringTable.GetString2(10652));
            for (int i = 0; i < _TypeList.Count; i++)
            {
                sdLineType p = _TypeList[i];
                p.ExportText(file, writer);
            }
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10422));

        }

        /// <summary>
        /// Disposes every line type and then sets the list to null. Any member that touches the
        /// list afterwards throws NullReferenceException until ResetLineTypes assigns a new one.
        /// </summary>
        internal void DisposeAll()
        {
            for (int i = 0; i < _TypeList.Count; i++)
            {
                sdLineType l = _TypeList[i];
                l.Dispose();
                l = null;
            }
            _TypeList.Clear();
            _TypeList = null;
        }
        internal void ResetLineTypes()
        {
            DisposeAll();
            _TypeList = new List<sdLineType>();
        }



    }
}
