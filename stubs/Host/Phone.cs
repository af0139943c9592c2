// Part of the platform stand-in: does what Android does for the app and no more. It gives the
// device services the app reads (app version, device, app data folder, clipboard, location), starts
// the app through its own MauiProgram.CreateMauiApp(), creates its window as the platform does,
// makes the Shell's current page after each navigation, gives each appearing page a handler, keeps
// the alerts the app shows until they are answered, and turns the user's touches into the events
// the controls would get from the screen.
using System.Reflection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace Analitico.Host;

public sealed partial class Phone
{
    public static readonly UiLoop Ui = new();
    public static Phone Current { get; private set; }

    public Application App { get; private set; }
    public Window Window { get; private set; }
    public AlertArguments Alert { get; private set; }
    public string ClipboardText { get; set; }
    public Location Location { get; set; }
    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(120);
    MauiContext context;

    static Phone()
    {
        // A device has its local application data folder; the app's logs go there.
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
        DispatcherProvider.SetCurrent(Ui);
        var services = new Services();
        DependencyService.RegisterSingleton<IFontNamedSizeService>(services);
        SetInternal(typeof(AppInfo), "SetCurrent", services);
        SetInternal(typeof(DeviceInfo), "SetCurrent", services);
        SetInternal(typeof(FileSystem), "SetCurrent", services);
        SetInternal(typeof(Clipboard), "SetDefault", services);
        SetInternal(typeof(Geolocation), "SetDefault", services);
    }

    static void SetInternal(Type type, string method, object value) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, new[] { value });

    /// <summary>
    /// Starts the app as Android does: the app from MauiProgram, then its window.
    /// </summary>
    public Phone()
    {
        Current = this;
        Ui.StopTimers();
        Ui.Invoke(() =>
        {
            var mauiApp = MauiProgram.CreateMauiApp();
            var subscriptionType = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription");
            var subscription = DispatchProxy.Create(subscriptionType, typeof(AlertSubscription));
            ((AlertSubscription)subscription).Phone = this;
            context = new MauiContext(new ServiceProvider(mauiApp.Services, subscriptionType, subscription));

            App = (Application)mauiApp.Services.GetRequiredService<IApplication>();
            App.PageAppearing += (_, page) => Attach(page, context);
            Window = (Window)((IApplication)App).CreateWindow(new ActivationState(context));
            Window.Handler = new Handler(context);
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();
            // The window subscribes to the alerts once its page has a handler under its own.
            Window.Page.Handler = new Handler(context);
            Window.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Window.Page))
                    WatchShell();
            };
            WatchShell();
        });
        Settle();
    }

    /// <summary>
    /// Waits until the app is idle or waits for the user to answer an alert.
    /// </summary>
    public void Settle() => Ui.WaitIdle(() => Alert != null, Render, Timeout);

    /// <summary>
    /// What the platform does once the app is idle: makes the Shell's current page, and attaches the
    /// map views of the page on the screen. Tells whether it did anything.
    /// </summary>
    bool Render()
    {
        if (Window.Page is Shell shell && shell.CurrentPage == null)
            return CreateShellContent(shell);
        var maps = Page == null ? new() : Descendants(Page).OfType<Microsoft.Maui.Controls.Maps.Map>().Where(m => m.Handler == null).ToList();
        foreach (var map in maps)
            map.Handler = new Handler(context);
        return maps.Count > 0;
    }

    /// <summary>
    /// The page on the screen: the top of the Shell's stack, or the window's page.
    /// </summary>
    public Page Page => Window.Page is Shell shell ? shell.CurrentPage : Window.Page;

    public Shell Shell => Window.Page as Shell;

    /// <summary>
    /// A Shell's pages are made by the platform: the current one when the Shell is shown, and after
    /// each navigation once the app is idle (Render).
    /// </summary>
    void WatchShell()
    {
        if (Window.Page is Shell shell)
        {
            shell.Handler ??= new Handler(context);
            CreateShellContent(shell);
        }
    }

    static bool CreateShellContent(Shell shell)
    {
        if (shell.CurrentItem?.CurrentItem?.CurrentItem is not IShellContentController content)
            return false;
        content.GetOrCreateContent();
        return true;
    }

    /// <summary>
    /// Gives an appearing page, and the entries and web views on it, a handler as the platform does.
    /// </summary>
    static void Attach(Page page, IMauiContext context)
    {
        page.Handler ??= new Handler(context);
        foreach (var view in Descendants(page).OfType<View>().Where(v => v is Entry || v is WebView))
            view.Handler ??= new Handler(context);
    }

    /// <summary>
    /// The views of an element; with visibleOnly, those of hidden views left out.
    /// </summary>
    public static IEnumerable<Element> Descendants(Element element, bool visibleOnly = false)
    {
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
        {
            if (visibleOnly && child is VisualElement { IsVisible: false })
                continue;
            yield return child;
            foreach (var grandChild in Descendants(child, visibleOnly))
                yield return grandChild;
        }
    }

    /// <summary>
    /// Answers the alert on the screen with one of its buttons.
    /// </summary>
    public void Answer(string button)
    {
        var alert = Alert ?? throw new InvalidOperationException("No alert is shown");
        Alert = null;
        Ui.Invoke(() => alert.SetResult(string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase)));
    }

    public class AlertSubscription : DispatchProxy
    {
        internal Phone Phone;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name == "OnAlertRequested")
                Phone.Alert = (AlertArguments)args[1];
            return null;
        }
    }

    sealed class ServiceProvider(IServiceProvider services, Type subscriptionType, object subscription) : IServiceProvider
    {
        public object GetService(Type serviceType) => serviceType == subscriptionType ? subscription : services.GetService(serviceType);
    }
}
