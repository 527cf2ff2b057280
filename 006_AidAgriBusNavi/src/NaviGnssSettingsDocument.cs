/*
 * Keeps the GNSS receiver connection settings in their own app-private shared-preferences file:
 * USB serial baud rate, Bluetooth device address, TCP host and port, source selection and a
 * heading filter ratio. It uses the same read-once cache and write-through setters as the
 * correction settings document. Init writes the defaults, and ConvertToHashMap takes a snapshot
 * under the JSON keys. UploadToFireStore sends that snapshot to a new, given or fixed Firestore
 * document chosen by its flags. The CORS logins travel only with the JSON form of the object.
 */
using Android.Content;
using System;
using System.Threading.Tasks;
using Android.Content.Res;
using Aid.AgriBusConnect;
using Firebase.Auth;
using Firebase.Firestore;
using Java.Lang;
using Java.Util;
using Newtonsoft.Json;

namespace Aid.AgriBusNavi
{
    [JsonObject("navi_gnss_settings")]
    public class NaviGnssSettingsDocument : NaviSettingsBase, IIdentifiable
    {
        /// <summary>
        /// The login of the CORS networks (Are, Rinex) that this GNSS setting connects through, as
        /// the document stores it.
        /// </summary>
        [JsonProperty("cors")]
        public CorsSettings CORS { get; set; } = new CorsSettings();

        /// <summary>
        /// Plain JSON-mapped fields with no preference backing, so their values last only as long
        /// as this object or its serialised JSON.
        /// </summary>
        public class CorsSettings
        {
            [JsonProperty("are_user_id")] public string AreUserId { get; set; }
            [JsonProperty("are_user_password")] public string AreUserPassword { get; set; }
            [JsonProperty("are_mount_point")] public string AreMountPoint { get; set; }
            [JsonProperty("rinex_user_id")] public string RinexUserId { get; set; }
            [JsonProperty("rinex_user_password")] public string RinexUserPassword { get; set; }
            [JsonProperty("rinex_mount_point")] public string RinexMountPoint { get; set; }
        }

        /// <summary>
        /// A separate file from the correction settings, so the two documents never share stored
        /// keys.
        /// </summary>
        public const string SharedPreferencesName = "com.galridor.AgriBusNavi_settings_v3_gnss";

        public ISharedPreferences Prefs { get; set; }

        public string FirestoreSavedName
        {
            get =>
                AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "firestore_saved_name");

