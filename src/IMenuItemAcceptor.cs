/*
 * Lets a menu element accept a menu visitor, the entry point for double dispatch.
 */
namespace PELTELOR.ElreVia.Frame
{
	public interface IMenuItemAcceptor
	{
		void Accept(IMenuItemVisitor visitor);
	}
}
