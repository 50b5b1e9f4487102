/*
 * Drives the dialog's first tab as Sample opens it. ReadMaskVersion finds the tab's labels and
 * read button through private fields and clicks the button, and each test then checks the labels.
 * The failure test edits the project XML before the first click and again between clicks, so one
 * dialog reads twice.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace WELROTRO.EtecSdkUIPlugInDemo.Tests
{
	/// <summary>
	/// The device management tab reads the mask version through Hawk.
	/// </summary>
	public class DeviceManagementTests
	{
		/// <summary>
		/// PerformClick runs the click handler before it returns, so the labels handed back already
		/// hold the result of the read.
		/// </summary>
		private static void ReadMaskVersion(ParameterDialog dialog, out Label maskVersion, out Label description)
		{
			TabPage page	= Sample.Field<TabControl>(dialog, "tabControlParameters").TabPages[0];
			maskVersion		= Sample.Field<Label>(page, "labelMaskVersion");
			description		= Sample.Field<Label>(page, "labelDescription");
			Sample.Field<Button>(page, "buttonReadMaskVersion").PerformClick();
		}

		[Fact]
		public void ReadMaskVersionShowsItAsMajorDotMinorWithTheLastProgressText()
		{
			new Sample().Run(dialog =>
			{
				Label maskVersion, description;
				ReadMaskVersion(dialog, out maskVersion, out description);
				Assert.Equal("1.2", maskVersion.Text);
				Assert.Equal("Device descriptor read.", description.Text);
			});
		}

		[Fact]
		public void ADeviceThatDoesNotAnswerGivesErrorOccurredWithTheErrorTextAndTheNextClickReadsAgain()
		{
			Sample sample = new Sample(d => d.Descendants("Device").First().Attribute("MaskVersion").Remove());
			sample.Run(dialog =>
			{
				Label maskVersion = null, description = null;
				// Without the MaskVersion attribute the read is expected to open a message box.
				// AnswerMessageBox clicks its OK button so the modal box does not block the test.
				// Both labels start as null because the compiler cannot see that the lambda
				// assigns them.
				Sample.AnswerMessageBox("OK", () => ReadMaskVersion(dialog, out maskVersion, out description));
				Assert.Equal("", maskVersion.Text);
				Assert.Equal("Dimming actuator does not answer.", description.Text);

				// The second read sees this edit to the shared Document, which checks that the
				// failed read did not stop a later click from reading again.
				sample.Document.Descendants("Device").First().SetAttributeValue("MaskVersion", "0025");
				ReadMaskVersion(dialog, out maskVersion, out description);
				Assert.Equal("2.5", maskVersion.Text);
			});
		}
	}
}
