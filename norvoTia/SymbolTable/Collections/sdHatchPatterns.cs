/*
 * Holds a drawing's hatch patterns, loads them from a text pattern file, and writes and reads them
 * in a binary layout: an Int16 tag 0, an Int16 count, then each pattern's own data. Lookup by name
 * is exact and case-sensitive, and Add replaces whatever Find returns for the new pattern's name.
 * Both purge routines mark every pattern enabled, call SetPurged(false) on each drawing object,
 * and treat patterns still enabled as unused. ReleasePatterns leaves the list null until
 * ResetPatterns runs.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Diagnostics;
using norvoTia.Hatch;
using System.Runtime.CompilerServices;


namespace norvoTia.SymbolTable.Collections
{
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class sdHatchPatterns
	{
        /// <summary>
        /// Backing list used by HatchPats, both indexers and every method here; ReleasePatterns
        /// sets it to null.
        /// </summary>
        internal List<sdHatchPattern> hatchPatternList;
        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdHatchPatterns(sdDrawArea d)
        {
            hatchPatternList = new List<sdHatchPattern>();
            _da = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdHatchPatterns()
        {
            LicenseManager.Validate(typeof(sdHatchPatterns));
        }
        #endregion
        

        sdDrawArea _da;


        #region Properties

        /// <summary>
        /// Reports unused patterns without removing them. isEnabled is set on all patterns,
        /// SetPurged(false) runs on each object in Objects2, and patterns still enabled are
        /// collected, last list entry first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal System.Collections.ArrayList FindUnusedPatterns()
        {
            ArrayList canPurge = new ArrayList();
            foreach (sdHatchPattern item in hatchPatternList )
            {
                item.isEnabled = true;
            }
            foreach (sdBase item in _da.Objects2)
            {
                item.SetPurged(false);
            }

            for (int i = hatchPatternList.Count - 1; i >= 0; i--)
            {
                sdHatchPattern item = hatchPatternList[i];
                if (item.isEnabled == true)
                    canPurge.Add(item);
            }
            return canPurge;
        }
        

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public List<sdHatchPattern> HatchPats
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return hatchPatternList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                hatchPatternList = value;
            }
        }

        public sdHatchPattern this[string name]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                sdHatchPattern hp = Find(name);
                return hp == null ? null : hp;
            }
        }

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public sdHatchPattern this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                sdHatchPattern hatchpat = hatchPatternList[index];
                return hatchpat == null ? null : hatchpat;
            }
        }

        /// <summary>
        /// Uses the same marking as FindUnusedPatterns, but each pattern still enabled also has its
        /// lines released and is removed. Walking from the end keeps RemoveAt from shifting entries
        /// not yet visited.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal System.Collections.ArrayList PurgePatterns()
        {
            ArrayList canPurge = new ArrayList();
            foreach (sdHatchPattern item in hatchPatternList)
            {
                item.isEnabled = true;
            }
            foreach (sdBase item in _da.Objects2)
            {
                item.SetPurged(false);
            }

            for (int i = hatchPatternList.Count - 1; i >= 0; i--)
            {
                sdHatchPattern item = hatchPatternList[i];
                if (item.isEnabled == true)
                {
                    canPurge.Add(item);
                    item.ReleaseLines();
                    hatchPatternList.RemoveAt(i);
                }
            }
            return canPurge;
        }
        #endregion



        #region Hatch Patterns

        /// <summary>
        /// Reads the file line by line. A line starting with * begins a new pattern named by its
        /// first space-separated token without the star, so *GRID some text gives GRID. Later lines
        /// with at least five tokens become lines of the current pattern; lines before the first
        /// header or with fewer tokens are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadPattern(string filename)
        {
            List<sdHatchPattern> pats = new List<sdHatchPattern>();
            string delimStr = " ";
            char[] delimit = delimStr.ToCharArray();

            string[] result = null;
            using (System.IO.StreamReader sr = new System.IO.StreamReader(filename))
            {
                string theline = "";
                sdHatchPattern hpat = null; ;
                while ((theline = sr.ReadLine()) != null)
                {
                    if (theline.StartsWith("*"))
                    {
                        // The previous pattern is dropped from the result when it holds more than
                        // 10 lines.
                        if (hpat != null && hpat.patternLines.Count > 10)
                            pats.Remove(hpat);

                        hpat = new sdHatchPattern();

                        result = theline.Split(delimit, 20);
                        char[] ch = result[0].ToCharArray(1, result[0].Length - 1);
                        hpat.patternName = new string(ch);
                        pats.Add(hpat);
                        continue;
                    }

                    if (hpat == null)
                        continue;
                    result = theline.Split(delimit, 20);
                    if (result.Length < 5)
                        continue;

                    // The first five tokens are parsed with the invariant culture, so a decimal
                    // point is expected. A parse failure here is not caught, so the method exits
                    // before the current list is touched.
                    sdPatternLine pl = new sdPatternLine(
                        Convert.ToDouble(result[0], CultureInfo.InvariantCulture),
                        Convert.ToDouble(result[1], CultureInfo.InvariantCulture),
                        Convert.ToDouble(result[2], CultureInfo.InvariantCulture),
                        Convert.ToDouble(result[3], CultureInfo.InvariantCulture),
                        Convert.ToDouble(result[4], CultureInfo.InvariantCulture));

                    hpat.patternLines.Add(pl);
                    // Tokens from the sixth on are dash lengths; tokens 45 0 0 0 1 0.5 -0.25 give
                    // dashes 0.5 and -0.25. A bad token is handed to a new BugLogger and ends that
                    // line's dash list, keeping the dashes read so far.
                    try
                    {
                        for (int i = 5; i < result.Length; i ++)
                        {
                            pl.Dashs.Add(Convert.ToDouble(result[i], CultureInfo.InvariantCulture));
                        }
                    }
                    catch (Exception exc)
                    {
                        BugLogger b = new BugLogger(exc);
                    }
                }
            }

            // Existing patterns are replaced only when the file yielded at least one pattern, so a
            // file with no header leaves them intact.
            if (pats.Count > 0)
            {
                hatchPatternList.Clear();
                hatchPatternList.AddRange(pats);
            }
        }

        #endregion

        #region Copy

        /// <summary>
        /// Adds the source's pattern objects themselves, not copies, so both collections then share
        /// them; same-named patterns here are replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CopyFrom(sdHatchPatterns hp)
        {
            for (int i = 0; i < hp.hatchPatternList.Count;i++)
            {
                sdHatchPattern h = hp.hatchPatternList[i];
                this.Add(h);
            }
        }
        #endregion

        #region Remove

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveItems(System.Collections.ArrayList list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                sdHatchPattern hp = list[i] as sdHatchPattern;
                hatchPatternList.Remove(hp);
            }
        }
        
        /// <summary>
        /// Drops the pattern Find returns for hp.patternName, then appends hp, so a replaced
        /// pattern moves to the end of the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(sdHatchPattern hp)
        {
            sdHatchPattern hatch = Find(hp.patternName);
            if (hatch != null)
                hatchPatternList.Remove(hatch);

            this.hatchPatternList.Add(hp);
        }

        /// <summary>
        /// Compares Name with ==, an ordinal case-sensitive match, unlike the case-insensitive
        /// dimension style lookup; returns the first hit or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdHatchPattern Find(string name)
        {
            for (int i = 0; i < hatchPatternList.Count; i++)
            {
                sdHatchPattern hp = hatchPatternList[i];
                if (hp.Name == name )
                    return hp;
            }
            return null;
        }

        #endregion


        #region Serialization
        /// <summary>
        /// The tag and count are written as Int16, and Deserialize and ReadPatterns read them back
        /// at that width and in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Serialize(BinaryWriter writer)
        {
            short b = 0;
            writer.Write(b);

            writer.Write((short)this.hatchPatternList.Count);
            for (int i = 0; i < this.hatchPatternList.Count; i++)
            {
                sdHatchPattern hp = this.hatchPatternList[i];
                hp.Serialize(writer);
            }
        }

        /// <summary>
        /// Only tag 0 is understood; any other value throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Deserialize(BinaryReader reader)
        {
            int generate = reader.ReadInt16();
            switch(generate)
            {
                case 0:
                    ReadPatterns(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        /// <summary>
        /// Each pattern goes through Add, so one read under a name already present replaces it; the
        /// list is not cleared first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadPatterns(BinaryReader reader)
        {
            int count = reader.ReadInt16();
            for (int i = 0; i < count; i++)
            {
                sdHatchPattern hp = new sdHatchPattern();
                hp.Deserialize(reader);
                this.Add(hp);
            }
        }

        #endregion
                
        #region Buttom Methods


        /// <summary>
        /// Releases each pattern's lines and then drops the list; setting hphp to null clears only
        /// the loop variable. Methods that use the list throw until ResetPatterns runs or HatchPats
        /// is assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReleasePatterns()
        {
            for (int i = 0; i < hatchPatternList.Count; i++)
            {
                sdHatchPattern hphp = hatchPatternList[i];
                hphp.ReleaseLines();
                hphp = null;
            }

            hatchPatternList.Clear();
            hatchPatternList = null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetPatterns()
        {
            ReleasePatterns();
            hatchPatternList = new List<sdHatchPattern>();
        }

        #endregion
    }
}
