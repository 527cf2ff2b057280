/*
 * Records which GNSS correction, GNSS and IMU settings ids belong to a session, using the
 * SessionId from the base class. The constructor assigns all four values. ConvertToHashMap sends
 * them under the same snake_case keys as the JSON names, with session_id added.
 */
using Aid.AgriBusConnect;
using Newtonsoft.Json;
using Java.Util;
using System.Diagnostics.Contracts;

namespace Aid.AgriBusNavi
{
    [JsonObject("navi_setting_groups")]
    public class NaviSettingGroupsDocument : FirestoreDocumentBase, IIdentifiable
    {
        [JsonProperty("gnss_correction_setting_id")]
        public string GnssCorrectionSettingId { get; private set; }

        [JsonProperty("gnss_setting_id")]
        public string GnssSettingId { get; private set; }

        [JsonProperty("imu_setting_id")]
        public string ImuSettingId { get; private set; }

        /// <summary>
        /// Stores the arguments as given, with no check, so null or empty ids are passed on into
        /// the HashMap.
        /// </summary>
        public NaviSettingGroupsDocument(string sessionId, string gnssCorrectionSettingId, string gnssSettingId, string imuSettingId)
        {
            SessionId = sessionId;
            GnssCorrectionSettingId = gnssCorrectionSettingId;
            GnssSettingId = gnssSettingId;
            ImuSettingId = imuSettingId;
        }

        /// <summary>
        /// Holds only the session id and the three setting ids. Id and timestamps are not written.
        /// </summary>
        public HashMap ConvertToHashMap()
        {
            var data = new HashMap();
            data.Put("session_id", SessionId);
            data.Put("gnss_correction_setting_id", GnssCorrectionSettingId);
            data.Put("gnss_setting_id", GnssSettingId);
            data.Put("imu_setting_id", ImuSettingId);
            return data;
        }
    }
}
