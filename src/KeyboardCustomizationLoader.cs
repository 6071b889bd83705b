/*
 * Feeds keyboard shortcuts into the base loading chain: the "keyboard" command-line file, the
 * keyboard option files, the Keyboard storage entry or the standard file, each parsed by
 * Customization.LoadKeyboard. The historical data is always null, so that step is skipped.
 */
using System.IO;
using System.Xml;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
    class KeyboardCustomizationLoader : AbstractCustomizationLoader
    {
        public KeyboardCustomizationLoader(Customization customization)
        {
            _customization = customization;
        }

        Customization _customization;

        protected override string CommandLineOptionName { get { return("keyboard"); } }
        protected override void Load(Stream stream) { _customization.LoadKeyboard(stream); }
        protected override bool LoadHistorical(XmlDocument structure) { return(false); }
        protected override string CannotLoadStringResource { get { return("CannotLoadShortcuts"); } }
        protected override string GetELREVIAOptPath(OptionFileLocation location) { return(Common.GetElreViaOptKeybPath(null, null, false, location)); }
        protected override string GetStandardOptPath() { return(Common.GetStandardOptKeybPath(null, true)); }
        /// <summary>
        /// MenuCustomizationLoader.ConvertHistoricalData also writes this entry, so converted
        /// keyboard data is read from here on the next load.
        /// </summary>
        protected override byte[] DataFromOptionStorage { get { return(OptionsHelper.Keyboard); } }
		protected override XmlDocument HistoricalDataFromOptionStorage { get { return null; } }
		protected override void ConvertHistoricalData ()
		{
			// intentinoally left blank
		}
	}
}
