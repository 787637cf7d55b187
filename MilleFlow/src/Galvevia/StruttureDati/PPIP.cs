/*
 * Declares the numeric PPIP code sets for MMG, MMG Alsario and the family paediatrician, plus the
 * reporting types. PpipMMG and PpipPediatra never share a value and interleave in blocks: MMG
 * holds 1-16, 46-60, 66-67 and 100-110, and Pediatra holds the numbers in between. PpipMMGAlsario
 * reuses 1-16. A bare number therefore names a procedure only when read with its own enum.
 */
namespace MilleFlow.Galvevia.StruttureDati
{
	/// <summary>  numerazione del PPIP MMG  </summary>
	public enum PpipMMG
	{
		SUTURA_DI_FERITA_SUPERFICIALE = 1, 
		RIMOZ_PUNTI_DI_SUTURA_E_MEDIC = 2, 
		CATETERISMO_URETRALE_UOMO = 3, 
		CATETERISMO_URETRALE_DONNA = 4, 
		TAMPONAMENTO_NASALE_ANTERIORE = 5, 
		FLEBOCLISI_UNICA_INT_URGENTE = 6, 
		LAVANDA_GASTRICA = 7, 
		PRIMA_MEDICAZIONE = 8, 
		SUCCESSIVE_MEDICAZIONI = 9, 
		INIEZ_GAMMAGLOBULINA_ANTITET = 10, 
		INIEZ_SOTTOCUT_DESENSIBILIZ = 11, 
		TAMPONE_FARINGEO = 12, 
		CICLO_DI_FLEBOCLISI_SINGOLA = 13, 
		CICLO_INIEZIONI_ENDOVENOSE = 14, 
		CICLO_AEROSOL_IN_CALDO_UMIDE = 15, 
		VACCINAZIONI_NON_OBBLIGATORIE = 16, 
		
		/// <summary>
		/// This block repeats codes 1 to 15 in the same order, each plus 45: for example,
		/// PRIMA_MEDICAZIONE 8 becomes PRIMA_MEDICAZIONE_IN_ADI 53. Code 16 has no IN_ADI
		/// counterpart here.
		/// </summary>
		SUTURA_FERITA_SUPERF_IN_ADI = 46, 
		RIMOZIONE_PUNTI_SUTUR_IN_ADI = 47, 
		CATETERISMO_URET_UOMO_IN_ADI = 48, 
		CATETERISM_URET_DONNA_IN_ADI = 49, 
		TAMPON_NASALE_ANT_IN_ADI = 50, 
		FLEBOCL_UNIC_INT_URG_IN_ADI = 51, 
		LAVANDA_GASTRICA_IN_ADI = 52, 
		PRIMA_MEDICAZIONE_IN_ADI = 53, 
		SUCCESSIVE_MEDICAZ_IN_ADI = 54, 
		INIEZ_GAMMAGL_ANTITET_IN_ADI = 55, 
		INIEZ_SOTTOC_DESENSIB_IN_ADI = 56, 
		TAMPONE_FARINGEO_IN_ADI = 57, 
		CICLO_FLEBOCLISI_SING_IN_ADI = 58, 
		CICLO_INIEZ_ENDOVENOSE_IN_ADI = 59, 
		CICL_AER_IN_CALD_UMID_IN_ADI = 60, 
		
		/// <summary>
		/// This pair is one apart (66 and 67), not 45 apart like the block above.
		/// </summary>
		VACC_ANTINFL_SUP_75 = 66, 
		VACC_ANTINFL_SUP_75_IN_ADI = 67, 
		
		PARTECIPAZIONE_UVM = 100, 
		MEDIC_E_COUR_FERITE_IN_ADI = 105, 
		
		CATET_VESC_UOMO_IN_ASS_DOM = 106, 
		CATET_VESC_DONNA_IN_ASS_DOM = 107, 
		FLEBOCLISI_IN_ASS_DOM = 108, 
		POS_SONDINO_NASO_IN_ASS_DOM = 109, 
		PARACENTESI_IN_ASS_DOM = 110
	}
	
