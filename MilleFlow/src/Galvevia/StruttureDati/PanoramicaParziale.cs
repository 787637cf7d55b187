/*
 * Plain mutable holder of seven property-backed values and one public field, with no validation or
 * behaviour of its own.
 */
namespace MilleFlow.Galvevia.StruttureDati
{
	using System;

	public class PanoramicaParziale
	{
		#region Members

		private string codiceFiscalePaziente;
		private DateTime dataPrescrizione;
		private string codiceMinsan;
		private string icd9problema;
		private bool suggerita;
		private int numeroPezzi;
		private string tipoPrescrizione;
		/// <summary>
		/// This is a public field, while every other value sits behind a property.
		/// </summary>
		public string CodiceRegionaleMedico;
		#endregion

		#region Properties

		public string CodiceFiscalePaziente
		{
			get { return codiceFiscalePaziente; }
			set { codiceFiscalePaziente = value;}
		}

		public DateTime DataPrescrizione
		{
			get { return dataPrescrizione; }
			set { dataPrescrizione = value;}
		}

		public string CodiceMinsan
		{
			get { return codiceMinsan; }
			set { codiceMinsan = value;}
		}
	
		public string Icd9Problema
		{
			get { return icd9problema; }
			set { icd9problema = value;}
		}

		public bool Suggerita
		{
			get { return suggerita; }
			set { suggerita = value;}
		}

		public int NumeroPezzi
		{
			get { return numeroPezzi; }
			set { numeroPezzi = value; }
		}

		public string TipoPrescrizione
		{
			get { return tipoPrescrizione; }
			set { tipoPrescrizione = value;}
		}

		#endregion

		/// <summary>
		/// Sets nothing, so the string fields and CodiceRegionaleMedico start null,
		/// DataPrescrizione starts at DateTime.MinValue, NumeroPezzi at 0 and Suggerita at false
		/// until callers assign them.
		/// </summary>
		public PanoramicaParziale()
		{
		}
	}
}
