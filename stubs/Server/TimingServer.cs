// Stand-in for the timing server that the app calls at App.baseUrl, which can't be had here.
// It answers every call of the app from data.json beside it, in the shape that the app reads:
// every value a JSON string, decimals with a comma, times as hh:mm:ss.00. Counters, positions,
// passages, withdrawals and searches are computed from the data on each call.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server;

public static class TimingServer
{
    static readonly CultureInfo italiano = CultureInfo.GetCultureInfo("it-IT");

    public static void Main(string[] args)
    {
        Create(args).Run();
    }

    /// <summary>
    /// Builds the server with its endpoints; the address comes from --urls.
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        var data = JsonSerializer.Deserialize<Dati>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")),
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        // The data as a service too: a race's new passages can be added while the server runs.
        builder.Services.AddSingleton(data);
        var app = builder.Build();

        app.MapPost("/login", async (HttpRequest request) =>
        {
            // The app sends its JSON as text/plain.
            var body = JsonSerializer.Deserialize<Dictionary<string, string>>(await new StreamReader(request.Body).ReadToEndAsync());
            var utente = data.Utenti.FirstOrDefault(u => u.Username == body.GetValueOrDefault("username") && u.Password == body.GetValueOrDefault("password"));
            if (utente == null)
                return Results.StatusCode(StatusCodes.Status401Unauthorized);
            return Results.Json(new Dictionary<string, string>
            {
                ["Nome"] = utente.Nome,
                ["Cognome"] = utente.Cognome,
                ["Email"] = utente.Email,
                ["TipoUtente"] = utente.TipoUtente,
                ["CodiceUtente"] = utente.Codice,
                // A JSON text inside the string, as the app reads it.
                ["gare"] = JsonSerializer.Serialize(utente.Eventi.Select(e => new Dictionary<string, string> { ["evento"] = e }))
            });
        });

        app.MapGet("/eventi", () => data.Eventi.Select(e => new Dictionary<string, string>
        {
            ["evento"] = e.Codice,
            ["nome"] = e.Nome,
            ["data"] = e.Data,
            ["localita"] = e.Localita
        }));

        app.MapGet("/distanze", (HttpRequest r) => data.Distanze
            .Where(d => d.Evento == Q(r, "evento") && (Q(r, "gara") == "" || d.Gara == Q(r, "gara")))
            .Select(d =>
            {
                var iscritti = data.Iscritti.Where(i => i.Evento == d.Evento && i.Gara == d.Gara).ToList();
                var contatori = new Dictionary<string, string>
                {
                    ["partiti"] = iscritti.Count(i => data.PassaggiDi(i).Any()).ToString(),
                    ["ritirati"] = iscritti.Count(i => i.Ritirato).ToString(),
                    ["arrivati"] = data.Ordine(d.Evento, d.Gara, data.Arrivo(d).Numero).Count.ToString()
                };
                return new Dictionary<string, string>
                {
                    ["evento"] = d.Evento,
                    ["gara"] = d.Gara,
                    ["descrizione"] = d.Descrizione,
                    ["distanza"] = Km(d.Km),
                    ["contatori"] = JsonSerializer.Serialize(contatori),
                    ["mappa"] = d.Mappa ? "true" : "false",
                    ["intermedi"] = d.Intermedi ? "true" : "false",
                    ["stato"] = d.Stato,
                    ["orario"] = d.Orario,
                    ["data_part"] = d.Data + " " + d.Orario,
                    ["n_passaggi"] = data.IntermediDi(d.Evento, d.Gara).Count().ToString()
                };
            }));

        app.MapGet("/iscritti", (HttpRequest r) => data.Iscritti
            .Where(i => i.Evento == Q(r, "evento") && (Q(r, "gara") == "" || i.Gara == Q(r, "gara")) && Cerca(i, Q(r, "ricerca")))
            .Select(i => new Dictionary<string, string>
            {
                ["id"] = (data.Iscritti.IndexOf(i) + 1).ToString(),
                ["nome"] = i.Nome,
                ["cognome"] = i.Cognome,
                ["societa"] = i.Societa,
                ["nazionalita"] = i.Nazionalita,
                ["pettorale"] = i.Pettorale,
                ["sesso"] = i.Sesso,
                ["categoria"] = i.Categoria,
                ["distanza"] = i.Gara,
                ["Chilometri"] = Km(data.DistanzaDi(i).Km),
                ["Tracker"] = i.Tracker ? "1" : ""
            }));

