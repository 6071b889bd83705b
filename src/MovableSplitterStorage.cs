/*
 * Saves a view's splitter state under a subkey named by a persistence Guid and brings it back
 * later. Store writes two minimized flags and, for views with a ratio, that ratio. Restore reads
 * these into nullable proposals and hands them, with the caller's defaults, to each initializer in
 * APEnvironment.MovableSplitterInitializers in turn. The first that returns true ends the restore;
 * if none does, the nested default initializer applies them.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{

	class MovableSplitterStorage : IMovableSplitterStorage
	{
	
		private static readonly string PANEL1_MINIMIZED          = "Panel1Minimized";
		private static readonly string PANEL2_MINIMIZED          = "Panel2Minimized";
		private static readonly string RESTORED_SPLITTER_RATIO   = "RestoredSplitterRatio";
		
		/// <summary>
		/// Holds no state, so a single shared instance serves every restore.
		/// </summary>
		private static readonly IMovableSplitterInitializer DEFAULT_INITIALIZER = new DefaultMovableSplitterInitializer();

		#region IMovableSplitterStorage Members

        public void StoreSplitterParameters(IViewHasMovableSplitter view, IOptionKey optionKey, System.Guid persistenceGuid)
        {
			if(view == null)
				throw new ArgumentNullException("view");
			if(optionKey == null)
				throw new ArgumentNullException("optionKey");
			
			// Restore opens a subkey with this same Guid string, so each splitter keeps its own
			// settings.
			IOptionKey subKey = optionKey.CreateSubKey(persistenceGuid.ToString());
			
			// The position is kept as two flags rather than the enum value; NotMinimized is stored
			// as both flags false.
			subKey[PANEL1_MINIMIZED] = view.MovableSplitterPosition == MovableSplitterPosition.Panel1Minimized;
			subKey[PANEL2_MINIMIZED] = view.MovableSplitterPosition == MovableSplitterPosition.Panel2Minimized;
			// The ratio is written only for views that expose it, and restore treats it as
			// optional, so other views still get their saved position back.
			if(view is IViewHasMovableSplitter2)
				subKey[RESTORED_SPLITTER_RATIO] = ((IViewHasMovableSplitter2) view).RestoredSplitterRatio;
		}

		
		public void RestoreSplitterParameters(IViewHasMovableSplitter view, IOptionKey optionKey, System.Guid persistenceGuid, MovableSplitterPosition defaultPosition, float defaultRatio)
		{
			if(view == null)
				throw new ArgumentNullException("view");
			if(optionKey == null)
				throw new ArgumentNullException("optionKey");
			
			// Null means "nothing saved", which lets initializers tell a missing value apart from
			// a saved one.
			MovableSplitterPosition? initialPosition = null;
			double? initialSplitterRatio = null;
			
			if(optionKey.HasSubKey(persistenceGuid.ToString()))
			{
				IOptionKey subKey = optionKey.OpenSubKey(persistenceGuid.ToString());
				
				// Both flags must be present with the expected types, or nothing is restored
				// and both proposals stay null. The ratio is optional, since views that never
				// stored one still have their position restored.
				if(subKey.HasValue(PANEL1_MINIMIZED, typeof(bool)) && subKey.HasValue(PANEL2_MINIMIZED, typeof(bool)))
				{
					bool restorePanel1Minimized = (bool) subKey[PANEL1_MINIMIZED];
					bool restorePanel2Minimized = (bool) subKey[PANEL2_MINIMIZED];
					
					// Panel1 is checked first, so if both flags were true the result is
					// Panel1Minimized.
					if(restorePanel1Minimized)
						initialPosition = MovableSplitterPosition.Panel1Minimized;
					else if(restorePanel2Minimized)
						initialPosition = MovableSplitterPosition.Panel2Minimized;
					else
						initialPosition = MovableSplitterPosition.NotMinimized;
					
					if(subKey.HasValue(RESTORED_SPLITTER_RATIO, typeof(double)))
						initialSplitterRatio = (double) subKey[RESTORED_SPLITTER_RATIO];
				}
			}
			
			
			// Order matters: the first initializer that returns true handles the view, and the
			// default initializer is skipped.
			foreach(IMovableSplitterInitializer initializer in APEnvironment.MovableSplitterInitializers)
			{
				if(initializer.Initialize(view, initialPosition, initialSplitterRatio, defaultPosition, defaultRatio))
				{
					return;
				}
			}
			
			DEFAULT_INITIALIZER.Initialize(view, initialPosition, initialSplitterRatio, defaultPosition, defaultRatio);
		}


        #endregion
		
		
		private class DefaultMovableSplitterInitializer : IMovableSplitterInitializer
		{
			/// <summary>
			/// Saved values win over the caller's defaults, and position and ratio are chosen
			/// separately. For example, if flags were saved but no ratio, the view gets its saved
			/// position with the default ratio. It always returns true, because it is the last
			/// resort.
			/// </summary>
			public bool Initialize(IViewHasMovableSplitter view, MovableSplitterPosition? positionProposalFromOptions, double? ratioProposalFromOptions, MovableSplitterPosition positionProposalFromImplementation, double ratioProposalFromImplementation)
			{
				if(positionProposalFromOptions.HasValue)
					view.MovableSplitterPosition = positionProposalFromOptions.Value;
				else
					view.MovableSplitterPosition = positionProposalFromImplementation;
				
				
				IViewHasMovableSplitter2 view2 = view as IViewHasMovableSplitter2;
				
				if(view2 != null)
				{
					if(ratioProposalFromOptions.HasValue)
						view2.RestoredSplitterRatio = ratioProposalFromOptions.Value;
					else
						view2.RestoredSplitterRatio = ratioProposalFromImplementation;
				}
				
				return true;
			}
		}
	}
}
