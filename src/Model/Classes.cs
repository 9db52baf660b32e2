/*
 * Declares two assembly-internal classes, Prodotti and Ritirato, that carry only string
 * auto-properties with no validation or behaviour, so values such as Prezzo or OraUltimoPassaggio
 * stay unparsed text.
 */
namespace calvitix.Model
{
    class Prodotti
    {
        public string Nome { get; set; }
        public string Codice { get; set; }
        public string Descrizione { get; set; }
        public string Prezzo { get; set; }

    }

    class Ritirato
    {
        public string Pettorale { get; set; }
        public string Atleta { get; set; }
        public string LuogoUltimoPassaggio { get; set; }
        public string OraUltimoPassaggio { get; set; }
        public string Mostra { get; set; }
        public string Messaggio { get; set; }
        public string Chiave { get; set; }
    }
}
