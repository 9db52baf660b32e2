/*
 * Tests app rules through the screen: each one starts the app with Avvia, then signs in with
 * Accedi, walks to a distance with Distanza and taps rows with Tocca, checking the text that
 * Schermo shows. Every call after Avvia acts on the telefono that Avvia creates, so Avvia must
 * come first, and calling it again in the middle of a test starts over. After each test, Dispose
 * fails it if the app logged any errors.
 */
using Xunit;

namespace calvitix.Tests;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class Regole : Telefoni
{
    /// <summary>
    /// The base constructor gives each test instance its own secure-storage file.
    /// </summary>
    public Regole(Cronometraggio server) : base(server)
    {
    }

    [Fact]
    public void Classifica_completa_i_tempi_senza_separatori()
    {
        Avvia();
        Accedi("admin", "admin2026");
        // The server sends "11530" and "221540"; five digits get a leading zero.
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Classifica");
        Assert.Contains("| 01:15:30 |", Schermo);
        // The two backs undo the two taps made by Distanza.
        telefono.Esegui("back");
        telefono.Esegui("back");
        telefono.Esegui("tab 4");
        Tocca("Ultra 100 km |");
        Tocca("Classifica");
        // Six digits need no padding: "221540" splits straight into 22:15:40.
        Assert.Contains("401 | Moretti Franco | 1° | 22:15:40 |", Schermo);
        Assert.Contains("402 | Rinaldi Silvia | 2° | 25:10:30 |", Schermo);
    }

    [Fact]
    public void Filtri_e_ricerca_si_combinano()
    {
        Avvia();
        Accedi("admin", "admin2026");
        Distanza("Maratonina del Lario", "Mezza Maratona");

        Tocca("Elenco Iscritti");
        Tocca("[<f0b0>]");
        // Scegli picks an option by the label that follows its index in the picker's option list.
        Scegli("\"SESSO\"", "F");
        Scegli("\"SOCIETÀ\"", "Runners Lecco");
        // Only one athlete is both F and from Runners Lecco.
        Assert.Contains("list: 1 rows", Schermo);
        Assert.Contains("107 | Ferrari Sara", Schermo);
        // Resetting SOCIETÀ keeps SESSO at F, so nationality and search narrow the list further.
        Scegli("\"SOCIETÀ\"", "Tutti");
        Scegli("\"NAZIONALITÀ\"", "ITA");
        Scrivi("search", "col");
        Assert.Contains("list: 1 rows", Schermo);
        Assert.Contains("104 | Colombo Anna", Schermo);

        telefono.Esegui("back");
        Tocca("Classifica");
        Tocca("[<f0b0>]");
        Scegli("\"SESSO\"", "M");
        Scegli("\"SOCIETÀ\"", "Atletica Como");
        Assert.Contains("list: 1 rows", Schermo);
        Assert.Contains("101 | Rossi Marco", Schermo);
        // Back to 7 rows shows that both picker filters are lifted together.
        Tocca("[<f057>]");
        Assert.Contains("list: 7 rows", Schermo);

        telefono.Esegui("back");
        Tocca("Intermedi");
        Tocca("[<f0b0>]");
        Scegli("\"SESSO\"", "M");
        Scegli("\"NAZIONALITÀ\"", "ITA");
        Assert.Contains("list: 3 rows", Schermo);
        Scrivi("search", "bianchi");
        Assert.Contains("list: 1 rows", Schermo);
        Assert.Contains("102 | Bianchi Luca", Schermo);
    }

    [Fact]
    public void Abbonamento_serve_a_chi_non_e_abilitato()
    {
        Avvia();
        Accedi("utente", "corsa2026");
        Distanza("Maratonina del Lario", "Mezza Maratona");
        // With skip 1, the tap goes to the second element containing this text.
        Tocca("Atleti Ritirati", 1);
        Assert.Contains("=== popup ===", Schermo);

        // The organiser of an event sees its pages, not those of another event.
        Avvia();
        Accedi("organizzatore", "lario2026");
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Atleti Ritirati", 1);
        Assert.Contains("108 | Galli Paolo", Schermo);
        telefono.Esegui("back");
        telefono.Esegui("back");
        telefono.Esegui("tab 4");
        Tocca("Ultra 100 km |");
        Tocca("Atleti Ritirati", 1);
        Assert.Contains("=== popup ===", Schermo);

        Avvia();
        Accedi("admin", "admin2026");
        Distanza("Maratonina del Lario", "10 km");
        Tocca("Intermedi");
        Tocca("Villa Olmo");
        Assert.Contains("201 | Conti Davide", Schermo);
    }

    [Fact]
    public void Login_campo_vuoto_e_password_errata()
    {
        Avvia();
        telefono.Esegui("menu");
        Tocca("Login");
        Scrivi("entry \"Username\"", "admin");
        Tocca("[Login]");
        Assert.Contains("Occorre riempire tutti i campi", Schermo);
        // The password entry has an empty label, as in Accedi.
        Scrivi("entry \"\"", "sbagliata");
        Tocca("[Login]");
        Assert.Contains("L'accesso non è riuscito. Username e/o password sono errati.", Schermo);
        // The server can't be reached: an error, and still signed out.
        App.baseUrl = "http://127.0.0.1:1/";
        Tocca("[Login]");
        Assert.Contains("  Errore\n", Schermo);
        Assert.DoesNotContain("Logout", telefono.Esegui("menu"));
    }

    [Fact]
    public void Stato_della_gara_in_Gara_e_Distanze()
    {
        Avvia();
        Tocca("Trail delle Grigne");
        Assert.Contains("Trail 25 km | 25 km | Non partita", Schermo);
        Tocca("Trail 25 km |");
        Assert.Contains("  Non partita\n", Schermo);
        // No checkpoints and no map for this distance: those buttons are gone.
        Assert.DoesNotContain("Intermedi", Schermo);
        Assert.DoesNotContain("Mappa", Schermo);
        telefono.Esegui("back");
        telefono.Esegui("tab 1");
        Tocca("10 km |");
        // A started race shows its elapsed time instead of a status.
        Assert.Matches(@"  \d+:\d\d:\d\d\n", Schermo);
    }

    [Fact]
    public void Risultato_oltre_le_24_ore_e_velocita()
    {
        Avvia();
        // Atleta taps the search button that follows the event's row.
        Atleta("Ultra Valtellina", "rinaldi", "402 | Silvia Rinaldi");
        Assert.Contains("25:10:30.00", Schermo);
        // 25:10:30 is 25.175 h for 100 km, or 3.972 km/h with a decimal comma. 3600 / 3.972 ≈ 906
        // s, or 15' 6'' per km.
        Assert.Contains("3,972 km/h", Schermo);
        Assert.Contains("15' 6'' /km", Schermo);
        telefono.Esegui("back");
        Atleta("Maratonina del Lario", "rossi", "101 | Marco Rossi");
        Assert.Contains("16,689 km/h", Schermo);
        // The pace follows from the speed: 3600 / 16.689 ≈ 215.7 s, or 3' 35''.
        Assert.Contains("3' 35'' /km", Schermo);
    }
}
