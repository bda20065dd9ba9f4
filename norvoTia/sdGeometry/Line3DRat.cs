/*
 * Line3DRat models a segment between two rational 3D points and, through an unbounded parameter t,
 * the infinite line through them, where t = 0 is the start and t = 1 is the end. GetPoint turns t
 * into a point, the GetIpos family turns a point back into t, and the remaining methods build
 * distances, intersections, projections and offset lines on top of those two. DirVector (End minus
 * Start) and lengthSquared are stored rather than derived on read, and they are refreshed at
 * different times: DirVector by the Start/End setters, SetLine and every constructor,
 * lengthSquared only by the point constructors and UpdateLength_Length. Many planar operations
 * read only x and y, and the angle-based ones go through double trigonometry, so their results are
 * approximations rather than exact rationals.
 */
namespace norvoTia.sdGeometry
{
    using Mathematics.RationalNumbers;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 表示3次元の線分であると同時に３次元の直線
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Line3DRat
    {
        /// <summary>
        /// Every constructor sets this to an empty string, and nothing else in this class reads it.
        /// </summary>
        public string label;
        //** 方向ベクトル **//
        internal Point3DRat DirVector;
        //** ライン始点 **//
        internal Point3DRat StartPt;
        //** ライン終点 **//
        internal Point3DRat EndPt;
        //** 方向ベクトルのキャッシュ **//
        private Point3DRat cachedVec = default(Point3DRat);
        //** ライン長さ **//
        private Rational lengthSquared;

        public sdGeometry.Point3DRat Start
        {
            get { return this.StartPt; }
            // Only DirVector is recomputed here; lengthSquared keeps its old value until
            // UpdateLength_Length is called.
            set { this.StartPt = value; this.DirVector = this.EndPt - this.StartPt; }
        }
        public sdGeometry.Point3DRat End
        {
            get { return this.EndPt; }
            set { this.EndPt = value; this.DirVector = this.EndPt - this.StartPt; }
        }
        /// <summary>
        /// ２つのラインが同じ性質を持つかチェックします。
        /// trueならば同じです。
        /// </summary>
        /// <param name="ln">比較対照のライン</param>
        /// <returns>比較したラインが同じ性質なら真そうでない場合は偽</returns>
        public bool IsEqual(Line3DRat ln)
        {
            // The match ignores direction, so a line from A to B equals one from B to A; Equal
            // below applies the same test.
            if ((ln.StartPt.Equal(this.StartPt) && ln.EndPt.Equal(this.EndPt)) ||
                (ln.StartPt.Equal(this.EndPt) && ln.EndPt.Equal(this.StartPt)))
            {
                return true;
            }
            return false;
        }
        // プロパティ定義
        public sdGeometry.Point3DRat Direction
        {
            get
            {
                // Returns the stored DirVector. Unlike Vec, it is not recomputed when read.
                return this.DirVector;
            }
        }
        /// <summary>
        /// ライン長さを長さの平方根を取る前の値。
        /// 平方根を取った値を知りたいときは、Lengthを使用する。
        /// </summary>
        public Rational Length_Length
        {
            get
            {
                // This is the cached squared length and can be stale after the Start/End setters
                // or SetLine; GetIpos refreshes it only when it is zero.
                return this.lengthSquared;
            }
        }
        /// <summary>
        /// ライン長さ
        /// </summary>
        public Rational Length
        {
            get
            {
                // Computed from the endpoints on every call, independent of lengthSquared.
                return (Rational)StartPt.Distance(EndPt);
            }
        }
        /// <summary>
        /// 方向ベクトル。始点から終点へのベクトル値です。
        ///
        /// </summary>
        internal sdGeometry.Point3DRat GetCachedVec()
        {
            // Returns whatever Vec last computed or SetCachedVec last stored, or the default value
            // if neither has run.
            return this.cachedVec;
        }
        /// <summary>
        /// 方向ベクトル。始点から終点へのベクトル値です。
        ///
        /// </summary>
        internal void SetCachedVec(sdGeometry.Point3DRat value)
        {
            this.cachedVec = value;
        }

        public sdGeometry.Point3DRat Vec
        {
            get
            {
                // Every read rebuilds the vector from the current endpoints and overwrites
                // cachedVec as a side effect.
                this.cachedVec = new Point3DRat(
                    this.EndPt.x - this.StartPt.x,
                    this.EndPt.y - this.StartPt.y,
                    this.EndPt.z - this.StartPt.z);
                return this.cachedVec;
            }
        }

        static Line3DRat()
        {
            // Runs once before the type is first used; LicenseManager.Validate throws a
            // LicenseException when no valid license is granted, which makes the class unusable.
            LicenseManager.Validate(typeof(Line3DRat));
        }

        public Line3DRat()
        {
            // The points, DirVector and lengthSquared stay at their defaults, so call SetLine and
            // then UpdateLength_Length before using such a line.
            label = "";
        }
        /// <summary>
        /// ラインのコピー
        /// </summary>
        /// <param name="ln">コピー元</param>
        public Line3DRat(Line3DRat ln)
        {

            label = "";
            // Takes ln's point values as they are, whereas the point-pair constructor builds new
            // Point3DRat instances from the coordinates.
            this.StartPt = ln.StartPt;
            this.EndPt = ln.EndPt;
            this.DirVector = this.EndPt - this.StartPt;                                    /* 方向ベクトルを計算 */
            // For example, from (0,0,0) to (1,2,2) this gives 1 + 4 + 4 = 9, and Length is then 3.
            this.lengthSquared =                                    /* 長さを計算 */
                Rational.Pow(this.Start.x - this.End.x, 2) + Rational.Pow(this.Start.y - this.End.y, 2) + Rational.Pow(this.Start.z - this.End.z, 2);
        }
        /// <summary>
        /// 4Vec対応、floatによる線分の作成
        /// </summary>
        /// <param name="a">線分始点</param>
        /// <param name="b">線分終点</param>
        public Line3DRat(Point3DRat a, Point3DRat b)
        {
            label = "";
            this.StartPt = new Point3DRat(a.x, a.y, a.z);
            this.EndPt = new Point3DRat(b.x, b.y, b.z);
            this.DirVector = b - a;                                    /* 方向ベクトルを計算 */
            this.lengthSquared =                                    /* 長さを計算 */
                Rational.Pow(this.Start.x - this.End.x, 2) + Rational.Pow(this.Start.y - this.End.y, 2) + Rational.Pow(this.Start.z - this.End.z, 2);
        }
        /// <summary>
        /// ２次元ベクトルから作成。
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public Line3DRat(Point2DRat a, Point2DRat b)
        {
            label = "";
            // The 2D points are placed in the z = 0 plane, so the z difference adds nothing to
            // lengthSquared.
            this.StartPt = new Point3DRat(a.x, a.y, (Rational)0);
            this.EndPt = new Point3DRat(b.x, b.y, (Rational)0);
            this.DirVector = this.EndPt - this.StartPt;                                    /* 方向ベクトルを計算 */
            this.lengthSquared =                                    /* 長さを計算 */
                Rational.Pow(this.Start.x - this.End.x, 2) + Rational.Pow(this.Start.y - this.End.y, 2) + Rational.Pow(this.Start.z - this.End.z, 2);
        }

        /// <summary>
        /// 絶対距離から、その距離の点を返す。
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        public sdGeometry.Point3DRat GetPointAbs(Rational len)
        {
            //** 線分から距離指定を比率に変換して再度距離を求める **//
            return GetPoint(len / Length);
        }
        /// <summary>
        /// t～t+1でラインで補間計算をおこなう
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public sdGeometry.Point3DRat GetPoint(Rational t)
        {
            // t is not clamped: t = 0.5 gives the midpoint, while t = 2 or t = -1 extrapolates
            // along the infinite line.
            return new Point3DRat(
                this.StartPt.x + this.DirVector.x * t,
                this.StartPt.y + this.DirVector.y * t,
                this.StartPt.z + this.DirVector.z * t
            );
        }
        /// <summary>
        /// ラインが比率で　dotの値はどうなるか?
        /// t～t+1でラインで補間計算をおこなう
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public Rational GetIpos(Point3DRat a)
        {
            // A zero here means the cache was never filled, for example after the default
            // constructor. A stale nonzero value is not refreshed.
            if (lengthSquared == (Rational)0)
            {
                UpdateLength_Length();
            }
            // This is the dot product of (a - Start) with DirVector.
            Rational ipl = (a.x - this.StartPt.x) * this.DirVector.x + (a.y - this.StartPt.y) * this.DirVector.y + (a.z - this.StartPt.z) * this.DirVector.z;
            // Dividing by the squared length gives the t of a's perpendicular foot. For example,
            // with Start (0,0,0), End (4,0,0) and a = (1,3,0), the dot product is 4 and
            // lengthSquared is 16, so t = 0.25.
            Rational ipos = ipl / lengthSquared;
            return ipos;
        }
        /// <summary>
        ///非正規化イーポス
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public Rational GetIposNonNormalize(Point3DRat a)
        {
            // Equals GetIpos(a) multiplied by the squared length, so only its sign and ratio are
            // meaningful without dividing.
            Rational ipl = (a.x - this.StartPt.x) * this.DirVector.x + (a.y - this.StartPt.y) * this.DirVector.y + (a.z - this.StartPt.z) * this.DirVector.z;
            return ipl;
        }
        public Rational GetIpos2DNonNormalize(Point3DRat a)
        {
            // The same dot product restricted to x and y; z is ignored.
            Rational ipl = (a.x - this.StartPt.x) * this.DirVector.x + (a.y - this.StartPt.y) * this.DirVector.y;
            return ipl;
        }
        /// <summary>
        /// 指定位置との値を求める
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public Rational GetIpos2D(Point2DRat a)
        {
            // Assumes a lies on the line in plan and reads t from one coordinate only.
            Point2DRat vec = new Point2DRat(End - Start);
            Rational ipos;
            // Divides by the larger of the two spans so a near-zero component is avoided; on a
            // tie, x is used. For example, with Start (0,0), End (1,4) and a = (0.5,2), |1| < |4|,
            // so t = 2 / 4 = 0.5.
            if (Rational.Abs(vec.x) < Rational.Abs(vec.y))
            {
                ipos = (a.y - Start.y) / (vec.y);
            }
            else
            {
                ipos = (a.x - Start.x) / (vec.x);
            }
            return ipos;
        }

        /// <summary>
        /// ライン等価チェック
        /// </summary>
        /// <param name="test"></param>
        /// <returns></returns>
        public bool Equal(Line3DRat test)
        {
            // Same order-independent endpoint test as IsEqual.
            if ((StartPt.Equal(test.StartPt) && EndPt.Equal(test.EndPt) ||
                 StartPt.Equal(test.EndPt) && EndPt.Equal(test.StartPt)
               ))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 法線ベクトルを求める
        /// 2次元限定
        /// </summary>
        /// <returns></returns>
        public Point3DRat PerpendicularPoint(Rational ipos, Rational len, bool dir)
        {
            // dir = true turns +90 degrees from the line's plan angle, and false turns -90
            // degrees.
            Rational angle = (Rational)90;
            //** 反時計回りと時計回り調整 **//
            if (!dir) angle = -angle;

            //** 自分の角度を求める **//
            Rational angle1 = Rational.FindAngle(Vec.To2DRat);

            //** 自分から角度を求める **//
            angle1 += angle;

            //** 距離(len)を角度angel1にプロットして法線ポイントを求める **//
            Rational x, y;
            // FindAngle and this conversion work in degrees and radians respectively; the trig
            // then runs in double, so the offset is an approximation converted back to Rational.
            Rational arc = Rational.ToradianD(angle1);
            x = len * (Rational)Math.Cos((double)arc);
            y = len * (Rational)Math.Sin((double)arc);
            // The offset has zero z, so the result keeps the height of the point at parameter
            // ipos.
            Point3DRat ans = GetPoint(ipos) + new Point3DRat(x, y, (Rational)0);
            return ans;
        }
        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="a"></param>
        public void Move(Point3DRat a)
        {
            // A translation keeps the same direction and length, so DirVector and lengthSquared
            // stay valid without recomputation.
            this.StartPt += a;
            this.EndPt += a;
        }
        /// <summary>
        /// 指定したラインとの交点を求める
        /// </summary>
        /// <param name="line"></param>
        /// <param name="interPt"></param>
        /// <param name="OnMe"></param>
        /// <param name="OnOther"></param>
        /// <returns></returns>
        public bool Intersection(Line3DRat line, ref Point3DRat interPt, out Rational OnMe, out Rational OnOther)
        {
            // Working copies of the endpoints are handed to LineIntersection.
            Point3DRat lA = new Point3DRat(StartPt);
            Point3DRat lB = new Point3DRat(EndPt);

            Point3DRat lC = new Point3DRat(line.StartPt);
            Point3DRat lD = new Point3DRat(line.EndPt);

            // Lines parallel in plan do not cross, and LineIntersection would divide by zero.
            if ((lD.X - lC.X) * (lB.Y - lA.Y) - (lD.Y - lC.Y) * (lB.X - lA.X) == (Rational)0)
            {
                OnMe = (Rational)0;
                OnOther = (Rational)0;
                return false;
            }
            // Otherwise the result of LineIntersection is not used and this method returns true.
            // Callers must test OnMe and OnOther against 0..1 to know whether the segments really
            // meet.
            LineIntersection(lA, lB, lC, lD, ref interPt, out OnMe, out OnOther);
            return true;
        }
        /// <summary>
        /// 線分同士の交差点を求める
        /// line sagment と line sagmentの交点を求める
        /// </summary>
        /// <param name="a0"></param>
        /// <param name="a1"></param>
        /// <param name="b0"></param>
        /// <param name="b1"></param>
        /// <param name="silang"></param>
        /// <param name="Ua">0～１</param>
        /// <param name="Ub">0～１</param>
        /// <returns></returns>
        public static bool LineIntersection(Point3DRat a0, Point3DRat a1, Point3DRat b0, Point3DRat b1, ref Point3DRat silang, out Rational Ua, out Rational Ub)
        {
            //** 交点の値計算 **//
            Ub = ((b0.Y - a0.Y) * (a1.X - a0.X) - (b0.X - a0.X) * (a1.Y - a0.Y)) / ((b1.X - b0.X) * (a1.Y - a0.Y) - (b1.Y - b0.Y) * (a1.X - a0.X));

            //** ラインaからみた、交点位置計算 **//
            silang.X = (b1.X - b0.X) * Ub + b0.X;
            // The crossing is interpolated along the other segment using Ub, and its Z is taken
            // from that segment alone.
            silang.Y = (b1.Y - b0.Y) * Ub + b0.Y;
            silang.Z = (b1.Z - b0.Z) * Ub + b0.Z;

            //** 交点からラインaの位置（０～１）を検索 **//
            if (Math.Abs((double)(a1.X - a0.X)) < 0.1)
            {
                // Ua is read from the first axis whose span on segment a is at least 0.1, tried in
                // the order x, y, z, which avoids dividing by a tiny span.
                if (Math.Abs((double)(a1.Y - a0.Y)) < 0.1)
                {
                    Ua = (silang.Z - a0.Z) / (a1.Z - a0.Z);
                }
                else
                {
                    Ua = (silang.Y - a0.Y) / (a1.Y - a0.Y);
                }
            }
            else
            {
                Ua = (silang.X - a0.X) / (a1.X - a0.X);
            }

            // Example: a0 (0,0), a1 (2,0), b0 (1,-1), b1 (1,1) gives Ub = -2 / -4 = 0.5 and a
            // crossing at (1,0); Ua = (1 - 0) / 2 = 0.5, so true is returned. Ub's denominator is
            // the plan cross product, which is zero for parallel lines; Intersection tests for
            // that first, but direct callers must do the same.
            if (Ub >= (Rational)0 && Ub <= (Rational)1 && Ua >= (Rational)0 && Ua <= (Rational)1)
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// ラインを再構築
        /// </summary>
        /// <param name="v0">始点</param>
        /// <param name="v1">終点</param>
        public void SetLine(Point3DRat v0, Point3DRat v1)
        {
            // DirVector's components are overwritten in place, and lengthSquared is left as it
            // was, so call UpdateLength_Length afterwards.
            this.StartPt = v0;
            this.EndPt = v1;
            this.DirVector.x = v1.x - v0.x;
            this.DirVector.y = v1.y - v0.y;
            this.DirVector.z = v1.z - v0.z;
        }
        /// <summary>
        /// 線分の長さ（平方根を取る前の値）を再計算する。
        /// </summary>
        public void UpdateLength_Length()
        {
            // Also called lazily by GetIpos when the cache is zero.
            this.lengthSquared = Rational.Pow(this.Start.x - this.End.x,2) + Rational.Pow(this.Start.y - this.End.y,2) + Rational.Pow(this.Start.z - this.End.z,2);
        }
        /// <summary>
        /// 指定した座標と自分までの距離。ライン上の最近位置の距離を求める
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Rational distance(Point3DRat p)
        {
            // w runs from the start point to p.
            Point3DRat w = new Point3DRat(p - this.StartPt);

            // c1 > 0 means the line has a nonzero direction; otherwise the projection below would
            // divide by zero.
            Rational c1 = this.DirVector % this.DirVector;
            if (c1 > (Rational)0)
            {
                Rational c2 = this.DirVector % w;
                // c is the projection parameter and is not clamped to 0..1, so the distance is
                // measured to the infinite line, not to the segment.
                Rational c = c2 / c1;
                // Removing the component along DirVector leaves w as the perpendicular offset from
                // the line to p.
                w -= this.DirVector * c;
                return w.Length();
            }

            // For a zero-length line, the distance falls back to the distance from the start
            // point.
            Point3DRat d11 = new Point3DRat(p - this.StartPt);
            return d11.Length();
        }
        /// <summary>
        /// 指定した座標と自分までの距離。ライン上の最近位置の距離を求める
        /// </summary>
        /// <param name="P"></param>
        /// <returns></returns>
        public Rational DistanceEx(Point3DRat P)
        {
            // 点から線分の始点、終点に伸びる線分ベクトル
            Point3DRat SP = End - Start;
            // Unlike distance, there is no guard for a zero-length line before dividing by dot2.
            Point3DRat SP1 = P - Start;

            Rational dot1 = sdMath.Dot(SP1, SP); // SとP1の内積      
            Rational dot2 = sdMath.Dot(SP, SP); // Sの大きさの２乗

            // t is not clamped, so the foot Pcol may lie beyond either endpoint.
            Rational t = dot1 / dot2; //(内積 S・P1 = |S||P1|cosθ )

            // 垂線の足
            Point3DRat Pcol = this.Start + (t * SP);
            Point3DRat S2P = P - Pcol;

            // The squared distance is computed exactly, and the square root is taken last.
            return Rational.Sqrt(sdMath.Dot(S2P, S2P));
        }
        /// <summary>
        /// 現在の位置を指定距離移動させる
        /// </summary>
        /// <param name="dis"></param>
        public void Move(Rational dis)
        {

            //** もとのラインistartから９０度法線ベクトルを描いて、角度distからアンカーのポイントを作る**//
            Line3DRat angle = PerpendicularLine((Rational)90, dis);

            //** つぎにマウスの位置ポイントに法t線ベクトルを描いて、もとのポイントを決める**//
            Point3DRat loc = angle.EndPt - this.StartPt;
            // The translation is the end of a perpendicular of length dis drawn at +90 degrees
            // from the start, so a negative dis moves the line to the other side.
            Move(loc);
        }
        /// <summary>
        /// ライン同士が平行になっているかチェック
        /// </summary>
        /// <param name="l1"></param>
        /// <returns></returns>
        public bool IsLineParallel(Line3DRat l1)
        {
            Rational d1;
            Rational d2;
            // c1 > 0 means this line has a usable direction; otherwise the point-distance fallback
            // is used.
            Rational c1 = this.DirVector % this.DirVector;
            if (c1 > (Rational)0)
            {
                Point3DRat v = l1.End - l1.Start;
                // What remains of v is the part of the other line's direction perpendicular to
                // this one. Example: with this direction (1,0,0) and the other line from (0,0,0)
                // to (10,0.00001,0), v becomes (0,0.00001,0), whose length 0.00001 is below
                // 0.0001.
                v -= this.DirVector * ((this.DirVector % v) / c1);
                // With d2 = 0, the test below compares this perpendicular length directly against
                // 0.0001. That length is not normalized, so it grows with the other line's length.
                d1 = (Rational)v.Length();
                d2 = (Rational)0;
            }
            else
            {
                // Here distance falls back to the distances from this start point, so the test
                // checks whether both ends of l1 are equally far from it.
                d1 = this.distance(l1.Start);
                d2 = this.distance(l1.End);
            }
            // Compares the perpendicular offsets of the other line's two end points from this
            // infinite line, as vectors, within 0.0001.
            if (Math.Abs((double)(d1 - d2)) < 0.0001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ポイントを線分に投影する。
        /// </summary>
        /// <param name="Point"></param>
        /// <returns></returns>
        public Point3DRat MapPointToLine(Point3DRat Point)
        {
            // Both the squared plan length and U below use only x and y.
            Rational ll = (this.EndPt.x - this.StartPt.x) * (this.EndPt.x - this.StartPt.x) + (this.EndPt.y - this.StartPt.y) * (this.EndPt.y - this.StartPt.y);
            Rational U =
                (Point.x - this.StartPt.x) * (this.EndPt.x - this.StartPt.x) +
                (Point.y - this.StartPt.y) * (this.EndPt.y - this.StartPt.y);

            // Uは起点からの距離。  
            if (ll == (Rational)0)
            {
                // A line with zero length in plan returns its start point, including its z.
                return this.StartPt;
            }

            // After dividing by ll, U is the unclamped plan parameter t, and the returned point is
            // placed at z = 0.
            U = U / ll;
            return new Point3DRat
            (
                this.StartPt.x + U * (this.EndPt.x - this.StartPt.x),
                this.StartPt.y + U * (this.EndPt.y - this.StartPt.y),
                (Rational)0
            );
        }

        /// <summary>
        /// 絶対距離(len)から、ベクトル方向に距離の地点を取る
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public Point3DRat GetPointAbsLen(Rational t)
        {
            // Same result as GetPointAbs: an absolute distance t becomes the ratio t / Length
            // along DirVector, so with Length 5 and t = 2 the point lies 40% of the way along.
            return new Point3DRat(
                this.StartPt +
                this.DirVector * (t / Length)
            );
        }
        /// <summary>
        /// bの位置から作った変換で座標変換して、aをこの線に投影した点を求める
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>        
        internal Point3DRat ProjectPointViaMatrix(Point3DRat a, Point3DRat b)
        {
            //** ｂの位置から質点情報を作る **//
            sdMatrixRat mat = new sdMatrixRat();
            // mat is built from b, and inv = mat.Inverse() takes points into the frame that mat
            // maps back out of.
            sdMath.BuildRationalAxisMatrix(b, mat);   /* 質点情報に回転情報をセットする */

            //** 逆行列作成 **//
            sdMatrixRat inv = mat.Inverse();

            //** sChildを移動して親ラインと子供ラインを質点の位置から見て位置計算 **//
            Point3DRat[] pts = { this.StartPt, this.EndPt };
            // This line's endpoints and the point a are expressed in that local frame before
            // projecting.
            inv.TransFormPts(pts);
            inv.TransFormPts(ref a);

            //** チェックポイントから２次元ラインの位置をだす **//
            Line3DRat l1 = new Line3DRat(pts[0], pts[1]);
            // MapPointToLine works in plan and returns z = 0.
            Point3DRat ipl = l1.MapPointToLine(a);
            // When the local line is not degenerate in plan, the parameter is recovered with
            // GetIpos2D and re-evaluated with GetPoint, so the projected point gets the line's own
            // z at that position.
            if (pts[0].x != pts[1].x || pts[0].y != pts[1].y)
                ipl = l1.GetPoint(l1.GetIpos2D(new Point2DRat(ipl)));

            //** ここが答え、再度座標変換して元に戻したときの答え **//
            mat.TransFormPts(ref ipl);

            return ipl;
        }
        /// <summary>
        /// この線分をベクトル角度方向にいくつかの距離をのばした線分を返す
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        internal Line3DRat PerpendicularLine(Rational angle, Rational len)
        {
            //** ラインの角度計算 **//
            Rational angle1 = Rational.FindAngle(this.Vec.To2DRat);

            // The perpendicular is built from the origin and translated to Start at the end.
            Point3DRat P1 = new Point3DRat((Rational)0, (Rational)0, (Rational)0);

            //** 指定方向への角度を足し込む **//
            angle1 += angle;
            // A single wrap folds sums in the range -360..720 into 0..360. Cos and sin accept any
            // angle, so values outside that range still give the same direction.
            if (angle1 >= (Rational)360)
            {
                angle1 -= (Rational)360;
            }
            else if (angle1 < (Rational)0)
            {
                angle1 += (Rational)360;
            }

            //** 角度を指定して、その長さから値を求める **//
            P1.X = len * (Rational)Math.Cos((double)Rational.ToradianD(angle1));
            // The offset has zero z, so the returned line lies level with Start.
            P1.Y = len * (Rational)Math.Sin((double)Rational.ToradianD(angle1));

            //** 新しい線分を生成する **//
            Line3DRat l = new Line3DRat(new Point3DRat((Rational)0, (Rational)0, (Rational)0), P1);

            //** この線分を初期線分の始点座標に移動させる **//
            l.Move(this.Start);

            // The returned line runs from Start to Start plus the offset, and its squared length
            // was set by the constructor and remains valid after the Move.
            return l;
        }
    }
}
