/*
 * Holds campaign and display state as properties marked with ShallBeStored and keeps them in a
 * private Android SharedPreferences file by reflection. Load runs in the constructor and reads
 * each marked int, bool or string property from the key "<type name>_<property name>", using 0,
 * false or empty when a key is missing. Save writes all marked properties back through one editor.
 * Each Set and On method changes one value and saves at once, except OnStartup, which only
 * increments in memory.
 */
using Android.Content;

using Aid.Utility;

using System;
using System.Linq;
using System.Reflection;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// キャンペーン機能における設定情報を保持するクラス。
    /// </summary>
    public class CampaignSettings
    {
        #region Constant

        /// <summary>
        /// Load and Save both use this file name. Changing it makes every stored value read as its
        /// default.
        /// </summary>
        public const string SharedPreferencesName = "com.galridor.AgriBusNavi_preferences";

        #endregion

        #region Property

        /// <summary>
        /// SharedPreferences
        /// </summary>
        public ISharedPreferences SharedPreferences { get; set; }

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="application">アプリケーション</param>
        public CampaignSettings(AgriBusNaviApplication application)
        {
            // Loading in the constructor means values are available as soon as the object exists.
            this.SharedPreferences = application.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);

            this.Load();
        }

        /// <summary>
        /// UUID
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// UUIDを保持する文字列
        /// </summary>
        [ShallBeStoredAttribute]
        public string UuidText
        {
            get
            {
                // The getter creates a random UUID when none is set. Any read, including the one
                // in Save, fixes the identity, but it is stored only when Save runs.
                if(this.Uuid == Guid.Empty)
                {
                    this.Uuid = Guid.NewGuid();
                }
                return this.Uuid.ToString();
            }
            set
            {
                try
                {
                    // The Guid is not marked for storage itself. It is restored through this
                    // setter, which Load calls with the stored text.
                    this.Uuid = Guid.Parse(value);
                }
                catch(System.Exception ex)
                {
                    // When the key is missing, Load passes an empty string, which fails to parse
                    // and is not reported. Any other text that fails to parse is sent to App
                    // Center and leaves Uuid unchanged.
                    if(value != string.Empty)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// 初めてインストールされたバージョンコード
        /// </summary>
        [ShallBeStoredAttribute]
        public int InstalledVersionCode { get; set; }

        /// <summary>
        /// 直近で動作しているバージョンコード
        /// </summary>
        [ShallBeStoredAttribute]
        public int CurrentVersionCode { get; set; }

        /// <summary>
        /// 起動回数
        /// </summary>
        [ShallBeStoredAttribute]
        public int StartupCount { get; private set; }

        /// <summary>
        /// 起動時処理
        /// </summary>
        public void OnStartup()
        {
            // Nothing is saved here, so the new count is stored only by a later Save.
            this.StartupCount++;
        }

        /// <summary>
        /// PrefsV3への移行が完了しているかどうか
        /// </summary>
        [ShallBeStoredAttribute]
        public bool MigratedToPrefsV3 { get; set; }

        /// <summary>
        /// PrefsV3への移行が完了しているかどうかを設定する。
        /// </summary>
        /// <param name="isMigrated">移行が完了しているかどうか</param>
        public void SetMigratedToPrefsV3(bool isMigrated)
        {
            this.MigratedToPrefsV3 = isMigrated;
            this.Save();
        }

        /// <summary>
        /// 再開すべきタスクのレコードキー
        /// </summary>
        [ShallBeStoredAttribute]
        public string RestartingTaskRecordKey { get; private set; }

        /// <summary>
        /// 再開すべきタスクのレコードキーを設定する。
        /// </summary>
        /// <param name="taskRecordKey">タスクレコードキー</param>
        public void SetRestartingTaskRecordKey(string taskRecordKey)
        {
            this.RestartingTaskRecordKey = taskRecordKey;
            this.Save();
        }

        /// <summary>
        /// 再開すべき基準線のキー
        /// </summary>
        [ShallBeStoredAttribute]
        public string RestartingRefLineKey { get; private set; }

        /// <summary>
        /// 再開すべき基準線のキーを設定する。
        /// </summary>
        /// <param name="refLineKey">基準線キー</param>
        public void SetRestartingRefLineKey(string refLineKey)
        {
            this.RestartingRefLineKey = refLineKey;
            this.Save();
        }

        /// <summary>
        /// フルスクリーンを許可するかどうか
        /// </summary>
        [ShallBeStoredAttribute]
        public bool AllowFullScreen { get; private set; }

        /// <summary>
        /// フルスクリーンを許可するかどうかを設定する
        /// </summary>
        /// <param name="allow">許可するかどうか</param>
        public void SetAllowFullScreen(bool allow)
        {
            this.AllowFullScreen = allow;
            this.Save();
        }

        /// <summary>
        /// 使い方カードを非表示にするかどうか
        /// </summary>
        [ShallBeStoredAttribute]
        public bool HideHowToCard { get; private set; }

        /// <summary>
        /// 使い方カードを非表示にするかどうかを設定する
        /// </summary>
        /// <param name="hide">非表示にするかどうか</param>
        public void SetHideHowToCard(bool hide)
        {
            this.HideHowToCard = hide;
            this.Save();
        }

        /// <summary>
        /// 各種チュートリアルカードを非表示にするかどうか
        /// </summary>
        [ShallBeStoredAttribute]
        public bool HideTutorialCard { get; private set; }

        /// <summary>
        /// 各種チュートリアルカードを非表示にするかどうかを設定する
        /// </summary>
        /// <param name="hide">非表示にするかどうか</param>
        public void SetHideTutorialCard(bool hide)
        {
            this.HideTutorialCard = hide;
            this.Save();
        }

        /// <summary>
        /// アプリ評価の誘導を承認したかどうか
        /// </summary>
        [ShallBeStoredAttribute]
        public bool AppRatingApproved { get; private set; }

        /// <summary>
        /// アプリ評価の誘導を承認したことを通知する。
        /// </summary>
        public void OnApproveAppRating()
        {
            this.AppRatingApproved = true;
            this.Save();
        }

        /// <summary>
        /// アプリ評価の誘導を拒否したかどうか
        /// </summary>
        [ShallBeStoredAttribute]
        public bool AppRatingRefused { get; private set; }

        /// <summary>
        /// アプリ評価の誘導を拒否したことを通知する。
        /// </summary>
        public void OnRefuseAppRating()
        {
            this.AppRatingRefused = true;
            this.Save();
        }

        /// <summary>
        /// 広告非表示アイテム購入後に経過した起動回数
        /// </summary>
        [ShallBeStoredAttribute]
        public int LaunchCountWithoutAds { get; private set; }

        /// <summary>
        /// 広告非表示アイテム購入後に起動したことを記録する
        /// </summary>
        public void OnLaunchCountWithoutAds()
        {
            this.LaunchCountWithoutAds++;
            this.Save();
        }

        /// <summary>
        /// SharedPreferencesから、値を書き込んだプロパティへ読み込む。
        /// </summary>
        public void Load()
        {
            var type = this.GetType();
            string typeName = type.Name;
            // Only marked public properties are handled. A marked property of a type other than
            // int, bool or string is skipped without notice.
            foreach(var property in type.GetProperties().Where(p => 0 < p.GetCustomAttributes(typeof(ShallBeStoredAttribute), false).Count()))
            {
                string propName = property.Name;
                // The key joins the runtime type name and the property name, for example
                // "CampaignSettings_StartupCount".
                string key = $"{typeName}_{propName}";
                if(property.PropertyType == typeof(int))
                {
                    // A missing int reads as 0. On a fresh install, StartupCount is therefore 0,
                    // and OnStartup makes it 1.
                    property.SetValue(this, this.SharedPreferences.GetInt(key, 0));
                }
                else if(property.PropertyType == typeof(bool))
                {
                    property.SetValue(this, this.SharedPreferences.GetBoolean(key, false));
                }
                else if(property.PropertyType == typeof(string))
                {
                    // A missing string reads as empty rather than null, so the restart keys are
                    // empty strings until set.
                    property.SetValue(this, this.SharedPreferences.GetString(key, string.Empty));
                }
            }
        }

        /// <summary>
        /// 値を書き込んだプロパティからSharedPreferencesへ保存する。
        /// </summary>
        public void Save()
        {
            var type = this.GetType();
            string typeName = type.Name;
            var properties = type.GetProperties().Where(p => 0 < p.GetCustomAttributes(typeof(ShallBeStoredAttribute), false).Count());
            // All values are written through one editor. Apply commits them together and writes to
            // storage asynchronously.
            using(var editor = this.SharedPreferences.Edit())
            {
                foreach(var property in properties)
                {
                    string propName = property.Name;
                    // Reading UuidText here creates a UUID if none exists yet, so the first Save
                    // always stores one.
                    var value = property.GetValue(this);
                    string key = $"{typeName}_{propName}";
                    if(property.PropertyType == typeof(int))
                    {
                        editor.PutInt(key, (int)value!);
                    }
                    else if(property.PropertyType == typeof(bool))
                    {
                        editor.PutBoolean(key, (bool)value!);
                    }
                    else if(property.PropertyType == typeof(string))
                    {
                        editor.PutString(key, (string)value!);
                    }
                }

                editor.Apply();
            }
        }

        #endregion

        #region ShallBeStoredAttribute

        /// <summary>
        /// SharedPreferencesに保存されることのプロパティ属性。
        /// 「保存に関わらない一時プロパティ」と区別する。
        /// </summary>
        public class ShallBeStoredAttribute : Attribute
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public ShallBeStoredAttribute()
            {
            }
        }

        #endregion
    }
}
