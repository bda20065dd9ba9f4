/*
 * Orders 2D points by a single coordinate for sorting, using two public switches that are read on
 * every comparison. XDir picks x or y, and Ascend picks the direction. With the defaults,
 * descending on x, x values 3, 1, 2 sort to 3, 2, 1.
 */
namespace norvoTia.sdGeometry
{
    using System.Collections.Generic;

    public class Point2DComparer : IComparer<Point2D>
    {
        /// <summary>
        /// False by default, so the order is descending unless a caller sets it. A change takes
        /// effect at the next Compare.
        /// </summary>
        public bool Ascend=false;
        public bool XDir=true;
        
        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IComparer&lt;Point2D&gt;
        /// reference. The other coordinate is ignored, so points sharing the key return 0, and
        /// List.Sort may leave such ties in any order.
        /// </summary>
        int IComparer<Point2D>.Compare(Point2D a, Point2D b)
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
