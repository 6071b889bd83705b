using System;
using System.Threading;

using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Progress callback for a lengthy operation started while another one is running. It shows
	/// nothing itself; with a (boxing) parent its tasks and progress are shown through the parent.
	/// It counts as active until Finish is called.
	/// </summary>
	internal class DummyProgressCallback : IProgressCallback
	{
		#region CONSTRUCTORS
		/// <summary>
		/// The main form is not needed: the display is the parent's.
		/// </summary>
		internal DummyProgressCallback(MainForm mainForm, StatusBarProgressCallback parentOrNull)
		{
			_parent = parentOrNull;
			Interlocked.Increment(ref s_nActiveDummyCallbacks);
		}
		#endregion

		#region PROPERTIES
		/// <summary>
		/// True while any dummy callback is not finished.
		/// </summary>
		internal static bool HasActiveDummyCallbacks
		{
			get { return Volatile.Read(ref s_nActiveDummyCallbacks) > 0; }
		}
		#endregion

		#region IProgressCallback Members
		/// <summary>
		/// Kept here only: whether the user can abort is the parent's setting.
		/// </summary>
		public bool Abortable
		{
			get { return _bAbortable; }
			set { _bAbortable = value; }
		}

		public bool Aborting
		{
			get { return _parent != null && _parent.Aborting; }
		}

		/// <summary>
		/// Finishes this callback only, not the parent.
		/// </summary>
		public void Finish()
		{
			if (_bFinished)
				return;
			_bFinished = true;
			Interlocked.Decrement(ref s_nActiveDummyCallbacks);
		}

		public void NextTask(string stTask, int nItemsTotal, string stItemsUnit)
		{
			if (_parent != null && !_bFinished)
				_parent.NextTask(stTask, nItemsTotal, stItemsUnit);
		}

		public void TaskProgress(string stItem)
		{
			if (_parent != null && !_bFinished)
				_parent.TaskProgress(stItem);
		}

		public void TaskProgress(string stItem, int nItemsCompletedIncrement)
		{
			if (_parent != null && !_bFinished)
				_parent.TaskProgress(stItem, nItemsCompletedIncrement);
		}
		#endregion

		#region FIELDS
		private static int s_nActiveDummyCallbacks;

		private readonly StatusBarProgressCallback _parent;
		private bool _bAbortable;
		private bool _bFinished;
		#endregion
	}
}
