using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WELROTRO.Interop.EtecFwk;
using WELROTRO.Interop.EtecDOM;

namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// Summary description for DeviceCommunicationObjectListView.
	/// </summary>
	public partial class DeviceCommunicationObjectListView : System.Windows.Forms.ListView, IUpdateable
	{
		#region class DcoListItem

		private class DcoListItem : ListViewItem
		{
			private IDeviceCommunicationObject _deviceCommObject;
			static private IFormatterParser s_parser	= new FormatterParserClass();

			public DcoListItem(IDeviceCommunicationObject deviceCommObject)
			{
				_deviceCommObject = deviceCommObject;
				SetItemText();
				FillInSubItems();
			}

			private void SetItemText()
			{
				short bits = Ets3Helper.ConvertCommunicationLengthToSizeInBits(_deviceCommObject.CommunicationObjectLength);

				// Multiples of 8 are shown in bytes. For example, 16 bits gives "(2 byte)", while
				// 1 or 4 bits give "(1 bit)" or "(4 bit)".
				if (bits%8 == 0)
				{
					Text = string.Format("{0} ({1} byte)", _deviceCommObject.Name, bits/8);
				}
				else
				{
					Text = string.Format("{0} ({1} bit)", _deviceCommObject.Name, bits);
				}
			}

			/// <summary>
			/// SubItems.Clear also drops column 0, which holds the name, so the text has to be set
			/// again before the other sub-items are appended. This keeps each value under its
			/// column.
			/// </summary>
			public void Update()
			{
				SubItems.Clear();
				SetItemText();
				FillInSubItems();
			}

			/// <summary>
			/// The order must match the headers added in Initialize: Visible, Associations,
			/// EibDataType, EibDataSubType. A missing type or subtype shows "not set".
			/// </summary>
			private void FillInSubItems()
			{
				// visible
				SubItems.Add(_deviceCommObject.Visible.ToString());
				// associations
				SubItems.Add(MakeListOfAssociations());

				// datatype
				if (_deviceCommObject.EibDataType != null)
					SubItems.Add(string.Format("{0} (ID={1};LengthInBit={2})", _deviceCommObject.EibDataType.Name, _deviceCommObject.EibDataType.ID, _deviceCommObject.EibDataType.LengthInBit));
				else
					SubItems.Add("not set");
				// datasubtype
				if (_deviceCommObject.EibDataSubtype != null)
					SubItems.Add(string.Format("{0} (ID={1})", _deviceCommObject.EibDataSubtype.Name, _deviceCommObject.EibDataSubtype.ID));
				else
					SubItems.Add("not set");
			}

			/// <summary>
			/// Each address is followed by a space, with "(s)" when the association sends. No
			/// associations yield an empty string.
			/// </summary>
			private string MakeListOfAssociations()
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				foreach (IAssociation assoc in _deviceCommObject.Associations)
				{
					builder.AppendFormat("{0}", s_parser.Format(assoc.GroupAddress.GroupAddress, "eteC.GroupAddress", 0));
					if (assoc.Send)
						builder.Append("(s)");
					builder.Append(" ");
				}

				return builder.ToString();
			}

			public IDeviceCommunicationObject DeviceCommunicationObject
			{
				get { return _deviceCommObject;}
			}
		}

		#endregion

		private System.Windows.Forms.ContextMenu contextMenuDcoList;
		private System.Windows.Forms.MenuItem menuItemSetDcoVisible;
		private System.Windows.Forms.MenuItem menuItemRemoveAssoc;
		private System.Windows.Forms.MenuItem menuItemSetDatatype;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DeviceCommunicationObjectListView()
		{
			InitializeComponent();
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


		private void LoadDeviceCommunicationObjects(IDeviceCommunicationObjects deviceCommObjects)
		{
			Items.Clear();
			
			foreach (IDeviceCommunicationObject deviceCommObject in deviceCommObjects)
			{
				Items.Add(new DcoListItem(deviceCommObject));
			}
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.contextMenuDcoList = new System.Windows.Forms.ContextMenu();
			this.menuItemSetDcoVisible = new System.Windows.Forms.MenuItem();
			this.menuItemRemoveAssoc = new System.Windows.Forms.MenuItem();
			this.menuItemSetDatatype = new System.Windows.Forms.MenuItem();
			this.contextMenuDcoList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								this.menuItemSetDcoVisible,
																								this.menuItemRemoveAssoc,
																								this.menuItemSetDatatype});
			this.contextMenuDcoList.Popup += new System.EventHandler(this.contextMenuDcoList_Popup);
			// 
			// menuItemSetDcoVisible
			// 
			this.menuItemSetDcoVisible.Index = 0;
			this.menuItemSetDcoVisible.Text = "&Visible";
			this.menuItemSetDcoVisible.Click += new System.EventHandler(this.menuItemSetDcoVisible_Click);
			// 
			// menuItemRemoveAssoc
			// 
			this.menuItemRemoveAssoc.Index = 1;
			this.menuItemRemoveAssoc.Text = "&Remove group address...";
			this.menuItemRemoveAssoc.Click += new System.EventHandler(this.menuItemRemoveAssoc_Click);
			// 
			// menuItemSetDatatype
			// 
			this.menuItemSetDatatype.Index = 2;
			this.menuItemSetDatatype.Text = "&Set EibDataType...";
			this.menuItemSetDatatype.Click += new System.EventHandler(this.menuItemSetDatatype_Click);
			this.AllowDrop = true;
			this.ContextMenu = this.contextMenuDcoList;
			this.DoubleClick += new System.EventHandler(this.DeviceCommunicationObjectListView_DoubleClick);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.DeviceCommunicationObjectListView_DragOver);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DeviceCommunicationObjectListView_DragDrop);

		}
		#endregion

		#region IUpdateable implementation
		/// <summary>
		/// Columns are appended on every call, so this expects one call per instance. Their order
		/// decides where the FillInSubItems values appear.
		/// </summary>
		public void Initialize(IDevice theDevice)
		{
			// add columns
			ColumnHeader headerName	= new ColumnHeader();
			headerName.Text		= "Name";
			headerName.Width	= 200;
			this.Columns.Add(headerName);

			ColumnHeader headerVisible	= new ColumnHeader();
			headerVisible.Text			= "Visible";
			headerVisible.Width			= 60;
			this.Columns.Add(headerVisible);

			ColumnHeader headerAssociations	= new ColumnHeader();
			headerAssociations.Text		= "Associations";
			headerAssociations.Width	= 300;
			this.Columns.Add(headerAssociations);

			ColumnHeader headerDatatype	= new ColumnHeader();
			headerDatatype.Text			= "EibDataType";
			headerDatatype.Width		= 300;
			this.Columns.Add(headerDatatype);

			ColumnHeader headerDatasubtype	= new ColumnHeader();
			headerDatasubtype.Text		= "EibDataSubType";
			headerDatasubtype.Width		= 300;
			this.Columns.Add(headerDatasubtype);

			LoadDeviceCommunicationObjects(theDevice.DeviceCommunicationObjects);
			
		}

		public void UpdateFor(object forThis)
		{
			// Do nothing here. Just for the sake of completness at this point.

			// If you want to change the content of the list you could use this method. 
		}
		#endregion

		/// <summary>
		/// Returns the selected item in the list if it's a eteC.DeviceCommunicationObject item. Returns null if no item is selected.
		/// </summary>
		/// <returns></returns>
		private DcoListItem GetSelectedItem()
		{
			if (SelectedItems.Count > 0)
			{
				ListViewItem item = SelectedItems[0];
				if (item is DcoListItem)
					return item as DcoListItem;
			}

			return null;
		}

		/// <summary>
		/// Returns the list item in the list at position 'here' if it's a eteC.DeviceCommunicationObject item. Returns null if list item doesn't exist.
		/// </summary>
		/// <param name="here"></param>
		/// <returns></returns>
		private DcoListItem GetItemFromPoint(Point here)
		{
			System.Windows.Forms.ListViewItem hitItem	= this.GetItemAt(here.X, here.Y);
			if (hitItem != null)
				if (hitItem is DcoListItem)
					return hitItem as DcoListItem;

			return null;
		}

		/// <summary>
		/// Searches the card's visible device communication objects for an object with the same communication object number. Returns null if none was found.
		/// </summary>
		/// <param name="forThis"></param>
		/// <returns></returns>
		private IDeviceCommunicationObject GetDeviceCommunicationObjectSameNumberVisible(IDeviceCommunicationObject forThis)
		{
			// A visible object is its own answer. Otherwise the first visible object in the same
			// collection with the same number is returned.
			if (forThis.Visible)
				return forThis;

			IDeviceCommunicationObjects collection	= (IDeviceCommunicationObjects)forThis.ParentCollection;
			foreach (IDeviceCommunicationObject dco in collection)
			{
				if ((dco.CommunicationObjectNumber == forThis.CommunicationObjectNumber) &&
					(dco.Visible == true))
					return dco;
			}

			return null;
		}

		/// <summary>
		/// Changes the visiblity of the device communication object to the desired value. This includes
		/// changing the value of the associated ETS3 parameter to the base value of the associated group of parameter nodes.
		/// </summary>
		/// <param name="deviceCommObject"></param>
		/// <param name="visible"></param>
		private void SetDeviceCommunicationObjectVisibility(IDeviceCommunicationObject deviceCommObject, bool visible)
		{
			// Visibility is not set on the object directly; it follows the value of the parameter
			// from Ets3Helper. Showing writes the communication object's ParentParameterValue, and
			// hiding writes the parameter's default.
			IDeviceParameter deviceParam	=  Ets3Helper.GetVisibilityParameterFor(deviceCommObject);
			if (visible)
				deviceParam.Value			= deviceCommObject.CommunicationObject.ParentParameterValue;
			else
				deviceParam.Value			= deviceParam.Parameter.DefaultValue;
		}

		/// <summary>
		/// Gets the DcoListItem for a device communication object. Returns null if none has been found.
		/// </summary>
		/// <param name="deviceCommObject"></param>
		/// <returns></returns>
		private DcoListItem GetListViewItemByDeviceCommObject(IDeviceCommunicationObject deviceCommObject)
		{
			// Every item is cast to DcoListItem, which holds because
			// LoadDeviceCommunicationObjects adds only those. == on interfaces compares references.
			foreach(DcoListItem listItem in Items)
			{
				if (listItem.DeviceCommunicationObject == deviceCommObject)
					return listItem;
			}

			return null;
		}

		/// <summary>
		/// Sets the visiblity of the device communication object pointed to by the ListViewItem 'item' to its opposite value.
		/// If it's active then it will be set to false and vice versa.
		/// </summary>
		/// <param name="item"></param>
		private void SetDeviceCommunicationObjectVisibilityState(DcoListItem item)
		{
			if (item != null)
			{
				IDeviceCommunicationObject dco	= item.DeviceCommunicationObject;
				// When dco is itself visible, visibleDco is dco, so the warning names its own
				// associations.
				IDeviceCommunicationObject visibleDco = GetDeviceCommunicationObjectSameNumberVisible(dco);

				// 1. search all visible channel device communication objects for the same communication object number
				if ( (visibleDco != null) && (visibleDco.Associations.Count > 0))
				{
					// 2. ask user for confirmation if the dco has a lower index and has associations
					if (MessageBox.Show(Form.ActiveForm, string.Format("Changing the visibility of device communication object {0} will delete the associated group addresses of {1}. Continue?", dco.Name, visibleDco.Name), "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						// yes, change visibility
						SetDeviceCommunicationObjectVisibility(dco, !dco.Visible);
					}

				}
				else
				{
					SetDeviceCommunicationObjectVisibility(dco, !dco.Visible);
				}
				// Both rows are refreshed even when the user answers No; the refresh then just
				// redraws unchanged values.
				item.Update();	
				// update the visible dco, too (it may not have it's associations anymore)
				DcoListItem visibleListItem	= GetListViewItemByDeviceCommObject(visibleDco);
				if (visibleListItem != null)
					visibleListItem.Update();
			}
		}

		private void DeviceCommunicationObjectListView_DoubleClick(object sender, System.EventArgs e)
		{
			// Cursor.Position is in screen coordinates. A miss yields null, which the callee
			// ignores.
			DcoListItem listItem	= GetItemFromPoint(this.PointToClient(Cursor.Position));
			SetDeviceCommunicationObjectVisibilityState(listItem);
			
		}

		/// <summary>
		/// Gets the current drag object.
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		private object GetDragObject(DragEventArgs args)
		{
			// I just took the data of the first format. 
			// it could be neccessary to iterate over all formats 
			// this data object supports.
			return args.Data.GetData(args.Data.GetFormats()[0]);
		}

		private void DeviceCommunicationObjectListView_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Reset first so that every failed check below refuses the drop.
			e.Effect	= DragDropEffects.None;

			object dragObject	= GetDragObject(e);
			if (dragObject is IGroupAddress)
			{
				IGroupAddress gad	= dragObject as IGroupAddress;
				
				// e.X and e.Y are screen coordinates.
				DcoListItem item = GetItemFromPoint(this.PointToClient(new Point(e.X, e.Y)));
				if (item != null)
				{
					if (item.DeviceCommunicationObject.Visible)
					{
						// same length or communication length of group address is not limited
						if (
							(gad.CommunicationObjectLength == item.DeviceCommunicationObject.CommunicationObjectLength) ||
							(gad.CommunicationObjectLength == -1)
							)
						{
							// check first if the association already exists
							bool associationExists	= false;
							foreach (IAssociation association in item.DeviceCommunicationObject.Associations)
							{
								// == on interfaces compares references, so only the same address
								// object counts as a duplicate.
								if (association.GroupAddress == gad)
								{
									associationExists = true;
									break;
								}
							}

							if (associationExists == false)
								e.Effect	= DragDropEffects.Link;
						}
					}
				}
			}
		}

		/// <summary>
		/// Links the dropped group address to the row under the drop point; DragOver has refused every
		/// drop that may not link.
		/// </summary>
		private void DeviceCommunicationObjectListView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			DcoListItem item	= GetItemFromPoint(this.PointToClient(new Point(e.X, e.Y)));
			if ((item != null) && (e.Effect == DragDropEffects.Link))
			{
				item.DeviceCommunicationObject.Associations.Add(GetDragObject(e) as IGroupAddress);
				item.Update();
			}
		}

		private void menuItemSetDcoVisible_Click(object sender, System.EventArgs e)
		{
			DcoListItem item	= GetSelectedItem();
			if (item != null)
				SetDeviceCommunicationObjectVisibilityState(item);
		}

		private void menuItemRemoveAssoc_Click(object sender, System.EventArgs e)
		{
			DcoListItem item	= GetSelectedItem();
			if (item != null)
			{
				AssociationsDialog dlg				= new AssociationsDialog();
				dlg.DeviceCommunicationObject		= item.DeviceCommunicationObject;

				dlg.ShowDialog();
				dlg.Dispose();
				item.Update();
			}
		}

		/// <summary>
		/// Menu state follows the selection, not the row under the mouse. Remove is offered only
		/// when associations exist.
		/// </summary>
		private void contextMenuDcoList_Popup(object sender, System.EventArgs e)
		{
			DcoListItem item				= GetSelectedItem();

			if (item != null)
			{
				if (item.DeviceCommunicationObject.Associations.Count > 0)
					menuItemRemoveAssoc.Enabled	= true;
				else
					menuItemRemoveAssoc.Enabled	= false;

				menuItemSetDcoVisible.Enabled	= true;
				menuItemSetDcoVisible.Checked	= item.DeviceCommunicationObject.Visible;
				menuItemSetDatatype.Enabled		= true;
			}
			else
			{
				menuItemRemoveAssoc.Enabled		= false;
				menuItemSetDcoVisible.Enabled	= false;
				menuItemSetDatatype.Enabled		= false;
			}
		}

		private void menuItemSetDatatype_Click(object sender, System.EventArgs e)
		{
			DcoListItem item				= GetSelectedItem();

			if (item != null)
			{
				using(SetDatatypeForm dlg = new SetDatatypeForm(item.DeviceCommunicationObject))
				{
					// The row is refreshed only when the dialog returns OK.
					if (dlg.ShowDialog() == DialogResult.OK)
						item.Update();
				}
			}
		}
	}
}
