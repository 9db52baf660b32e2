/*
 * Shows a race map page: a WebView loads a URL built from event, race and optional bib number, and
 * a label shows the caller's title. Also declares a plain class of string properties for one
 * result row, derived from ModelloOggetti.
 */
using System;
using calvitix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Mappa : ContentPage
	{
		public Mappa (string evento, string gara, string pettorale = "", string titolo = "")
		{
			InitializeComponent ();
			this.titolo.Text = titolo;
			string url = "";
			// With no bib number the pett parameter is left out, e.g. evento "5", gara "2" gives
			// ...?evt=5&d=2.
			if (String.IsNullOrEmpty(pettorale)) {
                url = "https://trailive.example/mappa_ridotta.asp?evt=" + evento + "&d=" + gara;
			} else {
                url = "https://trailive.example/mappa_ridotta.asp?evt=" + evento + "&d=" + gara + "&pett=" + pettorale;
			}

            webView.Source = new UrlWebViewSource { Url = url };
			webView.Navigating += WebView_Navigating;
		}

		/// <summary>
		/// Runs on every navigation of the map view; it never sets Cancel, so each navigation goes
		/// ahead.
		/// </summary>
		protected void WebView_Navigating(object sender , Xamarin.Forms.WebNavigatingEventArgs e){

        }
	}

	class DettaglioInt : ModelloOggetti
	{
		public String Pos { get; set; }
		public String Pettorale { get; set; }
		public String Atleta { get; set; }
		public String Stato { get; set; }
		public String Tempo { get; set; }
		public String Sesso { get; set; }
		public String Colore { get; set; }
		public String Taglia { get; set; }
		public String PosSex { get; set; }
		public String Societa { get; set; }
		public String Bandiera { get; set; }
		public String Nazionalita { get; set; }
		public DettaglioInt () {}
	}
}
