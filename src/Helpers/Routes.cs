using Analitico.Views.Site;
using Analitico.Views.Site.Pages;
using Analitico.Views.Site.Pages.Rentals;
using Analitico.Views.Shared;

namespace Analitico.Helpers;

public static class Routes
{
    /// <summary>
    /// Called from the AppShell constructor. Each string here is the route name that Shell
    /// navigation resolves to the page type next to it.
    /// </summary>
    public static void Register()
    {
        // The AppShell and Login routes also act as the entry points that the app switches between
        // when the session starts or ends.
        Routing.RegisterRoute("AppShell", typeof(AppShell)); // Id = //MainPage
        Routing.RegisterRoute("Login", typeof(Login)); // Id = //Login
        Routing.RegisterRoute("Profile", typeof(Profile));
        Routing.RegisterRoute("Information", typeof(Information));
        Routing.RegisterRoute("Administracion", typeof(Administracion));
        Routing.RegisterRoute("Configuration", typeof(Configuration));
        Routing.RegisterRoute("AlertasSeleccion", typeof(AlertasSeleccion));
        Routing.RegisterRoute("AlertasAcciones", typeof(AlertasAcciones));
        Routing.RegisterRoute("Planificador", typeof(Planificador));
        Routing.RegisterRoute("AppHost", typeof(AppHost));

        // Alquileres
        Routing.RegisterRoute("AlquileresDralavel", typeof(AlquileresDralavel));
        Routing.RegisterRoute("AlquileresAnalitico1", typeof(AlquileresAnalitico1));
        Routing.RegisterRoute("AlquileresAnalitico2", typeof(AlquileresAnalitico2));
        Routing.RegisterRoute("AlquilerUnidad", typeof(AlquilerUnidad));
        Routing.RegisterRoute("AlquilerVincularUnidad", typeof(AlquilerVincularUnidad));
        Routing.RegisterRoute("AlquilerContrato", typeof(AlquilerContrato));
        Routing.RegisterRoute("AlquilerDetalles", typeof(AlquilerDetalles));

        Routing.RegisterRoute("NuevoCliente", typeof(NuevoCliente));
        Routing.RegisterRoute("CliActualizarDatos", typeof(CliActualizarDatos));
        Routing.RegisterRoute("CliBusquedaAvanzada", typeof(CliBusquedaAvanzada));

        Routing.RegisterRoute("PagosAlquiler", typeof(PagosAlquiler));
        Routing.RegisterRoute("PagosAlquilerSubView", typeof(PagosAlquilerSubView));
    }
}
