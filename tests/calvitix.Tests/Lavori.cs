using System.Globalization;
using Xamarin.Essentials;
using Xunit;

namespace calvitix.Tests;

/// <summary>
/// One test a job of the app, walked as a user does from the start.
/// </summary>
public class Lavori : Telefoni
{
    /// <summary>
    /// The server fixture is passed on unchanged; the tests reach its data through server.Dati.
    /// </summary>
    public Lavori(Cronometraggio server) : base(server)
    {
    }

    [Fact]
    public void Avvio_mostra_eventi_e_menu()
    {
        // Every test starts the app itself, and some start it again partway through to begin from
        // the first page.
        Avvia();
        Assert.Contains("=== Seleziona Evento ===", Schermo);
        Assert.Contains("Maratonina del Lario | Como | 13/12/2026", Schermo);
        var menu = telefono.Esegui("menu");
        Assert.Contains("Homepage", menu);
        Assert.Contains("Impostazioni", menu);
        Assert.Contains("Login", menu);
    }

    [Fact]
    public void Evento_apre_le_gare_su_quella_scelta()
    {
        Avvia();
        Tocca("Ultra Valtellina");
        // Counting "tab:" gives one per tab, so the event shows four races; the asterisk marks the
        // selected one.
        Assert.Equal(4, Schermo.Split("tab:").Length - 1);
        Assert.Contains("  4  tab:  *", Schermo);
        Assert.Contains("Ultra 100 km | 100 km | Terminata", Schermo);
    }

    [Fact]
    public void Gara_mostra_volantino_e_distanze()
    {
        Avvia();
        Tocca("Maratonina del Lario");
        // The event page shows its flyer image before the list of distances.
        Assert.Contains("image: https://media.example/documenti/2026001.jpg", Schermo);
        Assert.Contains("Mezza Maratona | 21 km | Terminata", Schermo);
        Assert.Contains("10 km | 10 km | Partita", Schermo);
        telefono.Esegui("tab 3");
        // The third tab has no races, and the page says so instead of showing an empty list.
        Assert.Contains("Non ci sono gare in programma", Schermo);
    }

    [Fact]
    public void Gara_ricerca_atleti()
    {
        Avvia();
        Tocca("Maratonina del Lario");
        Scrivi("search", "r");
        // A single letter still leaves the distances on screen; with "ross" the athletes replace
        // them.
        Assert.Contains("Mezza Maratona | 21 km", Schermo);
        Scrivi("search", "ross");
        Assert.Contains("101 | Marco Rossi | M | Atletica Como | ITA", Schermo);
        Assert.DoesNotContain("Mezza Maratona", Schermo);
        Scrivi("search", "zzz");
        Assert.Contains("Nessuna corrispondenza trovata", Schermo);
        Scrivi("search", "ross");
        Tocca("101 | Marco Rossi");
        // A matching athlete's row opens that athlete's detail, titled "bib - name surname".
        Assert.Contains("101 - Marco Rossi", Schermo);

        // The trail has not started: its athletes' rows open nothing.
        telefono.Esegui("back");
        telefono.Esegui("tab 2");
        Scrivi("search", "fontana");
        Tocca("301 | Giorgio Fontana");
        Assert.Contains("301 | Giorgio Fontana", Schermo);
        // The row stays on screen and no result page opens.
        Assert.DoesNotContain("RISULTATO", Schermo);
    }

    [Fact]
    public void Distanze_contatori_pulsanti_e_ricerca()
    {
        Avvia();
        Distanza("Maratonina del Lario", "Mezza Maratona");
        // The three counters read 8, 1 and 7, in line with the 8 entrants, the single withdrawal
        // (bib 108) and the 7 ranked finishers that the other tests see for this race.
        Assert.Matches(@"Atleti Arrivati\n\s+\d+  8\n\s+\d+  1\n\s+\d+  7\n", Schermo);
        Assert.Contains("  Terminata\n", Schermo);
        Assert.Contains("  21 km\n", Schermo);
        foreach (var pulsante in new[] { "Elenco Iscritti", "Intermedi", "Classifica", "Mappa" })
            Assert.Contains("  " + pulsante + "\n", Schermo);
        Scrivi("search", "verd");
        Tocca("103 | Giulia Verdi");
        Assert.Contains("103 - Giulia Verdi", Schermo);
    }

