// Stand-in for the FFImageLoading.Forms package, which NuGet does not serve here: its converter
// from an image's address or file name to an image source.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text ? (ImageSource)text : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
