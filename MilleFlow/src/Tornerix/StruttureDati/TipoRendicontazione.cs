namespace MilleFlow.Tornerix.StruttureDati
{
	/// <summary>  Types of reporting  </summary>
	public enum TipoRendicontazione
	{
		/// <summary>
		/// Keep these values equal to the Galvevia TipoRendicontazione.
		/// </summary>
		Libera = 1, 
		Mensile = 2, 
		Settimanale = 3
	}
}
