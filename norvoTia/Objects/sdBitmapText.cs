using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;
using Converters.BitTextStyle;
using FrustumCulling;
using CullingLines;
using DrawState;
using OffsetTools;

namespace norvoTia.Objects
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [Serializable()]
    public class sdBitmapText : sdBase
    {
        /// <summary>
        /// Validate the license
        /// </summary>
        static sdBitmapText()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(sdBitmapText));
        }

        #region Variable

        /// <summary>
        /// 텍스트 렌더링에 사용되는 좌표들
        /// </summary>
        internal Point3D RasterPosition;

        /// <summary>
        /// 텍스트 Entity에 사용되는 문자열 데이터
        /// </summary>
        string text;

        /// <summary>
        /// Font handle
        /// </summary>
        private int fontHandle;

        internal float ExtraSpacing;

        /// <summary>
        /// 텍스트 justification
        /// </summary>
        internal TextJustification Justification;

        private double[] local;

        /// <summary>
        /// 변환 행렬에 의해 변환이 된 후의 좌표 값들
        /// </summary>
        internal Point3D[] Corners;

        internal sdBitTextStyle TextStyle;

        /// <summary>
        /// frame을 보여 줄것 인지 text만 화면에 출력 할 것인지 가르는 인스턴스
        /// </summary>
        private bool drawFrame;

        #endregion

        #region Properties

        /// <summary>
        /// 비트맵 텍스트의 텍스트의 폰트의 높이를 계산하여 리턴한다.
        /// </summary>
        public double Height
        {
            get {
                return TextStyle.GetTextHeight(Text);
            }
        }

        /// <summary>
        /// 비트맵 텍스트의 타입을 변경하여 준다.
        /// </summary>
        [TypeConverter(typeof(BitTextStyleConverter))]
        public string Style
        {
            get {
                return TextStyle.Style;
            }
            set
            {
                // With no document there is no font list to look in, so the style is left
                // unchanged. The set is ignored in that case, and the same applies during loading
                // before the object is attached.
                if (document == null)
                    return;
                if (TextStyle != null && TextStyle.Style == value)
                    return;
                // A name the font list lacks leaves the style unchanged. A text read with such a
                // name has no TextStyle: Height, GetFont and GetFontSize cannot be used then, while
                // drawing and corner computation skip the font instead.
                sdBitTextStyle textList = document.FontBitmapList.Find(value);
                if (textList == null)
                    return;
                TextStyle = textList;
                UpdateGeometry();
            }
        }

        /// <summary>
        /// 비트맵 텍스트가 렌더링 되었을때 테두리의 유무
        /// </summary>
        public bool DrawFrame
        {
            get { return drawFrame; }
            set { drawFrame = value; }
        }

        /// <summary>
        /// Font 
        /// </summary>
        internal sdFont GetFont()
        {
            return TextStyle.Font;
        }

        /// <summary>
        /// Font 
        /// </summary>
        internal void SetFont(sdFont value)
        {
            TextStyle.currentFont = value;
        }

        public sdBitTextStyle FontType
        {
            get
            {
                return TextStyle;
            }
            set
            {
                TextStyle = value;
                UpdateGeometry();
            }
        }

        /// <summary>
        /// 비트맵 텍스트에 그려지는 문자열
        /// </summary>
        public string Text
        {
            get {
                return text;
            }
            set
            {
                text = value;
                UpdateGeometry();
            }
        }

        /// <summary>
        /// 비트맵 텍스트 Align속성
        /// </summary>
        public TextJustification Align
        {
            get { return Justification; }
            set { Justification = value; UpdateGeometry(); }
        }
        /// <summary>
        /// 모서리 점과 점사이의 길이
        /// </summary>
        public double Length
        {
            // This is the distance from Corners[0] to Corners[1], the bottom edge of the frame,
            // which is the text width after transforms.
            get { return Corners[0].Distance(Corners[1]); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// 생성자
        /// This is the constructor of sdBitmapText. Initializes the Font Bitmap text.
        /// </summary>
        public sdBitmapText()
        {
            RasterPosition = new Point3D();

            local = new double[16];

            Corners = new Point3D[4];
            VertexList = new Point3DList(1);

            Corners[0] = new Point3D(0, 0, 0);
            Corners[1] = new Point3D(0, 0, 0);
            Corners[2] = new Point3D(0, 0, 0);
            Corners[3] = new Point3D(0, 0, 0);
        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="tmptext">비트맵 텍스트에 출력 시킬 문자열</param>
        /// <param name="pos">좌표</param>
        internal sdBitmapText(string tmptext, Point3D pos)
        {
            RasterPosition = new Point3D();

            local = new double[16];

            Corners = new Point3D[4];
            VertexList = new Point3DList(1);

            Corners[0] = new Point3D(0, 0, 0);
            Corners[1] = new Point3D(0, 0, 0);
            Corners[2] = new Point3D(0, 0, 0);
            Corners[3] = new Point3D(0, 0, 0);

            text = tmptext;

            VertexList.Add(pos);
        }

        #endregion

        #region Methods

        /// <summary>
        /// 꼭지점들을 line 형태로 리턴한다.
        /// </summary>
        /// <returns>꼭지점 line</returns>
        internal override FrustumCullShape CreateCullInfo()
        {
            FrustumCullShape tmpCurve = new FrustumCullShape();

            for (int i = 0; i < Corners.Length; i++)
            {
                // The wrap to index 0 closes the frame into four edges. This assumes exactly four
                // corners.
                tmpCurve.Lines.Add(new LineItem(Corners[i], Corners[(i + 1) % 4]));
            }
            return tmpCurve;
        }

        /// <summary>
        /// 객체의 동적 표현을 위한 render process
        /// </summary>
        /// <param name="render">Renderer</param>
        internal override void RenderOverlay(IRenderer render)
        {
            render.SetXorColor(LineColor._colorOgl);

            DrawText(render);
        }

        /// <summary>
        /// Render process.
        /// </summary>
        /// <param name="render">Renderer</param>
        internal override void RenderGeometry(IRenderer render)
        {
            DrawUnlit(render);

            DrawText(render);

            render.DisablePolygonStipple();
        }

        /// <summary>
        /// Call DrawUnlit
        /// </summary>
        /// <param name="color"> Render Color</param>
        internal override void DrawColored(bool color)
        {
            IRenderer render = document.ActiveRenderer;
            DrawUnlit(render);

            DrawText(render);
            render.DisablePolygonStipple();
        }

        /// <summary>
        /// render process for sdBitmapText.
        /// </summary>
        /// <param name="render"> Renderer</param>
        internal override void RenderShaded(IRenderer render)
        {
            DrawUnlit(render);

            DrawText(render);
            render.DisablePolygonStipple();
        }

        /// <summary>
        /// sdBitmapText 객체의 렌더링 프로세스 콜하는 메서드
        /// </summary>
        internal override void DrawWireframe()
        {
            IRenderer render = document.ActiveRenderer;
            DrawText(render);
        }

        /// <summary>
        /// Draws the text for highlighting.
        /// </summary>
        /// <param name="renderer"> Renderer</param>
        internal override void DrawHighlight(IRenderer renderer)
        {
            DrawText(renderer);
        }

        /// <summary>
        /// Draws the text body.
        /// </summary>
        /// <param name="renderer">Renderer</param>
        internal override void DrawBody(IRenderer renderer)
        {
            DrawText(renderer);
        }

        /// <summary>
        /// Draws the bitmap text.
        /// </summary>
        /// <param name="render">Renderer</param>
        internal override void Draw(IRenderer render)
        {
            DrawText(render);
        }

        /// <summary>
        /// sdBitmapText 객체를 리스트에 추가하는 프로세스 수행.
        /// </summary>
        /// <param name="p"> sdBitmapText 객체를 추가하는 List</param>
        internal override void ExportTo(DrawLists p)
        {
            p.FlatObjects.Add(this);
        }

        /// <summary>
        /// 비트맵 텍스트 객체의 copy 생성
        /// </summary>
        /// <returns>비트맵 텍스트 copy 객체</returns>
        public override sdBase Clone()
        {
            sdBitmapText tmp = new sdBitmapText();
            CloneInto(tmp);
            tmp.text = text;
            // The style object is shared, not copied, so a change to its font affects both the
            // original and the clone.
            tmp.SetTextStyle(TextStyle);
            // Align is set through the property and so runs UpdateGeometry last. This needs a
            // document and an active renderer, and it needs the vertex copied by CloneInto.
            tmp.Align = Align;
            return tmp;
        }

        /// <summary>
        /// 좌표를 설정한 후 Rend 한다.
        /// </summary>
        /// <param name="vertexNum">버텍스 숫자</param>
        /// <param name="point">좌표</param>
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            base.SetWorldVertex(vertexNum, point);
            // Regen rebuilds the corners from the moved vertex, which keeps the frame in step with
            // the anchor.
            Regen();
        }

        /// <summary>
        /// 창 좌표를 설정 한 후 Rend 한다.
        /// </summary>
        /// <param name="vertexNum"> 버텍스 숫자</param>
        /// <param name="pt0">좌표</param>
        public override void SetWindowVertex(int vertexNum, Point2D pt0)
        {
            base.SetWindowVertex(vertexNum, pt0);
            Regen();
        }

        /// <summary>
        /// 비트맵 텍스트 렌더링 프로세스 함수
        /// </summary>
        internal void DrawText(IRenderer a)
        {
            if (Frozen)
                return;
            // Text is drawn only when it has exactly one anchor vertex. An object made with the
            // default constructor has none and draws nothing until a vertex is added.
            if (VertexList.Count != 1)
                return;

            // The raster position must be set before the font renders, because bitmap glyphs are
            // drawn at the current OpenGL raster position.
            a.glRasterPos3d(RasterPosition);

            if (TextStyle != null && TextStyle.bitmapFont != null)
            {
                TextStyle.bitmapFont.Render(text);
            }

            if (DrawFrame)
            {
                a.DrawLineLoop(Corners);
            }
        }

        /// <summary>
        /// Sets the text style.
        /// </summary>
        /// <param name="a">텍스트 스타일</param>
        internal void SetTextStyle(sdBitTextStyle a)
        {
            TextStyle = a;
        }

        /// <summary>
        /// Get wire frame data for OpenGL DisplayList
        /// </summary>
        /// <param name="wireLine">Wire Line Data</param>
        /// <param name="colorLine">Line Color Data</param>
        /// <param name="count">Counter</param>
        /// <param name="NumVert">Vertex Number</param>
        internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {

        }

        /// <summary>
        /// 비트맵 텍스트 객체를 다시 렌더링 시킨다. (갱신)
        /// </summary>
        public override void Regen()
        {
            UpdateGeometry();
            base.Regen();
        }

        /// <summary>
        /// 비트맵 텍스트 객체를 다시 렌더링 시킨다.
        /// </summary>
        public void RegenAll()
        {
            Regen();
        }

        /// <summary>
        /// 비트맵 텍스트 객체의 월드 좌표를 갱신 한다.
        /// </summary>
        internal void UpdateGeometry()
        {
            if (VertexList.Count == 0)
                return;
            UpdateWorldCorners(false);
        }

        /// <summary>
        /// 비트맵 텍스트의 각 좌표를 월드 좌표로 변환한다.
        /// </summary>
        /// <param name="current">page 스크롤 및 화면 출력 유/무</param>
        internal void UpdateWorldCorners(bool current)
        {
            Point3D tmp;
            // The corners are built in window space and then mapped back to world space one by
            // one. The world frame must therefore be rebuilt after any view change, or it no
            // longer matches the drawn bitmap text.
            Point3D[] temp = ComputeCorners(out tmp, current);

            for (int i = 0; i < 4; i++)
            {
                if (current)
                {
                    Corners[i] = Document.ActiveRenderer.GetWorldPointCurrent(temp[i]);
                }
                else
                {
                    Corners[i] = Document.ActiveRenderer.GetWorldPoint(temp[i]);
                }
            }

            if (current)
            {
                RasterPosition = Document.ActiveRenderer.GetWorldPointCurrent(tmp);
            }
            else
            {
                RasterPosition = Document.ActiveRenderer.GetWorldPoint(tmp);
            }

            // Bounds are read from Corners, so they have to be refreshed after Corners is
            // rewritten.
            UpdateBounds();
        }

        /// <summary>
        /// 비트맵 텍스트의 모서리 점을 계산하는 프로세스
        /// </summary>
        /// <param name="a">텍스트 위치</param>
        /// <param name="b">페이지 스크롤을 위한 유/무</param>
        /// <returns>모서리 점들의 좌표</returns>
        internal Point3D[] ComputeCorners(out Point3D a, bool b)
        {
            // Width comes from the glyph box's right edge and height from ascender plus the
            // absolute descender, so the frame stays the same height for any string in one font.
            // With no style or bitmap font, the size stays 0 by 0 and all four corners collapse
            // onto the anchor.
            double height = 0;
            double descender = 0;
            sdSize size = new sdSize(0, 0);

            if (TextStyle != null && TextStyle.bitmapFont != null)
            {
                float lowerLeftX = 0;
                float lowerLeftY = 0;
                float lowerLeftZ = 0;
                float upperRightX = 0;
                float upperRightY = 0;
                float upperRightZ = 0;

                TextStyle.bitmapFont.BBox(Text,
                    ref lowerLeftX, ref lowerLeftY, ref lowerLeftZ,
                    ref upperRightX, ref upperRightY, ref upperRightZ);

                height = TextStyle.bitmapFont.Ascender();
                descender = Math.Abs(TextStyle.bitmapFont.Descender());

                sdBox box = new sdBox();
                box.min.x = 0;
                box.min.y = lowerLeftY;
                box.max.x = upperRightX;
                box.max.y = upperRightY;
                size.Width = upperRightX;
                size.Height = height + descender;
            }

            double tmpwidth = size.Width;
            double tmpheight = size.Height;

            sdMatrix matTemp = new sdMatrix();
            matTemp.SetIdentity();
            Point3D offsetPt = new Point3D(0, 0, 0);
            // Left alignment and any value not listed below leave the offset at zero. The anchor
            // is then the left end of the text baseline.
            if (Justification != TextJustification.left)
            {
                if (Justification == TextJustification.right)
                {
                    offsetPt.X = -tmpwidth;
                }
                else if (Justification == TextJustification.center)
                {
                    offsetPt.X = -tmpwidth / 2.0f;
                }
                else if (Justification == TextJustification.middleLeft || Justification == TextJustification.middle)
                {
                    // The vertical offsets work in window units and rest on the same descender
                    // value as the frame. Example: height 15 and descender 3 give an offset of
                    // 4.5, which lifts the baseline so the frame is centred on the anchor.
                    offsetPt.y = -descender + tmpheight / 2.0f;
                }
                else if (Justification == TextJustification.middleCenter)
                {
                    offsetPt.X = -tmpwidth / 2.0f;
                    offsetPt.y = -descender + tmpheight / 2.0f;
                }
                else if (Justification == TextJustification.middleRight)
                {
                    offsetPt.X = -tmpwidth;
                    offsetPt.y = -descender + tmpheight / 2.0f;
                }
                else if (Justification == TextJustification.topLeft)
                {
                    offsetPt.Y = tmpheight - descender;
                }
                else if (Justification == TextJustification.topCenter)
                {
                    offsetPt.X = -tmpwidth / 2.0f;
                    offsetPt.Y = tmpheight - descender;
                }
                else if (Justification == TextJustification.topRight)
                {
                    offsetPt.X = -tmpwidth;
                    offsetPt.Y = tmpheight - descender;
                }
                else if (Justification == TextJustification.bottomLeft)
                {
                    offsetPt.y = -descender;
                }
                else if (Justification == TextJustification.bottomCenter)
                {
                    offsetPt.X = -tmpwidth / 2.0f;
                    offsetPt.y = -descender;
                }
                else if (Justification == TextJustification.bottomRight)
                {
                    offsetPt.X = -tmpwidth;
                    offsetPt.y = -descender;
                }
            }

            // The anchor is taken from the first vertex in window space, so the result depends on
            // the active renderer's current view. The offset and the pixel-sized corners are added
            // after this step, which keeps the text the same size on screen at any zoom.
            a = Document.ActiveRenderer.GetWindowPoint(VertexList[0], b);
            a = a + offsetPt;

            Point3D[] temp = new Point3D[4];
            temp[0] = new Point3D(0, -tmpheight, 0);
            temp[1] = new Point3D(tmpwidth, -tmpheight, 0);
            temp[2] = new Point3D(tmpwidth, 0, 0);
            temp[3] = new Point3D(0, 0, 0);

            for (int i = 0; i < 4; i++)
            {
                temp[i] += a;

                // Shifting every corner up by the descender makes the frame start at the baseline
                // less descender. Example: ascender 12, descender -3, width 40, left alignment,
                // anchor at window (100,200): corners run from (100,188) to (140,203), so the
                // frame sits 3 below and 12 above the anchor.
                temp[i].y += descender;     //텍스트의 하단에 descender 적용
            }

            return temp;
        }

        /// <summary>
        /// 비트맵 텍스트에 대한 모서리 점을 계산하여 리턴한다.
        /// </summary>
        /// <param name="current">화면에 렌더에 대한 유/무</param>
        /// <returns>모서리 점들의 좌표</returns>
        internal Point3D[] GetCorners(bool current)
        {
            Point3D offsetpt;
            offsetpt = new Point3D();

            return ComputeCorners(out offsetpt, current);
        }

        /// <summary>
        /// 비트맵 텍스트를 다시 출력시키기 위해 유니코드 및 문자열 재배치
        /// </summary>
        /// <param name="a">유니코드 및 문자열</param>
        internal void worldMatrix(string a)
        {
            text = a;
            sdMatrix tmp16 = new sdMatrix();
            tmp16.SetIdentity();

            sdMatrix Tmp4 = tmp16.Inverse();
            sdMatrix.Past4x4to16Matrix(Tmp4.mat, local);
        }

        /// <summary>
        /// 비트맵 텍스트의 중심점을 계산하여 리턴한다.
        /// </summary>
        /// <returns>미드포인트 텍스트의 중심점들</returns>
        internal Point3D GetCenter()
        {
            return Corners[0].midPoint(Corners[2]);
        }

        /// <summary>
        /// 모서리 대각선 길이의 반을 리턴한다.
        /// </summary>
        /// <returns>대각선 길이의 반</returns>
        internal double GetHalfDiagonal()
        {
            // Corners 0 and 2 are opposite corners, so this is the radius of a circle around the
            // frame centre from GetCenter.
            return Corners[0].Distance(Corners[2]) / 2;
        }

        /// <summary>
        /// 비트맵 텍스트의 각 모서리의 좌표로 matrix 변환
        /// </summary>
        /// <param name="a">객체 좌표의 시작점</param>
        /// <param name="b">객체 좌표의 끝점</param>
        internal void UpdateMatrixFromAxis(Point3D a, Point3D b)
        {
            sdMatrix temp = new sdMatrix();
            sdMath.GetMatrixAx(a, b, temp);
            temp.TransFormPts(ocsPoints, 4);
            sdMatrix outmat = GetOCSMatrix();

            sdMatrix.Past4x4to16MatrixOpenGL(outmat.mat, local);
        }

        /// <summary>
        /// 비트맵 텍스트는 항상 frustum 안에 있는 것으로 처리한다.
        /// </summary>
        /// <param name="frus">frustum 참조자</param>
        /// <returns>항상 true</returns>
        internal override bool IsSphereInFrustum(sdFrustumClass frus)
        {
            // Culling always keeps the text. The corners depend on the view, so a sphere test
            // against a stale frame could hide visible text.
            return true;
        }

        internal double GetFontSize()
        {
            return TextStyle.filledWidth;
        }

        /// <summary>
        /// 비트맵 텍스트의 getwidth 값을 리턴한다.
        /// </summary>
        /// <returns>getwidth의 값</returns>
        internal double GetTextWidth()
        {
            return TextStyle.MeasureCellWidth(text);
        }

        /// <summary>
        /// 인덱스에 따른 꼭지점 리스트와 객체가 가지고 있는 정보를 가지고
        /// 꼭지점에 따른 값을 변화 시킨다.
        /// </summary>
        /// <param name="vertexNum"> 인덱스</param>
        /// <param name="vec"> 꼭지점</param>
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            base.OffsetVertex(vertexNum, vec);

            for (int i = 0; i < Corners.Length; i++)
            {
                // The translation is copied onto the cached corners so that the frame follows the
                // vertex without recomputing against the view.
                Corners[i] += vec;
            }
        }

        /// <summary>
        /// sdBitmapText 객체의 Matrix 변환 프로세스.
        /// </summary>
        /// <param name="mat">Matrix</param>
        public override void ApplyMatrix(sdMatrix mat)
        {
            base.ApplyMatrix(mat);

            sdMatrix tmpMat = GetOCSMatrix();

            sdMatrix.Past4x4to16MatrixOpenGL(tmpMat.mat, local);

            // Corners are moved directly by the matrix here without a recompute. They stay only as
            // correct as the next Regen, which rebuilds them from the vertex and the view.
            mat.TransFormPts(Corners, 4);
        }

        /// <summary>
        /// To Reset Box
        /// </summary>
        internal override void UpdateBounds()
        {
            // With no anchor, Corners holds only zeros or stale points, so the bounds are left as
            // they were.
            if (VertexList.Count == 0)
                return;
            maxBoundPoint.X = Corners[0].X;
            maxBoundPoint.Y = Corners[0].Y;
            maxBoundPoint.Z = Corners[0].Z;

            minBoundPoint.X = Corners[0].X;
            minBoundPoint.Y = Corners[0].Y;
            minBoundPoint.Z = Corners[0].Z;

            for (int i = 1; i < 4; i++)
            {
                // The else-if is enough because min and max both start at Corners[0]. A value
                // above max can never also be below min.
                if (maxBoundPoint.X < (Corners[i]).X)
                    maxBoundPoint.X = Corners[i].X;
                else if (minBoundPoint.X > (Corners[i]).X)
                    minBoundPoint.X = Corners[i].X;

                if (maxBoundPoint.Y < (Corners[i]).Y)
                    maxBoundPoint.Y = Corners[i].Y;
                else if (minBoundPoint.Y > (Corners[i]).Y)
                    minBoundPoint.Y = Corners[i].Y;

                if (maxBoundPoint.Z < (Corners[i]).Z)
                    maxBoundPoint.Z = Corners[i].Z;
                else if (minBoundPoint.Z > (Corners[i]).Z)
                    minBoundPoint.Z = Corners[i].Z;
            }

            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
        }

        /// <summary>
        /// Check Max Min
        /// </summary>
        internal override void ExpandBounds(ref Point3D max, ref Point3D mini)
        {
            if (Frozen) return;

            for (int i = 0; i < Corners.Length; i++)
            {
                // The else-if here depends on the caller passing max not less than mini. If both
                // start at the same point, a corner that sets max can no longer lower mini.
                if (max.x < Corners[i].x)
                    max.x = Corners[i].x;
                else if (mini.x > Corners[i].x)
                    mini.x = Corners[i].x;

                if (max.y < Corners[i].y)
                    max.y = Corners[i].y;
                else if (mini.y > Corners[i].y)
                    mini.y = Corners[i].y;

                if (max.Z < Corners[i].Z)
                    max.Z = Corners[i].Z;
                else if (mini.Z > Corners[i].Z)
                    mini.Z = Corners[i].Z;
            }
        }

        /// <summary>
        /// 비트맵 텍스트 객체의 Max, Min 좌표 갱신 프로세스
        /// </summary>
        /// <param name="max">Max Point</param>
        /// <param name="min">Min Point</param>
        /// <param name="render">Renderer</param>
        internal override void ExpandBounds(ref Point3D max, ref Point3D min, IRenderer render)
        {
            // This recomputes the corners in window space from the current view and does not use
            // the cached world Corners. The values come in window coordinates, not world ones.
            Point3D[] temp = GetCorners(false);

            foreach (Point3D item in temp)
            {
                if (max.X < item.X)
                    max.X = item.X;
                else if (min.X > item.X)
                    min.X = item.X;

                if (max.Y < item.Y)
                    max.Y = item.Y;
                else if (min.Y > item.Y)
                    min.Y = item.Y;

                if (max.Z < item.Z)
                    max.Z = item.Z;
                else if (min.Z > item.Z)
                    min.Z = item.Z;
            }
        }

        /// <summary>
        /// Find the extreme corner points in the frustum
        /// </summary>
        internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
        {
            double x = 0;
            double y = 0;

            for (int i = 0; i < Corners.Length; i++)
            {
                // Each corner is passed by reference, so the frustum call may change the cached
                // corner it reads.
                frus.GetFrustumZoomValue(ref Corners[i], ref x, ref y);

                if (x < mostLeft.Distance)
                {
                    mostLeft.Position = Corners[i]; mostLeft.Distance = x;
                }
                if (x > mostRight.Distance)
                {
                    mostRight.Position = Corners[i]; mostRight.Distance = x;
                }
                if (y < mostTop.Distance)
                {
                    mostTop.Position = Corners[i]; mostTop.Distance = y;
                }
                if (y > mostBottom.Distance)
                {
                    mostBottom.Position = Corners[i]; mostBottom.Distance = y;
                }
            }
        }

        /// <summary>
        /// Get clip point
        /// </summary>
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            Point3D[] temp = GetCorners(false);
            if (temp == null)
                return;

            Allpts = new Point3D[temp.Length];

            Array.Copy(temp, 0, Allpts, 0, temp.Length);
        }

        /// <summary>
        /// Serialize
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Resources.StringTable.GetString2(21030));
            Int32 __IVERSION = 1;
            writer.Write(__IVERSION);

            base.Serialize(writer);

            writer.Write(text);
            writer.Write((short)Justification);
            // Fields must be written in the same order as ReadData reads them: text, then
            // Justification as Int16, then the style name. With no TextStyle an empty name is
            // written.
            writer.Write(TextStyle != null ? TextStyle.Style : string.Empty);
        }

        public override void Deserialize(BinaryReader reader)
        {
            // The type tag string written first by Serialize is not read here. It is expected to
            // be consumed by the caller before this method runs. Only version 1 is accepted, and
            // any other version throws.
            Int32 __IVERSION = reader.ReadInt32();
            switch (__IVERSION)
            {
                case 1:
                    base.Deserialize(reader);
                    ReadData(reader);

                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        internal void ReadData(BinaryReader a)
        {
            text = a.ReadString();
            Justification = (TextJustification)a.ReadInt16();
            string tmpString = a.ReadString();
            // The style is set through the property, not the field, so that its name is looked up
            // in the document's font list. This needs the document to be attached already, or the
            // style is silently not applied.
            Style = tmpString;
            UpdateGeometry();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The fields are cleared after the base class is disposed, so any later drawing or
            // bounds call on this object will fail.
            TextStyle = null;
            local = null;
            Corners = null;
            text = null;
        }
        #endregion
    }
}
