/*
 * Shows the results at one intermediate split, loaded as JSON from the server and bound to a list,
 * and lets the user narrow them with three pickers and a search bar. The constructor starts the
 * first load and wires pull-to-refresh. PopolaLista keeps every loaded row in _globalList and
 * fills the picker choices from those rows. Filtra rebuilds the shown list from _globalList each
 * time a picker or the search text changes. The close button clears every filter and collapses the
 * filter row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioIntermedio : ContentPage
    {
        /// <summary>
        /// Caller-supplied key: entries 0 to 2 go into the request query and entries 3 and 4 build
        /// the title, so at least five entries are needed.
        /// </summary>
        string[] _chiave;
        /// <summary>
        /// Full set of rows from the last successful load; Filtra always starts from this, not from
        /// what the list currently shows.
        /// </summary>
        List<DettaglioInt> _globalList = new List<DettaglioInt>();
        public DettaglioIntermedio(string[] chiave)
        {
            InitializeComponent();

            _chiave = chiave;
            PopolaLista(chiave);
            // PopolaLista is async void and is not awaited, so IsRefreshing is cleared as soon as
            // the reload starts, not when it finishes.
            myList.RefreshCommand = new Command(() =>
            {
                SvuotaLista();
                PopolaLista(_chiave);

                myList.IsRefreshing = false;
            });
            // For example, entries "Split" and "10" give the title "Split 10 Km".
            string tit = chiave[3];
            tit = tit + " " + chiave[4] + " Km";
            this.Title = tit;
        }

        void initLoading(bool flag)
        {
            loadingModal.IsVisible = flag;
            loadingModal.IsRunning = flag;
        }

        /// <summary>
        /// Callers cannot await this method. Any exception, such as a network failure, bad JSON or
        /// a row missing an expected key, is swallowed, and the spinner is still hidden at the end.
        /// </summary>
        protected async void PopolaLista(string[] chiave, string ricerca = "")
        {
            try
            {
                initLoading(true);

                List<DettaglioInt> items = new List<DettaglioInt>();
                string url = string.Empty;
                // A non-empty search term adds a ricerca parameter; the callers shown here never
                // pass one.
                if (string.IsNullOrEmpty(ricerca))
                {
                    url = App.baseUrl + "DettaglioIntermedio/?evento=" + chiave[0] + "&gara=" + chiave[1] + "&intermedio=" + chiave[2] + "";
                }
                else
                {
                    url = App.baseUrl + "DettaglioIntermedio/?evento=" + chiave[0] + "&gara=" + chiave[1] + "&intermedio=" + chiave[2] + "&ricerca=" + ricerca;
                }

                Uri checkUri = new Uri(url);
                HttpClient newClient = new HttpClient();
                HttpResponseMessage response = await newClient.GetAsync(checkUri);

                // A non-success status leaves the list, _globalList and the pickers unchanged.
                if (response.IsSuccessStatusCode)
                {
                    string jsonString = await response.Content.ReadAsStringAsync();


                    List<Dictionary<string, string>> objects = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(jsonString);

                    // An empty result hides the list and shows the no-data label; a later load
                    // with rows shows the list again.
                    if (objects.Count == 0)
                    {
                        lblNoData.IsVisible = true;
                        myList.EndRefresh();
                        myList.IsVisible = false;
                        initLoading(false);
                        return;
                    }

                    foreach (var obj in objects)
                    {
                        // A non-empty Stato marks the row in red with size 20; otherwise it is
                        // black with size 0.
                        string colore = string.IsNullOrEmpty(obj["Stato"]) ? "Black" : "Red";
                        string Taglia = string.IsNullOrEmpty(obj["Stato"]) ? "0" : "20";

                        // Tempo drops its last three characters, so a 10-character value keeps its
                        // first 7; a value shorter than three characters throws and ends the load.
                        // The flag image path gets a folder prefix only on iOS.
                        items.Add(new DettaglioInt
                        {
                            Pos = obj["Pos"] + "°",
                            Pettorale = obj["pettorale"],
                            Atleta = obj["Atleta"],
                            Stato = obj["Stato"],
                            Tempo = obj["Tempo"].Substring(0, (obj["Tempo"].Length - 3)),
                            Sesso = obj["Sesso"],
                            PosSex = obj["PosSex"].Replace('/', '°'),
                            Colore = colore,
                            Taglia = Taglia,
                            Societa = obj["Societa"],
                            Bandiera = (Device.RuntimePlatform == "iOS") ? "bandiere/" + obj["Nazionalita"] + ".gif" : obj["Nazionalita"] + ".gif",
                            Nazionalita = obj["Nazionalita"]
                        });
                    }
                    lblNoData.IsVisible = false;
                    myList.IsVisible = true;
                    _globalList = items;
                    // The sex choices keep their first-seen order, while the society and
                    // nationality choices are sorted. Each list then gets the "all" entry at index
                    // 0, and choosing it turns that filter off.
                    var sex = items.Select(s => s.Sesso).Distinct().ToList();
                    var society = items.OrderBy(x => x.Societa).Select(x => x.Societa).Distinct().ToList();
                    var nazion = items.OrderBy(s => s.Nazionalita).Select(s => s.Nazionalita).Distinct().ToList();

                    sex.Insert(0, Properties.Resources.txt_tutti);
                    society.Insert(0, Properties.Resources.txt_tutti);
                    nazion.Insert(0, Properties.Resources.txt_tutti);

                    filterSex.ItemsSource = sex;
                    FilterSociety.ItemsSource = society;
                    FilterNazionality.ItemsSource = nazion;

                    myList.ItemsSource = items;
                }
            }
            catch (Exception)
            {
            }
            initLoading(false);
        }

        /// <summary>
        /// Only the displayed list is emptied; _globalList keeps the previous rows until a load
        /// succeeds.
        /// </summary>
        void SvuotaLista()
        {
            List<DettaglioInt> items = new List<DettaglioInt>();
            myList.ItemsSource = items;
        }

        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            initLoading(true);
            Filtra();
            
            initLoading(false);
        }



        /// <summary>
        /// Each active filter narrows the result of the one before it. The sex filter checks
        /// whether PosSex contains the chosen Sesso value; it does not compare Sesso directly. Only
        /// the picker filters make CloseButton visible; a search alone does not.
        /// </summary>
        public void Filtra()
        {
            var result = _globalList;
            if (filterSex.SelectedIndex > -1 && !(filterSex.Items[filterSex.SelectedIndex].Equals(Properties.Resources.txt_tutti)))
            {
                CloseButton.IsVisible = true;
                result = result.Where(s => s.PosSex.Contains(filterSex.Items[filterSex.SelectedIndex])).ToList();
            }

            if (FilterNazionality.SelectedIndex > -1 && !(FilterNazionality.Items[FilterNazionality.SelectedIndex].Equals(Properties.Resources.txt_tutti)))
            {
                CloseButton.IsVisible = true;
                result = result.Where(s => s.Nazionalita.Equals(FilterNazionality.Items[FilterNazionality.SelectedIndex])).ToList();
            }

            if (FilterSociety.SelectedIndex > -1 && !(FilterSociety.Items[FilterSociety.SelectedIndex].Equals(Properties.Resources.txt_tutti)))
            {
                CloseButton.IsVisible = true;
                result = result.Where(s => s.Societa.Equals(FilterSociety.Items[FilterSociety.SelectedIndex])).ToList();
            }

            // Escaping the text makes it a literal, case-insensitive substring test, so "a.b"
            // matches only those three characters in Atleta or Pettorale.
            if (!string.IsNullOrEmpty(barraCerca.Text))
            {
                Regex rex = new Regex(Regex.Escape(barraCerca.Text), RegexOptions.IgnoreCase);
                result = result.Where(w => rex.IsMatch(w.Atleta) || rex.IsMatch(w.Pettorale)).ToList();
            }

            myList.ItemsSource = result;
        }

        void FilterSex_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Filtra();
        }
        void FilterSociety_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Filtra();
        }
        void FilterNazionality_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Filtra();
        }

        /// <summary>
        /// Toggles the filter row: a height whose text form is "0.Absolute" becomes 50, and any
        /// other height becomes 0.
        /// </summary>
        void FilterButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (rigaFiltri.Height.ToString().Equals("0.Absolute"))
            {
                rigaFiltri.Height = 50;
            }
            else
            {
                rigaFiltri.Height = 0;
            }

        }
        /// <summary>
        /// Resetting each picker and the search text fires Filtra again, and with all of them
        /// cleared the full list is shown. The filter row is forced to zero height after the
        /// toggle, so it is closed whatever its prior state.
        /// </summary>
        void CloseButton_Clicked(System.Object sender, System.EventArgs e)
        {
            var btn = sender as Button;
            myList.ItemsSource = _globalList;
            FilterButton_Clicked(sender, e);
            // Resetting each picker and the search text fires Filtra again; with all of them
            // empty, the full list is shown. Filtra shows the button while a filter is still set,
            // so it is hidden last.
            filterSex.SelectedIndex = -1;
            FilterNazionality.SelectedIndex = -1;
            FilterSociety.SelectedIndex = -1;
            barraCerca.Text = "";
            rigaFiltri.Height = 0;
            btn.IsVisible = false;

        }
        /// <summary>
        /// The reload is not awaited, so EndRefresh runs before the new rows arrive.
        /// </summary>
        void UpdateButton_Clicked(System.Object sender, System.EventArgs e)
        {
            myList.BeginRefresh();
            SvuotaLista();
            PopolaLista(_chiave);

             myList.EndRefresh();
        }

    }
}
