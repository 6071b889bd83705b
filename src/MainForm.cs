using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.External;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.PInvoke;
using PELTELOR.ElreVia.Utilities;
namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid( "{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}" )]
	[AssociatedOnlineHelpTopic( "elrevia.chm::/_cds_development_system.htm" )]
	[AssociatedOnlineHelpTopic( "core.Frame.Overview.chm::/architecture.htm" )]
	public class MainForm : Form, IFrame18, IFrame17, IFrame16, IFrame15, IFrame14, IFrame13, IFrame12, IFrame11,
		IFrame10, IFrame9, IFrame8, IFrame7, IFrame6, IFrame5, IFrame4, IFrame3, IFrame2, IFrame, IFrameConfiguration2,
		IFrameConfiguration, IMessageFilter, ITreeTableViewEventListener
	{
		#region Construction

		public MainForm()
		{
			InitializeComponent();

			AutoScaleDimensions = new SizeF( 6, 13 );
			AutoScaleMode = AutoScaleMode.Font;

			_viewFactoryCache = new ViewFactoryCache( _viewFactoryMgr );

			// setup view management

			CustomizedSandDockRenderer sandDockRenderer = new CustomizedSandDockRenderer( _sandDockManager );
			_viewMgr = new TabbedViewManager( this, _sandDockManager, sandDockRenderer );

			_viewMgr.ViewOpening += new ViewCancelEventHandler( OnViewOpening );
			_viewMgr.ViewOpened += new ViewEventHandler( OnViewOpened );
			_viewMgr.ViewClosing += new ViewCancelEventHandler( OnViewClosing );
			_viewMgr.ViewClosed += new ViewEventHandler( OnViewClosed );
			_viewMgr.ModalViewOpening += new ModalViewCancelEventHandler( OnModalViewOpening );
			_viewMgr.ActiveViewChanged += new EventHandler( OnActiveViewChanged );

			_sandDockManager.Renderer = sandDockRenderer;
			_sandDockManager.IntegralClose = true;
			_sandDockManager.SelectTabsOnDrag = true;

			MyToolBarRenderer sandBarRenderer = new MyToolBarRenderer();

			// setup status bar field management
			_statusFieldMgr = new StatusFieldManager( this, _viewMgr, _statusBar, _progressStatusStrip );

			_perspectiveMgr = new PerspectiveManager( _viewMgr );

			Application.AddMessageFilter( _FirstToolBar );
			Application.AddMessageFilter( _SecondToolBar );            
			Application.AddMessageFilter( this );
			
			Application.Idle += new EventHandler( OnApplicationIdle );

			APEnvironment.Engine.FileReferenceManager.FileReferencePromptUpdate += OnFileReferencePromptUpdate;

			_bPrereleaseVersion = CheckPrereleaseVersion();

			AdaptCaption();

			// set an OEM icon?
			if( APEnvironment.Engine.OEMCustomization.HasValue( null, "Icon" ) )
			{
				this.Icon = (Icon) APEnvironment.Engine.OEMCustomization.GetValue( null, "Icon" );
			}

			APEnvironment.Engine.Projects.PrimaryProjectSwitched += OnPrimaryProjectSwitched;
			APEnvironment.ObjectMgr.ProjectClosing += new ProjectClosingEventHandler( OnProjectClosing );

			_breadcrumbControl = new BreadcrumbControl();
			_breadcrumbControl.Initialize( this, this.menuStrip1 );
			this.Controls.Add( _breadcrumbControl );
			_breadcrumbControl.BringToFront();
			_breadcrumbControl.Visible = false;

			_readOnlyIndicator = new ToolStripMenuItem( Strings.ProjectCannotBeSaved );
			_readOnlyIndicator.ForeColor = Color.Blue;
			_readOnlyIndicator.Font = new Font( this.Font, FontStyle.Bold );
			_readOnlyIndicator.Image = Bitmap.FromHicon(
				APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), "PELTELOR.ElreVia.Frame.Resources.ReadOnly.ico" ).Handle );
			_readOnlyIndicator.DropDownOpening += OnReadOnlyIndicatorBeforePopup;

			_notificationIndicator = new ToolStripMenuItem();
			_notificationIndicator.ForeColor = Color.FromArgb( 227, 0, 15 );
			_notificationIndicator.Font = new Font( this.Font, FontStyle.Bold );
			_notificationIndicator.Image = APEnvironment.Engine.ResourceManager.GetBitmap(
				this.GetType(), "PELTELOR.ElreVia.Frame.Resources.Flag_16x.png" );
			_notificationIndicator.Visible = APEnvironment.NotificationCenter.Enabled;
			_notificationIndicator.DropDownOpening += OnNotificationIndicatorActivate;

			_readOnlyLocalizationIndicator = new ToolStripMenuItem();
			_readOnlyLocalizationIndicator.ForeColor = Color.Blue;
			_readOnlyLocalizationIndicator.Font = new Font( Font, FontStyle.Bold );
			_readOnlyLocalizationIndicator.Image = Bitmap.FromHicon(
				APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), "PELTELOR.ElreVia.Frame.Resources.ReadOnly.ico" ).Handle );

			_roiSaveAsDifferentFileButton = new ToolStripMenuItem( Strings.ProjectReadOnly_SaveAsDifferentFile );
			_roiSaveAsDifferentFileButton.Click += OnSaveAsDifferentFileButtonActivate;
			_roiSaveAsDifferentFileButton.Font = Font;

			_roiLeaveReadOnlyModeButton = new ToolStripMenuItem( Strings.ProjectReadOnly_LeaveReadOnlyMode );
			_roiLeaveReadOnlyModeButton.Click += OnLeaveReadOnlyModeButtonActivate;
			_roiLeaveReadOnlyModeButton.Font = Font;

			_roiRemoveReadOnlyAttributeButton = new ToolStripMenuItem( Strings.ProjectReadOnly_RemoveReadOnlyAttribute );
			_roiRemoveReadOnlyAttributeButton.Click += OnRemoveReadOnlyAttributeButtonActivate;
			_roiRemoveReadOnlyAttributeButton.Font = Font;

			_roiUnsetReleasedFlagButton = new ToolStripMenuItem( Strings.ProjectReadOnly_UnsetReleasedFlag );
			_roiUnsetReleasedFlagButton.Click += OnUnsetReleasedFlagButtonActivate;
			_roiUnsetReleasedFlagButton.Font = Font;

			_roliSwitchToOriginalVersionButton = new ToolStripMenuItem( Strings.PrjojectReadOnly_SwitchToOriginal );
			_roliSwitchToOriginalVersionButton.Click += OnSwitchToOriginalVersionButtonActivate;
			_roliSwitchToOriginalVersionButton.Font = Font;

			_readOnlyIndicator.DropDownItems.Add( _roiSaveAsDifferentFileButton );
			_readOnlyIndicator.DropDownItems.Add( _roiLeaveReadOnlyModeButton );
			_readOnlyIndicator.DropDownItems.Add( _roiRemoveReadOnlyAttributeButton );
			_readOnlyIndicator.DropDownItems.Add( _roiUnsetReleasedFlagButton );
			_readOnlyLocalizationIndicator.DropDownItems.Add( _roliSwitchToOriginalVersionButton );

			menuStrip1.Height = 25;
			menuStrip1.Top = 0;
			menuStrip1.Left = 0;
			this.Controls.Add( menuStrip1 );

			_menuHandler = new MenuHandler( menuStrip1, _readOnlyIndicator, _breadcrumbControl,
				_customization, _readOnlyLocalizationIndicator, _notificationIndicator );

			_menuHandler.ExitMenuLoop += OnExitMenuLoop;

			_toolbarHandler = new ToolbarHandler( _FirstToolBar, _SecondToolBar, _customization );

			_bCustomizationLoaded = LoadCustomization();

			EditorViewDecorationHandler = new EditorViewDecorationHandler( _viewMgr );

			_FirstToolBar.ToolbarHandler = _toolbarHandler;
			_SecondToolBar.ToolbarHandler = _toolbarHandler;

			// handle default webproxy related options
			try
			{
				SetDefaultWebProxy();
			}
			catch
			{
			}

			PELTELOR.ElreVia.Controls.MessageBoxes.DisplayMessage.Caption = AppBaseName;

			// register as a listener to tree table view edit events to be able
			// to hide and show auto hidden windows
			TreeTableView.RegisterEventListener( this );

			Activated += MainForm_Activated;
		}

		void MainForm_Activated( object sender, System.EventArgs e )
		{

		}

		void OnNotificationIndicatorActivate( object sender, EventArgs e )
		{
			OpenView( GUID_NOTIFICATIONVIEWFACTORY, null, true );
		}

		void OnSwitchToOriginalVersionButtonActivate( object sender, EventArgs e )
		{
			if( APEnvironment.LocalizationManagerOrNull != null )
			{
				APEnvironment.LocalizationManagerOrNull.LocalizeProject( null, true );
			}
		}

		void OnExitMenuLoop( object sender, EventArgs e )
		{
			_bContextMenuVisible = false;
		}

		private static Boolean CheckPrereleaseVersion()
		{
#if PRERELEASE
            return true;
#else
			return false;
#endif
		}

		#endregion


		#region Implementation of IFrame

		public bool FullScreen
		{
			get
			{
				return _bFullScreen;
			}

			set
			{
				if( value != _bFullScreen )
				{
					_bFullScreen = value;

					if( _bFullScreen )
					{
						// switch to full screen mode
						_fullScreenStateSave = WindowState;
						_fullScreenBoundsSave = this.Bounds;

						WindowState = FormWindowState.Normal;
						FormBorderStyle = FormBorderStyle.None;

						// note that we must use the entire screen
						Bounds = Screen.PrimaryScreen.Bounds;
					}
					else
					{
						// restore previous mode
						WindowState = _fullScreenStateSave;
						FormBorderStyle = FormBorderStyle.Sizable;
						Bounds = _fullScreenBoundsSave;
					}
				}
			}
		}

		public IView ActiveView
		{
			get
			{
				return _viewMgr.ActiveView;
			}

			set
			{
				_viewMgr.ActiveView = value;
			}
		}

		public IEditorView EditorViewInFront
		{
			get
			{
				return _viewMgr.EditorViewInFront;
			}

			set
			{
				_viewMgr.EditorViewInFront = value;
			}
		}

		public IView ViewInFront
		{
			get
			{
				return _viewMgr.ViewInFront;
			}

			set
			{
				_viewMgr.ViewInFront = value;
			}
		}

		public IEditorView OpenEditorView( IMetaObjectStub metaObject, Guid factoryGuid, string stInstanceData )
		{
			return _viewMgr.OpenEditorView( metaObject, factoryGuid, stInstanceData, null );
		}

		public void CloseView( IView view )
		{
			_viewMgr.CloseView( view );
		}

		public IView[] GetViews()
		{
			return _viewMgr.GetViews();
		}

		public IView OpenView( Guid factoryGuid, string stInstanceData )
		{
			return _viewMgr.OpenView( factoryGuid, stInstanceData, false );
		}

		public IView OpenView( Guid factoryGuid, string stInstanceData, bool expandTemporarily )
		{
			return _viewMgr.OpenView( factoryGuid, stInstanceData, expandTemporarily );
		}

		public IView[] GetViews( Guid factoryGuid )
		{
			return _viewMgr.GetViews( factoryGuid );
		}

		public IEditorView[] GetEditorViews( IMetaObjectStub metaObject )
		{
			return _viewMgr.GetEditorViews( metaObject );
		}

		public IEditorView[] GetEditorViews( int nProjectHandle, Guid objectGuid )
		{
			return _viewMgr.GetEditorViews( nProjectHandle, objectGuid );
		}

		public IEditorView[] GetEditorViews()
		{
			return _viewMgr.GetEditorViews();
		}

		public void UpdateCaption( IView view )
		{
			_viewMgr.UpdateCaption( view );
		}

		public void NextEditorView()
		{
			_viewMgr.NextEditorView();
		}

		public void PreviousEditorView()
		{
			_viewMgr.PreviousEditorView();
		}

		public void NextPane()
		{
			_viewMgr.NextPane();
		}

		public void PreviousPane()
		{
			_viewMgr.PreviousPane();
		}

		public bool CanNewHorizontalTabGroup
		{
			get
			{
				return _viewMgr.CanNewHorizontalTabGroup;
			}
		}

		public bool CanNewVerticalTabGroup
		{
			get
			{
				return _viewMgr.CanNewVerticalTabGroup;
			}
		}

		public bool CanFloat
		{
			get
			{
				return _viewMgr.CanFloat;
			}
		}

		public bool CanDock
		{
			get
			{
				return _viewMgr.CanDock;
			}
		}

		public bool CanAutoHide
		{
			get
			{
				return _viewMgr.CanAutoHide;
			}
		}

		public bool IsAutoHidden
		{
			get
			{
				return _viewMgr.IsAutoHidden;
			}
		}

		public void NewHorizontalTabGroup()
		{
			_viewMgr.NewHorizontalTabGroup();
		}

		public void NewVerticalTabGroup()
		{
			_viewMgr.NewVerticalTabGroup();
		}

		public void Float()
		{
			_viewMgr.Float();
		}

		public void Dock()
		{
			_viewMgr.Dock();
		}

		public void AutoHide()
		{
			_viewMgr.AutoHide();
		}

		public Form Form
		{
			get
			{
				return this;
			}
		}

		public IViewFactoryManager ViewFactoryManager
		{
			get
			{
				return _viewFactoryMgr;
			}
		}

		public IProgressCallback StartLengthyOperation()
		{
			if( _progressCallback == null || _progressCallback.Finished )
			{
				_progressCallback = new StatusBarProgressCallback( this, false );
				return _progressCallback;
			}

			return new DummyProgressCallback( this, _progressCallback.IsBoxingCallback ? _progressCallback : null );
		}

		public bool LengthyOperationIsActive
		{
			get
			{
				return (_progressCallback != null && !_progressCallback.Finished) || DummyProgressCallback.HasActiveDummyCallbacks;
			}
		}

		public void DisplayContextMenu( Guid defaultCommandGuid, Guid[] additionalCommandGuids, ContextMenuFilterCallback filterCallback,
			Control control, Point clientPos )
		{
			ContextMenuStrip contextMenu = _menuHandler.CreateContextMenu( defaultCommandGuid, additionalCommandGuids, filterCallback );

			// delayed display while the right mouse button is pressed
			if( (MouseButtons & MouseButtons.Right) != 0 )
			{
				_delayedDisplayContextMenuInfo = new DelayedDisplayContextMenuInfo( contextMenu, control, clientPos,
					additionalCommandGuids );
				return;
			}

			DisplayContextMenu( contextMenu, control, clientPos, additionalCommandGuids );
		}

		/// <param name="contextMenu">This reference may become invalid during this call!</param>
		private void DisplayContextMenu( ContextMenuStrip contextMenu, Control control, Point clientPos, Guid[] additionalCommandGuids, bool displayedDelayed = false )
		{
			if( _bInDisplayContextMenu )
			{
				return;
			}

			if( contextMenu != null )
			{
				contextMenu.Opened += OnContextMenu_Opened;
				contextMenu.Closed += OnContextMenuClosed;

				if( displayedDelayed )
				{
					control.Capture = false;
				}

				contextMenu.Show( control, clientPos, ToolStripDropDownDirection.Default );
				contextMenu.Focus();
			}
		}

		private void OnContextMenuClosed( object sender, ToolStripDropDownClosedEventArgs e )
		{
			_bInDisplayContextMenu = false;
			_bContextMenuVisible = false;
			if(sender is ContextMenuStrip cms)
			{
				cms.Closed -= OnContextMenuClosed;
				_menuHandler.DelayedDisposeContextMenu( cms );
			}

			_menuHandler.SelectedCommand = null;
			_menuHandler.SelectedCustomizedCommand = null;
		}

		private void OnContextMenu_Opened( object sender, EventArgs e )
		{
			_bInDisplayContextMenu = true;
			_bContextMenuVisible = true;
			if( sender is ContextMenuStrip cms )
			{
				cms.Opened -= OnContextMenu_Opened;
			}
		}

		#endregion


		#region Implementation of IFrame2

		public IMessageService MessageService
		{
			get
			{
				return _messageService;
			}
		}

		#endregion


		#region Implementation of IFrame3

		public Image GetComplexIconForObject( IMetaObjectStub mos, bool bLargeIcon )
		{
			if( mos == null )
			{
				throw new ArgumentNullException( "mos" );
			}

			Type objectType = mos.ObjectType;
			Type[] embeddedObjectTypes = mos.EmbeddedObjectTypes;

			IEditorViewFactory factory = FindEditorViewFactory( objectType, embeddedObjectTypes );

			if( factory != null && factory is IHasDynamicComplexIcons )
			{
				if( bLargeIcon )
				{
					return ((IHasDynamicComplexIcons) factory).GetLargeComplexIcon( mos );
				}

				return ((IHasDynamicComplexIcons) factory).GetSmallComplexIcon( mos );
			}

			Icon icon = GetIconForObject( mos, factory, objectType, embeddedObjectTypes, bLargeIcon );
			if( icon != null )
			{
				return _complexBitmapCache.CachedFromHicon( icon );
			}

			return null;
		}

		public Icon GetIconForObject( IMetaObjectStub mos, bool bLargeIcon )
		{
			if( mos == null )
			{
				throw new ArgumentNullException( "mos" );
			}

			Type objectType = mos.ObjectType;
			Type[] embeddedObjectTypes = mos.EmbeddedObjectTypes;

			IEditorViewFactory factory = FindEditorViewFactory( objectType, embeddedObjectTypes );

			return GetIconForObject( mos, factory, objectType, embeddedObjectTypes, bLargeIcon );
		}

		private IEditorViewFactory FindEditorViewFactory( Type objectType, Type[] embeddedObjectTypes )
		{
			IEditorViewFactory factory;
			if( _viewFactoryCache.TryGetCached( objectType, embeddedObjectTypes, out factory ) )
			{
				return factory;
			}

			Guid factoryGuid = ViewFactoryManager.GetDefaultEditorViewFactory( objectType, embeddedObjectTypes );

			if( factoryGuid == Guid.Empty )
			{
				// Query all factories that can edit mos + exclude all properties editors + use icon of first other editor
				Guid[] factories = ViewFactoryManager.GetEditorViewFactories( objectType, embeddedObjectTypes );
				Debug.Assert( factories != null );

				foreach( Guid curFactoryGuid in factories )
				{
					IEditorViewFactory curFactory = ViewFactoryManager.GetEditorViewFactory( curFactoryGuid );
					Debug.Assert( curFactory != null );
					if( (curFactory is IPropertiesEditorViewFactory) == false )
					{
						factoryGuid = curFactoryGuid;
						break;
					}
				}
			}

			factory = factoryGuid == Guid.Empty ? null : ViewFactoryManager.GetEditorViewFactory( factoryGuid );

			_viewFactoryCache.Add( factory, objectType, embeddedObjectTypes );

			return factory;
		}

		private Icon GetIconForObject( IMetaObjectStub mos, IEditorViewFactory factory, Type objectType,
			Type[] embeddedObjectTypes, bool bLargeIcon )
		{
			if( factory != null )
			{
				if( factory is IHasDynamicIcons )
				{
					if( bLargeIcon )
					{
						return ((IHasDynamicIcons) factory).GetLargeIcon( mos );
					}

					return ((IHasDynamicIcons) factory).GetSmallIcon( mos );
				}
				else if( bLargeIcon )
				{
					return factory.LargeIcon;
				}
				else
				{
					return factory.SmallIcon;
				}
			}

			// try original object type
			if( typeof( IEmptyObject ).IsAssignableFrom( objectType ) )
			{
				// If we are here, the object is of type IEmptyObject, which may occur if one opens a component
				// for which we have no code.
				IMetaObject meta = APEnvironment.ObjectMgr.GetObjectToRead( mos.ProjectHandle, mos.ObjectGuid );
				Debug.Assert( meta != null );
				IEmptyObject emptyObject = (IEmptyObject) meta.Object;
				Debug.Assert( meta != null );

				try
				{
					// Note that the exception catched here is thrown if the original object type is not
					// loaded (usually not installed).
					objectType = APEnvironment.GetType( emptyObject.OriginalObjectTypeGuid );

					if( emptyObject.OriginalEmbeddedObjectTypeGuids != null )
					{
						embeddedObjectTypes = new Type[emptyObject.OriginalEmbeddedObjectTypeGuids.Length];
						for( int i = 0; i < embeddedObjectTypes.Length; i++ )
						{
							embeddedObjectTypes[i] = APEnvironment.GetType( emptyObject.OriginalEmbeddedObjectTypeGuids[i] );
						}
					}
					else
					{
						embeddedObjectTypes = null;
					}

					factory = FindEditorViewFactory( objectType, embeddedObjectTypes );
					return GetIconForObject( mos, factory, objectType, embeddedObjectTypes, bLargeIcon );
				}
				catch // original object type not available...
				{
				}
			}

			// try any object factory for the object type
			IObjectFactory[] factories = APEnvironment.ObjectMgr.ObjectFactoryManager.GetFactories( objectType );
			Debug.Assert( factories != null );

			IObjectFactory factoryToTry = null;

			if( factories.Length != 0 )
			{
				factoryToTry = factories[0];
			}

			if( factoryToTry != null )
			{
				if( bLargeIcon )
				{
					return factoryToTry.LargeIcon;
				}

				return factoryToTry.SmallIcon;
			}

			return null;
		}

		public Icon GetCommonIcon( string stIconName )
		{
			//default icon for file without association
			string defaultIconName = "PELTELOR.ElreVia.Frame.Resources.Empty.ico";
			try
			{
				if( APEnvironment.FirstCommonIconsProviderOrNull != null )
				{
					return APEnvironment.FirstCommonIconsProviderOrNull.GetIcon( stIconName );
				}

				return APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), defaultIconName );
			}
			catch( Exception e )
			{
				Debug.WriteLine( e );
				return APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), defaultIconName );
			}
		}

		#endregion


		#region IFrame4

		static void GetModifierKeyStates( out bool bControl, out bool bShift, out bool bAlt )
		{
			ushort keyShift = User32.GetKeyState( (int) Keys.ShiftKey );
			ushort keyControl = User32.GetKeyState( (int) Keys.ControlKey );
			ushort keyAlt = User32.GetKeyState( (int) Keys.Menu );

			bShift = (keyShift & 0x8000) != 0;
			bControl = (keyControl & 0x8000) != 0;
			bAlt = (keyAlt & 0x8000) != 0;
		}

		private static KeyEventArgs GetKeyEventArgsFromMessage( IntPtr wParam )
		{
			Keys kk = (Keys) wParam.ToInt64();
			bool bControl, bShift, bAlt;
			GetModifierKeyStates( out bControl, out bShift, out bAlt );
			if( bShift )
			{
				kk |= Keys.Shift;
			}
			if( bControl )
			{
				kk |= Keys.Control;
			}
			if( bAlt )
			{
				kk |= Keys.Alt;
			}
			return new KeyEventArgs( kk );
		}

		private static Control GetFocusedControl()
		{
			IntPtr ptrFocus = User32.GetFocus();
			if( ptrFocus == IntPtr.Zero )
			{
				return null;
			}
			return Control.FromChildHandle( ptrFocus );
		}

		#endregion

		#region Implementation of IMessageFilter
		public bool PreFilterMessage( ref Message m )
		{
			// Ignore 'ForceMenu', if a modal dialog is opened
			// This allows us to safely disable menu items when such a dialog is open
			Form frmActive = Form.ActiveForm;
			if( m.Msg == WM_CONTEXTMENU && frmActive != null && !frmActive.Modal )
			{
				IntPtr ptrFocus = User32.GetFocus();
				Control ctrlFocus = ptrFocus == IntPtr.Zero ? null : Control.FromChildHandle( ptrFocus );
				SpecialControlWrapper focus = new SpecialControlWrapper( ctrlFocus );
				if( ctrlFocus != null )
				{
					if( (focus.SpecialControl && focus.ContextMenuByControl) )
					{
						return false;
					}

					Point pp = new Point( ctrlFocus.Width / 2, ctrlFocus.Height / 2 );
					DisplayContextMenu( Guid.Empty, null, null, ctrlFocus, pp );
					return true;
				}
			}

			if( m.Msg == WM_KEYUP && frmActive != null && !frmActive.Modal )
			{
				if( _activeViewSwitcherForm != null )
				{
					bool bControl, bShift, bAlt;
					GetModifierKeyStates( out bControl, out bShift, out bAlt );
					if( !bControl )
					{
						try
						{
							_activeViewSwitcherForm.Close();
							_activeViewSwitcherForm.Dispose();
						}
						catch
						{
							// ignore exceptions
						}
						if( _activeViewSwitcherForm.Result != null )
						{
							ActiveView = _activeViewSwitcherForm.Result;
						}
						_activeViewSwitcherForm = null;
					}
					return true;
				}

				// let IKeyHandlingView override functionality if managed view is active
				IKeyHandlingView keyHandlingView = ActiveView as IKeyHandlingView;
				if( keyHandlingView != null && keyHandlingView.InterceptKeys && keyHandlingView.HandleKeyUp( GetKeyEventArgsFromMessage( m.WParam ) ) )
				{
					return true;
				}
			}

			if( ((m.Msg == WM_KEYDOWN) || (m.Msg == WM_SYSKEYDOWN)) && frmActive is CustomizationDialog2 )
			{
				if( ((CustomizationDialog2) frmActive).HandleWmKeyDown( m ) )
				{
					return true;
				}
			}

			// let any managed view handle key shortcuts
			if( m.Msg == WM_KEYDOWN && frmActive != null && !frmActive.Modal )
			{
				IntPtr ptrFocus = User32.GetFocus();
				SpecialControlWrapper focus = new SpecialControlWrapper( ptrFocus != IntPtr.Zero ? Control.FromChildHandle( ptrFocus ) : null );

				IKeyHandlingView keyHandlingView = ActiveView as IKeyHandlingView;
				if( keyHandlingView != null && keyHandlingView.InterceptKeys && keyHandlingView.HandleKeyDown( GetKeyEventArgsFromMessage( m.WParam ) ) )
				{
					return false;
				}

				// ESCAPE: leave secondary views (e.g. Browser view) and return to active code editor view
				if( m.WParam.ToInt64() == VK_ESCAPE )
				{
					if( ActiveView is IEditorView == false && EditorViewInFront != null )
					{
						// forward the event back to control before we have modified it

						User32.SendMessage( ptrFocus, m.Msg, (uint) m.WParam.ToInt64(), (uint) m.LParam.ToInt64() );
						ActiveView = EditorViewInFront;
					}
				}
				else
				{
					// support view switching like VS 2008

					long keyData = m.WParam.ToInt64();

					bool bControl, bShift, bAlt;

					GetModifierKeyStates( out bControl, out bShift, out bAlt );

					// CTRL-TAB and active view history switcher dialog
					if( bControl )
					{
						if( keyData == 9 ) // CTRL-TAB or CTRL-SHIFT-TAB
						{
							if( _activeViewSwitcherForm == null )
							{
								_activeViewSwitcherForm = new ActiveViewSwitcherForm();
								_activeViewSwitcherForm.Initialize( _viewMgr.ViewHistory );
								_activeViewSwitcherForm.Show( this );
								_activeViewSwitcherForm.HandleTabKey();
							}
							else
							{
								if( bShift )
								{
									_activeViewSwitcherForm.HandleShiftTabKey();
								}
								else
								{
									_activeViewSwitcherForm.HandleTabKey();
								}
							}
							return true;
						}
						else if( keyData == 37 ) // left arrow
						{
							if( _activeViewSwitcherForm != null )
							{
								_activeViewSwitcherForm.HandleLeftKey();
								return true;
							}
						}
						else if( keyData == 38 ) // up arrow
						{
							if( _activeViewSwitcherForm != null )
							{
								_activeViewSwitcherForm.HandleUpKey();
								return true;
							}
						}
						else if( keyData == 39 ) // right arrow
						{
							if( _activeViewSwitcherForm != null )
							{
								_activeViewSwitcherForm.HandleRightKey();
								return true;
							}
						}
						else if( keyData == 40 ) // down arrow
						{
							if( _activeViewSwitcherForm != null )
							{
								_activeViewSwitcherForm.HandleDownKey();
								return true;
							}
						}
					}

					// shortcut processing
					if( bShift )
					{
						keyData = keyData | 0x10000;
					}
					if( bControl )
					{
						keyData = keyData | 0x20000;
					}
					if( bAlt )
					{
						keyData = keyData | 0x40000;
					}

					Shortcut scut = (Shortcut) keyData;

					if( focus.SpecialControl )
					{
						switch( scut )
						{
							case Shortcut.CtrlZ:
							case Shortcut.AltBksp:
								if( focus.UndoByControl )
								{
									User32.SendMessage( ptrFocus, WM_UNDO, 0, 0 );
									return true;
								}
								break;

							case Shortcut.CtrlIns:
							case Shortcut.CtrlC:
								if( focus.CopyByControl )
								{
									User32.SendMessage( ptrFocus, WM_COPY, 0, 0 );
									return true;
								}
								break;

							case Shortcut.ShiftIns:
							case Shortcut.CtrlV:
								if( focus.PasteByControl )
								{
									User32.SendMessage( ptrFocus, WM_PASTE, 0, 0 );
									return true;
								}
								break;

							case Shortcut.ShiftDel:
							case Shortcut.CtrlX:
								if( focus.CutByControl )
								{
									User32.SendMessage( ptrFocus, WM_CUT, 0, 0 );
									return true;
								}
								break;

							case Shortcut.Del:
								if( focus.DeleteByControl )
								{
									User32.SendMessage( ptrFocus, m.Msg, (uint) m.WParam.ToInt64(), (uint) m.LParam.ToInt64() );
									return true;
								}
								break;
						}
					}

					// if a LengthyOperation is active -> don't fire a command!
					if( !CheckShortcuts() )
					{
						return false;
					}

					Guid[] commandGuids = Customization.Keyboard.GetCommands( scut );

					ICommand cmd = null;
					if( commandGuids != null && commandGuids.Length > 0 )
					{
						if( commandGuids.Length == 1 )
						{
							cmd = APEnvironment.Engine.CommandManager.GetCommand( commandGuids[0] );
						}
						else
						{
							// multiple shortcut definitions! Try to find the visible one and then the enabled one.
							LList<ICommand> visicmds = new LList<ICommand>();
							LList<ICommand> invicmds = new LList<ICommand>();
							foreach( Guid curGuid in commandGuids )
							{
								cmd = APEnvironment.Engine.CommandManager.GetCommand( curGuid );
								if( cmd != null )
								{
									if( Common.SafeIsVisible( curGuid, cmd, true ) && Common.SafeEnabled( curGuid, cmd ) )
									{
										visicmds.Add( cmd );
									}
									else if( Common.SafeIsVisible( curGuid, cmd, false ) && Common.SafeEnabled( curGuid, cmd ) )
									{
										invicmds.Add( cmd );
									}
								}
							}
							if( visicmds.Count > 0 )
							{
								if( visicmds.Count > 1 )
								{
									LStringBuilder text = new LStringBuilder();
									foreach( ICommand curCmd in visicmds )
									{
										text.AppendLine( curCmd.Name + " (" + APEnvironment.Engine.CommandManager.GetCategory( curCmd.Category ).Text + ")" );
									}
									string strmsg = string.Format( Strings.ShortcutConflict, scut, text );
									MessageService.Warning( strmsg );
									return true;
								}
								else
								{
									cmd = visicmds[0];
								}
							}
							else if( invicmds.Count > 0 )
							{
								if( invicmds.Count > 1 )
								{
									LStringBuilder text = new LStringBuilder();
									foreach( ICommand curCmd in invicmds )
									{
										text.AppendLine( curCmd.Name + " (" + APEnvironment.Engine.CommandManager.GetCategory( curCmd.Category ).Text + ")" );
									}
									string strmsg = string.Format( Strings.ShortcutConflict, scut, text );
									MessageService.Warning( strmsg );
									return true;
								}
								else
								{
									cmd = invicmds[0];
								}
							}
							else
							{
								// Nothing to do. Command is unusable.
								cmd = null;
							}
						}
					}

					Guid guid = cmd != null ? TypeGuidAttribute.FromObject( cmd ).Guid : Guid.Empty;

					if( cmd != null && Common.SafeEnabled( guid, cmd ) )
					{
						if( APEnvironment.Engine.CommandManager is ICommandManager2 )
						{
							try
							{
								if( cmd is IStandardCommand )
								{
									((ICommandManager2) APEnvironment.Engine.CommandManager).ExecuteStandardCommand( guid, false );
								}
								else if( cmd is IToggleCommand )
								{
									((ICommandManager2) APEnvironment.Engine.CommandManager).ExecuteToggleCommand( guid, false );
								}
								else if( cmd is ITextCommand )
								{
									_toolbarHandler.EnterTextCommand( guid );
								}
							}
							catch( Exception ex )
							{
								MessageService.Error(ex.Message);
							}
						}
						else
						{
							string[] args = null;
							if( cmd is IStandardCommand )
							{
								if( cmd is IStandardCommand2 ) 
								{
									args = ( (IStandardCommand2)cmd ).CreateBatchArguments( false );
								}
								else
								{
									args = ( (IStandardCommand)cmd ).CreateBatchArguments();
								}
							}
							else if( cmd is IToggleCommand )
							{
								if( cmd is IToggleCommand2 )
								{
									args = ( (IToggleCommand2)cmd ).CreateBatchArguments( false );
								}
								else
								{
									args = ( (IToggleCommand)cmd ).CreateBatchArguments();
								}
							}
							else if( cmd is ITextCommand )
							{
								_toolbarHandler.EnterTextCommand( guid );
							}

							if( args != null )
							{
								try
								{
									if( (APEnvironment.FrameForm) != null )
									{
										(APEnvironment.FrameForm).Cursor = Cursors.WaitCursor;
									}

									cmd.ExecuteBatch( args );
								}
								catch( Exception ex )
								{
									APEnvironment.Engine.MessageService.Error( ex.Message );
								}
								finally
								{
									if( (APEnvironment.FrameForm) != null )
									{
										(APEnvironment.FrameForm).Cursor = Cursors.Default;
									}
								}
							}
						}
						return true;
					}
				}
			}

			// prevent key messages to arrive at any active view while a context menu is visible
			if( m.Msg == WM_KEYDOWN && _bContextMenuVisible && Form.ActiveForm == this )
			{
				return true;
			}

			// customized single/double click commands
			// WM_LBUTTONDOWN
			if( m.Msg == WM_LBUTTONDOWN )
			{
				MouseEventArgs e = new MouseEventArgs( MouseButtons.Left, 1, (int) (m.LParam.ToInt64() & 0xFFFF), (int) (m.LParam.ToInt64() >> 16), 0 );
				Control ctrl = Control.FromChildHandle( m.HWnd );
				if( _viewMgr.HandleLButtonDown( ctrl, e ) )
				{
					return true;
				}
			}

			// WM_LBUTTONUP
			if( m.Msg == WM_LBUTTONUP )
			{
				MouseEventArgs e = new MouseEventArgs( MouseButtons.Left, 1, (int) (m.LParam.ToInt64() & 0xFFFF), (int) (m.LParam.ToInt64() >> 16), 0 );
				Control ctrl = Control.FromChildHandle( m.HWnd );
				if( _viewMgr.HandleLButtonUp( ctrl, e ) )
				{
					return true;
				}
			}

			// delayed context menu display when the right mouse button is released
			if( m.Msg == WM_RBUTTONUP && _delayedDisplayContextMenuInfo != null )
			{
				MouseEventArgs e = new MouseEventArgs( MouseButtons.Right, 1, (int) (m.LParam.ToInt64() & 0xFFFF), (int) (m.LParam.ToInt64() >> 16), 0 );
				try
				{
					if( m.HWnd == _delayedDisplayContextMenuInfo.Control.Handle )
					{
						DisplayContextMenu( _delayedDisplayContextMenuInfo.ContextMenu,
							_delayedDisplayContextMenuInfo.Control,
							e.Location,
							_delayedDisplayContextMenuInfo.AdditionalCommandGuids,
							true);
					}
				}
				catch( ObjectDisposedException )
				{
					try
					{
						Control ctrl = Control.FromHandle( m.HWnd );
						if( ctrl != null ) DisplayContextMenu( _delayedDisplayContextMenuInfo.ContextMenu, ctrl, e.Location, _delayedDisplayContextMenuInfo.AdditionalCommandGuids, true );
					}
					catch { }
				}
				_delayedDisplayContextMenuInfo = null;
				return true;
			}

			return false;
		}

		private bool CheckShortcuts()
		{
			if( APEnvironment.Engine.OEMCustomization.HasValue("Frame", "OmitShortcutHandling" ) &&
				APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "OmitShortcutHandling") )
			{
				return false;
			}

			if( LengthyOperationIsActive )
			{
				return false;
			}

			return true;
		}

		private bool ContextSensitiveOnlineHelp()
		{
			try
			{
				// show wait cursor if intended
				Cursor = Cursors.WaitCursor;

				// OEM documentation viewer should show a list of topics only
				// this option overrides all following
				if( APEnvironment.Engine.OEMCustomization.HasValue("Frame", "ContextSensitiveOnlineHelp" ) )
				{
					if( APEnvironment.Engine.OEMCustomization.GetBoolValue( "Frame", "ContextSensitiveOnlineHelp" ) )
					{
						return true;
					}
				}

				if( APEnvironment.Engine.OEMCustomization.HasValue( "Frame", "ContextSensitiveOnlineHelp2" ) )
				{
					switch( APEnvironment.Engine.OEMCustomization.GetIntValue( "Frame", "ContextSensitiveOnlineHelp2" ) )
					{
						case 0:
							break;
						case 1:
							return true;
						case 2:
							return false;
					}
				}

				// determine the online help service, we need it in any case        
				IOnlineHelpService help = Common.CreateOnlineHelpService();
				Debug.Assert( help != null );

				// first pass: try to find a context sensitive help topic in only the actually focused controls...
				// then try to find a context sensitive help topic in the app
				for( int pass = 0; pass < 2; pass++ )
				{
					// Menu ICustomizedCommand
					ICustomizedCommand custcmd = _menuHandler.SelectedCustomizedCommand;
					if( custcmd != null && help.HasContextSensitiveHelp( custcmd, pass == 1 ) )
					{
						help.ShowContextSensitiveHelp( custcmd );
						return true;
					}

					// Menu ICommand
					ICommand cmd = _menuHandler.SelectedCommand;
					if( cmd != null && help.HasContextSensitiveHelp( cmd, pass == 1 ) )
					{
						help.ShowContextSensitiveHelp( cmd );
						return true;
					}

					// Toolbar ICustomizedCommand
					custcmd = _toolbarHandler.SelectedCustomizedCommand;
					if( custcmd != null && help.HasContextSensitiveHelp( custcmd, pass == 1 ) )
					{
						help.ShowContextSensitiveHelp( custcmd );
						return true;
					}

					// Toolbar ICommand
					cmd = _toolbarHandler.SelectedCommand;
					if( cmd != null && help.HasContextSensitiveHelp( cmd, pass == 1 ) )
					{
						help.ShowContextSensitiveHelp( cmd );
						return true;
					}

					// control in focus
					foreach( Control ctrl in UIHelper.GetFocusedUiElements<object>() )
					{
						if( help.HasContextSensitiveHelp( ctrl, pass == 1 ) )
						{
							help.ShowContextSensitiveHelp( ctrl );
							return true;
						}
					}

					if( pass == 0 && APEnvironment.Engine.MessageService is IMessageServiceWithOnlineHelp )
					{
						string topic = ((IMessageServiceWithOnlineHelp)APEnvironment.Engine.MessageService).CurrentOnlineHelpTopic;
						if( topic != null )
						{
							help.ShowTopic( topic );
							return true;
						}
					}
				}

				// none of the above: show the homepage
				help.ShowHomepage();
				return true;
			}
			catch
			{
			}
			finally
			{
				// restore default cursor in any case
				Cursor = Cursors.Default;
			}
			return true;
		}

		#endregion

		#region Implementation of IFrame5

		internal Customization Customization
		{
			get
			{
				return _customization;
			}
		}


		internal MenuHandler MenuHandler
		{
			get
			{
				return _menuHandler;
			}
		}

		internal ToolbarHandler ToolbarHandler
		{
			get
			{
				return _toolbarHandler;
			}
		}

		internal StatusFieldManager StatusFieldMgr
		{
			get
			{
				return _statusFieldMgr;
			}
		}

		internal void RaiseApplicationIdle()
		{
			OnApplicationIdle( this, EventArgs.Empty );
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		// used by command Exit
		internal bool CanClose
		{
			get
			{
				return _bCanClose;
			}
			set
			{
				_bCanClose = value;
			}
		}

		protected override void OnClosing( CancelEventArgs e )
		{
			base.OnClosing( e );

			if( !_bCanClose )
			{
				// only reachable via 'Exit' command
				e.Cancel = true;
				return;
			}

			e.Cancel = false;

			// we may check for unsaved changes in the primary project?
			if( APEnvironment.Engine.OEMCustomization.HasValue( "Frame", "CheckUnsavedChangesOnClose" ) &&
				APEnvironment.Engine.OEMCustomization.GetBoolValue( "Frame", "CheckUnsavedChangesOnClose" ) == false )
			{
				// check for unsaved changes is turned off
			}
			else
			{
				IProject prj = APEnvironment.Engine.Projects.PrimaryProject;

				if( prj != null )
				{
					DirtyState st = Common.GetDirtyState( prj, true, true );

					if( st == DirtyState.Cancelled )
					{
						e.Cancel = true;
						return;
					}

					if( st == DirtyState.Dirty )
					{
						string strMsg = APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), "ProjectUnsavedChanges" );
						switch( APEnvironment.Engine.MessageService.Prompt( strMsg, PromptChoice.YesNoCancel, PromptResult.Cancel ) )
						{
							case PromptResult.Yes:
								try
								{
									Cursor = Cursors.WaitCursor;

									ICommandManager3 cmgr = APEnvironment.Engine.CommandManager as ICommandManager3;
									if( cmgr == null )
									{
										e.Cancel = true;
										return;
									}
									string[] args = cmgr.CreateStandardCommandBatchArguments( GUID_FILESAVECOMMAND, false );
									if( args == null )
									{
										e.Cancel = true;
										return;
									}

									try
									{
										cmgr.ExecuteCommand( GUID_FILESAVECOMMAND, args );
									}
									catch( Exception exc )
									{
										strMsg = string.Format( APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), "SaveProjectFailed" ), exc.Message );
										APEnvironment.Engine.MessageService.Error( strMsg );

										e.Cancel = true;
										return;
									}

									// Was saving cancelled by the user? Don't quit, otherwise modifications may be lost.
									if( prj.Dirty )
									{
										e.Cancel = true;
										return;
									}
								}
								finally
								{
									Cursor = Cursors.Default;
								}
								break;
							case PromptResult.No:
								break;
							default:
								e.Cancel = true;
								return;
						}
					}

					try
					{
						prj.Close();
					}
					catch( CancelledByUserException )
					{
						e.Cancel = true;
						return;
					}
					catch( OperationCanceledException ) 
					{
						e.Cancel = true;
						return;

					}
					catch( Exception exc )
					{
						APEnvironment.Engine.MessageService.Error( exc.Message );
						e.Cancel = true;
						return;
					}
				}
			}

			// Raise ViewClosing for all views
			foreach( IView view in _viewMgr.GetViews() )
			{
				ViewCancelEventArgs args = new ViewCancelEventArgs( view );
				OnViewClosing( this, args );
				if( args.Cancel )
				{
					e.Cancel = true;
					return;
				}
			}

			OnMainFormClosing( this, EventArgs.Empty );

			FullScreen = false; // otherwise bounds may have been messed up when leaving, and will not be saved then
			_viewMgr.SaveViews();

			if( Common.LegacyToolBarHandling ) // handled via IToolbarConfiguration
			{
				OptionsHelper.BarManager = _toolbarHandler.SaveState();
			}

			switch( WindowState ) // do not save size/location while minimized or maximized
			{
				case FormWindowState.Minimized:
				case FormWindowState.Maximized:
					OptionsHelper.Bounds = RestoreBounds;
					break;
				default:
					OptionsHelper.Bounds = Bounds;
					break;
			}

			OptionsHelper.State = WindowState;
			OptionsHelper.SaveDialogStates();
		}

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			// restore bounds and state
			Bounds = OptionsHelper.Bounds;
			UIHelper.AssureFormIsVisibleOnScreen( this );

			WindowState = (OptionsHelper.State == FormWindowState.Minimized) ? FormWindowState.Normal : OptionsHelper.State;

			if( Bounds.IsEmpty )
			{
				WindowState = FormWindowState.Maximized;
			}

			if( _bCustomizationLoaded )
			{
				_menuHandler.Rebuild();
				_toolbarHandler.Rebuild();

				// restore state of toolbar
				if( Common.LegacyToolBarHandling )
				{ // handled via IToolbarConfiguration
					_toolbarHandler.LoadState( OptionsHelper.BarManager );
				}

				UIChangedVisitor uiVisitor = new UIChangedVisitor( true );
				_customization.MenuStructure.Accept( uiVisitor );
			}
			else
			{
				// force display of dialog if no other customization file has been loaded
				if( APEnvironment.Engine.CommandManager is ICommandManager2 )
				{
					((ICommandManager2) APEnvironment.Engine.CommandManager).ExecuteStandardCommand( GUID_CUSTOMIZE, false );
				}
				else
				{
					CustomizeCommand cmd = new CustomizeCommand();

					string[] args = cmd.CreateBatchArguments();
					cmd.ExecuteBatch( args );
				}
			}

			_menuHandler.UpdateVisibility();
			_toolbarHandler.Update();

			// restore state of views
			if( _viewMgr != null )
			{
				_viewMgr.LoadViews();
			}

			MultiMonitorHandling.TryMoveFrameToPrimaryMonitor();

			OptionsHelper.LoadDialogStates();

			APEnvironment.Engine.ReportUIReady();
		}

		private bool LoadCustomization()
		{
			bool bResult = true;
			bool bResetToDefaults = false;

			string stResetPath = Path.Combine( APEnvironment.Engine.SettingsFolder, RESET_CUSTOMIZATION );

			try
			{
				// check flags for resetting user's customization files to default
				if( !AuthFile.Exists( Common.GetElreViaOptMenuPath( null, null, false, OptionFileLocation.Settings ) )
					&& !AuthFile.Exists( Common.GetElreViaOptKeybPath( null, null, false, OptionFileLocation.Settings ) )
					&& !AuthFile.Exists( Common.GetElreViaOptTbarPath( null, null, false, OptionFileLocation.Settings ) )
					&& !AuthFile.Exists( Common.GetElreViaOptMenuPath( null, null, false, OptionFileLocation.AppData ) )
					&& !AuthFile.Exists( Common.GetElreViaOptKeybPath( null, null, false, OptionFileLocation.AppData ) )
					&& !AuthFile.Exists( Common.GetElreViaOptTbarPath( null, null, false, OptionFileLocation.AppData ) ) )
				{
					bResetToDefaults = true;
				}

				if( AuthFile.Exists( stResetPath ) )
				{
					bResetToDefaults = true;
					AuthFile.Delete( stResetPath );
				}
			}
			catch( Exception exc )
			{
				APEnvironment.Engine.MessageService.Warning( exc.Message );
			}

			bResult &= LoadMenuStructure( bResetToDefaults );
			bResult &= LoadKeyboard( bResetToDefaults );
			bResult &= LoadToolbarStructure( bResetToDefaults );

			if( bResult && bResetToDefaults )
			{
				ChunkedMemoryStream streamMenu = new ChunkedMemoryStream();
				ChunkedMemoryStream streamKeyb = new ChunkedMemoryStream();
				ChunkedMemoryStream streamTBar = new ChunkedMemoryStream();

				Customization.SaveMenuStructure( streamMenu );
				Customization.SaveKeyboard( streamKeyb );
				Customization.SaveToolbarStructure( streamTBar );

				streamMenu.Close();
				streamKeyb.Close();
				streamTBar.Close();

				// cache the information loaded from the predefined customization as default within options!
				OptionsHelper.NewMenuStructure = streamMenu.ToArray();
				OptionsHelper.Keyboard = streamKeyb.ToArray();
				OptionsHelper.ToolbarStructure = streamTBar.ToArray();

				AuthFile.WriteAllBytes( Common.GetElreViaOptMenuPath( null, null, true, OptionFileLocation.Settings ), OptionsHelper.NewMenuStructure );
				AuthFile.WriteAllBytes( Common.GetElreViaOptKeybPath( null, null, true, OptionFileLocation.Settings ), OptionsHelper.Keyboard );
				AuthFile.WriteAllBytes( Common.GetElreViaOptTbarPath( null, null, true, OptionFileLocation.Settings ), OptionsHelper.ToolbarStructure );
			}

			return bResult;
		}

		private bool LoadMenuStructure( bool bResetToDefaults )
		{
			return new MenuCustomizationLoader( _customization ).Load( bResetToDefaults );
		}

		private bool LoadKeyboard( bool bResetToDefaults )
		{
			return new KeyboardCustomizationLoader( _customization ).Load( bResetToDefaults );
		}

		private bool LoadToolbarStructure( bool bResetToDefaults )
		{
			return new ToolbarCustomizationLoader( _customization ).Load( bResetToDefaults );
		}
		private void AdaptCaption()
		{
			string stCaption = string.Empty;

			// Check if an OEM frame caption is to show
			if( APEnvironment.Engine.OEMCustomization.HasValue( "Frame", "Caption" ) )
			{
				stCaption = APEnvironment.Engine.OEMCustomization.GetStringValue( "Frame", "Caption" );
			}
			else
			{
				string prerelMark = string.Empty;

				// append prerelease mark?
				if( _bPrereleaseVersion )
				{
					string prfx = string.Empty;

					// extract executable name and append qualifier
					var path = Process.GetCurrentProcess().MainModule.FileName.ToLower();
					if( path.EndsWith( "fanta\\common\\elrevia.exe" ) )
					{
						prfx = "FANTA ";
					}
					else if( path.EndsWith( "fanta64\\common\\elrevia.exe" ) )
					{
						prfx = "FANTA64 ";
					}

					prerelMark = string.Format( "{0}{1}", prfx, "(PRERELEASE VERSION - NOT FOR RESALE!)" );
				}

				IProject project = APEnvironment.Engine.Projects.PrimaryProject;

				if( project != null )
				{
					string stName = Path.GetFileName( project.Path );
					bool isProjectReadonly = false;
					if( project is IProject6 )
					{
						string stUser, stComputer;
						int nPID;
						if( ((IProject6) project).IsConcurrentlyUsed( out stUser, out stComputer, out nPID ) )
						{
							isProjectReadonly = true;
						}
						if( ((IProject6) project).GetWriteProtectionMode() != ProjectWriteProtectionMode.None )
						{
							isProjectReadonly = true;
						}
					}
					if( project.HasAttribute( ProjectAttributes.ReadOnly ) )
					{
						isProjectReadonly = true;
					}
					if( isProjectReadonly )
					{
						stName += string.Format( " [{0}]", Strings.ReadOnly );
					}
					if( project.Dirty )
					{
						stCaption = string.Format( "{0}* - {1} {2}", stName, AppBaseName, prerelMark );
					}
					else
					{
						stCaption = string.Format( "{0} - {1} {2}", stName, AppBaseName, prerelMark );
					}
				}
				else
				{
					stCaption = string.Format("{0} {1}", AppBaseName, prerelMark );
				}
			}

			Text = stCaption;
		}

		internal ToolTip ToolTip
		{
			get
			{
				return _toolTip;
			}
		}

		internal static string AppBaseName
		{
			get
			{
				return APEnvironment.Engine.OEMCustomization.ProductName;
			}
		}

		public Guid SelectEditorViewFactory( IMetaObjectStub mos )
		{
			return _viewMgr.SelectEditorViewFactory( mos );
		}

		private bool WindowMenuCallback( Guid commandGuid )
		{
			ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand( commandGuid );
			return cmd != null && cmd.Category == WindowCommandCategory.Guid;
		}

		#region Designer

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MainForm ) );
			this._toolTip = new System.Windows.Forms.ToolTip( this.components );
			this._statusBar = new System.Windows.Forms.StatusBar();
			this._sandDockManager = new TD.SandDock.SandDockManager();
			this._progressStatusStrip = new System.Windows.Forms.StatusStrip();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this._FirstToolBar = new CustomToolStrip();
			this._SecondToolBar = new CustomToolStrip();
			this.SuspendLayout();
			// 
			// _toolTip
			// 
			this._toolTip.AutomaticDelay = 0;
			// 
			// _statusBar
			// 
			resources.ApplyResources( this._statusBar, "_statusBar" );
			this._statusBar.Name = "_statusBar";
			this._statusBar.ShowPanels = true;
			// 
			// _sandDockManager
			// 
			this._sandDockManager.DockSystemContainer = this;
			this._sandDockManager.DocumentOverflow = TD.SandDock.DocumentOverflowMode.Menu;
			this._sandDockManager.IntegralClose = true;
			this._sandDockManager.OwnerForm = this;
			this._sandDockManager.ShowControlContextMenu += new TD.SandDock.ShowControlContextMenuEventHandler( this.OnSandDockManagerShowControlContextMenu );
			this._sandDockManager.ShowActiveFilesList += new TD.SandDock.ActiveFilesListEventHandler( this.OnSandDockManagerShowActiveFilesList );
			// 
			// _progressStatusStrip
			// 
			this._progressStatusStrip.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources( this._progressStatusStrip, "_progressStatusStrip" );
			this._progressStatusStrip.Name = "_progressStatusStrip";
			// 
			// menuStrip1
			// 
			resources.ApplyResources( this.menuStrip1, "menuStrip1" );
			this.menuStrip1.Name = "menuStrip1";
			// 
			// _FirstToolBar
			// 
			this._FirstToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._FirstToolBar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			resources.ApplyResources( this._FirstToolBar, "_FirstToolBar" );
			this._FirstToolBar.Name = "_FirstToolBar";
			// 
			// _SecondToolBar
			// 
			this._SecondToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._SecondToolBar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			resources.ApplyResources( this._SecondToolBar, "_SecondToolBar" );
			this._SecondToolBar.Name = "_SecondToolBar";
			// 
			// MainForm
			// 
			resources.ApplyResources( this, "$this" );
			this.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.Controls.Add( this._SecondToolBar );
			this.Controls.Add( this._FirstToolBar );
			this.Controls.Add( this._progressStatusStrip );
			this.Controls.Add( this.menuStrip1 );
			this.Controls.Add( this._statusBar );
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion

		#region Project and application events

		private void OnPrimaryProjectSwitched( IProject oldProject, IProject newProject )
		{
			if( oldProject != null )
			{
				oldProject.DirtyChanged -= new ProjectChangedEventHandler( OnDirtyChanged );
				oldProject.PathChanged -= new ProjectChangedEventHandler( OnPathChanged );
				if( oldProject is IProject6 )
				{
					((IProject6) oldProject).WriteProtectionModeChanged -= new ProjectChangedEventHandler( OnWriteProtectionModeChanged );
				}
			}

			if( newProject != null )
			{
				newProject.DirtyChanged += new ProjectChangedEventHandler( OnDirtyChanged );
				newProject.PathChanged += new ProjectChangedEventHandler( OnPathChanged );
				if( newProject is IProject6 )
				{
					((IProject6) newProject).WriteProtectionModeChanged += new ProjectChangedEventHandler( OnWriteProtectionModeChanged );
				}
			}

			AdaptCaption();

			try
			{
				_viewMgr.LoadEditorViews();
			}
			catch
			{
			}
		}

		private void OnDirtyChanged( IProject project )
		{
			if( project == APEnvironment.Engine.Projects.PrimaryProject )
			{
				AdaptCaption();
			}
		}

		private void OnPathChanged( IProject project )
		{
			if( project == APEnvironment.Engine.Projects.PrimaryProject )
			{
				AdaptCaption();
			}
		}

		private void OnWriteProtectionModeChanged( IProject project )
		{
			if( project == APEnvironment.Engine.Projects.PrimaryProject )
			{
				AdaptCaption();
			}
		}

		private void OnApplicationIdle( object sender, EventArgs e )
		{
			if( _statusFieldMgr != null )
			{
				_statusFieldMgr.UpdatePanels();
			}

			if( _menuHandler != null )
			{
				_menuHandler.UpdateVisibility();
			}

			if( _toolbarHandler != null )
			{
				_toolbarHandler.Update();
			}

			// force a relayout if the status bar is not placed at the bottom right corner
			if( _statusBar.Bounds.Right != ClientRectangle.Right || _statusBar.Bounds.Bottom != ClientRectangle.Bottom )
			{
				SuspendLayout();
				ResumeLayout();
			}
		}

		private void OnProjectClosing( object sender, ProjectClosingEventArgs e )
		{
			if( APEnvironment.Engine.Projects.PrimaryProject != null && e.ProjectHandle == APEnvironment.Engine.Projects.PrimaryProject.Handle )
			{
				try
				{
					_viewMgr.SaveEditorViews();
				}
				catch
				{
				}
			}
		}

		private void OnFileReferencePromptUpdate( object sender, FileReferenceCancelEventArgs e )
		{
			try
			{
				string stPath = e.FileReference.GetAbsolutePath( false );
				string stMessage = string.Format( APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), "ExternalFileChanged" ), stPath, AppBaseName );
				if( APEnvironment.Engine.MessageService.Prompt( stMessage, PromptChoice.YesNo, PromptResult.Yes ) != PromptResult.Yes )
				{
					e.Cancel = true;
				}
			}
			catch
			{
			}
		}

		#endregion

