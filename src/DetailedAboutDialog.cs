/*
 * Shows a dialog that lists the plug-ins the active profile resolves to a version, each with the
 * installed package it came from, and can write the same list to a text file. OnLoad and
 * WritePackagesExport walk the plug-in cache the same way. For each plug-in they take the version
 * picked by the profile's constraint, then look the plug-in up in a plug-in-to-package map built
 * by GetMappingComponentIdToPackageId. OnLoad keeps the AddonInfo of each list row, so selecting a
 * row can fetch that package's signing certificate and show its vendor and thumbprint. DpiAdapter
 * stands apart: it scales container controls that don't use font auto-scaling, at most once each
 * per adapter, and scales a caller's size by the same ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.PackageManagement;
using PELTELOR.ElreVia.Utilities;
using Version = System.Version;

namespace PELTELOR.ElreVia.Frame
{

    /// <summary>
    /// Identifies an installed package by its GUID and version. Empty is the default value, with
    /// Guid.Empty and a null Version, and marks that no package was found.
    /// </summary>
    internal struct AddonInfo
    {

        public AddonInfo(Guid packageGuid, Version version)
        {
            PackageGuid = packageGuid;
            Version = version;
        }

        public static readonly AddonInfo Empty;

        public Guid PackageGuid { get; private set; }
        public Version Version { get; private set; }

        public override int GetHashCode()
        {
            return (PackageGuid.GetHashCode() ^ Version.GetHashCode());
        }
        public override bool Equals(object obj)
        {
            if (obj is AddonInfo)
            {
                AddonInfo addonInfo = (AddonInfo)obj;
                // System.Version's == operator compares by value and accepts null, so Empty equals
                // only another value with Guid.Empty and a null version.
                return (Version == addonInfo.Version && PackageGuid == addonInfo.PackageGuid);
            }

            return false;
        }

        public override string ToString()
        {
            return $"{PackageGuid} ({Version})";
        }
    }

    [AssociatedOnlineHelpTopic("elrevia.chm::/About.htm")]
    [AssociatedOnlineHelpTopic("core.Onlinehelp.help.chm::/About....htm")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_development_system.htm")]
    public class DetailedAboutDialog : Form
    {
        /// <summary>
        /// The sorter is set after InitializeComponent, and OnColumnClick later changes its column
        /// and direction. The designer makes the close button both the accept and the cancel
        /// button, so Enter and Escape close the dialog with DialogResult.OK.
        /// </summary>
        public DetailedAboutDialog()
        {
            InitializeComponent();
            _listView.ListViewItemSorter = new PlugInNameComparer();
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

        /// <summary>
        /// Fills the labels and the list when the form loads. The loop has no per-plug-in try, so
        /// an exception from the cache or the profile stops further rows and leaves OnLoad; the
        /// finally still ends the list update and restores the cursor.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                Cursor = Cursors.WaitCursor;
                // BeginUpdate holds back repainting while rows are added, so EndUpdate sits in the
                // finally and runs even when an exception is thrown.
                _listView.BeginUpdate();

                _profileLabel.Text = APEnvironment.ProfileName;


                _osVersionLabel2.Text = Environment.OSVersion.ToString();
                _netVersionLabel2.Text = Environment.Version.ToString();

                Dictionary<Guid, Guid> componentIdToPackageId = GetMappingComponentIdToPackageId();

                // Created anew on each load. It is null until this point, which OnItemClick
                // checks.
                _listItemToAddonInfo = new Dictionary<ListViewItem, AddonInfo>();

                //
                // Determine components (take all components that have a fitting version)
                //
                IEnumerable<Guid> plugIns = ComponentManager.Singleton.PlugInCache.GetPlugInsFast();

                foreach (Guid plugInGuid in plugIns)
                {
                    IEnumerable<Version> versions = ComponentManager.Singleton.PlugInCache.GetPlugInVersionsFast(plugInGuid);
                    VersionConstraint constraint = APEnvironment.Profile.GetVersionConstraint(plugInGuid);
                    // A plug-in with no cached versions, or with no constraint in the profile,
                    // gets no row.
                    if (versions == null || constraint == null)
                        continue;

                    //
                    // Pick correct version
                    //
                    Version version = constraint.FindVersionFast(versions);
                    // No cached version satisfies the constraint, so the plug-in is left out.
                    if (version == null)
                        continue;

                    //
                    // Get plugin information
                    //
                    PlugInName plugInName = new PlugInName(plugInGuid, version);
                    PlugInInformation info = ComponentManager.Singleton.PlugInCache.GetPlugInInformation(plugInName);

                    string addonTitle = string.Empty;
                    AddonInfo addonInfo;

                    // On failure GetAddonInfos leaves the name empty and sets addonInfo to Empty,
                    // so the add-on column stays blank and the mapping step below skips the row.
                    if (GetAddonInfos(componentIdToPackageId, plugInGuid, version, out string name, out addonInfo))
                    {
                        addonTitle = $"{name} ({addonInfo.Version})";
                    }

                    //
                    // Get display name
                    //
                    string title = info.Title;
                    Color colorItem = Color.Black;
                    // Extensions of the profile get the " (ext)" suffix and blue text; the export
                    // adds the same suffix but has no colour.
                    if (APEnvironment.Profile.IsExtension(plugInGuid))
                    {
                        title += " (ext)";
                        colorItem = Color.Blue;
                    }

                    ListViewItem item = new ListViewItem(new[] { title, version.ToString(), addonTitle })
                    {
                        ForeColor = colorItem
                    };

                    //
                    // Add to list
                    //
                    _listView.Items.Add(item);

                    // save mapping ListViewItem-AddonInfo 
                    if (!_listItemToAddonInfo.ContainsKey(item))
                    {
                        // Only rows that came from a package are mapped, so OnItemClick finds
                        // nothing for the others and disables the signature box.
                        if (!addonInfo.Equals(AddonInfo.Empty))
                        {
                            _listItemToAddonInfo.Add(item, addonInfo);
                        }
                    }
                }
            }
            finally
            {
                _listView.EndUpdate();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds a map from plug-in GUID to package GUID out of the installed packages. Only
        /// packages exposing IPackageInstallationInfo2 list their plug-ins. When two packages list
        /// the same plug-in, the first one returned by GetInstalledPackages keeps it and later ones
        /// are ignored.
        /// </summary>
        private Dictionary<Guid, Guid> GetMappingComponentIdToPackageId()
        {
            var result = new Dictionary<Guid, Guid>();
            IEnumerable<IPackageInstallationInfo> packageInfos = APEnvironment.PackageEngine.GetInstalledPackages();
            foreach (IPackageInstallationInfo packageInfo in packageInfos)
            {
                var p = packageInfo as IPackageInstallationInfo2;
                if (p != null)
                {
                    foreach (var pluginGuid in p.PluginInfos.Select(x => x.PluginGuid))
                    {
                        if (!result.ContainsKey(pluginGuid))
                        {
                            result.Add(pluginGuid, packageInfo.Id);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Looks up the package that supplied a plug-in. It returns false, with an empty name and
        /// AddonInfo.Empty, when the map is null, the package engine lacks IPackageEngine15, the
        /// plug-in isn't in the map, or the lookup throws or returns null.
        /// </summary>
        private bool GetAddonInfos(Dictionary<Guid, Guid> componentidToPackageid, Guid componentGuid, Version componentVersion, out string addonName, out AddonInfo addonInfo)
        {
            addonName = string.Empty;
            addonInfo = AddonInfo.Empty;
            if (componentidToPackageid == null)
            {
                return false;
            }

            if (APEnvironment.PackageEngine is IPackageEngine15 packageEngine && componentidToPackageid.TryGetValue(componentGuid, out var value))
            {
                IPackageInstallationInfo packageInfo = null;
                try
                {
                    // The plug-in's own version is passed as the package version; the AddonInfo
                    // then keeps the version the returned package reports.
                    packageInfo = packageEngine.GetPackageInstallationInfo(value, componentVersion);
                }
                catch { }

                if (packageInfo == null)
                {
                    return false;
                }

                addonName = packageInfo.Name.LocalizedString;
                addonInfo = new AddonInfo(value, packageInfo.Version);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a package's signing certificate for the signature box. False means no signature
        /// data was found: the engine lacks IPackageEngine15, the lookup throws, or it returns
        /// null. True with the placeholder strings means data exists but holds no certificate.
        /// </summary>
        private bool GetSignatureInfo(AddonInfo info, out string vendor, out string thumbprint)
        {
            vendor = string.Empty;
            thumbprint = string.Empty;

            IPackageSignatureData data = null;
            try
            {
                if (APEnvironment.PackageEngine is IPackageEngine15 packageEngine)
                    data = packageEngine.GetPackageSignatureInfo(info.PackageGuid, info.Version);
            }
            catch { }

            if (data == null)
            {
                return false;
            }

            byte[] certBytes = data.GetCertificate();

            if (certBytes == null)
            {
                vendor = Strings.NoVendor;
                thumbprint = Strings.NoCertificate;
                return true;
            }

            // Parsing sits outside the try above, so malformed certificate bytes throw out to
            // OnItemClick. Thumbprint is the hex SHA-1 hash of the certificate, and the vendor is
            // the subject's CN value.
            X509Certificate2 certificate = new X509Certificate2(certBytes);
            vendor = GetCompanyNameFromSubject(certificate.Subject);
            thumbprint = certificate.Thumbprint;
            return true;
        }

        /// <summary>
        /// Gives the add-on text for the export in the same "name (version)" form as the list's
        /// add-on column, or an empty string when no package is found.
        /// </summary>
        string GetAddonStringForExport(Dictionary<Guid, Guid> componentToPackageGuid, Guid plugInGuid, Version componentVersion)
        {
            var result = string.Empty;
            if (GetAddonInfos(componentToPackageGuid, plugInGuid, componentVersion, out var name, out var addonInfo))
            {
                result = $"{name} ({addonInfo.Version})";
            }

            return result;
        }

        /// <summary>
        /// Writes one line per plug-in, chosen the same way as in OnLoad. Unlike OnLoad, each
        /// plug-in is wrapped in a try, so one that throws is skipped and the rest are still
        /// written.
        /// </summary>
        private void WritePackagesExport(TextWriter writer)
        {
            Dictionary<Guid, Guid> componentIdToPackageId = GetMappingComponentIdToPackageId();

            IEnumerable<Guid> plugIns = ComponentManager.Singleton.PlugInCache.GetPlugInsFast();

            foreach (Guid plugInGuid in plugIns)
            {
                try
                {
                    IEnumerable<Version> versions = ComponentManager.Singleton.PlugInCache.GetPlugInVersionsFast(plugInGuid);
                    VersionConstraint constraint = APEnvironment.Profile.GetVersionConstraint(plugInGuid);
                    if (versions == null || constraint == null)
                        continue;

                    //
                    // Pick correct version
                    //
                    Version version = constraint.FindVersionFast(versions);
                    if (version == null)
                        continue;

                    //
                    // get plugin information
                    //
                    PlugInName plugInName = new PlugInName(plugInGuid, version);
                    PlugInInformation info = ComponentManager.Singleton.PlugInCache.GetPlugInInformation(plugInName);

                    var title = info.Title;
                    var addonTitle = GetAddonStringForExport(componentIdToPackageId, plugInGuid, version);

                    if (APEnvironment.Profile.IsExtension(plugInGuid))
                    {
                        title += " (ext)";
                    }

                    // Widths are absolute positions in the line. The title is padded with dots to
                    // column 80, and the version to column 100 only when an add-on text follows.
                    // For title "Foo", version "1.0" and no add-on, the line is "Foo ", then 76
                    // dots, then " 1.0 ".
                    List<int> widths = new List<int>
                    {
                        80,
                        100
                    };

                    // add parameters for each column
                    List<string> texts = new List<string>
                    {
                        title,
                        version.ToString()
                    };
                    // An empty add-on text is left out, so the version becomes the last field and
                    // gets no padding.
                    if (!string.IsNullOrEmpty(addonTitle))
                        texts.Add(addonTitle);
                    writer.WriteLine(TabbedOutput(texts.ToArray(), widths.ToArray()));
                }
                catch (Exception) { }
            }
        }

        // Windows Form Designer generated code
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailedAboutDialog));
            _programmingSystemGroupBox = new GroupBox();
            _listView = new System.Windows.Forms.ListView();
            _componentHeader = new ColumnHeader();
            _versionHeader = new ColumnHeader();
            _addonHeader = new ColumnHeader();
            _profileLabel = new Label();
            _pictureBox1 = new PictureBox();
            _operatingSystemGroupBox = new GroupBox();
            _netVersionLabel2 = new Label();
            _osVersionLabel2 = new Label();
            _netVersionLabel1 = new Label();
            _osVersionLabel1 = new Label();
            _pictureBox2 = new PictureBox();
            _exportButton = new Button();
            _closeButton = new Button();
            _exportFileDialog = new SaveFileDialog();
            _signatureGroupBox = new GroupBox();
            _thumbprintLabel2 = new Label();
            _vendorLabel2 = new Label();
            _thumbprintLabel1 = new Label();
            _vendorLabel1 = new Label();
            _programmingSystemGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_pictureBox1)).BeginInit();
            _operatingSystemGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_pictureBox2)).BeginInit();
            _signatureGroupBox.SuspendLayout();
            SuspendLayout();
            //
            // _programmingSystemGroupBox
            //
            resources.ApplyResources(_programmingSystemGroupBox, "_programmingSystemGroupBox");
            _programmingSystemGroupBox.Controls.Add(_listView);
            _programmingSystemGroupBox.Controls.Add(_profileLabel);
            _programmingSystemGroupBox.Controls.Add(_pictureBox1);
            _programmingSystemGroupBox.Name = "_programmingSystemGroupBox";
            _programmingSystemGroupBox.TabStop = false;
            //
            // _listView
            //
            resources.ApplyResources(_listView, "_listView");
            _listView.Columns.AddRange(new ColumnHeader[] {
            _componentHeader,
            _versionHeader,
            _addonHeader});
            _listView.HideSelection = false;
            _listView.Name = "_listView";
            _listView.Sorting = SortOrder.Ascending;
            _listView.UseCompatibleStateImageBehavior = false;
            _listView.View = View.Details;
            _listView.ColumnClick += OnColumnClick;
            _listView.SelectedIndexChanged += OnItemClick;
            //
            // _componentHeader
            //
            resources.ApplyResources(_componentHeader, "_componentHeader");
            //
            // _versionHeader
            //
            resources.ApplyResources(_versionHeader, "_versionHeader");
            //
            // _addonHeader
            //
            resources.ApplyResources(_addonHeader, "_addonHeader");
            //
            // _profileLabel
            //
            resources.ApplyResources(_profileLabel, "_profileLabel");
            _profileLabel.Name = "_profileLabel";
            //
            // _pictureBox1
            //
            resources.ApplyResources(_pictureBox1, "_pictureBox1");
            _pictureBox1.Name = "_pictureBox1";
            _pictureBox1.TabStop = false;
            //
            // _operatingSystemGroupBox
            //
            resources.ApplyResources(_operatingSystemGroupBox, "_operatingSystemGroupBox");
            _operatingSystemGroupBox.Controls.Add(_netVersionLabel2);
            _operatingSystemGroupBox.Controls.Add(_osVersionLabel2);
            _operatingSystemGroupBox.Controls.Add(_netVersionLabel1);
            _operatingSystemGroupBox.Controls.Add(_osVersionLabel1);
            _operatingSystemGroupBox.Controls.Add(_pictureBox2);
            _operatingSystemGroupBox.Name = "_operatingSystemGroupBox";
            _operatingSystemGroupBox.TabStop = false;
            //
            // _netVersionLabel2
            //
            resources.ApplyResources(_netVersionLabel2, "_netVersionLabel2");
            _netVersionLabel2.Name = "_netVersionLabel2";
            //
            // _osVersionLabel2
            //
            resources.ApplyResources(_osVersionLabel2, "_osVersionLabel2");
            _osVersionLabel2.Name = "_osVersionLabel2";
            //
            // _netVersionLabel1
            //
            resources.ApplyResources(_netVersionLabel1, "_netVersionLabel1");
            _netVersionLabel1.Name = "_netVersionLabel1";
            //
            // _osVersionLabel1
            //
            resources.ApplyResources(_osVersionLabel1, "_osVersionLabel1");
            _osVersionLabel1.Name = "_osVersionLabel1";
            //
            // _pictureBox2
            //
            resources.ApplyResources(_pictureBox2, "_pictureBox2");
            _pictureBox2.Name = "_pictureBox2";
            _pictureBox2.TabStop = false;
            //
            // _exportButton
            //
            resources.ApplyResources(_exportButton, "_exportButton");
            _exportButton.Name = "_exportButton";
            _exportButton.Click += OnExportClick;
            //
            // _closeButton
            //
            resources.ApplyResources(_closeButton, "_closeButton");
            _closeButton.DialogResult = DialogResult.OK;
            _closeButton.Name = "_closeButton";
            _closeButton.Click += OnCloseClick;
            //
            // _exportFileDialog
            //
            _exportFileDialog.DefaultExt = "txt";
            _exportFileDialog.FileName = "VersionInfo";
            resources.ApplyResources(_exportFileDialog, "_exportFileDialog");
            //
            // _signatureGroupBox
            //
            resources.ApplyResources(_signatureGroupBox, "_signatureGroupBox");
            _signatureGroupBox.Controls.Add(_thumbprintLabel2);
            _signatureGroupBox.Controls.Add(_vendorLabel2);
            _signatureGroupBox.Controls.Add(_thumbprintLabel1);
            _signatureGroupBox.Controls.Add(_vendorLabel1);
            _signatureGroupBox.Name = "_signatureGroupBox";
            _signatureGroupBox.TabStop = false;
            //
            // _thumbprintLabel2
            //
            resources.ApplyResources(_thumbprintLabel2, "_thumbprintLabel2");
            _thumbprintLabel2.Name = "_thumbprintLabel2";
            //
            // _vendorLabel2
            //
            resources.ApplyResources(_vendorLabel2, "_vendorLabel2");
            _vendorLabel2.Name = "_vendorLabel2";
            //
            // _thumbprintLabel1
            //
            resources.ApplyResources(_thumbprintLabel1, "_thumbprintLabel1");
            _thumbprintLabel1.Name = "_thumbprintLabel1";
            //
            // _vendorLabel1
            //
            resources.ApplyResources(_vendorLabel1, "_vendorLabel1");
            _vendorLabel1.Name = "_vendorLabel1";
            //
            // DetailedAboutDialog
            //
            AcceptButton = _closeButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _closeButton;
            Controls.Add(_signatureGroupBox);
            Controls.Add(_closeButton);
            Controls.Add(_exportButton);
            Controls.Add(_operatingSystemGroupBox);
            Controls.Add(_programmingSystemGroupBox);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DetailedAboutDialog";
            ShowInTaskbar = false;
            _programmingSystemGroupBox.ResumeLayout(false);
            _programmingSystemGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_pictureBox1)).EndInit();
            _operatingSystemGroupBox.ResumeLayout(false);
            _operatingSystemGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_pictureBox2)).EndInit();
            _signatureGroupBox.ResumeLayout(false);
            _signatureGroupBox.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Retrieves the content of the CN attribute from the subject field of a certificate
        /// </summary>
        /// <param name="subject">Subject field of the certifiate</param>
        /// <returns>Content of the CN attribute or String.Empty</returns>
        private static string GetCompanyNameFromSubject(string subject)
        {
            if (subject == null || subject == string.Empty)
            {
                return string.Empty;
            }

            if (subject.Contains("CN="))
            {
                int index = subject.IndexOf("CN=");
                if (index <= -1)
                {
                    return string.Empty;
                }

                // Skips the three characters of "CN=" so the substring starts at the name itself.
                index += 3;
                // The name ends at the next comma, or at the end of the subject when the CN is the
                // last attribute. For example, "CN=Foo, O=Bar" and "O=Bar, CN=Foo" both give "Foo".
                int commaIndex = subject.IndexOf(',', index);
                if (commaIndex <= -1)
                {
                    commaIndex = subject.Length;
                }

                if (subject.Length >= commaIndex)
                {
                    return subject.Substring(index, commaIndex - index);
                }
            }

            return string.Empty;
        }

        #region Eventhandler

        private void OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Writes the report only when the user confirms the save dialog. The StreamWriter is
        /// disposed before the file stream, which flushes its buffered text. An exception while
        /// writing leaves the handler once the finally has restored the cursor.
        /// </summary>
        private void OnExportClick(object sender, EventArgs e)
        {
            if (_exportFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    using (AuthFileStream fileStream = AuthFile.OpenWrite(_exportFileDialog.FileName))
                    {
                        using (TextWriter writer = new StreamWriter(fileStream))
                        {
                            writer.WriteLine("==============================");
                            writer.WriteLine(" DETAILED VERSION INFORMATION ");
                            // The date uses the current culture's short date format.
                            writer.WriteLine(" Created at {0}", DateTime.Now.ToShortDateString());
                            writer.WriteLine("==============================");
                            writer.WriteLine();

                            writer.WriteLine(TabbedOutput("Startup profile:", APEnvironment.ProfileName));
                            writer.WriteLine(TabbedOutput("OS version:", Environment.OSVersion.ToString()));
                            writer.WriteLine(TabbedOutput(".NET version:", Environment.Version.ToString()));
                            writer.WriteLine();

                            writer.WriteLine();
                            writer.WriteLine("Components:");
                            writer.WriteLine("-----------");
                            writer.WriteLine();
                            WritePackagesExport(writer);
                        }
                    }
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Pads the label with dots so the value starts at index 81. For "OS version:", which has
        /// 11 characters, that is a space, 68 dots and a space before the value. A label of 80 or
        /// more characters gets no dots.
        /// </summary>
        private static string TabbedOutput(string st1, string st2)
        {
            LStringBuilder builder = new LStringBuilder();
            builder.Append(st1);
            builder.Append(' ');
            while (builder.Length < 80)
            {
                builder.Append('.');
            }

            builder.Append(' ');
            builder.Append(st2);

            return builder.ToString();
        }

        /// <summary>
        /// Joins the texts into one line, each followed by a space. Every field but the last is
        /// padded with dots up to its width, counted from the start of the line, and then gets
        /// another space. A text already past its width gets no dots. Empty texts or widths give an
        /// empty string.
        /// </summary>
        private static string TabbedOutput(string[] texts, int[] widths)
        {
            LStringBuilder cBuilder = new LStringBuilder();

            if (texts.Length == 0 || widths.Length == 0)
                return string.Empty;

            for (int i = 0; i < texts.Length; i++)
            {
                cBuilder.Append(texts[i]);
                cBuilder.Append(' ');
                if (i < texts.Length - 1) // Not the last one
                {
                    // With the export's two widths and at most three texts, only widths[0] and
                    // widths[1] are read, because the last text is never padded.
                    int nTab = (widths.Length < i) ? widths[widths.Length - 1] : widths[i];
                    while (cBuilder.Length < nTab)
                        cBuilder.Append('.');

                    cBuilder.Append(' ');
                }
            }

            return cBuilder.ToString();
        }

        /// <summary>
        /// Each header click flips the direction, even when it switches to another column, and then
        /// sorts again with the comparer set in the constructor.
        /// </summary>
        private void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (_listView.ListViewItemSorter is PlugInNameComparer c)
            {
                c.Column = e.Column;
                c.Ascending = !c.Ascending;

                _listView.Sort();
            }
        }

        /// <summary>
        /// Runs on SelectedIndexChanged. The signature box is enabled only when the first selected
        /// row has an AddonInfo and GetSignatureInfo returns true; otherwise both labels are
        /// cleared and the box is disabled.
        /// </summary>
        private void OnItemClick(object sender, EventArgs e)
        {
            if (_listView.SelectedItems.Count <= 0)
            {
                _vendorLabel2.Text = string.Empty;
                _thumbprintLabel2.Text = string.Empty;
                _signatureGroupBox.Enabled = false;
                return;
            }

            ListViewItem item = _listView.SelectedItems[0];
            if (_listItemToAddonInfo != null && _listItemToAddonInfo.TryGetValue(item, out AddonInfo addonInfo) && !addonInfo.Equals(AddonInfo.Empty)
                && GetSignatureInfo(addonInfo, out string vendor, out string thumbprint))
            {
                _signatureGroupBox.Enabled = true;
                _vendorLabel2.Text = vendor;
                _thumbprintLabel2.Text = thumbprint;
            }
            else
            {
                _vendorLabel2.Text = string.Empty;
                _thumbprintLabel2.Text = string.Empty;
                _signatureGroupBox.Enabled = false;
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private Label _profileLabel;
        private GroupBox _programmingSystemGroupBox;
        private ListView _listView;
        private ColumnHeader _componentHeader;
        private ColumnHeader _versionHeader;
        private GroupBox _operatingSystemGroupBox;
        private PictureBox _pictureBox1;
        private PictureBox _pictureBox2;
        private Label _osVersionLabel1;
        private Label _netVersionLabel1;
        private Label _osVersionLabel2;
        private Label _netVersionLabel2;
        private Button _exportButton;
        private Button _closeButton;
        private SaveFileDialog _exportFileDialog;
        private ColumnHeader _addonHeader;
        private GroupBox _signatureGroupBox;
        private Label _thumbprintLabel2;
        private Label _vendorLabel2;
        private Label _thumbprintLabel1;
        private Label _vendorLabel1;
        /// <summary>
        /// Maps each list row added in OnLoad to its package; rows without a package have no entry.
        /// It stays null until the dialog loads.
        /// </summary>
        private Dictionary<ListViewItem, AddonInfo> _listItemToAddonInfo;
        #endregion
    }


    [TypeGuid("{6F047B62-03F3-4155-B600-AFFE82302A8E}")]
    [SystemInterface("PELTELOR.ElreVia.Core.Views.IDpiAdapter")]
    public class DpiAdapter : PELTELOR.ElreVia.Core.Views.IDpiAdapter
    {
        /// <summary>
        /// Records the containers this adapter has already scaled. Keys are held weakly, so a
        /// control that is collected drops out without being removed.
        /// </summary>
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<Control, object> _alreadyScaledControls = new System.Runtime.CompilerServices.ConditionalWeakTable<Control, object>();

        /// <summary>
        /// Scales the control when there is no size to adapt; the empty size stays 0 by 0.
        /// </summary>
        public void AdaptControl(Control control)
        {
            Size size = Size.Empty;
            AdaptControl(control, ref size);
        }

        /// <summary>
        /// Scales the container by the current auto-scale dimensions divided by 6 and by 13, once
        /// per container, and scales the size by the same ratio on every call. Controls that are
        /// not containers, that scale by font, or whose dimensions can't be found are left
        /// untouched, and so is the size. For dimensions of 12 by 26 the factor is 2, so a 100 by
        /// 50 size becomes 200 by 100.
        /// </summary>
        public void AdaptControl(Control control, ref Size size)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            if (!(control is ContainerControl container))
                return;

            if (container.AutoScaleMode == AutoScaleMode.Font)
                return;

            var value = GetCurrentAutoScaleDimensionsFor(control);
            if (!value.HasValue)
                return;

            if (!_alreadyScaledControls.TryGetValue(container, out _))
            {
                // notice: calling Scale on a control will modify the AutoScaleDimensions!
                container.Scale(new SizeF(value.Value.Width / 6, value.Value.Height / 13));

                // Recorded after scaling, so a later call skips Scale but still adapts the size.
                _alreadyScaledControls.Add(container, null);
            }

            // The dimensions are truncated to int before integer division, so a width dimension of
            // 7.5 and a size width of 100 give 700 / 6 = 116.
            size.Width = (size.Width * (int)value.Value.Width) / 6;
            size.Height = (size.Height * (int)value.Value.Height) / 13;
        }

        /// <summary>
        /// Checks the dock control's first child. Stops when there is no child, or when the child
        /// isn't a container, scales by font or was already scaled; otherwise the dock control
        /// itself is passed to AdaptControl with the size.
        /// </summary>
        public void AdaptDockControl(TD.SandDock.DockControl dc, ref Size size)
        {
            if (dc == null)
                throw new ArgumentNullException("dc");

            if (dc.Controls.Count == 0)
                return;

            ContainerControl container = dc.Controls[0] as ContainerControl;
            if (container == null)
                return;

            if (container.AutoScaleMode == AutoScaleMode.Font)
                return;

            if (_alreadyScaledControls.TryGetValue(container, out _))
                return;

            AdaptControl(dc, ref size);
        }

        /// <summary>
        /// Prefers the dimensions of the form that holds the control and falls back to the main
        /// frame when it implements IWinFormWrapper2. A null result makes AdaptControl do nothing.
        /// </summary>
        private static SizeF? GetCurrentAutoScaleDimensionsFor(Control control)
        {
            if (control == null)
                return default(SizeF?);

            Form f = control.FindForm();
            if (f != null)
                return f.CurrentAutoScaleDimensions;

            PELTELOR.ElreVia.Core.Views.IWinFormWrapper2 frameForm = APEnvironment.FrameForm as PELTELOR.ElreVia.Core.Views.IWinFormWrapper2;
            if (frameForm != null)
                return frameForm.CurrentAutoScaleDimensions;

            return null;
        }
    }
}
