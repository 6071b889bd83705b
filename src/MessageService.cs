using System;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// The frame's message service. Messages and prompts are shown in a
	/// <see cref="MessageBoxWithDetails"/>, prompts with a checked list in an
	/// <see cref="ExtMessageBox"/> and choices among 2–6 options in a
	/// <see cref="MultipleChoiceMessageBox"/>; each box is owned by the active form and captioned
	/// with the product name.
	/// </summary>
	internal class MessageService : IMessageService2
	{
		public MessageService()
		{
		}

		#region IMessageService Member

		public void Error(string stMessage)
		{
			Show(stMessage, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
		}

		public void Warning(string stMessage)
		{
			Show(stMessage, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
		}

		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult)
		{
			MessageBoxButtons buttons;
			MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1;
			switch (choice)
			{
				case PromptChoice.Ok:
					buttons = MessageBoxButtons.OK;
					break;
				case PromptChoice.OkCancel:
					buttons = MessageBoxButtons.OKCancel;
					if (defaultResult == PromptResult.Cancel)
						defaultButton = MessageBoxDefaultButton.Button2;
					break;
				case PromptChoice.RetryCancel:
					buttons = MessageBoxButtons.RetryCancel;
					if (defaultResult == PromptResult.Cancel)
						defaultButton = MessageBoxDefaultButton.Button2;
					break;
				case PromptChoice.YesNo:
					buttons = MessageBoxButtons.YesNo;
					if (defaultResult == PromptResult.No)
						defaultButton = MessageBoxDefaultButton.Button2;
					break;
				case PromptChoice.YesNoCancel:
					buttons = MessageBoxButtons.YesNoCancel;
					if (defaultResult == PromptResult.No)
						defaultButton = MessageBoxDefaultButton.Button2;
					else if (defaultResult == PromptResult.Cancel)
						defaultButton = MessageBoxDefaultButton.Button3;
					break;
				case PromptChoice.AbortRetryIgnore:
					buttons = MessageBoxButtons.AbortRetryIgnore;
					if (defaultResult == PromptResult.Retry)
						defaultButton = MessageBoxDefaultButton.Button2;
					else if (defaultResult == PromptResult.Ignore)
						defaultButton = MessageBoxDefaultButton.Button3;
					break;
				default:
					throw new ArgumentOutOfRangeException("choice");
			}

			switch (Show(stMessage, buttons, MessageBoxIcon.Question, defaultButton))
			{
				case DialogResult.OK:
					return PromptResult.Ok;
				case DialogResult.Yes:
					return PromptResult.Yes;
				case DialogResult.No:
					return PromptResult.No;
				case DialogResult.Retry:
					return PromptResult.Retry;
				case DialogResult.Abort:
					return PromptResult.Abort;
				case DialogResult.Ignore:
					return PromptResult.Ignore;
				default:
					// Closing the box by other means gives the answer of its Esc button.
					if (choice == PromptChoice.Ok)
						return PromptResult.Ok;
					if (choice == PromptChoice.YesNo)
						return PromptResult.No;
					if (choice == PromptChoice.AbortRetryIgnore)
						return PromptResult.Ignore;
					return PromptResult.Cancel;
			}
		}

		#endregion

		/// <summary>
		/// Prompt with a checked list of items, every item checked at first. selection gets the
		/// checked state of each item, or null when the box was closed without an answer button.
		/// </summary>
		public PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, out bool[] selection)
		{
			using (ExtMessageBox box = new ExtMessageBox())
			{
				box.Initialize(MainForm.AppBaseName, stMessage, items, choice, defaultResult, detailsClickHandler, detailsClickArgs);
				box.ShowDialog(Form.ActiveForm);
				selection = box.Selection;
				return box.Result;
			}
		}

		/// <summary>
		/// Lets the user choose one of two to six options. Returns the index of the chosen option,
		/// or -1 when the box was cancelled.
		/// </summary>
		public int MultipleChoicePrompt(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
		{
			using (MultipleChoiceMessageBox box = new MultipleChoiceMessageBox())
			{
				box.Initialize(MainForm.AppBaseName, stMessage, options, nInitialSelection, bCancellable, detailsClickHandler, detailsClickArgs);
				return box.ShowDialog(Form.ActiveForm) == DialogResult.OK ? box.FinalSelection : -1;
			}
		}

		private static DialogResult Show(string stMessage, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return MessageBoxWithDetails.Show(Form.ActiveForm, stMessage, MainForm.AppBaseName, buttons, icon, defaultButton, null, null);
		}
	}
}
