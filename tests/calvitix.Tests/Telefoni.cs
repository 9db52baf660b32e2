using System.Text.RegularExpressions;
using calvitix;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Phone;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace calvitix.Tests;

/// <summary>
/// The timing-server stand-in, started once on a free loopback port with its data.
/// </summary>
public class Cronometraggio : IDisposable
{
    readonly WebApplication app = Server.TimingServer.Create(new[] { "--urls", "http://127.0.0.1:0" });

    public string Url { get; }

    public Server.Dati Dati => app.Services.GetRequiredService<Server.Dati>();

    public Cronometraggio()
    {
        app.StartAsync().Wait();
        Url = app.Urls.First() + "/";
    }

    public void Dispose()
    {
        app.StopAsync().Wait();
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<Cronometraggio>
{
}

/// <summary>
/// Each test starts the app on the phone stand-in as a fresh start does, and drives it by what
/// the screen shows.
/// </summary>
[Collection("app")]
public abstract class Telefoni : IDisposable
{
    protected readonly Cronometraggio server;
    protected Telefono telefono;
    readonly string storage = Path.GetTempFileName();

    protected Telefoni(Cronometraggio server)
    {
        this.server = server;
        File.Delete(storage);
        SecureStorage.FilePath = storage;
    }

    /// <summary>
    /// A new start of the app: nothing of the last run is left in memory.
    /// </summary>
    protected Telefono Avvia(string url = null)
    {
        App.UtenteLoggato = null;
        App.distanza = null;
        telefono = new Telefono(url ?? server.Url);
        return telefono;
    }

    protected string Schermo => telefono.Schermo;

    /// <summary>
    /// The number of the first element on screen whose text holds testo (or is testo, when
    /// intero), after skip such elements.
    /// </summary>
    protected int Numero(string testo, int skip = 0, bool intero = false)
    {
        var numeri = Regex.Matches(Schermo, @"^ *(\d+)  +(.*?)\r?$", RegexOptions.Multiline)
            .Where(m => intero ? m.Groups[2].Value == testo : m.Groups[2].Value.Contains(testo))
            .Select(m => int.Parse(m.Groups[1].Value)).Skip(skip);
        Assert.True(numeri.Any(), "'" + testo + "' is not on the screen:\n" + Schermo + string.Join("\n", telefono.Errori));
        return numeri.First();
    }

    protected string Tocca(string testo, int skip = 0, bool intero = false)
    {
        return telefono.Esegui("tap " + Numero(testo, skip, intero));
    }

    protected string Scrivi(string campo, string testo)
    {
        return telefono.Esegui("type " + Numero(campo) + " " + testo);
    }

    protected string Scegli(string picker, string voce)
    {
        var riga = Regex.Match(Schermo, @"picker " + Regex.Escape(picker) + @".*\((.*)\)").Groups[1].Value;
        var indice = riga.Split(", ").First(v => v.EndsWith(" " + voce)).Split(' ')[0];
        return telefono.Esegui("pick " + Numero("picker " + picker) + " " + indice);
    }

    protected void Accedi(string username, string password)
    {
        telefono.Esegui("menu");
        Tocca("Login");
        Scrivi("entry \"Username\"", username);
        Scrivi("entry \"\"", password);
        Tocca("[Login]");
    }

    /// <summary>
    /// From the home page to a distance of an event.
    /// </summary>
    protected string Distanza(string evento, string distanza)
    {
        Tocca(evento);
        return Tocca(distanza + " |");
    }

    /// <summary>
    /// From the home page to an athlete's detail, found with the search popup of an event.
    /// </summary>
    protected string Atleta(string evento, string ricerca, string riga)
    {
        // Each event's row is followed by its own search button.
        telefono.Esegui("tap " + (Numero(evento) + 1));
        Scrivi("search", ricerca);
        return Tocca(riga);
    }

    /// <summary>
    /// What the device's other apps (share sheet, maps) were handed while action ran.
    /// </summary>
    protected static string Dispositivo(Action action)
    {
        var prima = Console.Out;
        var uscita = new StringWriter();
        Console.SetOut(uscita);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(prima);
        }
        return uscita.ToString();
    }

    public void Dispose()
    {
        File.Delete(storage);
        if (telefono != null)
            Assert.Empty(telefono.Errori);
    }
}
