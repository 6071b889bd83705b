/*
 * Persists requests to open views in the next session, each request being a view factory guid
 * paired with an originator string. Requests are added without duplicates, and they are removed or
 * queried by that pair. They are saved and loaded as an XML archive through the serialization-only
 * property. At startup, HandleViewsToOpenInNextSession opens each requested view by its factory
 * guid and then empties the list, so each request is used once.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO;
using System.Text;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{86074CD4-E776-47b0-82FB-02061D022B54}")]
	[StorageVersion("3.4.0.0")]
	public class ViewStartupConfiguration : GenericObject2, IViewStartupConfiguration
	{
		private LList<ViewStartupConfigurationItem> _itemList = new LList<ViewStartupConfigurationItem>();

		/// <summary>
		/// List of view factory guids. Used for serialization only and temporary storage of view
		/// factories till engine startup. See HandleViewsToOpenInNextSession().
		/// </summary>
		[DefaultSerialization("List")]
		[StorageVersion("3.4.0.0")]
		[DefaultDuplication(DuplicationMethod.Deep)]private ViewStartupConfigurationItem[] ItemList_ForSerializationOnly
		{
			get
			{
				return _itemList.ToArray();
			}
			set
			{
				// The setter replaces the whole list, so items read from the archive take the
				// place of any present before.
				_itemList = new LList<ViewStartupConfigurationItem>(value);
			}
		}

		#region IViewStartupConfiguration Members
		public void OpenViewInNextSession(Guid viewFactoryGuid, string stOriginator)
		{
			// duplicate?
			foreach (ViewStartupConfigurationItem item in _itemList)
			{
				if (item.ViewFactoryGuid == viewFactoryGuid && item.Originator == stOriginator)
				{
					return;
				}
			}
			_itemList.Add(new ViewStartupConfigurationItem(viewFactoryGuid, stOriginator));
		}

		public void RevertOpenViewInNextSession(Guid viewFactoryGuid, string stOriginator)
		{
			// Walks backward so that RemoveAt does not shift items still to be checked; every
			// matching item is removed.
			for (int i = _itemList.Count - 1; i >= 0; i--)
			{
				if (_itemList[i].ViewFactoryGuid == viewFactoryGuid && _itemList[i].Originator == stOriginator)
				{
					_itemList.RemoveAt(i);
				}
			}
		}

		public bool WillOpenViewInNextSession(Guid viewFactoryGuid, string stOriginator)
		{
			foreach (ViewStartupConfigurationItem item in _itemList)
			{
				if (item.ViewFactoryGuid == viewFactoryGuid && item.Originator == stOriginator)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		internal void HandleViewsToOpenInNextSession()
		{
			foreach (ViewStartupConfigurationItem item in _itemList)
			{
				try
				{
					// Only the factory guid is passed; the originator plays no part in opening.
					APEnvironment.Engine.Frame.OpenView(item.ViewFactoryGuid, null);
				}
				catch
				{
					// skip it - view doesn't want to show up
				}
			}
			// Cleared after all attempts, failed ones included, so a request that failed is not
			// tried again.
			_itemList.Clear();
		}

		internal static ViewStartupConfiguration Load(Stream stream)
		{
			IArchiveReader reader = APEnvironment.CreateXmlArchiveReader();
			Debug.Assert(reader != null);
			reader.Initialize(stream);
			// The loaded root object is cast, so an archive whose root is another type throws
			// InvalidCastException.
			return (ViewStartupConfiguration)reader.Load();
		}

		internal void Save(Stream stream)
		{
			IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter();
			Debug.Assert(writer != null);
			writer.Initialize(stream, Encoding.Unicode);
			writer.Save(this);
		}
	}
}
