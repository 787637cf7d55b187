using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Beans;
using MilleFlow.Galvevia;
using Xunit;

namespace MilleFlow.Tests
{
    public class GalveviaTest
    {
        private static DateTime MesePrecedente
        {
            get { return DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1); }
        }

        [Fact]
        public void ParametriPpip_estrae_pazienti_e_visite_del_mese()
        {
            using (var programma = new Programma("CAM", "rossi", "rossi1"))
            {
                FormEstr59Bis schermo = programma.Apri<FormEstr59Bis>("Parametri PPIP");
                Banco.Clicca(schermo, "btn_estrai");
                var assistiti = Banco.Campo<List<Assistito59Bis>>(schermo, "_assistiti");
                Assert.Equal(new[] { "Amato", "Esposito" }, assistiti.Select(a => a.Cognome));
                Assert.Equal(new[] { "V_C1", "V_C2" }, assistiti[1].Visite.Select(v => v.IdPrestazioneOvisita));
            }
        }
    }
}