    [Fact]
    public void Elenco_iscritti_filtri_ricerca_e_tracker()
    {
        Avvia();
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Elenco Iscritti");
        // All 8 entrants of the half marathon are listed before any filter.
        Assert.Contains("list: 8 rows", Schermo);
        Tocca("[<f0b0>]");
        Scegli("\"SESSO\"", "F");
        // Filtering on sex F keeps 3 of the 8.
        Assert.Contains("list: 3 rows", Schermo);
        Scrivi("search", "ferr");
        Assert.Contains("list: 1 rows", Schermo);
        // The search narrows the filtered list to the one woman whose name contains "ferr".
        Assert.Contains("107 | Ferrari Sara | F | SF35 | Runners Lecco | ITA", Schermo);
        Tocca("[<f057>]");
        // Clearing the filter brings back all 8 rows.
        Assert.Contains("list: 8 rows", Schermo);
        // Refreshing the list keeps the same 8 rows.
        telefono.Esegui("refresh " + Numero("list:"));
        Assert.Contains("list: 8 rows", Schermo);
        Tocca("image: omino.png");
        // Bib 101 has a tracker, so its row has an image that opens the reduced map with the
        // event, the distance and that bib.
        Assert.Contains("web: https://trailive.example/mappa_ridotta.asp?evt=2026001&d=1&pett=101", Schermo);
        telefono.Esegui("back");
        Tocca("104 | Colombo Anna");
        // After going back, a row opens that entrant's detail, shown as name then surname.
        Assert.Contains("104 - Anna Colombo", Schermo);

        // A race nobody has entered yet: a search finds nothing, not even the notice.
        Avvia();
        Distanza("Trail delle Grigne", "Trail 12 km");
        Tocca("Elenco Iscritti");
        Assert.Contains("Non ci sono dati, riprova più tardi", Schermo);
        Scrivi("search", "a");
        Assert.Contains("list: 0 rows", Schermo);
    }

    [Fact]
    public void Intermedi_elenco_dettaglio_e_mappa()
    {
        Avvia();
        // Signed in from here on, so the distance's pages open instead of the subscription popup
        // that a signed-out user meets in the purchase test.
        Accedi("admin", "admin2026");
        // A single checkpoint goes straight to its detail.
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Intermedi");
        Assert.Contains("=== Cernobbio 10,0 Km ===", Schermo);
        telefono.Esegui("back");
        telefono.Esegui("back");
        Tocca("10 km |");
        Tocca("Intermedi");
        // The 10 km race has two checkpoints before the finish: 5 runners passed Villa Olmo and
        // none Lungolago yet.
        Assert.Contains("Villa Olmo | <f5a0> | 5 | 3 KM", Schermo);
        Assert.Contains("Lungolago | <f5a0> | 0 | 6,5 KM", Schermo);
        // The finish is not listed among the checkpoints.
        Assert.DoesNotContain("ARRIVO", Schermo);
        var mappe = Dispositivo(() => Tocca("<f5a0>", 1, true));
        Assert.Contains("maps: 45.811,9.08 (mappa)", mappe);
        Tocca("Villa Olmo");
        // Tapping a checkpoint opens its detail, titled with its place and kilometres.
        Assert.Contains("=== Villa Olmo 3,0 Km ===", Schermo);

        // A phone whose locale writes decimals with a dot: the race clock and the kilometres.
        Avvia();
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Distanza("Maratonina del Lario", "10 km");
        // The race clock is shown as hours, minutes and seconds.
        Assert.Matches(@"  \d+:\d\d:\d\d\n", Schermo);
        Tocca("Intermedi");
        // The kilometres keep the comma even under en-US.
        Assert.Contains("Lungolago | <f5a0> | 0 | 6,5 KM", Schermo);
    }

