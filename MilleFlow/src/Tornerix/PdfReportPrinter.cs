/*
 * Builds patient-list PDF reports for the current doctor using a PDF library DLL loaded from the
 * startup folder. Each report is saved under a timestamped name in that folder and then opened
 * with the shell. Both report methods follow the same flow: load and unlock the library, then draw
 * a centred title, a doctor line, a period line and a boxed column header. After that they draw
 * one numbered row per patient and a numbered row per service or visit, moving to a new page with
 * a footer and a repeated header whenever a row passes the bottom margin. The doctor and the code
 * transcoder are set at construction and read on every call.
 */
namespace MilleFlow.Tornerix
{
    #region Using directives

    using Beans;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;

    #endregion Using directives

    /// <summary>
    /// Keeps no drawing state between calls; each report call creates its own library instance and
    /// document.
    /// </summary>
    public class PdfReportPrinter
    {
        /// <summary>
        /// The doctor whose name and codes head each report; the PPIP report also passes this
        /// doctor's ASL code and contract to the transcoder.
        /// </summary>
        private IUser _medico;

        /// <summary>
        /// Log4Net
        /// </summary>
        private ILog _log;

        /// <summary>
        /// Maps each service's own code to the value printed in the PPIP report's CODICE column;
        /// only that report uses it.
        /// </summary>
        private TornerixTranscoder _transTornerix;

        public PdfReportPrinter(IUser Medico, TornerixTranscoder _transTornerix)
        {
            _log = LogManager.GetLogger(typeof(PdfReportPrinter));
            _medico = Medico;
            this._transTornerix = _transTornerix;
        }

