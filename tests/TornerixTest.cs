/*
 * Drives the TOS Report PPIP screen through the main window and checks listing, printing, XML
 * export, deactivation and error reporting against the active ids of MED_TOS_1. The screen tests
 * read private fields and grids, answer confirmation dialogs through Programma.Dialoghi and call
 * private export methods through Banco. The remaining tests call the fixed-width record, the code
 * transcoder, the report file manager and the prerequisite check directly, with no window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Beans;
using Eu.Dedalus.MilleCommons.Beans;
using MilleFlow.Tornerix;
using MilleFlow.Tornerix.Manager;
using MilleFlow.Tornerix.StruttureDati;
using Xunit;

namespace MilleFlow.Tests
{
    /// <summary>The TOS module (Report PPIP).</summary>
    public class TornerixTest
    {
        /// <summary>
        /// First day of the previous month. The exported PPIP date is Mese plus two days, the 3rd.
        /// </summary>
        private static readonly DateTime Mese = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1);

        [Fact]
        public void ReportPpip_elenca_esporta_e_disattiva()
        {
            string cartella = Banco.CartellaTemporanea();
            var log = Banco.RegistraLog();
            using (var programma = new Programma("TOS", "neri", "neri1"))
            {
                ctrlPPIP schermo = programma.Apri<ctrlPPIP>("Report PPIP");
                Banco.Clicca(schermo, "cmdVisualizzaPPIP");
                var assistiti = Banco.Campo<List<Assistito59Bis>>(schermo, "assistiti");
                // Each listed patient has exactly one PPIP here.
                Assert.Equal(new[] { "Lombardi:P_T2", "Martini:P_T1" }, assistiti.Select(a => a.Cognome + ":" + string.Join("|", a.Ppips.Select(p => p.IdPrestazioneOvisita))));
                Assert.Equal(new[] { "G999", "D612" }, new[] { assistiti[0].ComuneNascitaCodiceCatastale, assistiti[0].ComuneDomicilioCodiceCatastale });
                DataGridView pazienti = Banco.Campo<DataGridView>(schermo, "dtgAssistiti"), ppip = Banco.Campo<DataGridView>(schermo, "dtgPpip");
                // FormattedValue checks the text the grids display, including the description
                // column of the PPIP grid.
                Assert.Equal("Lombardi", pazienti.Rows[0].Cells["Cognome"].FormattedValue);
                Assert.Equal("Ambulatoriale", ppip.Rows[0].Cells["descrprestazione"].FormattedValue);

                Banco.Clicca(schermo, "cmdStampaPPIP");
                // The print path logs the unlock error the test expects.
                Assert.Contains("Unlock Error", log());

                string file = Path.Combine(cartella, "prova.xml");
                // The export asks for confirmation, and answering Yes lets it write the file and
                // deactivate the rows.
                programma.Dialoghi.Risposta = testo => DialogResult.Yes;
                Banco.Chiama(schermo, "EsportaXml", file);
                string[] righe = File.ReadAllLines(file);
                string data = Mese.AddDays(2).ToString("yyyy-MM-dd");
                // Layout of 120 characters: code fields of 8, 6 and 10, start and end dates as
                // yyyy-MM-dd, 8 zeros, a 20-digit zero-padded number, the 16-character patient
                // code and 32 blanks. The first line is a header of the same width.
                Assert.Equal("00060000" + "123456" + "PPI001    " + data + data + "00000000" + "00000000000000012345" + "MRTGRG38H18D612H" + new string(' ', 32), righe[1]);
                Assert.Equal(120, righe[0].Length);
                // P_T1 and P_T2 were exported and are no longer active.
                Assert.Equal(new[] { "P_T3", "P_T4", "P_T5", "P_T6", "P_T7", "P_T8" }, Banco.Attive("MED_TOS_1"));
                // The list is reloaded after the export: nothing is left, and the wait window closes.
                Assert.Equal("Non ci sono elementi da esportare", programma.Dialoghi.Messaggi.Last());
                Assert.Empty(pazienti.Rows);

                Banco.Chiama(schermo, "EsportaXml", file);
                // A second export to the same path keeps exactly one earlier file, renamed with a
                // PA prefix.
                Assert.Single(Directory.GetFiles(cartella, "PA*_prova.xml"));

                // A file that cannot be written is reported, and so is a list that cannot be read.
                Banco.Campo<ComboBox>(schermo, "cboTipo").SelectedIndex = 2;
                Banco.Clicca(schermo, "cmdVisualizzaPPIP");
                Banco.Chiama(schermo, "EsportaXml", Path.Combine(cartella, "mancante", "prova.xml"));
                Assert.Contains(programma.Dialoghi.Messaggi, m => m.EndsWith("\nSi sono verificati errori durante l'esportazione"));
                Banco.Esegui("UPDATE ppip SET attivo = true");
                // Reactivating and loading fills the grid first, so the empty grid after the
                // failed read shows that it was cleared.
                Banco.Clicca(schermo, "cmdVisualizzaPPIP");
                Banco.SenzaTabella("ppip", () => Banco.Clicca(schermo, "cmdVisualizzaPPIP"));
                Assert.Contains(programma.Dialoghi.Messaggi, m => m.Contains("ppip"));
                Assert.Empty(pazienti.Rows);
            }
        }

        [Fact]
        public void Menu_della_griglia_disattiva_un_ppip()
        {
            using (var programma = new Programma("TOS", "neri", "neri1"))
            {
                ctrlPPIP schermo = programma.Apri<ctrlPPIP>("Report PPIP");
                // Type index 2 yields only P_T6. Deactivating it empties the list, and the
                // empty-list message follows.
                Banco.Campo<ComboBox>(schermo, "cboTipo").SelectedIndex = 2;
                Banco.Clicca(schermo, "cmdVisualizzaPPIP");
                DataGridView ppip = Banco.Campo<DataGridView>(schermo, "dtgPpip");
                ppip.CurrentCell = ppip.Rows[0].Cells[0];
                Banco.Clicca(schermo, "mnuDisattivaPpip");
                Assert.DoesNotContain("P_T6", Banco.Attive("MED_TOS_1"));
                Assert.Empty(Banco.Campo<List<Assistito59Bis>>(schermo, "assistiti"));
                Assert.Equal("Non ci sono elementi da esportare", programma.Dialoghi.Messaggi.Last());

                // The only PPIP of the patient in the last row: that patient leaves the list, the other stays, and no error is shown.
                Banco.Campo<ComboBox>(schermo, "cboTipo").SelectedIndex = 0;
                Banco.Clicca(schermo, "cmdVisualizzaPPIP");
                // Messages are cleared so that the final check covers only the deactivation.
                programma.Dialoghi.Messaggi.Clear();
                // Position 1 selects Martini, whose only PPIP is P_T1.
                Banco.Campo<BindingSource>(schermo, "bsAssistiti").Position = 1;
                ppip.CurrentCell = ppip.Rows[0].Cells[0];
                Banco.Clicca(schermo, "mnuDisattivaPpip");
                Assert.DoesNotContain("P_T1", Banco.Attive("MED_TOS_1"));
                Assert.Equal(new[] { "Lombardi" }, Banco.Campo<List<Assistito59Bis>>(schermo, "assistiti").Select(a => a.Cognome));
                Assert.Equal(1, Banco.Campo<DataGridView>(schermo, "dtgAssistiti").Rows.Count);
                Assert.True(Banco.Campo<Button>(schermo, "cmdExportPPIP").Enabled);
                Assert.Empty(programma.Dialoghi.Messaggi);
            }
        }

        [Fact]
        public void AccessiPipp_controlla_i_campi_e_scrive_120_caratteri()
        {
            // An empty patient code is rejected as null. A 7-character first code, a date without
            // dashes and an 11-character code are out of range.
            Assert.Throws<ArgumentNullException>(() => new AccessiPipp("123456", "", "090", "201", "NRIGLI66L41D612P", "A", "B", "", "2026-01-01", "X"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new AccessiPipp("1234567", "", "090", "201", "NRIGLI66L41D612P", "A", "B", "MRTGRG38H18D612H", "2026-01-01", "X"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new AccessiPipp("123456", "", "090", "201", "NRIGLI66L41D612P", "A", "B", "MRTGRG38H18D612H", "20260101", "X"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new AccessiPipp("123456", "", "090", "201", "NRIGLI66L41D612P", "A", "B", "MRTGRG38H18D612H", "2026-01-01", "CODICELUNGO"));

            // The 32-character slot at offset 72 holds MRTGRG38H18D612H in its first 16
            // characters, but puts the all-letter ABCDEFGHIJKLMNOP in its last 16, with the unused
            // half blank.
            string cifre = AccessiPipp.Serialize(new AccessiPipp("1", "77", "090", "201", "NRIGLI66L41D612P", "", "", "MRTGRG38H18D612H", "2026-01-01", "X"));
            string lettere = AccessiPipp.Serialize(new AccessiPipp("1", "77", "090", "201", "NRIGLI66L41D612P", "", "", "ABCDEFGHIJKLMNOP", "2026-01-01", "X"));
            Assert.Equal(120, cifre.Length);
            Assert.Equal("MRTGRG38H18D612H" + new string(' ', 16), cifre.Substring(72, 32));
            Assert.Equal(new string(' ', 16) + "ABCDEFGHIJKLMNOP", lettere.Substring(72, 32));
        }

        [Fact]
        public void Transcodifica_per_asl_e_contratto()
        {
            var transcoder = new TornerixTranscoder();
            // The same Mw code gives PPI001 for general medicine and PPC001 for PDF under ASL 201,
            // TST001 under 001, and null under 203 or an unknown ASL.
            Assert.Equal("PPI001", transcoder.GetCodicePPIP("clSrCon_00695_0006", "201", TipoContratto.MedicinaGenerale).Code);
            Assert.Equal("PPC001", transcoder.GetCodicePPIP("clSrCon_00695_0006", "201", TipoContratto.PDF).Code);
            Assert.Equal("PPI012", transcoder.GetCodicePPIP("clSrCon_00190_0007", "201", TipoContratto.PDF).Code);
            Assert.Equal("TST001", transcoder.GetCodicePPIP("clSrCon_00695_0006", "001", TipoContratto.MedicinaGenerale).Code);
            Assert.Null(transcoder.GetCodicePPIP("clSrCon_00695_0006", "203", TipoContratto.MedicinaGenerale));
            Assert.Null(transcoder.GetCodicePPIP("clSrCon_00695_0006", "999", TipoContratto.MedicinaGenerale));
            // Both contract types list the same five Mw codes for ASL 201, in this order.
            Assert.Equal(new[] { "clSrCon_00695_0006", "clSrCon_00190_0007", "clSrCon_00745_0201", "clSrCon_00184_0002", "clSrCon_00695_0007" },
                transcoder.GetCodiciPPIP("201", TipoContratto.MedicinaGenerale));
            Assert.Equal(new[] { "clSrCon_00695_0006", "clSrCon_00190_0007", "clSrCon_00745_0201", "clSrCon_00184_0002", "clSrCon_00695_0007" },
                transcoder.GetCodiciPPIP("201", TipoContratto.PDF));
        }

        [Fact]
        public void ManagerPipp_tiene_il_file_precedente()
        {
            string cartella = Banco.CartellaTemporanea();
            string file = Path.Combine(cartella, "report.txt");
            var manager = new ManagerPipp();
            // The second call keeps the first file under an RIMP-prefixed name and writes the new
            // text to the given path.
            manager.CreaReportImpegnative(file, "primo");
            manager.CreaReportImpegnative(file, "secondo");
            Assert.Equal("secondo", File.ReadAllText(file));
            Assert.Equal("primo", File.ReadAllText(Directory.GetFiles(cartella, "RIMP*_report.txt").Single()));
        }

        [Fact]
        public void Prerequisiti_codici_asl_e_regione()
        {
            var logica = new TornerixLogicIDE();
            // All three codes present gives null. A four-character ASL with no doctor regional
            // code gives one message that names both missing settings.
            Assert.Null(logica.CheckPrerequisiti(new User { CodiceAsl = "201", CodiceRegione = "090", CodiceRegionale = "1" }));
            string errore = logica.CheckPrerequisiti(new User { CodiceAsl = "2010", CodiceRegione = "090" });
            Assert.Equal("Mancano le impostazioni di questa anagrafica: Codice Regionale del medico, Codice Provincia dell'ASL, verificare con il tecnico di MilleGPI!", errore);
        }
    }
}
