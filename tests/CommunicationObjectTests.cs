/*
 * Tests ParameterDialog's communication object list by raising its events, clicking its context
 * menu items and answering the message boxes and forms it opens. Each check covers both the text
 * shown in the list and the project XML written when the run ends. The list view and menu items
 * are reached through their field names with Sample.Field. Assertions inside Run see the dialog
 * while it is open, and assertions after Run read the document the dialog changed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using WELROTRO.Interop.EtecDOM;
using Xunit;

namespace WELROTRO.EtecSdkUIPlugInDemo.Tests
{
	/// <summary>
	/// Linking, visibility, associations and data types on the communication object list as ParameterDialog
	/// holds it: rows 0 Switch (1 bit, visible, linked to 0/0/1), 1 Dimming (4 bit, hidden, same number),
	/// 2 Temperature (2 byte).
	/// </summary>
	public class CommunicationObjectTests
	{
		/// <summary>
		/// xUnit creates a new instance of the test class for every test, so each test starts from
		/// its own unchanged sample document.
		/// </summary>
		private readonly Sample _sample = new Sample();

		private static DeviceCommunicationObjectListView List(ParameterDialog dialog)
		{
			return Sample.Field<DeviceCommunicationObjectListView>(dialog, "listViewDeviceCOs");
		}

		private static MenuItem Menu(ParameterDialog dialog, string name)
		{
			return Sample.Field<MenuItem>(List(dialog), name);
		}

		/// <summary>
		/// Walks main groups, then middle groups, then group addresses, and returns the first
		/// address with this name; First throws if the name is absent.
		/// </summary>
		private IGroupAddress Address(string name)
		{
			return _sample.Device.Project.MainGroups.Cast<IMainGroup>().SelectMany(m => m.MiddleGroups.Cast<IMiddleGroup>())
				.SelectMany(m => m.GroupAddresses.Cast<IGroupAddress>()).First(a => a.Name == name);
		}

		/// <summary>
		/// Takes the row-th CommunicationObject element in document order, so the row number here
		/// is the element's position in the file.
		/// </summary>
		private XElement[] Associations(int row)
		{
			return _sample.Document.Descendants("CommunicationObject").ElementAt(row).Elements("Association").ToArray();
		}

		/// <summary>
		/// Drags the address from the tree over the row and drops it there; returns the effect that DragOver chose.
		/// </summary>
		private DragDropEffects Drop(ListView list, int row, string address)
		{
			Rectangle bounds	= list.Items[row].Bounds;
			// Aims 5 pixels inside the row's left edge at half its height and converts the point
			// to screen coordinates, since DragEventArgs carries screen coordinates.
			Point screen		= list.PointToScreen(new Point(bounds.X + 5, bounds.Y + bounds.Height / 2));
			// Only Link is allowed and the effect starts as None, so Effect stays None unless
			// DragOver accepts the drop.
			DragEventArgs args	= new DragEventArgs(new DataObject(Address(address)), 0, screen.X, screen.Y, DragDropEffects.Link, DragDropEffects.None);
			// The same args go to DragOver and then DragDrop, so the effect DragOver chose is the
			// one the drop sees and the one returned.
			Sample.Raise(list, "OnDragOver", args);
			Sample.Raise(list, "OnDragDrop", args);
			return args.Effect;
		}

		private static void Select(ListView list, int row)
		{
			list.Items[row].Selected = true;
		}

		[Fact]
		public void DroppingAnAddressOnARowOfTheSameLengthLinksItAndRefreshesTheRow()
		{
			_sample.Run(dialog =>
			{
				Assert.Equal(DragDropEffects.Link, Drop(List(dialog), 0, "Hall switch"));
				// The existing 0/0/1 keeps its "(s)" send mark and the new 0/0/3 is appended;
				// every entry ends with a space.
				Assert.Equal("0/0/1(s) 0/0/3 ", List(dialog).Items[0].SubItems[2].Text);
			});
			// Values are main << 11 | middle << 8 | sub, so 0/0/1 is 1 and 0/0/3 is 3; only the
			// first association sends.
			Assert.Equal(new[] { "1 true", "3 false" }, Associations(0).Select(a => a.Attribute("GroupAddress").Value + " " + a.Attribute("Send").Value));
		}

		[Fact]
		public void DragOverRefusesHiddenRowsOtherLengthsAndAddressesAlreadyHeld()
		{
			_sample.Run(dialog =>
			{
				// The three drops are refused for three reasons: row 1 is hidden, row 2 is 2 byte
				// while the switch address is 1 bit, and row 0 already holds 0/0/1.
				Assert.Equal(DragDropEffects.None, Drop(List(dialog), 1, "Hall switch"));
				Assert.Equal(DragDropEffects.None, Drop(List(dialog), 2, "Kitchen switch"));
				Assert.Equal(DragDropEffects.None, Drop(List(dialog), 0, "Kitchen switch"));
			});
			// No drop wrote anything, so the association counts are still 1, 0 and 0.
			Assert.Equal(new[] { 1, 0, 0 }, new[] { 0, 1, 2 }.Select(row => Associations(row).Length));
		}

		[Fact]
		public void TheFirstAssociationOfAnObjectSends()
		{
			_sample.Run(dialog =>
			{
				Drop(List(dialog), 2, "Living room temperature");
				// Row 2 had no associations, so Add saw Count 0 and wrote Send true, which shows
				// as "(s)".
				Assert.Equal("1/0/1(s) ", List(dialog).Items[2].SubItems[2].Text);
			});
		}

		[Fact]
		public void DoubleClickingTheHiddenObjectAsksAndOnYesShowsItAndEmptiesTheOtherOnesAssociations()
		{
			_sample.Run(dialog =>
			{
				ListView list	= List(dialog);
				Rectangle bounds	= list.Items[1].Bounds;
				// OnDoubleClick receives no location, so the cursor is placed over row 1 before
				// the event is raised.
				Cursor.Position	= list.PointToScreen(new Point(bounds.X + 5, bounds.Y + bounds.Height / 2));
				Sample.AnswerMessageBox("Yes", () => Sample.Raise(list, "OnDoubleClick", EventArgs.Empty));
				Assert.Equal(new[] { "False", "True" }, new[] { 0, 1 }.Select(row => list.Items[row].SubItems[1].Text));
				Assert.Equal("", list.Items[0].SubItems[2].Text);
			});
			// Parameter 11 now holds the value that makes Dimming visible; writing it removed the
			// associations of Switch, which that value hides.
			Assert.Equal("1", (string)_sample.Element("Parameter", 11).Attribute("Value"));
			Assert.Empty(Associations(0));
		}

		[Fact]
		public void AnsweringNoLeavesBothObjectsAsTheyWere()
		{
			_sample.Run(dialog =>
			{
				Select(List(dialog), 1);
				Sample.AnswerMessageBox("No", Menu(dialog, "menuItemSetDcoVisible").PerformClick);
				Assert.Equal(new[] { "True", "False" }, new[] { 0, 1 }.Select(row => List(dialog).Items[row].SubItems[1].Text));
			});
			// Answering No writes nothing, so Switch keeps its one association.
			Assert.Single(Associations(0));
		}

		[Fact]
		public void ContextMenuItemsFollowTheSelection()
		{
			_sample.Run(dialog =>
			{
				ListView list				= List(dialog);
				MenuItem[] items			= list.ContextMenu.MenuItems.Cast<MenuItem>().ToArray();
				// Raising Popup lets the menu refresh its items; the result lists each item's
				// Enabled flag, followed by the first item's Checked flag.
				Func<bool[]> state			= () =>
				{
					Sample.Raise(list.ContextMenu, "OnPopup", EventArgs.Empty);
					return items.Select(i => i.Enabled).Concat(new[] { items[0].Checked }).ToArray();
				};
				// Take(3) drops the Checked flag, which is not asserted while no row is selected.
				Assert.Equal(new[] { false, false, false }, state().Take(3));
				Select(list, 0);
				Assert.Equal(new[] { true, true, true, true }, state());
				Select(list, 1);
				// For the hidden row 1 the second item is disabled and the first is unchecked,
				// unlike the visible row 0.
				Assert.Equal(new[] { true, false, true, false }, state());
			});
		}

		[Fact]
		public void RemoveGroupAddressDeletesTheChosenAssociationOnlyOnYes()
		{
			_sample.Run(dialog =>
			{
				Select(List(dialog), 0);
				Sample.Answer(associations =>
				{
					ListBox listBox = Sample.Field<ListBox>(associations, "listBoxAssociations");
					// Each entry shows the formatted address followed by its name.
					Assert.Equal("0/0/1 Kitchen switch", listBox.Items[0].ToString());
					// No leaves the entry, and only the following Yes removes it.
					Sample.AnswerMessageBox("No", () => Sample.Click(associations, "Remove"));
					Assert.Equal(1, listBox.Items.Count);
					Sample.AnswerMessageBox("Yes", () => Sample.Click(associations, "Remove"));
					Assert.Equal(0, listBox.Items.Count);
					Sample.Click(associations, "Close");
				}, Menu(dialog, "menuItemRemoveAssoc").PerformClick);
				Assert.Equal("", List(dialog).Items[0].SubItems[2].Text);
			});
			Assert.Empty(Associations(0));
			// No association refers to 0/0/1 any more, so its length reads -1.
			Assert.Equal(-1, Address("Kitchen switch").CommunicationObjectLength);
		}

		[Fact]
		public void SetEibDataTypeListsTypesOfTheObjectsSizeAndWritesTypeAndSubtypeOnOK()
		{
			_sample.Run(dialog =>
			{
				Select(List(dialog), 2);
				Sample.Answer(form =>
				{
					ComboBox types		= Sample.Field<ComboBox>(form, "comboBoxDatatype");
					ComboBox subtypes	= Sample.Field<ComboBox>(form, "comboBoxSubtype");
					// Only "none" and the one 16-bit type are offered, which matches the 2-byte
					// object.
					Assert.Equal(new[] { "none", "DPT 9.xxx 2-octet float" }, types.Items.Cast<object>().Select(i => i.ToString()));
					types.SelectedIndex = 1;
					Sample.Raise(types, "OnSelectionChangeCommitted", EventArgs.Empty);
					// Committing the type refills the subtype list with "none" and that type's
					// subtypes, so index 2 is Lux.
					Assert.Equal(new[] { "none", "DPT 9.001 Temperature", "DPT 9.004 Lux" }, subtypes.Items.Cast<object>().Select(i => i.ToString()));
					subtypes.SelectedIndex = 2;
					Sample.Click(form, "OK");
				}, Menu(dialog, "menuItemSetDatatype").PerformClick);
				// Column 3 shows the type with its ID and LengthInBit, and column 4 shows the
				// subtype with its ID.
				Assert.Equal(new[] { "DPT 9.xxx 2-octet float (ID=9;LengthInBit=16)", "DPT 9.004 Lux (ID=4)" }, new[] { 3, 4 }.Select(i => List(dialog).Items[2].SubItems[i].Text));
			});
			XElement temperature = _sample.Element("CommunicationObject", 1);
			Assert.Equal(new[] { "9", "4" }, new[] { "EibDataType", "EibDataSubtype" }.Select(a => temperature.Attribute(a).Value));
		}

		[Fact]
		public void OKKeepsATypeOfAnotherSizeAndWithoutAnObjectListsOnlyNone()
		{
			XElement temperature = _sample.Element("CommunicationObject", 1);
			// Gives the 2-byte Temperature object the 1-bit type 1 and subtype 8, neither of which
			// the form offers for its size.
			temperature.SetAttributeValue("EibDataType", 1);
			temperature.SetAttributeValue("EibDataSubtype", 8);
			_sample.Run(dialog =>
			{
				Select(List(dialog), 2);
				Sample.Answer(form =>
				{
					// Type 1 is not among the items offered, so nothing is selected, and OK leaves
					// both attributes as they were.
					Assert.Null(Sample.Field<ComboBox>(form, "comboBoxDatatype").SelectedItem);
					Sample.Click(form, "OK");
				}, Menu(dialog, "menuItemSetDatatype").PerformClick);
				Assert.Equal("DPT 1.008 Up/Down (ID=8)", List(dialog).Items[2].SubItems[4].Text);
			});
			Assert.Equal(new[] { "1", "8" }, new[] { "EibDataType", "EibDataSubtype" }.Select(a => temperature.Attribute(a).Value));

			// A form with no communication object shows "none" as the name and offers only "none".
			using (SetDatatypeForm form = new SetDatatypeForm())
			{
				Sample.Answer(shown =>
				{
					Assert.Equal("none", Sample.Field<Label>(shown, "labelDeviceCommObjectName").Text);
					Assert.Equal(new[] { "none" }, Sample.Field<ComboBox>(shown, "comboBoxDatatype").Items.Cast<object>().Select(i => i.ToString()));
					Sample.Click(shown, "OK");
				}, () => form.ShowDialog());
			}
		}

		[Fact]
		public void ChangingTheTypeResetsTheSubtypeToNoneAndCancelWritesNothing()
		{
			_sample.Run(dialog =>
			{
				Select(List(dialog), 0);
				Sample.Answer(form =>
				{
					ComboBox types		= Sample.Field<ComboBox>(form, "comboBoxDatatype");
					ComboBox subtypes	= Sample.Field<ComboBox>(form, "comboBoxSubtype");
					// Switch starts with type 1 and subtype 1, so the form preselects that
					// subtype.
					Assert.Equal("DPT 1.001 Switch", subtypes.SelectedItem.ToString());
					types.SelectedIndex = 0;
					Sample.Raise(types, "OnSelectionChangeCommitted", EventArgs.Empty);
					Assert.Equal(new[] { "none" }, subtypes.Items.Cast<object>().Select(i => i.ToString()));
					// Choosing "none" as the type empties the subtypes down to "none" and selects
					// it.
					Assert.Equal("none", subtypes.SelectedItem.ToString());
					Sample.Click(form, "Cancel");
				}, Menu(dialog, "menuItemSetDatatype").PerformClick);
			});
			XElement switchObject = _sample.Document.Descendants("CommunicationObject").First();
			// Cancel wrote nothing, so both attributes still read 1.
			Assert.Equal(new[] { "1", "1" }, new[] { "EibDataType", "EibDataSubtype" }.Select(a => switchObject.Attribute(a).Value));
		}
	}
}
