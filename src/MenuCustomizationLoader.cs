/*
 * Feeds the menu structure into the base loading chain and is the one loader here with a
 * historical format: old XML from the MenuStructure storage entry is handed to
 * MenuStructure.LoadHistorical and, on success, converted.
 */
using System.IO;
using System.Xml;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Menus;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	sealed class MenuCustomizationLoader : AbstractCustomizationLoader
	{
		public MenuCustomizationLoader(Customization customization)
		{
			_customization = customization;
		}

		Customization _customization;

		// ---------------------------------------------------------------------

		protected override string CommandLineOptionName { get { return("menuStructure"); } }
		protected override void Load(Stream stream) { _customization.LoadMenuStructure(stream); }
		/// <summary>
		/// Its result decides the whole load: false makes the base Load return false without trying
		/// any other source.
		/// </summary>
		protected override bool LoadHistorical(XmlDocument structure) { return(_customization.MenuStructure.LoadHistorical(structure)); }
		protected override string CannotLoadStringResource { get { return("CannotLoadMenu"); } }
		protected override string GetELREVIAOptPath(OptionFileLocation location) { return(Common.GetElreViaOptMenuPath(null, null, false, location)); }
		protected override string GetStandardOptPath() { return(Common.GetStandardOptMenuPath(null, true)); }
		protected override byte[] DataFromOptionStorage { get { return(OptionsHelper.NewMenuStructure); } }
		protected override XmlDocument HistoricalDataFromOptionStorage { get { return(OptionsHelper.MenuStructure); } }
		/// <summary>
		/// Deletes the historical entry, then saves the loaded menu and the current keyboard into
		/// NewMenuStructure and Keyboard, the entries this loader and KeyboardCustomizationLoader
		/// read as option-storage data.
		/// </summary>
		protected override void ConvertHistoricalData()
		{
			OptionsHelper.DeleteMenuStructure();
			ChunkedMemoryStream menuStream = new ChunkedMemoryStream();
			ChunkedMemoryStream keybStream = new ChunkedMemoryStream();
			_customization.SaveMenuStructure(menuStream);
			_customization.SaveKeyboard(keybStream);
			menuStream.Close();
			keybStream.Close();
			OptionsHelper.NewMenuStructure = menuStream.ToArray();
			OptionsHelper.Keyboard = keybStream.ToArray();
		}
	}
}
