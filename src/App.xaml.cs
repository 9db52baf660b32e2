using calvitix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Address of the timing server; every call appends its own path to it.
        /// </summary>
        public static string baseUrl = "https://api.timing.example/chrono_web/mvc/app/";

        public static Utente UtenteLoggato;

        /// <summary>
        /// Kilometres of the race last chosen, read to work out an athlete's speed.
        /// </summary>
        public static string distanza;

        /// <summary>
        /// Nothing sets it: true would bypass the subscription check.
        /// </summary>
        public static bool gratuito = false;

        public App()
        {
            InitializeComponent();

            MainPage = new HomePage();
        }

        public static bool IsLogged()
        {
            return UtenteLoggato != null;
        }
    }
}
