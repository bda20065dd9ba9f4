/*
 * Holds Point3DEx values in the growable array of PointListBase, adding only its constructors and
 * a typed enumerator built on PointListEnumerator.
 */
using System;

namespace norvoTia.sdGeometry {
    /// <summary>A non-thread-safe <see cref="Point3DEx"/> list; the storage is in <see cref="PointListBase{T}"/>.</summary>
    [Serializable]
    public class Point3DExList : PointListBase<Point3DEx>, IPoint3DExList, IPoint3DExCollection {

        public Point3DExList() : base(16) {
        }

        public Point3DExList(Point3DExList collection) : base(collection) {
        }

        public IPoint3DExEnumerator GetEnumerator() {
            // The enumerator records the list's version here, so any later change to the list
            // makes MoveNext and Current throw InvalidOperationException.
            return new Enumerator(this);
        }

        [Serializable]
        private sealed class Enumerator : PointListEnumerator, IPoint3DExEnumerator {
            internal Enumerator(Point3DExList list) : base(list) {
            }
        }
    }
}
