/*
 * Starts the Windows Forms app on an STA thread and shows Form1 as the main window until the user
 * closes it.
 */
using System;
using System.Windows.Forms;

namespace QRCodeScanner
{
    static class Program
    {
        /// <summary>
        /// Hlavni vstupni bod aplikace.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, or it throws an InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs the message loop until Form1 closes, then Main returns and the app exits.
            Application.Run(new Form1());
        }
    }
}
