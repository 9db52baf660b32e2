/*
 * Shows one event's race distance page. The constructor fetches the distance data, fills the
 * counters and action buttons, sizes the title, and works out whether the user gets full access.
 * PopolaLista stores each distance in _itemsGlobal and starts a one-second timer whose callback,
 * getPartenze, refreshes the elapsed race clock in lblTempoGara. Tap handlers read an
 * "evento|gara" key from the sender's ClassId and push the matching page; Ritirati and Mappa first
 * show a purchase popup when _abbonamento is "free" and abilitato is false. Typing two or more
 * characters in the search bar swaps the counters for athlete search results, and tapping a result
 * goes through getDistanza before opening the athlete detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Multilingual;
using Newtonsoft.Json;
using calvitix.Properties;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using calvitix.Model;
using Xamarin;


namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Distanze : ContentPage
    {
              
        public int test;

        /// <summary>
        /// Event identifier, assigned in the constructor after PopolaLista starts; getDistanza and
        /// PopolaRicerca build their request URLs from it.
        /// </summary>
        public string _Evento { get; set; }
        /// <summary>
        /// Every distance PopolaLista has parsed, in server order; getPartenze rescans the whole
        /// list on each timer tick.
        /// </summary>
        private List<Model.Distanza> _itemsGlobal = new List<Model.Distanza>();
        /// <summary>
        /// Holds NumeroPassaggi of the last distance PopolaLista parsed, because each item
        /// overwrites it; Intermedi_Tapped reads it as a number.
        /// </summary>
        public string n_passaggi = "";

        /// <summary>
        /// Subscription marker: empty until CheckBilling finds no subscription purchases and sets
        /// "free"; the handlers compare it with "free", and the classifica handlers pass it on when
        /// abilitato is false.
        /// </summary>
        private string _abbonamento;
        /// <summary>
        /// Full-access flag, true for users whose TipoUtente parses to true, for organizers of this
        /// event, or whenever App.gratuito is true.
        /// </summary>
        private bool abilitato;
        /// <summary>
        /// Cleared by getDistanza when the distance has state "NP" or the request fails.
        /// </summary>
        public bool _clickable = true;

        /// <summary>
        /// Only evento is required; gara narrows the server query, and nome and localita only form
        /// the two-line title.
        /// </summary>
        public Distanze(string evento, string gara = "", string nome ="", string localita = "")
        {
            InitializeComponent();
            myList.ItemTemplate = new DataTemplate(LoadDataTemplate);

            // PopolaLista is async void, so it runs up to its first await and finishes after the
            // constructor returns; it uses the evento argument rather than _Evento.
            PopolaLista(evento, gara);

            _Evento = evento;


            int length = nome.Length;
            int x = 0;

            // Font shrinks by one point per character past 26, clamped to 15, and drops to 10 once
            // the excess reaches 22. Examples: length 30 gives x=4 and 18; length 34 gives x=8,
            // 14, clamped to 15; length 50 gives x=24 and 10.
            double dimFont = 22.0;

            if (length > 26)
            {
                x = length - 26;
                if (x < dimFont)
                {

                    dimFont = dimFont - x;

                    if (dimFont < 15)
                    {
                        dimFont = 15;
                    }

                }
                else
                {
                    dimFont = 10;
                }

            }

            titolo.FontSize = dimFont;


            // The same title text is passed to every page pushed from here.
            titolo.Text = nome + "\n" + localita;

            lblTempoGara.Text = "";

            // Set before CheckBilling so the handlers' _abbonamento.Equals calls never run on null
            // while the billing query is pending.
            _abbonamento = string.Empty;

            // Not awaited; _abbonamento becomes "free" only later, if the store reports no
            // subscriptions.
            CheckBilling();


            if (App.IsLogged())
            {
                // bool.Parse accepts only "true" or "false" (case-insensitive, surrounding
                // whitespace allowed) and throws on anything else.
                if (bool.Parse(App.UtenteLoggato.TipoUtente))
                {
                    abilitato = true;
                }
                else
                {
                    abilitato = IsOrganizzatore(evento);
                }

            }

            // Runs last, so App.gratuito grants access whatever the login check decided.
            if (App.gratuito == true)
            {
                abilitato = true;
            }


        }


        private void SvuotaLista()
        {
            List<Model.Distanza> distanza = new List<Model.Distanza>();          
        }


        /// <summary>
        /// Timer callback: returns true to keep ticking and false to stop the timer. It writes
        /// either the elapsed time since the start, or a status text for a finished or not-started
        /// distance, into lblTempoGara.
        /// </summary>
        private bool getPartenze()
        {
        
            string dataPartenza = "";
            
            foreach (var ev in _itemsGlobal)
            {
            
                // For "P" (case-insensitive) the start time is kept; with several started
                // distances the last one in the list wins.
                if (ev.Stato.ToUpper().Equals("P"))
                {
                
                    // A DataPartenza of at least ten characters is used alone; a shorter one is
                    // joined with Orario so DateTime.Parse gets date and time.
                    if (ev.DataPartenza.Length >= 10)
                    {
                        dataPartenza = ev.DataPartenza;
                    }
                    else
                    {
                        dataPartenza = ev.DataPartenza + " " + ev.Orario;
                    }

                }
            
                // The first distance in state "C" shows the finished text and stops the timer,
                // even if another distance is still running.
                if (ev.Stato.ToUpper().Equals("C"))
                {
                
                    dataPartenza = Properties.Resources.txt_stato_finita;
                
                    lblTempoGara.Text = dataPartenza;
                    return false;
                
                }
            
                // The first distance in state "NP" shows the not-started text with its time and
                // also stops the timer.
                if (ev.Stato.ToUpper().Equals("NP"))
                {
                
                    dataPartenza = Properties.Resources.txt_stato_non_partita;
                
                    string orario = String.Empty;
                
                    if (ev.DataPartenza.Length >= 10)
                    {
                        // Drops the last three characters of a long DataPartenza; a short one gets
                        // the first five characters of Orario appended.
                        orario = ev.DataPartenza.Substring(0, ev.DataPartenza.Length - 3);
                    }
                    else
                    {                    
                        orario = ev.DataPartenza + " " + ev.Orario.Substring(0, 5);
                    }
                
                    // Fills the %orario% placeholder in the localized text with the time built
                    // above.
                    dataPartenza = dataPartenza.Replace("%orario%", orario);
                
                    lblTempoGara.Text = dataPartenza;
                    return false;
                
                }
            
            }
            
            // Reached only when no distance was "C" or "NP"; with no "P" distance either, the
            // string stays empty and the timer stops.
            if (!string.IsNullOrEmpty(dataPartenza))
            {
                DateTime fromDateValue = DateTime.Parse(dataPartenza);
            
                var timeDifference = DateTime.Now.Subtract(fromDateValue);            
                
                // After this line _ore always has at least two characters, because any
                // single-character value gets a leading zero.
                string _ore = timeDifference.TotalHours.ToString().Length < 2 ? "0" + timeDifference.TotalHours.ToString() : timeDifference.TotalHours.ToString();
                
                // Minutes and seconds get a "0" prefix and are then cut to their last two
                // characters: 5 becomes "05", and 42 becomes "042", then "42".
                string _minuti = "0" + timeDifference.Minutes.ToString();
                string _secondi = "0" + timeDifference.Seconds.ToString();
                
                
                // Since _ore has at least two characters, this always yields the whole-hour count
                // without padding. 1 h 5 min 9 s shows as 1:05:09, and 26 hours stay in the hour
                // field as 26:00:00.
                _ore = _ore.Length >= 2 ? ((int)timeDifference.TotalHours).ToString() : _ore.Substring(_ore.Length - 2,2);
                _minuti = _minuti.Substring(_minuti.Length - 2, 2);
                _secondi = _secondi.Substring(_secondi.Length - 2, 2);
                
                lblTempoGara.Text = _ore + ":" + _minuti + ":" + _secondi;
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares trimmed strings and stops at the first of the user's organized events that
        /// matches.
        /// </summary>
        private bool IsOrganizzatore(string evento)
        {
            bool isOrg = false;

            foreach (var ev in App.UtenteLoggato.GareOrganizzate)
            {
                if (ev.Trim().Equals(evento.Trim()))
                {
                    isOrg = true;
                    break;
                }
            }
            return isOrg;
        }

        /// <summary>
        /// Connects to the store and asks for subscription purchases. An empty result marks the
        /// user "free"; existing purchases leave _abbonamento unchanged. Exceptions are swallowed,
        /// leaving the previous value, and the finally block always disconnects.
        /// </summary>
        protected async void CheckBilling()
        {
            var billing = CrossInAppBilling.Current;
            try
            {

                var connected = await billing.ConnectAsync();

                if (connected)
                {


                    var purchase = await billing.GetPurchasesAsync(ItemType.Subscription);

                    if (purchase.Count() > 0)
                    {
                        foreach (var p in purchase)
                        {
                            string id = p.ProductId;
                        }

                    }
                    else
                    {
                        _abbonamento = "free";
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Connects, then requests a subscription purchase of productId. The purchase fields are
        /// only read into locals, failures are swallowed, and the connection is closed in finally.
        /// </summary>
        protected async void Acquista()
        {
            var productId = "01";

            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync();
                if (connected)
                {
                    //try to purchase item

                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.Subscription, "apppayload");
                    //possibility that a null came through.
                    if (purchase != null)
                    {
                        string id = purchase.Id;
                        string token = purchase.PurchaseToken;
                        string state = purchase.State.ToString();
                    }
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }

        }
        /// <summary>
        /// Fetches the distances for evento, and for gara when one is given, then parses each item.
        /// It updates the shared labels and button keys, and after a successful response starts the
        /// clock timer. Any exception, including parse errors, silently ends population.
        /// </summary>
        protected async void PopolaLista(string evento, string gara = "")
        {
            try
            {
                string url = "";
            
                if (string.IsNullOrEmpty(gara))
                {
                    url = App.baseUrl + "distanze/?evento=" + evento;
                }
                else
                {
                    url = App.baseUrl +  "distanze/?evento=" + evento + "&gara=" + gara;
                }


                Uri uri = new Uri(url);
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();

                    // Each element is a flat string map; "contatori" is itself a JSON string and
                    // is decoded a second time into partiti, ritirati and arrivati.
                    var list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);
                    foreach (var l in list)
                    {
                        var contatori = JsonConvert.DeserializeObject<Dictionary<string, string>>(l["contatori"]);
                        
                        // Dist keeps the text before the first comma or, failing that, the first
                        // dot: "21,097" gives "21 km" and "42.195" gives "42 km". A value with
                        // neither makes Substring throw and stops the loop.
                        Model.Distanza distanza = new Model.Distanza

                        {
                            Dist = l["distanza"].Contains(',') ? l["distanza"].Substring(0, l["distanza"].IndexOf(',')) + " km" : l["distanza"].Substring(0, l["distanza"].IndexOf('.')) + " km",
                            Descrizione = l["descrizione"],
                            Evento = l["evento"],
                            Gara = l["gara"],
                            Partiti = contatori["partiti"],
                            Ritirati = contatori["ritirati"],
                            Arrivati = contatori["arrivati"],
                            Chiave = l["evento"] + "|" + l["gara"],
                            Mappa = bool.Parse(l["mappa"]),
                            Stato = l["stato"],
                            Orario = l["orario"],
                            DataPartenza = l["data_part"],
                            Intermedi = bool.Parse(l["intermedi"]),
                            NumeroPassaggi = l["n_passaggi"]
                        };

                        n_passaggi = distanza.NumeroPassaggi;

                        _itemsGlobal.Add(distanza);


                        string dataPartenza = "";

                        bool doTimer = false;

                        // Sets the same status or clock text as getPartenze, so the label is
                        // filled before the first timer tick; only "P" enables the elapsed-time
                        // display.
                        if (l["stato"].ToUpper().Equals("P"))
                        {
                            if (l["data_part"].Length >= 10)
                            {
                                dataPartenza = l["data_part"];
                            }
                            else
                            {
                                dataPartenza = l["data_part"] + " " + l["orario"];
                            }

                            doTimer = true;

                        }

                        if (l["stato"].ToUpper().Equals("C"))
                        {
                            dataPartenza = Properties.Resources.txt_stato_finita;
                            lblTempoGara.Text = dataPartenza;
                        }

                        if (l["stato"].ToUpper().Equals("NP"))
                        {
                            dataPartenza = Properties.Resources.txt_stato_non_partita;

                            string orario = String.Empty;

                            // Here the time shown is everything after the first ten characters of
                            // data_part, or orario when data_part is shorter.
                            if (l["data_part"].Length >= 10)
                                orario = l["data_part"].Substring(10);
                            else
                                orario = l["orario"];

                            dataPartenza = dataPartenza.Replace("%orario%", orario);

                            lblTempoGara.Text = dataPartenza;
                        }


                        // Same elapsed-time formatting as getPartenze: whole hours without
                        // padding, two-digit minutes and seconds.
                        if (!string.IsNullOrEmpty(dataPartenza) & doTimer)
                        {
                            DateTime fromDateValue = DateTime.Parse(dataPartenza);

                            var timeDifference = DateTime.Now.Subtract(fromDateValue);

                            string _ore = timeDifference.TotalHours.ToString().Length < 2 ? "0" + timeDifference.TotalHours.ToString() : timeDifference.TotalHours.ToString();
                            string _minuti = "0" + timeDifference.Minutes.ToString();
                            string _secondi = "0" + timeDifference.Seconds.ToString();


                            _ore = _ore.Length >= 2 ? ((int)timeDifference.TotalHours).ToString() : _ore.Substring(_ore.Length - 2, 2);
                            _minuti = _minuti.Substring(_minuti.Length - 2, 2);
                            _secondi = _secondi.Substring(_secondi.Length - 2, 2);

                            lblTempoGara.Text = _ore + ":" + _minuti + ":" + _secondi;

                        }


                        // Labels and button keys are overwritten on each pass, so with several
                        // distances the last one is what the page shows and what the buttons open.
                        this.distanza.Text = distanza.Dist;
                        lblPartiti.Text = distanza.Partiti;
                        lblRitirati.Text = distanza.Ritirati;
                        lblArrivati.Text = distanza.Arrivati;
                        BtnElencoIscritti.ClassId = distanza.Chiave;
                        BtnIntermedi.ClassId = distanza.Chiave;
                        BtnClassifica.ClassId = distanza.Chiave;
                        BtnMappa.ClassId = distanza.Chiave;
                        BtnRitirati.ClassId = distanza.Chiave;
                        BtnIntermedi.IsVisible = distanza.Intermedi;
                        // A hidden button collapses its grid row to zero height; a visible one
                        // keeps the row's current height.
                        rigaIntermedi.Height = BtnIntermedi.IsVisible ? rigaIntermedi.Height : 0.0D;
                        BtnMappa.IsVisible = distanza.Mappa;
                        rigaMappa.Height = BtnMappa.IsVisible ? rigaMappa.Height : 0.0D;
                    }

                    // Ticks every second; returning false stops it, which happens once the page
                    // has no Parent or getPartenze reports a finished, not-started or missing
                    // start.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () => Parent != null && getPartenze());

                }
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// The sender is cast to Label and its ClassId must hold "evento|gara"; a key without '|'
        /// makes chiave[1] throw.
        /// </summary>
        async void ElencoIscritti_Tapped(object sender, EventArgs e)
        {
            var label = sender as Label;
            string[] chiave = label.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];
            await this.Navigation.PushAsync(new ElencoIscritti(evento, gara, titolo.Text), true);
        }

        async void Ritirati_Tapped
            (object sender, EventArgs e)
        {
            
            // Free users without special access get the purchase popup instead of navigation.
            if (_abbonamento.Equals("free") && abilitato == false)
            {
                var acquista = new Acquista();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(acquista);
                return;
            }

            var label = sender as Label;
            string[] chiave = label.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];


            await this.Navigation.PushAsync(new Ritirati(evento, gara, titolo.Text), true);
        }

        async void Classifica_Tapped(object sender, EventArgs e)
        {
            var label = sender as Label;
            string[] chiave = label.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];

            //SE ABILTATO CHIAMO CON PLUS ALTRIMENTI CON STRINGA DI ABBONAMENTO
            string abbo = abilitato == true ? "plus" : _abbonamento;

            await this.Navigation.PushAsync(new classifica(evento, gara, abbo, titolo.Text), true);

        }

        async void Mappa_Tapped(object sender, EventArgs e)
        {
            if (_abbonamento.Equals("free") && abilitato == false)
            {
                var acquista = new Acquista();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(acquista);
                return;
            }

            var label = sender as Label;
            string[] chiave = label.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];


            await this.Navigation.PushAsync(new Mappa(evento, gara, titolo.Text), true);

        }





        /// <summary>
        /// Goes straight to the single intermediate's detail when n_passaggi is 2 (one passage
        /// besides the finish); any other value, or an empty one, opens the list. For example, "2"
        /// gives intermediate "1" and "3" gives the list.
        /// </summary>
        async void Intermedi_Tapped(object sender, EventArgs e)
        {
            var label = sender as Label;
            string[] chiave = label.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];

            if (!(String.IsNullOrEmpty(n_passaggi)))
            {
                // Convert.ToInt32 throws on non-numeric text, and this handler has no try block
                // around it.
                if (Convert.ToInt32(n_passaggi) - 1 == 1)
                {
                    var strDistanza = new string[3] { evento, gara, "1" };
                    await this.Navigation.PushAsync(new DettaglioIntermedio(strDistanza), true);
                }
                else
                {
                    await this.Navigation.PushAsync(new Intermedi(evento, gara, titolo.Text), true);
                }
            }
            else
            {
                await this.Navigation.PushAsync(new Intermedi(evento, gara, titolo.Text), true);
            }            

        }

        void MenuItem_Clicked(System.Object sender, System.EventArgs e)
        {

        }

        async void BtnRitirati_Tapped(object sender, System.EventArgs e)
        {
            if (_abbonamento.Equals("free") && abilitato == false)
            {
                var acquista = new Acquista();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(acquista);
                return;
            }

            var frame = sender as Frame;
            string[] chiave = frame.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];
            await this.Navigation.PushAsync(new Ritirati(evento, gara, titolo.Text), true);
        }

        async void BtnElencoIscritti_Tapped(object sender, System.EventArgs e)
        {
            var frame = sender as Frame;
            string[] chiave = frame.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];
            await this.Navigation.PushAsync(new ElencoIscritti(evento, gara, titolo.Text), true);
        }

        async void BtnMappa_Tapped(object sender, System.EventArgs e)
        {
            if (_abbonamento.Equals("free") && abilitato == false)
            {
                var acquista = new Acquista();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(acquista);
                return;
            }

            var frame = sender as Frame;
            string[] chiave = frame.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];
            await this.Navigation.PushAsync(new Mappa(evento, gara, titolo: titolo.Text), true);
        }

        /// <summary>
        /// Decides the target page by asking the server for this distance's intermediates, rather
        /// than by using n_passaggi.
        /// </summary>
        async void BtnIntermedi_Tapped(object sender, System.EventArgs e)
        {
            var frame = sender as Frame;
            string[] chiave = frame.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];


            try
            {


                List<Model.Intermedio> items = new List<Model.Intermedio>();
                string url = App.baseUrl + "intermedi?evento=" + evento + "&gara=" + gara;

                Uri uri = new Uri(url);
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(uri);



                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    var list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);
                    foreach (var l in list)
                    {
                        double dist = double.Parse(l["distanza"]);
                        var d = Math.Truncate(dist);
                        if ((dist - d) == 0)
                        {
                            var i = d.ToString();
                        }

                        // Finish entries ("ARRIVO", case-insensitive) are left out, so only real
                        // intermediate points are counted.
                        if (!l["localita"].ToUpper().Equals("ARRIVO"))
                        {
                            // Five-part key: evento, gara, numero, localita and distanza, split
                            // again below for DettaglioIntermedio.
                            items.Add(new Model.Intermedio
                            {
                                Chiave = l["evento"] + "|" + l["gara"] + "|" + l["numero"] + "|" + l["localita"] + "|" + l["distanza"]
                            });
                        }

                    }

                    // With exactly one intermediate the detail page opens directly; zero or
                    // several open the list page.
                    if (items.Count == 1)
                    {
                        string[] strDistanza = items[0].Chiave.Split('|');
                        

                        await this.Navigation.PushAsync(new DettaglioIntermedio(strDistanza), true);
                        
                    }
                    else
                    {
                        await this.Navigation.PushAsync(new Intermedi(evento, gara, titolo.Text), true);
                    }

                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Re-queries the tapped athlete's distance and opens the athlete detail unless the first
        /// returned item has stato exactly "NP". An empty list or any failure clears _clickable
        /// instead.
        /// </summary>
        protected async void getDistanza(string gara, string pettorale)
        {
            try
            {

                string url = App.baseUrl + "distanze/?evento=" + _Evento + "&gara=" + gara;

                Uri uri = new Uri(url);
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();

                    var list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);

                    // Case-sensitive check, unlike the ToUpper comparisons used elsewhere.
                    if (list[0]["stato"].Equals("NP"))
                    {
                        _clickable = false;
                    }
                    else
                    {

                        await this.Navigation.PushAsync(new Dettaglio(_Evento, pettorale, titolo.Text), true); //CHIAMATA A DETTTAGLIO DA DISTANZA
                    }
                    

                }
            }
            catch (Exception ex)
            {
                _clickable = false;
            }
        }







        async void BtnClassifica_Tapped(object sender, System.EventArgs e)
        {
            var frame = sender as Frame;
            string[] chiave = frame.ClassId.Split('|');
            var evento = chiave[0];
            var gara = chiave[1];

            //SE ABILTATO CHIAMO CON PLUS ALTRIMENTI CON STRINGA DI ABBONAMENTO
            string abbo = abilitato == true ? "plus" : _abbonamento;

            await this.Navigation.PushAsync(new classifica(evento, gara, abbo, titolo.Text), true);
        }




        void TapGestureRecognizer_Tapped_2(object sender, System.EventArgs e)
        {
            var frame = sender as Frame;
            frame.ClassId.ToString();
        }


        /// <summary>
        /// Searches registered athletes of _Evento and replaces the list's items with the results,
        /// or with a single message row when nothing matches.
        /// </summary>
        protected async void PopolaRicerca(string ricerca = "")
        {
            try
            {
                string evento = this._Evento;

                List<Model.Atleta> items = new List<Model.Atleta>();
                string url = string.Empty;
                // The search text is URL-escaped; evento is appended as it is.
                url = App.baseUrl  +  "iscritti/?evento=" + evento + "&ricerca=" + Uri.EscapeDataString(ricerca);

                

                Uri uri = new Uri(url);
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // Discards the response if the search bar text changed while waiting, so an
                    // older, slower reply cannot overwrite newer results.
                    if (ricerca != BarraRicerca.Text)
                        return;

                    var list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);

                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            // Nome joins first and last name; Chiave ("pettorale|distanza") is
                            // split by Atleta_Tapped. Chilometri is truncated like Dist but
                            // without the " km" suffix.
                            items.Add(new Model.Atleta
                            {
                                Nome = l["nome"] + " " + l["cognome"],
                                Cognome = l["cognome"],
                                Societa = l["societa"],
                                Nazionalita = l["nazionalita"],
                                Pettorale = l["pettorale"],
                                Sesso = l["sesso"],
                                Categoria = l["categoria"],
                                CodAtl = evento + "|" + l["pettorale"],
                                ID = l["id"],
                                Chiave = l["pettorale"] + "|" + l["distanza"],
                                Chilometri = l["Chilometri"].Contains(',') ? l["Chilometri"].Substring(0, l["Chilometri"].IndexOf(',')) : l["Chilometri"].Substring(0, l["Chilometri"].IndexOf('.')),
                                Mostra = "false"

                            });

                        }
                    }
                    else
                    {
                        // A placeholder item carries only the no-results message, with Mostra
                        // "true" as a string flag instead of the athlete fields.
                        items.Add(new Model.Atleta
                        {
                            Messaggio = Properties.Resources.txt_no_data_ricerca,
                            Mostra = "true"
                        });
                    }

                    myList.ItemsSource = items;

                }
            }
            catch (Exception ex)
            {
            }
        }


        
        /// <summary>
        /// Two or more characters switch to search mode and fire a request on every change;
        /// clearing the text restores the counters. Exactly one character changes nothing.
        /// </summary>
        void BarraRicerca_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var sb = (SearchBar)sender;

            if (sb.Text.Length > 1)
            {
                GrigliaContatori.IsVisible = false;
                GrigliaPulsanti.IsVisible = false;
                lblTempoGara.IsVisible = false;
                distanza.IsVisible = false;
                
                // Gives the results row eight star units while searching; it returns to a fixed 30
                // when the text is cleared.
                rigaRicerca.Height = new GridLength(8.0, GridUnitType.Star);

                grigliaRisultati.IsVisible = true;
                PopolaRicerca(sb.Text);


            }

            if (sb.Text.Length == 0)
            {
                GrigliaContatori.IsVisible = true;
                GrigliaPulsanti.IsVisible = true;
                lblTempoGara.IsVisible = true;
                distanza.IsVisible = true;
                grigliaRisultati.IsVisible = false;

                rigaRicerca.Height = 30.0;
            }


        }

        /// <summary>
        /// ClassId carries "pettorale|distanza" from the athlete's Chiave; the distance part is
        /// passed to getDistanza as the gara.
        /// </summary>
        void Atleta_Tapped(object sender, System.EventArgs e)
        {
            var stackLayout = sender as StackLayout;
            string[] chiave = stackLayout.ClassId.Split('|');
            var pettorale = chiave[0];
            var gara = chiave[1];


            // Relies on the item layout having a Grid as its first child that contains a Label
            // named "km"; its text is stored in App.distanza before the detail page opens.
            App.distanza = (stackLayout.Children[0] as Grid).Children[0].FindByName<Label>("km").Text;

            getDistanza(gara, pettorale);
        }

    }
}
