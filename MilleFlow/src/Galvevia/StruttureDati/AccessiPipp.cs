/*
 * Holds AccessiBase's doctor and patient fields plus birth date, sex, two six-character ISTAT
 * fields, an address, a date and a code, and renders them as one fixed-width line. The full
 * constructor validates all fourteen arguments, first for emptiness and then for length, before
 * storing any of them. Serialize joins the fields in a fixed column order with space padding, so a
 * record built straight from that constructor is 3+3+16+2+40+40+8+1+6+16+19+6+40+8+2 = 210
 * characters.
 */
namespace MilleFlow.Galvevia.StruttureDati
{
	using System;
	using System.Windows.Forms;
	using System.Text;
	using Newtonsoft.Json;

	public class AccessiPipp : AccessiBase
	{
		#region Member

		/// <summary>
		/// These are exposed only through getters, so the constructors are the only code that sets
		/// them.
		/// </summary>
		private string assDataNascita;
		private string assSesso;
		private string assIstatcomunenascita;
		private string pippIstatComune;
		private string pippIndirizzo;
		private string pippData;
		private string pippCodice;
		#endregion

		#region Properties

		public string AssDataNascita
		{
			get { return assDataNascita; }
		}

		public string AssSesso
		{
			get { return assSesso; }
		}

		public string AssIstatComuneNascita
		{
			get { return assIstatcomunenascita; }
		}

		public string PippIstatComune
		{
			get { return pippIstatComune; }
		}

		public string PippIndirizzo
		{
			get { return pippIndirizzo; }
		}

		public string PippData
		{
			get { return pippData; }
		}

		public string PippCodice
		{
			get { return pippCodice; }
		}

		#endregion

		/// <summary>
		/// Leaves every field empty. Serialize then yields only the three 40-space padded fields
		/// plus the 19 filler spaces, which is 139 characters.
		/// </summary>
		public AccessiPipp():
		base()
		{
			assDataNascita  = String.Empty;
			assSesso  = String.Empty;
			assIstatcomunenascita  = String.Empty;
			pippIstatComune  = String.Empty;
			pippIndirizzo  = String.Empty;
			pippData  = String.Empty;
			pippCodice  = String.Empty;
		}

