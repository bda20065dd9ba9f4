/*
 * Keeps one drawing color in three linked forms: a palette index, a ByType mode, and an RGBA float
 * array used for rendering. Writes through ColorIndex, ByColor or RGBColor resolve the other
 * forms, then push the result to the owner object given to the constructor (an insert, entity,
 * text, layer, block or dim style), so owners and layer members stay in step. Order of setter
 * calls matters, since ByColor can overwrite an RGB value set just before it. Serialize and
 * Deserialize store the color as a version-1 record; ColorConverterExtend turns a Color into a
 * separated string and back for that record.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.Constants;
using norvoTia.Main;
using System.Collections;
using System.ComponentModel;

namespace norvoTia.Professional.Misc
{
    //颜色对象
    [Serializable,LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
    [TypeConverter(typeof(global::Converters.Color.ColorConverter))]
    [Editor(typeof(global::ColorEditors.ColorPickerEditor), typeof(UITypeEditor))]
    public class sdColor
    {
        /// <summary>
        /// Palette index; the constructor starts it at -100, 0 marks ByBlock and 256 marks ByLayer.
        /// </summary>
        internal int m_nColor;
        /// <summary>
        /// Object whose color this is; every propagating setter branches on its runtime type, and
        /// nothing is propagated once ClearOwner sets it to null.
        /// </summary>
        object m_Owner;
        /// <summary>
        /// Channels as floats in 0..1, ordered R, G, B, A; RGB setters never touch index 3, so
        /// alpha keeps the 1.0 set by the constructor.
        /// </summary>
        public float[] _colorOgl;//32bit
        /// <summary>
        /// 是否使用真彩色
        /// </summary>
        public bool UseTrueType;
        #region Properties

        /// <summary>
        /// Backing field of ByColor, despite its name.
        /// </summary>
        ByType m_Layer;
        public ByType ByColor
        {
            get { return m_Layer; }
            // Beyond storing the mode, ByBlock and ByLayer reset UseTrueType and the index and
            // recolor the owner; ByOwn only stores the mode.
            set
            {
                m_Layer = value;

                if (value == ByType.ByBlock)
                {
                    UseTrueType = false;
                    m_nColor = 0;
                    // A block owner, or a dim style owner, keeps its current RGB under ByBlock.
                    if (m_Owner is sdBlock)
                        return;
                    else if (m_Owner is sdBase)
                    {
                        sdBase objBase = m_Owner as sdBase;
                        sdBlock objParent = objBase.parentObject as sdBlock;
                        if (objParent != null)
                        {
                            // An entity inside a block takes the block's line color; a free entity
                            // falls back to white.
                            objBase.LineColor.RGBColor = objParent.LineColor.RGBColor;
                        }
                        else
                            objBase.LineColor.RGBColor = Color.White;

                        return;
                    }
                    else if (m_Owner is sdDimStyle)
                        return;
                }
                else if (value == ByType.ByLayer)
                {
                    UseTrueType = false;
                    m_nColor = 256;
                    if (m_Owner is sdBlock)
                    {
                        sdBlock objBlock = m_Owner as sdBlock;
                        // A block set ByLayer recolors itself from its own layer's line color.
                        objBlock.SetColorFromBlock(objBlock.LayerPtr.LineColor.RGBColor);
                        return;
                    }
                    else if (m_Owner is sdText)
                    {
                        sdText text = m_Owner as sdText;

                        Color c = Color.White;
                        // Text inside a parent object follows the parent's layer rather than its
                        // own; with neither, it stays white.
                        if (text.ParentObject != null)
                            c = text.ParentObject.LayerPtr.LineColor.RGBColor;
                        else if (text.LayerPtr != null)
                            c = text.LayerPtr.LineColor.RGBColor;

                        // Reference comparison: only when this instance is the text's line color
                        // is the color applied; any other color of the text falls through and is
                        // left unchanged.
                        if (this == text.LineColor)
                        {
                            text.SetRgbColor(c);
                            return;
                        }
                    }
                    else if (m_Owner is sdMText)
                    {
                        sdMText mtext = m_Owner as sdMText;

                        Color c;
                        if (mtext.DimensionOwner != null)
                            c = mtext.DimensionOwner.LayerPtr.LineColor.RGBColor;
                        else
                            c = mtext.LayerPtr.LineColor.RGBColor;

                        // MText may own this as its line color or its fill color; each gets the
                        // layer color through a different path.
                        if (this == mtext.LineColor)
                        {
                            mtext.SetRgbColor(c);
                            return;
                        }
                        else if (this == mtext.FillColor)
                        {
                            mtext.FillColor.RGBColor = c;
                            return;
                        }
                    }
                    else if (m_Owner is sdBase)
                    {
                        sdBase objBase = m_Owner as sdBase;
                        // Without a layer the entity keeps its current RGB, though the mode is
                        // already ByLayer.
                        if (objBase.LayerPtr == null)
                            return;

                        objBase.LineColor.RGBColor = objBase.LayerPtr.LineColor.RGBColor;
                        return;
                    }
                    else if (m_Owner is sdDimStyle)
                    {
                        sdDimStyle objDimStyle = m_Owner as sdDimStyle;
                        if (objDimStyle.OwnerEntity != null)
                        {
                            // The dimension that owns the style is recolored from its own layer.
                            objDimStyle.OwnerEntity.SetColor2(objDimStyle.OwnerEntity.LayerPtr.LineColor.RGBColor);
                            return;
                        }
                    }
                }
            }
        }

        public int ColorIndex
        {
            get { return m_nColor; }
            // Sets RGB first, then the mode, so a ByLayer or ByBlock mode can replace the palette
            // RGB with the owner's. Example: 256 looks up the palette color, then ByColor =
            // ByLayer copies the layer color over it. Index 7 is the contrast color of the drawing
            // background, and RGB stays unchanged when no draw area is found. Values outside
            // -1..256 keep the current mode.
            set
            {
                m_nColor = value;

                if (value == 7)
                {
                    norvoTia.Main.sdDrawArea draw = GetDraw();
                    if (draw != null)
                        RGBColor = draw.BackgroundColor.GetContrastColor();
                }
                else
                {
                    RGBColor = GetColor(value);
                }

                if (value == 256)
                {
                    ByColor = ByType.ByLayer;
                }
                else if (value == 0)
                {
                    ByColor = ByType.ByBlock;
                }
                else if (value >= -1 && value <= 256)
                {
                    ByColor = ByType.ByOwn;
                }
                UseTrueType = false;
            }
        }

        public norvoTia.Main.sdDrawArea GetDraw()
        {
            // Finds the drawing through the owner, trying an insert before a general entity; an
            // owner of any other type, or none, gives null.
            if (m_Owner is sdInsert)
            {
                sdInsert insert = m_Owner as sdInsert;
                return insert.Document;
            }
            else if (m_Owner is sdBase)
            {
                sdBase owner = m_Owner as sdBase;
                return owner.Document;
            }
            else if (m_Owner is sdLayer)
            {
                sdLayer layer = m_Owner as sdLayer;
                return layer.parent.drawArea;
            }
            return null;
        }
        #region 颜色操作

        public static int GetColorIndex(Color c, norvoTia.Main.sdDrawArea d)
        {
            // Maps an arbitrary color to the closest palette index for the given drawing.
            return global::ColorPalettes.IndexedColorPalette.FindNearestIndex(c, d);
        }

        //获得CAD里的颜色值
        public static Color GetRGBColor(int c, norvoTia.Main.sdDrawArea d)
        {
            return global::DxfImport.DxfEntityReader.GetColorByIndex(c, d);
        }
        #endregion

        public Color GetColor(int c)
        {
            // Same lookup as GetRGBColor, with the drawing taken from the owner.
            return global::DxfImport.DxfEntityReader.GetColorByIndex(c,GetDraw());
        }

        public void FromRGB(int r, int g, int b)
        {
            // ByOwn leaves index and RGB alone in the ByColor setter; UseTrueType is set last
            // because the RGB assignment is made first.
            ByColor = ByType.ByOwn;
            RGBColor = Color.FromArgb(r, g, b);

            UseTrueType = true;
        }

        public void FromSystemColor(System.Drawing.Color color)
        {
            ByColor = ByType.ByOwn;

            RGBColor = color;

            UseTrueType = true;
        }
        #endregion

        #region Color OpenGL Attribute
        public Color RGBColor
        {
            get
            {
                // Converts floats back to bytes by truncating casts. Example: {1, 0.5, 0, 1} gives
                // A=255, R=255, G=127, B=0.
                Color c = Color.FromArgb((int)(_colorOgl[3] * 255.0f), (int)(_colorOgl[0] * 255.0f), (int)(_colorOgl[1] * 255.0f), (int)(_colorOgl[2] * 255.0f));
                return c;
            }
            set
            {
                // Components are stored before any propagation, so even an owner no branch matches
                // keeps the new value.
                SetComponents(value, ref _colorOgl);
                if (m_Owner is sdInsert)
                {
                    sdInsert ins = m_Owner as sdInsert;
                    ins.SetRgbColor(value);

                    if (ins.ownerBlock != null)
                        ins.RefreshAndClear();
                }
                else if (m_Owner is sdBase)
                {
                    if (m_Owner is sdText)
                    {
                        sdText text = m_Owner as sdText;
                        // As in ByColor, only the owner's line color is forwarded; other colors of
                        // an entity just store components.
                        if (this == text.LineColor)
                        {
                            text.SetRgbColor(value);
                            return;
                        }
                    }
                    else
                    {
                        sdBase obj = m_Owner as sdBase;


                        if (this == obj.LineColor)
                        {
                            obj.SetRgbColor(value);
                            return;
                        }
                    }
                }
                else if (m_Owner is sdLayer)
                {
                    sdLayer layer = m_Owner as sdLayer;
                    //当Layer属性修改时改变默认颜色为ByLayer的颜色

                    IDictionaryEnumerator ide = layer.objects.GetEnumerator();
                    while (ide.MoveNext())
                    {
                        sdBase obj = ide.Value as sdBase;

                        if (obj.LineColor.ByColor == ByType.ByLayer)
                        {
                            obj.LineColor.RGBColor = value;
                        }
                        if (obj is sdDimBase)
                        {
                            obj.SetColor2(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies RGB from this color into another array; the caller's array needs at least three
        /// slots, and its slot 3 is left as it was.
        /// </summary>
        internal void WriteComponents(ref float[] a)
        {
            a[0] = RGBColor.R / 255f;
            a[1] = RGBColor.G / 255f;
            a[2] = RGBColor.B / 255f;
        }



        /// <summary>
        /// Writes only RGB into the given array, leaving alpha as it was; ToComponents also writes
        /// alpha.
        /// </summary>
        internal void SetComponents(Color a, ref float[] b)
        {
            b[0] = a.R / 255f;
            b[1] = a.G / 255f;
            b[2] = a.B / 255f;
        }

        internal void SetComponentsFromColor(Color a)
        {
            SetComponents(a, ref _colorOgl);
        }

        /// <summary>
        /// Starts opaque with index -100 and a zero ByType value; the owner is kept for all later
        /// propagation.
        /// </summary>
        public sdColor(object pa)
        {
            m_nColor = -100;
            _colorOgl = new float[4];
            m_Owner = pa;
            _colorOgl[3] = 1.0f;
        }

        /// <summary>
        /// LicenseManager.Validate throws when no valid license is found, so the type fails to
        /// initialize before first use.
        /// </summary>
        static sdColor()
        {
            LicenseManager.Validate(typeof(sdColor));
        }

        internal void CopyTo(sdColor a)
        {
            // Index first, since its setter recomputes RGB and mode; RGB is copied only for ByOwn,
            // and UseTrueType comes last because both setters reset it to false.
            a.ColorIndex = ColorIndex;
            a.ByColor = ByColor;
            if (ByColor == ByType.ByOwn)
                a.RGBColor = RGBColor;
            a.UseTrueType = UseTrueType;
        }

        internal void Serialize(BinaryWriter a)
        {
            // Record layout: version id, ARGB string, mode and index as 16-bit values, then the
            // true-color flag; Deserialize reads in this order.
            int id = 1;
            a.Write(id);
            string rgb = ColorConverterExtend.ConvertToString(RGBColor);
            a.Write(rgb);
            a.Write((short)ByColor);
            a.Write((short)m_nColor);
            a.Write(UseTrueType);

        }

        internal void Deserialize(BinaryReader a)
        {
            int id = a.ReadInt32();
            switch (id)
            {
                case 1:
                    DeserializeVersion1(a);
                    break;
                default:
                    // Only version 1 is readable; any other id throws with a message from the
                    // string table.
                    throw new Exception(global::Resources.StringTable.GetString2(16));
            }


        }

        private void DeserializeVersion1(BinaryReader a)
        {
            string rgb = a.ReadString();
            // The ByColor setter below may replace this RGB with the owner's layer or block color,
            // and it sets the index and UseTrueType. The stored index and flag are then written
            // straight to the fields, so they win.
            RGBColor = ColorConverterExtend.ConvertFromString(rgb);
            int index = a.ReadInt16();
            ByColor = (ByType)index;
            m_nColor = a.ReadInt16();
            UseTrueType = a.ReadBoolean();
        }

        internal static void ToComponents(Color a, float[] b)
        {
            b[0] = a.R / 255f;
            b[1] = a.G / 255f;
            b[2] = a.B / 255f;
            // Unlike SetComponents, also writes alpha; the target needs four slots.
            b[3] = a.A / 255f;
        }


        internal void ClearOwner()
        {
            // After this, GetDraw returns null, palette lookups get no drawing, and changes no
            // longer reach any owner.
            m_Owner = null;
        }

        internal string GetColorName()
        {
            // ByBlock and ByLayer show names from the string table; a true color shows R, G and B
            // joined by the same separator ConvertToString uses; otherwise the index is shown as a
            // number.
            if (ByColor == ByType.ByBlock)
                return global::Resources.StringTable.GetString2(10626);
            else if (ByColor == ByType.ByLayer)
                return global::Resources.StringTable.GetString2(10662);

            if (UseTrueType)
            {
                Color color = this.RGBColor;
                return color.R.ToString() + global::Resources.StringTable.GetString2(78) + color.G.ToString() + global::Resources.StringTable.GetString2(78) + color.B.ToString();
            }
            return m_nColor.ToString();
        }
        #endregion
    }


    //颜色转换函数
    [LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
    public class ColorConverterExtend
    {

        #region 颜色操作
        //增加兼容性           
        public static string ConvertToString(Color c)
        {
            // Writes alpha first, so four parts always come out, read back by the four-part branch
            // of ConvertFromString.
            return c.A.ToString() + global::Resources.StringTable.GetString2(78) + c.R.ToString() + global::Resources.StringTable.GetString2(78) + c.G.ToString() + global::Resources.StringTable.GetString2(78) + c.B.ToString();
        }

        //增加兼容性
        public static Color ConvertFromString(string c)
        {
            // Lists joined with ConvertToString's separator and semicolon lists are accepted, with
            // 3 parts as R,G,B and 4 parts as A,R,G,B; a part that is not a number throws from int.Parse.
            string[] colors = c.Split(new string[] { global::Resources.StringTable.GetString2(78) }, StringSplitOptions.None);
            if (colors.Length == 3)
                return Color.FromArgb(int.Parse(colors[0]), int.Parse(colors[1]), int.Parse(colors[2]));
            else if (colors.Length == 4)
                return Color.FromArgb(int.Parse(colors[0]), int.Parse(colors[1]), int.Parse(colors[2]), int.Parse(colors[3]));

            colors = c.Split(new char[] { ';' });
            if (colors.Length == 3)
                return Color.FromArgb(int.Parse(colors[0]), int.Parse(colors[1]), int.Parse(colors[2]));
            else if (colors.Length == 4)
                return Color.FromArgb(int.Parse(colors[0]), int.Parse(colors[1]), int.Parse(colors[2]), int.Parse(colors[3]));
            // Input with any other part count, such as an empty string, gives white.
            return Color.White;
        }
        #endregion

        static ColorConverterExtend()
        {
            // Validates the license the same way as sdColor before this type's first use.
            LicenseManager.Validate(typeof(ColorConverterExtend));
        }
    }

}
