/*
 * Keeps the faces, vertices and face splitters used to apply a boolean operation to faces of
 * solids. GetOrCreateBucket files each face under the hash string of its rational normal or of
 * that normal's inverse, so both orientations along one direction share a bucket. Within a bucket,
 * the face goes to the splitter whose plane holds it. CheckAllBuckets then copies every bucketed
 * splitter into the flat splitters list and runs the operation on each, stopping at the first
 * failure. Clear resets all four collections so the registry can be reused.
 */
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.Objects.Solid;

namespace App.Geometry.Splitting
{
    using Solids = global::Solids;
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class FaceRegistry
    {
        internal List<norvoTia.Objects.Solid.sd3dFace> Faces;

        internal List<norvoTia.Objects.Solid.sd3dVertex> Vertices;

        /// <summary>
        /// Flat list that CheckAllBuckets fills from splittersByNormal and RemoveFace searches
        /// first. GetOrCreateBucket never adds to it.
        /// </summary>
        private List<Solids.FaceSplitting.FaceSplitter> splitters;

        /// <summary>
        /// Key is ToHashString of a face's GetRationalNormal result or of its inverse. Each list holds
        /// one splitter per distinct plane with that orientation.
        /// </summary>
        private Dictionary<string, List<Solids.FaceSplitting.FaceSplitter>> splittersByNormal;

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        internal FaceRegistry()
        {
            Faces = new List<norvoTia.Objects.Solid.sd3dFace>();
            Vertices = new List<norvoTia.Objects.Solid.sd3dVertex>();
            splitters = new List<Solids.FaceSplitting.FaceSplitter>();
            splittersByNormal = new Dictionary<string, List<Solids.FaceSplitting.FaceSplitter>>();
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        internal void Clear()
        {
            // Each splitter drops its faces before the list is emptied. splittersByNormal is
            // emptied as well, so no bucket survives.
            for (int i = 0; i < splitters.Count; i++)
            {
                splitters[i].ClearFaces();
            }

            Faces.Clear();
            splitters.Clear();
            splittersByNormal.Clear();
            Vertices.Clear();
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        internal bool CheckAllBuckets(
            norvoTia.Objects.Solid.sd3dSolid a,
            norvoTia.Objects.Solid.sd3dSolid b,
            norvoTia.Objects.Solid.sd3dSolid c,
            BooleanOperations.BooleanOperation2 operation,
            List<norvoTia.Objects.Solid.sd3dFace> faces
        )
        {
            // Each bucket's splitters are appended in dictionary enumeration order, and the loop
            // below runs them in that order.
            foreach (var bucket in splittersByNormal.Values)
            {
                splitters.AddRange(bucket);
            }

            // Returns false as soon as one splitter reports failure, and later splitters are not
            // run. With no splitters at all, the method returns true.
            bool result = false;
            for (int i = 0; i < splitters.Count; i++)
            {
                result = splitters[i].ApplyBooleanOperation(a, b, c, operation, faces);
                if (!result)
                {
                    return false;
                }
            }

            return true;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        internal void RemoveFace(norvoTia.Objects.Solid.sd3dFace face)
        {
            // Removes the face only from the first splitter in splitters that contains it.
            // Splitters held only in splittersByNormal are searched next.
            for (int i = 0; i < splitters.Count; i++)
            {
                if (splitters[i].ContainsFace(face))
                {
                    splitters[i].Faces.Remove(face);
                    return;
                }
            }

            foreach (var bucket in splittersByNormal.Values)
            {
                for (int i = 0; i < bucket.Count; i++)
                {
                    if (bucket[i].ContainsFace(face))
                    {
                        bucket[i].Faces.Remove(face);
                        return;
                    }
                }
            }
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        internal Solids.FaceSplitting.FaceSplitter GetOrCreateBucket(
            norvoTia.Objects.Solid.sd3dFace face
        )
        {
            // The key for the face's own normal is tried first, then the key for its inverse. For
            // example, a face with normal (0,0,-1) finds a bucket created for (0,0,1) through the
            // second lookup.
            bool found = false;

            string key = face.GetRationalNormal().ToHashString();

            if (splittersByNormal.ContainsKey(key))
            {
                found = true;
            } else
            {
                key = face.GetRationalNormal().InverseVec().ToHashString();
                if (splittersByNormal.ContainsKey(key))
                {
                    found = true;
                }
            }

            // The first splitter in the bucket whose IsOnPlane accepts the face receives it. A
            // parallel but distinct plane falls through to a new splitter appended to the same
            // bucket.
            if (found)
            {
                for (int i = 0; i < splittersByNormal[key].Count; i++)
                {
                    if (splittersByNormal[key][i].IsOnPlane(face))
                    {
                        splittersByNormal[key][i].AddFace(face);
                        return splittersByNormal[key][i];
                    }
                }

                Solids.FaceSplitting.FaceSplitter splitter = new Solids.FaceSplitting.FaceSplitter(
                    face
                );
                splitter.AddFace(face);
                splittersByNormal[key].Add(splitter);
                return splitter;
            } else
            {
                // When neither key exists, key still holds the inverse normal's hash from the
                // second lookup. The new bucket is therefore stored under the inverse of this
                // face's normal, and later faces of either orientation still reach it through the
                // two lookups.
                splittersByNormal.Add(
                    key,
                    new List<Solids.FaceSplitting.FaceSplitter>()
                );
                Solids.FaceSplitting.FaceSplitter newSplitter = new Solids.FaceSplitting.FaceSplitter(
                    face
                );
                newSplitter.AddFace(face);
                splittersByNormal[key].Add(newSplitter);
                return newSplitter;
            }
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        internal Solids.FaceSplitting.FaceSplitter GetBucket(
            norvoTia.Objects.Solid.sd3dFace face
        )
        {
            // Delegates wholly, so this also creates a bucket or splitter and adds the face when
            // nothing matches. It is not a read-only lookup.
            return GetOrCreateBucket(face);
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        static FaceRegistry()
        {
            // Validate throws LicenseException without a valid license, which makes the type
            // unusable.
            System.ComponentModel.LicenseManager.Validate(typeof(FaceRegistry));
        }
    }
}
