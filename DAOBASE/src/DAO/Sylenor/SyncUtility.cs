namespace DAO.Sylenor
{
    public class SyncUtility
    {
        /// <summary>
        /// Legge le info di base per il servizio di Sincronizzazione DB
        /// </summary>
        /// <returns></returns>
        public static void ReadSyncProperties(
            out bool SYNC_Enabled
            )
        {
            // Anything other than a parsable boolean leaves sync disabled.
            if(!bool.TryParse((string) ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "SYNC_Enabled"), out SYNC_Enabled))
            {
                SYNC_Enabled = false;
            }
        }


        /// <summary>
        /// Legge le info di base per il servizio Cloud
        /// </summary>
        /// <returns></returns>
        public static void ReadCloudProperties(
            out bool Cloud_Enabled
            )
        {
            // Reads the same key as CloudUtility.ReadCloudProperties and likewise defaults to
            // disabled.
            if (!bool.TryParse((string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "CLOUD_Enabled"), out Cloud_Enabled))
            {
                Cloud_Enabled = false;
            }
        }

    }
}
