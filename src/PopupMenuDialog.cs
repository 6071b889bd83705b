/*
 * Edits one popup menu's default text and its per-language texts. InitializeAdd or InitializeEdit
 * fills the default text box and the working dictionary `_localizedTexts`. OnLoad then lists the
 * neutral languages and selects one. Picking a language loads that language's text into the second
 * text box, and edits there write back into the dictionary. GetResult hands out a copy of the
 * dictionary. The OK button is enabled only while the default text has a non-blank character.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Dialog to add or edit a popup menu: its default (unlocalized) text and one text per
	/// language. The texts are edited in a copy and handed out by <see cref="GetResult"/>.
	/// </summary>
	public class PopupMenuDialog : System.Windows.Forms.Form
	{
		#region Constructor
		public PopupMenuDialog()
		{
			InitializeComponent();
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Prepares the dialog for a new popup menu with no texts.
		/// </summary>
		public void InitializeAdd()
		{
			Initialize(Strings.AddPopupMenuCaption, string.Empty, null);
		}

		/// <summary>
		/// Prepares the dialog for an existing popup menu. The dictionary is copied, not changed.
		/// </summary>
		public void InitializeEdit(string unlocalizedText, IDictionary<CultureInfo, string> localizedTexts)
		{
			Initialize(Strings.EditPopupMenuCaption, unlocalizedText, localizedTexts);
		}

		/// <summary>
		/// The texts as edited; only languages with a non-empty text are in the dictionary.
		/// </summary>
		public void GetResult(out string unlocalizedText, out IDictionary<CultureInfo, string> localizedTexts)
		{
			unlocalizedText = _textTextBox.Text;
			// A copy, so later edits in the dialog and changes by the caller do not affect each
			// other.
			localizedTexts = new Dictionary<CultureInfo, string>(_localizedTexts);
		}
		#endregion

		#region Overridden methods
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
			{
				// The invariant culture is among the neutral cultures but stands for no language,
				// so it is not offered.
				if (!culture.Equals(CultureInfo.InvariantCulture))
					_languageComboBox.Items.Add(culture);
			}
			// Setting the item raises SelectedIndexChanged, which loads that language's text and
			// stores the choice again. A stored culture that is null or not in the list leaves
			// nothing selected, so the first language is taken.
			_languageComboBox.SelectedItem = OptionsHelper.LastSelectedCulture;
			if (_languageComboBox.SelectedItem == null && _languageComboBox.Items.Count > 0)
				_languageComboBox.SelectedIndex = 0;

			UpdateOkButton();
		}
		#endregion

		#region Event handlers
		private void OnTextTextBoxTextChanged(object sender, EventArgs e)
		{
			UpdateOkButton();
		}

		private void OnLanguageComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			CultureInfo culture = _languageComboBox.SelectedItem as CultureInfo;
			if (culture == null)
				return;

			string stText;
			_localizedTexts.TryGetValue(culture, out stText);
			// The flag makes OnLocalizedTextTextBoxTextChanged ignore this programmatic change
			// instead of treating it as an edit.
			_bLoadingLocalizedText = true;
			_localizedTextTextBox.Text = stText ?? string.Empty;
			_bLoadingLocalizedText = false;
			OptionsHelper.LastSelectedCulture = culture;
		}

		private void OnLocalizedTextTextBoxTextChanged(object sender, EventArgs e)
		{
			CultureInfo culture = _languageComboBox.SelectedItem as CultureInfo;
			if (culture == null || _bLoadingLocalizedText)
				return;

			// Clearing a language's text removes its entry. This keeps the rule, also applied in
			// Initialize, that the dictionary holds only non-empty texts.
			if (_localizedTextTextBox.Text.Length > 0)
				_localizedTexts[culture] = _localizedTextTextBox.Text;
			else
				_localizedTexts.Remove(culture);
		}
		#endregion

		#region Private methods
		private void Initialize(string stCaption, string unlocalizedText, IDictionary<CultureInfo, string> localizedTexts)
		{
			Text = stCaption;
			_textTextBox.Text = unlocalizedText ?? string.Empty;
			_localizedTexts.Clear();
			if (localizedTexts != null)
			{
				foreach (KeyValuePair<CultureInfo, string> kvp in localizedTexts)
				{
					if (kvp.Key != null && !string.IsNullOrEmpty(kvp.Value))
						_localizedTexts[kvp.Key] = kvp.Value;
				}
			}
		}

		/// <summary>
		/// A popup menu needs a default text.
		/// </summary>
		private void UpdateOkButton()
		{
			// Trimming makes a text of spaces only, such as "  ", count as empty. GetResult still
			// returns the text untrimmed.
			_okButton.Enabled = _textTextBox.Text.Trim().Length > 0;
		}

		private void InitializeComponent()
		{
			_textLabel = new Label();
			_textTextBox = new TextBox();
			_languageLabel = new Label();
			_languageComboBox = new ComboBox();
			_localizedTextTextBox = new TextBox();
			_okButton = new Button();
			_cancelButton = new Button();
			SuspendLayout();

			_textLabel.AutoSize = true;
			_textLabel.Location = new Point(12, 15);
			_textLabel.Text = Strings.Text;

			_textTextBox.Location = new Point(100, 12);
			_textTextBox.Size = new Size(280, 20);
			_textTextBox.TabIndex = 0;
			_textTextBox.TextChanged += OnTextTextBoxTextChanged;

			_languageLabel.AutoSize = true;
			_languageLabel.Location = new Point(12, 45);
			_languageLabel.Text = Strings.Language;

			_languageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			_languageComboBox.Location = new Point(100, 42);
			_languageComboBox.Size = new Size(120, 21);
			_languageComboBox.Sorted = true;
			_languageComboBox.TabIndex = 1;
			_languageComboBox.SelectedIndexChanged += OnLanguageComboBoxSelectedIndexChanged;

			_localizedTextTextBox.Location = new Point(226, 42);
			_localizedTextTextBox.Size = new Size(154, 20);
			_localizedTextTextBox.TabIndex = 2;
			_localizedTextTextBox.TextChanged += OnLocalizedTextTextBoxTextChanged;

			_okButton.DialogResult = DialogResult.OK;
			_okButton.Location = new Point(224, 80);
			_okButton.Size = new Size(75, 23);
			_okButton.TabIndex = 3;
			_okButton.Text = Strings.OK;

			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Location = new Point(305, 80);
			_cancelButton.Size = new Size(75, 23);
			_cancelButton.TabIndex = 4;
			_cancelButton.Text = Strings.CancelText;

			AcceptButton = _okButton;
			CancelButton = _cancelButton;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(392, 115);
			Controls.Add(_textLabel);
			Controls.Add(_textTextBox);
			Controls.Add(_languageLabel);
			Controls.Add(_languageComboBox);
			Controls.Add(_localizedTextTextBox);
			Controls.Add(_okButton);
			Controls.Add(_cancelButton);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PopupMenuDialog";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		#region Private fields
		private readonly Dictionary<CultureInfo, string> _localizedTexts = new Dictionary<CultureInfo, string>();
		private bool _bLoadingLocalizedText;
		private Label _textLabel;
		private TextBox _textTextBox;
		private Label _languageLabel;
		private ComboBox _languageComboBox;
		private TextBox _localizedTextTextBox;
		private Button _okButton;
		private Button _cancelButton;
		#endregion
	}
}
