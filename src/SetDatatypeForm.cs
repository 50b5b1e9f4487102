/*
 * Lets the user pick the EIB data type and subtype of one device communication object. The
 * constructor taking the object converts its communication length code to bits through Ets3Helper.
 * On Load, the data type list gets a "none" entry plus each data type from the object's DOM root
 * whose LengthInBit equals that size, the subtype list gets "none" plus the current type's
 * subtypes, and the current type and subtype are selected. Committing a different data type
 * rebuilds the subtype list and selects "none". OK writes both choices back to the object; Cancel
 * writes nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WELROTRO.Interop.EtecDOM;
using WELROTRO.Interop.EtecFwk;

namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// Summary description for SetDatatypeForm.
	/// </summary>
	public class SetDatatypeForm : System.Windows.Forms.Form
	{
		private readonly IDeviceCommunicationObject _deviceCommObject;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelDeviceCommObject;
		private System.Windows.Forms.Label labelDeviceCommObjectName;
		private System.Windows.Forms.GroupBox groupBoxDatatype;
		private System.Windows.Forms.ComboBox comboBoxDatatype;
		private System.Windows.Forms.GroupBox groupBoxSubType;
		private System.Windows.Forms.ComboBox comboBoxSubtype;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Stays -1 when the parameterless constructor is used; only "none" is listed then.
		/// </summary>
		private readonly short _communicationLengthInBits = -1;

		/// <summary>
		/// Combo box entry for a data type, displayed through ToString; a null data type stands for
		/// the "none" entry.
		/// </summary>
		private class DatatypeComboBoxItem
		{
			private readonly IEibDataType _dataType;

			public DatatypeComboBoxItem(IEibDataType dataType)
			{
				_dataType = dataType;
			}

			public IEibDataType DataType
			{
				get
				{
					return _dataType;
				}
			}

			public override string ToString()
			{
				if (_dataType == null)
					return "none";

				return _dataType.Name;
			}
		}

		/// <summary>
		/// Combo box entry for a subtype, displayed through ToString; a null subtype stands for the
		/// "none" entry.
		/// </summary>
		private class SubtypeComboBoxItem
		{
			private readonly IEibDataSubtype _subType;

			public SubtypeComboBoxItem(IEibDataSubtype subType)
			{
				_subType = subType;
			}

			public IEibDataSubtype SubType
			{
				get
				{
					return _subType;
				}
			}

			public override string ToString()
			{
				if (_subType == null)
					return "none";

				return _subType.Name;
			}
		}

		public SetDatatypeForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		public SetDatatypeForm(IDeviceCommunicationObject deviceCommObject) : this()
		{
			//
			// DeviceCommunicationObject
			//
			_deviceCommObject = deviceCommObject;

			// For example, length code 7 gives 8 bits, so only 8-bit data types are offered; an
			// unmapped code gives -1.
			_communicationLengthInBits = Ets3Helper.ConvertCommunicationLengthToSizeInBits(_deviceCommObject.CommunicationObjectLength);
		}

		private void SetDatatypeForm_Load(object sender, System.EventArgs e)
		{
			//
			// Fill datatype list
			//
			FillInDataTypes();

			//
			// DeviceCommunicationObject
			//
			if (_deviceCommObject != null)
			{
				labelDeviceCommObjectName.Text = _deviceCommObject.Name;

			}
			else
			{
				// Without an object both groups are disabled and nothing is selected, so OK
				// changes nothing.
				labelDeviceCommObjectName.Text = "none";
				groupBoxDatatype.Enabled = false;
				groupBoxSubType.Enabled = false;
				return;
			}
	
			//
			// Datatypes/Subtypes
			//
			FillInSubTypesFor(_deviceCommObject.EibDataType);
			// The subtype list must be filled before SelectCurrentSubtype searches it.
			SelectCurrentDatatype();
			SelectCurrentSubtype();
		}

		private void SelectCurrentDatatype()
		{
			foreach (DatatypeComboBoxItem item in comboBoxDatatype.Items)
			{
				// Compares references; if the current data type was filtered out by length, no
				// entry gets selected.
				if (item.DataType == _deviceCommObject.EibDataType)
				{
					comboBoxDatatype.SelectedItem = item;
					break;
				}
			}
		}

		private void SelectCurrentSubtype()
		{
			SelectSubtypeFor(_deviceCommObject.EibDataSubtype);
		}

		private void SelectSubtypeFor(IEibDataSubtype subType)
		{
			foreach (SubtypeComboBoxItem item in comboBoxSubtype.Items)
			{
				// Passing null selects the "none" entry.
				if (item.SubType == subType)
				{
					comboBoxSubtype.SelectedItem = item;
					break;
				}
			}
		}

		private void FillInSubTypesFor(IEibDataType dataType)
		{
			// Clearing first leaves "none" as the entry at index 0.
			comboBoxSubtype.Items.Clear();

			// add empty
			comboBoxSubtype.Items.Add(new SubtypeComboBoxItem(null));

			// add subtypes
			if (dataType != null)
			{
				foreach (IEibDataSubtype dataSubtype in dataType.EibDataSubtypes)
				{
					comboBoxSubtype.Items.Add(new SubtypeComboBoxItem(dataSubtype));
				}
			}
		}
		
		private void FillInDataTypes()
		{
			comboBoxDatatype.Items.Clear();

			// add empty
			comboBoxDatatype.Items.Add(new DatatypeComboBoxItem(null));

			// add datatypes; without a communication object only "none" is listed
			if (_deviceCommObject == null)
				return;
			foreach (IEibDataType dataType in _deviceCommObject.DomRoot.Welrotro.EibDataTypes)
			{
				// filter
				if (dataType.LengthInBit == _communicationLengthInBits)
				{
					comboBoxDatatype.Items.Add(new DatatypeComboBoxItem(dataType));
				}
			}
		}

		private void comboBoxDatatype_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// SelectionChangeCommitted is raised only by user selection, not by the SelectedItem
			// assignments made during Load.
			DatatypeComboBoxItem dataTypeComboBoxItem = comboBoxDatatype.SelectedItem as DatatypeComboBoxItem;
			IEibDataType dataType = dataTypeComboBoxItem.DataType;

			FillInSubTypesFor(dataType);
			// The previous subtype belongs to the old type, so the subtype resets to "none".
			SelectSubtypeFor(null);
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if (_deviceCommObject != null)
			{
				// A combo box without a selection (the current value is not listed) keeps the current value.
				DatatypeComboBoxItem datatypeComboBoxItem = comboBoxDatatype.SelectedItem as DatatypeComboBoxItem;
				SubtypeComboBoxItem subtypeComboBoxItem = comboBoxSubtype.SelectedItem as SubtypeComboBoxItem;
				
				// DataType
				IEibDataType dataType = datatypeComboBoxItem != null ? datatypeComboBoxItem.DataType : _deviceCommObject.EibDataType;
				// DataSubtype
				IEibDataSubtype dataSubtype = subtypeComboBoxItem != null ? subtypeComboBoxItem.SubType : _deviceCommObject.EibDataSubtype;

				// set new values
				_deviceCommObject.EibDataType = (EibDataType) dataType;
				// A null interface reference casts to null, so choosing "none" clears the data
				// type or subtype.
				_deviceCommObject.EibDataSubtype = (EibDataSubtype) dataSubtype;
			}
		}

		#region Windows Form Designer generated code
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

		private void InitializeComponent()
		{
			this.labelDeviceCommObject = new System.Windows.Forms.Label();
			this.labelDeviceCommObjectName = new System.Windows.Forms.Label();
			this.groupBoxDatatype = new System.Windows.Forms.GroupBox();
			this.groupBoxSubType = new System.Windows.Forms.GroupBox();
			this.comboBoxDatatype = new System.Windows.Forms.ComboBox();
			this.comboBoxSubtype = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBoxDatatype.SuspendLayout();
			this.groupBoxSubType.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelDeviceCommObject
			// 
			this.labelDeviceCommObject.AllowDrop = true;
			this.labelDeviceCommObject.AutoSize = true;
			this.labelDeviceCommObject.Location = new System.Drawing.Point(13, 13);
			this.labelDeviceCommObject.Name = "labelDeviceCommObject";
			this.labelDeviceCommObject.Size = new System.Drawing.Size(28, 13);
			this.labelDeviceCommObject.TabIndex = 0;
			this.labelDeviceCommObject.Text = "CO: ";
			// 
			// labelDeviceCommObjectName
			// 
			this.labelDeviceCommObjectName.AutoSize = true;
			this.labelDeviceCommObjectName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelDeviceCommObjectName.Location = new System.Drawing.Point(48, 13);
			this.labelDeviceCommObjectName.Name = "labelDeviceCommObjectName";
			this.labelDeviceCommObjectName.Size = new System.Drawing.Size(36, 15);
			this.labelDeviceCommObjectName.TabIndex = 1;
			this.labelDeviceCommObjectName.Text = "<CO>";
			// 
			// groupBoxDatatype
			// 
			this.groupBoxDatatype.Controls.Add(this.comboBoxDatatype);
			this.groupBoxDatatype.Location = new System.Drawing.Point(16, 39);
			this.groupBoxDatatype.Name = "groupBoxDatatype";
			this.groupBoxDatatype.Size = new System.Drawing.Size(224, 56);
			this.groupBoxDatatype.TabIndex = 2;
			this.groupBoxDatatype.TabStop = false;
			this.groupBoxDatatype.Text = "EibDataType";
			// 
			// groupBoxSubType
			// 
			this.groupBoxSubType.Controls.Add(this.comboBoxSubtype);
			this.groupBoxSubType.Location = new System.Drawing.Point(246, 39);
			this.groupBoxSubType.Name = "groupBoxSubType";
			this.groupBoxSubType.Size = new System.Drawing.Size(224, 56);
			this.groupBoxSubType.TabIndex = 3;
			this.groupBoxSubType.TabStop = false;
			this.groupBoxSubType.Text = "EibDataSubtype";
			// 
			// comboBoxDatatype
			// 
			this.comboBoxDatatype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDatatype.FormattingEnabled = true;
			this.comboBoxDatatype.Location = new System.Drawing.Point(6, 19);
			this.comboBoxDatatype.Name = "comboBoxDatatype";
			this.comboBoxDatatype.Size = new System.Drawing.Size(212, 21);
			this.comboBoxDatatype.TabIndex = 0;
			this.comboBoxDatatype.SelectionChangeCommitted += new System.EventHandler(this.comboBoxDatatype_SelectionChangeCommitted);
			// 
			// comboBoxSubtype
			// 
			this.comboBoxSubtype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSubtype.FormattingEnabled = true;
			this.comboBoxSubtype.Location = new System.Drawing.Point(6, 19);
			this.comboBoxSubtype.Name = "comboBoxSubtype";
			this.comboBoxSubtype.Size = new System.Drawing.Size(212, 21);
			this.comboBoxSubtype.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(314, 107);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(395, 107);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// SetDatatypeForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(489, 142);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBoxSubType);
			this.Controls.Add(this.groupBoxDatatype);
			this.Controls.Add(this.labelDeviceCommObjectName);
			this.Controls.Add(this.labelDeviceCommObject);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetDatatypeForm";
			this.Text = "SetDatatypeForm";
			this.Load += new System.EventHandler(this.SetDatatypeForm_Load);
			this.groupBoxDatatype.ResumeLayout(false);
			this.groupBoxSubType.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