        /// <summary>
        /// Lists patients in the order of assistiti, each with their PPIP services; dpDataDa and
        /// dpDataA are only printed in the header and do not filter rows. Failures are logged and
        /// end the method without returning anything.
        /// </summary>
        public void Make_reportPPIP(List<Assistito59Bis> assistiti, String title, String startupPath,
            DateTime dpDataDa, DateTime dpDataA)
        {
            // The name changes only once per second, so two reports started within the same second
            // get the same path.
            string pathPdf = Path.Combine(startupPath, "Log_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf");

            // The DLL is expected in startupPath; if loading or unlocking fails, the method logs
            // and returns before any drawing, outside the try block below.
            DebenuPDFLibraryDLL1014.PDFLibrary p = new DebenuPDFLibraryDLL1014.PDFLibrary(Path.Combine(startupPath, "DebenuPDFLibraryDLL1014.dll"));
            if (p.LibraryLoaded())
            {
                p.UnlockKey("YOUR-PDF-LIBRARY-LICENSE-KEY");
                if (p.Unlocked() == 0)
                {
                    _log.Error("Unlock Error");
                    return;
                }
            }
            else
            {
                _log.Error("Library Non LOADED");
                return;
            }

            try
            {
                // Unlocked is checked again here; the else branch logs and saves nothing.
                if (p.Unlocked() == 1)
                {
                    p.SetPageSize("A4");
                    // The layout below treats y as growing down the page and uses pageHeight - 20
                    // as the bottom margin.
                    p.SetOrigin(1);
                    double pageWidth = p.PageWidth();
                    double pageHeight = p.PageHeight();
                    double y = 20;
                    double x = 12;

                    //titolo
                    String s = title;
                    p.DrawText((pageWidth - p.GetTextWidth(s)) / 2, y, s);

                    // 24 / 1.6 is a double division giving 15, so the title sits at y 20, the
                    // doctor line at 35, the period line at 50 and the header box at 60.
                    y = y + 24 / 1.6;

                    // The regional and ASL codes are joined with no separator between them.
                    s = "Medico: " + _medico.Cognome + " " + _medico.Nome +
                        " - RC: " + _medico.CodiceRegionale + _medico.CodiceAsl;

                    p.DrawText(x, y, s);
                    y = y + 24 / 1.6;

                    s = "Periodo: " + dpDataDa.ToString("dd/MM/yyyy") + " - " + dpDataA.ToString("dd/MM/yyyy");
                    p.DrawText(x, y, s);

                    y = y + 10;

                    p.SetTextSize(8);
                    // The header box runs from x 12 to 12 short of the right edge and is 15 high;
                    // the labels sit 8 below its top, at y 68, and the first data row follows at
                    // 83.
                    p.DrawBox(x, y, pageWidth - (x * 2), 24 / 1.6, 0);
                    y += 8;

                    // inc moves every column 10 to the right: surname at 25, name at 105, birth
                    // date at 185, tax code at 245, and the service columns at 340, 395, 500 and
                    // 530.
                    int inc = 10;
                    p.DrawText(15 + inc, y, "COGNOME");
                    p.DrawText(95 + inc, y, "NOME");
                    p.DrawText(175 + inc, y, "DATA NASCITA");
                    p.DrawText(235 + inc, y, "CODICE FISCALE");

                    p.DrawText(320 + inc + 10, y, "DATA");
                    p.DrawText(375 + inc + 10, y, "PRESTAZIONE");
                    p.DrawText(480 + inc + 10, y, "CODICE");
                    p.DrawText(510 + inc + 10, y, "STATO");

                    y += 24 / 1.6;
                    p.SetTextSize(7);
                    // i numbers patients from 1, right-aligned in three characters, so 7 prints as
                    // "  7.".
                    int i = 0;
                    foreach (Assistito59Bis ass in assistiti)
                    {
                        // Reset for each patient; it becomes true once this patient's services
                        // have crossed onto a new page, so every later service row on that page
                        // repeats the patient's identity columns.
                        bool almenoUnaPagina = false;
                        i++;
                        p.DrawText(13, y, i.ToString().PadLeft(3) + ".");
                        p.DrawText(15 + inc, y, ass.Cognome);
                        p.DrawText(95 + inc, y, ass.Nome);
                        if (ass.DataNascita.HasValue)
                        {
                            p.DrawText(175 + inc, y, ass.DataNascita.Value.ToString("dd/MM/yyyy"));
                        }

                        p.DrawText(235 + inc, y, ass.CodiceFiscale);
                        // j numbers the services within one patient and restarts at 1 for each
                        // patient.
                        int j = 0;
                        // A patient with no entries still takes one 10-unit row; a null list skips
                        // the services.
                        if (ass.Ppips == null)
                        {
                            y += 10;
                            continue;
                        }
                        else if (ass.Ppips.Count == 0)
                        {
                            y += 10;
                        }
                        // The first service shares the patient's row; each later service gets its
                        // own 10-unit row, with the patient columns left blank unless a page break
                        // has occurred for this patient.
                        foreach (PPIP ppip in ass.Ppips)
                        {
                            j++;
                            if (almenoUnaPagina)
                            {
                                p.DrawText(13, y, i.ToString().PadLeft(3) + ".");
                                p.DrawText(15 + inc, y, ass.Cognome);
                                p.DrawText(95 + inc, y, ass.Nome);
                                if (ass.DataNascita.HasValue)
                                {
                                    p.DrawText(175 + inc, y, ass.DataNascita.Value.ToString("dd/MM/yyyy"));
                                }

                                p.DrawText(235 + inc, y, ass.CodiceFiscale);
                            }

                            // The service number sits 15 units left of the date column, at 325.
                            p.DrawText(320 + inc - 5, y, j.ToString().PadLeft(3) + ".");
                            p.DrawText(320 + inc + 10, y, ppip.DataEffettuazione.ToString("dd/MM/yyyy"));
                            p.DrawText(375 + inc + 10, y, ppip.NomePrestazione);
                            // If the transcoder throws, the exception is logged as a warning and
                            // the CODICE cell stays empty while the rest of the row is still
                            // drawn.
                            string codice = "";
                            try
                            {
                                codice = _transTornerix.GetCodicePPIP(ppip.Codice, _medico.CodiceAsl, _medico.Contratto).Code;
                            }
                            catch (Exception ex)
                            {
                                _log.Warn(this, ex);
                            }
                            p.DrawText(480 + inc + 10, y, codice);

                            // Replaces one character in Stato before drawing it; the change is
                            // written back to the PPIP object in the caller's list, not only to
                            // the printed text.
                            if (ppip.Stato.Contains("ᾀ"))
                            {
                                ppip.Stato = ppip.Stato.Replace("ᾀ", "Ê");
                            }
                            p.DrawText(510 + inc + 10, y, ppip.Stato);

                            y = y + 10;
                            // The check runs after each service row: once y passes pageHeight -
                            // 20, the current page gets its footer and drawing continues at the
                            // top of a fresh page.
                            if (y > pageHeight - 20)
                            {
                                p.DrawLine(x, pageHeight - 20, pageWidth - (x * 2), pageHeight - 20);
                                // PageCount is read before the new page is added, so it equals the
                                // number of the page being closed.
                                s = "Pagina n°" + p.PageCount().ToString();
                                p.DrawText((pageWidth - p.GetTextWidth(s)) / 2, pageHeight - 15, s);
                                // NewPage returns the new page's index, and SelectPage makes that
                                // page the target of later drawing; the origin is set again for it
                                // before the header is redrawn at y 20.
                                p.SelectPage(p.NewPage());
                                p.SetOrigin(1);
                                y = 20;

                                p.SetTextSize(8);
                                p.DrawBox(x, y, pageWidth - (x * 2), 24 / 1.6, 0);
                                y += 8;

                                p.DrawText(15 + inc, y, "COGNOME");
                                p.DrawText(95 + inc, y, "NOME");
                                p.DrawText(175 + inc, y, "DATA NASCITA");
                                p.DrawText(235 + inc, y, "CODICE FISCALE");

                                p.DrawText(320 + inc + 10, y, "DATA");
                                p.DrawText(375 + inc + 10, y, "PRESTAZIONE");
                                p.DrawText(480 + inc + 10, y, "CODICE");
                                p.DrawText(510 + inc + 10, y, "STATO");

                                y += 24 / 1.6;
                                p.SetTextSize(7);
                                almenoUnaPagina = true;
                            }
                        }
                    }

                    // The last page gets its footer here, because the loop only draws footers on
                    // pages it leaves.
                    p.DrawLine(x, pageHeight - 20, pageWidth - (x * 2), pageHeight - 20);
                    s = "Pagina n°" + p.PageCount().ToString();
                    p.DrawText((pageWidth - p.GetTextWidth(s)) / 2, pageHeight - 15, s);

                    // Saving happens only after the whole document is drawn; any exception before
                    // this point is caught below, and no file is written.
                    p.SaveToFile(pathPdf);

                    // Opens the saved PDF with the shell's default handler for .pdf files.
                    Process.Start(pathPdf);
                }
                else
                {
                    _log.Error("No Valid Key");
                }
            }
            catch (Exception e1)
            {
                // Only the exception message is logged, without the stack trace.
                _log.Error(e1.Message);
            }
        }

