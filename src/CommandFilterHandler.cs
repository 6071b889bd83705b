/*
 * Delegate for a predicate that takes a command and returns a bool decision.
 */
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.Frame
{
	public delegate bool CommandFilterHandler(ICommand command);
}
