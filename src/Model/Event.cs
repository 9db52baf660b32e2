/*
 * Holds one event's display data as text fields plus two image slots: a Xamarin.Forms ImageSource
 * and an SvgImageSource for SVG artwork.
 */
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace calvitix.Model
{
    public class Event
    {
        public Event()
        {
        }

        public string Nome { get; set; }
        public string Distanza { get; set; }
        public string Evento { get; set; }
        public string Data { get; set; }
        public ImageSource Image { get; set; }
        public string Localita { get; set; }
        public string Status { get; set; }
        public SvgImageSource SvgSource { get; set; }

        /// <summary>
        /// Because the setter is private, only code inside Event can replace this shared static
        /// list.
        /// </summary>
        public static IList<Event> All { get; private set; }
    }
}
