/*
 * Holds the inputs for one face-splitting task: three solids, two face lists, a start index, a
 * shared FaceRegistry, an object list and a reference face, all fixed by the constructor. Every
 * job shares the static state. SetLimit sets the limit and resets the processed counter together,
 * and Gate is an event that starts unsignaled.
 */
using System.Collections.Generic;
using norvoTia.Objects.Solid;
using System.ComponentModel;

namespace App.Geometry.Tasks
{
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class FaceSplitJob
    {
        private norvoTia.Objects.Solid.sd3dFace referenceFace;

        public List<norvoTia.Objects.Solid.sd3dFace> FacesA;

        public List<norvoTia.Objects.Solid.sd3dFace> FacesB;

        private int startIndex;

        private App.Geometry.Splitting.FaceRegistry registry;

        public norvoTia.Objects.Solid.sd3dSolid SolidA;

        private static int processedCount;

        private norvoTia.Objects.Solid.sd3dSolid firstSolid;

        private norvoTia.Objects.Solid.sd3dSolid secondSolid;

        private norvoTia.Objects.Solid.ObjectListRat objects;

        public static System.Threading.ManualResetEvent Gate;

        private static int limit;

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        public FaceSplitJob(
            norvoTia.Objects.Solid.sd3dSolid a,
            List<norvoTia.Objects.Solid.sd3dFace> b,
            int c,
            App.Geometry.Splitting.FaceRegistry d,
            norvoTia.Objects.Solid.sd3dSolid e,
            norvoTia.Objects.Solid.sd3dSolid f,
            List<norvoTia.Objects.Solid.sd3dFace> g,
            norvoTia.Objects.Solid.ObjectListRat h,
            norvoTia.Objects.Solid.sd3dFace i
        )
        {
            // Parameters are stored out of declaration order. b becomes FacesA and g FacesB, e and
            // f become the first and second solid, c the start index and i the reference face. The
            // face lists share a type, as do the solids, so swapped arguments still compile.
            referenceFace = i;
            SolidA = a;
            FacesA = b;
            FacesB = g;
            startIndex = c;
            registry = d;
            firstSolid = e;
            secondSolid = f;
            objects = h;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        public static int GetLimit()
        {
            return limit;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        public static void SetLimit(int value)
        {
            // The counter is reset together with the limit, so counting restarts from zero under
            // each new limit.
            limit = value;
            processedCount = 0;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        public void OnCompleted(object state)
        {
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        static FaceSplitJob()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(FaceSplitJob));
            processedCount = 0;
            // Created unsignaled, so any WaitOne on Gate blocks until Set is called, and it stays
            // open after that until Reset.
            Gate = new System.Threading.ManualResetEvent(false);
            limit = 0;
        }
    }
}
