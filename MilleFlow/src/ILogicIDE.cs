using System;
using System.Windows.Forms;
using Beans;
using Millennium.Millewin.Contract;
namespace MilleFlow
{
	
	
	/// <summary> Interfaccia di base per la logica di una IDE di gestione scheda di assistito.
	/// </summary>
	
	
	public interface ILogicIDE
	{
		/// <summary> Per gli aspetti UI se la IDE gestisce campanie deve inserirla nel form passato in ingresso</summary>
		
		void PrepareForms(Form padre);
		
		/// <summary> Controlla se il medico è conforme
		///      per operare con la scheda dell'assistito mostrata
		/// </summary>
		/// <param name="utente">identificativo medico loggato</param>
		/// <returns> CaricaScheda se il medico è idoneo ad operare
		///          NonCaricaScheda altrimenti se non è permesso
		///          UsaCampanie se deve utilizzare le campanie
		///</returns>
		
		String CheckPrerequisiti(IUser utente);
		
		/// <summary> Prende la lista voci di menu associate ai moduli BASE degli screen.
		///      Se non ci sono deve tornare la MenuItem[0] (mai e poi mai null).
		/// </summary>
		/// <returns> list of Menu Items</returns>
		
		MenuItem[] PopulateMenuList();
		
		
		/// <summary> Inizializza la logica con il medico corrente e il connettore al milleContratto
		/// </summary>
		/// <param name="medicoCorrente">medico corrente</param>
		/// <param name="mille">connettore al milleContratto</param>
		
		
		void  Inizializza(IUser medicoCorrente, IMillewin mille);
		
		
		/// <summary> Prende la lista voci di menu associate ai suoi moduli di OPZIONI
		///      Se non ci sono deve tornare la MenuItem[0] (mai e poi mai null).
		/// </summary>
		
		
		MenuItem[] PopulateOpzioniList();
	}
}
