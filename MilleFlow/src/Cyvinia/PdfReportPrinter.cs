/*
 * Builds a paginated A4 PDF that lists, per patient, the PPIP entries passed in, then saves it
 * under startupPath and opens it with the system's default viewer. The constructor keeps the
 * doctor, whose names and codes fill the header and whose ASL code and contract drive the per-row
 * SPI lookup through CyviniaTranscoder. Make_reportPPIP loads and unlocks the PDF library, then
 * draws the title, doctor and period lines and a column header. It then walks the dictionary,
 * matches each key against patient ids and draws one row per entry, starting a new page when the
 * cursor nears the bottom. Failures are logged through log4net, not thrown.
 */
using System;
using System.Collections.Generic;
using MilleFlow.Cyvinia.Web;
using System.IO;

namespace MilleFlow.Cyvinia
{
    public class PdfReportPrinter
    {
        private Beans.IUser utente;
        private CyviniaTranscoder transcoder;
        private log4net.ILog log4 = null;

        /// <summary>
        /// Inizializza la classe stampante
        /// </summary>
        public PdfReportPrinter(Beans.IUser Medico)
        {

            log4 = log4net.LogManager.GetLogger(typeof(MilleFlow.Cyvinia.PdfReportPrinter));
            this.utente = Medico;
            this.transcoder = new CyviniaTranscoder();
        }

