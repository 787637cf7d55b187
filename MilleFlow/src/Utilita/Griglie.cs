using System.Windows.Forms;

namespace MilleFlow.Utilita
{
    internal static class Griglie
    {
        /// <summary>A read-only text column bound to a property, sharing the grid's width.</summary>
        internal static DataGridViewTextBoxColumn Colonna(string proprieta, string intestazione)
        {
            return new DataGridViewTextBoxColumn { DataPropertyName = proprieta, HeaderText = intestazione, Name = proprieta, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
        }
    }
}
