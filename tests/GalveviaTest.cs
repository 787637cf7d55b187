/*
 * Drives the CAM screens through a real main window and checks what they load, write and
 * deactivate. Each screen test builds a Programma for a user and opens a screen from the menu. It
 * then clicks buttons or calls private methods through Banco and reads private fields, exported
 * files, dialog messages and the active ids of MED_CAM_1. The later tests call the record types,
 * the pairing logic, the code tables and the date extensions directly, without a window. Expected
 * dates are built from Mese, so the fixed-width rows match whenever the suite runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Beans;
using MilleFlow.Galvevia;
using MilleFlow.Galvevia.StruttureDati;
using MilleFlow.Utilita;
using Xunit;

namespace MilleFlow.Tests
{
    /// <summary>The CAM module (Parametri PPIP, Stampa PPIP, Stampa Estrazione).</summary>
    public class GalveviaTest
    {
        /// <summary>
        /// First day of the previous month. On 15 March, AddDays(1 - 15) gives 1 March and
        /// AddMonths(-1) gives 1 February. Extraction dates and the default period are checked
        /// against it.
        /// </summary>
        private static readonly DateTime Mese = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1);

        /// <summary>
        /// Date giorno days after Mese, in the format the row uses. With Mese on the 1st, Giorno(4,
        /// "ddMMyyyy") is the 5th of that month.
        /// </summary>
        private static string Giorno(int giorno, string formato)
        {
            return Mese.AddDays(giorno).ToString(formato);
        }

        [Fact]
        public void ParametriPpip_estrae_pazienti_e_visite_per_fonte()
        {
            using (var programma = new Programma("CAM", "rossi", "rossi1"))
            {
                FormEstr59Bis schermo = programma.Apri<FormEstr59Bis>("Parametri PPIP");
                // The first extraction uses the source selected when the screen opens, and the
                // result is read from the private _assistiti list.
                Banco.Clicca(schermo, "btn_estrai");
                var assistiti = Banco.Campo<List<Assistito59Bis>>(schermo, "_assistiti");
                Assert.Equal(new[] { "Amato", "Esposito" }, assistiti.Select(a => a.Cognome));
                // Esposito, the second entry, carries two visits, V_C1 and V_C2.
                Assert.Equal(new[] { "V_C1", "V_C2" }, assistiti[1].Visite.Select(v => v.IdPrestazioneOvisita));
                // Born in Napoli, domiciled in Pozzuoli: the domicile keeps the birth town's code.
                Assert.Equal(new[] { "F839", "G964" }, new[] { assistiti[1].ComuneNascitaCodiceCatastale, assistiti[1].ComuneDomicilioCodiceCatastale });

                // Source index 2 narrows the extraction to one patient with the single visit V_C5.
                Banco.Campo<ComboBox>(schermo, "cbo_source").SelectedIndex = 2;
                Banco.Clicca(schermo, "btn_estrai");
                assistiti = Banco.Campo<List<Assistito59Bis>>(schermo, "_assistiti");
                Assert.Equal("V_C5", assistiti.Single().Visite.Single().IdPrestazioneOvisita);

                // Source index 1 finds nothing. The list is emptied rather than left at the
                // previous result, and the empty-result message is the last dialog.
                Banco.Campo<ComboBox>(schermo, "cbo_source").SelectedIndex = 1;
                Banco.Clicca(schermo, "btn_estrai");
                Assert.Empty(Banco.Campo<List<Assistito59Bis>>(schermo, "_assistiti"));
                Assert.Equal("Nessun Dato trovato", programma.Dialoghi.Messaggi.Last());

                // A query that fails is shown, and the previous results are not left as current.
                Banco.Campo<ComboBox>(schermo, "cbo_source").SelectedIndex = 0;
                // This click fills the list again, so the empty list asserted below shows that the
                // failed run cleared it.
                Banco.Clicca(schermo, "btn_estrai");
                Banco.SenzaTabella("ppip", () => Banco.Clicca(schermo, "btn_estrai"));
                Assert.Contains(programma.Dialoghi.Messaggi, m => m.Contains("ppip"));
                Assert.Empty(Banco.Campo<List<Assistito59Bis>>(schermo, "_assistiti"));
            }
        }

        [Fact]
        public void Periodo_settimanale_e_mensile_si_allineano()
        {
            // No login or database is involved here. The screen sits in a plain Form, and only its
            // period pickers are read and set.
            using (var ospite = new Form())
            {
                var schermo = new FormEstr59Bis();
                ospite.Controls.Add(schermo);
                ospite.Show();
                schermo.Visible = true;
                var dal = Banco.Campo<DateTimePicker>(schermo, "dp_dataInizio");
                var al = Banco.Campo<DateTimePicker>(schermo, "dp_dataFine");
                // The default period is the whole previous month, from Mese to the day before the
                // next month's first day.
                Assert.Equal(Mese, dal.Value.Date);
                Assert.Equal(Mese.AddMonths(1).AddDays(-1), al.Value.Date);

                Banco.Campo<RadioButton>(schermo, "rb_settimanale").Checked = true;
                // In weekly mode, setting the start to Wednesday 9 December 2026 snaps both ends
                // to the surrounding Sunday-to-Saturday week, 6 to 12 December.
                dal.Value = new DateTime(2026, 12, 9);
                Assert.Equal(new DateTime(2026, 12, 6), dal.Value.Date);
                Assert.Equal(new DateTime(2026, 12, 12), al.Value.Date);

                Banco.Campo<RadioButton>(schermo, "rb_mensile").Checked = true;
                // In monthly mode, setting the end to 10 February 2024 moves the start to 1
                // February and the end to the 29th, because 2024 is a leap year.
                al.Value = new DateTime(2024, 2, 10);
                Assert.Equal(new DateTime(2024, 2, 1), dal.Value.Date);
                Assert.Equal(new DateTime(2024, 2, 29), al.Value.Date);
            }
        }

        [Fact]
        public void NullificaAccessi_esporta_le_aperture_e_le_disattiva()
        {
            string cartella = Banco.CartellaTemporanea();
            // log() returns what has been logged since this call, and it is read after the report
            // button.
            var log = Banco.RegistraLog();
            using (var programma = new Programma("CAM", "rossi", "rossi1"))
            {
                FormEstr59Bis schermo = programma.Apri<FormEstr59Bis>("Parametri PPIP");
                Banco.Clicca(schermo, "btn_estrai");
                string file = Path.Combine(cartella, "ACCESSI_REPLICATE_DB_NEW_GOVERNANCE.txt");
                // NullificaAccessi is called through Banco with the target path in the temporary
                // folder.
                Banco.Chiama(schermo, "NullificaAccessi", file);

                string[] righe = File.ReadAllLines(file);
                // Two opening records are written, each exactly 200 characters.
                Assert.Equal(2, righe.Length);
                Assert.All(righe, r => Assert.Equal(200, r.Length));
                // Layout: a 24-character block of codes, then 40 surname, 40 name, 16 patient code
                // and 22 blanks, then 8 for the date on the 5th of Mese's month and 50 for the
                // padded description. That totals 200.
                Assert.Equal("150201RSSMRA60A01F839X01" + "Amato".PadRight(40) + "Rosa".PadRight(40) + "MTARSO52L42F839B" + new string(' ', 22)
                    + Giorno(4, "ddMMyyyy") + "Apertura ADI".PadRight(50), righe[0]);
                // Only these two dialogs appear. Afterwards V_C1 and V_C3 are no longer active,
                // while V_C2 stays active.
                Assert.Equal(new[] { "Aggiornamenti versati in " + file, "Vuoi Continuare?" }, programma.Dialoghi.Messaggi);
                Assert.DoesNotContain("V_C1", Banco.Attive("MED_CAM_1"));
                Assert.DoesNotContain("V_C3", Banco.Attive("MED_CAM_1"));
                Assert.Contains("V_C2", Banco.Attive("MED_CAM_1"));

                // A file that cannot be written is reported as an error.
                Banco.Chiama(schermo, "NullificaAccessi", Path.Combine(cartella, "mancante", "ACCESSI_REPLICATE_DB_NEW_GOVERNANCE.txt"));
                // Index 2 is the message after the two from the successful run. The missing folder
                // makes the write fail.
                Assert.EndsWith(" Rilevanti errori nel log", programma.Dialoghi.Messaggi[2]);

                Banco.Clicca(schermo, "btnReport");
                // The report button reaches the PDF step, which logs the unlock failure the test
                // expects.
                Assert.Contains("Failed to unlock DebenuPDFLibraryDLL1014.dll", log());
            }
        }

        [Fact]
        public void Menu_della_griglia_disattiva_una_visita()
        {
            using (var programma = new Programma("CAM", "rossi", "rossi1"))
            {
                FormEstr59Bis schermo = programma.Apri<FormEstr59Bis>("Parametri PPIP");
                Banco.Clicca(schermo, "btn_estrai");
                // Position 1 selects Esposito, and row 1 of the visit grid holds V_C2.
                Banco.Campo<BindingSource>(schermo, "bsAssistiti").Position = 1;
                DataGridView visite = Banco.Campo<DataGridView>(schermo, "dgvVisite");
                visite.CurrentCell = visite.Rows[1].Cells[0];
                Banco.Clicca(schermo, "mnuDisattivaVisita");
                // Only V_C2 leaves the active ids of MED_CAM_1, and the in-memory patient keeps
                // just V_C1 without a new extraction.
                Assert.Equal(new[] { "P_C1", "P_C2", "P_C3", "P_C4", "V_C1", "V_C3", "V_C4", "V_C5", "V_C6", "V_C7" }, Banco.Attive("MED_CAM_1"));
                Assert.Equal(new[] { "V_C1" }, Banco.Campo<List<Assistito59Bis>>(schermo, "_assistiti")[1].Visite.Select(v => v.IdPrestazioneOvisita));

                // The last visit of the patient in the last row: that patient leaves the list, the other stays, and no message is shown.
                visite.CurrentCell = visite.Rows[0].Cells[0];
                Banco.Clicca(schermo, "mnuDisattivaVisita");
                Assert.Equal(new[] { "Amato" }, Banco.Campo<List<Assistito59Bis>>(schermo, "_assistiti").Select(a => a.Cognome));
                Assert.Equal(1, Banco.Campo<DataGridView>(schermo, "dgvPazienti").Rows.Count);
                // The export button stays enabled while a patient remains listed.
                Assert.True(Banco.Campo<Button>(schermo, "btn_NullificaAccessi").Enabled);
                Assert.Empty(programma.Dialoghi.Messaggi);
            }
        }

        [Fact]
        public void StampaPpip_elenca_esporta_e_disattiva()
        {
            string cartella = Banco.CartellaTemporanea();
            var log = Banco.RegistraLog();
            using (var programma = new Programma("CAM", "rossi", "rossi1"))
            {
                ctrlPPIP schermo = programma.Apri<ctrlPPIP>("Stampa PPIP");
                // Stama PPIP groups each patient's PPIP ids under Ppips: Amato has two and
                // Esposito one.
                Banco.Clicca(schermo, "cmdVisualizza");
                var assistiti = Banco.Campo<List<Assistito59Bis>>(schermo, "assistiti");
                Assert.Equal(new[] { "Amato:P_C2|P_C3", "Esposito:P_C1" }, assistiti.Select(a => a.Cognome + ":" + string.Join("|", a.Ppips.Select(p => p.IdPrestazioneOvisita))));

                string file = Path.Combine(cartella, "PRESTAZIONI_AGGIUNTIVE.txt");
                // EsportaPrestazioni is called through Banco with a path in the temporary folder.
                Banco.Chiama(schermo, "EsportaPrestazioni", file);
                string[] righe = File.ReadAllLines(file);
                // Layout of 210 characters: 24 codes, 40 surname, 40 name, 8 birth date, 1 sex, 6
                // code, 16 patient code and 19 blanks. Then come 6 code, 40 address, 8 for the
                // date on the 12th of Mese's month and the 2-character PPIP code.
                Assert.Equal("150201RSSMRA60A01F839X01" + "Amato".PadRight(40) + "Rosa".PadRight(40) + "02071952" + "F" + "063049" + "MTARSO52L42F839B"
                    + new string(' ', 19) + "063064" + "Via Roma 3".PadRight(40) + Giorno(11, "ddMMyyyy") + "12", righe[0]);
                Assert.Equal(210, righe[1].Length);
                Assert.EndsWith("01", righe[1]);
                // After the export, only P_C3 and P_C4 remain active among the P_ ids.
                Assert.Equal(new[] { "P_C3", "P_C4" }, Banco.Attive("MED_CAM_1").Where(id => id.StartsWith("P_")));

                // A shorter list after the second row was chosen: its patient's PPIP are shown.
                Banco.Esegui("UPDATE ppip SET attivo = true");
                Banco.Clicca(schermo, "cmdVisualizza");
                Banco.Campo<BindingSource>(schermo, "bsAssistiti").Position = 1;
                Banco.Esegui("UPDATE ppip SET attivo = false WHERE id_prestazione = 'P_C1'");
                Banco.Clicca(schermo, "cmdVisualizza");
                // Assert.Same checks reference identity: the grid is bound to the remaining
                // patient's own Ppips list.
                Assert.Same(Banco.Campo<List<Assistito59Bis>>(schermo, "assistiti").Single().Ppips, Banco.Campo<DataGridView>(schermo, "dtgPpip").DataSource);

                Banco.Clicca(schermo, "cmdStampa");
                Assert.Contains("Failed to unlock DebenuPDFLibraryDLL1014.dll", log());
            }
        }

        [Fact]
        public void StampaPpip_del_pediatra_usa_la_numerazione_pediatrica()
        {
            string file = Path.Combine(Banco.CartellaTemporanea(), "PRESTAZIONI_AGGIUNTIVE.txt");
            // With user verdi the last record ends with the date on the 15th of Mese's month and
            // the pediatric code 87.
            using (var programma = new Programma("CAM", "verdi", "verdi1"))
            {
                ctrlPPIP schermo = programma.Apri<ctrlPPIP>("Stampa PPIP");
                Banco.Clicca(schermo, "cmdVisualizza");
                Banco.Chiama(schermo, "EsportaPrestazioni", file);
                Assert.EndsWith(Giorno(14, "ddMMyyyy") + "87", File.ReadAllText(file));
            }
        }

        [Fact]
        public void StampaEstrazione_scrive_le_righe_panoramiche()
        {
            string file = Path.Combine(Banco.CartellaTemporanea(), "IMPEGNATIVE_SSR.txt");
            using (var programma = new Programma("CAM", "rossi", "rossi1"))
            {
                ctrlFarmaci schermo = programma.Apri<ctrlFarmaci>("Stampa Estrazione");
                Banco.Clicca(schermo, "cmdEstrai");
                // EsportaImpegnative writes one 78-character row per pair of drugs, and the same
                // lines must appear in txtRighe.
                Banco.Chiama(schermo, "EsportaImpegnative", file);
                string[] righe = File.ReadAllLines(file);
                Assert.Equal(new[]
                {
                    "12345" + "SPSCRI40C12F839A" + Giorno(3, "dd/MM/yyyy") + "012345678 " + "401.9" + "0" + "2 " + "023456789 " + "     " + "1" + "2 " + "f" + new string(' ', 10),
                    "12345" + "MTARSO52L42F839B" + Giorno(5, "dd/MM/yyyy") + "045678901 " + "250.0" + "0" + "1 " + "056789012 " + "     " + "1" + "3 " + "f" + new string(' ', 10)
                }, righe);
                Assert.Equal(righe, Banco.Campo<TextBox>(schermo, "txtRighe").Lines);
            }
        }

        [Fact]
        public void AccessiAdp_controlla_i_campi_e_scrive_200_caratteri()
        {
            Func<string, string, AccessiAdp> accesso = (cognome, data) => new AccessiAdp("150", "201", "01", "RSSMRA60A01F839X", cognome, "Rosa", "MTARSO52L42F839B", data, "Apertura");
            // An empty access date throws ArgumentNullException naming ass_data_accesso. A
            // 10-character date with slashes and a 41-character surname are out of range, while a
            // 40-character surname fits exactly.
            Assert.Equal("ass_data_accesso", Assert.Throws<ArgumentNullException>(() => accesso("Amato", "")).ParamName);
            Assert.Throws<ArgumentOutOfRangeException>(() => accesso("Amato", "01/12/2026"));
            Assert.Throws<ArgumentOutOfRangeException>(() => accesso(new string('A', 41), "01122026"));
            Assert.Equal(200, AccessiAdp.Serialize(accesso(new string('A', 40), "01122026")).Length);
            // A default instance serializes to blanks only, possibly shorter than 200, so it is
            // padded before the comparison.
            Assert.Equal(new string(' ', 200), AccessiAdp.Serialize(new AccessiAdp()).PadRight(200));
        }

        [Fact]
        public void AccessiPipp_vuole_un_codice_di_due_caratteri()
        {
            Func<string, MilleFlow.Galvevia.StruttureDati.AccessiPipp> accesso = codice => new MilleFlow.Galvevia.StruttureDati.AccessiPipp("150", "201", "01", "RSSMRA60A01F839X",
                "Amato", "Rosa", "MTARSO52L42F839B", "02071952", "F", "063049", "063064", "Via Roma 3", "01122026", codice);
            // The code must be exactly two characters. Three characters are out of range, null is
            // rejected, and "16" yields a 210-character record.
            Assert.Throws<ArgumentOutOfRangeException>(() => accesso("101"));
            Assert.Throws<ArgumentNullException>(() => accesso(null));
            Assert.Equal(210, MilleFlow.Galvevia.StruttureDati.AccessiPipp.Serialize(accesso("16")).Length);
        }

        [Fact]
        public void Panoramiche_a_coppie_per_impegnativa_di_78_caratteri()
        {
            Func<string, PanoramicaParziale> farmaco = minsan => new PanoramicaParziale { CodiceRegionaleMedico = "12345", CodiceFiscalePaziente = "SPSCRI40C12F839A", CodiceMinsan = minsan, NumeroPezzi = 123, DataPrescrizione = new DateTime(2026, 11, 3) };
            // Each inner list is cut into pairs. A, B and C give A+B and C with an empty second
            // code, the null and empty lists add nothing, and D alone gives D+.
            List<Panoramica> panoramiche = new LogicaImpegnative().GetPanoramiche(new List<List<PanoramicaParziale>>
            {
                new List<PanoramicaParziale> { farmaco("A"), farmaco("B"), farmaco("C") }, null, new List<PanoramicaParziale>(), new List<PanoramicaParziale> { farmaco("D") }
            });
            Assert.Equal(new[] { "A+B", "C+", "D+" }, panoramiche.Select(p => p.CodiceMinsan + "+" + p.SecondoCodiceMinsan));
            string riga = panoramiche[1].GetString();
            Assert.Equal(78, riga.Length);
            // The 78 characters begin with 5 for the doctor code, 16 for the patient code, 10 for
            // the dd/MM/yyyy date and 10 for the padded first code. The remaining fixed fields
            // follow.
            Assert.Equal("12345" + "SPSCRI40C12F839A" + "03/11/2026" + "C".PadRight(10) + "     " + "0" + "12" + new string(' ', 15) + "0" + "  " + " " + new string(' ', 10), riga);
        }

        [Fact]
        public void Tabelle_dei_codici_ppip()
        {
            // Every PpipMMG value except PARTECIPAZIONE_UVM survives the round trip to the Mw code
            // and back.
            foreach (PpipMMG ppip in Enum.GetValues(typeof(PpipMMG)).Cast<PpipMMG>().Where(p => p != PpipMMG.PARTECIPAZIONE_UVM))
                Assert.Equal(ppip, Galvevia.Utils.MwToPpipMMG(Galvevia.Utils.PPIPtoMw(ppip)));
            // PARTECIPAZIONE_UVM maps to a code that reads back as SUCCESSIVE_MEDICAZIONI, so the
            // mapping is not one to one.
            Assert.Equal(PpipMMG.SUCCESSIVE_MEDICAZIONI, Galvevia.Utils.MwToPpipMMG(Galvevia.Utils.PPIPtoMw(PpipMMG.PARTECIPAZIONE_UVM)));
            Assert.Equal(PpipMMGAlsario.PRIMA_MEDICAZIONE, Galvevia.Utils.MwToPpipMMGAlsario("clSrCon_00695_0006"));
            // Codes absent from a table give null, and value 0 of PpipPediatra maps to an empty
            // string.
            Assert.Null(Galvevia.Utils.MwToPpipMMGAlsario("clSrCon_00846_0002"));
            Assert.Equal(PpipPediatra.CATETERISMO_VESCICALE, Galvevia.Utils.MwToPpipPediatra("clSrCon_00861_0002"));
            Assert.Null(Galvevia.Utils.MwToPpipPediatra("cl244TB_00710_0748"));
            Assert.Equal("", Galvevia.Utils.PPIPtoMw((PpipPediatra)0));
        }

        [Fact]
        public void Date_di_settimana_e_mese()
        {
            var mercoledi = new DateTime(2026, 12, 9, 10, 30, 0);
            // Weeks run from Sunday to Saturday and keep the time of day. Wednesday 9 December
            // 2026 at 10:30 gives 6 and 12 December at 10:30, and a Sunday is its own first day.
            Assert.Equal(new DateTime(2026, 12, 6, 10, 30, 0), mercoledi.GetFirstDayOfWeek());
            Assert.Equal(new DateTime(2026, 12, 12, 10, 30, 0), mercoledi.GetLastDayOfWeek());
            Assert.Equal(new DateTime(2026, 12, 6), new DateTime(2026, 12, 6).GetFirstDayOfWeek());
            Assert.Equal(new DateTime(2026, 12, 1, 10, 30, 0), mercoledi.GetFirstDayOfMonth());
            // The month end handles a leap February and a date that is already the last day.
            Assert.Equal(new DateTime(2024, 2, 29), new DateTime(2024, 2, 10).GetLastDayOfMonth());
            Assert.Equal(new DateTime(2026, 1, 31), new DateTime(2026, 1, 31).GetLastDayOfMonth());
        }
    }
}
