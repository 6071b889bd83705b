// Stand-in for the interfaces of other ElreVia plug-ins that the frame plug-in uses (navigator, object kinds,
// project localization, refactoring, package management, installer, common icons), plus the namespaces of other
// plug-ins that it only imports.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.NavigatorControl
{
	public interface INavigatorControl : IView
	{
		ISVNode[] AllSVNodes { get; }
		ISVNode[] SelectedSVNodes { get; set; }
	}
}

namespace PELTELOR.ElreVia.ApplicationObject
{
	public interface IApplicationObject { }
}

namespace PELTELOR.ElreVia.DeviceObject
{
	public interface IDeviceObject { }
}

namespace PELTELOR.ElreVia.PlcLogicObject
{
	public interface IPlcLogicObject { }
}

namespace PELTELOR.ElreVia.ProjectInfoObject
{
	public interface IProjectInfoObject
	{
		object GetValue(string stKey);
	}
}

namespace PELTELOR.ElreVia.ProjectLocalization
{
	public interface ILocalizationManager
	{
		bool IsLocalizationActive { get; }
		object LocalizedContent { get; }
		CultureInfo Culture { get; }
		void LocalizeProject(IProject project, bool bLocalize);
	}
}

namespace PELTELOR.ElreVia.Refactoring
{
	public enum AutomaticRefactoringQueryResult { Cancel, Refactored }

	public interface IAutomaticRefactoringHelper
	{
		AutomaticRefactoringQueryResult TryQueryAndPerformRenameOfObject(Guid configContext, int nProjectHandle, Guid objectGuid, string stNewName);
	}

	public interface IRefactoringService
	{
		IAutomaticRefactoringHelper AutomaticRefactoringHelper { get; }
	}
}

namespace PELTELOR.ElreVia.PackageManagement
{
	public interface ILocalizedText
	{
		string LocalizedString { get; }
	}

	public interface IPackagePluginInfo
	{
		Guid PluginGuid { get; }
	}

	public interface IPackageInstallationInfo
	{
		Guid Id { get; }
		ILocalizedText Name { get; }
		Version Version { get; }
	}

	public interface IPackageInstallationInfo2 : IPackageInstallationInfo
	{
		IEnumerable<IPackagePluginInfo> PluginInfos { get; }
	}

	public interface IPackageSignatureData
	{
		byte[] GetCertificate();
	}

	public interface IPackageEngine
	{
		IEnumerable<IPackageInstallationInfo> GetInstalledPackages();
	}

	public interface IPackageEngine15 : IPackageEngine
	{
		IPackageInstallationInfo GetPackageInstallationInfo(Guid packageGuid, Version version);
		IPackageSignatureData GetPackageSignatureInfo(Guid packageGuid, Version version);
	}
}

namespace PELTELOR.ElreVia.CommonIcons
{
	public interface ICommonIconsProvider
	{
		Icon GetIcon(string stIconName);
	}
}

namespace ELREVIA.InstallerIntegration
{
	public interface IInstallerService4 { }
}

// Namespaces the plug-in only imports: one internal type each, so that the namespace exists.
namespace ELREVIA.Engine { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.CmpOptionHandling { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Commands { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Displays { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.InfoObject { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.LibManObject { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.MessageService { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Objects { internal static class NamespaceAnchor { } }
