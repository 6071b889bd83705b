// Stand-in for the host's view API (PELTELOR.ElreVia.Core.Views): the frame interfaces IFrame..IFrame18
// that the plug-in's MainForm implements, views, editor views and their factories, view events,
// perspectives, movable splitters, status fields, and the menu, toolbar, shortcut and view startup
// configuration interfaces that the plug-in's customization classes implement.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.Core.Views
{
	#region Frame

	public interface IFrame
	{
		IView ActiveView { get; set; }
		IEditorView EditorViewInFront { get; }
		IView ViewInFront { get; }
		IViewFactoryManager ViewFactoryManager { get; }
		bool FullScreen { get; set; }
		Form Form { get; }
		IView OpenView(Guid factoryGuid, string stInstanceData);
		IView OpenView(Guid factoryGuid, string stInstanceData, bool expandTemporarily);
		IEditorView OpenEditorView(IMetaObjectStub metaObject, Guid factoryGuid, string stInstanceData);
		void CloseView(IView view);
		IView[] GetViews();
		IView[] GetViews(Guid factoryGuid);
		IEditorView[] GetEditorViews(IMetaObjectStub metaObject);
		IEditorView[] GetEditorViews(int nProjectHandle, Guid objectGuid);
		IEditorView[] GetEditorViews();
		void UpdateCaption(IView view);
		void NextEditorView();
		void PreviousEditorView();
		void NextPane();
		void PreviousPane();
		bool CanNewHorizontalTabGroup { get; }
		bool CanNewVerticalTabGroup { get; }
		bool CanFloat { get; }
		bool CanDock { get; }
		bool CanAutoHide { get; }
		bool IsAutoHidden { get; }
		void NewHorizontalTabGroup();
		void NewVerticalTabGroup();
		void Float();
		void Dock();
		void AutoHide();
		Icon GetIconForObject(IMetaObjectStub mos, bool bLargeIcon);
		IProgressCallback StartLengthyOperation();
		bool LengthyOperationIsActive { get; }
		void DisplayContextMenu(Guid defaultCommandGuid, Guid[] additionalCommandGuids, ContextMenuFilterCallback filterCallback, Control control, Point clientPos);
	}

	public interface IFrame2 : IFrame
	{
		IMessageService MessageService { get; }
	}

	public interface IFrame3 : IFrame2
	{
		Image GetComplexIconForObject(IMetaObjectStub mos, bool bLargeIcon);
		Icon GetCommonIcon(string stIconName);
	}

	public interface IFrame4 : IFrame3 { }

	public interface IFrame5 : IFrame4
	{
		IViewInfo GetViewInfo(IView view);
		bool IsVisible(IView viewOrEditorView);
		ViewVisibility GetVisibility(IView viewOrEditorView);
		void SetOpenViewReason(OpenViewReason reason);
		void ResetOpenViewReason();
		Guid SelectEditorViewFactory(IMetaObjectStub mos);
	}

	public interface IFrame6 : IFrame5 { }

	public interface IFrame7 : IFrame6
	{
		void ResetWindowLayout();
		IFrameConfiguration Configuration { get; }
		void FlashView(IView view);
		void RaiseActiveViewChanged();
		event ViewCancelEventHandler ViewOpening;
		event ViewEventHandler ViewOpened;
		event ViewCancelEventHandler ViewClosing;
		event ViewEventHandler ViewClosed;
		event ModalViewCancelEventHandler ModalViewOpening;
		event EventHandler ActiveViewChanged;
		event EventHandler WindowLayoutResetting;
		event EventHandler MainFormClosing;
	}

	public interface IFrame8 : IFrame7 { }
	public interface IFrame9 : IFrame8 { }
	public interface IFrame10 : IFrame9 { }

	public interface IFrame11 : IFrame10
	{
		Rectangle GetFloatingRectangle(IView view, bool inner);
		void SetFloatingRectangle(IView view, Rectangle rect, bool inner);
		IPerspectiveManager PerspectiveMgr { get; }
		bool ShowBreadcrumbs { get; set; }
		bool ConsiderOccasionalViews { get; set; }
	}

	public interface IFrame12 : IFrame11 { }
	public interface IFrame13 : IFrame12 { }
	public interface IFrame14 : IFrame13 { }
	public interface IFrame15 : IFrame14 { }

	public interface IFrame16 : IFrame15
	{
		IEditorViewDecorationHandler EditorViewDecorationHandler { get; }
	}

	public interface IFrame17 : IFrame16
	{
		IMovableSplitterStorage MovableSplitterStorage { get; }
	}

	public interface IFrame18 : IFrame17
	{
		bool IsContextMenuOpen { get; }
		IProgressCallback StartBoxingLengthyOperation();
	}

	public interface IFrameConfiguration
	{
		IMenuConfiguration LoadMenuConfiguration(string stProfile, string stUser);
		void SaveMenuConfiguration(string stProfile, string stUser, IMenuConfiguration menuConfiguration);
		IToolbarConfiguration LoadToolbarConfiguration(string stProfile, string stUser);
		void SaveToolbarConfiguration(string stProfile, string stUser, IToolbarConfiguration toolbarConfiguration);
		IShortcutConfiguration LoadShortcutConfiguration(string stProfile, string stUser);
		void SaveShortcutConfiguration(string stProfile, string stUser, IShortcutConfiguration shortcutConfiguration);
		IViewStartupConfiguration LoadViewStartupConfiguration(string stProfile);
		void SaveViewStartupConfiguration(string stProfile, IViewStartupConfiguration viewStartupConfiguration);
		string GetMenuConfigurationFilePath(string stProfile, string stUser);
		string GetToolbarConfigurationFilePath(string stProfile, string stUser);
		string GetKeyboardConfigurationFilePath(string stProfile, string stUser);
	}

	public interface IFrameConfiguration2 : IFrameConfiguration { }

	public delegate bool ContextMenuFilterCallback(Guid commandGuid);

	public delegate bool WndProcCallback(ref Message m);

	public delegate void ViewAppearanceDelegate(IView view, out string stCaption, out string stDescription, out Icon smallIcon, out Icon largeIcon);

	public interface IDpiAdapter
	{
		void AdaptControl(Control control);
		void AdaptControl(Control control, ref Size size);
	}

	public interface IEditorViewDecorationHandler
	{
		void AddInfoPanel(IEditorView editorView, string text, Severity severity, EventHandler clickEventHandler, object tag);
		void RemoveInfoPanel(IEditorView editorView, object tag);
		bool ExistsInfoPanel(IEditorView editorView, object tag);
	}

	#endregion

	#region Views and editor views

	[Flags]
	public enum DockingPosition
	{
		LeftDocked = 0x01,
		RightDocked = 0x02,
		TopDocked = 0x04,
		BottomDocked = 0x08,
		Floating = 0x10,
		Document = 0x20,
		OpenInNewDockControlByDefault = 0x100
	}

	public enum DockSituation
	{
		Standard,
		Docking,
		Attached,
		Floating,
		Tabbed,
		Document,
		Untabbed
	}

	public enum ViewVisibility
	{
		None,
		Hidden,
		Focused,
		NotFocused,
		Persistent
	}

	public enum OpenViewReason
	{
		UserTriggered,
		SessionRestore
	}

	public interface IView
	{
		string Caption { get; }
		string Description { get; }
		Control Control { get; }
		Control[] Panes { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		DockingPosition DefaultDockingPosition { get; }
		DockingPosition PossibleDockingPositions { get; }
	}

	public interface IView2 : IView
	{
		bool CollapseByDefault { get; }
	}

	public interface IEditorView : IView
	{
		IEditor Editor { get; }
		void GetSelection(out long nPosition, out int nLength);
		void Select(long nPosition, int nLength);
	}

	public interface IModalEditorView
	{
		IEditor Editor { get; }
		Form Form { get; }
	}

	public interface IControlledExternalEditorView : IEditorView
	{
		Process Process { get; }
		void Initialize();
		void Close();
	}

	public interface IControlledExternalEditorView2 : IControlledExternalEditorView
	{
		bool QueryClose();
	}

	public interface IPropertiesEditorView
	{
		Control Control { get; }
		void Initialize(IEditor editor);
	}

	public interface IPropertiesEditorView2 : IPropertiesEditorView
	{
		void Initialize(IEditor editor, Button okButton, Button applyButton);
	}

	public interface IObjectPropertiesControl
	{
		void ChangesCommitted();
	}

	public interface IKeyHandlingView
	{
		bool InterceptKeys { get; }
		bool HandleKeyDown(KeyEventArgs e);
		bool HandleKeyUp(KeyEventArgs e);
	}

	public interface INotifyOnVisibilityChanged
	{
		void EnableVisibilityChangeNotification();
		void OnVisibilityChanged(bool bVisible);
	}

	public interface IViewSupportsBeforeClose
	{
		void BeforeClose();
	}

	public interface ICloseViewOnClose { }

	public interface IDoNotSaveEditorWhenFocused { }

	public interface ISaveEditorWhenFocusedConditionally
	{
		bool SaveEditor { get; }
	}

	public interface IHasCommittableChanges
	{
		bool CommitChanges(int nProjectHandle, bool bDuringProjectClose, bool bAllowCancel);
	}

	public interface IViewInfo
	{
		Guid FactoryGuid { get; }
		string InstanceData { get; }
	}

	public interface IViewInfo2 : IViewInfo
	{
		DockSituation DockSituation { get; }
	}

	#endregion

	#region View factories

	public interface IViewFactory
	{
		string Name { get; }
		string Description { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		IView Create();
	}

	public interface IEditorViewFactory
	{
		string Name { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
	}

	public interface IModelessEditorViewFactory : IEditorViewFactory
	{
		IEditorView Create();
	}

	public interface IModalEditorViewFactory : IEditorViewFactory
	{
		IModalEditorView Create();
	}

	public interface IExternalEditorViewFactory : IEditorViewFactory
	{
		void Create(IMetaObjectStub metaObject);
	}

	public interface IPropertiesEditorViewFactory : IEditorViewFactory
	{
		IPropertiesEditorView Create(IMetaObjectStub metaObject);
	}

	public interface IViewFactoryManager
	{
		Guid[] ViewFactories { get; }
		Guid[] EditorViewFactories { get; }
		IViewFactory GetViewFactory(Guid factoryGuid);
		IEditorViewFactory GetEditorViewFactory(Guid factoryGuid);
		Guid[] GetEditorViewFactories(Type objectType, Type[] embeddedObjectTypes);
		Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes);
		void SetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes, Guid factoryGuid);
	}

	public interface ICustomizedEditorViewFactorySelector
	{
		void EditEditorViewFactoryList(List<Guid> editorViewFactories, Type objectType, Type[] embeddedObjectTypes);
	}

	#endregion

	#region View events

	public class ViewEventArgs : EventArgs
	{
		public ViewEventArgs(IView view)
		{
			View = view;
		}

		public IView View { get; private set; }
	}

	public class OpenViewEventArgs : ViewEventArgs
	{
		public OpenViewEventArgs(IView view, OpenViewReason reason) : base(view)
		{
			Reason = reason;
		}

		public OpenViewReason Reason { get; private set; }
	}

	public class ViewCancelEventArgs : ViewEventArgs
	{
		public ViewCancelEventArgs(IView view) : base(view)
		{
		}

		public bool Cancel { get; set; }
	}

	public class ModalViewCancelEventArgs : EventArgs
	{
		public ModalViewCancelEventArgs(IModalEditorView modalEditorView)
		{
			ModalEditorView = modalEditorView;
		}

		public IModalEditorView ModalEditorView { get; private set; }
		public bool Cancel { get; set; }
	}

	public delegate void ViewEventHandler(object sender, ViewEventArgs e);

	public delegate void ViewCancelEventHandler(object sender, ViewCancelEventArgs e);

	public delegate void ModalViewCancelEventHandler(object sender, ModalViewCancelEventArgs e);

	#endregion

	#region Perspectives

	public interface IPerspective
	{
		string Name { get; set; }
		bool UserDefined { get; set; }
		void Update();
		void Reset();
		void Activate(bool retainCurrentViewPositions);
		void Export(Stream stream);
		void Remove();
		IViewInfo[] GetViewInfos();
	}

	public interface IPerspectiveManager
	{
		IEnumerable<IPerspective> Perspectives { get; }
		IPerspective GetPerspective(string name);
		IPerspective CreatePerspective(string name);
		IPerspective ImportPerspective(Stream stream, bool overwriteExisting);
		IPerspective LoadPerspective(Stream stream);
		event EventHandler<PerspectiveActivatingEventArgs> PerspectiveActivating;
		event EventHandler<PerspectiveActivatedEventArgs> PerspectiveActivated;
	}

	public interface IPerspectiveInitializer
	{
		bool ShouldRemainOpen(IPerspective perspective, IView view);
		IEnumerable<IView> OpenViews(IPerspective perspective);
	}

	public class PerspectiveActivatingEventArgs : EventArgs
	{
		public PerspectiveActivatingEventArgs(IPerspective perspective, IList<IPerspectiveInitializer> initializers)
		{
			Perspective = perspective;
			Initializers = initializers;
		}

		public IPerspective Perspective { get; private set; }
		public IList<IPerspectiveInitializer> Initializers { get; private set; }
		public bool Cancel { get; set; }
	}

	public class PerspectiveActivatedEventArgs : EventArgs
	{
		public PerspectiveActivatedEventArgs(IPerspective perspective)
		{
			Perspective = perspective;
		}

		public IPerspective Perspective { get; private set; }
	}

	#endregion

	#region Movable splitters

	public enum MovableSplitterPosition
	{
		NotMinimized,
		Panel1Minimized,
		Panel2Minimized,
		Left,
		Center,
		Right
	}

	public interface IViewHasMovableSplitter
	{
		MovableSplitterPosition MovableSplitterPosition { get; set; }
	}

	public interface IViewHasMovableSplitter2 : IViewHasMovableSplitter
	{
		double RestoredSplitterRatio { get; set; }
	}

	public interface IMovableSplitterStorage
	{
		void StoreSplitterParameters(IViewHasMovableSplitter view, IOptionKey optionKey, Guid persistenceGuid);
		void RestoreSplitterParameters(IViewHasMovableSplitter view, IOptionKey optionKey, Guid persistenceGuid, MovableSplitterPosition defaultPosition, float defaultRatio);
	}

	public interface IMovableSplitterInitializer
	{
		bool Initialize(IViewHasMovableSplitter view, MovableSplitterPosition? positionProposalFromOptions, double? ratioProposalFromOptions, MovableSplitterPosition positionProposalFromImplementation, double ratioProposalFromImplementation);
	}

	#endregion

	#region Status fields

	public interface IStatusField { }

	public interface IOwnerDrawnStatusField : IStatusField
	{
		void Draw(Graphics g, Rectangle rect);
	}

	public interface ICustomizedStatusField
	{
		Guid StatusFieldGuid { get; }
	}

	public interface ICustomizedOwnerDrawnStatusField : ICustomizedStatusField
	{
		void Draw(IOwnerDrawnStatusField statusField, Graphics g, Rectangle rect);
	}

	#endregion

	#region Menu, toolbar, shortcut and view startup configuration

	public interface IMenuItemBase
	{
		IMenuItemBase Parent { get; }
	}

	public interface IPopupMenuItem : IMenuItemBase
	{
		string DefaultName { get; }
		IDictionary<CultureInfo, string> LocalizedNames { get; }
		IList<IMenuItemBase> Items { get; }
	}

	public interface IPopupMenuItem2 : IPopupMenuItem
	{
		void SetDefaultName(string stDefaultName);
	}

	public interface ICommandMenuItem : IMenuItemBase
	{
		Guid CommandGuid { get; }
	}

	public interface ISlotMenuItem : IMenuItemBase { }

	public interface ISeparatorMenuItem : IMenuItemBase { }

	public interface IHasCachedCommandInfo
	{
		string CachedName { get; }
		string CachedDescription { get; }
		Icon CachedIcon { get; }
	}

	public interface ICommandIcon
	{
		Guid CommandGuid { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
	}

	public interface ICommandIconConfiguration
	{
		IList<ICommandIcon> Items { get; }
		ICommandIcon CreateCommandIcon(Guid commandGuid, Icon smallIcon, Icon largeIcon);
		ICommandIcon FindCommandIcon(Guid commandGuid);
	}

	public interface IMenuConfiguration
	{
		IList<IMenuItemBase> Items { get; }
		IPopupMenuItem FindPopupMenuItem(CultureInfo culture, params string[] menuPath);
		ICommandMenuItem FindCommandMenuItem(Guid commandGuid);
		IPopupMenuItem CreatePopupMenuItem(string stDefaultName);
		ICommandMenuItem CreateCommandMenuItem(Guid commandGuid);
		ISeparatorMenuItem CreateSeparatorMenuItem();
		bool AutoPlaceCommand(Guid commandGuid);
	}

	public interface IMenuConfiguration2 : IMenuConfiguration
	{
		ICommandIconConfiguration CommandIconConfiguration { get; }
	}

	public interface IToolbarItemBase { }

	public interface ICommandToolbarItem : IToolbarItemBase
	{
		Guid CommandGuid { get; }
	}

	public interface ISlotToolbarItem : IToolbarItemBase { }

	public interface ISeparatorToolbarItem : IToolbarItemBase { }

	public interface IToolbar
	{
		string DefaultName { get; }
		IDictionary<CultureInfo, string> LocalizedNames { get; }
		IList<IToolbarItemBase> Items { get; }
	}

	public interface IToolbar2 : IToolbar { }

	public interface IToolbarConfiguration
	{
		IList<IToolbar> Toolbars { get; }
		IToolbar FindToolbar(CultureInfo culture, string stName);
		ICommandToolbarItem FindCommandToolbarItem(Guid commandGuid);
		IToolbar CreateToolbar(string stDefaultName);
		ICommandToolbarItem CreateCommandToolbarItem(Guid commandGuid);
		ISeparatorToolbarItem CreateSeparatorToolbarItem();
		bool AutoPlaceCommand(Guid commandGuid);
	}

	public interface IShortcutConfiguration { }

	public interface IViewStartupConfiguration
	{
		void OpenViewInNextSession(Guid viewFactoryGuid, string stOriginator);
		void RevertOpenViewInNextSession(Guid viewFactoryGuid, string stOriginator);
		bool WillOpenViewInNextSession(Guid viewFactoryGuid, string stOriginator);
	}

	#endregion
}
