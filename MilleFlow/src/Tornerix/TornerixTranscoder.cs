/*
 * Loads the PIPP transcoding table once, in the constructor, and answers lookups against it for a
 * given ASL and contract type. GetCodicePPIP maps one input code to a PPIPCodes entry through
 * trovaCodificaTipizzata, while GetCodiciPPIP lists the input codes that have a non-empty mapping.
 * Both pick "clinica" entries for PDF contracts and "amministrativa" otherwise. Both catch errors
 * and log them, returning null or a possibly partial list instead of throwing.
 */
using MilleFlow.Tornerix.StruttureDati;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using log4net;

using Eu.Dedalus.MilleCommons.Beans;
namespace MilleFlow.Tornerix
{
    public class TornerixTranscoder
    {
        private readonly ILog _log;

        /// <summary>
        /// Stays null when the file is missing or unreadable, or deserializes to null; every lookup
        /// then returns null or an empty list.
        /// </summary>
        private TornerixTranscode _tornerixTranscode;

        /// <summary>
        /// The file path is resolved under the application base directory as
        /// config/MilleFlow/pippCodes.json. Any failure inside the try is logged rather than
        /// thrown.
        /// </summary>
        public TornerixTranscoder()
        {
            _log = LogManager.GetLogger(typeof(TornerixTranscoder));
            try
            {
                String sPath = AppDomain.CurrentDomain.BaseDirectory;
                sPath = Path.Combine(sPath, "config");
                sPath = Path.Combine(sPath, "MilleFlow");
                sPath = Path.Combine(sPath, "pippCodes.json");

                if (File.Exists(sPath))
                {
                    using (StreamReader s = new StreamReader(sPath))
                    {
                        String DecodedJson = s.ReadToEnd();
                        _tornerixTranscode = JsonConvert.DeserializeObject<TornerixTranscode>(DecodedJson);
                        // A null result is logged as an error whatever the info level, because the
                        // else branch tests only for null.
                        if (_log.IsInfoEnabled && _tornerixTranscode != null)
                        {
                            //aggiungo versione
                            _log.Info("json caricato versione:" + _tornerixTranscode.Versione);
                        }
                        else if (_tornerixTranscode == null)
                        {
                            _log.Error("Lettura json tacodifiche codifiche PIPP fallita");
                        }
                    }
                }
                else
                {
                    _log.Error("File tacodifiche codifiche PIPP non trovato");
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Returns null for an unknown ASL code, for a code absent from the chosen dictionary, for
        /// a missing table, or when no entry has the wanted type.
        /// </summary>
        public PPIPCodes GetCodicePPIP(String idMwPpip, String codiceASL, TipoContratto contratto)
        {
            PPIPCodes returnValue = null;
            try
            {
                //si presuppone che sia amministrativa per il MMG e clinica per il PDF
                String sType = "amministrativa";

                // Any contract other than PDF, whatever its value, searches for "amministrativa".
                if (contratto == TipoContratto.PDF)
                {
                    sType = "clinica";
                }

                if (_tornerixTranscode != null)
                {
                    if (codiceASL == "201")
                    {
                        returnValue = trovaCodificaTipizzata(_tornerixTranscode.Asl201, idMwPpip, sType);
                    }
                    else if (codiceASL == "202")
                    {
                        returnValue = trovaCodificaTipizzata(_tornerixTranscode.Asl202, idMwPpip, sType);
                    }
                    else if (codiceASL == "203")
                    {
                        returnValue = trovaCodificaTipizzata(_tornerixTranscode.Asl203, idMwPpip, sType);
                    }
                    else if (codiceASL == "001")
                    {
                        returnValue = trovaCodificaTipizzata(_tornerixTranscode.test, idMwPpip, sType);
                    }
                    else
                    {
                        //asl non implementata
                        _log.Error("ASL dell'utente (" + codiceASL + ") non implementata per il trascodificatore delle PIPP");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// A single candidate is returned whatever its type. With several, the loop does not stop
        /// at a match, so the last entry of the wanted type wins: entries [amministrativa A,
        /// clinica B, clinica C] searched for "clinica" give C. A null dictionary throws inside the
        /// try and yields null.
        /// </summary>
        private PPIPCodes trovaCodificaTipizzata(Dictionary<String, PPIPCodes[]> aslDictionary, String codiceInput, String tipoRicercato)
        {
            PPIPCodes returnValue = null;
            try
            {
                // ContainsKey throws on a null codiceInput; the catch logs it and the method
                // returns null.
                if (aslDictionary.ContainsKey(codiceInput))
                {
                    PPIPCodes[] findCodes = aslDictionary[codiceInput];
                    // An empty array matches neither branch and gives null.
                    if (findCodes.Length == 1)
                    {
                        returnValue = findCodes[0];
                    }
                    else if (findCodes.Length > 1)
                    {
                        foreach (PPIPCodes Code in findCodes)
                        {
                            if (Code.Type == tipoRicercato)
                            {
                                returnValue = Code;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Restituisce le PIPP che hanno una codifica non vuota per l'ASL richiesta
        /// </summary>
        public List<String> GetCodiciPPIP(String codiceASL, TipoContratto contratto)
        {
            List<String> returnValue = new List<string>();
            Dictionary<String, PPIPCodes[]> objASL = null;

            String tipoRicercato = "amministrativa";

            if (contratto == TipoContratto.PDF)
            {
                tipoRicercato = "clinica";
            }

            try
            {
                if (_tornerixTranscode != null)
                {
                    if (codiceASL == "201")
                    {
                        objASL = _tornerixTranscode.Asl201;
                    }
                    else if (codiceASL == "202")
                    {
                        objASL = _tornerixTranscode.Asl202;
                    }
                    else if (codiceASL == "203")
                    {
                        objASL = _tornerixTranscode.Asl203;
                    }
                    else if (codiceASL == "001")
                    {
                        objASL = _tornerixTranscode.test;
                    }
                    else
                    {
                        //asl non implementata
                        _log.Error("ASL dell'utente (" + codiceASL + ") non implementata per il trascodificatore delle PIPP");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            // When the ASL is unknown or the table is missing, objASL stays null and the empty
            // list is returned.
            if (objASL != null)
            {
                try
                {
                    // The list follows the dictionary's enumeration order. A single-entry key is
                    // listed if its Code is non-empty, whatever its type. A multi-entry key is
                    // added once per matching entry, so it can appear more than once. If an
                    // exception occurs mid-loop, the keys collected so far are kept.
                    foreach (KeyValuePair<string, PPIPCodes[]> Node in objASL)
                    {
                        if (Node.Value.Length == 1)
                        {
                            if (!String.IsNullOrEmpty(Node.Value[0].Code))
                            {
                                returnValue.Add(Node.Key);
                            }
                        }
                        else if (Node.Value.Length > 1)
                        {
                            foreach(PPIPCodes Code in Node.Value)
                            {
                                if (Code.Type == tipoRicercato && !String.IsNullOrEmpty(Code.Code))
                                {
                                    returnValue.Add(Node.Key);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);

                }
            }
            return returnValue;
        }
    }

}
