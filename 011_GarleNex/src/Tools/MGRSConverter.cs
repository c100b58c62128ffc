/*
 * Converts a WGS84 position to an MGRS grid reference. GetMGRSCoordinates checks the range,
 * normalises the longitude and picks the UTM zone, including the Norway and Svalbard exceptions.
 * ToUtm then projects the position into that zone. The resulting easting and northing are split
 * into the 100 km square letters and a 5-digit metre remainder each.
 */
using System;
using System.Globalization;

namespace Tools
{
    /// <summary>
    /// Converts WGS84 latitude and longitude to a Military Grid Reference System string (UTM zone
    /// and band, 100 km square letters, 5-digit easting and northing, i.e. 1 m precision), e.g.
    /// "18SUJ2337106519". Positions outside the UTM area (south of 80S, north of 84N) give an
    /// empty string.
    /// </summary>
    public class MGRSConverter
    {
        private const double A = 6378137.0;                 // WGS84 semi-major axis
        private const double F = 1 / 298.257223563;         // WGS84 flattening
        private const double K0 = 0.9996;
        private const string BANDS = "CDEFGHJKLMNPQRSTUVWXX";
        private static readonly string[] COLUMN_SETS = { "ABCDEFGH", "JKLMNPQR", "STUVWXYZ" };
        private const string ROWS = "ABCDEFGHJKLMNPQRSTUV";

        private static readonly MGRSConverter s_Converter = new MGRSConverter();

        public static MGRSConverter MGRSConverterSingleton
        {
            get { return s_Converter; }
        }

        public string GetMGRSCoordinates(double latitude, double longitude)
        {
            // Comparisons with NaN are always false, so NaN needs its own test; the bounds -80 and
            // 84 themselves are accepted.
            if (double.IsNaN(latitude) || double.IsNaN(longitude) || latitude < -80 || latitude > 84)
                return string.Empty;

            // Wraps any longitude into [-180, 180); for example, 190 becomes -170 and 180 becomes
            // -180.
            longitude = ((longitude + 180) % 360 + 360) % 360 - 180;
            // Six-degree zones numbered from 1 at -180; for example, longitude -74 gives floor(106
            // / 6) + 1 = 18.
            int zone = (int)Math.Floor((longitude + 180) / 6) + 1;
            if (zone > 60)
                zone = 60;
            // Norway and Svalbard exceptions
            if (latitude >= 56 && latitude < 64 && longitude >= 3 && longitude < 12)
                zone = 32;
            // Above 72N, longitudes from 0 to 42 are mapped only to zones 31, 33, 35 and 37; other
            // longitudes keep their computed zone.
            if (latitude >= 72)
            {
                if (longitude >= 0 && longitude < 9) zone = 31;
                else if (longitude >= 9 && longitude < 21) zone = 33;
                else if (longitude >= 21 && longitude < 33) zone = 35;
                else if (longitude >= 33 && longitude < 42) zone = 37;
            }

            double easting, northing;
            ToUtm(latitude, longitude, zone, out easting, out northing);

            // Eight-degree bands from -80; latitude 84 gives index floor(164 / 8) = 20, which the
            // second X covers.
            char band = BANDS[(int)Math.Floor((latitude + 80) / 8)];
            int e100k = (int)Math.Floor(easting / 100000);
            int n100k = (int)Math.Floor(northing / 100000);
            // The column letter set cycles every three zones, and e100k is the easting's 100 km
            // digit, used 1-based.
            char column = COLUMN_SETS[(zone - 1) % 3][e100k - 1];
            // Even zones shift the row letters by 5; for example, zone 18 with n100k 43 gives
            // ROWS[48 % 20] = ROWS[8].
            char row = ROWS[(n100k + (zone % 2 == 0 ? 5 : 0)) % 20];

            // Truncates to whole metres and then keeps the part inside the 100 km square.
            int e = (int)Math.Floor(easting) % 100000;
            int n = (int)Math.Floor(northing) % 100000;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}{1}{2}{3}{4:00000}{5:00000}", zone, band, column, row, e, n);
        }

        /// <summary>
        /// Transverse Mercator projection (series expansion) of the position into the given zone.
        /// </summary>
        private static void ToUtm(double latitude, double longitude, int zone, out double easting, out double northing)
        {
            // e2 is the first eccentricity squared, derived from the flattening; ep2 is the second
            // eccentricity squared.
            double e2 = F * (2 - F);
            double ep2 = e2 / (1 - e2);
            double phi = latitude * Math.PI / 180;
            // Central meridian of the zone; for example, zone 18 gives (17 * 6 - 180 + 3) = -75
            // degrees.
            double lambda0 = ((zone - 1) * 6 - 180 + 3) * Math.PI / 180;
            double lambda = longitude * Math.PI / 180;

            double sin = Math.Sin(phi), cos = Math.Cos(phi), tan = Math.Tan(phi);
            // n is the prime vertical radius of curvature at phi; m below is the meridian arc
            // length from the equator.
            double n = A / Math.Sqrt(1 - e2 * sin * sin);
            double t = tan * tan;
            double c = ep2 * cos * cos;
            double a = cos * (lambda - lambda0);
            double m = A * ((1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256) * phi
                - (3 * e2 / 8 + 3 * e2 * e2 / 32 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(2 * phi)
                + (15 * e2 * e2 / 256 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(4 * phi)
                - (35 * e2 * e2 * e2 / 3072) * Math.Sin(6 * phi));

            // 500000 m is the false easting, so the central meridian lies at easting 500000.
            easting = K0 * n * (a + (1 - t + c) * a * a * a / 6
                + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(a, 5) / 120) + 500000.0;
            northing = K0 * (m + n * tan * (a * a / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(a, 6) / 720));
            // Southern positions get the 10000000 m false northing, which keeps their northings
            // positive.
            if (latitude < 0)
                northing += 10000000.0;
        }
    }
}
