/*
 * Adds extension methods to the MAUI map control, which is written out in full because this
 * class's own name, Map, would otherwise be resolved. SetupMap checks the map permission, resets
 * the map's look and interaction, and may clear pins and shapes; AddPin, AddCircle and Center then
 * place markers and move the view. GetOnlineRoutePaths asks the directions service for a route and
 * returns its step points with a total duration, which ShowRouteOnMap draws as a polyline.
 * ShowRouteOnMapOffline draws a straight line between two points without any request.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using Analitico.Helpers;
using System.Collections.Generic;
using static Analitico.Models.MapRoutes;
using Newtonsoft.Json;
using Analitico.Constants;
using System.Linq;

namespace Analitico.Extensions
{
    /** 
     * Extenciones a la clase map para que sea mas facil modificar el mapa con datos de gps
     * */
    internal static class Map
    {
        /// <summary>
        /// Settear los parámetros de la configuración del mapa
        /// </summary>
        /// <param name="mapView">mapa original</param>
        /// <param name="clearsPins">Limpia el mapa de marcadores automáticamente</param>
        /// <param name="clearElements">Limpia el mapa de elementos gráficos automáticamente</param>
        /// <returns></returns>
        internal static async Task SetupMap(this Microsoft.Maui.Controls.Maps.Map mapView, bool clearsPins = true, bool clearElements = true)
        {
            // Awaited before any property is changed, so an exception from the check leaves the
            // map untouched.
            await Analitico.Helpers.Permission.CheckPermission<Microsoft.Maui.ApplicationModel.Permissions.Maps>();
            mapView.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand;
            mapView.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand;
            mapView.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
            mapView.IsScrollEnabled = true;
            // The user's own position is not drawn.
            mapView.IsShowingUser = false;
            mapView.IsTrafficEnabled = false;
            mapView.IsZoomEnabled = true;
            mapView.IsVisible = true;
            mapView.MapType = Microsoft.Maui.Maps.MapType.Street;
            mapView.Margin = 0;
            mapView.MinimumHeightRequest = 200;
            mapView.MinimumWidthRequest = 200;

            // Both flags default to true, so a bare call yields an empty map; pass false to keep
            // earlier pins or shapes.
            if (clearsPins)
            {
                mapView.Pins.Clear();
            }
            if (clearElements)
            {
                mapView.MapElements.Clear();
            }
        }

        /// <summary>
        /// Agrega un pin al mapa
        /// </summary>
        /// <param name="mapView">mapa</param>
        /// <param name="label">el texto del pin</param>
        /// <param name="latitude">latitud</param>
        /// <param name="longitude">longitud</param>
        /// <param name="pinType">tipo de pin</param>
        internal static void AddPin(this Microsoft.Maui.Controls.Maps.Map mapView, string label, double latitude, double longitude, PinType pinType)
        {
            Microsoft.Maui.Controls.Maps.Pin pin = new Microsoft.Maui.Controls.Maps.Pin
            {
                Location = new Location(latitude, longitude),
                Label = label,
                Type = pinType,
            };

            mapView.Pins.Add(pin);
        }

        /// <summary>
        /// Agrega un círculo al mapa
        /// </summary>
        /// <param name="mapView">mapa</param>
        /// <param name="displayRadioMeters">radio del circulo en metros</param>
        /// <param name="latitude">latitud</param>
        /// <param name="longitude">longitud</param>
        /// <param name="strokeColor">color del borde del shape</param>
        /// <param name="strokeWidth">ancho del borde</param>
        /// <param name="fillColor">color del fondo del shape</param>
        internal static void AddCircle(this Microsoft.Maui.Controls.Maps.Map mapView, double displayRadioMeters, double latitude, double longitude, string strokeColor = "#88FF0000", float strokeWidth = 5, string fillColor = "#88FFC0CB")
        {
            // The eight-digit hex colors are ARGB: "#88FF0000" is red with alpha 0x88, about 53%
            // opaque.
            Circle circle = new Circle
            {
                Center = new Location(latitude, longitude),
                Radius = Distance.FromMeters(displayRadioMeters),
                StrokeColor = Color.FromHex(strokeColor),
                StrokeWidth = strokeWidth,
                FillColor = Color.FromHex(fillColor)
            };
            mapView.MapElements.Add(circle);
        }

        /// <summary>
        /// Hace un centrado del mapa de acuerdo a las coordenadas dadas con el zoom y el radio
        /// </summary>
        /// <param name="mapView">mapa</param>
        /// <param name="zoom">zoom</param>
        /// <param name="displayRadioMeters">radio</param>
        /// <param name="latitude">latitud</param>
        /// <param name="longitude">longitud</param>
        internal static void Center(this Microsoft.Maui.Controls.Maps.Map mapView, double zoom, double displayRadioMeters, double latitude, double longitude)
        {
            // WithZoom divides the span by the zoom factor, so a 1000 m radius with zoom 2 shows
            // about 500 m around the center, and zoom 1 keeps the radius as given.
            mapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(latitude, longitude), Distance.FromMeters(displayRadioMeters)).WithZoom(zoom));
        }

        internal static async Task <(List<Location> locations, int duration)> GetOnlineRoutePaths(this Microsoft.Maui.Controls.Maps.Map mapView, double latitud_origen, double longitud_origen, double latitud_destino, double longitud_destino)
        {
            // The path is appended straight after the base address, so google_maps_api_url must
            // end with a slash.
            string url = $"{AppConstants.google_maps_api_url}maps/api/directions/json?origin={latitud_origen},{longitud_origen}&destination={latitud_destino},{longitud_destino}&key={AppConstants.google_maps_api_key}";
            using (var client = new System.Net.Http.HttpClient())
            {
                // GetStringAsync throws on a non-success status, so HTTP failures reach the caller
                // as exceptions rather than as (null, 0).
                var json = await client.GetStringAsync(url);
                if (json == null) { return (null, 0); }

                var response = JsonConvert.DeserializeObject<GoogleDirectionsResponse>(json);
                // Every empty case returns (null, 0), so callers must test locations for null
                // before drawing.
                if ((response == null) || (response.Routes == null) || (response.Routes.Count() == 0)) { return (null, 0); }

                // Points come only from the first route.
                var route = response.Routes.First();
                if ((route == null) || (route.Legs == null) || (route.Legs.Count() == 0)) { return (null, 0); }

                List<Location> locations = new List<Location>();
                foreach (MapLeg leg in route.Legs)
                {
                    if (leg.Steps != null)
                    {
                        foreach (MapStep step in leg.Steps)
                        {
                            if ((step != null) && (step.Start_Location != null) && (step.End_Location != null))
                            {
                                // Each step adds its start and then its end, so a route of two
                                // steps yields four points, in step order.
                                locations.Add(new Location(step.Start_Location.Lat, step.Start_Location.Lng));
                                locations.Add(new Location(step.End_Location.Lat, step.End_Location.Lng));
                            }
                        }
                    }
                }

                // The list is never null at this point; it is empty only when no step carried both
                // locations.
                if ((locations == null) || (locations.Count() == 0)) { return (null, 0); }
                // Durations are summed over every route, leg and step of the response, and the
                // service reports them in seconds, so steps of 120 and 45 give 165.
                int totalDuration = response.Routes.SelectMany(r => r.Legs).SelectMany(leg => leg.Steps).Select(step => step.Duration.Value).ToArray().Sum();
                return (locations, totalDuration);
            }
        }

        /// <summary>
        /// Null entries are skipped, but the list itself must not be null, since foreach over null
        /// throws; check the result of GetOnlineRoutePaths first.
        /// </summary>
        internal static void ShowRouteOnMap(this Microsoft.Maui.Controls.Maps.Map mapView, List<Location> locations, string strokeColor = "#88FF0000", float strokeWidth = 5)
        {
            Polyline polyline = new Polyline
            {
                StrokeColor = Color.FromHex(strokeColor),
                StrokeWidth = strokeWidth,
            };
            foreach (Location location in locations)
            {
                if (location != null)
                {
                    polyline.Geopath.Add(location);
                }
            }
            mapView.MapElements.Add(polyline);
        }

        /// <summary>
        /// Draws one straight segment from origin to destination, with no request and no duration.
        /// </summary>
        internal static void ShowRouteOnMapOffline(this Microsoft.Maui.Controls.Maps.Map mapView, double latitud_origen, double longitud_origen, double latitud_destino, double longitud_destino, string strokeColor = "#88FF0000", float strokeWidth = 5)
        {
            Polyline polyline = new Polyline
            {
                StrokeColor = Color.FromHex(strokeColor),
                StrokeWidth = strokeWidth,
            };

            polyline.Geopath.Add(new Location(latitud_origen, longitud_origen));
            polyline.Geopath.Add(new Location(latitud_destino, longitud_destino));
            
            mapView.MapElements.Add(polyline);
        }

    }
}
