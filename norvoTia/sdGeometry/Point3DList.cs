using System;
using System.Collections.Generic;

namespace norvoTia.sdGeometry {
    /// <summary>A non-thread-safe <see cref="Point3D"/> list; the storage is in <see cref="PointListBase{T}"/>.</summary>
    [Serializable]
    public class Point3DList : PointListBase<Point3D>, IPoint3DList, IPoint3DCollection {

        public Point3DList() : base(16) {
        }

        public Point3DList(int capacity) : base(capacity) {
        }

        public Point3DList(Point3DList collection) : base(collection) {
        }

        public Point3DList(Point3D[] array) : base(array) {
        }

        /// <summary>
        /// A linear scan using Point3D.Equal with a tolerance, unlike Contains, which uses exact
        /// equality.
        /// </summary>
        public bool ContainsValue(Point3D value, double tol) {
            for (int i = 0; i < Count; i++)
                if (_array[i].Equal(value, tol))
                    return true;
            return false;
        }

        /// <summary>
        /// As ContainsValue, but only x and y are compared, so points that differ only in z match.
        /// </summary>
        public bool Contains2DValue(Point3D value, double tol) {
            for (int i = 0; i < Count; i++)
                if (_array[i].Distance2D(value) < tol)
                    return true;
            return false;
        }

        public IPoint3DEnumerator GetEnumerator() {
            return new Enumerator(this);
        }

        /// <summary>
        /// The points with z dropped, in the same order.
        /// </summary>
        public List<Point2D> To2DList() {
            List<Point2D> result = new List<Point2D>(Count);
            for (int i = 0; i < Count; i++)
                result.Add(new Point2D(_array[i].x, _array[i].y));
            return result;
        }

        [Serializable]
        private sealed class Enumerator : PointListEnumerator, IPoint3DEnumerator {
            internal Enumerator(Point3DList list) : base(list) {
            }
        }
    }
}
