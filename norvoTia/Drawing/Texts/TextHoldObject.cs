/*
 * Wraps one text object (pObj cast to sdMText) that is held inside another object.
 * UpdateDisplayMatrix combines the holder's transform with a base matrix and asks the text for its
 * transformed bounds, which refresh middlePoint, screenSize and textZ. It stores the result as the
 * 16-element displayMat. The draw paths push that matrix and let the text draw itself using
 * screenSize, with textZ added in the detailed paths. The last argument to DrawWithDetail is true
 * from DrawLeader and false from the chained DrawBody. Chained colour comes from the text's
 * LineColor instead of SetColor.
 */
using System;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

namespace Drawing.Texts
{
/// <summary>
/// License validation runs in the static constructor; a rejected license makes type initialization
/// throw.
/// </summary>
[Serializable]
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class TextHoldObject : sdHoldObj
    {
        public static int TextHoldCount;
        private double textZ;//这里的z坐标为文本图元的z坐标，但在绘图过程中要用到这个变量，因而定为私有变量进行记录
        #region     构造函数

        /// <summary>
        /// 带图元的构造
        /// </summary>
        /// <param name="inObj">The in obj.</param>
        /// <param name="inHoldLine">The in hold line.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TextHoldObject(sdBase inObj, sdBase inHoldLine)
            : base(inObj,inHoldLine)
        {
            TextHoldCount++;
            parentObj = inObj;
            topParent = inHoldLine;
        }

        #endregion

        /// <summary>
        /// 绘制图元到渲染板
        /// </summary>
        /// <param name="D">渲染窗.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer D)
        {
            if (IsEffectivelyFrozen())
                return;

            sdMText MTex = this.pObj as sdMText;

            if (this.CheckFrustumStatus(D) == false)
                return;

            D.PushMatrix();
            D.MultMatrix16(this.displayMat);
            // There is no middle-point fallback here; screenSize goes to the text's own
            // DrawWithLimit.
            MTex.DrawWithLimit(D, screenSize);
            D.PopMatrix();

        }
        /// <summary>
        /// 添加绘制数据
        /// </summary>
        /// <param name="D"></param>
        /// <param name="chain"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawLeader(IRenderer D, bool chain)
        {
            if (IsEffectivelyFrozen())
                return;

            sdMText MTex = this.pObj as sdMText;

            if (this.CheckFrustumStatus(D) == false)
                return;

            if (chain)
            {
                // Uses the text's own LineColor value in OpenGL form.
                D.Set2DColor(MTex.LineColor._colorOgl);
            }
            D.PushMatrix();
            D.MultMatrix16(this.displayMat);

            MTex.DrawWithDetail(D, screenSize, textZ, true);
            D.PopMatrix();
        }

        /// <summary>
        /// 重写：摄像机变换后矩阵。
        /// </summary>
        /// <param name="D">渲染器.</param>
        /// <param name="chain">选择链.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer D, bool chain)
        {
            if (IsEffectivelyFrozen())
                return;

            sdMText mtex = this.pObj as sdMText;
            if (chain)
            {
                D.Set2DColor(mtex.LineColor._colorOgl);
            }
            D.PushMatrix();
            D.MultMatrix16(this.displayMat);
            mtex.DrawWithDetail(D, screenSize, textZ, false);
            D.PopMatrix();
        }


        /// <summary>
        /// Reports a complex line style, while CountPatternVertices leaves its argument unchanged,
        /// so text adds no pattern vertices.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override bool HasComplexLineStyle()
        {
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void CountPatternVertices(ref int temp)
        {
        }

        /// <summary>
        /// Appends a single point: the text's first vertex in display space.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AppendVertices(Point3DList s)
        {
            sdMText sMT = this.pObj as sdMText;
            Point3D[] point3d = new Point3D[1];
            point3d[0] = sMT.VertexList[0];
            this.GetDisplayMatrix().TransFormPts(point3d);
            s.Add(point3d[0]);
        }
        /// <summary>
        /// 重写：设置此图元的基本变换矩阵。
        /// </summary>
        /// <param name="_base">此图元的基本变换矩阵.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void UpdateDisplayMatrix(sdMatrix _base)
        {
            // When transform is the identity, tmp is a clone of _base; otherwise it is a clone of
            // transform combined with _base through matrix4x4PreMultiply. Cloning the arrays keeps
            // transform.mat from being overwritten.
            sdMatrix tmp = new sdMatrix();
            if (transform.IsIdentity())
            {
                tmp.mat = (double[,])_base.mat.Clone();
            }
            else
            {
                tmp.mat = (double[,])transform.mat.Clone();
                _base.matrix4x4PreMultiply(_base.mat, tmp.mat);
            }

            // The cached middlePoint, screenSize and textZ are refilled by reference from tmp, so
            // they follow the latest matrix.
            this.pObj.GetTransformedBounds(ref this.middlePoint, ref this.screenSize, ref this.textZ, tmp);

            // A new 16-element array is allocated on every call, and Past4x4to16MatrixOpenGL fills
            // it from tmp for MultMatrix16.
            this.displayMat = new double[16];
            sdMatrix.Past4x4to16MatrixOpenGL(tmp.mat, displayMat);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static TextHoldObject()
        {
            // Runs once before the first use of TextHoldObject.
            System.ComponentModel.LicenseManager.Validate(typeof(TextHoldObject));
        }
    }
}
