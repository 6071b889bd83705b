/*
 * Drives the frame's message service and its three boxes, MessageBoxWithDetails, ExtMessageBox and
 * MultipleChoiceMessageBox, through DialogDriver. The call that shows a modal box runs while a
 * callback finds the box's controls by name and answers with Enter or a button. After the box
 * closes, each test checks the returned result against that answer. Each test starts a FrameHost
 * and reaches MessageService through IFrame2, casting it to IMessageService2 for checked lists and
 * multiple choice. Argument checks are tested by calls that throw before any box appears.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>The frame's message service (IFrame2.MessageService) and its three message boxes.</summary>
	public class MessageBoxTests
	{
		// A prompt with a checked list; every item starts checked and the answer comes with the checked states.
		[Fact]
		public void CheckedListPromptReturnsTheAnswerAndTheCheckedItems()
		{
			using (var host = new FrameHost())
			{
				var messages = (IMessageService2)((IFrame2)host.Start()).MessageService;
				bool[] selection = null;
				// Starts as Cancel, so a Yes result can only come from the box.
				PromptResult result = PromptResult.Cancel;
				DialogDriver.WhileShown<ExtMessageBox>(
					() => result = messages.Prompt("Delete these objects?", new object[] { "A", "B", "C" }, PromptChoice.YesNo, PromptResult.Yes, null, null, out selection),
					box =>
					{
						Assert.Equal("ElreVia", box.Text);
						var list = DialogDriver.Find<CheckedListBox>(box, "_listBox");
						Assert.Equal(3, list.CheckedItems.Count);
						Assert.False(DialogDriver.Find<Button>(box, "_detailsButton").Visible);
						// Unchecking the middle of the three items gives the expected selection
						// true, false, true.
						list.SetItemChecked(1, false);
						// Enter gives the default answer passed to Prompt, Yes.
						DialogDriver.PressEnter(box);
					});
				Assert.Equal(PromptResult.Yes, result);
				Assert.Equal(new[] { true, false, true }, selection);
			}
		}

		// No items, and choices with three answers, are refused.
		[Fact]
		public void CheckedListPromptRefusesNoItemsAndThreeAnswerChoices()
		{
			using (var host = new FrameHost())
			{
				var messages = (IMessageService2)((IFrame2)host.Start()).MessageService;
				bool[] selection;
				Assert.Throws<ArgumentNullException>(() => messages.Prompt("?", null, PromptChoice.YesNo, PromptResult.Yes, null, null, out selection));
				// A list of items works only with two-answer choices such as YesNo.
				Assert.Throws<InvalidOperationException>(() => messages.Prompt("?", new object[] { "A" }, PromptChoice.YesNoCancel, PromptResult.Yes, null, null, out selection));
				Assert.Throws<InvalidOperationException>(() => messages.Prompt("?", new object[] { "A" }, PromptChoice.AbortRetryIgnore, PromptResult.Retry, null, null, out selection));
			}
		}

		// Errors, warnings and prompts show a MessageBoxWithDetails; Enter gives the default answer.
		[Fact]
		public void PromptsAndErrorsShowTheBoxWithDetails()
		{
			using (var host = new FrameHost())
			{
				IMessageService messages = ((IFrame2)host.Start()).MessageService;
				// Starts as Yes, so the No result can only come from the default answer.
				PromptResult result = PromptResult.Yes;
				DialogDriver.WhileShown<MessageBoxWithDetails>(
					() => result = messages.Prompt("Save the changes?", PromptChoice.YesNo, PromptResult.No),
					box =>
					{
						Assert.Equal("ElreVia", box.Text);
						Assert.Equal("Save the changes?", DialogDriver.Find<TextBox>(box, "_textBox").Text);
						Assert.False(DialogDriver.Find<Button>(box, "_detailsButton").Visible);
						DialogDriver.PressEnter(box);
					});
				Assert.Equal(PromptResult.No, result);

				string buttons = null;
				DialogDriver.WhileShown<MessageBoxWithDetails>(
					() => messages.Error("The file is missing."),
					box =>
					{
						// Collects the texts of the visible buttons; an error shows a single
						// button, OK.
						buttons = string.Join(",", box.Controls.OfType<Button>().Where(b => b.Visible).Select(b => b.Text));
						DialogDriver.PressEnter(box);
					});
				Assert.Equal(Strings.OK, buttons);
			}
		}

		// The Details button calls the caller's handler with the box; a default button the layout lacks sets none.
		[Fact]
		public void DetailsButtonCallsTheHandlerAndAMissingDefaultButtonSetsNone()
		{
			using (var host = new FrameHost())
			{
				host.Start();
				object detailsSender = null;
				DialogResult result = DialogResult.None;
				DialogDriver.WhileShown<MessageBoxWithDetails>(
					() => result = MessageBoxWithDetails.Show(null, "Failed.", "Caption", MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button3, (s, e) => detailsSender = s, EventArgs.Empty),
					box =>
					{
						Assert.Null(box.AcceptButton);
						DialogDriver.Find<Button>(box, "_detailsButton").PerformClick();
						Assert.Same(box, detailsSender);
						// With OKCancel, the cancel button closes the box with
						// DialogResult.Cancel.
						box.CancelButton.PerformClick();
					});
				Assert.Equal(DialogResult.Cancel, result);
			}
		}

		// One of three options, the second preselected; OK gives its index, Cancel -1.
		[Fact]
		public void MultipleChoicePromptReturnsTheChosenIndex()
		{
			using (var host = new FrameHost())
			{
				var messages = (IMessageService2)((IFrame2)host.Start()).MessageService;
				// -2 is neither a valid index nor the cancel value -1, so any change comes from
				// the prompt.
				int nChoice = -2;
				DialogDriver.WhileShown<MultipleChoiceMessageBox>(
					() => nChoice = messages.MultipleChoicePrompt("How should the object be inserted?", new[] { "A", "B", "C" }, 1, true, null, null),
					box =>
					{
						// The radio buttons are searched for recursively inside _mainPanel, one
						// per option, in order.
						var radios = box.Controls.Find("_mainPanel", true).Single().Controls.OfType<RadioButton>().ToArray();
						Assert.Equal(new[] { "A", "B", "C" }, radios.Select(r => r.Text));
						Assert.True(radios[1].Checked);
						DialogDriver.PressEnter(box);
					});
				Assert.Equal(1, nChoice);

				DialogDriver.WhileShown<MultipleChoiceMessageBox>(
					() => nChoice = messages.MultipleChoicePrompt("Again?", new[] { "A", "B" }, 0, true, null, null),
					box => box.CancelButton.PerformClick());
				// A cancelled prompt returns -1.
				Assert.Equal(-1, nChoice);
			}
		}

		// Fewer than two or more than six options and missing texts are refused; an initial index out of range selects the first.
		[Fact]
		public void MultipleChoicePromptChecksItsOptions()
		{
			using (var host = new FrameHost())
			{
				var messages = (IMessageService2)((IFrame2)host.Start()).MessageService;
				// One option and seven options are refused; counts from two to six are accepted.
				Assert.Throws<ArgumentException>(() => messages.MultipleChoicePrompt("?", new[] { "A" }, 0, true, null, null));
				Assert.Throws<ArgumentException>(() => messages.MultipleChoicePrompt("?", new[] { "1", "2", "3", "4", "5", "6", "7" }, 0, true, null, null));
				Assert.Throws<ArgumentNullException>(() => messages.MultipleChoicePrompt("?", null, 0, true, null, null));
				Assert.Throws<ArgumentNullException>(() => messages.MultipleChoicePrompt(null, new[] { "A", "B" }, 0, true, null, null));

				int nChoice = -2;
				DialogDriver.WhileShown<MultipleChoiceMessageBox>(
					() => nChoice = messages.MultipleChoicePrompt("?", new[] { "A", "B" }, 9, false, null, null),
					box =>
					{
						Assert.False(DialogDriver.Find<Button>(box, "_cancelButton").Enabled);
						DialogDriver.PressEnter(box);
					});
				Assert.Equal(0, nChoice);
			}
		}
	}
}
