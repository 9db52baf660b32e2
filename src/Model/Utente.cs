/*
 * A plain data class of user fields with public setters and no checks. GareOrganizzate stays null
 * until it is assigned.
 */
using System.Collections.Generic;

namespace calvitix.Model
{
    public class Utente
    {
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string Email { get; set; }

        public string TipoUtente { get; set; }

        public string CodiceUtente { get; set; }

        public List<string> GareOrganizzate { get; set; }

    }
}
