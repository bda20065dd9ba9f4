using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

using norvoTia.Objects;
using norvoTia.sdGeometry;
using Export;
using Licensing3;
using Resources;

namespace norvoTia.Hatch
{
    /// <summary>
    /// Hatch pattern line
    /// </summary> 
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdPatternLine
    {
        #region Data Members

        /// <summary>
        /// 图案类型
        /// </summary>
        private string myPatternName;

        /// <summary>
        /// 图案类型
        /// </summary>
        public string PatternName
        {
            
            // Pattern name is not written by Serialize, so it does not survive a save and load.
            get { return myPatternName; }
            set { myPatternName = value; }
        }


        /// <summary>
        /// Dash list representing dash patterns. Positive values are drawn as pen down while negative values are drawn as pen up
        /// </summary>
        private List<double> myDashs;

        /// <summary>
        /// Returns a list of dash values representing dash patterns. Positive values are drawn as pen down while negative values are drawn as pen up
        /// </summary>
        public List<double> Dashs
        {
            // Assigning null here makes Serialize and ScaleAndRotate throw on Count.
            get { return myDashs; }
            set { myDashs = value; }
        }

        /// <summary>
        /// 角度
        /// </summary>
        private double dAngle;

        /// <summary>
        /// angle of line
        /// 线的角度
        /// </summary>
        public double Angle
        {
            
            get { return dAngle; }
            set { dAngle = value; }
        }

        /// <summary>
        /// 基点
        /// </summary>
        private double dbaseX;

        /// <summary>
        /// specifying x component of base point of line
        /// 线基点X
        /// </summary>
        public double BaseX
        {
            
            get { return dbaseX; }
            set { dbaseX = value; }
        }

        /// <summary>
        /// 基点
        /// </summary>
        private double dbaseY;

        /// <summary>
        /// specifying y component of base point of line
        /// 线基点Y
        /// </summary>
        public double BaseY
        {
            
            get { return dbaseY; }
            set { dbaseY = value; }

        }

        /// <summary>
        /// 偏移
        /// </summary>
        private double dOffsetX;

        /// <summary>
        /// Specifying x component of offset of line perpendicular to line direction
        /// 线偏移X
        /// </summary>
        public double OffsetX
        {
            
            get { return dOffsetX; }
            set { dOffsetX = value; }
        }

        /// <summary>
        /// 偏移
        /// </summary>
        private double dOffsetY;

        /// <summary>
        /// Specifying y component of offset of line perpendicular to line direction
        /// 线偏移Y
        /// </summary>
        public double OffsetY
        {
            
            get { return dOffsetY; }
            set { dOffsetY = value; }
        }

        #endregion

        static sdPatternLine()
        {
            LicenseManager.Validate(typeof(sdPatternLine));
        }

        /// <summary>
        /// Returns new instance of sdPatternLine class
        /// 构造函数
        /// </summary>
        public sdPatternLine()
        {
            // The dash list is never null after construction, so an empty list means a solid line.
            this.myDashs = new List<double>();
        }

        /// <summary>
        /// Returns new instance of sdPatternLine class
        /// 构造函数
        /// </summary>
        /// <param name="a">angle of line
        /// 角度</param>
        /// <param name="bx">specifying x component of base point of line
        /// 基点</param>
        /// <param name="by">specifying y component of base point of line
        /// 基点</param>
        /// <param name="ox">Specifying x component of offset of line perpendicular to line direction
        /// 偏移</param>
        /// <param name="oy">Specifying y component of offset of line perpendicular to line direction
        /// 偏移</param>
        public sdPatternLine(double a, double bx, double by, double ox, double oy)
        {
            this.myDashs = new List<double>();
            this.dAngle = a;
            this.dbaseX = bx;
            this.dbaseY = by;
            this.dOffsetX = ox;
            this.dOffsetY = oy;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="writer">BinaryWriter</param>
        internal virtual void Serialize(BinaryWriter writer)
        {
            int strlen = 0;
            int color = 0;

            // The leading short is always 0 and Deserialize treats it as a format tag; any other
            // value makes loading throw.
            writer.Write((short)color);
            writer.Write(dAngle);
            writer.Write(dbaseX);
            writer.Write(dbaseY);
            writer.Write(dOffsetX);
            writer.Write(dOffsetY);

            // The count is written as a short, so more than 32767 dashes would wrap to a wrong
            // count and the data could not be read back.
            writer.Write((short)myDashs.Count);

            for (strlen = 0; strlen < myDashs.Count; strlen++)
            {
                writer.Write((double)myDashs[strlen]);
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="reader">BinaryReader</param>
        internal virtual void Deserialize(BinaryReader reader)
        {
            // Reads the short that Serialize writes first; only 0 is accepted.
            int strlen = reader.ReadInt16();
            switch (strlen)
            {
                case 0:
                    ReadPattern(reader);
                    break;
                default:
                    throw new Exception(StringTable.GetString2(16));
            }
        }
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="reader">BinaryReader</param>
        internal void ReadPattern(BinaryReader reader)
        {
            dAngle = reader.ReadDouble();
            dbaseX = reader.ReadDouble();
            dbaseY = reader.ReadDouble();
            dOffsetX = reader.ReadDouble();
            dOffsetY = reader.ReadDouble();
            int count;
            int len = reader.ReadInt16();
            for (count = 0; count < len; count++)
            {
                // Dashes are appended, so loading into a line that already holds dashes keeps the
                // old ones.
                myDashs.Add(reader.ReadDouble());
            }
        }

        /// <summary>
        /// 缩放旋转
        /// </summary>
        /// <param name="angle">angle</param>
        /// <param name="scale">scale</param>
        internal void ScaleAndRotate(double angle, double scale)
        {
            // Angle
            dAngle = dAngle - angle;

            // The base point is divided by scale and then rotated by angle about the origin; a
            // scale of 0 gives infinite or NaN coordinates. With base (10, 0), scale 2 and an
            // angle of a quarter turn, the result is roughly (0, 5).
            Point3D pPoint = new Point3D(dbaseX / scale, dbaseY / scale, 0);
            sdMatrix m = new sdMatrix();
            m.SetIdentity();
            m.Rotate(new Point3D(0, 0, 0), new Point3D(0, 0, 1), angle);
            m.TransFormPts(ref pPoint);
            dbaseX = pPoint.x;
            dbaseY = pPoint.y;

            // Offset
            Point3D oPoint = new Point3D(dOffsetX / scale, dOffsetY / scale, 0);
            // The matrix is reset before reuse. The offset is rotated by dAngle + angle, which is
            // the line's angle from before the subtraction above, so this step must use the
            // updated dAngle.
            m.SetIdentity();
            m.Rotate(new Point3D(0, 0, 0), new Point3D(0, 0, 1), dAngle + angle);
            m.TransFormPts(ref oPoint);
            dOffsetX = oPoint.x;
            dOffsetY = oPoint.y;

            // Dash
            for (int i = 0; i < myDashs.Count; i++)
            {
                // Dash lengths shrink by the same factor as the base and offset; their signs,
                // which mark pen down or pen up, are unchanged.
                myDashs[i] = myDashs[i] / scale;
            }
        }

        /// <summary>
        /// 输出
        /// </summary>
        /// <param name="writer">StreamWriter</param>
        /// <param name="file">DxfWriter</param>
        /// <param name="hatch">hatch</param>
        /// <param name="angle">angle</param>
        internal void WriteHatchCommands(StreamWriter writer, DxfWriter file, sdPolyhatch hatch, double angle)
        {
            // Angle
            file.WriteDoubleValue(53, dAngle + hatch.Angle + angle);

            // Base
            Point3D pPoint = new Point3D(dbaseX * hatch.Scale, dbaseY * hatch.Scale, 0);
            sdMatrix m = new sdMatrix();
            m.SetIdentity();
            m.Rotate(new Point3D(0, 0, 0), new Point3D(0, 0, 1), -(hatch.Angle + angle));
            m.TransFormPts(ref pPoint);
            file.WriteDoubleValue(43, pPoint.X);
            file.WriteDoubleValue(44, pPoint.Y);

            // Offset
            Point3D oPoint = new Point3D(dOffsetX * hatch.Scale, dOffsetY * hatch.Scale, 0);
            // The offset is rotated back by the full combined angle, including the line's own
            // angle.
            m.SetIdentity();
            m.Rotate(new Point3D(0, 0, 0), new Point3D(0, 0, 1), -(dAngle + hatch.Angle + angle));
            m.TransFormPts(ref oPoint);
            file.WriteDoubleValue(45, oPoint.X);
            file.WriteDoubleValue(46, oPoint.Y);

            // Dash
            file.WriteIntValue(79, myDashs.Count);
            for (int i = 0; i < myDashs.Count; i++)
            {
                file.WriteDoubleValue(49, myDashs[i] * hatch.Scale);
            }
        }
        /// <summary>
        /// 清理
        /// </summary>
        internal void ClearDashes()
        {
            // After this the list is null, so the instance must not be serialized, scaled or
            // exported again.
            myDashs.Clear();
            myDashs = null;
        }
    }
}