        app.MapGet("/intermedi", (HttpRequest r) => data.IntermediDi(Q(r, "evento"), Q(r, "gara"))
            .Select(c => new Dictionary<string, string>
            {
                ["evento"] = c.Evento,
                ["gara"] = c.Gara,
                ["numero"] = c.Numero,
                ["localita"] = c.Localita,
                ["distanza"] = Km(c.Km),
                ["passaggi"] = data.Ordine(c.Evento, c.Gara, c.Numero).Count.ToString(),
                ["posizione"] = c.Posizione
            }));

        app.MapGet("/DettaglioIntermedio", (HttpRequest r) => data.Ordine(Q(r, "evento"), Q(r, "gara"), Q(r, "intermedio"))
            .Where(o => Cerca(o.Iscritto, Q(r, "ricerca")))
            .Select(o => new Dictionary<string, string>
            {
                ["Pos"] = o.Posizione.ToString(),
                ["pettorale"] = o.Iscritto.Pettorale,
                ["Atleta"] = o.Iscritto.Cognome + " " + o.Iscritto.Nome,
                ["Stato"] = o.Iscritto.Ritirato ? "RIT" : "",
                ["Tempo"] = o.Passaggio.Tempo,
                ["Sesso"] = o.Iscritto.Sesso,
                ["PosSex"] = o.PosizioneSesso + "/" + o.Iscritto.Sesso,
                ["Societa"] = o.Iscritto.Societa,
                ["Nazionalita"] = o.Iscritto.Nazionalita
            }));

        app.MapGet("/classifica", (HttpRequest r) =>
        {
            // Without a subscription the ranking is not given.
            if (Q(r, "abbonamento") == "free")
                return Enumerable.Empty<Dictionary<string, string>>();
            var distanza = data.Distanze.First(d => d.Evento == Q(r, "evento") && d.Gara == Q(r, "gara"));
            return data.Ordine(distanza.Evento, distanza.Gara, data.Arrivo(distanza).Numero)
                .Where(o => Cerca(o.Iscritto, Q(r, "ricerca")))
                .Select(o => new Dictionary<string, string>
                {
                    // The ranking gives its times as digits alone, hours unpadded: 1:45:30 is "14530".
                    ["tempo_finale"] = ((int)Tempo(o.Passaggio.Tempo).TotalHours).ToString() + Tempo(o.Passaggio.Tempo).ToString("mmss"),
                    ["nome"] = o.Iscritto.Nome,
                    ["cognome"] = o.Iscritto.Cognome,
                    ["pos_assoluta"] = o.Posizione.ToString(),
                    ["societa"] = o.Iscritto.Societa,
                    ["nazionalita"] = o.Iscritto.Nazionalita,
                    ["pettorale"] = o.Iscritto.Pettorale,
                    ["sesso"] = o.Iscritto.Sesso,
                    ["pos_sesso"] = o.PosizioneSesso.ToString(),
                    ["categoria"] = o.Iscritto.Categoria,
                    ["pos_cat"] = o.PosizioneCategoria.ToString()
                });
        });

        app.MapGet("/Ritirati", (HttpRequest r) => data.Iscritti
            .Where(i => i.Evento == Q(r, "evento") && i.Gara == Q(r, "gara") && i.Ritirato && Cerca(i, Q(r, "ricerca")))
            .Select(i =>
            {
                var ultimo = data.PassaggiDi(i).OrderBy(p => Tempo(p.Tempo)).LastOrDefault();
                return new Dictionary<string, string>
                {
                    ["pettorale"] = i.Pettorale,
                    ["atleta"] = i.Cognome + " " + i.Nome,
                    // The place, then the time of day in its last 11 characters.
                    ["ultimo_passaggio"] = ultimo == null ? "" : data.Intermedio(i, ultimo).Localita + " " + ultimo.Ora + ".00"
                };
            }));

