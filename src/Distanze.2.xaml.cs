using Plugin.Iconize;
using Plugin.Multilingual;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using calvitix.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Distanze : ContentPage
    {

        public Distanze()
        {
            InitializeComponent();
        }

        private async void OnPinTapped(object sender, EventArgs e)
        {
            // The loading message stays up until the popup push completes, then is hidden.
            await Helpers.Utils.ShowLittleLoadingMessage(true, this);

            var p = new Impostazioni();
            await PopupNavigation.Instance.PushAsync(p);

            await Helpers.Utils.ShowLittleLoadingMessage(false, this);
        }

        private async void Indietro_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void BtnMappa_Tapped(object sender, EventArgs e)
        {
            var p = new MapWeb();
            await PopupNavigation.Instance.PushAsync(p);
        }

        private async void BtnIntermedi_Tapped(object sender, EventArgs e)
        {
            await Helpers.Utils.ShowLittleLoadingMessage(true, this);

            // The split-times popup gets the current distance, the full distance list and the
            // group auto-refresh flag.
            var p = new Tempi(_testArrivi, _distanza, _distanze, _autodetectaRefreshGruppi);
            await PopupNavigation.Instance.PushAsync(p);

            await Helpers.Utils.ShowLittleLoadingMessage(false, this);
        }
        private async void BtnRitirati_Tapped(object sender, EventArgs e)
        {
            await Helpers.Utils.ShowLittleLoadingMessage(true, this);

            var p = new ElencoRitirati(_distanza, _distanze);
            await PopupNavigation.Instance.PushAsync(p);

            await Helpers.Utils.ShowLittleLoadingMessage(false, this);
        }

        private async void BtnElencoIscritti_Tapped(object sender, EventArgs e)
        {
            await Helpers.Utils.ShowLittleLoadingMessage(true, this);

            // A gray background marks the entry-list button as disabled; the loading message is
            // still cleared below.
            if (BtnElencoIscritti.BackgroundColor != Color.Gray)
            {
                    var appLang = CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName;

                    // First() throws when no distance in _distanze has the current Id; a null
                    // UrlElenco falls back to the generic entry-list URL, localized with the app's
                    // two-letter language code.
                    if ((from _d in _distanze where _d.Id == _distanza.Id select _d.UrlElenco).First() != null)
                    UrlElencoIscritti = (from _d in _distanze where _d.Id == _distanza.Id select _d.UrlElenco).First();
                    else 
                        UrlElencoIscritti = "http://results.example/pub_iscritti.php?&manif=1975&langue=" + appLang;

                    var url = UrlElencoIscritti;
                    await Browser.OpenAsync(url);
            }
            await Helpers.Utils.ShowLittleLoadingMessage(false, this);

        }

        private async void btnDownloadIscritti_Tapped(object sender, EventArgs e)
        { 

            IconLabel btn = (IconLabel)sender;

            if (btn.Text == " ")
            {
                await DisplayAlert("Attenzione", "L'elenco iscritti non è modificabile", "Ok");
            }

        }

        private async void btnGridOptions_Tapped(object sender, EventArgs e)
        {
            try
            {
                bool abortMessage = false;

                if (_arrivati != null)
                {
                    if (_idTipoCronometro == 1)
                    {
                        if (Impostazioni.PinIsActive == "S")
                        {
                            // The sender is expected to be a BoxView; a gray background marks the
                            // control as disabled, and taps on it do nothing.
                            var oTap = (BoxView)sender;
                            if (oTap.BackgroundColor != Color.Gray)
                            {
                                _isUpdating = true;

                                int sottrazioneMetri = 0;

                                // Km is tested through its string form, so any value whose text
                                // starts with "0" leaves the subtraction at zero.
                                if (Convert.ToString(_arrivati[0].Km).StartsWith("0"))
                                    sottrazioneMetri = 0;
                                else
                                {
                                    decimal secIntero = Convert.ToInt32((from _d in _distanze where _d.Id == _distanza.Id select _d).First().KmIntero);
                                    decimal secDecimali = Convert.ToInt32((from _d in _distanze where _d.Id == _distanza.Id select _d).First().KmDecimali) / 1000;
                                    decimal secTotali = secIntero + secDecimali;

                                    decimal metriTotali = (secTotali * Convert.ToInt32(_distanza.UnitaMisura));

                                    // The subtraction is 1 only when the total is exactly 10000;
                                    // 60000 and every other total keep 0.
                                    if (metriTotali != 60000)
                                        if (metriTotali == 10000)
                                            sottrazioneMetri = 1;
                                }

                                // This rewrites Km on the shared _arrivati items in place, so the
                                // list and the search results see the adjusted values.
                                for (int c = 0; c < _arrivati.Count; c++)
                                {
                                    _arrivati[c].Km = (_arrivati[c].Km - sottrazioneMetri);
                                }

                                // Arrivals are reset in the PIN popup only when both retired and
                                // finished athletes are being counted.
                                bool azzeraArrivi = false;
                                if (Impostazioni.ConteggiaRitirati && Impostazioni.ConteggiaArrivati)
                                    azzeraArrivi = true;

                                var p = new PopupPinCronoM(_ore, 0, this, _distanze, azzeraArrivi);
                                await PopupNavigation.Instance.PushAsync(p);
                            }
                        }
                    }
                    else if (_idTipoCronometro == 2 && _distanza.InizioLineaTemporale == "S" && Helpers.Settings.Pulsante)
                        await Helpers.Utils.ShowLittleLoadingMessage(false, this);
                    else if (_idTipoCronometro == 2 && _distanza.InizioLineaTemporale == null)
                    {
                    }
                        else abortMessage = true;

                }
                else abortMessage = true;

                bool tornaIndietro = false;

                // With no results, or a timer type not handled above, the user is either told
                // nothing can be downloaded (active PIN on timer type 1) or offered to go back.
                if (abortMessage)
                {
                    if (Impostazioni.PinIsActive == "S" && _idTipoCronometro == 1)
                        await DisplayAlert("Errore", "Nessun risultato ancora disponibile al download", "Ok");                  
                    else 
                    {
                        var rispostaGun2 = await DisplayAlert("Errore", "Vuoi tornare indietro per attivare questa funzione??", "Indietro", "Resta");
                        if (rispostaGun2)
                            tornaIndietro = true;
                    }
                }
                else if (Impostazioni.PinCompagni == "N" && _idTipoCronometro == 1)
                {
                    var rispostaGun2 = await DisplayAlert("Errore", "Vuoi tornare indietro per attivare questa funzione? Anche quella degli avversari ;) ", "Indietro", "Resta");
                    if (rispostaGun2)
                        tornaIndietro = true;
                }
                else if (Impostazioni.PinIsActive == "N" && _idTipoCronometro == 1)
                {
                    var rispostaGun2 = await DisplayAlert("Errore", "Vuoi tornare indietro per attivare questa funzione? ", "Indietro", "Resta");
                    if (rispostaGun2)
                        tornaIndietro = true;
                }

                if (tornaIndietro)
                    Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace + "\n" + ex.Message);
            }
        }

        private async void BtnClassifica_Tapped(object sender, EventArgs e)
        {
            await Helpers.Utils.ShowLittleLoadingMessage(true, this);

            // Without a selected distance no ranking opens and only the loading message is
            // toggled.
            if (_distanza != null)
            {
                await Helpers.Utils.ShowLittleLoadingMessage(true, this);
                Classifica page;
                // Timer type 1, or type 2 with a time-line start and the button setting on, uses
                // the shorter Classifica constructor; other cases pass the timer type and false.
                if (_idTipoCronometro == 1)
                {
                    page = new Classifica(_classifica, _startTime, _ultimaDistanza, Convert.ToInt32(_distanza.UnitaMisura), _idPianeta);

                }
                else
                {
                    if (_distanza.InizioLineaTemporale == "S" && Helpers.Settings.Pulsante)
                    {
                        page = new Classifica(_classifica, _startTime, _ultimaDistanza, Convert.ToInt32(_distanza.UnitaMisura), _idPianeta);
                    }
                    else
                    {
                        page = new Classifica(_idTipoCronometro, _classifica, _startTime, false, _ultimaDistanza, Convert.ToInt32(_distanza.UnitaMisura), _idPianeta);
                    }
                }
                PopupNavigation.Instance.PushAsync(page);

                await Helpers.Utils.ShowLittleLoadingMessage(false, this);
            }

            await Helpers.Utils.ShowLittleLoadingMessage(false, this);
        }

        private async void BarraRicerca_TextChanged(object sender, TextChangedEventArgs e)
        {
            // With zero or one result the list is left as it is and no filtering happens.
            if (_arrivati != null && _arrivati.Count > 1)
            {
                if (BarraRicerca != null)
                {
                    // Matching ignores case by upper-casing both the name and the typed text, and
                    // matches are ordered by arrival.
                    var myList = from _list in _arrivati where _list.NomeCognome.ToUpper().Contains(BarraRicerca.Text.ToUpper()) select _list;
                    myList = from _myList in myList orderby _myList.Arrivo select _myList;

                    // The matches are copied into an ObservableCollection before being assigned to
                    // the list.
                    ObservableCollection<PartenzaArrivo> mm = new ObservableCollection<PartenzaArrivo>();
                    foreach (var p in myList)
                        mm.Add(p);
                    myList = mm;

                    this.myList.ItemsSource = myList;
                }
                else
                {
                    this.myList.ItemsSource = _arrivati;
                }
            }
        }
    }
}