            set =>
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "firestore_saved_name", value);
        }

        [JsonProperty("usb_serial_baudrate")] public int UsbSerialBaudrate
        {
            // When nothing is stored, the 4800 passed here is returned and cached. Init writes the
            // same 4800, so a fresh install and a reset read alike.
            get => (int)(UsbSerialBaudrateCache ?? (UsbSerialBaudrateCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "usb_serial_baudrate", 4800)))!;
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "usb_serial_baudrate", value);
                UsbSerialBaudrateCache = value;
            }
        }
        private int? UsbSerialBaudrateCache { get; set; }

        [JsonProperty("bluetooth_device_address")] public string BluetoothDeviceAddress
        {
            get => BluetoothDeviceAddressCache ?? (BluetoothDeviceAddressCache = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "bluetooth_device_address"))!;
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "bluetooth_device_address", value);
                BluetoothDeviceAddressCache = value;
            }
        }
        private string BluetoothDeviceAddressCache { get; set; }

        [JsonProperty("tcp_host")] public string TcpHost
        {
            // Falls back to localhost when nothing is stored, the same value Init writes.
            get => TcpHostCache ?? (TcpHostCache = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "tcp_host", "localhost"))!;
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "tcp_host", value);
                TcpHostCache = value;
            }
        }
        private string TcpHostCache { get; set; }

        [JsonProperty("tcp_port_num")] public int TcpPortNum
        {
            // Falls back to 51020 when nothing is stored, matching Init.
            get => (int)(TcpPortNumCache ?? (TcpPortNumCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "tcp_port_num", 51020)))!;
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "tcp_port_num", value);
                TcpPortNumCache = value;
            }
        }
        private int? TcpPortNumCache { get; set; }

        /// <summary>
        /// Private raw int behind GnssSource. Unlike the other numbers it passes no explicit
        /// default, so an empty file yields whatever GetIntFromSp returns by default.
        /// </summary>
        [JsonProperty("gnss_source")] private int gnssSource {
            get => (int)(gnssSourceCache ?? (gnssSourceCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "gnss_source")) )!;
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "gnss_source", value);
                gnssSourceCache = value;
            }
        }
        private int? gnssSourceCache { get; set; }

        public GnssSourceEnum GnssSource
        {
            // A stored number with no GnssSourceEnum member is returned as an undefined enum
            // value, not as an error.
            get => (GnssSourceEnum)System.Enum.ToObject(typeof(GnssSourceEnum), gnssSource);
            set => gnssSource = (int)value;
        }

        [JsonProperty("single_antenna_heading_low_pass_filter_ratio")] public double SingleAntennaHeadingLowPassFilterRatio
        {
            // Falls back to 0.5 when absent, the same value Init writes.
            get => (double)(SingleAntennaHeadingLowPassFilterRatioCache ?? (SingleAntennaHeadingLowPassFilterRatioCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "single_antenna_heading_low_pass_filter_ratio", 0.5)))!;
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "single_antenna_heading_low_pass_filter_ratio", value);
                SingleAntennaHeadingLowPassFilterRatioCache = value;
            }
        }
        private double? SingleAntennaHeadingLowPassFilterRatioCache { get; set; }

        /// <summary>
        /// JSON deserialisation runs this constructor and then the setters, so loading JSON also
        /// overwrites the stored preferences. CORS has no backing, so it is not stored.
        /// </summary>
        public NaviGnssSettingsDocument()
        {
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }

        /// <summary>
        /// Restores the defaults the getters fall back to, writing each one through its setter into
        /// the preferences file. CORS is not touched.
        /// </summary>
        public void Init()
        {
            Name = "";
            Caption = "";
            UsbSerialBaudrate = 4800;
            BluetoothDeviceAddress = "";
            TcpHost = "localhost";
            TcpPortNum = 51020;
            gnssSource = 0;
            SingleAntennaHeadingLowPassFilterRatio = 0.5;
        }

        /// <summary>
        /// Only Name, Caption and the preference-backed settings go into the map. CORS, Id and
        /// FirestoreSavedName are not included.
        /// </summary>
        public HashMap ConvertToHashMap()
        {
            var dataList = new HashMap();
            dataList.Put("name", Name);
            dataList.Put("caption", Caption);
            dataList.Put("usb_serial_baudrate", UsbSerialBaudrate);
            dataList.Put("bluetooth_device_address", BluetoothDeviceAddress);
            dataList.Put("tcp_host", TcpHost);
            dataList.Put("tcp_port_num", TcpPortNum);
            dataList.Put("gnss_source", gnssSource);
            dataList.Put("single_antenna_heading_low_pass_filter_ratio", SingleAntennaHeadingLowPassFilterRatio);
            // Both timestamps share one DateTime.Now, so they are equal in every map built here.
            var now = DateTime.Now;
            dataList.Put("created_at", FirestoreUtility.GetJavaDate(now));
            dataList.Put("updated_at", FirestoreUtility.GetJavaDate(now));
            return dataList;
        }

        /// <summary>
        /// Chooses the target the same way as the correction document, using the navi_settings_gnss
        /// names in place of the correction ones.
        /// </summary>
        public async Task UploadToFireStore(FirestoreService firestoreService, bool forSupport = false, string? documentPath = null)
        {
            var dataList = ConvertToHashMap();
            DocumentReference documentReference;
            if (!forSupport)
            {
                if (string.IsNullOrEmpty(documentPath))
                {
                    // A new Id on each call means repeated uploads without a path add new
                    // documents rather than updating one.
                    Id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
                    documentReference = FirebaseFirestore.Instance
                        .Collection("navi_settings_gnss").Document("v1")
                        .Collection("sessions").Document(firestoreService.CurrentSessionId!)
                        .Collection("settings").Document(Id);
                }
                else
                {
                    documentReference = FirebaseFirestore.Instance.Document(documentPath);
                }
            }
            else
            {
                // Fixed document per session, so a support upload always writes the same place
                // regardless of documentPath.
                documentReference = FirebaseFirestore.Instance
                    .Collection("navi_settings_current_selection").Document("v2")
                    .Collection("sessions").Document(firestoreService.CurrentSessionId!)
                    .Collection("settings").Document("navi_settings_gnss");
            }

            // Errors from the write are caught and dropped, so the returned task does not fault
            // because of a failed upload.
            try
            {
                // Upload to Firestore
                await firestoreService.SetDocument(documentReference, dataList);
            }
            catch
            {
                // Xamarin.Essentials.Firebase did not handled exceptions, so manually handled when something wrong with the communication with the server.
            }
        }
    }
}
