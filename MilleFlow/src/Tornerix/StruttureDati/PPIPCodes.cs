/*
 * One entry of the PIPP transcoding table read from JSON: the target code, a value, and a type.
 * When a code has several entries, TornerixTranscoder compares the type with "amministrativa" or
 * "clinica".
 */
using System;
using Newtonsoft.Json;

namespace MilleFlow.Tornerix.StruttureDati
{
    public class PPIPCodes
    {
        private String _code;
        private String _valore;
        private String _type;

        [JsonProperty("code")]
        public String Code { get { return _code; } set { _code = value; } }
        [JsonProperty("valore")]
        public String Valore { get { return _valore; } set { _valore = value; } }
        [JsonProperty("type")]
        public String Type { get { return _type; } set { _type = value; } }

        public PPIPCodes()
        {

        }
    }
}
