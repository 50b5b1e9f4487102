// Stand-in for the host's interop assembly WELROTRO.Interop.EtecFwk: the host's localisation and its
// formatter, with only the members that the plug-in calls.
using System;
using System.Globalization;
using WELROTRO.Interop.EtecDOM;

namespace WELROTRO.Interop.EtecFwk
{
	public interface ILocalise
	{
		void GetDefaultLCID(out uint lcid);
	}

	/// <summary>
	/// The host's language is the LCID of the current UI culture.
	/// </summary>
	public class LocaliseClass : ILocalise
	{
		public void GetDefaultLCID(out uint lcid)
		{
			lcid = (uint)CultureInfo.CurrentUICulture.LCID;
		}
	}

	public interface IFormatterParser
	{
		string Format(object value, string formatterName, int flags);
	}

	/// <summary>
	/// Formats a group address value as "main/middle/sub", or as "main/sub" when the open project uses
	/// two-level group addresses.
	/// </summary>
	public class FormatterParserClass : IFormatterParser
	{
		public string Format(object value, string formatterName, int flags)
		{
			if (formatterName != "eteC.GroupAddress")
				throw new ArgumentException("No formatter " + formatterName, "formatterName");

			int address = Convert.ToInt32(value);
			if (ProjectClass.Current != null && ProjectClass.Current.UsesTwoLevelGroupAddresses)
				return string.Format("{0}/{1}", address >> 11, address & 0x7FF);
			return string.Format("{0}/{1}/{2}", address >> 11, (address >> 8) & 0x7, address & 0xFF);
		}
	}
}
