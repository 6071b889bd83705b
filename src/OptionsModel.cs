/*
 * Presents exportable options as a flat tree table with a check box column, a name column and a
 * location column, with one root node per option. Checking a row goes through OptionNode.SetValue,
 * which stores the flag and calls back into OptionsModel. The model then raises the table's change
 * notification and the CheckedChanged handler. HasCheckedOptions and CheckedOptions read the flags
 * back from the root nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.Frame
{
	class OptionsModel : AbstractTreeTableModel
	{
		public OptionsModel(IEnumerable<IExportableOption> options)
		{
            // The column order must match OptionNode.GetValue: 0 is the check box, 1 the option
            // name and 2 its location.
            this.UnderlyingModel.AddColumn("", HorizontalAlignment.Left, CheckBoxTreeTableViewRenderer.CheckBox, CheckBoxTreeTableViewEditor.CheckBox, true);
            this.UnderlyingModel.AddColumn(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportExportOptionsColumnOption"), HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            this.UnderlyingModel.AddColumn(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportExportOptionsColumnLocation"), HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);

			foreach (IExportableOption option in options)
            {
                this.UnderlyingModel.AddRootNode(new OptionNode(this, option));
            }
        }

		public bool HasCheckedOptions
		{
			get
			{
				// Returns true at the first checked node; roots that are not OptionNode are
				// ignored.
				if (!this.Sentinel.HasChildren)
					return false;
				for (int i = 0; i < this.Sentinel.ChildCount; ++i)
				{
					OptionNode node = this.Sentinel.GetChild(i) as OptionNode;
					if (node != null
						&& node.Checked)
						return true;
				}
				return false;
			}
		}

		public IEnumerable<IExportableOption> CheckedOptions
		{
			get
			{
                // Builds a new list in row order on each call, so later checking does not change a
                // list already returned.
                List<IExportableOption> result = new List<IExportableOption>(this.Sentinel.ChildCount);
				if (this.Sentinel.HasChildren)
				{
					for (int i = 0; i < this.Sentinel.ChildCount; ++i)
					{
						OptionNode node = this.Sentinel.GetChild(i) as OptionNode;
						if (node != null
							&& node.Checked)
							result.Add(node.Option);
					}
				}
				return result;
			}
		}

		internal void RaiseCheckedChanged(OptionNode node)
		{
			// The row change is reported first, with the node's index under the sentinel. Then
			// CheckedChanged is invoked with the node as sender, or skipped when no handler is
			// set.
			this.RaiseChanged(new TreeTableModelEventArgs(this.Sentinel, this.Sentinel.GetIndex(node), node));

            if (CheckedChanged != null)
                CheckedChanged(node, EventArgs.Empty);
        }

        public EventHandler CheckedChanged;

    }

	class OptionNode : ITreeTableNode
	{
		/// <summary>
		/// Localized labels for the location column, looked up once for the type rather than once
		/// per node.
		/// </summary>
		private static readonly string ROOT_USER = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportExportOptionsRootUser");
		private static readonly string ROOT_MACHINE = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportExportOptionsRootMachine");

		public OptionNode(OptionsModel model, IExportableOption option)
		{
			_model = model;
			_option = option;
		}

		private OptionsModel _model;

		private IExportableOption _option;

		private bool _checked;

		#region ITreeTableNode Members

		/// <summary>
		/// Every node is a leaf without a parent, so the child-related members return empty values
		/// or throw InvalidOperationException.
		/// </summary>
		public int ChildCount
		{
			get { return 0; }
		}

		public bool HasChildren
		{
			get { return false; }
		}

		public ITreeTableNode Parent
		{
			get { return null; }
		}

		public ITreeTableNode GetChild(int nIndex)
		{
			throw new InvalidOperationException();
		}

		public int GetIndex(ITreeTableNode node)
		{
			throw new InvalidOperationException();
		}

		public object GetValue(int nColumnIndex)
		{
			switch (nColumnIndex)
			{
				case 0:
					return _checked;
				case 1:
					return _option.Name;
				case 2:
					// Machine and user roots show localized labels; any other root value shows its
					// enum name.
					switch (_option.Root)
					{
						case OptionRoot.Root:
							return ROOT_MACHINE;
						case OptionRoot.UserRoot:
							return ROOT_USER;
						default:
							return _option.Root.ToString();
					}
			}
			throw new ArgumentOutOfRangeException("nColumnIndex");
		}

		public bool IsEditable(int nColumnIndex)
		{
			return nColumnIndex == 0;
		}

		/// <summary>
		/// Only column 0 accepts values, and value must be a bool or the cast throws
		/// InvalidCastException. The model is notified after the flag is stored, so handlers
		/// already see the new state.
		/// </summary>
		public void SetValue(int nColumnIndex, object value)
		{
			if (nColumnIndex == 0)
			{
				_checked = (bool)value;
				_model.RaiseCheckedChanged(this);
				return;
			}

			throw new ArgumentOutOfRangeException("nColumnIndex");
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
			throw new InvalidOperationException();
		}

		public bool Checked
		{
			get
			{
				return _checked;
			}
		}

		public IExportableOption Option
		{
			get
			{
				return _option;
			}
		}
		#endregion
	}
}
