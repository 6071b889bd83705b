/*
 * Loads one kind of UI customization by trying sources in a fixed order until one succeeds. The
 * order is a file named by a command-line option, then (unless resetToDefaults is set) historical
 * XML in option storage, the user or global option file and raw option-storage bytes, and last the
 * standard option file. Subclasses supply each source and the parser; this class owns the order
 * and the error reporting.
 */
using System.IO;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Utilities;
using System.Xml;

namespace PELTELOR.ElreVia.Frame
{
	abstract class AbstractCustomizationLoader
	{
		public bool Load(bool resetToDefaults)
		{
			string canNotLoad = (APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), CannotLoadStringResource));
			string commandLineOption = GetOptionValue(CommandLineOptionName);
			// An explicit command-line file wins over all other sources; if it fails to open or
			// parse, the error is reported and false is returned at once with no fallback.
			if (commandLineOption != null)
			{
				try
				{
					using (AuthFileStream fs = AuthFile.OpenRead(commandLineOption))
						Load(fs);
					return(true);
				}
				catch
				{
					APEnvironment.MessageService.Error(string.Format(canNotLoad, commandLineOption), CannotLoadStringResource);
					return(false);
				}
			}

			if (!resetToDefaults)
			{
				XmlDocument historicalOptiondata = this.HistoricalDataFromOptionStorage;
				// Historical data, once present, decides the result: success converts it to the
				// current storage format, and failure returns false with no message and no
				// fallback.
				if (historicalOptiondata != null)
				{
					if (LoadHistorical(historicalOptiondata))
					{
						ConvertHistoricalData();
						return true;
					}
					else
						return false;
				}
				try
				{
					string filePath = GetELREVIAOptPath(OptionFileLocation.User);
					// The user file shadows the global one; if the user file exists but fails to
					// parse, the global file is not tried and option storage is tried next.
					if (!AuthFile.Exists(filePath))
						filePath = GetELREVIAOptPath(OptionFileLocation.Global);
					if (AuthFile.Exists(filePath))
					{
						using (AuthFileStream fs = AuthFile.OpenRead(filePath))
						{
							Load(fs);
							return(true);
						}
					}
				}
				catch
				{
				}

				try
				{
					byte[] xml = this.DataFromOptionStorage;
					if (xml != null)
					{
						using (ChunkedMemoryStream stream = new ChunkedMemoryStream(xml))
						{
							Load(stream);
							return(true);
						}
					}
				}
				catch
				{
				}
			}

			try
			{
				using (AuthFileStream fs = AuthFile.OpenRead(GetStandardOptPath()))
					Load(fs);
				return(true);
			}
			catch
			{
			}

			APEnvironment.MessageService.Error(string.Format(canNotLoad, GetStandardOptPath()), CannotLoadStringResource);
			return(false);
		}

		protected abstract string CommandLineOptionName { get; }
		protected abstract void Load(Stream stream);
		protected abstract bool LoadHistorical(XmlDocument structure);
		protected abstract string CannotLoadStringResource { get; }
		protected abstract string GetELREVIAOptPath(OptionFileLocation location);
		protected abstract string GetStandardOptPath();
		protected abstract byte[] DataFromOptionStorage { get; }
		protected abstract XmlDocument HistoricalDataFromOptionStorage { get; }
		protected abstract void ConvertHistoricalData();

		// ----------------------------------------------------------------

		static string GetOptionValue(string optionName)
		{
			return APEnvironment.Engine.CommandLineManager.GetOption(optionName);
		}
	}
}
