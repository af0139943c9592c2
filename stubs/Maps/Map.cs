// Stand-in for Microsoft.Maui.Controls.Maps (not served here) and for the map renderer behind it:
// a plain view that keeps the pins, shapes, region and settings the app gives it, and draws nothing;
// it is loaded when the platform gives it a handler.
// Only the members that the app calls are here.
using System.Collections.ObjectModel;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public readonly struct Distance
    {
        const double MetersPerDegreeOfLatitude = 111320;

        public double Meters { get; }

        Distance(double meters) => Meters = meters;

        public static Distance FromMeters(double meters) => new(meters);

        public double ToLatitudeDegrees() => Meters / MetersPerDegreeOfLatitude;
    }

    /// <summary>
    /// The region a map shows: its centre and how many degrees of latitude and longitude it spans.
    /// </summary>
    public sealed class MapSpan
    {
        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(latitudeDegrees, 180);
            LongitudeDegrees = Math.Min(longitudeDegrees, 360);
        }

        /// <summary>
        /// A span whose height and width are twice the radius; a degree of longitude narrows with
        /// the cosine of the latitude.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            double latitudeDegrees = 2 * radius.ToLatitudeDegrees();
            double cosine = Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 0.01);
            return new MapSpan(center, latitudeDegrees, latitudeDegrees / cosine);
        }

        /// <summary>
        /// Zooming in by a factor shows that factor less of the map around the same centre.
        /// </summary>
        public MapSpan WithZoom(double zoomFactor) =>
            new(Center, LatitudeDegrees / zoomFactor, LongitudeDegrees / zoomFactor);
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin
    {
        public Location Location { get; set; }
        public string Label { get; set; }
        public PinType Type { get; set; }
    }

    public abstract class MapElement
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
    }

    public class Circle : MapElement
    {
        public Location Center { get; set; }
        public Distance Radius { get; set; }
        public Color FillColor { get; set; }
    }

    public class Polyline : MapElement
    {
        public IList<Location> Geopath { get; } = new List<Location>();
    }

    public class Map : View
    {
        public ObservableCollection<Pin> Pins { get; } = new();
        public ObservableCollection<MapElement> MapElements { get; } = new();
        public MapSpan VisibleRegion { get; private set; }
        public bool IsScrollEnabled { get; set; }
        public bool IsShowingUser { get; set; }
        public bool IsTrafficEnabled { get; set; }
        public bool IsZoomEnabled { get; set; }
        public MapType MapType { get; set; }

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;

        /// <summary>
        /// Raised once the platform's map view is attached (a handler is given to the map), as a
        /// real map is loaded only after its page has been laid out.
        /// </summary>
        public new event EventHandler Loaded;

        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();
            if (Handler != null)
                Loaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
