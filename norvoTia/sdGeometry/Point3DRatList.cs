/*
 * Holds Point3DRat values in PointListBase storage, adding constructors and a typed enumerator;
 * Contains, IndexOf and Remove match points exactly through the Point3DRat.Equals override.
 */
using System;

namespace norvoTia.sdGeometry {
    /// <summary>A non-thread-safe <see cref="Point3DRat"/> list; the storage is in <see cref="PointListBase{T}"/>.</summary>
    [Serializable]
    public class Point3DRatList : PointListBase<Point3DRat>, IPoint3DRatList, IPoint3DRatCollection {

        /// <summary>
        /// Starts with room for 16 points, and the array doubles when an Add finds it full.
        /// </summary>
        public Point3DRatList() : base(16) {
        }

        public Point3DRatList(Point3DRatList collection) : base(collection) {
        }

        public IPoint3DRatEnumerator GetEnumerator() {
            return new Enumerator(this);
        }

        [Serializable]
        private sealed class Enumerator : PointListEnumerator, IPoint3DRatEnumerator {
            internal Enumerator(Point3DRatList list) : base(list) {
            }
        }
    }
}
