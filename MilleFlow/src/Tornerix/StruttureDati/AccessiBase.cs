/*
 * Holds the identifying fields of a doctor (the Mmg properties) and of a patient (the Ass
 * properties), all starting as empty strings rather than null, plus static helpers that build
 * space-padded fixed-width text.
 */
using System;
using System.Linq;

namespace MilleFlow.Tornerix.StruttureDati
{
    public class AccessiBase
    {
        private string _mmg_cod_reg;
        private string _mmg_regione;
        private string _mmg_asl;
        private string _mmg_cf;

        private string _ass_cognome;
        private string _ass_nome;
        private string _ass_cf;

        public string MmgCodReg { get { return _mmg_cod_reg; } set { _mmg_cod_reg = value; } }
        public string MmgRegione { get { return _mmg_regione; } set { _mmg_regione = value; } }
        public string MmgAsl { get { return _mmg_asl; } set { _mmg_asl = value; } }
        public string MmgCf { get { return _mmg_cf; } set { _mmg_cf = value; } }

        public string AssCognome { get { return _ass_cognome; } set { _ass_cognome = value; } }
        public string AssNome { get { return _ass_nome; } set { _ass_nome = value; } }
        public string AssCf { get { return _ass_cf; } set { _ass_cf = value; } }

        public AccessiBase()
        {
            _mmg_cod_reg = String.Empty;
            _mmg_regione = String.Empty;
            _mmg_asl = String.Empty;
            _mmg_cf = String.Empty;
            _ass_cognome = String.Empty;
            _ass_nome = String.Empty;
            _ass_cf = String.Empty;

        }
        public static String space(int nspace)
        {
            return "".PadRight(nspace);
        }
        /// <summary>
        /// Returns exactly ncar characters: null or empty input gives ncar spaces, shorter input is
        /// right-padded and longer input is cut. For example, pad("AB", 5) appends 3 spaces to give
        /// "AB   ", while pad("ABCDEF", 3) appends 1 space and then keeps "ABC".
        /// </summary>
        public static String pad(String stringa, int ncar)
        {
            int _l = 0;
            if (String.IsNullOrEmpty(stringa)) return space(ncar);
            _l = stringa.Length;
            stringa += AccessiBase.space(Math.Max(ncar - _l, 1));
            return stringa.Substring(0, ncar);
        }
    }
}
