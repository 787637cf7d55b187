/*
 * Renders a list of Assistito59Bis patients as a paginated PDF table with the Debenu PDF library,
 * which is loaded from "libs" under the startup path. The file is saved under "Reports" with a
 * timestamp name and then opened. Both public methods follow the same steps: load and unlock the
 * library, then draw a header with the title, the operator data from the IUser given to the
 * constructor, and the date range. Each patient entry then gets one row, while a running Y cursor
 * moves down and a new page with the column header starts whenever Y passes the bottom margin.
 * Make_reportPPIP lists PPIP entries on A4, with a code mapped per contract type.
 * Make_report_Accessi_Dom lists visits with notes on A3. Errors are logged, never thrown to the
 * caller.
 */
namespace MilleFlow.Galvevia {
    using System;
    using System.IO;
    using MilleFlow.Galvevia.StruttureDati;
    using System.Collections.Generic;
    using Eu.Dedalus.MilleCommons.Beans;
    using Utility;
    using Beans;
    using log4net;

    public class PdfReportPrinter {
        /// <summary>
        /// Operator whose name and codes fill the report header and whose Contratto selects the
        /// PPIP code mapping.
        /// </summary>
        private IUser medico;
        private ILog logger;

        public PdfReportPrinter(IUser Medico) {
            logger = LogManager.GetLogger(typeof(PdfReportPrinter));
            this.medico = Medico;
        }

