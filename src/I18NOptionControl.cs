/*
 * Lets the user pick the program's startup culture and the online help culture, each either
 * following a default or set to a specific culture from a list. OnLoad fills both lists and sets
 * the radio buttons from ComponentManager.Singleton and the online help service. The radio
 * buttons' CheckedChanged handlers keep each combo box enabled only while its specific-culture
 * button is checked. Validate, which I18NOptionEditor.Save calls, checks the choices and writes
 * them straight back to those same two places, so checking and saving are one step.
 * CultureComboBoxItem wraps each culture so that list entries compare by culture alone.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;

using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Frame
{
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_dlg_options_int_set.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.Preferences.Options.chm::/Options_International_Settings.htm")]
	public class I18NOptionControl :
		System.Windows.Forms.UserControl,
		IValidateableControl
	{
		#region Private members

		private System.ComponentModel.IContainer components;
		private GroupBox _uiGroupBox;
		private RadioButton _uiSpecificCultureRadioButton;
		private ComboBox _uiComboBox;
		private RadioButton _uiOSRadioButton;
		private Label _uiLabel;
		private GroupBox _onlineHelpGroupBox;
		private RadioButton _onlineHelpSpecificCultureRadioButton;
		private ComboBox _onlineHelpComboBox;
		private RadioButton _onlineHelpUIRadioButton;

		#endregion Private members

		#region Construction/Destruction
		public I18NOptionControl()
		{
			InitializeComponent();
		}

		#endregion Construction/Destruction

		#region IValidateableControl

		/// <summary>
		/// Runs the UI check first. Because of the short-circuit &amp;&amp;, the online help
		/// settings are neither checked nor written when the UI part fails. A UI part that passes
		/// is already written, even if the online help part then fails. The cursor is restored in
		/// finally even if a step throws.
		/// </summary>
		public bool Validate(ref string stMessage, ref Control failedControl)
		{
			try
			{
				base.Cursor = Cursors.WaitCursor;
				return ValidateUISettings(ref stMessage, ref failedControl) && ValidateOnlineHelpSettings(ref stMessage, ref failedControl);
			}
			finally
			{
				base.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Writes the choice into ComponentManager.Singleton while checking it. Choosing the OS
		/// button leaves SpecificStartupCulture untouched, so the last specific culture is kept and
		/// preselected next time. Fails with the NoCultureSelected message, naming the combo box as
		/// the failed control, when the specific button is checked but nothing is selected.
		/// </summary>
		private bool ValidateUISettings(ref string stMessage, ref Control failedControl)
		{
			if (this._uiOSRadioButton.Checked)
			{
				ComponentManager.Singleton.SameStartupCultureAsOS = true;
				return true;
			}

			if (this._uiComboBox.SelectedItem == null)
			{
				stMessage = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoCultureSelected");
				failedControl = this._uiComboBox;
				return false;
			}

			ComponentManager.Singleton.SameStartupCultureAsOS = false;
			ComponentManager.Singleton.SpecificStartupCulture = ((CultureComboBoxItem)this._uiComboBox.SelectedItem).Culture;

			return true;
		}

		/// <summary>
		/// With no IOnlineHelpService2 there is nothing to save, so the check passes. A null
		/// ActiveCulture stores the UI-button choice, and InitializeOnlineHelpSettings reads null
		/// back the same way.
		/// </summary>
		private bool ValidateOnlineHelpSettings(ref string stMessage, ref Control failedControl)
		{
			IOnlineHelpService2 onlineHelpService = Common.CreateOnlineHelpService() as IOnlineHelpService2;
			if (onlineHelpService == null)
			{
				return true;
			}
			if (this._onlineHelpUIRadioButton.Checked)
			{
				onlineHelpService.ActiveCulture = null;
				return true;
			}
			if (this._onlineHelpComboBox.SelectedItem == null)
			{
				stMessage = APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings), "NoCultureSelected");
				failedControl = _onlineHelpComboBox;
				return false;
			}
			onlineHelpService.ActiveCulture = ((CultureComboBoxItem)this._onlineHelpComboBox.SelectedItem).Culture;
			return true;

		}
		#endregion IValidateableControl

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			try
			{
				base.Cursor = Cursors.WaitCursor;
				InitializeUISettings();
				InitializeOnlineHelpSettings();
			}
			finally
			{
				base.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// The languages offered in the UI settings combo box are either provided by 
		/// the OEM customization provider or are dynamically calculated..
		/// </summary>
		private void InitializeUISettings()
		{
			// Keys are the cultures to offer and values are display names; a null value makes
			// CultureComboBoxItem fall back to the culture's native name.
			IDictionary<CultureInfo, string> cultures;

			if (APEnvironment.Engine.OEMCustomization.HasValue(
				"Frame", "I18NOptionControlUICultures"))
			{
				cultures = (IDictionary<CultureInfo, string>)
					APEnvironment.Engine.OEMCustomization.GetValue(
					"Frame", "I18NOptionControlUICultures");
			}
			else
			{
				cultures = new Dictionary<CultureInfo, string>();
				// For each cached plug-in, the version allowed by the profile's constraint is
				// looked up and the cultures of that version are collected. Plug-ins without a
				// constraint, without versions or without a matching version are skipped. The
				// dictionary drops duplicates, and the invariant culture is left out. Example:
				// plug-ins offering {de-DE, en-US, invariant} and {de-DE} give the two entries
				// de-DE and en-US.
				foreach (Guid id in ComponentManager.Singleton.PlugInCache.GetPlugInsFast())
				{
					VersionConstraint constraint = APEnvironment.Profile.GetVersionConstraint(id);
					IEnumerable<Version> versions = ComponentManager.Singleton.PlugInCache.GetPlugInVersionsFast(id);
					if (constraint != null && versions != null)
					{
						Version version = constraint.FindVersionFast(versions);
						if (version != null)
						{
							PlugInName plugName = new PlugInName(id, version);
							foreach (CultureInfo culture in ComponentManager.Singleton.PlugInCache.GetPlugInInformation(plugName).CulturesFast)
							{
								if (!CultureInfo.InvariantCulture.Equals(culture))
								{
									cultures[culture] = null;
								}
							}
						}
					}
				}
				// The stored specific culture is added so it can still be shown and selected when
				// no plug-in offers it.
				if (!CultureInfo.InvariantCulture.Equals(ComponentManager.Singleton.SpecificStartupCulture))
				{
					cultures[ComponentManager.Singleton.SpecificStartupCulture] = null;
				}
			}
			
			foreach (KeyValuePair<CultureInfo, string> kvp in cultures)
			{
				CultureComboBoxItem comboBoxItem = new CultureComboBoxItem(kvp.Key, kvp.Value);
				this._uiComboBox.Items.Add(comboBoxItem);
			}

			if (ComponentManager.Singleton.SameStartupCultureAsOS)
			{
				this._uiOSRadioButton.Checked = true;
			}
			else
			{
				this._uiSpecificCultureRadioButton.Checked = true;
			}

			// Selecting with a new item works because CultureComboBoxItem.Equals compares cultures
			// only, so the list entry with the same culture is found whatever its display name. If
			// that culture is not in the list, as can happen with an OEM list, the selection stays
			// empty.
			this._uiComboBox.SelectedItem = new CultureComboBoxItem(
				ComponentManager.Singleton.SpecificStartupCulture, null);

			// With no cultures to offer, a specific choice is impossible, so the OS choice is
			// forced and the alternative disabled. This runs after the buttons were set from the
			// stored state, so it overrides them.
			if (this._uiComboBox.Items.Count == 0)
			{
				this._uiOSRadioButton.Checked = true;
				this._uiSpecificCultureRadioButton.Enabled = false;
			}
		}

		/// <summary>
		/// The languages offered in the Online Help settings combo box are either provided by 
		/// the OEM customization provider or, if not available, by the online help component.
		/// </summary>
		private void InitializeOnlineHelpSettings()
		{
			// Without an IOnlineHelpService2 the whole group is disabled and left empty, matching
			// ValidateOnlineHelpSettings, which then skips it.
			IOnlineHelpService2 onlineHelpService = Common.CreateOnlineHelpService() as IOnlineHelpService2;

			if (onlineHelpService == null)
			{
				this._onlineHelpGroupBox.Enabled = false;
				return;
			}
			

			IDictionary<CultureInfo, string> cultures;

			if (APEnvironment.Engine.OEMCustomization.HasValue(
				"Frame", "I18NOptionControlOnlineHelpCultures"))
			{
				cultures = (IDictionary<CultureInfo, string>)
					APEnvironment.Engine.OEMCustomization.GetValue(
					"Frame", "I18NOptionControlOnlineHelpCultures");
			}
			else
			{
				cultures = new Dictionary<CultureInfo, string>();
				// Cultures come from the help service, and the active culture is added so the
				// stored choice stays selectable. Unlike the UI list, the invariant culture is not
				// filtered out here.
				foreach (CultureInfo culture in onlineHelpService.GetAvailableCultures())
				{
					cultures[culture] = null;
				}
				if (onlineHelpService.ActiveCulture != null)
				{
					cultures[onlineHelpService.ActiveCulture] = null;
				}
			}


			foreach (KeyValuePair<CultureInfo, string> kvp in cultures)
			{
				CultureComboBoxItem comboBoxItem = new CultureComboBoxItem(kvp.Key, kvp.Value);
				this._onlineHelpComboBox.Items.Add(comboBoxItem);
			}

			if (onlineHelpService.ActiveCulture != null)
			{
				this._onlineHelpSpecificCultureRadioButton.Checked = true;
			}
			else
			{
				this._onlineHelpUIRadioButton.Checked = true;
			}

			// Only a non-null active culture is selected; otherwise the list stays without a
			// selection while the UI button is checked.
			if (onlineHelpService.ActiveCulture != null)
			{
				this._onlineHelpComboBox.SelectedItem = new CultureComboBoxItem(
					onlineHelpService.ActiveCulture, null);
			}

			if (this._onlineHelpComboBox.Items.Count == 0)
			{
				this._onlineHelpUIRadioButton.Checked = true;
				this._onlineHelpSpecificCultureRadioButton.Enabled = false;
			}
		}

		/// <summary>
		/// Updates the enabled state of the combo boxes.
		/// </summary>
		private void UpdateControlStates()
		{
			// Called on every CheckedChanged of the four radio buttons, which fires both for the
			// button being checked and for the one being unchecked. It reads the current states
			// rather than the sender, so the order of those events does not matter.
			this._uiComboBox.Enabled = this._uiSpecificCultureRadioButton.Checked;
			this._onlineHelpComboBox.Enabled = this._onlineHelpSpecificCultureRadioButton.Checked;
		}
		
		private void _uiOSRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateControlStates();
		}

		private void _uiSpecificCultureRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateControlStates();
		}

		private void _onlineHelpUIRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateControlStates();
		}

		private void _onlineHelpSpecificCultureRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateControlStates();
		}

		#region Windows Forms Designer
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Both combo boxes are DropDownList and Sorted. Entries therefore appear ordered by their
		/// text, the DisplayName, rather than in the order the dictionaries yield them, and no free
		/// text can be typed.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(I18NOptionControl));
			this._uiGroupBox = new System.Windows.Forms.GroupBox();
			this._uiLabel = new System.Windows.Forms.Label();
			this._uiSpecificCultureRadioButton = new System.Windows.Forms.RadioButton();
			this._uiComboBox = new System.Windows.Forms.ComboBox();
			this._uiOSRadioButton = new System.Windows.Forms.RadioButton();
			this._onlineHelpGroupBox = new System.Windows.Forms.GroupBox();
			this._onlineHelpSpecificCultureRadioButton = new System.Windows.Forms.RadioButton();
			this._onlineHelpComboBox = new System.Windows.Forms.ComboBox();
			this._onlineHelpUIRadioButton = new System.Windows.Forms.RadioButton();
			this._uiGroupBox.SuspendLayout();
			this._onlineHelpGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _uiGroupBox
			// 
			this._uiGroupBox.Controls.Add(this._uiLabel);
			this._uiGroupBox.Controls.Add(this._uiSpecificCultureRadioButton);
			this._uiGroupBox.Controls.Add(this._uiComboBox);
			this._uiGroupBox.Controls.Add(this._uiOSRadioButton);
			resources.ApplyResources(this._uiGroupBox, "_uiGroupBox");
			this._uiGroupBox.Name = "_uiGroupBox";
			this._uiGroupBox.TabStop = false;
			// 
			// _uiLabel
			// 
			resources.ApplyResources(this._uiLabel, "_uiLabel");
			this._uiLabel.Name = "_uiLabel";
			// 
			// _uiSpecificCultureRadioButton
			// 
			resources.ApplyResources(this._uiSpecificCultureRadioButton, "_uiSpecificCultureRadioButton");
			this._uiSpecificCultureRadioButton.Name = "_uiSpecificCultureRadioButton";
			this._uiSpecificCultureRadioButton.TabStop = true;
			this._uiSpecificCultureRadioButton.UseVisualStyleBackColor = true;
			this._uiSpecificCultureRadioButton.CheckedChanged += new System.EventHandler(this._uiSpecificCultureRadioButton_CheckedChanged);
			// 
			// _uiComboBox
			// 
			this._uiComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiComboBox.FormattingEnabled = true;
			resources.ApplyResources(this._uiComboBox, "_uiComboBox");
			this._uiComboBox.Name = "_uiComboBox";
			this._uiComboBox.Sorted = true;
			// 
			// _uiOSRadioButton
			// 
			resources.ApplyResources(this._uiOSRadioButton, "_uiOSRadioButton");
			this._uiOSRadioButton.Name = "_uiOSRadioButton";
			this._uiOSRadioButton.TabStop = true;
			this._uiOSRadioButton.UseVisualStyleBackColor = true;
			this._uiOSRadioButton.CheckedChanged += new System.EventHandler(this._uiOSRadioButton_CheckedChanged);
			// 
			// _onlineHelpGroupBox
			// 
			this._onlineHelpGroupBox.Controls.Add(this._onlineHelpSpecificCultureRadioButton);
			this._onlineHelpGroupBox.Controls.Add(this._onlineHelpComboBox);
			this._onlineHelpGroupBox.Controls.Add(this._onlineHelpUIRadioButton);
			resources.ApplyResources(this._onlineHelpGroupBox, "_onlineHelpGroupBox");
			this._onlineHelpGroupBox.Name = "_onlineHelpGroupBox";
			this._onlineHelpGroupBox.TabStop = false;
			// 
			// _onlineHelpSpecificCultureRadioButton
			// 
			resources.ApplyResources(this._onlineHelpSpecificCultureRadioButton, "_onlineHelpSpecificCultureRadioButton");
			this._onlineHelpSpecificCultureRadioButton.Name = "_onlineHelpSpecificCultureRadioButton";
			this._onlineHelpSpecificCultureRadioButton.TabStop = true;
			this._onlineHelpSpecificCultureRadioButton.UseVisualStyleBackColor = true;
			this._onlineHelpSpecificCultureRadioButton.CheckedChanged += new System.EventHandler(this._onlineHelpSpecificCultureRadioButton_CheckedChanged);
			// 
			// _onlineHelpComboBox
			// 
			this._onlineHelpComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._onlineHelpComboBox.FormattingEnabled = true;
			resources.ApplyResources(this._onlineHelpComboBox, "_onlineHelpComboBox");
			this._onlineHelpComboBox.Name = "_onlineHelpComboBox";
			this._onlineHelpComboBox.Sorted = true;
			// 
			// _onlineHelpUIRadioButton
			// 
			resources.ApplyResources(this._onlineHelpUIRadioButton, "_onlineHelpUIRadioButton");
			this._onlineHelpUIRadioButton.Name = "_onlineHelpUIRadioButton";
			this._onlineHelpUIRadioButton.TabStop = true;
			this._onlineHelpUIRadioButton.UseVisualStyleBackColor = true;
			this._onlineHelpUIRadioButton.CheckedChanged += new System.EventHandler(this._onlineHelpUIRadioButton_CheckedChanged);
			// 
			// I18NOptionControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._onlineHelpGroupBox);
			this.Controls.Add(this._uiGroupBox);
			this.Name = "I18NOptionControl";
			this._uiGroupBox.ResumeLayout(false);
			this._uiGroupBox.PerformLayout();
			this._onlineHelpGroupBox.ResumeLayout(false);
			this._onlineHelpGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion Windows Forms Designer

	}

	/// <summary>
	/// List entry for a culture. The text shown is DisplayName, while equality and the hash code
	/// use only Culture, so two items for the same culture match even when their names differ.
	/// </summary>
	class CultureComboBoxItem
	{
		public readonly CultureInfo Culture;
		public readonly string DisplayName;
		
		public CultureComboBoxItem(
			CultureInfo culture, string displayName)
		{
			// A null culture is rejected, since ToString's fallback, Equals and GetHashCode all
			// rely on it.
			if (culture == null)
			{
				throw new ArgumentNullException("culture");
			}
			this.Culture = culture;
			// Example: a null display name for de-DE is shown as "Deutsch (Deutschland)".
			this.DisplayName = displayName ?? this.Culture.NativeName;
		}

		public override string ToString()
		{
			return this.DisplayName;
		}

		public override bool Equals(object obj)
		{
			CultureComboBoxItem culture = obj as CultureComboBoxItem;
			return culture != null && this.Culture.Equals(culture.Culture);
		}

		public override int GetHashCode()
		{
			return this.Culture.GetHashCode();
		}
	}
}