		public AccessiPipp(string mmg_regione,string mmg_asl,string mmg_distretto,string mmg_cf,string ass_cognome,string ass_nome,string ass_cf,string ass_data_nascita,string ass_sesso,string ass_istat_comune_nascita,string pipp_istat_comune,string pipp_indirizzo,string pipp_data,string pipp_codice)
		:base()
		{
			assDataNascita  = String.Empty;
			assSesso  = String.Empty;
			assIstatcomunenascita  = String.Empty;
			pippIstatComune  = String.Empty;
			pippIndirizzo  = String.Empty;
			pippData  = String.Empty;
			pippCodice  = String.Empty;

			// All emptiness checks come first, so a missing argument raises ArgumentNullException
			// before any length is checked.
			if(String.IsNullOrEmpty(mmg_regione))
			{
				throw new ArgumentNullException("mmg_regione", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(mmg_asl))
			{
				throw new ArgumentNullException("mmg_asl", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(mmg_distretto))
			{
				throw new ArgumentNullException("mmg_distretto", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(mmg_cf))
			{
				throw new ArgumentNullException("mmg_cf", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(ass_cognome))
			{
				throw new ArgumentNullException("ass_cognome", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(ass_nome))
			{
				throw new ArgumentNullException("ass_nome", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(ass_cf))
			{
				throw new ArgumentNullException("ass_cf", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(ass_data_nascita))
			{
				throw new ArgumentNullException("ass_data_nascita", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(ass_sesso))
			{
				throw new ArgumentNullException("ass_sesso", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(ass_istat_comune_nascita))
			{
				throw new ArgumentNullException("ass_istat_comune_nascita", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(pipp_istat_comune))
			{
				throw new ArgumentNullException("pipp_istat_comune", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(pipp_indirizzo))
			{
				throw new ArgumentNullException("pipp_indirizzo", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(pipp_data))
			{
				throw new ArgumentNullException("pipp_data", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(pipp_codice))
			{
				throw new ArgumentNullException("pipp_codice", "Parametro obbligatorio");
			}

			// These fields need an exact length: regione 3, asl 3, distretto 2, both fiscal codes
			// 16, birth date 8, sex 1, both ISTAT fields 6, pipp_data 8 and pipp_codice 2.
			// Surname, first name and address only need to be 40 or fewer characters.
			if(mmg_regione.Length != 3)
			{
				throw new ArgumentOutOfRangeException("mmg_regione non contiene la lunghezza di caratteri richiesta");
			}

			if(mmg_asl.Length != 3)
			{
				throw new ArgumentOutOfRangeException("mmg_asl non contiene la lunghezza di caratteri richiesta");
			}

			if(mmg_distretto.Length != 2)
			{
				throw new ArgumentOutOfRangeException("mmg_distretto non contiene la lunghezza di caratteri richiesta");
			}

			if(mmg_cf.Length != 16)
			{
				throw new ArgumentOutOfRangeException("mmg_cf non contiene la lunghezza di caratteri richiesta");
			}

			if(ass_cognome.Length > 40)
			{
				throw new ArgumentOutOfRangeException("ass_cognome non contiene la lunghezza di caratteri richiesta");
			}

			if(ass_nome.Length > 40)
			{
				throw new ArgumentOutOfRangeException("ass_nome non contiene la lunghezza di caratteri richiesta");
			}

			if(ass_cf.Length != 16)
			{
				throw new ArgumentOutOfRangeException("ass_cf non contiene la lunghezza di caratteri richiesta");
			}

			// The dates are checked for length alone, so any eight characters pass, whatever their
			// content.
			if(ass_data_nascita.Length != 8)
			{
				throw new ArgumentOutOfRangeException("ass_data_nascita non contiene la lunghezza di caratteri richiesta");
			}

			// Only the length is checked, so any single character is accepted as the sex.
			if(ass_sesso.Length != 1)
			{
				throw new ArgumentOutOfRangeException("ass_sesso non contiene la lunghezza di caratteri richiesta");
			}

			if(ass_istat_comune_nascita.Length != 6)
			{
				throw new ArgumentOutOfRangeException("ass_istat_comune_nascita non contiene la lunghezza di caratteri richiesta");
			}

			if(pipp_istat_comune.Length != 6)
			{
				throw new ArgumentOutOfRangeException("pipp_istat_comune non contiene la lunghezza di caratteri richiesta");
			}

			if(pipp_indirizzo.Length > 40)
			{
				throw new ArgumentOutOfRangeException("pipp_indirizzo non contiene la lunghezza di caratteri richiesta");
			}

			if(pipp_data.Length != 8)
			{
				throw new ArgumentOutOfRangeException("pipp_data non contiene la lunghezza di caratteri richiesta");
			}

			if(pipp_codice.Length != 2)
			{
				throw new ArgumentOutOfRangeException("pipp_codice non contiene la lunghezza di caratteri richiesta");
			}

			// These lines run only after every check has passed. The base fields go through
			// AccessiBase's setters because its backing fields are private.
			MmgRegione = mmg_regione;
			MmgAsl = mmg_asl;
			MmgDistretto = mmg_distretto;
			MmgCf  = mmg_cf;
			AssCognome = ass_cognome;
			AssNome = ass_nome;
			AssCf = ass_cf ;
			assDataNascita = ass_data_nascita;
			assSesso = ass_sesso;
			assIstatcomunenascita = ass_istat_comune_nascita;
			pippIstatComune = pipp_istat_comune;
			pippIndirizzo = pipp_indirizzo;
			pippData = pipp_data;
			pippCodice = pipp_codice;
		}

		public static string Serialize(AccessiPipp my)
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				sb.Append(my.MmgRegione);
				sb.Append(my.MmgAsl);
				// As in AccessiAdp, MmgCf (columns 7-22) comes before MmgDistretto (columns
				// 23-24).
				sb.Append(my.MmgCf);
				sb.Append(my.MmgDistretto);
				sb.Append(pad(my.AssCognome, 40));
				sb.Append(pad(my.AssNome, 40));
				// The birth data sits between the names and the fiscal code: birth date in
				// 105-112, sex in 113, birth ISTAT code in 114-119, then AssCf in 120-135.
				sb.Append(my.AssDataNascita);
				sb.Append(my.AssSesso);
				sb.Append(my.AssIstatComuneNascita);
				sb.Append(my.AssCf);
				// The 19 spaces fill columns 136-154. PippIstatComune follows at 155-160, the
				// padded address at 161-200, PippData at 201-208 and PippCodice at 209-210.
				sb.Append(space(19));
				sb.Append(my.PippIstatComune);
				sb.Append(pad(my.PippIndirizzo, 40));
				sb.Append(my.PippData);
				sb.Append(my.PippCodice);
			}
			catch (Exception Ex)
			{
				throw Ex;
			}
			return(sb.ToString());
		}
		
	}
}