    [Fact]
    public void Dettaglio_intermedio_passaggi_filtri_e_nessun_dato()
    {
        Avvia();
        Accedi("admin", "admin2026");
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Intermedi");
        // Rossi is 1st overall and 1st man at Cernobbio.
        Assert.Contains("101 | Rossi Marco | 1° | 00:35:10 | 1°M | Atletica Como | ITA", Schermo);
        // Galli is 8th overall but 5th man, so three women passed before him; he is flagged as
        // withdrawn even though he passed here.
        Assert.Contains("108 | Galli Paolo | 8° | 00:50:02 | 5°M | Podisti Brianza | ITA | RIT", Schermo);
        Tocca("[<f0b0>]");
        Scegli("\"NAZIONALITÀ\"", "FRA");
        // Filtering on nationality FRA leaves one runner.
        Assert.Contains("list: 1 rows", Schermo);
        Tocca("[<f057>]");
        Assert.Contains("list: 8 rows", Schermo);
        Scrivi("search", "galli");
        Assert.Contains("list: 1 rows", Schermo);
        telefono.Esegui("refresh " + Numero("list:"));
        // Refreshing after a search shows all 8 passages again.
        Assert.Contains("list: 8 rows", Schermo);

        telefono.Esegui("back");
        telefono.Esegui("back");
        Tocca("10 km |");
        Tocca("Intermedi");
        Tocca("Lungolago");
        Assert.Contains("Non ci sono gare in programma", Schermo);
        // With nobody through Lungolago, the page shows the notice and no list.
        Assert.DoesNotContain("list:", Schermo);

        // A runner passes there: the update shows the list again.
        var passaggio = new Server.Passaggio { Evento = "2026001", Pettorale = "201", Intermedio = "2", Tempo = "00:21:40.00", Ora = "10:21:40" };
        // The passage goes straight into the running server's data, which the endpoints read on
        // each call.
        server.Dati.Passaggi.Add(passaggio);
        try
        {
            Tocca("[<f021>]");
            // Conti is the only runner through, so he is 1st.
            Assert.Contains("201 | Conti Davide | 1° | 00:21:40", Schermo);
        }
        finally
        {
            // Taken out even when an assertion fails, so the other tests still see the data as
            // loaded.
            server.Dati.Passaggi.Remove(passaggio);
        }
    }

    [Fact]
    public void Classifica_abbonato_e_non()
    {
        Avvia();
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Classifica");
        Scrivi("search", "ross");
        // Signed out, the ranking has no rows, so even a known runner is not found.
        Assert.Contains("list: 0 rows", Schermo);
        Scrivi("search", "");
        // The notice about needing a subscription opens a popup that offers to buy one.
        Tocca("Per partecipare alla classifica generale è necessario possedere un abbonamento", 1);
        Assert.Contains("=== popup ===", Schermo);
        Assert.Contains("Acquista Abbonamento", Schermo);

        Avvia();
        Accedi("admin", "admin2026");
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Classifica");
        // Signed in, the ranking lists the 7 finishers; the withdrawn runner is left out.
        Assert.Contains("list: 7 rows", Schermo);
        Assert.Contains("101 | Rossi Marco | 1° | 01:15:30 | 1/M | 1/SM35 | Atletica Como | ITA", Schermo);
        // Colombo is 6th overall and 2nd woman, because Verdi, 4th, is the only woman ahead of
        // her; they are in different categories, so each is 1st in hers.
        Assert.Contains("104 | Colombo Anna | 6° | 01:35:20 | 2/F | 1/SF40 | Podisti Brianza | ITA", Schermo);
        Tocca("104 | Colombo Anna");
        Assert.Contains("104 - Anna Colombo", Schermo);
    }

    [Fact]
    public void Ritirati_elenco_ricerca_e_dettaglio()
    {
        Avvia();
        Accedi("admin", "admin2026");
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Atleti Ritirati", 1);
        // Galli's last passage was at Cernobbio, and the row shows its time of day in hours and
        // minutes.
        Assert.Contains("108 | Galli Paolo | Cernobbio | 10:20", Schermo);
        Scrivi("search", "rossi");
        Assert.Contains("list: 0 rows", Schermo);
        // The search also matches bibs, so "108" finds Galli.
        Scrivi("search", "108");
        Assert.Contains("list: 1 rows", Schermo);
        telefono.Esegui("refresh " + Numero("list:"));
        Assert.Contains("108 | Galli Paolo", Schermo);
        Tocca("108 | Galli Paolo");
        // Opening a withdrawn runner's row shows the withdrawal notice.
        Assert.Contains("Atleta Ritirato", Schermo);
    }

