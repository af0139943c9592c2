/*
 * A map page that shows both the company's location and the device's location.
 */
namespace Analitico.Views.Shared;

public class CombinedMapViewPage : MapViewPage {
    public CombinedMapViewPage() : base(true, true) { }
}
