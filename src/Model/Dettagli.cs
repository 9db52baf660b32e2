/*
 * Carries one row of detail values as strings, alongside a single bool flag, on a ModelloOggetti
 * base.
 */
using System.Collections.Generic;

namespace calvitix.Model
{
    public class Dettagli : ModelloOggetti
    {
        public string Localita { get; set; }
        public string Km { get; set; }
        public string Tempo { get; set; }
        public string PosSex { get; set; }
        public string Kmh { get; set; }
        public string MKm { get; set; }
        /// <summary>
        /// Visibile is the only non-string field here and is false on a new instance until set.
        /// </summary>
        public bool Visibile { get; set; }

        public static IList<Dettagli> All { get; private set; }
        public Dettagli()
        {
        }
    }
}
