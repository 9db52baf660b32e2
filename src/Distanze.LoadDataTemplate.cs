/*
 * Builds the row cell for this page's list in code: a ViewCell whose padded content is a tappable
 * StackLayout holding a two-row, six-column Grid of labels, each bound to a property of the row's
 * data item. The cell gets its own name scope, so the names "StackClick" and "km" can be looked up
 * within that cell. A single tap on the stack calls Atleta_Tapped, and the stack's ClassId takes
 * the item's Chiave value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace calvitix
{
	public partial class Distanze: Xamarin.Forms.ContentPage
	{
        private ViewCell LoadDataTemplate()
        {
            ViewCell cell = new ViewCell();
            // Each call makes a new NameScope, so names registered below are unique only within
            // this cell, not across the cells built from it.
            NameScope nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            ContentView contentView = new ContentView();
            contentView.Padding = new Thickness(5);

            StackLayout stackClick = new StackLayout();
            ((INameScope)nameScope).RegisterName("StackClick", stackClick);
            stackClick.StyleId = "StackClick";
            // The gesture recognizer is attached to this stack, so the bound Chiave value sits on
            // the element that receives the tap.
            stackClick.SetBinding(Element.ClassIdProperty, "Chiave");

            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += Atleta_Tapped;
            tap.NumberOfTapsRequired = 1;
            stackClick.GestureRecognizers.Add(tap);

            // Both rows are fixed at 30 units. Column 1 is fixed at 30 and the other five columns
            // have the default star width, so they share what is left equally. At a width of 330,
            // column 1 gets 30 and columns 0 and 2 to 5 get 60 each.
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            // No row or column is set, so this hidden label sits at row 0, column 0. It holds
            // Chilometri only as a bound, named value.
            Label km = new Label();
            ((INameScope)nameScope).RegisterName("km", km);
            km.StyleId = "km";
            km.SetBinding(Label.TextProperty, "Chilometri");
            km.IsVisible = false;
            grid.Children.Add(km);

            // This label spans all six columns of row 0, so it overlaps pettorale, nome and sesso.
            // The Mostra binding controls whether it is shown.
            Label messaggio = new Label();
            messaggio.SetBinding(Label.TextProperty, "Messaggio");
            messaggio.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            messaggio.FontAttributes = FontAttributes.Bold;
            Grid.SetRow(messaggio, 0);
            Grid.SetColumn(messaggio, 0);
            Grid.SetColumnSpan(messaggio, 6);
            messaggio.HorizontalTextAlignment = TextAlignment.Center;
            messaggio.HorizontalOptions = LayoutOptions.FillAndExpand;
            messaggio.SetBinding(VisualElement.IsVisibleProperty, "Mostra");
            grid.Children.Add(messaggio);

            Label pettorale = new Label();
            pettorale.SetBinding(Label.TextProperty, "Pettorale");
            pettorale.FontAttributes = FontAttributes.Bold;
            pettorale.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            Grid.SetRow(pettorale, 0);
            Grid.SetColumn(pettorale, 0);
            pettorale.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.Children.Add(pettorale);

            Label nome = new Label();
            nome.SetBinding(Label.TextProperty, "Nome");
            nome.FontAttributes = FontAttributes.Bold;
            nome.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            nome.HorizontalOptions = LayoutOptions.FillAndExpand;
            Grid.SetRow(nome, 0);
            // Nome takes columns 1 to 4, between pettorale in column 0 and sesso in column 5.
            Grid.SetColumn(nome, 1);
            Grid.SetColumnSpan(nome, 4);
            grid.Children.Add(nome);

            Label sesso = new Label();
            sesso.SetBinding(Label.TextProperty, "Sesso");
            sesso.FontAttributes = FontAttributes.Bold;
            sesso.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            sesso.HorizontalTextAlignment = TextAlignment.Start;
            Grid.SetRow(sesso, 0);
            Grid.SetColumn(sesso, 5);
            Grid.SetColumnSpan(sesso, 1);
            sesso.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.Children.Add(sesso);

            // The second row begins here: nazionalita is right-aligned under sesso in column 5.
            Label nazionalita = new Label();
            nazionalita.SetBinding(Label.TextProperty, "Nazionalita");
            nazionalita.HorizontalTextAlignment = TextAlignment.End;
            nazionalita.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            Grid.SetRow(nazionalita, 1);
            Grid.SetColumn(nazionalita, 5);
            nazionalita.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.Children.Add(nazionalita);

            Label societa = new Label();
            societa.SetBinding(Label.TextProperty, "Societa");
            societa.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            societa.HorizontalTextAlignment = TextAlignment.Start;
            // Societa spans columns 2 to 4 of row 1 in the smallest named font. Columns 0 and 1 of
            // that row stay empty.
            Grid.SetRow(societa, 1);
            Grid.SetColumn(societa, 2);
            Grid.SetColumnSpan(societa, 3);
            grid.Children.Add(societa);

            // The nesting is grid inside stack, stack inside the padded ContentView, and that
            // ContentView becomes the cell's view.
            stackClick.Children.Add(grid);
            contentView.Content = stackClick;
            cell.View = contentView;
            return cell;
        }
    }
}
