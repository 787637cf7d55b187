/*
 * Holds AccessiBase's doctor and patient fields plus an access date and reason, and renders them
 * as one fixed-width text line. The full constructor checks every argument before storing any of
 * them. Serialize then lays the fields out at set widths, so a record built straight from that
 * constructor serializes to 200 characters.
 */
namespace MilleFlow.Galvevia.StruttureDati
{
	using System;
	using System.Windows.Forms;
	using System.Text;
	using Newtonsoft.Json;

	public class AccessiAdp : AccessiBase
	{
		#region Member

		/// <summary>
		/// Outside code can only read these, since only the constructors set them, whereas the base
		/// fields have public setters.
		/// </summary>
		private string assDataAccesso;
		private string assMotivoAccesso;
		#endregion

		#region Properties

		public string AssDataAccesso
		{
			get { return assDataAccesso; }
		}

		public string AssMotivoAccesso
		{
			get { return assMotivoAccesso; }
		}

		#endregion

		/// <summary>
		/// Leaves every field empty. Serialize on such an instance gives 40+40 padded name blanks,
		/// 22 filler spaces and 50 reason blanks, which is 152 characters.
		/// </summary>
		public AccessiAdp():
		base()
		{
			assDataAccesso  = String.Empty;
			assMotivoAccesso  = String.Empty;
		}

		public AccessiAdp(string mmg_regione,string mmg_asl,string mmg_distretto,string mmg_cf,string ass_cognome,string ass_nome,string ass_cf,string ass_data_accesso,string ass_motivo_accesso)
		:base()
		{
			assDataAccesso  = String.Empty;
			assMotivoAccesso  = String.Empty;

			// Every emptiness check runs before any length check, so a null or empty argument
			// raises ArgumentNullException even when another argument has the wrong length.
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

			if(String.IsNullOrEmpty(ass_data_accesso))
			{
				throw new ArgumentNullException("ass_data_accesso", "Parametro obbligatorio");
			}

			if(String.IsNullOrEmpty(ass_motivo_accesso))
			{
				throw new ArgumentNullException("ass_motivo_accesso", "Parametro obbligatorio");
			}

			// The codes and both fiscal-code fields must match their width exactly (3, 3, 2, 16,
			// 16, 8). Surname, first name and reason only have an upper bound, and Serialize
			// space-pads them.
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

			if(ass_data_accesso.Length != 8)
			{
				throw new ArgumentOutOfRangeException("ass_data_accesso non contiene la lunghezza di caratteri richiesta");
			}

			if(ass_motivo_accesso.Length > 50)
			{
				throw new ArgumentOutOfRangeException("ass_motivo_accesso non contiene la lunghezza di caratteri richiesta");
			}

			MmgRegione = mmg_regione;
			MmgAsl = mmg_asl;
			MmgDistretto = mmg_distretto;
			MmgCf  = mmg_cf;
			AssCognome = ass_cognome;
			AssNome = ass_nome;
			AssCf = ass_cf ;
			assDataAccesso = ass_data_accesso;
			assMotivoAccesso = ass_motivo_accesso;
		}

		public static string Serialize(AccessiAdp my)
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				sb.Append(my.MmgRegione);
				sb.Append(my.MmgAsl);
				// MmgCf comes before MmgDistretto in the record, which is the reverse of the
				// constructor's parameter order, so MmgCf fills columns 7-22 and MmgDistretto
				// fills columns 23-24.
				sb.Append(my.MmgCf);
				sb.Append(my.MmgDistretto);
				sb.Append(pad(my.AssCognome, 40));
				sb.Append(pad(my.AssNome, 40));
				sb.Append(my.AssCf);
				// The 22 spaces fill columns 121-142, between AssCf (105-120) and the 8-character
				// date (143-150). The reason then takes columns 151-200.
				sb.Append(space(22));
				sb.Append(my.AssDataAccesso);
				sb.Append(pad(my.AssMotivoAccesso, 50));
			}
			catch (Exception Ex)
			{
				throw Ex;
			}
			return(sb.ToString());
		}
	}
}
