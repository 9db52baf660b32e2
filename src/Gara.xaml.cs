/*
 * Loads an event's distances from the server into a list, headed by a flyer image and a title
 * whose font shrinks for long names, and lets the user search the event's entrants by text. The
 * constructor starts the distance load. Typing in the search bar swaps the flyer and distance list
 * for athlete results. Tapping a distance opens a Distanze page for that race. Tapping an athlete
 * sets the shared App.distanza and then opens Dettaglio unless that race has not started. Every
 * network method swallows its exceptions, so a failed call leaves the page as it was.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using calvitix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calvitix.Properties;
using Plugin.Share;
using Xamarin.Essentials;
using Plugin.Multilingual;
using System.Linq;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Gara : ContentPage
    {
        public bool _clickable = true;
        public string _nome { get; set; }
        public string _evento { get; set; }
        public string _localita { get; set; }
        
        public Gara(string evento, string nome, string localita)
           
        {
            InitializeComponent();
            
            // PopolaLista is async void, so it runs only up to its first await before the fields
            // below are assigned; it reads its parameters rather than those fields, so this order
            // does not affect it.
            PopolaLista(evento, nome, localita);
            _nome = nome;
            _evento = evento;
            _localita = localita;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected async void PopolaLista(string evento, string nome, string localita)
        {
            try
            {
                List<Distanza> distanzeItems = new List<Distanza>();
                Uri uri  = new Uri(App.baseUrl + "distanze/?evento=" + evento);
                var client  = new HttpClient();
                
                HttpResponseMessage response = await client.GetAsync(uri);
                if(response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    List<Dictionary<string, string>> dist = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);
                    // An empty array from the server hides the search bar and shows the no-data
                    // label, and the distance list, flyer and title are never set.
                    if(dist.Count == 0) {
                        barraRicerca.IsVisible = false;
                        lblNoData.IsVisible = true;
                    }
                    else {

                        // A Distanza with every string empty and both flags false goes at the head
                        // of the list, ahead of the server rows.
                        distanzeItems.Add(new Distanza()
                        {
                            Dist = string.Empty,
                            Descrizione = string.Empty,
                            Evento = string.Empty,
                            Gara = string.Empty,
                            Partiti = string.Empty,
                            Ritirati = string.Empty,
                            Arrivati = string.Empty,
                            Chiave = string.Empty,
                            Mappa = false,
                            Stato = string.Empty,
                            Orario = string.Empty,
                            DataPartenza = string.Empty,
                            Intermedi = false
                        });

                        foreach (Dictionary<string, string> obj in dist)
                        {
                            // The contatori field holds JSON text of its own, so it is parsed a
                            // second time to get the partiti, ritirati and arrivati counts.
                            Dictionary<string, string> contatori = JsonConvert.DeserializeObject<Dictionary<string, string>>(obj["contatori"]);
                            string stato = string.Empty;

                            // Status codes C, NP and P pick a localized text, and any other code
                            // leaves stato empty. For NP only the first five characters of orario
                            // are used, so "09:30:00" becomes "09:30".
                            switch (obj["stato"])
                            {
                                case "C":
                                    stato = Properties.Resources.txt_stato_finita;
                                    break;
                                case "NP":
                                    stato = Properties.Resources.txt_stato_non_partita;
                                    stato = stato.Replace("%orario%", obj["orario"].Substring(0, 5));
                                    break;
                                case "P":
                                    stato = Properties.Resources.txt_stato_partita;
                                    stato = stato.Replace("%orario%", obj["orario"]);
                                    break;
                            }

                            // Dist keeps the part of distanza before the first comma, or else
                            // before the first dot, plus " km": "42,195" gives "42 km" and
                            // "21.0975" gives "21 km". A value with neither separator makes
                            // Substring throw, which ends the whole load in the catch. Chiave
                            // joins evento, gara and descrizione with "|", which Distanza_Tapped
                            // splits again.
                            distanzeItems.Add(new Distanza()
                            {
                                Dist = (obj["distanza"].Contains(',') ? obj["distanza"].Substring(0, obj["distanza"].IndexOf(',')) : obj["distanza"].Substring(0, obj["distanza"].IndexOf('.'))) + " km",
                                Descrizione = obj["descrizione"],
                                Evento = obj["evento"],
                                Gara = obj["gara"],
                                Partiti = contatori["partiti"],
                                Ritirati = contatori["ritirati"],
                                Arrivati = contatori["arrivati"],
                                Chiave = obj["evento"] + "|" + obj["gara"] + "|" + obj["descrizione"],
                                Mappa = bool.Parse(obj["mappa"]),
                                Stato = stato,
                                Orario = obj["orario"],
                                DataPartenza = obj["data_part"],
                                Intermedi = bool.Parse(obj["intermedi"])
                            });
                        }

                        Model.Gara gara = new Model.Gara();
                        gara.Distanze = distanzeItems;
                        // The flyer image address is built from the event code alone.
                        gara.Volantino = "https://media.example/documenti/" + evento + ".jpg";
                        gara.Nome = nome;

                        volantino.Source = gara.Volantino;

                        // Names up to 26 characters keep size 22. Each extra character takes off
                        // one point, with a floor of 15, and 22 or more extra characters drop
                        // straight to 10. For example, 30 characters give 18, 35 give 15 and 50
                        // give 10.
                        Int32 nameLength = gara.Nome.Length;
                        int n = 0;
                        double fontSize = 22;
                        if(nameLength > 26) {
                            n = nameLength - 26;
                            if(n<fontSize) {
                                fontSize = fontSize - n;
                                if (fontSize<15)
                                    fontSize = 15;
                            }
                            else
                                fontSize = 10;
                        }
                        titolo.FontSize = fontSize;
                        // This two-line text is what getDistanza later hands to Dettaglio as the
                        // title.
                        titolo.Text = gara.Nome + "\n" + localita;
                        distList.ItemsSource = distanzeItems;
                    }
                }

            }
            catch (Exception e)
            {
            }
        }

        private async void Distanza_Tapped(object sender, EventArgs e)
        {
            // The tapped row is a StackLayout whose first child is a Grid; the first child of that
            // Grid, when it is a Label, holds the km text.
            StackLayout stack = (StackLayout)sender;
            Grid layout = (Grid)stack.Children[0];

            if (layout.Children[0].GetType() == typeof(Label))
            {
                Label km = (Label)layout.Children[0];
                // Drops the last two characters and trims, so "42 km" stores "42" in the static
                // App.distanza, which other pages can read.
                if (!String.IsNullOrEmpty(km.Text))
                    App.distanza = km.Text.Substring(0, km.Text.Length - 2).Trim();
            }

            string classId = stack.ClassId;
            if(string.IsNullOrEmpty(classId))
                return;
            
            // Index 0 is the event, 1 the race and 2 the description. A description that differs
            // from the event name is passed on as passaggio; otherwise passaggio stays empty.
            string[] tipo = classId.Split('|');
            string passaggio = string.Empty;
            if(!tipo[2].Equals(_nome))
                passaggio = tipo[2];

            await Navigation.PushAsync(new Distanze(tipo[0], tipo[1], _nome, passaggio), true);
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar sb = sender as SearchBar;
            // Two or more characters run a search and show only the results grid. Exactly one
            // character changes nothing, and clearing the text restores the flyer and the distance
            // list.
            if (sb.Text.Length > 1)
            {
                volantino.IsVisible = false;
                grigliaRisultati.IsVisible = true;
                distList.IsVisible = false;
                PopolaRicerca(sb.Text);
            }
            if (sb.Text.Length == 0)
            {
                volantino.IsVisible = true;
                grigliaRisultati.IsVisible = false;
                distList.IsVisible = true;
            }
        }

        /// <summary>
        /// Queries one race of the current event and decides from the first entry's stato. With NP
        /// it only sets _clickable to false; with any other value it opens Dettaglio for the bib.
        /// An empty array makes dist[0] throw, and the catch also sets _clickable to false.
        /// </summary>
        protected async void getDistanza(string gara, string pettorale)
        {
            try
            {

                Uri uri  = new Uri(App.baseUrl + "distanze/?evento=" + _evento + "&gara=" + gara);
                var client  = new HttpClient();

                HttpResponseMessage response = await client.GetAsync(uri);
                if(response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    List<Dictionary<string, string>> dist = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);

                    if(dist[0]["stato"].Equals("NP"))
                        _clickable = false;
                    else
                        await Navigation.PushAsync(new Dettaglio(_evento, pettorale, titolo.Text), true);

                }
            }
            catch (Exception e)
            {
                _clickable = false;
            }
        }

        protected async void PopolaRicerca(string ricerca = "")
        {
            try
            {
                string evento = _evento;
                List<Atleta> atleti = new List<Atleta>();

                // The search text is escaped before it goes into the query, so spaces and symbols
                // typed by the user reach the server intact.
                Uri uri  = new Uri(App.baseUrl + "iscritti/?evento=" + evento + "&ricerca=" + Uri.EscapeDataString(ricerca));
                var client  = new HttpClient();
                
                HttpResponseMessage response = await client.GetAsync(uri);
                if(response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Searches overlap as the user types. A response whose query no longer matches
                    // the search bar text is dropped, so only results for the current text reach
                    // myList.
                    if (ricerca != barraRicerca.Text)
                        return;
                    List<Dictionary<string, string>> elementi = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);
                    if (elementi.Count > 0)
                    {
                        
                        foreach (Dictionary<string, string> obj in elementi)
                        {
                            // Nome holds the full name (nome then cognome). Chiave joins pettorale
                            // and distanza for Atleta_Tapped. Chilometri keeps the integer part
                            // the same way Dist does, but without the " km" suffix.
                            atleti.Add(new Atleta
                            {
                                Nome = obj["nome"] + " " + obj["cognome"],
                                Cognome = obj["cognome"],
                                Societa = obj["societa"],
                                Nazionalita = obj["nazionalita"], 
                                Pettorale = obj["pettorale"],
                                Sesso = obj["sesso"],
                                Categoria = obj["categoria"],
                                CodAtl = evento + "|" + obj["pettorale"],
                                ID = obj["id"],
                                Chiave  = obj["pettorale"] + "|" + obj["distanza"],
                                Chilometri = obj["Chilometri"].Contains(',') ? obj["Chilometri"].Substring(0, obj["Chilometri"].IndexOf(',')) : obj["Chilometri"].Substring(0, obj["Chilometri"].IndexOf('.')),
                                Mostra = "false"

                            });
                        }
                    }
                    else
                    {
                        // With no matches the list gets a single entry carrying only the
                        // no-results message. Mostra is set as the string "true" rather than a
                        // bool.
                        atleti.Add(new Atleta
                        {
                            Messaggio = calvitix.Properties.Resources.txt_no_data_ricerca,
                            Mostra = "true"
                        });

                    }

                

                    myList.ItemsSource = atleti;
                }

            }
            catch(Exception e)
            {
            }
        }
        
        private void Atleta_Tapped(object sender, EventArgs e)
        {
            StackLayout stack = sender as StackLayout;
            // ClassId is pettorale|distanza, and the second part is what getDistanza receives as
            // the race.
            var chiave = stack.ClassId.Split('|');
            var pettorale = chiave[0];
            var gara = chiave[1];
            // imposto il kilometraggio
            App.distanza = ((stack.Children[0] as Grid).Children[0]).FindByName<Label>("km").Text;
            
            // App.distanza is set before getDistanza starts, so it is already set even when the
            // race turns out not to have started and no page opens.
            getDistanza(gara, pettorale);
        }
    }
}
