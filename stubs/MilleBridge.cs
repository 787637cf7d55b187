// Stand-in for the host's database layer (namespaces MilleBridge, MilleBridge.DBModel,
// MilleBridge.Adapter and MilleBridge.Adapter.Interface): parameterized SQL through Npgsql on the
// stand-in host database (stubs/db/milleps.sql).
using System;
using System.Collections.Generic;
using System.Linq;
using Beans;
using Beans.Interface;
using MilleBridge.Adapter.Interface;
using MilleBridge.DBModel;
using Npgsql;
using Utility;

namespace MilleBridge.DBModel
{
    public class user_opzioni
    {
        public string opzione { get; set; }
        public string valore { get; set; }
    }
}

namespace MilleBridge.Adapter.Interface
{
    public interface IImpegnativaAdapter<T>
    {
        List<T> GetImpegnative(object p1, DateTime inizio, object p3, DateTime fine, string idMedico, bool p6, object p7, bool p8, bool p9, bool p10, bool p11, bool p12, List<TipoImpegnativa> tipi);
    }

    public interface ITerapiaAdapter<T>
    {
        T GetTerapiaByID(string idPrescrizione, string idPaziente);
    }

    public interface IProblemaPrescrAdapter<T>
    {
        T GetProblemaByID(string idProblema, string idPaziente);
    }

    public interface IPatientAdapter<T>
    {
        T GetPatientFromId(string idMw);
        List<T> GetPatientFromIdLst(List<string> ids);
        IEnumerable<T> SearchPatient(string cognome, string nome, int p3, bool p4, bool p5, string userId);
        T GetPatientFromCF(string userId, string codiceFiscale);
        List<T> GetPatientFromIdUser(string idMedico, DateTime data);
    }

    public interface IPpipPrescrAdapter<T>
    {
        List<T> GetPpip(object p1, string idMedico, object p3, DateTime dataInizio, DateTime dataFine, List<string> idPrescrizioni, object p7);
        void Insert(List<T> items, bool flag);
    }
}

namespace MilleBridge
{
    public class MilleDbStorage
    {
        private readonly DBConnectionParams connectionParams;

        public MilleDbStorage(DBConnectionParams connectionParams)
        {
            this.connectionParams = connectionParams;
        }

        internal static NpgsqlConnection Connect(DBConnectionParams p)
        {
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = p.Host, Port = p.Port, Database = p.Database, Username = p.User, Password = p.Password
            };
            var cnn = new NpgsqlConnection(builder.ConnectionString);
            cnn.Open();
            return cnn;
        }

        internal static List<T> Query<T>(DBConnectionParams p, string sql, Func<NpgsqlDataReader, T> map, params object[] args)
        {
            var result = new List<T>();
            using (var cnn = Connect(p))
            using (var cmd = Command(cnn, sql, args))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    result.Add(map(reader));
            }
            return result;
        }

        internal static int Execute(DBConnectionParams p, string sql, params object[] args)
        {
            using (var cnn = Connect(p))
            using (var cmd = Command(cnn, sql, args))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>The arguments are bound in order to the parameters @p0, @p1...</summary>
        private static NpgsqlCommand Command(NpgsqlConnection cnn, string sql, object[] args)
        {
            var cmd = new NpgsqlCommand(sql, cnn);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        internal static string Text(NpgsqlDataReader r, string column)
        {
            object value = r[column];
            return value == DBNull.Value ? null : Convert.ToString(value);
        }

        public string GetRecuperaCodiceRegione()
        {
            return Query(connectionParams, "SELECT codice_regione FROM pratica", r => Text(r, "codice_regione")).FirstOrDefault();
        }

        public List<user_opzioni> GetGenericUserOpzioni(string idMedico, bool useCache)
        {
            return Query(connectionParams, "SELECT opzione, valore FROM user_opzioni WHERE id_medico = @p0",
                r => new user_opzioni { opzione = Text(r, "opzione"), valore = Text(r, "valore") }, idMedico);
        }

        public void SetUserOpzioni(string idMedico, List<KeyValuePair<string, string>> opzioni)
        {
            foreach (var opzione in opzioni)
            {
                Execute(connectionParams,
                    "INSERT INTO user_opzioni (id_medico, opzione, valore) VALUES (@p0, @p1, @p2) " +
                    "ON CONFLICT (id_medico, opzione) DO UPDATE SET valore = EXCLUDED.valore",
                    idMedico, opzione.Key, opzione.Value);
            }
        }
    }
}

namespace MilleBridge.Adapter
{
    public class ImpegnativaAdapter : IImpegnativaAdapter<Impegnativa>
    {
        private readonly DBConnectionParams c;

        public ImpegnativaAdapter(DBConnectionParams c)
        {
            this.c = c;
        }

