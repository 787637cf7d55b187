/*
 * Represents one record of the additional-service trace, adding a patient regional code, a date
 * and a service code to the base fields, and turns it into one fixed-width text line. Only the
 * full constructor can set the date, service code and patient regional code. It checks their
 * lengths because Serialize pads values but never truncates them, so longer values would produce
 * wider fields.
 */
using System;
using System.Linq;
using System.Text;

namespace MilleFlow.Tornerix.StruttureDati
{
    public class AccessiPipp : AccessiBase
    {
        private string _ass_cod_reg;

        private string _pipp_data;
        private string _pipp_codice;

     

        public string ass_cod_reg { get { return _ass_cod_reg; } }

        public string PippData { get { return _pipp_data; } }
        public string PippCodice { get { return _pipp_codice; } }


        public AccessiPipp() :base()
        {
            this._ass_cod_reg = string.Empty;
            this._pipp_data = string.Empty;
            this._pipp_codice = string.Empty;
        }

        /// <summary>
        /// Checks run in order, emptiness first and then lengths, and the first failure throws.
        /// Surname, first name and ass_cod_reg are not checked, so they may be null or any length.
        /// </summary>
        public AccessiPipp(
            string mmg_cod_reg,
            string ass_cod_reg,
            string mmg_regione,
            string mmg_asl,
            string mmg_cf,
            string ass_cognome,
            string ass_nome,
            string ass_cf,
            string pipp_data,
            string pipp_codice) :base()
        {
            this._ass_cod_reg = string.Empty;
            this._pipp_data = string.Empty;
            this._pipp_codice = string.Empty;
            //controllo parametri
            if (string.IsNullOrEmpty(mmg_cod_reg))
                throw new ArgumentNullException("mmg_cod_reg","1");
            if (string.IsNullOrEmpty(mmg_regione))
                throw new ArgumentNullException("mmg_regione","2");
            if (string.IsNullOrEmpty(mmg_asl))
                throw new ArgumentNullException("mmg_asl","3");
            if (string.IsNullOrEmpty(mmg_cf))
                throw new ArgumentNullException("mmg_cf","4");
            if (string.IsNullOrEmpty(ass_cf))
                throw new ArgumentNullException("ass_cf","5");
            if (string.IsNullOrEmpty(pipp_data))
                throw new ArgumentNullException("pipp_data","6");
            if (string.IsNullOrEmpty(pipp_codice))
                throw new ArgumentNullException("pipp_codice","7");

            // The date must be exactly 10 characters because Serialize writes it unpadded, twice.
            // The service code may be up to 10 characters to fit its padded slot.
            if (pipp_data.Length != 10)
                throw new ArgumentOutOfRangeException("data pipp");
            if (pipp_codice.Length > 10)
                throw new ArgumentOutOfRangeException("codice pipp");

            if (mmg_cod_reg.Length > 6)
                throw new ArgumentOutOfRangeException("codice regione");
            if (mmg_regione.Length != 3)
                throw new ArgumentOutOfRangeException("regione");
            if (mmg_asl.Length != 3)
                throw new ArgumentOutOfRangeException("asl");
            if (mmg_cf.Length != 16)
                throw new ArgumentOutOfRangeException("codice fiscale");
            if (ass_cf.Length != 16)
                throw new ArgumentOutOfRangeException("codice fiscale");


            this.MmgCodReg = mmg_cod_reg;
            this.MmgRegione = mmg_regione;
            this.MmgAsl = mmg_asl;
            this.MmgCf = mmg_cf;
            this.AssCognome = ass_cognome;
            this.AssNome = ass_nome;
            this.AssCf = ass_cf;
            this._ass_cod_reg = ass_cod_reg;
            this._pipp_data = pipp_data;
            this._pipp_codice = pipp_codice;

        }


        /// <summary>
        /// When the values passed the full constructor's checks and ass_cod_reg has at most 20
        /// characters, the line is 120 characters long: an 8-character constant, MmgCodReg padded
        /// to 6, PippCodice padded to 10, PippData twice (10 each), 8 zeros, ass_cod_reg padded to
        /// 20, two 16-character AssCf slots, then 16 spaces.
        /// </summary>
        public static String Serialize(AccessiPipp my)
        {
            StringBuilder line = new StringBuilder();
            try
            {
                line.Append("00060000");
                line.Append(my.MmgCodReg.PadRight(6));
                line.Append(my.PippCodice.PadRight(10));
                line.Append(my.PippData);
                line.Append(my.PippData);
                line.Append("00000000");
                line.Append(my.ass_cod_reg.PadRight(20));

                // The unanchored pattern matches when AssCf contains at least one digit anywhere.
                // Such values go into the first 16-character slot and all others into the second,
                // with the unused slot filled with spaces.
                if (System.Text.RegularExpressions.Regex.IsMatch(my.AssCf,"[\\d]+"))
                {
                    line.Append(my.AssCf.PadRight(16));
                    line.Append(AccessiBase.space(16));
                }
                else
                {
                    line.Append(AccessiBase.space(16));
                    line.Append(my.AssCf.PadRight(16));
                }

                line.Append(AccessiBase.space(10));
                line.Append(AccessiBase.space(6));
            } catch (Exception)
            {
                throw;
            }

            return line.ToString();
        }
    }
}
