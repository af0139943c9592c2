/*
 * Opens the shared browser page at one fixed web address.
 */
namespace Analitico.Views.Shared;

public class iGestionWebViewPage : WebViewPage {
    public iGestionWebViewPage() : base("https://management.example") { }
}
