// Stand-in for the Plugin.Multilingual package, which NuGet does not serve here. It holds the
// culture that the app picks for its texts, starting from the device's own.
using System.Globalization;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static MultilingualImplementation Current { get; } = new MultilingualImplementation();
    }

    public class MultilingualImplementation
    {
        public CultureInfo DeviceCultureInfo { get; } = CultureInfo.CurrentUICulture;

        public CultureInfo CurrentCultureInfo { get; set; } = CultureInfo.CurrentUICulture;
    }
}
