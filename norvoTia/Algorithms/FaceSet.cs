/*
 * Sorts the faces of a solid into plain faces and faces with holes by nesting faces inside larger
 * ones. ResolveFaces resets and transforms every face in the shared list. It then keeps taking the
 * largest unprocessed face and asks PickLargestFrontFace for the largest other face, with a
 * differing normal, whose first vertex lies inside it. A found face is added to it as a hole;
 * otherwise the large face is finished. The TriangleCount of each face is the shared state marker:
 * 0 means unprocessed, 1 finished, and 10 taken as a hole.
 */
using System.Collections.Generic;
using System.ComponentModel;

using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;

namespace Algorithms
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class FaceSet
        //--------------------------------------
        //CLASS FaceSet
        //--------------------------------------
    {
        /// <summary>
        /// Holds the caller's list itself, since the constructor assigns the reference, so marker
        /// changes land on the caller's faces.
        /// </summary>
        List<sd3dFace> FacesComb;

        public FaceSet(List<sd3dFace> _FacesComb)
        {
            FacesComb = _FacesComb;
        }

        /// <summary>
        /// Runs once before the type is first used; LicenseManager.Validate throws when no valid
        /// license can be granted.
        /// </summary>
        static FaceSet()
        {
            LicenseManager.Validate(typeof(FaceSet));
        }

        public List<sd3dFace> ResolveFaces(sdMatrixRat _RefTransMat, sdMatrixRat _TransMat)
        //-----------------------------------------
        //This function sorts the faces into
        //faces with holes and plain faces.
        //-----------------------------------------
        //_RefTransMat is the rotation of the reference
        //model.
        //_TransMat transforms the faces.
        //-----------------------------------------
        //Return List of Faces
        //-----------------------------------------
        {
            List<sd3dFace> FacesA = new List<sd3dFace>();
            List<sd3dFace> FacesB = new List<sd3dFace>();

            int i;

            // Every face is reset to marker 0, so all of them start unprocessed, and its region is
            // built before the transform is applied.
            for (i = 0; i < FacesComb.Count; i++)
            {
                FacesComb[i].UpdateArea();
                FacesComb[i].TriangleCount = 0;

                FacesComb[i].EnsureIntersections();
                FacesComb[i].TransformBy(_TransMat);
            }

            List<sd3dFace> WorkingFaces;
            sd3dFace Working3dFace, FoundEntry;

            // Each pass marks exactly one face, either the hole as 10 or the working face as 1, so
            // the loop ends after at most FacesComb.Count passes.
            for (WorkingFaces = GetUnprocessedFaces(); WorkingFaces.Count > 0; WorkingFaces = GetUnprocessedFaces())
            {
                Working3dFace = FindLargestFace(WorkingFaces);

                // Only an empty list gives null, and the loop condition already rules that out.
                if (Working3dFace == null)
                {
                    break;
                }

                // Candidates are the other faces still marked 0.
                FoundEntry = PickLargestFrontFace(GetCandidateFaces(Working3dFace), Working3dFace, _TransMat);

                if (FoundEntry != null)
                {
                    // Marker 10 keeps the absorbed face out of every later pass and out of the
                    // result, which is built only from faces marked 1.
                    FoundEntry.TriangleCount = 10;

                    Working3dFace.AddHole(FoundEntry);

                    // The region is reloaded and transformed again so that later inside tests see
                    // the new hole.
                    Working3dFace.Intersections.Loaded = false;
                    Working3dFace.EnsureIntersections();
                    Working3dFace.TransformBy(_TransMat);

                }
                else
                {
                    // The working face keeps marker 0 after gaining a hole, so it can be picked
                    // again and gain more holes before it is finished here.
                    Working3dFace.TriangleCount = 1;
                    if (Working3dFace.HoleList.Count > 0)
                    {
                        FacesB.Add(Working3dFace);
                    }
                    else
                    {
                        FacesA.Add(Working3dFace);
                    }
                }

            }


            List<sd3dFace> FinalObjectFaceList = new List<sd3dFace>();

            // Each holed face drops at most one plain face that starts inside its outline and
            // points in a different direction.
            for (i = 0; i < FacesB.Count; i++)
            {
                // Walking backwards keeps RemoveAt from shifting entries that are still to be
                // visited.
                for (int j = FacesA.Count - 1; j >= 0; j--)
                {
                    Point3DRat P;
                    P = FacesA[j].VertexList[0].rationalPoint;
                    // The sample point gets the same transform as the region it is tested against.
                    _TransMat.TransFormPts(ref P);

                    if (FacesB[i].Intersections.ClassifyAgainstOutline(P) == 1)
                    {
                        //Compare Normals for repeat
                        bool Repeats =
                            sdMath.DotProductDirection(FacesA[j].GetRationalNormal(), FacesB[i].GetRationalNormal());

                        // A plain face facing the same way is kept, and the search for this holed
                        // face stops.
                        if ((Repeats) == true)
                        {
                            break;
                        }
                        else
                        {
                            FacesA.RemoveAt(j);
                            break;
                        }
                    }
                }
            }

            // Holed faces come first in the result, then the remaining plain faces.
            FinalObjectFaceList.AddRange(FacesB);
            FinalObjectFaceList.AddRange(FacesA);

            return FinalObjectFaceList;
        }

        public List<sd3dFace> GetUnprocessedFaces()
        //--------------------------------------
        // Return3dFaceGroup
        //--------------------------------------
        {
            List<sd3dFace> eq3d_list = new List<sd3dFace>();
            int i;

            for (i = 0; i < FacesComb.Count; i++)
            {
                if (FacesComb[i].TriangleCount != 1 && FacesComb[i].TriangleCount != 10)
                {
                    eq3d_list.Add(FacesComb[i]);
                }
            }

            return eq3d_list;
        }

        public List<sd3dFace> GetCandidateFaces(sd3dFace _3Dface)
        {
            List<sd3dFace> Processed_Faces = new List<sd3dFace>();

            int i;

            for (i = 0; i < FacesComb.Count; i++)
            {
                if (FacesComb[i].TriangleCount != 10 && FacesComb[i].TriangleCount != 1 && !ReferenceEquals(FacesComb[i], _3Dface))
                {
                    Processed_Faces.Add(FacesComb[i]);
                }
            }

            return Processed_Faces;
        }

        /// <summary>
        /// Returns null when no candidate qualifies. The largest qualifier wins, and ties go to the
        /// earliest one.
        /// </summary>
        public sd3dFace PickLargestFrontFace(List<sd3dFace> _Processed_Faces, sd3dFace _ScanObject, sdMatrixRat _TransMat)
        {
            //----------------------------------------
            //This function finds the largest face
            //with a differing normal that lies
            //inside the scanning face.

            List<sd3dFace> _subtracts = new List<sd3dFace>();
            int i;

            for (i = 0; i < _Processed_Faces.Count; i++)
            {
                Point3DRat V;
                V = _ScanObject.GetRationalNormal();

                //Normals Check (same normals)
                bool Repeats =
                    sdMath.DotProductDirection(_Processed_Faces[i].GetRationalNormal(), V);

                if (Repeats == false)
                {
                    Point3DRat SP;
                    SP = _Processed_Faces[i].VertexList[0].rationalPoint;
                    _TransMat.TransFormPts(ref SP);

                    // ClassifyPoint gives 1 only inside the outline and outside every hole.
                    if (_ScanObject.Intersections.ClassifyPoint(SP) == 1)
                    {
                        _subtracts.Add(_Processed_Faces[i]);
                    }
                }
            }

            if (_subtracts.Count == 0)
            {
                return null;
            }

            // Example: qualifier areas 4, 9, 9 give the face at index 1, because the test is a
            // strict greater-than.
            sd3dFace FocusedFace = _subtracts[0];

            for (i = 1; i < _subtracts.Count; i++)
            {
                if (_subtracts[i].Area > FocusedFace.Area)
                {
                    FocusedFace = _subtracts[i];
                }
            }

            return FocusedFace;
        }

        /// <summary>
        /// Returns null for an empty list. Otherwise the first face with the largest area is
        /// returned; areas 3, 7, 7 give index 1.
        /// </summary>
        public sd3dFace FindLargestFace(List<sd3dFace> _List)
        {
            sd3dFace foundfacepts = null;

            for (int i = 0; i < _List.Count; i++)
            {
                foundfacepts = _List[i];
                break;
            }

            if (foundfacepts == null)
            {
                return null;
            }

            //Loop through
            for (int i = 0; i < _List.Count; i++)
            {
                if (_List[i].Area > foundfacepts.Area)
                {
                    foundfacepts = _List[i];
                }
            }

            return foundfacepts;
        }

        /// <summary>
        /// The seed is the first face not marked 1, but the scan then compares every entry in the
        /// list by strict less-than.
        /// </summary>
        public sd3dFace FindSmallestFace(List<sd3dFace> _List)
        {
            sd3dFace foundfacepts = null;

            for (int i = 0; i < _List.Count; i++)
            {
                if (_List[i].TriangleCount != 1)
                {
                    foundfacepts = _List[i];
                    break;
                }
            }

            if (foundfacepts == null)
            {
                return null;
            }

            //Loop through
            for (int i = 0; i < _List.Count; i++)
            {
                if (_List[i].Area < foundfacepts.Area)
                {
                    foundfacepts = _List[i];
                }
            }

            return foundfacepts;
        }
    }
}
