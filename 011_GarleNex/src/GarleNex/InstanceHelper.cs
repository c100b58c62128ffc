using System.Threading;

namespace GarleNex
{
    /// <summary>
    /// Keeps a named system mutex for a unique name, so that only one holder of that name can exist
    /// at a time; the first successful check keeps it for the life of the process.
    /// </summary>
    public class InstanceHelper
    {
        private static Mutex s_Held;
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
            bool createdNew;
            Mutex mutex = new Mutex(true, m_Name, out createdNew);
            if (!createdNew)
            {
                mutex.Close();
                return false;
            }
            s_Held = mutex;
            return true;
        }
    }
}
