/*
 * Logs out by clearing App.UtenteLoggato and all SecureStorage entries, including any remembered
 * credentials, then returns to a fresh HomePage; storage errors are ignored.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Logout : ContentPage
    {
        public Logout()
        {
            InitializeComponent();
        }
        void Button_Clicked(object sender, EventArgs e)
        {
            App.UtenteLoggato = null;
            try
            {
                SecureStorage.RemoveAll();
            }
            catch (Exception)
            {
            }
            Application.Current.MainPage = new HomePage(null);
        }
    }
}