        /// <summary>
        /// Follows the same flow and layout as Make_reportPPIP but lists each patient's visits with
        /// a note column, in place of the service code and status, and makes no code lookup.
        /// </summary>
        public void Make_report_Accessi_Dom(List<Assistito59Bis> assistiti, String title, String startupPath,
            DateTime dpDataDa, DateTime dpDataA)
        {
            string pathPdf = Path.Combine(startupPath, "Log_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf");

            DebenuPDFLibraryDLL1014.PDFLibrary p = new DebenuPDFLibraryDLL1014.PDFLibrary(Path.Combine(startupPath, "DebenuPDFLibraryDLL1014.dll"));
            if (p.LibraryLoaded())
            {
                p.UnlockKey("YOUR-PDF-LIBRARY-LICENSE-KEY");
                if (p.Unlocked() == 0)
                {
                    _log.Error("Unlock Error");
                    return;
                }
            }
            else
            {
                _log.Error("Library Non LOADED");
                return;
            }

            try
            {
                if (p.Unlocked() == 1)
                {
                    p.SetPageSize("A4");
                    p.SetOrigin(1);
                    double pageWidth = p.PageWidth();
                    double pageHeight = p.PageHeight();
                    double y = 20;
                    double x = 12;

                    //titolo
                    String s = title;
                    p.DrawText((pageWidth - p.GetTextWidth(s)) / 2, y, s);

                    y = y + 24 / 1.6;

                    // Adds the district code to the joined codes, again with no separators.
                    s = "Medico: " + _medico.Cognome + " " + _medico.Nome +
                        " - Ana: " + _medico.CodiceRegionale + _medico.CodiceAsl + _medico.CodiceDistretto;

                    p.DrawText(x, y, s);
                    y = y + 24 / 1.6;

                    s = "Periodo: " + dpDataDa.ToString("dd/MM/yyyy") + " a " + dpDataA.ToString("dd/MM/yyyy");
                    p.DrawText(x, y, s);

                    y = y + 10;

                    p.SetTextSize(8);
                    p.DrawBox(x, y, pageWidth - (x * 2), 24 / 1.6, 0);
                    y += 8;

                    int inc = 10;
                    p.DrawText(15 + inc, y, "Cognome");
                    p.DrawText(95 + inc, y, "Nome");
                    p.DrawText(175 + inc, y, "Data Nascita");
                    p.DrawText(235 + inc, y, "aCodice Fiscale");

                    p.DrawText(320 + inc + 10, y, "Data");
                    p.DrawText(375 + inc + 10, y, "Prestazione");
                    p.DrawText(480 + inc + 10, y, "Note");

                    y += 24 / 1.6;
                    p.SetTextSize(7);
                    int i = 0;
                    foreach (Assistito59Bis ass in assistiti)
                    {
                        // Plays the same role as almenoUnaPagina in the PPIP report: identity
                        // columns are repeated on service rows only after a page break within this
                        // patient.
                        bool almenoUnaVisita = false;
                        i++;
                        p.DrawText(13, y, i.ToString().PadLeft(3) + ".");
                        p.DrawText(15 + inc, y, ass.Cognome);
                        p.DrawText(95 + inc, y, ass.Nome);
                        if (ass.DataNascita.HasValue)
                        {
                            p.DrawText(175 + inc, y, ass.DataNascita.Value.ToString("dd/MM/yyyy"));
                        }

                        p.DrawText(235 + inc, y, ass.CodiceFiscale);
                        int j = 0;
                        // A null Visite list takes one row and skips the visits.
                        if (ass.Visite == null)
                        {
                            y += 10;
                            continue;
                        }
                        else if (ass.Visite.Count == 0)
                        {
                            y += 10;
                        }
                        foreach (Visita vis in ass.Visite)
                        {
                            j++;
                            if (almenoUnaVisita)
                            {
                                p.DrawText(13, y, i.ToString().PadLeft(3) + ".");
                                p.DrawText(15 + inc, y, ass.Cognome);
                                p.DrawText(95 + inc, y, ass.Nome);
                                if (ass.DataNascita.HasValue)
                                {
                                    p.DrawText(175 + inc, y, ass.DataNascita.Value.ToString("dd/MM/yyyy"));
                                }

                                p.DrawText(235 + inc, y, ass.CodiceFiscale);
                            }

                            p.DrawText(320 + inc - 5, y, j.ToString().PadLeft(3) + ".");
                            p.DrawText(320 + inc + 10, y, vis.DataEffettuazione.ToString("dd/MM/yyyy"));
                            p.DrawText(375 + inc + 10, y, vis.NomePrestazione);
                            // Replaces one character in Nota before drawing it; the changed text
                            // stays in the Visita object.
                            if (vis.Nota.Contains("ᾀ"))
                            {
                                vis.Nota = vis.Nota.Replace("ᾀ", "i");
                            }

                            p.DrawText(480 + inc + 10, y, vis.Nota);

                            y = y + 10;
                            // Same page-break step as in the PPIP report, with a NOTA column in
                            // the repeated header.
                            if (y > pageHeight - 20)
                            {
                                p.DrawLine(x, pageHeight - 20, pageWidth - (x * 2), pageHeight - 20);
                                s = "Pagina n°" + p.PageCount().ToString();
                                p.DrawText((pageWidth - p.GetTextWidth(s)) / 2, pageHeight - 15, s);
                                p.SelectPage(p.NewPage());
                                p.SetOrigin(1);
                                y = 20;

                                p.SetTextSize(8);
                                p.DrawBox(x, y, pageWidth - (x * 2), 24 / 1.6, 0);
                                y += 8;

                                p.DrawText(15 + inc, y, "COGNOME");
                                p.DrawText(95 + inc, y, "NOME");
                                p.DrawText(175 + inc, y, "DATA NASCITA");
                                p.DrawText(235 + inc, y, "CODICE FISCALE");

                                p.DrawText(320 + inc + 10, y, "DATA");
                                p.DrawText(375 + inc + 10, y, "PRESTAZIONE");
                                p.DrawText(480 + inc + 10, y, "NOTA");

                                y += 24 / 1.6;
                                p.SetTextSize(7);
                                almenoUnaVisita = true;
                            }
                        }
                    }

                    // Footer for the last page, which the loop never closes.
                    p.DrawLine(x, pageHeight - 20, pageWidth - (x * 2), pageHeight - 20);
                    s = "Pagina n°" + p.PageCount().ToString();
                    p.DrawText((pageWidth - p.GetTextWidth(s)) / 2, pageHeight - 15, s);

                    p.SaveToFile(pathPdf);

                    Process.Start(pathPdf);
                }
                else
                {
                    _log.Error("No Valid Key");
                }
            }
            catch (Exception e1)
            {
                _log.Error(e1.Message);
            }
        }
    }
}
