/*
 * Holds an immutable pair of a drop-down parent item and an index; the constructor stores both as
 * given, without null or range checks.
 */
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	class ToolbarSubcommand
	{
		private readonly ToolStripDropDownItem _ddmiParent;
		private readonly int _nIndex;
		
		public ToolbarSubcommand(ToolStripDropDownItem ddmiParent, int nIndex)
		{
			_ddmiParent = ddmiParent;
			_nIndex = nIndex;
		}
		
		public ToolStripDropDownItem Parent
		{
			get
			{
				return this._ddmiParent;
			}
		}
		
		public int Index
		{
			get
			{
				return this._nIndex;
			}
		}
	}
}
