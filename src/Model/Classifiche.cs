/*
 * Describes one ranking row on a ModelloOggetti base, with every field kept as a string, positions
 * and time included, so this class does no parsing or validation of them.
 */
using System.Collections.Generic;

namespace calvitix.Model
{
    class Classifiche : ModelloOggetti
    {
        public Classifiche(){}
        public string Pos { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string Societa { get; set; }
        public string Tempo { get; set; }
        public string Nazionalita { get; set; }
        public string Bandiera { get; set; }
        public string Pettorale { get; set; }
        public string Sesso { get; set; }
        public string PosSesso { get; set; }
        public string Mostra { get; set; }
        public string Messaggio { get; set; }
        public string Categoria { get; set; }
        public string PosCat { get; set; }

        /// <summary>
        /// Because the setter is private, only code inside Classifiche can assign this shared
        /// static list.
        /// </summary>
        public static IList<Classifiche> All { get; private set; }
    }
}
