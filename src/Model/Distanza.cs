/*
 * Describes one entry of a Gara's Distanze list, with text fields for its identifiers, status and
 * timing and two bool flags, and it has no base class.
 */
namespace calvitix.Model
{
    class Distanza
    {
        public string Dist { get; set; }
        public string Descrizione { get; set; }
        public string Evento { get; set; }
        public string Gara { get; set; }
        public string Chiave { get; set; }
        /// <summary>
        /// Mappa and Intermedi are the only bool fields here, and both are false on a new instance
        /// until set.
        /// </summary>
        public bool Mappa { get; set; }
        public bool Intermedi { get; set; }
        public string Partiti { get; set; }
        public string Ritirati { get; set; }
        public string Arrivati { get; set; }
        public string Stato { get; set; }
        public string Orario { get; set; }
        public string DataPartenza { get; set; }
        public string NumeroPassaggi { get; set; }
    }
}
