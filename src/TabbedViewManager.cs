/*
 * Hosts the application's views and editor views in a SandDock docking manager. It opens them as
 * tabbed documents or dockable windows, tracks the active and visible view, and saves the docking
 * layout and the open editors. Each dock control's Tag holds a DockControlData that links it to
 * its view, factory Guid and instance data, and most lookups go through that Tag. Closing is
 * deferred: CloseView raises ViewClosing and queues the view, then a 200 ms timer drains the
 * queue, follows activation changes, polls external editors and pulls offscreen floating windows
 * back. A second timer blinks flashed views and a third replays caption updates that were
 * postponed during lengthy operations. LoadViews and SaveViews exchange an XML table keyed by dock
 * control Guid, which OnResolveDockControl uses to rebuild views when a layout is applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using TD.SandBar;
using TD.SandDock;
using DockSituation = TD.SandDock.DockSituation;

using PELTELOR.ElreVia.CmpOptionHandling;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Implementation of IViewManager over SandDock. All state is changed from SandDock events and
	/// Windows Forms timers, so it runs on the UI thread.
	/// </summary>
	internal class TabbedViewManager : IViewManager
	{
		/// <summary>
		/// Wires up all SandDock notifications the class depends on. The housekeeping and flash
		/// timers start here. The delayed-update timer stays off until UpdateCaption queues work.
		/// </summary>
		public TabbedViewManager(MainForm mainForm, SandDockManager sandDockManager, IViewHighlighter viewHighlighter)
		{
			if (mainForm == null)
				throw new ArgumentNullException("mainForm");

			if (sandDockManager == null)
				throw new ArgumentNullException("sandDockManager");

			if (viewHighlighter == null)
				throw new ArgumentNullException("viewHighlighter");

			_mainForm = mainForm;

			_sandDockManager = sandDockManager;
			// Removes the library's size cap on dock containers, so a docked area can be resized
			// as far as the user drags it.
			_sandDockManager.MaximumDockContainerSize = int.MaxValue;

			_sandDockManager.DockControlActivated += OnDockControlActivated;
			_sandDockManager.DockControlAdded += OnDockControlAdded;
			_sandDockManager.DockControlClosing += OnDockControlClosing;
			_sandDockManager.DockControlRemoved += OnDockControlRemoved;
			_sandDockManager.ResolveDockControl += OnResolveDockControl;
			_sandDockManager.DockingStarted += OnDockingStarted;
			_sandDockManager.DockingFinished += OnDockingFinished;

			_viewHighlighter = viewHighlighter;

			// Housekeeping tick: detects activation changes, processes queued closes, polls
			// external editors and records the front editor's selection.
			_timer.Interval = 200;
			_timer.Enabled = true;
			_timer.Tick += OnTimerTick;

			// Each flash tick toggles a highlight once, so the count of 10 set by FlashView gives
			// ten toggles over about five seconds.
			_flashTimer.Interval = 500;
			_flashTimer.Enabled = true;
			_flashTimer.Tick += OnFlashTimerTick;

			// Disabled until UpdateCaption postpones work during a lengthy operation.
			// OnDelayedUpdatesTimerTick stops it again once the queue is drained.
			_timerDelayedUpdates.Interval = 500;
			_timerDelayedUpdates.Enabled = false;
			_timerDelayedUpdates.Tick += OnDelayedUpdatesTimerTick;

			// A rename refreshes the captions of every editor view in the same project.
			APEnvironment.ObjectMgr.ObjectRenamed += OnObjectRenamed;

			// apply settings for OEM
			try
			{
				// When the HideTabbedView customization is true, the document tab strip and its
				// overflow menu are turned off. Any error while reading the setting is swallowed
				// and the default tabbed UI stays.
				if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "HideTabbedView") && APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "HideTabbedView") == true)
				{
					_sandDockManager.EnableTabbedDocuments = false;
					_sandDockManager.DocumentOverflow = DocumentOverflowMode.None;
				}
			}
			catch { }
		}

		/// <summary>
		/// Applied to each dock control after it is configured. With HideTabbedView on, users get
		/// no options menu and cannot close the window. The control is passed by ref but never
		/// reassigned.
		/// </summary>
		private void MaybeCustomizedDockControlItem(ref DockControl dc)
		{
			// apply settings for OEM
			try
			{
				if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "HideTabbedView") && APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "HideTabbedView") == true)
				{
					dc.ShowOptions = false;
					dc.AllowClose = false;
				}
			}
			catch { }
		}

		#region IViewManager Members

		/// <summary>
		/// Opens an editor on the object. A modeless factory gives a tabbed document, or a
		/// controlled external editor kept in _externalEditorViews. A modal factory shows a dialog
		/// and saves and closes the editor afterwards. An external factory only launches its
		/// editor. Only the modeless path returns a view. Null also comes back when system handles
		/// run low, the factory is unknown or ViewOpening cancels. When the object is already open,
		/// the existing view is brought to front and returned.
		/// </summary>
		public IEditorView OpenEditorView(IMetaObjectStub mos, Guid factoryGuid, string stInstanceData, Rectangle? floatingRect)
		{
			if (mos == null)
				throw new ArgumentNullException("mos");

			// An empty Guid means the caller did not choose a factory. SelectEditorViewFactory may
			// then show a dialog and can return Guid.Empty.
			if (factoryGuid == Guid.Empty)
				factoryGuid = SelectEditorViewFactory(mos);

			// Checked before any control is created. On low resources the user is informed and
			// nothing is opened.
			if (!Common.AreSystemHandlesAvailable())
			{
				APEnvironment.MessageService.Information(Strings.Info_RunningLowOnResources, "Info_RunningLowOnResources");
				return null;
			}

			IEditorViewFactory editorViewFactory = _mainForm.ViewFactoryManager.GetEditorViewFactory(factoryGuid);
			if (editorViewFactory != null)
			{
				IModelessEditorViewFactory modelessEditorViewFactory = editorViewFactory as IModelessEditorViewFactory;
				if (modelessEditorViewFactory != null)
				{
					IEditorView editorView = modelessEditorViewFactory.Create();
					if (editorView != null)
					{
						// The object is bound before ViewOpening, so handlers and the duplicate
						// search below can see which object the view edits.
						editorView.Editor.SetObject(mos.ProjectHandle, mos.ObjectGuid);

						ViewCancelEventArgs e = new ViewCancelEventArgs(editorView);
						if (ViewOpening != null)
							ViewOpening(this, e);

						// A cancelled view is discarded by disposing its control. It has not been
						// registered with the EditorManager yet, so there is nothing else to undo.
						if (e.Cancel)
						{
							if (editorView.Control != null)
								editorView.Control.Dispose();
							return null;
						}

						TD.SandDock.DockControl dc;
						// FindEditorView matches by reference first and then by Equals. If an
						// equal view is already open, the one returned is the open instance, not
						// the new candidate.
						IEditorView openedEditorView = FindEditorView(editorView, out dc);
						if (openedEditorView == null)
						{
							// The limit counts all editor views, external ones included. Reaching
							// it throws instead of returning null; LoadEditorViews catches this
							// per view.
							if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "MaxNumberOfOpenedEditorViews"))
							{
								int maxNumber = APEnvironment.Engine.OEMCustomization.GetIntValue("Frame", "MaxNumberOfOpenedEditorViews");
								if (GetEditorViews().Length >= maxNumber)
									throw new ApplicationException(Strings.ErrorMaxNumberOpenedEditorViewsReached);
							}

							INotifyOnVisibilityChanged visibilityNotifier = editorView as INotifyOnVisibilityChanged;
							if (visibilityNotifier != null)
								visibilityNotifier.EnableVisibilityChangeNotification();

							// The content is reloaded before the editor is registered with the
							// EditorManager, which later saves and closes it when the view goes
							// away.
							editorView.Editor.Reload();
							APEnvironment.Engine.EditorManager.AddEditor(editorView.Editor);

							// Controlled external editors get no dock control. The timer tick
							// closes them once they report they are done or their process has
							// exited.
							IControlledExternalEditorView eec = editorView as IControlledExternalEditorView;
							if (eec != null)
							{
								_externalEditorViews.Add(eec);
                                eec.Initialize();
							}
							else
							{
                                // The size is read before the TabbedDocument wraps the control and
                                // the DPI adapter adjusts it. The result is stored as the view's
                                // default size.
                                Size size = editorView.Control.Size;

								dc = new TabbedDocument(_sandDockManager, editorView.Control, Common.GetViewCaption(editorView));

                                APEnvironment.DpiAdapter.AdaptDockControl(dc, ref size);

                                // The Tag is how every later lookup finds the view, its factory
                                // and instance data, and the reason it was opened.
                                dc.Tag = new DockControlData(editorView, size, factoryGuid, stInstanceData, GetOpenViewReason());
								dc.AllowClose = true;
								dc.AllowCollapse = false;
								// Editor documents may only be tabbed with other documents or
								// floated, never docked to a side.
								dc.DockingRules.AllowDockBottom = false;
								dc.DockingRules.AllowTab = true;
								dc.DockingRules.AllowDockLeft = false;
								dc.DockingRules.AllowDockRight = false;
								dc.DockingRules.AllowDockTop = false;
								dc.DockingRules.AllowFloat = true;
								// Closing disposes the document. OnDockControlRemoved then saves
								// and closes its editor.
								dc.CloseAction = DockControlCloseAction.Dispose;
								dc.DockPadding.Top = 2;
								// Editors are left out of the SandDock layout string.
								// SaveEditorViews and LoadEditorViews persist them separately.
								dc.PersistState = false;
								dc.ShowOptions = true;
								dc.TabImage = Common.GetViewSmallIcon(editorView) == null ? null : Common.GetViewSmallIcon(editorView).ToBitmap();
								dc.TabText = Common.GetViewCaption(editorView);
								dc.ToolTipText = Common.GetViewDescription(editorView, false);
								dc.Name = Common.GetViewCaption(editorView);
								MaybeCustomizedDockControlItem(ref dc);

								// A floating rectangle comes from a restored session. It is moved
								// onto a visible screen first, so a window saved on a monitor that
								// is gone does not open out of sight.
								if (floatingRect.HasValue)
								{
									bool bCorrected;
									floatingRect = AssureRectangleIsOnScreen(floatingRect.Value, out bCorrected);

									dc.OpenFloating(floatingRect.Value, WindowOpenMethod.OnScreenSelect);
								}
								else
									dc.OpenDocked(ContainerDockLocation.Center);

								// Activate raises DockControlActivated, which records this control
								// as active and puts the view into the history.
								dc.Activate();
								dc.Focus();
								FocusFirstPane(editorView);

								long nSelectionPosition;
								int nSelectionlength;
								// Restores the selection the timer tick recorded for this object.
								// Failures are ignored because the stored position may no longer
								// fit the current content.
								if (_persistentSelectionInfo.GetSelection(mos.ProjectHandle, mos.ObjectGuid, out nSelectionPosition, out nSelectionlength))
								{
									try
									{
										editorView.Select(nSelectionPosition, nSelectionlength);
									}
									catch
									{
									}
								}
							}

							if (ViewOpened != null)
								ViewOpened(this, new OpenViewEventArgs(editorView, GetOpenViewReason()));

							// Puts the view in the history here as well, which also covers
							// external editors that are never activated through a dock control.
							_viewHistory.Put(editorView);

							IMetaObjectStub4 mos4 = mos as IMetaObjectStub4;
							// An object that was only partly deserialized gets a warning panel.
							// Its tag is a fresh object that nothing else holds, so
							// RemoveInfoPanel and ExistsInfoPanel cannot match it.
							if (mos4 != null && mos4.DeserializedIncompletely)
								AddInfoPanel(editorView, Strings.WarningIncomplete, Severity.Warning, null, new Object());
							return editorView;
						}
						else
						{
							// The duplicate candidate is thrown away. The EditorViewInFront setter
							// activates the open view through ActiveView.
							if (editorView.Control != null)
								editorView.Control.Dispose();

							EditorViewInFront = openedEditorView;

							return openedEditorView;
						}
					}
				}
				else
				{
					IModalEditorViewFactory modalEditorViewFactory = editorViewFactory as IModalEditorViewFactory;
					if (modalEditorViewFactory != null)
					{
						// The dialog blocks, owned by the main form. The editor's changes are kept
						// only when the result is OK, and then the editor is closed; this path
						// always returns null.
						IModalEditorView modalEditorView = modalEditorViewFactory.Create();
						if (modalEditorView != null)
						{
							modalEditorView.Editor.SetObject(mos.ProjectHandle, mos.ObjectGuid);

							ModalViewCancelEventArgs e = new ModalViewCancelEventArgs(modalEditorView);
							if (ModalViewOpening != null)
								ModalViewOpening(this, e);

							if (!e.Cancel)
							{
								INotifyOnVisibilityChanged visibilityNotifier = modalEditorView as INotifyOnVisibilityChanged;
								if (visibilityNotifier != null)
									visibilityNotifier.EnableVisibilityChangeNotification();

								modalEditorView.Editor.Reload();
								APEnvironment.Engine.EditorManager.AddEditor(modalEditorView.Editor);

								DialogResult result = modalEditorView.Form.ShowDialog(_mainForm);

								APEnvironment.Engine.EditorManager.SaveEditor(modalEditorView.Editor, result == DialogResult.OK);
								APEnvironment.Engine.EditorManager.CloseEditor(modalEditorView.Editor);
							}
						}
					}
					else
					{
						// The external factory launches its editor itself. The manager keeps no
						// record of it.
						IExternalEditorViewFactory externalEditorViewFactory = editorViewFactory as IExternalEditorViewFactory;
						if (externalEditorViewFactory != null)
							externalEditorViewFactory.Create(mos);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// A load in progress always counts as SessionRestore. Otherwise a reason set through
		/// SetOpenViewReason applies, and UserTriggered is the default.
		/// </summary>
		private OpenViewReason GetOpenViewReason()
		{
			if (_bDuringLoadingViews)
				return OpenViewReason.SessionRestore;

			if (_explicitOpenViewReason.HasValue && _explicitOpenViewReason.HasValue)
				return _explicitOpenViewReason.Value;

			return OpenViewReason.UserTriggered;
		}

		/// <summary>
		/// The reason stays in force for every later open until ResetOpenViewReason clears it.
		/// </summary>
		public void SetOpenViewReason(OpenViewReason reason)
		{
			_explicitOpenViewReason = reason;
		}

		public void ResetOpenViewReason()
		{
			_explicitOpenViewReason = null;
		}

		/// <summary>
		/// Dock-hosted editor views come first, in the order CollectDockControlData finds them,
		/// followed by all controlled external editors. Views queued for closing are left out only
		/// on the dock-hosted side.
		/// </summary>
		public IEditorView[] GetEditorViews()
		{
			LList<IEditorView> result = new LList<IEditorView>();
			foreach (DockControlData dcd in CollectDockControlData(dcd => dcd.View is IEditorView))
				result.Add(dcd.View as IEditorView);

			foreach (IControlledExternalEditorView eec in _externalEditorViews)
				result.Add(eec);

			return result.ToArray();
		}

		public IEditorView[] GetEditorViews(IMetaObjectStub mos)
		{
			if (mos == null)
				throw new ArgumentNullException("mos");

			return GetEditorViews(mos.ProjectHandle, mos.ObjectGuid);
		}

		/// <summary>
		/// A view matches when its editor has the same project handle and object Guid. Several
		/// views on one object are all returned.
		/// </summary>
		public IEditorView[] GetEditorViews(int nProjectHandle, Guid objectGuid)
		{
			LList<IEditorView> result = new LList<IEditorView>();
			foreach (DockControlData dcd in CollectDockControlData(dcd =>
					{
						IEditorView editorView = dcd.View as IEditorView;
						return editorView != null && editorView.Editor.ProjectHandle == nProjectHandle && editorView.Editor.ObjectGuid == objectGuid;
					}))
				result.Add(dcd.View as IEditorView);

			foreach (IControlledExternalEditorView eec in _externalEditorViews)
			{
				if (eec.Editor.ProjectHandle == nProjectHandle && eec.Editor.ObjectGuid == objectGuid)
					result.Add(eec);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Non-editor views are single per factory Guid and instance data: an open match is reused,
		/// otherwise a new dockable window is created and placed at the view's default docking
		/// position. Returns null when handles run low, the factory is unknown, Create returns null
		/// or ViewOpening cancels.
		/// </summary>
		public IView OpenView(Guid factoryGuid, string stInstanceData, bool expandTemporarily)
		{
			// Look for an already opened view, i.e. it is searched in order to avoid opening
			// twice
			TD.SandDock.DockControl[] dockControls = _sandDockManager.GetDockControls();
			if (dockControls != null)
			{
				foreach (TD.SandDock.DockControl dc in dockControls)
				{
					DockControlData dockControlData = (DockControlData)dc.Tag;
					if (dockControlData != null && !(dockControlData.View is IEditorView) && dockControlData.FactoryGuid == factoryGuid && string.Equals(dockControlData.InstanceData, stInstanceData))
					{
						// A visible match is opened again. An auto-hidden one is only opened when
						// expandTemporarily is set. Either way the existing view is returned.
						if (!dc.Collapsed | expandTemporarily)
							dc.Open();

						return dockControlData.View;
					}
				}
			}

			if (!Common.AreSystemHandlesAvailable())
			{
				APEnvironment.MessageService.Information(Strings.Info_RunningLowOnResources, "Info_RunningLowOnResources");
				return null;
			}

			IViewFactory viewFactory = _mainForm.ViewFactoryManager.GetViewFactory(factoryGuid);

			if (viewFactory != null)
			{
				IView view = viewFactory.Create();
				if (view != null)
				{
					ViewCancelEventArgs e = new ViewCancelEventArgs(view);
					if (ViewOpening != null)
						ViewOpening(this, e);
					if (!e.Cancel)
					{
						INotifyOnVisibilityChanged visibilityNotifier = view as INotifyOnVisibilityChanged;
						if (visibilityNotifier != null)
							visibilityNotifier.EnableVisibilityChangeNotification();

						// The new dock control gets a fresh Guid, and the table maps that Guid to
						// the factory and instance data. SaveViews writes the table, so
						// OnResolveDockControl can recreate the view from the saved layout.
						InternalViewInfo ivi = new InternalViewInfo(factoryGuid, stInstanceData);
						Guid guid = Guid.NewGuid();
						_viewInfoTable[guid] = ivi;

                        Size size = view.Control.Size;

                        DockControl dc = new DockableWindow(_sandDockManager, view.Control, Common.GetViewCaption(view));

                        APEnvironment.DpiAdapter.AdaptDockControl(dc, ref size);

                        dc.Guid = guid;

                        dc.Tag = new DockControlData(view, size, factoryGuid, stInstanceData, GetOpenViewReason());
						dc.Name = Common.GetViewCaption(view);

						// Passing true makes InitializeDockControl place the window according to
						// the view's DefaultDockingPosition.
						InitializeDockControl(dc, size, true);

						_viewHistory.Put(view);
						return view;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Starts or restarts a blink of ten flash-timer ticks. The view does not need to be open
		/// for the entry to be stored.
		/// </summary>
		public void FlashView(IView view)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			_viewHighlightTable[view] = 10;
		}

		/// <summary>
		/// ViewClosing is raised here, and a cancel stops the close. The actual close waits in a
		/// queue that the timer tick or SaveViews drains. A queued view is already hidden from the
		/// collection methods and GetVisibility. A null view is ignored.
		/// </summary>
		public void CloseView(IView view)
		{
			if (view == null)
				return;

			if (view is IControlledExternalEditorView)
			{
				// The loop does not stop at the first match, so ViewClosing is raised once for
				// every entry equal to the view.
				for (int i = 0; i < _externalEditorViews.Count; i++)
				{
					IControlledExternalEditorView ee = _externalEditorViews[i];
					if (ee.Equals(view))
					{
						if (ViewClosing != null)
						{
							ViewCancelEventArgs viewCancelEventArgs = new ViewCancelEventArgs(ee);
							ViewClosing(this, viewCancelEventArgs);
							if (viewCancelEventArgs.Cancel)
								return;
						}
					}
				}
			}
			else if (ViewClosing != null)
			{
				// For dock-hosted views, ViewClosing is raised only when a dock control is found.
				// DoCloseView later suppresses a second ViewClosing from OnDockControlClosing.
				DockControl dc = FindDockControl(ref view);
				if (dc != null)
				{
					ViewCancelEventArgs viewCancelEventArgs = new ViewCancelEventArgs(view);
					ViewClosing(this, viewCancelEventArgs);
					if (viewCancelEventArgs.Cancel)
						return;
				}
			}

			_viewsToCloseQueue.Enqueue(view);
		}

		public void CloseAllNonDocuments()
		{
			// The controls are copied first, so closing during the loop does not change the
			// sequence being enumerated. Editors and views that default to the document area are
			// kept.
			foreach (DockControl dc in new LList<DockControl>(_sandDockManager.GetDockControls()))
			{
				DockControlData dcd = (DockControlData)dc.Tag;
				if (dcd != null && !(dcd.View is IEditorView) && dcd.View.DefaultDockingPosition != DockingPosition.Document)
					dc.Close();
			}
		}

		/// <summary>
		/// Performs a queued close. An external editor gets BeforeClose, is closed and removed, and
		/// ViewClosed is raised. A dock-hosted view gets BeforeClose and its dock control is
		/// closed, which leads to OnDockControlRemoved.
		/// </summary>
		private void DoCloseView(IView view)
		{
			if (view is IControlledExternalEditorView)
			{
				for (int i = 0; i < _externalEditorViews.Count; i++)
				{
					IControlledExternalEditorView ee = _externalEditorViews[i];
					if (ee.Equals(view))
					{
						IViewSupportsBeforeClose viewSupportsBeforeClose = ee as IViewSupportsBeforeClose;
						if (viewSupportsBeforeClose != null)
							viewSupportsBeforeClose.BeforeClose();
						ee.Close();
						_externalEditorViews.RemoveAt(i);
						ViewClosed(this, new ViewEventArgs(ee));
						return;
					}
				}
			}
			else
			{
				DockControl dc = FindDockControl(ref view);
				if (dc != null)
				{
					// seting _doNotRaiseViewClosingForView just in case true...
					IView viewToIgnore = _doNotRaiseViewClosingForView;
					try
					{
						// Marks this view so OnDockControlClosing does not raise ViewClosing a
						// second time. The previous value is restored in finally, so a nested
						// close keeps its own marker.
						_doNotRaiseViewClosingForView = view;
						(view as IViewSupportsBeforeClose)?.BeforeClose();
						dc.Close();
					}
					finally
					{
						_doNotRaiseViewClosingForView = viewToIgnore;
					}
				}
			}
		}

		/// <summary>
		/// frontIndex is the position of Common.EditorLikeViewInFront in the collected list, or -1
		/// when that view is not among them.
		/// </summary>
		private IList<DockControlData> CollectEditorLikeDockControlData(out int frontIndex)
		{
			LList<DockControlData> editorLikeDockControlData = new LList<DockControlData>(CollectDockControlData(dcd => Common.IsEditorLikeView(dcd.View)));
			frontIndex = -1;
			for (int i = 0; i < editorLikeDockControlData.Count; i++)
            {
				if (editorLikeDockControlData[i].View == Common.EditorLikeViewInFront)
				{
					frontIndex = i;
					break;
				}
			}
			return editorLikeDockControlData;
		}

		/// <summary>
		/// Works in two passes. The dock containers' layout trees give visual order, then the
		/// manager's flat list adds any tagged control not collected yet. Views queued for closing
		/// are left out of both passes.
		/// </summary>
		private IList<DockControlData> CollectDockControlData(Predicate<DockControlData> predicate)
		{
			LList<DockControlData> result = new LList<DockControlData>();

			TD.SandDock.DockContainer[] dockContainers = _sandDockManager.GetDockContainers();
			if (dockContainers != null)
			{
				foreach (TD.SandDock.DockContainer dockContainer in dockContainers)
					CollectDockControlData(dcd => !_viewsToCloseQueue.Contains(dcd.View) && predicate(dcd), dockContainer.LayoutSystem, result);
			}

			DockControl[] dockControls = _sandDockManager.GetDockControls();
			if (dockControls != null)
			{
				foreach (DockControl dockControl in dockControls)
				{
					try
					{
						DockControlData dockControlData = dockControl.Tag as DockControlData;
						if (dockControlData != null && !result.Contains(dockControlData) && !_viewsToCloseQueue.Contains(dockControlData.View) && predicate(dockControlData))
							result.Add(dockControlData);
					}
					catch (KeyNotFoundException)
					{
						// to be sure we don't crash during shutdown if something fails after a (tirggered) SaveViews...
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Split nodes recurse into their children. Control nodes contribute each tagged control in
		/// tab order. Other layout node types add nothing.
		/// </summary>
		private static void CollectDockControlData(Predicate<DockControlData> predicate, LayoutSystemBase layoutSystem, IList<DockControlData> result)
		{
			if (layoutSystem is SplitLayoutSystem)
			{
				SplitLayoutSystem splitLayoutSystem = layoutSystem as SplitLayoutSystem;
				if (splitLayoutSystem.LayoutSystems != null)
				{
					foreach (LayoutSystemBase childLayoutSystem in splitLayoutSystem.LayoutSystems)
						CollectDockControlData(predicate, childLayoutSystem, result);
				}
			}
			else if (layoutSystem is ControlLayoutSystem)
			{
				ControlLayoutSystem controlLayoutSystem = layoutSystem as ControlLayoutSystem;
				if (controlLayoutSystem.Controls != null)
				{
					foreach (DockControl dockControl in controlLayoutSystem.Controls)
					{

						DockControlData dockControlData = dockControl.Tag as DockControlData;
						if (dockControlData != null && predicate(dockControlData))
							result.Add(dockControlData);
					}
				}
			}
		}

		/// <summary>
		/// All tagged views, followed by all controlled external editors.
		/// </summary>
		public IView[] GetViews()
		{
			LList<IView> result = new LList<IView>();
			foreach (DockControlData dcd in CollectDockControlData(dcd => true))
				result.Add(dcd.View);

			foreach (IControlledExternalEditorView eec in _externalEditorViews)
				result.Add(eec);

			return result.ToArray();
		}

		/// <summary>
		/// Only dock-hosted views are matched, so external editors never appear in this result.
		/// </summary>
		public IView[] GetViews(Guid factoryGuid)
		{
			LList<IView> result = new LList<IView>();
			foreach (DockControlData dcd in CollectDockControlData(dcd => dcd.FactoryGuid == factoryGuid))
				result.Add(dcd.View);

			return result.ToArray();
		}

		/// <summary>
		/// Taken from _activeDockControl, which OnDockControlActivated sets and
		/// OnDockControlRemoved clears. External editors are never reported as active here.
		/// </summary>
		public IView ActiveView
		{
			get
			{
				if (_activeDockControl != null)
				{
					DockControlData data = (DockControlData)_activeDockControl.Tag;
					if (data != null)
						return data.View;
				}
				return null;
			}
			// Null values and views without a dock control are ignored. The match uses the view's
			// Equals. Activate raises DockControlActivated, which updates the history and the
			// active control.
			set
			{
				if (value == null)
					return;

				TD.SandDock.DockControl[] dockControls = _sandDockManager.GetDockControls();
				if (dockControls != null)
				{
					foreach (TD.SandDock.DockControl dc in dockControls)
					{
						DockControlData dockControlData = (DockControlData)dc.Tag;
						if (dockControlData != null && dockControlData.View.Equals(value))
						{
							dc.Focus();
							dc.Activate();
							dc.Focus();
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Prefers the active editor. If the active view is a non-editor reported in the document
		/// situation, there is no front editor. Otherwise it falls back to the most recent editor
		/// in the history, or null when the history holds none.
		/// </summary>
		public IEditorView EditorViewInFront
		{
			get
			{
				IView activeView = ActiveView;
				IEditorView activeEditorView = activeView as IEditorView;
				if (activeEditorView != null)
					return activeEditorView;

				if (activeView != null)
				{
					IViewInfo2 activeViewInfo = GetViewInfo(activeView) as IViewInfo2;

					// if the current active view is explicitly docked, we do not want to use one of our recently editor views
					if (activeViewInfo != null && activeViewInfo.DockSituation == PELTELOR.ElreVia.Core.Views.DockSituation.Document)
						return null;
				}

				foreach (IView view in _viewHistory)
				{
					IEditorView editorView = view as IEditorView;
					if (editorView != null)
						return editorView;
				}

				return null;
			}
			set
			{
				ActiveView = value;
			}
		}

		/// <summary>
		/// Like EditorViewInFront, but a non-editor view in the document situation also qualifies,
		/// both when it is active and when it comes up in the history.
		/// </summary>
		public IView ViewInFront
		{
			get
			{
				IView activeView = ActiveView;
				IEditorView activeEditorView = activeView as IEditorView;
				if (activeEditorView != null)
					return activeEditorView;

				if (activeView != null)
				{
					IViewInfo2 activeViewInfo = GetViewInfo(activeView) as IViewInfo2;

					// if the current active view is explicitly docked, we do not want to use one of our recently editor views
					if (activeViewInfo != null && activeViewInfo.DockSituation == PELTELOR.ElreVia.Core.Views.DockSituation.Document)
						return activeView;
				}

				// The history is walked from its start, and the first view that is an editor or
				// sits in the document situation wins.
				foreach (IView view in _viewHistory)
				{
					IEditorView editorView = view as IEditorView;
					if (editorView != null)
						return editorView;

					IViewInfo2 viewInfo = GetViewInfo(view) as IViewInfo2;

					// if we only want the "EditorViewInFront" we do not want to use this as well
					if (viewInfo != null && viewInfo.DockSituation == PELTELOR.ElreVia.Core.Views.DockSituation.Document)
						return view;
				}

				return null;
			}
			set
			{
				ActiveView = value;
			}
		}

		/// <summary>
		/// Exposes the live history object itself, not a copy.
		/// </summary>
		public IEnumerable<IView> ViewHistory
		{
			get
			{
				return _viewHistory;
			}
		}

		public void UpdateCaption(IView view)
		{
			UpdateCaption(view, true);
		}
		#endregion

		/// <summary>
		/// Refreshes the tab text, window text, tooltip and, when requested, the tab icon. During a
		/// lengthy operation the request is queued and replayed by the delayed timer. A view
		/// without a dock control is ignored. A null view throws, and any error while updating is
		/// swallowed.
		/// </summary>
		private void UpdateCaption(IView view, bool bUpdateIcon)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			if (APEnvironment.Engine.LengthyOperationIsActive)
			{
				_viewsToUpdate.Enqueue(System.Tuple.Create<IView, bool>(view, bUpdateIcon));
				_timerDelayedUpdates.Start();
				return;
			}

			DockControl dockControl = FindDockControl(ref view);
			if (dockControl == null)
				return;

			try
			{
				if (bUpdateIcon)
				{
					Icon smallIcon = Common.GetViewSmallIcon(view);
					Image bmp = null;
					if (smallIcon != null)
						bmp = smallIcon.ToBitmap();
					dockControl.TabImage = bmp;
				}

				String strViewCaption = Common.GetViewCaption(view);
				// Properties are assigned only when the value differs. The window Text is kept
				// equal to the tab text.
				if (strViewCaption != dockControl.TabText)
					dockControl.TabText = strViewCaption;
				if (dockControl.Text != dockControl.TabText)
					dockControl.Text = dockControl.TabText;
				String strToolTipText = Common.GetViewDescription(view, false);
				if (dockControl.ToolTipText != strToolTipText)
					dockControl.ToolTipText = strToolTipText;
			}
			catch
			{ }
		}

		/// <summary>
		/// Finds every registered factory that accepts the object's type and embedded types, except
		/// properties editors. Registered selectors may then reorder, add or remove entries. No
		/// candidate gives Guid.Empty. A single candidate becomes the default and is returned.
		/// Several candidates open a dialog.
		/// </summary>
		public Guid SelectEditorViewFactory(IMetaObjectStub mos)
		{
			if (mos == null)
				throw new ArgumentNullException("mos");

			Type objectType = mos.ObjectType;
			Type[] embeddedObjectTypes = mos.EmbeddedObjectTypes;

			LList<Guid> editorViewFactories = new LList<Guid>();
			foreach (Guid editorViewFactoryGuid in _mainForm.ViewFactoryManager.EditorViewFactories)
			{
				IEditorViewFactory factory = _mainForm.ViewFactoryManager.GetEditorViewFactory(editorViewFactoryGuid);
				System.Diagnostics.Debug.Assert(factory != null);
				if (factory.AcceptsObjectType(objectType, embeddedObjectTypes) && !(factory is IPropertiesEditorViewFactory))
					editorViewFactories.Add(editorViewFactoryGuid);
			}

			// allow other components to insert/sort/delete factories for the closed object
			foreach (ICustomizedEditorViewFactorySelector selector in APEnvironment.CustomizedEditorViewFactorySelectors)
				selector.EditEditorViewFactoryList(editorViewFactories, objectType, embeddedObjectTypes);

			switch (editorViewFactories.Count)
			{
				case 0:
					return Guid.Empty;

				case 1:
					// With only one candidate, it is stored as the default editor for this type
					// combination without asking the user.
					APEnvironment.Engine.Frame.ViewFactoryManager.SetDefaultEditorViewFactory(objectType, embeddedObjectTypes, editorViewFactories[0]);
					return editorViewFactories[0];

				default:
					EditWithDialog editWithDialog = new EditWithDialog();

					string strFullName = APEnvironment.ObjectMgr.GetFullName(mos.ProjectHandle, mos.ObjectGuid);
					editWithDialog.Initialize(strFullName, editorViewFactories, Guid.Empty);

					// Cancelling the dialog returns Guid.Empty. Confirming with no selection shows
					// the NoSuitableView error and also returns Guid.Empty.
					if (editWithDialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
					{
						if (editWithDialog.SelectedFactory == Guid.Empty)
						{
							string strNoSuitableView = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoSuitableView");
							APEnvironment.MessageService.Error(strNoSuitableView, "NoSuitableView");
							return Guid.Empty;
						}

						// The choice is stored as the default only when the user ticked that
						// option.
						if (editWithDialog.UseAsDefaultFactory && editWithDialog.SelectedFactory != Guid.Empty)
							APEnvironment.Engine.Frame.ViewFactoryManager.SetDefaultEditorViewFactory(objectType, embeddedObjectTypes, editWithDialog.SelectedFactory);
						return editWithDialog.SelectedFactory;
					}

					return Guid.Empty;
			}
		}

		/// <summary>
		/// Cycles forward through editor-like views in collection order and wraps around. For
		/// example, with three views and the front one at index 2, (2 + 1) % 3 gives 0. With no
		/// front view, the first is chosen.
		/// </summary>
		public void NextEditorView()
		{
			int nFrontIndex;
			IList<DockControlData> editorLikeDockControlData = CollectEditorLikeDockControlData(out nFrontIndex);

			if (editorLikeDockControlData.Count > 0)
			{
				if (nFrontIndex < 0)
					nFrontIndex = 0;
				else
					nFrontIndex = (nFrontIndex + 1) % editorLikeDockControlData.Count;

				ActiveView = editorLikeDockControlData[nFrontIndex].View;
			}
		}

		/// <summary>
		/// Cycles backward and wraps around. Adding Count keeps the left operand non-negative:
		/// front index 0 of 3 gives (0 + 3 - 1) % 3 = 2. With no front view, the last is chosen.
		/// </summary>
		public void PreviousEditorView()
		{
			int nFrontIndex;
			IList<DockControlData> editorLikeDockControlData = CollectEditorLikeDockControlData(out nFrontIndex);

			if (editorLikeDockControlData.Count > 0)
			{
				if (nFrontIndex < 0)
					nFrontIndex = editorLikeDockControlData.Count - 1;
				else
					nFrontIndex = (nFrontIndex + editorLikeDockControlData.Count - 1) % editorLikeDockControlData.Count;

				ActiveView = editorLikeDockControlData[nFrontIndex].View;
			}
		}

		/// <summary>
		/// Moves focus to the pane after the one that contains focus, wrapping around. With two
		/// panes and focus in pane 1, pane 0 gets focus. Nothing happens when no pane has focus.
		/// </summary>
		public void NextPane()
		{
			IView view = ActiveView;
			Control[] panes = view == null ? null : view.Panes;
			if (panes != null)
			{
				int nFocusedPane = -1;
				for (int i = 0; i < panes.Length; i++)
					if (panes[i].ContainsFocus)
					{
						nFocusedPane = (i + 1) % panes.Length;
						break;
					}

				if (nFocusedPane >= 0)
					panes[nFocusedPane].Focus();
			}
		}

		/// <summary>
		/// Mirror of NextPane: from pane 0 it wraps to the last pane, otherwise it goes to the
		/// previous one.
		/// </summary>
		public void PreviousPane()
		{
			IView view = ActiveView;
			Control[] panes = view == null ? null : view.Panes;
			if (panes != null)
			{
				int nFocusedPane = -1;
				for (int i = 0; i < panes.Length; i++)
					if (panes[i].ContainsFocus)
					{
						nFocusedPane = i == 0 ? panes.Length - 1 : i - 1;
						break;
					}

				if (nFocusedPane >= 0)
					panes[nFocusedPane].Focus();
			}
		}

		#region ISplittingTabbedViewManager Members

		/// <summary>
		/// A new group needs at least two tabs in the active document group, so that one can move
		/// out while the other stays.
		/// </summary>
		public bool CanNewHorizontalTabGroup
		{
			get
			{
				return _sandDockManager.ActiveTabbedDocument != null && _sandDockManager.ActiveTabbedDocument.LayoutSystem.Controls.Count > 1;
			}
		}

		public bool CanNewVerticalTabGroup
		{
			get
			{
				return _sandDockManager.ActiveTabbedDocument != null && _sandDockManager.ActiveTabbedDocument.LayoutSystem.Controls.Count > 1;
			}
		}

		/// <summary>
		/// Only dockable windows qualify; tabbed documents are excluded. The window must be docked
		/// and not auto-hidden.
		/// </summary>
		public bool CanFloat
		{
			get
			{
				// a document window can not be undocked
				return _activeDockControl is DockableWindow && _activeDockControl.DockSituation == DockSituation.Docked && _activeDockControl.Collapsed == false;
			}
		}

		public bool CanDock
		{
			get
			{
				return _activeDockControl is DockableWindow && _activeDockControl.DockSituation == DockSituation.Floating;
			}
		}

		public bool CanAutoHide
		{
			get
			{
				return _activeDockControl is DockableWindow && _activeDockControl.DockSituation == DockSituation.Docked;
			}
		}

		public bool IsAutoHidden
		{
			get
			{
				return _activeDockControl is DockableWindow && _activeDockControl.Collapsed == true;
			}
		}

		/// <summary>
		/// A horizontal tab group splits the active document to the right; a vertical one splits it
		/// to the bottom.
		/// </summary>
		public void NewHorizontalTabGroup()
		{
			_sandDockManager.ActiveTabbedDocument.Split(DockSide.Right);
		}

		public void NewVerticalTabGroup()
		{
			_sandDockManager.ActiveTabbedDocument.Split(DockSide.Bottom);
		}

		public void Float()
		{
			if (_activeDockControl != null)
				_activeDockControl.OpenFloating();
		}

		public void Dock()
		{
			if (_activeDockControl != null)
				_activeDockControl.OpenDocked(WindowOpenMethod.OnScreenActivate);
		}

		/// <summary>
		/// Toggles auto-hide on the active control, so calling it twice restores the previous
		/// state.
		/// </summary>
		public void AutoHide()
		{
			if (_activeDockControl != null)
			{
				_activeDockControl.Collapsed = !_activeDockControl.Collapsed;
			}
		}
		#endregion

		#region IPersistentViewManager Members

		/// <summary>
		/// Suspends layout and sets the loading flag, which marks opened views as SessionRestore
		/// and holds back visibility updates. It then refills the view table and either reconciles
		/// the open tool windows or applies the stored layout. After that it refills the history,
		/// fixes offscreen floaters and processes the startup configuration. On any failure the
		/// table is cleared and all tool windows are closed. Visibility is recomputed once at the
		/// end.
		/// </summary>
		public void LoadViews(string viewInfoTable, string dockingManager, bool retainCurrentViewPositions, bool evaluateViewStartupConfiguration)
		{
			try
			{
				_mainForm.SuspendLayout();
				_bDuringLoadingViews = true;

				_viewInfoTable.Clear();
				FillViewInfoTable(viewInfoTable);

				// Keeping the current positions reconciles the open windows with the table.
				// Otherwise the tool windows are closed and the saved SandDock layout is applied,
				// with floating editors carried across.
				if (retainCurrentViewPositions)
					UpdateLayout();
				else
				{
					CloseAllNonDocuments();
					HandleFloatingViews(dockingManager);
				}

				// Fill view history table
				foreach (DockControl dc in _sandDockManager.GetDockControls())
				{
					DockControlData dockControlData = dc.Tag as DockControlData;
					if (dockControlData != null)
						_viewHistory.Put(dockControlData.View);

					// we didn't do floating windows not remember the monitor they have been on previously
					if (dc.DockSituation == DockSituation.Floating)
					{
						Rectangle rect = new Rectangle(dc.FloatingLocation, dc.FloatingSize);
						bool bCorrected;
						rect = AssureRectangleIsOnScreen(rect, out bCorrected);
						if (bCorrected)
							dc.OpenFloating(rect, WindowOpenMethod.OnScreenSelect);
					}
				}

				// handle ViewStartupConfiguration entries (implicitly merging them to OpenViewsInNextSession)
				if (evaluateViewStartupConfiguration)
				{
					ViewStartupConfiguration vsc = _mainForm.LoadViewStartupConfiguration(null) as ViewStartupConfiguration;
					if (vsc != null)
						vsc.HandleViewsToOpenInNextSession();
					_mainForm.SaveViewStartupConfiguration(null, vsc); // safe back to have no dupplicate entries
				}
			}
			catch
			{
				_viewInfoTable.Clear();
				CloseAllNonDocuments();
			}
			finally
			{
				_bDuringLoadingViews = false;
				UpdateVisibilityFlags();
				_mainForm.ResumeLayout();
			}
		}
		/// <summary>
		/// Loads from the options with the stored layout replacing the current one, and processes
		/// the startup configuration.
		/// </summary>
		public void LoadViews()
		{
			string viewInfoTable = OptionsHelper.ViewInfoTable;
			string dockingManager = OptionsHelper.DockingManager3;
			// backward compatibility: fall back to the layouts stored by earlier versions
			if (string.IsNullOrEmpty(dockingManager))
				dockingManager = OptionsHelper.DockingManager2;
			if (string.IsNullOrEmpty(dockingManager))
				dockingManager = OptionsHelper.DockingManager;

			LoadViews(viewInfoTable, dockingManager, false, true);
		}

		/// <summary>
		/// Parses the XML that SaveViews writes. External resources are not resolved while parsing.
		/// A missing or unreadable LastDockSituation defaults to Docked. A missing Id or
		/// ViewFactoryGuid element, or a malformed Guid, throws, and LoadViews then clears the
		/// table.
		/// </summary>
		private void FillViewInfoTable(string viewInfoTable)
		{
			if (string.IsNullOrEmpty(viewInfoTable))
				return;

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(viewInfoTable);
			foreach (XmlElement viewElement in xmlDocument.DocumentElement.GetElementsByTagName("View"))
			{
				Guid id = new Guid(viewElement["Id"].InnerText);
				Guid factoryGuid = new Guid(viewElement["ViewFactoryGuid"].InnerText);
				string instanceData = null;
				if (viewElement["InstanceData"] != null)
					instanceData = viewElement["InstanceData"].InnerText;

				DockSituation lastDockSituation;
				if (viewElement["LastDockSituation"] == null || !Enum.TryParse(viewElement["LastDockSituation"].InnerText, out lastDockSituation))
					lastDockSituation = DockSituation.Docked;

				_viewInfoTable[id] = new InternalViewInfo(factoryGuid, instanceData);
				_viewInfoTable[id].LastDockSituation = lastDockSituation;
			}
		}

		/// <summary>
		/// Closes each open tool window whose Guid has no table entry or whose last situation was
		/// None. It then opens a view for every table entry that has no dock control yet. Editors
		/// and document-area views are never closed here.
		/// </summary>
		private void UpdateLayout()
		{
			LList<DockControl> dockControls = new LList<DockControl>(_sandDockManager.GetDockControls());
			LHashSet<Guid> existingGuids = new LHashSet<Guid>();
			foreach (DockControl dc in dockControls)
			{
				InternalViewInfo ivi;
				_viewInfoTable.TryGetValue(dc.Guid, out ivi);
				DockControlData dockControlData = (DockControlData)dc.Tag;
				if (dockControlData != null && !(dockControlData.View is IEditorView) && dockControlData.View.DefaultDockingPosition != DockingPosition.Document)
				{
					if (ivi == null || ivi.LastDockSituation == DockSituation.None)
						dc.Close();
				}
				existingGuids.Add(dc.Guid);
			}

			// open the views of the table which are not open yet
			int index = 0;
			// OpenView adds a fresh Guid entry whenever it creates a view, so the table grows
			// during this walk. Indexing tolerates that. When a new entry comes up, OpenView finds
			// the already open view by factory and instance data and adds nothing, so the loop
			// ends.
			while (index < _viewInfoTable.Count)
			{
				KeyValuePair<Guid, InternalViewInfo> item = _viewInfoTable.ElementAt(index++);
				if (!existingGuids.Contains(item.Key))
				{
					OpenView(item.Value.FactoryGuid, item.Value.InstanceData, false);
					// When the entry's OccViewWasCollapsed flag is set, AutoHide toggles auto-hide
					// on the active dock control.
					if (item.Value.OccViewWasCollapsed)
						AutoHide();
				}
			}
		}

		private void HandleFloatingViews(string dockingManager)
		{
			// remember the floating editor views, since applying the layout loses them
			var floatingEditorViews = _sandDockManager.GetDockControls()
				.Where(dc => dc.DockSituation == DockSituation.Floating)
				.Select(dc =>
				{
					// Only floating editor views are captured. Every other floating control maps
					// to null and is filtered out below.
					DockControlData dockControlData = dc.Tag as DockControlData;
					IEditorView editorView = dockControlData != null ? dockControlData.View as IEditorView : null;
					if (editorView == null)
						return null;

					return new
					{
						ProjectHandle = editorView.Editor.ProjectHandle,
						ObjectGuid = editorView.Editor.ObjectGuid,
						EditorFactoryGuid = dockControlData.FactoryGuid,
						InstanceData = dockControlData.InstanceData,
						FloatingRect = new Rectangle(dc.FloatingLocation, dc.FloatingSize)
					};
				})
				.Where(tuple => tuple != null)
				.ToList();

			// Applies the stored layout string. OnResolveDockControl recreates tool windows by
			// Guid during this call.
			_sandDockManager.SetLayout(dockingManager);

			foreach (var floatingEditorView in floatingEditorViews)
			{
				try
				{
					IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(floatingEditorView.ProjectHandle, floatingEditorView.ObjectGuid);
					// Each editor is reopened floating at its old rectangle; OpenEditorView moves
					// that rectangle onto a screen. If the editor survived the layout change,
					// OpenEditorView brings the existing view to front instead. A failure for one
					// editor does not stop the others.
					OpenEditorView(mos, floatingEditorView.EditorFactoryGuid, floatingEditorView.InstanceData, floatingEditorView.FloatingRect);
				}
				catch { }
			}
		}

		/// <summary>
		/// A rectangle that touches any screen, even partly, is returned unchanged. Otherwise each
		/// axis is pushed onto the primary screen and the size is kept. With a primary screen 1920
		/// wide and X = 2500, W = 800, X becomes 1120. X = -900, W = 800 has Right = -100, so X
		/// becomes 0. hasBeenCorrected is true whenever no screen intersected, even if no
		/// coordinate changed.
		/// </summary>
		private static Rectangle AssureRectangleIsOnScreen(Rectangle rect, out bool hasBeenCorrected)
		{
			foreach (Screen screen in Screen.AllScreens)
			{
				if (rect.IntersectsWith(screen.Bounds))
				{
					hasBeenCorrected = false;
					return rect;
				}
			}

			// move the rectangle onto the primary screen
			Rectangle correctedRect = rect;
			if (correctedRect.X > Screen.PrimaryScreen.Bounds.Right)
				correctedRect.X = Screen.PrimaryScreen.Bounds.Right - correctedRect.Width;
			if (correctedRect.Right < Screen.PrimaryScreen.Bounds.X)
				correctedRect.X = Screen.PrimaryScreen.Bounds.X;
			if (correctedRect.Y > Screen.PrimaryScreen.Bounds.Bottom)
				correctedRect.Y = Screen.PrimaryScreen.Bounds.Bottom - correctedRect.Height;
			if (correctedRect.Bottom < Screen.PrimaryScreen.Bounds.Y)
				correctedRect.Y = Screen.PrimaryScreen.Bounds.Y;

			hasBeenCorrected = true;
			return correctedRect;
		}

		/// <summary>
		/// Puts every open window back at its view's default position: it records the open
		/// controls, closes the tool windows and then reopens each one that still exists.
		/// </summary>
		public void ResetWindowLayout()
		{
			// remember all open windows, then close those with a default docking position other than document
			LList<DockControl> dockControls = new LList<DockControl>();
			foreach (DockControl dc in _sandDockManager.GetDockControls())
			{
				if (dc.DockSituation != DockSituation.None)
					dockControls.Add(dc);
			}

			CloseAllNonDocuments();

			// now re-open all other views:
			foreach (DockControl dc in dockControls)
			{
				// A control whose close action is Dispose was destroyed by CloseAllNonDocuments
				// and cannot be reopened.
				if (dc.IsDisposed)
					continue;

				DockControlData dockControlData = dc.Tag as DockControlData;
				if (dockControlData != null)
				{
					bool bCollapseByDefault = false;
					IView2 view2 = dockControlData.View as IView2;
					if (view2 != null && view2.CollapseByDefault)
						bCollapseByDefault = true;

					try
					{
						DockingPosition dockingPosition = dockControlData.View.DefaultDockingPosition;
						bool bOpenInNewDockControlByDefault =
							(dockingPosition & DockingPosition.OpenInNewDockControlByDefault) == DockingPosition.OpenInNewDockControlByDefault;
						// The flag is removed so the switch matches plain positions. A value with
						// more than one position bit still set falls into the floating default.
						dockingPosition &= ~DockingPosition.OpenInNewDockControlByDefault;
						switch (dockingPosition)
						{
							case DockingPosition.BottomDocked:
								{
									OpenAtFeasibleLocation(dc, ContainerDockLocation.Bottom, bCollapseByDefault, bOpenInNewDockControlByDefault);
									break;
								}

							case DockingPosition.LeftDocked:
								{
									OpenAtFeasibleLocation(dc, ContainerDockLocation.Left, bCollapseByDefault, bOpenInNewDockControlByDefault);
									break;
								}

							case DockingPosition.RightDocked:
								{
									OpenAtFeasibleLocation(dc, ContainerDockLocation.Right, bCollapseByDefault, bOpenInNewDockControlByDefault);
									break;
								}

							case DockingPosition.TopDocked:
								{
									OpenAtFeasibleLocation(dc, ContainerDockLocation.Top, bCollapseByDefault, bOpenInNewDockControlByDefault);
									break;
								}

							case DockingPosition.Document:
								{
									OpenAtFeasibleLocation(dc, ContainerDockLocation.Center, false, bOpenInNewDockControlByDefault);
									// activate the new document
									dc.Focus();
									dc.Activate();
									dc.Focus();
									break;
								}

							default:
								{
									// The floating frame is made larger than the view's default
									// size by a 3D border on each side and a tool window caption.
									// For example, 300x200 with 2-pixel borders and a 16-pixel
									// caption gives 304x220, opened at the point (200,200).
									Size dcSize = dockControlData.DefaultSize;
									dcSize.Width = dcSize.Width + 2 * SystemInformation.Border3DSize.Width;
									dcSize.Height = dcSize.Height + 2 * SystemInformation.Border3DSize.Height + SystemInformation.ToolWindowCaptionHeight;
									dc.OpenFloating(new Rectangle(new Point(200, 200), dcSize), WindowOpenMethod.OnScreenSelect);
									break;
								}
						}
					}
					catch { }
				}
			}

			// after re-opening views, check whether some views are opened on invisible monitors
			foreach (DockControl dc in _sandDockManager.GetDockControls())
			{
				if (dc.DockSituation == DockSituation.Floating)
				{
					Rectangle dcRect = new Rectangle(dc.FloatingLocation, dc.FloatingSize);
					{
						bool bOnScreen = false;
						foreach (Screen screen in Screen.AllScreens)
						{
							if (dcRect.IntersectsWith(screen.Bounds))
							{
								bOnScreen = true;
								break;
							}
						}
						if (!bOnScreen)
						{
							try
							{
								dc.OpenFloating(new Rectangle(0, dcRect.Y, dcRect.Width, dcRect.Height), WindowOpenMethod.OnScreenSelect);
							}
							catch { }
						}
					}
				}
			}
		}

		/// <summary>
		/// Drains the close queue first so queued views do not end up in the layout. The table is
		/// rebuilt with only entries whose Guid belongs to a current dock control, each tagged with
		/// that control's situation, so a hidden window is saved as None. The Guids are written in
		/// braces ("B") format.
		/// </summary>
		public void SaveViews(out string viewInfoTable, out string dockingManager)
		{
			while (_viewsToCloseQueue.Count > 0)
				DoCloseView(_viewsToCloseQueue.Dequeue());

			dockingManager = _sandDockManager.GetLayout();

			// Update _viewTable
			LDictionary<Guid, InternalViewInfo> newViewInfoTable = new LDictionary<Guid, InternalViewInfo>();
			foreach (DockControl dc in _sandDockManager.GetDockControls())
			{
				InternalViewInfo ivi;
				_viewInfoTable.TryGetValue(dc.Guid, out ivi);
				if (ivi != null)
				{
					ivi.LastDockSituation = dc.DockSituation;
					newViewInfoTable[dc.Guid] = ivi;
				}
			}
			_viewInfoTable = newViewInfoTable;

			// Create viewInfoTable
			StringBuilder stringBuilder = new StringBuilder();
			using (StringWriter stringWriter = new StringWriter(stringBuilder))
			using (XmlTextWriter writer = new XmlTextWriter(stringWriter))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement("ViewInfoTable"); // create an element node
				foreach (KeyValuePair<Guid, InternalViewInfo> item in _viewInfoTable)
				{
					writer.WriteStartElement("View"); // create an element node
					writer.WriteElementString("Id", item.Key.ToString("B"));
					writer.WriteElementString("ViewFactoryGuid", item.Value.FactoryGuid.ToString("B"));
					if (item.Value.InstanceData != null)
						writer.WriteElementString("InstanceData", item.Value.InstanceData);
					writer.WriteElementString("LastDockSituation", item.Value.LastDockSituation.ToString());
					writer.WriteEndElement(); // Close the current element
				}
				writer.WriteEndElement(); // Close the current element
				writer.WriteEndDocument();
			}
			viewInfoTable = stringBuilder.ToString();
		}

		/// <summary>
		/// Stores under DockingManager3, which the parameterless LoadViews reads first.
		/// </summary>
		public void SaveViews()
		{
			string viewInfoTable;
			string dockingManager;

			SaveViews(out viewInfoTable, out dockingManager);
			OptionsHelper.ViewInfoTable = viewInfoTable;
			OptionsHelper.DockingManager3 = dockingManager;

		}

		/// <summary>
		/// Reopens the editors saved for the primary project. It sets the loading flag so they are
		/// marked SessionRestore, restores the selection store, respects the configured maximum,
		/// skips unknown objects and finally brings the editor that was active back to front. A
		/// failure for one editor is swallowed and the loop goes on.
		/// </summary>
		public void LoadEditorViews()
		{
			try
			{
				_bDuringLoadingViews = true;

				TabbedEditorViewConfiguration tabbedEditorViewConfiguration = ProjectOptionsHelper.TabbedEditorViewConfiguration;

				IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
				if (primaryProject != null && ProjectOptionsHelper.PersistentSelectionInfo != null)
				{
					try
					{
						_persistentSelectionInfo.Load(ProjectOptionsHelper.PersistentSelectionInfo, primaryProject.Handle);
					}
					catch
					{
						// discard any invalid data... no further error hanlding
					}
				}

				if (tabbedEditorViewConfiguration != null && primaryProject != null)
				{
					PersistentEditorView[] editorViewsToRestore = tabbedEditorViewConfiguration.EditorViews;
					Debug.Assert(editorViewsToRestore != null);

					// store the active editor view in between and mark it active more finally...
					IEditorView eviewWithFocus = null;

					// check whether the size of opened editor views is limited by OEM
					int maxnumberEditorViews = -1;
					try
					{
						if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "MaxNumberOfOpenedEditorViews"))
						{
							maxnumberEditorViews = APEnvironment.Engine.OEMCustomization.GetIntValue("Frame", "MaxNumberOfOpenedEditorViews");
						}
					}
					catch
					{
						// no handling
					}

					foreach (PersistentEditorView eviewToRestore in editorViewsToRestore)
					{
						try
						{
							// check whether maximum number of cahnged editor views is reached
							if (maxnumberEditorViews > 0 && GetEditorViews().Length >= maxnumberEditorViews)
								break;

							IMetaObjectStub eviewMos = APEnvironment.ObjectMgr.GetMetaObjectStub(primaryProject.Handle, eviewToRestore.ObjectGuid);
							Debug.Assert(eviewMos != null);

							// ignore unknown objects
							if (!typeof(IUnknownObject).IsAssignableFrom(eviewMos.ObjectType))
							{
								Rectangle? floatingRect = null;
								// A zero width or height means the editor was docked when saved,
								// so it reopens as a tabbed document.
								if (eviewToRestore.FloatingSizeWidth != 0 && eviewToRestore.FloatingSizeHeight != 0)
									floatingRect = new Rectangle(eviewToRestore.FloatingLocationX, eviewToRestore.FloatingLocationY, eviewToRestore.FloatingSizeWidth, eviewToRestore.FloatingSizeHeight);

								IEditorView eview = OpenEditorView(eviewMos, eviewToRestore.FactoryGuid, null, floatingRect);
								// If several entries are marked active, the last one opened wins.
								if (eviewToRestore.Active)
									eviewWithFocus = eview;
							}
						}
						catch { }
					}

					if (eviewWithFocus != null)
						EditorViewInFront = eviewWithFocus;
				}
			}
			finally
			{
				_bDuringLoadingViews = false;
				UpdateVisibilityFlags();
			}
		}

		/// <summary>
		/// Records each dock-hosted editor with its factory, object, selection and active flag.
		/// Floating geometry is stored only for floating editors and stays zero otherwise. External
		/// editors have no dock control and are not saved. The selection store for the primary
		/// project is saved too.
		/// </summary>
		public void SaveEditorViews()
		{
			TabbedEditorViewConfiguration tabbedEditorViewCfg = new TabbedEditorViewConfiguration();
			TD.SandDock.DockControl[] dockControls = _sandDockManager != null ? _sandDockManager.GetDockControls() : null;
			if (dockControls != null)
			{
				foreach (TD.SandDock.DockControl dc in dockControls)
				{
					DockControlData dockControlData = (DockControlData)dc.Tag;
					if (dockControlData != null)
					{
						IEditorView editorView = dockControlData.View as IEditorView;
						if (editorView != null)
						{
							PersistentEditorView pev = new PersistentEditorView();
							pev.FactoryGuid = dockControlData.FactoryGuid;
							pev.ObjectGuid = editorView.Editor.ObjectGuid;
							editorView.GetSelection(out pev.SelectionPosition, out pev.SelectionLength);
							pev.Active = this.EditorViewInFront == editorView;

							if (dc.DockSituation == DockSituation.Floating)
							{
								pev.FloatingLocationX = dc.FloatingLocation.X;
								pev.FloatingLocationY = dc.FloatingLocation.Y;
								pev.FloatingSizeWidth = dc.FloatingSize.Width;
								pev.FloatingSizeHeight = dc.FloatingSize.Height;
							}

							tabbedEditorViewCfg.AddEditorView(pev);
						}
					}
				}
			}

			ProjectOptionsHelper.TabbedEditorViewConfiguration = tabbedEditorViewCfg;

			// write file with persistent selection info
			IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
			if (primaryProject != null)
				ProjectOptionsHelper.PersistentSelectionInfo = _persistentSelectionInfo.Save(primaryProject.Handle);
		}
		#endregion

		#region IViewManager Events
		public event ViewCancelEventHandler ViewOpening;
		public event ViewEventHandler ViewOpened;
		public event ViewCancelEventHandler ViewClosing;
		public event ViewEventHandler ViewClosed;
		public event ModalViewCancelEventHandler ModalViewOpening;
		public event EventHandler ActiveViewChanged;
		#endregion

		#region Implementation


		/// <summary>
		/// Sets the tab visuals and close action, places the window when bOpen is true, then
		/// derives the docking rules. ICloseViewOnClose views are disposed on close; others are
		/// only hidden, so OpenView can find and reopen them. OnResolveDockControl passes false
		/// because the layout being applied positions the control.
		/// </summary>
		private void InitializeDockControl(DockControl dc, Size size, bool bOpen)
		{
			Debug.Assert(dc != null);

			DockControlData dcData = (DockControlData)dc.Tag;
			Debug.Assert(dcData != null);

			dc.TabImage = Common.GetViewSmallIcon(dcData.View) == null ? null :Common.GetViewSmallIcon(dcData.View).ToBitmap();
			dc.TabText = Common.GetViewCaption(dcData.View);
			dc.ToolTipText = Common.GetViewDescription(dcData.View, false);
			dc.CloseAction = dcData.View is ICloseViewOnClose ?
				DockControlCloseAction.Dispose : DockControlCloseAction.HideOnly;

			bool bCollapseByDefault = false;
			IView2 view2 = dcData.View as IView2;
			if (view2 != null && view2.CollapseByDefault)
				bCollapseByDefault = true;

			DockingPosition dockingPosition = dcData.View.DefaultDockingPosition;
			bool bOpenInNewDockControlByDefault =
				(dockingPosition & DockingPosition.OpenInNewDockControlByDefault) == DockingPosition.OpenInNewDockControlByDefault;
			dockingPosition &= ~DockingPosition.OpenInNewDockControlByDefault;
			if (bOpen)
			{
				switch (dockingPosition)
				{
					case DockingPosition.BottomDocked:
						{
							OpenAtFeasibleLocation(dc, ContainerDockLocation.Bottom, bCollapseByDefault, bOpenInNewDockControlByDefault);
						}
						break;
					case DockingPosition.LeftDocked:
						{
							OpenAtFeasibleLocation(dc, ContainerDockLocation.Left, bCollapseByDefault, bOpenInNewDockControlByDefault);
						}
						break;
					case DockingPosition.RightDocked:
						{
							OpenAtFeasibleLocation(dc, ContainerDockLocation.Right, bCollapseByDefault, bOpenInNewDockControlByDefault);
						}
						break;
					case DockingPosition.TopDocked:
						{
							OpenAtFeasibleLocation(dc, ContainerDockLocation.Top, bCollapseByDefault, bOpenInNewDockControlByDefault);
						}
						break;
					case DockingPosition.Document:
						{
							OpenAtFeasibleLocation(dc, ContainerDockLocation.Center, false, bOpenInNewDockControlByDefault);
							// activate the new document
							dc.Focus();
							dc.Activate();
							dc.Focus();
						}
						break;
					default:
						{
							// The size parameter is a copy, so growing it for the border and
							// caption does not affect the caller.
							size.Width = size.Width + 2 * SystemInformation.Border3DSize.Width;
							size.Height = size.Height + 2 * SystemInformation.Border3DSize.Height + SystemInformation.ToolWindowCaptionHeight;
							dc.OpenFloating(new Rectangle(new Point(200, 200), size), WindowOpenMethod.OnScreenSelect);
						}
						break;
				}

				if (view2 != null && view2.CollapseByDefault)
				{
					// do it after dockcontrol is set to "floating" or "placed in container". The collapsed-state is irrelevant for floating windows
					dc.Collapsed = true;
					// The flash draws attention to the tab of the view that just opened
					// auto-hidden.
					FlashView(dcData.View);
				}
			}

			// A side is allowed when the window was last fixed there, or when the view lists that
			// position as possible. For example, a view that allows only BottomDocked but was last
			// docked left may dock left or bottom, but not right, top, tabbed or floating.
			bool bLastDockToLeft =
				dc.MetaData.LastFixedDockSituation == DockSituation.Docked &&
				dc.MetaData.LastFixedDockSide == ContainerDockLocation.Left;
			bool bLastDockToRight =
				dc.MetaData.LastFixedDockSituation == DockSituation.Docked &&
				dc.MetaData.LastFixedDockSide == ContainerDockLocation.Right;
			bool bLastDockToTop =
				dc.MetaData.LastFixedDockSituation == DockSituation.Docked &&
				dc.MetaData.LastFixedDockSide == ContainerDockLocation.Top;
			bool bLastDockToBottom =
				dc.MetaData.LastFixedDockSituation == DockSituation.Docked &&
				dc.MetaData.LastFixedDockSide == ContainerDockLocation.Bottom;
			bool bLastDockToCenter =
				dc.MetaData.LastFixedDockSituation == DockSituation.Docked &&
				dc.MetaData.LastFixedDockSide == ContainerDockLocation.Center;
			bool bLastDockToFloating =
				dc.MetaData.LastFixedDockSituation == DockSituation.Floating;

			if ((dcData.View.PossibleDockingPositions & DockingPosition.BottomDocked) != 0)
				bLastDockToBottom = true;
			if ((dcData.View.PossibleDockingPositions & DockingPosition.Floating) != 0)
				bLastDockToFloating = true;
			if ((dcData.View.PossibleDockingPositions & DockingPosition.LeftDocked) != 0)
				bLastDockToLeft = true;
			if ((dcData.View.PossibleDockingPositions & DockingPosition.RightDocked) != 0)
				bLastDockToRight = true;
			if ((dcData.View.PossibleDockingPositions & DockingPosition.TopDocked) != 0)
				bLastDockToTop = true;
			if ((dcData.View.PossibleDockingPositions & DockingPosition.Document) != 0)
				bLastDockToCenter = true;

			dc.AllowClose = true;
			dc.AllowCollapse = true;
			dc.DockingRules.AllowDockBottom = bLastDockToBottom;
			dc.DockingRules.AllowTab = bLastDockToCenter;
			dc.DockingRules.AllowDockLeft = bLastDockToLeft;
			dc.DockingRules.AllowDockRight = bLastDockToRight;
			dc.DockingRules.AllowDockTop = bLastDockToTop;
			dc.DockingRules.AllowFloat = bLastDockToFloating;
			dc.ShowOptions = true;
			MaybeCustomizedDockControlItem(ref dc);
		}

		/// <summary>
		/// Looks for the first open docked or document control whose container docks on the
		/// requested side. If one is found and neither collapse nor a separate control is
		/// requested, the window joins it as a tab. Otherwise it opens in its own container on that
		/// side, collapsed if asked.
		/// </summary>
		private void OpenAtFeasibleLocation(DockControl dc, ContainerDockLocation dockLocation, bool collapse, bool bOpenInNewDockControlByDefault)
		{
			DockControl feasibleDockControl = null;
			foreach (DockControl dc2 in _sandDockManager.GetDockControls())
				if (dc2.DockSituation == DockSituation.Docked ||
					dc2.DockSituation == DockSituation.Document)
				{
					if (dc2.IsOpen && dc2.LayoutSystem != null && dc2.LayoutSystem.DockContainer != null)
					{
						bool bDockIsCompatible = false;
						switch (dockLocation)
						{
							case ContainerDockLocation.Bottom:
								bDockIsCompatible = dc2.LayoutSystem.DockContainer.Dock == DockStyle.Bottom;
								break;
							case ContainerDockLocation.Center:
								bDockIsCompatible = dc2.LayoutSystem.DockContainer.Dock == DockStyle.Fill;
								break;
							case ContainerDockLocation.Left:
								bDockIsCompatible = dc2.LayoutSystem.DockContainer.Dock == DockStyle.Left;
								break;
							case ContainerDockLocation.Right:
								bDockIsCompatible = dc2.LayoutSystem.DockContainer.Dock == DockStyle.Right;
								break;
							case ContainerDockLocation.Top:
								bDockIsCompatible = dc2.LayoutSystem.DockContainer.Dock == DockStyle.Top;
								break;
						}

						if (bDockIsCompatible)
						{
							feasibleDockControl = dc2;
							break;
						}
					}
				}

			if (feasibleDockControl != null && !collapse && !bOpenInNewDockControlByDefault)
			{
				dc.OpenWith(feasibleDockControl);
			}
			else
			{
				dc.OpenDocked(dockLocation);
				if (collapse)
					dc.Collapsed = true;
			}
		}

		/// <summary>
		/// FindDockControl replaces editorView through ref when it matches only by Equals, so the
		/// returned view is the instance already open. External editors are matched by Equals in
		/// the list.
		/// </summary>
		private IEditorView FindEditorView(IEditorView editorView, out TD.SandDock.DockControl containingDockControl)
		{
			Debug.Assert(editorView != null);

			DockControl dc = FindDockControl(ref editorView);
			if (dc != null)
			{
				containingDockControl = dc;
				return editorView;
			}

			// internal lists of modal and external editor views needs to be checked as well
			containingDockControl = null;
			foreach (IControlledExternalEditorView eec in _externalEditorViews)
			{
				if (eec.Equals(editorView))
					return eec;
			}
			return null;
		}

		private void FocusFirstPane(IView view)
		{
			Debug.Assert(view != null);

			Control[] panes = view.Panes;
			if (panes != null && panes.Length > 0)
				panes[0].Focus();
		}

		/// <summary>
		/// A tick that begins while another is still running returns at once.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			if (_inTimerTick)
				return;

			_inTimerTick = true;
			try
			{
				// When activation changed since the last tick and no pane of the active view (or
				// its Control, when it has no panes) holds focus, focus is pulled back. Editors
				// re-apply their current selection; other views focus their control.
				// ActiveViewChanged is raised once per change, up to one tick after the
				// activation.
				if (_activeDockControl != _lastActiveDockControl)
				{
					if (ActiveView != null)
					{
						bool paneHasFocus = false;
						Control[] panes = ActiveView.Panes;
						if (panes == null || panes.Length == 0)
							panes = new Control[] { ActiveView.Control };
						foreach (Control pane in panes)
						{
							if (pane.ContainsFocus)
							{
								paneHasFocus = true;
								break;
							}
						}
						if (!paneHasFocus)
						{
							IEditorView ev = ActiveView as IEditorView;
							if (ev != null)
							{
								try
								{
									long nSelectionPosition;
									int nSelectionlength;
									ev.GetSelection(out nSelectionPosition, out nSelectionlength);
									ev.Select(nSelectionPosition, nSelectionlength);
								}
								catch
								{ }
							}
							else
								ActiveView.Control.Focus();
						}
					}

					UpdateVisibilityFlags();
					_lastActiveDockControl = _activeDockControl;
					if (ActiveViewChanged != null)
						ActiveViewChanged(this, EventArgs.Empty);
				}
				else
					UpdateVisibilityFlags();

				// Queued closes are carried out here, outside the event that requested them.
				while (_viewsToCloseQueue.Count > 0)
					DoCloseView(_viewsToCloseQueue.Dequeue());

				// The walk runs backwards so RemoveAt does not skip the next entry. An external
				// editor closes when QueryClose says so or, without that interface, when its
				// process is missing or has exited. Any exception while checking also counts as a
				// reason to close.
				for (int i = _externalEditorViews.Count - 1; i >= 0; i--)
				{
					IControlledExternalEditorView eec = _externalEditorViews[i];
					bool bClose = false;
					try
					{
						IControlledExternalEditorView2 eec2 = eec as IControlledExternalEditorView2;
						if (eec2 != null)
							bClose = eec2.QueryClose();
						else
							bClose = eec.Process == null || eec.Process.HasExited;
					}
					catch
					{
						bClose = true;
					}
					if (bClose)
					{
						eec.Close();
						_externalEditorViews.RemoveAt(i);
						ViewClosed(this, new ViewEventArgs(eec));
					}
				}

				// update persistent selection storage
				IEditorView eview = this.EditorViewInFront;
				if (eview != null)
				{
					try
					{
						long nSelectionPosition;
						int nSelectionlength;
						eview.GetSelection(out nSelectionPosition, out nSelectionlength);
						_persistentSelectionInfo.StoreSelection(eview.Editor.ProjectHandle, eview.Editor.ObjectGuid, nSelectionPosition, nSelectionlength);
					}
					catch
					{ }
				}

				// last check: after moving views with other apps the floating rect may be offscreen. resolve that case...
				foreach (DockControl dc in _sandDockManager.GetDockControls())
				{
					if (dc.DockSituation == DockSituation.Floating)
					{
						Rectangle rect = new Rectangle(dc.FloatingLocation, dc.FloatingSize);
						bool bCorrected;
						rect = AssureRectangleIsOnScreen(rect, out bCorrected);
						if (bCorrected)
							dc.OpenFloating(rect, WindowOpenMethod.OnScreenSelect);
					}
				}
			}
			finally
			{
				_inTimerTick = false;
			}
		}

		/// <summary>
		/// The keys are copied because entries change during the loop. The highlight is on at even
		/// counts and off at odd ones: 10 on, 9 off, down to 1 off. At 0 the entry is removed with
		/// the view left unhighlighted.
		/// </summary>
		private void OnFlashTimerTick(object sender, EventArgs e)
		{
			foreach (IView view in new LList<IView>(_viewHighlightTable.Keys))
			{
				int nTimeToHighlight;
				_viewHighlightTable.TryGetValue(view, out nTimeToHighlight);
				if (nTimeToHighlight > 0)
				{
					_viewHighlighter.HighlightView(view,nTimeToHighlight % 2 == 0);
					_viewHighlightTable[view] = nTimeToHighlight - 1;
				}
				else
				{
					_viewHighlightTable.Remove(view);
				}
			}
		}

		/// <summary>
		/// Waits while the lengthy operation continues. Once it ends, the queued updates are
		/// replayed in order and the timer is stopped.
		/// </summary>
		private void OnDelayedUpdatesTimerTick(object sender, EventArgs e)
		{
			if (APEnvironment.Engine.LengthyOperationIsActive)
				return;

			while (_viewsToUpdate.Count>0)
			{
				Tuple<IView, bool> tuple = _viewsToUpdate.Dequeue();
				UpdateCaption(tuple.Item1, tuple.Item2);
			}

			_timerDelayedUpdates.Stop();
		}

		/// <summary>
		/// Refreshes captions but not icons, for every editor in the project where the rename
		/// happened, not only the editor of the renamed object.
		/// </summary>
		private void OnObjectRenamed(object sender, ObjectRenamedEventArgs e)
		{
			foreach (IEditorView eview in GetEditorViews())
			{
				if (eview.Editor.ProjectHandle == e.ProjectHandle)
					UpdateCaption(eview, false);
			}
		}

		/// <summary>
		/// When focus moves from an active editor to a different view, that editor is saved with
		/// its changes kept. The new view can opt out through IDoNotSaveEditorWhenFocused, a
		/// DoNotSaveEditor function returning true, or
		/// ISaveEditorWhenFocusedConditionally.SaveEditor being false. A view without a Tag changes
		/// nothing but visibility.
		/// </summary>
		private void OnDockControlActivated(object sender, DockControlEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			DockControl dockControl = e.DockControl;
			DockControlData dockControlData = dockControl == null ? null : (DockControlData)dockControl.Tag;
			IView view = dockControlData == null ? null : dockControlData.View;
			if (view != null)
			{
				bool doNotSave = false;
				bool isDifferentView = view != this.ActiveView;

				IGenericInterfaceExtensionProvider provider = view as IGenericInterfaceExtensionProvider;
				if (provider != null && provider.IsFunctionAvailable("DoNotSaveEditor"))
				{
					// outParams will be nnone, so input params are enough
					XmlDocument inParams = new XmlDocument();
					inParams.AppendChild(inParams.CreateElement("Input"));
					// The function's result is the text of the returned document element, read as
					// an XML boolean.
					doNotSave = XmlConvert.ToBoolean(provider.CallFunction("DoNotSaveEditor", inParams).DocumentElement.InnerText);
				}

				if (!doNotSave)
				{
					ISaveEditorWhenFocusedConditionally svwc = view as ISaveEditorWhenFocusedConditionally;
					if (svwc != null)
					{
						doNotSave = svwc.SaveEditor == false;
					}
				}

				if (isDifferentView && this.ActiveView is IEditorView)
				{
					IEditorView activeEditorView = this.ActiveView as IEditorView;
					// The flag keeps an activation that happens during this save from starting a
					// second save.
					if (activeEditorView != null && !(view is IDoNotSaveEditorWhenFocused || doNotSave) && !_bInSaveEditorDueToDockControlActivated)
					{
						try
						{
							_bInSaveEditorDueToDockControlActivated = true;
							APEnvironment.Engine.EditorManager.SaveEditor(activeEditorView.Editor, true);
						}
						catch (InvalidProjectHandleException) { }
						finally
						{
							_bInSaveEditorDueToDockControlActivated = false;
						}
					}
				}

				_viewHistory.Put(view);
				_activeDockControl = dockControl;
			}

			UpdateVisibilityFlags();
		}

		/// <summary>
		/// Raises ViewOpened with the reason stored when the dock control was created. Tool windows
		/// rebuilt by OnResolveDockControl report SessionRestore this way.
		/// </summary>
		private void OnDockControlAdded(object sender, DockControlEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			DockControl dockControl = e.DockControl;
			DockControlData dockControlData = dockControl == null ? null : (DockControlData)dockControl.Tag;
			if (dockControlData != null)
			{
				if (ViewOpened != null)
					ViewOpened(this, new OpenViewEventArgs(dockControlData.View, dockControlData.Reason));
			}
		}

		/// <summary>
		/// Lets ViewClosing handlers cancel a close started by SandDock. A close driven by
		/// DoCloseView is skipped here, because CloseView already raised the event.
		/// </summary>
		private void OnDockControlClosing(object sender, DockControlClosingEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			DockControl dockControl = e.DockControl;
			DockControlData dockControlData = dockControl == null ? null : (DockControlData)dockControl.Tag;
			if (dockControlData != null)
			{
				if (ViewClosing != null)
				{
					if (object.Equals(dockControlData.View, _doNotRaiseViewClosingForView))
						return;

					ViewCancelEventArgs e2 = new ViewCancelEventArgs(dockControlData.View);
					ViewClosing(this, e2);
					if (e2.Cancel)
						e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Clears the active control if it is the one going away. An editor is saved with its
		/// changes and then closed in the EditorManager, ignoring a vanished project or object. The
		/// view leaves the history and ViewClosed is raised.
		/// </summary>
		private void OnDockControlRemoved(object sender, DockControlEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			DockControl dockControl = e.DockControl;
			DockControlData dockControlData = dockControl == null ? null : (DockControlData)dockControl.Tag;

			if (dockControl == _activeDockControl)
				_activeDockControl = null;

			if (dockControlData != null)
			{
				IEditorView editorView = dockControlData.View as IEditorView;
				if (editorView != null)
				{
					try
					{
						APEnvironment.Engine.EditorManager.SaveEditor(editorView.Editor, true);
						APEnvironment.Engine.EditorManager.CloseEditor(editorView.Editor);
					}
					catch (InvalidProjectHandleException) { }
					catch (InvalidObjectGuidException) { }
				}

				_viewHistory.Remove(dockControlData.View);

				if (ViewClosed != null)
					ViewClosed(this, new ViewEventArgs(dockControlData.View));
			}
		}

		/// <summary>
		/// Supplies a dock control for a Guid found in a layout being applied. The Guid is first
		/// looked up in the view table. If that gives no factory, the Guid itself is tried as a
		/// factory Guid and a table entry keyed by it is added. If a matching view is already open,
		/// it is reopened and no new control is handed back.
		/// </summary>
		private void OnResolveDockControl(object sender, ResolveDockControlEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			Guid factoryGuid = Guid.Empty;
			IViewFactory viewFactory = null;
			string instanceData = null;
			bool islateInitialization = false;

			InternalViewInfo ivi;
			_viewInfoTable.TryGetValue(e.Guid, out ivi);
			if (ivi != null)
			{
				factoryGuid = ivi.FactoryGuid;
				viewFactory = _mainForm.ViewFactoryManager.GetViewFactory(factoryGuid);
				instanceData = ivi.InstanceData;
				islateInitialization = false;
			}
			// Covers layouts that name a view by its factory Guid and have no table entry, as well
			// as entries whose factory is no longer registered.
			if (viewFactory == null)
			{
				factoryGuid = e.Guid;
				viewFactory = _mainForm.ViewFactoryManager.GetViewFactory(factoryGuid);
				instanceData = null;
				islateInitialization = true;
			}

			// Look for an already opened view, i.e. it would be searched in order to avoid opening
			// twice. So the associated dock control would be returned.
			DockControl[] dockControls = _sandDockManager.GetDockControls();
			if (dockControls != null)
			{
				foreach (DockControl dc in dockControls)
				{
					DockControlData dockControlData = (DockControlData)dc.Tag;
					if (dockControlData != null && !(dockControlData.View is IEditorView) && dockControlData.FactoryGuid == factoryGuid && string.Equals(dockControlData.InstanceData, instanceData))
					{
						dc.Open();
						return;
					}
				}
			}

			if (viewFactory != null)
			{
				IView view = viewFactory.Create();
				if (view != null)
				{
					INotifyOnVisibilityChanged visibilityNotifier = view as INotifyOnVisibilityChanged;
					if (visibilityNotifier != null)
						visibilityNotifier.EnableVisibilityChangeNotification();

					// Create dock control
					Size size = view.Control.Size;

                    DockControl dc = new DockableWindow(_sandDockManager, view.Control, Common.GetViewCaption(view));

                    APEnvironment.DpiAdapter.AdaptDockControl(dc, ref size);

					if (islateInitialization)
					{
						dc.Guid = e.Guid;
						_viewInfoTable[dc.Guid] = new InternalViewInfo(e.Guid, null);
					}
					else
						dc.Guid = e.Guid;

					// The factory Guid stored in the Tag is read from the factory's TypeGuid
					// attribute, not from the table.
					dc.Tag = new DockControlData(view, size, TypeGuidAttribute.FromObject(viewFactory).Guid, instanceData, OpenViewReason.SessionRestore);

					dc.Name = Common.GetViewCaption(view);

					InitializeDockControl(dc, size, false);
					e.DockControl = dc;
				}
			}
		}

		/// <summary>
		/// While a docking drag runs, the status bar shows help text and HandleLButtonUp ignores
		/// close-button releases.
		/// </summary>
		private void OnDockingStarted(object sender, EventArgs e)
		{
			_bDuringDocking = true;

			string strHelp = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "DockingHelpText");
			_mainForm.StatusFieldMgr.UpdateStandardPanel(strHelp);
		}

		private void OnDockingFinished(object sender, EventArgs e)
		{
			_mainForm.StatusFieldMgr.UpdateStandardPanel(string.Empty);

			_bDuringDocking = false;
		}

		public bool DuringDocking
		{
			get
			{
				return _bDuringDocking;
			}
		}

		/// <summary>
		/// Returns the factory, instance data and current dock situation, or null for external
		/// editors and views without a dock control. A null view throws.
		/// </summary>
		public IViewInfo GetViewInfo(IView view)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			DockControlData dcd;
			DockControl dc = FindDockControl(ref view, out dcd);
			if (dc != null)
				return new PublicViewInfo(dcd.FactoryGuid, dcd.InstanceData, dc.DockSituation);

			return null;
		}

		/// <summary>
		/// A view queued for closing already reports None. A view without a dock control, external
		/// editors included, reports None as well.
		/// </summary>
		public ViewVisibility GetVisibility(IView viewOrEditorView)
		{
			if (viewOrEditorView == null)
				throw new ArgumentNullException("viewOrEditorView");

			if (_viewsToCloseQueue.Contains(viewOrEditorView))
				return ViewVisibility.None;

			DockControlData dcd;
			FindDockControl(ref viewOrEditorView, out dcd);
			if (dcd != null)
				return dcd.Visibility;

			return ViewVisibility.None;
		}

		/// <summary>
		/// Views in a container's layout tree get Focused or NotFocused. Every other tagged control
		/// gets None. Skipped while loading; both load methods call it when they finish.
		/// </summary>
		private void UpdateVisibilityFlags()
		{
			if (_bDuringLoadingViews)
				return;

			TD.SandDock.DockContainer[] dockContainers = _sandDockManager.GetDockContainers();
			LList<DockControlData> handledControls = new LList<DockControlData>();

			if (dockContainers != null)
			{
				foreach (TD.SandDock.DockContainer dockContainer in dockContainers)
					UpdateVisibilityFlags(dockContainer.LayoutSystem, handledControls);
			}

			DockControl[] dockControls = _sandDockManager.GetDockControls();
			if (dockControls != null)
			{
				foreach (DockControl dockControl in dockControls)
				{
					DockControlData dockControlData = (DockControlData)dockControl.Tag;
					if (dockControlData != null && !handledControls.Contains(dockControlData))
						dockControlData.SetVisibility(ViewVisibility.None);
				}
			}
		}

		private void UpdateVisibilityFlags(LayoutSystemBase layoutSystem, IList<DockControlData> handledControls)
		{
			if (layoutSystem == null)
				return;

			SplitLayoutSystem splitLayoutSystem = layoutSystem as SplitLayoutSystem;
			if (splitLayoutSystem != null)
			{
				if (splitLayoutSystem.LayoutSystems != null)
				{
					foreach (LayoutSystemBase childLayoutSystem in splitLayoutSystem.LayoutSystems)
						UpdateVisibilityFlags(childLayoutSystem, handledControls);
				}
			}
			else
			{
				ControlLayoutSystem controlLayoutSystem = layoutSystem as ControlLayoutSystem;
				if (controlLayoutSystem != null)
				{
					if (controlLayoutSystem.Controls != null)
					{
						foreach (DockControl dockControl in controlLayoutSystem.Controls)
						{
							DockControlData dockControlData = dockControl.Tag as DockControlData;
							if (dockControlData != null)
							{
								handledControls.Add(dockControlData);
								// Only the selected tab of a group counts as Focused, and only
								// while the group is expanded or popped up. The selected tab of an
								// auto-hidden group stays NotFocused until it pops out.
								if (controlLayoutSystem.SelectedControl == dockControl)
								{
									if (!controlLayoutSystem.Collapsed || controlLayoutSystem.IsPoppedUp)
									{
										dockControlData.SetVisibility(ViewVisibility.Focused);
										continue;
									}
								}
								dockControlData.SetVisibility(ViewVisibility.NotFocused);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Hit-tests a 16x12 box at the right end of each document tab, centred vertically. Tab
		/// bounds (100,0,120,20) give the box (204,4,16,12). Both the click point and the box are
		/// converted to screen coordinates through the container. Returns null for any control that
		/// is not a DockContainer.
		/// </summary>
		private IView FindCloseButtonOfDocument(Control control, MouseEventArgs e)
		{
			TD.SandDock.DockContainer dc = control as TD.SandDock.DockContainer;
			if (dc != null)
			{
				Point screenPoint = dc.PointToScreen(new Point(e.X, e.Y));

				foreach (Control cc in control.Controls)
				{
					TD.SandDock.DockControl dc2 = cc as TD.SandDock.DockControl;
					if (dc2 != null && dc2.DockSituation == DockSituation.Document)
					{
						Rectangle closeButton = new Rectangle(dc2.TabBounds.X + dc2.TabBounds.Width - 16, dc2.TabBounds.Y + dc2.TabBounds.Height / 2 - 6, 16, 12);
						Rectangle closeButtonInScreenCoordinates = dc.RectangleToScreen(closeButton);
						if (closeButtonInScreenCoordinates.Contains(screenPoint))
						{
							DockControlData dcd = dc2.Tag as DockControlData;
							return dcd == null ? null : dcd.View;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Records the document whose close box was pressed and returns true so the caller treats
		/// the press as handled.
		/// </summary>
		public bool HandleLButtonDown(Control control, MouseEventArgs e)
		{
			IView viewWithPressedXButton = FindCloseButtonOfDocument(control, e);
			if (viewWithPressedXButton != null)
			{
				_viewWithPressedXButton = viewWithPressedXButton;
				return true;
			}

			_viewWithPressedXButton = null;
			return false;
		}

		/// <summary>
		/// Closes the document only when the release lands on the same document's close box as the
		/// press. Releases during a docking drag are ignored. The pressed state is cleared in every
		/// case. The close goes through CloseView, so ViewClosing and the queue apply.
		/// </summary>
		public bool HandleLButtonUp(Control control, MouseEventArgs e)
		{
			try
			{
				if (_bDuringDocking)
					return false;

				IView viewWithReleasedXButton = FindCloseButtonOfDocument(control, e);
				if (_viewWithPressedXButton != null && _viewWithPressedXButton == viewWithReleasedXButton)
				{
					CloseView(_viewWithPressedXButton);
					return true;
				}

				return false;
			}
			finally
			{
				_viewWithPressedXButton = null;
			}
		}

		/// <summary>
		/// Reports false; the setter discards its value.
		/// </summary>
		public bool ConsiderOccasionalViews
		{
			get { return false;  }
			set { }
		}

		#region IViewManager.GetFloatingRectangle

		/// <summary>
		/// The outer rectangle is the floating frame. The inner one is shifted by the border and
		/// caption derived in CalculateFloatingWindowMetrics, and sized to the view's control. A
		/// view that is not floating gives Rectangle.Empty.
		/// </summary>
		public Rectangle GetFloatingRectangle(IView view, bool inner)
		{
			DockControl dc = FindDockControl(ref view);
			if (dc != null && dc.DockSituation == DockSituation.Floating)
			{
				if (inner)
				{
					int nBorderSize;
					int nCaptionHeight;
					CalculateFloatingWindowMetrics(dc, view, out nBorderSize, out nCaptionHeight);

					Rectangle innerRect = new Rectangle(dc.FloatingLocation, dc.FloatingSize);
					innerRect.X += nBorderSize;
					innerRect.Width = view.Control.Width;
					innerRect.Y += nCaptionHeight + nBorderSize;
					innerRect.Height = view.Control.Height;
					return innerRect;
				}
				else
					return new Rectangle(dc.FloatingLocation, dc.FloatingSize);
			}
			return Rectangle.Empty;
		}
		#endregion

		#region IViewManager.SetFloatingRectangle

		/// <summary>
		/// Inverse of GetFloatingRectangle. Inner (100,100,400,300) with border 4 and caption 20
		/// becomes outer (96,76,408,328). The result is moved onto a screen before the window is
		/// reopened floating there. Views that are not floating are ignored.
		/// </summary>
		public void SetFloatingRectangle(IView view, Rectangle rect, bool inner)
		{
			DockControl dc = FindDockControl(ref view);
			if (dc != null && dc.DockSituation == DockSituation.Floating)
			{
				int nBorderSize;
				int nCaptionHeight;
				if (inner)
				{
					CalculateFloatingWindowMetrics(dc, view, out nBorderSize, out nCaptionHeight);
					rect.X -= nBorderSize;
					rect.Width += 2 * nBorderSize;
					rect.Y -= nBorderSize + nCaptionHeight;
					rect.Height += 2 * nBorderSize + nCaptionHeight;
				}

				bool bCorrected;
				rect = AssureRectangleIsOnScreen(rect, out bCorrected);

				dc.OpenFloating(rect, WindowOpenMethod.OnScreenSelect);
			}
		}

		/// <summary>
		/// Assumes equal borders on both sides. A 408x328 frame around a 400x300 control gives
		/// border (408 - 400) / 2 = 4 and caption 328 - 300 - 8 = 20.
		/// </summary>
		private static void CalculateFloatingWindowMetrics(DockControl dc, IView view, out int borderSize, out int captionHeight)
		{
			Size floatingSize = dc.FloatingSize;
			Size controlSize = view.Control.Size;
			borderSize = (floatingSize.Width - controlSize.Width) / 2;
			captionHeight = floatingSize.Height - controlSize.Height - 2 * borderSize;
		}
		#endregion

		#region IInfoPanelController Members

		/// <summary>
		/// Adds a label docked to the top of the editor's dock control, styled by severity, with an
		/// optional click handler. The tag lets RemoveInfoPanel and ExistsInfoPanel find it again.
		/// Nothing is added when no dock control holds the view, as for external editors.
		/// </summary>
		public void AddInfoPanel(IEditorView editorView, string text, Severity severity, EventHandler clickEventHandler, object tag)
		{
			Label panel = new Label();
			panel.Text = text;
			panel.Tag = tag;
			panel.BorderStyle = BorderStyle.FixedSingle;
			panel.AutoEllipsis = true;
			panel.TextAlign = ContentAlignment.MiddleLeft;
			panel.Height = 32;
			panel.Dock = DockStyle.Top;

			if (clickEventHandler != null)
				panel.Click += clickEventHandler;

            switch (severity)
			{
				case Severity.Error:
				case Severity.Fatal:
					panel.ForeColor = Color.FromArgb(0xd8, 0x00, 0x0c);
					panel.BackColor = Color.FromArgb(0xff, 0xba, 0xba);
					break;

				case Severity.Warning:
					panel.ForeColor = Color.FromArgb(0x9F, 0x60, 0x00);
					panel.BackColor = Color.FromArgb(0xfe, 0xef, 0xb3);
					break;

				case Severity.Info:
					panel.ForeColor = Color.FromArgb(0x00, 0x52, 0x9b);
					panel.BackColor = Color.FromArgb(0xbd, 0xe5, 0xf8);
					break;

				default:
					panel.ForeColor = Color.Black;
					panel.BackColor = Color.LightGray;
					break;
			}

			// Only the first dock control whose view equals the editor receives the panel.
			foreach (DockControl dockControl in _sandDockManager.GetDockControls())
			{
				DockControlData dockControlData = dockControl.Tag as DockControlData;
				if (dockControlData != null && dockControlData.View.Equals(editorView))
				{
					dockControl.Controls.Add(panel);
					break;
				}
			}
		}

		/// <summary>
		/// Removes the first label whose Tag equals the given tag by object.Equals, so a null tag
		/// matches a label with a null Tag.
		/// </summary>
		public void RemoveInfoPanel(IEditorView editorView, object tag)
		{
			DockControl dc = FindDockControl(ref editorView);
			if (dc != null)
			{
				foreach (Control cc in dc.Controls)
				{
					if (cc is Label && object.Equals(cc.Tag, tag))
					{
						dc.Controls.Remove(cc);
						break;
					}
				}
			}
		}

		public bool ExistsInfoPanel(IEditorView editorView, object tag)
		{
			DockControl dc = FindDockControl(ref editorView);
			if (dc != null)
			{
				foreach (Control cc in dc.Controls)
				{
					if (cc is Label && object.Equals(cc.Tag, tag))
						return true;
				}
			}

			return false;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Wrapper for callers that need only the dock control. The ref view may still be replaced
		/// by the instance that is already open.
		/// </summary>
		private DockControl FindDockControl<TView>(ref TView view) where TView : class, IView
		{
			DockControlData dcd;
			return FindDockControl(ref view, out dcd);
		}

		/// <summary>
		/// Works in two passes: reference identity first, then Equals. After an Equals match, view
		/// is replaced by the instance the dock control holds, so callers continue with the open
		/// view. dcd stays null when nothing matches.
		/// </summary>
		private DockControl FindDockControl<TView>(ref TView view, out DockControlData dcd) where TView : class, IView
		{
			dcd = null;
			DockControl[] dcs = _sandDockManager.GetDockControls();
			if (dcs == null)
				return null;

			TView sourceView = view;
			var match = dcs.Select(dc => System.Tuple.Create(dc, dc.Tag as DockControlData)).FirstOrDefault(tuple => tuple.Item2?.View == sourceView);
			if (match != null)
			{
				dcd = match.Item2;

				return match.Item1;
			}

			// try value semantics comparison as second try...
			match = dcs.Select(dc => System.Tuple.Create(dc, dc.Tag as DockControlData)).FirstOrDefault(tuple => object.Equals(tuple.Item2?.View, sourceView));
			if (match != null)
			{
				dcd = match.Item2;
				view = dcd.View as TView;

				return match.Item1;
			}

			return null;
		}
		#endregion

		#region Fields

		private readonly MainForm _mainForm;
		private readonly SandDockManager _sandDockManager;
		/// <summary>
		/// Most recent views first. Put on open and activation, Remove when a dock control is
		/// removed; EditorViewInFront and ViewInFront walk it.
		/// </summary>
		private readonly ViewHistory _viewHistory = new ViewHistory();
		private readonly IViewHighlighter _viewHighlighter;
		/// <summary>
		/// Set on activation and cleared on removal; ActiveView and the Can* properties read it.
		/// </summary>
		private DockControl _activeDockControl;
		/// <summary>
		/// The active control as last seen by the timer tick, used to raise ActiveViewChanged once
		/// per change.
		/// </summary>
		private DockControl _lastActiveDockControl;
		private bool _inTimerTick;
		private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
		private readonly System.Windows.Forms.Timer _flashTimer = new System.Windows.Forms.Timer();
		private readonly System.Windows.Forms.Timer _timerDelayedUpdates = new System.Windows.Forms.Timer();
		/// <summary>
		/// The view whose dock control DoCloseView is closing, so OnDockControlClosing does not
		/// raise ViewClosing for it again.
		/// </summary>
		private IView _doNotRaiseViewClosingForView;
		/// <summary>
		/// Views accepted by CloseView that are waiting to be closed. They are already left out of
		/// the collection methods.
		/// </summary>
		private readonly LQueue<IView> _viewsToCloseQueue = new LQueue<IView>();
		/// <summary>
		/// Caption updates postponed during a lengthy operation, each with its update-icon flag.
		/// </summary>
		private readonly LQueue<Tuple<IView, bool>> _viewsToUpdate = new LQueue<Tuple<IView, bool>>();
		/// <summary>
		/// Set while views are being restored. It forces the SessionRestore reason and holds back
		/// visibility updates.
		/// </summary>
		private bool _bDuringLoadingViews;
		private OpenViewReason? _explicitOpenViewReason;
		private bool _bDuringDocking;
		/// <summary>
		/// Controlled external editors, which have no dock control. They are polled on every timer
		/// tick.
		/// </summary>
		private readonly LList<IControlledExternalEditorView> _externalEditorViews = new LList<IControlledExternalEditorView>();
		/// <summary>
		/// Maps dock control Guids to factory, instance data and last dock situation. SaveViews
		/// replaces it as a whole, so it is not readonly.
		/// </summary>
		private LDictionary<Guid, InternalViewInfo> _viewInfoTable = new LDictionary<Guid, InternalViewInfo>();
		private readonly PersistentSelectionInfo _persistentSelectionInfo = new PersistentSelectionInfo();
		/// <summary>
		/// Remaining flash ticks per view, counted down by OnFlashTimerTick.
		/// </summary>
		private readonly LDictionary<IView, int> _viewHighlightTable = new LDictionary<IView, int>();
		/// <summary>
		/// The document whose close box was pressed, waiting for the matching release.
		/// </summary>
		private IView _viewWithPressedXButton;
		private bool _bInSaveEditorDueToDockControlActivated;
		#endregion

		#endregion
	}
}
