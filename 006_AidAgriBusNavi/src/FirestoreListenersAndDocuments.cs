/*
 * Bridges Firestore callbacks on Google Play Services tasks to awaitable .NET code and crash
 * reporting, and defines two document types sent to Firestore. OnDocumentCompleteListener and
 * OnUpdateCompleteListener each resolve a TaskCompletionSource supplied by the caller, so awaiting
 * code gets a converted document, a default value or a success flag. NaviRecordItemsDocument keeps
 * six work totals in a private SharedPreferences file through the utility's double helpers and
 * caches each after its first read. It combines them with timestamps and device details into a map
 * that UploadToFireStore writes under the current session.
 */
using Android.Content;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Android.OS;
using Android.Util;
using Aid.AgriBusConnect;
using Firebase.Firestore;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Reads that fail resolve the source with default rather than faulting it, so callers must
    /// treat default as not found or failed; TrySetResult ignores any later completion.
    /// </summary>
    public class OnDocumentCompleteListener<T> : Java.Lang.Object, IOnCompleteListener
       where T : IIdentifiable
    {
        TaskCompletionSource<T> TaskCompletionSource;
        String Path;

        public OnDocumentCompleteListener(TaskCompletionSource<T> taskCompletionSource, string path)
        {
            TaskCompletionSource = taskCompletionSource;
            Path = path;
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                if (task.Result is DocumentSnapshot result)
                {
                    TaskCompletionSource.TrySetResult(result.Convert<T>());
                    return;
                }
            }
            else
            {
                if (task.Exception != null)
                {
                    // Errors whose message contains this text resolve to default without a crash
                    // report; the match is on message text only.
                    if (task.Exception.Message.Contains("Failed to get document from cache"))
                    {
                        TaskCompletionSource.TrySetResult(default);
                        return;
                    }
                    else
                    {
                        Console.WriteLine("____OnDocumentCompleteListener_Task.IsNotSuccess " + task.Exception.ToString());
                        // The report carries the path, Connect user, Firebase uid and session
                        // details, and each missing value is recorded as "null" or "0".
                        Dictionary<string, string> properties = new Dictionary<string, string>
                        {
                            { "Path:", Path ?? "null" },
                            { "ConnectUsername:",  AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid" , (Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null") },
                            { "FirestoreService.CurrentSessionId" , AgriBusNaviService.Instance.FirestoreService?.CurrentSessionId ?? "null" },
                            { "FirestoreService.SessionIds_Count" , AgriBusNaviService.Instance.FirestoreService?.SessionIds?.Count.ToString() ?? "0" },
                        };

                        Crashes.TrackError(task.Exception, properties);
                    }
                }

                // Reached both after a reported error and when the task failed without an
                // exception.
                TaskCompletionSource.TrySetResult(default);
                return;
            }

            // A successful task whose result is not a DocumentSnapshot also resolves to default.
            TaskCompletionSource.TrySetResult(default);
        }
    }

    public class OnDocumentFailureListener : Java.Lang.Object, IOnFailureListener
    {
        String Path;

        public OnDocumentFailureListener(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Only logs the failure and reports it with the same context fields as the read listener;
        /// it signals nothing back to the caller.
        /// </summary>
        public void OnFailure(Java.Lang.Exception e)
        {
            Log.Debug("____SetDocument OnFailure", Path);

            Dictionary<string, string> properties = new Dictionary<string, string>
            {
                { "Path:", Path ?? "null" },
                { "ConnectUsername:",  AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                { "FirebaseAuth.Uid" , (Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null") },
                { "FirestoreService.CurrentSessionId" , AgriBusNaviService.Instance.FirestoreService?.CurrentSessionId ?? "null" },
                { "FirestoreService.SessionIds_Count" , AgriBusNaviService.Instance.FirestoreService?.SessionIds?.Count.ToString() ?? "0" },
            };

            Crashes.TrackError(e, properties);
        }
    }

    public class OnUpdateCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        TaskCompletionSource<Boolean> TaskCompletionSource;

        public OnUpdateCompleteListener(TaskCompletionSource<bool> taskCompletionSource)
        {
            TaskCompletionSource = taskCompletionSource;
        }        

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // The source receives the task's success flag; the error itself is not passed on.
            TaskCompletionSource.TrySetResult(task.IsSuccessful);
        }
    }

    /// <summary>
    /// Identifiable document holding a list of follows strings; DocumentPath is left out of JSON.
    /// </summary>
    public class ConnectUserDocument : Aid.AgriBusConnect.IIdentifiable
    {
        [JsonProperty("id")]
        public String Id { get; set; }

        [JsonIgnore]
        public String? DocumentPath { get; set; }

        [JsonProperty("follows")]
        public List<String>? Follows { get; set; }

        public Java.Util.HashMap ConvertToHashMap()
        {
            var data = new Java.Util.HashMap();
            // Only follows is written, as an array; a null list stores null under that key.
            data.Put("follows", Follows?.ToArray());
            return data;
        }
    }

    [JsonObject("navi_record_items")]
    public class NaviRecordItemsDocument : FirestoreDocumentBase, IIdentifiable
    {
        public const String SharedPreferencesName = "com.galridor.AgriBusNavi_settings_v3_record_items";
        public ISharedPreferences? Prefs { get; set; }

        /// <summary>
        /// Each of the six totals is stored in Prefs under the key that matches its JSON name and
        /// is cached in a nullable field. The first get reads Prefs once (0.0 if missing), later
        /// gets return the cache, and a set writes Prefs and then the cache. While
        /// BlockAccessToPrefs is on, a set still updates the cache, so the new value lives only in
        /// this instance.
        /// </summary>
        [JsonProperty("total_worked_area")]
        public Double TotalWorkedArea
        {
            get
            {
                return TotalWorkedAreaCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs!, "total_worked_area", 0.0);
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs!, "total_worked_area", value);
                TotalWorkedAreaCache = value;
            }
        }
        Double? TotalWorkedAreaCache { get; set; }

        [JsonProperty("total_distance")]
        public Double TotalDistance
        {
            get
            {
                return TotalDistanceCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs!, "total_distance", 0.0);
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs!, "total_distance", value);
                TotalDistanceCache = value;
            }
        }
        Double? TotalDistanceCache { get; set; }

        [JsonProperty("total_overlapped_area")]
        public Double TotalOverlappedArea
        {
            get
            {
                return TotalOverlappedAreaCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs!, "total_overlapped_area", 0.0);
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs!, "total_overlapped_area", value);
                TotalOverlappedAreaCache = value;
            }
        }
        Double? TotalOverlappedAreaCache { get; set; }

        [JsonProperty("worked_area")]
        public Double WorkedArea
        {
            get
            {
                return WorkedAreaCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs!, "worked_area", 0.0);
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs!, "worked_area", value);
                WorkedAreaCache = value;
            }
        }
        Double? WorkedAreaCache { get; set; }

        [JsonProperty("distance")]
        public Double Distance
        {
            get
            {
                return DistanceCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs!, "distance", 0.0);
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs!, "distance", value);
                DistanceCache = value;
            }
        }
        Double? DistanceCache { get; set; }

        [JsonProperty("overlapped_area")]
        public Double OverlappedArea
        {
            get
            {
                return OverlappedAreaCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs!, "overlapped_area", 0.0);
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs!, "overlapped_area", value);
                OverlappedAreaCache = value;
            }
        }
        Double? OverlappedAreaCache { get; set; }

        public NaviRecordItemsDocument() : base()
        {
            // Prefs has to be assigned before any total is read or written, which is why the
            // constructor opens the private preferences file here.
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }

        /// <summary>
        /// Zeroes all six totals, writing each one to Prefs unless writes are blocked.
        /// </summary>
        public void Init()
        {
            TotalWorkedArea = 0.0;
            TotalDistance = 0.0;
            TotalOverlappedArea = 0.0;

            WorkedArea = 0.0;
            Distance = 0.0;
            OverlappedArea = 0.0;
        }

        /// <summary>
        /// Reading the properties here loads any not yet cached from Prefs.
        /// </summary>
        public Java.Util.HashMap ConvertToHashMap()
        {
            var result = new Java.Util.HashMap();
            result.Put("total_worked_area", TotalWorkedArea);
            result.Put("total_distance", TotalDistance);
            result.Put("total_overlapped_area", TotalOverlappedArea);

            result.Put("worked_area", WorkedArea);
            result.Put("distance", Distance);
            result.Put("overlapped_area", OverlappedArea);

            // Both timestamps take the same local time, so created_at always equals updated_at in
            // the uploaded map.
            var now = DateTime.Now;
            result.Put("created_at", FirestoreUtility.GetJavaDate(now));
            result.Put("updated_at", FirestoreUtility.GetJavaDate(now));

            result.Put("version_code", AgriBusNaviApplication.Instance.VersionCode);
            // An empty string is stored when Build.Model is null or empty.
            result.Put("device_model", !String.IsNullOrEmpty(Build.Model) ? Build.Model : "");

            return result;
        }

        /// <summary>
        /// async void: callers cannot await the upload or see its outcome. CurrentSessionId must be
        /// set beforehand, because the path is built outside the try.
        /// </summary>
        public async void UploadToFireStore(FirestoreService firestoreService)
        {
            Java.Util.HashMap data = ConvertToHashMap();

            // Target document:
            // navi_settings_current_selection/v2/sessions/{CurrentSessionId}/settings/navi_record_items.
            var docRef = FirebaseFirestore.Instance
                    .Collection("navi_settings_current_selection")
                    .Document("v2")
                    .Collection("sessions")
                    .Document(firestoreService.CurrentSessionId!)
                    .Collection("settings")
                    .Document("navi_record_items");

            try
            {
                // Any exception from SetDocument is caught and discarded by the empty catch.
                await firestoreService.SetDocument(docRef, data);
            }
            catch
            {
            }
        }
    }
}
