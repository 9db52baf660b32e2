/*
 * Detail page for one result. The constructor stores the event and bib strings, builds the XAML
 * and fills the labels from each dictionary in the list, so the last entry wins. The finish time
 * is rebuilt and parsed to derive km/h and pace per km from App.distanza. The button shares the
 * shown labels along with a link built from the stored event and bib.
 */
using System;
using System.Collections.Generic;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calvitix.Model;

namespace calvitix.TabbedChildren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioRisultato : ContentPage
    {
        private string _Evento { get; }
        private string _Pettorale { get; }
        public DettaglioRisultato(List<Dictionary<string, string>> dati, string evento, string pettorale)
        {
            _Evento = evento;
            _Pettorale = pettorale;
            InitializeComponent();
            PopolaDettaglio(dati);
        }

        protected async void PopolaDettaglio(List<Dictionary<string, string>> dati)
        {
            // Any exception, such as a missing key or an unparsable time, ends the loop, and the
            // labels set so far stay as they are.
            try
            {
                foreach (Dictionary<string,string>item in dati)
                {
                    string tempo_finale = item["tempo_finale"];
                    int oraTmp = Convert.ToInt32(tempo_finale.Substring(0, 2));
                    int oraFinale = 0;
                    // Whole days are moved out of the hour field. For example, hours 25 become
                    // oraTmp 1 and oraFinale 1, giving a "1:1..." prefix that TimeSpan.Parse reads
                    // with a leading day count.
                    while (oraTmp >=24)
                    {
                        oraTmp = oraTmp - 24;
                        oraFinale++;
                    }
                    tempo_finale = oraFinale.ToString() + ":" + oraTmp.ToString() + tempo_finale.Substring(2);
                    // Drops the last three characters of the rebuilt string before it is parsed.
                    tempo_finale = tempo_finale.Substring(0, tempo_finale.Length-3);
                    TimeSpan time = TimeSpan.Parse(tempo_finale);
                    double ore = time.TotalHours;
                    double _distanza = Double.Parse(App.distanza);
                    double speed = _distanza / ore;
                    speed = Math.Round(speed, 3);
                    // Gives seconds per km. For example, 3600 s over 10 km is 360, so m is 6 and s
                    // is 0.
                    double min = time.TotalSeconds/ _distanza;
                    int m = (int)min / 60;
                    int s = (int)min - (m * 60);
                    iconTime.Source = ModelloOggetti.findIcon("chrono");
                    iconPos.Source = ModelloOggetti.findIcon("possex");
                    iconSpeed.Source = ModelloOggetti.findIcon("tachimetro");
                    lblNome.Text = item["pettorale"] + " - " + item["nome"]+ " " + item["cognome"];
                    lblAssoluto.Text = item["pos_assoluta"] + "°";
                    // Stays empty when the category matches the sex, ignoring case, or when the
                    // category position is "0".
                    lblPosizione.Text = item["categoria"].ToUpper().Equals(item["sesso"].ToUpper()) ? "" : item["pos_categoria"].Equals("0")? "" : item["pos_categoria"] + "/"+ item["categoria"];
                    lblPosSex.Text = item["pos_sesso"] + "/" + item["sesso"];
                    lblTempo.Text= item["tempo_finale"];
                    lblSpeedH.Text = speed.ToString() + " km/h";
                    lblSpeedM.Text = m.ToString() + "' " + s.ToString() + "'' /km";
                    foto.Source = item["foto"];
                }
            }
            catch (Exception)
            {
            }
        }
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            var result = CrossShare.Current;
            var url = "http://results.example/dettaglio.asp?evt=" + _Evento + "&pett=" + _Pettorale;
            // The category line is added only when lblPosizione has text.
            await result.Share(new ShareMessage
            {
                Text = "Sono arrivato alle ore "+ lblTempo.Text +"\n" +lblAssoluto.Text + " Assoluto \n" +lblPosSex.Text + (String.IsNullOrEmpty(lblPosizione.Text)? "" : "\n"+ lblPosizione.Text) ,
                Title = Title,
                Url = url
            });
        }

    }
}
