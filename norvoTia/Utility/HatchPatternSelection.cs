/*
 * Supplies two fixed byte patterns through the static fields halftone and fly, both filled once in
 * the static constructor right after the license check. Every reader shares the same array
 * instances, so a change to an element through one reference is seen through all others. The
 * instance constructor does nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.Utility
{
    /// <summary>
    /// [ko-KR]해치 패턴 선택과 관련된 클래스입니다.
    /// [en-US]This class controls hatch pattern selection.
    /// </summary>
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class HatchPatternSelection
    {
        /// <summary>
        /// [ko-KR]해치 패턴 B [en-US]hatch pattern B
        /// </summary>
        public static byte[] halftone;
        /// <summary>
        /// [ko-KR]해치 패턴 A [en-US]hatch pattern a
        /// </summary>
        public static byte[] fly;
        /// <summary>
        /// [ko-KR]생성자입니다. [en-US]Default constructor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HatchPatternSelection()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static HatchPatternSelection()
        {
            // Validation comes first, so if it throws, neither field is ever assigned and the type
            // fails to initialize.
            LicenseManager.Validate(typeof(HatchPatternSelection));
            
	        byte[] pattern2 = {	170,170,170,170,85,85,85,85,170,170,170,170,85,85,85,85,
				 170,170,170,170,85,85,85,85,170,170,170,170,85,85,85,85,
				 170,170,170,170,85,85,85,85,170,170,170,170,85,85,85,85,
				 170,170,170,170,85,85,85,85,170,170,170,170,85,85,85,85,
				 170,170,170,170,85,85,85,85,170,170,170,170,85,85,85,85,
				 170,170,170,170,85,85,85,85,170,170,170,170,85,85,85,85,
				 170,170,170,170,85,85,85,85,170,170,170,170,85,85,85,85,
				 170,170,170,170,85,85,85,85,170,170,170,170,85,85,85,85 };
	        // halftone and fly are public and not readonly, so other code can replace either array
	        // after this point.
	        halftone = pattern2;

	        byte[] pattern3 = {  0,0,0,0,0,0,0,0,
						        3,128,1,192,6,192,3,96,
						        4,96,6,32,4,48,12,32,
						        4,24,24,32,4,12,48,32,
						        4,6,96,32,68,3,192,34,
						        68,1,128,34,68,1,128,34,
						        68,1,128,34,68,1,128,34,
						        68,1,128,34,
						        68,1,128,34,102,1,128,102,
						        51,1,128,204,25,129,129,152,
						        12,193,131,48,7,225,135,224,
                                3,63,252,192,3,49,140,192,
						        3,51,204,192,6,100,38,96,
						        12,204,51,48,24,204,51,24,
						        16,196,35,8,16,99,198,8,
						        16,48,12,8,16,24,24,8,
						        16,0,0,8 };
	        fly = pattern3;
        }
    }
}