	/// <summary>  numerazione del PPIP MMG  Alsario  </summary>
	public enum PpipMMGAlsario
	{
		/// <summary>
		/// The names match PpipMMG 1 to 16, but only 10 to 16 keep the same value. For 1 to 9 the
		/// order differs, so PRIMA_MEDICAZIONE is 1 here and 8 in PpipMMG, and casting a number
		/// from one enum to the other yields a different procedure.
		/// </summary>
		PRIMA_MEDICAZIONE = 1, 
		SUTURA_DI_FERITA_SUPERFICIALE = 2, 
		SUCCESSIVE_MEDICAZIONI = 3, 
		RIMOZ_PUNTI_DI_SUTURA_E_MEDIC = 4, 
		CATETERISMO_URETRALE_UOMO = 5, 
		CATETERISMO_URETRALE_DONNA = 6, 
		TAMPONAMENTO_NASALE_ANTERIORE = 7, 
		FLEBOCLISI_UNICA_INT_URGENTE = 8, 
		LAVANDA_GASTRICA = 9, 
		INIEZ_GAMMAGLOBULINA_ANTITET = 10, 
		INIEZ_SOTTOCUT_DESENSIBILIZ = 11, 
		TAMPONE_FARINGEO = 12, 
		CICLO_DI_FLEBOCLISI_SINGOLA = 13, 
		CICLO_INIEZIONI_ENDOVENOSE = 14, 
		CICLO_AEROSOL_IN_CALDO_UMIDE = 15, 
		VACCINAZIONI_NON_OBBLIGATORIE = 16
	}
	
	/// <summary> numerazione del PPIP Pediatra di Famiglia
	/// </summary>
	
	public enum PpipPediatra
	{
		/// <summary>
		/// Values skip numbers such as 20, 22, 74 and 76-82, so casting those numbers gives a value
		/// with no named member.
		/// </summary>
		SUTURA_FERITA_SUPERFICIALE = 17, 
		RIMOZIONI_PUNTI_DI_SUTURA = 18, 
		FLEBOCLISI_UNICA_ = 19, 
		TAMPONAMENTO__NASALE_ANTERIORE = 21, 
		PRIMA_MEDICAZIONE = 24, 
		SUCCESSIVE__MEDICAZIONI = 25, 
		TOILETTE_DI_PERIONICHIA_SUPPOR = 30, 
		RID_PRONAZ_DOLOROSA_DELL_ULNA = 31, 
		RID_SUBLUSSAZ_ART_SCAPOLO_OMER = 32, 
		TER_INIETTORIA_DESENSIBILIZ = 33, 
		ASPORTAZIONE_VERRUCHE = 36, 
		INIEZIONE__ENDOVENOSA = 37, 
		TRAT_FRATT_LUSS_GRANDI_SEG = 40, 
		TRAT_FRATT_LUSS_PICCOLI_SEG = 41, 
		SCREENING_PER_L_AMBLIOPIA = 42, 
		BOEL_TEST = 43, 
		SPIROMETRIA = 44, 
		TEST_CUTANEI_ALLERGOMETRICI = 45, 
		FRENULECTOMIA_LINGUALE = 61, 
		CATETERISMO_VESCICALE = 62, 
		DRENAG_ASCESSO_SOTTOCUT = 63, 
		RIDUZIONE_TAPPO_CERUME = 64, 
		RIMOZIONE_CORPO_ESTRANEO = 65, 
		VACCINAZIONI__NON_OBBLIGATORIE = 68, 
		PCR = 69, 
		RICERCA_SBEGA = 70, 
		PRICK_TESTS = 71, 
		OTOSCOPIA_PNEUMATICA = 72, 
		IMPEDENZIOMETRIA = 73, 
		SCOLIOMETRIA = 75, 
		TERAPIA_AEROSOLICA_PER_SEDUTA = 83, 
		PODOSCOPIA = 84, 
		STICK_URINE_10_PARAMETRI = 85, 
		TEST_DELL_ACUTEZZA_VISIVA = 86, 
		TEST_RAPIDO_PER_MONONUCLEOSI = 87, 
		AGGLUTININE_A_FRIGORE = 90, 
		CONTA_LEUCOTICITARIA = 91, 
		ECG = 92, 
		MICROVES = 93, 
		TEST_ALLA_LUCE_DI_WOOD = 94, 
		TEST_RAPIDO_PER_ADENOVIRUS = 95, 
		TEST_RAPIDO_PER_LA_CELIACHIA = 96, 
		TEST_RAPIDO_PER_L_INFLUENZA = 97, 
		TEST_RAPIDO_PER_ROTAVIRUS = 98, 
		CERTIFICATO_SPORTIVO = 99
	}
	
	/// <summary>  Types of reporting  </summary>
	public enum TipoRendicontazione
	{
		/// <summary>
		/// This enum repeats the one in MilleFlow.Tornerix.StruttureDati value for value; keep them
		/// in step.
		/// </summary>
		Libera = 1, 
		/// <summary>
		/// Values start at 1, so default(TipoRendicontazione) is 0, which matches no member.
		/// </summary>
		Mensile = 2, 
		Settimanale = 3
	}
}
