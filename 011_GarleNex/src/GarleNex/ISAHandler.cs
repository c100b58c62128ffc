namespace GarleNex
{
    /// <summary>
    /// ISAHandler may be either a raw or processed data source or a raw or processed data
    /// consumer.  All SA Handlers need to implement Initialize, Uninitialize(synchronous),
    /// and a LastError string.
    /// </summary>
    public interface ISAHandler 
    {
        /// <summary>
        /// Initializes the handler using object Init.
        /// </summary>
        /// <param name="objInit"></param>
        /// <returns></returns>
        bool Initialize(object objInit);

        /// <summary>
        /// Uninitializes the handler synchronously (within the same thread as Uninitialize)
        /// </summary>
        void Uninitialize_A();

        /// <summary>
        /// Uninitializes the handler in another thread (invoking Uninitialize_A)
        /// </summary>
        void Uninitialize();

        /// <summary>
        /// Contains a string describing the error.
        /// </summary>
        string LastError {get;}
    }
}
