// Stand-in for the eteC host tool: opens a project file, starts the plug-in's ParameterDialog for one of
// its devices, as the host does, and saves the project file when the dialog closes.
using System;
using System.Xml.Linq;
using WELROTRO.EtecSdkUIPlugInDemo;
using WELROTRO.Interop.EtecDOM;

namespace WELROTRO.EtecHost
{
	/// <summary>
	/// EtecHost.exe &lt;project file&gt; &lt;device name&gt;
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("Usage: EtecHost <project file> <device name>");
				return 1;
			}

			XDocument document;
			try
			{
				document = XDocument.Load(args[0]);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Cannot open project file {0}: {1}", args[0], e.Message);
				return 1;
			}

			IDevice device = new ProjectClass(document).FindDevice(args[1]);
			if (device == null)
			{
				Console.Error.WriteLine("No device '{0}' in {1}", args[1], args[0]);
				return 1;
			}

			new ParameterDialog().StartForThisDevice(device);
			document.Save(args[0]);
			return 0;
		}
	}
}
