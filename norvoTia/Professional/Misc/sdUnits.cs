/*
 * Converts lengths between numbers and display text, following a unit style and a precision.
 * ConverToFormatUnit builds the text: Architectural and Fractional values become Fraction-based
 * mixed numbers, Scientific uses a format string built at run time, and Decimal, Engineering and
 * other styles use the shared _pattern. ConvertFromFormatUnit reads text back: Architectural and
 * Engineering text goes to the feet-inch parser, Fractional text to an inch-only parser, and
 * anything else to double.TryParse. Setting Units or Precision rebuilds _pattern, so formatting
 * relies on whichever of them was assigned last. A license check runs once in the static
 * constructor.
 */
using System;
using System.Collections.Generic;
using norvoTia.Constants;
using norvoTia.sdGeometry;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Dimensions;
using Licensing3;
using Resources;

namespace norvoTia.Professional.Misc
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdUnits
    {
        /// <summary>
        /// Numeric format string used by val.ToString for the Decimal, Engineering and fallback
        /// branches. The constructor sets it, and UpdatePattern replaces it whenever Units or
        /// Precision is assigned.
        /// </summary>
        private string _pattern;

        /// <summary>
        /// Chooses the branch in both conversion methods. Until Units is set it holds the enum's
        /// zero value.
        /// </summary>
        DimentionUnit _units;

        /// <summary>
        /// Serves both as the decimal-place count and as the power of two for the fraction grid, so
        /// 2 gives quarters.
        /// </summary>
        int _precision=2;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdUnits()
        {
            // The constructor writes _pattern and _precision directly rather than through the
            // setters, so UpdatePattern does not run until Units or Precision is assigned.
            _pattern = StringTable.GetString2(19312);
            _precision = 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdUnits()
        {
            LicenseManager.Validate(typeof(sdUnits));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatFraction(long numerator, long deno)
        {
            // The fraction grid is 1/2^Precision. With Precision 2, 3/8 becomes 3 * (4/8) = 1.5,
            // truncated to 1, giving 1/4.
            var dd = Math.Pow(2, Precision);

            // res rescales a numerator from the input denominator onto the 2^Precision grid.
            var res = dd / deno;

            // The grid denominator starts at 2^Precision and is halved in step with the numerator.
            var denominator = (int)dd;

            // The cast truncates toward zero, so a remainder smaller than one grid step becomes 0.
            numerator = (long)(numerator * res);

            // A remainder that rounds down to zero on this grid gives an empty string.
            if (numerator == 0) { return ""; }

            int count = 0;

            // Halves an even numerator at most four times; an odd numerator returns at once.
            while (true)
            {
                if (numerator % 2 != 0)
                {
                    // Example: numerator 2 on grid 4 halves to 1 over 2, and since 1 is odd it
                    // returns with the separator string between the two numbers.
                    return numerator.ToString() + StringTable.GetString2(656) + denominator.ToString();
                }
                else
                {
                    // Numerator and denominator are halved together, so the fraction's value is
                    // kept while it is reduced.
                    numerator /= 2;

                    denominator /= 2;
                }

                if (count == 3) break;
                
                count++;
            }

            return numerator.ToString() + StringTable.GetString2(656) + denominator.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatMixedNumber(sdGeometry.Fraction f)
        {
            // The remainder and the whole part both take the sign of the numerator.
            long numerator = f.Numerator % f.Denominator;

            // Integer division truncates toward zero: 7/2 gives nd 3 and remainder 1, and -7/2
            // gives nd -3 and remainder -1.
            int nd = (int)(f.Numerator / f.Denominator);

            string num = "";

            if (numerator != 0)
            {
                // The remainder still uses the input denominator here; FormatFraction maps it onto
                // the precision grid and may return an empty string.
                string frac = FormatFraction(numerator, f.Denominator);

                // When the remainder rounds away, only the whole part is shown. Example: 3 and
                // 1/64 at Precision 2 scales 1 by 4/64 = 0.0625, which truncates to 0, so the
                // result is 3.
                num = frac.Length != 0 ? nd.ToString() + StringTable.GetString2(90) + frac : nd.ToString();
            }
            else
            {
                num = nd.ToString();
            }
            return num;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePattern()
        {
            // Each call starts again from a fixed base pattern, so trims from earlier calls never
            // pile up.
            this._pattern = StringTable.GetString2(19324);

            if (Precision == 0)
            {
                // Precision 0 uses a separate pattern instead of a trimmed base one.
                this._pattern = StringTable.GetString2(3172);

                return;
            }
            // Trims the base pattern to the precision. Precision must be between 0 and 10, and the
            // pattern must hold at least 12 characters, or Remove throws.
            this._pattern = this._pattern.Remove(2, 10 - this.Precision);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double ParseArchitectural(string text)
        {
            // Collects the feet and inch values while the text is scanned; both start at 0.
            var ArchUnits = new FeetInches();

            // Holds the characters read since the last foot or inch mark; handling each mark
            // consumes and clears it.
            List<char> buffer = new List<char>();

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\'')
                {
                    string data = new string(buffer.ToArray());

                    // A failed parse leaves Feet at 0, since TryParse writes 0 on failure.
                    double.TryParse(data, out ArchUnits.Feet);

                    buffer.Clear();

                    continue;
                }
                if (text[i] == '"')
                {
                    string data = new string(buffer.ToArray());

                    // Splitting on spaces with empty entries removed lets a whole number and a
                    // fraction be read as two tokens, as in 3 1/2.
                    var split = data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    if (split.Length == 1)
                    {
                        if (split[0].Contains(StringTable.GetString2(656)))
                        {
                            var division = split[0].Split('/');

                            double up = 0;

                            double dn = 0;

                            // A malformed fraction returns Feet unscaled, not Feet * 12 plus
                            // inches.
                            if (division.Length != 2) return ArchUnits.Feet;

                            double.TryParse(division[0], out up);

                            double.TryParse(division[1], out dn);

                            // A denominator of 0 or an unparsed one yields Infinity or NaN and
                            // does not throw.
                            ArchUnits.Inches = up / dn;

                            buffer.Clear();

                            continue;
                        }
                        else
                        {
                            // A single token with no fraction is read as whole inches and replaces
                            // any earlier inch value.
                            double.TryParse(split[0], out ArchUnits.Inches);

                            buffer.Clear();

                            continue;
                        }
                    }

                    // Two tokens are read as whole inches plus a fraction. Any other token count,
                    // or a second token with no fraction, discards the buffer and leaves Inches
                    // unchanged.
                    if (split.Length == 2)
                    {
                        if (split[1].Contains(StringTable.GetString2(656)))
                        {
                            double.TryParse(split[0], out ArchUnits.Inches);

                            var division = split[1].Split('/');

                            double up = 0;

                            double dn = 0;

                            if (division.Length != 2) return ArchUnits.Feet;

                            double.TryParse(division[0], out up);

                            double.TryParse(division[1], out dn);

                            // The fraction is added to the whole inches, so 3 1/2 gives 3 + 0.5 =
                            // 3.5.
                            ArchUnits.Inches += up / dn;

                            buffer.Clear();

                            continue;
                        }
                    }

                    buffer.Clear();

                    continue;
                }
                // Hyphens are dropped, so the feet-inch separator is ignored. A leading minus is
                // dropped too, so negative input parses as positive.
                if (text[i] == '-')
                {
                    continue;
                }

                // Spaces are kept in the buffer so the inch branch can split on them.
                buffer.Add(text[i]);
            }

            // Text after the last mark, as in 5'3, is taken as inches: an inch mark is appended
            // and the whole string is parsed again. That second pass ends on a mark that clears
            // the buffer, so the recursion goes only one level deep.
            if (new string(buffer.ToArray()).Trim().Length != 0)
            {
                return ParseArchitectural(text + "\"");
            }

            // Example: 5'-3 1/2" gives 5 * 12 + 3.5 = 63.5.
            return ArchUnits.Feet * 12 + ArchUnits.Inches;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double ParseFractional(string text)
        {
            // Only the Inches field of FeetInches is used here.
            var ArchUnits = new FeetInches();

            List<char> buffer = new List<char>();

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '"')
                {
                    string data = new string(buffer.ToArray());

                    // This split keeps empty entries, so extra spaces add empty tokens; "3  1/2"
                    // gives three tokens and falls through to the discard below.
                    var split = data.Split(' ');

                    if (split.Length == 1)
                    {
                        if (split[0].Contains(StringTable.GetString2(656)))
                        {
                            var division = split[0].Split('/');

                            double up = 0;

                            double dn = 0;

                            // As in ParseArchitectural, a malformed fraction returns Feet, which
                            // is always 0 in this method.
                            if (division.Length != 2) return ArchUnits.Feet;

                            double.TryParse(division[0], out up);

                            double.TryParse(division[1], out dn);

                            ArchUnits.Inches = up / dn;

                            buffer.Clear();

                            continue;
                        }
                        else
                        {
                            double.TryParse(split[0], out ArchUnits.Inches);

                            buffer.Clear();

                            continue;
                        }
                    }

                    if (split.Length == 2)
                    {
                        if (split[1].Contains(StringTable.GetString2(656)))
                        {
                            double.TryParse(split[0], out ArchUnits.Inches);

                            var division = split[1].Split('/');

                            double up = 0;

                            double dn = 0;

                            if (division.Length != 2) return ArchUnits.Feet;

                            double.TryParse(division[0], out up);

                            double.TryParse(division[1], out dn);

                            ArchUnits.Inches += up / dn;

                            buffer.Clear();

                            continue;
                        }
                    }

                    buffer.Clear();

                    continue;
                }
                if (text[i] == '-')
                {
                    continue;
                }

                // Text after the last inch mark is never parsed here, so input with no inch mark
                // gives 0.
                buffer.Add(text[i]);
            }

            // Feet are never set in this method, so text before a foot mark is dropped.
            return ArchUnits.Inches;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double ConvertFromFormatUnit(string text)
        {
            double val = 0;

            // Each matched style returns at once, so only unmatched styles reach the TryParse
            // below.
            if (_units == DimentionUnit.Architectural)
            {
                return ParseArchitectural(text);
            }
            // Engineering text is read with the same feet-inch parser as Architectural.
            if (_units == DimentionUnit.Engineering)
            {
                return ParseArchitectural(text);
            }
            else if (_units == DimentionUnit.Fractional)
            {
                return ParseFractional(text);
            }
            // Decimal, Scientific and other unit styles use plain parsing, which gives 0 when the
            // parse fails.
            double.TryParse(text,out val);

            return val;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConverToFormatUnit(double val)
        {
            if (_units == DimentionUnit.Architectural)
            {
                // Example: 63.5 gives feet 5, with 3.5 left over as inches.
                double oldFeet = (int)(val / 12);

                // The remainder keeps the sign of val, so -63.5 gives feet -5 and inches -3.5.
                double inc = val % 12;

                double val2 = inc;

                // The inch remainder goes to Fraction.ToFraction as a decimal, and
                // FormatMixedNumber then draws the result on the 2^Precision grid.
                sdGeometry.Fraction f = sdGeometry.Fraction.ToFraction((decimal)val2);

                // With no whole feet only the inch part is written. With whole feet and a zero
                // remainder, a feet-only suffix is used instead.
                if (oldFeet != 0)
                {
                    if (val2 != 0)
                    {
                        return oldFeet.ToString() + StringTable.GetString2(20136) + FormatMixedNumber(f) + StringTable.GetString2(20144);
                    }
                    else
                    {
                        return oldFeet.ToString() + StringTable.GetString2(20150);
                    }
                }
                else
                {
                    return FormatMixedNumber(f) + StringTable.GetString2(20144);
                }
            }
            if (_units == DimentionUnit.Decimal)
            {

                // Decimal text depends entirely on _pattern, so it follows the most recent Units
                // or Precision assignment.
                return val.ToString(this._pattern);
            }
            if (_units == DimentionUnit.Engineering)
            {
                // Whole feet truncate toward zero. Example: 63.5 gives feet 5 and inches (63.5 /
                // 12 - 5) * 12 = 3.5.
                double feet = (int)(val / 12);

                // Math.Abs keeps the inch part positive for negative values, while the feet keep
                // the sign.
                double inches = Math.Abs(val / 12 - feet);

                double inchValue = (inches * 12);


                // With zero feet the feet part is left out, so 8 prints only the inch value and
                // its suffix.
                if (feet != 0)
                {
                    return feet.ToString() + StringTable.GetString2(20136) + inchValue.ToString(this._pattern) + StringTable.GetString2(20144);
                }
                else
                {
                    return inchValue.ToString(this._pattern) + StringTable.GetString2(20144);
                }
            }
            if (_units == DimentionUnit.Fractional)
            {
                // Fractional treats the whole value as inches with no feet split, so 63.5 is shown
                // as a mixed number whose whole part is 63.
                sdGeometry.Fraction f = sdGeometry.Fraction.ToFraction((decimal)val);

                string num = FormatMixedNumber(f);

                return num + StringTable.GetString2(20144);
            }
            if (_units == DimentionUnit.Scientific)
            {
                // Builds the format string at run time from Precision.
                return string.Format(StringTable.GetString2(20156) + Precision.ToString() + StringTable.GetString2(10852), val);
            }
            // Unit styles not matched above fall back to the decimal pattern.
            return val.ToString(this._pattern);
        }

        public int Precision
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _precision; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The value is stored before UpdatePattern runs, because UpdatePattern reads
                // Precision.
                _precision = value;
                // Each change rebuilds the decimal pattern, so Precision must stay in the range
                // that UpdatePattern accepts.
                UpdatePattern();
            }
        }

        /// <summary>
        /// Setting Units also calls UpdatePattern, so assigning Units after construction replaces
        /// the constructor's pattern with one built from the current Precision.
        /// </summary>
        public DimentionUnit Units
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _units; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _units = value; UpdatePattern(); }
        }
    }
}
