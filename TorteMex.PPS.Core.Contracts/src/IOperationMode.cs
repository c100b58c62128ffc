namespace TorteMex.PPS.Core.Contracts
{
    //
    // Interface used to support migration of legacy 4.0 and 4.1 CWR plans.
    //
	public interface IOperationMode
    {
        // Peripheral function enum
        int PeripheralFunctionAsInt { get; }

        // RNDIS configuration interface
        IRNDISConfiguration RNDISConfig { get; }

        // USB mode enum
        int USBModeAsInt { get; }
    }
}
