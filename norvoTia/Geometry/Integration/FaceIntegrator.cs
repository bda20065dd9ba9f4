/*
 * Computes the enclosed volume of a closed polyhedron by summing, over every face, the x component
 * of its normal times the integral of x over that face (divergence theorem). Integrate picks each
 * face's dominant normal axis as C, then ComputeFaceIntegrals calls ComputeProjectionIntegrals to
 * integrate the face's projection onto the other two axes and lifts the results onto the face
 * plane. The axis and integral fields are scratch state overwritten per face, so these calls must
 * run in this order and one instance must not integrate two solids at once.
 */
#region
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
#endregion

namespace Geometry.Integration
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class FaceIntegrator
    {
        /// <summary>
        /// Indices 0 to 2 for the current face: C is the projection axis, and A and B follow C
        /// cyclically.
        /// </summary>
        private int axisA;
        private int axisB;
        private int axisC;
        private int axisX;
        private int axisY;
        private int axisZ;
        /// <summary>
        /// Signed integrals of 1, a and b over the face projected onto the A-B plane.
        /// </summary>
        private double projP1;
        private double projPa;
        private double projPb;
        private double faceFa;
        private double faceFb;
        private double faceFc;
        internal double TotalIntegral;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FaceIntegrator()
        {
            // Validate throws LicenseException when no license is granted, so the type cannot be
            // initialized.
            LicenseManager.Validate(typeof(FaceIntegrator));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FaceIntegrator()
        {
            axisY = 1;
            axisZ = 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeProjectionIntegrals(FacePlanes.FacePlane face)
        {
            projP1 = projPa = projPb = 0.0;
            int i;
            for (i = 0; i < face.VertexCount; i++)
            {
                var a0 = face.Owner.VertexCoords[face.VertexIndices[i], axisA];
                var b0 = face.Owner.VertexCoords[face.VertexIndices[i], axisB];
                // The modulo wraps the last vertex back to the first, closing the polygon.
                var a1 = face.Owner.VertexCoords[face.VertexIndices[(i + 1)%face.VertexCount], axisA];
                var b1 = face.Owner.VertexCoords[face.VertexIndices[(i + 1)%face.VertexCount], axisB];
                var da = a1 - a0;
                var db = b1 - b0;
                var a0Squared = a0*a0;
                var b0Squared = b0*b0;
                var c1 = a1 + a0;
                var ca = a1*c1 + a0Squared;
                var cb = b1*(b1 + b0) + b0Squared;
                projP1 += db*c1;
                projPa += db*ca;
                projPb += da*cb;
            }
            // These are Green's theorem edge sums; the minus on Pb comes from integrating along b
            // with da.
            projP1 /= 2.0;
            projPa /= 6.0;
            projPb /= -6.0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeFaceIntegrals(FacePlanes.FacePlane face)
        {
            ComputeProjectionIntegrals(face);
            var offset = face.Offset;
            // 1/nC rescales projected integrals to the face, and choosing C as the largest
            // component keeps nC away from zero.
            var k1 = 1.0/face.Normal[axisC];
            var k2 = k1*k1;
            faceFa = k1*projPa;
            faceFb = k1*projPb;
            // Uses c = -(nA a + nB b + offset)/nC, the face plane n·p + offset = 0.
            faceFc = -k2*(face.Normal[axisA]*projPa + face.Normal[axisB]*projPb + offset*projP1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Integrate(global::Volume.SolidPlaneBuilder solid)
        {
            TotalIntegral = 0.0;
            FacePlanes.FacePlane face;
            double nx, ny, nz;
            int index;
            for (index = 0; index < solid.PlaneCount; index++)
            {
                face = solid.Planes[index];
                nx = Math.Abs(face.Normal[axisX]);
                ny = Math.Abs(face.Normal[axisY]);
                nz = Math.Abs(face.Normal[axisZ]);
                // Ties go to the later axis: |n| = (0.6, 0.6, 0.53) fails nx > ny, so C = Y.
                if (nx > ny && nx > nz)
                    axisC = axisX;
                else
                    axisC = ny > nz ? axisY : axisZ;
                axisA = (axisC + 1)%3;
                axisB = (axisA + 1)%3;
                ComputeFaceIntegrals(face);
                // Uses the face integral for the X axis: normal (1, 0, 0) gives C = X, so Fc.
                var contribution = face.Normal[axisX]*
                        (axisA == axisX
                                 ? faceFa
                                 : axisB == axisX ? faceFb : faceFc);
                TotalIntegral += contribution;
            }
        }
    }
}
