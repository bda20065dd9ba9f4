/*
 * Builds a sphere whose vertices are pushed outward by a grayscale heightmap and draws an
 * elevation legend over the 3D view. On load, Heightmap copies each pixel's red channel into a
 * flat array. Each sphere vertex is then turned into longitude and latitude, mapped to a pixel of
 * that image, and moved outward along its ray from the origin by an amount scaled from that
 * pixel's height. The overlay handler runs on each draw and sizes a title plus seven colored
 * swatches with value labels from the box it is given. LoadBmpFileTriangle must run before Height,
 * which reads the array and size fields it fills.
 */
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.SymbolTable;
using norvoTia.Utility;
using System;
using System.Windows;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TextureMapping
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets up display options first, then builds and deforms the sphere, and only after that
        /// fixes the orbit center and zooms, so both use the final displaced geometry.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.BackgroundColor.SynColor = Color.White;
            norvoTiaCtrl1.MouseDoubleClick += norvoTiaCtrl1_MouseDoubleClick;
            this.norvoTiaCtrl1.Document.OnDrawOverlay += Document_OnDrawOverlay;
            //関数とドキュメントオブジェクトを関連づける
            norvoTiaCtrl1.Document.ShowViewCube = true;
            norvoTiaCtrl1.Document.AnimateOrient.On = true;   //回転時にアニメートさせます。

            norvoTiaCtrl1.Document.ShowUCSIcon = false;
            //文字入力時に表示されるカーソルを非表示にする。

            norvoTiaCtrl1.Document.AutoInput = false;
            //文字スタイルを変更
            norvoTiaCtrl1.Document.ActiveTextStyle.ChangeFont(new sdFont("Time New Romans", 10), 10, 10);
            //ビットマップ文字(高速描画用文字)のサイズを15に変更
            norvoTiaCtrl1.Document.ActiveBitmapFont.ChangeBitmapSize(15);
            //投影面の形式を平行投影で作成します。
            norvoTiaCtrl1.Document.ActiveView.Projection = ProjType.Orthographic;

            Heightmap hm = new Heightmap();
            hm.LoadBmpFileTriangle("world4.jpg");
            sdTextureItem tmi = norvoTiaCtrl1.Document.TextureMng.Add("Printable-World-Map-Elevation-Wik25.bmp");
            // The same seg value is passed for both subdivision arguments, so raising it adds
            // vertices for the displacement loop below to walk.
            int seg = 500;
            sdPolyface pface = norvoTiaCtrl1.Document.AddSphere(Point3D.Zero, 1, tmi,360,seg,seg);
            pface.GouraudOn = true;
            pface.WireFrameOn = false;

            // For example, vertex (1,0,0) gives latitude 0 and longitude 0, which maps to pixel
            // (width/2, height/2). With h = max/2, hh = 0.05 and the vertex moves to distance
            // 1.05. Since h never exceeds max, hh stays within [0, 0.1].
            for (int i = 0; i < pface.VertexList.Count; i++)
            {
                Point2D oSp = CartesianToSpherical(pface.VertexList[i]);
                Point2D oCy = SphericalToCylinder(oSp, hm.MAP_SIZEWIDTH, hm.MAP_SIZEHEIGHT);
                
                // The casts truncate toward zero, and a longitude of π gives x equal to width,
                // which Height wraps back to column 0.
                var h = hm.Height((int)oCy.x, (int)oCy.y);
                var hh = (double) h/hm.max *.1;
                Line3D ln = new Line3D(Point3D.Zero, pface.VertexList[i]);
                Point3D pt = ln.GetPointAbs(ln.Length+hh);
                pface.VertexList[i] = pt ;
            }

            pface.LineColor.FromSystemColor(System.Drawing.Color.White);
            norvoTiaCtrl1.Document.OrbitCtr = norvoTiaCtrl1.Document.GetCtrOfObjects();
            norvoTiaCtrl1.Document.AutoCalCenterOfOrbit =false;
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
            norvoTiaCtrl1.Document.renderer.SetLightTwoSide(false);
        }



        /// <summary>
        /// Layout is scaled from the box height. With the title and margin still 0,
        /// item_group_height = height/30*4.8/7, so a box 30 units tall gives about 0.686. The title
        /// sits two such heights below the top, and each swatch steps down two more.
        /// </summary>
        void Document_OnDrawOverlay(object sender, sdRenderMisc render, sdBox box)
        {
            if (this.norvoTiaCtrl1.Document == null) return;
            
            

            Color[] color = new Color[7] { Color.Red,
                Color.Pink ,
                Color.Plum ,
                Color.Purple,
                Color.RosyBrown,
                Color.Green,
                Color.Blue};
            // Labels pair by index with color, and cnt is taken from color.Length, so both arrays
            // must keep the same length.
            double[] value = new double[7] { .95, .85, .75,.65,.55,.45,.35};
            var  hgt_txt = 0.0;  //文字の高さ
           
                var hgt_margin = 0.0;  //上下のすきまの高さ
                Point3D pt = new Point3D(box.min.x, box.max.y, 0);
                Point3D mn = pt;
                mn = box.min;
                double cnt = color.Length;
                var gheight = pt.y - mn.y;
                double item_group_height = (gheight - (hgt_txt + hgt_margin)) / 30 * 4.8 / 7;

                hgt_txt = 2 * item_group_height;
                var margin_top = pt.y - hgt_txt;
                double hgt_item = item_group_height;
                double hgt_rect = item_group_height / 3;
                double font_height = 1.0;
                double x_item = pt.x + item_group_height * 4;

            //３Ｄ描画の「深さバッファ」を利用しない。
            render.DisableDepthTest();

                sdText txt_title = norvoTiaCtrl1.Document.CreateText("Elevation", new Point3D(x_item + item_group_height * 1.5, margin_top, 0));
                txt_title.Height = hgt_item * font_height;
                txt_title.LineColor.ColorIndex = 7;   //線の色
                //線をアンチエイリアスにして滑からに表示する。
                render.EnableAntiAliaseLine();
                norvoTiaCtrl1.Document.DrawEntity(txt_title);
                //線の描画をエイリアスにする(描画がはやくなります)。
                render.DisableAntiAliaseLine();
            
            sdSolid pfoc =null;
            for (int i = 0; i < cnt; i++)
                {
                    margin_top -= hgt_item * 2;
                    Point3D ptt = new Point3D(x_item, margin_top, 0);
                    pfoc = GenRectangle(ptt, hgt_item, hgt_item * 2, color[i]);
                    norvoTiaCtrl1.Document.DrawEntity(pfoc);
                    sdBitmapText txt = norvoTiaCtrl1.Document.CreateBitmapText(value[i].ToString(),
                    new Point3D(x_item + item_group_height * 1, margin_top, 0));
                    norvoTiaCtrl1.Document.DrawEntity(txt);
                }
            

            //３Ｄ描画の「深さバッファ」を利用する
            render.EnableDepthTest();
            
        }

        /// <summary>
        /// Builds the four corners around the origin (top-left, bottom-left, bottom-right,
        /// top-right), creates the solid, and then shifts each vertex by pos, so pos becomes the
        /// rectangle's center. w is the width and h the height.
        /// </summary>
        public sdSolid GenRectangle(Point3D pos, double w, double h, Color color)
        {
            Point3DList pts = new Point3DList();
            w /= 2;
            h /= 2;
            pts.Add(new Point3D(-w, h, 0));
            pts.Add(new Point3D(-w, -h, 0));
            pts.Add(new Point3D(w, -h, 0));
            pts.Add(new Point3D(w, h, 0));
            sdSolid pf = norvoTiaCtrl1.Document.CreateSolid(pts);
            pf.LineColor.FromSystemColor(color);

            for (int i = 0; i < 4; i++)
            {
                Point3DList ptList = pf.VertexList;
                pf.VertexList[i] = ptList[i] + pos;

            }
            return pf;
        }
        /// <summary>
        /// Assumes a unit-length point, since asin takes y directly. acos gives a longitude in [0,
        /// π], and it is negated when z &gt; 0, so (0,0,1) gives -π/2 and (0,0,-1) gives π/2. If
        /// acos returns NaN, the asin result is used instead.
        /// </summary>
        public Point2D CartesianToSpherical(Point3D pt)
        {
            double b = Math.Asin(pt.y);
            double l = Math.Acos(pt.x / Math.Cos(b));
            double lAlt = Math.Asin(pt.z / Math.Cos(b));
            if (double.IsNaN(l))
            {
                l = lAlt;
            }
            if( pt.z > 0)
            {
                l = -l;
            }
            return new Point2D(l, b);
        }

        /// <summary>
        /// Linearly maps longitude [-π, π] to [0, width] and latitude [-π/2, π/2] to [0, height].
        /// So latitude -π/2 lands on row 0, which LoadBmpFileTriangle fills from the image's bottom
        /// row.
        /// </summary>
        public Point2D SphericalToCylinder(Point2D pt, int width, int height)
        {
            double x = ((pt.x + Math.PI) / (2 * Math.PI)) * width;
            double y = ((pt.y + (Math.PI / 2)) / Math.PI) * height;
            return new Point2D(x, y);
        }
        /// <summary>
        /// A middle-button double click refits all objects into view and repaints.
        /// </summary>
        private void norvoTiaCtrl1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                norvoTiaCtrl1.Document.ZoomAll();
                norvoTiaCtrl1.Refresh();
            }
        }
    }

    public class Heightmap
    {
        public int MAP_SIZEWIDTH;
        public int MAP_SIZEHEIGHT;
        private byte[] g_HeightMap;
        /// <summary>
        /// Bytes are never negative, so starting max at 0 yields the true maximum.
        /// </summary>
        public int max = 0;
        public int min = 100;
        public Heightmap()
        {
        }

        /// <summary>
        /// Stores the array bottom-up: index x + y*width holds the pixel from image row height-1-y.
        /// Only the red channel is kept, so a color image contributes its red values alone.
        /// </summary>
        public void LoadBmpFileTriangle(string filename)
        {
            Bitmap image = new Bitmap(filename);
            g_HeightMap = new byte[ image.Width * image.Height];
            MAP_SIZEWIDTH = image.Width;
            MAP_SIZEHEIGHT = image.Height;
            int count = 0;
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                {
                    var col = image.GetPixel(x, image.Height-y-1);
                    g_HeightMap[count++] = col.R;
                        max = Math.Max(max, col.R);
                        min = Math.Min(min, col.R);
                }
        }


        public int Height(int x, int y)
        {
            return Height(g_HeightMap, x, y);
        }
        private int Height(byte[] pHeightMap, int X, int Y)					// This Returns The Height From A Height Map Index
        {
            // The modulo wraps a coordinate equal to or past the size back into range, for example
            // X = width becomes 0.
            int x = X % MAP_SIZEWIDTH;									// Error Check Our x Value
            int y = Y % MAP_SIZEHEIGHT;									// Error Check Our y Value

            if (pHeightMap.Length == 0)
                return 0;

            return pHeightMap[x + (y * MAP_SIZEWIDTH)];					// Index Into Our Height Array And Return The Height
        }
    }
}
