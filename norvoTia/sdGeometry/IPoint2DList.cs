/*
 * Extends the Point2D collection contract into an indexed list with add, insert, remove, search
 * and clear. IsFixedSize and IsReadOnly report which changes an implementer accepts.
 */
using System.ComponentModel;

namespace norvoTia.sdGeometry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IPoint2DList : IPoint2DCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        Point2D this[int index] { get; set; }

        int Add(Point2D value);
        void Clear();
        bool Contains(Point2D value);
        int IndexOf(Point2D value);
        void Insert(int index, Point2D value);
        void Remove(Point2D value);
        void RemoveAt(int index);
    }
}
