/*
 * Sorts solid faces into groups that share one rational normal. FaceGroupCollection.AddToGroups
 * walks its Groups list in order and asks each FaceGroup whether the face's GetRationalNormal
 * equals the group's Normal under EqualVec. The face joins the first group that matches, and
 * otherwise it seeds a new FaceGroup. A group's Normal is taken once from its seeding face and is
 * not reassigned afterwards, so every later face is compared against that first normal.
 */
using System;
using System.Collections.Generic;
using Mathematics.RationalNumbers;

namespace App.Geometry.Grouping
{
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class FaceGroup
    {
        /// <summary>
        /// Faces whose GetRationalNormal result equals Normal under EqualVec. AddFace keeps the list free
        /// of duplicates.
        /// </summary>
        public List<norvoTia.Objects.Solid.sd3dFace> Faces;

        /// <summary>
        /// Set in the constructor from the seeding face, and MatchesNormal compares every candidate
        /// face against it.
        /// </summary>
        public norvoTia.sdGeometry.Point3DRat Normal;

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        public FaceGroup(norvoTia.Objects.Solid.sd3dFace face)
        {
            Faces = new List<norvoTia.Objects.Solid.sd3dFace>();
            Normal = new norvoTia.sdGeometry.Point3DRat((Rational)0, (Rational)0, (Rational)0);
            Normal = face.GetRationalNormal();
            Faces.Add(face);
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        internal void AddFace(norvoTia.Objects.Solid.sd3dFace face)
        {
            // AddFace does not compare normals itself. AddToGroups calls MatchesNormal before it.
            if (!Faces.Contains(face)) Faces.Add(face);
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        internal bool MatchesNormal(norvoTia.Objects.Solid.sd3dFace face)
        {
            if (Normal.EqualVec(face.GetRationalNormal()))
                return true;
            else
                return false;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        static FaceGroup()
        {
            // LicenseManager.Validate throws LicenseException when no valid license is granted, so
            // the first use of the type then fails with a TypeInitializationException.
            System.ComponentModel.LicenseManager.Validate(typeof(FaceGroup));
        }
    }
}

namespace App.Geometry.Merging
{
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class FaceGroupCollection
    {
        public List<App.Geometry.Grouping.FaceGroup> Groups;

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        public FaceGroupCollection()
        {
            Groups = new List<App.Geometry.Grouping.FaceGroup>();
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        public void AddToGroups(norvoTia.Objects.Solid.sd3dFace face)
        {
            // A face joins at most one group, because the loop stops at the first match and
            // earlier groups take precedence. For example, with groups for (0,0,1) and (1,0,0), a
            // face with normal (1,0,0) fails the first test and is added to the second.
            bool found = false;
            for (int i = 0; i < Groups.Count; i++)
            {
                if (Groups[i].MatchesNormal(face))
                {
                    found = true;
                    Groups[i].AddFace(face);
                    break;
                }
            }

            // No group matched, which includes an empty Groups list, so the face seeds a new group
            // and fixes that group's Normal.
            if (!found)
            {
                App.Geometry.Grouping.FaceGroup group = new App.Geometry.Grouping.FaceGroup(face);
                Groups.Add(group);
            }
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )
        ]
        static FaceGroupCollection()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(FaceGroupCollection));
        }
    }
}
