/*
 * Holds the GNSS correction settings: data source, host, path, port, user names, passwords, GGA
 * and mount-point options. Each value is a property stored in an app-private shared-preferences
 * file, so it persists across restarts. Each cached property reads its preference once into a
 * nullable field, and its setter writes to both the file and that field. Init resets the values,
 * and ConvertToHashMap takes a snapshot under the same keys used for JSON and preferences.
 * UploadToFireStore sends that snapshot to a Firestore document chosen from the current session
 * and the call's flags.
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
    [JsonObject("navi_gnss_correction_settings")]
    public class NaviGnssCorrectionSettingsDocument : NaviSettingsBase, IIdentifiable
    {
        /// <summary>
        /// Name of the preferences file opened in the constructor. Changing it points the app at a
        /// different, empty file, so values stored under the old name would no longer be read.
        /// </summary>
        public const string SharedPreferencesName = "com.galridor.AgriBusNavi_settings_v3_gnss_correction";

        public ISharedPreferences Prefs { get; set; }

        /// <summary>
        /// Reads and writes preferences directly, with no cache, unlike the properties below. It is
        /// not in ConvertToHashMap, so it never leaves the device through an upload.
        /// </summary>
        public string FirestoreSavedName
        {
            get =>
                AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "firestore_saved_name");

            set =>
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "firestore_saved_name", value);
        }

        /// <summary>
        /// Raw integer form of DataSource, kept private so callers go through the enum. Its
        /// JsonProperty attribute still puts it in the JSON under data_source.
        /// </summary>
        [JsonProperty("data_source")] private int dataSource
        {
            // The first read fills dataSourceCache from preferences, and later reads return the
            // cached value without touching the file. A change written to the file by another
            // instance is therefore not seen here.
            get => (int)(dataSourceCache ?? (dataSourceCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "data_source"))!);
            set
            {
                // Writing the file and then the cache keeps the stored value and the value this
                // instance returns in step once the setter finishes.
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "data_source", value);
                dataSourceCache = value;
            }
        }
        private int? dataSourceCache { get; set; }

        public GnssCorrectionDataSourceEnum DataSource
        {
            // Enum.ToObject does not check the number, so a stored integer with no matching member
            // comes back as an undefined enum value rather than throwing.
            get => (GnssCorrectionDataSourceEnum)System.Enum.ToObject(typeof(GnssCorrectionDataSourceEnum), dataSource);
            set => dataSource = (int)value;
        }

        [JsonProperty("host")] public string Host 
        {
            // A null cache means "not yet read", so if preferences return null the file is read
            // again on every access instead of only once.
            get => HostCache ?? (HostCache = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "host"));
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "host", value);
                HostCache = value;
            }
        }
        private string HostCache { get; set; }

        [JsonProperty("path")] public string Path 
        {
            get => PathCache ?? (PathCache = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "path"));
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "path", value);
                PathCache = value;
            }
        }
        private string PathCache { get; set; }

        [JsonProperty("user_name")] public string UserName 
        {
            get => UserNameCache ?? (UserNameCache = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "user_name"));
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "user_name", value);
                UserNameCache = value;
            }
        }
        private string UserNameCache { get; set; }

        [JsonProperty("port")] public double Port 
        {
            // Stored and uploaded as a double, unlike HokurenPort below, which is an int.
            get => (double)(PortCache ?? (PortCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "port")));
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "port", value);
                PortCache = value;
            }
        }
        private double? PortCache { get; set; }

        [JsonProperty("send_gga")] public bool SendGga 
        {
            get => (bool)(SendGgaCache ?? (SendGgaCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "send_gga")));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "send_gga", value);
                SendGgaCache = value;
            }
        }
        private bool? SendGgaCache { get; set; }

        [JsonProperty("eg_cast")] public bool EGCast 
        {
            get => (bool)(EGCastCache ?? (EGCastCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "eg_cast")));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "eg_cast", value);
                EGCastCache = value;
            }
        }
        private bool? EGCastCache { get; set; }

        [JsonProperty("shared_mount_point")] public string SharedMountPoint 
        {
            get => SharedMountPointCache ?? (SharedMountPointCache = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "shared_mount_point"));
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "shared_mount_point", value);
                SharedMountPointCache = value;
            }
        }
        private string SharedMountPointCache { get; set; }

        [JsonProperty("use_shared_mount_point")] public bool UseSharedMountPoint 
        {
            get => (bool)(UseSharedMountPointCache ?? (UseSharedMountPointCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "use_shared_mount_point")));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "use_shared_mount_point", value);
                UseSharedMountPointCache = value;
            }
        }
        private bool? UseSharedMountPointCache { get; set; }

        [JsonProperty("hokuren_user_name")] public string HokurenUserName 
        {
            get => HokurenUserNameCache ?? (HokurenUserNameCache = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "hokuren_user_name"));
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "hokuren_user_name", value);
                HokurenUserNameCache = value;
            }
        }
        private string HokurenUserNameCache { get; set; }

        [JsonProperty("hokuren_port")] public int HokurenPort 
        {
            get => (int)(HokurenPortCache ?? (HokurenPortCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "hokuren_port")));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "hokuren_port", value);
                HokurenPortCache = value;
            }
        }
        private int? HokurenPortCache { get; set; }

        [JsonProperty("hokuren_password")] public string HokurenPassword 
        {
            // The cache field is spelled HokurenPasswordCashe in both the getter and the setter,
            // so renaming it must change all three places together.
            get => HokurenPasswordCashe ?? (HokurenPasswordCashe = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "hokuren_password"));
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "hokuren_password", value);
                HokurenPasswordCashe = value;
            }
        }
        private string HokurenPasswordCashe { get; set; }

        [JsonProperty("ntrip_password")] public string NtripPassword 
        {
            get => NtripPasswordCache ?? (NtripPasswordCache = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "ntrip_password"));
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "ntrip_password", value);
                NtripPasswordCache = value;
            }
        }
        private string NtripPasswordCache { get; set; }

        /// <summary>
        /// Opens preferences through the application singleton, so the app instance must exist
        /// before one of these documents is created. JSON deserialisation also uses this
        /// constructor and then the property setters, so loading JSON writes its values into the
        /// preferences file.
        /// </summary>
        public NaviGnssCorrectionSettingsDocument()
        {
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }

        /// <summary>
        /// Resets each setting to empty, zero or false. Because every assignment goes through a
        /// setter, these defaults also replace whatever the preferences file held.
        /// </summary>
        public void Init()
        {
            Name = "";
            Caption = "";
            dataSource = 0;
            Host = "";
            Path = "";
            UserName = "";
            Port = 0;
            SendGga = false;
            EGCast = false;
            SharedMountPoint = "";
            UseSharedMountPoint = false;
            HokurenUserName = "";
            HokurenPort = 0;
            HokurenPassword = "";
            NtripPassword = "";
        }

        /// <summary>
        /// Builds the map sent to Firestore using the same keys as the JsonProperty names, so both
        /// forms line up. data_source goes in as the raw int, not the enum.
        /// </summary>
        public HashMap ConvertToHashMap()
        {
            var dataList = new HashMap();
            dataList.Put("name", Name);
            dataList.Put("caption", Caption);
            dataList.Put("data_source", dataSource);
            dataList.Put("host", Host);
            dataList.Put("path", Path);
            dataList.Put("user_name", UserName);
            dataList.Put("port", Port);
            dataList.Put("send_gga", SendGga);
            dataList.Put("eg_cast", EGCast);
            dataList.Put("shared_mount_point", SharedMountPoint);
            dataList.Put("use_shared_mount_point", UseSharedMountPoint);
            dataList.Put("hokuren_user_name", HokurenUserName);
            dataList.Put("hokuren_port", HokurenPort);
            dataList.Put("hokuren_password", HokurenPassword);
            dataList.Put("ntrip_password", NtripPassword);
            // A single timestamp is used for both fields, so created_at and updated_at are equal
            // in the map, and every call stamps the current time again.
            var now = DateTime.Now;
            dataList.Put("created_at", FirestoreUtility.GetJavaDate(now));
            dataList.Put("updated_at", FirestoreUtility.GetJavaDate(now));
            return dataList;
        }

        public async Task UploadToFireStore(FirestoreService firestoreService, bool forSupport = false, string? documentPath = null)
        {
            var dataList = ConvertToHashMap();
            DocumentReference documentReference;
            // Three targets are possible: a new document, a document at a given path, or a fixed
            // support document.
            if (!forSupport)
            {
                // With no path given, a new Id is generated on each call and stored on this
                // object, so repeated uploads create separate documents under the current
                // session's settings collection.
                if (string.IsNullOrEmpty(documentPath))
                {
                    Id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
                    documentReference = FirebaseFirestore.Instance
                        .Collection("navi_settings_gnss_correction").Document("v1")
                        .Collection("sessions").Document(firestoreService.CurrentSessionId!)
                        .Collection("settings").Document(Id);
                }
                else
                {
                    // With a path given, the write goes to that document and Id keeps its current
                    // value.
                    documentReference = FirebaseFirestore.Instance.Document(documentPath);
                }
            }
            else
            {
                // For support uploads documentPath is ignored, and every write targets one fixed
                // document for this settings kind under the session's current-selection settings.
                documentReference = FirebaseFirestore.Instance
                    .Collection("navi_settings_current_selection").Document("v2")
                    .Collection("sessions").Document(firestoreService.CurrentSessionId!)
                    .Collection("settings").Document("navi_settings_gnss_correction");
            }

            // Any exception from the write is swallowed, so the task completes normally and the
            // caller cannot tell whether the upload reached the server.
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
