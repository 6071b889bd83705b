/*
 * Holds what is kept for each docked view: the view itself, a default size, a factory guid,
 * instance data and the reason it was opened, plus its current visibility. Equality and hashing
 * use only the view, the factory guid and the instance data. Two records that differ only in size,
 * reason or visibility therefore compare equal and hash alike. Visibility starts as Hidden and
 * changes only through SetVisibility.
 */
using System;
using System.Drawing;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class DockControlData
	{
		public DockControlData(IView view, Size defaultSize, Guid factoryGuid, string stInstanceData, OpenViewReason reason)
		{
			// Only the view is checked here; the instance data may be null, and the size and guid
			// are value types.
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}
			_view = view;
			_defaultSize = defaultSize;
			_factoryGuid = factoryGuid;
			_stInstanceData = stInstanceData;
			_reason = reason;
		}

		public IView View
		{
			get
			{
				return _view;
			}
		}

		public Size DefaultSize
		{
			get
			{
				return _defaultSize;
			}
		}

		public Guid FactoryGuid
		{
			get
			{
				return _factoryGuid;
			}
		}

		public string InstanceData
		{
			get
			{
				return _stInstanceData;
			}
		}

		public OpenViewReason Reason
		{
			get
			{
				return _reason;
			}
		}

		public override bool Equals(object obj)
		{
			DockControlData data = obj as DockControlData;
			// The instance data is compared with string equality, so two null values match.
			return data != null && (_view.Equals(data._view) && _factoryGuid == data._factoryGuid && _stInstanceData == data._stInstanceData);
		}

		public override int GetHashCode()
		{
			// Null instance data is left out of the hash so that it does not throw, which agrees
			// with Equals treating two nulls as equal.
			return _stInstanceData == null ? _view.GetHashCode() ^ _factoryGuid.GetHashCode() : _view.GetHashCode() ^ _factoryGuid.GetHashCode() ^ _stInstanceData.GetHashCode();
		}

		/// <summary>
		/// The view is told only when it crosses between Focused and any other state; changes among
		/// non-visible states are stored silently.
		/// </summary>
		public void SetVisibility(ViewVisibility visibility)
		{
			bool fOldIsVisible = (_visibility == ViewVisibility.Focused);
			bool fIsVisible = (visibility == ViewVisibility.Focused);
			if (fOldIsVisible != fIsVisible)
			{
				INotifyOnVisibilityChanged notify = _view as INotifyOnVisibilityChanged;
				if (notify != null)
				{
					notify.OnVisibilityChanged(fIsVisible);
				}
			}
			_visibility = visibility;
		}

		public ViewVisibility Visibility
		{
			get
			{
				return _visibility;
			}
		}

		private readonly IView _view;
		private Size _defaultSize;
		private Guid _factoryGuid;
		private readonly string _stInstanceData;
		private readonly OpenViewReason _reason;
		/// <summary>
		/// Starts as Hidden, so the first SetVisibility(Focused) tells the view true.
		/// </summary>
		private ViewVisibility _visibility = ViewVisibility.Hidden;
	}
}
