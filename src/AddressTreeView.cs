using System.ComponentModel;
using System.Windows.Forms;

using WELROTRO.Interop.EtecDOM;

namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// Summary description for AddressTreeView.
	/// </summary>
	public class AddressTreeView : System.Windows.Forms.TreeView, IUpdateable
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AddressTreeView()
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

		/// <summary>
		/// Rebuilds the whole tree on each call. In two-level mode no middle-group nodes are
		/// created, and group addresses hang directly under their main group.
		/// </summary>
		private void LoadGroupAddresses(IMainGroups mainGroups)
		{
			Nodes.Clear();

			TreeNode top			= Nodes.Add("MainGroups");
			AddressNode groupNode	= null;

			foreach (IMainGroup mainGrp in mainGroups)
			{
				groupNode = new AddressNode(mainGrp);
				top.Nodes.Add(groupNode);
				foreach (IMiddleGroup middle in mainGrp.MiddleGroups)
				{
					TreeNode parent = groupNode;
					if (!Ets3Helper.UsesTwoLevelGroupaddresses)
					{
						AddressNode middleNode	= new AddressNode(middle);
						groupNode.Nodes.Add(middleNode);
						parent = middleNode;
					}
					
					foreach (IGroupAddress addr in middle.GroupAddresses)
					{
						AddressNode addressNode	= new AddressNode(addr);
						parent.Nodes.Add(addressNode);
					}
				}
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ItemDrag += new ItemDragEventHandler(AddressTreeView_ItemDrag);
		}
		#endregion

		#region IUpdateable implementation
		public void Initialize(IDevice theDevice)
		{
			LoadGroupAddresses(theDevice.Project.MainGroups);
		}

		public void UpdateFor(object forThis)
		{
			// Do nothing here. Just for the sake of completness at this point.

			// If you want to change the content of the tree you could use this method. 
		}
		#endregion


		private class AddressNode : TreeNode
		{
			private IDomBaseObject _address;

			/// <summary>
			/// Text is fixed here from ToString, so a renamed project object shows the new name
			/// only after the tree is reloaded.
			/// </summary>
			public AddressNode(IDomBaseObject address)
			{
				_address	= address;
				Text		= ToString();
			}

			public override string ToString()
			{
				return string.Format("{0} {1}", GetAddressString(), _address.Name);
			}

			private string GetAddressString()
			{
				if (_address is IMainGroup)
					return (_address as IMainGroup).Address.ToString();
				else if (_address is IMiddleGroup)
					return (_address as IMiddleGroup).Address.ToString();
				else if (_address is IGroupAddress)
				{
					// Must follow the same setting as LoadGroupAddresses, so two-level trees show
					// Address2.
					if (Ets3Helper.UsesTwoLevelGroupaddresses)
						return (_address as IGroupAddress).Address2.ToString();
					else
						return (_address as IGroupAddress).Address.ToString();
				}
				
				// Fallback for any other DOM object type.
				return _address.ObjectType.Name;
			}

			public IDomBaseObject DomObject
			{
				get { return _address;}
			}

		}

		/// <summary>
		/// Only group-address nodes start a drag; the root and group nodes do nothing. The DOM
		/// object itself is the drag data, offered as Link, which the communication object list
		/// checks for.
		/// </summary>
		private void AddressTreeView_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			if (e.Item is AddressNode)
			{
				AddressNode addrNode = e.Item as AddressNode;
				if (addrNode.DomObject is IGroupAddress)
					this.DoDragDrop(addrNode.DomObject, DragDropEffects.Link);
			}
		}
	}
}
