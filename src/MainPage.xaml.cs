/*
 * Fills the page's list with the events read from the timing server's eventi path as soon as the
 * page is built, and keeps the same events for the next screen. Tapping an event opens Gare with
 * every loaded event and the tapped one's identifier, and a button opens the CercaAtleta popup
 * with that button's ClassId.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private List<Model.Event> _eventiGlobal = new List<Model.Event>();

        public MainPage()
        {
            InitializeComponent();
            // Not awaited: the constructor returns with the list still empty, and the list fills
            // when the server answers.
            PopolaLista();
        }

        protected async void PopolaLista()
        {
            try
            {
                List<Model.Event> items = new List<Model.Event>();
                Uri uri = new Uri(App.baseUrl + "eventi");
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);
                // Any other status leaves both the list and _eventiGlobal as they were.
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    List<Dictionary<string, string>> eventi = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content);
                    foreach (Dictionary<string, string> obj in eventi)
                    {
                        items.Add(new Model.Event
                        {
                            Evento = obj["evento"],
                            Nome = obj["nome"],
                            Data = obj["data"],
                            Localita = obj["localita"]
                        });
                    }
                    // Assigned only after every row is read, so a row that lacks one of the four
                    // keys throws before either field changes.
                    _eventiGlobal = items;
                    myList.ItemsSource = items;
                }
            }
            catch (Exception)
            {
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // ClassId is bound to Evento: that event's tab is the one shown first.
            string evento = (sender as StackLayout).ClassId;
            await Navigation.PushAsync(new Gare(_eventiGlobal, evento), true);
        }

        private async void CercaAtleta_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new CercaAtleta((sender as Button).ClassId));
        }
    }
}
