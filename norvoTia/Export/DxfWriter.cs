/*
 * Writes DXF output as pairs of text lines, a group code line followed by a value line, to a
 * StreamWriter it is given. It also hands out ids and handles from three counters. Each Next
 * method writes the current counter value and then increments it, so numbers come out in the order
 * the calls are made. ResolveColorIndex turns a color into a DXF color number: 256 for by-layer, 0
 * for by-block, or a lookup through the import reader. Two version checks compare DxfVersion with
 * constants defined by the reader.
 */
namespace Export
{

    using sdBase = norvoTia.Objects.sdBase;
    using LicenseKeyProvider = Licensing3.LicenseKeyProvider;
    using sdColor = norvoTia.Professional.Misc.sdColor;
    using sdDrawArea = norvoTia.Main.sdDrawArea;
    using ByType = norvoTia.Constants.ByType;

    [global::System.ComponentModel.LicenseProviderAttribute(typeof(LicenseKeyProvider))]
    internal class DxfWriter
    {
        /// <summary>
        /// A writer supplied by the caller; no method shown here flushes or closes it.
        /// </summary>
        private System.IO.StreamWriter output;
        /// <summary>
        /// Compared by exact string equality in the version checks; the default empty string
        /// matches neither version.
        /// </summary>
        internal string DxfVersion = "";
        /// <summary>
        /// Each counter holds the next number to hand out; the matching Next method writes it and
        /// then advances it.
        /// </summary>
        public int EntityIdCounter = 0;
        /// <summary>
        /// Starts at 39 both here and in the constructor; NextHandle writes it under group code
        /// 105.
        /// </summary>
        public int HandleCounter = 39;
        /// <summary>
        /// LastObjectHandle is set only by WriteHandle, and OwnerHandle only by SetOwnerHandle.
        /// </summary>
        public int LastObjectHandle = 0;
        public int OwnerHandle = 0;
        public int SymbolHandleCounter = 256;
        /// <summary>
        /// These are mutable static fields shared by every instance; each constructor reads their
        /// current values when it fills ColorTable.
        /// </summary>
        public static int ColorRed = 1;
        public static int ColorYellow = 2;
        public static int ColorGreen = 3;
        public static int ColorBlue = 5;
        public static int ColorMagenta = 6;
        public static int ColorWhite = 7;
        public static int ColorDarkGray = 8;
        public static int ColorLightGray = 9;
        /// <summary>
        /// Only some of these indices go into ColorTable; 7, 9, 18, 31, 88 and 93 are declared but
        /// not added.
        /// </summary>
        public static int ColorIndex18 = 18;
        public static int ColorIndex20 = 20;
        public static int ColorIndex21 = 21;
        public static int ColorLightRed = 10;
        public static int ColorIndex31 = 31;
        public static int ColorIndex88 = 88;
        public static int ColorIndex93 = 93;
        internal global::System.Collections.Hashtable ColorTable;
        /// <summary>
        /// Written in front of every group code, so each code line carries the same leading text.
        /// </summary>
        internal string GroupCodePrefix = Resources.StringTable.GetString2(16470);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DxfWriter(System.IO.StreamWriter writer, string version)
        {
            // The constructor overwrites this at once with 255, so entity ids begin at 255, not 1.
            this.EntityIdCounter = 1;
            // Each writer builds its own table, so a static color changed before construction
            // changes that instance's keys.
            this.ColorTable = new global::System.Collections.Hashtable();
            DxfVersion = version;
            output = writer;
            this.EntityIdCounter = 255;
            this.HandleCounter = 39;
            this.SymbolHandleCounter = 256;
            // Keys and values are the same index, so a lookup returns the key itself.
            // Hashtable.Add throws on a duplicate key, so adding an index twice fails at
            // construction.
            this.ColorTable.Add(ColorRed, ColorRed);
            this.ColorTable.Add(ColorDarkGray, ColorDarkGray);
            this.ColorTable.Add(ColorYellow, ColorYellow);
            this.ColorTable.Add(ColorGreen, ColorGreen);
            this.ColorTable.Add(ColorBlue, ColorBlue);
            this.ColorTable.Add(ColorMagenta, ColorMagenta);
            this.ColorTable.Add(ColorIndex20, ColorIndex20);
            this.ColorTable.Add(ColorIndex21, ColorIndex21);
            this.ColorTable.Add(ColorLightRed, ColorLightRed);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static DxfWriter()
        {
            // Runs once per type before first use; if validation throws, the type cannot be used
            // at all.
            global::System.ComponentModel.LicenseManager.Validate(typeof(DxfWriter));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsSupportedVersion()
        {
            // Any other version string gives false, including the empty default.
            if (DxfVersion == DxfImport.DxfEntityReader.DxfVersion2000 || DxfVersion == DxfImport.DxfEntityReader.DxfVersion2004)
            {
                return true;
            }
            return false;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsExtendedVersion()
        {
            return DxfVersion == DxfImport.DxfEntityReader.DxfVersion2004;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteDoubleValue(int code, double value)
        {
            output.WriteLine(GroupCodePrefix + code.ToString());
            // Invariant culture keeps the decimal point a period whatever the machine's locale, so
            // 1.5 is always written as "1.5".
            output.WriteLine(value.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteIntValue(int code, int value)
        {
            output.WriteLine(GroupCodePrefix + code.ToString());
            // Uses the default int formatting, unlike WriteIntegerCode, which takes a format
            // string from the resource table.
            output.WriteLine(value.ToString());
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteIntegerCode(int code, int value)
        {
            output.WriteLine(GroupCodePrefix + code.ToString());
            // NextHandle, SetOwnerHandle, WriteHandle and the two Next methods all write their
            // numbers through this format.
            output.WriteLine(value.ToString(Resources.StringTable.GetString2(14870)));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteStringValue(int code, string value)
        {
            output.WriteLine(GroupCodePrefix + code.ToString());
            output.WriteLine(value);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int CurrentEntityId()
        {
            // Reads without writing or advancing; this is the id the next NextEntityId call will
            // write.
            return this.EntityIdCounter;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int NextHandle()
        {
            // Example: the first call writes 39 under code 105, then returns 40, which is the
            // value the next call will write.
            WriteIntegerCode(105, HandleCounter);
            HandleCounter++;
            return HandleCounter;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int SetOwnerHandle(int handle)
        {
            // Writes the given handle under code 5 and records it; no counter changes.
            WriteIntegerCode(5, handle);
            this.OwnerHandle = handle;
            return this.OwnerHandle;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteHandle(int handle)
        {
            WriteIntegerCode(5, handle);
            this.LastObjectHandle = handle;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int NextEntityId()
        {
            // Example: the first call after construction writes 255 under code 5 and returns 256.
            WriteIntegerCode(5, this.EntityIdCounter);
            this.EntityIdCounter++;
            return this.EntityIdCounter;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int NextSymbolHandle()
        {
            // Example: the first call writes 256 under code 5 and returns 257.
            WriteIntegerCode(5, SymbolHandleCounter);
            this.SymbolHandleCounter++;
            return this.SymbolHandleCounter;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WriteCoordinateTriple(int code, double x, double y, double z)
        {
            // Follows the DXF convention of x, y and z codes spaced by 10; for example, code 10
            // writes values under 10, 20 and 30.
            WriteDoubleValue(code, x);
            WriteDoubleValue(code + 10, y);
            WriteDoubleValue(code + 20, z);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int ResolveColorIndex(sdColor color, sdDrawArea drawArea)
        {
            // In DXF color numbering, 256 means by-layer and 0 means by-block, so both are
            // returned without a lookup.
            if (color.ByColor == ByType.ByLayer)
            {
                return 256;
            }
            if (color.ByColor == ByType.ByBlock)
            {
                return 0;
            }
            // Any other color is mapped from its RGB value by the import reader, using the draw
            // area.
            return DxfImport.DxfEntityReader.GetColorIndex(color.RGBColor, drawArea);
        }
    }
}
