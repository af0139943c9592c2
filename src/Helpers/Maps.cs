/*
 * Provides location functions: GeoLocation requests location permission and reads the device
 * position, falling back to the last known one, while the others do coordinate arithmetic.
 * GeoLocation logs its failures and returns null, so callers receive a null Location on any error.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using System;
using System.Threading.Tasks;

namespace Analitico.Helpers
{
    public static class Maps
    {
        internal static async Task<Location> GeoLocation(GeolocationAccuracy geolocationAccuracy)
        {
            await Permission.CheckPermission<Permissions.LocationWhenInUse>();

            try
            {
                Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(geolocationAccuracy));
                if (location != null)
                {
                    return location;
                }
                // The last known location can also be null, and it is returned as it is.
                Log.WriteLog($"Al geolocalizar: no se pudo obtener una ubicación precisa, buscando la Ultima Obtenida", true, false);
                return await Geolocation.GetLastKnownLocationAsync();
            }

            // Unable to get location
            catch (FeatureNotSupportedException e)
            {
                Log.WriteLog($"Al geolocalizar: no soportada{Environment.NewLine}{e.Message}", true, false);
                return null;
            }
            catch (FeatureNotEnabledException e)
            {
                Log.WriteLog($"Al geolocalizar: no habilitada{Environment.NewLine}{e.Message}", true, false);
                return null;
            }
            catch (PermissionException e)
            {
                Log.WriteLog($"Al geolocalizar: faltan permisos{Environment.NewLine}{e.Message}", true, false);
                return null;
            }
            catch (Exception e)
            {
                // Unable to get location
                Log.WriteLog($"Al geolocalizar: no controlado{Environment.NewLine}{e.Message}", true, false);
                return null;
            }
        }

        /// <summary>
        /// Convert.ToString follows the current culture, so a comma decimal separator is replaced
        /// with a dot: -34,6 and -58,4 become "-34.6, -58.4".
        /// </summary>
        internal static string GetCoordinatesString(double latitud, double longitud)
        {
            return string.Format("{0}, {1}",
                Convert.ToString(latitud).Replace(",", "."),
                Convert.ToString(longitud).Replace(",", "."));
        }

        /// <summary>
        /// CalculateDistance returns kilometres, so the result is scaled to metres: 1.25 km returns
        /// 1250.
        /// </summary>
        internal static double GetDistanceInMeters(double latitud_origen, double longitud_origen, double latitud_destino, double longitud_destino)
        {
            Location origin = new Location(latitud_origen, longitud_origen);
            Location destination = new Location(latitud_destino, longitud_destino);
            double distance = Location.CalculateDistance(
                origin,
                destination,
                DistanceUnits.Kilometers);
            return (distance * 1000);
        }

        /// <summary>
        /// Averages latitude and longitude separately, giving a flat midpoint rather than a
        /// great-circle one: (10, 20) and (30, 40) give (20, 30), and longitudes 170 and -170 give
        /// 0.
        /// </summary>
        internal static Location GetMidpoint(double latitud_origen, double longitud_origen, double latitud_destino, double longitud_destino)
        {
            double midLat = (latitud_origen + latitud_destino) / 2;
            double midLon = (longitud_origen + longitud_destino) / 2;
            return new Location(midLat, midLon);
        }
    }
}
