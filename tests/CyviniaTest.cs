/*
 * Tests the PIE module's screens and the Cyvinia client against a local replacement service,
 * ServizioCyvinia, which each test opens in a using block before any call to Url. A test opens a
 * Programma session, seeds the operator credentials with Credenziali when sending must succeed,
 * then drives WinForms controls through Banco. It sets private fields, clicks buttons and reads
 * grids, dialog messages and ppip rows. Stati and Elenco read results back: Stati gives each
 * prestazione's stored state, and Elenco turns the PPIP on screen into sorted database ids so
 * lists can be compared as plain strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Beans;
using Eu.Dedalus.MilleCommons.Beans;
using MilleFlow.Cyvinia;
using MilleFlow.Cyvinia.Strutture;
using MilleFlow.Cyvinia.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MilleFlow.Tests
{
    /// <summary>The PIE module and the Cyvinia regional service's replacement.</summary>
    public class CyviniaTest
    {
        /// <summary>
        /// Address that the client calls; it only answers while a ServizioCyvinia instance created
        /// in an enclosing using block is alive.
        /// </summary>
        private const string Url = "http://127.0.0.1:8775/GELrest";
        /// <summary>
        /// First day of the previous month: on the 15th, AddDays(1 - 15) gives the 1st of this
        /// month and AddMonths(-1) the 1st of last month; expected visit dates are day offsets from
        /// it.
        /// </summary>
        private static readonly DateTime Mese = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1);

        private static void Credenziali()
        {
            // Stores the username and password options for MED_PIE_1 as '99901' and 'opuscolo',
            // the same pair the tests pass to CyviniaClient; without these rows sending stops with
            // the missing-credentials message.
            Banco.Esegui("INSERT INTO user_opzioni VALUES ('MED_PIE_1', @p0, '99901'), ('MED_PIE_1', @p1, 'opuscolo')",
                Utility.CYVINIA.CYVINIA_USERNAME_OPERATORE, Utility.CYVINIA.CYVINIA_PASSWORD_OPERATORE);
        }

        private static Dictionary<string, string> Stati()
        {
            // Keys are id_prestazione and values the stato column, null where no state was
            // written; ToDictionary throws if an id repeats.
            return Banco.Righe("SELECT id_prestazione, stato FROM ppip WHERE id_medico = 'MED_PIE_1'").ToDictionary(r => (string)r[0], r => r[1] as string);
        }

        /// <summary>
        /// Picks an extraction option, refreshes the view, then maps every shown PPIP back to its
        /// id_prestazione by patient, code and date; indexing [0][0] throws if a shown PPIP has no
        /// matching row.
        /// </summary>
        private static List<string> Elenco(MilleFlow.Cyvinia.ctrlPPIP schermo, int opzione)
        {
            Banco.Campo<ComboBox>(schermo, "cboEstrazione").SelectedIndex = opzione;
            Banco.Clicca(schermo, "cmdVisualizza");
            return Banco.Campo<Dictionary<string, List<PPIP>>>(schermo, "ppipPazienti").Values.SelectMany(l => l)
                .Select(p => (string)Banco.Righe("SELECT id_prestazione FROM ppip WHERE id_paziente = @p0 AND codice = @p1 AND data_effettuazione = @p2",
                    p.IdPaziente.IdStr, p.Codice, p.DataEffettuazione)[0][0])
                .OrderBy(id => id).ToList();
        }

        [Fact]
        public void VisualizzaDati_invia_i_ppip_e_registra_l_esito()
        {
            // The returned function is called only at the end, so it yields everything logged
            // during the test, including the print step.
            var log = Banco.RegistraLog();
            // The service is created before the program so the program's sends have a server to
            // reach.
            using (new ServizioCyvinia())
            using (var programma = new Programma("PIE", "ferrero", "ferrero1"))
            {
                Credenziali();
                var schermo = programma.Apri<MilleFlow.Cyvinia.ctrlPPIP>("Visualizza dati");
                // A shorter list after the second row was chosen: its patient's PPIP are shown.
                Elenco(schermo, 1);
                // Choosing the second patient before refreshing with option 2 narrows the patient
                // list.
                Banco.Campo<BindingSource>(schermo, "bsPazienti").Position = 1;
                Elenco(schermo, 2);
                // Single throws unless exactly one patient is left after the narrower refresh.
                Paziente rimasto = Banco.Campo<List<Paziente>>(schermo, "pazienti").Single();
                // Same checks identity, so the grid must show that patient's own list from
                // ppipPazienti and not a copy.
                Assert.Same(Banco.Campo<Dictionary<string, List<PPIP>>>(schermo, "ppipPazienti")[rimasto.IdMw.IdStr], Banco.Campo<DataGridView>(schermo, "dtgPpip").DataSource);

                // Before sending, option 0 lists four prestazioni across two patients; the same
                // option shows different rows once states exist.
                Assert.Equal(new[] { "P_P1", "P_P2", "P_P3", "P_P6" }, Elenco(schermo, 0));
                Assert.Equal(new[] { "Bruni", "Bruno" }, Banco.Campo<List<Paziente>>(schermo, "pazienti").Select(p => p.Cognome).OrderBy(c => c));

                // Sends what is displayed; the summary counts 4 sent and 1 in error, and the
                // states below record each outcome.
                Banco.Clicca(schermo, "cmdInvia");
                Assert.Equal("Prestazioni inviate: 4, con errori: 1", programma.Dialoghi.Messaggi.Last());
                var stati = Stati();
                Assert.Equal("Elaborazione Corretta", stati["P_P1"]);
                Assert.Equal("Elaborazione Corretta", stati["P_P3"]);
                // A blocking error stores the service's JSON error body in the state text.
                Assert.Equal("Errore bloccante: {\"COD\": \"E02\", \"DES\": \"Prestazione non autorizzata\"}", stati["P_P6"]);
                // Reads back from the service what it registered for the patient, so a send counts
                // only if it arrived; dates are formatted as dd/MM/yyyy.
                var registrate = new CyviniaClient("99901", "opuscolo").GetPrest(Url, "BRNFNC45A15L219E", DateTime.Today);
                Assert.Equal(new[] { "1001 " + Mese.AddDays(3).ToString("dd/MM/yyyy"), "1003 " + Mese.AddDays(10).ToString("dd/MM/yyyy") },
                    registrate.Select(r => r.ID_PRESTAZIONE + " " + r.DATA_VISITA));

                // After sending, options 1, 2 and 3 split the six prestazioni as shown, with
                // option 3 holding P_P5 and P_P6.
                Assert.Equal(new[] { "P_P1", "P_P2", "P_P3", "P_P4", "P_P5", "P_P6" }, Elenco(schermo, 1));
                Assert.Equal(new[] { "P_P1", "P_P2", "P_P3", "P_P4" }, Elenco(schermo, 2));
                Assert.Equal(new[] { "P_P5", "P_P6" }, Elenco(schermo, 3));

                // Printing is expected to leave the PDF library's license-key error in the log
                // captured at the start.
                Banco.Clicca(schermo, "cmdStampa");
                Assert.Contains("Quick PDF Library license key invalid.", log());
            }
        }

        [Fact]
        public void Invio_senza_credenziali_dice_cosa_manca()
        {
            using (new ServizioCyvinia())
            using (var programma = new Programma("PIE", "ferrero", "ferrero1"))
            {
                // Altro handles forms other than plain messages; cancelling the credentials dialog
                // leaves the session without credentials.
                programma.Dialoghi.Altro = form => { if (form is frmCredenzialiCyvinia) Banco.Clicca(form, "BtnAnnulla"); };
                var schermo = programma.Apri<MilleFlow.Cyvinia.ctrlPPIP>("Visualizza dati");
                Banco.Clicca(schermo, "cmdVisualizza");
                Banco.Clicca(schermo, "cmdInvia");
                // Distinct folds repeats, so the one missing-credentials text must be the only
                // kind of message shown.
                Assert.Equal(new[] { "Credenziali Cyvinia Non disponibili.\nAttivazione fascicolo Cyvinia non possibile." }, programma.Dialoghi.Messaggi.Distinct());
                // Nothing was sent, so P_P1 keeps a null state.
                Assert.Null(Stati()["P_P1"]);
            }
        }

        [Fact]
        public void ControlliPrescrizioni_trova_mostra_ed_elimina()
        {
            using (new ServizioCyvinia())
            using (var programma = new Programma("PIE", "ferrero", "ferrero1"))
            {
                Credenziali();
                // Registers 1001 on the service in advance so the registered grid has one row to
                // show and delete.
                new CyviniaClient("99901", "opuscolo").SetPrestazioni(Url, "BRNFNC45A15L219E", "1001", Mese.AddDays(3));
                var schermo = programma.Apri<ctrlControlloInvio>("Controlli Prescrizioni");
                // A lower-case surname fragment matches two patients.
                Banco.Campo<TextBox>(schermo, "txtCognome").Text = "bru";
                Banco.Clicca(schermo, "cmdCerca");
                var pazienti = Banco.Campo<BindingSource>(schermo, "bsPazienti");
                Assert.Equal(new[] { "Bruni", "Bruno" }, pazienti.Cast<Paziente>().Select(p => p.Cognome));
                // Moving to the second patient fills both the authorized and the registered grids
                // for that patient.
                pazienti.Position = 1;
                var autorizzate = (List<PrestazioniCyvinia>)Banco.Campo<DataGridView>(schermo, "dtgAutorizzate").DataSource;
                Assert.Equal(new[] { "89.01.1", "93.94" }, autorizzate.Select(a => a.COD));
                var registrate = Banco.Campo<DataGridView>(schermo, "dtgRegistrate");
                Assert.Equal("Prima medicazione", ((List<GetResultCyvinia>)registrate.DataSource).Single().DES);

                // Answers Yes to the delete confirmation.
                programma.Dialoghi.Risposta = testo => DialogResult.Yes;
                // The current cell's row chooses which registration is deleted.
                registrate.CurrentCell = registrate.Rows[0].Cells[0];
                Banco.Clicca(schermo, "cmdElimina");
                Assert.Empty((List<GetResultCyvinia>)registrate.DataSource);
                // Deletion must reach the service, not just clear the grid.
                Assert.Empty(new CyviniaClient("99901", "opuscolo").GetPrest(Url, "BRNFNC45A15L219E", DateTime.Today));

                // The surname is cleared so the search goes by tax code only; a lower-case code
                // still finds the patient.
                Banco.Campo<TextBox>(schermo, "txtCognome").Text = "";
                Banco.Campo<TextBox>(schermo, "txtCodiceFiscale").Text = "brnmra50p70l219f";
                Banco.Clicca(schermo, "cmdCerca");
                Assert.Equal("Bruni", pazienti.Cast<Paziente>().Single().Cognome);
                Assert.Equal("91.49.2", ((List<PrestazioniCyvinia>)Banco.Campo<DataGridView>(schermo, "dtgAutorizzate").DataSource).Single().COD);
                // A code that matches no one ends with a message instead of an empty list.
                Banco.Campo<TextBox>(schermo, "txtCodiceFiscale").Text = "XXXXXX00X00X000X";
                Banco.Clicca(schermo, "cmdCerca");
                Assert.Equal("Nessun paziente trovato", programma.Dialoghi.Messaggi.Last());
            }
        }

        [Fact]
        public void Credenziali_memorizzate_e_mostrate_di_nuovo()
        {
            // No service is needed because the credentials are only stored in the database.
            using (var programma = new Programma("PIE", "ferrero", "ferrero1"))
            {
                var mostrate = new List<string>();
                // Each time the credentials dialog opens, records the username/password it shows,
                // types a new password and confirms with OK.
                programma.Dialoghi.Altro = form =>
                {
                    if (!(form is frmCredenzialiCyvinia))
                        return;
                    mostrate.Add(Banco.Campo<TextBox>(form, "TxtUsername").Text + "/" + Banco.Campo<TextBox>(form, "TxtPwd").Text);
                    Banco.Campo<TextBox>(form, "TxtPwd").Text = "segreta";
                    Banco.Clicca(form, "BtnOk");
                };
                programma.Clicca("Credenziali Cyvinia SAC");
                programma.Clicca("Credenziali Cyvinia SAC");
                // The first opening shows 99901 with an empty password; the second shows the
                // password saved by the first, proving it was stored and read again.
                Assert.Equal(new[] { "99901/", "99901/segreta" }, mostrate);
                // Descending option order puts the username row before the password row.
                Assert.Equal(new[] { "99901", "segreta" }, Banco.Righe("SELECT valore FROM user_opzioni WHERE id_medico = 'MED_PIE_1' ORDER BY opzione DESC").Select(r => r[0]));
            }
        }

        [Fact]
        public void InvioPpipModuliAmbulatoriali_scrive_il_json()
        {
            // The target file goes in a temporary folder and is read back after the menu command
            // finishes.
            string file = Path.Combine(Banco.CartellaTemporanea(), "prestazioni.json");
            using (new ServizioCyvinia())
            using (var programma = new Programma("PIE", "ferrero", "ferrero1"))
            {
                Credenziali();
                programma.Dialoghi.Risposta = testo => DialogResult.Yes;
                // The form here is the native dialog's wrapper; reflection gets its private owner
                // FileDialog, types the path into its private file-name combo and invokes the
                // handler of the Open/Save button, as if the user pressed Save. These are private
                // WinForms members, so a different framework build can break this.
                programma.Dialoghi.Altro = form =>
                {
                    var dialogo = (FileDialog)form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialogo)).Text = file;
                    typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialogo, new object[] { null, EventArgs.Empty });
                };
                programma.Clicca("Invio PPIP ai Moduli AMBULATORIALI Mw");
                // The written file is a JSON array, expected to hold exactly one prestazione with
                // its SPI code and description.
                var prestazioni = JArray.Parse(File.ReadAllText(file));
                Assert.Equal("89.01.1", (string)prestazioni.Single()["C_COD_SPI"]);
                Assert.Equal("Prima medicazione", (string)prestazioni.Single()["DESCRIZIONE"]);
            }
        }

        [Fact]
        public void Prerequisiti_codice_asl_di_quattro_caratteri_nell_elenco()
        {
            // CheckPrerequisiti returns null when the user is acceptable and otherwise a message
            // listing the problems.
            var logica = new CyviniaLogicIDE();
            Assert.Null(logica.CheckPrerequisiti(new User { CodiceAsl = "A601", CodiceRegione = "010", CodiceRegionale = "99901" }));
            // A four-character ASL code that is not in the accepted list is rejected with its own
            // message.
            Assert.Equal("Creazione MilleFlow Cyvinia: Codice ASL non selezionabile",
                logica.CheckPrerequisiti(new User { CodiceAsl = "A999", CodiceRegione = "010", CodiceRegionale = "99901" }));
            // A three-character code is reported as invalid inside the missing-information list,
            // which ends with ", . ".
            Assert.Equal("Creazione MilleFlow Cyvinia: mancano informazioni: Codice ASL non valido, . ",
                logica.CheckPrerequisiti(new User { CodiceAsl = "201", CodiceRegione = "010", CodiceRegionale = "99901" }));
            // A missing ASL code adds both the missing-field entry and the invalid-code entry.
            Assert.Equal("Creazione MilleFlow Cyvinia: mancano informazioni: Codice ASL, Codice ASL non valido, . ",
                logica.CheckPrerequisiti(new User { CodiceRegione = "010", CodiceRegionale = "99901" }));
        }

        [Fact]
        public void Transcodifica_spi_per_contratto()
        {
            // The transcoder maps an SPI code, ASL and contract type to a PPIP code; the same SPI
            // code gives 1002 or 2002 depending on the contract, and an unknown code gives null.
            var transcoder = new CyviniaTranscoder();
            Assert.Equal("1002", transcoder.GetCodicePPIP("clSrCon_00190_0007", "A601", TipoContratto.MedicinaGenerale).Id);
            Assert.Equal("2002", transcoder.GetCodicePPIP("clSrCon_00190_0007", "A601", TipoContratto.Privato).Id);
            Assert.Equal("1001", transcoder.GetCodicePPIP("clSrCon_00695_0006", "A601", TipoContratto.Privato).Id);
            Assert.Null(transcoder.GetCodicePPIP("clSrCon_99999_0000", "A601", TipoContratto.MedicinaGenerale));
            // GetCodiciPPIP is compared in order, so this order is part of what is tested.
            Assert.Equal(new[] { "clSrCon_00695_0006", "clSrCon_00190_0007", "clSrCon_00184_0002", "clSrCon_00861_0001" },
                transcoder.GetCodiciPPIP("A601", TipoContratto.MedicinaGenerale));
        }

        [Fact]
        public void Client_errori_del_servizio_e_proxy_del_medico()
        {
            // Without a running service, an empty address makes the client throw a generic
            // Exception with a fixed message.
            var client = new CyviniaClient("99901", "opuscolo");
            Assert.Equal("Server non raggiungibile", Assert.Throws<Exception>(() => client.GetAllPrestazioni("", "X")).Message);
            using (new ServizioCyvinia())
            {
                // SetPrestazioni returns success in Key and the service's text in Value; an
                // unknown code fails.
                KeyValuePair<bool, string> esito = client.SetPrestazioni(Url, "BRNFNC45A15L219E", "9999", DateTime.Today);
                Assert.False(esito.Key);
                Assert.Contains("Prestazione sconosciuta", esito.Value);
                Assert.True(client.SetPrestazioni(Url, "BRNFNC45A15L219E", "1001", DateTime.Today).Key);
                // A second registration of the same code and date is reported as already
                // registered.
                Assert.Contains("gia' registrata", client.SetPrestazioni(Url, "BRNFNC45A15L219E", "1001", DateTime.Today).Value);
                // Deletion must match the registered date; the day before returns false.
                Assert.False(client.DeletePrestazioni(Url, "BRNFNC45A15L219E", "1001", DateTime.Today.AddDays(-1)));
                Assert.True(client.DeletePrestazioni(Url, "BRNFNC45A15L219E", "1001", DateTime.Today));
            }

            // The database is loaded before seeding credentials and proxy options for the manager.
            Banco.CaricaDb("PIE");
            Credenziali();
            // The CASE sets the proxy address and proxy username, and the ELSE gives every other
            // opzioni row the value 'segreta', which the password assertion below relies on.
            Banco.Esegui("UPDATE opzioni SET valore = CASE nome WHEN 'IndirizzoProxy' THEN 'http://127.0.0.1:3128' WHEN 'username' THEN 'utente' ELSE 'segreta' END");
            var medico = new User { CodiceAsl = "A601", CodiceRegionale = "99901", IdMw = new IdMwUser { IdStr = "MED_PIE_1" } };
            var manager = new CyviniaManager(medico, new CyviniaLogica());
            // Inizializza builds the private client, whose private proxy must carry the username
            // and password set above.
            manager.Inizializza();
            var proxy = Banco.Campo<WebProxy>(Banco.Campo<CyviniaClient>(manager, "cliente"), "_proxy");
            var credenziali = (NetworkCredential)proxy.Credentials;
            Assert.Equal("utente", credenziali.UserName);
            Assert.Equal("segreta", credenziali.Password);
        }
    }
}
