/*
 * Writes diagnostic text to files and to named loggers through log4net. File writes are gated by
 * registry flags read through ManagerProxy. Every file write (XML, bytes, strings, request and
 * response dumps) funnels into LogFileCore, which splits the relative file name into name and
 * extension, publishes them as log4net thread-context properties and picks the overwrite or the
 * preserve logger. Level methods funnel into LogStringCore, which derives a repository from the
 * logger name. Both paths end in LogCore. The two file repositories and loggers are static: the
 * static constructor builds them once and every instance shares them. Exceptions raised while
 * logging are caught and discarded inside the class.
 */
using Millennium.Millewin.Contract;
using System;
using System.IO;
using System.Xml;
using Utility;
using System.Windows.Forms;
using System.Linq;
using DAO.Sylenor;

namespace DAO_BASE
{
    public class DebugLogManager : IDebugLogManager
    {
        /// <summary>
        /// Static, so all instances share these. The overwrite and preserve pairs differ only in
        /// repository, logger and configuration file.
        /// </summary>
        static private log4net.ILog overwriteFileLogger;
        static private log4net.ILog preserveFileLogger;
        static private log4net.Repository.ILoggerRepository overwriteFileRepository;
        static private log4net.Repository.ILoggerRepository preserveFileRepository;
        static private string overwriteFileConfPath;
        static private string preserveFileConfPath;
        static string relDevelopPath;
        static string absDevelopPath;

        /// <summary>
        /// Runs once, before first use, and builds configuration paths under the application base
        /// directory, e.g. &lt;base&gt;\logCfg\FILE_OVERWRITE.log.xml. It gets or creates both
        /// repositories before asking for loggers, because GetLogger with a repository name looks
        /// that repository up by name.
        /// </summary>
        static DebugLogManager()
        {
            relDevelopPath = "DEVELOP_LOG";
            absDevelopPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\Temp\Log\" + relDevelopPath;
            const string overwrite_logger_name = "FILE_OVERWRITE";
            const string preserve_logger_name = "FILE_PRESERVE";
            overwriteFileConfPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logCfg"), overwrite_logger_name + ".log.xml");
            preserveFileConfPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logCfg"), preserve_logger_name + ".log.xml");
            overwriteFileRepository = InternalGetRepo(overwrite_logger_name, overwriteFileConfPath);
            preserveFileRepository = InternalGetRepo(preserve_logger_name, preserveFileConfPath);
            overwriteFileLogger = log4net.LogManager.GetLogger(overwrite_logger_name, overwrite_logger_name + ".Logger");
            preserveFileLogger = log4net.LogManager.GetLogger(preserve_logger_name, preserve_logger_name + ".Logger");
        }

