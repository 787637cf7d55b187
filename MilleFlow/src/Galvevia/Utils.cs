/*
 * Translates between procedure values of three enumerations (PpipPediatra, PpipMMG and
 * PpipMMGAlsario) and the string mw codes that stand for them. The two PPIPtoMw overloads go from
 * value to code and return an empty string for any value they don't list. The three Mw methods go
 * from code to value and return null for any code they don't list. The class is static and keeps
 * no state, so calls need no order. Codes are not unique to one value: one code can belong to
 * several enums, and within one enum several values can share a code. Because of this, going from
 * value to code and back does not always return the starting value.
 */
using System;
using System.Windows.Forms;

namespace MilleFlow.Galvevia
{
    /// <summary>
    /// Classe che contiene utility per la campaanai MP
    /// </summary>
    public static class Utils
    {
       /// <summary>
       /// converte PpipPediatra in codice mw elemento
       /// </summary>
       public static String PPIPtoMw(StruttureDati.PpipPediatra ppip)
        {
            // A plain switch picks the code for each listed PpipPediatra value. MwToPpipPediatra
            // undoes this for every code returned here, but where two values share a code only one
            // of them comes back.
            switch (ppip)
            {
                // This code is also what PPIPtoMw(PpipMMG) returns for
                // SUTURA_DI_FERITA_SUPERFICIALE. A code on its own does not say which enum
                // produced it, so the caller must decode it with the method for the same enum.
                case StruttureDati.PpipPediatra.SUTURA_FERITA_SUPERFICIALE:
                    return "clSrCon_00695_0002";
                case StruttureDati.PpipPediatra.RIMOZIONI_PUNTI_DI_SUTURA:
                    return "clSrCon_00695_0003";
                case StruttureDati.PpipPediatra.FLEBOCLISI_UNICA_:
                    return "clSrCon_00214_0002";
                // PRICK_TESTS returns this same code. MwToPpipPediatra maps it to
                // TAMPONAMENTO__NASALE_ANTERIORE, so PRICK_TESTS comes back as this value after a
                // round trip.
                case StruttureDati.PpipPediatra.TAMPONAMENTO__NASALE_ANTERIORE:
                    return "clSrCon_00214_0006";
                case StruttureDati.PpipPediatra.PRIMA_MEDICAZIONE:
                    return "clSrCon_00695_0006";
                case StruttureDati.PpipPediatra.SUCCESSIVE__MEDICAZIONI:
                    return "clSrCon_00695_0007";
                // ASPORTAZIONE_VERRUCHE returns this same code. MwToPpipPediatra maps it to
                // TOILETTE_DI_PERIONICHIA_SUPPOR, so PPIPtoMw(ASPORTAZIONE_VERRUCHE) followed by
                // MwToPpipPediatra gives TOILETTE_DI_PERIONICHIA_SUPPOR.
                case StruttureDati.PpipPediatra.TOILETTE_DI_PERIONICHIA_SUPPOR:
                    return "clSrCon_00214_0003";
                case StruttureDati.PpipPediatra.RID_PRONAZ_DOLOROSA_DELL_ULNA:
                    return "clSrCon_00214_0004";
                case StruttureDati.PpipPediatra.RID_SUBLUSSAZ_ART_SCAPOLO_OMER:
                    return "clSrCon_00214_0005";
                case StruttureDati.PpipPediatra.TER_INIETTORIA_DESENSIBILIZ:
                    return "clSrCon_00510_0006";
                // Shares its code with TOILETTE_DI_PERIONICHIA_SUPPOR, which is the value the
                // reverse lookup returns for it.
                case StruttureDati.PpipPediatra.ASPORTAZIONE_VERRUCHE:
                    return "clSrCon_00214_0003";
                case StruttureDati.PpipPediatra.INIEZIONE__ENDOVENOSA:
                    return "clSrCon_00530_0001";
                case StruttureDati.PpipPediatra.TRAT_FRATT_LUSS_GRANDI_SEG:
                    return "clSrComMan_0082_0071";
                case StruttureDati.PpipPediatra.TRAT_FRATT_LUSS_PICCOLI_SEG:
                    return "clSrComMan_0082_0070";
                case StruttureDati.PpipPediatra.SCREENING_PER_L_AMBLIOPIA:
                    return "clSrComMan_0082_0060";
                case StruttureDati.PpipPediatra.BOEL_TEST:
                    return "clSrComMan_0082_0007";
                case StruttureDati.PpipPediatra.SPIROMETRIA:
                    return "clSrComMan_0081_0003";
                case StruttureDati.PpipPediatra.TEST_CUTANEI_ALLERGOMETRICI:
                    return "clSrComMan_0081_0001";
                case StruttureDati.PpipPediatra.FRENULECTOMIA_LINGUALE:
                    return "clSrCon_00516_0602";
                // PPIPtoMw(PpipMMG) returns the same code for CATETERISMO_URETRALE_UOMO, so which
                // value this code decodes to depends on which Mw method is called.
                case StruttureDati.PpipPediatra.CATETERISMO_VESCICALE:
                    return "clSrCon_00861_0002";
                case StruttureDati.PpipPediatra.DRENAG_ASCESSO_SOTTOCUT:
                    return "clSrCon_00861_0601";
                case StruttureDati.PpipPediatra.RIDUZIONE_TAPPO_CERUME:
                    return "clSrCon_00216_0003";
                case StruttureDati.PpipPediatra.RIMOZIONE_CORPO_ESTRANEO:
                    return "clSrCon_00332_0001";
                case StruttureDati.PpipPediatra.VACCINAZIONI__NON_OBBLIGATORIE:
                    return "clSrCon_00745_0201";
                case StruttureDati.PpipPediatra.PCR:
                    return "clSrCon_00297_0001";
                case StruttureDati.PpipPediatra.RICERCA_SBEGA:
                    return "clSrCon_00190_0001";
                // Shares its code with TAMPONAMENTO__NASALE_ANTERIORE, and decoding that code
                // yields TAMPONAMENTO__NASALE_ANTERIORE, not PRICK_TESTS.
                case StruttureDati.PpipPediatra.PRICK_TESTS:
                    return "clSrCon_00214_0006";
                case StruttureDati.PpipPediatra.OTOSCOPIA_PNEUMATICA :
                    return "clSrCon_00216_0001";
                case StruttureDati.PpipPediatra.IMPEDENZIOMETRIA:
                    return "clSrCon_00744_0002";
                case StruttureDati.PpipPediatra.SCOLIOMETRIA:
                    return "clSrCon_00221_0004";
                case StruttureDati.PpipPediatra.TERAPIA_AEROSOLICA_PER_SEDUTA:
                    return "clSrCon_00184_0003";
                // This code has a different prefix from the clSr ones. The reverse switch compares
                // strings ordinally and with case, so its case label must keep this exact text and
                // casing.
                case StruttureDati.PpipPediatra.PODOSCOPIA:
                    return "cl244TB_01201_0306c";
                case StruttureDati.PpipPediatra.STICK_URINE_10_PARAMETRI:
                    return "clSrCon_00185_0001";
                case StruttureDati.PpipPediatra.TEST_DELL_ACUTEZZA_VISIVA:
                    return "clSrCon_00216_0101";
                case StruttureDati.PpipPediatra.TEST_RAPIDO_PER_MONONUCLEOSI:
                    return "clSrCon_00190_0005";
                // TEST_RAPIDO_PER_L_INFLUENZA returns this same code. MwToPpipPediatra maps it to
                // AGGLUTININE_A_FRIGORE.
                case StruttureDati.PpipPediatra.AGGLUTININE_A_FRIGORE:
                    return "clSrCon_00190_0006";
                case StruttureDati.PpipPediatra.CONTA_LEUCOTICITARIA:
                    return "clSrCon_00235_0018";
                case StruttureDati.PpipPediatra.ECG:
                    return "clSrCon_00281_0009";
                case StruttureDati.PpipPediatra.MICROVES:
                    return "cl244TB_01201_3159";
                case StruttureDati.PpipPediatra.TEST_ALLA_LUCE_DI_WOOD:
                    return "cl244TB_01201_3168";
                case StruttureDati.PpipPediatra.TEST_RAPIDO_PER_ADENOVIRUS:
                    return "clSrCon_00190_0004";
                case StruttureDati.PpipPediatra.TEST_RAPIDO_PER_LA_CELIACHIA:
                    return "clSrCon_00190_0008";
                // Shares its code with AGGLUTININE_A_FRIGORE, so decoding this code never gives
                // TEST_RAPIDO_PER_L_INFLUENZA.
                case StruttureDati.PpipPediatra.TEST_RAPIDO_PER_L_INFLUENZA:
                    return "clSrCon_00190_0006";
                case StruttureDati.PpipPediatra.TEST_RAPIDO_PER_ROTAVIRUS:
                    return "clSrCon_00190_0003";
                // Written with lowercase "tb", unlike the "cl244TB" codes above. A string switch
                // is case-sensitive, so the matching case in MwToPpipPediatra must keep this exact
                // casing to decode it.
                case StruttureDati.PpipPediatra.CERTIFICATO_SPORTIVO:
                    return "cl244tb_00710_0748";
                // Reached by any member this switch does not list, and by an integer cast to the
                // enum that names no member. Callers tell "no code" apart by the empty result,
                // while the Mw methods signal a miss with null instead.
                default:
                    return "";
            }
        }

