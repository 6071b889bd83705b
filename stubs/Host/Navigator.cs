// Stand-in for the navigator of another ElreVia plug-in (PELTELOR.ElreVia.NavigatorControl.INavigatorControl): a plain
// tool view that lists the objects of the primary project and whose selection callers can read and set. Opened like
// any view: frame.OpenView(NavigatorViewFactory.FactoryGuid, null).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.NavigatorControl;

namespace PELTELOR.ElreVia.Host
{
	[TypeGuid(Id)]
	public class NavigatorViewFactory : IViewFactory
	{
		public const string Id = "{5C1B2E7A-3D4F-4A86-9E21-7B0C8D9F1A12}";
		public static Guid FactoryGuid { get; } = new Guid(Id);

		public string Name => "Navigator";
		public string Description => "The objects of the primary project";
		public Icon SmallIcon => SystemIcons.Information;
		public Icon LargeIcon => SystemIcons.Information;
		public IView Create() { return new NavigatorView(); }
	}

	/// <summary>The objects of the primary project, listed by name when it opens and whenever the nodes are read.</summary>
	public class NavigatorView : INavigatorControl
	{
		readonly ListBox _list = new ListBox { SelectionMode = SelectionMode.MultiExtended, DisplayMember = "Name", IntegralHeight = false, Size = new Size(200, 300) };

		public NavigatorView() { Fill(); }

		public string Caption => "Navigator";
		public string Description => "Navigator";
		public Control Control => _list;
		public Control[] Panes => new Control[] { _list };
		public Icon SmallIcon => SystemIcons.Information;
		public Icon LargeIcon => SystemIcons.Information;
		public DockingPosition DefaultDockingPosition => DockingPosition.LeftDocked;
		public DockingPosition PossibleDockingPositions => DockingPosition.LeftDocked | DockingPosition.RightDocked | DockingPosition.Floating;

		public ISVNode[] AllSVNodes => Fill();

		public ISVNode[] SelectedSVNodes
		{
			get { return _list.SelectedItems.Cast<ISVNode>().ToArray(); }
			set
			{
				_list.ClearSelected();
				foreach (ISVNode node in value)
				{
					int nIndex = _list.Items.IndexOf(node);
					if (nIndex >= 0)
						_list.SetSelected(nIndex, true);
				}
			}
		}

		ISVNode[] Fill()
		{
			ISVNode[] nodes = (Engine.Current.Projects.PrimaryProject as Project)?.Objects.Cast<ISVNode>().ToArray() ?? new ISVNode[0];
			if (!nodes.SequenceEqual(_list.Items.Cast<ISVNode>()))
			{
				_list.Items.Clear();
				_list.Items.AddRange(nodes);
			}
			return nodes;
		}
	}
}
