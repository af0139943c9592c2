/*
 * A map page that shows only the device's current location, with no company.
 */
namespace Analitico.Views.Shared;

public class UserMapViewPage : MapViewPage {
    public UserMapViewPage() : base(false, true) {}
}
