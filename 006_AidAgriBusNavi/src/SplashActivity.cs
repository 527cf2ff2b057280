/*
 * Launcher splash activity. Each resume starts one background startup run, guarded by a static
 * flag, which works out which Firestore session ids this install should load and then opens
 * HomeActivity with them as a string-array extra. The install's own session id comes from
 * FirestoreService's shared preference, or failing that from Secure Storage. When neither holds
 * one, a new session_id_pool document is created and its id is used. Otherwise the code queries
 * session_id_relations documents whose session_ids contain the id, and a single match supplies the
 * whole list.
 */
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.OS;
using AndroidX.AppCompat.App;
using Firebase.Firestore;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace Aid.AgriBusNavi
{
    [Activity(Label = "AgriBus-NAVI", MainLauncher = true, Icon = "@mipmap/icon", Theme = "@style/Aid.Theme.Splash", NoHistory = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// Intent extra key under which the string[] of session ids reaches HomeActivity.
        /// </summary>
        public const string EXTRA_SESSION_IDS = "sessionIds";

        // True while a startup run is in progress, shared across recreated instances.
        private static volatile bool startupRunning;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs startup off the UI thread; a resume while a run is in progress starts no
            // other run.
            if (startupRunning)
            {
                return;
            }
            // The flag is set before the task starts and cleared only in SimulateStartup's
            // finally, so any resume in between returns at the check above.
            startupRunning = true;
            // SimulateStartup is async void, so this Task ends at its first await; the flag, not
            // this Task, tracks how long the run lasts.
            new Task(() => { SimulateStartup(); }).Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        //スプラッシュ画面表示の偽装
        async void SimulateStartup()
        {
            try
            {
                //初回起動時にセッションIDのルールを判定し，次の起動アクティビィに引き継ぐ
                var task = PreLoadFirestoreSessionInfomation();
                var sessionIDs = await task;

                //ホームアクティビィを起動
                Intent intent = new Intent(Android.App.Application.Context, typeof(HomeActivity));
                // Converted to an array because the extra is stored as a string[].
                intent.PutExtra(EXTRA_SESSION_IDS, sessionIDs.ToArray());
                this.StartActivity(intent);
            }
            finally
            {
                // Cleared after StartActivity, or after an exception inside the try, so a later
                // resume can start a new run.
                startupRunning = false;
            }
        }

        //FirestoreにExec再起動・IOT通信再起動をするために，起動時にsession_id_relationの判定を行うメソッド
        private async Task<List<string>> PreLoadFirestoreSessionInfomation()
        {
            //時間をはかる
            Stopwatch sw = new Stopwatch();
            sw.Start();

            //作成したセッションIDで読み込むべきFirestoreのセッションIDを探す
            List<string> sessionIds = new List<string>();

            // One session id per install: FirestoreService keeps it in its preference and moves it
            // there from secure storage, where it stands only until the service's first start. It is
            // created only when neither holds one.
            string sessionId = AgriBusNaviFirestoreUtility.GetStringFromSp(GetSharedPreferences(FirestoreService.SharedPreferencesName, FileCreationMode.Private), FirestoreService.KeyCurrentSessionId, string.Empty);
            // An empty string is the preference default, so a missing entry falls through to
            // Secure Storage.
            if (String.IsNullOrEmpty(sessionId))
            {
                sessionId = await FirestoreUtility.GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentSessionId);
            }
            // Neither store has an id: the new id is saved to Secure Storage without waiting and
            // becomes the only entry in the list.
            if (String.IsNullOrEmpty(sessionId))
            {
                //SecureStorageに保存していない場合，session_id_poolにドキュメントを作成し，そのIDをセッションIDとする
                string createSessionId = await CreateSessionId();

                //作成したセッションIDをSecureStorageに保存
                FirestoreUtility.SaveValueToSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentSessionId, createSessionId);

                //作成したセッションIDをsessionIDsに格納
                sessionIds.Add(createSessionId);
            }
            else
            {
                //firestoreからセッションIDに紐づくセッションIDを探索
                //早く読みこみたいからセッションIDコレクションをwhereで絞り込みコレクションで指定のものだけ取得
                Query query = Firebase.Firestore.FirebaseFirestore.Instance.Collection("session_id_relations")
                       .WhereArrayContains("session_ids", sessionId);
                var firestoreRepository = new FirestoreRepository<SessionIdRelationsDocument>();
                // Zero matches and several matches both fall back to this install's id alone; only
                // exactly one match replaces the list with that document's SessionIds.
                var sessionIdRelationsDocuments = await firestoreRepository.GetByQuery(query, true);

                //セッションIDの組み合わせが一組見つかった場合は，そこにあるセッションIDを格納
                if (sessionIdRelationsDocuments.ToList().Count == 0 || sessionIdRelationsDocuments.ToList().Count > 1)
                {
                    //今回のセッションIDのみを格納
                    sessionIds.Add(sessionId);
                }
                else
                {
                    //見つかったセッションIDの組み合わせをそのまま使用
                    sessionIds = sessionIdRelationsDocuments.ToList().First().SessionIds;
                }
            }

            sw.Stop();

            Console.WriteLine("■PreLoadFirestoreSessionInfomationにかかった時間");
            // The lookup's elapsed time goes only to the console and does not affect the result.
            Console.WriteLine($"　{sw.ElapsedMilliseconds}ミリ秒");

            return sessionIds;
        }

        //Firestoreにセッション毎の一意なidを作成するための空ドキュメントを作成し，IDを返却するメソッド
        //スプラッシュ画面からでしか使用しないので，プライベートメソッドにしておく
        private async Task<string> CreateSessionId()
        {
            //各フィールド項目の入力
            Java.Util.HashMap sessionIDInfomation = new Java.Util.HashMap();
            // One timestamp feeds both created_at and updated_at, so the two are equal on a new
            // document.
            DateTime now = DateTime.Now;

            //最終更新ユーザー
            sessionIDInfomation.Put("username", null);

            //作成日時
            sessionIDInfomation.Put("created_at", FirestoreUtility.GetJavaDate(now));

            //最終更新日
            sessionIDInfomation.Put("updated_at", FirestoreUtility.GetJavaDate(now));

            //ID設定
            string newId = FirestoreUtility.CreateAgriBusNaviFirestoreId();

            //Fierstoreのリファレンスを取得して，ドキュメントパスを取得して，ドキュメントパスを返却
            DocumentReference documentReference = Firebase.Firestore.FirebaseFirestore.Instance.Collection("session_id_pool").Document(newId);

            // The id is generated locally, so it is known before any server round trip; offline,
            // Set is started without waiting, so startup does not stall on the write.
            if (NetworkUtility.CheckInternetIsAvailable())
            {
                //オンライン時は書き込み完了を待つ
                await documentReference.Set(sessionIDInfomation);
            }
            else
            {
                //オフライン時は完了を待たずに書き込む
                documentReference.Set(sessionIDInfomation);
            }

            // This equals newId, the document name passed to Document() above.
            return documentReference.Id;
        }
    }
}
