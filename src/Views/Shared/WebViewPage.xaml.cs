/*
 * Hosts a web view that opens an address given by each subclass, and keeps the back button inside
 * the browser history instead of leaving the page.
 */
using Analitico.Helpers;
using Analitico.Views.Site;
namespace Analitico.Views.Shared;

public partial class WebViewPage : ContentPage {
    
    private readonly string url;

    public WebViewPage(string url) {
        InitializeComponent();

        Title = "Navegador";

        this.url = url;

    }

    protected override bool OnBackButtonPressed() {
        // Back steps through history: it goes back if possible, else forward, else reloads the
        // current page.
        if (webview.CanGoBack)
            webview.GoBack();
        else if (webview.CanGoForward)
            webview.GoForward();
        else
            webview.Reload();

        // Always true, so the back button never pops this page.
        return true;
    }

    protected override async void OnAppearing() {
        base.OnAppearing();

        webview.Source = url;

        await Maui.SetRender(false, render, content, 500);
    }

    protected override void OnDisappearing() { 
        base.OnDisappearing();
    }

    private async void RefreshSite(object? sender, EventArgs e) {
        await Maui.SetRender(true, render, content, 500);

        webview.Reload();

        await Maui.SetRender(false, render, content, 500);
    }
}
