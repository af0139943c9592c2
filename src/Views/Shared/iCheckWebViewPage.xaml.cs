/*
 * Opens the shared browser page at one fixed web address.
 */
namespace Analitico.Views.Shared;

public class iCheckWebViewPage : WebViewPage {
    public iCheckWebViewPage() : base("https://attendance.example") { }
}