        /// <summary>
        /// Writes one row per PPIP entry of each patient. The patient columns are drawn on the
        /// first row and again on rows that follow a page break. The dates are only printed in the
        /// header, not used to filter.
        /// </summary>
        public void Make_reportPPIP(List<Assistito59Bis> assistiti, string title, string startupPath, DateTime dpDataDa, DateTime dpDataA) {
            // The name has one-second resolution, e.g. Reports\20240131_142530.pdf style, so each
            // call within a different second gets its own file.
            string fileName = Path.Combine(startupPath, "Reports\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".pdf");
            DebenuPDFLibraryDLL1014.PDFLibrary p = new DebenuPDFLibraryDLL1014.PDFLibrary(Path.Combine(startupPath, "libs\\DebenuPDFLibraryDLL1014.dll"));
            // Drawing is only attempted when the DLL loaded and the unlock succeeded. Otherwise
            // the method logs and returns without creating a file.
            if (p.LibraryLoaded()) {
                p.UnlockKey("YOUR-PDF-LIBRARY-LICENSE-KEY");
                if (p.Unlocked() == 0) {
                    logger.Error("Failed to unlock DebenuPDFLibraryDLL1014.dll");
                    return;
                }
            } else {
                logger.Error("Failed to load DebenuPDFLibraryDLL1014.dll");
                return;
            }

            try {
                if (p.Unlocked() == 1) {
                    p.SetPageSize("A4");
                    // Origin 1 puts (0,0) at the top left, so Y grows downward and "Y > pH - 20"
                    // means the cursor has reached the bottom margin.
                    p.SetOrigin(1); //Top left
                    double pW = p.PageWidth();
                    double pH = p.PageHeight();
                    // Y cursor trace for the first page: title at 20, operator line at 35, date
                    // range at 50, header box top at 60, labels at 68, first data row at 83.
                    double Y = 20;
                    double X = 12;
                    string str = title;
                    p.DrawText((pW - p.GetTextWidth(str)) / 2, Y, str); Y = Y + 15;
                    str = "Operatore " + medico.Cognome + " " + medico.Nome + "-" + medico.CodiceRegionale;
                    str = str + "-" + medico.CodiceAsl + "-" + medico.CodiceDistretto;
                    p.DrawText(X, Y, str); Y = Y + 15;
                    str = "dalla data " + dpDataDa.ToString("dd/MM/yyyy") + " alla data " + dpDataA.ToString("dd/MM/yyyy");
                    p.DrawText(X, Y, str); Y = Y + 10;
                    p.SetTextSize(8);
                    p.DrawBox(X, Y, pW - X * 2, 15, 0); Y = Y + 8;
                    // Column x positions are fixed offsets plus div: Cognome 25, Nome 105, Data
                    // Nascita 185, Cod. Fiscale 245, Visita 340, Prestazione 395, Ppip 500, Stato
                    // 520.
                    int div = 10;
                    p.DrawText(15 + div, Y, "Cognome");
                    p.DrawText(95 + div, Y, "Nome");
                    p.DrawText(175 + div, Y, "Data Nascita");
                    p.DrawText(235 + div, Y, "Cod. Fiscale");
                    p.DrawText(320 + div + 10, Y, "Visita");
                    p.DrawText(375 + div + 10, Y, "Prestazione");
                    p.DrawText(480 + div + 10, Y, "Ppip");
                    p.DrawText(510 + div + 10, Y, "Stato");
                    Y = Y + 15;
                    p.SetTextSize(7);
                    // Running patient number shown in the left margin, right-aligned to three
                    // characters, e.g. 5 becomes "  5-".
                    int cnt = 0;
                    foreach (Assistito59Bis a in assistiti) {
                        // Becomes true after a page break inside this patient's entries, so the
                        // following rows repeat the patient columns on the new page. It is reset
                        // for every patient.
                        bool bP = false;
                        cnt++;
                        p.DrawText(13, Y, cnt.ToString().PadLeft(3) + "-");
                        p.DrawText(15 + div, Y, a.Cognome);
                        p.DrawText(95 + div, Y, a.Nome);
                        if (a.DataNascita.HasValue == true) {
                            p.DrawText(175 + div, Y, a.DataNascita.Value.ToString("dd/MM/yyyy"));
                        }
                        p.DrawText(235 + div, Y, a.CodiceFiscale);

                        // Per-patient entry counter, printed before each visit date.
                        int c1 = 0;
                        // A null list still leaves the patient line printed and skips to the next
                        // patient after one row step.
                        if (a.Ppips == null) {
                            Y = Y + 10;
                            continue;
                        } else {
                            // An empty list also advances one row, because the loop below then
                            // draws nothing and would not move Y.
                            if (a.Ppips.Count == 0) {
                                Y = Y + 10;
                            }
                        }

                        foreach (PPIP p1 in a.Ppips) {
                            c1++;
                            if (bP) {
                                p.DrawText(13, Y, cnt.ToString().PadLeft(3) + "-");
                                p.DrawText(15 + div, Y, a.Cognome);
                                p.DrawText(95 + div, Y, a.Nome);
                                if (a.DataNascita.HasValue == true) {
                                    p.DrawText(175 + div, Y, a.DataNascita.Value.ToString("dd/MM/yyyy"));
                                }
                                p.DrawText(235 + div, Y, a.CodiceFiscale);
                            }
                            // The entry counter sits just left of the Visita column, e.g. "  2-"
                            // for the second entry.
                            p.DrawText(320 + div - 5, Y, c1.ToString().PadLeft(3) + "-");
                            p.DrawText(320 + div + 10, Y, p1.DataEffettuazione.ToString("dd/MM/yyyy"));
                            p.DrawText(375 + div + 10, Y, p1.NomePrestazione);
                            // The code stays empty when the contract is neither MedicinaGenerale
                            // nor Pediatria, when the mapping returns null, or when it throws.
                            string strPpip = "";
                            try {
                                if (medico.Contratto == TipoContratto.MedicinaGenerale) {
                                    PpipMMG? ppip = Utils.MwToPpipMMG(p1.Codice);
                                    if (ppip.HasValue == true) {
                                        // The enum's numeric value is zero-padded to three digits,
                                        // e.g. 7 becomes "007".
                                        strPpip = ((int)ppip.Value).ToString().PadLeft(3, '0');
                                    }
                                } else if (medico.Contratto == TipoContratto.Pediatria) {
                                    PpipPediatra? ppip = Utils.MwToPpipPediatra(p1.Codice);
                                    if (ppip.HasValue == true) {
                                        strPpip = ((int)ppip.Value).ToString().PadLeft(3, '0');
                                    }
                                }
                            } catch (Exception ex) {
                                // A mapping failure only leaves the Ppip column blank, and the row
                                // is still completed.
                                logger.Warn(this, ex);
                            }
                            p.DrawText(480 + div + 10, Y, strPpip);
                            // This rewrites Stato on the caller's PPIP object, not only in the
                            // printed text.
                            if (p1.Stato.Contains("Eseguito") == true) {
                                p1.Stato = p1.Stato.Replace("Eseguito", "Eseguita");
                            }

                            p.DrawText(510 + div + 10, Y, p1.Stato);
                            // Rows are 10 units apart, and the page-break check runs after each
                            // entry row.
                            Y = Y + 10;

                            // Closes the current page with a footer rule and the page number
                            // centred at pH - 15. It then opens a new page and redraws the column
                            // header.
                            if (Y > (pH - 20)) {
                                p.DrawLine(X, (pH - 20), pW - X * 2, (pH - 20));
                                str = "Pagina " + p.PageCount().ToString();
                                p.DrawText((pW - p.GetTextWidth(str)) / 2, (pH - 15), str);

                                p.SelectPage(p.NewPage());
                                // The origin is set again on the new page so coordinates stay
                                // top-left based.
                                p.SetOrigin(1);
                                // On continuation pages the header box starts at 20, the labels
                                // sit at 28, and the first row at 43.
                                Y = 20;
                                p.SetTextSize(8);
                                p.DrawBox(X, Y, pW - X * 2, 15, 0); Y = Y + 8;
                                p.DrawText(15 + div, Y, "Cognome");
                                p.DrawText(95 + div, Y, "Nome");
                                p.DrawText(175 + div, Y, "Data Nascita");
                                p.DrawText(235 + div, Y, "Cod. Fiscale");
                                p.DrawText(320 + div + 10, Y, "Visita");
                                p.DrawText(375 + div + 10, Y, "Prestazione");
                                p.DrawText(480 + div + 10, Y, "Ppip");
                                p.DrawText(510 + div + 10, Y, "Stato");
                                Y = Y + 15;
                                p.SetTextSize(7);
                                bP = true;
                            }
                        }
                    }

                    // Footer for the last page, which the loop's page-break branch never closes.
                    p.DrawLine(X, (pH - 20), pW - X * 2, (pH - 20));
                    str = "Pagina " + p.PageCount().ToString();
                    p.DrawText((pW - p.GetTextWidth(str)) / 2, (pH - 15), str);

                    // Saving happens only after every row is drawn, so an exception anywhere above
                    // leaves no file.
                    p.SaveToFile(fileName);
                    // Process.Start with a file path lets the system open the PDF with its
                    // associated program.
                    System.Diagnostics.Process.Start(fileName);
                } else {
                    logger.Error("Failed to unlock DebenuPDFLibraryDLL1014.dll");
                }
            } catch (Exception ex) {
                // Only the message is logged. The caller gets no signal that the report failed.
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Same layout and paging as Make_reportPPIP, but on an A3 page and with a row per visit
        /// from Visite. The last column shows the visit note instead of a PPIP code and state.
        /// </summary>
        public void Make_report_Accessi_Dom(List<Assistito59Bis> assistiti, string title, string startupPath, DateTime dpDataDa, DateTime dpDataA) {
            string fileName = Path.Combine(startupPath, "Reports\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".pdf");
            DebenuPDFLibraryDLL1014.PDFLibrary p = new DebenuPDFLibraryDLL1014.PDFLibrary(Path.Combine(startupPath, "libs\\DebenuPDFLibraryDLL1014.dll"));
            if (p.LibraryLoaded()) {
                p.UnlockKey("YOUR-PDF-LIBRARY-LICENSE-KEY");
                if (p.Unlocked() == 0) {
                    logger.Error("Failed to unlock DebenuPDFLibraryDLL1014.dll");
                    return;
                }
            } else {
                logger.Error("Failed to load DebenuPDFLibraryDLL1014.dll");
                return;
            }

            try {
                if (p.Unlocked() == 1) {
                    // A3 gives a taller page, so more rows fit before "Y > pH - 20" forces a
                    // break.
                    p.SetPageSize("A3"); //A3
                    p.SetOrigin(1); //Top left
                    double pW = p.PageWidth();
                    double pH = p.PageHeight();
                    double Y = 20;
                    double X = 12;
                    string str = title;
                    p.DrawText((pW - p.GetTextWidth(str)) / 2, Y, str); Y = Y + 15;
                    str = "Operatore " + medico.Cognome + " " + medico.Nome + "-" + medico.CodiceRegionale;
                    str = str + "-" + medico.CodiceAsl + "-" + medico.CodiceDistretto;
                    p.DrawText(X, Y, str); Y = Y + 15;
                    str = "dalla data " + dpDataDa.ToString("dd/MM/yyyy") + " alla data " + dpDataA.ToString("dd/MM/yyyy");
                    p.DrawText(X, Y, str); Y = Y + 10;
                    p.SetTextSize(8);
                    p.DrawBox(X, Y, pW - X * 2, 15, 0); Y = Y + 8;
                    int div = 10;
                    p.DrawText(15 + div, Y, "Cognome");
                    p.DrawText(95 + div, Y, "Nome");
                    p.DrawText(175 + div, Y, "Data Nascita");
                    p.DrawText(235 + div, Y, "Cod. Fiscale");
                    // From Visita onward the column positions match the PPIP report: Visita 340,
                    // Prestazione 395, Nota 500.
                    p.DrawText(320 + div + 10, Y, "Visita");               
                    p.DrawText(375 + div + 10, Y, "Prestazione");
                    p.DrawText(480 + div + 10, Y, "Nota");              
                    Y = Y + 15;
                    p.SetTextSize(7);
                    int cnt = 0;
                    foreach (Assistito59Bis a in assistiti) {
                        // Set after a mid-patient page break so that later visit rows repeat the
                        // patient identity on the new page.
                        bool bP = false;
                        cnt++;

                        p.DrawText(13, Y, cnt.ToString().PadLeft(3) + "-");
                        p.DrawText(15 + div, Y, a.Cognome);
                        p.DrawText(95 + div, Y, a.Nome);
                        if (a.DataNascita.HasValue == true) {
                            p.DrawText(175 + div, Y, a.DataNascita.Value.ToString("dd/MM/yyyy"));
                        }
                        p.DrawText(235 + div, Y, a.CodiceFiscale);

                        int c1 = 0;
                        // A null Visite list prints only the patient line and moves on. An empty
                        // list advances one row because the loop below draws nothing.
                        if (a.Visite == null) {
                          Y = Y + 10;
                          continue;
                        } else {
                            if (a.Visite.Count == 0) {
                                Y = Y + 10;
                            }
                        }
 
                        foreach (Visita p1 in a.Visite) {
                            c1++;
                            if (bP) {
                                p.DrawText(13, Y, cnt.ToString().PadLeft(3) + "-");
                                p.DrawText(15 + div, Y, a.Cognome);
                                p.DrawText(95 + div, Y, a.Nome);
                                if (a.DataNascita.HasValue == true) {
                                    p.DrawText(175 + div, Y, a.DataNascita.Value.ToString("dd/MM/yyyy"));
                                }
                                p.DrawText(235 + div, Y, a.CodiceFiscale);
                            }
                            p.DrawText(320 + div - 5, Y, c1.ToString().PadLeft(3) + "-");
                            p.DrawText(320 + div + 10, Y, p1.DataEffettuazione.ToString("dd/MM/yyyy"));
                            p.DrawText(375 + div + 10, Y, p1.NomePrestazione);
                            // The null check comes first so that Contains is not called on a
                            // missing note. The removal of "???" is written back to the caller's
                            // Visita object.
                            if (p1.Nota != null && p1.Nota.Contains("???") == true) {
                                p1.Nota = p1.Nota.Replace("???", "");
                            }
                            p.DrawText(480 + div + 10, Y, p1.Nota);                        
                            Y = Y + 10;

                            // When a row pushes Y past the bottom margin, the page gets its footer
                            // and number, and a new page starts with the column header at the top.
                            if (Y > (pH - 20)) {
                                p.DrawLine(X, (pH - 20), pW - X * 2, (pH - 20));
                                str = "Pagina " + p.PageCount().ToString();
                                p.DrawText((pW - p.GetTextWidth(str)) / 2, (pH - 15), str);

                                p.SelectPage(p.NewPage());
                                p.SetOrigin(1);
                                Y = 20;
                                p.SetTextSize(8);
                                p.DrawBox(X, Y, pW - X * 2, 15, 0); Y = Y + 8;
                                p.DrawText(15 + div, Y, "Cognome");
                                p.DrawText(95 + div, Y, "Nome");
                                p.DrawText(175 + div, Y, "Data Nascita");
                                p.DrawText(235 + div, Y, "Cod. Fiscale");
                                p.DrawText(320 + div + 10, Y, "Visita");
                                p.DrawText(375 + div + 10, Y, "Prestazione");
                                p.DrawText(480 + div + 10, Y, "Nota");                               
                                Y = Y + 15;
                                p.SetTextSize(7);                            
                                bP = true;
                            }
                        }
                    }

                    // The final page gets its footer here because no further row triggers the
                    // break branch.
                    p.DrawLine(X, (pH - 20), pW - X * 2, (pH - 20));
                    str = "Pagina " + p.PageCount().ToString();
                    p.DrawText((pW - p.GetTextWidth(str)) / 2, (pH - 15), str);

                    // As in the PPIP report, the file is written only when drawing completed
                    // without an exception.
                    p.SaveToFile(fileName);
                    System.Diagnostics.Process.Start(fileName);
                } else {
                    logger.Error("Failed to unlock DebenuPDFLibraryDLL1014.dll");
                }
            } catch (Exception ex) {
                logger.Error(ex.Message);
            }
        }




    }
}
