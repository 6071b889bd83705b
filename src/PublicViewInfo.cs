/*
 * Exposes a view's factory guid, instance data and dock situation through the public view-info
 * interface. It converts SandDock's dock situation into the core enum once, at construction.
 */
using System;
using TD.SandDock;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class PublicViewInfo : IViewInfo2
	{
		public PELTELOR.ElreVia.Core.Views.DockSituation DockSituation { get; private set; }
		public Guid FactoryGuid { get; private set; }
		public string InstanceData { get; private set; }
		public PublicViewInfo(Guid factoryGuid, string instanceData, TD.SandDock.DockSituation dockSituation)
		{
			this.FactoryGuid = factoryGuid;
			this.InstanceData = instanceData;
			// Docked maps to Standard, Document to Tabbed and Floating to Floating; every other
			// SandDock value falls through to Untabbed.
			switch (dockSituation)
			{
				case TD.SandDock.DockSituation.Docked:
					this.DockSituation = PELTELOR.ElreVia.Core.Views.DockSituation.Standard;
					break;
				case TD.SandDock.DockSituation.Document:
					this.DockSituation = PELTELOR.ElreVia.Core.Views.DockSituation.Tabbed;
					break;
				case TD.SandDock.DockSituation.Floating:
					this.DockSituation = PELTELOR.ElreVia.Core.Views.DockSituation.Floating;
					break;
				default:
					this.DockSituation = PELTELOR.ElreVia.Core.Views.DockSituation.Untabbed;
					break;
			}
		}
	}
}
