/*
 * Bridges a doctor's session to stored login options, prescription records and patient lookups,
 * all built in the constructor on one shared connection-parameter set. Prescription reads depend
 * on m_LstMedPrescrIds: InizializzaCodiciPPIP must run first for GetAllPpip to filter by those
 * codes, otherwise the query is unfiltered. GetPazientiPpip widens the date range, filters records
 * by their status text and groups them by patient id. SetElaborated writes a status back on a
 * record. Most methods log exceptions and return an empty, partial or null result instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MilleBridge;
using Beans;
using MilleBridge.Adapter.Interface;
using Utility;

namespace MilleFlow.Cyvinia
{
    public class CyviniaLogica
    {
        private log4net.ILog logger;
        private MilleDbStorage dbStorage = null;
        private IPpipPrescrAdapter<PPIP> m_PpipAdapter = null;
        private IPatientAdapter<IPaziente> m_PazienteAdapter = null;
        /// <summary>
        /// Stays null until InizializzaCodiciPPIP succeeds; null and empty both mean no code filter
        /// in GetAllPpip.
        /// </summary>
        private List<string> m_LstMedPrescrIds = null;

        public CyviniaLogica()
        {
            logger = log4net.LogManager.GetLogger(typeof(CyviniaLogica));
            DBConnectionParams cp = GenericUtils.GetParamsFromMillePs_dsn(GenericUtils.MilleDbCnnString());
            dbStorage = new MilleDbStorage(cp);
            m_PpipAdapter = new MilleBridge.Adapter.PpipPrescrAdapter(cp);
            m_PazienteAdapter = new MilleBridge.Adapter.PazienteAdapter(cp);
        }

        /// <summary>
        /// Returns (username, password); each is null when its option is missing or its read fails,
        /// and if an option appears more than once the last value wins.
        /// </summary>
        public KeyValuePair<string, string> GetAuthMedico(string idMedico)
        {
            string password = null;
            string username = null;
            try
            {
                List<MilleBridge.DBModel.user_opzioni> opzioni = dbStorage.GetGenericUserOpzioni(idMedico,
                    GenericUtils.DBCACHE);
                if (opzioni != null)
                {
                    foreach (MilleBridge.DBModel.user_opzioni opzione in opzioni)
                    {
                        if (opzione.opzione == CYVINIA.CYVINIA_PASSWORD_OPERATORE)
                        {
                            password = opzione.valore;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // Reads the options a second time in its own try, so a failure here still keeps the
            // password found above.
            try
            {
                List<MilleBridge.DBModel.user_opzioni> opzioni = dbStorage.GetGenericUserOpzioni(idMedico,
                    GenericUtils.DBCACHE);
                if (opzioni != null)
                {
                    foreach (MilleBridge.DBModel.user_opzioni opzione in opzioni)
                    {
                        if (opzione.opzione == CYVINIA.CYVINIA_USERNAME_OPERATORE)
                        {
                            username = opzione.valore;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return new KeyValuePair<string, string>(username, password);
        }

        /// <summary>
        /// Casts medicoLoggato to IPdsUser, so a user of another type throws, is logged, and leaves
        /// the previous code list in place.
        /// </summary>
        public void InizializzaCodiciPPIP(Beans.IUser medicoLoggato)
        {
            try
            {
                CyviniaTranscoder pTranscoder = new CyviniaTranscoder();
                m_LstMedPrescrIds = pTranscoder.GetCodiciPPIP(((Beans.IPdsUser)medicoLoggato).CodiceAsl, medicoLoggato.Contratto);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Both options are written together in one call; any failure is only logged, so callers
        /// get no signal.
        /// </summary>
        public void SetAuthMedico(string idMedico, string strUsername, string pwd)
        {
            try
            {
                List<KeyValuePair<string, string>> t = new List<KeyValuePair<string, string>>();
                KeyValuePair<string, string> pUser = new KeyValuePair<string, string>(CYVINIA.CYVINIA_USERNAME_OPERATORE, strUsername);
                t.Add(pUser);
                KeyValuePair<string, string> pPwd = new KeyValuePair<string, string>(CYVINIA.CYVINIA_PASSWORD_OPERATORE, pwd);
                t.Add(pPwd);
                dbStorage.SetUserOpzioni(idMedico, t);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private List<PPIP> GetAllPpip(string idMedico, DateTime dataInizio, DateTime dataFine)
        {
            List<PPIP> r = new List<PPIP>();
            try
            {
                // Null and empty lists lead to the same unfiltered query; only a non-empty list is
                // passed through as a filter.
                if (m_LstMedPrescrIds == null)
                {
                    r = m_PpipAdapter.GetPpip(null, idMedico, null, dataInizio, dataFine, null, null);
                }
                else if (m_LstMedPrescrIds.Count == 0)
                {
                    r = m_PpipAdapter.GetPpip(null, idMedico, null, dataInizio, dataFine, null, null);
                }
                else if (m_LstMedPrescrIds.Count > 0)
                {
                    r = m_PpipAdapter.GetPpip(null, idMedico, null, dataInizio, dataFine, m_LstMedPrescrIds, null);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // On an exception r is still the empty list created above.
            return r;
        }

        /// <summary>
        /// extract_opt 0 keeps records with empty Stato, 1 any non-empty Stato, 2 non-empty without
        /// "Errore bloccante", 3 non-empty without "Elaborazione Corretta"; any other value keeps
        /// all.
        /// </summary>
        public Dictionary<string, List<PPIP>> GetPazientiPpip(string idMedico, DateTime dataInizio, DateTime dataFine, int extract_opt)
        {
            Dictionary<string, List<PPIP>> r = new Dictionary<string, List<PPIP>>();
            try
            {
                // Adds one day at each end: a range from the 10th to the 12th queries the 9th
                // through the 13th.
                List<PPIP> allPpip = GetAllPpip(idMedico, dataInizio.AddDays(-1), dataFine.AddDays(1));
                
                foreach (PPIP ppip in allPpip)
                {
                    if (extract_opt == 0)
                    {
                        if (!string.IsNullOrEmpty(ppip.Stato))
                            continue;
                    }
                    else if (extract_opt == 1)
                    {
                        if (string.IsNullOrEmpty(ppip.Stato))
                            continue;
                    }
                    else if (extract_opt == 2)
                    {
                        if (string.IsNullOrEmpty(ppip.Stato))
                            continue;
                        else if (ppip.Stato.Contains("Errore bloccante"))
                            continue;
                    }
                    else if (extract_opt == 3)
                    {
                        if (string.IsNullOrEmpty(ppip.Stato))
                            continue;
                        else if (ppip.Stato.Contains("Elaborazione Corretta"))
                            continue;
                    }
                    // Groups by IdPaziente.IdStr; a patient with three matching records gets one
                    // key holding a three-item list.
                    if (r.ContainsKey(ppip.IdPaziente.IdStr))
                    {
                        r[ppip.IdPaziente.IdStr].Add(ppip);
                    }
                    else
                    {
                        r.Add(ppip.IdPaziente.IdStr, new List<PPIP>());
                        r[ppip.IdPaziente.IdStr].Add(ppip);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return r;
        }

        /// <summary>
        /// Null or empty input returns an empty list without querying; every result is cast
        /// directly to Paziente, so a different IPaziente type throws.
        /// </summary>
        internal List<Paziente> CleanPazCorrettiCanBeSearched(List<string> cfPazCorretti)
        {
            if (cfPazCorretti == null)
                return new List<Paziente>();
            if (cfPazCorretti.Count == 0)
                return new List<Paziente>();

            List<IPaziente> AllPaz = m_PazienteAdapter.GetPatientFromIdLst(cfPazCorretti);
            return AllPaz.ConvertAll(paz => (Paziente)paz);
        }

        /// <summary>
        /// Mutates the caller's record before saving it as a one-item list.
        /// </summary>
        internal void SetElaborated(PPIP ppip, string message)
        {
            ppip.Stato = message;
            m_PpipAdapter.Insert(new List<PPIP>(new PPIP[] { ppip }), false);
        }

        internal List<Paziente> SearchPatient(string userId, string strCognome, string strNome, string strCF)
        {
            // Without a fiscal code it searches by surname and name, and an `as` cast turns any
            // non-Paziente result into a null entry.
            if (string.IsNullOrEmpty(strCF))
            {
                List<Paziente> patients = new List<Paziente>();
                foreach (IPaziente paziente in m_PazienteAdapter.SearchPatient(strCognome, strNome,
                    -1, false, false, userId))
                {
                    patients.Add(paziente as Paziente);
                }
                return patients;
            }
            else
            {
                // A fiscal-code lookup that finds nothing returns null, not an empty list, so
                // callers must check for null.
                Paziente p = m_PazienteAdapter.GetPatientFromCF(userId, strCF) as Paziente;
                if (p != null)
                    return new List<Paziente>(new Paziente[] { p });
                else
                    return null;
            }
        }

        internal IPaziente GetPaziente(string idPaziente)
        {
            return m_PazienteAdapter.GetPatientFromId(idPaziente);
        }

        internal IPaziente GetRandomValidPatient(string idMedico)
        {
            // This check is outside the try, so the exception reaches the caller instead of being
            // logged.
            if (string.IsNullOrEmpty(idMedico))
                throw new Exception("idMedico non valido");

            IPaziente pSelected = null;

            try
            {
                List<IPaziente> pz = m_PazienteAdapter.GetPatientFromIdUser(idMedico, DateTime.Now);
                if (pz != null && pz.Count > 0)
                {
                    // Only SSN-convention patients with a non-empty fiscal code are candidates.
                    List<IPaziente> validi = pz.FindAll(paz => paz.TipoConvenzione == Convenzione.SSN && !string.IsNullOrEmpty(paz.CodiceFiscale));
                    if (validi.Count > 0)
                    {
                        //selezione random for test
                        int random = (new Random()).Next(0, validi.Count);
                        // Next's upper bound is exclusive: with 3 candidates the index is 0, 1 or
                        // 2.
                        pSelected = validi[random];
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            // Null when there are no candidates or the lookup failed.
            return pSelected;
        }
    }
}
