/*
 * Opens the shared browser page at one fixed web address.
 */
namespace Analitico.Views.Shared;

public class iSignWebViewPage : WebViewPage {
    public iSignWebViewPage() : base("https://people.attendance.example") { }
}
