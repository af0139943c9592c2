/*
 * A map page that shows only the company's location, with no device location.
 */
namespace Analitico.Views.Shared;

public class VeldadexMapViewPage : MapViewPage {
    public VeldadexMapViewPage() : base(true, false) { }
}
