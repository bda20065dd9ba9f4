/*
 * Collects points, lines and triangles as one shape and tests whether any part of it reaches into
 * a frustum. Both tests check points first, then lines, then each triangle's edges, and return
 * true at the first hit, so an empty shape gives false. TestTransformedFrustum first maps every
 * coordinate through a matrix, while TestFrustum uses the coordinates as stored.
 */
using System.Collections.Generic;
using norvoTia.sdGeometry;
using norvoTia.Frustum;
using System.Runtime.CompilerServices;
using System;

namespace FrustumCulling
{
	internal class FrustumCullShape
	{	internal List<CullingPoints.PointItem> Points;
		internal List<CullingLines.LineItem> Lines;
		internal List<CullingTriangles.TriangleItem> Triangles;

        internal FrustumCullShape()
		{	this.Points = new List<CullingPoints.PointItem>();
			this.Lines = new List<CullingLines.LineItem>();
			this.Triangles = new List<CullingTriangles.TriangleItem>();
        }
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TestTransformedFrustum(sdFrustumClass a, sdMatrix b)
		{	Point3D ptB;
			Point3D ptE;
			
			
			Int32 t1=0;
            for(t1=0;t1<Points.Count;t1++)
			{	
				ptB = Points[t1].Position;
				
				b.TransFormPts(ref ptB);
				
				if (a.PointInFrustum(ptB.x, ptB.y, ptB.z))	
				{
					return true;
				}
				
			}
			
			for(t1=0;t1<Lines.Count;t1++)
			{						
				ptB = Lines[t1].Start;
				ptE = Lines[t1].End;
				b.TransFormPts(ref ptB);
				b.TransFormPts(ref ptE);
				
				if (a.LineInFrustum(ptB, ptE)) 
				{
					return true;
				}
			}
			
			Int32 t2=0, t3=0;
			for(t1=0;t1<Triangles.Count;t1++)
			{	for(t2=0;t2<Triangles[t1].Vertices.Count;t2++)
				{	ptB = Triangles[t1].Vertices[t2];
					// (t2+1)%3 closes the triangle: for t2 = 2 the edge runs from vertex 2 back to
					// vertex 0, which relies on the three vertices TriangleItem's constructor
					// adds.
					ptE = Triangles[t1].Vertices[(t2+1)%3];
					
					b.TransFormPts(ref ptB);	
					b.TransFormPts(ref ptE);					
				
					if (a.LineInFrustum(ptB, ptE)) 
					{
						// t3 carries the hit out of the inner loop, since break leaves only that
						// loop and the outer loop must return.
						t3=1;
						break;
					}
				}
				if(t3==1)	return true;
			}
			return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TestFrustum(sdFrustumClass a)
		{	Int32 t1=0;
            // Same order and early exit as the transformed test, but on the stored coordinates.
            for(t1=0;t1<this.Points.Count;t1++)
			{	
				if(a.PointInFrustum(this.Points[t1].Position.x, this.Points[t1].Position.y, this.Points[t1].Position.z))	return true;
			}
			
			for(t1=0;t1<this.Lines.Count;t1++)
			{						
				if(a.LineInFrustum(this.Lines[t1].Start, this.Lines[t1].End)) return true;
			}
			
			Int32 t2=0, t3=0;
			for(t1=0;t1<this.Triangles.Count;t1++)
			{	for(t2=0;t2<this.Triangles[t1].Vertices.Count;t2++)
				{	
                    if(a.LineInFrustum(this.Triangles[t1].Vertices[t2], this.Triangles[t1].Vertices[(t2+1)%3]))
					{	t3=1;
						break;
					}
				}
				if(t3==1)	return true;
			}
			return false;
        }
    }
}