    [Fact]
    public void Mappa_della_gara_senza_pettorale()
    {
        Avvia();
        Accedi("admin", "admin2026");
        Distanza("Maratonina del Lario", "10 km");
        Tocca("Mappa");
        // From the distance page the map opens without a bib: the address ends right after the
        // distance.
        Assert.Contains("web: https://trailive.example/mappa_ridotta.asp?evt=2026001&d=2\n", Schermo);
    }

    [Fact]
    public void Dettaglio_atleta_secondo_la_gara()
    {
        Avvia();
        Atleta("Maratonina del Lario", "rossi", "101 | Marco Rossi");
        // A runner who finished opens on the result tab, showing his finish time.
        Assert.Contains("tab: RISULTATO *", Schermo);
        Assert.Contains("01:15:30.00", Schermo);
        telefono.Esegui("tab " + Numero("tab: INTERMEDI"));
        Assert.Contains("Cernobbio | 10,0 KM | 00:35:10.00 | 1/M", Schermo);
        // The finish is listed with the checkpoints, its distance written 21,0975 with the comma.
        Assert.Contains("ARRIVO | 21,0975 KM | 01:15:30.00 | 1/M", Schermo);
        Assert.DoesNotContain("Atleta Ritirato", Schermo);

        telefono.Esegui("back");
        Atleta("Maratonina del Lario", "galli", "108 | Paolo Galli");
        Assert.Contains("tab: INTERMEDI *", Schermo);
        // A runner who withdrew opens on the checkpoints tab, with the withdrawal notice.
        Assert.Contains("Atleta Ritirato", Schermo);

        telefono.Esegui("back");
        Atleta("Maratonina del Lario", "gallo", "205 | Simone Gallo");
        Assert.Contains("205 Gallo Simone", Schermo);
        // A runner with no passages gets a title with bib, surname and name, and a notice that
        // there are none.
        Assert.Contains("In questo momento non ci sono passaggi.", Schermo);

        telefono.Esegui("back");
        Atleta("Trail delle Grigne", "fontana", "301 | Giorgio Fontana");
        Assert.Contains("301 Fontana Giorgio", Schermo);
        // In a race that has not started, the notice says the runner has not yet turned on the
        // tracker.
        Assert.Contains("non ha ancora acceso il tracker", Schermo);
    }

    [Fact]
    public void Condividi_un_risultato()
    {
        Avvia();
        Atleta("Maratonina del Lario", "verdi", "103 | Giulia Verdi");
        var condiviso = Dispositivo(() => Tocca("[<f1e0>]"));
        // The share text carries the finish time, the overall, sex and category places (4th, 1/F,
        // 1/SF35) and a link to the runner's result.
        Assert.Contains("share: RISULTATO\nSono arrivato alle ore 01:26:15.00\n4° Assoluto \n1/F\n1/SF35\n"
            + "http://results.example/dettaglio.asp?evt=2026001&pett=103", condiviso);
    }

    [Fact]
    public void Acquista_abbonamenti_e_chiudi()
    {
        Avvia();
        Distanza("Maratonina del Lario", "Mezza Maratona");
        Tocca("Mappa");
        Assert.Contains("=== popup ===", Schermo);
        Assert.Contains("Abbonamento mensile | EUR 2,99", Schermo);
        Assert.Contains("Abbonamento annuale | EUR 19,99", Schermo);
        Tocca("[ACQUISTA]");
        Tocca("[Chiudi]");
        // Closing the popup returns to the distance page.
        Assert.Contains("Selezione distanza", Schermo);
        // The store answered unpaid: the map stays closed.
        Tocca("Mappa");
        Assert.Contains("=== popup ===", Schermo);
    }

    [Fact]
    public void Login_ricorda_e_menu_con_utente()
    {
        Avvia();
        telefono.Esegui("menu");
        Tocca("Login");
        Scrivi("entry \"Username\"", "organizzatore");
        Scrivi("entry \"\"", "lario2026");
        // The switch is turned on so that the app stores the credentials.
        telefono.Esegui("toggle " + Numero("switch"));
        Tocca("[Login]");
        Assert.Contains("=== Seleziona Evento ===", Schermo);
        Assert.Equal("organizzatore", SecureStorage.GetAsync("username").Result);
        var menu = telefono.Esegui("menu");
        // Once signed in, the menu shows the user's name and offers Logout.
        Assert.Contains("Mario Lario", menu);
        Assert.Contains("Logout", menu);
    }

