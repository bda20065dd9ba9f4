/*
 * Appends timestamped error text to a log file in a per-product folder under the user's
 * application data directory. That folder is computed once when the type is initialized, and it
 * can be replaced through OutputDirectory. Constructing a BugLogger writes an entry, and
 * RefreshLog empties the file. Both paths create the folder if it is missing.
 */
using System.Diagnostics;
using System.IO;
using System;
using System.Reflection;

namespace norvoTia.Diagnostics
{
    public class BugLogger
    {
        protected static string fname = "Error.txt";
        /// <summary>
        /// Set when the type is initialized, so the assembly lookup in CommonLogFilesDir runs
        /// before the first write.
        /// </summary>
        internal static string outputDirectory = CommonLogFilesDir;
        public static string OutputFileName
        {
            set { fname = value; }
            get { return fname; }
        }
        public static string CommonLogFilesDir
        {
            get
            {
                // When there is no entry assembly, the main module's file is loaded instead. If
                // that fails, the plain application data folder is used, with no product
                // subfolder.
                Assembly assembly = Assembly.GetEntryAssembly();
                if (assembly == null)
                {
                    Process currentProcess = Process.GetCurrentProcess();
                    try
                    {
                        assembly = Assembly.LoadFrom(currentProcess.MainModule.FileName);
                    }
                    catch
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    }
                }
                object[] company = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // Element 0 is read directly, so the assembly must carry both the company and the
                // product attributes.
                string compa = ((AssemblyCompanyAttribute)company[0]).Company;
                object[] product = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                string productName = ((AssemblyProductAttribute)product[0]).Product;

                string userDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return userDir + '\\' + productName;
            }
        }
        public static string OutputDirectory
        {
            set
            {
                outputDirectory = value;
            }
            get { return outputDirectory; }
        }
        public static string FullFilePath
        {
            get
            {
                return OutputDirectory + '\\' + OutputFileName;
            }
        }
        /// <summary>
        /// Builds text from the exception's type name and its full ToString output. It then passes
        /// that to the string constructor, which adds the timestamp and writes the entry.
        /// </summary>
        public BugLogger(Exception e) : this(Environment.NewLine + e.GetType().ToString() + Environment.NewLine + e.ToString())
        {
        }
        public BugLogger(string e)
        {
            Write(Environment.NewLine + System.DateTime.Now + Environment.NewLine + e);
        }
        public static void RefreshLog()
        {
            if (!System.IO.Directory.Exists(outputDirectory))
            {
                System.IO.Directory.CreateDirectory(outputDirectory);
            }
            // A StreamWriter opened on an existing path overwrites the file, so closing it at once
            // leaves an empty log.
            StreamWriter sw = new StreamWriter(FullFilePath);
            sw.Close();
        }
        private static void Write(string line)
        {
            if (!System.IO.Directory.Exists(outputDirectory))
            {
                System.IO.Directory.CreateDirectory(outputDirectory);
            }
            string filePath = Path.Combine(outputDirectory, fname);
            StreamWriter sw = null;
            try
            {
                if (File.Exists(filePath))
                {
                    sw = File.AppendText(filePath);
                }
                else
                {
                    sw = File.CreateText(filePath);
                }
                sw.WriteLine(line);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }
    }
}
