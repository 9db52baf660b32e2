/*
 * Builds the side menu of the home screen and, when nobody is signed in, tries a silent sign-in
 * with credentials kept in secure storage. The constructor sets the view model and exposes the
 * menu list. It then either shows the signed-in user's name or starts CheckRemember, which it does
 * not await. CheckRemember reads the stored pair and passes it to Login. On a 200 response with a
 * non-empty JSON object, Login fills App.UtenteLoggato and replaces the application's main page
 * with a new HomePage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using calvitix.Model;
using calvitix.Properties;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class HomePageMaster : ContentPage
    {
        /// <summary>
        /// Points at the XAML menu list; it is assigned in the constructor after
        /// InitializeComponent, so it is null until then.
        /// </summary>
        public ListView ListView;

        public HomePageMaster()
        {
            InitializeComponent();

            // The view model picks the Login or Logout entry from App.IsLogged at this moment; it
            // is not rebuilt later on this instance.
            BindingContext = new HomePageMasterViewModel();
            ListView = MenuItemsListView;

            if (App.IsLogged())
            {
                nomeUtente.Text = App.UtenteLoggato.Nome + " " + App.UtenteLoggato.Cognome;
            }
            else
            {
                //Deve verificare se ricordare o meno
                CheckRemember();
            }
        }

        /// <summary>
        /// async void: the caller cannot await it and exceptions escape only via this method's own
        /// catch; any failure while reading secure storage or signing in is swallowed and the user
        /// simply stays signed out.
        /// </summary>
        async void CheckRemember()
        {
            try
            {
                var _username = await SecureStorage.GetAsync("username");
                var _password = await SecureStorage.GetAsync("password");

                // SecureStorage.GetAsync returns null for a missing key, so a sign-in is attempted
                // only when both values are present and non-empty.
                if (!String.IsNullOrEmpty(_username) && !String.IsNullOrEmpty(_password))
                {
                    await Login(_username, _password);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Awaited inside CheckRemember's try, so network or JSON exceptions thrown here are caught
        /// there.
        /// </summary>
        async Task Login(string username, string password)
        {
            string url = App.baseUrl + "login";
            HttpClient _httpClient = new HttpClient();
            var j = new Dictionary<string, string>()
            {
                {"username", username },
                {"password", password }
            };

            var json = JsonConvert.SerializeObject(j);
            // The JSON body is sent as StringContent with its default text media type.
            HttpResponseMessage response = await _httpClient.PostAsync(url, new StringContent(json));
            var responseString = await response.Content.ReadAsStringAsync();

            // Any status other than 200, including other success codes, leaves the user signed out
            // and the page unchanged.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                //Credenziali non corrette
                return;
            }

            Dictionary<string, string> jsonResult = new Dictionary<string, string>();
            // The response must be a flat object of string values; a nested object or number makes
            // deserialization throw.
            jsonResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseString);

            if (jsonResult.Count > 0)
            {
                List<string> gareOrganizzate = new List<string>();
                if (jsonResult.ContainsKey("gare"))
                {
                    // "gare" holds a JSON array encoded as a string, so it is parsed a second
                    // time; for example "[{\"evento\":\"X\"}]" yields ["X"]. An entry without
                    // "evento" throws.
                    List<Dictionary<string, string>> listaGare = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(jsonResult["gare"]);
                    foreach (Dictionary<string,string> gara in listaGare)
                    {
                        gareOrganizzate.Add(gara["evento"]);
                    }
                }

                // Each indexer throws if its key is absent, so UtenteLoggato is set only when all
                // five fields exist.
                App.UtenteLoggato = new Utente
                {
                    Nome = jsonResult["Nome"],
                    Cognome = jsonResult["Cognome"],
                    Email = jsonResult["Email"],
                    TipoUtente = jsonResult["TipoUtente"],
                    CodiceUtente = jsonResult["CodiceUtente"],
                    GareOrganizzate = gareOrganizzate
                };

                // Swapping MainPage discards the current page tree, including this menu page.
                Application.Current.MainPage = new HomePage(null);
            }
        }

        class HomePageMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<HomePageMenuItem> MenuItems { get; set; }

            public HomePageMasterViewModel()
            {
                Page logLogout = new Login();
                string titolo = calvitix.Properties.Resources.txt_login;
                if (App.IsLogged())
                {
                    logLogout = new Logout();
                    titolo = calvitix.Properties.Resources.txt_logout;
                }
                MenuItems = new ObservableCollection<HomePageMenuItem>(new[]
                {
                    new HomePageMenuItem { Id = 0, Title = "Homepage", Icon = '\uF015'.ToString(), Pagina = new MainPage()},
                    new HomePageMenuItem {Id = 1, Title = calvitix.Properties.Resources.txt_impostazioni, Icon = '\uF013'.ToString(), Pagina = new Impostazioni()},
                    new HomePageMenuItem {Id = 2, Title = titolo, Icon = '\uF007'.ToString(), Pagina = logLogout}
                });
            }
            #region INotifyPropertyChanged Implementation
            public event PropertyChangedEventHandler PropertyChanged;
            void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
                // With no subscriber the event is null, so raising it without this check would
                // throw.
                if (PropertyChanged == null)
                    return;

                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
    }
}