    [Fact]
    public void Login_ricordato_al_prossimo_avvio()
    {
        // Credentials stored before the start, as a previous sign-in with the switch on would
        // leave them.
        SecureStorage.SetAsync("username", "utente").Wait();
        SecureStorage.SetAsync("password", "corsa2026").Wait();
        // With the server out of reach the start goes on signed out.
        Avvia("http://127.0.0.1:1/");
        // The unreachable server leaves no error on the phone.
        Assert.Empty(telefono.Errori);
        Assert.DoesNotContain("Logout", telefono.Esegui("menu"));
        Avvia();
        var menu = telefono.Esegui("menu");
        // With the server reachable, the stored credentials sign the user in at start.
        Assert.Contains("Giulia Neri", menu);
        Assert.Contains("Logout", menu);
    }

    [Fact]
    public void Logout_dimentica_utente_e_credenziali()
    {
        SecureStorage.SetAsync("username", "utente").Wait();
        SecureStorage.SetAsync("password", "corsa2026").Wait();
        Avvia();
        telefono.Esegui("menu");
        Tocca("Logout");
        Tocca("[Logoff]");
        Assert.Null(SecureStorage.GetAsync("username").Result);
        var menu = telefono.Esegui("menu");
        Assert.DoesNotContain("Giulia Neri", menu);
        Assert.Contains("Login", menu);
    }

    [Fact]
    public void Impostazioni_lingua_e_ritorno()
    {
        Avvia();
        telefono.Esegui("menu");
        Tocca("Impostazioni");
        // The language choice outlives the test, so the finally block sets Italian again for the
        // tests that follow.
        Scegli("\"Italian\"", "English");
        try
        {
            Assert.Contains("=== Settings ===", Schermo);
            Assert.Contains("[Back to Home]", Schermo);
            Assert.Contains("Settings", telefono.Esegui("menu"));
            telefono.Esegui("back");
        }
        finally
        {
            Scegli("\"English\"", "Italian");
        }
        // Back in Italian, the settings page shows its Italian title again.
        Assert.Contains("=== Impostazioni ===", Schermo);
        Tocca("[Torna ad Home]");
        Assert.Contains("=== Seleziona Evento ===", Schermo);
    }

    [Fact]
    public void Cerca_atleta_apre_il_dettaglio_e_chiude()
    {
        Avvia();
        // Taps the element numbered right after the Ultra Valtellina row.
        telefono.Esegui("tap " + (Numero("Ultra Valtellina") + 1));
        Scrivi("search", "ri");
        // Two letters list nobody, though Rinaldi contains them; three letters find her.
        Assert.Contains("list: 0 rows", Schermo);
        Scrivi("search", "rin");
        Assert.Contains("402 | Silvia Rinaldi | F | Ultra Team | ITA", Schermo);
        Tocca("402 | Silvia Rinaldi");
        Assert.DoesNotContain("popup", Schermo);
        // The athlete's detail opens as a page, not in a popup.
        Assert.Contains("402 - Silvia Rinaldi", Schermo);
        telefono.Esegui("back");
        // Going back from the detail returns to the event list.
        Assert.Contains("=== Seleziona Evento ===", Schermo);
    }

    [Fact]
    public void Menu_apre_le_sue_pagine()
    {
        Avvia();
        Tocca("Maratonina del Lario");
        telefono.Esegui("menu");
        // From an event's page, Homepage returns to the event list.
        Tocca("Homepage");
        Assert.Contains("=== Seleziona Evento ===", Schermo);
        telefono.Esegui("menu");
        Tocca("Impostazioni");
        // Settings opens on the language picker, set to Italian.
        Assert.Contains("picker \"Italian\"", Schermo);
        telefono.Esegui("menu");
        Tocca("Login");
        // Login opens the form with its username field.
        Assert.Contains("entry \"Username\"", Schermo);
    }
}
