/*
 * Holds one athlete's record as plain settable properties on a ModelloOggetti base, all of them
 * text except Bandiera and Tracker.
 */
using Xamarin.Forms;

namespace calvitix.Model
{
    class Atleta : ModelloOggetti
    {
        public string Chiave { get; set; }
        public string Pettorale { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string Nazionalita { get; set; }
        public string Societa { get; set; }
        public string Sesso { get; set; }
        public string Categoria { get; set; }
        public string ID { get; set; }
        public string CodAtl { get; set; }
        public string Mostra { get; set; }
        public string Messaggio { get; set; }
        /// <summary>
        /// Bandiera and Tracker are Xamarin.Forms ImageSource values rather than strings, so a view
        /// can show them without converting text first.
        /// </summary>
        public ImageSource Bandiera { get; set; }

        public string Chilometri { get; set; }

        public ImageSource Tracker { get; set; }
    }
}
