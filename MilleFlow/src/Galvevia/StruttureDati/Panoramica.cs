/*
 * Builds a fixed-width text record from prescription data. The constructors set each field's
 * width, and one of them copies the shared fields from a PanoramicaParziale. The public GetString
 * then joins every field in a fixed order, padding or cutting each one to its width through the
 * private GetString. The record is always 78 characters long: 5 + 16 + 10 for the date, then 10 +
 * 5 + 1 + 2 twice, then 1 + 5 + 5.
 */
using System;
using System.Text;
using System.Data;

namespace MilleFlow.Galvevia.StruttureDati
{
   public class Panoramica : PanoramicaParziale
   {
      /// <summary>
      /// Both constructors assign the same widths. A change to one must be repeated in the other,
      /// or the layout will differ depending on which constructor built the object.
      /// </summary>
      int CodiceRegionaleLength;
      int CodiceFiscalePazienteLength;
      int MinsanLength;
      int Icd9Length;
      int NumeroPezziLength;
      int TipoPrescrizioneLength;

      public string SecondoCodiceMinsan;
      public string SecondoIcd9Problema;
      public Boolean SecondoSuggerita;
      public int SecondoNumeroPezzi;
      public string Icd9Concomitante;
      public string SecondoIcd9Concomitante;

      public Panoramica()
		{
         CodiceRegionaleLength = 5;
         CodiceFiscalePazienteLength = 16;
         MinsanLength = 10;
         Icd9Length = 5;
         NumeroPezziLength = 2;
         TipoPrescrizioneLength = 1;
      }

      /// <summary>
      /// Only the fields of the base type are copied. The Secondo fields and the concomitant fields
      /// keep their defaults, so GetString writes blanks for them and "0" for SecondoSuggerita.
      /// </summary>
      public Panoramica(PanoramicaParziale p)
		{
         CodiceRegionaleLength = 5;
         CodiceFiscalePazienteLength = 16;
         MinsanLength = 10;
         Icd9Length = 5;
         NumeroPezziLength = 2;
         TipoPrescrizioneLength = 1;

			this.CodiceRegionaleMedico = p.CodiceRegionaleMedico;
			this.CodiceFiscalePaziente = p.CodiceFiscalePaziente;
			this.DataPrescrizione = p.DataPrescrizione;
			this.CodiceMinsan = p.CodiceMinsan;
			this.Icd9Problema = p.Icd9Problema;
			this.Suggerita = p.Suggerita;
			this.NumeroPezzi = p.NumeroPezzi;
			this.TipoPrescrizione = p.TipoPrescrizione;
      }

		public string GetString()
      {
			string riga = "";

			riga += this.GetString(this.CodiceRegionaleMedico, CodiceRegionaleLength);
			riga += this.GetString(this.CodiceFiscalePaziente, CodiceFiscalePazienteLength);
			// The invariant culture keeps the "/" separator whatever the machine's culture.
			riga += this.DataPrescrizione.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
			riga += this.GetString(this.CodiceMinsan, MinsanLength);
			riga += this.GetString(this.Icd9Problema, Icd9Length);
			if (this.Suggerita == true)
			{
				riga += "1";
			}
			else
			{
				riga += "0";
			}
			// A count of zero or less is written as two spaces. A count such as 123 is cut to "12"
			// by the width limit.
			if (this.NumeroPezzi > 0)
			{
				riga += this.GetString(this.NumeroPezzi.ToString(), NumeroPezziLength);
			}
			else
			{
				riga += this.GetString("", NumeroPezziLength);
			}

			riga += this.GetString(this.SecondoCodiceMinsan, MinsanLength);
			riga += this.GetString(this.SecondoIcd9Problema, Icd9Length);
			if (this.SecondoSuggerita == true)
			{
				riga += "1";
			}
			else
			{
				riga += "0";
			}
			if (this.SecondoNumeroPezzi > 0)
			{
				riga += this.GetString(this.SecondoNumeroPezzi.ToString(), NumeroPezziLength);
			}
			else
			{
				riga += this.GetString("", NumeroPezziLength);
			}
			// This field is one character wide, so any longer value keeps only its first
			// character.
			riga += this.GetString(this.TipoPrescrizione, TipoPrescrizioneLength);
			riga += this.GetString(this.Icd9Concomitante, Icd9Length);
			riga += this.GetString(this.SecondoIcd9Concomitante, Icd9Length);

			return riga;
      }

		/// <summary>
		/// Pads with spaces on the right or truncates, so the result always has exactly length
		/// characters. For example, "ABC" at width 5 becomes "ABC  ", and "1234567" becomes
		/// "12345". A null or empty value becomes all spaces.
		/// </summary>
		private string GetString(string campo, int length)
		{
			string riga = "";

			if (String.IsNullOrEmpty(campo))
			{
				riga += "".PadRight(length, ' ');
			}
			else if (campo.Length < length)
			{
				riga += campo.PadRight(length, ' ');
			}
			else if (campo.Length > length)
			{
				riga += campo.Substring(0, length);
			}
			else
			{
				riga += campo;
			}

			return riga;
		}
    }
}
