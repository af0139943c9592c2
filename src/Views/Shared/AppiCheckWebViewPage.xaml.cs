/*
 * Opens the shared browser page at one fixed web address.
 */
namespace Analitico.Views.Shared;

public class AppiCheckWebViewPage : WebViewPage {
    public AppiCheckWebViewPage() : base("https://app.attendance.example") { }
}
