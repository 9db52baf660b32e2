// Stand-in for the phone that runs the app: no phone platform runs on these machines. It gives
// Xamarin.Forms its platform part (Piattaforma.cs) with the device locale it-IT, starts the app,
// shows the current screen as numbered text and takes typed taps, delivered as a touch would.
using System.Globalization;
using System.Text;
using FFImageLoading.Svg.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone;

public class Telefono
{
    // What the last screen numbered, in its order.
    readonly List<object> voci = new();
    readonly List<Page> mostrate = new();
    readonly MainLoop loop = new MainLoop();

    public string Schermo { get; private set; }

    public List<Exception> Errori => loop.Errors;

    /// <summary>
    /// Starts the app against the timing server at baseUrl and shows its first screen.
    /// </summary>
    public Telefono(string baseUrl)
    {
        var italiano = new CultureInfo("it-IT");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = italiano;
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = italiano;
        SynchronizationContext.SetSynchronizationContext(loop);

        Device.PlatformServices = new PlatformServices(loop);
        Device.Info = new PhoneDeviceInfo();
        Device.SetIdiom(TargetIdiom.Phone);
        Ticker.SetDefault(null);
        DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        while (PopupNavigation.Instance.PopupStack.Count > 0)
            PopupNavigation.Instance.PopAsync(false);

        if (!string.IsNullOrEmpty(baseUrl))
            calvitix.App.baseUrl = baseUrl;
        var app = new calvitix.App();
        app.SendStart();
        Aggiorna();
    }

    /// <summary>
    /// Carries out one typed command and shows the screen that follows.
    /// </summary>
    public string Esegui(string comando)
    {
        var parti = comando.Trim().Split(' ', 3);
        try
        {
            int n = parti.Length > 1 && int.TryParse(parti[1], out int numero) ? numero : 0;
            object voce = n > 0 && n <= voci.Count ? voci[n - 1] : null;
            switch (parti[0])
            {
                case "tap": Tocca(voce); break;
                case "tab": Tocca(voce as Page); break;
                case "type": ((InputView)voce).Text = parti.Length > 2 ? parti[2] : ""; break;
                case "pick": ((Picker)voce).SelectedIndex = int.Parse(parti[2]); break;
                case "toggle": ((Switch)voce).IsToggled = !((Switch)voce).IsToggled; break;
                case "refresh": ((IListViewController)Lista(voce)).SendRefreshing(); break;
                case "menu": Menu().IsPresented = true; break;
                case "back": Indietro(); break;
                default: Console.Error.WriteLine("commands: tap N, type N text, pick N index, toggle N, refresh N, tab N, menu, back, quit"); break;
            }
        }
        catch (Exception e) when (e is InvalidCastException || e is NullReferenceException || e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.Error.WriteLine("not done: " + comando);
        }
        Aggiorna();
        return Schermo;
    }

    void Aggiorna()
    {
        loop.RunUntilSettled(TimeSpan.FromSeconds(20));
        // A renderer tells each page when it comes into view and when it leaves.
        var catena = new List<Page>();
        Mostrata(Radice(), catena);
        foreach (var page in mostrate.Where(p => !catena.Contains(p)))
            page.SendDisappearing();
        foreach (var page in catena)
            page.SendAppearing();
        mostrate.Clear();
        mostrate.AddRange(catena);
        loop.RunUntilSettled(TimeSpan.FromSeconds(20));
        Schermo = Disegna();
    }

    static Page Radice()
    {
        var popups = PopupNavigation.Instance.PopupStack;
        if (popups.Count > 0)
            return popups[popups.Count - 1];
        var modali = Application.Current.MainPage.Navigation.ModalStack;
        return modali.Count > 0 ? modali[modali.Count - 1] : Application.Current.MainPage;
    }

    /// <summary>
    /// The page in view inside page, with the pages that hold it.
    /// </summary>
    static Page Mostrata(Page page, List<Page> catena)
    {
        catena.Add(page);
        switch (page)
        {
            case MasterDetailPage md: return Mostrata(md.IsPresented ? md.Master : md.Detail, catena);
            case NavigationPage np when np.CurrentPage != null: return Mostrata(np.CurrentPage, catena);
            case TabbedPage tp when tp.CurrentPage != null: return Mostrata(tp.CurrentPage, catena);
            default: return page;
        }
    }

    static MasterDetailPage Menu()
    {
        return (MasterDetailPage)Application.Current.MainPage;
    }

