namespace DAO_BASE
{
    public static class DaoTools
    {
        /// <summary>
        /// The version of the installed DAOBASE library, shown in the title of the debug messages.
        /// </summary>
        public static string GetSetupVersion()
        {
            return typeof(DaoTools).Assembly.GetName().Version.ToString();
        }
    }
}
