/*
 * Represents a submenu with a default text, optional per-culture texts and a collection of child
 * menu items whose Owner references are kept pointing at that collection. Text lookup walks from a
 * culture up through its parent cultures to the invariant culture, where it falls back to the
 * default text. The per-culture texts live in a Hashtable that stays null while empty. Through the
 * IPopupMenuItem interface, private wrapper classes expose that table as an
 * IDictionary<CultureInfo, string>; they read and write the same table and return its keys and
 * values as read-only views.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Popup menu item for IMenuItemBase and MenuItemCollection.
	/// </summary>
	[StorageVersion("3.3.0.0")]
	[TypeGuid("{FBED1580-A65A-4896-A207-64D2609269A0}")]
	public class PopupMenuItem : MenuItem, IPopupMenuItem2
	{
		/// <summary>
		/// The localized texts, mapped from cultures to texts.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Brief)]
		[StorageVersion("3.3.0.0")]
		[DefaultSerialization("LocalizedTexts")]
		private Hashtable _localizedTexts = null;

		/// <summary>
		/// The child menu items.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Brief)]
		[StorageVersion("3.3.0.0")]
		[DefaultSerialization("Items")]
		private readonly MenuItemCollection _items = new MenuItemCollection();

		
		/// <summary>
		/// Default name of this popup item, used if no localized name is found.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Simple)]
		[StorageVersion("3.3.0.0")]
		[DefaultSerialization("Text")]
		private string _stText = "<Popup>";


		/// <summary>
		/// Links the child collection to this item and hooks its change events, so children that
		/// are inserted, removed or replaced get their Owner updated.
		/// </summary>
		public PopupMenuItem()
		{
			_items.Parent = this;
			SetAndReleaseMenuItemOwner.Handle(_items);
		}


		public override void AfterDeserialize()
		{
			base.AfterDeserialize();

			// Children restored from storage get their Owner assigned directly here. After that,
			// the collection's event handlers are registered and its Parent is set again.
			foreach (MenuItem menuItem in _items)
				menuItem.Owner = _items;

			SetAndReleaseMenuItemOwner.Handle(_items);
			_items.Parent = this;
		}


		/// <summary>
		/// Returns the items collection.
		/// </summary>
		public MenuItemCollection Items
		{
			get { return _items; }
		}


		/// <summary>
		/// Returns or sets the default name of this popup item, used if no localized name is found.
		/// </summary>
		public string Text
		{
			get { return _stText; }
			set
			{
                if (value == null)
					throw new ArgumentNullException();
                
                _stText = value;
			}
		}


		public CultureInfo[] GetLocalizationCultures()
		{
			LList<CultureInfo> cultures = new LList<CultureInfo>();
			// A null table means there are no localized texts, so the result is an empty array.
			if (_localizedTexts != null)
				foreach (DictionaryEntry entry in _localizedTexts)
					cultures.Add((CultureInfo)entry.Key);
			return cultures.ToArray();
		}


		public string GetLocalizedText(CultureInfo cultureInfo, bool bResolve)
		{
			if (cultureInfo == null)
				throw new ArgumentNullException("cultureInfo");

			if (_localizedTexts != null && _localizedTexts.ContainsKey(cultureInfo))
				return (string)_localizedTexts[cultureInfo];

			// Without resolving, a missing culture gives an empty string instead of a fallback
			// text.
			if (!bResolve)
				return string.Empty;

			// InvariantCulture ends the walk; because its Parent is itself, the recursion would
			// not stop without this check. For example, for "de-CH" with only "de" stored, the
			// call returns the "de" text; with nothing stored, it goes from de-CH to de to
			// invariant and returns _stText.
			if (cultureInfo.Equals(CultureInfo.InvariantCulture))
				return _stText;

			return GetLocalizedText(cultureInfo.Parent, bResolve);
		}


		public string GetLocalizedText()
		{
			// Uses the calling thread's UI culture and falls back through its parent cultures.
			return GetLocalizedText(Thread.CurrentThread.CurrentUICulture, true);
		}



		public void SetLocalizedText(CultureInfo cultureInfo, string stText)
		{
			if (cultureInfo == null)
				throw new ArgumentNullException("cultureInfo");
			if (stText == null)
				throw new ArgumentNullException("stText");

			// An empty text deletes the entry instead of storing it. Once the table is empty it
			// goes back to null, so GetLocalizationCultures and the other null checks treat the
			// item as having no texts.
			if (stText.Length == 0)
			{
				if (_localizedTexts != null && _localizedTexts.Contains(cultureInfo))
					_localizedTexts.Remove(cultureInfo);
				if (_localizedTexts != null && _localizedTexts.Count == 0)
					_localizedTexts = null;
			}
			else
			{
				if (_localizedTexts == null)
					_localizedTexts = new Hashtable();
				_localizedTexts[cultureInfo] = stText;
			}
		}


		public void ClearLocalizedTexts()
		{
			// Drops every per-culture text; the default text is kept.
			_localizedTexts = null;
		}


		public override void Accept(IMenuItemVisitor visitor)
		{
			if (visitor == null)
				throw new ArgumentNullException("visitor");
			visitor.Visit(this);
		}


		#region IPopupMenuItem Members

		string IPopupMenuItem.DefaultName
		{
			get { return _stText; }
		}


		IDictionary<CultureInfo, string> IPopupMenuItem.LocalizedNames
		{
			get
			{
				// The table is created on demand so that writes through the returned wrapper land
				// in this item's own table. The wrapper is a live view, not a copy.
				if (_localizedTexts == null)
					_localizedTexts = new Hashtable();
				return new CultureInfoToStringHashtableWrapper(_localizedTexts);
			}
		}

		IList<IMenuItemBase> IPopupMenuItem.Items
		{
			get { return _items; }
		}
		
		#endregion


		#region IPopupMenuItem2 Members
		/// <summary>
		/// Writes the same default text that Text returns and that GetLocalizedText falls back to.
		/// </summary>
		void IPopupMenuItem2.SetDefaultName(string stDefaultName)
		{
			_stText = stDefaultName;
		}
		#endregion


		/// <summary>
		/// Adapts the untyped Hashtable to a typed dictionary by casting keys and values when they
		/// are read.
		/// </summary>
		private class CultureInfoToStringHashtableWrapper : IDictionary<CultureInfo, string>
		{
			private readonly Hashtable _table;

			internal CultureInfoToStringHashtableWrapper(Hashtable table)
			{
				if (table == null)
					throw new ArgumentNullException("table");
				_table = table;
			}

			public void Add(CultureInfo key, string value)
			{
				_table.Add(key, value);
			}

			public bool ContainsKey(CultureInfo key)
			{
				return _table.ContainsKey(key);
			}

			public ICollection<CultureInfo> Keys
			{
				get { return new CultureInfoCollectionWrapper(_table.Keys); }
			}

			public bool Remove(CultureInfo key)
			{
				// Hashtable.Remove returns nothing, so the key is checked first in order to report
				// whether anything was removed.
				if (ContainsKey(key))
				{
					_table.Remove(key);
					return true;
				}
				
				return false;
			}

			public bool TryGetValue(CultureInfo key, out string value)
			{
				if (ContainsKey(key))
				{
					value = (string)_table[key];
					return true;
				}
				else
				{
					value = null;
					return false;
				}
			}

			public ICollection<string> Values
			{
				get { return new StringCollectionWrapper(_table.Values); }
			}

			public string this[CultureInfo key]
			{
				get
				{
					// A missing key throws KeyNotFoundException, as IDictionary expects, whereas
					// the Hashtable indexer returns null.
					if (!ContainsKey(key))
						throw new KeyNotFoundException();
					return (string)_table[key];
				}
				set
				{
					_table[key] = value;
				}
			}

			public void Add(KeyValuePair<CultureInfo, string> item)
			{
				Add(item.Key, item.Value);
			}

			public void Clear()
			{
				_table.Clear();
			}

			public bool Contains(KeyValuePair<CultureInfo, string> item)
			{
				// Only the key is compared; the value in item is not checked.
				return ContainsKey(item.Key);
			}

			public void CopyTo(KeyValuePair<CultureInfo, string>[] array, int arrayIndex)
			{
				// Builds a snapshot of all pairs first and then copies that snapshot into array.
				LList<KeyValuePair<CultureInfo,string>> list = new LList<KeyValuePair<CultureInfo,string>>();

				foreach (CultureInfo cultureInfo in _table.Keys)
					list.Add(new KeyValuePair<CultureInfo,string>(cultureInfo, this[cultureInfo]));

				list.CopyTo(array, arrayIndex);
			}

			public int Count
			{
				get { return _table.Count; }
			}

			public bool IsReadOnly
			{
				get { return _table.IsReadOnly; }
			}

			public bool Remove(KeyValuePair<CultureInfo, string> item)
			{
				return Remove(item.Key);
			}

			public IEnumerator<KeyValuePair<CultureInfo, string>> GetEnumerator()
			{
				// Enumerates a copy, so changing the table during enumeration does not disturb the
				// loop.
				Dictionary<CultureInfo, string> localizedTexts = new Dictionary<CultureInfo, string>();

				foreach (CultureInfo cultureInfo in _table.Keys)
					localizedTexts[cultureInfo] = this[cultureInfo];

				return localizedTexts.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}


		/// <summary>
		/// Read-only view over the Hashtable's live key collection; any attempt to change it throws
		/// NotSupportedException.
		/// </summary>
		private class CultureInfoCollectionWrapper : ICollection<CultureInfo>
		{
			private readonly ICollection _coll;

			internal CultureInfoCollectionWrapper(ICollection coll)
			{
				if (coll == null)
					throw new ArgumentNullException("coll");
				_coll = coll;
			}

			public void Add(CultureInfo item)
			{
				throw new NotSupportedException();
			}

			public void Clear()
			{
				throw new NotSupportedException();
			}

			public bool Contains(CultureInfo item)
			{
				foreach (CultureInfo ci in _coll)
				{
					// Matches by reference, so an equal CultureInfo that is a different instance
					// is not found here, while ContainsKey on the dictionary would find it.
					if (object.ReferenceEquals(item, ci))
						return true;
				}

				return false;
			}

			public void CopyTo(CultureInfo[] array, int arrayIndex)
			{
				_coll.CopyTo(array, arrayIndex);
			}

			public int Count
			{
				get { return _coll.Count; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			public bool Remove(CultureInfo item)
			{
				throw new NotSupportedException();
			}

			public IEnumerator<CultureInfo> GetEnumerator()
			{
				// Copies the keys into a list so that the enumerator does not depend on the
				// underlying collection staying unchanged.
				LList<CultureInfo> list = new LList<CultureInfo>();

				foreach (CultureInfo ci in _coll)
					list.Add(ci);

				return list.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}


		/// <summary>
		/// The same kind of read-only view, over the table's values.
		/// </summary>
		private class StringCollectionWrapper : ICollection<string>
		{
			private readonly ICollection _coll;

			internal StringCollectionWrapper(ICollection coll)
			{
				if (coll == null)
					throw new ArgumentNullException("coll");
				_coll = coll;
			}

			public void Add(string item)
			{
				throw new NotSupportedException();
			}

			public void Clear()
			{
				throw new NotSupportedException();
			}

			public bool Contains(string item)
			{
				foreach (string s in _coll)
				{
					// String == compares by value, and a null item matches a null value.
					if (item == s)
						return true;
				}

				return false;
			}

			public void CopyTo(string[] array, int arrayIndex)
			{
				_coll.CopyTo(array, arrayIndex);
			}

			public int Count
			{
				get { return _coll.Count; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			public bool Remove(string item)
			{
				throw new NotSupportedException();
			}

			public IEnumerator<string> GetEnumerator()
			{
				LList<string> list = new LList<string>();

				foreach (string s in _coll)
					list.Add(s);

				return list.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}
}
