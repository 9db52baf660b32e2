/*
 * Shows the entrants of an event, and optionally of one race, loaded from the server into a list
 * that can be filtered on the device. The constructor starts two requests: getDistanza decides
 * whether rows may be opened, and PopolaLista loads the entrants. PopolaLista keeps the full
 * result in _atletiGlobal and fills the sex, club and nationality pickers. filtra rebuilds the
 * shown list from that full set whenever a picker or the search text changes. Pull-to-refresh and
 * the update button clear the list and reload it, and taps push the detail or map page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using calvitix.Model;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ElencoIscritti : ContentPage
	{
		private string _Evento = "";
		private string _Gara = "";
		/// <summary>
		/// Full list from the last successful load; filtra and CloseButton_Clicked start from it,
		/// so one filter never narrows an already narrowed list.
		/// </summary>
		private List<Atleta> _atletiGlobal = new List<Atleta>();
		/// <summary>
		/// Set by getDistanza and read by Atleta_Tapped: rows open the detail page only while this
		/// is true.
		/// </summary>
		public bool _clickable = true;

		public ElencoIscritti (string evento, string gara, string titolo)
		{
			this._Evento = evento;
			this._Gara = gara;
			InitializeComponent ();
 			// getDistanza and PopolaLista are async void and not awaited, so both requests run
 			// while the constructor continues and the title is set before either finishes.
 			getDistanza();
			PopolaLista(this._Evento, this._Gara);
			// PopolaLista is not awaited, so IsRefreshing is cleared at once; the loading
			// indicator stays up until the request ends.
			myList.RefreshCommand = new Command(() =>
			{
				SvuotaLista();
				PopolaLista(this._Evento, this._Gara);
				myList.IsRefreshing = false;
			});
			this.titolo.Text = titolo;
		}


		private void InitLoading(bool flag)
		{
			loadingModal.IsVisible = flag;
			loadingModal.IsRunning = flag;
		}

		/// <summary>
		/// Only the first element's "stato" counts: "NP" disables taps, anything else enables them.
		/// A non-success status leaves the flag unchanged, while an empty array or any other
		/// exception disables taps.
		/// </summary>
		protected async void getDistanza()
		{
			try
			{
				string _pathCall = "";
				if (string.IsNullOrEmpty(_Gara))
				{
					_pathCall = App.baseUrl + "distanze/?evento=" + this._Evento;
				}
				else
				{
					_pathCall = App.baseUrl + "distanze/?evento=" + this._Evento + "&gara=" + this._Gara;
				}
				System.Uri uri = new System.Uri(_pathCall);
 				System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

				System.Net.Http.HttpResponseMessage response = await client.GetAsync(uri);

				if (response.IsSuccessStatusCode)
				{

					string resultString = await response.Content.ReadAsStringAsync();
					 List<Dictionary<string, string>> listaDistanze = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(resultString);
					if (listaDistanze[0]["stato"].Equals("NP"))
					{
						_clickable = false;
					}
					else
					{
						_clickable = true;
					}
				}
			}
			catch (Exception)
			{
				this._clickable = false;
			}

		}
		/// <summary>
		/// The constructor and both reload paths never pass ricerca, so they send only evento and
		/// gara.
		/// </summary>
		protected async void PopolaLista(string evento,string gara,string ricerca="")
		{
			try{
				InitLoading(true);
				List<Atleta> items = new List<Atleta>();
				var _pathCall = string.Empty;
				if (string.IsNullOrEmpty(ricerca))
				{
					_pathCall = App.baseUrl + "iscritti/?evento=" + evento + "&gara=" + gara ;
				}
				else
				{
					_pathCall = App.baseUrl + "iscritti/?evento=" + evento + "&gara=" + gara + "&ricerca=" + ricerca;
				}
				System.Uri uri = new System.Uri(_pathCall);
				System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

				System.Net.Http.HttpResponseMessage response = await client.GetAsync(uri);

				if (response.IsSuccessStatusCode)
				{

					string resultString = await response.Content.ReadAsStringAsync();
					List<Dictionary<string, string>> TuttiAtleti = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(resultString);

					if (TuttiAtleti.Count > 0)
					{
						
						foreach (var item in TuttiAtleti)
						{

							// Example: cognome "Rossi", nome "Mario" gives Nome "Rossi Mario". If
							// categoria equals sesso, e.g. both "M", Categoria is blank. CodAtl
							// joins event, race and bib with "|". A row lacking any key throws,
							// which ends the load and leaves the shown list as it was.
							items.Add(new Atleta() { 
								 Nome = item["cognome"] + " " + item["nome"],
								 Cognome = item["cognome"],
								 Societa = item["societa"],
								 Nazionalita = item["nazionalita"],
								 Pettorale = item["pettorale"],
								 Sesso = item["sesso"],
								 Categoria =  item["categoria"].Equals(item["sesso"])?"":item["categoria"],
								 CodAtl = _Evento+"|"+_Gara+"|"+item["pettorale"],
								 ID = item["id"],
								 Tracker = string.IsNullOrEmpty(item["Tracker"])?null:ImageSource.FromFile("omino.png"),
								 Bandiera = ImageSource.FromFile("bandiere/"+item["nazionalita"]+".gif"),
								 Mostra = "false"
							});
 						}
					}
					else
					{
						// An empty result becomes a single message row with Mostra "true" and no
						// athlete fields.
						items.Add(new Atleta() { Messaggio = "Non ci sono dati, riprova più tardi", Mostra = "true" });
					}

 					this.myList.ItemsSource = items;
					
					// Sexes keep arrival order, while clubs and nationalities are sorted. The
					// "all" text goes at index 0 so filtra can treat choosing it as no filter.
					var sesso = items.Select(s => s.Sesso).Distinct().ToList();
					var societa = items.OrderBy(x => x.Societa).Select(x => x.Societa).Distinct().ToList();
					var nazionalita = items.OrderBy(s => s.Nazionalita).Select(s => s.Nazionalita).Distinct().ToList();

					sesso.Insert(0, Properties.Resources.txt_tutti);
					societa.Insert(0, Properties.Resources.txt_tutti);
					nazionalita.Insert(0, Properties.Resources.txt_tutti);

					filterSex.ItemsSource = sesso;
					FilterSociety.ItemsSource = societa;
					FilterNazionality.ItemsSource = nazionalita;
					_atletiGlobal = items;

				}

			} catch (Exception) {
			}
			finally
			{
				InitLoading(false);
			}

		}

		private void SvuotaLista()
		{
 			List<Atleta> items = new List<Atleta>();
			this.myList.ItemsSource = items;

		}

		void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.filtra();
		}

		void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Each active filter is applied in turn, starting from the full list. A picker at -1 or on
		/// the "all" entry adds nothing. The search text is escaped, so it matches literally and
		/// ignoring case against Nome or Pettorale: "ross" matches "Rossi Mario".
		/// </summary>
		public void filtra()
				{
					var sub = _atletiGlobal;
					if (filterSex.SelectedIndex > -1 && !filterSex.Items[filterSex.SelectedIndex].Equals(Properties.Resources.txt_tutti))
					{
						CloseButton.IsVisible = true;
						sub = sub.Where(s => s.Sesso.Equals(filterSex.Items[filterSex.SelectedIndex])).ToList<Atleta>();
					}
					if (FilterNazionality.SelectedIndex > -1 && !FilterNazionality.Items[FilterNazionality.SelectedIndex].Equals(Properties.Resources.txt_tutti))
					{
						CloseButton.IsVisible = true;
						sub = sub.Where(s => s.Nazionalita.Equals(FilterNazionality.Items[FilterNazionality.SelectedIndex])).ToList<Atleta>();
					}
					if (FilterSociety.SelectedIndex > -1 && !FilterSociety.Items[FilterSociety.SelectedIndex].Equals(Properties.Resources.txt_tutti))
					{
						CloseButton.IsVisible = true;
						sub = sub.Where(s => s.Societa.Equals(FilterSociety.Items[FilterSociety.SelectedIndex])).ToList<Atleta>();
					}
					if (!string.IsNullOrEmpty(barraCerca.Text))
					{
						Regex rex = new Regex(Regex.Escape(barraCerca.Text), RegexOptions.IgnoreCase);
						sub = sub.Where(w => (w.Nome != null && rex.IsMatch(w.Nome)) || (w.Pettorale != null && rex.IsMatch(w.Pettorale))).ToList<Atleta>();
					}
					this.myList.ItemsSource = sub;
				}


		void FilterSex_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.filtra();
		}

		void FilterSociety_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.filtra();
		}

		void FilterNazionality_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.filtra();
		}

		void FilterButton_Clicked(object sender, System.EventArgs e)
		{
			// The row counts as closed only when its height reads "0.Absolute"; it then opens to
			// 50, and any other height closes it.
			if (this.rigaFiltri.Height.ToString().Equals("0.Absolute"))
			{
				this.rigaFiltri.Height = 50;
			}
			else
			{
				this.rigaFiltri.Height = 0;
			}

		}

		void CloseButton_Clicked(object sender, System.EventArgs e)
		{
			Button btn = sender as Button;
			this.myList.ItemsSource = this._atletiGlobal;
			// This toggle is overridden, since the row height is forced to 0 further down.
			this.FilterButton_Clicked(sender, e);
			// Each reset raises SelectedIndexChanged and reruns filtra; after all of them,
			// including clearing the text, the list is back to the full set. filtra shows the
			// button again while a filter is still set, so it is hidden last.
			this.filterSex.SelectedIndex = -1;
			this.FilterNazionality.SelectedIndex = -1;
			this.FilterSociety.SelectedIndex = -1;
			this.barraCerca.Text = "";
			this.rigaFiltri.Height = 0;
			btn.IsVisible = false;

		}

		/// <summary>
		/// True when x is a multiple of n, e.g. (10, 5) gives true and (10, 3) false. An n of 0
		/// throws DivideByZeroException.
		/// </summary>
		public bool IsDivisible(int x, int n)
		{
			return (x % n) == 0;
		}

		void MyList_ItemAppearing(object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
		{
 		}

		void UpdateButton_Clicked(object sender, System.EventArgs e)
		{
			// PopolaLista is not awaited, so EndRefresh runs as soon as the request has started,
			// not when the data arrives.
			this.myList.BeginRefresh();
			this.SvuotaLista();
			this.PopolaLista(this._Evento, this._Gara);
			this.myList.EndRefresh();
		}

		async void Atleta_Tapped(object sender, EventArgs e)
		{
			// The tapped row's ClassId is passed unchanged to Dettaglio as its second argument.
			var stack = (Xamarin.Forms.StackLayout)sender;
  			if (_clickable)
			{
				await Navigation.PushAsync(new Dettaglio(this._Evento, stack.ClassId.ToString(), titolo.Text), true);
			}

		}

		async void Tracker_Tapped(object sender, EventArgs e)
		{
			// The icon's ClassId is used as the bib number for the map page, and this tap opens
			// the map whatever _clickable says.
			var image = (Image)sender;
			var pettorale = image.ClassId;
			await Navigation.PushAsync(new Mappa(this._Evento, this._Gara, pettorale, titolo.Text), true);

		}
	}
}
