/*
 * Keeps named layouts of the view manager (perspectives), persists them as one XML export each in
 * option storage, and rearranges the open views when one is activated. PerspectiveManager owns a
 * name-keyed dictionary that is loaded lazily on first use. Perspective objects hold a
 * back-reference and route renaming, removal, flag changes and layout capture through it, and each
 * of these re-exports and saves all perspectives. A perspective with empty layout strings is built
 * by the registered initializers and then captured; one with strings is restored by the view
 * manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;
using System.Diagnostics;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	#region PerspectiveManager

	class PerspectiveManager : IPerspectiveManager
	{
		IViewManager _viewMgr;
		/// <summary>
		/// Null until first read through PerspectivesDictionary.
		/// </summary>
		LDictionary<string, IPerspective> _perspectives;

		internal PerspectiveManager(IViewManager viewMgr)
		{
			if (viewMgr == null)
				throw new ArgumentNullException("viewMgr");
			_viewMgr = viewMgr;
		}

		#region Public

		public IEnumerable<IPerspective> Perspectives
		{
			get { return PerspectivesDictionary.Values; }
		}

		/// <summary>
		/// Returns null for an unknown name instead of throwing.
		/// </summary>
		public IPerspective GetPerspective(string name)
		{
			IPerspective perspective;
			PerspectivesDictionary.TryGetValue(name, out perspective);
			return perspective;
		}

		/// <summary>
		/// A duplicate name throws ArgumentException. The new perspective has no layout, so its
		/// first activation goes through the initializers.
		/// </summary>
		public IPerspective CreatePerspective(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (GetPerspective(name) != null)
				throw new ArgumentException("name");
			Perspective perspective = new Perspective(this, name, null, null);
			PerspectivesDictionary[name] = perspective;
			SaveOptions();
			return perspective;
		}

		/// <summary>
		/// The XML must have Name, ViewInfoTable and DockingManager elements or the Perspective
		/// constructor throws. A same-named perspective is replaced only when overwriteExisting is
		/// true; otherwise nothing is stored and ArgumentException is thrown.
		/// </summary>
		public IPerspective ImportPerspective(Stream stream, bool overwriteExisting)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);
			Perspective perspective = new Perspective(this, doc);
			if (GetPerspective(perspective.Name) != null && !overwriteExisting)
				throw new ArgumentException("name");
			PerspectivesDictionary[perspective.Name] = perspective;
			SaveOptions();
			return perspective;
		}

		#region Implementation of IPerspectiveManager

		/// <summary>
		/// Loads a <see cref="IPerspective"/> from a stream. This individual perspective is
		/// temporary, and is not added to the collection returned from <see cref="Perspectives"/>.
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		/// <remarks>
		/// This method supports Export actions, since it doesn't add the individual perspective
		/// to the collection.
		/// </remarks>
		public IPerspective LoadPerspective(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);
			return new Perspective(this, doc);
		}

		#endregion

		#endregion

		#region Internal

		/// <summary>
		/// Every member that touches perspectives goes through here, so the first of them triggers
		/// LoadOptions.
		/// </summary>
		IDictionary<string, IPerspective> PerspectivesDictionary
		{
			get
			{
				if (_perspectives == null)
					LoadOptions();
				Debug.Assert(_perspectives != null);
				return _perspectives;
			}
		}

		/// <summary>
		/// Each stored entry is parsed on its own: one that fails is dropped silently, and a later
		/// entry with a name already seen replaces the earlier one.
		/// </summary>
		void LoadOptions()
		{
			_perspectives = new LDictionary<string, IPerspective>();
			foreach (byte[] perspective in OptionsHelper.LoadPerspectives())
			{
				try
				{
					using (MemoryStream stream = new MemoryStream(perspective))
					{
						XmlDocument doc = new XmlDocument();
						doc.Load(stream);
						Perspective p = new Perspective(this, doc);
						_perspectives[p.Name] = p;
					}
				}
				catch
				{
				}
			}
		}

		void SaveOptions()
		{
			// With this OEM setting on, the dictionary still changes in memory but nothing is
			// written.
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "OmitPerspectivesInOptions") &&
				APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "OmitPerspectivesInOptions"))
				return;

			// Each perspective is exported to its own byte array, the format LoadOptions reads
			// back.
			LList<byte[]> list = new LList<byte[]>();
			foreach (IPerspective perspective in PerspectivesDictionary.Values)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					perspective.Export(stream);
					list.Add(stream.ToArray());
				}
			}
			OptionsHelper.SavePerspectives(list);
		}

		/// <summary>
		/// The Name setter calls this and swallows its exceptions. Renaming to the current name
		/// also throws, because GetPerspective(newName) then finds the perspective itself.
		/// </summary>
		internal void RenamePerspective(string oldName, string newName)
		{
			IPerspective perspective = GetPerspective(oldName);
			if (perspective == null)
				throw new ArgumentException("oldName");
			if (GetPerspective(newName) != null)
				throw new ArgumentException("newName");

			PerspectivesDictionary.Remove(oldName);
			PerspectivesDictionary[newName] = perspective;
			SaveOptions();
		}

		/// <summary>
		/// The flag lives on the perspective; saving re-exports it so the new value reaches
		/// storage.
		/// </summary>
		internal void SetPerspectiveUserDefined(Perspective perspective, bool userDefined)
		{
			SaveOptions();
		}

		/// <summary>
		/// Either path can be cancelled by a PerspectiveActivating handler before any view changes,
		/// and PerspectiveActivated is raised only if it is not cancelled.
		/// </summary>
		internal void ActivatePerspective(Perspective perspective, bool retainCurrentViewPositions)
		{
			if (perspective == null)
				throw new ArgumentNullException("perspective");

			IView activeView = _viewMgr.ActiveView;

			// Missing layout data (empty once exported and read back) means this perspective has
			// never been captured, so its views are built by the initializers rather than restored.
			if (string.IsNullOrEmpty(perspective.ViewInfoTable) || string.IsNullOrEmpty(perspective.DockingManager))
			{
				// this perspective has never been activated
				List<IPerspectiveInitializer> initializers = new List<IPerspectiveInitializer>(APEnvironment.PerspectiveInitializers);
				// The list given to the event args is the same instance iterated below, so it is
				// used as the handlers leave it.
				PerspectiveActivatingEventArgs e = new PerspectiveActivatingEventArgs(perspective, initializers);
				OnPerspectiveActivating(e);
				if (e.Cancel)
					return;

				// A non-persistent view is kept if any initializer's ShouldRemainOpen returns true
				// or it defaults to the document area; the first true answer ends the check for
				// that view.
				LList<IView> viewsSkip = new LList<IView>();
				foreach (IView view in _viewMgr.GetViews())
				{
					if (_viewMgr.GetVisibility(view) != ViewVisibility.Persistent)
					{
						bool shouldRemainOpen = false;
						foreach (IPerspectiveInitializer initializer in initializers)
						{
							// An initializer that throws counts as not keeping the view, and the
							// rest are still asked.
							try
							{
								if (initializer.ShouldRemainOpen(perspective, view))
								{
									shouldRemainOpen = true;
									break;
								}
							}
							catch
							{
								// we can't help that this initializer sucks
							}
						}

						if (view.DefaultDockingPosition == DockingPosition.Document)
							shouldRemainOpen = true;

						if (shouldRemainOpen)
							viewsSkip.Add(view); // leave it alone!
					}
				}

				// Views an initializer opens are added so the closing pass does not close them; a
				// null result adds nothing.
				foreach (IPerspectiveInitializer initializer in initializers)
				{
					try
					{
						IEnumerable<IView> views = initializer.OpenViews(perspective);
						if (views != null)
							foreach (IView view in views)
								viewsSkip.Add(view);
					}
					catch
					{
						// if the initializer sucks, nothing we can do about it
					}
				}

				foreach (IView view in _viewMgr.GetViews())
				{
					if (!viewsSkip.Contains(view))
						_viewMgr.CloseView(view);
				}
				// A previously active view that was just closed must not be reactivated.
				if (activeView != null && !viewsSkip.Contains(activeView))
					activeView = null;

				// Captures the layout just built and saves it, so later activations take the
				// restore path.
				perspective.Update();
			}
			else
			{
				PerspectiveActivatingEventArgs e = new PerspectiveActivatingEventArgs(perspective, null);
				OnPerspectiveActivating(e);
				if (e.Cancel)
					return;
				_viewMgr.LoadViews(perspective.ViewInfoTable, perspective.DockingManager, retainCurrentViewPositions, false);
				// A view hidden by the restored layout is not reactivated either.
				if (activeView != null && _viewMgr.GetVisibility(activeView) == ViewVisibility.None)
					activeView = null;
			}

			// Only restored when a view was active beforehand and was not closed during the
			// switch.
			if (activeView != null)
				_viewMgr.ActiveView = activeView;

			OnPerspectiveActivated(new PerspectiveActivatedEventArgs(perspective));
		}

		/// <summary>
		/// Views for which the manager returns no info are skipped.
		/// </summary>
		internal List<IViewInfo> GetViewInfos()
		{
			List<IViewInfo> list = new List<IViewInfo>();
			IView[] vs = _viewMgr.GetViews();
			for (int i = 0; i < vs.Length; i++)
			{
				IViewInfo viewInfo = _viewMgr.GetViewInfo(vs[i]);
				if (viewInfo != null)
					list.Add(viewInfo);
			}
			return list;
		}

		internal void RemovePerspective(string name) // to be called from Perspective only
		{
			PerspectivesDictionary.Remove(name);
			SaveOptions();
		}

		/// <summary>
		/// The view manager serialises the current layout into two strings, which are stored on the
		/// perspective before all perspectives are saved.
		/// </summary>
		internal void UpdatePerspective(Perspective perspective)
		{
			if (perspective == null)
				throw new ArgumentNullException("perspective");
			string viewInfo, dockingManager;
			_viewMgr.SaveViews(out viewInfo, out dockingManager);
			perspective.ViewInfoTable = viewInfo;
			perspective.DockingManager = dockingManager;
			SaveOptions();
		}

		#endregion

		#region Events

		public event EventHandler<PerspectiveActivatingEventArgs> PerspectiveActivating;
		public event EventHandler<PerspectiveActivatedEventArgs> PerspectiveActivated;

		protected virtual void OnPerspectiveActivating(PerspectiveActivatingEventArgs e)
		{
			if (PerspectiveActivating != null)
				PerspectiveActivating(this, e);
		}

		protected virtual void OnPerspectiveActivated(PerspectiveActivatedEventArgs e)
		{
			if (PerspectiveActivated != null)
				PerspectiveActivated(this, e);
		}

		#endregion
	}

	#endregion

	// -------------------------------------------------------------------------
	// Perspective
	// -------------------------------------------------------------------------

	#region Perspective

	sealed class Perspective : IPerspective
	{
		/// <summary>
		/// All persistence goes through this back-reference.
		/// </summary>
		PerspectiveManager _mgr;
		string _name;
		bool _userDefined;

		/// <summary>
		/// Strings from IViewManager.SaveViews; null or empty means the layout was never captured.
		/// </summary>
		internal string ViewInfoTable { get; set; }
		internal string DockingManager { get; set; }

		// ---------------------------------------------------------------------------

		internal Perspective(PerspectiveManager mgr, XmlDocument doc)
		{
			if (mgr == null)
				throw new ArgumentNullException("mgr");
			if (doc == null)
				throw new ArgumentNullException("doc");

			_mgr = mgr;
			_name = doc.DocumentElement["Name"] != null ? doc.DocumentElement["Name"].InnerText : null;
			_userDefined = doc.DocumentElement["UserDefined"] != null && XmlConvert.ToBoolean(doc.DocumentElement["UserDefined"].InnerText);
			ViewInfoTable = doc.DocumentElement["ViewInfoTable"] != null ? doc.DocumentElement["ViewInfoTable"].InnerText : null;
			DockingManager = doc.DocumentElement["DockingManager"] != null ? doc.DocumentElement["DockingManager"].InnerText : null;

			if (_name == null || ViewInfoTable == null || DockingManager == null)
				throw new System.Xml.Schema.XmlSchemaException();
		}

		internal Perspective(PerspectiveManager mgr, string name) : this(mgr, name, null, null)
		{
		}

		internal Perspective(PerspectiveManager mgr, string name, string viewInfoTable, string dockingManager)
		{
			if (mgr == null)
				throw new ArgumentNullException("mgr");
			if (name == null)
				throw new ArgumentNullException("name");

			_mgr = mgr;
			_name = name;
			ViewInfoTable = viewInfoTable;
			DockingManager = dockingManager;
		}

		#region Implementation of IPerspective

		/// <summary>
		/// The setter renames in the manager and saves. If the rename throws (old name unknown, new
		/// name taken or unchanged), the old name is restored and the exception swallowed, so
		/// setting never fails visibly.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				string oldName = _name;
				try
				{
					// This is assigned before the call so that the save inside RenamePerspective
					// exports the new name.
					_name = value;
					_mgr.RenamePerspective(oldName, value);
				}
				catch
				{
					_name = oldName;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this perspective was created by the user.
		/// </summary>
		public bool UserDefined
		{
			get { return _userDefined; }
			// Same pattern as Name: assign, persist, and roll back silently on failure.
			set
			{
				bool oldUserDefined = _userDefined;
				try
				{
					_userDefined = value;
					_mgr.SetPerspectiveUserDefined(this, value);
				}
				catch
				{
					_userDefined = oldUserDefined;
				}
			}
		}

		/// <summary>
		/// Updates this perspective with the current view layout.
		/// </summary>
		public void Update()
		{
			_mgr.UpdatePerspective(this);
		}

		/// <summary>
		/// The next activation goes through the initializers. Nothing is saved here, so storage
		/// keeps the old layout until a later save.
		/// </summary>
		public void Reset()
		{
			ViewInfoTable = null;
			DockingManager = null;
		}

		public void Activate(bool retainCurrentViewPositions)
		{
			_mgr.ActivatePerspective(this, retainCurrentViewPositions);
		}

		/// <summary>
		/// The document is built in a private buffer and then copied, so disposing the writers
		/// closes only the buffer and leaves the caller's stream open. Null layout strings become
		/// empty elements.
		/// </summary>
		public void Export(Stream stream)
		{
			using (MemoryStream ms = new MemoryStream())
			using (StreamWriter sw = new StreamWriter(ms))
			using (XmlTextWriter writer = new XmlTextWriter(sw))
			{
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("Perspective");
				writer.WriteElementString("Name", _name);
				writer.WriteElementString("UserDefined", XmlConvert.ToString(_userDefined));
				writer.WriteElementString("ViewInfoTable", ViewInfoTable ?? string.Empty);
				writer.WriteElementString("DockingManager", DockingManager ?? string.Empty);
				writer.WriteEndElement();
				writer.WriteEndDocument();
				// Flushing writer, StreamWriter, then buffer ensures all text is in ms before it
				// is copied.
				writer.Flush();
				sw.Flush();
				ms.Flush();
				ms.WriteTo(stream);
			}
		}

		/// <summary>
		/// Removes the perspective from its owner's <see cref="IPerspectiveManager"/>.
		/// </summary>
		public void Remove()
		{
			_mgr.RemovePerspective(_name);
		}

		/// <summary>
		/// Each View entry in ViewInfoTable yields one PublicViewInfo, and open views whose factory
		/// GUID is not among them are appended.
		/// </summary>
		public IViewInfo[] GetViewInfos()
		{
			IViewInfo[] viewInfosPerspectiveMgr = _mgr?.GetViewInfos().ToArray();
			LList<IViewInfo> list = new LList<IViewInfo>();

			var xmlDoc = new XmlDocument();
			// A perspective never captured has no table (empty after import or reload) and lists
			// only the open views.
			xmlDoc.LoadXml(string.IsNullOrEmpty(ViewInfoTable) ? "<ViewInfoTable/>" : ViewInfoTable);

			foreach (XmlElement entry in xmlDoc.DocumentElement.GetElementsByTagName("View"))
			{
				Guid id = new Guid(entry["Id"].InnerText);
				Guid factoryGuid = new Guid(entry["ViewFactoryGuid"].InnerText);
				string instanceData = null;
				if (entry["InstanceData"] != null)
					instanceData = entry["InstanceData"].InnerText;

				TD.SandDock.DockSituation dockSituation;
				// A missing element also defaults to Docked.
				if (entry["LastDockSituation"] != null)
				{
					// if the element's inner text does not match any enumeration value, set a default value
					if (!Enum.TryParse(entry["LastDockSituation"].InnerText, out dockSituation))
						dockSituation = TD.SandDock.DockSituation.Docked;
                }
				else 
				{
					dockSituation = TD.SandDock.DockSituation.Docked;
				}
				// A stored None is replaced by the situation of an open view from the same
				// factory, e.g. an open view reporting Tabbed yields Document; with no such view
				// it stays None.
				if (dockSituation == TD.SandDock.DockSituation.None)
				{// current prespective (dialog "Viewauswahl") doesn't contain information at this moment
					dockSituation = TryGetDockSituation(viewInfosPerspectiveMgr, factoryGuid);
				}
				list.Add(new PublicViewInfo(factoryGuid, instanceData, dockSituation));
			}

			list.AddRange(GetAdditionalViewInfos(list, viewInfosPerspectiveMgr));

			return list.ToArray();
		}

		/// <summary>
		/// Only the first open view with this factory GUID is consulted; if it is not IViewInfo2,
		/// the result is None even when a later match is.
		/// </summary>
		private TD.SandDock.DockSituation TryGetDockSituation(IViewInfo[] viewInfosPerspectiveMgr, Guid viewFactoryGuid)
		{
			if (viewInfosPerspectiveMgr == null || viewInfosPerspectiveMgr.Length == 0)
			{
				return TD.SandDock.DockSituation.None;
			}
			else
			{
				IViewInfo2 foundViewInfo = viewInfosPerspectiveMgr.FirstOrDefault(x => x.FactoryGuid == viewFactoryGuid) as IViewInfo2;
				if (foundViewInfo == null)
				{
					return TD.SandDock.DockSituation.None;
				}
				else
				{
					return ConvertToSandDockFormat(foundViewInfo.DockSituation);
				}
			}
		}


		/// <summary>
		/// Returns additional viewInfos, if the currentview infos do not contain the viewinfo.
		/// Needed for Browsers/plugins that are not located in the options or HC.
		/// </summary>
		/// <param name="currentViewInfos"></param>
		/// <param name="viewInfosAlt"></param>
		/// <returns></returns>
		private LList<IViewInfo> GetAdditionalViewInfos(
			LList<IViewInfo> currentViewInfos,
			IViewInfo[] viewInfosAlt)
		{
			var additionalResultViewInfos = new LList<IViewInfo>();

			// Matching is by factory GUID only, so an open view is left out whenever its factory
			// already appears, even as another instance; open views that are not IViewInfo2 get
			// None.
			var viewInfosToAdd = viewInfosAlt
					.Where(x => currentViewInfos.FirstOrDefault(y => y.FactoryGuid == x.FactoryGuid) == null)
					.ToList();

			foreach (var missingViewInfo in viewInfosToAdd)
			{
				IViewInfo2 missingViewInfo2 = missingViewInfo as IViewInfo2;
				TD.SandDock.DockSituation dockSituation = missingViewInfo2 != null ?
					ConvertToSandDockFormat(missingViewInfo2.DockSituation) :
					TD.SandDock.DockSituation.None;
				additionalResultViewInfos.Add(new PublicViewInfo(
					missingViewInfo.FactoryGuid,
					missingViewInfo.InstanceData,
					dockSituation));
			}
			return additionalResultViewInfos;
		}

		private static TD.SandDock.DockSituation ConvertToSandDockFormat(DockSituation dockSituation)
		{
			// Standard maps to Docked and Tabbed maps to Document, the reverse of PublicViewInfo;
			// any other value becomes None.
			switch (dockSituation)
			{
				case DockSituation.Standard:
					return TD.SandDock.DockSituation.Docked;
				case DockSituation.Floating:
					return TD.SandDock.DockSituation.Floating;
				case DockSituation.Tabbed:
					return TD.SandDock.DockSituation.Document;
				default:
					return TD.SandDock.DockSituation.None;
			}
		}

		#endregion
	}

	#endregion
}
