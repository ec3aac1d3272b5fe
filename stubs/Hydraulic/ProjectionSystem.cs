// Stand-in for the host platform (not the real host): projection systems and WGS84 locations.
using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.Serialization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace FendaVia.Influx.Spatial
{
    /// <summary>
    /// A WGS84 position (degrees).
    /// </summary>
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/spatial/1.0.0")]
    public class Location
    {
        public Location()
        {
        }

        public Location(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        [DataMember]
        public double Longitude { get; set; }

        [DataMember]
        public double Latitude { get; set; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}; {1})", Longitude, Latitude);
    }

    /// <summary>
    /// The projection system of a model's coordinates, named by its EPSG code ("EPSG:2154" or
    /// "2154") or given as a WKT definition. Known EPSG codes: 4326, 3857, 2154 (Lambert-93),
    /// 27572 (Lambert II extended), 3942 to 3950 (conic conformal zones CC42 to CC50); any other
    /// system is given by its WKT.
    /// </summary>
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/spatial/1.0.0")]
    public class ProjectionSystem
    {
        private const string Rgf93Geogcs =
            "GEOGCS[\"RGF93\",DATUM[\"Reseau_Geodesique_Francais_1993\",SPHEROID[\"GRS 1980\",6378137,298.257222101],TOWGS84[0,0,0,0,0,0,0]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

        private static readonly ConcurrentDictionary<string, Lazy<Converter>> Converters = new();

        public ProjectionSystem()
        {
        }

        /// <param name="definition">An EPSG code ("EPSG:2154", "2154") or a WKT definition.</param>
        public ProjectionSystem(string definition)
        {
            Definition = definition;
        }

        /// <summary>Gets or sets the EPSG code ("EPSG:2154") or the WKT of the system.</summary>
        [DataMember]
        public string Definition { get; set; }

        /// <summary>
        /// Converts projected coordinates of this system to a WGS84 location.
        /// </summary>
        /// <param name="x">The easting (or longitude for a geographic system).</param>
        /// <param name="y">The northing (or latitude for a geographic system).</param>
        public Location ConvertToWgs(double x, double y)
        {
            var definition = Definition?.Trim();
            if (string.IsNullOrEmpty(definition))
            {
                throw new InvalidOperationException("The projection system has no definition (EPSG code or WKT).");
            }

            var converter = Converters.GetOrAdd(definition, d => new Lazy<Converter>(() => new Converter(CreateCoordinateSystem(d)))).Value;
            var (longitude, latitude) = converter.Convert(x, y);
            return new Location(longitude, latitude);
        }

        public override string ToString() => Definition ?? string.Empty;

        /// <summary>Returns null for WGS84 itself (no conversion).</summary>
        private static CoordinateSystem CreateCoordinateSystem(string definition)
        {
            var code = ParseEpsgCode(definition);
            if (code == null)
            {
                return (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(definition);
            }

            switch (code.Value)
            {
                case 4326:
                    return null;
                case 3857:
                    return ProjectedCoordinateSystem.WebMercator;
                case 2154:
                    return FromWkt(LambertConic2Sp("RGF93 / Lambert-93", Rgf93Geogcs, 49, 44, 46.5, 3, 700000, 6600000));
                case 27572:
                    // Lambert II extended (NTF, Paris meridian), given by its equivalent two-parallel form.
                    return FromWkt(LambertConic2Sp(
                        "NTF (Paris) / Lambert zone II",
                        "GEOGCS[\"NTF\",DATUM[\"Nouvelle_Triangulation_Francaise\",SPHEROID[\"Clarke 1880 (IGN)\",6378249.2,293.4660212936269],TOWGS84[-168,-60,320,0,0,0,0]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]",
                        45.898918964419,
                        47.696014502038,
                        46.8,
                        2.337229166667,
                        600000,
                        2200000));
                case >= 3942 and <= 3950:
                    var zone = code.Value - 3900;
                    return FromWkt(LambertConic2Sp(
                        "RGF93 / CC" + zone.ToString(CultureInfo.InvariantCulture),
                        Rgf93Geogcs,
                        zone - 0.75,
                        zone + 0.75,
                        zone,
                        3,
                        1700000,
                        (zone - 41) * 1000000d + 200000));
                default:
                    throw new NotSupportedException(
                        $"EPSG:{code.Value} is not known here; give the projection system as a WKT definition.");
            }
        }

        private static int? ParseEpsgCode(string definition)
        {
            var text = definition;
            if (text.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(5).Trim();
            }

            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var code) ? code : null;
        }

        private static CoordinateSystem FromWkt(string wkt) => (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(wkt);

        private static string LambertConic2Sp(string name, string geogcs, double parallel1, double parallel2,
            double latitudeOfOrigin, double centralMeridian, double falseEasting, double falseNorthing)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "PROJCS[\"{0}\",{1},PROJECTION[\"Lambert_Conformal_Conic_2SP\"],PARAMETER[\"standard_parallel_1\",{2}],PARAMETER[\"standard_parallel_2\",{3}],PARAMETER[\"latitude_of_origin\",{4}],PARAMETER[\"central_meridian\",{5}],PARAMETER[\"false_easting\",{6}],PARAMETER[\"false_northing\",{7}],UNIT[\"metre\",1]]",
                name, geogcs, parallel1, parallel2, latitudeOfOrigin, centralMeridian, falseEasting, falseNorthing);
        }

        private sealed class Converter
        {
            private readonly MathTransform transform;

            public Converter(CoordinateSystem source)
            {
                if (source != null)
                {
                    transform = new CoordinateTransformationFactory()
                        .CreateFromCoordinateSystems(source, GeographicCoordinateSystem.WGS84)
                        .MathTransform;
                }
            }

            public (double X, double Y) Convert(double x, double y)
            {
                if (transform == null)
                {
                    return (x, y);
                }

                lock (transform)
                {
                    return transform.Transform(x, y);
                }
            }
        }
    }
}
