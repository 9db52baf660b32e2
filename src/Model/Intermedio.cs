/*
 * Holds one Intermedio record on a ModelloOggetti base, with every field, counters and position
 * included, stored as a string.
 */
namespace calvitix.Model
{
    class Intermedio : ModelloOggetti
    {
        public string Distanza { get; set; }
        public string Nome { get; set; }
        public string Evento { get; set; }
        public string Gara { get; set; }
        public string NumTempo { get; set; }
        public string NumPassaggi { get; set; }
        public string Chiave { get; set; }
        public string Posizione { get; set; }
    }
}
