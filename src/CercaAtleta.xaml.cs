/*
 * Popup page that looks up athletes registered for one event: search bar input of more than two
 * characters triggers an HTTP GET on the "iscritti" endpoint, and the JSON rows become Atleta
 * items bound to the list. A stale response is dropped if the search text has changed meanwhile.
 * Tapping a row stores its distance in App.distanza, opens the Dettaglio page modally and then
 * closes this popup.
 */
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calvitix.Model;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CercaAtleta : PopupPage
    {
        /// <summary>
        /// Event identifier passed to every search request and prefixed to each athlete's CodAtl.
        /// </summary>
        private string Evento { get; set; }

        public CercaAtleta(string evento)
        {
            InitializeComponent();

            Evento = evento;
        }

        /// <summary>
        /// Shows and spins the loading indicator together, or hides and stops it.
        /// </summary>
        private void InitLoading(bool flag)
        {
            loadingModal.IsVisible = flag;
            loadingModal.IsRunning = flag;
        }

        protected void SearchBar_TextChanged(object sender, EventArgs e)
        {
            var searchBar = sender as SearchBar;

            // Searches start only from three characters, so "Ros" queries while "Ro" does not.
            if (searchBar.Text.Length > 2)
            {
                PopolaLista(Evento, searchBar.Text);
            }                    
        }

        protected async void PopolaLista(string evento, string ricerca = "")
        {
            try
            {
                InitLoading(true);

                List<Atleta> itemList = new List<Atleta>();

                string resultAPI = string.Empty;

                string apiMethod = "iscritti";

                // For example, event "12" and search "de luca" give
                // "iscritti/?evento=12&ricerca=de%20luca" after the base URL.
                var uriLink = new Uri(App.baseUrl + apiMethod + "/?evento=" + evento + "&ricerca=" + Uri.EscapeDataString(ricerca ?? ""));

                HttpClient client = new HttpClient();

                HttpResponseMessage response = await client.GetAsync(uriLink);

                if (response.IsSuccessStatusCode)
                {
                    resultAPI = await response.Content.ReadAsStringAsync();
                    // The user may have typed more while the request ran, so a response whose
                    // search text no longer matches the bar is discarded instead of overwriting
                    // newer results.
                    if (ricerca != barraCerca.Text)
                        return;


                    var atleti = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(resultAPI);

                    if (atleti.Count > 0)
                    {
                        foreach (var item in atleti)
                        {
                            // Chilometri keeps only the integer part, cut at the comma if there is
                            // one, else at the dot: "42,195" becomes "42" and "10.5" becomes "10".
                            itemList.Add(new Atleta()
                            {
                                Nome = item["nome"] + " " + item["cognome"],
                                Cognome = item["cognome"],
                                Societa = item["societa"],
                                Nazionalita = item["nazionalita"],
                                Pettorale = item["pettorale"],
                                Sesso = item["sesso"],
                                Categoria = item["categoria"],
                                CodAtl = Evento + "|" + item["pettorale"],
                                ID = item["id"],
                                Chilometri = item["Chilometri"].Contains(',') ? item["Chilometri"].Substring(0, item["Chilometri"].IndexOf(',')) : item["Chilometri"].Substring(0, item["Chilometri"].IndexOf('.')),
                                Mostra = "false"
                            });
                        }
                    }
                    else
                    {
                        // With no rows, one placeholder item carries the message and Mostra
                        // "true", unlike real athletes which use "false".
                        itemList.Add(new Atleta() { Messaggio = "Non ci sono dati, riprova più tardi", Mostra = "true" });
                    }

                    myList.ItemsSource = itemList;
                    

                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit, including the stale-result return, so the spinner is always
                // hidden.
                InitLoading(false);
            }
        }

        /// <summary>
        /// Clears the list by binding a new empty collection.
        /// </summary>
        private void SvuotaLista()
        {
            var itemList = new List<Atleta>();
            myList.ItemsSource = itemList;
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return Content.FadeTo(0.5, 250);
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return Content.FadeTo(1, 250);
        }

        async private void OnClose(object sender, EventArgs e)
        {
            // Chiude la finestra modale
            await PopupNavigation.Instance.PopAsync();
        }

        async private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The row's ClassId holds the athlete's bib number, which is passed to the detail
            // page.
            string pettorale = (sender as StackLayout).ClassId;
            App.distanza = ((sender as StackLayout).BindingContext as Atleta).Chilometri;

            await Navigation.PushModalAsync(new Dettaglio(Evento, pettorale, ""));

            // The popup is closed only after the detail page has been pushed.
            OnClose(sender, e);
        }
    }
}
