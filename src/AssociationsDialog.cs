/*
 * A modal dialog that lists the associations of one device communication object and lets the user
 * delete them one at a time after a Yes/No confirmation. The caller must set
 * DeviceCommunicationObject before showing the form, because the Load handler reads it to fill the
 * list. Each list entry wraps one association and shows its formatted group address followed by
 * its name. Selection changes turn the Remove button on or off.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WELROTRO.Interop.EtecFwk;
using WELROTRO.Interop.EtecDOM;

namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// Summary description for AssociationsDialog.
	/// </summary>
	public class AssociationsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBoxAssociations;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonClose;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Read by the Load handler and by Remove; if it is still null at Load, the list stays
		/// empty.
		/// </summary>
		private IDeviceCommunicationObject _theDeviceCommunicationObject;

		public AssociationsDialog()
		{
			InitializeComponent();
		}


		public IDeviceCommunicationObject DeviceCommunicationObject
		{
			get{ return _theDeviceCommunicationObject;}
			set { _theDeviceCommunicationObject = value;}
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
			this.listBoxAssociations = new System.Windows.Forms.ListBox();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listBoxAssociations
			// 
			this.listBoxAssociations.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left 
				| System.Windows.Forms.AnchorStyles.Right;
			this.listBoxAssociations.IntegralHeight = false;
			this.listBoxAssociations.Location = new System.Drawing.Point(16, 8);
			this.listBoxAssociations.Name = "listBoxAssociations";
			this.listBoxAssociations.Size = new System.Drawing.Size(256, 200);
			this.listBoxAssociations.TabIndex = 0;
			this.listBoxAssociations.SelectedIndexChanged += new System.EventHandler(this.listBoxAssociations_SelectedIndexChanged);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonRemove.Location = new System.Drawing.Point(288, 16);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.TabIndex = 1;
			this.buttonRemove.Text = "&Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonClose.Location = new System.Drawing.Point(288, 48);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "&Close";
			// 
			// AssociationsDialog
			// 
			this.AcceptButton = this.buttonClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(378, 213);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.listBoxAssociations);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AssociationsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "AssociationsDialog";
			this.Load += new System.EventHandler(this.AssociationsDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void AssociationsDialog_Load(object sender, System.EventArgs e)
		{
			// Cleared first so entries from an earlier load are not repeated.
			listBoxAssociations.Items.Clear();
			
			if (_theDeviceCommunicationObject != null)
			{
				foreach (IAssociation assoc in _theDeviceCommunicationObject.Associations)
				{
					listBoxAssociations.Items.Add(new AssociationListItem(assoc));
				}

			}

			// Selecting the first entry raises SelectedIndexChanged, which enables Remove; with no
			// entries, the null check in the click handler makes Remove do nothing.
			if (listBoxAssociations.Items.Count > 0)
				listBoxAssociations.SelectedIndex = 0;
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			if (listBoxAssociations.SelectedItem != null)
			{
				AssociationListItem item = (AssociationListItem)listBoxAssociations.SelectedItem;
				// An entry can only be selected if Load found a communication object, so the name
				// lookup here always has one.
				if ((MessageBox.Show(Form.ActiveForm, string.Format("Do you really want to remove association '{0}' from device communication object '{1}'?", item.ToString(), _theDeviceCommunicationObject.Name), "Deletion warning...", MessageBoxButtons.YesNo) == DialogResult.Yes))
				{
					// The association is deleted in the model first, and only then is its entry
					// dropped from the list.
					item.Association.Delete();
					listBoxAssociations.Items.Remove(item);
				}
			}
		}

		private void listBoxAssociations_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listBoxAssociations.SelectedItem != null)
				buttonRemove.Enabled = true;
			else 
				buttonRemove.Enabled = false;
		}

		private class AssociationListItem
		{
			private IAssociation _theAssociation;

			public AssociationListItem(IAssociation association)
			{
				_theAssociation	= association;
			}

			public override string ToString()
			{
				return string.Format("{0} {1}", s_parser.Format(_theAssociation.GroupAddress.GroupAddress, "eteC.GroupAddress",0), _theAssociation.GroupAddress.Name);
			}

			public IAssociation Association
			{
				get { return _theAssociation;}
			}

			/// <summary>
			/// One parser is shared by every list entry and is created once, with the class.
			/// </summary>
			static private IFormatterParser s_parser	= new FormatterParserClass();

		}
	}
	
}
