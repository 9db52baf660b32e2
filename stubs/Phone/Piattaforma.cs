// Part of the phone stand-in (see Telefono.cs): what a phone platform gives Xamarin.Forms. One
// main loop with its own SynchronizationContext runs every callback, timer and await of the app;
// the platform services answer as an Android phone of 360 x 640 points would.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone;

/// <summary>
/// The app's main thread: a queue of callbacks and timers, run on the thread that made it.
/// </summary>
public class MainLoop : SynchronizationContext
{
    readonly object sync = new object();
    readonly Queue<(SendOrPostCallback callback, object state)> queue = new();
    readonly List<(DateTime due, TimeSpan interval, Func<bool> callback)> timers = new();
    readonly Thread thread = Thread.CurrentThread;
    int operations;

    public List<Exception> Errors { get; } = new();

    public bool IsMainThread => Thread.CurrentThread == thread;

    public override void Post(SendOrPostCallback d, object state)
    {
        lock (sync)
        {
            queue.Enqueue((d, state));
            Monitor.PulseAll(sync);
        }
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (IsMainThread)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Post(s => { try { d(s); } finally { done.Set(); } }, state);
        done.Wait();
    }

    public override SynchronizationContext CreateCopy()
    {
        return this;
    }

    // Every async void method of the app counts here from its start to its end.
    public override void OperationStarted()
    {
        Interlocked.Increment(ref operations);
    }

    public override void OperationCompleted()
    {
        lock (sync)
        {
            operations--;
            Monitor.PulseAll(sync);
        }
    }

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        lock (sync)
        {
            timers.Add((DateTime.UtcNow + interval, interval, callback));
            Monitor.PulseAll(sync);
        }
    }

    /// <summary>
    /// Runs the queue and the timers until nothing is queued and no async method of the app is
    /// still running, or the time is up. Timers that keep repeating do not hold it.
    /// </summary>
    public void RunUntilSettled(TimeSpan most)
    {
        var end = DateTime.UtcNow + most;
        while (true)
        {
            (SendOrPostCallback callback, object state) item = default;
            bool found;
            lock (sync)
            {
                var due = timers.FindIndex(t => t.due <= DateTime.UtcNow);
                if (due >= 0)
                {
                    var timer = timers[due];
                    timers.RemoveAt(due);
                    item = (_ => { if (timer.callback()) StartTimer(timer.interval, timer.callback); }, null);
                    found = true;
                }
                else
                    found = queue.TryDequeue(out item);
                if (!found)
                {
                    if (operations <= 0 || DateTime.UtcNow >= end)
                        return;
                    var wait = timers.Count == 0 ? TimeSpan.FromMilliseconds(50) : timers.Min(t => t.due) - DateTime.UtcNow;
                    Monitor.Wait(sync, wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                    continue;
                }
            }
            Run(item.callback, item.state);
        }
    }

    void Run(SendOrPostCallback callback, object state)
    {
        try
        {
            callback(state);
        }
        catch (Exception e)
        {
            // On a phone this would close the app; here it is told and the loop goes on.
            Errors.Add(e);
            Console.Error.WriteLine("app error: " + e);
        }
    }
}

class PlatformServices : IPlatformServices
{
    readonly MainLoop loop;

    public PlatformServices(MainLoop loop)
    {
        this.loop = loop;
    }

    public bool IsInvokeRequired => !loop.IsMainThread;

    public string RuntimePlatform => Device.Android;

    public OSAppTheme RequestedTheme => OSAppTheme.Light;

    public void BeginInvokeOnMainThread(Action action)
    {
        loop.Post(_ => action(), null);
    }

    public Ticker CreateTicker()
    {
        return new PhoneTicker(loop);
    }

    public Assembly[] GetAssemblies()
    {
        return AppDomain.CurrentDomain.GetAssemblies();
    }

    public string GetHash(string input)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    }

    public string GetMD5Hash(string input)
    {
        return GetHash(input);
    }

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
    {
        switch (size)
        {
            case NamedSize.Micro: return 10;
            case NamedSize.Small: case NamedSize.Caption: return 12;
            case NamedSize.Medium: return 16;
            case NamedSize.Large: return 20;
            case NamedSize.Title: return 22;
            case NamedSize.Header: return 24;
            case NamedSize.Subtitle: return 18;
            default: return 14;
        }
    }

    public Color GetNamedColor(string name)
    {
        return Color.Default;
    }

    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
    {
        return new HttpClient().GetStreamAsync(uri, cancellationToken);
    }

    public IIsolatedStorageFile GetUserStoreForApplication()
    {
        return new AppStorage();
    }

    public void OpenUriAction(Uri uri)
    {
        Console.WriteLine("open: " + uri);
    }

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        loop.StartTimer(interval, callback);
    }

    public void QuitApplication()
    {
        Environment.Exit(0);
    }

    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
    {
        return new SizeRequest(new Size(0, 0));
    }
}

/// <summary>
/// The app's own files, in a folder of the phone stand-in.
/// </summary>
class AppStorage : IIsolatedStorageFile
{
    static readonly string root = Path.Combine(AppContext.BaseDirectory, "storage");

    public Task CreateDirectoryAsync(string path)
    {
        Directory.CreateDirectory(Path.Combine(root, path));
        return Task.CompletedTask;
    }

    public Task<bool> GetDirectoryExistsAsync(string path)
    {
        return Task.FromResult(Directory.Exists(Path.Combine(root, path)));
    }

    public Task<bool> GetFileExistsAsync(string path)
    {
        return Task.FromResult(File.Exists(Path.Combine(root, path)));
    }

    public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
    {
        return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(root, path))));
    }

    public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
    {
        return OpenFileAsync(path, mode, access, FileShare.Read);
    }

    public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
    {
        return Task.FromResult<Stream>(new FileStream(Path.Combine(root, path), mode, access, share));
    }
}

/// <summary>
/// Drives the animations: a signal every 16 ms on the main loop while it is enabled.
/// </summary>
class PhoneTicker : Ticker
{
    readonly MainLoop loop;
    int generation;

    public PhoneTicker(MainLoop loop)
    {
        this.loop = loop;
    }

    protected override void EnableTimer()
    {
        var mine = ++generation;
        loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
        {
            if (mine != generation)
                return false;
            SendSignals();
            return mine == generation;
        });
    }

    protected override void DisableTimer()
    {
        generation++;
    }
}

class PhoneDeviceInfo : DeviceInfo
{
    public override Size PixelScreenSize => new Size(1080, 1920);

    public override Size ScaledScreenSize => new Size(360, 640);

    public override double ScalingFactor => 3;
}

class SystemResources : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources()
    {
        return new ResourceDictionary();
    }
}
