/*
 * Lets a toolbar element accept a toolbar visitor, the entry point for double dispatch.
 */
namespace PELTELOR.ElreVia.Frame
{
	public interface IToolbarAcceptor
	{
		void Accept(IToolbarVisitor visitor);
	}
}
