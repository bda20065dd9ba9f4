/*
 * Measures elapsed wall-clock time between two marked moments and reports it in seconds.
 * TimeGetTime keeps one start/end pair in static fields shared by every caller in the process,
 * while TimeGetTimeObj keeps a pair per instance so separate measurements do not overwrite each
 * other. In both, a caller calls GetBeginTime, then GetEndTime, then reads the result through a
 * display or getter method, each of which divides the milliseconds of end minus start by 1000.
 */
using System;
using System.ComponentModel;

namespace norvoTia.Time
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class TimeGetTime
    {
        /// <summary>
        /// Shared process-wide, so any call to GetBeginTime restarts every static measurement.
        /// </summary>
        public static DateTime start;
        public static DateTime end;

        /// <summary>
        /// Validate runs before the fields are set; if the license check throws, the type fails to
        /// initialize.
        /// </summary>
        static TimeGetTime()
        {
            LicenseManager.Validate(typeof(TimeGetTime));
            start = DateTime.Now;
            end = DateTime.Now;
        }

        // 시간재기
        public static void GetBeginTime()
        {
            start = DateTime.Now;
        }

        public static void GetEndTime()
        {
            end = DateTime.Now;
        }

        public static void DisplayTime(string str)
        {
            TimeSpan span = end - start;

            // 1500 ms gives 1.5. If GetEndTime was not called after GetBeginTime, end is earlier
            // than start and the result is negative.
            double d = span.TotalMilliseconds / 1000.0;

            System.Console.WriteLine(str + d.ToString());

        }

        public static string GetDisplayTime(string str)
        {
            TimeSpan span = end - start;

            double d = span.TotalMilliseconds / 1000.0;

            return str + d.ToString();
        }

        public static string GetString()
        {

            TimeSpan span = end - start;

            double d = span.TotalMilliseconds / 1000.0;

            return d.ToString();
        }
    }

    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class TimeGetTimeObj
    {
        public static double totalTimes;

        /// <summary>
        /// Both stamps are taken at construction, so reading before GetBeginTime and GetEndTime
        /// gives a value near zero.
        /// </summary>
        public DateTime start = DateTime.Now;
        public DateTime end = DateTime.Now;

        static TimeGetTimeObj()
        {
            LicenseManager.Validate(typeof(TimeGetTimeObj));
        }

        // 시간재기
        public void GetBeginTime()
        {
            start = DateTime.Now;
        }

        public void GetEndTime()
        {
            end = DateTime.Now;
        }

        public void DisplayTime(string str)
        {
            TimeSpan span = end - start;




            double d = span.TotalMilliseconds / 1000.0;



            System.Console.WriteLine(str + d.ToString());

        }

        public string GetDisplayTime(string str)
        {
            TimeSpan span = end - start;




            double d = span.TotalMilliseconds / 1000.0;



            return str + d.ToString();
        }

        public double GetDisplayTime()
        {
            TimeSpan span = end - start;




            double d = span.TotalMilliseconds / 1000.0;



            return  d;
        }

        public string GetString()
        {

            TimeSpan span = end - start;

            double d = span.TotalMilliseconds / 1000.0;

            return d.ToString();
        }

        public double GetTimeVal()
        {

            TimeSpan span = end - start;

            double d = span.TotalMilliseconds / 1000.0;

            return d;
        }
    }

}
