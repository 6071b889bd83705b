/*
 * Two modal customization dialogs are built on designer-generated layouts.
 * CustomizationResetDialog exposes three check boxes as boolean properties and keeps its OK button
 * enabled only while at least one of them is ticked. CustomizationTextDialog must receive a
 * PopupMenuItem through Initialize before it is shown. From then on, every edit in its text boxes
 * is written straight into that item, so closing the dialog only dismisses it. The language list
 * is filled on load, and the chosen culture is remembered in OptionsHelper.LastSelectedCulture
 * across dialog instances.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Hook;
using PELTELOR.ElreVia.Core.Commands;
namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Dialog to reset frame customizations.
	/// </summary>
	[AssociatedOnlineHelpTopicAttribute("core.Frame.Preferences.Customize.chm::/core_frame_preferences_customize_home.htm")]
	public class CustomizationResetDialog : System.Windows.Forms.Form
	{
		#region Constructor & Dispose
		public CustomizationResetDialog()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// Reads and writes the check box directly, so a caller can preset the choice before
		/// showing the dialog and read it back afterwards. Setting a different value also runs
		/// OnCheckedChanged.
		/// </summary>
		public bool ResetMenu
		{
			get
			{
				return this._menuCheckBox.Checked;
			}
			set
			{
				this._menuCheckBox.Checked = value;
			}
		}

		public bool ResetKeyboard
		{
			get
			{
				return this._keyboardCheckBox.Checked;
			}
			set
			{
				this._keyboardCheckBox.Checked = value;
			}
		}

		public bool ResetToolbars
		{
			get
			{
				return this._toolbarsCheckBox.Checked;
			}
			set
			{
				this._toolbarsCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizationResetDialog));
			this._menuCheckBox = new System.Windows.Forms.CheckBox();
			this._keyboardCheckBox = new System.Windows.Forms.CheckBox();
			this._toolbarsCheckBox = new System.Windows.Forms.CheckBox();
			this._groupBox = new System.Windows.Forms.GroupBox();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this._groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _menuCheckBox
			// 
			this._menuCheckBox.AccessibleDescription = null;
			this._menuCheckBox.AccessibleName = null;
			resources.ApplyResources(this._menuCheckBox, "_menuCheckBox");
			this._menuCheckBox.BackgroundImage = null;
			this._menuCheckBox.Font = null;
			this._menuCheckBox.Name = "_menuCheckBox";
			this._menuCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
			// 
			// _keyboardCheckBox
			// 
			this._keyboardCheckBox.AccessibleDescription = null;
			this._keyboardCheckBox.AccessibleName = null;
			resources.ApplyResources(this._keyboardCheckBox, "_keyboardCheckBox");
			this._keyboardCheckBox.BackgroundImage = null;
			this._keyboardCheckBox.Font = null;
			this._keyboardCheckBox.Name = "_keyboardCheckBox";
			this._keyboardCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
			// 
			// _toolbarsCheckBox
			// 
			this._toolbarsCheckBox.AccessibleDescription = null;
			this._toolbarsCheckBox.AccessibleName = null;
			resources.ApplyResources(this._toolbarsCheckBox, "_toolbarsCheckBox");
			this._toolbarsCheckBox.BackgroundImage = null;
			this._toolbarsCheckBox.Font = null;
			this._toolbarsCheckBox.Name = "_toolbarsCheckBox";
			this._toolbarsCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
			// 
			// _groupBox
			// 
			this._groupBox.AccessibleDescription = null;
			this._groupBox.AccessibleName = null;
			resources.ApplyResources(this._groupBox, "_groupBox");
			this._groupBox.BackgroundImage = null;
			this._groupBox.Controls.Add(this._toolbarsCheckBox);
			this._groupBox.Controls.Add(this._menuCheckBox);
			this._groupBox.Controls.Add(this._keyboardCheckBox);
			this._groupBox.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
			this._groupBox.Font = null;
			this._groupBox.Name = "_groupBox";
			this._groupBox.TabStop = false;
			// 
			// _okButton
			// 
			this._okButton.AccessibleDescription = null;
			this._okButton.AccessibleName = null;
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.BackgroundImage = null;
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Font = null;
			this._okButton.Name = "_okButton";
			// 
			// _cancelButton
			// 
			this._cancelButton.AccessibleDescription = null;
			this._cancelButton.AccessibleName = null;
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.BackgroundImage = null;
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Font = null;
			this._cancelButton.Name = "_cancelButton";
			// 
			// CustomizationResetDialog
			// 
			this.AcceptButton = this._okButton;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._groupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomizationResetDialog";
			this.ShowInTaskbar = false;
			this._groupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void OnCheckedChanged(object sender, System.EventArgs e)
		{
			// Recomputed from all three properties on every check box change. For example, menu
			// false, keyboard true and toolbars false gives true, while all three false disables
			// OK.
			this._okButton.Enabled = this.ResetMenu || this.ResetKeyboard	|| this.ResetToolbars;
		}
	
		#region Fields

		private System.Windows.Forms.CheckBox _menuCheckBox;
		private System.Windows.Forms.CheckBox _keyboardCheckBox;
		private System.Windows.Forms.CheckBox _toolbarsCheckBox;
		private System.Windows.Forms.GroupBox _groupBox;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.ComponentModel.Container components = null;

		#endregion
	}

	/// <summary>
	/// Dialog to customize the text of a menu item.
	/// </summary>
	[AssociatedOnlineHelpTopicAttribute("core.Frame.Preferences.Customize.chm::/core_frame_preferences_customize_home.htm")]
	public class CustomizationTextDialog : System.Windows.Forms.Form
	{
		#region Constructor & Dispose
		public CustomizationTextDialog()
		{
			InitializeComponent();
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Must run before the dialog is shown, because OnLoad and every handler read
		/// _popupMenuItem. A null argument throws instead of leaving the dialog uninitialized.
		/// </summary>
		public void Initialize(PopupMenuItem popupMenuItem)
		{
			if (popupMenuItem == null)
			{
				throw new System.ArgumentNullException("popupMenuItem");
			}
			_popupMenuItem = popupMenuItem;
		}
		#endregion

		#region Overridden methods
		protected override void OnLoad(System.EventArgs e)
		{
			// Initialization must be complete before calling the base class' OnLoad method because it will make the dialog visible.
			if (_popupMenuItem == null)
			{
				throw new System.InvalidOperationException("This dialog has not been initialized yet.");
			}

			base.OnLoad(e);

			// Only neutral cultures are offered, minus the invariant one. The combo box is sorted,
			// so index 0 is the first entry in sorted order rather than the first culture returned
			// here.
			CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
			Debug.Assert(cultures != null);
			foreach (CultureInfo culture in cultures)
			{
				if (!culture.Equals(CultureInfo.InvariantCulture))
				{
					_languageComboBox.Items.Add(culture);
				}
			}
			// If the remembered culture is null or not among the items, SelectedItem stays null
			// and the first entry is chosen instead. Either assignment raises
			// SelectedIndexChanged, which loads that culture's text and stores the culture back as
			// the last selection.
			_languageComboBox.SelectedItem = OptionsHelper.LastSelectedCulture;
			if (_languageComboBox.SelectedItem == null)
			{
				_languageComboBox.SelectedIndex = 0;
			}
			// Setting the text raises TextChanged, which writes the same value back into the menu
			// item.
			_defaultTextTextBox.Text = _popupMenuItem.Text;
		}
		#endregion

		#region Event handlers
		private void _defaultTextTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Edits apply to the menu item as they are typed. The dialog keeps no copy to restore,
			// and its only button closes with OK for both Enter and Escape.
			_popupMenuItem.Text = _defaultTextTextBox.Text;
		}

		private void _localizedTextTextBox_TextChanged(object sender, System.EventArgs e)
		{
			CultureInfo culture = _languageComboBox.SelectedItem as CultureInfo;
			Debug.Assert(culture != null);
			_popupMenuItem.SetLocalizedText(culture, _localizedTextTextBox.Text);
		}
		
		private void _languageComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CultureInfo culture = _languageComboBox.SelectedItem as CultureInfo;
			Debug.Assert(culture != null);
			// Assigning the text box raises its TextChanged handler, which stores the just-loaded
			// text for the same culture again before LastSelectedCulture is updated.
			_localizedTextTextBox.Text = _popupMenuItem.GetLocalizedText(culture, false);
			OptionsHelper.LastSelectedCulture = culture;
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizationTextDialog));
			this._defaultTextTextBox = new System.Windows.Forms.TextBox();
			this._defaultTextLabel = new System.Windows.Forms.Label();
			this._groupBox = new System.Windows.Forms.GroupBox();
			this._localizedTextLabel = new System.Windows.Forms.Label();
			this._localizedTextTextBox = new System.Windows.Forms.TextBox();
			this._languageLabel = new System.Windows.Forms.Label();
			this._languageComboBox = new System.Windows.Forms.ComboBox();
			this._closeButton = new System.Windows.Forms.Button();
			this._groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _defaultTextTextBox
			// 
			this._defaultTextTextBox.AccessibleDescription = null;
			this._defaultTextTextBox.AccessibleName = null;
			resources.ApplyResources(this._defaultTextTextBox, "_defaultTextTextBox");
			this._defaultTextTextBox.BackgroundImage = null;
			this._defaultTextTextBox.Font = null;
			this._defaultTextTextBox.Name = "_defaultTextTextBox";
			this._defaultTextTextBox.TextChanged += new System.EventHandler(this._defaultTextTextBox_TextChanged);
			// 
			// _defaultTextLabel
			// 
			this._defaultTextLabel.AccessibleDescription = null;
			this._defaultTextLabel.AccessibleName = null;
			resources.ApplyResources(this._defaultTextLabel, "_defaultTextLabel");
			this._defaultTextLabel.Font = null;
			this._defaultTextLabel.Name = "_defaultTextLabel";
			// 
			// _groupBox
			// 
			this._groupBox.AccessibleDescription = null;
			this._groupBox.AccessibleName = null;
			resources.ApplyResources(this._groupBox, "_groupBox");
			this._groupBox.BackgroundImage = null;
			this._groupBox.Controls.Add(this._localizedTextLabel);
			this._groupBox.Controls.Add(this._localizedTextTextBox);
			this._groupBox.Controls.Add(this._languageLabel);
			this._groupBox.Controls.Add(this._languageComboBox);
			this._groupBox.Font = null;
			this._groupBox.Name = "_groupBox";
			this._groupBox.TabStop = false;
			// 
			// _localizedTextLabel
			// 
			this._localizedTextLabel.AccessibleDescription = null;
			this._localizedTextLabel.AccessibleName = null;
			resources.ApplyResources(this._localizedTextLabel, "_localizedTextLabel");
			this._localizedTextLabel.Font = null;
			this._localizedTextLabel.Name = "_localizedTextLabel";
			// 
			// _localizedTextTextBox
			// 
			this._localizedTextTextBox.AccessibleDescription = null;
			this._localizedTextTextBox.AccessibleName = null;
			resources.ApplyResources(this._localizedTextTextBox, "_localizedTextTextBox");
			this._localizedTextTextBox.BackgroundImage = null;
			this._localizedTextTextBox.Font = null;
			this._localizedTextTextBox.Name = "_localizedTextTextBox";
			this._localizedTextTextBox.TextChanged += new System.EventHandler(this._localizedTextTextBox_TextChanged);
			// 
			// _languageLabel
			// 
			this._languageLabel.AccessibleDescription = null;
			this._languageLabel.AccessibleName = null;
			resources.ApplyResources(this._languageLabel, "_languageLabel");
			this._languageLabel.Font = null;
			this._languageLabel.Name = "_languageLabel";
			// 
			// _languageComboBox
			// 
			this._languageComboBox.AccessibleDescription = null;
			this._languageComboBox.AccessibleName = null;
			resources.ApplyResources(this._languageComboBox, "_languageComboBox");
			this._languageComboBox.BackgroundImage = null;
			this._languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._languageComboBox.Font = null;
			this._languageComboBox.FormattingEnabled = true;
			this._languageComboBox.Name = "_languageComboBox";
			this._languageComboBox.Sorted = true;
			this._languageComboBox.SelectedIndexChanged += new System.EventHandler(this._languageComboBox_SelectedIndexChanged);
			// 
			// _closeButton
			// 
			this._closeButton.AccessibleDescription = null;
			this._closeButton.AccessibleName = null;
			resources.ApplyResources(this._closeButton, "_closeButton");
			this._closeButton.BackgroundImage = null;
			this._closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._closeButton.Font = null;
			this._closeButton.Name = "_closeButton";
			this._closeButton.UseVisualStyleBackColor = true;
			// 
			// CustomizationTextDialog
			// 
			this.AcceptButton = this._closeButton;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.CancelButton = this._closeButton;
			this.Controls.Add(this._closeButton);
			this.Controls.Add(this._groupBox);
			this.Controls.Add(this._defaultTextLabel);
			this.Controls.Add(this._defaultTextTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomizationTextDialog";
			this.ShowInTaskbar = false;
			this._groupBox.ResumeLayout(false);
			this._groupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Private fields
		private PopupMenuItem _popupMenuItem;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox _defaultTextTextBox;
		private System.Windows.Forms.Label _defaultTextLabel;
		private System.Windows.Forms.GroupBox _groupBox;
		private System.Windows.Forms.Label _localizedTextLabel;
		private System.Windows.Forms.TextBox _localizedTextTextBox;
		private System.Windows.Forms.Label _languageLabel;
		private System.Windows.Forms.ComboBox _languageComboBox;
		private System.Windows.Forms.Button _closeButton;
		#endregion
	}
}
