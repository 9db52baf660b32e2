/*
 * Shows a ranking downloaded over HTTP as a filterable list, and lets the user open an entry, buy
 * a subscription or reload. PopolaLista fetches JSON rows for the stored event, race and
 * subscription, reshapes each row into a Classifiche item, shows the items in myList and fills the
 * sex, club and nationality pickers from those same items. The full list is kept in
 * _classificheGlobal. filtra narrows it by the picker choices and the search text, and
 * CloseButton_Clicked or an empty search restores it. Pull-to-refresh and the update button clear
 * the list and call PopolaLista again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using calvitix.Model;
using Newtonsoft.Json;
using System.Net.Http;
using calvitix.Properties;

namespace calvitix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class classifica : ContentPage {
        /// <summary>
        /// Kept so that Atleta_Tapped and UpdateButton_Clicked can reuse the constructor's event
        /// after construction.
        /// </summary>
        private String _Evento { get; set; }
        private String _Gara { get; set; }
        /// <summary>
        /// Sent with every request; the value "free" also selects the placeholder message and
        /// enables the purchase popup.
        /// </summary>
        private String _Abbonamento { get; set; }
        /// <summary>
        /// Last complete list loaded; the source for filtering and for restoring after search or
        /// filter reset.
        /// </summary>
        private List<Classifiche> _classificheGlobal = new List<Classifiche>();

        public classifica(string evento, string gara, string abbonamento, string titolo = "") {
            _Evento = evento;
            _Gara = gara;
            _Abbonamento = abbonamento;
            InitializeComponent();
            this.titolo.Text = titolo;
            // Must come after InitializeComponent because it writes to myList and the pickers.
            PopolaLista(evento, gara);
            //Inizializzazione del Refreshing tramite Command
            myList.RefreshCommand = new Xamarin.Forms.Command(() => {
                // The closure reuses the constructor's evento and gara, not the fields.
                SvuotaLista();
                PopolaLista(evento, gara);
                // PopolaLista is async void and is not awaited, so this runs once the request has
                // started; loadingModal covers the rest of the wait.
                myList.IsRefreshing = false;
            });
        }
        private void InitLoading(bool flag) {
            loadingModal.IsVisible = flag;
            loadingModal.IsRunning = flag;
        }
        /// <summary>
        /// Runs on the UI thread, so after each await it can write to the controls directly; the
        /// finally block hides the loading indicator on every path.
        /// </summary>
        protected async void PopolaLista(string evento, string gara, string ricerca = "") {
            try {
                InitLoading(true);
                var items = new List<Classifiche>();
                string url = string.Empty;
                // The ricerca parameter is added only when a search text is given; all values are
                // appended to the URL as they are.
                if (string.IsNullOrEmpty(ricerca))
                    url = App.baseUrl + "classifica?evento=" + evento + "&gara=" + gara + "&abbonamento=" + _Abbonamento;
                else
                    url = App.baseUrl + "classifica?evento=" + evento + "&gara=" + gara + "&ricerca=" + ricerca + "&abbonamento=" + _Abbonamento;

                Uri uri = new Uri(url);

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode) {
                    string jsonString = await response.Content.ReadAsStringAsync();
                    // Each row is a flat map from string to string; the indexers below need every
                    // key they use to be present.
                    var dicolist = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(jsonString);
                    if (dicolist.Count > 0) {
                        foreach (var di in dicolist) {
                            string tempo = di["tempo_finale"];
                            if (tempo != null) {
                                // Times without a colon are read as packed digits: "123456"
                                // becomes "12:34:56", "12345" becomes "01:23:45", "1234" becomes
                                // "00:12:34", and other lengths stay unchanged.
                                if (!tempo.Contains(":")) {
                                    switch (tempo.Length) {
                                        case 6:
                                            tempo = tempo.Substring(0, 2) + ":" + tempo.Substring(2, 2) + ":" + tempo.Substring(4, 2);
                                            break;

                                        case 5:
                                            tempo = "0" + tempo.Substring(0, 1) + ":" + tempo.Substring(1, 2) + ":" + tempo.Substring(3, 2);
                                            break;

                                        case 4:
                                            tempo = "00:" + tempo.Substring(0, 2) + ":" + tempo.Substring(2, 2);
                                            break;

                                        default:
                                            break;
                                    }
                                }
                            } else {
                                tempo = string.Empty;
                            }
                            // Cognome holds surname plus name for display and search; PosSesso
                            // such as "5/F" is what the sex filter matches against; Bandiera gets
                            // a folder prefix only on iOS.
                            items.Add(new Classifiche {
                                Nome = di["nome"],
                                Pos = di["pos_assoluta"] + "°",
                                Cognome = di["cognome"] + " " + di["nome"],
                                Societa = di["societa"],
                                Tempo = tempo,
                                Nazionalita = di["nazionalita"],
                                Bandiera = (Device.RuntimePlatform == "iOS" ? "bandiere/" : "") + di["nazionalita"] + ".gif",
                                Pettorale = di["pettorale"],
                                Sesso = di["sesso"],
                                PosSesso = di["pos_sesso"] + "/" + di["sesso"],
                                Messaggio = string.Empty,
                                Mostra = "False",
                                Categoria = di["categoria"],
                                PosCat = (di["sesso"].Equals(di["categoria"])) ? "" : ((string.IsNullOrEmpty(di["pos_cat"]) || di["pos_cat"].Equals("0")) ? "" : di["pos_cat"] + "/" + di["categoria"])
                            });
                        }
                    } else {
                        // When there are no rows, a single placeholder item carries the message
                        // and sets Mostra to "True".
                        items.Add(new Classifiche {
                            Messaggio = (_Abbonamento.Equals("free") ? Properties.Resources.txt_abbonamento_classifica : "Non ci sono dati, riprova più tardi"),
                            Mostra = "True"
                        });
                    }
                    myList.ItemsSource = items;
                    // Picker choices come from the loaded items: sex in the order it first
                    // appears, club and nationality sorted, each without duplicates.
                    List<string> sex = items.Select(s => s.Sesso).Distinct().ToList();
                    List<string> society = items.OrderBy(x => x.Societa).Select(x => x.Societa).Distinct().ToList();
                    List<string> country = items.OrderBy(s => s.Nazionalita).Select(s => s.Nazionalita).Distinct().ToList();
                    // The "all" entry at index 0 is what filtra treats as no filter.
                    sex.Insert(0, Properties.Resources.txt_tutti);
                    society.Insert(0, Properties.Resources.txt_tutti);
                    country.Insert(0, Properties.Resources.txt_tutti);
                    filterSex.ItemsSource = sex;
                    FilterSociety.ItemsSource = society;
                    FilterNazionality.ItemsSource = country;
                    _classificheGlobal = items;
                }
            } catch (Exception e) {
            } finally { InitLoading(false); }
        }
        /// <summary>
        /// Assigns a new empty list, so the old items vanish while the reload runs;
        /// _classificheGlobal is left unchanged.
        /// </summary>
        private void SvuotaLista() {
            var items = new List<Classifiche>();
            myList.ItemsSource = items;
        }

        private async void Atleta_Tapped(object sender, EventArgs e) {
            var stack = sender as StackLayout;
            await Navigation.PushAsync(new Dettaglio(this._Evento, stack.ClassId.ToString(), titolo.Text), true);
        }

        private async void Compra_Tapped(object sender, EventArgs e) {
            if (_Abbonamento.Equals("free")) {
                var popup = new Acquista();
                await PopupNavigation.Instance.PushAsync(popup, true);
            }
        }

        /// <summary>
        /// Filters whatever myList shows at that moment, so each keystroke narrows the previous
        /// result; only an empty text brings back the full list.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e) {
            var search = sender as SearchBar;
            if (search.Text.Length >= 1) {
                var list = myList.ItemsSource as List<Classifiche>;
                // The text is escaped, so it matches as a literal and ignores case, against the
                // combined name or the bib number.
                var rex = new Regex(Regex.Escape(search.Text), RegexOptions.IgnoreCase);
                this.myList.ItemsSource = list.Where(w => ((w.Cognome != null && rex.IsMatch(w.Cognome)) || (w.Pettorale != null && rex.IsMatch(w.Pettorale)))).ToList();
            } else if (search.Text.Length == 0) {
                this.myList.ItemsSource = this._classificheGlobal.ToList();
            }
        }

        /// <summary>
        /// Starts from the full list each time and applies sex, nationality, club and search in
        /// that order. Each active filter shows CloseButton.
        /// </summary>
        public void filtra() {
            List<Classifiche> tempList = this._classificheGlobal;
            if (filterSex.SelectedIndex > -1 && !filterSex.Items[filterSex.SelectedIndex].Equals(Properties.Resources.txt_tutti)) {
                CloseButton.IsVisible = true;
                // A substring match on PosSesso, for example "F" matches "5/F".
                tempList = tempList.Where(s => s.PosSesso.Contains(filterSex.Items[filterSex.SelectedIndex])).ToList();
            }

            if (FilterNazionality.SelectedIndex > -1 && !FilterNazionality.Items[FilterNazionality.SelectedIndex].Equals(Properties.Resources.txt_tutti)) {
                CloseButton.IsVisible = true;
                tempList = tempList.Where(s => s.Nazionalita.Equals(FilterNazionality.Items[FilterNazionality.SelectedIndex])).ToList();
            }

            if (FilterSociety.SelectedIndex > -1 && !FilterSociety.Items[FilterSociety.SelectedIndex].Equals(Properties.Resources.txt_tutti)) {
                CloseButton.IsVisible = true;
                tempList = tempList.Where(s => s.Societa.Equals(FilterSociety.Items[FilterSociety.SelectedIndex])).ToList();
            }

            if (!string.IsNullOrEmpty(barraCerca.Text)) {
                var rex = new Regex(Regex.Escape(barraCerca.Text), RegexOptions.IgnoreCase);
                // Unlike SearchBar_TextChanged, this matches Nome and not the combined Cognome.
                tempList = tempList.Where(w => ((w.Nome != null && rex.IsMatch(w.Nome)) || (w.Pettorale != null && rex.IsMatch(w.Pettorale)))).ToList();
            }


            this.myList.ItemsSource = tempList;
        }

        private void FilterSex_SelectedIndexChanged(object sender, EventArgs e) {
            this.filtra();
        }

        private void FilterSociety_SelectedIndexChanged(object sender, EventArgs e) {
            this.filtra();
        }

        private void FilterNazionality_SelectedIndexChanged(object sender, EventArgs e) {
            this.filtra();
        }

        private void FilterButton_Clicked(object sender, EventArgs e) {
            // Flips the filter row between collapsed and 50 units high, using the same string test
            // as Filtri_Tapped.
            if (rigaFiltri.Height.ToString().Equals("0.Absolute"))
                rigaFiltri.Height = 50;
            else
                rigaFiltri.Height = 0;
        }

        private void CloseButton_Clicked(object sender, EventArgs e) {
            var button = sender as Button;
            // Shows the full list at once; the steps that follow reset every control that feeds
            // filtra.
            this.myList.ItemsSource = this._classificheGlobal;
            // This toggles the filter row once, but the closing lines force it closed anyway.
            // Resetting the pickers fires filtra, which re-applies the search from barraCerca
            // until its text is cleared below, and shows the button while a filter is still set.
            this.FilterButton_Clicked(sender, e);
            // Index -1 clears the selection, which filtra skips.
            this.filterSex.SelectedIndex = -1;
            this.FilterNazionality.SelectedIndex = -1;
            this.FilterSociety.SelectedIndex = -1;
            this.barraCerca.Text = "";
            // Set again here because the toggle above may have opened the row.
            this.rigaFiltri.Height = 0;
            button.IsVisible = false;
        }

        private void Filtri_Tapped(object sender, EventArgs e) {
            var btn = sender as Button;
            // GridLength.ToString gives "0.Absolute" for a collapsed row.
            if (rigaFiltri.Height.ToString().Equals("0.Absolute")) {
                // Opens the row and turns the button into a close button.
                rigaFiltri.Height = 50;
                btn.Text = Properties.Resources.txt_chiudi;
            } else if (btn.Text.ToUpper().Equals(Properties.Resources.txt_chiudi.ToUpper())) {
                rigaFiltri.Height = 0;
                btn.Text = Properties.Resources.txt_filtri;
            }
        }

        /// <summary>
        /// PopolaLista is not awaited, so EndRefresh runs before the new data arrives, and the list
        /// stays empty until then.
        /// </summary>
        private void UpdateButton_Clicked(object sender, EventArgs e) {
            myList.BeginRefresh();
            SvuotaLista();
            PopolaLista(this._Evento, this._Gara);
            myList.EndRefresh();
        }
    }
}
