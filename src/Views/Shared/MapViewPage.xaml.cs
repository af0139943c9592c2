/*
 * Shows a map page that can mark a company's location, the device's current location, or both, as
 * chosen by two constructor flags. OnAppearing loads the company when it is enabled and draws its
 * pin and circle. The map's Loaded handler gets the device location and draws it, then centers the
 * map. When both points exist, it asks for an online route and falls back to offline drawing. The
 * company field is written by OnAppearing and read by the Loaded handler.
 */
using Analitico.Constants;
using Analitico.Extensions;
using Analitico.Helpers;
using Analitico.Models;
using Analitico.Views.Site;
using Microsoft.Maui.Devices.Sensors;
using Page = Microsoft.Maui.Controls.Page;

namespace Analitico.Views.Shared;

public partial class MapViewPage : ContentPage {
    
    private readonly bool showEmpresa;
    private readonly bool showLocation;
    /// <summary>
    /// Radius passed to AddCircle around each drawn pin.
    /// </summary>
    private const double pinRadius = 1000;
    /// <summary>
    /// Padding added to the point-to-point distance when framing two points; also the radius used
    /// when only one point, or none, is known.
    /// </summary>
    private const double centerRadius = 5000;
    private Companies? company;

    public MapViewPage(bool showEmpresa, bool showLocation) {
        InitializeComponent();

        Title = "Ubicacion";

        this.showEmpresa = showEmpresa;
        this.showLocation = showLocation;

        // Location, centering and routing wait for the map's Loaded event rather than running in
        // OnAppearing.
        map.Loaded += OnMapLoaded;
    }

    /// <summary>
    /// Disable back button
    /// </summary>
    protected override bool OnBackButtonPressed() {
        // Returning true marks the press as handled, so the page is not popped.
        return true;
    }

    protected override async void OnAppearing() {
        base.OnAppearing();
        // GetEmpresa is awaited only when the company is to be shown; otherwise company stays
        // null, which the Loaded handler treats as having no company.
        company = showEmpresa ? await AppShell.GetEmpresa(false) : null;

        await map.SetupMap();

        if (showEmpresa && company is not null) {
            map.AddPin(company.Company, company.Latitude, company.Longitude, Microsoft.Maui.Controls.Maps.PinType.Place);
            map.AddCircle(pinRadius, company.Latitude, company.Longitude, "#882260eb", 5, "#88076dff");
        }
    }

    protected override void OnDisappearing() {
        base.OnDisappearing();
        map.Loaded -= OnMapLoaded;
    }

    private async void OnMapLoaded(object? sender, EventArgs e) {
        Location? currentLocation = null;

        // Location is requested only when showLocation is set; a null result leaves
        // currentLocation null and falls to the company or default branches below.
        if (showLocation) {
            currentLocation = await Maps.GeoLocation(GeolocationAccuracy.Default);
            if (currentLocation != null) {
                map.AddPin("Mi ubicacion", currentLocation.Latitude, currentLocation.Longitude, Microsoft.Maui.Controls.Maps.PinType.SearchResult);
                map.AddCircle(pinRadius, currentLocation.Latitude, currentLocation.Longitude, "#88FF0000", 5, "#88FFC0CB");
            }
        }

        if (currentLocation != null) {
            if (company != null) {
                Location middleCoordinate = Maps.GetMidpoint(currentLocation.Latitude, currentLocation.Longitude, company.Latitude, company.Longitude);
                double distance = Maps.GetDistanceInMeters(currentLocation.Latitude, currentLocation.Longitude, company.Latitude, company.Longitude);

                // Centers on the midpoint with the full distance plus centerRadius, e.g. points
                // 3000 m apart give 8000, so both pins fit with a margin.
                map.Center(1, distance + centerRadius, middleCoordinate.Latitude, middleCoordinate.Longitude);

                var routes = await map.GetOnlineRoutePaths(currentLocation.Latitude, currentLocation.Longitude, company.Latitude, company.Longitude);
                // An online route is drawn only when it holds at least one location; a null or
                // empty list falls through to the offline drawing.
                if (routes.locations != null && routes.locations.Count() > 0) {
                    // The label reports this duration unconverted, as seconds.
                    int timeOfTrip = routes.duration;
                    map.ShowRouteOnMap(routes.locations);

                    Label timeOfTripLabel = new() {
                        Text = $"El viaje durara aproximadamente {timeOfTrip} segundos",
                        TextColor = Colors.Black,
                        BackgroundColor = Colors.Transparent,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        Margin = new Thickness(50),
                        Padding = new Thickness(10),
                        MaximumHeightRequest = 100,
                        MaximumWidthRequest = 250,
                    };
                    (Content as Grid)?.Add(timeOfTripLabel);
                } else {
                    map.ShowRouteOnMapOffline(currentLocation.Latitude, currentLocation.Longitude, company.Latitude, company.Longitude);
                }

            } else {
                map.Center(1, centerRadius, currentLocation.Latitude, currentLocation.Longitude);
            }
        } else if (company != null) {
            map.Center(1, centerRadius, company.Latitude, company.Longitude);
        } else {
            // With neither point known, the map centers on fixed coordinates from AppConstants.
            map.Center(1, centerRadius, AppConstants.bs_as_latitude, AppConstants.bs_as_longitude);
        }

        // Runs only after all pins, circles, centering and route drawing have finished.
        await Maui.SetRender(false, render, map, 500);
    }
}
