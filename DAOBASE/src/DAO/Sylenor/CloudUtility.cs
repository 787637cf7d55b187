/*
 * Builds the cloud service's base URL and reads its settings from the nation-level properties. Any
 * missing or unparseable setting falls back to a fixed default. ReadCloudProperties supplies the
 * endpoint, port and HTTPS flag, and GetCloudUrl joins them into a URL.
 */
namespace DAO.Sylenor
{
    public class CloudUtility
    {
        public static string GetCloudUrl(bool useHttps, string baseUrl, string portNumber)
        {
            string result = useHttps ? "https://" : "http://";

            result += baseUrl;
            if (!string.IsNullOrEmpty(portNumber))
            {
                result += ":";
                result += portNumber;
            }
            return result;
        }

        /// <summary>
        /// Legge le info di base per il servizio Cloud
        /// </summary>
        /// <returns></returns>
        public static void ReadCloudProperties(
            out string CLOUD_Endpoint,
            out string CLOUD_Port,
            out bool CLOUD_Enabled,
            out bool CLOUD_UseHttps
            )
        {
            CLOUD_Endpoint = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "CLOUD_Endpoint");
            if (string.IsNullOrEmpty(CLOUD_Endpoint))
            {
                CLOUD_Endpoint = "api.cloud.example";
            }
            CLOUD_Port = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "CLOUD_Port");
            if (string.IsNullOrEmpty(CLOUD_Port))
            {
                // A null port is turned into an empty string, so GetCloudUrl adds no colon.
                CLOUD_Port = "";
            }
            // bool.TryParse accepts only "true" or "false", in any letter case. Anything else,
            // including "1" or a missing value, leaves the service disabled.
            if (!bool.TryParse((string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "CLOUD_Enabled"), out CLOUD_Enabled))
            {
                CLOUD_Enabled = false;
            }
            // Unlike the enabled flag, a missing or unparseable HTTPS flag defaults to on.
            if (!bool.TryParse((string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "CLOUD_UseHttps"), out CLOUD_UseHttps))
            {
                CLOUD_UseHttps = true;
            }
        }
    }
}
