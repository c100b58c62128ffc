using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace GarleNex
{
    /// <summary>
    /// Loads the map images for the display: a .jpg with a world file (.jgw: x pixel size, two
    /// rotation terms, y pixel size, x and y of the upper left pixel's centre, in degrees) and a
    /// projection file (.prj, well-known text) of the same name beside it. Only unrotated images in
    /// geographic WGS84 coordinates are taken; every other file gives an entry in Errors.
    /// </summary>
    public static class MapHandler
    {
        private const double METERS_PER_DEGREE = 111319.49;

        private static readonly object s_Lock = new object();
        private static List<GeoBitmap> s_Maps = new List<GeoBitmap>();
        private static List<string> s_Errors = new List<string>();

        /// <summary>
        /// One line for each file that the last EnumerateMaps did not load.
        /// </summary>
        public static List<string> Errors
        {
            get { return s_Errors; }
        }

        public static int LoadedMapCount
        {
            get { lock (s_Lock) return s_Maps.Count; }
        }

        /// <summary>
        /// The loaded maps, a copy of the list.
        /// </summary>
        public static GeoBitmap[] Maps
        {
            get { lock (s_Lock) return s_Maps.ToArray(); }
        }

        /// <summary>
        /// Releases the maps loaded before, then loads the map file at path or, when path is a
        /// folder, every .jpg in it. True when at least one map loaded and none failed.
        /// </summary>
        public static bool EnumerateMaps(string path)
        {
            DisposeMaps();
            List<string> errors = new List<string>();
            List<GeoBitmap> maps = new List<GeoBitmap>();
            string folder = path.TrimEnd('\\', '/');

            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    if (file.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
                        LoadMap(file, maps, errors);
                }
                if (maps.Count == 0 && errors.Count == 0)
                    errors.Add(folder + ": no .jpg map images");
            }
            else
            {
                LoadMap(path, maps, errors);
            }

            lock (s_Lock)
            {
                s_Maps = maps;
                s_Errors = errors;
            }
            return maps.Count > 0 && errors.Count == 0;
        }

        public static void DisposeMaps()
        {
            lock (s_Lock)
            {
                foreach (GeoBitmap map in s_Maps)
                {
                    if (map.Image != null)
                        map.Image.Dispose();
                }
                s_Maps = new List<GeoBitmap>();
            }
        }

        private static void LoadMap(string file, List<GeoBitmap> maps, List<string> errors)
        {
            string baseName = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));
            string worldFile = baseName + ".jgw";
            string projectionFile = baseName + ".prj";
            try
            {
                if (!File.Exists(file) || !File.Exists(worldFile) || !File.Exists(projectionFile))
                {
                    errors.Add(file + ": the image, its .jgw or its .prj file is missing");
                    return;
                }

                string projection = File.ReadAllText(projectionFile).ToUpperInvariant();
                if (!projection.StartsWith("GEOGCS") || !projection.Contains("WGS"))
                {
                    errors.Add(projectionFile + ": not geographic WGS84 coordinates");
                    return;
                }

                string[] lines = File.ReadAllLines(worldFile);
                double[] world = new double[6];
                int count = 0;
                foreach (string line in lines)
                {
                    if (line.Trim().Length > 0 && count < 6)
                        world[count++] = double.Parse(line.Trim(), CultureInfo.InvariantCulture);
                }
                if (count < 6 || world[1] != 0 || world[2] != 0 || world[0] <= 0 || world[3] >= 0)
                {
                    errors.Add(worldFile + ": not an unrotated north-up world file");
                    return;
                }

                GeoBitmap map = new GeoBitmap(new Bitmap(file));
                map.Datum = Datum.WGS84;
                map.Projection = Projection.GEOGRAPHIC;
                map.XScaleFactor = world[0];
                map.YScaleFactor = world[3];
                map.XTiePoint = world[4];
                map.YTiePoint = world[5];
                map.LeftLongitude = world[4] - world[0] / 2;
                map.TopLatitude = world[5] - world[3] / 2;
                map.RightLongitude = map.LeftLongitude + world[0] * map.Image.Width;
                map.BottomLatitude = map.TopLatitude + world[3] * map.Image.Height;
                double middleLatitude = (map.TopLatitude + map.BottomLatitude) / 2;
                map.XPixelsPerMeter = 1 / (world[0] * METERS_PER_DEGREE * Math.Cos(GeoMath.ConvertDegreesToRadians(middleLatitude)));
                map.YPixelsPerMeter = 1 / (-world[3] * METERS_PER_DEGREE);
                maps.Add(map);
            }
            catch (Exception e)
            {
                errors.Add(file + ": " + e.Message);
            }
        }
    }
}
