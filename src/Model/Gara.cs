/*
 * Groups a race's code, name, key and flyer text with its Distanza list, which stays null on a new
 * instance until assigned.
 */
using System.Collections.Generic;

namespace calvitix.Model
{
    class Gara
    {
        public string CodiceEvento { get; set; }
        public string Nome { get; set; }
        public List<Distanza> Distanze { get; set; }
        public string Volantino { get; set; }
        public string Chiave { get; set; }
    }
}
