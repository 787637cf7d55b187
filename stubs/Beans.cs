// Stand-in for the host's bean library (namespaces Beans and Beans.Interface): plain data classes
// with the members MilleFlow and DAOBASE use, written from their callers.
using System;
using System.Collections.Generic;
using Eu.Dedalus.MilleCommons.Beans;

namespace Beans.Interface
{
    public interface IPazienteBase
    {
        string CodiceFiscale { get; }
    }
}

namespace Beans
{
    public interface IUser
    {
        string Username { get; }
        string CodiceAsl { get; }
        string CodiceRegione { get; }
        string CodiceRegionale { get; }
        string CodiceDistretto { get; }
        string CodiceFiscale { get; }
        string Cognome { get; }
        string Nome { get; }
        TipoContratto Contratto { get; }
        IdMwUser IdMw { get; }
    }

    public interface IPdsUser : IUser
    {
    }

    /// <summary>A practice user: the logged-in doctor, or the holder of SAML credentials.</summary>
    public class User : IPdsUser
    {
        public string Username { get; set; }
        public string CodiceAsl { get; set; }
        public string CodiceRegione { get; set; }
        public string CodiceRegionale { get; set; }
        public string CodiceDistretto { get; set; }
        public string CodiceFiscale { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
        public TipoContratto Contratto { get; set; }
        public IdMwUser IdMw { get; set; }
    }

    public class IdMw
    {
        public string IdStr { get; set; }
        public string IdEsa { get; set; }

        public override string ToString()
        {
            return IdStr;
        }
    }

    public class IdMwUser : IdMw
    {
    }

    public class Credenziali
    {
        public bool ProxyEnabled { get; set; }
        public string ProxyServer { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public enum Convenzione
    {
        SSN,
        Privato
    }

    public interface IPaziente : Interface.IPazienteBase
    {
        Convenzione TipoConvenzione { get; }
    }

    public class Comune
    {
        public string CodiceCatastale { get; set; }
        public string CodiceIstat { get; set; }
    }

    public class Indirizzo
    {
        public Comune Comune { get; set; }
        public string Via { get; set; }
        public string Numero { get; set; }
    }

    public class Paziente : IPaziente
    {
        public string Id { get; set; }
        public IdMw IdMw { get; set; }
        public bool IsSSN { get; set; }
        public Convenzione TipoConvenzione { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
        public DateTime? DataNascita { get; set; }
        public string CodiceFiscale { get; set; }
        public string ComuneNascita { get; set; }
        public string CodiceComuneNascita { get; set; }
        public string CodiceCatastaleComuneNascita { get; set; }
        public Indirizzo Domicilio { get; set; }
        public Indirizzo Residenza { get; set; }
        public object Sesso { get; set; }
        public object LivelloPrivacy { get; set; }
        public Dictionary<string, string> IdentificativoEsterno { get; set; }
        public string ErrorMessage { get; set; }
    }

    public enum Tipologia
    {
        apertura_Cco,
        accesso
    }

    public class Visita
    {
        public IdMw IdPaziente { get; set; }
        public Tipologia Tipologia { get; set; }
        public DateTime DataEffettuazione { get; set; }
        public string NomePrestazione { get; set; }
        public string IdPrestazioneOvisita { get; set; }
        public string Nota { get; set; }
    }

    public class PPIP : Visita
    {
        public string Codice { get; set; }
        public string Stato { get; set; }
        public string Descrizione { get; set; }
        public string ModoErogazione { get; set; }
        public int Quantita { get; set; }
        public string Ricetta { get; set; }
        public bool Ssn { get; set; }
        public string Note { get { return Nota; } }
    }

    public class Assistito59Bis
    {
        public Assistito59Bis()
        {
            Ppips = new List<PPIP>();
            Visite = new List<Visita>();
            IdentificativoEsterno = new Dictionary<string, string>();
        }

        public string Id { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
        public DateTime? DataNascita { get; set; }
        public string CodiceFiscale { get; set; }
        public string ComuneNascita { get; set; }
        public string ComuneNascitaCodiceIstat { get; set; }
        public string ComuneNascitaCodiceCatastale { get; set; }
        public string ComuneDomicilioCodiceIstat { get; set; }
        public string ComuneDomicilioCodiceCatastale { get; set; }
        public string IndirizzoDomicilio { get; set; }
        public object Sesso { get; set; }
        public object LivelloPrivacy { get; set; }
        public Dictionary<string, string> IdentificativoEsterno { get; set; }
        public string ErrorMessage { get; set; }
        public List<PPIP> Ppips { get; set; }
        public List<Visita> Visite { get; set; }

        public string Codice { get { return Id; } }
        public string SsnStr { get { return CodiceFiscale; } }
        public int PpiPipAttivo { get { return Ppips.Count; } }
    }

    public enum TipoImpegnativa
    {
        SSR,
        Privata
    }

    public class RigaImpegnativa
    {
        public string IdPrescrizione { get; set; }
        public double? NumeroConfezioni { get; set; }
    }

    public class Impegnativa
    {
        public DateTime Data { get; set; }
        public IdMw IdPazienteMw { get; set; }
        public List<RigaImpegnativa> ListaIdDettagli { get; set; }
    }

    public class Terapia
    {
        public string Fascia { get; set; }
        public string CodiceMinsan { get; set; }
        public string IdProblema { get; set; }
        public int Quantita { get; set; }
        public string CodiceMwIndotto { get; set; }
    }

    public class Problema
    {
        public string Icd9 { get; set; }
    }
}

namespace Eu.Dedalus.MilleCommons.Beans
{
    public enum TipoContratto
    {
        MedicinaGenerale,
        Pediatria,
        PDF,
        Privato
    }
}

namespace Eu.Dedalus.MilleCommons.Beans.Beans
{
    public static class GenericExtensionMethods
    {
        /// <summary>Turns hexadecimal text, two digits a character, back into the text.</summary>
        public static string esa2string(this string esa)
        {
            if (string.IsNullOrEmpty(esa))
                return esa;
            char[] chars = new char[esa.Length / 2];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)Convert.ToByte(esa.Substring(i * 2, 2), 16);
            return new string(chars);
        }
    }
}
