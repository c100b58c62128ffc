/*
 * Keeps a list of the instance IDs of present network adapters whose device description contains
 * RNDIS, and enables or disables one of them through the Windows setup API. CountRndisDevices
 * fills the shared static list and GetRndisDeviceValue reads from it, so the count must come
 * first, and its indexes hold only until the next count. GetRndisDevInst turns an instance ID into
 * a device node handle for IsDeviceEnabled, while SetRndisDeviceEnabled works from the instance ID
 * directly. Each method that opens a device information set frees it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Finds the RNDIS network adapters present on the PC and enables or disables them through
	/// the Windows setup API. A device is named by its device instance ID. A failing call throws
	/// Win32Exception with the Windows error code.
	/// </summary>
	public static class DeviceHelper
	{
		private const string RndisName = "RNDIS";
		private const int ErrorNoMoreItems = 259;
		private const uint CrSuccess = 0;
		private static Guid NetClassGuid = new Guid("4d36e972-e325-11ce-bfc1-08002be10318");

		/// <summary>
		/// Filled only by CountRndisDevices and cleared at the start of each count; if a count
		/// throws part way, it keeps the IDs found so far.
		/// </summary>
		private static List<string> rndisDevices = new List<string>();

		/// <summary>
		/// Counts the present network adapters whose description holds "RNDIS" and remembers
		/// their instance IDs for GetRndisDeviceValue.
		/// </summary>
		public static int CountRndisDevices()
		{
			rndisDevices.Clear();
			IntPtr deviceInfoSet = GetNetDevices();
			try
			{
				DeviceInfoData deviceInfo = NewDeviceInfoData();
				// The loop ends when SetupDiEnumDeviceInfo returns false; the same DeviceInfoData
				// is reused for each index.
				for (uint index = 0; SetupDiEnumDeviceInfo(deviceInfoSet, index, ref deviceInfo); index++)
				{
					StringBuilder description = new StringBuilder(512);
					uint dataType, requiredSize;
					// An adapter whose description can't be read is skipped rather than failing
					// the count. ToUpper makes the match ignore case, so a description containing
					// rndis also counts.
					if (SetupDiGetDeviceRegistryProperty(deviceInfoSet, ref deviceInfo, SpdrpDeviceDesc, out dataType, description, (uint)description.Capacity, out requiredSize)
						&& description.ToString().ToUpper().Contains(RndisName))
					{
						StringBuilder instanceId = new StringBuilder(512);
						if (!SetupDiGetDeviceInstanceId(deviceInfoSet, ref deviceInfo, instanceId, instanceId.Capacity, out requiredSize))
						{
							throw new Win32Exception(Marshal.GetLastWin32Error());
						}
						rndisDevices.Add(instanceId.ToString());
					}
				}
				// The failed enumeration call is the last native call before this line, so its
				// error is the one read here. ERROR_NO_MORE_ITEMS, or no error, is the normal end
				// of the list.
				int error = Marshal.GetLastWin32Error();
				if (error != ErrorNoMoreItems && error != 0)
				{
					throw new Win32Exception(error);
				}
			}
			finally
			{
				SetupDiDestroyDeviceInfoList(deviceInfoSet);
			}
			return rndisDevices.Count;
		}

		/// <summary>
		/// The instance ID of the index-th adapter found by the last CountRndisDevices.
		/// </summary>
		public static string GetRndisDeviceValue(int index)
		{
			// An index outside 0 to Count minus one throws ArgumentOutOfRangeException from the
			// list.
			return rndisDevices[index];
		}

		public static uint GetRndisDevInst(string deviceValue)
		{
			uint devInst;
			// CM_ functions report failure through their return value, not the last error, so the
			// nonzero result itself becomes the exception's code.
			uint result = CM_Locate_DevNode(out devInst, deviceValue, 0);
			if (result != CrSuccess)
			{
				throw new Win32Exception((int)result);
			}
			return devInst;
		}

		/// <summary>
		/// A device is enabled unless it has the "disabled" problem.
		/// </summary>
		public static bool IsDeviceEnabled(uint devInst)
		{
			uint status, problem;
			uint result = CM_Get_DevNode_Status(out status, out problem, devInst, 0);
			if (result != CrSuccess)
			{
				throw new Win32Exception((int)result);
			}
			// Returns false only when the problem flag is set and the problem is the disabled one;
			// a device with any other problem counts as enabled.
			return !(((status & (uint)DN_Flags.DN_HAS_PROBLEM) != 0) && problem == (uint)CM_PROB.CM_PROB_DISABLED);
		}

		public static void SetRndisDeviceEnabled(string deviceValue, bool enable)
		{
			IntPtr deviceInfoSet = GetNetDevices();
			try
			{
				DeviceInfoData deviceInfo = NewDeviceInfoData();
				// Adds the device with this instance ID to the set so the class install calls
				// below can address it.
				if (!SetupDiOpenDeviceInfo(deviceInfoSet, deviceValue, IntPtr.Zero, 0, ref deviceInfo))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				PropertyChangeParameters parameters = new PropertyChangeParameters();
				// The size is that of the class install header: Size and DiFunction.
				parameters.Size = 8;
				parameters.DiFunction = DiFunction.PropertyChange;
				parameters.StateChange = enable ? StateChangeAction.Enable : StateChangeAction.Disable;
				parameters.Scope = Scopes.Global;
				parameters.HwProfile = 0;
				// If setting the parameters fails, the class installer is not called, and the
				// error reported is the one from the setting call.
				if (!SetupDiSetClassInstallParams(deviceInfoSet, ref deviceInfo, ref parameters, (uint)Marshal.SizeOf(parameters))
					|| !SetupDiCallClassInstaller(DiFunction.PropertyChange, deviceInfoSet, ref deviceInfo))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
			}
			finally
			{
				SetupDiDestroyDeviceInfoList(deviceInfoSet);
			}
		}

		private static IntPtr GetNetDevices()
		{
			// Only adapters present now are listed; -1 is the invalid handle value the call
			// returns on failure.
			IntPtr deviceInfoSet = SetupDiGetClassDevs(ref NetClassGuid, null, IntPtr.Zero, SetupDiGetClassDevsFlags.Present);
			if (deviceInfoSet == new IntPtr(-1))
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			return deviceInfoSet;
		}

		private static DeviceInfoData NewDeviceInfoData()
		{
			DeviceInfoData deviceInfo = new DeviceInfoData();
			// The setup API expects this size field to be set before it fills the structure, so
			// both uses of DeviceInfoData here get it from this method.
			deviceInfo.Size = (uint)Marshal.SizeOf(typeof(DeviceInfoData));
			return deviceInfo;
		}

		private const uint SpdrpDeviceDesc = 0x00000000;

		/// <summary>
		/// SetLastError is set on the setup calls so that Marshal.GetLastWin32Error can read their
		/// errors after a false or invalid result.
		/// </summary>
		[DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr hwndParent, SetupDiGetClassDevsFlags flags);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref DeviceInfoData deviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, uint property, out uint propertyRegDataType, StringBuilder propertyBuffer, uint propertyBufferSize, out uint requiredSize);

		[DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern bool SetupDiGetDeviceInstanceId(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, StringBuilder deviceInstanceId, int deviceInstanceIdSize, out uint requiredSize);

		[DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern bool SetupDiOpenDeviceInfo(IntPtr deviceInfoSet, string deviceInstanceId, IntPtr hwndParent, uint openFlags, ref DeviceInfoData deviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiSetClassInstallParams(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, ref PropertyChangeParameters classInstallParams, uint classInstallParamsSize);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiCallClassInstaller(DiFunction installFunction, IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

		[DllImport("setupapi.dll", CharSet = CharSet.Auto)]
		private static extern uint CM_Locate_DevNode(out uint devInst, string deviceId, uint flags);

		[DllImport("setupapi.dll")]
		private static extern uint CM_Get_DevNode_Status(out uint status, out uint problemNumber, uint devInst, uint flags);
	}
}
