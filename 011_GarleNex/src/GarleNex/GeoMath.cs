/*
 * Geodesic helpers that turn two latitude/longitude points in decimal degrees into a distance in
 * metres and a bearing, and from those into a flat X/Y offset. GetCartesianCoords calls
 * GetDistanceAndBearing, whose ellipsoidal inverse solution iterates on the longitude difference,
 * and then projects the distance along the bearing. A NaN distance or bearing is raised as a
 * GeoMathException, and coincident points give a zero offset.
 */
using System;

namespace GarleNex
{

    public class GeoMathException : Exception
    {
        public GeoMathException(string s)
            : base(s)
        {
        }
    }
    public static class GeoMath
    {
        /// <summary>
        /// Multiplier from degrees to radians; 180 degrees gives about 3.14159.
        /// </summary>
        private const double RADIAN_FACTOR = 0.017453292519943295;


        /// <summary>
        /// Returns the offset of point 2 from point 1 in whole metres, with Y growing north and X
        /// growing east, each value rounded by Convert.ToInt32. For example, a distance of 100 at
        /// bearing pi/2 gives X 100 and Y 0.
        /// </summary>
        public static System.Drawing.Point GetCartesianCoords(double lat1, double lon1, double lat2, double lon2)
        {
            double distance = 0;
            double bearing = 0;
            GetDistanceAndBearing(lat1, lon1, lat2, lon2, out distance, out bearing);
            if (double.IsNaN(distance) || double.IsNaN(bearing))
            {
                string exception = "Situation.GetCartesianCoords({0}, {1}, {2}, {3}): distance and or bearing not a number";
                throw new GeoMathException(
                    string.Format(exception, lat1, lon1, lat2, lon2));
            }

            return new System.Drawing.Point()
                    {
                        Y = Convert.ToInt32(distance * Math.Cos(bearing)), //latitude
                        X = Convert.ToInt32(distance * Math.Sin(bearing))  // longitude
                    };
        }


