/*
 * Base class for window commands that close editor views. Each subclass supplies its texts, icon
 * and batch command words, whether it depends on the active editor, and a sequence of views to
 * close. Enabled checks whether that sequence yields anything. IsVisible decides whether the
 * command belongs in a context menu or elsewhere. ExecuteBatch validates its arguments and then
 * passes each yielded view to the frame's CloseView.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	public abstract class AbstractCloseEditorsCommand : IStandardCommand
	{
		public abstract string Name { get; }
		



		public abstract string Description { get; }
		



		public abstract Icon SmallIcon { get; }
		



		public abstract string[] BatchCommand { get; }
		

		protected abstract bool DependsOnActiveEditor { get; }
		
		
		
		/// <summary>
		/// Enabled and ExecuteBatch each call this afresh, so a lazily yielded sequence reflects
		/// the views open at the time of the call.
		/// </summary>
		protected abstract IEnumerable<IView> GetViewsToClose();
		


		#region ICommand Members
		
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		



		public void AddedToUI() { }
		
		
		public void RemovedFromUI() { }
		
		
		public Guid Category { get { return WindowCommandCategory.Guid; } }
		
		public string ToolTipText { get { return this.Name; } }
		
		public Icon LargeIcon { get { return SmallIcon; } }
		
		public bool Enabled
		{
			get
			{
				// The loop returns true on the first yielded view, so a lazy sequence is advanced
				// only one step; an empty sequence disables the command.
				foreach (IView view in GetViewsToClose())
					return true;

				return false;
			}
		}
		
		public bool IsVisible(bool bContextMenu)
		{
			if (APEnvironment.Engine.Frame == null)
				return false;

			// Commands tied to the active editor show only in a context menu, and only when the
			// active view is editor-like and the main form reports InShowControlContextMenu; the
			// other commands show only outside context menus.
			if (DependsOnActiveEditor)
			{
                if (bContextMenu)
                {
                    if (Common.IsEditorLikeView(APEnvironment.Engine.Frame.ActiveView))
                    {
                        MainForm form = APEnvironment.Engine.Frame as MainForm;

                        if (form != null)
                            return form.InShowControlContextMenu;
                    }

                    return false;
                }
                    
				return false;
			}
			else
				return !bContextMenu;
		}

		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			// Arguments are checked before the frame, so a non-empty array throws the arguments
			// error even when there is no frame.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);

			foreach (IView view in GetViewsToClose())
				APEnvironment.Engine.Frame.CloseView(view);
		}

		#endregion
	}
}
