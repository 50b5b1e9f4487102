using WELROTRO.Interop.EtecDOM;

namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// Implemented by the controls of ParameterDialog that show the device. Initialize is called once
	/// when the dialog loads; UpdateFor tells them that something they show has changed.
	/// </summary>
	public interface IUpdateable
	{
		void Initialize(IDevice theDevice);

		void UpdateFor(object forThis);
	}
}
