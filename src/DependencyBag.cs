/*
 * Holds every provider that APEnvironment reads. The properties have private setters that nothing
 * here assigns, so their values come from the component model's injection call in the constructor.
 * Single-instance properties come in a shared form, which APEnvironment reads through Value, and
 * an unshared form, which it reads through Create. The multiple-instance properties supply the
 * extension lists. Every member that APEnvironment names OrNull or Try reads a property marked
 * Optional here.
 */
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.CommonIcons;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.PackageManagement;
using PELTELOR.ElreVia.ProjectLocalization;
using PELTELOR.ElreVia.Refactoring;
using ELREVIA.InstallerIntegration;

namespace PELTELOR.ElreVia.Frame
{
    internal class DependencyBag : IDependencyInjectable
    {
        /// <summary>
        /// This runs inside APEnvironment's Lazy factory, so APEnvironment triggers the injection
        /// call only once. The object and its runtime type go to the component model together.
        /// </summary>
        public DependencyBag()
        {
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        /// <summary>
        /// Left empty: the bag has nothing to set up after injection, because APEnvironment reads
        /// each value through its provider when asked.
        /// </summary>
        public void InjectionComplete()
        {
        }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOnlineManager> OnlineMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager8> ObjectMgrProvider { get; private set; }

        /// <summary>
        /// This provider is not Shared, so its type is ISingleInstanceProvider, and APEnvironment
        /// calls Create on it for each reader. The writer provider below works the same way.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IArchiveReader> XmlArchiveReaderProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IArchiveWriter> XmlArchiveWriterProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider { get; private set; }

        /// <summary>
        /// Optional. It is read by APEnvironment.OptionStorage4OrNull, next to the required
        /// IOptionStorage provider above.
        /// </summary>
        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<IOptionStorage4> OptionStorage4Provider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine10> EngineProvider { get; private set; }

        /// <summary>
        /// Supplies type information about the engine rather than an instance, and is marked
        /// Optional.
        /// </summary>
        [InjectSingleTypeInformation(Optional = true)]
        public ISpecificTypeInformation EngineTypeInfo { get; private set; }

        [InjectSingleInstance(Optional = true)]
        public ISingleInstanceProvider<IGenericInterfaceExtensionProvider> GenericInterfaceExtensionProviderImplProvider { get; private set; }

        /// <summary>
        /// Unshared, so APEnvironment's parameterless CreateOnlineHelpService calls Create on it
        /// each time.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IOnlineHelpService> OnlineHelpServiceProvider { get; private set; }

        /// <summary>
        /// The frame form arrives through a proxy, and APEnvironment reads its FrameForm on each
        /// access.
        /// </summary>
        [InjectFrameForm]
        public IWinFormWrapperProxy FrameFormProxy { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

        /// <summary>
        /// The active profile's information, from which APEnvironment takes both the Profile and
        /// the profile's name.
        /// </summary>
        [InjectActiveProfile]
        public IProfileInformation ProfileInformation { get; private set; }

        /// <summary>
        /// An any-instance provider, used for help services chosen by type GUID. It differs from
        /// the single-instance help provider above.
        /// </summary>
        [InjectAnyInstance]
        public IAnyInstanceProvider<IOnlineHelpService> AnyOnlineHelpServiceProvider { get; private set; }

        /// <summary>
        /// Lets APEnvironment.GetType turn any type GUID into a Type.
        /// </summary>
        [InjectAnyTypeInformation]
        public IAnyTypeInformation AnyTypeInfo { get; private set; }

        /// <summary>
        /// Every multiple-instance property in this bag is both Optional and Shared. APEnvironment
        /// exposes each one's Value as an extension list, except for icon providers, where it takes
        /// only the first.
        /// </summary>
        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<ICommonIconsProvider> CommonIconsProvidersProvider { get; private set; }

        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<IPerspectiveInitializer> PerspectiveInitializersProvider { get; private set; }

        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<IMovableSplitterInitializer> MovableSplitterInitializersProvider { get; private set; }

        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<IStatusField> StatusFieldsProvider { get; private set; }

        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<ICustomizedStatusField> CustomizedStatusFieldsProvider { get; private set; }

        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<IViewFactory> ViewFactoriesProvider { get; private set; }

        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<IEditorViewFactory> EditorViewFactoriesProvider { get; private set; }

        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<ICustomizedEditorViewFactorySelector> CustomizedEditorViewFactorySelectorsProvider { get; private set; }

        [InjectMultipleInstances(Optional = true, Shared = true)]
        public ISharedMultipleInstancesProvider<IAdditionalLicenseAgreementSupplier> AdditionalLicenseAgreementSuppliersProvider { get; private set; }

        /// <summary>
        /// Required and shared, like NotificationCenter and the package engine below, so the
        /// matching APEnvironment members carry no OrNull suffix.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<DpiAdapter> DpiAdapterProvider { get; private set; }

        [InjectMultipleInstances(Shared = true, Optional = true)]
        public ISharedMultipleInstancesProvider<IHiddenObjectAdorner> HiddenObjectAdornersProvider { get; private set; }

        /// <summary>
        /// Optional, as are the refactoring and installer service providers below; APEnvironment
        /// names all three of its members OrNull.
        /// </summary>
        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<ILocalizationManager> LocalizationManagerProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<NotificationCenter> NotificationCenterProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<IRefactoringService> RefactoringServiceProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<IInstallerService4> InstallerServiceProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IPackageEngine> PackageEngineProvider { get; private set; }
    }
}
