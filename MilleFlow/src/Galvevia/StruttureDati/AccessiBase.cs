/*
 * Base for the access record types. It holds the doctor and patient identity fields, starts them
 * all as empty strings, and supplies the space helpers that the derived Serialize methods use for
 * fixed-width output. Its setters do no length checks; only the derived constructors enforce
 * widths.
 */
namespace MilleFlow.Galvevia.StruttureDati
{
	using System;
	using System.Windows.Forms;

	public class AccessiBase
	{
		#region Member

		private string mmgRegione;
		private string mmgAsl;
		private string mmgDistretto;
		private string mmgCf;
		private string assCognome;
		private string assNome;
		private string assCf;
		#endregion

		#region Properties

		public string MmgRegione
		{
			get { return mmgRegione; }
			set { mmgRegione = value;}
		}

		public string MmgAsl
		{
			get { return mmgAsl; }
			set { mmgAsl = value;}
		}

		public string MmgDistretto
		{
			get { return mmgDistretto; }
			set { mmgDistretto = value;}
		}

		public string MmgCf
		{
			get { return mmgCf; }
			set { mmgCf = value;}
		}

		public string AssCognome
		{
			get { return assCognome; }
			set { assCognome = value;}
		}

		public string AssNome
		{
			get { return assNome; }
			set { assNome = value;}
		}

		public string AssCf
		{
			get { return assCf; }
			set { assCf = value;}
		}

		#endregion

		public AccessiBase()
		{
			mmgRegione = String.Empty;
			mmgAsl  = String.Empty;
			mmgDistretto  = String.Empty;
			mmgCf  = String.Empty;
			assCognome  = String.Empty;
			assNome  = String.Empty;
			assCf  = String.Empty;
		}

		public static string space(int nspace)
		{
			return("".PadRight(nspace));
		}

		/// <summary>
		/// Returns exactly ncar characters. For example, pad("ABC", 5) gives "ABC" plus two spaces,
		/// pad("ABCDEFGH", 5) gives "ABCDE", and null or empty gives ncar spaces.
		/// </summary>
		public static string pad(string stringa, int ncar)
		{
			int len = 0;
			if(String.IsNullOrEmpty(stringa))
			{
				return(space(ncar));
			}
			len = stringa.Length;
			// Math.Max keeps the count at 1 or more, because PadRight throws on a negative count
			// when stringa is longer than ncar.
			stringa += space(Math.Max((ncar-len),1));
			return(stringa.Substring(0,ncar));
		}
	}
}
