/*
 * Page showing an athlete's bib, surname and name in one label, plus their photo.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix.TabbedChildren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoData : ContentPage
    {
        public NoData(string nome, string cognome,string foto, string pettorale)
        {
            // Must run first, so the XAML-named controls exist.
            InitializeComponent();

            // For example, "12", "Rossi", "Mario" gives "12 Rossi Mario".
            lblAtleta.Text = pettorale + " " + cognome + " " + nome;
            oFoto.Source = foto;
        }
    }
}
