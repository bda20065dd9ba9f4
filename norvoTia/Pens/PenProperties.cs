/*
 * Holds a pen's width and color and reads and writes them in a versioned binary form. Serialize
 * writes an Int32 version of 1, then the color as a string made by ColorConverterExtend, then the
 * width widened to double. Deserialize accepts only version 1 and hands off to ReadValues, which
 * reads the same fields in the same order. A new instance starts with width 1.0.
 */
namespace Pens {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using norvoTia.Constants;
    using norvoTia.Professional.Misc;
    using norvoTia.sdGeometry;
    using Licensing3;
    using Resources;

    /// <summary>
    /// 画笔属性
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class PenProperties
    {
        /// <summary>
        /// 宽度
        /// </summary>
        private float myWidth;

        /// <summary>
        /// 颜色
        /// </summary>
        private Color myColor;

        /// <summary>
        /// 宽度
        /// </summary>
        public float GetWidth()
        {
            return myWidth;
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public void SetWidth(float value)
        {
            myWidth = value;
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public Color GetColor()
        {
            return myColor;
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public void SetColor(Color value)
        {
            myColor = value;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="writer">BinaryWriter</param>
        internal void Serialize(BinaryWriter writer)
        {
            // Version marker written as an Int32; Deserialize reads it with ReadInt32 and rejects
            // any value other than 1, so both sides must change together.
            writer.Write(1);

            // 颜色
            string Background = ColorConverterExtend.ConvertToString(myColor);
            // BinaryWriter.Write(string) stores a length prefix before the text, which is what
            // ReadString in ReadValues expects.
            writer.Write(Background);

            // 宽度
            writer.Write((double)GetWidth());
        }


        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="reader">BinaryReader</param>
        internal virtual void Deserialize(BinaryReader reader)
        {
            // 版本
            int _itemp = reader.ReadInt32();
            // Any version other than 1 throws with a message from StringTable before a field is
            // read, leaving the current width and color unchanged.
            switch (_itemp)
            {
                case 1:
                    ReadValues(reader);
                    break;
                default:
                    throw new Exception(StringTable.GetString2(16));
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="reader">BinaryReader</param>
        private void ReadValues(BinaryReader reader)
        {
            // 颜色
            string Background = reader.ReadString();
            SetColor(ColorConverterExtend.ConvertFromString(Background));

            // 宽度
            double ti = reader.ReadDouble();
            // The width was written as a double, so it is narrowed back to float here.
            SetWidth((float)ti);
        }

        /// <summary>
        /// 重置
        /// </summary>
        internal void Reset()
        {

        }

        static PenProperties()
        {
            // Runs once before the type is first used; LicenseManager.Validate throws a
            // LicenseException when no valid license is granted.
            LicenseManager.Validate(typeof(PenProperties));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PenProperties()
        {
            // Width defaults to 1.0; the color stays default(Color), which is Color.Empty, until
            // SetColor or ReadValues sets it.
            this.myWidth = 1.0f;
        }

    }
}
