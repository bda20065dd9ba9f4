/*
 * Holds a polygon as rational 3D points, with a point count kept apart from the array length, and
 * tests a point against it in 2D.
 */
using System;
using System.Drawing.Drawing2D;

using System.Windows.Forms;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Utility;

using norvoTia.SymbolTable;
using norvoTia.External;
using norvoTia.External.Rendering;
namespace PolygonPoints
{
    [Serializable]
    class PolygonPointBuffer
    {
        internal int PointCount;
        internal Point3DRat[] Points;
        private bool isClosed;
        internal void Clear()
        {
            Points = null;
            PointCount = 0;
        }
        internal void Allocate(int count)
        {
            PointCount = count;
            // The array gets 10 spare slots beyond count: Allocate(4) gives length 14 with
            // PointCount 4, and only the first PointCount entries form the polygon.
            Points = new Point3DRat[count + 10];
        }

         
         

        internal int LocatePoint(Point3DRat point, bool includeBoundary)
        {
            // Projects the first PointCount points to 2D and lets sdMath classify the projected
            // query point against them.
            Point2DRat[] ptsproceed2d = new Point2DRat[PointCount];
            for (int i = 0; i < PointCount; i++)
            {
                ptsproceed2d[i] = Points[i].To2DRat;
            }

            return sdMath.ClassifyPointInPolygonRat(point.To2DRat, ptsproceed2d, PointCount);
        }
    }
}
