// Stand-in for the Hawk library (WELROTRO.Hawk.Utils) and its interop interfaces (WELROTRO.Interop.EtecHawk),
// with only the members that the plug-in calls or implements. There is no bus here: the device answers
// with the MaskVersion (hex) of its element in the project file, and a device without one does not answer.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WELROTRO.Interop.EtecDOM;
using WELROTRO.Interop.EtecHawk;

namespace WELROTRO.Interop.EtecHawk
{
	public interface IHawkUICallback
	{
		void QueryContinue();
		void OnProgress(uint ulProgress, uint ulProgressMax, uint ulStatusCode, string szStatusText);
		void OnError(int hr, IErrorInfo pErrorInfo, uint uMbType);
		void GetLCID(out uint plcid);
	}

	public interface IErrorInfo
	{
		void GetDescription(out string pBstrDescription);
	}

	public interface IDeviceDescriptor
	{
		void GetMaskVersion(out ushort pMaskVersion);
	}
}

namespace WELROTRO.Hawk.Utils
{
	/// <summary>
	/// Connects to one device and reads its device descriptor, telling the window's IHawkUICallback
	/// about progress and errors.
	/// </summary>
	public class DeviceManagement
	{
		private const int E_FAIL	= unchecked((int)0x80004005);
		private const uint STEPS	= 3;

		private readonly IHawkUICallback _callback;
		private readonly DeviceClass _device;
		private bool _connected;

		public DeviceManagement(IntPtr hwnd, IDevice device, bool localConnection, bool connectionless, uint accessKey)
		{
			_callback	= Control.FromHandle(hwnd) as IHawkUICallback;
			_device		= (DeviceClass)device;
		}

		public void Connect()
		{
			OnProgress(1, string.Format("Connecting to {0}...", _device.Name));
			_connected = true;
		}

		public IDeviceDescriptor GetDeviceDescriptor()
		{
			if (!_connected)
				throw new InvalidOperationException("Not connected.");

			OnProgress(2, "Reading the device descriptor...");
			if (_device.MaskVersion == null)
			{
				string description = string.Format("{0} does not answer.", _device.Name);
				if (_callback != null)
					_callback.OnError(E_FAIL, new ErrorInfo(description), 0);
				throw new COMException(description, E_FAIL);
			}
			OnProgress(STEPS, "Device descriptor read.");
			return new DeviceDescriptor(ushort.Parse(_device.MaskVersion, NumberStyles.HexNumber));
		}

		public void Disconnect()
		{
			_connected = false;
		}

		private void OnProgress(uint progress, string text)
		{
			if (_callback != null)
				_callback.OnProgress(progress, STEPS, 0, text);
		}

		private class ErrorInfo : IErrorInfo
		{
			private readonly string _description;

			public ErrorInfo(string description)
			{
				_description = description;
			}

			public void GetDescription(out string pBstrDescription)
			{
				pBstrDescription = _description;
			}
		}

		private class DeviceDescriptor : IDeviceDescriptor
		{
			private readonly ushort _maskVersion;

			public DeviceDescriptor(ushort maskVersion)
			{
				_maskVersion = maskVersion;
			}

			public void GetMaskVersion(out ushort pMaskVersion)
			{
				pMaskVersion = _maskVersion;
			}
		}
	}
}
