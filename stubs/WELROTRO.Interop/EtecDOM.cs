// Stand-in for the host's interop assembly WELROTRO.Interop.EtecDOM: the project model's interfaces with
// only the members that the plug-in calls. ProjectFile.cs implements them over a project file.
using System;
using System.Collections;

namespace WELROTRO.Interop.EtecDOM
{
	public enum EtecBaseType
	{
		BaseTypeBoolean,
		BaseTypeEnum,
		BaseTypeSignedInteger,
		BaseTypeUnsignedInteger,
		BaseTypeNormalString
	}

	public interface IDomBaseObject
	{
		string Name { get; }
		Type ObjectType { get; }
		IDomBaseObject Parent { get; }
		IDomRoot DomRoot { get; }
	}

	public interface IDomRoot
	{
		IWelrotro Welrotro { get; }
	}

	public interface IWelrotro
	{
		IEnumerable EibDataTypes { get; }
	}

	public interface IProject : IDomBaseObject
	{
		IMainGroups MainGroups { get; }
	}

	public interface IMainGroups : IEnumerable
	{
	}

	public interface IMainGroup : IDomBaseObject
	{
		int Address { get; }
		IEnumerable MiddleGroups { get; }
	}

	public interface IMiddleGroup : IDomBaseObject
	{
		int Address { get; }
		IEnumerable GroupAddresses { get; }
	}

	public interface IGroupAddress : IDomBaseObject
	{
		int Address { get; }
		int Address2 { get; }
		int GroupAddress { get; }
		short CommunicationObjectLength { get; }
	}

	public interface IDevice : IDomBaseObject
	{
		IProject Project { get; }
		IEnumerable DeviceParameters { get; }
		IDeviceCommunicationObjects DeviceCommunicationObjects { get; }
	}

	public interface IDeviceParameter
	{
		IUIParameter Parameter { get; }
		object Value { get; set; }
		IEnumerable ParentCollection { get; }
	}

	public interface IUIParameter
	{
		bool IsPageParameter { get; }
		int UniqueNumber { get; }
		string Description { get; }
		IUIParameter ParentParameter { get; }
		int DisplayOrder { get; }
		IParameterType ParameterType { get; }
		object DefaultValue { get; }
	}

	public interface IParameterType
	{
		EtecBaseType BaseType { get; }
		IEnumerable ParameterEnumValues { get; }
		object MinimumValue { get; }
		object MaximumValue { get; }
		int SizeInBits { get; }
	}

	public interface IParameterEnumValue
	{
		int RealValue { get; }
		string DisplayedValue { get; }
	}

	public interface IDeviceCommunicationObjects : IEnumerable
	{
	}

	public interface IDeviceCommunicationObject : IDomBaseObject
	{
		int CommunicationObjectNumber { get; }
		short CommunicationObjectLength { get; }
		bool Visible { get; }
		IAssociations Associations { get; }
		EibDataType EibDataType { get; set; }
		EibDataSubtype EibDataSubtype { get; set; }
		ICommunicationObject CommunicationObject { get; }
		IEnumerable ParentCollection { get; }
	}

	public interface ICommunicationObject
	{
		IUIParameter ParentParameter { get; }
		object ParentParameterValue { get; }
	}

	public interface IAssociations : IEnumerable
	{
		int Count { get; }
		IAssociation Add(IGroupAddress groupAddress);
	}

	public interface IAssociation
	{
		IGroupAddress GroupAddress { get; }
		bool Send { get; }
		void Delete();
	}

	public interface IEibDataType
	{
		int ID { get; }
		string Name { get; }
		int LengthInBit { get; }
		IEnumerable EibDataSubtypes { get; }
	}

	public interface EibDataType : IEibDataType
	{
	}

	public interface IEibDataSubtype
	{
		int ID { get; }
		string Name { get; }
	}

	public interface EibDataSubtype : IEibDataSubtype
	{
	}
}
