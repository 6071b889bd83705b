using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Tells whether the focused control is a native edit field (a text box or the edit part of a
	/// combo box) that handles the context menu and the editing keys itself, so that
	/// MainForm.PreFilterMessage leaves them to the control instead of running the frame's
	/// commands. A read-only text box only shows its context menu and copies.
	/// </summary>
	internal class SpecialControlWrapper
	{
		/// <summary>
		/// The control may be null (no focus, or focus outside managed controls).
		/// </summary>
		internal SpecialControlWrapper(Control control)
		{
			TextBoxBase textBox = control as TextBoxBase;
			ComboBox comboBox = control as ComboBox;
			if (textBox != null)
			{
				_bSpecial = true;
				_bEditable = !textBox.ReadOnly;
			}
			else if (comboBox != null && comboBox.DropDownStyle != ComboBoxStyle.DropDownList)
			{
				_bSpecial = true;
				_bEditable = true;
			}
		}

		internal bool SpecialControl
		{
			get { return _bSpecial; }
		}

		internal bool ContextMenuByControl
		{
			get { return _bSpecial; }
		}

		internal bool CopyByControl
		{
			get { return _bSpecial; }
		}

		internal bool UndoByControl
		{
			get { return _bEditable; }
		}

		internal bool PasteByControl
		{
			get { return _bEditable; }
		}

		internal bool CutByControl
		{
			get { return _bEditable; }
		}

		internal bool DeleteByControl
		{
			get { return _bEditable; }
		}

		private readonly bool _bSpecial;
		private readonly bool _bEditable;
	}
}
