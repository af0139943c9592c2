using Analitico.Views.Shared;

using Microsoft.Maui.Controls;
using Microsoft.Maui;

namespace Analitico.Helpers
{
    internal static class Routes
    {
        internal static void Register()
        {
            Routing.RegisterRoute("OSNavigator", typeof(VeldadexWebViewPage));

            Routing.RegisterRoute("iGNavigator", typeof(iGestionWebViewPage));

            Routing.RegisterRoute("iCNavigator", typeof(iCheckWebViewPage));

            Routing.RegisterRoute("AppICNavigator", typeof(AppiCheckWebViewPage));

            Routing.RegisterRoute("iSNavigator", typeof(iSignWebViewPage));

            Routing.RegisterRoute("VeldadexMapView", typeof(VeldadexMapViewPage));

            Routing.RegisterRoute("UserMapView", typeof(UserMapViewPage));
            Routing.RegisterRoute("CombinedMapView", typeof(CombinedMapViewPage));

        }
    }
}
