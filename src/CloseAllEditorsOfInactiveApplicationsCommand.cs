/*
 * Closes editor views that lie outside the primary project's active application. This covers every
 * editor view when there is no primary project, every editor view from another project, and editor
 * views whose object sits under a different application. Externally controlled editor views and
 * views that are not IEditorView stay open. The owning application is found by walking the
 * object's parent chain through the object manager, and a failed walk counts as having no
 * application.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;
using System.Diagnostics;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{0172E873-4B9E-407E-8707-045498E24C3D}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_close_all_editors_of_inactive_applications.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/close_all_editors_of_inactive_applications.htm")]
	public class CloseAllEditorsOfInactiveApplicationsCommand : AbstractCloseEditorsCommand
	{
		public override string Name { get { return Strings.CloseAllEditorsOfInactiveApplicationsCommandName; } }
		public override string Description { get { return Strings.CloseAllEditorsOfInactiveApplicationsCommandDescription; } }
		
		public override Icon SmallIcon
		{
			get { return null; }
		}
		
		public override string[] BatchCommand { get { return BATCH_COMMAND; } }
		
		protected override bool DependsOnActiveEditor { get { return false; } }
		
		protected override IEnumerable<IView> GetViewsToClose()
		{
			foreach (IView view in Common.EnumerateEditorLikeViews())
				if (ShouldClose(view))
					yield return view;
		}
		
		/// <summary>
		/// Example: with primary project handle 3, an editor in project 5 returns true at the
		/// handle check. An editor in project 3 whose parent application equals ActiveApplication
		/// falls through to false.
		/// </summary>
		private static bool ShouldClose(IView viewOrEditorView)
		{
			if (viewOrEditorView is IControlledExternalEditorView)
				return false;

			IEditorView editorView = viewOrEditorView as IEditorView;
			if (editorView == null)
				return false;

			int projectHandle = editorView.Editor.ProjectHandle;
			Guid objectGuid = editorView.Editor.ObjectGuid;

			// The parent chain is walked before the primary-project checks, so the walk also runs
			// for views that those checks close anyway.
			Guid editorsParentApplication = GetParentApplication(projectHandle, objectGuid);

			// Close editors if there is no primary project.
			IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
			if (primaryProject == null)
				return true;

			// Close editors from other projects.
			if (primaryProject.Handle != projectHandle)
				return true;

			// Close editors of inactive applications.
			if (
				editorsParentApplication != Guid.Empty &&
				editorsParentApplication != primaryProject.ActiveApplication)
			{
				return true;
			}

			return false;
		}
		
		private static Guid GetParentApplication(int projectHandle, Guid objectGuid)
		{
			try
			{
				var o = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
				Debug.Assert(o != null);

				// The walk starts at the object's parent, so the object itself is never tested.
				// The first ancestor whose type implements IApplicationObject is returned, and
				// reaching an ancestor with an empty parent GUID gives Guid.Empty.
				while (o.ParentObjectGuid != Guid.Empty)
				{
					o = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, o.ParentObjectGuid);
					Debug.Assert(o != null);

					if (typeof(ApplicationObject.IApplicationObject).IsAssignableFrom(o.ObjectType))
						return o.ObjectGuid;
				}

				return Guid.Empty;
			}
			catch 
			{
				return System.Guid.Empty;
			}
		}

		#region Data
		
		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "closealleditorsofinactiveapplications" };
		
		#endregion
	}
}
