/*
 * Reads and updates the host database for the screens: users at login, and PPIP rows by doctor,
 * period and kind. Each query goes through Comando, which opens one Npgsql connection on first use
 * and keeps it on the instance until Disconnetti closes it. Every PPIP query selects the same
 * column list and maps rows through LeggiPpip, with Testo turning SQL NULL into null. Patient
 * lookup takes a different path: it builds its own connection parameters from the same connection
 * string.
 */
using System;
using System.Collections.Generic;
using Beans;
using Eu.Dedalus.MilleCommons.Beans;
using Millennium.Millewin.Contract;
using Npgsql;
using Utility;

namespace DAO.Sylenor
{
    /// <summary>
    /// The connector to the host database (milleps) that MilleFlow's screens call. One connection is
    /// opened on the first query and kept until Disconnetti.
    /// </summary>
    public class Millewin : IMillewin
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(Millewin));

        /// <summary>
        /// Both PPIP queries select exactly these columns, and LeggiPpip reads each of them by
        /// name. A column missing from this list makes the reader's indexer throw when a row is
        /// mapped.
        /// </summary>
        private const string ColonnePpip = "id_prestazione, id_paziente, codice, nome_prestazione, descrizione, data_effettuazione, tipologia, stato, nota, modo_erogazione, quantita, ricetta, ssn";

        /// <summary>
        /// Null until the first query, and null again after Disconnetti; every command of this
        /// instance shares it.
        /// </summary>
        private NpgsqlConnection connessione;

        /// <summary>
        /// Callers dispose the command they get, but not the connection, which stays open for the
        /// next query.
        /// </summary>
        private NpgsqlCommand Comando(string sql)
        {
            if (connessione == null)
            {
                connessione = new NpgsqlConnection(GenericUtils.MilleDbCnnString());
                connessione.Open();
            }
            // The connection is opened before the command is built, so the caller can execute the
            // command at once.
            return new NpgsqlCommand(sql, connessione);
        }

        public void Disconnetti()
        {
            // Does nothing when no connection is open. After it runs, the next Comando opens a new
            // connection.
            if (connessione != null)
            {
                connessione.Close();
                connessione = null;
                logger.Info("Disconnesso da milleps");
            }
        }

        /// <summary>
        /// Returns the user with this name and password, or null when the pair is wrong.
        /// </summary>
        public IUser Autentica(string username, string password)
        {
            using (NpgsqlCommand cmd = Comando("SELECT * FROM utenti WHERE username = @username AND password = @password"))
            {
                // A null name or password is sent as an empty string.
                cmd.Parameters.AddWithValue("username", username ?? "");
                cmd.Parameters.AddWithValue("password", password ?? "");
                using (NpgsqlDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read())
                    {
                        // No matching row means the name and password pair was wrong.
                        return null;
                    }
                    // Only the first matching row is used. Enum.Parse on the contratto text throws
                    // when the column is NULL or names no TipoContratto member.
                    return new User
                    {
                        Username = Testo(r, "username"),
                        Cognome = Testo(r, "cognome"),
                        Nome = Testo(r, "nome"),
                        CodiceFiscale = Testo(r, "codice_fiscale"),
                        CodiceRegione = Testo(r, "codice_regione"),
                        CodiceAsl = Testo(r, "codice_asl"),
                        CodiceDistretto = Testo(r, "codice_distretto"),
                        CodiceRegionale = Testo(r, "codice_regionale"),
                        Contratto = (TipoContratto)Enum.Parse(typeof(TipoContratto), Testo(r, "contratto")),
                        IdMw = new IdMwUser { IdStr = Testo(r, "id"), IdEsa = Testo(r, "id_esa") }
                    };
                }
            }
        }

        public Paziente GetPazientePerFlussi(string idPaziente)
        {
            // Does not use the shared connection; the adapter gets parameters parsed from the
            // connection string on each call.
            DBConnectionParams parametri = GenericUtils.GetParamsFromMillePs_dsn(GenericUtils.MilleDbCnnString());
            return (Paziente)new MilleBridge.Adapter.PazienteAdapter(parametri).GetPatientFromId(idPaziente);
        }

        /// <summary>
        /// The doctor's active services of one kind dated from dal to al; flag picks the home-care
        /// (ADI) ones.
        /// </summary>
        public List<PPIP> GetListaPPIP(DateTime dal, DateTime al, IdMwUser idMw, int tipo, bool flag)
        {
            // BETWEEN includes both ends. Both bounds are passed with their time part removed, so
            // the al day itself is part of the period.
            using (NpgsqlCommand cmd = Comando("SELECT " + ColonnePpip + " FROM ppip WHERE id_medico = @medico AND attivo" +
                " AND data_effettuazione BETWEEN @dal AND @al AND tipo = @tipo AND adi = @adi ORDER BY data_effettuazione, id_prestazione"))
            {
                cmd.Parameters.AddWithValue("medico", idMw.IdStr);
                cmd.Parameters.AddWithValue("dal", dal.Date);
                cmd.Parameters.AddWithValue("al", al.Date);
                cmd.Parameters.AddWithValue("tipo", tipo);
                cmd.Parameters.AddWithValue("adi", flag);
                return LeggiPpip(cmd);
            }
        }

        /// <summary>
        /// The doctor's active home-care visits of one kind dated from dataInizio to dataFine that
        /// come from one of the given origins.
        /// </summary>
        public List<Visita> GetListaPPIPAdiADpAttive(DateTime dataInizio, DateTime dataFine, IdMwUser userMw, int tipologia, List<string> provenienza)
        {
            using (NpgsqlCommand cmd = Comando("SELECT " + ColonnePpip + " FROM ppip WHERE id_medico = @medico AND attivo AND adi" +
                " AND data_effettuazione BETWEEN @dal AND @al AND tipo = @tipo AND provenienza = ANY(@provenienza) ORDER BY data_effettuazione, id_prestazione"))
            {
                cmd.Parameters.AddWithValue("medico", userMw.IdStr);
                cmd.Parameters.AddWithValue("dal", dataInizio.Date);
                cmd.Parameters.AddWithValue("al", dataFine.Date);
                cmd.Parameters.AddWithValue("tipo", tipologia);
                // Sent as an array for = ANY(...). An empty list matches no row.
                cmd.Parameters.AddWithValue("provenienza", provenienza.ToArray());
                // Each mapped PPIP is put into the result as a Visita, keeping the query's order.
                return LeggiPpip(cmd).ConvertAll<Visita>(v => v);
            }
        }

        /// <summary>
        /// Takes the service out of every later list and keeps the note on it.
        /// </summary>
        public void DisattivaPPIP(string idPaziente, string idPrestazioneOvisita, string nota)
        {
            // Changes only the row that matches both the patient and the service. When none
            // matches, nothing happens and no error is raised.
            using (NpgsqlCommand cmd = Comando("UPDATE ppip SET attivo = false, nota = @nota WHERE id_paziente = @paziente AND id_prestazione = @prestazione"))
            {
                // A null note is stored as SQL NULL rather than as text.
                cmd.Parameters.AddWithValue("nota", (object)nota ?? DBNull.Value);
                cmd.Parameters.AddWithValue("paziente", idPaziente);
                cmd.Parameters.AddWithValue("prestazione", idPrestazioneOvisita);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads every row into a list in the query's ORDER BY order; the reader is closed before
        /// the list is returned.
        /// </summary>
        private static List<PPIP> LeggiPpip(NpgsqlCommand cmd)
        {
            List<PPIP> lista = new List<PPIP>();
            using (NpgsqlDataReader r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    // NULL is mapped as follows: quantita becomes 0, ssn becomes false, stato
                    // becomes "". A NULL data_effettuazione or tipologia throws, through the cast
                    // or Enum.Parse.
                    lista.Add(new PPIP
                    {
                        IdPrestazioneOvisita = Testo(r, "id_prestazione"),
                        IdPaziente = new IdMw { IdStr = Testo(r, "id_paziente") },
                        Codice = Testo(r, "codice"),
                        NomePrestazione = Testo(r, "nome_prestazione"),
                        Descrizione = Testo(r, "descrizione"),
                        DataEffettuazione = (DateTime)r["data_effettuazione"],
                        Tipologia = (Tipologia)Enum.Parse(typeof(Tipologia), Testo(r, "tipologia")),
                        Stato = Testo(r, "stato") ?? "",
                        Nota = Testo(r, "nota"),
                        ModoErogazione = Testo(r, "modo_erogazione"),
                        Quantita = r["quantita"] == DBNull.Value ? 0 : (int)r["quantita"],
                        Ricetta = Testo(r, "ricetta"),
                        Ssn = r["ssn"] != DBNull.Value && (bool)r["ssn"]
                    });
                }
            }
            return lista;
        }

        private static string Testo(NpgsqlDataReader r, string colonna)
        {
            object valore = r[colonna];
            // Values that are not NULL are turned into text with Convert.ToString.
            return valore == DBNull.Value ? null : Convert.ToString(valore);
        }
    }
}
