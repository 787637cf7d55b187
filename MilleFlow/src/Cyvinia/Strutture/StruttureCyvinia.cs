/*
 * Plain data classes that Newtonsoft.Json fills from JSON and writes back to it. Each JsonProperty
 * attribute fixes the JSON key independently of the C# property name. The types hold no logic and
 * share no state, and a key missing from the input leaves its property null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MilleFlow.Cyvinia.Strutture
{
    /// <summary>
    /// One entry of a transcoding list, with all three values kept as strings exactly as received.
    /// </summary>
    public class SPICodes
    {
        [JsonProperty("spi")]
        public string Spi { get; set; }
        [JsonProperty("id")]
        public String Id { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }
    /// <summary>
    /// Transcoding table read from a JSON object whose top-level keys are the literal strings "203"
    /// to "213", "301", "test" and "versione". Each keyed section maps a string key to an array of
    /// SPICodes, and under default settings any other top-level key is ignored.
    /// </summary>
    public class CyviniaTranscode
    {
        [JsonProperty("203")]
        public Dictionary<string, SPICodes[]> Asl203 { get; set; }
        [JsonProperty("204")]
        public Dictionary<string, SPICodes[]> Asl204 { get; set; }
        [JsonProperty("205")]
        public Dictionary<string, SPICodes[]> Asl205 { get; set; }
        [JsonProperty("206")]
        public Dictionary<string, SPICodes[]> Asl206 { get; set; }
        [JsonProperty("207")]
        public Dictionary<string, SPICodes[]> Asl207 { get; set; }
        [JsonProperty("208")]
        public Dictionary<string, SPICodes[]> Asl208 { get; set; }
        [JsonProperty("209")]
        public Dictionary<string, SPICodes[]> Asl209 { get; set; }
        [JsonProperty("210")]
        public Dictionary<string, SPICodes[]> Asl210 { get; set; }
        [JsonProperty("211")]
        public Dictionary<string, SPICodes[]> Asl211 { get; set; }
        [JsonProperty("212")]
        public Dictionary<string, SPICodes[]> Asl212 { get; set; }
        [JsonProperty("213")]
        public Dictionary<string, SPICodes[]> Asl213 { get; set; }
        [JsonProperty("301")]
        public Dictionary<string, SPICodes[]> Asl301 { get; set; }
        [JsonProperty("test")]
        public Dictionary<string, SPICodes[]> test { get; set; }
        /// <summary>
        /// Read as a plain string, kept apart from the keyed sections.
        /// </summary>
        [JsonProperty("versione")]
        public string Versione { get; set; }
    }

    /// <summary>
    /// BEsito, Retval and Error are all strings, so any further parsing of Retval is left to the
    /// caller.
    /// </summary>
    public class AvaliablePrestResponse
    {
        [JsonProperty("bEsito")]
        public string BEsito { get; set; }

        [JsonProperty("retval")]
        public string Retval { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }
    }

    /// <summary>
    /// Every field is a string, including those named like dates and counts, so callers convert
    /// D_INIZIO, D_FINE and the N_ values themselves and must handle nulls.
    /// </summary>
    public class PrestazioniCyvinia
    {
        [JsonProperty("ID_AUTORIZZAZIONE")]
        public string ID_AUTORIZZAZIONE { get; set; }

        [JsonProperty("ID_PRESTAZIONE")]
        public string ID_PRESTAZIONE { get; set; }
        [JsonProperty("COD")]
        public string COD { get; set; }
        [JsonProperty("DESCRIZIONE")]
        public string DESCRIZIONE { get; set; }
        [JsonProperty("N_SETTIMANA")]
        public string N_SETTIMANA { get; set; }
        [JsonProperty("N_MESE")]
        public string N_MESE { get; set; }
        [JsonProperty("N_MESE_MIN")]
        public string N_MESE_MIN { get; set; }
        [JsonProperty("N_MESE_MAX")]
        public string N_MESE_MAX { get; set; }
        [JsonProperty("D_INIZIO")]
        public string D_INIZIO { get; set; }
        [JsonProperty("D_FINE")]
        public string D_FINE { get; set; }
        [JsonProperty("B_AUTH")]
        public string B_AUTH { get; set; }
        [JsonProperty("TIPO_MED")]
        public string TIPO_MED { get; set; }
        [JsonProperty("TIPO_PREST")]
        public string TIPO_PREST { get; set; }

    }

    /// <summary>
    /// Same two fields and JSON keys as DelResultCyvinia, but kept as a separate type.
    /// </summary>
    public class PutResultCyvinia
    {
        [JsonProperty("STATO")]
        public string STATO { get; set; }
        [JsonProperty("DESCRIZIONE")]
        public string DESCRIZIONE { get; set; }
    }

    public class GetResultCyvinia
    {
        /// <summary>
        /// The JSON key is "D_VISITA" while the property is DATA_VISITA, so renaming the property
        /// leaves the key unchanged.
        /// </summary>
        [JsonProperty("D_VISITA")]
        public string DATA_VISITA { get; set; }
        [JsonProperty("ID_PRESTAZIONE")]
        public string ID_PRESTAZIONE { get; set; }
        [JsonProperty("COD")]
        public string COD { get; set; }
        [JsonProperty("DES")]
        public string DES { get; set; }
    }

    public class DelResultCyvinia
    {
        [JsonProperty("STATO")]
        public string STATO { get; set; }
        [JsonProperty("DESCRIZIONE")]
        public string DESCRIZIONE { get; set; }
    }

    /// <summary>
    /// Uses the same COD and DES keys as GetResultCyvinia.
    /// </summary>
    public class ErrorCyvinia
    {
        [JsonProperty("COD")]
        public string COD { get; set; }
        [JsonProperty("DES")]
        public string DES { get; set; }
    }

    /// <summary>
    /// Without JsonProperty attributes, Newtonsoft uses the property names as JSON keys, so
    /// renaming any property here changes the serialized form.
    /// </summary>
    public class RiepilogoPrestazione
    {
        public string ID { get; set; }
        public string TIPO_PREST { get; set; }
        public string C_COD_SPI { get; set; }
        public string C_COD_SPI_ALT { get; set; }
        public string C_COD_SPI_PRIMA_VISITA { get; set; }
        public string DESCRIZIONE { get; set; }
        public string TIPO_MED { get; set; }
    }
}
