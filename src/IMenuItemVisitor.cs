/*
 * One Visit overload per menu element type, for double dispatch over menus.
 */
namespace PELTELOR.ElreVia.Frame
{
	public interface IMenuItemVisitor
	{
		void Visit(MenuStructure item);
		void Visit(PopupMenuItem item);
		void Visit(CommandMenuItem item);
		void Visit(SlotMenuItem item);
		void Visit(SeparatorMenuItem item);
	}
}
