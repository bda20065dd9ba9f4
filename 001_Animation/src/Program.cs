using System;
using System.Windows.Forms;

namespace Animation
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until Form1 closes; all animation runs from its control's events.
            Application.Run(new Form1());
        }
    }
}
