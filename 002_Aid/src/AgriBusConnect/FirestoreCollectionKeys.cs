/*
 * Defines the constant string keys for Firestore: top-level collections (task records, fields,
 * reference lines, users, sessions, settings, groups, device), the geo-info and synced-property
 * subcollections for each item kind, and, in the nested RootKeys struct, the first-level document
 * keys inside the settings collection. Callers use these constants in place of literal strings, so
 * a key is spelled in one place only. Changing a value points the code at a different collection
 * or key, and data already stored under the old name is no longer found.
 */
using System.Collections.Generic;
using System.IO.Compression;

using Android.Util;
using Xamarin.Essentials;
using Android.Content;
using Android.Webkit;
using Android.OS;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Firestoreに保存するコレクションのキー
    /// </summary>
    public static class FirestoreCollectionKeys
    {
     
        /// <summary>作業記録コレクションのキー</summary>
        public const string TaskRecordItems = "task_record_items";
        /// <summary>圃場コレクションのキー</summary>
        public const string FieldItems = "field_items";
        /// <summary>自動走行ガイドラインコレクションのキー</summary>
        public const string RefLineItems = "ref_line_items";

        /// <summary>匿名ユーザー</summary>
        public const string Anonymous = "anonymous";

        /// <summary>ユーザー情報</summary>
        public const string Users = "users";
        /// <summary>セッション情報コレクションのキー（ユーザー情報を元に取得したResourceAccessCode=権限コードで使用）</summary>
        public const string Sessions = "sessions";

        /// <summary>設定コレクションのキー</summary>
        public const string Settings = "settings";

        /// <summary>グループコレクションのキー</summary>
        public const string Groups = "groups";

        /// <summary>デバイスコレクションのキー</summary>
        public const string Device = "device";

        /// <summary>作業記録ジオ情報サブコレクションのキー</summary>
        public const string TaskRecordItemGeo = "task_record_item_geo";
        /// <summary>作業記録同期プロパティサブコレクションのキー</summary>
        public const string TaskRecordItemProps = "task_record_item_props";

        /// <summary>圃場ジオ情報サブコレクションのキー</summary>
        public const string FieldItemGeo = "field_item_geo";
        /// <summary>圃場同期プロパティサブコレクションのキー</summary>
        public const string FieldItemProps = "field_item_props";

        /// <summary>基準線・基準点ジオ情報サブコレクションのキー</summary>
        public const string RefLineItemGeo = "ref_line_item_geo";
        /// <summary>基準線・基準点同期プロパティサブコレクションのキー</summary>
        public const string RefLineItemProps = "ref_line_item_props";

        /// <summary>設定コレクションの第一階層のキー</summary>
        public struct RootKeys
        {
            /// <summary>
            /// セッションIDプール（リモートログイン管理用）(Dictionary)
            /// > Key: セッション ID (使用者毎に一意)
            /// > Value: SessionItem の Key
            /// </summary>
            public const string SessionIdPool = "session_id_pool";

            /// <summary>
            /// セッションIDの紐づけリレーション (Dictionary)
            /// > Key: SessionItem の Key (Value から逆引きする)
            /// > Value: セッション ID (Pool)
            /// </summary>
            public const string SessionIdRelations= "session_id_relations";


            /// <summary>
            /// Each navigation setting category has its own first-level key under the settings
            /// collection, so one category can be read or written without touching the others.
            /// </summary>
            public const string NaviSettingsBasic = "navi_settings_basic";
            public const string NaviSettingsGnssCorrection = "navi_settings_gnss_correction";
            public const string NaviSettingsAutoSteer = "navi_settings_auto_steer";
            public const string NaviSettingsGnss = "navi_settings_gnss";
            public const string NaviSettingsImplement = "navi_settings_implement";
            public const string NaviSettingsImu = "navi_settings_imu";
            public const string NaviSettingsVehicle = "navi_settings_vehicle";
            public const string NaviSettingsGroup = "navi_settings_group";
            public const string NaviSettingsCurrentSelection = "navi_settings_current_selection";

            /// <summary>
            /// Sits beside the navi_settings_* keys at the same first level of the settings
            /// collection, but its name does not follow the navi_settings_ prefix.
            /// </summary>
            public const string NaviRecordItems = "navi_record_items";
            
        }

        
    }
}
