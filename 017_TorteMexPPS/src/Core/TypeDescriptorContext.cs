using System;
using System.ComponentModel;

namespace TorteMex.PPS.Core
{
	/// <summary>
	/// Provides TImplementation of a <see cref="ITypeDescriptorContext"/>.
	/// </summary>
	public class TypeDescriptorContext : ITypeDescriptorContext
	{
		/// <summary>
		/// Default c'tor.
		/// </summary>
		public TypeDescriptorContext(PropertyDescriptor descriptor, object instance)
		{
            m_descriptor = descriptor;
            m_instance = instance;
		}

        object m_instance;
        PropertyDescriptor m_descriptor;

        #region ITypeDescriptorContext Members

        /// <summary>
        /// <see cref="ITypeDescriptorContext.Container"/>
        /// </summary>
        public IContainer Container
        {
            // No container, so converters using this context cannot reach design-time services.
            get { return null; }
        }

        /// <summary>
        /// <see cref="ITypeDescriptorContext.Instance"/>
        /// </summary>
        public object Instance
        {
            // Holds the property's current value, not the owning component.
            get { return m_instance; }
        }

        /// <summary>
        /// <see cref="ITypeDescriptorContext.OnComponentChanged"/>
        /// </summary>
        public void OnComponentChanged()
        {
        }

        /// <summary>
        /// <see cref="ITypeDescriptorContext.OnComponentChanging"/>
        /// </summary>
        public bool OnComponentChanging()
        {
            // Always allows the change; there is no veto.
            return true;
        }

        /// <summary>
        /// <see cref="ITypeDescriptorContext.PropertyDescriptor"/>
        /// </summary>
        public PropertyDescriptor PropertyDescriptor
        {
            get { return m_descriptor; }
        }

        /// <summary>
        /// Not supported 
        /// </summary>
        public object GetService(Type serviceType)
        {
            // Every service request yields null, so converters must work without services.
            return null;
        }

		#endregion	
	}
}
