using System;
using System.Runtime.InteropServices;
using WELROTRO.Interop.EtecDOM;
using WELROTRO.Interop.EtecFwk;

namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// Helper class to access some basic functions of ETS.
	/// </summary>
	public class Ets3Helper
	{

		private static uint s_ets3LCID;

		/// <summary>
		/// Returns the LCID of the current running ETS 3.
		/// </summary>
		public static uint CurrentRunningEts3Language
		{
			get
			{
				return s_ets3LCID;
			}
		}

		/// <summary>
		/// Converts the communication length of a communication object (value to write to Access Procedure register) to the size in bits.
		/// </summary>
		/// <param name="communicationObjectLength">The communication object length.</param>
		public static short ConvertCommunicationLengthToSizeInBits(short communicationObjectLength)
		{
			// Codes 0 to 7 map to 1 to 8 bits one by one; from 8 up the step is whole bytes, e.g.
			// code 8 is 16 bits and code 14 is 112 bits.
			switch (communicationObjectLength)
			{
				case 0:		return 1;
				case 1:		return 2;
				case 2:		return 3;
				case 3:		return 4;
				case 4:		return 5;
				case 5:		return 6;
				case 6:		return 7;
				case 7:		return 8;
				case 8:		return 16;
				case 9:		return 24;
				case 10:	return 32;
				case 11:	return 48;
				case 12:	return 64;
				case 13:	return 80;
				case 14:	return 112;
				// Codes outside 0 to 14 give -1, which callers must treat as unknown size rather
				// than a bit count.
				default:	return -1;
			}

		}

		private static bool s_twoLevelGroups;

		/// <summary>
		/// Returns true, if UsesTwoLevelGroupaddresses is on -> group addresses in "main/sub"-Format.
		/// </summary>
		public static bool UsesTwoLevelGroupaddresses
		{
			get
			{
				return s_twoLevelGroups;
			}
		}

		/// <summary>
		/// initializes the class
		/// </summary>
		static Ets3Helper()
		{
			// The static constructor runs these once per process, so a language or address format
			// changed later in the tool is not seen until reload.
			ReadLCIDfromEts3();
			ReadTwoLevelGroupAddresses();
			s_windowMessageHotParameter = RegisterWindowMessageA("ETS3:GETAPPPROC");
		}

		/// <summary>
		/// Reads the LCID from ETS.
		/// </summary>
		private static void ReadLCIDfromEts3()
		{
			ILocalise localise = new LocaliseClass();
			localise.GetDefaultLCID(out s_ets3LCID);
		}

		/// <summary>
		/// Calls formatter "eteC.GroupAddress" to find out, if ETS uses twolevel-format for Group Addresses.
		/// </summary>
		private static void ReadTwoLevelGroupAddresses()
		{
			FormatterParserClass fpc = new FormatterParserClass();
			// Formatting the value 1 shows the address format: two parts split by '/' mean
			// "main/sub", any other count is treated as not two-level.
			string formattedValue = fpc.Format(1, "eteC.GroupAddress", 0);
			string[] addressParts = formattedValue.Split('/');
			s_twoLevelGroups = addressParts.Length == 2;
		}


		#region Static DLL-Imports

		[DllImport("User32.dll", EntryPoint="SendMessageA", CharSet=CharSet.Ansi, SetLastError=true)]
		private static extern int SendMessageA(IntPtr hwnd, int message, int wparam, int lparam);

		private static uint s_windowMessageHotParameter;

		[DllImport("User32.dll", EntryPoint="RegisterWindowMessageA", CharSet=CharSet.Ansi, SetLastError=true)]
		private static extern uint RegisterWindowMessageA(string messageName);

		#endregion

		#region Static helpers
		public static IDeviceParameter GetVisibilityParameterFor(IDeviceCommunicationObject deviceCommObject)
		{
			IUIParameter visibilityParameter = deviceCommObject.CommunicationObject.ParentParameter;
			// Matching is by reference to the parent parameter; if no device parameter wraps it,
			// null is returned.
			foreach (IDeviceParameter dp in ((IDevice)deviceCommObject.Parent).DeviceParameters)
			{
				if(dp.Parameter == visibilityParameter)
					return dp;
			}
			return null;
		}
		#endregion

		#region Private methods
		private delegate int GetLifeDeviceConnection(IDevice device, bool localConnection, bool connectionless, uint accessKey, ref Guid riid, out IntPtr deviceManagement);
		#endregion

    }

}
