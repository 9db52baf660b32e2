/*
 * Xamarin.Forms page whose constructor only builds its layout from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class mainTemplate : ContentPage
    {
        public mainTemplate()
        {
            InitializeComponent();
        }
    }
}