        /// <summary>
        /// Serialises the whole document with OuterXml and writes it only when IsGateLogging is
        /// true. A null document throws inside the try and nothing is written.
        /// </summary>
        public void LogFile(XmlDocument logXmlDocument, string relFileName, bool bOverwriteMode)
        {
            try
            {
                if (IsGateLogging())
                {
                    LogFileCore(logXmlDocument.OuterXml, relFileName, bOverwriteMode);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only writes when IsGateLogging is true and the file name is non-empty.
        /// </summary>
        public void LogFile(byte[] logByteArray, string relFileName, bool bOverwriteMode)
        {
            try
            {
                if (IsGateLogging())
                {
                    // A null or empty name is dropped here, before the conversion. The other
                    // overloads leave that case to LogFileCore, which writes nothing for it.
                    if (!String.IsNullOrEmpty(relFileName))
                    {
                        // Each byte becomes the char with the same code (0x41 gives 'A'), so the
                        // bytes are read as 8-bit characters rather than decoded as UTF-8. A
                        // multi-byte sequence turns into one char per byte.
                        LogFileCore(new String(logByteArray.Select(Convert.ToChar).ToArray()), relFileName, bOverwriteMode);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Writes the string unchanged when IsGateLogging is true. The name must carry an
        /// extension, or LogFileCore writes nothing.
        /// </summary>
        public void LogFile(string logString, string relFileName, bool bOverwriteMode)
        {
            try
            {
                if (IsGateLogging())
                {
                    LogFileCore(logString, relFileName, bOverwriteMode);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Gated by the mw_gate debug flag, not by the log flag that LogFile uses. Project "p" and
        /// service "svc" give the relative file "p_request/svc_request.xml".
        /// </summary>
        public void LogRequest(string logString, string project, string service, string fileExt = ".xml", bool bOverwriteMode = false)
        {
            try
            {
                if (ManagerProxy.getInstance().DebugMessageManager.IsGateDebugging())
                {
                    // Splitting on every invalid file-name character and joining with "_" replaces
                    // each one, so service "a:b" becomes "a_b".
                    service = string.Join("_", service.Split(System.IO.Path.GetInvalidFileNameChars()));
                    LogFileCore(logString, project + "_request/" + service + "_request" + fileExt, bOverwriteMode);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same as LogRequest, but the file goes under
        /// "&lt;project&gt;_response/&lt;service&gt;_response&lt;ext&gt;".
        /// </summary>
        public void LogResponse(string logString, string project, string service, string fileExt = ".xml", bool bOverwriteMode = false)
        {
            try
            {
                if (ManagerProxy.getInstance().DebugMessageManager.IsGateDebugging())
                {
                    service = string.Join("_", service.Split(System.IO.Path.GetInvalidFileNameChars()));
                    LogFileCore(logString, project + "_response/" + service + "_response" + fileExt, bOverwriteMode);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Debug through Fatal, and Log, have no registry gate. They write through LogStringCore
        /// whenever the logger's configuration lets the level through.
        /// </summary>
        public void Debug(string logString, string loggerName)
        {
            LogStringCore(logString, loggerName, LogLevel.DEBUG);
        }
        public void Info(string logString, string loggerName)
        {

            LogStringCore(logString, loggerName, LogLevel.INFO);
        }

        public void Warn(string logString, string loggerName)
        {
            LogStringCore(logString, loggerName, LogLevel.WARN);
        }

        public void Error(string logString, string loggerName)
        {
            LogStringCore(logString, loggerName, LogLevel.ERROR);
        }

        public void Fatal(string logString, string loggerName)
        {
            LogStringCore(logString, loggerName, LogLevel.FATAL);
        }

        public void Log(string logString, string loggerName, LogLevel logLevel)
        {
            LogStringCore(logString, loggerName, logLevel);
        }

        /// <summary>
        /// Scans the existing repositories for an exact name match and creates one only when none
        /// matches. Repeated calls for the same name, which LogStringCore makes on every message,
        /// therefore reuse a single repository.
        /// </summary>
        static private log4net.Repository.ILoggerRepository InternalGetRepo(string repName, string confPath)
        {
            log4net.Repository.ILoggerRepository logRepo = null;
            foreach (var rep in log4net.LogManager.GetAllRepositories())
            {
                if (rep.Name == repName)
                {
                    logRepo = rep;
                    break;
                }
            }

            if (logRepo == null)
            {
                logRepo = log4net.LogManager.CreateRepository(repName);
            }

            return logRepo;
        }

        /// <summary>
        /// Example: "p_request/svc_request.xml" gives extension ".xml" and name
        /// "p_request/svc_request". A null name throws here and is swallowed below.
        /// </summary>
        static private void LogFileCore(string logString, string relFileName, bool bOverwriteMode)
        {
            try
            {
                string relExt = Path.GetExtension(relFileName);
                string relNameWithoutExt = relFileName.Substring(0, relFileName.Length - relExt.Length);
                // A name with no extension, or one that is only an extension, writes nothing.
                if (!string.IsNullOrEmpty(relNameWithoutExt) && !string.IsNullOrEmpty(relExt))
                {
                    if (IsGdprActive())
                    {
                        // With develop_log on, a plain-text copy goes under DEVELOP_LOG\<name>
                        // first. This has to happen before the encryption line, because that line
                        // overwrites logString.
                        if (IsGateDevelopLogging())
                        {
                            // Thread-context properties travel with the events logged on this
                            // thread, so they are set right before each write to describe that
                            // write's target.
                            log4net.ThreadContext.Properties["LogName"] = relDevelopPath + "\\" + relNameWithoutExt;
                            log4net.ThreadContext.Properties["LogExt"] = relExt;
                            if (bOverwriteMode)
                            {
                                LogCore(logString, overwriteFileLogger, overwriteFileRepository, overwriteFileConfPath);
                            }
                            else
                            {
                                LogCore(logString, preserveFileLogger, preserveFileRepository, preserveFileConfPath);
                            }
                        }
                        logString = Utility.Crypto.LicenseKeyLib.Crypto.EncryptText(logString);
                    }

                    // Replaces the DEVELOP_LOG-prefixed name set above, so the encrypted text goes
                    // to the plain relative name.
                    log4net.ThreadContext.Properties["LogName"] = relNameWithoutExt;
                    log4net.ThreadContext.Properties["LogExt"] = relExt;
                    // Overwrite and preserve modes differ here only in the repository, logger and
                    // configuration file handed to LogCore.
                    if (bOverwriteMode)
                    {
                        LogCore(logString, overwriteFileLogger, overwriteFileRepository, overwriteFileConfPath);
                    }
                    else
                    {
                        LogCore(logString, preserveFileLogger, preserveFileRepository, preserveFileConfPath);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Logger name "PROJ.Module" gives repository "PROJ" and configuration logCfg\PROJ.log.xml.
        /// A name without a dot is used whole as the repository name. A null name throws inside the
        /// try and nothing is logged.
        /// </summary>
        static private void LogStringCore(string logString, string loggerName, LogLevel logLevel)
        {
            try
            {
                string repoName = loggerName;
                if (loggerName.Contains("."))
                {
                    repoName = loggerName.Substring(0, loggerName.IndexOf("."));
                }
                string confPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logCfg"), repoName + ".log.xml");
                log4net.Repository.ILoggerRepository repo = InternalGetRepo(repoName, overwriteFileConfPath);
                log4net.ILog logger = log4net.LogManager.GetLogger(repoName, loggerName);
                // flush is false, so the logger keeps its appenders for later calls.
                LogCore(logString, logger, repo, confPath, false, logLevel);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reconfigures the repository from confPath on every call, so edits to the XML file are
        /// picked up before each write. The message is written at logLevel, Info by default.
        /// </summary>
        static private void LogCore(string logString, log4net.ILog logger, log4net.Repository.ILoggerRepository repo, string confPath, bool flush = false, LogLevel logLevel = LogLevel.INFO)
        {
            log4net.Config.XmlConfigurator.ConfigureAndWatch(repo, new FileInfo(confPath));
            // Only DEBUG, WARN, ERROR and FATAL have their own case. INFO and any other value
            // reach Info through the default branch.
            switch (logLevel)
            {
                case LogLevel.DEBUG:
                    logger.Debug(logString);
                    break;
                case LogLevel.WARN:
                    logger.Warn(logString);
                    break;
                case LogLevel.ERROR:
                    logger.Error(logString);
                    break;
                case LogLevel.FATAL:
                    logger.Fatal(logString);
                    break;
                default:
                    logger.Info(logString);
                    break;
            }
            // When true, removes all appenders from the underlying hierarchy logger after the
            // write. The casts assume log4net's default Hierarchy logger type.
            if (flush)
            {
                ((log4net.Repository.Hierarchy.Logger)((log4net.Core.ILoggerWrapper)logger).Logger).RemoveAllAppenders();
            }
        }


        /// <summary>
        /// True only when mw_gate\log equals "yes" in any letter case. A missing value, a
        /// non-string value (the cast throws) or any other text gives false.
        /// </summary>
        static private bool IsGateLogging()
        {
            bool bIsGateLogging = false;
            try
            {
                string stringValueFromRegistry
                    = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("mw_gate", "log");
                if (!String.IsNullOrEmpty(stringValueFromRegistry))
                {
                    if (stringValueFromRegistry.ToLower().Equals("yes"))
                    {
                        bIsGateLogging = true;
                    }
                    else
                    {
                        bIsGateLogging = false;
                    }
                }
                else
                {
                    bIsGateLogging = false;
                }
                return bIsGateLogging;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule as IsGateLogging, applied to mw_gate\develop_log. When true, LogFileCore also
        /// writes the plain-text DEVELOP_LOG copy.
        /// </summary>
        static private bool IsGateDevelopLogging()
        {
            bool bIsGateDevelopLogging = false;
            try
            {
                string stringValueFromRegistry
                    = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("mw_gate", "develop_log");
                if (!String.IsNullOrEmpty(stringValueFromRegistry))
                {
                    if (stringValueFromRegistry.ToLower().Equals("yes"))
                    {
                        bIsGateDevelopLogging = true;
                    }
                    else
                    {
                        bIsGateDevelopLogging = false;
                    }
                }
                else
                {
                    bIsGateDevelopLogging = false;
                }
                return bIsGateDevelopLogging;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Constant true, so LogFileCore encrypts the text of every file it writes under the plain
        /// name.
        /// </summary>
        static private bool IsGdprActive()
        {
            return true;
        }

    }
}
