/*
 * Shows a popup that lists subscription products from the in-app billing plugin and starts a
 * subscription purchase when a button is tapped. The constructor builds the view and then fills
 * the list. Each billing operation connects, does its work, and disconnects in a finally block.
 * The product id to buy is read from the tapped button's ClassId.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Plugin.InAppBilling.Abstractions;
using calvitix.Model;

namespace calvitix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Acquista : PopupPage
    {
        public Acquista()
        {
            InitializeComponent();
            // PopolaLista is async void, so the constructor returns before the list is filled, and
            // the items appear later.
            PopolaLista();
        }


        private async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }



        protected async void PopolaLista()
        {
            var billing = CrossInAppBilling.Current;

            var ret = new List<Prodotti>();
            string[] pds;
            pds = new string[] { "01", "02"};

            try
            {
                var connected = await billing.ConnectAsync(ItemType.InAppPurchase);

                // Without a connection, ItemsSource is never set and the list stays empty.
                if (!connected)
                {
                    return;
                }


                var products = await billing.GetProductInfoAsync(ItemType.Subscription, pds);

                foreach (var itm in products)
                {
                    // Prezzo joins the currency code and the localized price with a space, for
                    // example "EUR" and "1,99" become "EUR 1,99".
                    ret.Add(new Prodotti { Nome = itm.Name, Descrizione = itm.Description, Prezzo = itm.CurrencyCode + " "+ itm.LocalizedPrice, Codice = itm.ProductId });
                }


                this.myList.ItemsSource = ret;

                return;
            }
            catch (Exception exc)
            {
                return;
            }
            finally
            {
                // The finally block runs on every exit path, including the early return and the
                // catch, so a disconnect is always attempted.
                await billing.DisconnectAsync();
            }
        }


        private async void Button_Clicked(object sender, EventArgs e)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                Button bt1 = (Button)sender;

                var productId = bt1.ClassId;

                var connected = await billing.ConnectAsync(ItemType.InAppPurchase);

                if (!connected)
                {
                    return;
                }

                // The result is null-checked before its fields are read.
                var purchase = await Plugin.InAppBilling.CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.Subscription, "apppayload", null);

                if (purchase != null)
                {
                    var transactionId = purchase.Id;
                    var token = purchase.PurchaseToken;
                    var state = purchase.State;
                }

                return;

            }
            catch (Exception exc)
            {
                return;

            }
            finally
            {
                // As in PopolaLista, this disconnect runs after success, early return or
                // exception.
                await billing.DisconnectAsync();
            }
        }
    }
}
