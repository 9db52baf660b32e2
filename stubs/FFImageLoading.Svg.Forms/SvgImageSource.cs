// Stand-in for the FFImageLoading.Svg.Forms package, which NuGet does not serve here.
// SvgImageSource holds an SVG image's markup and SvgCachedImage is the view that shows one;
// drawing them is the renderer's part, so nothing here draws.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSource : ImageSource
    {
        public string Svg { get; private set; }

        public static SvgImageSource FromSvgString(string svg, int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true, Dictionary<string, string> replaceStringMap = null)
        {
            if (replaceStringMap != null)
                foreach (var pair in replaceStringMap)
                    svg = svg.Replace(pair.Key, pair.Value);
            return new SvgImageSource { Svg = svg };
        }
    }

    public class SvgCachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SvgCachedImage));

        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(SvgCachedImage), false);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }
    }
}
