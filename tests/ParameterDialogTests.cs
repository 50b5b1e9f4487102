/*
 * Opens the dialog on the sample project through Sample and checks what it shows: the tab order,
 * the group address tree, the communication object list and the parameter controls, and that
 * validating a control writes back into the project XML. Private controls are reached by their
 * field names, so renaming a designer field breaks these tests. Ets3Helper's static answers are
 * also checked directly. Because it caches the address style, the two-level case runs in a
 * separate application domain and returns its results through SetData and GetData.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using WELROTRO.Interop.EtecDOM;
using Xunit;

namespace WELROTRO.EtecSdkUIPlugInDemo.Tests
{
	/// <summary>
	/// The dialog as the host opens it, its tree, list and parameter tabs, and Ets3Helper.
	/// </summary>
	public class ParameterDialogTests
	{
		/// <summary>
		/// Gives one string per column, the item's own text first, since SubItems[0] holds it.
		/// </summary>
		private static string[] Texts(ListViewItem item)
		{
			return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		/// <summary>
		/// Flattens the tree depth-first into one line per node and adds one space of indent per
		/// level, so a whole tree compares as a single array. For example, an address under a
		/// middle group under a main group gets three spaces.
		/// </summary>
		private static string[] TreeLines(TreeNodeCollection nodes, string indent = "")
		{
			return nodes.Cast<TreeNode>().SelectMany(n => new[] { indent + n.Text }.Concat(TreeLines(n.Nodes, indent + " "))).ToArray();
		}

		/// <summary>
		/// Labels are left out so that index n is the nth input control on the page. For example,
		/// index 1 on the General page is the status combo box.
		/// </summary>
		private static Control[] ControlsOf(TabPage page)
		{
			return page.Controls.Cast<Control>().Where(c => !(c is Label)).ToArray();
		}

		[Fact]
		public void OpensWithTreeListAndDeviceManagementTabFirstThenPagesByUniqueNumber()
		{
			new Sample().Run(dialog =>
			{
				TabControl tabs = Sample.Field<TabControl>(dialog, "tabControlParameters");
				Assert.IsType<DeviceManagmentTabPage>(tabs.TabPages[0]);
				Assert.Equal(new[] { "General", "Timing" }, tabs.TabPages.Cast<TabPage>().Skip(1).Select(p => p.Text));
				// Nodes[0] is the single MainGroups root, and its children are the two main groups
				// Lighting and Heating.
				Assert.Equal(2, Sample.Field<AddressTreeView>(dialog, "treeViewGroups").Nodes[0].Nodes.Count);
				Assert.Equal(3, Sample.Field<DeviceCommunicationObjectListView>(dialog, "listViewDeviceCOs").Items.Count);
			});
		}

		[Fact]
		public void TreeShowsMainMiddleAndGroupAddressesInThreeLevelStyle()
		{
			new Sample().Run(dialog =>
			{
				// In three-level style each address nests under its middle group, and each line
				// starts with the group's or address's own number.
				Assert.Equal(new[]
				{
					"MainGroups", " 0 Lighting", "  0 Ground floor", "   1 Kitchen switch", "   2 Kitchen dimming", "   3 Hall switch",
					"  1 First floor", "   1 Bedroom switch", "   2 Bedroom dimming",
					" 1 Heating", "  0 Temperatures", "   1 Living room temperature", "   2 Outside temperature"
				}, TreeLines(Sample.Field<AddressTreeView>(dialog, "treeViewGroups").Nodes));
			});
		}

		/// <summary>
		/// Ets3Helper reads the style once per process, so the two-level project opens in an application domain of its own.
		/// </summary>
		[Fact]
		public void TreeHangsAddressesWithAddress2UnderMainGroupsInTwoLevelStyle()
		{
			// A new domain holds its own copy of Ets3Helper's static state, and sharing the setup
			// information makes it load assemblies from the same directory.
			AppDomain domain = AppDomain.CreateDomain("TwoLevel", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				// DoCallBack takes a delegate to a static method with no captured state, so the
				// results come back as domain data rather than through a closure.
				domain.DoCallBack(OpenTwoLevelProject);
				Assert.True((bool)domain.GetData("UsesTwoLevelGroupaddresses"));
				// Without middle groups, addresses hang directly under their main group. The
				// bedroom addresses, which sit under middle group 1 in the three-level tree, show
				// here as 257 and 258.
				Assert.Equal(new[]
				{
					"MainGroups", " 0 Lighting", "  1 Kitchen switch", "  2 Kitchen dimming", "  3 Hall switch",
					"  257 Bedroom switch", "  258 Bedroom dimming", " 1 Heating", "  1 Living room temperature", "  2 Outside temperature"
				}, (string[])domain.GetData("tree"));
				// The association column uses the two-level format too: 0/1 here against 0/0/1 in
				// three-level style.
				Assert.Equal("0/1(s) ", (string)domain.GetData("associations"));
			}
			finally
			{
				// The finally block unloads the domain even when an assertion above fails.
				AppDomain.Unload(domain);
			}
		}

		private static void OpenTwoLevelProject()
		{
			new Sample(d => d.Root.SetAttributeValue("GroupAddressStyle", "TwoLevel")).Run(dialog =>
			{
				// This is read inside the domain after the dialog has opened, so it reflects the
				// edited GroupAddressStyle.
				AppDomain.CurrentDomain.SetData("UsesTwoLevelGroupaddresses", Ets3Helper.UsesTwoLevelGroupaddresses);
				AppDomain.CurrentDomain.SetData("tree", TreeLines(Sample.Field<AddressTreeView>(dialog, "treeViewGroups").Nodes));
				AppDomain.CurrentDomain.SetData("associations", Sample.Field<DeviceCommunicationObjectListView>(dialog, "listViewDeviceCOs").Items[0].SubItems[2].Text);
			});
		}

		[Fact]
		public void ListShowsSizeVisibilityAssociationsAndDataTypes()
		{
			new Sample().Run(dialog =>
			{
				ListView list = Sample.Field<DeviceCommunicationObjectListView>(dialog, "listViewDeviceCOs");
				// The columns are the name with its size, the visibility, the associated
				// addresses, and then two data type texts. An object with neither associations nor
				// data types shows an empty cell and "not set".
				Assert.Equal(new[] { "Switch (1 bit)", "True", "0/0/1(s) ", "DPT 1.xxx Boolean (ID=1;LengthInBit=1)", "DPT 1.001 Switch (ID=1)" }, Texts(list.Items[0]));
				Assert.Equal(new[] { "Dimming (4 bit)", "False", "", "not set", "not set" }, Texts(list.Items[1]));
				Assert.Equal("Temperature (2 byte)", list.Items[2].Text);
			});
		}

		/// <summary>
		/// The switch-on delay's maximum is raised above the signed 32-bit range, as an unsigned 32-bit parameter may have it.
		/// </summary>
		[Fact]
		public void PageTabsHoldOneControlPerChildByDisplayOrderWithTheCurrentValue()
		{
			// The edit runs before the host reads the XML, so the dialog builds the delay control
			// from the raised maximum.
			new Sample(d => d.Descendants("Parameter").First(p => (string)p.Attribute("Number") == "21").SetAttributeValue("Maximum", uint.MaxValue)).Run(dialog =>
			{
				TabControl tabs = Sample.Field<TabControl>(dialog, "tabControlParameters");
				Control[] general = ControlsOf(tabs.TabPages[1]);
				Assert.Equal("Switching", ((ComboBox)general[0]).SelectedItem);
				Assert.Equal("Yes", ((ComboBox)general[1]).SelectedItem);
				Assert.Equal("Actuator", ((TextBox)general[2]).Text);
				Assert.Equal(10, ((TextBox)general[2]).MaxLength);

				Control[] timing = ControlsOf(tabs.TabPages[2]);
				Assert.Equal(new[] { "Switch-on delay (s)", "Temperature offset" }, tabs.TabPages[2].Controls.OfType<Label>().Select(l => l.Text));
				NumericUpDown delay = (NumericUpDown)timing[0];
				// 4294967295 is uint.MaxValue, which NumericUpDown can hold because its bounds are
				// decimals.
				Assert.Equal(new[] { 5m, 0m, 4294967295m }, new[] { delay.Value, delay.Minimum, delay.Maximum });
				// The negative minimum is kept, so a signed parameter is not clamped at zero.
				Assert.Equal(-50m, ((NumericUpDown)timing[1]).Minimum);
			});
		}

		[Fact]
		public void LeavingAControlWritesItsValueToTheDeviceParameter()
		{
			Sample sample = new Sample();
			sample.Run(dialog =>
			{
				TabControl tabs = Sample.Field<TabControl>(dialog, "tabControlParameters");
				Control[] general = ControlsOf(tabs.TabPages[1]);
				((ComboBox)general[1]).SelectedItem = "No";
				general[2].Text = "Hall";
				((NumericUpDown)ControlsOf(tabs.TabPages[2])[0]).Value = 42;
				// Values are written on validation, which Windows Forms raises when focus leaves a
				// control. Here OnValidated is raised directly on every input control of both
				// pages.
				foreach (Control control in general.Concat(ControlsOf(tabs.TabPages[2])))
					Sample.Raise(control, "OnValidated", EventArgs.Empty);
			});
			// This is read after Run returns, from the same Document the dialog changed. "No" is
			// stored as 0, and parameters 11 and 22 keep 0 after being written back unchanged.
			Assert.Equal(new[] { "0", "0", "Hall", "42", "0" }, new[] { 11, 12, 13, 21, 22 }.Select(n => (string)sample.Element("Parameter", n).Attribute("Value")));
		}

		[Fact]
		public void AnEnumTextThatMatchesNoValueLeavesTheParameterUnchanged()
		{
			Sample sample = new Sample();
			sample.Run(dialog =>
			{
				ComboBox status = (ComboBox)ControlsOf(Sample.Field<TabControl>(dialog, "tabControlParameters").TabPages[1])[1];
				// Clearing the selection first leaves the typed text as the only value the handler
				// can match.
				status.SelectedIndex = -1;
				status.Text = "Maybe";
				Sample.Raise(status, "OnValidated", EventArgs.Empty);
			});
			// Parameter 12 keeps its sample value 1, shown as "Yes" when the dialog opens.
			Assert.Equal("1", (string)sample.Element("Parameter", 12).Attribute("Value"));
		}

		[Fact]
		public void Ets3HelperAnswersFromTheHost()
		{
			Sample sample = new Sample();
			IDeviceCommunicationObject[] dcos = sample.Device.DeviceCommunicationObjects.Cast<IDeviceCommunicationObject>().ToArray();
			// The running language is expected to be the LCID of the current UI culture.
			Assert.Equal((uint)CultureInfo.CurrentUICulture.LCID, Ets3Helper.CurrentRunningEts3Language);
			Assert.False(Ets3Helper.UsesTwoLevelGroupaddresses);
			// The switch object's visibility is tied to parameter 11, and the temperature object
			// has no visibility parameter, so the call returns null.
			Assert.Equal(11, Ets3Helper.GetVisibilityParameterFor(dcos[0]).Parameter.UniqueNumber);
			Assert.Null(Ets3Helper.GetVisibilityParameterFor(dcos[2]));
		}

		[Fact]
		public void LengthCodesGiveBitsAndMinusOneOutsideZeroToFourteen()
		{
			// Within 0 to 14, code 0 gives 1 bit, 7 gives 8, 8 gives 16, 11 gives 48 and 14 gives
			// 112. Codes -1 and 15 lie outside that range and give -1.
			short[] codes = { -1, 0, 7, 8, 11, 14, 15 };
			Assert.Equal(new short[] { -1, 1, 8, 16, 48, 112, -1 }, codes.Select(Ets3Helper.ConvertCommunicationLengthToSizeInBits));
		}
	}
}