    string Disegna()
    {
        voci.Clear();
        var testo = new StringBuilder();
        var catena = new List<Page>();
        var pagina = Mostrata(Radice(), catena);
        var titoli = catena.SelectMany(p => new[] { p.Title, Testi(NavigationPage.GetTitleView(p)) })
            .Where(t => !string.IsNullOrWhiteSpace(t)).Distinct();
        testo.AppendLine("=== " + string.Join(" · ", (catena[0] is PopupPage ? new[] { "popup" } : new string[0]).Concat(titoli)) + " ===");
        foreach (var tabbed in catena.OfType<TabbedPage>())
            foreach (var tab in tabbed.Children)
                Voce(testo, 0, tab, "tab: " + tab.Title + (tab == tabbed.CurrentPage ? " *" : ""));
        if (pagina is ContentPage contenuto)
            Visita(testo, 0, contenuto.Content);
        return testo.ToString();
    }

    void Voce(StringBuilder testo, int livello, object element, string text)
    {
        voci.Add(element);
        testo.AppendLine($"{voci.Count,3}  {new string(' ', livello * 2)}{text}");
    }

    void Visita(StringBuilder testo, int livello, View view)
    {
        if (view == null || !view.IsVisible)
            return;
        switch (view)
        {
            case Label label when !string.IsNullOrWhiteSpace(label.Text):
                Voce(testo, livello, label, Mostra(label.Text));
                break;
            case Button button:
                Voce(testo, livello, button, "[" + Mostra(button.Text) + "]");
                break;
            case SearchBar search:
                Voce(testo, livello, search, $"search \"{search.Placeholder}\": {search.Text}");
                break;
            case Entry entry:
                Voce(testo, livello, entry, $"entry \"{entry.Placeholder}\": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text));
                break;
            case Switch toggle:
                Voce(testo, livello, toggle, "switch: " + (toggle.IsToggled ? "on" : "off"));
                break;
            case Picker picker:
                Voce(testo, livello, picker, $"picker \"{picker.Title}\": {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}  ("
                    + string.Join(", ", picker.Items.Select((item, i) => i + " " + item)) + ")");
                break;
            case ListView list:
                Visita(testo, livello, list.Header as View);
                var celle = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                Voce(testo, livello, list, $"list: {celle.Count} rows");
                for (int i = 0; i < celle.Count; i++)
                {
                    Voce(testo, livello + 1, (list, i), string.Join(" | ", TestiRiga(celle[i])));
                    if (celle[i] is ViewCell riga)
                        VisitaRiga(testo, livello + 2, riga.View);
                }
                Visita(testo, livello, list.Footer as View);
                break;
            case WebView web:
                Voce(testo, livello, web, "web: " + (web.Source as UrlWebViewSource)?.Url);
                break;
            case Image image when !string.IsNullOrEmpty(Sorgente(image.Source)):
                Voce(testo, livello, image, "image: " + Sorgente(image.Source));
                break;
            case SvgCachedImage svg when svg.Source != null:
                Voce(testo, livello, svg, "image: svg");
                break;
            case ContentView content:
                Visita(testo, livello, content.Content);
                break;
            case ScrollView scroll:
                Visita(testo, livello, scroll.Content);
                break;
            case Layout<View> layout:
                foreach (var child in InOrdine(layout))
                    Visita(testo, livello, child);
                break;
        }
    }

    /// <summary>
    /// Inside a list row only what takes a touch of its own gets a number.
    /// </summary>
    void VisitaRiga(StringBuilder testo, int livello, View view)
    {
        if (view == null || !view.IsVisible)
            return;
        if (view is Button || view is Entry || view is Switch || view is Picker
            || (view is Label || view is Image) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
        {
            Visita(testo, livello, view);
            return;
        }
        foreach (var child in Figli(view))
            VisitaRiga(testo, livello, child);
    }

    static IEnumerable<View> Figli(View view)
    {
        switch (view)
        {
            case ContentView content: return new[] { content.Content };
            case ScrollView scroll: return new[] { scroll.Content };
            case Layout<View> layout: return InOrdine(layout);
            default: return Enumerable.Empty<View>();
        }
    }

    /// <summary>
    /// Reading order: a grid by row, then column; a grid row of height 0 hides what it holds.
    /// </summary>
    static IEnumerable<View> InOrdine(Layout<View> layout)
    {
        if (!(layout is Grid grid))
            return layout.Children;
        bool chiusa(View v) => Enumerable.Range(Grid.GetRow(v), Grid.GetRowSpan(v))
            .All(r => r < grid.RowDefinitions.Count && grid.RowDefinitions[r].Height.IsAbsolute && grid.RowDefinitions[r].Height.Value == 0);
        return grid.Children.Where(v => !chiusa(v)).OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
    }

    static IEnumerable<Label> Etichette(View view)
    {
        if (view == null || !view.IsVisible)
            return Enumerable.Empty<Label>();
        if (view is Label label)
            return string.IsNullOrWhiteSpace(label.Text) ? Enumerable.Empty<Label>() : new[] { label };
        return Figli(view).SelectMany(Etichette);
    }

    static IEnumerable<string> TestiRiga(Cell cell)
    {
        switch (cell)
        {
            case ViewCell riga: return Etichette(riga.View).Select(l => Mostra(l.Text));
            case TextCell text: return new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrEmpty(t));
            default: return Enumerable.Empty<string>();
        }
    }

    static string Testi(View view)
    {
        return string.Join(" ", Etichette(view).Select(l => Mostra(l.Text)));
    }

    static string Sorgente(ImageSource source)
    {
        switch (source)
        {
            case UriImageSource uri: return uri.Uri?.ToString();
            case FileImageSource file: return file.File;
            case SvgImageSource _: return "svg";
            case null: return null;
            default: return source.GetType().Name;
        }
    }

    /// <summary>
    /// One line a text; an icon font's glyph is shown by its code.
    /// </summary>
    static string Mostra(string text)
    {
        var testo = new StringBuilder();
        foreach (var c in (text ?? "").Trim())
            testo.Append(c >= '\uE000' && c <= '\uF8FF' ? $"<{(int)c:x4}>" : c == '\n' ? " / " : c == '\r' ? "" : c.ToString());
        return testo.ToString();
    }

    void Tocca(object voce)
    {
        switch (voce)
        {
            case Page tab:
                ((TabbedPage)tab.Parent).CurrentPage = tab;
                break;
            case Button button:
                ((IButtonController)button).SendClicked();
                break;
            case Switch toggle:
                toggle.IsToggled = !toggle.IsToggled;
                break;
            case ValueTuple<ListView, int> riga:
                ToccaRiga(riga.Item1, riga.Item2);
                break;
            case View view:
                ToccaVista(view, null);
                break;
        }
    }

    /// <summary>
    /// A touch goes to the nearest view under it that has a tap recognizer.
    /// </summary>
    static bool ToccaVista(View view, Element fine)
    {
        for (Element e = view; e != null && e != fine; e = e.Parent)
        {
            var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
            {
                tap.SendTapped((View)e);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A row is touched on its first text; with no recognizer there, the list selects the row.
    /// </summary>
    static void ToccaRiga(ListView list, int indice)
    {
        var cella = ((ITemplatedItemsView<Cell>)list).TemplatedItems[indice];
        var vista = (cella as ViewCell)?.View;
        var primo = (View)Etichette(vista).FirstOrDefault() ?? vista;
        if (primo == null || !ToccaVista(primo, cella))
            ((IListViewController)list).NotifyRowTapped(indice, cella);
    }

    static ListView Lista(object voce)
    {
        return voce as ListView ?? ((ValueTuple<ListView, int>)voce).Item1;
    }

    /// <summary>
    /// An Android back key first asks the shown page or popup through its OnBackButtonPressed, and
    /// with nothing left to close it leaves the app; this stub asks no page, and with nothing to
    /// close it does nothing.
    /// </summary>
    void Indietro()
    {
        if (PopupNavigation.Instance.PopupStack.Count > 0)
        {
            Attendi(PopupNavigation.Instance.PopAsync());
            return;
        }
        var navigazione = Application.Current.MainPage.Navigation;
        if (navigazione.ModalStack.Count > 0)
        {
            Attendi(navigazione.PopModalAsync());
            return;
        }
        if (Application.Current.MainPage is MasterDetailPage md && md.IsPresented)
        {
            md.IsPresented = false;
            return;
        }
        var catena = new List<Page>();
        Mostrata(Radice(), catena);
        var pila = catena.OfType<NavigationPage>().LastOrDefault();
        if (pila != null && pila.Navigation.NavigationStack.Count > 1)
            Attendi(pila.PopAsync());
    }

    /// <summary>
    /// An async void method counts on the main loop until the task ends, so the screen waits for it.
    /// </summary>
    static async void Attendi(Task task)
    {
        await task;
    }
}
