/*
 * Nested classes matching the shape of a Google Directions API JSON response. A response holds
 * routes, a route holds legs, and a leg holds steps. Each level carries bounds, locations,
 * distance, duration and encoded polylines. Every reference member is nullable because a reply can
 * leave any of them out.
 */
using System;
using System.Collections.Generic;


namespace Analitico.Models
{
    static class MapRoutes
    {
        internal class GoogleDirectionsResponse
        {
            public List<MapRoute>? Routes { get; set; }
        }

        /// <summary>
        /// Nested classes such as OverviewPolyline mirror the JSON objects; whether a name maps
        /// depends on the deserializer's naming settings.
        /// </summary>
        internal class MapRoute
        {
            public MapBounds? Bounds { get; set; }

            public string? Copyrights { get; set; }

            public List<MapLeg>? Legs { get; set; }

            public MapPolyline? OverviewPolyline { get; set; }

            public string? Summary { get; set; }

            public List<string>? Warnings { get; set; }
        }

        internal class MapBounds
        {
            public MapLocation? Northeast { get; set; }

            public MapLocation? Southwest { get; set; }
        }

        internal class MapLocation
        {
            /// <summary>
            /// Latitude and longitude in decimal degrees.
            /// </summary>
            public double Lat { get; set; }

            public double Lng { get; set; }
        }

        internal class MapLeg
        {
            public MapDistance? Distance { get; set; }

            public MapDuration? Duration { get; set; }

            /// <summary>
            /// The underscore names follow the API's snake_case fields, such as end_address.
            /// </summary>
            public string? End_Address { get; set; }

            public MapLocation? End_Location { get; set; }

            public string? Start_Address { get; set; }

            public MapLocation? Start_Location { get; set; }

            public List<MapStep>? Steps { get; set; }
        }

        internal class MapDistance
        {
            public string? Text { get; set; }

            /// <summary>
            /// In the Directions API, Value holds meters and Text holds a formatted string such as
            /// "1.2 km".
            /// </summary>
            public Int32 Value { get; set; }
        }

        internal class MapDuration
        {
            public string? Text { get; set; }

            /// <summary>
            /// In the Directions API, Value holds seconds and Text holds a formatted string such as
            /// "5 mins".
            /// </summary>
            public Int32 Value { get; set; }
        }

        internal class MapStep
        {
            public MapDistance? Distance { get; set; }

            public MapDuration? Duration { get; set; }

            public MapLocation? End_Location { get; set; }

            /// <summary>
            /// Holds HTML markup, not plain text.
            /// </summary>
            public string? Html_Instructions { get; set; }

            public string? Maneuver { get; set; }

            public MapPolyline? Polyline { get; set; }

            public MapLocation? Start_Location { get; set; }

            public string? Travel_Mode { get; set; }
        }

        internal class MapPolyline
        {
            /// <summary>
            /// Points holds Google's encoded polyline string, which must be decoded to get
            /// coordinates.
            /// </summary>
            public string? Points { get; set; }
        }
    }
}
