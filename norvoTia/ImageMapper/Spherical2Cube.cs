/*
 * Converts an equirectangular panorama, whose width spans 2π of azimuth and whose height spans π
 * of polar angle, into six square cube-face images, and optionally into one cross-shaped cube
 * texture. ConvertSphericalToCube pads the source to a 2:1 aspect and describes each face of a
 * cube with half-side 300 by two edge lines. It queues one GenerateMapThread work item per face on
 * the thread pool, then blocks on a shared ManualResetEvent. The GenerateMap overloads fill a face
 * by walking one line across its columns and another down its rows. Each face point is projected
 * onto an origin-centred sphere, turned into angles, and used to sample the panorama. All six work
 * items share one locked UnsafeBitmap source, which is unlocked only after the wait returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using norvoTia.sdGeometry;
using norvoTia.Time;
using System.Threading;

namespace ImageMapper
{
    public class Spherical2cube
    {
        /// <summary>
        /// Scales bmp so that a p.x by p.y window centred on it fits inside size, then centres the
        /// result. Any area the drawn image does not cover keeps the new bitmap's initial pixels.
        /// </summary>
        internal Bitmap FitImageToSize(Bitmap bmp, Size size, Point3D p)
        {
            int width = bmp.Width;
            int heigth = bmp.Height;
            float scale = 0;
            float scale_width = 0;
            float scale_height = 0;
            // The scale comes from the window p, not from bmp's own size, and the smaller axis
            // ratio wins so the whole window fits.
            scale_width = (float)(size.Width / p.x);
            scale_height = (float)(size.Height / p.y);
            if (scale_height < scale_width)
            {
                scale = scale_height;
            }
            else
            {
                scale = scale_width;
            }
            Bitmap out_bmp = new Bitmap(size.Width, size.Height);

            Graphics gh = Graphics.FromImage(out_bmp);
            gh.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // sh and sw are how far the window is inset from bmp's edges; they are negative when
            // the window is larger than bmp. Example: a 1000x400 bmp with size and p both 1000x500
            // gives scale 1 and sh = -50, so it is drawn at (0, 50) with a 50-pixel band above and
            // below.
            float sh = (heigth-(float)p.y) / 2;
            float sw = (width-(float)p.x) / 2;

            float  delta_h = (size.Height -(float)p.y*scale) / 2;
            float  delta_w = (size.Width- (float)p.x*scale) / 2;
            gh.DrawImage(bmp,(int)(-sw * scale + delta_w),(int)( -sh * scale + delta_h), width * scale, heigth * scale);

            gh.Dispose();

            return out_bmp;

        }

            /// <summary>
            /// Renders one cube face into a width by height image and saves it to filename. Columns
            /// follow l0 and rows follow l1, which is shifted to each column's position on l0. Each
            /// face point is cast from the origin onto the sphere of the given radius and sampled
            /// from imgBitmap with GetPixel.
            /// </summary>
            public void GenerateMap(
            Line3D l0,
            Line3D l1,
            int width,
            int height,
            double radius,
            Bitmap imgBitmap,
            String filename
            )
        {
            double u = 0.0;
            double v = 0.0;
            // The image's horizontal axis spans u..du, which is 0..2π of azimuth, and its vertical
            // axis spans v..dv, which is 0..π of polar angle.
            double du = Math.PI * 2;
            double dv = Math.PI;

            double theta = 0;
            double phi = 0;

            /* Create a new image of the correct size for generating the texture map */
            Bitmap img = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Graphics gh = Graphics.FromImage(img);
            Color bgCol = Color.Black;
            SolidBrush bgColor = new SolidBrush(bgCol);

            gh.FillRectangle(bgColor,new Rectangle(0,0,width,height));

            // Both the column parameter on l0 and the row parameter on l1 step by 1/width.
            double delta_x = 1.0 / width;

            // old_start stays at the origin, so every ray is cast from the sphere's centre through
            // the face point.
            Point3D old_start = new Point3D(0, 0, 0);
            Point3D start = l0.Start;
            Point3D sub = new Point3D(0, 0, 0);
            Point3D[] it = new Point3D[2];
            Point3D org = new Point3D(0, 0, 0);

            // The fixed 1.5-radian angle feeds the y/z transform applied to each sphere hit before
            // its angles are computed.
            double cos0 = Math.Cos(1.5);
            double sin0 = Math.Sin(1.5);
        
            int imgWidth = imgBitmap.Width;
            int imgHeight = imgBitmap.Height;

            for (int i = 0; i < width; i++)
            {
                /* Compute the start->end and skip to it */
                Point3D dest = l0.GetPoint((delta_x * i));
                // Moving l1 by the offset from the previous column keeps its start on l0. start is
                // then advanced, so each move is incremental.
                sub = dest - start;
                l1.Move(sub);
                start = dest;

                for (int j = 0; j < height; j++)
                {
                    /* Find the intersection of this line with the sphere. */
                    Point3D p = l1.GetPoint(((double)delta_x * j));
                    int found = 0;

                    // Only pixels whose ray meets the sphere are written; the others keep the
                    // black fill.
                    if (
                            sdMath.LineCircleIntersection(
                        old_start,
                        p,
                        it,
                        true,
                        org,
                        radius,
                        ref found))
                    {

                        it[0].y = ((it[0].y * cos0) + (it[0].z * sin0)) / (sin0 * sin0 + cos0 * cos0);
                        it[0].z = (it[0].z - (it[0].y * sin0)) / cos0;


                      // phi is the polar angle from +z. theta is first taken from x alone, so it
                      // lies in [0, π].
                      phi =   Math.Acos(it[0].z / radius);
                      theta = Math.Acos(it[0].x / (radius * Math.Sin(phi)));
                        // At the poles sin(phi) is 0 and the division gives NaN or infinity. The
                        // code then tries y, and falls back to 0 if that also fails.
                        if (double.IsNaN(theta))
                        {
                            theta = Math.Asin(it[0].y / (radius * Math.Sin(phi)));
                            if (double.IsNaN(theta))
                            {
                                theta = 0;
                            }
                        }

                        // Rebuilds the point from the angles to settle the sign ambiguity of acos.
                        // It tries -theta, then -phi, and flips theta again if neither combination
                        // lands within 0.0001 of the hit.
                        Point3D check = new Point3D();
                        check.x = radius * Math.Sin(phi) * Math.Cos(theta);
                        check.y = radius * Math.Sin(phi) * Math.Sin(theta);
                        check.z = radius * Math.Cos(phi);
                        if (check.Distance(it[0]) > 0.0001)
                        {
                            theta = -theta;
                            check.x = radius * Math.Sin(phi) * Math.Cos(theta);
                            check.y = radius * Math.Sin(phi) * Math.Sin(theta);
                            check.z = radius * Math.Cos(phi);
                            if (check.Distance(it[0]) > 0.0001)
                            {
                                theta = -theta;
                                phi = -phi;
                                check.x = radius * Math.Sin(phi) * Math.Cos(theta);
                                check.y = radius * Math.Sin(phi) * Math.Sin(theta);
                                check.z = radius * Math.Cos(phi);
                                if (check.Distance(it[0]) > 0.0001)
                                {
                                    theta = -theta;
                                }
                            }
                        }

                        if (!double.IsNaN(theta))
                        {
                            // min and max are passed as du then u, which reverses the axis: X =
                            // (2π - theta) / 2π * (imgWidth - 1). Example: with imgWidth 1001,
                            // theta = π/2 gives 750.
                            int imgCoordinatesX = MapToPixel(imgWidth - 1, du, u, theta);
                            int imgCoordinatesY = MapToPixel(imgHeight - 1, v, dv, phi);

                            // Wraps X by one image width at a time. Angles outside [0, 2π] come
                            // from the negated theta.
                            if (imgCoordinatesX > imgWidth - 1)
                            {
                                imgCoordinatesX -= imgWidth;
                            }
                            else if (imgCoordinatesX < 0)
                            {
                                imgCoordinatesX += imgWidth;
                            }

                            if (imgCoordinatesY > imgHeight - 1)
                            {
                                imgCoordinatesY -= imgHeight;
                            }
                            else if (imgCoordinatesY < 0)
                            {
                                imgCoordinatesY += imgHeight;
                            }

                            Color c = imgBitmap.GetPixel(imgCoordinatesX, imgCoordinatesY);

                            // Rows are written bottom-up, so j = 0 lands on the last image row.
                            img.SetPixel(i, height-j-1, c);
                        }

                    }
                }


            }

            img.Save(filename);
        }

        /// <summary>
        /// Faster variant of the Bitmap overload that reads and writes pixels through locked
        /// UnsafeBitmap buffers. It moves the row point along a single axis instead of calling
        /// GetPoint, and it projects onto the sphere with this class's own LineCircleIntersection.
        /// </summary>
        public void GenerateMap(
        Line3D l0,
        Line3D l1,
        int width,
        int height,
        double radius,
        UnsafeBitmap imgBitmap,
        String filename
        )
        {
            double u = 0.0;
            double v = 0.0;
            double du = Math.PI * 2;
            double dv = Math.PI;

            double theta = 0;
            double phi = 0;
            // The sphere radius used here is half of the radius passed in.
            radius = radius / 2;


            /* Create a new image of the correct size for generating the texture map */
            Bitmap img = new Bitmap(width, height, PixelFormat.Format32bppArgb);

            // The output buffer must stay locked while SetPixel runs. It is unlocked before Save
            // at the end.
            UnsafeBitmap imgMapBitmap = new UnsafeBitmap(img);
            imgMapBitmap.LockBitmap();

            double delta_x = 1.0 / width;

            Point3D start = l0.Start;
            Point3D sub = new Point3D(0, 0, 0);
            Point3D[] it = new Point3D[2];
            it[0] = new Point3D(0, 0, 0);
            it[1] = new Point3D(0, 0, 0);

            double cos0 = Math.Cos(1.5);
            double sin0 = Math.Sin(1.5);
            double div = sin0 * sin0 + cos0 * cos0;

            int imgWidth = imgBitmap.Bitmap.Width;
            int imgHeight = imgBitmap.Bitmap.Height;

            // dx is negative, -2π/(imgWidth-1), which flips the horizontal axis the same way as
            // the other overload. dy is π/(imgHeight-1).
            double dx = (u - du) / (imgWidth - 1);
            double dy = (dv - v) / (imgHeight - 1);

            // The negated squared radius is the c that RaySphereOptimize expects. There b = -4ac
            // becomes 4·|p|²·r², which is positive.
            double radId = -radius*radius;
            Point3D vecInter = new Point3D();

            bool yLine = false;

           
            // A row line with any y change is stepped along y. Otherwise it is stepped along z, as
            // on the top and bottom faces built in ConvertSphericalToCube.
            if (Math.Abs(l1.Delta.y) > 0)
            {
                yLine = true;
            }
            Point3D ptLine = new Point3D();
            // Per-row increments in y or z, each 1/width of l1's delta.
            double dlx = l1.Delta.y * delta_x;
            double dly = l1.Delta.z * delta_x;

            for (int i = 0; i < width; i++)
            {
                /* Compute the start->end and skip to it */
                Point3D dest = l0.GetPoint((delta_x * i));
                sub = dest - start;
                l1.Move(sub);
                start = dest;
                // Each column restarts the row walk at l1's moved start. Only one coordinate of
                // vecInter then changes per row.
                vecInter = l1.Start;

                 ptLine = l1.Start;
                
                 for (int j = 0; j < height; j++)
                 {
                     if (yLine)
                     {
                         vecInter.y = ptLine.y + dlx * j;
                     }
                     else
                     {
                         vecInter.z = ptLine.z + dly * j;
                     }
                    // Projects vecInter onto the sphere along the ray from the origin and writes
                    // the hit into it[0]. It fails only when vecInter is within about 0.03 of the
                    // origin.
                    if (LineCircleIntersection(
                        vecInter,
                        it,
                        true,
                        radId))
                    {
                        it[0].y = ((it[0].y * cos0) + (it[0].z * sin0)) / div;
                        it[0].z = (it[0].z - (it[0].y * sin0)) / cos0;


                        // The ratio is clamped to [-1, 1] because rounding can push it just past
                        // the domain of Acos, which would give NaN.
                        phi = Math.Acos(Math.Max(-1.0, Math.Min(1.0, it[0].z / radius)));
                        double cosTheta = it[0].x / (radius * Math.Sin(phi));
                        // At a pole sin(phi) is 0. A zero x then makes 0/0 = NaN, which is
                        // replaced by 1, meaning theta = 0. A nonzero x gives ±infinity, which the
                        // clamp below handles.
                        if (double.IsNaN(cosTheta))
                        {
                            cosTheta = 1.0;
                        }
                        theta = Math.Acos(Math.Max(-1.0, Math.Min(1.0, cosTheta)));

                        // Acos only yields [0, π]. If the rebuilt y disagrees with the hit's y,
                        // the point lies on the other half, so theta becomes negative.
                        float v3 = (float)(radius * Math.Sin(phi) * Math.Sin(theta));
                        if (Math.Abs(v3 - it[0].y) > 0.0001)
                        {
                            theta = -theta;
                        }



                        // Example: with imgWidth 1001, theta = -π/2 gives X = 2.5π·1000/2π = 1250,
                        // which wraps to 249. phi in [0, π] maps Y to 0..imgHeight-1.
                        int imgCoordinatesX = (int)((theta - du) / dx );
                        int imgCoordinatesY = (int)((phi - v) / dy);

                        if (imgCoordinatesX > imgWidth - 1)
                        {
                            imgCoordinatesX -= imgWidth;
                        }



                        PixelData c = imgBitmap.GetPixel(imgCoordinatesX, imgCoordinatesY);
                        imgMapBitmap.SetPixel(i, height-j-1, c);
                      
                    }
                }


            }
            imgMapBitmap.UnlockBitmap();
            img.Save(filename);
        }

        /// <summary>
        /// Finds where the ray from the origin through p1 meets a sphere at the origin. rad is the
        /// negated squared radius, and the hit goes into pList[0], which must already hold a
        /// Point3D.
        /// </summary>
        public static bool LineCircleIntersection(
 Point3D p1,
 Point3D[] pList,
 bool CheckSegment,
 double rad)
        {
            double mu1 = 0;
   
            bool bFlag = RaySphereOptimize(p1, rad, ref mu1);
            if (!bFlag)
            {
                return false;
            }

            // Scales p1 by mu1 = r/|p1| so the result lies exactly on the sphere.
            pList[0].x = p1.x * mu1;
            pList[0].y = p1.y * mu1;
            pList[0].z = p1.z * mu1;
            return true;
        }

        /// <summary>
        /// Solves for the ray parameter that lands on the sphere. Example: p2 = (300,300,300) and c
        /// = -150² give a = 270000 and b = 4·270000·22500, so mu1 = sqrt(b)/(2a) ≈ 0.2887 =
        /// 150/519.6.
        /// </summary>
        public static bool RaySphereOptimize(Point3D p2, double c, ref double mu1)
        {
            double a = p2.x * p2.x + p2.y * p2.y + p2.z * p2.z;
            double b = -4 * a * c;
            // Rejects points too close to the origin to normalise, and any c that would make b
            // negative.
            if (Math.Abs(a) < 0.001 || b < 0)
            {
                mu1 = 0;
                return false;
            }
            mu1 = Math.Sqrt(b) / (2 * a);
            return true;
        }

        /// <summary>
        /// Linear map of value from [min, max] onto [0, size], truncated toward zero. A reversed
        /// range flips the axis.
        /// </summary>
        private int MapToPixel(double size, double min, double max, double value)
        {
            double pos = (value - min) / (max - min) * size;
            return (int)pos;
        }
    

        /// <summary>
        /// Splits the panorama in texName into six face images, written to textureName[0..5], which
        /// must hold at least six entries. When cubeTexturePath is not empty, it also writes a
        /// cross layout of those faces.
        /// </summary>
        public void ConvertSphericalToCube(List<string> textureName,  double radius,string texName,string cubeTexturePath)
        {
            TimeGetTime.GetBeginTime();
            Bitmap bitmap = new Bitmap(texName);
           
      
            int width = bitmap.Width;
            // The panorama is treated as 2:1, so the expected height is half the width.
            int height = width / 2;
            

            string newName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "imageCon.jpg");
            // A source shorter than 2:1 is fitted into width by width/2 and saved to a fixed
            // temp-file path, which is shared by every call. Otherwise the original file is used.
            if (bitmap.Height< height)
            {
                bitmap =FitImageToSize(bitmap,new Size(width,height),new Point3D(width,height,0));
                bitmap.Save(newName);
            }
            else
            {
                newName = texName;
            }
            

            Image img = new Bitmap(newName);
            Bitmap img1 = new Bitmap(img);
            // Each face is 2·dd = 600 pixels square, and the cube's half-side equals dd.
            double dd = 300;
            width = (int)dd * 2;
            height = (int)dd * 2;
            Bitmap img2 = new Bitmap(width, height, PixelFormat.Format32bppArgb);


      
            Graphics gh = Graphics.FromImage(img2);
            Color bgCol = Color.White;
            SolidBrush bgColor = new SolidBrush(bgCol);

            gh.FillRectangle(bgColor, new Rectangle(0, 0, width, height));

            int sub = 0;
            double offset = dd + sub;
            // The source stays locked for every face task and is unlocked only after all of them
            // have finished.
            UnsafeBitmap imgBitmap = new UnsafeBitmap(img1);
            imgBitmap.LockBitmap();

            


            // For each face, l0 is the top edge walked across the columns and l1 is the edge
            // walked down the rows. Indices 0 to 3 are the side faces at z=+o, x=+o, z=-o and
            // x=-o, in that order around the cube.
            Line3D[] l0 = new Line3D[6];
            Line3D[] l1 = new Line3D[6];

            l0[0] = new Line3D(new Point3D(-offset, offset, offset), new Point3D(offset, offset, offset));
            l1[0] = new Line3D(new Point3D(-offset, offset, offset), new Point3D(-offset, -offset, offset));
            l0[1] = new Line3D(new Point3D(offset, offset, offset), new Point3D(offset, offset, -offset));
            l1[1] = new Line3D(new Point3D(offset, offset, offset), new Point3D(offset, -offset, offset));
            l0[2] = new Line3D(new Point3D(offset, offset, -offset), new Point3D(-offset, offset, -offset));
            l1[2] = new Line3D(new Point3D(offset, offset, -offset), new Point3D(offset, -offset, -offset));
            l0[3] = new Line3D(new Point3D(-offset, offset, -offset), new Point3D(-offset, offset, offset));
            l1[3] = new Line3D(new Point3D(-offset, offset, -offset), new Point3D(-offset, -offset, -offset));
            // Face 4 is y=+o and face 5 is y=-o. Their row lines run along z, so GenerateMap steps
            // them in z rather than y.
            l0[4] = new Line3D(new Point3D(-offset, offset, -offset), new Point3D(offset, offset, -offset));
            l1[4] = new Line3D(new Point3D(-offset, offset, -offset), new Point3D(-offset, offset, offset));
            l0[5] = new Line3D(new Point3D(-offset, -offset, offset), new Point3D(offset, -offset, offset));
            l1[5] = new Line3D(new Point3D(-offset, -offset, offset), new Point3D(-offset, -offset, -offset));
            // Both statics are shared by all six work items. They must be reset before queuing so
            // the wait below matches this call's six faces.
            GenerateMapThread.TotalThreadCount = 6;
            GenerateMapThread.doneEvent = new ManualResetEvent(false);

            for (int i = 0; i < 6; i++)
            {

                GenerateMapThread GMT = new GenerateMapThread(l0[i], l1[i], this, width, sub, height, dd, textureName[i],imgBitmap);
                ThreadPool.QueueUserWorkItem(new WaitCallback(GMT.ThreadPoolCallback), i);

            }
            // Blocks until the shared done event is set. Only after that is it valid to unlock the
            // source and read the face files.
            GenerateMapThread.doneEvent.WaitOne();
            GC.Collect();
      
     imgBitmap.UnlockBitmap();
            TimeGetTime.GetEndTime();
            TimeGetTime.DisplayTime("说明转换完成");
            if (cubeTexturePath != "")
            {

                // The canvas is 4 faces wide and 4 tall. The cross occupies rows h/2 to 3.5h: face
                // 5 sits above the middle row, faces 3, 0, 1 and 2 run left to right, and face 4
                // sits below.
                Bitmap cubeBitmap = new Bitmap(width * 4, height * 4, PixelFormat.Format32bppArgb);
                Graphics gh2 = Graphics.FromImage(cubeBitmap);
                Color bgCol2 = Color.White;
                gh2.FillRectangle(new SolidBrush(bgCol2), new Rectangle(0, 0, width * 4, height * 4));

                Bitmap bitmap1 = null;

                // The face images are reread from the textureName paths the face tasks wrote.
                gh2.DrawImage(new Bitmap(textureName[5]), new Point(width, height / 2));
                bitmap1 = new Bitmap(textureName[4]);
                gh2.DrawImage(bitmap1, new Point(width, height * 2 + height / 2));
                gh2.DrawImage(new Bitmap(textureName[3]), new Point(0, height + height / 2));
                gh2.DrawImage(new Bitmap(textureName[0]), new Point(width, height + height / 2));
                gh2.DrawImage(new Bitmap(textureName[1]), new Point(width * 2, height + height / 2));
                gh2.DrawImage(new Bitmap(textureName[2]), new Point(width * 3, height + height / 2));
                cubeBitmap.Save(cubeTexturePath);
                gh2.Dispose();
            }
        }
    }
}
