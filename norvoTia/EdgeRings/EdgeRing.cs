using System;
using System.Collections.Generic;
using System.ComponentModel;

using Mathematics.RationalNumbers;

using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;

namespace EdgeRings
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class EdgeRing
        //------------------------------------------
        // CLASS EdgeRing
        //------------------------------------------
        //This class gathers a run of edges
        //in order
        //------------------------------------------
    {
        //-------------------------------------
        // VARIABLES 
        //-------------------------------------
        //Edges
        public List<sd3dEdgePointer> WireEdges = new List<sd3dEdgePointer>();

        public EdgeRing()
        {
        }

        static EdgeRing()
        {
            LicenseManager.Validate(typeof(EdgeRing));
        }

        //=========================
        // JOINING THE EDGES
        //
        public void JoinFace(sd3dFace _newface, List<sd3dFace> _faces)
        //--------------------------------------
        //Replaces the edges of this ring by a
        //single edge between the outermost
        //vertices along the first edge and
        //detaches the old edges from the
        //vertices and the faces.
        //--------------------------------------
        //_newface = outside face to this ring
        //_faces = faces sharing the ring
        //--------------------------------------
        {
            // Zero or one edge leaves nothing to join.
            if (WireEdges.Count <= 1)
            {
                return;
            }

            List<sd3dFace> wirefaces = new List<sd3dFace>();
            int i;

            for (i = 0; i < WireEdges.Count; i++)
            {

                WireEdges[i].builtListOfFaces(wirefaces);
            }

            // The faces collected over all edges are counted here; more than two faces sharing the
            // run ends the join with nothing changed.
            if (wirefaces.Count > 2)
            {

                return;
            }

            // Positions are measured along the first edge: its first vertex is 0 and its second is
            // 1.
            Line3DRat fl = new Line3DRat(WireEdges[0].FirstVertex().rationalPoint, WireEdges[0].SecondVertex().rationalPoint);

            //Loop through edges to find first and second points
            Rational TPOS = 0;
            Rational BPOS = 1;

            sd3dVertex f, s;

            f = WireEdges[0].FirstVertex();
            s = WireEdges[0].SecondVertex();

            Rational POS;

            // Only values below 0 or above 1 move the ends. On an edge running from 0 to 10, a
            // vertex at 15 gives 1.5 and becomes s.
            for (i = 1; i < WireEdges.Count; i++)
            {
                POS = fl.GetIpos(WireEdges[i].FirstVertex().rationalPoint);

                // The else-if means one position can move only one end, which holds because TPOS
                // is at most 0 and BPOS at least 1.
                if (POS < TPOS)
                {
                    f = WireEdges[i].FirstVertex();
                    TPOS = POS;
                }
                else if (POS > BPOS)
                {
                    s = WireEdges[i].FirstVertex();
                    BPOS = POS;
                }

                POS = fl.GetIpos(WireEdges[i].SecondVertex().rationalPoint);

                if (POS < TPOS)
                {
                    f = WireEdges[i].SecondVertex();
                    TPOS = POS;
                }
                else if (POS > BPOS)
                {
                    s = WireEdges[i].SecondVertex();
                    BPOS = POS;
                }

            }

            //Create the joining edge
            sd3dEdge CE;
            CE = new sd3dEdge(f, s);

            //Insert edge in order
            sd3dEdgePointer FoundFirst = null;

            // The edge that starts at f is taken. When an edge running back against the first edge
            // reaches f only as its second vertex, that edge is taken instead.
            for (int k = 0; k < WireEdges.Count; k++)
            {
                if (ReferenceEquals(WireEdges[k].FirstVertex(), f))
                {
                    FoundFirst = WireEdges[k];
                    break;
                }
                if (FoundFirst == null && ReferenceEquals(WireEdges[k].SecondVertex(), f))
                {
                    FoundFirst = WireEdges[k];
                }
            }

            FoundFirst.InsertEdgeIntoFaces(CE);


            //Remove from vertices
            for (i = 0; i < WireEdges.Count; i++)
            {
                // The old edges are detached only from the two end vertices; inner vertices still
                // refer to them.
                f.RemoveEdge(WireEdges[i].GetEdge());
                s.RemoveEdge(WireEdges[i].GetEdge());
            }


            WireEdges[0].buildListOfFacesExcept(_faces, _newface);

            //Add temp newface to the faces
            _faces.Add(_newface);

            for (i = 0; i < _faces.Count; i++)
            {

                for (int j = 0; j < WireEdges.Count; j++)
                {
                    _faces[i].RemoveEdge(WireEdges[j].GetEdge());
                    WireEdges[j].GetEdge().RemoveFacePointer(_faces[i]);
                }
            }

            //Remove temp face
            _faces.Remove(_newface);
        }

    }
}