        /// <summary>The doctor's forms of the given kinds dated from inizio to fine, with their detail rows.</summary>
        public List<Impegnativa> GetImpegnative(object p1, DateTime inizio, object p3, DateTime fine, string idMedico, bool p6, object p7, bool p8, bool p9, bool p10, bool p11, bool p12, List<TipoImpegnativa> tipi)
        {
            var forme = MilleDbStorage.Query(c,
                "SELECT id, id_paziente, data FROM impegnative WHERE id_medico = @p0 AND data BETWEEN @p1 AND @p2 AND tipo = ANY(@p3) ORDER BY id",
                r => new KeyValuePair<int, Impegnativa>((int)r["id"], new Impegnativa
                {
                    Data = (DateTime)r["data"],
                    IdPazienteMw = new IdMw { IdStr = MilleDbStorage.Text(r, "id_paziente") },
                    ListaIdDettagli = new List<RigaImpegnativa>()
                }),
                idMedico, inizio.Date, fine.Date, tipi.Select(t => t.ToString()).ToArray());
            foreach (var forma in forme)
            {
                forma.Value.ListaIdDettagli.AddRange(MilleDbStorage.Query(c,
                    "SELECT id_prescrizione, numero_confezioni FROM righe_impegnativa WHERE id_impegnativa = @p0",
                    r => new RigaImpegnativa
                    {
                        IdPrescrizione = MilleDbStorage.Text(r, "id_prescrizione"),
                        NumeroConfezioni = r["numero_confezioni"] == DBNull.Value ? (double?)null : Convert.ToDouble(r["numero_confezioni"])
                    }, forma.Key));
            }
            return forme.Select(f => f.Value).ToList();
        }
    }

    public class TerapiaAdapter : ITerapiaAdapter<Terapia>
    {
        private readonly DBConnectionParams c;

        public TerapiaAdapter(DBConnectionParams c)
        {
            this.c = c;
        }

        public Terapia GetTerapiaByID(string idPrescrizione, string idPaziente)
        {
            return MilleDbStorage.Query(c,
                "SELECT * FROM terapie WHERE id_prescrizione = @p0 AND id_paziente = @p1",
                r => new Terapia
                {
                    Fascia = MilleDbStorage.Text(r, "fascia"),
                    CodiceMinsan = MilleDbStorage.Text(r, "codice_minsan"),
                    IdProblema = MilleDbStorage.Text(r, "id_problema"),
                    Quantita = r["quantita"] == DBNull.Value ? 0 : (int)r["quantita"],
                    CodiceMwIndotto = MilleDbStorage.Text(r, "codice_mw_indotto")
                }, idPrescrizione, idPaziente).FirstOrDefault();
        }
    }

    public class ProblemaPrescrAdapter : IProblemaPrescrAdapter<Problema>
    {
        private readonly DBConnectionParams c;

        public ProblemaPrescrAdapter(DBConnectionParams c)
        {
            this.c = c;
        }

        public Problema GetProblemaByID(string idProblema, string idPaziente)
        {
            return MilleDbStorage.Query(c,
                "SELECT icd9 FROM problemi WHERE id_problema = @p0 AND id_paziente = @p1",
                r => new Problema { Icd9 = MilleDbStorage.Text(r, "icd9") }, idProblema, idPaziente).FirstOrDefault();
        }
    }

    /// <summary>Patients of the host database as Beans.Paziente.</summary>
    public class PazienteAdapter : IPatientAdapter<IPaziente>
    {
        private readonly DBConnectionParams c;

        public PazienteAdapter(DBConnectionParams c)
        {
            this.c = c;
        }

        internal static Paziente Leggi(NpgsqlDataReader r)
        {
            Func<string, string> t = column => MilleDbStorage.Text(r, column);
            bool ssn = (bool)r["ssn"];
            var paziente = new Paziente
            {
                Id = t("id"),
                IdMw = new IdMw { IdStr = t("id") },
                IsSSN = ssn,
                TipoConvenzione = ssn ? Convenzione.SSN : Convenzione.Privato,
                Cognome = t("cognome"),
                Nome = t("nome"),
                DataNascita = r["data_nascita"] == DBNull.Value ? (DateTime?)null : (DateTime)r["data_nascita"],
                CodiceFiscale = t("codice_fiscale"),
                Sesso = t("sesso"),
                ComuneNascita = t("comune_nascita"),
                CodiceComuneNascita = t("istat_nascita"),
                CodiceCatastaleComuneNascita = t("catastale_nascita"),
                LivelloPrivacy = r["livello_privacy"] == DBNull.Value ? null : r["livello_privacy"],
                IdentificativoEsterno = new Dictionary<string, string>()
            };
            if (t("dom_via") != null)
                paziente.Domicilio = new Indirizzo { Via = t("dom_via"), Numero = t("dom_numero"), Comune = new Comune { CodiceIstat = t("dom_istat"), CodiceCatastale = t("dom_catastale") } };
            if (t("res_via") != null)
                paziente.Residenza = new Indirizzo { Via = t("res_via"), Numero = t("res_numero"), Comune = new Comune { CodiceIstat = t("res_istat"), CodiceCatastale = t("res_catastale") } };
            if (t("id_asl") != null)
                paziente.IdentificativoEsterno["IdAsl"] = t("id_asl");
            return paziente;
        }

