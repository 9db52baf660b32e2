/*
 * Shows a set of events as tabs, one Gara page per event, and keeps the window title equal to the
 * name of the event whose tab is showing. The constructor hooks the tab-change handler before
 * popolaGare fills the tabs and preselects the tab for defaultEvent.
 */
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
        public Gare (List<Model.Event> gareGlobal, string defaultEvent)
		{
			InitializeComponent ();

            this.CurrentPageChanged += OnCurrentPageChanged;

            popolaGare(gareGlobal, defaultEvent);

		}

        protected void OnCurrentPageChanged(object sender, EventArgs e)
        {
            var gare = sender as Gare;
            var itm = (Gara)gare.CurrentPage;
            if (itm != null)
            {

                this.Title = itm._nome;
            }
        }

        public void popolaGare(List<Model.Event> gareGlobal, string defaultEvent)

		{
			Page current = null;
			string titolo = string.Empty;
			//populate menu
			foreach (var ev in gareGlobal)
			{

				var gara = new Gara(ev.Evento, ev.Nome, ev.Localita);
				NavigationPage.SetHasNavigationBar(gara, false);
				this.Children.Add(gara);

				// Matching ignores leading and trailing spaces; if several events match, the last
				// one wins.
				if (ev.Evento.Trim().Equals(defaultEvent.Trim()))
				{
					current = gara;
					titolo = ev.Nome;
				}
			}
			// With no match, the title is not set here.
			if (current != null)
			{
				this.CurrentPage = current;

				this.Title = !string.IsNullOrEmpty(titolo) ? titolo : "";

			}
		}
	}
}
