using System;
using System.Windows.Forms;

namespace petrinetsimulator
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
            // Closing Form1 ends the message loop, and with it the application.
            Application.Run(new Form1());
        }
    }
}
