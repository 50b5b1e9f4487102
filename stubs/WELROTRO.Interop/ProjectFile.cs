// Stand-in for the host's project model: one wrapper object per element of a project file (XML), created
// once, so that reference comparisons hold. Reads come from the elements and writes go into them, so the
// host saves the project with XDocument.Save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace WELROTRO.Interop.EtecDOM
{
	/// <summary>
	/// Base of every wrapper: the element and the project that it belongs to.
	/// </summary>
	public class DomBaseObjectClass : IDomBaseObject
	{
		protected readonly XElement _element;
		protected readonly ProjectClass _project;

		internal DomBaseObjectClass(ProjectClass project, XElement element)
		{
			_element	= element;
			_project	= project ?? (ProjectClass)this;
		}

		public string Name
		{
			get { return Text("Name"); }
		}

		public Type ObjectType
		{
			get { return GetType(); }
		}

		public IDomBaseObject Parent
		{
			get { return _project.Wrap(_element.Parent); }
		}

		public IDomRoot DomRoot
		{
			get { return _project; }
		}

		internal XElement Element
		{
			get { return _element; }
		}

		internal string Text(string attribute)
		{
			XAttribute found = _element.Attribute(attribute);
			return found == null ? null : found.Value;
		}

		internal int Number(string attribute)
		{
			return int.Parse(Text(attribute), CultureInfo.InvariantCulture);
		}

		internal List<T> Children<T>(string name)
		{
			return _element.Elements(name).Select(e => (T)(object)_project.Wrap(e)).ToList();
		}
	}

	/// <summary>
	/// The project: root element with attribute GroupAddressStyle "TwoLevel" or "ThreeLevel" (default).
	/// </summary>
	public class ProjectClass : DomBaseObjectClass, IProject, IDomRoot, IWelrotro
	{
		private static ProjectClass s_current;
		private readonly Dictionary<XElement, DomBaseObjectClass> _wrappers = new Dictionary<XElement, DomBaseObjectClass>();

		public ProjectClass(XDocument document) : base(null, document.Root)
		{
			_wrappers.Add(document.Root, this);
			s_current = this;
		}

		/// <summary>
		/// The project that the host opened last; the host's formatter follows its address style.
		/// </summary>
		internal static ProjectClass Current
		{
			get { return s_current; }
		}

		internal bool UsesTwoLevelGroupAddresses
		{
			get { return Text("GroupAddressStyle") == "TwoLevel"; }
		}

		public IMainGroups MainGroups
		{
			get { return new MainGroupsClass(Children<IMainGroup>("MainGroup")); }
		}

		public IWelrotro Welrotro
		{
			get { return this; }
		}

		public IEnumerable EibDataTypes
		{
			get { return Children<EibDataTypeClass>("EibDataType"); }
		}

		/// <summary>
		/// The device with this name, or null.
		/// </summary>
		public IDevice FindDevice(string name)
		{
			return Children<DeviceClass>("Device").FirstOrDefault(d => d.Name == name);
		}

		internal GroupAddressClass FindGroupAddress(int value)
		{
			return _element.Descendants("GroupAddress").Select(e => (GroupAddressClass)Wrap(e)).FirstOrDefault(g => g.GroupAddress == value);
		}

		internal DomBaseObjectClass Wrap(XElement element)
		{
			if (element == null)
				return null;

			DomBaseObjectClass wrapper;
			if (!_wrappers.TryGetValue(element, out wrapper))
			{
				switch (element.Name.LocalName)
				{
					case "MainGroup":			wrapper = new MainGroupClass(this, element); break;
					case "MiddleGroup":			wrapper = new MiddleGroupClass(this, element); break;
					case "GroupAddress":		wrapper = new GroupAddressClass(this, element); break;
					case "Device":				wrapper = new DeviceClass(this, element); break;
					case "Parameter":			wrapper = new DeviceParameterClass(this, element); break;
					case "EnumValue":			wrapper = new ParameterEnumValueClass(this, element); break;
					case "CommunicationObject":	wrapper = new DeviceCommunicationObjectClass(this, element); break;
					case "Association":			wrapper = new AssociationClass(this, element); break;
					case "EibDataType":			wrapper = new EibDataTypeClass(this, element); break;
					case "EibDataSubtype":		wrapper = new EibDataSubtypeClass(this, element); break;
					default:					throw new NotSupportedException("Unknown project element " + element.Name);
				}
				_wrappers.Add(element, wrapper);
			}
			return wrapper;
		}
	}

	public class MainGroupsClass : List<IMainGroup>, IMainGroups
	{
		internal MainGroupsClass(IEnumerable<IMainGroup> mainGroups) : base(mainGroups)
		{
		}
	}

	/// <summary>
	/// Main group: Address 0-31, Name, MiddleGroup children.
	/// </summary>
	public class MainGroupClass : DomBaseObjectClass, IMainGroup
	{
		internal MainGroupClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public int Address
		{
			get { return Number("Address"); }
		}

		public IEnumerable MiddleGroups
		{
			get { return Children<IMiddleGroup>("MiddleGroup"); }
		}
	}

	/// <summary>
	/// Middle group: Address 0-7, Name, GroupAddress children.
	/// </summary>
	public class MiddleGroupClass : DomBaseObjectClass, IMiddleGroup
	{
		internal MiddleGroupClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public int Address
		{
			get { return Number("Address"); }
		}

		public IEnumerable GroupAddresses
		{
			get { return Children<IGroupAddress>("GroupAddress"); }
		}
	}

	/// <summary>
	/// Group address: Address 0-255 (sub), Name. Its value is main &lt;&lt; 11 | middle &lt;&lt; 8 | sub.
	/// </summary>
	public class GroupAddressClass : DomBaseObjectClass, IGroupAddress
	{
		internal GroupAddressClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public int Address
		{
			get { return Number("Address"); }
		}

		public int Address2
		{
			get { return ((MiddleGroupClass)Parent).Address << 8 | Address; }
		}

		public int GroupAddress
		{
			get { return ((MainGroupClass)Parent.Parent).Address << 11 | Address2; }
		}

		/// <summary>
		/// -1 while no communication object is linked to the address, else the length code of the linked objects.
		/// </summary>
		public short CommunicationObjectLength
		{
			get
			{
				foreach (XElement association in _project.Element.Descendants("Association"))
				{
					if (((AssociationClass)_project.Wrap(association)).GroupAddress == this)
						return ((DeviceCommunicationObjectClass)_project.Wrap(association.Parent)).CommunicationObjectLength;
				}
				return -1;
			}
		}
	}

	/// <summary>
	/// Device: Name, optional MaskVersion in hex, Parameter and CommunicationObject children.
	/// </summary>
	public class DeviceClass : DomBaseObjectClass, IDevice
	{
		internal DeviceClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public IProject Project
		{
			get { return _project; }
		}

		public IEnumerable DeviceParameters
		{
			get { return Children<IDeviceParameter>("Parameter"); }
		}

		public IDeviceCommunicationObjects DeviceCommunicationObjects
		{
			get { return new DeviceCommunicationObjectsClass(Children<IDeviceCommunicationObject>("CommunicationObject")); }
		}

		internal string MaskVersion
		{
			get { return Text("MaskVersion"); }
		}

		internal DeviceParameterClass FindParameter(string number)
		{
			return Children<DeviceParameterClass>("Parameter").FirstOrDefault(p => p.Text("Number") == number);
		}
	}

	/// <summary>
	/// A device parameter with its definition: Number, Description, Page="true" or Parent (number),
	/// DisplayOrder, BaseType, Minimum, Maximum, SizeInBits, Default, Value, EnumValue children.
	/// </summary>
	public class DeviceParameterClass : DomBaseObjectClass, IDeviceParameter, IUIParameter, IParameterType
	{
		internal DeviceParameterClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public IUIParameter Parameter
		{
			get { return this; }
		}

		/// <summary>
		/// Writing the value deletes the associations of every communication object that it hides.
		/// </summary>
		public object Value
		{
			get { return Text("Value") ?? Text("Default"); }
			set
			{
				_element.SetAttributeValue("Value", Convert.ToString(value, CultureInfo.InvariantCulture));
				foreach (DeviceCommunicationObjectClass dco in ((DeviceClass)Parent).DeviceCommunicationObjects)
				{
					if (dco.ParentParameter == this && !dco.Visible)
						dco.Element.Elements("Association").Remove();
				}
			}
		}

		public IEnumerable ParentCollection
		{
			get { return ((DeviceClass)Parent).DeviceParameters; }
		}

		public bool IsPageParameter
		{
			get { return Text("Page") == "true"; }
		}

		public int UniqueNumber
		{
			get { return Number("Number"); }
		}

		public string Description
		{
			get { return Text("Description"); }
		}

		public IUIParameter ParentParameter
		{
			get { return ((DeviceClass)Parent).FindParameter(Text("Parent")); }
		}

		public int DisplayOrder
		{
			get { return Number("DisplayOrder"); }
		}

		public IParameterType ParameterType
		{
			get { return this; }
		}

		public object DefaultValue
		{
			get { return Text("Default"); }
		}

		public EtecBaseType BaseType
		{
			get { return (EtecBaseType)Enum.Parse(typeof(EtecBaseType), Text("BaseType")); }
		}

		public IEnumerable ParameterEnumValues
		{
			get { return Children<IParameterEnumValue>("EnumValue"); }
		}

		public object MinimumValue
		{
			get { return Text("Minimum"); }
		}

		public object MaximumValue
		{
			get { return Text("Maximum"); }
		}

		public int SizeInBits
		{
			get { return Number("SizeInBits"); }
		}
	}

	/// <summary>
	/// An enum value of a parameter: RealValue, DisplayedValue.
	/// </summary>
	public class ParameterEnumValueClass : DomBaseObjectClass, IParameterEnumValue
	{
		internal ParameterEnumValueClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public int RealValue
		{
			get { return Number("RealValue"); }
		}

		public string DisplayedValue
		{
			get { return Text("DisplayedValue"); }
		}
	}

	public class DeviceCommunicationObjectsClass : List<IDeviceCommunicationObject>, IDeviceCommunicationObjects
	{
		internal DeviceCommunicationObjectsClass(IEnumerable<IDeviceCommunicationObject> deviceCommObjects) : base(deviceCommObjects)
		{
		}
	}

	/// <summary>
	/// Communication object: Number, Name, Length code, the Parameter number and ParameterValue that make it
	/// visible, EibDataType and EibDataSubtype IDs, Association children.
	/// </summary>
	public class DeviceCommunicationObjectClass : DomBaseObjectClass, IDeviceCommunicationObject, ICommunicationObject
	{
		internal DeviceCommunicationObjectClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public int CommunicationObjectNumber
		{
			get { return Number("Number"); }
		}

		public short CommunicationObjectLength
		{
			get { return (short)Number("Length"); }
		}

		/// <summary>
		/// Visible without a visibility parameter, or when that parameter's value is ParentParameterValue.
		/// </summary>
		public bool Visible
		{
			get
			{
				DeviceParameterClass parameter = (DeviceParameterClass)ParentParameter;
				return parameter == null || Convert.ToString(parameter.Value, CultureInfo.InvariantCulture) == (string)ParentParameterValue;
			}
		}

		public IAssociations Associations
		{
			get { return new AssociationsClass(this); }
		}

		public EibDataType EibDataType
		{
			get { return Text("EibDataType") == null ? null : _project.EibDataTypes.Cast<EibDataType>().FirstOrDefault(t => t.ID == Number("EibDataType")); }
			set { _element.SetAttributeValue("EibDataType", value == null ? null : (object)value.ID); }
		}

		public EibDataSubtype EibDataSubtype
		{
			get
			{
				if (EibDataType == null || Text("EibDataSubtype") == null)
					return null;
				return EibDataType.EibDataSubtypes.Cast<EibDataSubtype>().FirstOrDefault(s => s.ID == Number("EibDataSubtype"));
			}
			set { _element.SetAttributeValue("EibDataSubtype", value == null ? null : (object)value.ID); }
		}

		public ICommunicationObject CommunicationObject
		{
			get { return this; }
		}

		public IEnumerable ParentCollection
		{
			get { return ((DeviceClass)Parent).DeviceCommunicationObjects; }
		}

		public IUIParameter ParentParameter
		{
			get { return ((DeviceClass)Parent).FindParameter(Text("Parameter")); }
		}

		public object ParentParameterValue
		{
			get { return Text("ParameterValue"); }
		}
	}

	/// <summary>
	/// The associations of one communication object; the first one added sends.
	/// </summary>
	public class AssociationsClass : IAssociations
	{
		private readonly DeviceCommunicationObjectClass _deviceCommObject;

		internal AssociationsClass(DeviceCommunicationObjectClass deviceCommObject)
		{
			_deviceCommObject	= deviceCommObject;
		}

		public int Count
		{
			get { return _deviceCommObject.Element.Elements("Association").Count(); }
		}

		public IAssociation Add(IGroupAddress groupAddress)
		{
			XElement association = new XElement("Association",
				new XAttribute("GroupAddress", groupAddress.GroupAddress),
				new XAttribute("Send", Count == 0 ? "true" : "false"));
			_deviceCommObject.Element.Add(association);
			return _deviceCommObject.Children<IAssociation>("Association").Last();
		}

		public IEnumerator GetEnumerator()
		{
			return _deviceCommObject.Children<IAssociation>("Association").GetEnumerator();
		}
	}

	/// <summary>
	/// An association: the group address's value (GroupAddress) and Send.
	/// </summary>
	public class AssociationClass : DomBaseObjectClass, IAssociation
	{
		internal AssociationClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public IGroupAddress GroupAddress
		{
			get { return _project.FindGroupAddress(Number("GroupAddress")); }
		}

		public bool Send
		{
			get { return Text("Send") == "true"; }
		}

		/// <summary>
		/// Unlinks the address from the object; the address's length follows the associations left.
		/// </summary>
		public void Delete()
		{
			_element.Remove();
		}
	}

	/// <summary>
	/// Data type: ID, Name, LengthInBit, EibDataSubtype children.
	/// </summary>
	public class EibDataTypeClass : DomBaseObjectClass, EibDataType
	{
		internal EibDataTypeClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public int ID
		{
			get { return Number("ID"); }
		}

		public int LengthInBit
		{
			get { return Number("LengthInBit"); }
		}

		public IEnumerable EibDataSubtypes
		{
			get { return Children<EibDataSubtypeClass>("EibDataSubtype"); }
		}
	}

	/// <summary>
	/// Data subtype: ID, Name.
	/// </summary>
	public class EibDataSubtypeClass : DomBaseObjectClass, EibDataSubtype
	{
		internal EibDataSubtypeClass(ProjectClass project, XElement element) : base(project, element)
		{
		}

		public int ID
		{
			get { return Number("ID"); }
		}
	}
}
