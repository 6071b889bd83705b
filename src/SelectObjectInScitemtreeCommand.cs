/*
 * Two navigator-selection commands built on AbstractSelectObjectInNavigatorCommand that differ
 * only in their names, batch paths and the object GUID they pick. SelectObjectInNavigatorCommand
 * picks the given object itself. SelectParentObjectInNavigatorCommand looks up that object's
 * parent in the project and falls back to Guid.Empty when the lookup cannot be made.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Interfaces;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Reporting;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	#region CLASS SelectObjectInNavigatorCommand
	[TypeGuid("{40456F7F-B524-4D0B-A554-44504113965C}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_select_object_in_navigator.htm")]
	public class SelectObjectInNavigatorCommand : AbstractSelectObjectInNavigatorCommand
	{
		public override string Name
		{
			get { return Strings.SelectObjectInNavigatorCommand_Name; }
		}

		public override string Description
		{
			get { return Strings.SelectObjectInNavigatorCommand_Description; }
		}

		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "selectobjectinnavigator" };
		public override string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		/// <summary>
		/// This is an identity mapping: the object passed in is the one to select, whatever the
		/// project handle.
		/// </summary>
		protected override Guid GetObjectGuidToSelect(int projectHandle, Guid objectGuid)
		{
			return objectGuid;
		}
	}
	#endregion

	#region SelectParentObjectInNavigatorCommand
	[TypeGuid("{64F5EE05-FA53-4DD3-9F90-70B813442F4C}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_select_parent_object_in_navigator.htm")]
	public class SelectParentObjectInNavigatorCommand : AbstractSelectObjectInNavigatorCommand
	{
		public override string Name
		{
			get { return Strings.SelectParentObjectInNavigatorCommand_Name; }
		}

		public override string Description
		{
			get { return Strings.SelectParentObjectInNavigatorCommand_Description; }
		}

		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "selectparentobjectinnavigator" };
		public override string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}
		
		#region AbstractSelectObjectInNavigatorCommand Members

		/// <summary>
		/// The result is Guid.Empty for a negative handle or an object missing from the project;
		/// for example, projectHandle -1 yields Guid.Empty without querying ObjectMgr.
		/// </summary>
		protected override Guid GetObjectGuidToSelect(int projectHandle, Guid objectGuid)
		{
			Guid guid = Guid.Empty;
			// The && short-circuits, so ExistsObject is skipped for negative handles and
			// GetMetaObjectStub is called only for an object known to exist.
			if (projectHandle >= 0 && APEnvironment.ObjectMgr.ExistsObject(projectHandle, objectGuid))
				guid = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid).ParentObjectGuid;
			
			return guid;
		}

		#endregion
	}
	#endregion
}