        /// <summary>
        /// converte PpipMMG in codice mw elemento
        /// </summary>
        public static String PPIPtoMw(StruttureDati.PpipMMG ppip)
        {
            // Plain values come first, then the suffixed variants and a few more. MwToPpipMMG
            // decodes every code returned here, and MwToPpipMMGAlsario decodes only the codes of
            // the plain group.
            switch (ppip)
            {
                // The codes of this plain group are exactly the set MwToPpipMMGAlsario accepts.
                // Changing one of them here needs the same change in both MwToPpipMMGAlsario and
                // MwToPpipMMG, or a round trip breaks in one of them.
                case StruttureDati.PpipMMG.SUTURA_DI_FERITA_SUPERFICIALE:
                    return "clSrCon_00695_0002";
                case StruttureDati.PpipMMG.RIMOZ_PUNTI_DI_SUTURA_E_MEDIC:
                    return "clSrCon_00695_0003";
                // Same code as the PpipPediatra CATETERISMO_VESCICALE, so the decoding depends on
                // which Mw method is called.
                case StruttureDati.PpipMMG.CATETERISMO_URETRALE_UOMO:
                    return "clSrCon_00861_0002";
                case StruttureDati.PpipMMG.CATETERISMO_URETRALE_DONNA:
                   return "clSrCon_00861_0001";
                case StruttureDati.PpipMMG.TAMPONAMENTO_NASALE_ANTERIORE:
                   return "clSrCon_00214_0006";
                case StruttureDati.PpipMMG.FLEBOCLISI_UNICA_INT_URGENTE:
                   return "clSrCon_00214_0002";
                case StruttureDati.PpipMMG.LAVANDA_GASTRICA:
                   return "clSrCon_00224_0007";
                case StruttureDati.PpipMMG.PRIMA_MEDICAZIONE:
                   return "clSrCon_00695_0006";
                case StruttureDati.PpipMMG.SUCCESSIVE_MEDICAZIONI:
                   return "clSrCon_00695_0007";
                case StruttureDati.PpipMMG.INIEZ_GAMMAGLOBULINA_ANTITET:
                   return "clSrCon_00520_0005";
                case StruttureDati.PpipMMG.INIEZ_SOTTOCUT_DESENSIBILIZ:
                   return "clSrCon_00510_0006";
                case StruttureDati.PpipMMG.TAMPONE_FARINGEO:
                   return "clSrCon_00190_0007";
                case StruttureDati.PpipMMG.CICLO_DI_FLEBOCLISI_SINGOLA:
                   return "clSrCon_00472_0002";
                case StruttureDati.PpipMMG.CICLO_INIEZIONI_ENDOVENOSE:
                   return "clSrCon_00530_0001";
                case StruttureDati.PpipMMG.CICLO_AEROSOL_IN_CALDO_UMIDE:
                   return "clSrCon_00184_0002";
                case StruttureDati.PpipMMG.VACCINAZIONI_NON_OBBLIGATORIE:
                   return "clSrCon_00745_0201";



                // From here on the entries are the "IN_ADI" and "IN_ASS_DOM" variants. Each has
                // its own code, distinct from its plain counterpart above. Only MwToPpipMMG maps
                // these back; MwToPpipMMGAlsario does not.
                case StruttureDati.PpipMMG.SUTURA_FERITA_SUPERF_IN_ADI:
                   // Each variant's code differs from its plain counterpart's. Example:
                   // SUTURA_DI_FERITA_SUPERFICIALE gives "clSrCon_00695_0002" while this value
                   // gives "clSrCon_00846_0002", and each decodes back to its own value in
                   // MwToPpipMMG.
                   return "clSrCon_00846_0002";
                case StruttureDati.PpipMMG.RIMOZIONE_PUNTI_SUTUR_IN_ADI:
                   return "clSrCon_00846_0003";
                case StruttureDati.PpipMMG.CATETERISMO_URET_UOMO_IN_ADI:
                   return "clSrCon_00846_0001";
                case StruttureDati.PpipMMG.CATETERISM_URET_DONNA_IN_ADI:
                   return "clSrCon_00270_0101";
                case StruttureDati.PpipMMG.TAMPON_NASALE_ANT_IN_ADI:
                   return "clSrCon_00214_0007";
                case StruttureDati.PpipMMG.FLEBOCL_UNIC_INT_URG_IN_ADI:
                   return "clSrCon_00214_0001";
                case StruttureDati.PpipMMG.LAVANDA_GASTRICA_IN_ADI:
                   return "clSrCon_00224_0701";
                case StruttureDati.PpipMMG.PRIMA_MEDICAZIONE_IN_ADI:
                   return "clSrCon_00701_0002";
                case StruttureDati.PpipMMG.SUCCESSIVE_MEDICAZ_IN_ADI:
                   return "clSrCon_00701_0003";
                case StruttureDati.PpipMMG.INIEZ_GAMMAGL_ANTITET_IN_ADI:
                   return "clSrCon_00520_0006";
                case StruttureDati.PpipMMG.INIEZ_SOTTOC_DESENSIB_IN_ADI:
                   return "clSrCon_00510_0007";
                case StruttureDati.PpipMMG.TAMPONE_FARINGEO_IN_ADI:
                   return "clSrCon_00190_0704";
                case StruttureDati.PpipMMG.CICLO_FLEBOCLISI_SING_IN_ADI:
                   return "clSrCon_00472_0003";
                case StruttureDati.PpipMMG.CICLO_INIEZ_ENDOVENOSE_IN_ADI:
                   return "clSrCon_00846_0004";
                case StruttureDati.PpipMMG.CICL_AER_IN_CALD_UMID_IN_ADI:
                   return "clSrCon_00184_0703";
                // Carries no IN_ADI suffix but sits in this group. Its code is not among the plain
                // codes, so MwToPpipMMGAlsario returns null for it and only MwToPpipMMG decodes
                // it.
                case StruttureDati.PpipMMG.VACC_ANTINFL_SUP_75:
                   return "clSrCon_00780_0105";
                // This code does not follow the clSr pattern. MwToPpipMMG matches it exactly, with
                // the same case and no padding.
                case StruttureDati.PpipMMG.VACC_ANTINFL_SUP_75_IN_ADI:
                   return "C13_S05";
                // Returns the same code as SUCCESSIVE_MEDICAZIONI. Both Mw methods decode that
                // code to their SUCCESSIVE_MEDICAZIONI, so PARTECIPAZIONE_UVM never comes back
                // from a decode.
                case StruttureDati.PpipMMG.PARTECIPAZIONE_UVM:
                   return "clSrCon_00695_0007";
                case StruttureDati.PpipMMG.MEDIC_E_COUR_FERITE_IN_ADI:
                   return "clSrCon_00846_0005";
                // The five ASS_DOM values take codes in one group of their own, and only
                // MwToPpipMMG maps them back.
                case StruttureDati.PpipMMG.CATET_VESC_UOMO_IN_ASS_DOM:
                   return "clSrCon_00847_0001";
                case StruttureDati.PpipMMG.CATET_VESC_DONNA_IN_ASS_DOM:
                   return "clSrCon_00847_0002";
                case StruttureDati.PpipMMG.FLEBOCLISI_IN_ASS_DOM:
                   return "clSrCon_00847_0003";
                case StruttureDati.PpipMMG.POS_SONDINO_NASO_IN_ASS_DOM:
                   return "clSrCon_00847_0004";
                case StruttureDati.PpipMMG.PARACENTESI_IN_ASS_DOM:
                   return "clSrCon_00847_0005";
               
                // Any PpipMMG value not listed, or an integer cast to the enum with no named
                // member, gets the empty string.
                default:
                    return "";
            }
        }


