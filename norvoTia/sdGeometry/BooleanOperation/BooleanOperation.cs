/*
 * Defines the wall used as an edge of the planar graph that the polygon builder walks. A wall
 * holds a Line2D, a group index, an explorer flag that traversal code sets and clears, and an
 * Original flag that splitting clears. Endpoint matching in IsConnect and GetAlternatePt uses
 * EqualEx. Point2DVector pairs a point with a list of walls that holds each instance once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace norvoTia.sdGeometry.BooleanOperation
{
    /// <summary>
    /// 构造好的墙
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Wall
    {
        #region property
        /// <summary>
        /// 在Group下的序号
        /// </summary>
        public int group;
        /// <summary>
        /// 是否是遍历到的
        /// </summary>
        public bool explorer;
        /// <summary>
        /// 墙的轮廓线
        /// </summary>
        public Line2D line;
        /// <summary>
        /// True for walls built directly from a line; SplitWall sets it to false on both pieces.
        /// </summary>
        public bool Original;
        #endregion

        #region method
        /// <summary>
        /// 开始的点
        /// </summary>
        public Point3D P0
        {
            get
            {
                Point3D pt = new Point3D(this.line.Start);
                return pt;
            }
            set
            {
                // Setting P0 or P1 replaces the line's endpoint with a new Point2D built from the
                // Point3D value.
                this.line.Start = new Point2D(value);
            }
        }
        /// <summary>
        /// 结束的点
        /// </summary>
        public Point3D P1
        {
            get
            {
                Point3D pt = new Point3D(this.line.End);
                return pt;
            }
            set
            {
                this.line.End = new Point2D(value);
            }
        }


        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return line.ToString();
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="l"></param>
        public Wall(Line2D l)
        {
            Original = true;
            this.line = l;
        }
        /// <summary>
        /// 许可验证
        /// </summary>
        static Wall()
        {
            LicenseManager.Validate(typeof(Wall));
        }
        /// <summary>
        /// 分割墙
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public List<Wall> SplitWall(Point2D pt)
        {
            List<Wall> splitWalls = new List<Wall>();
            // The two pieces meet at pt and inherit group. The wall itself is not changed, so
            // callers remove it from their list, as SplitOverlappingWalls does after AddRange.
            Wall wallFirst = new Wall(new Line2D(this.line.Start,pt));
            splitWalls.Add(wallFirst);
            wallFirst.group = this.group;
            wallFirst.Original = false;
            Wall wallLast = new Wall(new Line2D(pt, this.line.EndPoint));
            splitWalls.Add(wallLast);
            wallLast.group = this.group;
            wallLast.Original = false;
            return splitWalls;
        }
        /// <summary>
        /// 判断点是否跟w联通，如果联通返回相反的另一点
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="nextPt"></param>
        /// <returns></returns>
        public bool IsConnect(Point2D pt, ref Point2D nextPt)
        {
            // The start is checked first, so for a wall whose two ends coincide, the end point is
            // returned.
            if (pt.EqualEx(this.line.StartPoint))
            {
                nextPt = this.line.EndPoint;
                return true;
            }
            if (pt.EqualEx(this.line.EndPoint))
            {
                nextPt = this.line.StartPoint;
                return true;
            }
            return false;
        }
        public Point2D GetAlternatePt(Point2D pt)
        {
            // Any point that does not match the start, including one matching neither end, yields
            // the start point.
            if (pt.EqualEx(this.line.StartPoint))
            {
                return this.line.EndPoint;
            }
            return this.line.StartPoint;
        }
        #endregion
    }

    /// <summary>
    /// 浮点型的坐标点组
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Point2DVector
    {
        #region property
        /// <summary>
        /// point
        /// </summary>
        public Point2D pt;
        /// <summary>
        /// 墙组
        /// </summary>
        public List<Wall> walls;
        #endregion

        #region method
        /// <summary>
        /// 坐标点
        /// </summary>
        /// <param name="p"></param>
        public Point2DVector(Point2D p)
        {
            this.walls = new List<Wall>();
            this.pt = p;
        }
        /// <summary>
        /// 许可验证
        /// </summary>
        static Point2DVector()
        {
            LicenseManager.Validate(typeof(Point2DVector));
        }
        /// <summary>
        /// 添加墙
        /// </summary>
        /// <param name="w"></param>
        public void AddWall(Wall w)
        {
            // Wall does not override Equals, so Contains compares references: the same instance is
            // added once, while two distinct walls with equal lines are both kept.
            if (!this.walls.Contains(w))
            {
                this.walls.Add(w);
            }
        }
        #endregion
    }
}
