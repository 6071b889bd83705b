/*
 * Records a view's factory guid and instance data, both fixed at construction. It also holds two
 * settable values: whether the view was collapsed and its last SandDock dock situation.
 */
using System;
using TD.SandDock;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class InternalViewInfo
	{
		public Guid FactoryGuid { get; private set; }
		public string InstanceData { get; private set; }
		public bool OccViewWasCollapsed { get; set; }
		public TD.SandDock.DockSituation LastDockSituation { get; set; }

		public InternalViewInfo(Guid factoryGuid, string instanceData)
		{
			FactoryGuid = factoryGuid;
			InstanceData = instanceData;
		}
	}
}
