/*
 * Keeps a drawing's dimension styles and offers name lookup, adding, removal, purging, binary save
 * and load, and export as a DXF table. Names are matched case-insensitively through ToLower, and
 * the Remove overloads skip a style named standard in any case. Save and Deserialize share one
 * layout: an Int32 tag, an Int32 count, then each style's own data. ReleaseStyles leaves the list
 * null, so ResetStyles must follow before the collection is used again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.ComponentModel;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.Diagnostics;
using System.Runtime.CompilerServices;
using Export;

namespace norvoTia.SymbolTable.Collections
{
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class sdDimStyles
	{
        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdDimStyles(sdDrawArea da)
        {
            DimStyleList = new List<sdDimStyle>();
            _da = da;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdDimStyles()
        {
            LicenseManager.Validate(typeof(sdDimStyles));
        }

        #endregion
        
        sdDrawArea _da;
        private List<sdDimStyle> _DimStyleList;

        #region Properties

        /// <summary>
        /// Case-insensitive lookup through Find; yields null when no style has the name.
        /// </summary>
        public sdDimStyle this[string name]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                sdDimStyle ds = Find(name);
                return ds == null ? null : ds;
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public List<sdDimStyle> DimStyleList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _DimStyleList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _DimStyleList = value; }
        }

        /// <summary>
        /// Second accessor over the same backing list as DimStyleList, so assigning either one
        /// replaces the list seen by both.
        /// </summary>
        public List<sdDimStyle> DimStyleList1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _DimStyleList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _DimStyleList = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false only for the protected standard style; otherwise it returns true even when
        /// pDim was not in the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(sdDimStyle pDim)
		{
			if ( pDim.Name.ToLower() == "standard" )
				return false;
			
			_DimStyleList.Remove(pDim);
            return true ;
        }

        /// <summary>
        /// Removes each listed style except one named standard, matched case-insensitively; styles
        /// not in the list are ignored by List.Remove.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(System.Collections.ArrayList list)
        {
            for ( int i = 0; i < list.Count; i ++ )
            {
                sdDimStyle layer = list[i] as sdDimStyle;
                if ( layer.Name.ToLower() == "standard" )
                    continue ;
                _DimStyleList.Remove(layer);
            }
        }

        /// <summary>
        /// Every style is first flagged as purged, then SetPurged(false) is called on each object
        /// in Objects2. A style still flagged afterwards and with FixedTextHeight false goes to
        /// canPurge, and every other style goes to cantPurge. Nothing is removed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PurgeElement(out System.Collections.ArrayList canPurge, out System.Collections.ArrayList cantPurge)
        {
            canPurge = new System.Collections.ArrayList();
            cantPurge = new System.Collections.ArrayList();
            foreach (sdDimStyle item in _DimStyleList)
            {
                item.SetPurged(true);
            }
            foreach (sdBase item in _da.Objects2)
            {
                item.SetPurged(false);
            }

            // Walks backwards, so both output lists hold styles in reverse list order.
            for (int i=_DimStyleList.Count-1;i>=0;i--)
            {
                sdDimStyle item=_DimStyleList[i];
                if (item.GetPurged() && item.FixedTextHeight == false )
                    canPurge.Add(item);
                else
                    cantPurge.Add(item);
            }
        }

        /// <summary>
        /// Removes the styles PurgeElement reports as removable and returns them. The lists created
        /// here are replaced by the out arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Collections.ArrayList Purge()
        {
            System.Collections.ArrayList canPurge = new System.Collections.ArrayList();
            System.Collections.ArrayList cantPurge = new System.Collections.ArrayList();

            PurgeElement(out canPurge, out cantPurge);

            for (int i = 0; i < canPurge.Count; i++)
            {
                _DimStyleList.Remove(canPurge[i] as sdDimStyle);
            }
            return canPurge;
        }

        #endregion

        #region Dimstyles in .dwg

        /// <summary>
        /// Carries over only the name and text style name of each source style that has a text
        /// style. Names already present keep their entry and only get their text style set again
        /// through Add.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CopyFrom(sdDimStyles ds)
        {
            for (int i = 0; i < ds._DimStyleList.Count; i++)
            {
                sdDimStyle sds = ds._DimStyleList[i];
                if (sds.GetTextStyle() != null)
                    Add(sds.NameText, sds.GetTextStyle().Style);
            }
        }

        #endregion


        #region Dimstyles Serialization

        /// <summary>
        /// An empty name returns null. A style whose name matches ignoring case is kept, but its
        /// text style is looked up again from ft. Otherwise a new style with that text style is
        /// appended. Example: with Standard present, Add("STANDARD", "Bold") returns Standard
        /// itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimStyle Add(string styleName, string ft)
        {
            if (styleName == "")
                return null;

            for (int i = 0; i < DimStyleList.Count; i++)
            {
                sdDimStyle da = DimStyleList[i];
                if (da.Name.ToLower() == styleName.ToLower())
                {
                    da.SetTextStyle(_da.TextStyles.Find(ft));
                    return da;
                }
            }

            sdDimStyle d = new sdDimStyle(_da);
            d.Name = styleName;
            d.SetTextStyle(_da.TextStyles.Find(ft));
            _DimStyleList.Add(d);
            return d;
        }

        /// <summary>
        /// Like the two-argument Add, but a matching style is returned unchanged and a new one
        /// takes the draw area's active text style.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimStyle Add(string styleName)
        {
            if (styleName == "")
                return null;

            for (int i = 0; i < DimStyleList.Count; i++)
            {
                sdDimStyle da = DimStyleList[i];
                if (da.Name.ToLower() == styleName.ToLower())
                {
                    return da;
                }
            }

            sdDimStyle d = new sdDimStyle(_da);
            d.Name = styleName;
            d.SetTextStyle(_da.ActiveTextStyle);
            _DimStyleList.Add(d);
            return d;
        }

        /// <summary>
        /// Linear scan over lowercased names; returns the first match or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimStyle Find(string dimStyle)
        {
            for (int i = 0; i < _DimStyleList.Count; i++)
            {
                sdDimStyle ds = DimStyleList[i];
                if (ds.Name.ToLower() == dimStyle.ToLower())
                    return ds;
            }
            return null;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Deserialize reads this layout back: Int32 format tag 1, Int32 style count, then each
        /// style's serialized data in list order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Save(BinaryWriter writer)
        {
            int esto = 1;
            writer.Write(esto);

            writer.Write(_DimStyleList.Count);
            for (int i = 0; i < _DimStyleList.Count; i++)
            {
                sdDimStyle ds = _DimStyleList[i];

                ds.Serialize(writer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Deserialize(BinaryReader reader)
        {
            // Only tag 1 is understood; any other value throws before any style is read.
            switch(reader.ReadInt32())
            {
                case 1:
                    ReadDimStyles(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        /// <summary>
        /// Appends to the current list without clearing it, so loading into a filled collection
        /// keeps the old styles too.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReadDimStyles(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                sdDimStyle ds = new sdDimStyle(_da);
                ds.Deserialize(reader);
                _DimStyleList.Add(ds);
            }
        }
        #endregion

        #region Dimstyles export in .dxf

        /// <summary>
        /// Writes the DIMSTYLE symbol table: the TABLE header, then the handle, the AcDbSymbolTable
        /// and AcDbDimStyleTable subclass markers and group 71, all only when IsSupportedVersion is
        /// true. After that come each style's entries and ENDTAB. Group 70 is written as 1 whatever
        /// the list size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteDxf(StreamWriter sw, Export.DxfWriter mb)
        {
            mb.WriteStringValue(0, "TABLE");
            mb.WriteStringValue(2, "DIMSTYLE");

            if (mb.IsSupportedVersion())
            {
                mb.NextEntityId();
                mb.WriteStringValue(100, "AcDbSymbolTable");
            }

            mb.WriteIntValue(70, 1);
            if (mb.IsSupportedVersion())
            {
                mb.WriteStringValue(100, "AcDbDimStyleTable");
                mb.WriteIntValue(71, 0);
            }

            for (int i = 0; i < _DimStyleList.Count; i++)
            {
                sdDimStyle ds = _DimStyleList[i];
                ds.WriteDxfStyle(sw, mb);
            }

            mb.WriteStringValue(0, "ENDTAB");
        }
        #endregion


        /// <summary>
        /// Releases each style's references and then drops the list itself. Methods that touch the
        /// list throw until ResetStyles runs or DimStyleList is assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReleaseStyles()
        {
            for (int i = 0; i < _DimStyleList.Count; i++)
            {
                sdDimStyle ds = _DimStyleList[i];
                ds.ReleaseReferences();
            }

            _DimStyleList.Clear();
            _DimStyleList = null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetStyles()
        {
            ReleaseStyles();
            _DimStyleList = new List<sdDimStyle>();
        }

    }
}
