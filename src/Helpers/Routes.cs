/*
 * Maps route names to page types in the .NET MAUI Shell routing table, so pages can later be
 * opened by name through Shell navigation; the AppShell constructor calls Register, so the routes
 * exist before any such navigation.
 */
using Analitico.Views.Site;
using Analitico.Views.Site.Pages;
using Analitico.Views.Shared;

namespace Analitico.Helpers;

public static class Routes
{
    public static void Register()
    {
        Routing.RegisterRoute("AppShell", typeof(AppShell)); // Id = //MainPage
        Routing.RegisterRoute("Login", typeof(Views.Login.LoginPage)); // Id = //Login
        Routing.RegisterRoute("Profile", typeof(Profile));
        Routing.RegisterRoute("Information", typeof(Information));
        Routing.RegisterRoute("Administracion", typeof(Administracion));
        Routing.RegisterRoute("Configuration", typeof(Configuration));

        // Each navigator name maps to its own web-view page type, so the name used in navigation
        // decides which page class is created.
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
