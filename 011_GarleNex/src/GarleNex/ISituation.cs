using System.Threading;
using System.Collections.Generic;

namespace GarleNex
{
    /// <summary>
    /// DOTS maps a key to a linked list of Dot entries and is read from more than one thread. Hold
    /// DOTSMutex while reading or changing it, and release it on every path, including exceptions.
    /// Otherwise Update may change a list while a view is drawing it, or later callers may block on
    /// the abandoned mutex.
    /// </summary>
    public interface ISituation
    {
        /// <summary>
        /// Updates the DOTS with a new situation report.
        /// </summary>
        /// <param name="RawSituationElement">A situation element to be evalutated and the DOTS updated.</param>
        void Update(SAReport situationElement);

        /// <summary>
        /// Updates the view so that a redraw occurs.
        /// </summary>
        void UpdateComplete_A();

        /// <summary>
        /// Clears the situation of all DOTS, registering, etc.
        /// </summary>
        void Clear();

        /// <summary>
        /// Reset so user and aircraft name are mirrors.
        /// </summary>
        /// <param name="SelfID"></param>
        void ResetSituation(string SelfID);

        /// <summary>
        /// Tells waypoint management that a new waypoint has been created.
        /// </summary>
        void CreateWaypoint();

        /// <summary>
        /// Tells the situation to deactivate its SelfAddr member.  Useful for downwaypointing.
        /// </summary>
        void DeActivateSelfAddr();

        /// <summary>
        /// Call when application shuts down.
        /// </summary>
        void Shutdown();
        /// <summary>
        /// Reference to the DOTS.
        /// </summary>
        Dictionary<string, LinkedList<Dot>> DOTS { get; }

        /// <summary>
        /// Holds the current self ID address.
        /// </summary>
        string SelfID { get; }

        /// <summary>
        /// Determines whether a SA with the self ID address has ever been received.
        /// </summary>
        bool SelfReportReceived { get; }

        /// <summary>
        /// Provides support for updating the current view base upon the situation.
        /// </summary>
        ISAView View
        {
            // View is write-only, so the situation keeps the only reference it redraws. Set it
            // before updates arrive, or UpdateComplete_A has nothing to refresh.
            set;
        }

        /// <summary>
        /// Call to synchronize with the situation, but be sure to call ReleaseMutex,
        /// when the synchonized call is complete.
        /// </summary>
        Mutex DOTSMutex { get; }
    }
}
