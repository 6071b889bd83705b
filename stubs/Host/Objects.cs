// Stand-in for the host's object model (PELTELOR.ElreVia.Core.Objects): the serialization base GenericObject2 and its
// attributes, the archive reader/writer interfaces, projects, metaobjects, the object manager and the marker interfaces.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using PELTELOR.ElreVia.NavigatorControl;

namespace PELTELOR.ElreVia.Core.Objects
{
	public interface IArchivable { }

	/// <summary>Base of the archivable objects: the archive writer calls BeforeSerialize, the reader AfterDeserialize.</summary>
	public abstract class GenericObject2 : IArchivable
	{
		public virtual void BeforeSerialize() { }
		public virtual void AfterDeserialize() { }
	}

	public enum DuplicationMethod { Deep, Shallow, Clone, Simple, Brief }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class DefaultSerializationAttribute : Attribute
	{
		public DefaultSerializationAttribute(string stName) { Name = stName; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class DefaultDuplicationAttribute : Attribute
	{
		public DefaultDuplicationAttribute(DuplicationMethod method) { Method = method; }
		public DuplicationMethod Method { get; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class StorageDefaultValueAttribute : Attribute
	{
		public StorageDefaultValueAttribute(object value) { Value = value; }
		public object Value { get; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class StorageIgnorableAttribute : Attribute { }

	public interface IArchiveReader
	{
		void Initialize(Stream stream);
		IArchivable Load();
		void Fill(IArchivable obj);
	}

	public interface IArchiveWriter
	{
		void Initialize(Stream stream, Encoding encoding);
		void Save(IArchivable obj);
	}

	public interface IArchiveWriter3 : IArchiveWriter
	{
		bool SupportsCanonicalRepresentation { get; }
		bool WriteCanonicalRepresentation { get; set; }
	}

	public interface IMetaObjectStub
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		Guid ParentObjectGuid { get; }
		string Name { get; }
		Type ObjectType { get; }
		Type[] EmbeddedObjectTypes { get; }
	}

	public interface IMetaObjectStub4 : IMetaObjectStub
	{
		bool DeserializedIncompletely { get; }
	}

	public interface IObject
	{
		bool CanRename { get; }
	}

	public interface IMetaObject
	{
		IObject Object { get; }
		bool IsToModify { get; }
	}

	public interface IEditor
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		IMetaObject GetObjectToRead();
		IMetaObject GetObjectToModify();
		void SetObject(int nProjectHandle, Guid objectGuid);
		void Reload();
		void Save(bool bCommit);
	}

	public interface IPSNode
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		IPSNode ParentNode { get; }
		IPSNode[] GetNodes();
		string GetName(bool bWithExtension);
	}

	public interface IProjectStructure
	{
		IPSNode FindNode(Guid objectGuid, bool bRecursive);
		IPSNode[] GetNodes();
	}

	public interface IObjectFactory
	{
		string Name { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
	}

	public interface IObjectFactoryResolver
	{
		IObjectFactory ObjectFactory { get; }
	}

	public interface IObjectFactoryManager
	{
		IObjectFactory[] GetFactories(Type objectType);
	}

	public class ProjectClosingEventArgs : EventArgs
	{
		public ProjectClosingEventArgs(int nProjectHandle) { ProjectHandle = nProjectHandle; }
		public int ProjectHandle { get; }
	}

	public delegate void ProjectClosingEventHandler(object sender, ProjectClosingEventArgs e);

	public class ObjectRenamedEventArgs : EventArgs
	{
		public ObjectRenamedEventArgs(int nProjectHandle, Guid objectGuid) { ProjectHandle = nProjectHandle; ObjectGuid = objectGuid; }
		public int ProjectHandle { get; }
		public Guid ObjectGuid { get; }
	}

	public delegate void ObjectRenamedEventHandler(object sender, ObjectRenamedEventArgs e);

	public interface IObjectManager8
	{
		IObjectFactoryManager ObjectFactoryManager { get; }
		bool ExistsProject(int nProjectHandle);
		bool ExistsObject(int nProjectHandle, Guid objectGuid);
		Guid[] GetAllObjects(int nProjectHandle);
		Guid[] GetAllObjects(int nProjectHandle, string[] path);
		IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);
		IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
		IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);
		void SetObject(IMetaObject metaObject, bool bCommit, IEditor editor);
		void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName);
		string GetFullName(int nProjectHandle, Guid objectGuid);
		IProjectStructure GetProjectStructure(int nProjectHandle);
		event ProjectClosingEventHandler ProjectClosing;
		event ObjectRenamedEventHandler ObjectRenamed;
	}

	public interface IEmptyObject
	{
		Guid OriginalObjectTypeGuid { get; }
		Guid[] OriginalEmbeddedObjectTypeGuids { get; }
	}

	public interface IUnknownObject { }
	public interface IHiddenObject { }

	public interface IHasConditionalVisibility
	{
		bool Hidden { get; }
	}

	public interface IHasDynamicIcons
	{
		Icon GetSmallIcon(IMetaObjectStub mos);
		Icon GetLargeIcon(IMetaObjectStub mos);
	}

	public interface IHasDynamicComplexIcons
	{
		Image GetSmallComplexIcon(IMetaObjectStub mos);
		Image GetLargeComplexIcon(IMetaObjectStub mos);
	}

	public interface IGenericInterfaceExtensionProvider
	{
		bool IsFunctionAvailable(string stFunction);
		XmlDocument CallFunction(string stFunction, XmlDocument inParams);
	}

	public interface IHiddenObjectAdorner
	{
		bool ShouldBeHidden(IMetaObjectStub mos);
	}

	public class InvalidObjectGuidException : Exception
	{
		public InvalidObjectGuidException() { }
		public InvalidObjectGuidException(string message) : base(message) { }
	}

	public class InvalidProjectHandleException : Exception
	{
		public InvalidProjectHandleException() { }
		public InvalidProjectHandleException(string message) : base(message) { }
	}
}

// Projects live in the engine's root namespace (MenuHandler.cs and others use them with only `using PELTELOR.ElreVia.Core`).
namespace PELTELOR.ElreVia.Core
{
	public enum ProjectAttributes { ReadOnly = 1 }

	[Flags]
	public enum ProjectWriteProtectionMode { None = 0, DisableSaveAsToSameFile = 1, ReadOnlyAttributeActive = 2, ReadOnlyModeActive = 4 }

	public delegate void ProjectChangedEventHandler(IProject project);

	public interface IProject
	{
		int Handle { get; }
		string Path { get; }
		bool Dirty { get; }
		Guid ActiveApplication { get; }
		ISVNode[] SelectedSVNodes { get; }
		void Close();
		bool HasAttribute(ProjectAttributes attribute);
		event ProjectChangedEventHandler DirtyChanged;
		event ProjectChangedEventHandler PathChanged;
	}

	public interface IProject6 : IProject
	{
		ProjectWriteProtectionMode GetWriteProtectionMode();
		bool IsConcurrentlyUsed(out string stUser, out string stComputer, out int nPID);
		void MakeWriteable(ProjectWriteProtectionMode mode);
		event ProjectChangedEventHandler WriteProtectionModeChanged;
	}
}
