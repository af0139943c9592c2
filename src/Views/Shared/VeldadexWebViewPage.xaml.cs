/*
 * Opens the shared browser page at one fixed web address.
 */
namespace Analitico.Views.Shared;

public class VeldadexWebViewPage : WebViewPage {
    public VeldadexWebViewPage() : base("https://vendor.example") { }
}
