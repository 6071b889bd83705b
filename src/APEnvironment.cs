/*
 * Gives the frame static, lazily built access to engine services, managers, option storage,
 * profile data and extension lists. Every member reads through one DependencyBag held in a Lazy,
 * so the first access from anywhere builds the bag and runs its injection, and later accesses
 * reuse that instance. Properties return a provider's Value, while the Create methods call the
 * provider's Create on each call. The members whose names end in OrNull or start with Try all read
 * providers that DependencyBag marks Optional.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ElreVia.CommonIcons;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.ProjectLocalization;
using PELTELOR.ElreVia.Refactoring;
using ELREVIA.InstallerIntegration;

namespace PELTELOR.ElreVia.Frame
{
    internal static class APEnvironment
    {
        /// <summary>
        /// The form is read through the bag's proxy on each access instead of being stored here.
        /// </summary>
        public static IWinFormWrapper FrameForm => s_bag.Value.FrameFormProxy.FrameForm;
        public static IMessageServiceWithKeys MessageService => s_bag.Value.MessageServiceProvider.Value;
        public static Profile Profile => s_bag.Value.ProfileInformation.Profile;
        public static string ProfileName => s_bag.Value.ProfileInformation.ProfileName;
        public static IOnlineManager OnlineMgr => s_bag.Value.OnlineMgrProvider.Value;
        public static IObjectManager8 ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;

        /// <summary>
        /// Unlike the properties, this calls the provider's Create on every call instead of reading
        /// one shared Value.
        /// </summary>
        public static IArchiveReader CreateXmlArchiveReader()
        {
            return s_bag.Value.XmlArchiveReaderProvider.Create();
        }

        public static IArchiveWriter CreateXmlArchiveWriter()
        {
            return s_bag.Value.XmlArchiveWriterProvider.Create();
        }

        public static ElreVia.Core.Options.IOptionStorage OptionStorage => s_bag.Value.OptionStorageProvider.Value;
        public static ElreVia.Core.Options.IOptionStorage4 OptionStorage4OrNull => s_bag.Value.OptionStorage4Provider.Value;

        public static Core.IEngine10 Engine => s_bag.Value.EngineProvider.Value;
        public static TypeInformation EngineTypeInfo => s_bag.Value.EngineTypeInfo.TypeInformation;

        public static IGenericInterfaceExtensionProvider TryCreateGenericInterfaceExtensionProviderImpl()
        {
            return s_bag.Value.GenericInterfaceExtensionProviderImplProvider.Create();
        }

        public static IOnlineHelpService CreateOnlineHelpService()
        {
            return s_bag.Value.OnlineHelpServiceProvider.Create();
        }

        /// <summary>
        /// Picks a help service by type GUID through the any-instance provider, whereas the
        /// parameterless overload uses the single-instance provider.
        /// </summary>
        public static IOnlineHelpService CreateOnlineHelpService(Guid typeGuid)
        {
            return s_bag.Value.AnyOnlineHelpServiceProvider.Create(typeGuid);
        }

        /// <summary>
        /// Maps a type GUID to a Type through the bag's any-type information.
        /// </summary>
        public static Type GetType(Guid typeGuid)
        {
            return s_bag.Value.AnyTypeInfo.GetType(typeGuid);
        }

        /// <summary>
        /// FirstOrDefault yields null when no icon provider is registered; with several, it takes
        /// the first in the order the provider gives.
        /// </summary>
        public static ICommonIconsProvider FirstCommonIconsProviderOrNull => s_bag.Value.CommonIconsProvidersProvider.Value.FirstOrDefault();

        /// <summary>
        /// Each extension list below is the Value of a shared multiple-instance provider, passed on
        /// as it is, so its order and contents are the provider's.
        /// </summary>
        public static IEnumerable<IPerspectiveInitializer> PerspectiveInitializers => s_bag.Value.PerspectiveInitializersProvider.Value;
        public static IEnumerable<IMovableSplitterInitializer> MovableSplitterInitializers => s_bag.Value.MovableSplitterInitializersProvider.Value;
        public static IEnumerable<IStatusField> StatusFields => s_bag.Value.StatusFieldsProvider.Value;
        public static IEnumerable<ICustomizedStatusField> CustomizedStatusFields => s_bag.Value.CustomizedStatusFieldsProvider.Value;
        public static IEnumerable<IViewFactory> ViewFactories => s_bag.Value.ViewFactoriesProvider.Value;
        public static IEnumerable<IEditorViewFactory> EditorViewFactories => s_bag.Value.EditorViewFactoriesProvider.Value;
        public static IEnumerable<ICustomizedEditorViewFactorySelector> CustomizedEditorViewFactorySelectors => s_bag.Value.CustomizedEditorViewFactorySelectorsProvider.Value;
        public static IEnumerable<IAdditionalLicenseAgreementSupplier> AdditionalLicenseAgreementSuppliers => s_bag.Value.AdditionalLicenseAgreementSuppliersProvider.Value;
        public static DpiAdapter DpiAdapter => s_bag.Value.DpiAdapterProvider.Value;
        public static IEnumerable<IHiddenObjectAdorner> HiddenObjectAdorners => s_bag.Value.HiddenObjectAdornersProvider.Value;

        public static ILocalizationManager LocalizationManagerOrNull => s_bag.Value.LocalizationManagerProvider.Value;
        public static NotificationCenter NotificationCenter => s_bag.Value.NotificationCenterProvider.Value;
        public static IRefactoringService RefactoringServiceOrNull => s_bag.Value.RefactoringServiceProvider.Value;
        public static IInstallerService4 InstallerServiceOrNull => s_bag.Value.InstallerServiceProvider.Value;
        public static PackageManagement.IPackageEngine PackageEngine => s_bag.Value.PackageEngineProvider.Value;

        /// <summary>
        /// A Lazy in its default mode builds the bag only once, even when several threads access it
        /// first at the same time. If the DependencyBag constructor throws, the Lazy keeps that
        /// exception and throws it again on every later access.
        /// </summary>
        private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
    }
}
