/*
 * Keeps a shared table of 256 indexed colours and converts between an index and a
 * System.Drawing.Color. The table lives in a static Hashtable that is built lazily by whichever of
 * UpdateContrastColor, GetColor or FindNearestIndex runs first. That method creates a fresh table
 * and fills it once through FillColorTable. Only entry 7 depends on the drawing area: it is white
 * when no area is given or the area's background top colour is black, and black otherwise. After
 * the table exists, UpdateContrastColor is the only path that recomputes entry 7. GetColor maps an
 * index to a colour, with fallbacks for bad input, and FindNearestIndex maps any colour back to
 * the closest index.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using norvoTia.Main;

namespace ColorPalettes
{
	/// <summary>
	/// The LicenseProvider attribute names the provider that LicenseManager.Validate consults in
	/// the static constructor, so the licence check runs once, before the first use of any member
	/// of the type.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class IndexedColorPalette
	{
		/// <summary>
		/// Keys are boxed ints 0 to 255 and values are boxed Color structs. The field stays null
		/// until the first call to one of the three public static methods. Because it is public,
		/// outside code can also replace or edit it, yet FindNearestIndex expects every key from 0
		/// to 255 to be present.
		/// </summary>
		public static Hashtable ColorTable;
		
		/// <summary>
		/// Instances hold no state and every member that does work is static, so constructing one
		/// leaves the table untouched. NoInlining here and on the other methods stops the JIT from
		/// inlining them.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IndexedColorPalette()
		{

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static IndexedColorPalette()
		{
			// LicenseManager.Validate throws a LicenseException when the provider grants no valid
			// licence. Thrown from a static constructor, it surfaces as a
			// TypeInitializationException, and the type stays unusable for the rest of the
			// application domain.
			LicenseManager.Validate(typeof(IndexedColorPalette));
		}
		
		/// <summary>
		/// Brings entry 7 in line with the given drawing area's background. If the table does not
		/// exist yet it is simply built, which computes entry 7 from the same area. Otherwise only
		/// entry 7 is replaced and the other 255 entries stay as they are.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void UpdateContrastColor(sdDrawArea drawArea)
        {
            if (ColorTable == null)
            {
                ColorTable = new Hashtable();
                FillColorTable(drawArea);
            }
            else
            {
                // Hashtable.Add throws on a key that is already present, so the old entry must go
                // first. Remove on a missing key does nothing, so this also works if other code
                // has already taken entry 7 out.
                ColorTable.Remove(7);
                if (drawArea != null)
                {
                    // A black background top colour gets a white entry 7 and any other background
                    // gets a black one. A null area falls through to white, the same as in
                    // FillColorTable.
                    if (drawArea.BackgroundColor.TopColor == Color.Black)
                    {
                        ColorTable.Add(7, Color.FromArgb(0xff, 0xff, 0xff));
                    }
                    else
                    {
                        ColorTable.Add(7, Color.FromArgb(0, 0, 0));
                    }
                }
                else
                {
                    ColorTable.Add(7, Color.FromArgb(0xff, 0xff, 0xff));
                }
            }
        }
		
		/// <summary>
		/// Adds all 256 entries, keys 0 through 255, to ColorTable. It relies on the caller having
		/// just assigned an empty Hashtable. On a table that already holds any of these keys, the
		/// first duplicate Add throws ArgumentException and leaves the table partly filled.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void FillColorTable(sdDrawArea drawArea)
		{
				// Several colours repeat at different keys; for example, 1 and 10 are both
				// FromArgb(0xff, 0, 0). Lookups by index are unaffected, but FindNearestIndex
				// returns the lower key for such a colour.
				ColorTable.Add(0  ,Color.FromArgb(   0   ,    0   ,    0));
			ColorTable.Add(1  ,Color.FromArgb(0xff   ,    0   ,    0));
			ColorTable.Add(2  ,Color.FromArgb(0xff   , 0xff   ,    0));
			ColorTable.Add(3  ,Color.FromArgb(   0   , 0xff   ,    0));
			ColorTable.Add(4  ,Color.FromArgb(   0   , 0xff   , 0xff));
			ColorTable.Add(5  ,Color.FromArgb(   0   ,    0   , 0xff));
			ColorTable.Add(6  ,Color.FromArgb(0xff   ,    0   , 0xff));
			// Entry 7 follows the same rule as UpdateContrastColor. This copy runs only when the
			// table is first built, so the drawArea passed at that moment decides entry 7 until
			// UpdateContrastColor is called.
			if (drawArea != null)
			{
				if (drawArea.BackgroundColor.TopColor == Color.Black)
				{
					ColorTable.Add(7, Color.FromArgb(0xff, 0xff, 0xff));
				}
				else
				{
					ColorTable.Add(7, Color.FromArgb(0, 0, 0));
				}
			}
			else
			{
				ColorTable.Add(7, Color.FromArgb(0xff, 0xff, 0xff));
			}
			// From here on the entries are fixed and ignore drawArea.
			ColorTable.Add(8  ,Color.FromArgb(0x80   , 0x80   , 0x80));
			ColorTable.Add(9  ,Color.FromArgb(0xc0   , 0xc0   , 0xc0));
			ColorTable.Add(10 ,Color.FromArgb(0xff   ,    0   ,    0));
			ColorTable.Add(11 ,Color.FromArgb(0xff   , 0x7f   , 0x7f));
			ColorTable.Add(12 ,Color.FromArgb(0xcc   ,    0   ,    0));
			ColorTable.Add(13 ,Color.FromArgb(0xcc   , 0x66   , 0x66));
			ColorTable.Add(14 ,Color.FromArgb(0x99   ,    0   ,    0));
			ColorTable.Add(15 ,Color.FromArgb(0x99   , 0x4c   , 0x4c));
			ColorTable.Add(16 ,Color.FromArgb(0x7f   ,    0   ,    0));
			ColorTable.Add(17 ,Color.FromArgb(0x7f   , 0x3f   , 0x3f));
			ColorTable.Add(18 ,Color.FromArgb(0x4c   ,    0   ,    0));
			ColorTable.Add(19 ,Color.FromArgb(0x4c   , 0x26   , 0x26));
			ColorTable.Add(20 ,Color.FromArgb(0xff   , 0x3f    ,   0));
			ColorTable.Add(21 ,Color.FromArgb(0xff   , 0x9f   , 0x7f));
			ColorTable.Add(22 ,Color.FromArgb(0xcc   , 0x33   ,    0));
			ColorTable.Add(23 ,Color.FromArgb(0xcc   , 0x7f   , 0x66));
			ColorTable.Add(24 ,Color.FromArgb(0x99   , 0x26   ,    0));
			ColorTable.Add(25 ,Color.FromArgb(0x99   , 0x5f   , 0x4c));
			ColorTable.Add(26 ,Color.FromArgb(0x7f   , 0x1f   ,    0));
			ColorTable.Add(27 ,Color.FromArgb(0x7f   , 0x4f   , 0x3f));
			ColorTable.Add(28 ,Color.FromArgb(0x4c   , 0x13   ,    0));
			ColorTable.Add(29 ,Color.FromArgb(0x4c   , 0x2f   , 0x26));
			ColorTable.Add(30 ,Color.FromArgb(0xff   , 0x7f   ,    0));
			ColorTable.Add(31 ,Color.FromArgb(0xff   , 0xbf   , 0x7f));
			ColorTable.Add(32 ,Color.FromArgb(0xcc   , 0x66   ,    0));
			ColorTable.Add(33 ,Color.FromArgb(0xcc   , 0x99   , 0x66));
			ColorTable.Add(34 ,Color.FromArgb(0x99   , 0x4c   ,    0));
			ColorTable.Add(35 ,Color.FromArgb(0x99   , 0x72   , 0x4c));
			ColorTable.Add(36 ,Color.FromArgb(0x7f   , 0x3f   ,    0));
			ColorTable.Add(37 ,Color.FromArgb(0x7f   , 0x5f   , 0x3f));
			ColorTable.Add(38 ,Color.FromArgb(0x4c   , 0x26   ,    0));
			ColorTable.Add(39 ,Color.FromArgb(0x4c   , 0x39   , 0x26));
			ColorTable.Add(40 ,Color.FromArgb(0xff   , 0xbf   ,    0));
			ColorTable.Add(41 ,Color.FromArgb(0xff   , 0xdf   , 0x7f));
			ColorTable.Add(42 ,Color.FromArgb(0xcc   , 0x8d   ,    0));
			ColorTable.Add(43 ,Color.FromArgb(0xcc   , 0xb2   , 0x66));
			ColorTable.Add(44 ,Color.FromArgb(0x99   , 0x72   ,    0));
			ColorTable.Add(45 ,Color.FromArgb(0x99   , 0x85   , 0x4c));
			ColorTable.Add(46 ,Color.FromArgb(0x7f   , 0x5f   ,    0));
			ColorTable.Add(47 ,Color.FromArgb(0x7f   , 0x5f   , 0x3f));
			ColorTable.Add(48 ,Color.FromArgb(0x4c   , 0x39   ,    0));
			ColorTable.Add(49 ,Color.FromArgb(0x4c   , 0x42   , 0x26));
			ColorTable.Add(50 ,Color.FromArgb(0xff   , 0xff   ,	   0));
			ColorTable.Add(51 ,Color.FromArgb(0xff   , 0xff   , 0x7f));
			ColorTable.Add(52 ,Color.FromArgb(0xcc   , 0xcc   ,    0));
			ColorTable.Add(53 ,Color.FromArgb(0xcc   , 0xcc   , 0x66));
			ColorTable.Add(54 ,Color.FromArgb(0x98   , 0x98   ,    0)); 
			ColorTable.Add(55 ,Color.FromArgb(0x98   , 0x98   , 0x4c));
			ColorTable.Add(56 ,Color.FromArgb(0x7f   , 0x7f   ,    0));
			ColorTable.Add(57 ,Color.FromArgb(0x7f   , 0x7f   , 0x3f));
			ColorTable.Add(58 ,Color.FromArgb(0x4c   , 0x4c   ,    0));
			ColorTable.Add(59 ,Color.FromArgb(0x4c   , 0x4c    ,  0x26));
			ColorTable.Add(60 ,Color.FromArgb(0xbf   , 0xff   ,    0));
			ColorTable.Add(61 ,Color.FromArgb(0xdf   , 0xff   , 0x7f));
			ColorTable.Add(62 ,Color.FromArgb(0x99   , 0xcc   ,    0));
			ColorTable.Add(63 ,Color.FromArgb(0xb2   , 0xcc   , 0x66));
			ColorTable.Add(64 ,Color.FromArgb(0x72   , 0x98   , 0x00));
			ColorTable.Add(65 ,Color.FromArgb(0x85   , 0x98   , 0x4c));
			ColorTable.Add(66 ,Color.FromArgb(0x5f  ,  0x7f   ,    0));
			ColorTable.Add(67 ,Color.FromArgb(0x6f   , 0x7f   , 0x3f));
			ColorTable.Add(68 ,Color.FromArgb(0x39    , 0x4c  ,    0));
			ColorTable.Add(69 ,Color.FromArgb(0x42   , 0x4c   , 0x26));	
			ColorTable.Add(70 ,Color.FromArgb(0x7f    , 0xff ,    0));	
			ColorTable.Add(71 ,Color.FromArgb(0xbf    , 0xff , 0x7f));
			ColorTable.Add(72 ,Color.FromArgb(0x66    , 0xcc ,    0));	
			ColorTable.Add(73 ,Color.FromArgb(0x99    , 0xcc , 0x66));
			ColorTable.Add(74 ,Color.FromArgb(0x4c    , 0x98 ,    0));	
			ColorTable.Add(75 ,Color.FromArgb(0x72    , 0x98 , 0x4c));
			ColorTable.Add(76 ,Color.FromArgb(0x3f    , 0x7f ,    0));	
			ColorTable.Add(77 ,Color.FromArgb(0x5f    , 0x7f , 0x3f));
			ColorTable.Add(78 ,Color.FromArgb(0x26    , 0x4c ,    0));	
			ColorTable.Add(79 ,Color.FromArgb(0x39    , 0x4c , 0x26));
			ColorTable.Add(80 ,Color.FromArgb(0x3f    , 0xff ,    0));	   
			ColorTable.Add(81 ,Color.FromArgb(0x9f    , 0xff , 0x7f));
			ColorTable.Add(82 ,Color.FromArgb(0x33    , 0xcc ,    0));	
			ColorTable.Add(83 ,Color.FromArgb(0x7f    , 0xcc , 0x66));
			ColorTable.Add(84 ,Color.FromArgb(0x26    , 0x98 ,    0));	
			ColorTable.Add(85 ,Color.FromArgb(0x5f    , 0x98 , 0x4c));
			ColorTable.Add(86 ,Color.FromArgb(0x1f    , 0x7f ,    0));	
			ColorTable.Add(87 ,Color.FromArgb(0x4f    , 0x7f , 0x3f));
			ColorTable.Add(88 ,Color.FromArgb(0x13    , 0x4c ,    0));	
			ColorTable.Add(89 ,Color.FromArgb(0x2f    , 0x4c , 0x26));
			ColorTable.Add(90 ,Color.FromArgb(0   	   , 0xff ,    0)); 
			ColorTable.Add(91 ,Color.FromArgb(0x7f    , 0xff , 0x7f));
			ColorTable.Add(92 ,Color.FromArgb(0   	   , 0xcc ,    0)); 
			ColorTable.Add(93 ,Color.FromArgb(0x66    , 0xcc , 0x66));
			ColorTable.Add(94 ,Color.FromArgb(0   	   , 0x98 ,    0)); 
			ColorTable.Add(95 ,Color.FromArgb(0x4c    , 0x98 , 0x4c));
			ColorTable.Add(96 ,Color.FromArgb(0   	   , 0x7f ,    0));	
			ColorTable.Add(97 ,Color.FromArgb(0x3f    , 0x7f , 0x3f));
			ColorTable.Add(98 ,Color.FromArgb(0   	   , 0x4c ,    0));	 
			ColorTable.Add(99 ,Color.FromArgb(0x26    , 0x4c , 0x26));   
			ColorTable.Add(100,Color.FromArgb(0   	   , 0xff ,    0x3f)); 
			ColorTable.Add(101,Color.FromArgb(0x7f    , 0xff , 0x9f));
			ColorTable.Add(102,Color.FromArgb(0   	   , 0xcc ,    0x33)); 
			ColorTable.Add(103,Color.FromArgb(0x66    , 0xcc , 0x7f));
			ColorTable.Add(104,Color.FromArgb(0   	   , 0x98 ,    0x26)); 
			ColorTable.Add(105,Color.FromArgb(0x4c    , 0x98 , 0x5f));
			ColorTable.Add(106,Color.FromArgb(0   	   , 0x7f ,    0x1f)); 
			ColorTable.Add(107,Color.FromArgb(0x3f    , 0x7f , 0x4f));
			ColorTable.Add(108,Color.FromArgb(0   	   , 0x4c ,    0x13)); 
			ColorTable.Add(109,Color.FromArgb(0x26    , 0x4c , 0x2f));
			ColorTable.Add(110,Color.FromArgb(0   	   , 0xff ,    0x7f)); 
			ColorTable.Add(111,Color.FromArgb(0x7f    , 0xff , 0xbf));
			ColorTable.Add(112,Color.FromArgb(0   	   , 0xcc ,    0x66)); 
			ColorTable.Add(113,Color.FromArgb(0x66    , 0xcc , 0x99));
			ColorTable.Add(114,Color.FromArgb(0   	   , 0x98 ,    0x4c)); 
			ColorTable.Add(115,Color.FromArgb(0x4c    , 0x98 , 0x72));
			ColorTable.Add(116,Color.FromArgb(0   	   , 0x7f ,    0x3f)); 
			ColorTable.Add(117,Color.FromArgb(0x3f    , 0x7f , 0x5f));
			ColorTable.Add(118,Color.FromArgb(0   	   , 0x4c ,    0x26)); 
			ColorTable.Add(119,Color.FromArgb(0x26    , 0x4c , 0x39));
			ColorTable.Add(120,Color.FromArgb(0   	   , 0xff ,    0xbf)); 
			ColorTable.Add(121,Color.FromArgb(0x7f    , 0xff , 0xdf));
			ColorTable.Add(122,Color.FromArgb(0   	   , 0xcc ,    0x99)); 
			ColorTable.Add(123,Color.FromArgb(0x66    , 0xcc , 0xb2));
			ColorTable.Add(124,Color.FromArgb(0   	   , 0x98 ,    0x72)); 
			ColorTable.Add(125,Color.FromArgb(0x4c    , 0x98 , 0x85));
			ColorTable.Add(126,Color.FromArgb(0   	   , 0x7f ,    0x5f)); 
			ColorTable.Add(127,Color.FromArgb(0x3f    , 0x7f , 0x6f));
			ColorTable.Add(128,Color.FromArgb(0   	   , 0x4c ,    0x39)); 
			ColorTable.Add(129,Color.FromArgb(0x26    , 0x4c , 0x42));
			ColorTable.Add(130,Color.FromArgb(0   	   , 0xff ,    0xff)); 
			ColorTable.Add(131,Color.FromArgb(0x7f    , 0xff , 0xff));   	
			ColorTable.Add(132,Color.FromArgb(0   	   , 0xcc ,    0xcc)); 
			ColorTable.Add(133,Color.FromArgb(0x66    , 0xcc , 0xcc));		
			ColorTable.Add(134,Color.FromArgb(0,          0x98,       0x98)); 
			ColorTable.Add(135,Color.FromArgb(0x4c,       0x98,       0x98));
			ColorTable.Add(136,Color.FromArgb(0,       0x7f,       0x7f));
			ColorTable.Add(137,Color.FromArgb(0x3f,    0x7f,       0x7f));
			ColorTable.Add(138,Color.FromArgb(0,          0x4c,       0x4c));
			ColorTable.Add(139,Color.FromArgb(0x26,       0x4c,       0x4c));
			ColorTable.Add(140,Color.FromArgb(0,             0xbf,       0xff));
			ColorTable.Add(141,Color.FromArgb(0x7f,       0xdf,       0xff));
			ColorTable.Add(142,Color.FromArgb(0,          0x99,       0xcc));
			ColorTable.Add(143,Color.FromArgb(0x66,    0xb2,       0xcc));
			ColorTable.Add(144,Color.FromArgb(0,          0x60,       0x98));
			ColorTable.Add(145,Color.FromArgb(0x4c,       0x76,       0x98));
			ColorTable.Add(146,Color.FromArgb(0,       0x4e,       0x7f));
			ColorTable.Add(147,Color.FromArgb(0x3f,       0x5f,       0x7f));
			ColorTable.Add(148,Color.FromArgb(0,          0x3b,       0x4c));
			ColorTable.Add(149,Color.FromArgb(0x26,       0x42,       0x4c));
			ColorTable.Add(150,Color.FromArgb(0,             0x7f,       0xff));
			ColorTable.Add(151,Color.FromArgb(0x7f,       0xbf,       0xff));
			ColorTable.Add(152,Color.FromArgb(0,          0x66,       0xcc));
			ColorTable.Add(153,Color.FromArgb(0x66,       0x99,       0xcc));
			ColorTable.Add(154,Color.FromArgb(0,          0x4c,       0x98));
			ColorTable.Add(155,Color.FromArgb(0x4c,       0x72,       0x98));
			ColorTable.Add(156,Color.FromArgb(0x00,       0x3f,       0x7f));
			ColorTable.Add(157,Color.FromArgb(0x3f,       0x5f,       0x7f));
			ColorTable.Add(158,Color.FromArgb(0x00,       0x26,       0x4c));
			ColorTable.Add(159,Color.FromArgb(0x26,       0x39,       0x4c));
			ColorTable.Add(160,Color.FromArgb(0x00,       0x3f,       0xff));
			ColorTable.Add(161,Color.FromArgb(0x7f,       0x9f,       0xff));
			ColorTable.Add(162,Color.FromArgb(0x00,       0x33,       0xcc));
			ColorTable.Add(163,Color.FromArgb(0x66,       0x7f,       0xcc));
			ColorTable.Add(164,Color.FromArgb(0x00,       0x26,       0x98));
			ColorTable.Add(165,Color.FromArgb(0x4c,       0x5f,       0x98));
			ColorTable.Add(166,Color.FromArgb(0x00,       0x1f,       0x7f));
			ColorTable.Add(167,Color.FromArgb(0x3f,       0x4f,       0x7f));
			ColorTable.Add(168,Color.FromArgb(0x00,       0x13,       0x4c));
			ColorTable.Add(169,Color.FromArgb(0x26,       0x2f,       0x4c));
			ColorTable.Add(170,Color.FromArgb(0x00,       0x00,       0xff));
			ColorTable.Add(171,Color.FromArgb(0x7f,       0x7f,       0xff));
			ColorTable.Add(172,Color.FromArgb(0x00,       0x00,       0xcc));
			ColorTable.Add(173,Color.FromArgb(0x66,       0x66,       0xcc));
			ColorTable.Add(174,Color.FromArgb(0x00,       0x00,       0x98));
			ColorTable.Add(175,Color.FromArgb(0x4c,       0x4c,       0x98));
			ColorTable.Add(176,Color.FromArgb(0x00,       0x00,       0x7f));
			ColorTable.Add(177,Color.FromArgb(0x3f,       0x3f,       0x7f));
			ColorTable.Add(178,Color.FromArgb(0x00,       0x00,       0x4c));
			ColorTable.Add(179,Color.FromArgb(0x26,       0x26,       0x4c));
			ColorTable.Add(180,Color.FromArgb(0x3f,       0x00,       0xff));
			ColorTable.Add(181,Color.FromArgb(0x9f,       0x7f,       0xff));
			ColorTable.Add(182,Color.FromArgb(0x33,       0x00,       0xcc));
			ColorTable.Add(183,Color.FromArgb(0x7f,       0x66,       0xcc));
			ColorTable.Add(184,Color.FromArgb(0x26,       0x00,       0x98));
			ColorTable.Add(185,Color.FromArgb(0x5f,       0x4c,       0x98));
			ColorTable.Add(186,Color.FromArgb(0x1f,       0x00,       0x7f));
			ColorTable.Add(187,Color.FromArgb(0x4f,       0x3f,       0x7f));
			ColorTable.Add(188,Color.FromArgb(0x13,       0x00,       0x4c));
			ColorTable.Add(189,Color.FromArgb(0x2f,       0x26,       0x4c));
			ColorTable.Add(190,Color.FromArgb(0x7f,       0x00,       0xff));
			ColorTable.Add(191,Color.FromArgb(0xbf,       0x7f,       0xff));
			ColorTable.Add(192,Color.FromArgb(0x66,       0x00,       0xcc));
			ColorTable.Add(193,Color.FromArgb(0x99,       0x66,       0xcc));
			ColorTable.Add(194,Color.FromArgb(0x4c,       0x00,       0x98));
			ColorTable.Add(195,Color.FromArgb(0x72,       0x4c,       0x98));
			ColorTable.Add(196,Color.FromArgb(0x3f,       0x00,       0x7f));
			ColorTable.Add(197,Color.FromArgb(0x5f,       0x3f,       0x7f));
			ColorTable.Add(198,Color.FromArgb(0x26,       0x00,       0x4c));
			ColorTable.Add(199,Color.FromArgb(0x39,       0x26,       0x4c));
			ColorTable.Add(200,Color.FromArgb(0xbf,       0x00,       0xff));
			ColorTable.Add(201,Color.FromArgb(0xdf,       0x7f,       0xff));
			ColorTable.Add(202,Color.FromArgb(0x99,       0x00,       0xcc));
			ColorTable.Add(203,Color.FromArgb(0xb2,       0x66,       0xcc));
			ColorTable.Add(204,Color.FromArgb(0x72,       0x00,       0x98));
			ColorTable.Add(205,Color.FromArgb(0x85,       0x4c,       0x98));
			ColorTable.Add(206,Color.FromArgb(0x5f,       0x00,       0x7f));
			ColorTable.Add(207,Color.FromArgb(0x6f,       0x3f,       0x7f));
			ColorTable.Add(208,Color.FromArgb(0x39,       0x00,       0x4c));
			ColorTable.Add(209,Color.FromArgb(0x42,       0x26,       0x4c));
			ColorTable.Add(210,Color.FromArgb(0xff,       0x00,       0xff));
			ColorTable.Add(211,Color.FromArgb(0xff,       0x7f,       0xff));
			ColorTable.Add(212,Color.FromArgb(0xcc,       0x00,       0xcc));
			ColorTable.Add(213,Color.FromArgb(0xcc,       0x66,       0xcc));
			ColorTable.Add(214,Color.FromArgb(0x98,       0x00,       0x98));
			ColorTable.Add(215,Color.FromArgb(0x98,       0x4c,       0x98));
			ColorTable.Add(216,Color.FromArgb(0x7f,       0x00,       0x7f));
			ColorTable.Add(217,Color.FromArgb(0x7f,       0x3f,       0x7f));
			ColorTable.Add(218,Color.FromArgb(0x4c,       0x00,       0x4c));
			ColorTable.Add(219,Color.FromArgb(0x4c,       0x26,       0x4c));
			ColorTable.Add(220,Color.FromArgb(0xff,       0x00,       0xbf));
			ColorTable.Add(221,Color.FromArgb(0xff,       0x7f,       0xdf));
			ColorTable.Add(222,Color.FromArgb(0xcc,       0x00,       0x99));
			ColorTable.Add(223,Color.FromArgb(0xcc,       0x66,       0xb2));
			ColorTable.Add(224,Color.FromArgb(0x98,       0x00,       0x72));
			ColorTable.Add(225,Color.FromArgb(0x98,       0x4c,       0x85));
			ColorTable.Add(226,Color.FromArgb(0x7f,       0x00,       0x5f));
			ColorTable.Add(227,Color.FromArgb(0x7f,       0x3f,       0x6f));
			ColorTable.Add(228,Color.FromArgb(0x4c,       0x00,       0x39));
			ColorTable.Add(229,Color.FromArgb(0x4c,       0x26,       0x42));
			ColorTable.Add(230,Color.FromArgb(0xff,       0x00,       0x7f));
			ColorTable.Add(231,Color.FromArgb(0xff,       0x7f,       0xbf));
			ColorTable.Add(232,Color.FromArgb(0xcc,       0x00,       0x66));
			ColorTable.Add(233,Color.FromArgb(0xcc,       0x66,       0x99));
			ColorTable.Add(234,Color.FromArgb(0x98,       0x00,       0x4c));
			ColorTable.Add(235,Color.FromArgb(0x98,       0x4c,       0x72));
			ColorTable.Add(236,Color.FromArgb(0x7f,       0x00,       0x3f));
			ColorTable.Add(237,Color.FromArgb(0x7f,       0x3f,       0x5f));
			ColorTable.Add(238,Color.FromArgb(0x4c,       0x00,       0x26));
			ColorTable.Add(239,Color.FromArgb(0x4c,       0x26,       0x39));
			ColorTable.Add(240,Color.FromArgb(0xff,       0x00,       0x3f));
			ColorTable.Add(241,Color.FromArgb(0xff,       0x7f,       0x9f));
			ColorTable.Add(242,Color.FromArgb(0xcc,       0x00,       0x33));
			ColorTable.Add(243,Color.FromArgb(0xcc,       0x66,       0x7f));
			ColorTable.Add(244,Color.FromArgb(0x98,       0x00,       0x26));
			ColorTable.Add(245,Color.FromArgb(0x98,       0x4c,       0x5f));
			ColorTable.Add(246,Color.FromArgb(0x7f,       0x00,       0x1f));
			ColorTable.Add(247,Color.FromArgb(0x7f,       0x3f,       0x4f));
			ColorTable.Add(248,Color.FromArgb(0x4c,       0x00,       0x13));
			ColorTable.Add(249,Color.FromArgb(0x4c,       0x26,       0x2f));
			ColorTable.Add(250,Color.FromArgb(0x33,       0x33,       0x33));
			ColorTable.Add(251,Color.FromArgb(0x5b,       0x5b,       0x5b));
			ColorTable.Add(252,Color.FromArgb(0x84,       0x84,       0x84));
			ColorTable.Add(253,Color.FromArgb(0xad,       0xad,       0xad));
			ColorTable.Add(254,Color.FromArgb(0xd6,       0xd6,       0xd6));
			// Key 255 is the last entry. FindNearestIndex scans exactly keys 0 to 255, and
			// GetColor's range check rejects anything outside that span, so keys added beyond 255
			// would be reachable by neither method.
			ColorTable.Add(255,Color.FromArgb(0xff,       0xff,       0xff));

		}
		
		/// <summary>
		/// Returns the colour stored at index. drawArea matters only if this call is the one that
		/// builds the table. After that it is ignored, so passing a different area does not change
		/// entry 7.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Color GetColor(int index, sdDrawArea drawArea)
		{
			try
			{

				if (ColorTable == null) 
				{
					ColorTable = new Hashtable();
					FillColorTable(drawArea);
				}

				// The range check comes after the lazy build, so even an out-of-range call creates
				// the table. Any index below 0 or above 255, for example -1 or 256, returns
				// Color.Black without a lookup.
				if (index > 255 || index < 0) return Color.Black;

				// The int is boxed for the lookup and matches the boxed int keys by value. A
				// missing key would make the indexer return null and the unboxing cast throw,
				// which the catch below turns into Color.Wheat.
				return (Color)ColorTable[index];
				
			}
			catch
			{
				// Any exception in the try block, including one thrown while the table is being
				// built, yields Color.Wheat, so callers get that colour instead of an exception.
				return Color.Wheat;
			}

		}
		
		/// <summary>
		/// Returns the key of the table entry closest to color, measured as the summed per-channel
		/// difference; alpha is not compared. As in GetColor, drawArea only matters if this call
		/// builds the table. It can still change the result, because entry 7 takes part in the
		/// search.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int FindNearestIndex(Color color, sdDrawArea drawArea)
		{
			if (ColorTable == null) 
			{
				ColorTable = new Hashtable();
				FillColorTable(drawArea);
			}

			// Each channel term lies between 0 and 1, so a distance is at most 3.0. Starting at
			// 100 makes sure key 0 always replaces the initial value, so the method always returns
			// a key from 0 to 255.
			double bestDistance = 100;
			int bestIndex = 0;
			
			// There is no try/catch here, unlike GetColor: if any key from 0 to 255 is missing,
			// the unboxing cast throws to the caller.
			for (int i = 0; i <= 255; i++)
			{

				Color col = (Color)ColorTable[i];

				// R, G and B are bytes, so the subtractions are done in int and cannot overflow,
				// and dividing by 255.0 makes each term a double. Example: color (10, 20, 30)
				// against entry 0, FromArgb(0, 0, 0), gives 10/255 + 20/255 + 30/255 = 60/255,
				// about 0.235.
				double distance = (
					(Math.Abs(col.R - color.R) / 255.0) +
					(Math.Abs(col.G - color.G) / 255.0) +
					(Math.Abs(col.B - color.B) / 255.0)
					);

				// Strict less-than keeps the lowest key on a tie. For pure white (255, 255, 255)
				// with no drawArea, entry 7 is white and reaches 0.0 first, so 7 is returned even
				// though entry 255 is also white. With a non-black background, entry 7 is black
				// and the search returns 255 instead.
				if (distance < bestDistance)
				{
					bestIndex = i;
					bestDistance = distance;
				}
			}
			
			return bestIndex;

		}


	}

}
