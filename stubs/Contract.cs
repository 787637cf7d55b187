// Stand-in for the host program's contract (Millennium.Millewin.Contract): the interfaces that
// DAOBASE implements and MilleFlow calls, and the host's options (Globals.Millewin.GetOpzione),
// read from the stand-in host database.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Beans;

namespace Millennium.Millewin.Contract
{
    public enum LogLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR,
        FATAL
    }

    public interface IMillewin
    {
        void Disconnetti();
        Paziente GetPazientePerFlussi(string idPaziente);
        List<PPIP> GetListaPPIP(DateTime dal, DateTime al, IdMwUser idMw, int tipo, bool flag);
        List<Visita> GetListaPPIPAdiADpAttive(DateTime dataInizio, DateTime dataFine, IdMwUser userMw, int tipologia, List<string> provenienza);
        void DisattivaPPIP(string idPaziente, string idPrestazioneOvisita, string nota);
    }

    public interface ITokenManager
    {
        T GetToken<T>(string tokenName, string cf);
        bool PutToken<T>(T token, string tokenName, string cf, DateTime Expires);
        bool RemoveToken(string tokenName, string cf);
    }

    public interface IResourceManager
    {
        string getResource(string key);
        bool remove(string key);
        bool add(string key, string value, bool replace = false);
    }

    public interface ICertificateManager
    {
        X509Certificate2 getResourceForRegion(string keyName, string region);
        X509Certificate2 getResourceForNation(string keyName);
        X509Certificate2 getResourceForAsl(string keyName, string region, string asl);
        bool remove(string keyName, string region, string asl);
        bool add(string keyName, string region, string asl, X509Certificate2 value, bool replace = false);
        X509Certificate2 getResourceFromStore(string SerialNumber);
    }

    public interface IPropertiesManager
    {
        Dictionary<string, object> getResource(string subKey, string region, string asl);
        Dictionary<string, object> getResource(string subKey, string region, string asl, string prefix);
        object getResourceForASL(string subKey, string key, string region, string asl);
        object getResourceForASL(string subKey, string key, string region, string asl, string prefix);
        object getResourceForRegion(string subKey, string key, string region);
        object getResourceForRegion(string subKey, string key, string region, string prefix);
        object getResourceForNation(string subKey, string key, string prefix);
        object getResourceForNation(string subKey, string key);
        bool setResourceForNation(string subKey, string key, object value, string prefix);
        bool setResourceForNation(string subKey, string key, object value);
        bool setResourceForRegion(string subKey, string key, string region, object value, string prefix);
        bool setResourceForRegion(string subKey, string key, string region, object value);
        bool setResourceForASL(string subKey, string key, string region, string asl, object value);
        bool setResourceForASL(string subKey, string key, string region, string asl, object value, string prefix);
    }

    public interface IDebugLogManager
    {
        void LogFile(XmlDocument logXmlDocument, string relFileName, bool bOverwriteMode);
        void LogFile(byte[] logByteArray, string relFileName, bool bOverwriteMode);
        void LogFile(string logString, string relFileName, bool bOverwriteMode);
        void LogRequest(string logString, string project, string service, string fileExt = ".xml", bool bOverwriteMode = false);
        void LogResponse(string logString, string project, string service, string fileExt = ".xml", bool bOverwriteMode = false);
        void Debug(string logString, string loggerName);
        void Info(string logString, string loggerName);
        void Warn(string logString, string loggerName);
        void Error(string logString, string loggerName);
        void Fatal(string logString, string loggerName);
        void Log(string logString, string loggerName, LogLevel logLevel);
    }

    public interface IDebugMessageManager
    {
        void MsgDbg(string functionName, string message, LogLevel logLevel);
        void MsgDbg(string message, LogLevel logLevel, string functionName = "", string sourceFilePath = "", int sourceLineNumber = 0);
        bool ShowWarningAndAskConfirmationToExit(string messageHeader, string messageBody, string title, bool isDebugMessage);
        string GetForcedExchangeFile(string projectId, string servizio, bool getResponseType = true);
        bool IsMwDebugging();
        bool IsGateDebugging();
        bool IsGateDeveloping();
    }
}

namespace Millennium.Millewin.Contract.Globals
{
    public enum TipoOpzione
    {
        ProxyWeb
    }

    /// <summary>The host's options, kept in the host database's table "opzioni".</summary>
    public static class Millewin
    {
        public static string GetOpzione(TipoOpzione tipo, string nome)
        {
            using (var cnn = MilleBridge.MilleDbStorage.Connect(Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString())))
            using (var cmd = new Npgsql.NpgsqlCommand("SELECT valore FROM opzioni WHERE tipo = @tipo AND nome = @nome", cnn))
            {
                cmd.Parameters.AddWithValue("tipo", tipo.ToString());
                cmd.Parameters.AddWithValue("nome", nome);
                return cmd.ExecuteScalar() as string;
            }
        }
    }
}
