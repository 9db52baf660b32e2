/*
 * Shows the passed Dettagli items in myList, and reveals lblRitiro in a 30-unit-high rigaErr only
 * when ritirato is true.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calvitix.Model;

namespace calvitix.TabbedChildren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioIntermedi : ContentPage
    {
        public DettaglioIntermedi(List<Dettagli> dettaglio, bool ritirato)
        {
            InitializeComponent();
            // A plain List raises no change notifications, so later edits to dettaglio won't
            // refresh myList.
            myList.ItemsSource = dettaglio;
            lblRitiro.IsVisible = ritirato;
            if (ritirato)
            {
                rigaErr.Height =  30;
            }
            else
            {
                // Hiding lblRitiro alone would keep its reserved height, so rigaErr is set to 0 to
                // remove the gap.
                rigaErr.Height =  0;
            }
        }

    }
}
