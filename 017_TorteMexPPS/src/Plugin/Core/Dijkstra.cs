/*
 * Computes shortest paths over connection graphs and gives static access to the shared connection
 * collections held by the platform data manager. Perform takes its set of locations from
 * CurrentConnections, which reads the collection stored under s_LastUsedKey. Connections and
 * UniversalConnections switch that key, so whichever of them was read last decides which
 * collection Perform uses. PlatformServices must be assigned first: without it CurrentConnections
 * returns null and Perform cannot read any locations. Each edge Perform relaxes is passed through
 * IsValidPath, which rejects station hairpins between wireless links, disabled wireless links and
 * paths over the RF hop limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Perform Dijkstra algorithm
    /// </summary>
    public static class Dijkstra
    {
        #region Public Methods
        /// <summary>
        /// Run Dijkstra algorithm on a given set of connections and return a list of paths 
        /// starting from <paramref name="startingLocation"/> 
        /// </summary>
        /// <param name="startingLocation">Starting location</param>
        /// <param name="connections">Array of connections</param>
        /// <returns>A dictionary of paths</returns>
        public static Dictionary<object, IConnectionPath> Perform(object startingLocation, IEnumerable<IConnection> connections)
        {
            // A limit of -1 turns the RF hop-limit check in IsValidPath off.
            return Perform(startingLocation, connections, -1);
        }

        /// <summary>
        /// Run Dijkstra algorithm on a given set of connections and return a list of paths 
        /// starting from <paramref name="startingLocation"/>.  Take into account the hop limit for RF links in the scenario.
        /// </summary>
        /// <param name="startingLocation">Starting location</param>
        /// <param name="connections">Array of connections</param>
        /// <param name="RFHopLimit">Hop Limit for the scenario, -1 for infinite</param>
        /// <returns>A dictionary of paths</returns>
        public static Dictionary<object, IConnectionPath> Perform(object startingLocation, IEnumerable<IConnection> connections, int RFHopLimit)
        {
            // Maps each location to its best path found so far; the path holds the locations after
            // the start, and the start's own path stays empty.
            Dictionary<object, IConnectionPath> dist = new Dictionary<object, IConnectionPath>();
            List<object> processedLocations = new List<object>();

            // The keys come from the shared collection's distinct start objects, while the edges
            // relaxed below come from the connections argument.
            IConnectionCollection conns = CurrentConnections;
            bool unreachableLocation = false;
            foreach (object loc in conns.Locations)
            {
                dist.Add(loc, new ConnectionPath());
            }

            if (conns.Locations.Contains(startingLocation))
            {
                // If the start is not a known location, every entry keeps UnreachableMetric and
                // nothing is processed.
                dist[startingLocation].Metric = 0;
                while (processedLocations.Count != conns.Locations.Count)
                {
                    // The unprocessed location with the smallest metric is picked next; the list
                    // is rebuilt and re-sorted on every pass.
                    List<object> locations = dist.OrderBy(s => s.Value.Metric).Select(s => s.Key).ToList();
                    object locationToProcess = null;
                    foreach (object loc in locations)
                    {
                        if (!processedLocations.Contains(loc))
                        {
                            // The smallest remaining metric being int.MaxValue means no remaining
                            // location can be reached, so the search stops. This also keeps the
                            // addition below from overflowing.
                            if (dist[loc].Metric == int.MaxValue)
                            {
                                unreachableLocation = true;
                                break;
                            }
                            locationToProcess = loc;
                            break;
                        }
                    }
                    if (unreachableLocation)
                    {
                        break;
                    }

                    var connForLocation = connections.Where(c => c.StartObject == locationToProcess);
                    foreach (IConnection conn in connForLocation)
                    {
                        if (dist[conn.EndObject].Metric > conn.Weight + dist[conn.StartObject].Metric
                            && IsValidPath(dist[conn.StartObject], conn, RFHopLimit))
                        {
                            // The end's path becomes a copy of the start's path plus the end
                            // itself. For example, with edges A->B weight 3 and B->C weight 2,
                            // starting at A gives B the path [B] with metric 3 and C the path [B,
                            // C] with metric 5.
                            dist[conn.EndObject] = dist[conn.StartObject].Clone();
                            dist[conn.EndObject].Add(conn.EndObject);
                            dist[conn.EndObject].Metric = conn.Weight + dist[conn.StartObject].Metric;
                        }
                    }
                    processedLocations.Add(locationToProcess);
                }
            }
            return dist;
        }

        /// <summary>
        /// Decides whether conn may extend path. Paths with fewer than two elements skip every
        /// check, including the hop limit, and are always valid.
        /// </summary>
        public static bool IsValidPath(IConnectionPath path, IConnection conn, int RFHopLimit)
        {
            bool validPath = true;

            if (path.Count > 1)
            {
                // The path must end at the connection's start; otherwise an ArgumentException is
                // thrown.
                if (path[path.Count - 1] != conn.StartObject)
                {
                    throw new ArgumentException("Last element in path is not first endpoint in connection.");
                }
                // Rejects going from one wireless waveform through a station straight out onto
                // another wireless waveform.
                if (path[path.Count - 2] is IANW2WirelessWaveform && conn.StartObject is IANW2Station && conn.EndObject is IANW2WirelessWaveform) //station to a2a wf connect
                {
                    validPath = false;
                }
                else if (path[path.Count - 2] is IWirelessIP && conn.StartObject is IStation && conn.EndObject is IWirelessIP)
                {
                    validPath = false;
                }
                else
                {
                    // A path whose last element is a disabled wireless IP link cannot be extended.
                    IWirelessIP wf = path[path.Count - 1] as IWirelessIP;
                    if (wf != null)
                    {
                        if (!wf.Enabled) // disabled wf
                        {
                            validPath = false;
                        }
                    }
                }

                if (validPath && RFHopLimit != -1)  //everything else is valid, so now check Hop limit
                {
                    // Counts the wireless IP elements already in the path as RF hops.
                    int hopCount = 0;
                    foreach (object o in path as IConnectionPath)
                    {
                        if (o is IWirelessIP)// is RF link
                        {
                            hopCount++;
                            if (hopCount > RFHopLimit)
                            {
                                //already exceeded the hop limit for RF links
                                validPath = false;
                                break;
                            }
                        }
                    }
                    // When the path has exactly used up the limit, one more wireless end would
                    // exceed it. For example, with a limit of 2 and the path [S1, W1, S2, W2, S3],
                    // an edge from S3 to another wireless IP is rejected.
                    if (validPath && hopCount == RFHopLimit)  //conduct check for last RF connection
                    {
                        if (conn.EndObject is IWirelessIP)  //new connection could also be an RF link, and should be checked
                        {
                            validPath = false;
                        }
                    }
                }
            }
            return validPath;
        }
        #endregion Public Methods

        private static IConnectionCollection CurrentConnections
        {
            get
            {
                // Returns null when PlatformServices is unset. Otherwise it creates and registers
                // a new collection if the key is absent, or reuses the stored one.
                IConnectionCollection retVal = null;
                if (PlatformServices != null)
                {
                    if (!PlatformServices.DataManager.Contains(s_LastUsedKey))
                    {
                        retVal = new ConnectionCollection();
                        PlatformServices.DataManager.Add(s_LastUsedKey, (ICommunicationPlanData)retVal);
                    }
                    else
                    {
                        ICommunicationPlanData cpd = PlatformServices.DataManager.Find(s_LastUsedKey);
                        if (cpd is IConnectionCollection)
                        {
                            retVal = (IConnectionCollection)cpd;
                        }
                        else if (cpd is IMissingPlugin) // Deserialize
                        {
                            // A stored entry whose plugin was missing is deserialized into a
                            // ConnectionCollection and put back under the same key in place of the
                            // placeholder.
                            IMissingPlugin mp = (IMissingPlugin)cpd;
                            retVal = (IConnectionCollection)SerializationHelper.DeserializeMissingPlugin(mp,typeof(ConnectionCollection));
                            PlatformServices.DataManager.Remove(s_LastUsedKey);
                            PlatformServices.DataManager.Add(s_LastUsedKey, (ICommunicationPlanData)retVal);
                        }
                        //now remove bad connections
                                foreach (IConnection conn in retVal.List)
                                {
                                    // List returns a copy for ConnectionCollection, so removing
                                    // entries from the collection while this loop runs does not
                                    // disturb the enumeration.
                                    if (conn is IMissingPlugin)
                                    {
                                        retVal.Remove(conn);

                                    }
                                }
                    }
                }
                return retVal;
            }
        }


        #region Public Properties

        /// <summary>
        /// A list of connections
        /// </summary>
        public static IConnectionCollection Connections
        {
            get
            {
                // Changes the shared key that Perform and CurrentConnections read afterwards.
                s_LastUsedKey = "ANW2.ConnectionCollection";
                return CurrentConnections;
            }
        }

        public static IConnectionCollection UniversalConnections
        {
            get
            {
                // Changes the shared key back to the general collection.
                s_LastUsedKey = "ConnectionCollection";
                return CurrentConnections;
            }
        }


        /// <summary>
        /// The key that CurrentConnections reads. It is static and shared by all callers, and it
        /// keeps its last value until Connections or UniversalConnections is read again.
        /// </summary>
        private static string s_LastUsedKey = "ConnectionCollection";
        /// <summary>
        /// Fetches or creates the collection for an explicit key without touching s_LastUsedKey.
        /// Unlike CurrentConnections, it does not strip connections whose plugin was missing.
        /// </summary>
        private static IConnectionCollection GetConnectionCollection(string key)
        {
            IConnectionCollection retVal = null;
            if (PlatformServices != null)
            {
                if (!PlatformServices.DataManager.Contains(key))
                {
                    retVal = new ConnectionCollection();
                    PlatformServices.DataManager.Add(key, (ICommunicationPlanData)retVal);
                }
                else
                {
                    ICommunicationPlanData cpd = PlatformServices.DataManager.Find(key);
                    if (cpd is IConnectionCollection)
                    {
                        retVal = (IConnectionCollection)cpd;
                    }
                    else if (cpd is IMissingPlugin) // Deserialize
                    {
                        IMissingPlugin mp = (IMissingPlugin)cpd;
                        retVal = (IConnectionCollection)SerializationHelper.DeserializeMissingPlugin(mp, typeof(ConnectionCollection));
                        PlatformServices.DataManager.Remove(key);
                        PlatformServices.DataManager.Add(key, (ICommunicationPlanData)retVal);
                    }
                }
            }
            return retVal;
        }
        public static IPlatformServiceResolver PlatformServices
        {
            get
            {
                return s_platformServices;
            }
            set
            {
                s_platformServices = value;
            }
        }
        /// <summary>
        /// Static and shared across all callers; it must be assigned before any collection lookup
        /// returns a value.
        /// </summary>
        private static IPlatformServiceResolver s_platformServices = null;
        #endregion Public Properties
    }
}
