/*
 * Signs a user in by posting the entered username and password as JSON to the server's login
 * endpoint and reading back a flat string map of user fields. On success it builds a Utente,
 * optionally saves the credentials to SecureStorage, stores the user in App.UtenteLoggato and
 * swaps the main page for HomePage. Every failure path only sets messageLabel and stays on this
 * page.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using calvitix.Model;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
        }
        protected void OnSignUpButtonClicked(object sender, EventArgs e)
        {
        }

        protected async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            // Empty fields stop the request from being sent at all.
            if (string.IsNullOrEmpty(usernameEntry.Text) || string.IsNullOrEmpty(passwordEntry.Text))
            {
                messageLabel.Text = calvitix.Properties.Resources.txt_logn_error_fields;
                return;
            }
            var uri = App.baseUrl + "login";
            HttpClient httpClient = new HttpClient { };
            var content = JsonConvert.SerializeObject(new Dictionary<string, string>() { { "username", usernameEntry.Text }, { "password",
                    passwordEntry.Text } });
            HttpResponseMessage response;
            try
            {
                // Network or transport errors land here; HTTP error statuses do not throw and are
                // checked below.
                response = await httpClient.PostAsync(uri, new StringContent(content));
            }
            catch (Exception)
            {
                messageLabel.Text = calvitix.Properties.Resources.txt_errore_title;
                return;
            }
            var statusCode = response.StatusCode;
            var loginResult = await response.Content.ReadAsStringAsync();
            // Any status other than 200 is reported as bad credentials.
            if (statusCode != System.Net.HttpStatusCode.OK)
            {
                messageLabel.Text = calvitix.Properties.Resources.txt_login_error_creds;
                return;
            }
            Dictionary<string, string> loginResultObj = new Dictionary<string, string>();
            // Every value must be a JSON string, so nested data like "gare" arrives as text and is
            // parsed again below.
            loginResultObj = JsonConvert.DeserializeObject<Dictionary<string, string>>(loginResult);
            if (loginResultObj.Count > 0)
            {
                List<string> garelist = new List<string>();
                if (loginResultObj.ContainsKey("gare"))
                {
                    // For example "gare": "[{\"evento\":\"A\"}]" yields garelist ["A"].
                    foreach (var gara in JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(loginResultObj["gare"]))
                    {
                        garelist.Add(gara["evento"]);
                    }
                }
                // The indexer throws if any of these five keys is absent from the response.
                Utente u = new Utente()
                {
                    Nome = loginResultObj["Nome"],
                    Cognome = loginResultObj["Cognome"],
                    Email = loginResultObj["Email"],
                    TipoUtente = loginResultObj["TipoUtente"],
                    CodiceUtente = loginResultObj["CodiceUtente"],
                    GareOrganizzate = garelist
                };
                if (Remember.IsToggled)
                {
                    try
                    {
                        await SecureStorage.SetAsync("username", usernameEntry.Text);
                        await SecureStorage.SetAsync("password", passwordEntry.Text);
                    }
                    catch (Exception)
                    {
                    }
                }
                App.UtenteLoggato = u;
                Application.Current.MainPage = new HomePage(null);
            }
            else
            {
                messageLabel.Text = calvitix.Properties.Resources.txt_login_error_creds;
            }
        }
    }
}
