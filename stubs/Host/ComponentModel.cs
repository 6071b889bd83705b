// Stand-in for the behaviour of the ElreVia host framework's component model: the component manager that knows the
// registered plug-in assemblies and their [TypeGuid] components (type and instance lookup by GUID, discovery by
// interface, one shared instance per type), the plug-in cache, and the dependency injection that fills the
// [Inject*] properties of a plug-in's dependency bag.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core.Components
{
	public class ComponentManager
	{
		// Host services that carry no [TypeGuid]: found in the host assembly by their class name.
		static readonly string[] s_hostServicesByName = { "OptionStorage", "XmlArchiveReader", "XmlArchiveWriter" };

		readonly object _lock = new object();
		readonly List<Assembly> _assemblies = new List<Assembly>();
		readonly List<Type> _components = new List<Type>();
		readonly Dictionary<Guid, Type> _typesByGuid = new Dictionary<Guid, Type>();
		readonly Dictionary<Type, TypeInformation> _typeInfos = new Dictionary<Type, TypeInformation>();
		readonly Dictionary<Type, object> _shared = new Dictionary<Type, object>();

		ComponentManager()
		{
			PlugInCache = new PlugInCache();
			RegisterAssembly(typeof(ComponentManager).Assembly);
		}

		public static ComponentManager Singleton { get; } = new ComponentManager();

		public PlugInCache PlugInCache { get; }
		/// <summary>The startup culture the user chose, kept in the host's options and so read back at the next start.</summary>
		public bool SameStartupCultureAsOS
		{
			get { return HostOptions["SameStartupCultureAsOS"] as bool? ?? true; }
			set { HostOptions["SameStartupCultureAsOS"] = value; }
		}

		public CultureInfo SpecificStartupCulture
		{
			get { return CultureInfo.GetCultureInfo(HostOptions["SpecificStartupCulture"] as string ?? string.Empty); }
			set { HostOptions["SpecificStartupCulture"] = value.Name; }
		}

		/// <summary>The host's own settings: a key of the user options in the session's option storage.</summary>
		internal IOptionKey HostOptions => ((IOptionStorage)GetSharedInstance(typeof(IOptionStorage), false)).GetRootKey(OptionRoot.User).CreateSubKey("Host");

		/// <summary>The active profile and its name (the stand-in has one profile).</summary>
		public Profile ActiveProfile { get; } = new Profile();
		public string ActiveProfileName { get; set; } = "ElreVia";

		/// <summary>Loads a plug-in assembly by name and registers it.</summary>
		public Assembly RegisterAssembly(string stAssemblyName)
		{
			Assembly assembly = Assembly.Load(stAssemblyName);
			RegisterAssembly(assembly);
			return assembly;
		}

		/// <summary>Registers a plug-in assembly: its [TypeGuid] types become components and it enters the plug-in cache.</summary>
		public void RegisterAssembly(Assembly assembly)
		{
			lock (_lock)
			{
				if (_assemblies.Contains(assembly))
					return;
				_assemblies.Add(assembly);

				AssemblyName name = assembly.GetName();
				PlugInInformation info = new PlugInInformation
				{
					Name = new PlugInName(NameBasedGuid(name.Name), name.Version),
					Title = AssemblyAttribute<AssemblyTitleAttribute>(assembly)?.Title ?? name.Name,
					Company = AssemblyAttribute<AssemblyCompanyAttribute>(assembly)?.Company ?? string.Empty,
					Copyright = AssemblyAttribute<AssemblyCopyrightAttribute>(assembly)?.Copyright ?? string.Empty,
					CulturesFast = new[] { CultureInfo.InvariantCulture },
					// A plug-in's licence text is the manifest resource it embeds as "….License.txt".
					LicenseAgreementResourceName = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".License.txt", StringComparison.Ordinal)),
				};
				OwningPlugInComponent owner = new OwningPlugInComponent { PlugInInfo = info };
				List<TypeInformation> typeInfos = new List<TypeInformation>();
				foreach (Type type in LoadableTypes(assembly))
				{
					TypeGuidAttribute attribute;
					try
					{
						attribute = (TypeGuidAttribute)System.Attribute.GetCustomAttribute(type, typeof(TypeGuidAttribute), false);
					}
					catch (Exception)
					{
						continue;
					}
					bool bHostService = attribute == null && assembly == typeof(ComponentManager).Assembly && s_hostServicesByName.Contains(type.Name);
					if (attribute == null && !bHostService)
						continue;
					if (attribute != null && !_typesByGuid.ContainsKey(attribute.Guid))
					{
						_typesByGuid.Add(attribute.Guid, type);
						TypeInformation typeInfo = new TypeInformation { TypeGuid = attribute.Guid, OwningComponent = owner };
						_typeInfos[type] = typeInfo;
						typeInfos.Add(typeInfo);
					}
					if (type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters)
						_components.Add(type);
				}
				info.TypeInfos = typeInfos.ToArray();
				PlugInCache.Add(info);
			}
		}

		/// <summary>Creates a new instance of the component with this type GUID.</summary>
		public object CreateInstance(Guid typeGuid)
		{
			return Create(GetPlugInType(typeGuid, true));
		}

		public Type GetPlugInType(Guid typeGuid, bool bThrow)
		{
			lock (_lock)
			{
				if (_typesByGuid.TryGetValue(typeGuid, out Type type))
					return type;
			}
			if (bThrow)
				throw new ArgumentException("No component with the type GUID " + typeGuid.ToString("B") + " is registered.", "typeGuid");
			return null;
		}

		/// <summary>The type information of a [TypeGuid] type, or null.</summary>
		public TypeInformation GetTypeInformation(Type type)
		{
			lock (_lock)
				return _typeInfos.TryGetValue(type, out TypeInformation info) ? info : null;
		}

		/// <summary>The component classes that implement or derive from the requested type, in registration order.</summary>
		public Type[] FindComponentTypes(Type requested)
		{
			lock (_lock)
				return _components.Where(requested.IsAssignableFrom).ToArray();
		}

		/// <summary>
		/// The one shared instance of the first component that provides the requested type (created on first use);
		/// null when none provides it and it is optional.
		/// </summary>
		public object GetSharedInstance(Type requested, bool bOptional)
		{
			Type[] types = FindComponentTypes(requested);
			if (types.Length == 0)
			{
				if (bOptional)
					return null;
				throw new InvalidOperationException("No registered component provides " + requested.FullName + ".");
			}
			lock (_lock)
			{
				foreach (Type type in types)
				{
					if (_shared.TryGetValue(type, out object existing))
						return existing;
				}
			}
			return GetSharedInstance(types[0]);
		}

		/// <summary>The shared instances of all components that provide the requested type; components that fail to construct are left out.</summary>
		public object[] GetSharedInstances(Type requested)
		{
			List<object> instances = new List<object>();
			foreach (Type type in FindComponentTypes(requested))
			{
				try
				{
					instances.Add(GetSharedInstance(type));
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("ElreVia host: component {0} could not be created: {1}", type.FullName, ex);
				}
			}
			return instances.ToArray();
		}

		/// <summary>A new instance of the first component that provides the requested type; null when none provides it and it is optional.</summary>
		public object CreateSingleInstance(Type requested, bool bOptional)
		{
			Type[] types = FindComponentTypes(requested);
			if (types.Length > 0)
				return Create(types[0]);
			if (bOptional)
				return null;
			throw new InvalidOperationException("No registered component provides " + requested.FullName + ".");
		}

		/// <summary>Makes an instance the shared instance of its type (the start registers the engine this way).</summary>
		public void SetSharedInstance(object instance)
		{
			lock (_lock)
				_shared[instance.GetType()] = instance;
		}

		/// <summary>Forgets all shared instances: a new host session (a new engine) starts with fresh services.</summary>
		public void ClearSharedInstances()
		{
			lock (_lock)
				_shared.Clear();
		}

		object GetSharedInstance(Type type)
		{
			lock (_lock)
			{
				if (_shared.TryGetValue(type, out object existing))
					return existing;
			}
			object instance = Create(type);
			lock (_lock)
			{
				if (_shared.TryGetValue(type, out object existing))
					return existing;
				_shared.Add(type, instance);
			}
			return instance;
		}

		static object Create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		static IEnumerable<Type> LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				// Types that need an assembly missing here (e.g. WPF under Mono) are left out.
				return ex.Types.Where(t => t != null);
			}
		}

		static T AssemblyAttribute<T>(Assembly assembly) where T : Attribute
		{
			return (T)Attribute.GetCustomAttribute(assembly, typeof(T));
		}

		// A plug-in's GUID: derived from its assembly name, so it is the same at every start.
		static Guid NameBasedGuid(string stName)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(stName));
				hash[7] = (byte)((hash[7] & 0x0F) | 0x30);
				hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
				return new Guid(hash);
			}
		}
	}

	/// <summary>The plug-ins the component manager has loaded, with one version each.</summary>
	public class PlugInCache
	{
		readonly List<PlugInInformation> _infos = new List<PlugInInformation>();

		internal void Add(PlugInInformation info)
		{
			lock (_infos)
				_infos.Add(info);
		}

		public IEnumerable<Guid> GetPlugInsFast()
		{
			lock (_infos)
				return _infos.Select(i => i.Name.Guid).ToArray();
		}

		/// <summary>The cached versions of the plug-in, or null when it is unknown.</summary>
		public IEnumerable<Version> GetPlugInVersionsFast(Guid plugInGuid)
		{
			lock (_infos)
			{
				Version[] versions = _infos.Where(i => i.Name.Guid == plugInGuid).Select(i => i.Name.Version).ToArray();
				return versions.Length == 0 ? null : versions;
			}
		}

		public PlugInInformation GetPlugInInformation(PlugInName name)
		{
			lock (_infos)
				return _infos.FirstOrDefault(i => i.Name.Guid == name.Guid && Equals(i.Name.Version, name.Version));
		}
	}

	#region Providers handed out by the dependency injection

	sealed class SharedSingleInstanceProvider<T> : ISharedSingleInstanceProvider<T>
	{
		readonly bool _bOptional;

		public SharedSingleInstanceProvider(bool bOptional) { _bOptional = bOptional; }

		public T Value => (T)ComponentManager.Singleton.GetSharedInstance(typeof(T), _bOptional);
	}

	sealed class SingleInstanceProvider<T> : ISingleInstanceProvider<T>
	{
		readonly bool _bOptional;

		public SingleInstanceProvider(bool bOptional) { _bOptional = bOptional; }

		public T Create() { return (T)ComponentManager.Singleton.CreateSingleInstance(typeof(T), _bOptional); }
	}

	sealed class SharedMultipleInstancesProvider<T> : ISharedMultipleInstancesProvider<T>
	{
		public IEnumerable<T> Value => ComponentManager.Singleton.GetSharedInstances(typeof(T)).Cast<T>().ToArray();
	}

	sealed class AnyInstanceProvider<T> : IAnyInstanceProvider<T>
	{
		public T Create(Guid typeGuid) { return (T)ComponentManager.Singleton.CreateInstance(typeGuid); }
	}

	sealed class AnyTypeInformation : IAnyTypeInformation
	{
		public Type GetType(Guid typeGuid) { return ComponentManager.Singleton.GetPlugInType(typeGuid, false); }
	}

	/// <summary>The type information of the host's engine component.</summary>
	sealed class EngineTypeInformation : ISpecificTypeInformation
	{
		public TypeInformation TypeInformation
		{
			get
			{
				object engine = ComponentManager.Singleton.GetSharedInstance(typeof(IEngine10), true);
				return engine == null ? null : ComponentManager.Singleton.GetTypeInformation(engine.GetType());
			}
		}
	}

	sealed class ProfileInformation : IProfileInformation
	{
		public Profile Profile => ComponentManager.Singleton.ActiveProfile;
		public string ProfileName => ComponentManager.Singleton.ActiveProfileName;
	}

	/// <summary>The frame form that the start published on the engine (Host.Engine.FrameForm), or null before that.</summary>
	sealed class FrameFormProxy : IWinFormWrapperProxy
	{
		WinFormWrapper _wrapper;

		public IWinFormWrapper FrameForm
		{
			get
			{
				Form form = PELTELOR.ElreVia.Host.Engine.Current?.FrameForm;
				if (form == null)
					return null;
				if (_wrapper == null || _wrapper.Form != form)
					_wrapper = new WinFormWrapper(form);
				return _wrapper;
			}
		}
	}

	sealed class WinFormWrapper : IWinFormWrapper2
	{
		public WinFormWrapper(Form form) { Form = form; }

		public Form Form { get; }
		public IntPtr Handle => Form.Handle;
		public Cursor Cursor { get => Form.Cursor; set => Form.Cursor = value; }
		public SizeF CurrentAutoScaleDimensions => Form.CurrentAutoScaleDimensions;
	}

	#endregion
}

