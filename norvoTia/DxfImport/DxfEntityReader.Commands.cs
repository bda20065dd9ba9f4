/*
 * Writes a fixed block of DXF objects through the writer passed in. Each object is a code-0 type
 * string, a code-5 handle and a code-100 subclass marker, followed by its group codes. Objects
 * link to each other through code-3 key / code-350 handle pairs. The early objects use hard-coded
 * handles, while the last few take theirs from the writer's counter through NextEntityId() and
 * CurrentEntityId(). Because of that, the output depends on the counter state when WriteCommands
 * is called. The static constructor validates the license before setting the class's shared
 * counter and strings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DxfImport
{
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Emits all records in one fixed order with no branching, so every call writes the same
        /// literals, apart from the values taken from the writer's counter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteCommands(Export.DxfWriter writer)
        {
            // Opens the sequence with a code-0 string and a code-2 name before the first object is
            // written.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(13996));
            writer.WriteStringValue(2, Resources.StringTable.GetString2(13894));
            // Object with literal handle 12. Its key/handle pairs point at objects 13, 26, 23, 25
            // and 14, plus one handle read from the writer's counter.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10790));
            writer.WriteIntegerCode(5, 12);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10858));
            writer.WriteIntValue(280, 0);
            writer.WriteIntValue(281, 1);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(14986));
            writer.WriteIntegerCode(350, 13);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(15050));
            writer.WriteIntegerCode(350, 26);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(15114));
            writer.WriteIntegerCode(350, 23);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(15148));
            writer.WriteIntegerCode(350, 25);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(15194));
            writer.WriteIntegerCode(350, 14);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(15340));
            // The counter is read before this method advances it, so this entry takes whatever
            // value earlier writer calls left behind.
            writer.WriteIntegerCode(350, writer.CurrentEntityId());
            // Objects 13 and 25 hold only their code-280/281 settings and no entries.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10790));
            writer.WriteIntegerCode(5, 13);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10858));
            writer.WriteIntValue(280, 0);
            writer.WriteIntValue(281, 1);
            // Object 14 has one entry pointing at 15. After a second subclass marker it repeats
            // handle 15 under code 340.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(14168));
            writer.WriteIntegerCode(5, 14);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10858));
            writer.WriteIntValue(281, 1);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(15474));
            writer.WriteIntegerCode(350, 15);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(14210));
            writer.WriteIntegerCode(340, 15);
            // Object 15 is written with only its type string and handle, and no further codes.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(14520));
            writer.WriteIntegerCode(5, 15);
            // Object 23 has a single entry pointing at object 24.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10790));
            writer.WriteIntegerCode(5, 23);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10858));
            writer.WriteIntValue(280, 0);
            writer.WriteIntValue(281, 1);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(10322));
            writer.WriteIntegerCode(350, 24);
            // Code 71 = 2 matches the two code-49 groups that follow, at offsets +0.5 and -0.5,
            // each with colour 256 and the same code-6 string. Adding or removing a group means
            // changing this count as well.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(13956));
            writer.WriteIntegerCode(5, 24);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(16100));
            writer.WriteStringValue(2, Resources.StringTable.GetString2(15820));
            writer.WriteIntValue(70, 0);
            writer.WriteStringValue(3, "");
            // Colour 256 is ByLayer in DXF colour numbering, and it is also used for both element
            // groups below.
            writer.WriteIntValue(62, 256);
            writer.WriteDoubleValue(51, 90.0);
            writer.WriteDoubleValue(52, 90.0);
            writer.WriteIntValue(71, 2);
            writer.WriteDoubleValue(49, 0.5);
            writer.WriteIntValue(62, 256);
            writer.WriteStringValue(6, Resources.StringTable.GetString2(16132));
            writer.WriteDoubleValue(49, -0.5);
            writer.WriteIntValue(62, 256);
            writer.WriteStringValue(6, Resources.StringTable.GetString2(16132));
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10790));
            writer.WriteIntegerCode(5, 25);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10858));
            writer.WriteIntValue(280, 0);
            writer.WriteIntValue(281, 1);
            // Object 26 lists objects 30, 38 and 34. Each key string reappears as the code-1 name
            // inside the object it points to, so a key must change in both places together.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10790));
            writer.WriteIntegerCode(5, 26);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10858));
            writer.WriteIntValue(281, 1);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(16150));
            writer.WriteIntegerCode(350, 30);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(16168));
            writer.WriteIntegerCode(350, 38);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(16186));
            writer.WriteIntegerCode(350, 34);
            // Objects 30, 34 and 38 share one layout: a first subclass block of strings, margins,
            // scales and flags, then a second block with the name, limits, extents and axes, then
            // a code-330 owner.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(13980));
            writer.WriteIntegerCode(5, 30);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(13046));
            writer.WriteStringValue(1, "");
            writer.WriteStringValue(2, Resources.StringTable.GetString2(16200));
            writer.WriteStringValue(4, "");
            writer.WriteStringValue(6, "");
            writer.WriteDoubleValue(40, 0.0);
            writer.WriteDoubleValue(41, 0.0);
            writer.WriteDoubleValue(42, 0.0);
            writer.WriteDoubleValue(43, 0.0);
            writer.WriteDoubleValue(44, 0.0);
            writer.WriteDoubleValue(45, 0.0);
            writer.WriteDoubleValue(46, 0.0);
            writer.WriteDoubleValue(47, 0.0);
            writer.WriteDoubleValue(48, 0.0);
            writer.WriteDoubleValue(49, 0.0);
            writer.WriteDoubleValue(140, 0.0);
            writer.WriteDoubleValue(141, 0.0);
            writer.WriteDoubleValue(142, 1.0);
            writer.WriteDoubleValue(143, 1.0);
            // Objects 30 and 38 write 688 here and 5/16 under codes 74/75, while object 34 writes
            // 1712 and 0/0.
            writer.WriteIntValue(70, 688);
            writer.WriteIntValue(72, 0);
            writer.WriteIntValue(73, 0);
            writer.WriteIntValue(74, 5);
            writer.WriteStringValue(7, "");
            writer.WriteIntValue(75, 16);
            writer.WriteDoubleValue(147, 1.0);
            writer.WriteDoubleValue(148, 0.0);
            writer.WriteDoubleValue(149, 0.0);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(13092));
            // Same string as the dictionary key for handle 30.
            writer.WriteStringValue(1, Resources.StringTable.GetString2(16150));
            writer.WriteIntValue(70, 1);
            // Code 71 is 1 here, 0 for object 34 and 2 for object 38.
            writer.WriteIntValue(71, 1);
            writer.WriteDoubleValue(10, 0.0);
            writer.WriteDoubleValue(20, 0.0);
            // The code-11/21 pair is 420 by 297 here, while objects 34 and 38 both use 12 by 9.
            writer.WriteDoubleValue(11, 420.0);
            writer.WriteDoubleValue(21, 297.0);
            writer.WriteDoubleValue(12, 0.0);
            writer.WriteDoubleValue(22, 0.0);
            writer.WriteDoubleValue(32, 0.0);
            // The minimum corner is set to +1E+20 and the maximum to -1E+20, so the minimum lies
            // above the maximum on every axis. Objects 34 and 38 write zeros instead.
            writer.WriteDoubleValue(14, 1E+20);
            writer.WriteDoubleValue(24, 1E+20);
            writer.WriteDoubleValue(34, 1E+20);
            writer.WriteDoubleValue(15, -1E+20);
            writer.WriteDoubleValue(25, -1E+20);
            writer.WriteDoubleValue(35, -1E+20);
            writer.WriteDoubleValue(146, 0.0);
            writer.WriteDoubleValue(13, 0.0);
            writer.WriteDoubleValue(23, 0.0);
            writer.WriteDoubleValue(33, 0.0);
            // Codes 16/26/36 and 17/27/37 give the vectors (1,0,0) and (0,1,0), the same in all
            // three objects.
            writer.WriteDoubleValue(16, 1.0);
            writer.WriteDoubleValue(26, 0.0);
            writer.WriteDoubleValue(36, 0.0);
            writer.WriteDoubleValue(17, 0.0);
            writer.WriteDoubleValue(27, 1.0);
            writer.WriteDoubleValue(37, 0.0);
            writer.WriteIntValue(76, 0);
            // Owner handle 27 is only referenced here and is not written by this method. Objects
            // 34 and 38 reference 31 and 35 the same way.
            writer.WriteIntegerCode(330, 27);
            // Object 34 is written before object 38, even though object 26 lists 38 first. The
            // order of these records does not follow the order of the entries.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(13980));
            writer.WriteIntegerCode(5, 34);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(13046));
            writer.WriteStringValue(1, "");
            writer.WriteStringValue(2, Resources.StringTable.GetString2(16200));
            writer.WriteStringValue(4, "");
            writer.WriteStringValue(6, "");
            writer.WriteDoubleValue(40, 0.0);
            writer.WriteDoubleValue(41, 0.0);
            writer.WriteDoubleValue(42, 0.0);
            writer.WriteDoubleValue(43, 0.0);
            writer.WriteDoubleValue(44, 0.0);
            writer.WriteDoubleValue(45, 0.0);
            writer.WriteDoubleValue(46, 0.0);
            writer.WriteDoubleValue(47, 0.0);
            writer.WriteDoubleValue(48, 0.0);
            writer.WriteDoubleValue(49, 0.0);
            writer.WriteDoubleValue(140, 0.0);
            writer.WriteDoubleValue(141, 0.0);
            writer.WriteDoubleValue(142, 1.0);
            writer.WriteDoubleValue(143, 1.0);
            writer.WriteIntValue(70, 1712);
            writer.WriteIntValue(72, 0);
            writer.WriteIntValue(73, 0);
            writer.WriteIntValue(74, 0);
            writer.WriteStringValue(7, "");
            writer.WriteIntValue(75, 0);
            writer.WriteDoubleValue(147, 1.0);
            writer.WriteDoubleValue(148, 0.0);
            writer.WriteDoubleValue(149, 0.0);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(13092));
            writer.WriteStringValue(1, Resources.StringTable.GetString2(16186));
            writer.WriteIntValue(70, 1);
            writer.WriteIntValue(71, 0);
            writer.WriteDoubleValue(10, 0.0);
            writer.WriteDoubleValue(20, 0.0);
            writer.WriteDoubleValue(11, 12.0);
            writer.WriteDoubleValue(21, 9.0);
            writer.WriteDoubleValue(12, 0.0);
            writer.WriteDoubleValue(22, 0.0);
            writer.WriteDoubleValue(32, 0.0);
            writer.WriteDoubleValue(14, 0.0);
            writer.WriteDoubleValue(24, 0.0);
            writer.WriteDoubleValue(34, 0.0);
            writer.WriteDoubleValue(15, 0.0);
            writer.WriteDoubleValue(25, 0.0);
            writer.WriteDoubleValue(35, 0.0);
            writer.WriteDoubleValue(146, 0.0);
            writer.WriteDoubleValue(13, 0.0);
            writer.WriteDoubleValue(23, 0.0);
            writer.WriteDoubleValue(33, 0.0);
            writer.WriteDoubleValue(16, 1.0);
            writer.WriteDoubleValue(26, 0.0);
            writer.WriteDoubleValue(36, 0.0);
            writer.WriteDoubleValue(17, 0.0);
            writer.WriteDoubleValue(27, 1.0);
            writer.WriteDoubleValue(37, 0.0);
            writer.WriteIntValue(76, 0);
            // Owner 31 is, like 27, referenced without being written here.
            writer.WriteIntegerCode(330, 31);
            // Object 38 repeats object 30's first block, including flags 688 and 5/16. Its second
            // block differs in name, code 71, the 12-by-9 limits, zero extents and owner 35.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(13980));
            writer.WriteIntegerCode(5, 38);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(13046));
            writer.WriteStringValue(1, "");
            writer.WriteStringValue(2, Resources.StringTable.GetString2(16200));
            writer.WriteStringValue(4, "");
            writer.WriteStringValue(6, "");
            writer.WriteDoubleValue(40, 0.0);
            writer.WriteDoubleValue(41, 0.0);
            writer.WriteDoubleValue(42, 0.0);
            writer.WriteDoubleValue(43, 0.0);
            writer.WriteDoubleValue(44, 0.0);
            writer.WriteDoubleValue(45, 0.0);
            writer.WriteDoubleValue(46, 0.0);
            writer.WriteDoubleValue(47, 0.0);
            writer.WriteDoubleValue(48, 0.0);
            writer.WriteDoubleValue(49, 0.0);
            writer.WriteDoubleValue(140, 0.0);
            writer.WriteDoubleValue(141, 0.0);
            writer.WriteDoubleValue(142, 1.0);
            writer.WriteDoubleValue(143, 1.0);
            writer.WriteIntValue(70, 688);
            writer.WriteIntValue(72, 0);
            writer.WriteIntValue(73, 0);
            writer.WriteIntValue(74, 5);
            writer.WriteStringValue(7, "");
            writer.WriteIntValue(75, 16);
            writer.WriteDoubleValue(147, 1.0);
            writer.WriteDoubleValue(148, 0.0);
            writer.WriteDoubleValue(149, 0.0);
            writer.WriteStringValue(100, Resources.StringTable.GetString2(13092));
            writer.WriteStringValue(1, Resources.StringTable.GetString2(16168));
            writer.WriteIntValue(70, 1);
            writer.WriteIntValue(71, 2);
            writer.WriteDoubleValue(10, 0.0);
            writer.WriteDoubleValue(20, 0.0);
            writer.WriteDoubleValue(11, 12.0);
            writer.WriteDoubleValue(21, 9.0);
            writer.WriteDoubleValue(12, 0.0);
            writer.WriteDoubleValue(22, 0.0);
            writer.WriteDoubleValue(32, 0.0);
            writer.WriteDoubleValue(14, 0.0);
            writer.WriteDoubleValue(24, 0.0);
            writer.WriteDoubleValue(34, 0.0);
            writer.WriteDoubleValue(15, 0.0);
            writer.WriteDoubleValue(25, 0.0);
            writer.WriteDoubleValue(35, 0.0);
            writer.WriteDoubleValue(146, 0.0);
            writer.WriteDoubleValue(13, 0.0);
            writer.WriteDoubleValue(23, 0.0);
            writer.WriteDoubleValue(33, 0.0);
            writer.WriteDoubleValue(16, 1.0);
            writer.WriteDoubleValue(26, 0.0);
            writer.WriteDoubleValue(36, 0.0);
            writer.WriteDoubleValue(17, 0.0);
            writer.WriteDoubleValue(27, 1.0);
            writer.WriteDoubleValue(37, 0.0);
            writer.WriteIntValue(76, 0);
            writer.WriteIntegerCode(330, 35);
            // From here on, NextEntityId() takes the place of the literal code-5 handle that every
            // object above writes.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(10790));
            writer.NextEntityId();
            writer.WriteStringValue(100, Resources.StringTable.GetString2(10858));
            writer.WriteIntValue(281, 1);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(15538));
            // Both entries are computed from the counter, one apart. Adding or removing a
            // NextEntityId() call before the two objects that follow shifts which objects these
            // handles reach.
            writer.WriteIntegerCode(350, writer.CurrentEntityId() + 1);
            writer.WriteStringValue(3, Resources.StringTable.GetString2(15558));
            writer.WriteIntegerCode(350, writer.CurrentEntityId());
            // Two objects of the same type follow. Each gets a counter-based handle, and they
            // differ only in the integer under code 1 (2, then 1).
            writer.WriteStringValue(0, Resources.StringTable.GetString2(15748));
            writer.NextEntityId();
            writer.WriteStringValue(100, Resources.StringTable.GetString2(15778));
            writer.WriteIntValue(280, 0);
            writer.WriteIntValue(1, 2);
            writer.WriteStringValue(0, Resources.StringTable.GetString2(15748));
            writer.NextEntityId();
            writer.WriteStringValue(100, Resources.StringTable.GetString2(15778));
            writer.WriteIntValue(280, 0);
            writer.WriteIntValue(1, 1);
            // One last code-0 string ends the output, with no handle after it.
            writer.WriteStringValue(0, Resources.StringTable.GetString2(14120));
        }

        /// <summary>
        /// Runs once, before the type is first used. LicenseManager.Validate throws
        /// LicenseException when no valid license is granted, which surfaces as
        /// TypeInitializationException and leaves the type unusable. Only after validation are the
        /// counter reset to 0 and the three strings loaded from the string table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static DxfEntityReader()
        {
            LicenseManager.Validate(typeof(DxfEntityReader));
            DxfEntityReader.InstanceCounter = 0;
            DxfEntityReader.HeaderMarker = Resources.StringTable.GetString2(16358);
            DxfEntityReader.DxfVersion2000 = Resources.StringTable.GetString2(16374);
            DxfEntityReader.DxfVersion2004 = Resources.StringTable.GetString2(16390);
        }
    }
}
