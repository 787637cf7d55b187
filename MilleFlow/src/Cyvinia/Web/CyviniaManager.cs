/*
 * Wraps a web client for one doctor's services, checking input and fixing the service address
 * before each call. Inizializza reads the doctor's stored credentials from dbAzioni, or asks for
 * them in a dialog. It then builds the client, applies any proxy options and resolves the address
 * from the doctor's ASL code. Each public operation checks the ready flag and its required
 * arguments, logs at debug level, and forwards to the client with the stored address. Callers must
 * construct, call Inizializza, and check IsInizializzato; otherwise every operation throws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Beans;
using log4net;
using Millennium.Millewin.Contract.Globals;

namespace MilleFlow.Cyvinia.Web {
  public class CyviniaManager {
    private ILog logger;
    private CyviniaClient cliente;
    private CyviniaLogica dbAzioni;
    // Flag che individua se il Manager è in stato idoneo
    private bool mIsInizializzato;
    //Indirizzo URL
    private string Indirizzo;
    //Utente medico
    private IUser medico;
    //Transcoders
    private CyviniaTranscoder pTrans;
    /// <summary>
    /// Contacts nothing and leaves the flag false, so every operation throws until Inizializza
    /// succeeds.
    /// </summary>
    public CyviniaManager(IUser medico, CyviniaLogica logic) {
      logger = LogManager.GetLogger(typeof(CyviniaManager));
      dbAzioni = logic;
      this.medico = medico;

      mIsInizializzato = false;

    }
    public void Inizializza() {
      // Verifico se il medico ha o meno le credenziali
      KeyValuePair<string, string> credenziali = dbAzioni.GetAuthMedico(medico.IdMw.IdStr);
      // A missing stored pair (both parts null) or one with an empty user or password falls
      // through to the dialog.
      if (string.IsNullOrEmpty(credenziali.Key) ||
          string.IsNullOrEmpty(credenziali.Value)) {
        credenziali = ChiediCredenziali();
      }

      // Still empty here means the dialog was cancelled or returned a blank username or password.
      // The user sees a message, then the exception leaves the manager uninitialized.
      if (string.IsNullOrEmpty(credenziali.Key) ||
          string.IsNullOrEmpty(credenziali.Value)) {
        MessageBox.Show("Credenziali Cyvinia Non disponibili.\nAttivazione fascicolo Cyvinia non possibile.");
        throw new Exception("Credenziali Cyvinia Non disponibili.\nAttivazione fascicolo Cyvinia non possibile.");
      }
      // The client is built before the proxy and address steps, so GetUrlAsl runs on a client that
      // already has any proxy set.
      cliente = new CyviniaClient(credenziali.Key, credenziali.Value);

      // Proxy is applied only when an address option is present; user and password are passed as
      // read, possibly empty.
      string proxyAddr = Millewin.GetOpzione(TipoOpzione.ProxyWeb, "IndirizzoProxy");
      if (!string.IsNullOrEmpty(proxyAddr)) {
        string proxyPwd = Millewin.GetOpzione(TipoOpzione.ProxyWeb, "password");
        string proxyUser = Millewin.GetOpzione(TipoOpzione.ProxyWeb, "username");
        cliente.SetProxy(proxyAddr, proxyPwd, proxyUser);
      }

      // Casting to IPdsUser throws InvalidCastException for a user that does not implement it.
      Indirizzo = cliente.GetUrlAsl(((IPdsUser)medico).CodiceAsl);

      pTrans = new CyviniaTranscoder();

      if (logger.IsDebugEnabled) {
        logger.Debug("Ottenuto indirizzo: " + Indirizzo);
      }


      // An empty address leaves the flag false without throwing, so callers must check
      // IsInizializzato rather than rely on an exception.
      if (!string.IsNullOrEmpty(Indirizzo))
        mIsInizializzato = true;
    }




    /// <summary>
    /// True only after an Inizializza call that obtained credentials and a non-empty address.
    /// </summary>
    public bool IsInizializzato() {
      return mIsInizializzato;
    }


    /// <summary>
    /// Permette di modificare le credenziali cyvinia del medico
    /// </summary>
    /// <returns>Le credenziali del medico</returns>
    private KeyValuePair<string,string> ChiediCredenziali() {
      string pwd = null;
      string username = null;

      // Reads the stored pair again to prefill the dialog; with no stored user, the regional code
      // is offered instead.
      KeyValuePair<string, string> credenziali = dbAzioni.GetAuthMedico(medico.IdMw.IdStr);
      string user = credenziali.Key;
      if (string.IsNullOrEmpty(user))
        user = ((IPdsUser)medico).CodiceRegionale;

      using (frmCredenzialiCyvinia credWin = new frmCredenzialiCyvinia(user, credenziali.Value))
      if (credWin.ShowDialog() == DialogResult.OK) {
        username = credWin.Username;
        pwd = credWin.Pwd;

        //Controllo esito
        if (!string.IsNullOrEmpty(pwd)) {
          // The username is saved even if empty; Inizializza's second check still refuses such a
          // pair.
          dbAzioni.SetAuthMedico(medico.IdMw.IdStr, username, pwd);
          credenziali = new KeyValuePair<string, string>(username, pwd);
        }
      }

      return credenziali;

    }


    /// <summary>
    /// Returns the client's result pair as is; this class adds only the ready, fiscal code and id
    /// checks.
    /// </summary>
    public KeyValuePair<bool, string> SetPrestazioni(string codiceFiscale, string idPrestazione, DateTime dataCancellazione) {
      //Controllo esito inizializzazione
      if (!mIsInizializzato)
        throw new Exception("Il manager non è stato correttamente inizializzato.");

      //Controllo parametri
      if (string.IsNullOrEmpty(codiceFiscale))
        throw new Exception("Codice Fiscale Paziente errato.");

      // Id is required here, unlike the read operations, which take only a fiscal code.
      if (string.IsNullOrEmpty(idPrestazione))
        throw new Exception("Id prestazione non corretto.");

      //Log eventuale
      if (logger.IsDebugEnabled) {
        logger.Debug("Inizio chiamata SetPrestazioni");
        logger.Debug("Indirizzo : " + Indirizzo);
        logger.Debug("Codice Fiscale : " + codiceFiscale);
        logger.Debug("Id Prestazione : " + idPrestazione);
        // The date is formatted only for the log; the client receives the DateTime itself.
        logger.Debug("Data Cancellazione: " + dataCancellazione.ToString("dd/MM/yyyy"));
        logger.Debug("Fine chiamata SetPrestazioni");
      }


      return cliente.SetPrestazioni(Indirizzo, codiceFiscale, idPrestazione,dataCancellazione);

    }

    /// <summary>
    /// The start and end dates are not validated, so an inverted range is passed straight to the
    /// client.
    /// </summary>
    public List<Cyvinia.Strutture.PrestazioniCyvinia> GetPrestazioniRendicontabili(string codiceFiscale, DateTime dtInizio, DateTime dtFine) {
      //Controllo esito inizializzazione
      if (!mIsInizializzato)
        throw new Exception("Il manager non è stato correttamente inizializzato.");

      //Controllo parametri
      if (string.IsNullOrEmpty(codiceFiscale))
        throw new Exception("Codice Fiscale Paziente errato.");

      //Log eventuale
      if (logger.IsDebugEnabled) {
        logger.Debug("Inizio chiamata GetPrestazioniRendicontabili");
        logger.Debug("Indirizzo : " + Indirizzo);
        logger.Debug("Codice Fiscale : " + codiceFiscale);
        logger.Debug("Data Inizio: " + dtInizio.ToString("dd/MM/yyyy"));
        logger.Debug("Data Fine: " + dtFine.ToString("dd/MM/yyyy"));
        logger.Debug("Fine chiamata SetPrestazioni");
      }


      return cliente.GetPrestazioniRendicontabili(Indirizzo, codiceFiscale, dtInizio, dtFine);

    }

    /// <summary>
    /// Needs only the fiscal code; no date filter is applied here.
    /// </summary>
    public List<Cyvinia.Strutture.RiepilogoPrestazione> GetAllPrestazioni(string codiceFiscale) {
      //Controllo esito inizializzazione
      if (!mIsInizializzato)
        throw new Exception("Il manager non è stato correttamente inizializzato.");

      //Controllo parametri
      if (string.IsNullOrEmpty(codiceFiscale))
        throw new Exception("Codice Fiscale Paziente errato.");

      //Log eventuale
      if (logger.IsDebugEnabled) {
        logger.Debug("Inizio chiamata GetAllPrestazioni");
        logger.Debug("Indirizzo : " + Indirizzo);
        logger.Debug("Codice Fiscale : " + codiceFiscale);
        logger.Debug("Fine chiamata SetPrestazioni");
      }

      return cliente.GetAllPrestazioni(Indirizzo, codiceFiscale);
    }


    /// <summary>
    /// dataScarico is neither checked nor logged before being passed to GetPrest.
    /// </summary>
    public List<Cyvinia.Strutture.GetResultCyvinia> GetPrestazioniPaziente(string codiceFiscale, DateTime dataScarico) {
      //Controllo esito inizializzazione
      if (!mIsInizializzato)
        throw new Exception("Il manager non è stato correttamente inizializzato.");

      //Controllo parametri
      if (string.IsNullOrEmpty(codiceFiscale))
        throw new Exception("Codice Fiscale Paziente errato.");

      //Log eventuale
      if (logger.IsDebugEnabled) {
        logger.Debug("Inizio chiamata GetPrestazioni");
        logger.Debug("Indirizzo : " + Indirizzo);
        logger.Debug("Codice Fiscale : " + codiceFiscale);
        logger.Debug("Fine Chiamata GetPrestazioni");
      }

      return cliente.GetPrest(Indirizzo, codiceFiscale, dataScarico);

    }

    /// <summary>
    /// Same checks as SetPrestazioni; the client's boolean is returned directly.
    /// </summary>
    public bool DeletePrestazioni(string codiceFiscale, string idPrestazione, DateTime dataCancellazione) {
      //Controllo esito inizializzazione
      if (!mIsInizializzato)
        throw new Exception("Il manager non è stato correttamente inizializzato.");

      //Controllo parametri
      if (string.IsNullOrEmpty(codiceFiscale))
        throw new Exception("Codice Fiscale Paziente errato.");

      if (string.IsNullOrEmpty(idPrestazione))
        throw new Exception("Id prestazione non corretto.");

      //Log eventuale
      if (logger.IsDebugEnabled) {
        logger.Debug("Inizio chiamata DeletePrestazioni");
        logger.Debug("Indirizzo : " + Indirizzo);
        logger.Debug("Codice Fiscale : " + codiceFiscale);
        logger.Debug("Id Prestazione : " + idPrestazione);
        logger.Debug("Data Cancellazione: " + dataCancellazione.ToString("dd/MM/yyyy"));
        logger.Debug("Fine chiamata DeletePrestazioni");
      }


      return cliente.DeletePrestazioni(Indirizzo, codiceFiscale, idPrestazione, dataCancellazione);
    }

  }
}
