/*
 * Reads three kinds of records from a text stream in which each label line is followed by a value
 * line: a view record, a multiline style record and an arc record. Each method loops by reading a
 * label with ReadCleanLine, comparing it with strings from StringTable and then consuming the
 * value line that follows. Each loop stops when the current line equals
 * StringTable.GetString2(3172). ReadView reorients drawArea.ActiveView, ReadLineStyle adds a style
 * to drawArea.MlineStyles, and ReadArc creates an ArcEntity after setting drawArea's active layer,
 * line type, scale and weight.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.sdGeometry;
using DxfEntityStore;
using Resources;

namespace DxfImport
{
    internal partial class DxfEntityReader
    {
       /// <summary>
       /// Reads one view record and, if the record has a name, moves, scales and rotates the active
       /// view to match it. Only the target x/y, direction, height and twist values affect the
       /// result. Every other recognised label has its value line read and dropped.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
       public void ReadView(StreamReader sr)
       {
           // ReadStr is filled only by the name branch, and it is checked after the loop: if it is
           // still empty, the active view is left unchanged.
           string sLine = "";
           string ReadStr = "";
           // The height defaults to 1.0, so a record without a height gives a scale ratio equal to
           // the current view height.
           double ViewHeight = 1.0;
           // The direction defaults to (0,0,1). With that value the view is still multiplied by
           // the matrix built from it, and the twist rotates about that axis.
           Point3D ViewTarget = default(Point3D), ViewDir = new Point3D(0, 0, 1), RotateCenter = default(Point3D);
           double ViewTwist = 0;
           // This applier is only passed to ReadIntVariable and is not applied to anything here.
           ColorApplier m_colorApplier = new ColorApplier();
           do
           {
               // Each pass reads a label line, and the matching branch then consumes exactly one
               // value line.
               sLine = ReadCleanLine(sr);
               if (StringTable.GetString2(10978) == sLine) //name
               {
                   sLine = ReadRawLine(sr);
                   ReadStr = sLine;
               }
               else if (StringTable.GetString2(10414) == sLine)
               {
                   // The value is consumed and dropped. Clearing sLine stops a value that happens
                   // to equal the terminator string from ending the loop.
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11896) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11904) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11912) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11920) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11928) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   // Only the x and y of the target are read; z stays at its default, and
                   // SetViewPoint below ignores it anyway.
                   ViewTarget.x = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11936) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ViewTarget.y = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11944) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11952) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11960) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11968) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11976) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11984) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11992) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   // These three branches fill the view direction. Any component that is not
                   // present keeps its default from (0,0,1).
                   ViewDir.x = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12000) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ViewDir.y = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12008) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ViewDir.z = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12016) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   RotateCenter.x = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12024) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   RotateCenter.y = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12032) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   RotateCenter.y = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11260) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   // This height is the divisor of the scale ratio computed after the loop.
                   ViewHeight = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11268) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11292) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11400) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11384) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11276) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12040) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   // The twist is passed as-is to RotateView after every other view change is
                   // done.
                   ViewTwist = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12048) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11284) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11336) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11344) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11360) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11368) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11424) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11432) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11440) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11746) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(10644) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12056) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12066) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12076) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12086) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12096) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12106) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12116) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12126) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12136) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11448) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11516) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12146) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12156) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (ReadIntVariable(sLine, sr, m_colorApplier) == 1)
               {
                   sLine = "";
               }
           } while (StringTable.GetString2(3172) != sLine);
           if (ReadStr == "") return;
          
           // The steps below run in a fixed order: orient the view, then scale it about the
           // target, then move it, then twist it.
           sdMatrix m1 = new sdMatrix();
           sdMath.GetOcsMatrix(ViewDir, m1);
           // The ratio compares the current height with the stored one, e.g. a current height of
           // 200 and a read height of 50 give 4, so the view is scaled by 4 in every axis about
           // ViewTarget.
           double ratio = drawArea.ActiveView.ViewHeight / ViewHeight;
           drawArea.ActiveView.MultiMatrixView(m1.mat);
           drawArea.ActiveView.ScaleView(ratio, ratio, ratio, ViewTarget);
           // The view point takes the target's x and y, and z is forced to 0.
           drawArea.ActiveView.SetViewPoint(ViewTarget.X, ViewTarget.Y, 0);
       
          // The twist turns about the origin along the view direction that was read, not about
          // RotateCenter.
          drawArea.ActiveView.RotateView(ViewTwist, new Point3D(0,0,0), ViewDir);
       }

       /// <summary>
       /// Reads a multiline style record into a list of element properties, then registers a style
       /// under the name read, holding those elements in file order. The element group ends the
       /// whole record: after it, the method stops reading labels.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
       public void ReadLineStyle(StreamReader sr)
       {
           string sLine = "";
           string ReadStr = "";
           // One MElemProperty is appended each time an offset label is seen inside the element
           // group.
           List<MElemProperty> MElemProps = new List<MElemProperty>();
           ColorApplier colorApplier = new ColorApplier();
           MElemProperty tempProp;
           int ttint;
           do
           {
               sLine = ReadCleanLine(sr);
               // Both this label and the name label store into ReadStr, so whichever one comes
               // last gives the style its name.
               if (StringTable.GetString2(10996) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ReadStr = sLine;
                   sLine = "";
               }
               else if (StringTable.GetString2(10978) == sLine) //name
               {
                   sLine = ReadRawLine(sr);
                   ReadStr = sLine;
                   sLine = "";
               }
               else if (StringTable.GetString2(11056) == sLine)
               {
                   // Lines are skipped until one equals StringTable.GetString2(10852). That line
                   // stays in sLine and is tested as the loop condition.
                   do
                   {
                       sLine = ReadCleanLine(sr);
                   }
                   while (StringTable.GetString2(10852) != sLine);
               }
               else if (StringTable.GetString2(11026) == sLine)
               {
                   sLine = ReadCleanLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(10370) == sLine)
               {
                   ReadCleanLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(10414) == sLine)
               {
                   sLine = ReadCleanLine(sr);
                   // The value is parsed but the result is not kept.
                   ParseInt(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(10984) == sLine)
               {
                   ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11242) == sLine)
               {
                   sLine = ReadCleanLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12040) == sLine)
               {
                   sLine = ReadCleanLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12166) == sLine)
               {
                   sLine = ReadCleanLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11284) == sLine)
               {
                   // This branch starts the element group. The number read after its label is
                   // parsed and discarded, so the elements are counted by how many offset labels
                   // follow, not by this value.
                   sLine = ReadCleanLine(sr);
                   ParseInt(sLine);
                   sLine = "";
                   // tempProp always refers to the element created most recently, so a colour
                   // label is applied to the element whose offset came before it.
                   tempProp = null;
                   do
                   {
                       sLine = ReadCleanLine(sr);
                       if (StringTable.GetString2(11352) == sLine)
                       {
                           // For example, offsets 0.5 then -0.5, each followed by a colour, give
                           // two elements in that order, each with its own colour.
                           tempProp = new MElemProperty();
                           MElemProps.Add(tempProp);
                           sLine = ReadCleanLine(sr);
                           tempProp.ElemOffset = ParseDouble(sLine);
                           sLine = "";
                       }
                       else if (StringTable.GetString2(11242) == sLine)
                       {
                           sLine = ReadCleanLine(sr);
                           ttint = ParseInt(sLine);
                           sLine = "";
                           SetColorIndex(tempProp.ElemColor, ttint);
                       }
                       else if (StringTable.GetString2(11002) == sLine)
                       {
                           sLine = ReadCleanLine(sr); //线型名称
                           sLine = "";
                       }
                   } while (StringTable.GetString2(3172) != sLine);
                   // break leaves the outer loop as well once the inner loop has reached the
                   // terminator, so any labels after the element group are not read by this
                   // method.
                   break;
               }
           } while (StringTable.GetString2(3172) != sLine);
           // When the name, compared in lower case, equals StringTable.GetString2(10302), the
           // existing style with that key is removed first, so Add can register the newly read one
           // in its place.
           if (ReadStr.ToLower() == StringTable.GetString2(10302))
               drawArea.MlineStyles.Remove(StringTable.GetString2(10302));

           // Add may return null. In that case the element list that was read is not attached to
           // anything.
           sdMLineStyle mlnstyle = drawArea.MlineStyles.Add(ReadStr);
           if (mlnstyle != null)
               mlnstyle.MelemProp.AddRange(MElemProps);
       }

       /// <summary>
       /// Reads one arc record and returns the created ArcEntity. It returns null when the record
       /// is marked invisible, has a zero radius, or has equal start and end angles.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
       public ArcEntity ReadArc(StreamReader sr)
       {
           string sLine = "";
           Point3D sp = new Point3D(0, 0, 0);
           double ArcRadii = 1;
           double ArcStAngle = 0;
           double ArcEnAngle = 0;
           Point3D ArcNorm = new Point3D(0, 0, 1);
           // The layer defaults to the same table string that ends the loop.
           string Layer = StringTable.GetString2(3172);
           // The colour index defaults to 256 unless a colour label gives another value.
           int Color = 256;
           string Ltype = "";
           // tempLtype, from the line type label, is what becomes the active line type. Ltype,
           // from the StringTable.GetString2(10996) label, is only stored as the arc's Label.
           string tempLtype = StringTable.GetString2(10662);
           double LtScale = 1;
           norvoTia.Constants.LineWeightEnum Weight = norvoTia.Constants.LineWeightEnum.ByLayer;
           ColorApplier colorApplier = new ColorApplier();
           int pendingIndex = 0;
           int layoutNumber = 0;
           // visible turns false only when the StringTable.GetString2(12174) value parses to
           // exactly 1. Any other value leaves the arc visible.
           bool visible = true;
           do
           {
               sLine = ReadCleanLine(sr);
               if (StringTable.GetString2(11896) == sLine) //center x
               {
                   // The centre is read as a fixed sequence: x value, then a label line and the y
                   // value, then a label line and the z value. This relies on the three
                   // coordinates coming one after another.
                   sLine = ReadRawLine(sr);
                   sp.x = ParseDouble(sLine);

                   // This read consumes the label line that comes between x and y without checking
                   // it.
                   sLine = ReadRawLine(sr);
                   sLine = ReadRawLine(sr);
                   sp.y = ParseDouble(sLine);

                   sLine = ReadRawLine(sr);
                   sLine = ReadRawLine(sr);
                   sp.z = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11026) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   layoutNumber = ParseInt(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12174) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   int t = ParseInt(sLine);
                   if (t == 1)
                       visible = false;
                   sLine = "";
               }
               else if (StringTable.GetString2(11002) == sLine) //line type
               {
                   sLine = ReadRawLine(sr);
                   tempLtype = sLine;
                   sLine = "";
               }
               else if (StringTable.GetString2(11260) == sLine)
               {
                   sLine = ReadCleanLine(sr);
                   ArcRadii = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11276) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ArcStAngle = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12040) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ArcEnAngle = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12182) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ArcNorm.x = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12192) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ArcNorm.y = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(12202) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   ArcNorm.z = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11014) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   Layer = sLine;
                   sLine = "";
               }
               else if (StringTable.GetString2(10996) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   Ltype = sLine;
                   sLine = "";
               }
               else if (StringTable.GetString2(11242) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   Color = ParseInt(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11416) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   LtScale = ParseDouble(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11250) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   // The integer is cast straight to LineWeightEnum, so a value with no named
                   // member is still stored as-is.
                   Weight = (norvoTia.Constants.LineWeightEnum)ParseInt(sLine);
                   sLine = "";
               }
               else if (StringTable.GetString2(11300) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12212) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(11312) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12224) == sLine)
               {
                   sLine = ReadRawLine(sr);
                   sLine = "";
               }
               else if (StringTable.GetString2(12236) == sLine)
               {
                   // pendingIndex is read with ReadCleanLine, unlike most other values here.
                   sLine = ReadCleanLine(sr);
                   pendingIndex = ParseInt(sLine);
                   sLine = "";
               }
               else if (ParseRecord(sLine, sr, colorApplier) == 1)
               {
                   sLine = "";
               }
           } while (StringTable.GetString2(3172) != sLine);

           // Invisible arcs return null before any drawArea state is changed or any arc is
           // created.
           if (!visible)
           {
               return null;
           }
           sdMatrix m2 = new sdMatrix();
           // The matrix is built from the normal, which defaults to (0,0,1), and is passed to
           // CreateArc together with the centre.
           sdMath.GetOcsMatrix(ArcNorm, m2);

           // These assignments change shared drawArea settings right before CreateArc, and they
           // stay set after this method returns.
           drawArea.ActiveLineWeight = Weight;
           drawArea.ActiveLayerStr = Layer;
           drawArea.ActiveLineTypeStr = tempLtype;
           drawArea.ActiveLineTypeScale = LtScale;
           ArcEntity arc = drawArea.CreateArc(sp, ArcStAngle, ArcEnAngle, ArcRadii, m2);
           // For example, a radius of 0, or start and end angles that are both 90, make the method
           // return null instead of the arc that CreateArc returned.
           if (ArcRadii == 0 || ArcStAngle == ArcEnAngle)
               return null;
           // pendingIndex holds the value of code 12236, and the default is 0.
           arc.pendingIndex = pendingIndex;

           // layoutNumber holds the value of code 11026, and a missing code looks up layout 0.
           arc.viewport = FindLayoutByNumber(layoutNumber);

           // The arc's Label takes the StringTable.GetString2(10996) value, or "" if that label
           // was missing.
           arc.Label = Ltype;
           if (arc != null)
           {
               // SetEntityColor receives the colour index read from the record, or 256 if none was
               // read.
               SetEntityColor(arc, Color);

               // ApplyLineColor runs after SetEntityColor, so whatever colorApplier collected
               // through ParseRecord is applied last.
               colorApplier.ApplyLineColor(arc);
               return arc;
           }
           return null;
       }
    }
}
