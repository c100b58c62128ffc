namespace TorteMex.PPS.Core.Contracts
{
    //
    // This interface provides a callback for configurations that derive from the AbstractConfiguration
    // class.  This callback facility is called as part of that class's IDeserializationCallback.OnDeserialization()
    // method.  The InitializeConfiguration() method is a chance for individual configurations to handle
    // model changes that may require them to re-initialize.
    //
    public interface IInitializeConfigurationCallback
    {
        /// <summary>
        /// Runs during deserialization, so members restored by the serializer may be read here but
        /// the object graph may not be fully linked yet.
        /// </summary>
        void InitializeConfiguration();
    }
}
