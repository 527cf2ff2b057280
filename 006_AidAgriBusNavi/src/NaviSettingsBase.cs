/*
 * Adds the name, caption and creation and update times that settings documents such as
 * NaviImuSettingsDocument share, with their JSON key names.
 */
using Android.Graphics;
using Android.Util;
using Aid.AgriBusConnect;
using AndroidX.RecyclerView.Widget;
using Java.Util;
using Newtonsoft.Json;
using System;

namespace Aid.AgriBusNavi
{
    public abstract class NaviSettingsBase : FirestoreDocumentBase
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// NaviImuSettingsDocument.ConvertToHashMap writes the current time for both timestamps and
        /// does not use these two properties.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
    }
}
