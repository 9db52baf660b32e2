/*
 * Settings page where the user picks the app language from two options. The constructor works out
 * the current choice from the saved "LinguaScelta" property, or else from the device culture, and
 * shows it as the picker title. Picking a language updates both cultures, saves the choice and
 * rebuilds the main page.
 */
using System;
using Xamarin.Forms;
using calvitix.Model;
using Plugin.Multilingual;
using System.Globalization;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Impostazioni : ContentPage
    {
        public ObservableCollection<Language> Lingue { get; }
        public Impostazioni()
        {

            InitializeComponent();

            Lingue = new ObservableCollection<Language>
            {
                new Language { DisplayName ="Italian", ShortName = "it"},
                new Language { DisplayName ="English", ShortName = "en"}
            };

            string LinguaScelta = string.Empty;

            try
            {
                // A missing key throws and is swallowed, leaving LinguaScelta empty so the device
                // culture is used.
                LinguaScelta = Application.Current.Properties["LinguaScelta"].ToString();
            }
            catch (Exception ex)
            {
            }

            string Selezione;
            Language pickerlingua = new Language { DisplayName = "Italian", ShortName = "it" };
            CultureInfo culture = CrossMultilingual.Current.DeviceCultureInfo;
            if (String.IsNullOrEmpty(LinguaScelta))
            {
                // Takes the two-letter language prefix, so "en-US" gives "en".
                Selezione = culture.Name.Substring(startIndex: 0, length: 2);

            }
            else
            {
                Selezione = Application.Current.Properties["LinguaScelta"].ToString();
                               
            }

            foreach (Language lingua in Lingue)
            {

                // Exact, case-sensitive match, so a code such as "fr" matches neither entry and
                // Italian stays.
                if (lingua.ShortName.Equals(Selezione))
                {
                    pickerlingua = lingua;
                   

                }

            }          
            
            // Bindings in the page resolve against this instance, which exposes Lingue.
            base.BindingContext = this;
            PickerLingue.Title = pickerlingua.DisplayName;
            
        }

        void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            
                var selectedLanguage = (Language)((Picker)sender).SelectedItem;

                // Properties.Resources and the Multilingual plugin share one culture, so both are updated
                // together.
                CrossMultilingual.Current.CurrentCultureInfo = new System.Globalization.CultureInfo(selectedLanguage.ShortName);
                Properties.Resources.Culture = CrossMultilingual.Current.CurrentCultureInfo;
                Application.Current.Properties["LinguaScelta"] = selectedLanguage.ShortName;


            // The main page is replaced by a new HomePage holding a fresh settings page, built
            // after the culture change.
            Application.Current.MainPage = new HomePage(new Impostazioni());

        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Goes back to a HomePage built without a settings page.
            Application.Current.MainPage = new HomePage(null);
        }
    }
}
