/*
 * Fills a dialog with license texts from three sources: the loaded plug-ins, assemblies those
 * plug-ins name as dependent license holders, and extra license suppliers from the environment.
 * OnLoad builds one combo box entry per license and uses a set of assembly names to keep a
 * dependency from being listed twice. The sorted combo box shows each entry through its Title.
 * Selecting an entry reads its text on demand through Contents. One subclass reads an assembly's
 * embedded resource and caches it, while the other asks its supplier each time.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Dialog mit den Lizenztexten der Plug-Ins.
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_information.htm")]
	public class LicenseInfoDialog : Form
	{

		const string RES_NAME = "PELTELOR.Components.Licensing.License.txt";

		public LicenseInfoDialog()
		{
			InitializeComponent();

		}
		/// <summary>
		/// Initialisierung der Dialog-Daten
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad (e);

			// Holds the full names of assemblies already listed. It also holds requested
			// dependency names that loaded an already listed assembly, so such a name is later
			// skipped without loading it again.
			HashSet<string> addedAssemblies = new HashSet<string>();

			foreach(Guid plugin in ComponentManager.Singleton.PlugInCache.GetPlugInsFast())
			{
				try
				{
					VersionConstraint constraint = APEnvironment.Profile.GetVersionConstraint(plugin);
					
					IEnumerable<Version> versions = ComponentManager.Singleton.PlugInCache.GetPlugInVersionsFast(plugin);
					
					// A plug-in is skipped, together with its dependents, in three cases: the
					// profile has no constraint for it, the cache has no versions, or no cached
					// version satisfies the constraint.
					Version version = constraint != null && versions != null ? constraint.FindVersionFast(versions) : null;
					if(version != null)
					{
						PlugInName name = new PlugInName(plugin, version);
						PlugInInformation info = ComponentManager.Singleton.PlugInCache.GetPlugInInformation(name);
						
						// This continue also skips the dependent licenses of the plug-in.
						if(info == null)
						{
							continue;
						}

						string licenseAgreementResourceName = info.LicenseAgreementResourceName;

						// The plug-in's own license is read from the assembly that holds its first
						// type, and the title has the form "Title, Version (Company)". A failure
						// drops only this entry, and the dependents are still processed.
						if(info.TypeInfos.Length > 0 &&
						   !string.IsNullOrEmpty(licenseAgreementResourceName))
						{
							try
							{
								TypeInformation typeInfo = info.TypeInfos[0];

								Assembly assembly = ComponentManager.Singleton.GetPlugInType(typeInfo.TypeGuid, false).Assembly;

								AssemblyResourceLicenseEntry entry = new AssemblyResourceLicenseEntry(
									string.Format("{0}, {1} ({2})",
												  info.Title, 
												  info.Name.Version, 
												  info.Company), 
									assembly, licenseAgreementResourceName);
								
								_plugInComboBox.Items.Add(entry);

								addedAssemblies.Add(assembly.FullName);
							}
							catch
							{
							}
						}

						IEnumerable<DependentLicenseAgreementResourceInfo> dependentLicenseInfos = info.DependentLicenseAgreementResourceInfos;

						if(dependentLicenseInfos == null)
						{
							continue;
						}

						foreach(DependentLicenseAgreementResourceInfo dependentLicenseInfo in dependentLicenseInfos)
						{
							try
							{
								if(addedAssemblies.Contains(dependentLicenseInfo.AssemblyName))
								{
									continue;
								}

								// Loading by the declared name can resolve to an assembly already
								// listed under its full name. In that case the declared name is
								// recorded as well, and the entry is skipped.
								Assembly assembly = Assembly.Load(dependentLicenseInfo.AssemblyName);

								if(addedAssemblies.Contains(assembly.FullName))
								{
									addedAssemblies.Add(dependentLicenseInfo.AssemblyName);
									continue;
								}

								object[] titles = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
								object[] companies = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

								// Falls back to the full assembly name when there is no
								// AssemblyTitle attribute. The version and company are appended
								// only when a title attribute exists, and the company only after
								// the version.
								string title = assembly.FullName;

								if(titles.Length > 0)
								{
									title = ((AssemblyTitleAttribute)titles[0]).Title;

									if(assembly.GetName() != null)
									{
										title = string.Format("{0}, {1}", title, assembly.GetName().Version);

										if(companies.Length > 0)
										{
											title = string.Format("{0} ({1})", title, ((AssemblyCompanyAttribute)companies[0]).Company);
										}
									}
								}

								AssemblyResourceLicenseEntry entry = new AssemblyResourceLicenseEntry(title, assembly, dependentLicenseInfo.LicenseAgreementResourceName);
								
								_plugInComboBox.Items.Add(entry);

								addedAssemblies.Add(assembly.FullName);
							}
							catch
							{
							}
						}
					}
				}
				catch
				{
				}
			}


			// Entries from additional suppliers are added without the duplicate check used for
			// assemblies.
			foreach(var licAgreementSupplier in APEnvironment.AdditionalLicenseAgreementSuppliers)
			{
				foreach (var licenseInfo in licAgreementSupplier)
				{
					AdditionalLicenseEntry entry = new AdditionalLicenseEntry(licenseInfo);

					this._plugInComboBox.Items.Add(entry);
				}
			}
			
			// Because the combo box is sorted, index 0 holds the alphabetically first title.
			// Setting it raises SelectedIndexChanged, which fills the text box.
			if(_plugInComboBox.Items.Count > 0)
			{
				_plugInComboBox.SelectedIndex = 0;
			}
		}

	

		/// <summary>
		/// Reading Contents can fail, for example when the assembly has no resource of that name
		/// and the null stream makes StreamReader throw. The exception message is then shown in
		/// place of the license.
		/// </summary>
		private void OnPlugInComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			AboutLicenseEntry entry = _plugInComboBox.SelectedItem as AboutLicenseEntry;

			if(entry != null)
			{
				try
				{
					_licenseTextBox.Text = entry.Contents;
				}
				catch(Exception exc)
				{
					_licenseTextBox.Text = exc.Message;
				}
			}
			else
			{
				_licenseTextBox.Text = string.Empty;
			}
		}



		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private IContainer components;
		private System.Windows.Forms.ComboBox _plugInComboBox;
		private System.Windows.Forms.TextBox _licenseTextBox;
		private System.Windows.Forms.Label label3;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseInfoDialog));
			this._plugInComboBox = new System.Windows.Forms.ComboBox();
			this._licenseTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Button button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// button1
			// 
			resources.ApplyResources(button1, "button1");
			button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			button1.Name = "button1";
			button1.UseVisualStyleBackColor = true;
			// 
			// _plugInComboBox
			// 
			resources.ApplyResources(this._plugInComboBox, "_plugInComboBox");
			this._plugInComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._plugInComboBox.FormattingEnabled = true;
			this._plugInComboBox.Name = "_plugInComboBox";
			this._plugInComboBox.Sorted = true;
			this._plugInComboBox.SelectedIndexChanged += new System.EventHandler(this.OnPlugInComboBoxSelectedIndexChanged);
			// 
			// _licenseTextBox
			// 
			resources.ApplyResources(this._licenseTextBox, "_licenseTextBox");
			this._licenseTextBox.Name = "_licenseTextBox";
			this._licenseTextBox.ReadOnly = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// LicenseInfoDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(button1);
			this.Controls.Add(this._licenseTextBox);
			this.Controls.Add(this._plugInComboBox);
			this.Controls.Add(label1);
			this.Controls.Add(this.label3);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseInfoDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}

	/// <summary>
	/// Base of the combo box items. ToString returns Title, so the combo box both displays and
	/// sorts the entries by it.
	/// </summary>
	abstract class AboutLicenseEntry
	{
		internal abstract string Contents
		{
			get;
		}

		private readonly string _title;

		protected AboutLicenseEntry(string title)
		{
			this._title = title;
		}

		internal string Title
		{
			get { return _title; }
		}

		public override string ToString()
		{
			return this.Title;
		}
	}


	class AssemblyResourceLicenseEntry : AboutLicenseEntry
	{
		private string _contents = null;

		internal Assembly Assembly
		{
			get;
			private set;
		}

		internal string ResourceName
		{
			get;
			set;
		}

		internal AssemblyResourceLicenseEntry(string title, Assembly assembly, string resourceName)
			: base(title)
		{
			this.Assembly = assembly;
			this.ResourceName = resourceName;
		}

		internal override string Contents
		{
			get 
			{
				// The text is read once and cached. If reading throws, _contents stays null and
				// the next access tries again.
				if(_contents == null)
				{
					using(Stream stream = Assembly.GetManifestResourceStream(ResourceName))
					using(TextReader reader = new StreamReader(stream))
					{
						_contents = reader.ReadToEnd();
					}
				}

				return _contents;
			}
		}
	}


	class AdditionalLicenseEntry : AboutLicenseEntry
	{
		private readonly IAdditionalLicenseAgreementInformation _licenseInfo;

		public AdditionalLicenseEntry(IAdditionalLicenseAgreementInformation licenseInfo)
			:base(licenseInfo.Title)
		{
			this._licenseInfo = licenseInfo;
		}

		/// <summary>
		/// Not cached: the supplier's LicenseText is read on every access, while the title is fixed
		/// at construction.
		/// </summary>
		internal override string Contents
		{
			get 
			{
				return this._licenseInfo.LicenseText;
			}
		}
	}
}
