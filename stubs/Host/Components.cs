// Stand-in for the ElreVia host framework's component model (namespaces PELTELOR.ElreVia.Core.Components and
// PELTELOR.ElreVia.Core.ComponentModel): type GUIDs, dependency-injection attributes and provider interfaces, the
// component manager with its plug-in cache, profiles, and the frame-form wrapper.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core.Components
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = false)]
	public sealed class TypeGuidAttribute : Attribute
	{
		public TypeGuidAttribute(string stGuid) { Guid = new Guid(stGuid); }

		public Guid Guid { get; }

		public static TypeGuidAttribute FromObject(object obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
			return (TypeGuidAttribute)Attribute.GetCustomAttribute(obj.GetType(), typeof(TypeGuidAttribute), false);
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class StorageVersionAttribute : Attribute
	{
		public StorageVersionAttribute(string stVersion) { Version = new Version(stVersion); }
		public Version Version { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class SystemInterfaceAttribute : Attribute
	{
		public SystemInterfaceAttribute(string stInterfaceName) { InterfaceName = stInterfaceName; }
		public string InterfaceName { get; }
	}

	public interface IDependencyInjectable
	{
		void InjectionComplete();
	}

	// Dependency-injection markers for properties of an IDependencyInjectable.
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InjectSingleInstanceAttribute : Attribute
	{
		public bool Shared { get; set; }
		public bool Optional { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InjectMultipleInstancesAttribute : Attribute
	{
		public bool Shared { get; set; }
		public bool Optional { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InjectSingleTypeInformationAttribute : Attribute
	{
		public bool Optional { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InjectAnyInstanceAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InjectAnyTypeInformationAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InjectFrameFormAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InjectActiveProfileAttribute : Attribute { }

	public interface ISharedSingleInstanceProvider<T>
	{
		T Value { get; }
	}

	public interface ISingleInstanceProvider<T>
	{
		T Create();
	}

	public interface ISharedMultipleInstancesProvider<T>
	{
		IEnumerable<T> Value { get; }
	}

	public interface IAnyInstanceProvider<T>
	{
		T Create(Guid typeGuid);
	}

	public interface ISpecificTypeInformation
	{
		TypeInformation TypeInformation { get; }
	}

	public interface IAnyTypeInformation
	{
		Type GetType(Guid typeGuid);
	}

	public interface IWinFormWrapperProxy
	{
		IWinFormWrapper FrameForm { get; }
	}

	public interface IProfileInformation
	{
		Profile Profile { get; }
		string ProfileName { get; }
	}

	public class TypeInformation
	{
		public Guid TypeGuid { get; set; }
		public object OwningComponent { get; set; }
	}

	public class OwningPlugInComponent
	{
		public PlugInInformation PlugInInfo { get; set; }
	}

	public class PlugInName
	{
		public PlugInName(Guid guid, Version version) { Guid = guid; Version = version; }
		public Guid Guid { get; }
		public Version Version { get; }
	}

	public class DependentLicenseAgreementResourceInfo
	{
		public string AssemblyName { get; set; }
		public string LicenseAgreementResourceName { get; set; }
	}

	public class PlugInInformation
	{
		public PlugInName Name { get; set; }
		public string Title { get; set; }
		public string Company { get; set; }
		public string Copyright { get; set; } = string.Empty;
		public TypeInformation[] TypeInfos { get; set; } = new TypeInformation[0];
		public IEnumerable<CultureInfo> CulturesFast { get; set; } = new CultureInfo[0];
		public string LicenseAgreementResourceName { get; set; }
		public IEnumerable<DependentLicenseAgreementResourceInfo> DependentLicenseAgreementResourceInfos { get; set; }
	}

	public class PlugInCache
	{
		public IEnumerable<Guid> GetPlugInsFast() { return new Guid[0]; }
		public IEnumerable<Version> GetPlugInVersionsFast(Guid plugInGuid) { return null; }
		public PlugInInformation GetPlugInInformation(PlugInName name) { return null; }
	}

	public class VersionConstraint
	{
		public Version FindVersionFast(IEnumerable<Version> versions) { return null; }
	}

	public class Profile
	{
		public bool HasExtensions() { return false; }
		public bool IsExtension(Guid plugInGuid) { return false; }
		public VersionConstraint GetVersionConstraint(Guid plugInGuid) { return null; }
	}

	public class ComponentManager
	{
		public static ComponentManager Singleton { get; } = new ComponentManager();

		public PlugInCache PlugInCache { get; } = new PlugInCache();
		public bool SameStartupCultureAsOS { get; set; } = true;
		public CultureInfo SpecificStartupCulture { get; set; } = CultureInfo.InvariantCulture;

		public object CreateInstance(Guid typeGuid) { return null; }
		public Type GetPlugInType(Guid typeGuid, bool bThrow) { return null; }
	}
}

namespace PELTELOR.ElreVia.Core.ComponentModel
{
	public class ComponentModel
	{
		public static ComponentModel Singleton { get; } = new ComponentModel();

		public void InjectDependencies(object target, Type type) { }
	}
}

namespace PELTELOR.ElreVia.Core.Views
{
	public interface IWinFormWrapper : IWin32Window
	{
		Cursor Cursor { get; set; }
	}

	public interface IWinFormWrapper2 : IWinFormWrapper
	{
		SizeF CurrentAutoScaleDimensions { get; }
	}
}
