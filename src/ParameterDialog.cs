/*
 * Shows a modal editor for one device's parameters. StartForThisDevice stores the device and opens
 * the dialog, and the Load handler first passes that device to every nested control implementing
 * IUpdateable, then builds the tabs. The first tab is a DeviceManagmentTabPage, and each page
 * parameter, ordered by UniqueNumber, gets its own tab holding a label and an input control for
 * each child parameter, ordered by DisplayOrder. Each input control is recorded in
 * _parameterToControl, and when it validates, the matching device parameter receives the control's
 * value, with a message box shown if the write throws.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using WELROTRO.Interop.EtecDOM;

namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// Summary description for ParameterDialog.
	/// </summary>
	public class ParameterDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelDeviceCOs;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelUIParameter;
		private AddressTreeView treeViewGroups;
		private System.Windows.Forms.Splitter splitter2;
		private DeviceCommunicationObjectListView listViewDeviceCOs;
		private System.Windows.Forms.TabControl tabControlParameters;
		private System.Windows.Forms.StatusBar statusBar;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private IDevice _theDevice;
		/// <summary>
		/// Maps an input control's hash code to the IDeviceParameter it edits;
		/// AddControlsToTabPageForDependentParameters fills it, control_Validated reads it, and
		/// LoadParameters clears it before rebuilding.
		/// </summary>
		private SortedList _parameterToControl = new SortedList();

		public ParameterDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The device is stored before ShowDialog because the Load handler, raised during
		/// ShowDialog, reads _theDevice.
		/// </summary>
		public DialogResult StartForThisDevice(IDevice theDevice)
		{
			_theDevice = theDevice;
			return ShowDialog();
		}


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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelDeviceCOs = new System.Windows.Forms.Panel();
			this.listViewDeviceCOs = new DeviceCommunicationObjectListView();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.treeViewGroups = new AddressTreeView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelUIParameter = new System.Windows.Forms.Panel();
			this.tabControlParameters = new System.Windows.Forms.TabControl();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.panelDeviceCOs.SuspendLayout();
			this.panelUIParameter.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelDeviceCOs
			// 
			this.panelDeviceCOs.Controls.Add(this.listViewDeviceCOs);
			this.panelDeviceCOs.Controls.Add(this.splitter2);
			this.panelDeviceCOs.Controls.Add(this.treeViewGroups);
			this.panelDeviceCOs.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelDeviceCOs.Location = new System.Drawing.Point(0, 0);
			this.panelDeviceCOs.Name = "panelDeviceCOs";
			this.panelDeviceCOs.Size = new System.Drawing.Size(728, 208);
			this.panelDeviceCOs.TabIndex = 0;
			// 
			// listViewDeviceCOs
			// 
			this.listViewDeviceCOs.AllowDrop = true;
			this.listViewDeviceCOs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewDeviceCOs.FullRowSelect = true;
			this.listViewDeviceCOs.Location = new System.Drawing.Point(219, 0);
			this.listViewDeviceCOs.MultiSelect = false;
			this.listViewDeviceCOs.Name = "listViewDeviceCOs";
			this.listViewDeviceCOs.Size = new System.Drawing.Size(509, 208);
			this.listViewDeviceCOs.TabIndex = 2;
			this.listViewDeviceCOs.View = System.Windows.Forms.View.Details;
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(216, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(3, 208);
			this.splitter2.TabIndex = 1;
			this.splitter2.TabStop = false;
			// 
			// treeViewGroups
			// 
			this.treeViewGroups.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewGroups.ImageIndex = -1;
			this.treeViewGroups.Location = new System.Drawing.Point(0, 0);
			this.treeViewGroups.Name = "treeViewGroups";
			this.treeViewGroups.SelectedImageIndex = -1;
			this.treeViewGroups.Size = new System.Drawing.Size(216, 208);
			this.treeViewGroups.TabIndex = 0;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 208);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(728, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// panelUIParameter
			// 
			this.panelUIParameter.Controls.Add(this.tabControlParameters);
			this.panelUIParameter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelUIParameter.Location = new System.Drawing.Point(0, 211);
			this.panelUIParameter.Name = "panelUIParameter";
			this.panelUIParameter.Size = new System.Drawing.Size(728, 274);
			this.panelUIParameter.TabIndex = 2;
			// 
			// tabControlParameters
			// 
			this.tabControlParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControlParameters.Location = new System.Drawing.Point(0, 0);
			this.tabControlParameters.Name = "tabControlParameters";
			this.tabControlParameters.SelectedIndex = 0;
			this.tabControlParameters.Size = new System.Drawing.Size(728, 248);
			this.tabControlParameters.TabIndex = 0;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 463);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(728, 22);
			this.statusBar.TabIndex = 3;
			// 
			// ParameterDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(728, 485);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.panelUIParameter);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelDeviceCOs);
			this.Name = "ParameterDialog";
			this.Text = "ParameterDialog";
			this.Load += new System.EventHandler(this.ParameterDialog_Load);
			this.panelDeviceCOs.ResumeLayout(false);
			this.panelUIParameter.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Create a TabPage for each Page-Parameter and populate it
		/// with controls for it's dependent parameters.
		/// </summary>
		private void LoadParameters()
		{
			// Keyed by UniqueNumber, so the page tabs come out in ascending number order;
			// SortedList.Add throws on a duplicate key.
			SortedList sl = new SortedList();

			foreach (IDeviceParameter dp in _theDevice.DeviceParameters)
			{
				if(dp.Parameter.IsPageParameter)
					sl.Add(dp.Parameter.UniqueNumber, dp);
			}

			// Clearing the tabs and the map together keeps controls from an earlier load from
			// resolving to parameters.
			tabControlParameters.TabPages.Clear();
			_parameterToControl.Clear();
			// The device-management tab always comes first, ahead of every page tab, and receives
			// the device through its own Initialize call.
			DeviceManagmentTabPage dmtp = new DeviceManagmentTabPage();
			tabControlParameters.TabPages.Add(dmtp);
			dmtp.Initialize(_theDevice);
			foreach (IDeviceParameter dp in sl.Values)
			{
				TabPage tabPage = new TabPage(dp.Parameter.Description);
				tabControlParameters.TabPages.Add(tabPage);
				AddControlsToTabPageForDependentParameters(dp, tabPage);
			}
		}

		
		/// <summary>
		/// Create a Label (using the dependent parameters description as text)
		/// and a control (depending on the parameters values) to set the
		/// parameter value.
		/// For this demonstration purposes, the supported parameter types are 
		/// Numeric, Text and Enumeration.
		/// </summary>
		private void AddControlsToTabPageForDependentParameters(IDeviceParameter parameter, TabPage tabPage)
		{
			Size labelSize = new Size(150, 15);
			Size controlSize = new Size(100, 15);
			int internalOffset = 5;
			Point curPos = new Point(10, 10);

			SortedList sl = new SortedList();

			// Walks the whole sibling collection and keeps only parameters whose parent is this
			// page parameter; keying by DisplayOrder sorts the rows, and two children sharing a
			// DisplayOrder make Add throw.
			foreach (IDeviceParameter sdp in parameter.ParentCollection)
			{
				if(sdp.Parameter.ParentParameter == parameter.Parameter)
					sl.Add(sdp.Parameter.DisplayOrder, sdp);
			}

			foreach (IDeviceParameter dp in sl.Values)
			{

				Label label = new Label();
				label.Text = dp.Parameter.Description;
				label.Location = curPos;
				label.Size = labelSize;
				tabPage.Controls.Add(label);

				// The control sits right of its label: with curPos at (10, 10), X = 10 + 150 + 5 =
				// 165.
				Point ctlPos = new Point(curPos.X + labelSize.Width + internalOffset, curPos.Y);
				System.Windows.Forms.Control control = null;

				IParameterType type = dp.Parameter.ParameterType;
				// Boolean and enum types get a combo box, signed and unsigned integers a
				// NumericUpDown, normal strings a TextBox; any other base type gets its label
				// only.
				switch(type.BaseType)
				{
					case EtecBaseType.BaseTypeBoolean:
					case EtecBaseType.BaseTypeEnum:
					{
						control = new ComboBox();
						control.Size = controlSize;
						control.Location = ctlPos;
						foreach (IParameterEnumValue pev in type.ParameterEnumValues)
						{
							int idx = (control as ComboBox).Items.Add(pev.DisplayedValue);
							// Preselects the entry whose RealValue equals the current value; if
							// none matches, the combo box stays without a selection.
							if(Convert.ToInt32(dp.Value) == pev.RealValue)
								(control as ComboBox).SelectedIndex = idx;
						}
						tabPage.Controls.Add(control);
						break;
					}
					case EtecBaseType.BaseTypeSignedInteger:
					case EtecBaseType.BaseTypeUnsignedInteger:
					{
						control = new NumericUpDown();
						control.Size = controlSize;
						control.Location = ctlPos;
						(control as NumericUpDown).Minimum = Convert.ToDecimal(type.MinimumValue);
						(control as NumericUpDown).Maximum = Convert.ToDecimal(type.MaximumValue);
						// Minimum and Maximum are set before Value because NumericUpDown throws
						// ArgumentOutOfRangeException for a value outside its range.
						tabPage.Controls.Add(control);
						(control as NumericUpDown).Value = Convert.ToDecimal(dp.Value);
						break;
					}
					case EtecBaseType.BaseTypeNormalString:
					{
						control = new TextBox();
						control.Size = controlSize;
						control.Location = ctlPos;
						(control as TextBox).MaxLength = type.SizeInBits/8;
						tabPage.Controls.Add(control);
						(control as TextBox).Text = Convert.ToString(dp.Value);
						break;
					}
				}
				// The row position advances only when a control was created; the next row then
				// starts at Y = 10 + 15 + 5 = 30.
				if(control != null)
				{
					control.Validated += new EventHandler(control_Validated);
					
					_parameterToControl.Add(control.GetHashCode(), dp);
					curPos.Y += labelSize.Height + internalOffset;
				}
			}
		}

		/// <summary>
		/// ParameterDialog_Load
		/// calls Initialize on all Controls that implement IUpdateable
		/// and then loads the device parameters
		/// </summary>
		private void ParameterDialog_Load(object sender, System.EventArgs e)
		{
			// The parameter tabs do not exist yet, so this walk reaches only the designer-made
			// controls.
			foreach (Control c in Controls)
			{
				RecursiveInitializeControls(c);
			}

			LoadParameters();
		}

		/// <summary>
		/// RecursiveInitializeControls
		/// recursively tours through the Controls and initializes all Controls
		/// that implement IUpdateable.
		/// </summary>
		private void RecursiveInitializeControls(System.Windows.Forms.Control control)
		{
			// Visits each control before its children, depth first, so every nested IUpdateable
			// receives the device.
			if(control is IUpdateable)
			{
				(control as IUpdateable).Initialize(_theDevice);
			}
			foreach (Control c in control.Controls)
			{
				RecursiveInitializeControls(c);
			}
		}

		/// <summary>
		/// control_Validated
		/// </summary>
		private void control_Validated(object sender, System.EventArgs e)
		{
			// A value that the device rejects leaves the parameter unchanged, and the user is told.
			try
			{
				// Senders not found in the map are ignored.
				if(_parameterToControl.ContainsKey(sender.GetHashCode()))
				{
					IDeviceParameter dp = (IDeviceParameter) _parameterToControl[sender.GetHashCode()];

					if (sender is TextBox)
					{
						dp.Value = (sender as TextBox).Text;
					}
					else if(sender is NumericUpDown)
					{
						dp.Value = (sender as NumericUpDown).Value;
					}
					else if(sender is ComboBox)
					{
						// The combo box shows DisplayedValue text, so the selected text is mapped
						// back to its enum value to write RealValue.
						IParameterEnumValue pev = GetParameterEnumValueForParameterAndDisplayedValue(dp, 
							((string)(sender as ComboBox).SelectedItem));

						if (pev != null)
							dp.Value = pev.RealValue;
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Parameter not set");
			}
		}

		/// <summary>
		/// GetParameterEnumValueForParameterAndDisplayedValue
		/// </summary>
		private IParameterEnumValue GetParameterEnumValueForParameterAndDisplayedValue
			(IDeviceParameter parameter, string displayedValue)
		{
			// The first enum value with matching text wins if several share a displayed value.
			foreach (IParameterEnumValue childParameterEnumValue in 
				parameter.Parameter.ParameterType.ParameterEnumValues)
			{
				if(childParameterEnumValue.DisplayedValue == displayedValue)
					return childParameterEnumValue;
			}
			// Null when no enum value shows this text, e.g. a combo box without a selection; the
			// caller then leaves the parameter unchanged.
			return null;
		}
	}
}