        /// <summary>
        /// stampa il report
        /// </summary>
        public void Make_reportPPIP(Dictionary<string, List<Beans.PPIP>> assistiti, List<Beans.Paziente> pazienti, string title, string startupPath, DateTime dpDataDa, DateTime dpDataA)
        {
            // The timestamp runs from the year down to the second on the 24-hour clock, so only two
            // reports made within the same second get the same name.
            string pdfFile = Path.Combine(startupPath, "stampapdf" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf");
            // The DLL is loaded from a libs subfolder of startupPath. If it is missing or the key
            // is rejected, the method logs and returns without creating a file.
            DebenuPDFLibraryDLL1014.PDFLibrary QuickPdf = new DebenuPDFLibraryDLL1014.PDFLibrary(Path.Combine(startupPath, "libs","DebenuPDFLibraryDLL1014.dll"));

            //Checks if the library has loaded properly 
            if (QuickPdf.LibraryLoaded())
            {
                QuickPdf.UnlockKey("YOUR-QUICKPDF-LICENSE-KEY");

                //Was the bootstrapping successful 
                if (QuickPdf.Unlocked() == 0)
                {
                    log4.Error("Quick PDF Library license key invalid.");
                    return;
                }

            }
            else
            {
                log4.Error("Quick PDF Library DLL missing.");
                return;
            }

            //If the software was bootstrapped correctly then continue with PDF generation
            try
            {

                if (QuickPdf.Unlocked() == 1)
                {
                    //Setting page size as A4 
                    QuickPdf.SetPageSize("A4");

                    //Setting the top origin or setting (0,0) at top.
                    QuickPdf.SetOrigin(1);

                    //Getting Page Width and Height
                    double pagewidth = QuickPdf.PageWidth();
                    double pageheight = QuickPdf.PageHeight();
                    // With the origin at the top, y_axis grows downward. Trace: the title is at
                    // 20, the doctor line at 35, the period at 50, the header box at 60, the
                    // header text at 68 and the first data row at 83, and each row then adds 10.
                    double y_axis = 20;
                    double x_axis = 12;

                    string str = title;
                    //Drawing the string in the center of the page
                    QuickPdf.DrawText((pagewidth - QuickPdf.GetTextWidth(str)) / 2, y_axis, str);
                    y_axis = y_axis + 15;

                    str = "Medico di Medicina generale: " + utente.Cognome + " " + utente.Nome + " - Reg. n. " + utente.CodiceRegionale;
                    str += " Aziendale: " + utente.CodiceAsl + " Distretto: " + utente.CodiceDistretto;

                    QuickPdf.DrawText(x_axis, y_axis, str);
                    y_axis = y_axis + 15;

                    str = "Periodo: dal " + dpDataDa.ToString("dd/MM/yyyy") + " al " + dpDataA.ToString("dd/MM/yyyy");
                    QuickPdf.DrawText(x_axis, y_axis, str);
                    y_axis = y_axis + 10;
                    QuickPdf.SetTextSize(8);

                    QuickPdf.DrawBox(x_axis, y_axis, pagewidth - x_axis * 2, 15, 0);
                    y_axis = y_axis + 8;

                    // Every column's x position is shifted by this offset, and the PPIP columns
                    // add a further 10.
                    int offset = 10;
                    QuickPdf.DrawText(15 + offset, y_axis, "Cognome");
                    QuickPdf.DrawText(95 + offset, y_axis, "Nome");
                    QuickPdf.DrawText(175 + offset, y_axis, "Data Nascita");
                    QuickPdf.DrawText(235 + offset, y_axis, "C.F.");
                    QuickPdf.DrawText(320 + offset + 10, y_axis, "Data PPIP");
                    QuickPdf.DrawText(375 + offset + 10, y_axis, "Codice PPIP");
                    QuickPdf.DrawText(480 + offset + 10, y_axis, "SPI");
                    QuickPdf.DrawText(510 + offset + 10, y_axis, "Stato");

                    y_axis = y_axis + 15;
                    QuickPdf.SetTextSize(7);

                    int rigaProg = 0;
                    // rigaProg numbers patients in the dictionary's enumeration order, and
                    // paginaSucc starts false again for each patient.
                    foreach (KeyValuePair<string, List<Beans.PPIP>> kv in assistiti)
                    {
                        bool paginaSucc = false;
                        //recupera paziente
                        Beans.Paziente pz = new Beans.Paziente();
                        // Linear search by IdMw.IdStr. When no patient matches, the new empty
                        // Paziente above is drawn instead.
                        foreach (Beans.Paziente pz1 in pazienti)
                        {
                            if (pz1.IdMw.IdStr == kv.Key)
                            {
                                pz = pz1;
                                break;
                            }
                        }

                        rigaProg++;
                        QuickPdf.DrawText(3 + offset, y_axis, rigaProg.ToString().PadLeft(3) + ".");
                        QuickPdf.DrawText(15 + offset, y_axis, pz.Cognome);
                        QuickPdf.DrawText(95 + offset, y_axis, pz.Nome);
                        if (pz.DataNascita.HasValue)
                        {
                            QuickPdf.DrawText(175 + offset, y_axis, pz.DataNascita.Value.ToString("dd/MM/yyyy"));
                        }
                        QuickPdf.DrawText(235 + offset, y_axis, pz.CodiceFiscale);
                        int prData = 0;
                        // A null list leaves a row with only the patient's data and skips the page
                        // check. An empty list gives the same row, since the foreach below draws
                        // nothing.
                        if (kv.Value == null)
                        {
                            y_axis += 10;
                            continue;
                        }
                        else if (kv.Value.Count == 0)
                        {
                            y_axis += 10;
                        }
                        foreach (Beans.PPIP ppip in kv.Value)
                        {
                            // prData restarts at 1 for each patient and numbers that patient's
                            // PPIP rows.
                            ++prData;
                            // After a page break inside a patient's list, every remaining row of
                            // that patient repeats the patient columns, not only the first row on
                            // the new page. For example, with three entries and a break after the
                            // first, rows two and three both show the name.
                            if (paginaSucc == true)
                            {
                                QuickPdf.DrawText(3 + offset, y_axis, rigaProg.ToString().PadLeft(3) + ".");
                                QuickPdf.DrawText(15 + offset, y_axis, pz.Cognome);
                                QuickPdf.DrawText(95 + offset, y_axis, pz.Nome);
                                if (pz.DataNascita.HasValue)
                                {
                                    QuickPdf.DrawText(175 + offset, y_axis, pz.DataNascita.Value.ToString("dd/MM/yyyy"));
                                }
                                QuickPdf.DrawText(235 + offset, y_axis, pz.CodiceFiscale);
                            }

                            QuickPdf.DrawText(320 + offset - 5, y_axis, prData.ToString().PadLeft(3) + ".");

                            QuickPdf.DrawText(320 + offset + 10, y_axis, ppip.DataEffettuazione.ToString("dd/MM/yyyy"));
                            QuickPdf.DrawText(375 + offset + 10, y_axis, ppip.Descrizione);
                            string spi = "";
                            // When the transcoder returns no code, the SPI column stays empty.
                            MilleFlow.Cyvinia.Strutture.SPICodes codice = transcoder.GetCodicePPIP(ppip.IdPrestazioneOvisita, utente.CodiceAsl, utente.Contratto);
                            if (codice != null)
                            {
                                spi = codice.Id;
                            }
                            QuickPdf.DrawText(480 + offset + 10, y_axis, spi);
                            if (ppip.Stato.Contains("FORZATO255"))
                            {
                                // This removes the marker from the caller's PPIP object itself,
                                // not only from the printed text.
                                ppip.Stato = ppip.Stato.Replace("FORZATO255", "");
                            }
                            QuickPdf.DrawText(510 + offset + 10, y_axis, ppip.Stato);

                            y_axis += 10;
                            /* verifica se occorre inserire un po di pagine */
                            if (y_axis > pageheight - 20)
                            {
                                QuickPdf.DrawLine(x_axis, pageheight - 20, pagewidth - x_axis * 2, pageheight - 20);
                                str = "Pag. " + QuickPdf.PageCount().ToString();
                                QuickPdf.DrawText((pagewidth - QuickPdf.GetTextWidth(str)) / 2, pageheight - 15, str);
                                QuickPdf.SelectPage(QuickPdf.NewPage());
                                //Setting the top origin or setting (0,0) at top.
                                QuickPdf.SetOrigin(1);

                                y_axis = 20;
                                QuickPdf.SetTextSize(8);

                                QuickPdf.DrawBox(x_axis, y_axis, pagewidth - x_axis * 2, 15, 0);
                                y_axis = y_axis + 8;

                                QuickPdf.DrawText(15 + offset, y_axis, "Cognome");
                                QuickPdf.DrawText(95 + offset, y_axis, "Nome");
                                QuickPdf.DrawText(175 + offset, y_axis, "Data Nascita");
                                QuickPdf.DrawText(235 + offset, y_axis, "C.F.");
                                QuickPdf.DrawText(320 + offset + 10, y_axis, "Data PPIP");
                                QuickPdf.DrawText(375 + offset + 10, y_axis, "Codice PPIP");
                                QuickPdf.DrawText(480 + offset + 10, y_axis, "SPI");
                                QuickPdf.DrawText(510 + offset + 10, y_axis, "Stato");

                                y_axis = y_axis + 15;
                                QuickPdf.SetTextSize(7);
                                paginaSucc = true;
                            }
                        }
                    }

                    // The last page gets its footer here, because the loop adds one only when it
                    // breaks; PageCount then gives that final page's number.
                    QuickPdf.DrawLine(x_axis, pageheight - 20, pagewidth - x_axis * 2, pageheight - 20);
                    str = "Pag. " + QuickPdf.PageCount().ToString();
                    QuickPdf.DrawText((pagewidth - QuickPdf.GetTextWidth(str)) / 2, pageheight - 15, str);
                    QuickPdf.SaveToFile(pdfFile);

                    // Opens the saved file with whatever application the system associates with
                    // .pdf.
                    System.Diagnostics.Process.Start(pdfFile);
                }
                else
                    log4.Error("Quick PDF Library Invalid Licence");
            }
            catch (Exception e)
            {
                // Errors are only logged, so the caller cannot tell whether a file was produced.
                log4.Error(e.Message);
            }
        }
    }
}
