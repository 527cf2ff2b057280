/*
 * Base for items that carry a map module. The constructor copies the module's key, name and
 * caption while locked, then Update derives ModuleKey and the UTM bounds. The module can be
 * swapped in on reload, attached only for upload, or released, and SetModified also marks the
 * module as modified. The bounding corners are stored as small JSON strings and parsed back on
 * each read, and the module can be exported as gzip-compressed Base64 text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 地図情報（GeoInfoModule）を持つ項目の基底クラス
    /// The module itself is kept in a file named by ModuleKey; the table holds its key and the
    /// values read from it.
    /// </summary>
    public abstract class GeoInfoItem : DocumentItem
    {
        /// <summary>
        /// 地図情報のキー（保存ファイル名）
        /// </summary>
        [Indexed]
        public string ModuleKey { get; set; }

        /// <summary>
        /// 地図情報（アンロードされている場合はnull）
        /// </summary>
        [Ignore]
        public GeoInfoModule Module { get; private set; }

        public string ConnectUsername { get; set; }

        public string SessionId { get; set; }

        /// <summary>
        /// Firestoreのプロパティドキュメントのキー
        /// </summary>
        public string PropsDocumentId { get; set; }

        public string ShapeMinUtmPointJson { get; set; }

        public string ShapeMaxUtmPointJson { get; set; }

        public UtmPoint ShapeMinUtmPoint
        {
            // Rebuilt from JSON on every read; an empty or missing string gives UtmPoint.Zero.
            get { return FromJson(ShapeMinUtmPointJson); }
        }

        public UtmPoint ShapeMaxUtmPoint
        {
            get { return FromJson(ShapeMaxUtmPointJson); }
        }

        protected GeoInfoItem()
        {
        }

        protected GeoInfoItem(GeoInfoModule module, string connectUsername, string sessionId, string propsDocumentId,
            BehaviorOnSyncEnum behaviorOnSaveToStorage, BehaviorOnSyncEnum behaviorOnSyncConnect, bool forDemo)
            : base(module.Key, behaviorOnSaveToStorage, behaviorOnSyncConnect, forDemo)
        {
            // The base constructor left the item unlocked. It is locked again so that taking Name
            // and Caption from the module does not stamp MetaDataUpdatedAt or flag a save, and
            // unlocked at the end.
            LockBehavior = true;
            Module = module;
            ConnectUsername = connectUsername;
            SessionId = sessionId;
            PropsDocumentId = propsDocumentId;
            Name = module.Name;
            Caption = module.Caption;
            Update();
            LockBehavior = false;
        }

        /// <summary>
        /// 地図情報から導かれる値を更新する
        /// </summary>
        public override void Update()
        {
            if (Module == null)
                return;

            // Key is overwritten with the module's key, so it stays equal to ModuleKey.
            ModuleKey = Key = Module.Key;
            // An empty or missing shape leaves the previous corner strings unchanged.
            if (Module.Shape != null && Module.Shape.Count > 0)
            {
                ShapeMinUtmPointJson = ToJson(Module.Shape.MinUtmPoint);
                ShapeMaxUtmPointJson = ToJson(Module.Shape.MaxUtmPoint);
            }
        }

        public override void SetModified()
        {
            base.SetModified();
            if (Module != null)
            {
                // The module gets the same modification time as the item.
                Module.LastModifiedDateTime = LastModifiedDateTime;
                Module.IsModified = true;
            }
        }

        public override void OverWriteExceptIdWith(DocumentItem item)
        {
            base.OverWriteExceptIdWith(item);
            // Module is skipped by the base copy because of its private setter, so it is taken
            // here from the other item, and the current one is kept if that item has none. The
            // item must be a GeoInfoItem, or the cast throws.
            Module = ((GeoInfoItem)item).Module ?? Module;
        }

        /// <summary>
        /// 読み込んだ地図情報を設定する
        /// </summary>
        public void SetModuleForReload(GeoInfoModule module, BehaviorOnSyncEnum behaviorOnSaveToStorage)
        {
            Module = module;
            ItemStatus = ItemStatusEnum.Load;
            BehaviorOnSaveToStorage = behaviorOnSaveToStorage;
            Update();
        }

        /// <summary>
        /// アンロード中の項目に、アップロードのためだけに地図情報を設定する（状態は変えない）
        /// </summary>
        public void SetModuleToSyncUnloadItem(GeoInfoModule module)
        {
            Module = module;
        }

        /// <summary>
        /// 地図情報を解放し、指定した状態にする
        /// </summary>
        public void UnloadModuleAs(ItemStatusEnum status)
        {
            Module = null;
            ItemStatus = status;
        }

        /// <summary>
        /// 地図情報の文字列をgzipで圧縮し、Base64にしたもの
        /// </summary>
        public string Base64EncodedGZipTSV()
        {
            using (var stream = new MemoryStream())
            {
                using (var gzip = new GZipStream(stream, CompressionMode.Compress))
                {
                    // Needs a loaded module, since the text is Module.ToString(); after
                    // UnloadModuleAs, Module is null.
                    var bytes = Encoding.UTF8.GetBytes(Module.ToString());
                    gzip.Write(bytes, 0, bytes.Length);
                }
                // Base64 is taken only after the gzip stream is disposed, so the compressed bytes
                // are complete.
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private static string ToJson(UtmPoint utmPoint)
        {
            // The zone is kept in string form, and FromJson parses it back through UtmZone's
            // constructor.
            return JsonConvert.SerializeObject(new { x = utmPoint.X, y = utmPoint.Y, z = utmPoint.Z, zone = utmPoint.Zone.ToString() });
        }

        private static UtmPoint FromJson(string json)
        {
            if (string.IsNullOrEmpty(json))
                return UtmPoint.Zero;

            // Expects the x, y, z and zone keys that ToJson writes.
            var point = JObject.Parse(json);
            return new UtmPoint((double)point["x"], (double)point["y"], (double)point["z"], new UtmZone((string)point["zone"]));
        }
    }
}
