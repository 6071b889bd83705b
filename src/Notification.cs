using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// One news entry of the notification feed. The snake_case property names serve as JSON keys
    /// as written; Read is local state and not part of the feed.
    /// </summary>
    public class Notification
    {
        public string id { get; set; }
        public DateTime date { get; set; }
        public NotificationChannel channel { get; set; }
        public List<LocalizedNotificationText> texts { get; set; }
        public string link { get; set; }

        [JsonIgnore]
        public bool Read { get; set; }

        /// <summary>
        /// The text for <paramref name="culture"/>, else for its neutral culture, else the English
        /// one, else the first one; empty when there is none.
        /// </summary>
        public string GetText(CultureInfo culture)
        {
            if (texts == null || texts.Count == 0)
                return string.Empty;

            string[] names = { culture.Name, culture.TwoLetterISOLanguageName, "en" };
            foreach (string name in names)
            {
                LocalizedNotificationText match = texts.Find(t => string.Equals(t.culture, name, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                    return match.text ?? string.Empty;
            }
            return texts[0].text ?? string.Empty;
        }
    }
}
