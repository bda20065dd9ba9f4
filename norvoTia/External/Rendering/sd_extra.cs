/*
 * Converts text alignment between one combined value and a separate horizontal and vertical pair,
 * and defines small data holders for textures, mouse input, sizes, fonts and cursors.
 * ConvertHoriVertToAlig and ConvertAligToHoriVert are inverses over the twelve pairs the first one
 * lists, so converting a listed pair to a combined value and back returns the same pair. Each
 * class calls LicenseManager.Validate in its static constructor, so the first use of any of these
 * types fails if validation throws. The data holders expose public fields and do not check the
 * values stored in them.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Timers;
using System.ComponentModel;

namespace norvoTia.External.Rendering
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class TextJusticationConverter
    {
        /// <summary>
        /// Maps a horizontal and vertical pair to a single alignment value. The BaseLine row uses
        /// Middle, not Center. Any pair not listed falls back to topCenter.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static TextJustification ConvertHoriVertToAlig(TextHoriJustification h, TextVertJustification v)
        {
            // Each test checks both parts, so at most one branch matches and their order does not
            // change the result. For example, (Right, Middle) passes the earlier tests, matches at
            // the middleRight branch and returns middleRight.
            if (h == TextHoriJustification.Left && v == TextVertJustification.Top)
                return TextJustification.topLeft;

            if (h == TextHoriJustification.Center && v == TextVertJustification.Top)
                return TextJustification.topCenter;

            if (h == TextHoriJustification.Right && v == TextVertJustification.Top)
                return TextJustification.topRight;

            if (h == TextHoriJustification.Left && v == TextVertJustification.Middle)
                return TextJustification.middleLeft;

            if (h == TextHoriJustification.Center && v == TextVertJustification.Middle)
                return TextJustification.middleCenter;

            if (h == TextHoriJustification.Right && v == TextVertJustification.Middle)
                return TextJustification.middleRight;

            if (h == TextHoriJustification.Left && v == TextVertJustification.Bottom)
                return TextJustification.bottomLeft;

            if (h == TextHoriJustification.Center && v == TextVertJustification.Bottom)
                return TextJustification.bottomCenter;

            if (h == TextHoriJustification.Right && v == TextVertJustification.Bottom)
                return TextJustification.bottomRight;

            // The three BaseLine cases return the plain left, middle and right values, which
            // ConvertAligToHoriVert maps back to BaseLine, so these pairs survive a round trip.
            if (h == TextHoriJustification.Left && v == TextVertJustification.BaseLine)
                return TextJustification.left;

            // Only Middle is paired with BaseLine here. Center with BaseLine falls through to
            // topCenter, so converting the result back yields (Center, Top) rather than the input
            // pair.
            if (h == TextHoriJustification.Middle && v == TextVertJustification.BaseLine)
                return TextJustification.middle;

            if (h == TextHoriJustification.Right && v == TextVertJustification.BaseLine)
                return TextJustification.right;

            // This fallback covers pairs such as Center with BaseLine or Middle with Top.
            return TextJustification.topCenter;
        }
        /// <summary>
        /// Handles the twelve values ConvertHoriVertToAlig can return. Any other TextJustification
        /// value matches no branch and leaves the defaults (Left, BaseLine), which is the same
        /// result as left.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void ConvertAligToHoriVert(TextJustification t, out TextHoriJustification h, out TextVertJustification v)
        {
            // These defaults are already correct for the left case. The left, middle and right
            // cases set only h and keep v as BaseLine.
            h = TextHoriJustification.Left;
            v = TextVertJustification.BaseLine;
            if (t == TextJustification.left)
            {
                h = TextHoriJustification.Left;
                return;
            }
            if (t == TextJustification.middle)
            {
                h = TextHoriJustification.Middle;
                return;
            }
            if (t == TextJustification.right)
            {
                h = TextHoriJustification.Right;
                return;
            }
            // From here on both outputs are assigned, because v would otherwise keep its BaseLine
            // default.
            if (t == TextJustification.topLeft)
            {
                h = TextHoriJustification.Left;
                v = TextVertJustification.Top;
                return;
            }
            if (t == TextJustification.topCenter)
            {
                h = TextHoriJustification.Center;
                v = TextVertJustification.Top;
                return;
            }
            if (t == TextJustification.topRight)
            {
                h = TextHoriJustification.Right;
                v = TextVertJustification.Top;
                return;
            }
            if (t == TextJustification.middleLeft)
            {
                h = TextHoriJustification.Left;
                v = TextVertJustification.Middle;
                return;
            }
            if (t == TextJustification.middleCenter)
            {
                h = TextHoriJustification.Center;
                v = TextVertJustification.Middle;
                return;
            }
            if (t == TextJustification.middleRight)
            {
                h = TextHoriJustification.Right;
                v = TextVertJustification.Middle;
                return;
            }
            if (t == TextJustification.bottomLeft)
            {
                h = TextHoriJustification.Left;
                v = TextVertJustification.Bottom;
                return;
            }
            if (t == TextJustification.bottomCenter)
            {
                h = TextHoriJustification.Center;
                v = TextVertJustification.Bottom;
                return;
            }
            if (t == TextJustification.bottomRight)
            {
                h = TextHoriJustification.Right;
                v = TextVertJustification.Bottom;
                return;
            }
        }
        /// <summary>
        /// The instance constructor sets no state, since both conversion methods are static.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public TextJusticationConverter()
        {
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static TextJusticationConverter()
        {
            // This runs once, before the type is first used. If validation throws, the runtime
            // wraps the error in a TypeInitializationException, and every later use of the type in
            // the same application domain fails in the same way.
            LicenseManager.Validate(typeof(TextJusticationConverter));
        }
    }
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class TextureProperty
    {
        /// <summary>
        /// Width and Height are not checked, so negative, zero or NaN values are stored as given.
        /// </summary>
        public double Width;
        public double Height;
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public TextureProperty()
        {
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static TextureProperty()
        {
            LicenseManager.Validate(typeof(TextureProperty));
        }
    }
    /// <summary>
    /// Plain data holder for mouse input. Clicks and Delta are stored exactly as passed.
    /// </summary>
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdMouseEventArgs
    {
        public int X;
        public int Y;
        public int Clicks;
        public int Delta;
        /// <summary>
        /// With the parameterless constructor, Button keeps the enum's default value and every int
        /// field is 0.
        /// </summary>
        public ButtonEnum Button;
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdMouseEventArgs()
        {
        }
        /// <summary>
        /// The parameters come in the order button, clicks, x, y, delta, which is not the order the
        /// fields are declared in. Callers must pass the click count second and the coordinates
        /// third and fourth.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdMouseEventArgs(ButtonEnum b, int c, int x, int y, int d)
        {
            Button = b;
            X = x;
            Y = y;
            Clicks = c;
            Delta = d;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static sdMouseEventArgs()
        {
            LicenseManager.Validate(typeof(sdMouseEventArgs));
        }
    }
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdSize
    {
        public double Width;
        public double Height;
        /// <summary>
        /// This is the only instance constructor, so every sdSize needs both dimensions at
        /// creation.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdSize(double width, double height)
        {
            Width = width;
            Height = height;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static sdSize()
        {
            LicenseManager.Validate(typeof(sdSize));
        }
    }
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdFont
    {
        public double Size;
        public bool Italic;
        public bool Underline;
        public bool Strikeout;
        public string Name;
        /// <summary>
        /// The constructor does not set Italic, Underline, Strikeout or GdiCharSet, so they stay
        /// false and 0 until a caller assigns them.
        /// </summary>
        public int GdiCharSet;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdFont(string name, double height)
        {
            // The defaults are overwritten by the arguments just below, so Size always ends up
            // equal to height.
            Size = 10;
            Name = "";
            // Because this assignment replaces the empty string, passing a null name leaves Name
            // null.
            Name = name;
            this.Size = height;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static sdFont()
        {
            LicenseManager.Validate(typeof(sdFont));
        }
    }
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdOwnCursor
    {
        /// <summary>
        /// With the parameterless constructor, cursor holds the default value of CursorType.
        /// </summary>
        public CursorType cursor;
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdOwnCursor(CursorType c)
        {
            cursor = c;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdOwnCursor()
        {
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static sdOwnCursor()
        {
            LicenseManager.Validate(typeof(sdOwnCursor));
        }
    }
}
