using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml.Linq;
using WELROTRO.Interop.EtecDOM;
using Xunit;

// One dialog at a time: Windows Forms and the modal dialogs that the tests answer share one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELROTRO.EtecSdkUIPlugInDemo.Tests
{
	/// <summary>
	/// Opens the plug-in on the sample project file as the host stand-in does, and answers its modal forms.
	/// </summary>
	internal class Sample
	{
		public readonly XDocument Document;
		public readonly IDevice Device;

		/// <summary>
		/// Loads stubs/sample.xml, changed by edit before the host reads it.
		/// </summary>
		public Sample(Action<XDocument> edit = null)
		{
			Document = XDocument.Load("sample.xml");
			if (edit != null)
				edit(Document);
			Device = new ProjectClass(Document).FindDevice("Dimming actuator");
		}

		/// <summary>
		/// The saved element of the device's parameter or communication object with this number.
		/// </summary>
		public XElement Element(string name, int number)
		{
			return Document.Descendants(name).First(e => (int)e.Attribute("Number") == number);
		}

		/// <summary>
		/// Runs StartForThisDevice, calls act once the dialog is shown, then closes it.
		/// </summary>
		public void Run(Action<ParameterDialog> act)
		{
			ParameterDialog dialog	= new ParameterDialog();
			Exception failure		= null;
			Answer(delegate
			{
				try
				{
					act(dialog);
				}
				catch (Exception e)
				{
					failure = e;
				}
				dialog.DialogResult = DialogResult.Cancel;
			}, () => dialog.StartForThisDevice(Device));
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		/// <summary>
		/// Calls answer on the next form that opens while open runs, e.g. a modal dialog or message box.
		/// </summary>
		public static void Answer(Action<Form> answer, Action open)
		{
			Form[] before	= Application.OpenForms.Cast<Form>().ToArray();
			Timer timer		= new Timer();
			timer.Interval	= 50;
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible);
				if (form != null)
				{
					timer.Stop();
					answer(form);
				}
			};
			timer.Start();
			open();
			timer.Stop();
		}

		/// <summary>
		/// Answers the next message box with the button of this text.
		/// </summary>
		public static void AnswerMessageBox(string button, Action open)
		{
			Answer(box => Click(box, button), open);
		}

		/// <summary>
		/// Clicks the button of this text (without its '&amp;') on a form.
		/// </summary>
		public static void Click(Form form, string button)
		{
			Controls(form).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
		}

		public static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
		}

		/// <summary>
		/// A private field of the plug-in's forms and controls, such as a designer's control.
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// Raises a control's or menu's protected event method, such as OnValidated, as Windows Forms does.
		/// </summary>
		public static void Raise(object control, string method, EventArgs args)
		{
			MethodInfo raise = control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null);
			raise.Invoke(control, new object[] { args });
		}
	}
}
