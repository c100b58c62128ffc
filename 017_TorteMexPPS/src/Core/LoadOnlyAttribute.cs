using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// Marks a plug-in type that is loaded from a plan but left out of an interchange.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LoadOnlyAttribute : Attribute, ILoadOnlyAttribute
    {
        private bool loadOnly;

        public LoadOnlyAttribute(bool loadOnly)
        {
            this.loadOnly = loadOnly;
        }

        public bool LoadOnly
        {
            get { return loadOnly; }
            set { loadOnly = value; }
        }
    }
}
