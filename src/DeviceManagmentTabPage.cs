using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WELROTRO.Interop.EtecDOM;
using WELROTRO.Interop.EtecHawk;
using WELROTRO.Hawk.Utils;

namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// Summary description for DeviceManagmentTabPage.
	/// </summary>
	public class DeviceManagmentTabPage : System.Windows.Forms.TabPage, IUpdateable, IHawkUICallback
	{
		#region private

		private IDevice			_theDevice;
		private DeviceManagement _deviceManagement;

		# region our GUI - here we show how to use the online services of the eteC Hawk framework
		private System.Windows.Forms.Button buttonReadMaskVersion;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelMaskVersion;
		# endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region construction

		public DeviceManagmentTabPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.Text				= "online device managment";
			// The width is taken from the page size at construction; anchoring then stretches the
			// label with the page.
			int width			= this.Size.Width - 40;
			this.buttonReadMaskVersion.Location = new Point(20,20);
			this.buttonReadMaskVersion.Width = 150;
			this.buttonReadMaskVersion.Click += new EventHandler(buttonReadMaskVersion_Click);
			this.buttonReadMaskVersion.Anchor = AnchorStyles.Left | AnchorStyles.Top;
			this.labelMaskVersion.Location = new Point(200,20);
			this.labelMaskVersion.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			this.labelMaskVersion.BorderStyle = BorderStyle.Fixed3D;
			this.labelDescription.Location = new Point(20,50);
			this.labelDescription.Width = width;
			this.labelDescription.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			this.Controls.Add(this.buttonReadMaskVersion);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.labelMaskVersion);
		}
		#endregion
#region disposal
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonReadMaskVersion = new System.Windows.Forms.Button();
			this.labelDescription = new System.Windows.Forms.Label();
			this.labelMaskVersion = new System.Windows.Forms.Label();

			this.buttonReadMaskVersion.Location = new System.Drawing.Point(17, 17);
			this.buttonReadMaskVersion.Name = "buttonReadMaskVersion";
			this.buttonReadMaskVersion.TabIndex = 0;
			this.buttonReadMaskVersion.Text = "&Read mask version";

			this.labelDescription.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.labelDescription.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelDescription.Location = new System.Drawing.Point(188, 17);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.TabIndex = 1;

		}
		#endregion

		#region The IUpdateable interface implementation - the eteC framework expects cards implementing these methods
		/// <summary>
		/// Only stores the device; no bus connection is made until the button is clicked.
		/// </summary>
		public void Initialize(IDevice theDevice)
		{
			_theDevice = theDevice;
		}

		/// <summary>
		/// no need to implement the UpdateFor - we don't use this method.
		/// </summary>
		/// <param name="forThis"></param>
		public void UpdateFor(object forThis)
		{
			// unused anyway
		}

		#endregion

		#region our online interaction

		#region IHawkUICallback Members

		public void QueryContinue()
		{
		}

		public void OnProgress(uint ulProgress, uint ulProgressMax, uint ulStatusCode, string szStatusText)
		{
			// Only the status text is shown; the progress counters are not used.
			this.labelDescription.Text = szStatusText;
		}
		
		public void OnError( int hr, WELROTRO.Interop.EtecHawk.IErrorInfo pErrorInfo, uint uMbType)
		{
			if (pErrorInfo != null)
			{
				string sErrorDescription;
				pErrorInfo.GetDescription(out sErrorDescription);
				this.labelDescription.Text = sErrorDescription;
			}
			else
			{
			// For example, hr -1 prints "HRESULT: FFFFFFFF"; the uint cast shows negative values
			// as eight hex digits.
			this.labelDescription.Text = "HRESULT: "+((uint)hr).ToString("X8");
			}
		}

		public void GetLCID(out uint plcid)
		{
			plcid = 0;
		}


		#endregion

		# region the buttons



		/// <summary>
		/// The management object is created on the first click and then reused. If its constructor
		/// throws, the field stays null, Disconnect is skipped and the next click tries again.
		/// </summary>
		private void buttonReadMaskVersion_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.labelMaskVersion.Text = "";
				if (this._deviceManagement == null)
				{
					// Ok, we haven't done anything yet. Create a device management object in order to interact with the bus
					this._deviceManagement	= new DeviceManagement(this.Handle, this._theDevice, false, true, uint.MaxValue);
				}
				
				// make the library to query the interface object from the project file (if configured so - not done yet) and make a connection
				// to the bus interface.
				this._deviceManagement.Connect();
				// query the device descriptor (after this happend the library has received the actual data from the physical device).
				IDeviceDescriptor desc	= this._deviceManagement.GetDeviceDescriptor();
				// the library wrote an integer value back to us. This value is 16 bits wide and split in two values, one in every byte. the upper 4 bits are the mask version 
				// integer and the lower 4 bits represent the first 4 bits of the fractional part after the decimal point of the mask version. (Yes, I know this is not precise 
				// enough but is used in most cases.)
				ushort maskVersion = 0;
				// Only the low byte is used: bits 4-7 give the part before the dot and bits 0-3
				// the part after, each printed in decimal. For example, 0x25 gives "2.5" and 0x2A
				// gives "2.10".
				desc.GetMaskVersion(out maskVersion);
				// ok, format a string for fun
				this.labelMaskVersion.Text	= string.Format("{0}.{1}", ((maskVersion&0xf0) >> 4), (maskVersion&0x0f));
			}
			catch(Exception)
			{
				// Every failure shows the same message; the exception details are not kept.
				MessageBox.Show("Error occurred!");
			}
			finally
			{
				// Runs even when Connect or the descriptor read failed.
				if (this._deviceManagement != null)
				{
					this._deviceManagement.Disconnect();
				}
			}
		}

		# endregion



		#endregion

	}
}
