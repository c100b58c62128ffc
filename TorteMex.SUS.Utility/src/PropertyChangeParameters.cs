/*
 * Bundles a state change action with its scope and hardware profile.
 */
namespace TorteMex.SUS.Utility
{
	internal struct PropertyChangeParameters
	{
		public uint Size;
		public DiFunction DiFunction;
		public StateChangeAction StateChange;
		public Scopes Scope;
		public uint HwProfile;
	}
}
