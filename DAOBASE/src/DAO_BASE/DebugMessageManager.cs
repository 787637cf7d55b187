/*
 * Shows debug and warning dialogs and reads debug switches. Each switch counts as on only when its
 * value equals "yes" in any letter case. MsgDbg builds an Italian-labelled report of level,
 * application and function, and shows it only when the level reaches the configured debug_level
 * and the general debug flag is on. ShowWarningAndAskConfirmationToExit uses the mw_gate develop
 * flag to decide whether the user may choose to continue. GetForcedExchangeFile lets a developer
 * pick an XML file whose text simulates a service request or response. Message boxes go through
 * TopMostMessageBox, and the file picker runs on its own STA thread.
 */
using Millennium.Millewin.Contract;
using System;
using System.Windows.Forms;
using Utility;
using DAO.Sylenor;

namespace DAO_BASE
{
    internal class DebugMessageManager : IDebugMessageManager
    {
        /// <summary>
        /// Two gates must pass. First, logLevel must be at or above the configured level in the
        /// enum's numeric order, with ERROR as the fallback. Second, the private MsgDbg checks the
        /// general debug flag.
        /// </summary>
        public void MsgDbg(string functionName, string message, LogLevel logLevel)
        {
            try
            {
                if (logLevel >= GetMillewinDebugLevel())
                {
                    MessageBoxIcon icon;
                    // ERROR and above get the Hand (stop) icon; lower levels get Asterisk
                    // (information).
                    if (logLevel >= LogLevel.ERROR)
                    {
                        icon = MessageBoxIcon.Hand;
                    }
                    else
                    {
                        icon = MessageBoxIcon.Asterisk;
                    }
                    MsgDbg("Tipo messaggio:  " + logLevel.ToString() +
                        "\r\n\r\n" +
                        "Applicazione:      PDS" + "\r\n" +
                        "Funzione:             " + functionName +
                        "\r\n\r\n" +
                        "\r\n" +
                        "MESSAGGIO: " + "\r\n" +
                        message +
                        "\r\n\r\n" +
                        "\r\n", icon);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void MsgDbg(string message, LogLevel logLevel, string functionName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            try
            {
                var file = System.IO.Path.GetFileNameWithoutExtension(sourceFilePath);
                MsgDbg(file + "." + functionName + "()" + " (riga " + sourceLineNumber + ")", message, logLevel);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns true when the caller should stop. Off a develop machine it always returns true
        /// after showing the header. On a develop machine it returns true unless the user answers
        /// Yes. An exception in the dialogs leaves the default true.
        /// </summary>
        public bool ShowWarningAndAskConfirmationToExit(string messageHeader, string messageBody, string title, bool isDebugMessage)
        {
            bool bConfirmExit = true; //come default MI CHIUDE
            try
            {
                // isDebugMessage overrides any title passed in. An empty title or body then falls
                // back to a fixed Italian text.
                if (isDebugMessage)
                    title = "PDS DEVELOP SYSTEM";

                if (String.IsNullOrEmpty(title))
                    title = "ATTENZIONE!";
                if (String.IsNullOrEmpty(messageBody))
                    messageBody = "Impossibile proseguire l'operazione";


                //SE NON E' DI SVILUPPO
                if (!IsGateDeveloping())
                {
                    if (isDebugMessage)
                    {
                        // Goes through the public MsgDbg at ERROR with the label ".() (riga 0)".
                        // It appears only when debug_level admits ERROR and the general debug flag
                        // is on; title is not used here.
                        MsgDbg(messageHeader, LogLevel.ERROR);
                    }
                    else
                    {
                        TopMostMessageBox.Show(messageHeader, title);

                    }
                    bConfirmExit = true;
                }
                else //E' UNA MACCHINA DI SVILUPPO
                {
                    // Appends the body and a prompt naming the develop registry value, so a
                    // developer can answer Yes to continue past the error.
                    messageHeader += ("\r\n\r\n" +
                                        messageBody +
                                        "\r\n\r\n                                   ------------------------------" +
                                        "\r\n\r\n                                      MACCHINA DI SVILUPPO" +
                                        "\r\n  (HKLM/SOFTWARE/Millennium-Teltaza/mw_gate/develop = yes)" +
                                        "\r\n\r\n          PROSEGUIRE UGUALMENTE L''OPERAZIONE PER DEBUG?   ");
                    if (TopMostMessageBox.Show(messageHeader, title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        bConfirmExit = false;
                    }
                    else
                    {
                        bConfirmExit = true;
                    }

                }

            }
            catch (Exception ex)
            {
            }
            return bConfirmExit;
        }

        /// <summary>
        /// Active only when mw_gate\&lt;projectId&gt;_forced_response is "yes", or _forced_request
        /// when getResponseType is false; e.g. projectId "p" checks "p_forced_response". Returns
        /// the chosen file's text. Returns null when the flag is off, the dialog is cancelled or
        /// reading fails; a failure also raises an ERROR debug message.
        /// </summary>
        public string GetForcedExchangeFile(string projectId, string servizio, bool getResponseType = true)
        {
            string strRetFilePath = string.Empty;
            string retFileStringValue = null;
            string strRiqRisp = (getResponseType) ? "response" : "request";
            string strSendRecv = (getResponseType)? "risposta" : "invio"; 
            try
            {
                string stringValueFromRegistry
                    = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("mw_gate", projectId+"_forced_"+ strRiqRisp);
                if (!String.IsNullOrEmpty(stringValueFromRegistry))
                {
                    if (stringValueFromRegistry.ToLower().Equals("yes"))
                    {
                        strRetFilePath = DialogOpen("Seleziona xml_"+strRiqRisp+" per simulare "+strSendRecv+" del servizio "+servizio, "file XML (*.xml)|*.xml");
                        if (!string.IsNullOrEmpty(strRetFilePath))
                        {
                            retFileStringValue = System.IO.File.ReadAllText(strRetFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MsgDbg("eccezione nella forced "+strRiqRisp+": " + ex.Message, LogLevel.ERROR);
            }
            return retFileStringValue;
        }

        #region HELPERS

        /// <summary>
        /// Reads the general "debug" value (empty subKey) rather than the mw_gate one. Every debug
        /// dialog in the private MsgDbg depends on it.
        /// </summary>
        public bool IsMwDebugging()
        {
            try
            {
                string stringValueFromRegistry
                    = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "debug");
                if (!String.IsNullOrEmpty(stringValueFromRegistry))
                {
                    if (stringValueFromRegistry.ToLower().Equals("yes"))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// mw_gate debug flag. DebugLogManager uses it to gate request and response dumps.
        /// </summary>
        public bool IsGateDebugging()
        {
            try
            {
                string stringValueFromRegistry
                    = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("mw_gate", "debug");
                if (!String.IsNullOrEmpty(stringValueFromRegistry))
                {
                    if (stringValueFromRegistry.ToLower().Equals("yes"))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// mw_gate develop flag. It decides whether ShowWarningAndAskConfirmationToExit offers to
        /// continue.
        /// </summary>
        public bool IsGateDeveloping()
        {
            try
            {
                string stringValueFromRegistry
                    = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("mw_gate", "develop");
                if (!String.IsNullOrEmpty(stringValueFromRegistry))
                {
                    if (stringValueFromRegistry.ToLower().Equals("yes"))
                    {
                        return true;
                    }
                }
                return false;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Last gate before display; the caption ends with DaoTools.GetSetupVersion(). If showing
        /// fails, the exception message appears in a plain MessageBox instead.
        /// </summary>
        private void MsgDbg(string message, MessageBoxIcon messageBoxIcon)
        {
            try
            {
                if (IsMwDebugging())
                {
                    TopMostMessageBox.Show(message, "PDS DEBUG SYSTEM - " + DaoTools.GetSetupVersion(), MessageBoxButtons.OK, messageBoxIcon);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns debug_level upper-cased, e.g. "warn" gives "WARN". If reading fails, including a
        /// missing value (ToUpper on null throws), "ERR" is kept.
        /// </summary>
        private string GetMillewinDebugLevelString()
        {
            string strMillewinDebugLevel = "ERR";
            try
            {
                strMillewinDebugLevel = ((string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "debug_level")).ToUpper();
            }
            catch (Exception ex)
            {
            }
            return strMillewinDebugLevel;
        }

        /// <summary>
        /// Any text Enum.Parse rejects leaves ERROR. Numeric text such as "3" is accepted by
        /// Enum.Parse and cast even if no member has that value.
        /// </summary>
        private LogLevel GetMillewinDebugLevel()
        {
            LogLevel retLogLevel = LogLevel.ERROR;
            try
            {
                string strMillewinDebugLevel = GetMillewinDebugLevelString();
                if (!String.IsNullOrEmpty(strMillewinDebugLevel))
                {
                    retLogLevel = (LogLevel)Enum.Parse(typeof(LogLevel), strMillewinDebugLevel);
                }
            }
            catch (Exception ex)
            {
            }
            return retLogLevel;
        }

        /// <summary>
        /// Windows Forms dialogs need an STA thread, so the dialog runs on a new STA thread. Join
        /// blocks the caller until it closes, and the captured retValue carries the chosen path
        /// back. Cancel or an error gives an empty string.
        /// </summary>
        private string DialogOpen(string title, string filter)
        {
            string retValue = String.Empty;
            System.Threading.Thread t = new System.Threading.Thread(() =>
            {
                try
                {              
                    var openFileDialog = new OpenFileDialog()
                    {
                        Title = title,
                        Filter = (!String.IsNullOrEmpty(filter)) ? filter : "All files (*.*)|*.*",
                        FilterIndex = 2,
                        RestoreDirectory = true
                    };
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        retValue = openFileDialog.FileName;
                    }
                }
                catch (Exception ex)
                {
                    retValue = String.Empty;
                }
            });
            t.SetApartmentState(System.Threading.ApartmentState.STA);
            t.Start();
            t.Join();
            return retValue;
        }

        #endregion HELPERS
    }
}