        app.MapGet("/partito", (HttpRequest r) => data.Trova(Q(r, "evento"), Q(r, "pettorale")) is Iscritto i
            ? Results.Json(new Dictionary<string, string>
            {
                ["partito"] = data.DistanzaDi(i).Stato == "NP" ? "N" : "S",
                ["nome"] = i.Nome,
                ["cognome"] = i.Cognome,
                ["pettorale"] = i.Pettorale,
                ["foto"] = i.Foto
            })
            : Results.NotFound());

        app.MapGet("/dettaglio", (HttpRequest r) =>
        {
            var i = data.Trova(Q(r, "evento"), Q(r, "pettorale"));
            if (i == null)
                return Results.NotFound();
            var distanza = data.DistanzaDi(i);
            return Results.Json(data.Ordine(i.Evento, i.Gara, data.Arrivo(distanza).Numero)
                .Where(o => o.Iscritto == i)
                .Select(o => new Dictionary<string, string>
                {
                    ["tempo_finale"] = o.Passaggio.Tempo,
                    ["pettorale"] = i.Pettorale,
                    ["nome"] = i.Nome,
                    ["cognome"] = i.Cognome,
                    ["pos_assoluta"] = o.Posizione.ToString(),
                    ["categoria"] = i.Categoria,
                    ["sesso"] = i.Sesso,
                    ["pos_categoria"] = o.PosizioneCategoria.ToString(),
                    ["pos_sesso"] = o.PosizioneSesso.ToString(),
                    ["foto"] = i.Foto
                }));
        });

        app.MapGet("/dettaglioPassaggio", (HttpRequest r) =>
        {
            var i = data.Trova(Q(r, "evento"), Q(r, "pettorale"));
            if (i == null)
                return Results.NotFound();
            return Results.Json(data.IntermediDi(i.Evento, i.Gara)
                .SelectMany(c => data.Ordine(i.Evento, i.Gara, c.Numero).Where(o => o.Iscritto == i).Select(o => new Dictionary<string, string>
                {
                    ["ritirato"] = i.Ritirato ? "S" : "N",
                    ["localita"] = c.Localita,
                    ["km"] = Km(c.Km),
                    ["PosSex"] = o.PosizioneSesso + "/" + i.Sesso,
                    ["tempo"] = o.Passaggio.Tempo
                })));
        });

        app.MapGet("/atleta", (HttpRequest r) => data.Trova(Q(r, "evento"), Q(r, "pettorale")) is Iscritto i
            ? Results.Json(new Dictionary<string, string>
            {
                ["nome"] = i.Nome,
                ["cognome"] = i.Cognome,
                ["foto"] = i.Foto,
                ["pettorale"] = i.Pettorale
            })
            : Results.NotFound());

        return app;
    }

    static string Q(HttpRequest request, string name)
    {
        return request.Query[name].ToString();
    }

    /// <summary>
    /// An empty search matches all; otherwise name, surname or bib contain it, ignoring case.
    /// </summary>
    static bool Cerca(Iscritto i, string ricerca)
    {
        return ricerca == ""
            || i.Nome.Contains(ricerca, StringComparison.OrdinalIgnoreCase)
            || i.Cognome.Contains(ricerca, StringComparison.OrdinalIgnoreCase)
            || i.Pettorale.Contains(ricerca, StringComparison.OrdinalIgnoreCase);
    }

    static string Km(double km)
    {
        return km.ToString("0.0###", italiano);
    }

    /// <summary>
    /// Reads a race time "hh:mm:ss.ff", whose hours may pass 24.
    /// </summary>
    public static TimeSpan Tempo(string tempo)
    {
        var parti = tempo.Split(':');
        return TimeSpan.FromHours(int.Parse(parti[0])) + TimeSpan.FromMinutes(int.Parse(parti[1]))
            + TimeSpan.FromSeconds(double.Parse(parti[2], CultureInfo.InvariantCulture));
    }
}

public class Dati
{
    public List<Utente> Utenti { get; set; }
    public List<Evento> Eventi { get; set; }
    public List<Distanza> Distanze { get; set; }
    public List<Intermedio> Intermedi { get; set; }
    public List<Iscritto> Iscritti { get; set; }
    public List<Passaggio> Passaggi { get; set; }