        /// <summary>
        /// converts a position1 and position2 into a distance and bearing
        /// 
        /// positions are stored in lat/long format...decimal format
        /// north latitudes are positive
        /// south latitudes are negative
        /// east longitudes (0-180) are positive
        /// west longitudes (0-180) are negative
        /// 
        /// note that distance is in meters
        /// 
        /// The bearing is the angle from north in radians, from -pi to pi
        /// A bearing of 0 is north, pi/2 is east, -pi/2 is west
        /// 
        /// </summary> 
        public static void GetDistanceAndBearing(double lat1,
                                                 double lon1,
                                                 double lat2,
                                                 double lon2,
                                                 out double distance,
                                                 out double bearing)
        {
            // Exactly equal points return at once with zero distance and bearing, skipping the
            // iteration.
            if (lat1 == lat2 &&
                lon1 == lon2)
            {
                distance = 0;
                bearing = 0;
                return;
            }


            double lDiffLon = ConvertDegreesToRadians(lon2 - lon1);
            // Each latitude is mapped to a reduced latitude by scaling its tangent, and the sines
            // and cosines below are taken of these.
            double lLat1 = Math.Atan(.9966471893352525 * Math.Tan(ConvertDegreesToRadians(lat1)));
            double lLat2 = Math.Atan(.9966471893352525 * Math.Tan(ConvertDegreesToRadians(lat2)));

            double lSinU1 = Math.Sin(lLat1);
            double lCosU1 = Math.Cos(lLat1);
            double lSinU2 = Math.Sin(lLat2);
            double lCosU2 = Math.Cos(lLat2);

            double lLambda = lDiffLon;
            // Starting the previous value at 2 pi makes the convergence test fail on entry, so the
            // loop normally runs at least once.
            double lLastLambda = 2 * Math.PI;


            // With the pre-decrement test the loop runs at most 19 times; if it has not converged
            // by then, the last values are used as they stand.
            int count = 20;

            double lSinLambda = 0.0;
            double lCosLambda = 0.0;
            double lCos2Alpha = 0.0;
            double lSinSigma = 0.0;
            double lCosSigma = 0.0;
            double lCos2Sigma2M = 0.0;
            double lSigma = 0.0;
            bool equateAllZeros = false;
            while (Math.Abs(lLambda - lLastLambda) > 1.0E-12 && (--count > 0))
            {
                lSinLambda = Math.Sin(lLambda);
                lCosLambda = Math.Cos(lLambda);
                lSinSigma = Math.Sqrt(lCosU2 * lSinLambda * (lCosU2 * lSinLambda) +
                                      (lCosU1 * lSinU2 - lSinU1 * lCosU2 * lCosLambda) *
                                      (lCosU1 * lSinU2 - lSinU1 * lCosU2 * lCosLambda));

                // A zero sin sigma would divide by zero below, so the loop stops here and both
                // outputs are reported as 0.
                if (lSinSigma == 0.0)
                {
                    equateAllZeros = true;
                    break;

                }

                lCosSigma = lSinU1 * lSinU2 + lCosU1 * lCosU2 * lCosLambda;
                lSigma = Math.Atan2(lSinSigma, lCosSigma);
                double lSinAlpha = lCosU1 * lCosU2 * lSinLambda / lSinSigma;

                lCos2Alpha = 1.0 - lSinAlpha * lSinAlpha;
                lCos2Sigma2M = lCosSigma - 2.0 * lSinU1 * lSinU2 / lCos2Alpha;
                // For two points on the equator, cos2 alpha and the product of the sines are both
                // 0, so the division gives NaN; 0 is used instead.
                if (double.IsNaN(lCos2Sigma2M))
                {
                    lCos2Sigma2M = 0.0;
                }

                double lC = 0.00020955066654671753 * lCos2Alpha * (4.0 + 0.0033528106647474805 * (4.0 - 3.0 * lCos2Alpha));
                lLastLambda = lLambda;
                // The new lambda is the longitude difference plus a correction; the loop ends once
                // two successive values differ by no more than 1e-12.
                lLambda = lDiffLon + (1 - lC) * 0.0033528106647474805 * lSinAlpha * (lSigma + lC * lSinSigma * (lCos2Sigma2M + lC * lCosSigma * (-1 + 2 * lCos2Sigma2M * lCos2Sigma2M)));
            }
            if (equateAllZeros)
            {
                distance = 0.0;
                bearing = 0.0;
                return;
            }

            // After the loop, the series terms A, B and delta sigma are built from the last values
            // of cos2 alpha, sigma and cos 2 sigma m.
            double uSquared = lCos2Alpha * 2.723316066819453e+11 / 4.0408299984087055e+13;
            double lA = 1.0 + uSquared / 16384.0 * (4096.0 + uSquared * (-768.0 + uSquared * (320.0 - 175.0 * uSquared)));

            double lB = uSquared / 1024.0 * (256.0 + uSquared * (-128.0 + uSquared * (74.0 - 47.0 * uSquared)));

            double DeltaSigma = lB * lSinSigma * (lCos2Sigma2M + lB / 4.0 *
                                (lCosSigma * (-1 + 2 * lCos2Sigma2M * lCos2Sigma2M) -
                                 lB / 6.0 * lCos2Sigma2M * (-3.0 + 4.0 * lSinSigma * lSinSigma) *
                                 (-3.0 + 4.0 * lCos2Sigma2M * lCos2Sigma2M)));

            // The distance scales the corrected angular separation, and the bearing is the forward
            // azimuth at point 1 taken from the final lambda, in the range -pi to pi.
            distance = 6356752.3142 * lA * (lSigma - DeltaSigma);
            bearing = Math.Atan2(lCosU2 * lSinLambda, lCosU1 * lSinU2 - lSinU1 * lCosU2 * lCosLambda);
        }

        public static double ConvertDegreesToRadians(double degrees)
        {
            return (RADIAN_FACTOR * degrees);
        }

    }
}
