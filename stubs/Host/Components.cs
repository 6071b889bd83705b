// Stand-in for the ElreVia host framework's component model (namespace PELTELOR.ElreVia.Core.Components): type GUIDs,
// dependency-injection attributes and provider interfaces, plug-in information, profiles, and the frame-form wrapper
// interfaces. The behaviour (component manager, plug-in cache, dependency injection) is in ComponentModel.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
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

	public class VersionConstraint
	{
		/// <summary>The newest of the versions (the stand-in's profile accepts every version).</summary>
		public Version FindVersionFast(IEnumerable<Version> versions) { return versions?.Max(); }
	}

	/// <summary>The active profile: every loaded plug-in at any version, no extensions.</summary>
	public class Profile
	{
		public bool HasExtensions() { return false; }
		public bool IsExtension(Guid plugInGuid) { return false; }

		public VersionConstraint GetVersionConstraint(Guid plugInGuid)
		{
			return ComponentManager.Singleton.PlugInCache.GetPlugInVersionsFast(plugInGuid) == null ? null : new VersionConstraint();
		}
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
