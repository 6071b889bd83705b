// Stand-in for the ElreVia host framework's core services (namespace PELTELOR.ElreVia.Core and the smaller
// PELTELOR.ElreVia.Core.* namespaces): the engine interface chain, resources, OEM customization, message service,
// project manager, command line, progress and file-reference services, as the frame plug-in uses them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core
{
	public interface IEngine
	{
		IFrame Frame { get; }
		IResourceManager ResourceManager { get; }
		ICommandManager CommandManager { get; }
		IProjectManager Projects { get; }
		IMessageService MessageService { get; }
		IEditorManager EditorManager { get; }
	}

	public interface IEngine3 : IEngine
	{
		IOEMCustomization OEMCustomization { get; }
	}

	public interface IEngine9 : IEngine3
	{
		ICommandLineManager CommandLineManager { get; }
	}

	public interface IEngine10 : IEngine9
	{
		string SettingsFolder { get; }
		bool IsInOptionProtectionMode { get; }
		bool LengthyOperationIsActive { get; }
		IFileReferenceManager FileReferenceManager { get; }
		void ReportUIReady();
	}

	public interface IResourceManager
	{
		string GetString(Type type, string stName);
		Icon GetIcon(Type type, string stResourceName);
		Bitmap GetBitmap(Type type, string stResourceName);
	}

	public interface IOEMCustomization
	{
		string ProductName { get; }
		string ProductPathComponent { get; }
		bool HasValue(string stSection, string stKey);
		object GetValue(string stSection, string stKey);
		bool GetBoolValue(string stSection, string stKey);
		string GetStringValue(string stSection, string stKey);
		int GetIntValue(string stSection, string stKey);
	}

	public enum PromptChoice { Ok, OkCancel, YesNo, YesNoCancel, RetryCancel, AbortRetryIgnore }

	public enum PromptResult { Ok, Cancel, Yes, No, Retry, Abort, Ignore }

	public interface IMessageService
	{
		void Error(string stMessage);
		void Warning(string stMessage);
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult);
	}

	public interface IMessageService2 : IMessageService
	{
		PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, out bool[] selection);
		int MultipleChoicePrompt(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
	}

	public interface IMessageServiceWithKeys : IMessageService
	{
		void Error(string stMessage, string stMessageKey);
		void Error(string stMessage, string stMessageKey, Exception exception);
		void Information(string stMessage, string stMessageKey);
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey);
	}

	public interface IMessageServiceWithOnlineHelp : IMessageService
	{
		string CurrentOnlineHelpTopic { get; }
	}

	public delegate void PrimaryProjectSwitchedEventHandler(IProject oldProject, IProject newProject);

	public interface IProjectManager
	{
		IProject PrimaryProject { get; }
		event PrimaryProjectSwitchedEventHandler PrimaryProjectSwitched;
	}

	public interface IEditorManager
	{
		void AddEditor(IEditor editor);
		void SaveEditor(IEditor editor, bool bCommit);
		void CloseEditor(IEditor editor);
	}

	public interface ICommandLineSwitchDescription
	{
		string CmdName { get; }
		string CmdDescription { get; }
		bool Mandatory { get; }
		bool Unique { get; }
		string AliasFor { get; }
	}

	public interface ICommandLineOptionDescription : ICommandLineSwitchDescription
	{
		string DefaultValue { get; }
	}

	public interface ICommandLineManager
	{
		IEnumerable<ICommandLineSwitchDescription> Switches { get; }
		IEnumerable<ICommandLineOptionDescription> Options { get; }
		string GetOption(string stName);
	}

	public interface IProgressCallback
	{
		bool Abortable { get; set; }
		bool Aborting { get; }
		void NextTask(string stTask, int nItemsTotal, string stItemsUnit);
		void TaskProgress(string stItem);
		void TaskProgress(string stItem, int nItemsCompletedIncrement);
		void Finish();
	}

	public class FileReference
	{
		public FileReference(string stPath) { Path = stPath; }
		public string Path { get; }
		public string GetAbsolutePath(bool bResolve) { return System.IO.Path.GetFullPath(Path); }
	}

	public class FileReferenceCancelEventArgs : CancelEventArgs
	{
		public FileReferenceCancelEventArgs(FileReference fileReference) { FileReference = fileReference; }
		public FileReference FileReference { get; }
	}

	public interface IFileReferenceManager
	{
		event EventHandler<FileReferenceCancelEventArgs> FileReferencePromptUpdate;
	}

	public interface IAdditionalLicenseAgreementInformation
	{
		string Title { get; }
		string LicenseText { get; }
	}

	public interface IAdditionalLicenseAgreementSupplier : IEnumerable<IAdditionalLicenseAgreementInformation>
	{
	}

	public interface IOptionFileHandler
	{
		[Obsolete("Use IOptionFileHandler2.GetNativeUserOptionFilePath")]
		string GetNativeOptionFilePath(OptionFileLocation location, string stProfile);
	}

	public interface IOptionFileHandler2 : IOptionFileHandler
	{
		string GetNativeUserOptionFilePath(string stProfile, string stUser);
	}

	public enum OperationStatus { NoOperationInProgress, IsInProgress }

	public interface IOperationStatusProvider
	{
		void RegisterCallback(Action<OperationStatus> callback);
	}

	public interface IVersion
	{
	}

	/// <summary>A node of the navigator's project view.</summary>
	public interface ISVNode
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
	}
}

namespace PELTELOR.ElreVia.Core.Messages
{
	public enum Severity { Info, Warning, Error, Fatal }
}

namespace PELTELOR.ElreVia.Core.Online
{
	public interface IOnlineManager
	{
	}
}

// Namespaces the plug-in only imports: one internal type each, so that the namespace exists.
namespace PELTELOR.ElreVia.Core.BrowserServices { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Device { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Dialogs { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Engine { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Engine.Parser { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Event { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.External { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Help { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Hook { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Interfaces { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Menus { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Messaging { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Plugins { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Project { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Projects { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.Reporting { internal static class NamespaceAnchor { } }
namespace PELTELOR.ElreVia.Core.View { internal static class NamespaceAnchor { } }
