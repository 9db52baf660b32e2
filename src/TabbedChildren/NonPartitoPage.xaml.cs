/*
 * Displays an athlete's bib number, surname, name and photo on a compiled XAML page, filled once
 * from the constructor's string arguments.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calvitix.Helpers;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Internals;

namespace calvitix.TabbedChildren
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NonPartitoPage : ContentPage
	{
		public NonPartitoPage(string nome, string cognome, string pettorale, string foto)
		{
			// Must run first, because lblAtleta and oFoto only exist once the XAML is built.
			this.InitializeComponent();
			// Bib first, space-joined: "12", "Rossi", "Mario" becomes "12 Rossi Mario".
			this.lblAtleta.Text = pettorale + " " + cognome + " " + nome;
			this.oFoto.Source = foto;
		}
	}
}
