/*
 * Loads a code table from a JSON file beside the application once, at construction, and answers
 * lookups against it by ASL code, identifier and contract type. The constructor fills
 * cyvinia_trans, which both public methods read. If the file is missing or does not parse, the
 * field stays null, so GetCodicePPIP returns null and GetCodiciPPIP returns an empty list. Both
 * public methods choose a table the same way, and a test environment reported by
 * CyviniaUtils.IsTest overrides the ASL code. Errors are logged rather than thrown, so callers see
 * failures only as null or missing results.
 */
using Eu.Dedalus.MilleCommons.Beans;
using log4net;
using MilleFlow.Cyvinia.Strutture;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MilleFlow.Cyvinia
{
    public class CyviniaTranscoder
    {

        private ILog Logger; 
        /// <summary>
        /// Code table shared by both lookup methods; it is null until the constructor loads it and
        /// stays null after any load failure.
        /// </summary>
        private CyviniaTranscode cyvinia_trans = null;

        public CyviniaTranscoder()
        {
            Logger = LogManager.GetLogger(typeof(CyviniaTranscoder));
            try
            {
                // The path resolves to BaseDirectory\Cyvinia\Cyvinia\trans.json. The folder name
                // appears twice on purpose, so the two Combine calls for it must both stay.
                var basedir = AppDomain.CurrentDomain.BaseDirectory;
                basedir = Path.Combine(basedir, "Cyvinia");
                basedir = Path.Combine(basedir, "Cyvinia");
                basedir = Path.Combine(basedir, "trans.json");
                // A missing file is only logged, so the object is still built and every lookup
                // then finds no table.
                if (File.Exists(basedir))
                {
                    using (StreamReader sr = new StreamReader(basedir))
                    {
                        var txt = sr.ReadToEnd();
                        cyvinia_trans = JsonConvert.DeserializeObject<CyviniaTranscode>(txt);
                        // A null result, as from a file holding just the JSON literal null, is
                        // logged as an error whatever the log level.
                        if (Logger.IsInfoEnabled && cyvinia_trans != null)
                        {
                            Logger.Info("Versione codici: "+ cyvinia_trans.Versione);
                        }
                        else if(cyvinia_trans == null)
                        {
                            Logger.Error("Errore caricamento codici");
                        }
                    }
                }
                else
                {
                    Logger.Error("File non presente");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Returns the entry for idMwPpip in the table chosen by codiceASL. It returns null when no
        /// table is loaded, the ASL code is unknown or the identifier has no entry; the contract
        /// decides which entry wins when there are several.
        /// </summary>
        public SPICodes GetCodicePPIP(string idMwPpip, string codiceASL, TipoContratto contratto )
        {
            SPICodes codes= null;
            try
            {
                // The tag is "PSPI" for private contracts and "SPI" for any other contract value,
                // and it matters only for identifiers with more than one entry.
                String type = "SPI";
                if (contratto == TipoContratto.Privato)
                {
                    type = "PSPI";
                }
                if (this.cyvinia_trans != null )
                {
                    // In the test environment codiceASL is ignored and the test table is always
                    // used.
                    if (CyviniaUtils.IsTest() )
                    {
                        
                        codes = FindSPICodes(this.cyvinia_trans.test, idMwPpip, type);
                    }
                    else
                    {
                        switch (codiceASL)
                        {
                            case "213":
                                codes = FindSPICodes(this.cyvinia_trans.Asl213, idMwPpip, type);
                                break;
                            case "301":
                                codes = FindSPICodes(this.cyvinia_trans.Asl301, idMwPpip, type);
                                break;
                            case "212":
                                codes = FindSPICodes(this.cyvinia_trans.Asl212, idMwPpip, type);
                                break;
                            case "210":
                                codes = FindSPICodes(this.cyvinia_trans.Asl210, idMwPpip, type);
                                break;
                            case "211":
                                codes = FindSPICodes(this.cyvinia_trans.Asl211, idMwPpip, type);
                                break;
                            case "208":
                                codes = FindSPICodes(this.cyvinia_trans.Asl208, idMwPpip, type);
                                break;
                            case "203":
                                codes = FindSPICodes(this.cyvinia_trans.Asl203, idMwPpip, type);
                                break;
                            case "204":
                                codes = FindSPICodes(this.cyvinia_trans.Asl204, idMwPpip, type);
                                break;
                            case "205":
                                codes = FindSPICodes(this.cyvinia_trans.Asl205, idMwPpip, type);
                                break;
                            case "206":
                                codes = FindSPICodes(this.cyvinia_trans.Asl206, idMwPpip, type);
                                break;
                            case "207":
                                codes = FindSPICodes(this.cyvinia_trans.Asl207, idMwPpip, type);
                                break;
                            case "209":
                                codes = FindSPICodes(this.cyvinia_trans.Asl209, idMwPpip, type);
                                break;
                            // The literal "ASL_TEST" also selects the test table outside the test
                            // environment.
                            case "ASL_TEST":
                                codes = FindSPICodes(this.cyvinia_trans.test, idMwPpip, type);
                                break;
                            // An unknown code, null included, is logged and leaves codes null.
                            default:
                                Logger.Error("Unrecognized ASL" + codiceASL);
                                break;
                        }
                    }
                    
                }

            }
            catch(Exception e) 
            {
                this.Logger.Error(e);
            }
            return codes;
        }

        /// <summary>
        /// Picks one entry for idMwPpip from a table. A single entry is returned whatever its Type.
        /// With several, the last one whose Type equals the tag wins, because the loop does not
        /// stop at a match. Example: entries typed SPI then PSPI with tag "PSPI" give the second.
        /// No match, a missing key or an empty array gives null.
        /// </summary>
        private SPICodes FindSPICodes(Dictionary<string, SPICodes[]> path, string idMwPpip, string type)
        {
            SPICodes codes = null;
            // A null table makes ContainsKey throw, which is caught and logged, so null is
            // returned.
            try
            {
                if (path.ContainsKey(idMwPpip))
                {
                    SPICodes[] entries = path[idMwPpip];
                    if (entries.Length == 1)
                    {
                        codes = entries[0];
                    }
                    else if (entries.Length > 1)
                    {
                        foreach (SPICodes entry in entries)
                        {
                            if (entry.Type == type)
                            {
                                codes = entry;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            return codes;
        }

        /// <summary>
        /// Lists the identifiers in the chosen table that have a usable entry, meaning one with a
        /// non-empty Id or Spi. It selects the table and tag the same way as GetCodicePPIP, and the
        /// list is empty, never null, when nothing is found.
        /// </summary>
        public List<string> GetCodiciPPIP(string codiceASL, TipoContratto contratto)
        {
            List<string> listString = new List<string>();
            Dictionary<string, SPICodes[]> asl = null;
            String type = "SPI";
            if (contratto == TipoContratto.Privato)
            {
                type = "PSPI";
            }
            try
            {
                if (this.cyvinia_trans != null)
                {
                    if (CyviniaUtils.IsTest())
                    {
                        asl = this.cyvinia_trans.test;
                    }
                    else
                    {
                        switch (codiceASL)
                        {
                            case "213":
                                asl = this.cyvinia_trans.Asl213;
                                break;
                            case "301":
                                asl = this.cyvinia_trans.Asl301;
                                break;
                            case "212":
                                asl = this.cyvinia_trans.Asl212;
                                break;
                            case "210":
                                asl = this.cyvinia_trans.Asl210;
                                break;
                            case "211":
                                asl = this.cyvinia_trans.Asl211;
                                break;
                            case "208":
                                asl = this.cyvinia_trans.Asl208;
                                break;
                            case "203":
                                asl = this.cyvinia_trans.Asl203;
                                break;
                            case "204":
                                asl = this.cyvinia_trans.Asl204;
                                break;
                            case "205":
                                asl = this.cyvinia_trans.Asl205;
                                break;
                            case "206":
                                asl = this.cyvinia_trans.Asl206;
                                break;
                            case "207":
                                asl = this.cyvinia_trans.Asl207;
                                break;
                            case "209":
                                asl = this.cyvinia_trans.Asl209;
                                break;
                            case "ASL_TEST":
                                asl = this.cyvinia_trans.test;
                                break;
                            default:
                                Logger.Error("Unrecognized ASL" + codiceASL);
                                break;
                        }
                    }

                }

            }
            catch (Exception e)
            {
                this.Logger.Error(e);
            }
            // asl stays null for an unloaded table or an unknown ASL code, so the empty list is
            // returned.
            if(asl != null)
            {
                try
                {
                    foreach (KeyValuePair<string, SPICodes[]> v in asl)
                    {
                        // As in FindSPICodes, a lone entry counts regardless of its Type.
                        if (v.Value.Length == 1)
                        {
                            if(!String.IsNullOrEmpty(v.Value[0].Id) || !String.IsNullOrEmpty(v.Value[0].Spi) )
                            {
                                 listString.Add(v.Key);
                            }
                        }
                        else if (v.Value.Length > 1)
                        {
                            // Each matching entry with an Id or Spi adds the key, so an identifier
                            // with two such entries of the same type appears twice.
                            foreach (SPICodes entry in v.Value)
                            {
                                if (entry.Type == type)
                                {
                                    if (!String.IsNullOrEmpty(entry.Id) || !String.IsNullOrEmpty(entry.Spi))
                                    {
                                        listString.Add(v.Key);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
            return listString;
        }

    }
}
