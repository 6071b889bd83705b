/*
 * Holds one notification text and the culture it is written for.
 */
using Newtonsoft.Json;

namespace PELTELOR.ElreVia.Frame
{
    public class LocalizedNotificationText
    {
        public string culture { get; set; }
        public string text { get; set; }
    }
}
