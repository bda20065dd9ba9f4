/*
 * Maps a line weight value to its position in a fixed, ascending table of weights by linear
 * search.
 */
using norvoTia.Constants;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace norvoTia.SymbolTable
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public sealed class LineWeightManipulate
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetIndex(int val)
        {
            // Only exact matches count. For example, GetIndex(25) returns 9, while a value not in
            // the table, such as 26, returns -3 rather than a nearest entry.
            for (int i = 0; i < LineWeights.Length; i++)
            {
                if (LineWeights[i] == val)
                {
                    return i;
                }
            }
            return -3;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LineWeightManipulate()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LineWeightManipulate()
        {
            LicenseManager.Validate(typeof(LineWeightManipulate));
        }

        public static float LineWeightRatio = 0.056872036f;
        /// <summary>
        /// Callers hold positions in this array, so reordering or inserting entries shifts every
        /// index GetIndex has returned.
        /// </summary>
        public static int[] LineWeights = {
				        -2, -1, 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40,
				        50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211
			        };
    }
}
