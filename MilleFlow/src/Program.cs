/*
 * Starts the application: enables visual styles, then runs the main WMain window on an STA thread
 * until it closes.
 */
using System;
using System.Windows.Forms;


namespace MilleFlow
{
    static class Program
    {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MilleFlow.WMain());

        }


    }
}
