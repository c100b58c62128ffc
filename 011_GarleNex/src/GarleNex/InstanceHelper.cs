using System.Collections.Generic;

namespace GarleNex
{
    /// <summary>
    /// Keeps a unique name for its first holder in this program, so that only one holder of that
    /// name can exist at a time; the name stays taken for the life of the program. (A named system
    /// mutex would do the same across programs, but under Mono it brings the program down later.)
    /// </summary>
    public class InstanceHelper
    {
        private static readonly List<string> s_Held = new List<string>();
        private readonly string m_Name;

        public InstanceHelper(string uniqueName)
        {
            m_Name = uniqueName;
        }

        /// <summary>
        /// True when no other holder of the name exists; this helper then becomes its holder.
        /// </summary>
        public bool CheckInstance()
        {
            lock (s_Held)
            {
                if (s_Held.Contains(m_Name))
                    return false;
                s_Held.Add(m_Name);
                return true;
            }
        }
    }
}
