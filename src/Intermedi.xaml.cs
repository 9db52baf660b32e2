/*
 * Loads the intermediate points of one event and race from a web endpoint, shows them in a list,
 * and decides whether tapping one opens its detail page or a purchase popup. The constructor
 * starts the list load and a billing check; both are async void, so they finish later and
 * independently. The billing check can set _abbonamento to "free". User role, organizer status and
 * App.gratuito set abilitato, and the tap handler combines the two. Tapping a position label opens
 * a map at the coordinates held in its ClassId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using calvitix.Model;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xamarin.Essentials;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Intermedi : ContentPage
    {
        /// <summary>
        /// Becomes "free" only when CheckBilling finds no subscription purchases; it stays empty if
        /// purchases exist, connecting fails or an exception occurs, and then taps open the detail
        /// page.
        /// </summary>
        string _abbonamento;
        /// <summary>
        /// Lets the user past the paywall. It stays false when nobody is logged in.
        /// </summary>
        bool abilitato;

        public Intermedi(string evento, string gara,string titolo="")
        {
            InitializeComponent();
            this.titolo.Text = titolo;
            PopolaLista(evento, gara);
            // Set before CheckBilling starts, so Intermedio_Tapped never calls Equals on null;
            // CheckBilling can only overwrite it after its awaits complete.
            _abbonamento = string.Empty;
            CheckBilling();
            if (App.IsLogged())
            {
                // Boolean.Parse accepts only "True" or "False" (case-insensitive) and throws on
                // anything else.
                if (Boolean.Parse(App.UtenteLoggato.TipoUtente))
                {
                    abilitato = true;
                }
                else
                {
                    abilitato = IsOrganizzatore(evento);
                }
            }

            // Pull-to-refresh reloads the same event and race. IsRefreshing is cleared when
            // PopolaLista returns at its first await, before the new data arrives.
            MyListView.RefreshCommand = new Command(() =>
            {
               
                PopolaLista(evento, gara);
                MyListView.IsRefreshing = false;
            });
        }

        /// <summary>
        /// Uses trimmed, ordinal, case-sensitive comparison, so " E1 " matches "E1" but "e1" does
        /// not.
        /// </summary>
        private Boolean IsOrganizzatore(string evento)
        {
            Boolean org = false;
            foreach (String o in App.UtenteLoggato.GareOrganizzate)
            {
                if (o.Trim().Equals(evento.Trim()))
                {
                    org = true;
                    break;
                }
            }
            return org;
        }

        private void SvuotaLista()
        {
            List<Intermedio> items = new List<Intermedio>();
            MyListView.ItemsSource = items;
        }

        protected async void CheckBilling()
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                // Connect
                var connected = await billing.ConnectAsync();

                if (!connected)
                {
                    //Couldn't connect
                    return;
                }

                var iapitems = await billing.GetPurchasesAsync(ItemType.Subscription);

                // Any subscription purchase leaves _abbonamento unchanged; only an empty result
                // marks the user as "free".
                if (iapitems.Count() > 0) { 

                    foreach (var p in iapitems)
                    {
                        var id = p.ProductId;
                    }
                   
                }
                else {
                    _abbonamento = "free";
                }
            }
            catch (Exception )
            {
            }
            finally
            {
                // Runs on every path, including the early return when the connection fails.
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Requests the subscription product "01". Nothing on the page, such as _abbonamento, is
        /// updated after a purchase.
        /// </summary>
        protected async void Acquista()
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var productId = "01";
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    //Couldn't connect to billing, could be offline
                    return;
                }
                //try to purchase item

                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.Subscription, "apppayload");
                //Possibility that a null value is returned if they cancelled the purchase
                if (purchase != null)
                {
                    //purchased!
                    var id = purchase.Id;
                    var state = purchase.PurchaseToken;
                    var purchaseState = purchase.State;
                }


            }
            catch (Exception)
            {
                //Something bad has occurred
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        protected async void PopolaLista(string evento,string gara)
        {
            try
            {
                List<Intermedio> items = new List<Intermedio>();

                Uri uri = new Uri(App.baseUrl + "intermedi?evento=" + evento + "&gara=" + gara);
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // Each record is a flat string-to-string map. A missing key such as "distanza"
                    // throws, and the catch below leaves the list as it was.
                    List<Dictionary<string, string>> records = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(result);
                    if (records.Count == 0)
                    {
                        lblNoData.IsVisible = true;
                        MyListView.IsVisible = false;
                    }
                    else
                    {
                        foreach (Dictionary<string, string> record in records)
                        {
                            string dist = record["distanza"];
                            // Replacing the comma lets "12,5" and "12.5" both parse. A whole value
                            // is shortened, so "10,0" gives 10 and shows "10 KM", while "12,5"
                            // keeps its original text, "12,5 KM".
                            double d = double.Parse(dist.Replace(',', '.'), CultureInfo.InvariantCulture);
                            double truncated = Math.Truncate(d);
                            if (d - truncated == 0)
                            {
                                dist = truncated.ToString();
                            }
                            // Case-insensitive, so the finish row is skipped whether it is spelled
                            // "ARRIVO" or "Arrivo".
                            if (!record["localita"].ToUpper().Equals("ARRIVO"))
                            {
                                // Chiave has the shape evento|gara|numero|localita|distanza with
                                // the raw distance text. Intermedio_Tapped splits a Frame's
                                // ClassId on '|' into these parts, so a '|' inside any field would
                                // shift them.
                                items.Add(new Intermedio
                                {
                                    Distanza = dist + " KM",
                                    Evento = record["evento"],
                                    Gara = record["gara"],
                                    Nome = record["localita"],
                                    NumTempo = record["numero"],
                                    NumPassaggi = record["passaggi"],
                                    Chiave = record["evento"] + "|" + record["gara"] + "|" + record["numero"] + "|" + record["localita"] + "|" + record["distanza"],
                                    Posizione = record["posizione"],
                                    ImageSource = ModelloOggetti.findIcon("ICONCOUNTER"),
                                    ChronoSource = ModelloOggetti.findIcon("map"),
                                    SexSource = ModelloOggetti.findIcon("gps")
                                });
                            }
                        }
                        MyListView.ItemsSource = items;
                    }

                }
            }
            catch (Exception)
            {
            }

        }

        async void Intermedio_Tapped(System.Object sender, System.EventArgs e)
        {
            // Once App.gratuito is seen, abilitato stays true for the life of this page.
            if (App.gratuito)
            {
                abilitato = true;
            }

            // The purchase popup appears only when billing found no subscription and the user is
            // neither privileged nor an organizer.
            if (_abbonamento.Equals("free") && !abilitato)
            {
                //invita a registrarsi
                Acquista page = new Acquista();
                await PopupNavigation.Instance.PushAsync(page);
            }
            else
            {
                var selectedItem = (sender as Frame);
                String[] kSplit = selectedItem.ClassId.Split('|');
                await Navigation.PushAsync(new DettaglioIntermedio(kSplit));
            }
        }

        async void Posizione_Tapped(System.Object sender, System.EventArgs e)
        {
            // ClassId must read "lat,lon" with dot decimals, for example "45.46,9.19", because
            // both parts are parsed with the invariant culture.
            var pos = (sender as Label).ClassId;
            String[] po = pos.Split(',');
            double lati = double.Parse(po[0], CultureInfo.InvariantCulture);
            double longi = double.Parse(po[1], CultureInfo.InvariantCulture);
            var placename = "mappa";

            // Prefers the maps app's URL scheme when the device can open it; otherwise it falls
            // back to the Essentials map launcher with the same coordinates.
            if (await Launcher.CanOpenAsync("comgooglemaps://"))
            {
                await Launcher.OpenAsync("comgooglemaps://?q=" + lati.ToString(CultureInfo.InvariantCulture) + "," + longi.ToString(CultureInfo.InvariantCulture) + "(" + placename + ")");
            }
            else
            {
                await Map.OpenAsync(lati, longi, new MapLaunchOptions { Name = "mappa" });
            }
        }
    }
}
