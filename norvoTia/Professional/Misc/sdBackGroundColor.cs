/*
 * Holds the top and bottom background colours of a drawing area and uses the top colour to pick a
 * contrasting black or white. Setting TopColor or SynColor to exactly White or Black calls back
 * into the owning area's SyncDocumentState, while BottomColor never does. Colours are saved and
 * loaded as a version-1 block of three colour strings. Loading replays the public setters, so it
 * can trigger the same callback.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Printing;
using System.ComponentModel;
using Microsoft.Win32;
using norvoTia.Utility;
using norvoTia.Tools;
using norvoTia.SymbolTable;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.SymbolTable.Collections;

namespace norvoTia.Professional.Misc
{
    /// <summary>
    /// sdDrawArea 之背景顏色類別。
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
    System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdBackGroundColor
    {
        // 目前的繪圖區域。
        private sdDrawArea v;
        /// <summary>
        /// The top colour is the reference for every contrast decision below. Both fields start
        /// black in the constructor.
        /// </summary>
        private Color m_TopColor;
        private Color m_BottomColor;

        /// <summary>
        /// Runs once before the type is first used. LicenseManager.Validate throws a
        /// LicenseException when no valid license is found, so no instance can be created in that
        /// case.
        /// </summary>
        static sdBackGroundColor()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(sdBackGroundColor));
        }

        /// <summary>
        /// 全部定義 3D 背景顏色。
        /// </summary>
        public Color TopColor
        {
            get { return m_TopColor; }
            set
            {
                m_TopColor = value;
                // Color equality also compares how the colour was made, so a white built from ARGB
                // values does not equal Color.White and skips this call.
                if (value == Color.White || value == Color.Black)
                {
                    v.SyncDocumentState();
                }
            }
        }
        /// <summary>
        /// 全部定義 3D 背景顏色。
        /// </summary>
        public Color BottomColor
        {
            get { return m_BottomColor; }
            set	{ m_BottomColor = value; }
        }
        // 同時定義全部 3D 背景顏色。
        public Color SynColor
        {
            // Reading returns only the top colour, while writing sets both colours at once.
            get { return m_TopColor; }
            set
            {
                m_BottomColor = value;
                m_TopColor = value;
                if (value == Color.White || value == Color.Black)
                {
                    v.SyncDocumentState();
                }
            }
        }

        #region 工作區域背景顏色反白
        /// <summary>
        /// 工作區域背景顏色反白。
        /// </summary>
        internal Color GetContrastColor()
        {
            // Any top colour other than exact black yields black, including dark non-black
            // colours.
            if (m_TopColor == Color.Black) return Color.White;
            return Color.Black;
        }

        #endregion
        #region 检查和对象的背景颜色
        /// <summary>
        /// 检查模型空间的背景颜色和对象
        /// 如果黑色和白色使用推荐的颜色
        /// </summary>
        /// <param name="kColor"></param>
        internal void ApplyContrastTo(sdColor kColor)
        {
            // Only indexed colours with index 7 are touched. If the top colour is neither black
            // nor white, kColor is left as it was.
            if(kColor.UseTrueType==false && kColor.m_nColor==7)
            {
                if(this.TopColor==Color.Black)
                {
                    kColor.SetComponentsFromColor(Color.White);
                    return;
                }

                if(this.TopColor==Color.White)
                {
                    kColor.SetComponentsFromColor(Color.Black);
                    return;
                }

            }
        }
        #endregion



        /// <summary>
        /// The fields are assigned directly rather than through the setters, so construction never
        /// calls SyncDocumentState.
        /// </summary>
        internal sdBackGroundColor(sdDrawArea d)
        {
            m_TopColor = Color.Black;
            m_BottomColor = Color.Black;
            v = d;
        }

        #region 存檔 背景顏色

        internal void SerializeColors(BinaryWriter writer)
        {
            // The layout is an int version followed by three strings, and DeserializeColors reads
            // them back in the same order.
            int nVersion = 1;
            writer.Write(nVersion);//版本

            // The SynColor getter returns the top colour, so the first two strings written are
            // always equal.
            string data = ColorConverterExtend.ConvertToString(this.SynColor);
            writer.Write(data);
            data = ColorConverterExtend.ConvertToString(this.TopColor);
            writer.Write(data);
            data = ColorConverterExtend.ConvertToString(this.BottomColor);
            writer.Write(data);
        }
        #endregion

        #region 讀取 背景顏色
        /// <summary>
        /// 讀取檔案。
        /// </summary>
        internal void DeserializeColors(BinaryReader reader)
        {
            // Only version 1 is recognised. Any other value throws with a localised message.
            int nVersion = reader.ReadInt32();
            switch (nVersion)
            {
                case 1://
                    {
                        readV1(reader);
                        break;
                    }
                default:
                    throw new System.Exception(Res.GetString("m_ERR_VERSION"));
            }
        }
        private void readV1(BinaryReader reader)
        {
            string data1 = reader.ReadString();
            // SynColor first sets both colours, then the next two reads overwrite top and bottom
            // separately. The stored result is therefore the last two strings, and the sync
            // callback can fire up to twice.
            this.SynColor = ColorConverterExtend.ConvertFromString(data1);
            data1 = reader.ReadString();
            this.TopColor = ColorConverterExtend.ConvertFromString(data1);
            data1 = reader.ReadString();
            BottomColor = ColorConverterExtend.ConvertFromString(data1);
        }
        #endregion
    }
}
