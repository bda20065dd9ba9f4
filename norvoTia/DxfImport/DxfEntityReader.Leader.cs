/*
 * Reads DXF entities from a text stream as pairs of lines: a group code line, then its value line.
 * ReadLeader loops over code lines and compares each with string-table entries. From the value
 * lines it collects the layer, color, label, annotation handle, layout number, visibility flag,
 * pending index, vertices, and a dimension style with per-entity overrides; unmatched codes go to
 * ReadIntVariable. At the terminating string it drops hidden leaders and leaders with fewer than
 * two vertices. Otherwise it builds the leader through drawArea, picks its arrow block, adds it to
 * Leaders and regenerates it. ReadLineObject walks a line entity's records with the same matching
 * scheme, passing unmatched codes to ParseRecord.
 */
using System;
using System.Linq;
using norvoTia.Main;
using norvoTia.Constants;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.sdGeometry;
using System.IO;
using System.Runtime.CompilerServices;
using DxfEntityStore;

namespace DxfImport
{
    /// <summary>
    /// Класс позволяет осуществить чтение примитива leader форм DXF
    /// </summary>
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Reads records until a code line equals string-table entry 3172. Returns null for a
        /// hidden leader or one with fewer than two vertices, otherwise the created leader. Besides
        /// returning the leader, it leaves drawArea.ActiveLayerStr set to the leader's layer. When
        /// a style was named, it also leaves drawArea.ActiveDimStyle set to that style.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.Objects.sdLeader ReadLeader(System.IO.StreamReader f)
        {
            int code = 0;  //Символьный код
            string str = "";   //Строка
            // A single point buffer: the x and y codes overwrite its coordinates, and only the z
            // code appends it to points. An x/y pair that is never followed by a z value is
            // therefore not recorded as a vertex.
            Point3D curPoint = new Point3D(0, 0, 0);
            string layer = Resources.StringTable.GetString2(3172);
            // Stays -1 when no color code is read, and is passed to SetEntityColor unchanged after
            // the leader is built.
            int color = -1;
            string txt = "";
            // Holds the key of the override currently being read inside the embedded group; empty
            // means the next marker line introduces a key rather than a value.
            string numtxt = "";
            // style is a separate instance that receives a copy of the named style, so overrides
            // are written to it while curStyle stays as found in drawArea.DimStyles.
            sdDimStyle style = new sdDimStyle(null);
            sdDimStyle curStyle = null;
            // Name of an arrow block given by an override; when non-empty and found in
            // drawArea.Blocks, it takes precedence over the style's own arrow block.
            string Dim_blockoverride = "";
            string annotationHandle = "";
            ColorApplier colorApplier = new ColorApplier();
            Point3DList points = new Point3DList();

            // Both stay 0 when their codes are absent, so FindLayoutByNumber(0) is used for a
            // leader without a layout code.
            int pendingIndex = 0; int layoutNumber = 0;
            bool visible = true;
            // Each handled branch clears str before continue, so the while condition tests ""
            // rather than the value line just read; this keeps a value that happens to equal the
            // terminating string from ending the loop early.
            do
            {
                str = ReadCleanLine(f);
                // An exception from any read or parse in one record is caught and discarded. The
                // loop then tests whatever str holds at that moment and goes on with the next
                // line.
                try
                {
                    if (str == Resources.StringTable.GetString2(10984))
                    {
                        str = ReadRawLine(f);
                        // The style is looked up by name and its settings are copied into the
                        // local style, which later overrides modify.
                        curStyle = drawArea.DimStyles.Find(str); style.Copy(curStyle);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(12174))
                    {
                        str = ReadRawLine(f);
                        code = ParseInt(str);
                        // Only the value 1 hides the entity; 0 or any other integer leaves it
                        // visible.
                        if (code == 1)
                        {
                            visible = false;
                        }
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11026))
                    {
                        str = ReadRawLine(f);
                        layoutNumber = ParseInt(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(10996))
                    {
                        // The value becomes the leader's Label after creation.
                        str = ReadCleanLine(f);
                        txt = str;
                        str = "";
                        continue;
                    }
                    // This branch and the similar ones below read a value line and drop it, so the
                    // next iteration starts on a code line again.
                    if (str == Resources.StringTable.GetString2(11284))
                    {
                        str = ReadCleanLine(f);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11336))
                    {
                        str = ReadCleanLine(f);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11344))
                    {
                        str = ReadRawLine(f);
                        // The parsed short is thrown away. A non-integer value throws here and is
                        // swallowed by the catch, skipping the rest of this record.
                        short.Parse(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11360))
                    {
                        str = ReadCleanLine(f);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11368))
                    {
                        str = ReadCleanLine(f);
                        short.Parse(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11260))
                    {
                        str = ReadCleanLine(f);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11268))
                    {
                        str = ReadCleanLine(f);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11424))
                    {
                        str = ReadCleanLine(f);
                        short.Parse(str);
                        str = "";
                        continue;
                    }
                    // The x code updates curPoint in place. The point is not stored until the z
                    // code below is read.
                    if (str == Resources.StringTable.GetString2(11896))
                    {
                        str = ReadCleanLine(f);
                        curPoint.x = ParseDouble(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11904))
                    {
                        str = ReadCleanLine(f);
                        curPoint.y = ParseDouble(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(12252))
                    {
                        str = ReadCleanLine(f);
                        curPoint.z = ParseDouble(str);
                        // Appending on the z code means a vertex given as x=1, y=2, z=0 adds (1,
                        // 2, 0) to points once its third value arrives.
                        points.Add(curPoint);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11432))
                    {
                        str = ReadCleanLine(f);
                        str = "";
                        continue;
                    }
                    // Kept as read and assigned to the leader's annotationHandle after creation.
                    if (str == Resources.StringTable.GetString2(11036))
                    {
                        str = ReadCleanLine(f);
                        annotationHandle = str;
                        str = "";
                        continue;
                    }
                    // These values are parsed as doubles only to consume them; the results are not
                    // kept, and a malformed number throws into the catch.
                    if (str == Resources.StringTable.GetString2(12182) || str == Resources.StringTable.GetString2(12192) || str == Resources.StringTable.GetString2(12202))
                    {
                        str = ReadCleanLine(f);
                        ParseDouble(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(12858) || str == Resources.StringTable.GetString2(12868))
                    {
                        str = ReadCleanLine(f);
                        ParseDouble(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(12878) || str == Resources.StringTable.GetString2(12888))
                    {
                        str = ReadCleanLine(f);
                        ParseDouble(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(12898) || str == Resources.StringTable.GetString2(12908))
                    {
                        str = ReadCleanLine(f);
                        ParseDouble(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(12918) || str == Resources.StringTable.GetString2(12928))
                    {
                        str = ReadCleanLine(f);
                        ParseDouble(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(12938))
                    {
                        str = ReadCleanLine(f);
                        ParseDouble(str);
                        str = "";
                        continue;
                    }
                    // The layer name replaces the default and is applied both to
                    // drawArea.ActiveLayerStr and to the created leader.
                    if (str == Resources.StringTable.GetString2(11014))
                    {
                        str = ReadRawLine(f);
                        layer = str;
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11242))
                    {
                        str = ReadCleanLine(f);
                        color = ParseInt(str);
                        str = "";
                        continue;
                    }
                    if (str == Resources.StringTable.GetString2(11276))
                    {
                        str = ReadCleanLine(f);
                        str = "";
                        continue;
                    }
                    // The value line here may open an embedded group of style overrides; any other
                    // value is skipped, with str left holding it for the loop condition.
                    if (str == Resources.StringTable.GetString2(11324))
                    {
                        str = ReadCleanLine(f);
                        if (str == Resources.StringTable.GetString2(12758))
                        {
                            numtxt = "";
                            // Inside the group, every line matching one of three marker strings is
                            // followed by either a key (when numtxt is empty) or that key's value,
                            // so keys and values alternate. For example: marker, key, marker,
                            // value applies one override and resets numtxt.
                            do
                            {
                                str = ReadCleanLine(f);
                                // Lines that match none of the markers are skipped; the group ends
                                // only when a line equals string-table entry 10852.
                                if (str == Resources.StringTable.GetString2(12212) || str == Resources.StringTable.GetString2(12774) || str == Resources.StringTable.GetString2(12224))
                                {
                                    if (numtxt != "")
                                    {
                                        str = ReadCleanLine(f);
                                        // The key read earlier selects which style property the
                                        // current value sets; keys that match no branch are
                                        // consumed without effect.
                                        if (numtxt == Resources.StringTable.GetString2(11368))
                                        {
                                            //Первый отрезок размерной линии
                                            style.ExtLine1 = str != Resources.StringTable.GetString2(4816);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11424))
                                        {
                                            //второй отрезок размерной линии
                                            style.ExtLine2 = str != Resources.StringTable.GetString2(4816);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11260))
                                        {
                                            //общий размерный коэффициент
                                            style.OverallScale = ParseDouble(str);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11268))
                                        {
                                            //размер стрелки на концов размерной линии
                                            style.ArrowSize = ParseDouble(str);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11746))
                                        {
                                            //первая размерная линия
                                            style.DimLine1 = str != Resources.StringTable.GetString2(4816);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11756))
                                        {
                                            //вторая 
                                            style.DimLine2 = str != Resources.StringTable.GetString2(4816);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11432))
                                        {
                                            //код вертикального положения текста размера
                                            var tmpint = ParseInt(str);
                                            // The integer is cast straight to the enum, so any
                                            // number read is stored, including ones that match no
                                            // named member.
                                            style.TextVerJust = (DimTextVerJust)tmpint;
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11456))
                                        {
                                            //высота текста
                                            style.TextHeight = ParseDouble(str);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11526))
                                        {
                                            //расстояние от размерных линий до вершин стрелок
                                            style.DimGap = ParseDouble(str);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11566))
                                        {
                                            //code indicating that force
                                            //dimension line between ext lines
                                            var tmpint = ParseInt(str);
                                            // Only 1 gives true; 0, 2 or any other integer gives
                                            // false. The same rule holds for the two flags below.
                                            style.DimLineForce = (tmpint == 1) ? true : false;
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11576))
                                        {
                                            //code indicating that text is
                                            //forced inside ext lines output 
                                            //1=true, 0=false
                                            var tmpint = ParseInt(str);
                                            style.TextInside = (tmpint == 1) ? true : false;
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11586))
                                        {
                                            //code indicating that dim line
                                            //is forced inside extension lines
                                            //1=true, 0=false
                                            var tmpint = ParseInt(str);
                                            style.DimLineInside = (tmpint == 1) ? true : false;
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11596))
                                        {
                                            //dimension line color
                                            var tmpint = ParseInt(str);
                                            // SetColorIndex writes the color index into the
                                            // style's existing dimension line color object; the
                                            // two branches below do the same for extension lines
                                            // and text.
                                            SetColorIndex(style.DimLineColor, tmpint);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11606))
                                        {
                                            //extension line color
                                            var tmpint = ParseInt(str);
                                            SetColorIndex(style.ExtLineColor, tmpint);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11616))
                                        {
                                            //text color
                                            var tmpint = ParseInt(str);
                                            SetColorIndex(style.TextColor, tmpint);
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11726))
                                        {
                                            //code indicating where to
                                            //put text when it is moved
                                            //from default
                                            var tmpint = ParseInt(str);
                                            style.TextMovement = (TextMoveEnum)tmpint;
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11806))
                                        {
                                            //code indicating where to put
                                            //text and arrows if there is
                                            //not enough room to put
                                            //inside ext lines
                                            var tmpint = ParseInt(str);
                                            style.DimFit = (DimFitEnum)tmpint;
                                        }
                                        else if (numtxt == Resources.StringTable.GetString2(11856))
                                        {
                                            // The raw value is kept as a block name and resolved
                                            // against drawArea.Blocks after the loop.
                                            Dim_blockoverride = str;
                                        }
                                        // Clearing the key makes the next marker read a new key
                                        // instead of a value.
                                        numtxt = "";
                                    }
                                    else numtxt = ReadCleanLine(f);
                                }
                            }
                            while (str != Resources.StringTable.GetString2(10852));
                        }                       
                        // str is not cleared here. It holds 10852 after a group, or the unmatched
                        // value line, and the outer condition tests it against the terminator.
                        continue;
                    }
                    // Read as an integer and copied to the created leader's pendingIndex.
                    if (str == Resources.StringTable.GetString2(12236))
                    {
                        str = ReadCleanLine(f);
                        pendingIndex = ParseInt(str);
                        str = "";
                        continue;
                    }

                    // Remaining codes go to ReadIntVariable, which fills colorApplier; a return of 1
                    // means it consumed the line.
                    if (ReadIntVariable(str, f, colorApplier) == 1)
                    {                        
                        str = "";
                        continue;
                    }
                }
                catch (Exception)
                {
                }

            }
            while (str != Resources.StringTable.GetString2(3172));

            // A hidden leader has still had all its records consumed from the stream, so the
            // reader is positioned after it.
            if (visible == false) return null;

            // For example, a leader whose records give only one full x/y/z vertex returns null
            // here and creates nothing in drawArea.
            if (points.Count < 2) return null;  //не создаем лидер

            // These settings stay on drawArea after the method returns, affecting whatever relies
            // on the active style and layer.
            if (curStyle != null) drawArea.ActiveDimStyle = curStyle;
            drawArea.ActiveLayerStr = layer;

            // Arrow choice runs in increasing priority: the default constant, then the style's
            // first arrow block if it exists in drawArea.Blocks, then the override block if it
            // exists. A name that is not found leaves the previous choice in place.
            String _dimArrow = sdDrawArea.ConstantDefaultDimArrow;
            if (curStyle != null && curStyle.Dimblk1Name != "")
            {
                sdBlock block1 = drawArea.Blocks.Find(curStyle.Dimblk1Name);
                if (block1 != null) _dimArrow = block1.Name;
            }
            if (Dim_blockoverride != "")
            {
                //override dimarrow
                sdBlock block1 = drawArea.Blocks.Find(Dim_blockoverride);
                if (block1 != null) _dimArrow = block1.Name;
            }

            // Only the first points.Count entries of the backing array are copied, so CreateLeader
            // gets exactly one entry per collected vertex.
            Point3D[] pntls = new Point3D[points.Count];
            System.Array.Copy(points._array, pntls, points.Count);
            sdLeader cur = drawArea.CreateLeader(pntls); cur.pendingIndex = pendingIndex;
            cur.viewport = FindLayoutByNumber(layoutNumber);
            // SetDimStyle runs before the arrow check, so a block name already set by the style is
            // kept. The chosen arrow is used only when the first arrow slot is still null
            // afterwards.
            cur.SetDimStyle(style);
            if (cur.arrowBlocks[0].BlockName == null) cur.arrowBlocks[0].BlockName = _dimArrow;

            cur.LayerName = layer;
            cur.Label = txt;
            cur.annotationHandle = annotationHandle;
            // Registering in Leaders happens for every leader that gets this far, before
            // regeneration and coloring.
            Leaders.Add(cur);

            // The geometry is regenerated after style, arrow, layer and label are all assigned.
            // The color read from the stream, or -1, is then applied.
            cur.RegenAll();
            SetEntityColor(cur, color);

            return cur;
        }

        //dxf parser without vars
        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.Objects.sdLine ReadLineObject(System.IO.StreamReader f)
        {
            // Reads a line entity's records until the terminating string, matching codes the same
            // way as ReadLeader. It has no try/catch, so a parse error here propagates to the
            // caller instead of being skipped.
            string str; //Строка
            ColorApplier colorApplier = new ColorApplier();
            bool visible = true;
            do
            {
                str = ReadCleanLine(f);
                if (str == Resources.StringTable.GetString2(10996))
                {
                    str = ReadCleanLine(f);
                    str = "";
                    continue;
                }
                // As in ReadLeader, only the value 1 clears the visibility flag.
                if (str == Resources.StringTable.GetString2(12174))
                {
                    str = ReadRawLine(f);
                    var code = ParseInt(str);
                    if (code == 1) visible = false;
                    str = "";
                    continue;
                }
                if (str == Resources.StringTable.GetString2(11026))
                {
                    str = ReadRawLine(f);
                    ParseInt(str);
                    str = "";
                    continue;
                }
                if (str == Resources.StringTable.GetString2(11416))
                {
                    str = ReadRawLine(f);
                    ParseDouble(str);
                    str = "";
                    continue;
                }
                // All of these codes take one raw value line that is read and dropped without
                // parsing, so malformed values here cannot throw.
                if (str == Resources.StringTable.GetString2(11014) || str == Resources.StringTable.GetString2(11046)
                    || str == Resources.StringTable.GetString2(12948) || str == Resources.StringTable.GetString2(12826)
                    || str == Resources.StringTable.GetString2(11896) || str == Resources.StringTable.GetString2(11904)
                    || str == Resources.StringTable.GetString2(12252) || str == Resources.StringTable.GetString2(11912)
                    || str == Resources.StringTable.GetString2(11920) || str == Resources.StringTable.GetString2(12260)
                    || str == Resources.StringTable.GetString2(11928) || str == Resources.StringTable.GetString2(11936)
                    || str == Resources.StringTable.GetString2(12244) || str == Resources.StringTable.GetString2(11944)
                    || str == Resources.StringTable.GetString2(11952) || str == Resources.StringTable.GetString2(12268)
                    || str == Resources.StringTable.GetString2(11002))
                {
                    str = ReadRawLine(f);
                    str = "";
                    continue;
                }
                // These values are parsed as doubles and discarded; a malformed number throws out
                // of the method.
                if (str == Resources.StringTable.GetString2(10414) || str == Resources.StringTable.GetString2(11736)
                    || str == Resources.StringTable.GetString2(11746) || str == Resources.StringTable.GetString2(11756)
                    || str == Resources.StringTable.GetString2(11766) || str == Resources.StringTable.GetString2(12956))
                {
                    str = ReadCleanLine(f);
                    ParseDouble(str);
                    str = "";
                    continue;
                }
                // Values for these codes are read through ReadCleanLine and dropped without
                // parsing.
                if (str == Resources.StringTable.GetString2(11284) || str == Resources.StringTable.GetString2(12818)
                    || str == Resources.StringTable.GetString2(11960) || str == Resources.StringTable.GetString2(11968))
                {
                    str = ReadCleanLine(f);
                    str = "";
                    continue;
                }
                // Parsed as integers and discarded; both codes share one branch because their
                // values are handled identically here.
                if (str == Resources.StringTable.GetString2(11242) || str == Resources.StringTable.GetString2(12236))
                {
                    str = ReadCleanLine(f);
                    ParseInt(str);
                    str = "";
                    continue;
                }
                if (str == Resources.StringTable.GetString2(11250))
                {
                    str = ReadRawLine(f);
                    ParseInt(str);
                    str = "";
                    continue;
                }
                // ParseRecord receives any code not matched above along with the shared
                // colorApplier; a return of 1 means it consumed the value. Otherwise str keeps the
                // code line, and the condition tests it against the terminator.
                if (ParseRecord(str, f, colorApplier) == 1)
                {
                    str = "";
                    continue;
                }
            }
            while (str != Resources.StringTable.GetString2(3172));

            if (visible == false) return null;

            return null;
        }
    }
}
