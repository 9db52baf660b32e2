using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using calvitix.Model;

namespace calvitix
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Gare : TabbedPage
	{
        public Gare (List<Model.Event> gareGLobal, string defaultEvent)
		{
			InitializeComponent ();

            // Subscribed before the tabs are added, so adding the first child, which makes it the
            // current page, already fires the handler and sets the title.
            this.CurrentPageChanged += OnCurrentPageChanged;

            popolaGare(gareGLobal, defaultEvent);

		}

        protected void OnCurrentPageChanged(object sender, EventArgs e)
        {
            var myNavPage = sender as Gare;
            // The hard cast throws if a child is ever anything other than a Gara.
            var itm = (Gara)myNavPage.CurrentPage;
            if (itm != null)
            {

                this.Title = itm._nome;
            }
        }

        public void popolaGare(List<Model.Event> gareGLobal, string defaultEvent)

		{
			Page current = null;
			string titolo = string.Empty;
			//populate menu
			foreach (var my in gareGLobal)
			{

				var Gara = new Gara(my.Evento, my.Nome, my.Localita);
				NavigationPage.SetHasNavigationBar(Gara, false);
				this.Children.Add(Gara);

				// Trim on both sides so padded event codes still match; a null defaultEvent throws
				// here, and with duplicate codes the last match wins.
				if (my.Evento.Trim().Equals(defaultEvent.Trim()))
				{
					current = Gara;
					titolo = my.Nome;
				}
			}
			// With no match, the first added tab stays selected.
			if (current != null)
			{
				this.CurrentPage = current;

				this.Title = !string.IsNullOrEmpty(titolo) ? titolo : "";

			}
		}
	}
}
