using System;

using System.Drawing;
using System.Windows.Forms;

using norvoTia.Objects;
using norvoTia.sdGeometry;
using System.Security.Permissions;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.View;



namespace norvoTia.Objects
{
    /// <summary>
    /// OutputWinow를 커스터마이징 하려면 생성자부분에서 그 속성을 부여해줘야 한다.
    /// 사용자 편리성을 위해 부여해 주지 않았다.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.ComponentModel.LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
    public class sdWindowSelectionRect
    {

        /// <summary>
        /// 윈도우 선택영역의 색을 결정하는 속성이다. 
        /// Window 선택을 투명하게 나타낼 수도 있다  Blue 또는 Green,White  선택가능하다 
        /// </summary>
        public Color WindowSelection { get { return SelectWindow; } set { SelectWindow = value; selectionWindowCol[0] = SelectWindow.R / 255f; selectionWindowCol[1] = SelectWindow.G / 255f; selectionWindowCol[2] = SelectWindow.B / 255f; selectionWindowCol[3] = transparency / 255f; } }
        /// <summary>
        /// 교차 선택 영역의 색을 결정하는 속성이다.
        /// </summary>
        public Color CrossSelection { get { return IntersectionWindow; } set { IntersectionWindow = value; intersectionWindowCol[0] = IntersectionWindow.R / 255f; intersectionWindowCol[1] = IntersectionWindow.G / 255f; intersectionWindowCol[2] = IntersectionWindow.B / 255f; intersectionWindowCol[3] = transparency / 255f; } }
        /// <summary>
        /// 그라폐 지역 윈도우 선택이 geometry라인과 교차하는 색을 결정하는 속성이다 White 가 Default 색이다
        /// </summary>
        public Color PenColor { get { return PenLineColor; } set { PenLineColor = value; penColor[0] = PenLineColor.R / 255f; penColor[1] = PenLineColor.G / 255f; penColor[2] = PenLineColor.B / 255f; penColor[3] = transparency / 255f; } }

        /// <summary>
        /// true일 경우 윈도우 선택영역을 Fill 하고 false일 경우 채우지 않는다.
        /// </summary>
        public bool Fill { get { return fill; } set { fill = value; } }
        /// <summary>
        /// 윈도우 선택영역의 투명도를 설정할 수 있다.
        /// </summary>
        public int Transparency { get { return transparency; } set { transparency = value; selectionWindowCol[3] = transparency / 255f; } }

        /// <summary>
        /// Window 선택 라인의 크기를 설정할 수 있다.
        /// </summary>
        public float LineSize { get { return lineSize; } set { lineSize = value; } }
        float[] penColor = new float[4];
        /// <summary>
        /// RGBA values from 0 to 1, derived from SelectWindow by the WindowSelection setter.
        /// </summary>
        float[] selectionWindowCol = new float[4];
        float[] intersectionWindowCol = new float[4];
        bool fill;
        /// <summary>
        /// Stored as 0 to 255 and divided by 255 into each colour's alpha.
        /// </summary>
        int transparency;
        Color PenLineColor;
        Color SelectWindow;
        Color IntersectionWindow;
        float lineSize;
        /// <summary>
        /// Window 선택영역의 전체 속성을 정의하고 있다. 
        /// Fill 은 채울것인지 선택할 수 있으며 Transparency 0~255 까지 투명도를 결정할 수 있다.
        /// WindowSelection 은 전체 윈도우를 선택하였을 경우 선택되는 색을 결정할 수 있으며 Blue, Green, White 로 선택 할 수 있다
        /// CrossSelection 은  전체 윈도우를 선택하였을 경우 선택되는 색을 결정할 수 있으며 Blue, Green, White 로 선택 할 수 있다
        /// PenColor 은 아웃풋 윈도우가 geometry 와 교차할 경우 하일라이팅 되는 색을 결정할 수 있다 White 가  Default 색이다
        /// </summary>
        public sdWindowSelectionRect()
        {
            this.fill = true;
            this.transparency = 150;
            this.SelectWindow = Color.Blue;
            // The intersection colour is set here as a field; intersectionWindowCol is filled
            // below through CrossSelection.
            this.IntersectionWindow = Color.Green;
            // The arrays are made again here, so the setters below write into fresh arrays.
            this.penColor = new float[4];
            this.selectionWindowCol = new float[4];
            this.intersectionWindowCol = new float[4];
            this.lineSize = 1.0f;
            // Setting these through the properties, not the fields, also fills the float RGBA
            // arrays. The alpha in each comes from the transparency of 150 set above.
            this.PenColor = Color.White;
            // WindowSelection is assigned again after the field to fill selectionWindowCol.
            this.WindowSelection = Color.Blue;
            this.CrossSelection = Color.Green;

        }
        static sdWindowSelectionRect()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(sdWindowSelectionRect));
        }

    }
}
