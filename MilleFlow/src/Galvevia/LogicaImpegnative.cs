/*
 * Builds per-doctor prescription summaries for a date range by reading impegnative, therapies,
 * patients and problems through MilleBridge adapters. GetImpegnative loads the doctor's SSR
 * impegnative, sorts them, and turns each eligible row into a PanoramicaParziale, giving one inner
 * list per impegnativa. GetPanoramiche takes that nested list and folds each inner list into
 * Panoramica records, each holding up to two drugs. Patient lookups are cached per instance in
 * cachePazienti across calls. Nearly every failure is logged and skipped rather than thrown, so
 * callers get partial or empty results instead of exceptions.
 */
using System;
using System.Collections.Generic;

namespace MilleFlow.Galvevia
{
    public class LogicaImpegnative
    {
        private MilleBridge.Adapter.Interface.IImpegnativaAdapter<Beans.Impegnativa> impegnativaAdapter;
        private MilleBridge.Adapter.Interface.ITerapiaAdapter<Beans.Terapia> terapiaAdapter;
        private MilleBridge.Adapter.Interface.IPatientAdapter<Beans.Interface.IPazienteBase> pazienteBaseAdapter;
        private MilleBridge.Adapter.Interface.IProblemaPrescrAdapter<Beans.Problema> problemaAdapter;

        /// <summary>
        /// Patient cache keyed by the patient's IdStr, filled lazily by getPaziente and never
        /// cleared, so it lives as long as this instance.
        /// </summary>
        private Dictionary<String, Beans.Interface.IPazienteBase> cachePazienti;

        private log4net.ILog logger;

        /// <summary>
        /// All four adapters share one set of connection parameters, parsed once from the Mille
        /// connection string.
        /// </summary>
        public LogicaImpegnative()
        {
            logger = log4net.LogManager.GetLogger(typeof(WMain));

            Utility.DBConnectionParams c = Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString());
            impegnativaAdapter = new MilleBridge.Adapter.ImpegnativaAdapter(c);
            terapiaAdapter = new MilleBridge.Adapter.TerapiaAdapter(c);
            pazienteBaseAdapter = new MilleBridge.Adapter.PazienteBaseAdapter(c);
            problemaAdapter = new MilleBridge.Adapter.ProblemaPrescrAdapter(c);

            cachePazienti = new Dictionary<string, Beans.Interface.IPazienteBase>();
        }

        /// <summary>
        /// Returns the cached patient when present; otherwise it queries the adapter and stores the
        /// result. If the adapter throws, the error is logged, null is returned and nothing is
        /// cached, so a later call retries the query.
        /// </summary>
        private Beans.Interface.IPazienteBase getPaziente(String idMw)
        {
            try
            {
                if (cachePazienti.ContainsKey(idMw))
                    return cachePazienti[idMw];
                Beans.Interface.IPazienteBase retVal = pazienteBaseAdapter.GetPatientFromId(idMw);
                // The result is stored even when it is null, so a missing patient is not queried
                // again. The ContainsKey check above keeps Add from throwing on a duplicate key.
                cachePazienti.Add(idMw, retVal);
                return retVal;
            }
            catch (Exception e)
            {
                logger.Error(e);

                return null;
            }
        }

