/*
 * Holds a command GUID with optional small and large icons, exposed read-only through
 * ICommandIcon, and converts itself to and from XML. Serialize writes a CommandIcon element with
 * the GUID and each icon as Base64 text of its saved bytes. Deserialize reads the same three child
 * elements back and rebuilds the icons through the private Base64 properties. An absent icon is
 * written as an empty string and read back as null.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Represents configuration of a command icon.
    /// </summary>
    [TypeGuid("6D81D9BC-FDA3-42CA-B4C2-9074F634C722")]
    public class CommandIcon : ICommandIcon
    {
        Guid _commandGuid;
        Icon _smallIcon, _largeIcon;

        /// <summary>
        /// Bridges _smallIcon and the Base64 text used in XML; setting it decodes the text and
        /// replaces the icon.
        /// </summary>
        private string SmallIconBase64
        {
            get
            {
                return IconToBase64(_smallIcon);
            }
            set
            {
                _smallIcon = Base64ToIcon(value);
            }
        }

        private string LargeIconBase64
        {
            get
            {
                return IconToBase64(_largeIcon);
            }
            set
            {
                _largeIcon = Base64ToIcon(value);
            }
        }

        /// <summary>
        /// Default ctor 
        /// </summary>
        public CommandIcon()
        {
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="commandGuid">GUID of the command.</param>
        /// <param name="smallIcon">Small sized icon.</param>
        /// <param name="largeIcon">Large sized icon.</param>
        public CommandIcon(Guid commandGuid, Icon smallIcon, Icon largeIcon)
        {
            _commandGuid = commandGuid;
            _smallIcon = smallIcon;
            _largeIcon = largeIcon;
        }

        #region ICommandIcon Members

        /// <summary>
        /// GUID attribute of the command.
        /// </summary>
        /// <value>GUID of the command</value>
        public Guid CommandGuid
        {
            get
            {
                return _commandGuid;
            }
        }

        /// <summary>
        /// Small sized icon.
        /// </summary>
        public Icon SmallIcon
        {
            get
            {
                return _smallIcon;
            }
        }

        /// <summary>
        /// Large sized icon.
        /// </summary>
        public Icon LargeIcon
        {
            get
            {
                return _largeIcon;
            }
        }

        #endregion

        private static string IconToBase64(Icon icon)
        {
            if (icon == null)
            {
                // An empty string marks a missing icon; Base64ToIcon turns an empty string back
                // into null, so a null icon survives a save and load.
                return string.Empty;
            }
            using (var stIcon = new ChunkedMemoryStream())
            {
                icon.Save(stIcon);
                return (Convert.ToBase64String(stIcon.ToArray()));
            }
        }


        private static Icon Base64ToIcon(string stBase64)
        {
            // Empty or null text means no icon; otherwise invalid Base64 or bad icon data makes
            // this throw.
            if (string.IsNullOrEmpty(stBase64))
            {
                return null;
            }
            else
            {
                using (var stMS = new ChunkedMemoryStream(Convert.FromBase64String(stBase64)))
                {
                    return new Icon(stMS);
                }
            }
        }

        internal void Serialize(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("CommandIcon");
            // The GUID text written by XmlConvert.ToString is the form that XmlConvert.ToGuid
            // parses in Deserialize.
            xmlWriter.WriteElementString("CommandGuid", XmlConvert.ToString(CommandGuid));
            xmlWriter.WriteElementString("SmallIcon", SmallIconBase64);
            xmlWriter.WriteElementString("LargeIcon", LargeIconBase64);
            xmlWriter.WriteEndElement();
        }

        internal void Deserialize(XmlElement xmlElement)
        {
            // The indexer returns null when a child element is missing, so a missing element makes
            // the InnerText access throw.
            _commandGuid = XmlConvert.ToGuid(xmlElement["CommandGuid"].InnerText);
            SmallIconBase64 = xmlElement["SmallIcon"].InnerText;
            LargeIconBase64 = xmlElement["LargeIcon"].InnerText;
        }
    }
}
