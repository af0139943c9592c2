// Part of the stand-in for the directions service: a route from origin to destination as a driver
// along a grid of streets would take it, first north or south, then east or west. Each step's
// distance is measured on the globe and its duration is that distance at 30 km/h. Points more than
// 1,000 km apart have no route (ZERO_RESULTS).
using System.Globalization;
using System.Text.Json;

namespace Analitico.Stubs;

static class Directions
{
    const double EarthRadiusMeters = 6371000;
    const double MetersPerSecond = 30 / 3.6;
    const double MaximumMeters = 1000000;

    public static string Route(string origin, string destination)
    {
        var (fromLat, fromLng) = Parse(origin);
        var (toLat, toLng) = Parse(destination);
        if (Meters((fromLat, fromLng), (toLat, toLng)) > MaximumMeters)
            return JsonSerializer.Serialize(new { routes = Array.Empty<object>(), status = "ZERO_RESULTS" });
        var corner = (toLat, fromLng);
        var steps = new[] { Step((fromLat, fromLng), corner), Step(corner, (toLat, toLng)) };
        int meters = steps.Sum(s => s.distance), seconds = steps.Sum(s => s.duration);
        var leg = new
        {
            distance = Amount(meters, $"{meters / 1000.0:0.0} km"),
            duration = Amount(seconds, $"{seconds / 60} min"),
            start_location = Point(fromLat, fromLng),
            end_location = Point(toLat, toLng),
            steps = steps.Select(s => s.json),
        };
        return JsonSerializer.Serialize(new { routes = new[] { new { legs = new[] { leg }, summary = "Ruta" } }, status = "OK" });
    }

    static (double, double) Parse(string point)
    {
        var parts = point.Split(',');
        return (double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
    }

    static (int distance, int duration, object json) Step((double lat, double lng) from, (double lat, double lng) to)
    {
        int meters = (int)Math.Round(Meters(from, to));
        int seconds = (int)Math.Round(meters / MetersPerSecond);
        return (meters, seconds, new
        {
            distance = Amount(meters, $"{meters} m"),
            duration = Amount(seconds, $"{seconds} s"),
            start_location = Point(from.lat, from.lng),
            end_location = Point(to.lat, to.lng),
            travel_mode = "DRIVING",
        });
    }

    static object Amount(int value, string text) => new { text, value };

    static object Point(double lat, double lng) => new { lat, lng };

    /// <summary>
    /// The great-circle distance between two points (haversine).
    /// </summary>
    static double Meters((double lat, double lng) from, (double lat, double lng) to)
    {
        double rad(double degrees) => degrees * Math.PI / 180;
        double dLat = rad(to.lat - from.lat), dLng = rad(to.lng - from.lng);
        double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(rad(from.lat)) * Math.Cos(rad(to.lat)) * Math.Pow(Math.Sin(dLng / 2), 2);
        return 2 * EarthRadiusMeters * Math.Asin(Math.Sqrt(a));
    }
}
