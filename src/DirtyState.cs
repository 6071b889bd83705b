/*
 * Three states, numbered zero to two: clean, dirty and cancelled.
 */
namespace PELTELOR.ElreVia.Frame
{
	internal enum DirtyState
	{
		Clean = 0,
		Dirty = 1,
		Cancelled = 2,
	}
}
