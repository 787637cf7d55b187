/*
 * Numbers the operator categories from 1 to 13 without gaps; the explicit values fix each stored
 * code, so reordering or renaming members leaves persisted numbers unchanged.
 */
namespace MilleFlow.Galvevia.StruttureDati
{
	/// <summary>  Categorie di operatore  </summary>
	public enum CodiceCategoriaOperatore
	{
		Mmg_Pls = 1, 
		Specialista = 2, 
		Infermiere = 3, 
		Fisioterapista = 4, 
		Terapista_occupazionale = 5, 
		Oss = 6, 
		Psicologo = 7, 
		Assistente_sociale = 8, 
		Medico_di_continuità_assistenziale = 9, 
		Medico_esperto_in_cure_palliative = 10, 
		Logopedista = 11, 
		Dietista = 12, 
		Medico_esperto_in_medicina_fisica_e_riabilitativa = 13
	}
}
