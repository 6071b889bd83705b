/*
 * One Visit overload per toolbar element type, for double dispatch over toolbars.
 */
namespace PELTELOR.ElreVia.Frame
{
	public interface IToolbarVisitor
	{
		void Visit(ToolbarStructure item);
		void Visit(Toolbar item);
		void Visit(ToolbarButton item);
		void Visit(ToolbarSeparator item);
		void Visit(ToolbarSlot item);
	}
}
