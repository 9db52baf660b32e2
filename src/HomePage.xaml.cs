/*
 * Hosts a menu-and-detail shell in which choosing a menu entry builds a page and shows it in the
 * detail area inside a navigation bar.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : MasterDetailPage
	{
        public HomePage(Page pagina = null)
		{
			InitializeComponent();

            MasterPage.ListView.ItemSelected += ListView_ItemSelected;

            if (pagina != null)
                this.ScegliPagina(pagina);
		}

        public void ScegliPagina(Page pagina)
        {
            Detail = new NavigationPage(pagina);
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as HomePageMenuItem;
            if (item == null)
                return;

            // The page is built from TargetType through its parameterless constructor; when Pagina
            // is set, that instance is dropped in favour of Pagina.
            var page = (Page)Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;
            if (item.Pagina != null)
                page = item.Pagina;

            Detail = new NavigationPage(page)
            {
                BarBackgroundColor = Color.FromHex("#2196F3"),
                BarTextColor = Color.White,
            };
                

            IsPresented = false;
            // Clearing the selection lets the same entry be chosen again; it raises this handler
            // with a null item, which the earlier check ignores.
            MasterPage.ListView.SelectedItem = null;
        }
    }
}
