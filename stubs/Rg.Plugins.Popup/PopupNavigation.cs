// Stand-in for the Rg.Plugins.Popup package, which NuGet does not serve here. A popup is a page
// shown above all the application's pages: this keeps the stack of open popups, and the host (the
// phone stand-in) shows the top one. Its animations are only held: playing them is the renderer's part.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }

        protected virtual Task OnAppearingAnimationEndAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnDisappearingAnimationBeginAsync()
        {
            return Task.CompletedTask;
        }

        internal Task AppearingAnimationEnd()
        {
            return OnAppearingAnimationEndAsync();
        }

        internal Task DisappearingAnimationBegin()
        {
            return OnDisappearingAnimationBeginAsync();
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            stack.Add(page);
            // A popup belongs to the application, so its own Navigation reaches the app's pages.
            page.Parent = Application.Current;
            page.NavigationProxy.Inner = Application.Current.NavigationProxy;
            if (animate)
                await page.AppearingAnimationEnd();
        }

        public async Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                return;
            var page = stack[stack.Count - 1];
            if (animate)
                await page.DisappearingAnimationBegin();
            stack.Remove(page);
            page.Parent = null;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // The app imports this namespace but calls none of its members.
    public static class NavigationExtension
    {
    }
}