namespace PELTELOR.ElreVia.Core.ComponentModel
{
	using PELTELOR.ElreVia.Core.Components;

	public class ComponentModel
	{
		public static ComponentModel Singleton { get; } = new ComponentModel();

		/// <summary>Sets every [Inject*] property of the type on the target (private setters too), then calls InjectionComplete.</summary>
		public void InjectDependencies(object target, Type type)
		{
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object provider = CreateProvider(property);
				if (provider != null)
					property.GetSetMethod(true).Invoke(target, new[] { provider });
			}
			(target as IDependencyInjectable)?.InjectionComplete();
		}

		static object CreateProvider(PropertyInfo property)
		{
			Type propertyType = property.PropertyType;
			if (property.IsDefined(typeof(InjectSingleInstanceAttribute), false))
			{
				InjectSingleInstanceAttribute attribute = (InjectSingleInstanceAttribute)property.GetCustomAttributes(typeof(InjectSingleInstanceAttribute), false)[0];
				if (IsGeneric(propertyType, typeof(ISharedSingleInstanceProvider<>)))
					return Provider(typeof(SharedSingleInstanceProvider<>), propertyType, attribute.Optional);
				if (IsGeneric(propertyType, typeof(ISingleInstanceProvider<>)))
					return Provider(typeof(SingleInstanceProvider<>), propertyType, attribute.Optional);
			}
			else if (property.IsDefined(typeof(InjectMultipleInstancesAttribute), false))
			{
				if (IsGeneric(propertyType, typeof(ISharedMultipleInstancesProvider<>)))
					return Provider(typeof(SharedMultipleInstancesProvider<>), propertyType);
			}
			else if (property.IsDefined(typeof(InjectAnyInstanceAttribute), false))
			{
				if (IsGeneric(propertyType, typeof(IAnyInstanceProvider<>)))
					return Provider(typeof(AnyInstanceProvider<>), propertyType);
			}
			else if (property.IsDefined(typeof(InjectSingleTypeInformationAttribute), false))
				return new EngineTypeInformation();
			else if (property.IsDefined(typeof(InjectAnyTypeInformationAttribute), false))
				return new AnyTypeInformation();
			else if (property.IsDefined(typeof(InjectFrameFormAttribute), false))
				return new FrameFormProxy();
			else if (property.IsDefined(typeof(InjectActiveProfileAttribute), false))
				return new ProfileInformation();
			else
				return null;
			throw new NotSupportedException("Cannot inject " + propertyType + " into " + property.DeclaringType + "." + property.Name + ".");
		}

		static bool IsGeneric(Type type, Type definition)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == definition;
		}

		static object Provider(Type definition, Type propertyType, params object[] args)
		{
			return Activator.CreateInstance(definition.MakeGenericType(propertyType.GetGenericArguments()), args);
		}
	}
}