    public Iscritto Trova(string evento, string pettorale)
    {
        return Iscritti.FirstOrDefault(i => i.Evento == evento && i.Pettorale == pettorale);
    }

    public Distanza DistanzaDi(Iscritto i)
    {
        return Distanze.First(d => d.Evento == i.Evento && d.Gara == i.Gara);
    }

    public IEnumerable<Intermedio> IntermediDi(string evento, string gara)
    {
        return Intermedi.Where(c => c.Evento == evento && c.Gara == gara).OrderBy(c => int.Parse(c.Numero));
    }

    public Intermedio Arrivo(Distanza d)
    {
        return IntermediDi(d.Evento, d.Gara).First(c => c.Localita == "ARRIVO");
    }

    public Intermedio Intermedio(Iscritto i, Passaggio p)
    {
        return IntermediDi(i.Evento, i.Gara).First(c => c.Numero == p.Intermedio);
    }

    public IEnumerable<Passaggio> PassaggiDi(Iscritto i)
    {
        return Passaggi.Where(p => p.Evento == i.Evento && p.Pettorale == i.Pettorale);
    }

    /// <summary>
    /// Who passed a checkpoint, by time, with the position overall, within sex and within category.
    /// </summary>
    public List<Posto> Ordine(string evento, string gara, string numero)
    {
        var posti = Iscritti.Where(i => i.Evento == evento && i.Gara == gara)
            .SelectMany(i => PassaggiDi(i).Where(p => p.Intermedio == numero).Select(p => new Posto { Iscritto = i, Passaggio = p }))
            .OrderBy(o => TimingServer.Tempo(o.Passaggio.Tempo))
            .ToList();
        for (int n = 0; n < posti.Count; n++)
        {
            posti[n].Posizione = n + 1;
            posti[n].PosizioneSesso = posti.Take(n + 1).Count(o => o.Iscritto.Sesso == posti[n].Iscritto.Sesso);
            posti[n].PosizioneCategoria = posti.Take(n + 1).Count(o => o.Iscritto.Categoria == posti[n].Iscritto.Categoria);
        }
        return posti;
    }
}

public class Posto
{
    public Iscritto Iscritto { get; set; }
    public Passaggio Passaggio { get; set; }
    public int Posizione { get; set; }
    public int PosizioneSesso { get; set; }
    public int PosizioneCategoria { get; set; }
}

public class Utente
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string Nome { get; set; }
    public string Cognome { get; set; }
    public string Email { get; set; }
    public string TipoUtente { get; set; }
    public string Codice { get; set; }
    public List<string> Eventi { get; set; }
}

public class Evento
{
    [JsonPropertyName("evento")]
    public string Codice { get; set; }
    public string Nome { get; set; }
    public string Data { get; set; }
    public string Localita { get; set; }
}

public class Distanza
{
    public string Evento { get; set; }
    public string Gara { get; set; }
    public string Descrizione { get; set; }
    public double Km { get; set; }
    public string Stato { get; set; }
    public string Data { get; set; }
    public string Orario { get; set; }
    public bool Mappa { get; set; }
    public bool Intermedi { get; set; }
}

public class Intermedio
{
    public string Evento { get; set; }
    public string Gara { get; set; }
    public string Numero { get; set; }
    public string Localita { get; set; }
    public double Km { get; set; }
    public string Posizione { get; set; }
}

public class Iscritto
{
    public string Evento { get; set; }
    public string Gara { get; set; }
    public string Pettorale { get; set; }
    public string Nome { get; set; }
    public string Cognome { get; set; }
    public string Sesso { get; set; }
    public string Categoria { get; set; }
    public string Societa { get; set; }
    public string Nazionalita { get; set; }
    public string Foto { get; set; }
    public bool Tracker { get; set; }
    public bool Ritirato { get; set; }
}

public class Passaggio
{
    public string Evento { get; set; }
    public string Pettorale { get; set; }
    public string Intermedio { get; set; }
    public string Tempo { get; set; }
    public string Ora { get; set; }
}
