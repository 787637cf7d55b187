using Millennium.Millewin.Contract;

namespace MilleFlow
{
    public static class Utils
    {
        /// <summary>
        /// Hands the host connector to the rest of the program; without one, Millewin counts as not
        /// installed and the main window closes.
        /// </summary>
        public static void Init(IMillewin millewin)
        {
            Globals.Millewin = millewin;
            Globals.MillewinInstalled = millewin != null;
        }
    }
}
