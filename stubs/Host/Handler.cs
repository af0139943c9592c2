// Part of the platform stand-in: the handler the platform gives a window, a page, an entry or a web
// view. It draws nothing; it keeps the focus of entries and the history of web views.
namespace Analitico.Host;

public sealed class Handler(IMauiContext context) : IViewHandler
{
    static Handler focused;
    readonly List<string> history = new();
    int current = -1;

    public IMauiContext MauiContext { get; private set; } = context;
    public IElement VirtualView { get; private set; }
    IView IViewHandler.VirtualView => VirtualView as IView;
    public object PlatformView => null;
    public bool HasContainer { get; set; }
    public object ContainerView => null;
    public int Loads { get; private set; }
    public string Address => current >= 0 ? history[current] : null;

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view)
    {
        VirtualView = view;
        UpdateValue(nameof(WebView.Source));
    }
    public void DisconnectHandler() => VirtualView = null;
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }

    public void UpdateValue(string property)
    {
        if (property == nameof(WebView.Source) && VirtualView is WebView { Source: UrlWebViewSource source })
            Visit(source.Url);
    }

    /// <summary>
    /// The web view goes to an address, as when the user follows a link on its page.
    /// </summary>
    public void Visit(string url)
    {
        if (url == Address)
        {
            Loads++;
            return;
        }
        history.RemoveRange(current + 1, history.Count - current - 1);
        history.Add(url);
        current++;
        Loaded();
    }

    void Loaded()
    {
        Loads = 1;
        var webView = (IWebView)VirtualView;
        webView.CanGoBack = current > 0;
        webView.CanGoForward = current < history.Count - 1;
    }

    public void Invoke(string command, object args)
    {
        switch (command)
        {
            case nameof(IView.Focus):
                if (focused != null && focused != this && focused.VirtualView is IView other)
                    other.IsFocused = false;
                focused = this;
                ((IView)VirtualView).IsFocused = true;
                (args as FocusRequest)?.TrySetResult(true);
                break;
            case nameof(IView.Unfocus):
                ((IView)VirtualView).IsFocused = false;
                break;
            case nameof(IWebView.GoBack):
                current--;
                Loaded();
                break;
            case nameof(IWebView.GoForward):
                current++;
                Loaded();
                break;
            case nameof(IWebView.Reload):
                Loads++;
                break;
        }
    }
}
