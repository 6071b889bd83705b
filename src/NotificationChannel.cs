/*
 * Pairs a display name with a Guid for a characteristic plugin.
 */
using Newtonsoft.Json;
using System;

namespace PELTELOR.ElreVia.Frame
{
    public class NotificationChannel
    {
        public string display_name { get; set; }
        public Guid characteristic_plugin_guid { get; set; }
    }
}