        /// <summary>
        /// Da codice mw a PpipMMGAlsario
        /// </summary>
        public static StruttureDati.PpipMMGAlsario? MwToPpipMMGAlsario(String idMwPpip)
        {
            // Decodes only the codes of the plain PpipMMG group into PpipMMGAlsario values; the
            // variant codes fall to default. The cases are listed in a different order from
            // MwToPpipMMG, which has no effect because each label is a distinct constant. Example:
            // "clSrCon_00846_0002" gives null here but SUTURA_FERITA_SUPERF_IN_ADI from
            // MwToPpipMMG.
            switch (idMwPpip)
            {
                case "clSrCon_00695_0006":
                    return StruttureDati.PpipMMGAlsario.PRIMA_MEDICAZIONE;
                case "clSrCon_00695_0002":
                    return StruttureDati.PpipMMGAlsario.SUTURA_DI_FERITA_SUPERFICIALE;
                // This code is also what PPIPtoMw returns for PPIP value PARTECIPAZIONE_UVM, yet
                // it decodes only to SUCCESSIVE_MEDICAZIONI.
                case "clSrCon_00695_0007":
                    return StruttureDati.PpipMMGAlsario.SUCCESSIVE_MEDICAZIONI;
                case "clSrCon_00695_0003":
                    return StruttureDati.PpipMMGAlsario.RIMOZ_PUNTI_DI_SUTURA_E_MEDIC;
                case "clSrCon_00861_0002":
                    return StruttureDati.PpipMMGAlsario.CATETERISMO_URETRALE_UOMO;
                case "clSrCon_00861_0001":
                    return StruttureDati.PpipMMGAlsario.CATETERISMO_URETRALE_DONNA;
                case "clSrCon_00214_0006":
                    return StruttureDati.PpipMMGAlsario.TAMPONAMENTO_NASALE_ANTERIORE;
                case "clSrCon_00214_0002":
                    return StruttureDati.PpipMMGAlsario.FLEBOCLISI_UNICA_INT_URGENTE;
                case "clSrCon_00224_0007":
                    return StruttureDati.PpipMMGAlsario.LAVANDA_GASTRICA;
                case "clSrCon_00520_0005":
                    return StruttureDati.PpipMMGAlsario.INIEZ_GAMMAGLOBULINA_ANTITET;
                case "clSrCon_00510_0006":
                    return StruttureDati.PpipMMGAlsario.INIEZ_SOTTOCUT_DESENSIBILIZ;
                case "clSrCon_00190_0007":
                    return StruttureDati.PpipMMGAlsario.TAMPONE_FARINGEO;
                case "clSrCon_00472_0002":
                    return StruttureDati.PpipMMGAlsario.CICLO_DI_FLEBOCLISI_SINGOLA;
                case "clSrCon_00530_0001":
                    return StruttureDati.PpipMMGAlsario.CICLO_INIEZIONI_ENDOVENOSE;
                case "clSrCon_00184_0002":
                    return StruttureDati.PpipMMGAlsario.CICLO_AEROSOL_IN_CALDO_UMIDE;
                case "clSrCon_00745_0201":
                    return StruttureDati.PpipMMGAlsario.VACCINAZIONI_NON_OBBLIGATORIE;
                // Null for any code not listed, including a null argument, a code in different
                // casing or one with surrounding spaces, since the string switch matches exactly.
                default:
                    return null;
            }
        }


