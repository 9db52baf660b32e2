/*
 * Builds a tabbed detail page for one bib number in one event by querying a web service in
 * sequence and adding one child page per answer. The constructor stores the event and bib, sets
 * the title label and starts CheckData without awaiting it, so tabs appear as responses arrive.
 * CheckData first asks whether the athlete started and stops with a single not-started page if
 * not. Otherwise it adds a results tab, then an intermediate-splits tab built by PopolaIntermedi,
 * and falls back to a no-data page only when both lists came back empty. Every request failure is
 * swallowed, which leaves that tab absent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using calvitix.Model;
using calvitix.TabbedChildren;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dettaglio : TabbedPage
    {
        private String _Evento { get; set; }
        private String _Pettorale { get; set; }

        private bool _isIntermedi { get; set; }
        private bool _isRisultati { get; set; }

        public Dettaglio(String evento, String pettorale, string titolo = "")
        {
            _Evento = evento;
            _Pettorale = pettorale;
            InitializeComponent();
            this.titolo.Text = titolo;
            // Not awaited: the constructor returns before any tab exists, and CheckData adds
            // children later from its continuations.
            CheckData(_Evento, _Pettorale);
        }

        protected async void CheckData(string evento, string pettorale)
        {
            String json = String.Empty;
            // Both flags start true and turn false only on a successful response with an empty
            // list, so a failed or throwing request never triggers the no-data fallback at the
            // end.
            bool intermedi = true;
            bool risultati = true;

            try
            {
                // With evento E1 and pettorale 42 this requests App.baseUrl followed by
                // partito?evento=E1&pettorale=42; the later lookups build their URLs the same way.
                Uri uri = new Uri(App.baseUrl + "partito?evento=" + evento + "&pettorale=" + pettorale);
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    Dictionary<string, string> partito = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());

                    // A value of N means not started; any other value, or a missing key (caught
                    // below), lets the method go on to the result lookups.
                    if (partito["partito"].Equals("N"))
                    {
                        Children.Add(new NonPartitoPage(partito["nome"], partito["cognome"], partito["pettorale"], partito["foto"].ToString()));
                        // Returning here skips every later request, so the not-started page is the
                        // only tab.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {

            }

            try
            {
                Uri uri = new Uri(App.baseUrl + "dettaglio?evento=" + evento + "&pettorale=" + pettorale);
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    json = await response.Content.ReadAsStringAsync();

                    List<Dictionary<string, string>> dati = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
                    if (dati.Count > 0)
                    {
                        // The lookups are awaited one after another, so the results tab is always
                        // added before the intermediates tab.
                        Children.Add(new DettaglioRisultato(dati, _Evento, _Pettorale));
                    }
                    else
                    {
                        risultati = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            try
            {
                Uri uri = new Uri(App.baseUrl + "dettaglioPassaggio?evento=" + evento + "&pettorale=" + pettorale);
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    json = await response.Content.ReadAsStringAsync();

                    List<Dictionary<string, string>> dati = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
                    if (dati.Count > 0)
                    {
                        // PopolaIntermedi contains no await, so it runs to completion
                        // synchronously here, before the fallback check.
                        PopolaIntermedi(dati, evento, pettorale);
                    }
                    else
                    {
                        intermedi = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }

            // Reached only when both dettaglio and dettaglioPassaggio answered successfully with
            // empty lists; the atleta lookup then supplies name, surname, photo and bib for the
            // NoData page.
            if (!intermedi && !risultati)
            {
                try
                {
                    Uri uri = new Uri(App.baseUrl + "atleta?evento=" + evento + "&pettorale=" + pettorale);
                    HttpClient client = new HttpClient();
                    HttpResponseMessage response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        json = await response.Content.ReadAsStringAsync();
                        Dictionary<string, string> dati = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                        Children.Add(new NoData(dati["nome"], dati["cognome"], dati["foto"], dati["pettorale"]));
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Repeats the dettaglio step of CheckData on its own: it adds a results tab for a
        /// non-empty list, otherwise adds nothing, and swallows any failure.
        /// </summary>
        protected async void PopolaDettaglio(string evento, string pettorale)
        {
            string json = String.Empty;
            try
            {
                Uri uri = new Uri(App.baseUrl + "dettaglio?evento=" + evento + "&pettorale=" + pettorale);
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    json = await response.Content.ReadAsStringAsync();

                    var dati = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
                    if (dati.Count > 0)
                    {
                        Children.Add(new DettaglioRisultato(dati, _Evento, _Pettorale));
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Fields are read by key, so a row missing ritirato, localita, km, PosSex or tempo throws;
        /// the catch then drops the whole intermediates tab, not just that row.
        /// </summary>
        protected async void PopolaIntermedi(List<Dictionary<string, string>> dati, string evento, string pettorale)
        {

            List<Dettagli> listaDettagli = new List<Dettagli>();
            try
            {
                bool isRitirato = false;
                foreach (Dictionary<string, string> item in dati)
                {

                    // isRitirato becomes true once any row has a ritirato value other than N or P
                    // and never resets, so rows N, P, X flag the tab as withdrawn.
                    if (!item["ritirato"].Equals("N") && !item["ritirato"].Equals("P"))
                    {
                        isRitirato = true;
                    }

                    // Km gets a unit suffix, so km 12.5 is shown as 12.5 KM; every row gets the
                    // same map and chrono icons.
                    Dettagli dettaglio = new Dettagli()
                    {
                        Localita = item["localita"],
                        Km = item["km"] + " KM",
                        PosSex = item["PosSex"],
                        Tempo = item["tempo"],
                        ImageSource = ModelloOggetti.findIcon("map"),
                        ChronoSource = ModelloOggetti.findIcon("chrono")
                    };

                    listaDettagli.Add(dettaglio);
                }

                Children.Add(new DettaglioIntermedi(listaDettagli,isRitirato));

            }
            catch (Exception ex)
            {

            }

        }
    }
}
