/*
 * Contract for switching the highlighting of a given view on or off.
 */
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal interface IViewHighlighter
	{
		void HighlightView(IView view, bool highlight);
	}
}