        /// <summary>
        /// Da codice mw a PpipMMG
        /// </summary>
        public static StruttureDati.PpipMMG? MwToPpipMMG(String idMwPpip)
        {
            // Inverse of PPIPtoMw(PpipMMG): every code that overload returns has a case here,
            // covering both plain and variant values. The one code shared by two values decodes to
            // a single one of them.
            switch (idMwPpip)
            {
                case "clSrCon_00695_0002":
                    return StruttureDati.PpipMMG.SUTURA_DI_FERITA_SUPERFICIALE;
                case "clSrCon_00695_0003":
                    return StruttureDati.PpipMMG.RIMOZ_PUNTI_DI_SUTURA_E_MEDIC;
                case "clSrCon_00861_0002":
                    return StruttureDati.PpipMMG.CATETERISMO_URETRALE_UOMO;
                case "clSrCon_00861_0001":
                    return StruttureDati.PpipMMG.CATETERISMO_URETRALE_DONNA;
                case "clSrCon_00214_0006":
                    return StruttureDati.PpipMMG.TAMPONAMENTO_NASALE_ANTERIORE;
                case "clSrCon_00214_0002":
                    return StruttureDati.PpipMMG.FLEBOCLISI_UNICA_INT_URGENTE;
                case "clSrCon_00224_0007":
                    return StruttureDati.PpipMMG.LAVANDA_GASTRICA;
                case "clSrCon_00695_0006":
                    return StruttureDati.PpipMMG.PRIMA_MEDICAZIONE;
                // Decodes to SUCCESSIVE_MEDICAZIONI even when the code was produced from
                // PARTECIPAZIONE_UVM.
                case "clSrCon_00695_0007":
                    return StruttureDati.PpipMMG.SUCCESSIVE_MEDICAZIONI;
                case "clSrCon_00520_0005":
                    return StruttureDati.PpipMMG.INIEZ_GAMMAGLOBULINA_ANTITET;
                case "clSrCon_00510_0006":
                    return StruttureDati.PpipMMG.INIEZ_SOTTOCUT_DESENSIBILIZ;
                case "clSrCon_00190_0007":
                    return StruttureDati.PpipMMG.TAMPONE_FARINGEO;
                case "clSrCon_00472_0002":
                    return StruttureDati.PpipMMG.CICLO_DI_FLEBOCLISI_SINGOLA;
                case "clSrCon_00530_0001":
                    return StruttureDati.PpipMMG.CICLO_INIEZIONI_ENDOVENOSE;
                case "clSrCon_00184_0002":
                    return StruttureDati.PpipMMG.CICLO_AEROSOL_IN_CALDO_UMIDE;
                case "clSrCon_00745_0201":
                    return StruttureDati.PpipMMG.VACCINAZIONI_NON_OBBLIGATORIE;
                // From here on, the variant codes decode to their own values, and this part has no
                // counterpart in MwToPpipMMGAlsario.
                case "clSrCon_00846_0002":
                    return StruttureDati.PpipMMG.SUTURA_FERITA_SUPERF_IN_ADI;
                case "clSrCon_00846_0003":
                    return StruttureDati.PpipMMG.RIMOZIONE_PUNTI_SUTUR_IN_ADI;
                case "clSrCon_00846_0001":
                    return StruttureDati.PpipMMG.CATETERISMO_URET_UOMO_IN_ADI;
                case "clSrCon_00270_0101":
                    return StruttureDati.PpipMMG.CATETERISM_URET_DONNA_IN_ADI;
                case "clSrCon_00214_0007":
                    return StruttureDati.PpipMMG.TAMPON_NASALE_ANT_IN_ADI;
                case "clSrCon_00214_0001":
                    return StruttureDati.PpipMMG.FLEBOCL_UNIC_INT_URG_IN_ADI;
                case "clSrCon_00224_0701":
                    return StruttureDati.PpipMMG.LAVANDA_GASTRICA_IN_ADI;
                case "clSrCon_00701_0002":
                    return StruttureDati.PpipMMG.PRIMA_MEDICAZIONE_IN_ADI;
                case "clSrCon_00701_0003":
                    return StruttureDati.PpipMMG.SUCCESSIVE_MEDICAZ_IN_ADI;
                case "clSrCon_00520_0006":
                    return StruttureDati.PpipMMG.INIEZ_GAMMAGL_ANTITET_IN_ADI;
                case "clSrCon_00510_0007":
                    return StruttureDati.PpipMMG.INIEZ_SOTTOC_DESENSIB_IN_ADI;
                case "clSrCon_00190_0704":
                    return StruttureDati.PpipMMG.TAMPONE_FARINGEO_IN_ADI;
                case "clSrCon_00472_0003":
                    return StruttureDati.PpipMMG.CICLO_FLEBOCLISI_SING_IN_ADI;
                case "clSrCon_00846_0004":
                    return StruttureDati.PpipMMG.CICLO_INIEZ_ENDOVENOSE_IN_ADI;
                case "clSrCon_00184_0703":
                    return StruttureDati.PpipMMG.CICL_AER_IN_CALD_UMID_IN_ADI;
                case "clSrCon_00780_0105":
                    return StruttureDati.PpipMMG.VACC_ANTINFL_SUP_75;
                // An exact match on this code, whose pattern differs from the others; any change
                // to it must be made in PPIPtoMw too.
                case "C13_S05":
                    return StruttureDati.PpipMMG.VACC_ANTINFL_SUP_75_IN_ADI;
                case "clSrCon_00846_0005":
                    return StruttureDati.PpipMMG.MEDIC_E_COUR_FERITE_IN_ADI;
                case "clSrCon_00847_0001":
                    return StruttureDati.PpipMMG.CATET_VESC_UOMO_IN_ASS_DOM;
                case "clSrCon_00847_0002":
                    return StruttureDati.PpipMMG.CATET_VESC_DONNA_IN_ASS_DOM;
                case "clSrCon_00847_0003":
                    return StruttureDati.PpipMMG.FLEBOCLISI_IN_ASS_DOM;
                case "clSrCon_00847_0004":
                    return StruttureDati.PpipMMG.POS_SONDINO_NASO_IN_ASS_DOM;
                case "clSrCon_00847_0005":
                    return StruttureDati.PpipMMG.PARACENTESI_IN_ASS_DOM;
                // Unknown codes, null input and codes differing only in case all return null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// trasforma codice mw in prodotto prestazione pediatrica
        /// </summary>
        public static StruttureDati.PpipPediatra? MwToPpipPediatra(String idMwPpip)
        {
            // Inverse of PPIPtoMw(PpipPediatra), with a case for every distinct code that overload
            // returns. Three codes are shared by two values each and decode to just one of them.
            // Example: PPIPtoMw(PRICK_TESTS) gives "clSrCon_00214_0006", which decodes here to
            // TAMPONAMENTO__NASALE_ANTERIORE.
            switch (idMwPpip)
            {
                // MwToPpipMMG decodes this same code to SUTURA_DI_FERITA_SUPERFICIALE. The caller
                // must pick the method matching the enum the code was produced from.
                case "clSrCon_00695_0002":
                    return StruttureDati.PpipPediatra.SUTURA_FERITA_SUPERFICIALE;
                case "clSrCon_00695_0003":
                    return StruttureDati.PpipPediatra.RIMOZIONI_PUNTI_DI_SUTURA;
                case "clSrCon_00214_0002":
                   return StruttureDati.PpipPediatra.FLEBOCLISI_UNICA_;
                // Also the forward code of PRICK_TESTS, which is never returned by this method.
                case "clSrCon_00214_0006":
                   return StruttureDati.PpipPediatra.TAMPONAMENTO__NASALE_ANTERIORE;
                 case "clSrCon_00695_0006":
                    return StruttureDati.PpipPediatra.PRIMA_MEDICAZIONE;
                case "clSrCon_00695_0007":
                   return StruttureDati.PpipPediatra.SUCCESSIVE__MEDICAZIONI;
                 // Also the forward code of ASPORTAZIONE_VERRUCHE, which is never returned by this
                 // method.
                 case "clSrCon_00214_0003":
                   return StruttureDati.PpipPediatra.TOILETTE_DI_PERIONICHIA_SUPPOR;
                case "clSrCon_00214_0004":
                   return StruttureDati.PpipPediatra.RID_PRONAZ_DOLOROSA_DELL_ULNA;
                case "clSrCon_00214_0005":
                   return StruttureDati.PpipPediatra.RID_SUBLUSSAZ_ART_SCAPOLO_OMER;
                case "clSrCon_00510_0006":
                   return StruttureDati.PpipPediatra.TER_INIETTORIA_DESENSIBILIZ;
                case "clSrCon_00530_0001":
                    return StruttureDati.PpipPediatra.INIEZIONE__ENDOVENOSA;
                 case "clSrComMan_0082_0071":
                   return StruttureDati.PpipPediatra.TRAT_FRATT_LUSS_GRANDI_SEG;
                 case "clSrComMan_0082_0070":
                    return StruttureDati.PpipPediatra.TRAT_FRATT_LUSS_PICCOLI_SEG;
                 case "clSrComMan_0082_0060":
                   return StruttureDati.PpipPediatra.SCREENING_PER_L_AMBLIOPIA;
                 case "clSrComMan_0082_0007":
                   return StruttureDati.PpipPediatra.BOEL_TEST;
                 case "clSrComMan_0081_0003":
                   return StruttureDati.PpipPediatra.SPIROMETRIA;
                 case "clSrComMan_0081_0001":
                   return StruttureDati.PpipPediatra.TEST_CUTANEI_ALLERGOMETRICI;
                 case "clSrCon_00516_0602":
                   return StruttureDati.PpipPediatra.FRENULECTOMIA_LINGUALE;
                 // MwToPpipMMG decodes this same code to CATETERISMO_URETRALE_UOMO.
                 case "clSrCon_00861_0002":
                   return StruttureDati.PpipPediatra.CATETERISMO_VESCICALE;
                 case "clSrCon_00861_0601":
                   return StruttureDati.PpipPediatra.DRENAG_ASCESSO_SOTTOCUT;
                 case "clSrCon_00216_0003":
                   return StruttureDati.PpipPediatra.RIDUZIONE_TAPPO_CERUME;
                 case "clSrCon_00332_0001":
                   return StruttureDati.PpipPediatra.RIMOZIONE_CORPO_ESTRANEO;
                 case "clSrCon_00745_0201":
                   return StruttureDati.PpipPediatra.VACCINAZIONI__NON_OBBLIGATORIE;
                 case "clSrCon_00297_0001":
                   return StruttureDati.PpipPediatra.PCR;
                 case "clSrCon_00190_0001":
                   return StruttureDati.PpipPediatra.RICERCA_SBEGA;
                 case "clSrCon_00216_0001":
                   return StruttureDati.PpipPediatra.OTOSCOPIA_PNEUMATICA;
                 case "clSrCon_00744_0002":
                   return StruttureDati.PpipPediatra.IMPEDENZIOMETRIA;
                 case "clSrCon_00221_0004":
                   return StruttureDati.PpipPediatra.SCOLIOMETRIA;
                 case "clSrCon_00184_0003":
                   return StruttureDati.PpipPediatra.TERAPIA_AEROSOLICA_PER_SEDUTA;
                 // Matched exactly, with its uppercase "TB" and trailing letter.
                 case "cl244TB_01201_0306c":
                   return StruttureDati.PpipPediatra.PODOSCOPIA;
                 case "clSrCon_00185_0001":
                   return StruttureDati.PpipPediatra.STICK_URINE_10_PARAMETRI;
                case "clSrCon_00216_0101":
                   return StruttureDati.PpipPediatra.TEST_DELL_ACUTEZZA_VISIVA;
                 case "clSrCon_00190_0005":
                   return StruttureDati.PpipPediatra.TEST_RAPIDO_PER_MONONUCLEOSI;
                // Also the forward code of TEST_RAPIDO_PER_L_INFLUENZA, which is never returned by
                // this method.
                case "clSrCon_00190_0006":
                   return StruttureDati.PpipPediatra.AGGLUTININE_A_FRIGORE;
                 case "clSrCon_00235_0018":
                   return StruttureDati.PpipPediatra.CONTA_LEUCOTICITARIA;
                 case "clSrCon_00281_0009":
                   return StruttureDati.PpipPediatra.ECG;
                 case "cl244TB_01201_3159":
                   return StruttureDati.PpipPediatra.MICROVES;
                 case "cl244TB_01201_3168":
                   return StruttureDati.PpipPediatra.TEST_ALLA_LUCE_DI_WOOD;
                case "clSrCon_00190_0004":
                   return StruttureDati.PpipPediatra.TEST_RAPIDO_PER_ADENOVIRUS;
                 case "clSrCon_00190_0008":
                   return StruttureDati.PpipPediatra.TEST_RAPIDO_PER_LA_CELIACHIA;
                 case "clSrCon_00190_0003":
                   return StruttureDati.PpipPediatra.TEST_RAPIDO_PER_ROTAVIRUS;
                 // The lowercase "tb" must stay as PPIPtoMw writes it, since a code with "TB"
                 // would fall to default.
                 case "cl244tb_00710_0748":
                   return StruttureDati.PpipPediatra.CERTIFICATO_SPORTIVO;
                // Null covers codes not listed, null input and case or spacing mismatches.
                default:
                    return null;
            }
        }
    }
}
