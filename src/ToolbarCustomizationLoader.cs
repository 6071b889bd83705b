/*
 * Feeds the toolbar structure into the base loading chain: the "toolbarStructure" command-line
 * file, the toolbar option files, the ToolbarStructure storage entry or the standard file, each
 * parsed by Customization.LoadToolbarStructure.
 */
using System.IO;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using System.Xml;

namespace PELTELOR.ElreVia.Frame
{
	sealed class ToolbarCustomizationLoader : AbstractCustomizationLoader
	{
		public ToolbarCustomizationLoader(Customization customization)
		{
			_customization = customization;
		}

		Customization _customization;

		// ---------------------------------------------------------------------

		protected override string CommandLineOptionName { get { return("toolbarStructure"); }}
		protected override void Load(Stream stream) { _customization.LoadToolbarStructure(stream); }
		protected override bool LoadHistorical(XmlDocument structure) { return(false); }
		protected override string CannotLoadStringResource { get { return("CannotLoadToolbars"); } }
		protected override string GetELREVIAOptPath(OptionFileLocation location) { return(Common.GetElreViaOptTbarPath(null, null, false, location)); }
		protected override string GetStandardOptPath() { return(Common.GetStandardOptTbarPath(null, true)); }
		/// <summary>
		/// Null means nothing is stored; the base Load then falls back to the standard toolbar
		/// file.
		/// </summary>
		protected override byte[] DataFromOptionStorage { get { return(OptionsHelper.ToolbarStructure); } }
		/// <summary>
		/// Always null, so the base Load never reaches LoadHistorical or ConvertHistoricalData for
		/// toolbars.
		/// </summary>
		protected override XmlDocument HistoricalDataFromOptionStorage { get { return null; } }
		protected override void ConvertHistoricalData ()
		{
			// intentinoally left blank
		}
	}
}
