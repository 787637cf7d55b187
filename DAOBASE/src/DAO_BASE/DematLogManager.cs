/*
 * Static shortcuts that forward request and response dumps to the DebugLogManager reached through
 * ManagerProxy.
 */
using DAO.Sylenor;
using System;
using System.Windows.Forms;

namespace DAO_BASE
{
    public static class DematLogManager
    {

        [Obsolete("Funzione provvisoria -> salva solo lato millewin! Implementare log4net per salvataggio anche su milleLight")]
        public static void LogRequest(string logString, string project, string service, bool bGetUniqueFilename, string fileExt = ".xml")
        {
            // bGetUniqueFilename is inverted into overwrite mode: true selects the preserve logger
            // and false the overwrite one.
            ManagerProxy.getInstance().DebugLogManager.LogRequest(logString, project, service, fileExt, !bGetUniqueFilename);
        }

        [Obsolete("Funzione provvisoria -> salva solo lato millewin! Implementare log4net per salvataggio anche su milleLight")]
        public static void LogResponse(string logString, string project, string service, bool bGetUniqueFilename, string fileExt = ".xml")
        {
            ManagerProxy.getInstance().DebugLogManager.LogResponse(logString, project, service, fileExt, !bGetUniqueFilename);
        }
    }
}
