/*
 * A ListView subclass whose parameterless constructor picks a caching strategy by platform, next
 * to an empty ViewCell subclass.
 */
using Xamarin.Forms;

namespace calvitix.CustomRenders
{
    class CustomListView : ListView
    {
        /// <summary>
        /// On Android, cells are recycled along with their data templates. On other platforms, each
        /// cell element is kept.
        /// </summary>
        public CustomListView() : this(Device.RuntimePlatform == Device.Android ? ListViewCachingStrategy.RecycleElementAndDataTemplate : ListViewCachingStrategy.RetainElement)
        {
        }

        public CustomListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }

    class CustomCell : ViewCell
    {
        public CustomCell()
        {
        }
    }
}
