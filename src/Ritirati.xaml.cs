/*
 * Loads a list of records for one evento and gara from a web service, shows them in a list, and
 * filters them locally as the user types in the search bar. The constructor stores the two keys
 * and starts the first load. Pull-to-refresh and the update button both clear the list and call
 * PopolaLista again. PopolaLista turns each JSON record into a Ritirato and keeps the result in
 * _ritiriGlobal, which the search handler filters without a new request. Tapping a row opens
 * Dettaglio.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using calvitix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Text.RegularExpressions;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ritirati : ContentPage
    {
        private string _Evento;
        private string _Gara;
        /// <summary>
        /// Full result of the last successful load; searches filter this list, so before any load
        /// finishes a search finds nothing.
        /// </summary>
        private List<Model.Ritirato> _ritiriGlobal = new List<Model.Ritirato>();

        public Ritirati(string evento, string gara, string titolo = "")
        {
            InitializeComponent();
            this.titolo.Text = titolo;
            _Evento = evento;
            _Gara = gara;

            PopolaLista(evento, gara);
            // PopolaLista is async void and returns at its first await, so IsRefreshing is cleared
            // before the download ends; the loading spinner covers the rest of the wait.
            listaRitirati.RefreshCommand = new Command(() =>
            {
                SvuotaLista();
                PopolaLista(evento, gara);
                listaRitirati.IsRefreshing = false;
            });
        }

        /// <summary>
        /// funzione che inizializza la snippet loading
        /// </summary>
        private void InitLoading(bool flag)
        {
            // Visibility and animation are switched together, so the spinner never shows while it
            // is stopped.
            this.loadingModal.IsVisible = flag;
            this.loadingModal.IsRunning = flag;
        }

        /// <summary>
        /// Popola Lista dei ritirati
        /// Viene invocata all'apertura della relativa pagina e quando viene aggiornata la lista
        /// </summary>
        protected async void PopolaLista(string evento, string gara, string ricerca = "")
        {
            try
            {
                InitLoading(true);
                var risultati = new List<Ritirato>();
                string current_url = string.Empty;
                // With an empty ricerca the query string carries only evento and gara.
                if (string.IsNullOrEmpty(ricerca))
                {
                    current_url = App.baseUrl + "Ritirati?evento=" + evento + "&gara=" + gara;
                }
                else
                {
                    current_url = App.baseUrl + "Ritirati?evento=" + evento + "&gara=" + gara + "&ricerca=" + ricerca;
                }
                var uri = new Uri(current_url);

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);
                // On a non-success status neither the list nor _ritiriGlobal is assigned, so the
                // view keeps whatever it held, which is an empty list after SvuotaLista.
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    var results = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);

                    // An empty array produces one message row with Mostra "True". That row is also
                    // stored in _ritiriGlobal, but its Atleta and Pettorale are null, so any
                    // search drops it.
                    if (results.Count > 0)
                    {
                      foreach (var c in results)
                        {
                            string dataToConvert = "";
                            string luogo = "";
                            // Each record must contain ultimo_passaggio, atleta and pettorale; a
                            // missing key throws, and the catch below ends the whole load.
                            if (!string.IsNullOrEmpty(c["ultimo_passaggio"].ToString()))
                            {
                                // Only the exact value "arrivo ", with its trailing space, gives
                                // no time and a single-space place.
                                if (c["ultimo_passaggio"].Equals("arrivo "))
                                {
                                    dataToConvert = "";
                                    luogo = " ";
                                }
                                else if (c["ultimo_passaggio"].Length < 11)
                                {
                                    // Too short to hold a time: all of it is the place.
                                    luogo = c["ultimo_passaggio"];
                                }
                                else
                                {
                                    // The last 11 characters of ultimo_passaggio are taken as the
                                    // time and the rest as the place.
                                    dataToConvert = c["ultimo_passaggio"].Substring(c["ultimo_passaggio"].Length - 11, 11);
                                    // Example: for "Croce 10:23:45.12" (17 characters) the time
                                    // part is "10:23:45.12" and the place is "Croce ", trailing
                                    // space included.
                                    luogo = c["ultimo_passaggio"].Substring(0, c["ultimo_passaggio"].Length - 11);
                                }
                            }

                            risultati.Add(new Ritirato()
                            {
                                Atleta = c["atleta"],
                                OraUltimoPassaggio = !string.IsNullOrEmpty(dataToConvert) ? dataToConvert.Substring(0, 5) : "",
                                LuogoUltimoPassaggio = luogo,
                                Pettorale = c["pettorale"],
                                Mostra = "False",
                                Messaggio = ""
                            });
                        }
                    }
                    else
                    {
                        risultati.Add(new Ritirato()
                        {
                            Messaggio = Properties.Resources.txt_no_data,
                            Mostra = "True"
                        });
                    }

                    // The displayed list and the search source are assigned from the same list, so
                    // clearing the search shows the loaded data again.
                    listaRitirati.ItemsSource = risultati;
                    _ritiriGlobal = risultati;
                }
            }
            catch (Exception e)
            {
                // Any network or JSON failure leaves the previous list in place with no
                // message; finally still hides the spinner.
                return;
            }
            finally
            {
                InitLoading(false);
            }
        }

        protected void SearchBar_TextChanged(object sender, EventArgs e)
        {
            var searchBar = sender as SearchBar;

            // Regex.Escape makes the typed text match literally, so "." or "(" need no special
            // handling. The match ignores case and can fall anywhere in the name or number: "ros"
            // matches "Rossi".
            if (searchBar.Text.Length >= 1)
            {
                SvuotaLista();
                Regex rex = new Regex(Regex.Escape(searchBar.Text), RegexOptions.IgnoreCase);
                listaRitirati.ItemsSource = _ritiriGlobal.Where(w => (w.Atleta != null && rex.IsMatch(w.Atleta)) || (w.Pettorale != null && rex.IsMatch(w.Pettorale))).ToList();
            }
            else if (searchBar.Text.Length == 0)
            {
                // Clearing the text restores the full last loaded list without a new request.
                SvuotaLista();
                listaRitirati.ItemsSource = _ritiriGlobal;
            }
        }

        private void SvuotaLista()
        {
            List<Ritirati> RitiratiList = new List<Ritirati>();
            // A fresh empty list replaces the source, so the view shows nothing until the next
            // ItemsSource assignment.
            listaRitirati.ItemsSource = RitiratiList;
        }

        private void UpdateButton_Clicked(object sender, EventArgs e)
        {
            // PopolaLista is not awaited, so EndRefresh runs before the new data arrives.
            listaRitirati.BeginRefresh();
            // Update Data   
            SvuotaLista();
            PopolaLista(_Evento, _Gara);
            // End the Refreshing   
            listaRitirati.EndRefresh();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            StackLayout stack = (StackLayout)sender;
            // The tapped layout's ClassId is passed to Dettaglio as its second argument, together
            // with the current evento and the page title.
            await Navigation.PushAsync(new Dettaglio(_Evento, stack.ClassId.ToString(),titolo.Text), true);
        }

    }
}