#region IFrameConfiguration

		#region additional events

		public event ViewCancelEventHandler ViewOpening
		{
			add
			{
				_ehViewOpening = WeakMulticastDelegate.CombineUnique( _ehViewOpening, value );
			}

			remove
			{
				_ehViewOpening = WeakMulticastDelegate.Remove( _ehViewOpening, value );
			}
		}


		public event ViewEventHandler ViewOpened
		{
			add
			{
				_ehViewOpened = WeakMulticastDelegate.CombineUnique( _ehViewOpened, value );
			}

			remove
			{
				_ehViewOpened = WeakMulticastDelegate.Remove( _ehViewOpened, value );
			}
		}


		public event ViewCancelEventHandler ViewClosing
		{
			add
			{
				_ehViewClosing = WeakMulticastDelegate.CombineUnique( _ehViewClosing, value );
			}

			remove
			{
				_ehViewClosing = WeakMulticastDelegate.Remove( _ehViewClosing, value );
			}
		}


		public event ViewEventHandler ViewClosed
		{
			add
			{
				_ehViewClosed = WeakMulticastDelegate.CombineUnique( _ehViewClosed, value );
			}

			remove
			{
				_ehViewClosed = WeakMulticastDelegate.Remove( _ehViewClosed, value );
			}
		}


		public event ModalViewCancelEventHandler ModalViewOpening
		{
			add
			{
				_ehModalViewOpening = WeakMulticastDelegate.CombineUnique( _ehModalViewOpening, value );
			}

			remove
			{
				_ehModalViewOpening = WeakMulticastDelegate.Remove( _ehModalViewOpening, value );
			}
		}


		public event EventHandler ActiveViewChanged
		{
			add
			{
				_ehActiveViewChanged = WeakMulticastDelegate.CombineUnique( _ehActiveViewChanged, value );
			}

			remove
			{
				_ehActiveViewChanged = WeakMulticastDelegate.Remove( _ehActiveViewChanged, value );
			}
		}


		/// <summary>
		/// This event is raised after resetting of the window layout.
		/// </summary>
		public event EventHandler WindowLayoutResetting
		{
			add
			{
				_ehWindowLayoutResetting = WeakMulticastDelegate.CombineUnique( _ehWindowLayoutResetting, value );
			}

			remove
			{
				_ehWindowLayoutResetting = WeakMulticastDelegate.Remove( _ehWindowLayoutResetting, value );
			}
		}

		public event EventHandler MainFormClosing
		{
			add
			{
				_ehMainFormClosing = WeakMulticastDelegate.CombineUnique( _ehMainFormClosing, value );
			}

			remove
			{
				_ehMainFormClosing = WeakMulticastDelegate.Remove( _ehMainFormClosing, value );
			}
		}


		#endregion

		#region event raising

		public void RaiseActiveViewChanged()
		{
			this.OnActiveViewChanged( this, EventArgs.Empty );
		}


		#region ehviewOpening

		private void OnViewOpening( object sender, ViewCancelEventArgs e )
		{
			if( _ehViewOpening != null )
			{
				_ehViewOpening.Invoke( this, e );
			}
		}


		private void OnViewOpened( object sender, ViewEventArgs e )
		{
			if( _ehViewOpened != null )
			{
				_ehViewOpened.Invoke( this, e );
			}
		}

		private void OnViewClosing( object sender, ViewCancelEventArgs e )
		{
			if( _ehViewClosing != null )
			{
				_ehViewClosing.Invoke( this, e );
			}
		}


		private void OnViewClosed( object sender, ViewEventArgs e )
		{
			if( _ehViewClosed != null )
			{
				_ehViewClosed.Invoke( this, e );
			}
		}

		#endregion ehviewOpening

		private void OnModalViewOpening( object sender, ModalViewCancelEventArgs e )
		{
			if( _ehModalViewOpening != null )
			{
				_ehModalViewOpening.Invoke( this, e );
			}
		}


		private void OnActiveViewChanged( object sender, EventArgs e )
		{
			if( _ehActiveViewChanged != null )
			{
				_ehActiveViewChanged.Invoke( this, e );
			}
		}


		private void OnWindowLayoutResetting( object sender, EventArgs e )
		{
			if( _ehWindowLayoutResetting != null )
			{
				_ehWindowLayoutResetting.Invoke( this, e );
			}
		}

		private void OnMainFormClosing( object sender, EventArgs e )
		{
			if( _ehMainFormClosing != null )
			{
				_ehMainFormClosing.Invoke( this, e );
			}
		}


		#endregion event raising

		#region properties

		internal bool InShowControlContextMenu
		{
			get
			{
				return _bInShowControlContextMenu;
			}
			set
			{
				_bInShowControlContextMenu = value;
			}
		}

		#endregion properties

		#region callbacks



		/// <summary>
		/// This event handler fires if a tab of a window is rightclicked
		/// </summary>
		private void OnSandDockManagerShowControlContextMenu( object sender, TD.SandDock.ShowControlContextMenuEventArgs e )
		{
			ContextMenuFilterCallback filterCallback = new ContextMenuFilterCallback( WindowMenuCallback );

			// additional commands
			Guid[] additionalCommandGuids = new Guid[]
								{
									new Guid("{6C40286F-CFB5-414f-B204-04A8CC91F403}"), // Close
									new Guid("{E689224F-106C-4145-B788-B2F66AC66A20}"), // CloseAll
									new Guid("{40456F7F-B524-4D0B-A554-44504113965C}"), // CloseAllButThis
									new Guid("{64F5EE05-FA53-4DD3-9F90-70B813442F4C}"), // AutoHideGroup
									new Guid("{6123D86D-029C-402e-8A33-FC823E57D02B}"), // DockVertical
									new Guid("{53E779A9-4D53-4999-A7B8-E5A88A5A6B34}"), // DockHorizontal
									new Guid("{09018B75-686E-4371-BF94-A4C6939FDFF5}"), // FloatInContainer
									new Guid("{7FEC924D-B521-4a4f-9D1A-07D23C774F33}"), // DockInFrame
									new Guid("{51C48CF0-0E09-4533-AA10-502150EB4D9D}")  // DockOutsideMainWindow
								};

			try
			{
				_bInShowControlContextMenu = true;
				ContextMenuStrip contextMenu = _menuHandler.CreateContextMenu( Guid.Empty, additionalCommandGuids, filterCallback );
				InternalContextMenuStrip internalContextMenu = contextMenu as InternalContextMenuStrip;

				if( internalContextMenu != null )
				{
					internalContextMenu.WithinSandDockControl = true;
					DisplayContextMenu( contextMenu, e.DockControl, e.Position, additionalCommandGuids );
				}
				else
				{
					// fall back to default
					DisplayContextMenu( Guid.Empty, additionalCommandGuids, filterCallback, e.DockControl, e.Position );
				}
			}
			finally
			{
				_bInShowControlContextMenu = false;
			}
		}



		/// <summary>
		/// This event handler fires if the list of active files is requested.
		/// </summary>
		private void OnSandDockManagerShowActiveFilesList( Object sender, TD.SandDock.ActiveFilesListEventArgs e )
		{
			ContextMenuStrip contextMenu = new ContextMenuStrip();

			LList<IView> editorLikeViews = new LList<IView>( Common.GetEditorLikeViews() );
			editorLikeViews.Sort( delegate ( IView v1, IView v2 )
			{
				string s1 = Common.GetViewDescription( v1, true );
				string s2 = Common.GetViewDescription( v2, true );
				return string.Compare( s1, s2, true );
			} );
			foreach( IView view in editorLikeViews )
			{
				ToolStripMenuItem item = new ToolStripMenuItem();
				item.Text = view is IEditorView ? Common.GetViewDescription( view, true ) : Common.GetViewCaption( view );

				Icon icon = Common.GetViewSmallIcon( view );
				if( icon != null )
				{
					item.Image = icon.ToBitmap();
				}

				item.Checked = (Common.EditorLikeViewInFront == view);
				item.Tag = view;
				item.Click += new EventHandler( OnActiveFileListActivated );
				contextMenu.Items.Add( item );
			}

			DisplayContextMenu( contextMenu, e.Control, e.Position, null );

		}

		private void OnActiveFileListActivated( Object sender, EventArgs e )
		{
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			IView view = item != null ? item.Tag as IView : null;
			if( view != null )
			{
				ActiveView = view;
			}
		}


		protected override void OnHandleCreated( EventArgs e )
		{
			// We install a keyboard hook upon handle creation, for those key inputs
			// that are not forwarded by WinForms otherwise.
			base.OnHandleCreated( e );
			_hookProc = new HookProc( OnHookProc ); // create callback
			_nHook = SetWindowsHookEx( WH_KEYBOARD, _hookProc, IntPtr.Zero, AppDomain.GetCurrentThreadId() );

			// Frame WndProc customization
			if( APEnvironment.Engine.OEMCustomization.HasValue( "Frame", "WndProcCustomization" ) )
			{
				WndProcCallback wndProc = APEnvironment.Engine.OEMCustomization.GetValue( "Frame", "WndProcCustomization" ) as WndProcCallback;
				if( wndProc != null )
				{
					_wndProcCallback = wndProc;
				}
			}
		}

		protected override void OnHandleDestroyed( EventArgs e)
		{
			base.OnHandleDestroyed( e );

			//clean up hook
			UnhookWindowsHookEx( this._nHook );
		}

		private static bool IsKeyUp( IntPtr accordingLParam )
		{
			// bit 31 of lParam is the transition state of the key
			return ( (accordingLParam.ToInt64() & 0x80000000) != 0 );
		}

		private int OnHookProc( int nCode, IntPtr wParam, IntPtr lParam )
		{
			if( nCode < 0 )
			{
				return CallNextHookEx( this._nHook, nCode, wParam, lParam );
			}

			if( nCode == 0 )
			{
				IKeyHandlingView keyHandlingView = ActiveView as IKeyHandlingView;

				if( wParam == (IntPtr) VK_F1 )
				{
					bool bControl, bShift, bAlt;
					ushort keyShift = User32.GetKeyState( (int) Keys.ShiftKey );
					ushort keyControl = User32.GetKeyState( (int) Keys.ControlKey );
					ushort keyAlt = User32.GetKeyState( (int) Keys.Menu );
					bShift = (keyShift & 0x8000) != 0;
					bControl = (keyControl & 0x8000) != 0;
					bAlt = (keyAlt & 0x8000) != 0;
					if( keyHandlingView != null && keyHandlingView.InterceptKeys )
					{
						bool bHandleResult;
						if( IsKeyUp( lParam ) )
						{
							bHandleResult = keyHandlingView.HandleKeyUp( GetKeyEventArgsFromMessage( wParam ) );
						}
						else
						{
							bHandleResult = keyHandlingView.HandleKeyDown( GetKeyEventArgsFromMessage( wParam ) );
						}
						if( bHandleResult )
						{
							return 1; // cancel F1 command
						}
					}

					// context sensitive online help is called here, only if F1 was pressed without modifiers
					if( !IsKeyUp( lParam ) && !bShift && !bControl && !bAlt && ContextSensitiveOnlineHelp() )
					{
						return 1;
					}
				}
				else if( wParam == (IntPtr) VK_ESCAPE )
				{
					// Filter certain callbacks (e.g. during docking)
					if( _viewMgr.DuringDocking )
					{
						return 1;
					}
				}
				// let IKeyHandlingView override functionality if managed view is active
				else if( keyHandlingView != null && keyHandlingView.InterceptKeys )
				{
					if( ((User32.GetKeyState( (int) Keys.Menu ) & 0x8000) != 0) )
					{
						// Alt down
						bool bHandleResult;
						if( IsKeyUp( lParam ) )
						{
							bHandleResult = keyHandlingView.HandleKeyUp( GetKeyEventArgsFromMessage( wParam ) );
						}
						else
						{
							bHandleResult = keyHandlingView.HandleKeyDown( GetKeyEventArgsFromMessage( wParam ) );
						}

						if( bHandleResult )
						{
							return 1; // cancel command
						}
					}
					else if( wParam == (IntPtr) VK_F10 )
					{
						if( !IsKeyUp( lParam ) )
						{
							if( keyHandlingView.HandleKeyDown( GetKeyEventArgsFromMessage( wParam ) ) )
							{
								return 1;
							}
						}
					}
				}
			} // nCode == 0
			return CallNextHookEx( this._nHook, nCode, wParam, lParam );
		}

		public IViewInfo GetViewInfo( IView view )
		{
			return _viewMgr.GetViewInfo( view );
		}

		public bool IsVisible( IView viewOrEditorView )
		{
			return _viewMgr.GetVisibility( viewOrEditorView ) == ViewVisibility.Focused;
		}

		public ViewVisibility GetVisibility( IView viewOrEditorView )
		{
			return _viewMgr.GetVisibility( viewOrEditorView );
		}

		public void SetOpenViewReason( OpenViewReason reason )
		{
			_viewMgr.SetOpenViewReason( reason );
		}

		public void ResetOpenViewReason()
		{
			_viewMgr.ResetOpenViewReason();
		}

		public void ResetWindowLayout()
		{
			_viewMgr.ResetWindowLayout();
			OnWindowLayoutResetting( this, EventArgs.Empty );
		}

		public IFrameConfiguration Configuration
		{
			get
			{
				return this;
			}
		}

		public IMenuConfiguration LoadMenuConfiguration( string stProfile, string stUser )
		{
			Customization custom = new Customization();
			// try to load an existing user specific menu customization file
			if( stUser != null )
			{
				try
				{
					string path = Common.GetElreViaOptMenuPath( stProfile, stUser, false, OptionFileLocation.Settings );
					if( !AuthFile.Exists( path ) )
					{
						path = Common.GetElreViaOptMenuPath( stProfile, stUser, false, OptionFileLocation.AppData );
					}
					if( AuthFile.Exists( path ) )
					{
						using( Stream stream = AuthFile.OpenRead( path ) )
						{
							custom.LoadMenuStructure( stream );
							return custom.MenuStructure;
						}
					}
				}
				catch
				{ }

				try
				{
					byte[] menuConfiguration = OptionsHelper.NewMenuStructure ;
					if( menuConfiguration != null )
					{
						using( Stream stream = new ChunkedMemoryStream( menuConfiguration ) )
						{
							custom.LoadMenuStructure( stream );
							return custom.MenuStructure;
						}
					}
				}
				catch
				{ }
			}
			// if not found, load default menu customization file
			try
			{
				using( Stream stream = AuthFile.OpenRead( Common.GetStandardOptMenuPath( stProfile, true ) ) )
				{
					custom.LoadMenuStructure( stream );
					return custom.MenuStructure;
				}
			}
			catch
			{ }

			return null;
		}

		public void SaveMenuConfiguration( string stProfile, string stUser, IMenuConfiguration menuConfiguration )
		{
			if( menuConfiguration == null )
			{
				throw new ArgumentNullException( "menuConfiguration" );
			}

			IArchivable savableObject = menuConfiguration as IArchivable;
			if( savableObject == null )
			{
				throw new ArgumentException( "You must use LoadMenuConfiguration() in order to create an instance of IMenuConfiguration." );
			}

			// determine path of menu customization file
			string stPath;
			if( stUser != null )
			{
				// try to save user specific menu customization file
				stPath = Common.GetElreViaOptMenuPath(stProfile, stUser, true, OptionFileLocation.Settings );
			}
			else
			{
				// save default menu customization file
				stPath = Common.GetStandardOptMenuPath( stProfile, true );
			}

			// save menu configuration
			using( Stream stream = AuthFile.Create( stPath ) )
			{
				IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter(); // use xml customization file -> extensibility
				Debug.Assert( writer != null );
				writer.Initialize( stream, Encoding.Unicode );
				writer.Save( savableObject );
			}

			// check whether the current file has been changed
			// apply changes if true
			if( Common.GetElreViaOptMenuPath(null, null, false, OptionFileLocation.Settings)  == stPath )
			{
				LoadMenuStructure( false );
			}
		}

		public IToolbarConfiguration LoadToolbarConfiguration( string stProfile, string stUser )
		{
			Customization custom = new Customization();
			// try to load an existing user specific toolbar customization file
			if( stUser != null )
			{
				try
				{
					string path = Common.GetElreViaOptTbarPath( stProfile, stUser, false, OptionFileLocation.Settings );
					if( !AuthFile.Exists( path ) )
					{
						path = Common.GetElreViaOptTbarPath( stProfile, stUser, false, OptionFileLocation.AppData );
					}
					if( AuthFile.Exists( path ) )
					{
						using( Stream stream = AuthFile.OpenRead( path ) )
						{
							custom.LoadToolbarStructure( stream );
							return custom.ToolbarStructure;
						}
					}
				}
				catch
				{ }
			}
			// if not found, load default toolbar customization file
			try
			{
				using( Stream stream = AuthFile.OpenRead( Common.GetStandardOptTbarPath( stProfile, true ) ) )
				{
					custom.LoadToolbarStructure( stream );
					return custom.ToolbarStructure;
				}
			}
			catch
			{ }

			return null;
		}

		public void SaveToolbarConfiguration( string stProfile, string stUser, IToolbarConfiguration toolbarConfiguration )
		{
			if( toolbarConfiguration == null )
			{
				throw new ArgumentNullException( "toolbarConfiguration" );
			}

			IArchivable savableObject = toolbarConfiguration as IArchivable;
			if( savableObject == null )
			{
				throw new ArgumentException( "You must use LoadToolbarConfiguration() in order to create an instance of IToolbarConfiguration." );
			}

			// determine path of toolbar customization file
			string stPath;
			if( stUser != null )
			{
				// try to save user specific toolbar customization file
				stPath = Common.GetElreViaOptTbarPath( stProfile, stUser, true, OptionFileLocation.Settings );
			}
			else
			{
				// save default toolbar customization file
				stPath = Common.GetStandardOptTbarPath( stProfile, true );
			}

			// save toolbar configuration
			using( Stream stream = AuthFile.Create( stPath ) )
			{
				IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter(); // use xml customization file -> extensibility
				Debug.Assert( writer != null );
				writer.Initialize( stream, Encoding.Unicode );
				writer.Save( savableObject );
			}

			// check whether the current file has been changed
			// apply changes if true
			if( Common.GetElreViaOptTbarPath(null, null, false, OptionFileLocation.Settings) == stPath )
			{
				LoadToolbarStructure( false );
			}
		}

		public IShortcutConfiguration LoadShortcutConfiguration( string stProfile, string stUser )
		{
			Customization custom = new Customization();
			// try to load an existing user specific keyboard customization file
			if( stUser != null )
			{
				try
				{
					string path = Common.GetElreViaOptKeybPath( stProfile, stUser, false, OptionFileLocation.Settings );
					if( !AuthFile.Exists( path ) )
					{
						path = Common.GetElreViaOptKeybPath( stProfile, stUser, false, OptionFileLocation.AppData );
					}
					if( AuthFile.Exists( path ) )
					{
						using( Stream stream = AuthFile.OpenRead( path ) )
						{
							custom.LoadKeyboard( stream );
							return custom.Keyboard;
						}
					}
				}
				catch
				{ }
			}
			// if not found, load default keyboard customization file
			try
			{
				using( Stream stream = AuthFile.OpenRead( Common.GetStandardOptKeybPath( stProfile, true ) ) )
				{
					custom.LoadKeyboard( stream );
					return custom.Keyboard;
				}
			}
			catch
			{ }

			return null;
		}

		public void SaveShortcutConfiguration( string stProfile, string stUser, IShortcutConfiguration shortcutConfiguration )
		{
			if( shortcutConfiguration == null )
			{
				throw new ArgumentNullException( "shortcutConfiguration" );
			}

			IArchivable savableObject = shortcutConfiguration as IArchivable;
			if( savableObject == null )
			{
				throw new ArgumentException( "You must use LoadShortcutConfiguration() in order to create an instance of IShortcutConfiguration." );
			}

			// determine path of keyboard customization file
			string stPath;
			if( stUser != null )
			{
				// try to save user specific keyboard customization file
				stPath = Common.GetElreViaOptKeybPath( stProfile, stUser, true, OptionFileLocation.Settings );
			}
			else
			{
				// save default keyboard customization file
				stPath = Common.GetStandardOptKeybPath( stProfile, true );
			}

			// save configuration
			using( Stream stream = AuthFile.Create( stPath ) )
			{
				IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter(); // use xml customization file -> extensibility
				Debug.Assert( writer != null );
				writer.Initialize( stream, Encoding.Unicode );
				writer.Save( savableObject );
			}

			// check whether the current file has been changed
			// apply changes if true
			if( Common.GetElreViaOptKeybPath( null, null, false, OptionFileLocation.Settings) == stPath )
			{
				LoadKeyboard( false );
			}
		}

		public IViewStartupConfiguration LoadViewStartupConfiguration( string stProfile )
		{
			if( stProfile == null )
			{
				stProfile = APEnvironment.ProfileName;
			}

			byte[] configuration = OptionsHelper.LoadViewStartupConfiguration( stProfile );
			if( configuration == null )
			{
				return new ViewStartupConfiguration();
			}

			try
			{
				using( Stream stream = new ChunkedMemoryStream( configuration ) )
				{
					return ViewStartupConfiguration.Load( stream );
				}
			}
			catch
			{
				return new ViewStartupConfiguration();
			}
		}

		public void SaveViewStartupConfiguration( string stProfile, IViewStartupConfiguration viewStartupConfiguration )
		{
			if( viewStartupConfiguration == null )
			{
				throw new ArgumentNullException( "viewStartupConfiguration" );
			}

			if( stProfile == null )
			{
				stProfile = APEnvironment.ProfileName;
			}

			// save configuration to stream
			ViewStartupConfiguration standardConfig = viewStartupConfiguration as ViewStartupConfiguration;
			if( standardConfig == null )
			{
				throw new ArgumentException( "You must use LoadViewStartupConfiguration() in order to create an instance of IViewStartupConfiguration." );
			}

			using( ChunkedMemoryStream memoryStream = new ChunkedMemoryStream() )
			{
				standardConfig.Save( memoryStream );
				OptionsHelper.SaveViewStartupConfiguration( stProfile, memoryStream.ToArray() );
			}
		}

		public string GetMenuConfigurationFilePath( string stProfile, string stUser )
		{
			// determine path of menu customization file
			if( stUser != null )
			{
				return Common.GetElreViaOptMenuPath( stProfile, stUser, false, OptionFileLocation.Settings );
			}
			else
			{
				return Common.GetStandardOptMenuPath( stProfile, false );
			}
		}

		public string GetToolbarConfigurationFilePath( string stProfile, string stUser )
		{
			// determine path of toolbar customization file
			if( stUser != null )
			{
				return Common.GetElreViaOptTbarPath( stProfile, stUser, false, OptionFileLocation.Settings );
			}
			else
			{
				return Common.GetStandardOptTbarPath( stProfile, false );
			}
		}

		public string GetKeyboardConfigurationFilePath( string stProfile, string stUser )
		{
			// determine path of keyboard customization file
			if( stUser != null )
			{
				return Common.GetElreViaOptKeybPath( stProfile, stUser, false, OptionFileLocation.Settings );
			}
			else
			{
				return Common.GetStandardOptKeybPath( stProfile, false );
			}
		}

		public void FlashView( IView view )
		{
			_viewMgr.FlashView( view );
		}

		#endregion callbacks

		#endregion

		public IPerspectiveManager PerspectiveMgr
		{
			get
			{
				return _perspectiveMgr;
			}
		}

		public bool ShowBreadcrumbs
		{
			get
			{
				return _breadcrumbControl.Visible;
			}
			set
			{
				_breadcrumbControl.Visible = value;
				if( value )
				{
					_breadcrumbControl.BringToFront();
				}
			}
		}

		public bool ConsiderOccasionalViews
		{
			get
			{
				return _viewMgr.ConsiderOccasionalViews;
			}
			set
			{
				this._viewMgr.ConsiderOccasionalViews = value;
			}
		}

		public Rectangle GetFloatingRectangle( IView view, bool inner )
		{
			return _viewMgr.GetFloatingRectangle( view, inner );
		}


		public void SetFloatingRectangle( IView view, Rectangle rect, bool inner )
		{
			_viewMgr.SetFloatingRectangle( view, rect, inner );
		}

		private void OnReadOnlyIndicatorBeforePopup( Object sender, EventArgs e )
		{
			IProject6 prj = APEnvironment.Engine.Projects.PrimaryProject as IProject6;
			ProjectWriteProtectionMode flags = prj != null ? prj.GetWriteProtectionMode() : ProjectWriteProtectionMode.None;
			_roiSaveAsDifferentFileButton.Visible = ((flags & ProjectWriteProtectionMode.DisableSaveAsToSameFile) == ProjectWriteProtectionMode.None);
			_roiRemoveReadOnlyAttributeButton.Visible = ((flags & ProjectWriteProtectionMode.ReadOnlyAttributeActive) != ProjectWriteProtectionMode.None);
			_roiLeaveReadOnlyModeButton.Visible = ((flags & ProjectWriteProtectionMode.ReadOnlyModeActive) != ProjectWriteProtectionMode.None);
			_roiUnsetReleasedFlagButton.Visible = ((flags & ProjectWriteProtectionMode.DisableSaveAsToSameFile) != ProjectWriteProtectionMode.None);
		}

		private void OnUnsetReleasedFlagButtonActivate( Object sender, EventArgs e )
		{
			try
			{
				IProject6 prj = APEnvironment.Engine.Projects.PrimaryProject as IProject6;
				Debug.Assert( prj != null );
				prj.MakeWriteable( ProjectWriteProtectionMode.DisableSaveAsToSameFile );
			}
			catch( Exception exc )
			{
				APEnvironment.Engine.MessageService.Error( exc.Message );
			}
		}

		private void OnRemoveReadOnlyAttributeButtonActivate( Object sender, EventArgs e )
		{
			try
			{
				IProject6 prj = APEnvironment.Engine.Projects.PrimaryProject as IProject6;
				Debug.Assert( prj != null );
				prj.MakeWriteable( ProjectWriteProtectionMode.ReadOnlyAttributeActive );
			}
			catch( Exception exc )
			{
				APEnvironment.Engine.MessageService.Error( exc.Message );
			}
		}

		private void OnLeaveReadOnlyModeButtonActivate( Object sender, EventArgs e )
		{
			try
			{
				IProject6 prj = APEnvironment.Engine.Projects.PrimaryProject as IProject6;
				Debug.Assert( prj != null );
				prj.MakeWriteable( ProjectWriteProtectionMode.ReadOnlyModeActive );
			}
			catch( Exception exc )
			{
				APEnvironment.Engine.MessageService.Error( exc.Message );
			}
		}

		private void OnSaveAsDifferentFileButtonActivate( Object sender, EventArgs e )
		{
			try
			{
				(APEnvironment.Engine.CommandManager as ICommandManager2).ExecuteStandardCommand( GUID_FILESAVEASCOMMAND, false );
			}
			catch( Exception exc )
			{
				APEnvironment.Engine.MessageService.Error( exc.Message );
			}
		}

		private void SetDefaultWebProxy()
		{
			// perform only if proxy settings are to be used
			if (OptionsHelper.UseProxySettings)
			{ 
				IWebProxy proxy = null;

				// use IE default proxy if available
				int? proxyEnabled = null;

				try
				{
					proxyEnabled = (int?)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable", null);
				}
				catch (Exception)
				{
					// does (usually) not exist outside of windows
				}

				string ieProxyUri = ProxyInformation.GetDefaultWebProxy();

				if (proxyEnabled != null && proxyEnabled == 1 && !string.IsNullOrWhiteSpace(ieProxyUri))
				{
					if(ieProxyUri == OptionsHelper.ProxyUri)
					{
						proxy = WebRequest.DefaultWebProxy;
					}
				}

				// use proxy from options
				if (proxy == null && !string.IsNullOrEmpty(OptionsHelper.ProxyUri))
				{
					proxy = new WebProxy(OptionsHelper.ProxyUri);
				}

				if (proxy == null)
				{
					return; // nothing to do
				}

				// handle credentials
				if (!string.IsNullOrEmpty(OptionsHelper.ProxyUsername) && !string.IsNullOrEmpty(OptionsHelper.ProxyPassword))
				{
					string username = OptionsHelper.ProxyUsername;
					string password = OptionsHelper.ProxyPassword;
					proxy.Credentials = new NetworkCredential(username ?? String.Empty, password ?? String.Empty);
				}

				WebRequest.DefaultWebProxy = proxy;
			}
		}

		#region Implementation of IFrame(16?)

		public IEditorViewDecorationHandler EditorViewDecorationHandler { get; private set; }

		#endregion

		#region Implementation of IFrame17

		public IMovableSplitterStorage MovableSplitterStorage
		{
			get
			{
				return _movableSplitterStorage;
			}
		}

		#endregion

		#region ITreeTableViewEventListener Members
		private object autoHideSuspendedObject = null;
		void ITreeTableViewEventListener.OnBeginEdit( object sender )
		{
			if( IsAutoHide && autoHideSuspendedObject == null)
			{
				SetAutoHide(false);
				autoHideSuspendedObject = sender;
			}
		}

		void ITreeTableViewEventListener.OnEndEdit(object sender)
		{
			if (autoHideSuspendedObject != null && autoHideSuspendedObject == sender && autoHideSuspendedObject is Control)
			{
				((Control)autoHideSuspendedObject).LostFocus += OnListenedControlLostFocus;
			}
		}

		private void OnListenedControlLostFocus(object sender, EventArgs e)
		{
			try
			{
				if (autoHideSuspendedObject != null && autoHideSuspendedObject is Control && !((Control)autoHideSuspendedObject).ContainsFocus)
				{
					SetAutoHide(true);
					((Control)autoHideSuspendedObject).LostFocus -= OnListenedControlLostFocus;
					autoHideSuspendedObject = null;
				}
			}
			catch
			{
				autoHideSuspendedObject = null;
			}
		}

		private bool IsAutoHide
		{
			get
			{
				return _viewMgr != null && _viewMgr.CanAutoHide && _viewMgr.IsAutoHidden;
			}
		}

		public bool IsContextMenuOpen
		{
			get
			{
				return _bContextMenuVisible;
			}
		}

		private void SetAutoHide(bool bAutoHide)
		{
			if (_viewMgr != null && _viewMgr.CanAutoHide)
			{
				if (bAutoHide)
				{
					if (!_viewMgr.IsAutoHidden)
					{
						_viewMgr.AutoHide();
					}
				}
				else
				{
					if (_viewMgr.IsAutoHidden)
					{
						_viewMgr.AutoHide();
					}
				}
			}
		}
		bool ITreeTableViewEventListener.ShallOpenToolTip()
		{
			return !this._bContextMenuVisible;
		}
		#endregion
		public IProgressCallback StartBoxingLengthyOperation()
		{
			if( _progressCallback == null || _progressCallback.Finished )
			{
				_progressCallback = new StatusBarProgressCallback( this, true );
				return _progressCallback;
			}
			return new DummyProgressCallback( this, _progressCallback );
		}

		#region OEM Customization

		/// <summary>
		/// Wraps the Win32 WndProc which passes all Windows messages to the application.
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc( ref Message m )
		{
			// ease of OEM customization of Application (even its appearance)
			if( _wndProcCallback != null && _wndProcCallback( ref m ) )
			{
				return;
			}

			// provide the UI Automation element e.g. for UI design and/or Automation Test.
			if( m.Msg == 0x003D && m.LParam == new IntPtr( -25 ) )
			{
				m.Result = System.Windows.Automation.Provider.AutomationInteropProvider.ReturnRawElementProvider(
					Handle, m.WParam, m.LParam, Provider );
				return;
			}

			base.WndProc( ref m );
		}

		#region UI Automation
		private MainFormProvider Provider
		{
			get
			{
				if( _uiaProvider == null )
				{
					_uiaProvider = new MainFormProvider( this, _sandBarManager );
				}

				return _uiaProvider;
			}
		}

		#endregion

		#endregion

		#region Windows API for keyboard hooking
		[DllImport( "user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall )]
		private static extern int SetWindowsHookEx( int idHook,  HookProc lpfn, IntPtr hInstance, int threadId );

		[DllImport( "user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall )]
		private static extern bool UnhookWindowsHookEx( int idHook );

		[DllImport( "user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall )]
		private static extern int CallNextHookEx( int idHook, int nCode, IntPtr wParam, IntPtr lParam );

		private delegate int HookProc( int nCode, IntPtr wParam, IntPtr lParam );
		private static readonly int WH_KEYBOARD = 2;

		[DllImport( "user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall )]
		private static extern short GetAsyncKeyState( int vKey );
		#endregion

		#region members

		private static readonly Guid GUID_CUSTOMIZE = new Guid( "{98F9E1BD-125F-4590-96A9-24150E53C5BF}" );
		private static readonly Guid GUID_FILESAVECOMMAND = new Guid( "{0E1415D3-E28C-46ec-93B1-10A1D470F9DF}" );
		private static readonly Guid GUID_FILESAVEASCOMMAND = new Guid( "{6D0D9CC5-67A2-46fd-9D29-FDFA326321E5}" );
		private static readonly Guid GUID_NOTIFICATIONVIEWFACTORY = new Guid( "{3E517E38-926F-4D87-9051-4A5A37635777}" );

		private const int WM_CONTEXTMENU = 0x007B;
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_KEYUP = 0x0101;
		private const int WM_SYSKEYDOWN = 0x0104;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_RBUTTONUP = 0x0205;
		private const int WM_CUT = 0x0300;
		private const int WM_COPY = 0x0301;
		private const int WM_PASTE = 0x0302;
		private const int WM_UNDO = 0x0304;
		private const int VK_ESCAPE = 0x1B;
		private const int VK_F1 = 0x70;
		private const int VK_F10 = 0x79;

		private static readonly string RESET_CUSTOMIZATION = "ResetCustomization";

		private readonly ViewFactoryCache _viewFactoryCache;

		private readonly IViewFactoryManager _viewFactoryMgr = new ViewFactoryManager();
		private IViewManager _viewMgr;
		private IPerspectiveManager _perspectiveMgr;
		private MenuHandler _menuHandler;
		private ToolbarHandler _toolbarHandler;
		private StatusBarProgressCallback _progressCallback;
		private StatusFieldManager _statusFieldMgr;
		private readonly ComplexBitmapCache _complexBitmapCache = new ComplexBitmapCache();
		private bool _bFullScreen;
		private FormWindowState _fullScreenStateSave;
		private Rectangle _fullScreenBoundsSave = new Rectangle( 0, 0, 640, 480 );
		private bool _bInDisplayContextMenu;
		private bool _bContextMenuVisible;
		private bool _bInShowControlContextMenu;
		private bool _bPrereleaseVersion;
		private bool _bCustomizationLoaded;
		private Customization _customization = new Customization();
		private MessageService _messageService = new MessageService();
		private ActiveViewSwitcherForm _activeViewSwitcherForm;
		private DelayedDisplayContextMenuInfo _delayedDisplayContextMenuInfo;
		private BreadcrumbControl _breadcrumbControl;
		private ToolStripMenuItem _notificationIndicator;
		private ToolStripMenuItem _readOnlyIndicator;
		private ToolStripMenuItem _readOnlyLocalizationIndicator;
		private ToolStripMenuItem _roiSaveAsDifferentFileButton;
		private ToolStripMenuItem _roiLeaveReadOnlyModeButton;
		private ToolStripMenuItem _roiRemoveReadOnlyAttributeButton;
		private ToolStripMenuItem _roiUnsetReleasedFlagButton;
		private ToolStripMenuItem _roliSwitchToOriginalVersionButton;
		private int _nHook;

		private bool _bCanClose = true;
		private MovableSplitterStorage _movableSplitterStorage = new MovableSplitterStorage();
		private WndProcCallback _wndProcCallback;
		private HookProc _hookProc; // one callback instance for our whole reign. otherwise the delegate is collected and then the app crashes

		private readonly TD.SandBar.SandBarManager _sandBarManager = new TD.SandBar.SandBarManager();
		private MainFormProvider _uiaProvider;

		private WeakMulticastDelegate _ehViewOpening;
		private WeakMulticastDelegate _ehViewOpened;
		private WeakMulticastDelegate _ehViewClosing;
		private WeakMulticastDelegate _ehViewClosed;
		private WeakMulticastDelegate _ehModalViewOpening;
		private WeakMulticastDelegate _ehActiveViewChanged;
		private WeakMulticastDelegate _ehWindowLayoutResetting;
		private WeakMulticastDelegate _ehMainFormClosing;

		private System.Windows.Forms.MenuStrip menuStrip1;
		private CustomToolStrip _FirstToolBar;
		private CustomToolStrip _SecondToolBar;
		private System.Windows.Forms.ToolTip _toolTip;
		private TD.SandDock.SandDockManager _sandDockManager;
		private System.Windows.Forms.StatusBar _statusBar;
		private System.Windows.Forms.StatusStrip _progressStatusStrip;
		private System.ComponentModel.IContainer components;
		#endregion members
	}
}