        /// <summary>
        /// Pairs consecutive partials into one Panoramica. The first partial builds the record, the
        /// next fills the Secondo fields while SecondoCodiceMinsan is empty, and the one after that
        /// flushes the record and starts a new one. For example, five partials give three records:
        /// 1+2, 3+4 and 5 alone. A partial with an empty CodiceMinsan leaves the second slot empty,
        /// so the following partial fills that slot again. A null input yields an empty list.
        /// </summary>
        private List<StruttureDati.Panoramica> creaPanoramica(List<StruttureDati.PanoramicaParziale> parziali)
        {
            List<StruttureDati.Panoramica> retValue = new List<StruttureDati.Panoramica>();
            if (parziali == null) return retValue;

            StruttureDati.Panoramica panoramica = null;

            foreach (StruttureDati.PanoramicaParziale parziale in parziali)
            {
                try
                {
                    if (panoramica == null)
                    {
                        panoramica = new StruttureDati.Panoramica(parziale);
                    }
                    else if (String.IsNullOrEmpty(panoramica.SecondoCodiceMinsan))
                    {
                        panoramica.SecondoCodiceMinsan = parziale.CodiceMinsan;
                        panoramica.SecondoIcd9Problema = parziale.Icd9Problema;
                        panoramica.SecondoNumeroPezzi = parziale.NumeroPezzi;
                        panoramica.SecondoSuggerita = parziale.Suggerita;
                    }
                    else
                    {
                        // The current record already holds two drugs, so it is emitted and this
                        // partial starts the next record.
                        retValue.Add(panoramica);
                        panoramica = new StruttureDati.Panoramica(parziale);
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            }

            // Flushes the last record, which may hold only one drug.
            if (panoramica != null)
            {
                retValue.Add(panoramica);
            }
            return retValue;
        }

        /// <summary>
        /// Returns one inner list for each impegnativa that has a non-null ListaIdDettagli. An
        /// inner list can be empty when every row is skipped. If the query or the loop throws, the
        /// outer catch logs the error and returns whatever lists were built so far.
        /// </summary>
        public List<List<StruttureDati.PanoramicaParziale>> GetImpegnative(Beans.IUser medico, DateTime inizio, DateTime fine)
        {
            List<List<StruttureDati.PanoramicaParziale>> retVal = new List<List<StruttureDati.PanoramicaParziale>>();

            try
            {
                // The query is limited to this doctor's IdMw and to impegnative of type SSR only,
                // between inizio and fine.
                List<Beans.Impegnativa> impegnative = impegnativaAdapter.GetImpegnative(null, inizio, null, fine, medico.IdMw.IdStr, true, null, false, false, false, true, false, new List<Beans.TipoImpegnativa>() { Beans.TipoImpegnativa.SSR });

                if (logger.IsDebugEnabled && impegnative != null)
                {
                    logger.Debug("Impegnative totali: " + impegnative.Count + "");
                }

                try
                {
                    // Orders by Data ascending and places null entries first. On equal dates,
                    // entries with a null patient id come first, then the rest in descending IdStr
                    // order, because the comparison runs p2 against p1. If impegnative is null,
                    // Sort throws, the error is logged here, and the foreach below then throws
                    // into the outer catch, so an empty result is returned.
                    impegnative.Sort(delegate (Beans.Impegnativa p1, Beans.Impegnativa p2)
                    {
                        if (p1 == null && p2 == null) 
                            return 0;
                        if (p1 == null)
                            return -1;
                        if (p2 == null)
                            return 1;

                        int val = p1.Data.CompareTo(p2.Data);
                        if (val == 0)
                        {
                            if (p1.IdPazienteMw == null && p2.IdPazienteMw == null) 
                                return 0;
                            if (p1.IdPazienteMw == null)
                                return -1;
                            if (p2.IdPazienteMw == null)
                                return 1;
                            return p2.IdPazienteMw.IdStr.CompareTo(p1.IdPazienteMw.IdStr);
                        }
                        return val;
                    });
                }
                catch (Exception eSort)
                {
                    // A sort failure is logged and processing continues with the list as it
                    // stands.
                    logger.Error(eSort);
                }


                if (logger.IsDebugEnabled)
                {
                    logger.Debug("IMPEGNATIVE:");
                }

                foreach (Beans.Impegnativa impegnativa in impegnative)
                {
                    try
                    {
                        if (impegnativa != null && impegnativa.ListaIdDettagli != null)
                        {
                            List<StruttureDati.PanoramicaParziale> parziales = new List<StruttureDati.PanoramicaParziale>();

                            foreach (Beans.RigaImpegnativa riga in impegnativa.ListaIdDettagli)
                            {
                                try
                                {

                                    // A row is skipped silently when the impegnativa has no
                                    // patient id or the row is null. Each further check below also
                                    // drops the row, logging only at debug level.
                                    if (impegnativa.IdPazienteMw != null && !String.IsNullOrEmpty(impegnativa.IdPazienteMw.IdStr) && riga != null)
                                    {
                                        Beans.Interface.IPazienteBase paziente = getPaziente(impegnativa.IdPazienteMw.IdStr);

                                        if (paziente != null && !String.IsNullOrEmpty(riga.IdPrescrizione))
                                        {

                                            // The terapia is looked up by the row's prescription
                                            // id within that patient.
                                            Beans.Terapia terapia = terapiaAdapter.GetTerapiaByID(riga.IdPrescrizione, impegnativa.IdPazienteMw.IdStr);

                                            if (terapia != null)
                                            {
                                                bool fascia_h = false;
                                                // Therapies whose Fascia is "H", compared
                                                // case-insensitively, produce no partial.
                                                if (!String.IsNullOrEmpty(terapia.Fascia) && terapia.Fascia.ToUpperInvariant() == "H")
                                                {
                                                    fascia_h = true;
                                                }

                                                if (!fascia_h)
                                                {

                                                    StruttureDati.PanoramicaParziale parziale = new StruttureDati.PanoramicaParziale();
                                                    if (paziente != null)
                                                    {
                                                        parziale.CodiceFiscalePaziente = paziente.CodiceFiscale;
                                                    }
                                                    if (terapia != null)
                                                    {
                                                        parziale.CodiceMinsan = terapia.CodiceMinsan;
                                                    }
                                                    // medico must also be an IPdsUser. Otherwise the
                                                    // cast throws, the row-level catch logs a warning,
                                                    // and every row of the impegnativa is dropped.
                                                    parziale.CodiceRegionaleMedico = ((Beans.IPdsUser)medico).CodiceRegionale;
                                                    parziale.DataPrescrizione = impegnativa.Data;
                                                    try
                                                    {
                                                        // The ICD9 lookup is attempted only for a non-empty
                                                        // IdProblema other than "-1" or "-999". A failed
                                                        // lookup is only a warning, and the partial is still
                                                        // added without Icd9Problema.
                                                        if (!String.IsNullOrEmpty(terapia.IdProblema) && terapia.IdProblema != "-1" && terapia.IdProblema != "-999")
                                                        {
                                                            Beans.Problema problema = problemaAdapter.GetProblemaByID(terapia.IdProblema, impegnativa.IdPazienteMw.IdStr);
                                                            if (problema != null)
                                                            {
                                                                parziale.Icd9Problema = problema.Icd9;
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ep)
                                                    {
                                                        logger.Warn("idProblema:");
                                                        logger.Warn(ep);
                                                    }
                                                    // The row's package count takes precedence, cast to
                                                    // int. The terapia's Quantita is used only when the
                                                    // row has no count.
                                                    if (riga.NumeroConfezioni.HasValue)
                                                    {
                                                        parziale.NumeroPezzi = (int)riga.NumeroConfezioni.Value;
                                                    }
                                                    else
                                                    {
                                                        parziale.NumeroPezzi = terapia.Quantita;
                                                    }

                                                    // Suggerita is set only for these two
                                                    // CodiceMwIndotto values and otherwise keeps the
                                                    // partial's default.
                                                    if ((terapia.CodiceMwIndotto == "-225253475") || (terapia.CodiceMwIndotto == "947"))
                                                    {
                                                        parziale.Suggerita = true;
                                                    }

                                                    parziale.TipoPrescrizione = "f";

                                                    parziales.Add(parziale);
                                                }
                                            }
                                            else
                                            {
                                                if (logger.IsDebugEnabled)
                                                {
                                                    logger.Debug("Prescrizione da impegnativa " + riga.IdPrescrizione + " NON trovato. " + riga.IdPrescrizione);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (logger.IsDebugEnabled)
                                            {
                                                if (String.IsNullOrEmpty(riga.IdPrescrizione))
                                                {
                                                    logger.Debug("Impegnativa o id paz mw null: " + impegnativa + " id prescrizione");
                                                }

                                                if (paziente == null)
                                                {
                                                    logger.Debug("paziente " + impegnativa.IdPazienteMw.IdStr);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    logger.Warn("Impegnativa");
                                    logger.Warn(e);
                                }
                            }
                            // Added even when empty, so the outer list keeps one entry per
                            // processed impegnativa.
                            retVal.Add(parziales);
                        }
                    }
                    catch (Exception ei)
                    {
                        logger.Warn("Impegnativa");
                        logger.Warn(ei);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            if (logger.IsDebugEnabled && retVal != null)
            {
                logger.Debug("Retvalpanoramiche:" + retVal.Count + "");
            }

            return retVal;
        }

        /// <summary>
        /// Each inner list is folded separately, so two drugs are never paired across different
        /// impegnative. An empty or null inner list contributes nothing. parziali itself must not
        /// be null, because the foreach would throw outside any catch.
        /// </summary>
        public List<StruttureDati.Panoramica> GetPanoramiche(List<List<StruttureDati.PanoramicaParziale>> parziali)
        {
            List<StruttureDati.Panoramica> retVal = new List<StruttureDati.Panoramica>();

            foreach (List<StruttureDati.PanoramicaParziale> panoramica in parziali)
            {
                List<StruttureDati.Panoramica> pan = creaPanoramica(panoramica);

                retVal.AddRange(pan);
            }

            return retVal;
        }
    }
}
