using Beans;
using Millennium.Millewin.Contract;

namespace MilleFlow
{
    /// <summary>
    /// What the program's windows share: the connector to the host, set by Utils.Init, and the user
    /// who logged in, set by Login.
    /// </summary>
    public static class Globals
    {
        public static bool MillewinInstalled { get; internal set; }

        public static IMillewin Millewin { get; internal set; }

        public static IUser User { get; internal set; }
    }
}
