/*
 * Root object deserialized from pippCodes.json. For each ASL key ("201", "202", "203", "test"), a
 * dictionary maps an input code to its candidate PPIPCodes entries, and "versione" labels the
 * file.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MilleFlow.Tornerix.StruttureDati
{
    public class TornerixTranscode
    {
        private Dictionary<String, PPIPCodes[]> _asl_201;
        private Dictionary<String, PPIPCodes[]> _asl_202;
        private Dictionary<String, PPIPCodes[]> _asl_203;

        private Dictionary<String, PPIPCodes[]> _asl_test;


        /// <summary>
        /// The version is written to the log only after a successful load.
        /// </summary>
        private String _versione;

        [JsonProperty("201")]
        public Dictionary<String, PPIPCodes[]> Asl201 { get { return _asl_201; } set { _asl_201 = value; } }
        [JsonProperty("202")]
        public Dictionary<String, PPIPCodes[]> Asl202 { get { return _asl_202; } set { _asl_202 = value; } }
        [JsonProperty("203")]
        public Dictionary<String, PPIPCodes[]> Asl203 { get { return _asl_203; } set { _asl_203 = value; } }

        /// <summary>
        /// TornerixTranscoder uses this dictionary when the ASL code is "001", not "test".
        /// </summary>
        [JsonProperty("test")]
        public Dictionary<String, PPIPCodes[]> test { get { return _asl_test; } set { _asl_test = value; } }

        [JsonProperty("versione")]
        public String Versione { get { return _versione; } set { _versione = value; } }


        public TornerixTranscode()
        {
        }
    }
}
