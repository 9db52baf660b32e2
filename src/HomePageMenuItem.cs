/*
 * Holds one menu entry's id, title, icon, page and target page type, with the type defaulting to
 * HomePageDetail.
 */
using System;
using Xamarin.Forms;

namespace calvitix
{
    public class HomePageMenuItem
    {
        public HomePageMenuItem()
        {
            TargetType = typeof(HomePageDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }

        public string Icon { get; set; }
        public Page Pagina { get; set; }
        public Type TargetType { get; set; }
    }
}
