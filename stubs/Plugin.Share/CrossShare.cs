// Stand-in for the Plugin.Share package, which NuGet does not serve here: the device's share
// sheet. It writes the message's title, text and link to standard output.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }

    public class ShareImplementation
    {
        public Task<bool> Share(ShareMessage message)
        {
            Console.WriteLine("share: " + message.Title + "\n" + message.Text + "\n" + message.Url);
            return Task.FromResult(true);
        }
    }
}
