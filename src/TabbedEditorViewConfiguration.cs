/*
 * Serializable collection of persisted editor views, held in an ArrayList that is stored under a
 * fixed name and deep-copied on duplication.
 */
using System;
using System.Collections;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{CFB70FDC-802B-4ee6-B0F7-35F7E87C6555}")]
	[StorageVersion("3.3.0.0")]
	public class TabbedEditorViewConfiguration : GenericObject2
	{
		public PersistentEditorView[] EditorViews
		{
			get
			{
				// Returns a fresh array, so callers who change it do not alter the stored list,
				// though the view objects themselves are shared.
				PersistentEditorView[] acpeViews = new PersistentEditorView[_persistentEditorViews.Count];
				_persistentEditorViews.CopyTo(acpeViews);
				return acpeViews;
			}
		}
		public void AddEditorView(PersistentEditorView pev)
		{
			_persistentEditorViews.Add(pev);
		}

		[DefaultSerialization("PersistentEditorViews")]
		[StorageVersion("3.3.0.0")]
		[DefaultDuplication(DuplicationMethod.Deep)]
		private readonly ArrayList _persistentEditorViews = new ArrayList();
	}
}
