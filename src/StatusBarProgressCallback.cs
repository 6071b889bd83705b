using System;
using System.Globalization;

using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Progress of a lengthy operation, shown in the main window's progress strip (through its
	/// StatusFieldManager) until Finish is called; meanwhile the menus and toolbars are not
	/// refreshed. A boxing callback also shows the tasks of the operations nested in it (see
	/// DummyProgressCallback).
	/// </summary>
	internal class StatusBarProgressCallback : IProgressCallback
	{
		#region CONSTRUCTORS
		internal StatusBarProgressCallback(MainForm mainForm, bool bBoxing)
		{
			if (mainForm == null)
				throw new ArgumentNullException("mainForm");

			_mainForm = mainForm;
			_bBoxing = bBoxing;
			// Menu and toolbar refreshes are suspended until Finish.
			_mainForm.MenuHandler?.EnterLengthyOperation();
			_mainForm.ToolbarHandler?.EnterLengthyOperation();
		}
		#endregion

		#region PROPERTIES
		internal bool Finished
		{
			get { return _bFinished; }
		}

		internal bool IsBoxingCallback
		{
			get { return _bBoxing; }
		}
		#endregion

		#region IProgressCallback Members
		/// <summary>
		/// An abortable operation shows an abort button; a click sets Aborting.
		/// </summary>
		public bool Abortable
		{
			get { return _bAbortable; }
			set
			{
				_bAbortable = value;
				if (_bShown)
					Show();
			}
		}

		public bool Aborting
		{
			get { return _bAborting; }
		}

		public void Finish()
		{
			if (_bFinished)
				return;
			_bFinished = true;
			_mainForm.MenuHandler?.LeaveLengthyOperation();
			_mainForm.ToolbarHandler?.LeaveLengthyOperation();
			if (_bShown && _mainForm.StatusFieldMgr != null)
				_mainForm.StatusFieldMgr.HideProgress();
			_bShown = false;
		}

		/// <summary>
		/// Starts a new task; its count starts at zero. A total of zero means the items are not
		/// counted.
		/// </summary>
		public void NextTask(string stTask, int nItemsTotal, string stItemsUnit)
		{
			_stTask = stTask;
			_nItemsTotal = nItemsTotal;
			_stItemsUnit = stItemsUnit;
			_nItemsCompleted = 0;
			_stItem = null;
			Show();
		}

		/// <summary>
		/// Counts one item.
		/// </summary>
		public void TaskProgress(string stItem)
		{
			TaskProgress(stItem, 1);
		}

		public void TaskProgress(string stItem, int nItemsCompletedIncrement)
		{
			_stItem = stItem;
			_nItemsCompleted += nItemsCompletedIncrement;
			Show();
		}
		#endregion

		#region METHODS
		/// <summary>
		/// The text reads "task: item (completed / total unit)"; parts that are not known are left
		/// out. Nothing is shown once finished.
		/// </summary>
		private void Show()
		{
			StatusFieldManager statusFieldMgr = _mainForm.StatusFieldMgr;
			if (_bFinished || statusFieldMgr == null)
				return;

			string text = _stTask ?? string.Empty;
			if (!string.IsNullOrEmpty(_stItem))
				text = text.Length > 0 ? text + ": " + _stItem : _stItem;
			if (_nItemsTotal > 0)
			{
				string count = string.Format(CultureInfo.CurrentCulture, "{0} / {1}", _nItemsCompleted, _nItemsTotal);
				if (!string.IsNullOrEmpty(_stItemsUnit))
					count += " " + _stItemsUnit;
				text += " (" + count + ")";
			}

			statusFieldMgr.ShowProgress(text, _nItemsCompleted, _nItemsTotal, _bAbortable ? new EventHandler(OnAbort) : null);
			_bShown = true;
		}

		private void OnAbort(object sender, EventArgs e)
		{
			_bAborting = true;
		}
		#endregion

		#region FIELDS
		private readonly MainForm _mainForm;
		private readonly bool _bBoxing;
		private bool _bFinished;
		private bool _bShown;
		private bool _bAbortable;
		private bool _bAborting;
		private string _stTask;
		private string _stItem;
		private string _stItemsUnit;
		private int _nItemsTotal;
		private int _nItemsCompleted;
		#endregion
	}
}
