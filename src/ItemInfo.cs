/*
 * Carries one UI item's name, text, id, visibility, enabled state and extra string properties as a
 * data contract for JSON output, with ShouldSerialize methods that drop placeholder or empty
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// The DataMember marks let Json.NET write these internal properties under the given names and
    /// in Order sequence.
    /// </summary>
    [DataContract]
    internal class ItemInfo
    {
        [DataMember(Name = "Name", Order = 0)]
        internal string Name { get; set; }

        [DataMember(Name = "Text", Order = 1)]
        internal string Text { get; set; }

        [DataMember(Name = "Id", Order = 2)]
        internal string Id { get; set; }

        [DataMember(Name = "Visible", Order = 3)]
        internal bool Visible { get; set; }

        [DataMember(Name = "Enabled", Order = 4)]
        internal bool Enabled { get; set; }

        [DataMember(Name = "Properties", Order = 5)]
        internal Dictionary<string, string> Properties { get; set; }

        public ItemInfo(string stName, string stText, string stId, bool bVisible, bool bEnabled, Dictionary<string, string> properties)
        {
            Name = stName;
            Text = stText;
            Id = stId;
            Visible = bVisible;
            Enabled = bEnabled;
            Properties = properties;
        }

        /// <summary>
        /// Json.NET finds these methods by their names; an Id of "-1" is left out of the output.
        /// </summary>
        public bool ShouldSerializeId()
        {
            return Id != "-1";
        }

        public bool ShouldSerializeProperties()
        {
            // Null and empty maps are both omitted rather than written as null or {}.
            return Properties != null && Properties.Any();
        }

        public bool ShouldSerializeName()
        {
            return !string.IsNullOrEmpty(Name);
        }
    }
}
