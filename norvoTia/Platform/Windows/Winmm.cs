/*
 * Declares calls into the Windows multimedia library for sound playback, timer resolution and time
 * reads, and joystick queries, along with the flag, error and message values those calls take or
 * return. Flags are plain ints that are ORed into the soundFlags or dwFlags arguments. Timer and
 * joystick results are compared against the TIMERR_, MMSYSERR_ and JOYERR_ codes. Joystick reads
 * fill structs the caller owns and passes by ref, so the caller prepares them before each call.
 * Each timeBeginPeriod call is paired with a timeEndPeriod call that uses the same period.
 */
namespace Platform.Windows
{

    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    public static class Winmm
    {
        private const string WINMM_NATIVE_LIBRARY = "winmm.dll";
        private const CallingConvention CALLING_CONVENTION = CallingConvention.StdCall;
    
        /// <summary>
        /// CharSet.Auto marshals sound as a wide string on NT-based Windows and binds to the
        /// PlaySoundW export. The result is true when the sound was played or queued, and mod is
        /// read only together with SND_RESOURCE.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint="PlaySound", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto), SuppressUnmanagedCodeSecurity]
        public static extern bool PlaySound(string sound, IntPtr mod, int soundFlags);

        /// <summary>
        /// Requests a minimum timer resolution in milliseconds and returns TIMERR_NOERROR or
        /// TIMERR_NOCANDO. Every successful request needs a matching timeEndPeriod with the same
        /// period, because requests are counted rather than replaced.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint="timeBeginPeriod", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int timeBeginPeriod(int period);
        [DllImport("winmm.dll", EntryPoint="timeEndPeriod", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int timeEndPeriod(int period);
        /// <summary>
        /// Returns milliseconds since Windows started as an unsigned 32-bit value, so as an int it
        /// turns negative after about 24.8 days. Unchecked int subtraction of two reads still gives
        /// the elapsed time, e.g. 5 - (-10) = 15 ms across the sign change.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint="timeGetTime", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int timeGetTime();

        [DllImport("winmm.dll", EntryPoint="joyConfigChanged", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        private static extern int joyConfigChangedNative(int dwFlags);
        /// <summary>
        /// The unchecked cast keeps only the low 32 bits without throwing, so 0x1_0000_0005 reaches
        /// the native call as 5, and 0xFFFFFFFF arrives as -1 with the same bit pattern.
        /// </summary>
        public static int joyConfigChanged(long dwFlags)
        {
            return joyConfigChangedNative(unchecked((int)dwFlags));
        }
        /// <summary>
        /// With no CharSet given, the import uses ANSI marshaling and resolves joyGetDevCapsA,
        /// matching the single-byte inline strings of JOYCAPS. cbjc should be
        /// Marshal.SizeOf(typeof(JOYCAPS)).
        /// </summary>
        [DllImport("winmm.dll", EntryPoint="joyGetDevCaps", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int joyGetDevCaps(IntPtr uJoyID, ref JOYCAPS pjc, int cbjc);
        /// <summary>
        /// Counts the joystick slots the driver supports, not the devices connected, so attached
        /// devices are found by probing each ID.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint="joyGetNumDevs", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int joyGetNumDevs();
        [DllImport("winmm.dll", EntryPoint="joyGetPos", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int joyGetPos(int uJoyID, ref JOYINFO pji);
        /// <summary>
        /// Before the call, pji.dwSize holds the struct size and pji.dwFlags holds the JOY_RETURN
        /// bits wanted. JOYERR_UNPLUGGED means the ID is valid but nothing is attached.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint="joyGetPosEx", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int joyGetPosEx(int uJoyID, ref JOYINFOEX pji);
        [DllImport("winmm.dll", EntryPoint="joyGetThreshold", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int joyGetThreshold(int uJoyID, IntPtr puThreshold);
        [DllImport("winmm.dll", EntryPoint="joyReleaseCapture", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int joyReleaseCapture(int uJoyID);
        [DllImport("winmm.dll", EntryPoint="joySetCapture", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int joySetCapture(int hwnd, int uJoyID, int uPeriod, bool fChanged);
        [DllImport("winmm.dll", EntryPoint="joySetThreshold", CallingConvention=CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
        public static extern int joySetThreshold(int uJoyID, int uThreshold);

        /// <summary>
        /// SND_SYNC is zero, so ORing it adds nothing, and synchronous play is simply the absence
        /// of SND_ASYNC. These are static fields rather than const, so an assignment anywhere
        /// changes them for every caller.
        /// </summary>
        public static int SND_SYNC = 0;                      
        public static int SND_ASYNC = 1;                     
        public static int SND_NODEFAULT = 2;                 
        public static int SND_MEMORY = 4;                    
        public static int SND_LOOP = 8;                      
        public static int SND_NOSTOP = 16;                    
        public static int SND_NOWAIT = 8192;                 
        public static int SND_ALIAS = 65536;                 
        /// <summary>
        /// 1114112 is 0x110000, which is SND_ALIAS (0x10000) plus 0x100000, so a mask test for
        /// SND_ALIAS also matches this value.
        /// </summary>
        public static int SND_ALIAS_ID = 1114112;            
        public static int SND_FILENAME = 131072;             
        /// <summary>
        /// 262148 is 0x40004, which contains the SND_MEMORY bit (4), so a test against SND_MEMORY
        /// alone also matches SND_RESOURCE.
        /// </summary>
        public static int SND_RESOURCE = 262148;             
        public static int SND_PURGE = 64;                   
        public static int SND_APPLICATION = 128;      

        //TMmsystem.TimerError
        public static int TIMERR_BASE = 96;
        public static int TIMERR_NOERROR = 0;             /* no error */
        /// <summary>
        /// This evaluates to 97 only because TIMERR_BASE is initialized above it. Static
        /// initializers run in textual order, so moving TIMERR_BASE below this line would give 1.
        /// </summary>
        public static int TIMERR_NOCANDO = TIMERR_BASE + 1;/* request not completed */

        //TMmsystem.JoystickButtonFlags
        public static int JOY_BUTTON1 = 0x0001;
        /// <summary>
        /// Each button is one bit of JOYINFO.wButtons, so a reading of 5 means buttons 1 and 3 are
        /// held.
        /// </summary>
        public static int JOY_BUTTON2 = 0x0002;
        public static int JOY_BUTTON3 = 0x0004;
        public static int JOY_BUTTON4 = 0x0008;

        //TMmsystem.JoystickCapabilitiesFlags
        public static int JOYCAPS_HASZ = 0x0001;
        /// <summary>
        /// These bits are tested against JOYCAPS.wCaps. POV4DIR and POVCTS tell whether dwPOV
        /// reports only the four JOY_POV directions or continuous angles.
        /// </summary>
        public static int JOYCAPS_HASR = 0x0002;
        public static int JOYCAPS_HASU = 0x0004;
        public static int JOYCAPS_HASV = 0x0008;
        public static int JOYCAPS_HASPOV = 0x0010;
        public static int JOYCAPS_POV4DIR = 0x0020;
        public static int JOYCAPS_POVCTS = 0x0040;

        //TMmsystem.JoystickInfoFlags
        public static int JOY_RETURNX = 0x00000001;
        /// <summary>
        /// These bits go into JOYINFOEX.dwFlags to choose which fields joyGetPosEx fills.
        /// </summary>
        public static int JOY_RETURNY = 0x00000002;
        public static int JOY_RETURNZ = 0x00000004;
        public static int JOY_RETURNR = 0x00000008;
        public static int JOY_RETURNU = 0x00000010;
        public static int JOY_RETURNV = 0x00000020;
        public static int JOY_RETURNPOV = 0x00000040;
        public static int JOY_RETURNBUTTONS = 0x00000080;
        public static int JOY_RETURNRAWDATA = 0x00000100;
        public static int JOY_RETURNPOVCTS = 0x00000200;
        public static int JOY_RETURNCENTERED = 0x00000400;
        public static int JOY_USEDEADZONE = 0x00000800;

        /// <summary>
        /// Evaluates to 0xFF, the eight bits from X through BUTTONS. RAWDATA, POVCTS, CENTERED and
        /// DEADZONE are not included and must be ORed in separately.
        /// </summary>
        public static int JOY_RETURNALL = JOY_RETURNX | JOY_RETURNY | JOY_RETURNZ | JOY_RETURNR | JOY_RETURNU | JOY_RETURNV | JOY_RETURNPOV | JOY_RETURNBUTTONS;


        /// <summary>
        /// Calibration flags occupy bits 16 to 27, above every JOY_RETURN bit, so both families can
        /// share one dwFlags value without overlap.
        /// </summary>
        public static int JOY_CAL_READALWAYS = 0x00010000;
        public static int JOY_CAL_READXYONLY = 0x00020000;
        public static int JOY_CAL_READ3 = 0x00040000;
        public static int JOY_CAL_READ4 = 0x00080000;
        public static int JOY_CAL_READXONLY = 0x00100000;
        public static int JOY_CAL_READYONLY = 0x00200000;
        public static int JOY_CAL_READ5 = 0x00400000;
        public static int JOY_CAL_READ6 = 0x00800000;
        public static int JOY_CAL_READZONLY = 0x01000000;
        public static int JOY_CAL_READRONLY = 0x02000000;
        public static int JOY_CAL_READUONLY = 0x04000000;
        public static int JOY_CAL_READVONLY = 0x08000000;

        /// <summary>
        /// POV positions are in hundredths of a degree clockwise from forward, so 9000 is 90
        /// degrees, and -1 marks no direction.
        /// </summary>
        public static int JOY_POVCENTERED = -1;
        public static int JOY_POVFORWARD = 0;
        public static int JOY_POVRIGHT = 9000;
        public static int JOY_POVBACKWARD = 18000;
        public static int JOY_POVLEFT = 27000;

        //TMmsystem.MMResult
       
        public static int MMSYSERR_BASE           = 0;
        public static int MMSYSERR_NOERROR        = 0;                  /* no error */
        public static int MMSYSERR_ERROR          = (MMSYSERR_BASE + 1);  /* unspecified error */
        public static int MMSYSERR_BADDEVICEID    = (MMSYSERR_BASE + 2);  /* device ID out of range */
        public static int MMSYSERR_NOTENABLED     = (MMSYSERR_BASE + 3);  /* driver failed enable */
        public static int MMSYSERR_ALLOCATED      = (MMSYSERR_BASE + 4);  /* device already allocated */
        public static int MMSYSERR_INVALHANDLE    = (MMSYSERR_BASE + 5);  /* device handle is invalid */
        public static int MMSYSERR_NODRIVER       = (MMSYSERR_BASE + 6);  /* no device driver present */
        public static int MMSYSERR_NOMEM          = (MMSYSERR_BASE + 7);  /* memory allocation error */
        public static int MMSYSERR_NOTSUPPORTED   = (MMSYSERR_BASE + 8);  /* function isn't supported */
        public static int MMSYSERR_BADERRNUM      = (MMSYSERR_BASE + 9);  /* error value out of range */
        public static int MMSYSERR_INVALFLAG      = (MMSYSERR_BASE + 10); /* invalid flag passed */
        public static int MMSYSERR_INVALPARAM     = (MMSYSERR_BASE + 11); /* invalid parameter passed */
        /// <summary>
        /// Equals MMSYSERR_INVALPARAM (11), so the check code &lt;= MMSYSERR_LASTERROR still
        /// includes the last real error.
        /// </summary>
        public static int MMSYSERR_LASTERROR      = (MMSYSERR_BASE + 11); /* last error in range */


        //TMmsystem.JoystickError
       
        public static int JOYERR_NOERROR        = (0);
        /// <summary>
        /// The joystick codes 165 to 167 lie outside the 0 to 11 MMSYSERR range, and joystick calls
        /// can return either family, so callers test both.
        /// </summary>
        public static int JOYERR_PARMS          = (165);
        public static int JOYERR_NOCANDO        = (166);
        public static int JOYERR_UNPLUGGED      = (167);

        /// <summary>
        /// Joystick IDs are zero-based and go into the uJoyID arguments.
        /// </summary>
        public static int JOYSTICKID1 = 0;
        public static int JOYSTICKID2 = 1;

        /// <summary>
        /// These are message numbers posted to the window registered through joySetCapture.
        /// </summary>
        public static int MM_JOY1MOVE = 0x3A0;           /* joystick */
        public static int MM_JOY2MOVE = 0x3A1;
        public static int MM_JOY1ZMOVE = 0x3A2;
        public static int MM_JOY2ZMOVE = 0x3A3;

        /// <summary>
        /// With no StructLayout attribute, the struct is sequential with ANSI strings, so field
        /// order and types must match the native record. Moving or retyping a field shifts every
        /// later offset the native side writes. The string fields are cut at their first null when
        /// marshaled back.
        /// </summary>
        public struct JOYCAPS
        {
            [CLSCompliant(false)]
            public ushort wMid;
            [CLSCompliant(false)]
            public ushort wPid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
            public string szPname;
            public int wXmin;
            public int wXmax;
            public int wYmin;
            public int wYmax;
            public int wZmin;
            public int wZmax;
            public int wNumButtons;
            public int wPeriodMin;
            public int wPeriodMax;
            public int wRmin;
            public int wRmax;
            public int wUmin;
            public int wUmax;
            public int wVmin;
            public int wVmax;
            public int wCaps;
            public int wMaxAxes;
            public int wNumAxes;
            public int wMaxButtons;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
            public string szRegKey;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
            public string szOEMVxD;
        }

      

        // from tagJOYINFO and tagJOYINFOEX
        // TMmsystem
        public struct JOYINFO
        {
            /// <summary>
            /// Filled by joyGetPos, which reports only X, Y, Z and four buttons and needs no size
            /// field.
            /// </summary>
            public int wXpos;
            public int wYpos;
            public int wZpos;
            public int wButtons;
        }

        public struct JOYINFOEX
        {
            /// <summary>
            /// Set to Marshal.SizeOf(typeof(JOYINFOEX)) before each call, since the native side
            /// checks it against the record size.
            /// </summary>
            public int dwSize;
            public int dwFlags;
            public int dwXpos;
            public int dwYpos;
            public int dwZpos;
            public int dwRpos;
            public int dwUpos;
            public int dwVpos;
            public int dwButtons;
            public int dwButtonNumber;
            /// <summary>
            /// Holds hundredths of a degree, like the JOY_POV values, and is filled only when
            /// JOY_RETURNPOV or JOY_RETURNPOVCTS was requested.
            /// </summary>
            public int dwPOV;
            public int dwReserved1;
            public int dwReserved2;
        }
    }
}
