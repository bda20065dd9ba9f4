/*
 * Orders 3D points by x or y for sorting, with XDir choosing the axis and Ascend the direction,
 * both read on each comparison. The z coordinate is never compared, so points that differ only in
 * z, or in the unselected axis, tie at 0.
 */
namespace norvoTia.sdGeometry
{
    using System.Collections.Generic;

    public class Point3DComparer : IComparer<Point3D>
    {
        /// <summary>
        /// Defaults to false, which gives descending order: with a.x = 5 and b.x = 2 the descending
        /// branch returns -1, which places a first.
        /// </summary>
        public bool Ascend=false;
        public bool XDir=true;

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IComparer&lt;Point3D&gt;
        /// reference. Because List.Sort is not stable, tied points can come out in any order.
        /// </summary>
        int IComparer<Point3D>.Compare(Point3D a, Point3D b)
        {
            if(this.Ascend)
            {
                if(this.XDir)
                {
                    if(a.x>b.x)
                    {
                        return 1;
                    }
                    else if(a.x==b.x)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if(a.y>b.y)
                    {
                        return 1;
                    }
                    else if(a.y==b.y)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                if(this.XDir)
                {
                    if(a.x<b.x)
                    {
                        return 1;
                    }
                    else if(a.x==b.x)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if(a.y<b.y)
                    {
                        return 1;
                    }
                    else if(a.y==b.y)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
        }
    }
}
