/*
 * Finds which stored field polygon contains a GPS point, converts field and reference-line
 * documents between geo shapes and the compressed or map forms written to Firestore, keeps the
 * Firebase ID token fresh, wraps SharedPreferences reads and writes, and hosts a plain About
 * screen. Token refresh starts at RefreshFirebaseAccessTokenIfNeed. That method checks the expiry
 * recorded in FirestoreService and only then takes a shared semaphore, so callers queued behind
 * one refresh skip theirs once a new expiry is stored. The point-in-polygon search pairs each
 * polygon edge with a fixed probe segment and hands both to the segment test near the end of the
 * class. Every Put helper is gated by the shared BlockAccessToPrefs switch, while the Get helpers
 * always read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Util;
using Aid.AgriBusConnect;
using Aid.GeoInfo;
using Firebase.Auth;
using Firebase.Firestore;
using Java.Util;
using AndroidX.AppCompat.App;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Microsoft.AppCenter.Crashes;
using System.IO;
using Aid.AgriBusNavi.Guidance;
using GeoPoint = Aid.GeoInfo.GeoPoint;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Static helpers whose only shared state is the token semaphore and the prefs switch, both
    /// common to all callers.
    /// </summary>
    public class AgriBusNaviFirestoreUtility
    {
        /// <summary>
        /// Allows one token refresh at a time; each path that acquires it in
        /// RefreshFirebaseAccessToken releases it, either before the early return or in the finally
        /// block.
        /// </summary>
        private static SemaphoreSlim TokenSemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// When true, every Put*ToSp helper returns without writing, so stored preferences keep
        /// their old values; reads are unaffected.
        /// </summary>
        public static bool BlockAccessToPrefs { get; set; } = false;

        /// <summary>
        /// Returns the first non-null entry of fieldItems whose polygon edges cross the probe an
        /// odd number of times, or null when none does or anything throws. When polygons overlap,
        /// list order decides which one wins.
        /// </summary>
        public static async Task<FirestoreService.FieldItemDocuments> GetFieldItemFromPointAsync(LatLonPoint targetPoint, List<FirestoreService.FieldItemDocuments> fieldItems)
        {
            try
            {
                // The probe runs from the target to a point one unit further in longitude. Lat
                // goes into X and Lon into Y, the same way as for the edge points below.
                DoublePoint TimpPoint1 = new DoublePoint(targetPoint.Lat, targetPoint.Lon);
                DoublePoint TimpPoint2 = new DoublePoint(targetPoint.Lat, targetPoint.Lon + 1);

                for (int i = 0; i < fieldItems.Count; i++)
                {
                    if (fieldItems[i] == null)
                    {
                        continue;
                    }
                    int crossCount = 0;
                    // Points are loaded per item; an empty list yields zero crossings, so that
                    // item is passed over.
                    List<GeoPointForFieldItem> geoPoints = await fieldItems[i].GeoPoints();

                    for (int j = 0; j < geoPoints.Count; j++)
                    {
                        DoublePoint p1, p2;
                        // For the last vertex the edge wraps back to vertex 0, closing the ring
                        // without the stored points repeating the first one; a triangle A,B,C
                        // yields edges AB, BC and CA.
                        if (j < geoPoints.Count - 1)
                        {
                            p1 = new DoublePoint(geoPoints[j].Lat, geoPoints[j].Lon);
                            p2 = new DoublePoint(geoPoints[j + 1].Lat, geoPoints[j + 1].Lon);
                        }
                        else
                        {
                            p1 = new DoublePoint(geoPoints[j].Lat, geoPoints[j].Lon);
                            p2 = new DoublePoint(geoPoints[0].Lat, geoPoints[0].Lon);
                        }

                        if (IsLineIentersected(TimpPoint1, TimpPoint2, p1, p2))
                        {
                            crossCount++;
                        }
                    }
                    // An odd count of crossed edges, such as 1 or 3, returns this item at once; a
                    // count of 0 or 2 moves on to the next item.
                    if ((crossCount % 2) != 0)
                    {
                        return fieldItems[i];
                    }

                }
            }
            catch (Exception)
            {
                // Any failure, including one from loading an item's points, ends the whole search
                // and reports no match instead of propagating.
                return null;
            }
            return null;
        }

        /// <summary>
        /// Builds the Firestore document path for a Connect user, e.g. "user1" gives
        /// session_id_relations/user1; the name is inserted exactly as given.
        /// </summary>
        public static string GetSessionIdRelationsDocumentPath(string connectUserName)
        {
            return @"session_id_relations/" + connectUserName;
        }

        /// <summary>
        /// Refreshes only when an expiry is recorded, that expiry has passed and the internet check
        /// succeeds; otherwise it returns without doing anything.
        /// </summary>
        public static async Task RefreshFirebaseAccessTokenIfNeed()
        {
            if (AccessTokenExpirationCheck() && NetworkUtility.CheckInternetIsAvailable())
            {
                await RefreshFirebaseAccessToken();
            }
        }

        /// <summary>
        /// TokenSemaphoreSlim object needs to be released when an exception is detected.
        /// </summary>
        /// <returns></returns>
        private static async Task RefreshFirebaseAccessToken()
        {
            FirebaseUser firebaseUser = FirebaseAuth.Instance.CurrentUser;
            if (firebaseUser != null)
            {
                await TokenSemaphoreSlim.WaitAsync();
                var expiredAt = FirestoreService.FirebaseAccessTokenExpiredAt;
                // With no expiry recorded (signed out) nothing is refreshed.
                DateTime dtExpiredAt = expiredAt == null ? DateTime.MaxValue : DateTimeOffset.FromUnixTimeSeconds((long)expiredAt).LocalDateTime;
                // The expiry is read again after the wait because the caller that held the
                // semaphore may have stored a new one. If it is still valid, the semaphore is
                // released here, since the finally below does not cover this early return.
                if (DateTime.Now < dtExpiredAt)
                {
                    TokenSemaphoreSlim?.Release();
                    Log.Debug("____", "Semaphore release without processing.");
                    return;
                }
                try
                {
                    try
                    {
                        // Passing true forces a new token from the server; its expiration
                        // timestamp, read as Unix seconds here, becomes the new recorded expiry.
                        GetTokenResult token = (GetTokenResult)await firebaseUser.GetIdToken(true);
                        FirestoreService.FirebaseAccessTokenExpiredAt = token.ExpirationTimestamp;
                        Log.Debug("____", "Firebase Access Token Refreshed: " + DateTimeOffset.FromUnixTimeSeconds((long)FirestoreService.FirebaseAccessTokenExpiredAt).LocalDateTime.ToString());
                    }
                    catch (Exception e)
                    {
                        // A failed refresh is reported and swallowed, leaving the old expiry in
                        // place, so the next RefreshFirebaseAccessTokenIfNeed call tries again.
                        Crashes.TrackError(e);
                    }
                }
                finally
                {
                    TokenSemaphoreSlim?.Release();
                }
            }
        }

        /// <summary>
        /// The identity information in FirebaseAuth is cleared.
        /// </summary>
        public static void SignOutFirebase()
        {
            FirebaseAuth.Instance.SignOut();
            // Once the expiry is cleared, AccessTokenExpirationCheck returns false, so no refresh
            // is attempted until a new expiry is stored.
            FirestoreService.FirebaseAccessTokenExpiredAt = null;
        }

        /// <summary>
        /// True only when an expiry is recorded and the current local time is strictly past it.
        /// </summary>
        private static bool AccessTokenExpirationCheck()
        {
            if (FirestoreService.FirebaseAccessTokenExpiredAt == null)
            {
                return false;
            }
            DateTime dtExpiredAt = DateTimeOffset.FromUnixTimeSeconds((long)FirestoreService.FirebaseAccessTokenExpiredAt).LocalDateTime;
            if (DateTime.Now > dtExpiredAt)
            {
                Android.Util.Log.Debug("___AccessTokenExpirationCheck", "Firebase access token expired, or No internet connection.");
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds rootCollectionKey/version/sessions/sessionId/targetCollectionKey; e.g. ("fields",
        /// "items", "s1") with the default version gives fields/v1/sessions/s1/items.
        /// </summary>
        public static CollectionReference GetCollectionReference(string rootCollectionKey, string targetCollectionKey, string sessionId, string version = "v1")
        {
            return Firebase.Firestore.FirebaseFirestore.Instance.Collection(rootCollectionKey).Document(version).Collection("sessions").Document(sessionId).Collection(targetCollectionKey);
        }

        /// <summary>
        /// Each point becomes a map with lat, lon and z keys, kept in input order, giving an array
        /// of maps that Firestore can store.
        /// </summary>
        public static Java.Util.ArrayList GetFieldItemsGeometriesArrayList(List<GeoPoint> geoPoints)
        {
            HashMap hashMap;
            Java.Util.ArrayList arrayResult = new Java.Util.ArrayList();
            foreach (GeoPoint geoPoint in geoPoints)
            {
                hashMap = new HashMap();
                hashMap.Put("lat", geoPoint.LatLonPoint.Lat);
                hashMap.Put("lon", geoPoint.LatLonPoint.Lon);
                hashMap.Put("z", geoPoint.LatLonPoint.Z);
                arrayResult.Add(hashMap);
            }
            return arrayResult;
        }

        /// <summary>
        /// Carries the same lat, lon and z values as GetFieldItemsGeometriesArrayList, but as
        /// compact JSON of GeoPointForFieldItem objects compressed into bytes.
        /// </summary>
        public static byte[] GetFieldItemsGeometriesBlob(List<GeoPoint> geoPoints)
        {
            List<GeoPointForFieldItem> geoPointForFieldItems = new List<GeoPointForFieldItem>();
            foreach (GeoPoint geoPoint in geoPoints)
            {
                GeoPointForFieldItem geoPointForFieldItem = new GeoPointForFieldItem(geoPoint.LatLonPoint.Lat, geoPoint.LatLonPoint.Lon, geoPoint.LatLonPoint.Z);
                geoPointForFieldItems.Add(geoPointForFieldItem);
            }
            return DataOperationUtility.CompressFromString(JsonConvert.SerializeObject(geoPointForFieldItems, Formatting.None));
        }

        /// <summary>
        /// Same as GetFieldItemsGeometriesBlob, but each point also carries five numeric attributes
        /// read from the shape.
        /// </summary>
        public static byte[] GetRefLineItemsGeometriesBlob(List<GeoPoint> geoPoints, Shape shape)
        {
            List<GeoPointForRefLineItem> geoPointForFieldItems = new List<GeoPointForRefLineItem>();
            // Attribute descriptors are looked up once by name; inside the loop they are used to
            // read each point's values.
            NumericAttributeInfo numericAttributeInfoHeading = shape.GetNumericAttributeInfo("Heading");
            NumericAttributeInfo numericAttributeInfoSideOffsetOfCurve = shape.GetNumericAttributeInfo("SideOffsetOfCurve");
            NumericAttributeInfo numericAttributeInfoNextSideOffsetOfCurve = shape.GetNumericAttributeInfo("NextSideOffsetOfCurve");
            NumericAttributeInfo numericAttributeInfoDistanceTotalInPath = shape.GetNumericAttributeInfo("DistanceTotalInPath");
            NumericAttributeInfo numericAttributeInfoNextDistanceTotalInPath = shape.GetNumericAttributeInfo("NextDistanceTotalInPath");
            foreach (GeoPoint geoPoint in geoPoints)
            {
                GeoPointForRefLineItem geoPointForRefLineItem = new GeoPointForRefLineItem(geoPoint.LatLonPoint.Lat, geoPoint.LatLonPoint.Lon, geoPoint.LatLonPoint.Z);
                double heading = shape.GetNumericAttributeValue(geoPoint, numericAttributeInfoHeading);
                double sideOffsetOfCurve = shape.GetNumericAttributeValue(geoPoint, numericAttributeInfoSideOffsetOfCurve);
                double nextSideOffsetOfCurve = shape.GetNumericAttributeValue(geoPoint, numericAttributeInfoNextSideOffsetOfCurve);
                double distanceTotalInPath = shape.GetNumericAttributeValue(geoPoint, numericAttributeInfoDistanceTotalInPath);
                double NextdistanceTotalInPath = shape.GetNumericAttributeValue(geoPoint, numericAttributeInfoNextDistanceTotalInPath);
                geoPointForRefLineItem.Heading = heading;
                geoPointForRefLineItem.SideOffsetOfCurve = sideOffsetOfCurve;
                geoPointForRefLineItem.NextSideOffsetOfCurve = nextSideOffsetOfCurve;
                geoPointForRefLineItem.DistanceTotalInPath = distanceTotalInPath;
                geoPointForRefLineItem.NextDistanceTotalInPath = NextdistanceTotalInPath;
                geoPointForFieldItems.Add(geoPointForRefLineItem);
            }
            string json = JsonConvert.SerializeObject(geoPointForFieldItems, Formatting.None);
            return DataOperationUtility.CompressFromString(json);
        }

        /// <summary>
        /// Rebuilds a polygon module from a field document, copying name, caption and id from
        /// Props. It returns null for null input, and also when loading points or reading Props
        /// throws, without reporting the error.
        /// </summary>
        public static async Task<GeoInfoModule> ConvertToGeoInfoModuleFromFieldItemDocuments(FirestoreService.FieldItemDocuments fieldItemDocuments)
        {
            if (fieldItemDocuments == null)
            {
                return null;
            }

            try
            {
                Polygon polygon = new Polygon();

                var geoPointForRefLineItems = await fieldItemDocuments.GeoPoints();
                geoPointForRefLineItems.ForEach(point =>
                {
                    polygon.Add(new GeoPoint(point.Lat, point.Lon, point.Z));
                });
                GeoInfoModule geoInfoModule = new GeoInfoModule(shape: polygon);
                geoInfoModule.Name = fieldItemDocuments.Props.Name;
                geoInfoModule.Caption = fieldItemDocuments.Props.Caption;
                geoInfoModule.Key = fieldItemDocuments.Props.Id;
                return geoInfoModule;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds a polyline module from a reference-line document using the auto-drive attribute
        /// settings. A null point list gives an empty line, and any exception is reported to
        /// Crashes before null is returned.
        /// </summary>
        public static async Task<GeoInfoModule> ConvertToGeoInfoModuleFromRefLinteItemDocuments(FirestoreService.RefLineItemDocuments refLineItemDocuments)
        {
            if (refLineItemDocuments == null)
            {
                return null;
            }

            try
            {
                Polyline polyline = new Polyline(AutoDrivePathNumericAttributeInfo.NumericAttriuteSettings);
                GeoInfoModule geoInfoModule = new GeoInfoModule(shape: polyline);
                var geoPointForRefLineItems = await refLineItemDocuments.GeoPoints();
                geoPointForRefLineItems?.ForEach(point =>
                {
                    // Points are appended through the module's shape, which is the polyline
                    // created above.
                    geoInfoModule.Shape.AddNew(new LatLonPoint(point.Lat, point.Lon, point.Z));
                });
                geoInfoModule.Name = refLineItemDocuments.Props.Name;
                geoInfoModule.Caption = refLineItemDocuments.Props.Caption;
                geoInfoModule.Key = refLineItemDocuments.Props.Id;
                return geoInfoModule;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Plain 2D point for the intersection test; in GetFieldItemFromPointAsync, X holds
        /// latitude and Y longitude.
        /// </summary>
        struct DoublePoint
        {
            public double X, Y;
            public DoublePoint(double x, double y)
            {
                X = x;
                Y = y;
            }
        }

        // 線分の交差チェック
        private static bool IsLineIentersected(DoublePoint p1, DoublePoint p2, DoublePoint p3, DoublePoint p4)
        {
            // Cross product of (b - a) and (c - a): positive when c lies on one side of line ab,
            // negative on the other, zero when collinear.
            double f(DoublePoint a, DoublePoint b, DoublePoint c)
            {
                return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
            }
            double tc1 = f(p1, p2, p3);
            double tc2 = f(p1, p2, p4);
            double td1 = f(p3, p4, p1);
            double td2 = f(p3, p4, p2);
            // True only when each segment's endpoints lie strictly on opposite sides of the
            // other's line. Example: p1=(0,0), p2=(0,1), p3=(-1,0.5), p4=(1,0.5) gives tc1=1,
            // tc2=-1, td1=-1, td2=1, so both products are -1 and the result is true. Touching or
            // collinear cases give a zero product and return false.
            return tc1 * tc2 < 0 && td1 * td2 < 0;
        }

        /// <summary>
        /// The Get helpers read SharedPreferences directly and return defaultValue for an absent
        /// key; they ignore BlockAccessToPrefs.
        /// </summary>
        public static string GetStringFromSp(ISharedPreferences prefs, string key, string defaultValue = "")
        {
            return prefs.GetString(key, defaultValue);
        }

        public static void PutStringToSp(ISharedPreferences prefs, string key, string value)
        {
            // While BlockAccessToPrefs is set, the write is dropped silently and the caller is not
            // told.
            if (BlockAccessToPrefs == true)
            {
                return;
            }

            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString(key, value);
            // Apply updates the in-memory preferences at once and writes to disk in the
            // background, returning no result.
            editor.Apply();
        }

        public static int GetIntFromSp(ISharedPreferences prefs, string key, int defaultValue = 0)
        {
            return prefs.GetInt(key, defaultValue);
        }

        public static void PutIntToSp(ISharedPreferences prefs, string key, int value)
        {
            if (BlockAccessToPrefs == true)
            {
                return;
            }

            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutInt(key, value);
            editor.Apply();
        }

        public static float GetFloatFromSp(ISharedPreferences prefs, string key, float defaultValue = 0)
        {
            return prefs.GetFloat(key, defaultValue);
        }

        public static void PutFloatToSp(ISharedPreferences prefs, string key, float value)
        {
            if (BlockAccessToPrefs == true)
            {
                return;
            }

            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutFloat(key, value);
            editor.Apply();
        }

        public static bool GetBoolFromSp(ISharedPreferences prefs, string key, bool defaultValue = false)
        {
            return prefs.GetBoolean(key, defaultValue);
        }

        public static void PutBoolToSp(ISharedPreferences prefs, string key, bool value)
        {
            if (BlockAccessToPrefs == true)
            {
                return;
            }

            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutBoolean(key, value);
            editor.Apply();
        }

        // DOUBLE精度を保ったまま保存する
        public static void PutDoubleToSp(ISharedPreferences prefs, string key, double value)
        {
            if (BlockAccessToPrefs == true)
            {
                return;
            }

            ISharedPreferencesEditor editor = prefs.Edit();
            // string.Format without a provider uses the current culture, as does the
            // double.TryParse used to read the value back.
            editor.PutString(key, string.Format("{0}", value));
            editor.Apply();
        }

        // PutDoubleToSpで文字列として保存したdoubleの値を読み込む
        public static double GetDoubleFromSp(ISharedPreferences prefs, string key, double defaultValue = 0)
        {
            // A missing key yields null, which TryParse rejects, so both absent and unparsable
            // values fall back to defaultValue.
            return double.TryParse(prefs.GetString(key, null), out double value) ? value : defaultValue;
        }

        // PutListDoubleToSpで"|"区切りで保存したリストを読み込む（保存されていなければnull）
        public static List<double> GetListDoubleFromSp(ISharedPreferences prefs, string key)
        {
            string doubleString = prefs.GetString(key, null);
            if (doubleString == null)
            {
                return null;
            }
            // An empty string, which is what an empty list is stored as, becomes an empty list.
            // Otherwise each '|' part goes through double.Parse, so "1.5|2|3" gives [1.5, 2, 3]
            // and a malformed part throws.
            return doubleString.Length == 0 ? new List<double>() : new List<string>(doubleString.Split('|')).ConvertAll(double.Parse);
        }

        // 指定keyに対するリストdoubleの値を格納する
        public static void PutListDoubleToSp(ISharedPreferences prefs, string key, List<double> value)
        {
            if (BlockAccessToPrefs == true)
            {
                return;
            }

            // value must be non-null because ToArray is called on it; an empty list is stored as
            // "", which GetListDoubleFromSp returns as an empty list rather than null.
            double[] doubleArray = value.ToArray();
            string doubleString = string.Join("|", doubleArray);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString(key, doubleString);
            editor.Apply();
        }
    }

    /// <summary>
    /// Shows the app version, a fixed credits header and the text of the AboutThisSoftware.txt
    /// asset.
    /// </summary>
    [Activity(Label = "AgriBus-NAVI"
        , Theme = "@style/Aid.Theme.Home"
        , Icon = "@mipmap/icon"
        , LaunchMode = Android.Content.PM.LaunchMode.SingleTask
        , HardwareAccelerated = true
        , ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AboutThisSoftwareActivity : AppCompatActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.AboutThisSoftware);
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.search_reflinesearch_toolbar);
            toolbar.SetContentInsetsAbsolute(0, 0);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayShowHomeEnabled(false);
            // Only textView2 gets the font loaded from assets.
            FindViewById<Android.Widget.TextView>(Resource.Id.textView2).Typeface = Android.Graphics.Typeface.CreateFromAsset(Assets, "Fonts/Montserrat-Regular.ttf");
            String versionName = this.PackageManager.GetPackageInfo(this.PackageName, Android.Content.PM.PackageInfoFlags.Activities).VersionName;
            String content = string.Format("Version {0}\n(C) Example Soft, Ltd. and Example Institute\nProgrammed by Developer A, Developer B and Developer C.\nTested by Tester A and Tester B.\n\n", versionName);
            Android.Widget.TextView textView = FindViewById<Android.Widget.TextView>(Resource.Id.textHistoryAndExplanation);
            textView.Text = content;
            // The asset text is appended after the header; the stream and the reader are both
            // disposed once read.
            using (var stream = Assets.Open("AboutThisSoftware.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line = reader.ReadToEnd();
                textView.Text += line;
            }
        }

        /// <summary>
        /// These lifecycle overrides only call the base implementation.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// The Home button finishes the activity; the base handler still runs for every item, Home
        /// included.
        /// </summary>
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Respond to the action bar's Up/Home button
                case Android.Resource.Id.Home:
                    Finish();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
    }

}
