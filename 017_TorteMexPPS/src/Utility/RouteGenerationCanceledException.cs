using System;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Thrown when the user cancels the generation of routes; no partial routes are kept.
    /// </summary>
    [Serializable]
    public class RouteGenerationCanceledException : Exception
    {
        public RouteGenerationCanceledException() : base("Route generation was canceled.")
        {
        }

        protected RouteGenerationCanceledException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
