/*
 * Static entry points that forward solid edits and boolean operations to sd3dSolid and sdDrawArea.
 * Each wrapper that takes an ObjectListRat first sets its CheckDisplayFaceVaridation when it is
 * not null, then passes its arguments on. The wrappers differ mainly in which sdDrawArea method
 * they call and in whether the result is added to the drawing: the single-solid AddSolidSubtract
 * adds a non-null result itself, CreateSolidSubtract does not, and the list overload of
 * AddSolidSubtract leaves that to ApplyBooleanAndAddCore.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using norvoTia.Main;
using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;




namespace norvoTia.QSetting
{
    public class EarthInternalSetting
    {
        public static void RemoveFaceFromAllProperty(sd3dSolid obj, sd3dFace face)
        {
            obj.RemoveFace(face);
        }

        public static void ReverseSolid(sd3dSolid obj)
        {
            obj.ResetFaces();
        }

        public static sd3dFace GetFace(sd3dSolid obj, Point3D point)
        {
            return obj.PickFace(point);
        }

        public static void GetSolidCopy(sd3dSolid so, sd3dSolid b)
        {
            so.ExchangeWith(b);
        }

        public static void AddFaceEdgeVertex(sd3dSolid so)
        {
            so.RebuildTopology();
        }

        public static void SetIntersectionBox(sd3dSolid so)
        {
            so.PrepareFaces();
        }

        /// <summary>
        /// Creates an empty solid and attaches it to draw before returning it, so the caller fills
        /// a solid that is already attached.
        /// </summary>
        public static sd3dSolid Create3dSolidRat(sdDrawArea draw)
        {
            sd3dSolid r;
            r = new sd3dSolid();
            draw.AttachEntity(r);
            return r;
        }

        public static sd3dSolid AddSolidSubtract(sdDrawArea draw, sd3dSolid pA,
             sd3dSolid pB, bool KeepA, bool KeepB, ObjectListRat ol)
        {
            if (ol != null)
            {
                ol.CheckDisplayFaceVaridation = true;
            }
            // The single pB is wrapped in a one-element list to reuse the list-based
            // ApplyBooleanCore; the final true here differs from the false that
            // CreateSolidSubtract passes.
            List<sd3dSolid> pBs = new List<sd3dSolid>();
            pBs.Add(pB);
            sd3dSolid ret = draw.ApplyBooleanCore(pA, pBs, KeepA, KeepB, ol, true);
            // A null result is returned without touching the drawing; only a real result goes to
            // AddObject.
            if (ret == null)
            {
                return null;
            }
            draw.AddObject(ret);
            return ret;
        }

        public static sd3dSolid AddSolidSubtract(sdDrawArea draw, sd3dSolid pA, List<sd3dSolid> pBs, bool KeepA, bool KeepBs, ObjectListRat ol)
        {
            if (ol != null)
            {
                ol.CheckDisplayFaceVaridation = true;
            }
            return draw.ApplyBooleanAndAddCore(pA, pBs, KeepA, KeepBs, ol);
        }

        public static sd3dSolid CreateSolidSubtract(sdDrawArea draw, sd3dSolid pA, List<sd3dSolid> pBs, bool KeepA, bool KeepBs, ObjectListRat ol)
        {
            if (ol != null)
            {
                ol.CheckDisplayFaceVaridation = true;
            }
            // Same core call as the single-solid AddSolidSubtract, but with false as the last
            // argument, and the result is not added to draw here.
            return draw.ApplyBooleanCore(pA, pBs, KeepA, KeepBs, ol, false);
        }


        public static bool SolidSubtract(sdDrawArea draw, sd3dSolid pA,
            sd3dSolid pB, bool KeepB, ObjectListRat ol)
        {
            if (ol != null)
            {
                ol.CheckDisplayFaceVaridation = true;
            }

            return draw.TrySubtractInPlace(pA, pB, KeepB, ol);
        }

        public static bool SolidSubtractSpecial(sdDrawArea draw, sd3dSolid pA, sd3dSolid pB, bool KeepB, bool FindDif, ObjectListRat ol)
        {
            if (ol != null)
            {
                ol.CheckDisplayFaceVaridation = true;
            }
            return draw.CheckSolidIntersection(pA, pB, KeepB, FindDif, ol);

        }

        public static bool SolidSubtractSpecial(sdDrawArea draw, sd3dSolid pA, sd3dSolid pB, sd3dSolid pSolid, bool KeepB, bool findDif, bool keeppSolid, ObjectListRat ol)
        {
            if (ol != null)
            {
                ol.CheckDisplayFaceVaridation = true;
            }
            return draw.TryIntersectInPlace(pA, pB, pSolid, KeepB, findDif, keeppSolid, ol);

        }

        /// <summary>
        /// Unlike the other intersection overloads, this one takes no ObjectListRat and sets no
        /// flag before calling IntersectTimed.
        /// </summary>
        public static sd3dSolid Solidintersect(sdDrawArea draw, sd3dSolid pA, sd3dSolid pB)
        {            
            return draw.IntersectTimed(pA, pB);
        }

        public static sd3dSolid SolidUnionSingle(sdDrawArea draw, sd3dSolid pA,
            sd3dSolid pB, ObjectListRat InterSegObj)
        {
            if (InterSegObj != null)
            {
                InterSegObj.CheckDisplayFaceVaridation = true;
            }
            // Both solids have their pending transforms applied first, so the operation sees them
            // after those transforms.
            pA.ApplyPendingTransform();
            pB.ApplyPendingTransform();
            return draw.SubtractKeepingResult(pA, pB, InterSegObj);
        }
         
        public static sd3dSolid Solidintersect(sdDrawArea draw, sd3dSolid pA,
            sd3dSolid pB, ObjectListRat ol, bool AddToDoc, bool makeBackupClone)
        {
            if (ol != null)
            {
                ol.CheckDisplayFaceVaridation = true;
            }

            return draw.IntersectSolids(pA, pB, ol, AddToDoc, makeBackupClone);

        }

        public static sd3dSolid Solidintersect(sdDrawArea draw, sd3dSolid pA,
            sd3dSolid pB, ObjectListRat ol, bool AddToDoc)
        {
            if (ol != null)
            {
                ol.CheckDisplayFaceVaridation = true;
            }

            // AddToDoc is passed for both flags, so adding the result and making a backup clone
            // are switched on or off together.
            return draw.IntersectSolids(pA, pB, ol, AddToDoc, AddToDoc);

        }


        public static sd3dSolid CreateOneFaceSolidRat(sdDrawArea draw, Polygon poly)
        {
            return draw.CreateSolidFromPolygon(poly);
        }

        public static void FillSolid(sdDrawArea draw, sd3dSolid p, double boxMinHeight)
        {
            draw.ExtrudeSolidBoundary(p, boxMinHeight);
        }


        public static PolygonRat CreateBoundaryR(sd3dSolid p)
        {

            return p.CreateBoundaryRat();
        }

    }
}
