using DAO_BASE;
using Millennium.Millewin.Contract;

namespace DAO.Sylenor
{
    /// <summary>
    /// Hands out the DAO_BASE managers behind the contract interfaces. They are created once, on the
    /// first call to getInstance, and shared by every caller of the process.
    /// </summary>
    public class ManagerProxy
    {
        private static readonly object padlock = new object();
        private static ManagerProxy instance;

        private ManagerProxy()
        {
            PropertiesManager = new RegistryPropertiesManager();
            CertManager = new FileCertificateManager();
            TokenManager = new MemoryTokenManager();
            DebugLogManager = new DebugLogManager();
            DebugMessageManager = new DebugMessageManager();
        }

        public static ManagerProxy getInstance()
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new ManagerProxy();
                }
                return instance;
            }
        }

        public IPropertiesManager PropertiesManager { get; private set; }

        public ICertificateManager CertManager { get; private set; }

        public ITokenManager TokenManager { get; private set; }

        public IDebugLogManager DebugLogManager { get; private set; }

        public IDebugMessageManager DebugMessageManager { get; private set; }
    }
}