        private List<IPaziente> Cerca(string where, params object[] args)
        {
            return MilleDbStorage.Query<IPaziente>(c, "SELECT * FROM pazienti WHERE " + where + " ORDER BY cognome, nome", Leggi, args);
        }

        public IPaziente GetPatientFromId(string idMw)
        {
            return Cerca("id = @p0", idMw).FirstOrDefault();
        }

        public List<IPaziente> GetPatientFromIdLst(List<string> ids)
        {
            return Cerca("id = ANY(@p0)", (object)ids.ToArray());
        }

        /// <summary>The user's patients whose surname and name begin with the given text, in any case.</summary>
        public IEnumerable<IPaziente> SearchPatient(string cognome, string nome, int p3, bool p4, bool p5, string userId)
        {
            return Cerca("id_medico = @p0 AND cognome ILIKE @p1 AND nome ILIKE @p2", userId, (cognome ?? "") + "%", (nome ?? "") + "%");
        }

        public IPaziente GetPatientFromCF(string userId, string codiceFiscale)
        {
            return Cerca("id_medico = @p0 AND codice_fiscale = @p1", userId, codiceFiscale).FirstOrDefault();
        }

        public List<IPaziente> GetPatientFromIdUser(string idMedico, DateTime data)
        {
            return Cerca("id_medico = @p0", idMedico);
        }
    }

    public class PazienteBaseAdapter : IPatientAdapter<IPazienteBase>
    {
        private readonly PazienteAdapter pazienti;

        public PazienteBaseAdapter(DBConnectionParams c)
        {
            pazienti = new PazienteAdapter(c);
        }

        public IPazienteBase GetPatientFromId(string idMw)
        {
            return pazienti.GetPatientFromId(idMw);
        }

        public List<IPazienteBase> GetPatientFromIdLst(List<string> ids)
        {
            return pazienti.GetPatientFromIdLst(ids).Cast<IPazienteBase>().ToList();
        }

        public IEnumerable<IPazienteBase> SearchPatient(string cognome, string nome, int p3, bool p4, bool p5, string userId)
        {
            return pazienti.SearchPatient(cognome, nome, p3, p4, p5, userId).Cast<IPazienteBase>();
        }

        public IPazienteBase GetPatientFromCF(string userId, string codiceFiscale)
        {
            return pazienti.GetPatientFromCF(userId, codiceFiscale);
        }

        public List<IPazienteBase> GetPatientFromIdUser(string idMedico, DateTime data)
        {
            return pazienti.GetPatientFromIdUser(idMedico, data).Cast<IPazienteBase>().ToList();
        }
    }

    /// <summary>
    /// The doctor's PPIP prescriptions; a prescription's IdPrestazioneOvisita is its service code,
    /// and Insert stores the state a prescription reached.
    /// </summary>
    public class PpipPrescrAdapter : IPpipPrescrAdapter<PPIP>
    {
        private readonly DBConnectionParams c;

        public PpipPrescrAdapter(DBConnectionParams c)
        {
            this.c = c;
        }

        public List<PPIP> GetPpip(object p1, string idMedico, object p3, DateTime dataInizio, DateTime dataFine, List<string> idPrescrizioni, object p7)
        {
            return MilleDbStorage.Query(c,
                "SELECT * FROM ppip WHERE id_medico = @p0 AND data_effettuazione BETWEEN @p1 AND @p2 AND (@p3::text[] IS NULL OR codice = ANY(@p3)) ORDER BY data_effettuazione",
                r => new PPIP
                {
                    IdPaziente = new IdMw { IdStr = MilleDbStorage.Text(r, "id_paziente") },
                    IdPrestazioneOvisita = MilleDbStorage.Text(r, "codice"),
                    Codice = MilleDbStorage.Text(r, "codice"),
                    NomePrestazione = MilleDbStorage.Text(r, "nome_prestazione"),
                    Descrizione = MilleDbStorage.Text(r, "descrizione"),
                    DataEffettuazione = (DateTime)r["data_effettuazione"],
                    Stato = MilleDbStorage.Text(r, "stato")
                },
                idMedico, dataInizio.Date, dataFine.Date, idPrescrizioni == null ? (object)null : idPrescrizioni.ToArray());
        }

        public void Insert(List<PPIP> items, bool flag)
        {
            foreach (PPIP ppip in items)
            {
                MilleDbStorage.Execute(c,
                    "UPDATE ppip SET stato = @p0 WHERE id_paziente = @p1 AND codice = @p2 AND data_effettuazione = @p3",
                    ppip.Stato, ppip.IdPaziente.IdStr, ppip.IdPrestazioneOvisita, ppip.DataEffettuazione.Date);
            }
        }
    }
}
